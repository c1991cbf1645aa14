/*
 * Offers a button that fetches the app link the app was opened with, plus a deferred app link
 * button on mobile; both replies go to HandleResult.
 */
namespace Facebook.Unity.Example
{
    using UnityEngine;

    /// <summary>
    /// App links menu example - demonstrates how to use Unity deep linking as well as app links and defered app links.
    /// </summary>
    internal class AppLinks : MenuBase
    {
        #region GUI rendering

        /// <summary>
        /// Get the GUI controls for app links and deferred app links, and handle user interactions.
        /// </summary>
        protected override void GetGui()
        {
            if (this.Button("Get App Link"))
            {
                FB.GetAppLink(this.HandleResult);
            }

            // The deferred call exists only under the Mobile API, so the button appears only where
            // IsMobile holds.
            if (Constants.IsMobile)
            {
                if (this.Button("Fetch Deferred App Link"))
                {
                    FB.Mobile.FetchDeferredAppLinkData(this.HandleResult);
                }
            }
        }

        #endregion
    }
}
