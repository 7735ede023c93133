// Stand-in for the engagement hosting library: the host interface the application implements, the messages passed to the hosted engagement pages, and the host factory (no engagement client exists on this workstation).
using System;
using System.Collections.Generic;
using Elmetor.Engage.Hosting.Messages;
using Newtonsoft.Json;

namespace Elmetor.Engage.Hosting
{
    /// <summary>The application that hosts the engagement client and receives its messages.</summary>
    public interface IHostApplication
    {
        void PostMessage(EngageMessage message);

        void PostAsyncMessage(EngageMessage message);
    }

    /// <summary>The engagement client: the hosted pages the application posts messages to.</summary>
    public interface IClientApplication
    {
        void PostMessage(EngageMessage message);
    }

    /// <summary>Creates the engagement client inside a page container of the host.</summary>
    public static class EngageHost
    {
        /// <summary>
        /// The engagement client for the container. No engagement client is installed with this
        /// stand-in, so there is none to create: the result is null, which the host reports.
        /// </summary>
        public static IClientApplication CreateApplication(object container, IHostApplication host)
        {
            Console.WriteLine("[engage] no engagement client is installed on this workstation");
            return null;
        }
    }
}

namespace Elmetor.Engage.Hosting.Messages
{
    /// <summary>Base of the messages exchanged with the engagement client.</summary>
    public abstract class EngageMessage
    {
    }

    /// <summary>Where and for whom an engagement page is shown.</summary>
    public class ConfigData
    {
        public string Culture { get; set; }

        public string DeviceId { get; set; }

        public string EgatewayUrl { get; set; }

        public string EngageAPIUrl { get; set; }

        public string LocationId { get; set; }

        public string OrganizationCode { get; set; }

        public string PropertyId { get; set; }

        public string ResolvedHubPage { get; set; }

        public string ResolvedWelcomePage { get; set; }
    }

    public class ShowWelcomeScreenMessage : EngageMessage
    {
        public ConfigData ConfigData { get; set; }
    }

    public class ShowHubMessage : EngageMessage
    {
        public ConfigData ConfigData { get; set; }

        public string Theme { get; set; }

        public string Pallete { get; set; }

        public string POSAuthToken { get; set; }

        public string UserName { get; set; }
    }

    public class EngageDisplayingMessage : EngageMessage
    {
    }

    public class EngageHidingMessage : EngageMessage
    {
        public bool ClearWidgetDetails { get; set; }
    }

    /// <summary>Data read by a device of the workstation (card reader, fingerprint reader), sent to the engagement pages.</summary>
    public class DeviceDataMessage : EngageMessage
    {
        public string DeviceType { get; set; }

        public string Data { get; set; }

        public bool Status { get; set; }
    }

    /// <summary>A command of the workstation run on behalf of the engagement pages; Result is 0 when it succeeded.</summary>
    public class PosCommand : EngageMessage
    {
        public string Command { get; set; }

        public string Text { get; set; }

        public long Number { get; set; }

        public string Arguments { get; set; }

        public long Index { get; set; }

        public int Result { get; set; }
    }

    /// <summary>A line the engagement pages want written to the workstation's log.</summary>
    public class LogMessage : EngageMessage
    {
        public Elmetor.LES.EGateway.ELogLevel LogLevel { get; set; }

        public string Text { get; set; }
    }

    /// <summary>Deactivates an employee by payroll id; answered with Status and ErrorCode.</summary>
    public class DeactivationMessage : EngageMessage
    {
        public enum Error
        {
            success,
            DeactivationFailed,
            ClockOutFailed,
            CapsUpdateFailed,
            CapsOffline
        }

        public string PayrollId { get; set; }

        public DateTime DeactivationDate { get; set; }

        public bool Status { get; set; }

        public Error ErrorCode { get; set; }
    }

    /// <summary>The fingerprint features read at enrolment, to be made into one template.</summary>
    public class GetGeneralizedFingerFeatureMessage : EngageMessage
    {
        public List<string> FeatureSet { get; set; }
    }

    /// <summary>A fingerprint feature to match against the employees' templates.</summary>
    public class FingerprintDataVerifyMessage : EngageMessage
    {
        public string FingerFeature { get; set; }

        public bool IsFeatureExist { get; set; }
    }

    /// <summary>The state of the engagement widgets shown on the hub page.</summary>
    public class WidgetActiveStatusMessage : EngageMessage
    {
        public DateTime HubPageLastActivityTime { get; set; }

        public bool IsEmcWidget { get; set; }

        public bool IsEmcWidgetInUse { get; set; }

        public bool IsIdleWidget { get; set; }
    }

    /// <summary>A message answered with a report: PopulateOutput fills its fields from the report's JSON text.</summary>
    public abstract class ReportOutputMessage : EngageMessage
    {
        public void PopulateOutput(string json)
        {
            JsonConvert.PopulateObject(json, this);
        }
    }

    public class ECMReceptacleTypeDetail
    {
        public long ReceptacleTypeID { get; set; }

        public string ReceptacleTypeName { get; set; }
    }

    public class ECMReceptacleDetail
    {
        public long ReceptacleTypeID { get; set; }

        public long WorkstationID { get; set; }

        public bool OfflineIndicator { get; set; }
    }

    /// <summary>Cash on hand by receptacle type.</summary>
    public class ECMCashOnHandMessage : ReportOutputMessage
    {
        public bool IsCAPSOffline { get; set; }

        public List<ECMReceptacleTypeDetail> ReceptacleTypeDetails { get; set; }
    }

    /// <summary>The sessions of one receptacle type and class.</summary>
    public class ECMSessionDetailMessage : ReportOutputMessage
    {
        public long ReceptacleTypeID { get; set; }

        public long ClassID { get; set; }

        public List<ECMReceptacleDetail> ReceptacleDetails { get; set; }
    }

    /// <summary>The summary of the events (banquets) of the day.</summary>
    public class EventSummaryDetailMessage : ReportOutputMessage
    {
        public bool IsCAPSOffline { get; set; }
    }

    public class ReportDataParameter
    {
        public string Name { get; set; }

        public bool AllowMultipleValues { get; set; }

        public List<string> ParameterValues { get; set; }
    }

    /// <summary>An ad hoc or custom report asked for by the engagement pages; answered with ReportOutput.</summary>
    public class ReportDataMessage : EngageMessage
    {
        public int AdHocReportID { get; set; }

        public int CustomReportID { get; set; }

        public List<ReportDataParameter> AdditionalReportParameters { get; set; }

        public string ReportOutput { get; set; }
    }
}
