using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using System.Collections.Generic;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Command handler for the EmployeeTraining command
    /// </summary>
    internal class EmployeeTraining : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// Tests if the command can run.  Only called when needed i.e., for regular commands and if this class sets (via ContextFilterMethod)
        /// to AllowedWhenCmdContextFilter otherwise.
        /// </summary>
        /// <returns>Result should be CommandResult.Success if the command state is valid</returns>
        protected override CommandResult AllowCommand()
        {
            // Training status can only change while no transaction has begun.
            return TestState(TestTransNotBegun);
        }

        /// <summary>
        /// Displays the Employee Training dialog.
        /// </summary>
        /// <returns>The result of running the command</returns>
        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Toggle Employee Training Flag");
            CommandResult clockInResult = DoCommand(logger);
            // End logger.
            logger.End(clockInResult);

            return clockInResult;
        }

        protected CommandResult DoCommand(CLogger logger)
        {
            // Check Employee Class Privilege
            if (!CS.EmplSession.RolePrivileges.RunPmc || !CS.EmplSession.RolePrivileges.ChangeEmplTrainingStatus)
            {
                return new CommandResult(EErrorIds.PrivilegeViolation);
            }

            // Notify communication problem if applicable.
            OP.OfflineState.DoNagMessage(this);


            // The nag message is shown first, then the offline state decides whether the operation
            // may continue.
            CommandResult rslt = OP.OfflineState.IsNewOperationAllowed(this);
            if (rslt.IsFailed)
            {
                return rslt;
            }

            OpsEmployeeTrainingRequest trainingkRequest = new OpsEmployeeTrainingRequest(OP.Text);
            trainingkRequest.EmployeeList.PopulateRevenueCenters(OP);

            // Every employee is listed, each tagged with the revenue centers of this workstation.
            List<DbEmployee> allEmployeesList = DS.ReadAllEmployees();
            for (int i = 0; i < allEmployeesList.Count; i++)
            {
                TrainingEmployeeInfo trainingEmployeeInfo = new TrainingEmployeeInfo(allEmployeesList[i], DS, OP.CurrentLangId);
                trainingEmployeeInfo.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);
                trainingkRequest.EmployeeList.Add(trainingEmployeeInfo);
            }
            trainingkRequest.EmployeeList.SortOrder = TrainingEmployeeInfoListSortOrder.LastName;

            OP.RunRequest(logger, trainingkRequest);
            // A cancelled dialog posts nothing.
            if (!trainingkRequest.Success)
            {
                // User cancelled request.
                return CommandResult.Cancelled;
            }

            //update Training status for the changed employees
            foreach (TrainingEmployeeInfo employee in trainingkRequest.EmployeeList)
            {
                // Only employees toggled in the dialog are posted, one update each.
                if (employee.IsChanged)
                {
                    // The record's Training flag is set in memory before posting, so a failed
                    // update still leaves it changed.
                    DbEmployee employeeToChange = employee.m_emplDef;
                    employeeToChange.Training = employee.TrainingMode;

                    if (employeeToChange == null)
                    {
                        return CommandResult.Cancelled;
                    }

                    logger = new CLogger("Toggle Employee Training");
                    rslt = Posting.Update.UpdateEmpTrainingStatus(OP, employeeToChange, CS);
                    // The first failed update stops the loop; employees already posted stay
                    // updated.
                    if (rslt.IsFailed)
                    {
                        return rslt;
                    }
                    // Record end of toggle employee.
                    logger.End();
                }
            }
            return CommandResult.Success;
        }
    }
}
