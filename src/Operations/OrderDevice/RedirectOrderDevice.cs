/*
 * Two pages that share one OpsOrderDeviceRequest redirect an order device's output.
 * RedirectOrderDevice either hands the request's selected device to the RedirectOrderDevice
 * command handler, or, when Run carries a number, selects the device with that index in the
 * filter's revenue center and opens UpdateOrderDeviceRedirection. That second page sets the
 * device's redirect target and TempRedirectActive flag from its own command, posts the change and
 * closes. Whatever the first page selects is what the second one modifies.
 */
using System;
using System.Text;
using Elmetor.PosCore.Common;
using Elmetor.Ops.Input;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.Operations.OrderDevice
{
    using Elmetor.Ops.CommandHandlers;
    using Elmetor.Ops.Posting;
    using Elmetor.PosCore.Text;
    class RedirectOrderDevice : BaseOperations
    {
        public OpsOrderDeviceRequest Request { get; set; }

        internal RedirectOrderDevice(OpsOrderDeviceRequest request)
        {
            this.Request = request;
        }

        public override string SystemTemplate => "Operations.OrderDevice.RedirectOrderDevice";

        public override string Title => this.Request.TranslatableTitle.GetString(OP.CurrentLangId);

        public override CommandResult HandleCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.Close)
            {
                this.Close();
            }
            else if (command.Command == OpsCommandType.Run)
            {
                // A positive number picks a device by index; otherwise the request's current
                // selection is used.
                if (command.Number > 0)
                {
                    this.UpdateWithOperation(command);
                }
                else
                {
                    this.UpdateWithRequest();
                }
            }

            return CommandResult.Success;

        }

        private void UpdateWithRequest()
        {
            bool isCOETransaction = false;
            bool errorShown = false;
            SelectionRequest clearRequest = null;
            if (this.Request.SelectedOrderDevice != null)
            {
                // The filter is narrowed to the selected device's revenue center before the
                // handler reads the request.
                this.Request.OrderDeviceList.Filter.RevenueCenter = this.Request.SelectedOrderDevice.RevenueCenter;
                CommandResult result = CommandResult.Success;
                result = Elmetor.Ops.CommandHandlers.RedirectOrderDevice.GetAndApplyRedirection(ref result, this.Request, ref isCOETransaction, ref clearRequest, this.OP, this.CS, ref errorShown);
            }
        }

        private void UpdateWithOperation(OpsCommand command)
        {
            foreach (var selectedOrderDevice in this.Request.OrderDeviceList)
            {
                // Both revenue center and index must match; with no match, the previous selection
                // stays and the next page still opens.
                if (selectedOrderDevice.RevenueCenter.RevenueCenterID == this.Request.OrderDeviceList.Filter.RevenueCenter.RevenueCenterID
                    && selectedOrderDevice.Index == command.Number)
                {
                    this.Request.SelectedOrderDevice = selectedOrderDevice;
                    break;
                }
            }
            UpdateOrderDeviceRedirection orderDeviceRedirection = new UpdateOrderDeviceRedirection(this.Request);
            OpenNewPage(this.OP, orderDeviceRedirection);
        }
    }

    class UpdateOrderDeviceRedirection : BaseOperations
    {
        public OpsOrderDeviceRequest Request { get; set; }
        public OrderDeviceInfo SelectedItem { get; set; }

        internal UpdateOrderDeviceRedirection(OpsOrderDeviceRequest request)
        {
            this.Request = request;
            // Taken once here, so a later reassignment of request.SelectedOrderDevice does not
            // change it.
            this.SelectedItem = request.SelectedOrderDevice;
        }

        public override string SystemTemplate => "Operations.OrderDevice.UpdateOrderDeviceRedirection";

        public override string Title => new TransTextString(OpsText.EPromptsIds.CHOOSEGUEST, this.OP.Text).GetString(this.OpsContext.CurrentLangId);

        public override CommandResult HandleCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.Close)
            {
                this.Close();
            }
            else if (command.Command == OpsCommandType.Run)
            {
                this.ApplyRedirection(command);
            }

            return CommandResult.Success;
        }

        private void ApplyRedirection(OpsCommand command)
        {
            DbOrderDevice orderDevice = this.Request.SelectedOrderDevice?.GetOrderDevice();

            // Nothing is posted when no device is selected or it has no order device record.
            if (orderDevice == null)
                return;

            if (command.Number > 0)
            {
                // The number is an index within the current filter; an unknown index returns
                // without posting or closing.
                OrderDeviceInfo orderDeviceInfo = this.Request.OrderDeviceList.FindByIndexFromFilter((int)command.Number);

                if (orderDeviceInfo == null)
                {
                    return;
                }
                // The target is found in the filtered list by ID, then set as the redirect with
                // the redirect switched on.
                foreach (var od in this.Request.OrderDeviceList.FilteredList)
                {

                    if ((int)od.m_OrderDeviceDef.OrderDeviceID == orderDeviceInfo.GetOrderDevice().OrderDeviceID.Value)
                    {
                        orderDevice.PmcRedirectOrderDeviceID = (int)od.m_OrderDeviceDef.OrderDeviceID;
                        orderDevice.TempRedirectActive = true;
                        break;
                    }
                }
            }
            else if (command.Text == "NoOverride")
            {
                // NoOverride and NoOutput both set the target to an empty key and differ only in
                // TempRedirectActive, off for NoOverride and on for NoOutput.
                orderDevice.PmcRedirectOrderDeviceID = (int)new DbKey.OrderDeviceID(); //NoOverride
                orderDevice.TempRedirectActive = false;
            }
            else if (command.Text == "NoOutput")
            {
                orderDevice.PmcRedirectOrderDeviceID = (int)new DbKey.OrderDeviceID(); //NoOutput
                orderDevice.TempRedirectActive = true;
            }

            // Any other command text reaches here with the fields unchanged and still posts them.
            Request.UpdateAll();

            // Created before the post and ended after it, so it brackets the posting call.
            CLogger cLogger = new CLogger("Redirect Order Device");

            DbKey.OrderDeviceID redirectID = new DbKey.OrderDeviceID(orderDevice.PmcRedirectOrderDeviceID);

            // Posts the option bits as text, the device's ID and a redirect ID rebuilt from the
            // field set above.
            var result = Posting.Update.UpdateOrderDeviceTempRedirection(this.OP, orderDevice.PmcOptionBits.ToString(), orderDevice.OrderDeviceID, redirectID, this.CS);


            if (!result.IsSuccess)
                OP.ShowError(result);

            cLogger.End();

            this.OnPropertyChanged(null);
            // The page closes whether or not the post succeeded.
            this.Close();
        }
    }
}
