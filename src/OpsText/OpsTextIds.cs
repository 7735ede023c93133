namespace Elmetor.Ops.OpsText
{
    /// <summary>
    /// Notification batches of workstation actions, read from the data store by type.
    /// </summary>
    public enum BatchType
    {
        ReminderDialogPermission,
        WorkstationOpsKioskPermission
    }

    /// <summary>
    /// Text ids of EAddEmployeeIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EAddEmployeeIds
    {
        AddEmployee,
        AddEmployeeMsg,
        EmplNumberLabel,
        EmployeeAdded,
        EmployeeFirstNameHeader,
        EmployeeIndexHeader,
        EmployeeLastNameHeader,
        ExistingEmplMsg,
        NoEmployeeFound,
        NoEmployeeSelected,
        OpsTitle,
        SearchButton,
        ShowNumericKB
    }

    /// <summary>
    /// Text ids of EAlertIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EAlertIds
    {
        AlertsEnabled
    }

    /// <summary>
    /// How an employee identified at sign-in (card, fingerprint, id, barcode, manual entry).
    /// </summary>
    public enum EAuthenticationTypeIds
    {
        BarCode,
        EMPLOYEE_ID,
        EMPLOYEE_OBJ,
        FINGERPRINT_ID,
        FingerPrint,
        MAGCARD,
        MagCard,
        Manual,
        ManualEntry
    }

    /// <summary>
    /// Text ids of EBanquetCheckPrintingIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EBanquetCheckPrintingIds
    {
        BanquetAccountTitle,
        BanquetCheckDiscountTitle,
        BanquetCheckPrinterIDMissing,
        BanquetCheckPrintingFailed,
        BanquetCheckServiceChargeTitle,
        BanquetCheckTitle,
        BanquetCustomerCityTitle,
        BanquetCustomerTitle,
        BanquetFunctionRoomTitle,
        BanquetGuaranteeTitle,
        BanquetMaitredTitle,
        BanquetOrganizationTitle,
        BanquetPaymentSummaryTitle,
        BanquetSalespersonTitle,
        PageFormatNotSuppoted,
        lblAttendance,
        lblAutoServiceCh,
        lblBEO,
        lblCheckID,
        lblCustAdressRptOnlyText,
        lblDate,
        lblDiscount,
        lblDue,
        lblEvent,
        lblGrossTotal,
        lblManagerSignature,
        lblMealPeriod,
        lblNetTotal,
        lblPaid,
        lblPropertyAddress,
        lblPropertyName,
        lblServiceCh,
        lblSignature,
        lblStateZipRptOnly,
        lblTax,
        lblTime
    }

    /// <summary>
    /// Text ids of EBTPrinterDiscoveryIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EBTPrinterDiscoveryIds
    {
        BadPrinter,
        EnterPin,
        ErrorOccured,
        NoPrintersFound,
        Title
    }

    /// <summary>
    /// Text ids of ECheckItemsFailedToPrintDialogHeaderIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ECheckItemsFailedToPrintDialogHeaderIds
    {
        CheckHoldItemHeader,
        ItemNameHeader,
        OrderDeviceHeader,
        QuantityHeader
    }

    /// <summary>
    /// Text ids of ECheckPreviewIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ECheckPreviewIds
    {
        CannotPreviewNoneSelected
    }

    /// <summary>
    /// Text ids of EChecksFailedToPrintHeaderIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EChecksFailedToPrintHeaderIds
    {
        CheckNameHeaderId,
        CheckNumberHeaderId,
        EmployeeHeaderId,
        OrderDevicesHeaderId,
        PrintTimeHeaderId
    }

    /// <summary>
    /// Where a command handler may be started from.
    /// </summary>
    public enum ECommandSource
    {
        BACK_OFFICE
    }

    /// <summary>
    /// Text ids of EDeliveryTakeoutDialogIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EDeliveryTakeoutDialogIds
    {
        AvailableStatusStatusMessage,
        MadeAvailableMessage,
        MadeUnavailableMessage,
        MakeEmployeeAvailablePrompt,
        MakeEmployeeUnavailablePrompt,
        RemoveCourierMessage,
        RemoveCourierOption
    }

    /// <summary>
    /// Text ids of EDTOCheckFilterIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EDTOCheckFilterIds
    {
        ALL_LABEL,
        APPLY_FILTER_LABEL,
        CHECK_FILTER_LABEL,
        CHECK_FILTER_TITLE,
        CLEAR_FILTER_LABEL,
        COURIER_NAME_FILTER_LABEL,
        DELIVERY_FILTER_LABEL,
        GUEST_FILTER_LABEL,
        GUEST_FIRSTNAME_FILTER_LABEL,
        GUEST_LASTNAME_FILTER_LABEL,
        ORDER_NUMBER_FILTER_LABEL,
        ORDER_STATUS_FILTER_LABEL,
        POSTAL_CODE_FILTER_LABEL,
        SELECT_ORDER_STATUS_LABEL,
        TELEPHONE_FILTER_LABEL,
        VEHICLE_DESCRIPTION_FILTER_LABEL,
        VEHICLE_FILTER_LABEL,
        VEHICLE_PLATE_FILTER_LABEL
    }

    /// <summary>
    /// Text ids of EDTOCheckPreviewIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EDTOCheckPreviewIds
    {
        CheckPreviewTitle
    }

    /// <summary>
    /// Text ids of EDTOGuestInformationIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EDTOGuestInformationIds
    {
        GUEST_TITLE
    }

    /// <summary>
    /// Text ids of EDTOHomeDashboardIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EDTOHomeDashboardIds
    {
        ACTIVE_CHECKS,
        ALL_PENDING_CHECKS,
        LATE_CHECKS,
        PENDING_TODAY_CHECKS,
        QUOTE_TIME,
        QUOTE_TIME_DELIVERY,
        QUOTE_TIME_INVALID
    }

    /// <summary>
    /// Text ids of EDTOTransactionDashboardIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EDTOTransactionDashboardIds
    {
        GUEST_ADDRESS_REQUIRED,
        GUEST_NAME_REQUIRED,
        GUEST_PHONENUMBER_REQUIRED,
        GUEST_VEHICLE_REQUIRED,
        ORDER_PAYMENT_LABEL,
        ORDER_STATUS_LABEL,
        ORDER_TYPE_LABEL
    }

    /// <summary>
    /// Text ids of EDTOViewCourierDialogIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EDTOViewCourierDialogIds
    {
        AllDispatchOrders,
        AssignedOrders
    }

    /// <summary>
    /// Text ids of the adjust count options; the values are the selection entry ids
    /// (1 count, 2 reference, 3 both) that the option list is built with.
    /// </summary>
    public enum EECMAdjustCountOptionsIds
    {
        Count = 1,
        Reference = 2,
        All = 3
    }

    /// <summary>
    /// Text ids of EECMChangeOrderRequestIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EECMChangeOrderRequestIds
    {
        AmountText,
        CountText,
        ID_NEW,
        TotalText
    }

    /// <summary>
    /// Text ids of EECMDashboardButtonsIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EECMDashboardButtonsIds
    {
        AddToDepositButton,
        AdjustButton,
        AdjustCountButton,
        CloseButton,
        CountButton,
        DepositAndCloseButton,
        DetailButton,
        ExitButton,
        OpenButton,
        ReconciliationButton
    }

    /// <summary>
    /// Text ids of EECMDashboardGridContentIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EECMDashboardGridContentIds
    {
        ClosedState,
        CountedState,
        DepositedState,
        NotAssigned,
        OpenState,
        SavedCountState,
        UnknownState
    }

    /// <summary>
    /// Text ids of EECMDashboardGridHeadersIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EECMDashboardGridHeadersIds
    {
        Adjustments,
        CountedAmount,
        DateOpened,
        DepositName,
        EmployeeName,
        ExpectedAmount,
        FinalAmount,
        OverShort,
        PettyCashName,
        SafeName,
        ServerBankName,
        Status,
        TillCountsValue,
        TillName,
        Workstation
    }

    /// <summary>
    /// Text ids of EECMDashboardIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EECMDashboardIds
    {
        Dashboard
    }

    /// <summary>
    /// Text ids of EECMDashboardTabTitlesIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EECMDashboardTabTitlesIds
    {
        BankDepositsTitle,
        PettyCashTitle,
        SafeTitle,
        ServerBankTitle,
        TillTitle
    }

    /// <summary>
    /// Text ids of EECMDpsMessagesIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EECMDpsMessagesIds
    {
        EecmdpsmTillCashDrawerAssignment,
        NoSale,
        NotUsed
    }

    /// <summary>
    /// Text ids of EECMMultiUserSelectIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EECMMultiUserSelectIds
    {
        EECMAssignedEmployeeLabelID,
        EECMSaveWithNoEmployeesPromptID,
        EECMUnassignedEmployeeLabelID
    }

    /// <summary>
    /// Text ids of EECMReceptacleTypeIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EECMReceptacleTypeIds
    {
        BankDeposits,
        Bills,
        Safe,
        ServerBank,
        Till,
        Virtual
    }

    /// <summary>
    /// Text ids of EEditBarcodeIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EEditBarcodeIds
    {
        Header,
        Title
    }

    /// <summary>
    /// Text ids of EEditMenuItemAvailabilityIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EEditMenuItemAvailabilityIds
    {
        Header,
        ID0
    }

    /// <summary>
    /// Text ids of EEditMenuItemIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EEditMenuItemIds
    {
        Header,
        OPS_EDIT_MENU_ITEM_TITLE
    }

    /// <summary>
    /// Text ids of EEditRoutingGroupsIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EEditRoutingGroupsIds
    {
        TITLE
    }

    /// <summary>
    /// Text ids of EEditTrayDialogIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EEditTrayDialogIds
    {
        Description,
        EditTrayTitle
    }

    /// <summary>
    /// Text ids of EEmployeeTrainingIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EEmployeeTrainingIds
    {
        ChooseFirstName,
        ChooseLastName,
        EmployeeTraining,
        FirstName,
        LastName,
        Training
    }

    /// <summary>
    /// Text ids of EEngageIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EEngageIds
    {
        DISABLE_FLASH_MESSAGE,
        DISABLE_FLASH_PROMPT,
        ENABLE_FLASH_MESSAGE,
        ENGAGE_INIT_FAILED,
        EngageHub,
        EngageHubDisabled,
        EngageSwitchMessage,
        ErrorMessage,
        HOST_INIT_ERROR
    }

    /// <summary>
    /// Text ids of EFingerPrintErrorIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EFingerPrintErrorIds
    {
        BAD_IMAGE,
        BW_FINGER_DETECTED,
        DEVICE_FAILURE,
        EMP_ID_ALREADY_ENROLLED,
        INVALID_PARAMETER,
        LICENSE_INVALID,
        NONE,
        NOT_ENOUGH_MEMORY,
        TEMPLATES_DONT_MATCH,
        TEMPLATE_TYPE_MISMATCH,
        VERIFICATION_FAILED
    }

    /// <summary>
    /// Text ids of EGMSDialogIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EGMSDialogIds
    {
        BackDatedInputNotAllowed
    }

    /// <summary>
    /// Status of a group event as kept in its record (2 marks an ended event).
    /// </summary>
    public enum EGroupEventStatus
    {
        ACTIVE,
        INCOMING
    }

    /// <summary>
    /// Text ids of EICMDialogIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EICMDialogIds
    {
        Count,
        EnterAmount,
        EnterReference,
        EnterTotal,
        Expected,
        PageTotalTitle,
        TotalsClassCount,
        TotalsClassHeader,
        Variance
    }

    /// <summary>
    /// Text ids of EIPPrinterConfigIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EIPPrinterConfigIds
    {
        EDITTITLE,
        ENTERDEVICENAME,
        ENTERGATEWAYIP,
        ENTERIPADDRESS,
        ENTERMASK,
        INVALIDGW,
        INVALIDIP,
        INVALIDMASK,
        PERFORMINGCONFIGURATION
    }

    /// <summary>
    /// Text ids of EIPPrinterDiscoveryIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EIPPrinterDiscoveryIds
    {
        EDITTITLE,
        SCANNINGFORIP
    }

    /// <summary>
    /// Text ids of EKdsControllerStatusIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EKdsControllerStatusIds
    {
        ACTIVE,
        DOWN,
        ERROR,
        INACTIVE,
        STATUS_ERROR,
        UNDEFINED,
        UNKNOWN,
        UP
    }

    /// <summary>
    /// Text ids of EKeyboardDialogIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EKeyboardDialogIds
    {
        KeyboardEntryTitle
    }

    /// <summary>
    /// Text ids of ELoyaltyIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ELoyaltyIds
    {
        ACCOUNT_LIST,
        ADD_NEW_ACCOUNT,
        MULTIPLE_ACCOUNTS_NOT_ALLOWED,
        NO_MATCHING_ACCOUNTS,
        PATRON_LIST
    }

    /// <summary>
    /// Text ids of EOpsProcessorErrorsIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EOpsProcessorErrorsIds
    {
        DbLimitExceeded,
        ERROR_MAC_ADDRESS,
        ERROR_NO_COMMAND_PROCESSOR,
        EdataStoreNotInitialized,
        InternalWSAuthenticationFailureText,
        PostingServiceNotConfigured,
        NEEDS_INITIALIZATION,
        STACKABLE_REQUEST_IS_NOT_AN_ICOMMAND_PROCESSOR,
        UNEXPECTED_DIALOG_RESULT
    }

    /// <summary>
    /// Text ids of EOpsProcessorPromptsIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EOpsProcessorPromptsIds
    {
        AreYouSureClearCaches,
        AreYouSureClearEngineCaches,
        CachesCleared,
        EngineCachesCleared
    }

    /// <summary>
    /// Text ids of EOrderStatusNamesIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EOrderStatusNamesIds
    {
        CANCELLED,
        COMPLETE,
        Dispatched,
        FULLY_DELIRED,
        FUTURE,
        INTRANSIT,
        LATE,
        NOT_DELIVERED,
        OPEN,
        OnRouteToDelivery,
        OrderCanceled,
        OrderDeliveryFailure,
        OrderFilledAndNotPaid,
        OrderFilledAndPaidAndCheckedIn,
        OrderFilledAndPaidAndNotCheckedIn,
        OrderOnRouteToOffice,
        OrderReady,
        PACKAGED,
        PARTIALLY_DELIVERED,
        PREPARED,
        QUEUED,
        SUBMITTED,
        UNINITIALIZED,
        WAITING,
        eAtSecondaryTable,
        eClear,
        eClosed,
        eClosing,
        eCollected,
        eCustomerWaiting,
        eDelivered,
        eFire,
        eFuture,
        eHold,
        eInDelivery,
        eInPreparation,
        eLate,
        eReady
    }

    /// <summary>
    /// Text ids of EPickupCheckAreaHeaderIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EPickupCheckAreaHeaderIds
    {
        AmountDueTag,
        AmountHeader,
        CheckHoldItemHeader,
        CheckHoldItemTag,
        CheckHoldTag,
        CheckIdHeader,
        CheckIdTag,
        CheckNameTag,
        CheckNumHeader,
        CheckNumHeaderHandheld,
        CheckNumberHeader,
        CheckNumberTag,
        CheckOpenTag,
        EmployeeHeader,
        EmployeeTag,
        GuestNameHeader,
        TableNameHeader,
        TableNameTag,
        TimeHeader
    }

    /// <summary>
    /// Text ids of EPmcDeviceDiagnosticsIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EPmcDeviceDiagnosticsIds
    {
        BARCODEDISPLAY,
        CAPSTRING,
        CAPTION,
        CASHDRAWEREMPTY,
        CHANGEDISPENSED,
        COINDISPENSERNOTCONNECTED,
        CURRENTDISPLAYINTENSITY,
        CUSTOMERDISPLAYCAPS,
        DISPENSERJAMMED,
        DISPENSERNOTRESPONDING,
        DISPLAYINFONOTAVAIL,
        DRAWERCLOSED,
        DRAWEROPEN,
        DRAWERSTATUSDISPLAY,
        EMAILDISPATCHED,
        MOTOURERROR,
        NOCUSTOMERDISPLAY,
        NODATAFORCOMPORT,
        NOINTENSITYINFO,
        PORTREQUEST,
        SCALEWEIGHT,
        SCANBARCODE,
        SWIPECARD,
        THISFORMTITLE,
        TRACDATA1DISPLAY,
        TRACDATA2DISPLAY,
        TRACDATA3DISPLAY
    }

    /// <summary>
    /// Text ids of EPmcReportIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EPmcReportIds
    {
        BusinessDate,
        OPEN_CHECKS_BY_CLERK,
        RptIdCheckCount,
        VRWasteReasonCode
    }

    /// <summary>
    /// Text ids of EProgressWindowTextIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EProgressWindowTextIds
    {
        PERCENT_DONE,
        WAIT,
        WINDOW_NAME
    }

    /// <summary>
    /// Text ids of EReplayChecksIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EReplayChecksIds
    {
        cFetchReplayChecksCountMessage,
        cFetchReplayChecksFailed,
        cFetchReplayChecksIsNotRunning,
        cFetchReplayChecksMessage,
        cFetchReplayChecksReplayTypeFailed,
        cReplayChecksCPBakService,
        cReplayChecksCPService,
        cReplayChecksCount,
        cReplayChecksIsFailed,
        cReplayChecksIsSucceeful,
        cReplayChecksWSService,
        cTitle
    }

    /// <summary>
    /// Text ids of EReportLabelsIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EReportLabelsIds
    {
        EARLYBIRD,
        eToday
    }

    /// <summary>
    /// Text ids of ESelectCashierIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ESelectCashierIds
    {
        Button_Edit,
        COL_CASHIERNAME,
        COL_SHIFT,
        EDIT,
        LBL_TOTAL_CASHIERS,
        Num_Rvcs,
        SELECT_CASHIER
    }

    /// <summary>
    /// Text ids of ESelectEmployeeIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ESelectEmployeeIds
    {
        All,
        COL_EMPLOYEENO,
        COL_REVCENTER,
        Clock_hash,
        DISPLAYED,
        Displayed,
        EMPLOYEE_NUMBER,
        EmpDisplayedLbl,
        EmpNoHdr,
        EmpSignedInLbl,
        EmpTotalLbl,
        EmployeeNumberHeader,
        EmployeeNumberTag,
        Employee_Title,
        FIRST_NAME,
        FirstNameHdr,
        FirstNameHeader,
        FirstNameTag,
        First_Op,
        LAST_NAME,
        LBL_DISPLAYED,
        LastNameHdr,
        LastNameHeader,
        LastNameTag,
        Last_Op,
        REV_CTR,
        RevCtrHeader,
        RevenueCtrComboTag,
        RvcHdr,
        SignedInEmployees,
        TOTAL_EMPLOYEES,
        Title,
        TotalEmployees,
        TotalEmployeesDisplayed,
        TotalEmployeesLabel,
        emplSel_AllRevenueCtrs
    }

    /// <summary>
    /// Text ids of ESelectMenuItemIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ESelectMenuItemIds
    {
        All,
        BarcodeDirtyQuestion,
        ConfirmUpdate,
        DisplayHidden,
        Header,
        OPS_ADD_MenuItem_FAILED_2_LEVEL_RESTRICTION,
        OPS_SAVE_PRICE_EDIT,
        PMSearchHint,
        RecallMenuAvailabilityCount,
        SelectDayText,
        SoldItems,
        Unsold
    }

    /// <summary>
    /// Text ids of ESPECIALDIALOGUETEXTIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ESPECIALDIALOGUETEXTIds
    {
        ADD,
        Add,
        AddAll,
        AllowAllAllow,
        AllowAllUnallow,
        Cancel,
        DELETE,
        OPS_SPECIALDIALOGUE_ADD,
        OPS_SPECIALDIALOGUE_AVAILABLE,
        OPS_SPECIALDIALOGUE_BUTTON_CANCEL,
        OPS_SPECIALDIALOGUE_BUTTON_SAVE,
        OPS_SPECIALDIALOGUE_EMPLOYEE_AVAILABILITY,
        OPS_SPECIALDIALOGUE_REMOVE,
        PRINT_WHAT,
        QUIT,
        RECEIPTS_SELECT,
        REPORTS_CANCEL,
        Remove,
        RemoveAll,
        SELECTALL,
        Save,
        TEAM_SERVICE_LABEL,
        TEAM_SERVICE_TITLE,
        TeamNameLabel
    }

    /// <summary>
    /// Begin check arguments that ask for a delivery or a takeout check rather than an
    /// order type index; they lie outside the 1-based order type indexes.
    /// </summary>
    public enum ESpecialOrderTypes
    {
        i_Takeout = -2,
        i_Delivery = -1
    }

    /// <summary>
    /// Text ids of ESplitCheckIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ESplitCheckIds
    {
        AddAutoDiscount,
        AddNewCheck,
        AddSeat,
        Available,
        RemoveAutoDiscount,
        Seat,
        Selected,
        ShareAcrossChecks,
        ShareAcrossSeats,
        SplitBySeat,
        SplitCheck
    }

    /// <summary>
    /// Text ids of EStandSheetIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EStandSheetIds
    {
        EStandSheetEndingCountHeader,
        EStandSheetGratisHeader,
        EStandSheetIDHeader,
        EStandSheetIssuedQtyHeader,
        EStandSheetItemNameHeader,
        EStandSheetModifyQtyBelowZeroError,
        EStandSheetReturnsHeader,
        EStandSheetSpoilHeader,
        EStandSheetStartingCountHeader
    }

    /// <summary>
    /// Text ids of EStartupIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EStartupIds
    {
        INITIALIZE_EXTENSIBILITY,
        INITIALIZING_CHECKSRVC,
        INITIALIZING_NAME_MATCHING,
        INITIALIZING_PAYMENTS,
        TOGGLING_DISCONNECTED_MODE
    }

    /// <summary>
    /// Text ids of EStatusMessagesIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EStatusMessagesIds
    {
        EMPTY,
        GENERATING_REPORT_PLEASE_WAIT,
        REPORTING_CREATING_XML,
        REPORTING_RUNNING_OFFLINE,
        StatusMessageSavingServiceLogEntry,
        StatusMessageServiceLogEntry
    }

    /// <summary>
    /// Text ids of ETeamServiceIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ETeamServiceIds
    {
        AskAddTeamToCheck,
        AskDelete,
        AskDeleteAll,
        NoSwapProbablyIntended,
        TeamAssociatedWithOpenCheck,
        TeamDisassociatedWithOpenCheck
    }

    /// <summary>
    /// Text ids of ETimeSpanControlIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ETimeSpanControlIds
    {
        EditTimeSpanDialog,
        FromText,
        ToText
    }

    /// <summary>
    /// Text ids of ETipEditDialogIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ETipEditDialogIds
    {
        AmountTitle,
        AssignTip,
        ChangeEmployee,
        EditTitle,
        EmployeeAmountFormat,
        Prompt,
        Title
    }

    /// <summary>
    /// Text ids of ETransferTableIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ETransferTableIds
    {
        PullText,
        STR_CAPTION_PUSH_TRANSFER,
        STR_CONFIRM_USER_MOVE_TO_CHECK_SCREEN,
        STR_TRANSFERTO_SAME_EMPLOYEE,
        STR_TRANSFERTO_TRAIN_EMPLOYEE,
        TargetEmployeeInTrainingMode
    }

    /// <summary>
    /// Text ids of EViewSvcHostIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EViewSvcHostIds
    {
        MODULE_LD_NONE_TEXT_ID,
        MODULE_LD_TEXT_ID,
        SvcHostBlankText,
        SvcHostDefaultGateway,
        SvcHostId,
        SvcHostIdColumn,
        SvcHostIsConnectioLess,
        SvcHostName,
        SvcHostNameColumn,
        SvcHostNetMask,
        SvcHostOptionBits,
        SvcHostPlatform,
        SvcHostServiceName,
        SvcHostServiceTitle,
        SvcHostType,
        SvcHostTypeColumn,
        SvcHostUrlColumn
    }
}
