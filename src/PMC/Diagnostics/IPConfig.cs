/*
 * An edit page for one discovered IP printer's network settings. Its properties pass straight
 * through to DiscoverPacket, so that packet must be set before the page is used, and edits land in
 * the packet object itself. Keypad commands prompt for a value, store it and raise
 * OnPropertyChanged with the enum member name so the bound control refreshes. UpdatePrinter checks
 * the static addresses when DHCP is off, then sends the packet through
 * CPrinterDiscovery.DoConfiguration under a progress dialog, waits two seconds and closes the
 * page.
 */
using System;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Text;
using Elmetor.LES.EGateway;
using Elmetor.EGatewayHandlerCommon;
using System.Threading; 

namespace Elmetor.Ops.PMC.Diagnostics
{
    class IPConfig : BaseForm
    {
        /// <summary>
        /// Set by IPDiscovery before the page opens and set to null on Close; every property below
        /// dereferences it.
        /// </summary>
        public CDiscoverPacket DiscoverPacket { get; set; }    
        //properties
        public string Address
        {
            get { return DiscoverPacket.Address; }
        }
        public string IpAddress
        {
            get { return DiscoverPacket.IpAddress; }
            set { DiscoverPacket.IpAddress = value; }
        }
        public string DeviceName
        {
            get { return DiscoverPacket.DeviceName; }
            set { DiscoverPacket.DeviceName = value; }
        }
        public string Mask
        {
            get { return DiscoverPacket.Mask; }
            set { DiscoverPacket.Mask = value; }
        }
        public string Gateway
        {
            get { return DiscoverPacket.Gateway; }
            set { DiscoverPacket.Gateway = value; }
        }
        public bool DhcpUseCheck
        {
            get { return DiscoverPacket.DhcpFlag; }
            set { DiscoverPacket.DhcpFlag = value; }
        }
        /// <summary>
        /// Read-only inverse of DhcpUseCheck, taken from the same packet flag.
        /// </summary>
        public bool DhcpDisabled
        {
            get { return DiscoverPacket.DhcpDisabled; }
        }

        public override string Title
        {
            get {
                return OP.Text.GetString(OpsText.EIPPrinterConfigIds.EDITTITLE, OP.CurrentLangId);
            }
        }

        public override void Init()
        {

        }

        /// <summary>
        /// The member names are passed as strings to OnPropertyChanged, so they must stay identical
        /// to the property names DeviceName, IpAddress, Mask and Gateway.
        /// </summary>
        public enum ControlPropertyNames
        {
            DeviceName,
            IpAddress,
            Mask,
            Gateway
        }

        public void GetNameFromKeypad(ControlPropertyNames controlName)
        {
            var request = new AlphaRequest();
            request.Title = new TransTextString(OpsText.EIPPrinterConfigIds.EDITTITLE, OP.Text);
            request.Prompt = new TransTextString(OpsText.EIPPrinterConfigIds.ENTERDEVICENAME, OP.Text);
            // A cancelled request or empty text leaves the name unchanged and raises no change
            // notification; the && keeps Value from being read after a cancel.
            if ((OpsProcessor.RunRequest(request)) && (request.Value.ToString().Length > 0))
            {
                DeviceName = request.Value.ToString();
                //notify our connected UI of the change
                OnPropertyChanged(controlName.ToString());
            }
        }

        public void GetIpAddressFromKeypad(ControlPropertyNames controlName)
        {
            var request = new SimpleNumericInput();
            request.Title = new TransTextString(OpsText.EIPPrinterConfigIds.EDITTITLE, OP.Text);
            // DeviceName has no case here and gets the fixed "Enter Input" prompt.
            switch (controlName)
            {
                case ControlPropertyNames.IpAddress:
                    request.Prompt = new TransTextString(OpsText.EIPPrinterConfigIds.ENTERIPADDRESS, OP.Text);
                    break;
                case ControlPropertyNames.Mask:
                    request.Prompt = new TransTextString(OpsText.EIPPrinterConfigIds.ENTERMASK, OP.Text);
                    break;
                case ControlPropertyNames.Gateway:
                    request.Prompt = new TransTextString(OpsText.EIPPrinterConfigIds.ENTERGATEWAYIP, OP.Text);
                    break;
                default:
                    request.Prompt = new FixedString("Enter Input");
                    break;
            }
            // The entry is stored as its string text with no format check; addresses are only
            // validated by UpdatePrinter.
            if ((OpsProcessor.RunRequest(request)) && (request.Value.ToString().Length > 0))
            {
                switch (controlName)
                {
                    case ControlPropertyNames.IpAddress : 
                        IpAddress = request.Value.ToString();
                        break;
                    case ControlPropertyNames.Mask: 
                        Mask = request.Value.ToString();
                        break;
                    case ControlPropertyNames.Gateway:
                        Gateway = request.Value.ToString();
                        break;
                    default:
                        // A control name with no case here only logs, yet the change notification
                        // below is still raised.
                        LogUtils.LogAlways("Unnamed control clicked", (EGatewayAppParams.LOG_ZONE_INDEX) LoggingZone.EMC_BUTTON);
                        break;
                }

                OnPropertyChanged(controlName.ToString());
            }
        }

