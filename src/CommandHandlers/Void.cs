/*
 * Runs the Void command on a guest check: with nothing selected it toggles void mode, and with a
 * selection it checks and voids menu items, condiments, discounts, fees or tenders. RunCommand
 * resolves the selected parent and child lines and routes to VoidWithNoSelections or
 * VoidWithSelections. These chain combo-meal checks, tender-order checks, per-type voidability
 * checks, privilege prompts and a void count, then void through mVoider. Voidability results are
 * cached per instance. Item discounts that would drop below their minimum are gathered during the
 * checks and voided with the item unless approved. Static helpers serve void-reason lookups,
 * authorization recording and parent-existence checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Void;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations;
using Elmetor.Ops.Input;
using Elmetor.Ops.ComboMeal;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Common;
using Elmetor.Payment;
using Elmetor.PosCore.Extensibility;
using Elmetor.Ops.Common;
using Elmetor.EGatewayHandlerCommon;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// The handler keeps per-instance state shared between its checks and the void itself: the
    /// voidable-line cache, the discounts queued for approval or void, and mVoider. RunCommand
    /// replaces mVoider on each run, and its Data collects the authorizing employee and the void
    /// reason.
    /// </summary>
    internal class Void : VoidBase
    {
        /// <summary>
        /// Returning true lets Void run while void mode is already on, which VoidWithNoSelections
        /// relies on to clear the mode or fall through to LastItemVoid.
        /// </summary>
        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        /// <summary>
        /// Void must also run with no open transaction, since pressing it with nothing selected
        /// only sets or clears the void-mode line flag.
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            ulong testBits = TestTransIdleCcRequired;
            if (CS.ComboMeal.IsActive) // do not do check if we're in the middle of combo creation...
            {
                // XOR flips the combo-inactive and condiment-required bits, so when
                // TestTransIdleCcRequired contains them they are dropped and Void can remove parts
                // of a combo that is still being built.
                testBits = testBits ^ (TestComboMealInactive | TestCondimentRequired);
            }

            CommandResult commandResult = TestState(testBits);
            if (commandResult.IsFailed)
                return commandResult;

            // In waste mode a void needs a selected parent; a CurrentParentItem of 0 means nothing
            // is selected, and the command is refused before RunCommand is reached.
            if (CS.GuestCheck.IsWasteActive)
            {
                if (CS.CurrentParentItem.Equals(0))
                {
                    return new CommandResult(EErrorIds.WasteCannotOperateOnResult);
                }
            }

            return CommandResult.Success;
        }
        /// <summary>
        /// Resolves the selection and voids it. On success it then moves the selection, resets the
        /// card-required flag and raises the selected-item event. The follow-up steps run
        /// afterwards in a fixed order: the payment flag on reopened checks, the PCD update, combo
        /// recognition, the popup condiment page and the fulfillment-fee flag. Some of them run
        /// only on success.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            OpsLogger.LogDetailFlow(() => "Void: starting");
            // A fresh Voider is made on every run, so the authorizing employee and void reason
            // gathered in mVoider.Data never carry over from one void to the next.
            mVoider = new Voider(this, OpsVoidReason.Void);

            // CurrentParentItem is a detail link; a null result means nothing on the check is
            // selected, which leads to the void-mode toggle path below.
            var selectedDetail = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem);
            var selectedSubDtlExists = selectedDetail != null;

            OP.ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(true, selectedSubDtlExists); // we are clearing the current selection, so use item deselect if needed

            if (selectedDetail == null)
            {
                return VoidWithNoSelections();
            }

            // is there a selection being voided from within a parent
            // note: combo meal logic is based on these 2 selections being this way
            //       if this changes from what is expected, combo meal logic may need 
            //       to change as well
            Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem selectedSubDetail = null;
            // Parent and child links are equal when only a top-level line is selected. A different
            // child link means a line under the parent was picked, such as a condiment, combo
            // part, item discount or fee.
            if (CS.CurrentParentItem != CS.CurrentChildItem)
            {
                selectedSubDetail = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentChildItem);
            }

            // The three as-casts split the sub-selection by type. At most one is non-null, and all
            // three are null when there is no sub-selection or it is of another type.
            CommandResult result = VoidWithSelections(selectedDetail, selectedSubDetail as DbMenuItemDetail, selectedSubDetail as DbDiscountDetail, selectedSubDetail as DbServiceChargeDetail);

            // On success the selection steps up one level. A voided child leaves its parent
            // selected, and a voided parent clears the selection. The flag then asks the context
            // to refresh the on-screen selected item.
            if (result.IsSuccess)
            {
                if (selectedSubDetail != null)
                {
                    CS.CurrentChildItem = CS.CurrentParentItem;
                }
                else
                {
                    CS.CurrentParentItem = 0;
                }
                CS.OpsProc.OpsContext.UpdateCurrentSelectedItem = true;

                ResetTenderRequired();

                OpsLogger.LogDetailFlow(() => "Void: raising OpsItemSelectedEvent");
                OP.RaiseEvent(new OpsItemSelectedEventArgs());
            }

            // Runs whatever the result, so the reopened check's payment flag matches the detail
            // after a void that may have removed a tender.
            if (CS.GuestCheck.TF_REOPENED_CHECK)
            {
                CS.GuestCheck.CheckForPaymentOnCheck();
            }

            if (result.IsSuccess)
            {
                CS.UpdatePCD(false);
            }

            // Combo recognition reruns only when a non-condiment part of a defined combo was
            // targeted, since removing a part may change which combo the remaining items form. It
            // runs even when the void failed.
            if (IsPartOfDefinedComboMeal(selectedDetail, selectedSubDetail))
            {
                AutoComboRecognition.RunAutoComboCheckIfNeeded(OP, true);
            }

            // After a successful void, a menu item left incomplete may bring its popup page back;
            // ShowPopupCondimentOrdererIfRequired acts only when such a page is active for the
            // current parent.
            if (result.IsSuccess)
            {
                ShowPopupCondimentOrdererIfRequired(selectedDetail);
            }

            // The fulfillment-fee flag is set whenever the selected line is a fulfillment-method
            // fee, independent of the void result.
            if (selectedDetail is DbServiceChargeDetail)
            {
                DbServiceChargeDetail selFee = selectedDetail as DbServiceChargeDetail;
                if (selFee != null && selFee.FulfillmentMethodFee)
                {
                    CS.GuestCheck.FulfillmentMethodFeeVoided = true;
                }
            }

            OpsLogger.LogDetailFlow(() => "Void: finished");
            return result;
        }
        /// <summary>
        /// Clears the card-required transaction flag once the flattened check detail holds no
        /// service-charge line; any service charge found leaves the flag as it is.
        /// </summary>
        private void ResetTenderRequired()
        {
            bool isOtherSvcAdded = false;
            foreach (Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem item in CS.GuestCheck.Detail.GetFlattenedList())
            {
                if (item is DbServiceChargeDetail)
                {
                    isOtherSvcAdded = true;
                }
            }
            if (!isOtherSvcAdded)
            {
                CS.TF_CC_REQUIRED = false;
            }
        }

        /// <summary>
        /// True only when both selections are menu items, the parent belongs to a combo and the
        /// child is not a condiment. The combo definition read by the parent's menu item number
        /// must also be a defined combo meal. A null child or a selection that is not a menu item
        /// gives false.
        /// </summary>
        private bool IsPartOfDefinedComboMeal(Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem selectedDetail, Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem selectedSubDetail)
        {
            if (selectedDetail is DbMenuItemDetail && selectedSubDetail is DbMenuItemDetail)
            {
                DbMenuItemDetail miDtl = selectedDetail as DbMenuItemDetail;
                DbMenuItemDetail miChildDtl = selectedSubDetail as DbMenuItemDetail;

                if (miDtl.IsPartOfComboMeal && !miChildDtl.Cndmnt)
                {
                    DbCombo combo = ComboMealsHelper.ReadComboDefByMi(miDtl.MiObjNum, OP);
                    if (combo != null && combo.DefinedComboMeal)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// CS.GetCurrentParentPopupPageObjNum returns the popup page tied to the current parent; a
        /// value of 0 or below means none, and nothing is shown. Otherwise the page is redisplayed
        /// only when MICompleteness reports the item incomplete.
        /// </summary>
        private void ShowPopupCondimentOrdererIfRequired(Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem selectedDetail)
        {
            if (selectedDetail is DbMenuItemDetail)
            {
                DbMenuItemDetail miDtl = selectedDetail as DbMenuItemDetail;
                DbMenuItemClass miClass;

                int activePopupPageObjectNum = CS.GetCurrentParentPopupPageObjNum(false, out miClass);
                if (activePopupPageObjectNum > 0)
                {
                    if (!MICompleteness.IsItemComplete(OP, miDtl, true).IsSuccess)
                    {
                        OP.ApplicationContext.DisplayPopupPage(activePopupPageObjectNum, true);
                    }
                }
            }
        }

        /// <summary>
        /// Three cases apply with nothing selected. With void mode off it is turned on, unless the
        /// check's totals are not to be posted, which is refused. With void mode on and an empty
        /// detail it is turned off. With void mode on and detail present the call goes to
        /// LastItemVoid.
        /// </summary>
        private CommandResult VoidWithNoSelections()
        {
            if (CS.LineFlags.TF_VOID == false)
            {
                // Set void mode
                OpsLogger.LogDetailFlow(() => "Void: setting void state");
                if (CS.GuestCheck.DoNotPostTtl)
                {
                    return new CommandResult(EErrorIds.NoVoidOnCompletedCheck);
                }
                CS.LineFlags.TF_VOID = true;
                // Returning to AssembleLine lets the next item entry be taken as a void line while
                // TF_VOID stays set.
                TransState = ETransState.AssembleLine;
                OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, EActionIds.VoidModeEnter);
                return CommandResult.Success;

            }
            else if (CS.LineFlags.TF_VOID == true && CS.GuestCheck.Detail.Count == 0)
            {
                // Clear void mode
                OpsLogger.LogDetailFlow(() => "Void: clearing void state");
                CS.LineFlags.TF_VOID = false;
                OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, EActionIds.VoidModeClear);
                return CommandResult.Success;
            }
            else
            {
                return LastItemVoid();
            }
        }
        /// <summary>
        /// Only clears void mode and records the VoidModeClear action; no detail line is changed.
        /// </summary>
        private CommandResult LastItemVoid()
        {
            OpsLogger.LogDetailFlow(() => "Void: last item void");
            CS.LineFlags.TF_VOID = false;
            OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, EActionIds.VoidModeClear);
            return CommandResult.Success;
        }
        /// <summary>
        /// Last-item void of a menu item. Allowed condiments go through
        /// MenuItemOrderer.VoidCondiment and combo parts through ComboMealsLastItemVoider. Anything
        /// else is error-corrected with ErrorCorrectAll(…, true), then the check detail is
        /// re-sorted.
        /// </summary>
        private CommandResult LastItemMenuItemVoid(Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail miDtl)
        {
            if (miDtl.IsAllowedCondiment)
            {
                return MenuItemOrderer.VoidCondiment(OP, KeyboardData, miDtl);
            }
            else if (miDtl.IsPartOfComboMeal)
            {
                return ComboMealsLastItemVoider.ComboItemVoid(OP, miDtl);
            }
            else
            {
                mVoider.ErrorCorrectAll(miDtl, true);
                CS.SortCheckDetail();
                return CommandResult.Success;
            }
        }
        /// <summary>
        /// Automatic discounts are refused here; manual ones are error-corrected and the detail
        /// re-sorted, the same way as the service-charge case below.
        /// </summary>
        private CommandResult LastItemDiscountVoid(Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail item)
        {
            if (item.AutoDiscount)
            {
                return new CommandResult(EErrorIds.LastItemNotVoidable);
            }
            mVoider.ErrorCorrectAll(item, true);
            CS.SortCheckDetail();
            return CommandResult.Success;
        }
        private CommandResult LastItemServiceChargeVoid(Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeDetail item)
        {
            mVoider.ErrorCorrectAll(item, true);
            CS.SortCheckDetail();
            return CommandResult.Success;
        }
        /// <summary>
        /// Tender and extensibility lines are never voidable as a last item; both methods always
        /// answer LastItemNotVoidable.
        /// </summary>
        private CommandResult LastItemTenderMediaVoid(Elmetor.PosCore.DataStore.DbRecords.DbTenderMediaDetail item)
        {
            return new CommandResult(EErrorIds.LastItemNotVoidable);
        }
        private CommandResult LastItemExtensibilityDataVoid(DbExtensibilityDataDetail item)
        {
            return new CommandResult(EErrorIds.LastItemNotVoidable);
        }
        /// <summary>
        /// Voids a selected line, or a sub-selection under it, after a fixed order of gates: line
        /// mode flags, lines flagged LineNumVoid, combo checks, sorted-entry lookup, consolidation,
        /// optional confirmation, tender ordering, voidability and privileges. Condiment, discount,
        /// fee and combo-placeholder sub-selections leave early through their own methods.
        /// Everything else builds a void list from the sorted entry, voids sub-items and then the
        /// items, then any change line. Fire-now routing and the LastAction record follow.
        /// </summary>
        private CommandResult VoidWithSelections(Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem selectedDetail, DbMenuItemDetail childMenuItem, DbDiscountDetail itemDiscount, DbServiceChargeDetail fee)
        {
            OpsLogger.LogDetailFlow(() => "Void: have selected item to void");
            if (CS.LineFlags.TF_AT_QTY)
            {
                return new CommandResult(EErrorIds.ModeError); // Command not valid at quantity
            }
            else if (CS.LineFlags.TF_AT_DISP)
            {
                // let's make this look like nothing happened, not even the clearing of the Disp state, so no Qty or most recent item blue color remain
                // can't use ProcessResult, since command handle only saves new state when success or cancelled
                CS.LineFlags.TF_AT_DISP = false;
                return new CommandResult(EErrorIds.NoVoidAtDispenserError); // Cannot void dispensers
            }
            // A selected line flagged LineNumVoid is refused here; the same flag makes VoidTheItem
            // skip a line and stops GetVoidList.
            if (selectedDetail.LineNumVoid)
            {
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }

            // Remove temporary discount allocations.
            CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();

            DbMenuItemDetail selectedMiDetail = selectedDetail as DbMenuItemDetail;
            MenuItemInstanceData placeholderMiData = null;
            // ComboMealChecks may return placeholder data when a combo main or side can be swapped
            // for its placeholder; a non-null value is used further down to replace the part
            // instead of voiding it.
            CommandResult result = ComboMealChecks(selectedMiDetail, childMenuItem, out placeholderMiData, fee);
            if (result.IsFailed)
            {
                return result;
            }

            // Voiding works on the sorted entry that groups matching lines, so the count and the
            // discount and fee lists come from the entry rather than from the single detail line.
            SortedDetailBase entry = CS.SortedDetail.FindEntry(selectedDetail);
            if (entry == null)
            {
                // If a child was selected but the parent no longer exists, see if we can find the child elsewhere.
                if ((childMenuItem != null || fee != null)
                    && selectedDetail.Parent != null
                    && selectedDetail.Parent is DbMenuItemDetail)
                {
                    entry = CS.SortedDetail.FindEntry(selectedDetail.Parent);
                }
            }
            if (entry == null)
            {
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }
            // A consolidated sorted entry is refused; the check here comes before any confirmation
            // or tender test.
            if (entry.Consolidated)
            {
                return new CommandResult(EErrorIds.NoVoidOfConsolidatedItem);
            }

            // With the revenue center's void/edit confirmation option on, declining the question
            // cancels the whole command before anything is changed.
            if (CS.RvcParm.Confirm.ConfirmVoidEdit)
            {
                if (OP.AskQuestion(EConfirmIds.VoidEditConfirmation) == false)
                {
                    return CommandResult.Cancelled;
                }
            }

            // if this is a check or item discount capture it here.
            DbDiscountDetail selectedDscDetail = selectedDetail as DbDiscountDetail;

            // if this is a tender capture it here.
            DbTenderMediaDetail selectedTenderDetail = selectedDetail as DbTenderMediaDetail;
            DbTenderMediaDetail changeDetail = null;
            // While change is on the check only a tender passes this gate; the returned change
            // line is voided after the tender itself, near the end of this method.
            result = MustVoidChangeEntryIfExists(selectedTenderDetail, out changeDetail);
            if (result.IsFailed)
            {
                return result;
            }

            // Discount selections skip the payment gate, so a discount can still be voided on a
            // check carrying payments. Any other selection must then be a payment tender.
            if (selectedDscDetail == null)
            {
                result = MustVoidPaymentEntryIfExists(selectedTenderDetail);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            // Checks target the sub-selection when one of the three typed casts is non-null, else
            // the selected parent line. The assignments give a fee priority, then a child menu
            // item, then an item discount.
            CheckDetailItem selecteDetailForChecks = childMenuItem !=null? childMenuItem: itemDiscount;
            selecteDetailForChecks = fee !=null ? fee: selecteDetailForChecks;
            selecteDetailForChecks = selecteDetailForChecks != null ? selecteDetailForChecks: selectedDetail;
            result = ItemVoidable(selecteDetailForChecks);
            if (result.IsFailed)
            {
                return result;
            }

            // if this is a child entry check if we're dealing with a condiment or perhaps a discount or service charge
            bool selectedForCondiment = childMenuItem != null && childMenuItem.IsACondiment;
            // A combo main or side that is not a condiment can only be removed by swapping it for
            // its placeholder; without placeholder data it is refused.
            if (childMenuItem != null && childMenuItem.IsComboMealMainOrSide && !selectedForCondiment && placeholderMiData == null)
            {
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }

            // Sub-selections of these four kinds need the void privileges of the sub-line itself.
            // They are finished by their own methods and never reach the count and void-list logic
            // below.
            if (placeholderMiData != null || selectedForCondiment || itemDiscount != null || fee != null)
            {
                result = CheckVoidPriviliges(selecteDetailForChecks);
                if (result.IsFailed)
                {
                    return result;
                }

                // a MIF/MIS was selected, bypass some checks and keep going they're ok...
                if (placeholderMiData != null)
                {
                    return ComboMealsHelper.ReplaceWithPlaceholder(OP, childMenuItem, placeholderMiData);
                }
                else if (selectedForCondiment)
                {
                    return VoidCondiment(selectedDetail, childMenuItem);
                }
                else if (itemDiscount != null)
                {
                    return VoidDiscount(selectedDetail, itemDiscount);
                }
                else if (fee != null)
                {
                    return VoidFee(selectedDetail, fee);
                }
            }

            int voidCount;
            // A keyed quantity wins. With none, the operator is asked when the entry holds more
            // than one. If the count is still 0, the whole entry is voided. Example: entry count 3
            // with no keyed value, operator enters 2, voidCount is 2. Keyed 5 against count 3
            // fails with VoidCountInvalid.
            result = GetVoidCount(out voidCount);
            if (result.IsFailed)
            {
                return result;
            }

            if (voidCount == 0)
            {
                // Math.Abs is used because sorted entries can carry negative counts, as with the
                // shared sales types counted in GetVoidList.
                result = GetVoidCountFromUser(Math.Abs(entry.Count), out voidCount);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            if (voidCount == 0)
            {
                voidCount = Math.Abs(entry.Count);
            }

            if (voidCount > Math.Abs(entry.Count))
            {
                return new CommandResult(EErrorIds.VoidCountInvalid);
            }

            List<CheckDetailItem> voidList, voidSubList;
            // voidList receives the entry's voidable lines; voidSubList receives its item
            // discounts and fees, which are voided before the lines.
            GetVoidList(entry, voidCount, out voidList, out voidSubList);
            // The discounts found by the last CheckManualDiscountsCanStayInCheck run that the
            // operator did not approve would fall below their minimum after this void. They are
            // voided together with the item if ItemVoidable allows it, and any refusal stops the
            // whole void.
            foreach (DbDiscountDetail discount in mdiscountItemsToApproveOrVoid)
            {
                if (!discount.ApprovedAtMinAmountCheck)
                {
                    CommandResult itemResult = ItemVoidable(discount);
                    if (itemResult.IsSuccess)
                    {
                        voidSubList.Add(discount);
                    }
                    else
                    {
                        return itemResult;
                    }
                }
            }

            OpsLogger.LogDetailFlow(() => String.Format("Void: {0} items to void", voidList.Count));
            if (voidList.Count == 0)
            {
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }

            // Privileges and the void reason are asked once, with the first line of the void list
            // standing for the whole entry.
            result = CheckVoidPriviliges(voidList[0]);
            if (result.IsFailed)
            {
                return result;
            }
            // No reason code is prompted in waste mode or in test mode.
            if (!CS.GuestCheck.IsWasteActive && !IsInTestMode)
            {
                result = GetVoidReasonCode(voidList[0]);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            // Sub-items go first, so discounts and fees on the entry are voided before the lines
            // they belong to; a failure here leaves the lines untouched.
            result = VoidSubItems(voidSubList);
            if (result.IsFailed)
            {
                return result;
            }

            result = VoidTheItem(voidList, voidCount);
            if (result.IsFailed)
            {
                return result;
            }

            // The change line found by MustVoidChangeEntryIfExists is voided as a single line by
            // reusing voidList. From here on voidList holds only the change line, and that is what
            // VoidFireNowItems then receives.
            if (changeDetail != null)
            {
                OpsLogger.LogDetailFlow(() => "Void: voiding change detail");
                voidList.Clear();
                voidList.Add(changeDetail);
                result = VoidTheItem(voidList, 1);
            }

            // Acts only for lines rung with a fire-now tender.
            VoidFireNowItems(selectedDetail, voidList);

            // set this to true so that after processing the child command that
            // this command calls, it will know whether it needs to recalculate
            // the totals - it has to be done after the child command or calculating
            // the totals (with the voided entries still in the CheckDetail) will tell
            // the tender commands that we still have an amount due...
            mCalculateTotalsAndSort = true;

            // does the ref_tm_actions of the last void command
            RunPostCommandNow();

            // LastAction is built from a copy, so setting its count to voidCount leaves the real
            // line unchanged, and for multi-line names only the first line is kept. Example: a
            // name holding one Environment.NewLine splits into two parts, and the copy shows just
            // the first.
            var deepCopyOfEntry = CreateCopy(selectedDetail);
            deepCopyOfEntry.SetCount(voidCount);
            if (!string.IsNullOrEmpty(deepCopyOfEntry.Name.ToString()))
            {
                string[] nameArray = deepCopyOfEntry.Name.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.None); // Use environment.newline, since those (all?) are used in Cashier Name property
                if (nameArray.Count().Equals(1) == false)
                {
                    deepCopyOfEntry.Name = new DbStringEntry(nameArray[0]);
                }
            }
            OP.LastAction = new Elmetor.Ops.State.ActionVoid(OP.Text, deepCopyOfEntry, CS.BaseCurrencyDp, OP.OpsNumberFormatInfo);

            // A change entry that could not be voided is reported, after the totals of the tender
            // already voided are brought up to date.
            return result;
        }

        /// <summary>
        /// Runs when the voided line was rung with a fire-now tender and the void list is
        /// non-empty. Void entries whose VoidLink matches a voided line's DetailLink are collected.
        /// Every other active current-round parent menu item is held temporarily. The tender media
        /// command then runs with TF_FIRE_NOW_TMED set, and the holds are released afterwards.
        /// </summary>
        private void VoidFireNowItems(Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem selectedDetail, List<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem> voidList)
        {
            if (selectedDetail.FireNowTenderMediaID > 0 && voidList != null && voidList.Count > 0)
            {
                List<int> voidDetailLinks = voidList.Select(v => v.DetailLink).ToList();
                var voidDetails = CS.GuestCheck.Detail.GetDetailList().Where(item => item.Void && voidDetailLinks.Contains(item.VoidLink)).ToList();
                var parentsHeld = CS.GuestCheck.Detail.GetActiveCurrentRoundParentList().Where(item => voidDetails.Contains(item) == false).ToList();
                foreach (var parentHeld in parentsHeld.Where(mi => (mi is DbMenuItemDetail) && mi.IsParentItem))
                {
                    //Ensures that the tender media is firing the correct stations
                    (parentHeld as DbMenuItemDetail).SetItemTemporaryHold(true);
                }

                CS.LineFlags.TF_FIRE_NOW_TMED = true;
                TenderMedia tmCmd = new TenderMedia();
                // CopyInitialStateTo and CopyFinalStateFrom wrap the nested TenderMedia run, so it
                // starts from this command's state and its changes come back into this command.
                CopyInitialStateTo(tmCmd);
                tmCmd.InitiatingCommand = new OpsCommand(OpsCommandType.TenderMedia);
                tmCmd.InitiatingCommand.Number = selectedDetail.FireNowTenderMediaID;
                tmCmd.Run();
                CopyFinalStateFrom(tmCmd);

                foreach (var parentHeld in parentsHeld.Where(mi => (mi is DbMenuItemDetail) && mi.IsParentItem))
                {
                    (parentHeld as DbMenuItemDetail).SetItemTemporaryHold(false);
                }
            }
        }

        /// <summary>
        /// Returns Success early for a parent that is not in a combo (unless a combo is being
        /// built), for condiment sub-selections and for fees. For other combo selections the void
        /// privilege of the target is checked first. A placeholder from GetPlaceholderData then
        /// lets the part be replaced; otherwise ComboMealLastItemVoidCheck decides.
        /// </summary>
        private CommandResult ComboMealChecks(
            DbMenuItemDetail parentMiDtl,
            DbMenuItemDetail selectedSubItem,
            out MenuItemInstanceData placeholderMiData,
            DbServiceChargeDetail selectedFee)
        {
            placeholderMiData = null;
            if (parentMiDtl == null || !parentMiDtl.IsPartOfComboMeal)
            {
                if (CS.ComboMeal.IsActive)
                {
                    return new CommandResult(EErrorIds.ComboMealTicketProgressError);
                }

                return CommandResult.Success;
            }
            if (selectedSubItem != null && selectedSubItem.Cndmnt)
            {
                return CommandResult.Success; // allow for condiment void within combo meal
            }
            if (selectedFee != null)
            {
                return CommandResult.Success; // allow for service charge void within combo...
            }
            DbMenuItemDetail selectedDetail = selectedSubItem != null ? selectedSubItem : parentMiDtl;
            CommandResult statusPriviliges = CheckVoidPriviliges(selectedDetail);
            if (statusPriviliges.IsFailed)
            {
                return statusPriviliges;
            }

            // The out value is reset to null when no placeholder is usable, so the caller never
            // acts on data from a lookup that returned false.
            if (ComboMealsHelper.GetPlaceholderData(OP, selectedSubItem, out placeholderMiData) && placeholderMiData != null)
            {
                return CommandResult.Success;
            }
            placeholderMiData = null;

            return ComboMealLastItemVoidCheck(parentMiDtl, selectedSubItem);
        }

        /// <summary>
        /// Decides whether a combo part may be removed directly. A previous-round parent may only
        /// be voided whole. In the current round, a main item or sub-item that is the last item on
        /// the check is voided at once through LastItemMenuItemVoid; for a sub-item, success is
        /// turned into Cancelled so the caller stops. Sub types that are not voidable and
        /// required-condition combo parts are refused. Nothing passes while a combo is being built.
        /// </summary>
        private CommandResult ComboMealLastItemVoidCheck(DbMenuItemDetail parentMiDtl, DbMenuItemDetail selectedSubItem)
        {
            // previous round is only place that can match here for main item level void
            if (parentMiDtl.PrevRnd)
            {
                // if prev rnd, only the main item may be deleted
                if (selectedSubItem == null)
                {
                    return CommandResult.Success;
                }
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }
            
            // last, or firenow...
            CheckDetailItem lastItem = CS.GuestCheck.Detail.GetLastItem();
            if (lastItem == null)
            {
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }

            // to be able to delete main item
            // condition item must be selected as a sub and EVERY other condition of that type has to be default already
            if (selectedSubItem == null)
            {
                // When the parent is not the last item, the code falls through to the combo-active
                // test and the caller goes on with the usual sorted-entry void.
                if (parentMiDtl == lastItem)
                {
                    return LastItemMenuItemVoid(parentMiDtl);
                }
            }
            else
            {
                if (!selectedSubItem.TypeIsVoidable())
                {
                    return new CommandResult(EErrorIds.ItemNotAvailable);
                }
                // if parent was last item, it will also remove sides, condition is handled in lastitemvoid
                DbMenuItemDetail lastMenuItem = selectedSubItem;
                if (lastItem == lastMenuItem)
                {
                    CommandResult lastItemResult = LastItemMenuItemVoid(lastMenuItem);
                    if (lastItemResult.IsSuccess)
                    { 
                        return CommandResult.Cancelled; //we didnt want/need to redo anything, since it all was done in lastitemmenuitemvoid
                    }
                    return lastItemResult; //we had an error
                }
                // if sub item is not a required condition, it should have been fired now 
                // which would make it already handled and on its way to being deleted...
                if (selectedSubItem.IsPartOfComboMeal && selectedSubItem.RequiredCondiment)
                {
                    return new CommandResult(EErrorIds.ItemNotAvailable);
                }
            }

            if (CS.ComboMeal.IsActive)
            {
                return new CommandResult(EErrorIds.ComboMealTicketProgressError);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// A prefix condiment is replaced by the condiment it prefixes, and the selection moves to
        /// that condiment's top-level parent, or -1 when there is none. Conversational condiments
        /// are re-ordered instead of voided. Other condiments must be voidable and, in a previous
        /// round, allowed to change by the revenue center. After the void the KDS state is updated
        /// and totals are recalculated through the post command.
        /// </summary>
        private CommandResult VoidCondiment(CheckDetailItem selectedDetail, DbMenuItemDetail selectedCondiment)
        {
            OpsLogger.LogDetailFlow(() => "Void: voiding a condiment");
            DbMenuItemDetail condimentDtl = selectedCondiment;
            if (condimentDtl == null)
            {
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }

            // if this is a prefix condiment then condimentDtl should point to the true condiment object
            // and miDtl will auto-magically point properly to the master item...
            if (condimentDtl.PrefixCondiment)
            {
                condimentDtl = condimentDtl.Parent as DbMenuItemDetail;
                if (condimentDtl == null)
                {
                    return new CommandResult(EErrorIds.ItemNotAvailable);
                }
                CheckDetailItem comboParent = condimentDtl.GetTopLevelParent();
                CS.CurrentParentItem = comboParent != null ? comboParent.DetailLink : -1;
            }

            // UpdateDetailState runs after the selection may have moved, so MenuItemOrderer works
            // against the current parent.
            MenuItemOrderer.UpdateDetailState(this);
            
            DbMenuItemDetail selectedMiDetail = selectedDetail as DbMenuItemDetail;

            if (SendConversationalCondimentToMenuItemOrderer(selectedMiDetail, condimentDtl))
            {
                // Ordering the condiment's own menu item number, sales count and definition
                // sequence hands a default condiment of an enhanced-prefix parent back to
                // MenuItemOrderer instead of voiding the line here.
                return MenuItemOrderer.OrderByMenuItemNum(this, new MenuItemNumberParameters(condimentDtl.MiObjNum, condimentDtl.SalesCount, condimentDtl.MiDefSeq));
            }
            else if (!condimentDtl.CondimentVoidable)
            {
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }
            if (condimentDtl.PrevRnd && !CS.RvcParm.Confirm.AllowPrevRoundChanges)
            {
                return new CommandResult(EErrorIds.PrevRndNoChange);
            }
            CommandResult result = MenuItemOrderer.VoidCondiment(OP, KeyboardData, condimentDtl);
            if (result.IsFailed)
            {
                return result;
            }
            CS.KdsState.UpdateOnVoid(condimentDtl);
            mCalculateTotalsAndSort = true;
            RunPostCommandNow();

            // LastAction reports the line the operator chose, which is the prefix line when a
            // prefix was selected, not the condiment it was resolved to.
            OP.LastAction = new Elmetor.Ops.State.ActionVoid(OP.Text, selectedCondiment, CS.BaseCurrencyDp, OP.OpsNumberFormatInfo);

            return CommandResult.Success;
        }

        /// <summary>
        /// True only for a default condiment under a parent with EnhancedPrefixSupport; a null
        /// parent gives false.
        /// </summary>
        private bool SendConversationalCondimentToMenuItemOrderer(DbMenuItemDetail parent, DbMenuItemDetail condiment)
        {
            return parent != null && parent.EnhancedPrefixSupport && condiment.IsDefault;
        }

        /// <summary>
        /// Voids one item discount after ItemVoidable, then recalculates totals and sorts through
        /// the post command; the selected parent line is not used.
        /// </summary>
        private CommandResult VoidDiscount(CheckDetailItem selectedDetail, DbDiscountDetail discount)
        {
            if (discount == null)
            {
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }
            OpsLogger.LogDetailFlow(() => "Void: voiding an item discount");

            CommandResult result = ItemVoidable(discount);
            if (result.IsFailed)
            {
                return result;
            }

            result = mVoider.VoidOrErrorCorrectAll(discount);
            if (result.IsFailed)
            {
                return result;
            }

            mCalculateTotalsAndSort = true;
            RunPostCommandNow();

            OP.LastAction = new Elmetor.Ops.State.ActionVoid(OP.Text, discount, CS.BaseCurrencyDp, OP.OpsNumberFormatInfo);

            return CommandResult.Success;
        }
        /// <summary>
        /// Voids one fee: ItemVoidable first, then the dedicated void-fee privilege, then the void
        /// itself and removal of the fee from its parent. A parent that is not a menu item reaches
        /// RemoveFee as null.
        /// </summary>
        private CommandResult VoidFee(CheckDetailItem selectedDetail, DbServiceChargeDetail fee)
        {
            if (fee == null)
            {
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }
            OpsLogger.LogDetailFlow(() => "Void: voiding a fee");

            var result = ItemVoidable(fee);
            if (result.IsFailed)
            {
                return result;
            }
            // fees require special privilege to void
            if (!CheckAuth(TransactionPrivileges.VoidFeePrivilege, EAuthorizationIds.VoidFee))
            {
                return new CommandResult(EErrorIds.NeedMgrVoidFeePrivilege);
            }
            result = mVoider.VoidOrErrorCorrectAll(fee);
            if (result.IsFailed)
            {
                return result;
            }

            CS.GuestCheck.RemoveFee(selectedDetail as DbMenuItemDetail, fee);

            mCalculateTotalsAndSort = true;
            RunPostCommandNow();

            OP.LastAction = new Elmetor.Ops.State.ActionVoid(OP.Text, fee, CS.BaseCurrencyDp, OP.OpsNumberFormatInfo);

            return CommandResult.Success;
        }
        /// <summary>
        /// Consumes numberToVoid along the list. Unshared lines with SalesCount 0 are skipped. A
        /// shared line counts as 1, or as the whole remainder when its SalesCount is 0, and others
        /// count as |SalesCount|. A line larger than what is left is split and ends the walk.
        /// Example: lines of 2 and 3 with numberToVoid 4: the first is voided whole, leaving 2, and
        /// the second (3 &gt; 2) is split by 2.
        /// </summary>
        private CommandResult VoidTheItem(List<CheckDetailItem> items, int numberToVoid)
        {
            OpsLogger.LogDetailFlow(() => "Void: voiding items");
            CommandResult result = CommandResult.Success;
            foreach (CheckDetailItem item in items)
            {
                if (item.LineNumVoid)
                {
                    continue; // this type can't be voided, not an error though...
                }
                if (item.Shared || item.SalesCount != 0)
                {
                    int salesCount;
                    if (item.Shared)
                    {
                        salesCount = 1;
                    }
                    else
                    {
                        salesCount = Math.Abs(item.SalesCount);
                    }
                    if (item.Shared && Math.Abs(item.SalesCount) == 0)
                    {
                        salesCount = numberToVoid;
                    }
                    if (salesCount > numberToVoid)
                    {
                        // The split is an error correct on a check whose totals are not to be
                        // posted. It is also an error correct for a current-round line when error
                        // corrects are not posted as voids and the line is not a partial-void
                        // remainder. Otherwise it is a partial void.
                        if (CS.GuestCheck.DoNotPostTtl || 
                            (!item.PrevRnd && !CS.RvcParm.Confirm.PostErrCrtAsVoid && !item.PartialVoidRemainder))
                        {
                            return PartialErrorCorrect(item, numberToVoid); // always err crt on completed checks...
                        }
                        else
                        {
                            return PartialVoid(item, numberToVoid);
                        }
                    }

                    result = mVoider.VoidOrErrorCorrectAll(item);
                    if (result.IsFailed)
                    {
                        return result;
                    }

                    numberToVoid -= Math.Abs(salesCount);
                    if (numberToVoid == 0)
                    {
                        break; // void count satisfied, done...
                    }
                }
            }

            OpsLogger.LogDetailFlow(() => "Void: finished voiding items");

            return CommandResult.Success;
        }

        /// <summary>
        /// Voids each discount or fee line in order and stops at the first failure, leaving later
        /// lines as they were.
        /// </summary>
        private CommandResult VoidSubItems(List<CheckDetailItem> items)
        {
            OpsLogger.LogDetailFlow(() => String.Format("Void: voiding {0} subitems", items.Count));
            CommandResult result = CommandResult.Success;

            foreach (CheckDetailItem itm in items)
            {
                result = mVoider.VoidOrErrorCorrectAll(itm);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// After the pre-void step and committing any payment object, the line keeps the remaining
        /// count. A copy carrying the corrected count then goes into the error-correct totals.
        /// Example: SalesCount 5 and numberToVoid 2 leave the line at 3, and the copy records 2.
        /// </summary>
        private CommandResult PartialErrorCorrect(CheckDetailItem item, int numberToVoid)
        {
            EventMonitorArgs eventArgs;
            CommandResult result = mVoider.DoPreVoid(item, out eventArgs, true, "partial error correct: ");
            if (result.IsFailed)
            {
                return result;
            }

            result = mVoider.CommitPaymentObject(item);
            if (result.IsFailed)
            {
                return result;
            }

            int newsalesCount = Math.Abs(item.SalesCount) - Math.Abs(numberToVoid);
            item.SetCount(newsalesCount); // err corrected item is the remaining count
            CheckDetailItem errorCorrection = CreateCopy(item);
            errorCorrection.SetCount(numberToVoid);
            mVoider.RestoreDtlData(errorCorrection, numberToVoid);
            mVoider.AddToErrorCorrectTotals(errorCorrection);

            mVoider.DoPostVoidForErrorCorrects(eventArgs, "partial error correct complete");

            return CommandResult.Success;
        }

        /// <summary>
        /// Requires a count-splittable line. GuestCheck.DoPartialVoid does the split, and the line
        /// it returns is the one passed to the post-void step.
        /// </summary>
        private CommandResult PartialVoid(CheckDetailItem item, int numberToVoid)
        {
            if (!item.CountSplittable())
            {
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }

            EventMonitorArgs eventArgs;
            CommandResult result = mVoider.DoPreVoid(item, out eventArgs, true, "partial void: ");
            if (result.IsFailed)
            {
                return result;
            }

            result = mVoider.CommitPaymentObject(item);
            if (result.IsFailed)
            {
                return result;
            }

            item = CS.GuestCheck.DoPartialVoid(item, numberToVoid, mVoider.Data);

            mVoider.DoPostVoidForVoids(item, eventArgs, "partial void complete");

            return CommandResult.Success;
        }

        /// <summary>
        /// Creates an empty object of the same detail type and copies the item into it; types other
        /// than the six listed return null.
        /// </summary>
        private CheckDetailItem CreateCopy(CheckDetailItem item)
        {
            CheckDetailItem result = null;
            if (item is DbMenuItemDetail)
            {
                result = new DbMenuItemDetail();
            }
            else if (item is DbDiscountDetail)
            {
                result = new DbDiscountDetail();
            }
            else if (item is DbServiceChargeDetail)
            {
                result = new DbServiceChargeDetail();
            }
            else if (item is DbTenderMediaDetail)
            {
                result = new DbTenderMediaDetail();
            }
            else if (item is DbExtensibilityDataDetail)
            {
                result = new DbExtensibilityDataDetail();
            }
            else if (item is DbDepositDetail)
            {
                result = new DbDepositDetail();
            }
            if (result == null)
            {
                return null;
            }
            result.CopyFrom(item, new CopyItemParameters());
            return result;
        }

        /// <summary>
        /// With change on the check, the selected line must be a tender that is directly followed
        /// in the active payment list by a change line, which is returned so it can be voided after
        /// the tender. Example: with payments [cash, change], selecting cash returns the change
        /// line. Selecting the change line, a non-tender, or a tender followed by another payment
        /// gives MustVoidTenderInOrder.
        /// </summary>
        private CommandResult MustVoidChangeEntryIfExists(DbTenderMediaDetail tmedDtl, out DbTenderMediaDetail changeDetail)
        {
            changeDetail = null;
            if (CS.GuestCheck.TF_CHANGE_ON_CHK == false)
            {
                return CommandResult.Success;
            }
            if (tmedDtl == null)
            {
                return new CommandResult(EErrorIds.MustVoidTenderInOrder);
            }

            bool foundMedia = false;
            foreach (DbTenderMediaDetail medDtl in CS.GuestCheck.Detail.GetActivePaymentList())
            {
                if (medDtl.DetailLink == tmedDtl.DetailLink)
                {
                    foundMedia = true;
                }
                // Removed the check for change total flag here as it does not handle multi currency payments.
                // Change is positive all the time, but overtender changes return negative values...
                else if (foundMedia == true)
                {
                    if ((medDtl.IsChange()) == false)
                    {
                        return new CommandResult(EErrorIds.MustVoidTenderInOrder);
                    }
                    changeDetail = medDtl;
                    return CommandResult.Success;
                }
            }
            return new CommandResult(EErrorIds.MustVoidTenderInOrder);
        }

        /// <summary>
        /// Refreshes the payment flag first. With payments on the check, only a payment tender
        /// found in the active payment list may be voided. A missing tender, one not in the list,
        /// or a tender that is not a payment gives MustVoidTenderInOrder.
        /// </summary>
        private CommandResult MustVoidPaymentEntryIfExists(DbTenderMediaDetail tmedDtl)
        {
            CS.GuestCheck.CheckForPaymentOnCheck();
            if (CS.GuestCheck.TF_PAYMENT_ON_CHK == false)
            {
                return CommandResult.Success;
            }
            if (tmedDtl == null)
            {
                return new CommandResult(EErrorIds.MustVoidTenderInOrder);
            }

            foreach (DbTenderMediaDetail medDtl in CS.GuestCheck.Detail.GetActivePaymentList())
            {
                if (medDtl.DetailLink == tmedDtl.DetailLink)
                {
                    // Removed the check for change total flag here as it does not handle multi currency payments.
                    // Change is positive all the time, but overtender changes return negative values...
                    if (medDtl.IsPayment == false)
                    {
                        return new CommandResult(EErrorIds.MustVoidTenderInOrder);
                    }
                    return CommandResult.Success;
                }
            }
            return new CommandResult(EErrorIds.MustVoidTenderInOrder);
        }
        /// <summary>
        /// Fills voidList with the entry's lines in order, skipping those ItemVoidable refuses, and
        /// keeps a running sales count. A LineNumVoid line ends the walk with ItemNotAvailable.
        /// Once the count passes voidCount, a line that is not Preset ends it with
        /// ItemIsPreSetCantVoidPartial. A preset line with reference entries, condiments or combo
        /// sides ends it with ItemIsPreSetCantVoidSubItems. Lines added before that stay in the
        /// lists.
        /// </summary>
        private CommandResult GetVoidList(SortedDetailBase sortedDetail, int voidCount, 
                                          out List<CheckDetailItem> voidList,
                                          out List<CheckDetailItem> voidSubList)
        {
            OpsLogger.LogDetailFlow(() => "Void: creating void list");
            voidList = new List<CheckDetailItem>();
            voidSubList = new List<CheckDetailItem>();

            int totalCount = 0;
            foreach (CheckDetailItem item in sortedDetail.DetailList)
            {
                if (item.LineNumVoid)
                {
                    return new CommandResult(EErrorIds.ItemNotAvailable);
                }
                if (ItemVoidable(item).IsFailed)
                {
                    continue;
                }
                // some sales types are lumped into one entry with a negative sales count
                if (item.Shared && item.SalesCount != 0)
                {
                    totalCount++;
                }
                else
                {
                    totalCount += Math.Abs(item.SalesCount);
                }
                if (totalCount > voidCount)
                {
                    if (!item.Preset)
                    {
                        return new CommandResult(EErrorIds.ItemIsPreSetCantVoidPartial);
                    }
                    // can't void automatic subitems of a preset item
                    if (item.ReferenceEntries.Count > 0)
                    {
                        return new CommandResult(EErrorIds.ItemIsPreSetCantVoidSubItems);
                    }
                    var mItm = item as DbMenuItemDetail;
                    if (mItm != null && (mItm.Condiments.Count > 0 || mItm.ComboSides.Count>0))
                    {
                        return new CommandResult(EErrorIds.ItemIsPreSetCantVoidSubItems);
                    }

                }
                // The sorted detail's discounts and fees belong to the whole entry, so they are
                // queued once, with its first voidable detail item, however many it holds.
                // Insert(0, ...) puts the newest additions at the front of the list.
                if (voidList.Count == 0)
                {
                    AddItemDiscounts(sortedDetail, voidSubList);
                    AddFees(sortedDetail, voidSubList);
                }
                voidList.Add(item);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Adds only item discounts (ItemDsc) from the entry's discount groups; a sorted entry that
        /// is not an MiSortedDetail adds nothing.
        /// </summary>
        private static void AddItemDiscounts(SortedDetailBase sortedDetail, List<CheckDetailItem> voidList)
        {
            if (sortedDetail is MiSortedDetail)
            {
                foreach (DscSortedDetail dscSortedDetail in (sortedDetail as MiSortedDetail).Discounts)
                {
                    foreach (DbDiscountDetail dscDetail in dscSortedDetail.DetailList)
                    {
                            if (dscDetail.ItemDsc)
                            {
                                voidList.Insert(0, dscDetail);
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the entry's fees and, recursively, those of each menu item in its flattened menu
        /// item list; a sub-entry that is not an MiSortedDetail becomes null through the as-cast
        /// and adds nothing.
        /// </summary>
        private static void AddFees(SortedDetailBase sortedDetail, List<CheckDetailItem> voidList)
        {
            if (sortedDetail is MiSortedDetail)
            {
                MiSortedDetail miSortedDetail = sortedDetail as MiSortedDetail;

                foreach (SvcChgSortedDetail svgSortedDetail in miSortedDetail.Fees)
                {
                    foreach (DbServiceChargeDetail fee in svgSortedDetail.DetailList)
                    {
                        voidList.Insert(0, fee);
                    }
                }

                foreach (SortedDetailBase subMiItem in miSortedDetail.GetFlattenedMenuItemList())
                {
                    AddFees(subMiItem as MiSortedDetail, voidList);
                }
            }
        }

        /// <summary>
        /// Walks the combo parts, parent included, and examines only parts with a manual discount.
        /// A discounted combo part is refused outright. Any other discounted item goes to the
        /// allocation check against the active discount list.
        /// </summary>
        private CommandResult MenuItemIsDiscounted(DbMenuItemDetail miDtl)
        {
            IEnumerable<CheckDetailItem> discountList = CS.GuestCheck.Detail.GetActiveDiscountList();

            foreach (DbMenuItemDetail itemWithDiscount in miDtl.GetFlattenedComboMealMenuItemsIncludingParent())
            {
                if (itemWithDiscount.HasManualDiscount)
                {
                    if (itemWithDiscount.IsPartOfComboMeal)
                    {
                        return new CommandResult(EErrorIds.ComboMealPartHasManualDiscounts);
                    }
                    CommandResult discountResult = MenuItemIsDiscounted(itemWithDiscount, discountList);
                    if (discountResult.IsFailed)
                    {
                        return discountResult;
                    }
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Takes |SalesTotal| minus |item total| as the balance left after the void. It collects
        /// manual, non-coupon, unapproved item discounts allocated to other items whose minimum
        /// exceeds that balance. Example: sales 30 and item 12 leave 18, so a discount with minimum
        /// 20 is collected. If the operator confirms, an authorized employee marks them approved; a
        /// failed authorization returns NoMessage. Declining leaves them listed for
        /// VoidWithSelections to void.
        /// </summary>
        private CommandResult CheckManualDiscountsCanStayInCheck(DbMenuItemDetail miDtl)
        {
            CommandResult result = CommandResult.Success;

            // Check if we are going to reduce check to zero or below amount required to satisfy
            // discounts minimum amounts.
            decimal balanceAfterVoid = Math.Abs(CS.GuestCheck.SalesTotal) - Math.Abs(miDtl.Total);
            var manualDiscountsList = 
                CS.GuestCheck.Detail.GetDiscountList()  
                    .Where(d => d.ItemDsc);  

            // The list is replaced on every call, so it reflects the most recent menu item
            // checked.
            mdiscountItemsToApproveOrVoid = new List<CheckDetailItem>();

            string manualDiscountNames = string.Empty;
            foreach (DbDiscountDetail discountDetail in manualDiscountsList)
            {
                foreach (DiscountAllocation allocation in discountDetail.DiscAllocations)
                {
                    if (allocation.MenuItemDetailLink != miDtl.DetailLink) // means voiding another item of the check, not of voucher
                    {
                        DbDiscount discount = DS.ReadDiscountByID(discountDetail.DscntID);
                        {
                            if (!discountDetail.AutoDiscount &&
                                !discountDetail.DiscountCoupon &&
                                !discountDetail.ApprovedAtMinAmountCheck &&
                                balanceAfterVoid < discount.MinAmount)
                            {
                                // Add manual discount name to the list of manual discounts to ask confirmation for
                                manualDiscountNames += manualDiscountNames == string.Empty
                                    ? discount.Name.ToString()
                                    : ", " + discount.Name.ToString();
                                mdiscountItemsToApproveOrVoid.Add(discountDetail);
                            }
                        }
                    }
                }
            }

            if (mdiscountItemsToApproveOrVoid.Count > 0 && OP.AskQuestion(EConfirmIds.ConfirmMinimumDiscountInCheck, manualDiscountNames))
            {
                if (OP.CheckEmployeeTransAuth(TransactionPrivileges.ApproveMinimumDiscountInCheck,
                                      EAuthorizationIds.ApproveMinimumDiscountInCheck))
                {
                    foreach (CheckDetailItem itemDtlToApprove in mdiscountItemsToApproveOrVoid)
                    {
                        (itemDtlToApprove as DbDiscountDetail).ApprovedAtMinAmountCheck = true;
                    }
                }
                else
                {
                    result = CommandResult.NoMessage;
                }
            }

            return result;
        }

        private CommandResult MenuItemIsWasted(DbMenuItemDetail miDtl)
        {
            foreach (CheckDetailItem item in CS.GuestCheck.Detail.Items)
            {
                if (item.ItemObjectNumber == miDtl.ItemObjectNumber)
                {
                    // Only a check: the detail is left as it is, since the void itself takes the
                    // voided line off, and only once it is allowed.
                    return CommandResult.Success;
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// True when any menu item of the combo, parent included, reports that it affects a service
        /// charge on the check; OkToVoidMenuItem then refuses the void.
        /// </summary>
        private bool MenuItemAffectsServiceCharge(DbMenuItemDetail miDtl)
        {
            // Voiding items which have discount allocations would modify the 
            // service charge total, check that...
            foreach (DbMenuItemDetail itemToCheck in miDtl.GetFlattenedComboMealMenuItemsIncludingParent())
            {
                if (itemToCheck.AffectsServiceCharge(CS.GuestCheck))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// While mAllowVoidOfMenuItemsWithItemDiscounts is on, item discounts are skipped unless
        /// they are both automatic and from a previous round. Any remaining discount allocated to
        /// this item refuses the void: ItemIsDiscounted for automatic ones and
        /// ComboMealPartHasManualDiscounts for the others.
        /// </summary>
        private CommandResult MenuItemIsDiscounted(DbMenuItemDetail miDtl, IEnumerable<CheckDetailItem> discountList)
        {
            foreach (DbDiscountDetail discountDetail in discountList)
            {
                // used to not allow void of menu item with discount allocations if item discounts exist, and valid...
                // but now we will allow it and instead void the discounts as well. this is done to avoid the confusion that 
                // results from discounting part of a combo meal. Comm is not capturing the info needed (child item cndmnt allocation)
                // for the discounts, and sales summary does not expect a discounted ala carte combo component. 
                // Allowing void reduces the allocations to 0 and then removes the discount altogether.
                if (mAllowVoidOfMenuItemsWithItemDiscounts && discountDetail.ItemDsc && (!discountDetail.AutoDiscount || !discountDetail.PrevRnd)) // item dscs, allow us to later void them if they are not autodscs or if thery are autodscs and they were done in this round
                {
                    continue;
                }
                foreach (var allocation in discountDetail.DiscAllocations)
                {
                    if (allocation.MenuItemDetailLink == miDtl.DetailLink)
                    {
                        if (discountDetail.AutoDiscount)
                        {
                            return new CommandResult(EErrorIds.ItemIsDiscounted);
                        }
                        else
                        {
                            return new CommandResult(EErrorIds.ComboMealPartHasManualDiscounts);
                        }
                    }
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Reads a keyed quantity only when the keyboard holds input, and it must parse within 1 to
        /// 9999, otherwise InvalidQuantity. With no input the count stays 0, meaning not yet
        /// chosen.
        /// </summary>
        private CommandResult GetVoidCount(out int count)
        {
            count = 0;
            if (!KeyboardData.IsEmpty)
            {
                if (GetKeyboardCount(1, 9999, out count, 1) == false)
                {
                    return new CommandResult(EErrorIds.InvalidQuantity);
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Prompts only when the entry holds other than one unit; for a single unit the count stays
        /// 0 and the caller voids the whole entry. Cancelling the prompt cancels the command.
        /// </summary>
        private CommandResult GetVoidCountFromUser(int itemCount, out int count)
        {
            CommandResult result = CommandResult.Success;
            count = 0;
            if (itemCount != 1)
            {
                NumericRequest request = new NumericRequest();
                request.Init(OP.Text,
                    ETitlesIds.PossVoidTitle,
                    EPromptsIds.PossVoidPrompt,
                    NumberRange.PositiveShort);
                if (!OP.RunRequest(request))
                {
                    return CommandResult.Cancelled;
                }
                count = (int)request.Value;
            }
            return result;
        }

        /// <summary>
        /// The reopened-check privilege comes first and may record an authorizing employee. The
        /// previous-round check runs only if no employee is recorded by then, so one approval can
        /// cover both. Shared lines also need the other-check void privilege, and a refusal
        /// cancels.
        /// </summary>
        private CommandResult CheckVoidPriviliges(CheckDetailItem selectedDetail)
        {
            // first check previous round privilege
            CommandResult result = CheckForReopenedCheckPrivilege(selectedDetail);
            if (result.IsFailed)
            {
                return result;
            }
            if (mVoider.Data.AuthorizingEmployeeId == 0)  // just running in case some other step did not have this privilege...
            {
                result = CheckPreviousRoundPrivilege(selectedDetail);
                if (result.IsFailed)
                {
                    return result;
                }
            }
            if (selectedDetail.Shared)
            {
                // use this privilege for all voids of shared or "child's" items (such as discounts, tmeds, service charges
                // which have been assigned to other guests)
                if (!CheckAuth(TransactionPrivileges.VoidDscTmedSrvFromOthChkPrivilege, EAuthorizationIds.VoidDscTmedSrvFromOthChk))
                {
                    return CommandResult.Cancelled;
                }
            }
           
            return CommandResult.Success;
        }

        /// <summary>
        /// A line that is neither previous-round nor flagged as needing that privilege uses the
        /// modify-previous-rounds privilege. A previous-round line, or any line once seats are
        /// tendered or printed, uses its type's void privilege, with the message chosen as printed,
        /// then tendered, then default. Discount, service charge and tender lines return the
        /// must-error-correct error when DscVoid, SvcVoid or TmedVoid is on.
        /// </summary>
        private CommandResult CheckPreviousRoundPrivilege(CheckDetailItem selectedDetail)
        {
            CommandResult result = CommandResult.Success;

            bool isBeingVoided = selectedDetail.PrevRnd || selectedDetail.VoidRequiresPreviousRoundVoidPrivilege;

            //void prev rnd error correct priv is default on if we don't have zero reference error correct priv...
            bool voidPrevRndErrorCorrection = !isBeingVoided;

            TransactionPrivileges tp = 0;
            EAuthorizationIds auth = 0;
            if (!isBeingVoided || voidPrevRndErrorCorrection)
            {
                tp = TransactionPrivileges.ModifyMenuItemsPreviousRoundsPrivilege;
                auth = EAuthorizationIds.VoidPrevRndErrCret;
            }
            // SSCOM-573 - allow voiding seatings with priv dependent on conditions and then post as void....
            if (isBeingVoided || CS.TF_SEATS_TENDERED || CS.TF_SEATS_PRINTED)
            {
                if (selectedDetail is DbMenuItemDetail)
                {
                    tp = TransactionPrivileges.VoidMenuItemPrivilege;
                    if (CS.TF_SEATS_PRINTED)
                    {
                        auth = EAuthorizationIds.SeatPrinted;
                    }
                    else if (CS.TF_SEATS_TENDERED)
                    {
                        auth = EAuthorizationIds.CheckPrevTendSeatVoidPriv;
                    }
                    else
                    {
                        // do not preview font void priv to 20, until 6.1  SSCOM-694 6.0 code has a missing privilege
                        auth = EAuthorizationIds.VoidMenuItemPrivilegeAllowingChildGuestEdit; // SSCOM-1902
                    }
                }
                else if (selectedDetail is DbDiscountDetail)
                {
                    if (CS.RvcParm.Confirm.DscVoid)
                    {
                        return new CommandResult(EErrorIds.MustErrorCorrectDsc);
                    }
                    tp = TransactionPrivileges.VoidCheckDscOrItemDscPrivilege;
                    if (CS.TF_SEATS_PRINTED)
                    {
                        auth = EAuthorizationIds.DscPrinted;
                    }
                    else if (CS.TF_SEATS_TENDERED)
                    {
                        auth = EAuthorizationIds.DscTendered;
                    }
                    else
                    {
                        // do not preview font void priv to 20, until 6.1  SSCOM-694 check 6.0 code has privs = 27
                        auth = EAuthorizationIds.VoidCheckDscOrItemDscPrivilege;
                    }
                }
                else if (selectedDetail is DbServiceChargeDetail)
                {
                    if (CS.RvcParm.Confirm.SvcVoid)
                    {
                        return new CommandResult(EErrorIds.MustErrorCorrectSvc);
                    }
                    tp = TransactionPrivileges.VoidCheckSvcChgOrItemSvcChgPrivilege;
                    if (CS.TF_SEATS_PRINTED)
                    {
                        auth = EAuthorizationIds.SvgPrinted;
                    }
                    else if (CS.TF_SEATS_TENDERED)
                    {
                        auth = EAuthorizationIds.SvgTendered;
                    }
                    else
                    {
                        // do not preview font void priv to 20, until 6.1  SSCOM-694 check 6.0 code has privs = 28
                        auth = EAuthorizationIds.VoidCheckSvcChgOrItemSvcChgPrivilege;
                    }
                }
                else if (selectedDetail is DbTenderMediaDetail)
                {
                    if (CS.RvcParm.Confirm.TmedVoid)
                    {
                        return new CommandResult(EErrorIds.MustErrorCorrectTmed);
                    }
                    tp = TransactionPrivileges.VoidTenderPaymentPrivilege;
                    if (CS.TF_SEATS_PRINTED)
                    {
                        auth = EAuthorizationIds.TmedPrinted;
                    }
                    else if (CS.TF_SEATS_TENDERED)
                    {
                        auth = EAuthorizationIds.TmedTendered;
                    }
                    else
                    {
                        // do not preview font void priv to 20, until 6.1  SSCOM-694 check 6.0 code has privs = 29
                        auth = EAuthorizationIds.VoidTenderPaymentPrivilege;
                    }

                }
            }
            if (!CheckAuth(tp, auth))
            {
                result = CommandResult.Cancelled;
            }
            return result;
        }

        /// <summary>
        /// Applies only to a reopened check that is not in closed-check edit. The privilege depends
        /// on the line type (discount, menu item, service charge); other types need none and pass.
        /// The authorizing employee is written into mVoider.Data, which CheckVoidPriviliges then
        /// reads.
        /// </summary>
        private CommandResult CheckForReopenedCheckPrivilege(CheckDetailItem selectedDetail)
        {
            CommandResult result = CommandResult.Success;
            if (CS.GuestCheck.TF_REOPENED_CHECK && !CS.GuestCheck.TF_CLSD_CHK_EDIT)
            {
                TransactionPrivileges tp = TransactionPrivileges.NoPrivilege;
                EAuthorizationIds authMsg = EAuthorizationIds.ModifyMenuItemsLaterFromReopenedChk;

                // void discount
                if (selectedDetail.IsDsc)
                {
                    tp = TransactionPrivileges.ModifyCheckDscOrItemDscLaterFromReopenedChkPrivilege;
                    authMsg = EAuthorizationIds.ModifyCheckDscOrItemDscLaterFromReopenedChk;
                }
                // void menu item
                else if (selectedDetail.IsMi)
                {
                    tp = TransactionPrivileges.ModifyMenuItemsLaterFromReopenedChkPrivilege;
                    authMsg = EAuthorizationIds.ModifyMenuItemsLaterFromReopenedChk;
                }
                // void service charge
                else if (selectedDetail.IsSvc)
                {
                    tp = TransactionPrivileges.ModifyCheckSvcChgOrItemSvcChgLaterFromReopenedChkPrivilege;
                    authMsg = EAuthorizationIds.ModifyCheckSvcChgOrItemSvcChgLaterFromReopenedChk;
                }
                if (tp != TransactionPrivileges.NoPrivilege && !OP.CheckEmployeeTransAuth(tp, authMsg, out mVoider.Data.AuthorizingEmployeeId))
                {
                    result = CommandResult.Cancelled;
                }
            }
            return result;
        }
        /// <summary>
        /// A reason is prompted only for previous-round, treated-as-previous-round or
        /// partial-remainder lines, or when error corrects post as voids. It is also limited to
        /// menu items and service charges that are not returns and have neither Cond1 nor Cond2
        /// set. The chosen reason lands in mVoider.Data.VoidReason.
        /// </summary>
        private CommandResult GetVoidReasonCode(CheckDetailItem item)
        {
            if (item.TreatAsPreviousRound || item.PrevRnd || CS.RvcParm.Confirm.PostErrCrtAsVoid || item.PartialVoidRemainder)
            {
                // is this a void "> 0 Reference" no return
                if ((item is DbMenuItemDetail || item is DbServiceChargeDetail)
                    && item.Return == false
                    && item.Cond1 == false
                    && item.Cond2 == false)
                {
                    CommandResult result = GetVoidReasonCode(OpsVoidReasonEventArgs.ReasonType.PreviousRoundReference);
                    if (result.IsFailed)
                    {
                        return result;
                    }
                }
            }
            return CommandResult.Success;
        }
        private CommandResult GetVoidReasonCode(OpsVoidReasonEventArgs.ReasonType reasonType)
        {
            return OP.GetVoidReasonCode(reasonType, true, out mVoider.Data.VoidReason);
        }

        /// <summary>
        /// Static form for callers outside this handler; it forwards to OP.GetVoidReasonCode with
        /// the given isVoid flag.
        /// </summary>
        public static CommandResult GetVoidReasonCode(OpsVoidReasonEventArgs.ReasonType reasonType, OpsProcessor OP, DataStoreClient DS, bool isVoid, out DbVoidReason voidReason)
        {
            return OP.GetVoidReasonCode(reasonType, isVoid, out voidReason);
        }

        /// <summary>
        /// Keys void reasons by their index and leaves out index 0 and reasons with no name in the
        /// current language; SortedList.Add throws if two reasons share an index.
        /// </summary>
        public static SortedList<int, DbVoidReason> GetVoidReasonList(OpsProcessor OP, DataStoreClient DS)
        {
            SortedList<int, DbVoidReason> result = new SortedList<int, DbVoidReason>();

            foreach (DbVoidReason reason in DS.ReadAllVoidReason())
            {
                if (reason.VoidReasonIndex != 0 && !StringUtils.IsEmpty(reason.Name.GetText(OP.CurrentLangId)))
                {
                    result.Add((int)reason.VoidReasonIndex, reason);
                }
            }
            return result;
        }

        //This is only needed for cases where we call void build new void list.  normally we use the voidreason returned from cs.getvoidreason
        //which for some reason truncates the voidreason,  
        private SortedList<int, Descriptor> GetVoidReasonList(OpsProcessor OP)
        {
            SortedList<int, Descriptor> result = new SortedList<int, Descriptor>();

            foreach (KeyValuePair<int, Descriptor> reason in (SortedList<int, Descriptor>)OP.DataStore.ReadRevenueCenterDescriptors(OP.OpsContext.RvcID).VoidReturnWasteReason)
            {
                BitList _descriptorBitOptions = new BitList(reason.Value.OptionBits);

                // Only descriptors with the PreviousRound option bit are kept, again excluding
                // index 0 and unnamed reasons.
                if (_descriptorBitOptions.GetOption(ReasonOptions.PreviousRound))
                {
                    if (reason.Value.ReasonIndex != 0 && !StringUtils.IsEmpty(reason.Value.Name.GetText(OP.OpsContext.CurrentLangId)))
                    {
                        result.Add(reason.Value.ReasonIndex, reason.Value);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Unshared lines with SalesCount 0, and lines of any other type, keep the ItemNotAvailable
        /// default. The rest go to the type-specific OkToVoid method, and deposit lines always
        /// pass. A success is cached, so later calls for the same line in this handler instance
        /// skip the checks and their privilege prompts.
        /// </summary>
        protected CommandResult ItemVoidable(CheckDetailItem item)
        {
            CommandResult result = new CommandResult(EErrorIds.ItemNotAvailable);

            if (item.Shared || item.SalesCount != 0)
            {
                // save the time they've already been checked so skip them
                if (_itemsWeAlreadyKnowAreVoidable.Contains(item))
                {
                    return CommandResult.Success;
                }

                if (item is DbMenuItemDetail)
                {
                    result = OkToVoidMenuItem(item as DbMenuItemDetail);
                }
                else if (item is DbDiscountDetail)
                {
                    result = OkToVoidDiscount(item as DbDiscountDetail);
                }
                else if (item is DbServiceChargeDetail)
                {
                    result = OkToVoidServiceCharge(item as DbServiceChargeDetail);
                }
                else if (item is DbTenderMediaDetail)
                {
                    result = OkToVoidTender(item as DbTenderMediaDetail);
                }
                else if (item is DbExtensibilityDataDetail)
                {
                    result = OkToVoidExtensibilityData(item as DbExtensibilityDataDetail);
                }
                else if (item is DbDepositDetail)
                {
                    result = CommandResult.Success;
                }

                if(result.IsSuccess)
                {
                    _itemsWeAlreadyKnowAreVoidable.Add(item);
                }
            }
            return result;
        }

        private CommandResult OkToVoidExtensibilityData(DbExtensibilityDataDetail extDtl)
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// Runs the menu item gates in order and returns the first failure. The order is
        /// closed-check edit, discounts, minimum-amount discounts, waste, service charges, rental
        /// deposits and refills. Then come the other employee's check, privilege level, LDS by-pass
        /// and disabled sales. Several gates may prompt for authorization, and success also sets
        /// CS.DoBakeryTax.
        /// </summary>
        private CommandResult OkToVoidMenuItem(DbMenuItemDetail miDtl)
        {
            if (miDtl == null)
                return CommandResult.Success;

            CommandResult result = CommandResult.Success;

            // void in closed check edit mode not allowed
            if (CS.GuestCheck.TF_CLSD_CHK_EDIT)
            {
                return new CommandResult(EErrorIds.NotAllowedInClosedCheckEdit);
            }

            // in order to void menu items which have been discounted the discounts must be removed.
            result = MenuItemIsDiscounted(miDtl);
            if (result.IsFailed)
            {
                return result;
            }

            // Void of an item is not allowed if in the new check total would be zero or below the minimum required to satisfy
            result = CheckManualDiscountsCanStayInCheck(miDtl);
            if (result.IsFailed)
            {
                return result;
            }

            if (CS.GuestCheck.IsWasteActive) // in void or return mode
            {
                result = MenuItemIsWasted(miDtl);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            if (MenuItemAffectsServiceCharge(miDtl))
            {
                return new CommandResult(EErrorIds.ItemUsedForService); // must be removed first
            }

            // if this item is a "rental" deposit, can't void it if already added a deposit to the check...
            if (miDtl.RentalDeposit && CS.GuestCheck.HasActiveDeposit)
            {
                return new CommandResult(EErrorIds.DepositRentalMustRemoveForOtherChanges);
            }

            result = MenuItemHasRefillsOnCheck(miDtl);
            if (result.IsFailed)
            {
                return result;
            }

            // Voiding on another employee's check needs the matching privilege; discounts, service
            // charges and tenders use the same call with their own privileges.
            result = OP.CheckPrivToAddToOtherEmplCheck(TransactionPrivileges.VoidMenuItemsOtherEmployeesPrivilege);
            if (result.IsFailed)
            {
                return result;
            }

            // if does not match the guest check priv level, ask for assistance...
            if (miDtl.PrivilegeLevel > 0)
            {
                if (!CheckAuth(TransactionPrivileges.VoidMenuItemLevelTwoPrivilege, miDtl.PrivilegeLevel, EAuthorizationIds.VoidMenuItemLevel))
                {
                    return CommandResult.Cancelled;
                }
            }
            if (miDtl.NaLdsItem)
            {
                // special LDS by-pass priv
                if (!CheckAuth(TransactionPrivileges.LdsByPassPrivOverride, EAuthorizationIds.LdsByPassPrivOverride))
                {
                    return CommandResult.Cancelled;
                }
            }

            if (miDtl.StoredValueCardType != SCinterfaces.StoredValueCardType.None)
            {
                if (result.IsFailed)
                {
                    return result;
                }
            }

            if (CS.GuestCheck.SalesDisabled)
            {
                return new CommandResult(EErrorIds.ItemSalesDisabled); 
            }

            if (result.IsSuccess)
            {
                CS.DoBakeryTax = true;
            }

            return result;
        }
        /// <summary>
        /// A discount line is refused in closed-check edit and when it is automatic. It is also
        /// refused while it covers a rental-deposit item on a check with an active deposit.
        /// Otherwise the other-employee and privilege-level checks decide.
        /// </summary>
        private CommandResult OkToVoidDiscount(DbDiscountDetail dscDtl)
        {
            if (dscDtl == null)
                return CommandResult.Success;

            // void in closed check edit mode not allowed
            if (CS.GuestCheck.TF_CLSD_CHK_EDIT)
            {
                return new CommandResult(EErrorIds.NotAllowedInClosedCheckEdit);
            }

            if (dscDtl.AutoDiscount)
            {
                return new CommandResult(EErrorIds.CannotVoidAutoDiscount);
            }

            // can't void this if there are deposit rentals that need to also be adjusted
            if (DiscountAppliesToDepositRentalItem(dscDtl))
            {
                return new CommandResult(EErrorIds.DepositRentalNoDiscount);
            }

            CommandResult result = OP.CheckPrivToAddToOtherEmplCheck(TransactionPrivileges.VoidDiscountsOtherEmployeesPrivilege);
            if (result.IsFailed)
            {
                return result;
            }

            // if does not match the guest check priv level, ask for assistance...
            if (dscDtl.PrivilegeLevel > 0)
            {
                if (!CheckAuth(TransactionPrivileges.VoidDiscountLevelTwoPrivilege, dscDtl.PrivilegeLevel, EAuthorizationIds.VoidDiscountLevel))
                {
                    return CommandResult.Cancelled;
                }
            }
            return result;
        }

        /// <summary>
        /// True only when the check has an active deposit and one of the discount's allocations
        /// points at a rental-deposit menu item; allocations whose link finds no menu item are
        /// passed over.
        /// </summary>
        private bool DiscountAppliesToDepositRentalItem(DbDiscountDetail discount)
        {
            if (CS.GuestCheck.HasActiveDeposit)
            {
                foreach (DiscountAllocation allocation in discount.DiscAllocations)
                {
                    var item = CS.GuestCheck.Detail.GetItemFromDetailLink(allocation.MenuItemDetailLink) as DbMenuItemDetail;
                    if (item != null && item.RentalDeposit)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A rental-deposit charge is refused once a deposit is active; otherwise the
        /// other-employee and privilege-level checks decide.
        /// </summary>
        private CommandResult OkToVoidServiceCharge(DbServiceChargeDetail svcDtl)
        {
            if (svcDtl == null)
                return CommandResult.Success;

            // if this item is a "rental" deposit, can't void it if already added a deposit to the check...
            if (svcDtl.RentalDeposit && CS.GuestCheck.HasActiveDeposit)
            {
                return new CommandResult(EErrorIds.DepositRentalMustRemoveForOtherChanges);
            }

            CommandResult result = OP.CheckPrivToAddToOtherEmplCheck(TransactionPrivileges.VoidSvcChgOtherEmployeesPrivilege);
            if (result.IsFailed)
            {
                return result;
            }

            // if does not match the guest check priv level, ask for assistance...
            if (svcDtl.PrivilegeLevel > 0)
            {
                if (!CheckAuth(TransactionPrivileges.VoidSvcChgLevelTwoPrivilege, svcDtl.PrivilegeLevel, EAuthorizationIds.VoidSvcChgLevel))
                {
                    return CommandResult.Cancelled;
                }
            }
            if (svcDtl.StoredValueCardType != SCinterfaces.StoredValueCardType.None)
            {
                if (result.IsFailed)
                {
                    return result;
                }
            }
            return result;
        }


        /// <summary>
        /// Tender gates run in order: the status value below, authorization already processed, the
        /// payment layer refusing a void action, the other-employee privilege and the tender's
        /// privilege level.
        /// </summary>
        private CommandResult OkToVoidTender(DbTenderMediaDetail tmedDtl)
        {
            if (tmedDtl == null)
                return CommandResult.Success;

            CommandResult result = CommandResult.Success;

            if (tmedDtl.StatusExtraValue == 6) // CompleteVoid
            {
                return new CommandResult(EErrorIds.ItemNotAvailable);
            }
            if (tmedDtl.AuthProcessed)
            {
                return new CommandResult(EErrorIds.CouldNotVoidAuthSAFTransaction);
            }

            if (tmedDtl.StoredValueCardType != SCinterfaces.StoredValueCardType.None)
            {
                if (result.IsFailed)
                {
                    return result;
                }
            }

            if (!Payment.CanPerformPaymentAction(PaymentActionType.Void, tmedDtl, this))
            {
                return new CommandResult(EErrorIds.TenderUnavailableForOverrideCPMS); // although used for cpms payments in v6...
            }

            result = OP.CheckPrivToAddToOtherEmplCheck(TransactionPrivileges.VoidTendersOtherEmployeesPrivilege);
            if (result.IsFailed)
            {
                return result;
            }

            // if does not match the guest check priv level, ask for assistance...
            if (tmedDtl.PrivilegeLevel > 0)
            {
                if (!CheckAuth(TransactionPrivileges.VoidPaymentLevelTwoPrivilege, tmedDtl.PrivilegeLevel, EAuthorizationIds.VoidPaymentLevel))
                {
                    return CommandResult.Cancelled;
                }
            }
            return result;
        }
        /// <summary>
        /// Result of VerifyParentExistsForDirectVoid: which round, if any, holds a parent the
        /// checker accepts.
        /// </summary>
        public enum VoidParentStatus
        {
            VoidableParentExistsInCurrentRound,
            VoidableParentExistsInPreviousRound,
            NoVoidableParent
        }
        /// <summary>
        /// Current-round parent menu items are added and checked first; previous-round ones are
        /// added and checked only if that fails. The discount and service-charge overloads below
        /// follow the same two-step order over their own lists.
        /// </summary>
        public static VoidParentStatus VerifyParentExistsForDirectVoid(MenuItemVoidChecker checker, CheckDetail Detail)
        {
            foreach (var miDtl in Detail.GetCurrentRoundParentMenuItemList())
            {
                checker.Add(miDtl);
            }
  
            if (checker.Check())
            {
                return VoidParentStatus.VoidableParentExistsInCurrentRound;
            }

            foreach (var miDtl in Detail.GetPreviousRoundParentMenuItemList())
            {
                checker.Add(miDtl);
            }

            if (checker.Check())
            {
                return VoidParentStatus.VoidableParentExistsInPreviousRound;
            }
            
            return VoidParentStatus.NoVoidableParent;
        }

        public static VoidParentStatus VerifyParentExistsForDirectVoid(DiscountVoidChecker checker, CheckDetail Detail)
        {
            foreach (var disDtl in Detail.GetCurrentRoundDiscountList())
            {
                checker.Add(disDtl);
            }

            if (checker.Check())
            {
                return VoidParentStatus.VoidableParentExistsInCurrentRound;
            }

            foreach (var disDtl in Detail.GetPreviousRoundDiscountList())
            {
                checker.Add(disDtl);
            }

            if (checker.Check())
            {
                return VoidParentStatus.VoidableParentExistsInPreviousRound;
            }

            return VoidParentStatus.NoVoidableParent;
        }

        public static VoidParentStatus VerifyParentExistsForDirectVoid(ServiceChargeVoidChecker checker, CheckDetail Detail)
        {
            foreach (var miDtl in Detail.GetCurrentRoundServiceChargeList())
            {
                checker.Add(miDtl);
            }

            if (checker.Check())
            {
                return VoidParentStatus.VoidableParentExistsInCurrentRound;
            }

            foreach (var miDtl in Detail.GetPreviousRoundServiceChargeList())
            {
                checker.Add(miDtl);
            }

            if (checker.Check())
            {
                return VoidParentStatus.VoidableParentExistsInPreviousRound;
            }

            return VoidParentStatus.NoVoidableParent;
        }

        /// <summary>
        /// A refill (RefillDetailId above 0) is refused while an active refill of the same original
        /// has a higher detail link. An original is refused while any active line without
        /// LineNumVoid names it as its source. Example: original 10 with refills 14 and 18: voiding
        /// 14 is refused while 18 is active, 18 is allowed, and 10 is refused while 14 or 18
        /// remain.
        /// </summary>
        private CommandResult MenuItemHasRefillsOnCheck(DbMenuItemDetail miDtl)
        {
            CommandResult result = CommandResult.Success;

            // same item will have same object number since it came from db row, unless it is a DII item...
            int refillIdToSearch = miDtl.RefillDetailId > 0 ? miDtl.RefillDetailId : miDtl.DetailLink;
            var itemsWithSameRefillId = CS.GuestCheck.Detail.GetActiveParentList().Where(det => (det is DbMenuItemDetail) && (det as DbMenuItemDetail).RefillDetailId == refillIdToSearch);

            bool checkForActive = miDtl.RefillDetailId > 0;
            if (checkForActive)
            {
                foreach (CheckDetailItem checkDetailItem in itemsWithSameRefillId)
                {
                    DbMenuItemDetail MD = checkDetailItem as DbMenuItemDetail;
                    if (MD != null && MD.DetailLink > miDtl.DetailLink)
                    {
                        result = new CommandResult(EErrorIds.CannotVoidUntilAllRefillsAreVoided);
                        break;
                    }
                }
                return result;
            }
            foreach (CheckDetailItem checkDetailItem in itemsWithSameRefillId)
            {
                DbMenuItemDetail MD = checkDetailItem as DbMenuItemDetail;
                if (MD != null && !MD.LineNumVoid)
                {
                    return new CommandResult(EErrorIds.CannotVoidUntilAllRefillsAreVoided);
                }
            }
            return result;
        }

        /// <summary>
        /// A refusal returns false and leaves data unchanged. When a valid, nonzero employee
        /// authorized the action, that employee's id is stored in data, along with the object
        /// number if the employee record is found.
        /// </summary>
        internal static bool CheckForVoidTypeAuth(TransactionPrivileges tp, EAuthorizationIds authIds, VoidData data, OpsProcessor OP)
        {
            DbKey.EmployeeID employeeID;
            if (!OP.CheckEmployeeTransAuth(tp, authIds, out employeeID))
            {
                return false;
            }
            if (employeeID.Valid && employeeID.Value != 0)
            {
                data.AuthorizingEmployeeId = employeeID;
                DbEmployee emp = OP.DataStore.ReadEmployeeByID(employeeID);
                if (emp != null)
                {
                    data.AuthorizingEmployeeObjectNumber = emp.ObjectNumber;
                }
            }
            return true;
        }
        private bool CheckAuth(TransactionPrivileges tp, EAuthorizationIds authIds)
        {
            return CheckForVoidTypeAuth(tp, authIds, mVoider.Data, OP);
        }

        /// <summary>
        /// Privilege levels map to consecutive enum values from tpBase as tpBase + level - 1: level
        /// 1 uses tpBase itself, level 2 the next value.
        /// </summary>
        private bool CheckAuth(TransactionPrivileges tpBase, int nOffset, EAuthorizationIds authIds)
        {
            return CheckAuth((TransactionPrivileges)((int)tpBase + nOffset - 1), authIds);
        }
        /// <summary>
        /// Lines that already passed ItemVoidable in this handler instance; only successes are
        /// stored.
        /// </summary>
        private List<CheckDetailItem> _itemsWeAlreadyKnowAreVoidable = new List<CheckDetailItem>();
        /// <summary>
        /// Discounts gathered by CheckManualDiscountsCanStayInCheck and read in VoidWithSelections
        /// after the void list is built.
        /// </summary>
        private List<CheckDetailItem> mdiscountItemsToApproveOrVoid = new List<CheckDetailItem>();
        /// <summary>
        /// Set to true here; while true, item discounts other than automatic previous-round ones do
        /// not block voiding a menu item in MenuItemIsDiscounted.
        /// </summary>
        private bool mAllowVoidOfMenuItemsWithItemDiscounts = true;
    }
}
