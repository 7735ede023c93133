/*
 * Repeats the previous round by adding new copies of the repeatable menu items already on the
 * guest check. For each item, a copy is added directly when both menu levels are kept, or when the
 * item's own definition is valid at the target levels; in that second case the price is then
 * replaced for those levels. Otherwise the definition active at the target levels is looked up,
 * the item is ordered again by its object number, and its references and condiments are
 * reattached. CS.ActiveMainLevel and CS.ActiveSubLevel are switched for a while and written back
 * from the snapshot taken at the start. The fields carry availability counts between the helpers.
 */
using System;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;
using System.Collections.Generic;
using Elmetor.Ops.Posting;
using Elmetor.Ops.Operations;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    class RepeatRound : CommandHandlerBase
    {
        /// <summary>
        /// Set to each item's SalesCount at the start of its iteration, then lowered by
        /// GetNumberOfItemsAvailable when stock is short; AddCopyOfParentItem and
        /// UpdateSelectedItemCount use the lowered value.
        /// </summary>
        private int cntItemsAllowed = 0;
        /// <summary>
        /// Adds up shortfalls and ordering failures over every item of the run; RunCommand never
        /// resets it.
        /// </summary>
        private int cntItemsFailed = 0;
        /// <summary>
        /// activeMainLevel and activeSubLevel hold the menu levels in force when RunCommand
        /// started; RestoreMenuLevels and the price branch write them back after the levels are
        /// changed for a lookup or a price.
        /// </summary>
        private int activeMainLevel = 0;
        private int activeSubLevel = 0;

        protected override CommandResult AllowCommand()
        {
            // The test flags are OR-ed into one mask that TestState checks before the repeat may
            // start.
            return TestState(TestTransFullyStartedAndIdle | TestNotVoid |
                             TestNotTransVoid | TestCoversEntered |
                             TestTableEntered | TestCheckIdEntered |
                             TestTenderRequired | TestMemoTenderRequired | TestReturnNotAllowed |
                             TestNotCreditCardPosting | TestNotClosedCheckAdjust);
        }

        protected override CommandResult RunCommand()
        {
            var result = CommandResult.Success;

            // The repeat is refused while the check detail is filtered, and also when
            // CheckItemEnteredThisRound reports true, before any item is examined.
            if (CS.GuestCheck.FilteringActive)
            {
                return new CommandResult(EErrorIds.REPEAT_ROUND_NOT_FILTERED);
            }
            if (CS.GuestCheck.CheckItemEnteredThisRound())
            {
                return new CommandResult(EErrorIds.REPEAT_ROUND_NO_CURRENT_ITEM);
            }

            var details = CS.GuestCheck.Detail.GetMenuItemList();
            // Candidates come from every menu item on the check detail. The filter can throw a
            // CommandResultException from ValidateSeatNum, and that exception leaves RunCommand
            // uncaught here.
            var repeatableItems = GetRepeatableMenuItemList(details);

            if (repeatableItems == null || repeatableItems.Count == 0)
            {
                return new CommandResult(EErrorIds.REPEAT_ROUND_NO_ITEMS);
            }
            // Counts only items whose definition lookup at the new levels fails or whose lookup
            // prompt is declined. Items skipped for a missing definition or class, a missing
            // price, low availability, bad condiments or an ordering failure are not counted.
            int cntItems = 0;

            // This snapshot is what every later restore of the menu levels returns to.
            activeMainLevel = CS.ActiveMainLevel;
            activeSubLevel = CS.ActiveSubLevel;

            foreach (var item in repeatableItems)
            {
                DbMenuItemDefinition menuItemDefinition = item.GetDbMenuItemDefinition(DS, CS.RvcConfig.RevCtrID);
                DbMenuItemClass menuItemClass = item.GetDbMenuItemClass(DS, CS.RvcConfig.RevCtrID);

                // An item whose definition or class cannot be read is only logged and skipped; no
                // error is shown and cntItems is unchanged.
                if (menuItemDefinition == null || menuItemClass == null)
                {
                    OpsLogger.LogAlways(string.Format("Repeat Round: Unable to repeat Mi with object # {0} as menu item definition or class " +
                        "not found", item.MiObjNum));
                    continue;
                }

                // Resets the allowance per item so a shortfall on one item does not carry over to
                // the next.
                cntItemsAllowed = item.SalesCount;
                DbMenuItemDetail itemAdded = new DbMenuItemDetail();
                // When both levels are kept, the copy is added at its original levels without
                // checking level bits or price, provided stock allows it.
                if (item.KeepMainLevelWithRepeatRounds && item.KeepSubLevelWithRepeatRounds)
                {
                    if (GetNumberOfItemsAvailable(item))
                    {
                        itemAdded = AddCopyOfParentItem(item, menuItemDefinition, cntItemsAllowed);
                        UpdateOnKds(itemAdded);
                    }
                }
                else
                {
                    int mainLevel = item.MainMenuLvlIndex;
                    int subLevel = item.SubMenuLvlIndex;

                    // Each level that is not kept is taken from the current active level. For
                    // example, an item rung at main level 2 with KeepMainLevelWithRepeatRounds
                    // false, while main level 1 is active, is repeated at main level 1 and keeps
                    // its own sub level.
                    if (!item.KeepMainLevelWithRepeatRounds)
                    {
                        mainLevel = CS.ActiveMainLevel;
                    }
                    if (!item.KeepSubLevelWithRepeatRounds)
                    {
                        subLevel = CS.ActiveSubLevel;
                    }
                    //If new menu is found, add the new menu item
                    if (menuItemDefinition.MainLevels.CheckBit(mainLevel) &&
                        menuItemDefinition.SubLevels.CheckBit(subLevel))
                    {
                        // Reached only when the original definition has both target level bits
                        // set, so the same definition is reused and only its price is swapped.
                        if (GetNumberOfItemsAvailable(item))
                        {
                            //Make sure the new menu item's price is the same at the current/new selected menu/submenu level
                            DbMenuItemPrice menuDef = MenuItemOrderer.ReadPrice(OP, item.MenuItemDefID, item.MapPriceToSublvl ? subLevel : mainLevel);
                            // The price is read at the sub level when MapPriceToSublvl is set,
                            // otherwise at the main level; if no price exists there, an error is
                            // shown, the snapshot levels are written back and the item is skipped.
                            if (menuDef == null)
                            {
                                OP.ShowError(new CommandResult(EErrorIds.MENUITEM_PRICE_NOT_AVAILABLE_AT_LEVEL, item.Name));
                                CS.ActiveMainLevel = activeMainLevel;
                                CS.ActiveSubLevel = activeSubLevel;
                                continue;
                            }
                            // The copy is added first, then repriced. ReplaceItemsPrice leaves the
                            // target levels active, which is why the snapshot is written back two
                            // steps later. Fees are added after the new price is in place.
                            itemAdded = AddCopyOfParentItem(item, menuItemDefinition, cntItemsAllowed);
                            ReplaceItemsPrice(itemAdded, mainLevel, subLevel);
                            MenuItemFeesHelper.AddMenuItemFeesToParentAndChildren(OP, itemAdded);

                            UpdateOnKds(itemAdded);

                            CS.ActiveMainLevel = activeMainLevel;
                            CS.ActiveSubLevel = activeSubLevel;
                        }
                    }
                    else//Look up new menu item to repeat
                    {
                        // The target levels are made active before the lookup and stay active
                        // through AddNewDefinitionItem, whose condiment check reads
                        // CS.ActiveMainLevel and CS.ActiveSubLevel.
                        CS.ActiveMainLevel = mainLevel;
                        CS.ActiveSubLevel = subLevel;

                        DbMenuItemDefinition newMiDef = MenuItemOrderer.GetCurrentActiveMenuItemDefinition(item.MiObjNum, OP.OpsContext, null);
                        if (newMiDef == null)
                        {
                            // The levels are restored before the error or the prompt. If the user
                            // agrees to look up, the second lookup therefore runs at the snapshot
                            // levels, and AddNewDefinitionItem then checks condiments at those
                            // levels too.
                            RestoreMenuLevels();
                            if (!item.PromptToLookUpDefinitionWithRepeat)
                            {
                                cntItems++;
                                OP.ShowError(new CommandResult(EErrorIds.REPEAT_ROUND_LOOKUP_FAILED, item.Name));
                                continue;
                            }
                            if (!OP.AskQuestion(EPromptsIds.REPEAT_ROUND_LOOKUP, item.Name))
                            {
                                cntItems++;
                                continue;
                            }
                            newMiDef = MenuItemOrderer.GetCurrentActiveMenuItemDefinition(item.MiObjNum, OP.OpsContext, null);
                            if (newMiDef == null)
                            {
                                cntItems++;
                                OP.ShowError(new CommandResult(EErrorIds.REPEAT_ROUND_LOOKUP_FAILED, item.Name));
                                continue;
                            }
                        }
                        // Every false path of AddNewDefinitionItem restores the levels itself, so
                        // skipping to the next item is enough here.
                        if (!AddNewDefinitionItem(item, menuItemDefinition, menuItemClass, newMiDef))
                        {
                            continue;
                        }
                        // For a multi-count item, the count is set from cntItemsAllowed, which may
                        // be lower than SalesCount. For example, SalesCount 4 with SpecialCount 2
                        // updates the count to 2.
                        if (item.SalesCount > 1)
                        {
                            MenuItemOrderer.UpdateSelectedItemCount(this, cntItemsAllowed, null);
                        }
                        RestoreMenuLevels();
                    }
                }
                // These flags are set whenever an iteration is not cut short by continue,
                // including when an availability check stopped the copy from being added.
                CS.DoCalculateTotals = true;
                CS.DoAutoComboOnFly = true;
                CS.DoSortCheckDetail = true;
            }

            // Any counted lookup failure turns the whole command into MENUITEM_REPEAT_FAILED
            // carrying that count, even if other items were added.
            if (cntItems > 0)
            {
                return new CommandResult(EErrorIds.MENUITEM_REPEAT_FAILED, cntItems.ToString());
            }

            return result;
        }

        /// <summary>
        /// Orders the item again through MenuItemOrderer by the original's MiObjNum; newMiDef is
        /// used only to judge whether the condiments still fit. On any false return the menu levels
        /// are already restored. On success the target levels stay active and the caller restores
        /// them.
        /// </summary>
        private bool AddNewDefinitionItem(DbMenuItemDetail detail, DbMenuItemDefinition menuItemDef, 
            DbMenuItemClass miClass, DbMenuItemDefinition newMiDef)
        {
            CommandResult result = CommandResult.Success;

            // This check may lower cntItemsAllowed, and that value is used later by the caller's
            // count update.
            if (!GetNumberOfItemsAvailable(detail))
            {
                RestoreMenuLevels();
                return false;
            }
            // Condiments are validated before ordering, so an item whose condiments would not fit
            // is never added.
            if (detail.HasCondiments)
            {
                if (!CheckIfCondimentsValid(detail, menuItemDef, newMiDef, miClass))
                {
                    RestoreMenuLevels();
                    OP.ShowError(new CommandResult(EErrorIds.REPEAT_ROUND_CONDIMENTS_INVALID, detail.Name));
                    return false;
                }
            }

            // An ordering failure is shown and counted in cntItemsFailed, unlike the lookup
            // failures that RunCommand counts.
            result = MenuItemOrderer.AddByMenuItemNum(this, detail.MiObjNum);
            if (result.IsFailed)
            {
                cntItemsFailed++;
                OP.ShowError(result);

                RestoreMenuLevels();
                return false;
            }
            else
            {
                // AddReference and AddCondiments attach to whatever item is last on the check
                // detail, so they must run right after AddByMenuItemNum adds the new item.
                AddReference(detail);
                if (detail.HasCondiments)
                {
                    AddCondiments(detail);
                }
            }
            return true;
        }

        /// <summary>
        /// Runs only when the original has reference entries and the last check item is a menu
        /// item. Each reference detail from the original's flattened list, without condiments, gets
        /// the new item's DetailLink as its ParentDetailLink before being added under it. Always
        /// returns true.
        /// </summary>
        private bool AddReference(DbMenuItemDetail detail)
        { 
            if (detail.ReferenceEntries.Count > 0)
            {
                var lastItem = CS.GuestCheck.Detail.GetLastItem();

                if (lastItem is DbMenuItemDetail)
                {
                    foreach (var refe in detail.GetFlattenedListWithNoCondiments())
                    {
                        if (refe is DbReferenceDetail)
                        {
                            refe.ParentDetailLink = lastItem.DetailLink;
                            CS.GuestCheck.Detail.AddReference(lastItem as DbMenuItemDetail, refe as DbReferenceDetail);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Attaches each menu item condiment from the original's flattened condiment list to the
        /// last check item. Each one has LastRnd cleared and is re-parented to that item's
        /// DetailLink first. Nothing is added when the last item is not a menu item. Always returns
        /// true.
        /// </summary>
        private bool AddCondiments(DbMenuItemDetail detail)
        {
            var lastItem = CS.GuestCheck.Detail.GetLastItem();
            if (lastItem is DbMenuItemDetail)
            {
                foreach (var condiment in detail.GetFlattenedCondiments())
                {
                    if (condiment is DbMenuItemDetail)
                    {
                        condiment.LastRnd = false;
                        condiment.ParentDetailLink = lastItem.DetailLink;
                        CS.GuestCheck.Detail.AddCondiment(lastItem as DbMenuItemDetail, condiment as DbMenuItemDetail);
                    }
                }
            }
            return true;
        }

        private bool CheckIfCondimentsValid(DbMenuItemDetail parent, DbMenuItemDefinition oldMiDef,
            DbMenuItemDefinition newMiDef, DbMenuItemClass oldDetailClass)
        {
            // When the old and new definitions share a menu item class, the condiments are
            // accepted without looking at each one.
            if (oldMiDef.MenuItemClassObjNum == newMiDef.MenuItemClassObjNum)
                return true;

            var newDetailClass = DS.ReadMenuItemClassByNum(CS.RvcConfig.RevCtrID,
                newMiDef.MenuItemClassObjNum);

            var condiments = parent.GetFlattenedCondiments();
            // The first condiment that fails returns false. A condiment must belong to a condiment
            // group that the new class allows, and its definition must be valid at the currently
            // active main and sub levels.
            foreach (var condiment in condiments)
            {
                if (condiment is DbMenuItemDetail)
                {
                    var condDef = DS.ReadMenuItemDefinitionByID(CS.RvcConfig.RevCtrID,
                        ((DbMenuItemDetail)condiment).MenuItemDefID);

                    var condClass =
                        DS.ReadMenuItemClassByNum(CS.RvcConfig.RevCtrID, condDef.MenuItemClassObjNum);

                    if (!CondimentGroup.GroupsIntersect(newDetailClass.AllowedCondiments,
                        condClass.MemberOfCondiments))
                        return false;

                    if (!condDef.MainLevels.CheckBit(CS.ActiveMainLevel) ||
                        !condDef.SubLevels.CheckBit(CS.ActiveSubLevel))
                        return false;
                }
            }
            return true;
        }

        private void RestoreMenuLevels()
        {
            CS.ActiveMainLevel = activeMainLevel;
            CS.ActiveSubLevel = activeSubLevel;
        }

        /// <summary>
        /// Sends the added item to CS.KdsState, then sends each menu item detail in its flattened
        /// list; other detail types in that list are skipped.
        /// </summary>
        private void UpdateOnKds(DbMenuItemDetail itemAdded)
        {
            CS.KdsState.Update(itemAdded);

            var condFlatList = itemAdded.GetFlattenedList();
            foreach (var condiment in condFlatList)
            {
                if (condiment is DbMenuItemDetail)
                {
                    CS.KdsState.Update((DbMenuItemDetail)condiment);
                }
            }
        }

        /// <summary>
        /// Returns false only when availability is checked and the item is out or its SpecialCount
        /// is 0 or less; then its whole SalesCount is counted as failed. For example, SalesCount 5
        /// with SpecialCount 3 still returns true, but sets cntItemsAllowed to 3 and adds 2 to
        /// cntItemsFailed.
        /// </summary>
        private bool GetNumberOfItemsAvailable(DbMenuItemDetail detail)
        {
            if (detail.CheckMiAvailability)
            {
                if (detail.OutOfMenuItem || detail.SpecialCount <= 0)
                {
                    OP.ShowError(new CommandResult(EErrorIds.MENUITEM_NONE_SPECIFIED));
                    cntItemsFailed += detail.SalesCount;
                    return false;
                }
                else if (detail.SalesCount > 1 && detail.CheckMiAvailability)
                {
                    if (detail.SalesCount > detail.SpecialCount)
                    {
                        cntItemsAllowed = detail.SpecialCount;
                        cntItemsFailed += detail.SalesCount - cntItemsAllowed;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Makes the target levels active so the price is replaced for them, repricing the item and
        /// each of its ComboSides. The levels are left switched, and the caller restores them.
        /// </summary>
        private void ReplaceItemsPrice(DbMenuItemDetail itemAdded, int mainLevel, int subLevel)
        {
            RepeatItemsCommon repeatUtilities = new RepeatItemsCommon(DS, CS, OP);

            CS.ActiveMainLevel = mainLevel;
            CS.ActiveSubLevel = subLevel;

            repeatUtilities.ReplaceMenuItemPrice(itemAdded, true);

            foreach (DbMenuItemDetail combo in itemAdded.ComboSides)
            {
                repeatUtilities.ReplaceMenuItemPrice(combo, true);
            }
        }

        /// <summary>
        /// The parameter cntItemsAllowed hides the field of the same name. A copy is added with
        /// default copy options. When the definition checks availability and a multi-count item
        /// exceeds the definition's SpecialCount, the count, numerator and total are trimmed to the
        /// allowance.
        /// </summary>
        private DbMenuItemDetail AddCopyOfParentItem(DbMenuItemDetail detail, DbMenuItemDefinition menuItemDef, int cntItemsAllowed)
        {
            DbMenuItemDetail itemAdded = null;
            CopyItemParameters options = new CopyItemParameters();
            itemAdded = CS.GuestCheck.Detail.AddCopyOfParentItem(detail, CS.GuestCheck, options);

            if (menuItemDef != null && menuItemDef.CheckAvailability)
            {
                if (detail.SalesCount > 1 && menuItemDef.CheckAvailability)
                {
                    if (detail.SalesCount > menuItemDef.SpecialCount)
                    {
                        itemAdded.SalesCount = cntItemsAllowed;
                        itemAdded.Numerator = cntItemsAllowed;
                        // The total is scaled by unit price. For example, a Total of 10.00 with
                        // SalesCount 4 and 2 allowed gives (10.00 / 4) * 2 = 5.00.
                        itemAdded.Total = (detail.Total / (decimal)detail.SalesCount) * (decimal)cntItemsAllowed;

                        if (cntItemsAllowed < detail.SalesCount)
                        {
                            OP.ShowError(new CommandResult(EErrorIds.MENU_ITEM_NOT_AVAILABLE_QTY, detail.Name));
                        }
                    }
                }
                // The special count is updated by the allowance whenever the definition checks
                // availability, even for a single-count item; the out value is discarded.
                int dummy;
                Update.UpdateMiSpecialCount(OP, menuItemDef, cntItemsAllowed, out dummy);
                OP.OpsContext.SetMenuItemSummariesChanged();
            }

            return itemAdded;
        }
        
        /// <summary>
        /// Builds a new list and leaves the check's own list as it is. An item whose class cannot
        /// be read shows an error but does not stop the scan. Because of &amp;&amp;
        /// short-circuiting, ValidateSeatNum runs only for items that pass every other test.
        /// </summary>
        private List<DbMenuItemDetail> GetRepeatableMenuItemList(IEnumerable<DbMenuItemDetail> details)
        {
            List<DbMenuItemDetail> repeatableItems = new List<DbMenuItemDetail>();

            foreach (DbMenuItemDetail detail in details)
            {
                if (detail != null &&
                    !detail.OnHold &&
                    detail != null)
                {
                    DbMenuItemClass tmpClass = detail.GetDbMenuItemClass(DS, CS.RvcConfig.RevCtrID);
                    if (tmpClass == null)
                    {
                        OP.ShowError(new CommandResult(EErrorIds.MENU_ITEM_CLASS_NOT_FOUND, detail.Name));
                    }
                    else if (detail.Return == false &&
                        detail.Void == false &&
                        detail.LineNumVoid == false &&
                        detail.Open == false &&
                        detail.WeighedItem == false &&
                        detail.BarcodeEntry == false &&
                        detail.FixedPriceMeal == false &&
                        detail.Repeatable &&
                        ValidateSeatNum(detail.Seat))
                    {
                        repeatableItems.Add(detail);
                    }
                }
            }
            return repeatableItems;
        }

        /// <summary>
        /// Never returns false: an invalid seat throws INVALID_SEAT_NUMBER and aborts the whole
        /// repeat instead of skipping one item.
        /// </summary>
        private bool ValidateSeatNum(int seatNumber)
        {
            if (!CS.GuestCheck.SeatActive(seatNumber))
            {
                throw new CommandResultException(new CommandResult(EErrorIds.INVALID_SEAT_NUMBER));
            }

            // Verify seats are covered
            if (CS.RvcParm.General.ChkSeatWCovCnt &&
                !CS.RvcParm.General.UseSeatsForCov &&
                (CS.GuestCheck.FastTransactionIfPayInFull == false) &&
                (CS.GuestCheck.GetSeatsInDetail().Count > CS.GuestCheck.Covers))
            {
                throw new CommandResultException(new CommandResult(EErrorIds.INVALID_SEAT_NUMBER));
            }
            return true;
        }

        /// <summary>
        /// Reads CS.GuestCheck.CheckTransactionIsActive on each access; nothing in this class reads
        /// it.
        /// </summary>
        protected bool TransactionActive
        {
            get { return (CS.GuestCheck.CheckTransactionIsActive); }
        }
    }
}
