/*
 * Returns how many languages the transaction state holds, or 0 when the state or its language
 * collection is null.
 */
using System;

using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class NumLangs : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                if (OP.TransactionState != null && OP.TransactionState.Languages != null)
                {
                    return new value_type(OP.TransactionState.Languages.Count);
                }
                return new value_type(0);
            }
        }
    }
}
