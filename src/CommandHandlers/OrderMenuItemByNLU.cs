/*
 * Orders one menu item by number lookup. It finds a lookup group index, then a lookup number, maps
 * the pair to a menu item number and passes that to MenuItemOrderer. The lookup number comes from
 * pending keyboard input when there is any. Otherwise the user picks it from a search list of the
 * group's menu items, sorted by the revenue center's help sort setting. Each step returns its
 * result as soon as that result reports failure, so ordering runs only after all three steps pass.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using System.Collections.Generic;
    using System.Linq;
    using Elmetor.Ops.Input;
    using Elmetor.Ops.Operations;
    using Elmetor.Ops.OpsText;
    using Elmetor.Ops.State;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.Text;

    /// <summary>
    /// Used to Order a Menu Item using Number Lookup
    /// </summary>
    internal class OrderMenuItemByNLU : OrderMenuItem
    {
        /// <summary>
        /// This Command
        /// </summary>
        protected override CommandResult RunCommand()
        {
            var log = new CLogger("MenuItemOrderByNlu");

            int nluGroupIndex;
            var result = this.GetMiNluGroupIndex(out nluGroupIndex);
            if (result.IsFailed)
            {
                return result;
            }

            long nluNumber;
            result = this.GetMiNluNumber(nluGroupIndex, out nluNumber);
            if (result.IsFailed)
            {
                return result;
            }

            int menuItemNumber;
            result = this.GetMiObjectNumber(nluGroupIndex, nluNumber, out menuItemNumber);
            if (result.IsFailed)
            {
                return result;
            }

            this.OP.FilterMI = null;
            log = new CLogger("Order Menu Item");
            var num = new MenuItemNumberParameters(menuItemNumber);
            result = MenuItemOrderer.OrderByMenuItemNum(this, num);

            log.End(result);
            return result;
        }

        /// <summary>
        /// Sets nluNumber to 0 first, so an invalid typed number, an empty list or a cancelled pick
        /// all leave it at 0.
        /// </summary>
        private CommandResult GetMiNluNumber(int nluGroupIndex, out long nluNumber)
        {
            nluNumber = 0;

            if (!this.KeyboardData.IsEmpty)
            {
                // Typed input must be a whole number from 1 to 99999999999999. The keyboard buffer
                // is cleared on both outcomes so the text does not carry into a later command.
                if (!this.KeyboardData.Read(out nluNumber, 1, 99999999999999L, this.OP.OpsNumberFormatInfo))
                {
                    this.KeyboardData.Clear();
                    return this.KeyboardData.LastReadResult;
                }

                this.KeyboardData.Clear();
                return CommandResult.Success;
            }

            string groupDesc = string.Empty;
            // The group's name in the current language becomes the list title; it stays empty when
            // no lookup has this index. SingleOrDefault throws if several lookups share the index.
            var nluList = this.DS.ReadAllNumberLookups((int)this.OP.CurrentWsRvcId);
            if (nluList != null)
            {
                DbNumberLookup nlu = nluList.SingleOrDefault(n => n.NluIndex == nluGroupIndex);
                if (nlu != null)
                {
                    groupDesc = nlu.GetName().GetString(this.OP.CurrentLangId);
                }
            }

            ITranslatableString formatter = new TranslatableFormatter(OpsText.ETitlesIds.MENU_ITEM_LIST, this.OP.Text, groupDesc);
            ITranslatableString prompt = new TransTextString(OpsText.EPromptsIds.ITEM_NUMBER, this.OP.Text);

            var request = new SearchRequest(new Dictionary<long, SelectionRequestEntry>());
            request.Init(formatter, prompt);

            var itemList = this.GetMenuItemList().Values;
            request.isFilter = this.filterMi != null;
            var parm = this.CS.RvcParm.Format;
            // HelpSort 1 sorts by Name1 in the current language and 2 by lookup number; any other
            // value keeps the list's existing order.
            if (parm.HelpSort == 1)
            {
                    // Alpha
                itemList = itemList.OrderBy(mi => mi.Name1.GetString(this.CS.CurrentLangId)).ToList();
            }
            else if (parm.HelpSort == 2)
            {
                    // Numeric
                itemList = itemList.OrderBy(mi => mi.NluNumber).ToList();
            }

            if (itemList != null && itemList.Count() != 0)
            {
                this.FilterByNluGroupIndex(request, itemList, nluGroupIndex);
            }

            // An empty list, for example when no item belongs to the group, fails with
            // DATA_NOT_FOUND before any selection is shown.
            if (request.Entries.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.DATA_NOT_FOUND);
            }

            this.OP.RunRequest(request, "OpsNluSearchRequest");
            // A null selection means the user backed out, and RunCommand then returns Cancelled
            // without ordering anything.
            if (request.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }

            nluNumber = request.SelectedEntry.Number;
            return CommandResult.Success;
        }
    }
}
