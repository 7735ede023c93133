/*
 * Drives one workstation report from its set-up screen through to its output and printing. The
 * constructor uses the report number to decide which selection controls the screen shows, fills in
 * defaults and view privileges, and resolves where reports are fetched from. HandleCommand then
 * routes Run, Print and Close commands. A run fills a shared ReportMetaData object with
 * parameters, dates, locale and currency settings, and sends a cloned copy to a remote posting
 * service or to an in-process report handler. The results are copied back for the HTML,
 * forty-column, XML and diagnostic views, and printing later reads those same results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Text;
using System.Globalization;

using Elmetor.LES.SimphonyConstants;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Extensibility.Printing;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Printing;
using Elmetor.Ops.Posting;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Reports;
using Elmetor.LES.EGateway;
using Elmetor.LocalReporting;
using Elmetor.PosCore.DataStore;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.TotalsPosting;
using SimphonyUtilities.CPCPlatform;
using SimphonyUtilities.Settings;
using EGatewayRC = Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC;
using TextAttribute = Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAttribute;
using TextAlignment = Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAlignment;
using TextSize = Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextSize;

namespace Elmetor.Ops.Operations.Reports
{
    /// <summary>
    /// Report operation that holds the selection state bound to the report screen and the metadata
    /// sent to the report engine; most methods read or write the shared m_ReportMetaData, so the
    /// order of calls in the constructor and in RunReport matters.
    /// </summary>
    internal class ReportBase : BaseOperations
    {
        /// <summary>
        /// Definition of the report being run; its ReportNumber drives every visibility, parameter
        /// and shift switch, so nearly every member requires it to be non-null.
        /// </summary>
        private Elmetor.Ops.Reports.ReportDefinition m_Report;
        /// <summary>
        /// Panel name to return to when the page is closed; when null, Close only closes the page
        /// and does not switch to another panel.
        /// </summary>
        private string m_ReturnPanelOnClose;
        /// <summary>
        /// URL of the remote report source chosen by InitReportUrl: the posting service URL, or the
        /// default gateway URL when none is configured. It is also passed on as MyLaborURL and to
        /// the print manager.
        /// </summary>
        private string m_ReportUrl;
        /// <summary>
        /// True when the posting service runs on this same service host and the platform is not
        /// Android; RunReport then calls the local handler directly instead of going over the
        /// network.
        /// </summary>
        private bool m_LocalWSIsCAPS;
        /// <summary>
        /// In-process report handler obtained from the gateway environment; it serves direct,
        /// offline and time card runs, and those paths only log when it is null.
        /// </summary>
        private Elmetor.LocalReporting.LocalReportHandler m_ReportHandler;
        /// <summary>
        /// Local gateway URL formed with host "localhost"; it is resolved once per instance and
        /// shown in Diagnostics when the last result came from an offline run.
        /// </summary>
        private string m_LocalGatewayUrl;
        /// <summary>
        /// Line terminator used when joining forty-column lines and diagnostic text.
        /// </summary>
        private const string NewLine = "\r\n";
        /// <summary>
        /// Report numbers at or above this value are reduced by it before the visibility,
        /// shift-prompt, default-view and property-view switches, so report 1023 is handled as 23.
        /// </summary>
        private const int WSR_ORACLE_REPORTS_OFFSET = 1000;

        /// <summary>
        /// Key under which each instance registers itself in OperationData, so other code can find
        /// the active report through that dictionary.
        /// </summary>
        public static string ReportKey = "ReportData";

        /// <summary>
        /// Maps a locale ID to the numeric date format code written to the DTFormatCode metadata
        /// entry; SetCultureInfos uses 112 for any locale not listed, so locale 1031 gives 104 and
        /// an unlisted locale gives 112.
        /// </summary>
        private Dictionary<int, int> LocaleIDToSQLDateFoematCodeTable = new Dictionary<int, int>()
        {
            { 1033, 101 }, { 2057, 103 }, { 1036, 103 }, { 1031, 104 }, { 1040, 105 }, { 1041, 111 }
        };

        /// <summary>
        /// Maps a locale ID to the date pattern written to the DTFormat metadata entry; locales not
        /// listed fall back to "yyyy/MM/dd", while 1031 gives "dd.MM.yyyy".
        /// </summary>
        private Dictionary<int, string> LocaleIDToRDLDateFoematTable = new Dictionary<int, string>()
        {
            { 1033, "MM/dd/yyyy" }, { 2057, "dd/MM/yyyy" }, { 1036, "dd/MM/yyyy" }, { 1031, "dd.MM.yyyy" }, { 1040, "dd-MM-yyyy" }, { 1041, "yyyy/MM/dd" }
        };

        public bool ShowRvcSelect { get; set; }
        public bool ShowCashManagementRvcSelect { get; set; }
        public bool ShowEmployeeSelect { get; set; }
        public bool ShowCashierSelect { get; set; }
        public bool ShowPeriodSelect { get; set; }
        public bool ShowShortPeriodSelectionList { get; set; }
        public bool ShowAutofirePeriodSelectionList { get; set; }
        public bool ShowTimePeriodSelect { get; set; }
        public bool ShowCheckNumberEntry { get; set; }
        public bool ShowCustomDate { get; set; }
        public bool ShowTimeSpan { get; set; }
        public bool ShowPayPeriods { get; set; }
        public bool ShowServingPeriod { get; set; }
        public bool ShowFamilyGroup { get; set; }
        public bool ShowShiftSelect { get; set; }
        public bool ShowWorkstationSelect { get; set; }
        public bool ShowCashDrawerSelect { get; set; }
        public bool ShowCurrentShift { get; set; }
        public bool ShowPropertyView { get; set; }
        public bool ShowWasteReasonSelect { get; set; }
        /// <summary>
        /// Flag to indicate whether to display event selection control
        /// </summary>
        public bool ShowEventSelect { get; set; }

        /// <summary>
        /// Flag to indicate whether to display Cash Management Transaction Type selection control
        /// </summary>
        public bool ShowCMTransactionTypeSelect { get; set; }

        #region View Levels
        /// <summary>
        /// Flag to indicate if a role has privilege to select report business date
        /// </summary>
        public bool ViewAllBusinessDate { get; set; }

        /// <summary>
        /// Flag to indicate if a role has privilege to select report revenue center
        /// </summary>
        public bool ViewAllRevenueCenter { get; set; }

        /// <summary>
        /// Flag to indicate if a role has privilege to select report employee id
        /// </summary>
        public bool ViewAllEmployee { get; set; }

        /// <summary>
        /// Flag to indicate if a role has privilege to select cashier id
        /// </summary>
        public bool ViewAllCashier { get; set; }

        /// <summary>
        /// Flag to indicate if a role has privilege to select report family group
        /// </summary>
        public bool ViewAllFamilyGroup { get; set; }
        #endregion

        /// <summary>
        /// Flag to indicate if report is in HTML layout
        /// </summary>
        public bool IsHtmlOutput { get; set; }

        /// <summary>
        /// Flag to indicate if report is in print layout
        /// </summary>
        public bool IsPrintOutput { get; set; }

        /// <summary>
        /// Flag to indicate if progress message should be displayed
        /// </summary>
        public bool HideProgressMessage { get; set; }

        /// <summary>
        /// Cash Management Privilege ID for C+P service report access control
        /// </summary>
        public long CashManagementPrivilegeID { get; set; }

        /// <summary>
        /// Parameters and results shared by every step of a run; the indexer holds named string
        /// parameters, and typed properties hold outputs, locale and currency settings.
        /// </summary>
        private ReportMetaData m_ReportMetaData = new ReportMetaData();

        private string m_DefaultRevenueCenter;
        public string DefaultRevenueCenter { get { return m_DefaultRevenueCenter; }  set { m_DefaultRevenueCenter = value; OnPropertyChanged("DefaultRevenueCenter"); } }

        private string m_DefaultPeriod;
        public string DefaultPeriod { get { return m_DefaultPeriod; } set { m_DefaultPeriod = value; OnPropertyChanged("DefaultPeriod"); } }

        private bool m_ShowStartTime = true;

        /// <summary>
        /// Defaults to true, like ShowEndTime, and raises a change notification only when the value
        /// actually changes; some report numbers turn it off in the constructor.
        /// </summary>
        public bool ShowStartTime
        {
            get
            {
                return m_ShowStartTime;
            }

            set
            {
                if (m_ShowStartTime != value)
                {
                    m_ShowStartTime = value;
                    OnPropertyChanged("ShowStartTime");
                }
            }
        }

        private bool m_ShowEndTime = true;

        public bool ShowEndTime
        {
            get
            {
                return m_ShowEndTime;
            }

            set
            {
                if (m_ShowEndTime != value)
                {
                    m_ShowEndTime = value;
                    OnPropertyChanged("ShowEndTime");
                }
            }
        }

        private string m_DefaultEmployee;
        public string DefaultEmployee { get { return m_DefaultEmployee; } set { m_DefaultEmployee = value; OnPropertyChanged("DefaultEmployee"); } }

        private string m_DefaultWorkStation;
        public string DefaultWorkStation { get { return m_DefaultWorkStation; } set { m_DefaultWorkStation = value; OnPropertyChanged("DefaultWorkStation"); } }

        private string m_DefaultCashier;
        public string DefaultCashier { get { return m_DefaultCashier; } set { m_DefaultCashier = value; OnPropertyChanged("DefaultCashier"); } }

        private string m_DefaultServingPeriod;
        public string DefaultServingPeriod { get { return m_DefaultServingPeriod; } set { m_DefaultServingPeriod = value; OnPropertyChanged("DefaultServingPeriod"); } }

        private string m_DefaultFamilyGroup;
        public string DefaultFamilyGroup { get { return m_DefaultFamilyGroup; } set { m_DefaultFamilyGroup = value; OnPropertyChanged("DefaultFamilyGroup"); } }

        private string m_DefaultTimePeriod;
        public string DefaultTimePeriod { get { return m_DefaultTimePeriod; } set { m_DefaultTimePeriod = value; OnPropertyChanged("DefaultTimePeriod"); } }

        private string m_DefaultCashDrawer;
        public string DefaultCashDrawer { get { return m_DefaultCashDrawer; } set { m_DefaultCashDrawer = value; OnPropertyChanged("DefaultCashDrawer"); } }

        private string m_DefaultWasteReason;
        public string DefaultWasteReason { get { return m_DefaultWasteReason; } set { m_DefaultWasteReason = value; OnPropertyChanged("DefaultWasteReason"); } }

        private string m_DefaultShift;
        public string DefaultShift { get { return m_DefaultShift; } set { m_DefaultShift = value; OnPropertyChanged("DefaultShift"); } }

        private string m_DefaultShiftNumber;
        public string DefaultShiftNumber { get { return m_DefaultShiftNumber; } set { m_DefaultShiftNumber = value; OnPropertyChanged("DefaultShiftNumber"); } }

        private string m_StartDate;
        public string StartDateTime { get { return m_StartDate; } set { m_StartDate = value; OnPropertyChanged("StartDateTime"); } }

        private string m_EndDate;
        public string EndDateTime { get { return m_EndDate; } set { m_EndDate = value; OnPropertyChanged("EndDateTime"); } }

        private string m_DefaultTimeSpan;
        public string DefaultTimeSpan { get { return m_DefaultTimeSpan; } set { m_DefaultTimeSpan = value; OnPropertyChanged("DefaultTimeSpan"); } }

        private string m_StartDateLocal;
        public string StartDateTimeLocal { get { return m_StartDateLocal; } set { m_StartDateLocal = value; OnPropertyChanged("StartDateTimeLocal"); } }

        private string m_EndDateLocal;
        public string EndDateTimeLocal { get { return m_EndDateLocal; } set { m_EndDateLocal = value; OnPropertyChanged("EndDateTimeLocal"); } }

        private string m_DefaultCheckNumber;
        public string DefaultCheckNumber { get { return m_DefaultCheckNumber; } set { m_DefaultCheckNumber = value; OnPropertyChanged("DefaultCheckNumber"); } }

        /// <summary>
        /// Text currently shown for the report; RunReport sets it to the HTML output, to the
        /// forty-column text wrapped in a pre element, or to the diagnostics, depending on
        /// IsHtmlOutput and IsPrintOutput.
        /// </summary>
        private string m_ReportOutput;
        public string ReportOutput
        {
            get { return m_ReportOutput; }
            set
            {
                m_ReportOutput = value;
                OnPropertyChanged("ReportOutput");
            }
        }

        private string m_DefaultCMTransactionType;
        /// <summery>
        /// Gets the default Cash Management transaction type.
        /// </summery>
        /// 
        public string DefaultCMTransactionType
        {
            get { return m_DefaultCMTransactionType; }
            set
            {
                if(m_DefaultCMTransactionType != value)
                {
                    m_DefaultCMTransactionType = value;
                    OnPropertyChanged("DefaultCMTransactionType");
                }
            }
        }

        private string m_DefaultEvent;

        /// <summary>
        /// Gets the default event
        /// </summary>
        public string DefaultEvent
        {
            get { return m_DefaultEvent; }
            set
            {
                m_DefaultEvent = value;
                OnPropertyChanged("DefaultEvent");
            }
        }

        private string m_DefaultCashManagementRevenueCenter;
        public string DefaultCashManagementRevenueCenter
        {
            get { return m_DefaultCashManagementRevenueCenter; }
            set { m_DefaultCashManagementRevenueCenter = value; OnPropertyChanged("DefaultCashManagementRevenueCenter"); }
        }

        /// <summary>
        /// Gets the object number for the given reporting object.
        /// </summary>
        public virtual int ObjectNumber { get { return m_Report.ReportNumber; } }
        /// <summary>
        /// Gets the name for the given reporting object.
        /// </summary>
        public virtual string ReportName { get { return m_Report.ReportName; } }

        /// <summary>
        /// Flag to have a signature line centered that goes across the page
        /// </summary>
        public virtual bool PrintSignatureLine { get; set; }

        /// <summary>
        /// Gets value indicating this is a custom report.
        /// </summary>
        public virtual bool IsCustomReport
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the Report MetaData Associated with this Report if we have one (could be empty)
        /// </summary>
        public ReportMetaData ReportMetaData
        {
            get { return m_ReportMetaData; }
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        private string m_Status = "";
        /// <summary>
        /// Progress text set while RunReport is creating or running the report; it is cleared to
        /// empty once the fetch finishes normally.
        /// </summary>
        public string Status 
        { 
            get { return m_Status; } 
        }

        /// <summary>
        /// Gets a value indicating if the report is in the process of being updated.
        /// </summary>
        public bool RunningReport
        {
            get { return m_RunningReport; }
        }

        /// <summary>
        /// Returns the stored HTML result, or "&lt;html/&gt;" when no HTML has been produced or the
        /// run cleared it while requesting printable output.
        /// </summary>
        public string HtmlReportOutput 
        { 
            get 
            {
                if (m_ReportMetaData == null || m_ReportMetaData.HtmlReportOutput == null)
                {
                    return "<html/>";                    
                }

                return m_ReportMetaData.HtmlReportOutput; 
            } 
        }

        /// <summary>
        /// Joins the forty-column lines with CRLF after each one, so the lines "A" and "B" give
        /// "A\r\nB\r\n"; with no lines stored it returns the localized EMPTY status text instead.
        /// </summary>
        public string FortyColumnOutput 
        {
            get
            {
                if (m_ReportMetaData == null || m_ReportMetaData.FortyColumnOutput == null)
                {
                    return OP.Text.GetString(OpsText.EStatusMessagesIds.EMPTY, OP.CurrentLangId);
                }

                StringBuilder sb = new StringBuilder();
                foreach (string line in m_ReportMetaData.FortyColumnOutput)
                {
                    sb.Append(line);
                    sb.Append(NewLine);
                }
                return sb.ToString(); 
            }
        }

        /// <summary>
        /// Returns the stored XML result, or an empty string when none exists.
        /// </summary>
        public string XmlReportOutput
        {
            get
            {
                if (m_ReportMetaData == null || m_ReportMetaData.XmlReportOutput == null)
                {
                    return String.Empty;
                }

                return m_ReportMetaData.XmlReportOutput;
            }
        }

        private ObservableCollection<OpsSelectionEntry> m_ShiftNumberList;
        /// <summary>
        /// Gets or sets the shift number list
        /// </summary>
        public ObservableCollection<OpsSelectionEntry> ShiftNumberList
        {
            get { return m_ShiftNumberList; }
            set
            {
                m_ShiftNumberList = value;
                OnPropertyChanged("ShiftNumberList");
            }
        }

        /// <summary>
        /// Gets the shift number list to string
        /// </summary>
        public string ShiftNumberListToString
        {
            // Joins the shift entry names with "|", so entries named "3" and "5" give "3|5", and
            // an empty list gives "0". The list must already have been assigned, for example by
            // ReadShiftNumberList, before this is read.
            get
            {
                if (m_ShiftNumberList.Count == 0)
                {
                    return "0";
                }

                StringBuilder sb = new StringBuilder();
                foreach (OpsSelectionEntry entry in m_ShiftNumberList)
                {
                    sb.Append(entry.Name);
                    sb.Append("|");
                }
                // Drops the separator left after the last name; this line is reached only when at
                // least one entry was appended.
                sb.Remove(sb.Length - 1, 1);

                return sb.ToString();
            }
        }

        bool m_RunningReport;
        bool m_ReportAvailable;

        /// <summary>
        /// Builds a plain-text dump of the last run for display: the engine's diagnostic text, the
        /// URL that served it and every parameter as "name = value".
        /// </summary>
        public string Diagnostics 
        {
            get
            {
                // The whole dump is gated on forty-column output existing, so it returns an empty
                // string whenever no forty-column lines are stored.
                if (m_ReportMetaData == null || m_ReportMetaData.FortyColumnOutput == null)
                {
                    return "";
                }

                StringBuilder sb = new StringBuilder();

                sb.Append(m_ReportMetaData.Diagnostics);
                sb.Append(NewLine);
                sb.Append("Reporting URL");
                sb.Append(NewLine);
                // The Offline flag copied back from the result decides which URL is listed: the
                // local gateway URL for offline runs, otherwise the remote report URL.
                if (m_ReportMetaData.Offline)
                {
                    sb.Append(m_LocalGatewayUrl);
                }
                else
                {
                    sb.Append(m_ReportUrl);
                }
                sb.Append(NewLine);
                sb.Append("Parameters");
                sb.Append(NewLine);
                foreach (ReportParameter param in m_ReportMetaData.ParameterValues)
                {
                    sb.Append("   ");
                    sb.Append(param.Name);
                    sb.Append(" = ");
                    sb.Append(param.ParameterValues);
                    sb.Append(NewLine);
                }
                sb.Append(NewLine);
                return sb.ToString();
            }
        }

        #region Properties for using ReportData object to set the ReportMetaDatas
        public ReportData ReportData { get; set; }
        #endregion

        public ReportBase()
        {
        }

        public ReportBase(OpsProcessor opsProcessor, Elmetor.Ops.Reports.ReportDefinition report, string returnPanel)
            : this(opsProcessor, report)
        {
            m_ReturnPanelOnClose = returnPanel;
        }

        /// <summary>
        /// Main constructor, which the other overloads chain to: the steps below must run in this
        /// order, because later steps read flags set by earlier ones, and the report URL must be
        /// known before any run.
        /// </summary>
        public ReportBase(OpsProcessor opsProcessor, Elmetor.Ops.Reports.ReportDefinition report)
            : this()
        {
            this.OpsProcessor = opsProcessor;
            m_Report = report;

            // Add self to operation data
            if (OperationData == null)
            {
                OperationData = new Dictionary<string, object>();
            }
            // Dictionary.Add throws if the key already exists, so OperationData must not already
            // hold an entry under ReportKey when an instance is built.
            OperationData.Add(ReportKey, this);

            // The switch below sees the reduced number; a report stored as 1023 matches case 23
            // and turns on the revenue center, period, short period list and time period
            // selectors.
            int reportNumber = m_Report.ReportNumber;
            if (reportNumber >= WSR_ORACLE_REPORTS_OFFSET)
            {
                reportNumber -= WSR_ORACLE_REPORTS_OFFSET;
            }
            // setup control visibility
            switch (reportNumber)
            {
                case 23:
                case 1023:
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    ShowShortPeriodSelectionList = true;
                    ShowTimePeriodSelect = true;
                    break;
                case 24:
                case 1024:
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    ShowShortPeriodSelectionList = true;
                    break;
                case 9:
                case 1009:
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    ShowEmployeeSelect = true;
                    break;
                case 7:
                case 32:
                case 38:
                case 41:
                case 1007:
                case 1038:
                case 1041:
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    ShowEmployeeSelect = true;
                    ShowShiftSelect = true;
                    ShowWorkstationSelect = true;
                    ShowCashDrawerSelect = true;
                    ShowCurrentShift = true;
                    break;
                case 10:
                case 45:
                case 1045:
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    ShowEmployeeSelect = true;
                    ShowShiftSelect = true;
                    break;
                case 1:
                case 39:
                case 68:
                case 75:
                case 1001:
                case 1039:
                case 1068:
                case 1075:
                    ShowPeriodSelect = true;
                    break;
                case 2:
                case 15:
                case 16:
                case 18:
                case 26:
                case 31:
                case 40:
                case 43:
                case 1002:
                case 1015:
                case 1016:
                case 1018:
                case 1026:
                case 1040:
                case 1043:
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    break;
                case 17:
                case 1017:
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    ShowFamilyGroup = true;
                    break;
                case 37:
                case 1037:
                    ShowCheckNumberEntry = true;
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    ShowShortPeriodSelectionList = true;
                    ShowTimeSpan = true;
                    break;
                case 14:
                case 33:
                    ShowRvcSelect = true;
                    ShowCashierSelect = true;
                    ShowPeriodSelect = true;
                    ShowShiftSelect = true;
                    ShowWorkstationSelect = true;
                    ShowCashDrawerSelect = true;
                    ShowCurrentShift = true;
                    break;
                case 8:
                case 35:
                case 61:
                case 1008:
                case 1061:
                    ShowRvcSelect = true;
                    ShowEmployeeSelect = true;
                    break;
                case 30:
                case 1030:
                    ShowRvcSelect = true;
                    ShowEmployeeSelect = true;
                    ShowPeriodSelect = true;
                    ShowAutofirePeriodSelectionList = true;
                    break;
                case 36:
                case 1036:
                    ShowRvcSelect = true;
                    ShowEmployeeSelect = true;
                    ShowPeriodSelect = true;
                    ShowShortPeriodSelectionList = true;
                    ShowTimeSpan = true;
                    break;
                case 11:
                case 12:
                case 42:
                case 1011:
                case 1012:
                case 1042:
                    ShowEmployeeSelect = true;
                    ShowPeriodSelect = true;
                    ShowPayPeriods = true;
                    break;
                case 29:
                case 1029:
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    ShowShortPeriodSelectionList = true;
                    break;
                case 25:
                case 1025:
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    ShowShortPeriodSelectionList = true;
                    ShowServingPeriod = true;
                    break;
                case 49:
                case 50:
                case 55:
                case 58:
                case 59:
                case 1049:
                case 1050:
                case 1055:
                case 1058:
                case 1059:
                    ShowCashManagementRvcSelect = true;
                    break;
                case 74:
                case 1074:
                    ShowStartTime = false;
                    ShowEndTime = false;
                    break;
                case 48:
                case 51:
                case 1048:
                case 1051:
                    ShowCashManagementRvcSelect = true;
                    break;
                case 53:
                case 1053:
                    ShowCMTransactionTypeSelect = true;
                    ShowCashManagementRvcSelect = true;
                    ShowStartTime = true;
                    ShowEndTime = true;
                    break;
                case 27:
                case 28:
                case 44:
                case 1027:
                case 1028:
                    ShowRvcSelect = true;
                    break;
                case 62:
                case 1062:
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    ShowEmployeeSelect = true;
                    break;
                case 63:
                case 1063:
                    ShowRvcSelect = true;
                    ShowPeriodSelect = true;
                    ShowFamilyGroup = true;
                    break;
                case 64:
                case 65:
                case 1064:
                case 1065:
                    this.ShowRvcSelect = true;
                    this.ShowPeriodSelect = true;
                    this.ShowWasteReasonSelect = true;
                    break;
                case 66:
                case 67:
                case 1067:
                    this.ShowRvcSelect = false;
                    this.ShowStartTime = false;
                    this.ShowEndTime = false;
                    break;
                case 69:
                case 76:
                case 1069:
                case 1076:
                    this.ShowPeriodSelect = true;
                    this.ShowEmployeeSelect = true;
                    this.ShowEventSelect = true;
                    break;
                case 70:
                case 1070:
                    this.ShowPeriodSelect = true;
                    this.ShowEventSelect = true;
                    break;
                case 71:
                case 77:
                case 1071:
                case 1077:
                    this.ShowPeriodSelect = true;
                    this.ShowEventSelect = true;
                    break;
            }

            // no cash management revenue center selection while offline
            if (opsProcessor.OfflineState.IsOfflineState && ShowCashManagementRvcSelect)
            {
                // Cash management revenue center selection is withdrawn whenever the processor is
                // in offline state, whatever the switch above decided.
                ShowCashManagementRvcSelect = false;
            }

            // Marks cash management reports in the metadata and loads their currency lists; it
            // compares the raw report number, without removing the offset.
            SetCashManagementProperties();

            // no shift tracking means no employee and cashier shift reports
            ShowShiftSelect = ShowShiftSelect && opsProcessor.CheckSession.RvcParm.Confirm.EnableShiftTracking;

            // Because && binds tighter than ||, this reads (ShowPeriodSelect &&
            // !ShowShortPeriodSelectionList) || ShowAutofirePeriodSelectionList. Report 23 gives
            // (true && false) || false, so false; report 30 gives true through the autofire flag;
            // report 1 gives true because it has no short list.
            ShowCustomDate = ShowPeriodSelect &&
                             !ShowShortPeriodSelectionList || ShowAutofirePeriodSelectionList;

            // Initialize view levels
            ViewAllBusinessDate = opsProcessor.EmplSession.RolePrivileges.GetPrivilege(
                ReportPrivileges.VIEW_ALL_BUSINESS_DATE);
            // Each view-all flag comes straight from the signed-in employee's role privileges and
            // is fixed for the life of this instance.
            ViewAllRevenueCenter = opsProcessor.EmplSession.RolePrivileges.GetPrivilege(
                ReportPrivileges.VIEW_ALL_REVENUE_CENTERS);
            ViewAllEmployee = opsProcessor.EmplSession.RolePrivileges.GetPrivilege(
                ReportPrivileges.VIEW_ALL_EMPLOYEES);
            ViewAllCashier = opsProcessor.EmplSession.RolePrivileges.GetPrivilege(
                ReportPrivileges.VIEW_ALL_CASHIERS);
            ViewAllFamilyGroup = opsProcessor.EmplSession.RolePrivileges.GetPrivilege(
                ReportPrivileges.VIEW_ALL_FAMILY_GROUPS);

            // Must follow the switch, because it only acts when ShowRvcSelect is set; otherwise
            // ShowPropertyView keeps its default of false.
            SetPropertyViewAvailability();

            // Fills the default revenue center selections, which depend on the selector flags
            // settled above.
            SetDefaultView();

            // Resolves the remote and local report URLs and the in-process handler that every
            // later run depends on.
            InitReportUrl();

            SetReportPrompt(true, true);
        }

        /// <summary>
        /// Same as the two-argument constructor plus a return panel; a null data argument leaves
        /// ReportData unset rather than overwriting it.
        /// </summary>
        public ReportBase(OpsProcessor opsProcessor, Elmetor.Ops.Reports.ReportDefinition report, string returnPanel, ReportData data)
            : this(opsProcessor, report)
        {
            m_ReturnPanelOnClose = returnPanel;
            if (data != null)
            {
                this.ReportData = data;
            }
        }

        private void SetReportPrompt(bool setHtml, bool set40Col)
        {
        }

        /// <summary>
        /// Always answers true for the base class's PuMeInTheCache query.
        /// </summary>
        public override bool PuMeInTheCache
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Shared across all instances, so only the first InitReportUrl in the process logs its URL
        /// choices at error level; later calls log them at detail level.
        /// </summary>
        static bool m_UrlsLogged = false;
        public void InitReportUrl()
        {
            ELogLevel logLevel = ELogLevel.LOG_DETAIL;
            if (!m_UrlsLogged)
            {
                m_UrlsLogged = true;
                logLevel = ELogLevel.LOG_ERROR;
            }

            // get remote url
            bool useEnterprise = false;
            // Only the exact string "true" enables enterprise retrieval; any other value,
            // including "True", keeps the posting service lookup.
            string configValue = EGatewayEnvironment.Instance.GetConfigValue("UseEntForCAPSRpts", "false");
            if (configValue != null && configValue == "true")
            {
                useEnterprise = true;
                OpsLogger.Log(logLevel, delegate () { return "Online reports will be retrieved from Enterrpise !"; });
            }
            // With enterprise retrieval on, this block is skipped and m_ReportUrl stays as it was,
            // so the gateway fallback below applies when it is still null.
            if (!useEnterprise)
            {
                long serviceID = 0;
                m_ReportUrl = OpsProcessor.DataStore.GetPostingServiceUrl(out serviceID, OP.UwsDef.ServiceHostID);
                if (m_ReportUrl != null)
                {
                    OpsLogger.Log(logLevel, delegate () { return "Online reports will be retrieved from Check and Posting Service at " + m_ReportUrl; });
                    DbService dbService = OpsProcessor.DataStore.ReadServiceByID(DbKey.ServiceID.FromValue((int)serviceID));
                    if (dbService != null)
                    {
                        DbServiceHost dbServiceHostCAPS = OpsProcessor.DataStore.ReadServiceHostByID(dbService.ServiceHostID);
                        if (dbServiceHostCAPS != null)
                        {
                            // The workstation counts as the posting service host only when the
                            // service's host ID equals this workstation's host ID and the platform
                            // is not Android; an Android device always goes through the network
                            // path.
                            m_LocalWSIsCAPS = (SimphonyEnvironment.CPCPlatform.OsPlatformType != EOsPlatformType.Mobile_Android) &&
                                              (dbServiceHostCAPS.ServiceHostID == OP.UwsDef.ServiceHostID);
                            if (m_LocalWSIsCAPS)
                            {
                                OpsLogger.Log(logLevel, delegate () { return "This WS is CAPS also - will run CAPS reports directly"; });
                            }
                        }
                    }
                }
            }
            // Reached when enterprise retrieval is on or no posting service URL was found; the
            // default gateway URL then becomes the remote source.
            if (m_ReportUrl == null)
            {
                m_ReportUrl = EGatewaySettings.DefaultEGatewayUrl;
                OpsLogger.Log(logLevel, delegate () { return "No C+P service configured, online reports will be retrieved from gateway at " + m_ReportUrl; });
            }

            string RptUrlTemp = "";
            // get local url
            if (m_LocalGatewayUrl == null)
            {
                // Resolved only while m_LocalGatewayUrl is null, so a second InitReportUrl call
                // keeps the first local URL and logs an empty RptUrlTemp.
                EGatewayDB.Services.ServiceDefinition def = OpsProcessor.DataStore.GetWSServiceDefinition(OpsProcessor.DbWorkstationID, OP.UwsDef.ServiceHostID);
                if (def != null)
                {
                    RptUrlTemp = m_LocalGatewayUrl = def.FormFullUrl("localhost");
                }
            }
            OpsLogger.Log(logLevel, delegate () { return "Reports Local URL is " + RptUrlTemp;});

            // get Offline Local report handler
            m_ReportHandler = (Elmetor.LocalReporting.LocalReportHandler)EGatewayEnvironment.Instance.GetMessageHandlerManagerHandler((int)EGatewayAppParams.OPERAND_IDENT_ENUM.OPERAND_OPS_REPORT_MSG_HANDLER_ID);
            // The cast result may be null; runs then skip the direct and local paths and log that
            // no handler exists, leaving the report in its failed state.
            if (m_ReportHandler == null)
            {
                OpsLogger.LogAlways("Failed to find local reports handler !");
            }
        }

        #region Ops_Operation_Methods
        public override string SystemTemplate
        {
            get
            {
                return "Operations.Reports.ReportBase";
            }
        }
        public override string Title
        {
            get
            {
                return "Reports";
            }
        }
        /// <summary>
        /// Dispatches screen commands: Timer is ignored, Close leaves the page, Run builds
        /// parameters then runs the report, and Print prints the last result. Other command types
        /// return Success unchanged.
        /// </summary>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            CommandResult cr = CommandResult.Success;
            if (command.Command == OpsCommandType.Timer) { }
            else if (command.Command == OpsCommandType.Close)
            {
                // The page is closed before switching, and the current page number is kept so only
                // the panel changes; with no return panel the current panel stays.
                ClosePage();
                int returnPage = OpsProcessor.OpsContext.PageNumber;
                if (m_ReturnPanelOnClose != null)
                {
                    OpsProcessor.SetCurrentPage(returnPage, m_ReturnPanelOnClose);
                }
            }
            else if (command.Command == OpsCommandType.Run)
            {
                CStartAndEndLogger logger = new CStartAndEndLogger("ReportBase Run", EGatewayAppParams.LOG_ZONE_INDEX.TIMING, ELogLevel.LOG_TIMING, ELogLevel.LOG_TIMING);
                logger.mMinLogTime = 0;
                UInt32 tick = (UInt32)Environment.TickCount;
                // Labor reports need extra parameters built first; when that fails, for example
                // because the employee has no payroll ID, the run is skipped and a not-available
                // error is returned.
                if (!SetReportParameters(logger, ref tick))
                {
                    cr = new CommandResult(OpsText.EErrorIds.UNABLE_TO_PRINT_REPORT_NOT_AVAIL);
                }
                else
                {
                    // The command arguments are passed through as the report type string that
                    // SetReportParams stores in the metadata.
                    cr = RunReport(null, null, logger, ref tick, command.Arguments);
                }
                logger.End();
            }
            else if (command.Command == OpsCommandType.Print)
            {
                cr = PrintReport();
            }
            return cr;
        }
        #endregion

        #region Ops_Methods_For_Offline_Reports
        /// <summary>
        /// These three checks compare the raw report number, not the reduced one, so each listing
        /// names both the plain and offset numbers it accepts.
        /// </summary>
        internal bool IsCashierShiftReport
        {
            get { return ((m_Report.ReportNumber == 14) || (m_Report.ReportNumber == 1014) || (m_Report.ReportNumber == 33)); }
        }
        internal bool IsEmployeeShiftReport
        {
            get { return ((m_Report.ReportNumber == 7) || (m_Report.ReportNumber == 1007) || (m_Report.ReportNumber == 41) || (m_Report.ReportNumber == 1041) || (m_Report.ReportNumber == 10) || (m_Report.ReportNumber == 1010) || (m_Report.ReportNumber == 32) || (m_Report.ReportNumber == 38) || (m_Report.ReportNumber == 1038)); }
        }
        internal bool IsEventReport
        {
            get { return (m_Report.ReportNumber == 69) || (m_Report.ReportNumber == 1069) || (m_Report.ReportNumber == 76) || (m_Report.ReportNumber == 1076) || (m_Report.ReportNumber == 70) || (m_Report.ReportNumber == 1070) || (m_Report.ReportNumber == 71) || (m_Report.ReportNumber == 1071) || (m_Report.ReportNumber == 77) || (m_Report.ReportNumber == 1077); }
        }

        /// <summary>
        /// Fills ShiftNumberList with the shift numbers recorded for an employee or cashier between
        /// two times. It asks the posting service when online and the local posting interface when
        /// offline. With both IDs zero it skips the query and publishes an empty list.
        /// </summary>
        internal void ReadShiftNumberList(long employeeId, long cashierId, DateTime startDateTime, DateTime endDateTime)
        {
            List<int> tempShiftNumberList = new List<int>();
            // Only a non-zero employee or cashier ID triggers a query; zero for both means no
            // shift list is needed.
            if (employeeId != 0 || cashierId != 0)
            {
                AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
                CGwReadShiftNumberListReq req = new CGwReadShiftNumberListReq();
                req.mEmployeeID = employeeId;
                req.mCashierID = cashierId;
                req.mStartDateTime = startDateTime;
                req.mEndDateTime = endDateTime;
                // The online request is sent through the transaction state's posting interface; a
                // failed send or a null list leaves the empty list created above.
                if (!offlineInfo.IsOffline)
                {
                    CGwReadShiftNumberListRsp rsp = new CGwReadShiftNumberListRsp();
                    if (OP.TransactionState.PostingInterface.SendToCheckAndPosting(EMsgTypes.LGW_POST_READ_SHIFT_NUMBER_LIST_REQ,
                        req, rsp, new AppOfflineInfo(OP)).IsSuccess)
                    {
                        if (rsp.mShiftNumberList != null)
                        {
                            tempShiftNumberList = new List<int>(rsp.mShiftNumberList);
                        }
                    }
                }
                else
                {
                    OP.PostingInterface.ReadShiftNumberList(req, out tempShiftNumberList);
                }

                // An empty or missing result shows the failed-to-read error and is replaced by an
                // empty list, so the loop below never sees null.
                if (tempShiftNumberList == null || tempShiftNumberList.Count == 0)
                {
                    OP.ShowError(OpsText.EErrorIds.FAILED_TO_READ_SHIFT_NUMBERS);
                    tempShiftNumberList = new List<int>();
                }
            }

            // Build the result
            ObservableCollection<OpsSelectionEntry> shiftNumbers = new ObservableCollection<OpsSelectionEntry>();
            for (int i = 0; i < tempShiftNumberList.Count; i++)
            {
                // Entries are numbered from 1 in the order received, with the shift number as both
                // name and values; shifts [5, 6] become (1, "5") and (2, "6").
                shiftNumbers.Add(new OpsSelectionEntry(i + 1, tempShiftNumberList[i].ToString(), tempShiftNumberList[i], tempShiftNumberList[i], false));
            }
            ShiftNumberList = shiftNumbers;
        }

        /// <summary>
        /// Like ReadShiftNumberList but asks for the current shift numbers of the revenue center
        /// taken from the RvcID parameter. It shows no error when nothing comes back.
        /// </summary>
        internal void ReadCurrentShiftNumberList(long employeeId, long cashierId)
        {
            AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
            List<int> tempShiftNumberList = new List<int>();

            CGwReadCurrentShiftNumberListReq req = new CGwReadCurrentShiftNumberListReq();
            // A missing or non-numeric RvcID is handed to StringToInt32 as is; the request uses
            // whatever revenue center value that helper leaves.
            MathUtils.StringToInt32(m_ReportMetaData["RvcID"], out req.mRevCtrID);
            req.mHierStrucID = OP.TransactionState.RvcParm.HierStrucID;
            // Employee shift reports use shift type 1 and the employee's instance ID, except
            // reports 10 and 1010, which match neither branch and send the request without a shift
            // type or type ID set here.
            if (IsEmployeeShiftReport && m_Report.ReportNumber != 10 && m_Report.ReportNumber != 1010)
            {
                req.mShiftType = 1;
                if (employeeId > 0)
                {
                    DbEmployee employee = OP.DataStore.ReadEmployeeByID(new DbKey.EmployeeID(employeeId));
                    if (employee != null)
                    {
                        req.mTypeID = employee.EmployeeInstanceID;
                    }
                }
                // Shift counters reset on business date change unless the revenue center option
                // NoIncEmpShift is set; cashiers use NoIncCshrShift the same way.
                req.mResetOnBusDateChange = !OP.TransactionState.RvcParm.General.NoIncEmpShift;
            }
            else if (IsCashierShiftReport)
            {
                req.mShiftType = 2;
                req.mTypeID = cashierId;
                req.mResetOnBusDateChange = !OP.TransactionState.RvcParm.General.NoIncCshrShift;
            }
            // Online requests go to the posting service, and offline ones to the local posting
            // interface, as in ReadShiftNumberList.
            if (!offlineInfo.IsOffline)
            {
                CGwReadCurrentShiftNumberListRsp rsp = new CGwReadCurrentShiftNumberListRsp();
                if (OP.TransactionState.PostingInterface.SendToCheckAndPosting(EMsgTypes.LGW_POST_READ_CURRENT_SHIFT_NUMBER_LIST_REQ,
                    req, rsp, new AppOfflineInfo(OP)).IsSuccess)
                {
                    if (rsp.mCurrentShiftNumberList != null)
                    {
                        tempShiftNumberList = new List<int>(rsp.mCurrentShiftNumberList);
                    }
                }
            }
            else
            {
                OP.PostingInterface.ReadCurrentShiftNumberList(req, out tempShiftNumberList);
            }

            // An empty result becomes an empty list silently, leaving an empty selection rather
            // than showing an error.
            if (tempShiftNumberList == null || tempShiftNumberList.Count == 0)
            {
                tempShiftNumberList = new List<int>();
            }

            // Build the result
            ObservableCollection<OpsSelectionEntry> shiftNumbers = new ObservableCollection<OpsSelectionEntry>();
            for (int i = 0; i < tempShiftNumberList.Count; i++)
            {
                shiftNumbers.Add(new OpsSelectionEntry(i + 1, tempShiftNumberList[i].ToString(), tempShiftNumberList[i], tempShiftNumberList[i], false));
            }
            ShiftNumberList = shiftNumbers;
        }

        /// <summary>
        /// After a shift report, offers to move the employee or cashier to the next shift. It does
        /// so only when shift tracking is on, the workstation is online, and the revenue center
        /// asks for the prompt for that report type.
        /// </summary>
        internal void PromptToIncrementShift()
        {
            if (OP.TransactionState.RvcParm.Confirm.EnableShiftTracking)
            {
                AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
                if (offlineInfo.IsOffline)
                {
                    return;
                }

                // Reduced like the constructor's switch, so 1007 is treated as 7 here, while
                // IsEmployeeShiftReport tests the raw numbers.
                int reportNumber = m_Report.ReportNumber;
                if (reportNumber >= WSR_ORACLE_REPORTS_OFFSET)
                {
                    reportNumber -= WSR_ORACLE_REPORTS_OFFSET;
                }
                switch (reportNumber)
                {
                    case 7:
                    case 10:
                    case 32:
                    case 38:
                    case 41:
                    case 1007:
                    case 1010:
                    case 1038:
                    case 1041:
                        if (OP.TransactionState.RvcParm.Confirm.PromptToIncrementEmployeeShiftAfterShiftReport)
                        {
                            PromptToIncrementEmployeeShift();
                        }
                        break;
                    case 14:
                    case 33:
                        if (OP.TransactionState.RvcParm.Confirm.PromptToIncrementCashierShiftAfterShiftReport)
                        {
                            PromptToIncrementCashierShift();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Needs the change-shift-number privilege and a yes answer; it reads EmplID from the
        /// parameters of the last run, so that run must have stored that parameter.
        /// </summary>
        private void PromptToIncrementEmployeeShift()
        {
            if (OP.EmplSession.RolePrivileges.GetPrivilege(PmcPrivileges.CHANGE_SHIFT_NUMBER) &&
                OP.AskQuestion(OpsText.EPromptsIds.INCREMENT_EMPLOYEE_SHIFT_NUMBER_AFTER_SHIFT_REPORT))
            {
                // Read the employee from tmp metadata
                long employeeId = 0;
                // The first EmplID parameter wins; Convert.ToInt64 turns its text into the ID, and
                // a missing parameter leaves 0, which skips the update.
                foreach (ReportParameter param in m_ReportMetaData.ParameterValues)
                {
                    if (param.Name == "EmplID")
                    {
                        employeeId = Convert.ToInt64(param.ParameterValues);
                        break;
                    }
                }

                if (employeeId > 0)
                {
                    DbEmployee employee = OP.DataStore.ReadEmployeeByID(new DbKey.EmployeeID(employeeId));
                    if (employee != null)
                    {
                        ShiftInfo shiftInfo = null;
                        CommandResult cr = Update.GetEmployeeShiftInfo(OP, employee.EmployeeInstanceID,
                            employee.ShiftNumber, out shiftInfo);
                        if (cr.IsFailed || shiftInfo == null)
                        {
                            OP.ShowError(OpsText.EErrorIds.FAILED_TO_UPDATE_EMPLOYEE_SHIFT, cr.Format());
                            return;
                        }

                        // Update properties related to the current employee shift
                        shiftInfo.RevCtrID = (int)employee.RevCtrID;
                        // The shift advances by exactly one, so shift 4 becomes 5, and it is tied
                        // to the employee's own revenue center before being saved.
                        shiftInfo.ShiftNumber++;
                        cr = Update.UpdateEmployeeShift(OP, employee, shiftInfo);
                        if (cr.IsFailed)
                        {
                            OP.ShowError(OpsText.EErrorIds.FAILED_TO_UPDATE_EMPLOYEE_SHIFT, cr.Format());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow for cashiers, but it needs both CashierID and RvcID from the last run's
        /// parameters, since the cashier is read within a revenue center.
        /// </summary>
        private void PromptToIncrementCashierShift()
        {
            if (OP.EmplSession.RolePrivileges.GetPrivilege(PmcPrivileges.INCREMENT_CASHIER_SHIFT) &&
                OP.AskQuestion(OpsText.EPromptsIds.INCREMENT_CASHIER_SHIFT_AFTER_SHIFT_REPORT))
            {
                // Read the cashier from tmp metadata
                int cashierId = 0;
                int rvcId = 0;
                foreach (ReportParameter param in m_ReportMetaData.ParameterValues)
                {
                    if (param.Name == "CashierID")
                    {
                        cashierId = Convert.ToInt32(param.ParameterValues);
                    }
                    else if (param.Name == "RvcID")
                    {
                        rvcId = Convert.ToInt32(param.ParameterValues);
                    }

                    // The loop stops as soon as both IDs are positive; when either stays 0 no
                    // cashier is read and nothing is changed.
                    if (cashierId > 0 && rvcId > 0)
                    {
                        break;
                    }
                }

                if (cashierId > 0 && rvcId > 0)
                {
                    DbCashier cashier = OP.DataStore.ReadCashierByID(rvcId, new DbKey.CashierID(cashierId));
                    if (cashier != null)
                    {
                        ShiftInfo shiftInfo = null;
                        CommandResult cr = Update.GetCashierShiftInfo(OP, (int)cashier.CashierID,
                            cashier.ShiftNumber, out shiftInfo);
                        if (cr.IsFailed || shiftInfo == null)
                        {
                            OP.ShowError(OpsText.EErrorIds.FAILED_TO_UPDATE_CASHIER_SHIFT, cr.Format());
                            return;
                        }

                        // Update properties related to the current cashier shift
                        shiftInfo.RevCtrID = rvcId;
                        shiftInfo.ShiftNumber++;
                        cr = Update.UpdateCashierShift(OP, cashier, shiftInfo);
                        if (cr.IsFailed)
                        {
                            OP.ShowError(OpsText.EErrorIds.FAILED_TO_UPDATE_CASHIER_SHIFT, cr.Format());
                        }
                    }
                }
            }
        }
        #endregion

        #region Ops_Methods
        /// <summary>
        /// Builds the serialized labor request for labor reports before a run; reports that need no
        /// extra parameters return true untouched. It switches on the raw number, so only the
        /// listed plain and offset numbers match.
        /// </summary>
        public bool SetReportParameters(CStartAndEndLogger logger, ref UInt32 tick)
        {
            bool success = true;

            if (m_Report != null)
            {
                OpsLogger.LogDetailFlow(delegate () { return "Local Report: SetReportParameters for report number=" + m_Report.ReportNumber; });
                // Reports 11 and 42 and their offset forms get the labor detail request, 12 the
                // summary request and 29 the job code request; a false result means the payroll ID
                // lookup failed.
                switch (m_Report.ReportNumber)
                {
                    case 11:
                    case 42:
                    case 1011:
                    case 1042:
                        success = SetEmployeeLaborDetailParams();
                        break;

                    case 12:
                    case 1012:
                        success = SetEmployeeLaborSummaryParams();
                        break;

                    case 29:
                    case 1029:
                        success = SetJobCodeLaborParams();
                        break;

                    default:
                        break;
                }
            }
            return success;
        }

        /// <summary>
        /// Settles the locale and date formats the report engine will use, then copies the
        /// workstation's currency formatting into the metadata.
        /// </summary>
        private void SetCultureInfos()
        {
            try
            {
                // parse locale ID
                if (m_ReportMetaData["LocaleID"] != null &&
                    m_ReportMetaData["LocaleID"] != "")
                {
                    m_ReportMetaData.LocaleID = Convert.ToInt16(m_ReportMetaData["LocaleID"]);
                    // A requested locale is kept only if it is the operator's current locale or
                    // the guest check and customer display locale; any other value falls back to
                    // the current locale.
                    if (m_ReportMetaData.LocaleID != OpsContext.CurrentLocaleId &&
                        m_ReportMetaData.LocaleID != OpsContext.OpsProcessor.CurrentGuestCheckAndCustomerDisplayLocaleId)
                    {
                        m_ReportMetaData.LocaleID = OpsContext.CurrentLocaleId;
                    }
                }
                else
                {
                    m_ReportMetaData.LocaleID = OpsContext.CurrentLocaleId;
                }

                // The format code is filled only when the parameter exists but is empty, so a
                // caller-supplied code is kept as is.
                if (m_ReportMetaData["DTFormatCode"] != null &&
                    m_ReportMetaData["DTFormatCode"] == "")
                {
                    int sqldateFormatCode = 112;

                    if (LocaleIDToSQLDateFoematCodeTable.ContainsKey(m_ReportMetaData.LocaleID))
                    {
                        sqldateFormatCode = LocaleIDToSQLDateFoematCodeTable[m_ReportMetaData.LocaleID];
                    }
                    m_ReportMetaData.DTFormatCode = sqldateFormatCode;
                    m_ReportMetaData["DTFormatCode"] = sqldateFormatCode.ToString();
                }

                if (m_ReportMetaData["DTFormat"] != null &&
                    m_ReportMetaData["DTFormat"] == "")
                {
                    string sqldateFormat = "yyyy/MM/dd";

                    if (LocaleIDToRDLDateFoematTable.ContainsKey(m_ReportMetaData.LocaleID))
                    {
                        sqldateFormat = LocaleIDToRDLDateFoematTable[m_ReportMetaData.LocaleID];
                    }
                    m_ReportMetaData.DTFormat = sqldateFormat;
                    m_ReportMetaData["DTFormat"] = sqldateFormat;
                }
            }
            catch
            {
                // Any parsing failure, such as a LocaleID too large for Int16, resets the locale
                // to the current one but leaves the date format entries as they were.
                m_ReportMetaData.LocaleID = OpsContext.CurrentLocaleId;
            }

            // Currency settings are copied after the try block, so they are set even when locale
            // parsing failed.
            m_ReportMetaData.CurrencySymbol = OpsContext.CheckCurrencySymbol;
            m_ReportMetaData.CurrencyDecimalDigits = OpsContext.CurrentBaseCurrencyDp;
            m_ReportMetaData.CurrencySymbolOnRight = OpsContext.CurrencySymbolOnRight;
            m_ReportMetaData.CurrencyUseThousandSeparator = OpsContext.CurrencyUseThousandSeparator;
            m_ReportMetaData.CurrencyDecimalSeparator = OpsContext.CurrentDecimalSeparator;
            m_ReportMetaData.CurrencyThousandSeparator = OpsContext.CurrentThousandSeparator;
        }


        /// <summary>
        /// Runs the report by calling into the web service and retrieving the report.
        /// </summary>
        protected CommandResult RunReport(string rdl, string style)
        {
            // Convenience overload that times the run with its own logger and passes a null report
            // type.
            CStartAndEndLogger logger = new CStartAndEndLogger("RunReport with RDL and StyleSheet", EGatewayAppParams.LOG_ZONE_INDEX.TIMING, ELogLevel.LOG_TIMING, ELogLevel.LOG_TIMING);
            logger.mMinLogTime = 0;
            UInt32 tick = (UInt32)Environment.TickCount;
            CommandResult cr = RunReport(rdl, style, logger, ref tick, null);
            logger.End();
            return cr;
        }

        /// <summary>
        /// Runs one report end to end. It prepares and checks parameters, lets plugins cancel,
        /// fetches output from the posting service or the local handler, and copies results into
        /// the shared metadata. It then refreshes the bound output properties and notifies plugins.
        /// A date or fetch failure shows an error and still returns Success; only a plugin veto
        /// returns Cancelled.
        /// </summary>
        protected CommandResult RunReport(string rdl, string style, CStartAndEndLogger logger, ref UInt32 tick, string reportType)
        {
            SetCultureInfos();
            // For unconsolidated all-shift runs the shift list is flattened into one "|" string,
            // so ShiftNumberList must already be loaded.
            if (m_ReportMetaData["ShiftType"] == "AllShiftsUnconsolidated")
            {
                m_ReportMetaData["ShiftNumber"] = ShiftNumberListToString;
            }
            DumpReportMetaData(m_ReportMetaData);
            // A start after the end shows the date error and stops before any plugin or network
            // call; unparseable dates count as valid.
            if (!StartEndDatesArValid())
            {
                OP.ShowError(OpsText.EPMCTEXTIds.ERROR_DATE_FROM);
                return CommandResult.Success;
            }
            GetEventStartEndDateTimes();
            GetServingPeriodStartEndDates();
            // Notify listeners (plugins) that a report is about to be run:
            var eventArgs = new OpsReportGeneratedEventArgs(!IsCustomReport ? ObjectNumber : ObjectNumber + 10000);

            // Plugins see the report number, raised by 10000 for custom reports so report 17
            // appears as 10017; if any of them rejects the preview, the run stops with Cancelled.
            if (!OP.RaisePreviewEvents(eventArgs))
            {
                return CommandResult.Cancelled;
            }
            logger.AppendTiming(ref tick, "RaisePreviewEvents");//for performance debugging

            ReportMetaData ret = null;
            EGatewayRC rc = 0;
            bool getPrintable = true;
            bool getKiosk = true;
            bool getXml = true;
            object msg = null;
            int reportTypeCode = 0;
            
            try
            {
                if (HideProgressMessage == false) {
                    msg = OP.ApplicationContext.StartMessageDialogExt(
                        OP.Text.GetString(OpsText.ETitlesIds.REPORTS, OP.CurrentLangId),
                        OP.Text.GetString(OpsText.EStatusMessagesIds.GENERATING_REPORT_PLEASE_WAIT, OP.CurrentLangId));
                }
                logger.AppendTiming(ref tick, "StartMessageDialog");//for performance debugging

                SetReportParams(rdl, style, reportType);
                m_ReportMetaData.Offline = OpsProcessor.OfflineState.IsOfflineState;

                // The metadata decides which outputs to request; only the requested outputs are
                // cleared here and later replaced, so outputs that were not requested keep their
                // previous values.
                m_ReportMetaData.GetReportType(ref getPrintable, ref getKiosk, ref reportTypeCode, ref getXml);
                if (getXml)
                {
                    m_ReportMetaData.XmlReportOutput = null;
                }
                if (getPrintable)
                {
                    m_ReportMetaData.HtmlReportOutput = null;
                }
                // For forty-column output the lines are cleared; when the receipt printer's
                // connection string mentions Bluetooth, the width comes from
                // BTHelper.GetBluetoothNumberOfColumns with the printer and 32. Other printers
                // leave ReportWidth unchanged.
                if (getKiosk)
                {
                    m_ReportMetaData.FortyColumnOutput = new string[0];

                    //get the receipt printer number of columns for checking BT printer number of columns
                    DbPrinter receiptStationPrinter = DS.ReadPrinterByID(OP.UwsDef.Printers.FindPrinterIdNoLookup(PrinterType.RECEIPT_PRINTER_ID));
                    int numberOfColumns = 32;

                    if(null != receiptStationPrinter)
                    {
                        if (receiptStationPrinter.ConnectionString != null && receiptStationPrinter.ConnectionString.Contains("Bluetooth"))
                        {
                            m_ReportMetaData.ReportWidth = BTHelper.GetBluetoothNumberOfColumns(receiptStationPrinter, numberOfColumns);
                        }
                    }
                }

                m_ReportMetaData.DiagnosticMsg = "";
                m_Status = OP.Text.GetString(OpsText.EStatusMessagesIds.REPORTING_CREATING_XML, OP.CurrentLangId);
                m_RunningReport = true;

                // The engine receives a clone so the date reformatting and Offline changes below
                // do not alter the values the screen shows.
                ReportMetaData clonedMetaData = (ReportMetaData)m_ReportMetaData.Clone();

                // Rewrites every date parameter of the copy into the financial calendar's standard
                // format before it leaves the workstation.
                ReformatDateTimeInfo(clonedMetaData);

                logger.AppendTiming(ref tick, "ReportMetaDataClone");//for performance debugging

                this.OpsProcessor.ApplicationContext.StartingLongOperation();
                logger.AppendTiming(ref tick, "StartingLongOperation");//for performance debugging

                ReportCommunications reportCommunications = new ReportCommunications(60, m_ReportUrl);
                // When this workstation is the posting service host, the handler runs the report
                // in process in online mode, and no remote call or offline fallback is tried.
                if (m_LocalWSIsCAPS)
                {
                    clonedMetaData.Offline = false;
                    if (m_ReportHandler != null)
                    {
                        ret = m_ReportHandler.RunSimphonyReport(clonedMetaData, logger, ref tick, ref rc);
                    }
                    else
                    {
                        OpsLogger.LogAlways("No report handler for direct caps report");
                    }
                    logger.AppendTiming(ref tick, "RunReport: CAPS direct");//for performance debugging
                }
                else
                {
                    // Online runs try the remote service first; a null result is logged with the
                    // communications error and falls through to the local handler.
                    if (!clonedMetaData.Offline)
                    {
                        // 1. Try to get report from CAPS
                        ret = reportCommunications.RunRemoteReport(clonedMetaData, EMsgTypes.LGW_RESOLVE_SERVICE_LOCATION_REQ, ref rc);
                        logger.AppendTiming(ref tick, "RunReport: CAPS remote");//for performance debugging
                        if (ret == null)
                        {
                            OpsLogger.LogAlways(string.Format("Failed to get report from CAPS [{0}]", reportCommunications.ErrorString));
                        }
                    }

                    // Reached when offline or when the remote call returned nothing; the copy is
                    // switched to offline mode and run by the local handler.
                    if (ret == null)
                    {
                        // 2. Try local
                        m_Status = OP.Text.GetString(OpsText.EStatusMessagesIds.REPORTING_RUNNING_OFFLINE, OP.CurrentLangId);
                        clonedMetaData.Offline = true;
                        if (m_ReportHandler != null)
                        {
                            ret = m_ReportHandler.RunSimphonyReport(clonedMetaData, logger, ref tick, ref rc);
                        }
                        else
                        {
                            OpsLogger.LogAlways("No report handler for direct local report");
                        }
                        logger.AppendTiming(ref tick, "RunReport: local direct");
                    }
                }

                m_Status = "";
            }
            finally
            {
                // The journal entry and the closing of the progress dialog run even if the fetch
                // throws, so the dialog opened above is always ended.
                AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
                OP.Journal.LogWorkstationReportsExecuted(ReportName);
                {
                    logger.AppendTiming(ref tick, "LogWorkstationReportsExecuted");//for performance debugging
                }
                if (HideProgressMessage == false)
                {
                    OP.ApplicationContext.EndProgress(msg);
                }
                logger.AppendTiming(ref tick, "EndProgress");//for performance debugging
            }

            // Cleared only after the try and finally blocks; an exception leaves the flag set and
            // skips the steps below.
            m_RunningReport = false;
            // Printing is allowed whenever forty-column output was requested, whether or not the
            // fetch succeeded; a failed fetch leaves the cleared or empty lines to print.
            m_ReportAvailable = getKiosk;
            // Success needs both a no-error code and a result; only then are the data source,
            // offline state, requested outputs and diagnostics copied back.
            if (rc == EGatewayRC.EGATEWAY_RC_NO_ERROR && ret != null)
            {
                m_ReportMetaData["DataSource"] = ret["DataSource"];
                m_ReportMetaData.Offline = ret.Offline;
                if (getXml)
                {
                    m_ReportMetaData.XmlReportOutput = ret.XmlReportOutput;
                }
                if (getPrintable)
                {
                    m_ReportMetaData.HtmlReportOutput = ret.HtmlReportOutput;
                }
                if (getKiosk)
                {
                    m_ReportMetaData.FortyColumnOutput = ret.FortyColumnOutput;
                }
                m_ReportMetaData.DiagnosticMsg = ret.DiagnosticMsg;
            }
            else
            {
                // On failure the return code is kept as an RC parameter, the requested HTML and
                // XML outputs get empty documents, and a report-running error is shown.
                m_ReportMetaData["RC"] = rc.ToString();
                OpsLogger.LogAlways(string.Format("Report handler failed RC [{0}] reportMetaData [{1}]", rc, ret != null ? "NonNull" : "Null"));

                if (getXml)
                {
                    m_ReportMetaData.XmlReportOutput = "<Report></Report>";
                }
                if (getPrintable)
                {
                    m_ReportMetaData.HtmlReportOutput = "<html><body></body></html>";
                }
                if (getKiosk)
                {
                    m_ReportMetaData.FortyColumnOutput.Initialize();
                }
                CommandResult cr = new CommandResult(OpsText.EErrorIds.REPORT_RUNNING);
                OP.ShowError(cr);
            }
            if (!getPrintable || !getKiosk)
            {
                SetReportPrompt(!getPrintable, !getKiosk);
            }
            OnPropertyChanged("HtmlReportOutput");
            OnPropertyChanged("FortyColumnOutput");
            OnPropertyChanged("Diagnostics");
            // HTML display takes priority over print layout; when neither flag is set the screen
            // shows the diagnostics text.
            if (IsHtmlOutput)
            {
                ReportOutput = HtmlReportOutput;
            }
            else if (IsPrintOutput)
            {
                ReportOutput = string.Format("<pre>{0}</pre>", FortyColumnOutput);
            }
            else
            {
                ReportOutput = Diagnostics;
            }
            OnPropertyChanged("ReportOutput");
            logger.AppendTiming(ref tick, "OnPropertyChanged");

            // Notify listeners (plugins) that a report has been run:
            eventArgs.SetReportGeneratedEvent();
            // The same event arguments are reused, marked as generated, so plugins receive the
            // report number used for the preview.
            OP.RaiseEvents(eventArgs);

            logger.AppendTiming(ref tick, "RaiseEvents");//for performance debugging
            return CommandResult.Success;
        }

        /// <summary>
        /// Runs with report type "Xml", which GetReportType reads to decide which outputs to
        /// request; this overload reuses the caller's logger and tick.
        /// </summary>
        public CommandResult RunXMLReport(CStartAndEndLogger logger, ref UInt32 tick)
        {
            return RunReport(null, null, logger, ref tick, "Xml");
        }

        /// <summary>
        /// Same as the overload above but with a definition and style sheet, and with its own
        /// timing logger.
        /// </summary>
        public CommandResult RunXMLReport(string rdl, string style)
        {
            CStartAndEndLogger logger = new CStartAndEndLogger("RunReportXML with RDL and StyleSheet", EGatewayAppParams.LOG_ZONE_INDEX.TIMING, ELogLevel.LOG_TIMING, ELogLevel.LOG_TIMING);
            logger.mMinLogTime = 0;
            UInt32 tick = (UInt32)Environment.TickCount;
            CommandResult cr = RunReport(rdl, style, logger, ref tick, "Xml");
            logger.End();
            return cr;
        }

        //reformat the date time format in the meta data retrieved from UI 
        private void ReformatDateTimeInfo(ReportMetaData rptdata)
        {
            // Every parameter whose name contains "Date", such as StartDateTime, EndDateTimeLocal
            // or ServingPeriodStartDateTime, is converted; the match is case-sensitive, so a name
            // containing only "date" is left alone.
            foreach (ReportParameter rp in rptdata.ParameterValues)
            {
                if (rp.Name.Contains("Date"))
                {
                    rp.ParameterValues = ConvertToStandardDataTimeFormat(rp.ParameterValues);
                }
            }
        }

        //if the value is empty, return empty string
        private string ConvertToStandardDataTimeFormat(string value)
        {
            // Null or empty values become "", so unused date parameters pass through without
            // parsing.
            if (value == null || value.Length == 0)
            {
                return "";
            }

            string date = value;
            DateTime dateTime;

            try
            {
                // Parsing tries the operator's culture first, then the thread culture; if both
                // fail the exception leaves the method and aborts the run.
                dateTime = DateTime.Parse(date, OP.CurrentCultureInfo.DateTimeFormat);
            }
            catch
            {
                dateTime = DateTime.Parse(date, CultureInfo.CurrentCulture.DateTimeFormat);
            }

            return FinancialCalendarData.FormatDateTime(dateTime);
        }

        /// <summary>
        /// For serving period reports, turns the chosen serving period into start and end times on
        /// the report's start date. It uses the serving period defined for the workstation's
        /// revenue center.
        /// </summary>
        private void GetServingPeriodStartEndDates()
        {
            if (m_Report != null)
            {
                if ((m_Report.ReportNumber == 25) ||
                    (m_Report.ReportNumber == 1025))
                {
                    int servPeriodID = 0;
                    CF.TryParse(m_ReportMetaData["ServPeriodID"], out servPeriodID);
                    if (servPeriodID > 0)
                    {
                        DbServingPeriod servingPeriod =
                            OpsProcessor.DataStore.ReadServingPeriodByID((int)OpsProcessor.CurrentWsRvcId, new DbKey.ServingPeriodID(servPeriodID));
                        if (servingPeriod != null)
                        {
                            DateTime busDateStart = GetStartDateLocal();
                            DateTime busDateEnd = busDateStart;
                            // A start hour after the end hour means the period crosses midnight:
                            // start 22:00 and end 02:00 on business date D give D 22:00 to D+1
                            // 02:00. Equal hours stay on the same day.
                            if (servingPeriod.Period.StartHour > servingPeriod.Period.EndHour)
                            {
                                busDateEnd = busDateEnd.AddDays(1);
                            }

                            DateTime startDateTime = new DateTime(busDateStart.Year, busDateStart.Month, busDateStart.Day,
                                    servingPeriod.Period.StartHour, servingPeriod.Period.StartMinute, 0);

                            DateTime endDateTime = new DateTime(busDateEnd.Year, busDateEnd.Month, busDateEnd.Day,
                                    servingPeriod.Period.EndHour, servingPeriod.Period.EndMinute, 0);

                            m_ReportMetaData["ServingPeriodStartDateTime"] = FinancialCalendarData.FormatDateTime(startDateTime);
                            m_ReportMetaData["ServingPeriodEndDateTime"] = FinancialCalendarData.FormatDateTime(endDateTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches Group Event Def row based on the event id passed in the report metadata and 
        /// populates event start and end datetimes local.
        /// </summary>
        private void GetEventStartEndDateTimes()
        {
            // For event reports with an event ID, the event's own times replace the report window;
            // without an ID, the window's local start and end are copied.
            if (m_Report != null && IsEventReport)
            {
                int eventId = 0;
                CF.TryParse(m_ReportMetaData["EventID"], out eventId);
                if (eventId > 0)
                {
                    DbGroupEventDef groupEventDef =
                        OP.DataStore.ReadGroupEventDefByID(new DbKey.GroupEventDefID(eventId));
                    if (groupEventDef != null)
                    {
                        // Event times are stored in UTC and converted to the property's time zone
                        // before formatting.
                        DateTime eventStartDateTimeLocal = TimeZoneInformation.FromUniversalTime(GroupEventPostingHelper.GetPropertyTZIndex(OP), groupEventDef.StartDateTime);
                        DateTime eventEndDateTimeLocal = TimeZoneInformation.FromUniversalTime(GroupEventPostingHelper.GetPropertyTZIndex(OP), groupEventDef.EndDateTime);

                        m_ReportMetaData["EventStartDateTimeLocal"] = FinancialCalendarData.FormatDateTime(eventStartDateTimeLocal);
                        m_ReportMetaData["EventEndDateTimeLocal"] = FinancialCalendarData.FormatDateTime(eventEndDateTimeLocal);
                    }
                }
                else//eventId <= 0
                {
                    // Copying the window keeps the Event parameters filled, so the engine always
                    // receives both values for event reports.
                    m_ReportMetaData["EventStartDateTimeLocal"] = m_ReportMetaData["StartDateTimeLocal"];
                    m_ReportMetaData["EventEndDateTimeLocal"] = m_ReportMetaData["EndDateTimeLocal"];
                }
            }
        }

        /// <summary>
        /// True only strictly between the minimum and maximum dates, so DateTime.MinValue counts as
        /// invalid.
        /// </summary>
        private bool IsValidDateTime(DateTime dateTime)
        {
            return dateTime.Date > DateTime.MinValue && dateTime.Date < DateTime.MaxValue;
        }
        /// <summary>
        /// Serializes the business date range, pay period and employee payroll ID into
        /// EmployeeLaborRequestParams; it returns false, storing nothing, when no payroll ID can be
        /// found.
        /// </summary>
        private bool SetEmployeeLaborDetailParams()
        {
            ELMETOR.myLabor.Proxy.Parameters.EmployeeLaborRequestParams taskLaborRequestParams = new ELMETOR.myLabor.Proxy.Parameters.EmployeeLaborRequestParams();

            taskLaborRequestParams.startBusinessDate = GetStartBusinessDate();
            taskLaborRequestParams.endBusinessDate = GetEndBusinessDate();
            taskLaborRequestParams.payPeriod = GetPayPeriod();

            // For employee ID -1 the lookup succeeds without changing payrollIdent, so the request
            // goes out with its default payroll value.
            if (GetEmployeePayrollID(ref taskLaborRequestParams.payrollIdent))
            {
                string messageString = Serializer.ObjectToXml(taskLaborRequestParams);
                m_ReportMetaData["EmployeeLaborRequestParams"] = messageString;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the same request as SetEmployeeLaborDetailParams under the same key; only the
        /// report number that calls it differs.
        /// </summary>
        private bool SetEmployeeLaborSummaryParams()
        {
            ELMETOR.myLabor.Proxy.Parameters.EmployeeLaborRequestParams taskLaborRequestParams = new ELMETOR.myLabor.Proxy.Parameters.EmployeeLaborRequestParams();

            taskLaborRequestParams.startBusinessDate = GetStartBusinessDate();
            taskLaborRequestParams.endBusinessDate = GetEndBusinessDate();
            taskLaborRequestParams.payPeriod = GetPayPeriod();

            if (GetEmployeePayrollID(ref taskLaborRequestParams.payrollIdent))
            {
                string messageString = Serializer.ObjectToXml(taskLaborRequestParams);
                m_ReportMetaData["EmployeeLaborRequestParams"] = messageString;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs only the start business date and the revenue center's object number, so it always
        /// succeeds; a bad RvcID sends 0 as the reference.
        /// </summary>
        private bool SetJobCodeLaborParams()
        {
            ELMETOR.myLabor.Proxy.Parameters.JobCodeTotalsRequestParams jobCodeTotalsRequestParams = new ELMETOR.myLabor.Proxy.Parameters.JobCodeTotalsRequestParams();

            jobCodeTotalsRequestParams.businessDate = GetStartBusinessDate();
            jobCodeTotalsRequestParams.revenueCenterPOSRef = GetRvcPosRef();

            string messageString = Serializer.ObjectToXml(jobCodeTotalsRequestParams);
            m_ReportMetaData["JobCodeTotalsRequestParams"] = messageString;

            return true;
        }

        /// <summary>
        /// Runs the labor detail report for one employee's current pay period through the
        /// in-process handler and returns its forty-column lines, or null on any failure. It
        /// overwrites the shared metadata parameters it sets.
        /// </summary>
        public string[] GetPrintTimeCardOutput(long employeeId)
        {
            CStartAndEndLogger logger = new CStartAndEndLogger("GetPrintTimeCardOutput", EGatewayAppParams.LOG_ZONE_INDEX.TIMING, ELogLevel.LOG_TIMING, ELogLevel.LOG_TIMING);
            logger.mMinLogTime = 0;
            UInt32 tick = (UInt32)Environment.TickCount;

            SetCultureInfos();
            m_ReportMetaData["EmplID"] = employeeId.ToString();
            m_ReportMetaData["PeriodType"] = "CurrentPayPeriod";
            // Minimum dates stand for an open range here: GetStartBusinessDate turns this into the
            // minimum date plus 12 hours, so still the minimum date, and GetEndBusinessDate leaves
            // the minimum date unchanged because IsValidDateTime rejects it.
            m_ReportMetaData["StartDateTime"] = DateTime.MinValue.ToString();
            m_ReportMetaData["EndDateTime"] = DateTime.MinValue.ToString();
            m_ReportMetaData["LangID"] = OP.OpsContext.CurrentLangId.ToString();
            m_ReportMetaData["PropHierStrucID"] = OP.OpsContext.PropHierStrucID.ToString();

            if (!SetEmployeeLaborDetailParams())
            {
                OpsLogger.LogAlways("Local Report: SetPrintTimeCardOutput Failed to get employee labor detail param");
                return null;
            }

            SetReportParams(null, null, "40Col");
            m_ReportMetaData.HtmlReportOutput = null;
            m_ReportMetaData.FortyColumnOutput = new string[0];
            // Forced offline and sent to the local handler directly, with no remote attempt; a
            // missing handler only logs and yields null.
            m_ReportMetaData.Offline = true;

            ReportMetaData ret = null;
            EGatewayRC rc = 0;

            //for JIT, use report handler for in proc call
            if (m_ReportHandler != null)
            {
                ret = m_ReportHandler.RunSimphonyReport(m_ReportMetaData, logger, ref tick, ref rc);
            }
            else
            {
                OpsLogger.LogAlways("No report handler for direct timecard report");
            }

            logger.End();

            if (rc == EGatewayRC.EGATEWAY_RC_NO_ERROR && ret != null)
            {
                return ret.FortyColumnOutput;
            }
            OpsLogger.LogAlways("Local Report: GetPrintTimeCardOutput Failed to run report");
            return null;
        }

        /// <summary>
        /// Turns the RvcID parameter into that revenue center's object number; a missing or
        /// non-numeric value, or an unknown center, gives 0, with parse errors logged.
        /// </summary>
        private int GetRvcPosRef()
        {
            int posRef = 0;

            try
            {
                int revCtrId = int.Parse(m_ReportMetaData["RvcID"]);
                if (revCtrId > 0)
                {
                    DbRvcConfiguration rvcConfig = DS.ReadRvcConfigurationByID(new DbKey.RevCtrID(revCtrId));
                    if (rvcConfig != null)
                    {
                        posRef = rvcConfig.ObjectNumber;
                    }
                }
            }
            catch (Exception e)
            {
                OpsLogger.LogAlways("Local Report: GetRvcPosRef Failed! Exception: " + e.Message);
            }

            return posRef;
        }

        /// <summary>
        /// Adds 12 hours before taking the date, so a start of 23:00 on day D gives business date
        /// D+1 and a start of 04:00 on D gives D. A format error logs and yields the minimum date.
        /// </summary>
        private DateTime GetStartBusinessDate()
        {
            DateTime businessDate = DateTime.MinValue;

            try
            {
                businessDate = DateTime.Parse(m_ReportMetaData["StartDateTime"]);
                businessDate = businessDate.AddMinutes(720);
            }
            catch (FormatException)
            {
                OpsLogger.LogAlways("Local Report: GetStartBusinessDate format exception! " + m_ReportMetaData["StartDateTime"]);
            }

            return businessDate.Date;
        }

        /// <summary>
        /// Adds 12 hours and then subtracts a day, so an end of 00:00 on D+1 gives business date D.
        /// The minimum date skips the shift and is returned as is.
        /// </summary>
        private DateTime GetEndBusinessDate()
        {
            DateTime businessDate = DateTime.MinValue;

            try
            {
                businessDate = DateTime.Parse(m_ReportMetaData["EndDateTime"]);
                if (IsValidDateTime(businessDate))
                {
                    businessDate = businessDate.AddMinutes(720);
                    businessDate = businessDate.AddDays(-1);
                }
            }
            catch (FormatException)
            {
                OpsLogger.LogAlways("Local Report: GetEndBusinessDate format exception! " + m_ReportMetaData["EndDateTime"]);
            }

            return businessDate.Date;
        }

        /// <summary>
        /// Parses the local start parameter and keeps only its date; a format error logs and falls
        /// back to today.
        /// </summary>
        private DateTime GetStartDateLocal()
        {
            DateTime businessDate = DateTime.Now;

            try
            {
                businessDate = DateTime.Parse(m_ReportMetaData["StartDateTimeLocal"]);
            }
            catch (FormatException)
            {
                OpsLogger.LogAlways("Local Report: GetStartDateTimeLocal format exception! " + m_ReportMetaData["StartDateTimeLocal"]);
            }

            return businessDate.Date;
        }

        /// <summary>
        /// Looks up the payroll ID for the EmplID parameter; long.Parse throws if that parameter is
        /// not numeric.
        /// </summary>
        private bool GetEmployeePayrollID(ref string payrollID)
        {
            long employeeId = long.Parse(m_ReportMetaData["EmplID"]);
            // -1 succeeds without a lookup; 0, other negatives, an unknown employee or an empty
            // payroll ID all log and return false.
            if (employeeId == -1)
            {
                return true;
            }
            else if (employeeId > 0)
            {
                DbEmployee employee = DS.ReadEmployeeByID(new DbKey.EmployeeID(employeeId));
                if (employee != null)
                {
                    payrollID = employee.PayrollID;
                    return !string.IsNullOrEmpty(payrollID);
                }
            }

            OpsLogger.LogAlways(string.Format("Cannot run report as employee [{0}] does not have a payroll ID", employeeId));
            return false;
        }

        /// <summary>
        /// Maps the period type to the labor service's pay period flag: CurrentPayPeriod gives "1",
        /// PreviousPayPeriod gives "0", and anything else gives null.
        /// </summary>
        private string GetPayPeriod()
        {
            string payPeriod = null;

            try
            {
                string periodType = m_ReportMetaData["PeriodType"];
                if (periodType == "CurrentPayPeriod")
                {
                    payPeriod = "1";
                }
                else if(periodType == "PreviousPayPeriod")
                {
                    payPeriod = "0";
                }
            }
            catch (Exception e)
            {
                OpsLogger.LogAlways("Local Report: GetPayPeriod Failed! Exception: " + e.Message);
            }

            return payPeriod;
        }
        #endregion

        /// <summary>
        /// Executes the printing of the report.
        /// <returns>Returns success/failure result</returns>
        /// </summary>
        protected CommandResult PrintReport()
        {
            DumpReportMetaData(m_ReportMetaData);

            // This will return failure occurs if report not run
            if (!m_ReportAvailable)
            {
                // Fails unless the last run requested forty-column output, so Print before any Run
                // returns the not-available error.
                return new CommandResult(OpsText.EErrorIds.UNABLE_TO_PRINT_REPORT_NOT_AVAIL);
            }

            // Uses the workstation's report printer with its backup; with no report printer
            // configured, nothing is printed and an error result is returned.
            DbPrinter receipt = this.OpsProcessor.DataStore.ReadPrinterByID(OP.UwsDef.Printers.ReportPrinterId());
            DbPrinter backupPrinter = this.OpsProcessor.DataStore.ReadPrinterByID(OP.UwsDef.Printers.BackupPrinterId());
            if (receipt == null)
            {
                return new CommandResult(OpsText.EErrorIds.UNABLE_TO_PRINT_REPORT_NO_PRINTER);
            }
            PrintGeneric pg = new PrintGeneric(OP.DataStore, receipt, backupPrinter, OP.UwsDef, OP.CurrentLangId, string.Empty);

            // Offline results get a centered banner above the compressed report lines, so
            // printouts show where the data came from.
            if (m_ReportMetaData.Offline)
            {
                pg.Add(" ** OFFLINE **", TextAttribute.NORMAL, TextAlignment.CENTER, TextSize.Normal);
            }

            // Add the report printer contents
            pg.Add(m_ReportMetaData.FortyColumnOutput, TextAttribute.NORMAL, TextAlignment.LEFT, TextSize.Compressed);

            PrintSignatureLineToReport(pg);

            // Ask the report printer to fully cut after it prints it in case the user used tear off paper
            pg.BAddFullCut = true;

            // The job is submitted without supervision, together with the HTML output and the
            // report URL, and Success is returned once it is handed over.
            PrintManager.SubmitUnsupervisedJob(pg, m_ReportMetaData.HtmlReportOutput, m_ReportUrl);

            return CommandResult.Success;
        }

        /// <summary>
        /// When PrintSignatureLine is set, adds a centered block of two blank lines, a 40-character
        /// X signature rule and two more blank lines after the report.
        /// </summary>
        private void PrintSignatureLineToReport(PrintGeneric generic)
        {
            if (PrintSignatureLine)
            {
                string signatureLine = "                                        ";
                generic.Add(signatureLine, TextAttribute.NORMAL, TextAlignment.CENTER, TextSize.Compressed);
                generic.Add(signatureLine, TextAttribute.NORMAL, TextAlignment.CENTER, TextSize.Compressed);
                generic.Add("X_______________________________________", TextAttribute.NORMAL, TextAlignment.CENTER, TextSize.Compressed);
                generic.Add(signatureLine, TextAttribute.NORMAL, TextAlignment.CENTER, TextSize.Compressed);
                generic.Add(signatureLine, TextAttribute.NORMAL, TextAlignment.CENTER, TextSize.Compressed);
            }
        }

        /// <summary>
        /// Returns the start and end times of the calendar's current business date; the processor
        /// argument is not used.
        /// </summary>
        public static BusinessDateTimes GetBusinessDateTime(OpsProcessor op, FinancialCalendarData calendarData)
        {
            return calendarData.GetBusinessDateTime(calendarData.BusinessDate);
        }

        /// <summary>
        /// Lists the reduced report numbers whose default revenue center may follow the
        /// workstation's default-view toggles; 1018 and 1027 are reduced to 18 and 27 before the
        /// check.
        /// </summary>
        public static bool CanSupportDefaultView(int reportNumber)
        {
            if (reportNumber >= WSR_ORACLE_REPORTS_OFFSET)
            {
                reportNumber -= WSR_ORACLE_REPORTS_OFFSET;
            }
            switch (reportNumber)
            {
                case 7:
                case 8:
                case 9:
                case 10:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 27:
                case 28:
                case 29:
                case 32:
                case 33:
                case 35:
                case 36:
                case 37:
                case 38:
                case 41:
                case 43:
                case 44:
                case 46:
                case 48:
                case 49:
                case 50:
                case 51:
                case 53:
                case 55:
                case 57:
                case 58:
                case 59:
                case 61:
                case 62:
                case 63:
                case 64:
                case 65:
                case 66:
                case 67:
                case 1018:
                case 1027:
                case 1028:
                case 1029:
                case 1046:
                case 1048:
                case 1049:
                case 1050:
                case 1051:
                case 1053:
                case 1055:
                case 1057:
                case 1058:
                case 1059:
                case 1061:
                case 1062:
                case 1063:
                case 1064:
                case 1067:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Compares the start and end parameters parsed in the operator's culture; equal times are
        /// valid.
        /// </summary>
        private bool StartEndDatesArValid()
        {
            DateTime startDate, endDate;
            try
            {
                startDate = DateTime.Parse(m_ReportMetaData["StartDateTime"], OpsContext.OpsProcessor.CurrentCultureInfo.DateTimeFormat);
                endDate = DateTime.Parse(m_ReportMetaData["EndDateTime"], OpsContext.OpsProcessor.CurrentCultureInfo.DateTimeFormat);
            }
            catch
            {
                // If either date fails to parse, both become now, so the check passes and the run
                // goes on.
                startDate = endDate = DateTime.Now;
            }
            return startDate <= endDate;
        }

        private bool IsEventIDValid()
        {
            if (IsEventReport)
            {
                long eventID = 0;
                MathUtils.StringToInt64(m_ReportMetaData["EventID"], out eventID);
                return eventID > 0;
            }
            return true;
        }

        private void DumpReportMetaData(ReportMetaData r)
        {
        }

        /// <summary>
        /// Writes the definition and style sheet, storing empty strings for null, then the fixed
        /// parameters every run sends: report number, custom flag as "True" or "False", labor URL,
        /// languages, report type and void count mode.
        /// </summary>
        private void SetReportParams(string rdl, string style, string reportType)
        {
            if (String.IsNullOrEmpty(rdl))
            {
                m_ReportMetaData.ReportDefinition = "";
            }
            else
            {
                m_ReportMetaData.ReportDefinition = rdl;
            }

            if (String.IsNullOrEmpty(style))
            {
                m_ReportMetaData.StyleSheet = "";
            }
            else
            {
                m_ReportMetaData.StyleSheet = style;
            }

            // ObjectNumber comes from the report definition unless a subclass overrides it.
            m_ReportMetaData["ReportNumber"] = ObjectNumber.ToString();
            m_ReportMetaData["IsCustomReport"] = IsCustomReport.ToString();
            m_ReportMetaData["MyLaborURL"] = m_ReportUrl;

            SetLangInfo();

            m_ReportMetaData["ReportType"] = reportType;
            if (OpsContext.OpsProcessor.TransactionState.PropertyParm.Report.DecrementVoidItemCount)
            {
                m_ReportMetaData["DecrementVoidItemCount"] = "1";
            }
            else
            {
                m_ReportMetaData["DecrementVoidItemCount"] = "0";
            }
        }

        /// <summary>
        /// Stores each configured language under a running index starting at 0, in the order the
        /// language dictionary yields its values.
        /// </summary>
        private void SetLangInfo()
        {
            int itacount = 0;
            var langIFs = OP.DataStore.ReadLanguages();
            foreach (var lang in langIFs.Values)
            {
                m_ReportMetaData.SetLangInfo(itacount, (int)lang.LangID, lang.AltTrnFile);
                itacount++;
            }
        }
        /// <summary>
        /// Sets the default revenue center selections. The normal selector defaults to the
        /// workstation's revenue center number, or to "0" when the default-view toggle for this
        /// report is off. The cash management selector defaults to the workstation's revenue center
        /// ID.
        /// </summary>
        private void SetDefaultView()
        {
            if (ShowRvcSelect || ShowCashManagementRvcSelect)
            {
                String bRvc = this.OpsProcessor.OpsContext.RvcNumber.ToString();
                if (CanSupportDefaultView(m_Report.GetReportNumber()))
                {
                    // The toggle is used only when the bit list has at least as many entries as
                    // the report number; otherwise the workstation's revenue center stays the
                    // default.
                    BitList toggles = new BitList(this.OpsProcessor.CheckSession.RvcParm.Confirm.WorkstationReportsDefaultView);
                    if (toggles != null && toggles.Count >= m_Report.GetReportNumber())
                    {
                        bRvc = toggles.GetOption(m_Report.GetReportNumber()) ? bRvc : "0";
                    }
                }
                if (ShowRvcSelect)
                {
                    DefaultRevenueCenter = bRvc;
                }

                if (ShowCashManagementRvcSelect)
                {
                    // Uses the workstation's revenue center ID, not the RvcNumber used for the
                    // other selector.
                    DefaultCashManagementRevenueCenter = this.OpsProcessor.CurrentWsRvcId.Value.ToString();
                }
            }
        }

        /// <summary>
        /// Picks the cash management revenue center default from what the employee may see: "0"
        /// when every revenue center of the property is visible, otherwise the workstation's own
        /// center if visible, else the first visible center, else "-1". A property with no revenue
        /// center rows counts as all visible.
        /// </summary>
        internal void SetDefaultCashManagementRevenueCenter()
        {
            // Find out which revenue centers the user can see for this property.
            bool viewAll = true;
            bool currentVisible = false;
            // The same hierarchy is read twice, once to find this property's rows and once to find
            // revenue center rows that share their hierarchy structure ID.
            List<DbVHierarchy> propertyElements = OP.DataStore.ReadAllVHierarchy();
            List<DbVHierarchy> rvcElements = OP.DataStore.ReadAllVHierarchy();
            List<long> rvcVisability = OP.GetEmployeeCMReportingRevenueCenters((long)OP.EmplSession.EmployeeId, OP.OpsContext.PropertyID, CashManagementPrivilegeID);
            foreach (DbVHierarchy rp in propertyElements)
            {
                if (rp.PropertyID == OP.OpsContext.PropertyID)
                {
                    foreach (DbVHierarchy rl in rvcElements)
                    {
                        if (rl.PropHierStrucID == rp.PropHierStrucID && rl.RevCtrID != 0)
                        {
                            bool found = false;
                            foreach (long curRvcID in rvcVisability)
                            {
                                // The workstation's center is marked visible when it appears in
                                // the list before the scan stops at a match; the scan runs once
                                // for each revenue center row of the property.
                                if (curRvcID == (int)(OP.CurrentWsRvcId))
                                    currentVisible = true;
                                if (curRvcID == rl.RevCtrID)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (found == false)
                            {
                                viewAll = false;
                            }
                        }
                    }
                }
            }
            // viewAll stays true only if every revenue center row found above appears in the
            // employee's visible list.
            if (viewAll) //Admin viewing all revenue centers.
            {
                DefaultCashManagementRevenueCenter = "0";     
            }
            else if (currentVisible)
            {
                DefaultCashManagementRevenueCenter = OP.CurrentWsRvcId.Value.ToString(); 
            }
            else if (rvcVisability.Count > 0)
            {
                DefaultCashManagementRevenueCenter = rvcVisability[0].ToString();
            }
            else
            {
                DefaultCashManagementRevenueCenter = "-1";
            }
        }

        /// <summary>
        /// Flags cash management reports, matched on the raw report number, and loads the currency
        /// IDs and currency parameter ID they need; all other reports are flagged false.
        /// </summary>
        private void SetCashManagementProperties()
        {
            switch (m_Report.ReportNumber)
            {
                case 46:
                case 48:
                case 49:
                case 50:
                case 51:
                case 53:
                case 55:
                case 57:
                case 58:
                case 59:
                case 72:
                case 1046:
                case 1048:
                case 1049:
                case 1050:
                case 1051:
                case 1053:
                case 1055:
                case 1057:
                case 1058:
                case 1059:
                case 1072:
                    m_ReportMetaData.CashManagementReport = true;
                    SetCurrencyIds();
                    SetCurrencyParameterId();
                    break;
                default:
                    m_ReportMetaData.CashManagementReport = false;
                    break;
            }

        }

        /// <summary>
        /// Replaces the metadata's currency list with every currency ID in the data store.
        /// </summary>
        private void SetCurrencyIds()
        {
            m_ReportMetaData.CurrencyIds = new List<long>();
            List<DbCurrency> currencies = this.OpsProcessor.DataStore.ReadAllCurrency();
            foreach (DbCurrency currency in currencies)
            {
                m_ReportMetaData.CurrencyIds.Add((long)currency.CurrencyID.Value);
            }
        }

        /// <summary>
        /// Uses 0 when no currency parameter record exists.
        /// </summary>
        private void SetCurrencyParameterId()
        {
            m_ReportMetaData.CurrencyParameterId = 0;
            DbCurrencyParameters currencyParameters = this.OpsProcessor.DataStore.ReadCurrencyParameter();
            if (currencyParameters != null)
            {
                m_ReportMetaData.CurrencyParameterId = (long)currencyParameters.CurrParamID.Value;
            }
        }

        /// <summary>
        /// Decides whether a property-wide view is offered alongside revenue center selection; the
        /// listed reduced numbers never offer it, and the rest do whenever revenue center selection
        /// is shown.
        /// </summary>
        private void SetPropertyViewAvailability()
        {
            if (ShowRvcSelect)
            {
                int reportNumber = m_Report.ReportNumber;
                if (reportNumber >= WSR_ORACLE_REPORTS_OFFSET)
                {
                    reportNumber -= WSR_ORACLE_REPORTS_OFFSET;
                }
                switch (reportNumber)
                {
                    case 2:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 31:
                    case 40:
                    case 1023:
                    case 1024:
                        ShowPropertyView = false;
                        break;
                    default:
                        ShowPropertyView = true;
                        break;
                }
            }
        }
    }
}
