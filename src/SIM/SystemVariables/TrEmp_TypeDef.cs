/*
 * Exposes the option bits of the employee session's employee as a 1-based array of twelve flags,
 * each read as 0 or 1.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class TrEmp_TypeDef : OpsSystemVariable
    {
        internal override bool IsArray => true;

        internal override value_type this[int index]
        {
            get
            {
                int bitSet = 0;
                if (OP.EmplSession != null)
                {
                    // The index is checked only when there is an employee session, so without one
                    // any index, even 0, returns 0.
                    CheckSystemVariableTokenIndex(index, 1, 12);
                    bitSet = (OP.EmplSession.Employee.OptionBits.CheckBit(index) ? 1 : 0);
                }
                return new value_type(bitSet);
            }
        }
    }
}
