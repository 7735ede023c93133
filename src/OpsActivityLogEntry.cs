/*
 * Builds activity log entries for commands. The internal factory obtains a blank entry, marks it
 * as a Command entry and stores the command's activity-log text, leaving the time stamp, employee,
 * revenue center, check and subtype at their defaults.
 */
using System;

namespace Elmetor.Ops
{
    public class OpsActivityLogEntry
    {
        public DateTime   TimeStamp;
        public long       EmployeeID;
        public int        RevCtrID;
        public string     CheckGuid;
        public OpsActivityLogEntryType  EntryType;
        public Int16      EntrySubType;//detail type
        public string     Text;//optional

        internal static OpsActivityLogEntry Create(OpsProcessor op, OpsCommand command)
        {
            OpsActivityLogEntry entry = OpsActivityLogEntry.Create(op);
            entry.EntryType = OpsActivityLogEntryType.Command;
            entry.Text = command.ToStringForActivityLog();
            return entry;
        }

        private static OpsActivityLogEntry Create(OpsProcessor op)
        {
            return new OpsActivityLogEntry();
        }
    }

}
