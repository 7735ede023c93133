/*
 * Gives the current session's four keys, each with its own DbKey type so one kind cannot be passed
 * where another is expected; its namespace is the extension DataStore.DbRecords one, not the
 * folder's.
 */
using System;
using System.Collections;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility.DataStore.DbRecords
{
    /// <summary>
    /// The employee, class, cashier and operator of the current session.
    /// </summary>
    public abstract class EmployeeSession
    {
        public abstract EmployeeID EmployeeID { get; }
        public abstract EmpClassID EmpClassID { get; }
        public abstract CashierID CashierID { get; }
        public abstract OperatorID OperatorID { get; }
    }
}
