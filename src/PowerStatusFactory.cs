/*
 * Returns the platform's PowerStatus instance for Windows CE, Win32 or iOS. The checks run in that
 * order, so a later match wins, and the result is null when none match.
 */
using PosManagedDevices;
using System;

namespace Elmetor.Ops
{
    public class PowerStatusFactory
    {
        #region PUBLIC MEMBER FUNCTIONS

        public static PowerStatus GetPowerStatusInstance()
        {
            PowerStatus percInstance = null;

            // MSIL objects below are .NET objects, hence, separation to non-NET platform is important
            if (OS.IsWinCE)
            {
                percInstance = WinCePowerStatus.GetInstance();
            }

            if (OS.IsWin32)
            {
                percInstance = Win32PowerStatus.GetInstance();
            }

            if (OS.IsIOS)
            {
                percInstance = IosPowerStatus.GetInstance();
            }

            return percInstance;
        }

        #endregion

        #region PRIVATE MEMBERS

        /// <summary>
        /// The operating system is looked up once, when the static fields are initialized, and
        /// reused by every call.
        /// </summary>
        private static readonly OperatingSystem OS = OperatingSystem.GetInstance();
        #endregion
    }
}
