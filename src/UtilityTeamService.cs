/*
 * Keeps the team definitions for the current workstation's RVC in step between the local database
 * and CAP, and checks, creates, edits and deletes teams for the team dialog. Reads use the local
 * store first and pull from CAP only when the local list is empty or its numbering looks
 * incomplete, writing the missing teams locally. Changes go to CAP as one message type and are
 * then applied to the local database. When CAP cannot be reached, the change is still applied
 * locally and queued for later posting. The static isCommunicationToCAPError flag carries that
 * link state from each send to the code that follows it, and every caller shares it.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Classes = Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.TotalsPosting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elmetor.Ops
{
    internal class UtilityTeamService
    {
        /// <summary>
        /// Reserved in user-entered team names: any name containing it counts as an ad hoc team in
        /// IsAdhocTeam and is rejected by CheckIfTeamNameAlreadyInUsed.
        /// </summary>
        public const char ADHOC_TEAM_NAME_INDICATOR = ':';
        /// <summary>
        /// Also reserved in user-entered names; it is sent to CAP with each added team as
        /// duplicatedTeamNameResolveIndicator, and IsTeamNameContainOfflineTeamIndicator tests
        /// names for it.
        /// </summary>
        public const char DUPLICATED_TEAM_NAME_RESOLVE_INDICATOR = '/';
        /// <summary>
        /// Shared link-state flag, set true when a CAP send returns NO_HOST, COMM_ERR or LINK_DOWN.
        /// The name check, delete and add/modify paths reset it around their send.
        /// PullAllTeamsFromCAPPerRVC only ever sets it, so after a pull it keeps its earlier value
        /// unless the link failed.
        /// </summary>
        public static bool isCommunicationToCAPError;
        /// <summary>
        /// Longest accepted team name, in characters; it is checked when a name is entered and sent
        /// to CAP with added teams as MaxCharsTeamName.
        /// </summary>
        public const int MAX_TEAM_NAME = 40;

        #region Common Utility Methods

        /// <summary>
        /// Returns the RVC's local teams, first pulling from CAP when the local list is empty or
        /// looks incomplete. Each pulled team is written locally and sets
        /// request.TeamListNotSyncBtwCAPAndLocal. The method only sets that flag and never clears
        /// it. A failed local write is logged and shown, and the loop goes on with the next team.
        /// </summary>
        public static List<DbTeamDef> GetAllTeamsPerRVCSync(OpsTeamServiceMainDialogRequest request, OpsProcessor OP)
        {
            List<DbTeamDef> temp = OP.DataStore.ReadAllTeamsFilteredPerRVC(OP.DataStore.RevCtrID_To_HierStrucID(OP.CurrentWsRvcId));
            // No local teams at all, so every team CAP returns for this RVC is taken.
            if (temp.Count == 0)
            {
                TeamMemberDataList teamList = PullAllTeamsFromCAPPerRVC(OP, OP.DataStore.RevCtrID_To_HierStrucID(OP.CurrentWsRvcId));
                if (teamList != null && teamList.Count > 0)
                {
                    foreach (TeamMemberData tmd in teamList)
                    {
                        PosCoreResult rc = OP.PostingInterface.WriteTeamMemberListEntry(tmd);
                        if (rc.IsFailed)
                        {
                            LocalDBAppliedChangeFailed_TellUser(rc, OP);
                        }
                        request.TeamListNotSyncBtwCAPAndLocal = true;
                    }
                }
            }
            else
            {
                var entriesToAddLocal = new TeamMemberDataList();

                // The local entry with the highest ObjectNumber; temp holds at least one entry in
                // this branch.
                DbTeamDef localTopEntryInDescendingOrderByAttributeObjectNumber = (temp.OrderByDescending(x => x.ObjectNumber)).FirstOrDefault();

                // The local list counts as complete when its count minus one equals the absolute
                // TeamNumber of that entry. Example: 4 local teams whose top entry has TeamNumber
                // 3 or -3 skip the pull, while TeamNumber 6 triggers it.
                if (temp.Count() - 1 != Math.Abs(localTopEntryInDescendingOrderByAttributeObjectNumber.TeamNumber))
                {
                    TeamMemberDataList teamList = PullAllTeamsFromCAPPerRVC(OP, OP.DataStore.RevCtrID_To_HierStrucID(OP.CurrentWsRvcId));
                    if (teamList != null && teamList.Count > 0)
                    {
                        // Drops every CAP team whose ObjectNumber already exists locally, so only
                        // the missing ones are written; if all match, nothing is written.
                        foreach (DbTeamDef teamDef in temp)
                        {
                            teamList.RemoveAll(x => x.ObjectNumber.Equals(teamDef.ObjectNumber));
                        }

                        if (teamList.Count > 0)
                        {
                            foreach (TeamMemberData tmd in teamList)
                            {
                                PosCoreResult rc = OP.PostingInterface.WriteTeamMemberListEntry(tmd);
                                if (rc.IsFailed)
                                {
                                    LocalDBAppliedChangeFailed_TellUser(rc, OP);
                                }
                                request.TeamListNotSyncBtwCAPAndLocal = true;
                            }
                        }
                    }
                }
            }

            // Re-reads so the returned list includes the rows just written. If the flag was
            // already set on entry, the re-read happens even when nothing new was written.
            if (request.TeamListNotSyncBtwCAPAndLocal)
            {
                temp = OP.DataStore.ReadAllTeamsFilteredPerRVC(OP.DataStore.RevCtrID_To_HierStrucID(OP.CurrentWsRvcId));
            }
            return temp;
        }

        /// <summary>
        /// Copies the entries, in order, into a new EmployeeInfoList and leaves the input list as
        /// it was.
        /// </summary>
        public static EmployeeInfoList ConvertListOfEmployeeInfoToEmployeeInfoList(List<EmployeeInfo> lstOfEmployeInfo)
        {
            EmployeeInfoList rList = new EmployeeInfoList();
            foreach (EmployeeInfo empInfo in lstOfEmployeInfo)
            {
                rList.Add(empInfo);
            }

            return rList;
        }

        /// <summary>
        /// Rebuilds the team on the session's guest check. The team's own fields come from the
        /// first TeamInformation row, and each row then adds one member. Returns null when the
        /// session, its guest check or the row list is missing or empty. Rows whose employee cannot
        /// be read are skipped, so the member list can be shorter than the row count.
        /// </summary>
        public static TeamInfo GetTeamInfoFromTeamInformation(Elmetor.Ops.State.CheckSession CS)
        {
            TeamInfo ret = null;

            if (CS != null && (CS.GuestCheck != null && CS.GuestCheck.TeamInformation != null && CS.GuestCheck.TeamInformation.Count > 0))
            {
                ret = new TeamInfo(new DbTeamDef()
                {
                    TeamID = CS.GuestCheck.TeamInformation[0].TeamID,
                    HierStrucID = CS.GuestCheck.TeamInformation[0].HierStrucID,
                    TeamNumber = CS.GuestCheck.TeamInformation[0].TeamNumber,
                    TeamName = CS.GuestCheck.TeamInformation[0].TeamName,
                    ObjectNumber = CS.GuestCheck.TeamInformation[0].ObjectNumber
                }, CS.OpsProc);

                foreach (DbTeamMemberDef empDef in CS.GuestCheck.TeamInformation)
                {
                    DbEmployee dbEmployee = CS.OpsProc.DataStore.ReadEmployeeByID(new DbKey.EmployeeID(empDef.EmployeeID));

                    if (dbEmployee != null)
                    {
                        EmployeeInfo empInfo = new EmployeeInfo(dbEmployee, CS.OpsProc);
                        if (empInfo != null)
                        {
                            ret.TeamMemberList.Add(empInfo);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// teamName must not be null, since Contains is called on it directly.
        /// </summary>
        public static bool IsAdhocTeam(string teamName)
        {
            if (teamName.Contains(ADHOC_TEAM_NAME_INDICATOR))
            {
                return true;
            }
            return false;
        }

        public static bool IsTeamNameContainOfflineTeamIndicator(string teamName)
        {
            if (teamName.Contains(DUPLICATED_TEAM_NAME_RESOLVE_INDICATOR))
            {
                return true;
            }
            return false;
        }

        #endregion Common Utility Methods

        #region ConvertObjectMethods

        /// <summary>
        /// Builds one EmployeeInfo per member row, in row order, each from the employee read by
        /// that row's EmployeeID.
        /// </summary>
        public static EmployeeInfoList ConvertDbTeamMemberDefListToEmployeeInfoList(List<DbTeamMemberDef> teamMemberList, OpsProcessor OP)
        {
            EmployeeInfoList empInfoList = new EmployeeInfoList();
            foreach (DbTeamMemberDef dbTeamMember in teamMemberList)
            {
                EmployeeInfo empInfo = new EmployeeInfo(OP.DataStore.ReadEmployeeByID(new DbKey.EmployeeID(dbTeamMember.EmployeeID)), OP);
                empInfoList.Add(empInfo);
            }

            return empInfoList;
        }

        public static void AddEmployeeToEmployeeInfoListByDbKeyEmployeeID(EmployeeInfoList empTeamMemberListInfo, DbKey.EmployeeID empID, OpsProcessor OP)
        {
            EmployeeInfo empInfo = new EmployeeInfo(OP.DataStore.ReadEmployeeByID(empID), OP);
            empTeamMemberListInfo.Add(empInfo);
        }

        /// <summary>
        /// Looks the team up in the local store by the ObjectNumber in teaMemberData, so the team
        /// must already have been written locally before its members are filled.
        /// </summary>
        public static TeamInfo ConvertTeamMemeberDataToTeamInfo(TeamMemberData teaMemberData, OpsProcessor OP)
        {
            TeamInfo newTeam = new TeamInfo(OP.DataStore.ReadTeamByObjectNumber(teaMemberData.ObjectNumber), OP);
            FillTeamInfoTeamMemberListByTeamInfoObject(newTeam, OP);
            return newTeam;
        }

        /// <summary>
        /// Appends to TeamMemberList rather than replacing it, so calling it twice on one TeamInfo
        /// lists each member twice.
        /// </summary>
        public static void FillTeamInfoTeamMemberListByTeamInfoObject(TeamInfo team, OpsProcessor OP)
        {
            // Members are keyed by the team's object number, or by its team number when that is 0.
            // Example: TeamObjectNumber 0 with TeamNumber 17 reads the members stored under 17.
            List<DbTeamMemberDef> lstOfTeamMemberDef = OP.DataStore.ReadTeamMemberByObjectNumber(team.TeamObjectNumber == 0 ? team.TeamNumber : team.TeamObjectNumber);

            foreach (DbTeamMemberDef empDef in lstOfTeamMemberDef)
            {
                // read employee information
                DbEmployee dbEmployee = OP.DataStore.ReadEmployeeByID(new DbKey.EmployeeID(empDef.EmployeeID));
                // Members whose employee record cannot be read are left out.
                if (dbEmployee != null)
                {
                    EmployeeInfo empInfo = new EmployeeInfo(dbEmployee, OP);
                    if (empInfo != null)
                    {
                        team.TeamMemberList.Add(empInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Asks CAP for all teams of the workstation's RVC through the find-by-name message,
        /// sending a fixed marker string in place of a real team name.
        /// </summary>
        public static TeamMemberDataList PullAllTeamsFromCAPPerRVC(OpsProcessor OP, long filteredHierStructID)
        {
            TeamMemberDataList rList = new TeamMemberDataList();

            //find all team members
            CGwFindTeamByTeamNameReq providerRequest = new CGwFindTeamByTeamNameReq();
            providerRequest.HierID = OP.DataStore.RevCtrID_To_HierStrucID(OP.CurrentWsRvcId);
            providerRequest.TeamName = "PULL_ALL_TEAMS_PER_RVC_FROM_CAP";

            CGwObjEnvelope providerResponse = new CGwObjEnvelope();

            Communications.AppOfflineInfo2 appOfflineInfo = new Communications.AppOfflineInfo2(OP.OfflineState);
            PosCoreResult pcrCAPSendDBRequest = OP.PostingInterface.SendToCheckAndPosting(Elmetor.LES.EGateway.EMsgTypes.MSG_FIND_TEAM_BY_TEAMNAME, providerRequest, providerResponse, appOfflineInfo);

            // A link-level failure sets the shared flag and returns an empty list, so callers see
            // Count 0 and write nothing.
            if (pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.NO_HOST) || pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.COMM_ERR) || pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.LINK_DOWN))
            {
                UtilityTeamService.isCommunicationToCAPError = true;
                return rList;
            }
            // Other failures are only logged, and the response envelope is still deserialized
            // below.
            if (pcrCAPSendDBRequest.IsFailed)
            {
                OpsLogger.LogAlways("TeamService: PullAllTeamsFromCAPPerRVC: Pulling all teams from cap per rvc encountered error: " + pcrCAPSendDBRequest.ToString());
            }
            rList = (TeamMemberDataList)Classes.Serializer.XmlToObject(providerResponse.serializedObject, typeof(TeamMemberDataList));

            return rList;
        }

        public static TeamInfo ConvertDbTeamDefToTeamInfo(DbTeamDef teamDef, OpsProcessor OP)
        {
            TeamInfo newTeam = new TeamInfo(teamDef, OP);
            FillTeamInfoTeamMemberListByTeamInfoObject(newTeam, OP);
            return newTeam;
        }

        #endregion ConvertObjectMethods

        #region Common Service Methods

        /// <summary>
        /// Checks a team name the user entered against the local list and CAP. Success means the
        /// name may be used for a new team. Failure means an existing team with that name was
        /// opened for editing instead. Cancelled means the user declined or the lookup failed.
        /// Because teamName is passed by ref, a replacement typed at the re-prompt reaches the
        /// caller.
        /// </summary>
        public static CommandResult CheckIfTeamNameAlreadyInUsed(OpsTeamServiceMainDialogRequest teamServiceMainRequest, ref string teamName, OpsProcessor OP)
        {
            // An empty answer, including one typed at the re-prompt below, ends the recursion with
            // Cancelled.
            if (String.IsNullOrEmpty(teamName))
            {
                return CommandResult.Cancelled;
            }

            CGwFindTeamByTeamNameReq req = new CGwFindTeamByTeamNameReq();
            req.HierID = OP.DataStore.RevCtrID_To_HierStrucID(OP.CurrentWsRvcId);
            req.TeamName = teamName;
            // Receives CAP's reply, despite its name.
            CGwObjEnvelope requestObj = new CGwObjEnvelope();
            Communications.AppOfflineInfo2 appOfflineInfo = new Communications.AppOfflineInfo2(OP.OfflineState);

            CommandResult yourAnswer = CommandResult.Success;
            // A name goes on to the lookup only if it has at most 40 characters and contains
            // neither ':' nor '/'.
            if ((teamName.Length <= MAX_TEAM_NAME) && (!IsAdhocTeam(teamName)) && (!IsTeamNameContainOfflineTeamIndicator(teamName)))
            {
                // -1 means no team in the dialog's list has this name.
                int teamNameExistsLocalAtIndex = teamServiceMainRequest.TeamList.ContainsTeamNameAtIndex(teamName);

                if (teamNameExistsLocalAtIndex != -1)
                {
                    string questionAlreadyExistTeamName = OP.OpsContext.OpsTranslatedText.GetString(Elmetor.Ops.OpsText.EErrorIds.TEAM_ALREADY_EXISTS);

                    // Answering yes opens the local team for editing; answering no cancels.
                    if (OP.AskQuestion(string.Format(questionAlreadyExistTeamName, teamName)))
                    {
                        return BringUpExistingTeamToEdit(teamServiceMainRequest, teamNameExistsLocalAtIndex, true);
                    }
                    return CommandResult.Cancelled;
                }

                #region Check whether the teamName already exist in CAP

                // When already offline, CAP is not asked and the name counts as free.
                if (!appOfflineInfo.IsOffline)
                {
                    PosCoreResult pcrCAPSendDBRequest = OP.PostingInterface.SendToCheckAndPosting(Elmetor.LES.EGateway.EMsgTypes.MSG_FIND_TEAM_BY_TEAMNAME, req, requestObj, appOfflineInfo);
                    isCommunicationToCAPError = false;
                    // An unreachable CAP does not block the name: the flag is set and the name is
                    // treated as free.
                    if (pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.NO_HOST) || pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.COMM_ERR) || pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.LINK_DOWN))
                    {
                        UtilityTeamService.isCommunicationToCAPError = true;
                        return CommandResult.Success;
                    }
                    if (pcrCAPSendDBRequest.IsFailed)
                    {
                        OpsLogger.LogAlways("TeamService: CreateTeamMember: MSG_FIND_TEAM_BY_TEAMNAME: Error Cannot FIND TEAM BY TEAMNAME" + pcrCAPSendDBRequest.ToString());
                        return CommandResult.Cancelled;
                    }
                    // A non-null object means CAP already has a team with this name.
                    TeamMemberData teamMemberData = (TeamMemberData)Classes.Serializer.XmlToObject(requestObj.serializedObject, typeof(TeamMemberData));

                    if (teamMemberData != null)
                    {
                        // CAP's team is stored locally first because
                        // ConvertTeamMemeberDataToTeamInfo reads it back from the local store by
                        // ObjectNumber.
                        PosCoreResult pcrLocalWrite = OP.PostingInterface.WriteTeamMemberListEntry(teamMemberData);
                        if (pcrLocalWrite.IsFailed)
                        {
                            LocalDBAppliedChangeFailed_TellUser(pcrLocalWrite, OP);
                            return new CommandResult(pcrLocalWrite);
                        }
                        TeamInfo teamInfoInserting = ConvertTeamMemeberDataToTeamInfo(teamMemberData, OP);

                        // Puts the found team at the top and selects it, so index 0 is the one
                        // opened for editing.
                        teamServiceMainRequest.TeamList.Insert(0, teamInfoInserting);
                        teamServiceMainRequest.TeamList.SelectedIndex = 0;

                        // Passing false makes BringUpExistingTeamToEdit run
                        // TeamCheckEditExistingTeamUpdateList, since the team was not in the local
                        // list.
                        return BringUpExistingTeamToEdit(teamServiceMainRequest, teamServiceMainRequest.TeamList.SelectedIndex, false);
                    }
                    else
                    {
                        return CommandResult.Success;
                    }
                }
                #endregion Check whether the teamName already exist in CAP
            }
            else
            {
                // Length is tested first, so a long name that also has a reserved character gets
                // only the length message.
                if (teamName.Length > MAX_TEAM_NAME)
                {
                    OP.ShowMessage(Elmetor.Ops.OpsText.EErrorIds.TEAM_NAME_MAX_CHAR, MAX_TEAM_NAME);
                }
                else
                {
                    OP.ShowMessage(Elmetor.Ops.OpsText.EErrorIds.TEAM_NAME_CANNOT_CONTAIN_RESERVED_CHARACTERS, ADHOC_TEAM_NAME_INDICATOR, DUPLICATED_TEAM_NAME_RESOLVE_INDICATOR);
                }
                // Re-prompts and checks the new name recursively, stopping on an empty answer or
                // on a name that passes the checks.
                OP.GetStringFromUser(Elmetor.Ops.OpsText.ETitlesIds.ENTER_TEAM_CHECK_NAME, Elmetor.Ops.OpsText.EPromptsIds.ENTER_TEAM_CHECK_NAME, true, out teamName);
                return CheckIfTeamNameAlreadyInUsed(teamServiceMainRequest, ref teamName, OP);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Bring up the Existing Team to the edit state
        /// </summary>
        /// <param name="teamServiceMainRequest">Main Dialog Request</param>
        /// <param name="teamNameExistsLocalAtIndex">Index of the team which to be brought to the top of the list</param>
        /// <param name="foundAtLocalDB">Flag for whether team found at LocalDB</param>
        private static CommandResult BringUpExistingTeamToEdit
            (
                OpsTeamServiceMainDialogRequest teamServiceMainRequest, int teamNameExistsLocalAtIndex, bool foundAtLocalDB
            )
        {
            // front-up the team in TeamList
            teamServiceMainRequest.TeamList.SelectedIndex = teamNameExistsLocalAtIndex;

            // put it into edit mode
            teamServiceMainRequest.IsATeamEdit = true;
            // IsATeamEdit is true only while EditClicked runs.
            teamServiceMainRequest.EditClicked();
            teamServiceMainRequest.IsATeamEdit = false;

            //Local DB and CAP might be out of sync, force a sync here.
            if (!foundAtLocalDB || teamServiceMainRequest.CheckTeamEmployee != null)
            {
                // Runs when the team came from CAP rather than the local list, or when
                // CheckTeamEmployee is set.
                teamServiceMainRequest.TeamList.TeamCheckEditExistingTeamUpdateList();
            }
            // Always Failure, which CheckIfTeamNameAlreadyInUsed passes on so its caller can tell
            // an opened existing team from a free name.
            return CommandResult.Failure;
        }

        /// <summary>
        /// Builds an add request and sends it through the common path. On return, teamObjectNumber
        /// and teamNumber hold the values from CAP's reply. When no reply object came back,
        /// ObjectNumber stays 0 and TeamNumber is 0, or a generated number if the link failed.
        /// </summary>
        public static CommandResult SendAddedTeamToCAPAndLOCAL(OpsTeamServiceMainDialogRequest teamService, string teamName, ref int teamObjectNumber, ref int teamNumber, OpsTeamMemberRequest requestTeamMember, OpsProcessor OP, ref bool CPFailed)
        {
            TeamMemberData teamMemberData = new TeamMemberData();

            teamMemberData.IsAddTeamMember = true;
            teamMemberData.IsDeleteTeamMember = false;
            teamMemberData.duplicatedTeamNameResolveIndicator = DUPLICATED_TEAM_NAME_RESOLVE_INDICATOR;
            teamMemberData.MaxCharsTeamName = MAX_TEAM_NAME;

            CommandResult r = SendToCAPAndLOCALCommon(teamService, teamName, requestTeamMember, OP, out CPFailed, ref teamMemberData);

            // Read only after the call, because SendToCAPAndLOCALCommon may replace teamMemberData
            // with the object CAP returned.
            teamObjectNumber = teamMemberData.ObjectNumber;
            teamNumber = teamMemberData.TeamNumber;

            return r;
        }

        /// <summary>
        /// CPFailed is left unchanged when CAP returns no object.
        /// </summary>
        public static CommandResult SendDeletedTeamsToCAPAndLOCAL(ref TeamMemberDataList teamMemberDataList, OpsProcessor OP, ref bool CPFailed)
        {
            // deleting the team in teamMemberList
            return SendDeleteTeamsToCAPAndLOCALCommon(ref teamMemberDataList, OP, ref CPFailed);
        }

        /// <summary>
        /// Neither the add flag nor the delete flag is set, so the common path updates the existing
        /// local row instead of writing a new one.
        /// </summary>
        public static CommandResult SendModifiedTeamToCAPAndLOCAL(OpsTeamServiceMainDialogRequest teamService, int teamObjectNumber, int teamNumber, string teamName, OpsTeamMemberRequest requestTeamMember, OpsProcessor OP, ref bool CPFailed)
        {
            TeamMemberData teamMemberData = new TeamMemberData();

            teamMemberData.ObjectNumber = teamObjectNumber;
            teamMemberData.TeamNumber = teamNumber;
            teamMemberData.IsAddTeamMember = false;
            teamMemberData.IsDeleteTeamMember = false;

            return SendToCAPAndLOCALCommon(teamService, teamName, requestTeamMember, OP, out CPFailed, ref teamMemberData);
        }

        /// <summary>
        /// Sends the whole delete list to CAP as one message, then deletes the teams locally
        /// whatever CAP answered. A local failure is shown and returned before anything is queued.
        /// Otherwise a link failure queues the same request for later posting. In every other case
        /// it returns Success, and CAP's own rejection shows only in CPFailed.
        /// </summary>
        private static CommandResult SendDeleteTeamsToCAPAndLOCALCommon(ref TeamMemberDataList teamMemberDataList, OpsProcessor OP, ref bool CPFailed)
        {
            Communications.AppOfflineInfo2 appOfflineInfo = new Communications.AppOfflineInfo2(OP.OfflineState);
            CommandResult retResult = CommandResult.Success;
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;

            CGwObjEnvelope providerRequest = new CGwObjEnvelope();
            // Serialized once here, so the isOffline marks set below reach DeleteTeamsLocalDb but
            // not the envelope that may be queued.
            providerRequest.serializedObject = Classes.Serializer.ObjectToXml(teamMemberDataList);

            CGwObjEnvelope providerResponse = new CGwObjEnvelope();
            PosCoreResult pcrCAPSendDBRequest = postingInterface.SendToCheckAndPosting(Elmetor.LES.EGateway.EMsgTypes.MSG_ADD_TEAM_INFO_TYPE, providerRequest, providerResponse, appOfflineInfo);

            isCommunicationToCAPError = false;
            if (pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.NO_HOST) || pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.COMM_ERR) || pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.LINK_DOWN))
            {
                UtilityTeamService.isCommunicationToCAPError = true;
                foreach (TeamMemberData tmd in teamMemberDataList)
                {
                    tmd.isOffline = true;
                }
            }
            var tempTmd = (TeamMemberData)Classes.Serializer.XmlToObject(providerResponse.serializedObject, typeof(TeamMemberData));
            if (tempTmd != null)
            {
                TeamMemberData teamMemberData = (TeamMemberData)Classes.Serializer.XmlToObject(providerResponse.serializedObject, typeof(TeamMemberData));

                if (teamMemberData != null)
                {
                    // CAP sets ReturnCode 0 on success; any other value sets CPFailed.
                    CPFailed = !teamMemberData.ReturnCode.Equals(0);
                }
            }

            PosCoreResult pcrLocalWrite2 = postingInterface.DeleteTeamsLocalDb(teamMemberDataList);
            if (pcrLocalWrite2.IsFailed)
            {
                LocalDBAppliedChangeFailed_TellUser(pcrLocalWrite2, OP);
                return new CommandResult(pcrLocalWrite2);
            }

            if (isCommunicationToCAPError)
            {
                Elmetor.Ops.Posting.Update.QueueToCheckAndPosting(OP, Elmetor.LES.EGateway.EMsgTypes.MSG_ADD_TEAM_INFO_TYPE, providerRequest);
            }

            return retResult;
        }

        /// <summary>
        /// Sends an add or modify to CAP, then applies it locally. The static flag is passed by
        /// ref, so SendingTheChangeToCAP sets it directly. The send may replace teamMemberData with
        /// CAP's reply, so the add/update choice below follows the flags of the object held after
        /// the send. A rejection from CAP does not change the Success returned here and shows only
        /// in CPFailed.
        /// </summary>
        private static CommandResult SendToCAPAndLOCALCommon(OpsTeamServiceMainDialogRequest teamService, string teamName, OpsTeamMemberRequest requestTeamMember, OpsProcessor OP, out bool CPFailed, ref TeamMemberData teamMemberData)
        {
            Communications.AppOfflineInfo2 appOfflineInfo = new Communications.AppOfflineInfo2(OP.OfflineState);
            PostingInterface postingInterface = null;
            isCommunicationToCAPError = false;
            postingInterface = SendingTheChangeToCAP(requestTeamMember, teamName, ref teamMemberData, out CPFailed, OP, ref isCommunicationToCAPError);

            if (isCommunicationToCAPError)
            {
                teamMemberData.isOffline = true;
                // A team CAP never numbered gets a local number from Environment.TickCount, made
                // non-negative. Example: a wrapped TickCount of -123456 gives 123456.
                if (teamMemberData.TeamNumber == 0)
                {
                    teamMemberData.TeamNumber = Environment.TickCount;
                    if (teamMemberData.TeamNumber < 0)
                    {
                        teamMemberData.TeamNumber = -1 * teamMemberData.TeamNumber;
                    }
                }
            }

            // An add writes a new local row, an edit updates the existing one, and a
            // delete-flagged object writes nothing here.
            if (teamMemberData.IsAddTeamMember)
            {
                PosCoreResult pcrLocalWrite = postingInterface.WriteTeamMemberListEntry(teamMemberData);
                if (pcrLocalWrite.IsFailed)
                {
                    LocalDBAppliedChangeFailed_TellUser(pcrLocalWrite, OP);
                    return new CommandResult(pcrLocalWrite);
                }
            }
            else if (!teamMemberData.IsDeleteTeamMember) // edited team name and member list
            {
                PosCoreResult pcrLocalWrite = postingInterface.UpdateTeamMemberListEntry(teamMemberData);

                if (pcrLocalWrite.IsFailed)
                {
                    LocalDBAppliedChangeFailed_TellUser(pcrLocalWrite, OP);
                    return new CommandResult(pcrLocalWrite);
                }
            }

            //Store the message for CAP in the local DB for posting later
            if (isCommunicationToCAPError)
            {
                teamMemberData.isOffline = true;
                // Re-serializes teamMemberData, now marked offline and carrying any generated
                // number, and queues it for CAP.
                QueueToCheckAndPosting(requestTeamMember, teamMemberData.TeamName, ref teamMemberData, OP);
            }

            return CommandResult.Success;
        }

        public static void LocalDBAppliedChangeFailed_TellUser(Elmetor.PosCore.Common.PosCoreResult resultReturn, OpsProcessor OP)
        {
            OpsLogger.LogAlways("TeamService: Team Member List Local DB applied change failed." + resultReturn.ToString());
            OP.ShowMessage(Elmetor.Ops.OpsText.EErrorIds.TEAM_LOCAL_DB_CHANGE_APPLIED_FAILED);
        }

        /// <summary>
        /// Turns CPFailed into a message and Cancelled; false gives Success and shows nothing.
        /// </summary>
        public static CommandResult CAPDBAppliedChangeFailed_TellUser(bool cpFail, OpsProcessor OP)
        {
            if (cpFail)
            {
                OP.ShowMessage(Elmetor.Ops.OpsText.EErrorIds.TEAM_CAP_DB_CHANGE_APPLIED_FAILED);
                return CommandResult.Cancelled;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Sends the team change to CAP and returns the posting interface it used, so the caller
        /// writes locally through the same one. CPFailed starts false and is set only from a reply
        /// object.
        /// </summary>
        public static PostingInterface SendingTheChangeToCAP(OpsTeamMemberRequest request, string teamName, ref TeamMemberData teamMemberData, out bool CPFailed, OpsProcessor OP, ref bool isCommunicationToCAPError)
        {
            CPFailed = false;
            PostingInterface postingInterface;
            CGwObjEnvelope providerRequest, providerResponse;
            InitRequestResponseObjectCommon(request, teamName, teamMemberData, OP, out postingInterface, out providerRequest, out providerResponse);
            Communications.AppOfflineInfo2 appOfflineInfo2 = new Communications.AppOfflineInfo2(OP.OfflineState);

            PosCoreResult pcrCAPSendDBRequest = postingInterface.SendToCheckAndPosting(Elmetor.LES.EGateway.EMsgTypes.MSG_ADD_TEAM_INFO_TYPE, providerRequest, providerResponse, appOfflineInfo2);

            // A link failure only raises the flag, and the reply is still deserialized below.
            if (pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.NO_HOST) || pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.COMM_ERR) || pcrCAPSendDBRequest.Id.Equals(PosCoreText.EPosCoreResultIds.LINK_DOWN))
            {
                isCommunicationToCAPError = true;
            }

            if ((TeamMemberData)Classes.Serializer.XmlToObject(providerResponse.serializedObject, typeof(TeamMemberData)) != null)
            {
                // Get the response back from Check and Posting if the team name was already in use

                teamMemberData = (TeamMemberData)Classes.Serializer.XmlToObject(providerResponse.serializedObject, typeof(TeamMemberData));

                if (teamMemberData != null)
                {
                    //CheckAndPostingServer has set a return code of 0 if there were no errors
                    CPFailed = !teamMemberData.ReturnCode.Equals(0);
                }
            }

            return postingInterface;
        }

        /// <summary>
        /// Fills teamMemberData with the RVC hierarchy ID, name, member IDs, tip shares and
        /// workstation ID, then serializes it into req. The object is changed in place, and later
        /// changes to it do not reach req.
        /// </summary>
        private static void InitRequestResponseObjectCommon(OpsTeamMemberRequest request, string teamName, TeamMemberData teamMemberData, OpsProcessor OP, out PostingInterface postingInterface, out CGwObjEnvelope req, out CGwObjEnvelope rsp)
        {
            postingInterface = OP.TransactionState.PostingInterface;
            req = new CGwObjEnvelope();
            SerializableDictionary<long, double> teamMemberTipPercentage;
            List<long> lstEmpIDs = PopulateEmployeeIDAndTipPercentageToList(request, out teamMemberTipPercentage);
            teamMemberData.HierStrucID = OP.DataStore.RevCtrID_To_HierStrucID(OP.CurrentWsRvcId);
            teamMemberData.TeamName = teamName;
            teamMemberData.TeamMemberList = lstEmpIDs;
            teamMemberData.TeamMemberTipPercentage = teamMemberTipPercentage;
            teamMemberData.WorkstationID = (int)OP.UwsDef.WorkstationID;
            teamMemberData.DontNotify = false;
            req.serializedObject = Classes.Serializer.ObjectToXml(teamMemberData);
            rsp = new CGwObjEnvelope();
        }

        /// <summary>
        /// Queues the change for later posting instead of sending it now; the reply envelope is
        /// never used.
        /// </summary>
        public static PostingInterface QueueToCheckAndPosting(OpsTeamMemberRequest request, string teamName, ref TeamMemberData teamMemberData, OpsProcessor OP)
        {
            PostingInterface postingInterface;
            CGwObjEnvelope providerRequest, providerResponse;
            InitRequestResponseObjectCommon(request, teamName, teamMemberData, OP, out postingInterface, out providerRequest, out providerResponse);
            Elmetor.Ops.Posting.Update.QueueToCheckAndPosting(OP, Elmetor.LES.EGateway.EMsgTypes.MSG_ADD_TEAM_INFO_TYPE, providerRequest);
            return postingInterface;
        }

        /// <summary>
        /// Returns the members' employee IDs in list order and splits 100 percent equally among
        /// them. Example: 3 members get 33.333... each and 4 get 25. An empty list gives empty
        /// results and no division.
        /// </summary>
        internal static List<long> PopulateEmployeeIDAndTipPercentageToList(OpsTeamMemberRequest request, out SerializableDictionary<long, double> teamMemberTipPercentage)
        {
            List<long> lisTipID = new List<long>();
            teamMemberTipPercentage = new SerializableDictionary<long, double>();

            // Split Adjusment between therest of the team members
            foreach (EmployeeInfo emp in request.EmployeeTeamMemberList)
            {
                lisTipID.Add(emp.EmployeeId);
                teamMemberTipPercentage.Add(emp.EmployeeId, 100.0 / request.EmployeeTeamMemberList.Count);
            }

            return lisTipID;
        }

        #endregion Common Service Methods
    }
}
