/*
 * Wraps a count sheet group record for items entered as free amounts. Its entries sit in an
 * observable collection that bound UI can watch and modify. Settings, item, sort order and group
 * id are read straight from the record, and Total sums the amounts of the current entries.
 * TotalsPage, a Page built from a name alone, is also declared here.
 */
using System;
using System.Linq;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;
using System.Collections.ObjectModel;
using System.Windows;

namespace Elmetor.Ops.IntegratedCashManagement
{
    public class NonDenominatedGroup : IGroup
    {
        private ObservableCollection<ICountSheetEntry> m_Entries;
        private DataStoreClient m_Datastore;
        private OpsProcessor m_Op;

        private DbCountsheetGroup m_DbCountSheetGroup;
        private int m_RvcID;

        internal NonDenominatedGroup(OpsProcessor ops, int rvcID, int langID, DbCountsheetGroup countSheetGroup)
        {
            m_Entries = new ObservableCollection<ICountSheetEntry>();
            m_Op = ops;
            m_Datastore = ops.DataStore;
            m_DbCountSheetGroup = countSheetGroup;
            m_RvcID = rvcID;
            this.Name = countSheetGroup.GetName();
        }

        public bool AllowMultipleEntries
        {
            get { return m_DbCountSheetGroup.AllowMultipleEntries; }
        }

        public bool ReferenceRequired
        {
            get { return m_DbCountSheetGroup.ReferenceRequired; }
        }
        
        public ITranslatableString Name
        {
            get;
            set;
        }

        public int Count
        {
            get { return m_Entries.Count(); }
        }

        public decimal Total
        {
            get
            {
                // Every entry must be a NonDenominatedEntry or the cast throws; an empty group
                // totals 0.
                return Entries.Sum(e => ((NonDenominatedEntry)e).Amount);
            }
        }

        public ObservableCollection<ICountSheetEntry> Entries
        {
            get { return m_Entries; }
        }

        public CmItemID ItemID
        {
            get { return m_DbCountSheetGroup.CmItemID; }
        }

        public int SortOrderSeq
        {
            get { return m_DbCountSheetGroup.SortOrder; }
        }

        public CmCountsheetGroupID GroupID
        {
            get { return m_DbCountSheetGroup.CmCountsheetGroupID; }
        }
    }

    // used by cash and coin count sheets
    // used to list a page name entry when entering counts
    public class TotalsPage : Page
    {
        /// <summary>
        /// Uses the name-only Page constructor, so the page has no record and no loaded groups:
        /// PageID is 0, and Total stays 0 until groups are added to Groups.
        /// </summary>
        internal TotalsPage(OpsProcessor ops, ITranslatableString name, int rvcID) : base(ops, name, rvcID) { }
    }
}
