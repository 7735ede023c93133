/*
 * Static helpers for the table-transfer screens that all work through one shared OpsProcessor held
 * in OP. A caller must assign it through m_OpsProcessor before using any other member. The helpers
 * read check summaries for the workstation's revenue center, fetch and sort a check's detail on
 * demand, look up employees by id, and open a read-only check preview. They also post a journal
 * entry after a transfer by loading the check into the processor's shared check session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Elmetor.Ops;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Checks;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.Operations.TransferTable
{
    class Common
    {

        /// <summary>
        /// Shared by every static member; within this code it is assigned only through the
        /// m_OpsProcessor setter.
        /// </summary>
        static private OpsProcessor OP;
        public static OpsProcessor m_OpsProcessor
        {
            get { return OP; }
            set { OP = value; }
        }

        public static CommandResult PreviewChecksCommand(CheckSummaryList checkList)
        {
            // A null or empty list shows a localized message and returns Cancelled without opening
            // the dialog.
            if (checkList == null || checkList.Count < 1)
            {
                TransTextString str = new TransTextString(OpsText.ECheckPreviewIds.CannotPreviewNoneSelected,
                    OP.Text);
                OP.ShowMessage(str.GetString(OP.CurrentLangId));
                return CommandResult.Cancelled;
            }

            // The preview is read-only: printing and voiding are turned off, and the dialog opens
            // on the first check.
            checkList.CanPrint = false;
            checkList.CanVoid = false;
            checkList.CurrentIndex = 0;
            OpsCheckPreviewDialogRequest request = new OpsCheckPreviewDialogRequest(checkList);

            if (OP.RunRequest(request))
                return CommandResult.Success;

           return CommandResult.Cancelled;
        }

        /// <summary>
        /// Has the shape of a RequestSortedDetail handler. It builds a fresh CheckSession on each
        /// call, so nothing is kept between checks, and it reads through an offline-aware manager
        /// built from the processor's offline state.
        /// </summary>
        public static SortedCheckDetail csd_RequestSortedDetail(Elmetor.LES.EGateway.CGwDruid checkGuid
                            , long ownerWsID
                            , bool isOpenCheck)
       {
            var offlineInfo= new Elmetor.Ops.Communications.ChkReadOfflineMgr(new Elmetor.Ops.Communications.AppOfflineInfo2(m_OpsProcessor.OfflineState), m_OpsProcessor);

            Elmetor.Ops.State.CheckSession ChkSession = new Elmetor.Ops.State.CheckSession(m_OpsProcessor);

            var result = ChkSession.GuestCheck.GetCheckDetail(offlineInfo
                            , checkGuid
                            , ChkSession.UwsDef.WorkstationID
                            , m_OpsProcessor.CurrentWsRvcId
                            , isOpenCheck
                            , m_OpsProcessor.DataStore
                            , ChkSession.BaseCurrencyDp
                            , ChkSession.RvcParm
                            , ChkSession.CurrencyParm
                            , ChkSession.TaxParm
                            , ChkSession.CurrentServingPeriod.Def
                            , ChkSession.CurrentLangId);

            // Sorting happens only when the read succeeded; on failure the session's SortedDetail
            // is returned as it stands, without sorting.
            if (result.IsSuccess==true)
            {
                ChkSession.SortCheckDetail();
            }

            return ChkSession.SortedDetail;
       }

        public static string GetEmployeeName(long employeeId)
        {
            // Scans every employee record on each call and returns null when no record has the id.
            foreach (DbEmployee emp in OP.OpsContext.DataStore.ReadAllEmployees())
            {
                if (emp.EmployeeID.Value == employeeId)
                    return emp.FirstNamePlusLastName;
            }
            return null;
        }

        /// <summary>
        /// Returns the position of the first employee with the id, or -1 when none matches; with
        /// ids 5, 9 and 12 and empId 9 the result is 1.
        /// </summary>
        public static int GetIndexInList(ObservableCollection<Employee> empList, long empId)
        {
            foreach (Employee empee in empList)
            {
                if (empee.EmployeeId == empId)
                {
                    return empList.IndexOf(empee);
                }
            }
            return -1;
        }

        public static bool IsEmployeeInTraining(long employeeId)
        {
            foreach (DbEmployee emp in OP.OpsContext.DataStore.ReadAllEmployees())
            {
                if (emp.EmployeeID.Value == employeeId)
                    return emp.Training;
            }
            // An id with no employee record counts as in training, so callers treat unknown
            // employees like trainees.
            return true;
        }


        /// <summary>
        /// Loads the check into OP.CheckSession, replacing the GuestCheck held there, and writes
        /// the transfer journal entry. It logs and returns false when the check cannot be read or
        /// the target employee does not exist; otherwise it returns true.
        /// </summary>
        public static bool PostTransferCheckJournalEntry(CheckSummaryData check, Elmetor.Ops.PosCoreText.ECheckStatesIds state)
        {
            Elmetor.TotalsPosting.CGwCheck cgwCheck = null;

            Elmetor.Ops.State.CheckSession ChkSession = OP.CheckSession;

            var offlineInfo = new Elmetor.Ops.Communications.ChkReadOfflineMgr(new Elmetor.Ops.Communications.AppOfflineInfo2(m_OpsProcessor.OfflineState), OP);

            var phelper = Elmetor.PosCore.CheckSharing.P2PCheckInfoRepository.Instance;

            var result = phelper.ReadCheckOnly(offlineInfo, check.Guid.StringToCGwDruid()
                            , OP.UwsDef.WorkstationID
                            , OP.CurrentWsRvcId, true, out cgwCheck);

            if (result.IsFailed)
            {
                Elmetor.PosCore.Common.CoreLogging.LogAlways("PostTransferCheckJournalEntry: Error " + result.ToString() + " reading check " + check.Guid);
                return false;
            }

            // The order type, transfer target and check employee are all set on the converted
            // check before journaling; the same GuestCheck object is passed as both check
            // arguments of the log call.
            ChkSession.GuestCheck = GuestCheck.ConvertCGwCheckToGuestCheck(cgwCheck, ChkSession.TransState);
            ChkSession.LoadEventsData();
            ChkSession.GuestCheck.ChangeOrderType(ChkSession.RvcParm.OrderTypes.GetById(OP.DataStore, ChkSession.GuestCheck.OrderTypeID));
            ChkSession.GuestCheck.TransferToEmployeeId = check.TransferToEmployeeId;
         
            DbEmployee TransferToEmployee = OP.DataStore.ReadEmployeeByID(new DbKey.EmployeeID(check.TransferToEmployeeId));
            if (TransferToEmployee == null)
            {
                Elmetor.PosCore.Common.CoreLogging.LogAlways(string.Format("PostTransferCheckJournalEntry Error: could not find transfer employee for id {0}", check.TransferToEmployeeId));
                return false;
            }
           
            ChkSession.GuestCheck.SetCheckEmployee(TransferToEmployee);
            
            DbEmployee CheckUserEmployee = OP.DataStore.ReadEmployeeByID(new DbKey.EmployeeID(check.EmployeeId));

            // Logs the check owner from the summary and the employee of the current session
            // alongside the given state.
            OP.Journal.LogCheckAddTransferJournal(ChkSession.GuestCheck, ChkSession.GuestCheck, CheckUserEmployee, ChkSession.EmplSession.Employee, state);
            return true;
        }


        /// <summary>
        /// Fills checkSummaries from the local posting store and returns the read result; on a
        /// failed read or a null response the list stays empty but is never null.
        /// </summary>
        public static Elmetor.PosCore.Common.PosCoreResult GetAllCheckSummary(out List<CheckSummaryData> checkSummaries)
        {
            checkSummaries = new List<CheckSummaryData>();
            
            Elmetor.TotalsPosting.CGwGetCheckSummaryReq ReqCheckSummary = new Elmetor.TotalsPosting.CGwGetCheckSummaryReq();
            // The request is scoped to the current revenue center and the requesting workstation,
            // with both the current and not-current employee flags set.
            ReqCheckSummary.mRevCtrDbId = (int)OP.CurrentWsRvcId;
            ReqCheckSummary.mEmployeeDbId = 0;
            ReqCheckSummary.mUnassignedChecksAllowed = false;
            ReqCheckSummary.mTmsEmployeeDbId = 0;
            ReqCheckSummary.mUsingTeamService = false;
            ReqCheckSummary.mCurrentEmployee = true;
            ReqCheckSummary.mNotCurrentEmployee = true;
            ReqCheckSummary.mCheckNumber = 0;
            ReqCheckSummary.mRequestingWsDbId = (int)OP.CheckSession.UwsDef.WorkstationID;
            Elmetor.TotalsPosting.CGwGetCheckSummaryRsp RspCheckSummary = null;
            Elmetor.PosCore.Common.PosCoreResult result = Elmetor.PosCore.Posting.PostTotals.ReadLocalCheckSummaries(OP.CheckSession.TransState.PostingInterface, ReqCheckSummary, out RspCheckSummary);

            if (result.IsSuccess
                && RspCheckSummary != null
                && RspCheckSummary.mSummaries != null)
            {
                // Each raw summary is converted with this workstation's id before it is added.
                for (int i = 0; i < RspCheckSummary.mSummaries.Length; i++)
                {
                    CheckSummaryData check = OP.GetCheckSummaryData(OP.CheckSession.UwsDef.WorkstationID.Value, RspCheckSummary.mSummaries[i]);
                    checkSummaries.Add(check);
                }
            }
            return result;
        }
    }
}
