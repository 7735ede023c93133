/*
 * Holds the inputs for one report run: a run flag, employee, cashier and check identifiers, and
 * optional start and end times.
 */
using System;

namespace Elmetor.Ops
{
	public class ReportData
	{
		public bool RunReport { get; set; }

		public string EmployeeID { get; set; }
		public string CashierID { get; set; }
		public string CheckNumber { get; set; }

		public DateTime? ReportStartDateTime { get; set; }
		public DateTime? ReportEndDateTime { get; set; }
	}
}
