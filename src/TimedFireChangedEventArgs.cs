/*
 * Event data holding an hours value, a minutes value and a detail link number. All three are set
 * once by the constructor and are read-only afterwards.
 */
using System;

namespace Elmetor.Ops
{
    public class TimedFireChangedEventArgs : EventArgs
    {
        public TimedFireChangedEventArgs(int hours, int minutes, int detailLink)
        {
            Hours = hours;
            Minutes = minutes;
            DetailLink = detailLink;
        }

        public int Hours { get; private set; }
        public int Minutes { get; private set; }
        public int DetailLink { get; private set; }
    }
}
