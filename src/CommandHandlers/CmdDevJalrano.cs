/*
 * Development command that accepts magnetic stripe reader data; when run, it sets
 * CS.DoSortCheckDetail to false and succeeds.
 */
using System;

using Elmetor.Ops;
using OpsText = Elmetor.Ops.OpsText;
using Elmetor.Ops.Input;
using State = Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.CommandHandlers
{
    class CmdDevJalrano : CommandHandlerBase, IAcceptsData
    {
        private MagStripeReaderData _msrData;

        protected override bool AllowedWithNoEmployee() { return true; }
        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CS.DoSortCheckDetail = false;

            return CommandResult.Success;
        }

        /// <summary>
        /// Only MagStripeReaderData is stored and other data is ignored, so Validate is true only
        /// once such data has arrived.
        /// </summary>
        public void SetData(object data)
        {
            if (data is MagStripeReaderData)
            {
                _msrData = data as MagStripeReaderData;
            }
        }

        public void ClearData(Type type)
        {
        }

        public bool Validate()
        {
            return _msrData != null;
        }

        static int counter;
    }
}
