using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.DTO
{
    /// <summary>
    /// A delivery / take-out check as the check lists show it: the check summary with its
    /// guest, courier, status, payment and quoted times, and the marks the lists set on it
    /// (selected for dispatch, flagged late or unpicked).
    /// </summary>
    public class DTOCheck : INotifyPropertyChanged
    {
        /// <summary>
        /// Key of the list of every check (see DTOContext).
        /// </summary>
        private const int AllChecksListKey = 100;

        private readonly DTOContext _context;
        private bool _deliveryCheckSelected;
        private bool _lateIndicated;
        private bool _unpickedIndicated;

        /// <summary>
        /// A check with no summary: no quoted times (DateTime.MinValue) and nothing else.
        /// </summary>
        public DTOCheck()
        {
        }

        public DTOCheck(CheckSummaryData checkSummaryData, DTOContext context)
        {
            CheckSummaryData = checkSummaryData;
            _context = context;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public CheckSummaryData CheckSummaryData { get; private set; }

        public string CheckTotal
        {
            get { return CheckSummaryData != null ? CheckSummaryData.CheckTotal : string.Empty; }
        }

        public string CustomerFirstName
        {
            get { return Customer != null ? Customer.FirstName ?? string.Empty : string.Empty; }
        }

        public string CustomerLastName
        {
            get { return Customer != null ? Customer.LastName ?? string.Empty : string.Empty; }
        }

        public string CustomerName
        {
            get { return (CustomerFirstName + " " + CustomerLastName).Trim(); }
        }

        public string CustomerPhone
        {
            get { return Customer != null ? Customer.Phone ?? string.Empty : string.Empty; }
        }

        public string DeliveryAddress1
        {
            get { return Customer != null ? Customer.AddressLine1 ?? string.Empty : string.Empty; }
        }

        public string DeliveryPostalCode
        {
            get { return Customer != null ? Customer.PostalCode ?? string.Empty : string.Empty; }
        }

        /// <summary>
        /// The courier the check is assigned to, empty when none is.
        /// </summary>
        public string DeliveryPersonnelDetail
        {
            get { return CheckSummaryData != null ? CheckSummaryData.DeliveryEmployeeName ?? string.Empty : string.Empty; }
        }

        public long DeliveryEmployeeID
        {
            get { return CheckSummaryData != null ? CheckSummaryData.DeliveryEmployeeID : 0; }
        }

        /// <summary>
        /// Marked in the dispatch list for the next courier action.
        /// </summary>
        public bool DeliveryCheckSelected
        {
            get { return _deliveryCheckSelected; }
            set
            {
                _deliveryCheckSelected = value;
                OnPropertyChanged("DeliveryCheckSelected");
            }
        }

        public bool IsDeliveryCheck
        {
            get { return CheckSummaryData != null && CheckSummaryData.IsDeliveryCheck; }
        }

        public DateTime QuotedPickupDateTimeLocal
        {
            get { return CheckSummaryData != null ? CheckSummaryData.QuotedPickupDateTimeLocal.GetValueOrDefault(DateTime.MinValue) : DateTime.MinValue; }
        }

        public DateTime QuotedDeliveryDateTimeLocal
        {
            get { return CheckSummaryData != null ? CheckSummaryData.QuotedDeliveryDateTimeLocal.GetValueOrDefault(DateTime.MinValue) : DateTime.MinValue; }
        }

        /// <summary>
        /// An open check, not yet picked up or delivered (status below 40).
        /// </summary>
        public bool IsActive
        {
            get { return CheckSummaryData != null && CheckSummaryData.IsOpenCheck && CheckSummaryData.OrderStatusID < 40; }
        }

        /// <summary>
        /// A check fired later (autofire) that is not in preparation yet (status below 30).
        /// </summary>
        public bool IsFutureOrder
        {
            get { return CheckSummaryData != null && CheckSummaryData.IsAutofireCheck && CheckSummaryData.OrderStatusID < 30; }
        }

        /// <summary>
        /// A future order whose pickup is quoted for today.
        /// </summary>
        public bool IsCurrentBusinessDayPendingOrder
        {
            get { return IsFutureOrder && QuotedPickupDateTimeLocal != DateTime.MinValue && QuotedPickupDateTimeLocal.Date == DateTime.Now.Date; }
        }

        /// <summary>
        /// An active check whose quoted pickup time has passed.
        /// </summary>
        public bool IsLate
        {
            get { return IsActive && QuotedPickupDateTimeLocal != DateTime.MinValue && QuotedPickupDateTimeLocal < DateTime.Now; }
        }

        /// <summary>
        /// An active check not picked up within the unpicked order alert time of its order
        /// method after its quoted pickup time.
        /// </summary>
        public bool IsUnpicked
        {
            get
            {
                if (!IsActive || QuotedPickupDateTimeLocal == DateTime.MinValue || CheckSummaryData.ActualPickupDateTimeLocal.HasValue)
                {
                    return false;
                }
                DateTime alertTime = CheckSummaryData.OrderMethod != null
                    ? QuotedPickupDateTimeLocal.AddMinutes(CheckSummaryData.OrderMethod.UnpickedOrderAlertTime)
                    : QuotedPickupDateTimeLocal;
                return alertTime <= DateTime.Now;
            }
        }

        /// <summary>
        /// True once the check has been flagged late.
        /// </summary>
        public bool LateIndicated
        {
            get { return _lateIndicated; }
        }

        /// <summary>
        /// True once the check has been flagged unpicked.
        /// </summary>
        public bool UnpickedIndicated
        {
            get { return _unpickedIndicated; }
        }

        public void IndicateCheckIsLate()
        {
            _lateIndicated = true;
            OnPropertyChanged("LateIndicated");
            OnPropertyChanged("OrderStatusDetail");
        }

        public void IndicateCheckIsUnpicked()
        {
            _unpickedIndicated = true;
            OnPropertyChanged("UnpickedIndicated");
        }

        /// <summary>
        /// Every check of the context, the list all the others are taken from.
        /// </summary>
        public List<DTOCheck> MasterCheckList
        {
            get
            {
                if (_context == null || _context.ChecksList == null)
                {
                    return new List<DTOCheck>();
                }
                DTOCheckList all = _context.ChecksList.FirstOrDefault(list => list.Key == AllChecksListKey);
                return all != null ? all.ToList() : new List<DTOCheck>();
            }
        }

        /// <summary>
        /// The order status ("Ready", "In preparation", ...), followed by " - Future" or
        /// " - Late" where that applies.
        /// </summary>
        public string OrderStatusDetail
        {
            get
            {
                OpsProcessor op = OP;
                if (op == null || CheckSummaryData == null)
                {
                    return string.Empty;
                }
                string status = string.Empty;
                EOrderStatusNamesIds statusId;
                if (TryGetStatusName(CheckSummaryData.OrderStatusID, out statusId))
                {
                    status = op.GetOpsText(statusId);
                }
                string additional = string.Empty;
                if (IsFutureOrder)
                {
                    additional = op.GetOpsText(EOrderStatusNamesIds.eFuture);
                }
                if (IsLate)
                {
                    additional = op.GetOpsText(EOrderStatusNamesIds.eLate);
                }
                return additional.Length > 0 ? status + " - " + additional : status;
            }
        }

        /// <summary>
        /// How the check is paid: its payment method where one is known, else "unknown".
        /// </summary>
        public string PaymentDetail
        {
            get
            {
                OpsProcessor op = OP;
                if (op == null || CheckSummaryData == null)
                {
                    return string.Empty;
                }
                switch (CheckSummaryData.IntendedPaymentMethod)
                {
                    case DTOPaymentMethodType.Cash:
                        return string.Format(op.GetOpsText(EDTOLabelsIds.eIntendedPaymentLabel), op.GetOpsText(EDTOLabelsIds.eCashLabel));
                    case DTOPaymentMethodType.CreditCard:
                        return string.Format(op.GetOpsText(EDTOLabelsIds.eIntendedPaymentLabel), op.GetOpsText(EDTOLabelsIds.ePreAuthLabel));
                    default:
                        return op.GetOpsText(EDTOLabelsIds.ePaymentMethodUnknown);
                }
            }
        }

        private PosCore.GuestProfile.Customer Customer
        {
            get { return CheckSummaryData != null ? CheckSummaryData.CustomerDetails : null; }
        }

        private OpsProcessor OP
        {
            get { return _context != null ? _context.GetOpsProcessor() : null; }
        }

        /// <summary>
        /// The status names of the order status ids (0 and 10 are both Ready).
        /// </summary>
        private static bool TryGetStatusName(int orderStatusId, out EOrderStatusNamesIds statusId)
        {
            switch (orderStatusId)
            {
                case 0:
                case 10: statusId = EOrderStatusNamesIds.eReady; return true;
                case 20: statusId = EOrderStatusNamesIds.eInPreparation; return true;
                case 30: statusId = EOrderStatusNamesIds.eInDelivery; return true;
                case 40: statusId = EOrderStatusNamesIds.eCollected; return true;
                case 50: statusId = EOrderStatusNamesIds.eDelivered; return true;
                case 60: statusId = EOrderStatusNamesIds.eAtSecondaryTable; return true;
                case 70: statusId = EOrderStatusNamesIds.eHold; return true;
                case 80: statusId = EOrderStatusNamesIds.eClosed; return true;
                case 90: statusId = EOrderStatusNamesIds.eFire; return true;
                case 100: statusId = EOrderStatusNamesIds.eClear; return true;
                case 110: statusId = EOrderStatusNamesIds.eClosing; return true;
                default: statusId = default(EOrderStatusNamesIds); return false;
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
