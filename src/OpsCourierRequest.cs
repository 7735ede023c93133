/*
 * Extends the employee selection dialog to pick a courier. The constructor fills a two-entry list
 * of translated courier filters and selects the first. The overridden text setup swaps the Done
 * and Edit labels for command texts and adds a remove-courier label. A RemoveCourier command asks
 * for confirmation and, on Yes, closes the request with RemoveCourierFlag set; every other command
 * goes to the employee dialog logic.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class OpsCourierRequest : OpsEmployeeRequest
    {

        private bool _showRemoveCourier;
        private ITranslatableString _removeCourierText;

        /// <summary>
        /// The base call turns off the all-assigned-RVC option and marks the request as a courier
        /// assignment.
        /// </summary>
        public OpsCourierRequest(TranslatedText tt, int langId) : base(tt, false, true)
        {
            InitTranslatableContent();
            // LanguageId is set before the filter texts are resolved below, so they come out in
            // langId.
            LanguageId = langId;
            EmployeeList.CourierFilters = new List<String>();
            EmployeeList.CourierFilters.Add(new TransTextString(OpsText.EDialogIds.CourierFilter, tt).GetString(LanguageId));
            EmployeeList.CourierFilters.Add(new TransTextString(OpsText.EDialogIds.ExcludedCourierFilter, tt).GetString(LanguageId));
            EmployeeList.Filter.CourierFilter = EmployeeList.CourierFilters[0];
        }

        public bool ShowRemoveCourier{ 
            get{
                return _showRemoveCourier;
            } 
            set{
                _showRemoveCourier = value;
            }
        }
        
        public string RemoveCourierText { get { return _removeCourierText.GetString(LanguageId); } }

        public bool ShowCourierFilter{get;set;}

        public bool RemoveCourierFlag { get; private set; }


        #region ITranslatableContent Members

        /// <summary>
        /// Being virtual, this override already runs once from the base constructor; it replaces
        /// the base Done and Edit key texts with the command texts.
        /// </summary>
        protected override void InitTranslatableContent()
        {
            base.InitTranslatableContent();

            _Done = new TransTextString(OpsText.EPMCTEXTIds.DoneCommand, _TranslatedText);
            _Edit = new TransTextString(OpsText.EPMCTEXTIds.EditCommand, _TranslatedText);
            _removeCourierText = new TransTextString(OpsText.EDeliveryTakeoutDialogIds.RemoveCourierOption, _TranslatedText);
        }

        #endregion

        protected override CommandResult OnProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.RemoveCourier)
            {
                // A No answer returns Cancelled and leaves the request open.
                if (OpsContext.OpsProcessor.AskYesNoQuestion(OpsText.EDeliveryTakeoutDialogIds.RemoveCourierMessage) == Elmetor.Ops.Result.YES)
                {
                    Success = true;
                    RemoveCourierFlag = true;
                    CloseCurrentRequest();
                }
                else return CommandResult.Cancelled;
            }
            else return base.OnProcessCommand(command);
            return CommandResult.Success;
        }
    }
}
