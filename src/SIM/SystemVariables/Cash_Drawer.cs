/*
 * Reports the cash drawer for the employee session's operator as 1 or 2, or 0 when there is no
 * drawer, no workstation definition or no session.
 */
using Elmetor.Ops.Hardware;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Cash_Drawer : OpsSystemVariable
    {
        internal override value_type Value {
            get {
                int cashDrawer = 0;
                if (OP.UwsDef != null && OP.CheckSession != null && OP.CheckSession.EmplSession != null)
                {
                    // With workstation-based assignment the drawer is looked up for this employee;
                    // otherwise the operator record's own drawer number is used.
                    if (OP.UwsDef.AssignCashDrawerByWorkstation)
                    {
                        cashDrawer = CashDrawers.GetMyCashDrawerAssignment(OP, OP.CheckSession.EmplSession.Employee);
                    }
                    else
                    {
                        cashDrawer = OP.CheckSession.EmplSession.Operator.CashDrawer;
                    }
                    // Only drawers 1 and 2 are valid, so any other number, such as 3, is reported
                    // as 0.
                    if (cashDrawer != 1 && cashDrawer != 2)
                    {
                        cashDrawer = 0;
                    }
                }
                return new value_type(cashDrawer);
            }
        }
    }
}
