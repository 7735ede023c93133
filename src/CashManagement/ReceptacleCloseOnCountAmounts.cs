using System.Collections.Generic;
using Elmetor.CashManagement;

namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// A value type holding a receptacle to close, its template and its close on count amounts. A
    /// default instance has null members, so create it through the constructor to get a usable
    /// list.
    /// </summary>
    internal struct ReceptacleCloseOnCountAmounts
    {
        /// <summary>
        /// The receptacle to be closed
        /// </summary>
        internal CGwReceptacleDetail ClosingReceptacle;

        /// <summary>
        /// The template of the closing receptacle
        /// </summary>
        internal Elmetor.PosCore.DataStore.DbRecords.DbCmReceptacleTemplate ClosingTemplate;

        /// <summary>
        /// List of close on count amounts in the receptacle 
        /// </summary>
        internal List<CloseOnCountAmount> CloseOnCountAmounts;

        /// <summary>
        /// Create new object with the given receptacle and empty close on count amount list
        /// </summary>
        /// <param name="receptacle">receptacle to be closed</param>
        internal ReceptacleCloseOnCountAmounts(CGwReceptacleDetail receptacle)
        {
            ClosingReceptacle = receptacle;
            // The template is left null here and is expected to be set by the caller.
            ClosingTemplate = null;
            CloseOnCountAmounts = new List<CloseOnCountAmount>();
        }
    }
}
