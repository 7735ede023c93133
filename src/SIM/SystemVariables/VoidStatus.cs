/*
 * Reports "Y" when void mode is on in the ops context or the current tender event is a void, and
 * "N" otherwise.
 */
using System;

using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class VoidStatus : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                bool transVoidEnabled = OP.OpsContext.TransVoidEnabled;
                // A voiding tender event forces "Y" even when the context has void mode off.
                if (base.Global.EventMonitorArgs is OpsTmedEventArgs args && args.Void)
                {
                    transVoidEnabled = true;
                }
                return new value_type(transVoidEnabled ? "Y" : "N");
            }
        }
    }
}
