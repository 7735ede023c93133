/*
 * Shows a translated error message as a dialog that either DialogOk or DialogCancel dismisses. The
 * request is marked not cacheable, and any other command goes to the common handler with false as
 * an extra argument. TranslatableErrorText must be set before ErrorText or the auto-test string is
 * read.
 */
using System;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class OpsErrorRequest : OpsRequest, ICommandProcessor
    {
        public ITranslatableString TranslatableErrorText;

        public OpsErrorRequest()
        {
            RequestType = OpsRequestType.Error;
            ResourceName = "ErrorDialog";
            TemplateName = "Request.Error";
        }

        /// <summary>
        /// Always false, so the request is not cached.
        /// </summary>
        public override bool IsCacheable
        {
            get
            {
                return false;
            }
        }

        public string ErrorText
        {
            get
            {
                return TranslatableErrorText.GetString(base.LanguageId);
            }
        }

        #region ICommandProcessor members
        void ICommandProcessor.Initialize() { }

        void ICommandProcessor.Shutdown() { }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.DialogOk || command.Command == OpsCommandType.DialogCancel)
                this.OpsContext.CloseCurrentRequest();
            else base.HandleCommonCommands(command, false);
            return CommandResult.Success;
        }
        #endregion

        public override string ToAutoTestRaisingString()
        {
            // The auto-test string carries the translated error text.
            return String.Format("Request {0}: {1}", RequestType, ErrorText);
        }
    }

}
