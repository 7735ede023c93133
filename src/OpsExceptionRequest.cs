/*
 * Shows an exception dialog on the standard or handheld resource and closes on DialogOk or
 * DialogCancel, passing other commands to the common handler. The caller fills in the Exception,
 * Message and StackTrace properties. Nothing here derives Message or StackTrace from Exception.
 */
using System;

namespace Elmetor.Ops
{
    public class OpsExceptionRequest : OpsRequest, ICommandProcessor
    {
        public OpsExceptionRequest()
        {
            RequestType = OpsRequestType.Exception;
            ResourceName = "ExceptionDialog";
            if (OpsProcessor.IsHandheldStatic)
            {
                ResourceName = "HHTDialogs.HHTExceptionDialog";
            }
            TemplateName = "Request.Exception";
        }

        /// <summary>
        /// These are plain properties that the caller fills; this class sets none of them.
        /// </summary>
        public Exception Exception { get; set; }

        public String Message { get; set; }

        public String StackTrace { get; set; }


        #region ICommandProcessor members
        void ICommandProcessor.Initialize() { }

        void ICommandProcessor.Shutdown() { }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.DialogOk || command.Command == OpsCommandType.DialogCancel)
                this.OpsContext.CloseCurrentRequest();
            else base.HandleCommonCommands(command);
            return CommandResult.Success;
        }
        #endregion

        public override string ToAutoTestRaisingString()
        {
            // The auto-test string puts the message and the stack trace on separate lines.
            return String.Format("Request {0}: {1}\n{2}", RequestType, Message, StackTrace);
        }
    }

}
