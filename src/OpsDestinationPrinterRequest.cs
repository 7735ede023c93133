/*
 * Builds a dialog for choosing the destination printer of a given printer type. The constructor
 * turns the supplied printers into selection entries, preselects the entry whose ID matches the
 * defined printer, and builds the title and prompt from translated text. The caller's
 * PrinterGroupSelection object is the channel back to the caller. On every command, ProcessCommand
 * writes the chosen printer into it, or the defined printer read from the data store when there is
 * no usable selection. OK and Cancel then set SaveAsDefault and close the request, and any other
 * command goes to common handling.
 */
using System;
using System.Collections.Generic;
using Elmetor.Ops.Input;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
     public class OpsDestinationPrinterRequest : OpsSelectionRequest, ICommandProcessor
    {

        /// <summary>
        /// OK button label, looked up in the request's language on each read rather than cached.
        /// </summary>
        public string OkText
        {
            get
            {
                return this.OpsContext.OpsProcessor.Text.GetString(OpsText.EPromptsIds.ECMDestinationPromptLabel, LanguageId);
            }
        }

        public string CancelText
        {
            get
            {
                return this.OpsContext.OpsProcessor.Text.GetString(OpsText.EPromptsIds.ECMCancel, LanguageId);
            }
        }

        public PrinterType PrinterType;
        public PrinterID DefinedPrinter;
        /// <summary>
        /// Shared with the caller: ProcessCommand writes DefaultPrinter and SaveAsDefault here, and
        /// this is how the dialog's result gets out.
        /// </summary>
        public PrinterGroupSelection Data;

        
        public OpsDestinationPrinterRequest(TranslatedText tt, PrinterType printerType, List<DbPrinter> printers, PrinterID definedPrinter, PrinterGroupSelection data)
        {
            this.PrinterType = printerType;
            this.DefinedPrinter = definedPrinter;
            this.Data = data;
            this.TranslatableTitle = new TransTextString(OpsText.EPromptsIds.ECMPrintDestination, tt);
            string dialogInfo = tt.GetString(OpsText.EPromptsIds.ECMDestinationPrompt, LanguageId);
            // The lookup key is the enum member name plus the suffix "PrinterType", looked up in
            // the "EPromptsIds" section. For example, a member named Foo gives the key
            // "FooPrinterType".
            string printerTypeName = System.Enum.GetName(typeof(PrinterType), printerType) + "PrinterType";
            printerTypeName = tt.GetString("EPromptsIds", printerTypeName);
            this.TranslatablePrompt = new FixedString(dialogInfo + " " + printerTypeName);

            this.ShowNumericButtons = false;
            this.DontDoSelectionValidation = true;

            // Stays 0 when no printer matches definedPrinter, so the first entry is preselected.
            // If several printers match, the last match wins.
            int selectedIndex = 0;
            for (int i = 0; i < printers.Count; i++)
            {
                SelectionRequestEntry entry = new SelectionRequestEntry();
                entry.Data = printers[i];
                // ProcessCommand treats only an ID above zero as a real choice, so a printer with
                // ID 0 falls back to the defined printer.
                entry.ID = (int)printers[i].PrinterID;
                entry.Name = printers[i].Name;
                entry.Number = printers[i].ObjectNumber;
                entry.OpsRequest = this;
                if (printers[i].PrinterID == definedPrinter)
                {
                    selectedIndex = i;
                }
                this.Entries.Add(entry);
            }

            // With an empty printer list no entry is preselected, and indexing Entries[0] is
            // avoided.
            if (this.Entries.Count > 0)
            {
                this.SelectedEntry = this.Entries[selectedIndex];
                this.SelectedEntry.IsSelected = true;
            }
        }

        #region ICommandProcessor Members

        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            CommandResult result = CommandResult.Success;
            // This runs before the command is examined, so DefaultPrinter is refreshed on every
            // command, including ones passed to common handling.
            if (SelectedEntry != null && SelectedEntry.ID > 0)
            {
                this.Data.DefaultPrinter = (DbPrinter)SelectedEntry.Data;
            }
            else
            {
                this.Data.DefaultPrinter = OpsContext.DataStore.ReadPrinterByID(DefinedPrinter);
            }

            // OK and Cancel both close the request and return Success. The caller can tell them
            // apart only through Data.SaveAsDefault.
            if (command.Command == OpsCommandType.DialogCancel)
            {
                Data.SaveAsDefault = false;
                OpsContext.CloseCurrentRequest();
                return result;
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                Data.SaveAsDefault = true;
                OpsContext.CloseCurrentRequest();
                return result;
            }
            else
            {
                // Any other command leaves the request open. DefaultPrinter has already been
                // updated above.
                HandleCommonCommands(command);
            }


            return result;
        }

        #endregion
    }
}
