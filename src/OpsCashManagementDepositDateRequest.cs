/*
 * An entry request that shows up to eight dates and asks the user for a number selecting one.
 * ProcessCommand first lets the base request handle the command. On a keyboard entry it reads
 * EntryArea through ReadNumericValue with Minimum and Maximum, stores the value in selectedNumber,
 * marks the request successful and closes it. A dialog cancel closes the request without setting
 * Success.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.Admin.ClientWorkstation;
using CommandHandler;

namespace Elmetor.Ops
{
	/// <summary>
	/// This key command prompts the user for an index related to a date
    /// that has been output to the display.
	/// </summary>
	public class OpsCashManagementDepositDateRequest : OpsEntryRequest, ICommandProcessor
	{
		public OpsCashManagementDepositDateRequest()
		{
			RequestType = OpsRequestType.CashManagementDepositDate;
            ResourceName = "CashManagementDepositDate";
            TemplateName = "Request.CashManagementDepositDate";
		}

        public string TitleArea { get; set; }
        public string Date1 { get; set; }
        public string Date2 { get; set; }
        public string Date3 { get; set; }
        public string Date4 { get; set; }
        public string Date5 { get; set; }
        public string Date6 { get; set; }
        public string Date7 { get; set; }
        public string Date8 { get; set; }
        public int selectedNumber { get; set; }

		#region Implementation of ICommandProcessor

        /// <summary>
        /// Both start at -1 and are passed unchanged to ReadNumericValue as its bounds.
        /// </summary>
        public int Minimum = -1, Maximum = -1;
        
        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        public CommandResult ProcessCommand(OpsCommand command)
        {
            CommandResult result = base.OnProcessCommand(command);


            if (result.IsSuccess)
            {
                if (m_KeyboardBuffer.IsKeyboardCommand(command, true))
                {

                    // The parsed value is written into number. If reading fails, selectedNumber is
                    // left unchanged and the request stays open.
                    int number = 1;
                    if (Elmetor.Ops.UserInterface.Utility.ReadNumericValue(EntryArea, Minimum, Maximum, ref number, this.OpsContext.OpsProcessor.OpsNumberFormatInfo).IsSuccess)
                    {

                        selectedNumber = number;

                        Success = true;
                        OpsContext.CloseCurrentRequest();

                        return result;
                    }
                }
                else if (command.Command == OpsCommandType.DialogCancel)
                {
                    OpsContext.CloseCurrentRequest();
                }
            }
            return result;
        }
        #endregion
    }
}
