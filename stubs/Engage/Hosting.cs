// Stand-in for the engagement hosting library: the host interface the application implements, the messages passed to the hosted engagement pages, and the host factory (no engagement client exists on this workstation).
using System;
using Elmetor.Engage.Hosting.Messages;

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
}
