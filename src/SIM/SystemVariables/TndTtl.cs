using System;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Extensibility.Ops;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for variable waiting for tender. Valid for SIM TMED operation.
    /// </summary>
    internal class TndTtl : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            get
            {
                // Stays 0 outside a tender event, and the setter then does nothing.
                decimal total = 0;

                OpsTmedEventArgs opsArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
                if (opsArgs != null)
                {
                    total = opsArgs.Total;

                    // Voided tenders are reported as negative. For example, a Total of 12.50 on a
                    // void reads as -12.50.
                    if (opsArgs.Void)
                    {
                        total *= -1;
                    }
                }

                return new value_type(total);
            }
            set
            {
                OpsTmedEventArgs opsArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
                if (opsArgs != null)
                {
                    // Voided tenders are stored with the sign reversed, matching the getter.
                    decimal total = value.Dec;
                    if (opsArgs.Void)
                    {
                        total *= -1;
                    }

                    opsArgs.Total = total;
                }
            }
        }
        #endregion
    }
}
