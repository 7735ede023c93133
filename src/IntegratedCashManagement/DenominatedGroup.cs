/*
 * Represents one count sheet group for a single cash management class. The constructor stores the
 * group record and immediately loads the group's item units in SortOrder. It creates a
 * DenominatedEntry for each unit that exists and is denominated, and logs and skips every other
 * unit. All entries share the decimal places of the group's class. Total sums the entry totals on
 * every read.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.IntegratedCashManagement
{
    public class DenominatedGroup : IGroup
    {
        private ObservableCollection<ICountSheetEntry> m_CountSheetEntries;
        private DataStoreClient m_Datastore;
        private DbCountsheetGroup m_DbCountSheetGroup;
        private int m_RvcID;
        private OpsProcessor m_Op;

        internal DenominatedGroup(OpsProcessor ops, int rvcID, DbCountsheetGroup countSheetGroup)
        {
            m_CountSheetEntries = new ObservableCollection<ICountSheetEntry>();
            m_Op = ops;
            m_Datastore = m_Op.DataStore;
            m_DbCountSheetGroup = countSheetGroup;
            m_RvcID = rvcID;
            Name = countSheetGroup.GetName();
            // InitializeGroup runs after m_DbCountSheetGroup is assigned, because ItemID and the
            // group ID it reads come from that record.
            InitializeGroup();
        }

        private void InitializeGroup()
        {
            IOrderedEnumerable<DbCountsheetGroupItems> groupItems = (from d in m_Datastore.ReadCountsheetGroupItems(m_RvcID, m_DbCountSheetGroup.CmCountsheetGroupID) orderby d.SortOrder select d);
            // Decimal places are looked up once for the group's class and passed to every entry,
            // so all lines in a group format alike.
            int decimalPlaces = ReceptacleHelper.GetClassDecimalPlaces(m_Op, (long)ItemID);

            foreach (DbCountsheetGroupItems groupItemsEntry in groupItems)
            {
                DbCmItemItem item = m_Datastore.ReadCmItemUnitByID(m_RvcID, groupItemsEntry.CmItemUnitID);
                if (item != null)
                {
                    // The unit record's name is overwritten with the group item's name, so the
                    // entry shows the count sheet's label for that unit.
                    item.Name = groupItemsEntry.Name;
                    if (item.IsDenominated)
                    {
                        Entries.Add(new DenominatedEntry(m_Op, m_RvcID, item, decimalPlaces));
                    }
                    else
                    {
                        CMLogger.LogAlways("DenominatedGroup: A configuration error exists for denominated entries on the count sheet definition.");
                    }
                }
                else
                {
                    CMLogger.LogAlways("DenominatedGroup: DbCmItem was not found.");
                }
            }
        }

        public ITranslatableString Name { get; set; }

        public int Count
        {
            // Count is the number of entries created, which leaves out units that were missing or
            // not denominated.
            get { return m_CountSheetEntries.Count(); }
        }

        public decimal Total
        {
            get
            { 
                decimal total = 0;
                try
                {
                    // Each entry is cast to DenominatedEntry. InitializeGroup adds only that type,
                    // so any other type placed in Entries would throw InvalidCastException here.
                    // On overflow the error is shown and logged, and 0 is returned.
                    total = Entries.Sum(e => ((DenominatedEntry)e).Total);
                }
                catch (OverflowException)
                {
                    m_Op.ShowError(OpsText.EErrorIds.CountSheetOverflow);
                    CMLogger.LogAlways("DenominatedGroup: decimal overflow!");
                }
                return total; 
            }
        }

        public ObservableCollection<ICountSheetEntry> Entries
        {
            get { return m_CountSheetEntries; }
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
