/*
 * Shows a system information dialog, on the handheld resource on handheld devices, that closes on
 * DialogOk or DialogCancel. The request holds no data of its own, and all other commands go to the
 * common handler.
 */
namespace Elmetor.Ops
{
    public class OpsSystemInformationRequest : OpsRequest, ICommandProcessor
    {
        public OpsSystemInformationRequest()
        {
            RequestType = OpsRequestType.SystemInformation;
            ResourceName = "SystemInformationDialog";

            if (OpsProcessor.IsHandheldStatic)
            {
                ResourceName = "HHTDialogs.HHTSystemInformationDialog";
            }
            TemplateName = "Request.SystemInformation";
        }

        #region ICommandProcessor members
        void ICommandProcessor.Initialize() { }

        void ICommandProcessor.Shutdown() { }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {            
            // Either dialog button simply closes the request; no answer is recorded.
            if (command.Command == OpsCommandType.DialogOk || command.Command == OpsCommandType.DialogCancel)
                this.OpsContext.CloseCurrentRequest();
            else HandleCommonCommands(command);
            return CommandResult.Success;
        }
        #endregion
    }

}
