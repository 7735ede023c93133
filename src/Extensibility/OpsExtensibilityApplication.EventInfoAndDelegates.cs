/*
 * Declares the abstract OpsExtensibilityApplication's table of event type values, a private record
 * that pairs an event type with an EventMonitorDelegate, and the public delegate types that Ops
 * event handlers must match. Every delegate here takes an object sender and a typed argument
 * object, and returns an EventProcessingInstruction to whoever invokes it. Many events come as a
 * plain form and a Preview form. Even where the two parameter lists match, they are separate
 * delegate types. The only state declared here is the static array of event types.
 */
using System;
using System.Linq;
using System.Security;
using System.Reflection;
using System.Security.Authentication;
using Elmetor.PosCore;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using ServiceResultCode = Elmetor.PosCore.Extensibility.ServiceResultCode;

namespace Elmetor.Ops.Extensibility
{
    public abstract partial class OpsExtensibilityApplication : ExtensibilityAssemblyBase
    {
        /// <summary>
        /// Static field initializers run before the class is first used, so this is built once.
        /// Enumerable.Range yields the integers 0 through 139, and each is converted to
        /// OpsEventType, giving 140 entries in ascending numeric order. Index i holds the value
        /// whose number is i; for example, index 5 holds (OpsEventType)5. Cast&lt;T&gt; unboxes
        /// each int straight to the enum, so numbers with no named member still appear. If the
        /// enum's underlying type were not int, that unboxing would throw during type
        /// initialization. The field is not readonly, and array elements can be reassigned.
        /// </summary>
        private static OpsEventType[] _GeneratedEventTypes = Enumerable.Range(0, 140).Cast<OpsEventType>().ToArray();

        /// <summary>
        /// Pairs one event type with the EventMonitorDelegate bound to it. Because it is a private
        /// nested class, only code inside OpsExtensibilityApplication can create or read these
        /// pairs.
        /// </summary>
        private class EventInfo
        {
            /// <summary>
            /// Both arguments are stored exactly as given, with no validation. A null delegate is
            /// kept as null, and any OpsEventType value is accepted, including one with no named
            /// member.
            /// </summary>
            public EventInfo(OpsEventType type, EventMonitorDelegate underlying_delegate)
            {
                Type = type;
                UnderlyingDelegate = underlying_delegate;
            }

            /// <summary>
            /// The setters are private, so only code inside EventInfo can change these properties.
            /// The constructor is the only place shown that assigns them, so a pair stays fixed
            /// once it is built.
            /// </summary>
            public OpsEventType Type { get; private set; }
            public EventMonitorDelegate UnderlyingDelegate { get; private set; }
        }

