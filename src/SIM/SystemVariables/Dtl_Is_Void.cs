/*
 * Flags whether the detail at the index is voided in any way.
 */
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.SIM.SystemVariables
{
    class Dtl_Is_Void : OpsDtlSystemVariable
    {
        internal override value_type this[int index]
        {
            get
            {
                int ivoidValue = 0;

                if (GetDetailValue(index))
                {
                    // Any one of the three void flags is enough for 1; a failed lookup or no flag
                    // set gives 0.
                    if(checkDetailItem.Void || checkDetailItem.LineNumVoid || checkDetailItem.CurrentRndVoid)
                    {
                        ivoidValue = 1;
                    }
                }
               return new value_type(ivoidValue);
            }
        }
 
    }
}
