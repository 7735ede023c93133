/*
 * Exposes the IDs of the transaction's configured languages as a 1-based array, in the order of
 * Languages.Values.
 */
using System;

using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Lang_ID : OpsSystemVariable
    {
        internal override bool IsArray => true;

        internal override value_type this[int index]
        {
            get {
                int langId = 0;
                if (OP.TransactionState != null && OP.TransactionState.Languages != null && OP.TransactionState.Languages.Count != 0)
                {
                    // Bounds are checked only when languages exist, so with none, any index
                    // returns 0; index 1 maps to Values[0].
                    CheckSystemVariableTokenIndex(index, 1, OP.TransactionState.Languages.Count);
                    langId = OP.TransactionState.Languages.Values[index - 1].LangID.Value;
                }
                return new value_type(langId);
            }
        }
    }
}
