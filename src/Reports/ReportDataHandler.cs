/*
 * Validates and runs the built-in ad hoc reports and stored custom reports, either for display
 * (opening a report page or pushing a command handler) or headless, keeping their XML for
 * ReportOutput. A caller builds an instance around an OpsProcessor and must also supply the
 * CheckSession and DataStoreClient through the setters before calls that use them. Ad hoc requests
 * go through GetReportByNumber, which may map the number to a database-specific variant and caches
 * definitions in a static dictionary shared by all instances. They then go through
 * ValidateAdHocReport, whose failures also leave an <Error> element in the output field.
 */
using System.Collections.Generic;
using System.Linq;
using FnAcctg = Elmetor.PosCore.DataStore.ReportPrivileges;  
using Elmetor.PosCore.DataStore;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.SimphonyConstants;
using Elmetor.Ops.Operations;
using Elmetor.Ops.Operations.Reports;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using Elmetor.LES.EGateway;
using Elmetor.Ops.CashManagement;
using Elmetor.PosCore.Common.Classes;
using System;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Printing;
using StringPrinter = Elmetor.PosCore.Common.AndroidPrinter.StringPrinter;
using Printer = Elmetor.PosCore.Common.Printer;
using SimphonyUtilities.Common;

namespace Elmetor.Ops.Reports
{
    /// <summary>
    /// Each instance holds its own output string and database-provider flag, so a result is read
    /// from the same instance that produced it.
    /// </summary>
    class ReportDataHandler
    {
        /// <summary>
        /// Employee session read by the privilege and open-check tests; it is set only through
        /// SetCheckSession, so those tests need that call first.
        /// </summary>
        CheckSession m_CS;
        /// <summary>
        /// Read by RunCustomReport and GetCustomReportData to load a custom report for the current
        /// revenue center; set only through SetDataStoreClient.
        /// </summary>
        DataStoreClient m_DS;
        OpsProcessor m_OP;
        /// <summary>
        /// Holds the last XML from GetAdHocReportData or GetCustomReportData, or an &lt;Error&gt;
        /// element written by a failed validation; the Get methods clear it at the start, but
        /// RunAdHocReport and RunCustomReport do not.
        /// </summary>
        string m_ReportXMLOutput;
        /// <summary>
        /// Static, so every instance shares it. It is keyed by the number after any database
        /// mapping, and entries are added but never removed, so a definition built once, including
        /// its OriginalReportNumber, is reused for later requests with that key.
        /// </summary>
        static Dictionary<WsAutosequenceClientReportNumber, ReportDefinition> m_ReportDefinitionCache = new Dictionary<WsAutosequenceClientReportNumber, ReportDefinition>();
        /// <summary>
        /// Read from the registry once per instance; while false, IsEngagementReport hides some
        /// cash counting and event detail reports from GetReportItems.
        /// </summary>
        bool m_ShowAllCommands = RegistryUtils.GetEMCBoolValue(RegistryKeyConstants.SHOW_ALL_COMMANDS, false);
        /// <summary>
        /// Set to true only by RunAdHocReport and never reset, so GetReportByNumber and
        /// GetTimecardReportDef pick the mapped variants only after a RunAdHocReport on this
        /// instance found that provider.
        /// </summary>
        bool m_ISCAPSOnOracle = false;
        public string ReportOutput
        {
            get { return m_ReportXMLOutput; }
        }

        /// <summary>
        /// Privilege IDs for ad hoc reports are the report number plus this offset; for example,
        /// report 12 needs privilege 31012, and RunAdHocReport gives the page the same ID.
        /// </summary>
        private const int ADHOCREPORT_PRIVILEGE_OFFSET = 31000;

        /// <summary>
        /// Leaves m_OP unset; SetOpsProcessor must be called before any method that reads it.
        /// </summary>
        internal ReportDataHandler()
        {

        }

        internal ReportDataHandler(OpsProcessor mOP)
        {
            SetOpsProcessor(mOP);
        }

