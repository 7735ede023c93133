/*
 * Builds the data behind a cash count for one receptacle in the current revenue center. The
 * constructor loads the count sheet record, the cash count threshold, the template and a balancing
 * class, then calls InitializeCountSheet. That method fills the reason list, one Item per cash
 * management class (keyed by class ID) with its receptacle balance, the pages with their filtered
 * groups, and a totals index with one TotalsPageGroup per kept group. Counted, Expected and
 * Variance are recomputed from Items on every read, so they reflect whatever the Items hold at
 * that moment. A totals page is appended after all other pages, but only if at least one page was
 * built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.CashManagement;
using Elmetor.CashManagement;

namespace Elmetor.Ops.IntegratedCashManagement
{
    public class CountSheet : INotifyPropertyChanged
    {
        private OpsProcessor m_OP;
        private DataStoreClient m_Datastore;
        private DbCountsheet m_DbCountSheet;
        private DbCmCashCountThreshold m_DbCashCountThreshold;
        private DbCmReceptacleTemplate m_Template;
        private CGwReceptacleDetail m_ReceptacleDetail;
        private int m_RvcID;
        private KeyValuePair<int, string> m_SelectedReason;
        private byte m_FailedCount;

        private List<DbCountsheetGroup> m_Groups = new List<DbCountsheetGroup>();
        private Dictionary<CmItemID, Item> m_Items = new Dictionary<CmItemID, Item>();
        private Dictionary<int, string> m_Reasons = new Dictionary<int, string>();
        private ObservableCollection<Page> m_Pages = new ObservableCollection<Page>();
        private ObservableCollection<IGroup> m_TotalsPageIndex = new ObservableCollection<IGroup>();
        private int m_SelectedCountSheetEntryTotalIndex;
        private string m_Reference;

        internal CountSheet(OpsProcessor ops, DbCmReceptacleTemplate template, CGwReceptacleDetail receptacleDetail)
        {
            m_OP = ops;
            m_Datastore = m_OP.DataStore;

            Balance = receptacleDetail.mBalance;
            StartingAmount = receptacleDetail.mStartAmount;
            // A zero count sheet ID in the receptacle detail selects a lookup by the template's
            // count sheet object number; any other value is read directly by ID.
            if (receptacleDetail.mCountSheetId == 0)
            {
                DbCountSheet = m_Datastore.ReadCountsheetByNum((int)m_OP.CurrentWsRvcId, template.CmCountSheetObjNum);
            }
            else
            {
                DbCountSheet = m_Datastore.ReadCountsheetByID((int)m_OP.CurrentWsRvcId, new CmCountSheetID(receptacleDetail.mCountSheetId));
            }
            DbCmCountCashThreshold = m_Datastore.ReadCmCashCountThresholdByNum((int)m_OP.CurrentWsRvcId, template.CashCountThresholdObjNum);
            // Both template and receptacleDetail are dereferenced above, so both must be non-null
            // on entry; the null-replacing setters only shape what is stored.
            ReceptacleDetail = receptacleDetail;
            DbCmReceptacleTemplate = template;
            // m_RvcID has to be set before InitializeCountSheet, which passes it to every
            // datastore read.
            m_RvcID = (int)m_OP.CurrentWsRvcId;
            FailedCount = receptacleDetail.mFailedCount;
            // The balancing class is the first cash management item whose currency matches the
            // session's base currency; FirstOrDefault yields null when none matches, which
            // triggers the fallback below.
            BalancingClass = m_OP.DataStore.ReadAllCmItems((int)m_OP.CurrentWsRvcId)
                .Where(i => i.CurrencyObjNum == m_OP.CheckSession.CurrencyParm.BaseCurrency.ObjectNumber).FirstOrDefault();
            //If currency class isn't configured, check if there is a balancing class
            if (BalancingClass == null)
            {
                BalancingClass = m_OP.DataStore.ReadCmItemByNum((int)m_OP.CurrentWsRvcId, m_OP.TransactionState.RvcParm.CmParameter.ReceptacleBalancingItemObjNum);
            }

            // InitializeCountSheet runs last because it reads m_DbCountSheet, m_Template and
            // m_ReceptacleDetail, which are all assigned above.
            InitializeCountSheet();
        }

        public ITranslatableString Title { get; set; }

        /// <summary>
        /// SelectedReason is assigned the first entry of Reasons during initialization; its setter
        /// raises no change notification.
        /// </summary>
        public KeyValuePair<int, string> SelectedReason
        {
            get { return m_SelectedReason; }
            set { m_SelectedReason = value; }
        }

        public bool ShowBlindTotals { get; set; }

        public byte FailedCount
        {
            get { return m_FailedCount; }
            set
            {
                m_FailedCount = value;
                OnPropertyChanged("FailedCount");
            }
        }

        /// <summary>
        /// Counted sums only the items flagged IsBalancingClass. For example, two such items
        /// counted at 100.00 and 25.50 give 125.50. On OverflowException the overflow error is
        /// shown and logged, and 0 is returned.
        /// </summary>
        public decimal Counted
        {
            get
            {
                decimal counted = 0;
                try
                {
                    counted = Items.Values.Where(i => i.IsBalancingClass).Sum(i => i.Counted);
                }
                catch (OverflowException)
                {
                    m_OP.ShowError(OpsText.EErrorIds.CountSheetOverflow);
                    CMLogger.LogAlways("CountSheet: decimal overflow!");
                }
                return counted;  
            }    
        }

        /// <summary>
        /// Variance is a number of items, not an amount: it counts the items whose own Variance is
        /// nonzero. For example, variances of 0, -5 and 2 give 2. DisplayVariance computes the
        /// amount separately.
        /// </summary>
        public long Variance
        {
            get
            {
                return Items.Values.Where(i => i.Variance != 0).Count();
            }
        }

        /// <summary>
        /// Expected follows the same rules as Counted, summing Expected over the balancing-class
        /// items and returning 0 after an overflow.
        /// </summary>
        public decimal Expected
        {
            get
            {
                decimal expected = 0;
                try
                {
                    expected = Items.Values.Where(i => i.IsBalancingClass).Sum(i => i.Expected);
                }
                catch (OverflowException)
                {
                    m_OP.ShowError(OpsText.EErrorIds.CountSheetOverflow);
                    CMLogger.LogAlways("CountSheet: decimal overflow!");
                }
                return expected;
            }
        }

        public string DisplayCounted
        {
            get { return m_OP.CurrencyToString(Counted); }
        }

        public string DisplayExpected
        {
            get { return m_OP.CurrencyToString(Expected); }
        }

        /// <summary>
        /// The variance amount is Counted minus Expected, so counted 95.00 against expected 100.00
        /// gives -5.00 before currency formatting.
        /// </summary>
        public string DisplayVariance
        {
            get { return m_OP.CurrencyToString(Counted - Expected); }
        }

        public decimal Balance { get; set; }

        public DbCmItem BalancingClass { get; set; }

        public decimal StartingAmount { get; set; }

        public bool IsStartingAmountIncluded { get; set; }

        public DbCountsheet DbCountSheet
        {
            get { return m_DbCountSheet; }
            private set { m_DbCountSheet = value; }
        }

        public DbCmCashCountThreshold DbCmCountCashThreshold
        {
            get { return m_DbCashCountThreshold; }
            private set { m_DbCashCountThreshold = value; }
        }

        public DbCmReceptacleTemplate DbCmReceptacleTemplate
        {
            get { return m_Template; }
            // A null template is stored as a new empty template, so m_Template is never null after
            // construction.
            private set { m_Template = value == null ? new DbCmReceptacleTemplate() : value; }
        }

        /// <summary>
        /// InitializeCountSheet fills Reasons, Items, m_Groups, Pages and TotalsPageIndex from the
        /// count sheet record, applying the template's class exclusions and letting each class
        /// appear only once.
        /// </summary>
        private void InitializeCountSheet()
        {
            // Without a count sheet record, Reasons and Items stay empty, no pages are built, and
            // the method returns at the Pages check.
            if (m_DbCountSheet != null)
            {
                // The key-0 prompt entry is added first so that it becomes the default selection
                // below.
                Reasons.Add(0, m_OP.GetOpsText(OpsText.EPromptsIds.SelectOverOrShortReason));
                foreach (KeyValuePair<int, Descriptor> reason in m_OP.TransactionState.RvcDesc.OverShort)
                {
                    // Only over/short descriptors with non-blank text in the current language are
                    // offered. They are keyed by DescID, so a duplicate DescID, or a DescID of 0,
                    // makes Dictionary.Add throw.
                    if (!StringUtils.IsBlank(reason.Value.GetText(m_OP.CurrentLangId)))
                    {
                        Reasons.Add(reason.Value.DescID, reason.Value.Name.ToString());
                    }
                }

                SelectedReason = Reasons.FirstOrDefault();
                OnPropertyChanged("Reasons");

                foreach (DbCountsheetPage page in m_Datastore.ReadCountsheetPagesByID(m_RvcID, m_DbCountSheet.CmCountSheetID))
                {
                    // Each page's groups are processed in SortOrder, so on a duplicate class the
                    // earliest group in page and sort order claims it.
                    List<DbCountsheetGroup> dbPageGroups = (from g in m_Datastore.ReadCountsheetGroupsByPageID(m_RvcID, page.CmCountsheetPageID)
                                                            orderby g.SortOrder
                                                            select g).ToList();

                    List<DbCountsheetGroup> filteredDbCsGroups = new List<DbCountsheetGroup>();
                    bool hasGroups = false;
                    foreach (DbCountsheetGroup group in dbPageGroups)
                    {
                        DbCmItem groupItem = m_Datastore.ReadCmItemByID(m_RvcID, group.CmItemID);

                        // A group is kept only if its class item exists, the template does not
                        // exclude that class, and no earlier group has already added that class to
                        // Items.
                        if (groupItem != null && !ReceptacleHelper.IsClassExcluded(groupItem, m_Template) && !m_Items.Keys.Contains(groupItem.CmItemID))
                        {
                            filteredDbCsGroups.Add(group); //Need to keep list for be below
                            hasGroups = true;
                            decimal balance = default(decimal);
                            // The receptacle balance for this class becomes the item's starting
                            // figure. A failed lookup is only logged, and the Item is still
                            // created with whatever balance then holds.
                            CommandResult result = ReceptacleHelper.GetReceptacleBalance(
                                (CMReceptacleType)m_ReceptacleDetail.mReceptacleType, false,
                                m_ReceptacleDetail.mGuid, groupItem.CmItemID, m_OP, ref balance);

                            if (result.IsFailed)
                            {
                                CMLogger.LogAlways(result.ToLogString());
                            }

                            // When the template leaves the start amount out of the count, the
                            // start amount is subtracted from the cash class balance only. For
                            // example, a balance of 350.00 with a start amount of 100.00 gives
                            // 250.00.
                            if (m_Template != null
                                && !m_Template.IncludeStartAmountInCount
                                && ReceptacleHelper.GetCashCmClassId(m_OP) == new CmItemID(groupItem.CmItemID))
                            {
                                balance = balance - m_ReceptacleDetail.mStartAmount;
                            }

                            m_Items.Add(groupItem.CmItemID, new Item(m_OP, groupItem, m_OP.CurrentLangId, balance));  
                            // Each kept group also gets a TotalsPageGroup, so TotalsPageIndex
                            // follows the same order in which Items were added.
                            m_TotalsPageIndex.Add(new TotalsPageGroup(m_OP, m_RvcID, m_OP.CurrentLangId, group));
                        }
                    }
                    // A page is added only if at least one of its groups was kept; pages whose
                    // groups were all filtered out are dropped.
                    if (hasGroups)
                    {
                        m_Groups.AddRange(filteredDbCsGroups);
                        if ((dbPageGroups != null) && (dbPageGroups.Any()))
                        {
                            // Page receives only the page record, not filteredDbCsGroups, which is
                            // why its Groups collection is filtered again by template exclusion
                            // below.
                            m_Pages.Add(new Page(m_OP, m_RvcID, page));
                        }
                    }
                }


                // This second pass checks only template exclusion, so a group whose class an
                // earlier group already claimed in the first pass stays on its page.
                foreach (Page Pg in Pages)
                {
                    ObservableCollection<IGroup> FilteredGroupCollection = new ObservableCollection<IGroup>();
                    foreach (IGroup Grp in Pg.Groups)
                    {
                        DbCmItem Itm = m_Datastore.ReadCmItemByID(m_RvcID, Grp.ItemID);
                        if (!ReceptacleHelper.IsClassExcluded(Itm, m_Template))
                        {
                            FilteredGroupCollection.Add(Grp);
                        }
                    }
                    // The Groups collection is cleared and refilled in place, which keeps the same
                    // collection instance and the original group order.
                    Pg.Groups.Clear();
                    foreach (IGroup Grp in FilteredGroupCollection)
                    {
                        Pg.Groups.Add(Grp);
                    }
                }


            }

            // With no pages no totals page is added, and Pages stays empty.
            if (Pages.Count() == 0)
            {
                return;
            }
            ITranslatableString title = new TransTextString(OpsText.ETitlesIds.TotalsPageTitle, m_OP.Text);
            TotalsPage totalsPage = new TotalsPage(m_OP, title, m_RvcID);

            // The totals page is added after every other page, so it is always the last entry in
            // Pages.
            Pages.Add(totalsPage);

        }

        public ObservableCollection<Page> Pages
        {
            get { return m_Pages; }
        }

        public ObservableCollection<IGroup> TotalsPageIndex
        {
            get { return m_TotalsPageIndex; }
            set { m_TotalsPageIndex = value; }
        }

        public Dictionary<CmItemID, Item> Items
        {
            get { return m_Items; }
            private set { m_Items = value; }
        }

        public string Reference
        {
            get { return m_Reference; }
            // A null or empty value is stored as an empty string; before any assignment, Reference
            // is null.
            set { m_Reference = string.IsNullOrEmpty(value) ? string.Empty : value; }
        }

        public Dictionary<int, string> Reasons
        {
            get { return m_Reasons; }
        }

        /// <summary>
        /// The over/short descriptor whose DescID equals SelectedReason.Key is looked up and its
        /// Name returned. For the key-0 prompt or any other unmatched key, FirstOrDefault replaces
        /// the initial empty entry with the type's default. If an exception is thrown, it is logged
        /// and the initial empty entry is returned.
        /// </summary>
        public ITranslatableString GetSelectedReasonTranslatableString()
        {
            DbStringEntry translatableStringReason = new DbStringEntry();
            try
            {
                translatableStringReason = m_OP.TransactionState.RvcDesc.OverShort.Where(kvp => kvp.Value.DescID == SelectedReason.Key)
                    .Select(kvp => kvp.Value.Name).FirstOrDefault();
            }
            catch
            {
                CMLogger.LogAlways("GetReasonTranslatableString() unable to convert reason to translatable string");
            }
            return translatableStringReason;
        }


        #region Notify Property Changed Event Handling

        public event PropertyChangedEventHandler PropertyChanged;

        public CGwReceptacleDetail ReceptacleDetail
        {
            get { return m_ReceptacleDetail; }
            // A null receptacle detail is stored as a new empty instance.
            private set { m_ReceptacleDetail = value == null ? new CGwReceptacleDetail() : value; }
        }

        #endregion


        public int SelectedCountSheetEntryTotalIndex
        {
            get { return m_SelectedCountSheetEntryTotalIndex; }
            set { m_SelectedCountSheetEntryTotalIndex = value; }
        }

        internal OpsProcessor OP { get { return m_OP; } }

        #region Helper Methods

        /// <summary>
        /// The event is raised only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
