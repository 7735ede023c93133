
/*
 * Declares the employee totals dialog and passes the context to the check request base. Shutdown
 * does nothing, and ProcessCommand returns Success for every command without closing the dialog.
 */
namespace Elmetor.Ops
{
    public class EmployeeTotalsDialogRequest : OpsCheckRequest,ICommandProcessor
    {
        public EmployeeTotalsDialogRequest(OpsContext opsContext) : base(opsContext)
        {
            this.RequestType = OpsRequestType.EmployeeTotalsDialog;
            this.ResourceName = "EmployeeTotalsDialog";
            this.TemplateName = "Request.EmployeeTotalsDialog";
        }

		public void Shutdown()
		{
		}
		public CommandResult ProcessCommand(OpsCommand command)
		{
			return CommandResult.Success;
		}
	}
}
