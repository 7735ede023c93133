/*
 * Sends workstation and revenue-center lock, unlock, reload and database-update requests to CAPS,
 * and builds the prompts that choose them. A command with no arguments checks the
 * workstation-control supervisor privilege and shows a menu of eight actions. A MultipleSelection
 * command turns the chosen entry into a multi-select list of workstations or revenue centers,
 * labelled with their lock status read from CAPS, and queues a new WsLockUnlock command for the
 * chosen action. Any other argument is mapped to a WorkstationActionType and published. When
 * offline, the command is first rewritten into a lock or unlock of this workstation alone.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Every gate override returns true or Success, so the command runs with no employee,
    /// transaction or operator; a privilege check happens only on the menu path in DoCommand.
    /// </summary>
    internal class WsLockUnlock : CommandHandlerBase
    {
        /// <summary> OK to perform this command </summary>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool AllowedWithNoOperator()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
           return DoCommand();
        }

        /// <summary>
        /// Picks one of three paths by the command's Arguments: empty shows the action menu,
        /// MultipleSelection shows the target picker, and anything else is published to CAPS. It
        /// returns Cancelled only when the offline question or the privilege check is declined, and
        /// Success otherwise.
        /// </summary>
        protected CommandResult DoCommand()
        {
            // Set only on the offline path and passed to PublishToCAPS at the end.
            bool isPrimaryWksOffline = false;

            if (OP.OfflineState.IsOfflineState)
            {
                String argument = string.Empty;
                if (this.InitiatingCommand != null &&
                    !string.IsNullOrEmpty(this.InitiatingCommand.Arguments))
                    argument = this.InitiatingCommand.Arguments;

                // An OfflineUnlock argument skips the question; any other argument, including
                // none, first asks about closing the current check.
                if (argument != PosCore.OpsCommandNames.OfflineUnlock)
                {
                    if (!this.OP.AskQuestion(OpsText.EErrorIds.CloseCurrentCheckPRMPT))
                    {
                        // Declining sets the static SwitchedRevenueCenter flag before cancelling,
                        // and nothing is sent.
                        OpsProcessor.SwitchedRevenueCenter = true;
                        return CommandResult.Cancelled;
                    }
                }

                isPrimaryWksOffline = true;

                // Offline, the only target is this workstation, whatever the original command
                // held.
                List<string> idList = new List<string>();
                idList.Add(this.OP.OpsContext.WorkstationID.ToString());

                WorkstationActionDataStruc wsActionData = new WorkstationActionDataStruc();
                wsActionData.ActionCommand = WorkstationActionType.Lock.ToString();
                if (argument == PosCore.OpsCommandNames.OfflineUnlock)
                    wsActionData.ActionCommand = WorkstationActionType.Unlock.ToString();
                wsActionData.IdList = idList;
                // Rewriting Arguments and Data makes the rest of DoCommand treat this like a
                // picker command: Arguments becomes the Lock or Unlock enum name, which the switch
                // below compares with OpsCommandNames, and Data carries the single-ID list that
                // becomes WorkstationIds.
                this.InitiatingCommand.Arguments = wsActionData.ActionCommand;
                this.InitiatingCommand.Data = wsActionData;
            }

            WorkstationAction wsAction = new WorkstationAction();
            bool showingPrompt = false;

            wsAction.SendWksId = this.OP.OpsContext.WorkstationID;
            // Data decides the targets. A WorkstationActionDataStruc gives explicit IDs. Null
            // Data, which the picker leaves when every entry was chosen, sets NotifyWorkstations
            // with no ID list. A SelectionRequestEntry sets no targets, because it only leads to
            // the picker.
            if (this.InitiatingCommand != null && !String.IsNullOrEmpty(this.InitiatingCommand.Arguments))
            {
                if (this.InitiatingCommand.Data != null)
                {
                    // The type is tested by its simple name, so any other non-null Data goes
                    // through a direct cast and must be a WorkstationActionDataStruc or the cast
                    // throws.
                    if (!this.InitiatingCommand.Data.GetType().Name.Equals("SelectionRequestEntry"))
                    {
                        //if data type is WorkstationActionDataStruc then I'm getting the IdList from data param else 
                        // from SelectionRequestEntry Object idList will be null.
                        WorkstationActionDataStruc wsActionData = (WorkstationActionDataStruc)this.InitiatingCommand.Data;

                        // Revenue-center actions put the IDs in RevenueCenterIds instead of
                        // WorkstationIds and also set NotifyWorkstations.
                        if (wsActionData.ActionCommand == WorkstationActionType.LockRVC.ToString() || 
                            wsActionData.ActionCommand == WorkstationActionType.UnlockRVC.ToString())
                        {
                            wsAction.RevenueCenterIds = wsActionData.IdList;
                            wsAction.NotifyWorkstations = true;
                        }
                        else
                        {
                            wsAction.WorkstationIds = wsActionData.IdList;
                        }
                    }
                }
                else
                {
                    wsAction.NotifyWorkstations = true;
                }
                // Each OpsCommandNames value maps to its WorkstationActionType; MultipleSelection
                // opens the picker instead and suppresses publishing.
                switch (this.InitiatingCommand.Arguments)
                {
                    case (OpsCommandNames.Lock):
                        wsAction.RequestedAction = WorkstationActionType.Lock;
                        break;
                    case (OpsCommandNames.LockTrans):
                        wsAction.RequestedAction = WorkstationActionType.LockTrans;
                        break;
                    case (OpsCommandNames.LockRVC):
                        wsAction.RequestedAction = WorkstationActionType.LockRVC;
                        break;
                    case (OpsCommandNames.Unlock):
                        wsAction.RequestedAction = WorkstationActionType.Unlock;
                        break;
                    case (OpsCommandNames.Reload):
                        wsAction.RequestedAction = WorkstationActionType.Reload;
                        break;
                    case (OpsCommandNames.UnlockRVC):
                        wsAction.RequestedAction = WorkstationActionType.UnlockRVC;
                        break;
                    case (OpsCommandNames.UpdateWksDb):
                        wsAction.RequestedAction = WorkstationActionType.UpdateWksDb;
                        break;
                    case (OpsCommandNames.UnlockTrans):
                        wsAction.RequestedAction = WorkstationActionType.UnlockTrans;
                        break;
                    case OpsCommandNames.MultipleSelection:
                        PromptSelectWorkstations(this.InitiatingCommand.Data);
                        showingPrompt = true;
                        break;
                }
            }
            else
            {
                // The privilege is checked only on this no-argument menu path; commands queued by
                // the picker arrive with Arguments and skip it.
                if (!this.OP.CheckEmployeeSupervisorPrivForWorkstationControl(SupervisorPrivileges.WorkstationLockUnlock,
                        OpsText.EAuthorizationIds.PRIVACT_WKSCONTROL))
                {
                    this.OP.ShowError(OpsText.EErrorIds.PRIVACT_WKSCONTROL);
                    return CommandResult.Cancelled;
                }

                PromptWorkstationControl(OpsText.ETitlesIds.WSCONTROL_CAPRPT_TTL);
                showingPrompt = true;
            }            

            // Only a direct action reaches CAPS; both prompt paths return Success without
            // publishing, and the picker path queues a new command instead.
            if (!showingPrompt)
            {
                // The journal entry, holding the action's enum name, is written before publishing.
                this.OP.Journal.LogWorkstationControlFromOps(wsAction.RequestedAction.ToString());
                RequestWorkstationAction.PublishToCAPS(wsAction, OP, isPrimaryWksOffline);
            }


            return CommandResult.Success;
        }

        /// <summary>
        /// Builds a single-choice menu whose entry numbers are WorkstationActionType values,
        /// ordered lock, transaction lock, RVC lock, unlock, transaction unlock, RVC unlock,
        /// database update and reload. PromptSelectWorkstations switches on these same values, so a
        /// number changed here must change there as well.
        /// </summary>
        internal CommandResult PromptWorkstationControl(OpsText.ETitlesIds title)
        {
            Input.SelectionRequest request = new Input.SelectionRequest();
            request.Init(this.OP.Text, title, OpsText.ETitlesIds.LABEL_CAPRPT_SELCOMMANDS);

            //manually add each Workstation Action
            request.Add((int)WorkstationActionType.Lock, new TransTextString(OpsText.ETitlesIds.WKS_LABEL_LOCKWKS, this.OP.Text));
            request.Add((int)WorkstationActionType.LockTrans, new TransTextString(OpsText.ETitlesIds.WKS_LABEL_LOCKTRANS, this.OP.Text));
            request.Add((int)WorkstationActionType.LockRVC, new TransTextString(OpsText.ETitlesIds.WKS_LABEL_LOCKRVC, this.OP.Text));
            request.Add((int)WorkstationActionType.Unlock, new TransTextString(OpsText.ETitlesIds.WKS_LABEL_UNLOCKWKS, this.OP.Text));
            request.Add((int)WorkstationActionType.UnlockTrans, new TransTextString(OpsText.ETitlesIds.WKS_LABEL_UNLOCKTRANS, this.OP.Text));
            request.Add((int)WorkstationActionType.UnlockRVC, new TransTextString(OpsText.ETitlesIds.WKS_LABEL_UNLOCKRVC, this.OP.Text));
            request.Add((int)WorkstationActionType.UpdateWksDb, new TransTextString(OpsText.ETitlesIds.WKS_LABEL_UPDATEWKSDB, this.OP.Text));
            request.Add((int)WorkstationActionType.Reload, new TransTextString(OpsText.ETitlesIds.WKS_LABEL_RELOAD, this.OP.Text));

            this.OP.RunRequest(request, PosCore.OpsRequestNames.OpsWorkStationControlRequest);

            return CommandResult.Success;
        }

        /// <summary>
        /// Reads data as the chosen SelectionRequestEntry, whose Number is a WorkstationActionType.
        /// It lists matching targets in a multi-select dialog and, on a non-empty choice, queues a
        /// WsLockUnlock command with the action name as Arguments.
        /// </summary>
        internal CommandResult PromptSelectWorkstations(object data)
        {
            Input.SelectionRequestEntry entry = data as Input.SelectionRequestEntry;
            List<string> workstationList = new List<string>();
            OpsCommand action = new OpsCommand();
            action.Command = OpsCommandType.WsLockUnlock;
            // These defaults remain if Number matches no case below.
            OpsText.ETitlesIds titleId = OpsText.ETitlesIds.MULTISELECT_TTL_WORDWKS;
            OpsText.ETitlesIds descriptionId = OpsText.ETitlesIds.MULTISELECT_DESC_LOCKWKS;

            switch (entry.Number)
            {
                case (long)WorkstationActionType.Lock:
                    workstationList = MultiSelectedWorkstationData(this.OP.OpsContext.DataStore.ReadAllWorkstations());
                    titleId = OpsText.ETitlesIds.MULTISELECT_TTL_WORDWKS;
                    descriptionId = OpsText.ETitlesIds.MULTISELECT_DESC_LOCKWKS;
                    action.Arguments = OpsCommandNames.Lock;
                    break;

                case (long)WorkstationActionType.LockTrans:
                    workstationList = MultiSelectedWorkstationData(this.OP.OpsContext.DataStore.ReadAllWorkstations());
                    titleId = OpsText.ETitlesIds.MULTISELECT_TTL_WORDWKS;
                    descriptionId = OpsText.ETitlesIds.MULTISELECT_DESC_LOCKTRANS;
                    action.Arguments = OpsCommandNames.LockTrans;
                    break;

                case (long)WorkstationActionType.UnlockTrans:
                    workstationList = MultiSelectedWorkstationData(this.OP.OpsContext.DataStore.ReadAllWorkstations());
                    titleId = OpsText.ETitlesIds.MULTISELECT_TTL_WORDWKS;
                    descriptionId = OpsText.ETitlesIds.MULTISELECT_DESC_UNLOCKTRANS;
                    action.Arguments = OpsCommandNames.UnlockTrans;
                    break;

                case (long)WorkstationActionType.Unlock:
                    workstationList = MultiSelectedWorkstationData(this.OP.OpsContext.DataStore.ReadAllWorkstations());
                    titleId = OpsText.ETitlesIds.MULTISELECT_TTL_WORDWKS;
                    descriptionId = OpsText.ETitlesIds.MULTISELECT_DESC_UNLOCKWKS;
                    action.Arguments = OpsCommandNames.Unlock;
                    break;

                case (long)WorkstationActionType.Reload:

                    // Only reload asks for confirmation first; declining returns Cancelled before
                    // any status is read from CAPS.
                    if (!OP.AskQuestion(OpsText.EConfirmIds.WKS_CONFIRM_RELOAD))
                        return CommandResult.Cancelled;

                    workstationList = MultiSelectedWorkstationData(this.OP.OpsContext.DataStore.ReadAllWorkstations());
                    titleId = OpsText.ETitlesIds.MULTISELECT_TTL_WORDWKS;
                    descriptionId = OpsText.ETitlesIds.MULTISELECT_DESC_RELOAD;
                    action.Arguments = OpsCommandNames.Reload;
                    break;

                case (long)WorkstationActionType.UpdateWksDb:
                    workstationList = MultiSelectedWorkstationData(this.OP.OpsContext.DataStore.ReadAllWorkstations());
                    titleId = OpsText.ETitlesIds.MULTISELECT_TTL_WORDWKS;
                    descriptionId = OpsText.ETitlesIds.MULTISELECT_DESC_UPDATEWKSDB;
                    action.Arguments = OpsCommandNames.UpdateWksDb;
                    break;

                // Both RVC cases list revenue centers from the hierarchy rather than workstations,
                // and use the RVC title and description texts.
                case (long)WorkstationActionType.LockRVC:
                    action.Arguments = OpsCommandNames.LockRVC;
                    workstationList = MultiSelectedRevenueCenterData(this.OP.OpsContext.DataStore.ReadAllVHierarchy());
                    titleId = OpsText.ETitlesIds.MULTISELECT_TTL_WORDRVC;
                    descriptionId = OpsText.ETitlesIds.MULTISELECT_DESC_LOCKRVC;
                    break;

                case (long)WorkstationActionType.UnlockRVC:
                    action.Arguments = OpsCommandNames.UnlockRVC;
                    workstationList = MultiSelectedRevenueCenterData(this.OP.OpsContext.DataStore.ReadAllVHierarchy());
                    titleId = OpsText.ETitlesIds.MULTISELECT_TTL_WORDRVC;
                    descriptionId = OpsText.ETitlesIds.MULTISELECT_DESC_UNLOCKRVC;
                    break;
            }

            // Filled only on the pass that ends the loop, so retries leave no stale IDs.
            List<string> selectedWorkstations = new List<string>();
            bool redisplayPrompt;
            do
            {
                // A fresh dialog request is built on each pass of the loop.
                OpsMultipleSelectionWorkstationSelectionDialogRequest workstationSelectionRequest =
                    new OpsMultipleSelectionWorkstationSelectionDialogRequest(workstationList);
                workstationSelectionRequest.InitTransText(this.OP.Text, titleId,
                    descriptionId);

                // A false result ends the loop with nothing queued.
                bool validSelection = this.OP.RunRequest(workstationSelectionRequest);

                if (validSelection)
                {
                    if (workstationSelectionRequest.SelectedIndexes.Count > 0)
                    {
                        // Choosing every entry leaves Data unset, which DoCommand reads as
                        // notify-all with no ID list. For example, picking all 3 of three listed
                        // workstations sends no IDs, while picking indexes 0 and 2 of "5 - Patio",
                        // "7 - Bar : [...]" and "12 - Host" sends "5" and "12".
                        if (workstationSelectionRequest.SelectedIndexes.Count != workstationList.Count)
                        {
                            foreach (int index in workstationSelectionRequest.SelectedIndexes)
                            {
                                // The ID is the text before the first '-', trimmed, matching the
                                // "{0} - {1}{2}" format of the list builders; "12 - Host : [x]"
                                // gives "12".
                                string[] parts = workstationList[index].Split('-');
                                selectedWorkstations.Add(parts[0].Trim());
                            }

                            WorkstationActionDataStruc wsActionData = new WorkstationActionDataStruc();
                            wsActionData.ActionCommand = action.Arguments;
                            wsActionData.IdList = selectedWorkstations;
                            action.Data = wsActionData;
                        }
                        redisplayPrompt = false;
                        this.OP.QueueCommand(action);
                    }
                    else
                    {
                        // An empty selection shows SELECTION_REQUIRED and runs the dialog again.
                        redisplayPrompt = true;
                        this.OP.ShowError(OpsText.EErrorIds.SELECTION_REQUIRED);
                    }
                }
                else
                {
                    redisplayPrompt = false;
                }
            } while (redisplayPrompt);

            return CommandResult.Success;
        }

        /// <summary>
        /// Builds one "ID - host name" line per workstation, appends a lock-status label from the
        /// CAPS reply, and sorts the lines by numeric ID.
        /// </summary>
        private List<string> MultiSelectedWorkstationData(List<DbWorkstation> wsList)
        {
            List<string> retVal = new List<string>();
            WorkstationActionDataStruc wsActionData = new WorkstationActionDataStruc { ActionCommand = PosCore.OpsCommandNames.ReadWorkstation };
            PosCoreResult posCoreResult = RequestWorkstationAction.ReadWorkstationDataFromCAPS(wsActionData, OP);
            {

                // Maps a workstation ID to its label suffix. The first record for an ID wins and
                // later duplicates are ignored. A null result, null Data or null status list
                // leaves the map empty, so no line gets a label.
                Dictionary<int, string> caRespDictionary = new Dictionary<int, string>();
                if (posCoreResult != null && posCoreResult.Data != null &&
                    ((CGwGetWorstationRvcStatusRsp)posCoreResult.Data).WorstationRvcStatusList != null)
                {
                    foreach (CGwGetWorstationRvcStatusData item in ((CGwGetWorstationRvcStatusRsp)posCoreResult.Data).WorstationRvcStatusList)
                    {
                        if (!caRespDictionary.ContainsKey(item.WorkstationID))
                        {
                            // Locked with a transaction lock gives LOCKEDTRANS, and unlocked with
                            // a transaction lock gives UNLOCKEDTRANS. Every other combination,
                            // including locked without a transaction lock, gives UNLOCKED.
                            if (item.IsLocked && item.IsTransLocked)
                            {
                                caRespDictionary.Add(item.WorkstationID, " : [" + new TransTextString(OpsText.ETitlesIds.MULTISELECT_LOCKEDTRANS, OP.Text).GetString(OP.CurrentLangId) + "]");
                            }
                            else if (!item.IsLocked && item.IsTransLocked)
                            {
                                caRespDictionary.Add(item.WorkstationID, " : [" + new TransTextString(OpsText.ETitlesIds.MULTISELECT_UNLOCKEDTRANS, OP.Text).GetString(OP.CurrentLangId) + "]");
                            }
                            else
                            {
                                caRespDictionary.Add(item.WorkstationID, " : [" + new TransTextString(OpsText.ETitlesIds.MULTISELECT_UNLOCKED, OP.Text).GetString(OP.CurrentLangId) + "]");
                            }
                        }
                    }
                }

                if (wsList != null && wsList.Count > 0)
                {
                    foreach (DbWorkstation ws in wsList)
                    {
                        string extraText = string.Empty;
                        // A workstation absent from the CAPS reply is listed without a label.
                        if (caRespDictionary.ContainsKey((int)ws.WorkstationID))
                        {
                            extraText = caRespDictionary[(int)ws.WorkstationID];
                        }

                        retVal.Add(string.Format("{0} - {1}{2}", ws.WorkstationID,
                            ws.ServiceHostName.GetText(this.OP.CurrentLangId),
                            extraText));
                    }
                }
                // Sorting by the first number in each line orders IDs numerically: "5 - Patio"
                // comes before "12 - Host", which plain string order would reverse.
                retVal.Sort((x, y) => ProcessNumber(x).CompareTo(ProcessNumber(y)));

                return retVal;
            }
        }

        /// <summary>
        /// Builds "ID - name" lines for revenue centers with a nonzero ID and adds a LOCKED label
        /// to each whose ID appears in the CAPS status reply; presence in that reply alone means
        /// locked.
        /// </summary>
        private List<string> MultiSelectedRevenueCenterData(List<DbVHierarchy> rvcList)
        {
            List<string> retVal = new List<string>();
            WorkstationActionDataStruc wsActionData = new WorkstationActionDataStruc { ActionCommand = PosCore.OpsCommandNames.ReadRVC };
            PosCoreResult posCoreResult = RequestWorkstationAction.ReadWorkstationDataFromCAPS(wsActionData, OP);
            {
                // Used only as a set of RVC IDs; key and value are the same number.
                Dictionary<int, int> caRespDictionary = new Dictionary<int, int>();
                if (posCoreResult != null && posCoreResult.Data != null &&
                    ((CGwGetWorstationRvcStatusRsp)posCoreResult.Data).WorstationRvcStatusList != null)
                {
                    foreach (CGwGetWorstationRvcStatusData item in ((CGwGetWorstationRvcStatusRsp)posCoreResult.Data).WorstationRvcStatusList)
                    {
                        if (!caRespDictionary.ContainsKey(item.RvcID))
                        {
                            caRespDictionary.Add(item.RvcID, item.RvcID);
                        }
                    }
                }

                if (rvcList != null && rvcList.Count > 0)
                {
                    foreach (DbVHierarchy rvc in rvcList)
                    {
                        // Hierarchy records with RevCtrID 0 are left out of the list.
                        if (rvc.RevCtrID != 0)
                        {
                            string extraText = string.Empty;
                            if (caRespDictionary.ContainsKey(rvc.RevCtrID))
                            {
                                extraText = " : " + "[" + new TransTextString(OpsText.ETitlesIds.MULTISELECT_LOCKED, OP.Text).GetString(OP.CurrentLangId) + "]";
                            }

                            retVal.Add(string.Format("{0} - {1}{2}", rvc.RevCtrID,
                                rvc.Name.GetText(this.OP.CurrentLangId),
                                extraText));
                        }
                    }
                }
                retVal.Sort((x, y) => ProcessNumber(x).CompareTo(ProcessNumber(y)));

                return retVal;
            }
        }

        /// <summary>
        /// Returns the first run of digits in text as an int, for use as the sort key. Text with no
        /// digits, or whose first digit run exceeds int range (for example "3000000000 - X"), makes
        /// Int32.Parse throw, and the catch returns 0, so such lines sort ahead of positive IDs.
        /// </summary>
        private int ProcessNumber(string text)
        {
            int value = 0;
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(text, @"(\d+)");
            if (match == null)
            {
                return 0;
            }

            try
            {
                value = Int32.Parse(match.Value);
            }
            catch { }
            return value;
        }
    }
}
