/*
 * A list of DTOCheck items that also raises PropertyChanged, so that a bound view can reread its
 * computed properties. Initialize stores the shared DTOContext, the section key, header, workflow
 * type and dispatch flag, and appends the given checks. FilteredList is rebuilt on every read:
 * ListFilter selects items using the search text and employee privileges from the context, and
 * CompareDTOCheck sorts the result. The Refresh methods change no data and only raise
 * notifications. Callers invoke them after changing checks or filter parameters so the view picks
 * up new counts, texts and filtered items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Elmetor.Ops;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.DTO
{
    public class DTOCheckList : List<DTOCheck>, INotifyPropertyChanged  
    {
        private string _Header;
        private int _key;
        private int _workflowType;
        /// <summary>
        /// Supplies the filter view model, display texts and ops processor; several getters
        /// dereference it and its Text without a null check.
        /// </summary>
        private DTOContext _deliveryTakeoutInfo;
        /// <summary>
        /// When true, the search matches the courier detail instead of phone and address, and
        /// sorting uses the quoted delivery time instead of the pickup time.
        /// </summary>
        private bool _deliveryDispatchChecks;

        /// <summary>
        /// Same as the other constructor with the dispatch flag false.
        /// </summary>
        public DTOCheckList(DTOContext dti, int key, string header, DTOCheckListWorkflowType workflowType, List<DTOCheck> checks)
        {
            Initialize(dti, key, header, workflowType, checks, false);
        }

        public DTOCheckList(DTOContext dti, int key, string header, DTOCheckListWorkflowType workflowType, List<DTOCheck> checks, bool deliveryDispatch)
        {
            Initialize(dti, key, header, workflowType, checks, deliveryDispatch);
        }


        //Define the criteria for the Checklist Filter
        private bool ListFilter(DTOCheck check)
        {
            // Without a context or filter view model, every check is hidden.
            if (check == null || _deliveryTakeoutInfo == null || _deliveryTakeoutInfo.CheckFilterViewModel == null)
            {
                return false;
            }

            // Future orders appear only in the list whose Key is the future section.
            if (check.IsFutureOrder && !IsFutureCheckList)
            {
                return false;
            }

            DTOCheckFilterParameters searchParams = _deliveryTakeoutInfo.CheckFilterViewModel.CheckFilterParameters;

            // With a non-empty search string the match result is returned directly, and the
            // employee-privilege rules further down are skipped.
            if (!StringUtils.IsEmpty(searchParams.SearchString))
            {
                string searchString = searchParams.SearchString;
                // if search string is the prompt message activate default list (blank search string)
                if ( searchString == _deliveryTakeoutInfo.GetOpsProcessor().OpsContext.OpsTranslatedText.GetString(OpsText.EDTOLabelsIds.STR_CLEAR_SEARCH_AND_SHOW_ALL_CHECKS) ||
                     searchString == _deliveryTakeoutInfo.GetOpsProcessor().OpsContext.OpsTranslatedText.GetString(OpsText.EDTOLabelsIds.STR_PROMPT_CHECK_SEARCH)
                   )
                {
                    // Contains("") is true for any string, so once the prompt text is blanked the
                    // first-name test below matches and every check passes.
                    searchString = string.Empty;
                }

                // search on FIRST NAME ONLY
                if (check.CustomerFirstName.ToLower().Contains(searchString.ToLower().Trim()))
                {
                    return true;
                }

                // search on LAST NAME ONLY
                if (check.CustomerLastName.ToLower().Contains(searchString.ToLower().Trim()))
                {
                    return true;
                }

                // search on ZIP CODE
                if (check.DeliveryPostalCode.ToLower().Contains(searchString.ToLower().Trim()))
                {
                    return true;
                }

                //search either on Courier name, for Dispatch Service tab, or on Phone and Address, for other tabs
                if (_deliveryDispatchChecks)
                {
                    // Dispatch tab: matches courier detail, lower-cased, against the trimmed
                    // search.
                    if (check.DeliveryPersonnelDetail.ToLower().Contains(searchString.ToLower().Trim()))
                    {
                        return true;
                    }
                }
                else
                {
                    // Compare the phone ignoring spaces, so "011 551 868" will match with "011551868" and vice-versa
                    string phone = check.CustomerPhone.Replace(" ", string.Empty);
                    // Takes the raw SearchString, not the local copy, with spaces removed and no
                    // lower-casing, so "011 551 868" becomes "011551868".
                    string search = searchParams.SearchString.Replace(" ", string.Empty);
                    if (phone.Contains(search))
                    {
                        return true;
                    }

                    // search on ADDRESS
                    if (check.DeliveryAddress1.ToLower().Contains(searchString.ToLower().Trim()))
                    {
                        return true;
                    }
                }

                // No field matched the search, so the check is hidden.
                return false;
            }

            //Is batch manager View
            if (_deliveryTakeoutInfo != null && _deliveryTakeoutInfo.GetOpsProcessor() != null && check.CheckSummaryData != null)
            {
                //Same employee
                if (check.CheckSummaryData.EmployeeId == _deliveryTakeoutInfo.GetOpsProcessor().EmplSession.EmployeeId)
                {
                    // The employee's own check is hidden only when RolePrivileges exists and
                    // BeginChk is false; with null privileges it stays visible.
                    if (_deliveryTakeoutInfo.GetOpsProcessor().EmplSession.RolePrivileges != null &&
                        !_deliveryTakeoutInfo.GetOpsProcessor().EmplSession.RolePrivileges.BeginChk)
                    {
                        return false;
                    }
                }
                else
                {
                    // A check from another employee needs PickupAutofireChkOtherOper if it is an
                    // autofire check and PkupOtherEmplChk otherwise; null privileges allow both.
                    if (check.CheckSummaryData.IsAutofireCheck)
                    {
                        if (_deliveryTakeoutInfo.GetOpsProcessor().EmplSession.RolePrivileges != null &&
                            !_deliveryTakeoutInfo.GetOpsProcessor().EmplSession.RolePrivileges.PickupAutofireChkOtherOper)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        //Other employee
                        if (_deliveryTakeoutInfo.GetOpsProcessor().EmplSession.RolePrivileges != null &&
                          !_deliveryTakeoutInfo.GetOpsProcessor().EmplSession.RolePrivileges.PkupOtherEmplChk)
                        {
                            return false;
                        }
                    }
                
                }
            }
            // Visible when no search is active and no privilege rule rejects it, including checks
            // with no summary data.
            return true;
        }

        //Sort the Checklist order by pickup or delivery time, order status, customer last name, customer first name
        private int CompareDTOCheck(DTOCheck left, DTOCheck right)
        {
            // Null entries sort before non-null ones, and two nulls tie.
            if (left == null)
            {
                if (right == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (right == null)
                {
                    return 1;
                }
            }
            int compareRes = 0;

            //Delivery: Sort on Delivery time
            if (_deliveryDispatchChecks)
            {
                compareRes = left.QuotedDeliveryDateTimeLocal.CompareTo(right.QuotedDeliveryDateTimeLocal);
            }
            else
            {  //Pickup or takeout: Sort on pickup time
                compareRes = left.QuotedPickupDateTimeLocal.CompareTo(right.QuotedPickupDateTimeLocal);
            }

            if (compareRes == 0)
            {
                // If either check lacks summary data, the one without it sorts first:
                // false.CompareTo(true) is -1. Otherwise the checks are ordered by
                // mOrderStatusVersion.
                compareRes = (left.CheckSummaryData == null || right.CheckSummaryData == null)
                    ? (left.CheckSummaryData != null).CompareTo(right.CheckSummaryData != null)
                    : left.CheckSummaryData.CheckSummary.mOrderStatusVersion.CompareTo(right.CheckSummaryData.CheckSummary.mOrderStatusVersion);
            }

            if (compareRes == 0)
            {
                // Blank last names compare as empty, and the others are lower-cased and trimmed,
                // so "Smith " and "smith" tie and fall through to the first-name comparison.
                string leftCustomerName = (StringUtils.IsBlank(left.CustomerLastName) ? string.Empty : left.CustomerLastName.ToLower().Trim());
                string rightCustomerName = (StringUtils.IsBlank(right.CustomerLastName) ? string.Empty : right.CustomerLastName.ToLower().Trim());
                compareRes = leftCustomerName.CompareTo(rightCustomerName);
            }
            if (compareRes == 0)
            {
                string leftCustomerName = (StringUtils.IsBlank(left.CustomerFirstName) ? string.Empty : left.CustomerFirstName.ToLower().Trim());
                string rightCustomerName = (StringUtils.IsBlank(right.CustomerFirstName) ? string.Empty : right.CustomerFirstName.ToLower().Trim());
                compareRes = leftCustomerName.CompareTo(rightCustomerName);
            }
            return compareRes;
        }

        /// <summary>
        /// Raises no notifications. AddRange appends to any items already present, and null checks
        /// leaves the list unchanged.
        /// </summary>
        internal void Initialize(DTOContext dti, int key, string header, DTOCheckListWorkflowType workflowType, List<DTOCheck> checks, bool deliveryDispatch)
        {
            _deliveryTakeoutInfo = dti;
            _key = key;
            _Header = header;
            _workflowType = (int)workflowType;
            _deliveryDispatchChecks = deliveryDispatch;

            if (checks != null)
            {
                AddRange(checks);
            }
        }

        internal void RefreshFilteredList()
        {
            // Bound views reread FilteredList, which reruns the filter and the sort.
            OnPropertyChanged("FilteredList");
        }

        internal void RefreshAllActiveChecksCountText()
        {
            OnPropertyChanged("AllActiveChecksCountText");
        }

        internal void RefreshAllLateChecksCountText()
        {
            OnPropertyChanged("AllLateChecksCountText");
        }

        internal void RefreshCurrentQuoteText()
        {
            OnPropertyChanged("CurrentQuoteText");
        }
        /// <summary>
        /// Raises the five count and quote text notifications. It does not raise FilteredList or
        /// SearchResultText.
        /// </summary>
        internal void RefreshText()
        {
            RefreshAllActiveChecksCountText();
            RefreshAllLateChecksCountText();
            RefreshAllFutureChecksCountText();
            RefreshCurrentBusinessDayFutureChecksCountText();
            RefreshCurrentQuoteText();
        }

        internal void RefreshAllFutureChecksCountText()
        {
            OnPropertyChanged("AllFutureChecksCountText");
        }

        internal void RefreshCurrentBusinessDayFutureChecksCountText()
        {
            OnPropertyChanged("CurrentBusinessDayFutureChecksCountText");
        }

        internal void RefreshSearchResultText()
        {
            OnPropertyChanged("SearchResultText");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// FindAll returns a new list and only that copy is sorted, so the underlying list keeps
        /// its insertion order.
        /// </summary>
        public List<DTOCheck> FilteredList
        {
            get
            {
                List<DTOCheck> listItems = this.FindAll(this.ListFilter);
                listItems.Sort(this.CompareDTOCheck);
                return listItems;
            }
        }

        public int Key
        {
            get
            {
                return _key;
            }
            set
            {
                // Notifies only when the value actually changes; Header and WorkflowType follow
                // the same rule.
                if (_key != value)
                {
                    _key = value;
                    OnPropertyChanged("Key");
                }
            }
        }

        public string Header
        {
            get
            {
                return _Header;
            }
            set
            {
                if (_Header != value)
                {
                    _Header = value;
                    OnPropertyChanged("Header");
                }
            }
        }

        public int WorkflowType
        {
            get
            {
                return _workflowType;
            }
            set
            {
                if (_workflowType != value)
                {
                    _workflowType = value;
                    OnPropertyChanged("WorkflowType");
                }
            }
        }

        public string AllActiveChecksCountText
        {
            get
            {
                // A null format text gives null instead of a count string.
                if (_deliveryTakeoutInfo.Text.ActiveChecks != null)
                {
                    return string.Format(_deliveryTakeoutInfo.Text.ActiveChecks, this.Where(c => c.IsActive).Count());
                }
                return null;
            }
        }

        public int AllActiveChecksCount
        {
            get
            {
                if (_deliveryTakeoutInfo.Text.ActiveChecks != null)
                {
                    // Reports 0 whenever the ActiveChecks text is null, even if active checks
                    // exist.
                    return this.Where(c => c.IsActive).Count();
                }
                return 0;
            }
        }

        public string AllLateChecksCountText
        {
            get
            {
                if (_deliveryTakeoutInfo.Text.LateChecks != null)
                {
                    return string.Format(_deliveryTakeoutInfo.Text.LateChecks, this.Where(c => c.IsLate).Count());
                }
                return null;
            }
        }
        public string SearchResultText
        {
            get
            {
                // Summarises the filtered count against a total. The future list passes the
                // formatted AllFutureChecksCountText string, and other lists pass the active count
                // number. Each read rebuilds FilteredList.
                ITranslatableString txt = null;
                if (IsFutureCheckList)
                {
                    txt = new TranslatableFormatter(OpsText.EDTOLabelsIds.EDTO_CHECKLIST_RESULT_SUMMARY, _deliveryTakeoutInfo.GetOpsProcessor().Text, FilteredList.Count(), AllFutureChecksCountText);
                }
                else
                {
                    txt = new TranslatableFormatter(OpsText.EDTOLabelsIds.EDTO_CHECKLIST_RESULT_SUMMARY, _deliveryTakeoutInfo.GetOpsProcessor().Text, FilteredList.Count(), AllActiveChecksCount);
                }
                return txt.GetString(_deliveryTakeoutInfo.GetOpsProcessor().CurrentLangId);
            }
        }

        public bool HasLateChecks
        {
            get
            {
                // True when at least one check is late.
                return this.Where(c => c.IsLate).Count() > 0 ? true : false;
            }
        }

        public bool IsFutureCheckList
        {
            get
            {
                return (this.Key == (int)CheckListSections.EDTO_CHECKLIST_FUTURE);
            }
        }

        public bool IsLateChecksCountVisible
        {
            get
            {
                // The late-check count is shown only in the active section.
                return (this.Key == (int)CheckListSections.EDTO_CHECKLIST_ACTIVE); 
            }
        }

        public bool IsCurrentQuoteTextVisible
        {
            get
            {
                // only for delivery, pickup, and future
                switch (this.WorkflowType)
                {
                    // Delivery, Takeout and Curbside show the quote; every other workflow type
                    // hides it.
                    case (int)DTOCheckListWorkflowType.Delivery:
                    case (int)DTOCheckListWorkflowType.Takeout:
                    case (int)DTOCheckListWorkflowType.Curbside:
                        return true;
                }

                return false;
            }
        }
        public string  CurrentQuoteText
        {
            get
            {
                // The current quote is the Order Type Quote Time plus the current local time.
                int newQuoteTimeMinutes;
                int defaultDeliveryTime = 0;
                if (this._deliveryTakeoutInfo != null && this._deliveryTakeoutInfo.GetOpsProcessor() != null)
                {
                    // Key is used here as the index of the order type in the revenue-center
                    // parameters.
                    RvcOrderType orderType = this._deliveryTakeoutInfo.GetOpsProcessor().TransactionState.RvcParm.OrderTypes.GetByIndex(this.Key);
                    // Any result code other than NO_ERROR falls through to the invalid-quote text.
                    if (orderType != null && OrderPrepQuotingHelper.GetDTOQuoteTime(this._deliveryTakeoutInfo.GetOpsProcessor(),System.DateTime.Now, orderType, false, out newQuoteTimeMinutes)== DTOQuotingResultCode.NO_ERROR)
                    {
                        // For example, at 12:00 with a 20-minute quote the time is 12:20. For
                        // delivery, a DefaultDeliveryQuoteTime of 15 makes it 12:35, and the
                        // format receives 20 and 15 as well.
                        DateTime time = System.DateTime.Now + new TimeSpan(0, newQuoteTimeMinutes, 0);
                        if (this.WorkflowType == (int)DTOCheckListWorkflowType.Delivery)
                        {
                            time = time.AddMinutes(orderType.OrderMethod.DefaultDeliveryQuoteTime);
                            defaultDeliveryTime = orderType.OrderMethod.DefaultDeliveryQuoteTime;
                            // "t" is the short-time pattern of the processor's current culture.
                            return string.Format(_deliveryTakeoutInfo.Text.QuoteTimeDelivery, time.ToString("t", _deliveryTakeoutInfo.GetOpsProcessor().CurrentCultureInfo), newQuoteTimeMinutes, defaultDeliveryTime);
                        }
                        else
                        {
                            return string.Format(_deliveryTakeoutInfo.Text.QuoteTime, time.ToString("t", _deliveryTakeoutInfo.GetOpsProcessor().CurrentCultureInfo), newQuoteTimeMinutes);
                        }
                    }
                }
                // Reached when the context or processor is null, the order type is missing, or
                // quoting fails.
                return _deliveryTakeoutInfo.Text.QuoteTimeInvalid;
            }
        }

        public string AllFutureChecksCountText
        {
            get
            {
                if (this.IsFutureCheckList)
                {
                    // The future list reports its total item count, not a filtered count; other
                    // lists return null.
                    return string.Format(_deliveryTakeoutInfo.Text.AllPendingChecks, this.Count);
                }
                return null;
            }
        }

        public string CurrentBusinessDayFutureChecksCountText
        {
            get
            {
                if (_deliveryTakeoutInfo.Text.PendingTodayChecks != null)
                {
                    // Counts the checks flagged as pending orders for the current business day.
                    return string.Format(_deliveryTakeoutInfo.Text.PendingTodayChecks, this.Where(c => c.IsCurrentBusinessDayPendingOrder).Count());
                }
                return null;
            }
        }

        public bool HasDeliveryChecksSelected
        {
            get
            {
                // True when at least one check is selected for delivery.
                return this.Where(c => c.DeliveryCheckSelected).Count() > 0 ? true : false;
            }
        }

        public bool HasSelectedChecksWithNoDeliveryEmployee
        {
            get
            {
                // A selected check with DeliveryEmployeeID zero or negative counts as having no
                // courier. The filter reads CheckSummaryData, so selected checks need summary
                // data.
                return this.Where(c => c.DeliveryCheckSelected && c.CheckSummaryData.DeliveryEmployeeID <= 0).Count() > 0 ? true : false;
            }
        }

        public bool HasSelectedChecksRequiringDeliveryFailureReason
        {
            get
            {
                // True when any selected check's order method requires a delivery failure reason.
                return this.Where(c => c.DeliveryCheckSelected && c.CheckSummaryData.OrderMethod.RequireDeliveryFailureReason).Count() > 0 ? true : false;
            }
        }

        public bool HasPrepaidSelectedChecks
        {
            get
            {
                // A selected check counts as prepaid when its CheckCloseTime is not
                // DateTime.MinValue.
                return this.Where(c => c.DeliveryCheckSelected && c.CheckSummaryData.CheckCloseTime != DateTime.MinValue).Count() > 0 ? true : false;
            }
        }        
    }
}
