/*
 * A support page that lists the configured service hosts and workstations and pings them, one at a
 * time or all at once. The view type picks which of the two lists the selection index, clear and
 * ping-all commands act on. Single pings run synchronously behind a message dialog, while ping-all
 * submits one job per entry and counts them in m_PingAllCount. Until JobComplete has brought that
 * count back to zero, every command except the timer is refused. Each timer tick raises the change
 * notifications that entries have flagged, and clears the status line once the scan is done.
 */
using System;
using System.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.Posting.ServiceLog;
using SimphonyUtilities.Formatting;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using EGatewayDB;

namespace Elmetor.Ops.PMC.Support.Network
{
    class Services : BaseForm, ServiceJobCallback
    {
        /// <summary>
        /// Order matters: ServicesViewType exposes ServicesView as 0 and WsView as 1, and
        /// FindServiceEntry compares against those numbers.
        /// </summary>
        private enum ViewType
        {
            ServicesView,
            WsView
        };

        private ViewType m_ViewType = ViewType.ServicesView;
        private bool? m_ShowSimplifiedUrl = false;
        private List<ServiceHostEntry> m_ServiceEntries = new List<ServiceHostEntry>();
        private List<ServiceHostEntry> m_WsEntries = new List<ServiceHostEntry>();
        private int m_PingAllCount = 0;

        public int ServicesViewType
        {
            get
            {
                return (int)m_ViewType;
            }
            // Each list keeps its own selection in ServicesViewIndex or WsViewIndex, so switching
            // views does not reset either one.
            set
            {
                m_ViewType = (ViewType)value;
                OnPropertyChanged( "ServicesViewType" );
            }
        }
        public bool? ShowSimplifiedUrl
        {
            get
            {
                return m_ShowSimplifiedUrl;
            }
            set
            {
                m_ShowSimplifiedUrl = value;
                // Setting the option reloads both lists from the data store before the change is
                // announced.
                UpdateServiceEntries();

                OnPropertyChanged( "ShowSimplifiedUrl" );
            }
        }
        public int WsViewIndex
        {
            get;
            set;
        }
        public int ServicesViewIndex
        {
            get;
            set;
        }
        /// <summary>
        /// A fresh array on each read, with assignments ignored; GetTimeout indexes it with
        /// TimeoutIndex.
        /// </summary>
        public int[] TimeoutList
        {
            get
            {
                return new int[]{ 5, 10, 15, 30, 60 };
            }
            set { }
        }
        public int TimeoutIndex
        {
            get;
            set;
        }
        public ServiceHostEntry[] ServiceEntries
        {
            // Returns a copy taken under the list's lock, so a reader gets a snapshot that a
            // concurrent reload cannot change while it iterates.
            get { lock (m_ServiceEntries) { return m_ServiceEntries.ToArray(); }  }
            set { }
        }
        public ServiceHostEntry[] WsEntries
        {
            get { lock (m_WsEntries) { return m_WsEntries.ToArray(); } }
            set { }
        }
        public string Status
        {
            get;
            set;
        }
        public override string Title
        {
            get
            {
                return OP.Text.GetString( OpsText.EPMCTEXTIds.SupMonServices, OP.CurrentLangId );
            }
        }
        /// <summary>
        /// Timer commands keep arriving, so pending entry notifications and the status line get
        /// refreshed.
        /// </summary>
        public override bool WantTimer()
        {
            return true;
        }
        public override bool WantClose()
        {
            return true;
        }
        public override bool OkToRun( OpsProcessor op )
        {
            return CheckForHtmlDisallow( op );
        }
        public override void Init()
        {
            // Status must be non-null before the first timer tick, which reads Status.Length.
            Status = "";
            UpdateServiceEntries();
        }
        private void UpdateServiceEntries()
        {
            // Each list is cleared and refilled under its own lock, and its change is announced
            // after the lock is released.
            ServiceHostData hosts = ServiceHostData.ReadServiceHostEntries( OpsProcessor );
            lock ( m_ServiceEntries )
            {
                m_ServiceEntries.Clear();
                m_ServiceEntries.AddRange( hosts );
            }
            OnPropertyChanged( "ServiceEntries" );
            hosts = ServiceHostData.ReadWorkstationEntries( OpsProcessor );
            lock ( m_WsEntries )
            {
                m_WsEntries.Clear();
                m_WsEntries.AddRange( hosts );
            }
            OnPropertyChanged( "WsEntries" );
        }

