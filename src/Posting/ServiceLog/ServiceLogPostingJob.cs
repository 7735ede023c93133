/*
 * Keeps a disk-backed queue of service log requests and posts them to EGateway on a timer. Submit
 * serializes a request and checks the size and count limits against files already in the queue
 * directory. It writes the request to a .tmp file, renames it to .req, and then sets
 * m_EntrySubmitted under lock (this). Run, called by the job scheduler, rescans the directory when
 * that flag is set, then reads, deserializes and sends queued files in list order. A success or a
 * non-timeout error deletes the file; a timeout or unreadable file ends the pass until the next
 * cycle. Invalidate clears Valid and records the reason that FormatStatus reports; only Initialize
 * sets Valid to true.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

using Elmetor.LES.MWS.SystemServices;
using Elmetor.LES.EGateway;
using Elmetor.TotalsPosting;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Portability.Independent;
using SimphonyUtilities.Settings;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

using SystemInfo = Elmetor.Portability.Independent.SystemInfo;
using Elmetor.LES.MWS.SystemServices.Jobs;

namespace Elmetor.Ops.Posting.ServiceLog
{
    /// <summary>
    /// This job takes ServiceLog entries that have been saved by the caller and attempts to POST them to EGateway.
    /// Entries are processed one at a time. When one is sent or rejected, it is removed and the next is processed.
    /// When one times out, processing is suspended until the next timer cycle.
    /// </summary>
    class ServiceLogPostingJob : Job
    {
        /// <summary>
        /// Set true at the end of a successful Initialize. Cleared by Invalidate or by a failed
        /// delete of an unreadable file, after which DoRun does nothing.
        /// </summary>
        internal bool Valid;

        private OpsProcessor m_op;

        /// <summary>
        /// Stays empty until Initialize maps it, and is reset to empty when the directory cannot be
        /// created, which makes FormatStatus skip the file listing.
        /// </summary>
        private string m_FileDirectory = "";
        /// <summary>
        /// Full paths of known .req files in discovery order. ReadQueuedFiles only appends to it; a
        /// path is removed only after its file is deleted.
        /// </summary>
        private List<string> m_QueuedFiles = new List<string>();
        private string m_InvalidMessage = "";
        private DateTime m_InvalidatedTime = DateTime.Now;
        private string m_LastPostingStatus = "";
        /// <summary>
        /// Set by Submit after a file is renamed into place, and consumed by DoRun, which rescans
        /// the directory and clears it.
        /// </summary>
        private bool m_EntrySubmitted;

        /// <summary>
        /// Limits read from configuration when the job object is constructed. Defaults are 100
        /// files, 100000 bytes per message and 1048576 bytes in total.
        /// </summary>
        public int m_QueueSize = EGatewayEnvironment.Instance.GetIntConfigValue("ServiceLog.QueueSize", 100);
        public int m_MaxSingleMessageSize = EGatewayEnvironment.Instance.GetIntConfigValue("ServiceLog.MaxSingleMessageSize", 100000);
        public int m_MaxTotalMessageSize = EGatewayEnvironment.Instance.GetIntConfigValue("ServiceLog.MaxTotalMessageSize", 1048576);

        /// <summary>
        /// Counters kept since construction, used only in the FormatStatus report.
        /// </summary>
        private int m_TotalSent = 0;
        private long m_TotalSizeSent = 0;
        private int m_TotalDiscarded = 0;


        internal ServiceLogPostingJob(object context, int FirstTimeMs, int RecurrTimeMs, int Count)
            : base(context, FirstTimeMs, RecurrTimeMs, Count)
        {
            // The "as" cast leaves m_op null if the context is not an OpsProcessor, and later
            // members use it without a check.
            m_op = context as OpsProcessor;
        }
        
        /// <summary>
        /// Lists every file in the queue directory, not just .req files, so in-progress .tmp files
        /// appear too. Sizes are shown in whole K by integer division, for example 1500 bytes as
        /// 1K.
        /// </summary>
        internal string FormatStatus()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SERVICE LOG POSTER");
            sb.AppendLine();

            if (Valid)
                sb.AppendFormat("System is running\n\n");
            else
                sb.AppendFormat("System is not running: {0}, error occurred at {1}\n\n", m_InvalidMessage, m_InvalidatedTime.ToString());

            sb.AppendFormat("Last message status: {0}\n\n", m_LastPostingStatus);

            sb.AppendFormat("File Directory: {0}\n\n", this.m_FileDirectory);
            if (m_FileDirectory.Length > 0)
            {
                long totalSize = 0;
                string[] fileEntries = Directory.GetFiles(m_FileDirectory);
                int count = 1;

                foreach (string fileName in fileEntries)
                {
                    FileInfo fi = new FileInfo(fileName);

                    string line = string.Format("   [{0}] File \"{1}\", Size ({2}), Date ({3})", 
                        count++, Path.GetFileName(fileName), fi.Length, fi.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    sb.AppendLine(line);

                    totalSize += fi.Length;
                }

                sb.AppendLine();
                sb.AppendFormat("Total files: {0}\n", fileEntries.Length);
                sb.AppendFormat("Total size: {0}K\n", totalSize / 1024);
                sb.AppendLine();
                sb.AppendFormat("Total Sent: {0}\n", m_TotalSent);
                sb.AppendFormat("Total Size Sent: {0}K\n", m_TotalSizeSent / 1024);
                sb.AppendFormat("Total Discarded: {0}\n", m_TotalDiscarded);
                sb.AppendLine(); 
                sb.AppendFormat("Queue Size : {0}\n", m_QueueSize); 
                sb.AppendFormat("Max Single Message Size : {0}\n", m_MaxSingleMessageSize); 
                sb.AppendFormat("Max Total Message Size : {0}\n", m_MaxTotalMessageSize); 
            }

            return sb.ToString();
        }

        /// <summary>
        /// Maps the "ServiceLogQueue" folder and creates it if missing. Creation failure shows and
        /// records the error and returns with Valid still false. Otherwise any .req files already
        /// present are loaded before the job is marked valid.
        /// </summary>
        internal void Initialize()
        {
            m_FileDirectory = EGatewayEnvironment.Instance.MapPath("ServiceLogQueue");

            if (!Directory.Exists(m_FileDirectory))
            {
                try
                {
                    Directory.CreateDirectory(m_FileDirectory);
                    OpsLogger.LogAlways("Created Service Log queue directory: " + m_FileDirectory);
                }
                catch (Exception ex)
                {
                    string message = m_op.Text.GetString(OpsText.EErrorIds.ServiceLogUnableToCreateDirectory);
                    string txt = StringUtils.SafeStringFormat(ref message, m_FileDirectory, ex.Message);
                    m_op.ShowErrorNoTranslation(txt);
                    Invalidate(txt);
                    m_FileDirectory = "";
                    return;
                }
            }

            ReadQueuedFiles();
            this.Valid = true;
        }

        /// <summary>
        /// Returns a non-success status without writing anything when a limit is hit or no free
        /// file name is found. File write or rename errors invalidate the whole job and return
        /// FatalError.
        /// </summary>
        public ServiceLogSubmitStatus Submit(ServiceLogEntry entry)
        {
            byte[] entryBytes;
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                entry.Request.Serialize(stream);
                entryBytes = stream.ToArray();

                // Limits are checked against the serialized byte count, which is what is written
                // to disk.
                ServiceLogSubmitStatus status = OkToQueueMessage(entryBytes);
                if (status != ServiceLogSubmitStatus.Success)
                    return status;

                string fileName = null;
                int threadId = Thread.CurrentThread.ManagedThreadId;

                // The name combines the time to the millisecond with the managed thread id. Up to
                // 500 attempts, 10 ms apart, look for a name with no existing .req file, so the
                // wait is bounded at about 5 seconds.
                int tries = 500;
                while (tries-- > 0)
                {
                    fileName = String.Format("{0}/REQ {1}-{2}", m_FileDirectory, DateTime.Now.ToString("yyyy-MM-dd hh.mm.ss.fff"), threadId);

                    if (!File.Exists(fileName + ".req"))
                        break;

                    Thread.Sleep(10);
                };

                // A break leaves tries at 0 or more; only running all 500 attempts drives the
                // post-decrement to -1.
                if (tries < 0)
                {
                    string error = "ServiceLogPostingJob was unable to save request " + fileName;
                    Invalidate(error);
                    return ServiceLogSubmitStatus.FatalError;
                }

                try
                {
                    // Writing under .tmp and renaming to .req means the "*.req" scan in
                    // ReadDirectory does not pick up a half-written request.
                    WriteAllBytes(fileName + ".tmp", entryBytes);

                    FileInfo tmpFileInfo = new FileInfo(fileName + ".tmp");

                    tmpFileInfo.MoveTo(fileName + ".req");
                }
                catch (Exception ex)
                {
                    string error = string.Format("ServiceLogPostingJob was unable to save request {0}: {1}", fileName, ex.Message);
                    Invalidate(error);
                    return ServiceLogSubmitStatus.FatalError;
                }
            }

            // The flag is set and cleared under lock (this), so DoRun's locked recheck sees a
            // consistent value.
            lock (this)
            {
                m_EntrySubmitted = true;
            }

            return ServiceLogSubmitStatus.Success;
        }

        /// <summary>
        /// Writes in chunks of at most 50000 bytes; for example, 120000 bytes go out as 50000,
        /// 50000 and 20000. Any exception is swallowed, so callers cannot tell that a write failed.
        /// </summary>
        static void WriteAllBytes(string fileName, byte[] bytes)
        {
            try
            {
                using (FileStream stream = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    int destPos = 0;

                    const int whollyArbitraryChunkSize = 50000;

                    while (destPos < bytes.Length)
                    {
                        int chunkSize = whollyArbitraryChunkSize;
                        if (bytes.Length - destPos < 50000)
                            chunkSize = bytes.Length - destPos;

                        stream.Write(bytes, destPos, chunkSize);

                        destPos += whollyArbitraryChunkSize;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Takes the length by seeking to the end, rewinds and reads with a single Read call.
        /// Returns null on any exception.
        /// </summary>
        static byte[] ReadAllBytes(string fileName)
        {
            FileStream fs;
            int bytesLength;

            try
            {
                using(fs = File.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    bytesLength = (int)fs.Seek(0, SeekOrigin.End);
                    fs.Seek(0, SeekOrigin.Begin);
                    byte[] bytes = new byte[bytesLength];
                    fs.Read(bytes, 0, bytesLength);
                    return bytes;
                }
            }
            catch { return null; }
        }

        /// <summary>
        /// Swallows every exception from DoRun so a failure does not propagate to the job
        /// processor.
        /// </summary>
        public override void Run()
        {
            try
            {
                DoRun();
            }
            catch { }
        }

        private void DoRun()
        {
            if (!this.Valid)
                return;

            // Unlocked test first, then a locked recheck before rescanning and clearing the flag.
            // A Submit that sets the flag after the recheck is picked up on the next run.
            if (m_EntrySubmitted)
            {
                lock (this)
                {
                    if (m_EntrySubmitted)
                    {
                        ReadQueuedFiles();
                        m_EntrySubmitted = false;
                    }
                }
            }

            if (m_QueuedFiles.Count > 0)
            {
                // Iterates over a copy because ProcessQueuedFile removes entries from
                // m_QueuedFiles. The pass stops at the first file that returns false.
                foreach (string filename in m_QueuedFiles.ToArray())
                {
                    if (!ProcessQueuedFile(filename))
                        break;
                }
            }
        }

        /// <summary>
        /// Adds newly found .req paths to the end of the list; the Contains check keeps a path from
        /// being queued twice.
        /// </summary>
        private void ReadQueuedFiles()
        {
            string[] filenames = ReadDirectory();

            foreach (string filename in filenames)
            {
                if (!m_QueuedFiles.Contains(filename))
                    m_QueuedFiles.Add(filename);
            }
        }

        /// <summary>
        /// Checks the single-message limit, then the file count, then the running total. The count
        /// test is strict, so with a limit of 100 a message is still accepted when 100 files exist.
        /// For the total, limit 1048576 with a 200000-byte message and three 300000-byte files
        /// gives 500000, 800000, then 1100000, which exceeds the limit and returns
        /// MaxQueueSizeReached.
        /// </summary>
        private ServiceLogSubmitStatus OkToQueueMessage(byte[] message)
        {
            if (message.Length > this.m_MaxSingleMessageSize)
            {
                OpsLogger.LogAlways("Discarding service log message: too large: " + message.Length);
                return ServiceLogSubmitStatus.MessageTooLarge;
            }

            string[] filenames = ReadDirectory();
            if (filenames.Length > this.m_QueueSize)
            {
                OpsLogger.LogAlways("Discarding service log message: queue size overflow: " + filenames.Length);
                return ServiceLogSubmitStatus.QueueFull;
            }

            long totalsize = message.Length;
            foreach (string filename in filenames)
            {
                FileInfo fileInfo = new FileInfo(filename);
                totalsize += fileInfo.Length;

                if (totalsize > this.m_MaxTotalMessageSize)
                {
                    OpsLogger.LogAlways("Discarding service log message: max total message size exceeded: " + this.m_MaxTotalMessageSize);
                    return ServiceLogSubmitStatus.MaxQueueSizeReached;
                }
            }

            return ServiceLogSubmitStatus.Success;
        }

        /// <summary>
        /// Only the .req pattern is matched, so .tmp files from writes in progress are not counted
        /// or sent.
        /// </summary>
        private string[] ReadDirectory()
        {
            return Directory.GetFiles(m_FileDirectory, "*.req");
        }

        /// <summary>
        /// Returns false to end the current pass on a timeout or an unreadable file, and true once
        /// the file has been sent or rejected. An unreadable or undeserializable file is deleted so
        /// it cannot block the queue; if that delete fails, the job becomes invalid.
        /// </summary>
        private bool ProcessQueuedFile(string filename)
        {
            Int64 size;
            CGwWriteServiceLogReq req = new CGwWriteServiceLogReq();

            byte[] fileBytes = ReadAllBytes(filename);
            // A null read still needs a stream to construct, so an empty array stands in and the
            // null check below throws into the same cleanup path.
            using (MemoryStream stream = new MemoryStream(fileBytes ?? new byte[0]))
            {
                try
                {
                    if (fileBytes == null)
                        throw new IOException("unable to read file");
                    req.Deserialize(stream);
                    // Serialized length, added to m_TotalSizeSent on success.
                    size = stream.Length;
                }
                catch (Exception ex)
                {
                    OpsLogger.LogAlways(String.Format("ServiceLogQueue unable to deserialize [{0}], {1}", filename, ex.Message));

                    try
                    {
                        File.Delete(filename);
                        m_QueuedFiles.Remove(filename);
                    }
                    catch (Exception deleteEx)
                    {
                        OpsLogger.LogAlways(String.Format("ServiceLogQueue unable to delete [{0}], {1}, now we are invalid", filename, deleteEx.Message));
                        this.Valid = false;
                        return false;
                    }

                    return false;
                }
            }

            PosCoreResult result = SendServiceLogMessage(req);

            bool bDeleteIt = false;

            if (result.IsSuccess)
            {
                bDeleteIt = true;
                m_LastPostingStatus = "Success";
                m_TotalSent++;
                m_TotalSizeSent += size;
            }
            else
            {
                // SENDFAILED and TIMEOUT both count as timeouts. The file is kept in place and the
                // pass ends, so the same file is retried first on the next cycle.
                if (this.IsTimeout(result))
                {
                    m_LastPostingStatus = "Timeout";
                    return false;
                }

                // Any other failure is logged, counted as discarded and deleted, so a rejected
                // message is not resent.
                string totalMessage = string.Format("Error sending service log entry: {0}", result.Id.ToString());

                OpsLogger.LogAlways(totalMessage);
                
                bDeleteIt = true;
                m_LastPostingStatus = totalMessage;
                m_TotalDiscarded++;
            }

            if (bDeleteIt)
            {
                try
                {
                    File.Delete(filename);
                    m_QueuedFiles.Remove(filename);
                }
                catch (Exception ex)
                {
                    // A failed delete invalidates the job, stopping later runs. It still returns
                    // true, so the rest of this pass continues.
                    Invalidate(string.Format("Unable to delete service log entry: {0}", ex.Message));
                }
            }

            return true;
        }

        private bool IsTimeout(PosCoreResult result)
        {
            return result.Id == PosCoreText.EPosCoreResultIds.ptRsp_SENDFAILED ||
                result.Id == PosCoreText.EPosCoreResultIds.ptRsp_TIMEOUT;
        }

        private PosCoreResult SendServiceLogMessage(CGwWriteServiceLogReq req)
        {
            PosCoreResult result;
            bool timeout;
            CGwRsp rsp = new CGwRsp();

            // The timeout out-parameter is not used; timeouts are detected from result.Id by
            // IsTimeout.
            m_op.PostingInterface.SendEGatewayRequestToService(
                EGatewaySettings.DefaultEGatewayUrl,
                14500,
                req,
                rsp,
                out result,
                out timeout);

            return result;
        }

        /// <summary>
        /// Records the reason and time for FormatStatus and logs the error.
        /// </summary>
        private void Invalidate(string error)
        {
            this.Valid = false;
            m_InvalidMessage = error;
            m_InvalidatedTime = DateTime.Now;
            OpsLogger.LogAlways(error);
        }
    }
}
