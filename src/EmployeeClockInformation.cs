/*
 * Carries one employee's clock-in and clock-out times and business date.
 */
using System;

namespace Elmetor.Ops
{
	public class EmployeeClockInformation
	{
		public long Employee { get; set; }

		public DateTime ClockInDateTime { get; set; }

		public DateTime ClockOutDateTime { get; set; }

		public DateTime BusinessDate { get; set; }
	}
}
