/*
 * Lets an authorized employee switch Quebec SRM on or off for each printer. RunCommand lists every
 * printer flagged QuebecSRM with its current disabled state and runs the request. When the
 * employee confirms, it writes back only the printers whose disabled flag changed, poking each
 * changed printer and posting its local option bits. A CommandResultException thrown inside is
 * turned into its result.
 */
namespace Elmetor.Ops.CommandHandlers
{
    #region Using Directives

    using System.Collections.Generic;

    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.Printing;

    using OpsText;

    #endregion Using Directives

    class QuebecSRMControl : CommandHandlerBase
    {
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
            CommandResult result = CommandResult.Success;

            try
            {
                // A refused authorization ends the command as Cancelled before anything is read.
                if (!Checkprivileage())
                {
                    return CommandResult.Cancelled;
                }
                OpsQuebecSRMControlRequest request = new OpsQuebecSRMControlRequest();
                request.TranslatableTitle = new Elmetor.PosCore.Text.TransTextString(ETitlesIds.idTitleQuebecSRMControl, this.OP.Text);
                request.TranslatablePrinterHeader = new Elmetor.PosCore.Text.TransTextString(ETitlesIds.idTitleQuebecSRMPrinterHeader, this.OP.Text);
                request.TranslatableDisableHeader = new Elmetor.PosCore.Text.TransTextString(ETitlesIds.idTitleQuebecSRMDisableHeader, this.OP.Text);
                List<DbPrinter> dbPrinters = DS.ReadPrinters();
                foreach (DbPrinter printer in dbPrinters)
                {
                    if (printer.QuebecSRM)
                    {
                        // Each entry carries the printer's name in the current language, its
                        // current disabled flag and its id, which is later used to match the
                        // returned list back to DbPrinter records.
                        request.PrinterList.Add(new QuebecSRMPrinterList(printer.Name.GetString(OP.CurrentLangId), printer.QuebecSRMDisabled, (int)printer.PrinterID));
                    }
                }

                if (request.PrinterList.Count == 0)
                {
                    // With no SRM printers the request is never shown.
                    return new CommandResult(EErrorIds.noQuebecSRMPrinters);
                }
                else
                {
                    List<QuebecSRMPrinterList> printerList = OP.RunRequest(request);

                    // Only a yes answer applies changes; otherwise the result is Cancelled and no
                    // printer is touched.
                    if (request.Yes)
                    {
                        foreach (DbPrinter printer in dbPrinters)
                        {
                            if (printer.QuebecSRM)
                            {
                                foreach (QuebecSRMPrinterList quebecSRMPrinter in printerList)
                                {
                                    if (quebecSRMPrinter.PrinterId == (int)printer.PrinterID)
                                    {
                                        // Printers whose flag did not change are skipped, so an
                                        // unchanged list posts nothing.
                                        if (printer.QuebecSRMDisabled != quebecSRMPrinter.IsSrmDisabled)
                                        {
                                            printer.QuebecSRMDisabled = quebecSRMPrinter.IsSrmDisabled;

                                            PrintManager.PokePrinter(printer, OP.UwsDef);

                                            // The record is updated and the printer poked before
                                            // the post; LocalOptionBits are sent in string form.
                                            result = Posting.Update.UpdatePrinterLocalOptionBits(
                                                this.OP,
                                                printer.LocalOptionBits.ToString(),
                                                printer.PrinterID,
                                                this.CS);
                                        }
                                        // Stops at the first entry with a matching id.
                                        break;
                                    }
                                }
                                if(result.IsFailed)
                                {
                                    // A failed post ends the loop at once; changes already made to
                                    // earlier printers are not rolled back here.
                                    return result;
                                }
                            }
                        }
                    }
                    else
                    {
                        result = CommandResult.Cancelled;
                    }
                }
            }

            catch (CommandResultException crex)
            {
                result = crex.CmdResult;
            }

            return result;
        }

        private bool Checkprivileage()
        {
            // Checks the employee against the AccessQuebecSRMEnablingControls privilege through
            // CheckEmployeeTransAuth.
            return OP.CheckEmployeeTransAuth(TransactionPrivileges.AccessQuebecSRMEnablingControls, EAuthorizationIds.AccessQuebecSRMEnablingControls);
        }
    }
}
