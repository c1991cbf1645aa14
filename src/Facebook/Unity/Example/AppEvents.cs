/*
 * Offers one button that logs an AchievedLevel app event carrying a description parameter. It also
 * sets the menu status text and adds a log line pointing to the analytics page for the configured
 * app id.
 */
namespace Facebook.Unity.Example
{
    using System.Collections.Generic;

    /// <summary>
    /// App events menu example - basic logging and event logging.
    /// </summary>
    internal class AppEvents : MenuBase
    {
        #region GUI rendering

        /// <summary>
        /// Get the GUI controls for demonstrating app event logging, and handle user interactions.
        /// </summary>
        protected override void GetGui()
        {
            if (this.Button("Log FB App Event"))
            {
                this.Status = "Logged FB.AppEvent";
                // The null is the optional value to sum, so only the parameters dictionary carries
                // data.
                FB.LogAppEvent(
                    AppEventName.AchievedLevel,
                    null,
                    new Dictionary<string, object>
                    {
                        { AppEventParameterName.Description, "Clicked 'Log AppEvent' button" },
                    });
                LogView.AddLog("You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
            }
        }

        #endregion
    }
}
