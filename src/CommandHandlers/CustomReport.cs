/*
 * Runs a custom report chosen by number, after the offline, sign-in and RunPmc privilege checks.
 * The report id comes from the initiating command's number. When that number is zero, the id is
 * read from keyboard input, or picked from a list of reports for OP.OpsContext.RvcID if nothing
 * was typed. The report handler is bound to the current processor and data store before
 * RunCustomReport receives the id.
 */
using System.Collections.Generic;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Text;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Printing;

namespace Elmetor.Ops.CommandHandlers
{
    internal class CustomReport : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestEmployeeSignedIn);
        }

        protected override CommandResult RunCommand()
        {
            // The nag message is shown first. IsNewOperationAllowed then decides whether the
            // report may start at all.
            OP.OfflineState.DoNagMessage(this);
            CommandResult result = OP.OfflineState.IsNewOperationAllowed(this);
            if (result.IsFailed)
            {
                return result;
            }

            // The RunPmc role privilege is checked here, and its absence returns
            // ReportAccessIsDenied without any authorization prompt.
            if (CS.EmplSession.RolePrivileges.RunPmc == false)
            {
                return (new CommandResult(EErrorIds.ReportAccessIsDenied));
            }

            int nReportId = (int)InitiatingCommand.Number;

            //
            // Let's setup our report handler with our current OPS
            //
            OP.ReportHandler.SetOpsProcessor(OP);
            OP.ReportHandler.SetDataStoreClient(DS);

            if (nReportId == 0)
            {
                // Typed input is accepted only as a whole number from 1 to 999999999. A bad entry
                // clears the input, shows the read error and cancels.
                if (KeyboardData.IsEmpty == false)
                {
                    // Collect report id from operator.
                    if (KeyboardData.Read(out nReportId, 1, 999999999, OP.OpsNumberFormatInfo) == false)
                    {
                        KeyboardData.Clear();
                        OP.ShowError(KeyboardData.LastReadResult);
                        return CommandResult.Cancelled;
                    }

                    KeyboardData.Clear();
                }
                else
                {
                    List<DbCustomReport> customReports = DS.ReadAllCustomReports(OP.OpsContext.RvcID);
                    SelectionRequest selection = new SelectionRequest();

                    selection.Init(OP.Text, ETitlesIds.Select_Report, EPromptsIds.ChooseReportSelection);

                    // Only reports that have content data marked compatible with the current
                    // platform are offered. The others are left out of the list without notice.
                    foreach (DbCustomReport customReport in customReports)
                    {
                        if (customReport.ContentData != null)
                        {
                            if (customReport.ContentData.IsCurrentPlatformCompatible == true)
                            {
                                selection.Add((long)customReport.ObjectNumber, customReport.Name as ITranslatableString);
                            }
                        }
                    }

                    OP.RunRequest(selection);

                    // Dismissing the list leaves no selection and cancels the command.
                    if (selection.SelectedEntry == null)
                    {
                        return CommandResult.Cancelled;
                    }

                    nReportId = (int)selection.SelectedEntry.Number;
                }
            }

            return OP.ReportHandler.RunCustomReport(nReportId);
        }
    }
}
