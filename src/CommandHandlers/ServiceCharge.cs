/*
 * Adds a service charge to the current guest check, or starts an automatic service charge, after
 * checking transaction state, privileges and cash drawer availability. ServiceCharge finds the
 * definition by object number and ServiceChargeNlu finds it by an NLU number, either typed or
 * picked from a list; both fill the shared SvcChgInfo. RunCommand validates that definition
 * against the active levels and the check, then passes this handler to ServiceChargeLogic. The
 * public helpers that logic can call either return a CommandResult or throw
 * CommandResultException, which RunCommand catches and returns. Most properties read or write CS
 * state, mostly CS.LineTotals and CS.LineFlags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elmetor.Ops.Input;
using Elmetor.Ops.CashManagement;
using static Elmetor.Ops.Hardware.CashDrawers;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility;
using Elmetor.Ops.Void;
using Elmetor.CashManagement;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Holds the steps shared by the number and NLU lookups; subclasses supply only
    /// FindServiceCharge, and everything after the lookup runs here or in ServiceChargeLogic.
    /// </summary>
    internal abstract class ServiceChargeBase : CommandHandlerBase, IServiceChargeGlobals
    {
        /// <summary>
        /// Working record for one command: the lookup fills Def, TaxClass and the tips-paid tender,
        /// RunCommand adds drawer and till session, and the void, reason and reference steps add
        /// the rest before it is turned into a detail.
        /// </summary>
        protected ServiceChargeInfo SvcChgInfo = new ServiceChargeInfo();

        /// <summary>
        /// Backing fields for OverridePrice, ForCoverCharge and FulfillmentMethodFee; this class
        /// only reads ForCoverCharge, in RunCommand, and FulfillmentMethodFee, when building the
        /// detail.
        /// </summary>
        private bool m_OverridePrice;
        private bool m_ForCoverCharge;
        private bool m_FulfillmentMethodFee = false;

        /// <summary>
        /// Must leave SvcChgInfo.Def set or throw CommandResultException; RunCommand checks Def for
        /// null right after calling it.
        /// </summary>
        protected abstract void FindServiceCharge();

        /// <summary>
        /// A service charge needs a signed-in employee, but it may be entered with no open
        /// transaction and while void mode is on.
        /// </summary>
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        /// <summary>
        /// Runs the pre-checks in a fixed order and returns the first failure: state tests, then
        /// active waste mode, then the privilege to post on another employee's check, then whether
        /// the parent detail is complete.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            CommandResult res = TestState(TestStartFastTransIfNeeded |
                                                   TestMemoTenderRequired |
                                                   TestTransFileFull |
                                                    TestCreditCardRequired |
                                                    TestNoChangeOnCheck |
                                                    TestReturnNotAllowed);

            // The waste check comes before the state-test result is looked at, so while waste is
            // active WASTE_ACTIVE is returned even if a state test also failed.
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(OpsText.EErrorIds.WASTE_ACTIVE);
            }

            if (res.IsFailed)
            {
                return res;
            }

            res = OP.CheckPrivToAddToOtherEmplCheck(TransactionPrivileges.ServiceCharge);

            if (res.IsFailed)
            {
                return res;
            }

            res = ParentDetailIsComplete();

            return res;
        }

        /// <summary>
        /// Finds the definition, rejects it if it does not fit the active levels or the check,
        /// records the drawer and till session, and lets ServiceChargeLogic do the posting. A
        /// CommandResultException thrown on this path becomes the returned result.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            CommandResult commandResult = CommandResult.Success;

            try
            {
                FindServiceCharge();

                if (SvcChgInfo.Def == null)
                {
                    return new CommandResult(OpsText.EErrorIds.SERVICE_CHARGE_NOT_FOUND);
                }
                // Def.MainLevels and Def.SubLevels are bit masks; the charge is offered only when
                // both contain the bit of the currently active level.
                if (!SvcChgInfo.Def.MainLevels.CheckBit(CS.ActiveMainLevel))
                {
                    return new CommandResult(OpsText.EErrorIds.SERVICE_CHARGE_NOT_AVAILABLE);
                }
                if (!SvcChgInfo.Def.SubLevels.CheckBit(CS.ActiveSubLevel))
                {
                    return new CommandResult(OpsText.EErrorIds.SERVICE_CHARGE_NOT_AVAILABLE);
                }
                // A check may hold only one active rental deposit, and a closed check being edited
                // accepts only definitions with ChgTip set.
                if (SvcChgInfo.Def.RentalDeposit && CS.GuestCheck.HasActiveDeposit)
                {
                    return new CommandResult(OpsText.EErrorIds.ALREADY_HAS_RENTAL_DEPOSIT);
                }
                if (!SvcChgInfo.Def.ChgTip && CS.GuestCheck.TF_CLSD_CHK_EDIT)
                {
                    return new CommandResult(OpsText.EErrorIds.TRANSACTION_IS_CLOSED);
                }

                // Starts as a default id; the check supplies a real cash item id only for
                // definitions that affect cash management, and ReceptacleHelper judges the charge
                // with whichever id results.
                Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID cash_item_id = new Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID();

                if (SvcChgInfo.Def.AffectsCashManagement)
                {
                    cash_item_id = CS.GuestCheck.GetCmItemId(DS, SvcChgInfo.Def.ObjectNumber, CMDbItemType.ServiceCharge);
                }

                commandResult = ReceptacleHelper.ServiceChargeAllowed(OP, SvcChgInfo.Def, cash_item_id);

                if (commandResult.IsFailed)
                {
                    return commandResult;
                }

                int drawerNumber = 0;

                // A failed drawer selection does not stop the command; it only leaves the drawer
                // number at 0, and commandResult is replaced by the later logic result.
                commandResult = Hardware.CashDrawers.SelectAndValidateCashDrawer(OP, out drawerNumber);
                
                if (commandResult.IsFailed)
                {
                    SvcChgInfo.DrawerNumber = 0;
                }
                else
                {
                    SvcChgInfo.DrawerNumber = drawerNumber;
                }

                // A till session is looked up only when cash management is present, keyed by
                // hierarchy, employee, workstation and the drawer chosen above, which may be 0.
                if (OP.CashManagement != null)
                {
                    SvcChgInfo.TillSessionID = CashManagementPosting.GetTillSessionID(   CS.RvcParm.HierStrucID,
                                                                                         CS.EmplSession.Employee.EmployeeID.Value,
                                                                                         OP.UwsDef.WorkstationID.Value,
                                                                                         SvcChgInfo.DrawerNumber);
                }

                // As a cover charge the definition must post to covers and be an amount-type
                // charge; a percentage charge is refused.
                if (ForCoverCharge)
                {
                    if (!SvcChgInfo.Def.PostToCovers)
                    {
                        return new CommandResult(OpsText.EErrorIds.SVC_CHARGE_NOT_COVERS_POSTING);
                    }
                    if (!SvcChgInfo.Def.Amt)
                    {
                        return new CommandResult(OpsText.EErrorIds.SVC_CHARGE_MUST_BE_DIRECT_COVER_CHARGE);
                    }
                }

                ServiceChargeLogic logic = new ServiceChargeLogic(this, SvcChgInfo.Def);
                commandResult = logic.RunServiceCharge();
            }
            catch (CommandResultException ex)
            {
                commandResult = ex.CmdResult;
            }

            return commandResult;
        }

        /// <summary>
        /// Loads the definition by object number, plus the tips-paid tender media and the tax class
        /// when the definition names them. Any missing record throws, carrying
        /// DS.LastDataStoreResult so the caller can see why the read failed.
        /// </summary>
        protected void FindServiceChargeByNumber(int number)
        {
            SvcChgInfo.Def = DS.ReadServiceChargeByNum(number);
            if (SvcChgInfo.Def == null)
            {
                throw new CommandResultException(new CommandResult(OpsText.EErrorIds.SERVICE_CHARGE_NOT_FOUND, DS.LastDataStoreResult));
            }

            if (SvcChgInfo.Def.TipsPaidTendMedNumber != 0)
            {
                SvcChgInfo.TipsPaidTendMediaDef = DS.ReadTenderMediaByNum(SvcChgInfo.Def.TipsPaidTendMedNumber);
                if (SvcChgInfo.TipsPaidTendMediaDef == null)
                {
                    throw new CommandResultException(new CommandResult(OpsText.EErrorIds.TENDER_MEDIA_NOT_FOUND, DS.LastDataStoreResult));
                }
            }

            // A definition with TaxClassObjNum 0 keeps this empty tax class rather than null, so
            // later code always has a tax class object.
            SvcChgInfo.TaxClass = new DbTaxClass();

            if (SvcChgInfo.Def.TaxClassObjNum != 0)
            {
                SvcChgInfo.TaxClass = DS.ReadTaxClassByNum(SvcChgInfo.Def.TaxClassObjNum);
                if (SvcChgInfo.TaxClass == null)
                {
                    throw new CommandResultException(new CommandResult(OpsText.EErrorIds.TAX_CLASS_NOT_FOUND, DS.LastDataStoreResult));
                }
            }
        }

        /// <summary>
        /// Raises the event and then, when a detail is given, attaches whatever the event handlers
        /// put in ReturnContext to that detail.
        /// </summary>
        private void Event(EventMonitorArgs args, DbServiceChargeDetail svcDetail)
        {
            OP.RaiseEvents(args);

            if (svcDetail != null)
            {
                CS.AddExtensibilityOrReferenceDetail(args.ReturnContext, OP, svcDetail, true);
            }
        }

        /// <summary>
        /// Builds extensibility arguments for the given info, switched to a void event when the
        /// info is marked void.
        /// </summary>
        private EventMonitorArgs GetExtensibilityArgs(ServiceChargeInfo svccInfo)
        {
            OpsSvcEventArgs eventArgs = new OpsSvcEventArgs(svccInfo, false, OP.ExtensibilityDataStore);

            if (svccInfo.Void)
            {
                eventArgs.SetVoidEvent();
            }

            return eventArgs;
        }

        /// <summary>
        /// Prompts for a reference into SvcChgInfo.Reference, which AssignDetailCalculateTotals
        /// later attaches to the new detail; a failed or cancelled prompt throws.
        /// </summary>
        public void GetReferenceEntry()
        {
            CommandResult res = GetReferenceEntry(OpsText.ETitlesIds.SERVICE_CHARGE, OpsText.EPromptsIds.ENTER_REFERENCE, out SvcChgInfo.Reference);

            if (res.IsFailed)
            {
                throw new CommandResultException(res);
            }
        }

        /// <summary>
        /// Throws only when every condition holds: the operator must enter covers, a check is
        /// active, no fast transaction, covers not yet entered, no non-revenue posting, and the
        /// charge does not post to covers.
        /// </summary>
        public void TestCoverEntry()
        {
            if (CS.EmplSession.Operator.CoversEntryReqd &&
                  CS.GuestCheck.CheckTransactionIsActive &&
                  !CS.GuestCheck.FastTransactionIfPayInFull &&
                  ! CS.GuestCheck.TF_COVERS_ENTERED &&
                  ! CS.GuestCheck.TF_NON_REVENUE_SVC_POSTING &&
                  ! SvcChgInfo.Def.PostToCovers)
            {
                throw new CommandResultException(new CommandResult(OpsText.EErrorIds.SVC_CHARGE_NOT_COVERS_POSTING));
            }
        }

        /// <summary>
        /// Each of these test helpers runs TestState with its own flags and turns a failure into a
        /// CommandResultException.
        /// </summary>
        public void TenderMediaRequired()
        {
            CommandResult res = TestState(TestTenderRequired);
            if (res.IsFailed)
            {
                throw new CommandResultException(res);
            }
        }

        public void CashierActive()
        {
            CommandResult res = TestState(TestMediaCashierActive);
            if (res.IsFailed)
            {
                throw new CommandResultException(res);
            }
        }

        public void TestForCheckPickedUpAndNormalPosting()
        {
            CommandResult res = TestState(TestCheckPickedUp | TestNotCreditCardPosting);
            if (res.IsFailed)
            {
                throw new CommandResultException(res);
            }
        }

        /// <summary>
        /// Turns the collected line data into a service charge detail, checks void privileges and
        /// reason, lets extensibility handlers veto it, then adds it to the check and sets totals,
        /// menu levels and the last action.
        /// </summary>
        public CommandResult AssignDetailCalculateTotals()
        {
            SvcChgInfo.Percent = SvcChgInfo.Def.Percentage;

            // An open percentage charge uses the percentage entered for this line instead of the
            // configured one; an open amount charge keeps the configured percentage.
            if (SvcChgInfo.Def.Open && !SvcChgInfo.Def.Amt)
            {
                SvcChgInfo.Percent = CS.LineTotals.Percent;
            }

            SvcChgInfo.Total = CS.LineTotals.Total;
            SvcChgInfo.Count = CS.LineTotals.Count;
            // The detail counts as void when either the line or the whole transaction is in void
            // mode.
            SvcChgInfo.Void = CS.LineFlags.TF_VOID || CS.TF_TRANS_VOID;

            // Privileges must be checked before the reason because, for a transaction void,
            // CheckPrivilegesIfVoid copies the transaction's reason and GetReasonIfVoid then asks
            // for nothing.
            CommandResult res = CheckPrivilegesIfVoid();
            if (res.IsFailed)
            {
                return res;
            }

            res = GetReasonIfVoid();
            if (res.IsFailed)
            {
                return res;
            }

            // assign a DbServiceChargeDetail object 
            DbServiceChargeDetail svcChargeDetail = new DbServiceChargeDetail(SvcChgInfo);
            // The tax mask of the current serving period is applied before the preview event, so
            // handlers see the taxable state the detail will be posted with.
            CS.CurrentServingPeriod.ApplyTaxMask(svcChargeDetail);
            svcChargeDetail.FulfillmentMethodFee = FulfillmentMethodFee;

            #region Raise preview event
            OpsSvcEventArgs svcEvent = new OpsSvcEventArgs(SvcChgInfo, false, OP.ExtensibilityDataStore);
            OpsServiceChargeDetail extSvcChgDetail = new OpsServiceChargeDetail(svcChargeDetail, CS.GuestCheck);
            svcEvent.SetSvcChgDetail(extSvcChgDetail);

            // Returning Cancelled here leaves the check untouched, since nothing has been added
            // yet.
            if (!OP.RaisePreviewEvents(svcEvent))
            {
                return CommandResult.Cancelled;
            }
            #endregion

            // Prorate-capable charges remember the line total they were built from and whether
            // filtering was on at the time.
            if (SvcChgInfo.Def.AllowProrate)
            {
                svcChargeDetail.OriginalTotal = Total;
                svcChargeDetail.FilteringActive = CS.GuestCheck.FilteringActive;
            }

            CS.GuestCheck.AddServiceCharge(svcChargeDetail);

            CS.GuestCheck.CreateAndAddNewReference(svcChargeDetail, SvcChgInfo.Reference);

            // A percentage is stored as a fraction, so 0.15 adds the reference "15.00 %"; values
            // of 0.001 or below add no percentage reference.
            if (svcChargeDetail.Percentage > 0.001m)
            {
                CS.GuestCheck.CreateAndAddNewReference(svcChargeDetail, (svcChargeDetail.Percentage * 100).ToString("0.00") + " %");
            }

            // The detail goes into both the check's detail list and the sorted detail view, which
            // uses the base currency decimal places.
            CS.SortedDetail.AddServiceCharge(svcChargeDetail, CS.BaseCurrencyDp);

            if (svcChargeDetail == null)
            {
                svcEvent.SetCancelledEvent();
                OP.RaiseEvents(svcEvent);
                return new CommandResult(OpsText.EErrorIds.SERVICE_CHARGE_NOT_FOUND);
            }

            CS.OptionallyHideSummaryTotalsWhenCheckChanged();

            // Set to event to display type and attribute.
            svcEvent.SetSvcEvent();
            Event(svcEvent, svcChargeDetail);
            // These flags make the totals be recalculated and the detail re-sorted later rather
            // than here.
            CS.KdsState.SetDomOnNextNeeded();
            CS.DoCalculateTotals = true;
            CS.DoSortCheckDetail = true;

            // Charges with ChgTip set mark a credit card as required on this transaction; any
            // other charge clears that flag.
            CS.TF_CC_REQUIRED = SvcChgInfo.Def.ChgTip;

            OP.LastAction = new ActionServiceCharge( OP.Text,
                                                     svcChargeDetail,
                                                     SvcChgInfo.Def.Name,
                                                     CS.BaseCurrencyDp, OP.OpsNumberFormatInfo );
            // The definition may switch the active main and sub menu levels once the charge is
            // posted.
            CS.SetMenuLevels(SvcChgInfo.Def.MainMenuLvlIndex, SvcChgInfo.Def.SubMenuLvlIndex);

            return CommandResult.Success;
        }

        /// <summary>
        /// Turns the definition into the check's automatic service charge, unless that same charge,
        /// by SvcChgID, is already active.
        /// </summary>
        public CommandResult ProcessAutoSvcChg()
        {
            if (CS.GuestCheck.AutoServiceChargeActive && CS.GuestCheck.TransState.AutoSvcDef.SvcChgID == SvcChgInfo.Def.SvcChgID)
            {
                return new CommandResult( OpsText.EErrorIds.AUTO_SVCCHARGE_ALREADY_ACTIVE );
            }

            // Clearing AutoSvcTurnedOff and requesting a recalculation puts the automatic charge
            // into the next totals.
            CS.GuestCheck.SetAutogratuity(SvcChgInfo.Def, SvcChgInfo.TaxClass);
            CS.GuestCheck.AutoSvcTurnedOff = false;
            CS.DoCalculateTotals = true;
      
            return CommandResult.Success;
        }

        /// <summary>
        /// Runs the fast-transaction check and throws if it fails.
        /// </summary>
        public void StartFastTransaction()
        {
            CommandResult res = CheckFastTransaction();
            if (res.IsFailed)
            {
                throw new CommandResultException(res);
            }
        }

        /// <summary>
        /// Returns whatever CS.LineTotals.Price holds once the entry succeeds; a failed or
        /// cancelled entry throws instead.
        /// </summary>
        public decimal GetPriceFromKeyboard(OpsText.ETitlesIds titleId, DbStringEntry name1)
        {
            CommandResult res = OP.GetPriceFromKeyboardAreaOrUser(KeyboardData, titleId, name1);
            if (res.IsFailed)
            {
                throw new CommandResultException(res);
            }
            return CS.LineTotals.Price;
        }

        /// <summary>
        /// Like GetPriceFromKeyboard, but the value comes back through CS.LineTotals.Percent.
        /// </summary>
        public decimal GetPercentageFromKeyboard(OpsText.ETitlesIds titleId, DbStringEntry name1)
        {
            CommandResult res = GetPercentageFromKeyboardAreaOrUser(titleId, name1);
            if (res.IsFailed)
            {
                throw new CommandResultException(res);
            }
            return CS.LineTotals.Percent;
        }

        public bool CheckEmployeeTransAuth(TransactionPrivileges privilege, OpsText.EAuthorizationIds authId)
        {
            return OP.CheckEmployeeTransAuth(privilege, authId);
        }

        /// <summary>
        /// Decides who authorizes a void and records that employee in SvcChgInfo. Each later
        /// successful authorization overwrites the earlier one, so the last approver is kept; any
        /// refused authorization returns Cancelled.
        /// </summary>
        public CommandResult CheckPrivilegesIfVoid()
        {
            // A transaction void was already authorized as a whole, so its employee and reason are
            // copied with no further prompt.
            if (CS.TF_TRANS_VOID)
            {
                SvcChgInfo.VoidAuthEmplId = CS.TransactionVoidAuthEmplId;
                SvcChgInfo.VoidReason = CS.TransactionVoidReason.VoidReasonID;
                return CommandResult.Success;
            }
            if (!CS.LineFlags.TF_VOID)
            {
                return CommandResult.Success;
            }

            EmployeeID voidAuthEmplId;

            // Every line void first needs the service-charge void privilege, whatever the parent
            // status.
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.VoidSvcCharge, OpsText.EAuthorizationIds.SVC_CHARGE_VOID_AUTH, out voidAuthEmplId))
            {
                return CommandResult.Cancelled;
            }

            SvcChgInfo.SetVoidAuthEmplId(voidAuthEmplId);

            TransactionPrivileges tranVoidPriv;
            OpsText.EAuthorizationIds trnAuthId;

            // init status
            Void.VoidParentStatus res = Void.VoidParentStatus.NoVoidableParent;

            // find the parent
            res = Void.VerifyParentExistsForDirectVoid(new ServiceChargeVoidChecker(SvcChgInfo), CS.GuestCheck.Detail);

            // A matching parent detail on the check, in this round or an earlier one, needs a
            // second authorization for voiding ready check detail.
            switch (res)
            {
                case Void.VoidParentStatus.VoidableParentExistsInCurrentRound:
                case Void.VoidParentStatus.VoidableParentExistsInPreviousRound:
                    tranVoidPriv = TransactionPrivileges.VoidReadyCheckDetail;
                    trnAuthId = OpsText.EAuthorizationIds.CHECK_DETAIL_VOID_AUTH;
                    if (!OP.CheckEmployeeTransAuth(tranVoidPriv, trnAuthId, out voidAuthEmplId))
                    {
                        return CommandResult.Cancelled;
                    }
                    SvcChgInfo.SetVoidAuthEmplId(voidAuthEmplId);
                    break;

                // if the parent was not found flow though to void	    
                case Void.VoidParentStatus.NoVoidableParent:
                default:

                    // With no voidable parent the flags of three privileges are combined into one
                    // check, under the discount-item void prompt.
                    tranVoidPriv = TransactionPrivileges.SeatVoid | TransactionPrivileges.ImmediateFire | TransactionPrivileges.VoidItemMenuItem;
                    trnAuthId = OpsText.EAuthorizationIds.DISCOUNT_ITEM_VOID_AUTH;

                    if (!OP.CheckEmployeeTransAuth(tranVoidPriv, trnAuthId, out voidAuthEmplId))
                    {
                        return CommandResult.Cancelled;
                    }
                    SvcChgInfo.SetVoidAuthEmplId(voidAuthEmplId);

                    // Once seats are tendered or printed, a void is either refused outright by the
                    // SvcVoid confirm option or needs yet another authorization.
                    if (CS.TF_SEATS_TENDERED || CS.TF_SEATS_PRINTED)
                    {
                        if (CS.RvcParm.Confirm.SvcVoid)
                        {
                            // Can not void service charge which is \nunder guest seat number control.\nUndo preparation and try again.
                            return new CommandResult(OpsText.EErrorIds.CANNOT_VOID_GDSEAT_SVC_CHARGE);
                        }

                        tranVoidPriv = TransactionPrivileges.VoidReadyCheckDetail;

                        // Printed seats use the check-void prompt; tendered but unprinted seats
                        // use the guest-seat prompt.
                        trnAuthId = CS.TF_SEATS_PRINTED ? OpsText.EAuthorizationIds.VD_CHK_VOID_ITEM_AUTH : OpsText.EAuthorizationIds.VD_GD_VOID_ITEM_AUTH;

                        if (!OP.CheckEmployeeTransAuth(tranVoidPriv, trnAuthId, out voidAuthEmplId))
                        {
                            return CommandResult.Cancelled;
                        }

                        SvcChgInfo.SetVoidAuthEmplId(voidAuthEmplId);
                    }
                    break;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Asks for a void reason only for a line void; a transaction void already took its reason
        /// in CheckPrivilegesIfVoid. If no reason comes back, the fields stay as they were.
        /// </summary>
        private CommandResult GetReasonIfVoid()
        {
            if (CS.LineFlags.TF_VOID && !CS.TF_TRANS_VOID)
            {
                DbVoidReason voidReason;
                OpsVoidReasonEventArgs.ReasonType reasonType = OpsVoidReasonEventArgs.ReasonType.ServiceCharge;

                if (OP.GetVoidReasonCode(reasonType, true, out voidReason).IsFailed)
                {
                    return CommandResult.Cancelled;
                }

                if( voidReason != null )
                {
                    SvcChgInfo.VoidReason = voidReason.VoidReasonID;
                    SvcChgInfo.VoidReasonIndex = voidReason.VoidReasonIndex; 
                } 
            }
            return CommandResult.Success;
        }

        #region member access
        /// <summary>
        /// Same value as TF_TRANS_VOID below; both read the transaction void flag.
        /// </summary>
        public bool TRANS_VOID
        {
            get
            {
                return CS.TF_TRANS_VOID;
            }
        }

        public bool AT_QTY
        {
            get
            {
                return CS.LineFlags.TF_AT_QTY;
            }
        }

        public bool FastTransactionActive
        {
            get
            {
                return CS.GuestCheck.FastTransactionIfPayInFull;
            }
        }

        public bool JapaneseTruncation
        {
            get
            {
                return CS.TaxParm.JapanTruncateFlag;
            }
        }

        public int DecimalPlaces
        {
            get
            {
                return CS.BaseCurrencyDp;
            }
        }

        public bool TransactionActive
        {
            get
            {
                return CS.GuestCheck.CheckTransactionIsActive;
            }
        }

        /// <summary>
        /// Sums the check's service charge itemizer totals for the itemizers this definition has
        /// active. With itemizers 0 and 2 active holding 10.00 and 5.50, the result is 15.50.
        /// </summary>
        public decimal ItemizerTotal
        {
            get
            {
                decimal ItmztrTtl = 0.0m;
                for (int i = 0; i < ServiceChargeItemizers.NumSvcItemizers; ++i)
                {
                    if (SvcChgInfo.Def.SvcItemizers.ItemizerIndexActive(i))
                    {
                        ItmztrTtl = ItmztrTtl + CS.GuestCheck.CurrentBaseTotals.ServiceChgItmzrTtls[i];
                    }
                }
                return ItmztrTtl;
            }
        }

        /// <summary>
        /// Reads and writes the line total shared with AssignDetailCalculateTotals, which copies it
        /// into SvcChgInfo.Total and, for prorate charges, OriginalTotal.
        /// </summary>
        public decimal Total
        {
            get
            {
                return CS.LineTotals.Total;
            }
            set
            {
                CS.LineTotals.Total = value;
            }
        }

        /// <summary>
        /// Rounds only when the revenue center rounds service charges, using the base currency
        /// decimals, the two rounding options and half-up rounding. The result, rounded or not, is
        /// also stored as the line price.
        /// </summary>
        public decimal RoundCurrency(decimal amount)
        {
            if (CS.RvcParm.Posting.RoundSvcCharges)
            {
                amount = CurrencyUtil.RoundCurrencyFiveOrTen( amount,
                                                              CS.BaseCurrencyDp,
                                                              CS.RvcParm.Posting.RoundSvcChargesTens,
                                                              CS.RvcParm.Posting.RoundSvcCharges010,
                                                              MathUtils.RoundingType.RoundingHalfUp );
            }
            CS.LineTotals.Price = amount;

            return amount;
        }

        public bool TF_TRANS_VOID
        {
            get
            {
                return CS.TF_TRANS_VOID;
            }
        }

        /// <summary>
        /// gets the detail count and strips out the zeroed out Cash CC Rental Deposit 
        /// </summary>
        public int DetailCount
        {
            // Returns the full detail count as soon as one item is not a credit-card rental
            // deposit, and 0 only when every item is one. For example, a check holding only such a
            // deposit gives 0, while adding any other item gives 2.
            get
            {
                if (CS.GuestCheck.Detail.Count == 0)
                {
                    return 0;
                }

                foreach (CheckDetailItem item in CS.GuestCheck.Detail.GetDetailList())
                {
                    if (item is DbServiceChargeDetail)
                    {
                        DbServiceChargeDetail svcChrg = item as DbServiceChargeDetail;
                        if (svcChrg.CrdtCardPosting && svcChrg.RentalDeposit)
                        {
                            continue;
                        }
                    }

                    return CS.GuestCheck.Detail.Count;
                }

                // if loop ends. No default logic.
                return 0;
            }
        }

        /// <summary>
        /// Line count shared with AssignDetailCalculateTotals, which copies it into
        /// SvcChgInfo.Count.
        /// </summary>
        public int Count
        {
            get
            {
                return CS.LineTotals.Count;
            }
            set
            {
                CS.LineTotals.Count = value;
            }
        }

        public int AutoSvcObjNum
        {
            get
            {
                return CS.RvcParm.ChargeTender.AutoSvcObjNum;
            }
        }

        /// <summary>
        /// Writing this sets the line void flag that AssignDetailCalculateTotals and the void
        /// checks read.
        /// </summary>
        public bool TF_VOID
        {
            get
            {
                return CS.LineFlags.TF_VOID;
            }
            set
            {
                CS.LineFlags.TF_VOID = value;
            }
        }

        public bool TF_GIFT_CARD_TRANSACTION
        {
            get { return CS.TF_GIFT_CARD_TRANSACTION; }
            set { CS.TF_GIFT_CARD_TRANSACTION = value; }
        }

        public bool TF_GIFT_CERT_TRANSACTION
        {
            get { return CS.TF_GIFT_CERT_TRANSACTION; }
            set { CS.TF_GIFT_CERT_TRANSACTION = value; }
        }

        public bool TF_NON_REVENUE_SVC_POSTING
        {
            get
            {
                return CS.GuestCheck.TF_NON_REVENUE_SVC_POSTING;
            }
            set
            {
                CS.GuestCheck.TF_NON_REVENUE_SVC_POSTING = value;
            }
        }

        public bool OverridePrice
        {
            get
            {
                return m_OverridePrice;
            }
            set
            {
                m_OverridePrice = value;
            }
        }

        /// <summary>
        /// When set, RunCommand requires a covers-posting amount charge before handing over to
        /// ServiceChargeLogic.
        /// </summary>
        internal bool ForCoverCharge
        {
            get
            {
                return m_ForCoverCharge;
            }
            set
            {
                m_ForCoverCharge = value;
            }
        }

        /// <summary>
        /// Copied onto each detail built in AssignDetailCalculateTotals.
        /// </summary>
        public bool FulfillmentMethodFee
        {
            get
            {
                return m_FulfillmentMethodFee;
            }

            set
            {
                m_FulfillmentMethodFee = value;
            }
        }
        #endregion  // ---- member access ----
    }

    /// <summary>
    /// Looks up the service charge by the object number carried in the initiating command.
    /// </summary>
    internal class ServiceCharge : ServiceChargeBase
    {
        /// <summary>
        /// The number must lie between 1 and 999999999, which fits an int, so the cast in
        /// FindServiceCharge cannot overflow.
        /// </summary>
        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateNumberRange(1, 999999999, OpsText.EErrorIds.INVALID_SERVICE_CHARGE_NUMBER);
        }

        protected override void FindServiceCharge()
        {
            FindServiceChargeByNumber((int)InitiatingCommand.Number);
        }
    }

    /// <summary>
    /// Looks up the service charge by NLU number, taken from the keyboard or picked from a list of
    /// charges that fit the active menu levels.
    /// </summary>
    internal class ServiceChargeNlu : ServiceChargeBase
    {
        protected override void FindServiceCharge()
        {
            ReadServiceChargeByNLU(GetNluNum());
        }

        /// <summary>
        /// Typed input wins: it is read as a number in 1 to 999999999 and cleared whether or not
        /// the read succeeds. With nothing typed, the user picks from a list, and cancelling throws
        /// Cancelled.
        /// </summary>
        private int GetNluNum()
        {
            int nluNumber;
            if (!KeyboardData.IsEmpty)
            {
                if (!KeyboardData.Read(out nluNumber, 1, 999999999, OP.OpsNumberFormatInfo))
                {
                    KeyboardData.Clear();
                    throw new CommandResultException(KeyboardData.LastReadResult);
                }
                KeyboardData.Clear();
                return nluNumber;
            }

            // otherwise
            var serviceChargeNluList = GetServiceChargeNluList().Values;

            // No charge with an NLU on the active levels means there is nothing to offer.
            if (serviceChargeNluList == null || serviceChargeNluList.Count() == 0)
            {
                // key not found
                throw new CommandResultException(new CommandResult(OpsText.EErrorIds.KEY_NOT_FOUND));
            }

            SelectionRequestEntryList Entries = new SelectionRequestEntryList();
            SelectionRequest Request = new SelectionRequest(Entries);

            Request.Init(OP.Text, OpsText.ETitlesIds.SERVICE_CHARGE, OpsText.EPromptsIds.SERVICECHARGE_NLUNUMBER);

            DbRvcFormatParameter Format = CS.RvcParm.Format;

            // HelpSort 1 orders entries by name in the current language and 2 by NLU; any other
            // value keeps the sorted list's key order, which is also ascending NLU.
            if (Format.HelpSort == 1)
            {
                serviceChargeNluList = serviceChargeNluList.OrderBy(sc => abb(sc)).ToList();
            }
            else if (Format.HelpSort == 2)
            {
                serviceChargeNluList = serviceChargeNluList.OrderBy(sc => sc.Nlu).ToList();
            }

            foreach (var sc in serviceChargeNluList)
            {
                Request.Add(sc.Nlu, sc.Name);
            }

            if (Request.Entries.Count == 0)
            {
                // Key not found.		    
                throw new CommandResultException(new CommandResult(OpsText.EErrorIds.KEY_NOT_FOUND));
            }

            // The selected entry number is the NLU given to Request.Add, so it is returned as the
            // NLU to look up.
            OP.RunRequest(Request);
            if (Request.SelectedEntry == null)
            {
                throw new CommandResultException(CommandResult.Cancelled);
            }

            return (int)Request.SelectedEntry.Number;
        }

        /// <summary>
        /// Builds one entry per nonzero NLU from charges valid on the active levels. When two share
        /// an NLU, the lower ObjectNum wins: NLU 5 on objects 12 and 7 keeps object 7.
        /// </summary>
        private SortedList<int, DbServiceCharge> GetServiceChargeNluList()
        {
            SortedList<int, DbServiceCharge> nluList = new SortedList<int, DbServiceCharge>();

            foreach (var ser in DS.ReadAllServiceCharges())
            {
                if (ser.Nlu != 0 && CheckServiceChargeMenuLevels(ser))
                {
                    if (!nluList.ContainsKey(ser.Nlu))
                    {
                        nluList.Add(ser.Nlu, ser);
                    }
                    else
                    {
                        DbServiceCharge dbSer = nluList[ser.Nlu];

                        if (ser.ObjectNum < dbSer.ObjectNum)
                        {
                            nluList[ser.Nlu] = ser;
                        }
                    }
                }
            }
            return nluList;
        }

        /// <summary>
        /// Loads every charge with this NLU and picks the first, by ascending object number, that
        /// fits the active menu levels. With objects 30 and 10 on NLU 4 and object 10 off the
        /// current sub level, object 30 is chosen.
        /// </summary>
        private void ReadServiceChargeByNLU(int nluNumber)
        {
            List<DbServiceCharge> serviceChargeList = DS.ReadServiceChargeByNlu(nluNumber);

            if (serviceChargeList == null)
            {
                throw new CommandResultException(new CommandResult(OpsText.EErrorIds.SERVICE_CHARGE_NOT_FOUND, DS.LastDataStoreResult));
            }

            // Keyed by object number so they are visited in ascending order; a repeated object
            // number keeps the last one read.
            SortedDictionary<int, DbServiceCharge> serviceCharges = new SortedDictionary<int, DbServiceCharge>();

            foreach (var serviceCharge in serviceChargeList)
            {
                serviceCharges[serviceCharge.ObjectNumber] = serviceCharge;
            }

            foreach (var serviceCharge in serviceCharges.Values)
            {
                if (CheckServiceChargeMenuLevels(serviceCharge))
                {
                    SvcChgInfo.Initialize(serviceCharge, DS);
                    return;
                }
            }

            throw new CommandResultException(new CommandResult(OpsText.EErrorIds.SERVICE_CHARGE_NOT_FOUND));
        }

        /// <summary>
        /// True only when the charge's main and sub level masks both contain the currently active
        /// levels, the same test RunCommand applies to the found definition.
        /// </summary>
        protected bool CheckServiceChargeMenuLevels( DbServiceCharge svcDef )
        {
            if (!svcDef.MainLevels.CheckBit(CS.ActiveMainLevel))
            {
                return false;
            }
            if (!svcDef.SubLevels.CheckBit(CS.ActiveSubLevel))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives the charge name in the current language; used as the sort key when HelpSort is 1.
        /// </summary>
        private string abb(DbServiceCharge sc)
        {
            return sc.Name.GetString(CS.CurrentLangId);
        }
    }

    /// <summary>
    /// Carries a CommandResult out of nested helpers so RunCommand can return it as the command's
    /// result.
    /// </summary>
    class CommandResultException : Exception
    {
        public CommandResult CmdResult;

        public CommandResultException(CommandResult Cr)
        {
            CmdResult = Cr;
        }

        public CommandResultException(OpsText.EErrorIds id)
        {
            CmdResult = new CommandResult(id);
        }
    }
}
