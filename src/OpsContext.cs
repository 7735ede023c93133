/*
 * Enumerations for the kinds of context indicator and the kinds of request the operations layer
 * can raise to the user interface. The requests range from messages and questions through entry
 * prompts and dialogs to table management and deposits.
 */
namespace Elmetor.Ops
{
    public enum OpsContextIndicatorType
    {
        General,
        Transaction,
        Employee,
        Environment,
        State
    }

    /// <summary>
    /// Members take values in declaration order starting at zero. Inserting a member in the middle
    /// shifts every later value, while adding one at the end keeps existing values.
    /// </summary>
    public enum OpsRequestType
    {
        Message,
        Error,
        Exception,
        AskYesNo,
        AskYesNoCancel,
        NumericEntry,
        AlphaEntry,
        SysKbdEntry,
        ChangeDue,
        Selection,
        Progress,
        PopupMessage,
        Custom,
        Check,
        CheckConfirmation,
        Keyboard,
        TimeCard,
        SystemInformation,
        Text,
        Employee,
        Cashier,
		EmployeeEditPin,
        Search,
        OrderDevice,
        CheckPreview,
        MultipleSelection,
        CheckDetailSelection,
        PopupNumericEntry,
        PopupAlphaNumericEntry,
        /// <summary>
        /// The Sim entries cover SIM input, system and exception requests.
        /// </summary>
        SimInput,
        SimSytem,
        SimException,
        CashDrawerClosureDetection,
        CurrencyConversion,
        AutoCombo,
        QuebecSRMControl,
        ComboSelection,
        WaitListDialog,
        ReservationDialog,
        KitchenTheme,
        EmployeeTraining,
        TMSSectionLayout,
        /// <summary>
        /// Table management requests: updating and moving tables, and assigning or unassigning
        /// tables, sections and employee sections.
        /// </summary>
        UpdateTable,
        UnassignTable,
        AssignSection,
        UnassignSection,
        AssignEmployeeSection,
        UnassignEmployeeSection,
        MoveTable,
        LegendAreaDialog,
        SummaryArea,
        QuickSeatDialog,
        CustomHtmlRequest,
        DateRequest,
        TimeRequest,
        /// <summary>
        /// Deposit requests cover applying, refunding, showing and editing a deposit.
        /// </summary>
        ApplyDeposit,
        RefundDeposit,
        ShowDeposit,
        EditDeposit,
        EmployeeTotalsDialog,
        WaitQuoteDialog,
        DateTimeRequest,
        TableEstWaitTimeDialog,
        AskYesNoSendNowCancel,
        ServerUnavailabilityDialog,
        EditTips,
        TeamMember,
        TeamServiceMainDialog,
        TimeSelectionRequest,
        PeriodDateSelectRequest,
        DateTimeRangeRequest,
        HoldAndFireFinalTenderRequest,
        CountSheetRequest,
        LargeDateSelectRequest,
        ReceptacleStatusRequest,
        StandSheetRequest,
        EventDateSelectRequest,
        ChangeDueCurrency,
        CustomerInformationSearchRequest,
        EmployeeAvailablility,
        ChecksFailedToPrintOnOrderDeviceDialog,
        DTOCheckPreviewDialog,
        DTOViewCourierDialog,
    }
}
