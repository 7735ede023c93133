/*
 * Finds Bluetooth roll printers on this workstation's service host whose configuration string is
 * missing or incomplete. If any exist, it pushes a SelectPrinter operation over that list;
 * otherwise it returns an error.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops;
using Elmetor.Ops.Operations.PrintingDiscovery;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.CommandHandlers
{
    class SelectPrinters : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }
        
        // Allow the "selectPrinters" command always
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }
        
        protected override CommandResult RunCommand()
        {
            // get a list of all printers
            List<DbPrinter> printers = DS.ReadPrinters();

            List<DbPrinter> invalidPrinters = new List<DbPrinter>();
            
            // Only printers hosted on this workstation's service host that use this one connection
            // string are examined; the stored string is lowercased before the comparison.
            foreach (DbPrinter printer in printers)
            {
                // check each printer attached to you
                if (printer.ServiceHost != null &&
                    printer.ServiceHost.ServiceHostID == OP.UwsDef.ServiceHostID &&
                    !string.IsNullOrEmpty(printer.ConnectionString) &&
                    printer.ConnectionString.ToLower() == "elmetor.devices.rollprinter.epson.bluetooth")
                {
                    // is it marked invalid?
                    if (string.IsNullOrEmpty(printer.ConfigurationString))
                    {
                        // An empty configuration string counts as invalid.
                        invalidPrinters.Add(printer);
                    }
                    else
                    {
                        // A configuration is valid only when it has at least two comma-separated
                        // fields and the first two are non-empty: "a,b" passes, while "a", ",b"
                        // and "a," are listed as invalid.
                        string[] parts = printer.ConfigurationString.Split(new char[] { ',' });
                        if (parts.Length < 2 || parts[0].Length < 1 || parts[1].Length < 1)
                        {
                            invalidPrinters.Add(printer);
                        }
                    }
                }
            }

            // With nothing to fix, the command fails instead of showing an empty selection.
            if (invalidPrinters.Count < 1)
                return new CommandResult(EErrorIds.NoInvalidPrintersAvailable);

            // if there are some, then push the select operation onto the stack
            SelectPrinter operation = new SelectPrinter(OP, invalidPrinters);
            // The operation receives the invalid printers as its list.
            OP.PushStackableRequest(operation);

            return CommandResult.Success;
        }
    }
}
