/*
 * Shows the selected category items from ProductManager.GetAllCheckItemData and rebuilds them on
 * every model update event. Instances whose GameObject name lacks "head" also start data loading
 * in Start. Every instance polls needRefreshGroupingList in Update and, when it is set, fetches
 * the grouping list again and broadcasts model and category updates, which rebuild all subscribed
 * instances. The button fetches the grouping list before opening the group popup, and confirming
 * that popup broadcasts a model update.
 */
using UnityEngine;
using UnityEngine.UI;

public class CategoryViewController : MonoBehaviour {
    public Transform content;
    public GameObject categoryItemGO;
    public CanvasGroup canvasGroup;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so a destroyed view is no longer called.
        SimpleBroadcastEvent.eventOnModelUpdate += OnModelUpdate;
    }

    // Use this for initialization
    void Start ()
    {
        // The name check keeps the header copy from repeating the loading that the main view
        // performs.
        if(!gameObject.name.ToLower().Contains("head"))
        {
            if (ProductManager.needRefreshGroupingList)
            {
                RefreshGroupingList();
            }
            else
            {
                ProductManager.GetUserSearchHabitData(true);
            }
        }

        UpdateContent();
    }

    private void Update()
    {
        // RefreshGroupingList clears the flag first, so each time it is set only one request
        // starts.
        if (ProductManager.needRefreshGroupingList)
        {
            RefreshGroupingList();
        }
    }

    private void OnDestroy()
    {
        SimpleBroadcastEvent.eventOnModelUpdate -= OnModelUpdate;
    }

    private void OnModelUpdate()
    {
        UpdateContent();
    }

    void UpdateContent()
    {
        foreach (Transform transform in content)
        {
            // Unity's Destroy is deferred to the end of the frame, so the new items are added
            // alongside the old ones for the rest of this frame.
            Destroy(transform.gameObject);
        }
        var list = ProductManager.GetAllCheckItemData();

        foreach (var category in list)
        {
            var item = Instantiate(categoryItemGO).GetComponent<CategoryItem>();
            item.category = category;
            item.transform.SetParent(content, false);
        }
        // The canvas group is fully visible only when there are no categories; otherwise it is
        // hidden.
        canvasGroup.alpha = list.Count == 0 ?1:0;
    }

    public void OnButtonClick()
    {
        ProductManager.GetGroupingList(null, (success, error) =>
        {
            if (success)
            {
                PopupView popupView = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.GroupPopup);
                popupView.onButtonClick = OnPopupButtonClick;
            }
            else
            {
                if (!string.IsNullOrEmpty(error))
                    TipManager.Instance().showTip(error);
            }
        });
    }

    public void OnPopupButtonClick(PopupView popupView, Button button)
    {
        if(button.name == "ButtonConfirm")
        {
            SimpleBroadcastEvent.ModelUpdated();
        }
    }

    private void RefreshGroupingList()
    {
        // Cleared before the request so that Update does not start a second one while this one is
        // in flight.
        ProductManager.needRefreshGroupingList = false;
        ProductManager.GetGroupingList(null, (success, error) =>
        {
            if(success)
            {
                // Runs only after a successful fetch, and before the broadcasts so listeners see
                // the updated selection.
                ProductManager.SelectPartnerAndCleanHabits();
                SimpleBroadcastEvent.ModelUpdated();
                SimpleBroadcastEvent.CategoryUpdated();
            }
            else
            {
                if (!string.IsNullOrEmpty(error))
                    TipManager.Instance().showTip(error);
            }
        });
    }
}
