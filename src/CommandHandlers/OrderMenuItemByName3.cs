namespace Elmetor.Ops.CommandHandlers
{
    using System.Collections.Generic;
    using Elmetor.Ops.Input  ;
    using Elmetor.PosCore.DataStore.DbRecords ;

    /// <summary>
    /// OrderMenuItemByName3 implementation
    /// </summary>
    internal class OrderMenuItemByName3 : OrderMenuItem
    {
        /// <summary>
        /// Filter for Name3
        /// </summary>
        /// <param name="req">Search request</param>
        /// <param name="miList">Menu item list</param>
        protected override void FilterByNameType(SearchRequest req, SortedList<int,  DbMenuItemDefinition > miList)
        {
            // Only items with a non-empty third name become search entries, keyed by menu item
            // number; items without one are left out of the search.
            foreach (var mi in miList)
            {
                if (mi.Value.Name3.ToString().Length > 0)
                {
                    req.Add(mi.Key, mi.Value.Name3);
                }
            }
        }
    }
}
