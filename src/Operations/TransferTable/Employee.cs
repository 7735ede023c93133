using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Elmetor.Ops.Framework.TemplateManager;
using System.Resources;
using Elmetor.Ops;
using Elmetor.Ops.CensusCache;
using Elmetor.Ops.HardKeys;
using Elmetor.Ops.Devices.ElectronicPaymentDevice;
using Elmetor.Ops.Devices.ElectronicPaymentDevice.CharmsGoMobile;
using Elmetor.Ops.SignAndPay;
using Elmetor.PosCore.CheckSharing;
using Elmetor.Ops.Tab;
using Elmetor.Ops.Devices.PaymentDevice;
using Elmetor.Ops.BaseClasses;
using Elmetor.Ops.HardKeys.Translation;

namespace Elmetor.Ops.Operations.TransferTable
{
    /// <summary>
    /// Entry in the employee list. ToString returns the name so a list shown without a template
    /// displays it. GetIndexInList matches entries by EmployeeId alone.
    /// </summary>
    class Employee
    {
        public long EmployeeId
        {
            get;
            set;
        }
        public String EmployeeName
        {
            get;
            set;
        }
        public Boolean InTraining
        {
            get;
            set;
        }
        public override string ToString()
        {
            return this.EmployeeName;
        }
    }
}
