/*
 * Lets an employee change a till's starting balance for a cash drawer on this workstation.
 * RunCommand first passes the offline checks and resolves the drawer through GetDrawerId. It then
 * opens a cash management session, finds the receptacle bound to that drawer, and reads its
 * current starting balance to prefill an amount prompt. The entered value is written back, and the
 * session is ended in a finally block, so every exit after a successful start closes it.
 */
using System;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using System.Data;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using SimphonyUtilities.CPCPlatform;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.CommandHandlers
{
    internal class AdjustTillStartingAmount : CommandHandlerBase
    {
        #region Overrides

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // The command is refused outright when the workstation has no cash drawers, before the
            // transaction state test runs.
            if (CS.UwsDef.CashDrawers == 0)
            {
                return new CommandResult(EErrorIds.EFTU_NO_ASSIGNED_CASH_DRAWER);
            }
            return TestState(TestTransNotBegun);
        }

        protected override CommandResult RunCommand()
        {
            OP.OfflineState.DoNagMessage(this);
            CommandResult cmdResult = OP.OfflineState.IsNewOperationAllowed(this);
            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }

            DbEmployee empl = CS.EmplSession.Employee;
            int drawerId;
            #region Get Drawer  Id
            // The drawer id must be known before the session opens, so a failure here returns
            // without any cash management call.
            cmdResult = GetDrawerId(empl, out drawerId);
            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }

            #endregion

            CMResult startCMResult;
            // The session is keyed by the employee's id number as text. If it fails to start, the
            // try/finally below is never entered, so EndCMSession is not called, and a fixed error
            // replaces the underlying result.
            startCMResult = OP.CashManagement.StartCMSession(empl.IdNumber.ToString(), false);

            if (!CmCheck(startCMResult).IsSuccess)
            {
                return new CommandResult(EErrorIds.ADJ_STARTING_AMT_TILL_ID);
            }

            try
            {
                int workstationId = OP.UwsDef.WorkstationID.Value;
                int receptacleId = 0;
                DataTable workstationStatus = null;

                // The receptacle comes from the first row whose workstation_seq equals this
                // workstation, whose drawer_id equals the chosen drawer and whose receptacle_seq
                // is positive. Rows with null or DBNull in any of the three columns are skipped.
                // Example: for workstation 3 and drawer 2, rows (3,2,0) and (3,2,7) yield
                // receptacle 7. A failed status read leaves receptacleId at 0.
                if (OP.CashManagement.GetWorkstationStatus(workstationId, out workstationStatus) == CMResult.Success &&
                    workstationStatus != null)
                {
                    foreach (DataRow drow in workstationStatus.Rows)
                    {
                        object workstationSeq = drow["workstation_seq"];
                        object drawer = drow["drawer_id"];
                        object receptacleSeq = drow["receptacle_seq"];

                        if (workstationSeq != null && workstationSeq != DBNull.Value &&
                            drawer != null && drawer != DBNull.Value &&
                            receptacleSeq != null && receptacleSeq != DBNull.Value &&
                            (int)workstationSeq == workstationId &&
                            (int)drawer == drawerId &&
                            (int)receptacleSeq > 0)
                        {
                            receptacleId = (int)receptacleSeq;
                            break;
                        }
                    }
                }

                if (receptacleId <= 0)
                {
                    return new CommandResult(EErrorIds.NO_ASSIGNED_RECEPTACLES);
                }

                //read the current starting balance
                string tillStartingBalance = null;
                cmdResult = CmCheck(OP.CashManagement.GetTillStartingBalance(receptacleId, out tillStartingBalance));
                if (cmdResult.IsFailed)
                {
                    return cmdResult;
                }

                #region Create Request Dialog

                AmountRequest amountRequest = new AmountRequest();

                // Amount Request;
                amountRequest.Init(OP.Text, ETitlesIds.ADJ_STARTING_AMT_TILL, EPromptsIds.ENTER_TILL_STARTING_AMT, default(DbStringEntry), CS.BaseCurrencyDp);

                // A null or empty balance leaves the prompt without an initial value.
                if (!string.IsNullOrEmpty(tillStartingBalance))
                {
                    amountRequest.InitialValue = Convert.ToDecimal(tillStartingBalance);
                }

                #endregion Create Request Dialog

                #region Run Request Dialog

                if (!OP.RunRequest(amountRequest))
                {
                    return CommandResult.Cancelled;
                }

                #endregion

                // The amount is sent as the decimal's string form. This result is what the command
                // returns, since the result of the EndCMSession check in finally is discarded.
                cmdResult = CmCheck(OP.CashManagement.SetTillStartingBalance(receptacleId, amountRequest.Value.ToString()));
            }
            finally
            {
                CmCheck(OP.CashManagement.EndCMSession());
            }

            return cmdResult;
        }

        #endregion

        #region Get Drawer Id

        private CommandResult GetDrawerId(DbEmployee empl, out int drawerId)
        {
            // Zero is the out value on every failure path.
            drawerId = 0;

            // With the AssignCashDrawer privilege the user is prompted for a drawer number, and
            // the employee id from that prompt is ignored. Otherwise the employee's own assignment
            // is used, where 0 means none is assigned.
            if (CS.EmplSession.RolePrivileges.AssignCashDrawer)
            {
                //The employee has authority to do this command.
                EmployeeID dummy;
                CommandResult cmdResult = UnassignCashDrawer.GetDrawerNumber
                    (OP, ETitlesIds.ADJ_STARTING_AMT_TILL, out drawerId, out dummy);

                if (cmdResult.IsFailed)
                {
                    return cmdResult;
                }
            }
            else
            {
                drawerId = CashDrawers.GetMyCashDrawerAssignment(OP, empl);
                if (drawerId == 0)
                {
                    return new CommandResult(EErrorIds.NEED_AUTH_TO_POST_IN);
                }
            }
            return CommandResult.Success;
        }
        #endregion
    }
}
