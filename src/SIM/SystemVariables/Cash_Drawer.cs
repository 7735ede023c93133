using Elmetor.Ops.Hardware;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Cash_Drawer : OpsSystemVariable
    {
        internal override value_type Value {
            get {
                int num = 0;
                if (OP.UwsDef != null && OP.CheckSession != null && OP.CheckSession.EmplSession != null)
                {
                    // The drawer comes from the workstation assignment or from the operator
                    // record, depending on workstation setup.
                    if (OP.UwsDef.AssignCashDrawerByWorkstation)
                    {
                        num = CashDrawers.GetMyCashDrawerAssignment(OP, OP.CheckSession.EmplSession.Employee);
                    }
                    else
                    {
                        num = OP.CheckSession.EmplSession.Operator.CashDrawer;
                    }
                    // Only drawers 1 and 2 are reported; any other value, and any missing
                    // workstation or employee session, gives 0.
                    if (num != 1 && num != 2)
                    {
                        num = 0;
                    }
                }
                return new value_type(num);
            }
        }
    }
}
