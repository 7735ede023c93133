using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Extensibility.Ops;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for guest count remaining. Valid for SIM TMED operation.
    /// </summary>
    class GstRmng : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            get 
            {
                // Stays 0 outside a tender event with totals. Writing always throws, because the
                // value is read-only.
                int gstRmng = 0;

                OpsTmedEventArgs opsArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
                if (opsArgs != null && opsArgs.PmsTotals != null)
                {
                    gstRmng = opsArgs.PmsTotals.CoverCountRemaining;
                }

                return new value_type(gstRmng); 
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
