/*
 * Provides the table-management (GMS) extension of the ops context. It reads GMS settings from the
 * attached processor's revenue-center parameters and keeps waitlist and reservation lists filled
 * from the GMS data service client. Those refreshes are throttled and fall back to cached result
 * sets. It tracks the selected list entries and flags the linked table summaries for redraw,
 * builds default table requests, and picks a target turn time from data-store records. It also
 * prints guest and waitlist chits by formatting lines, stripping inline print codes, word-wrapping
 * to the printer width and submitting an unsupervised job. Nearly every member goes through
 * `_opsProcessor`, so a processor must be supplied by the constructor or `SetOpsProcessor` before
 * use; `UpdateData` is what moves `Active`.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Elmetor.GMSDataService;
using Elmetor.LES;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Extensibility.Printing;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Printing;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.TableManagement.Common;
using TextAlignment = Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAlignment;
using TextAttribute = Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAttribute;
using TextSize = Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextSize;

namespace Elmetor.Ops.TableManagement
{
    /// <summary>
    /// Context extender holding table-management state for one ops processor; `Active` only changes
    /// in `UpdateData`, while most other members read live configuration on each call.
    /// </summary>
    internal class TableManagementContext : IOpsContextExtender
    {
        #region data members

        /// <summary>
        /// Created once in the constructor and handed out unchanged through the
        /// `GMSUpdateController` property.
        /// </summary>
        private GMSUpdateController _gmsUpdateController;
        /// <summary>
        /// Backing field for `GMSDatabaseUpdatesAvailable`; starts false and changes only through
        /// that property's setter.
        /// </summary>
        private bool _gmsDatabaseUpdatesAvailable;

        internal int DialogActivity;
        internal bool EnableStylus;
        #endregion

        #region property members

        public bool ShowEmployeeLines { get; set; }

        /// <summary>
        /// One list instance reused by every `UpdateData` call: it is cleared at the start of each
        /// call and returned, so a caller holding an earlier result sees it emptied and refilled.
        /// </summary>
        private List<PropertyChangedEventArgs> _changedProperties = new List<PropertyChangedEventArgs>();

        /// <summary>
        /// Used as a number of seconds in the wait and reservation list throttles, and as the
        /// fallback result of `GMSServerUnavailabeMinutes` when the configured value is zero.
        /// </summary>
        private const int QueryCapsRate = 15;

        /// <summary>
        /// Kept as the concrete `OpsProcessor`; the `as` casts that set it yield null for any other
        /// `IOpsProcessor` implementation, which is why several getters test it for null.
        /// </summary>
        private OpsProcessor _opsProcessor;



        /// <summary>
        /// Maintain a list of the waitlist records. This list is how the UI will see
        /// the waitlist of this new dining table system. 
        /// </summary>
        private List<TableRequestDO> mWaitList = new List<TableRequestDO>();

        /// <summary>
        /// Maintain a list of the reservation records. This list is how the UI will see
        /// the reservation of this new dining table system. 
        /// </summary>
        private List<TableRequestDO> mReservationList = new List<TableRequestDO>();

        #endregion

        #region construction

        /// <summary>
        /// Create new instance.
        /// </summary>
        internal TableManagementContext( IOpsProcessor opsProcessor )
        {
            // A processor of another type leaves this null, and the context then behaves as if
            // none were attached until `SetOpsProcessor` supplies one.
            _opsProcessor = opsProcessor as OpsProcessor;

            // Create various sub-objects.
            _gmsUpdateController = new GMSUpdateController();
        }

        #endregion

        #region public members

        /// <summary>
        /// Test whether context is active.
        /// </summary>
        [OpsContextIndicatorAttribute( OpsContextIndicatorType.Transaction )]
        public bool Active
        {
            // The private setter means only `UpdateData` changes this value, copying the GMS
            // enabled flag of the current configuration.
            get;

            private set;
        }
        #endregion

        #region internal members

        internal bool LockScreen { get; set; }

        #endregion

        #region IOpsContextExtender Members

        /// <summary>
        /// Replaces the processor given at construction; every later read of settings, the data
        /// store and the service client goes through the new one.
        /// </summary>
        public void SetOpsProcessor(IOpsProcessor opsProcessor)
        {
            _opsProcessor = opsProcessor as OpsProcessor;
        }

        /// <summary>
        /// Check to see if GMS is enabled
        /// </summary>
        public bool IsActive
        {
            get
            {
                // True either from the last `UpdateData` result or from the live GMS enabled
                // setting, so this can already be true before `UpdateData` has run once.
                if ( Active || (_opsProcessor != null && _opsProcessor.TransactionState.RvcParm.GMS.IsEnabled))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Check to see if GMS Reason codes are enabled.
        /// </summary>
        public bool IsGMSReasonEnabled 
        {
            get
            {
                // Returns the configured `EnableGMSReason` value; evaluates to false only through
                // the first operand when `Active` is false and no processor is attached.
                return ( Active || _opsProcessor != null) && _opsProcessor.TransactionState.RvcParm.GMS.EnableGMSReason;   
            }
        }

        /// <summary>
        /// Check to see if Join Seating Capacity is enabled.
        /// </summary>
        public bool IsEnableJoinSeatingCapacity
        {
            get
            {
                // Same evaluation as `IsGMSReasonEnabled`, reading `EnableJoinSeatingCapacity`
                // instead.
                return ( Active || _opsProcessor != null) && _opsProcessor.TransactionState.RvcParm.GMS.EnableJoinSeatingCapacity;
            }
        }

        /// <summary>
        /// Check to see if Offline reservations are enabled
        /// </summary>
        public bool AreOfflineReservationsAllowed
        {
            get
            {
                // Same evaluation as `IsGMSReasonEnabled`, reading `EnableOfflineReservations`
                // instead.
                return ( Active || _opsProcessor != null) && _opsProcessor.TransactionState.RvcParm.GMS.EnableOfflineReservations;
            }
        }

        /// <summary>
        /// Determine if the GMSlocal db files are available (DineDataLocalCopy)
        /// </summary>
        internal bool GMSDatabaseUpdatesAvailable
        {
            get
            {
                return _gmsDatabaseUpdatesAvailable;
            }
            set
            {
                _gmsDatabaseUpdatesAvailable = value;
            }
        }

        /// <summary>
        /// Wait Quote Interval
        /// </summary>
        public int GMSWaitQuoteInterval
        {
            get 
            {
                // Returns the configured wait quote interval unchanged; 0 when `Active` is false
                // and no processor is attached.
                if (Active || _opsProcessor != null)
                    return _opsProcessor.TransactionState.RvcParm.GMS.WaitQuoteInterval;
                return 0;
            }
        }

        /// <summary>
        /// Server Unavailable Minutes
        /// </summary>
        public int GMSServerUnavailabeMinutes
        {
            get
            {
                // Example: a configured value of 0 yields 15 (the `QueryCapsRate` constant), a
                // configured 5 yields 5, and with no processor while inactive the result is 0.
                var queryCapsRate = QueryCapsRate;
                if (Active || _opsProcessor != null)
                {
                    if (_opsProcessor.TransactionState.RvcParm.GMS.ServerUnavailableMinutes != 0)
                        return _opsProcessor.TransactionState.RvcParm.GMS.ServerUnavailableMinutes;
                    return queryCapsRate;
                }
                return 0;
            }
        }

        /// <summary>
        /// Alternate Maximum Cover count
        /// </summary>
        public bool IsDinningTableAltMaxCovers
        {
            get
            {
                // Same evaluation as `IsGMSReasonEnabled`, reading
                // `EnableAlternateMaximumCoverCount`.
                return ( Active || _opsProcessor != null) && _opsProcessor.TransactionState.RvcParm.GMS.EnableAlternateMaximumCoverCount; 
            }
        }

        #region Table Selection

        /// <summary>
        /// Table selected property TableSelect
        /// </summary>
        public string TableSelectImageName
        {
            get
            {
                // The image-name getters in the following regions all share this shape: they
                // return the configured name from the revenue-center GMS settings, or an empty
                // string when `Active` is false and no processor is attached.
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TableSelectImageName;
                }

                // Empty string rather than null, so callers can test the name with a plain
                // comparison.
                return "";
            }
        }
        #endregion

        #region Table Dirty

        /// <summary>
        /// TableDirty
        /// </summary>
        public string TableDirtyImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TableDirtyImageName;
                }

                return "";
            }
        }
        #endregion

        #region Table Seated

        /// <summary>
        /// Table Seated image
        /// </summary>
        public string TableSeatedImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TableSeatedImageName;
                }

                return "";
            }
        }
        #endregion

        #region Table Occupied

        /// <summary>
        /// Table occupied image
        /// </summary>
        public string TableOccupiedImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TableOccupiedImageName;
                }

                return "";
            }
        }
        #endregion

        #region Table Printed

        /// <summary>
        /// Table printed image
        /// </summary>
        public string TablePrintedImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TablePrintedImageName;
                }

                return "";
            }
        }
        #endregion

        #region Table Paid

        /// <summary>
        /// Table paid image
        /// </summary>
        public string TablePaidImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TablePaidImageName;
                }

                return "";
            }
        }
        #endregion

        #region Table Parent

        /// <summary>
        /// Table Parent image
        /// </summary>
        public string TableParentImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TableParentImageName;
                }

                return "";
            }
        }
        #endregion

        #region Table Child

        /// <summary>
        /// Table Child image
        /// </summary>
        public string TableChildImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TableChildImageName;
                }

                return "";
            }
        }
        #endregion

        #region Table closed

        /// <summary>
        /// Table closed property
        /// </summary>
        public string TableClosedImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TableClosedImageName;
                }
                return "";
            }
        }
        #endregion

        #region Table Reserved

        /// <summary>
        /// Table Reserved set property
        /// </summary>
        public string TableReservedImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TableReservedImageName;
                }

                return "";
            }
        }
        #endregion

        #region Table User Suggested

        /// <summary>
        /// UserSuggested
        /// </summary>
        public string TableUserSuggestedImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TableUserSuggestedImageName;
                }

                return "";
            }
        }
        #endregion

        #region Table SysSuggested

        /// <summary>
        /// SysSuggested
        /// </summary>
        public string TableSysSuggestedImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.TableSysSuggestedImageName;
                }

                return "";
            }
        }
        #endregion

        #region HostArea

        /// <summary>
        /// HostArea
        /// </summary>
        public string HostAreaImageName
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    return _opsProcessor.TransactionState.RvcParm.GMS.HostAreaImageName;
                }

                return "";
            }
        }
        #endregion


        #region Loyalty

        /// <summary>
        /// Loyalty ModuleID
        /// </summary>
        public string LoyaltyModuleID
        {
            get
            {
                if (Active || _opsProcessor != null)
                {
                    // A null configured module ID is returned as an empty string, matching the
                    // fallback used when no processor is attached.
                    if( _opsProcessor.TransactionState.RvcParm.GMS.LoyaltyModuleID != null )
                        return _opsProcessor.TransactionState.RvcParm.GMS.LoyaltyModuleID;
                    return "";
                }

                return "";
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Recomputes `Active` from the GMS enabled setting and reports a change only on a
        /// transition; for example, false to true returns one `TableManagementState` entry, while
        /// an unchanged state returns an empty list.
        /// </summary>
        public List<PropertyChangedEventArgs> UpdateData()
        {
            // Captured before `Active` is overwritten so the transition can be detected
            // afterwards.
            bool prevActive = Active;

            // Reset list.
            _changedProperties.Clear();

            if (_opsProcessor != null)
                Active = _opsProcessor.TransactionState.RvcParm.GMS.IsEnabled;
            else
                Active = false;

            if (prevActive != Active)
            {
                // The same static event-args instance is added on every transition, so comparing
                // by reference is enough to recognise it.
                _changedProperties.Add(_pceaTableManagementState);
            }

            return _changedProperties;
        }

        private static readonly PropertyChangedEventArgs _pceaTableManagementState = new PropertyChangedEventArgs("TableManagementState");

        public Elmetor.PosCore.DataStore.DbRecords.DbTMSSection GetTMSSection(long sectionId)
        {
            // The workstation revenue center ID is narrowed to int for the data store call and the
            // section ID is wrapped in a `SectionID` key; what comes back for an unknown section
            // is decided by the data store.
            return _opsProcessor.DataStore.ReadTMSSectionByID( (int)_opsProcessor.CurrentWsRvcId, new Elmetor.PosCore.DataStore.DbRecords.DbKey.SectionID(sectionId) );
        }

        /// <summary>
        /// Set custom state for specific dining table
        /// </summary>
        /// <param name="ObjectNumber">Valid object number of a Dining Table</param>
        /// <param name="Priority">Valid Priority between 0 and 100</param>
        /// <param name="CustomState">Custom state to be displayed in the table control</param>
        public void SetCustomState(int ObjectNumber, Int16 Priority, string CustomState)
        {
            // Sends nothing for an object number that is not a key in `TableSummaryData`, or for a
            // priority outside 0 through 100 inclusive; for example, priority 101 is ignored
            // without any error.
            if (_opsProcessor.OpsContext.TableSummaryData.ContainsKey(ObjectNumber) && Priority >= 0 && Priority <= 100)
            {
                UpdateTableCustomStateData reqObj = new UpdateTableCustomStateData();
                reqObj.TableNumber = ObjectNumber;
                reqObj.Priority = Priority;
                reqObj.CustomState = CustomState;
                OpsCommand cmd = new OpsCommand(OpsCommandType.DiningTableSetCustomState);
                cmd.Data = reqObj;
                // The request goes through the ops context command path as a
                // `DiningTableSetCustomState` command rather than changing the summary entry
                // directly.
                _opsProcessor.OpsContext.ProcessCommand(cmd);

            }
        }

        /// <summary>
        /// Clear customer states for specific dining table.
        /// </summary>
        /// <param name="ObjectNumber">Valid object number of a Dining Table</param>
        public void ClearCustomStates(int ObjectNumber)
        {
            // Unknown object numbers are ignored; only the table number is filled in, so every
            // custom state of that table is addressed by the clear command.
            if (_opsProcessor.OpsContext.TableSummaryData.ContainsKey(ObjectNumber))
            {
                UpdateTableCustomStateData reqObj = new UpdateTableCustomStateData();
                reqObj.TableNumber = ObjectNumber;
                OpsCommand cmd = new OpsCommand(OpsCommandType.DiningTableClearCustomStates);
                cmd.Data = reqObj;
                _opsProcessor.OpsContext.ProcessCommand(cmd);
            }
        }

        /// <summary>
        /// get WaitList entry for the currently selected table
        /// </summary>
        /// <returns>the relevant TableRequestDO</returns>
        /// <remarks>this function is used to find the wait list entry corresponding to the table that is currently selected</remarks>
        public TableRequestDO GetSelectedWaitListEntry()
        {
            // Linear scan of the live waitlist for the first entry whose detail ID equals
            // `WaitListSelectedKey`; null when nothing matches.
            foreach (TableRequestDO tableRequestDO in this.WaitList)
            {
                if ( tableRequestDO.TblRequestDtlID == WaitListSelectedKey )
                {
                    return tableRequestDO;
                }
            }
            return null;
        }

        /// <summary>
        /// get Reservation List entry for the currently selected table
        /// </summary>
        /// <returns>the relevant TableRequestDO</returns>
        /// <remarks>this function is used to find the Reservation List entry corresponding to the table that is currently selected</remarks>
        public TableRequestDO GetSelectedReservationListEntry()
        {
            // Same lookup as `GetSelectedWaitListEntry`, done over the reservation list with
            // `ReservationListSelectedKey`.
            foreach (TableRequestDO tableRequestDO in this.ReservationList)
            {
                if ( tableRequestDO.TblRequestDtlID == ReservationListSelectedKey )
                {
                    return tableRequestDO;
                }
            }
            return null;
        }

        /// <summary>
        /// find TableInfo entry for the given dining table ID
        /// </summary>
        /// <param name="diningTableID">the dining table ID</param>
        /// <returns>the relevant TableSummaryEntry</returns>
        /// <remarks>this function is used to find the TableSummaryEntry corresponding the given dining table ID</remarks>
        public TableSummaryEntry FindTable(int diningTableID)
        {
            // An ID of 0 means no table and returns null without scanning; otherwise entries are
            // matched on their `DiningTableID` value, not on the dictionary key, which
            // `SetCustomState` treats as the object number.
            if (diningTableID != 0)
            {
                foreach (TableSummaryEntry tse in _opsProcessor.OpsContext.TableSummaryData.Values )
                {
                    if (tse.DiningTableID == diningTableID)
                    {
                        return tse;
                    }
                }
            }
            return null;
        }

        public GMSUpdateController GMSUpdateController
        {
            get
            {
                return _gmsUpdateController;
            }
        }


        /// <summary>
        /// get and set the value of the waitlist property
        /// </summary>
        public List<TableRequestDO> WaitList
        {
            // Returns the live list instance; the refresh methods clear and refill this same
            // instance, so a reference held by the UI follows every refresh.
            get { return mWaitList; }
            set
            {
                value = mWaitList;
            }
        }

        /// <summary>
        /// get and set the value of the reservation list property
        /// </summary>
        public List<TableRequestDO> ReservationList
        {
            get { return mReservationList; }
            set
            {
                value = mReservationList;
            }
        }

        /// <summary>
        /// Builds a new list on each call containing only the entries of the given revenue center;
        /// the entries themselves are shared with `WaitList`, not copied.
        /// </summary>
        internal void GetWaitList( Int32 rvcID, out List<TableRequestDO> waitlist )
        {
            waitlist = new List<TableRequestDO>();
            for (int i = 0; i < mWaitList.Count; i++)
            {
                if (mWaitList[i].RevCtrID == rvcID)
                {
                    waitlist.Add(mWaitList[i]);
                }
            }
        }

        internal List<DbGMSTablePreferenceAttribute> GetTablePreferenceDefinitions(int rvcID)
        {
            // Reads the preference definitions from the data store for the given revenue center;
            // the chit printer performs the same read for the context's own revenue center.
            return _opsProcessor.DataStore.ReadAllGMSTablePreferenceAttributes(rvcID);
        }

        internal void SetSelectedCalendarDate( DateTime when )
        {
            // The stored date is used by the parameterless reservation refresh; moving it to
            // another day makes that refresh bypass the throttle on its next call.
            ReservationCalendarDate = when;
        }

        /// <summary>
        /// All four timestamps start at `DateTime.MinValue`, which the refresh methods take to mean
        /// never queried, or no calendar date chosen.
        /// </summary>
        private DateTime LastWaitListQueryTime { get; set; }
        private DateTime LastReservationListQueryTime { get; set; }
        private DateTime LastReservationCalendarDate { get; set; }
        private DateTime ReservationCalendarDate { get; set; }

        internal bool RefreshWaitListContextFromLocalDB()
        {
            // Does no work and returns false while table management is inactive; otherwise it
            // performs a throttled, non-forced refresh.
            return IsActive && RefreshWaitListContextFromLocalDB(false);
        }

        internal bool RefreshWaitListContextFromLocalDB(Boolean isCapsQuery)
        {
            // A call made before any reservation-list query has been stamped is treated as a
            // forced query.
            if (LastReservationListQueryTime == DateTime.MinValue)
                isCapsQuery = true;

            // Queries the service when forced or when more than 15 seconds have passed since the
            // last waitlist query; for example, a last query at 12:00:00 means a call at 12:00:10
            // uses the cache and a call at 12:00:16 queries.
            if (isCapsQuery || LastWaitListQueryTime.AddSeconds(QueryCapsRate) < System.DateTime.Now)
            {
                GMSQueryWaitlistRequest gmsQueryRequest = new GMSQueryWaitlistRequest();
                GMSQueryWaitlistResponse gmsQueryResponse = new GMSQueryWaitlistResponse();
                // The configured delay is passed to the service along with the context's revenue
                // center ID.
                short ReservationToWaitlistDelay = _opsProcessor.TransactionState.RvcParm.GMS.ReservationToWaitlistDelay;
                try
                {
                    gmsQueryResponse = _opsProcessor.GMSDataServiceClient.RefreshWaitList(ReservationToWaitlistDelay, _opsProcessor.OpsContext.RvcID);
                }
                catch (Exception ex)
                {
                    // On failure the stack trace is logged and false is returned before the list
                    // or the timestamp is touched, so the previous entries remain and the next
                    // call queries again without waiting.
                    LogUtils.Log(ELogLevel.FATAL, ex.StackTrace, ErrorCode.unspecified_error);
                    return false;
                }

                // Cleared before the response is checked, so a null response leaves the waitlist
                // empty while the cache keeps the previous result.
                WaitList.Clear();

                if (gmsQueryResponse != null && gmsQueryResponse.DataOperationsQueryResponse.ResultSet != null)
                {
                    foreach (TableRequestDO tableRequestDO in gmsQueryResponse.DataOperationsQueryResponse.ResultSet)
                    {
                        WaitList.Add(tableRequestDO);
                    }

                    // `ToList` gives the cache its own list, so later clears of `WaitList` cannot
                    // empty it.
                    CachedWaitListDOs = gmsQueryResponse.DataOperationsQueryResponse.ResultSet.ToList();
                }

                // Stamped even when the response was null, which starts a new 15-second throttle
                // window.
                LastWaitListQueryTime = DateTime.Now;
            }
            else
            {
                // Throttled path: the list is rebuilt from the last cached result, and is left
                // empty when nothing has been cached yet.
                WaitList.Clear();

                if (CachedWaitListDOs != null)
                {
                    foreach (var wlRequest in CachedWaitListDOs)
                    {
                        WaitList.Add(wlRequest);
                    }
                }
            }

            return true;
        }


        internal bool RefreshReservationListContextFromLocalDB()
        {
            if (IsActive )
            {
                // Uses the calendar date chosen through `SetSelectedCalendarDate` when one is set,
                // and the current time otherwise.
                if (ReservationCalendarDate != DateTime.MinValue)
                    return RefreshReservationListContextFromLocalDB(false, ReservationCalendarDate);
                return RefreshReservationListContextFromLocalDB(false, DateTime.Now);
            }
            else
            {
                return false;
            }
        }

        internal bool RefreshReservationListContextFromLocalDB(Boolean isCapsQuery, DateTime when )
        {
            // Only the date parts are compared, so moving from 18:00 to 20:00 on the same day
            // keeps the throttle, while moving to the next day forces a query and records the new
            // date.
            if (LastReservationListQueryTime == DateTime.MinValue || LastReservationCalendarDate.Date != when.Date)
            {
                isCapsQuery = true;
                LastReservationCalendarDate = when;
            }

            // Same 15-second throttle as the waitlist refresh, timed against the reservation
            // list's own timestamp.
            if (isCapsQuery || LastReservationListQueryTime.AddSeconds(QueryCapsRate) < DateTime.Now)
            {
                GMSQueryReservationsRequest gmsQueryRequest = new GMSQueryReservationsRequest();
                GMSQueryReservationsResponse gmsQueryResponse = new GMSQueryReservationsResponse();
                try
                {
                    // The service is asked for the reservations of the given date and the
                    // context's revenue center.
                    gmsQueryResponse = _opsProcessor.GMSDataServiceClient.RefreshReservationList(when, _opsProcessor.OpsContext.RvcID);
                }
                catch (Exception ex)
                {
                    LogUtils.Log(ELogLevel.FATAL, ex.StackTrace, ErrorCode.unspecified_error);
                    // Returns false before any state changes, so both the list and the throttle
                    // timestamp stay as they were.
                    return false;
                }

                // Unlike the waitlist path, the list is cleared only when a response arrived; a
                // null response keeps the old reservations on display.
                if (gmsQueryResponse != null)
                {
                    ReservationList.Clear();

                    if (gmsQueryResponse.DataOperationsQueryResponse.ResultSet != null)
                    {
                        foreach (TableRequestDO tableRequestDO in gmsQueryResponse.DataOperationsQueryResponse.ResultSet)
                        {
                            ReservationList.Add(tableRequestDO);
                        }
                        // The cache is assigned the result set list itself, while
                        // `ReservationList` holds its own entries added one by one.
                        CachedReservationListDOs = gmsQueryResponse.DataOperationsQueryResponse.ResultSet;
                    }
                }

                LastReservationListQueryTime = DateTime.Now;
            }
            else
            {
                // Throttled path: the list is rebuilt from the cache, and a null cache leaves the
                // current entries untouched.
                if (CachedReservationListDOs != null)
                {
                    ReservationList.Clear();
                    foreach (var tableRequestDo in CachedReservationListDOs)
                    {
                        ReservationList.Add(tableRequestDo);
                    }
                }
            }

			return true;
        }

        /// <summary>
        /// Returns a new list filtered on revenue center from the live reservation list; the
        /// entries are shared, not copied.
        /// </summary>
        internal void GetReservationList(UInt32 rvc_seq, out List<TableRequestDO> reservationlist)
        {
            reservationlist = new List<TableRequestDO>();
            for (int i = 0; i < mReservationList.Count; i++)
            {
                if (mReservationList[i].RevCtrID == rvc_seq)
                {
                    reservationlist.Add(mReservationList[i]);
                }
            }
        }

        /// <summary>
        /// The last result sets taken from the service; the refresh methods use them to rebuild the
        /// lists while a query is throttled.
        /// </summary>
        private List<TableRequestDO> CachedWaitListDOs { get; set; }
        private List<TableRequestDO> CachedReservationListDOs { get; set; }

        private int _WaitListSelectedKey = 0;            // defines which wait list entry is currently selected

        /// <summary>
        /// WaitList Selected Key
        /// </summary>
        public int WaitListSelectedKey
        {
            get
            {
                return _WaitListSelectedKey;
            }

            // Flags the table linked to the old selection, switches the key, then flags the table
            // linked to the new one, so both the deselected and the newly selected table are
            // redrawn.
            internal set
            {
                bool updateRequired = false;

                // Example: moving from entry 5, seated at table 12, to entry 7, at table 14, marks
                // both summaries changed and triggers one summary refresh.
                updateRequired = SetDataChangedForLinkedTableByWaitListKey(updateRequired);

                _WaitListSelectedKey = value;

                updateRequired = SetDataChangedForLinkedTableByWaitListKey(updateRequired);

                // The shared summary refresh is requested once, and only if at least one linked
                // table was found.
                if (updateRequired)
                {
                    _opsProcessor.OpsContext.SetTablesSummariesChangedSpecific();
                }
            }
        }

        private bool SetDataChangedForLinkedTableByWaitListKey( bool updateRequired )
        {
            // A key of 0 or less means nothing is selected, so no table is flagged.
            if (_WaitListSelectedKey > 0)
            {
                TableRequestDO entry = GetSelectedWaitListEntry();
                if (entry != null)
                {
                    foreach (KeyValuePair<int, TableSummaryEntry> table in _opsProcessor.OpsContext.TableSummaryData)
                    {
                        if (table.Value.DiningTableID == entry.DiningTableID)
                        {
                            // The chained assignment sets both the entry's flag and the result to
                            // true; a true value passed in is never reset to false.
                            updateRequired = table.Value.DataChanged = true;
                        }
                    }
                }
            }

            return updateRequired;
        }

        private int _ReservationListSelectedKey = 0;     // defines which reservation list entry is currently selected

        /// <summary>
        /// Resevation List Selected Key
        /// </summary>
        public int ReservationListSelectedKey
        {
            get
            {
                return _ReservationListSelectedKey;
            }
            // Same two-step flagging as `WaitListSelectedKey`, using reservation entries instead.
            internal set
            {
                bool updateRequired = false;

                updateRequired = SetDataChangedForLinkedTableByReservationKey( updateRequired );

                _ReservationListSelectedKey = value;

                updateRequired = SetDataChangedForLinkedTableByReservationKey( updateRequired );

                if (updateRequired)
                {
                    _opsProcessor.OpsContext.SetTablesSummariesChangedSpecific();
                }
            }
        }

        private bool SetDataChangedForLinkedTableByReservationKey(bool updateRequired)
        {
            // A key of 0 or less means no reservation is selected.
            if (_ReservationListSelectedKey > 0)
            {
                TableRequestDO entry = GetSelectedReservationListEntry();
                if (entry != null)
                {
                    foreach (KeyValuePair<int, TableSummaryEntry> table in _opsProcessor.OpsContext.TableSummaryData)
                    {
                        if (table.Value.DiningTableID == entry.DiningTableID)
                        {
                            // Same chained assignment as in the waitlist version: once true, the
                            // result stays true.
                            updateRequired = table.Value.DataChanged = true;
                        }
                    }
                }
            }

            return updateRequired;
        }

        /// <summary>
        /// Runs table suggestion for a new request only while the context's table management is
        /// active.
        /// </summary>
        internal class TableSuggestion
        {
            internal static void Process(OpsContext context, Int32 rvcID, TableRequestDO new_request)
            {
                if (!context.TableManagement.Active)
                    return;

                // Hands the new request to the party matcher with a false flag; the revenue center
                // argument is not passed on.
                PartyMatcher.Process(new_request, false);
            }
        }

        /// <summary>
        /// this function creates an instance of TableRequestDO with the default values for a reservation
        /// </summary>
        /// <returns></returns>
        internal static TableRequestDO CreateTableRequestForReservation()
        {
            // Starts from the shared defaults and then sets reservation-specific fields, with
            // greeting and approval dates left at `MinValue`.
            TableRequestDO r = CreateTableRequestBase();

            r.GreetedDate = DateTime.MinValue;
            r.ReservationCovCnt = 2;                    // just a default
            // Request method code for reservations; `CreateTableRequestForWaitList` uses a
            // different code, so the two kinds of request are told apart by this field.
            r.RequestMethod = "P";
            r.ApprovedDate = DateTime.MinValue;         // N/A

            return r;
        }

        /// <summary>
        /// this function creates an instance of TableRequestDO with the default values for a waitlist request
        /// </summary>
        /// <returns></returns>
        internal static TableRequestDO CreateTableRequestForWaitList()
        {
            // Waitlist requests are greeted on creation, carry no reservation date and start with
            // zero reservation covers.
            TableRequestDO r = CreateTableRequestBase();

            r.GreetedDate = DateTime.Now;
            r.ReservationDate = DateTime.MinValue;
            r.ReservationCovCnt = 0;
            r.RequestMethod = "W";

            return r;
        }

        /// <summary>
        /// this function creates an instance of TableRequestDO with the default belonging to both reservation and waitlists
        /// </summary>
        /// <returns></returns>
        private static TableRequestDO CreateTableRequestBase()
        {
            // Fields marked as set by the database on insert remain 0 or empty until the request
            // has been stored.
            return new TableRequestDO
            {
                AbandonEmployeeID = 0,                                  // N/A
                ActualTurnTime = 0,                                     // N/A
                ApprovedBy = 0,                                         // N/A
                ApprovedDate = DateTime.MinValue,                       // N/A
                CancelEmployeeID = 0,                                   // N/A
                CardEntryType = 0,                                      // no default
                CheckId = 0,                                            // N/A
                GMSReason = 0,                                          // default
                LastSuggestedDiningTableID = 0,                         // N/A
                LockTime = DateTime.MinValue,                           // N/A
                NoShowEmployeeID = 0,                                   // N/A
                PageEmployeeID = 0,                                     // N/A
                RequestMethodRef = "",                                  // N/A
                SeatedEmployeeID = 0,                                   // N/A
                SectionID = 0,                                          // no default
                TblRequestDtlID = 0,                                    // will be set by DB on insert
                GuestName = "",                                         // no default
                RecordGuidString = "",                                  // will be set by DB on insert
                WaitQuote = 0,                                          // to be calculated
                CreationDate = DateTime.Now,
                IsPendingApproval = false,                              // default
                EmailAddress = "",                                      // no default
                PhoneNumber = "",                                       // no default
                PagerNumber = 0,                                        // N/A
                IsVip = false,                                          // default
                TextDetail = "",                                        // no default
                ReferralNotes = "",                                     // no default
                CRMRecordID = 0,                                        // no default
                CheckGuidString = "",                                   // no default
                PageTime = 0,                                           // N/A
                SeatedTime = 0,                                         // N/A
                EstimatedWait = 0,                                      // N/A
                ConfirmationNumber = 0,                                 // no default
                SuggestPosition = 0,                                    // N/A
				CancelDate = DateTime.MinValue,                         // N/A
				NoShowDate = DateTime.MinValue,                         // N/A
                UserTblSuggest = false,                                 // N/A
                TablePreferences = null,                                //no default
                CRMAccountNumber = ""                                   // no default
            };
        }

        /// <summary>
        /// Maps a GMS result code to an error `CommandResult`; any code not listed, like an invalid
        /// ID, becomes the no-such-item error.
        /// </summary>
        internal static CommandResult ShowDOResponseError(GMSResultCode gmsResultCode)
        {
            switch ((int)gmsResultCode)
            {
                case (int)GMSResultCode.ERROR_TABLE_NOT_AVAILABLE:
                    return new CommandResult(EErrorIds.ERR_NO_TABLE_AVAILABLE);
                case (int)GMSResultCode.ERROR_INVALID_CONFIRMATION:
                    return new CommandResult(EErrorIds.ERR_INVALID_CONFIRM_CODE);
                case (int)GMSResultCode.ERROR_INVALID_ID:
                    return new CommandResult(EErrorIds.ERR_NO_SUCH_ITEM);
                case (int)GMSResultCode.ERROR_DUPLICATE_ITEM:
                    return new CommandResult(EErrorIds.ERR_DUPLICATE_ITEM);
                default:
                    return new CommandResult(EErrorIds.ERR_NO_SUCH_ITEM);

            }
        }

        #region internal methods

        /// <summary>
        /// this function will calculate the target turn time for a creation of a new reservation and waitlist requests
        /// since AssignmentManagement has no records available in the DB for such a decision.
        /// </summary>
        /// <param name="when">the required date/time of the reservation</param>
        /// <param name="covers">number of covers</param>
        /// <returns>target turn time</returns>
        /// <remarks>it tries to find a matching time span in which the number of covers specified is equal or lower than the target cover count of the table.
        ///       if one is found, the target turn time specified for it is retrievd. if there are several, the smallest difference will be taken</remarks>
        internal int GetTargetTurnTime( Int32 RvcID, DateTime when, int covers )
        {
            // Loads every target turn time record for the revenue center; only records whose
            // reservation period is effective at `when` take part in the choice.
            List<Elmetor.PosCore.DataStore.DbRecords.DbTMSTargetTurnTime> TargetTurnTimes = _opsProcessor.DataStore.ReadAllGMSTargetTurnTime( RvcID );

            int targetTurnTime = 45;	// default if no matching entry found

            // Tracks the best match so far: the smallest spare cover count, with ties broken by
            // the narrowest time window.
            int lowestDiff = int.MaxValue;
            int timespan = Int32.MaxValue;                      // if smallest diff is found, the smallest timespan is required (if several entries available)
            foreach (Elmetor.PosCore.DataStore.DbRecords.DbTMSTargetTurnTime rec in TargetTurnTimes)
            {
                if (rec.ReservationPeriod.Effectivity.IsEffective(when))
                {
                    // Minutes since midnight with seconds ignored; for example, 19:30 gives 1170.
                    int nowMinutes = when.Hour * 60 + when.Minute;
                    // The window includes its start minute and excludes its end minute.
                    if ((nowMinutes >= rec.TimeBegin) && (nowMinutes < rec.TimeEnd))
                    {
                        if (covers <= rec.CoverCnt)
                        {
                            // Example with 3 covers at 19:30: a record for 1080 to 1260 with 4
                            // covers and 60 minutes, and one for 1140 to 1200 with 4 covers and 50
                            // minutes, both have a difference of 1; the narrower 60-minute window
                            // wins, so the result is 50.
                            int diff = rec.CoverCnt - covers;
                            int thisTimeSpan = rec.TimeEnd - rec.TimeBegin;

                            if (diff < lowestDiff)
                            {
                                lowestDiff = diff;
                                timespan = thisTimeSpan;
                                targetTurnTime = rec.Minutes;
                            }
                            else if (diff == lowestDiff)
                            {
                                // When the difference ties, only a strictly narrower window
                                // replaces the current choice; an equal window keeps the record
                                // found first.
                                if (thisTimeSpan < timespan)
                                {
                                    timespan = thisTimeSpan;
                                    targetTurnTime = rec.Minutes;
                                }
                            }
                        }
                    }
                }
            }

            // Still the default set above when no record is effective, in its time window and
            // large enough for the covers.
            return targetTurnTime;
        }

        #endregion

        #region OpsContext.SetLegendIndicators
        /// <summary>
        /// Legend indicator flags all start true; the properties below read and write them with no
        /// other side effects.
        /// </summary>
        private bool ilegendSeated = true;
        private bool ilegendOccupied = true;
        private bool ilegendPrinted = true;
        private bool ilegendPaid = true;
        private bool ilegendSysSuggestedTable = true;
        private bool ilegendSelected = true;
        private bool ilegendUserSuggested = true;
        private bool ilegendChild = true;
        private bool ilegendParent = true;
        private bool ilegendReserved = true;
        private bool ilegendCloseTable = true;
        private bool ilegendDirty = true;
        private bool iassignUnAsssignEmployeeMode = true;

        public bool iLegendSeated
        {
            get
            {
                return ilegendSeated;
            }
            set
            {
                ilegendSeated = value;
            }
        }

        public bool iLegendOccupied
        {
            get
            {
                return ilegendOccupied;
            }
            set
            {
                ilegendOccupied = value;
            }
        }

        public bool iLegendPrinted
        {
            get
            {
                return ilegendPrinted;
            }
            set
            {
                ilegendPrinted = value;
            }
        }

        public bool iLegendPaid
        {
            get
            {
                return ilegendPaid;
            }
            set
            {
                ilegendPaid = value;
            }
        }

        public bool iLegendSysSuggestedTable
        {
            get
            {
                return ilegendSysSuggestedTable;
            }
            set
            {
                ilegendSysSuggestedTable = value;
            }
        }

        public bool iLegendSelected
        {
            get
            {
                return ilegendSelected;
            }
            set
            {
                ilegendSelected = value;
            }
        }

        public bool iLegendUserSuggested
        {
            get
            {
                return ilegendUserSuggested;
            }
            set
            {
                ilegendUserSuggested = value;
            }
        }

        public bool iLegendChild
        {
            get
            {
                return ilegendChild;
            }
            set
            {
                ilegendChild = value;
            }
        }

        public bool iLegendParent
        {
            get
            {
                return ilegendParent;
            }
            set
            {
                ilegendParent = value;
            }
        }

        public bool iLegendReserved
        {
            get
            {
                return ilegendReserved;
            }
            set
            {
                ilegendReserved = value;
            }
        }

        public bool iLegendCloseTable
        {
            get
            {
                return ilegendCloseTable;
            }
            set
            {
                ilegendCloseTable = value;
            }
        }

        public bool iLegendDirty
        {
            get
            {
                return ilegendDirty;
            }
            set
            {
                ilegendDirty = value;
            }
        }

        /// <summary>
        /// Unlike the legend flags, quick-seat mode starts false because it is an auto-property
        /// with no initializer.
        /// </summary>
        public bool iQuickSeatMode { get; set; }

        public bool iAssignUnAsssignEmployeeMode
        {
            get
            {
                return iassignUnAsssignEmployeeMode;
            }
            set
            {
                iassignUnAsssignEmployeeMode = value;
            }
        }
        #endregion



        #region Guest Information Chit Printing
        /// <summary>
        /// Does nothing when guest chit printing is disabled in the configuration; when it is
        /// enabled, a null request or table entry raises `ArgumentNullException`, which the catch
        /// below turns into an error shown to the user.
        /// </summary>
        public void PrintGuestInformationChit(TableRequestDO tblRequestDtl, TableSummaryEntry tableSummaryEntry, bool useTableObjectNum)
        {
            try
            {
                if (_opsProcessor.TransactionState.RvcParm.GMS.EnableGuestInformationChitPrinting)
                {
                    if (tblRequestDtl != null)
                    {
                        if (tableSummaryEntry != null)
                        {
                            List<string> printStrings = new List<string>();
                            // Line order of the chit: guest name, optional VIP line, covers,
                            // revenue center, table, preferences, server, time and special
                            // request.
                            printStrings.Add(string.Format("{0}", tblRequestDtl.GuestName));
                            if (tblRequestDtl.IsVip)
                                printStrings.Add(_opsProcessor.OpsContext.OpsTranslatedText.GetString(EGMSChitPrintingIds.STR_VIP_GUEST));

                            printStrings.Add(string.Format("{0}: {1}", _opsProcessor.OpsContext.OpsTranslatedText.GetString(EGMSChitPrintingIds.STR_COVER_COUNT), tblRequestDtl.CoverCnt));
                            printStrings.Add(string.Format("{0}", _opsProcessor.OpsContext.RvcName));

                            // The caller chooses whether the table is printed by its number or by
                            // its name.
                            if (useTableObjectNum)
                                printStrings.Add(string.Format("{0}: {1}", _opsProcessor.OpsContext.OpsTranslatedText.GetString(EGMSChitPrintingIds.STR_TABLE), tableSummaryEntry.TableNumber.ToString()));
                            else
                                printStrings.Add(string.Format("{0}: {1}", _opsProcessor.OpsContext.OpsTranslatedText.GetString(EGMSChitPrintingIds.STR_TABLE), tableSummaryEntry.TableName));

                            // TablePreferences
                            StringBuilder tablePreference = new StringBuilder();
                            List<string> tablePrefList = new List<string>();
                            // Copies the request's preferences into a local list; a null or empty
                            // set leaves it empty, and then no preference line is printed.
                            List<TableRequestPreferenceDO> tableRequestPreferences = new List<TableRequestPreferenceDO>(); 
                            if (tblRequestDtl.TablePreferences != null && tblRequestDtl.TablePreferences.Count > 0)
                            {
                                foreach (TableRequestPreferenceDO trp in tblRequestDtl.TablePreferences)
                                {
                                    tableRequestPreferences.Add(trp);
                                }
                            }

                            // check each pref if it was chosen
                            List<DbGMSTablePreferenceAttribute> DbTablePreferenceAttributes = _opsProcessor.DataStore.ReadAllGMSTablePreferenceAttributes( _opsProcessor.OpsContext.RvcID);
                            // Walks the definitions in data-store order, so the printed codes
                            // follow definition order rather than the order of the request; for
                            // example, codes A and B print as "A,B".
                            for (int i = 0; i < DbTablePreferenceAttributes.Count; i++)
                            {
                                DbGMSTablePreferenceAttribute preferenceDefinition = DbTablePreferenceAttributes[i];
                                if (tableRequestPreferences != null && tableRequestPreferences.Exists(xa => xa.PreferenceAttrDefID == preferenceDefinition.PreferenceAttrDefID))
                                {
                                    // The code text is taken in the processor's current language.
                                    string prefCode = preferenceDefinition.Code.GetText(_opsProcessor.CurrentLangId);
                                    tablePreference.Append(tablePreference.Length > 0 ? "," + prefCode : prefCode);
                                }
                            }

                            // The preference line is left out entirely when no definition matched.
                            if (tablePreference.ToString() != "")
                            {
                                printStrings.Add(string.Format("{0}: {1}", _opsProcessor.OpsContext.OpsTranslatedText.GetString(EGMSChitPrintingIds.STR_PREFERENCES), tablePreference.ToString()));
                            }

                            printStrings.Add(string.Format("{0}: {1}", _opsProcessor.OpsContext.OpsTranslatedText.GetString(EGMSChitPrintingIds.STR_SERVER_NAME), tableSummaryEntry.EmployeeCheckName));
                            // Stamps the print time using the general date and short time format
                            // of the current culture.
                            printStrings.Add(System.DateTime.Now.ToString("g", _opsProcessor.CurrentCultureInfo ));

                            if (!String.IsNullOrEmpty(tblRequestDtl.TextDetail))
                                printStrings.Add(string.Format("{0}: {1}", _opsProcessor.OpsContext.OpsTranslatedText.GetString(EGMSChitPrintingIds.STR_SPECIAL_REQUEST), tblRequestDtl.TextDetail));

                            // Printing failures are handled inside `SubmitPrintJob`, which shows
                            // its own error.
                            SubmitPrintJob(printStrings);
                        }
                        else
                        {
                            throw new System.ArgumentNullException("tableSummaryEntry");
                        }
                    }
                    else
                    {
                        throw new System.ArgumentNullException("tblRequestDtl");
                    }
                }
            }
            catch (System.ArgumentNullException argNullException)
            {
                _opsProcessor.ShowError(string.Format("System Error: TableManagementContext.PrintGuestInformationChit: argument is null.",argNullException.Message));
            }
            catch (Exception exception)
            {
                _opsProcessor.ShowError(string.Format("Error occurred:\n{0}", exception.Message));
            }
            
        }

        #endregion

        
        #region Waitlist Chit Printing

        /// <summary>
        /// Print Waitlist Chit
        /// </summary>
        /// <param name="tblRequestDtl"></param>
        public void PrintWaitlistChit(TableRequestDO tblRequestDtl)
        {
            try
            {
                // Does nothing when waitlist chit printing is disabled; a null request raises an
                // exception that the catch below turns into an error message.
                if (_opsProcessor.TransactionState.RvcParm.GMS.EnableWaitlistChitPrinting)
                {
                    if (tblRequestDtl != null)
                    {
                        List<string> printStrings = new List<string>();
                        if (tblRequestDtl.GuestName != null)
                        {
                            // A name holding '|' is split, and only its first two parts are used:
                            // "Smith|Ann" prints as "Smith, Ann", one empty part prints the other
                            // alone, and two empty parts print a blank line.
                            if (tblRequestDtl.GuestName.Contains('|'))
                            {
                                string[] guestNames = tblRequestDtl.GuestName.Split('|');
                                if (guestNames[0] != "" && guestNames[1] != "")
                                {
                                    printStrings.Add(string.Format("{0}, {1}", guestNames[0], guestNames[1]));
                                }
                                else if( guestNames[0] != "" && guestNames[1] == "")
                                {
                                    printStrings.Add(string.Format("{0}", guestNames[0]));
                                }
                                else if( guestNames[0] == "" && guestNames[1] != "")
                                {
                                    printStrings.Add(string.Format("{0}", guestNames[1]));
                                }
                                else
                                {
                                    printStrings.Add("");
                                }
                            }
                            else
                            {
                                // A null guest name adds no name line at all, so the chit then
                                // starts with the cover count.
                                printStrings.Add(string.Format("{0}", tblRequestDtl.GuestName)); 
                            }
                        }
                         
                        printStrings.Add(string.Format("{0}: {1}", _opsProcessor.OpsContext.OpsTranslatedText.GetString(EGMSChitPrintingIds.STR_COVER_COUNT), tblRequestDtl.CoverCnt));
                        printStrings.Add(string.Format("{0}", _opsProcessor.OpsContext.RvcName));
                        printStrings.Add(System.DateTime.Now.ToString("g", _opsProcessor.CurrentCultureInfo));

                        // The wait quote is printed as the raw number stored on the request.
                        printStrings.Add(string.Format("{0}: {1}", _opsProcessor.OpsContext.OpsTranslatedText.GetString(EGMSChitPrintingIds.STR_WAIT_QUOTE), tblRequestDtl.WaitQuote));

                        SubmitPrintJob(printStrings);
                    }
                    else
                    {
                        throw new System.ArgumentNullException("TableRequestDO");
                    }
                }
            }
            catch (System.ArgumentNullException argNullException)
            {
                _opsProcessor.ShowError(string.Format("System Error: TableManagementContext.PrintWaitlistChit: argument is null.", argNullException.Message));
            }
            catch (Exception exception)
            {
                _opsProcessor.ShowError(string.Format("Error occurred:\n{0}", exception.Message));
            }
        }

        #endregion
        #region Submit Print Job
        /// <summary>
        /// Builds one generic print job for the context's receipt printer and backup printer and
        /// sends every line through code parsing and wrapping; any failure is shown as a print
        /// error rather than thrown.
        /// </summary>
        public void SubmitPrintJob(List<string> printTexts)
        {
            try
            {
                DbPrinter receiptPrinter = _opsProcessor.DataStore.ReadPrinterByNumber(_opsProcessor.OpsContext.ReceiptPrinterNum);
                DbPrinter backupPrinter = _opsProcessor.DataStore.ReadPrinterByNumber(_opsProcessor.OpsContext.BackupPrinterNum);
                PrintGeneric printJob = null;

                printJob = new PrintGeneric(_opsProcessor.DataStore,
                                                receiptPrinter, backupPrinter,
                                                _opsProcessor.UwsDef,
                                                _opsProcessor.CurrentLangId, string.Empty);


                foreach (string printText in printTexts)
                {
                    
                    // Codes are stripped before wrapping, so they do not count toward the line
                    // width.
                    TableManagementContext.ParsedPrintLineCodes parsedPrintLineCodes;
                    string printLine = ParsePrintLineCodes(printText, out parsedPrintLineCodes);

                    // A single input line can become several printed lines, all of which share
                    // that line's size, attribute and alignment.
                    string[] printLines = GetWrappedPrintLines(printLine, printJob.Width);

                    printJob.Add(printLines, parsedPrintLineCodes.TextAttribute, parsedPrintLineCodes.TextAlignment, parsedPrintLineCodes.TextSize);

                } // loop ends for lines

                // A full paper cut is requested at the end of the chit before the job is
                // submitted.
                printJob.BAddFullCut = true;
                PrintManager.SubmitUnsupervisedJob(printJob, false);

            } // try receipt generation ends
            catch (Exception exp1)
            {
                _opsProcessor.ShowError(string.Format("Print failure occurred:\n{0}", exp1.Message));
            }
        }
        #endregion

        #region print formatting
        /// <summary>
        /// Greedy word wrap: tokens are appended until the next one would pass `width`, then a new
        /// line starts. Example with width 10 and the text "Table: 12345678901234": "Table:" and
        /// the space fill 7 characters, the 14-digit word forces a break and is cut into
        /// "123456789-" plus "01234", giving the lines "Table: ", "123456789-" and "01234".
        /// </summary>
        private String[] GetWrappedPrintLines(string printLine, int width)
        {
            String chitPrintString = null;
            String[] words = SplitPrintLine(printLine);
            int currentLineCharCount = 0;

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                // A whitespace token that overflows is trimmed to nothing after the break, so a
                // line never starts with the space that caused the wrap.
                if (currentLineCharCount + word.Length > width)
                {
                    //Special-case: If current line is not empty, wrap and attempt to reconstruct word with what allocation resulted.
                    if (currentLineCharCount > 0)
                    {
                        sb.Append("\n");
                        currentLineCharCount = 0;
                    }

                    // Each chunk is `width - 1` characters plus a hyphen, so every chunk fills
                    // exactly `width` characters.
                    while (width < word.Length)
                    {
                        sb.Append(word.Substring(0, width - 1) + "-");
                        word = word.Substring(width - 1);
                        sb.Append("\n");
                    }

                    // `TrimStart` with an empty array removes leading whitespace.
                    word = word.TrimStart(Array.Empty<char>());
                }

                sb.Append(word);
                currentLineCharCount += word.Length;
            }

            chitPrintString = sb.ToString();
            // The '\n' markers inserted above become the line boundaries and are not included in
            // the returned strings.
            String[] printLines = chitPrintString.Split(new char[] { '\n' });
            return printLines;
        }

        // breaks the specified print line into words, while retaining new-lines and whitespaces
        private String[] SplitPrintLine(string printLine)
        {
            // Spaces and tabs become tokens of their own, while a hyphen stays attached to the
            // word before it so the wrapper can break after it; for example, "Mary-Ann Lee" gives
            // "Mary-", "Ann", " " and "Lee".
            char[] delimiters = { ' ', '-', '\t' };
            List<String> words = new List<string>();
            int lastSplitterLoc = 0;
            while (true)
            {
                int nextSplitterLoc = printLine.IndexOfAny(delimiters, lastSplitterLoc);
                // The text after the last delimiter is always added, so a line ending in a space
                // yields a final empty token.
                if (nextSplitterLoc == -1)
                {
                    words.Add(printLine.Substring(lastSplitterLoc));
                    return words.ToArray();
                }

                string word = printLine.Substring(lastSplitterLoc, nextSplitterLoc - lastSplitterLoc);
                char delimiter = printLine.Substring(nextSplitterLoc, 1)[0];

                if (Char.IsWhiteSpace(delimiter))
                {
                    words.Add(word);
                    words.Add(delimiter.ToString());
                }
                else
                {
                    words.Add(word + delimiter.ToString());
                }

                lastSplitterLoc = nextSplitterLoc + 1;
            }
        }
        /// <summary>
        /// Formatting chosen for one print line by `ParsePrintLineCodes`.
        /// </summary>
        private class ParsedPrintLineCodes
        {
            public TextAlignment TextAlignment { get; set; }
            public TextAttribute TextAttribute { get; set; }
            public TextSize TextSize { get; set; }
        }

        /// <summary>
        /// Each code is checked on its own and may appear anywhere in the line; every occurrence is
        /// removed. For example, "%C%%RON%Total" gives "Total" printed centered, bold and at
        /// standard size.
        /// </summary>
        private string ParsePrintLineCodes(string rawPrintLine, out TableManagementContext.ParsedPrintLineCodes codes)
        {
            codes = new TableManagementContext.ParsedPrintLineCodes();
            String cleanPrintLine = ((string)rawPrintLine.Clone());

            // Without the code the size falls back to standard; the attribute and alignment fall
            // back to normal and left in the same way.
            if (cleanPrintLine.Contains("%DWON%"))
            {
                codes.TextSize = TextSize.DOUBLE_WIDE;
                cleanPrintLine = cleanPrintLine.Replace("%DWON%", string.Empty);
            }
            else
            {
                codes.TextSize = TextSize.STANDARD;
            }

            if (cleanPrintLine.Contains("%RON%"))
            {
                codes.TextAttribute = TextAttribute.BOLD;
                cleanPrintLine = cleanPrintLine.Replace("%RON%", string.Empty);
            }
            else
            {
                codes.TextAttribute = TextAttribute.NORMAL;
            }


            if (cleanPrintLine.Contains("%C%"))
            {
                codes.TextAlignment = TextAlignment.CENTER;
                cleanPrintLine = cleanPrintLine.Replace("%C%", string.Empty);
            }
            else
            {
                codes.TextAlignment = TextAlignment.LEFT;
            }

            //add %DWOFF% and cleanup
            cleanPrintLine = cleanPrintLine.Replace("%DWOFF%", string.Empty);
            cleanPrintLine = cleanPrintLine.Replace("%ROFF%", string.Empty);

            return cleanPrintLine;
        }
        #endregion
    }
}
