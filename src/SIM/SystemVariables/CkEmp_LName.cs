/*
 * Returns the last name of the open check's employee as text in the current language, or an empty
 * string when there is no check transaction or guest check.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class CkEmp_LName : OpsSystemVariable
    {
        internal override value_type Value
        {
            get
            {
                if (OP.CheckTransactionIsActive && OP.CheckSession != null && OP.CheckSession.GuestCheck != null)
                {
                    return new value_type(OP.CheckSession.GuestCheck.CheckEmployee.LastName.GetText((long)OP.CurrentLangId));
                }
                return new value_type(string.Empty);
            }
        }
    }
}
