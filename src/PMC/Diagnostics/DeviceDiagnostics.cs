/*
 * A diagnostics page that maps button command texts to device manager calls for cash drawers, the
 * customer display, the scale, the coin dispenser, scanner and card reader logging, and COM port
 * tracing, and that opens the IP printer discovery page. Customer display rows and columns are
 * queried once and cached in fields that the display test methods then rely on. Scanner and card
 * reader logging install callbacks on the device manager that stay in place until Close clears
 * them. The COM port trace commands prompt for a port each time, and viewing a trace pushes a text
 * display that is backed by this form as its TextBoxModel.
 */
using System.Collections.Generic;
using System.Text;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Text;
using Elmetor.LES.EGateway;
using Elmetor.EGatewayHandlerCommon;

namespace Elmetor.Ops.PMC.Diagnostics
{
    class DeviceDiagnostics : BaseForm, PMC.Support.Generic.TextBoxModel
    {
        /// <summary>
        /// Static, so the last entered port is shared by every instance and offered as the default
        /// in the next prompt; it starts at 0, which makes the trace commands return without
        /// acting.
        /// </summary>
        private static int  mIntComPort;
        /// <summary>
        /// -1 means the display has not been queried yet; GetCustomerDislayCaps fills both counts.
        /// </summary>
        private int mNumCustomerDisplayRows = -1;
        private int mNumCustomerDisplayCols = -1;

        public override string Title
        {
            get
            {
                return OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.THISFORMTITLE);
            }
        }

