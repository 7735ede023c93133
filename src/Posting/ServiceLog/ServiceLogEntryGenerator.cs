/*
 * Builds the attachments of a ServiceLogEntry for one requested ServiceLogType. AddEntryType
 * switches on the type and pulls data from the OpsProcessor, its DataStore and context logs,
 * static trackers and log files, or from the parameter and preExistingData values passed in.
 * Tabular data goes to CsvFormatter or TableFormatter objects that are handed to
 * logEntry.AddEntry; other data is rendered to text by helper methods and added as plain text. The
 * helpers also serve as public or internal formatters, and several case branches add more than one
 * attachment.
 */
using Ionic.Zip;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.MWS.SystemServices;
using Elmetor.LES.MWS.SystemServices.Jobs;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PMC.Support.Network;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using SimphonyUtilities;
using SimphonyUtilities.Common;
using SimphonyUtilities.Formatting;
using SimphonyUtilities.Tracking.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Elmetor.Ops.Posting.ServiceLog
{
    /// <summary>
    /// Generates a ServiceLogEntry for inspection of OpsProcessor and related state
    /// </summary>
    class ServiceLogEntryGenerator
    {
        /// <summary>
        /// Dash rule that AddSection places above and below each section title.
        /// </summary>
        private const string sep = "-------------------------------------------------";

        /// <summary>
        /// The parameter and preExistingData arguments are read differently by each case: a file
        /// name, a row limit, a sub-type string, a selected host, or already collected data. An
        /// argument of the wrong type usually falls back to a default or adds nothing, and a type
        /// with no case adds no attachment.
        /// </summary>
        public static void AddEntryType(OpsProcessor op, ServiceLogEntry logEntry, ServiceLogType serviceLogType, object parameter, object preExistingData)
        {
            switch (serviceLogType)
            {
                case ServiceLogType.LogFileDirectory:
                    {
                        // The directory listing is read fresh at call time, and each file becomes
                        // one CSV row.
                        LogFileList LogFiles = new LogFileList();
                        LogFiles.Read();

                        CsvFormatter csv = new CsvFormatter();
                        csv.Titles(new string[] { "Name", "Size", "Last Modified" });
                        foreach (LogFileEntry entry in LogFiles)
                        {
                            csv.Add(new object[] { entry.Name, entry.Size, entry.LastModified });
                        }
                        logEntry.AddEntry("Log Files", "LogFiles.csv", csv);
                    }
                    break;

                case ServiceLogType.LogFile:
                    {
                        // A non-string or null parameter selects the active log file. ReadLog then
                        // either reads the live log or reads a file confined to the log directory.
                        string filename = parameter as string;
                        if (filename == null)
                        {
                            filename = LogUtils.GetActiveLogFileName();
                        }
                        string logText = ReadLog(filename);
                        logEntry.AddEntry("Log File", "text/text", filename, logText);

                        // After the chosen log text, the LogFile case also attaches the same
                        // directory listing as the LogFileDirectory case.
                        LogFileList LogFiles = new LogFileList();
                        LogFiles.Read();

                        CsvFormatter csv = new CsvFormatter();
                        csv.Titles(new string[] { "Name", "Size", "Last Modified" });
                        foreach (LogFileEntry entry in LogFiles)
                        {
                            csv.Add(new object[] { entry.Name, entry.Size, entry.LastModified });
                        }
                        logEntry.AddEntry("Log Files", "LogFiles.csv", csv);
                    }
                    break;

                case ServiceLogType.CommandLog:
                    {
                        // A limit of 0 or a non-int parameter means no limit. AddCommandLog
                        // returns the limit unchanged.
                        int max = 0;
                        if (parameter is int)
                        {
                            max = (int)parameter;
                        }

                        max = ServiceLogEntryGenerator.AddCommandLog(op, logEntry, max);
                    }
                    break;

                case ServiceLogType.DiscountEngine:
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (string str in op.OpsContext.DiscountEngineLog)
                        {
                            sb.AppendLine(str);
                        }
                        logEntry.AddEntry("Discount Engine Log", "text/text", "DiscountEngineLog.txt", sb.ToString());
                    }
                    break;

                case ServiceLogType.MenuItemOrderer:
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (string str in op.OpsContext.MenuItemOrdererLog)
                        {
                            sb.AppendLine(str);
                        }
                        logEntry.AddEntry("Menu Item Orderer Log", "text/text", "MenuItemOrdererLog.txt", sb.ToString());
                    }
                    break;

                case ServiceLogType.UILog:
                    {
                        logEntry.AddEntry("UI Log", "text/text", "UILog.txt", ActivityLog.UILog.FormatAsText());
                        // Only the HTML display type lets the application context append its own
                        // UI attachments to the same entry.
                        if (op.OpsContext.GetDisplayType() == DisplayType.HTML)
                        {
                            op.ApplicationContext.CreateUIServiceLogEntry(logEntry);
                        }
                    }

                    break;

                case ServiceLogType.Communications:
                    {
                        CsvFormatter csv = new CsvFormatter();
                        IEnumerable<CommunicationsLogEntry> commLog = null;
                        // The communications rows come only from preExistingData; this method does
                        // not collect them itself.
                        if (preExistingData is IEnumerable<CommunicationsLogEntry>)
                        {
                            commLog = preExistingData as IEnumerable<CommunicationsLogEntry>;
                        }

                        csv.Titles(new string[] {
                                "ID",
                                "Time",
                                "<>",
                                "Remote",
                                "Msg",
                                "Result",
                                "MS",
                                "Tx s/v",
                                "Rx s/v",
                                "ThreadId",
                            });

                        foreach (CommunicationsLogEntry ce in commLog)
                        {
                            csv.Add(new object[] {
                                ce.Base.MessageId,
                                ce.TimeText,
                                ce.TxRxText,
                                ce.RemoteAddress,
                                ce.TxMsgTypeText,
                                ce.ResultText,
                                ce.DurationMsText,
                                ce.TxMsgParms,
                                ce.RxMsgParms,
                                ce.Base.ThreadId,
                            });
                        }
                        logEntry.AddEntry("Communications Log", "CommunicationsLog.csv", csv);
                    }
                    break;

                case ServiceLogType.Services:
                    {
                        //Construct the message
                        String message = "";

                        // When the parameter is a ServiceHostEntry, the report is restricted to
                        // that host and given a per-host title; otherwise it covers all hosts.
                        ServiceHostEntry singleSH = parameter as ServiceHostEntry;

                        message = ServiceLogEntryGenerator.FormatServiceEntries(op, singleSH);

                        if (singleSH != null)
                        {
                            logEntry.AddEntry("Service Data For " + singleSH.Name, "text/text", "ServicesData.txt", message);
                        }
                        else
                        {
                            logEntry.AddEntry("All Services Data", "text/text", "AllServicesData.txt", message);
                        }
                    }
                    break;

                case ServiceLogType.DataStore:
                    {
                        // Only the three sub-type strings below are recognised, and any other
                        // string adds no attachment.
                        string subType = (string)parameter;
                        if (subType == "DataStoreState")
                        {
                            logEntry.AddEntry("DataStore State", "text/text", "DataStoreState.txt", FormatDataStoreState(op));
                        }
                        else if (subType == "EffectivityRuntimeHistory")
                        {
                            logEntry.AddEntry("Effectivity Runtime History", "text/text", "EffectivityRuntimeHistory.txt", op.DataStore.GetEffectivityRuntimeHistory());
                        }
                        else if (subType == "EffectivityDetail")
                        {
                            logEntry.AddEntry("Effectivity Detail", "text/text", "EffectivityDetail.txt", op.DataStore.GetEffectivityDetail());
                        }
                    }
                    break;

                case ServiceLogType.Employee:
                    {
                        logEntry.AddEntry("Employee State", "text/text", "EmployeeState.txt", FormatEmployeeState(op));
                    }
                    break;

                case ServiceLogType.Jobs:
                    {
                        logEntry.AddEntry("Job Processor", "text/text", "JobProcessor.txt", FormatJobDiagnostics());
                    }
                    break;

                case ServiceLogType.Directories:
                    {
                        // When no directory data was passed in, FormatDirectories builds it.
                        WsDirectoryEntries ws = preExistingData as WsDirectoryEntries;
                        ServiceLogEntryGenerator.FormatDirectories(logEntry, ws);
                    }
                    break;

                case ServiceLogType.SystemFiles:
                    {
                        // Produces three plain-text attachments, one per configuration file, all
                        // read from a new WsSysFiles instance.
                        WsSysFiles data = new WsSysFiles();
                        logEntry.AddEntry("config32.web", "text/text", "config32.web", data.Config32File);
                        logEntry.AddEntry("web.config.txt", "text/text", "web.config.txt", data.WebConfigFile);
                        logEntry.AddEntry("DbSettings.xml", "text/text", "DbSettings.xml", data.DbSettingsFile);
                    }
                    break;

                case ServiceLogType.PMCLogFileSelection:
                    {
                        LogFileSelection selData = parameter as LogFileSelection;
                        // Nothing is added unless the parameter is a LogFileSelection. The
                        // attachment name is the selected file name with the prefix "Selected_".
                        if (selData != null)
                        {
                            string selLog = string.Format("Selection from log file {0}\n\n{1}\n", selData.FileName, selData.Text);
                            logEntry.AddEntry("Log file selected text", "text/text", "Selected_" + selData.FileName, selLog);
                        }
                    }
                    break;

                case ServiceLogType.MessageStats:
                    {
                        StringBuilder sb = new StringBuilder();
                        // AddSection omits sections whose text is empty, so a source that returns
                        // "" produces no heading at all.
                        AddSection(sb, "GENERAL STATS", MessageLog.GeneralStatsText);
                        AddSection(sb, "TIME SEGMENT STATS", MessageLog.TimeSegmentsText);
                        AddSection(sb, "MESSAGE STATS", FormatMessageStats());
                        logEntry.AddEntry("Message Stats", "text/text", "MessageStats.txt", sb.ToString());
                    }
                    break;

                case ServiceLogType.Tasks:
                    {
                        StringBuilder sb = new StringBuilder();
                        // Each thread tracker report becomes one titled section of a single text
                        // attachment.
                        AddSection(sb, "TIME SEGMENT STATS", ThreadTracker.TimeSegmentsText);
                        AddSection(sb, "THREAD STATISTICS", ThreadTracker.ThreadStatisticsText);
                        AddSection(sb, "WINDOWS THREAD", ThreadTracker.WindowsThreadText);
                        AddSection(sb, "WINDOWS THREAD DETAIL", ThreadTracker.WindowsThreadDetailText);
                        AddSection(sb, "THREAD HISTORY", ThreadTracker.ThreadHistoryText);
                        logEntry.AddEntry("Message Stats", "text/text", "MessageStats.txt", sb.ToString());
                    }
                    break;

                case ServiceLogType.PingTest:
                    {
                        ServiceHostData shData = preExistingData as ServiceHostData;

                        TableFormatter tab = new TableFormatter();
                        tab.Titles(new string[] {
                                "#",
                                "Name",
                                "Service Host",
                                "Host Name",
                                "Success",
                                "Error",
                                "Last Result",
                                "Last MS",
                            });
                        // Each call marks one column, so columns 0, 4, 5 and 7 (#, Success, Error,
                        // Last MS) are right-justified.
                        tab.SetRightJustify(new int[] { 0 });
                        tab.SetRightJustify(new int[] { 4 });
                        tab.SetRightJustify(new int[] { 5 });
                        tab.SetRightJustify(new int[] { 7 });

                        foreach (ServiceHostEntry entry in shData)
                        {
                            tab.Add(new object[] {
                                entry.Number,
                                entry.Name,
                                entry.ServiceHostID,
                                entry.HostName,
                                entry.SuccessCountText,
                                entry.FailCountText,
                                entry.AppPingStatusText,
                                entry.AppPingDuration,
                            });
                        }
                        logEntry.AddEntry("Ping Test", "PingTest.txt", tab);
                    }
                    break;

                case ServiceLogType.Extensibility:
                    {
                        // Only string state is attached; any other value, including null, adds
                        // nothing.
                        string extensibilityState = preExistingData as string;
                        if (extensibilityState != null)
                        {
                            logEntry.AddEntry("Extensibility State", "text/text", "ExtensibilityState.txt", extensibilityState);
                        }
                    }
                    break;

                case ServiceLogType.CheckSharing:
                    {
                        TableFormatter tab = new TableFormatter();
                        tab.Titles(new string[] {
                                "ID",
                                "Thread",
                                "Time",
                                "Message",
                            });

                        // The static log is cast to a LinkedList before its entries are listed in
                        // order.
                        LinkedList<CheckSharingLogEntry> log = (LinkedList<CheckSharingLogEntry>)CheckSharingLog.CSLog;
                        foreach (CheckSharingLogEntry entry in log)
                        {
                            tab.Add(new object[] {
                                entry.MessageId,
                                entry.ThreadId,
                                entry.Time,
                                entry.Text,
                            });
                        }
                        logEntry.AddEntry("Check Sharing Log", "CheckSharingLog.txt", tab);
                    }
                    break;

                case ServiceLogType.ApplicationProfiler:
                    {
                        // Each profiler file becomes its own attachment, titled by the name
                        // without extension and stored under the full file name.
                        List<string> files = ApplicationProfilerLogger.GetFilesForInspection();
                        foreach (string file in files)
                        {
                            try
                            {
                                // A file that cannot be read is silently skipped, and the
                                // remaining files are still attached.
                                string text = File.ReadAllText(file);
                                logEntry.AddEntry(Path.GetFileNameWithoutExtension(file), "text/text", Path.GetFileName(file), text);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes a dash rule, the title and another dash rule, then a blank line, the text and a
        /// line break. Empty text writes nothing at all.
        /// </summary>
        private static void AddSection(StringBuilder sb, string title, string text)
        {
            if (text.Length > 0)
            {
                sb.AppendLine(sep);
                sb.AppendLine(title);
                sb.AppendLine(sep);
                sb.AppendLine();
                sb.Append(text);
                sb.AppendLine();
            }
        }

        /// <summary>
        /// Renders a snapshot of all job-processor records as a fixed-width table.
        /// </summary>
        public static string FormatJobDiagnostics()
        {
            string[] titles = new string[] {
                "#",
                "Name",
                "Iter",
                "Last ms",
                "Min ms",
                "Max ms",
                "Avg ms",
                "Total ms",
                "1st/Recur s",
                "Last Run",
                "Ex",
            };

            TableFormatter tab = new TableFormatter();
            tab.Titles(titles);
            // Every column except Name is right-justified, so the numeric and time columns line up
            // on their last digit.
            for (int i = 0; i < titles.Length; ++i)
            {
                if (titles[i] != "Name")
                {
                    tab.SetRightJustify(new int[] { i });
                }
            }
            List<JobProcessorDiagnosticsRecord> records = JobProcessorDiagnostics.GetAllJobsSnapshot();
            foreach (JobProcessorDiagnosticsRecord rec in records)
            {
                tab.Add(new object[] {
                    rec.Number,
                    rec.Name,
                    rec.RunCountText,
                    rec.LastRunMSText,
                    rec.MinRunMSText,
                    rec.MaxRunMSText,
                    rec.AvgRunMSText,
                    rec.TotalConsumedMSText,
                    rec.FirstAndRecurrSecText,
                    rec.LastRunDateTimeText,
                    rec.ExceptionCountText,
                });
            }
            return tab.Contents;
        }

        /// <summary>
        /// Builds its text from a new, empty StringBuilder, so it returns an empty string, and the
        /// MessageStats case therefore gets no MESSAGE STATS section.
        /// </summary>
        public static string FormatMessageStats()
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }

        internal static string UpdateNewlines(string text)
        {
            string result = text;

            return result;
        }

        /// <summary>
        /// When the requested name equals the file name of the active log, the live log lines are
        /// joined with CRLF. Any other name is read from disk under the log directory.
        /// </summary>
        internal static string ReadLog(string filename)
        {
            string result = null;
            if (Path.GetFileName(LogUtils.GetActiveLogFileName()).Equals(filename))
            {
                result = string.Join("\r\n", LogUtils.ReadLog().ToArray());
            }
            else
            {
                string logPath = LogUtils.GetLogPath();
                // Both paths are normalised with GetFullPath, and the trailing separator on the
                // directory makes the prefix test match only paths inside that directory. For
                // example, with logPath C:\logs, "..\x.txt" resolves to C:\x.txt, fails the test
                // and throws, and C:\logs2\y.txt also fails.
                string fullLogPath = Path.GetFullPath(logPath + "/");
                string fullFilePath = Path.GetFullPath(logPath + "/" + filename);
                if (!fullFilePath.StartsWith(fullLogPath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("Log file must be located in the log directory", "filename");
                }
                result = UpdateNewlines(CF.ReadAllFileText(logPath + "/" + filename));
            }
            return result;
        }

        /// <summary>
        /// Adds one CSV attachment per non-null directory listing, then one combined EXE/DLL text
        /// report built from the same listings.
        /// </summary>
        private static void FormatDirectories(ServiceLogEntry logEntry, WsDirectoryEntries data)
        {
            if (data == null)
            {
                data = new WsDirectoryEntries();
                data.Create();
            }

            ServiceLogEntryGenerator.AddDirectoryEntries(logEntry, "ServiceHostDirectory", data.ServiceHostDirectoryFiles);
            ServiceLogEntryGenerator.AddDirectoryEntries(logEntry, "EGatewayDirectoryFiles", data.EGatewayDirectoryFiles);
            ServiceLogEntryGenerator.AddDirectoryEntries(logEntry, "HandlersDirectoryFiles", data.HandlersDirectoryFiles);
            ServiceLogEntryGenerator.AddDirectoryEntries(logEntry, "ExplorerDirectoryFiles", data.ExplorerDirectoryFiles);

            StringBuilder sb = new StringBuilder();
            ServiceLogEntryGenerator.AddDirectoryBinReport(sb, logEntry, "ServiceHostDirectory", data.ServiceHostDirectoryFiles);
            ServiceLogEntryGenerator.AddDirectoryBinReport(sb, logEntry, "EGatewayDirectoryFiles", data.EGatewayDirectoryFiles);
            ServiceLogEntryGenerator.AddDirectoryBinReport(sb, logEntry, "HandlersDirectoryFiles", data.HandlersDirectoryFiles);
            // The Explorer listing is labelled by its own Path, while the other three listings use
            // fixed labels.
            if (data.ExplorerDirectoryFiles != null)
            {
                ServiceLogEntryGenerator.AddDirectoryBinReport(sb, logEntry, data.ExplorerDirectoryFiles.Path, data.ExplorerDirectoryFiles);
            }
            logEntry.AddEntry("EXE/DLL Report", "text/text", "Bin Files Report.txt", sb.ToString());
        }

        /// <summary>
        /// A null listing adds nothing. Otherwise the label, passed through FixifyName, becomes the
        /// title, and the raw label plus ".csv" becomes the attachment name.
        /// </summary>
        private static void AddDirectoryEntries(ServiceLogEntry logEntry, string filebase, WsFileEntries fileEntries)
        {
            if (fileEntries == null) return;
            CsvFormatter tab = new CsvFormatter();
            tab.Titles(new string[] {
                                "File Name",
                                "Creation Time",
                                "Last Modified Time",
                                "File Size",
                                "Version",
                                });
            foreach (WsFileEntry fileEntry in fileEntries)
            {
                tab.Add(new object[] {
                                    fileEntry.FileName,
                                    fileEntry.CreationTimeText,
                                    fileEntry.LastModifiedTimeText,
                                    fileEntry.FileSizeText,
                                    fileEntry.Version,
                                    });
            }
            logEntry.AddEntry(filebase.FixifyName(), filebase + ".csv", tab);
        }

        /// <summary>
        /// Appends a heading and a fixed-width table to the shared builder, listing only entries
        /// that WsFileEntries.IsBin accepts. A null listing appends nothing.
        /// </summary>
        private static void AddDirectoryBinReport(StringBuilder sb, ServiceLogEntry logEntry, string description, WsFileEntries fileEntries)
        {
            if (fileEntries == null) return;
            sb.AppendFormat("EXE/DLL Report for {0}\n\n", description.FixifyName());

            TableFormatter tab = new TableFormatter();
            tab.Titles(new string[] {
                                "File Name",
                                "Creation Time",
                                "Last Modified Time",
                                "File Size",
                                "Version",
                                "Product Version",
                                "File Description",
                                });
            // Column 3 is File Size, so sizes are right-aligned.
            tab.SetRightJustify(new int[] { 3 });
            foreach (WsFileEntry fileEntry in fileEntries)
            {
                if (WsFileEntries.IsBin(fileEntry.FileName))
                {
                    tab.Add(new object[] {
                                    fileEntry.FileName,
                                    fileEntry.CreationTimeText,
                                    fileEntry.LastModifiedTimeText,
                                    fileEntry.FileSizeText,
                                    fileEntry.Version,
                                    fileEntry.ProductVersion,
                                    fileEntry.FileDescription,
                                    });
                }
            }
            sb.Append(tab.Contents);
            sb.AppendLine();
        }

        /// <summary>
        /// Builds one text report from a fresh read of the service host data. The first part gives
        /// the formatted details of the selected host, or of every host, each preceded by a rule.
        /// The second part lists URL mismatches.
        /// </summary>
        internal static string FormatServiceEntries(OpsProcessor op, ServiceHostEntry singleSH)
        {
            StringBuilder sb = new StringBuilder();
            ServiceHostData shData = ServiceHostData.ReadServiceHostEntries(op);
            sb = new StringBuilder();
            if (singleSH != null)
            {
                // The localised text is used as a format string, and the host name fills its {0}
                // placeholder.
                sb.AppendFormat(op.GetOpsText(EPMCTEXTIds.SERVICE_HOST_COMM_RESULTS_FOR_TEXT_ID).ToUpper(), singleSH.Name);
            }
            else
            {
                sb.Append(op.GetOpsText(EPMCTEXTIds.SERVICE_HOST_COMM_RESULTS_TEXT_ID).ToUpper());  //SERVICE HOST COMMINICATIONS RESULTS
            }

            // Process the methods
            foreach (ServiceHostEntry shEntry in shData)
            {
                // A host is included when no host was selected, or when its ServiceHostID matches
                // the selected one.
                if ((singleSH == null) || (singleSH.ServiceHostID == shEntry.ServiceHostID))
                {
                    sb.Append("-------------------------------------------------------------------------------\n");
                    sb.Append(NetworkUtils.FormatServiceHost(op, shEntry));
                    sb.Append("\n");

                    if (shEntry.UrlMismatch)
                    {
                        sb.Append(op.GetOpsText(EPMCTEXTIds.SERVICE_HOST_MISMATCH_TEXT_ID).ToUpper());
                        sb.AppendFormat(shEntry.UrlMismatchText);
                    }
                }
            }
            sb.Append("-------------------------------------------------------------------------------\n");
            // The mismatch summary scans every host even when one host was selected. headerDone
            // makes sure the heading is written once, before the first mismatch, and the "none"
            // text replaces the list when no host has a mismatch.
            bool headerDone = false;
            foreach (ServiceHostEntry shEntry in shData)
            {
                if (shEntry.UrlMismatch)
                {
                    if (!headerDone)
                    {
                        headerDone = true;
                        sb.Append(op.GetOpsText(EViewSvcHostIds.MODULE_LD_TEXT_ID));
                    }
                    string t = String.Format("{0} - {1}\n", shEntry.ServiceHostID, shEntry.HostName);
                    sb.Append(t);
                    sb.AppendFormat(shEntry.UrlMismatchList);
                    sb.AppendLine();
                }
            }
            if (!headerDone)
            {
                sb.Append(op.GetOpsText(EViewSvcHostIds.MODULE_LD_NONE_TEXT_ID));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes one line per state key. Collection values are written as the key followed by one
        /// tab-indented line per member. Everything else is written as "key = value".
        /// </summary>
        internal static string FormatDataStoreState(OpsProcessor op)
        {
            Dictionary<object, object> data = op.DataStore.GetStateData();
            StringBuilder sb = new StringBuilder();
            foreach (object o in data.Keys)
            {
                object value = data[o];
                IEnumerable enumerable = value as IEnumerable;
                // Strings are excluded because a string is itself IEnumerable and would otherwise
                // be printed one character per line.
                if (enumerable != null && !(value is string))
                {
                    sb.AppendFormat("{0}{1}{2}", "\t", o.ToString(), "\n");
                    foreach (object member in enumerable)
                    {
                        sb.AppendFormat("{0}{1}{2}", "\t", member.ToString(), "\n");
                    }
                }
                else
                {
                    sb.AppendFormat("{0}{1}", o.ToString() + " = " + value.ToString(), "\n");
                }
            }
            return sb.ToString();
        }

        internal static string FormatEmployeeState(OpsProcessor op)
        {
            StringBuilder sb = new StringBuilder();
            // Reports the session employee, then each of the employee's roles and the POS
            // privileges that role holds, grouped into four named categories.
            DbEmployee employee = op.EmplSession.Employee;
            sb.Append("Employee: " + employee.ObjectNumber + "  " + employee.FirstNamePlusLastName + " (id " + employee.EmployeeID + ")\r\n");
            sb.Append("\r\n");

            sb.Append("ROLES\r\n");
            List<DbRole> roles = op.DataStore.ReadRolesByEmployee(op.EmplSession.Employee.EmployeeID);
            SortedList<int, DbRole> roleList = new SortedList<int, DbRole>();
            foreach (DbRole role in roles)
            {
                // Roles are de-duplicated by ObjectNumber, keeping the first role seen, and the
                // SortedList lists them in ascending ObjectNumber order.
                if (!roleList.ContainsKey(role.ObjectNumber))
                {
                    roleList.Add(role.ObjectNumber, role);
                }
            }

            foreach (DbRole role in roleList.Values)
            {
                sb.Append("   Role: " + role.ObjectNumber + " " + role.Name.ToString() + " (id " + role.RoleID + ")\r\n");

                SortedList<int, string> transList = new SortedList<int, string>();
                SortedList<int, string> superList = new SortedList<int, string>();
                SortedList<int, string> pmcList = new SortedList<int, string>();
                SortedList<int, string> gmsList = new SortedList<int, string>();

                foreach (DbRolePrivilege privilege in role.Privileges)
                {
                    if (privilege.PrivilegeType == RolePrivilegeTypes.POS)
                    {
                        string privString = privilege.PrivilegeNumber.ToString();

                        // Enum.ToString returns the plain number when no named member matches the
                        // value, so comparing it with privString tests whether the number is
                        // defined in the enum. For example, if no TransactionPrivileges member has
                        // value 7, ToString gives "7" and the privilege is skipped. The same
                        // number can appear in several of the four lists.
                        TransactionPrivileges tran = (TransactionPrivileges)privilege.PrivilegeNumber;
                        if (tran.ToString() != privString && !transList.ContainsKey(privilege.PrivilegeNumber))
                        {
                            transList.Add(privilege.PrivilegeNumber, tran.ToString().FixifyName());
                        }

                        SupervisorPrivileges supervisor = (SupervisorPrivileges)privilege.PrivilegeNumber;
                        if (supervisor.ToString() != privString && !superList.ContainsKey(privilege.PrivilegeNumber))
                        {
                            superList.Add(privilege.PrivilegeNumber, supervisor.ToString().FixifyName());
                        }

                        PmcPrivileges pmc = (PmcPrivileges)privilege.PrivilegeNumber;
                        if (pmc.ToString() != privString && !pmcList.ContainsKey(privilege.PrivilegeNumber))
                        {
                            pmcList.Add(privilege.PrivilegeNumber, pmc.ToString().FixifyName());
                        }

                        GMSPrivileges gms = (GMSPrivileges)privilege.PrivilegeNumber;
                        if (gms.ToString() != privString && !gmsList.ContainsKey(privilege.PrivilegeNumber))
                        {
                            gmsList.Add(privilege.PrivilegeNumber, gms.ToString().FixifyName());
                        }
                    }
                }
                AddPrivilegesToText(sb, "Transaction Privileges", transList, "      ");
                AddPrivilegesToText(sb, "Supervisor Privileges", superList, "      ");
                AddPrivilegesToText(sb, "Pmc Privileges", pmcList, "      ");
                AddPrivilegesToText(sb, "GMS Privileges", gmsList, "      ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes the title at one indent and each entry at double indent as "number name". The
        /// title is written even when the list is empty.
        /// </summary>
        private static void AddPrivilegesToText(StringBuilder sb, string title, SortedList<int, string> list, string indent)
        {
            sb.Append(indent + title + "\r\n");
            foreach (int key in list.Keys)
            {
                sb.Append(indent + indent + key.ToString() + " " + list[key] + "\r\n");
            }
        }

        /// <summary>
        /// Builds the same command rows twice, once as a CSV attachment and once as a fixed-width
        /// text attachment, both titled "Command Log".
        /// </summary>
        public static int AddCommandLog(OpsProcessor op, ServiceLogEntry logEntry, int max)
        {
            CsvFormatter tab = new CsvFormatter();
            ServiceLogEntryGenerator.AddCommandLog(tab, op, logEntry, max);
            logEntry.AddEntry("Command Log", "CommandLog.csv", tab);

            TableFormatter textTab = new TableFormatter();
            ServiceLogEntryGenerator.AddCommandLog(textTab, op, logEntry, max);
            logEntry.AddEntry("Command Log", "CommandLog.txt", textTab);

            return max;
        }

        private static void AddCommandLog(ITableFormatter writer, OpsProcessor op, ServiceLogEntry logEntry, int max)
        {
            LinkedList<OpsContext.CommandLogEntry> commandLog = op.OpsContext.CommandLog;

            // When max is positive and smaller than the count, the oldest entries are skipped so
            // that only the last max are written. For example, 100 entries with max 30 skip the
            // first 70. A max of 0 or less, or one at or above the count, writes every entry.
            int toSkip = 0;
            if (max > 0 && max < commandLog.Count)
            {
                toSkip = commandLog.Count - max;
            }

            writer.Titles(new string[] { "#", "DateTime", "Tick", "Duration", "Caller", "UI", "Command" });
            foreach (OpsContext.CommandLogEntry cle in commandLog)
            {
                if (toSkip > 0)
                {
                    --toSkip;
                    continue;
                }

                writer.Add(new object[] {
                                    cle.Number,
                                    cle.DateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                                    cle.Tick,
                                    cle.Duration,
                                    cle.CallerDuration,
                                    cle.UIDuration,
                                    cle.Command,
                                });
            }
            return;
        }

        /// <summary>
        /// Always returns "." because the builder holds only that character.
        /// </summary>
        public static string GetRootPath()
        {
            StringBuilder t = new StringBuilder();
            t.Append(".");
            return t.ToString();
        }

        /// <summary>
        /// Joins the root with a forward slash, so "a.txt" becomes "./a.txt".
        /// </summary>
        public static string MapPath(string filename)
        {
            return GetRootPath() + "/" + filename;
        }
    }
}
