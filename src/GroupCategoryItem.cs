/*
 * One category group in GroupPopupView: the group's name and a CategoryToggle per category. The
 * group counts as chosen (itemIsCheck) while any of its categories is checked.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroupCategoryItem : MonoBehaviour
{
    Grouping _grouping;

    public Text textTitle;
    public Transform content;
    public GameObject categoryToggleGO;

    public Grouping grouping
    {
        set
        {
            _grouping = value;
            UpdateContent();
        }
    }

    private void UpdateContent()
    {
        textTitle.text = _grouping.name;
        foreach (Category category in _grouping.categoryList)
        {
            CategoryToggle toggle = Instantiate(categoryToggleGO).GetComponent<CategoryToggle>();
            toggle.category = category;
            toggle.onClickCallback = UpdateCheck;
            toggle.transform.SetParent(content, false);
        }
        UpdateCheck();
    }

    private void UpdateCheck()
    {
        _grouping.itemIsCheck = _grouping.categoryList.Exists(category => category.isCheck);
    }

    public void Reset()
    {
        foreach (CategoryToggle toggle in content.GetComponentsInChildren<CategoryToggle>())
        {
            toggle.Reset();
        }
        _grouping.itemIsCheck = false;
    }
}