        /// <summary>
        /// Handler shape for CAPS start failure notifications. The handler receives the object that
        /// raised the event, plus a CAPSStartFailureNotificationEventArgs carrying the event data.
        /// </summary>
        public delegate EventProcessingInstruction CAPSStartFailureNotificationEventDelegate(object sender, CAPSStartFailureNotificationEventArgs args);
        public delegate EventProcessingInstruction OpsActiveKitchenThemeEventDelegate(object sender, OpsActiveKithenThemeEventArgs args);
        /// <summary>
        /// This delegate and the preview delegate on the next line have identical signatures but
        /// are distinct types. A matching method group converts to either one. An existing instance
        /// of one cannot be assigned to a variable of the other without wrapping it in a new
        /// delegate.
        /// </summary>
        public delegate EventProcessingInstruction OpsAddCheckEventDelegate(object sender, OpsAddCheckEventArgs args);
        public delegate EventProcessingInstruction OpsAddCheckEventPreviewDelegate(object sender, OpsAddCheckEventArgs args);
        public delegate EventProcessingInstruction OpsAdjustClosedCheckEventDelegate(object sender, OpsAdjustClosedCheckEventArgs args);
        public delegate EventProcessingInstruction OpsAdjustClosedCheckEventPreviewDelegate(object sender, OpsAdjustClosedCheckEventArgs args);
        /// <summary>
        /// The ASCII data pair reuses the command argument types: the plain form takes
        /// OpsCommandEventArgs and the preview form takes OpsCommandPreviewEventArgs. A single
        /// handler method therefore cannot serve both forms.
        /// </summary>
        public delegate EventProcessingInstruction OpsAsciiDataEventDelegate(object sender, OpsCommandEventArgs args);
        public delegate EventProcessingInstruction OpsAsciiDataPreviewEventDelegate(object sender, OpsCommandPreviewEventArgs args);
        public delegate EventProcessingInstruction OpsAssignCashDrawerEventDelegate(object sender, OpsAssignCashDrawerEventArgs args);
        public delegate EventProcessingInstruction OpsAsyncExtensibilityMessageDelegate(object sender, OpsAsyncExtensibilityMessageArgs args);
        /// <summary>
        /// The authorization event and its preview share OpsAuthorizationEventArgs, so one method
        /// with that parameter list can be bound to either type.
        /// </summary>
        public delegate EventProcessingInstruction OpsAuthorizationEventDelegate(object sender, OpsAuthorizationEventArgs args);
        public delegate EventProcessingInstruction OpsAuthorizationPreviewEventDelegate(object sender, OpsAuthorizationEventArgs args);
        public delegate EventProcessingInstruction OpsAutomaticDiscountEventDelegate(object sender, OpsAutomaticDiscountEventArgs args);
        public delegate EventProcessingInstruction OpsBackupKdsActiveEventDelegate(object sender, OpsBackupKdsActiveEventArgs args);
        public delegate EventProcessingInstruction OpsBeginCheckEventDelegate(object sender, OpsBeginCheckEventArgs args);
        public delegate EventProcessingInstruction OpsBeginCheckEventPreviewDelegate(object sender, OpsBeginCheckEventArgs args);
        public delegate EventProcessingInstruction OpsCMBankDepositReferenceEntryEventDelegate(object sender, OpsCMBankDepositReferenceEntryEventArgs args);
        public delegate EventProcessingInstruction OpsCancelOrderEventDelegate(object sender, OpsCancelOrderEventArgs args);
        public delegate EventProcessingInstruction OpsCancelOrderEventPreviewDelegate(object sender, OpsCancelOrderEventArgs args);
        public delegate EventProcessingInstruction OpsChangeDueEventDelegate(object sender, OpsChangeDueEventArgs args);
        public delegate EventProcessingInstruction OpsChangeServingPeriodEventDelegate(object sender, OpsChangeServingPeriodEventArgs args);
        public delegate EventProcessingInstruction OpsChangeServingPeriodPreviewEventDelegate(object sender, OpsChangeServingPeriodEventArgs args);
        /// <summary>
        /// Checking the cash drawer hands the handler an OpsTmedEventArgs. The final tender and
        /// pickup/loan delegates further down receive the same argument type.
        /// </summary>
        public delegate EventProcessingInstruction OpsCheckCashDrawerEventDelegate(object sender, OpsTmedEventArgs args);
        public delegate EventProcessingInstruction OpsCheckForOpenChecksEventDelegate(object sender, OpsCheckForOpenChecksEventArgs args);
        /// <summary>
        /// Clock, clock-in and clock-out, plus the two preview forms, all take OpsClockEventArgs.
        /// One method with that parameter list can be bound to any of these five delegate types.
        /// </summary>
        public delegate EventProcessingInstruction OpsClockEventDelegate(object sender, OpsClockEventArgs args);
        public delegate EventProcessingInstruction OpsClockInEventDelegate(object sender, OpsClockEventArgs args);
        public delegate EventProcessingInstruction OpsClockInPreviewEventDelegate(object sender, OpsClockEventArgs args);
        public delegate EventProcessingInstruction OpsClockOutEventDelegate(object sender, OpsClockEventArgs args);
        public delegate EventProcessingInstruction OpsClockOutPreviewEventDelegate(object sender, OpsClockEventArgs args);
        public delegate EventProcessingInstruction OpsCloseCashDrawerEventDelegate(object sender, OpsCloseCashDrawerEventArgs args);
        public delegate EventProcessingInstruction OpsCloseCheckEventDelegate(object sender, OpsCloseCheckEventArgs args);
        public delegate EventProcessingInstruction OpsCloseCheckEventPreviewDelegate(object sender, OpsCloseCheckEventArgs args);
        /// <summary>
        /// Like the ASCII data pair above, the command event and its preview take different
        /// argument types, so a handler written for one does not fit the other.
        /// </summary>
        public delegate EventProcessingInstruction OpsCommandEventDelegate(object sender, OpsCommandEventArgs args);
        public delegate EventProcessingInstruction OpsCommandPreviewEventDelegate(object sender, OpsCommandPreviewEventArgs args);
        public delegate EventProcessingInstruction OpsCreditCardAuthorizationEventDelegate(object sender, OpsCreditCardAuthorizationEventArgs args);
        public delegate EventProcessingInstruction OpsCreditCardAuthorizationPreviewEventDelegate(object sender, OpsCreditCardAuthorizationEventArgs args);
        public delegate EventProcessingInstruction OpsCustomOrderDeviceEventArgsDelegate(object sender, OpsCustomOrderDeviceEventArgs args);
        public delegate EventProcessingInstruction OpsCustomReceiptEventDelegate(object sender, OpsCustomReceiptEventArgs args);
        public delegate EventProcessingInstruction OpsDatabaseTablesChangedEventDelegate(object sender, OpsDatabaseTablesChangedEventArgs args);
        public delegate EventProcessingInstruction OpsDetailFormatQueryEventDelegate(object sender, OpsDetailFormatQueryEventArgs args);
        /// <summary>
        /// The discount engine event and its preview both receive OpsDiscountEngineEventArgs. The
        /// override delegate two lines down takes its own OpsDiscountOverrideEventArgs instead.
        /// </summary>
        public delegate EventProcessingInstruction OpsDiscountEngineEventDelegate(object sender, OpsDiscountEngineEventArgs args);
        public delegate EventProcessingInstruction OpsDiscountEnginePreviewEventDelegate(object sender, OpsDiscountEngineEventArgs args);
        public delegate EventProcessingInstruction OpsDiscountOverrideEventDelegate(object sender, OpsDiscountOverrideEventArgs args);
        public delegate EventProcessingInstruction OpsErrorMessageEventDelegate(object sender, OpsErrorMessageEventArgs args);
        public delegate EventProcessingInstruction OpsEventsEndEventDelegate(object sender, OpsEventsEndEventArgs args);
        public delegate EventProcessingInstruction OpsEventsEndPreviewEventDelegate(object sender, OpsEventsEndEventArgs args);
        /// <summary>
        /// Select, end and start each have a plain and a preview delegate sharing one argument type
        /// per pair.
        /// </summary>
        public delegate EventProcessingInstruction OpsEventsSelectEventDelegate(object sender, OpsEventsSelectEventArgs args);
        public delegate EventProcessingInstruction OpsEventsSelectPreviewEventDelegate(object sender, OpsEventsSelectEventArgs args);
        public delegate EventProcessingInstruction OpsEventsStartEventDelegate(object sender, OpsEventsStartEventArgs args);
        public delegate EventProcessingInstruction OpsEventsStartPreviewEventDelegate(object sender, OpsEventsStartEventArgs args);
        public delegate EventProcessingInstruction OpsExitEventDelegate(object sender, OpsExitEventArgs args);
        /// <summary>
        /// Exiting SIM receives OpsStopSimEventArgs rather than the OpsExitEventArgs used by the
        /// exit delegate just above.
        /// </summary>
        public delegate EventProcessingInstruction OpsExitSimEventDelegate(object sender, OpsStopSimEventArgs args);
        /// <summary>
        /// The six extensibility delegates here all share OpsExtensibilityEventArgs: cancelled,
        /// cancelled void, plain, preview, void and void preview.
        /// </summary>
        public delegate EventProcessingInstruction OpsExtensibilityCancelledEventDelegate(object sender, OpsExtensibilityEventArgs args);
        public delegate EventProcessingInstruction OpsExtensibilityCancelledVoidEventDelegate(object sender, OpsExtensibilityEventArgs args);
        public delegate EventProcessingInstruction OpsExtensibilityEventDelegate(object sender, OpsExtensibilityEventArgs args);
        public delegate EventProcessingInstruction OpsExtensibilityPreviewEventDelegate(object sender, OpsExtensibilityEventArgs args);
        public delegate EventProcessingInstruction OpsExtensibilityVoidEventDelegate(object sender, OpsExtensibilityEventArgs args);
        public delegate EventProcessingInstruction OpsExtensibilityVoidPreviewEventDelegate(object sender, OpsExtensibilityEventArgs args);
        /// <summary>
        /// Final tender receives the same OpsTmedEventArgs as the cash drawer check and the
        /// pickup/loan pair.
        /// </summary>
        public delegate EventProcessingInstruction OpsFinalTenderEventDelegate(object sender, OpsTmedEventArgs args);
        /// <summary>
        /// Check number formatting receives OpsGenerateAlternateCheckNumberEventArgs, an argument
        /// type whose name differs from the delegate's.
        /// </summary>
        public delegate EventProcessingInstruction OpsFormatCheckNumberEventDelegate(object sender, OpsGenerateAlternateCheckNumberEventArgs args);
        public delegate EventProcessingInstruction OpsInitEventDelegate(object sender, OpsInitEventArgs args);
        public delegate EventProcessingInstruction OpsItemDoneEventDelegate(object sender, OpsItemDoneEventArgs args);
        public delegate EventProcessingInstruction OpsItemSelectedEventDelegate(object sender, OpsItemSelectedEventArgs args);
        /// <summary>
        /// The menu item return and void delegates are declared only in preview form, and both take
        /// OpsMenuItemEventArgs.
        /// </summary>
        public delegate EventProcessingInstruction OpsMiReturnPreviewEventDelegate(object sender, OpsMenuItemEventArgs args);
        public delegate EventProcessingInstruction OpsMiVoidPreviewEventDelegate(object sender, OpsMenuItemEventArgs args);
        public delegate EventProcessingInstruction OpsNavigationItemSelectedEventDelegate(object sender, OpsNavigationItemSelectedArgs args);
        public delegate EventProcessingInstruction OpsNewTransactionEventDelegate(object sender, OpsNewTransactionEventArgs args);
        public delegate EventProcessingInstruction OpsNoSaleEventDelegate(object sender, OpsNoSaleEventArgs args);
        public delegate EventProcessingInstruction OpsNoSalePreviewEventDelegate(object sender, OpsNoSaleEventArgs args);
        public delegate EventProcessingInstruction OpsOpenCashDrawerEventDelegate(object sender, OpsOpenCashDrawerEventArgs args);
        public delegate EventProcessingInstruction OpsOrderTypeChangedEventDelegate(object sender, OpsOrderTypeChangedEventArgs args);
        public delegate EventProcessingInstruction OpsOrderTypeChangedPreviewEventDelegate(object sender, OpsOrderTypeChangedEventArgs args);
        public delegate EventProcessingInstruction OpsPageLoadedEventDelegate(object sender, OpsPageLoadedEventArgs args);
        public delegate EventProcessingInstruction OpsPickUpCheckEventDelegate(object sender, OpsPickUpCheckEventArgs args);
        public delegate EventProcessingInstruction OpsPickUpCheckEventPreviewDelegate(object sender, OpsPickUpCheckEventArgs args);
        /// <summary>
        /// The pickup/loan plain and preview forms both take OpsTmedEventArgs, so one handler
        /// method fits either.
        /// </summary>
        public delegate EventProcessingInstruction OpsPickupLoanEventDelegate(object sender, OpsTmedEventArgs args);
        public delegate EventProcessingInstruction OpsPickupLoanPreviewEventDelegate(object sender, OpsTmedEventArgs args);
        public delegate EventProcessingInstruction OpsPrinterDataEventDelegate(object sender, OpsPrinterDataArgs args);
        public delegate EventProcessingInstruction OpsReadyEventDelegate(object sender, OpsReadyEventArgs args);
        /// <summary>
        /// The receipt count delegate is matched to OpsQueryPrintReceiptCountEventArgs rather than
        /// an args type carrying its own name.
        /// </summary>
        public delegate EventProcessingInstruction OpsReceiptCountEventDelegate(object sender, OpsQueryPrintReceiptCountEventArgs args);
        /// <summary>
        /// The reopen and reprint closed check delegates each come as a plain and a preview form
        /// sharing one argument type per pair.
        /// </summary>
        public delegate EventProcessingInstruction OpsReopenClosedCheckEventDelegate(object sender, OpsReopenClosedCheckEventArgs args);
        public delegate EventProcessingInstruction OpsReopenClosedCheckEventPreviewDelegate(object sender, OpsReopenClosedCheckEventArgs args);
        public delegate EventProcessingInstruction OpsReportGeneratedEventDelegate(object sender, OpsReportGeneratedEventArgs args);
        public delegate EventProcessingInstruction OpsReportGeneratedPreviewEventDelegate(object sender, OpsReportGeneratedEventArgs args);
        public delegate EventProcessingInstruction OpsReprintClosedCheckEventDelegate(object sender, OpsReprintClosedCheckEventArgs args);
        public delegate EventProcessingInstruction OpsReprintClosedCheckEventPreviewDelegate(object sender, OpsReprintClosedCheckEventArgs args);
        /// <summary>
        /// Selected item changes receive OpsSelectedItemChangedEventArgs. No preview delegate is
        /// declared next to this one.
        /// </summary>
        public delegate EventProcessingInstruction OpsSelectedItemChangedEventDelegate(object sender, OpsSelectedItemChangedEventArgs args);
    }
}
