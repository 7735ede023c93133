/*
 * Exposes the employee, employee class, cashier and operator ids of an OpsSessionState to
 * extension code. Each getter returns its cached id once it is valid. Otherwise it reads the
 * matching record from the check session's employee session, caches it and returns it. When the
 * record is absent, the getter asks the session state to raise a context-not-found error, which
 * throws only if exceptions are enabled. Otherwise it returns an empty id that is not cached, so
 * the next read tries again.
 */
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
namespace Elmetor.PosCore.Extensibility.Ops {
    [APIIgnoreClass()]
    public class OpsEmployeeSession : EmployeeSession {
        private OpsSessionState mCS;
        private EmployeeID mEmployeeID = new EmployeeID();
        private EmpClassID mEmpClassID = new EmpClassID();
        private CashierID mCashierID = new CashierID();
        private OperatorID mOperatorID = new OperatorID();
        /// <summary>
        /// OpsSessionState builds a new instance whenever it takes a different check session, so
        /// these cached ids never carry over to another session.
        /// </summary>
        internal OpsEmployeeSession(OpsSessionState cs) {
            this.mCS = cs;
        }
        public override EmployeeID EmployeeID {
            get {
                if (this.mEmployeeID.Valid) {
                    return this.mEmployeeID;
                }
                // Reads through the session state's CS, so that session must be set when an id is
                // first read.
                if ((this.mCS.CS.EmplSession.Employee != null)) {
                    this.mEmployeeID = EmployeeID.FromValue(this.mCS.CS.EmplSession.Employee.EmployeeID.Value);
                    return this.mEmployeeID;
                }
                this.mCS.RaiseContextNotFoundError("EmplSession.EmployeeID");
                return new EmployeeID();
            }
        }
        public override EmpClassID EmpClassID {
            get {
                if (this.mEmpClassID.Valid) {
                    return this.mEmpClassID;
                }
                if ((this.mCS.CS.EmplSession.EmployeeClass != null)) {
                    this.mEmpClassID = EmpClassID.FromValue(this.mCS.CS.EmplSession.EmployeeClass.EmpClassID.Value);
                    return this.mEmpClassID;
                }
                this.mCS.RaiseContextNotFoundError("EmplSession.EmpClassID");
                return new EmpClassID();
            }
        }
        public override CashierID CashierID {
            get {
                if (this.mCashierID.Valid) {
                    return this.mCashierID;
                }
                if ((this.mCS.CS.EmplSession.Cashier != null)) {
                    this.mCashierID = CashierID.FromValue(this.mCS.CS.EmplSession.Cashier.CashierID.Value);
                    return this.mCashierID;
                }
                this.mCS.RaiseContextNotFoundError("EmplSession.CashierID");
                return new CashierID();
            }
        }
        public override OperatorID OperatorID {
            get {
                if (this.mOperatorID.Valid) {
                    return this.mOperatorID;
                }
                // The operator is tested with OperatorActive instead of a null check on Operator,
                // so an operator record that exists but is inactive still counts as missing.
                if (this.mCS.CS.EmplSession.OperatorActive) {
                    this.mOperatorID = OperatorID.FromValue(this.mCS.CS.EmplSession.Operator.OperatorID.Value);
                    return this.mOperatorID;
                }
                this.mCS.RaiseContextNotFoundError("EmplSession.OperatorID");
                return new OperatorID();
            }
        }
    }
}
