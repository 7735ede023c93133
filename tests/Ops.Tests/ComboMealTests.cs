/*
 * Checks that SortComboByPriority puts combos with a set priority first in ascending order, puts
 * combos with priority 0 after them all, and breaks ties by object number.
 */
using System.Collections.Generic;
using System.Linq;
using Elmetor.Ops.ComboMeal;
using Elmetor.PosCore.DataStore.DbRecords;
using Xunit;

namespace Ops.Tests
{
    public class ComboMealTests
    {
        [Fact]
        public void CombosSortByPriorityWithUnsetPriorityLastAndObjectNumberBreakingTies()
        {
            var combos = new List<DbCombo>
            {
                new DbCombo { Priority = 0, ObjectNumber = 2 },
                new DbCombo { Priority = 3, ObjectNumber = 1 },
                new DbCombo { Priority = 0, ObjectNumber = 1 },
                new DbCombo { Priority = 1, ObjectNumber = 9 },
                new DbCombo { Priority = 1, ObjectNumber = 4 },
            };

            combos.Sort(new SortComboByPriority());

            // Input order is 0/2, 3/1, 0/1, 1/9, 1/4; sorted, the two priority-1 combos come first
            // (4 before 9), then 3/1, then both priority-0 combos by object number.
            Assert.Equal(new[] { "1/4", "1/9", "3/1", "0/1", "0/2" }, combos.Select(c => c.Priority + "/" + c.ObjectNumber));
        }
    }
}
