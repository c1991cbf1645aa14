/*
 * Shows one button that asks the SDK to refresh the current access token, handing the reply to the
 * inherited HandleResult.
 */
namespace Facebook.Unity.Example
{
    /// <summary>
    /// Access token menu example - access the access token.
    /// </summary>
    internal class AccessTokenMenu : MenuBase
    {
        #region GUI rendering

        /// <summary>
        /// Get the GUI controls for an example access token, and handle user interactions.
        /// </summary>
        protected override void GetGui()
        {
            if (this.Button("Refresh Access Token"))
            {
                FB.Mobile.RefreshCurrentAccessToken(this.HandleResult);
            }
        }

        #endregion
    }
}