        /// <summary>
        /// Shows an ad hoc report on screen. It checks the database provider, then resolves and
        /// validates the definition with the privilege checks included, then configures and opens a
        /// ReportBase page. On failure it returns the validation result and opens nothing.
        /// </summary>
        public CommandResult RunAdHocReport(int reportNumber, ReportData reportData, OpsProcessor op)
        {
            // RFQ-10146 Resolution
            if(IsCapsOnOracle(op))
            {
                // The provider query is sent on every call, through the op argument rather than
                // m_OP, and it can only raise the flag, never clear it.
                m_ISCAPSOnOracle = true;
            }
            var report = GetReportByNumber(reportNumber);
            CommandResult result = ValidateAdHocReport(reportNumber, report, true);
            if (result.IsFailed)
            {
                return result;
            }
            var rptList = PopulatePrintSignatureLineRptList();
            var panelName = "";
            if (m_OP.OpsContext != null) {
                panelName = m_OP.OpsContext.CurrentNavigationPanel;
            }
            var reportPage = new ReportBase(m_OP, report, panelName, reportData);
            // Built from reportNumber as passed, before any mapping, using the same offset as
            // HasPrivilegeToRunReport.
            reportPage.CashManagementPrivilegeID = ADHOCREPORT_PRIVILEGE_OFFSET + reportNumber;
            // RFQ-17509 - [ReportDataHandler.RunAdHocReport] Sets default revenue centerID to header revenue center in EngageWeb UI
            if (reportPage.ShowCashManagementRvcSelect)
            {
                reportPage.SetDefaultCashManagementRevenueCenter();
            }
            
            // Compares the definition's ReportNumber, which may be the mapped number; the list
            // holds both the base and OFFSET1000 variants, so either form matches.
            if (rptList.Contains((WsAutosequenceClientReportNumber)report.ReportNumber))
                reportPage.PrintSignatureLine = true;
                
            // Opened only after the privilege ID, default revenue center and signature flag are
            // set.
            reportPage.OpenNewPage(reportPage, true);
            return CommandResult.Success;
        }

        /// <summary>
        /// Loads the custom report for the current revenue center and pushes a
        /// CustomReportCommandHandler onto the processor's stackable requests to display it;
        /// SetDataStoreClient must have been called first. A missing report returns
        /// CUSTOM_REPORT_NOT_FOUND and writes the error into the output field.
        /// </summary>
        public CommandResult RunCustomReport(int reportNumber)
        {
            var report = m_DS.ReadCustomReportByNum(m_OP.OpsContext.RvcID, reportNumber);
            var result = ValidateCustomReport(reportNumber, report);
            if (result.IsFailed)
            {
                return result;
            }
            var reportPage = new CustomReportCommandHandler(m_OP, report);
            m_OP.PushStackableRequest(reportPage);
            return CommandResult.Success;
        }

        /// <summary>
        /// Runs an ad hoc report without display and stores its XML in m_ReportXMLOutput.
        /// Validation skips the two privilege checks because displayReport is false. Default
        /// metadata is written first and additionalParameters afterwards, so a caller's value
        /// replaces a default with the same name.
        /// </summary>
        public CommandResult GetAdHocReportData(int reportNumber, List<AdditionalReportParameter> additionalParameters)
        {
            m_ReportXMLOutput = string.Empty;
            var report = GetReportByNumber(reportNumber);
            CommandResult result = ValidateAdHocReport(reportNumber, report, false);
            if (result.IsFailed)
            {
                return result;
            }
            CStartAndEndLogger l_Logger = new CStartAndEndLogger("ReportBase Run", EGatewayAppParams.LOG_ZONE_INDEX.LZ_PAYMENT, ELogLevel.LEVEL_DEBUG1, ELogLevel.LEVEL_DEBUG1);
            l_Logger.mMinLogTime = 0;
            // Passed by reference through the parameter setup and the run, so one timing baseline
            // carries through both steps.
            uint l_Tick = (uint)System.Environment.TickCount;
            // Panel name and report data are null because nothing is displayed.
            ReportBase reportPage = new ReportBase(m_OP, report, null, null);
            // Must come before SetAdditionalParameters, which overwrites any matching keys.
            SetReportParameters(l_Logger, ref l_Tick, ref reportPage);
            SetAdditionalParameters(additionalParameters, ref reportPage);
            // Setting this means no progress messages will be displayed for the report.
            reportPage.HideProgressMessage = true;
            reportPage.RunXMLReport(l_Logger, ref l_Tick);
            m_ReportXMLOutput = reportPage.XmlReportOutput;
            return CommandResult.Success;
        }

        /// <summary>
        /// Headless counterpart of RunCustomReport: it runs the handler's own definition and style
        /// as XML and keeps the result in m_ReportXMLOutput.
        /// </summary>
        public CommandResult GetCustomReportData(int reportNumber)
        {
            m_ReportXMLOutput = string.Empty;
            var report = m_DS.ReadCustomReportByNum(m_OP.OpsContext.RvcID, reportNumber);
            var result = ValidateCustomReport(reportNumber, report);
            if (result.IsFailed)
            {
                return result;
            }
            var reportPage = new CustomReportCommandHandler(m_OP, report);
            // Setting this means no progress messages will be displayed for the report.
            reportPage.HideProgressMessage = true;
            reportPage.RunXMLReport(reportPage.CustomReportDefinition, reportPage.CustomReportStyle);
            m_ReportXMLOutput = reportPage.XmlReportOutput;
            return CommandResult.Success;
        }

