// Stand-in for Plugin.InAppBilling's abstractions (Plugin.InAppBilling.Abstractions), written for this project.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.InAppBilling.Abstractions
{
    /// <summary>
    /// The store's billing service.
    /// </summary>
    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();

        Task DisconnectAsync();

        Task<InAppBillingPurchase> PurchaseAsync(
            string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null);

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null);
    }

    /// <summary>
    /// Checks a purchase's signed data against its signature.
    /// </summary>
    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    /// <summary>
    /// What kind of product is bought.
    /// </summary>
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    /// <summary>
    /// Where a purchase stands.
    /// </summary>
    public enum PurchaseState
    {
        Purchased,
        Canceled,
        Refunded
    }

    /// <summary>
    /// One purchase the store knows of.
    /// </summary>
    public class InAppBillingPurchase
    {
        public string Id { get; set; }

        public string ProductId { get; set; }

        public PurchaseState State { get; set; }

        public string Payload { get; set; }
    }
}
