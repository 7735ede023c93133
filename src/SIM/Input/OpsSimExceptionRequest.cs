/*
 * Represents a request that shows a SIM exception dialog and closes once the user answers it. The
 * constructor chooses the dialog resource, and ProcessCommand closes the current request on either
 * OK or Cancel. Callers fill Exception, Details and StackTrace, and the last two also make up the
 * auto-test text.
 */
using System;

namespace Elmetor.Ops.SIM.Input
{
    public class OpsSimExceptionRequest : OpsEntryRequest, ICommandProcessor
    {
        #region Constructor
        public OpsSimExceptionRequest()
            : base()
        {
            this.ResourceName = "SimExceptionDialog";
            this.TemplateName = @"Request.SimException";

            if (OpsProcessor.IsHandheldStatic)
            {
                // Handheld mode swaps only the resource; the template name stays the same.
                this.ResourceName = "HHTDialogs.HHTSimExceptionDialog";
            }

            this.RequestType = OpsRequestType.SimException;
        }
        #endregion

        #region Public Properties
        public Exception Exception { get; set; }
        public string Details { get; set; }
        public string StackTrace { get; set; }
        #endregion

        #region ICommandProcessor implementation
        void ICommandProcessor.Initialize() { }

        void ICommandProcessor.Shutdown() { }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.DialogOk ||
                command.Command == OpsCommandType.DialogCancel)
            {
                this.OpsContext.CloseCurrentRequest();
            }

            // Every command reports success, including ones that are ignored here.
            return CommandResult.Success;
        }
        #endregion

        public override string ToAutoTestRaisingString()
        {
            return String.Format("Request {0}: {1}\n{2}", this.RequestType, this.Details, this.StackTrace);
        }
    }
}
