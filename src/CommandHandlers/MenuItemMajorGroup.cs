/*
 * Orders a menu item chosen in two steps: first a major group, then one of that group's menu items
 * whose definition matches the active main and sub menu levels. Each step uses a number typed in
 * advance if there is one; otherwise it shows a selection list. A failed read or a cancelled list
 * ends the command with that result. The chosen object number is passed to the shared orderer as a
 * SKU, and the return flag is cleared after the command.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using System.Collections.Generic;
    using Elmetor.Ops.Input;
    using Elmetor.Ops.Operations;
    using Elmetor.Ops.State;
    using Elmetor.PosCore.DataStore.DbRecords;

    internal class MenuItemMajorGroup : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee() { return false; }
        protected override bool AllowedWithNoTransaction() { return true; }
        protected override bool RestoreMenuLevelsOnFailure() { return true; }
        protected override bool RequiresUIUpdate() { return true; }
        protected override CommandResult AllowCommand() { return MenuItemAllowCommand(); }
        
        protected override void PostCommand()
        {
            this.CS.TF_RETURN = false;
        }

        protected override CommandResult RunCommand()
        {
            int majorGroupNum;
            // Both numbers are gathered before anything is ordered, so a cancel at either list
            // adds nothing to the check.
            var result = this.GetMajorGroupNum(out majorGroupNum);

            if (result.IsFailed)
            {
                return result;
            }

            int menuItemObjectNumber;
            result = this.GetMenuItemObjectNumber(majorGroupNum, out menuItemObjectNumber);

            if (result.IsFailed)
            {
                return result;
            }

            var perfLog = new CLogger("Menu Item by Major Group");
            var numberParameters = new MenuItemNumberParameters(menuItemObjectNumber);
            // The object number serves as both the lookup number and the NLU number and is flagged
            // as a SKU. The logger times the order call and records its result.
            numberParameters.IsSku = true;
            numberParameters.NluNumber = menuItemObjectNumber;
            result = MenuItemOrderer.OrderByMenuItemNum(this, numberParameters);
            perfLog.End(result);
            return result;
        }

        private CommandResult GetMajorGroupNum(out int majorGroupNum)
        {
            majorGroupNum = 0;

            // A number typed in advance skips the group list and is used as the major group
            // number; the typed entry is consumed.
            if (!this.KeyboardData.IsEmpty)
            {
                int menuItemNumber;
                // Accepts 1 to 999999999. An unreadable or out-of-range entry is discarded and the
                // read's own error is returned.
                if (!this.KeyboardData.Read(out menuItemNumber, 1, 999999999, this.OP.OpsNumberFormatInfo))
                {
                    this.KeyboardData.Clear();
                    return this.KeyboardData.LastReadResult;
                }

                majorGroupNum = menuItemNumber;
                this.KeyboardData.Clear();
                return CommandResult.Success;
            }

            // Builds the list of major groups from the data store. With no entries, the command
            // fails before any prompt is shown.
            var req = new SelectionRequest(this.DS, this.OP.OpsContext, SelectionRequestType.MajorGroup);
            req.Init(this.OP.Text, OpsText.ETitlesIds.MENU_ITEM_INPUT, OpsText.EPromptsIds.INPUT_MAJOR_GROUP);
            
            if (req.Entries.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.NO_MAJ_GRPS);
            }

            this.OP.RunRequest(req);

            if (req.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }

            majorGroupNum = (int)req.SelectedEntry.Number;

            return CommandResult.Success;
        }

        private CommandResult GetMenuItemObjectNumber(int majorGroupNum, out int menuItemObjectNumber)
        {
            menuItemObjectNumber = 0;

            // Check for divert override from Keyboard
            if (!this.KeyboardData.IsEmpty)
            {
                // A number typed in advance is consumed and cleared by the major group step, so it
                // is never reused here as a menu item number.
                if (!this.KeyboardData.Read(out menuItemObjectNumber, 1, 999999999, this.OP.OpsNumberFormatInfo))
                {
                    this.KeyboardData.Clear();
                    return this.KeyboardData.LastReadResult;
                }

                this.KeyboardData.Clear();
                return CommandResult.Success;
            }

            // Only items with a definition for the current menu levels reach the list. They are
            // keyed, and so sorted, by object number, and each entry shows its definition's first
            // name.
            var menuItems = this.GetMenuItemList(majorGroupNum);

            if (menuItems == null || menuItems.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.NO_MENU_ITEM_FOR_LEVEL);
            }

            var req = new SelectionRequest();
            req.Init(this.OP.Text, OpsText.ETitlesIds.MENU_ITEM_INPUT, OpsText.EPromptsIds.INPUT_MENU_ITEM);

            foreach (var item in menuItems)
            {
                req.Add(item.Key, item.Value.Name1);
            }

            if (req.Entries.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.NO_MAJ_GRPS);
            }

            this.OP.RunRequest(req);

            if (req.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }

            menuItemObjectNumber = (int)req.SelectedEntry.Number;

            return CommandResult.Success;
        }

        /// <summary>
        /// Builds a major group list keyed by object number; a null read gives an empty list.
        /// Duplicate object numbers would make SortedList.Add throw.
        /// </summary>
        private SortedList<int, DbMajorGroup> GetMajorGroupList()
        {
            var majorGroups = new SortedList<int, DbMajorGroup>();

            var list = this.DS.ReadAllMajorGroups();

            if (list != null)
            {
                foreach (var mg in list)
                {
                    majorGroups.Add(mg.ObjectNumber, mg);
                }
            }
            return majorGroups;
        }

        /// <summary>
        /// Wraps each master of the group in instance data and keeps it only if
        /// FindDefForCurrentMenuLevels succeeds with sequence 0. Sequence 0 means matching on the
        /// active levels rather than on a fixed sequence.
        /// </summary>
        private SortedList<int, DbMenuItemDefinition> GetMenuItemList(int majorGroupNum)
        {
            var menuItems = new SortedList<int, DbMenuItemDefinition>();

            var list = this.ListMenuItemMasterByMajorGroup(majorGroupNum);

            if (list != null)
            {
                foreach (var mic in list)
                {
                    var miInfo = new MenuItemInstanceData();

                    miInfo.SetMenuItemMaster(mic, this.DS);

                    var result = this.FindDefForCurrentMenuLevels(0, miInfo);

                    if (result.IsSuccess)
                    {
                        menuItems.Add(mic.ObjectNumber, miInfo.MiDefinition);
                    }
                }
            }
            return menuItems;
        }

        private List<DbMenuItemMaster> ListMenuItemMasterByMajorGroup(int majorGroupNum)
        {
            // Reads every menu item master and filters by major group object number in memory. A
            // null read yields an empty list.
            var list = this.DS.ReadAllMenuItemMasters();
            var fList = new List<DbMenuItemMaster>();

            if (list != null)
            {
                foreach (var mi in list)
                {
                    if (mi.MajGrpObjNum == majorGroupNum)
                    {
                        fList.Add(mi);
                    }
                }
            }
            return fList;
        }

        /// <summary>
        /// Looks through the master's definitions for OP.CurrentWsRvcId and picks the first one
        /// that matches. A definition matches if it has the given sequence number, or, when
        /// defSeqNum is 0, if both the active main level bit and the active sub level bit are set.
        /// For the match it loads the item class and that class's tax class into miInfo, and fails
        /// if either is missing. No definitions or no match gives NO_DEF_FOR_LEVEL.
        /// </summary>
        protected CommandResult FindDefForCurrentMenuLevels(int defSeqNum, MenuItemInstanceData miInfo)
        {
            var menuItemDefs = DS.ReadMenuItemDefsByMaster((int)OP.CurrentWsRvcId, miInfo.MiMaster.MenuItemMasterID);

            if (menuItemDefs.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.NO_DEF_FOR_LEVEL);
            }

            foreach (var def in menuItemDefs)
            {
                if (defSeqNum != 0)
                {
                    if (defSeqNum != def.SequenceNum)
                    {
                        continue;
                    }
                }
                else
                {
                    if (!def.MainLevels.CheckBit(CS.ActiveMainLevel) || !def.SubLevels.CheckBit(CS.ActiveSubLevel))
                    {
                        continue;
                    }
                }

                // Set the child object pointers of my parent
                miInfo.MiClass = DS.ReadMenuItemClassByNum((int)OP.CurrentWsRvcId, def.MenuItemClassObjNum);

                // The loop returns on the first matching definition, so a later definition is
                // never tried even if this one's class cannot be read.
                if (miInfo.MiClass == null)
                {
                    return new CommandResult(OpsText.EErrorIds.COULD_NOT_READ_MI_CLASS, def.Name1);
                }

                miInfo.MiTaxClass = DS.ReadTaxClassByNum(miInfo.MiClass.TaxClassObjNum);

                if (miInfo.MiTaxClass == null)
                {
                    return new CommandResult(OpsText.EErrorIds.DATASTORE_ERROR, DS.LastDataStoreResult);
                }

                // MiDefinition is set last, so it is only assigned once both the class and the tax
                // class were read.
                miInfo.MiDefinition = def;

                return CommandResult.Success;
            }

            return new CommandResult(OpsText.EErrorIds.NO_DEF_FOR_LEVEL);
        }
    }
}
