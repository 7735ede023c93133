/*
 * Presents one cash receptacle record as a dashboard row of display text plus a selection flag
 * that a UI can bind to. Each constructor resets the text and most amount fields to defaults and
 * then calls Initialize. Initialize stores the inputs and works out the expected, final,
 * adjustment, counted and over/short amounts from the balance entry whose item ID equals the
 * primary currency class. The amount properties turn those decimals into text on every read, using
 * the decimal places, thousands flag and culture captured at construction. Only IsSelected can
 * change after construction, and it is the only property that raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Elmetor.CashManagement;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.CashManagement
{
    public class DashboardReceptacleDetail : INotifyPropertyChanged
    {
        private CGwReceptacleDetail _receptacleDetail;
        private bool _isSelected;
        private string _receptacleName;
        private string _employeeName;
        private decimal _expectedAmount;
        private decimal _adjustments;
        private decimal _finalAmount;
        private string _status;
        private string _workstation;
        private decimal _countedAmount;
        private decimal _overshortAmount;

        /// <summary>
        /// Formatting settings used by every amount getter. The getters read
        /// _cultureInfo.NumberFormat, so the culture passed to a constructor must not be null.
        /// </summary>
        private int _decimalPlaces;
        private CultureInfo _cultureInfo;
        private bool _useThousandsChar;

        /// <summary>
        /// Raises the event only when a handler is attached, so a row with no bound view skips it.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged((object)this, new
                    PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DashboardReceptacleDetail(CGwReceptacleDetail recDetail, string name, string employee, bool selected, long primaryCurrencyClass, int decPlaces, bool useThousands, CultureInfo cultInfo)
        {
            SetDefaultValues();
            Initialize(recDetail, name, employee, selected, primaryCurrencyClass, decPlaces, cultInfo, useThousands);
        }

        /// <summary>
        /// Same as the first constructor, but afterwards it also sets status and workstation. The
        /// first constructor leaves both as the empty strings set by SetDefaultValues.
        /// </summary>
        public DashboardReceptacleDetail(CGwReceptacleDetail recDetail, string name, string employee, string status, string workstation, bool selected, long primaryCurrencyClass, int decPlaces, bool useThousands, CultureInfo cultInfo)
        {
            SetDefaultValues();
            Initialize(recDetail, name, employee, selected, primaryCurrencyClass, decPlaces, cultInfo, useThousands);

            _status = status;
            _workstation = workstation;
        }

        private void Initialize(CGwReceptacleDetail recDetail, string name, string employee, bool selected, long primaryCurrencyClass, int decPlaces, CultureInfo cultInfo, bool useThousands)
        {
            _receptacleDetail = recDetail;
            _receptacleName = name;
            _employeeName = employee;
            _isSelected = selected;
            _decimalPlaces = decPlaces;
            _cultureInfo = cultInfo;
            _useThousandsChar = useThousands;

            // With a count of zero the loop is skipped, and every amount keeps its default value.
            if (recDetail.mReceptacleBalancesCount != 0)
            {
                // Each matching balance overwrites the amounts set by an earlier one, so if
                // several entries match the primary currency class, the last one wins.
                foreach (var balance in recDetail.mReceptacleBalances)
                {
                    // For a drawer bank, final is the balance and expected is final minus
                    // adjustments. For example, balance 500 with adjustments 20 gives final 500,
                    // adjustments 20 and expected 480.
                    if (recDetail.mReceptacleType == Elmetor.CashManagement.ReceptacleType.DrawerBank && balance.mCmItemID == primaryCurrencyClass)
                    {
                        _finalAmount = balance.mBalance;
                        _adjustments = balance.mAdjustmentsAmount;
                        _expectedAmount = _finalAmount - _adjustments;
                    }
                    else if (balance.mCmItemID == primaryCurrencyClass)
                    {
                        // Uses the adjusted count unless it is exactly zero, and the last counted
                        // amount otherwise. For example, adjusted 0 with last counted 310 gives
                        // 310.
                        _countedAmount = (balance.mAdjustedCountAmount == 0 ? balance.mLastCountedAmount : balance.mAdjustedCountAmount);
                        _overshortAmount = balance.mOverShortAmount;

                        // A closed receptacle takes expected from the count. For example, counted
                        // 310 with over/short -5 gives 310 - (-5) = 315. An open receptacle uses
                        // its current balance instead.
                        if (recDetail.mState == ReceptacleState.Closed)
                        {
                            _expectedAmount = _countedAmount - _overshortAmount;
                        }
                        else
                        {
                            _expectedAmount = balance.mBalance;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the name, selection and formatting fields alone, because Initialize assigns them
        /// right after this call.
        /// </summary>
        private void SetDefaultValues()
        {
            _employeeName = "";
            
            _adjustments = 0;
            _finalAmount = 0;
            _status = "";
            _workstation = "";
            _countedAmount = 0;

            _overshortAmount = 0;
        }

        public CGwReceptacleDetail ReceptacleDetail
        {
            get
            {
                return _receptacleDetail;
            }
        }

        public string Guid
        {
            get
            {
                string strGuid = "";

                // Returns an empty string rather than null when there is no record.
                if (_receptacleDetail != null)
                {
                    strGuid = _receptacleDetail.mGuid;
                }

                return strGuid;
            }
        }


        /// <summary>
        /// gets the business date in configured date format
        /// </summary>
        public string BusinessDate
        {
            get
            {
                string businessDateValue = "";

                if (_receptacleDetail != null)
                {
                    DateTime businessDate = _receptacleDetail.mBusinessDate;
                    // The "d" short-date pattern comes from the current thread culture, not from
                    // the culture passed to the constructor.
                    businessDateValue = _receptacleDetail.mBusinessDate.ToString("d");
                }

                return businessDateValue;
            }
        }


        /// <summary>
        /// gets the open date in configured date format
        /// </summary>
        public string DateOpened
        {
            get
            {
                string dateOpened = "";

                if (_receptacleDetail != null)
                {
                    // Converts the stored UTC start time to the machine's local time zone first,
                    // then formats it with the "g" short date and time pattern of the current
                    // culture.
                    dateOpened = TimeZone.CurrentTimeZone.ToLocalTime(_receptacleDetail.mStartTimeUtc).ToString("g");
                }

                return dateOpened;
            }
        }

        public bool IsSelected 
        {
            get { return _isSelected; }
            set
            {
                // Raises the change only when the value really differs, so setting the same value
                // again does not notify bindings.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        
        public string Adjustments
        {
            get
            {
                // The value is formatted again on each read, so it always reflects the settings
                // captured at construction.
                return MathUtils.CurrencyToString(_adjustments, _decimalPlaces, _useThousandsChar, _cultureInfo.NumberFormat);
            }
        }

        public string CountedAmount
        {
            get
            {
                return MathUtils.CurrencyToString(_countedAmount, _decimalPlaces, _useThousandsChar, _cultureInfo.NumberFormat);
            }
        }

        public string EmployeeName
        {
            get { return _employeeName; }
        }

        public string ExpectedAmount
        {
            get
            {
                return MathUtils.CurrencyToString(_expectedAmount, _decimalPlaces, _useThousandsChar, _cultureInfo.NumberFormat);
            }
        }

        public string FinalAmount
        {
            get
            {
                return MathUtils.CurrencyToString(_finalAmount, _decimalPlaces, _useThousandsChar, _cultureInfo.NumberFormat);
            }
        }

        public string OverShort
        {
            get
            {
                return MathUtils.CurrencyToString(_overshortAmount, _decimalPlaces, _useThousandsChar, _cultureInfo.NumberFormat);
            }
        }

        public string ReceptacleName
        {
            get { return _receptacleName; }
        }

        public string Status
        {
            get { return _status; }
        }

        public string Workstation
        {
            get { return _workstation; }
        }
        
    }
}
