/*
 * Lists checks with unresolved order device print alerts and lets the user drill into one. GetData
 * groups the processor's alerts by IdentStr into one FailedOrderDevicePrintData per check.
 * RunRequestAndCheckUserResponse shows those records and returns the selection, which DoCommand
 * queues as the Data of a ShowCheckItemsFailedToPrintOnOrderDevice command. That command can queue
 * this list again, so the two handlers alternate until the user cancels or no alerts remain.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common.Classes;
using System.Collections.Generic;
using System.Linq;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ShowChecksFailedToPrintOnOrderDeviceUtils
    {
        /// <summary>
        /// A false dialog result and a missing selection both yield Cancelled with alert left null.
        /// Only an actual selection sets alert and returns Success.
        /// </summary>
        internal static CommandResult RunRequestAndCheckUserResponse(OpsProcessor OP, ETitlesIds titleId, out object alert)
        {
            alert = null;

            var req = new OpsChecksPrintFailedToOrderDeviceRequest(OP.Text);

            req.SetTitle(titleId);

            req.CheckList = ShowChecksFailedToPrintOnOrderDevice.GetData(OP);
                        
            if (!OP.RunRequest(req))
            {
                return CommandResult.Cancelled;
            }

            if (req.SelectedCheck == null)
            {
                return CommandResult.Cancelled;
            }

            alert = req.SelectedCheck;
            return CommandResult.Success;
        }

        /// <summary>
        /// Shows the alert items of one check, with its check number added to the title. The dialog
        /// outcome only decides between Cancelled and Success.
        /// </summary>
        internal static CommandResult RunItemsRequestAndCheckUserResponse(OpsProcessor OP, ETitlesIds titleId, FailedOrderDevicePrintData data)
        {
            var req = new OpsChecksItemsFailedToPrintRequest(OP.Text);

            req.SetTitle(titleId, data.CheckNumber);
            req.ItemsList = data;

            if (!OP.RunRequest(req))
            {
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }
    }

    /// <summary>
    /// One row of the check list: display fields taken from the check's first alert, plus every
    /// alert for that check.
    /// </summary>
    public class FailedOrderDevicePrintData
    {
        public string CheckNumber;
        public string CheckName;
        public string EmployeeName;
        public string CheckTime;
        public string OrderDeviceNames;
        public List<AlertData> AlertDataList;
    }

    internal class ShowChecksFailedToPrintOnOrderDevice : Elmetor.Ops.CommandHandlers.CommandHandlerBase
    {
        #region Overrides

        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Show Checks Failed To Print On Order Device");
            CommandResult cr = DoCommand(logger);
            logger.End(cr);
            return cr;
        }

        #endregion

        /// <summary>
        /// The command to show a list of checks which have print failures
        /// </summary>
        /// <param name="logger"></param>
        /// <returns></returns>
        protected CommandResult DoCommand(CLogger logger)
        {
            CommandResult r = CommandResult.Success;

            logger.UserWait();

            object alert = null;
            // On Success, the chosen check's data is queued for the items view rather than shown
            // from within this command.
            r = ShowChecksFailedToPrintOnOrderDeviceUtils.RunRequestAndCheckUserResponse(OP, ETitlesIds.CHECK_PRINT_FAILED_ON_ORDER_DEVICE, out alert);

            logger.EndUserWait();

            if (r.IsSuccess && alert != null)
            {
                OpsCommand ready = new OpsCommand(OpsCommandType.ShowCheckItemsFailedToPrintOnOrderDevice);
                ready.Data = alert;
                OP.OpsContext.QueueCommand(ready);
            }

            // Like the items view, this handler returns Success even when the user cancels.
            return CommandResult.Success;
        }

        public static List<FailedOrderDevicePrintData> GetData(OpsProcessor OP)
        {
            // Only order-device alerts that are not Resolved are considered. Distinct on IdentStr
            // then yields one entry per check.
            List<AlertData> alertsList = OP.OpsContext.AlertContext.Alerts.FindAll(x => x.AlertType == AlertType.OrderDevice && x.AlertState != AlertState.Resolved);
            var checkGuidList = alertsList.Select(x => x.IdentStr).Distinct();

            var checkList = new List<FailedOrderDevicePrintData>();

            foreach (string checkGuid in checkGuidList)
            {
                var checkAlert = new FailedOrderDevicePrintData();
                checkAlert.AlertDataList = alertsList.FindAll(x => x.IdentStr == checkGuid);

                if (checkAlert.AlertDataList.Count > 0)
                {
                    // Check number, employee name and time come from the first alert for the
                    // check. The time is converted to local time and formatted with the general
                    // "G" pattern of the current culture.
                    checkAlert.CheckNumber = checkAlert.AlertDataList[0].IdentNum.ToString();
                    checkAlert.EmployeeName = checkAlert.AlertDataList[0].Name;
                    checkAlert.CheckTime = checkAlert.AlertDataList[0].AlertTime.ToLocalTime().ToString("G");                    

                    // Device names are deduplicated and joined with ", ". For example, alert texts
                    // Grill, Grill and Bar give "Grill, Bar".
                    var odList = checkAlert.AlertDataList.Select(x => x.Text).Distinct().ToList();
                    for (int i = 0; i < odList.Count; i++)
                    {
                        checkAlert.OrderDeviceNames += odList[i];

                        if (i < odList.Count - 1)
                        {
                            checkAlert.OrderDeviceNames += ", ";
                        }
                    }

                    checkList.Add(checkAlert);
                }
            }

            return checkList;
        }        
    }
}
