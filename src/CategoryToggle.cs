/*
 * Binds a Category to a UI toggle and label. Assigning category pushes its isCheck and name into
 * the widgets. OnToggleClick writes the toggle state back to the category and then fires
 * onClickCallback.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class CategoryToggle : MonoBehaviour
{
    Category _category;

    public Toggle   toggle;
    public Text     textTitle;

    public System.Action        onClickCallback = null;

    /// <summary>
    /// This property is write-only, and setting it refreshes the widgets at once, so toggle and
    /// textTitle must already be assigned.
    /// </summary>
    public Category category
    {
        set
        {
            _category = value;
            UpdateContent();
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }

    private void UpdateContent()
    {
        toggle.isOn = _category.isCheck;
        textTitle.text = _category.name;
    }

    public void OnToggleClick(bool isOn)
    {
        _category.isCheck = isOn;

        if (onClickCallback != null) {
            onClickCallback();
        }
    }

    public void Reset() {
        _category.isCheck = false;
        toggle.isOn = _category.isCheck;
    }
}
