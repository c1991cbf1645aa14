/*
 * Runs the bookmark screen. On start it shows either the two bookmark scroll views or an
 * empty-state image, depending on whether BookmarkManager holds any bookmarked product. Bottom-bar
 * clicks are routed by the button's GameObject name. The bag, store and settings buttons run
 * TokenManager.CheckToken first and change scene only inside its callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class BookmarkViewController : BaseViewController
{
    public RectTransform rtContent;
    public BookmarkProductViewController bookmarkProductViewController;

    public GameObject bookmarkProductScrollView;
    public GameObject userBookmarkedScrollView;
    public GameObject userHaveNoBookmarkedProductImage;

    protected override void Start()
    {
        base.Start();
        ShowEmptyBg();
    }

    public void ShowEmptyBg() {
        // The empty check reads GetBookmarkProduct, while the product list itself reads
        // GetProduct.
        if (BookmarkManager.GetBookmarkProduct().Count == 0)
        {
            bookmarkProductScrollView.SetActive(false);
            userBookmarkedScrollView.SetActive(false);
            userHaveNoBookmarkedProductImage.SetActive(true);
        }
        else
        {
            bookmarkProductScrollView.SetActive(true);
            userBookmarkedScrollView.SetActive(true);
            userHaveNoBookmarkedProductImage.SetActive(false);
        }
    }

    public void OnButtonClick(Button button)
    {
        // Names must match exactly. Any other button name does nothing.
        switch (button.name)
        {
            case "ButtonHome":
                TabHomeClick();
                break;
            case "ButtonBag":
                BagButtonClick();
                break;
            case "ButtonBookmark":
                BookmarkButtonClick();
                break;
            case "ButtonIAP":
                IAPButtonClick();
                break;
            case "ButtonSetting":
                SettingButtonClick();
                break;
            case "ButtonBack":
                BackButtonClick();
                break;
        }
    }


    void BackButtonClick() {
        Singleton<SceneChangeManager>.Instance.BackScene();
    }

    void TabHomeClick()
    {
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.HOME_SCENE);
    }
    void BookmarkButtonClick()
    {
        // On this screen the bookmark tab reloads the list in place instead of changing scene.
        bookmarkProductViewController.RefreshData();
        bookmarkProductViewController.DisableAllOutline();
    }

    void BagButtonClick()
    {
        TokenManager.CheckToken(() =>
        {
        }, (success, msg) =>
        {
            if (success)
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.BACKPACK_SCENE);
            }
        });
    }
    void IAPButtonClick()
    {
        TokenManager.CheckToken(null, (success, msg) =>
        {
            if (success)
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.RECHARGE_SCENE);
            }
        });
    }
    void SettingButtonClick()
    {
        // A valid token leads to the user info scene and anything else to the settings scene, so
        // this button always navigates.
        TokenManager.CheckToken(null, (success, msg) =>
        {
            if (success)
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.USER_INFO_SCENE);
            }
            else
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.SETTING_SCENE);
            }
        }, null, "SETTINGTYPE");
    }

}
