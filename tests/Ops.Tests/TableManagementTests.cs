using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Elmetor.TableManagement.Common;
using Newtonsoft.Json;
using Xunit;

namespace Ops.Tests
{
    public class TableManagementTests
    {
        private static List<TableRequestDO> Kept(string name)
        {
            return JsonConvert.DeserializeObject<List<TableRequestDO>>(File.ReadAllText(Path.Combine(ShellSession.Folder, "Output", name + ".json")));
        }

        private static string Posted()
        {
            return ShellSession.PostingLog();
        }

        /// <summary>
        /// Makes a reservation for two at table 2 (the reservation dialog's entry) and marks the table
        /// reserved, greets the guests when they arrive and seats them: table 2 is opened and marked
        /// seated, a check is begun there and service totalled. The reservation service keeps the
        /// reservation, greeted; table 2 goes reserved, open, seated, then occupied.
        /// </summary>
        [Fact]
        public void ReservationIsMadeGreetedAndSeatedAtItsTable()
        {
            const string guid = "6f1c3e2a-0b4d-4c1e-9a55-3d2b7e8f9a01";
            // Not due while the test runs (the sample moves a reservation to the wait list at its time, where the table
            // suggestion gives it a free table).
            string when = DateTime.Now.AddHours(1).ToString("s");
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "ReservationListDialogInput 0 TableRequestDO{\"RecordGuidString\":\"" + guid + "\",\"GuestName\":\"Smith\",\"ReservationCovCnt\":2,\"CoverCnt\":2,\"ReservationDate\":\"" + when + "\",\"RevCtrID\":1,\"DiningTableID\":2,\"RequestMethod\":\"P\"}",
                "DiningTableReserve 0 2",
                "ReservationListGreet 0 GMSGreetReservationRequest{\"TableRequestDO\":{\"RecordGuidString\":\"" + guid + "\"}}",
                "DiningTableOpen 0 2",
                "DiningTableSeated 0 2",
                "BeginCheckByTable 0 2",
                "DialogOk",
                "MenuItem 101",
                "TenderMedia 3",
                "SignOut",
                ""));

            foreach (string command in new[] { "ReservationListDialogInput", "DiningTableReserve", "ReservationListGreet", "DiningTableOpen", "DiningTableSeated", "BeginCheckByTable", "TenderMedia", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);

            TableRequestDO reservation = Assert.Single(Kept("Reservations"));
            Assert.Equal(guid, reservation.RecordGuidString);
            Assert.Equal("Smith", reservation.GuestName);
            Assert.Equal(2, reservation.ReservationCovCnt);
            Assert.Equal(2, reservation.DiningTableID);
            Assert.Equal(1, reservation.TblRequestDtlID);
            Assert.NotEqual(DateTime.MinValue, reservation.GreetedDate);

            string posted = Posted();
            Assert.Matches("MsgCGwUpdateDiningTableState\t[^\n]*\"mDiningTableDbId\":2,[^\n]*\"mState\":\"R\"", posted);
            Assert.Matches("MsgCGwUpdateDiningTableState\t[^\n]*\"mDiningTableDbId\":2,[^\n]*\"mState\":\"A\"", posted);
            Assert.Matches("MsgCGwUpdateDiningTableProgress\t[^\n]*\"mDiningTableDbId\":2,[^\n]*\"mProgress\":\"S\"", posted);
            Assert.Matches("MsgCGwUpdateDiningTableProgress\t[^\n]*\"mDiningTableDbId\":2,[^\n]*\"mProgress\":\"O\"", posted);
            Assert.Contains("\"DiningTableID\":2,", posted);
        }

