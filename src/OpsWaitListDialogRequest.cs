/*
 * Wraps one table request data object for the wait list dialog, created by the wait list factory
 * when the request is built. Almost every property forwards to the field of the same name on that
 * object, so values written through these properties are stored in it directly. RequestDtl exposes
 * or swaps the whole object. ProcessCommand answers Success to every command and leaves the
 * request open.
 */
using System;
using Elmetor.TableManagement ;
using Elmetor.TableManagement.Common;
using Elmetor.Ops.TableManagement;


namespace Elmetor.Ops
{
    public class OpsWaitListDialogRequest : OpsRequest, ICommandProcessor
    {

        /// <summary>
        /// This initializer runs before the constructor. All pass-through properties read this
        /// field on each access, so assigning RequestDtl retargets every one of them.
        /// </summary>
        private TableRequestDO data = TableManagementContext.CreateTableRequestForWaitList();

        public OpsWaitListDialogRequest()
        {
            this.RequestType = OpsRequestType.WaitListDialog;
            this.ResourceName = "WaitListDialog";
            this.TemplateName = "Request.WaitListDialog";
           
        }

        public int TblRequestDtlID
        {
            get { return data.TblRequestDtlID; }
            set { data.TblRequestDtlID = value; }
        }

        public DateTime CreationDate
        {
            get { return data.CreationDate; }
            set { data.CreationDate = value; }
        }

        public string RecordGuidString
        {
            get { return data.RecordGuidString; }
            set { data.RecordGuidString = value; }
        }

     

        /// <summary>
        /// Backed by CoverCnt; this is the only pass-through whose name differs from its field.
        /// </summary>
        public short Coverage
        {
            get { return data.CoverCnt; }
            set { data.CoverCnt = value; }
        }

        public string GuestName
        {
            get { return data.GuestName; }
            set { data.GuestName = value; }
        }

        public int RevCtrID
        {
            get { return data.RevCtrID; }
            set { data.RevCtrID = value; }
        }

        public short AbandonTime
        {
            get { return data.AbandonTime; }
            set { data.AbandonTime = value; }
        }

        public DateTime GreetedDate
        {
            get { return data.GreetedDate; }
            set { data.GreetedDate = value; }
        }

        public string RequestMethod
        {
            get { return data.RequestMethod; }
            set { data.RequestMethod = value; }
        }

        /// <summary>
        /// NoShowDate, GreetedDate and CreationDate are plain DateTime values, forwarded without
        /// checks.
        /// </summary>
        public DateTime NoShowDate
        {
            get { return data.NoShowDate; }
            set { data.NoShowDate = value; }
        }

        public string PhoneNumber
        {
            get { return data.PhoneNumber; }
            set { data.PhoneNumber = value; }
        }

        public short PagerNumber
        {
            get { return data.PagerNumber; }
            set { data.PagerNumber = value; }
        }

        public bool IsVip
        {
            get { return data.IsVip; }
            set { data.IsVip = value; }
        }
        /// <summary>
        /// IsPendingApproval is stored on data like the rest and has no effect on IsVip or any
        /// other field.
        /// </summary>
        public bool IsPendingApproval
        {
            get { return data.IsPendingApproval; }
            set { data.IsPendingApproval = value; }
        }

        public string TextDetail
        {
            get { return data.TextDetail; }
            set { data.TextDetail = value; }
        }

        public string ReferralNotes
        {
            get { return data.ReferralNotes; }
            set { data.ReferralNotes = value; }
        }

        /// <summary>
        /// Replacing the object changes what every other property here reads and writes.
        /// </summary>
        public TableRequestDO RequestDtl
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// WaitQuote, like AbandonTime and SeatedTime, is a short and is passed through unchanged.
        /// </summary>
        public short WaitQuote
        {
            get { return data.WaitQuote; }
            set { data.WaitQuote = value; }

        }
        public string CheckGuidString
        {
            get { return data.CheckGuidString; }
            set { data.CheckGuidString = value; }

        }

        public short SeatedTime
        {
            get { return data.SeatedTime; }
            set { data.SeatedTime = value; }
        }

        public long CRMRecordID
        {
            get { return data.CRMRecordID; }
            set { data.CRMRecordID = value; }
        }
        /// <summary>
        /// GMSReason appears only on the wait list request; the reservation request has no such
        /// property.
        /// </summary>
        public int GMSReason
        {
            get { return data.GMSReason; }
            set { data.GMSReason = value; }
        }

        public string EmailAddress
        {
            get { return data.EmailAddress; }
            set { data.EmailAddress = value; }
        }
        public string CRMAccountNumber
        {
            get { return data.CRMAccountNumber; }
            set { data.CRMAccountNumber = value; }
        }

		/// <summary>
		/// No setup is needed, because the data object already exists from the field initializer.
		/// </summary>
		public void Initialize()
		{
		}

		public void Shutdown()
		{
		}
		/// <summary>
		/// Ignores the command and returns Success, so the dialog is not closed from here.
		/// </summary>
		public CommandResult ProcessCommand(OpsCommand command)
		{
			return CommandResult.Success;
		}
    }
}
