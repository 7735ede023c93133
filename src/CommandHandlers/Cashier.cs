/*
 * Handles the cashier command for the signed-in employee. With nothing keyed in, it only reports
 * the current cashier assignment. With a number keyed in, it checks state, parses the number,
 * reads the cashier record for the workstation's revenue center and checks authorization. It then
 * writes the assignment at workstation or employee level, updates the session cashier and journals
 * the change. Zero unassigns the cashier, and after any successful change the new setting is shown
 * through the same reporting path.
 */
using System;


using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.Posting;

using Elmetor.Ops.Communications;

namespace Elmetor.Ops.CommandHandlers
{
    internal class Cashier:CommandHandlerBase
    {
        /// <summary>
        /// Returning true from these three gates lets the command run with no employee, operator or
        /// transaction, which the report-only path needs. The assignment path then demands a
        /// signed-in employee itself through TestState.
        /// </summary>
        protected override bool AllowedWithNoEmployee() 
        { 
            return true; 
        }
        
        protected override bool AllowedWithNoOperator() 
        { 
            return true; 
        }
        
        protected override bool AllowedWithNoTransaction() 
        { 
            return true; 
        }
        
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }
        
        protected override CommandResult RunCommand()
        {
            // An empty keyboard buffer means the operator only wants to see the setting, so
            // nothing is changed.
            if (KeyboardData.IsEmpty) 
            {
                return ShowCurrentSetting();
            }
            else
            {
                return AssignNewCashier();
            }
        }
        
        /// <summary>
        /// Only sets OP.LastAction and always returns Success. A cashier assignment action is built
        /// when a cashier is active, otherwise an unassigned action. It reads
        /// CS.EmplSession.Cashier, so it reflects whatever the session holds at the moment it is
        /// called.
        /// </summary>
        private CommandResult ShowCurrentSetting()
        {
            if (CS.EmplSession.CashierActive)
            {
                OP.LastAction = new ActionCashierAssignment(OP.Text, CS.EmplSession.Cashier.ObjectNumber, CS.EmplSession.Cashier);
            }
            else
            {
                OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, OpsText.EActionIds.CashierUnassigned); // Cashier not assigned
            }
            
            return CommandResult.Success;
        }
        
        private CommandResult AssignNewCashier()
        {
            // An employee must be signed in and no transaction may be begun. The failed result is
            // returned as is, so the base handler reports it.
            CommandResult cmdResult = TestState(CommandHandlerBase.TestEmployeeSignedIn | 
                                                CommandHandlerBase.TestTransNotBegun);
            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }

            // The offline nag message is shown before the offline check, so the operator sees it
            // even when the operation is then refused.
            OP.OfflineState.DoNagMessage(this);
            CommandResult result = OP.OfflineState.IsNewOperationAllowed(this);
            if (result.IsFailed)
            {
                return result;
            }

            int cashierNumber;
            // A false return means the input was rejected and the error was already shown by
            // GetCashierNumber, so Cancelled is returned rather than a second error.
            if (!GetCashierNumber(out cashierNumber))
            {
                return CommandResult.Cancelled;
            }

            DbCashier newCashierAssigned;
            // Zero means unassign. An empty DbCashier stands in so that its CashierID can still be
            // passed to the local update and to the journal.
            if (cashierNumber == 0)
            {
                // Cashier null
                newCashierAssigned = new DbCashier();
            }
            else
            {
                // The lookup is limited to the workstation's revenue center. A null result is
                // split into a real read error, which carries the data store result, and a number
                // not present in this revenue center.
                newCashierAssigned = DS.ReadCashierByNum(OP.CurrentWsRvcId, cashierNumber);
                if (newCashierAssigned == null)
                {
                    // cashier not exists
                    if (!DS.LastDataStoreResult.IsObjectNotFound)
                        return new CommandResult(EErrorIds.ReadDataError, DS.LastDataStoreResult);

                    return new CommandResult(EErrorIds.CashierNotInRVC, cashierNumber);
                }
            }

            // Authorization is asked only after the number is validated, so an invalid cashier is
            // reported without an authorization prompt.
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.CashierAssignment, EAuthorizationIds.CashierAssignment))
            {
                return CommandResult.Cancelled;
            }

            // With AssignCshr set, the assignment is kept for the workstation and keyed by cashier
            // number. Otherwise it is written to the employee record using the cashier's ID and
            // the revenue center's hierarchy structure ID.
            if (CS.UwsDef.AssignCshr)
            {
                // update remote cashier assignment
                result = Update.UpdateUwsCashier(OP, cashierNumber, CS);
            }
            else
            {
                // update local cashier assignment
                result = Update.UpdateEmplCashier(OP, CS.EmplSession.Employee.EmployeeID, newCashierAssigned.CashierID, 
                        CS.RvcParm.HierStrucID, CS);
            }

            // On failure the session cashier and journal stay untouched, so the session never
            // shows an assignment that was not stored.
            if (result.IsFailed)
            {
                return result;
            }

            // inform PIF #52354
            new AppOfflineInfo(OP);

            // cashier journaling
            if (cashierNumber == 0)
            {
                // The session cashier is cleared to null rather than set to the empty record, so
                // CashierActive reads as unassigned. The empty record is still used for the
                // journal entry.
                CS.EmplSession.Cashier = null;
                OP.Journal.LogCashierJournal(newCashierAssigned, JournalType.CashierUnassign, PosCoreText.EJournalIds.CashierUnassigned);
            }
            else
            {
                CS.EmplSession.Cashier = newCashierAssigned;
                OP.Journal.LogCashierJournal(newCashierAssigned, JournalType.CashierAssign, PosCoreText.EJournalIds.CashierOverride);
            }

            // Sets LastAction to show the new assignment. Its result is ignored because it always
            // returns Success.
            ShowCurrentSetting();
            return CommandResult.Success;
        }

        /// <summary>
        /// Reads a number from 0 to 999999999 with the operator's number format and clears the
        /// buffer on both outcomes. For example, "25" sets result to 25 and returns true.
        /// Non-numeric or out-of-range input shows KeyboardData.LastReadResult as an error and
        /// returns false, leaving result at 0.
        /// </summary>
        private bool GetCashierNumber(out int result)
        {
            result = 0;
            if (KeyboardData.IsEmpty)
                return false;
            
            if (KeyboardData.Read(out result, 0, 999999999, OP.OpsNumberFormatInfo))
            {
                KeyboardData.Clear();                    
                return true;                    
            }
            else
            {
                KeyboardData.Clear();
                OP.ShowError(KeyboardData.LastReadResult);
                return false;
            }
        }
    }
}
