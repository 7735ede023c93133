/*
 * Describes a cash drawer closure detection dialog: which drawer it concerns and the prompt text
 * to show. Both properties only wrap their fields, and ProcessCommand accepts every command with
 * Success without closing the request.
 */
namespace Elmetor.Ops
{
    public class OpsCashDrawerClosureDetectionRequest : OpsRequest, ICommandProcessor
    {
        /// <summary>
        /// The drawer number starts at -1 and the prompt starts as an empty string; nothing in this
        /// class checks either value.
        /// </summary>
        private int m_cashDrawerNumber = -1;
        private string m_closeDrawerPrompt = "";

        public OpsCashDrawerClosureDetectionRequest()
        {
            this.RequestType = OpsRequestType.CashDrawerClosureDetection;
            this.ResourceName = "CashDrawerClosureDetectionDialog";
            this.TemplateName = "Request.CashDrawerClosureDetection";
        }

        public int CashDrawerNumber
        {
            get
            {
                return this.m_cashDrawerNumber;
            }
            set
            {
                this.m_cashDrawerNumber = value;
            }
        }

        public string CloseDrawerPrompt
        {
            get
            {
                return this.m_closeDrawerPrompt;
            }
            set
            {
                this.m_closeDrawerPrompt = value;
            }
        }

		public void Initialize()
		{
		}

		public void Shutdown()
		{
		}

		public CommandResult ProcessCommand(OpsCommand command)
		{
			return CommandResult.Success;
		}
    }
}
