using Elmetor.Ops.State;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Links a check being begun to the group event the operator has selected, so the check is
    /// reported under that event and opens on the event's menu levels.
    /// </summary>
    internal static class BeginCheckEvent
    {
        /// <summary>
        /// With event reporting on, the operator's selected event detail becomes the check's event
        /// and its data is loaded. With applyMenuLevels, the event's main and sub levels are made
        /// active at once (the check is begun from an order, after the levels were already set).
        /// </summary>
        internal static CommandResult GroupEventLink(CommandHandlerBase handler, bool applyMenuLevels)
        {
            OpsProcessor OP = handler.OP;
            CheckSession CS = handler.CS;

            if (!OP.TransactionState.PropertyParm.General.EnableEventsReporting)
            {
                return CommandResult.Success;
            }

            // A begin check that is run without an event (BeginCheckWithoutEvent) links none.
            BeginCheck beginCheck = handler as BeginCheck;
            if (beginCheck != null && !beginCheck.IsAssociateEventActive())
            {
                return CommandResult.Success;
            }

            long eventDefDtlId = OP.EmplSession.Operator.GroupEventDefDtlID;
            if (eventDefDtlId <= 0)
            {
                return CommandResult.Success;
            }

            CS.GuestCheck.EventDefDtlID = eventDefDtlId;
            CS.DefaultCheckEventID = eventDefDtlId;
            CS.LoadEventsData();

            if (applyMenuLevels)
            {
                if (CS.GuestCheck.EventMainMenuLevel > 0)
                {
                    CS.ActiveMainLevel = CS.GuestCheck.EventMainMenuLevel;
                }
                if (CS.GuestCheck.EventSubMenuLevel > 0)
                {
                    CS.ActiveSubLevel = CS.GuestCheck.EventSubMenuLevel;
                }
            }
            return CommandResult.Success;
        }
    }
}
