/*
 * Carries the per-run working data that PartyMatcher builds for each waiting party, eligible
 * table, registered server and table-size wait quote.
 */
using System;

using Elmetor.TableManagement.Common;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.TableManagement
{
    class PartyMatcherParty
    {
        public int PartyID { get; set; }
        public int PartyScore { get; set; }
        public PartyMatcherTable ReservedTable { get; set; }
        public Elmetor.TableManagement.Common.TableRequestDO TableRequest { get; set; }
    }

    class PartyMatcherTable
    {
        public int TableID { get; set; }
        public TableSummaryEntry TableEntry { get; set; }
        public int TableScore { get; set; }
        /// <summary>
        /// Chosen marks a table held by a party with a user-chosen table, so the search skips it
        /// for every other party.
        /// </summary>
        public bool Chosen { get; set; }
        /// <summary>
        /// Starts at the table's estimated available time and moves later by the turn time with
        /// each suggestion.
        /// </summary>
        public DateTime NextAvailableTime { get; set; }
    }

    class PartyMatcherServer
    {
        public long ServerID { get; set; }
        public long OperatorID { get; set; }
        public int CoverCount { get; set; }
        public int CheckCount { get; set; }
        public DateTime LastPartyAssignment { get; set; }
        public int ServerEfficiency { get; set; }
        public int ServerScore { get; set; }
        public DateTime NextAvailableTime { get; set; }
    }

    class PartyMatcherTableWaitQuote
    {
        /// <summary>
        /// Holds a wait duration as ticks in a DateTime; MinValue means a table of this size is
        /// free now.
        /// </summary>
        public DateTime EstimatedWaitTime { get; set; }
        public int ProjectedTable { get; set; }
        public string ProjectedServer { get; set; }
    }

}
