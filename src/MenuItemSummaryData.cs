/*
 * Gives callers read-only lookups into the processor's menu item summary dictionary, returning an
 * empty entry instead of failing when nothing matches.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility;
using Elmetor.Ops;

namespace Elmetor.Ops
{
    /// <summary>
    /// Provides read-only access to item status information
    /// </summary>
    [APIIgnoreClass]
    public class MenuItemSummaryData
    {
        OpsProcessor _op;
        OpsContext _oc;

        internal MenuItemSummaryData(OpsProcessor op, OpsContext oc)
        {
            _op = op;
            _oc = oc;
        }

        public MenuItemSummaryEntry this[long miObjectNumber]
        {
            get
            {
                if (_op != null && _oc != null && _op.DataStore != null && _op.MenuItemSummaryList.ContainsKey(miObjectNumber))
                {
                    return _op.MenuItemSummaryList[miObjectNumber];
                }
                // An empty entry reports zero counts and false flags, so callers need no null
                // check.
                return new MenuItemSummaryEntry();
            }
        }
    }
}
