// Stand-in for Plugin.InAppBilling (Plugin.InAppBilling), written for this project.
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    /// <summary>
    /// The app's billing service: one shared implementation.
    /// </summary>
    public static class CrossInAppBilling
    {
        private static readonly InAppBillingImplementation _current = new InAppBillingImplementation();

        public static IInAppBilling Current => _current;

        /// <summary>
        /// The stand-in holds no store connection, so there is nothing to release; Current stays the same.
        /// </summary>
        public static void Dispose()
        {
        }
    }
}
