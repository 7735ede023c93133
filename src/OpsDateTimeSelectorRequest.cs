/*
 * Describes a date-and-time picker request that has no command handling of its own. The caller
 * sets the display switches and limits, and SelectedDateTime starts at the current local time. The
 * Selected* properties are read-only views that split SelectedDateTime into its parts for binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a DateTime selector operator request
    /// </summary>
    public class OpsDateTimeSelectorRequest : OpsEntryRequest
    {
        #region Properties
        /// <summary>
        /// Only stored here; the Selected* getters always report the hour on a 24-hour clock
        /// whatever this flag says.
        /// </summary>
        public bool Is24HrTimeFmt { get; set; }
        /// <summary>
        /// Both auto-fire limits are stored for the dialog and are not checked against
        /// SelectedDateTime or MaxEndDateTime in this class.
        /// </summary>
        public short MaxDaysToAutoFire { get; set; }
        public double MinDaysToAutoFire { get; set; }
        public DateTime SelectedDateTime { get; set; }
        public bool TimeEnabled { get; set; }
        public bool ShowAsapButton { get; set; }
        public bool ShowTodayButton { get; set; }
        public bool ShowTomorrowButton { get; set; }
        public bool ShowNowButton { get; set; }
        public DateTime MaxEndDateTime { get; set; }

        /// <summary>
        /// Every Selected* property is read from SelectedDateTime on each access. For a value of
        /// 14:05:30, for example, SelectedHour gives 14, SelectedMinute gives 5 and SelectedSecond
        /// gives 30.
        /// </summary>
        public int SelectedDay
        {
            get { return SelectedDateTime.Day; }
        }

        public int SelectedMonth
        {
            get { return SelectedDateTime.Month; }
        }

        public int SelectedYear
        {
            get { return SelectedDateTime.Year; }
        }

        public int SelectedHour
        {
            get { return SelectedDateTime.Hour; }
        }

        public int SelectedMinute
        {
            get { return SelectedDateTime.Minute; }
        }

        public int SelectedSecond
        {
            get { return SelectedDateTime.Second; }
        }

        #endregion

        #region Constructor
        public OpsDateTimeSelectorRequest()
        {
            RequestType = OpsRequestType.DateTimeRequest;
            ResourceName = "DateTimeSelectorDialog";
            TemplateName = "Request.DateTime";
            // The starting value is local time, not UTC, taken when the request is constructed.
            SelectedDateTime = DateTime.Now;
        }
        #endregion
    }
}
