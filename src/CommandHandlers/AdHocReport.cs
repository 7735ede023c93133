/*
 * Runs an ad hoc report chosen by number. A nonzero command number is used as is; otherwise the
 * number comes from the keyboard if something was typed, or else from a selection list built from
 * the report handler's available reports. The offline nag and the new-operation check run first.
 * The report handler is given the current processor and check session before it is asked for items
 * or told to run the report.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Reports;
using Elmetor.Ops.State;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    internal class AdHocReport : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction()  { return true;  }

        protected override CommandResult AllowCommand()
        {
            // The command is allowed only when an employee is signed in, and it needs no open
            // transaction.
            return TestState(TestEmployeeSignedIn);
        }

        protected override CommandResult RunCommand()
        {
            OpsProcessor.OfflineState.DoNagMessage(this);
            // A failed offline check ends the command before any report work starts.
            CommandResult res = OpsProcessor.OfflineState.IsNewOperationAllowed(this);
            if (res.IsFailed) return res;

            // A command number of zero means the report must be picked at run time.
            int reportNumber = (int)InitiatingCommand.Number;

            // These are set before GetReportItems or RunAdHocReport is called, so both work
            // against this processor and check session.
            OP.ReportHandler.SetOpsProcessor(OP);
            OP.ReportHandler.SetCheckSession(CS);

            if (reportNumber == 0)
            {
                if (KeyboardData.IsEmpty == false)
                {
                    // read report number from keyboard
                    if (KeyboardData.Read(out reportNumber, 1, 999999999, OP.OpsNumberFormatInfo) == false)
                    {
                        // On a bad or out-of-range entry the error is shown and the command stops.
                        KeyboardData.Clear();
                        OP.ShowError(KeyboardData.LastReadResult);
                        return CommandResult.Cancelled;
                    }
                    KeyboardData.Clear();
                }
                else
                {
                    List<ReportItem> items = OP.ReportHandler.GetReportItems();
                    if (items.Count == 0)
                    {
                        // With nothing typed and no reports configured, the command fails rather
                        // than showing an empty list.
                        return new CommandResult(EErrorIds.NoAdhocReports);
                    }

                    // get the report number from the list
                    SelectionRequest request = new SelectionRequest();
                    request.Init(OP.Text, ETitlesIds.AdHocReports, EPromptsIds.AdHocReports);
                    foreach (ReportItem item in items)
                    {
                        // Name text ids are zero-based, so report 1 takes its name from id 0.
                        request.Add(item.ReportNumber, new TransTextString((EReportNamesIds)(item.ReportNumber-1), OP.Text));
                    }
                    OP.RunRequest(request);
                    // A null selection means the user closed the list without choosing.
                    if (request.SelectedEntry == null)
                    {
                        return CommandResult.Cancelled;
                    }

                    reportNumber = (int)request.SelectedEntry.Number;
                }
            }

            // The command's data, if it is a ReportData, goes along with the number, and null is
            // passed otherwise.
            return OP.ReportHandler.RunAdHocReport(reportNumber, InitiatingCommand.Data as ReportData, OpsProcessor);
        }
        /// <summary>
        /// Reads an embedded resource from the calling assembly, with the name appended to the
        /// Reports resource prefix.
        /// </summary>
        private string ReadResource(string name)
        {
            // Determine path
            var assembly = Assembly.GetCallingAssembly();
            string resourcePath = "Elmetor.Ops.Operations.Reports." + name;
            using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
};
