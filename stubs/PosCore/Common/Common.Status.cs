// Stand-in for the POS core status helpers: the job that keeps this workstation's status bits up to date, the visual state ids and enum counting.
using Elmetor.LES.MWS.SystemServices.Jobs;
using Elmetor.PosCore.DataStore;

namespace Elmetor.PosCore.Common
{
    /// <summary>
    /// A recurring job that sends this workstation's status data (open checks, tables) to the posting interface.
    /// </summary>
    public class UpdateStatusBitsJob : Job
    {
        private const int PeriodMs = 60000;

        private readonly PostingInterface mPosting;
        private readonly DataDistributionClient mDistribution;

        private UpdateStatusBitsJob(PostingInterface posting, DataDistributionClient distribution)
            : base(posting, PeriodMs, PeriodMs, 0)
        {
            mPosting = posting;
            mDistribution = distribution;
        }

        public DataDistributionClient Distribution
        {
            get { return mDistribution; }
        }

        public static JobQueueItem StartJob(PostingInterface posting, DataDistributionClient distribution)
        {
            return JobProcessor.QueueJob(new UpdateStatusBitsJob(posting, distribution));
        }

        public static void StopJob(JobQueueItem item)
        {
            JobProcessor.CancelJob(item);
        }

        public override void Run()
        {
            if (mPosting != null)
            {
                mPosting.UpdateStatusData();
            }
        }
    }

    public static class EnumUtils
    {
        /// <summary>How many members the enum type declares.</summary>
        public static int CountEnumEntries(System.Type enumType)
        {
            return System.Enum.GetValues(enumType).Length;
        }
    }

    /// <summary>The layouts the transaction screen can show.</summary>
    public static class VisualStates
    {
        /// <summary>Items with their values: the default layout.</summary>
        public const int ItemValue = 0;
    }
}

namespace Elmetor.PosCore.Common
{
    public static class EnumerableFilter
    {
        /// <summary>The items that pass the test (as Where).</summary>
        public static System.Collections.Generic.IEnumerable<T> Filter<T>(this System.Collections.Generic.IEnumerable<T> items, System.Func<T, bool> test)
        {
            return System.Linq.Enumerable.Where(items, test);
        }
    }
}
