// Stand-in for the tracking utilities: in-memory logs of network messages, serializations and alerts, with their statistics as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SimphonyUtilities.Tracking.Messaging
{
    /// <summary>One message sent to (or received from) a remote service.</summary>
    public class MessageLogEntry
    {
        public int MessageId { get; set; }

        public long FileTime { get; set; }

        public bool IsReceive { get; set; }

        public string RemoteAddress { get; set; }

        public int TxMsgType { get; set; }

        public int Result { get; set; }

        public int DurationMs { get; set; }

        public int TxSize { get; set; }

        public int TxVersion { get; set; }

        public int RxSize { get; set; }

        public int RxVersion { get; set; }

        public int ThreadId { get; set; }
    }

    /// <summary>The log of messages exchanged with remote services and its statistics.</summary>
    public static class MessageLog
    {
        private const int SegmentCount = 60;

        private static readonly object s_Lock = new object();
        private static readonly List<MessageLogEntry> s_Entries = new List<MessageLogEntry>();
        private static readonly Dictionary<int, int> s_CountsByType = new Dictionary<int, int>();
        private static readonly Queue<int> s_Segments = new Queue<int>();
        private static readonly TrackingConfiguration s_Config = new TrackingConfiguration("MessageLog");
        private static int s_NextMessageId = 1;
        private static int s_CurrentSegment;
        private static DateTime s_StatsStart = DateTime.Now;

        public static int NextMessageId
        {
            get { lock (s_Lock) { return s_NextMessageId; } }
        }

        /// <summary>True when messages were logged since lastId was taken; lastId then moves on.</summary>
        public static bool CheckIdChanged(ref int lastId)
        {
            lock (s_Lock)
            {
                if (lastId == s_NextMessageId)
                {
                    return false;
                }
                lastId = s_NextMessageId;
                return true;
            }
        }

        public static MessageLogEntry[] GetLogEntries()
        {
            lock (s_Lock)
            {
                return s_Entries.ToArray();
            }
        }

        public static MessageLogEntry[] GetLogEntriesSinceId(int messageId)
        {
            lock (s_Lock)
            {
                return s_Entries.Where(e => e.MessageId > messageId).ToArray();
            }
        }

        /// <summary>
        /// Logs one message exchanged with a remote service (while tracking is enabled): it takes the next message id
        /// and is counted under its message type and in the current one-second segment.
        /// </summary>
        public static void LogMessage(MessageLogEntry entry)
        {
            if (!s_Config.Enabled)
            {
                return;
            }
            lock (s_Lock)
            {
                entry.MessageId = s_NextMessageId++;
                s_Entries.Add(entry);
                int count;
                s_CountsByType.TryGetValue(entry.TxMsgType, out count);
                s_CountsByType[entry.TxMsgType] = count + 1;
                s_CurrentSegment++;
            }
        }

        public static void ClearMessageLog()
        {
            lock (s_Lock)
            {
                s_Entries.Clear();
            }
        }

        public static void ClearMessageCounts()
        {
            lock (s_Lock)
            {
                s_CountsByType.Clear();
            }
        }

        public static void ClearGeneralStats()
        {
            lock (s_Lock)
            {
                s_StatsStart = DateTime.Now;
            }
        }

        public static void ClearTimeSegments()
        {
            lock (s_Lock)
            {
                s_Segments.Clear();
                s_CurrentSegment = 0;
            }
        }

        /// <summary>Closes the current one-second segment of the message rate.</summary>
        public static void ProcessOneSecondTick()
        {
            lock (s_Lock)
            {
                s_Segments.Enqueue(s_CurrentSegment);
                s_CurrentSegment = 0;
                while (s_Segments.Count > SegmentCount)
                {
                    s_Segments.Dequeue();
                }
            }
        }

        public static string ConfigurationText
        {
            get { return s_Config.Text; }
        }

        public static void WriteConfiguration()
        {
            s_Config.Write();
        }

        public static void DeleteConfiguration()
        {
            s_Config.Delete();
        }

        public static void Reinitialize()
        {
            s_Config.Read();
        }

        public static void EnableAll()
        {
            s_Config.Enabled = true;
        }

        public static void DisableAll()
        {
            s_Config.Enabled = false;
        }

        public static string GeneralStatsText
        {
            get
            {
                lock (s_Lock)
                {
                    var sb = new StringBuilder();
                    sb.AppendLine("Since: " + s_StatsStart.ToString("yyyy-MM-dd HH:mm:ss"));
                    sb.AppendLine("Messages: " + s_Entries.Count);
                    sb.AppendLine("Sent: " + s_Entries.Count(e => !e.IsReceive));
                    sb.AppendLine("Received: " + s_Entries.Count(e => e.IsReceive));
                    return sb.ToString();
                }
            }
        }

        public static string MessageAggregates
        {
            get
            {
                lock (s_Lock)
                {
                    var sb = new StringBuilder();
                    foreach (KeyValuePair<int, int> pair in s_CountsByType.OrderBy(p => p.Key))
                    {
                        sb.AppendLine(pair.Key + ": " + pair.Value);
                    }
                    return sb.ToString();
                }
            }
        }

        public static string TimeSegmentsText
        {
            get
            {
                lock (s_Lock)
                {
                    return string.Join(" ", s_Segments.Select(s => s.ToString()).ToArray()) + Environment.NewLine;
                }
            }
        }

        public static string TxMessageLogText
        {
            get { return FormatLog(false); }
        }

        public static string RxMessageLogText
        {
            get { return FormatLog(true); }
        }

        private static string FormatLog(bool receive)
        {
            lock (s_Lock)
            {
                var sb = new StringBuilder();
                foreach (MessageLogEntry entry in s_Entries.Where(e => e.IsReceive == receive))
                {
                    // The message type by its name (its number when it has none), as the communications log shows it.
                    sb.AppendFormat("{0} {1:HH:mm:ss.fff} {2} type={3} result={4} {5}ms", entry.MessageId,
                        DateTime.FromFileTimeUtc(entry.FileTime), entry.RemoteAddress, (global::Elmetor.LES.EGateway.EMsgTypes)entry.TxMsgType,
                        entry.Result, entry.DurationMs);
                    sb.AppendLine();
                }
                return sb.ToString();
            }
        }
    }
}

