namespace Elmetor.Ops.PosCoreText
{
    /// <summary>
    /// Text ids of ECheckStatesIds; the text of an id is looked up by the id in the loaded POS core translations, and is the id name where none is loaded.
    /// </summary>
    public enum ECheckStatesIds
    {
        ADDED,
        CLOSED_CHECK_PICKED_UP,
        TRANSFERRED,
        Transferring
    }

    /// <summary>
    /// Text ids of EExtensibilityErrorsIds; the text of an id is looked up by the id in the loaded POS core translations, and is the id name where none is loaded.
    /// </summary>
    public enum EExtensibilityErrorsIds
    {
        MissingComma,
        MissingLeftParenthesis,
        MissingRightParenthesis,
        PassedMaxKeyCodes,
        SEPARATOR_NEEDED_HINT,
        errEOLExpected,
        errInvalidArgNoComma,
        errInvalidArgNoEqualsSign
    }

    /// <summary>
    /// Text ids of EJournalIds; the text of an id is looked up by the id in the loaded POS core translations, and is the id name where none is loaded.
    /// </summary>
    public enum EJournalIds
    {
        AddFundsToSafe,
        AssignCashDrawer,
        CashDrawerOpenError,
        CashManagementAutoTransferOnClose,
        CashManagementCashPullTransferSlip,
        CashManagementDeposit,
        CashManagementTransfer,
        CashierOverride,
        CashierUnassigned,
        DeclaredDirectTips,
        DeclaredIndirectTips,
        DeclaredTipsPosting,
        EjrnCMTransfer,
        OPENED,
        PaidInPettyCash,
        PaidOutPettyCash,
        PayInCoinage,
        PayInSrvBank,
        PayOutCoinage,
        PayOutSrvBank,
        RemoveFundsFromSafe,
        StandIOUInfo,
        TEAM_SERVICE_DIALOG,
        TEAM_SERVICE_MEMBER_MODIFICATION,
        TEAM_SERVICE_TEAM_ADDITION,
        TEAM_SERVICE_TEAM_DELETION,
        TillAssign,
        TillEmployeesUnassign,
        TillUnassign,
        TipTransfer,
        eidJournalTransCashMgmtJrnlUnassignCashDrawer,
        tabletdock,
        tabletundock
    }

    /// <summary>
    /// Text ids of EPosCoreResultIds; the text of an id is looked up by the id in the loaded POS core translations, and is the id name where none is loaded.
    /// </summary>
    public enum EPosCoreResultIds
    {
        BilUserNotAssigned,
        CAPS_RECONCILIATION_ACTIVE,
        CHECK_GUID_NOT_FOUND_IN_POSTING_INTERFACE,
        CHK_CLOSED,
        CHK_GOTO_OWNING_WS,
        CHK_IS_CLOSED,
        CHK_IS_OPENED_ON_ANOTHER_PEER_WS,
        CHK_IS_OPEN_ON_SYSTEM,
        CHK_IS_OWNED_BY_INACCESSIBLE_WS,
        CHK_IS_OWNED_BY_OFFLINE_WS,
        CHK_IS_OWNED_BY_REMOTE_WS,
        CHK_NOT_FOUND,
        CHK_OPEN_GOTO_OWNING_WS,
        CHK_REFERENCE_SEARCH_MULTIPLE_CHECKS_MATCH_GUID,
        CM_RECEPTACLE_NOT_FOUND,
        COMM_ERR,
        CheckTranDidNotBegin,
        DataStoreAccessError,
        ErrorMessageResponseFailed,
        FailCheckClosed,
        FailOpenOnSystem,
        FailOpenOnSystemWSOffline,
        LINK_DOWN,
        LocalCashManagementOperationsNotSupportedError,
        LocalCashManagementReceptacleTypeError,
        LocalCashManagementTransactionDataNotFoundError,
        NONADJUST_CHECK_BATCHED,
        NO_HOST,
        NoMoreTransNumsAvailForRvc,
        NotFound,
        POSTING_TABLE_UPDATE_ERROR,
        PostingOffline,
        PowerIdOk,
        ResTillAlreadyOpen,
        RsrCancelled,
        SUCCESS,
        SpecialCountExhausted,
        WS_OPEN_CHECK_NOT_OWNED,
        cmNoReceptaclesFoundWithCriteria,
        gatewayTransactionAlreadyFinaled,
        ptRsp_SENDFAILED,
        ptRsp_TIMEOUT
    }

    /// <summary>
    /// Text ids of EPrintingIds; the text of an id is looked up by the id in the loaded POS core translations, and is the id name where none is loaded.
    /// </summary>
    public enum EPrintingIds
    {
        AddFundsToSafe,
        KG,
        LBS,
        OZ,
        POSTCORE_TEAM,
        PRINT_ITEM_WEIGHT,
        PRINT_MANUAL_ENTERED,
        PRINT_STAR,
        PRINT_STAR_TOTAL,
        PRINT_TARE,
        PaidInPettyCash,
        PaidOutPettyCash,
        PayIn,
        PayOut,
        RemoveFundsFromSafe,
        TE_CONTROLTOTAL_REFERENCE_PREFIX,
        eidTaxExemptRef,
        taxExempt
    }

    /// <summary>
    /// Text ids of ESortedDetailFormattingIds; the text of an id is looked up by the id in the loaded POS core translations, and is the id name where none is loaded.
    /// </summary>
    public enum ESortedDetailFormattingIds
    {
        CheckHeldItemHeader
    }
}
