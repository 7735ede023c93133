using System.Collections.Generic;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Transaction;

namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// Builds the receptacle session requests sent to the cash management service and filters its answers
    /// against the receptacles configured for this workstation.
    /// </summary>
    internal static class CashManagementHelper
    {
        /// <summary>
        /// A request for the sessions of one receptacle type in the workstation's property and revenue center,
        /// limited to a state, an employee, a workstation and a receptacle where those are given (0/null = any).
        /// </summary>
        internal static CGwICMGetReceptacleDetailReq GetReceptacleSessionRequest(DataStoreClient dataStore, TransactionState transactionState,
            CMReceptacleType receptacleType, CMReceptacleState receptacleState, EmployeeSession emplSession, bool getCashBalance,
            long workstationId, long receptacleId, bool returnOpeningEmployee = false, bool useAssignedOrHeldTills = false)
        {
            CGwICMGetReceptacleDetailReq req = new CGwICMGetReceptacleDetailReq();
            req.mReceptacleType = (byte)receptacleType;
            req.mReceptacleState = (byte)receptacleState;
            req.mOpenReceptacles = receptacleState == CMReceptacleState.Open;
            req.mPropHierStrucId = transactionState.UwsDef.HierStrucID;
            req.mRvcHierStrucId = transactionState.RvcParm.HierStrucID;
            req.mEmployeeID = emplSession == null ? 0 : emplSession.EmployeeId;
            req.mAssignedWorkstationId = workstationId;
            req.mReceptacleID = receptacleId;
            req.mReturnOpeningEmployee = returnOpeningEmployee;
            // Tills assigned to a workstation are known by it, so the answer must say which one.
            req.mReturnAssignedWorkstation = useAssignedOrHeldTills;
            if (getCashBalance)
            {
                req.mCmItemId = Elmetor.PosCore.Common.CashManagementHelper.GetCashCmClassId(dataStore, transactionState);
                req.mReturnBalance = true;
            }
            return req;
        }

        /// <summary>
        /// The receptacles of the answer that are configured (and not deactivated) in the revenue center; a session
        /// that names no configured receptacle (a server bank, opened for an employee from a template) is kept.
        /// </summary>
        internal static IList<CGwReceptacleDetail> FilterListByKnownReceptacles(DataStoreClient dataStore, RevCtrID rvcId, CGwICMReceptacleDetailListResp resp)
        {
            List<CGwReceptacleDetail> list = new List<CGwReceptacleDetail>();
            if (resp == null || resp.mReceptacleList == null)
            {
                return list;
            }
            foreach (CGwReceptacleDetail detail in resp.mReceptacleList)
            {
                if (detail == null)
                {
                    continue;
                }
                if (detail.mReceptacleID == 0)
                {
                    list.Add(detail);
                    continue;
                }
                DbCmReceptacle receptacle = dataStore.ReadCmReceptacleByID(rvcId, detail.mReceptacleID);
                if (receptacle != null && !receptacle.Deactivated)
                {
                    list.Add(detail);
                }
            }
            return list;
        }
    }
}
