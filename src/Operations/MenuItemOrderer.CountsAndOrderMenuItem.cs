using System;
using System.Collections.Generic;
using Elmetor.Ops;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Common;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.Operations
{
    // This class contains the implementation of the order menu item command.
    internal partial class MenuItemOrderer
    {
        private CommandResult UpdateDetailState()
        {
            foreach (var itemLink in CS.GuestCheck.Detail.GetParentList())
            {
                var checkForDefaults = itemLink as DbMenuItemDetail;
                if (checkForDefaults == null)
                    continue;

                var definition = DS.ReadMenuItemDefinitionByID(OP.CurrentWsRvcId, checkForDefaults.MenuItemDefID);
                if (definition == null)
                    continue;

                var defaultData = DS.ReadDefaultCondimentData(OP.CurrentWsRvcId, definition);
                foreach (var condDetail in checkForDefaults.Condiments)
                {
                    if (defaultData.FindDefaultCondimentEntry(condDetail) == null)
                    {
                        condDetail.IsDefault = false;
                        continue;
                    }
                    condDetail.IsDefault = true;
                    condDetail.AtDefaultSettings = defaultData.AtDefaultSetting(condDetail, checkForDefaults.CondimentEntryAssumesParentCount);
                }
            }

            return CommandResult.Success;
        }

        private CommandResult UpdateSelectedItemCount()
        {
            var countSpecification = new CountSpecification();

            CommandResult result = countSpecification.Parse(KeyboardData, OP.OpsNumberFormatInfo);
            if (result.IsFailed)
            {
                return result;
            }

            if (CS.LineFlags.TF_VOID || CS.TF_TRANS_VOID ||
                CS.TF_RETURN || CS.TF_TRANS_RETURN)
            {
                // In void or return mode the entered count is negated, so downstream code sees a
                // reduction rather than an increase.
                countSpecification.Value = -countSpecification.Value;
            }

            return UpdateSelectedItemCount(countSpecification);
        }

        private CommandResult UpdateSelectedItemCount(int newCount, CheckDetailItem miDetailItem = null)
        {
            var countSpecification = new CountSpecification(newCount);
            countSpecification.HadEntry = true;
            return UpdateSelectedItemCount(countSpecification, miDetailItem);
        }

        private CommandResult UpdateSelectedItemCount(CountSpecification countSpecification,
                                                      CheckDetailItem miDetailItem = null)
        {
            // A parent selection is required. Without one there is no item whose count can change.
            if (CS.CurrentParentItem == 0)
            {
                return new CommandResult(EErrorIds.CannotChangeThisItem);
            }

            // A missing keypad entry is rejected here instead of being treated as zero or one.
            if (countSpecification.HadEntry == false)
            {
                return new CommandResult(EErrorIds.IllegalOrderZero);
            }

            CommandResult result = OkToChangeCurrentItem();
            if (result.IsFailed)
            {
                return result;
            }

            var childDetail = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentChildItem) as DbMenuItemDetail;
            if (childDetail == null)
            {
                return CommandResult.Success;
            }

            var sortedEntry = CS.SortedDetail.FindEntry(childDetail);
            // An explicit detail item must be the currently selected child. Without one, the
            // selection must be a sorted entry that has not been consolidated.
            if (miDetailItem != null)
            {
                if (miDetailItem != childDetail)
                {
                    return new CommandResult(EErrorIds.CannotChangeThisItem);
                }
            }
            else if (sortedEntry == null)
            {
                return new CommandResult(EErrorIds.CannotChangeThisItem);
            }
            else if (sortedEntry.Consolidated)
            {
                return new CommandResult(EErrorIds.ConsolidatedItem);
            }

            if (childDetail.IsComboMealMainOrSide)
            {
                if (CS.ComboMeal.IsActive == false)
                {
                    return new CommandResult(EErrorIds.ComboMealOverEntry);
                }

                // Verify that the number of sides being entered comes out evenly
                // on the order of so many combo meals. In other words, you can't
                // have three combo meals and four side entries. Also, you cannot
                // have a positive and a negative at the same time (for some reason).

                int remainingQuantity = CS.ComboMeal.GetRemainingQuantity();
                int thisSideCount = CS.ComboMeal.GetCurrentSideQuantity(childDetail);
                // Sides still owed, plus this side's current absolute count, is the most that can
                // be entered now. For example, 2 remaining meals at 2 of this side each, with 1
                // already entered, allows 5.
                int totalSidesCollected = (remainingQuantity * thisSideCount) +
                                          Math.Abs(childDetail.Numerator);

                // The requested count is rounded up and made positive, so fractional and void
                // (negative) entries are measured against the same limit.
                int requestedSideCount = Math.Abs((int)CF.Ceiling(countSpecification.Value));
                if (totalSidesCollected < requestedSideCount)
                {
                    return new CommandResult(EErrorIds.ComboMealSideEntryRemaining, totalSidesCollected);
                }

                // When one meal holds several of this side, the entry must be a whole multiple of
                // that number. With 2 per meal, entering 3 is rejected.
                if (thisSideCount > 1 && (requestedSideCount%thisSideCount) != 0)
                {
                    // Must add all sides at one time, not one side at a time.
                    return new CommandResult(EErrorIds.SideItemQuantityMultiple, thisSideCount);
                }
            }

            result = OP.CheckSession.OptionallyGetPreviousRoundVoidPermissionWhenExistingItemChanging(childDetail);
            if (result.IsFailed)
            {
                return result;
            }

            // The item may be moved into the current round before the parent is re-read, so the
            // parent read below sees its new place.
            childDetail = CS.MoveToCurrentRoundIfNecessary(childDetail, OP);
            m_InitializationResult = ReadParentMenuItem();
            if (m_InitializationResult.IsFailed)
            {
                return m_InitializationResult;
            }

            // A top-level item changes its own count and rescales its condiments. A child is
            // counted on its own with its own definition.
            if (childDetail.Parent == null)
            {
                result = UpdateSelectedParentCount(countSpecification);
            }
            else
            {
                result = UpdateSelectedChildCount(countSpecification, childDetail);
            }

            if (result.IsSuccess)
            {
                MenuItemFeesHelper.AddMenuItemFeesToParentAndChildren(OP, childDetail);
            }

            // KDS state is updated whether or not the count change succeeded.
            CS.KdsState.UpdateOnVoid(childDetail);

            // Sorting and totals run before and after the extension notification, so the handlers
            // get a sorted check and the final state reflects any changes they made.
            CS.DoCalculateTotals = true;
            CS.SortCheckDetail();

            ExtSelectedItemChanged();
            CS.CalculateTotals();
            CS.SortCheckDetail();
            
            return result;
        }

        private CommandResult OkToChangeCurrentItem()
        {
            // detection w/out mi-type-specific check must be first because it depends on who the selected
            // parent is in order to reject anything changes to certain combo sides
            var childDetail = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) as DbMenuItemDetail;
            if (childDetail == null)
            {
                return CommandResult.Success;
            }

            if (childDetail.AnyManualDiscounts())
            {
                return new CommandResult(EErrorIds.SeatDiscountsNotification);
            }

            if (CS.GuestCheck.HasActiveDeposit && childDetail.RentalDeposit)
            {
                return new CommandResult(EErrorIds.ImpactsDepositMI);
            }

            return CommandResult.Success;
        }

        private CommandResult UpdateSelectedChildCount(CountSpecification countSpecification,
                                                       DbMenuItemDetail childDetail)
        {
            var result = CommandResult.Success;

            var miData = new MiData();
            if (miData.Read(OP, childDetail.MenuItemDefID, childDetail.MenuItemPriceID) == false)
            {
                return new CommandResult(EErrorIds.CannotChangeDueTo, miData.LastResult);
            }

            // Weighed items get their count from the scale, so a keyed count is refused.
            if (miData.Class.CountEntryType == CountEntryType.WeighItem)
            {
                return new CommandResult(EErrorIds.CntEntryTypeIsWeigh);
            }

            result = CheckMenuItemAvailabilityAndUpdateSpecialCount(countSpecification, childDetail, miData.Class);
            if (result.IsFailed)
            {
                return result;
            }

            // The count before the change is passed to the combo so that it updates its side tally
            // by the difference. When the combo reaches zero remaining, the selection is cleared.
            int currentCount = childDetail.Numerator;
            result = SetChildCount(childDetail, countSpecification.Value, miData.Class, miData.Price);
            if (childDetail.IsComboMealMainOrSide)
            {
                CS.ComboMeal.UpdateSideOrderedCount(childDetail, currentCount);
                if (CS.ComboMeal.GetRemainingQuantity() == 0)
                {
                    CS.ComboMeal.ComboComplete();
                    CS.CurrentChildItem = 0;
                    CS.CurrentParentItem = 0;
                }
            }
            return result;
        }

        private CommandResult UpdateSelectedParentCount(CountSpecification countSpecification)
        {
            CommandResult result;

            // The old count and total are taken before the count changes, so the delta passed to
            // the condiments is new minus old.
            var oldSalesCount = m_ParentMiDetail.SalesCount;
            var oldTotal = m_ParentMiDetail.Total;

            result = VerifyCount(m_ParentMiClass, countSpecification);
            if (result.IsFailed)
            {
                return result;
            }

            result = CheckMenuItemAvailabilityAndUpdateSpecialCount(countSpecification, m_ParentMiDetail, m_ParentMiClass);
            if (result.IsFailed)
            {
                return result;
            }

            decimal unitTotal = CalculateUnitTotal(m_ParentMiDetail);
            var childDetailTotal = new ChildDetailPriceTotal(m_ParentMiDetail, null);
            result = CalculateCountTotal(childDetailTotal, countSpecification, m_ParentMiClass, unitTotal);
            if (result.IsFailed)
            {
                return result;
            }
            // The delta is read from the detail after CalculateCountTotal has run, so a count it
            // changed or clamped is what the condiments follow. A failed CalculateCountTotal
            // returns before the condiment step.
            var delta = m_ParentMiDetail.SalesCount - oldSalesCount;
            if (LogEnabled)
            {
                var s = String.Format("UpdateSelectedParentCount for {0}: delta {1}, count {2} -> {3}, ttl {4} -> {5}",
                    Format(m_ParentMiDetail),
                    delta,
                    oldSalesCount, m_ParentMiDetail.SalesCount,
                    oldTotal, m_ParentMiDetail.Total);
                Log(s);
            }

            result = UpdateCondimentCountsForParent(m_ParentMiDetail, delta);
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        private CommandResult UpdateCondimentCountsForParent(DbMenuItemDetail parentDetail, int delta)
        {
            // No change in the parent count means no condiment scaling is needed. This also keeps
            // later divisions from working on an unchanged base.
            if (delta == 0)
            {
                return CommandResult.Success;
            }

            // Condiments scale with the parent only when their entry follows the parent count.
            // Otherwise their counts stay as they were entered.
            if (parentDetail.CondimentEntryAssumesParentCount == false)
            {
                return CommandResult.Success;
            }

            foreach (var condimentDetail in parentDetail.Condiments)
            {
                var result = UpdateCondimentCount(parentDetail, condimentDetail, delta);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            return CommandResult.Success;
        }

        private CommandResult UpdateCondimentCount(DbMenuItemDetail parentDetail, DbMenuItemDetail condDetail, int delta)
        {
            try
            {
                var oldCount = condDetail.SalesCount;
                var oldNumerator = condDetail.Numerator;
                var oldDenominator = condDetail.Denominator;
                var oldTotal = condDetail.Total;

                // Multiplying by the delta before dividing by the parent's old count keeps the
                // condiment's share per parent. With a parent going from 2 to 5 (delta 3), months
                // is 2, and a condiment count of 4 becomes 4 + 4*3/2 = 10.
                var months = parentDetail.SalesCount - delta;

                var count = condDetail.SalesCount * delta / months;
                condDetail.SalesCount += count;

                // The numerator is multiplied before it is divided, so a count that is not a
                // multiple of the parent's is not cut to zero. For example, a numerator of 3 over
                // an old count of 2 gives 3 * 5 / 2 = 7.
                condDetail.Numerator = condDetail.Numerator * parentDetail.SalesCount / months;

                // The total is scaled by the same per-parent share as the count. Since Total is
                // divided rather than truncated, any remainder stays proportional.
                var newTotal = condDetail.Total/months;
                condDetail.Total += newTotal*delta;
                if (LogEnabled)
                {
                    var s = String.Format("  UpdateCondimentCount for {0}: delta {1}, count {2} -> {3}, frac {4}/{5} -> {6}/{7}, ttl {8} -> {9}",
                        Format(condDetail),
                        delta,
                        oldCount, condDetail.SalesCount,
                        oldNumerator, oldDenominator, condDetail.Numerator, condDetail.Denominator,
                        oldTotal, condDetail.Total);
                    Log(s);
                }
            }
            catch (Exception)
            {
                return new CommandResult(EErrorIds.MiSetCountError); // works for condiments as well
            }

            return CommandResult.Success;
        }

        private decimal CalculateUnitTotal(DbMenuItemDetail miDetail)
        {
            // 2472 Decimal total
            decimal unitTotal = 0.0M;
            // count can be zero in the case of consolidations
            if (miDetail.DecimalSalesCount != 0)
            {
                // Abs keeps the unit price positive for voided items, whose total and count are
                // negative.
                unitTotal = Math.Abs(miDetail.Total/miDetail.DecimalSalesCount);
            }
            return unitTotal;
        }

        private CommandResult SetLevel()
        {
            if (m_ParentMiDetail == null)
            {
                return CommandResult.Success;
            }

            CommandResult result = OkToChangeCurrentItem();
            if (result.IsFailed)
            {
                return result;
            }

            var masters = new List<DbMenuItemMaster>();
            if (m_ParentMiClass.ParticipatesInMasterSwitching && m_ParentMiMaster.MasterGrpObjNum != 0)
            {
                masters = DS.ReadMenuItemMastersByMasterGroupNum(m_ParentMiMaster.MasterGrpObjNum);
                if (LogEnabled)
                {
                    Log("Switching masters for existing parent. Found " + masters.Count + " masters for master group # " + m_ParentMiMaster.MasterGrpObjNum);
                    LogMasterList(masters);
                }
            }
            else
            {
                Log("Switching within one master, doesn't participate in switch or master group is 0");
                masters.Add(m_ParentMiMaster);
            }

            // The parent is re-ordered at its current sales count through the normal order path,
            // with fresh parameters. Masters in the same master group are offered only when the
            // class takes part in switching.
            m_SwitchingParent = true;

            KeyboardData.Text = m_ParentMiDetail.SalesCount.ToString();
            m_Parameters = new MenuItemNumberParameters();

            result = OrderMenuItem(masters);
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        private CommandResult OrderMenuItem(List<DbMenuItemMaster> masters)
        {
            // this ugly hack fixes a B-51274 problem since
            // setting selections is not allowed in ChangePlating mode

            if (CS.OpsProc.OpsContext.DetailDragMode == DetailDragMode.ChangePlating)
            {
                CS.OpsProc.OpsContext.DetailDragMode = DetailDragMode.ChangeSeat;
            }

            CommandResult result = OrderMenuItemInternal(masters);
            if (result.IsSuccess)
            {
                // hides non-recalcs if check totals visible, otherwise we accept fields as they are
                CS.OptionallyHideSummaryTotalsWhenCheckChanged(); 
            }

            if (CS.AutoDiscountsActive)
            {
                CS.DoCalculateTotals = true;
                CS.AddAutomaticDiscounts = true;
            }

            // The Bakery tax is deferred until totals finish, because the recalculation would
            // apply its factoring before the new line is in place.
            if (result.IsFailed == false)
            {
                // calculate totals recalculates tax, but the tax wasn't in the lines it
                // expected when applying its special factoring for the Bakery tax, so
                // we will defer that until after totals are complete.

                CS.DoBakeryTax = true;
            }

            return result;
        }

        private CommandResult OrderMenuItemInternal(List<DbMenuItemMaster> masters)
        {
            #region new order
            if (m_Parameters == null)
            {
                m_Parameters = new MenuItemNumberParameters();
            }

            //
            // If events are enabled and there isn't a currently defined event for
            // the check, create one now.
            //

            if (CS.GuestCheck.CheckTransactionIsActive == false
                &&
                OP.TransactionState.PropertyParm.General.EnableEventsReporting
                &&
                CS.DefaultCheckEventID == 0)
            {
                //
                // The event code uses the active main and sub levels, so ensure they
                // are initialized correctly.
                //

                CommandResult result = BeginCheckEvent.GroupEventLink(mHandler, true);
                if (result.IsSuccess)
                {
                    if ((CS.GuestCheck.EventMainMenuLevel > 0 ||
                         CS.GuestCheck.EventSubMenuLevel > 0) &&
                        (m_Parameters.CommandData.MainMenuLevel != CS.ActiveMainLevel ||
                         m_Parameters.CommandData.SubMenuLevel != CS.ActiveSubLevel))
                    {
                        m_Parameters.CommandData.MainMenuLevel = CS.ActiveMainLevel;
                        m_Parameters.CommandData.SubMenuLevel = CS.ActiveSubLevel;
                    }
                }
                else
                {
                    return result;
                }
            }

            // this will re-check if groups view is displayed or group summary has been chosen
            // so we can ensure the correct master is selected 
            CommandResult r = CheckToMovePastCurrentParent(masters, m_Parameters.CommandData);
            if (r.IsFailed)
            {
                return r;
            }

            if (m_Parameters.CommandData.DefinitionSequence != 0 &&
                m_Parameters.CommandData.Source == MenuItemCommandDataSource.CondimentOrderer)
            {
                // kbactie took care of this
                m_Parameters.CondimentGroupOrComboSide = m_Parameters.CommandData.CondimentGroup;
            }

            m_MiData = new MenuItemInstanceData();

            r = ReadMenuItemInfo(masters, m_MiData, m_Parameters);
            if (r.IsFailed)
            {
                return r;
            }

            TransactionPrivileges optPrivilegeNonSmartMod =  TransactionPrivileges.None;
            bool needsAuthPreservationEnabled = false;

            // Privilege groups 1 to 3 are employee, manager and unauthorized meals. Each needs the
            // matching employee authorization, and a refusal cancels the order.
            switch (m_MiData.MiClass.PrivilegeGroup)
            {
                case 1: // Employee Meals 
                    optPrivilegeNonSmartMod = TransactionPrivileges.SmartModEmployeeMeals;
                    needsAuthPreservationEnabled = true;
                    break;   
                case 2: // Manager Meals
                    optPrivilegeNonSmartMod = TransactionPrivileges.SmartModManagerMeals;
                    needsAuthPreservationEnabled = true;
                    break;
                case 3: // Unauthorized Meals
                    optPrivilegeNonSmartMod = TransactionPrivileges.SmartModUnauthorized;
                    needsAuthPreservationEnabled = true;
                    break;              
            }

            if (needsAuthPreservationEnabled)
            {
                if (OP.CheckEmployeeTransAuth(optPrivilegeNonSmartMod, EAuthorizationIds.SmartMod) == false)
                {
                    return CommandResult.Cancelled;
                }
            }

            r = CheckToConsumeKeyboard(m_MiData);
            if (r.IsFailed)
            {
                return r;
            }

            // A nonzero count from the parameters replaces any keyed count, so the keypad is not
            // needed for it.
            if (m_Parameters.Count != 0)
            {
                //
                // When the count is set via advanced modifiers, the expectation is that
                // the order is done with an internal count (i.e. the KB doesn't have a
                // count in it) and we use the count being provided by the caller instead.
                //
                CS.LineTotals.Count = m_Parameters.Count;
            }

            r = ParseMenuItemOrderKeyboard();
            if (r.IsFailed)
            {
                return r;
            }

            // Checks run in order: count, inquire, auto-ordered parent, transaction start, seat,
            // deposit, availability flag, combo and covers. Each one stops the order at the first
            // failure.
            r = VerifyCount(m_MiData.MiClass, m_CountSpecification);
            if (r.IsFailed)
            {
                return r;
            }

            r = CheckForInquire();
            if (r.IsFailed)
            {
                return r;
            }

            r = AutoOrderParent();
            if (r.IsFailed)
            {
                return r;
            }
            
            r = CheckToBeginTransaction();
            if (r.IsFailed)
            {
                return r;
            }
            
            // Condiments are not checked against the current seat. Only items that are not
            // condiments need a valid seat.
            if (m_MiData.MiClass.Cndmnt == false)
            {
                r = CS.CheckCurrentSeat(m_MiData.MiClass.PostToCovers);
                if (r.IsFailed)
                {
                    return r;
                }
            }

            if (CS.GuestCheck.HasActiveDeposit && m_MiData.MiClass.RentalDeposit)
            {
                return new CommandResult(EErrorIds.ImpactsDepositMI);
            }

            if (m_MiData.MiDefinition.OutOfMenuItem)
            {
                return new CommandResult(EErrorIds.ItemOutOfMenuNowAvailable);
            }

            r = CS.ComboMeal.CheckNewMenuItem(m_MiData, m_CountSpecification, m_Parameters);
            if (r.IsFailed)
            {
                return r;
            }

            CS.ClearSelectionsIfComboCompletes = CS.ComboMeal.State.ClearSelectionsWhenOrderComplete;

            r = validateGuestCount();
            if (r.IsFailed)
            {
                return r;
            }

            DbMenuItemDetail outMiDetail;
            // When part two fails, any special count already taken from stock is given back. Fees
            // and combo completion still run with a detail that may be null.
            r = OrderMenuItemPart2(out outMiDetail);
            if (r.IsFailed)
            {
                RestoreAvailability();
            }

            var impl = new MenuItemFeesHelper(OP);
            impl.AddMenuItemFees(outMiDetail);

            // try to make sure we use the menu item's condiment page if there is one
            // (that fails when there are autochained parent op codes)
            if (r.IsSuccess && m_MiData.MiClass.AnyRequiredCondiments())
            {
                if (mHandler != null && mHandler.InitiatingCommand != null)
                {
                    mHandler.InitiatingCommand.PopupPage = m_MiData.MiClass.PopupCondOrderPageObjNum;
                    if (mHandler.InitiatingCommand.PopupPage == 0)
                    {
                        mHandler.InitiatingCommand.PopupPage = CS.RvcParm.General.PopupCondOrderPageObjNum;
                    }
                }
            }

            CS.ComboMeal.MenuItemOrderComplete(r, m_Parameters, outMiDetail);

            // Selections are cleared when the combo has finished, so the next order starts with
            // nothing selected.
            if (CS.ClearSelectionsIfComboCompletes && CS.ComboMeal.IsActive == false)
            {
                // next one doesn't order so make
                // it pristine before we return
                CS.ClearDetailSelections();
            }

            return r;
            #endregion new order
        }

        private CommandResult validateGuestCount()
        {
            // Covers come from the count entered, multiplied by the definition's guest count when
            // that is nonzero. The check's covers may not go over 32767 in total.
            if (m_MiData.MiClass.PostToCovers)
            {
                int guestCount = 0;
                int miDfeinationCount = m_MiData.MiDefinition.GuestCount;
                if (miDfeinationCount == 0)
                {
                    guestCount = m_CountSpecification.Count;
                }
                else
                {
                    guestCount = miDfeinationCount * m_CountSpecification.Count;
                }

                // adding new guest count to current guest count and make sure that this has not exceeded the limit (32767)
                if (CS.GuestCheck.Covers + guestCount > 32767)
                {
                    return new CommandResult(EErrorIds.TouchSeatCoverLimitIsExceed);
                }
            }

            return CommandResult.Success;
        }

        private CommandResult OrderMenuItemPart2(out DbMenuItemDetail miDetail)
        {
            miDetail = null;

            SetVoidAndReturnState(m_MiData);

            CommandResult r = CheckAvailability(1);
            if (r.IsFailed)
            {
                return r;
            }

            r = AssembleMenuItemData(m_MiData, m_CountSpecification, m_Parameters);
            if (r.IsFailed)
            {
                return r;
            }

            r = CheckVoidAndReturnPrivileges();
            if (r.IsFailed)
            {
                return r;
            }

            if (m_Parameters.OverridePrice)
            {
                m_MiData.Total = m_Parameters.Price;
            }

            OpsMenuItemEventArgs mie;
            r = RaisePreviewEvent(m_MiData, out mie);
            if (r.IsFailed)
            {
                return r;
            }

            // deferred until after the preview event
            if (CS.RvcParm.Format.SortCurrentRound || 
                (!CS.OpsProc.OpsContext.ViewByItemEntry 
                 &&
                 (CS.OpsProc.OpsContext.ViewBySeat || 
                  CS.OpsProc.OpsContext.DetailViewBySeat ||
                  CS.OpsProc.OpsContext.ViewByCourse ||
                  CS.OpsProc.OpsContext.DetailViewByCourse)))
            {
                // by deferring things, we only do it when needed as the check is added, instead of in CalcTotals where check remains unchanged
                // but we have to live with the check as added (comp/cancel items) or return to default in the if CheckSelected() null
                CS.SortedDetail.List.DeferNotification = true; 
                CS.DoSortCheckDetail = true;
            }

            // When adding fails, the extension still gets the menu item event, with no detail.
            r = AddItemToCheck(m_MiData, out miDetail, mie);
            if (r.IsFailed)
            {
                ExtMenuItemEvent(m_MiData, null, mie);
                return r;
            }

            CheckToSwitchMenuLevels(m_MiData);

            return CommandResult.Success;
        }

        private CommandResult CheckAvailability(int level)
        {
            // Stock is not checked when the definition does not track it, in training mode, or for
            // voids and returns.
            if (m_MiData.MiDefinition.CheckAvailability == false || CS.TransState.TrainingModeActive)
            {
                return CommandResult.Success;
            }

            if (m_MiData.Void || m_MiData.Return)
            {
                return CommandResult.Success;
            }

            var actAvail = 0;
            CommandResult r = Posting.Update.UpdateMiSpecialCount(OP, m_MiData.MiDefinition, m_CountSpecification.Count, out actAvail);
            // From level 3 onward the user is only told about the reduced count, since an earlier
            // level already accepted a smaller quantity.
            if (r.IsSuccess && level > 2)
            {
                // after this point we are going to do something, but give them a message
                // otherwise if you get the success we would quietly decrease 10 to 5 without telling the user 
                // or you might get an error if 5 pieces were sold but they only order 4.
                OP.ShowMessage(EPromptsIds.ItemAvailability, m_CountSpecification.Count, m_MiData.MiDefinition.Name1);
            }

            if (r.IsFailed)
            {
                if (r.Id == EErrorIds.MenuItemNotAvail
                    &&
                    r.InnerResult != null &&
                    r.InnerResult is PosCoreResult &&
                    ((PosCoreResult) r.InnerResult).Id == PosCoreText.EPosCoreResultIds.SpecialCountExhausted)
                {
                    // When stock is short but some remains, the count is lowered to what is
                    // available and the check is tried again at the next level. At level 1 the
                    // user is asked first, and a refusal cancels.
                    if (actAvail > 0)
                    {
                        if (level > 1 || 
                            OP.AskQuestion(EPromptsIds.ExtItemAvailability, actAvail, m_MiData.MiDefinition.Name1))
                        {
                            m_CountSpecification.Numerator = actAvail;
                            r = CheckAvailability(++level);
                        }
                        else
                        {
                            return CommandResult.Cancelled;
                        }
                    }
                    else
                    {
                        return new CommandResult(EErrorIds.ItemNoAvailExtended, m_MiData.MiDefinition.Name1);
                    }
                }

                return r;
            }

            // The amount taken from stock is recorded so that RestoreAvailability can return it if
            // the order fails later.
            m_DecrementingSpecialCount = m_CountSpecification.Numerator;

            // use the same data as you would to show special count, to make sure the number lines up. TT#335173
            MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(new MenuItemSummaryEntry(m_MiData.MiDefinition), OP);

            return CommandResult.Success;
        }

        private void RestoreAvailability()
        {
            // Stock is given back only when some was taken. Voids, returns and exempt items leave
            // this value at zero.
            if (m_DecrementingSpecialCount > 0)
            {
                Posting.Update.RestoreMiSpecialCount(OP, m_MiData.MiDefinition, m_DecrementingSpecialCount);
            }
        }

        private CommandResult CheckToBeginTransaction()
        {
            var savePreserveTransactionActiveFlag = false;
            if (CS.GuestCheck.CheckTransactionIsActive == false)
            {
                savePreserveTransactionActiveFlag = true;
                Log("**** Checking to begin fast transaction");
            }

            CommandResult r = CommandResult.Success;
            if (CS.GuestCheck.CheckTransactionIsActive == false)
            {
                if (mHandler == null)
                {
                    r = new CommandResult(EErrorIds.InvalidCmdOperation);
                }
                else
                {
                    r = mHandler.CheckFastTransaction();
                }
            }

            if (savePreserveTransactionActiveFlag)
            {
                Log("**** After checking to being fast transaction");
            }

            return r;
        }

        private CommandResult ParseMenuItemOrderKeyboard()
        {
            try
            {
                m_CountSpecification = new CountSpecification();

                // A count already entered on the line comes first. The keypad text is kept only as
                // a separate entry value, for the linked-flavor screen.
                if (CS.LineTotals.CountEntered)
                {
                    m_CountSpecification.Value = CS.LineTotals.Count;
                    m_CountSpecification.HadEntry = true;

                    // This block was added for a very specific case.
                    // A flavor of another item is ordered via the OPS Pos
                    // Button ops code. No pictorial is associated with this op code.
                    // This of course produces the 'linked flavor selection screen'.
                    // The screen come up with the parent clearly shown (incl total),
                    // a default count of 1 of the selected flavor and a count and Total for
                    // the SELECTED FLAVOR, cleared out. None of the normal mechanisms, 
                    // e.g. keypad entry, uservar, tender count, uservar for amount: kpd,
                    // etc., captured the value or specified a default for the Total field.
                    // Now we have a calculated value. The calculated value should take
                    // precedence over any entry in the KPD - like if we tried to count
                    // of KPD entry between 0 and 1. FIX: DCS-18202.

                    decimal tempEntryValue;
                    if (KeyboardData.Text.Length > 0 &&
                        MathUtils.StringToDecimal(KeyboardData.Text, out tempEntryValue) ==
                        MathUtils.ToIntResult.Success)
                    {
                        m_CountSpecification.KbEntryValue = tempEntryValue;
                    }
                    return CommandResult.Success;
                }

                CommandResult result = m_CountSpecification.Parse(KeyboardData, OP.OpsNumberFormatInfo);
                if (result.IsFailed)
                {
                    return result;
                }

                if (m_CountSpecification.HadEntry)
                {
                    return CommandResult.Success;
                }

                // When an existing parent is replaced, its current count is kept instead of the
                // default of 1. HadEntry is reset so later checks do not treat this as a keyed
                // count.
                if (ReplacingExistingParent() && !m_MiData.MiClass.Cndmnt)
                {
                    // original count is whatever it was when we read instead of forcing a 1
                    KeyboardData.Text = m_ParentMiDetail.SalesCount.ToString(); 
                    result = m_CountSpecification.Parse(KeyboardData, OP.OpsNumberFormatInfo);
                    if (result.IsFailed)
                    {
                        return result;
                    }

                    // so that it's not misleading if any post-processing code checks this
                    m_CountSpecification.HadEntry = false;
                }
            }
            finally
            {
                // The keypad is always cleared, even when parsing fails or a count was already
                // entered, so the text is never used twice.
                KeyboardData.Clear();
            }

            return CommandResult.Success;
        }

        private CommandResult CheckToConsumeKeyboard(MenuItemInstanceData miData)
        {
            // During combo steps, and when the price is overridden, the keypad is left for the
            // combo or for the override.
            if (CS.ComboMeal.IsActive)
            {
                // keypad shouldn't be given away while combo steps
                return CommandResult.Success;
            }

            if (m_Parameters.OverridePrice)
            {
                return CommandResult.Success;
            }

            CommandResult r = CommandResult.Success;

            try
            {
                if (miData.MiClass.Open)
                {
                    r = OP.GetPriceFromKeyboardAreaOrUser(KeyboardData, // labeled PLU Price
                                                          ETitlesIds.AmountToOrder,
                                                          miData.MiDefinition.Name1);

                    if (r.IsFailed)
                    {
                        // Failures are thrown and then turned back into the result, so both the
                        // price prompt and the seat prompt end the same way.
                        throw new CommandResultException(r);
                    }
                    miData.UnitTotal = CS.LineTotals.Price;
                }

                if (miData.MiClass.PromptForSeat && 
                    miData.MiClass.LdsItem == false &&
                    CS.GuestCheck.IsWasteActive == false)
                {
                    miData.OverrideSeat = OP.GetSeatNumberFromUser();
                    if (miData.OverrideSeat.HasValue)
                    {
                        if (CS.GuestCheck.SeatClosed(miData.OverrideSeat.Value))
                        {
                            throw new CommandResultException(new CommandResult(EErrorIds.CannotOrderToClosed,
                                                                               miData.OverrideSeat.Value));
                        }

                        if (CS.GuestCheck.FilteringActive && CS.GuestCheck.Detail.SeatFilter.Contains(
                            miData.OverrideSeat.Value) == false)
                        {
                            throw new CommandResultException(new CommandResult(EErrorIds.InvalidCurrentSeat));
                        }

                        // The seat is made current only when it is open and, if filtering is
                        // active, within the seat filter.
                        CS.GuestCheck.SetCurrentSeat(miData.OverrideSeat.GetValueOrDefault());
                    }
                }
            }
            catch (CommandResultException ex)
            {
                r = ex.CmdResult;
            }
            return r;
        }

        private void CheckToSwitchMenuLevels(MenuItemInstanceData miData)
        {
            // Returning to the default level takes priority over a specific level index. An index
            // of 0 leaves the level unchanged.
            if (miData.MiClass.TransDfltMain)
            {
                CS.ActiveMainLevel = CS.DefaultMainLevel;
            }
            else if (miData.MiClass.MainMenuLvlIndex != 0)
            {
                Log("Switching main level from {0} to {1}", CS.ActiveMainLevel, miData.MiClass.MainMenuLvlIndex);
                CS.ActiveMainLevel = miData.MiClass.MainMenuLvlIndex;
            }

            if (miData.MiClass.TransDfltSub)
            {
                CS.ActiveSubLevel = CS.DefaultSubLevel;
            }
            else if (miData.MiClass.SubMenuLvlIndex != 0)
            {
                Log("Switching sub level from {0} to {1}", CS.ActiveSubLevel, miData.MiClass.SubMenuLvlIndex);
                CS.ActiveSubLevel = miData.MiClass.SubMenuLvlIndex;
            }

            // Menu-class levels not bound to a parent go back to their defaults after every order.
            foreach (var link in CS.TransState.RvcMenuLevels.MenuLevels)
            {
                if (link.MenuLevelType == MenuLevelType.MEL_MENU_CLASS && !link.BoundToParent)
                {
                    CS.SetActiveMenuLevel(link.ObjectNumber, CS.GetDefaultMenuLevel(link.ObjectNumber));
                }
            }
        }

    }
}
