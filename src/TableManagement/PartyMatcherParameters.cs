/*
 * Holds the weights and grace periods that PartyMatcher multiplies into its party, table and
 * server scores, and renders the nonzero ones as one log line.
 */
using System;
using System.Linq;
using System.Text;

namespace Elmetor.Ops.TableManagement
{
    class PartyMatcherParameters
    {
        /// <summary>
        /// A zero dirty or paid weight removes dirty or paid tables from matching altogether.
        /// </summary>
        public double TableDirtyWeight { get; set; }
        public double TablePaidWeight { get; set; }
        /// <summary>
        /// The seat and unavailable weights add to a table score, where lower is better.
        /// </summary>
        public double TableSeatWeight { get; set; }
        public double TableUnavailableWeight { get; set; }

        /// <summary>
        /// These allowances are grace periods added to a quoted or reserved seat time before the
        /// per-second penalty starts.
        /// </summary>
        public TimeSpan PartyBlownQuoteAllowance { get; set; }
        public TimeSpan PartyBlownReservationAllowance {get;set;}
        public double PartyArrivalPerSecondWeight { get; set; }
        public double PartyVIPArrivalPerSecondWeight { get; set; }
        public double PartyBlownQuotePerSecondWeight { get; set; }
        public double PartyBlownReservationPerSecondWeight { get; set; }
        public double PartyGreetedBonusWeight { get; set; }
        public double PartyVIPBonusWeight { get; set; }

        public double PartyReservationBonusWeight { get; set; }

        public double ServerPerCoverWeight { get; set; }
        public double ServerPerCheckWeight { get; set; }
        /// <summary>
        /// This weight is subtracted per second since the server's last assignment.
        /// </summary>
        public double ServerLastAssignmentPerSecondWeight { get; set; }

        public double ServerEfficiencyWeight { get; set; }

        /// <summary>
        /// Lists only nonzero weights; the table seat, dirty and paid weights and both allowances
        /// are never listed. Each entry after TableUnavailableWeight begins with a comma.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Active Suggestion Factors: ");

            if (TableUnavailableWeight != 0)
            {
                sb.Append(" TableUnavailableWeight = ");
                sb.Append(TableUnavailableWeight);
            }

            if (PartyArrivalPerSecondWeight != 0)
            {
                sb.Append(", PartyArrivalPerSecondWeight = ");
                sb.Append(PartyArrivalPerSecondWeight);
            }

            if (PartyVIPArrivalPerSecondWeight != 0)
            {
                sb.Append(", PartyVIPArrivalPerSecondWeight = ");
                sb.Append(PartyVIPArrivalPerSecondWeight);
            }

            if (PartyBlownQuotePerSecondWeight != 0)
            {
                sb.Append(", PartyBlownQuotePerSecondWeight = ");
                sb.Append(PartyBlownQuotePerSecondWeight);
            }

            if (PartyBlownReservationPerSecondWeight != 0)
            {
                sb.Append(", PartyBlownReservationPerSecondWeight = ");
                sb.Append(PartyBlownReservationPerSecondWeight);
            }

            if (PartyGreetedBonusWeight != 0)
            {
                sb.Append(", PartyGreetedBonusWeight = ");
                sb.Append(PartyGreetedBonusWeight);
            }

            if (PartyVIPBonusWeight != 0)
            {
                sb.Append(", PartyVIPBonusWeight = ");
                sb.Append(PartyVIPBonusWeight);
            }

            if (PartyReservationBonusWeight != 0)
            {
                sb.Append(", PartyReservationBonusWeight = ");
                sb.Append(PartyReservationBonusWeight);
            }

            if (ServerPerCoverWeight != 0)
            {
                sb.Append(", ServerPerCoverWeight = ");
                sb.Append(ServerPerCoverWeight);
            }

            if (ServerPerCheckWeight != 0)
            {
                sb.Append(", ServerPerCheckWeight = ");
                sb.Append(ServerPerCheckWeight);
            }

            if (ServerLastAssignmentPerSecondWeight != 0)
            {
                sb.Append(", ServerLastAssignmentPerSecondWeight = ");
                sb.Append(ServerLastAssignmentPerSecondWeight);
            }

            if (ServerEfficiencyWeight != 0)
            {
                sb.Append(", ServerEfficiencyWeight = ");
                sb.Append(ServerEfficiencyWeight);
            }

            return sb.ToString();
        }
    }

}
