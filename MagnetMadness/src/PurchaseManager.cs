/*
 * Wraps the in-app billing plugin around a remove-ads product. PurchaseProduct and
 * WasItemPurchased each connect, make one request with a verifier resolved from
 * GameDelegate.Container, and disconnect in finally; a failed connection or any exception gives
 * false. RestorePurchases stores in IsRemoveAdsPurchased whether the remove-ads product is among
 * past purchases.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

namespace MagnetMadness
{
    public class PurchaseManager
    {
        public static string RemoveAdsSku = "com.belsavia.magnetmadness.removeads";
		public static bool IsRemoveAdsPurchased { get; set; }

        public static async Task<bool> PurchaseProduct(string productId, string devPayload)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
	            var connected = await billing.ConnectAsync();

	            if ( !connected )
	            {
		            return false;
	            }

                // Resolve happens inside the try, so a missing container or registration is caught
                // and yields false.
                var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase, devPayload, GameDelegate.Container.Resolve<IInAppBillingVerifyPurchase>());

                // True only when a purchase comes back in the Purchased state; a null result or
                // any other state gives false.
                return ( purchase != null && purchase.State == PurchaseState.Purchased );
            }
            catch ( InAppBillingPurchaseException ex )
            {
            }
            catch ( Exception ex )
            {
            }
            finally
            {
                // Runs on every exit, including the early return after a failed connect.
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            // Only reached after an exception was caught, because every path inside the try
            // returns.
            CrossInAppBilling.Dispose();

            return false;
        }

        public static async Task<bool> WasItemPurchased(string productId)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
	            var connected = await billing.ConnectAsync();

	            if ( !connected )
	            {
		            return false;
	            }

                var items = await billing.GetPurchasesAsync(ItemType.InAppPurchase, GameDelegate.Container.Resolve<IInAppBillingVerifyPurchase>());

				// A null purchase list counts as not purchased; product ids must match exactly,
				// case included.
				return items?.Any(p => p.ProductId == productId) == true;
            }
            catch ( Exception ex )
            {
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            CrossInAppBilling.Dispose();

            return false;
        }


		/// <summary>
		/// Any failure sets the flag to false, which also clears an earlier true.
		/// </summary>
		public static async Task RestorePurchases()
		{
			IsRemoveAdsPurchased = await WasItemPurchased(RemoveAdsSku);
		}
    }
}
