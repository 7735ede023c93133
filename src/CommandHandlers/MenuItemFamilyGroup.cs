/*
 * Lets an employee order a menu item by first picking a family group and then an item within it.
 * RunCommand gets the family group number and then the item's object number. Each comes from
 * keyboard data when present, or else from a selection list. The number is then passed to
 * MenuItemOrderer flagged as a SKU. The item list is built by filtering all menu item masters by
 * family group and keeping those that FindDefForCurrentMenuLevels can match to a definition, class
 * and tax class at the active main and sub menu levels.
 */
namespace Elmetor.Ops.CommandHandlers
{
    #region Using Directives

    using System.Collections.Generic;

    using Elmetor.Ops.Input;
    using Elmetor.Ops.Operations;
    using Elmetor.Ops.State;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.Text;

    using OpsText;

    #endregion Using Directives

    internal class MenuItemFamilyGroup : CommandHandlerBase
    {
        /// <summary>
        /// An employee must be signed in, though a transaction need not be open.
        /// </summary>
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        /// <summary>
        /// <see cref="Elmetor.Ops.Commands.CommandHandlerBase.AllowedWithNoTransaction" />
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// <see cref="Elmetor.Ops.Commands.CommandHandlerBase.RestoreMenuLevelsOnFailure" />
        /// </summary>
        protected override bool RestoreMenuLevelsOnFailure()
        {
            return true;
        }

        protected override bool RequiresUIUpdate()
        {
            return true;
        }

        /// <summary>
        /// <see cref="Elmetor.Ops.Commands.CommandHandlerBase.AllowCommand" />
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            return this.MenuItemAllowCommand();
        }

        protected override void PostCommand()
        {
            CS.TF_RETURN = false;
        }

        /// <summary>
        /// <see cref="Elmetor.Ops.Commands.CommandHandlerBase.RunCommand" />
        /// </summary>
        protected override CommandResult RunCommand()
        {
            int familyGroupNum;
            // The two numbers are fetched in order, and a failed result from either step is
            // returned as is, so nothing is ordered unless both steps get past their checks.
            CommandResult result = this.GetFamilyGroupNum(out familyGroupNum);
            if (result.IsFailed)
            {
                return result;
            }

            int menuItemObjectNumber;
            result = this.GetMenuItemObjectNumber(familyGroupNum, out menuItemObjectNumber);
            if (result.IsFailed)
            {
                return result;
            }
            CLogger clogger = new CLogger("Menu Item by Family Group");
             MenuItemNumberParameters menuItemNumberParameter = new MenuItemNumberParameters(menuItemObjectNumber);
             // The same object number fills both the constructor value and NluNumber, and the
             // lookup is flagged IsSku.
             menuItemNumberParameter.IsSku=true;
             menuItemNumberParameter.NluNumber=  menuItemObjectNumber;
            result = MenuItemOrderer.OrderByMenuItemNum(this, menuItemNumberParameter);
            // CLogger brackets only the ordering call and is handed its result at the end.
            clogger.End(result);
            
          
           
            return result;
        }

        private CommandResult GetFamilyGroupNum(out int familyGroupNum)
        {
            // The out value stays 0 on every path except a successful keyboard read or a made
            // selection.
            familyGroupNum = 0;

            // Attempt to retrieve a familyGroupNum from the keyboard data
            if (!this.KeyboardData.IsEmpty)
            {
                int keyboardFamilyGroupNum;
                // Keyboard input must parse as an integer from 1 to 999999999 in the operation's
                // number format; on a bad entry the buffer is cleared and the read error is
                // returned.
                if (!this.KeyboardData.Read(out keyboardFamilyGroupNum, 1, 999999999, this.OP.OpsNumberFormatInfo))
                {
                    this.KeyboardData.Clear();
                    return this.KeyboardData.LastReadResult;
                }

                familyGroupNum = keyboardFamilyGroupNum;

                // Clear keyboard data
                this.KeyboardData.Clear();

                // Clearing before returning matters: GetMenuItemObjectNumber runs next and reads
                // KeyboardData whenever it is not empty, so leftover digits would be reused as the
                // item number.
                return CommandResult.Success;
            }

            // Submit a request for input of family group
            SelectionRequest selectionRequest = new SelectionRequest(this.DS, OP.OpsContext, SelectionRequestType.FamilyGroup);
            // The family group list is built from the data store and must have at least one entry
            // before it is shown.
            selectionRequest.Init(this.OP.Text, ETitlesIds.defaultRequestTitle, EPromptsIds.enterFamilyGroup);

            if (selectionRequest.Entries.Count == 0)
            {
                return new CommandResult(EErrorIds.noFamilyGroups);
            }

            this.OP.RunRequest(selectionRequest);

            // Check for cancel (could come from PatronInteraction or clicking cancel)
            if (selectionRequest.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }

            // The selected entry's Number becomes the family group object number that
            // ListMenuItemMasterByFamilyGroup filters on.
            familyGroupNum = (int)selectionRequest.SelectedEntry.Number;

            return CommandResult.Success;
        }

