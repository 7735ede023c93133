/*
 * Wraps one check's summary record for display. Each instance holds a CGwCheckSummary, either
 * passed in or built field by field from a CGwCheckTotal, plus a DataStoreClient used to look up
 * the dining table, order type, order method, owner workstation and employees. Construction
 * converts the stored timestamps to local time once, through a DateTimeLocalTimeCache when one is
 * given and DateTime.ToLocalTime otherwise, and keeps the raw values in the Original properties.
 * Most other properties read the summary directly or format its amounts as currency with the
 * culture, decimal places and thousands flag fixed at construction. Order type, order method,
 * workstation, customer details and sorted detail are fetched on first use and cached; sorted
 * detail comes through the RequestSortedDetail event, which must have a subscriber before the
 * detail totals return anything.
 */
using Elmetor.LES.MWS.Utils;
using Elmetor.LES.TerminalActions;
using Elmetor.Portability.Independent;
using Elmetor.PosCore;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.GuestProfile;
using System;
using System.Diagnostics;
using System.Globalization;
using Elmetor.TotalsPosting;
using g = Elmetor.LES.TerminalActions.Globals;
using Elmetor.PosCore.Text;
using SimphonyUtilities.Common;
using EMC.Data.Constants;
using Elmetor.LES.EGateway;

namespace Elmetor.Ops
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class CheckSummaryData
    {
        /// <summary>
        /// Feeds the DebuggerDisplay attribute. The close time is format argument 3 although it
        /// appears second in the text, and the order status is cast to ProductionEvent so the
        /// debugger shows an enum name instead of a bare number.
        /// </summary>
        private string DebuggerDisplay
		{
			get { 
                return String.Format(
					"Check Number = {0} CloseTime = {3} Production = {1} Delivery Empl = {2}",
					m_CheckSummary.mCheckNumber, 
                    (ProductionEvent)m_CheckSummary.mOrderStatusID,
                    m_CheckSummary.mDeliveryEmployeeID,
                    m_CheckSummary.mCheckCloseTime);
			}
		}

#region static member variables

        /// <summary>
        /// Read once, when the type is first used, with false when the setting is absent. Later
        /// changes to the setting are not seen by OwnerWorkstationDisplay.
        /// </summary>
        private static bool _displayOwnerIdInSLU = AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.DISPLAY_OWNER_ID_IN_SLU, false);

#endregion

		/// <summary>
		/// Delegates to the summary's own short form, and returns the literal text "null summary"
		/// when no summary is held instead of throwing.
		/// </summary>
		public string ToShortString()
		{
			return m_CheckSummary != null ? m_CheckSummary.ToShortString() : "null summary";
		}

#region data members

        private DataStoreClient m_ds;

        /// <summary>
        /// The source for almost every property. It is set by the first constructor from the caller
        /// or created by SetCheckSummaryData, and several setters write back into it.
        /// </summary>
        private CGwCheckSummary m_CheckSummary;

        /// <summary>
        /// Localized name of the dining table. It is filled only when a table lookup succeeds and
        /// otherwise stays null, so TableName yields an empty string.
        /// </summary>
        private DbStringEntry m_TableNameDbStringEntry;

        /// <summary>
        /// Local-time copies of the summary timestamps, computed once in CommonInit and not
        /// recomputed afterward.
        /// </summary>
        private DateTime m_CheckOpenDateTimeLocal;

        private DateTime? m_CheckCloseDateTimeLocal;

        private DateTime? m_FirstPrintDateTimeLocal;

        private DateTime? m_AutofireDateTimeLocal;

        private SortedCheckDetail m_SortedDetail;

        private DbWorkstation m_workstation;

        /// <summary>
        /// True when the summary names a workstation other than the one this instance was built
        /// for; see CommonInit.
        /// </summary>
        private bool m_isOpenOnOtherSystem;

        /// <summary>
        /// Set only by the CGwCheckTotal constructor; instances built from a summary keep false.
        /// </summary>
        private bool m_isClosedCheckVoid;

        /// <summary>
        /// Lazily filled caches. A null name means the name has not been read yet. An order type
        /// number of 0 is likewise treated as unread, so it is read again on each access while it
        /// stays 0.
        /// </summary>
        private string m_OrderTypeName = null;
        private int m_OrderTypeNumber = 0;

        private CultureInfo m_CultureInfo;

        private bool m_UseThousandChar;

        /// <summary>
        /// These flags are set by code in the same assembly. Together with m_isOpenOnOtherSystem
        /// and the owner workstation id they decide CheckStatus, and CompareCheckSummaryData
        /// compares all three.
        /// </summary>
        internal bool m_ownerWorkstationOffline;

        internal bool m_isCapsCheck;

        internal bool m_isOtherService;

        /// <summary>
        /// Built in CommonInit from the summary's employee id and number. It supplies the employee
        /// properties and the language id used for table names.
        /// </summary>
        internal EmployeeInfo m_employeeInfo;

        private Elmetor.PosCore.GuestProfile.Customer m_CustomerDetails;

        bool DisableConvertToLocalTime3 = EGatewayEnvironment.Instance.GetBoolConfigValue("Debug.DisableConvertToLocalTime3");
        bool DisableConvertToLocalTime4 = EGatewayEnvironment.Instance.GetBoolConfigValue("Debug.DisableConvertToLocalTime4");
        bool DisableConvertToLocalTime5 = EGatewayEnvironment.Instance.GetBoolConfigValue("Debug.DisableConvertToLocalTime5");
#endregion

