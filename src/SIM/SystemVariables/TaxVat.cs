/*
 * Exposes per-slot tax amounts from the open check as a 1-based SIM array of 64 entries. An amount
 * is returned only when the tax parameters mark taxes as VAT. Otherwise, or when there are no
 * check totals, it returns 0.
 */
using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    ///  System variable for VAT tax amount. Valid for all SIM.
    /// </summary>
    internal class TaxVat : OpsSystemVariable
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
                decimal retVatAmount = 0;

                if (OP.CheckSession != null &&
                    OP.CheckSession.GuestCheck != null &&
                    OP.CheckSession.GuestCheck.CurrentBaseTotals != null)
                {
                    CheckSystemVariableTokenIndex(index, 1, 64);
                    // For example, index 3 returns Tax[2] when VAT mode is on and 0 when it is
                    // off.
                    if (OP.TransactionState.TaxParm.TaxOpVat)
                    {
                        retVatAmount = OP.CheckSession.GuestCheck.CurrentBaseTotals.Tax[index - 1];
                    }
                }

                return new value_type(retVatAmount);
            }
        }
        #endregion
    }
}
