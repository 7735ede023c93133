/*
 * Yes/no dialog request for a revenue center, handled through ICommandProcessor.ProcessCommand.
 * DialogOk closes the request and switches the revenue center. DialogCancel closes it and runs
 * Unlock, which first checks supervisor privileges. Both then set SwitchedRevenueCenter. While the
 * dialog is open, Timer commands refresh workstation actions at most once a minute, timed by a
 * stopwatch started in the constructor; any other command goes to the base HandleCommonCommands.
 */
namespace Elmetor.Ops
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using Elmetor.PosCore.Common.Classes;
    using Elmetor.Ops.OpsText;
    using Elmetor.LES.EGateway;
    using Newtonsoft.Json;
    using Elmetor.CommandModule;

    public class OpsLockUnlockRvcRequest : OpsAskYesNoRequest, ICommandProcessor
    {
        #region Member Variables
        #region RvcRelatedFields
        /// <summary>
        /// Should the YES action lock or unlock the RVC
        /// </summary>
        public bool IsRvcLock { get; set; }
        /// <summary>
        /// Rev Center for Lock unlock action
        /// </summary>
        public Int32 RevenueCenterId { get; set; }
#endregion
        #endregion
        #region Ctors
        /// <summary>
        /// 
        /// </summary>
        public OpsLockUnlockRvcRequest()
        {
            //Question should be set in the command that calls this.
            ShowYes = true;
            ShowNo = true;

            // The stopwatch field initializer runs before this body, so the field already exists
            // here; starting it now puts the first workstation-action refresh about a minute after
            // the dialog is created.
            this.mWsActionStopwatch.Start();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Generate an unlock transaction for the revenue center
        /// </summary>
        void Unlock()
        {
            // Without valid supervisor privileges nothing is written to the datastore and no
            // journal entry is made.
            if (!Utility.IsValidSupervisorPrivileges(OpsContext.OpsProcessor))
            {
                return;
            }
            // The single revenue center id is passed as a one-element string list, and the journal
            // entry follows only after this update returns.
            this.OpsContext.OpsProcessor.DataStore.UpdateLockUnlockStatus(0, new List<String>() { RevenueCenterId.ToString() }, false, QueryIndex.OperationalStatus);
            this.OpsContext.OpsProcessor.Journal.LogWorkstationControlFromOps(WorkstationActionType.Unlock.ToString());
        }

        /// <summary>
        /// Simillar to the LockUnlockRequest unlock method we generate
        /// the unlock all rvc dialog and not put it on the command stack.
        /// </summary>
        void UnlockAllRVC()
        {
            if (!Utility.IsValidSupervisorPrivileges(OpsContext.OpsProcessor))
            {
                return;
            }
            // Unlike Unlock, the list is null and QueryIndex.AllRvcs is used, and the follow-up is
            // queued as a WsLockUnlock command with argument UnlockRVC.
            this.OpsContext.OpsProcessor.DataStore.UpdateLockUnlockStatus(0, null, false, QueryIndex.AllRvcs);
            OpsCommand unlockRvcCommand = new OpsCommand();
            unlockRvcCommand.Command = OpsCommandType.WsLockUnlock;
            unlockRvcCommand.Arguments = "UnlockRVC";
            this.OpsContext.OpsProcessor.QueueCommand(unlockRvcCommand);
        }


        #region Text Properties
        /// <summary>
        /// These button labels pass the lock/unlock-specific ids through GetDialogButtonId;
        /// CancelText reuses the NO id.
        /// </summary>
        public string YesText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.LOCK_UNLOCK_RVC_YES), LanguageId); } }
        public string NoText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.LOCK_UNLOCK_RVC_NO), LanguageId); } }
        //no visual cancel for either locking workstation or locking rvc
        public string CancelText { get { return OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.LOCK_UNLOCK_RVC_NO), LanguageId); } }
        #endregion

        public override string ToAutoTestRaisingString()
        {
            return String.Format("Request {0}: {1}", this.RequestType, Question);
        }
        Stopwatch mWsActionStopwatch = new Stopwatch();
        #endregion
        #region ICommandProcessor
        /// <summary>
        /// Process UI events.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            if(command.Command == OpsCommandType.DialogOk)
            {
                OpsContext.CloseCurrentRequest();	
                Utility.SwitchRvc(OpsContext);
                OpsProcessor.SwitchedRevenueCenter = true;

            }
            else if(command.Command == OpsCommandType.DialogCancel)
            {
                OpsContext.CloseCurrentRequest();	
                Unlock();
                OpsProcessor.SwitchedRevenueCenter = true;
            }			
            else if (command.Command == OpsCommandType.Timer)
            {
                const int INTERVAL = 60000; // a minute.
                // Example: a Timer tick at 45,000 ms elapsed does nothing. A tick at 61,000 ms
                // fetches both batch types and restarts the count from zero. Refreshes are
                // therefore at least a minute apart, and how late they come depends on how often
                // Timer commands arrive.
                if (mWsActionStopwatch.ElapsedMilliseconds >= INTERVAL)
                {
                    Utility.GetWorkstationActions(OpsContext, (int)BatchType.WorkstationOpsKioskPermission);
                    Utility.GetWorkstationActions(OpsContext, (int)BatchType.ReminderDialogPermission);
                    mWsActionStopwatch.Reset();
                    mWsActionStopwatch.Start();
                }
            }
            else
            {
                HandleCommonCommands(command);
            }

            // Every command, handled or not, reports success.
            return CommandResult.Success;
        }
        #endregion

    }
}
