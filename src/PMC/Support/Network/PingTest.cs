/*
 * A support page that repeatedly sends an application ping to every configured service host and
 * shows per-host counts, rates and average times in a table. Start sends one ApplicationPingJob
 * per host. Each JobComplete callback adds the elapsed time to its host. While the test runs, it
 * either resubmits at once in flood mode or marks the host so the next timer tick resubmits it.
 * The timer handler recomputes the derived columns and raises change notifications. m_PingAllCount
 * counts jobs in flight, so the page still counts as running after Stop until every outstanding
 * job has come back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.Posting.ServiceLog;
using Elmetor.PosCore.DataStore.DbRecords;
using System.Threading;
using SimphonyUtilities.Formatting;
using EGatewayDB;

namespace Elmetor.Ops.PMC.Support.Network
{
    class PingTest : BaseForm, ServiceJobCallback
    {
        private ServiceHostData m_ServiceEntries;
        /// <summary>
        /// Reset by Start; the pings-per-second rate is measured from this moment.
        /// </summary>
        private DateTime m_StartTime = DateTime.Now;
        private Boolean m_Running = false;
        /// <summary>
        /// Number of submitted jobs not yet completed, changed only through Interlocked.
        /// </summary>
        private int m_PingAllCount = 0;
        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EPMCTEXTIds.PingTest, OP.CurrentLangId);
            }
        }
        // returning true for WantTimer will ensure the ProcessCommand method gets called periodically
        public override bool WantTimer()
        {
            return true;
        }
        // returning true for WantClose will render the Exit tab and ensure that Logout will not be active
        public override bool WantClose()
        {
            return true;
        }
        /// <summary>
        /// While pings are running, automatic sign-out is replaced by setting the sticky expired
        /// flag; otherwise the base sign-out runs.
        /// </summary>
        protected override void PerformAutoSignOut(OpsCommand command)
        {
            if ( IsRunning() )
            {
                OP.AutoSignOutTimeExpiredStickyFlag = true;
            }
            else
            {
                base.PerformAutoSignOut(command);
            }
        }
        public string Status
        {
            get;
            set;
        }
        public System.Nullable<bool> FloodPing
        {
            get;
            set;
        }
        public int[] TimeoutList
        {
            // A new array is returned on each read and assignments are ignored, so the choices are
            // fixed; TimeoutIndex selects among them.
            get { return new int[] { 5, 10, 15, 30, 60 }; }
            set { }
        }
        public int TimeoutIndex
        {
            get;
            set;
        }
        public List<ServiceHostEntry> ServiceEntries
        {
            get { return m_ServiceEntries; }
        }
        public string ServiceEntriesText
        {
            get
            {
                TableFormatter f = new TableFormatter();
                f.Titles( new string[]
                    {
                        "#",
                        this.PmcTxt( "ServiceHost" ),
                        this.PmcTxt( "HostName" ),
                        this.PmcTxt( "Success" ), 
                        this.PmcTxt( "Error" ),
                        this.PmcTxt( "Result" ),
                        this.PmcTxt( "Millisecond" ),
                        this.PmcTxt( "PingsPerSecond" ),
                        this.PmcTxt( "AveragePingMillisecond" )
                    });
                f.SetRightJustify( new int[] { 5, 6, 7 } );

                int count = 1;
                foreach ( ServiceHostEntry entry in m_ServiceEntries )
                {
                    f.Add( count++, entry.ServiceHostID, entry.HostName, entry.SuccessCountText, entry.FailCountText, 
                            entry.AppPingStatusText, entry.AppPingDuration, entry.PingsPerSecond, entry.AvgPingMS );
                }
                return f.Contents;
            }
        }
        public string TimeoutText
        {
            get
            {
                return GetTimeout().ToString();
            }
        }
        public override void Init()
        {
            FloodPing = false;
            m_ServiceEntries = ServiceHostData.ReadServiceHostEntries( OP );
            // Hosts are numbered from 1 in list order.
            for ( int i=0; i < m_ServiceEntries.Count; i++ )
            {
                m_ServiceEntries[i].Number = i + 1;
            }
            OnPropertyChanged( "ServiceEntries" );
            OnPropertyChanged( "ServiceEntriesText" );
            SetStatus( OP.Text.GetString( OpsText.EPMCTEXTIds.NotYetTested, OP.CurrentLangId ) );
        }
        public override CommandResult HandleCommand( OpsCommand command )
        {
            CommandResult result = CommandResult.Success;
            if ( command.Command == OpsCommandType.Close )
            {
                if ( IsRunning() )
                {
                    Stop();
                }
                Close();
                return result;
            }
            if ( command.Command == OpsCommandType.Upload )
            {
                // Check is tests are running: inhibit if so
                if ( IsRunning() )
                {
                    OP.ShowError( OP.Text.GetString( OpsText.EPMCTEXTIds.UploadNotAllowed, OP.CurrentLangId ) );
                    return result;
                }
                // Posts the host list, with its current counts, to the service log as a ping-test
                // record.
                OP.ServiceLogPoster.Generate( ServiceLogType.PingTest, null, m_ServiceEntries );
                return result;
            }
            // Timer commands drive both the statistics refresh and the non-flood resubmission of
            // pings.
            if ( command.Command == OpsCommandType.Timer )
            {
                UpdateEntriesOnTimer();
                return result;
            }
            if ( command.Command == OpsCommandType.PMCCommand &&
                command.Text.Equals( "Start" ) )
            {
                Start();
                return result;
            }
            if ( command.Command == OpsCommandType.PMCCommand &&
                command.Text.Equals( "Stop" ) )
            {
                Stop();
                return result;
            }
            return result;
        }
        private void UpdateEntriesOnTimer()
        {
            // Elapsed milliseconds since Start; on a page that was never started, this counts from
            // construction.
            TimeSpan span = DateTime.Now - m_StartTime;
            ulong duration = (ulong)span.TotalMilliseconds;
            foreach ( ServiceHostEntry entry in m_ServiceEntries )
            {
                int entryResultCount = entry.SuccessCount + entry.FailCount;
                // A host with any failure shows "-" for both rate and average instead of a figure.
                if ( entry.FailCount > 0 )
                {
                    entry.PingsPerSecond = "-";
                }
                else if ( duration == 0 )
                {
                    entry.PingsPerSecond = "";
                }
                else
                {
                    // The rate is results per second over the whole run. For example, 30 results
                    // after 6000 ms give 30 * 1000 / 6000 = 5, and integer division drops any
                    // fraction.
                    ulong rate = (ulong) (entryResultCount * 1000) / duration;
                    entry.PingsPerSecond = rate.ToString( "N0" );
                }
                long totalMs = entry.TotalPingTime;
                if ( entry.FailCount > 0 )
                {
                    entry.AvgPingMS = "-";
                }
                else if ( entryResultCount > 0 )
                {
                    // Average of the accumulated round-trip times; for example, a TotalPingTime of
                    // 1500 ms over 30 results gives 50.
                    int avgMs = (int)(totalMs / entryResultCount);
                    entry.AvgPingMS = NetworkUtils.MsToString( avgMs );
                }
                else
                {
                    entry.AvgPingMS = "";
                }
                // Pending notifications are raised here, once per tick, with the flag cleared
                // first.
                if ( entry.NotifyPending )
                {
                    entry.NotifyPending = false;
                    entry.OnPropertyChanged( null );
                }
                // Hosts marked by JobComplete in non-flood mode are pinged again here, so each
                // host is resubmitted at most once per tick.
                if ( entry.NextPingPending )
                {
                    entry.NextPingPending = false;
                    SendPingJob( entry );
                }
            }
            OnPropertyChanged( "ServiceEntriesText" );
        }
        /// <summary>
        /// Flood ping asks for confirmation first, and declining leaves the page idle. Start while
        /// running shows an error, including while jobs are still draining after Stop.
        /// </summary>
        private void Start()
        {
            if ( !IsRunning() )
            {
                // if flood ping, warn the user
                if ( FloodPing == true &&
                        !OP.AskQuestion(OP.Text.GetString(OpsText.EPMCTEXTIds.FloodPingConfirm, OP.CurrentLangId) )  )
                {
                    return;
                }
                m_Running = true;
                m_StartTime = DateTime.Now;
                SetStatus( OP.Text.GetString( OpsText.EPMCTEXTIds.PingStarted, OP.CurrentLangId ) );
                foreach ( ServiceHostEntry entry in m_ServiceEntries )
                {
                    SendPingJob( entry );
                }
            }
            else
            {
                OP.ShowError( OP.Text.GetString( OpsText.EPMCTEXTIds.AlreadyStarted, OP.CurrentLangId ) );
            }
        }
        private bool IsRunning()
        {
            // This stays true after Stop until the in-flight count reaches zero, which keeps
            // Upload blocked and Start refused until the last job returns.
            return m_Running || m_PingAllCount > 0;
        }
        private void SendPingJob( ServiceHostEntry entry )
        {
            // StartTime is stamped so JobComplete can measure this ping. The count is raised
            // before Submit so IsRunning covers the job even if it completes quickly.
            entry.NextPingPending = false;
            entry.StartTime = DateTime.Now;
            Interlocked.Increment( ref m_PingAllCount );
            ApplicationPingJob job = new ApplicationPingJob( this.OpsProcessor, entry, this, GetTimeout() );
            job.Submit();
        }
        private void Stop()
        {
            if ( IsRunning() )
            {
                // Only the flag is cleared; jobs already submitted still complete, but JobComplete
                // no longer resubmits them.
                m_Running = false;
                SetStatus( OP.Text.GetString( OpsText.EPMCTEXTIds.Stopping, OP.CurrentLangId ) );
            }
            else
            {
                OP.ShowError( OP.Text.GetString( OpsText.EPMCTEXTIds.NotStarted, OP.CurrentLangId ) );
            }
            OnPropertyChanged( "ServiceEntriesText" );
        }
        private int GetTimeout()
        {
            // Index 2 gives 15; an index outside the list falls back to 5.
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
        public void JobComplete( ServiceHostEntry entry )
        {
            // The time since SendPingJob stamped StartTime is added to the host's total, which
            // UpdateEntriesOnTimer divides by the result count.
            TimeSpan span = DateTime.Now - entry.StartTime;
            entry.TotalPingTime += (long)span.TotalMilliseconds;
            Interlocked.Decrement( ref m_PingAllCount );
            // After Stop no new job is started, so the in-flight count drains to zero.
            if ( m_Running )
            {
                if ( FloodPing == true )
                {
                    SendPingJob( entry );
                }
                else
                {
                    // Wait until next timeout and then send
                    entry.NextPingPending = true;
                }
            }
        }
    }
}
