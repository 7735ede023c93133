/*
 * Exposes tax amounts as a 1-based SIM array of 64 entries. The getter reads the open check's base
 * totals. When a tender event carries PMS totals, it replaces that value with the PMS tax for the
 * same slot. With neither source it returns 0.
 */
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Extensibility.Ops;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    ///  System variable for source tax amount. Valid for all SIM.
    /// </summary>
    internal class Tax : OpsSystemVariable
    {
        #region Public Properties
        internal override bool IsArray
        {
            get { return true; }
        }

        internal override value_type this[int index]
        {
            get
            {
                decimal taxAmount = 0;

                if (OP.CheckSession != null &&
                    OP.CheckSession.GuestCheck != null &&
                    OP.CheckSession.GuestCheck.CurrentBaseTotals != null)
                {
                    // The range 1 to 64 matches the SIM index, and SIM index 1 maps to Tax[0].
                    CheckSystemVariableTokenIndex(index, 1, 64);
                    taxAmount = OP.CheckSession.GuestCheck.CurrentBaseTotals.Tax[index - 1];
                }

                OpsTmedEventArgs opsArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
                if (opsArgs != null && opsArgs.PmsTotals != null)
                {
                    // This runs after the check read, so PMS totals win when both sources exist.
                    taxAmount = opsArgs.PmsTotals.GetTaxes(index - 1);
                }

                return new value_type(taxAmount);
            }
        }
        #endregion
    }
}
