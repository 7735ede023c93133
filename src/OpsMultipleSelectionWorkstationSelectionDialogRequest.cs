/*
 * Adds Yes and No button captions to the multiple-selection dialog. Each is resolved on read from
 * the processor's text through GetDialogButtonId for the current LanguageId, and the No caption
 * uses the cancel-button id.
 */
using System.Collections.Generic;
using Elmetor.PosCore;

namespace Elmetor.Ops
{
    public class OpsMultipleSelectionWorkstationSelectionDialogRequest : OpsMultipleSelectionDialogRequest, ICommandProcessor
    {
        public OpsMultipleSelectionWorkstationSelectionDialogRequest (List<string> optionsList) : base (optionsList)
        {
        }

        public string YesText
        {
            get
            {
                return this.OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(OpsText.EDialogIds.YesButtonText), LanguageId);
            }
        }

        public string NoText
        {
            get
            {
                return this.OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(OpsText.EDialogIds.CancelButtonText), LanguageId);
            }
        }
    }
}
