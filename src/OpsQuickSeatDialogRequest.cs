/*
 * Holds the data for a quick seat dialog: a table request created as a wait list entry, the
 * initial cover count as text, and a first-number-entry flag. All three properties just read and
 * write their fields, and ProcessCommand accepts every command without acting on it.
 */
using Elmetor.PosCore.Common.Classes;
using Elmetor.TableManagement;
using Elmetor.TableManagement.Common;
using Elmetor.Ops.TableManagement;

namespace Elmetor.Ops
{
    public class OpsQuickSeatDialogRequest : OpsRequest,ICommandProcessor
    {
        private bool _firstNumberEntryData;
        /// <summary>
        /// Each instance calls the wait list factory once, before the constructor body runs;
        /// RequestDtl can replace the result later.
        /// </summary>
        private TableRequestDO data = TableManagementContext.CreateTableRequestForWaitList();
        private string _initialCoverCountData = "";

        public OpsQuickSeatDialogRequest()
        {
            this.RequestType = OpsRequestType.QuickSeatDialog;
            this.ResourceName = "TableManagementDialog.QuickSeatDialog";
            this.TemplateName = "Request.QuickSeatDialog";
            
        }

        public TableRequestDO RequestDtl
        {
            get { return data; }
            set { data = value; }
        }

        public string InitialCoverCount
        {
            get
            {
                return _initialCoverCountData;
            }
            set
            {
                _initialCoverCountData = value;
            }
        }

        public bool FirstNumberEntry
        {
            get
            {
                return _firstNumberEntryData;
            }
            set
            {
                _firstNumberEntryData = value;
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