        private CommandResult GetMenuItemObjectNumber(int familyGroupNum, out int menuItemObjectNumber)
        {
            // Same pattern as GetFamilyGroupNum: keyboard data is used first, otherwise a list is
            // shown, and the out value stays 0 unless the result is Success.
            menuItemObjectNumber = 0;

            // Attempt to retrieve a menu item number from the keyboard data
            if (!this.KeyboardData.IsEmpty)
            {
                int keyboardMiObjectNum;
                if (!this.KeyboardData.Read(out keyboardMiObjectNum, 1, 999999999, this.OP.OpsNumberFormatInfo))
                {
                    this.KeyboardData.Clear();
                    return this.KeyboardData.LastReadResult;
                }

                menuItemObjectNumber = keyboardMiObjectNum;

                // Clear keyboard data
                this.KeyboardData.Clear();

                return CommandResult.Success;
            }

            // Grab the items that fall under the selected family group
            SortedList<int, DbMenuItemDefinition> availableMenuItems = this.GetMenuItemList(familyGroupNum);
            // An empty list means no item in this family group has a definition at the active menu
            // levels, so noItemsForLevel is returned.
            if (availableMenuItems == null || availableMenuItems.Count == 0)
            {
                return new CommandResult(EErrorIds.noItemsForLevel);
            }

            // Submit a request for input of menu item object number
            SelectionRequest selectionRequest = new SelectionRequest();
            selectionRequest.Init(this.OP.Text, ETitlesIds.defaultRequestTitle, EPromptsIds.enterItemNumber);

            // Add the items to the request
            foreach (var item in availableMenuItems)
            {
                // Entries go in ascending object number order because the source is a SortedList,
                // each labelled with the definition's Name1.
                selectionRequest.Add(item.Key, item.Value.Name1);
            }

            if (selectionRequest.Entries.Count == 0)
            {
                return new CommandResult(EErrorIds.noFamilyGroups);
            }

            this.OP.RunRequest(selectionRequest);

            // Check for cancel (could come from PatronInteraction or clicking cancel)
            if (selectionRequest.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }

            // The entry's Number is the master object number used as the key when the list was
            // built.
            menuItemObjectNumber = (int)selectionRequest.SelectedEntry.Number;

            return CommandResult.Success;
        }

        private SortedList<int, DbFamilyGroup> GetFamilyGroupList()
        {
            SortedList<int, DbFamilyGroup> familyGroupList = new SortedList<int, DbFamilyGroup>();

            List<DbFamilyGroup> dbFamilyGroupList = this.DS.ReadAllFamilyGroups();
            if (dbFamilyGroupList != null)
            {
                foreach (var dbFamilyGroup in dbFamilyGroupList)
                {
                    familyGroupList.Add(dbFamilyGroup.ObjectNumber, dbFamilyGroup);
                }
            }

            return familyGroupList;
        }

        private SortedList<int, DbMenuItemDefinition> GetMenuItemList(int familyGroupNum)
        {
            // Keyed by master object number, so the list comes out in ascending order;
            // SortedList.Add throws if two masters share an object number.
            SortedList<int, DbMenuItemDefinition> menuItemList = new SortedList<int, DbMenuItemDefinition>();

            List<DbMenuItemMaster> dbMenuItemMasterList = this.ListMenuItemMasterByFamilyGroup(familyGroupNum);
            if (dbMenuItemMasterList != null)
            {
                foreach (var dbMenuItemMaster in dbMenuItemMasterList)
                {
                    var miInfo = new MenuItemInstanceData();
                    miInfo.SetMenuItemMaster(dbMenuItemMaster, this.DS);

                    // Passing 0 as the sequence number makes the lookup choose by active main and
                    // sub level; masters with no such definition, or with a missing class or tax
                    // class, are left out silently.
                    if (this.FindDefForCurrentMenuLevels(0, miInfo).IsSuccess)
                    {
                        menuItemList.Add(dbMenuItemMaster.ObjectNumber, miInfo.MiDefinition);
                    }
                }
            }

            return menuItemList;
        }