#region public functions

        /// <summary>
        /// Constructor for a summary already in hand. The formatting inputs are stored before
        /// CommonInit, which needs m_ds for the employee lookup. The table name is resolved last,
        /// from the summary's table object number and revenue center.
        /// </summary>
        public CheckSummaryData(int wsId, CGwCheckSummary s, DataStoreClient DS, int decimalPlaces, bool useThousandChar, CultureInfo cultureInfo, DateTimeLocalTimeCache dtCache)
        {
            m_CheckSummary = s;
            m_ds = DS;
            m_DecimalPlaces = decimalPlaces;
            m_UseThousandChar = useThousandChar;
            m_CultureInfo = cultureInfo;
            CommonInit(wsId, dtCache);
            SetDiningTableDataByObjNum();
        }

        /// <summary>
        /// Same as the primary constructor but without a time cache, so every timestamp is
        /// converted with DateTime.ToLocalTime.
        /// </summary>
        public CheckSummaryData(int wsId, CGwCheckSummary s, DataStoreClient DS, int decimalPlaces, bool useThousandChar, CultureInfo cultureInfo)
            : this(wsId, s, DS, decimalPlaces, useThousandChar, cultureInfo, null)
        {
        }

        /// <summary>
        /// Builds the summary from a check total instead; no time cache is available on this path.
        /// </summary>
        public CheckSummaryData(int wsId, CGwCheckTotal t, DataStoreClient DS, int decimalPlaces, bool useThousandChar, CultureInfo cultureInfo)
        {
            m_ds = DS;
            m_DecimalPlaces = decimalPlaces;
            m_UseThousandChar = useThousandChar;
            m_CultureInfo = cultureInfo;

            // Must run before CommonInit and the table lookup, because both read m_CheckSummary,
            // which stays null until this call creates it.
            SetCheckSummaryData(t);
            CommonInit(wsId, null);

            // Update dining table data based upon t.DiningTableID
            SetDiningTableDataById(t.DiningTableID);

            // The void flag exists only on the total, so it is copied here rather than carried
            // through the summary.
            m_isClosedCheckVoid = t.IsClosedCheckVoid;
        }

        /// <summary>
        /// Shared constructor tail. It creates the employee info, decides whether the check is open
        /// elsewhere, keeps the raw timestamps and derives their local-time copies.
        /// </summary>
        private void CommonInit(int wsId, DateTimeLocalTimeCache dtCache)
        {
            m_employeeInfo = new EmployeeInfo(m_CheckSummary.mEmployeeDbId, m_CheckSummary.mEmployeeObj, m_ds, m_ds.DefaultLangID);
            // A workstation id of 0 or less means no workstation holds the check, so the check is
            // not treated as open elsewhere. For example, wsId 5 with a summary workstation of 7
            // gives true, while a summary workstation of 5 or 0 gives false.
            m_isOpenOnOtherSystem = (m_CheckSummary.mWorkstationDbId > 0 && m_CheckSummary.mWorkstationDbId != wsId);
            // Raw timestamps are kept unchanged alongside the converted ones, so callers can still
            // reach the stored values after conversion.
            OriginalCheckTime = m_CheckSummary.mCheckTime;
            OriginalFirstPrintTime = m_CheckSummary.mFirstPrintTime;
            OriginalAutofireTime = m_CheckSummary.mAutofireTime;
            OriginalRequestedPickupDateTime = m_CheckSummary.mRequestedPickupDateTime;
            OriginalQuotedPickupDateTime = m_CheckSummary.mQuotedPickupDateTime;
            OriginalActualPickupDateTime = m_CheckSummary.mActualPickupDateTime;
            OriginalRequestedDeliveryDateTime = m_CheckSummary.mRequestedDeliveryDateTime;
            OriginalQuotedDeliveryDateTime = m_CheckSummary.mQuotedDeliveryDateTime;
            OriginalActualDeliveryDateTime = m_CheckSummary.mActualDeliveryDateTime;
            OriginalPickupPersonArrivalDateTime = m_CheckSummary.mPickupPersonArrivalDateTime;
            OriginalOrderConfirmedDateTime = m_CheckSummary.mOrderConfirmedDateTime;

            // Both branches convert the same set of timestamps; a time field added to one branch
            // has to be added to the other as well.
            if (dtCache != null)
            {
                m_CheckOpenDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mCheckTime);
                m_FirstPrintDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mFirstPrintTime);
                m_AutofireDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mAutofireTime);

                m_RequestedPickupDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mRequestedPickupDateTime);
                m_QuotedPickupDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mQuotedPickupDateTime);
                m_ActualPickupDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mActualPickupDateTime);

                m_RequestedDeliveryDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mRequestedDeliveryDateTime);
                m_QuotedDeliveryDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mQuotedDeliveryDateTime);
                m_ActualDeliveryDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mActualDeliveryDateTime);

                m_PickupPersonArrivalDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mPickupPersonArrivalDateTime);
                m_OrderConfirmedDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mOrderConfirmedDateTime);

                m_CheckCloseDateTimeLocal = dtCache.ToLocalTime(m_CheckSummary.mCheckCloseTime);
            }
            else
            {
                // DateTime.ToLocalTime returns a value whose Kind is already Local unchanged and
                // treats Unspecified as UTC, so the result depends on the Kind the summary
                // carries.
                m_CheckOpenDateTimeLocal = m_CheckSummary.mCheckTime.ToLocalTime();
                m_FirstPrintDateTimeLocal = m_CheckSummary.mFirstPrintTime.ToLocalTime();
                m_AutofireDateTimeLocal = m_CheckSummary.mAutofireTime.ToLocalTime();

                m_RequestedPickupDateTimeLocal = m_CheckSummary.mRequestedPickupDateTime.ToLocalTime();
                m_QuotedPickupDateTimeLocal = m_CheckSummary.mQuotedPickupDateTime.ToLocalTime();
                m_ActualPickupDateTimeLocal = m_CheckSummary.mActualPickupDateTime.ToLocalTime();

                m_RequestedDeliveryDateTimeLocal = m_CheckSummary.mRequestedDeliveryDateTime.ToLocalTime();
                m_QuotedDeliveryDateTimeLocal = m_CheckSummary.mQuotedDeliveryDateTime.ToLocalTime();
                m_ActualDeliveryDateTimeLocal = m_CheckSummary.mActualDeliveryDateTime.ToLocalTime();

                m_PickupPersonArrivalDateTimeLocal = m_CheckSummary.mPickupPersonArrivalDateTime.ToLocalTime();
                m_OrderConfirmedDateTimeLocal = m_CheckSummary.mOrderConfirmedDateTime.ToLocalTime();

                m_CheckCloseDateTimeLocal = m_CheckSummary.mCheckCloseTime.ToLocalTime();
            }

            // Goes through the property setter, which looks up and formats the delivery employee's
            // name. Because the backing field starts at 0, an id of 0 skips the setter body and
            // DeliveryEmployeeName stays null rather than empty.
            DeliveryEmployeeID = m_CheckSummary.mDeliveryEmployeeID;
        }

        /// <summary>
        /// Values as received, before local-time conversion; they are assigned only in CommonInit.
        /// </summary>
        internal DateTime OriginalCheckTime { get; private set; }
        internal DateTime OriginalFirstPrintTime { get; private set; }
        internal DateTime OriginalAutofireTime { get; private set; }
        internal DateTime OriginalRequestedPickupDateTime { get; private set; }
        internal DateTime OriginalQuotedPickupDateTime { get; private set; }
        internal DateTime OriginalActualPickupDateTime { get; private set; }
        internal DateTime OriginalRequestedDeliveryDateTime { get; private set; }
        internal DateTime OriginalQuotedDeliveryDateTime { get; private set; }
        internal DateTime OriginalActualDeliveryDateTime { get; private set; }
        internal DateTime OriginalPickupPersonArrivalDateTime { get; private set; }
        internal DateTime OriginalOrderConfirmedDateTime { get; private set; }

        /// <summary>
        /// Copies a check total into a new summary. Fields not assigned here, such as the training,
        /// autofire, hold and service-totalled flags, the hold indicator and the customer
        /// information, keep whatever the new summary starts with, and the matching properties
        /// report those values on this path.
        /// </summary>
        private void SetCheckSummaryData(CGwCheckTotal t)
        {
            m_CheckSummary = new CGwCheckSummary();

            m_CheckSummary.mGuid = t.Guid;
            m_CheckSummary.mCheckNumber = t.CheckNumber;
            m_CheckSummary.mCheckTime = t.CheckOpenTime;
            // Adds the pending automatic discount back onto the due amount: Due 10.00 with
            // PendingAutoDiscount 2.00 stores 12.00. The discount itself is also kept separately
            // on the next lines.
            m_CheckSummary.mAmountDueTotal = t.Due + t.PendingAutoDiscount;
            m_CheckSummary.mPaymentTotal = t.Payment;
            m_CheckSummary.mPendingAutoDiscount = t.PendingAutoDiscount;
            m_CheckSummary.mCheckId = t.AlternateID;
            m_CheckSummary.mGroup = t.GroupNum;

            // The owner workstation comes from the last workstation id. It is distinct from
            // WorkstationID below, which drives IsOpenOnOtherSystem.
            m_CheckSummary.mChkOwnerWsDbId = t.LastWorkstationID;
            // Cleared here because the total carries a table database id, not an object number.
            // SetDiningTableDataById fills this in after the lookup.
            m_CheckSummary.mTableObj = 0;
            m_CheckSummary.mOrderTypeDbId = t.OrderTypeID;
            m_CheckSummary.mWorkstationDbId = t.WorkstationID;
            m_CheckSummary.mRoundNumber = t.RoundNumber;
            m_CheckSummary.mCheckVersion = t.version;
            m_CheckSummary.mServiceTotalTime = t.ServiceTotalTime;
            m_CheckSummary.mRoundGuid = t.RoundGuid;
            m_CheckSummary.mCovers = t.Covers;
            m_CheckSummary.mTransferToEmployee = t.TransferToEmployeeID;
            m_CheckSummary.mRevCtrDbId = t.RevCtrDbId;
            m_CheckSummary.mFirstPrintTime = t.FirstPrintTime;
            m_CheckSummary.mAutofireTime = t.FireTime;
            m_CheckSummary.mEmployeeDbId = t.EmployeeID;
            m_CheckSummary.mEmployeeObj = t.EmployeeObjNum;
            m_CheckSummary.mTeamID = t.TeamID;
            m_CheckSummary.mOrderStatusID = t.OrderStatusID;
            m_CheckSummary.mOrderMethodObjNum = t.OrderMethodObjNum;
            m_CheckSummary.mIntendedPaymentMethod = t.IntendedPaymentMethod;
            m_CheckSummary.mRequestedPickupDateTime = t.RequestedPickupDateTime;
            m_CheckSummary.mQuotedPickupDateTime = t.QuotedPickupDateTime;
            m_CheckSummary.mActualPickupDateTime = t.ActualPickupDateTime;
            m_CheckSummary.mPickupQuoteTime = t.PickupQuoteTime;
            m_CheckSummary.mPickupQuoteType = t.PickupQuoteType;
            m_CheckSummary.mRequestedDeliveryDateTime = t.RequestedDeliveryDateTime;
            m_CheckSummary.mQuotedDeliveryDateTime = t.QuotedDeliveryDateTime;
            m_CheckSummary.mActualDeliveryDateTime = t.ActualDeliveryDateTime;
            m_CheckSummary.mDeliveryQuoteTime = t.DeliveryQuoteTime;
            m_CheckSummary.mDeliveryQuoteType = t.DeliveryQuoteType;
            m_CheckSummary.mPickupPersonArrivalDateTime = t.PickupPersonArrivalDateTime;
            m_CheckSummary.mOrderConfirmedDateTime = t.OrderConfirmedDateTime;
            m_CheckSummary.mDeliveryEmployeeID = t.DeliveryEmployeeID;
            m_CheckSummary.mCheckCloseTime = t.CheckCloseTime;
        }

        /// <summary>
        /// Resolves a table by database id within the check's revenue center. On id 0 or a failed
        /// lookup, both the table object number and the name stay unset, so TableNumber is 0.
        /// </summary>
        private void SetDiningTableDataById(int diningTableID)
        {
            if (diningTableID != 0)
            {
                DbDiningTable DbDiningTable = m_ds.ReadDiningTableByID(RevCtrId, DataStoreClient.DbKeyDiningTableId(diningTableID));

                if (DbDiningTable != null)
                {
                    m_CheckSummary.mTableObj = DbDiningTable.ObjectNumber;
                    m_TableNameDbStringEntry = DbDiningTable.Name;
                }
            }
        }

        /// <summary>
        /// Used on the summary path, where the object number is already present, so only the name
        /// is fetched. A failed lookup leaves the number in place with an empty TableName, and the
        /// table text then falls back to the number.
        /// </summary>
        private void SetDiningTableDataByObjNum()
        {
            if (m_CheckSummary.mTableObj != 0)
            {
                DbDiningTable DbDiningTable = m_ds.ReadDiningTableByNum(m_CheckSummary.mRevCtrDbId, m_CheckSummary.mTableObj);

                if (DbDiningTable != null)
                {
                    m_TableNameDbStringEntry = DbDiningTable.Name;
                }
            }
        }

        /// <summary>
        /// Equal when the other instance holds a summary equal to this one by the == operator and
        /// has the same three externally set flags. Times, lookups, overrides and the open flag are
        /// not compared, and a null argument returns false.
        /// </summary>
        public bool CompareCheckSummaryData(CheckSummaryData checkSummaryData)
        {
            if (checkSummaryData != null &&
                m_CheckSummary == checkSummaryData.m_CheckSummary &&
                m_ownerWorkstationOffline == checkSummaryData.m_ownerWorkstationOffline &&
                m_isCapsCheck == checkSummaryData.m_isCapsCheck &&
                m_isOtherService == checkSummaryData.m_isOtherService)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region properties

        public string Guid
        {
            get
            {
                return m_CheckSummary.mGuid.ToString();
            }
        }

        public int CheckNumber
        {
            get
            {
                return m_CheckSummary.mCheckNumber;
            }
        }

        /// <summary>
        /// Returns the stored open time without conversion, unlike CheckOpenTime, which returns the
        /// local copy.
        /// </summary>
        public DateTime CheckOpenTimeUTC
        {
            get
            {
                return m_CheckSummary.mCheckTime;
            }
        }

        public int OrderTypeId
        {
            get
            {
                return m_CheckSummary.mOrderTypeDbId;
            }
        }

        public int OrderMethodObjNum
        {
            get
            {
                return m_CheckSummary.mOrderMethodObjNum;
            }
        }

        private DbOrderType m_OrderType;
        /// <summary>
        /// Read on first access and then cached. A null result is not cached, so a missing order
        /// type is looked up again on each access.
        /// </summary>
        public DbOrderType OrderType
        {
            get
            {
                if (m_OrderType == null)
                {
                    m_OrderType = m_ds.ReadOrderTypeByID(new DbKey.OrdTypeID(m_CheckSummary.mOrderTypeDbId));
                }
                return m_OrderType;
            }
        }

        /// <summary>
        /// Cached after the first read, as an empty string when no order type exists. The text
        /// comes in the data store's default language, not the employee's LangID.
        /// </summary>
        public string OrderTypeName
        {
            get
            {
                if (m_OrderTypeName == null)
                {
                    if (OrderType == null)
                    {
                        m_OrderTypeName = "";
                    }
                    else
                    {
                        m_OrderTypeName = OrderType.Name.GetText(m_ds.DefaultLangID);
                    }
                }

                return m_OrderTypeName;
            }
        }

        public int OrderTypeNumber
        {
            get
            {
                if (m_OrderTypeNumber == 0 && OrderType != null)
                {
                    m_OrderTypeNumber = OrderType.OrdTypeIndex;
                }

                return m_OrderTypeNumber;
            }
        }

        private DbOrderMethod m_OrderMethod;
        /// <summary>
        /// Looked up by object number within the check's revenue center and cached once found; it
        /// drives the takeout, curbside and delivery flags.
        /// </summary>
        public DbOrderMethod OrderMethod
        {
            get
            {
                if (m_OrderMethod == null)
                {
                    m_OrderMethod = m_ds.ReadOrderMethodByNum(RevCtrId, OrderMethodObjNum);
                }
                return m_OrderMethod;
            }
        }

        /// <summary>
        /// Central formatter for every money property. m_CultureInfo must not be null, since its
        /// NumberFormat is read here.
        /// </summary>
        public string CurrencyToString(decimal data)
        {
            return MathUtils.CurrencyToString(data, m_DecimalPlaces, m_UseThousandChar, m_CultureInfo.NumberFormat);
        }

        /// <summary>
        /// A zero due amount shows the full check total instead: due 0.00 with payment 15.00 shows
        /// 15.00. Any nonzero due, including a negative one, is shown as is.
        /// </summary>
        public string AmountDue
        {
            get
            {
	            if(m_CheckSummary.mAmountDueTotal == 0)
	            {
		            return CheckTotal;
	            }
	            
	            return CurrencyToString(m_CheckSummary.mAmountDueTotal);
            }
        }

        /// <summary>
        /// Always the stored due amount, even when it is zero, for callers that need the value that
        /// AmountDue would replace.
        /// </summary>
        public string AmountDueUnmodified
        {
            get
            {
                return CurrencyToString(m_CheckSummary.mAmountDueTotal);
            }
        }

        /// <summary>
        /// The total is the amount due plus payments, so 12.00 due and 8.00 paid gives 20.00.
        /// </summary>
        public string CheckTotal
        {
            get
            {
                decimal total = m_CheckSummary.mAmountDueTotal + m_CheckSummary.mPaymentTotal;
                return CurrencyToString(total);
            }
        }

        public string CheckPayment
        {
            get
            {
                return CurrencyToString(m_CheckSummary.mPaymentTotal);
            }
        }

        /// <summary>
        /// Localized team prefix when the check has a team, empty otherwise; it starts the table
        /// text and the primary identification.
        /// </summary>
        public string TeamCheck
        {
            get
            {
                if (m_CheckSummary.mTeamID != 0)
                {
                    return PosCoreTransText.Text.GetString(PosCoreText.EPrintingIds.POSTCORE_TEAM, m_ds.DefaultLangID);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Alternate id of the check, made blank rather than null so callers can test Length.
        /// </summary>
        public string CheckName
        {
            get
            {
                return StringUtils.BlankIfNull(m_CheckSummary.mCheckId);
            }
        }

        public int GroupNumber
        {
            get
            {
                return m_CheckSummary.mGroup;
            }
        }

        /// <summary>
        /// The setter writes straight into the held summary.
        /// </summary>
        public long TransferToEmployeeId
        {
            get
            {
                return m_CheckSummary.mTransferToEmployee;
            }
            set
            {
                m_CheckSummary.mTransferToEmployee = value;
            }
        }

        public int TableNumber
        {
            get
            {
                return m_CheckSummary.mTableObj;
            }
        }

        /// <summary>
        /// A nonnegative value from SetCoverCountOverride wins, even 0. The default of -1 means no
        /// override, and the summary's count is used.
        /// </summary>
        public int Covers
        {
            get
            {
                if (m_CoverCountOverride >= 0)
                {
                    return m_CoverCountOverride;
                }
                return m_CheckSummary.mCovers;
            }
        }

        public bool CheckServiceTotalled
        {
            get
            {
                return m_CheckSummary.mServiceTtled;
            }
        }

        /// <summary>
        /// Uses the employee's language, not the data store default used for order type names.
        /// </summary>
        public string TableName
        {
            get
            {
                return m_TableNameDbStringEntry != null ? m_TableNameDbStringEntry.GetText(LangID) : string.Empty;
            }
        }

        /// <summary>
        /// Joins the team text to the table name, or to the table number when no name was found,
        /// with no separator, so no team and unnamed table 12 gives 12. With no table, only the
        /// team text remains, which may be empty.
        /// </summary>
        public string TableText
        {
            get
            {
                string tableText = string.Empty;

                if (TableNumber != 0)
                {
                    tableText = !string.IsNullOrEmpty(TableName) ? TeamCheck + TableName : TeamCheck + TableNumber;
                }
                else
                {
                    tableText = TeamCheck;
                }

                return tableText;
            }
        }

        /// <summary>
        /// Like TableText, but with a space after the team text and the group after a slash: no
        /// team, unnamed table 12 and group 1 give a leading space followed by 12/1. Whenever
        /// TableNumber is nonzero the result contains the slash and so differs from TeamCheck,
        /// which the identification properties rely on.
        /// </summary>
        public string TableTextAndGroup
        {
            get
            {
                string tableText = string.Empty;

                if (TableNumber != 0)
                {
                    tableText = TableName.Length > 0 ? String.Format("{0} {1}/{2}", TeamCheck, TableName, GroupNumber) : String.Format("{0} {1}/{2}", TeamCheck, TableNumber.ToString(), GroupNumber);
                }
                else
                {
                    tableText = TeamCheck;
                }

                return tableText;
            }
        }

        public long EmployeeId
        {
            get
            {
                return m_employeeInfo.EmployeeId;
            }
        }

        public int EmployeeNumber
        {
            get
            {
                return m_employeeInfo.EmployeeNumber;
            }
        }

        public string EmployeeName
        {
            get
            {
                return m_employeeInfo.EmployeeName;
            }
        }

        /// <summary>
        /// Starts from the full name in the employee info and switches to the definition's check,
        /// first or last name when a definition is loaded.
        /// </summary>
        public string CheckEmployeeCheckName
        {
            get
            {
                string checkEmployeeCheckName = m_employeeInfo.FullName; // default

                if (m_employeeInfo.m_emplDef != null)
                {
                    checkEmployeeCheckName = m_employeeInfo.m_emplDef.CheckNameOrFirstNameOrLastName;
                }

                return checkEmployeeCheckName;
            }

        }



        /// <summary>
        /// Empty when the effective cover count, override included, is 0 or less.
        /// </summary>
        public string CheckGuestCountIdentification
        {
            get
            {
                if (Covers > 0)
                {
                    return Covers.ToString();
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// Local open time. The setter changes only this copy, not the summary or
        /// OriginalCheckTime, and the value feeds CheckTime and CheckAgeSeconds.
        /// </summary>
        public DateTime CheckOpenTime
        {
            get
            {
                return m_CheckOpenDateTimeLocal;
            }
            set
            {
                m_CheckOpenDateTimeLocal = value;
            }
        }

        public DateTime? CheckCloseTime
        {
            get
            {
                return m_CheckCloseDateTimeLocal;
            }
        }

        public DateTime? FirstPrintTime
        {
            get
            {
                return m_FirstPrintDateTimeLocal;
            }
        }

        /// <summary>
        /// Converted on every read with DateTime.ToLocalTime, without the cache used for the other
        /// times, and never stored.
        /// </summary>
        public DateTime? ServiceTotalTimeDateTimeLocal
        {
            get
            {
                return m_CheckSummary.mServiceTotalTime.ToLocalTime();
            }
        }

        /// <summary>
        /// The later of the two local times: the close time when it is present and later than the
        /// open time, otherwise the open time. For example, opened 12:00 and closed 12:30 gives
        /// 12:30, while closed 11:59 gives 12:00.
        /// </summary>
        public DateTime CheckTime
        {
            get
            {
                return m_CheckCloseDateTimeLocal != null && m_CheckCloseDateTimeLocal > m_CheckOpenDateTimeLocal ? m_CheckCloseDateTimeLocal.Value : m_CheckOpenDateTimeLocal;
            }
        }

        /// <summary>
        /// The setter writes into the summary. The order method and table lookups use this value as
        /// their revenue center.
        /// </summary>
        public int RevCtrId
        {
            get
            {
                return m_CheckSummary.mRevCtrDbId;
            }
            internal set
            {
                m_CheckSummary.mRevCtrDbId = value;
            }
        }

        public bool IsTrainingCheck
        {
            get
            {
                return m_CheckSummary.mIsTrainingCheck;
            }
            internal set
            {
                m_CheckSummary.mIsTrainingCheck = value;
            }
        }


        public bool IsAutofireCheck
        {
            get
            {
                return m_CheckSummary.mIsAutofireCheck;
            }
        }

        /// <summary>
        /// An autofire check never reports an item on hold, whatever the summary's hold flag says.
        /// </summary>
        public bool IsMenuItemOnHold
        {
            get
            {
                return !IsAutofireCheck && m_CheckSummary.mIsMenuItemOnHold;
            }
        }

        public string HoldIndicator
        {
            get
            {
                return m_CheckSummary.mHoldIndicator;
            }
        }

        public DateTime? AutofireDateTime
        {
            get
            {
                return m_AutofireDateTimeLocal;
            }
        }

        /// <summary>
        /// Defaults to true. It is passed to RequestSortedDetail, and that result is cached, so the
        /// flag should be set before the sorted detail is first requested.
        /// </summary>
        public bool IsOpenCheck
        {
            get
            {
                return m_isOpenCheck;
            }
            internal set
            {
                m_isOpenCheck = value;
            }
        }

        public bool IsClosedCheckVoid
        {
            get
            {
                return m_isClosedCheckVoid;
            }
        }

        public bool IsOpenOnOtherSystem
        {
            get
            {
                return m_isOpenOnOtherSystem;
            }
        }

        /// <summary>
        /// Whole seconds since the local open time, rounded by Convert.ToInt32. An open time in the
        /// future gives 0 rather than a negative age.
        /// </summary>
        public int CheckAgeSeconds
        {
            get
            {
                int checkAge = Convert.ToInt32((DateTime.Now - CheckOpenTime).TotalSeconds);

                return checkAge >= 0 ? checkAge : 0;
            }
        }

        public int OwnerWorkstationId
        {
            get
            {
                return Convert.ToInt32(m_CheckSummary.mChkOwnerWsDbId);
            }
        }

        /// <summary>
        /// Reads the workstation once and caches it. Returns 0 when the owner id does not resolve,
        /// and repeats the read on later calls while it stays unresolved.
        /// </summary>
        public int OwnerWorkstationNum
        {
            get
            {
                if (m_workstation == null)
                {
                    m_workstation = m_ds.ReadWorkstationByID(DataStoreClient.DbKeyWorkstationId(OwnerWorkstationId));
                }

                return m_workstation == null ? 0 : m_workstation.ObjectNumber;
            }
        }

        /// <summary>
        /// Shows the owner's database id, not its object number, and only when the static setting
        /// is on.
        /// </summary>
        public string OwnerWorkstationDisplay
        {
            get
            {
                return _displayOwnerIdInSLU ? m_CheckSummary.mChkOwnerWsDbId.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// The order of tests matters. When m_isCapsCheck is set the result is 1 before anything
        /// else; next, an offline owner not marked other service gives 3; then a check open on
        /// another system gives 2; then any positive owner id not marked other service gives 0;
        /// everything else gives 1. So an offline owner marked other service that is open elsewhere
        /// gives 2.
        /// </summary>
        public int CheckStatus
        {
            get
            {
                if (m_isCapsCheck)
                {
                    return 1;
                }
                if (m_ownerWorkstationOffline && !m_isOtherService)
                {
                    return 3;
                }
                if (m_isOpenOnOtherSystem)
                {
                    return 2;
                }
                if (m_CheckSummary.mChkOwnerWsDbId > 0 && !m_isOtherService)
                {
                    return 0;
                }
                return 1;
            }
        }



        /// <summary>
        /// Reads and writes the language held in the employee info, so changing it also changes the
        /// language of TableName; the setter narrows the long to int.
        /// </summary>
        public long LangID
        {
            get
            {
                return m_employeeInfo.LangId;
            }
            set
            {
                m_employeeInfo.LangId = (int)value;
            }
        }

        /// <summary>
        /// Fetched on first access through the RequestSortedDetail event, using the check guid,
        /// owner workstation and open flag. With no subscriber or a null result nothing is cached,
        /// and the next access asks again. With several subscribers, C# keeps only the last
        /// handler's return value.
        /// </summary>
        public SortedCheckDetail SortedDetail
        {
            get
            {
                if (m_SortedDetail == null && RequestSortedDetail != null && m_CheckSummary != null)
                {
                    m_SortedDetail = RequestSortedDetail(m_CheckSummary.mGuid, m_CheckSummary.mChkOwnerWsDbId, m_isOpenCheck);
                }

                return m_SortedDetail;
            }
        }

        /// <summary>
        /// Like the other detail totals below, this returns empty text rather than zero when no
        /// sorted detail is available.
        /// </summary>
        public string CheckSubtotal
        {
            get
            {
                return SortedDetail == null ? string.Empty : CurrencyToString(SortedDetail.Subtotal);
            }
        }

        public string CheckSalesTotal
        {
            get
            {
                return SortedDetail == null ? string.Empty : CurrencyToString(SortedDetail.SalesTotal);
            }
        }

        public string CheckDiscount
        {
            get
            {
                return SortedDetail == null ? string.Empty : CurrencyToString(SortedDetail.Discount);
            }
        }

        public string CheckTax
        {
            get
            {
                return SortedDetail == null ? string.Empty : CurrencyToString(SortedDetail.Tax);
            }
        }

        public string CheckOther
        {
            get
            {
                return SortedDetail == null ? string.Empty : CurrencyToString(SortedDetail.Other);
            }
        }

        public string CheckAutoServiceCharge
        {
            get
            {
                return SortedDetail == null ? string.Empty : CurrencyToString(SortedDetail.AutoServiceCharge);
            }
        }

        public string TenderTotal
        {
            get
            {
                return SortedDetail == null ? string.Empty : CurrencyToString(SortedDetail.TenderTotal);
            }
        }

        /// <summary>
        /// Change is the tender total minus payments, and only when tenders exceed payments in
        /// absolute value: tenders 25.00 against a payment of 20.00 give 5.00, and tenders of 20.00
        /// give 0.00. Without sorted detail it formats zero, unlike the other detail totals, which
        /// return empty text.
        /// </summary>
        public string Change
        {
            get
            {
                decimal changeDue = 0;
                if (SortedDetail != null)
                {
                    if (Math.Abs(SortedDetail.TenderTotal) > Math.Abs(m_CheckSummary.mPaymentTotal))
                    {
                        changeDue = SortedDetail.TenderTotal - m_CheckSummary.mPaymentTotal;
                    }
                }
                return CurrencyToString(changeDue);
            }
        }

        /// <summary>
        /// Picks the strongest identifier: the check name if set, otherwise the table and group
        /// text when the check has a table, otherwise the team text plus the check number.
        /// </summary>
        public string PrimaryCheckIdentification
        {
            get
            {
                if (CheckName.Length > 0)
                {
                    return CheckName;
                }
                else if (this.TableTextAndGroup.Length > 0 && !this.TableTextAndGroup.Equals(this.TeamCheck))
                {
                    return this.TableTextAndGroup;
                }
                else
                {
                    return this.TeamCheck + CheckNumber.ToString();
                }
            }
        }

        /// <summary>
        /// Shows the next identifier after the primary one, so that none repeats. With a name, it
        /// shows the table text if there is a table, otherwise the number; without a name but with
        /// a table, the number; otherwise empty text.
        /// </summary>
        public string SecondaryCheckIdentification
        {
            get
            {
                if (CheckName.Length > 0)
                {
                    if (this.TableTextAndGroup.Length > 0 && !this.TableTextAndGroup.Equals(this.TeamCheck))
                    {
                        return this.TableTextAndGroup;
                    }
                    else
                    {
                        return CheckNumber.ToString();
                    }
                }
                else if (this.TableTextAndGroup.Length > 0 && !this.TableTextAndGroup.Equals(this.TeamCheck))
                {
                    return CheckNumber.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Non-empty only when a name and a table both exist. The three identification properties
        /// together then show name, table and number in that order.
        /// </summary>
        public string TertiaryCheckIdentification
        {
            get
            {
                if (CheckName.Length > 0 && this.TableTextAndGroup.Length > 0 && !this.TableTextAndGroup.Equals(this.TeamCheck))
                {
                    return CheckNumber.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public CultureInfo CSDCultureInfo
        {
            get
            {
                return m_CultureInfo;
            }
        }

        #endregion

        #region data members
        /// <summary>
        /// Each constructor overwrites this default with its decimalPlaces argument.
        /// </summary>
        private int m_DecimalPlaces = 2;

        private bool m_isOpenCheck = true;

        /// <summary>
        /// -1 marks that no override is set; see Covers.
        /// </summary>
        private int m_CoverCountOverride = -1;
        #endregion

        #region public members
        /// <summary>
        /// Any value of 0 or more replaces the summary's cover count for Covers and
        /// CheckGuestCountIdentification; a negative value brings back the summary count.
        /// </summary>
        public void SetCoverCountOverride(int count)
        {
            m_CoverCountOverride = count;
        }
        #endregion

        #region OPS Engage Properties
        /// <summary>
        /// The setter writes into the summary, which DebuggerDisplay also reads.
        /// </summary>
        public int OrderStatusID
        {
            get
            {
                return m_CheckSummary.mOrderStatusID;
            }
            set
            {
                m_CheckSummary.mOrderStatusID = value;
            }
        }

        DateTime? m_RequestedPickupDateTimeLocal;
        public DateTime? RequestedPickupDateTimeLocal
        {
            get
            {
                return m_RequestedPickupDateTimeLocal;
            }
            // Writes only the raw summary field. The value must be non-null, since reading Value
            // on a null nullable throws InvalidOperationException; the other internal time setters
            // below follow the same rule.
            internal set
            {
                m_CheckSummary.mRequestedPickupDateTime = value.Value;
            }
        }

        DateTime? m_QuotedPickupDateTimeLocal;
        public DateTime? QuotedPickupDateTimeLocal
        {
            get
            {
                return m_QuotedPickupDateTimeLocal;
            }
        }

        DateTime? m_ActualPickupDateTimeLocal;
        public DateTime? ActualPickupDateTimeLocal
        {
            get
            {
                return m_ActualPickupDateTimeLocal;
            }
            internal set
            {
                m_CheckSummary.mActualPickupDateTime = value.Value;
            }
        }

        public int PickupQuoteTime
        {
            get
            {
                return m_CheckSummary.mPickupQuoteTime;
            }
        }

        /// <summary>
        /// Casts the stored integer to the enum without a range check, so an undefined number comes
        /// back as an unnamed enum value; the other quote and payment casts behave the same way.
        /// </summary>
        public DTOPreparationQuoteType PickupQuoteType
        {
            get
            {
                return (DTOPreparationQuoteType)m_CheckSummary.mPickupQuoteType;
            }
        }

        DateTime? m_RequestedDeliveryDateTimeLocal;
        public DateTime? RequestedDeliveryDateTimeLocal
        {
            get
            {
                return m_RequestedDeliveryDateTimeLocal;
            }
            internal set
            {
                m_CheckSummary.mRequestedDeliveryDateTime = value.Value;
            }
        }

        DateTime? m_QuotedDeliveryDateTimeLocal;
        public DateTime? QuotedDeliveryDateTimeLocal
        {
            get
            {
                return m_QuotedDeliveryDateTimeLocal;
            }
        }

        DateTime m_ActualDeliveryDateTimeLocal;
        public DateTime? ActualDeliveryDateTimeLocal
        {
            get
            {
                return m_ActualDeliveryDateTimeLocal;
            }
            internal set
            {
                m_CheckSummary.mActualDeliveryDateTime = value.Value;
            }
        }

        public int DeliveryQuoteTime
        {
            get
            {
                return m_CheckSummary.mDeliveryQuoteTime;
            }
        }

        public DTODeliveryQuoteType DeliveryQuoteType
        {
            get
            {
                return (DTODeliveryQuoteType)m_CheckSummary.mDeliveryQuoteType;
            }
        }


        DateTime? m_PickupPersonArrivalDateTimeLocal;
        public DateTime? PickupPersonArrivalDateTimeLocal
        {
            get
            {
                return m_PickupPersonArrivalDateTimeLocal;
            }
            internal set
            {
                m_CheckSummary.mPickupPersonArrivalDateTime = value.Value;
            }
        }

        public DTOPaymentMethodType IntendedPaymentMethod
        {
            get
            {
                return (DTOPaymentMethodType)m_CheckSummary.mIntendedPaymentMethod;
            }
        }

        /// <summary>
        /// Both checks only compare the cast intended payment method with a single enum member.
        /// </summary>
        public bool CheckPreAuthMade()
        {
            return IntendedPaymentMethod == DTOPaymentMethodType.PreAuth;
        }

        public bool CheckPrepayMade()
        {
            return IntendedPaymentMethod == DTOPaymentMethodType.Prepay;
        }

        DateTime? m_OrderConfirmedDateTimeLocal;
        public DateTime? OrderConfirmedDateTimeLocal
        {
            get
            {
                return m_OrderConfirmedDateTimeLocal;
            }
        }

        /// <summary>
        /// Written by the DeliveryEmployeeID setter. It stays null until a nonzero delivery id is
        /// assigned.
        /// </summary>
        string m_DeliveryEmployeeName;
        public string DeliveryEmployeeName
        {
            get
            {
                return m_DeliveryEmployeeName;
            }
            internal set
            {
                if (m_DeliveryEmployeeName != value)
                {
                    m_DeliveryEmployeeName = value;
                }
            }
        }

        long m_DeliveryEmployeeID;
        public long DeliveryEmployeeID
        {
            get
            {
                return m_DeliveryEmployeeID;
            }
            // Only a changed id does any work. A positive id reads the employee and formats the
            // first and last name through CommonUtils.FormatName. A zero or negative id, or an
            // employee that is not found, sets the name to empty. Setting the same id again keeps
            // the old name without a lookup.
            internal set
            {
                if (m_DeliveryEmployeeID != value)
                {
                    m_DeliveryEmployeeID = value;

                    DbEmployee empl = null;
                    if (this.DeliveryEmployeeID > 0)
                    {
                        empl = m_ds.ReadEmployeeByID(new DbKey.EmployeeID(DeliveryEmployeeID));
                    }

                    DeliveryEmployeeName = empl != null ? CommonUtils.FormatName(empl.FirstName, empl.LastName, 30) : string.Empty;
                }
            }
        }

        /// <summary>
        /// Created on first access as an empty customer, then replaced by the customer deserialized
        /// from the summary's XML when that text is non-empty. The result is cached either way, so
        /// later changes to the summary's customer text are not seen.
        /// </summary>
        public Elmetor.PosCore.GuestProfile.Customer CustomerDetails
        {
            get
            {
                if (m_CustomerDetails == null)
                {
                    m_CustomerDetails = new Elmetor.PosCore.GuestProfile.Customer();
                    if (m_CheckSummary != null && !String.IsNullOrEmpty(m_CheckSummary.mCustomerInformation))
                    {
                        m_CustomerDetails = (Elmetor.PosCore.GuestProfile.Customer)Serializer.XmlToObject(this.m_CheckSummary.mCustomerInformation, typeof(Elmetor.PosCore.GuestProfile.Customer));
                    }
                }

                return m_CustomerDetails;
            }
        }

        /// <summary>
        /// All three of these flags are false when the order method lookup finds nothing.
        /// </summary>
        public bool IsTakeoutCheck
        {
            get
            {
                return OrderMethod != null && OrderMethod.Takeout;
            }
        }

        public bool IsCurbsideCheck
        {
            get
            {
                return OrderMethod != null && OrderMethod.Curbside;
            }
        }

        public bool IsDeliveryCheck
        {
            get
            {
                return OrderMethod != null && OrderMethod.Delivery;
            }
        }

        /// <summary>
        /// Raw summary for code in the same assembly. Changes made through it are seen by every
        /// property that reads the summary, but not by the local-time copies.
        /// </summary>
        internal CGwCheckSummary CheckSummary
        {
            get
            {
                return m_CheckSummary;
            }
        }

        /// <summary>
        /// Supplies the sorted detail for SortedDetail. The event is internal, so only the same
        /// assembly can subscribe, and it is invoked directly, which C# allows inside the declaring
        /// class.
        /// </summary>
        internal event RequestSortedDetailHandler RequestSortedDetail;

        #endregion
    }
}
