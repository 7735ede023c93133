/*
 * Orders a menu item by SKU number, taken from a number typed in advance or else from a numeric
 * prompt. When RvcParm enables SKU check digits, the number must fit in six digits and pass a
 * checksum before it is used. Ordering goes through the shared menu item orderer with the number
 * marked as a SKU and as manually entered. The return flag is cleared after the command.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using Elmetor.Ops.Input;
    using Elmetor.Ops.Operations;
    using Elmetor.Ops.State;
    using Elmetor.PosCore.Common;

    internal class MenuItemSku : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee() { return false; }
        protected override bool AllowedWithNoTransaction() { return true; }
        protected override bool RequiresUIUpdate() { return true; }
        protected override CommandResult AllowCommand() { return MenuItemAllowCommand(); }
        
        protected override void PostCommand()
        {
            this.CS.TF_RETURN = false;
        }

        protected override CommandResult RunCommand()
        {
            int menuItemNumber;

            if (!this.KeyboardData.IsEmpty)
            {
                // Typed input must lie in 1 to 999999999. A bad entry is discarded and its read
                // error is returned.
                if (!this.KeyboardData.Read(out menuItemNumber, 1, 999999999, this.OP.OpsNumberFormatInfo))
                {
                    this.KeyboardData.Clear();
                    return this.KeyboardData.LastReadResult;
                }

                this.KeyboardData.Clear(); // only use this value once
            }
            else
            {
                var req = new NumericRequest();
                req.Init(this.OP.Text, OpsText.ETitlesIds.MENU_ITEM_INPUT, OpsText.EPromptsIds.INPUT_SKU, 0);

                // RunRequest returning false cancels the command without ordering.
                if (!this.OP.RunRequest(req))
                {
                    return CommandResult.Cancelled;
                }

                menuItemNumber = (int)req.Value;
            }
            if (this.CS.RvcParm.General.EnableSkuCheckDigit)
            {
                // The check digit test works on six digits, so larger numbers are rejected. For
                // example, 1234 is padded to 001234 and checked with the pattern 212121 and
                // modulus 10.
                if (menuItemNumber > 999999)
                {
                    return new CommandResult(OpsText.EErrorIds.MENUITEM_NOT_ALLOWED_ON_CHECK);
                }
                if (!MathUtils.ModuloAccountChecksum(menuItemNumber.ToString("000000"), "212121", 10, true))
                {
                    return new CommandResult(OpsText.EErrorIds.MENUITEM_NOT_ALLOWED_ON_CHECK);
                }
            }
            var numberParameters = new MenuItemNumberParameters(menuItemNumber);
            numberParameters.IsSku = true;
            numberParameters.NluNumber = menuItemNumber;
            numberParameters.ManuallyEntered = true;
            var perfLog = new CLogger("Menu Item by SKU");
            var result = MenuItemOrderer.OrderByMenuItemNum(this, numberParameters);
            perfLog.End(result);
            return result;
        }
    }
}
