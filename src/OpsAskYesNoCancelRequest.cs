/*
 * Models a three-choice question dialog that records which of three dialog commands closed it,
 * plus subclasses that only relabel the button texts. ProcessCommand maps DialogOk, DialogNo and
 * DialogCancel to YES, NO and CANCEL in the result field and then closes the current request
 * through the context. Any other command goes to the shared common handler. The relabelling
 * subclasses override only GetDialogButtonId, so a caller still reads YES, NO or CANCEL even when
 * the buttons say Retry, Continue or Backup. The three two-button variants at the end derive from
 * OpsAskYesNoRequest and remap only Yes and No.
 */
using System;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class OpsAskYesNoCancelRequest : OpsRequest, ICommandProcessor
    {
        /// <summary>
        /// TranslatableQuestion must be assigned before Question or ToAutoTestRaisingString is
        /// read, because neither getter checks it for null.
        /// </summary>
        public ITranslatableString TranslatableQuestion;
        /// <summary>
        /// result starts as YES and changes only when one of the three dialog commands arrives, so
        /// it reads YES if the request ends any other way.
        /// </summary>
        public OpsAskYesNoCancelRequest.Result result = OpsAskYesNoCancelRequest.Result.YES;

        public OpsAskYesNoCancelRequest()
        {
            RequestType = OpsRequestType.AskYesNoCancel;
            ResourceName = "AskYesNoCancelDialog";
            TemplateName = "Request.AskYesNoCancelDialog";
        }

        public String Question
        {
            get
            {
                return TranslatableQuestion.GetString(this.LanguageId);
            }
        }

        #region ICommandProcessor members

        void ICommandProcessor.Initialize() { }

        void ICommandProcessor.Shutdown() { }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // Each branch sets result before CloseCurrentRequest, so the answer is already in
            // place when the request is closed.
            if (command.Command == OpsCommandType.DialogOk)
            {
                result = OpsAskYesNoCancelRequest.Result.YES;
                this.OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogNo)
            {
                result = OpsAskYesNoCancelRequest.Result.NO;
                this.OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                result = OpsAskYesNoCancelRequest.Result.CANCEL;
                this.OpsContext.CloseCurrentRequest();
            }
            else base.HandleCommonCommands(command);
            // Success is returned for every command, including those passed on to
            // HandleCommonCommands.
            return CommandResult.Success;
        }
        #endregion

        public override string ToAutoTestRaisingString()
        {
            return String.Format("Request {0}: {1}", RequestType, Question);
        }

        /// <summary>
        /// Answers are positional: YES for DialogOk, NO for DialogNo and CANCEL for DialogCancel,
        /// whatever text the subclass shows on the buttons.
        /// </summary>
        public enum Result
        {
            YES,
            NO,
            CANCEL
        };
    }

    public class OpsAskRetryCancelBackupRequest : OpsAskYesNoCancelRequest
    {
        /// <summary>
        /// Remaps the three standard ids to Retry, Cancel and Backup, so the NO answer is shown as
        /// Cancel and CANCEL as Backup; any other id passes through unchanged.
        /// </summary>
        public override OpsText.EDialogIds GetDialogButtonId(OpsText.EDialogIds id)
        {
            if (id == OpsText.EDialogIds.Yes) return OpsText.EDialogIds.Retry;
            else if (id == OpsText.EDialogIds.No) return OpsText.EDialogIds.Cancel;
            else if (id == OpsText.EDialogIds.Cancel) return OpsText.EDialogIds.Backup;
            return id;
        }
    }

    public class OpsAskContinueCancelBackupRequest : OpsAskYesNoCancelRequest
    {
        /// <summary>
        /// Same remapping as the Retry variant, except that the first button reads Continue.
        /// </summary>
        public override OpsText.EDialogIds GetDialogButtonId(OpsText.EDialogIds id)
        {
            if (id == OpsText.EDialogIds.Yes) return OpsText.EDialogIds.Continue;
            else if (id == OpsText.EDialogIds.No) return OpsText.EDialogIds.Cancel;
            else if (id == OpsText.EDialogIds.Cancel) return OpsText.EDialogIds.Backup;
            return id;
        }
    }

    /// <summary>
    /// Derives from the two-button request, so only Yes and No are remapped; for example, NoText on
    /// this request resolves No to the Cancel text.
    /// </summary>
    public class OpsAskRetryCancelRequest : OpsAskYesNoRequest
    {
        public override OpsText.EDialogIds GetDialogButtonId(OpsText.EDialogIds id)
        {
            if (id == OpsText.EDialogIds.Yes) return OpsText.EDialogIds.Retry;
            else if (id == OpsText.EDialogIds.No) return OpsText.EDialogIds.Cancel;
            return id;
        }
    }

    public class OpsAskContinueCancelRequest : OpsAskYesNoRequest
    {
        public override OpsText.EDialogIds GetDialogButtonId(OpsText.EDialogIds id)
        {
            if (id == OpsText.EDialogIds.Yes) return OpsText.EDialogIds.Continue;
            else if (id == OpsText.EDialogIds.No) return OpsText.EDialogIds.Cancel;
            return id;
        }
    }

    /// <summary>
    /// Here the second button reads Backup, and answering it still gives Yes false and result NO in
    /// the base handler.
    /// </summary>
    public class OpsAskRetryBackupRequest : OpsAskYesNoRequest
    {
        public override OpsText.EDialogIds GetDialogButtonId(OpsText.EDialogIds id)
        {
            if (id == OpsText.EDialogIds.Yes) return OpsText.EDialogIds.Retry;
            else if (id == OpsText.EDialogIds.No) return OpsText.EDialogIds.Backup;
            return id;
        }
    }

}
