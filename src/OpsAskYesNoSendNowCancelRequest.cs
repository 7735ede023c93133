/*
 * Models a four-choice dialog that asks a question, also shows fire-time text, and records which
 * of four dialog commands closed it. ProcessCommand maps DialogOk, DialogNo, DialogCancel and
 * DialogExit to YES, NO, CANCEL and SENDNOW in result, then closes the current request. All other
 * commands go to the common handler. Both text properties translate into the request's language
 * when read.
 */
using System;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class OpsAskYesNoSendNowCancelRequest : OpsRequest, ICommandProcessor
    {
        public ITranslatableString TranslatableFireTimeText;
        public ITranslatableString TranslatableQuestion;
        /// <summary>
        /// result stays YES unless one of the four dialog commands arrives.
        /// </summary>
        public Result result = Result.YES;

        public OpsAskYesNoSendNowCancelRequest()
        {
            RequestType = OpsRequestType.AskYesNoSendNowCancel;
            ResourceName = "AskYesNoSendNowCancelDialog";
            // Unlike the yes/no dialog, this switches to the handheld resource on every handheld
            // platform.
            if (OpsProcessor.IsHandheldStatic)
            {
                ResourceName = "HHTDialogs.HHTAskYesNoSendNowCancelDialog";
            }
            TemplateName = "Request.AskYesNoSendNowCancelDialog";
        }

        /// <summary>
        /// TranslatableFireTimeText must be set before this is read; there is no null check.
        /// </summary>
        public String FireTimeText
        {
            get
            {
                return TranslatableFireTimeText.GetString(this.LanguageId);
            }
        }

        public String Question
        {
            get
            {
                return TranslatableQuestion.GetString(this.LanguageId);
            }
        }


        public Boolean EnableSendNow { get; set; }


        #region ICommandProcessor members
        void ICommandProcessor.Initialize() { }

        void ICommandProcessor.Shutdown() { }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.DialogOk)
            {
                result = Result.YES;
                this.OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogNo)
            {
                result = Result.NO;
                this.OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                result = Result.CANCEL;
                this.OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogExit)
            {
                // DialogExit is the command that carries the send-now choice.
                result = Result.SENDNOW;
                this.OpsContext.CloseCurrentRequest();
            }
            else HandleCommonCommands(command);
            return CommandResult.Success;
        }
        #endregion

        public override string ToAutoTestRaisingString()
        {
            return String.Format("Request {0}: {1}", RequestType, Question);
        }
    }
}
