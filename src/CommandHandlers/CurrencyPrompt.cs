/*
 * Always asks for a foreign amount: after loading the currency for the command number, it goes
 * straight to the shared foreign-amount conversion, unlike Currency, which can convert the check's
 * total due instead.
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
    internal class CurrencyPrompt : CurrencyBase
    {
        protected override CommandResult RunCommand()
        {
            CommandResult retResult = ReadCurrencyInformation();
            if (retResult.IsFailed)
            {
                return retResult;
            }

            return ConvertForeignAmount();
        }
    }
}