        #region HandleCommand
        /// <summary>
        /// Handle the commands that we know about
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            // Command texts are tested before the command type, so Close is handled only when the
            // text matches none of these.
            if (command.Text == "keyDeviceName")
            {
                GetNameFromKeypad(ControlPropertyNames.DeviceName);
            }
            else if (command.Text == "keyDeviceIP")
            {
                GetIpAddressFromKeypad(ControlPropertyNames.IpAddress);
            }
            else if (command.Text == "keyDeviceMask")
            {
                GetIpAddressFromKeypad(ControlPropertyNames.Mask);
            }
            else if (command.Text == "keyGateway")
            {
                GetIpAddressFromKeypad(ControlPropertyNames.Gateway);
            }
            else if (command.Text == "UpdatePrinter")
            {
                // With DHCP on, none of the address checks run and the packet is sent as is.
                bool dhcpFlag = DiscoverPacket.DhcpFlag;
                bool ok = true;
                if (!dhcpFlag)
                {
                    // Checks run in order and stop at the first failure, so at most one error
                    // message appears per attempt.
                    if (!CDiscoverUtils.CheckIPAddress(DiscoverPacket.IpAddress))
                    {
                      OpsContext.ShowMessage (OP.Text.GetString(OpsText.EIPPrinterConfigIds.INVALIDIP, OP.CurrentLangId));
                        ok = false;
                    }
                    else if (!CDiscoverUtils.CheckIPAddress(DiscoverPacket.Mask))
                    {
                        OpsContext.ShowMessage(OP.Text.GetString(OpsText.EIPPrinterConfigIds.INVALIDMASK, OP.CurrentLangId));
                        ok = false;
                    }
                    else if (!CDiscoverUtils.CheckIPAddress(DiscoverPacket.Gateway))
                    {
                        OpsContext.ShowMessage(OP.Text.GetString(OpsText.EIPPrinterConfigIds.INVALIDGW, OP.CurrentLangId));
                        ok = false;
                    }
                }

                // Declared outside the try so the finally block can end the dialog.
                object messageDialog = null;
                if (ok)
                {
                    try
                    {
                        messageDialog = OP.ApplicationContext.StartMessageDialogExt(OP.Text.GetString(OpsText.EIPPrinterConfigIds.EDITTITLE, OP.CurrentLangId),
                            OP.Text.GetString(OpsText.EIPPrinterConfigIds.PERFORMINGCONFIGURATION, OP.CurrentLangId));

                        LogUtils.LogAlways("Sending configuration discover broadcast", (EGatewayAppParams.LOG_ZONE_INDEX) LoggingZone.EMC_BUTTON);

                        CPrinterDiscovery disc = new CPrinterDiscovery();
                        disc.DoConfiguration(DiscoverPacket);
                        // Fixed two-second wait, blocking the calling thread, before the page
                        // closes.
                        Thread.Sleep(2000);
                        ClosePage();

                    }
                    catch (Exception ex)
                    {
                        // On failure the page stays open with the entered values so the update can
                        // be retried.
                        LogUtils.LogException("Discovery configuration error", (EGatewayAppParams.LOG_ZONE_INDEX)LoggingZone.EMC_BUTTON, ex, ErrorCode.ERROR_CODE_INTERNAL_ERROR);

                        OP.ApplicationContext.ShowError(OP.Text.GetString(OpsText.EErrorIds.EMCIPPRINTERDISCOVERYFAILED));
                    }
                    finally
                    {
                        OP.ApplicationContext.EndMessageDialog(messageDialog);
                    }
                }

            }
            else if(command.Command == OpsCommandType.Close)
            {
                // Drops the packet reference before closing; no property of this page may be read
                // after this point.
                DiscoverPacket = null;
                ClosePage();
            }
            return CommandResult.Success;
        }
        #endregion
    }
}
