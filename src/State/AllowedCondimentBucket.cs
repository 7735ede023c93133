/*
 * Counts condiments ordered against one required-condiment definition.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using System;

namespace Elmetor.Ops.State
{
    class AllowedCondimentBucket : CondimentBucketBase
    {
        /// <summary>
        /// ObjectNumber of the Menu Item
        /// </summary>
        public int Number;
        public DbRequiredCondiment Definition;

        public bool Satisfied
        {
            get 
            { 
                // Compares magnitudes, so a count of -3 meets a minimum of 2; Definition must be
                // set before this is read.
                return Math.Abs(this.ItemCount) >= Math.Abs(this.Definition.MinimumValue); 
            }
        }
    }
}
