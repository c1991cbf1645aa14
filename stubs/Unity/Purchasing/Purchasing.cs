// Stand-in for Unity IAP (UnityEngine.Purchasing); billing answers unpaid.
namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
}