        public static String UrlfromServiceDef( DbService def, bool? simplified )
        {
            EGatewayDB.Services.ServiceDefinition d = def.GetServiceDefinition();
            // A local copy of the parameter; this static method cannot see the instance field of
            // the same name.
            bool? m_ShowSimplifiedUrl = simplified;
           // Only true selects the short form; false and null both produce the full URL. For
           // example, host "pos1", port 8080 and URL "x/y.asmx" give "pos1  :  8080/x/y.asmx". The
           // URL part is left out when it is exactly "EGateway/EGateway.asmx".
           if ( m_ShowSimplifiedUrl == true ) 
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat( CultureInfo.CurrentCulture, "{0}  :  {1}", d.HostName, d.Port );
                if (!d.URL.Equals("EGateway/EGateway.asmx") )
                {
                    sb.AppendFormat( CultureInfo.CurrentCulture, "/{0}", d.URL );
                }
                return sb.ToString();
            }

            return d.FormFullUrl();
        }

        public override CommandResult HandleCommand( OpsCommand command )
        {
            CommandResult result = CommandResult.Success;
            
            // Allow Timer commands to come through even while pinging
            if ( command.Command != OpsCommandType.Timer &&
                 m_PingAllCount > 0 )
            {
                // This check comes before every other branch, so Close, Upload and single pings
                // are all refused while a ping-all is outstanding.
                ShowError( OP.GetOpsText( OpsText.EPMCTEXTIds.ScanInProgress) );
                return CommandResult.Success;
            }
            if ( command.Command == OpsCommandType.Timer )
            {
                // Entries flag NotifyPending instead of notifying directly; the flags are
                // collected here, one list at a time under its lock.
                lock ( m_ServiceEntries )
                {
                    foreach ( ServiceHostEntry entry in m_ServiceEntries )
                    {
                        if ( entry.NotifyPending )
                        {
                            entry.NotifyPending = false;
                            entry.OnPropertyChanged( null );
                        }
                    }
                }
                lock ( m_WsEntries )
                {
                    foreach ( ServiceHostEntry entry in m_WsEntries )
                    {
                        if ( entry.NotifyPending )
                        {
                            entry.NotifyPending = false;
                            entry.OnPropertyChanged( null );
                        }
                    }
                }
                // Once every ping-all job has completed, the "started" status is cleared on the
                // next tick.
                if ( m_PingAllCount == 0 && Status.Length > 0 )
                {
                    SetStatus( "" );
                }
                return result;
            }
            if ( command.Command == OpsCommandType.PMCCommand &&
                command.Text.Equals( "AppPing" ) )
            {
                // FindServiceEntry has already shown an error when it returns null.
                ServiceHostEntry hostEntry = FindServiceEntry();
                if ( hostEntry == null )
                {
                    return CommandResult.Cancelled;
                }
                // The ping is synchronous: the dialog stays up for the call, then the entry is
                // refreshed before the response is reported.
                object pingActivity = this.OpsProcessor.ApplicationContext.StartMessageDialogExt( "Application Ping", "Pinging " + hostEntry.Url );
                ServiceResponse response = NetworkUtils.AppPingClient( this.OpsProcessor, hostEntry, GetTimeout() );
                hostEntry.Refresh();
                this.OpsProcessor.ApplicationContext.EndMessageDialog( pingActivity );
                NetworkUtils.ProcessServiceResponse( this.OpsProcessor, hostEntry, response );
                return result;
            }
            if ( command.Command == OpsCommandType.PMCCommand &&
                command.Text.Equals( "IcmpPing" ) )
            {
                ServiceHostEntry hostEntry = FindServiceEntry();
                if ( hostEntry == null )
                {
                    return CommandResult.Cancelled;
                }
                // Same sequence as the application ping, using the host name and an ICMP ping.
                object pingActivity = this.OpsProcessor.ApplicationContext.StartMessageDialogExt( "Icmp Ping", "Pinging " + hostEntry.HostName );
                ServiceResponse response = NetworkUtils.IcmpPingClient( this.OpsProcessor, hostEntry, GetTimeout() );
                hostEntry.Refresh();
                this.OpsProcessor.ApplicationContext.EndMessageDialog( pingActivity );
                NetworkUtils.ProcessServiceResponse( this.OpsProcessor, hostEntry, response );
                return result;
            }
            if ( command.Command == OpsCommandType.PMCCommand &&
                command.Text.Equals( "ViewDetails" ) )
            {
                ServiceHostEntry entry = FindServiceEntry();
                if ( entry == null )
                {
                    return CommandResult.Cancelled;
                }
                // The entry is assigned before the page opens, since the detail page reads it for
                // its Data and Upload.
                ViewService newForm = new ViewService();
                newForm.ServiceHostEntry = entry;
                this.OpenNewPage( newForm );
                return result;
            }
            if ( command.Command == OpsCommandType.PMCCommand &&
                command.Text.Equals( "ClearResults" ) )
            {
                // Clears only the list that is currently shown.
                ClearEntriesList( GetCurrentList() );
                return result;
            }

            if ( command.Command == OpsCommandType.PMCCommand &&
                command.Text.Equals( "ViewAllDetails" ) )
            {
                BaseForm newForm = new ViewAllServices();
                this.OpenNewPage( newForm );
                return result;
            }
            if ( command.Command == OpsCommandType.PMCCommand &&
                command.Text.Equals( "AppPingAll" ) )
            {
                AppPingAll();
                return result;
            }
            if ( command.Command == OpsCommandType.PMCCommand &&
                command.Text.Equals( "IcmpPingAll" ) )
            {
                IcmpPingAll();
                return result;
            }

            if ( command.Command == OpsCommandType.Close )
            {
                Close();
                return result;
            }
            if ( command.Command == OpsCommandType.Upload )
            {
                String serviceDescription = ServiceLogPoster.GetServiceLogDescription( ServiceLogType.PMCServiceStatus );
                // Nothing is posted if no log entry could be allocated.
                ServiceLogEntry newEntry = OP.ServiceLogPoster.Allocate( serviceDescription, true, true );
                if ( newEntry != null )
                {
                    // Both lists go into the same log entry as separate CSV attachments, posted
                    // once.
                    AddServicesList( "Services", newEntry, m_ServiceEntries );
                    AddServicesList( "Workstation", newEntry, m_WsEntries );

                    OP.ServiceLogPoster.Post( newEntry );
                }
                return result;
            }

            // Any PMCCommand text or command type not matched above ends here.
            this.OpsProcessor.ShowErrorNoTranslation( "Invalid ops command" );

            return result;
        }
        private void AddServicesList( string title, ServiceLogEntry logEntry, List<ServiceHostEntry> list )
        {
            CsvFormatter csv = new CsvFormatter();
            csv.Titles( new string[]
                    {
                        "ServiceHostID", "HostName", "Url", "Port", "Name", "UrlMismatchText", 
                        "ServiceType", "IcmpPingStatus", "AppPingStatus", "IcmpPingDuration", 
                        "AppPingDuration", "AppPingStatusText", "IcmpPingStatusText"
                    }
                );
            foreach ( ServiceHostEntry entry in list )
            {
                csv.Add( 
                        entry.ServiceHostID, entry.HostName, entry.Url, entry.Port, entry.Name, entry.UrlMismatchText, 
                        entry.ServiceType, entry.IcmpPingStatus, entry.AppPingStatus, entry.IcmpPingDuration, 
                        entry.AppPingDuration, entry.AppPingStatusText, entry.IcmpPingStatusText
                    );
            }
            // The title names both the attachment and its file; for example, "Workstation" gives
            // "Workstation Services" and "WorkstationServices.csv".
            logEntry.AddEntry( title + " Services", title + "Services.csv", csv );
        }
        /// <summary>
        /// Blanks the ping results and flags each entry so the next timer tick raises its change
        /// notifications.
        /// </summary>
        private static void ClearEntriesList( List<ServiceHostEntry> list )
        {
            foreach ( ServiceHostEntry entry in list )
            {
                entry.IcmpPingStatusText = "";
                entry.IcmpPingDuration = "";
                entry.AppPingDuration = "";
                entry.AppPingStatusText = "";
                entry.NotifyPending = true;
            }
        }
        private ServiceHostEntry FindServiceEntry()
        {
            if ( ServicesViewType == (int)ViewType.ServicesView )
            {
                // An index of -1 or past the end of the list shows the error and returns null.
                if ( ServicesViewIndex < 0 || ServicesViewIndex >= m_ServiceEntries.Count )
                {
                    OpsProcessor.ShowErrorNoTranslation( "No entry selected" );
                }
                else
                {
                    return m_ServiceEntries[ServicesViewIndex];
                }
            }
            else if ( ServicesViewType == (int)ViewType.WsView )
            {
                if ( WsViewIndex < 0 || WsViewIndex >= m_WsEntries.Count )
                {
                    OpsProcessor.ShowErrorNoTranslation( "No entry selected" );
                }
                else
                {
                    return m_WsEntries[WsViewIndex];
                }
            }
            return null;
        }
        private List<ServiceHostEntry> GetCurrentList()
        {
            // Any view type other than ServicesView selects the workstation list.
            if ( ServicesViewType == (int)ViewType.ServicesView )
            {
                return m_ServiceEntries;
            }
            return m_WsEntries;
        }
        private void ShowError( string s )
        {
            OpsProcessor.ShowErrorNoTranslation( s );
        }
        private int GetTimeout()
        {
            // Index 3 gives 30; an out-of-range index falls back to 5.
            if ( TimeoutIndex >= 0 && TimeoutIndex < TimeoutList.Length )
            {
                return TimeoutList[TimeoutIndex];
            }
            return 5;
        }
        private void SetStatus( String text )
        {
            Status = text;
            OnPropertyChanged( "Status" );
        }
        private void AppPingAll()
        {
            // The status is set once before submitting; the timer clears it when the count returns
            // to zero.
            SetStatus( OP.GetOpsText( OpsText.EPMCTEXTIds.PingStarted ) );
            List<ServiceHostEntry> list = GetCurrentList();
            foreach ( ServiceHostEntry entry in list )
            {
                // This is an atomic increment, and JobComplete decrements atomically. The counter is raised
                // before each submit so the busy check covers jobs that finish early.
                Interlocked.Increment( ref m_PingAllCount );
                ApplicationPingJob job = new ApplicationPingJob( this.OpsProcessor, entry, this, GetTimeout() );
                job.Submit();
            }
        }
        /// <summary>
        /// Same as AppPingAll, but submits an IcmpPingJob for each entry.
        /// </summary>
        private void IcmpPingAll()
        {
            SetStatus( OP.GetOpsText( OpsText.EPMCTEXTIds.PingStarted ) );
            List<ServiceHostEntry> list = GetCurrentList();
            foreach ( ServiceHostEntry entry in list )
            {
                Interlocked.Increment( ref m_PingAllCount );
                IcmpPingJob job = new IcmpPingJob( this.OpsProcessor, entry, this, GetTimeout() );
                job.Submit();
            }
        }
        public void JobComplete( ServiceHostEntry entry )
        {
            int count;
            // Compare-and-swap loop: the decrement is applied only if the count still holds the
            // value just read, and is retried otherwise. A count of 3 becomes 2. At 0 the method
            // returns without changing it, so extra completions never push the count below zero.
            do
            {
                count = m_PingAllCount;
                if ( count <= 0 )
                {
                    return;
                }
            }
            while ( Interlocked.CompareExchange( ref m_PingAllCount, count - 1, count ) != count );
        }
    }
}
