using System;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.ConsumerPay.Utility
{
    /// <summary>
    /// Static helpers that start, detect and kill the on-screen keyboard processes. Every start and
    /// kill failure is caught and logged, so callers never see an exception.
    /// </summary>
    internal class KeyBoardManager
    {
		
		/// <summary>
		/// Starts the OnScreen Keyboard / TabTip.
		/// </summary>
        public static void StartOnScreenKeyboard()
        {
            // Starting with Windows8 you can disable the internal osk keyboard and start the better-looking
            // TabTip keyboard.
            // Simply start the %CommonProgramFiles%\Microsoft Shared\ink\TabTip.exe process.
            // No need to move anything back at the end. There is probably a way to properly close TabTip
            // but usually it kills itself automatically once it has lost focus.
            string file = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)
                + @"\Microsoft Shared\ink\TabTip.exe";
            // File.Exists only decides between TabTip and osk. A failure in Process.Start is still
            // caught below and logged, and no keyboard appears.
            try
            {
                // When TabTip is not installed, the classic osk.exe in the system directory is
                // used instead.
                if (!System.IO.File.Exists(file))
                    file = Environment.SystemDirectory + @"\" + "osk.exe";
                Process.Start(file);
            }
            catch (Exception e)
            {
                OpsLogger.LogAlways("!!! " + "KeyBoardManager.StartOnScreenKeyboard generated exception: " + e.ToString());
            }
        }
		
		/// <summary>
		/// Starts the proper OnScreen Keyboard based on OS.
		/// </summary>
        public static void StartOnScreenKeyboardNewerOS()
        {

            // The return value is discarded and WindowsDir stays empty, so the lookup below
            // receives an empty directory.
            Environment.GetEnvironmentVariable("WINDIR");
            string WindowsDir = string.Empty;
            string SysKbd = string.Empty;
            // Ms stays 0 unless the 64-bit osk fallback path sets it, so the sleep after the
            // launch is normally skipped.
            int Ms = 0; //5500ms is the largets amount of time the 64bit OS would wait until osk.exe is loaded 

            try
            {
                // SysKbd is filled by reference. An empty result means no keyboard was found and
                // the osk.exe fallback applies.
                Elmetor.PosCore.Common.Classes.OnScreenKybdHelper.LookUpSysKbdOnWin8OrNewer(WindowsDir, ref SysKbd);
                if(string.IsNullOrEmpty(SysKbd))
                {
                    bool Is64BitOS = Elmetor.PosCore.Common.Classes.OnScreenKybdHelper.Is64Bit(); // To check if current OS is 64 bit      

                    SysKbd = "osk.exe";
                    // The wait applies only when osk is not already running on a 64-bit OS. If osk
                    // is running, the launch proceeds without the delay.
                    if (Is64BitOS && false == CheckForOsk()) // To check osk.exe process for the 64bit OS system 
                    {
                        Ms = 5500;
                    }
                }
                Process.Start(SysKbd);
                // This blocks the calling thread, which may be the UI thread, for up to 5.5
                // seconds.
                System.Threading.Thread.Sleep(Ms); //Make the thread sleep if needed
            }
            catch (Exception e)
            {
                OpsLogger.LogAlways("!!! " + "KeyBoardManager.StartOnScreenKeyboardNewerOS generated exception: " + e.ToString());
            }
        }
		
		/// <summary>
		/// Kills both the OnScreenKeyboard and TabTip processes, if active.
		/// </summary>
        public static void KillOnScreenKeyboard()
        {
            // GetProcessesByName is queried again for each kill. A process that exits between the
            // count and the kill can throw, which the catch absorbs.
            try
            {
                // Find the OSK process, get it's Process object, and kill it.
                if (Process.GetProcessesByName("TabTip").Count() > 0)
                {
                    Process.GetProcessesByName("TabTip").ToList().ForEach(x => x.Kill());
                }
                if (Process.GetProcessesByName("osk").Count() > 0)
                {
                    Process.GetProcessesByName("osk").ToList().ForEach(x => x.Kill());
                }
            }
            catch (Exception e)
            {
                // The message names StartOnScreenKeyboard even though this is the kill path, so
                // search logs for that text.
                LogCustomEvents.LogInfo("KeyBoardManager.StartOnScreenKeyboard generated exception: " + e.ToString());
            }
        }
		
		/// <summary>
		/// Checks for newer OS.
		/// </summary>
		/// <returns>
		/// true if newer OS, false otherwise.
		/// </returns>
        public static bool CheckForNewerOS()
        {
            if (Elmetor.PosCore.Common.Classes.OnScreenKybdHelper.IsWindows8OrNewer())
            {
               return true;                
            }
            else
            {
                return false;
            }
        }
		
		/// <summary>
		/// Checks for TabTip.
		/// </summary>
		/// <returns>
		/// true if Tab Tip is found; otherwise, false.
		/// </returns>
        public static bool CheckForTabTip()
        {
            if (Process.GetProcessesByName("TabTip").Count() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		
		/// <summary>
		/// Checks for osk.exe.
		/// </summary>
		/// <returns>
		/// true if osk.exe is found; otherwise, false.
		/// </returns>
        public static bool CheckForOsk()
        {
            if (Process.GetProcessesByName("osk").Count() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
