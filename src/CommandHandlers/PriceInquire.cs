/*
 * Turns price inquiry mode on or off for the next line, and clears inventory inquiry both ways so
 * that only one inquiry mode can be active.
 */
using System;
using System.Windows.Forms;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;
using SimphonyUtilities.Common;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    internal class PriceInquire : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction() 
        { 
            return true; 
        }
        
        protected override CommandResult AllowCommand()
        {
            // Refused where void or return mode is not allowed, or where a credit card or memo
            // tender is still required.
            return TestState(TestVoidNotAllowed | TestReturnNotAllowed | TestCreditCardRequired | TestMemoTenderRequired);
        }

        protected override CommandResult RunCommand()
        {
            if (CS.LineFlags.TF_PRICE_INQUIRE)
            {
                CS.LineFlags.TF_PRICE_INQUIRE = false;
                CS.LineFlags.TF_INVENTORY_INQUIRE = false;

                OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, EActionIds.OffPriceInquiry);
            }
            else
            {
                // Switching on puts the handler into AssembleLine, so the next item entry is
                // handled as a price inquiry.
                TransState = ETransState.AssembleLine;

                CS.LineFlags.TF_PRICE_INQUIRE = true;
                CS.LineFlags.TF_INVENTORY_INQUIRE = false;

                OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, EActionIds.OnPriceInquiry);
            }
            return CommandResult.Success;
        }
    }
}
