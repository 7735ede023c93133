using System;

namespace Elmetor.Ops.EventNotifications
{
    /// <summary>
    /// Tells the other workstations of the revenue center to reload database files: the files
    /// are sent as one list joined by <see cref="SEPARATOR"/>, and "*" (no files named) asks
    /// for the whole database.
    /// </summary>
    public class RefreshDatabaseEvent
    {
        public const char SEPARATOR = ';';

        public const string AllFiles = "*";

        public RefreshDatabaseEvent(long workstationId, string[] files)
        {
            WorkstationID = workstationId;
            Files = files ?? new string[0];
        }

        /// <summary>
        /// The workstation that sends the event.
        /// </summary>
        public long WorkstationID { get; private set; }

        public string[] Files { get; private set; }

        /// <summary>
        /// The file list as the receiving workstations read it.
        /// </summary>
        public string FileList
        {
            get { return Files.Length == 0 ? AllFiles : String.Join(SEPARATOR.ToString(), Files); }
        }

        public override string ToString()
        {
            return FileList;
        }
    }
}
