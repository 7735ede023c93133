/*
 * One totals row: a name, display text for the counted, expected and variance amounts, and a
 * reason name.
 */
namespace Elmetor.Ops
{
    public class TotalsGrid
    {
        public string Name;
        public string DisplayCounted;
        public string DisplayExpected;
        public string DisplayVariance;
        public string ReasonName;
    }
}
