/*
 * Holds one report's number, name, definition text and style, plus the number originally requested
 * when a mapped variant replaced it. Static helpers classify report numbers: a fixed range is
 * offline-only, everything else counts as online, and only a few online reports may also run
 * offline.
 */
using Elmetor.LES.SimphonyConstants;

namespace Elmetor.Ops.Reports
{
    public class ReportDefinition
    {
        /// <summary>
        /// Inclusive range of numbers 31 to 35 that are offline-only, so CheckIfOnlineReport
        /// returns false for 33 and true for 30 or 36.
        /// </summary>
        private const int FIRST_OFFLINE_ONLY_REPORT_NUMBER = 31;
        private const int LAST_OFFLINE_ONLY_REPORT_NUMBER = 35;

        public int ReportNumber;
        public string ReportName;
        public string ReportRdl;
        public string ReportStyle;
        /// <summary>
        /// Zero when no mapping took place; a positive value makes GetReportNumber return it
        /// instead of ReportNumber.
        /// </summary>
        public int OriginalReportNumber { get; private set; }
        public ReportDefinition(int number, string name, string definition, string style, int originalReportNum)
        {
            ReportNumber = number;
            ReportName = name;
            ReportRdl = definition;
            ReportStyle = style;
            OriginalReportNumber = originalReportNum;
        }

        public int GetReportNumber()
        {
            if(OriginalReportNumber > 0)
            {
                return OriginalReportNumber;
            }

            return ReportNumber;
        }

        public static bool CheckIfOnlineReport(WsAutosequenceClientReportNumber number)
        {
            int value = (int)number;
            if (value >= FIRST_OFFLINE_ONLY_REPORT_NUMBER && value <= LAST_OFFLINE_ONLY_REPORT_NUMBER)
            {
                return false;
            }
            return true;
        }

        public bool IsOnlineReport { get { return CheckIfOnlineReport((WsAutosequenceClientReportNumber)ReportNumber); } }

        /// <summary>
        /// Offline-only reports are always allowed offline; online reports are allowed only where
        /// ECMReportAllowedOffline says so.
        /// </summary>
        public static bool IsReportAllowedOffline(WsAutosequenceClientReportNumber number, bool isHtml)
        {
            return CheckIfOnlineReport(number) ? ECMReportAllowedOffline(number, isHtml) : true;
        }

        public static bool IsReportAllowedOnline(WsAutosequenceClientReportNumber number)
        {
            return CheckIfOnlineReport(number);
        }

        /// <summary>
        /// Allows the two closing-detailed reports, and the counting session detail report only
        /// when the display is not HTML; every other number, including the OFFSET1000 forms, is
        /// refused.
        /// </summary>
        public static bool ECMReportAllowedOffline(WsAutosequenceClientReportNumber number, bool isHtml)
        {
            switch (number)
            {
                case WsAutosequenceClientReportNumber.RPT_CountingSessionDetail:
                    if(isHtml)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_CLOSING_DETAILED:
                case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_CLOSING_DETAILED:
                    return true;
                default:
                    return false;
            }
        }
    }
}
