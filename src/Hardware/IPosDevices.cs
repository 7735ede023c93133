/*
 * Abstracts the point-of-sale peripherals at a workstation. These are cash drawers, the customer
 * display, the scale, the coin dispenser, the OCB and PCD displays, the PIN pad, tablet docking,
 * MSR battery, and COM port tracing. Drawers and COM ports are chosen by a number the caller
 * passes in, and fonts by a language id. The scanner and MSR diagnostics properties let a caller
 * attach a delegate that receives diagnostic data.
 */
using System.Collections.Generic;
using System.Text;
using Elmetor.Les.PosDevices;

namespace Elmetor.Ops.Hardware
{
    public interface IPosDevices
    {
        void OpenCashDrawer(int drawerNumber);
        bool IsCashDrawerOpen(int drawerNumber);
        bool IsCustomerDisplayActive();
        int GetCustomerDisplayRows();
        int GetCustomerDisplayColumns();
        void ClearCustomerDisplay();
        void SetCustomerDisplay(string[] lines, bool clear = false);
        void SetCustomerDisplayFont(int langId);
        /// <summary>
        /// Reports success as the return value and gives the intensity through the out parameter.
        /// </summary>
        bool GetCurrentDisplayIntensity(out int currIntensity);
        void DisplayLighter();
        void DisplayDarker();
        /// <summary>
        /// Returns the scale's response type and gives weight, price and units as strings, with a
        /// separate status, through out parameters.
        /// </summary>
        ScaleResponseType GetWeight(out string weight, out string price, out string units, out ScaleResponseStatusType status);
        CoinDispenserStatusType DispenseChange(decimal amount);
        bool IsCoinDispenserConnected();

        /// <summary>
        /// handler to update Scanner Id Label
        /// </summary>
        ScannerDiagnosticsHandler OnScannerDiagnostics { get; set; }

        /// <summary>
        /// handler to update Mag Card Reader Id Label
        /// </summary>
        MsrDiagnosticsHandler OnMsrDiagnostics { get; set; }
        bool GetMACAddress(out string macAddress);

        void ClearOCB(object evt);

        /// <summary>
        /// Takes the display content as a list of StringBuilder entries, together with an extra
        /// object argument.
        /// </summary>
        void SetOCB(List<StringBuilder> oCBDisplayList, object o);

        bool IsOCBConnected();

        int GetOCBNumLines();

        int GetOCBNumCols();

        /// <summary>
        /// These length members give field widths for item, total, tax, discount and line text on
        /// the OCB.
        /// </summary>
        int ItemMaxLength();

        int ItemTotalMaxLength();

        int TaxTotalMaxLength();

        int GrandTotalMaxLength();

        int DiscountMaxLength();

        int ItemLinemaxLength();

        int TotalLineMaxLength();

        int MaxNumberOfOCBItemLines();

        string DiscountSymbol();

        string OCBLineHeader();

        string OCBLineFooter();

        string OCBLineNumberPrefix();

        string OCBLineNumberSuffix();

        void SwitchOCBDevice(string ocbNumber);

        short OCBNumber();

        void ClearPCD(object evt);

        void SetPCD(decimal dat);

        bool IsPCDConnected();

        bool OpenAndConnectPinPad();

        int GetMagCardFromPinPad();

        void EndPinPadRequest();

        bool HandleTabletStateChanged(int workstationID, int langId, bool docked, string tabID);

        string GetStationSerialNumber();

        string GetTabletSerialNumber();

        bool IsMagTekSRedPaymentDeviceEnabled();

        bool WsHasBatteryEnabledMSR();

        long GetCurrentMSRBatteryLevel();

        void StartComPortTrace(int comPort);

        void StopComPortTrace(int comPort);

        IList<string> GetComPortTrace(int comPort);

        PCWSModels GetPcwsModel();

        bool IsDellTablet();
    }
}
