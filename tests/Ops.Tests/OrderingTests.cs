/*
 * Checks the LineTotals rules for entering a count after a "for" split, and for negating a line to
 * void it.
 */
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
            // Setting Count after For resets For to 1 and clears ForEntered, so the later count
            // replaces the split.
            totals.For = 3;
            totals.Count = 2;

            Assert.Equal(2, totals.Count);
            Assert.Equal(1, totals.For);
            Assert.False(totals.ForEntered);
        }

        [Fact]
        public void NegatingForAVoidFlipsQuantitiesAndTotalButNotPrice()
        {
            var totals = new LineTotals();
            totals.Count = 2;
            totals.Price = 4.50m;
            totals.Total = 9.00m;

            // Negate flips Count and Total but keeps Price positive, and marks the count as
            // entered.
            totals.Negate();

            Assert.Equal(-2, totals.Count);
            Assert.Equal(-9.00m, totals.Total);
            Assert.Equal(4.50m, totals.Price);
            Assert.True(totals.CountEntered);
        }
    }
}
