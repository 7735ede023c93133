/*
 * Development command that queues test print jobs to the workstation's guest check printer, its
 * report printer, or both. RunCommand first refreshes the static settings in staticCmdDevBillData
 * from client registry values. It then builds up to two jobs through CreateTestPrintJob and
 * submits them unsupervised. A static Iteration counter numbers the jobs across runs.
 */
using System;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;
using SimphonyUtilities.Common;
using PosPrinterData = Elmetor.PosCore.Extensibility.Printing.PosPrinterData;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// These values are the defaults for the registry reads. Each run overwrites them with what was
    /// read, so a value read once becomes the default for later runs.
    /// </summary>
    class staticCmdDevBillData
    {
        public static int testToRun = 1;
        public static int numLinesToPrint = 100;
        public static int numColsToPrint = 40;
    }


    /// <summary>
    /// Places a set of print jobs on the print queue. A print job is a set of lines to be printed, where each line 
    /// may have a different alignment (left, center or right), size, and attribute (normal, bold, underline).
    /// </summary>

    class CmdDevBill : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee() { return true; }
        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;           
        }
        
        static int Iteration = 1;

        protected override CommandResult RunCommand()
        {
            // Parameter settings - if not in the registry, uses default values

            staticCmdDevBillData.testToRun = RegistryUtils.GetPosClientIntValue(RegistryKeyConstants.PRINT_TEST, staticCmdDevBillData.testToRun);
            staticCmdDevBillData.numLinesToPrint = RegistryUtils.GetPosClientIntValue(RegistryKeyConstants.NUM_LINES_TO_PRINT, staticCmdDevBillData.numLinesToPrint);
            staticCmdDevBillData.numColsToPrint = RegistryUtils.GetPosClientIntValue(RegistryKeyConstants.NUM_COLS_TO_PRINT, staticCmdDevBillData.numColsToPrint);

            DbPrinter gcPrinter = OP.DataStore.ReadPrinterByID(OP.UwsDef.Printers.GuestCheckPrinterId());
            DbPrinter rptPrinter = OP.DataStore.ReadPrinterByID(OP.UwsDef.Printers.ReportPrinterId());

            // Create print jobs
            PrintGeneric printJob1 = null;
            PrintGeneric printJob2 = null;

            // testToRun 1 prints only the numeric job on the guest check printer, 2 only the
            // alphabetic job on the report printer, and 3 both. Any other value submits nothing.
            if (staticCmdDevBillData.testToRun == 1 || staticCmdDevBillData.testToRun == 3)
            {
                printJob1 = CreateTestPrintJob(gcPrinter, "IDN ID1", true, staticCmdDevBillData.numLinesToPrint, staticCmdDevBillData.numColsToPrint);
            }
            if (staticCmdDevBillData.testToRun == 2 || staticCmdDevBillData.testToRun == 3)
            {
                printJob2 = CreateTestPrintJob(rptPrinter, "IDN ID2", false, staticCmdDevBillData.numLinesToPrint, staticCmdDevBillData.numColsToPrint);
            }

            // Submit print jobs
            if (printJob1 != null)
            {
                PrintManager.SubmitUnsupervisedJob(printJob1, false);
            }
            if (printJob2 != null)
            {
                PrintManager.SubmitUnsupervisedJob(printJob2, false);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Both strings are 40 characters, matching the default column count. Each body line is the
        /// first lineLength characters of one of them.
        /// </summary>
        string numericData = "1234567890123456789012345678901234567890";
        string alphaData = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMN";

        /// <summary>
        /// Builds a header with the title and iteration, the current time, numLines identical body
        /// lines and a closing line. Iteration increases only in the closing line. So with
        /// testToRun 3 the first job is headed "IDN ID1 1" and the second "IDN ID2 2".
        /// </summary>
        private PrintGeneric CreateTestPrintJob(DbPrinter printer, string title, bool numericText, int numLines, int lineLength)
        {
            // Create new print job
            PrintGeneric printJob = new PrintGeneric(printer, null, OP.UwsDef, 1, "Test Print");

            // Add print lines
            printJob.Add(string.Format("{0} {1}", title, Iteration),
                PosPrinterData.TextAttribute.Default,
                PosPrinterData.TextAlignment.Center,
                PosPrinterData.TextSize.DoubleWidthTall);

            printJob.Add(DateTime.Now.ToString(),
                PosPrinterData.TextAttribute.Default,
                PosPrinterData.TextAlignment.Center,
                PosPrinterData.TextSize.Normal);

            string data;
            if (numericText)
            {
                data = numericData.Substring(0, lineLength);
            }
            else
            {
                data = alphaData.Substring(0, lineLength);
            }

            for (int i = 1; i <= numLines; i++)
            {
                printJob.Add(data,
                    PosPrinterData.TextAttribute.Default,
                    PosPrinterData.TextAlignment.Left,
                    PosPrinterData.TextSize.Normal);
            }

            printJob.Add(string.Format("{0} {1} - done", title, Iteration++),
                PosPrinterData.TextAttribute.Default,
                PosPrinterData.TextAlignment.Center,
                PosPrinterData.TextSize.DoubleWidthTall);

            // Return new print job
            return printJob;
        }
    }
}
