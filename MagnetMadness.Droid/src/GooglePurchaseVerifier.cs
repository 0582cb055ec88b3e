/*
 * Verifies Google Play purchase signatures for the in-app billing plugin against a public key held
 * as three transformed string constants.
 */
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace MagnetMadness.Droid
{
    class GooglePurchaseVerifier : IInAppBillingVerifyPurchase
    {
        #region Public key parts
        // Used this instead of a plain key so that it's harder to reverse engineer
        private const string PublicKeyXor1 = "LHHCHk@OCfjpijhF8v1C@PDG@@NB@P9@LHHCBfJB@PD@h[31{XF1sHP@K[5sYRjkri5f{rLhF4wPphYtiM1xW9REPwxiCkIyQq*w*IPJJU{T3vjoP{HmX.WtJv8WbPT6TY";
        private const string PublicKeyXor2 = "p4-PlpRnt[d@O@`0U6Fwq4sdArWq[J)EsfV2S)taHu7KWH-S[)oW4R7IKnwevhpKa)fAXa-Tt5q37HEj2hQaXvSa1rf{4:74JFvxewu[W`@LKSMtvH[KrzNSGoTr7u[JXF";
        private const string PublicKeyXor3 = "khZiwm1lD67v2VKTAehNGeyYdw@P@Iq4ElnQFlOtjWFQ6TdhQz{{kv61Pq[OaZapy0Oh,BZ4tlqgJtU2eJI,uHfk(Fi,bDkR:NT,zUw6[q3MODPekB4VuzEGN1fprRJGBRBA";
        #endregion

        /// <summary>
        /// Each part is restored with TransformString using its own index, 1, 2 or 3, and the parts
        /// must be joined in that order. Only signedData and signature take part in the check. The
        /// check runs synchronously and its result is wrapped in a completed Task.
        /// </summary>
        public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {
            //Convert back from the Xor transformed parts
            string part1 = InAppBillingImplementation.InAppBillingSecurity.TransformString(PublicKeyXor1, 1);
            string part2 = InAppBillingImplementation.InAppBillingSecurity.TransformString(PublicKeyXor2, 2);
            string part3 = InAppBillingImplementation.InAppBillingSecurity.TransformString(PublicKeyXor3, 3);

            //Concat back into public key for verification
            return Task.FromResult(InAppBillingImplementation.InAppBillingSecurity.VerifyPurchase(part1 + part2 + part3, signedData, signature));
        }
    }
}
