/*
 * Declares the handler signatures extension applications use to subscribe to point-of-sale events;
 * each receives the sender and an event argument object and returns an EventProcessingInstruction.
 * Most events come in pairs, a preview and a final event, and most pairs share one argument type,
 * so a handler reads the same data at both stages. Because they are nested in the partial class,
 * code outside it names them as OpsExtensibilityApplication.OpsTmedEventDelegate and so on.
 */
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.Extensibility
{
    public abstract partial class OpsExtensibilityApplication : ExtensibilityAssemblyBase
    {
        // The rest of the handler delegates, continuing the list in OpsExtensibilityApplication.EventInfoAndDelegates.cs.
        // Each takes the argument type its On... dispatcher passes on. The sign-in, sign-out and
        // transaction cancel events hand their final event the preview argument type, and the
        // closed check void preview hands on OpsVoidCheckEventArgs.
        public delegate EventProcessingInstruction OpsSelectedItemCompleteQueryEventDelegate(object sender, OpsSelectedItemCompleteQueryEventArgs args);
        public delegate EventProcessingInstruction OpsShiftIncrementEventDelegate(object sender, OpsShiftIncrementEventArgs args);
        public delegate EventProcessingInstruction OpsSignInEventDelegate(object sender, OpsSignInPreviewEventArgs args);
        public delegate EventProcessingInstruction OpsSignInPreviewEventDelegate(object sender, OpsSignInPreviewEventArgs args);
        public delegate EventProcessingInstruction OpsSignOutEventDelegate(object sender, OpsSignOutPreviewEventArgs args);
        public delegate EventProcessingInstruction OpsSignOutPreviewEventDelegate(object sender, OpsSignOutPreviewEventArgs args);
        public delegate EventProcessingInstruction OpsStartSimEventDelegate(object sender, OpsStartSimEventArgs args);
        /// <summary>
        /// Both service cancel events, the cancellation and its void, take OpsSvcEventArgs.
        /// </summary>
        public delegate EventProcessingInstruction OpsSvcCancelledEventDelegate(object sender, OpsSvcEventArgs args);
        public delegate EventProcessingInstruction OpsSvcCancelledVoidEventDelegate(object sender, OpsSvcEventArgs args);
        /// <summary>
        /// Service total and its preview take the tender media argument type OpsTmedEventArgs
        /// rather than a service-specific one, the same type used by the tender media and tender
        /// delegates below.
        /// </summary>
        public delegate EventProcessingInstruction OpsSvcTotalEventDelegate(object sender, OpsTmedEventArgs args);
        public delegate EventProcessingInstruction OpsSvcTotalPreviewEventDelegate(object sender, OpsTmedEventArgs args);
        public delegate EventProcessingInstruction OpsSystemCancelOrderEventDelegate(object sender, OpsSystemCancelOrderEventArgs args);
        public delegate EventProcessingInstruction OpsSystemCancelOrderPreviewEventDelegate(object sender, OpsSystemCancelOrderEventArgs args);
        public delegate EventProcessingInstruction OpsTaxDueEventDelegate(object sender, OpsTaxDueEventArgs args);
        /// <summary>
        /// The timer event has no preview delegate in this list, like tax due and total due.
        /// </summary>
        public delegate EventProcessingInstruction OpsTimerEventDelegate(object sender, OpsTimerEventArgs args);
        /// <summary>
        /// Six delegates from here share OpsTmedEventArgs: tender media, its void and the tender
        /// event, each with a preview.
        /// </summary>
        public delegate EventProcessingInstruction OpsTmedEventDelegate(object sender, OpsTmedEventArgs args);
        public delegate EventProcessingInstruction OpsTmedPreviewEventDelegate(object sender, OpsTmedEventArgs args);
        public delegate EventProcessingInstruction OpsTmedVoidEventDelegate(object sender, OpsTmedEventArgs args);
        public delegate EventProcessingInstruction OpsTmedVoidPreviewEventDelegate(object sender, OpsTmedEventArgs args);
        public delegate EventProcessingInstruction OpsTndrEventDelegate(object sender, OpsTmedEventArgs args);
        public delegate EventProcessingInstruction OpsTndrPreviewEventDelegate(object sender, OpsTmedEventArgs args);
        public delegate EventProcessingInstruction OpsTotalDueEventDelegate(object sender, OpsTotalDueEventArgs args);
        public delegate EventProcessingInstruction OpsTransactionCancelEventDelegate(object sender, OpsTransactionCancelPreviewEventArgs args);
        public delegate EventProcessingInstruction OpsTransactionCancelPreviewEventDelegate(object sender, OpsTransactionCancelPreviewEventArgs args);
        public delegate EventProcessingInstruction OpsTransferCheckEventDelegate(object sender, OpsTransferCheckEventArgs args);
        /// <summary>
        /// Here and for the check voids the name puts Preview after Event, unlike most preview
        /// delegates, so a search by name must match both orders.
        /// </summary>
        public delegate EventProcessingInstruction OpsTransferCheckEventPreviewDelegate(object sender, OpsTransferCheckEventArgs args);
        public delegate EventProcessingInstruction OpsUnassignCashDrawerEventDelegate(object sender, OpsUnassignCashDrawerEventArgs args);
        public delegate EventProcessingInstruction OpsVoidCheckEventDelegate(object sender, OpsVoidCheckEventArgs args);
        public delegate EventProcessingInstruction OpsVoidCheckEventPreviewDelegate(object sender, OpsVoidCheckEventArgs args);
        /// <summary>
        /// The final closed check void takes its own OpsVoidClosedCheckEventArgs, while its preview
        /// below takes OpsVoidCheckEventArgs, the type the open check void pair above uses.
        /// </summary>
        public delegate EventProcessingInstruction OpsVoidClosedCheckEventDelegate(object sender, OpsVoidClosedCheckEventArgs args);
        public delegate EventProcessingInstruction OpsVoidClosedCheckEventPreviewDelegate(object sender, OpsVoidCheckEventArgs args);
        public delegate EventProcessingInstruction OpsVoidReasonEventDelegate(object sender, OpsVoidReasonEventArgs args);
        public delegate EventProcessingInstruction OpsVoucherEventDelegate(object sender, OpsVoucherEventArgs args);
        /// <summary>
        /// The weighed menu item event carries OpsMenuItemTareWeightEventArgs, an argument type
        /// whose name does not follow the delegate's name.
        /// </summary>
        public delegate EventProcessingInstruction OpsWeighedMiEventDelegate(object sender, OpsMenuItemTareWeightEventArgs args);
        /// <summary>
        /// Workstation down and up are single events with no preview delegate in this list.
        /// </summary>
        public delegate EventProcessingInstruction OpsWorkstationDownEventDelegate(object sender, OpsWorkstationDownEventArgs args);
        public delegate EventProcessingInstruction OpsWorkstationUpEventDelegate(object sender, OpsWorkstationUpEventArgs args);
    }
}
