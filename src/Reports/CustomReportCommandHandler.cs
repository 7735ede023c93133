/*
 * Wraps one stored custom report record as a report page. The constructor stores the record and
 * builds the report URL. The properties read the record's number, localized name, definition,
 * style and content directly from it. HandleCommand dispatches page events: it runs the report
 * with the record's definition and style, prints it, or closes the page. It then shows any failed
 * result before returning it.
 */
using System;
using System.Text;

using Result = Elmetor.PosCore.Common.PosCoreResult;
using Elmetor.Ops.Operations.Reports;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;


namespace Elmetor.Ops.Reports
{
    /// <summary>
    /// This class has the ability to handle the commands to show a custom report page.
    /// </summary>
    internal class CustomReportCommandHandler : ReportBase, IOpsXamlTextContentProvider
    {
        #region Private Data Members
        /// <summary>
        /// Record passed to the constructor; every property dereferences it, so it has to be
        /// non-null before any of them is read.
        /// </summary>
        private DbCustomReport m_CustomReport;

        #endregion

        public override int ObjectNumber
        {
            get
            {
                return m_CustomReport.ObjectNumber;
            }
        }
    
        public override String ReportName
        {
            get
            {
                return m_CustomReport.Name.GetText(OP.CurrentLangId);
            }
        }       

        public override bool IsCustomReport
        {
            get
            {
                return true;
            }
        }

        public string CustomReportDefinition
        {
            get
            {
                return m_CustomReport.Definition;
            }
        }

        public string CustomReportStyle
        {
            get
            {
                return m_CustomReport.Style;
            }
        }

        public CustomReportCommandHandler(OpsProcessor op,DbCustomReport report)
        {
            this.OpsProcessor = op;
            m_CustomReport = report;
            // Runs after both fields are assigned, so anything the URL setup reads from
            // OpsProcessor or the record is already in place.
            InitReportUrl();
        } // constructor

        public override CommandResult HandleCommand(OpsCommand command)
        {
            CommandResult result = CommandResult.Success;

            // Any command other than Timer, Close, Run or Print leaves the initial Success result
            // and does nothing.
            if (command.Command == OpsCommandType.Timer) // EVENT_TIMER
            {
                //Ignore OpsCommandType.Timer comamnds (~1/3 second timer)
            }
            else if (command.Command == OpsCommandType.Close) //EVENT_CLOSE
            {
                ClosePage();
            }
            else if (command.Command == OpsCommandType.Run ) // EVENT_RUN
            {
                result = RunReport(m_CustomReport.Definition,m_CustomReport.Style);
            }
            else if (command.Command == OpsCommandType.Print) // EVENT_PRINT
            {
                result = PrintReport();
            }

            // Failures from every branch are shown here in one place before the result goes back
            // to the caller.
            if (result.IsFailed)
            {
                OP.ShowError(result);
            }
            
            return result;
        }

        public string Content
        {
            get
            {
                //DbContentData.DataBlob to string..
                UnicodeEncoding encoding = new UnicodeEncoding();
                // UnicodeEncoding reads two bytes per character, so a 10-byte blob becomes a
                // 5-character string.
                String content = encoding.GetString(m_CustomReport.ContentData.DataBlob, 0, m_CustomReport.ContentData.DataBlob.Length);
                return content;
            }
        }
    }//end class
}//end namespace
