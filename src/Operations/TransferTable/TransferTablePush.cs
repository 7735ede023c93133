/*
 * Drives a screen that pushes open checks from one employee to another, first staging them and
 * then writing them out. Two employee selections act as filters: one picks whose untransferred
 * checks fill ActiveCheckList, and the other picks whose already-flagged checks fill
 * TransferRequestChecksList. TransferTableCommand moves selected active checks into the staged
 * TransferCheckList. ConfirmTransferTableRequest writes each staged target employee to the check
 * header and raises preview and completion events. DeleteTransferTableRequest clears the flag on
 * selected requests and returns them to the active list. Every setter and command ends by calling
 * NotifyListsChanged so bound views receive fresh list values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Elmetor.Ops;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.Operations.TransferTable
{
    /// <summary>
    /// Screen model for the push-transfer page; it keeps three check lists plus the employee
    /// selections that drive which checks are loaded into them.
    /// </summary>
    class TransferTablePush : BaseOperations
    {
        /// <summary>
        /// Checks owned by TransferFromEmployeeId that have no transfer target yet; rebuilt by
        /// LoadCheckSummaryLists.
        /// </summary>
        private ObservableCollection<ActiveCheck> _ActiveChecks = new ObservableCollection<ActiveCheck>();
        /// <summary>
        /// Staged pushes not yet written to the database; LoadCheckSummaryLists never clears it, so
        /// staged items survive reloads until confirmed.
        /// </summary>
        private ObservableCollection<TransferCheck> _TransferChecks = new ObservableCollection<TransferCheck>();
        /// <summary>
        /// Checks owned by EmployeeIdForPendingTransfers whose header already carries a nonzero
        /// TransferToEmployeeId.
        /// </summary>
        private ObservableCollection<TransferCheck> _TransferRequestChecks = new ObservableCollection<TransferCheck>();
        /// <summary>
        /// Index into ClockedInEmployees of the target employee, not an employee id.
        /// </summary>
        private int _TransferToEmployee;

        /// <summary>
        /// Filled in the constructor from every employee returned by ReadAllEmployees; the
        /// selection properties index into it by position.
        /// </summary>
        private ObservableCollection<Employee> ClockedInEmployees = new ObservableCollection<Employee>();
        private int _SelectedEmployeeForActiveChecks = 0;
        private long _TransferFromEmployeeId = 0;
        private int _SelectedEmployeeForPendingTransfers = 0;
        private long _EmployeeIdForPendingTransfers = 0;

        public TransferTablePush(OpsProcessor OP)
        {
            this.OpsProcessor = OP;

            //// Initiate objects in common utility classes ////
            Common.m_OpsProcessor = this.OpsProcessor;            

            //// Work out whether the clocked in employee can transfer other employee's checks.
            this.canTransferChecksForOtherEmployees = false;            
            // The privilege alone is not enough; an employee in training is also kept to transfers
            // of their own checks.
            if (OP.CheckSession.EmplSession.RolePrivileges.XferChkSameRvc == true && Common.IsEmployeeInTraining(OP.OpsContext.TransEmployeeID) == false)
            {
                this.canTransferChecksForOtherEmployees = true;
            }

            //// Work out whether the clocked in employee can pick up other employee's checks.
            this.canPickUpOtherEmployeeCheck = OP.CheckSession.EmplSession.RolePrivileges.PkupOtherEmplChk;

            // The list is built before the selection properties below are set, because their
            // setters resolve an index against it with ElementAt.
            foreach (DbEmployee dbEmpl in OP.OpsContext.DataStore.ReadAllEmployees())
            {
                Employee newEmpl = new Employee();
                newEmpl.EmployeeId = dbEmpl.EmployeeID.Value;
                newEmpl.EmployeeName = dbEmpl.FirstNamePlusLastName;
                newEmpl.InTraining = dbEmpl.Training;
                this.ClockedInEmployeesList.Add(newEmpl);
            }

            // Setting this runs the TransferFromEmployeeId setter, which reloads the lists; the
            // next line reloads again, and the explicit call below makes a third load.
            this.SelectedEmployeeForActiveChecks = Common.GetIndexInList(this.ClockedInEmployees, OP.OpsContext.TransEmployeeID);
            this.SelectedEmployeeForPendingTransfers = Common.GetIndexInList(this.ClockedInEmployees, OP.OpsContext.TransEmployeeID);
            // Index 0 is the default target until the view picks another employee.
            this.TransferToEmployee = 0;

            this.LoadCheckSummaryLists();
        }
        
        public override string SystemTemplate => "Operations.TableTransferPush";

        public override string Title => OP.GetOpsText(Elmetor.Ops.OpsText.ETransferTableIds.STR_CAPTION_PUSH_TRANSFER);

        /// <summary>
        /// Plain storage with no reload, because the target employee does not change which checks
        /// are listed.
        /// </summary>
        public int TransferToEmployee
        {
            get { return _TransferToEmployee; }
            set { this._TransferToEmployee = value; }
        }        
        public bool canTransferChecksForOtherEmployees { get; set; }
        public bool canPickUpOtherEmployeeCheck { get; set; }

        public int SelectedEmployeeForActiveChecks
        {
            get { return _SelectedEmployeeForActiveChecks; }
            set
            {
                _SelectedEmployeeForActiveChecks = value;
                // ElementAt throws ArgumentOutOfRangeException when the index is outside the
                // employee list; otherwise the id is passed on, which triggers a reload.
                this.TransferFromEmployeeId = ClockedInEmployees.ElementAt<Employee>(_SelectedEmployeeForActiveChecks).EmployeeId;
            }
        }
        /// <summary>
        /// Each assignment reloads the active and pending lists, even when the id is unchanged.
        /// </summary>
        public long TransferFromEmployeeId
        {
            get { return _TransferFromEmployeeId; }
            set
            {
                _TransferFromEmployeeId = value;
                this.LoadCheckSummaryLists();
            }
        }

        public int SelectedEmployeeForPendingTransfers
        {
            get { return _SelectedEmployeeForPendingTransfers; }
            set
            {
                _SelectedEmployeeForPendingTransfers = value;
                // Same lookup as for active checks, but it drives the pending-transfer pane's
                // employee instead.
                this.EmployeeIdForPendingTransfers = ClockedInEmployees.ElementAt<Employee>(_SelectedEmployeeForPendingTransfers).EmployeeId;
            }
        }
        /// <summary>
        /// Each assignment reloads both lists, so changing one pane's employee also rebuilds the
        /// other pane.
        /// </summary>
        public long EmployeeIdForPendingTransfers
        {
            get { return _EmployeeIdForPendingTransfers; }
            set
            {
                _EmployeeIdForPendingTransfers = value;
                this.LoadCheckSummaryLists();
            }
        }

        public ObservableCollection<ActiveCheck> ActiveCheckList
        {
            get { return _ActiveChecks; }
            set { this._ActiveChecks = value; }
        }
        public ObservableCollection<TransferCheck> TransferCheckList
        {
            get { return _TransferChecks; }
            set { this._TransferChecks = value; }
        }

        public ObservableCollection<Employee> ClockedInEmployeesList
        {
            get { return ClockedInEmployees; }
            set { this.ClockedInEmployees = value; }
        }

        public ObservableCollection<TransferCheck> TransferRequestChecksList
        {
            get { return _TransferRequestChecks; }
            set { this._TransferRequestChecks = value; }
        }
        /// <summary>
        /// Selection is exchanged with the view as a string of list positions rather than check
        /// numbers, so it must be read against the current ActiveCheckList order.
        /// </summary>
        public string SelectedActiveChecks
        {
            get
            {
                // Each selected position is appended through TransferTableUtil.AppendToSb; the
                // setter below parses the result by splitting on commas.
                StringBuilder selectedChecks = new StringBuilder();
                int index = 0;
                foreach (ActiveCheck newCheck in this.ActiveCheckList)
                {
                    if (newCheck.IsSelected == true)
                    {
                        TransferTableUtil.AppendToSb(selectedChecks, index);
                    }
                    index++;
                }

                return selectedChecks.ToString();
            }
            set
            {
                // All flags are cleared first, so the assigned string fully replaces the
                // selection.
                foreach (ActiveCheck newCheck in this.ActiveCheckList)
                {
                    newCheck.IsSelected = false;
                }

                string[] checkArray = value.Split(new Char[] { ',' });
                foreach (string checkValue in checkArray)
                {
                    // Empty entries from doubled or trailing commas are skipped; for example,
                    // "0,,2" with three checks selects positions 0 and 2.
                    if (checkValue.Length > 0)
                    {
                        // A non-numeric entry makes Convert.ToInt32 throw FormatException, and a
                        // null value fails earlier at Split.
                        int checkIndex = Convert.ToInt32(checkValue);

                        // Out-of-range positions are ignored silently instead of throwing.
                        if (checkIndex >= 0 && checkIndex < this.ActiveCheckList.Count)
                        {
                            this.ActiveCheckList[checkIndex].IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same position-string protocol as SelectedActiveChecks, applied to the pending-transfer
        /// list.
        /// </summary>
        public string SelectedTransferRequestChecks
        {
            get
            {
                StringBuilder selectedChecks = new StringBuilder();
                int index = 0;
                foreach (TransferCheck newCheck in this.TransferRequestChecksList)
                {
                    if (newCheck.IsSelected == true)
                    {
                        TransferTableUtil.AppendToSb(selectedChecks, index);
                    }
                    index++;
                }

                return selectedChecks.ToString();
            }
            set
            {
                // Reset all flags so that only the positions in the new value stay selected.
                foreach (TransferCheck newCheck in this.TransferRequestChecksList)
                {
                    newCheck.IsSelected = false;
                }

                string[] checkArray = value.Split(new Char[] { ',' });
                foreach (string checkValue in checkArray)
                {
                    if (checkValue.Length > 0)
                    {
                        int checkIndex = Convert.ToInt32(checkValue);

                        // Positions past the end of the pending list are dropped without error.
                        if (checkIndex >= 0 && checkIndex < this.TransferRequestChecksList.Count)
                        {
                            this.TransferRequestChecksList[checkIndex].IsSelected = true;
                        }
                    }
                }
            }
        }

        #region ROUTINES ////               
        /// <summary>
        /// Linear scan by check number, used to keep staged checks out of the active list on
        /// reload.
        /// </summary>
        private bool InTransferCheckList(int checknumber)
        {
            foreach (TransferCheck newCheck in this.TransferCheckList)
            {
                if (newCheck.CheckSummary.CheckNumber == checknumber)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the active and pending lists from check summaries, routing each summary by
        /// owner and transfer flag.
        /// </summary>
        private void LoadCheckSummaryLists()
        {
            // OP can be unset while the object is still being built, so reloads triggered then
            // become no-ops.
            if (this.OP == null)
            {
                return;
            }

            // Only these two lists are cleared; TransferCheckList keeps its staged items.
            this.ActiveCheckList.Clear();
            this.TransferRequestChecksList.Clear();

            Common.m_OpsProcessor = this.OP;
            List<CheckSummaryData> checkSummaryList = new List<CheckSummaryData>();            
            // The local context's check list is used when the full fetch fails or when the
            // employee may not transfer other employees' checks.
            if (Common.GetAllCheckSummary(out checkSummaryList).IsSuccess == false || this.canTransferChecksForOtherEmployees == false)
            {
                checkSummaryList = this.OP.OpsContext.CheckSummaryDataList;
            }

            foreach (CheckSummaryData newCheck in checkSummaryList)
            {
                // A check with no transfer target belongs to the active pane only when it is owned
                // by the selected source employee.
                if (newCheck.EmployeeId == this.TransferFromEmployeeId && newCheck.TransferToEmployeeId == 0)
                {
                    // Checks already staged and the check currently open on this terminal are left
                    // out, so neither can be staged twice.
                    if ((this.TransferCheckList.Count > 0 && this.InTransferCheckList(newCheck.CheckNumber) == true) ||
                        newCheck.CheckNumber == this.OP.OpsContext.Check.CheckNumber)
                    {
                        // Skip this check
                    }
                    else
                    {
                        ActiveCheck newActiveCheck = new ActiveCheck(this.OP);
                        newActiveCheck.CheckSummary = newCheck;
                        newActiveCheck.CheckSummary.RequestSortedDetail += new RequestSortedDetailHandler(Common.csd_RequestSortedDetail);
                        newActiveCheck.IsSelected = false;
                        // InRvc is true only when the check's revenue center matches the
                        // terminal's current one.
                        newActiveCheck.InRvc = true;
                        if (newCheck.RevCtrId != this.OP.OpsContext.RvcID)
                        {
                            newActiveCheck.InRvc = false;
                        }

                        this.ActiveCheckList.Add(newActiveCheck);
                    }
                }
                else if (newCheck.EmployeeId == this.EmployeeIdForPendingTransfers && newCheck.TransferToEmployeeId != 0)
                {
                    TransferCheck newTransferCheck = new TransferCheck(this.OP);
                    newTransferCheck.CheckSummary = newCheck;
                    newTransferCheck.CheckSummary.RequestSortedDetail += new RequestSortedDetailHandler(Common.csd_RequestSortedDetail);
                    newTransferCheck.IsSelected = false;
                    newTransferCheck.NewEmployeeId = newCheck.TransferToEmployeeId;
                    // The target's display name is looked up by id, since the summary carries only
                    // the target id.
                    newTransferCheck.NewEmployeeName = Common.GetEmployeeName(newCheck.TransferToEmployeeId);// If has been transferred, the TransferToEmployeeName has exists, so use TransferToEmployeeId to search

                    this.TransferRequestChecksList.Add(newTransferCheck);
                }                
            }

            // Push the rebuilt lists to the view.
            this.NotifyListsChanged();
        }
        
        /// <summary>
        /// Refreshes the lists so that the UI will be properly updated.
        /// </summary>
        public void NotifyListsChanged()
        {
            // Each list property first reports a new empty collection and then the original one,
            // so a listener sees two distinct values even though the real instance did not change.
            ObservableCollection<ActiveCheck> activeChecks = this._ActiveChecks;
            this._ActiveChecks = new ObservableCollection<ActiveCheck>();
            this.OnPropertyChanged("ActiveCheckList");
            this._ActiveChecks = activeChecks;
            this.OnPropertyChanged("ActiveCheckList");

            ObservableCollection<TransferCheck> transferChecks = this._TransferChecks;
            this._TransferChecks = new ObservableCollection<TransferCheck>();
            this.OnPropertyChanged("TransferCheckList");
            this._TransferChecks = transferChecks;
            this.OnPropertyChanged("TransferCheckList");

            ObservableCollection<TransferCheck> requestChecks = this._TransferRequestChecks;
            this._TransferRequestChecks = new ObservableCollection<TransferCheck>();
            this.OnPropertyChanged("TransferRequestChecksList");
            this._TransferRequestChecks = requestChecks;
            this.OnPropertyChanged("TransferRequestChecksList");

            // Selection strings are derived from the lists, so they are re-announced as well.
            this.OnPropertyChanged("SelectedActiveChecks");
            this.OnPropertyChanged("SelectedTransferRequestChecks");
        }
        #endregion END ROUTINES ////

        #region COMMANDS ////
        /// <summary>
        /// Dispatches page commands; the push and preview actions are public methods, not cases
        /// here.
        /// </summary>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.ConfirmTransferTableRequest:
                    this.ConfirmTransferTableRequest();
                    break;

                case OpsCommandType.DeleteTransferTableRequest:
                    this.DeleteTransferTableRequest();
                    break;

                // Closing with unconfirmed staged pushes asks for confirmation; if the user
                // declines, Success is returned and the page stays open.
                case OpsCommandType.Close:
                    //// Routine here for closing the current page.  
                    if (this.TransferCheckList.Count > 0)
                    {
                        TransTextString tt = new TransTextString(Elmetor.Ops.OpsText.ETransferTableIds.STR_CONFIRM_USER_MOVE_TO_CHECK_SCREEN, this.OP.Text);
                        if (!this.OP.AskQuestion(tt.GetString(this.OP.CurrentLangId)))
                        {
                            return CommandResult.Success;
                        }
                    }

                    this.ClosePage();
                    break;

                // Unknown commands show an error naming the command and return Cancelled.
                default:
                    this.OpsProcessor.ShowError(string.Format(this.OP.GetOpsText(OpsText.ECommandErrorsIds.STR_UNABLE_EXECUTE_COMMAND), command.Command));
                    return CommandResult.Cancelled;

                // LocalActivity is accepted and ignored.
                case OpsCommandType.LocalActivity:
                    break;
            }

            return CommandResult.Success;
        }        

        /// <summary>
        /// Method to transfer the selected checks to the selected employee.
        /// </summary>
        public CommandResult TransferTableCommand()
        {
            // Moved checks are collected here and removed after the loop, because removing from
            // ActiveCheckList while enumerating it would throw InvalidOperationException.
            List<ActiveCheck> TransferredChecksList = new List<ActiveCheck>();

            // Without the privilege, pushing to the signed-in employee is refused before any check
            // is examined.
            if (this.canTransferChecksForOtherEmployees == false)
            {
                if (this.ClockedInEmployeesList.ElementAt<Employee>(this.TransferToEmployee).EmployeeId == this.OpsContext.TransEmployeeID)
                {
                    TransTextString tt = new TransTextString(Elmetor.Ops.OpsText.ETransferTableIds.STR_TRANSFERTO_SAME_EMPLOYEE, this.OP.Text);
                    this.OP.ShowError(tt.GetString(this.OP.CurrentLangId));
                    return CommandResult.Cancelled;
                }
            }

            foreach (ActiveCheck newCheck in this.ActiveCheckList)
            {
                if (newCheck.IsSelected == true)
                {
                    // If the check being transfered is not a training check, don't allow transfer to a trainee.
                    if (newCheck.CheckSummary.IsTrainingCheck == false && Common.IsEmployeeInTraining(this.ClockedInEmployeesList.ElementAt<Employee>(this.TransferToEmployee).EmployeeId) == true)
                    {
                        TransTextString tt = new TransTextString(Elmetor.Ops.OpsText.ETransferTableIds.STR_TRANSFERTO_TRAIN_EMPLOYEE, this.OP.Text);
                        this.OP.ShowError(tt.GetString(this.OP.CurrentLangId));
                        return CommandResult.Cancelled;
                    }

                    //// If the check already belongs to the target employee, don't do the transfer.
                    if (newCheck.CheckSummary.EmployeeId == this.ClockedInEmployeesList.ElementAt<Employee>(this.TransferToEmployee).EmployeeId)
                    {
                        TransTextString tt = new TransTextString(Elmetor.Ops.OpsText.ETransferTableIds.STR_TRANSFERTO_SAME_EMPLOYEE, this.OP.Text);
                        this.OP.ShowError(tt.GetString(this.OP.CurrentLangId));
                        break;
                    }
                    else
                    {
                        // The target's id and name are copied from the employee at index
                        // TransferToEmployee, and the staged entry shares the same CheckSummary
                        // object.
                        TransferCheck newTransferCheck = new TransferCheck(this.OP);
                        newTransferCheck.NewEmployeeId = this.ClockedInEmployeesList.ElementAt<Employee>(this.TransferToEmployee).EmployeeId;
                        newTransferCheck.NewEmployeeName = this.ClockedInEmployeesList.ElementAt<Employee>(this.TransferToEmployee).EmployeeName;
                        newTransferCheck.CheckSummary = newCheck.CheckSummary;
                        this.TransferCheckList.Add(newTransferCheck);                        

                        // The selection is cleared so the staged entry starts unselected when it
                        // later reaches the pending list.
                        newCheck.IsSelected = false;
                        TransferredChecksList.Add(newCheck);
                    }
                }
            }

            foreach (ActiveCheck newCheck in TransferredChecksList)
            {
                this.ActiveCheckList.Remove(newCheck);
            }

            // Refresh the active and staged lists in the view.
            this.NotifyListsChanged();

            return CommandResult.Success;
        }

        /// <summary>
        /// Commits every staged push to the database, then moves the staged checks into the pending
        /// view when they belong to the employee shown there.
        /// </summary>
        private CommandResult ConfirmTransferTableRequest()
        {
            OpsTransferCheckEventArgs eventArgsPreview = new OpsTransferCheckEventArgs();
            eventArgsPreview.SetPreviewEvent();

            // Subscribers to the preview event can veto the whole batch; nothing is written in
            // that case.
            if (this.OP.RaisePreviewEvents(eventArgsPreview) == false)
            {
                string reason = eventArgsPreview.Description + " Cancelled by SIM Script";
                this.OpsProcessor.ShowMessage(reason);
                return CommandResult.Cancelled;
            }
            
            foreach (TransferCheck newTransferCheck in this.TransferCheckList)
            {
                CheckSummaryData newCheckSummary = newTransferCheck.CheckSummary;

                // A staged check already owned by its target only gets a message and is not
                // written.
                if (newCheckSummary.EmployeeId == newTransferCheck.NewEmployeeId)
                {
                    TransTextString tt = new TransTextString(Elmetor.Ops.OpsText.ETransferTableIds.STR_TRANSFERTO_SAME_EMPLOYEE, this.OP.Text);
                    this.OP.ShowMessage(tt.GetString(this.OpsProcessor.CurrentLangId));
                }
                else
                {
                    //// Do the transfer on the menuitems - set the transfer id in the database.
                    PostTotals.UpdateCheckHeaderTransferFlag(new AppOfflineInfo(this.OP), this.OP.TransactionState, newCheckSummary.Guid, newTransferCheck.NewEmployeeId);

                    //// After DB modification, also update the current TransferToEmployeeId in the memory.
                    newCheckSummary.TransferToEmployeeId = newTransferCheck.NewEmployeeId;
                }
            }

            //// Update Check Info in the Local machine, this make the transfered check (for self) disappear on local machine
            this.OP.UpdateP2PCheckInfo();
                        
            //// After the transfer, the TransferCheckList should no longer include the checks, so move them to the TransferRequestChecksList list to update the UI
            foreach (TransferCheck newTransferCheck in this.TransferCheckList)
            {
                // Only checks owned by the employee in the pending pane are shown there; the
                // others leave the view once the staged list is cleared.
                if (newTransferCheck.CheckSummary.EmployeeId == this.EmployeeIdForPendingTransfers)
                {
                    newTransferCheck.IsSelected = false;
                    this.TransferRequestChecksList.Add(newTransferCheck);
                }
            }
            // Staging is emptied, which also removes the close-page confirmation prompt.
            this.TransferCheckList.Clear();
        
            //// Raise the events for the transfer complete.
            eventArgsPreview.SetEvent();
            this.OpsProcessor.RaiseEvents(eventArgsPreview);

            this.NotifyListsChanged();

            return CommandResult.Success;
        }

        /// <summary>
        /// Cancels each selected pending request and returns the check to the active list;
        /// unselected requests are kept.
        /// </summary>
        private CommandResult DeleteTransferTableRequest()
        {
            // The kept requests are gathered into a new collection, because the list being
            // enumerated cannot be changed inside the loop.
            ObservableCollection<TransferCheck> newList = new ObservableCollection<TransferCheck>();
            foreach (TransferCheck newTransferCheck in this.TransferRequestChecksList)
            {
                CheckSummaryData newCheckSummary = newTransferCheck.CheckSummary;
                if (newTransferCheck.IsSelected == true)
                {
                    //// Cancel the transfer on the menuitems - clear the transfer id in the database.
                    PostTotals.UpdateCheckHeaderTransferFlag(new AppOfflineInfo(this.OP), this.OP.TransactionState, newCheckSummary.Guid, 0);
                    newCheckSummary.TransferToEmployeeId = 0;

                    // The check is added back as active without checking whether its owner matches
                    // the employee shown in the active pane.
                    ActiveCheck newActiveCheck = new ActiveCheck(this.OP);
                    newActiveCheck.IsSelected = false;
                    newActiveCheck.CheckSummary = newCheckSummary;
                    newActiveCheck.InRvc = true;
                    if (newActiveCheck.CheckSummary.RevCtrId != this.OP.OpsContext.RvcID)
                    {
                        newActiveCheck.InRvc = false;
                    }
                    this.ActiveCheckList.Add(newActiveCheck);
                }
                else
                {
                    newList.Add(newTransferCheck);
                }
            }

            //// Update Check Info in the Local machine, this make the transfer cancelled check (for self) appear on local machine
            this.OP.UpdateP2PCheckInfo();

            //// Reset the transfer request list
            this.TransferRequestChecksList.Clear();

            foreach (TransferCheck newItem in newList)
            {
                // Selection is reset so no kept request stays marked after a delete.
                newItem.IsSelected = false;
                this.TransferRequestChecksList.Add(newItem);
            }

            // Refresh the active and pending lists in the view.
            this.NotifyListsChanged();

            return CommandResult.Success;
        }

        
        /// <summary>
        /// Preview the selected checks.
        /// </summary>
        public CommandResult PreviewChecksForTransfer()
        {
            // Collects the summaries of selected active checks in list order and passes them to
            // the shared preview command.
            CheckSummaryList checkList = new CheckSummaryList();
            foreach (ActiveCheck newCheckSummary in this.ActiveCheckList)
            {
                if (newCheckSummary.IsSelected == true)
                {
                    checkList.Add(newCheckSummary.CheckSummary);
                }
            }

            return Common.PreviewChecksCommand(checkList);
        }

        /// <summary>
        /// Preview the selected checks.
        /// </summary>
        public CommandResult PreviewChecksForDelete()
        {
            // Same as the active preview, but it draws from selected pending requests so the user
            // can inspect them before cancelling.
            CheckSummaryList checkList = new CheckSummaryList();
            foreach (TransferCheck newTransferCheck in this.TransferRequestChecksList)
            {
                if (newTransferCheck.IsSelected == true)
                {
                    checkList.Add(newTransferCheck.CheckSummary);
                }
            }

            return Common.PreviewChecksCommand(checkList);
        }

        #endregion END COMMANDS ////        
    }
}
