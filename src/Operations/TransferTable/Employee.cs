/*
 * Plain data row for the employee picker holding an id, a display name and a training flag;
 * ToString returns the name, so list controls show it directly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Resources;
using Elmetor.Ops;
using Elmetor.PosCore.CheckSharing;

namespace Elmetor.Ops.Operations.TransferTable
{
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
