/*
 * Wraps one check summary as a bindable row with a nullable selection flag and a nullable
 * revenue-center flag. Each setter stores its value and then raises PropertyChanged with the
 * property's name, so bound controls refresh. ToString delegates to
 * TransferTableUtil.CheckToString using the processor given to the constructor, so CheckSummary
 * must be set before the row is displayed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Resources;
using Elmetor.Ops;

namespace Elmetor.Ops.Operations.TransferTable
{
    class ActiveCheck : INotifyPropertyChanged
    {
        Boolean? m_IsSelected;
        CheckSummaryData m_CheckSummary;
        Boolean? m_InRvc;
        OpsProcessor m_op;
        public ActiveCheck(OpsProcessor op)
        {
            m_op = op;
        }
        public override string ToString()
        {
            return TransferTableUtil.CheckToString(m_CheckSummary, m_op);
        }
        public Boolean? IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; OnPropertyChanged("IsSelected"); }
        }
        public CheckSummaryData CheckSummary
        {
            get { return m_CheckSummary; }
            set { m_CheckSummary = value; OnPropertyChanged("CheckSummary"); }
        }

        public Boolean? InRvc
        {
            get { return m_InRvc; }
            set { m_InRvc = value; OnPropertyChanged("InRvc"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when at least one handler is attached, so a row with no bound view
        /// raises nothing.
        /// </summary>
        protected void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
