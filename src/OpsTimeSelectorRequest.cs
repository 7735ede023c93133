/*
 * Describes a time picker request whose layout depends on the clock format. The constructor
 * chooses the 24-hour or 12-hour resource and template, then starts Hour and Minute at 0 and AMPM
 * empty; the dialog fills these in.
 */
using System.Windows.Controls;

using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a Time selector operator request
    /// </summary>
    public class OpsTimeSelectorRequest : OpsEntryRequest
    {
        #region Properties
        public bool Is24HrTimeFmt { get; set; }
        public int Hour { get; set; }
        public int Minute { get; set; }
        public string AMPM { get; set; }
        #endregion

        #region Constructor
        public OpsTimeSelectorRequest(bool b24HrTimeFmt)
        {
            RequestType = OpsRequestType.TimeSelectionRequest;
            Is24HrTimeFmt = b24HrTimeFmt;
            // true selects TimeSelectDialog with Request.TimeSelector, while false selects the
            // 12-hour pair, where AMPM is meant to carry the period.
            if (Is24HrTimeFmt)
            { 
                ResourceName = "TimeSelectDialog"; 
                TemplateName = "Request.TimeSelector";
            }
            else
            { 
                ResourceName = "TimeSelectDialog12HourFormat"; 
                TemplateName = "Request.TimeSelector12HR";
            }
            // The starting values are 0:00 with no AM/PM text, whatever the current time is.
            Hour = 0;
            Minute = 0;
            AMPM = string.Empty;
        }
        #endregion
    }
}
