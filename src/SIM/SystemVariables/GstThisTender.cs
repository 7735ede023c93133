/*
 * Gives SIM the guest count for a tender, and 0 when there is neither a check nor PMS totals. The
 * PMS totals in the current tender event take precedence over the open check's covers. The setter
 * rejects writes.
 */
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Extensibility.Ops;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for guest count. Valid for SIM TMED operation.
    /// </summary>
    class GstThisTender : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            get 
            {
                // Stays 0 when there is no open check and no tender event.
                int gstNum = 0;

                if (OP.CheckSession != null && OP.CheckSession.GuestCheck != null)
                {
                    gstNum = OP.CheckSession.GuestCheck.Covers;
                }

                // This check runs second, so PMS totals, when present, overwrite the check's cover
                // count.
                OpsTmedEventArgs opsArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
                if (opsArgs != null && opsArgs.PmsTotals != null)
                {
                    gstNum = opsArgs.PmsTotals.CoverCount;
                }

                return new value_type(gstNum); 
            }
            set
            {
                // read only
                throw new SimTokenException(SimTokenExceptionType.OperationError, EC);
            }
        }
        #endregion
    }
}
