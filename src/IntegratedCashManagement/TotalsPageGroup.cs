/*
 * Represents the group shown on the totals page for one count sheet group; CountSheet creates one
 * per kept group and places it in TotalsPageIndex. Unlike DenominatedGroup, it loads nothing at
 * construction. Its Entries collection starts empty, Total is always zero, and its name, class ID,
 * sort order and group ID all come from the group record.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.IntegratedCashManagement
{
    public class TotalsPageGroup : IGroup
    {
        private ObservableCollection<ICountSheetEntry> m_Entries;
        private DataStoreClient m_Datastore;
        private DbCountsheetGroup m_DbCountSheetGroup;
        private int m_RvcID;
        private OpsProcessor m_Op;

        internal TotalsPageGroup(OpsProcessor ops, int rvcID, int langID, DbCountsheetGroup countSheetGroup)
        {
            m_Entries = new ObservableCollection<ICountSheetEntry>();
            m_Op = ops;
            m_Datastore = ops.DataStore;
            m_DbCountSheetGroup = countSheetGroup;
            m_RvcID = rvcID;
            // The name is taken from the count sheet group record, so this group shows the same
            // label as the group it summarizes.
            Name = countSheetGroup.GetName();
        }

        public ITranslatableString Name { get; set; }

        public int Count
        {
            // Count reflects only entries added to Entries from outside, because the constructor
            // adds none.
            get { return m_Entries.Count(); }
        }

        public decimal Total
        {
            // Total is a constant 0, whatever entries are present.
            get { return 0; }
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
}