        private List<DbMenuItemMaster> ListMenuItemMasterByFamilyGroup(int familyGroupNum)
        {
            // All masters are read and filtered in memory; a null read yields an empty list, so
            // this method never returns null.
            List<DbMenuItemMaster> menuItemMasterList = this.DS.ReadAllMenuItemMasters();
            List<DbMenuItemMaster> menuItemMasterListByFinGrp = new List<DbMenuItemMaster>();
            if (menuItemMasterList != null)
            {
                foreach (var dbMenuItemMaster in menuItemMasterList)
                {
                    // For example, family group 12 keeps only masters whose FamGrpObjNum is 12.
                    if (dbMenuItemMaster.FamGrpObjNum == familyGroupNum)
                    {
                        menuItemMasterListByFinGrp.Add(dbMenuItemMaster);
                    }
                }
            }

            return menuItemMasterListByFinGrp;
        }

        /// <summary>
        /// Returns Success only after setting MiClass, MiTaxClass and MiDefinition on miInfo from
        /// the first definition that matches; on failure miInfo may already hold a class or tax
        /// class but no new definition.
        /// </summary>
        protected CommandResult FindDefForCurrentMenuLevels(int defSeqNum, MenuItemInstanceData miInfo)
        {
            // Get the defs that match the current sub and main levels.
            List<DbMenuItemDefinition> defsByLevel = this.DS.ReadMenuItemDefsByMaster(
                (int)OP.CurrentWsRvcId, miInfo.MiMaster.MenuItemMasterID);
            // Definitions are read for OP.CurrentWsRvcId and the master's id; none at all gives
            // menuItemNotDefinedAtLevel.
            if (defsByLevel.Count == 0)
            {
                return new CommandResult(EErrorIds.menuItemNotDefinedAtLevel);
            }

            foreach (var curDef in defsByLevel)
            {
                // If we have a regular item, take the first definition. If this is a
                // modifier, take the definition that is assigned to the current menu level.
                if (defSeqNum != 0)
                {
                    // With a nonzero defSeqNum only the definition with that SequenceNum is taken,
                    // and menu levels are not checked.
                    if (defSeqNum != curDef.SequenceNum)
                    {
                        continue; // not what we need
                    }
                }
                else if (!curDef.MainLevels.CheckBit(CS.ActiveMainLevel) ||
                    !curDef.SubLevels.CheckBit(CS.ActiveSubLevel))
                {
                    // With defSeqNum 0 a definition must pass CheckBit for both CS.ActiveMainLevel
                    // and CS.ActiveSubLevel; the first one in read order that does is used.
                    continue; // keep going
                }

                // read the class
                miInfo.MiClass = DS.ReadMenuItemClassByNum((int)OP.CurrentWsRvcId, curDef.MenuItemClassObjNum);
                if (miInfo.MiClass == null)
                {
                    // A missing class fails at once with the definition's Name1 in the error;
                    // later definitions are not tried.
                    return new CommandResult(EErrorIds.noMenuItemClass, curDef.Name1);
                }

                // read the tax class
                miInfo.MiTaxClass = DS.ReadTaxClassByNum(miInfo.MiClass.TaxClassObjNum);
                if (miInfo.MiTaxClass == null)
                {
                    // A missing tax class is reported as a data store failure carrying
                    // DS.LastDataStoreResult.
                    return new CommandResult(EErrorIds.dataStoreFailure, DS.LastDataStoreResult);
                }

                // The definition is stored last, only after both the class and the tax class were
                // found.
                miInfo.MiDefinition = curDef;
                return CommandResult.Success;
            }

            // No definition is assigned to the current menu levels.
            return new CommandResult(EErrorIds.menuItemNotDefinedAtLevel);
        }
    }
}
