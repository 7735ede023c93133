/*
 * Exposes the names of the transaction's languages as a 1-based array, with each name given in the
 * current language.
 */
using System;

using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class Lang_Name : OpsSystemVariable
    {
        internal override bool IsArray => true;

        internal override value_type this[int index]
        {
            get {
                string langName = string.Empty;
                if (OP.TransactionState != null && OP.TransactionState.Languages != null && OP.TransactionState.Languages.Count != 0)
                {
                    // Indexes are checked against the language count only when languages exist;
                    // with none, any index yields an empty string, and index 2 reads Values[1].
                    CheckSystemVariableTokenIndex(index, 1, OP.TransactionState.Languages.Count);
                    langName = OP.TransactionState.Languages.Values[index - 1].Name.GetText((long)OP.CurrentLangId);
                }
                return new value_type(langName);
            }
        }
    }
}
