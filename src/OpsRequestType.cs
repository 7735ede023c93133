using System;
using Elmetor.LES.EGateway;

namespace Elmetor.Ops
{
    /// <summary>
    /// Initial is 0, so a transition state field that was never assigned reads as Initial.
    /// </summary>
    internal enum OpsTransitionState { Initial, Login, Home, Transaction };

    /// <summary>
    /// Takes the check's guid, the owning workstation ID and whether the check is open, and returns
    /// that check's sorted detail.
    /// </summary>
    internal delegate Elmetor.PosCore.Checks.SortedCheckDetail RequestSortedDetailHandler(CGwDruid checkGuid, long ownerWsID, bool isOpenCheck);

    /// <summary>
    /// Enumeration representing the state of a printer
    /// </summary>
    public enum PrinterStatus
    {
        /// <summary>
        /// Success is 0, so a default PrinterStatus value reads as Success, not as a failure.
        /// </summary>
        Success,
        InvalidPrinter,
    }

    /// <summary>
    /// Enumeration representing the field required for the DisplayContent
    /// </summary>
    [Flags]
    public enum RequiredField
    {
        /// <summary>
        /// No required field
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Number field is required
        /// </summary>
        Number = 0x1,

        /// <summary>
        /// Text field is required
        /// </summary>
        Text = 0x2,

        /// <summary>
        /// Index field is required
        /// </summary>
        Index = 0x4,

        /// <summary>
        /// Arguments field is required
        /// </summary>
        Arguments = 0x8,

        /// <summary>
        /// Data field is required
        /// </summary>
        Data = 0x10,
    };

    /// <summary>
    /// Enumeration representing the result of YesNo or YesNoCancel request
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// Yes button is clicked
        /// </summary>
        YES,

        /// <summary>
        /// No button is clicked
        /// </summary>
        NO,

        /// <summary>
        /// Send Now button is clicked
        /// </summary>
        SENDNOW,

        /// <summary>
        /// Cancel button is clicked
        /// </summary>
        CANCEL,
    }
    /// <summary>
    /// None is 0, the value of an unassigned sort order field.
    /// </summary>
    public enum TeamInfoListSortOrder { None, ObjectNumber, TeaName };
    /// <summary>
    /// Same layout as the team list order: None first at 0, then the sortable fields.
    /// </summary>
    public enum TrainingEmployeeInfoListSortOrder { None, ObjectNumber, FirstName, LastName };
}
