// Stand-in for the data store records: the parameter groups of the revenue center and property, the workstation printers and the other records Ops reads as parts of a record.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class DbEffectivity
    {
        public int ActiveEndTime { get; set; }
        public int ActiveStartTime { get; set; }
        public DateTime EndDateTime { get; set; }
        /// <summary>Whether the period is in effect at the given time: within its dates, on one of its week days and within its daily hours (minutes after midnight).</summary>
        public bool IsEffective(DateTime when)
        {
            if (StartDateTime != default(DateTime) && when < StartDateTime)
            {
                return false;
            }
            if (EndDateTime != default(DateTime) && when > EndDateTime)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(RecurrenceDayOfWeek) && RecurrenceDayOfWeek.IndexOf(when.DayOfWeek.ToString().Substring(0, 3), StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }
            int minute = when.Hour * 60 + when.Minute;
            if (ActiveStartTime == ActiveEndTime)
            {
                return true;
            }
            return ActiveStartTime < ActiveEndTime
                ? minute >= ActiveStartTime && minute < ActiveEndTime
                : minute >= ActiveStartTime || minute < ActiveEndTime;
        }
        public string RecurrenceDayOfWeek { get; set; }
        public DateTime StartDateTime { get; set; }
    }

    public partial class DbHierUnit
    {
        public DbStringEntry Name { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID PropertyID { get; set; }
    }

    public partial class DbPeriod
    {
        public int EndHour { get; set; }
        public int EndMinute { get; set; }
        public int StartHour { get; set; }
        public int StartMinute { get; set; }
    }

    /// <summary>What a prefix put on a menu item does.</summary>
    public static class PrefixCategoryExtensions
    {
        /// <summary>A prefix that changes the item as ordered (no, add, extra, less).</summary>
        public static bool StandardPrefix(this PrefixCategory category)
        {
            return category == PrefixCategory.Add || category == PrefixCategory.Extra || category == PrefixCategory.LESS
                || category == PrefixCategory.NO || category == PrefixCategory.No;
        }

        /// <summary>A prefix that works on the item's line (descriptor, sub prefix, plain).</summary>
        public static bool FunctionPrefixType(this PrefixCategory category)
        {
            return category == PrefixCategory.DESCRIPTOR || category == PrefixCategory.SUBPREFIX
                || category == PrefixCategory.PLAIN || category == PrefixCategory.Plain;
        }

        public static bool AnyDefinedPrefixType(this PrefixCategory category)
        {
            return category.StandardPrefix() || category.FunctionPrefixType();
        }
    }

    public partial class DbPropertyGeneralParameter
    {
        public bool DoNotShowShowTareWeights { get; set; }
        public string EmailConfiguration { get; set; }
        public bool EnableAlerting { get; set; }
        public bool EnableClockInRequiredForAuthorization { get; set; }
        public bool EnableEventsReporting { get; set; }
        public bool EnableNoDefaultAreaSelectionForOperatorDefaultArea { get; set; }
        public bool EnableQuebecSRM { get; set; }
        public bool EnableStartOfDayOPS { get; set; }
        public bool ItemWeightsInKg { get; set; }
        public bool ItemWeightsInLbs { get; set; }
        public bool ItemWeightsInOunces { get; set; }
        public bool PrintStartOfDayOPS { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceID SIMServiceID { get; set; }
        public bool UpdateTimecardWhenChangingRevenueCenters { get; set; }
        public bool _24HrTimeFmt { get; set; }
        /// <summary>The unit the property's scales weigh in.</summary>
        public global::Elmetor.PosCore.Printing.WeightUnitPrintingId WeightUnit { get; set; }
    }

    public partial class DbPropertyOrderTypes
    {
        public Dictionary<int, DbStringEntry> Names { get; set; } = new Dictionary<int, DbStringEntry>();

        /// <summary>The name of the order type with the given index (an empty text when not configured).</summary>
        public DbStringEntry GetName(int orderTypeIndex)
        {
            DbStringEntry name;
            return Names.TryGetValue(orderTypeIndex, out name) ? name : new DbStringEntry();
        }
    }

    public partial class DbPropertyPostingParameter
    {
        public bool DoNotAutoTransferToCourier { get; set; }
        public bool PostMiNetofVat { get; set; }
    }

    public partial class DbPropertyReportParameter
    {
        public bool DecrementVoidItemCount { get; set; }
        public bool SaveFinalReceipt { get; set; }
        public string WrapMenuItemNames { get; set; }
    }

    public partial class DbPropertyTimeclockParameter
    {
        public bool PrintWeekTotal { get; set; }
        public bool TimeClockEnabled { get; set; }
    }

    public partial class DbReservationPeriod
    {
        public DbEffectivity Effectivity { get; set; } = new DbEffectivity();
    }

    public partial class DbRvcAutofireParameter
    {
        public int BackupDelay { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID EmployeeID { get; set; }
        public bool EnableAutofire { get; set; }
        public short MaxDays { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedID TendMedID { get; set; }
        public int WorkstationID { get; set; }
    }

    public partial class DbRvcChargeTenderParameter
    {
        public int AutoSvcObjNum { get; set; }
        public int CashTenderObjNum { get; set; }
        public long CoverChgObjNum { get; set; }
        public int CreditCardTenderObjNum { get; set; }
        public int KdsGuestCheckTenderObjNum { get; set; }
        public int ReprintTenderObjNum { get; set; }
        public int SuspendOrderTenderObjNum { get; set; }
    }

    public partial class DbRvcCheckNumberParameter
    {
        public int MaxCheck { get; set; }
        public int MinCheck { get; set; }
    }

    public partial class DbRvcCmParameter
    {
        public bool AllowCountOfAssignedTill { get; set; }
        public bool BusinessDateBankDeposit { get; set; }
        public bool CashPullNotificationAtTransactionClose { get; set; }
        public int CashPullWarningFrequencyID { get; set; }
        public int CountingMethod { get; set; }
        public bool DisplayEmployeeFirstForTillsOnDashboard { get; set; }
        public bool EnableCashManagement { get; set; }
        public bool EnableChangeOrderTracking { get; set; }
        public bool HideBankDepositsOnDashboard { get; set; }
        public bool HidePettyCashDepositsOnDashboard { get; set; }
        public bool HideSafesOnDashboard { get; set; }
        public bool HideServerBanksOnDashboard { get; set; }
        public bool HideTillsOnDashboard { get; set; }
        public int PaidInPaidOutChitCount { get; set; }
        public int ReceptacleBalancingItemObjNum { get; set; }
        public bool RequireChangeOrderReference { get; set; }
        public bool RequireCheckClosedBeforeReceptacleClose { get; set; }
        public bool RequireDepositReference { get; set; }
        public bool RequireReasonOnAdjustBankDepositReference { get; set; }
        public bool RequireReasonOnAdjustCashDeposit { get; set; }
        public bool RequireReasonOnAdjustCount { get; set; }
        public bool RequireReasonOnAdjustStartingAmount { get; set; }
        public bool RequireReasonOnOverShort { get; set; }
        public bool RequireReasonOnPaidIn { get; set; }
        public bool RequireReasonOnPaidOut { get; set; }
        public bool RequireReasonOnTransfer { get; set; }
        public bool RequireReferenceForCashPull { get; set; }
        public bool RequireReferenceForReceptacleCounts { get; set; }
        public bool RestrictASingleUserPerTill { get; set; }
        public bool SaveCountProgress { get; set; }
        public int ServerBankingTemplateObjNum { get; set; }
    }

    public partial class DbRvcConfirmParameter
    {
        public bool AllowOpenOfCashDrawerOnServiceCharge { get; set; }
        public bool AllowPrevRoundChanges { get; set; }
        public bool CheckEventAssociationMandatoryWhenStadiumEventEnabled { get; set; }
        public bool ConfirmRvcChangeWithSignInRvcIndex { get; set; }
        public bool ConfirmVoidEdit { get; set; }
        public bool ConvertWeightSystemUOM { get; set; }
        public bool CshrReqd { get; set; }
        public int DaysAdjustClsdChk { get; set; }
        public int DaysReopenClsdChk { get; set; }
        public bool DscVoid { get; set; }
        public bool EnableHoldAndFireFinalTenderNotification { get; set; }
        public bool EnableShiftTracking { get; set; }
        public bool EnterIdBeforeNoSale { get; set; }
        public double HoldFireWarningTime { get; set; }
        public bool IncrementCashierShiftWhenChangingJob { get; set; }
        public bool IncrementCashierShiftWhenChangingRevenueCenter { get; set; }
        public bool IncrementCashierShiftWhenClockingIn { get; set; }
        public bool IncrementCashierShiftWhenClockingOut { get; set; }
        public bool IncrementEmployeeShiftWhenChangingJob { get; set; }
        public bool IncrementEmployeeShiftWhenChangingRevenueCenter { get; set; }
        public bool IncrementEmployeeShiftWhenClockingIn { get; set; }
        public bool IncrementEmployeeShiftWhenClockingOut { get; set; }
        public int MaxCheckPrint { get; set; }
        public int MaxGuest { get; set; }
        public bool MediaCshrReqd { get; set; }
        public bool NoCashDrwrSttl0 { get; set; }
        public bool NoConfirmAutoCombo { get; set; }
        public bool NoConfirmBeginChk { get; set; }
        public bool NoConfirmPickupChk { get; set; }
        public bool NoPartialTender { get; set; }
        public bool OnlyOneChkAtTbl { get; set; }
        public bool OpenCashDrawerIfChangeDue { get; set; }
        public bool OpnCashDrwrIf0 { get; set; }
        public bool OrderTypeSubttl { get; set; }
        public bool PermitRequiredCondimentsToBeEnteredOutOfOrder { get; set; }
        public double PopUpTimeout { get; set; }
        public bool PostErrCrtAsVoid { get; set; }
        public bool PriceOverRefno { get; set; }
        public bool PrmtReasonCode { get; set; }
        public bool PrmtSplitChkCovers { get; set; }
        public bool PrmtTransactionCancelReasonCode { get; set; }
        public bool PromptBeforeIncrementingCashierShift { get; set; }
        public bool PromptBeforeIncrementingEmployeeShift { get; set; }
        public bool PromptForNumberOfGuestsOnOriginalCheckWhenSplit { get; set; }
        public bool PromptGuestCountWhenPostingFinalTender { get; set; }
        public bool PromptSplitChkPrnt { get; set; }
        public bool PromptToIncrementCashierShiftAfterShiftReport { get; set; }
        public bool PromptToIncrementEmployeeShiftAfterShiftReport { get; set; }
        public string ProratePmsNoCovers { get; set; }
        public bool RequireReasonOnNoSale { get; set; }
        public bool SvcTtlClsdChk { get; set; }
        public bool SvcVoid { get; set; }
        public bool TmedVoid { get; set; }
        public bool UpdateCacheWhenSignedOut { get; set; }
        public string WorkstationReportsDefaultView { get; set; }
    }

    public partial class DbRvcCreditParameter
    {
        public bool NoChgTipEst { get; set; }
        public bool QuickpayNoVoucher { get; set; }
    }

    public partial class DbRvcGeneralParameter
    {
        public bool AddChkKeepSeats { get; set; }
        public bool AddChkSameSeats { get; set; }
        public bool AllowAutoComboWithReturnedMenuItems { get; set; }
        public bool AllowPrevRndAutoCombo { get; set; }
        public bool AllowSignInWithNoOperator { get; set; }
        public bool AutoComboOnTheFly { get; set; }
        public byte AutoServingPeriod { get; set; }
        public bool AutoSvcDefltToOff { get; set; }
        public bool AutocomboWithComboKey { get; set; }
        public bool BlankCustDisp { get; set; }
        public bool CheckForOptrRecord { get; set; }
        public bool ChkSeatWCovCnt { get; set; }
        public bool ComboSubstitueWithoutComboOrderer { get; set; }
        public int DefltSeat1 { get; set; }
        public int DepositMenuItemObjNum { get; set; }
        public bool DisableTmedChgTip { get; set; }
        public bool EnableAutoDscCalc { get; set; }
        public bool EnableDom { get; set; }
        public bool EnableEan { get; set; }
        public bool EnableFollowMe { get; set; }
        public bool EnableHoldAndFire { get; set; }
        public bool EnableSkuCheckDigit { get; set; }
        public bool EnableSuspendResume { get; set; }
        public string EngageOrgCode { get; set; }
        public string EngageURL { get; set; }
        public bool FastTrans { get; set; }
        public bool GcNumAssign { get; set; }
        public DbStringEntry Name { get; set; }

        /// <summary>The revenue center's name.</summary>
        public string GetName() { return Name == null ? string.Empty : Name.Text; }
        public bool HideOutOfItemMenuItems { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public int MainMenuLvlIndex { get; set; }
        public bool MealsUseEmplNum { get; set; }
        public bool MealsUsePayrollId { get; set; }
        public bool NoIncCshrShift { get; set; }
        public bool NoIncEmpShift { get; set; }
        public bool NoPromptChargedTip { get; set; }
        public bool NoTmedWithInsuffBev { get; set; }
        public int OrdTypeIndex { get; set; }
        public int PopupCondEditPageObjNum { get; set; }
        public int PopupCondOrderPageObjNum { get; set; }
        public bool PrintSplitIfTbl0 { get; set; }
        public bool ProratePmsItmzrs { get; set; }
        public int PurgeOrderThreshold { get; set; }
        public bool ReopenKeepChkNum { get; set; }
        public bool SaveMainLevelAcrossTransaction { get; set; }
        public bool SaveSubLevelAcrossTransaction { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServingPeriodID ServingPeriodID { get; set; }
        public bool ShowAutoComboMealChoices { get; set; }
        public int SubMenuLvlIndex { get; set; }
        public bool TipsUseEmplNum { get; set; }
        public bool UpcCheckDigit { get; set; }
        public bool UpceToUpca { get; set; }
        public bool UseAllDefsInAvailability { get; set; }
        public bool UseBeverageCtrl { get; set; }
        public bool UseCovForBevCtrl { get; set; }
        public bool UseRvcCheckNumbers { get; set; }
        public bool UseSeatsForCov { get; set; }
        public bool UseServiceChargeAsDepositReturnItem { get; set; }
        public bool UseTblObjNum { get; set; }
        public bool _1stAvailGrpNum { get; set; }
    }

    public partial class DbRvcGmsParameter
    {
        public bool EnableAlternateMaximumCoverCount { get; set; }
        public bool EnableGMSReason { get; set; }
        public bool EnableGuestInformationChitPrinting { get; set; }
        public bool EnableJoinSeatingCapacity { get; set; }
        public bool EnableMultipleAccountsOnCheck { get; set; }
        public bool EnableOfflineReservations { get; set; }
        public bool EnableWaitlistChitPrinting { get; set; }
        public string HostAreaImageName { get; set; }
        public bool IgnoreCoverCount { get; set; }
        public bool IsEnabled { get; set; }
        public string LoyaltyModuleID { get; set; }
        public short ReservationToWaitlistDelay { get; set; }
        public int ServerUnavailableMinutes { get; set; }
        public string TableChildImageName { get; set; }
        public string TableClosedImageName { get; set; }
        public string TableDirtyImageName { get; set; }
        public string TableOccupiedImageName { get; set; }
        public string TablePaidImageName { get; set; }
        public string TableParentImageName { get; set; }
        public string TablePrintedImageName { get; set; }
        public string TableReservedImageName { get; set; }
        public string TableSeatedImageName { get; set; }
        public string TableSelectImageName { get; set; }
        public string TableSysSuggestedImageName { get; set; }
        public string TableUserSuggestedImageName { get; set; }
        public bool UpdateTableOnKDSBumpEvent { get; set; }
        public int WaitQuoteInterval { get; set; }
    }

    public partial class DbRvcOrderTypes
    {
        public List<RvcOrderType> RvcOrderTypeList { get; set; } = new List<RvcOrderType>();

        /// <summary>The order type index a cancelled transaction falls back to (0: none).</summary>
        public int TransCancelDefaultIndex { get; set; }

        public RvcOrderType GetById(DataStoreClient dataStore, global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID id)
        {
            return RvcOrderTypeList.FirstOrDefault(ot => ot.OrdTypeID.Value == id.Value);
        }

        public RvcOrderType GetByIndex(long index)
        {
            return RvcOrderTypeList.FirstOrDefault(ot => ot.OrdTypeIndex == index);
        }

        public RvcOrderType GetTransCancelDefault()
        {
            return TransCancelDefaultIndex == 0 ? null : GetByIndex(TransCancelDefaultIndex);
        }

        public bool OrderTypeActive(long index)
        {
            RvcOrderType ot = GetByIndex(index);
            return ot != null && ot.IsActive;
        }
    }

    public partial class DbRvcPostingParameter
    {
        public int AutoSvcChgGuests { get; set; }
        public bool PostChkCshr { get; set; }
        public bool RoundDiscounts { get; set; }
        public bool RoundDiscounts010 { get; set; }
        public bool RoundDiscountsTens { get; set; }
        public bool RoundSvcCharges { get; set; }
        public bool RoundSvcCharges010 { get; set; }
        public bool RoundSvcChargesTens { get; set; }
        public bool UseBeginningServingPeriod { get; set; }
    }

    public partial class DbRvcTaxParameter
    {
        public bool TxExmptRefReqd { get; set; }
    }

    public partial class DbRvcTmsParameter
    {
        public bool AutoSend { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.InterfaceID InterfaceID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID OperatorID { get; set; }
        public bool SendChkDtlStatus { get; set; }
        public bool SendChkStatus { get; set; }
        public bool SendChkTtlStatus { get; set; }
        public bool SendCourseInfo { get; set; }
        public bool SendGuestCount { get; set; }
        public bool UseFidelioTmsIntfc { get; set; }
    }

    /// <summary>The printers of a workstation, one row per printer type, with the defaults operators chose in place of them.</summary>
    public partial class DbWorkstationPrinters : List<DbWorkstationPrinter>
    {
        private readonly Dictionary<string, global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID> mOperatorDefaults = new Dictionary<string, global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID>();

        private static string OperatorKey(long operatorId, PrinterType type)
        {
            return operatorId + ":" + type;
        }

        /// <summary>The printer configured for the type (no printer when none is).</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID FindPrinterIdNoLookup(PrinterType type)
        {
            DbWorkstationPrinter row = Find(p => p.PrinterType == type);
            return row == null ? RevenueCenterPrinterId.NoPrinter : row.PrinterID;
        }

        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID BackupPrinterId() { return FindPrinterIdNoLookup(PrinterType.BACKUP_PRINTER_ID); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID BanquetCheckPrinterId() { return FindPrinterIdNoLookup(PrinterType.BANQUET_CHECK_PRINTER_ID); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID GuestCheckPrinterId() { return FindPrinterIdNoLookup(PrinterType.GUEST_CHECK_PRINTER_ID); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID ReceiptPrinterId() { return FindPrinterIdNoLookup(PrinterType.RECEIPT_PRINTER_ID); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID ReportPrinterId() { return FindPrinterIdNoLookup(PrinterType.REPORT_PRINTER_ID); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID TimeCardPrinterId() { return FindPrinterIdNoLookup(PrinterType.TIME_CARD_PRINTER_ID); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID ValidationPrinterId() { return FindPrinterIdNoLookup(PrinterType.VALIDATION_PRINTER_ID); }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID VoucherPrinterId() { return FindPrinterIdNoLookup(PrinterType.VOUCHER_PRINTER_ID); }

        /// <summary>Each printer type with the printer it goes to for the operator: the operator's chosen default, else the configured one.</summary>
        public List<PrinterTypeData> PrinterDefaultsByOperator(PrinterGroupStateInfo state, bool includeUnassigned)
        {
            List<PrinterTypeData> result = new List<PrinterTypeData>();
            foreach (DbWorkstationPrinter row in this)
            {
                if (!row.PrinterID.Valid && !includeUnassigned)
                {
                    continue;
                }
                global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID chosen = RevenueCenterPrinterId.NoPrinter;
                bool overridden = state != null && mOperatorDefaults.TryGetValue(OperatorKey(state.CurrentOperatorID, row.PrinterType), out chosen);
                result.Add(new PrinterTypeData
                {
                    PrinterType = row.PrinterType,
                    PrinterID = overridden ? chosen : row.PrinterID,
                    IsDefault = overridden,
                });
            }
            return result;
        }

        /// <summary>The printer record configured for the type.</summary>
        public DbPrinter GetDefinedPrinterForType(PrinterType type)
        {
            global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID id = FindPrinterIdNoLookup(type);
            return id.Valid && DataStoreClient.Current != null ? DataStoreClient.Current.ReadPrinterByID(id) : null;
        }

        /// <summary>The printer records the given types go to, each once.</summary>
        public List<DbPrinter> GetGroupPrintersForTypes(List<PrinterTypeData> types)
        {
            List<DbPrinter> result = new List<DbPrinter>();
            foreach (PrinterTypeData data in types ?? new List<PrinterTypeData>())
            {
                DbPrinter printer = data.PrinterID.Valid && DataStoreClient.Current != null ? DataStoreClient.Current.ReadPrinterByID(data.PrinterID) : null;
                if (printer != null && !result.Any(p => p.PrinterID == printer.PrinterID))
                {
                    result.Add(printer);
                }
            }
            return result;
        }

        /// <summary>Keeps the operator's choice of printer for the type.</summary>
        public void ChangeTypesDefaultPrinter(PrinterTypeData data, PrinterGroupStateInfo state)
        {
            if (data == null)
            {
                return;
            }
            string key = OperatorKey(state == null ? 0 : state.CurrentOperatorID, data.PrinterType);
            if (!data.IsDefault)
            {
                mOperatorDefaults.Remove(key);
            }
            else
            {
                mOperatorDefaults[key] = data.PrinterID;
            }
        }

        /// <summary>The printer the type prints to for the operator printing now (as the workstation's state providers tell): the operator's chosen default, else the configured one.</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID PrinterIdFor(PrinterType type)
        {
            PrinterGroupStateInfo state = global::Elmetor.PosCore.Common.WorkstationPrinters.GetState();
            global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID chosen;
            return state != null && mOperatorDefaults.TryGetValue(OperatorKey(state.CurrentOperatorID, type), out chosen) ? chosen : FindPrinterIdNoLookup(type);
        }
    }

    /// <summary>The printer id that stands for no printer.</summary>
    public static class RevenueCenterPrinterId
    {
        public static readonly global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID NoPrinter = new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID(0);
    }

    public partial class SortConsolidationParameters
    {
        public bool Consolidate { get; set; }
        public bool ConsolidateSameRoundOnly { get; set; }
    }

    public partial class SortMaskingParameters
    {
        public bool ExcludeComboMeals { get; set; }
        public bool ExcludeContainers { get; set; }
        public bool ExcludeCreditAuth { get; set; }
        public bool ExcludeDiscountCoupons { get; set; }
        public bool ExcludePreviousRoundCondiments { get; set; }
        public bool ExcludeVoidedItems { get; set; }
        public bool IncludeFees { get; set; }
        public bool IncludeMenuItemsOnly { get; set; }
    }

    public partial class SortSortingParameters
    {
        public bool SortPreviousRoundsOnly { get; set; }
        public bool SortRefillableItemsOnly { get; set; }
    }
}
