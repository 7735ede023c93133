/*
 * Reprints an employee's timecard. The command is refused while the timeclock is disabled, and it
 * can run with no employee signed in and no transaction open. RunCommand asks the offline state
 * whether a new operation may start, then prompts for the employee and authorization through
 * LaborSupport. It builds the timecard report as text lines for that employee and hands them to
 * PrintTimecards. PrintTimecards sends the lines to the timecard printer as one unsupervised job,
 * with a backup printer attached.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Printing.PosPrinterData;
using Elmetor.PosCore.Printing;
using Elmetor.Ops.Reports;
using Elmetor.Ops.Operations.Reports;


namespace Elmetor.Ops.CommandHandlers
{
    class PrintTimecard : CommandHandlerBase
    {
        /// <summary>
        /// Both overrides return true so the command also works from an idle workstation, before
        /// any sign-in or check.
        /// </summary>
        protected override bool AllowedWithNoEmployee() { return true; }
        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            // When the timeclock is off, AllowCommand returns TIMECLOCK_DISABLED and RunCommand is
            // never reached.
            if(!CS.PropertyParm.Timeclock.TimeClockEnabled)
            {
                return new CommandResult(EErrorIds.TIMECLOCK_DISABLED);
            }
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            this.OpsProcessor.OfflineState.DoNagMessage(this);
            // DoNagMessage runs first; a failed IsNewOperationAllowed result then ends the command
            // before any prompt appears.
            CommandResult result = this.OpsProcessor.OfflineState.IsNewOperationAllowed(this);

            if (result.IsFailed)
                return result;

            CLogger log = new CLogger("Reprint Timecard");
            Elmetor.Ops.Operations.LaborSupport labor = new Elmetor.Ops.Operations.LaborSupport(OP, KeyboardData, log);

            //Prompt for employee and authorization
            long empobj = 0;
            // empobj starts at 0 and is filled through ref by the prompt; it is used only when the
            // prompt returns success, otherwise that result is passed straight back.
            CommandResult cmdResult = labor.PrintTimecardPromptEmployeeAndAuth(ref empobj);
            if (!cmdResult.IsSuccess)
            {
                return cmdResult;
            }
            //Generate report with Timecard sections
            OP.ReportHandler.SetOpsProcessor(this.OP);
            // The report handler gets the processor before the timecard definition is read;
            // ReportBase uses that definition to render the employee's sections as an array of
            // text lines.
            ReportDefinition reportDef = OP.ReportHandler.GetTimecardReportDef();
            ReportBase reportBase = new ReportBase(OP, reportDef);
            string[] output = reportBase.GetPrintTimeCardOutput(empobj);
            
            // A null or empty array means there is nothing to print, so TIMECLOCK_DATA_UNAVAILABLE
            // is returned and no printer is touched.
            if (output == null || output.Length == 0)
            {
                return new CommandResult(EErrorIds.TIMECLOCK_DATA_UNAVAILABLE);
            }
            //Print Timecards on printer
            return PrintTimecards(output);      
        }
        private CommandResult PrintTimecards(string[] output)
        {
            // Only the timecard printer is required: if its record is not found the command fails,
            // while the backup printer record is passed on without any check.
            DbPrinter printer = OP.DataStore.ReadPrinterByID(OP.UwsDef.Printers.TimeCardPrinterId());
            if (printer == null)
            {
                return new CommandResult(EErrorIds.NO_PRINTER_AVAILABLE);
            }
            DbPrinter backupPrinter = OP.DataStore.ReadPrinterByID(OP.UwsDef.Printers.BackupPrinterId());
            PrintGeneric printJob = new PrintGeneric(OP.DataStore, printer, backupPrinter, OP.UwsDef, OP.CurrentLangId, "Print timecard");
            // Every line goes in as a single left-aligned, normal-size block with no attributes,
            // followed by a full cut; Success is returned right after submission, without looking
            // at any print outcome.
            printJob.Add(output, PosPrinterData.TextAttribute.None, PosPrinterData.TextAlignment.Left, PosPrinterData.TextSize.Normal);
            printJob.BAddFullCut = true;
            PrintManager.SubmitUnsupervisedJob(printJob, false);

            return CommandResult.Success;
        }
    }
}
