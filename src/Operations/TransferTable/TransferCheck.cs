/*
 * Bindable row pairing a check summary with a selection flag and the id and name of the employee
 * it is to move to. Every setter stores its value and raises PropertyChanged with the property's
 * name, which keeps bound list and picker controls in step. ToString builds its text through
 * TransferTableUtil.CheckToString using the processor passed to the constructor, so CheckSummary
 * has to be assigned before the row is shown.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Resources;
using Elmetor.Ops;

namespace Elmetor.Ops.Operations.TransferTable
{
    class TransferCheck : INotifyPropertyChanged
    {
        Boolean? m_IsSelected;
        CheckSummaryData m_CheckSummary;
        long m_NewEmployeeId;
        String m_NewEmployeeName;
        OpsProcessor m_op;

        public TransferCheck(OpsProcessor op)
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
        public long NewEmployeeId
        {
            get { return m_NewEmployeeId; }
            set { m_NewEmployeeId = value; OnPropertyChanged("NewEmployeeId"); }
        }
        public String NewEmployeeName
        {
            get { return m_NewEmployeeName; }
            set { m_NewEmployeeName = value; OnPropertyChanged("NewEmployeeName"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
