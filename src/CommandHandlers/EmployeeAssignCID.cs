/*
 * Changes an employee's id number from a workstation command. AssignEmployeeId checks only that no
 * transaction has begun and hands off to OpsLabor. OpsLabor checks the acting employee's
 * privilege, lets the user pick an employee from a filtered list, prompts for the new id, and
 * validates it against the old id and existing records. When the time clock is enabled, the new id
 * is first pushed to the labor service; only after that succeeds is the employee record updated
 * through posting and LastAction recorded. OpsLabor keeps the chosen employee and the new id in
 * fields shared across these steps.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Posting;
using Elmetor.TotalsPosting;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.Common;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops.Communications;

namespace Elmetor.Ops.CommandHandlers
{
    internal class AssignEmployeeId : CommandHandlerBase
    {
        #region Overrides - CommandHandlerBase

        protected override bool AllowedWithNoEmployee()
        {
            //does not need an employee
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            // we can assign employee id with out beginning a transaction
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // Disallow if transaction has begun
            CommandResult cr = TestState(TestTransNotBegun);
            if (cr.IsFailed)
            {
                return cr;
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            // A new OpsLabor is created for each run, so no chosen employee or id carries over
            // between commands.
            OpsLabor opsLabor = new OpsLabor(this);
            CommandResult status = CommandResult.Success;
            status = opsLabor.AssignEmployeeId();
            return status;
        }


        #endregion
    }

    internal class OpsLabor
    {
        private CommandHandlerBase mHandler;
        private DbEmployee mEmployee;
        private long mNewId;
        public OpsLabor(CommandHandlerBase handler)
        {
            this.mHandler = handler;
        }

        public CommandResult AssignEmployeeId()
        {
            if (CannotChangeEmployeeId())
            {
                return CommandResult.Cancelled;
            }

            CommandResult cr = GetEmployee(new OpsEmployeeIdRequest(this.mHandler.OP.Text),
                this.mHandler.OP, out mEmployee);
            //return if the employee id / alias does not exist
            if (cr.IsFailed)
            {
                return cr;
            }

            return ChangeEmployeeId(mEmployee);
        }

        internal CommandResult ChangeEmployeeId(DbEmployee dbEmployee)
        {
            // The employee is stored in mEmployee, which the parameterless ChangeEmployeeId and
            // the later update steps read.
            mEmployee = dbEmployee;
            return ChangeEmployeeId();
        }

        internal CommandResult ChangeEmployeeId()
        {
            CommandResult result =
                this.mHandler.GetEmployeeId(ETitlesIds.EMPLOYEE_ID_NUMBER,
                                         EPromptsIds.ENTER_EMP_ID, out mNewId);
            if (result.IsFailed)
            {
                return result;
            }

            // The new id must differ from the current one. A nonzero id is also refused when any
            // employee already has it, while 0 skips that lookup. Example: with a current id of
            // 105, entering 105 fails, entering 220 that another employee owns fails, and entering
            // 0 proceeds.
            if (mNewId == mEmployee.IdNumber)
            {
                return new CommandResult(EErrorIds.NEW_ID_SAME_AS_ORIGINAL_ID);
            }
            else if (mNewId != 0 && (mHandler.OP.DataStore.ReadEmployeeByIdNumber(mNewId) != null))
            {
                return new CommandResult(EErrorIds.EMP_ID_ALREADY_EXISTS);
            }
            else
            {
                result = AssignId();
                if (result.IsFailed)
                {
                    return result;
                }
            }
            return CommandResult.Success;
        }

        internal bool CannotChangeEmployeeId()
        {
            // True only when someone is signed in and the privilege check for SYSTEM_CONFIG or
            // SECURITY_CONFIGURATION under CHANGE_EMPLOYEEID authorization fails. With nobody
            // signed in this is false and the command proceeds.
            return (this.mHandler.OP.EmplSession.Employee != null &&
                    !this.mHandler.OP.CheckEmployeePmcPriv(new PmcPrivileges[] { PmcPrivileges.SYSTEM_CONFIG,
                                                                         PmcPrivileges.SECURITY_CONFIGURATION },
                                                            EAuthorizationIds.CHANGE_EMPLOYEEID));
        }

        internal static CommandResult GetEmployee(OpsEmployeeRequest request,
                                                                       OpsProcessor opsProcessor,out DbEmployee selectedEmployee)
        {
            selectedEmployee = null;
            PopulateEmployeeRequest(request, opsProcessor);
            // An empty list, as when no acting employee could be found, cancels without running
            // the request. A run that fails, or that yields no selection or no employee
            // definition, also cancels.
            if (request.EmployeeList.Count > 0 )
            {
                opsProcessor.RunRequest(request);

                if (request.Success && request.SelectedEmployee != null )
                {
                    request.SelectedEmployee.GetEmployeeInfo();
                    DbEmployee dbEmp = request.SelectedEmployee.m_emplDef;

                    if (dbEmp != null )
                    {
                        selectedEmployee = dbEmp;
                        return CommandResult.Success;
                    }
                }
                return CommandResult.Cancelled;
            }
            return CommandResult.Cancelled;
        }

        internal static void PopulateEmployeeRequest(OpsEmployeeRequest request, OpsProcessor opsProcessor)
        {
            request.EmployeeList.PopulateRevenueCenters(opsProcessor);

            List<DbEmployee> iDbEmployees =
                opsProcessor.DataStore.ReadAllEmployees();

            Dictionary<long, List<int>> operatorList = GetOperatorList(opsProcessor);

            DbEmployee empl = opsProcessor.EmplSession.Employee;

            // With nobody signed in, the code seeks an authorizing employee with the
            // ASSIGN_CASH_DRAWER privilege for POST_IN. If none results, empl stays null and the
            // list remains empty.
            if (empl == null)
            {
                opsProcessor.CheckEmployeePmcPriv(new PmcPrivileges[] { PmcPrivileges.ASSIGN_CASH_DRAWER },
                                                   EAuthorizationIds.POST_IN, out empl);
            }
            if (empl != null)
            {
                for (int i = 0; i < iDbEmployees.Count; i++)
                {
                    
                    // The acting employee is always listed. Others are listed when their level is
                    // at least the acting employee's level and they share the acting employee's
                    // group. An acting level or group of 0 or less lifts that limit. Example: an
                    // acting employee at level 3 in group 5 lists a level 4 employee in group 5,
                    // but not a level 2 employee, nor a level 4 employee in group 6.
                    if (empl.EmployeeID == iDbEmployees[i].EmployeeID ||
                        ((empl.EmpLevel <= 0 || iDbEmployees[i].EmpLevel >= empl.EmpLevel) &&
                         (empl.EmplGroup <= 0 || iDbEmployees[i].EmplGroup == empl.EmplGroup)))
                    {
                        EmployeeInfo employeeInfo = new EmployeeInfo(
                            iDbEmployees[i], opsProcessor);
                        // Revenue centers are assigned only to employees found in the operator
                        // map.
                        if (operatorList.ContainsKey(iDbEmployees[i].EmployeeID))
                        {
                            employeeInfo.RevenueCenters =
                                operatorList[iDbEmployees[i].EmployeeID];
                        }
                        request.EmployeeList.Add(employeeInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each employee id to the revenue center ids, among this workstation's revenue
        /// centers, where that employee has an operator record. For example, an operator in centers
        /// 1 and 3 maps to [1, 3]. A null operator list for a center is skipped.
        /// </summary>
        private static Dictionary<long, List<int>> GetOperatorList(OpsProcessor OP)
        {
            Dictionary<long, List<int>> operatorList = new Dictionary<long, List<int>>();
            foreach (DbRevCtrTouchscreen rvc in OP.TransactionState.UwsDef.RevenueCenters)
            {
                List<DbOperator> operators = OP.DataStore.ReadAllOperators((int)rvc.RevCtrID);
                if (operators != null)
                {
                    for (int i = 0; i < operators.Count; i++)
                    {
                        DbOperator iOperator = operators[i];
                        if (!operatorList.ContainsKey(iOperator.EmployeeID.Value))
                        {
                            operatorList.Add(iOperator.EmployeeID.Value,
                                new List<int>());
                        }
                        operatorList[iOperator.EmployeeID.Value].Add((int)rvc.RevCtrID);
                    }
                }
            }
            return operatorList;
        }

        private CommandResult AssignId()
        {
            // The labor service is updated first, and a failure there stops before the local
            // record changes.
            if (this.mHandler.CS.PropertyParm.Timeclock.TimeClockEnabled)
            {
                CommandResult result = AssignMyLaborId();
                if (result.IsFailed)
                {
                    return result;
                }
            }
            return UpdateDbAndCache();
        }

        private CommandResult AssignMyLaborId()
        {
            try
            {
                // The labor request carries the payroll id, the new id as text and the employee's
                // PcFuncID as text, serialized to XML inside a generic labor message.
                ELMETOR.myLabor.Proxy.Parameters.AssignIDToAllEmployeeLocationsParams parameters = new ELMETOR.myLabor.Proxy.Parameters.AssignIDToAllEmployeeLocationsParams();
                parameters.PayrollID = this.mEmployee.PayrollID;
                parameters.IDToAssign = this.mNewId.ToString();
                parameters.posID = this.mEmployee.PcFuncID.ToString();
                CGwLaborGenericReq mReq = new CGwLaborGenericReq();
                mReq.mMessageType = CGwLaborMessageType.mtLaborAssignIDToEmployee;
                mReq.mData = PosCore.Common.Classes.Serializer.ObjectToXml(parameters);

                AppOfflineInfo offlineInfo = new AppOfflineInfo(this.mHandler.OP);
                offlineInfo.AppCanCancel = true;

                bool isOffline;
                CGwLaborGenericResp mResp = new CGwLaborGenericResp();
                PosCoreResult res = this.mHandler.OP.TransactionState.PostingInterface.SendMessage(
                    EMsgTypes.LABOR_GENERIC, mReq, mResp, offlineInfo, out isOffline);
                // A transport failure and a non-success return code both log and give
                // CANT_ASSIGN_ID. Only a successful reply is deserialized into a status.
                if (!res.IsSuccess)
                {
                    OpsLogger.LogAlways("Labor: Error assigning employee id: " + res.ToString());
                    return new CommandResult(EErrorIds.CANT_ASSIGN_ID);
                }
                else if (mResp.mReturnCode != CGwReturnCode.rcSuccess)
                {
                    OpsLogger.LogAlways("Labor: Error assigning employee id: " + mResp.mReturnCode.ToString());
                    return new CommandResult(EErrorIds.CANT_ASSIGN_ID);
                }
                else
                {
                    ELMETOR.myLabor.Proxy.Parameters.AssignIDToEmployeeStatus status =
                        (ELMETOR.myLabor.Proxy.Parameters.AssignIDToEmployeeStatus)PosCore.Common.Classes.Serializer.XmlToObject(
                            mResp.mData, typeof(ELMETOR.myLabor.Proxy.Parameters.AssignIDToEmployeeStatus));
                    // Success breaks out to the final return. Each other status maps to its own
                    // error, and both UnknownError and unlisted values give CANT_ASSIGN_ID.
                    switch (status)
                    {
                        case ELMETOR.myLabor.Proxy.Parameters.AssignIDToEmployeeStatus.Success:
                            break;

                        case ELMETOR.myLabor.Proxy.Parameters.AssignIDToEmployeeStatus.InvalidParameters:
                            return new CommandResult(EErrorIds.INVALID_ENTRY);


                        case ELMETOR.myLabor.Proxy.Parameters.AssignIDToEmployeeStatus.RecordExistsOnTimeclock:
                            return new CommandResult(EErrorIds.MYLABOR_ASSIGNID_EMPIDEXIST);


                        case ELMETOR.myLabor.Proxy.Parameters.AssignIDToEmployeeStatus.RecordNotFoundOnTimeclock:
                            return new CommandResult(EErrorIds.MYLABOR_ASSIGNID_PAYROLLIDINVALID);


                        case ELMETOR.myLabor.Proxy.Parameters.AssignIDToEmployeeStatus.UnknownError:
                            return new CommandResult(EErrorIds.CANT_ASSIGN_ID);


                        default:
                            return new CommandResult(EErrorIds.CANT_ASSIGN_ID);

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while building, sending or deserializing ends as CANT_ASSIGN_ID
                // and is logged only at detail-flow level.
                OpsLogger.LogDetailFlow(() => "Labor: Exception assigning employee id: " + ex.Message);
                return new CommandResult(EErrorIds.CANT_ASSIGN_ID);
            }

            return CommandResult.Success;
        }

        private CommandResult UpdateDbAndCache()
        {
            // OldIdNumber keeps the previous id before IdNumber takes the new one, and the record
            // is changed before the posting update is called.
            mEmployee.OldIdNumber = mEmployee.IdNumber;
            mEmployee.NewIdNumber = mNewId;
            mEmployee.IdNumber = mEmployee.NewIdNumber;

            CommandResult cms = Posting.Update.UpdateEmployeeId(this.mHandler.OP, this.mEmployee,
                this.mHandler.CS);

            if (cms.IsFailed)
            {
                return cms;
            }

            // LastAction is set only after the update succeeds.
            this.mHandler.OP.LastAction = new ActionSignInOrClockInOut(this.mHandler.OP.Text,
                mEmployee, EActionIds.ASSIGN_ID);
            return CommandResult.Success;
        }

    }

}
