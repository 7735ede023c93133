// Stand-in for the gateway constants, interface definitions, monitoring and terminal action holders.
namespace Elmetor.LES.SimphonyConstants
{
    /// <summary>
    /// Client report numbers; each _OFFSET1000 member is its report's number plus 1000. The time card is an employee
    /// labor detail report (11), and 12, 29 and 42 are the other labor reports Ops names by number, so no other report
    /// takes them.
    /// </summary>
    public enum WsAutosequenceClientReportNumber
    {
        RPT_CASH_COUNTING_SESSION_OPENING_CLOSING_DETAILED = 1,
        RPT_CASH_COUNTING_SESSION_OPENING_STATUS = 2,
        RPT_CASH_COUNTING_SESSION_OPENING_STATUS_DETAIL = 3,
        RPT_CountingSessionDetail = 4,
        RPT_DAILY_ECM = 5,
        RPT_DAILY_ECM_BY_SUPERVISOR = 6,
        RPT_ECM_COUNTING_SESSION_CLOSING = 7,
        RPT_ECM_COUNTING_SESSION_CLOSING_DETAILED = 8,
        RPT_ECM_COUNTING_SESSION_STATUS = 9,
        RPT_ECM_COUNTING_SESSION_STATUS_DETAIL = 10,
        RPT_ECM_COUNTING_SESSION_VARIANCE = 22,
        RPT_EOD = 24,
        RPT_EVENT_BALANCE_DUE = 13,
        RPT_EVENT_DEPOSIT_STATUS = 14,
        RPT_EVENT_HEADCOUNT = 15,
        RPT_EVENT_META_STATUS = 16,
        RPT_EVENT_PAYMENT_DETAIL = 17,
        RPT_EVENT_SALES_DETAIL = 18,
        RPT_EVENT_STATUS = 19,
        RPT_EVENT_STATUS_DETAIL = 20,
        RPT_REMOVED_RECEPTACLES = 21,
        RPT_TIMECARD_DETAIL = 11,
        RPT_UNRESOLVED_COUNTING_SESSION_VARIANCES = 23,
        RPT_SYSTEM_SALES = 39,
        RPT_EMPLOYEE_FINANCIAL = 62,
        RPT_CASH_COUNTING_SESSION_OPENING_CLOSING_DETAILED_OFFSET1000 = RPT_CASH_COUNTING_SESSION_OPENING_CLOSING_DETAILED + 1000,
        RPT_CASH_COUNTING_SESSION_OPENING_STATUS_DETAIL_OFFSET1000 = RPT_CASH_COUNTING_SESSION_OPENING_STATUS_DETAIL + 1000,
        RPT_CASH_COUNTING_SESSION_OPENING_STATUS_OFFSET1000 = RPT_CASH_COUNTING_SESSION_OPENING_STATUS + 1000,
        RPT_CountingSessionDetail_OFFSET1000 = RPT_CountingSessionDetail + 1000,
        RPT_DAILY_ECM_BY_SUPERVISOR_OFFSET1000 = RPT_DAILY_ECM_BY_SUPERVISOR + 1000,
        RPT_DAILY_ECM_OFFSET1000 = RPT_DAILY_ECM + 1000,
        RPT_ECM_COUNTING_SESSION_CLOSING_DETAILED_OFFSET1000 = RPT_ECM_COUNTING_SESSION_CLOSING_DETAILED + 1000,
        RPT_ECM_COUNTING_SESSION_CLOSING_OFFSET1000 = RPT_ECM_COUNTING_SESSION_CLOSING + 1000,
        RPT_ECM_COUNTING_SESSION_STATUS_DETAIL_OFFSET1000 = RPT_ECM_COUNTING_SESSION_STATUS_DETAIL + 1000,
        RPT_ECM_COUNTING_SESSION_STATUS_OFFSET1000 = RPT_ECM_COUNTING_SESSION_STATUS + 1000,
        RPT_ECM_COUNTING_SESSION_VARIANCE_OFFSET1000 = RPT_ECM_COUNTING_SESSION_VARIANCE + 1000,
        RPT_EVENT_BALANCE_DUE_OFFSET1000 = RPT_EVENT_BALANCE_DUE + 1000,
        RPT_EVENT_DEPOSIT_STATUS_OFFSET1000 = RPT_EVENT_DEPOSIT_STATUS + 1000,
        RPT_EVENT_HEADCOUNT_OFFSET1000 = RPT_EVENT_HEADCOUNT + 1000,
        RPT_EVENT_META_STATUS_OFFSET1000 = RPT_EVENT_META_STATUS + 1000,
        RPT_EVENT_PAYMENT_DETAIL_OFFSET1000 = RPT_EVENT_PAYMENT_DETAIL + 1000,
        RPT_EVENT_SALES_DETAIL_OFFSET1000 = RPT_EVENT_SALES_DETAIL + 1000,
        RPT_EVENT_STATUS_DETAIL_OFFSET1000 = RPT_EVENT_STATUS_DETAIL + 1000,
        RPT_EVENT_STATUS_OFFSET1000 = RPT_EVENT_STATUS + 1000,
        RPT_REMOVED_RECEPTACLES_OFFSET1000 = RPT_REMOVED_RECEPTACLES + 1000,
        RPT_TIMECARD_DETAIL_OFFSET1000 = RPT_TIMECARD_DETAIL + 1000,
        RPT_UNRESOLVED_COUNTING_SESSION_VARIANCES_OFFSET1000 = RPT_UNRESOLVED_COUNTING_SESSION_VARIANCES + 1000
    }
}

namespace Elmetor.LES.Interface
{
    public class InterfaceDefinition
    {
        public int BackupInterfaceNumber { get; set; }
        public short EncodingType { get; set; }
        public int InterfaceID { get; set; }
        public int InterfaceServiceID { get; set; }
        public short InterfaceType { get; set; }
        public string Name { get; set; }
        public string NameInternal { get; set; }
        public int ObjectNumber { get; set; }
        public int OfflineInterfaceNumber { get; set; }
        public string OptionBits { get; set; }
        public int PingFrequency { get; set; }
        public string ScriptName { get; set; }
        public short ServiceType { get; set; }
        public string SimDbDll { get; set; }
        public int SimDbInterfaceNumber { get; set; }
        public int SimDbSync { get; set; }
        public string TcpHost { get; set; }
        public int TcpPort { get; set; }
        public int Timeout { get; set; }
        public short TtyBaudRate { get; set; }
        public string TtyDevice { get; set; }
        public string TtyOptionBits { get; set; }
        public short TtyWordLength { get; set; }
    }

}

namespace Elmetor.LES.Monitoring
{
    public class InstallationInfo
    {
    }
}

namespace Elmetor.LES.TerminalActions
{
    public class Globals
    {
    }
}
