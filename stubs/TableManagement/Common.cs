// Stand-in for the table management data objects: table requests (reservations, wait list entries) and their preferences.
using System;
using System.Collections.Generic;

namespace Elmetor.TableManagement.Common
{
    public class SectionLayoutTable
    {
        public string RecordGuid { get; set; }
    }

    public class TablePreferenceAttribute
    {
        public long PreferenceAttrObjNum { get; set; }
    }

    public class TableRequestPreferenceDO
    {
        public long PreferenceAttrDefID { get; set; }
        public long PreferenceAttrObjNum { get; set; }
    }

    /// <summary>
    /// A reservation or a wait list entry.
    /// </summary>
    public class TableRequestDO
    {
        public int AbandonEmployeeID { get; set; }
        public short AbandonTime { get; set; }
        public short ActualTurnTime { get; set; }
        public int ApprovedBy { get; set; }
        public DateTime ApprovedDate { get; set; }
        public string CRMAccountNumber { get; set; }
        public long CRMRecordID { get; set; }
        public DateTime CancelDate { get; set; }
        public int CancelEmployeeID { get; set; }
        public int CardEntryType { get; set; }
        public string CheckGuidString { get; set; }
        public int CheckId { get; set; }
        public long ConfirmationNumber { get; set; }
        public short CoverCnt { get; set; }
        public DateTime CreationDate { get; set; }
        public int DiningTableID { get; set; }
        public string EmailAddress { get; set; }
        public int EmployeeID { get; set; }
        public short EstimatedWait { get; set; }
        public int GMSReason { get; set; }
        public DateTime GreetedDate { get; set; }
        public string GuestName { get; set; }
        public bool IsPendingApproval { get; set; }
        public bool IsVip { get; set; }
        public int LastSuggestedDiningTableID { get; set; }
        public DateTime LockTime { get; set; }
        public DateTime NoShowDate { get; set; }
        public int NoShowEmployeeID { get; set; }
        public int PageEmployeeID { get; set; }
        public int PageTime { get; set; }
        public short PagerNumber { get; set; }
        public string PhoneNumber { get; set; }
        public string RecordGuidString { get; set; }
        public string ReferralNotes { get; set; }
        public string RequestMethod { get; set; }
        public string RequestMethodRef { get; set; }
        public short ReservationCovCnt { get; set; }
        public DateTime ReservationDate { get; set; }
        public int RevCtrID { get; set; }
        public int RevisionNumber { get; set; }
        public int SeatedEmployeeID { get; set; }
        public short SeatedTime { get; set; }
        public int SectionID { get; set; }
        public short SuggestPosition { get; set; }
        public List<TableRequestPreferenceDO> TablePreferences { get; set; }
        public int TblRequestDtlID { get; set; }
        public string TextDetail { get; set; }
        public bool UserTblSuggest { get; set; }
        public short WaitQuote { get; set; }

        /// <summary>
        /// The record guid is set (by the table management service on insert) and is a guid.
        /// </summary>
        public bool IsRecordGuidStringValid()
        {
            Guid guid;
            return !string.IsNullOrEmpty(RecordGuidString) && Guid.TryParse(RecordGuidString, out guid) && guid != Guid.Empty;
        }
    }
}
