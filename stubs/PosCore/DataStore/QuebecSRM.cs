// Stand-in for the Quebec sales recording module (SRM) of a printer: a guest check printed on a printer that carries
// the module (and has it enabled) with Quebec SRM on for the property is recorded, one line each, in Fiscal/SRM.txt;
// the module answers with the transaction's sequence number (one more than the transactions it has recorded).
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class QuebecSRM
    {
        private static readonly object sLock = new object();

        /// <summary>
        /// Sends the guest check of a print job to the SRM of the job's printer, when it has one: the transaction is
        /// recorded, the job marked as a fiscal document, its sequence number printed and kept on the check as an SRM
        /// reference, and the results kept in ACTUAL_SRM_DATA. Returns the sequence number (0: nothing recorded).
        /// </summary>
        internal static int Record(global::Elmetor.PosCore.Printing.PrintDefinitions defs, global::Elmetor.PosCore.DataStore.DbRecords.GuestCheckPrintParameters parameters, global::Elmetor.PosCore.Printing.PrintJob job)
        {
            GuestCheck check = defs.Check;
            if (check == null || check.IsWasteActive || defs.PropertyParameter == null || defs.PropertyParameter.General == null
                || !defs.PropertyParameter.General.EnableQuebecSRM)
            {
                return 0;
            }
            DbPrinter printer = job.Printers.Select(p => p.Printer).FirstOrDefault(p => p != null && p.QuebecSRM && !p.QuebecSRMDisabled);
            if (printer == null)
            {
                return 0;
            }

            string paymentMode = string.Join("+", check.Detail.GetTenderMediaList().Where(t => !t.Void).Select(t => Convert.ToString(t.Name)).Distinct());
            string server = defs.Employee != null ? defs.Employee.FullName : string.Empty;
            string table = check.DiningTableNum != 0 ? check.DiningTableNum.ToString(CultureInfo.InvariantCulture) : string.Empty;
            bool reprint = parameters.Reprint || check.ClosedCheckReprint;
            int sequence;
            lock (sLock)
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fiscal");
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, "SRM.txt");
                sequence = (File.Exists(file) ? File.ReadAllLines(file).Length : 0) + 1;
                string line = string.Join("\t", new string[]
                {
                    sequence.ToString("D6", CultureInfo.InvariantCulture),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    Convert.ToString(printer.Name),
                    "Check " + check.CheckNumber,
                    server,
                    table,
                    paymentMode,
                    Amount(check.Subtotal),
                    Amount(check.Tax),
                    Amount(check.Subtotal + check.Tax),
                    reprint ? "Reprint" : string.Empty,
                    parameters.Duplicata ? "Duplicata" : string.Empty,
                });
                File.AppendAllText(file, line + Environment.NewLine);
            }
            Console.WriteLine("SRM " + Convert.ToString(printer.Name) + ": transaction " + sequence + " check " + check.CheckNumber);

            ACTUAL_SRM_DATA = new SRM_Print_Results(null, null, null, null, server, table, paymentMode, null, null, null,
                Amount(check.Subtotal), Amount(check.Tax), null, Amount(check.Subtotal + check.Tax));
            job.QuebecFiscalDocument = true;
            job.PrintData.Lines.Add("SRM " + sequence.ToString("D6", CultureInfo.InvariantCulture));

            // The check keeps its SRM references as one list: the latest one it has, with this transaction added.
            ListOfQuebecSRMReferences references = new ListOfQuebecSRMReferences();
            foreach (DbExtensibilityDataDetail ext in check.Detail.GetReverseExtensibilityList())
            {
                if (ListOfQuebecSRMReferences.EqualsExtensibilityAppName(ext.ExtensibilityAppName))
                {
                    ListOfQuebecSRMReferences kept = ListOfQuebecSRMReferences.FromExtensibility(ext);
                    if (kept.ExtTime > references.ExtTime)
                    {
                        references = kept;
                    }
                }
            }
            references.References.Add(sequence.ToString("D6", CultureInfo.InvariantCulture));
            references.ExtTime = DateTime.Now;
            check.AddNewExtensibilityData(null, references.ToExtensibility());
            return sequence;
        }

        /// <summary>An amount signed, in the fixed width the SRM results show (e.g. +000021.00).</summary>
        private static string Amount(decimal amount)
        {
            return (amount < 0 ? "-" : "+") + Math.Abs(amount).ToString("000000.00", CultureInfo.InvariantCulture);
        }
    }
}
