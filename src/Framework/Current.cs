using System.Diagnostics;
using System.Reflection;

namespace Elmetor.Ops.Framework
{
    /// <summary>
    /// Facts about the running program.
    /// </summary>
    public static class Current
    {
        /// <summary>
        /// Full path of the program this process was started from.
        /// </summary>
        public static string GetEntryAssemblyName()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null && !string.IsNullOrEmpty(entry.Location))
            {
                return entry.Location;
            }
            return Process.GetCurrentProcess().MainModule.FileName;
        }
    }
}
