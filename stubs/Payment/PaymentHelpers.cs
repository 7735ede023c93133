// Stand-in for the payment library's helpers: type checks for loaded payment assemblies and the reading of the payment configuration for this workstation.
using System;
using System.Linq;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Payment
{
    public static class PaymentBase
    {
        /// <summary>True when the type implements the interface with this full name.</summary>
        public static bool ImplementsInterface(Type type, string interfaceFullName)
        {
            return type != null && type.GetInterfaces().Any(i => i.FullName == interfaceFullName);
        }
    }

    /// <summary>
    /// Fills a payment configuration for this workstation. Payment modules are not configured in
    /// the data store of this stand-in, so the configuration keeps only where it applies (the
    /// revenue center and workstation) and the router runs its built-in payment states.
    /// </summary>
    public static class PaymentConfigurationHelpers
    {
        public static void ReadPaymentConfigFromDb(PaymentConfig config, DataStoreClient dataStore, int revenueCenterId)
        {
            config.RevenueCenterId = revenueCenterId;
        }

        public static void ReadPaymentDriverConfigFromDb(PaymentConfig config, DataStoreClient dataStore, int revenueCenterId, object workstation)
        {
            config.RevenueCenterId = revenueCenterId;
            config.Workstation = workstation;
        }

        public static void ReadPaymentDeviceConfigFromDb(PaymentConfig config, DataStoreClient dataStore, object revenueCenterId,
            Action<string> logAlways, Action<string, Exception> logError, PaymentRouter router)
        {
            if (logAlways != null)
            {
                logAlways(string.Format("Payment devices: none configured for revenue center {0}", revenueCenterId));
            }
        }
    }
}
