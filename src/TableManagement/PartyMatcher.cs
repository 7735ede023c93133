/*
 * Suggests tables for waiting parties by scoring every party, every eligible table and each
 * table's server. It then pairs the highest-scoring parties with the lowest-scoring suitable
 * tables and sends each pairing as a TableSuggest command. Process drives the run: it filters
 * table summaries into PartyMatcherTable objects, builds PartyMatcherServer entries in the shared
 * _servers map and tallies their current checks and covers. It also scores and sorts the parties,
 * and it scores tables again after every suggestion. Initialize must run first, since every method
 * reads the static _opsContext.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Elmetor.Ops.TableManagement;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Enum = System.Enum;
using Elmetor.TableManagement;
using Elmetor.TableManagement.Common;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using EMC.Data.Constants;

namespace Elmetor.Ops.TableManagement
{
    static class PartyMatcher
    {
        /// <summary>
        /// Holds one entry per server whose table passed the filter in the current Process run; it
        /// is filled there and cleared at the end of that run.
        /// </summary>
        private static IDictionary<long, PartyMatcherServer> _servers = new Dictionary<long, PartyMatcherServer>();
        /// <summary>
        /// Loaded lazily on the first Process call and reused afterwards; null means the factors
        /// have not been read yet.
        /// </summary>
        private static PartyMatcherParameters _tuningParameters;
        /// <summary>
        /// Set once at the start of each Process run, so every score in that run measures elapsed
        /// time from the same instant.
        /// </summary>
        private static DateTime _processTime;
        private static OpsContext _opsContext;

        private static CheckClosingListener _checkClosingListener;

        /// <summary>
        /// Rebuilt only by an estimating run of Process and keyed by table maximum covers.
        /// </summary>
        internal static IDictionary<int, PartyMatcherTableWaitQuote> tableWaitQuotes { get; set; }

        /// <summary>
        /// Subscribes to close-check events only when table management is active.
        /// </summary>
        internal static void Initialize(OpsProcessor opsProcessor)
        {
            _opsContext = opsProcessor.OpsContext;

            if (_opsContext.TableManagement.IsActive)
            {
                _checkClosingListener = new CheckClosingListener(opsProcessor);
                _checkClosingListener.SubscribeToCloseCheckEvent();
            }
        }

        /// <summary>
        /// Runs a full matching pass with estimation turned on, which also sends suggestions for
        /// the current wait list, then returns the per-size quotes.
        /// </summary>
        internal static IDictionary<int, PartyMatcherTableWaitQuote> EstimateTableWaitQuotes()
        {
            Process(null, true);
            return tableWaitQuotes;
        }

        /// <summary>
        /// Sends a workload of zero covers and zero checks for the employee's operator; when no
        /// operator record is found it only logs.
        /// </summary>
        internal static void ResetEmployeeWorkload(long employeeID)
        {
            DbOperator dbOperator = _opsContext.DataStore.ReadOperatorByEmployeeID(_opsContext.RvcID, new EmployeeID(employeeID));
            if (dbOperator != null)
            {
                UpdateEmployeeWorkloadInternal(dbOperator.OperatorID, 0, 0);
            }
            else
            {
                LogUtils.Log(ELogLevel.INFORMATION, String.Format("UpdateEmployeeWorkload: Operator for Employee {0} Not Found", employeeID));
            }
        }

        /// <summary>
        /// Adds the deltas to the operator's stored counts and sends the totals, e.g. stored 12
        /// covers and 3 checks with deltas -4 and -1 send 8 and 2.
        /// </summary>
        internal static void UpdateEmployeeWorkload(long employeeID, int deltaCoverCount, int deltaCheckCount)
        {
            DbOperator dbOperator = _opsContext.DataStore.ReadOperatorByEmployeeID(_opsContext.RvcID, new EmployeeID(employeeID));
            if (dbOperator != null)
            {
                UpdateEmployeeWorkloadInternal(dbOperator.OperatorID, dbOperator.CoverCount + deltaCoverCount, dbOperator.CheckCount + deltaCheckCount);
            }
            else
            {
                LogUtils.Log(ELogLevel.INFORMATION, String.Format("UpdateEmployeeWorkload: Operator for Employee {0} Not Found", employeeID));
            }
        }

        internal static void Process(TableRequestDO newRequest, bool estimateNextTable)
        {
            if (!_opsContext.TableManagement.IsActive) return;

            _processTime = DateTime.Now;
            // Factors are read from the store only once; later runs keep the weights loaded first.
            if(_tuningParameters == null)
                LoadSuggestionFactors(ReadSuggestionFactors(_opsContext.RvcID));

            // The wait list is refreshed from the local database first, so the run works on
            // current requests.
            _opsContext.TableManagement.RefreshWaitListContextFromLocalDB(false);

            List<TableRequestDO> waitList = null;
            _opsContext.TableManagement.GetWaitList(_opsContext.RvcID, out waitList);
            // A new request that is not yet stored is matched together with the existing list.
            if (newRequest != null) waitList.Add(newRequest);
            // With nothing waiting, a normal run stops here, but an estimating run goes on so that
            // quotes can still be computed from the tables alone.
            if (waitList.Count == 0 && !estimateNextTable) return;

            String outputParams = _tuningParameters.ToString();
            LogUtils.Log(ELogLevel.DEBUG, outputParams);

            //Build Tables
            var partyMatcherTables = new List<PartyMatcherTable>();
            // A table is eligible only if it belongs to this revenue center, has state A, and its
            // server is not due free later than now. It must also not be merged, not be paid while
            // the paid weight is zero, and not be dirty while the dirty weight is zero.
            foreach (TableSummaryEntry tableEntry in _opsContext.TableSummaryData.Values)
            {
                PartyMatcherServer partyMatcherServer = null;
                if (tableEntry.EmployeeID != 0)
                {
                    partyMatcherServer = BuildServer(tableEntry.EmployeeID);
                }

                bool processTable = false;
                if (tableEntry.RvcID == _opsContext.RvcID && tableEntry.State == "A")
                {
                    processTable = true;
                    // A server whose next available time lies in the future makes each of that
                    // server's tables ineligible for this run.
                    if (partyMatcherServer != null && partyMatcherServer.NextAvailableTime > _processTime)
                    {
                        processTable = false;
                    }
                    if ((tableEntry.Progress == "P") && (_tuningParameters.TablePaidWeight == 0))
                    {
                        processTable = false;
                    }
                    if ((tableEntry.IsDirty) && (_tuningParameters.TableDirtyWeight == 0))
                    {
                        processTable = false;
                    }
                    if (tableEntry.Merged)
                    {
                        processTable = false;
                    }
                }
                if (processTable)
                {
                    PartyMatcherTable partyMatcherTable = BuildTable(tableEntry);
                    partyMatcherTables.Add(partyMatcherTable);
                    // A server is registered only through an eligible table, and only once, even
                    // when it owns several tables.
                    if (partyMatcherServer != null && _servers.ContainsKey(partyMatcherServer.ServerID) == false)
                    {
                        _servers.Add(partyMatcherServer.ServerID, partyMatcherServer);
                    }
                }
            }

            // Tallies run after registration, so only registered servers receive check and cover
            // counts.
            GatherServerInformation();

            //Build Parties
            List<PartyMatcherParty> partyMatcherParties = new List<PartyMatcherParty>();
            foreach (TableRequestDO tableRequest in waitList)
            {
                PartyMatcherParty partyMatcherParty = BuildParty(tableRequest);
                // A party with a user-chosen table takes that table when it is in the eligible
                // list; marking it Chosen makes the search skip it for every other party.
                if (partyMatcherParty.TableRequest.UserTblSuggest)
                {
                    foreach (PartyMatcherTable partyMatcherTable in partyMatcherTables)
                    {
                        if (partyMatcherTable.TableID != partyMatcherParty.TableRequest.DiningTableID) continue;
                        partyMatcherTable.Chosen = true;
                        partyMatcherParty.ReservedTable = partyMatcherTable;
                        break;
                    }
                }
                CalculatePartyScore(partyMatcherParty);
                partyMatcherParties.Add(partyMatcherParty);
            }

            //Sort Parties
            partyMatcherParties.Sort(
                    (party1, party2) => (-1) * party1.PartyScore.CompareTo(party2.PartyScore)
            );

            //Clear Tables that are taken and no longer possible to be selected
            bool sortTables = true;
            // Parties are now in descending score order, so the most urgent party is matched
            // first; position counts only the parties that got a table, starting at 1.
            short position = 1;
            foreach (PartyMatcherParty partyMatcherParty in partyMatcherParties)
            {
                // Servers and tables are scored and sorted before the first party and again after
                // each successful suggestion, because SuggestTableForParty raised the server's
                // counts and moved the table's availability later. Tables sort ascending, so the
                // lowest score is tried first.
                if (sortTables)
                {
                    // Calculate Server Scores
                    sortTables = false;
                    foreach (PartyMatcherServer partyMatcherServer in _servers.Values)
                    {
                        CalculateServerScore(partyMatcherServer);
                    }
                    // Calculate Table Scores
                    foreach (PartyMatcherTable partyMatcherTable in partyMatcherTables)
                    {
                        CalculateTableScore(partyMatcherTable);
                    }

                    //Sort Tables
                    partyMatcherTables.Sort(
                        (table1, table2) => table1.TableScore.CompareTo(table2.TableScore)
                    );
                }
                //Map Parties in Order to Best Remaining Table
                PartyMatcherTable suggestedTable = TableSuggestionForParty(partyMatcherTables, partyMatcherParty);
                // Only a suggestion forces new scores and a new sort; an unmatched party changes
                // nothing, so the next party reuses the same order.
                if (suggestedTable != null)
                {
                    sortTables = true;
                    SuggestTableForParty(partyMatcherParty, suggestedTable, position);
                    position++;
                }
                else
                {
                    // An unmatched party is still sent, with table ID 0 and its other fields
                    // unchanged.
                    partyMatcherParty.TableRequest.DiningTableID = 0;
                    SendTableSuggestion(partyMatcherParty.TableRequest);
                }
            }

            // For each distinct maximum cover count, keeps the table that becomes available
            // soonest, together with its server name and table number.
            if (estimateNextTable)
            {
                tableWaitQuotes = new Dictionary<int, PartyMatcherTableWaitQuote>();
                _opsContext.DataStore.ReadAllDiningTableClasses(_opsContext.RvcID);

                foreach (PartyMatcherTable partyMatcherTable in partyMatcherTables)
                {
                    if (tableWaitQuotes.ContainsKey((int)partyMatcherTable.TableEntry.MaximumCovers) == false)
                    {
                        tableWaitQuotes.Add((int)partyMatcherTable.TableEntry.MaximumCovers, new PartyMatcherTableWaitQuote());
                        // MaxValue seeds the entry, so the first table of that size always
                        // replaces it.
                        tableWaitQuotes[(int)partyMatcherTable.TableEntry.MaximumCovers].EstimatedWaitTime = DateTime.MaxValue;
                    }

                    var timeSpanUntilAvailable = partyMatcherTable.NextAvailableTime.Subtract(DateTime.Now);
                    DateTime estimatedWaitTime;
                    // A table that is already free yields MinValue, which no other table of the
                    // same size can beat.
                    if (timeSpanUntilAvailable.Ticks <= 0)
                        estimatedWaitTime = DateTime.MinValue;
                    else
                    {
                        // When the seconds part of the span is 30 or more, the span is rounded up
                        // to the next whole minute, e.g. 12 min 40 s becomes 13 min; otherwise the
                        // span is kept as is.
                        if (timeSpanUntilAvailable.Seconds >= 30)
                            timeSpanUntilAvailable = TimeSpan.FromMinutes((int)timeSpanUntilAvailable.TotalMinutes + 1);
                        // The duration is stored as a DateTime built from its ticks, not as a
                        // clock time.
                        estimatedWaitTime = new DateTime(timeSpanUntilAvailable.Ticks);
                    }

                    if (estimatedWaitTime < tableWaitQuotes[(int)partyMatcherTable.TableEntry.MaximumCovers].EstimatedWaitTime)
                    {
                        tableWaitQuotes[(int)partyMatcherTable.TableEntry.MaximumCovers].EstimatedWaitTime = estimatedWaitTime;
                        tableWaitQuotes[(int)partyMatcherTable.TableEntry.MaximumCovers].ProjectedServer = partyMatcherTable.TableEntry.EmployeeCheckName;
                        tableWaitQuotes[(int)partyMatcherTable.TableEntry.MaximumCovers].ProjectedTable = partyMatcherTable.TableEntry.TableNumber;
                    }
                }
            }

            partyMatcherParties.Clear();
            partyMatcherTables.Clear();
            // Clearing _servers ends the run's shared state, so the next run registers servers
            // afresh.
            _servers.Clear();
        }

        /// <summary>
        /// Returns the party's reserved table when there is one. Otherwise it walks the tables in
        /// current score order and skips chosen tables and any table whose cover range excludes the
        /// party size.
        /// </summary>
        private static PartyMatcherTable TableSuggestionForParty(IList<PartyMatcherTable> tables, PartyMatcherParty party)
        {
            if (party.ReservedTable != null) return party.ReservedTable;

            PartyMatcherTable suggestedTable = null;
            int bestMatchCount = 0;
            foreach (PartyMatcherTable table in tables)
            {
                if (table.Chosen || party.TableRequest.CoverCnt > table.TableEntry.MaximumCovers ||
                    party.TableRequest.CoverCnt < table.TableEntry.MinimumCovers) continue;
                // With preferences, a table must match at least one of them and strictly more than
                // the best so far, so ties go to the earlier, lower-scoring table. A table that
                // matches all of them ends the search, and a party whose preferences match no
                // table gets no suggestion.
                if (party.TableRequest.TablePreferences != null && party.TableRequest.TablePreferences.Count > 0)
                {
                    int preferenceMatchCount = PreferenceMatchCount(table.TableEntry.GMSTablePreferenceAttributes, party.TableRequest.TablePreferences);
                    if (preferenceMatchCount <= bestMatchCount) continue;
                    bestMatchCount = preferenceMatchCount;
                    suggestedTable = table;
                    if (bestMatchCount == party.TableRequest.TablePreferences.Count) break;
                }
                else
                {
                    // Without preferences the first eligible table, the one with the lowest score,
                    // is taken.
                    suggestedTable = table;
                    break;
                }
            }
            return suggestedTable;
        }

        /// <summary>
        /// Writes the table and the position into the request, charges the party to the table's
        /// server, and sets the estimated wait in whole minutes until the table is free.
        /// </summary>
        private static void SuggestTableForParty(PartyMatcherParty party, PartyMatcherTable suggestedTable, short position)
        {
            TableRequestDO tableRequest = party.TableRequest;
            suggestedTable.Chosen = false;
            tableRequest.DiningTableID = suggestedTable.TableEntry.DiningTableID;
            tableRequest.SuggestPosition = position;

            //Update server's next available time
            if (suggestedTable.TableEntry.EmployeeID > 0 && _servers.ContainsKey(suggestedTable.TableEntry.EmployeeID) == true)
            {
                PartyMatcherServer partyMatcherServer = _servers[suggestedTable.TableEntry.EmployeeID];
                partyMatcherServer.CheckCount++;
                partyMatcherServer.CoverCount += tableRequest.CoverCnt;
                // LastPartyAssignment only ever moves later, to the table's availability time.
                if (suggestedTable.NextAvailableTime > partyMatcherServer.LastPartyAssignment)
                {
                    partyMatcherServer.LastPartyAssignment = suggestedTable.NextAvailableTime;
                }
            }

            tableRequest.EstimatedWait = (short)MinutesUntilTime(_processTime, suggestedTable.NextAvailableTime);
            // The wait quote is filled from the estimate only when none was quoted and the request
            // has a valid record GUID; an existing quote is kept.
            if (tableRequest.WaitQuote == 0 && tableRequest.IsRecordGuidStringValid())
                tableRequest.WaitQuote = tableRequest.EstimatedWait;

            // The table's availability moves later by the target turn time for this party size, so
            // a later party in the same run sees it later, e.g. free in 10 minutes with a
            // 45-minute turn time becomes free in 55.
            int turnTime = _opsContext.TableManagement.GetTargetTurnTime(_opsContext.RvcID, _processTime, tableRequest.CoverCnt);
            suggestedTable.NextAvailableTime = suggestedTable.NextAvailableTime.AddMinutes(turnTime);

            LogUtils.Log(ELogLevel.DEBUG, String.Format("Party {0} at Position {1} Suggested Table {2} Server {3} Next Available {4}",
                party.TableRequest.GuestName, tableRequest.SuggestPosition, suggestedTable.TableEntry.TableName, suggestedTable.TableEntry.EmployeeID, suggestedTable.NextAvailableTime));

            SendTableSuggestion(tableRequest);
        }

        /// <summary>
        /// Copies the request's suggestion fields into a gateway request and hands it to the
        /// context as a TableSuggest command.
        /// </summary>
        private static void SendTableSuggestion(TableRequestDO tableRequest)
        {
            var command = new OpsCommand();
            command.Command = OpsCommandType.TableSuggest;
            CGwGmsTableSuggestDetailReq tableSuggestRequest = new CGwGmsTableSuggestDetailReq();
            tableSuggestRequest.TblRequestDtlID = tableRequest.TblRequestDtlID;
            tableSuggestRequest.RecordGuidString = tableRequest.RecordGuidString;
            tableSuggestRequest.DiningTableID = tableRequest.DiningTableID;
            tableSuggestRequest.UserTblSuggest = tableRequest.UserTblSuggest;
            tableSuggestRequest.SuggestPosition = tableRequest.SuggestPosition;
            tableSuggestRequest.WaitQuote = tableRequest.WaitQuote;
            tableSuggestRequest.EstimatedWait = tableRequest.EstimatedWait;
            tableSuggestRequest.RevCtrID = tableRequest.RevCtrID;
            command.Data = tableSuggestRequest;
            _opsContext.ProcessCommand(command);
        }

        private static PartyMatcherParty BuildParty(TableRequestDO tableRequest)
        {
            PartyMatcherParty partyMatcherParty = new PartyMatcherParty();
            partyMatcherParty.TableRequest = tableRequest;
            partyMatcherParty.PartyID = tableRequest.TblRequestDtlID;
            return partyMatcherParty;
        }

        /// <summary>
        /// Higher scores are seated first. The score sums waiting seconds times the arrival weight
        /// (the VIP weight for VIPs) and flat bonuses for greeted, reserved and VIP parties. It
        /// adds per-second penalties once a quote or reservation runs past its allowance, and the
        /// sum is truncated to int.
        /// </summary>
        private static void CalculatePartyScore(PartyMatcherParty party)
        {
            double Score = 0;
            // arrival times
            if (party.TableRequest.CreationDate != DateTime.MinValue)
            {
                if (party.TableRequest.IsVip)
                {
                    Score = Score + (_processTime - party.TableRequest.CreationDate).TotalSeconds * _tuningParameters.PartyVIPArrivalPerSecondWeight;
                }
                else
                {
                    Score = Score + (_processTime - party.TableRequest.CreationDate).TotalSeconds * _tuningParameters.PartyArrivalPerSecondWeight;
                }
            }

            // greeted bonus
            if (party.TableRequest.GreetedDate != DateTime.MinValue)
            {
                Score = Score + _tuningParameters.PartyGreetedBonusWeight;
            }

            // reservation time bonus
            if (party.TableRequest.ReservationDate != DateTime.MinValue)
            {
                Score = Score + _tuningParameters.PartyReservationBonusWeight;
            }

            // vip bonus
            if (party.TableRequest.IsVip)
            {
                Score = Score + _tuningParameters.PartyVIPBonusWeight;
            }

            // blown quote
            if (party.TableRequest.WaitQuote != 0)
            {
                // E.g. created 20 minutes before the process time with a 10-minute quote and a
                // 5-minute allowance: the seat time is creation plus 15 minutes, so 300 seconds
                // count at the blown-quote weight.
                DateTime EstimatedSeatTime = party.TableRequest.CreationDate.AddMinutes(party.TableRequest.WaitQuote) + _tuningParameters.PartyBlownQuoteAllowance;
                if (_processTime > EstimatedSeatTime)
                {
                    Score = Score + (_processTime - EstimatedSeatTime).TotalSeconds * _tuningParameters.PartyBlownQuotePerSecondWeight;
                }
            }

            // blown reservation
            if (party.TableRequest.ReservationDate != DateTime.MinValue)
            {
                DateTime EstimatedReservationSeatTime = party.TableRequest.ReservationDate + _tuningParameters.PartyBlownReservationAllowance;
                if (_processTime > EstimatedReservationSeatTime)
                {
                    Score = Score + (_processTime - EstimatedReservationSeatTime).TotalSeconds * _tuningParameters.PartyBlownReservationPerSecondWeight;
                }
            }
            party.PartyScore = (int)Score;

            LogUtils.Log(ELogLevel.DEBUG, String.Format("Party {0} Score = {1}",
                party.TableRequest.GuestName, party.PartyScore));
        }

        private static PartyMatcherTable BuildTable(TableSummaryEntry tableEntry)
        {
            PartyMatcherTable partyMatcherTable = new PartyMatcherTable();
            partyMatcherTable.TableID = tableEntry.DiningTableID;
            partyMatcherTable.TableEntry = tableEntry;
            partyMatcherTable.Chosen = false;
            // A table with no estimated available time counts as available at the process time.
            if (tableEntry.EstimatedAvailableTime != DateTime.MinValue)
            {
                partyMatcherTable.NextAvailableTime = tableEntry.EstimatedAvailableTime;
            }
            else
            {
                partyMatcherTable.NextAvailableTime = _processTime;
            }

            LogUtils.Log(ELogLevel.DEBUG, String.Format("Table {0} Added, NextAvailableTime = {1}",
                partyMatcherTable.TableEntry.TableName, partyMatcherTable.NextAvailableTime));

            return partyMatcherTable;
        }

        /// <summary>
        /// Lower scores are preferred. Seats count at TableSeatWeight, so smaller tables usually
        /// win; minutes until available add at TableUnavailableWeight, and the server's score is
        /// added on top.
        /// </summary>
        private static void CalculateTableScore(PartyMatcherTable table)
        {
            double Score = 0;
            // number of seats
            Score = Score + (table.TableEntry.MaximumCovers * _tuningParameters.TableSeatWeight);

            // when available 
            double UnavailableMinutes = MinutesUntilTime(_processTime, table.NextAvailableTime);
            // A table that is available now is treated as 5 minutes away, e.g. a 4-seat table
            // scores 4×10000 + 5×10 = 40050 before the server score, the same as a table free in 5
            // minutes.
            if (UnavailableMinutes == 0)
            {
                UnavailableMinutes = 5;
            }
            Score = Score + (UnavailableMinutes * _tuningParameters.TableUnavailableWeight);

            // server score 
            int ServerScore = 0;
            if (table.TableEntry.EmployeeID > 0 && _servers.ContainsKey(table.TableEntry.EmployeeID) == true)
            {
                ServerScore = _servers[table.TableEntry.EmployeeID].ServerScore;
            }

            table.TableScore = (int)Score + ServerScore;

            LogUtils.Log(ELogLevel.DEBUG, String.Format("Table {0} TableScore = {1} [Server = {2}, MinutesUntilAvailable = {3}]",
                table.TableEntry.TableName, table.TableScore, ServerScore, UnavailableMinutes));
        }

        /// <summary>
        /// Returns whole minutes, truncated, and 0 for any time not after currentTime, e.g. 90
        /// seconds ahead gives 1.
        /// </summary>
        private static int MinutesUntilTime(DateTime currentTime, DateTime estimatedTime)
        {
            if (estimatedTime <= currentTime)
            {
                return 0;
            }
            else
            {
                return (int)((estimatedTime - currentTime).TotalMinutes);
            }
        }

        /// <summary>
        /// Sends absolute counts, not deltas, stamped with the current time and this workstation;
        /// does nothing while table management is inactive.
        /// </summary>
        private static void UpdateEmployeeWorkloadInternal(long operatorID, int coverCount, int checkCount)
        {
            if (!_opsContext.TableManagement.IsActive) return;

            var updateWorkloadCommand = new OpsCommand();
            updateWorkloadCommand.Command = OpsCommandType.UpdateEmployeeWorkload;
            CGwTmsEmployeeWorkload employeeWorkload = new CGwTmsEmployeeWorkload();
            employeeWorkload.OperatorID = operatorID;
            employeeWorkload.CheckCount = checkCount;
            employeeWorkload.CoverCount = coverCount;
            employeeWorkload.LastAssignmentTime = DateTime.Now;
            employeeWorkload.WorkstationID = _opsContext.WorkstationID;
            updateWorkloadCommand.Data = employeeWorkload;
            LogUtils.Log(ELogLevel.DEBUG, String.Format("Server {0} Covers {2} Checks {3}  Update Workload Last Assignment Time {1}",
                employeeWorkload.OperatorID, employeeWorkload.LastAssignmentTime, employeeWorkload.CheckCount, employeeWorkload.CoverCount));

            _opsContext.ProcessCommand(updateWorkloadCommand);
        }

        /// <summary>
        /// Always returns an object; when no operator record exists its fields stay at their
        /// defaults, including ServerID 0.
        /// </summary>
        private static PartyMatcherServer BuildServer(long employeeID)
        {
            var Server = new PartyMatcherServer();
            DbOperator dbOperator = _opsContext.DataStore.ReadOperatorByEmployeeID(_opsContext.RvcID, new EmployeeID(employeeID));
            if (dbOperator != null)
            {
                Server.ServerID = employeeID;
                Server.OperatorID = dbOperator.OperatorID;
                Server.CheckCount = 0;
                Server.CoverCount = 0;

                Server.LastPartyAssignment = dbOperator.LastPartyAssignment;
                Server.ServerEfficiency = dbOperator.ServerEfficiency;
                Server.NextAvailableTime = dbOperator.ServerNextAvailableTime;
            }
            return Server;
        }

        /// <summary>
        /// Adds one check for each open check opened within the last 24 hours, and the covers of
        /// every table summary, to registered servers only.
        /// </summary>
        private static void GatherServerInformation()
        {
            // Each check has a server and each table has at most one check
            foreach (CheckSummaryData checkSummaryData in _opsContext.FullCheckSummaryDataList)
            {
                if (checkSummaryData.IsOpenCheck && _servers.ContainsKey(checkSummaryData.EmployeeId))
                {
                    // check within 24 hours
                    if ((_processTime - checkSummaryData.CheckOpenTime).TotalHours <= 24)
                    {
                        _servers[checkSummaryData.EmployeeId].CheckCount++;
                    }
                }
            }
            foreach (TableSummaryEntry tableSummaryEntry in _opsContext.TableSummaryData.Values)
            {
                if (_servers.ContainsKey(tableSummaryEntry.EmployeeID) == true)
                {
                    _servers[tableSummaryEntry.EmployeeID].CoverCount += tableSummaryEntry.CoverCount;
                }
            }
        }

        /// <summary>
        /// Lower scores make a server's tables more attractive. Covers and checks add load, and
        /// time since the last assignment is subtracted per second. The efficiency metric adds 100
        /// minus (efficiency minus covers), e.g. efficiency 30 with 10 covers gives 80.
        /// </summary>
        private static void CalculateServerScore(PartyMatcherServer server)
        {
            double Score = 0;

            // cover count 
            Score = Score + (server.CoverCount * _tuningParameters.ServerPerCoverWeight);

            // check count     
            Score = Score + (server.CheckCount * _tuningParameters.ServerPerCheckWeight);

            // last assignment
            if (server.LastPartyAssignment != DateTime.MinValue)
            {
                Score = Score - (_processTime - server.LastPartyAssignment).TotalSeconds * _tuningParameters.ServerLastAssignmentPerSecondWeight;
            }

            // efficiency
            int EfficiencyMetric = 100 - (server.ServerEfficiency - server.CoverCount);

            Score = Score + (EfficiencyMetric * _tuningParameters.ServerEfficiencyWeight);
            server.ServerScore = (int)Score;

            LogUtils.Log(ELogLevel.DEBUG, String.Format("Server {0} ServerScore = {1} [CheckCount = {2}, CoverCount = {3}, Last Assignment = {4}, Efficiency = {5}]",
                server.ServerID, server.ServerScore, server.CheckCount, server.CoverCount, server.LastPartyAssignment, EfficiencyMetric));
        }

        /// <summary>
        /// The table seat and unavailable weights are fixed. The others come from factor weights,
        /// scaled by 10000 for flat bonuses and by 10 for the table and server count weights, so a
        /// factor weight of 2 gives a greeted bonus of 20000.
        /// </summary>
        private static void LoadSuggestionFactors(IDictionary<int, int> suggestionFactors)
        {
            _tuningParameters = new PartyMatcherParameters();

            // table weights           
            _tuningParameters.TableSeatWeight = 10000;
            _tuningParameters.TableUnavailableWeight = 10;

            // party weights           
            _tuningParameters.PartyArrivalPerSecondWeight = WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_ARRIVAL_TIME);
            _tuningParameters.PartyVIPArrivalPerSecondWeight = WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_VIP_ARRIVAL_TIME);
            _tuningParameters.PartyBlownQuoteAllowance = new TimeSpan(0, 5, 0);
            _tuningParameters.PartyBlownQuotePerSecondWeight = (double)WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_BLOW_QUOTE);
            _tuningParameters.PartyBlownReservationAllowance = new TimeSpan(0, 5, 0);
            _tuningParameters.PartyBlownReservationPerSecondWeight = WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_BLOW_RESERVATION);
            _tuningParameters.PartyGreetedBonusWeight = 10000 * WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_GREETED_BONUS);
            _tuningParameters.PartyReservationBonusWeight = 10000 * WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_RESERVATION_BONUS);
            _tuningParameters.PartyVIPBonusWeight = 10000 * WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_VIP_BONUS);

            //option overrides
            _tuningParameters.TableDirtyWeight = 10 * WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_TABLE_DIRTY);
            _tuningParameters.TablePaidWeight = 10 * WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_TABLE_PAID);

            //server weights          
            _tuningParameters.ServerPerCheckWeight = 10 * WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_CHECK_COUNT);
            _tuningParameters.ServerPerCoverWeight = 10 * WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_COVER_COUNT);            
            _tuningParameters.ServerLastAssignmentPerSecondWeight = WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_LAST_ASSIGNMENT);
            _tuningParameters.ServerEfficiencyWeight = WeightForFactor(suggestionFactors, PartyMatcherFactors.FACTOR_EFFICIENCY);
        }

        /// <summary>
        /// A missing factor weighs 0, which for the dirty and paid factors excludes such tables in
        /// Process.
        /// </summary>
        private static int WeightForFactor(IDictionary<int, int> suggestionFactors, PartyMatcherFactors factor)
        {
            return suggestionFactors.ContainsKey((int)factor) ? suggestionFactors[(int)factor] : 0;
        }

        /// <summary>
        /// Uses the revenue center's stored factors when any exist, keeping the first row for each
        /// factor; otherwise builds defaults from the default rank enum.
        /// </summary>
        private static IDictionary<int, int> ReadSuggestionFactors(int revenueCenterID)
        {
            IDictionary<int, int> suggestionFactors = new Dictionary<int, int>();

            List<DbGMSSuggestionFactor> serverSuggestionFactors = _opsContext.DataStore.ReadAllSuggestionFactors(revenueCenterID);
            if(serverSuggestionFactors.Count == 0)
            {
                // this code seems duplicated but we don't want to expose this enum in data library
                Object[] suggestionFactorEnums = GetValues(typeof(PartyMatcherDefaultRanks));
                if (suggestionFactorEnums != null)
                {
                    foreach (PartyMatcherDefaultRanks suggestionFactorEnum in suggestionFactorEnums)
                    {
                        string suggestionFactorName = suggestionFactorEnum.ToString();
                        if (Enum.IsDefined(typeof(PartyMatcherFactors), suggestionFactorName))
                        {
                            PartyMatcherFactors enumAttribute = (PartyMatcherFactors)System.Enum.Parse(typeof(PartyMatcherFactors), suggestionFactorName, true);
                            if (!suggestionFactors.ContainsKey((int)enumAttribute))
                            {
                                // The default weight is the member count minus the rank's value
                                // plus one, so with 10 ranks a rank of value 1 weighs 10 and value
                                // 10 weighs 1. Only ranks whose names are also factor names are
                                // used.
                                suggestionFactors.Add((int)enumAttribute, suggestionFactorEnums.Length - (int)suggestionFactorEnum + 1);
                            }
                        }
                    }
                }
            }
            else 
            {
                foreach (DbGMSSuggestionFactor serverSuggestionFactor in serverSuggestionFactors)
                {
                    PartyMatcherFactors enumAttribute = (PartyMatcherFactors)serverSuggestionFactor.SuggestionFactor;
                    if (!suggestionFactors.ContainsKey((int)enumAttribute))
                    {
                        suggestionFactors.Add((int)enumAttribute, serverSuggestionFactor.Weight);
                    }
                }
            }

            return suggestionFactors;
        }

        //this function is used to find best mapping of parties to tables - so compare attributes of table with attributes of party
        private static int PreferenceMatchCount(List<TablePreferenceAttribute> tablePreferences, List<TableRequestPreferenceDO> partyPreferences)
        {
            // note that both table preferences and party preferences are ordered by preferenceAttrType, then preferenceAttrObjNum hence <= 
            List<TableRequestPreferenceDO> sortedPartyPrefs = new List<TableRequestPreferenceDO>();
            foreach (TableRequestPreferenceDO party_pref in partyPreferences)
            {
                sortedPartyPrefs.Add(party_pref);
            }

            // A two-index merge walk that counts equal object numbers, e.g. table [3,5,8] and
            // party [5,8,9] give 2. It relies on both lists ascending by object number; the party
            // list is copied in the order it is given.
            int match = 0;
            if (tablePreferences != null && partyPreferences != null)
            {
                int i = 0;  // index into table attributes
                int j = 0; // index into party attributes
                while (i < tablePreferences.Count && j < partyPreferences.Count)
                {
                    // note when comparing longs we can't subtract and compare to 0 because of overflow problems
                    int preferenceCompare = tablePreferences[i].PreferenceAttrObjNum.CompareTo((long)sortedPartyPrefs[j].PreferenceAttrObjNum);
                    if (preferenceCompare < 0)
                    {
                        i++;
                    }
                    else if (preferenceCompare > 0)
                    {
                        j++;
                    }
                    else
                    {
                        match++;
                        i++;
                        j++;
                    }
                }
            }
            return match;
        }

        /// <summary>
        /// Returns the values of an enum type's public static fields, or null for a type that is
        /// not an enum.
        /// </summary>
        private static object[] GetValues(Type enumType)
        {
            if (enumType.BaseType != typeof(Enum))
                return null;

            // this code simulates Enum.getValues() from .Net 4
            FieldInfo[] fieldInfo = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
            object[] value_array = new object[fieldInfo.Length];
            for (int i = 0; i < fieldInfo.Length; i++)
            {
                value_array[i] = fieldInfo[i].GetValue(null);
            }
            return value_array;
        }
    }
}
