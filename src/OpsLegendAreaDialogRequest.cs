/*
 * Names the legend area dialog's resource and template. ProcessCommand answers Success to every
 * command and never closes the request, and Initialize and Shutdown do nothing.
 */
namespace Elmetor.Ops
{
    using Elmetor.Ops.TableManagement;

    public class OpsLegendAreaDialogRequest : OpsRequest, ICommandProcessor
    {
        


        public OpsLegendAreaDialogRequest()
        {
            this.RequestType = OpsRequestType.LegendAreaDialog;
            this.ResourceName = "LegendAreaDialog";
            this.TemplateName = "Request.LegendAreaDialog";
            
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
