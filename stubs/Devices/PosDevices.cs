// Stand-in for the POS device libraries: scale and coin dispenser result codes, workstation models, power and wireless state of this machine.
using System.Net.NetworkInformation;

namespace Elmetor.Les.PosDevices
{
    public enum ScaleResponseType
    {
        Weight,
        UnqualifiedWeight,
        CentreOfZeroRestored,
        Overload,
        Underload,
        Zero,
        Noise,
    }

    public enum ScaleResponseStatusType
    {
        Normal,
        Motion,
        Overload,
        Underload,
        Stable,
        Timeout,
        ZeroFailure,
    }

    public enum CoinDispenserStatusType
    {
        SUCCESS,
        FAIL,
        JAM_ERROR,
        NO_COIN_ERROR,
        NO_CONNECTION,
        DrawerEmpty,
        MotorError,
        DispenserNotResponding,
        Jammed,
    }

    /// <summary>Models of POS workstation hardware.</summary>
    public enum PCWSModels
    {
        Unknown,
    }
}

namespace PosManagedDevices
{
    /// <summary>Battery state of the workstation (see the base class).</summary>
    public class PowerStatus : Elmetor.PosManagedDevices.PowerStatus
    {
    }

    /// <summary>Network link quality of the workstation (see the base class).</summary>
    public class WirelessQuality : Elmetor.PosManagedDevices.WirelessQuality
    {
        private static readonly WirelessQuality s_Instance = new WirelessQuality();

        public static WirelessQuality GetInstance()
        {
            return s_Instance;
        }
    }
}

namespace Elmetor.PosManagedDevices
{
    /// <summary>Battery state of the workstation. A desktop workstation has no battery.</summary>
    public class PowerStatus
    {
        public virtual bool HasBattery
        {
            get { return false; }
        }

        public virtual bool IsBatteryLow
        {
            get { return false; }
        }

        public virtual bool IsBatteryCritical
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Network link quality in percent: 100 while this machine has a working network connection,
    /// 0 without one. Run measures it again.
    /// </summary>
    public class WirelessQuality
    {
        public WirelessQuality()
        {
            Run();
        }

        public int WLanSignalStrength { get; private set; }

        public void Run()
        {
            WLanSignalStrength = NetworkInterface.GetIsNetworkAvailable() ? 100 : 0;
        }
    }

    /// <summary>Device support classes (named by the code only through an alias).</summary>
    public static class DevSupClasses
    {
    }
}

namespace Simphony.PosManagedDevices
{
    /// <summary>Managed printers (named by the code only through an alias).</summary>
    public static class Printers
    {
    }
}
