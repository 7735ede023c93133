/*
 * Sends a check status message over the TMS interface when a check is opened, printed, paid,
 * assigned or cancelled, or when a course is ordered or fired. SendUpdate runs a chain of guards,
 * then stores the status and its action text in m_st and m_strAction. It then calls SendMessage
 * for the check's dining table, and the inherited message path calls back into AddMessageFields,
 * which reads those two fields to build the body. Course statuses add a hex bit list of the
 * courses that hold combo meal sides and, when configured, the guest count.
 */
using System.Text;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.Interface;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops.CommandHandlers
{
    
    internal class TMSCheckStatusUpdate : TMSCommandHandler
    {
        public enum StatusType
        {
            stCheckOpened,
            stCourseOrdered,
            stCourseFired,
            stCheckPrinted,
            stCheckPrintedPrompt,
            stCheckPaid,
            stCheckAssigned,
            stCheckCancelled
        };

        /// <summary>
        /// Courses are numbered 1 to MAX_COURSES here, and a side whose course number is outside
        /// that range is left out of the bit list.
        /// </summary>
        internal const int              MAX_COURSES = 32;

        protected StatusType            m_st;
        protected string                m_strAction;

        //**********************************
        public TMSCheckStatusUpdate(CommandHandlerBase handler) : base()
        {
            this.OpsProcessor = handler.OP;

            m_strMsg = "CSU_REQ";
            m_strResponse = "CSU_RSP";
        }

        //**********************************
        protected override void AddMessageFields
            (InterfaceDefinition ifDef, StringBuilder sb)
        {
            // Only the last four digits are sent, zero padded: check 12345 gives 2345 and check 7
            // gives 0007.
            sb.AppendFormat("{0:D4}{1}", CS.GuestCheck.CheckNumber % 10000, FS);//Passed as 4 Chars
            sb.AppendFormat("{0}{1}", m_strAction, FS);
			if (m_st == StatusType.stCourseOrdered || m_st == StatusType.stCourseFired)
			{
				// fill in bit list of any headers (sidesets) in these courses...
				int[]                   anHdrs = new int[MAX_COURSES];
				// Sales counts are summed per course before any bit is set. For example, two sides
				// in course 3 with counts 1 and 2 leave anHdrs[2] at 3.
				foreach (DbMenuItemDetail dtl in CS.GuestCheck.Detail.GetComboMealSidesList())
				{
					if (dtl.KdsCourseNum > 0 && dtl.KdsCourseNum <= anHdrs.Length)
					{
						anHdrs[dtl.KdsCourseNum - 1] += dtl.SalesCount;
					}
				}
				BitList                 blHdrs = new BitList(MAX_COURSES);
				for (int i = 0; i < MAX_COURSES; ++i)
				{
					// A bit is set only for a positive sum, so a course whose side counts total
					// zero or less stays clear.
					if (anHdrs[i] > 0)
					{
						blHdrs[i] = true;
					}
				}
				sb.Append(blHdrs.FormatToHex());
			}
			else
			{
				// Statuses other than the two course statuses send this fixed text in place of the
				// course bit list.
				sb.Append("0000");
			}
            // The arguments expand to FS, the check guid and FS, so the employee number follows
            // the second FS with no further separator.
            sb.AppendFormat("{0}{1}{0}", FS, FormatGuid(CS.GuestCheck.Guid));

            DbEmployee  empl = DS.ReadEmployeeByID(CS.GuestCheck.EmployeeID);
            sb.AppendFormat("{0:D4}", empl.ObjectNumber);   //Passed in as 4 chars

			if (m_st == StatusType.stCourseOrdered || m_st == StatusType.stCourseFired)
			{
				// The guest count is sent last, as two zero-padded digits, and only for course
				// statuses.
				if (CS.RvcParm.Tms.SendGuestCount)
				{
					sb.AppendFormat("{0}{1:D2}", FS, CS.GuestCheck.Covers);
				}
			}
        }

        //*****************************************
        public void SendUpdate(StatusType st)
        {
            if (!CS.RvcParm.Tms.SendChkStatus)
            {
                return;
            }
            // Reopened checks and closed-check edits never send a status, whatever the status
            // type.
            if (CS.GuestCheck.TF_REOPENED_CHECK ||
                CS.GuestCheck.TF_CLSD_CHK_EDIT)
            {
                return;
            }
			if (st == StatusType.stCourseOrdered || st == StatusType.stCourseFired)
			{
				// Course statuses need both the course-info setting and a true FidelioInterface();
				// otherwise they are silently dropped.
				if (!CS.RvcParm.Tms.SendCourseInfo || !FidelioInterface())
                {
                    return;
                }
			}

            InterfaceDefinition         ifDef = ValidInterface();
            if (ifDef == null)
            {
                return;
            }

            // The confirmation is asked only after every other guard has passed, so the user is
            // never prompted for a message that would not be sent. Answering no sends nothing.
            if (st == StatusType.stCheckPrintedPrompt)
            {
                if (!OP.AskQuestion(EConfirmIds.CHECK_TENDERED))
                {
                    return;
                }
            }

            // select the message and action sent to the TMS...
            m_st = st;
            // m_st must be set before SendMessage, because AddMessageFields reads it while
            // building the body.
            switch (m_st)
            {
                case StatusType.stCheckOpened:
                    m_strAction = "CHECK_OPENED";
                    break;
                case StatusType.stCourseOrdered:
                    m_strAction = "COURSE_ORDERED";
                    break;
                case StatusType.stCourseFired:
                    m_strAction = "COURSE_FIRED";
                    break;
                case StatusType.stCheckPrinted:
                // Both printed statuses send the same action; they differ only in the confirmation
                // prompt above.
                case StatusType.stCheckPrintedPrompt:
                    m_strAction = "CHECK_PRINTED";
                    break;
                case StatusType.stCheckPaid:
                    m_strAction = "CHECK_PAID";
                    break;
                case StatusType.stCheckAssigned:
                    m_strAction = "CHECK_ASSIGNED";
                    break;
                case StatusType.stCheckCancelled:
                    // Cancellation is the only status that replaces the request and response names
                    // set in the constructor.
                    m_strMsg = "CC_REQ"; 
                    m_strResponse = "CC_RSP";
                    m_strAction = "CHECK_CANCELLED";
                    break;
                default:
                    m_strAction = null;
                    break;
            }
            // An undefined StatusType value, such as a cast integer, reaches the default branch,
            // leaves no action and sends nothing.
            if (m_strAction == null)
            {
                return;
            }

            // send the message out...
            SendMessage(   DS.ReadDiningTableByID((int)OP.CurrentWsRvcId, 
                                CS.GuestCheck.DiningTableID), ifDef, false);
        }
    }
}
