namespace Elmetor.CashManagement
{
    /// <summary>
    /// The kind of definition a cash management item stands for.
    /// </summary>
    public enum CMDbItemType
    {
        DISCOUNT = 0,
        ServiceCharge = 1,
        Tender = 2,
        TenderMedia = 3
    }

    /// <summary>
    /// The cash management operation an extension application is asked for a reference for.
    /// </summary>
    public enum CMExtensibleReferenceType
    {
        Adjust = 0,
        CMBankDeposit = 1,
        ChangeOrder = 2,
        None = 3,
        Safe = 4,
        ctESReceptacleSession = 5
    }

    /// <summary>
    /// Where a receptacle is kept.
    /// </summary>
    public enum CMReceptacleLocation
    {
        UwsUser = 0
    }

    /// <summary>
    /// The state of a receptacle session. Names the enterprise and older code use for the same state share its value.
    /// </summary>
    public enum CMReceptacleState
    {
        Invalid = 0,
        Assigned = 1,
        Available = 5,
        Closed = 3,
        Countable = 4,
        // A counted session: the state the service answers after a count, which a count adjustment requires.
        Counted = 2,
        Deposited = 6,
        NotClosed = 7,
        Open = 8,
        PendingClose = 9,
        Unknown = 10,
        RS_ACTIVE = Open,
        M_CMSTATE_CLOSED = Closed,
        RS_CLOSED = Closed,
        M_CMSTATE_UNKNOWN = Unknown,
        UNDEFINED_RECEPTACLE_STATE = Unknown,
        NONE = Unknown,
        NEW_RECEPTACLE = Available
    }

    /// <summary>
    /// Whether a receptacle is in use.
    /// </summary>
    public enum CMReceptacleStatus
    {
        Active = 0,
        Closed = 1
    }

    /// <summary>
    /// The kinds of receptacle and the kinds of cash class. Names the enterprise and older code use for the same kind share its value.
    /// </summary>
    public enum CMReceptacleType
    {
        Invalid = 0,
        Bag = 2,
        BankBag = 4,
        BankChOrder = 6,
        BankDeposit = 7,
        BankDrtwBills = 8,
        BankDrtwCoin = 9,
        Bills = 10,
        CMReceptacleType_Envelope = 11,
        CMReceptacleType_Pouch = 12,
        Cashier = 13,
        ChangeOrder = 14,
        Count = 15,
        OpenServerBank = 17,
        PettyCash = 18,
        PettyCashSession = 19,
        Routing = 20,
        Safe = 21,
        SafeLoan = 22,
        // A receptacle detail of type 3 takes the server bank template (ReceptacleHelper.GetTemplate).
        ServerBank = 3,
        Till = 24,
        TillPool = 25,
        TipPool = 26,
        Virtual = 27,
        VoucherBank = 30,
        CM_TILL = Till,
        cmTill = Till,
        CMReceptacleType_Till = Till,
        T = Till,
        CM_SERVER_BANK = ServerBank,
        SERVER_BANK = ServerBank,
        cmServerBank = ServerBank,
        Server = ServerBank,
        cmSafe = Safe,
        BANK_DEPOSIT = BankDeposit,
        btBankDeposits = BankDeposit,
        PETTY_CASH = PettyCash,
        CM_UNDEFINED = Invalid,
        cmTransfer = Routing,
        // The names below are those of the receptacle target selection (GetTargetReceptacle) and
        // the older till code. Any means every type, as Invalid does there. A drawer and W are the
        // till (their empty lists clear the till assignments, as Till's does); a drawer and a
        // virtual bank keep their start amount at close, so the virtual bank is the server bank, as
        // TO is (read offline when server banks are allowed offline). Bank is the bank deposit (cash
        // only, matched on its deposit class). Workstation and VirtualCCSource are the two kinds the
        // target selection has left for the safe and petty cash destinations.
        Any = Invalid,
        Drawer = Till,
        W = Till,
        VirtualBank = ServerBank,
        TO = ServerBank,
        // The server bank, as the start amounts of a session read its template (GetTemplateAndClassStartingAmounts).
        BankCashDrtw = ServerBank,
        Bank = BankDeposit,
        Workstation = Safe,
        VirtualCCSource = PettyCash
    }

    /// <summary>
    /// Which transactions of a session a transaction list asks for.
    /// </summary>
    public enum CMTransactionListOperationType
    {
        Counts = 0
    }

    /// <summary>
    /// The state of a cash management transaction.
    /// </summary>
    public enum CMTransactionStatus
    {
        Open = 0
    }

