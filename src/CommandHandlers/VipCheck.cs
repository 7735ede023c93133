/*
 * Holds three small order command handlers. VipCheck and RushOrder each invert a flag on the guest
 * check and record whether it turned on or off. FlushOrder asks the KDS state to flush the order.
 * VipCheck runs with no employee, transaction or state test.
 */
using System;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Checks;
using Elmetor.Ops.State;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.CommandHandlers
{
    class VipCheck : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            // VipCheck works if no transaction is present. Guest check would be a dummy whether transaction is present or not.
            CS.GuestCheck.ChkVip = !CS.GuestCheck.ChkVip;

            EActionIds id = CS.GuestCheck.ChkVip ? EActionIds.VipCheckTurnedOn : EActionIds.VipCheckTurnedOff;
            OP.LastAction = new State.Action(OP.Text, id);
            return CommandResult.Success;
        }
    }
    class FlushOrder : CommandHandlerBase
    {
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            // While waste is active or RvcParm.General.EnableDom is off, nothing happens and the
            // command still succeeds. The action is recorded before the flush.
            if (!CS.GuestCheck.IsWasteActive && CS.RvcParm.General.EnableDom)
            {
                OP.LastAction = new State.Action(OP.Text, EActionIds.FlushOrder);
                CS.KdsState.FlushOrder();
            }
            
            return CommandResult.Success;
        }
    }

    class RushOrder : CommandHandlerBase
    {
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            // Each run inverts TF_RUSH_ORDER, so two runs return it to its starting value.
            CS.GuestCheck.TF_RUSH_ORDER = !CS.GuestCheck.TF_RUSH_ORDER;

            EActionIds id = CS.GuestCheck.TF_RUSH_ORDER ? EActionIds.RushOrderTurnedOn : EActionIds.RushOrderTurnedOff;
            OP.LastAction = new State.Action(OP.Text, id);
            return CommandResult.Success;
        }
    }
}
