/*
 * Presents deposit records found through a gateway search as a bindable, filterable collection for
 * the operations UI. DepositFilterParameters holds the search criteria, and its change events are
 * forwarded by VirtualDepositInfoList as "FilteredList" and "Filter" notifications. FetchDeposits
 * turns the criteria into a CGwFindDepositReq and refills OpsProcessor.m_DepositDetails from the
 * response. Reading FilteredList then caches positive-amount records by id and keeps the ids that
 * pass the text filters. Enumeration walks those ids and builds a DepositInfo for each one, which
 * looks the record up again in m_DepositDetails and exposes its fields as display strings.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using System.Linq;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.Posting;

namespace Elmetor.Ops
{
    /// <summary>
    /// Holds only deposit ids, not view objects; DepositInfo instances are created on demand by the
    /// enumerator, so the collection can be rebound cheaply after each fetch or filter change.
    /// </summary>
    internal class VirtualDepositInfoList : ICollection, INotifyPropertyChanged
    {
        private int m_LangId;
        /// <summary>
        /// Cache of deposit records keyed by deposit id, filled by PopulateDepositDetails. An id
        /// already present keeps its first cached record, and entries are never removed here.
        /// </summary>
        private Dictionary<long, DbDepositDetail> m_DepositList = new Dictionary<long, DbDepositDetail>();
        /// <summary>
        /// Ids visible through this collection, in fetch order. It stays null until FilteredList is
        /// first read, and Count, GetEnumerator and GetSelectedDepositDef all work from it.
        /// </summary>
        private List<long> m_FilteredDepositIdList = null;
        DataStoreClient m_DS;
        OpsProcessor m_OP;

        public VirtualDepositInfoList(OpsProcessor op, DataStoreClient ds, int langId)
        {
            m_OP = op;
            m_DS = ds;
            m_LangId = langId;
        }

        DepositFilterParameters m_filter;

        /// <summary>
        /// Created lazily on first read, so callers can use Filter without setting it first. The
        /// setter moves the PropertyChanged subscription from the old filter to the new one, so
        /// edits on a replaced filter no longer refresh this list.
        /// </summary>
        public DepositFilterParameters Filter
        {
            get
            {
                if (m_filter == null)
                {
                    m_filter = new DepositFilterParameters();
                    m_filter.PropertyChanged += 
                        new PropertyChangedEventHandler(m_filter_PropertyChanged);
                }
                return m_filter;
            }
            set
            {
                if (value != m_filter)
                {
                    if (m_filter != null)
                    {
                        // Removing a newly created delegate works because delegates on the same
                        // target and method compare equal.
                        m_filter.PropertyChanged -=
                            new PropertyChangedEventHandler(m_filter_PropertyChanged);
                    }
                    m_filter = value;
                    if (m_filter != null)
                    {
                        m_filter.PropertyChanged +=
                            new PropertyChangedEventHandler(m_filter_PropertyChanged);
                    }
                    OnPropertyChanged("FilteredList");
                    OnPropertyChanged("Filter");
                }
            }
        }

        /// <summary>
        /// Reading this property rebuilds the id list as a side effect. With a clear filter, every
        /// positive-amount deposit is kept and the collection itself is returned. Otherwise only
        /// the ids that pass ListFilter are kept, and a separate instance holding just those ids is
        /// returned.
        /// </summary>
        public ICollection FilteredList
        {
            get
            {
                if (Filter.IsClear == true)
                {
                    m_FilteredDepositIdList = GetDepositDetails();
                    return this as ICollection;
                }
                else
                {
                    List<long> depositDetails = GetDepositDetails();
                    m_FilteredDepositIdList = new List<long>();
                    DbDepositDetail itemDepositDetail = new DbDepositDetail();
                    for (int ix = 0; ix < depositDetails.Count; ++ix)
                    {
                        // Ids from GetDepositDetails were added to m_DepositList by
                        // PopulateDepositDetails, so this lookup finds them.
                        if (m_DepositList.ContainsKey(depositDetails[ix]))
                        {
                            itemDepositDetail = m_DepositList[depositDetails[ix]];
                        }
                        if (itemDepositDetail != null && ListFilter(itemDepositDetail))
                        {
                            m_FilteredDepositIdList.Add(itemDepositDetail.Data.mDepositId);
                        }
                    }
                    // The returned instance shares the filtered id list but has its own empty
                    // record cache and no PropertyChanged subscribers.
                    VirtualDepositInfoList virtSI = new VirtualDepositInfoList(m_OP, m_DS, m_LangId);
                    virtSI.m_FilteredDepositIdList = m_FilteredDepositIdList;
                    return virtSI;
                }
            }
        }

        /// <summary>
        /// Maps a position in the visible list to its cached record. Returns null for a negative or
        /// past-the-end index; for example, index 2 with three ids gives the third id's record.
        /// </summary>
        public DbDepositDetail GetSelectedDepositDef(int selectedIndex)
        {
            // Expects FilteredList to have been read first, since m_FilteredDepositIdList is null
            // until then.
            if (selectedIndex >= 0 && selectedIndex < m_FilteredDepositIdList.Count)
            {
                long selectedDepositId = m_FilteredDepositIdList[selectedIndex];
                return m_DepositList[selectedDepositId];
            }

            return null;
        }

        /// <summary>
        /// Reading this re-runs the whole FilteredList build, including the "Count" notification
        /// raised inside GetDepositDetails.
        /// </summary>
        public int FilteredCount
        {
            get { return this.FilteredList.Count; }
        }

        /// <summary>
        /// Only raises a notification; the id list is rebuilt when a bound view reads FilteredList
        /// again.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged("FilteredList");
        }

        /// <summary>
        /// Gives 0 before FilteredList has been read, because no id list exists yet.
        /// </summary>
        public int Count
        {
            get
            {
                if (m_FilteredDepositIdList != null)
                {
                    return m_FilteredDepositIdList.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Only Count and enumeration are supported; copying and synchronisation members throw.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        public bool IsSynchronized
        {
            get { throw new NotSupportedException(); }
        }

        public object SyncRoot
        {
            get { throw new NotSupportedException(); }
        }


        /// <summary>
        /// Hands the enumerator a copy of the ids, so a later rebuild of the list does not change
        /// an enumeration already in progress. An empty or missing list yields an enumerator whose
        /// MoveNext returns false at once.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (m_FilteredDepositIdList != null && m_FilteredDepositIdList.Count > 0)
            {
                return new VirtualDepositInfoEnumerator(m_FilteredDepositIdList.ToArray(), m_OP, m_DS, m_LangId);
            }
            else
            {
                return new VirtualDepositInfoEnumerator(null, m_OP, m_DS, m_LangId);
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(String strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion

        /// <summary>
        /// Keeps only deposits whose amount is above zero; for example, records with amounts 50, 0
        /// and 20 give two ids. A null source list gives an empty result.
        /// </summary>
        private List<long> PopulateDepositDetails()
        {
            List<DbDepositDetail> dbDepositDetail = m_OP.m_DepositDetails;
            List<long> depositList = new List<long>();
            if (dbDepositDetail == null)
            {
                return depositList;
            }
            foreach (DbDepositDetail depList in dbDepositDetail)
            {
                if (depList.Data.mDepositAmount > 0)
                {
                    depositList.Add(depList.Data.mDepositId);
                    if (!m_DepositList.ContainsKey(depList.Data.mDepositId))
                    {
                        m_DepositList.Add(depList.Data.mDepositId, depList);
                    }
                }
            }
            return depositList;
        }

        /// <summary>
        /// Raises "Count" because callers replace the id list with the result straight away.
        /// </summary>
        private List<long> GetDepositDetails()
        {
            List<long> paymentDetailsList = new List<long>();
            paymentDetailsList = PopulateDepositDetails();
            OnPropertyChanged("Count");
            return paymentDetailsList;
        }

        /// <summary>
        /// Equal start and end values count as an empty date range. This only shows the error and
        /// returns nothing, so the caller carries on after it.
        /// </summary>
        private void ValidateDateFilter()
        {
            if (Filter.StartDateTime == Filter.EndDateTime)
            {
                m_OP.ShowError(OpsText.EErrorIds.ERR_DATE);
            }
        }

        /// <summary>
        /// Date checking is skipped when a deposit id is given, since the search is then aimed at
        /// one deposit.
        /// </summary>
        public CommandResult FetchDeposits()
        {
            if (string.IsNullOrEmpty(Filter.DepositId))
            {
                ValidateDateFilter();
            }
            int checkNumber = 0;
            long depositId = 0;
            // A non-numeric check number or deposit id clears the shown results, reports that no
            // deposit was found, and returns Cancelled without sending a request. For example, a
            // check number of "12a" fails int.TryParse.
            if ((!string.IsNullOrEmpty(Filter.CheckNumber) && !int.TryParse(Filter.CheckNumber, out checkNumber)) ||
                (!string.IsNullOrEmpty(Filter.DepositId) && !long.TryParse(Filter.DepositId, out depositId)))
            {
                m_OP.m_DepositDetails.Clear();
                m_OP.ShowError(OpsText.EErrorIds.ERR_PMS_NO_DEPOSIT);
                OnPropertyChanged("FilteredList");
                return CommandResult.Cancelled;
            }
            CGwFindDepositReq req = new CGwFindDepositReq();
            // Empty and null both map to 0, which is how "no check number" is sent. Non-numeric
            // text is reported above and no request is sent.
            req.CheckNumber = checkNumber;
            req.Firstname = Filter.CustomerFirstName;
            req.Lastname = Filter.CustomerLastName;
            req.PhoneNumber = Filter.CustomerPhone;
            req.Description = Filter.Description;
            // Stays 0 when no deposit id was entered, because the parse above is skipped for an
            // empty string.
            req.DepositId = depositId;
            // DateTime.MinValue is passed through unchanged instead of being converted, so an
            // unset bound stays at MinValue. Other values are taken as local time and converted to
            // UTC.
            req.StartDateTimeUtc = (Filter.StartDateTime == DateTime.MinValue) ? Filter.StartDateTime : Filter.StartDateTime.ToUniversalTime();
            req.EndDateTimeUtc = (Filter.EndDateTime == DateTime.MinValue) ? Filter.EndDateTime : Filter.EndDateTime.ToUniversalTime();

            // Narrows the search to the workstation's current revenue center.
            req.RvcID = (int)m_OP.CurrentWsRvcId;

            CommandResult retValue = FindDeposits(req);

            // Raised whatever the result, so a bound view re-reads the list even after a failure
            // that emptied it.
            OnPropertyChanged("FilteredList");

            return retValue;
        }

        /// <summary>
        /// Clears the shared deposit list before the call, so on any failure or on NO_DATA the view
        /// ends up empty instead of showing the previous results.
        /// </summary>
        private CommandResult FindDeposits(CGwFindDepositReq req)
        {
            m_OP.m_DepositDetails.Clear();
            CGwFindDepositRsp rsp = new CGwFindDepositRsp();

            // An AppOfflineInfo built from the processor is passed along with the transaction
            // state.
            PosCoreResult posCoreResult = PostTotals.FindDeposits(req, rsp, m_OP.TransactionState, new AppOfflineInfo(m_OP));

            if (posCoreResult.IsFailed)
            {
                // Communication failures get a dedicated connection message, and other failures
                // show the result's own error.
                if (PosCoreResult.IsCommuncationError(posCoreResult))
                {
                    m_OP.ShowError(new CommandResult(OpsText.EErrorIds.ERR_CONNECTING_PMS));
                }
                else
                {
                    m_OP.ShowError(new CommandResult(posCoreResult));
                }
                return CommandResult.Cancelled;
            }

            // No matching deposits counts as success, so the caller is not cancelled, though the
            // user still sees the no-deposit message.
            if (rsp.ReturnCode == CGwErrorCode.NO_DATA)
            {
                m_OP.ShowError(OpsText.EErrorIds.ERR_PMS_NO_DEPOSIT);
                return CommandResult.Success;
            }
            else if (rsp.ReturnCode != CGwErrorCode.RET_SUCCESS)
            {
                m_OP.ShowError(new CommandResult(PosCoreResult.GwErrorToResult(rsp.ReturnCode)));
                return CommandResult.Cancelled;
            }
            else
            {
                m_OP.m_DepositDetails.Clear();
                // Each gateway record is wrapped in a DbDepositDetail and appended in response
                // order, which sets the display order.
                foreach (CGwDepositInfo resp in rsp.List)
                {
                    DbDepositDetail dbDepositTable = new DbDepositDetail();
                    dbDepositTable.Data = resp;
                    m_OP.m_DepositDetails.Add(dbDepositTable);
                }
                return CommandResult.Success;
            }
        }

        /// <summary>
        /// Any filter edit marks both the filtered list and the filter as changed, so bound views
        /// re-query FilteredList.
        /// </summary>
        void m_filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("FilteredList");
            OnPropertyChanged("Filter");
        }

        /// <summary>
        /// A non-empty deposit id filter is used on its own and the customer, phone, check and
        /// description filters are ignored. Otherwise every non-empty text filter must match. Dates
        /// are not tested here; they are only sent in the request by FetchDeposits.
        /// </summary>
        private bool ListFilter(DbDepositDetail depositDetail)
        {
            if (Filter.DepositId != null && Filter.DepositId.Length > 0)
            {
                // Substring test on the decimal text of the id, so filter "12" matches deposit
                // 3125.
                if (StringsDiffer(depositDetail.Data.mDepositId.ToString(), Filter.DepositId))
                {
                    return false;
                }
            }
            else 
            {                
                if (Filter.CustomerFirstName != null && Filter.CustomerFirstName.Length > 0 &&
                                        StringsDiffer(depositDetail.Data.mFirstname, Filter.CustomerFirstName))
                {
                    return false;
                }
                if (Filter.CustomerLastName != null && Filter.CustomerLastName.Length > 0 &&
                                    StringsDiffer(depositDetail.Data.mLastname, Filter.CustomerLastName))
                {
                    return false;
                }
                if (Filter.CustomerPhone != null && Filter.CustomerPhone.Length > 0 &&
                                    StringsDiffer(depositDetail.Data.mPhoneNumber1, Filter.CustomerPhone.ToString()))
                {
                    return false;
                }
                // The numeric check number is converted to text, so filter "07" matches check 1070
                // but not check 7.
                if (Filter.CheckNumber != null && Filter.CheckNumber.Length > 0 &&
                                                StringsDiffer(depositDetail.Data.mCheckNumber.ToString(), Filter.CheckNumber))
                {
                    return false;
                }
                if (Filter.Description != null && Filter.Description.Length > 0 &&
                                                StringsDiffer(depositDetail.Data.mDescription, Filter.Description))
                {
                    return false;
                }
            }

            return true;
        }

        private bool StringsDiffer(String entry, String filter)
        { // return true if filter doesn't appear in entry
            if (entry == null)
            {
                return true;   // Can't match
            }

            // With a filter of "smith" and an entry of "Smi", the filter is longer, so the result
            // is true before any case folding is done.
            if (filter.Length > entry.Length)
            {
                return true;   // No way a match can be found
            }

            // At this point, we know entry is longer or equal to the length of
            // the string that the user is searching for in the list.
            return !(entry.ToLower().Contains(filter.ToLower()));
        }
    }

    /// <summary>
    /// Forward-only enumerator over a fixed array of deposit ids. Each DepositInfo is built when
    /// Current is read, not when the enumerator is created.
    /// </summary>
    internal class VirtualDepositInfoEnumerator : IEnumerator<DepositInfo>
    {
        long[] m_DepIdList;
        /// <summary>
        /// Starts at -1 (before the first item) and ends at the array length (past the last), and
        /// Current throws in both states.
        /// </summary>
        int m_Cursor;
        int m_LangId;
        DataStoreClient m_DS;
        OpsProcessor m_OP;

        public VirtualDepositInfoEnumerator(long[] depIdList, OpsProcessor op, DataStoreClient ds, int langId)
        {
            m_DepIdList = depIdList;
            m_Cursor = -1;
            m_OP = op;
            m_DS = ds;
            m_LangId = langId;
        }

        public DepositInfo Current
        {
            get
            {
                // Throws before the first MoveNext, after MoveNext has returned false, or when
                // there are no ids.
                if (m_Cursor < 0 || m_DepIdList == null || m_Cursor == m_DepIdList.Length)
                {
                    throw new InvalidOperationException();
                }
                else
                {
                    DbDepositDetail dep = new DbDepositDetail();
                    // Linear search of the processor's current results. A matching record's id is
                    // used, and DepositInfo then repeats the lookup by that id.
                    foreach (DbDepositDetail depDetail in m_OP.m_DepositDetails)
                    {
                        if (depDetail.Data.mDepositId == m_DepIdList[m_Cursor])
                        {
                            dep = depDetail;
                            break;
                        }
                    }
                    return new DepositInfo(dep.Data.mDepositId, m_OP.OpsContext, m_DS, m_LangId);
                }
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        /// <summary>
        /// With two ids the calls return true (cursor 0), true (1), false (2), and later calls stay
        /// false because the cursor is not moved past the length. A null array, including after
        /// Dispose, returns false.
        /// </summary>
        public bool MoveNext()
        {
            if (m_DepIdList == null)
            {
                return false;
            }
            if (m_Cursor < m_DepIdList.Length)
            {
                m_Cursor++;
            }
            return (!(m_Cursor == m_DepIdList.Length));
        }

        public void Reset()
        {
            m_Cursor = -1;
        }

        /// <summary>
        /// Dropping the array makes any later MoveNext return false.
        /// </summary>
        public void Dispose()
        {
            m_DepIdList = null;
        }
    }

    /// <summary>
    /// Read-only view of one deposit for display, plus a Selected flag for the UI. The record is
    /// resolved once at construction, so later fetches do not change an existing instance.
    /// </summary>
    public class DepositInfo : INotifyPropertyChanged
    {
        private int m_LangId;
        private bool m_Selected;
        private DbDepositDetail m_DepositDtl = null;
        private OpsProcessor m_Op;
        private DataStoreClient m_ds;

        public DepositInfo(long depositId, OpsContext opsContext, DataStoreClient ds, int langId)
        {
            Initialize(depositId, opsContext, ds, langId);
        }

        /// <summary>
        /// The processor is taken from the context, and is later used for currency formatting.
        /// </summary>
        private void Initialize(long depositId, OpsContext opsContext, DataStoreClient ds, int langId)
        {
            m_LangId = langId;
            m_ds = ds;
            m_Op = opsContext.OpsProcessor;
            m_DepositDtl = GetDeposit(depositId, opsContext);
        }

        /// <summary>
        /// Returns the first record with the id in the processor's current list, or null when the
        /// id is not there. In that case every text property returns an empty string.
        /// </summary>
        private DbDepositDetail GetDeposit(long depositId, OpsContext opsContext)
        {
            foreach (DbDepositDetail depDetail in opsContext.OpsProcessor.m_DepositDetails)
            {
                if (depDetail.Data.mDepositId == depositId)
                {
                    return depDetail;
                }
            }

            return null;
        }

        /// <summary>
        /// Changing the language also raises FirstName and LastName so bound name fields refresh,
        /// even though their values come straight from the record.
        /// </summary>
        public int LangId
        {
            get { return m_LangId; }

            set
            {
                if (value != m_LangId)
                {
                    m_LangId = value;
                    OnPropertyChanged("LangId");
                    OnPropertyChanged("FirstName");
                    OnPropertyChanged("LastName");
                }
            }
        }

        public string DepositNumber
        {
            get
            {
                // Each getter returns an empty string unless both the record and the data store
                // client are present.
                if (m_DepositDtl != null && m_ds != null)
                {
                    return m_DepositDtl.Data.mDepositId.ToString();    
                }
                return string.Empty;
            }
        }

        public string FirstName
        {
            get
            {
                if (m_DepositDtl != null && m_ds != null)
                {
                    return m_DepositDtl.Data.mFirstname;
                }
                return string.Empty;
            }
        }
        
        public string LastName
        {
            get
            {
                if (m_DepositDtl != null && m_ds != null)
                {
                    return m_DepositDtl.Data.mLastname;
                }

                return string.Empty;
            }
        }

        public string CheckNumber
        {
            get
            {
                if (m_DepositDtl != null && m_ds != null)
                {
                    return m_DepositDtl.Data.mCheckNumber.ToString();
                }
                return string.Empty;
            }
        }

        public string DepositAmount
        {
            get
            {
                if (m_DepositDtl != null && m_ds != null)
                {
                    // The amount is formatted by the processor's currency formatter, not with
                    // ToString.
                    return m_Op.CurrencyToString(m_DepositDtl.Data.mDepositAmount);
                }
                return string.Empty;
            }
        }

        public string PhoneNumber
        {
            get
            {
                if (m_DepositDtl != null && m_ds != null)
                {
                    return m_DepositDtl.Data.mPhoneNumber1.ToString();
                }
                return string.Empty;
            }
        }

        public string AltPhoneNumber
        {
            get
            {
                if (m_DepositDtl != null && m_ds != null)
                {
                    // The secondary phone is optional and is checked for null before ToString,
                    // unlike the primary phone.
                    if (m_DepositDtl.Data.mPhoneNumber2 == null) 
                    {
                        return string.Empty;
                    }
                    return m_DepositDtl.Data.mPhoneNumber2.ToString();
                }
                return string.Empty;
            }
        }

        public string DepositDate
        {
            get
            {
                if (m_DepositDtl != null && m_ds != null)
                {
                    // Stored in UTC and shown in local time using the default DateTime format of
                    // the current culture.
                    return (m_DepositDtl.Data.mDateTimeUtc.ToLocalTime()).ToString();
                }
                return string.Empty;
            }
        }

        public string Address
        {
            get
            {
                if (m_DepositDtl != null && m_ds != null)
                {
                    return m_DepositDtl.Data.mAddress;
                }
                return string.Empty;
            }
        }

        public string Notes
        {
            get
            {
                if (m_DepositDtl != null && m_ds != null)
                {
                    return m_DepositDtl.Data.mDepositNotes;
                }
                return string.Empty;
            }
        }

        public string Description
        {
            get
            {
                if (m_DepositDtl != null && m_ds != null)
                {
                    return m_DepositDtl.Data.mDescription;
                }
                return string.Empty;
            }
        }

        public string PaymentIdentifier
        {
            get
            {
                if (m_DepositDtl != null && m_ds != null)
                {
                    return m_DepositDtl.Data.mPaymentIdentifier;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Raises a notification only when the value actually changes.
        /// </summary>
        public bool Selected
        {
            get { return m_Selected; }

            set { if (m_Selected != value) { m_Selected = value; OnPropertyChanged("Selected"); } }
        }

        internal DbDepositDetail DepositDetail
        {
            get
            {
                return m_DepositDtl;
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(String strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
    }

    /// <summary>
    /// Search criteria bound to the deposit search form. Each setter raises PropertyChanged only on
    /// a real change, so assigning the same value does not re-filter the list.
    /// </summary>
    public class DepositFilterParameters : INotifyPropertyChanged
    {
        private String m_CustomerFirstName;
        private String m_CustomerLastName;
        private String m_CustomerPhone;
        private String m_DepositId;
        private String m_Description;
        private String m_CheckNumber;

        /// <summary>
        /// The default window runs from one year before today up to the start of tomorrow, so
        /// deposits made at any time today are inside it.
        /// </summary>
        private DateTime m_StartDateTime = DateTime.Today.AddYears(-1);
        private DateTime m_EndDateTime = DateTime.Today.AddDays(1);

        public string CustomerFirstName
        {
            get { return m_CustomerFirstName; }

            set
            {
                if (value != m_CustomerFirstName)
                {
                    m_CustomerFirstName = value;
                    OnPropertyChanged("CustomerFirstName");
                }
            }
        }
        
        public string CustomerLastName
        {
            get { return m_CustomerLastName; }

            set
            {
                if (value != m_CustomerLastName)
                {
                    m_CustomerLastName = value;
                    OnPropertyChanged("CustomerLastName");
                }
            }
        }

        public string CustomerPhone
        {
            get { return m_CustomerPhone; }

            set
            {
                if (value != m_CustomerPhone)
                {
                    m_CustomerPhone = value;
                    OnPropertyChanged("CustomerPhone");
                }
            }
        }

        public string DepositId
        {
            get { return m_DepositId; }

            set
            {
                if (value != m_DepositId)
                {
                    m_DepositId = value;
                    OnPropertyChanged("DepositId");
                }
            }
        }

        public string CheckNumber
        {
            get { return m_CheckNumber; }

            set
            {
                if (value != m_CheckNumber)
                {
                    m_CheckNumber = value;
                    OnPropertyChanged("CheckNumber");
                }
            }
        }

        public string Description
        {
            get { return m_Description; }

            set
            {
                if (value != m_Description)
                {
                    m_Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public DateTime StartDateTime
        {
            get { return m_StartDateTime; }

            set
            {
                if (value != m_StartDateTime)
                {
                    m_StartDateTime = value;
                    OnPropertyChanged("StartDateTime");
                }
            }
        }

        public DateTime EndDateTime
        {
            get { return m_EndDateTime; }

            set
            {
                if (value != m_EndDateTime)
                {
                    m_EndDateTime = value;
                    OnPropertyChanged("EndDateTime");
                }
            }
        }

        /// <summary>
        /// DepositId is reset to an empty string while the other text fields become null; IsClear
        /// and ListFilter treat both the same. Each setter raises its own event, so a clear can
        /// cause several list refreshes.
        /// </summary>
        public void Clear()
        {
            CustomerFirstName = null;
            CustomerLastName = null;
            CustomerPhone = null;
            DepositId = string.Empty;
            CheckNumber = null;
            Description = null;
            StartDateTime = DateTime.Today.AddYears(-1);
            EndDateTime = DateTime.Today.AddDays(1);
        }

        /// <summary>
        /// The text fields count as clear when null or empty, and the dates are compared by day
        /// against defaults computed at the time of the call. A time-of-day change alone keeps the
        /// filter clear, but a filter created on one day no longer matches the defaults on the
        /// next.
        /// </summary>
        public bool IsClear
        {
            get
            {
                if (string.IsNullOrEmpty(CustomerFirstName) && string.IsNullOrEmpty(CustomerLastName) &&
                    string.IsNullOrEmpty(CustomerPhone) && string.IsNullOrEmpty(DepositId) &&
                    string.IsNullOrEmpty(CheckNumber) && string.IsNullOrEmpty(Description) &&
                    (StartDateTime.Date == DateTime.Today.AddYears(-1).Date) && (EndDateTime.Date == DateTime.Today.AddDays(1).Date))

                {
                    return true;
                }
               
                
                return false;
            }
        }

        /// <summary>
        /// Negation of IsClear, so it reads true as soon as any field differs from its cleared
        /// state.
        /// </summary>
        public bool IsFilterActive
        {
            get { return IsClear == false; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(String strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
    }
}
