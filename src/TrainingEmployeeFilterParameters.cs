/*
 * Holds the criteria for narrowing a list of training employees: a first-name prefix, a last-name
 * prefix, a revenue centre entry and a signed-in flag. Each setter stores the value and raises
 * PropertyChanged only when it differs, and a TrainingEmployeeInfoList subscribes to that event to
 * announce a new FilteredList. IsClear and IsFilterActive sum up whether any criterion restricts
 * the list.
 */
using System.ComponentModel;

namespace Elmetor.Ops
{
    public class TrainingEmployeeFilterParameters : INotifyPropertyChanged
    {
        private string _firstName;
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

        private string _lastName;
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

        private TrainingEmployeeRevenueCenter _revenueCenter;
        public TrainingEmployeeRevenueCenter RevenueCenter
        {
            get
            {
                return _revenueCenter;
            }

            set
            {
                // TrainingEmployeeRevenueCenter overrides Equals but not the != operator, so this
                // compares references: assigning a new entry with the same ID still raises the
                // event.
                if (value != _revenueCenter)
                {
                    _revenueCenter = value;
                    OnPropertyChanged("RevenueCenter");
                }
            }
        }

        private bool _signedIn;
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
        /// Each assignment goes through its setter, so listeners get one PropertyChanged per
        /// property that actually changes; the revenue centre one always fires, since a new entry
        /// is always assigned.
        /// </summary>
        public void Clear()
        {
            FirstName = null;
            LastName = null;
            // Clear keeps an entry rather than null. A chosen revenue centre becomes a -1 "all"
            // entry with the same text source and language. Otherwise, including an existing -1
            // entry, it becomes an ID 0 entry whose name is empty. Either way the filter reads
            // as clear afterwards.
            if (RevenueCenter != null && RevenueCenter.RevenueCenterID > 0)
            {
                RevenueCenter = new TrainingEmployeeRevenueCenter(RevenueCenter.m_translatedText, RevenueCenter.m_langId, -1);
            }
            else
            {
                RevenueCenter = new TrainingEmployeeRevenueCenter();
            }
            SignedIn = false;
        }

        public bool IsClear
        {
            get
            {
                // Only a revenue centre entry with a positive ID makes the filter active.
                return (string.IsNullOrEmpty(FirstName) && string.IsNullOrEmpty(LastName) && (RevenueCenter == null || RevenueCenter.RevenueCenterID <= 0) && SignedIn == false);
            }
        }

        /// <summary>
        /// Always the inverse of IsClear; it raises no event of its own, so listeners see changes
        /// only through the per-property notifications.
        /// </summary>
        public bool IsFilterActive
        {
            get
            {
                return !IsClear;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
    }
}
