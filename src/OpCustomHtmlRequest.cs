/*
 * Carries HTML, a JS function name and an argument for a custom HTML dialog, and captures what the
 * dialog sends back. On a DialogExit command it closes the current request and then stores the
 * command's data in Response. Every other command is ignored and still returns Success.
 */
using Elmetor.TableManagement.Common;


namespace Elmetor.Ops
{
    public class OpCustomHtmlRequest : OpsRequest,ICommandProcessor
    {
        public OpCustomHtmlRequest()
        {
            this.RequestType = OpsRequestType.CustomHtmlRequest;
        }
     
        public string HTML { get; set; }
        public string JsFunction { get; set; }
        public object Argument { get; set; }
        public object Response { get; set; }
        public CommandResult ProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.DialogExit)
            {
                OpsContext.CloseCurrentRequest();
                this.Response = command.Data;
            }

            return CommandResult.Success;
        }

		public void Initialize()
		{
		}

		public void Shutdown()
		{
		}
	}
}
