/*
 * Toggles the delivery availability of one employee, either from the menu command or from callers
 * that pass an employee together with clock-in or clock-out flags. The employee comes from the
 * argument, else from the signed-in session, else from an ID prompt. They must hold the
 * self-availability privilege or pass an authorization check for their employee group. Each change
 * is posted for that one employee and copied to the in-memory record. CheckAndMakeAvailable is a
 * separate static entry that makes an unavailable employee available once no counted delivery
 * checks remain assigned to them.
 */
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using System;
using System.Collections.Generic;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Class to handle individual employee self service availability
    /// </summary>
    class EmployeeSelfAvailability : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        protected override bool ModifiesOpenClosedCheckState()
        {
            return false;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Cancelled;
        }

        protected override CommandResult RunCommand()
        {
            CLogger cl = new CLogger("Individual Availability");
            // The menu path passes no employee and neither clock flag, so the user is always asked
            // to confirm the change.
            CommandResult result = RunCommand(null, false, false);
            cl.End(result);
            return result;
        }

        /// <summary>
        /// clockOut skips the question only when the employee is currently available, and clockIn
        /// only when they are not; in the other case that flag has no effect.
        /// </summary>
        internal CommandResult RunCommand(DbEmployee employee, bool clockIn, bool clockOut)
        {
            // PARSE EMPLID AND ATTEMPT TO LOAD
            if(employee == null && OP.EmplSession != null && OP.EmplSession.Employee != null)
            {
                employee = OP.EmplSession.Employee;
            }
            if (employee == null)
            {
                EmployeeIDNumberRequest emplidReq = new EmployeeIDNumberRequest();
                emplidReq.Init(OP.Text, ETitlesIds.EmplSelectTitle, EPromptsIds.EnterEmplIdPrompt);
                if (!OP.RunRequest(emplidReq))
                {
                    return CommandResult.Cancelled;
                }
                long employeeId = emplidReq.Value;


                // With alternate-ID sign-in, the entered number is tried first as an alternate ID
                // and then as a regular ID number, and a failed lookup reports the alternate-ID
                // error instead of the plain one.
                if (CS.UwsDef.UseAlternateIdForSignIn)
                {
                    employee = DS.ReadEmployeeByAlternateIdNumber((int)employeeId);
                    if (employee == null)
                        employee = DS.ReadEmployeeByIdNumber(employeeId);
                }
                else
                {
                    employee = DS.ReadEmployeeByIdNumber(employeeId);
                }

                if (employee == null)
                {
                    if (CS.UwsDef.UseAlternateIdForSignIn)
                    {
                        return new CommandResult(EErrorIds.InvalidEmplAltId, DS.LastDataStoreResult);
                    }
                    return new CommandResult(EErrorIds.InvalidEmplId, DS.LastDataStoreResult);
                }
            }
            // The privilege is read for the resolved employee, who need not be the signed-in one,
            // and the fallback authorization is checked against that employee's group.
            if (!OP.DataStore.ReadRolePrivilegesByEmployee(employee.EmployeeID).ManageSelfAvailability &&
                !OP.CheckEmployeeTransAuth(TransactionPrivileges.SelfServiceAuthorization, EAuthorizationIds.ManageSelfAvailability, employee.EmplGroup))
            {
                return CommandResult.Cancelled;
            }

            List<long> employeeId1 = new List<long> { employee.EmployeeID.Value };

            CommandResult cmdResult = CommandResult.Success;
            // If the user declines the question, cmdResult stays Success, so the method returns
            // Success without posting anything.
            if (employee.AvailableForDelivery)
            {
                if (clockOut || OP.AskQuestion(String.Format(OP.Text.GetString(EDeliveryTakeoutDialogIds.MakeEmployeeUnavailablePrompt), employee.FullName)))
                {
                    cmdResult = Posting.Update.UpdateEmployeeAvailability(OP,
                                                             employeeId1,
                                                             (int)CS.UwsDef.WorkstationID,
                                                             employee.EmployeeID.Value,
                                                             true,
                                                             true);

                    if (cmdResult.IsSuccess)
                    {
                        OP.ShowMessage(OP.Text.GetString(EDeliveryTakeoutDialogIds.MadeUnavailableMessage));
                        // The record's flag changes only after a successful post, so a later call
                        // with the same object sees the new state and offers the opposite change.
                        employee.AvailableForDelivery = false;
                    }
                }
            }
            else if (!employee.AvailableForDelivery)
            {
                if(clockIn || OP.AskQuestion(String.Format(OP.Text.GetString(EDeliveryTakeoutDialogIds.MakeEmployeeAvailablePrompt), employee.FullName)))
                {
                    cmdResult = Posting.Update.UpdateEmployeeAvailability(OP,
                                                             employeeId1,
                                                             (int)CS.UwsDef.WorkstationID,
                                                             employee.EmployeeID.Value,
                                                             false,
                                                             true);

                    if (cmdResult.IsSuccess)
                    {
                        OP.ShowMessage(OP.Text.GetString(EDeliveryTakeoutDialogIds.MadeAvailableMessage));
                        employee.AvailableForDelivery = true;
                    }
                }
            }
            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Checks whether all driver checks are Closed/Cancelled while the driver is Unavailable.
        /// Then we automatically change the emp status to Available.
        /// Logs the change.
        /// </summary>
        /// <param name="empID"></param>
        /// <param name="OP"></param>
        /// <param name="wsid"></param>
        public static void CheckAndMakeAvailable(long empID, OpsProcessor OP, WorkstationID wsid, List<DTO.DTOCheck> dtoChkList)
        {
            DbEmployee emp = OP.DataStore.ReadEmployeeByID(new EmployeeID(empID));
            //If emp not found or if emp already Available , then nothing to do.
            if (emp == null || emp.AvailableForDelivery)
                return;

            int empDChkCnt = 0;
            if(dtoChkList != null)
            {
                // Only checks assigned to this employee whose order status id is not 110 are
                // counted. The reassignment replaces only the local reference, not the caller's
                // list. For example, three checks for the employee with two at status 110 leave a
                // count of 1 and no change.
                dtoChkList = dtoChkList.FindAll(x => x.DeliveryEmployeeID == emp.EmployeeID.Value && x.CheckSummaryData.OrderStatusID != 110);
                empDChkCnt = dtoChkList.Count;
            }

            //if no driver checks , then we update emp to Available
            if (empDChkCnt == 0)
            {
                // A null check list also gives a count of 0, so the employee is made available;
                // the employee is passed as both the subject and the acting employee of the
                // update.
                List<long> employeeIdList = new List<long> { emp.EmployeeID.Value };
                CommandResult res = Posting.Update.UpdateEmployeeAvailability(OP,
                                                                employeeIdList,
                                                                (int)wsid,
                                                                emp.EmployeeID.Value,
                                                                false,
                                                                true);
                if (res.IsSuccess)
                {
                    // The change is only written to the log; no message is shown to the user.
                    OpsLogger.LogAlways(OP.Text.GetString(EDeliveryTakeoutDialogIds.MadeAvailableMessage));
                }
            }
        }
    }
}
