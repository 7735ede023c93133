// Stand-in for the POS core common printing helpers: the workstation's printer state providers, tip chits and the discount engine's log switch.
using System;
using System.Collections.Generic;
using System.Globalization;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;

namespace Elmetor.PosCore.Common
{
    /// <summary>Asks the user which printer of a group to print to; the choice is returned in the selection.</summary>
    public delegate void RequestPrinterFromGroupHandler(PrinterType printerType, List<DbPrinter> printers, global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID definedPrinter, PrinterGroupSelection selection);

    /// <summary>
    /// The workstation's printers: who gives the state printing depends on (business date, employee) and who
    /// asks the user to pick a printer of a group.
    /// </summary>
    public static class WorkstationPrinters
    {
        private static readonly List<IPrintStateProvider> sProviders = new List<IPrintStateProvider>();

        public static event RequestPrinterFromGroupHandler RequestPrinterFromGroup;

        public static void AddStateProvider(IPrintStateProvider provider)
        {
            lock (sProviders)
            {
                if (provider != null && !sProviders.Contains(provider))
                {
                    sProviders.Add(provider);
                }
            }
        }

        /// <summary>The state printing depends on, as the providers give it in turn (null when none is registered).</summary>
        public static PrinterGroupStateInfo GetState()
        {
            lock (sProviders)
            {
                if (sProviders.Count == 0)
                {
                    return null;
                }
                PrinterGroupStateInfo state = new PrinterGroupStateInfo();
                foreach (IPrintStateProvider provider in sProviders)
                {
                    provider.GetStateInfoForPrinting(state);
                }
                return state;
            }
        }
    }

    /// <summary>
    /// Prints the chit of a tip declared (or edited, or transferred) by an employee.
    /// </summary>
    public static class TipPrinting
    {
        public static void Print(object checkSession, DbEmployee employee, bool direct, decimal amount, DbEmployee declaredBy)
        {
            Print(checkSession, employee, direct, amount, declaredBy, false, null, null);
        }

        public static void Print(object checkSession, DbEmployee employee, bool direct, decimal amount, DbEmployee declaredBy, bool edit, DbEmployee transferTo, decimal? adjustedAmount)
        {
            List<string> lines = new List<string>();
            lines.Add(Name(employee));
            lines.Add((direct ? "Direct" : "Indirect") + (edit ? " (edit)" : string.Empty) + " " + amount.ToString("0.00", CultureInfo.CurrentCulture));
            if (adjustedAmount.HasValue)
            {
                lines.Add(adjustedAmount.Value.ToString("0.00", CultureInfo.CurrentCulture));
            }
            if (declaredBy != null && declaredBy != employee)
            {
                lines.Add(Name(declaredBy));
            }
            if (transferTo != null)
            {
                lines.Add("-> " + Name(transferTo));
            }
            lines.Add(DateTime.Now.ToString("g", CultureInfo.CurrentCulture));
            PrintManager.PrintLines("Chit", lines);
        }

        private static string Name(DbEmployee employee)
        {
            return employee != null && employee.FullName != null ? employee.FullName.ToString() : string.Empty;
        }
    }

    /// <summary>
    /// The discount engine's log switch: setting "DiscountEngineLog".
    /// </summary>
    public static class DELogger
    {
        public static bool LogAny()
        {
            return EGatewayEnvironment.Instance.GetBoolConfigValue("DiscountEngineLog", false);
        }
    }

    /// <summary>
    /// How an automatic discount rule applies.
    /// </summary>
    public enum DiscountAutoRule
    {
        Per_Item
    }
}
