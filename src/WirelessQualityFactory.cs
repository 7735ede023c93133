/*
 * Returns WirelessQualityWin32's instance when the OperatingSystem object, fetched once into a
 * static field, reports Win32, otherwise WirelessQuality's.
 */
using PosManagedDevices;

namespace Elmetor.Ops
{
    public class WirelessQualityFactory
    {
        private static readonly OperatingSystem OS = OperatingSystem.GetInstance();

        public static WirelessQuality GetWirelessQualityInstance()
        {
            if (OS.IsWin32)
            {
                return WirelessQualityWin32.GetInstance();
            }
            else
            {
                return WirelessQuality.GetInstance();
            }
        }
    }
}
