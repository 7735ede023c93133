/*
 * Wraps one table request data object for the reservation dialog. The object comes from the
 * reservation factory when the request is built. Nearly every property reads or writes the field
 * of the same name on it, and RequestDtl exposes or replaces the whole object. ProcessCommand
 * answers every command with Success and never closes the request.
 */
using System;
using Elmetor.TableManagement;
using Elmetor.Ops.TableManagement;
using Elmetor.TableManagement.Common;


namespace Elmetor.Ops
{
    public class OpsReservationListDialogRequest : OpsRequest,ICommandProcessor
    {

        /// <summary>
        /// This initializer runs before the constructor. Every pass-through property below reads
        /// this field on each access, so assigning RequestDtl points all of them at the new object.
        /// </summary>
        private TableRequestDO data = TableManagementContext.CreateTableRequestForReservation();

        public OpsReservationListDialogRequest()
        {
            this.RequestType = OpsRequestType.ReservationDialog;
            this.ResourceName = "ReservationDialog";
            this.TemplateName = "Request.ReservationDialog";
           
        }

        public int TblRequestDtlID
        {
            get { return data.TblRequestDtlID; }
            set { data.TblRequestDtlID = value; }
        }
        
        /// <summary>
        /// ReservationDate exists here but not on the wait list request, which otherwise shares
        /// most of these fields.
        /// </summary>
        public DateTime ReservationDate
        {
            get { return data.ReservationDate; }
            set { data.ReservationDate = value; }
        }

        /// <summary>
        /// The reservation cover count is stored apart from CoverCnt, which Coverage exposes;
        /// nothing here keeps the two in step.
        /// </summary>
        public short ReservationCovCnt
        {
            get { return data.ReservationCovCnt; }
            set { data.ReservationCovCnt = value; }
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
        /// Maps to CoverCnt, the only pass-through whose name differs from the field it forwards
        /// to.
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

        /// <summary>
        /// IsVip and IsPendingApproval are plain flags; setting one has no effect on any other
        /// field here.
        /// </summary>
        public bool IsVip
        {
            get { return data.IsVip; }
            set { data.IsVip = value; }
        }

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
        /// Gets or replaces the whole data object; after a replacement, every other property reads
        /// and writes the new one.
        /// </summary>
        public TableRequestDO RequestDtl
        {
            get { return data; }
            set { data = value; }
        }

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

        /// <summary>
        /// CRMRecordID is a long, unlike TblRequestDtlID and RevCtrID, which are ints.
        /// </summary>
        public long CRMRecordID
        {
            get { return data.CRMRecordID; }
            set { data.CRMRecordID = value; }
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
		/// No setup is needed here, because the field initializer already created the data object.
		/// </summary>
		public void Initialize()
		{
		}

		public void Shutdown()
		{
		}
		/// <summary>
		/// Leaves both the request and the data untouched.
		/// </summary>
		public CommandResult ProcessCommand(OpsCommand command)
		{
			return CommandResult.Success;
		}
    }

}
