namespace Elmetor.Ops.CommandHandlers
{
    using System.Collections.Generic;
    using Elmetor.Ops.Input;
    using Elmetor.Ops.State;
    using Elmetor.PosCore.DataStore.DbRecords;
    
    /// <summary>
    /// OrderMenuItemByName2 implementation
    /// </summary>
    internal class OrderMenuItemByName2 : OrderMenuItem
    {
        /// <summary>
        /// Filter for Name2
        /// </summary>
        /// <param name="req">Search request</param>
        /// <param name="miList">Menu item list</param>
        protected override void FilterByNameType(SearchRequest req, SortedList<int,  DbMenuItemDefinition > miList)
        {
            // Only items with a non-empty second name become search entries, keyed by menu item
            // number, so items lacking that name cannot be found by this search.
            foreach (var mi in miList)
            {
                if (mi.Value.Name2.ToString().Length > 0)
                {
                    req.Add(mi.Key, mi.Value.Name2);
                }
            }
        }
    }
}
