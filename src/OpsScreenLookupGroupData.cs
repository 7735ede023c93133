using System;
using System.Collections.Generic;

using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops
{
    /// <summary>
    /// Lookup data for a particular group
    /// </summary>
    public class OpsScreenLookupGroupData
    {
        /// <summary>
        /// Create a empty lookup data record set
        /// </summary>
        public OpsScreenLookupGroupData()
        {
        }


        private int _group;
        
        /// <summary>
        /// Set and get group number.
        /// </summary>
        public int Group
        {
            get { return _group; }
            set { _group = value; }
        }

        /// <summary>
        /// Starts as an empty list, so callers can add records without a null check. The setter
        /// replaces the instance, so references to the old list no longer follow Records.
        /// </summary>
        private List<DbRecordBase> _records = new List<DbRecordBase>();

        /// <summary>
        /// Set and get the record set.
        /// </summary>
        public List<DbRecordBase> Records
        {
            set { _records = value; }
            get { return _records; }
        }

        
        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        public string GroupName
        {
            set { _groupName = value; }
            get { return _groupName; }
        }

        /// <summary>
        /// Starts empty, so lookups work before any strings are loaded. Dictionary keys are unique,
        /// so adding the same key twice throws.
        /// </summary>
        private Dictionary<string, DbStringEntry> _languageStrings = new Dictionary<string, DbStringEntry>();
        /// <summary>
        /// Gets or sets the languasge strings.
        /// </summary>
        /// <value>
        /// The languasge strings.
        /// </value>
        public Dictionary<string, DbStringEntry> LanguageStrings
        {
            get { return _languageStrings; }
            set { _languageStrings = value; }
        }
        /// <summary>
        /// Starts as an empty string, so GroupName returns null only after null is assigned.
        /// </summary>
        public String _groupName = "";
    }
}
