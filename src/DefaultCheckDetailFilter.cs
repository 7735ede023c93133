using Elmetor.PosCore.Checks;

namespace Elmetor.Ops
{
    public class DefaultCheckDetailFilter : OpsCheckDetailFilterBase
    {
        /// <summary>
        /// With no arguments, an exclude filter keeps everything, and an include filter drops every
        /// sorted detail item.
        /// </summary>
        private string[] m_filterItems = new string[0];

        public DefaultCheckDetailFilter(OpsContext opsContext, string arguments, bool isExcludeFilter)
            : base(opsContext, arguments, isExcludeFilter)
        {
            if (arguments != null)
            {
                // Entries are compared with the exact text of DetailTypeSortOrder.ToString(). They
                // are not trimmed, so "A; B" yields " B".
                m_filterItems = arguments.Split(';');
            }
        }

        public override void CheckItem(object item)
        {
            m_Item = item;
            // Items that are not sorted details are always kept.
            if(item is SortedDetailBase)
            {
                string detailTypeSortOrder = (item as SortedDetailBase).DetailTypeSortOrder.ToString();
                if (m_IsExcludeFilter)
                {
                    foreach (string filterItem in m_filterItems) // if there's a match for SortOrder that we should exclude, filter the item
                    {
                        if (detailTypeSortOrder == filterItem)
                        {
                            m_IncludeItem = false;
                            return;
                        }
                    }
                }
                else
                {
                    foreach (string filterItem in m_filterItems) // if there's a match for SortOrder that we should include, show the item
                    {
                        if (detailTypeSortOrder == filterItem)
                        {
                            m_IncludeItem = true;
                            return;
                        }
                    }

                    // Since the filter is not for exclusion, we can exit since we didn't find the item we're looking for
                    m_IncludeItem = false;
                    return;
                }
            }
            m_IncludeItem = true;
            return;
        }
    }
}