        /// <summary>
        /// Runs the cash counting session opening status detail report for one class and receptacle
        /// type, and returns its XML or the &lt;Error&gt; text, because GetAdHocReportData's result
        /// code is not checked here. For example, classID 7 and receptacleTypeID 2 set ClassID to
        /// "7" and replace the default ReceptacleType "-1" with "2".
        /// </summary>
        public string GetSessionDetailReport(long receptacleTypeID, long classID)
        {
            m_ReportXMLOutput = string.Empty;
            var additionalParameters = new List<AdditionalReportParameter>();
            // Only the first entry of ParameterValues is read by SetAdditionalParameters.
            AdditionalReportParameter additionalParameter = new AdditionalReportParameter() { Name = "ClassID", AllowMultipleValues = false, ParameterValues = new List<string>() };
            additionalParameter.ParameterValues.Add(classID.ToString());
            additionalParameters.Add(additionalParameter);
            additionalParameter = new AdditionalReportParameter() { Name = "ReceptacleType", AllowMultipleValues = false, ParameterValues = new List<string>() };
            additionalParameter.ParameterValues.Add(receptacleTypeID.ToString());
            additionalParameters.Add(additionalParameter);


            GetAdHocReportData((int)WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS_DETAIL, additionalParameters);
            return m_ReportXMLOutput;
        }

        /// <summary>
        /// Runs the event status detail report with an empty parameter list, so only the defaults
        /// from SetReportParameters apply; it returns the XML or the error element.
        /// </summary>
        public string GetEventDetailsReport()
        {
            m_ReportXMLOutput = string.Empty;
            var additionalParameters = new List<AdditionalReportParameter>();

            GetAdHocReportData((int)WsAutosequenceClientReportNumber.RPT_EVENT_STATUS_DETAIL, additionalParameters);

            return m_ReportXMLOutput;
        }

