/*
 * Implements the shared flow for changing the sub menu level, with subclasses only supplying the
 * level. It checks the sub-level privilege, obtains the level and sets ActiveSubLevel. When the
 * revenue center has a master-group sub menu level, it asks MenuItemOrderer to switch the parent
 * item and to order the master group for that level. If either call fails, ActiveSubLevel is
 * restored. On success, the level can be saved across transactions, and an active inquire line
 * returns the state to line assembly.
 */
using Elmetor.Ops.Operations;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    internal abstract class SubMenuLevelBase : CommandHandlerBase
    {
        /// <summary>
        /// A failed result here stops the command before any menu-level state is changed.
        /// </summary>
        protected abstract CommandResult GetMenuLevel(out int level);

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }
        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        protected override bool RestoreMenuLevelsOnFailure()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestCashierActive | TestNotCreditCardPosting | TestTransIdle);
        }

        protected override CommandResult RunCommand()
        {
            DbMenuLevel masterGroupMenuLevel;
            // A missing privilege yields Cancelled rather than an error result.
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.AllowSubLevelChangeMask, OpsText.EAuthorizationIds.ChangeSubLevelNotAuthorized))
            {
                return CommandResult.Cancelled;
            }

            int level;
            CommandResult result = GetMenuLevel(out level);
            if (result.IsFailed)
            {
                return result;
            }

            MenuItemOrderer.StartOperation(OP, "Change sub menu level");
            masterGroupMenuLevel = CS.TransState.RvcMenuLevels.ReadSub();
            // Only when the requested level is already active with a master-group level does
            // CheckToRevertToDefault choose the level to use. A negative answer ends the command
            // successfully with the level left unchanged.
            if (masterGroupMenuLevel != null && CS.ActiveSubLevel == level)
            {
                level = CustomMenuLevel.CheckToRevertToDefault(this, masterGroupMenuLevel, level, "SubMenuLevel");
                if (level < 0)
                {
                    return CommandResult.Success;
                }
            }

            // The previous level is kept so that both master-group failures below can undo the
            // assignment.
            int oldLevel = CS.ActiveSubLevel;
            CS.ActiveSubLevel = level;
            CustomMenuLevel.SettingMenuLevel(this, masterGroupMenuLevel, "MainMenuLevel", level);
            if (masterGroupMenuLevel != null)
            {
                result = MenuItemOrderer.CheckToSwitchParentByLevel(this, masterGroupMenuLevel, level);
                if (result.IsFailed)
                {
                    CS.ActiveSubLevel = oldLevel;
                    return result;
                }
            }

            // The level is used directly as an index into SubMenuLevels to get the name shown for
            // the action.
            OP.LastAction = new Action(OP.Text, EActionIds.MenuLevelChange, CS.RvcDesc.SubMenuLevels[level].Name);
            CS.TF_OVERRIDE_MENU_LVL = true;

            if (masterGroupMenuLevel != null)
            {
                result = MenuItemOrderer.CheckToOrderMasterGroupByLevel(this, masterGroupMenuLevel, level);
                if (result.IsFailed)
                {
                    CustomMenuLevel.LogMasterGroupFailure(
                        this,
                        masterGroupMenuLevel,
                        "MainMenuLevel",
                        result);
                    CS.ActiveSubLevel = oldLevel;
                    return result;
                }
            }
            // Keep the level to display across transactions when configured.
            if (CS.RvcParm.General.SaveSubLevelAcrossTransaction)
            {
                OP.SavedSubLevelIndex = CS.ActiveSubLevel;
            }

            if (CS.LineFlags.InquireActive())
            {
                // With an inquire line active, the state goes back to assembling that line after
                // the level change.
                TransState = ETransState.AssembleLine;
            }

            return CommandResult.Success;
        }
    }
}
