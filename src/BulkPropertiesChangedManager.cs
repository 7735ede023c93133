/*
 * Turns bulk property-change notifications from a context object into name-to-value dictionaries.
 * The constructor subscribes to the context's BulkPropertiesChanged event and caches PropertyInfo
 * entries for the properties that the user context accepts. Each event, and each GetAll call, goes
 * through GetEventData, which asks the user context for a value for every cached name. Event
 * results are then passed to the user context's PropertiesChanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Elmetor.Ops
{
    public class BulkPropertiesChangedEventArgs : EventArgs
    {
        public BulkPropertiesChangedEventArgs(IList<string> properties)
        {
            this.Properties = properties;
        }

        public virtual IList<string> Properties { get; internal set; }
    }

    public class BulkPropertyValueList : Dictionary<string, object>
    {
        public BulkPropertyValueList()
        { }
    }

    public class BulkPropertiesChangedManagerEventArgs : EventArgs
    {
        public BulkPropertiesChangedManagerEventArgs(BulkPropertyValueList properties)
        {
            this.Properties = properties;
        }
        public virtual BulkPropertyValueList Properties { get; internal set; }
    }



    public class BulkPropertiesChangedManager
    {
        private IBulkNotifyPropertiesChanged m_Context;
        private IBulkPropertiesChangedManagerContext m_UserContext;
        /// <summary>
        /// Cache of accepted properties, keyed by name. Only names found here produce entries, so
        /// names in an event that are not cached are silently skipped.
        /// </summary>
        private Dictionary<string, PropertyInfo> m_PropertyInfo = new Dictionary<string, PropertyInfo>();

        public BulkPropertiesChangedManager(IBulkNotifyPropertiesChanged context, IBulkPropertiesChangedManagerContext userContext)
        {
            m_Context = context;
            m_UserContext = userContext;

            m_Context.BulkPropertiesChanged += new BulkPropertiesChangedEventHandler(BulkPropertiesChangedEvent);
            // GetProperties returns only public properties. The indexer assignment means a
            // repeated name overwrites the earlier entry instead of throwing, as Add would.
            foreach (var p in m_Context.GetType().GetProperties())
            {
                if (m_UserContext.ValidProperty(p))
                    m_PropertyInfo[p.Name] = p;
            }
        }

        /// <summary>
        /// Asks for every cached property name and sends m_Context as the sender, so the result
        /// matches what an event naming all accepted properties would produce.
        /// </summary>
        public BulkPropertyValueList GetAll()
        {
            List<string> properties = new List<string>();

            foreach (var p in m_PropertyInfo)
            {
                properties.Add(p.Key);
            }
            var e = new BulkPropertiesChangedEventArgs(properties);

            return GetEventData(m_Context, e);
        }

        private void BulkPropertiesChangedEvent(object sender, BulkPropertiesChangedEventArgs e)
        {
            BulkPropertyValueList propertyList = GetEventData(sender, e);
            m_UserContext.PropertiesChanged(sender, propertyList);
        }


        private BulkPropertyValueList GetEventData(object sender, BulkPropertiesChangedEventArgs e)
        {
            BulkPropertyValueList propertyList = new BulkPropertyValueList();

            // A null sender or an empty name list yields an empty dictionary. e.Properties itself
            // must be non-null.
            if (sender == null || e.Properties.Count == 0)
                return propertyList;

            foreach (string propName in e.Properties)
            {
                PropertyInfo pInfo = null;
                if (m_PropertyInfo.TryGetValue(propName, out pInfo))
                {
                    // The name is copied because GetProperty takes it by ref and may change the
                    // key stored in the result. If two names map to the same key, the later one
                    // overwrites the earlier one.
                    var name = propName;
                    // Values are always read from m_Context. The sender is used only for the null
                    // check above.
                    var value = m_UserContext.GetProperty(pInfo, m_Context, ref name);
                    propertyList[name] = value;
                }
            }
            return propertyList;
        }

    }
}
