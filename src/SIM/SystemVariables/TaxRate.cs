/*
 * Exposes configured tax rate percentages as a 1-based SIM array of 64 entries, returned as
 * strings. A valid index with no transaction tax parameters gives "0".
 */
using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    ///  System variable for tax rate percentage. Valid for all SIM.
    /// </summary>
    internal class TaxRate : OpsSystemVariable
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
                decimal taxRate = 0;

                // The index is validated before anything else, so an out-of-range index fails even
                // without a transaction.
                CheckSystemVariableTokenIndex(index, 1, 64);

                if (OP.TransactionState != null && OP.TransactionState.TaxParm != null)
                {
                    taxRate = OP.TransactionState.TaxParm.Taxes.TaxRate[index - 1].Percentage;
                }

                return new value_type(taxRate.ToString());
            }
        }
        #endregion
    }
}
