/*
 * Models one count sheet page: a name and a list of groups, each built as a DenominatedGroup or a
 * NonDenominatedGroup from the page's group records. The constructors that take a record, a page
 * id or an object number all load their groups through InitializePage. The name-only constructor
 * leaves the page without a record or groups. Total adds up the group totals, and because Expected
 * is fixed at 0, Variance equals Total.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;

using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops.IntegratedCashManagement
{
    public class Page
    {
        private DataStoreClient m_DataStore;
        private int m_RvcID;
        private ObservableCollection<IGroup> m_Groups = new ObservableCollection<IGroup>();
        private DbCountsheetPage m_DbPage;

        private OpsProcessor m_Op;

        internal Page(OpsProcessor ops, ITranslatableString name, int rvcID)
        {
            m_Op = ops;
            m_DataStore = m_Op.DataStore;
            m_RvcID = rvcID;
            this.Name = name;
        }

        internal Page(OpsProcessor ops, int rvcID, DbCountsheetPage dbPage)
        {
            this.m_Groups = new ObservableCollection<IGroup>();

            m_Op = ops;
            m_DataStore = m_Op.DataStore;
            m_RvcID = rvcID;
            m_DbPage = dbPage;
            this.Name = dbPage.GetName();
            InitializePage();
        }

        /// <summary>
        /// Reads the page record by id, then continues in the record constructor.
        /// </summary>
        internal Page(OpsProcessor ops, int rvcID, CmCountsheetPageID pageId)
            : this(ops, rvcID, ops.DataStore.ReadCountsheetPageByID(rvcID,pageId))
        {

        }
        internal Page(OpsProcessor ops, int rvcID, int objNum)
            : this(ops, rvcID, ops.DataStore.ReadCountsheetPageByNum(rvcID, objNum))
        {
        }

        /// <summary>
        /// Adds groups in SortOrder. The first group item whose unit record is found decides
        /// whether the group is denominated; units that are not found are logged and skipped. A
        /// group with no unit found becomes non-denominated.
        /// </summary>
        private void InitializePage()
        {
            List<DbCountsheetGroup> dbGroups = m_DataStore.ReadCountsheetGroupsByPageID(m_RvcID, m_DbPage.CmCountsheetPageID).OrderBy(g=>g.SortOrder).ToList();
            foreach (DbCountsheetGroup dbGroup in dbGroups)
            {
                bool isDenominatedGroup = false;
                List<DbCountsheetGroupItems> groups = m_DataStore.ReadCountsheetGroupItems(m_RvcID, dbGroup.CmCountsheetGroupID);
                groups.OrderBy(g => g.SortOrder);
                foreach (DbCountsheetGroupItems iGroup in groups)
                {
                    DbCmItemItem groupItemItem = m_DataStore.ReadCmItemUnitByID(m_RvcID, iGroup.CmItemUnitID);
                    if (groupItemItem !=null)
                    {
                       isDenominatedGroup = groupItemItem.IsDenominated;
                       break;
                    }
                    else 
                    {
                       CMLogger.LogAlways("InitializePage(): DbCmItem was not found.");
                    }
                }
                if (isDenominatedGroup)
                {
                    m_Groups.Add(new DenominatedGroup(m_Op, m_RvcID, dbGroup));
                }
                else
                {
                    m_Groups.Add(new NonDenominatedGroup(m_Op, m_RvcID, m_Op.CurrentLangId, dbGroup));
                }
            }
        }

        public ObservableCollection<IGroup> Groups
        {
            get { return m_Groups; }
        }


        public ITranslatableString Name
        {
            get;
            set;
        }

        public bool IsDenominated
        {
            get;
            set;
        }

        public decimal Total
        { 
            get 
            { 
                return m_Groups.Sum(g => g.Total); 
            }
        }

        public decimal Expected
        {
            get { return 0; }
        }

        public decimal Variance
        {
            get { return Total - Expected; }
        }

        public long PageID
        {
            get
            {
                // A name-only page has no record and reports 0.
                if (m_DbPage == null)
                    return 0;

                return m_DbPage.CmCountsheetPageID.Value;
            }
        }

        public override string ToString()
        {
            // Uses the current language at the time of the call.
            return Name.GetString(this.m_Op.CurrentLangId);
        }
    }
}
