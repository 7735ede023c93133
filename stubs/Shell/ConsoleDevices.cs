// Stand-in for the workstation's devices (cash drawers, customer display, scale, coin dispenser, order
// confirmation board, pole display, pin pad): what Ops sends them is written to the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using Elmetor.Les.PosDevices;
using Elmetor.Ops.Hardware;

namespace Shell
{
    internal sealed class ConsoleDevices : IPosDevices
    {
        private readonly HashSet<int> mOpenDrawers = new HashSet<int>();
        private readonly Dictionary<int, List<string>> mComPortTraces = new Dictionary<int, List<string>>();
        private int mIntensity = 4;
        private string mOcbNumber = "1";

        public ScannerDiagnosticsHandler OnScannerDiagnostics { get; set; }
        public MsrDiagnosticsHandler OnMsrDiagnostics { get; set; }

        public void OpenCashDrawer(int drawerNumber)
        {
            mOpenDrawers.Add(drawerNumber);
            Console.WriteLine("[drawer {0}] open", drawerNumber);
        }

        public bool IsCashDrawerOpen(int drawerNumber)
        {
            return mOpenDrawers.Contains(drawerNumber);
        }

        public bool IsCustomerDisplayActive()
        {
            return true;
        }

        public int GetCustomerDisplayRows()
        {
            return 2;
        }

        public int GetCustomerDisplayColumns()
        {
            return 20;
        }

        public void ClearCustomerDisplay()
        {
            Console.WriteLine("[display] clear");
        }

        public void SetCustomerDisplay(string[] lines, bool clear)
        {
            Console.WriteLine("[display] " + string.Join(" | ", lines));
        }

        public void SetCustomerDisplayFont(int langId) { }

        public bool GetCurrentDisplayIntensity(out int currIntensity)
        {
            currIntensity = mIntensity;
            return true;
        }

        public void DisplayLighter()
        {
            mIntensity++;
        }

        public void DisplayDarker()
        {
            mIntensity--;
        }

        /// <summary>No scale is attached: the read reports a zero weight.</summary>
        public ScaleResponseType GetWeight(out string weight, out string price, out string units, out ScaleResponseStatusType status)
        {
            weight = "0.000";
            price = "0.00";
            units = "kg";
            status = ScaleResponseStatusType.Stable;
            return ScaleResponseType.Zero;
        }

        public CoinDispenserStatusType DispenseChange(decimal amount)
        {
            Console.WriteLine("[coins] dispense {0}", amount);
            return CoinDispenserStatusType.SUCCESS;
        }

        public bool IsCoinDispenserConnected()
        {
            return false;
        }

        public bool GetMACAddress(out string macAddress)
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length == 6);
            macAddress = nic == null ? "000000000001" : nic.GetPhysicalAddress().ToString();
            return true;
        }

        public void ClearOCB(object evt)
        {
            Console.WriteLine("[ocb] clear");
        }

        public void SetOCB(List<StringBuilder> oCBDisplayList, object o)
        {
            Console.WriteLine("[ocb] " + string.Join(" | ", oCBDisplayList));
        }

        public bool IsOCBConnected()
        {
            return false;
        }

        public int GetOCBNumLines()
        {
            return 10;
        }

        public int GetOCBNumCols()
        {
            return 30;
        }

        public int ItemMaxLength()
        {
            return 20;
        }

        public int ItemTotalMaxLength()
        {
            return 10;
        }

        public int TaxTotalMaxLength()
        {
            return 10;
        }

        public int GrandTotalMaxLength()
        {
            return 10;
        }

        public int DiscountMaxLength()
        {
            return 10;
        }

        public int ItemLinemaxLength()
        {
            return 30;
        }

        public int TotalLineMaxLength()
        {
            return 30;
        }

        public int MaxNumberOfOCBItemLines()
        {
            return 8;
        }

        public string DiscountSymbol()
        {
            return "-";
        }

        public string OCBLineHeader()
        {
            return string.Empty;
        }

        public string OCBLineFooter()
        {
            return string.Empty;
        }

        public string OCBLineNumberPrefix()
        {
            return string.Empty;
        }

        public string OCBLineNumberSuffix()
        {
            return " ";
        }

        public void SwitchOCBDevice(string ocbNumber)
        {
            mOcbNumber = ocbNumber;
        }

        public short OCBNumber()
        {
            return short.Parse(mOcbNumber);
        }

        public void ClearPCD(object evt)
        {
            Console.WriteLine("[pole] clear");
        }

        public void SetPCD(decimal dat)
        {
            Console.WriteLine("[pole] {0}", dat);
        }

        public bool IsPCDConnected()
        {
            return false;
        }

        public bool OpenAndConnectPinPad()
        {
            return false;
        }

        public int GetMagCardFromPinPad()
        {
            return 0;
        }

        public void EndPinPadRequest() { }

        public bool HandleTabletStateChanged(int workstationID, int langId, bool docked, string tabID)
        {
            return false;
        }

        public string GetStationSerialNumber()
        {
            return Environment.MachineName;
        }

        public string GetTabletSerialNumber()
        {
            return string.Empty;
        }

        public bool IsMagTekSRedPaymentDeviceEnabled()
        {
            return false;
        }

        public bool WsHasBatteryEnabledMSR()
        {
            return false;
        }

        public long GetCurrentMSRBatteryLevel()
        {
            return 0;
        }

        public void StartComPortTrace(int comPort)
        {
            mComPortTraces[comPort] = new List<string>();
        }

        public void StopComPortTrace(int comPort) { }

        public IList<string> GetComPortTrace(int comPort)
        {
            List<string> trace;
            return mComPortTraces.TryGetValue(comPort, out trace) ? trace : new List<string>();
        }

        public PCWSModels GetPcwsModel()
        {
            return PCWSModels.Unknown;
        }

        public bool IsDellTablet()
        {
            return false;
        }
    }
}
