/*
 * A plain employee picker with fingerprint reading turned off and its Done and Edit buttons
 * relabelled. EditEmployee in the tip-tracking request uses it to choose the new tip owner. It
 * reads the result from Success and SelectedEmployee.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore;

using System.Windows.Forms;
using Elmetor.PosCore.Common.Classes;


namespace Elmetor.Ops
{
    public class OpsEmployeeOkCancelRequest : OpsEmployeeRequest
    {
        public OpsEmployeeOkCancelRequest(TranslatedText tt)
            : base(tt)
        {
            ShowFingerPrintRead = false;
            // The single-argument constructor always shows all assigned revenue centers. The
            // two-argument form takes the setting from the caller.
            _ShowAllAssignedRVC = true;
        }

        public OpsEmployeeOkCancelRequest(TranslatedText tt, bool showAllAssignedRVC)
            : base(tt, showAllAssignedRVC)
        {
            ShowFingerPrintRead = false;
            _ShowAllAssignedRVC = showAllAssignedRVC;
        }

        // Initialize All External Text
        protected override void InitTranslatableContent()
        {
            base.InitTranslatableContent();
            _Done = new TransTextString(OpsText.EPMCTEXTIds.SCRN_TIML_ELPSD_BUTTON, _TranslatedText);
            _Edit = new TransTextString(OpsText.EPMCTEXTIds.SCRN_TIML_TOTALS_BUTTON, _TranslatedText);
        }
    }
}
