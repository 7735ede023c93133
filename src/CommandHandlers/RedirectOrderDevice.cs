/*
 * Lets an employee with order device privileges redirect an order device, clear its redirection or
 * suspend its output, with or without an open transaction. The command first checks whether
 * offline state allows a new operation. It then builds the list of order devices for every revenue
 * center. When Engage is configured, it hands that list to a separate page and ends. Otherwise it
 * loops: the user picks a device, then picks that device's new target from the devices in the same
 * revenue center. Each choice is saved in memory and posted at once, until the user backs out of
 * either list.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using System;
    using System.Collections.Generic;
    using Elmetor.Ops.Input;
    using Elmetor.Ops.Operations;
    using Elmetor.Ops.Operations.OrderDevice;
    using Elmetor.Ops.OpsText;
    using Elmetor.Ops.State;
    using Elmetor.PosCore.Common;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.Text;

    /// <summary>
    /// RedirectOrderDevice Implementation
    /// </summary>
    internal class RedirectOrderDevice : CommandHandlerBase
    {
        /// <summary>
        /// Becomes true after the first applied change; it decides whether the redirect is recorded
        /// as the last action.
        /// </summary>
        private bool haveChanges = false;

        /// <summary>
        /// The target list is kept across loop passes: it is created once, then retitled and
        /// emptied on each later pass.
        /// </summary>
        private SelectionRequest req = null;

        /// <summary>
        /// 98 and 99 are the entry numbers of the two extra rows added after the device rows.
        /// Device rows are numbered by their position in their revenue center's list.
        /// </summary>
        private const int NO_OVERRIDE = 98; // CLEAR THE OVERRIDE

        private const int NO_OUTPUT = 99; // SUSPEND OUTPUT

        /// <summary>
        /// Indicates if this command is allowed with no transaction
        /// </summary>
        /// <returns>Indicates if this command is allowed with no transaction</returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// Indicates if command is allowed
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            // Either of the two privileges is enough; without one, the command ends as Cancelled.
            if (!OP.CheckEmployeePmcPriv(new PmcPrivileges[] { PmcPrivileges.ORDER_DEVICES, PmcPrivileges.ORDER_DEVICES_ADMIN }, OpsText.EAuthorizationIds.EMPLOYEE))
            {
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// To Run in command
        /// </summary>
        protected override CommandResult RunCommand()
        {
            CLogger log = new CLogger("Redirect Order Device");

            CommandResult result = this.DoCommand();
            log.End(result);
            return result;
        }

        /// <summary>
        /// To run the Redirect Order device command implementation
        /// </summary>
        protected CommandResult DoCommand()
        {
            OP.OfflineState.DoNagMessage(this);

            var r = OP.OfflineState.IsNewOperationAllowed(this);

            if (r.IsFailed)
            {
                return r;
            }

            var request = new OpsOrderDeviceRequest(OP.Text, OP.CurrentLangId);
            PopulateRequest(request);

            bool doit = true;
            // With Engage configured, the same populated request drives a separate page, and the
            // command returns Success without running the loop below.
            if (this.OP.EngageConfigured)
            {
                var orderDevice = new Elmetor.Ops.Operations.OrderDevice.RedirectOrderDevice(request);
                BaseOperations.OpenNewPage(this.OP, orderDevice);
                doit = false;
            }

            if (doit)
            {
                bool done = false;
                while (!done)
                {
                    OP.RunRequest(request);

                    // Ends the loop when the device list fails or nothing is picked.
                    if (!request.Success ||
                        request.SelectedOrderDevice == null)
                    {
                        break;
                    }

                    // Initial request will just have the RVC of the machine. format increments the RVC if
                    // the user has already made a selection, need to undo that before creating refined list
                    if (request.SelectedOrderDevice != null)
                    {
                        request.OrderDeviceList.Filter.RevenueCenter = request.SelectedOrderDevice.RevenueCenter;
                    }

                    // r is passed by reference and is also assigned the return value, so it always
                    // holds the outcome of the last redirection attempt.
                    r = this.GetAndApplyRedirection(ref r, request, ref done);

                    if (r.IsFailed)
                    {
                        break;
                    }
                }

                if (haveChanges)
                {
                    OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, OpsText.EActionIds.REDIRECT_ORDER_DEVICE);
                }

                // A cancel is reported as Success, so backing out counts as a normal exit.
                if (r == CommandResult.Cancelled)
                {
                    r = CommandResult.Success;
                }

                return r;
            }

            return CommandResult.Success;
        }

        private CommandResult GetAndApplyRedirection(ref CommandResult result, OpsOrderDeviceRequest request, ref bool done)
        {
            // Passes the req and haveChanges fields by reference so the static version reuses and
            // updates this command's state.
            return GetAndApplyRedirection(ref result, request, ref done, ref req, OP, CS, ref haveChanges);
        }

        internal static CommandResult GetAndApplyRedirection(ref CommandResult result, OpsOrderDeviceRequest request,
            ref bool done, ref SelectionRequest req, OpsProcessor OP, CheckSession CS, ref bool haveChanges)
        {

            var orderDevice = request.SelectedOrderDevice.GetOrderDevice();
            if (orderDevice == null)
            {
                return CommandResult.Cancelled;
            }

            // The first pass also sets the prompt. Later passes only refresh the title and remove
            // the previous device's rows.
            if (req == null)
            {
                req = new SelectionRequest();
                req.Title = new TranslatableFormatter(OpsText.ETitlesIds.REDIRECT_ORDER_DEVICE, OP.Text, orderDevice.Header);
                req.Prompt = new TransTextString(OpsText.EPromptsIds.SELECTION, OP.Text);
            }
            else
            {
                req.Title = new TranslatableFormatter(OpsText.ETitlesIds.REDIRECT_ORDER_DEVICE, OP.Text, orderDevice.Header);
                req.Entries.Clear();
            }

            // Build list of Order Des.
            foreach (OrderDeviceInfo odInfo in request.OrderDeviceList.FilteredList)
            {
                // Each row keeps the device's position as its number and its OrderDeviceID as its
                // ID. The current redirect target is marked as selected in advance.
                req.Add((long)odInfo.Index, odInfo.m_OrderDeviceDef.Header, (long)odInfo.m_OrderDeviceDef.OrderDeviceID);

                if (odInfo.m_OrderDeviceDef.OrderDeviceID == orderDevice.PmcRedirectOrderDeviceID)
                {
                    var item = req.FindByNum(odInfo.Index);
                    if (item != null)
                    {
                        item.IsSelected = true;
                    }
                }
            }

            // DATA_NOT_FOUND is returned before the two extra rows are added, so they never appear
            // alone.
            if (req.Entries.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.DATA_NOT_FOUND);
            }

            // Add the override options as well as suspend...
            req.Add(NO_OVERRIDE, new TransTextString(OpsText.EPMCTEXTIds.NO_REDIRECTION, OP.Text));
            req.Add(NO_OUTPUT, new TransTextString(OpsText.EPMCTEXTIds.SUSPEND_OUTPUT, OP.Text));

            OP.RunRequest(req);

            // Backing out sets done, which ends the caller's loop with Success and no change.
            if (req.SelectedEntry == null)
            {
                done = true;
                return CommandResult.Success;
            }
            else if (req.SelectedEntry.Number == NO_OVERRIDE)
            {
                // Clearing the target sets both fields off. Suspend output (99) differs only in
                // leaving TempRedirectActive true with no target.
                orderDevice.PmcRedirectOrderDeviceID = 0;
                orderDevice.TempRedirectActive = false;
            }
            else if (req.SelectedEntry.Number == NO_OUTPUT)
            {
                orderDevice.PmcRedirectOrderDeviceID = 0;
                orderDevice.TempRedirectActive = true;
            }
            else
            {
                // A device is found by the ID of the chosen row, not by its number. If no device
                // matches, the fields stay as they were, but the code below still runs.
                foreach (OrderDeviceInfo odInfo in request.OrderDeviceList.FilteredList)
                {
                    if (odInfo.m_OrderDeviceDef.OrderDeviceID == (int)req.SelectedEntry.ID)
                    {
                        orderDevice.PmcRedirectOrderDeviceID = odInfo.m_OrderDeviceDef.OrderDeviceID;
                        orderDevice.TempRedirectActive = true;
                        break;
                    }
                }
            }

            haveChanges = true;

            // In-memory device data is updated before the change is posted. The posting result
            // becomes both the out result and the return value.
            request.UpdateAll(); // First Update in-memory structures...

            CLogger logger = new CLogger("Redirect Order Device");
            var odid = new DbKey.OrderDeviceID(orderDevice.PmcRedirectOrderDeviceID);
            result = Elmetor.Ops.Posting.Update.UpdateOrderDeviceTempRedirection(OP, orderDevice.PmcOptionBits.ToString(), orderDevice.OrderDeviceID, odid, CS);
            logger.End();
            return result;
        }

        private void PopulateRequest(OpsOrderDeviceRequest request)
        {
            // The list is cleared after the revenue centers are filled in, so devices from an
            // earlier run are not duplicated.
            request.OrderDeviceList.PopulateRevenueCenters(OP);
            request.OrderDeviceList.Clear();
            var odRVCs = request.OrderDeviceList.OrderDeviceRevenueCenters;
            if (odRVCs == null)
            {
                return;
            }

            foreach (OrderDeviceRevenueCenter rvcObj in odRVCs)
            {
                // The filter starts on the workstation's own revenue center; the loop in DoCommand
                // later moves it to the picked device's revenue center.
                if (rvcObj.RevenueCenterID == (int)OP.CurrentWsRvcId)
                {
                    request.OrderDeviceList.Filter.RevenueCenter = rvcObj;
                }

                List<DbOrderDevice> odList = OP.DataStore.ReadOrderDeviceList(rvcObj.RevenueCenterID);
                if (odList != null)
                {
                    // The index i+1 counts every device in the revenue center, including skipped
                    // ones. For devices [A, blank, C], A gets 1 and C gets 3.
                    for (int i = 0; i < odList.Count; i++)
                    {
                        DbOrderDevice dbOrderDeviceDef = odList[i];
                        // Only devices whose header is not blank in the current language are
                        // added.
                        if (!StringUtils.IsBlank(dbOrderDeviceDef.Header.GetText(OP.CurrentLangId)))
                        {
                            OrderDeviceInfo deviceInfo = new OrderDeviceInfo(i + 1, dbOrderDeviceDef, DS, OP);
                            request.OrderDeviceList.Add(deviceInfo);
                        }
                    }
                }
            }
        }
    }
}
