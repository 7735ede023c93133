// Stand-in for the data store: privileges, journal types and the other enumerations and helpers beside the client.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Elmetor.PosCore.DataStore
{
    public enum CMAccountingMethod
    {
        FollowGuest,
        Machine,
        MyBalance,
        NONE_ACCOUNTING_METHOD,
        NoCMTransaction,
        None,
        NotApplicable,
        OPERATOR_ID_ACCOUNTING_METHOD,
        PERSON_AT_SAME_PRICE,
        Post_As_Items_Are_Added,
        Post_When_Check_Closes,
        Receptacle,
        SERVER_BANK_ACCOUNTING_METHOD,
        Till,
        Unknown,
        // Server banking: the cash follows the guest check to the server's bank, which the server bank commands call
        // single workstation; the two names are one method.
        SingleWorkstation = FollowGuest,
    }

    public partial class DataDistributionClient
    {
        private readonly List<Tuple<object, object, object, Delegate>> mRegistrations = new List<Tuple<object, object, object, Delegate>>();

        public DataDistributionClient(int workstationId, global::SimphonyUtilities.Settings.DatabaseSettings databaseSettings, global::Elmetor.PosCore.DataStore.DataStoreClient dataStore, Dictionary<global::Elmetor.PosCore.DataStore.DbRecords.TransactionalDataType, global::Elmetor.PosCore.DataStore.DbRecords.IDistributionWriteDataAccess> writers)
        {
            WorkstationId = workstationId;
            DataStore = dataStore;
            Writers = writers;
        }

        public int WorkstationId { get; private set; }
        public global::Elmetor.PosCore.DataStore.DataStoreClient DataStore { get; private set; }
        public Dictionary<global::Elmetor.PosCore.DataStore.DbRecords.TransactionalDataType, global::Elmetor.PosCore.DataStore.DbRecords.IDistributionWriteDataAccess> Writers { get; private set; }

        /// <summary>Keeps who is to be told of distributed data of the type given (subscriber, filter and handler).</summary>
        public void RegisterForDataType(object dataType, object subscriber, object filter, Delegate handler)
        {
            mRegistrations.Add(Tuple.Create(dataType, subscriber, filter, handler));
        }
    }

    public partial class DataId<T0>
    {
    }

    public enum GMSPrivileges
    {
        ALTMAXCOVERS,
        GMS_TABLE_ASSIGN_EMPLOYEE,
        GMS_TABLE_ASSIGN_SECTION,
        GMS_TABLE_CHANGE_STATUS,
        GMS_TABLE_SUGGEST,
        MergeUnmergeTable,
        TABLE_GUEST_SVC,
    }

    public partial class JournalEntry : global::Elmetor.PosCore.DataStore.DbRecords.IJournalEntry
    {
        public JournalEntry(global::Elmetor.PosCore.DataStore.DbRecords.Arguments arguments)
        {
            Arguments = arguments;
        }

        public global::Elmetor.PosCore.DataStore.DbRecords.Arguments Arguments { get; private set; }

        /// <summary>The entry as one journal line: each value as key=value.</summary>
        public override string ToString()
        {
            return Arguments == null ? string.Empty : string.Join(" ", Arguments.Values.Select(v => v.Key + "=" + v.Value));
        }
    }

    public enum JournalType
    {
        AddFundsToSafe,
        CashDrawerAssignedToEmployee,
        CashManagementAdjustStartingAmountSlip,
        CashManagementCashPullTransferSlip,
        CashManagementDeposit,
        CashManagementTransfer,
        CashierAssign,
        CashierUnassign,
        ClockInChit,
        ClockOutChit,
        Drawer,
        PaidInPetyCash,
        PaidOutPetyCash,
        PayIn,
        PayInSrvBank,
        PayOut,
        PayOutSrvBank,
        RemoveFundsFromSafe,
        UnassignCashDrawer,
        UnbalancedCashDrawerClosure,
    }

    public enum MenuLevelType
    {
        Custom,
        Forced,
        MEL_MENU_CLASS,
        Main,
        MenuItem,
        OtherKey,
        Sub,
        SubMenu,
    }

    public partial class MenuRecordStruct
    {
    }

    public enum PmcPrivileges
    {
        ASSIGN_CASH_DRAWER,
        CHANGE_SHIFT_NUMBER,
        ChangeDefaultRevenueCenter,
        ChangeServingPeriod,
        EditRoutingGroup,
        INCREMENT_CASHIER_SHIFT,
        MpsStartOfDay,
        ORDER_DEVICES,
        ORDER_DEVICES_ADMIN,
        RunPMC,
        SECURITY_CONFIGURATION,
        SYSTEM_CONFIG,
    }

    public partial class ReportCommunications
    {
        public ReportCommunications(int timeoutSeconds, string url)
        {
            TimeoutSeconds = timeoutSeconds;
            Url = url;
        }

        public int TimeoutSeconds { get; private set; }
        public string Url { get; private set; }
        public string ErrorString { get; set; }

        /// <summary>Asks the remote reporting host for the report. No reporting host runs beside this workstation, so the
        /// connection fails (ErrorString names the address asked) and the caller builds the report locally.</summary>
        public global::Elmetor.PosCore.DataStore.ReportMetaData RunRemoteReport(global::Elmetor.PosCore.DataStore.ReportMetaData report, object messageType, ref global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC rc)
        {
            rc = global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC.EGATEWAY_CONNECTION_FAILED;
            ErrorString = Url;
            return null;
        }
    }

    public static partial class ReportHelper
    {
        /// <summary>Prints the count sheet chit on the printer given: the receptacle, count type, time and reference, then
        /// the amount entered on each count sheet.</summary>
        public static void PrintCountSheetChit(object operationalParameters, object printer, global::Elmetor.PosCore.DataStore.DbRecords.CountSheetCollection countSheets, object receptacleDetail, object receptacleName, object countType, DateTime time, string reference)
        {
            List<string> lines = new List<string>();
            lines.Add(Convert.ToString(receptacleName) + " " + Convert.ToString(countType));
            lines.Add(time.ToString("g", System.Globalization.CultureInfo.CurrentCulture) + " " + reference);
            if (countSheets != null)
            {
                foreach (object sheet in countSheets.CountSheets)
                {
                    System.Reflection.PropertyInfo amount = sheet == null ? null : sheet.GetType().GetProperty("AmountEntered");
                    if (amount != null)
                    {
                        lines.Add(Convert.ToDecimal(amount.GetValue(sheet, null), System.Globalization.CultureInfo.InvariantCulture).ToString("0.00", System.Globalization.CultureInfo.CurrentCulture));
                    }
                }
            }
            global::Elmetor.PosCore.Printing.PrintManager.PrintLines(global::Elmetor.PosCore.Printing.PrintManager.PrinterName(printer as global::Elmetor.PosCore.DataStore.DbRecords.DbPrinter), lines);
        }
    }

    public partial class ReportMetaData
    {
        public ReportMetaData() { }
        public bool CashManagementReport { get; set; }
        /// <summary>A copy to run the report with (its parameter values and languages copied too).</summary>
        public global::Elmetor.PosCore.DataStore.ReportMetaData Clone()
        {
            ReportMetaData copy = (ReportMetaData)MemberwiseClone();
            copy.mParameters = mParameters.Select(p => new ReportParameter { Name = p.Name, ParameterValues = p.ParameterValues }).ToList();
            copy.mLanguages = new SortedDictionary<int, KeyValuePair<int, object>>(mLanguages);
            copy.CurrencyIds = CurrencyIds == null ? null : new List<long>(CurrencyIds);
            return copy;
        }

        private List<ReportParameter> mParameters = new List<ReportParameter>();
        private SortedDictionary<int, KeyValuePair<int, object>> mLanguages = new SortedDictionary<int, KeyValuePair<int, object>>();

        /// <summary>The languages the report may be shown in: by position, the language id and its translation file.</summary>
        public IDictionary<int, KeyValuePair<int, object>> Languages
        {
            get { return mLanguages; }
        }

        public object CurrencyDecimalDigits { get; set; }
        public object CurrencyDecimalSeparator { get; set; }
        public List<long> CurrencyIds { get; set; }
        public long CurrencyParameterId { get; set; }
        public object CurrencySymbol { get; set; }
        public object CurrencySymbolOnRight { get; set; }
        public object CurrencyThousandSeparator { get; set; }
        public object CurrencyUseThousandSeparator { get; set; }
        public string DTFormat { get; set; }
        public int DTFormatCode { get; set; }
        public string DiagnosticMsg { get; set; }
        public object Diagnostics { get; set; }
        public string[] FortyColumnOutput { get; set; }
        /// <summary>
        /// Which outputs the run asks for, from the parameter "ReportType": "Xml" the XML only, "40Col" the
        /// forty-column (printer) lines only, "Html" the printable page only, anything else both the page and the
        /// lines. The code is the position of the type in that list (0: both).
        /// </summary>
        public void GetReportType(ref bool printable, ref bool kiosk, ref int reportTypeCode, ref bool xml)
        {
            string type = this["ReportType"] ?? string.Empty;
            xml = string.Equals(type, "Xml", StringComparison.OrdinalIgnoreCase);
            kiosk = !xml && !string.Equals(type, "Html", StringComparison.OrdinalIgnoreCase);
            printable = !xml && !string.Equals(type, "40Col", StringComparison.OrdinalIgnoreCase);
            reportTypeCode = xml ? 1 : (!printable ? 2 : (!kiosk ? 3 : 0));
        }
        public string HtmlReportOutput { get; set; }
        public int LocaleID { get; set; }
        public bool Offline { get; set; }
        /// <summary>The named parameters of the report, each with its value as text.</summary>
        public List<ReportParameter> ParameterValues
        {
            get { return mParameters; }
        }
        public string ReportDefinition { get; set; }
        public object ReportWidth { get; set; }
        public void SetLangInfo(int position, int langId, object translationFile)
        {
            mLanguages[position] = new KeyValuePair<int, object>(langId, translationFile);
        }
        public string StyleSheet { get; set; }
        public string XmlReportOutput { get; set; }
        /// <summary>A named parameter value of the report (as text).</summary>
        public string this[string key]
        {
            get
            {
                ReportParameter parameter = Parameter(key);
                return parameter != null ? parameter.ParameterValues : null;
            }
            set
            {
                ReportParameter parameter = Parameter(key);
                if (parameter == null)
                {
                    parameter = new ReportParameter { Name = key };
                    mParameters.Add(parameter);
                }
                parameter.ParameterValues = value;
            }
        }

        private ReportParameter Parameter(string key)
        {
            return key == null ? null : mParameters.FirstOrDefault(p => string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase));
        }
    }

    public partial class ReportParameter
    {
        public string Name { get; set; }
        public string ParameterValues { get; set; }
    }

    public enum ReportPrivileges
    {
        EmployeeNotAllowedToSeeTenderMedia,
        VIEW_ALL_BUSINESS_DATE,
        VIEW_ALL_CASHIERS,
        VIEW_ALL_EMPLOYEES,
        VIEW_ALL_FAMILY_GROUPS,
        VIEW_ALL_REVENUE_CENTERS,
        runWithOpenChecks,
    }

    public enum SupervisorPrivileges
    {
        AppClose,
        AppMinimize,
        Tender_Edit_Close,
        Tender_Edit_Open,
        WorkstationLockUnlock,
    }

    public enum TransactionMessageType
    {
        Check,
        CheckDailyItemCountReset,
        PropertyDailyItemCountReset,
    }

    // Privileges by number. Numbers the code asks for without a name ((TransactionPrivileges)30, 61, 190, 191, 192)
    // have no member here, and the numbers counted on from a base (service charge and discount privilege groups,
    // void levels) leave room after it: a role grants those through its PrivilegeNumbers. Named privileges start at
    // 1000, clear of them; those the code combines with | are single bits above all the others.
    public enum TransactionPrivileges
    {
        // Privilege value 0 means no privilege is required.
        NoPrivilege = 0,
        None = 0,
        Nil = 0,
        AccessQuebecSRMEnablingControls = 1000,
        AddIdToCheck,
        AdjustClosedCheck,
        AdjustCountSheet,
        AdjustPreviousClosedCheck,
        AdjustServerBankCount,
        AdjustServerBankStartAmount,
        AdjustTillCount,
        AdjustTillStartAmount,
        AllowEmplSignInAtDiffRevCtr,
        AllowMenuLevelChangeMask,
        AllowNegativeBalancePayment,
        AllowReprint,
        AllowSubLevelChangeMask,
        AllowZeroBalPayment,
        ApplyAutomaticDiscounts,
        ApproveMinimumDiscountInCheck,
        AuthorizationRequiresClockIn,
        AuthorizeEmplSignInAtDiffRevCtr,
        AutoServiceChargeExempt,
        CASH_MANAGEMENT_ADJUST_BANK_DEPOSIT_AMOUNT,
        CASH_MANAGEMENT_DASHBOARD,
        CASH_MANAGEMENT_DISPLAY_RECEPTACLE_DETAIL,
        CASH_MANAGEMENT_END_OF_DAY,
        CASH_MANAGEMENT_SERVER_FUNDS_DEPOSIT,
        CASH_MANAGEMENT_TILL_ACTIONS,
        CASH_MANAGEMENT_TILL_TRANSACTION,
        CCManualAuthOverride,
        CCManualEntry,
        CCRefundOverride,
        CCVTOverride,
        CHANGE_PRICE_LEVEL_MAIN,
        CHANGE_PRICE_LEVEL_SUB,
        CanReprintBypassSetting,
        CanReprintCheck,
        CanVoidClosedChecks,
        CanVoidNaLdsItems,
        CanVoidTransactions,
        CashManagement_AdjustBankDepositReference,
        CashManagement_AdjustCashDeposit,
        CashManagement_Create_ChangeOrder,
        CashManagement_Edit_ChangeOrder,
        CashManagement_OpenBankDeposit,
        CashManagement_ReconcileBankDeposit,
        CashManagement_TransferFromBankDepositToPettyCash,
        CashManagement_TransferFromBankDepositToSafe,
        CashManagement_TransferFromBankDepositToTill,
        CashPullServerBank,
        CashierAssignment,
        ChangeBegChkTeam,
        ChangeCashierAssignment,
        ChangeCoverCount,
        ChangeMenu,
        ChangeOrderRequest,
        ChangeOrderReturn,
        ChangeUncompletedCheck,
        ClassExcludedFromTillAndServerBanking,
        ClockInRequiredForAuthorization,
        CloseServerBank,
        CmSubmitChangeOrder,
        Cm_AdjustTillCount,
        Cm_AssignTillToCashDrawer,
        Cm_AssignUserToTill,
        Cm_CashPullTill,
        Cm_CloseTill,
        Cm_DepositTillFunds,
        Cm_PayInTill,
        Cm_QuickStartTill,
        Cm_ReopenTill,
        Cm_TransferTillFunds,
        Cm_UnassignTillFromCashDrawer,
        Cm_UnassignUserFromTill,
        Cm_ViewReceptacleStatus,
        ConsolidateServerBanks,
        CountServerBank,
        CountTill,
        CourseControlForceGroup,
        DELIVERY_EMPLOYEE_OVERRIDE,
        DeclareTips,
        DepositServerBankFunds,
        DirectCondimentEntry,
        DiscountOtherEmployeeCheck,
        EODTender,
        EditGuestProfile,
        EmplSignIn,
        EnableDisableAutomaticDiscounts,
        EndStadiumEvent,
        EntReprintChkTrans,
        ExecuteNoSale,
        GoOffline,
        GoOnline,
        ImmediateReentry,
        IssueAutosend,
        LdsByPassPrivOverride,
        LookupCheck,
        LoyaltyCalculate,
        LoyaltyCouponRedeem,
        LoyaltyEarn,
        LoyaltyEarnAndBalance,
        LoyaltyPointsAccrue,
        LoyaltyPointsAdjust,
        LoyaltyPointsTransfer,
        LoyaltyRedeem,
        LoyaltyRedeemVoid,
        LoyaltyRewardRedeem,
        LoyaltySplit,
        MSR_CAN_ENTER_EMPID_CMS_MENU,
        ManualTransNum,
        MatchingAuthorization,
        ModifyCashManagement,
        ModifyCheckDscOrItemDscLaterFromReopenedChkPrivilege,
        ModifyCheckSvcChgOrItemSvcChgLaterFromReopenedChkPrivilege,
        ModifyMenuItemsLaterFromReopenedChkPrivilege,
        ModifyMenuItemsPreviousRoundsPrivilege,
        NALDS_AUTH,
        NegateCheckEventAssociation,
        ORDER_ENT,
        OVERRIDE_ON_CHECK_ACTIVATED_AT_WS,
        OVERRIDE_ON_CHECK_OPND_ON_PEER_WS,
        OVERRIDE_ON_CHECK_OPND_ON_SYS,
        OVERRIDE_ON_OFFLINE_WS,
        OpenServerBank,
        OverrideCountThresholdLimits,
        OverridePostPaymentLockout,
        OverridePricing,
        OverrideTenderHalo,
        OverrideTransLimit,
        OverrideVoidWaste,
        POS_PARM_ALLOW_VOID_PAYMENT_IN_PREV_RND,
        PayInOutServerBank = POS_PARM_ALLOW_VOID_PAYMENT_IN_PREV_RND + 16,
        PerformCancellationTransaction,
        PerformDirectVoidTransaction,
        PerformLoseAlreadyPreparedItemsTransaction,
        PerformModifyItemTransaction,
        PerformNonTenderTransaction,
        PettyCashAdjustCount,
        PettyCashAdjustCountSheet,
        PettyCashClearedFunds,
        PettyCashCount,
        PettyCashDeactivate,
        PettyCashDepositFund,
        PettyCashPayInOut,
        PettyCashTransfer,
        PickupAutofireChkOtherOper,
        PickupChkOtherEmpl,
        PriceOverride,
        PrintCheck,
        PrintReceipt,
        PrivGrp1,
        REOPENCLOSEDCHECK = PrivGrp1 + 16,
        REQUIRE_CLOCK_IN,
        RESTRICTED,
        RecallAnyCheck,
        RemoveAutomaticDiscounts,
        ReopenServerBank,
        ReprintClosedCheck,
        SEARCH_FOR_GUESTPROFILE_OVERRIDE,
        STARTEVENT,
        SVC_CHG_OVER_HIGH_AMT,
        SVC_CHG_PRIVGRP,
        SafeAddFunds = SVC_CHG_PRIVGRP + 16,
        SafeAdjustCount,
        SafeCheckIn,
        SafeCheckOut,
        SafeCount,
        SafeDeposit,
        SafePayInOut,
        SafeRemoveFunds,
        SelectStadiumEvent,
        SelfServiceAuthorization,
        ServiceCharge,
        SetOrderType,
        SmartModEmployeeMeals,
        SmartModManagerMeals,
        SmartModUnauthorized,
        SplitCheck,
        SplitCheckToExistingCheck,
        SrvcTotalMemo,
        SrvcTotalSeat,
        StoredValueAddValue,
        StoredValueAddValuePmt,
        StoredValueAuthorize,
        StoredValueBalanceTransfer,
        StoredValueCheckBalance,
        StoredValueDeactivate,
        StoredValueLinkFromAddValue,
        StoredValueManualRedemption,
        StoredValuePointCheckBalance,
        StoredValueRedeemValue,
        StoredValueRefund,
        StoredValueRefundNotOwner,
        StoredValueReload,
        StoredValueReloadNoAuth,
        StoredValueReloadOther,
        StoredValueSubtractValuePmt,
        TRANS_CANCEL,
        TeamService,
        TeamServiceAdd,
        TeamServiceDelete,
        TeamServiceEdit,
        TeamServicePrint,
        TenderOnSeats,
        TenderOtherEmplChecks,
        TipTrackClaimTip,
        TipTrackEditAllTips,
        TipTrackEditMyTips,
        TipsWitholding,
        TmedGroup1,
        TmedGroup2,
        TmedGroup3,
        TmedWithInsuffBev,
        TransactionReturn,
        TransfChkOtherEmpl,
        TransfChkOtherUnit,
        TransferFromSafe,
        TransferFromServerBank,
        TransferTips,
        UnbalCashDrawer,
        UpdateCustomerProfile,
        UpdateTransactionOrderType,
        Void,
        VoidCheckDscOrItemDscPrivilege,
        VoidCheckSvcChgOrItemSvcChgPrivilege,
        VoidDiscountLevelTwoPrivilege,
        VoidDiscountsOtherEmployeesPrivilege = VoidDiscountLevelTwoPrivilege + 16,
        VoidDscTmedSrvFromOthChkPrivilege,
        VoidEntireCheck,
        VoidFeePrivilege,
        VoidMenuItemLevelTwoPrivilege,
        VoidMenuItemPrivilege = VoidMenuItemLevelTwoPrivilege + 16,
        VoidMenuItemsOtherEmployeesPrivilege,
        VoidPaymentLevelTwoPrivilege,
        VoidPrevRoundItm = VoidPaymentLevelTwoPrivilege + 16,
        VoidReadyCheckDetail,
        VoidSvcCharge,
        VoidSvcChgLevelTwoPrivilege,
        VoidSvcChgOtherEmployeesPrivilege = VoidSvcChgLevelTwoPrivilege + 16,
        VoidTenderPaymentPrivilege,
        VoidTendersOtherEmployeesPrivilege,
        VoidableCouponAllowed,
        addCheckFrom,
        addCheckTo,
        tpTaxExempt,
        transferCheckFrom,
        transferCheckTo,
        // Combined with | by the code: one bit each.
        VoidPart = 0x10000,
        AddToOtherEmplCheck = 0x20000,
        SeatVoid = 0x40000,
        ImmediateFire = 0x80000,
        VoidItemMenuItem = 0x100000,
    }

    public enum WorkstationPageTypes
    {
        CondimentGroup,
    }
}
