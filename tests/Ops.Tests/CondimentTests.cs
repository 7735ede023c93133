/*
 * Checks how RequiredCondimentBucket judges a parent item's required condiments against the
 * definition's minimum and maximum, and picks a threshold price level from the condiment count per
 * parent.
 */
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Xunit;

namespace Ops.Tests
{
    public class CondimentTests
    {
        /// <summary>
        /// Builds a bucket for a parent with the given sales count; perQuantity sets the class's
        /// CndmntQty flag, and each condiment count adds one condiment detail to Items.
        /// </summary>
        private static RequiredCondimentBucket Bucket(int parentCount, bool perQuantity, DbRequiredCondiment definition, params int[] condimentCounts)
        {
            var bucket = new RequiredCondimentBucket
            {
                ParentDetail = new DbMenuItemDetail { SalesCount = parentCount },
                ParentClass = new DbMenuItemClass { CndmntQty = perQuantity },
                Definition = definition,
            };
            foreach (int count in condimentCounts)
            {
                bucket.Items.Add(new DbMenuItemDetail { SalesCount = count });
            }
            return bucket;
        }

        [Fact]
        public void RequiredLimitsScaleWithTheParentQuantityOnlyWhenTheClassSaysSo()
        {
            var definition = new DbRequiredCondiment { MinimumValue = 1, MaximumValue = 2 };

            // With CndmntQty set and 3 parents, the limits become 3 and 6, so 2 condiments are too
            // few; adding 4 makes 6, which is both satisfied and full.
            var perQuantity = Bucket(3, true, definition, 2);
            Assert.False(perQuantity.Satisfied);
            Assert.False(perQuantity.Full);
            perQuantity.Items.Add(new DbMenuItemDetail { SalesCount = 4 });
            Assert.True(perQuantity.Satisfied);
            Assert.True(perQuantity.Full);

            // Without CndmntQty, the limits stay 1 and 2 whatever the parent count, so the same 2
            // condiments already fill the bucket.
            var perItem = Bucket(3, false, definition, 2);
            Assert.True(perItem.Satisfied);
            Assert.True(perItem.Full);

            // A parent count of -3 with -3 condiments still counts as satisfied.
            Assert.True(Bucket(-3, true, definition, -3).Satisfied);
        }

        [Fact]
        public void ThresholdPriceLevelFollowsTheCondimentCountPerParent()
        {
            var definition = new DbRequiredCondiment { Threshold1 = 3, Threshold1Level = 2, Threshold2 = 5, Threshold2Level = 3 };

            // 5 condiments on 2 parents is 2.5 each, below Threshold1, giving 0; 6 condiments is 3
            // each, reaching Threshold1 and its level 2; the same bucket given argument 4 returns
            // Threshold2's level 3.
            Assert.Equal(0, Bucket(2, true, definition, 5).GetThresholdOverrideLevel(0));
            Assert.Equal(2, Bucket(2, true, definition, 6).GetThresholdOverrideLevel(0));
            Assert.Equal(3, Bucket(2, true, definition, 6).GetThresholdOverrideLevel(4));

            definition.Threshold2Level = 0;
            // With Threshold2Level set to 0, 10 condiments on 2 parents (5 each) still gives
            // Threshold1's level 2.
            Assert.Equal(2, Bucket(2, true, definition, 10).GetThresholdOverrideLevel(0));
        }
    }
}
