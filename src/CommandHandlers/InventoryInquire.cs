/*
 * Toggles inventory-inquiry mode for the next line entry. A first press puts the transaction into
 * line assembly with the inventory flag set and the price flag cleared. A second press clears both
 * flags again.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using Elmetor.Ops.State;
    using Elmetor.PosCore.Common;

    /// <summary>
    /// Handles the case where the user presses the "InQuiry" / "Inv Inquire" button.
    /// </summary>
    internal class InventoryInquire : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction() { return true; }
        protected override CommandResult AllowCommand() { return TestState(TestVoidNotAllowed | TestReturnNotAllowed | TestCreditCardRequired | TestMemoTenderRequired); }

        protected override CommandResult RunCommand()
        {
            // When inventory-inquiry mode is already on, this press cancels it. The transaction
            // state is left as it is, and the price-inquiry action id is reported.
            if (this.CS.LineFlags.TF_INVENTORY_INQUIRE)
            {
                this.CS.LineFlags.TF_PRICE_INQUIRE = false;
                this.CS.LineFlags.TF_INVENTORY_INQUIRE = false;
                this.OP.LastAction = new Action(this.OP.Text, OpsText.EActionIds.MENU_ITEM_PRICE_INQUIRY);
            }
            else
            {
                this.TransState = ETransState.AssembleLine;
                this.CS.LineFlags.TF_INVENTORY_INQUIRE = true;
                this.CS.LineFlags.TF_PRICE_INQUIRE = false;
                this.OP.LastAction = new Action(this.OP.Text, OpsText.EActionIds.INVENTORY_INQUIRY);
            }
            return CommandResult.Success;
        }
    }
}