        /// <summary>
        /// Returns false for the listed cash management reports when ReceptacleHelper reports that
        /// cash management operations are not supported, and for the counting session detail report
        /// on an HTML display; every other number passes. Both the base and OFFSET1000 numbers are
        /// listed, so mapped and unmapped numbers are treated alike.
        /// </summary>
        private bool CanRunECMReport(int reportNumber)
        {
            switch ((WsAutosequenceClientReportNumber)reportNumber)
            {
                case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_STATUS:
                case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_VARIANCE:
                case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_CLOSING:
                case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_STATUS_DETAIL:
                case WsAutosequenceClientReportNumber.RPT_REMOVED_RECEPTACLES:
                case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_CLOSING_DETAILED:
                case WsAutosequenceClientReportNumber.RPT_DAILY_ECM:
                case WsAutosequenceClientReportNumber.RPT_DAILY_ECM_BY_SUPERVISOR:
                case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS:
                case WsAutosequenceClientReportNumber.RPT_UNRESOLVED_COUNTING_SESSION_VARIANCES:
                case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_CLOSING_DETAILED:
                case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS_DETAIL:

                case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_STATUS_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_VARIANCE_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_CLOSING_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_STATUS_DETAIL_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_REMOVED_RECEPTACLES_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_CLOSING_DETAILED_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_DAILY_ECM_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_DAILY_ECM_BY_SUPERVISOR_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_UNRESOLVED_COUNTING_SESSION_VARIANCES_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_CLOSING_DETAILED_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS_DETAIL_OFFSET1000:
                    if (ReceptacleHelper.CashManagementOperationsNotSupported(m_OP))
                    {
                        return false;
                    }
                    break;
                case WsAutosequenceClientReportNumber.RPT_CountingSessionDetail:
                case WsAutosequenceClientReportNumber.RPT_CountingSessionDetail_OFFSET1000:
                    if (m_OP.OpsContext.GetDisplayType() == DisplayType.HTML)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Only applies while offline on an HTML display, and there every listed report is refused.
        /// The two closing-detailed reports are not listed and still pass; they are the same two
        /// that ReportDefinition.ECMReportAllowedOffline allows.
        /// </summary>
        private bool CanRunECMAndroidReportOffline(int reportNumber)
        {
            if (m_OP.OfflineState.IsOfflineState && (m_OP.OpsContext.GetDisplayType() == DisplayType.HTML))
            {
                switch ((WsAutosequenceClientReportNumber)reportNumber)
                {
                    case WsAutosequenceClientReportNumber.RPT_CountingSessionDetail:
                    case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_STATUS:
                    case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_VARIANCE:
                    case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_CLOSING:
                    case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_STATUS_DETAIL:
                    case WsAutosequenceClientReportNumber.RPT_REMOVED_RECEPTACLES:
                    case WsAutosequenceClientReportNumber.RPT_DAILY_ECM:
                    case WsAutosequenceClientReportNumber.RPT_DAILY_ECM_BY_SUPERVISOR:
                    case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS:
                    case WsAutosequenceClientReportNumber.RPT_UNRESOLVED_COUNTING_SESSION_VARIANCES:
                    case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS_DETAIL:

                    case WsAutosequenceClientReportNumber.RPT_CountingSessionDetail_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_STATUS_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_VARIANCE_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_CLOSING_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_ECM_COUNTING_SESSION_STATUS_DETAIL_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_REMOVED_RECEPTACLES_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_DAILY_ECM_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_DAILY_ECM_BY_SUPERVISOR_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_UNRESOLVED_COUNTING_SESSION_VARIANCES_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS_DETAIL_OFFSET1000:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Event reports, in base and OFFSET1000 form, are refused when event reporting is disabled
        /// in the property parameters; other numbers pass.
        /// </summary>
        private bool CanRunEventReport(int reportNumber)
        {
            switch ((WsAutosequenceClientReportNumber)reportNumber)
            {
                case WsAutosequenceClientReportNumber.RPT_EVENT_STATUS:
                case WsAutosequenceClientReportNumber.RPT_EVENT_META_STATUS:
                case WsAutosequenceClientReportNumber.RPT_EVENT_HEADCOUNT:
                case WsAutosequenceClientReportNumber.RPT_EVENT_DEPOSIT_STATUS:
                case WsAutosequenceClientReportNumber.RPT_EVENT_SALES_DETAIL:
                case WsAutosequenceClientReportNumber.RPT_EVENT_PAYMENT_DETAIL:
                case WsAutosequenceClientReportNumber.RPT_EVENT_BALANCE_DUE:
                case WsAutosequenceClientReportNumber.RPT_EVENT_STATUS_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_EVENT_META_STATUS_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_EVENT_HEADCOUNT_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_EVENT_DEPOSIT_STATUS_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_EVENT_SALES_DETAIL_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_EVENT_PAYMENT_DETAIL_OFFSET1000:
                case WsAutosequenceClientReportNumber.RPT_EVENT_BALANCE_DUE_OFFSET1000:
                    if (!m_OP.TransactionState.PropertyParm.General.EnableEventsReporting)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Asks the cash management service for its database provider and returns true only for the
        /// exact, case-sensitive string "Oracle"; any other value, including null, gives false.
        /// </summary>
        public bool IsCapsOnOracle(OpsProcessor op)
        {
            var cGwGetDatatbaseProviderReq = new CGwGetDatatbaseProviderReq();
            var cGwGetDatatbaseProviderRsp = new CGwGetDatatbaseProviderRsp();
            op.PostingInterface.SendToCashManagementService(EMsgTypes.EMT_GET_DATATBASE_PROVIDER_REQ, cGwGetDatatbaseProviderReq, cGwGetDatatbaseProviderRsp, null, ref cGwGetDatatbaseProviderRsp.mReturnCode);
                      
            if (cGwGetDatatbaseProviderRsp.mProvider == "Oracle")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Looks the number up in ReportingCommon.SqlOracleReportMapDictionary and returns 0 when
        /// there is no entry; GetReportByNumber then looks for 0 in ReportDictionary.
        /// </summary>
        public int GetOracleReportNumber(int reportNumber)
        {
            int oracleReportNumber = 0;
            if (ReportingCommon.SqlOracleReportMapDictionary.ContainsKey(reportNumber))
            {
                oracleReportNumber = ReportingCommon.SqlOracleReportMapDictionary[reportNumber];
            }
            return oracleReportNumber;
        }
        /// <summary>
        /// Returns the definition for a report number, or null when the requested number or its
        /// mapped number is missing from ReportingCommon.ReportDictionary. When online, with an
        /// online-capable report and the provider flag set, the number is mapped and the requested
        /// one is kept as OriginalReportNumber, so GetReportNumber still yields it for validation.
        /// New definitions get the localized name and empty definition and style strings.
        /// </summary>
        public ReportDefinition GetReportByNumber(int reportNumber)
        {
            if (!ReportingCommon.ReportDictionary.ContainsKey(reportNumber))
            {
                return null;
            }

            CStartAndEndLogger l_Logger = new CStartAndEndLogger("GetReportByNumber", EGatewayAppParams.LOG_ZONE_INDEX.LZ_PAYMENT, ELogLevel.LEVEL_DEBUG1, ELogLevel.LEVEL_DEBUG1);
            l_Logger.mMinLogTime = 0;
            
            uint l_Tick = (uint)System.Environment.TickCount;

            int originalReportNumber = 0;
            // Mapping example: if the map sends 12 to 40, the cache key becomes 40 and a newly
            // built definition stores 12 as its original number.
            if (m_OP.OpsContext.ConnectionStatusIsOnline &&
                ReportDefinition.IsReportAllowedOnline((WsAutosequenceClientReportNumber)reportNumber) &&
                m_ISCAPSOnOracle)
            {
                // RFQ-10146 Resolution : Link between old SQLServer report number and new Oracle report Number
                originalReportNumber = reportNumber;
                l_Logger.Log(" CAPS on oracle , Finding a match for requested report no " + reportNumber);
                reportNumber = GetOracleReportNumber(reportNumber);
                l_Logger.Log(" CAPS on oracle , Found oracle report with key " + reportNumber);  
            }

            var wsReportNumber = (WsAutosequenceClientReportNumber)reportNumber;
            ReportDefinition report;
            // A cache hit returns the shared instance, so its OriginalReportNumber is whatever was
            // recorded when it was first built.
            if (m_ReportDefinitionCache.ContainsKey(wsReportNumber))
            {
                report = m_ReportDefinitionCache[wsReportNumber];
            }
            else
            {
                // The mapped Oracle number may not be in ReportDictionary, because only the
                // requested number was checked above.
                if (!ReportingCommon.ReportDictionary.ContainsKey(reportNumber))
                {
                    l_Logger.End();
                    return null;
                }
                var cachedReport = ReportingCommon.ReportDictionary[reportNumber];
                var name = GetReportNameFromOpsText(wsReportNumber);
                
                l_Logger.AppendTiming(ref l_Tick, "GetReportNameFromOpsText");
                report = new ReportDefinition((int)wsReportNumber, name, "", "",originalReportNumber);
                m_ReportDefinitionCache.Add(wsReportNumber, report);
            }

            l_Logger.End();
            return report;
        }

        /// <summary>
        /// Builds the selectable report list. It walks every WsAutosequenceClientReportNumber value
        /// and keeps those present in ReportingCommon.ReportDictionary that have a non-empty
        /// localized name. It then filters by the current online state and drops the engagement
        /// reports. No database mapping is applied, so the listed numbers are the requested ones.
        /// </summary>
        public List<ReportItem> GetReportItems()
        {
            var reports = new List<ReportItem>();
            foreach (WsAutosequenceClientReportNumber reportNum in CF.GetEnumValues(typeof(WsAutosequenceClientReportNumber)))
            {
                if (ReportingCommon.ReportDictionary.ContainsKey((int)reportNum))
                {
                    var reportName = GetReportNameFromOpsText(reportNum);
                    
                    if (!string.IsNullOrEmpty(reportName))
                    {
                        var item = new ReportItem() { ReportName = reportName, ReportNumber = (int)reportNum };
                        if (MatchOnlineStatus(item) && !IsEngagementReport(item.ReportNumber))
                        {
                            reports.Add(item);
                        }
                    }
                }
            }
            return reports;
        }

        /// <summary>
        /// Returns true for the cash counting session opening status reports and the event status
        /// detail report, in base and OFFSET1000 form, only while m_ShowAllCommands is false; when
        /// it is true, nothing is excluded.
        /// </summary>
        private bool IsEngagementReport(int reportNumber)
        {
            if (m_ShowAllCommands == false)
            {
                switch ((WsAutosequenceClientReportNumber)reportNumber)
                {
                    case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS:
                    case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS_DETAIL:
                    case WsAutosequenceClientReportNumber.RPT_EVENT_STATUS_DETAIL:
                    case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_STATUS_DETAIL_OFFSET1000:
                    case WsAutosequenceClientReportNumber.RPT_EVENT_STATUS_DETAIL_OFFSET1000:
                        {
                            return true;
                        }
                    
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the EReportNamesIds whose value is one less than the report number and returns its
        /// text in the current language; for example, report 5 uses text ID 4. It returns an empty
        /// string when no ID matches, and GetReportItems uses that to skip the report.
        /// </summary>
        private string GetReportNameFromOpsText(WsAutosequenceClientReportNumber reportEnum)
        {
            var name = string.Empty;
            foreach (EReportNamesIds id in CF.GetEnumValues(typeof(EReportNamesIds)))
            {
                if ((int)id == (int)reportEnum - 1)
                {
                    name = m_OP.Text.GetString(id, m_OP.OpsContext.CurrentLangId);
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// With the provider flag set, it requests the OFFSET1000 timecard number directly; either
        /// number still passes through GetReportByNumber and its own mapping rules.
        /// </summary>
        public ReportDefinition GetTimecardReportDef()
        {
            // RFQ-10146 Resolution
            if(m_ISCAPSOnOracle)
            {
                return GetReportByNumber((int)WsAutosequenceClientReportNumber.RPT_TIMECARD_DETAIL_OFFSET1000);
            }
            return GetReportByNumber((int)WsAutosequenceClientReportNumber.RPT_TIMECARD_DETAIL);
        }

        /// <summary>
        /// Checks the privilege whose ID is the report number plus ADHOCREPORT_PRIVILEGE_OFFSET,
        /// added as a ReportPrivileges value, so report 12 needs privilege 31012. It reads m_CS, so
        /// SetCheckSession must have been called.
        /// </summary>
        private bool HasPrivilegeToRunReport(int reportNumber)
        {
            if (!m_CS.EmplSession.RolePrivileges.GetPrivilege(reportNumber + (ReportPrivileges)ADHOCREPORT_PRIVILEGE_OFFSET))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Blocks the report only when the employee lacks the runWithOpenChecks privilege and has
        /// an open check. The end-of-day report is never blocked here.
        /// </summary>
        private bool HasPrivilegeToRunWithOpenCheck(int reportNumber)
        {
            if (reportNumber != (int)Elmetor.LES.SimphonyConstants.WsAutosequenceClientReportNumber.RPT_EOD &&
                !m_CS.EmplSession.RolePrivileges.GetPrivilege(ReportPrivileges.runWithOpenChecks) &&
                SignedInEmployeeHasOpenCheck())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Online, only reports outside the offline-only range qualify; offline, ReportDefinition
        /// decides, and the HTML display flag affects the counting session detail report.
        /// </summary>
        private bool MatchOnlineStatus(ReportItem report)
        {
            if (m_OP.OpsContext.ConnectionStatusIsOnline)
            {
                return ReportDefinition.IsReportAllowedOnline((WsAutosequenceClientReportNumber)report.ReportNumber);
            }
            else
            {
                return ReportDefinition.IsReportAllowedOffline((WsAutosequenceClientReportNumber)report.ReportNumber, (m_OP.OpsContext.GetDisplayType() == DisplayType.HTML));
            }
        }

        /// <summary>
        /// Reports that get a signature line; a new list is built on each call.
        /// </summary>
        private List<WsAutosequenceClientReportNumber> PopulatePrintSignatureLineRptList()
        {
            return new List<WsAutosequenceClientReportNumber>()
            {
                 WsAutosequenceClientReportNumber.RPT_CountingSessionDetail,
                 WsAutosequenceClientReportNumber.RPT_CountingSessionDetail_OFFSET1000,
                 WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_CLOSING_DETAILED,
                 WsAutosequenceClientReportNumber.RPT_CASH_COUNTING_SESSION_OPENING_CLOSING_DETAILED_OFFSET1000
            };
        }

        /// <summary>
        /// Writes each parameter into the report metadata under its Name. The key is first set to
        /// an empty string, then to the first entry of ParameterValues when there is one, and
        /// further entries are ignored. A null or empty list changes nothing, and for a duplicate
        /// name the last parameter wins.
        /// </summary>
        private void SetAdditionalParameters(List<AdditionalReportParameter> additionalParameters, ref ReportBase reportPage)
        {
            if (additionalParameters != null && additionalParameters.Count > 0)
            {
                foreach (AdditionalReportParameter parameter in additionalParameters)
                {
                    reportPage.ReportMetaData[parameter.Name] = string.Empty;
                    if (parameter.ParameterValues != null && parameter.ParameterValues.Count > 0)
                    {
                        if (parameter.AllowMultipleValues)
                        {
                            reportPage.ReportMetaData[parameter.Name] = parameter.ParameterValues.First();
                        }
                        else
                        {
                            reportPage.ReportMetaData[parameter.Name] = parameter.ParameterValues.First();
                        }
                    }
                }
            }
        }

        internal void SetCheckSession(CheckSession mCS)
        {
            this.m_CS = mCS;
        }

        internal void SetDataStoreClient(DataStoreClient mDS)
        {
            this.m_DS = mDS;
        }

        internal void SetOpsProcessor(OpsProcessor mOP)
        {
            this.m_OP = mOP;
        }

        /// <summary>
        /// Fills the metadata with defaults before the run. For most selectable filters the value
        /// is "0" when the report shows that selector and "-1" when it does not. RvcID and
        /// CashManagementRvcID instead fall back to the current revenue center, and TimePeriodID
        /// and ServPeriodID use the current serving period when shown.
        /// ReportBase.SetReportParameters is called last, after every key is in place.
        /// </summary>
        private void SetReportParameters(CStartAndEndLogger logger, ref uint tick, ref ReportBase reportPage)
        {
            reportPage.ReportMetaData["RvcID"] = (reportPage.ShowRvcSelect) ? "0" : m_OP.OpsContext.RvcID.ToString();
            reportPage.ReportMetaData["EmplID"] = (reportPage.ShowEmployeeSelect) ? "0" : "-1";
            reportPage.ReportMetaData["CashierID"] = (reportPage.ShowCashierSelect) ? "0" : "-1";
            reportPage.ReportMetaData["CheckNumber"] = (reportPage.ShowCheckNumberEntry) ? "0" : "-1";
            reportPage.ReportMetaData["TimePeriodID"] = (reportPage.ShowTimePeriodSelect) ?
                m_OP.OpsContext.ServingPeriodId.ToString() : "0";
            reportPage.ReportMetaData["PeriodType"] = m_OP.Text.GetString(EReportLabelsIds.EARLYBIRD, m_OP.OpsContext.CurrentLangId);
            reportPage.ReportMetaData["LangID"] = m_OP.OpsContext.CurrentLangId.ToString();
            reportPage.ReportMetaData["PropHierStrucID"] = m_OP.OpsContext.PropHierStrucID.ToString();
            reportPage.ReportMetaData["ServPeriodID"] = (reportPage.ShowServingPeriod) ? m_OP.OpsContext.ServingPeriodId.ToString() : "-1";
            reportPage.ReportMetaData["FamilyGrpID"] = (reportPage.ShowFamilyGroup) ? "0" : "-1";
            reportPage.ReportMetaData["ReceptacleBalancingItemID"] = m_OP.OpsContext.ReceptacleBalancingItemID.ToString();
            reportPage.ReportMetaData["CurrentWorkstationID"] = m_OP.OpsContext.WorkstationID.ToString();
            reportPage.ReportMetaData["WorkstationLangID"] = m_OP.UwsDef.LangID.ToString();
            reportPage.ReportMetaData["CurrentRvcID"] = m_OP.OpsContext.RvcID.ToString();
            reportPage.ReportMetaData["OperatorID"] = m_OP.OpsContext.EmplSession.OperatorID.ToString();
            reportPage.ReportMetaData["WasteID"] = (reportPage.ShowWasteReasonSelect) ? "0" : "-1";
            reportPage.ReportMetaData["EventID"] = (reportPage.ShowEventSelect) ? "0" : "-1";
            reportPage.ReportMetaData["CMTransactionType"] = (reportPage.ShowCMTransactionTypeSelect) ? "0" : "-1";
            reportPage.ReportMetaData["WeightUnit"] = PrintGuestCheck.GetWeightUnitPrintingId(m_OP.OpsContext.DataStore.ReadPropertyParameter()).ToString();
            // The shift read uses the EmplID and CashierID values written above, so those keys
            // must be set first. The first shift in the returned list becomes ShiftNumber, or "0"
            // when the list is empty.
            if (m_OP.OpsContext.OpsProcessor.TransactionState.RvcParm.Confirm.EnableShiftTracking)
            {
                reportPage.ReportMetaData["ShiftType"] = "Current";
                reportPage.ReadCurrentShiftNumberList(Convert.ToInt64(reportPage.ReportMetaData["EmplID"]), Convert.ToInt64(reportPage.ReportMetaData["CashierID"]));
                if (reportPage.ShiftNumberList != null && reportPage.ShiftNumberList.Count > 0)
                {
                    reportPage.ReportMetaData["ShiftNumber"] = reportPage.ShiftNumberList[0].ID.ToString();
                }
                else
                {
                    reportPage.ReportMetaData["ShiftNumber"] = "0";
                }
            }
            else
            {
                reportPage.ReportMetaData["ShiftType"] = "AllShiftsConsolidated";
                reportPage.ReportMetaData["ShiftNumber"] = "0";
            }
            // Without a signed-in employee session, the login name is blank and tender detail is
            // not restricted.
            if (m_OP.OpsContext.OpsProcessor.EmplSession == null)
            {
                reportPage.ReportMetaData["CurrentUserLogin"] = "";
                reportPage.ReportMetaData["EmpNotAllowedToSeeTenderDetail"] = "0";
            }
            else
            {
                reportPage.ReportMetaData["CurrentUserLogin"] = m_OP.OpsContext.OpsProcessor.EmplSession.Employee.FirstNamePlusLastName;
                reportPage.ReportMetaData["EmpNotAllowedToSeeTenderDetail"] = m_OP.OpsContext.OpsProcessor.EmplSession.RolePrivileges.GetPrivilege(ReportPrivileges.EmployeeNotAllowedToSeeTenderMedia) ? "1" : "0";
            }
            reportPage.ReportMetaData["PropertyName"] = m_OP.OpsContext.OpsProcessor.TransactionState.PropertyParm.HierUnit.Name.ToString();
            reportPage.ReportMetaData["WordWrap"] = m_OP.OpsContext.OpsProcessor.TransactionState.PropertyParm.Report.WrapMenuItemNames.ToString();

            reportPage.ReportMetaData["WorkstationID"] = (reportPage.ShowWorkstationSelect) ? "0" : "-1";
            reportPage.ReportMetaData["CashDrawerNumber"] = (reportPage.ShowCashDrawerSelect) ? "0" : "-1";
            // Start and end are both today's local midnight converted to UTC, so the range covers
            // today only; the Local keys hold the same instant as a local string.
            reportPage.ReportMetaData["StartDateTime"] = FinancialCalendarData.FormatDateTime(DateTime.Today.ToUniversalTime());
            reportPage.ReportMetaData["StartDateTimeLocal"] = DateTime.Today.ToString();
            reportPage.ReportMetaData["EndDateTime"] = FinancialCalendarData.FormatDateTime(DateTime.Today.ToUniversalTime());
            reportPage.ReportMetaData["EndDateTimeLocal"] = DateTime.Today.ToString();
            // Copies the start values, so this must stay after them.
            reportPage.ReportMetaData["ServingPeriodDateTime"] = reportPage.ReportMetaData["StartDateTime"];
            reportPage.ReportMetaData["ServingPeriodDateTimeLocal"] = reportPage.ReportMetaData["StartDateTimeLocal"];
            reportPage.ReportMetaData["ReceptacleType"] = "-1";
            reportPage.ReportMetaData["CashManagementRvcID"] = (reportPage.ShowCashManagementRvcSelect) ? "0" : m_OP.OpsContext.RvcID.ToString();
            reportPage.SetReportParameters(logger, ref tick);
        }

        /// <summary>
        /// Scans the check repository for a check owned by the session employee's database ID,
        /// ignoring autofire checks; the first match returns true.
        /// </summary>
        private bool SignedInEmployeeHasOpenCheck()
        {
            foreach (CGwCheckSummary check in m_OP.CheckInfoRepository.Checks)
            {
                if (check.mEmployeeDbId == m_CS.EmplSession.Employee.EmployeeID.Value && !check.mIsAutofireCheck)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, recording a localized
        /// &lt;Error&gt; element in m_ReportXMLOutput and returning the matching error result. Only
        /// the not-loaded error appends the report number. The later checks use GetReportNumber,
        /// which is the requested number when mapping took place. The two privilege checks run only
        /// when displayReport is true, while the event-reporting check always runs.
        /// </summary>
        private CommandResult ValidateAdHocReport(int reportNumber, ReportDefinition report, bool displayReport)
        {
            if (report == null)
            {
                m_ReportXMLOutput = "<Error>" + PosCoreTransText.Text.GetString(EErrorIds.REPORT_NOT_LOADED, m_OP.CurrentLangId) + " " + reportNumber.ToString() + "</Error>";
                return new CommandResult(EErrorIds.REPORT_NOT_LOADED, reportNumber);
            }

            if (!CanRunECMReport(report.GetReportNumber()))
            {
                m_ReportXMLOutput = "<Error>" + PosCoreTransText.Text.GetString(EErrorIds.CASH_MANAGEMENT_OPERATIONS_NOT_SUPPORTED, m_OP.CurrentLangId) + "</Error>";
                return new CommandResult(EErrorIds.CASH_MANAGEMENT_OPERATIONS_NOT_SUPPORTED);
            }

            if (!CanRunECMAndroidReportOffline(report.GetReportNumber()))
            {
                m_ReportXMLOutput = "<Error>" + PosCoreTransText.Text.GetString(EErrorIds.HTML_REPORT_NOT_SUPPORTED_OFFLINE, m_OP.CurrentLangId) + "</Error>";
                return new CommandResult(EErrorIds.HTML_REPORT_NOT_SUPPORTED_OFFLINE);
            }

            if (displayReport)
            {
                if (!HasPrivilegeToRunReport(report.GetReportNumber()))
                {
                    m_ReportXMLOutput = "<Error>" + PosCoreTransText.Text.GetString(EErrorIds.INSUFFICIENT_PRIVILEGE_TO_PRINT_REPORT, m_OP.CurrentLangId) + "</Error>";
                    return new CommandResult(EErrorIds.INSUFFICIENT_PRIVILEGE_TO_PRINT_REPORT);
                }
                if (!HasPrivilegeToRunWithOpenCheck(report.GetReportNumber()))
                {
                    m_ReportXMLOutput = "<Error>" + PosCoreTransText.Text.GetString(EErrorIds.INSUFFICIENT_PRIVILEGE_TO_RUN_WITH_OPEN_CHECK, m_OP.CurrentLangId) + "</Error>";
                    return new CommandResult(EErrorIds.INSUFFICIENT_PRIVILEGE_TO_RUN_WITH_OPEN_CHECK);
                }
            }

            if (!CanRunEventReport(report.GetReportNumber()))
            {
                m_ReportXMLOutput = "<Error>" + PosCoreTransText.Text.GetString(EErrorIds.EVENTS_NOT_SUPPORTED, m_OP.CurrentLangId) + "</Error>";
                return new CommandResult(EErrorIds.EVENTS_NOT_SUPPORTED);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Only tests that the custom report was found; a failure writes the localized error into
        /// m_ReportXMLOutput.
        /// </summary>
        private CommandResult ValidateCustomReport(int reportNumber, DbCustomReport report)
        {
            if (report == null)
            {
                m_ReportXMLOutput = "<Error>" + PosCoreTransText.Text.GetString(EErrorIds.CUSTOM_REPORT_NOT_FOUND, m_OP.CurrentLangId) + "</Error>";
                return new CommandResult(EErrorIds.CUSTOM_REPORT_NOT_FOUND);
            }
            return CommandResult.Success;
        }
    }
}
