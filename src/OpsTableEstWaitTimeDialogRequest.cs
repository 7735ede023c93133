/*
 * Sets up the estimated wait time dialog and assigns OpsContext in its own constructor rather than
 * through a base constructor. Every command gets Success, and no action is taken.
 */
namespace Elmetor.Ops
{
    public class OpsTableEstWaitTimeDialogRequest : OpsRequest,ICommandProcessor
    {

		public OpsTableEstWaitTimeDialogRequest(OpsContext opsContext)
        {
            this.RequestType = OpsRequestType.TableEstWaitTimeDialog;
            this.ResourceName = "TableEstWaitTimeDialog";
            this.TemplateName = "Request.TableEstWaitTimeDialog";
			this.OpsContext = opsContext;
        }

		public void Initialize()
		{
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
