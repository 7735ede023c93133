/*
 * Lets a signed-in employee choose, for one or more printer types, which printer becomes that
 * type's default destination. RunCommand builds one caption per printer type from the operator's
 * defaults, adding the current destination when one can be found. With a single type it goes
 * straight to choosing a printer; otherwise the operator first picks the types. SelectPrinter
 * lists a "no default" entry plus the group printers for those types, and
 * UpdateDefaultPrinterDestination writes the chosen printer ID into each selected type's data. The
 * stateInfo field is filled in RunCommand and used again when saving, so the save step relies on
 * RunCommand having run first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    class ChangeDefaultPrinterDestination : CommandHandlerBase
    {
        /// <summary>
        /// Filled from the current printing state in RunCommand and passed back to
        /// ChangeTypesDefaultPrinter when saving, so lookup and save use the same state.
        /// </summary>
        PrinterGroupStateInfo stateInfo;

        protected override bool AllowedWithNoEmployee() { return false; }

        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {

            if ((CS == null) || (CS.EmplSession == null))
            {
                return new CommandResult(EErrorIds.MustSelectAnEmployee);
            }


            List<string> printerCaptions = new List<string>();

            stateInfo = new PrinterGroupStateInfo();
            OP.GetStateInfoForPrinting(stateInfo);
            // Captions are added in the same order as these entries, so caption i always describes
            // entries[i]; the selection request maps the chosen captions back through this list.
            List<PrinterTypeData> entries = OP.UwsDef.Printers.PrinterDefaultsByOperator(stateInfo, false);
            foreach (PrinterTypeData entry in entries)
            {
                PosCore.DataStore.DbRecords.DbPrinter selPrinter = null;
                // A stored default with a positive printer ID is read from the data store;
                // otherwise the type's defined printer is used, and if that is null the caption
                // has no destination line.
                if (entry.IsDefault && (int)entry.PrinterID > 0)
                {
                    selPrinter = OP.DataStore.ReadPrinterByID(entry.PrinterID);
                }
                else
                {
                    selPrinter = OP.UwsDef.Printers.GetDefinedPrinterForType(entry.PrinterType);
                }
                // The text key is the enum member name plus "PrinterType"; for example, a member
                // named Check gives the key "CheckPrinterType", which is looked up in the
                // EPromptsIds text.
                string capture = Enum.GetName(typeof(PrinterType), entry.PrinterType) + "PrinterType";
                capture = OP.Text.GetString("EPromptsIds", capture);
                if (null != selPrinter)
                {
                    // The destination goes on a second line, giving "<type caption>", a newline,
                    // then "<Destination text>: <printer name>".
                    capture = capture + Environment.NewLine + OP.Text.GetString(EPromptsIds.Destination) + ": " + selPrinter.Name;
                }

                printerCaptions.Add(capture);
            }


            // A count of zero does not take this branch; it falls to the multiple-selection
            // request with an empty caption list.
            if (printerCaptions.Count == 1)
            {
                // Just jump to selecting the printer.
                return SelectPrinter(new List<PrinterTypeData> { entries[0] });
            }
            else
            {
                OpsPrinterTypeMultipleSelectionRequest request = new OpsPrinterTypeMultipleSelectionRequest(printerCaptions);
                request.OpsContext = this.OP.OpsContext;
                request.InitTransText(OP.Text, EPromptsIds.ChangeDefaultPrinterDestination, EPromptsIds.SelectPrinter);
                if (OP.RunRequest(request))
                {
                    // An empty selection, or a request that is backed out of, ends as Cancelled.
                    List<PrinterTypeData> selEntries = request.GetSelectedItems(entries);
                    if (selEntries.Count > 0)
                    {
                        return SelectPrinter(selEntries);
                    }
                }
            }

            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Every entry, including the "no default" one, carries the same selEntries list as its
        /// data, so whichever entry is picked, the update step receives the printer types to
        /// change.
        /// </summary>
        private CommandResult SelectPrinter(List<PrinterTypeData> selEntries)
        {
            //now, select the printer group for the selected printer type
            SelectionRequest groupPrinterRequest = new SelectionRequest();
            groupPrinterRequest.Title = new TransTextString(EPromptsIds.ChangeDefaultPrinter, OP.Text);
            groupPrinterRequest.Prompt = new TransTextString(EPromptsIds.SelectPrinterGroup, OP.Text);

            SelectionRequestEntry entry = new SelectionRequestEntry();
            groupPrinterRequest.ShowNumericButtons = false;
            // This entry has ID 0, which the update step turns into IsDefault false, clearing the
            // stored default for each selected type.
            groupPrinterRequest.Add(0, new TransTextString(EPromptsIds.NoDefaultsPrinterRecommendation, OP.Text), 0, selEntries);

            List<DbPrinter> printersForTypes = OP.UwsDef.Printers.GetGroupPrintersForTypes(selEntries);
            foreach (DbPrinter printer in printersForTypes)
            {
                entry = new SelectionRequestEntry();
                // The entry ID is the printer ID that UpdateDefaultPrinterDestination reads back
                // as selEntry.ID; the printer's object number is the entry number.
                groupPrinterRequest.Add(printer.ObjectNumber, printer.Name, (int)printer.PrinterID, selEntries);
            }

            if (OP.RunRequest(groupPrinterRequest))
            {
                return UpdateDefaultPrinterDestination(groupPrinterRequest.SelectedEntry);
            }

            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Sets each listed type's PrinterID to the entry ID and marks it as having a default only
        /// when that ID is positive, then saves it with the state captured in RunCommand. For
        /// example, picking a printer with ID 7 gives PrinterID 7 and IsDefault true, while the
        /// first entry gives 0 and false.
        /// </summary>
        CommandResult UpdateDefaultPrinterDestination(SelectionRequestEntry selEntry)
        {
            // A null entry, or data that is not a printer type list, returns Cancelled and changes
            // nothing.
            if (null != selEntry && (selEntry.Data is List<PrinterTypeData>))
            {
                foreach (PrinterTypeData ptd in selEntry.Data as List<PrinterTypeData>)
                {
                    ptd.PrinterID = new PrinterID((int)selEntry.ID);
                    ptd.IsDefault = (int)ptd.PrinterID > 0;
                    OP.UwsDef.Printers.ChangeTypesDefaultPrinter(ptd, stateInfo);
                }

                return CommandResult.Success;
            }

            return CommandResult.Cancelled;
        }
    }
}
