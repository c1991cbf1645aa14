/*
 * Decides whether the user's token is still fresh and, when it is not, refreshes it before letting
 * the caller continue. After a failed refresh, the type argument decides what happens: a popup
 * opens, or the failure goes to completeAction.
 */
using System;
using UnityEngine;

public class TokenManager
{
    private const string STORETYPE = "STORETYPE";
    public const string SETTINGTYPE = "SETTINGTYPE";
    public const string ROOMTYPE = "ROOMTYPE";
    public static void CheckToken(Action loadingAction, Action<bool, string> completeAction, Action<bool> loginResultAction = null, string type = "")
    {
        // With timestamp T, the check passes while now is below T + 86,400,000 − 3,600,000 = T +
        // 82,800,000, which is 23 hours if the timestamps are milliseconds.
        double expireTime = UserManager.GetUser().timestamp + 60 * 60 * 24 * 1000;
        double refreshTime = 60 * 60 * 1000;
        if (DateTimeHelper.TimeStamp() < expireTime - refreshTime)
        {
            if (null != completeAction)
            {
                completeAction(true, string.Empty);
            }
        }
        else
        {
            UserManager.RefreshToken(loadingAction, (bool success, string error) =>
            {
                if (success)
                {
                    if (null != completeAction)
                    {
                        completeAction(success, error);
                    }
                }
                else
                {
                    // On a failed refresh, completeAction runs only for SETTINGTYPE or ROOMTYPE;
                    // for other types a popup opens, and the login popup receives
                    // loginResultAction instead.
                    if (type == STORETYPE)
                    {
                        PopupController.Instance.OpenPopup(PopupController.PopupType.XPointPopup);
                    }
                    else if (type == SETTINGTYPE || type == ROOMTYPE)
                    {
                        completeAction(false, error);
                    }    
                    else
                    {
                        var loginPopup = PopupController.Instance.OpenPopup(PopupController.PopupType.LoginPopup) as LoginPopupView;
                        loginPopup.onLoginResultCallback = loginResultAction;
                    }
                }
            });
        }
    }

}
