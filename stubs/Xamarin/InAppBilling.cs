// Stand-in for the Plugin.InAppBilling package, which NuGet here does not serve: the members that Shop calls.
// There is no app store here: a purchase answers unpaid (null), unless a test's own call to Approve has paid for it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;
        public static StandInBilling Current { get; } = new StandInBilling();
    }

    public class StandInBilling : IInAppBilling
    {
        readonly HashSet<string> _approved = new HashSet<string>();
        readonly List<InAppBillingPurchase> _purchases = new List<InAppBillingPurchase>();

        // Only a test calls this: the store will take the payment for the product once.
        public void Approve(string productId) { _approved.Add(productId); }

        public Task<bool> ConnectAsync(ItemType itemType) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) => Task.FromResult<IEnumerable<InAppBillingPurchase>>(_purchases.ToArray());

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
        {
            if (!_approved.Remove(productId))
                return Task.FromResult<InAppBillingPurchase>(null);
            var purchase = new InAppBillingPurchase { ProductId = productId, State = PurchaseState.Purchased };
            _purchases.Add(purchase);
            return Task.FromResult(purchase);
        }
    }
}

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType { InAppPurchase, Subscription }

    public enum PurchaseState { Purchased, Canceled }

    public enum PurchaseError { AppStoreUnavailable, BillingUnavailable, PaymentInvalid, PaymentNotAllowed }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public PurchaseState State { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public PurchaseError PurchaseError { get; set; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(ItemType itemType);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload);
    }
}
