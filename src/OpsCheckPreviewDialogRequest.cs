/*
 * Wraps a check summary list in a custom request that opens the check preview dialog. The
 * constructor sets the request type, template and resource names and stores the list as the
 * request's data, and closing defers entirely to the base class.
 */
using Elmetor.Ops.Input;

namespace Elmetor.Ops
{
	public class OpsCheckPreviewDialogRequest : OpsCustomRequest
	{
	    #region Public

        public bool DialogResult;

        public OpsCheckPreviewDialogRequest(CheckSummaryList CheckList)
            : base("CheckPreviewDialog", null, null, null, null)
        {

            CustomRequest Req = new CustomRequest();

            RequestType = OpsRequestType.CheckPreview;
            TemplateName = "Request.CheckPreviewDialog";
            ResourceName = "CheckPreviewDialog";
            DataPropertyName = "????";
            Data = CheckList;
            

        }

		#endregion

        #region Overrides

        protected override void CloseCurrentRequest()
        {
            base.CloseCurrentRequest();
        }

        #endregion

	}
}
