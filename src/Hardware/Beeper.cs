/*
 * Sounds a beep through the current portability framework's Beep method.
 */
namespace Elmetor.Ops.Hardware
{
    class Beeper
    {
        public static void Beep()
        {
            // Try to beep.
            Elmetor.Portability.Framework.Current.Beep(false, 0, 0);
        }
    }
}
