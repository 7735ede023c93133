/*
 * Multiple-selection dialog over a list of option strings, with the chosen positions held by the
 * base class in SelectedIndexes. GetSelectedItems maps those positions onto a list of
 * PrinterTypeData supplied by the caller. That list must therefore be in the same order as the
 * option strings given to the constructor. The Yes and No button labels come from the text table
 * in the request's language.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops
{
    public class OpsPrinterTypeMultipleSelectionRequest : OpsMultipleSelectionDialogRequest, ICommandProcessor
    {
        public OpsPrinterTypeMultipleSelectionRequest(System.Collections.Generic.List<string> optionsList) : base(optionsList)
        {
        }

        /// <summary>
        /// Get selected items.
        /// </summary>
        /// <param name="list">The list.</param>
        public List<PrinterTypeData> GetSelectedItems(List<PrinterTypeData> list)
        {
            List<PrinterTypeData> items = new List<PrinterTypeData>();

            // Returns an empty list unless the dialog succeeded and at least one index was chosen.
            if ((Success) && (SelectedIndexes != null) && (SelectedIndexes.Count > 0))
            {
                foreach (int index in SelectedIndexes)
                {
                    // Stops at the first index beyond the list, so any later indexes are dropped
                    // even if they are in range. For example, indexes [0, 5, 1] over 3 items
                    // return only item 0.
                    if (index >= list.Count)
                    {
                        break;
                    }
                    items.Add(list[index]);
                }
            }

            return items;
        }

        public string YesText
        {
            get
            {
                return this.OpsContext.OpsProcessor.Text.GetString(OpsText.EPromptsIds.ECMYZ3, LanguageId);
            }
        }

        public string NoText
        {
            get
            {
                // The No label reuses the text ID of the cancel dialog button.
                return this.OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(OpsText.EDialogIds.DialogCancel), LanguageId);
            }
        }

    }
}
