/*
 * Runs the launch screen: it animates the logo, asks the server for its status, logs in
 * automatically when the server is normal, and then moves to the home scene. The move waits for
 * both the 3-second timer in Update and the login callback, whichever finishes last. If a partner
 * id is set and the user is logged in, the partner is bound and user info is refreshed before the
 * scene changes. When the server is offline or needs an update, a confirm popup is shown whose
 * button opens a URL.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class LaunchViewController : MonoBehaviour
{
    public Image logoImage;
    private float deltaTime = 0F;
    /// <summary>
    /// Set once, after 3 seconds have passed in Update; from then on the login callback can change
    /// scene straight away.
    /// </summary>
    private bool isReady = false;
    /// <summary>
    /// Set when login finishes before the timer does, so that Update starts the scene change when
    /// the 3 seconds are up.
    /// </summary>
    private bool needJumpToMain = false;
    /// <summary>
    /// Guards against binding the partner twice if BeforeJumpMainScene runs again.
    /// </summary>
    private bool bindingPartner = false;
    /// <summary>
    /// Set by Quit or JumpToUpdate and read by OnPopupButtonClick when the popup button is clicked.
    /// </summary>
    private string openUrl = String.Empty;


    private void Awake()
    {
        HostManager.ChangeToReview();
    }

    // Use this for initialization
    private void Start()
    {
        AppsFlyerHandler.OpenApp();
        AudioManager.Instance().StopMusic();
        Application.targetFrameRate = 60;
        Singleton<PopupController>.Instance.Init();
        logoImage.transform.DOScale(new Vector3(1f, 1f, 1f), 3f);
        logoImage.DOColor(Color.white, 2f);
        GetValidate();
        if (StringHelper.IsNullOrEmpty(ProductManager.partnerId))
        {
            GetPartnerUrl();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Example: if login returns at 1.2s, needJumpToMain is set and this branch starts the jump
        // at about 3s. Once isReady is true, neither branch runs, so deltaTime stops growing.
        if (!isReady && deltaTime >= 3F)
        {
            isReady = true;
            if (needJumpToMain)
            {
                BeforeJumpMainScene();
            }
        }
        else if (deltaTime < 3F)
        {
            deltaTime += Time.deltaTime;
        }
    }

    public void AutoLogin()
    {
        // The callback acts the same whether login succeeded or not; BeforeJumpMainScene checks
        // UserManager.hasLogin itself.
        UserManager.AutoLogin(delegate () { }, delegate (bool success)
        {
            if (isReady)
            {
                BeforeJumpMainScene();
            }
            else
            {
                needJumpToMain = true;
            }
        });
    }

    private void BeforeJumpMainScene()
    {
        // Binding only happens when a partner id is present and a user is logged in; every other
        // case goes straight home.
        if (!StringHelper.IsNullOrEmpty(ProductManager.partnerId) && UserManager.hasLogin)
        {
            if (!bindingPartner)
            {
                BindPartner();
            }
        }
        else
        {
            Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.HOME_SCENE);
        }
    }

    private void BindPartner()
    {
        bindingPartner = true;
        // On success the scene changes only after RefreshUserInfo completes; on failure it goes
        // home at once.
        UserManager.BindPartner(null, delegate (bool success, string error)
        {
            if (success)
            {
                RefreshUserInfo();
            }
            else
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.HOME_SCENE);
            }
        });
    }

    public void RefreshUserInfo()
    {
        UserManager.GetUserInfo(null, delegate (bool success, string content)
        {
            TipManager.Instance().DismissLoading();
            if (success)
            {
                ProductManager.needRefreshGroupingList = true;
            }
            // partnerId is cleared whether or not the refresh succeeded, so a later launch does
            // not bind again.
            ProductManager.partnerId = String.Empty;
            Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.HOME_SCENE);
        });
    }

    private void GetPartnerUrl()
    {
        UserManager.GetPartnerUrl(null, delegate (bool success, string error)
        {
            if (success) { }
        });
    }

    private void GetValidate()
    {
        URLManager.GetAPIValidate(null, delegate (EMServerStatus serverStatus, GetValidateResponse validate)
        {
            // Only EMServerNormal leads to AutoLogin. Other statuses never reach the home scene
            // from here; the unlisted ones do nothing.
            switch (serverStatus)
            {
                case EMServerStatus.EMServerOffLine:
                    {
                        string title = LocalizationManager.GetTermTranslation("ServerOfflineTitle");
                        string msg = LocalizationManager.GetTermTranslation("ServerOfflineMsg");
                        if (null != validate && null != validate.notice &&
                            !string.IsNullOrEmpty(validate.notice.description))
                        {
                            // A non-empty notice description from the server replaces the
                            // localized offline message.
                            msg = validate.notice.description;
                        }
                        Quit(title, msg);
                        break;
                    }

                case EMServerStatus.EMServerNormal:
                    {
                        AutoLogin();
                        break;
                    }

                case EMServerStatus.EMServerVersionNewer:
                    {
                        if (validate != null)
                        {
                            string title = LocalizationManager.GetTermTranslation("GameNeedsUpdateTitle");
                            string msg = LocalizationManager.GetTermTranslation("GameNeedsUpdateMsg");
                            JumpToUpdate(title, msg, validate.redirect_url);
                        }
                        break;
                    }

                default: break;
            }
            // Runs after every status, including offline and version-newer.
            GetBannerData();
        });
    }

    private void GetBannerData()
    {
        BannerManager.GetBannerValidate(null, delegate (bool success, string error)
        {
            if (success) { }
            else if (!string.IsNullOrEmpty(error))
            {
                TipManager.Instance().showTip(error);
            }
        });
    }

    private void Quit(string title, string description)
    {
        ConfirmPopupView popup = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.ConfirmPopup) as ConfirmPopupView;
        popup.title = title;
        popup.message = description;
        popup.buttonText = LocalizationManager.GetTermTranslation("Confirm");
        popup.onButtonClick = this.OnPopupButtonClick;
        // The URL is stored when the popup opens and is used later by OnPopupButtonClick.
        openUrl = VersionHelper.maintenanceUrl;
    }

    private void JumpToUpdate(string title, string description, string url)
    {
        ConfirmPopupView popup = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.ConfirmPopup) as ConfirmPopupView;
        popup.title = title;
        popup.message = description;
        popup.buttonText = LocalizationManager.GetTermTranslation("Update");
        popup.onButtonClick = this.OnPopupButtonClick;
        openUrl = VersionHelper.updateUrl;
    }

    public void OnPopupButtonClick(PopupView popup, Button button)
    {
        Application.OpenURL(openUrl);
    }
}
