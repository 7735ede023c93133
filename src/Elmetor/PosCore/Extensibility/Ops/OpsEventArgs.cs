/*
 * Event argument classes grouped by area: workstation and session, checks, menu items, discounts
 * and service charges, tenders and totals, cash drawers and devices. Each passes its OpsEventType
 * to OpsEventMonitorArgs or to a check base class and stores the constructor values in members
 * with private setters. Set... methods switch EventType, so one object can be raised first as a
 * preview and then as the final, cancelled or void event. Several classes wrap an info object and
 * write through to it, so a handler's change lands on the item being posted.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using ExtDataStoreClient = Elmetor.PosCore.Extensibility.DataStore.DataStoreClient;

namespace Elmetor.PosCore.Extensibility.Ops
{
    // The arguments of the events Ops raises to extension applications. Each carries what the
    // raising code passes, and the settable members are what a handler may hand back; the raising
    // code reads them after the event returns.

    // ---------------------------------------------------------------- workstation and session

    public class CAPSStartFailureNotificationEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Carries no data: the event type alone says what happened, as with the other
        /// parameterless classes in this group.
        /// </summary>
        public CAPSStartFailureNotificationEventArgs() : base(OpsEventType.CAPSStartFailureNotificationEvent)
        {
        }
    }

    /// <summary>
    /// OpsInitEventArgs, OpsReadyEventArgs and OpsExitEventArgs each fix one event type in the
    /// constructor and add no members.
    /// </summary>
    public class OpsInitEventArgs : OpsEventMonitorArgs
    {
        public OpsInitEventArgs() : base(OpsEventType.OpsInitEvent)
        {
        }
    }

    public class OpsReadyEventArgs : OpsEventMonitorArgs
    {
        public OpsReadyEventArgs() : base(OpsEventType.OpsReadyEvent)
        {
        }
    }

    public class OpsExitEventArgs : OpsEventMonitorArgs
    {
        public OpsExitEventArgs() : base(OpsEventType.OpsExitEvent)
        {
        }
    }

    /// <summary>
    /// The start and stop pair differ only in the event type they pass to the base.
    /// </summary>
    public class OpsStartSimEventArgs : OpsEventMonitorArgs
    {
        public OpsStartSimEventArgs() : base(OpsEventType.OpsStartSimEvent)
        {
        }
    }

    public class OpsStopSimEventArgs : OpsEventMonitorArgs
    {
        public OpsStopSimEventArgs() : base(OpsEventType.OpsStopSimEvent)
        {
        }
    }

    /// <summary>
    /// The up and down workstation events are separate classes with no payload; these args do not
    /// say which workstation.
    /// </summary>
    public class OpsWorkstationUpEventArgs : OpsEventMonitorArgs
    {
        public OpsWorkstationUpEventArgs() : base(OpsEventType.OpsWorkstationUpEvent)
        {
        }
    }

    public class OpsWorkstationDownEventArgs : OpsEventMonitorArgs
    {
        public OpsWorkstationDownEventArgs() : base(OpsEventType.OpsWorkstationDownEvent)
        {
        }
    }

    /// <summary>
    /// Fixed to the timer event type with nothing else, so a handler learns only that the timer
    /// fired.
    /// </summary>
    public class OpsTimerEventArgs : OpsEventMonitorArgs
    {
        public OpsTimerEventArgs() : base(OpsEventType.OpsTimerEvent)
        {
        }
    }

    public class OpsNewTransactionEventArgs : OpsEventMonitorArgs
    {
        public OpsNewTransactionEventArgs() : base(OpsEventType.OpsNewTransactionEvent)
        {
        }
    }

    public class OpsErrorMessageEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// The message is fixed at construction; the private setter keeps handlers from changing
        /// it.
        /// </summary>
        public OpsErrorMessageEventArgs(string message) : base(OpsEventType.OpsErrorMessage)
        {
            Message = message;
        }

        /// <summary>
        /// The error text shown to the operator.
        /// </summary>
        public string Message { get; private set; }
    }

    /// <summary>
    /// Changes holds the very list passed to the constructor, not a copy, so any later change to
    /// that list by either side is visible to the other.
    /// </summary>
    public class OpsDatabaseTablesChangedEventArgs : OpsEventMonitorArgs
    {
        public OpsDatabaseTablesChangedEventArgs(List<DatabaseTableData> changes) : base(OpsEventType.OpsDatabaseTablesChangedEvent)
        {
            Changes = changes;
        }

        public List<DatabaseTableData> Changes { get; private set; }
    }

    /// <summary>
    /// PageNumber is the page passed in; any int is accepted.
    /// </summary>
    public class OpsPageLoadedEventArgs : OpsEventMonitorArgs
    {
        public OpsPageLoadedEventArgs(int pageNumber) : base(OpsEventType.OpsPageLoadedEvent)
        {
            PageNumber = pageNumber;
        }

        public int PageNumber { get; private set; }
    }

    /// <summary>
    /// Like the navigation args, the printer data args below carry nothing beyond their event type.
    /// </summary>
    public class OpsNavigationItemSelectedArgs : OpsEventMonitorArgs
    {
        public OpsNavigationItemSelectedArgs() : base(OpsEventType.OpsNavigationItemSelectedEvent)
        {
        }
    }

    public class OpsPrinterDataArgs : OpsEventMonitorArgs
    {
        public OpsPrinterDataArgs() : base(OpsEventType.OpsPrinterDataEvent)
        {
        }
    }

    /// <summary>
    /// ReportNumber is fixed; only the event type changes, from preview to generated, and calling
    /// SetReportGeneratedEvent twice leaves the same type.
    /// </summary>
    public class OpsReportGeneratedEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Starts as the preview; SetReportGeneratedEvent switches to the final event once the
        /// report exists.
        /// </summary>
        public OpsReportGeneratedEventArgs(int reportNumber) : base(OpsEventType.OpsReportGeneratedPreviewEvent)
        {
            ReportNumber = reportNumber;
        }

        public int ReportNumber { get; private set; }

        public void SetReportGeneratedEvent()
        {
            EventType = OpsEventType.OpsReportGeneratedEvent;
        }
    }

    /// <summary>
    /// Everything is fixed at construction. ShiftType holds the type argument exactly as passed, so
    /// a value other than 1 or 2 goes through unchanged; LastIncrementUtc is named as UTC.
    /// </summary>
    public class OpsShiftIncrementEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// type is 1 for an employee shift and 2 for a cashier shift.
        /// </summary>
        public OpsShiftIncrementEventArgs(int shiftNumber, int type, long objectNumber, DateTime lastIncrementUtc)
            : base(OpsEventType.OpsShiftIncrement)
        {
            ShiftNumber = shiftNumber;
            ShiftType = type;
            ObjectNumber = objectNumber;
            LastIncrementUtc = lastIncrementUtc;
        }

        public int ShiftNumber { get; private set; }
        public int ShiftType { get; private set; }
        public long ObjectNumber { get; private set; }
        public DateTime LastIncrementUtc { get; private set; }
    }

    /// <summary>
    /// EmployeeID stays fixed across the switch; SetEvent changes only EventType, so the same
    /// object serves both the sign-in preview and the sign-in.
    /// </summary>
    public class OpsSignInPreviewEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Starts as the preview; SetEvent switches to the sign-in itself.
        /// </summary>
        public OpsSignInPreviewEventArgs(long employeeID) : base(OpsEventType.OpsSignInPreviewEvent)
        {
            EmployeeID = employeeID;
        }

        public long EmployeeID { get; private set; }

        public void SetEvent()
        {
            EventType = OpsEventType.OpsSignInEvent;
        }
    }

    /// <summary>
    /// All three values are fixed at construction and survive SetEvent, so handlers of the preview
    /// and of the sign-out see the same employee, tender number and RaisedFrom.
    /// </summary>
    public class OpsSignOutPreviewEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// What led to the sign-out.
        /// </summary>
        public enum SignOutEventRaisedFrom
        {
            System,
            TenderMedia,
            CompleteTransaction,
            AfterPostAllInfo,
            AfterTransactionShutdown,
            ServiceTotalPickUpLoanTransEnded,
            NoSale,
            Reprint,
            TipAction,
            TransactionCancel,
            TransactionCanceled,
            Void
        }

        /// <summary>
        /// Starts as the preview; SetEvent switches to the sign-out itself.
        /// </summary>
        public OpsSignOutPreviewEventArgs(long employeeID, int tenderMediaObjectNumber, SignOutEventRaisedFrom raisedFrom)
            : base(OpsEventType.OpsSignOutPreviewEvent)
        {
            EmployeeID = employeeID;
            TenderMediaObjectNumber = tenderMediaObjectNumber;
            RaisedFrom = raisedFrom;
        }

        public long EmployeeID { get; private set; }
        public int TenderMediaObjectNumber { get; private set; }
        public SignOutEventRaisedFrom RaisedFrom { get; private set; }

        public void SetEvent()
        {
            EventType = OpsEventType.OpsSignOutEvent;
        }
    }

    /// <summary>
    /// Starts as the plain clock event; one of the four Set... methods then picks the clock-in or
    /// clock-out preview or final type. They can be called in any order, and the last call wins.
    /// </summary>
    public class OpsClockEventArgs : OpsEventMonitorArgs
    {
        public OpsClockEventArgs(long employeeID, int jobID, bool onBreak) : base(OpsEventType.OpsClockEvent)
        {
            EmployeeID = employeeID;
            JobID = jobID;
            OnBreak = onBreak;
        }

        public long EmployeeID { get; private set; }
        public int JobID { get; private set; }
        public bool OnBreak { get; private set; }

        public void SetClockInPreview()
        {
            EventType = OpsEventType.OpsClockInPreviewEvent;
        }

        public void SetClockIn()
        {
            EventType = OpsEventType.OpsClockInEvent;
        }

        public void SetClockOutPreview()
        {
            EventType = OpsEventType.OpsClockOutPreviewEvent;
        }

        public void SetClockOut()
        {
            EventType = OpsEventType.OpsClockOutEvent;
        }
    }

    /// <summary>
    /// SetEvent puts back the type the constructor chose, so the raising code can switch to the
    /// preview and back again on the same object; the employee and privilege data never change.
    /// </summary>
    public class OpsAuthorizationEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Starts as the final event; SetPreviewEvent switches to the preview, which handlers may
        /// refuse.
        /// </summary>
        public OpsAuthorizationEventArgs(Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID employeeID, long objectNumber,
            string firstName, string lastName, int privilege, string privilegeName)
            : base(OpsEventType.OnOpsAuthorizationEvent)
        {
            EmployeeID = employeeID;
            ObjectNumber = objectNumber;
            FirstName = firstName;
            LastName = lastName;
            Privilege = privilege;
            PrivilegeName = privilegeName;
        }

        public Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID EmployeeID { get; private set; }
        public long ObjectNumber { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public int Privilege { get; private set; }
        public string PrivilegeName { get; private set; }

        public void SetEvent()
        {
            EventType = OpsEventType.OnOpsAuthorizationEvent;
        }

        public void SetPreviewEvent()
        {
            EventType = OpsEventType.OnOpsAuthorizationPreviewEvent;
        }
    }

    /// <summary>
    /// The ProcedureTypes value is kept unchanged through the switch from preview to change.
    /// </summary>
    public class OpsChangeServingPeriodEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Starts as the preview; SetChangeServingPeriodEvent switches to the change itself.
        /// </summary>
        public OpsChangeServingPeriodEventArgs(ProcedureTypes procedureType) : base(OpsEventType.OnOpsChangeServingPeriodPreviewEvent)
        {
            ProcedureType = procedureType;
        }

        public ProcedureTypes ProcedureType { get; private set; }

        public void SetChangeServingPeriodEvent()
        {
            EventType = OpsEventType.OnOpsChangeServingPeriodEvent;
        }
    }

    public class OpsVoidReasonEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// What the reason is asked for.
        /// </summary>
        public enum ReasonType
        {
            Unknown,
            Void,
            Return,
            NewLine,
            PreviousRoundReference,
            ServiceCharge,
            Check,
            CancelOrder,
            Trans,
            Transaction
        }

        /// <summary>
        /// Type is fixed; Prompt begins as the prompt argument, so a handler can see whether a
        /// prompt was planned before it decides.
        /// </summary>
        public OpsVoidReasonEventArgs(ReasonType type, bool prompt) : base(OpsEventType.OnOpsVoidReasonEvent)
        {
            Type = type;
            Prompt = prompt;
        }

        public ReasonType Type { get; private set; }

        /// <summary>
        /// Whether the operator is asked for a reason; a handler may turn the prompt off or on.
        /// </summary>
        public bool Prompt { get; set; }
    }

    public class OpsVoucherEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Payment and VoucherData are fixed references for the handler to read. PrintData starts
        /// null, so a handler that does nothing leaves it null.
        /// </summary>
        public OpsVoucherEventArgs(Elmetor.Payment.PayableBase payment, Elmetor.Payment.PaymentVoucherData voucherData)
            : base(OpsEventType.OnOpsVoucherEvent)
        {
            Payment = payment;
            VoucherData = voucherData;
        }

        public Elmetor.Payment.PayableBase Payment { get; private set; }
        public Elmetor.Payment.PaymentVoucherData VoucherData { get; private set; }

        /// <summary>
        /// The print job a handler supplies, usually the voucher lines as a list of strings; when
        /// set it is printed instead of the standard voucher.
        /// </summary>
        public List<string> PrintData { get; set; }
    }

    public class OpsGenerateAlternateCheckNumberEventArgs : OpsEventMonitorArgs
    {
        public OpsGenerateAlternateCheckNumberEventArgs() : base(OpsEventType.OnOpsFormatCheckNumberEvent)
        {
        }
    }

    public class OpsQueryPrintReceiptCountEventArgs : OpsEventMonitorArgs
    {
        public OpsQueryPrintReceiptCountEventArgs() : base(OpsEventType.OnOpsReceiptCountEvent)
        {
        }
    }

    public class OpsCustomReceiptEventArgs : OpsEventMonitorArgs
    {
        public OpsCustomReceiptEventArgs() : base(OpsEventType.OnOpsCustomReceiptEvent)
        {
        }
    }

    // ---------------------------------------------------------------- checks

    public class OpsBeginCheckEventArgs : OpsCheckEventArgs
    {
        /// <summary>
        /// The check events in this group pass two event types to OpsCheckEventArgs, the final one
        /// and then the preview, and add no members; the check itself is not carried by these args.
        /// </summary>
        public OpsBeginCheckEventArgs() : base(OpsEventType.OpsBeginCheckEvent, OpsEventType.OpsBeginCheckEventPreview)
        {
        }
    }

    public class OpsAddCheckEventArgs : OpsCheckEventArgs
    {
        public OpsAddCheckEventArgs() : base(OpsEventType.OpsAddCheckEvent, OpsEventType.OpsAddCheckEventPreview)
        {
        }
    }

    public class OpsTransferCheckEventArgs : OpsCheckEventArgs
    {
        public OpsTransferCheckEventArgs() : base(OpsEventType.OpsTransferCheckEvent, OpsEventType.OpsTransferCheckEventPreview)
        {
        }
    }

    public class OpsCloseCheckEventArgs : OpsCheckEventArgs
    {
        public OpsCloseCheckEventArgs() : base(OpsEventType.OpsCloseCheckEvent, OpsEventType.OpsCloseCheckEventPreview)
        {
        }
    }

    public class OpsCancelOrderEventArgs : OpsCheckEventArgs
    {
        public OpsCancelOrderEventArgs() : base(OpsEventType.OpsCancelOrderEvent, OpsEventType.OpsCancelOrderEventPreview)
        {
        }
    }

    public class OpsReopenClosedCheckEventArgs : OpsCheckEventArgs
    {
        public OpsReopenClosedCheckEventArgs() : base(OpsEventType.OpsReopenClosedCheckEvent, OpsEventType.OpsReopenClosedCheckEventPreview)
        {
        }
    }

    public class OpsReprintClosedCheckEventArgs : OpsCheckEventArgs
    {
        public OpsReprintClosedCheckEventArgs() : base(OpsEventType.OpsReprintClosedCheckEvent, OpsEventType.OpsReprintClosedCheckEventPreview)
        {
        }
    }

    /// <summary>
    /// Pick up and adjust closed check derive from TransactionCheckEventArgs instead, which also
    /// takes the GuestCheck being acted on.
    /// </summary>
    public class OpsPickUpCheckEventArgs : TransactionCheckEventArgs
    {
        public OpsPickUpCheckEventArgs(GuestCheck guestCheck)
            : base(OpsEventType.OpsPickUpCheckEvent, OpsEventType.OpsPickUpCheckEventPreview, guestCheck)
        {
        }
    }

    public class OpsAdjustClosedCheckEventArgs : TransactionCheckEventArgs
    {
        public OpsAdjustClosedCheckEventArgs(GuestCheck guestCheck)
            : base(OpsEventType.OpsAdjustClosedCheckEvent, OpsEventType.OpsAdjustClosedCheckEventPreview, guestCheck)
        {
        }
    }

    /// <summary>
    /// Only the event type; unlike the check classes around it, this derives straight from
    /// OpsEventMonitorArgs and has no preview type.
    /// </summary>
    public class OpsCheckForOpenChecksEventArgs : OpsEventMonitorArgs
    {
        public OpsCheckForOpenChecksEventArgs() : base(OpsEventType.OpsCheckForOpenChecks)
        {
        }
    }

    /// <summary>
    /// Passes the void check type and false to its base and overrides SetEvent and SetPreviewEvent,
    /// so the same object can move between the void check preview and the void.
    /// </summary>
    public class OpsVoidCheckEventArgs : OpsVoidCheckEventArgsBase
    {
        public OpsVoidCheckEventArgs() : base(OpsEventType.OpsVoidCheckEvent, false)
        {
        }

        public override void SetEvent()
        {
            EventType = OpsEventType.OpsVoidCheckEvent;
        }

        public override void SetPreviewEvent()
        {
            EventType = OpsEventType.OpsVoidCheckEventPreview;
        }
    }

    /// <summary>
    /// A void of a closed check. It is a check void, so handlers of the closed check void preview,
    /// which take OpsVoidCheckEventArgs, receive it too.
    /// </summary>
    public class OpsVoidClosedCheckEventArgs : OpsVoidCheckEventArgs
    {
        /// <summary>
        /// The implicit base call runs OpsVoidCheckEventArgs(), which starts with the plain void
        /// check type; this constructor then overwrites it, so a new instance begins as the closed
        /// check void.
        /// </summary>
        public OpsVoidClosedCheckEventArgs()
        {
            EventType = OpsEventType.OpsVoidClosedCheckEvent;
        }

        /// <summary>
        /// Overriding both setters keeps the switches inside the closed check events; without these
        /// overrides, SetEvent and SetPreviewEvent would fall back to the plain void check types.
        /// </summary>
        public override void SetEvent()
        {
            EventType = OpsEventType.OpsVoidClosedCheckEvent;
        }

        public override void SetPreviewEvent()
        {
            EventType = OpsEventType.OpsVoidClosedCheckEventPreview;
        }
    }

    public class OpsTransactionCancelPreviewEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Starts as the preview; SetEvent switches to the cancel itself.
        /// </summary>
        public OpsTransactionCancelPreviewEventArgs() : base(OpsEventType.OpsTransactionCancelPreviewEvent)
        {
        }

        /// <summary>
        /// Changes only EventType, and this class has no method that switches back to the preview.
        /// </summary>
        public void SetEvent()
        {
            EventType = OpsEventType.OpsTransactionCancelEvent;
        }
    }

    /// <summary>
    /// OrderTypeNumber is fixed at construction; the final and preview order type changed types go
    /// to the check base.
    /// </summary>
    public class OpsOrderTypeChangedEventArgs : OpsCheckEventArgs
    {
        public OpsOrderTypeChangedEventArgs(short orderTypeNumber)
            : base(OpsEventType.OnOpsOrderTypeChangedEvent, OpsEventType.OnOpsOrderTypeChangedPreviewEvent)
        {
            OrderTypeNumber = orderTypeNumber;
        }

        public short OrderTypeNumber { get; private set; }
    }

    /// <summary>
    /// The start and end classes share one shape: a fixed event definition id plus a final and a
    /// preview event type for the check base.
    /// </summary>
    public class OpsEventsStartEventArgs : OpsCheckEventArgs
    {
        public OpsEventsStartEventArgs(long eventDefID) : base(OpsEventType.OpsEventsStart, OpsEventType.OpsEventsStartPreview)
        {
            EventDefID = eventDefID;
        }

        public long EventDefID { get; private set; }
    }

    public class OpsEventsEndEventArgs : OpsCheckEventArgs
    {
        public OpsEventsEndEventArgs(long eventDefID) : base(OpsEventType.OpsEventsEnd, OpsEventType.OpsEventsEndPreview)
        {
            EventDefID = eventDefID;
        }

        public long EventDefID { get; private set; }
    }

    /// <summary>
    /// Carries the selected group event and the operator key, both fixed. OperatorID here is the
    /// core DbKey type, not the extension one that EmployeeSession uses.
    /// </summary>
    public class OpsEventsSelectEventArgs : OpsCheckEventArgs
    {
        public OpsEventsSelectEventArgs(long groupEventDefID, Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID operatorID)
            : base(OpsEventType.OpsEventsSelect, OpsEventType.OpsEventsSelectPreview)
        {
            GroupEventDefID = groupEventDefID;
            OperatorID = operatorID;
        }

        /// <summary>
        /// The selected group event, 0 when the selection was cleared.
        /// </summary>
        public long GroupEventDefID { get; private set; }
        public Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID OperatorID { get; private set; }
    }

    public class OpsDetailFormatQueryEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Hands a handler the texts a check line is about to be shown with; what the handler
        /// leaves in the text members is what is shown.
        /// </summary>
        public OpsDetailFormatQueryEventArgs(DeviceType deviceType, CheckDetailItem detail, string salesCountText, string nameText, string totalText)
            : base(OpsEventType.OpsDetailFormatQueryEvent)
        {
            DeviceType = deviceType;
            Detail = detail;
            SalesCountText = salesCountText;
            NameText = nameText;
            TotalText = totalText;
        }

        public DeviceType DeviceType { get; private set; }
        /// <summary>
        /// Detail is the extension CheckDetailItem of this namespace, so handlers read the line
        /// through that type's members.
        /// </summary>
        public CheckDetailItem Detail { get; private set; }
        public string SalesCountText { get; set; }
        public string NameText { get; set; }
        public string TotalText { get; set; }
        /// <summary>
        /// ReturnData and UIRenderHints start null and are typed object, so the handler and the
        /// raising code must agree on what they hold.
        /// </summary>
        public object ReturnData { get; set; }
        public object UIRenderHints { get; set; }
    }

    public class OpsCustomOrderDeviceEventArgs : OpsEventMonitorArgs
    {
        public OpsCustomOrderDeviceEventArgs(DeviceType deviceType, List<ExtensibilityOpsDisplayDetail> items, string name)
            : base(OpsEventType.OnOpsCustomOrderDeviceGenerationEvent)
        {
            DeviceType = deviceType;
            Items = items;
            Name = name;
        }

        public DeviceType DeviceType { get; private set; }
        /// <summary>
        /// Items is the list passed in, not a copy.
        /// </summary>
        public List<ExtensibilityOpsDisplayDetail> Items { get; private set; }
        /// <summary>
        /// Declared new, so it hides an inherited Name: code that holds these args as
        /// OpsEventMonitorArgs reads the base member, not this one.
        /// </summary>
        public new string Name { get; private set; }

        /// <summary>
        /// What a handler builds for the order device; it is what the device is sent.
        /// </summary>
        public object ReturnData { get; set; }
    }

    // ---------------------------------------------------------------- menu items

    public class OpsItemSelectedEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// The item selection events carry no item; a handler has only the event type to go on.
        /// </summary>
        public OpsItemSelectedEventArgs() : base(OpsEventType.OpsItemSelected)
        {
        }
    }

    public class OpsItemDoneEventArgs : OpsEventMonitorArgs
    {
        public OpsItemDoneEventArgs() : base(OpsEventType.OpsItemDone)
        {
        }
    }

    public class OpsSelectedItemChangedEventArgs : OpsEventMonitorArgs
    {
        public OpsSelectedItemChangedEventArgs() : base(OpsEventType.OpsSelectedItemChangedEvent)
        {
        }
    }

    public class OpsSelectedItemCompleteQueryEventArgs : OpsEventMonitorArgs
    {
        public OpsSelectedItemCompleteQueryEventArgs() : base(OpsEventType.OpsSelectedItemCompleteQueryEvent)
        {
            // Complete starts true, so the item counts as complete unless some handler clears it;
            // DisplayError starts false.
            Complete = true;
        }

        /// <summary>
        /// Whether the selected item may be left; a handler clears it to keep the operator on the
        /// item.
        /// </summary>
        public bool Complete { get; set; }

        /// <summary>
        /// With Complete cleared, whether the operator is told why.
        /// </summary>
        public bool DisplayError { get; set; }
    }

    public class OpsMenuItemEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// The only copy of the item data. MenuItemData hands out this same object, so a handler
        /// can change more than Count and Total through it, and a change made by one handler is
        /// seen by the next.
        /// </summary>
        private readonly MenuItemInstanceData mData;

        /// <summary>
        /// Starts as the preview of ordering (of returning, when isReturn); the Set... methods
        /// switch to the other menu item events. Count and Total read and write the item being
        /// ordered, so a handler's change is what gets ordered.
        /// </summary>
        public OpsMenuItemEventArgs(MenuItemInstanceData data, bool isReturn, ExtDataStoreClient dataStore)
            : base(isReturn ? OpsEventType.OpsMiReturnPreviewEvent : OpsEventType.OpsMiPreviewEvent)
        {
            mData = data;
            IsReturn = isReturn;
            DataStore = dataStore;
        }

        public MenuItemInstanceData MenuItemData
        {
            get { return mData; }
        }

        public bool IsReturn { get; private set; }
        /// <summary>
        /// DataStore is the client passed in, typed by the ExtDataStoreClient alias at the top; the
        /// menu item, discount, service charge and tender args each carry one.
        /// </summary>
        public ExtDataStoreClient DataStore { get; private set; }

        /// <summary>
        /// The detail link the ordered item got on the check.
        /// </summary>
        public int DetailLink { get; set; }

        public int Count
        {
            // The getter casts the stored count to int, so a handler always reads an int here.
            get { return (int)mData.Count; }
            set { mData.Count = value; }
        }

        public decimal Total
        {
            get { return (decimal)mData.Total; }
            set { mData.Total = value; }
        }

        /// <summary>
        /// IsReturn chooses between the return and the ordinary types in SetEvent and
        /// SetCancelledEvent, so a return stays a return through every switch; the void methods use
        /// one type for both cases.
        /// </summary>
        public void SetEvent()
        {
            EventType = IsReturn ? OpsEventType.OpsMiReturn : OpsEventType.OpsMi;
        }

        public void SetCancelledEvent()
        {
            EventType = IsReturn ? OpsEventType.OpsMiCancelledReturn : OpsEventType.OpsMiCancelled;
        }

        /// <summary>
        /// Stores the reason before switching, so VoidReason is already set when the preview is
        /// raised; before any void call it holds its default.
        /// </summary>
        public void SetVoidPreviewEvent(OpsVoidReason reason)
        {
            VoidReason = reason;
            EventType = OpsEventType.OpsMiVoidPreviewEvent;
        }

        /// <summary>
        /// Calls the base first and then sets EventType, so the menu item void type is what remains
        /// whatever the base call sets.
        /// </summary>
        public override void SetVoidEvent()
        {
            base.SetVoidEvent();
            EventType = OpsEventType.OpsMiVoid;
        }

        public OpsVoidReason VoidReason { get; private set; }
    }

    public class OpsMenuItemTareWeightEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// TareWeight starts at zero until a handler sets it.
        /// </summary>
        public OpsMenuItemTareWeightEventArgs(MenuItemInstanceData data, ExtDataStoreClient dataStore)
            : base(OpsEventType.OpsWeighedMiEvent)
        {
            MenuItemData = data;
            DataStore = dataStore;
        }

        public MenuItemInstanceData MenuItemData { get; private set; }
        public ExtDataStoreClient DataStore { get; private set; }

        /// <summary>
        /// The tare a handler supplies for the weighed item.
        /// </summary>
        public decimal TareWeight { get; set; }
    }

    // ---------------------------------------------------------------- discounts and service charges

    public class OpsDiscountEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// As with menu items, Count and Total write through to this DiscountInfo, and the
        /// DiscountInfo property returns the same object.
        /// </summary>
        private readonly DiscountInfo mInfo;

        /// <summary>
        /// Starts as the discount preview; the Set... methods switch to the other discount events.
        /// </summary>
        public OpsDiscountEventArgs(DiscountInfo info, bool isReturn, ExtDataStoreClient dataStore)
            : base(OpsEventType.OpsDscPreview)
        {
            mInfo = info;
            IsReturn = isReturn;
            DataStore = dataStore;
            // MealEmplId starts as a new default EmployeeID rather than null, so a handler can
            // read it even when the discount is not an employee meal.
            MealEmplId = new Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.EmployeeID();
        }

        public DiscountInfo DiscountInfo
        {
            get { return mInfo; }
        }

        /// <summary>
        /// The as cast yields null when Def is not a DbDiscount, so callers check DiscountDef
        /// before using it.
        /// </summary>
        public DbDiscount DiscountDef
        {
            get { return mInfo.Def as DbDiscount; }
        }

        public bool IsReturn { get; private set; }
        public ExtDataStoreClient DataStore { get; private set; }

        /// <summary>
        /// The employee whose meal the discount is for, when it is an employee meal discount.
        /// </summary>
        public Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.EmployeeID MealEmplId { get; set; }

        public int Count
        {
            get { return (int)mInfo.Count; }
            set { mInfo.Count = value; }
        }

        public decimal Total
        {
            get { return (decimal)mInfo.Total; }
            set { mInfo.Total = value; }
        }

        /// <summary>
        /// Unlike the menu item args, these setters ignore IsReturn: a returned discount moves
        /// through the same event types as an ordinary one.
        /// </summary>
        public void SetDiscountEvent()
        {
            EventType = OpsEventType.OpsDsc;
        }

        public void SetCancelledEvent()
        {
            EventType = OpsEventType.OpsDscCancelled;
        }

        public void SetVoidEventPreview(OpsVoidReason reason)
        {
            VoidReason = reason;
            EventType = OpsEventType.OpsDscVoidPreview;
        }

        public override void SetVoidEvent()
        {
            base.SetVoidEvent();
            EventType = OpsEventType.OpsDscVoid;
        }

        public OpsVoidReason VoidReason { get; private set; }
    }

    public class OpsDiscountOverrideEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// DiscountOverride starts as the discount's own total; a handler replaces it with the
        /// amount to apply.
        /// </summary>
        public OpsDiscountOverrideEventArgs(long objectNumber, int count, decimal total)
            : base(OpsEventType.OpsDiscountOverrideEvent)
        {
            ObjectNumber = objectNumber;
            Count = count;
            Total = total;
            // Example: objectNumber 12, count 1 and total -5.00 give Total and DiscountOverride
            // -5.00; a handler that sets DiscountOverride to -3.00 leaves Total at -5.00, so both
            // the original and the new amount stay visible.
            DiscountOverride = total;
        }

        public long ObjectNumber { get; private set; }
        public int Count { get; private set; }
        public decimal Total { get; private set; }
        public decimal DiscountOverride { get; set; }
    }

    /// <summary>
    /// The same data as the override args but with nothing writable; ObjectNumber is an int here,
    /// where the override args use a long.
    /// </summary>
    public class OpsAutomaticDiscountEventArgs : OpsEventMonitorArgs
    {
        public OpsAutomaticDiscountEventArgs(int objectNumber, int count, decimal total)
            : base(OpsEventType.OpsAutomaticDiscountEvent)
        {
            ObjectNumber = objectNumber;
            Count = count;
            Total = total;
        }

        public int ObjectNumber { get; private set; }
        public int Count { get; private set; }
        public decimal Total { get; private set; }
    }

    public class OpsDiscountEngineEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Starts as the preview; SetDiscountEngineEvent switches to the final event once the
        /// discount engine has run.
        /// </summary>
        public OpsDiscountEngineEventArgs(bool automatic) : base(OpsEventType.OpsDiscountEnginePreview)
        {
            Automatic = automatic;
        }

        public bool Automatic { get; private set; }

        /// <summary>
        /// Automatic is fixed at construction and survives the switch.
        /// </summary>
        public void SetDiscountEngineEvent()
        {
            EventType = OpsEventType.OpsDiscountEngine;
        }
    }

    public class OpsSvcEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Total writes through to this ServiceChargeInfo; Void reads the flag stored on it and
        /// cannot be set here.
        /// </summary>
        private readonly ServiceChargeInfo mInfo;

        /// <summary>
        /// Starts as the service charge preview; the Set... methods switch to the other service
        /// charge events.
        /// </summary>
        public OpsSvcEventArgs(ServiceChargeInfo info, bool isReturn, ExtDataStoreClient dataStore)
            : base(OpsEventType.OpsSvcPreview)
        {
            mInfo = info;
            IsReturn = isReturn;
            DataStore = dataStore;
        }

        public ServiceChargeInfo ServiceChargeInfo
        {
            get { return mInfo; }
        }

        public bool IsReturn { get; private set; }
        public ExtDataStoreClient DataStore { get; private set; }

        /// <summary>
        /// The service charge line once it is on the check.
        /// </summary>
        public OpsServiceChargeDetail SvcChgDetail { get; private set; }

        public decimal Total
        {
            get { return (decimal)mInfo.Total; }
            set { mInfo.Total = value; }
        }

        public bool Void
        {
            get { return mInfo.Void; }
        }

        /// <summary>
        /// SvcChgDetail can be set only through this method; until it is called, the property holds
        /// its default.
        /// </summary>
        public void SetSvcChgDetail(OpsServiceChargeDetail detail)
        {
            SvcChgDetail = detail;
        }

        public void SetSvcEvent()
        {
            EventType = OpsEventType.OpsSvc;
        }

        public void SetCancelledEvent()
        {
            EventType = OpsEventType.OpsSvcCancelledEvent;
        }

        public void SetVoidEventPreview(OpsVoidReason reason)
        {
            VoidReason = reason;
            EventType = OpsEventType.OpsSvcVoidPreview;
        }

        /// <summary>
        /// Same order as the other void switches: the base call first, then the service charge void
        /// type.
        /// </summary>
        public override void SetVoidEvent()
        {
            base.SetVoidEvent();
            EventType = OpsEventType.OpsSvcVoid;
        }

        public OpsVoidReason VoidReason { get; private set; }
    }

    public class OpsExtensibilityEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Starts as the preview of adding the data (of voiding it, when isVoid).
        /// </summary>
        public OpsExtensibilityEventArgs(DbExtensibilityDataDetail detail, bool isVoid, bool isReturn)
            : base(isVoid ? OpsEventType.OpsExtensibilityVoidPreviewEvent : OpsEventType.OpsExtensibilityPreviewEvent)
        {
            Detail = detail;
            IsVoid = isVoid;
            IsReturn = isReturn;
        }

        public DbExtensibilityDataDetail Detail { get; private set; }
        public bool IsVoid { get; private set; }
        public bool IsReturn { get; private set; }

        public void SetEvent()
        {
            EventType = OpsEventType.OpsExtensibilityEvent;
        }

        public void SetCancelledEvent()
        {
            EventType = OpsEventType.OpsExtensibilityCancelledEvent;
        }

        /// <summary>
        /// When the args were built with isVoid, the constructor already chose this type, so
        /// calling this then changes only VoidReason.
        /// </summary>
        public void SetVoidEventPreview(OpsVoidReason reason)
        {
            VoidReason = reason;
            EventType = OpsEventType.OpsExtensibilityVoidPreviewEvent;
        }

        public override void SetVoidEvent()
        {
            base.SetVoidEvent();
            EventType = OpsEventType.OpsExtensibilityVoidEvent;
        }

        public OpsVoidReason VoidReason { get; private set; }
    }

    // ---------------------------------------------------------------- tenders and totals

    public class OpsTmedEventArgs : OpsEventMonitorArgs, IPmsPayment
    {
        /// <summary>
        /// A fresh list per instance; AddReferenceEntry appends to it and ReferenceEntries exposes
        /// the same list, so entries added through either stay with this tender.
        /// </summary>
        private readonly TenderInfo mInfo;
        private readonly List<DbReferenceDetail> mReferenceEntries = new List<DbReferenceDetail>();

        /// <summary>
        /// Starts as the tender preview; the Set... methods switch to the other tender events.
        /// Total reads and writes the tender being posted, so a handler's change is what is
        /// tendered.
        /// </summary>
        public OpsTmedEventArgs(TenderInfo info, bool isReturn, ExtDataStoreClient dataStore, OpsTenderMediaDetail detail, DbRevenueCenterParameter rvcParameters)
            : base(OpsEventType.OpsTmedPreviewEvent)
        {
            mInfo = info;
            IsReturn = isReturn;
            DataStore = dataStore;
            Detail = detail;
            RvcParameters = rvcParameters;
            // The drawer opens unless a handler turns it off; Void, ChargeTipTotal and
            // SimChangeDue start false or zero.
            OpenDrawer = true;
        }

        public TenderInfo TenderInfo
        {
            get { return mInfo; }
        }

        public bool IsReturn { get; private set; }
        public ExtDataStoreClient DataStore { get; private set; }
        public OpsTenderMediaDetail Detail { get; private set; }
        public DbRevenueCenterParameter RvcParameters { get; private set; }

        /// <summary>
        /// Null when TmedDef on TenderInfo is not a DbTenderMedia.
        /// </summary>
        public DbTenderMedia TmedDef
        {
            get { return mInfo.TmedDef as DbTenderMedia; }
        }

        public decimal Total
        {
            get { return (decimal)mInfo.Total; }
            set { mInfo.Total = value; }
        }

        /// <summary>
        /// A writable amount beside Total that starts at zero; CalculateSimChangeDue and
        /// PartialPayment use Total only, so it does not affect them.
        /// </summary>
        public decimal ChargeTipTotal { get; set; }

        /// <summary>
        /// Whether the cash drawer opens for this tender; a handler may keep it shut.
        /// </summary>
        public bool OpenDrawer { get; set; }

        /// <summary>
        /// Whether this is a void of the tender.
        /// </summary>
        public bool Void { get; set; }

        /// <summary>
        /// The totals posted to the property management system with this tender.
        /// </summary>
        public PmsTotals PmsTotals { get; set; }

        /// <summary>
        /// The change the SIM scripts see: what the tender pays over the amount due.
        /// </summary>
        public decimal SimChangeDue { get; set; }

        /// <summary>
        /// Reference lines the handlers added; they are attached to the payment line.
        /// </summary>
        public List<DbReferenceDetail> ReferenceEntries
        {
            get { return mReferenceEntries; }
        }

        /// <summary>
        /// Each entry gets NoStatus and the given sub type, and entries are kept in the order they
        /// were added.
        /// </summary>
        public void AddReferenceEntry(string text, DbReferenceDetail.RefSubType subType)
        {
            mReferenceEntries.Add(new DbReferenceDetail(text, Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem.StatusValue.NoStatus, subType));
        }

        /// <summary>
        /// Sets SimChangeDue from the amount due: what the tender exceeds it by, or zero.
        /// </summary>
        public void CalculateSimChangeDue(decimal totalDue)
        {
            // Example: Total 50.00 against 42.30 due gives 7.70; Total 30.00 gives -12.30, which
            // is clamped to 0.
            decimal change = Total - totalDue;
            SimChangeDue = change > 0 ? change : 0;
        }

        /// <summary>
        /// True when the tender does not settle the amount due.
        /// </summary>
        public bool PartialPayment(decimal totalDue)
        {
            // A negative amount due reverses the test. With due -10.00, a Total of -4.00 is
            // partial because -4.00 > -10.00, while -10.00 settles it; with due 20.00, a Total of
            // 15.00 is partial and 20.00 is not.
            if (totalDue < 0)
            {
                return Total > totalDue;
            }
            return Total < totalDue;
        }

        /// <summary>
        /// The tender args switch among many event types: Tmed, Tndr, final tender, service total,
        /// pickup and loan, and cash drawer check, with a preview where one exists. Any order is
        /// allowed, and the last call wins.
        /// </summary>
        public void SetTmedEventPreview()
        {
            EventType = OpsEventType.OpsTmedPreviewEvent;
        }

        public void SetTmedEvent()
        {
            EventType = OpsEventType.OpsTmedEvent;
        }

        public void SetTndrEventPreview()
        {
            EventType = OpsEventType.OpsTndrPreviewEvent;
        }

        public void SetTndrEvent()
        {
            EventType = OpsEventType.OpsTndrEvent;
        }

        public void SetFinalTenderEvent()
        {
            EventType = OpsEventType.OpsFinalTenderEvent;
        }

        public void SetSvcTotalEventPreview()
        {
            EventType = OpsEventType.OpsSvcTotalPreviewEvent;
        }

        public void SetSvcTotalEvent()
        {
            EventType = OpsEventType.OpsSvcTotalEvent;
        }

        public void SetPickupLoanEventPreview()
        {
            EventType = OpsEventType.OpsPickupLoanPreviewEvent;
        }

        public void SetPickupLoanEvent()
        {
            EventType = OpsEventType.OpsPickupLoanEvent;
        }

        public void SetOpsCheckCashDrawerEvent()
        {
            EventType = OpsEventType.OpsCheckCashDrawer;
        }

        /// <summary>
        /// Unlike the other void previews, this one also sets Void, so the flag is already true
        /// when the preview is raised; SetVoidEvent sets it again after its base call.
        /// </summary>
        public void SetVoidEventPreview(OpsVoidReason reason)
        {
            VoidReason = reason;
            Void = true;
            EventType = OpsEventType.OpsTmedVoidPreviewEvent;
        }

        public override void SetVoidEvent()
        {
            base.SetVoidEvent();
            Void = true;
            EventType = OpsEventType.OpsTmedVoidEvent;
        }

        public OpsVoidReason VoidReason { get; private set; }
    }

    /// <summary>
    /// The change due, tax due and total due args share one shape: the amount plus the tender's
    /// object number, count and total, all fixed at construction.
    /// </summary>
    public class OpsChangeDueEventArgs : OpsEventMonitorArgs
    {
        public OpsChangeDueEventArgs(decimal changeDue, long tenderObjectNumber, int tenderCount, decimal tenderTotal)
            : base(OpsEventType.OpsChangeDueEvent)
        {
            ChangeDue = changeDue;
            TenderObjectNumber = tenderObjectNumber;
            TenderCount = tenderCount;
            TenderTotal = tenderTotal;
        }

        public decimal ChangeDue { get; private set; }
        public long TenderObjectNumber { get; private set; }
        public int TenderCount { get; private set; }
        public decimal TenderTotal { get; private set; }
    }

    public class OpsTaxDueEventArgs : OpsEventMonitorArgs
    {
        public OpsTaxDueEventArgs(decimal taxDue, long tenderObjectNumber, int tenderCount, decimal tenderTotal)
            : base(OpsEventType.OpsTaxDueEvent)
        {
            TaxDue = taxDue;
            TenderObjectNumber = tenderObjectNumber;
            TenderCount = tenderCount;
            TenderTotal = tenderTotal;
        }

        public decimal TaxDue { get; private set; }
        public long TenderObjectNumber { get; private set; }
        public int TenderCount { get; private set; }
        public decimal TenderTotal { get; private set; }
    }

    public class OpsTotalDueEventArgs : OpsEventMonitorArgs
    {
        public OpsTotalDueEventArgs(decimal totalDue, long tenderObjectNumber, int tenderCount, decimal tenderTotal)
            : base(OpsEventType.OpsTotalDueEvent)
        {
            TotalDue = totalDue;
            TenderObjectNumber = tenderObjectNumber;
            TenderCount = tenderCount;
            TenderTotal = tenderTotal;
        }

        public decimal TotalDue { get; private set; }
        public long TenderObjectNumber { get; private set; }
        public int TenderCount { get; private set; }
        public decimal TenderTotal { get; private set; }
    }

    public class OpsCreditCardAuthorizationEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Starts as the preview; SetCreditCardAuthorizationEvent switches to the final event.
        /// </summary>
        public OpsCreditCardAuthorizationEventArgs() : base(OpsEventType.OpsCreditCardAuthorizationPreview)
        {
        }

        public void SetCreditCardAuthorizationEvent()
        {
            EventType = OpsEventType.OpsCreditCardAuthorization;
        }
    }

    /// <summary>
    /// ReasonCodeID and ReasonCodeDescription are writable and start at 0 and null; nothing in this
    /// class fills them.
    /// </summary>
    public class OpsNoSaleEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Starts as the preview; SetNoSaleEvent switches to the final event.
        /// </summary>
        public OpsNoSaleEventArgs() : base(OpsEventType.OnOpsNoSalePreviewEvent)
        {
        }

        public long ReasonCodeID { get; set; }
        public string ReasonCodeDescription { get; set; }

        public void SetNoSaleEvent()
        {
            EventType = OpsEventType.OnOpsNoSaleEvent;
        }
    }

    // ---------------------------------------------------------------- cash drawers and devices

    public class OpsOpenCashDrawerEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// The four drawer classes carry the drawer number as passed; only the close adds
        /// ForcedClose.
        /// </summary>
        public OpsOpenCashDrawerEventArgs(int cashDrawerNumber) : base(OpsEventType.OpsOpenCashDrawerEvent)
        {
            CashDrawerNumber = cashDrawerNumber;
        }

        public int CashDrawerNumber { get; private set; }
    }

    public class OpsCloseCashDrawerEventArgs : OpsEventMonitorArgs
    {
        public OpsCloseCashDrawerEventArgs(int cashDrawerNumber, bool forcedClose) : base(OpsEventType.OpsCloseCashDrawerEvent)
        {
            CashDrawerNumber = cashDrawerNumber;
            ForcedClose = forcedClose;
        }

        public int CashDrawerNumber { get; private set; }
        public bool ForcedClose { get; private set; }
    }

    public class OpsAssignCashDrawerEventArgs : OpsEventMonitorArgs
    {
        public OpsAssignCashDrawerEventArgs(int cashDrawerNumber) : base(OpsEventType.OpsAssignCashDrawerEvent)
        {
            CashDrawerNumber = cashDrawerNumber;
        }

        public int CashDrawerNumber { get; private set; }
    }

    public class OpsUnassignCashDrawerEventArgs : OpsEventMonitorArgs
    {
        public OpsUnassignCashDrawerEventArgs(int cashDrawerNumber) : base(OpsEventType.OpsUnassignCashDrawerEvent)
        {
            CashDrawerNumber = cashDrawerNumber;
        }

        public int CashDrawerNumber { get; private set; }
    }

    public class OpsCMBankDepositReferenceEntryEventArgs : OpsEventMonitorArgs
    {
        /// <summary>
        /// Reference starts as the one Ops has; a handler may supply another.
        /// </summary>
        public OpsCMBankDepositReferenceEntryEventArgs(string reference, DateTime businessDate)
            : base(OpsEventType.OpsCMBankDepositReferenceEntry)
        {
            Reference = reference;
            BusinessDate = businessDate;
        }

        public string Reference { get; set; }
        public DateTime BusinessDate { get; private set; }
    }

    public class OpsActiveKithenThemeEventArgs : OpsEventMonitorArgs
    {
        public OpsActiveKithenThemeEventArgs(long kdsThemeID, DateTime activationTime) : base(OpsEventType.OpsActiveKitchenThemeEvent)
        {
            KdsThemeID = kdsThemeID;
            ActivationTime = activationTime;
        }

        /// <summary>
        /// The theme made active, 0 when none is.
        /// </summary>
        public long KdsThemeID { get; private set; }
        public DateTime ActivationTime { get; private set; }
    }

    /// <summary>
    /// Both values are fixed at construction.
    /// </summary>
    public class OpsBackupKdsActiveEventArgs : OpsEventMonitorArgs
    {
        public OpsBackupKdsActiveEventArgs(long kdsControllerID, bool backupActive) : base(OpsEventType.OpsBackupKdsActiveEvent)
        {
            KdsControllerID = kdsControllerID;
            BackupActive = backupActive;
        }

        public long KdsControllerID { get; private set; }
        public bool BackupActive { get; private set; }
    }
}
