// Stand-in for the portability library: a set collection and the platform services (the beeper writes to the console).
using System;
using System.Collections.Generic;

namespace Elmetor.Portability
{
    /// <summary>A set: each value is held once.</summary>
    public class UniqueSet<T> : HashSet<T>
    {
    }

    /// <summary>Platform services of the framework the application runs on.</summary>
    public class Framework
    {
        private static readonly Framework s_Current = new Framework();

        public static Framework Current
        {
            get { return s_Current; }
        }

        /// <summary>Sounds the beeper; frequency and duration 0 mean the platform's own.</summary>
        public void Beep(bool async, int frequency, int duration)
        {
            Console.WriteLine("[beeper] beep{0}", frequency > 0 ? string.Format(" {0} Hz {1} ms", frequency, duration) : string.Empty);
        }
    }
}

namespace Elmetor.Portability.Independent
{
    /// <summary>Facts about the machine the application runs on.</summary>
    public static class SystemInfo
    {
    }
}
