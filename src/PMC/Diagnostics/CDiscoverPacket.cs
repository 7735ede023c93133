/*
 * Wraps one received DISCOVERSEND record and turns its raw fields into display strings through
 * CDiscoverUtils. The constructor copies the editable settings (IP address, gateway, mask, device
 * name, DHCP flag) into private fields once, so later edits change those fields and not
 * DiscoverStruct. Every other text property re-reads the struct on each call. Status, Intfc and
 * Switches are all derived from the formatted Flag string rather than from the raw flag bytes.
 */
using System;

namespace Elmetor.Ops.PMC.Diagnostics
{
    public class CDiscoverPacket
    {
        /// <summary>
        /// Public field holding the raw record; the read-only properties below format it on every
        /// access.
        /// </summary>
        public DISCOVERSEND DiscoverStruct;
        string mIpAddress, mMask, mGateway, mName;
        bool mDhcpFlag;

        public byte Function { get; set;}
        public string Address { get { return  CDiscoverUtils.GetFormatedAddress(DiscoverStruct.Address); }}
        public byte[] ByteAddress { get { return DiscoverStruct.Address; } }
        public string Serial { get { return CDiscoverUtils.GetStringFromByteArray(DiscoverStruct.SerialNumber);} }
        public string IpAddress
        {
            get { return mIpAddress; } 
            set { mIpAddress = value; }
        }
        public string Mask
        {
            get { return mMask; }
            set { mMask = value; }
        }
        public string Gateway
        {
            get { return mGateway; } 
            set { mGateway = value; }
        }
        public bool DhcpFlag
        {
            get { return mDhcpFlag; }
            set { mDhcpFlag = value; }
        }
        /// <summary>
        /// Inverse view of the same flag: setting DhcpDisabled to true clears DhcpFlag, and the
        /// reverse.
        /// </summary>
        public bool DhcpDisabled
        {
            get { return !mDhcpFlag; }
            set { mDhcpFlag = !value; }
        }                
        public string Flag { get { return CDiscoverUtils.GetFormattedFlag(DiscoverStruct.Flags); } }
        public string Version { get { return CDiscoverUtils.GetFormattedVersion(DiscoverStruct.FirmwareVersion); } }
        
        public string DhcpFlagString
        { 
            get
            {
                // Grid marker: "X" when DHCP is on, an empty cell otherwise.
                return DhcpFlag ? "X" : "";
            }
        }
        public string Date { get; set; }
        public string Printer
        {
            get { return CDiscoverUtils.GetStringFromByteArray(DiscoverStruct.PrinterName);} 
        }
        public string Pserial { get; set; }
        /// <summary>
        /// The switch text depends on both the dip switch bytes and the formatted Flag string.
        /// </summary>
        public string Switches { get { return CDiscoverUtils.GetDipSwitches ( DiscoverStruct.DipSwitchSettings, Flag ); } }
        public string DeviceName
        {
            get { return mName; } 
            set { mName = value; }
        }
        public string Status { get { return CDiscoverUtils.GetFormattedStatus(Flag); } }
        public string Intfc { get { return CDiscoverUtils.GetFormattedIntfc(Flag); } }

        public CDiscoverPacket (DISCOVERSEND discoverStruct )
      {
         DiscoverStruct = discoverStruct;
         mIpAddress = CDiscoverUtils.GetFormatedIpAddress(DiscoverStruct.IpAddress);
         mGateway = CDiscoverUtils.GetFormatedIpAddress(DiscoverStruct.Gateway);
         mMask = CDiscoverUtils.GetFormatedIpAddress(DiscoverStruct.Mask);
         mName = CDiscoverUtils.GetStringFromByteArray ( DiscoverStruct.DeviceName );
         // Only the byte value 1 counts as DHCP on; any other value, such as 0 or 2, reads as off.
         mDhcpFlag = DiscoverStruct.DhcpFlag == 1;
      }
    }
}
