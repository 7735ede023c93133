/*
 * Reports which target device platform and which operating system the code runs on, by comparing
 * the static CPCPlatform values with enum members. Platform checks the target platform for
 * specific hardware builds and uses the OPS context only to tell an iPod from an iPad on iOS.
 * OperatingSystem checks the OS platform type and is a single instance created on first request.
 * Both read the CPCPlatform values on every property access rather than storing them.
 */
using SimphonyUtilities.CPCPlatform;
using static SimphonyUtilities.CPCPlatform.SimphonyEnvironment;

namespace Elmetor.Ops
{
    public class Platform
    {
        /// <summary>
        /// Read only by IsIPod and IsIPad; when it is null, both report false.
        /// </summary>
        private OpsContext m_OpsContext;

        public Platform(OpsContext opsContext)
        {
            m_OpsContext = opsContext;
        }

        public bool IsWin32
        {
            get
            {
                return CPCPlatform.TargetPlatform == ETargetPlatform.Win32;
            }
        }
        public bool IsWinCE_WS4LXSDK_R3T
        {
            get
            {
                return CPCPlatform.TargetPlatform == ETargetPlatform.WinCE_WS4LXSDK_R3T;
            }
        }
        public bool IsWinCE_DT430
        {
            get
            {
                return CPCPlatform.TargetPlatform == ETargetPlatform.WinCE_DT430;
            }
        }
        public bool IsWinCE_MC55A
        {
            get
            {
                return CPCPlatform.TargetPlatform == ETargetPlatform.WinCE_MC55A;
            }
        }
        public bool IsWinCE_Protege
        {
            get
            {
                return CPCPlatform.TargetPlatform == ETargetPlatform.WinCE_Protege;
            }
        }
        public bool IsWinCE_mTablet
        {
            get
            {
                return CPCPlatform.TargetPlatform == ETargetPlatform.WinCE_mTablet;
            }
        }
        public bool IsAndroid_mTablet
        {
            get
            {
                return CPCPlatform.TargetPlatform == ETargetPlatform.Android_mTablet;
            }
        }
        public bool IsWinCE_MC40
        {
            get
            {
                return CPCPlatform.TargetPlatform == ETargetPlatform.WinCE_MC40;
            }
        }
        public bool IsAndroid_MC40
        {
            get
            {
                return CPCPlatform.TargetPlatform == ETargetPlatform.Android_MC40;
            }
        }
        public bool IsIPod
        {
            get
            {
                // An iOS target alone is not enough; the device type comes from the context.
                return CPCPlatform.TargetPlatform == ETargetPlatform.iOS  
                    && m_OpsContext != null && m_OpsContext.iOSDeviceType == IOSDeviceType.iPod;
            }
        }
        public bool IsIPad
        {
            get
            {
                return CPCPlatform.TargetPlatform == ETargetPlatform.iOS
                    && m_OpsContext != null
                    && m_OpsContext.iOSDeviceType == IOSDeviceType.iPad;
            }
        }
        public bool IsWinCE
        {
            get
            {
                // True for any of the six WinCE targets checked above; the Win32, Android and iOS
                // targets give false.
                return IsWinCE_WS4LXSDK_R3T
                        || IsWinCE_DT430
                        || IsWinCE_Protege
                        || IsWinCE_MC55A
                        || IsWinCE_mTablet
                        || IsWinCE_MC40 ;
            }
        }

        public override string ToString()
        {
            // Returns the target platform's enum name.
            return CPCPlatform.TargetPlatform.ToString();
        }
    }

    public class OperatingSystem
    {
        /// <summary>
        /// The private constructor means instances come only from GetInstance.
        /// </summary>
        private OperatingSystem()
        {

        }

        private static OperatingSystem operatingSystem = null;

        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static OperatingSystem GetInstance()
        {
            if (operatingSystem == null)
            {
                operatingSystem = new OperatingSystem();
            }
            return operatingSystem;
        }
        public bool IsWin32
        {
            get
            {
                return CPCPlatform.OsPlatformType == EOsPlatformType.Win32;
            }
        }
        public bool IsNotWin32
        {
            get
            {
                // This is not simply the negation of IsWin32. It is true only for the five listed
                // OS types, so an OS type outside these and Win32 makes both IsWin32 and
                // IsNotWin32 false.
                return IsAndroid || IsIOS || IsLinux || IsUnix || IsWinCE;
            }
        }
        public bool IsWinCE
        {
            get
            {
                return CPCPlatform.OsPlatformType == EOsPlatformType.WinCE;
            }
        }
        public bool IsIOS
        {
            get
            {
                return CPCPlatform.OsPlatformType == EOsPlatformType.IOS;
            }
        }
        public bool IsAndroid
        {
            get
            {
                return CPCPlatform.OsPlatformType == EOsPlatformType.Android;
            }
        }
        public bool IsLinux
        {
            get
            {
                return CPCPlatform.OsPlatformType == EOsPlatformType.Linux;
            }
        }
        public bool IsUnix
        {
            get
            {
                return CPCPlatform.OsPlatformType == EOsPlatformType.Unix;
            }
        }
        public override string ToString()
        {
            // Returns the OS platform type's enum name.
            return CPCPlatform.OsPlatformType.ToString();
        }
    }
}
