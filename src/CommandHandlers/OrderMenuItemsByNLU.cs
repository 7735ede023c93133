/*
 * Orders several menu items by number lookup in one command. It finds a lookup group index and
 * collects one or more lookup numbers. It then maps each number to a menu item and orders it
 * through MenuItemOrderer, one after another. Typed keyboard input yields a single number;
 * otherwise an enhanced number lookup search list lets the user pick several entries. A mapping
 * failure for any number returns at once, and the numbers after it are not reached.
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
    /// Used to Order multiple Menu Items
    /// </summary>
    internal class OrderMenuItemsByNLU : OrderMenuItem
    {
        protected override CommandResult RunCommand()
        {
            var log = new CLogger("MenuItemsOrderByNlu");

            int nluGroupIndex;
            var result = this.GetMiNluGroupIndex(out nluGroupIndex);
            if (result.IsFailed)
            {
                return result;
            }

            List<long> nluNumber;
            result = this.GetMiNluNumber(nluGroupIndex, out nluNumber);
            if (result.IsFailed)
            {
                return result;
            }

            // Numbers are handled in list order: for picks [12, 40], number 12 is mapped and
            // ordered before 40. The value returned after the loop is the result of ordering the
            // last number.
            foreach (var nluNum in nluNumber)
            {
                int menuItemNumber;
                result = this.GetMiObjectNumber(nluGroupIndex, nluNum, out menuItemNumber);
                if (result.IsFailed)
                {
                    return result;
                }

                this.OP.FilterMI = null;
                log = new CLogger("Order Menu Items");
                var num = new MenuItemNumberParameters(menuItemNumber);
                result = MenuItemOrderer.OrderByMenuItemNum(this, num);
            }

            log.End(result);
            return result;
        }

        /// <summary>
        /// The list starts empty, so an invalid typed number, an empty search list or a cancelled
        /// pick returns with no numbers in it.
        /// </summary>
        private CommandResult GetMiNluNumber(int nluGroupIndex, out List<long> nluNumber)
        {
            long number = 0;
            nluNumber = new List<long>();

            if (!this.KeyboardData.IsEmpty)
            {
                // Same rule as for a single item: a whole number from 1 to 99999999999999. The
                // buffer is cleared whether or not the read succeeds, and a valid number becomes
                // the only list entry.
                if (!this.KeyboardData.Read(out number, 1, 99999999999999L, this.OP.OpsNumberFormatInfo))
                {
                    this.KeyboardData.Clear();
                    return this.KeyboardData.LastReadResult;
                }

                this.KeyboardData.Clear();
                nluNumber.Add(number);
                return CommandResult.Success;
            }

            string groupDesc = string.Empty;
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
            // This is the one setting that differs from the single-item search. The picks are then
            // read from SelectedEntries instead of only SelectedEntry.
            request.IsEnhancedNLU = true;
            var itemList = this.GetMenuItemList().Values;
            request.isFilter = this.filterMi != null;
            var parm = this.CS.RvcParm.Format;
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

            if (request.Entries.Count == 0)
            {
                return new CommandResult(OpsText.EErrorIds.DATA_NOT_FOUND);
            }

            this.OP.RunRequest(request, "OpsNluSearchRequest");

            // An empty SelectedEntries falls back to the single SelectedEntry, and having neither
            // counts as a cancel. When SelectedEntries has items, SelectedEntry is not read.
            if (request.SelectedEntries.Count == 0)
            {
                if (request.SelectedEntry == null)
                {
                    return CommandResult.Cancelled;
                }

                nluNumber.Add(request.SelectedEntry.Number);
            }

            // Adds each multi-selected number in the collection's value order. After the fallback
            // above, this loop finds nothing to add.
            foreach (var items in request.SelectedEntries.Values)
            {
                nluNumber.Add(items.Number);
            }

            return CommandResult.Success;
        }
    }
}
