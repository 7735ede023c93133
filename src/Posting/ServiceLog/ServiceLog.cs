using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SimphonyUtilities;
using SimphonyUtilities.Formatting;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using SimphonyUtilities.Tracking.Messaging;
using Ionic.Zip;

namespace Elmetor.Ops.Posting.ServiceLog
{
    #region Classes in list of Communications Logs

    internal class CommunicationsLogEntry
    {
        public MessageLogEntry Base { get; set; }

        public int MessageId { get { return Base.MessageId; } }
        /// <summary>
        /// Casts the raw message type to EMsgTypes. A value with no named member prints as its
        /// number.
        /// </summary>
        public string TxMsgTypeText { get { return ((EMsgTypes)Base.TxMsgType).ToString().ToLower(); } }
        public string ResultText { get { return Base.Result.ToString().ToLower(); } }
        public string RemoteAddress { get; set; }
        public string DurationMsText { get { return MsToString(Base.DurationMs); } }
        public string TxRxText { get { return (Base.IsReceive) ? "RX" : "TX"; } }
        public string TxMsgParms { get { return String.Format("{0}, {1}", Base.TxSize, Base.TxVersion); } }
        public string RxMsgParms { get { return String.Format("{0}, {1}", Base.RxSize, Base.RxVersion); } }
        /// <summary>
        /// FileTime is read as a UTC file time, so the displayed time is UTC rather than local
        /// time.
        /// </summary>
        public string TimeText { get { return DateTime.FromFileTimeUtc(Base.FileTime).ToString("HH:mm:ss.fff"); } }
        public int ThreadId { get { return Base.ThreadId; } }
        public bool ShowItem { get { return true; } }
        public string ShortRemoteAddress { get; set; }

        internal static string MsToString(int totalMilliseconds)
        {
            int totalSecs = totalMilliseconds / 1000;
            int remMs = totalMilliseconds % 1000;
            string msStr = "." + remMs.ToString("D3");
            // Examples: 1234 gives "1.234", 250 gives ".250" with no leading zero. A negative
            // input gives a negative remainder, and "D3" then writes "-" before the digits.
            return (totalSecs == 0) ? msStr : String.Format(totalSecs.ToString() + msStr);
        }
    }

    /// <summary>
    /// Track properties used to display each file entry in the list.
    /// </summary>
    class LogFileEntry
    {
        public string Name { get; set; }
        public string Size { get; set; }
        public string LastModified { get; set; }
    }

    /// <summary>
    /// List of actual log files, used to display the list, sorted
    /// most-recently modified first.
    /// </summary>
    class LogFileList : List<LogFileEntry>
    {
        public void Read()
        {
            // Get the list of all file names
            string[] files = Directory.GetFiles(LogUtils.GetLogPath());

            // Go through list only including log files.
            SortedList<DateTime, LogFileEntry> filtered = new SortedList<DateTime, LogFileEntry>();
            foreach (string file in files)
            {
                // Get filename to see if it's a log file
                LogFileEntry entry = new LogFileEntry();
                entry.Name = Path.GetFileName(file);
                if (LogUtils.IsLogFile(entry.Name))
                {
                    FileInfo fileInfo = new FileInfo(file);
                    entry.Size = fileInfo.Length.ToString("N0");
                    // "HH" is a 24-hour clock, so morning and evening times of the same day
                    // display apart. Sorting uses the DateTime key, not this text.
                    string format = "yy/MM/dd HH:mm:ss";
                    entry.LastModified = fileInfo.LastWriteTime.ToString(format);
                    // The sorted list keys on the write time, so two log files with the same
                    // LastWriteTime keep only the one seen last. The assignment indexer is used
                    // because Add would throw on the duplicate key.
                    filtered[fileInfo.LastWriteTime] = entry;
                }
            }

            // Rebuild the list from the sorted entries, newest first
            Clear();
            foreach (LogFileEntry entry in filtered.Values)
            {
                // Values come out oldest first; inserting each at the front reverses them so the
                // newest file ends up at index 0.
                Insert(0, entry);
            }
        }
    }

    /// <summary>
    /// Encapsulates an entry in the combo of log file selections.
    /// </summary>
    class LogFileSelection
    {
        public string Text;
        public string FileName;
    }
    #endregion Classes displayed in list view

    /// <summary>
    /// Convenient object for writing a table text formatted with
    /// comma-separated values. Performs unnecessary but cheap checking so we
    /// can match the titles and values exactly
    /// </summary>
    class CsvWriter : ITableWriter
    {
        public const string Separator = ",";

        private StringBuilder m_sb = new StringBuilder();

        private int m_NumColumns = 0;

        public void Titles(params string[] titles)
        {
            foreach (var s in titles)
            {
                // Separators are decided by the builder length, so Titles must be called once,
                // before any Add. A second call would put a leading comma on its row.
                if (m_sb.Length > 0)
                {
                    m_sb.Append(Separator);
                }
                m_sb.AppendFormat("{0}{1}{2}", '\"', Escape(s), '\"');
            }
            m_sb.AppendLine();
            // Sets the column count that every later Add is checked against. Until Titles is
            // called the count is zero, so Add then throws for any input, even an empty one.
            m_NumColumns = titles.Length;
        }

