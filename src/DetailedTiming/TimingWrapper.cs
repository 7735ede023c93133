/*
 * Wraps the StopWatch singleton's detailed timing start and stop calls so that any exception is
 * swallowed and reported as a return value instead.
 */
using Elmetor.LES.MWS.Utils;

namespace Elmetor.Ops.DetailedTiming
{
    class TimingWrapper
    {
        public int StartTiming(string context)
        {
            try
            {
                return StopWatch.GetInstance().DtlTimingStart(context);
            }
            catch
            {
                // -1 signals that no timing bucket was started.
                return -1;
            }
        }

        public bool StopTiming(int bucket, string context)
        {
            try
            {
                StopWatch.GetInstance().DtlTimingStop(bucket, context);
                return true;
            }
            catch
            {
                // False only means the stop call threw; the exception itself is discarded.
                return false;
            }            
        }
    }
}
