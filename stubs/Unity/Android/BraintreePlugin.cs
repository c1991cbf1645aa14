// Stand-in for the Braintree drop-in payment plugin (com.prirotix.braintreeplugin.BraintreePlugin):
// billing answers unpaid, so the drop-in comes back to the game object's callback as cancelled.
using System;

namespace UnityEngine
{
    [JavaClass("com.prirotix.braintreeplugin.BraintreePlugin")]
    public class BraintreePlugin
    {
        public static void BraintreeDropIn(string url, string objectName, string callback, float amount, int productId, string bearer)
        {
            Console.WriteLine("[braintree] drop-in " + amount + " for product " + productId);
            AndroidJavaObject.UnitySendMessage(objectName, callback, "{\"status\":\"cancelled\",\"message\":\"payment not completed\"}");
        }
    }
}
