/*
 * Lists the printers found by a CPrinterDiscovery broadcast and lets the user choose one to edit.
 * Init runs discovery and keeps the returned packet list; FormattedIPPrinterList turns that list
 * into grid rows whose id is the list position, and IPPrinterIndex chooses the entry that Edit
 * hands to an IPConfig page. Refresh reruns discovery and raises change notifications for both
 * list properties.
 */
using System;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Input;
using System.Collections.Generic;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.PosCore.Text;
using Elmetor.LES.EGateway;

namespace Elmetor.Ops.PMC.Diagnostics
{
    class IPDiscovery : BaseForm
    {
        /// <summary>
        /// Null until a discovery succeeds; a failed discovery leaves the previous list in place.
        /// </summary>
        private List<CDiscoverPacket> mListDiscoverPkts;

        //Properties
        public int IPPrinterIndex { get; set; }

        public List<CDiscoverPacket> IPPrinterEntries
        {
            get { return mListDiscoverPkts; }
            // The setter discards the value; the list only changes through ListIPPrinters.
            set { ; }
        }

        /// <summary>
        /// Convert the IP Printer List  into a format (list of lists) supported by the DataGridRow widget
        /// </summary>
        public List<DataGridRow> FormattedIPPrinterList
        {
            get
            {
                var retList = new List<DataGridRow>();
                //number of entris to traverse
                int entryCount = mListDiscoverPkts == null ? 0 : mListDiscoverPkts.Count;
                for (int i = 0; i < entryCount; i++)
                {
                    CDiscoverPacket discoverEntry = mListDiscoverPkts[i];
                    var cell = new DataGridRow();
                    // The row id is the position as a string, such as "0" or "1", the same
                    // position FindIpEntry indexes with.
                    cell.id = string.Concat(i);
                    // Cells are added in this fixed order: name, printer, IP, DHCP marker,
                    // address, serial, version, interface, switches, status.
                    cell.columns.Add(discoverEntry.DeviceName);
                    cell.columns.Add(discoverEntry.Printer);
                    cell.columns.Add(discoverEntry.IpAddress);
                    cell.columns.Add(discoverEntry.DhcpFlagString);
                    cell.columns.Add(discoverEntry.Address);
                    cell.columns.Add(discoverEntry.Serial);
                    cell.columns.Add(discoverEntry.Version);
                    cell.columns.Add(discoverEntry.Intfc);
                    cell.columns.Add(discoverEntry.Switches);
                    cell.columns.Add(discoverEntry.Status);
                    retList.Add(cell);
                }
                return retList;
            }
        }

        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EIPPrinterDiscoveryIds.EDITTITLE, OP.CurrentLangId);
            }
        }

        public override void Init()
        {
            ListIPPrinters();
        }

        private void ListIPPrinters()
        {
            object messageDialog = null;
            try
            {
                messageDialog = OP.ApplicationContext.StartMessageDialogExt(OP.Text.GetString(OpsText.EIPPrinterDiscoveryIds.EDITTITLE, OP.CurrentLangId),
                    OP.Text.GetString(OpsText.EIPPrinterDiscoveryIds.SCANNINGFORIP, OP.CurrentLangId));

                LogUtils.LogAlways("Doing Discovery broadcast", (EGatewayAppParams.LOG_ZONE_INDEX) LoggingZone.EMC_BUTTON);

                CPrinterDiscovery discovery = new CPrinterDiscovery();
                discovery.DoDiscovery();
                // Only reached when DoDiscovery returns without throwing; an exception keeps the
                // old list.
                mListDiscoverPkts = discovery.PrinterList;
            }
            catch (Exception ex)
            {
                LogUtils.LogException("List Ip printer error", (EGatewayAppParams.LOG_ZONE_INDEX) LoggingZone.EMC_BUTTON, ex, ErrorCode.ERROR_CODE_INTERNAL_ERROR);

                OP.ApplicationContext.ShowError(string.Format(OP.Text.GetString(OpsText.EErrorIds.EMCIPPRINTERLISTFAILED), ex.Message));
            }
            finally
            {
                OP.ApplicationContext.EndMessageDialog(messageDialog);
            }
        }

        /// <summary>
        /// Handle the commands that we know about
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            if(command.Text == "Edit")
            {
                IPConfig configForm = new IPConfig();
                // IPConfig receives this same packet object, so its edits also change what this
                // list shows.
                configForm.DiscoverPacket = FindIpEntry();
                // With no valid selection nothing opens; FindIpEntry has already shown a message
                // for an out-of-range index.
                if (configForm.DiscoverPacket != null)
                {
                    OpenNewPage(configForm); ;
                }
            }
            else if (command.Text == "Refresh")
            {
                ListIPPrinters();
                OnPropertyChanged("IPPrinterEntries");
                OnPropertyChanged("FormattedIPPrinterList");
            }
            else if (command.Command == OpsCommandType.Close)
            {
                ClosePage();
            }
            return CommandResult.Success;
        }

        public CDiscoverPacket FindIpEntry()
        {
            // A null list returns null without a message, while a bad index shows one: with 3
            // entries, an index of 3 or -1 reports "No entry selected".
            if (mListDiscoverPkts == null) return null; 
            if ((IPPrinterIndex < 0) || IPPrinterIndex >= mListDiscoverPkts.Count)
            {
                OpsProcessor.ShowErrorNoTranslation("No entry selected");
                return null;
            }
            return mListDiscoverPkts[IPPrinterIndex];
        }
    }
}
