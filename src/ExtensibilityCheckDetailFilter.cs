using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops
{
    public class ExtensibilityCheckDetailFilter : OpsCheckDetailFilterBase
    {
        /// <summary>
        /// Create a new CheckDetailFilter.
        /// </summary>
        /// <param name="opsContext">The Ops Context</param>
        /// <param name="arguments">Optional arguments for the filter. Can be set through Employee Class properties </param>
        /// <param name="isExcludeFilter">True if the filter removes items, otherwise filter keeps items.</param>
        public ExtensibilityCheckDetailFilter(OpsContext opsContext, string arguments, bool isExcludeFilter)
            : base(opsContext, arguments, isExcludeFilter)
        {
        }

        public override void CheckItem(object item)
        {
            // Each call starts from "include", with Item null unless a sorted detail is wrapped
            // below.
            m_Item = null;
            m_IncludeItem = true;

            if (m_OpsContext != null && item is SortedDetailBase)
            {
                CheckDetailItem detailItem = (item as SortedDetailBase).DetailItem;
                GuestCheck tempGuestCheck = m_OpsContext.OpsProcessor.CheckSession.GuestCheck;
                // The wrapper pairs the detail with the current guest check of the session.
                m_Item = new OpsCheckDetailItem(detailItem, tempGuestCheck);
            }

            // Do the Extensibility app to an object which implements ICheckDetailFilter.
            OpsCommand cmd = new OpsCommand();
            cmd.Command = OpsCommandType.RunExtensibilityApp;
            cmd.Arguments = Arguments;
            cmd.Sender = this;
            // The filter is passed as Sender. Whatever IncludeItem holds after this call is the
            // result for the item.
            m_OpsContext.ProcessCommand(cmd);
        }
    }
}
