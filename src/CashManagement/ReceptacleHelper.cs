/*
 * Reads cash-management receptacle records (the W, T and TO types) and employee till assignments.
 * Each reader builds a gateway request, sends it through the local, CM Service or combined read
 * helpers, and then checks the response count or filters the list it gets back. When online and
 * reading W, T, or TO with server banks allowed offline, it reads the local database first and
 * copies the local guids into the request. It then queries the CM Service and closes local
 * sessions the service reports as closed, or as unknown for more than five minutes, also clearing
 * their cash drawer assignments. Employee lookups turn the ids in an assignment response into
 * data-store employee records, optionally keeping only those whose revenue centers include a given
 * one. The Remove helpers filter caller-owned lists in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Elmetor.CashManagement;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Transaction;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.LES.EGateway;
using System.Windows.Forms.VisualStyles;
using Ionic.Zip;
using Elmetor.TotalsPosting;
using Elmetor.Ops;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CashManagement
{
    internal static partial class ReceptacleHelper
    {
        /// <summary>
        /// Fetches one receptacle by guid and CM item id. On success the out parameter holds the
        /// first entry of the response list. On any failure it stays null and the returned result
        /// explains why.
        /// </summary>
        internal static CommandResult ReadReceptacleDetailFromDatabase(CMReceptacleType receptacleType, bool serverBankAllowedOffline, string receptacleGuid, 
            Int64 cmItemId, OpsProcessor OP, bool forceLocalRead, out CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.ReadReceptacleDetailFromDatabase()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - receptacleType: {0}; serverBankAllowedOffline: {1}; receptacleGuid: {2}; cmItemID: {3}; OP; forceLocalRead: {4}",
                    receptacleType, serverBankAllowedOffline, receptacleGuid, cmItemId, forceLocalRead);
            });

            // Set before any read so that every early return leaves the out parameter defined and
            // null.
            receptacleDetail = null;
            CommandResult result = CommandResult.Success;
            CGwICMGetReceptacleDetailReq req = new CGwICMGetReceptacleDetailReq();
            req.mGuid = receptacleGuid;
            req.mCmItemId = cmItemId;

            CMLogger.DetailLog(() => String.Format("GetReceptacleDetail - sending request to get the unique receptacle with the Guid: {0}", receptacleGuid));
            CGwICMReceptacleDetailListResp resp = new CGwICMReceptacleDetailListResp();

            // forceLocalRead is honoured only for the TO and W types. For example, a T request
            // with forceLocalRead true still takes the else branch and goes through the combined
            // local/CM Service helper.
            if ((receptacleType == CMReceptacleType.TO || receptacleType == CMReceptacleType.W) && forceLocalRead)
            {
                // Force local database read for till banks/till items, for locking purposes
                result = ReadFromLocalDatabase(OP, EMsgTypes.M_CGW_ICM_GET_RECEPTACLE_DETAIL_REQ, req, resp, ref resp.mReturnCode);
            }
            else
            {
                result = ReadFromLocalOrCmServiceDatabase(OP, receptacleType, serverBankAllowedOffline,
                EMsgTypes.M_CGW_ICM_GET_RECEPTACLE_DETAIL_REQ, req, resp, ref resp.mReturnCode);
            }

            // The read helper's failure result is returned unchanged, so callers see the helper's
            // own error rather than a not-found error.
            if (result.IsFailed)
            {
                CMLogger.LogAlwaysError(String.Format("GetReceptacleDetail - ReceptacleDetails not found for the Guid: {0}", receptacleGuid));
                return result;
            }

            // A successful read that matched nothing becomes CM_RECEPTACLE_NOT_FOUND, so a Success
            // result always comes with a non-null receptacleDetail.
            if (resp.mReceptacleCount == 0)
            {
                return new CommandResult(OpsText.EErrorIds.CM_RECEPTACLE_NOT_FOUND);
            }

            // If several receptacles match, only the first one in the response order is used.
            receptacleDetail = resp.mReceptacleList[0];

            return CommandResult.Success;
        }

        /// <summary>
        /// Lists receptacles of the given type for the current property and revenue center.
        /// serverBankAllowedOffline is always passed as false here.
        /// </summary>
        internal static CommandResult GetAssignedTills(OpsProcessor OP, CMReceptacleType receptacleType, out IList<CGwReceptacleDetail> receptacles)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetAssignedTills()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; receptacleType: {0}",
                   receptacleType);
            });

            receptacles = null;

            CGwCMGetReceptacleReq req = new CGwCMGetReceptacleReq();
            // Reads the hierarchy id from OP.CheckSession.RvcParm, so a check session with
            // revenue-center parameters must exist before this call.
            req.mPropHierStrucID = OP.UwsDef.HierStrucID;
            req.mRvcHierStrucID = OP.CheckSession.RvcParm.HierStrucID;
            req.mReceptacleType = (Byte)receptacleType;

            CGwCMGetReceptacleListResp response = new CGwCMGetReceptacleListResp();

            CommandResult result = ReadFromLocalOrCmServiceDatabase(
                OP, receptacleType, false, EMsgTypes.M_CGW_CM_GET_RECEPTACLE_REQ, req, response, ref response.mReturnCode);
            if (result.IsFailed)
            {
                return result;
            }
            CMLogger.DetailLog(() => String.Format("ReceptacleList received.  Count: {1}",
                receptacleType.ToString(),
                response.mReceptacleDetailList != null ? response.mCount : 0));
            // On success the out parameter is the response's own list, which may be null when the
            // service returned none. Callers must allow for that.
            receptacles = response.mReceptacleDetailList;
            return CommandResult.Success;
        }       

        /// <summary>
        /// Resolves the ids assigned to the till into EmployeeInfo objects and keeps only employees
        /// whose workstation revenue centers include revCtrID. Ids with no employee record are
        /// skipped. An empty result is still Success.
        /// </summary>
        internal static CommandResult GetEmployeesAssignedToTill(OpsProcessor OP, CGwReceptacleDetail dtl, DbKey.RevCtrID revCtrID, out List<EmployeeInfo> assignedEmployees)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetEmployeesAssignedToTill(OpsProcessor OP, CGwReceptacleDetail dtl, DbKey.RevCtrID revCtrID, out List<EmployeeInfo> assignedEmployees)"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP: {0}; dtl: {1}; revCtrId: {2}",
                    OP, dtl, revCtrID);
            });
            // Created before the read, so even a failed lookup hands back an empty, non-null list.
            assignedEmployees = new List<EmployeeInfo>();

            CGwICMGetAssignedEmployeesResp resp;
            // A null employee filter asks for every employee assigned to the receptacle, not one
            // specific employee.
            CommandResult result = GetEmployeeTillAssignments(OP, dtl, null, out resp);
            if (result.IsFailed)
            {
                return result;
            }

            // Both a positive count and a non-null id list are required. A zero count means no
            // employees, even if a list object is present.
            if (resp.mCount > 0 && resp.mEmployeeIdList != null)
            {
                foreach (Int64 employeeId in resp.mEmployeeIdList)
                {
                    DbEmployee employee = OP.DataStore.ReadEmployeeByID(new DbKey.EmployeeID(employeeId));
                    if (employee != null)
                    {
                        EmployeeInfo empInfo = new EmployeeInfo(employee.EmployeeID, employee.ObjectNumber, OP.DataStore, employee.LangID);
                        // Revenue centers must be set from the workstation definition before the
                        // Contains check below, otherwise the filter has nothing to test against.
                        empInfo.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);

                        if (empInfo.RevenueCenters.Contains(revCtrID))
                        {
                            assignedEmployees.Add(empInfo);
                        }
                    }
                }
            }

            return CommandResult.Success;
        }


        /// <summary>
        /// Same assignment lookup as the overload above, but without the revenue-center filter.
        /// Each employee record that can be read is copied into a response object carrying id,
        /// names, object number, language and hierarchy id.
        /// </summary>
        internal static CommandResult GetEmployeesAssignedToTill(OpsProcessor OP, CGwReceptacleDetail dtl, out List<CGwEmployeeInformationRsp> employees)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetEmployeesAssignedToTill(OpsProcessor OP, CGwReceptacleDetail dtl, out List<CGwEmployeeInformationRsp> employees)"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; dtl: {0}",
                   dtl);
            });
            employees = new List<CGwEmployeeInformationRsp>();

            CGwICMGetAssignedEmployeesResp resp;
            CommandResult result = GetEmployeeTillAssignments(OP, dtl, null, out resp);
            if (result.IsFailed)
            {
                return result;
            }
            
            if (resp.mCount > 0 && resp.mEmployeeIdList != null)
            {
                foreach (Int64 employeeId in resp.mEmployeeIdList)
                {
                    DbEmployee employee = OP.DataStore.ReadEmployeeByID(new DbKey.EmployeeID(employeeId));
                    // Ids whose employee record cannot be read are dropped silently, so the
                    // returned count can be lower than resp.mCount.
                    if (employee != null)
                    {
                        CGwEmployeeInformationRsp tmp = new CGwEmployeeInformationRsp();
                        tmp.mEmployeeID = employee.EmployeeID;
                        tmp.mFirstName = employee.FirstName;
                        tmp.mLastName = employee.LastName;
                        tmp.mEmployeeObjectNumber = employee.ObjectNumber;
                        tmp.mLangID = employee.LangID;
                        tmp.mHierStrucID = employee.HierStrucID;

                        employees.Add(tmp);
                    }
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Sends the assigned-employees request keyed by the receptacle guid. The read always uses
        /// the W type and no offline server-bank allowance, whatever kind of receptacle dtl is.
        /// </summary>
        private static CommandResult GetEmployeeTillAssignments(OpsProcessor OP, CGwReceptacleDetail dtl, DbEmployee employee, out CGwICMGetAssignedEmployeesResp resp)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetEmployeeTillAssignments()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; dtl: {0}; employee: {1}",
                   dtl, employee);
            });

            CGwICMGetAssignedEmployeesReq req = new CGwICMGetAssignedEmployeesReq();

            req.mReceptacleGuid = dtl.mGuid;

            // When no employee is given, mEmployeeId keeps the request's default value and the
            // request is not narrowed to one employee.
            if (employee != null)
            {
                req.mEmployeeId = employee.EmployeeID;
            }

            CMLogger.GeneralLog(() => { return String.Format("Sending CGwICMGetAssignedEmployeesReq to Cash Management. ReceptacleGuid:{0}", req.mReceptacleGuid); });

            // resp is assigned before the read, so the out parameter exists even when the read
            // fails. Its content is then whatever the helper left in it.
            resp = new CGwICMGetAssignedEmployeesResp();

            CommandResult result = ReadFromLocalOrCmServiceDatabase(OP, CMReceptacleType.W, false, EMsgTypes.M_CGW_ICM_GET_ASSIGNED_EMPLOYEES_REQ, req, resp, ref resp.mReturnCode);

            if (result.IsFailed)
            {
                CMLogger.LogAlwaysError(String.Format("Sending CGwICMGetAssignedEmployeesReq failed. ReceptacleGuid:{0}", req.mReceptacleGuid));
                return result;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Builds the list of employees not yet on this till. It takes every employee whose id is
        /// absent from assignedEmployeeList, then keeps those whose revenue centers include
        /// revCtrID.
        /// </summary>
        internal static CommandResult GetEmployeesNotAssignedToTill(OpsProcessor OP, CGwReceptacleDetail dtl, DbKey.RevCtrID revCtrID, List<CGwEmployeeInformationRsp> assignedEmployeeList, out List<EmployeeInfo> unassignedEmployees)

        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetEmployeesNotAssignedToTill(OpsProcessor OP, CGwReceptacleDetail dtl, DbKey.RevCtrID revCtrID, List<CGwEmployeeInformationRsp> assignedEmployees, out List<EmployeeInfo> unassignedEmployees)"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; dtl: {0}; revCtrID: {1}; assignedEmployeeList: {2}",
                   dtl, revCtrID, assignedEmployeeList);
            });
            unassignedEmployees = new List<EmployeeInfo>(); 
             List<DbEmployee> employees = OP.DataStore.ReadAllEmployees();
            // With no employees in the data store, the result is Success with an empty list, not
            // the no-employees error returned further down.
            if(employees == null || employees.Any() == false)
            {
                return CommandResult.Success;
            }
            // assignedEmployeeList must be non-null. If it is empty, All is true for every
            // employee, so every employee is a candidate. Ids are compared after casting both
            // sides to int.
            foreach (var employee in employees.Where(e => assignedEmployeeList.All(u => (int) u.mEmployeeID != (int) e.EmployeeID)).ToList())
            {
                EmployeeInfo empInfo = new EmployeeInfo(employee.EmployeeID, employee.ObjectNumber, OP.DataStore, employee.LangID);
                empInfo.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);

                if (empInfo.RevenueCenters.Contains(revCtrID))
                {
                    unassignedEmployees.Add(empInfo);
                }
            }
            // Reached only when the data store had employees. If none survive the filters, the
            // CM_NO_EMPLOYEES_TO_ASSIGN_TILL error is returned. For example, three employees with
            // one assigned and the other two outside revCtrID gives this error.
            if(unassignedEmployees == null || unassignedEmployees.Any() == false)
            {
                return new CommandResult(OpsText.EErrorIds.CM_NO_EMPLOYEES_TO_ASSIGN_TILL);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Builds the session request through CashManagementHelper, passes it to
        /// AddAssignedTillReceptacleGuids, and reads it through GetActiveReceptacleList. When the
        /// list comes back empty, local till assignments may be cleared.
        /// </summary>
        internal static CommandResult GetReceptacleDetailsList(OpsProcessor OP,
            CMReceptacleType receptacleType, bool serverBankAllowedOffline, CMReceptacleState receptacleState, EmployeeSession emplSession,
            Int64 filteredWorkstationId, bool getCashBalance, Int64 receptacleId, out IList<CGwReceptacleDetail> list)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetReceptacleDetailList()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; receptacleType: {0}; serverBankAllowedOffline: {1}; receptacleState: {2}; emplSession: {3}; filteredWorkstationId: {4}; getCashBalance: {5}; receptacleId: {6}",
                    receptacleType, serverBankAllowedOffline, receptacleState, emplSession, filteredWorkstationId, getCashBalance, receptacleId);
            });
            CGwICMGetReceptacleDetailReq req = CashManagementHelper.GetReceptacleSessionRequest(
                OP.DataStore, OP.TransactionState, receptacleType, receptacleState, emplSession,
                getCashBalance, filteredWorkstationId, receptacleId);

            // Must run before the read, because the same req object is what
            // GetActiveReceptacleList sends.
            AddAssignedTillReceptacleGuids(OP, req);

            CommandResult result = GetActiveReceptacleList(OP, req, serverBankAllowedOffline, out list);
            if (result.IsFailed)
            {
                return result; 
            }

            // If no receptacles are found and requesting assigned tills, clear local assignments in case cash drawers are not reloaded after a failover
            if (list == null || list.Count == 0)
            {
                // Assignments are cleared only when all three hold: W-type request, non-zero
                // assigned workstation id, and an operator allowed assigned-receptacle access. The
                // method still returns Success with the empty list.
                if (req.mReceptacleType == (Byte)CMReceptacleType.W && req.mAssignedWorkstationId != 0 && OP.EmplSession.Operator.AllowAssignedReceptacleAccess)
                {
                    CMLogger.LogAlways("Clearing till assignments as session(s) not found in the database.");
                    Hardware.CashDrawers.ClearTillAssignments(OP);
                }
            }

            return result;
        }

        /// <summary>
        /// Picks the read path for an already built request. Online W and T reads, and online TO
        /// reads when server banks are allowed offline, use the local-then-CM Service read, which
        /// also closes stale sessions. Everything else, including every read while offline, uses
        /// the combined helper. For example, an online TO read with serverBankAllowedOffline false
        /// takes the else branch.
        /// </summary>
        internal static CommandResult GetActiveReceptacleList(OpsProcessor OP, CGwICMGetReceptacleDetailReq req, bool serverBankAllowedOffline, out IList<CGwReceptacleDetail> list)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetActiveReceptacleList()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; req: {0}; serverBankAllowedOffline: {1}",
                    req, serverBankAllowedOffline);
            });
            list = null;

            // The request's stored byte is cast back to the enum so the routing test below
            // compares enum values.
            CMReceptacleType rtype = (CMReceptacleType)req.mReceptacleType;

            CGwICMReceptacleDetailListResp resp = new CGwICMReceptacleDetailListResp();

            CommandResult result = CommandResult.Success;

            // The goal here is to get the latest state of open sessions that are still known at CM Service from the CM Service Database.
            // E.g. a cashier has logged out and another cashier has logged (start a till/cash bank session) in before the 1st cashier 
            // has signed out of a Back Office workstation that no longer is active in this Rvc/Property, and similarly for start shared tills banks.
            if (!OP.OfflineState.IsOfflineState &&
                (rtype == CMReceptacleType.W ||
                rtype == CMReceptacleType.T ||
                (rtype == CMReceptacleType.TO && serverBankAllowedOffline)))
            {
                result = ReadFromBothDatabasesAndCloseStaleSessions(OP, req, rtype, resp);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            else
            {
                // Fall through: For all other session types get the additional information from the CM Service database
                result = ReadFromLocalOrCmServiceDatabase(OP, rtype, serverBankAllowedOffline,
                EMsgTypes.M_CGW_ICM_GET_RECEPTACLE_DETAIL_REQ, req, resp, ref resp.mReturnCode);
                if (result.IsFailed)
                {
                    return result;
                }

            }
            // Filtering runs only after a successful read. The list is narrowed through
            // CashManagementHelper using the current workstation revenue center id, so entries
            // this workstation does not know are left out.
            list = FilterListByKnownReceptacles(OP, resp);

            return result;
        }
        
        // Get all receptacles known in the local database fort this type, THEN ask the CMService for the remaining active (M_CMSTATE_OPEN) sessions of this type,
        // And then close the receptacle if CM Service return M_CMSTATE_CLOSED
        private static CommandResult ReadFromBothDatabasesAndCloseStaleSessions(OpsProcessor OP,
            CGwICMGetReceptacleDetailReq req, CMReceptacleType receptacleType,
            CGwICMReceptacleDetailListResp resp)

        {
            // Both reads use the same req, and the first one changes it. The local read must
            // therefore come first, so its guids reach the CM Service request.
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.ReadFromBothDatabasesAndCloseStaleSessions()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; req: {0}; receptacleType: {1}; resp: {2}",
                    req, receptacleType, resp);
            });
            // The local result is kept apart from resp so that CloseStaleReceptacles can compare
            // local sessions with the states the CM Service reports.
            CGwICMReceptacleDetailListResp localResp = new CGwICMReceptacleDetailListResp();
            // Local database read
            CommandResult result = ReadFromLocalDatabase(OP, EMsgTypes.M_CGW_ICM_GET_RECEPTACLE_DETAIL_REQ,
                req, localResp, ref localResp.mReturnCode);
            if (result.IsFailed)
            {
                return result;
            }
            // Overwrites the caller's req guid list with the local guids. For example, two local
            // receptacles give mReceptacleGuidCount 2 and a two-element array in local order. With
            // no local receptacles, the guid fields keep whatever values they already had.
            if (localResp.mReceptacleCount > 0)
            {
                req.mReceptacleGuidCount = localResp.mReceptacleCount;
                req.mReceptacleGuidList = new string[localResp.mReceptacleCount];
                
                for (int i = 0; i < localResp.mReceptacleCount; i++)
                {
                    req.mReceptacleGuidList[i] = localResp.mReceptacleList[i].mGuid;
                }
            }
            // CM Service Database read
            result = ReadFromCmServiceDatabase(OP, EMsgTypes.M_CGW_ICM_GET_RECEPTACLE_DETAIL_REQ,
                req, resp, ref resp.mReturnCode);
            if (result.IsFailed)
            {
                return result;
            }

            // Closing runs only after both reads succeed. It returns nothing, so problems while
            // closing do not change the result returned here.
            CloseStaleReceptacles(OP, receptacleType, req, resp, localResp);

            return result;
        }

        /// <summary>
        /// Walks the state list returned by the CM Service. A CLOSED guid found locally is closed
        /// locally and has its cash drawer assignment cleared. An UNKNOWN guid found locally is
        /// closed only if its local session started more than five minutes ago. Guids absent from
        /// the local list are ignored.
        /// </summary>
        private static void CloseStaleReceptacles(OpsProcessor OP,
            CMReceptacleType receptacleType,
            CGwICMGetReceptacleDetailReq req, 
            CGwICMReceptacleDetailListResp resp, 
            CGwICMReceptacleDetailListResp localResp)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.CloseStaleReceptacles()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; receptacleType: {0}; req: {1}; resp: {2}; localResp: {3}",
                    receptacleType, req, resp, localResp);
            });

            if (resp.mReceptacleStateCount > 0)
            {
                int i = 0;
                while (i < resp.mReceptacleStateCount)
                {
                    if (resp.mReceptacleStateList[i].mState == (Byte)CMReceptacleState.M_CMSTATE_CLOSED)
                    {
                        // The lambda reads i, but FirstOrDefault evaluates it at once, so it
                        // always matches the state entry currently being examined.
                        CGwReceptacleDetail localReceptacleDetail = localResp.mReceptacleList
                            .Where(r => r.mGuid == resp.mReceptacleStateList[i].mGuid).FirstOrDefault();

                        if (localReceptacleDetail != null)
                        {
                            // Close Local receptacle as it no longer exists on CM Service
                            CMLogger.LogAlways(String.Format("Closing a {0}; guid = {1} as closed at CM Service", receptacleType, localReceptacleDetail.mGuid));
                            CloseStaleLocalReceptacle(OP, localReceptacleDetail);
                            // Clear Local till assignment if local receptacle was a till
                            CloseStaleCashDrawerAssignment(OP, localReceptacleDetail);
                        }
                    }
                    // Checked separately from CLOSED. A state that is neither CLOSED nor UNKNOWN
                    // leaves the local session untouched.
                    if (resp.mReceptacleStateList[i].mState == (Byte)CMReceptacleState.M_CMSTATE_UNKNOWN)
                    {
                        CGwReceptacleDetail localReceptacleDetail = localResp.mReceptacleList
                            .Where(r => r.mGuid == resp.mReceptacleStateList[i].mGuid).FirstOrDefault();
                       
                        // Age is measured in UTC from mStartTimeUtc. A session started 4.5 minutes
                        // ago is kept, one started 5.5 minutes ago is closed, and exactly 5
                        // minutes is kept because the test is strictly greater.
                        if(localReceptacleDetail != null && (DateTime.UtcNow - localReceptacleDetail.mStartTimeUtc).TotalMinutes > 5)
                        {
                            CMLogger.LogAlways(String.Format("Closing a {0}; guid = {1} as not open at CM Service", receptacleType, localReceptacleDetail.mGuid));
                            CloseStaleLocalReceptacle(OP, localReceptacleDetail);
                        }
                    }
                    ++i;
                }
            }
        }

        /// <summary>
        /// Records a close transaction locally for a session the CM Service no longer reports as
        /// open, then releases its cash drawer assignment. The outcome of UpdateReceptacleDetails
        /// is not checked, so the drawer step runs either way.
        /// </summary>
        private static void CloseStaleLocalReceptacle(OpsProcessor OP, 
            CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.CloseStaleLocalReceptacle()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; receptacleDetail: {0}",
                    receptacleDetail);
            });

            CGwICMTransactionDetail detail = GetNewTransactionDetail(receptacleDetail, CMTransactionType.M_CMTRX_CLOSE, OP);
            // The close transaction is booked against the receptacle's cash class id, as
            // CloseReceptacle also does.
            detail.mClassId = detail.mCashClassId;
            // Passes true where CloseReceptacle passes false. This is the one argument that
            // differs between the stale close and the normal close.
            UpdateReceptacleDetails(receptacleDetail, detail, CMTransactionType.M_CMTRX_CLOSE, true, OP);
            CloseStaleCashDrawerAssignment(OP, receptacleDetail);
        }

        /// <summary>
        /// Normal close of a receptacle. It books an M_CMTRX_CLOSE transaction, and only when that
        /// succeeds writes a deactivation entry to the journal under the receptacle's name.
        /// </summary>
        internal static CommandResult CloseReceptacle(OpsProcessor OP, CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.CloseReceptacle()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; receptacleDetail: {0}",
                    receptacleDetail);
            });
            CGwICMTransactionDetail detail = GetNewTransactionDetail(receptacleDetail, CMTransactionType.M_CMTRX_CLOSE, OP);
            detail.mClassId = detail.mCashClassId;
            // On failure, the method returns before journaling, so no deactivation is logged for a
            // close that did not go through.
            CommandResult result = UpdateReceptacleDetails(receptacleDetail, detail, CMTransactionType.M_CMTRX_CLOSE, false, OP); 
            if (result.IsFailed)
            {
                return result;
            }
            ITranslatableString receptacleName = GetReceptacleName(receptacleDetail, OP, true, false);
            OP.Journal.LogICMDeactivateReceptacle(receptacleName);

            return CommandResult.Success;
        }

        // Closes stale cash drawer/till assignments
        private static void CloseStaleCashDrawerAssignment(OpsProcessor OP, CGwReceptacleDetail localReceptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.CloseStaleCashDrawerAssignment()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; localReceptacleDetail: {0}",
                    localReceptacleDetail);
            });

            // Only when the hardware layer reports that it cleared an assignment are the
            // workstation cash drawers updated and the workstation file reloaded. Updating comes
            // before reloading.
            if (Hardware.CashDrawers.CloseStaleCashDrawerAssignment(OP, localReceptacleDetail.mGuid))
            {
                Elmetor.Ops.Posting.Update.UpdateUwsCashDrawers(OP);
                Elmetor.PosCore.DataStore.DbRecords.DbWorkstation.ReloadFile(OP.DataStore);  
            }
        }

        /// <summary>
        /// Thin wrapper that supplies the data store and the current workstation revenue center id
        /// to the CashManagementHelper filter.
        /// </summary>
        internal static IList<CGwReceptacleDetail> FilterListByKnownReceptacles(OpsProcessor OP, CGwICMReceptacleDetailListResp resp)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.FilterListByKnownReceptacles()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; resp: {0}",
                    resp);
            });
            return CashManagementHelper.FilterListByKnownReceptacles(OP.DataStore, OP.CurrentWsRvcId, resp);
        }

        /// <summary>
        /// Removes deactivated receptacles from the caller's list in place. A null list is left as
        /// is.
        /// </summary>
        internal static void RemoveDeactivatedReceptacles(List<DbCmReceptacle> list)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.RemoveDeactivatedReceptacles()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - list: {0}",
                    list);
            });
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i].Deactivated)
                    {
                        list.RemoveAt(i);
                        // Stepping i back after RemoveAt re-examines the element that shifted into
                        // slot i. For example, with [A deactivated, B deactivated, C], A is
                        // removed, i returns to 0, then B is removed, and C is checked next.
                        --i;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the CM Service directly, never the local database, for open receptacles of the
        /// given type in the current property and revenue center. The request carries only the
        /// type, the open flag and the two hierarchy ids.
        /// </summary>
        internal static CommandResult GetReceptacleDetail(OpsProcessor OP, CMReceptacleType receptacleType, List<DbCmReceptacle> list1, List<DbCmReceptacle> list2, 
            out CGwICMReceptacleDetailListResp resp)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.GetReceptacleDetail()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; receptacleType: {0}; list1: {1}; list2: {2}",
                    receptacleType, list1, list2);
            });
            resp = new CGwICMReceptacleDetailListResp();

            CGwICMGetReceptacleDetailReq req = new CGwICMGetReceptacleDetailReq();
            req.mReceptacleType = (Byte)receptacleType;
            req.mOpenReceptacles = true;
            req.mPropHierStrucId = OP.UwsDef.HierStrucID;
            req.mRvcHierStrucId = OP.CheckSession.RvcParm.HierStrucID;

            // Ask the CMService for the active receptacles of the given type
            return ReadFromCmServiceDatabase(OP, EMsgTypes.M_CGW_ICM_GET_RECEPTACLE_DETAIL_REQ,
                req, resp, ref resp.mReturnCode);
        }

        /// <summary>
        /// True only when the response holds an entry with the same receptacle id whose state is
        /// anything but CLOSED. A receptacle missing from the response counts as not open.
        /// </summary>
        internal static bool IsOpenReceptacle(DbCmReceptacle receptacle,
            CGwICMReceptacleDetailListResp resp)
        {
            if (resp == null || resp.mReceptacleList == null)
            {
                return false; // allow operation to proceed if couldn't get list from CM
            }

            // The local id is cast to Int64 so it compares with the service's mReceptacleID, and
            // the state is compared as Int64 too.
            return resp.mReceptacleList.Any(r => (Int64)receptacle.CmReceptacleID == r.mReceptacleID &&
                r.mState != (Int64)CMReceptacleState.M_CMSTATE_CLOSED);
        }

        /// <summary>
        /// Removes from the caller's list, in place, every receptacle the CM Service reports as
        /// open, leaving only closed or unknown ones. With a null response the list is left
        /// unchanged.
        /// </summary>
        internal static void RemoveActiveReceptacles(OpsProcessor OP, 
            List<DbCmReceptacle> list, CGwICMReceptacleDetailListResp resp)
        {
            if (resp == null)
            {
                return; // allow operation to proceed if couldn't get list from CM
            }
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (IsOpenReceptacle(list[i], resp))
                    {
                        list.RemoveAt(i);
                        // Same step-back as in RemoveDeactivatedReceptacles, so consecutive open
                        // receptacles are all removed.
                        --i;
                    }
                }
            }
        }

        /// <summary>
        /// Fetches open receptacles of the type from the CM Service and then strips them from list.
        /// If the fetch fails, the list is returned untouched along with the failure.
        /// </summary>
        internal static CommandResult RemoveActiveReceptacles(OpsProcessor OP, CMReceptacleType receptacleType, List<DbCmReceptacle> list)
        {
            CMLogger.BufferDumpsLog(() => { return "ReceptacleHelper.RemoveActiveReceptacles()"; });
            CMLogger.UltimateDebugLog(() =>
            {
                return string.Format("Parameters - OP; receptacleType: {0}; list: {1}",
                    receptacleType, list);
            });
            CGwICMReceptacleDetailListResp resp;
            CommandResult result = GetReceptacleDetail(OP, receptacleType, list, null, out resp);
            if (result.IsFailed)
            {
                return result;
            }
            RemoveActiveReceptacles(OP, list, resp);
            return result;
        }
    }
}
