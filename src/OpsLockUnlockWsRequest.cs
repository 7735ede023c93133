/*
 * Shows a workstation-locked dialog built on the yes/no request, with only the second button
 * shown, whose text is Dialog_Cancel. DialogOk closes the request and switches revenue center.
 * DialogCancel closes it and then tries an unlock that requires supervisor privileges; the unlock
 * is queued as a WsLockUnlock command, and offline it needs extra confirmation. Timer commands
 * poll for workstation actions once at least 60 seconds have passed since the last poll. This
 * class re-implements ProcessCommand, so the base auto-dismissal and print polling do not apply
 * here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Elmetor.LES.EGateway;
using Elmetor.Ops;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops
{
    public class OpsLockUnlockWsRequest : OpsAskYesNoRequest, ICommandProcessor
    {
        /// <summary>
        /// Started in the constructor and restarted after each poll, so it measures the time since
        /// the last workstation-action poll.
        /// </summary>
        Stopwatch mWsActionStopwatch = new Stopwatch();
        public OpsLockUnlockWsRequest()
        {
            ShowYes = false;
            ShowNo = true;
            mWsActionStopwatch.Start();
        }

        void Unlock()
        {
            // Without valid supervisor privileges nothing is updated or queued, and the request
            // has already been closed by then.
            if (!Utility.IsValidSupervisorPrivileges(this.OpsContext.OpsProcessor))
            {
                return;
            }

            OpsCommand command = new OpsCommand();
            command.Command = OpsCommandType.WsLockUnlock;
            command.Arguments = "Unlock";
            // Online: clears the lock status in the data store and queues an Unlock command whose
            // data lists this workstation's ID.
            if (!this.OpsContext.OpsProcessor.OfflineState.IsOfflineState)
            {
                this.OpsContext.OpsProcessor.DataStore.UpdateLockUnlockStatus(this.OpsContext.WorkstationID, null, false, QueryIndex.Initiator);
                WorkstationActionDataStruc dataStruct = new WorkstationActionDataStruc();
                dataStruct.ActionCommand = command.Arguments;
                dataStruct.IdList = new List<string>();
                dataStruct.IdList.Add(this.OpsContext.WorkstationID.ToString());
                command.Data = dataStruct;
                this.OpsContext.OpsProcessor.QueueCommand(command);
            }
            else
            {
                // Offline: only after the user confirms the OfflineSetting prompt is the status
                // cleared and an OfflineUnlock command queued, with no data attached.
                if (this.OpsContext.OpsProcessor.AskQuestion(OpsText.EErrorIds.OfflineSetting))
                {
                    this.OpsContext.OpsProcessor.DataStore.UpdateLockUnlockStatus(this.OpsContext.WorkstationID, null, false, QueryIndex.Initiator);
                    command.Arguments = "OfflineUnlock";
                    this.OpsContext.OpsProcessor.QueueCommand(command);
                }
            }
        }
        /// <summary>
        /// Both button texts go through GetDialogButtonId; the first uses the Dismiss id. This
        /// NoText replaces the base property that reads NoTextDialogId.
        /// </summary>
        public string YesText
        {
            get
            {
                return this.OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(OpsText.EDialogIds.Dismiss), LanguageId);
            }
        }

        public string NoText
        {
            get
            {
                return this.OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(OpsText.EDialogIds.Dialog_Cancel), LanguageId);
            }
        }

        public override string ToAutoTestRaisingString()
        {
            return String.Format("Request {0}: {1}", RequestType, Question);
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // Closing happens before the revenue center switch, and both branches set the static
            // SwitchedRevenueCenter flag.
            if (command.Command == OpsCommandType.DialogOk)
            {
                Yes = false;
                this.OpsContext.CloseCurrentRequest();
                Utility.SwitchRvc(this.OpsContext);
                OpsProcessor.SwitchedRevenueCenter = true;
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                Yes = false;
                this.OpsContext.CloseCurrentRequest();
                // Unlock runs after the request is closed, so its offline confirmation prompt
                // appears once this dialog is gone.
                Unlock();
                OpsProcessor.SwitchedRevenueCenter = true;
            }
            else if (command.Command == OpsCommandType.Timer)
            {
                // Timer commands arriving within 60000 ms of the last poll do nothing; after a
                // poll, Reset then Start restarts the interval from zero.
                if (mWsActionStopwatch.ElapsedMilliseconds >= 60000)
                {
                    Utility.GetWorkstationActions(this.OpsContext, 74);
                    Utility.GetWorkstationActions(this.OpsContext, 76);
                    mWsActionStopwatch.Reset();
                    mWsActionStopwatch.Start();
                }
            }
            else
            {
                base.HandleCommonCommands(command);
            }
            return CommandResult.Success;
        }
    }
}
