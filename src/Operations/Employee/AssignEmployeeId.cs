/*
 * Lets the operator pick an employee from a request filled at Init and runs OpsLabor's
 * ChangeEmployeeId on that employee, showing any failure as an error.
 */
using System.Text;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.Ops.CommandHandlers;

namespace Elmetor.Ops.Operations.Employee
{
    class AssignEmployeeId : BaseOperations
    {
        private OpsLabor _OpsLabor;
        private CommandHandlerBase _CommandHandlerBase;

        public OpsEmployeeRequest Request { get; private set; }
            
        public AssignEmployeeId(OpsLabor labor, CommandHandlerBase commandHandler)
        {
            this._OpsLabor = labor;
            this._CommandHandlerBase = commandHandler;
        }

        public override string Title => this.Request.TranslatableTitle.GetString(OP.CurrentLangId);

        public override string SystemTemplate => "Operations.Employee.AssignEmployeeId";

        public override void Init()
        {
            // Title reads this request, so it has no value until Init has run.
            this.Request = new OpsEmployeeRequest(OP.Text);
            OpsLabor.PopulateEmployeeRequest(this.Request, OP);

            base.Init();
        }

        public override CommandResult HandleCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.Close)
            {
                this.Close();
            }
            else if (command.Command == OpsCommandType.Run)
            {
                if (this.Request.SelectedEmployee != null)
                {
                    // GetEmployeeInfo fills m_emplDef; if it is still null afterwards, nothing
                    // changes and no error is shown.
                    this.Request.SelectedEmployee.GetEmployeeInfo();
                    DbEmployee selectedEmployee = Request.SelectedEmployee.m_emplDef;
                    if (selectedEmployee != null)
                    {
                        CommandResult result = this._OpsLabor.ChangeEmployeeId(selectedEmployee);
                        // A failed change is shown but the page stays open, and the command
                        // returns Success either way.
                        if (!result.IsSuccess)
                        {
                            this.OP.ShowError(result);
                        }
                    }

                }

            }

            return CommandResult.Success;

        }
    }
}
