using System;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.CommandHandlers
{
    internal class AssignCashDrawer : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            // Runs first, even when a check below refuses the command.
            OP.ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(true);

            // Workstation must be configured for Cash Drawers
            if (CS.UwsDef.AssignCashDrawerByWorkstation == false)
            {
                return new CommandResult(EErrorIds.CashDrawerNotAssignableOnThisWorkstation);
            }
            if (CS.UwsDef.CashDrawers == 0)
            {
                return new CommandResult(EErrorIds.NoCashDrawersConfigured);
            }
            // With cash management on, drawers are assigned elsewhere, so this command is refused.
            if (CS.RvcParm.CmParameter.EnableCashManagement)
            {
                // Setting of the Drawer not allowed if CM Profile is linked to this Employee.
                return new CommandResult(EErrorIds.CashDrawerNotAssignableOnCm);
            }

            // Cannot assign a cash drawer during a transaction
            return TestState(TestTransNotBegun);
        }

        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Assign Cash Drawer");
            CommandResult res = DoCommand();
            logger.End(res);
            return res;
        }

        private CommandResult DoCommand()
        {
            OP.OfflineState.DoNagMessage(this);
            CommandResult res = OP.OfflineState.IsNewOperationAllowed(this);
            if (res.IsFailed)
            {
                return res;
            }
            // An undocked tablet cannot assign a drawer.
            if (OP.MStation.IsUndockedTablet)
            {
                return new CommandResult(EErrorIds.CanOnlyAssignCashDrawerWhileDocked);
            }

            // Determine if drawer is already assigned
            // and assign the drawer
            EmployeeID drawer1Assignment;
            EmployeeID drawer2Assignment;
            Elmetor.Ops.Hardware.CashDrawers.GetCashDrawerAssignments(OP, out drawer1Assignment, out drawer2Assignment);

            // An employee who already holds either drawer cannot be given another one.
            if (CS.EmplSession.Employee.EmployeeID == drawer1Assignment || CS.EmplSession.Employee.EmployeeID == drawer2Assignment)
            {
                return new CommandResult(EErrorIds.YouAreAlreadyAssignedToAnUnassignedCashDrawer);
            }

            int cashDrawer;
            // Drawer 1 is filled first. Drawer 2 is used only if the workstation has more than one
            // drawer.
            if (drawer1Assignment.Valid == false)
                cashDrawer = 1;
            else if (drawer2Assignment.Valid == false && CS.UwsDef.CashDrawers > 1)
                cashDrawer = 2;
            else
                return new CommandResult(EErrorIds.AllCashDrawersAreAssigned);

            // Ask if we really want to do this
            OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, EActionIds.AssignCashDrawer, cashDrawer);
            OP.UpdateContextImmediate();
            if (!OP.AskQuestion(EConfirmIds.AssignThisCashDrawer, cashDrawer))
            {
                // The pending action display is cleared on every early exit after it has been set.
                OP.LastAction = LastAction.Clear();
                return CommandResult.Cancelled;
            }

            // Invoke the command
            DbEmployee empl = CS.EmplSession.Employee;

            CLogger logger = new CLogger("Assign Cash Drawer " + cashDrawer.ToString());
            // Skip operation for dell tablet
            if (OP.DeviceManager.IsDellTablet() == false)
            {
                // Tablets skip the update here; their assignment is saved by the next call
                // instead.
                res = Posting.Update.UpdateUwsCashDrawer(OP, cashDrawer, empl.EmployeeID, CS, false);
                if (res.IsFailed)
                {
                    OP.LastAction = LastAction.Clear();
                    return res;
                }
            }

            // Cash Drawer Assignment is captured for dell tablet
            SaveCashDrawerAssignmentsIfTablet(OP, (long)empl.EmployeeID, cashDrawer);

            // Drawer events are raised only once the assignment is recorded.
            OP.RaiseEvents(new OpsAssignCashDrawerEventArgs(cashDrawer));

            // Cash Management - open a quick till, if EM Lite is loaded.
            CmLiteOpenTill(empl, cashDrawer);

            OP.LastAction = new ActionAssignCashDrawerEmployee(OP.Text, cashDrawer, empl);
            OP.UpdateContextImmediate();

            // Open the cash drawer
            Elmetor.Ops.Hardware.CashDrawers.OpenCashDrawer(OP, cashDrawer);
            logger.End();

            // Journal
            if (res.IsSuccess)
            {
                AppOfflineInfo opsApp = new AppOfflineInfo(OP);
                OP.Journal.LogCashDrawerJournal((PosCore.Common.IAppOfflineInfo)opsApp,
                                            cashDrawer,
                                            CS.EmplSession.Employee,
                                            JournalType.CashDrawerAssignedToEmployee,
                                            EJournalIds.AssignCashDrawer);
            }

            // The Assignment of a Drawer is something we do not trust the operator to do.
            // This is a cash control procedure so there are severe consequences to the system not being able to record the drawer being CLOSED
            // We need to leverage the Compulsion processing in this case to make sure that the operator closes the drawer.
            Elmetor.Ops.Hardware.CashDrawers.CompulseCashDrawerClosure(OP, this, cashDrawer);

            return CommandResult.Success;
        }

        /// <summary>
        /// Update cash-drawer assignments captured for dell table
        /// </summary>
        private void SaveCashDrawerAssignmentsIfTablet(OpsProcessor OP, long employeeID, int cashDrawer)
        {
            // Check whether device is dell tablet
            if (OP.DeviceManager.IsDellTablet())
            {
                // Update the CashDrawer for currently IdleWorkstatiobn
                OP.MStation.UpdateCashDrawerAssignment(OP.TransactionState.PropertyParm.ObjectNumber, employeeID, cashDrawer);
            }
        }

        /// <summary>
        /// Open a Simphony Cash Management "Quick Till" if it is available.
        /// </summary>
        private void CmLiteOpenTill(DbEmployee empl, int drawerId) {
            // Nothing happens if cash management is not loaded.
            if (OP.CashManagement == null) return;

            int till = 0;
            string autoTillName = null;
            //Begin a new CM Session
            if (CmCheck(OP.CashManagement.StartCMSession(empl.IdNumber.ToString(),false)).IsSuccess) {
                // This is a new session - try to clean up after ourselves;
                try {
                    //Start the till.
                    CmCheck(OP.CashManagement.TillQuickStart(OP.UwsDef.WorkstationID.Value, drawerId, (int)empl.EmployeeID.Value, out till, out autoTillName));
                } finally {
                    //Close it down
                    CmCheck(OP.CashManagement.EndCMSession());
                }
            }
            //Save the Till association in the database
            if (till != 0)
                OP.CashManagement.SaveTillSession(till, (long)CS.RvcParm.HierStrucID, empl.EmployeeID.Value, OP.UwsDef.WorkstationID.Value, drawerId);
        }
    }  
};
