/*
 * Groups the OPS data store's services by service host for the network UI, and pings those hosts.
 * ServiceHostData builds the ServiceHostEntry lists, either one entry per host or a workstation
 * view of the gateway URL, CAPS and printer services. UpdateWorkstationEntry fills in each entry's
 * URL, its this-workstation marker and its URL-mismatch details. NetworkUtils formats host details
 * and runs an application-level EGateway ping and an ICMP ping, writing the results back onto the
 * entry. The ping jobs run those calls on the JobProcessor queue and then invoke a callback. An
 * entry can therefore be touched by job threads and the UI at once, which is why TotalPingTime and
 * UpdateStats lock on the entry itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Elmetor.LES.EGateway.EGatewayClient;
using Elmetor.LES.EGateway.EGatewayDefs;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.Common.Classes;
using SimphonyUtilities.Formatting;
using SimphonyUtilities.Settings;
using System.IO;
using System.Globalization;
using System.Threading;
using Elmetor.LES.MWS.SystemServices.Jobs;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Elmetor.Ops.PMC.Support.Network
{
    /// <summary>
    /// A list of DbService records that share one host, plus display and ping state. Many
    /// properties read this[0], so an entry must hold at least one service before they are used.
    /// </summary>
    internal class ServiceHostEntry : List<DbService>, INotifyPropertyChanged
    {
        public DbServiceHost ServiceHost;
        public string Url;
        public bool UrlMismatch;
        public string UrlMismatchList;
        public string ManualServiceName;
        public int SuccessCount;
        public int FailCount;
        public bool NextPingPending;

        public string ServiceHostID
        {
            get
            {
                // Empty string when no host record was found.
                return (ServiceHost != null) ? ServiceHost.ServiceHostID.Value.ToString() : "";
            }
        }

        public string HostName
        {
            get
            {
                if (ServiceHost != null)
                {
                    if (ServiceHost.HostName == null)
                    {
                        return "localhost";
                    }
                    return ((ServiceHost.HostName.Length > 0) ? new UriBuilder(this[0].Protocol, ServiceHost.HostName).ToString() : "localhost");
                }

                Uri uri = new Uri(this.Url);
                return new UriBuilder(uri.Scheme, uri.Host).ToString();
            }
        }

        /// <summary>
        /// A non-positive port on the first service is replaced by Url's port and stored back, so
        /// later reads skip parsing. Uri.Port supplies the scheme default, such as 80 for http,
        /// when Url has no port.
        /// </summary>
        public int Port
        {
            get
            {
                if (this[0].Port <= 0)
                {
                    Uri uri = new Uri(this.Url);
                    this[0].Port = uri.Port;
                }

                return this[0].Port;
            }
        }

        public string Name
        {
            get
            {
                return this[0].Name.ToString();
            }
        }

        public string IsThisWorkstationText
        {
            get;
            set;
        }

        public string UrlMismatchText
        {
            get;
            set;
        }

        public bool Alternate
        {
            get;
            set;
        }

        /// <summary>
        /// ManualServiceName overrides everything. Otherwise each service's short name is counted.
        /// A workstation name goes first, then the rest in sorted order, each with a count when it
        /// appears more than once. For example, Wkstn, Prnt, Prnt, Kds gives "Wkstn, Kds, Prnt
        /// (2)".
        /// </summary>
        public string ServiceType
        {
            get
            {
                if (ManualServiceName != null)
                {
                    return ManualServiceName;
                }

                SortedDictionary<string, int> serviceTypes = new SortedDictionary<string, int>();
                bool hasWorkstation = false;
                string workstation = null;

                foreach (DbService service in this)
                {
                    string shortName = GetShortServiceName(service.ServiceType);
                    if (service.ServiceType == (short)EMC.Data.Constants.ServiceType.Workstation)
                    {
                        hasWorkstation = true;
                        workstation = shortName;
                    }
                    if (!serviceTypes.ContainsKey(shortName))
                    {
                        serviceTypes[shortName] = 1;
                    }
                    else
                    {
                        serviceTypes[shortName]++;
                    }
                }

                StringBuilder st = new StringBuilder();
                if (hasWorkstation)
                {
                    FormatService(st, workstation, serviceTypes[workstation]);
                }
                foreach (var kvp in serviceTypes)
                {
                    if (kvp.Key != workstation)
                    {
                        FormatService(st, kvp.Key, kvp.Value);
                    }
                }
                return st.ToString();
            }
        }

        /// <summary>
        /// Adds a comma separator except before the first name, and shows the count in parentheses
        /// only when it exceeds 1.
        /// </summary>
        private void FormatService(StringBuilder text, string name, int count)
        {
            if (text.Length > 0)
            {
                text.Append(", ");
            }
            if (count > 1)
            {
                text.AppendFormat("{0} ({1})", name, count);
            }
            else
            {
                text.AppendFormat("{0}", name);
            }
        }

        /// <summary>
        /// A single service gets its full type text; several fall back to the ServiceType summary.
        /// </summary>
        public string SingularServiceType
        {
            get
            {
                if (ManualServiceName != null)
                {
                    return ManualServiceName;
                }
                return Count > 1 ? ServiceType : ServiceHostData.GetServiceText(this[0].ServiceType);
            }
        }

        /// <summary>
        /// Abbreviations for known types; any other type falls back to its full text.
        /// </summary>
        private String GetShortServiceName(short serviceType)
        {
            string name = "?";
            switch (((EMC.Data.Constants.ServiceType)serviceType))
            {
                case EMC.Data.Constants.ServiceType.Interface: name = "Intfc"; break;
                case EMC.Data.Constants.ServiceType.CCOracle: name = "CC"; break;
                case EMC.Data.Constants.ServiceType.OLC: name = "Olc/Otc"; break;
                case EMC.Data.Constants.ServiceType.ConcurrentMenuItemServer: name = "SIM"; break;
                case EMC.Data.Constants.ServiceType.Printing: name = "Prnt"; break;
                case EMC.Data.Constants.ServiceType.KDS: name = "Kds"; break;
                case EMC.Data.Constants.ServiceType.Workstation: name = "Wkstn"; break;
                case EMC.Data.Constants.ServiceType.CAPS: name = "CAPS"; break;
                case EMC.Data.Constants.ServiceType.CAPSBackup: name = "CAPS Bkup"; break;
                case EMC.Data.Constants.ServiceType.DigMed: name = "Dig Med"; break;
                case EMC.Data.Constants.ServiceType.CalPropService: name = "CAL Prop Srvr"; break;
                case EMC.Data.Constants.ServiceType.Cash_Mgmt: name = "Csh Mng"; break;
                case EMC.Data.Constants.ServiceType.KDSBackup: name = "KDS Bkup"; break;
                default:
                    name = ServiceHostData.GetServiceText(serviceType);
                    break;
            }
            return name;
        }

        public int Number
        {
            get;
            set;
        }

        public System.Net.NetworkInformation.PingReply IcmpPingStatus
        {
            get;
            set;
        }

        public EGatewayRC AppPingStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Guarded by lock(this) because reads and writes of a long are not guaranteed atomic.
        /// </summary>
        private long _TotalPingTime;

        public long TotalPingTime
        {
            get
            {
                lock (this)
                {
                    return _TotalPingTime;
                }
            }
            set
            {
                lock (this)
                {
                    _TotalPingTime = value;
                }
            }
        }

        /// <summary>
        /// "N0" adds culture group separators with no decimals, e.g. 1234 gives "1,234" in en-US.
        /// </summary>
        public string SuccessCountText
        {
            get
            {
                return SuccessCount.ToString("N0");
            }
        }

        public string FailCountText
        {
            get
            {
                return FailCount.ToString("N0");
            }
        }
        public string IcmpPingDuration
        {
            get;
            set;
        }
        public string AppPingDuration
        {
            get;
            set;
        }
        public string AppPingStatusText
        {
            get;
            set;
        }
        public string IcmpPingStatusText
        {
            get;
            set;
        }
        public string PingsPerSecond
        {
            get;
            set;
        }
        public string AvgPingMS
        {
            get;
            set;
        }
        public DateTime StartTime = DateTime.MinValue;
        public bool NotifyPending;

        /// <summary>
        /// Only EGatewayRC.OK counts as success; any other code counts as a failure.
        /// ApplicationPingJob calls this after every application ping.
        /// </summary>
        public void UpdateStats()
        {
            lock (this)
            {
                if (AppPingStatus == EGatewayRC.OK)
                {
                    Interlocked.Increment(ref SuccessCount);
                }
                else
                {
                    Interlocked.Increment(ref FailCount);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// A null property name tells INotifyPropertyChanged listeners that all properties changed.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(null);
        }
    }

    /// <summary>
    /// Entry lists for the network UI, built either per service host or for this workstation's
    /// gateway, CAPS and printers.
    /// </summary>
    internal class ServiceHostData : List<ServiceHostEntry>
    {
        /** <summary>Read Service Host information from OPS.</summary>
          * @return List of ServiceHostEntry.
          */
        public static ServiceHostData ReadServiceHostEntries(OpsProcessor op)
        {
            int thisSHID = op.TransactionState.UwsDef.ServiceHostID;

            // Keyed by host id, so entries come out in ascending host-id order.
            SortedList<int, ServiceHostEntry> data = new SortedList<int, ServiceHostEntry>();
            foreach (DbService service in op.DataStore.ReadAllServices())
            {
                // Services with no valid, nonzero host id are left out.
                if (service.ServiceHostID == 0 || !service.ServiceHostID.Valid)
                {
                    continue;
                }
                int id = service.ServiceHostID.Value;
                if (!data.ContainsKey(id))
                {
                    data[id] = new ServiceHostEntry();
                }
                data[id].Add(service);
            }

            ServiceHostData ret = new ServiceHostData();
            bool alternate = false;
            // Alternate flips per entry (false, true, false…) for row striping;
            // UpdateWorkstationEntry fills in the host, URL and markers.
            foreach (ServiceHostEntry entry in data.Values)
            {
                ret.Add(entry);
                UpdateWorkstationEntry(entry, op);
                entry.Alternate = alternate;
                alternate = !alternate;
            }
            return ret;
        }

        /// <summary>
        /// The first entry is the default gateway URL, padded with an empty DbService so this[0]
        /// works. It has no host record, so HostName is parsed from Url, and it is not passed
        /// through UpdateWorkstationEntry. After it come the first resolvable CAPS service, the
        /// first resolvable CAPS backup and each printer's service.
        /// </summary>
        public static ServiceHostData ReadWorkstationEntries(OpsProcessor op)
        {
            ServiceHostData ret = new ServiceHostData();

            // host url
            {
                ServiceHostEntry entry = new ServiceHostEntry();
                entry.Url = EGatewaySettings.DefaultEGatewayUrl;
                entry.ManualServiceName = "Gateway URL";
                entry.Add(new DbService());
                ret.Add(entry);
            }

            FindAndAddService(op, ret, EMC.Data.Constants.ServiceType.CAPS);
            FindAndAddService(op, ret, EMC.Data.Constants.ServiceType.CAPSBackup);

            foreach (DbWorkstationPrinter wsPrinter in op.TransactionState.UwsDef.Printers)
            {
                DbPrinter printer = op.DataStore.ReadPrinterByID(wsPrinter.PrinterID);
                if (printer != null)
                {
                    AddService(op, ret, printer.ServiceID);
                }
            }
            return ret;
        }

        /// <summary>Find a service by type and add it.</summary>
        private static void FindAndAddService(OpsProcessor op, ServiceHostData data, EMC.Data.Constants.ServiceType svcType)
        {
            // Stops at the first service of the type whose service and host both resolve; if none
            // resolves, nothing is added.
            foreach (DbService service in op.DataStore.ReadAllServices())
            {
                if (service.ServiceType == (short)svcType)
                {
                    if (AddService(op, data, service.ServiceID))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>Add a service.</summary>
        /// <returns>Returns true if the service and its host are found and added, else false.</returns>
        private static bool AddService(OpsProcessor op, ServiceHostData data, DbKey.ServiceID serviceID)
        {
            // Nothing is added when either the service or its host record is missing, and false is
            // returned.
            ServiceHostEntry hostEntry = new ServiceHostEntry();
            DbService service = op.DataStore.ReadServiceByID(serviceID);
            if (service == null)
            {
                return false;
            }

            hostEntry.Add(service);
            hostEntry.ServiceHost = op.DataStore.ReadServiceHostByID(service.ServiceHostID);
            if (hostEntry.ServiceHost == null)
            {
                return false;
            }

            UpdateWorkstationEntry(hostEntry, op);
            data.Add(hostEntry);
            return true;
        }

        private static void UpdateWorkstationEntry(ServiceHostEntry entry, OpsProcessor op)
        {
            int thisSHID = op.TransactionState.UwsDef.ServiceHostID;
            DbService service = entry[0];
            EGatewayDB.Services.ServiceDefinition service_def = service.GetServiceDefinition();
            entry.ServiceHost = op.DataStore.ReadServiceHostByID(service.ServiceHostID);
            entry.Url = service_def.FormFullUrl();
            // "*" marks the entry whose host is this workstation's own service host.
            entry.IsThisWorkstationText = (thisSHID == service.ServiceHostID.Value) ? "*" : "";

            // url mismatch
            int mismatchCount = 0;
            StringBuilder st = new StringBuilder();
            st.AppendFormat("Base: {0}\n", entry.Url);
            foreach (DbService used_service in entry)
            {
                string url2 = used_service.GetServiceDefinition().FormFullUrl();
                if (!url2.Equals(entry.Url))
                {
                    entry.UrlMismatch = true;
                    ++mismatchCount;
                    st.AppendFormat("      {0} ({1})\n", url2, GetServiceText(used_service.ServiceType));
                }
            }

            // The mismatch text and list are set only when at least one URL differed; otherwise
            // they keep their previous values.
            if (mismatchCount > 0)
            {
                entry.UrlMismatchText = string.Format("*", mismatchCount);
                entry.UrlMismatchList = st.ToString();
            }
        }

        /// <summary>
        /// The enum member name passed through FixifyName.
        /// </summary>
        internal static string GetServiceText(short serviceType)
        {
            return TranslatedText.FixifyName(((EMC.Data.Constants.ServiceType)serviceType).ToString());
        }
    }

    /// <summary>
    /// Result of one ping, passed to ProcessServiceResponse for display.
    /// </summary>
    internal class ServiceResponse
    {
        public PingType Operation;
        public bool Successful;
        public string Text;
        public TimeSpan Duration;
    }

    internal class NetworkUtils
    {
        /// <summary>
        /// Name/value lines for the host come first, then a table of its services numbered from 1.
        /// </summary>
        public static string FormatServiceHost(OpsProcessor op, ServiceHostEntry e)
        {
            DbServiceHost sh = e.ServiceHost;

            StringBuilder sb = new StringBuilder();

            string blank = op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostBlankText);
            AddNV(sb, op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostName), (sh == null) ? "" : sh.HostName, blank);
            AddNV(sb, op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostId), e.ServiceHostID, blank);
            AddNV(sb, op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostServiceName), e.Name, blank);

            // Host-record fields appear only when the entry has a host record.
            if (sh != null)
            {
                AddNV(sb, op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostType), sh.ServiceType, blank);
                AddNV(sb, op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostIsConnectioLess), sh.IsConnectionless, blank);
                AddNV(sb, op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostDefaultGateway), sh.DefaultGateway, blank);
                AddNV(sb, op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostNetMask), sh.NetMask, blank);
                AddNV(sb, op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostOptionBits), sh.OptionBits, blank);
                AddNV(sb, op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostPlatform), sh.SimphonyPlatform, blank);
            }

            sb.AppendFormat(CultureInfo.CurrentCulture, op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostServiceTitle).ToUpper());
            int i = 1;

            TableFormatter tf = new TableFormatter();
            tf.Titles(new string[] {
                op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostNameColumn),
                op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostIdColumn),
                op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostTypeColumn),
                op.GetOpsText(OpsText.EViewSvcHostIds.SvcHostUrlColumn),
            });
            foreach (DbService s in e)
            {
                tf.Add(new object[]
                {
                    i++,
                    s.ServiceID.Value,
                    s.GetTypeDescriptor(),
                    s.GetServiceDefinition().FormFullUrl()
                });
            }

            sb.Append(tf.Contents);
            return sb.ToString();
        }

        /// <summary>
        /// A null or empty value shows blanktext, and the name is padded to 10 characters, e.g.
        /// "Id" becomes "Id" plus 8 spaces.
        /// </summary>
        private static void AddNV(StringBuilder sb, string name, object value, string blanktext)
        {
            string amount = (value == null) ? "" : value.ToString();

            if (amount.Length == 0)
            {
                amount = blanktext;
            }

            sb.AppendFormat(CultureInfo.CurrentCulture, "{0} {1}\n", name.PadRight(10), amount);
        }

        /// <summary>
        /// Sends a serialized CGwPingReq as a PosLogin datagram with the given timeout and stores
        /// the return code on the entry. Only SocketException is caught here; any other exception
        /// reaches the caller, such as ApplicationPingJob.
        /// </summary>
        internal static ServiceResponse AppPingClient(OpsProcessor op, ServiceHostEntry entry, int timeout)
        {
            ServiceResponse response = new ServiceResponse();
            response.Successful = false;
            response.Operation = PingType.App;
            DateTime now = DateTime.Now;

            NetCredentials c = new NetCredentials(null, null, entry.Url, false);
            try
            {
                EGatewayClientWS es = EGatewayClientAccessor.GetClient(c);
                EGatewayRC rc = EGatewayRC.OK;
                // With no client available, the result is CONNECTION_FAILED and localized
                // unavailable text.
                if (es == null)
                {
                    rc = EGatewayRC.EGATEWAY_CONNECTION_FAILED;
                    response.Text = op.GetOpsText(OpsText.EPMCTEXTIds.NetworkGatewayUnavailable);
                }
                else
                {
                    NetDatagram txDg = null;

                    using (MemoryStream ms = new MemoryStream())
                    {
                        CGwPingReq pingRequest = new CGwPingReq();
                        pingRequest.mbGetServerToken = false;
                        pingRequest.mbTestDbState = false;
                        pingRequest.mUwsID = 0L;
                        pingRequest.Serialize(ms);

                        byte[] req = ms.ToArray();
                        txDg = new NetDatagram(0, CGwPingReq.sVerNum, EServiceClass.PosLogin, req, 0, req.Length, timeout);
                    }

                    NetDatagram rxDg = null;
                    rc = es.SendSyncRequest(txDg, out rxDg);
                    response.Text = rc.ToString();
                }
                response.Successful = (rc == EGatewayRC.OK);
                entry.AppPingStatus = rc;
            }
            catch (SocketException soe)
            {
                response.Text = soe.Message;
                entry.AppPingStatus = EGatewayRC.EGATEWAY_CONNECTION_FAILED;
            }

            // Duration is measured whether or not the ping succeeded; the raw code text is
            // replaced by localized success text only for OK.
            response.Duration = DateTime.Now - now;
            entry.AppPingStatusText = entry.AppPingStatus.ToString();
            if (entry.AppPingStatus == EGatewayRC.OK)
            {
                entry.AppPingStatusText = op.GetOpsText(OpsText.EPMCTEXTIds.PingSuccessText);
            }
            entry.AppPingDuration = TimeSpanToString(response.Duration);
            return response;
        }

        /// <summary>
        /// Resolves HostName through DNS and pings the first address returned, using a 32-byte
        /// buffer, TTL 128 and don't-fragment. Every exception is caught and its message becomes
        /// the response text.
        /// </summary>
        internal static ServiceResponse IcmpPingClient(OpsProcessor op, ServiceHostEntry entry, int timeout)
        {
            ServiceResponse response = new ServiceResponse();
            response.Successful = false;
            response.Operation = PingType.ICMP;
            DateTime now = DateTime.Now;

            try
            {
                UriBuilder url = new UriBuilder(entry.HostName);
                IPHostEntry ipentry = Dns.GetHostEntry(url.Host);
                IPAddress ipaddr = ipentry.AddressList[0];
                PingOptions pingOptions = new PingOptions(128, true);
                Ping pingSender = new Ping();
                byte[] sendBuffer = new byte[32];

                PingReply reply = pingSender.Send(ipaddr, 1000, sendBuffer, pingOptions);
                if (reply == null)
                {
                    response.Text = op.GetOpsText(OpsText.EPMCTEXTIds.PingNullReply);
                }
                else if (reply.Status != IPStatus.Success)
                {
                    response.Text = TranslatedText.FixifyName(reply.Status.ToString());
                }
                else
                {
                    response.Successful = true;
                }
                entry.IcmpPingStatus = reply;
            }
            catch (Exception e)
            {
                response.Text = e.Message;
            }

            response.Duration = DateTime.Now - now;
            entry.IcmpPingDuration = TimeSpanToString(response.Duration);
            // Text stays null only on success, so null is shown as the localized success text.
            entry.IcmpPingStatusText = response.Text;
            if (entry.IcmpPingStatusText == null)
            {
                entry.IcmpPingStatusText = op.GetOpsText(OpsText.EPMCTEXTIds.PingSuccessText);
            }
            return response;
        }

        /** <summary>Process service client response.</summary>
          * @param op  OPS object.
          * @param entry  Client entry.
          * @param rsp    Service client response
          */
        internal static void ProcessServiceResponse(OpsProcessor op, ServiceHostEntry entry, ServiceResponse rsp)
        {
            // Success shows a message with the host name; failure shows an error with the host
            // name and the reason text.
            if (rsp.Successful)
            {
                string format = (rsp.Operation == PingType.ICMP)
                    ? op.GetOpsText(OpsText.EPMCTEXTIds.PingIcmpSuccess)
                    : op.GetOpsText(OpsText.EPMCTEXTIds.PingAppRequestSucceededFormat);
                op.ShowMessage(string.Format(format, entry.HostName));
            }
            else
            {
                string format = (rsp.Operation == PingType.ICMP)
                    ? op.GetOpsText(OpsText.EPMCTEXTIds.PingIcmpFailed)
                    : op.GetOpsText(OpsText.EPMCTEXTIds.PingAppFailed);
                op.ShowError(string.Format(format, entry.HostName, rsp.Text));
            }
        }

        /** <summary>Convert TimeSpan to a human readable string.</summary>
          * @param ts  Time span to convert.
          * @return    Returns string.
          */
        internal static string TimeSpanToString(TimeSpan ts)
        {
            return MsToString((int)ts.TotalMilliseconds);
        }

        /** <summary>Convert milliseconds to a human readable string.</summary>
          * @param totalMilliseconds millisecond time value.
          * @return Returns string.
          */
        internal static string MsToString(int totalMilliseconds)
        {
            // Splits into whole seconds and zero-padded milliseconds, e.g. 1234 gives "1.234" and
            // 45 gives ".045".
            int seconds = totalMilliseconds / 1000;
            int ms = totalMilliseconds % 1000;
            string txt = "." + ms.ToString("D3");

            if (seconds == 0)
            {
                return txt;
            }
            return string.Format(seconds.ToString() + txt);
        }
    }

    /// <summary>
    /// Shared setup for the ping jobs; the entry is also handed to the base Job, and construction
    /// marks it NotifyPending.
    /// </summary>
    internal abstract class BasePingJob : Job
    {
        protected ServiceJobCallback m_Callback;
        protected ServiceHostEntry m_ServiceHostEntry;
        protected int m_Timeout;
        protected OpsProcessor m_Op;

        public BasePingJob(OpsProcessor op, ServiceHostEntry entry, ServiceJobCallback callback, int timeout) : base(entry)
        {
            m_ServiceHostEntry = entry;
            m_Timeout = timeout;
            m_Callback = callback;
            m_Op = op;
            m_ServiceHostEntry.NotifyPending = true;
        }

        /// <summary>
        /// Queues the job on JobProcessor, which calls Run.
        /// </summary>
        public void Submit()
        {
            JobProcessor.QueueJob(this);
        }
    }

    internal class ApplicationPingJob : BasePingJob
    {
        public ApplicationPingJob(OpsProcessor op, ServiceHostEntry entry, ServiceJobCallback callback, int timeout) : base(op, entry, callback, timeout)
        {
            // Shows the localized in-progress text until Run replaces it.
            m_ServiceHostEntry.AppPingStatusText = op.GetOpsText(OpsText.EPMCTEXTIds.PingNow);
        }

        /// <summary>
        /// Exceptions become localized error text. Whatever the outcome, the success/fail counters
        /// are updated, the callback fires and the entry is marked NotifyPending.
        /// </summary>
        public override void Run()
        {
            try
            {
                NetworkUtils.AppPingClient(m_Op, m_ServiceHostEntry, m_Timeout);
            }
            catch (Exception exc)
            {
                m_ServiceHostEntry.AppPingStatusText = string.Format(m_Op.GetOpsText(OpsText.EPMCTEXTIds.PingError), exc.Message);
            }
            finally
            {
                m_ServiceHostEntry.UpdateStats();
                m_Callback.JobComplete(m_ServiceHostEntry);
                m_ServiceHostEntry.NotifyPending = true;
            }
        }
    }

    internal class IcmpPingJob : BasePingJob
    {
        public IcmpPingJob(OpsProcessor op, ServiceHostEntry entry, ServiceJobCallback callback, int timeout) : base(op, entry, callback, timeout)
        {
            // Shows the localized in-progress ICMP status until Run replaces it.
            m_ServiceHostEntry.IcmpPingStatusText = op.GetOpsText(OpsText.EPMCTEXTIds.PingNow);
        }

        /// <summary>
        /// Unlike the application ping, this never calls UpdateStats, so ICMP pings leave the
        /// success and fail counts unchanged.
        /// </summary>
        public override void Run()
        {
            try
            {
                NetworkUtils.IcmpPingClient(m_Op, m_ServiceHostEntry, m_Timeout);
            }
            catch (Exception exc)
            {
                m_ServiceHostEntry.AppPingStatusText = string.Format(m_Op.GetOpsText(OpsText.EPMCTEXTIds.PingError), exc.Message);
            }
            finally
            {
                m_Callback.JobComplete(m_ServiceHostEntry);
                m_ServiceHostEntry.NotifyPending = true;
            }
        }
    }

}
