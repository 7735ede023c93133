/*
 * Builds each filter directly and checks its verdicts. The detail filter takes one item at a time
 * through CheckItem and answers through IncludeItem. The menu item filter is narrowed by setting
 * its fields and reset by Clear. The cashier list is narrowed by setting its filter's revenue
 * center and read through FilteredList.
 */
using System.Linq;
using Elmetor.Ops;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Xunit;

namespace Ops.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// IncludeItem is read right after CheckItem, so each call reports on the item just passed
        /// in.
        /// </summary>
        private static bool Keeps(DefaultCheckDetailFilter filter, object item)
        {
            filter.CheckItem(item);
            return filter.IncludeItem;
        }

        [Fact]
        public void CheckDetailFilterDropsOrKeepsTheListedSortOrdersAndAlwaysKeepsOtherItems()
        {
            // With true, the semicolon list "3;5" names sort orders to drop: order 5 goes and
            // order 1 stays.
            var exclude = new DefaultCheckDetailFilter(null, "3;5", true);
            Assert.False(Keeps(exclude, new SortedDetailBase { DetailTypeSortOrder = 5 }));
            Assert.True(Keeps(exclude, new SortedDetailBase { DetailTypeSortOrder = 1 }));

            // With false, only the listed orders pass, yet an object that is not a
            // SortedDetailBase still passes.
            var include = new DefaultCheckDetailFilter(null, "3;5", false);
            Assert.True(Keeps(include, new SortedDetailBase { DetailTypeSortOrder = 3 }));
            Assert.False(Keeps(include, new SortedDetailBase { DetailTypeSortOrder = 1 }));
            Assert.True(Keeps(include, "not a sorted detail"));
        }

        [Fact]
        public void MenuItemFilterIsClearOnTheDefaultRevenueCenterAndActiveOnAnyNarrowing()
        {
            // 4 is the default revenue center: moving to 5 activates the filter, and Clear puts
            // back 4.
            var filter = new MenuItemFilterParameters(4);
            Assert.True(filter.IsClear);

            filter.RevCtrId = 5;
            Assert.True(filter.IsFilterActive);
            filter.Clear();
            Assert.Equal(4, filter.RevCtrId);
            Assert.True(filter.IsClear);

            // An index of 0 leaves the filter clear, while a null special count activates it.
            filter.MenuItemSluIndex = 0;
            Assert.True(filter.IsClear);
            filter.SelectSpecialCount = null;
            Assert.True(filter.IsFilterActive);
        }

        [Fact]
        public void CashierListFilteredByRevenueCenterAloneKeepsOnlyItsCashiers()
        {
            var list = new CashierInfoList();
            list.Add(new CashierInfo(new DbCashier { CashierID = new CashierID(1), ObjectNumber = 1 }, 1, (DataStoreClient)null, 1));
            list.Add(new CashierInfo(new DbCashier { CashierID = new CashierID(2), ObjectNumber = 2 }, 2, (DataStoreClient)null, 1));

            // Only the second cashier was built with 2 as its second argument, matching revenue
            // center 2 here, so only cashier number 2 remains.
            list.Filter.RevenueCenter = new EmployeeRevenueCenter((DataStoreClient)null, 2, 1);

            Assert.Equal(new[] { 2 }, list.FilteredList.Select(c => c.CashierNumber));
        }
    }
}
