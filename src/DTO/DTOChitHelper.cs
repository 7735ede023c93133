using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;

namespace Elmetor.Ops.DTO
{
    /// <summary>
    /// Prints the chit of a delivery / take-out check: its guest check printed as a chit when the
    /// order is sent (or again on request), when an autofire order fires, and when a held order
    /// moves on.
    /// </summary>
    internal static class DTOChitHelper
    {
        /// <summary>
        /// Order status of an order on hold (see the order status names).
        /// </summary>
        private const int OrderStatusOnHold = 70;

        /// <summary>
        /// Prints the chit of the check; reprint marks it as a reprint.
        /// </summary>
        public static void DTOChit(GuestCheck guestCheck, OpsProcessor op, bool reprint)
        {
            if (guestCheck == null || op == null || !guestCheck.IsDTOCheck)
            {
                return;
            }
            GuestCheckPrintParameters parms = op.GetGuestCheckPrintParameters(null);
            parms.Reprint = reprint;
            PrintJob printJob;
            GuestCheckPrinting.Print(parms, out printJob, null, null, false);
        }

        /// <summary>
        /// Prints the chit of an autofire check as it fires, with the print parameters of the
        /// autofire processor.
        /// </summary>
        public static void DTOAutofireChit(GuestCheckPrintParameters parms, DataStoreClient dataStore, GuestCheck guestCheck)
        {
            if (parms == null || guestCheck == null || !guestCheck.IsDTOCheck)
            {
                return;
            }
            PrintJob printJob;
            GuestCheckPrinting.Print(parms, out printJob, null, null, false);
        }

        /// <summary>
        /// A held (future) order needs its first chit when its status moves on from on hold.
        /// </summary>
        public static bool DTOInitialChitRequired(GuestCheck guestCheck, int previousOrderStatusId, int orderStatusId)
        {
            return guestCheck != null
                && guestCheck.IsDTOCheck
                && previousOrderStatusId == OrderStatusOnHold
                && orderStatusId != OrderStatusOnHold;
        }
    }
}
