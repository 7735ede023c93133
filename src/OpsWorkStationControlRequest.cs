/*
 * Runs a numbered selection dialog where typing a number selects the matching entry. Confirming a
 * selection closes the dialog and queues a WsLockUnlock command carrying that entry. Commands
 * other than keyboard input, OK and Cancel do nothing and return Success.
 */
using Elmetor.Ops.Input;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops
{
    public class OpsWorkStationControlRequest : OpsSelectionRequest, ICommandProcessor
    {
        public OpsWorkStationControlRequest()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {   
            // Each keystroke clears the selection first, then selects the entry whose number
            // matches the typed text. If there is no match, the selection stays null.
            if (m_KeyboardBuffer.IsKeyboardCommand(command, true) == true)
            {
                m_KeyboardBuffer.ProcessCommand(command);
                KeyboardChanged();
                // Kept true only while the selection is changed from typed input, and reset after
                // the lookup.
                m_SettingInternally = true;
                SelectedEntry = null;
                int lookupNumber;
                if (CF.TryParse(m_KeyboardBuffer.Text, out lookupNumber) == true)
                {
                    SelectionRequestEntry entry = FindEntry(lookupNumber);
                    if (entry != null)
                    {
                        SelectedEntry = entry;
                    }
                }
                m_SettingInternally = false;
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                if (SelectedEntry == null)
                {
                    if (!DontDoSelectionValidation)
                    {
                        OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.MustSelectOne);
                        m_KeyboardBuffer.Reset();
                        KeyboardChanged();
                    }
                    else
                    {
                        // With validation turned off, OK closes with a null result and Success
                        // true, and no lock command is queued.
                        ResultingSelectedEntry = SelectedEntry;
                        Success = true;
                        OpsContext.CloseCurrentRequest();
                    }
                }
                else
                {
                    // The request is closed first, and then the lock/unlock command is queued with
                    // the chosen entry as Data and "MultipleSelection" as its argument.
                    ResultingSelectedEntry = SelectedEntry;
                    Success = true;
                    OpsContext.CloseCurrentRequest();
                    OpsCommand workStationLockTempCommand = new OpsCommand();
                    workStationLockTempCommand.Data = ResultingSelectedEntry;
                    workStationLockTempCommand.Command = OpsCommandType.WsLockUnlock;
                    workStationLockTempCommand.Arguments = "MultipleSelection";
                    OpsContext.OpsProcessor.QueueCommand(workStationLockTempCommand);
                }
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                Success = false;
                OpsContext.CloseCurrentRequest();
            }
            return CommandResult.Success;
        }
    }
}
