/*
 * Runs the Timed Fire command. AllowCommand rejects the command on the first blocking check state
 * it finds. RunCommand builds the list of unfired, non-voided items that may be held, and
 * snapshots each item's hold flag and fire time into a dictionary keyed by DetailLink. It then
 * opens the selection dialog on that list. If the dialog returns false or a CommandResultException
 * is thrown, the snapshot is written back to the items so their earlier hold and fire state
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Handles the Timed Fire command, which lets the user set hold and fire times for check items
    /// </summary>
    class TimedFire : FireByFilter
    {
        /// <summary>
        /// Validates the command before it is run
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            // The checks run in a fixed order and the first one that fails decides which error is
            // returned.
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.Feat_OlsOnlyComboRule_ActionInvalid);
            }

            if (CS.GuestCheck.AutoFireCheck)
            {
                return new CommandResult(EErrorIds.AutoFireCheckInvalidHoldAndFire);
            }
   
            // Combo check
            if (CS.ComboMeal.IsActive)
            {
                return new CommandResult(EErrorIds.HoldAndFireComboInvalid);
            }

            // HF feature check
            if (!CS.TransState.RvcParm.General.EnableHoldAndFire)
            {
                // Unlike the other checks, this one shows its message here and then returns
                // NoMessage instead of the error.
                var commandResult = new CommandResult(EErrorIds.HoldAndFireNotEnabled);
                OP.ShowMessage(commandResult);
                return CommandResult.NoMessage;
            }

            // Making sure that for a DOM check Hold & Fire is not supported
            if (CS.GuestCheck.RvcParmDef.General.EnableDom)
            {
                return new CommandResult(EErrorIds.HoldAndFireNotSupportedForDomCheck);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Run the command
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            var cmdResult = CommandResult.Success;

            try
            {
                int time;
                // The keyboard entry is read as a whole number limited to 0 through 999999999.
                KeyboardData.Read(out time, 0, 999999999, OP.OpsNumberFormatInfo);

                var request = new OpCheckDetailSelectionRequest(new TransTextString(EPromptsIds.TimedFire, OP.Text),
                                                                new TransTextString(EPromptsIds.TimedFire2, OP.Text),
                                                                GetSortedCheckDetail, OpsCommandType.None, 0)
                                                                { IsTimedFireArgumentsEnabled = false };

                // Timed fire argument entry in the dialog is turned off only when the command has
                // arguments and the keyed time is not negative.
                if (!string.IsNullOrEmpty(InitiatingCommand.Arguments) && time >= 0)
                    request.IsTimedFireArgumentsEnabled = false;
                else request.IsTimedFireArgumentsEnabled = true;

                var sortedDetail = DetailByItemEntry(OpsCommandType.TimedFire);

                // The snapshot is taken before the dialog opens so a cancel can undo any edits
                // made in it.
                SaveHoldAndFireStateForCancel();

                request.Check = sortedDetail;
                request.ButtonText = OP.GetOpsText(EDialogIds.ModalDialogButtonFire);
                request.IsTimedFire = true;

                // A false result is treated as a cancel.
                if(!OP.RunRequest(request, false))
                {
                    RestoreHoldAndFireStateForCancel();
                }
            }
            catch (CommandResultException ex)
            {
                cmdResult = ex.CmdResult;
                RestoreHoldAndFireStateForCancel();
            }

            // This is set on the success, cancel and exception paths alike.
            CS.DoSortCheckDetail = true;
            return cmdResult;
        }


        #region HoldAndFire state operations

        // Save/restore HoldAndFire states for Cancel operation

        private readonly Dictionary<int, object> _savedTimedFireState = new Dictionary<int, object>();


        /// <summary>
        /// For a combo item, the parent and every flattened combo menu item are saved; for any
        /// other item, only its menu item is saved.
        /// </summary>
        private void SaveHoldAndFireStateForCancel()
        {
            if (_detailByItemEntry == null)
                _detailByItemEntry = DetailByItemEntry(OpsCommandType.TimedFire);

            foreach (var sdtl in _detailByItemEntry.List.Where(element => element is MiSortedDetail))
            {
                var miSdtl = sdtl as MiSortedDetail;
                if (miSdtl.ComboSides.Count > 0)
                {
                    foreach (var mi in miSdtl.DetailItem.GetFlattenedComboMealMenuItemsIncludingParent())
                    {
                        SaveHoldAndFireState(mi);
                    }
                }
                else
                {
                    SaveHoldAndFireState(miSdtl.MenuItem);
                }
            }
        }

        private void SaveHoldAndFireState(DbMenuItemDetail mi)
        {
            // An item on hold with a zero fire time is saved as true, and one on hold with a fire
            // time of 10 minutes is saved as that TimeSpan. An item not on hold is saved as false.
            // A repeated DetailLink overwrites the earlier entry.
            if (mi.OnHold)
                _savedTimedFireState[mi.DetailLink] = mi.TimedFireTimeSpan == TimeSpan.Zero ? (object)mi.OnHold : mi.TimedFireTimeSpan;
            else
                _savedTimedFireState[mi.DetailLink] = false;
        }

        private void RestoreHoldAndFireStateForCancel()
        {
            // GetSortedCheckDetail may have rebuilt _detailByItemEntry while the dialog was open,
            // so this walks whatever list is current.
            if (_detailByItemEntry == null)
                _detailByItemEntry = DetailByItemEntry(OpsCommandType.TimedFire);

            foreach (var sdtl in _detailByItemEntry.List.Where(element => element is MiSortedDetail))
            {
                var miSdtl = sdtl as MiSortedDetail;
                if (miSdtl.ComboSides.Count > 0)
                {
                    foreach (var mi in miSdtl.DetailItem.GetFlattenedComboMealMenuItemsIncludingParent())
                    {
                        RestoreHoldAndFireState(mi);
                    }
                }
                else
                {
                    RestoreHoldAndFireState(miSdtl.MenuItem);
                }
            }
        }

        private void RestoreHoldAndFireState(DbMenuItemDetail mi)
        {
            // Items whose DetailLink was never saved keep whatever state the dialog left on them.
            if (_savedTimedFireState.Keys.Contains(mi.DetailLink))
            {
                var toReset = _savedTimedFireState[mi.DetailLink];

                // A bool entry clears the fire time and sets the saved hold flag; a TimeSpan entry
                // puts the item back on hold and restores its fire time.
                if (toReset is bool)
                {
                    mi.TimedFireTimeSpan = TimeSpan.Zero;
                    mi.SetItemHoldStatus((bool)toReset);
                }
                else if (toReset is TimeSpan)
                {
                    // The hold status is set before the fire time is restored, the reverse of the
                    // order used for a bool entry.
                    mi.SetItemHoldStatus(true);
                    mi.TimedFireTimeSpan = (TimeSpan)toReset;
                }
            }
        }

        #endregion

    }
}
