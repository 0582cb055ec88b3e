// Stand-in for Plugin.InAppBilling's Android implementation (Plugin.InAppBilling), written for this project.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    /// <summary>
    /// A store where nothing has been paid: it connects, a purchase brings nothing back, and the purchases it
    /// knows are only those a test has added, each given out only if the verifier passes it.
    /// </summary>
    public class InAppBillingImplementation : IInAppBilling
    {
        private readonly List<(InAppBillingPurchase Purchase, string SignedData, string Signature)> _testPurchases =
            new List<(InAppBillingPurchase Purchase, string SignedData, string Signature)>();

        public static void HandleActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
        }

        /// <summary>
        /// For tests: a purchase the store will report, with the signed data and signature it comes with.
        /// </summary>
        public void AddTestPurchase(InAppBillingPurchase purchase, string signedData, string signature)
            => _testPurchases.Add((purchase, signedData, signature));

        /// <summary>
        /// For tests: forget every added purchase.
        /// </summary>
        public void ClearTestPurchases() => _testPurchases.Clear();

        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<InAppBillingPurchase> PurchaseAsync(
            string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            Console.WriteLine("[billing] purchase " + productId);
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        public async Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(
            ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            List<InAppBillingPurchase> purchases = new List<InAppBillingPurchase>();
            foreach ((InAppBillingPurchase purchase, string signedData, string signature) in _testPurchases)
            {
                if (verifyPurchase != null && await verifyPurchase.VerifyPurchase(signedData, signature, purchase.ProductId, purchase.Id))
                {
                    purchases.Add(purchase);
                }
            }

            return purchases;
        }

        /// <summary>
        /// The store's signature checks. The stand-in has no key: it decodes nothing and passes no purchase.
        /// </summary>
        public static class InAppBillingSecurity
        {
            public static string TransformString(string key, int i) => key;

            public static bool VerifyPurchase(string publicKey, string signedData, string signature) => false;
        }
    }
}
