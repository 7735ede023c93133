using System;

namespace Elmetor.Ops.TableManagement
{
    /// <summary>
    /// Updates the GMS data being displayed in TM
    /// </summary>
    class GMSUpdateController
    {
        /// <summary>
        /// The context of the new GMS controller.
        /// </summary>
        OpsContext _opsContext;

        /// <summary>
        /// The last time an automatic update was performed.
        /// </summary>
        DateTime _lastAutoUpdate;

        /// <summary>
        /// Delay between auto refreshes (in seconds). Default of 15.
        /// </summary>
        double _refreshDelaySeconds = 15.0;


        /// <summary>
        /// The first timer refresh can only happen once a full refresh delay has passed after
        /// construction.
        /// </summary>
        public GMSUpdateController()
        {
            _lastAutoUpdate = DateTime.Now;
        }

        /// <summary>
        /// Partial implementation of the GMS update module.
        /// </summary>
        /// <param name="type"></param>
        internal void UpdateGMSData(GMSControllerUpdateType type)
        {
            DateTime newDate = DateTime.Now;
            // Nothing is refreshed until OC is set and table management is active; calls made
            // before then are simply dropped.
            if (Initialized && OC.TableManagement.IsActive)
            { // We only want to update when loaded and active.
                switch (type)
                {
                    case GMSControllerUpdateType.Timer:
                        // Timer ticks can come more often than the delay; the elapsed time gates
                        // the refresh, e.g. ticks every 5 s with a 15 s delay refresh on every
                        // third tick.
                        if ((newDate - _lastAutoUpdate).TotalSeconds >= _refreshDelaySeconds)
                        {
                            UpdateWaitList();
                            UpdateReservationList();
                            UpdateTableList();  // Must be last step (it has the server measurements in it)
                            _lastAutoUpdate = DateTime.Now;
                        }
                        break;
                    // An on-demand refresh also restarts the timer window, so a timer tick right
                    // after it does nothing.
                    case GMSControllerUpdateType.Normal:
                        UpdateWaitList();
                        UpdateReservationList();
                        UpdateTableList();  // Must be last step (it has the server measurements in it)
                        _lastAutoUpdate = DateTime.Now;
                        break;
                    // This path does not reset _lastAutoUpdate, so the timer schedule is
                    // unaffected.
                    case GMSControllerUpdateType.Database:
                        UpdateWaitList();
                        UpdateReservationList();
                        // Colours must be rebuilt before the table list is marked changed, so the
                        // table view sees the new colours.
                        UpdateEmployeeLines();
                        UpdateTableList();  // Must be last step (it has the server measurements in it)
                        break;
                    default:
                        // Any new update type has to get its own case here, or the call throws.
                        throw new NotImplementedException("GMSUpdateController.UpdateGMSData recevied a type that is not implemented yet.");
                }
            }
        }

        /// <summary>
        /// Cached OpsContext member.
        /// <para>
        /// Internal Access for convenience, not encapsulation.
        /// </para>
        /// </summary>
        internal OpsContext OC
        {
            get { return _opsContext; }
            set { _opsContext = value; }
        }

        /// <summary>
        /// True if Initialized (OpsContext Set).
        /// </summary>
        private bool Initialized
        {
            get
            {
                if (OC != null)
                    return true;
                else
                    return false;
            }
        }

        private void UpdateWaitList()
        {
            OC.SetWaitListDataChanged();
        }

        private void UpdateReservationList()
        {
            OC.SetReservationListDataChanged();
        }
        
        private void UpdateTableList()
        {
            OC.SetTablesSummariesChanged();
        }

        /// <summary>
        /// Clears and rebuilds all employee colours from the table summaries, then flags the line
        /// area for redraw.
        /// </summary>
        private void UpdateEmployeeLines()
        {
            OC.OpsProcessor.OpsContext.empColorAssign.ReconstructEmployeeColors(OC.OpsProcessor);
            OC.SetEmployeeTableLinesAreaChanged();
        }
    }
}
