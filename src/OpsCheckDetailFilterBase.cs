namespace Elmetor.Ops
{
    /// <summary>
    /// CheckItem is called once per detail item. It sets Item and IncludeItem, which the caller
    /// reads after the call.
    /// </summary>
    public abstract class OpsCheckDetailFilterBase : ICheckDetailFilter
    {
        protected OpsContext m_OpsContext;
        protected string m_Arguments;
        protected bool m_IsExcludeFilter;
        protected object m_Item;
        protected bool m_IncludeItem;

        /// <summary>
        /// Filter is invoked for a single detail item.
        /// </summary>
        abstract public void CheckItem(object item);

        /// <summary>
        /// Create a new CheckDetailFilter.
        /// </summary>
        /// <param name="opsContext">The Ops Context</param>
        /// <param name="arguments">Optional arguments for the filter. Can be set through Employee Class properties </param>
        /// <param name="isExcludeFilter">True if the filter removes items, otherwise filter keeps items.</param>
        public OpsCheckDetailFilterBase(OpsContext opsContext, string arguments, bool isExcludeFilter)
        {
            this.m_OpsContext = opsContext;
            this.m_Arguments = arguments;
            this.m_IsExcludeFilter = isExcludeFilter;
        }

        #region ICheckDetailFilter properties

        public string Arguments
        {
            get
            {
                return m_Arguments;
            }
        }

        public bool IsExcludeFilter
        {
            get
            {
                return m_IsExcludeFilter;
            }
        }

        public object Item
        {
            get
            {
                return m_Item;
            }
        }

        /// <summary>
        /// Writable from outside, so code other than CheckItem can decide whether the item stays.
        /// </summary>
        public bool IncludeItem
        {
            get
            {
                return m_IncludeItem;
            }
            set
            {
                m_IncludeItem = value;
            }
        }

        #endregion
    }
}
