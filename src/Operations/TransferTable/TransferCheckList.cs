/*
 * Drives the screen where an employee accepts or rejects checks that are marked for transfer to
 * them. TransferTablePull loads every employee into a picker and selects the current employee. It
 * then fills TransferChecksList with each check summary whose pending target matches the picked
 * id, and changing the picked index reloads that list. Accepting rewrites a check's owner, clears
 * its transfer flag, posts a transfer message and journals it, while rejecting only clears the
 * flag. TransferRequestCheck rows carry the selection state for the UI, and TransferTableUtil
 * formats a check's display text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Resources;
using Elmetor.Ops;
using Elmetor.PosCore.Text;
using Elmetor.EGatewayHandlerCommon;



namespace Elmetor.Ops.Operations.TransferTable
{
    /// <summary>
    /// Row for a check awaiting acceptance, holding its selection state, its summary and the name
    /// of the employee who owns it; every setter raises PropertyChanged.
    /// </summary>
    class TransferRequestCheck : INotifyPropertyChanged
    {
        Boolean? m_IsSelected;
        CheckSummaryData m_CheckSummary;
        String m_FromEmployeeName;
        OpsProcessor m_op;

        public TransferRequestCheck(OpsProcessor op)
        {
            m_op = op;
        }

        public Boolean? IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public override string ToString()
        {
            return TransferTableUtil.CheckToString(m_CheckSummary, m_op);
        }
        public CheckSummaryData CheckSummary
        {
            get { return m_CheckSummary; }
            set { m_CheckSummary = value; OnPropertyChanged("CheckSummary"); }
        }
        public String FromEmployeeName
        {
            get { return m_FromEmployeeName; }
            set { m_FromEmployeeName = value; OnPropertyChanged("FromEmployeeName"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

    }

    class TransferTablePull : BaseOperations
    {
        /// <summary>
        /// Index into ClockedInEmployeesList of the employee whose incoming checks are listed; the
        /// TransferToEmployee setter keeps it in step with _TransferToemployeeId.
        /// </summary>
        int _SelectedToEmployeeIndex;
        long _TransferToemployeeId;
        ObservableCollection<TransferRequestCheck> _TransferChecks = new ObservableCollection<TransferRequestCheck>();
        ObservableCollection<Employee> ClockedInEmployees = new ObservableCollection<Employee>();
       
        public TransferTablePull(OpsProcessor OP)
        {
            OpsProcessor = OP;
            // Points the shared Common helpers at this processor before any of them runs, because
            // IsEmployeeInTraining and GetAllCheckSummary below read through it.
            Common.m_OpsProcessor = OpsProcessor;

            canTransferChecksForOtherEmployees = false;
            // Transferring for others needs the same-revenue-center transfer privilege and a
            // current employee who is not in training; an employee id with no record counts as in
            // training.
            if (OP.CheckSession.EmplSession.RolePrivileges.XferChkSameRvc && !Common.IsEmployeeInTraining(OP.OpsContext.TransEmployeeID))
            {
                canTransferChecksForOtherEmployees = true;
            }

            canPickUpOtherEmployeeCheck = OP.CheckSession.EmplSession.RolePrivileges.PkupOtherEmplChk;

            // Adds one row per employee record in the data store; InTraining is not set here, so
            // it stays false.
            foreach (var emp in OP.OpsContext.DataStore.ReadAllEmployees())
            {
                Employee empee = new Employee();
                empee.EmployeeId = emp.EmployeeID.Value;
                empee.EmployeeName = emp.FirstNamePlusLastName;
                ClockedInEmployeesList.Add(empee);

            }
            // Setting the index also sets the target employee id, and that setter already reloads
            // the check list; the call below loads it once more.
            TransferToEmployee = Common.GetIndexInList(ClockedInEmployees, OP.OpsContext.TransEmployeeID);

            LoadCheckSummaryLists();
        }


        /// <summary>
        /// Reads as "*" when any row is selected and "" otherwise. Writing takes comma-separated
        /// row indexes, clears every selection, then selects each index that is in range: "0,2" on
        /// a three-row list selects rows 0 and 2, while empty pieces and out-of-range indexes are
        /// ignored. A piece that is not an integer makes Int32.Parse throw.
        /// </summary>
        public string SelectedTransferChecks
        {
            get
            {
                Boolean HasSelected = false;
                foreach (TransferRequestCheck check in TransferChecksList)
                {
                    if (check.IsSelected == true)
                    {
                        HasSelected = true;
                        break;
                    }
                }
                return HasSelected ? "*" : "";
            }
            set
            {
                foreach (TransferRequestCheck check in TransferChecksList)
                {
                    check.IsSelected = false;
                }
                string[] toDelArray = value.Split(new Char[] { ',' });
                foreach (string number in toDelArray)
                {
                    if (number.Length > 0)
                    {
                        int index = Int32.Parse(number);
                        if (index >= 0 && index < TransferChecksList.Count)
                            TransferChecksList[index].IsSelected = true;
                    }
                }
            }

        }

        void LoadCheckSummaryLists()
        {
            List<CheckSummaryData> checkSummaries = new List<CheckSummaryData>();
            // When the read fails, the processor's cached summary list is used instead.
            if (!Common.GetAllCheckSummary(out checkSummaries).IsSuccess)
            {
                checkSummaries = OP.OpsContext.CheckSummaryDataList;
            }
            //Filter the Transfer Check list for this new employee
            TransferChecksList.Clear();

            // Common is pointed at this processor here as well, because csd_RequestSortedDetail,
            // attached below, reads through Common.m_OpsProcessor when the detail is requested
            // later.
            Common.m_OpsProcessor = this.OpsProcessor;

            foreach (CheckSummaryData check in checkSummaries)
            {
                // Only checks whose pending transfer target equals the picked employee are listed.
                if (check.TransferToEmployeeId == TransferToemployeeId)
                {
                    TransferRequestCheck newCheck = new TransferRequestCheck(OP);
                    newCheck.IsSelected = false;
                    newCheck.CheckSummary = check;
                    newCheck.CheckSummary.RequestSortedDetail += Common.csd_RequestSortedDetail;
                    // Shows the owner's name, which is null when the owner id has no employee
                    // record.
                    newCheck.FromEmployeeName = Common.GetEmployeeName(check.EmployeeId);
                    TransferChecksList.Add(newCheck);
                }
            }

            NotifyListsChanged();
        }


        /// <summary>
        /// Swaps in an empty collection and raises the change, then restores the real one and
        /// raises again, so bindings see two different references and rebuild their views; a
        /// binding given the same reference may keep its old view. SelectedTransferChecks is raised
        /// last so its "*" marker matches the reloaded rows.
        /// </summary>
        public void NotifyListsChanged()
        {
            //We expect the lists to change. So notify UI
            ObservableCollection<TransferRequestCheck> temp = _TransferChecks;
            _TransferChecks = new ObservableCollection<TransferRequestCheck>();
            OnPropertyChanged("TransferChecksList");
            _TransferChecks = temp;
            OnPropertyChanged("TransferChecksList");
            OnPropertyChanged("SelectedTransferChecks");
        }

        public ObservableCollection<TransferRequestCheck> TransferChecksList
        {
            get { return _TransferChecks; }
            set { _TransferChecks = value; }
        }

        public ObservableCollection<Employee> ClockedInEmployeesList
        {
            get { return ClockedInEmployees; }
            set { ClockedInEmployees = value; }
        }
        public Boolean canTransferChecksForOtherEmployees
        {
            get;
            set;
        }

        public Boolean canPickUpOtherEmployeeCheck
        {
            get;
            set;
        }

        /// <summary>
        /// Setting the index looks up that employee's id and assigns it to TransferToemployeeId,
        /// whose setter reloads the list; the index must lie inside ClockedInEmployeesList or
        /// ElementAt throws.
        /// </summary>
        public int TransferToEmployee
        {
            get { return _SelectedToEmployeeIndex; }
            set { _SelectedToEmployeeIndex = value; TransferToemployeeId = (ClockedInEmployeesList.ElementAt(TransferToEmployee)).EmployeeId; }
        }

        public long TransferToemployeeId
        {
            get { return _TransferToemployeeId; }
            // Every assignment reloads the check list, even when the id is unchanged.
            set { _TransferToemployeeId = value; LoadCheckSummaryLists(); }
        }

        public override String SystemTemplate
        {
            get { return "Operations.TableTransferPull"; }
        }

        public override String Title
        {
            get { return OP.GetOpsText(OpsText.ETransferTableIds.PullText); }
        }


        /// <summary>
        /// Accept and Reject return Success here regardless of their own result, which is
        /// discarded; their errors reach the user through ShowError inside them. Unknown commands
        /// show an error and return Cancelled.
        /// </summary>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.AcceptTransferTableRequest:
                    AcceptTransferTableRequest();
                    return CommandResult.Success;
                case OpsCommandType.RejectTransferTableRequest:
                    RejectTransferTableRequest();
                    return CommandResult.Success;
                case OpsCommandType.Close:
                    ClosePage();
                    return CommandResult.Success;
                case OpsCommandType.LocalActivity:
                    return CommandResult.Success;
                default:
                    OP.ShowError(String.Format(OP.GetOpsText(OpsText.ECommandErrorsIds.UnhandledCommand),
                        command.Command.ToString()));
                    return CommandResult.Cancelled;
            }
        }
        /// <summary>
        /// Accepts every selected row. Unselected rows are gathered and put back afterwards, so the
        /// list ends up holding only the unselected rows, all deselected. A selected row leaves the
        /// list even when TransferCheckAccept stops early on the training rule.
        /// </summary>
        CommandResult AcceptTransferTableRequest()
        {
            if (TransferChecksList.Count == 0)
            {
                OP.ShowError(OpsText.EErrorIds.NoCheckToXfer);
                return CommandResult.Failure;
            }

            Boolean atLeastOneCheckIsChecked = false;
            List<TransferRequestCheck> removeCheckList = new List<TransferRequestCheck>();

            foreach (TransferRequestCheck myCheck in TransferChecksList)
            {
                if (myCheck.IsSelected != true)
                {
                    removeCheckList.Add(myCheck);
                    continue;
                }
                CheckSummaryData check = myCheck.CheckSummary;

                TransferCheckAccept(check);
                atLeastOneCheckIsChecked = true;
            }
            // When nothing is selected an error is shown, and the list and P2P info are left as
            // they were.
            if (atLeastOneCheckIsChecked == false)
            {
                OP.ShowError(OpsText.EErrorIds.NoCheckSelected);
                return CommandResult.Failure;
            }
            // P2P check info is refreshed once after all accepts and before the list is rebuilt.
            OP.UpdateP2PCheckInfo();

            TransferChecksList.Clear();
            foreach (TransferRequestCheck checkTransfer in removeCheckList)
            {
                TransferChecksList.Add(checkTransfer);
                checkTransfer.IsSelected = false;
            }

            NotifyListsChanged();
            return CommandResult.Success;
        }

        /// <summary>
        /// Accepts toward the check's recorded target, with the check's owner as the transferring
        /// employee.
        /// </summary>
        void TransferCheckAccept(CheckSummaryData src)
        {
            TransferCheckAccept(src, src.TransferToEmployeeId, src.EmployeeId);
        }

        void TransferCheckAccept(CheckSummaryData src, long transferToEmployeeId, long tranferByEmployeeId)
        {
            // A normal check cannot go to an employee in training, or to an id with no employee
            // record, since that counts as training; a training check may go to anyone.
            if (!src.IsTrainingCheck && Common.IsEmployeeInTraining(transferToEmployeeId))
            {
                var str = new TransTextString(OpsText.ETransferTableIds.TargetEmployeeInTrainingMode,
                    OP.Text);
                OP.ShowError(str.GetString(OP.CurrentLangId));
                return;
            }
            
            var offlineInfo = new Elmetor.Ops.Communications.AppOfflineInfo(this.OpsProcessor);
            // The owner is rewritten first, then the transfer flag is cleared to 0, then the
            // transfer message is posted and the journal entry written.
            Elmetor.PosCore.Posting.PostTotals.UpdateCheckHeaderOwnerEmployeeId(offlineInfo, OP.TransactionState, src.Guid, transferToEmployeeId);
            Elmetor.PosCore.Posting.PostTotals.UpdateCheckHeaderTransferFlag(offlineInfo, OP.TransactionState, src.Guid, 0);

            PostTransferCheckMethod(src, transferToEmployeeId, offlineInfo);

            // A check with no pending target, such as one picked in the dialog, gets the new owner
            // recorded so the journal entry names it.
            if (src.TransferToEmployeeId <= 0)
                src.TransferToEmployeeId = transferToEmployeeId;

            Common.PostTransferCheckJournalEntry(src, PosCoreText.ECheckStatesIds.Transferring);
        }

        void PostTransferCheckMethod(CheckSummaryData src, long transferToEmployeeId, Elmetor.Ops.Communications.AppOfflineInfo info)
        {
            // Both revenue-center ids are the check's own and mXferWithinRvc is true, so the
            // message describes a move between employees inside one revenue center.
            Elmetor.TotalsPosting.CGwXfer msgXfer = new Elmetor.TotalsPosting.CGwXfer();
            msgXfer.mAddFlag = true;
            msgXfer.mCheckDbId = src.CheckNumber;
            msgXfer.mFromEmployeeDbId = src.EmployeeId;
            msgXfer.mFromRvcDbId = src.RevCtrId;
            msgXfer.mGuid = src.Guid.StringToCGwDruid();
            msgXfer.mIsOffline = OP.OfflineState.IsOfflineState;
            msgXfer.mToEmployeeDbId = transferToEmployeeId;
            msgXfer.mToRvcDbId = src.RevCtrId;
            msgXfer.mTransTime = DateTime.Now;
            msgXfer.mUwsID = OP.OpsContext.WorkstationID;
            msgXfer.mXferCheckDbId = src.CheckNumber;
            msgXfer.mXferEmpDbId = transferToEmployeeId;
            msgXfer.mXferGuid = src.Guid.StringToCGwDruid();
            // CheckTotal is parsed with Decimal.Parse in the current culture; text that is not a
            // number throws.
            msgXfer.mXferTotal = Decimal.Parse(src.CheckTotal);
            msgXfer.mXferWithinRvc = true;

            bool sentOK;
            Elmetor.LES.EGateway.EMsgTypes eMsgTypes = Elmetor.LES.EGateway.EMsgTypes.ETMsgTransfer;
            Elmetor.TotalsPosting.CGwRsp msgResult = new Elmetor.TotalsPosting.CGwRsp();
            OP.PostingInterface.SendMessage(eMsgTypes, msgXfer, msgResult, info, out sentOK);
        }

        /// <summary>
        /// Rejecting only clears each selected check's transfer flag and leaves its owner
        /// unchanged; rows are rebuilt the same way as in AcceptTransferTableRequest.
        /// </summary>
        CommandResult RejectTransferTableRequest()
        {
            if (TransferChecksList.Count == 0)
            {
                OP.ShowError(OpsText.EErrorIds.NoCheckToXfer);
                return CommandResult.Failure;
            }
            Boolean atLeastOneCheckIsChecked = false;
            List<TransferRequestCheck> removeCheckList = new List<TransferRequestCheck>();
            foreach (TransferRequestCheck myCheck in TransferChecksList)
            {
                if (myCheck.IsSelected != true)
                {
                    removeCheckList.Add(myCheck);
                    continue;
                }
                CheckSummaryData check = myCheck.CheckSummary;
                var info = new Elmetor.Ops.Communications.AppOfflineInfo(this.OpsProcessor);
                Elmetor.PosCore.Posting.PostTotals.UpdateCheckHeaderTransferFlag(info, OP.TransactionState, check.Guid, 0);
                atLeastOneCheckIsChecked = true;
            }
            if (atLeastOneCheckIsChecked == false)
            {
                OP.ShowError(OpsText.EErrorIds.NoCheckSelectedToReject);
                return CommandResult.Failure;
            }
            OP.UpdateP2PCheckInfo();
            TransferChecksList.Clear();
            foreach (TransferRequestCheck checkTransfer in removeCheckList)
            {
                TransferChecksList.Add(checkTransfer);
                checkTransfer.IsSelected = false;
            }

            NotifyListsChanged();
            return CommandResult.Success;
        }

        /// <summary>
        /// Lets the current employee pick any check from the cached summary list and take it over,
        /// acting as both target and transferring employee. Cancelling the dialog or picking
        /// nothing returns Cancelled.
        /// </summary>
        public CommandResult ShowCheckDialogForTransfer()
        {
            OpsCheckRequest request = new OpsCheckRequest(OP.Text);
            request.CheckList = OP.OpsContext.CheckSummaryDataList;

            if (!OP.RunRequest(request))
                return CommandResult.Cancelled;
            if (request.SelectedCheck == null)
                return CommandResult.Cancelled;

            TransferCheckAccept(request.SelectedCheck, OP.OpsContext.TransEmployeeID, OP.OpsContext.TransEmployeeID);
            OP.UpdateP2PCheckInfo();
            LoadCheckSummaryLists();

            return CommandResult.Success;
        }

        /// <summary>
        /// Previews only the selected rows; with none selected, Common.PreviewChecksCommand shows a
        /// message and returns Cancelled.
        /// </summary>
        public CommandResult PreviewChecksForTransfer()
        {
            CheckSummaryList checkList = new CheckSummaryList();
            foreach (TransferRequestCheck myCheck in TransferChecksList)
            {
                if (myCheck.IsSelected == true)
                    checkList.Add(myCheck.CheckSummary);
            }
            return Common.PreviewChecksCommand(checkList);
        }
        /// <summary>
        /// parameters[0] names the list to act on; only "TransferChecksList" is multi-select here,
        /// and any other name shows an error.
        /// </summary>
        public void SelectAll(object[] parameters)
        {

            string checkListName = parameters[0].ToString();

            if (checkListName == "TransferChecksList")
            {
                foreach (TransferRequestCheck check in TransferChecksList)
                {
                    check.IsSelected = true;
                }
            }
            else
            {
                OP.ShowError(OpsText.EErrorIds.NotMultiSelect);
            }
        }
        /// <summary>
        /// Mirrors SelectAll but clears every row's selection.
        /// </summary>
        public void UnSelectAll(object[] parameters)
        {
            string checkListName = parameters[0].ToString();
            if (checkListName == "TransferChecksList")
            {
                foreach (TransferRequestCheck check in TransferChecksList)
                {
                    check.IsSelected = false;
                }
            }
            else
            {
                OP.ShowError(OpsText.EErrorIds.NotMultiUnselect);
            }
        }
    }



    static class TransferTableUtil
    {
        /// <summary>
        /// Joins the check name and the table name with a comma, falling back to the formatted
        /// table number when there is no table name, then appends the formatted check number with
        /// no separator. With CheckName "Smith", an empty TableName and TableNumber 12, the text is
        /// "Smith," then the table format of 12, then the check format of the number. CheckName and
        /// TableName must be non-null.
        /// </summary>
        public static string CheckToString(CheckSummaryData checkSummary, OpsProcessor op)
        {
            StringBuilder sb = new StringBuilder();
            if (checkSummary.CheckName.Length > 0)
            {
                sb.Append(checkSummary.CheckName);
            }
            if (checkSummary.TableName.Length > 0)
            {
                if (sb.Length > 0)
                    sb.Append(",");

                sb.Append(checkSummary.TableName);
            }
            else if (checkSummary.TableNumber != 0)
            {
                if (sb.Length > 0)
                    sb.Append(",");

                sb.Append(Elmetor.PosCore.Common.StringUtils.SafeStringFormat(op.Text.GetString(OpsText.ETitlesIds.TableFormat), new object[] { checkSummary.TableNumber }));
            }

            sb.Append(Elmetor.PosCore.Common.StringUtils.SafeStringFormat(op.Text.GetString(OpsText.ETitlesIds.CheckFormat), new object[] { checkSummary.CheckNumber }));
            return sb.ToString();

        }
        /// <summary>
        /// Adds a comma before every index except the first, so indexes 0 then 2 give "0,2", the
        /// same form the SelectedTransferChecks setter parses.
        /// </summary>
        public static void AppendToSb(StringBuilder sb, int index)
        {
            if (sb.Length > 0)
            {
                sb.Append(",");
            }
            sb.Append(index.ToString());

        }
    }



}
