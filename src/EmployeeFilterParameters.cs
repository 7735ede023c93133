using System.ComponentModel;

namespace Elmetor.Ops
{
    /// <summary>
    /// Specifies filtering parameters for an employee object collection
    /// </summary>
    public class EmployeeFilterParameters : INotifyPropertyChanged
    {
        /// <summary>
        /// Employee's first name
        /// </summary>
        private string _firstName;

        /// <summary>
        /// Employee's last name
        /// </summary>
        private string _lastName;

        /// <summary>
        /// Employee's revenue center
        /// </summary>
        private EmployeeRevenueCenter _revenueCenter;

        /// <summary>
        /// Whether to filter by signed-in employees
        /// </summary>
        private bool _signedIn;

        /// <summary>
        /// This raises no notification, so changing it alone does not refresh the list. Changing
        /// CourierFilter does.
        /// </summary>
        public int CourierFilterIndex { get; set; }

        private string _courierfilter = string.Empty;
        public string CourierFilter
        {
            get { return _courierfilter; } 
            set
            {
                if (value != _courierfilter)
                {
                    _courierfilter = value;
                    OnPropertyChanged("CourierFilter");
                }
            }
        }

        /// <summary>
        /// Get/set employee's first name
        /// </summary>
        public string FirstName
        {
            get
            {
                return _firstName;
            }

            set
            {
                if (value != _firstName)
                {
                    _firstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }

        /// <summary>
        /// Get/set employee's last name
        /// </summary>
        public string LastName
        {
            get
            {
                return _lastName;
            }

            set
            {
                if (value != _lastName)
                {
                    _lastName = value;
                    OnPropertyChanged("LastName");
                }
            }
        }

        /// <summary>
        /// Get/set employee's revenue center
        /// </summary>
        public EmployeeRevenueCenter RevenueCenter
        {
            get
            {
                return _revenueCenter;
            }

            set
            {
                // This uses a reference comparison, so assigning a new entry with the same id
                // still notifies.
                if (value != _revenueCenter)
                {
                    _revenueCenter = value;
                    OnPropertyChanged("RevenueCenter");
                }
            }
        }

        /// <summary>
        /// Get/set whether employee is signed-in
        /// </summary>
        public bool SignedIn
        {
            get
            {
                return _signedIn;
            }

            set
            {
                if (value != _signedIn)
                {
                    _signedIn = value;
                    OnPropertyChanged("SignedIn");
                }
            }
        }

        /// <summary>
        /// Clear appropriate filter values
        /// </summary>
        public void Clear()
        {
            FirstName = null;
            LastName = null;
            // After this, RevenueCenter is never null, so IsClear stays false. A specific center
            // becomes an "All" entry with the same text and language. Otherwise the entry gets id
            // 0 and an empty name. Courier settings are kept.
            if (RevenueCenter != null && RevenueCenter.RevenueCenterID > 0)
            {
                RevenueCenter = new EmployeeRevenueCenter(RevenueCenter.m_translatedText, RevenueCenter.m_langId, -1);
            }
            else
            {
                RevenueCenter = new EmployeeRevenueCenter();
            }
            SignedIn = false;
        }

        public void Clear_EmployeeListFilter() // For FR 28.1 Cashiers - Select an employee list.
        {
            FirstName = null;
            LastName = null;
        }


        /// <summary>
        /// Determine if filter criteria are completely clear
        /// </summary>
        public bool IsClear
        {
            get
            {
                // Any revenue center, even "All", counts as an active filter. Courier settings are
                // not considered here.
                return (string.IsNullOrEmpty(FirstName) &&
                    string.IsNullOrEmpty(LastName) &&
                    RevenueCenter == null &&
                    !SignedIn);
            }
        }

        /// <summary>
        /// Get whether any filter is active
        /// </summary>
        public bool IsFilterActive
        {
            get
            {
                return !IsClear;
            }
        }

        #region INotifyPropertyChanged stuff
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion
    }
}
