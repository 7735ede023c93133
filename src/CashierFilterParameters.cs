using System;
using System.ComponentModel;

namespace Elmetor.Ops
{
    /// <summary>
    /// Raises a change on each edit so the owning list recomputes its filtered view.
    /// </summary>
    public class CashierFilterParameters : INotifyPropertyChanged
    {
        private string _name;
        private EmployeeRevenueCenter _revenueCenter;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public EmployeeRevenueCenter RevenueCenter
        {
            get
            {
                return _revenueCenter;
            }
            set
            {
                if (value != _revenueCenter)
                {
                    _revenueCenter = value;
                    OnPropertyChanged("RevenueCenter");
                }
            }
        }

        /// <summary>
        /// Resets only Name. RevenueCenter is kept, so a specific revenue center still filters.
        /// </summary>
        public void Clear()
        {
            Name = null;
        }

        /// <summary>
        /// Clear when Name is null or empty and no specific revenue center (none, or the "all"
        /// entry with an id of 0 or less) is chosen.
        /// </summary>
        public Boolean IsClear
        {
            get
            {
                return string.IsNullOrEmpty(Name) && (RevenueCenter == null || RevenueCenter.RevenueCenterID <= 0);
            }
        }

        public Boolean IsFilterActive
        {
            get
            {
                return !this.IsClear;
            }
        }

        #region =-=-=-=-= INotifyPropertyChanged =-=-=-=-=

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
        }

        #endregion

    }
}
