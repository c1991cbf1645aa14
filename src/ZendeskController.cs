/*
 * Sets up the Zendesk SDK for the current user and opens its help center. Init initializes the SDK
 * on this object and authenticates with the user's id as the JWT identity. It stores the same id
 * under the UIDfieldId key both as a user field and as custom fields, then returns this for
 * chaining. ShowHelpCenterWithOptions attaches the user id, app version and OS as extra contact
 * information and collapses sections.
 */
using System.Collections;
using UnityEngine;
using ZendeskSDK;

public class ZendeskController : Singleton<ZendeskController>
{
    private const string zendeskURL = "https://helpdesk.example";
    private const string zendeskAppID = "YOUR_ZENDESK_APP_ID";
    private const string zendeskClientID = "YOUR_ZENDESK_CLIENT_ID";
    private const string UIDfieldId = "360010892411";

    public ZendeskController Init()
    {
        ZDKConfig.Initialize(gameObject, zendeskURL, zendeskAppID, zendeskClientID);
        ZDKConfig.AuthenticateJwtUserIdentity(UserManager.GetUser().userId);
        var fields = new Hashtable();
        fields[UIDfieldId] = UserManager.GetUser().userId;
        ZDKUserProvider.SetUserFields(fields, OnUserFieldsSet);
        ZDKConfig.SetCustomFields(fields);

        return this;
    }

    public void ShowHelpCenter()
    {
        ZDKHelpCenter.ShowHelpCenter();
    }

    //報告問題
    public void ShowHelpCenterWithOptions()
    {
        ZDKHelpCenter.HelpCenterOptions options = new ZDKHelpCenter.HelpCenterOptions();
        ZDKHelpCenter.ContactConfiguration contactConfiguration = new ZDKHelpCenter.ContactConfiguration();
        string carryingData = string.Empty;
        // Builds three lines, each ending in a newline: "UID: " plus the id, then the App Version
        // line, then the OS Version line.
        carryingData = "UID: " + UserManager.GetUser().userId + "\n";
        carryingData = carryingData + "App Version: " + URLManager.appVersion + "\n";
        carryingData = carryingData + "OS Version: " + SystemInfo.operatingSystem + "\n";
        contactConfiguration.AdditionalInfo = carryingData;
        options.CollapseSections = true;
        options.ContactConfiguration = contactConfiguration;
        ZDKHelpCenter.ShowHelpCenter(options);
    }

    /// <summary>
    /// The result of SetUserFields, including any error, is ignored.
    /// </summary>
    private void OnUserFieldsSet(Hashtable fields, ZDKError error)
    {
    }

    void OnZendeskCallback(string results)
    {
        UnityEngine.Debug.Log("===========================================================");
        UnityEngine.Debug.Log(results);
        UnityEngine.Debug.Log("===========================================================");
        // Logs the raw result string between separator lines, then passes it unchanged to
        // ZDKConfig.CallbackResponse.
        ZendeskSDK.ZDKConfig.CallbackResponse(results);
    }


}
