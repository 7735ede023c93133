// Stand-in for the platform utilities: answers for this machine as a Win32 workstation and maps gateway folders under the folder of the running assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SimphonyUtilities.CPCPlatform
{
    public enum ETargetPlatform
    {
        Win32,
        WinCE_WS4LXSDK_R3T,
        WinCE_DT430,
        WinCE_MC55A,
        WinCE_Protege,
        WinCE_mTablet,
        Android_mTablet,
        WinCE_MC40,
        Android_MC40,
        iOS,
        CPC_ANDROID,
        CPC_M_TABLET,
        HANDHELD,
        HHT,
        Handheld2120_Itorix,
        MX,
        Mobile,
        P16,
        QSR,
        SimphonyPOS,
        TproTablet,
    }

    public enum EOsPlatformType
    {
        Win32,
        WinCE,
        WINCE,
        IOS,
        Android,
        ANDROID,
        Mobile_Android,
        Linux,
        Unix,
    }

    public enum EDeviceTypeDetail
    {
        None,
        PMI10,
        SimphonyPosTablet,
    }

    /// <summary>Folders of the gateway installation, mapped by CPCRuntime.MapPath.</summary>
    public enum EGatewayFolder
    {
        serviceHost,
        egateway,
        handlers,
        Sim,
    }

    /// <summary>Raised by the runtime when a tablet is docked or undocked.</summary>
    public class CPCMTabletStateChangedEventArgs : EventArgs
    {
        private readonly bool m_Docked;

        public CPCMTabletStateChangedEventArgs(bool docked)
        {
            m_Docked = docked;
        }

        public bool IsDocked()
        {
            return m_Docked;
        }
    }

    /// <summary>Named events shared between parts of the application.</summary>
    public static class CPCEvents
    {
        private static readonly Dictionary<string, ManualResetEvent> s_Events = new Dictionary<string, ManualResetEvent>();

        public static ManualResetEvent GetEvent(string name)
        {
            lock (s_Events)
            {
                ManualResetEvent ev;
                if (!s_Events.TryGetValue(name, out ev))
                {
                    ev = new ManualResetEvent(false);
                    s_Events.Add(name, ev);
                }
                return ev;
            }
        }
    }

    /// <summary>Network configuration of this machine.</summary>
    public static class IPConfiguration
    {
        public static string GetIPAddress()
        {
            try
            {
                foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(address))
                    {
                        return address.ToString();
                    }
                }
            }
            catch (SocketException)
            {
            }
            return IPAddress.Loopback.ToString();
        }
    }
}

namespace SimphonyUtilities.CPCPlatform
{
    /// <summary>The environment the application runs in: its platform and its runtime services.</summary>
    public static class SimphonyEnvironment
    {
        /// <summary>The platform this workstation runs on: a Win32 workstation.</summary>
        public static class CPCPlatform
        {
            public static ETargetPlatform TargetPlatform
            {
                get { return ETargetPlatform.Win32; }
            }

            public static EOsPlatformType OsPlatformType
            {
                get { return EOsPlatformType.Win32; }
            }

            public static EDeviceTypeDetail DeviceDetailType
            {
                // A Win32 desktop workstation has no tablet or handheld model to name.
                get { return EDeviceTypeDetail.None; }
            }
        }

        /// <summary>Runtime services: folder mapping and runtime events.</summary>
        public static class CPCRuntime
        {
            public static event EventHandler CPCRuntimeEventTriggered;

            private static string RootPath
            {
                get { return AppDomain.CurrentDomain.BaseDirectory; }
            }

            /// <summary>
            /// Path of the file in the given folder; with no file name, the folder itself. The
            /// platform's folders are there as on an installed workstation (made when missing).
            /// </summary>
            public static string MapPath(EGatewayFolder folder, string fileName)
            {
                string dir;
                switch (folder)
                {
                    case EGatewayFolder.egateway:
                        dir = Path.Combine(RootPath, "EGateway");
                        break;
                    case EGatewayFolder.handlers:
                        dir = Path.Combine(RootPath, "Handlers");
                        break;
                    case EGatewayFolder.Sim:
                        dir = Path.Combine(RootPath, "Sim");
                        break;
                    default:
                        dir = RootPath;
                        break;
                }
                Directory.CreateDirectory(dir);
                return string.IsNullOrEmpty(fileName) ? dir : Path.Combine(dir, fileName);
            }

            /// <summary>The file name for this platform: the name part of the stored origin path.</summary>
            public static string GetFileName(string fileNameOrigin)
            {
                if (string.IsNullOrEmpty(fileNameOrigin))
                {
                    return string.Empty;
                }
                return Path.GetFileName(fileNameOrigin.Replace('\\', Path.DirectorySeparatorChar));
            }
        }
    }
}
