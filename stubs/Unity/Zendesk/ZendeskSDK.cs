// Stand-in for the Zendesk support SDK (ZendeskSDK): a support service, so it only prints what it
// is asked (and keeps it in Requests); the user-fields call answers through the game object given
// to Initialize, as the SDK's own callback does (OnZendeskCallback, then CallbackResponse).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZendeskSDK
{
    public class ZDKError
    {
        public string description;
    }

    public static class ZDKConfig
    {
        public static readonly List<string> Requests = new List<string>();
        static string callbackObject;
        static Action pending;

        static ZDKConfig() { Host.Resetting += () => { Requests.Clear(); pending = null; }; }

        internal static void Ask(string what)
        {
            Console.WriteLine("[zendesk] " + what);
            Requests.Add(what);
        }

        internal static void Answer(Action callback)
        {
            pending = callback;
            AndroidJavaObject.UnitySendMessage(callbackObject, "OnZendeskCallback", "{\"status\":\"ok\"}");
        }

        /// <summary>
        /// applicationId and oauthClientId are ignored and nothing connects; the real SDK uses them
        /// to reach the Zendesk account.
        /// </summary>
        public static void Initialize(GameObject gameObject, string zendeskUrl, string applicationId, string oauthClientId)
        {
            callbackObject = gameObject.name;
            Ask("initialize " + zendeskUrl);
        }

        public static void AuthenticateJwtUserIdentity(string jwtUserIdentifier) { Ask("identity " + jwtUserIdentifier); }

        public static void SetCustomFields(Hashtable customFields)
        {
            foreach (DictionaryEntry field in customFields) Ask("custom field " + field.Key + "=" + field.Value);
        }

        public static void CallbackResponse(string results)
        {
            Action callback = pending;
            pending = null;
            callback?.Invoke();
        }
    }

    public static class ZDKUserProvider
    {
        public static void SetUserFields(Hashtable userFields, Action<Hashtable, ZDKError> callback)
        {
            foreach (DictionaryEntry field in userFields) ZDKConfig.Ask("user field " + field.Key + "=" + field.Value);
            // Always reports success with the fields given and a null error; the real call sends
            // them to Zendesk and can fail.
            ZDKConfig.Answer(() => callback?.Invoke(userFields, null));
        }
    }

    public static class ZDKHelpCenter
    {
        public class ContactConfiguration
        {
            public string AdditionalInfo;
        }

        public class HelpCenterOptions
        {
            public bool CollapseSections;
            public ContactConfiguration ContactConfiguration;
        }

        public static void ShowHelpCenter() { ZDKConfig.Ask("help center"); }

        public static void ShowHelpCenter(HelpCenterOptions options)
        {
            ZDKConfig.Ask("help center: " + options.ContactConfiguration?.AdditionalInfo);
        }
    }
}
