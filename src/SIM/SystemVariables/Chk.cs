/*
 * Returns the guest check printer number configured in the ops context, read on each access.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Chk : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.OpsContext.GuestCheckPrinterNum);
            }
        }
    }
}
