/*
 * Holds the currency records and the base and foreign amounts of one currency conversion as plain
 * fields with no logic.
 */
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.State
{
    public class CurrencyConversionState
    {
        internal DbCurrencyInstance CurrencyInstance;//Finance.Currency.pas::FCurrencyInstance;
        internal DbCurrency         Currency;//Finance.Currency.pas::FCurrency;
        internal DbCurrencyConversion Conversion;//Finance.Currency.pas::FConversion;

        public decimal BaseCurrrencyAmount;
        public decimal ForeignAmount;
    }
}
