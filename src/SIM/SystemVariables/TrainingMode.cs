/*
 * Reports 1 while training mode is enabled in the ops context, and 0 otherwise.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class TrainingMode : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return new value_type(OP.OpsContext.TrainingModeEnabled ? 1 : 0);
            }
        }
    }
}