namespace SimphonyUtilities.Tracking.Serialization
{
    /// <summary>Whether serializations are tracked.</summary>
    public static class SerializationConfiguration
    {
        internal static readonly TrackingConfiguration Config = new TrackingConfiguration("Serialization");

        public static string FormattedText()
        {
            return Config.Text;
        }

        public static void Read()
        {
            Config.Read();
        }

        public static void Write()
        {
            Config.Write();
        }

        public static void Delete()
        {
            Config.Delete();
        }
    }

    /// <summary>The log of object serializations and deserializations, kept in memory.</summary>
    public static class SerializationTracker
    {
        private static readonly object s_Lock = new object();
        private static readonly List<string> s_SerializationLog = new List<string>();
        private static readonly List<string> s_DeserializationLog = new List<string>();
        private static readonly Dictionary<string, int> s_SerializationTotals = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> s_DeserializationTotals = new Dictionary<string, int>();
        private static int s_EntryCount;

        /// <summary>True when entries were added since nextEntry was taken; nextEntry then moves on.</summary>
        public static bool CheckEntriesChanged(ref int nextEntry)
        {
            lock (s_Lock)
            {
                if (nextEntry == s_EntryCount)
                {
                    return false;
                }
                nextEntry = s_EntryCount;
                return true;
            }
        }

        /// <summary>
        /// Records one serialization of an object of the type to its size in bytes (while tracking is enabled): a line
        /// of the log (time, type, size) and one more in the type's total.
        /// </summary>
        internal static void TrackSerialization(Type type, int size)
        {
            Track(s_SerializationLog, s_SerializationTotals, type, size);
        }

        /// <summary>Records one deserialization of an object of the type from its size in bytes (while tracking is enabled).</summary>
        internal static void TrackDeserialization(Type type, int size)
        {
            Track(s_DeserializationLog, s_DeserializationTotals, type, size);
        }

        private static void Track(List<string> log, Dictionary<string, int> totals, Type type, int size)
        {
            if (type == null || !SerializationConfiguration.Config.Enabled)
            {
                return;
            }
            string name = type.Name;
            lock (s_Lock)
            {
                log.Add(DateTime.Now.ToString("HH:mm:ss.fff") + " " + name + " " + size + " bytes");
                int count;
                totals.TryGetValue(name, out count);
                totals[name] = count + 1;
                s_EntryCount++;
            }
        }

        public static void Clear()
        {
            lock (s_Lock)
            {
                s_SerializationLog.Clear();
                s_DeserializationLog.Clear();
                s_SerializationTotals.Clear();
                s_DeserializationTotals.Clear();
                s_EntryCount = 0;
            }
        }

        public static string SerializationLogText
        {
            get { lock (s_Lock) { return string.Join(Environment.NewLine, s_SerializationLog.ToArray()); } }
        }

        public static string DeserializationLogText
        {
            get { lock (s_Lock) { return string.Join(Environment.NewLine, s_DeserializationLog.ToArray()); } }
        }

        public static string SerializationTotalsText
        {
            get { lock (s_Lock) { return FormatTotals(s_SerializationTotals); } }
        }

        public static string DeserializationTotalsText
        {
            get { lock (s_Lock) { return FormatTotals(s_DeserializationTotals); } }
        }

        private static string FormatTotals(Dictionary<string, int> totals)
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, int> pair in totals.OrderBy(p => p.Key))
            {
                sb.AppendLine(pair.Key + ": " + pair.Value);
            }
            return sb.ToString();
        }
    }
}

namespace SimphonyUtilities.Tracking.Alerting
{
    /// <summary>The log of alerts raised on this workstation, kept in memory.</summary>
    public static class AlertLog
    {
        private static readonly List<string> s_Alerts = new List<string>();

        /// <summary>Logs one alert raised, as a line of text.</summary>
        public static void LogAlert(string text)
        {
            lock (s_Alerts)
            {
                s_Alerts.Add(text);
            }
        }

        /// <summary>The alerts, one a line, oldest first.</summary>
        public static string FormatTextBlock()
        {
            lock (s_Alerts)
            {
                return string.Join(Environment.NewLine, s_Alerts.ToArray());
            }
        }
    }
}
