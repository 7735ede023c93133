using PosManagedDevices;

namespace Elmetor.Ops
{
    /// <summary>
    /// Battery state of a Windows CE workstation, as the device library reports it.
    /// </summary>
    public class WinCePowerStatus : PowerStatus
    {
        public static PowerStatus GetInstance()
        {
            return new WinCePowerStatus();
        }
    }

    /// <summary>
    /// Battery state of a Win32 workstation, as the device library reports it.
    /// </summary>
    public class Win32PowerStatus : PowerStatus
    {
        public static PowerStatus GetInstance()
        {
            return new Win32PowerStatus();
        }
    }

    /// <summary>
    /// Battery state of an iOS workstation, as the device library reports it.
    /// </summary>
    public class IosPowerStatus : PowerStatus
    {
        public static PowerStatus GetInstance()
        {
            return new IosPowerStatus();
        }
    }

    /// <summary>
    /// Wireless signal quality of a Win32 workstation, as the device library reports it.
    /// </summary>
    public class WirelessQualityWin32 : WirelessQuality
    {
        public static new WirelessQuality GetInstance()
        {
            return new WirelessQualityWin32();
        }
    }
}
