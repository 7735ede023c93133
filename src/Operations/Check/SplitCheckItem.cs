/*
 * Holds the state of one check shown during a split-check operation. It wraps a CheckSession and
 * exposes that session's guest check, sorted detail and totals as bindable properties. Setting CS,
 * GuestCheck, SeatVisibilty, SelectedParents or SortedDetail raises PropertyChanged, so a bound
 * view refreshes. Most getters read through CS, so CS must be assigned before GuestCheck,
 * CheckTotal or IsEnabled are read.
 */
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.State;


namespace Elmetor.Ops.Operations.Check
{
    public class SplitCheckItem : INotifyPropertyChanged, IOpsContextProvider
    {
        private CheckSession m_cs;
        private string m_SelectedParents = "";
        private string m_TotalDue = "";
        private Visibility _seat;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name, and does nothing when no handler is
        /// attached; callers must pass the exact property name, including the SeatVisibilty
        /// spelling, or bindings will not update.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }


        public bool Visible { get; set; }
        public string CheckID { get; set; }
        public string CheckCurrencySymbol { get; set; }
        public string CheckText { get; set; }


        public Visibility SeatVisibilty
        {
            get
            { return _seat; }
            set
            {
                _seat = value; OnPropertyChanged("SeatVisibilty");
            }
        }

        internal CheckSession CS
        {
            get { return m_cs; }
            // Assigning the session also runs the SortedDetail setter with the session's own
            // sorted detail, which writes it back to the same session and raises a SortedDetail
            // notification, so bindings on the detail refresh together with CS.
            set { m_cs = value; SortedDetail = m_cs.SortedDetail; OnPropertyChanged("CS"); }
        }

        public GuestCheck GuestCheck
        {
            get { return CS.GuestCheck; }
            set { CS.GuestCheck = value; OnPropertyChanged("GuestCheck"); }
        }
        public List<object> SelectedSortedDetails { get; set; }
        /// <summary>
        /// Adds the sorted detail's subtotal and tax; it reads CS without a null check.
        /// </summary>
        public decimal CheckTotal { get { return CS.SortedDetail.Subtotal + CS.SortedDetail.Tax; } }
        public OpsContext OpsContext { get; set; }
        public OpsContext GetOpsContext()
        {
            return this.OpsContext;
        }
        public string SelectedParents
        {
            get { return m_SelectedParents; }
            set { m_SelectedParents = value; OnPropertyChanged("SelectedParents"); }
        }


        public SortedCheckDetail SortedDetail
        {
            // With no session, each read returns a new empty SortedCheckDetail built on a default
            // NumberFormatInfo, so bindings receive an empty detail rather than null.
            get { if (CS != null) return CS.SortedDetail; else return new SortedCheckDetail(new System.Globalization.NumberFormatInfo()); }
            set { CS.SortedDetail = value; OnPropertyChanged("SortedDetail"); }
        }

        public string TotalDue
        {
            get
            {
                // Returns an empty string unless both the session and its guest check exist;
                // otherwise the amount is formatted by the session's OpsProc currency conversion.
                if ((CS != null) && (GuestCheck != null))
                    return CS.OpsProc.CurrencyToString(GuestCheck.TotalDue);
                else
                    return String.Empty;
            }
        }


        internal int Seat { get; set; }

        public SplitCheckItem()
        {
            this.CheckID = "";
            this.CheckCurrencySymbol = "";
            this.SelectedSortedDetails = new List<object>();
            this.Visible = false;
        }

        public bool IsEnabled
        {
            // True only when the session's sorted detail list has at least one entry.
            get { return (this.CS.SortedDetail.List.Count > 0); }
        }


        public bool IsFirstItemSelected { get; set; }

    }
}