        /// <summary>
        /// Diagnostics texts not listed here are ignored, and every path returns Success, including
        /// unrecognised commands.
        /// </summary>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.Diagnostics)
            {
                switch (command.Text)
                {
                    case "OpenCashDrawer1":
                        OpenDrawer(1);
                        break;
                    case "OpenCashDrawer2":
                        OpenDrawer(2);
                        break;
                    case "GetCashDrawerStatus":
                        GetCashDrawerStatus();
                        break;
                    case "WriteToCustomerDisplay":
                        WriteToCustomerDisplay();
                        break;
                    case "ClearCustomerDisplay":
                        ClearCustomerDisplay();
                        break;
                    case "GetCurrentDisplayIntensity":
                        GetCurrentDisplayIntensity();
                        break;
                    case "DisplayLighter":
                        DisplayLighter();
                        break;
                    case "DisplayDarker":
                        DisplayDarker();
                        break;
                    case "GetScaleWeight":
                        GetScaleWeight();
                        break;
                    case "DispenseChange":
                        DispenseChange();
                        break;
                    case "LogScannerData":
                        LogScannerData();
                        break;
                    case "LogMSRData":
                        LogMSRData();
                        break;
                    case "IpPrinterDiscovery":
                        IpPrinterDiscovery();
                        break;
                    case "StartCOMPortTrace":
                        StartCOMPortTrace();
                        break;
                    case "StopCOMPortTrace":
                        StopCOMPortTrace();
                        break;
                    case "LogCOMPortTrace":
                        LogCOMPortTrace();
                        break;
                    default:
                        break;
                }
            }
            else if (command.Command == OpsCommandType.Close)
            {
                // Goes through the Close override so the scanner and card reader callbacks are
                // removed before the page closes.
                Close();
            }
            return CommandResult.Success;
        }

        private void IpPrinterDiscovery()
        {
            // IPDiscovery runs its discovery broadcast from its own Init.
            BaseForm page = new IPDiscovery();
            OpenNewPage(page);
        }

        public override void Init()
        {
        }

        public override void Close()
        {
            // Removes the handlers installed by LogScannerData and LogMSRData so device data stops
            // reaching this form once it is closed.
            OpsContext.OpsProcessor.DeviceManager.OnScannerDiagnostics = null;
            OpsContext.OpsProcessor.DeviceManager.OnMsrDiagnostics = null;
            ClosePage();
        }

        private void OpenDrawer(int drawerNumber)
        {
            // The journal entry is written only if the drawer reports open after the request; a
            // drawer that fails to open logs nothing.
            OpsContext.OpsProcessor.DeviceManager.OpenCashDrawer(drawerNumber);
            // check to see if the input was successful
            if (OpsContext.OpsProcessor.DeviceManager.IsCashDrawerOpen (drawerNumber))
            {
                var appOfflineInfo = new AppOfflineInfo(OP);


                OP.Journal.LogCashDrawerJournal(appOfflineInfo, drawerNumber, CS.EmplSession.Employee, Elmetor.PosCore.DataStore.JournalType.Drawer, PosCoreText.EJournalIds.OPENED);

            }
        }

        private void GetCashDrawerStatus()
        {
            // Both drawers 1 and 2 are queried and reported together in a single message.
            string drawerOneStatus = OpsContext.OpsProcessor.DeviceManager.IsCashDrawerOpen(1)
                ? OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.DRAWEROPEN)
                : OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.DRAWERCLOSED);

            string drawerTwoStatus = OpsContext.OpsProcessor.DeviceManager.IsCashDrawerOpen(2)
                ? OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.DRAWEROPEN)
                : OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.DRAWERCLOSED);

            string display = string.Format(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.DRAWERSTATUSDISPLAY),
                drawerOneStatus, drawerTwoStatus);
            OpsContext.ShowMessage(display);
        }

        /// <summary>
        ///  This will query Drivers for valid response, true if response is valid, else false
        ///  If display is not active or informattion could not be gathered, then will inform the user about problems.
        /// </summary>
        /// <returns></returns>
        private bool GetCustomerDislayCaps()
        {
            if (!OpsContext.OpsProcessor.DeviceManager.IsCustomerDisplayActive())
            {
                OpsContext.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.NOCUSTOMERDISPLAY));
                return false;
            }
            // Only the row count is used as the not-yet-queried marker; the column count is set
            // alongside it.
            if (mNumCustomerDisplayRows == -1)//we havent queried before
            {
                mNumCustomerDisplayRows = OpsContext.OpsProcessor.DeviceManager.GetCustomerDisplayRows();
                mNumCustomerDisplayCols = OpsContext.OpsProcessor.DeviceManager.GetCustomerDisplayColumns();
                if ((mNumCustomerDisplayRows == 0) || (mNumCustomerDisplayCols == 0))
                {
                    OpsContext.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.DISPLAYINFONOTAVAIL));
                    // Only rows is reset, which is enough to force a new query; the method returns
                    // false, so callers never use the zero column count.
                    mNumCustomerDisplayRows = -1;//reset so that we query again next time
                    return false;
                }
                else//we have legit capabilities
                {
                    // The capabilities message appears only on the first successful query; later
                    // calls return true silently.
                    OpsContext.ShowMessage(string.Format(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.CUSTOMERDISPLAYCAPS),
                                            mNumCustomerDisplayRows, mNumCustomerDisplayCols));
                }
            }
            return true; 
        }
        
        private void WriteToCustomerDisplay()
        {
            if (!GetCustomerDislayCaps())
                return;

            // do we support 2 lines
            string[] display = new string[2];

            // we have at least one line
            display[0] = GetCustomerDisplayData('A');
            // do we have a 2nd row supported ?
            if (mNumCustomerDisplayRows == 2)
            {
                // second row starts with 'a'
                display[1] = GetCustomerDisplayData('a');
            }
            else
            {
                display[1] = null;
            }

            OpsContext.OpsProcessor.DeviceManager.SetCustomerDisplay(display, false);

        }

        /// <summary>
        /// Data is what will be used to populate the customer display.  The caller should verify display
        /// capabilities, if no capabilities, or no customer display feature, this will return empty string.
        /// 
        /// This will generate a string of consecutive characters starting at the given character,
        /// one character per display column.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private string GetCustomerDisplayData(char c)
        {
            // Builds one character per column, stepping the character code each time: 'A' with 20
            // columns gives "ABCDEFGHIJKLMNOPQRST", and more than 26 columns run past 'Z' into
            // '[', '\' and so on.
            string line = "";
            // just traverse and append the column number of characters from c given c
            for (int k = 0; k < mNumCustomerDisplayCols; k++)
            {
                line += c++;
            }
            return line;
        }

        private void ClearCustomerDisplay()
        {
            if (!GetCustomerDislayCaps())
                return;
            OpsContext.OpsProcessor.DeviceManager.ClearCustomerDisplay();
        }

        private void GetCurrentDisplayIntensity()
        {
            int intensity;
            if (!OpsContext.OpsProcessor.DeviceManager.GetCurrentDisplayIntensity(out intensity))
                OpsContext.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.NOINTENSITYINFO));
            OpsContext.ShowMessage(string.Format(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.CURRENTDISPLAYINTENSITY), intensity));
        }

        private void DisplayLighter()
        {
            OpsContext.OpsProcessor.DeviceManager.DisplayLighter();
        }

        private void DisplayDarker()
        {
            OpsContext.OpsProcessor.DeviceManager.DisplayDarker();
        }

        private void GetScaleWeight()
        {
            string weight, tareWeight, unit;
            Elmetor.Les.PosDevices.ScaleResponseStatusType responseStatus;
            // The call's return value and response status are shown together with the weight, tare
            // and unit strings in one message.
            var response = OpsContext.OpsProcessor.DeviceManager.GetWeight(out weight, out tareWeight, out unit, out responseStatus); 
            
            OpsContext.ShowMessage(string.Format(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.SCALEWEIGHT),response, responseStatus, weight, tareWeight, unit));
        }

        private void DispenseChange()
        {
            // Fixed test amount of 1 dispensed on every run.
            decimal change = 1M;
            if (OP.OpsContext.OpsProcessor.DeviceManager.IsCoinDispenserConnected())
            {
                Elmetor.Les.PosDevices.CoinDispenserStatusType status = OpsContext.OpsProcessor.DeviceManager.DispenseChange(change);
                // Each listed failure status gets its own message; any other status is reported as
                // change dispensed.
                if (status == Elmetor.Les.PosDevices.CoinDispenserStatusType.DrawerEmpty)
                    OpsContext.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.CASHDRAWEREMPTY));
                else if (status == Elmetor.Les.PosDevices.CoinDispenserStatusType.MotorError)
                    OpsContext.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.MOTOURERROR));
                else if (status == Elmetor.Les.PosDevices.CoinDispenserStatusType.DispenserNotResponding)
                    OpsContext.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.DISPENSERNOTRESPONDING));
                else if (status == Elmetor.Les.PosDevices.CoinDispenserStatusType.Jammed)
                    OpsContext.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.DISPENSERJAMMED));
                else
                    OpsContext.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.CHANGEDISPENSED));
            }
            else
                OpsContext.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.COINDISPENSERNOTCONNECTED));
        }


        private void LogScannerData()
        {
            // Assigning replaces any earlier handler; it stays active, logging each scan, until
            // Close sets it back to null.
            OpsContext.OpsProcessor.DeviceManager.OnScannerDiagnostics = new ScannerDiagnosticsHandler (HandleScannerData);
            OpsContext.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.SCANBARCODE));
        }

        private void LogMSRData()
        {
            OpsContext.OpsProcessor.DeviceManager.OnMsrDiagnostics = new MsrDiagnosticsHandler (HandleMsrData);
            OpsContext.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.SWIPECARD));
        }

        private void HandleScannerData(PosCore.Common.Classes.ScannerReaderData scannerData)
        {
            // Logs both the barcode string and the Barcode value, always, under the scanner
            // diagnostics zone.
            LogUtils.LogAlways(string.Format(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.BARCODEDISPLAY),scannerData.BarcodeString, scannerData.Barcode), (EGatewayAppParams.LOG_ZONE_INDEX) LoggingZone.DeviceScannerDiagnostics);
        }

        private void HandleMsrData(PosCore.Common.Classes.MagStripeReaderData msrData)
        {
            // Card reader data is logged under the scanner diagnostics zone too.
            LogUtils.LogAlways("Msr handler", (EGatewayAppParams.LOG_ZONE_INDEX) LoggingZone.DeviceScannerDiagnostics);
            // Each track is checked on its own, and only valid tracks are logged, masked through
            // MaskTrackData.
            if (msrData.Track1Valid)
            {
                LogUtils.LogAlways(string.Format(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.TRACDATA1DISPLAY),MaskTrackData(msrData.Track1Data.ToString())), (EGatewayAppParams.LOG_ZONE_INDEX) LoggingZone.DeviceScannerDiagnostics);
            }
            if (msrData.Track2Valid)
            {
                LogUtils.LogAlways(string.Format(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.TRACDATA2DISPLAY),MaskTrackData(msrData.Track2Data.ToString())), (EGatewayAppParams.LOG_ZONE_INDEX)LoggingZone.DeviceScannerDiagnostics);
            }
            if (msrData.Track3Valid)
            {
                LogUtils.LogAlways(string.Format(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.TRACDATA3DISPLAY),MaskTrackData(msrData.Track3Data.ToString())), (EGatewayAppParams.LOG_ZONE_INDEX)LoggingZone.DeviceScannerDiagnostics);
            }
        }

        /// <summary>
        /// Replaces the letters and digits of card track data with '*', keeping the
        /// sentinels and separators so the layout and length of the read can be checked.
        /// </summary>
        private static string MaskTrackData(string trackData)
        {
            // Null or empty input is returned as is.
            if (string.IsNullOrEmpty(trackData))
                return trackData;
            var builder = new StringBuilder(trackData.Length);
            foreach (char ch in trackData)
            {
                // Example: "%B1234^NAME?" becomes "%*****^****?", same length with the punctuation
                // kept.
                builder.Append(char.IsLetterOrDigit(ch) ? '*' : ch);
            }
            return builder.ToString();
        }

        private int SetComPortNumber()
        {
             // The prompt shows the current port; a cancelled entry (no value) keeps the previous
             // port rather than clearing it.
             long? retVal = OpsContext.RequestNumericEntry(string.Format(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.PORTREQUEST), mIntComPort)
                                                            , OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.CAPTION));
             if (retVal.HasValue)
             {
                 mIntComPort = (int)retVal.Value;
             }
             return mIntComPort;

        }

        private void StartCOMPortTrace()
        {
            // The return value is not used; the methods below read the port from the field, and 0
            // stops the command.
            SetComPortNumber();
            if (mIntComPort == 0)
            {
                return; 
            }
            OpsContext.OpsProcessor.DeviceManager.StartComPortTrace(mIntComPort);
        }


        private void StopCOMPortTrace()
        {
            // Stop prompts again, so the port stopped can differ from the one started.
            SetComPortNumber();
            if (mIntComPort == 0)
            {
                return;
            }

            OpsContext.OpsProcessor.DeviceManager.StopComPortTrace(mIntComPort);
        }

        private void LogCOMPortTrace()
        {
            SetComPortNumber();
            if (mIntComPort == 0)
            {
                return;
            }
            // The display is handed this form as its TextBoxModel, so its title, text and upload
            // come from the methods below.
            var obj = new PMC.Support.Generic.FixedTextBoxDisplay(this);
            obj.OpsProcessor = OP; 
            obj.RolePrivilegeSet = CS.EmplSession.RolePrivileges;
            OP.PushStackableRequest(obj); 
        }

        public string GetTitle()
        {
            // Title includes the port number whose trace is shown.
            return string.Format(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.CAPSTRING),mIntComPort);
        }

        public string GetText()
        {
            // The trace is fetched afresh for the current port on every call; a null or empty
            // result becomes a single placeholder line.
            IList<string> items =  OpsContext.OpsProcessor.DeviceManager.GetComPortTrace(mIntComPort);
            if(items == null || items.Count == 0)
            {
                items = new List<string>();
                items.Add(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.NODATAFORCOMPORT));
            }
            StringBuilder builder = new StringBuilder();
            foreach(string s in items)
            {
                // Each trace line is ended with CRLF.
                builder.AppendFormat("{0}\r\n", s);
            }
            return builder.ToString();
        }

        public void Upload()
        {
            // GetText fetches the trace again, so the logged text is the device manager's current
            // trace, which can differ from what is on screen.
            LogUtils.LogAlways(GetText(), (EGatewayAppParams.LOG_ZONE_INDEX) LoggingZone.DeviceScannerDiagnostics);
            OP.ShowMessage(OP.GetOpsText(OpsText.EPmcDeviceDiagnosticsIds.EMAILDISPATCHED));                                                                    
        }


    }
}
