/*
 * Describes a request for changing a fire time that uses the date-time template, with RetCode left
 * for callers to set and read.
 */
using System;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a fire time change operator request
    /// </summary>
    public class OpsFireTimeChangeRequest : OpsEntryRequest
    {
        #region Properties
        public Result RetCode { get; set; }
        #endregion

        #region Constructor
        public OpsFireTimeChangeRequest()
        {
            // Uses a yes/no/send-now/cancel request type while sharing the Request.DateTime
            // template with the date-time selector.
            RequestType = OpsRequestType.AskYesNoSendNowCancel;
            ResourceName = "FireTimeDialog"; 
            TemplateName = "Request.DateTime";
        }
        #endregion
    }
}
