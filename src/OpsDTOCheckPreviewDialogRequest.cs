/*
 * Creates the delivery and takeout check preview dialog. It registers the preview template and
 * resource, exposes the given CheckSummaryData as the request's Data and uses a translated
 * check-preview title.
 */
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.DTO;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Text;


namespace Elmetor.Ops
{
    public	class OpsDTOCheckPreviewDialogRequest : OpsCustomRequest
    {
        public bool DialogResult = false;

	    public OpsDTOCheckPreviewDialogRequest(CheckSummaryData csd, TranslatedText tt)
	        : base("DTOCheckPreviewDialog", null, null, null, null)
	    {
            var cr = new CustomRequest();

            RequestType = OpsRequestType.CheckPreview;
            TemplateName = "Request.DTOCheckPreviewDialog";
            ResourceName = "DTOCheckPreviewDialog";
            DataPropertyName = "????";
            Data = csd;

            TranslatableTitle = new TransTextString(OpsText.EDTOCheckPreviewIds.CheckPreviewTitle, tt);
	    }


        /// <summary>
        /// Only forwards to the base closing logic; no extra cleanup happens here.
        /// </summary>
        protected override void CloseCurrentRequest()
        {
            base.CloseCurrentRequest();
        }
    }


    
}
