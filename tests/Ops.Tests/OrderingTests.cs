using Elmetor.Ops.State;
using Xunit;

namespace Ops.Tests
{
    public class OrderingTests
    {
        [Fact]
        public void EnteringACountDropsAnEarlierForSplit()
        {
            var totals = new LineTotals();
            totals.For = 3;
            totals.Count = 2;

            Assert.Equal(2, totals.Count);
            Assert.Equal(1, totals.For);
            Assert.False(totals.ForEntered);
        }
    }
}
