/*
 * Models a two-button question dialog whose answer is exposed both as the Yes flag and as the
 * result enum. The constructor picks a handheld dialog resource on handheld devices, except on one
 * listed platform, and shows both buttons. DialogOk and DialogCancel set the answer and close the
 * request. Timer commands can also close it: once the AutoDismissalTickCount deadline passes, or,
 * while a print job GUID is set, once that print session completes, is cancelled or fails.
 * Subclasses relabel the buttons by overriding GetDialogButtonId, which NoText calls.
 */
using System;
using Elmetor.PosCore.Text;
using SimphonyUtilities.CPCPlatform;

namespace Elmetor.Ops
{
    public class OpsAskYesNoRequest : OpsRequest, ICommandProcessor
    {
        public ITranslatableString TranslatableQuestion;
        public Result result = Result.YES;
        public OpsAskYesNoRequest()
        {
            RequestType = OpsRequestType.AskYesNo;
            ResourceName = "AskYesNoDialog";
            ShowYes = true;
            ShowNo = true;
            // On handhelds the HHT dialog is used, but the Handheld2120_Itorix target keeps the
            // standard AskYesNoDialog resource.
            if (OpsProcessor.IsHandheldStatic && SimphonyEnvironment.CPCPlatform.TargetPlatform != ETargetPlatform.Handheld2120_Itorix)
            {
                 ResourceName = "HHTDialogs.HHTAskYesNoDialog";
            }
            TemplateName = "Request.AskYesNo";
            // NoTextDialogId defaults to the plain No text id, and NoText passes it through
            // GetDialogButtonId so that subclasses can relabel it.
            NoTextDialogId = OpsText.EDialogIds.No;
        }

        public String Question
        {
            get
            {
                return TranslatableQuestion.GetString(base.LanguageId);
            }
        }

        public Boolean Yes { get; set; }

        /// <summary>
        /// This holds an absolute Environment.TickCount value, not a duration; 0 turns off both the
        /// timeout and the print-status polling below.
        /// </summary>
        public int AutoDismissalTickCount { get; set; }

        public OpsText.EDialogIds NoTextDialogId { get; set; }

        public String NoText
        {
            get
            {
                // Looks up the translated text for the (possibly remapped) No id in the request's
                // language.
                return this.OpsContext.OpsProcessor.Text.GetString(this.GetDialogButtonId(this.NoTextDialogId), base.LanguageId);
            }
        }

        public Boolean ShowYes { get; set; }
        public Boolean ShowNo { get; set; }

        public string printJobGuid { get; set; }

        #region ICommandProcessor members
        void ICommandProcessor.Initialize() { }

        void ICommandProcessor.Shutdown() { }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.DialogOk)
            {
                Yes = true;
                result = Result.YES;
                this.OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                Yes = false;
                result = Result.NO;
                this.OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.Timer)
            {
                // Print-status polling sits inside this check, so a printJobGuid is only watched
                // when an auto-dismissal deadline is also set.
                if (AutoDismissalTickCount != 0)
                {
                    // For example, with the deadline set to the tick count at creation plus 5000,
                    // the first Timer command more than 5 seconds later closes the dialog.
                    if (Environment.TickCount > AutoDismissalTickCount)
                    {
                        // The timer paths set only Yes to false and leave result at its prior
                        // value, which is YES by default; callers that can time out should read
                        // Yes.
                        Yes = false;
                        this.OpsContext.CloseCurrentRequest();
                    }
                    if (!string.IsNullOrEmpty(printJobGuid))
                    {
                        Printing.ESessionStatus printerStatus = PosCore.Printing.PrintManager.GetPrinterStatus(printJobGuid);

                        // A completed, cancelled or failed print session closes the dialog in the
                        // same way; any other status keeps it open until the next Timer command.
                        if (printerStatus == Printing.ESessionStatus.COMPLETED)
                        {
                            Yes = false;
                            this.OpsContext.CloseCurrentRequest();
                        }
                        else if (printerStatus == Printing.ESessionStatus.CANCELLED || printerStatus == Printing.ESessionStatus.FAILED_PRINTING)
                        {
                            Yes = false;
                            this.OpsContext.CloseCurrentRequest();
                        }
                    }
                }
            }
            else HandleCommonCommands(command);
            // Every command reports Success, whether or not it was handled here.
            return CommandResult.Success;
        }
        #endregion

        public override string ToAutoTestRaisingString()
        {
            return String.Format("Request {0}: {1}", RequestType, Question);
        }
    }

}
