// Stand-in for Plugin.InAppBilling's purchase error (Plugin.InAppBilling.Abstractions), written for this project.
using System;

namespace Plugin.InAppBilling.Abstractions
{
    /// <summary>
    /// A purchase the store could not complete. The stand-in never throws it.
    /// </summary>
    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(string message)
            : base(message)
        {
        }
    }
}
