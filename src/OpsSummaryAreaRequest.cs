/*
 * Backs the summary area dialog. It records whether the dialog was opened from the reservation
 * list and a true/false status for each GMSField. ProcessCommand closes the request on OK or
 * cancel, setting DialogResult to match, and passes any other command to HandleCommonCommands.
 */
using Elmetor.PosCore.Common.Classes;
using System.Collections.Generic;
using Elmetor.Ops.TableManagement;

namespace Elmetor.Ops
{
	public class OpsSummaryAreaRequest : OpsRequest, ICommandProcessor
	{

		public bool DialogResult;
		public bool FromReservationList;
		/// <summary>
		/// The dictionary starts empty, so a field with no entry has no status recorded.
		/// </summary>
		public Dictionary<GMSField, bool> SummaryItemStatus = new Dictionary<GMSField, bool>();

		public OpsSummaryAreaRequest(TranslatedText tt)
		{
			this.RequestType = OpsRequestType.SummaryArea;
			this.ResourceName = "TableManagementDialog.SummaryAreaDialog";
			this.TemplateName = "Request.SummaryArea";

		}
			
		public void Initialize()
		{
		}

		public void Shutdown()
		{
		}
		public CommandResult ProcessCommand(OpsCommand command)
		{
			// DialogResult is reset to true for each command, so only a cancel leaves it false.
			DialogResult = true;
            CommandResult result = CommandResult.Success;
 
            if (command.Command == OpsCommandType.DialogCancel)
            {
                DialogResult = false;
                result = CommandResult.Cancelled;
                OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                DialogResult = true;
                // As in the PIN dialog, OK returns Success here, so the return value alone
                // separates OK from cancel.
                result = CommandResult.Success;
                OpsContext.CloseCurrentRequest();
            }
            else
            {
                HandleCommonCommands(command);
            }
 
            return result;
        }
    }

}
