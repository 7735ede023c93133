/*
 * Models a dialog that asks the user to confirm one check. The constructor stores the check
 * summary and text source, builds the title, then builds the column-header strings. The header and
 * check properties are read by the view bound through the resource and template names.
 * ProcessCommand records the user's answer in DialogResult, closes the request on Ok or Cancel,
 * and passes any other command to the shared handler.
 */
using System.Text;

using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class OpsCheckConfirmationRequest : OpsRequest, ICommandProcessor
    {
        /// <summary>
        /// Reset to true at the start of every ProcessCommand call; only a Cancel command leaves it
        /// false.
        /// </summary>
        public bool DialogResult;

        private TranslatedText _TranslatedText;
        private ITranslatableString _DialogTitle;
        private ITranslatableString _CheckNumberHeader;
        private ITranslatableString _TableNameHeader;
        private ITranslatableString _CheckNameHeader;
        private ITranslatableString _CheckOpenHeader;
        private ITranslatableString _AmountDueHeader;
        private ITranslatableString _EmployeeHeader;
        private ITranslatableString _CheckHoldItemHeader;
        private ITranslatableString _CheckIdHeader;

        /// <summary>
        /// Each header getter translates on every read using the current LanguageId, so a later
        /// change of LanguageId changes the returned text.
        /// </summary>
        public string Title { get { return _DialogTitle.GetString(LanguageId); } }
        public string CheckNumberHeader { get { return _CheckNumberHeader.GetString(LanguageId); } }
        public string CheckIdHeader { get { return _CheckIdHeader.GetString(LanguageId); } }
        public string CheckOpenHeader { get { return _CheckOpenHeader.GetString(LanguageId); } }
        public string AmountDueHeader { get { return _AmountDueHeader.GetString(LanguageId); } }
        public string EmployeeHeader { get { return _EmployeeHeader.GetString(LanguageId); } }

        private CheckSummaryData _SelectedCheck;
        public int CheckNumber { get { return _SelectedCheck.CheckNumber; } }
        /// <summary>
        /// The "g" format gives the culture's short date followed by short time, taken from the
        /// processor's current culture rather than the thread culture.
        /// </summary>
        public string CheckOpen { get { return _SelectedCheck.CheckOpenTime.ToString("g", OpsContext.OpsProcessor.CurrentCultureInfo.DateTimeFormat); } }
        public string AmountDue { get { return _SelectedCheck.CheckTotal; } }
        public string Employee { get { return _SelectedCheck.EmployeeName; } }

        public OpsCheckConfirmationRequest(OpsText.ETitlesIds titleId, TranslatedText tt, CheckSummaryData selectedCheck)
        {
            RequestType = OpsRequestType.CheckConfirmation;
            ResourceName = "CheckConfirmationDialog";
            TemplateName = "Request.CheckConfirmation";

            _TranslatedText = tt;
            _SelectedCheck = selectedCheck;

            _DialogTitle = new TransTextString(titleId, _TranslatedText);

            // Must run after _TranslatedText is assigned, because every header string is built
            // from it.
            InitTranslatableContent();
        }

        #region ICommandProcessor Members

        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            DialogResult = true;
            CommandResult result = CommandResult.Success;

            // Ok and Cancel both close the request; Cancel alone returns Cancelled and clears
            // DialogResult, while Ok returns Success.
            if (command.Command == OpsCommandType.DialogOk || command.Command == OpsCommandType.DialogCancel)
            {
                if (command.Command == OpsCommandType.DialogCancel)
                {
                    DialogResult = false;
                    result = CommandResult.Cancelled;
                }
                
                OpsContext.CloseCurrentRequest();
            }
            else
                HandleCommonCommands(command);

            return result;
        }

        #endregion

        private void InitTranslatableContent()
        {

            // On a handheld the check number column gets the check hold tag text instead of the
            // check number tag; the choice is made once, when the request is built.
            if (OpsProcessor.IsHandheldStatic)
            {
                _CheckNumberHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.CheckHoldTag, _TranslatedText);
            }
            else
            {
                _CheckNumberHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.CheckNumberTag, _TranslatedText);
            }
            _TableNameHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.TableNameTag, _TranslatedText);
            _CheckNameHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.CheckNameTag, _TranslatedText);
            _CheckOpenHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.CheckOpenTag, _TranslatedText);
            _AmountDueHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.AmountDueTag, _TranslatedText);
            _EmployeeHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.EmployeeTag, _TranslatedText);
            _CheckHoldItemHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.CheckHoldItemTag, _TranslatedText);
            _CheckIdHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.CheckIdTag, _TranslatedText);
        }
    }
}
