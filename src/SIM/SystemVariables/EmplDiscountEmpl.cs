/*
 * Gives SIM the object number of the employee a meal discount applies to, read only while a
 * discount is being saved. The getter casts the event arguments and looks the employee up by ID in
 * the data store. It returns 0 when there is no such event or no matching record.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for employee # when employee discount is specified. Valid for SIM discount operation.
    /// </summary>
    class EmplDiscountEmpl : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            get 
            {
                int emplNum = 0;

                if (Global.EventType == EventTypes.DiscountSave &&
                    Global.EventMonitorArgs != null)
                {
                    Elmetor.PosCore.Extensibility.Ops.OpsDiscountEventArgs discountArgs =
                        (Elmetor.PosCore.Extensibility.Ops.OpsDiscountEventArgs)Global.EventMonitorArgs;

                    if (discountArgs != null)
                    {
                        DbRecords.DbEmployee empl = OP.DataStore.ReadEmployeeByID(new DbKey.EmployeeID(discountArgs.MealEmplId.Value));
                        // A missing employee record yields 0, the same result as having no
                        // discount event.
                        emplNum = empl != null ? empl.ObjectNumber : 0;
                    }
                }

                return new value_type(emplNum);
            }
        }
        #endregion
    }
}
