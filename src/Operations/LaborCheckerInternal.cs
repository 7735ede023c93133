/*
 * Queries the labor system through the transaction's posting interface, either for one employee's
 * clock-in state or for labor details over a date range. Both methods turn a request object into
 * XML and wrap it in a generic labor request tagged with a message type. They send it, check both
 * the transport result and the labor return code, and decode the XML reply into the caller's ref
 * argument. Transport and labor-side errors set offline to true instead of failing the command.
 * Exceptions are only logged, so the result is always Success unless CheckClockedIn rejects the
 * employee with ELAB_IS_CLOCKED_IN.
 */
using ELMETOR.myLabor.Proxy.Parameters;
using Elmetor.PosCore.DataStore.DbRecords;
using System;

namespace Elmetor.Ops.Operations
{
    internal class LaborCheckerInternal
    {
        /// <summary>
        /// Returns ELAB_IS_CLOCKED_IN only when a reply was decoded, ClockedIn is false and Status
        /// is not one of the three accepted statuses. Communication failure, an undecodable reply
        /// and exceptions all return Success. offline is only ever set to true here and never
        /// cleared, so the caller's initial value stands after a good reply.
        /// </summary>
        public static CommandResult CheckClockedIn(OpsProcessor OP, DbEmployee employee, ref bool offline, ref EmployeeClockInState clockInState)
        {
            try
            {
                EmployeeInfoRequestParams reqParam = new EmployeeInfoRequestParams();
                reqParam.EmpID = employee.PayrollID;
                reqParam.TypeString = "PAYROLL";

                TotalsPosting.CGwLaborGenericReq genericReqMsg = new TotalsPosting.CGwLaborGenericReq();
                genericReqMsg.mMessageType = TotalsPosting.CGwLaborMessageType.eLaborEmployeeInfoMessage;
                genericReqMsg.mData = PosCore.Common.Classes.Serializer.ObjectToXml(reqParam);

                Communications.AppOfflineInfo aoi = new Communications.AppOfflineInfo(OP);
                aoi.AppCanCancel = true;
                bool offlineUsed;

                TotalsPosting.CGwLaborGenericResp genericRespMsg = new TotalsPosting.CGwLaborGenericResp();
                PosCore.Common.PosCoreResult result = OP.TransactionState.PostingInterface.SendMessage(LES.EGateway.EMsgTypes.Labor_EMC_CGwLaborGenericReqMsg, genericReqMsg, genericRespMsg, aoi, out offlineUsed);

                // A failed send and a non-success return code take the same path: log, flag
                // offline, and return Success so the caller carries on without labor data.
                if (!result.IsSuccess)
                {
                    OpsLogger.LogAlways("Labor: Error fetching employee clock status: " + result.ToString());
                    offline = true;
                    return CommandResult.Success;
                }

                if (genericRespMsg.mReturnCode != TotalsPosting.EReturnCodes.InvDataErrNone)
                {
                    OpsLogger.LogAlways("Labor: Error reading employee timecard information: " + genericRespMsg.mReturnCode.ToString());
                    offline = true;
                    return CommandResult.Success;
                }

                // The as cast yields null when the XML does not decode to an EmployeeClockInState;
                // that null is still written back through the ref argument and raises no
                // objection.
                clockInState = PosCore.Common.Classes.Serializer.XmlToObject(genericRespMsg.mData, typeof(EmployeeClockInState)) as EmployeeClockInState;
                if (null == clockInState)
                {
                    return CommandResult.Success;
                }  

                if (clockInState.ClockedIn)
                {
                    return CommandResult.Success;
                }

                //Not clocked in we handled 
                //ValidateEmpIDStatus.ACTIVE_REPORT_FIRST
                //ValidateEmpIDStatus.ACTIVE_WITHOUT_REPORT
                //ValidateEmpIDStatus.FAIL_CLOCKED_OUT_SINCE
                switch (clockInState.Status)
                {
                    // The switch is reached only with ClockedIn false; these three statuses still
                    // let the command proceed.
                    case ValidateEmpIDStatus.ACTIVE_REPORT_FIRST:
                    case ValidateEmpIDStatus.ACTIVE_WITHOUT_REPORT:
                    case ValidateEmpIDStatus.FAIL_CLOCKED_OUT_SINCE:
                        return CommandResult.Success;

                    //Fail wirth returning labor check bad message
                    case ValidateEmpIDStatus.CHANGE_JOBS:               
                    // CHANGE_JOBS, CLOCKED_IN and ON_BREAK are rejected even though ClockedIn is
                    // false.
                    case ValidateEmpIDStatus.CLOCKED_IN:
                    case ValidateEmpIDStatus.ON_BREAK:
                        return new CommandResult(OpsText.EErrorIds.ELAB_IS_CLOCKED_IN);

                    case ValidateEmpIDStatus.ACTIVE_WITHOUT_REPORT_FIRST_PROMPT:

                    //Every other value -> 
                    case ValidateEmpIDStatus.NO_ACTIVE_JOBS:
                    // ACTIVE_WITHOUT_REPORT_FIRST_PROMPT, NO_ACTIVE_JOBS and any unlisted status
                    // land here, and because ClockedIn was already false on entry to the switch,
                    // this branch returns ELAB_IS_CLOCKED_IN.
                    default:
                        if (clockInState.ClockedIn)
                        {
                            return CommandResult.Success;
                        }
                            
                        return new CommandResult(OpsText.EErrorIds.ELAB_IS_CLOCKED_IN);
                       
                }
            }

            catch (Exception e)
            {
                // Exceptions are logged lazily at detail level only and leave offline untouched.
                OpsLogger.LogDetailFlow(() => { return "Labor: Exception fetching employee clock status: " + e.Message; });
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Like CheckClockedIn this always returns Success, so the caller tells outcomes apart by
        /// offline and by what is left in labourDetails.
        /// </summary>
        public static CommandResult GetEmployeeLabourData(OpsProcessor OP, Int64 employeePayrollID, DateTime startDate, DateTime endDate, ref bool offline, ref EmployeeLaborDetails labourDetails)
        {
            try
            {
                EmployeeLaborRequestParams reqParam = new EmployeeLaborRequestParams();
                reqParam.payrollIdent = employeePayrollID.ToString();
                reqParam.startBusinessDate = startDate;

                //hook does not allow future dates, so convert whatever date to today if its in the future
                reqParam.endBusinessDate = (endDate > DateTime.Today) ? DateTime.Today : endDate;

                TotalsPosting.CGwLaborGenericReq genericReqMsg = new TotalsPosting.CGwLaborGenericReq();
                genericReqMsg.mMessageType = TotalsPosting.CGwLaborMessageType.eLaborEmployeeLaborRequestMessage;
                genericReqMsg.mData = PosCore.Common.Classes.Serializer.ObjectToXml(reqParam);

                Communications.AppOfflineInfo aoi = new Communications.AppOfflineInfo(OP);
                aoi.AppCanCancel = true;
                bool offlineUsed;

                TotalsPosting.CGwLaborGenericResp genericRespMsg = new TotalsPosting.CGwLaborGenericResp();
                PosCore.Common.PosCoreResult result = OP.TransactionState.PostingInterface.SendMessage(LES.EGateway.EMsgTypes.Labor_EMC_CGwLaborGenericReqMsg, genericReqMsg, genericRespMsg, aoi, out offlineUsed);

                if (!result.IsSuccess)
                {
                    OpsLogger.LogAlways("Labor: Error fetching employee clock status: " + result.ToString());
                    offline = true;
                    return CommandResult.Success;
                }

                if (genericRespMsg.mReturnCode != TotalsPosting.EReturnCodes.InvDataErrNone)
                {
                    OpsLogger.LogAlways("Labor: Error reading employee timecard information: " + genericRespMsg.mReturnCode.ToString());
                    offline = true;
                    return CommandResult.Success;
                }


                // Unlike the as cast in CheckClockedIn, this direct cast throws when the reply
                // decodes to another type; the catch below then logs it and labourDetails keeps
                // its previous value.
                labourDetails = (EmployeeLaborDetails)PosCore.Common.Classes.Serializer.XmlToObject(genericRespMsg.mData, typeof(EmployeeLaborDetails));
                if (null == labourDetails)
                {
                    return CommandResult.Success;
                }
            }

            catch (Exception e)
            {
                OpsLogger.LogDetailFlow(() => { return "Labor: Exception fetching employee clock status: " + e.Message; });
            }

            return CommandResult.Success;
        }

    }
}
