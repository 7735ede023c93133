/*
 * Applies a manual or coupon-style discount to the current guest check, serving as the base for
 * discount command handlers. RunCommand wraps DoCommand in a performance logger. DoCommand calls
 * the derived FindDiscount to fill DiscInfo, validates the definition, then hands after-tender
 * discounts to RunCouponCommand and all others to RunManualCommand. The manual path collects
 * eligible menu items and condiments into DiscountableList and DiscountableAmount, derives the
 * total from a fixed or keyed amount or a percentage, lets preview-event handlers override it, and
 * writes a discount detail whose total is split into per-item and per-condiment allocations. Steps
 * pass results through DiscInfo fields and CS.LineTotals, so they must run in the order the two
 * flows call them.
 */
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using System.Collections.Generic;
using System.Linq;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Derived handlers supply FindDiscount, which must leave DiscInfo.Def set before DoCommand
    /// reads it. The protected fields are working state for one run: ItemDiscountAllowed sets the
    /// item detail link and seat, GetDiscountableAmount appends to DiscountableList and adds to
    /// DiscountableAmount, and AddDiscountToCheck reads both. Nothing in this class clears
    /// DiscountableList or DiscountableAmount, so a second run on the same instance would add to
    /// the first run's values.
    /// </summary>
    internal abstract class DiscountBase : CommandHandlerBase
    {
        /// <summary>
        /// Metadata about discount from definition and budget (if discount has one).
        /// </summary>
        protected DiscountInfo DiscInfo = new DiscountInfo();

        /// <summary>
        /// lists of discountable fields (usually selected items or condiments within a check).
        /// </summary>
        protected List<DiscountMenuItem> DiscountableList = new List<DiscountMenuItem>();

        /// <summary>
        /// Actual total discountable amount in check.
        /// </summary>
        protected decimal DiscountableAmount;

        /// <summary>
        /// item count discounted.
        /// </summary>
        protected int ItemCount;

        /// <summary>
        /// detail link of item discounted (optional).
        /// </summary>
        protected int ItemDiscountMenuItemDetailLink;

        /// <summary>
        /// seat of item subject to discount (optional).
        /// </summary>
        protected int ItemDiscountSeat;

        // data store instrumentation (performance measurement) logger.
        protected CLogger mPerformanceLogger = new CLogger("UNDEFINED");

        /// <summary>
        /// if this discount is selected on an item, this value is true; otherwise it is false.
        /// </summary>
        protected bool mAssociatedDiscount = false;

        /// <summary>
        /// Set to true if the check was approved to minimum amount. It will be stored
        /// on the Detail record.
        /// </summary>
        protected bool mApprovedAtMinAmountCheck = false;

        /// <summary>
        /// Flag determines, is Discount in Test Mode or not.
        /// </summary>
        protected bool IsInTestMode;

        /// <summary>
        /// Find discount in the database to get property values.
        /// </summary>
        /// <returns>
        /// CommandResult indicating success or failure.
        /// </returns>
        protected abstract CommandResult FindDiscount();

        /// <summary>
        /// Returns true if the command requires a valid employee.
        /// </summary>
        /// <returns>Are usual command handling checks reversed?</returns>
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        /// <returns> true if the command can be executed without a guest check. </returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// Do initial state checks and whether to include or exclude other command types.
        /// </summary>
        /// <returns>CommandResult indicating success or failure.</returns>
        protected override CommandResult AllowCommand()
        {
            // The checks stop at the first failure, so the returned error names the earliest
            // failing condition: waste mode, then the generic discount state test, then the
            // partial-tender finalize restriction, and last the completeness of the parent detail
            // entry.
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.CommandNotAllowedInAccountMode);
            }

            CommandResult result = TestState(TestDiscountOk);

            if (result.IsFailed)
            {
                return result;
            }

            result = PartialTenderRequireFinalizeRestriction(CS);

            if (result.IsFailed)
            {
                return result;
            }

            result = ParentDetailIsComplete();

            return result;
        }

        /// <summary>
        /// Get ready to prepare and house the discount information.
        /// </summary>
        /// <returns>
        /// CommandResult indicating success or failure.
        /// </returns>
        protected override CommandResult RunCommand()
        {
            // A fresh logger named for discounts replaces the UNDEFINED placeholder on each run.
            // Every early return inside DoCommand still reaches End with its result; only an
            // exception would skip it.
            mPerformanceLogger = new CLogger("Discount");

            CommandResult result = DoCommand();

            mPerformanceLogger.End(result);

            return result;
        }

        protected CommandResult DoCommand()
        {
            // FindDiscount must populate DiscInfo, including DiscInfo.Def, before anything below
            // dereferences the definition; its failure ends the command with its own result.
            CommandResult result = FindDiscount();

            if (result.IsFailed)
            {
                return result;
            }

            result = DiscountAllowed();

            if (result.IsFailed)
            {
                return result;
            }

            // When the whole transaction is being voided, the current line is flagged void too, so
            // RunManualCommand later marks DiscInfo.Void through its CS.LineFlags.TF_VOID test.
            if (CS.TF_TRANS_VOID)
            {
                CS.LineFlags.TF_VOID = true;
            }

            // Do command tests that are activity specific.
            if (DiscInfo.Def.ActivationType != DiscountAutoActivitation.ApplyAfterTender)
            {
                // Only activation types other than ApplyAfterTender must pass the fully-started
                // transaction test; coupons applied after tender go on without it.
                result = TestState(TestTransFullyStarted);

                if (result.IsFailed)
                {
                    return result;
                }
            }

            // This privilege test runs before the drawer and till lookups, so a refusal leaves
            // DiscInfo.DrawerNumber and DiscInfo.TillSessionID untouched.
            result = OP.CheckPrivToAddToOtherEmplCheck(TransactionPrivileges.DiscountOtherEmployeeCheck);

            if (result.IsFailed)
            {
                return result;
            }

            int drawerNumber = 0;
            // A failed drawer selection is not returned as a failure: drawer 0 is recorded and the
            // command continues. A successful selection stores the chosen drawer so the till
            // session lookup below uses it.
            result = Hardware.CashDrawers.SelectAndValidateCashDrawer(OP, out drawerNumber);

            if (result.IsFailed)
            {
                DiscInfo.DrawerNumber = 0;
            }
            else
            {
                DiscInfo.DrawerNumber = drawerNumber;
            }

            if (OP.CashManagement != null)
            {
                // The till session is resolved only when OP.CashManagement is present, keyed by
                // CS.RvcParm.HierStrucID, the session employee, the workstation ID and the drawer
                // chosen above, which is 0 if selection failed.
                DiscInfo.TillSessionID = CashManagementPosting.GetTillSessionID(
                    (long)CS.RvcParm.HierStrucID,
                    CS.EmplSession.Employee.EmployeeID.Value,
                    OP.UwsDef.WorkstationID.Value,
                    DiscInfo.DrawerNumber
                );
            }

            // ActivationType selects the flow: ApplyAfterTender records a coupon entry with no
            // per-item allocations, and every other type takes the manual flow. AutomaticCheck
            // never reaches this point because DiscountAllowed refuses it.
            if (DiscInfo.Def.ActivationType == DiscountAutoActivitation.ApplyAfterTender)
            {
                return RunCouponCommand();
            }
            else
            {
                return RunManualCommand();
            }
        }

        /// <summary>
        /// Raise an event to simphony. 
        /// </summary>
        /// <param name="args">event args</param>
        private void Event(EventMonitorArgs args, DbDiscountDetail dscDetail)
        {
            // Preview events are raised first. Only when a discount detail exists is the handler's
            // ReturnContext attached to it as extensibility or reference detail.
            OP.RaiseEvents(args);

            if (dscDetail != null)
            {
                CS.AddExtensibilityOrReferenceDetail(args.ReturnContext, OP, dscDetail, true);
            }
        }

        private CommandResult RunManualCommand()
        {
            // Eligibility comes first because, for item discounts, it sets
            // ItemDiscountMenuItemDetailLink and ItemDiscountSeat. GetDiscountableAmount and
            // AddDiscountToCheck read those values later.
            CommandResult result = ThisDiscountAllowed();

            if (result.IsFailed)
            {
                return result;
            }

            // Privilege-group authorization may ask for another employee. The authorizer's ID is
            // kept in DiscInfo and later written to the detail's AuthVoidEmployeeID.
            result = CheckDiscountPriv();

            if (result.IsFailed)
            {
                return result;
            }

            // Current-round automatic discounts are taken off before the exclusivity check and
            // before the discountable-amount pass, and both of those read the discounts currently
            // on the check.
            CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();

            result = CheckTransactionExclusivity();
            if (result.IsFailed)
            {
                return result;
            }

            // determine some things.
            GetDiscountableAmount(ItemDiscountMenuItemDetailLink);

            // A zero total covers several cases: an empty DiscountableList, an unreadable trigger
            // menu item group, or listed amounts that sum to zero. Any of these ends the command
            // before the operator is asked for an amount.
            if (0 == DiscountableAmount)
            {
                return new CommandResult(EErrorIds.ChkNotDiscountable);
            }

            // The minimum is compared with the magnitude of the sales total, so a check with
            // SalesTotal -8.00 and MinAmount 10.00 counts as below minimum. Test mode returns the
            // error with the formatted minimum and shows no prompt. Otherwise the operator must
            // confirm and then pass an authorization, after which mApprovedAtMinAmountCheck is
            // stored on the discount detail.
            if (System.Math.Abs(CS.GuestCheck.SalesTotal) < DiscInfo.Def.MinAmount)
            {
                if (IsInTestMode)
                {
                    return new CommandResult(EErrorIds.ChkMinNotReached, OP.CurrencyToString(DiscInfo.Def.MinAmount));
                }

                if (!OP.AskQuestion(EConfirmIds.ChkBelowMin))
                {
                    return CommandResult.Cancelled;
                }

                if (!OP.CheckEmployeeTransAuth(
                        TransactionPrivileges.ChangeUncompletedCheck,
                        EAuthorizationIds.OtherEmployeesCheck))
                {
                    return CommandResult.Cancelled;
                }
                else
                {
                    mApprovedAtMinAmountCheck = true;
                }
            }

            // Quantity defaults to 1. It is read from the keyboard only for fixed, non-open amount
            // discounts when digits were keyed, and must lie within 1 to 9999. For open discounts
            // the keyed value stays in KeyboardData for GetAmount to use as the price. Keying 3
            // before a fixed 2.00 discount makes GetDiscountAmount start from 6.00 before limits.
            int quantity = 1;

            if ((!DiscInfo.Def.Open) && DiscInfo.Def.Amt && (!KeyboardData.IsEmpty))
            {
                if (!GetKeyboardCount(1, 9999, out quantity, 1))
                {
                    return new CommandResult(EErrorIds.InvalidValue);
                }
            }

            // Amt selects a money amount; otherwise the discount is a percentage of
            // DiscountableAmount. Both paths leave the result in DiscInfo.Total and set
            // DiscInfo.Count and DiscInfo.Percent.
            if (DiscInfo.Def.Amt)
            {
                result = GetDiscountAmount(quantity);
            }
            else
            {
                result = GetPercentageAmount();
            }

            if (result.IsFailed)
            {
                return result;
            }

            // Signs are settled against DiscountableAmount once the amount is known and before the
            // overrides. CheckOverrideAmount compares an override's sign with the DiscInfo.Total
            // that this call leaves.
            DiscInfo.FixupDiscountSigns(DiscountableAmount);

            // The employee-meal prompt runs after the amount is known but before overrides and
            // before the detail is added, so cancelling it leaves the check unchanged.
            result = CheckForEmployeeMeal();

            if (result.IsFailed)
            {
                return result;
            }

            // The same args object is used for the override preview below and for the discount
            // event raised after the detail is added.
            OpsDiscountEventArgs dscArgs = new OpsDiscountEventArgs(DiscInfo, false, OP.ExtensibilityDataStore);

            result = DiscountAmountOverride(dscArgs);

            if (result.IsFailed)
            {
                return result;
            }

            // Reference entry comes after the overrides, so a cancelled override never prompts for
            // a reference.
            result = GetReferenceData();
            if (result.IsFailed)
            {
                return result;
            }

            // Void and return flags are copied into DiscInfo just before the detail is built,
            // because DbDiscountDetail is constructed from DiscInfo.
            if (CS.TF_TRANS_VOID || CS.LineFlags.TF_VOID)
            {
                DiscInfo.Void = true;
            }

            if (CS.TF_TRANS_RETURN)
            {
                DiscInfo.Return = true;
            }

            result = CheckDirectVoidPrivileges();

            if (result.IsFailed)
            {
                return result;
            }

            DbDiscountDetail dbDscDetail = AddDiscountToCheck();

            if (null == dbDscDetail)
            {
                dscArgs.SetCancelledEvent();
                Event(dscArgs, dbDscDetail);

                return new CommandResult(EErrorIds.ChkDscNotAdded);
            }

            // In test mode the discount is still added to the check, but no discount event is
            // raised.
            if (!IsInTestMode)
            {
                dscArgs.SetDiscountEvent();
                Event(dscArgs, dbDscDetail);
            }

            // KDS state is refreshed for the current parent item when it resolves to a menu item,
            // and then refreshed once more without an argument.
            DbMenuItemDetail currentParent = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) as DbMenuItemDetail;

            if (currentParent != null)
            {
                CS.KdsState.Update(currentParent);
            }

            CS.KdsState.Update();

            // update check states
            CS.DoSortCheckDetail = true;
            CS.DoCalculateTotals = true;
            // LastAction is built from the final DiscInfo count and total, which already include
            // any override.
            OP.LastAction = new ActionDiscount(OP.Text,
                DiscInfo.Count,
                DiscInfo.Total,
                DiscInfo.Def.Name,
                CS.BaseCurrencyDp,
                OP.OpsNumberFormatInfo);
            // The definition may move the active main and sub menu levels. This happens after the
            // detail is added, so CheckDiscountMenuLevels for this command used the levels in
            // force before the change.
            CS.SetMenuLevels(DiscInfo.Def.MainMenuLvlIndex, DiscInfo.Def.SubMenuLvlIndex);

            // A tender-required definition flags the check; this code only sets the flag and never
            // clears it.
            if (DiscInfo.Def.TenderReqd)
            {
                CS.TF_TENDER_REQD = true;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// discount events and amount overrides.
        /// </summary>
        private CommandResult DiscountAmountOverride(OpsDiscountEventArgs dscArgs)
        {
            // The extensibility override runs first and may already change DiscInfo.Total.
            // SimDiscountOverride then seeds OP.DscOverride from that updated total, so its
            // handlers see the first override's result.
            CommandResult result = ExtensibiltyDiscountOverride();
            if (result.IsFailed)
            {
                return result;
            }

            return SimDiscountOverride(dscArgs);
        }

        /// <summary>
        /// discount override.
        /// </summary>
        /// <returns>CommandResult indicating success or failure.</returns>
        private CommandResult ExtensibiltyDiscountOverride()
        {
            // Handlers receive the object number, count and current total, and a false return from
            // the preview cancels the command. In test mode no event is raised, and
            // args.DiscountOverride is checked as it stands after construction.
            OpsDiscountOverrideEventArgs args = new OpsDiscountOverrideEventArgs(DiscInfo.Def.ObjectNumber, DiscInfo.Count, DiscInfo.Total);

            if (!IsInTestMode && !OP.RaisePreviewEvents(args))
            {
                return CommandResult.Cancelled;
            }

            return CheckOverrideAmount(args.DiscountOverride);
        }

        /// <summary>
        /// A discount override event handler using new event model.
        /// This should be the preferred format because it is extensible.
        /// </summary>
        /// <returns>CommandResult indicating success or failure.</returns>
        private CommandResult SimDiscountOverride(OpsDiscountEventArgs dscArgs)
        {
            // OP.DscOverride carries this override: it is seeded with the current total and
            // handlers may write a replacement into it. In test mode no event is raised, so the
            // seeded value equals DiscInfo.Total and CheckOverrideAmount accepts it unchanged.
            OP.DscOverride = DiscInfo.Total;

            if (!IsInTestMode && !OP.RaisePreviewEvents(dscArgs))
            {
                return CommandResult.Cancelled;
            }

            CommandResult result = CheckOverrideAmount(OP.DscOverride);
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        private CommandResult CheckOverrideAmount(decimal overrideAmount)
        {
            // An override equal to the current total changes nothing, and an override of zero
            // cancels the discount. Otherwise the override's magnitude is used with the current
            // total's sign kept. With Total -5.00, an override of 3.00 has the other sign, so
            // Total becomes -3.00; an override of -3.00 is taken as is.
            if (DiscInfo.Total == overrideAmount)
            {
                return CommandResult.Success;
            }

            if (0 == overrideAmount)
            {
                return CommandResult.Cancelled;
            }

            if (System.Math.Sign(DiscInfo.Total) == System.Math.Sign(overrideAmount))
            {
                DiscInfo.Total = overrideAmount;
            }
            else
            {
                DiscInfo.Total = -overrideAmount;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Gets the discount amount from the function key or by asking operator up to quantity times.
        /// Returns Cancel result if the discount does not apply to this check.
        /// Returns Failure result if the discount does not apply to this check but the operator should be notified.
        /// </summary>
        protected CommandResult GetDiscountAmount(int quantity)
        {
            // GetAmount resets DiscInfo.Total and then fills it from one of three sources: the
            // whole discountable amount, a keyed or prompted price, or the definition's fixed
            // Amount.
            CommandResult result = GetAmount(ref DiscInfo.Total);

            if (result.IsFailed)
            {
                return result;
            }

            if ((0 == DiscInfo.Total) && (!DiscInfo.Def.AssumeEntireAmt))
            {
                return new CommandResult(EErrorIds.ChkAmtIsRequired);
            }

            // Quantity multiplies the amount before the definition's limit is applied, and the
            // result may not exceed the discountable magnitude. With Amount 2.00, quantity 3 and
            // DiscountableAmount 5.00, a Total of 6.00 that the limit leaves in place is refused,
            // and the error shows 5.00.
            DiscInfo.Total *= quantity;
            DiscInfo.Def.ApplyLimit(ref DiscInfo.Total);

            if (System.Math.Abs(DiscInfo.Total) > System.Math.Abs(DiscountableAmount))
            {
                return new CommandResult(EErrorIds.ChkDscOnlyAmt, OP.CurrencyToString(DiscountableAmount));
            }

            // Percent is zeroed so that AddDiscountToCheck adds no percentage reference line for
            // amount discounts.
            DiscInfo.Percent = 0;
            DiscInfo.Count = quantity;

            return CommandResult.Success;
        }

        /// <summary>
        /// Gets the percentage from the function key or by asking operator.
        /// </summary>
        /// <returns>CommandResult indicating success or failure.</returns>
        protected CommandResult GetPercentageAmount()
        {
            // GetPercentage leaves a fraction in CS.LineTotals.Percent, where 1.0 stands for 100%.
            CommandResult result = GetPercentage();

            if (result.IsFailed)
            {
                return result;
            }

            // The amount is the discountable amount times that fraction, rounded to BaseCurrencyDp
            // places. For example, 12.34 at 0.15 gives 1.851 before rounding.
            decimal tempAmount = CurrencyUtil.RoundCurrency(DiscountableAmount * CS.LineTotals.Percent, CS.BaseCurrencyDp);

            // Special handling for 100% amount
            if (CS.LineTotals.Percent == 1.0M)
            {
                // At exactly 100% the full DiscountableAmount is used as is. This skips both the
                // five-or-ten rounding and the magnitude clamp below, so the sign of
                // DiscountableAmount is kept.
                tempAmount = DiscountableAmount;
            }
            else
            {
                // When CS.RvcParm.Posting.RoundDiscounts is set, the amount goes through
                // RoundCurrencyFiveOrTen with nearest rounding, under the RoundDiscountsTens and
                // RoundDiscounts010 options.
                if (CS.RvcParm.Posting.RoundDiscounts)
                {
                    tempAmount = CurrencyUtil.RoundCurrencyFiveOrTen(
                                    tempAmount,
                                    CS.BaseCurrencyDp,
                                    CS.RvcParm.Posting.RoundDiscountsTens,
                                    CS.RvcParm.Posting.RoundDiscounts010,
                                    MathUtils.RoundingType.RoundNearest);
                }

                // The result is made non-negative and capped at the discountable magnitude, so
                // rounding up cannot discount more than is available. With DiscountableAmount 9.98
                // rounded up to 10.00, the amount becomes 9.98.
                tempAmount = System.Math.Min(System.Math.Abs(tempAmount), System.Math.Abs(DiscountableAmount));
            }

            if (DiscInfo.Def.ApplyLimit(ref tempAmount))
            {
                DiscInfo.Percent = tempAmount / DiscountableAmount;
            }

            // The final amount is written back to the shared line totals as well as to DiscInfo.
            // Every percentage discount counts as 1.
            CS.LineTotals.Total = tempAmount;
            DiscInfo.Percent = CS.LineTotals.Percent;
            DiscInfo.Count = 1;
            DiscInfo.Total = tempAmount;

            return CommandResult.Success;
        }

        /// <summary>
        /// do coupon command after tender.
        /// </summary>
        /// <returns>CommandResult indicating success or failure.</returns>
        private CommandResult RunCouponCommand()
        {
            // Coupons run the fast-transaction check first. This flow makes no discountable-item
            // pass, so DiscountableList stays as it was.
            CommandResult result = CheckFastTransaction();

            if (result.IsFailed)
            {
                return result;
            }

            // CouponTotal starts as the definition's Amount. For open coupons,
            // GetCouponOpenAmountOrPercentage replaces it, because GetAmount zeroes its ref
            // argument before filling it.
            DiscInfo.CouponTotal = DiscInfo.Def.Amount;

            if (DiscInfo.Def.Open)
            {
                result = GetCouponOpenAmountOrPercentage();
                if (result.IsFailed)
                {
                    return result;
                }
            }

            // In this flow, privilege and the per-check coupon count are checked only after any
            // amount or percentage prompt.
            result = CheckDiscountPriv();

            if (result.IsFailed)
            {
                return result;
            }

            result = CheckCouponCount();

            if (result.IsFailed)
            {
                return result;
            }

            result = CheckForEmployeeMeal();
            if (result.IsFailed)
            {
                return result;
            }

            result = GetReferenceData();
            if (result.IsFailed)
            {
                return result;
            }

            // After the coupon entry and the KDS refresh, current-round automatic discounts are
            // taken off and AddAutomaticDiscounts is requested.
            AddCouponToCheck();
            CS.KdsState.Update();
            CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();
            CS.AddAutomaticDiscounts = true;

            return CommandResult.Success;
        }

        private CommandResult GetReferenceData()
        {
            // Reference is cleared first, so a value from an earlier run of this instance does not
            // carry over. The operator is prompted only when RefReqd or RefDhcChksum is set.
            DiscInfo.Reference = string.Empty;
            if (DiscInfo.Def.RefReqd || DiscInfo.Def.RefDhcChksum)
            {
                CommandResult result = GetReferenceEntry(ETitlesIds.Discount, EPromptsIds.DiscountReference, out DiscInfo.Reference);
                if (result.IsFailed)
                {
                    return result;
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Adds the coupon information to the check details.
        /// </summary>
        protected void AddCouponToCheck()
        {
            // A coupon counts as one and uses the check's current seat. It gets no allocations, so
            // this method does not split it across menu items.
            DiscInfo.Count = 1;
            DiscInfo.Seat = CS.GuestCheck.Seat;

            DbDiscountDetail dbDscDetail = new DbDiscountDetail(DiscInfo);

            dbDscDetail.DiscountCoupon = true;

            // With filtering active on the check, the coupon is marked to apply only to the
            // filtered seats.
            if (CS.GuestCheck.FilteringActive)
            {
                dbDscDetail.CouponApplicableToFilteredSeatsOnly = true;
            }

            CS.CurrentServingPeriod.ApplyTaxMask(dbDscDetail);

            CS.GuestCheck.AddNewParentItem(dbDscDetail);

            CS.GuestCheck.CreateAndAddNewReference(dbDscDetail, DiscInfo.Reference);

            CS.SortedDetail.AddDiscount(dbDscDetail, CS.BaseCurrencyDp);
        }

        /// <summary>
        /// Adds the discount to the check details.
        /// </summary>
        protected DbDiscountDetail AddDiscountToCheck()
        {
            // An item discount, whose detail link ItemDiscountAllowed set, takes the discounted
            // item's seat; a subtotal discount takes the check's current seat.
            DiscInfo.Seat = ItemDiscountMenuItemDetailLink > 0 ? ItemDiscountSeat : CS.GuestCheck.Seat;

            DbDiscountDetail dbDscDetail = new DbDiscountDetail(DiscInfo);

            dbDscDetail.ApprovedAtMinAmountCheck = mApprovedAtMinAmountCheck;
            dbDscDetail.AuthVoidEmployeeID = DiscInfo.AuthorizingEmployeeId;
            dbDscDetail.FilteringActive = CS.GuestCheck.FilteringActive;

            // Each DiscountableList entry contributes its amount including condiments, so the
            // first split is per parent entry. The list order fixes the index used for
            // subTotalVector below.
            List<decimal> discountableVector = new List<decimal>();

            foreach (DiscountMenuItem miSpec in DiscountableList)
            {
                discountableVector.Add(miSpec.DiscountableAmountIncludingCondiments);
            }

            List<decimal> subTotalVector = new List<decimal>();

            // The negated total is split over the parent entries. The loop reads one output per
            // entry by position, so the output list must line up with DiscountableList.
            MathUtils.Prorate(-DiscInfo.Total, discountableVector, out subTotalVector, CS.BaseCurrencyDp);

            int subIndex = 0;

            foreach (DiscountMenuItem miSpec in DiscountableList)
            {
                // The parent's own share leaves the sub-split only for a condiments-only discount
                // whose entry was marked IgnoreParent. Every other entry keeps the parent in the
                // sub-split.
                bool includeParent = (DiscInfo.Def.AwardAllocation != DiscountAwardAllocation.CondimentsOnlyDiscount || !miSpec.IgnoreParent);

                Elmetor.PosCore.DataStore.DbRecords.DiscountAllocation dbAllocationDetail = new Elmetor.PosCore.DataStore.DbRecords.DiscountAllocation();
                dbAllocationDetail.MenuItemDetail = miSpec.DetailPtr;
                dbAllocationDetail.Total = subTotalVector[subIndex];
                dbAllocationDetail.IncludesMenuItemTax = miSpec.DiscountForgivesInclusiveTax;

                List<decimal> inSubTotalVector = new List<decimal>();
                List<decimal> subSubTotalVector = new List<decimal>();

                // When the entry has condiments, its share is split again over parent and
                // condiments, and the parent allocation keeps only element 0 of that split.
                // Without condiments the whole share stays on the parent.
                if (miSpec.Condiments.Count >= 1)
                {
                    // parent and subordinate currency prorated.
                    ProrateDiscountAcrossCondiments(
                        includeParent,
                        subTotalVector[subIndex],
                        miSpec,
                        inSubTotalVector,
                        ref subSubTotalVector,
                        CS.BaseCurrencyDp);

                    dbAllocationDetail.Total = subSubTotalVector[0];
                }

                // Inclusive tax is derived from the final allocation total, after any condiment
                // split, so the tax follows the amount the allocation actually stores.
                dbAllocationDetail.InclusiveTax = CalculateInclusiveTax(miSpec, dbAllocationDetail, CS.BaseCurrencyDp);

                dbDscDetail.DiscAllocations.Add(dbAllocationDetail);
                // Condiment allocations follow their parent's allocation and use elements 1 onward
                // of the same sub-split.
                AddCondimentDiscountAllocations(dbDscDetail, miSpec, inSubTotalVector, subSubTotalVector);

                subIndex++;
            }

            CS.CurrentServingPeriod.ApplyTaxMask(dbDscDetail);

            CS.GuestCheck.AddNewParentItem(dbDscDetail);

            CS.GuestCheck.CreateAndAddNewReference(dbDscDetail, DiscInfo.Reference);

            // A percentage discount also gets a reference line showing the percent to two
            // decimals, so Percent 0.15 becomes 15.00 % with a trailing space.
            if (DiscInfo.Percent > 0)
            {
                CS.GuestCheck.CreateAndAddNewReference(
                    dbDscDetail,
                    string.Format("{0} % ", (DiscInfo.Percent * 100).ToString("0.00")));
            }

            CS.SortedDetail.AddDiscount(dbDscDetail, CS.BaseCurrencyDp);
            return dbDscDetail;
        }

        /// <summary>
        /// Calculate Inclusive Tax for this allocation.
        /// </summary>
        internal static decimal CalculateInclusiveTax(DiscountMenuItem miSpec, Elmetor.PosCore.DataStore.DbRecords.DiscountAllocation item, int baseCurrencyDp)
        {
            // Tax is forgiven only when the item's inclusive rate is active for this discount and
            // both the remaining tax and the discountable amount are nonzero, which also rules out
            // division by zero. Otherwise the tax share follows the allocation's share of the
            // amount: RemainingInclTax 1.00, allocation -2.50 and DiscountableAmount 10.00 give
            // -0.25.
            if (!miSpec.DiscountForgivesInclusiveTax || 0 == miSpec.RemainingInclTax || 0 == miSpec.DiscountableAmount)
            {
                return 0;
            }

            return CurrencyUtil.RoundCurrency(miSpec.RemainingInclTax * item.Total / miSpec.DiscountableAmount, baseCurrencyDp);
        }

        private void ProrateDiscountAcrossCondiments(
            bool                    includeParent,
            decimal                 discountAmount,
            DiscountMenuItem        miSpec,
            List<decimal>           inSubList,
            ref List<decimal>       outSubList,
            int                     decimalPlaces
        )
        {
            if (miSpec.Condiments.Count >= 1)
            {
                // The order of this list matters: element 0 is the parent, or 0 when the parent is
                // excluded, then each condiment followed by its own nested condiments, two levels
                // deep. AddCondimentDiscountAllocations walks the same order from index 1, so the
                // two methods must stay in step.
                inSubList.Add(includeParent ? miSpec.DiscountableAmount : 0);

                foreach (DiscountMenuItem cond in miSpec.Condiments)
                {
                    inSubList.Add(cond.DiscountableAmount);

                    foreach (DiscountMenuItem innerCond in cond.Condiments)
                    {
                        inSubList.Add(innerCond.DiscountableAmount);
                    }
                }

                // condiment and subordinate currency scaled.
                MathUtils.Prorate(discountAmount, inSubList, out outSubList, decimalPlaces);
            }
        }

        private void AddCondimentDiscountAllocations(
            DbDiscountDetail            dbDscDetail,
            DiscountMenuItem            miSpec,
            List<decimal>               inSubList,
            List<decimal>       outSubList)
        {
            // Index 0 holds the parent's share, so condiments start at 1. The walk mirrors the
            // order in which ProrateDiscountAcrossCondiments built its input list.
            int listIndex = 1;

            if (miSpec.Condiments.Count >= 1)
            {
                foreach (DiscountMenuItem cond in miSpec.Condiments)
                {
                    AddCondimentAllocation(dbDscDetail, cond, outSubList[listIndex++]);

                    foreach (DiscountMenuItem innerCond in cond.Condiments)
                    {
                        AddCondimentAllocation(dbDscDetail, innerCond, outSubList[listIndex++]);
                    }
                }
            }
        }

        private void AddCondimentAllocation(
            DbDiscountDetail            dbDscDetail,
            DiscountMenuItem            condiment,
            decimal                     amount)
        {
            // Zero shares get no allocation record, but the caller's index still advances past
            // them, so later condiments keep their correct positions.
            if (amount != 0)
            {
                Elmetor.PosCore.DataStore.DbRecords.DiscountAllocation dbAllocationDetail = new Elmetor.PosCore.DataStore.DbRecords.DiscountAllocation();
                dbAllocationDetail.MenuItemDetail = condiment.DetailPtr;
                dbAllocationDetail.Total = amount;
                dbAllocationDetail.InclusiveTax = CalculateInclusiveTax(condiment, dbAllocationDetail, CS.BaseCurrencyDp);
                dbAllocationDetail.IncludesMenuItemTax = condiment.DiscountForgivesInclusiveTax;

                dbDscDetail.DiscAllocations.Add(dbAllocationDetail);
            }
        }

        protected CommandResult ThisDiscountAllowed()
        {
            // ItmDsc selects the item rules, which also record the item's detail link and seat;
            // the subtotal rules leave those fields as they were.
            if (DiscInfo.Def.ItmDsc)
            {
                return ItemDiscountAllowed();
            }

            return SubtotalDiscountAllowed();
        }

        protected CommandResult ItemDiscountAllowed()
        {
            if (0 == CS.GuestCheck.Detail.Count)
            {
                return new CommandResult(EErrorIds.ChkNotDiscountable);
            }

            DbMenuItemDetail parentItem = null;
            // The current parent item is used when it resolves. Otherwise current-round automatic
            // discounts are removed, and re-added later if any were removed, and the last detail
            // entry is taken instead. A fallback item that is part of a combo meal is refused.
            CheckDetailItem itemFromDetailLink = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem);
            if (itemFromDetailLink != null)
            {
                parentItem = itemFromDetailLink as DbMenuItemDetail; 
            }
            else
            {
                if (CS.RemoveCurrentRoundAutomaticDiscounts())
                {
                    CS.AddAutomaticDiscounts = true;
                }

                parentItem = CS.GuestCheck.Detail.GetLastItem() as DbMenuItemDetail;
                if (parentItem != null && parentItem.IsPartOfComboMeal)
                {
                    return new CommandResult(EErrorIds.ChkNotDiscountableCheckDiscountable);
                }
            }

            // A detail entry that is not a menu item becomes null through the cast above and is
            // refused here.
            if (parentItem == null)
            {
                return new CommandResult(EErrorIds.ChkNotDiscountableCheckDiscountable);
            }

            if (!parentItem.AllowItmDsc)
            {
                return new CommandResult(EErrorIds.ChkNotDiscountableCheckDiscountable);
            }

            // An item from a previous round is refused only when it was reached through the
            // last-item fallback; an explicitly selected item is accepted even from a previous
            // round.
            if (itemFromDetailLink == null && parentItem.PrevRnd)
            {
                return new CommandResult(EErrorIds.ChkNotDiscountableCheckDiscountable);
            }

            // A zero-priced item is refused only under EntireDiscount allocation and only when it
            // is not a combo meal parent. Under other allocations, GetDiscountableAmount can still
            // find condiment amounts below it, and a combo parent can still reach its sides.
            if ((0 == parentItem.Total) && (false == parentItem.IsComboMealParent) && (DiscInfo.Def.AwardAllocation == DiscountAwardAllocation.EntireDiscount))
            {
                return new CommandResult(EErrorIds.ChkNotDiscountable);
            }
            // ensure that the menu item is at a discountable seat.
            if (!CS.GuestCheck.SeatActive(parentItem.Seat))
            {
                return new CommandResult(EErrorIds.ChkNotDiscountableCheckDiscountable);
            }
            // ItemDiscountMenuItemDetailLink becomes the detailLink passed to
            // GetDiscountableAmount, and while it is nonzero AddDiscountToCheck uses
            // ItemDiscountSeat.
            ItemDiscountMenuItemDetailLink = parentItem.DetailLink;
            ItemDiscountSeat = parentItem.Seat;
            return CommandResult.Success;
        }

        protected CommandResult SubtotalDiscountAllowed()
        {
            // Subtotal discounts need no pending required condiment and no open combo meal. With
            // filtering active, they are refused when the definition is NotWFilter or Allocate.
            CommandResult result = TestState(TestCondimentRequired | TestComboMealInactive);
            if (result.IsFailed)
            {
                return result;
            }

            // determine if subtotal discount isn't allowed.
            if (CS.GuestCheck.FilteringActive)
            {
                if (DiscInfo.Def.NotWFilter || DiscInfo.Def.Allocate)
                {
                    return new CommandResult(EErrorIds.WfSubtotalOrAllocateNotAllowed);
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Check exclusivity setting against applied discounts.
        /// </summary>
        /// <returns>One of the result codes.</returns>
        protected CommandResult CheckTransactionExclusivity()
        {
            // Voided lines are skipped, and so are definitions that fail to load, which are only
            // logged. The first applied discount that is transaction-exclusive with this one
            // refuses it.
            foreach (DbDiscountDetail dbToExamine in CS.GuestCheck.Detail.GetActiveDiscountList())
            {
                if (dbToExamine.LineNumVoid)
                {
                    continue;
                }

                DbDiscount dbDscAlreadyApplied = DS.ReadDiscountByID(dbToExamine.DscntID);

                if (null == dbDscAlreadyApplied)
                {
                    OpsLogger.LogAlways(string.Format("Error reading discount [{0}] from the database", dbToExamine.DscntID));
                    continue;
                }

                if (DiscInfo.Def.AreTransactionExclusive(dbDscAlreadyApplied))
                {
                    return new CommandResult(EErrorIds.ChkNotDiscountable);
                }
            }
            return CommandResult.Success;
        }

        protected CommandResult FindDiscountByNumber(int number)
        {
            // For a missing definition, the data store's last result is attached to the error;
            // otherwise DiscInfo is initialized from the definition and the data store.
            DbDiscount discount = DS.ReadDiscountByNum(number);

            if (discount == null)
            {
                return new CommandResult(EErrorIds.ChkDscNotAdded, DS.LastDataStoreResult);
            }

            DiscInfo.Initialize(discount, DS);

            return CommandResult.Success;
        }

        /// <summary>
        /// Prompt the operator to get either the coupon amount or percentage.
        /// </summary>
        protected CommandResult GetCouponOpenAmountOrPercentage()
        {
            CommandResult result;

            // Percent-off coupons take only a percentage, stored in DiscInfo.Percent. CouponTotal
            // keeps the Amount seeded by RunCouponCommand.
            if (DiscInfo.Def.AwardType == DiscountAutoAward.PercentOff)
            {
                result = GetPercentage();

                if (result.IsFailed)
                {
                    return result;
                }

                DiscInfo.Percent = CS.LineTotals.Percent;

                return CommandResult.Success;
            }

            result = GetAmount(ref DiscInfo.CouponTotal);

            if (result.IsFailed)
            {
                return result;
            }

            if (0 == DiscInfo.CouponTotal)
            {
                if (!DiscInfo.Def.AssumeEntireAmt)
                {
                    return new CommandResult(EErrorIds.ChkAmtIsRequired);
                }
            }
            else if (DiscInfo.CouponTotal < 0)
            {
                // Negative coupon amounts are refused outright.
                return new CommandResult(EErrorIds.ChkDscAmtMustBe0orGreater);
            }

            // With Limit set, the keyed amount may not exceed the definition's Amount, so keying
            // 12.00 against an Amount of 10.00 reports 10.00.
            if (DiscInfo.Def.Limit && (DiscInfo.CouponTotal > DiscInfo.Def.Amount))
            {
                return new CommandResult(EErrorIds.ChkDscOnlyAmt, OP.CurrencyToString(DiscInfo.Def.Amount));
            }

            return CommandResult.Success;
        }

        protected CommandResult GetAmount(ref decimal amount)
        {
            // The ref argument is reset to 0 first, so whatever value the caller held is
            // discarded.
            amount = 0;

            // For an open discount with AssumeEntireAmt and nothing keyed, the whole discountable
            // amount is taken without a prompt. RunCouponCommand does not fill DiscountableAmount,
            // so on that path the shortcut depends on whatever value the field already holds.
            if(DiscInfo.Def.Open && DiscInfo.Def.AssumeEntireAmt && KeyboardData.IsEmpty && DiscountableAmount != 0)
            {
                amount = DiscountableAmount;

                return CommandResult.Success;
            }

            if (DiscInfo.Def.Open)
            {
                // Operator input is bracketed by UserWait and EndUserWait on the performance
                // logger. The price call receives KeyboardData, so a keyed value is passed along.
                mPerformanceLogger.UserWait();

                CommandResult result = OP.GetPriceFromKeyboardAreaOrUser(
                                            KeyboardData,
                                            ETitlesIds.Discount,
                                            DiscInfo.Def.Name);

                mPerformanceLogger.EndUserWait();

                if (result.IsFailed)
                {
                    return result;
                }

                // The entered price is read back from CS.LineTotals.Price.
                amount = CS.LineTotals.Price;
            }
            else
            {
                amount = DiscInfo.Def.Amount;
            }

            // A zero amount from any source, including an open entry of 0, makes the check not
            // discountable. Callers therefore never receive a successful zero amount.
            if (0 == amount)
            {
                return new CommandResult(EErrorIds.ChkNotDiscountable);
            }

            return CommandResult.Success;
        }

        protected CommandResult GetPercentage()
        {
            // Open percentage discounts prompt the operator and read the result back from
            // CS.LineTotals.Percent, while fixed ones copy Def.Percentage there. Either way,
            // callers use CS.LineTotals.Percent.
            if (DiscInfo.Def.Open)
            {
                mPerformanceLogger.UserWait();

                CommandResult result = GetPercentageFromKeyboardAreaOrUser(
                                                ETitlesIds.Discount,
                                                DiscInfo.Def.Name);

                mPerformanceLogger.EndUserWait();

                if (result.IsFailed)
                {
                    return result;
                }
            }
            else
            {
                CS.LineTotals.Percent = DiscInfo.Def.Percentage;
            }

            // A zero percentage leaves nothing to discount.
            if (0 == CS.LineTotals.Percent)
            {
                return new CommandResult(EErrorIds.ChkNotDiscountable);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Determine if the discount can be applied to the check.
        /// </summary>
        private CommandResult DiscountAllowed()
        {
            // AutomaticCheck discounts cannot be applied by this command. The remaining tests run
            // in order: effective at the local clock time, enabled, TF_AUTO_DSC_MANUALLY_APPLIED
            // clear, allowed for CS.RvcConfig, accepted by the receptacle helper, and valid for
            // the active menu levels.
            if (DiscInfo.Def.ActivationType == DiscountAutoActivitation.AutomaticCheck)
            {
                return new CommandResult(EErrorIds.ChkAutoDscNotDiscountable);
            }

            if (!DEDatabase.IsDiscountEffective(System.DateTime.Now, DiscInfo.Def))
            {
                return new CommandResult(EErrorIds.ChkUnknownDiscount);
            }

            if (!DiscInfo.Def.Enabled)
            {
                return new CommandResult(EErrorIds.ChkDscDisabled);
            }

            if (CS.TF_AUTO_DSC_MANUALLY_APPLIED)
            {
                return new CommandResult(EErrorIds.InvalidDsc);
            }

            // Not valid for rvc
            if (!DEDatabase.IsDiscountAllowedInRvc(DiscInfo.Def, CS.RvcConfig))
            {
                return new CommandResult(EErrorIds.ChkDscNotAllowedRvc);
            }

            // Do we need to affect cash management?
            CmItemID itemId = new CmItemID();

            // A cash-management item ID is looked up only for definitions that affect cash
            // management; otherwise a default CmItemID is passed to the receptacle check.
            if (DiscInfo.Def.AffectsCashManagement)
            {
                itemId = CS.GuestCheck.GetCmItemId(DS, DiscInfo.Def.ObjectNumber, Elmetor.CashManagement.CMDbItemType.DISCOUNT);
            }

            CommandResult result = Elmetor.Ops.CashManagement.ReceptacleHelper.DiscountAllowed(OP, DiscInfo.Def, itemId);

            if (result.IsFailed)
            {
                return result;
            }

            // Discount on a menu level
            return CheckDiscountMenuLevels(DiscInfo.Def);
        }

        /// <summary>
        /// Check the maximum number of MaxCountPerCheck for this discount in the check.
        /// </summary>
        private CommandResult CheckCouponCount()
        {
            // A MaxCountPerCheck of 0 or less means no limit. Coupons on the check are counted by
            // matching discount ID, and the new one is refused once the count reaches the maximum,
            // so with a maximum of 2 and two present a third is refused.
            if (DiscInfo.Def.MaxCountPerCheck > 0)
            {
                int count = 0;
                foreach (DbDiscountDetail dbCoupon in CS.GuestCheck.Detail.GetDiscountCouponList())
                {
                    if (dbCoupon.DscntID == DiscInfo.Def.DscntID)
                    {
                        count++;
                    }
                }
                if (count >= DiscInfo.Def.MaxCountPerCheck)
                {
                    return new CommandResult(EErrorIds.ChkDscCountExceeded);
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Discount check code.
        /// </summary>
        public CommandResult CheckDiscountPriv()
        {
            if (DiscInfo.Def.PrivilegeGrp > 0)
            {
                // Privilege groups are numbered from 1 and mapped onto values counted from
                // PrivGrp1, so PrivilegeGrp 3 becomes PrivGrp1 + 2. Group 0 needs no authorization
                // and leaves AuthorizingEmployeeId unchanged.
                TransactionPrivileges tranPrivGrp = TransactionPrivileges.PrivGrp1 + DiscInfo.Def.PrivilegeGrp - 1;

                EmployeeID authorizingEmployeeId;
                if (!OP.CheckEmployeeTransAuth(tranPrivGrp, EAuthorizationIds.Discount, out authorizingEmployeeId))
                {
                    return CommandResult.Cancelled;
                }

                // The authorizer kept here is copied to the detail's AuthVoidEmployeeID by
                // AddDiscountToCheck.
                DiscInfo.AuthorizingEmployeeId = authorizingEmployeeId;
            }
            return CommandResult.Success;
        }

        public CommandResult CheckForEmployeeMeal()
        {
            if (DiscInfo.Def.EmplMeal)
            {
                try
                {
                    // The loop prompts again until an employee record comes back, and a failed or
                    // cancelled prompt ends it with that result. The lookup key comes from the
                    // CS.RvcParm.General options: payroll ID takes precedence over employee
                    // number, and ID number is the default.
                    mPerformanceLogger.UserWait();

                    CommandResult result = CommandResult.Success;
                    DbEmployee employee;

                    while (true)
                    {

                        employee = new DbEmployee();

                        if (CS.RvcParm.General.MealsUsePayrollId)
                        {
                            result = GetEmployeeFromUserByPayrollId(
                                ETitlesIds.Discount,
                                EPromptsIds.MealByPayrollId,
                                ref employee);
                        }
                        else if (CS.RvcParm.General.MealsUseEmplNum)
                        {
                            result = OP.GetEmployeeFromUserByObjNum(
                                KeyboardData,
                                ETitlesIds.Discount,
                                EPromptsIds.MealByNumber,
                                ref employee);
                        }
                        else
                        {
                            result = OP.GetEmployeeFromUserByIdNumber(
                                KeyboardData,
                                ETitlesIds.Discount,
                                EPromptsIds.MealById,
                                ref employee);
                        }

                        if (result.IsFailed)
                        {
                            return result;
                        }

                        // A null employee after a successful prompt means no match was found, so
                        // the error is shown and the prompt repeats.
                        if (employee != null)
                        {
                            break;
                        }
                        OP.ShowError(EErrorIds.InvalidEmployeeId);
                    }

                    result = CheckForScheduledEmployee(employee);

                    if (result.IsFailed)
                    {
                        return result;
                    }

                    // Both the employee ID and the object number are recorded on DiscInfo.
                    DiscInfo.EmplMealId = employee.EmployeeID;
                    DiscInfo.EmployeeMealObjectNumber = employee.ObjectNumber;
                }
                finally
                {
                    // EndUserWait sits in finally, so the user-wait bracket closes on every return
                    // and on exceptions.
                    mPerformanceLogger.EndUserWait();
                }
            }

            return CommandResult.Success;
        }

        private CommandResult CheckForScheduledEmployee(DbEmployee employee)
        {
            return CommandResult.Success;
        }

        /// <param name="detailLink"> detail link of the menu item is to limit discount to one item. </param>
        protected void GetDiscountableAmount(int detailLink )
        {
            // A configured trigger group that cannot be read leaves DiscountableAmount untouched,
            // and RunManualCommand then reports the check as not discountable while it is still 0.
            DbMenuItemGroup qualifyingMenuItemGroup = null;
            if (DiscInfo.Def.TriggerMenuItemGroupObjNum > 0)
            {
                qualifyingMenuItemGroup = DS.ReadMenuItemGroupByNum(DiscInfo.Def.TriggerMenuItemGroupObjNum);
                if(null == qualifyingMenuItemGroup)
                {
                    return;
                }
            }

            if (DiscInfo.Def.ItmDsc)
            {
                // Item discounts start from the current parent and child selection. A child that
                // is a combo meal main or side becomes the root used for the sorted-detail lookup
                // below.
                DbMenuItemDetail currentParent = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) as DbMenuItemDetail;
                DbMenuItemDetail currentChild = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentChildItem) as DbMenuItemDetail;
                bool currentChildIsComboMeal = currentChild != null ? currentChild.IsComboMealMainOrSide : false;

                // With no current parent menu item, or no sorted-detail entry for it, this branch
                // adds nothing.
                if (currentParent != null)
                {
                    // When a child other than the parent is selected and the allocation is neither
                    // EntireDiscount nor ParentDiscount, only that child is discounted against its
                    // parent and no other items are considered.
                    if (CS.CurrentChildItem != CS.CurrentParentItem && DiscInfo.Def.AwardAllocation != DiscountAwardAllocation.EntireDiscount
                        && DiscInfo.Def.AwardAllocation != DiscountAwardAllocation.ParentDiscount && !currentChildIsComboMeal)
                    {
                        if (currentChild != null)
                        {
                            AddMenuItemToDiscountableList(currentParent, currentChild, 0, qualifyingMenuItemGroup);
                        }

                        mAssociatedDiscount = true;
                        return;
                    }

                    // Otherwise every menu item in the sorted-detail entry is considered, along
                    // with its combo sides. Zero-priced items under a non-entire allocation also
                    // have each condiment that allows item discounts tried individually.
                    SortedDetailBase sortedDetail = CS.SortedDetail.FindEntry(currentChildIsComboMeal ? currentChild : currentParent);

                    if (null != sortedDetail)
                    {
                        foreach (CheckDetailItem item in sortedDetail.DetailList)
                        {
                            DbMenuItemDetail dbMid = item as DbMenuItemDetail;

                            if (dbMid != null)
                            {
                                AddMenuItemToDiscountableList(dbMid, null, 0, qualifyingMenuItemGroup);

                                if (dbMid.Total == 0 && DiscInfo.Def.AwardAllocation != DiscountAwardAllocation.EntireDiscount)
                                {
                                    foreach (DbMenuItemDetail cond in dbMid.GetCondimentsList())
                                    {
                                        if (cond.AllowItmDsc)
                                        {
                                            AddMenuItemToDiscountableList(item as DbMenuItemDetail, cond, 0, qualifyingMenuItemGroup);
                                        }
                                    }
                                }

                                AddComboMealSidestoDiscountableList(qualifyingMenuItemGroup, dbMid);
                            }
                        }

                        mAssociatedDiscount = true;

                        return;
                    }
                }
            }
            else
            {
                // Subtotal discounts walk every active menu item. With a nonzero detailLink only
                // the matching item can enter the list, so the walk stops the first time the list
                // is non-empty and that item's SalesCount goes into ItemCount. With 0, all items
                // and their combo sides are considered.
                foreach (DbMenuItemDetail dbMid in CS.GuestCheck.Detail.GetActiveMenuItemList())
                {
                    AddMenuItemToDiscountableList(dbMid, null, detailLink, qualifyingMenuItemGroup);

                    if(DiscountableList.Count > 0 && detailLink != 0)
                    {
                        ItemCount = dbMid.SalesCount;
                        return;
                    }
                    
                    AddComboMealSidestoDiscountableList(qualifyingMenuItemGroup, dbMid);
                }
            }
        }

        private void AddComboMealSidestoDiscountableList(DbMenuItemGroup miGroup, DbMenuItemDetail mi)
        {
            // Combo sides are considered only for combo parents whose definition allows side
            // discounts, and they are added without a link filter.
            if (mi.IsComboMealParent && DiscInfo.Def.AllowComboSideDiscount)
            {
                foreach (DbMenuItemDetail dbMD in mi.ComboSides)
                {
                    AddMenuItemToDiscountableList(dbMD, null, 0, miGroup);
                }
            }
        }

        /// <summary>
        /// To be discountable, 
        /// 1. It must not be void.
        /// 2. If it is a combo meal main or side, then the side must be discountable at the combo level.
        /// 3. The seat must be discountable as defined by the guest check. 
        /// 4. If a tab menu item detail link was specified, then only discount the menu item with that link. 
        /// 5. If the filter menu item group not defined or the parent menu item is in the qualifying menu item group, 
        ///    put the parent in the discountable collection.   
        /// 5. If a condiment is specified, then only discount that condiment.
        /// 6. If the parent returned above, ask the menu item group if the condiments are discountable.
        /// 
        /// </summary>
        private void AddMenuItemToDiscountableList(
                DbMenuItemDetail        parent,
                DbMenuItemDetail        condiment,
                int                     miLink,
                DbMenuItemGroup         miGroup)
        {
            if (null == parent || parent.LineNumVoid)
            {
                return;
            }

            // The void and link-filter tests use the condiment when one is given and the parent
            // otherwise. The combo, seat and deposit tests always use the parent.
            DbMenuItemDetail samItem = condiment != null ? condiment : parent;

            if (samItem.LineNumVoid)
            {
                return;
            }

            // A combo main or side needs both the definition's AllowComboSideDiscount and the
            // item's own ComboSideDiscountable.
            if (parent.IsComboMealMainOrSide)
            {
                if (!(DiscInfo.Def.AllowComboSideDiscount && parent.ComboSideDiscountable))
                {
                    return;
                }
            }

            // ensure that the menu item is at a discountable seat.
            if (!CS.GuestCheck.SeatActive(parent.Seat))
            {
                return;
            }

            // test for filter link
            if (miLink != 0 && samItem.DetailLink != miLink)
            {
                return;
            }

            // deposits don't get composition discounts.
            if (CS.GuestCheck.HasActiveDeposit && parent.RentalDeposit)
            {
                return;
            }

            // 1. does the discount apply to the parent's family & 2. does the parent pass family filter?
            bool discountsParent = (DiscInfo.Def.TriggerMenuItemGroupObjNum == 0);
            // Without a trigger group, the parent passes this gate even if its own itemizer does
            // not qualify. It then keeps only DetailPtr and can still enter the list through
            // qualifying condiments. With a trigger group, a parent outside the group is rejected.
            bool isDiscountable = MenuItemIsToBeDiscounted(parent, miGroup);
            if (!(isDiscountable || discountsParent))
            {
                //  discount applies to the parent's family & 2. the parent failed the family filter
                return;
            }
            
            var miSpec = new DiscountMenuItem {DetailPtr = parent};

            // A qualifying parent's amount is what remains after prior discounts. A
            // condiments-only allocation then zeroes that parent amount but keeps the entry so its
            // condiments can count.
            if (isDiscountable)
            {
                miSpec = GetRemainingDiscountable(parent);
            }

            if(DiscountAwardAllocation.CondimentsOnlyDiscount == DiscInfo.Def.AwardAllocation)
            {
                miSpec.DiscountableAmount = 0;
            }

            // With no specific condiment, any eligible condiments of the parent may be added; with
            // one, only that condiment is tried.
            if (condiment == null)
            {
                OptionallyAddParentsCondimentsToList(parent, miGroup, miSpec);
            }
            else
            {
                AddCondimentToDiscountableList(condiment, miSpec);
            }

            // only add discountables.
            if (miSpec.DiscountableAmountIncludingCondiments != 0)
            {
                DiscountableAmount += miSpec.DiscountableAmountIncludingCondiments;
                DiscountableList.Add(miSpec);
            }
        }

        private void OptionallyAddParentsCondimentsToList(
            DbMenuItemDetail        parent,
            DbMenuItemGroup         miGroup,
            DiscountMenuItem        miSpec)
        {
            // Condiments are considered only when DiscountAppliesToCondiments allows it for this
            // allocation and parent. The flattened list includes nested condiments, and voided or
            // zero-priced ones are skipped.
            if (DETransactionMenuItem.DiscountAppliesToCondiments(DiscInfo.Def.AwardAllocation, parent))
            {
                if (null == miSpec.DetailPtr)
                {
                    return;
                }

                List<DbMenuItemDetail> condList = (miSpec.DetailPtr as CheckDetailItem).GetFlattenedCondiments();

                foreach (DbMenuItemDetail cond in condList)
                {
                    if (cond.LineNumVoid || cond.Total == 0)
                    {
                        continue;
                    }

                    // early out if item can't have a discount
                    if (!CondimentCanHaveDiscount(cond, DiscInfo.Def.AwardAllocation))
                    {
                        continue;
                    }

                    bool addThisOne = true; // assume it qualifies.

                    // ask MIG for this specific condiment.
                    if (miGroup != null && miGroup.Detail != null)
                    {
                        foreach (Elmetor.PosCore.DataStore.DbRecords.DbMenuItemGroupDetail dbMIGDtl in miGroup.Detail)
                        {
                            if (dbMIGDtl.Exclude && dbMIGDtl.Contains(cond))
                            {
                                addThisOne = false;
                                break;
                            }
                        }
                    }
                    else // behavior for a discount without MIG.
                    {
                        addThisOne = MenuItemIsToBeDiscounted(cond, miGroup);
                    }

                    if (addThisOne)
                    {
                        AddCondimentToDiscountableList(miSpec, cond);
                    }
                }
            }
        }

        private void AddCondimentToDiscountableList(DbMenuItemDetail condiment, DiscountMenuItem miSpec)
        {
            // For allocations other than CondimentsAssociated, ParentDiscount and
            // CondimentsSeparately, discounting a single condiment forgives the parent:
            // IgnoreParent is set and the parent amount is zeroed, so only the condiment's amount
            // counts.
            if(DiscountAwardAllocation.CondimentsAssociated != DiscInfo.Def.AwardAllocation && 
                DiscountAwardAllocation.ParentDiscount != DiscInfo.Def.AwardAllocation && 
                DiscountAwardAllocation.CondimentsSeparately != DiscInfo.Def.AwardAllocation)
            {
                // Condiment discount, parent forgiven.
                miSpec.IgnoreParent = true;
                miSpec.DiscountableAmount = 0;
            }

            // The trigger group is read from the data store here instead of being passed in. With
            // a group, its exclusion entries decide; without one, the condiment's itemizer index
            // must be nonzero and set in the definition's DiscItemizers.
            DbMenuItemGroup miGroup = DS.ReadMenuItemGroupByNum(DiscInfo.Def.TriggerMenuItemGroupObjNum);
            
            bool addThisOne = true;
            
            // ask MIG for this specific condiment.
            if (miGroup != null && miGroup.Detail != null)
            {
                foreach (Elmetor.PosCore.DataStore.DbRecords.DbMenuItemGroupDetail dbMIGDtl in miGroup.Detail)
                {
                    if (dbMIGDtl.Exclude && dbMIGDtl.Contains(condiment))
                    {
                        addThisOne = false;
                        break;
                    }
                }
            }
            else // discount throughout; honor discount itemizers.
            {
                int itemizerBit = condiment.DscntItmzrIndex;
                if (null != DiscInfo && null != DiscInfo.Def && 0 != itemizerBit)
                {
                    Elmetor.PosCore.DataStore.DbRecords.DiscountItemizers list = DiscInfo.Def.DiscItemizers;
                    addThisOne = list.CheckBit(itemizerBit);
                }
                else 
                {
                    addThisOne = false;
                }
            }

            if (addThisOne && CondimentCanHaveDiscount(condiment, DiscInfo.Def.AwardAllocation))
            {
                AddCondimentToDiscountableList(miSpec, condiment);
            }
        }

        private void AddCondimentToDiscountableList(
            DiscountMenuItem            parentMiSpec,
            DbMenuItemDetail            cond)
        {
            // Only condiments that pass AmountGreaterThanZero are added, and their amounts
            // accumulate into the parent entry's CondimentDiscountableAmount.
            DiscountMenuItem condiment = GetRemainingDiscountable(cond);

            if (condiment.AmountGreaterThanZero)
            {
                parentMiSpec.CondimentDiscountableAmount += condiment.DiscountableAmount;
                parentMiSpec.Condiments.Add(condiment);
            }
        }

        /// <summary>
        /// does the condiment qualify for this award application?
        /// </summary>
        private bool CondimentCanHaveDiscount(
            DbMenuItemDetail            condiment,
            DiscountAwardAllocation     awardApplication)
        {
            // Every allocation except CondimentsAssociated accepts any condiment.
            // CondimentsAssociated accepts only the condiment that is the current child of the
            // current parent.
            return (DiscountAwardAllocation.CondimentsAssociated != awardApplication
                    || (condiment.ParentDetailLink == CS.CurrentParentItem && condiment.DetailLink == CS.CurrentChildItem));
        }

        private bool MenuItemIsToBeDiscounted(
            DbMenuItemDetail miDtl,
            DbMenuItemGroup miGroup)
        {
            // ask MenuItemGroup if specific menu is qualified for discount?
            if (DiscInfo.Def.TriggerMenuItemGroupObjNum > 0)
            {
                // With a trigger group configured, a missing group rejects the item; otherwise
                // DEDatabase decides membership against the trigger group and the separately read
                // condiment trigger group. Without a trigger group, the item's itemizer index must
                // be positive and set in DiscItemizers.
                if (null == miGroup)
                {
                    return false;
                }

                DbMenuItemGroup exgroup = DS.ReadMenuItemGroupByNum(DiscInfo.Def.TrggrCndmntMenuItmGrpObjNum);
                decimal alternatePrice = 0;
                return DEDatabase.MenuItemAndCondimentInTriggerMenuItemGroup(miDtl, DiscInfo.Def, miGroup, exgroup, ref alternatePrice);
            }

            return (miDtl.DscntItmzrIndex > 0 && DiscInfo.Def.DiscItemizers.CheckBit(miDtl.DscntItmzrIndex));
        }

        /// <summary>
        /// Gets the remaining discountable amount after removing discounts that can't discount this one, too.
        /// </summary>
        protected DiscountMenuItem GetRemainingDiscountable(DbMenuItemDetail dtl)
        {
            return GetRemainingDiscountable(CS, DiscInfo.Def, DiscInfo.Taxes.Taxes, dtl);
        }

        /// <summary>
        /// Gets the remaining discountable amount after removing discounts that can't discount this one, too.
        /// </summary>
        internal static DiscountMenuItem GetRemainingDiscountable(CheckSession CS, DbDiscount discountDef, TaxRates discountTaxRates, DbMenuItemDetail dtl)
        {
            // The remaining amount starts at the item total. When the item carries inclusive tax
            // but its rate is not active for this discount, that tax is taken out, so Total 10.00
            // with InclusiveTax 1.00 starts at 9.00.
            decimal price = dtl.Total;
            decimal modifiableInclTax = 0;

            var itemInclusiveTaxRateActive = false;
            var itemIsIncludesTax = dtl.InclusiveTax != 0;
            var rateObjectNumber = dtl.InclusiveTaxRate;
            var inclusiveTax = dtl.InclusiveTax;

            if (rateObjectNumber > 0)
            {
                itemInclusiveTaxRateActive = discountTaxRates.RateIsActive(rateObjectNumber);
            }

            if (itemIsIncludesTax)
            {
                if (!itemInclusiveTaxRateActive)
                {
                    price -= inclusiveTax;
                }
            }

            // RemainingInclTax starts at the full inclusive tax and drops by the InclusiveTax of
            // each prior allocation processed.
            modifiableInclTax = inclusiveTax;

            // pull out all discounts except the one we're caculating for.
            List<DiscountAllocationPlus> priorDscList;
            CS.GuestCheck.FindApplicableDiscounts(dtl, out priorDscList);

            // Without a list of prior discounts, the result is a DiscountMenuItem built with its
            // parameterless constructor.
            if (priorDscList == null)
            {
                return new DiscountMenuItem();
            }

            foreach (DiscountAllocationPlus priorDsc in priorDscList)
            {
                if (!CanDiscountSameItem(CS.OpsProc.DataStore, discountDef, priorDsc.DscntID))
                {
                    // A prior discount that is item-exclusive with this one zeroes the price. The
                    // loop stops here, so later discounts can't push it below zero.
                    price = 0;
                    break;
                }

                // Each prior allocation total is subtracted. Tax adjustments then follow the rate
                // state: with an active rate, tax that a prior allocation left out is added back,
                // and with an inactive rate, tax that a prior allocation included is taken out as
                // well.
                price -= priorDsc.Allocation.Total;

                if (itemIsIncludesTax)
                {
                    if (itemInclusiveTaxRateActive)
                    {
                        if (!priorDsc.Allocation.IncludesMenuItemTax)
                        {
                            price += priorDsc.Allocation.InclusiveTax;
                        }
                    }
                    else
                    {
                        if (priorDsc.Allocation.IncludesMenuItemTax)
                        {
                            price -= priorDsc.Allocation.InclusiveTax;
                        }
                    }
                }

                modifiableInclTax -= priorDsc.Allocation.InclusiveTax;
            }

            return new DiscountMenuItem(dtl) 
            {
                DiscountableAmount = price, 
                RemainingInclTax = modifiableInclTax,
                DiscountForgivesInclusiveTax = itemInclusiveTaxRateActive
            };
        }

        internal static bool CanDiscountSameItem(Elmetor.PosCore.DataStore.DataStoreClient DS, DbDiscount discount1, DscntID dscntId)
        {
            // The other definition is read by ID and the pair is compared for item exclusivity;
            // definitions that are not item-exclusive can stack on the same item.
            DbDiscount discount2 = DS.ReadDiscountByID(dscntId);

            return !discount1.AreItemExclusive(discount2);
        }

        /// <summary>
        /// Check that the current discount is valid for the current menu level.
        /// </summary>
        /// <param name="dscDef"></param>
        protected CommandResult CheckDiscountMenuLevels(DbDiscount dscDef)
        {
            // The active main level's bit must be set in MainLevels, and the active sub level's
            // bit in SubLevels. The main-level error is reported first when both fail.
            if (!dscDef.MainLevels.CheckBit(CS.ActiveMainLevel))
            {
                return new CommandResult(EErrorIds.ChkDscNotForMenuLvl);
            }

            if (!dscDef.SubLevels.CheckBit(CS.ActiveSubLevel))
            {
                return new CommandResult(EErrorIds.ChkDscNotForSubLvl);
            }

            return CommandResult.Success;
        }

        public CommandResult CheckDirectVoidPrivileges()
        {
            if (CS.TF_TRANS_VOID)
            {
                return CommandResult.Success;
            }

            return CommandResult.Success;
        }
    }
}
