/*
 * Shows a plain titled text dialog: the constructor picks the TextDialog resource and Request.Text
 * template, callers fill Title and Text, and only an Ok command closes the request, while every
 * other command goes to the shared handler and Success is always returned.
 */
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class OpsTextRequest : OpsRequest, ICommandProcessor
    {
        public OpsTextRequest()
        {
            RequestType = OpsRequestType.Text;
            ResourceName = "TextDialog";
            TemplateName = "Request.Text";
        }

        public string Title { get; internal set; }

        public string Text { get; set; }

        #region ICommandProcessor Members

        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.DialogOk)
            {
                OpsContext.CloseCurrentRequest();
            }
            else
                HandleCommonCommands(command);

            return CommandResult.Success;
        }

        #endregion
    }
}
