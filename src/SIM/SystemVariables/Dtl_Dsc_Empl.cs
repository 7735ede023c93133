/*
 * Returns EmployeeMealObjectNumber of a discount detail as a decimal value, or 0 when the lookup
 * fails or the detail at the index is not a DbDiscountDetail.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_Dsc_Empl : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                long emplNum = 0;

                if (GetDetailValue(index))
                {
                    DbDiscountDetail discDetail = checkDetailItem as DbDiscountDetail;
                    if (discDetail != null)
                    {
                        emplNum = discDetail.EmployeeMealObjectNumber;
                    }
                }

                return new value_type((decimal)emplNum);
            }
        }
    }
}
