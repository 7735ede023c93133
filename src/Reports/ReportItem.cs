/*
 * Pairs a report number with its display name for report lists.
 */
namespace Elmetor.Ops.Reports
{
    public class ReportItem
    {
        public int ReportNumber;
        public string ReportName;
    }
}