    /// <summary>
    /// The cash management transactions. Names the enterprise and older code use for the same transaction share its value.
    /// </summary>
    public enum CMTransactionType
    {
        ADJUST_BANK_DEPOSIT_REFERENCE = 0,
        AdjustCount = 1,
        AllowAllUsers = 2,
        Assign = 3,
        Audit = 4,
        AutoCashPullThreshold = 5,
        CMAdjustStartingAmount = 6,
        CMCashPullTransfer = 7,
        CMDeposit = 8,
        CMTransactionType_ICMPaidOutCashBag = 9,
        CMTransfer = 10,
        CMTransferOnConsolidate = 11,
        CM_ASSIGN_TILL_TO_CASH_DRAWER = 12,
        CM_NO_SALE = 13,
        CM_OPEN = 14,
        CashDrop = 15,
        CashPullNotificationAccpted = 16,
        ChangeDrawer = 17,
        Close = 18,
        Count = 19,
        CountSheetNotification = 20,
        DEPOSIT_ADJUST = 21,
        DisableAllowAllUsers = 22,
        INITIAL_DEPOSIT = 23,
        In = 24,
        NewAndActivate = 25,
        NewSession = 26,
        Out = 27,
        PayIn = 28,
        PayOut = 29,
        SafeFundAssignment = 32,
        SafeFundRetrieval = 33,
        ServerBankChangeOwner = 34,
        Set = 35,
        StartAmt = 36,
        TRANS_CO_CANCEL = 37,
        TRANS_CO_RECONCILE = 38,
        TRANS_CO_SAVE = 39,
        TRANS_CO_SUBMIT = 40,
        TRANS_CO_UPDATE = 41,
        TRANS_TOTALFUNDS = 42,
        ThresVariance = 43,
        UnKnown = 44,
        Unassign = 45,
        cmTypeCashout = 46,
        cmTypeFakeAdjust = 47,
        DEPOSIT = CMDeposit,
        CMTransactionType_ICMPaidInItem = PayIn,
        CMTransactionType_ICMPaidOutItem = PayOut,
        ttTransPaidInTo = PayIn,
        ttTransPaidOutOf = PayOut,
        // Petty cash pay in and pay out go through PayInPayOut, which posts a pay out (negative) only for PayOut.
        PettyCashPayIn = PayIn,
        PettyCashPayOut = PayOut,
        Open = CM_OPEN,
        ttTransActivateReceptacle = NewAndActivate,
        ttTransCloseReceptacle = Close,
        M_CMTRX_CLOSE = Close,
        Transfer = CMTransfer,
        cmTypeAdjustStartAmount = CMAdjustStartingAmount,
        SetStartAmount = StartAmt,
        CountAdjust = AdjustCount,
        cmTypeUserAssignment = Assign,
        cmTypeUserReturn = Unassign,
        CM_ASSIGN_EMPLOYEE_TO_TILL = Assign,
        CM_UNASSIGN_EMPLOYEE_TO_TILL = Unassign,
        CM_ALLOW_ACCESS = AllowAllUsers,
        CM_DISALLOW_ACCESS = DisableAllowAllUsers
    }

    /// <summary>
    /// The detail states of a receptacle session that block changes to it until it is closed or
    /// unlocked. They lie apart from the CMReceptacleState values, which the same state field holds.
    /// </summary>
    public static class ReceptacleDetail
    {
        public const byte cReceptacleNeedsClosedState = 100;
        public const byte cReceptacleNeedsClosedOnCountState = 101;
        public const byte cReceptacleLockedState = 102;
        public const byte cReceptacleClosedOnCountState = 103;
    }

    /// <summary>
    /// The receptacle type values the dashboard compares a receptacle detail's type with.
    /// </summary>
    public static class ReceptacleType
    {
        public const byte DrawerBank = (byte)CMReceptacleType.Drawer;
    }

    /// <summary>
    /// The state values the dashboard compares a receptacle detail's state with.
    /// </summary>
    public static class ReceptacleState
    {
        public const byte Closed = (byte)CMReceptacleState.Closed;
    }

    /// <summary>
    /// The journal type of assigning a till.
    /// </summary>
    public static class ReceptacleAssignJournalType
    {
        public static readonly Elmetor.PosCore.DataStore.JournalType Instance = Elmetor.PosCore.DataStore.JournalType.CashDrawerAssignedToEmployee;
    }

    /// <summary>
    /// The journal type of taking a till from a cash drawer.
    /// </summary>
    public static class ReceptacleUnassignJournalType
    {
        public static readonly Elmetor.PosCore.DataStore.JournalType Instance = Elmetor.PosCore.DataStore.JournalType.UnassignCashDrawer;
    }

    /// <summary>
    /// The journal type of taking employees off a till.
    /// </summary>
    public static class ReceptacleEmployeeUnassignJournalType
    {
        public static readonly Elmetor.PosCore.DataStore.JournalType Instance = Elmetor.PosCore.DataStore.JournalType.CashierUnassign;
    }
}
