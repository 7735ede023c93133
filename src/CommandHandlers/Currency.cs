/*
 * Converts between the base currency and the foreign currency selected by the command number.
 * RunCommand first loads the currency records through the base class. If the user typed an amount,
 * that amount is treated as foreign and converted. Otherwise an active check is required, and its
 * total due is converted into the foreign currency, shown beside the base amount, and the
 * line-assembly state is set.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

using Elmetor.Ops;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.CommandHandlers
{
    internal class Currency : CurrencyBase
    {
        protected override CommandResult RunCommand()
        {
            CommandResult retResult = ReadCurrencyInformation();
            if (retResult.IsFailed)
            {
                return retResult;
            }

            if (!KeyboardData.IsEmpty)
            {
                // The user entered a foreign amount to use for the conversion.
                return ConvertForeignAmount();
            }

            if (!CS.GuestCheck.CheckTransactionIsActive)
            {
                return new CommandResult(OpsText.EErrorIds.INVALIDACTION);
            }

            return ConvertBaseCurrencyAmountDue();
        }

        protected CommandResult ConvertBaseCurrencyAmountDue()
        {
            // In order to use amount due, order type must be configured and there must be one active
            if (CS.RvcParm.Confirm.OrderTypeSubttl && !CS.GuestCheck.OrderType.IsActive)
            {
                return new CommandResult(OpsText.EErrorIds.CURRENCYNOORDERTYPE);
            }

            CommandResult retResult = CheckCashManagament();
            if (retResult.IsFailed)
            {
                return retResult;
            }

            // A zero total due leaves nothing to convert, so the command is rejected before any
            // conversion fields are written.
            if (CS.GuestCheck.TotalDue == 0)
            {
                return new CommandResult(OpsText.EErrorIds.INVALIDACTION);
            }

            // Do the conversion
            CS.CurrConv.BaseCurrrencyAmount = CS.GuestCheck.TotalDue;
            // As in CurrencyBase, passing true converts base to foreign, so the foreign amount is
            // derived from the total due just stored.
            CS.CurrConv.ForeignAmount = CS.ConvertCurrency(CS.CurrConv.BaseCurrrencyAmount, true);

            DisplayConversion(OpsText.EPromptsIds.FOREIGNCURRENCYREQUEST, CS.CurrConv.ForeignAmount, CS.CurrConv.BaseCurrrencyAmount);

            return SetCurrencyConversionState();
        }
    }
}