        /// <summary>
        /// Puts a party of three on the wait list, seats it at table 1 (the wait list entry updated
        /// with its table, the table marked seated), begins and service totals a check there and pays
        /// it: the entry is kept with its table, and table 1 goes seated, occupied, then paid.
        /// </summary>
        [Fact]
        public void WaitListPartyIsSeatedAtATableThatGoesOccupiedAndPaid()
        {
            const string guid = "0c9d2b7e-5a41-4f3c-8e26-1b7f4d9a6c02";
            string party = "\"RecordGuidString\":\"" + guid + "\",\"GuestName\":\"Jones\",\"CoverCnt\":3,\"RevCtrID\":1,\"RequestMethod\":\"W\"";
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "WaitListDialogInput 0 TableRequestDO{" + party + "}",
                "WaitListDialogInput 0 TableRequestDO{\"TblRequestDtlID\":1," + party + ",\"DiningTableID\":1,\"SeatedTime\":5}",
                "DiningTableSeated 0 1",
                "BeginCheckByTable 0 1",
                "DialogOk",
                "MenuItem 101",
                "TenderMedia 3",
                "PickUpCheckByTable 0 1",
                "DialogOk",
                "AsciiData 0 9.25",
                "Payment 1 Cash:Cash",
                "SignOut",
                ""));

            foreach (string command in new[] { "WaitListDialogInput", "DiningTableSeated", "BeginCheckByTable", "TenderMedia", "PickUpCheckByTable", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);

            TableRequestDO entry = Assert.Single(Kept("WaitList"));
            Assert.Equal(guid, entry.RecordGuidString);
            Assert.Equal("Jones", entry.GuestName);
            Assert.Equal(3, entry.CoverCnt);
            Assert.Equal(1, entry.DiningTableID);
            Assert.Equal(5, entry.SeatedTime);
            Assert.Equal(2, entry.RevisionNumber);

            string posted = Posted();
            foreach (string progress in new[] { "S", "O", "P" })
            {
                Assert.Matches("MsgCGwUpdateDiningTableProgress\t[^\n]*\"mDiningTableDbId\":1,[^\n]*\"mProgress\":\"" + progress + "\"", posted);
            }
            Assert.Contains("\"DiningTableID\":1,", posted);
        }

        /// <summary>
        /// A party seated at table 1 stays kept at its table when the table suggestion (run as the table is seated) finds
        /// no free table for it and another party then joins the wait list.
        /// </summary>
        [Fact]
        public void SeatedPartyKeepsItsTableWhenAnotherPartyWaits()
        {
            string party = "\"RecordGuidString\":\"5b0e7d3a-2c4f-4a1e-9d6b-8f3c2a7e1d40\",\"GuestName\":\"Jones\",\"CoverCnt\":3,\"RevCtrID\":1,\"RequestMethod\":\"W\"";
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "WaitListDialogInput 0 TableRequestDO{" + party + "}",
                "WaitListDialogInput 0 TableRequestDO{\"TblRequestDtlID\":1," + party + ",\"DiningTableID\":1}",
                "DiningTableSeated 0 1",
                "WaitListDialogInput 0 TableRequestDO{\"GuestName\":\"Brown\",\"CoverCnt\":2,\"RevCtrID\":1,\"RequestMethod\":\"W\"}",
                ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Equal(1, Kept("WaitList").Find(e => e.GuestName == "Jones").DiningTableID);
        }

        /// <summary>
        /// Quick seat at table 3: the server (employee 1) is picked from the employee list and
        /// assigned to the table, then a check is begun at the table for four guests and service
        /// totalled. The table's employee and its occupied state are posted.
        /// </summary>
        [Fact]
        public void QuickSeatAssignsTheServerAndBeginsTheCheckAtTheTable()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "DiningTableSelectEmployeeQuickSeat 0 UpdateTableEmployeeData{\"TableNumber\":3}",
                "DataGridRowSelected 0 1",
                "DialogOk",
                "BeginCheckByTable 0 BeginTableData{\"TableData\":\"3\",\"CoverCountEntered\":4}",
                "DialogOk",
                "MenuItem 101",
                "TenderMedia 3",
                "SignOut",
                ""));

            foreach (string command in new[] { "DiningTableSelectEmployeeQuickSeat", "BeginCheckByTable", "TenderMedia", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request Employee", printed);

            string posted = Posted();
            Assert.Matches("MsgCGwUpdateDiningTableEmployeeID\t[^\n]*\"mDiningTableDbId\":3,[^\n]*\"mEmployeeID\":1,", posted);
            Assert.Matches("MsgCGwUpdateDiningTableProgress\t[^\n]*\"mDiningTableDbId\":3,[^\n]*\"mProgress\":\"O\"", posted);
            Assert.Single(Regex.Matches(posted, "\"DiningTableID\":3,"));
        }

        /// <summary>
        /// Merges table 2 with table 1 (asked for the table to merge with), runs a check at table 1
        /// and unmerges table 2 again: the merge is kept by the table service, so the unmerge finds
        /// table 2 merged; both changes are posted.
        /// </summary>
        [Fact]
        public void TablesAreMergedAndUnmerged()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "MergeTable 0 2",
                "AsciiData 0 1",
                "DialogOk",
                "BeginCheckByTable 0 1",
                "DialogOk",
                "MenuItem 101",
                "TenderMedia 3",
                "UnmergeTable 0 2",
                "SignOut",
                ""));

            foreach (string command in new[] { "MergeTable", "BeginCheckByTable", "TenderMedia", "UnmergeTable", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request NumericEntry: Table, EnterTable", printed);

            string posted = Posted();
            Assert.Matches("MsgCGwUpdateDiningTableMerge\t[^\n]*\"mDiningTableDbId\":2,[^\n]*\"mMergedByEmployeeID\":1,[^\n]*\"mMergedWithDiningTableID\":1,", posted);
            Assert.Matches("MsgCGwUpdateDiningTableMerge\t[^\n]*\"mDiningTableDbId\":2,[^\n]*\"mMergedWithDiningTableID\":0,", posted);
        }

        /// <summary>
        /// Assigns tables 1 and 3 to section 2 (the section panel's entries), then table 1 to
        /// section 1: each table's new section is posted.
        /// </summary>
        [Fact]
        public void TablesAreAssignedToSections()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "DiningTableSection 0 UpdateTableSectionData{\"SectionNumber\":2,\"TableNumber\":1}",
                "DiningTableSection 0 UpdateTableSectionData{\"SectionNumber\":2,\"TableNumber\":3}",
                "DiningTableSection 0 UpdateTableSectionData{\"SectionNumber\":1,\"TableNumber\":1}",
                "SignOut",
                ""));

            Assert.Equal(3, Regex.Matches(printed, "< DiningTableSection: OK").Count);
            ShellSession.AssertAllSucceeded(printed);

            string posted = Posted();
            Assert.Matches("MsgCGwUpdateDiningTableSectionID\t[^\n]*\"mDiningTableDbId\":1,[^\n]*\"mSectionID\":2,", posted);
            Assert.Matches("MsgCGwUpdateDiningTableSectionID\t[^\n]*\"mDiningTableDbId\":3,[^\n]*\"mSectionID\":2,", posted);
            Assert.Matches("MsgCGwUpdateDiningTableSectionID\t[^\n]*\"mDiningTableDbId\":1,[^\n]*\"mSectionID\":1,", posted);
        }

        /// <summary>
        /// A custom state is set on table 1: it is posted and kept with the table's status; at the next start the clear
        /// finds it and posts its priority cleared, and the table keeps no state.
        /// </summary>
        [Fact]
        public void CustomStateIsKeptAndClearedAtTheNextStart()
        {
            string printed = ShellSession.Run(ShellSession.SignIn +
                "DiningTableSetCustomState 0 UpdateTableCustomStateData{\"TableNumber\":1,\"Priority\":1,\"CustomState\":\"VIP\"}\n");
            Assert.Contains("< DiningTableSetCustomState: OK", printed);
            Assert.Matches("MsgCGwUpdateDiningTableCustomState\t[^\n]*\"mCustomState\":\"VIP\"[^\n]*\"mDiningTableDbId\":1,", Posted());
            Assert.Contains("\"VIP\"", File.ReadAllText(Path.Combine(ShellSession.Folder, "Output", "DiningTables.json")));

            printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "DiningTableClearCustomStates 0 UpdateTableCustomStateData{\"TableNumber\":1}\n");
            ShellSession.AssertAllSucceeded(printed);
            Assert.Matches("MsgCGwUpdateDiningTableCustomState\t[^\n]*\"mCustomState\":\"\",\"mPriority\":1", Posted());
            Assert.DoesNotContain("\"VIP\"", File.ReadAllText(Path.Combine(ShellSession.Folder, "Output", "DiningTables.json")));
        }

        /// <summary>
        /// A party of two waits; as table 1 is seated Ops suggests it a table, and then the host picks table 3 for it:
        /// the wait list entry keeps each suggestion, the last one the user's.
        /// </summary>
        [Fact]
        public void TableSuggestionsAreKeptOnTheWaitListEntry()
        {
            const string guid = "7d2a4c1e-3b5f-4e6a-8c9d-0e1f2a3b4c5d";
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "WaitListDialogInput 0 TableRequestDO{\"RecordGuidString\":\"" + guid + "\",\"GuestName\":\"Brown\",\"CoverCnt\":2,\"RevCtrID\":1,\"RequestMethod\":\"W\"}",
                "DiningTableSeated 0 1", ""));
            ShellSession.AssertAllSucceeded(printed);
            Assert.Matches("MsgCGwPostTableSuggestUpdate\t[^\n]*\"DiningTableID\":[1-3],", Posted());
            Assert.NotEqual(0, Assert.Single(Kept("WaitList")).DiningTableID);

            ShellSession.RunOnLastOutput(ShellSession.SignIn + "TableSuggest 0 CGwGmsTableSuggestDetailReq{\"TblRequestDtlID\":1,\"RecordGuidString\":\"" + guid + "\",\"DiningTableID\":3,\"UserTblSuggest\":true}\n");
            TableRequestDO entry = Assert.Single(Kept("WaitList"));
            Assert.Equal(3, entry.DiningTableID);
            Assert.True(entry.UserTblSuggest);
        }

        /// <summary>
        /// A party waits (table 2 then closed); the manager picks it on the table screen and suggests table 3 for it: no
        /// authorization is asked, and the entry keeps table 3 as the user's suggestion. At the next start the suggestion
        /// is taken back, and that is posted.
        /// </summary>
        [Fact]
        public void ManagerSuggestsATableForAWaitingParty()
        {
            const string guid = "2e4b6d8f-1a3c-4e5f-9b7d-6c8e0a2b4d6f";
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "WaitListDialogInput 0 TableRequestDO{\"RecordGuidString\":\"" + guid + "\",\"GuestName\":\"Brown\",\"CoverCnt\":2,\"RevCtrID\":1,\"RequestMethod\":\"W\"}",
                "DiningTableClose 0 2", "@TableManagement.WaitListSelectedKey 1", "DiningTableUserSuggested 0 3", ""));

            Assert.DoesNotContain("Authorization", printed);
            Assert.Contains("< DiningTableUserSuggested: OK", printed);
            TableRequestDO entry = Assert.Single(Kept("WaitList"));
            Assert.Equal(3, entry.DiningTableID);
            Assert.True(entry.UserTblSuggest);

            printed = ShellSession.RunOnLastOutput(ShellSession.SignIn +
                "WaitListGreet 0 GMSGreetWaitlistRequest{\"TableRequestDO\":{\"RecordGuidString\":\"" + guid + "\"}}\n" +
                "@TableManagement.WaitListSelectedKey 1\nDiningTableUserUnsuggested 0 3\n");
            Assert.Contains("< DiningTableUserUnsuggested: OK", printed);
            Assert.Matches("MsgCGwPostTableSuggestUpdate\t[^\n]*\"DiningTableID\":0,[^\n]*\"SuggestPosition\":0,[^\n]*\"UserTblSuggest\":false", Posted());
        }

        /// <summary>
        /// Table 2 is merged with table 1; after a restart the unmerge still finds table 2 merged.
        /// </summary>
        [Fact]
        public void MergeIsKeptOverARestart()
        {
            ShellSession.Run(ShellSession.SignIn + "MergeTable 0 2\nAsciiData 0 1\nDialogOk\nSignOut\n");
            string printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "UnmergeTable 0 2\nDialogOk\nSignOut\n");

            Assert.DoesNotContain("TableIsAlreadyUnmerged", printed);
            Assert.Contains("< UnmergeTable: OK", printed);
        }

        /// <summary>
        /// A screen hands a text with a value or an object: table 2 is given 5 covers ("2 {5}"), and a reservation made
        /// for two is moved to tomorrow for four after its availability check ("checkAvailability TableRequestDO{...}").
        /// </summary>
        [Fact]
        public void CoversAreSetOnATableAndAReservationIsMoved()
        {
            const string guid = "6f1c3e2a-0b4d-4c1e-9a55-3d2b7e8f9a01";
            string tomorrow = DateTime.Today.AddDays(1).AddHours(20).ToString("s");
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "GMSCurrentCoverCount 0 2 {5}",
                "ReservationListDialogInput 0 TableRequestDO{\"RecordGuidString\":\"" + guid + "\",\"GuestName\":\"Smith\",\"ReservationCovCnt\":2,\"ReservationDate\":\"" + DateTime.Today.AddHours(19).ToString("s") + "\",\"RevCtrID\":1,\"DiningTableID\":2,\"RequestMethod\":\"P\"}",
                "ReservationListDialogInput 0 checkAvailability TableRequestDO{\"TblRequestDtlID\":1,\"RecordGuidString\":\"" + guid + "\",\"ReservationCovCnt\":4,\"ReservationDate\":\"" + tomorrow + "\",\"RevisionNumber\":1}",
                "SignOut",
                ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Matches("MsgCGwUpdateDiningTableGMSCurrentCoverCount\t[^\n]*\"mDiningTableDbId\":2,[^\n]*\"mGMSCurrentCoverCount\":5,", Posted());
            TableRequestDO reservation = Assert.Single(Kept("Reservations"));
            Assert.Equal(4, reservation.ReservationCovCnt);
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(20), reservation.ReservationDate);
        }

        /// <summary>
        /// Covers set on table 2 (its status kept from an earlier start) leave the workstation's check alone: a check begun
        /// afterwards with no table, and a check open at table 1 while they are set, are posted without table 2.
        /// </summary>
        [Fact]
        public void CoversSetOnAnotherTableLeaveTheCheckAtItsTable()
        {
            ShellSession.Run(ShellSession.SignIn + "DiningTableOpen 0 2\nSignOut\n");
            string printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + string.Join("\n",
                "GMSCurrentCoverCount 0 2 {5}",
                "BeginCheck",
                "DialogOk",
                "MenuItem 101",
                "TenderMedia 3",
                "BeginCheckByTable 0 1",
                "DialogOk",
                "MenuItem 101",
                "GMSCurrentCoverCount 0 2 {6}",
                "TenderMedia 3",
                "SignOut",
                ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Matches("MsgCGwUpdateDiningTableGMSCurrentCoverCount\t[^\n]*\"mDiningTableDbId\":2,[^\n]*\"mGMSCurrentCoverCount\":6,", Posted());
            string posted = ShellSession.PostedChecks();
            Assert.Equal(2, Regex.Matches(posted, "\"CheckNumber\": ").Count);
            Assert.Contains("\"DiningTableID\": 1,", posted);
            Assert.DoesNotContain("\"DiningTableID\": 2,", posted);
        }

        /// <summary>
        /// A cookie (kitchen display course 2 in the sample) is ordered on a check at table 2 and service totalled: the
        /// course is posted for the table.
        /// </summary>
        [Fact]
        public void ServiceTotalPostsTheCourseOfTheTable()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + "BeginCheckByTable 0 2\nDialogOk\nMenuItem 107\nTenderMedia 3\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("MsgCGwUpdateDiningTableCourseNum\tCGwUpdateDiningTableCourseNumReq\t{\"mCourseNum\":2,\"mDiningTableDbId\":2,", Posted());
        }

        /// <summary>
        /// Table 1 is marked clean through the table management interface, a check is begun on it and service
        /// totalled, and the check is transferred to table 3: the table management system keeps table 1 clean and
        /// the check on table 3, where it is picked up.
        /// </summary>
        [Fact]
        public void TableManagementSystemKeepsTheTableStatusAndTheTransferredCheck()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "TMSClean", "AsciiData 0 1", "DialogOk",
                "BeginCheckByTable 0 1", "DialogOk", "MenuItem 101", "TenderMedia 3",
                "TMSTransfer", "AsciiData 0 1", "DialogOk", "DialogOk", "AsciiData 0 3", "DialogOk",
                "PickupCheckByTable 0 3", "DialogOk", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< TMSTransfer: OK", printed);
            Assert.Contains("< PickUpCheckByTable: OK", printed);
            string kept = File.ReadAllText(Path.Combine(ShellSession.Folder, "Output", "TableManagementSystem.json"));
            Assert.Matches("\"Table\": \"1\",\\s*\"Status\": \"BUS_TABLE\"", kept);
            Assert.Matches("\"Table\": \"3\",\\s*\"Status\": null,\\s*\"Checks\": \\[\\s*\"1\"", kept);
        }

        /// <summary>
        /// With join seating capacity on (a copy of the sample), tables 2 (4 covers) and 3 (6 covers) are merged into
        /// table 1 (4 covers) with cover counts entered, and table 2 is unmerged: table 1 keeps table 3, so its
        /// combined cover count is posted as 10, not 0.
        /// </summary>
        [Fact]
        public void UnmergingOneOfTwoTablesPostsTheParentsRemainingCoverCount()
        {
            string data = Path.Combine(ShellSession.Folder, "Data", "DbRevenueCenterParameter.json");
            string original = File.ReadAllText(data);
            try
            {
                File.WriteAllText(data, original.Replace("\"GMS\": {", "\"GMS\": { \"EnableJoinSeatingCapacity\": true,"));
                string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                    "DiningTableMerge 0 2|1", "AsciiData 0 9", "DialogOk",
                    "DiningTableMerge 0 3|1", "AsciiData 0 12", "DialogOk",
                    "DiningTableUnmerge 0 2", "SignOut", ""));

                ShellSession.AssertAllSucceeded(printed);
                Assert.Contains("< DiningTableUnmerge: OK", printed);
                string unmerge = Posted().Substring(Posted().LastIndexOf("\"mDiningTableDbId\":2,"));
                Assert.Matches("MsgCGwUpdateDiningTableMerge\t[^\n]*\"mDiningTableDbId\":1,[^\n]*\"mMergeParentTableCount\":10,", unmerge);
            }
            finally
            {
                File.WriteAllText(data, original);
            }
        }
    }
}
