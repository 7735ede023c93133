/*
 * Exposes the open check employee's option bits as a 1-based array of twelve flags, each read as 1
 * or 0.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class CkEmp_TypeDef : OpsSystemVariable
    {
        internal override bool IsArray => true;

        internal override value_type this[int index]
        {
            get {
                // The index is validated before any state check, so 0 or 13 throws even outside a
                // transaction; inside the bounds, no active check gives 0.
                CheckSystemVariableTokenIndex(index, 1, 12);
                bool bitSet = false;
                if (OP.CheckTransactionIsActive && OP.CheckSession != null && OP.CheckSession.GuestCheck != null)
                {
                    bitSet = OP.CheckSession.GuestCheck.CheckEmployee.OptionBits.CheckBit(index);
                }
                return new value_type(bitSet ? 1 : 0);
            }
        }
    }
}