        public void Add(params object[] values)
        {
            // An empty values array passes this check only when zero titles were set. In that case
            // values[0] throws.
            if (values.Length != m_NumColumns)
            {
                throw new Exception(String.Format(
                    "EServiceLogCsvWriter expected {0} columns, encountered {1}",
                    m_NumColumns, values.Length));
            }
            // Values are wrapped in quotes and embedded quotes are doubled, so a value
            // containing a quote or a line break stays within its own field.
            m_sb.AppendFormat("\"{0}\"", Escape(values[0]));
            for (int i = 1; i < values.Length; i++)
            {
                m_sb.AppendFormat(",\"{0}\"", Escape(values[i]));
            }
            m_sb.AppendLine();
        }

        private static string Escape(object value)
        {
            return Convert.ToString(value).Replace("\"", "\"\"");
        }

        public string Contents { get { return m_sb.ToString(); } }
    }

    /// <summary>
    /// Encapsulates a ServiceLog entry for submitting to the controller.
    /// All data in the log entry is packed in a zip file.
    /// </summary>
    class ServiceLogEntry
    {
        // Media types
        public const string TextText = "text/text";
        public const string TextCsv = "text/csv";

        // Interface with progress updates
        public IServiceLogEntryStatusHandler StatusHandler = null;

        const int MinCompressSize = 1024;

        // Raw request is generated by the ServiceLogPanel
        internal CGwWriteServiceLogReq Request = new CGwWriteServiceLogReq();

        /// <summary>
        /// Using ZipFile here to export a regular zip file.
        /// </summary>
        ZipFile m_ZipFile = new ZipFile();

        public string Comment
        {
            get { return m_ZipFile.Comment; }
            set { m_ZipFile.Comment = value; }
        }

        public ServiceLogEntry()
        {
            // Level9 gives the smallest archive at the highest CPU cost. It applies to every entry
            // added afterwards.
            m_ZipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.Level9;
        }

        public void SaveData()
        {
            try
            {
                if (StatusHandler != null)
                {
                    StatusHandler.SavingData(this);
                }

                MemoryStream ms = new MemoryStream();
                m_ZipFile.Save(ms);
                // ToArray still returns the buffer after Close, so the stream can be closed before
                // its bytes are copied into the request.
                ms.Close();
                Request.mData = ms.ToArray();
                // The length is taken from the saved bytes, so it always matches mData.
                Request.mDataLength = Request.mData.Length;
            }
            finally
            {
                // Always paired with SavingData, even if saving the zip throws.
                if (StatusHandler != null)
                {
                    StatusHandler.DoneSavingData(this);
                }
            }
        }

        /// <summary>
        /// Add a data file to the zip file, with the description as its comment
        /// and the log time as its timestamps.
        /// </summary>
        /// <param name="description"></param>
        /// <param name="dataType"></param>
        /// <param name="filename"></param>
        /// <param name="contents"></param>
        public void AddEntry(string description, string dataType, string filename, string contents)
        {
            try
            {
                // Empty or null contents still produce a named entry with placeholder text, so the
                // archive always lists every requested file.
                if (contents == null || contents == "")
                {
                    contents = "(no data)";
                }
                if (StatusHandler != null)
                {
                    StatusHandler.AddingEntry(this, description, contents.Length);
                }
                // Add the entry with just contents, which gets turned into a zipentry in memory
                ZipEntry entry = m_ZipFile.AddEntry(filename, contents);

                // Add the comment
                entry.Comment = description;

                // Change all date/times to standard log entry time
                entry.SetEntryTimes(Request.mLogTime, Request.mLogTime, Request.mLogTime);
            }
            finally
            {
                // This runs even when adding fails, so each AddingEntry call is always paired with
                // DoneAddingEntry. The length reported is that of the placeholder when contents
                // were empty.
                if (StatusHandler != null)
                {
                    // Done with progress for one entry
                    StatusHandler.DoneAddingEntry(this, description, contents.Length);
                }
            }
        }

        public void AddEntry(string description, string filename, CsvFormatter csv)
        {
            AddEntry(description, TextCsv, filename, csv.Contents);
        }

        public void AddEntry(string description, string filename, TableFormatter table)
        {
            AddEntry(description, TextText, filename, table.Contents);
        }

        public void AddException(string description, Exception ex)
        {
            StringBuilder sb = new StringBuilder();

            // Add this exception
            AddException("Exception", ex, sb);

            // Now add any inner exceptions up to a max heirarchy to prevent infinite loop
            const int maxLevels = 10;
            int level = 0;
            while (ex.InnerException != null)
            {
                AddException("Inner Exception", ex.InnerException, sb);
                ex = ex.InnerException;
                // At most 10 inner exceptions are written after the outer one, which bounds the
                // output if an InnerException chain loops back on itself.
                if (++level >= maxLevels)
                {
                    break;
                }
            }
            AddEntry(description, TextText, "Exception.txt", sb.ToString());
        }

        private static void AddException(string title, Exception ex, StringBuilder sb)
        {
            sb.AppendFormat("{0}: {1}\n", title, ex.Message);
            sb.AppendFormat("Exception type: {0}\n\n", ex.GetType().FullName);
            if (ex.StackTrace != null)
            {
                sb.AppendFormat("Stack trace:\n");
                sb.AppendLine(ex.StackTrace);
                sb.AppendLine();
            }
        }
    }
}
