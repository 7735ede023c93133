/*
 * Holds one bucket's condiment details: Items for ordinary entries and ItemsInTheNoState for
 * entries modified by the no prefix.
 */
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.Ops.CommandHandlers;

namespace Elmetor.Ops.State
{
    internal class CondimentBucketBase
    {
        public List<DbMenuItemDetail> Items = new List<DbMenuItemDetail>();
        public List<DbMenuItemDetail> ItemsInTheNoState = new List<DbMenuItemDetail>();

        /// <summary>
        /// Sums SalesCount over Items only, so no-state entries never count and an empty bucket
        /// gives 0.
        /// </summary>
        public int ItemCount
        {
            get
            {
                int rVal = 0;
                foreach (DbMenuItemDetail item in Items)
                    rVal += item.SalesCount;
                return rVal;
            }
        }
    }
}
