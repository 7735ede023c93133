using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Reports;
using Elmetor.Ops.State;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.DataStore;
using Action = Elmetor.Ops.State.Action;


namespace Elmetor.Ops
{
    /// <summary>
    /// Used to create OpsTeamServiceMainDialog.
    /// </summary>
    public class OpsTeamServiceMainDialogRequest : OpsCustomRequest, ICommandProcessor
    {
        /// <summary>
        /// Set by the show-team-info handlers. After an edit, the edited team is then also assigned
        /// to the current guest check (see EditClicked).
        /// </summary>
        private bool isInvokedFromShowTeamInfoCommandHandlers;
        internal bool IsInvokedFromShowTeamInfoCommandHandlers
        {
            get { return isInvokedFromShowTeamInfoCommandHandlers; }
            set { isInvokedFromShowTeamInfoCommandHandlers = value; }
        }

        /// <summary>
        /// When true, Add, Delete, Edit and Print return straight away, before any authorisation
        /// check, data store access or journal entry. The dialog can then be shown without side
        /// effects.
        /// </summary>
        private bool isATestDialog;
        public bool IsATestDialog { get { return isATestDialog; } set { isATestDialog = value; } }

        private string _teamName;

        /// <summary>
        /// When false and a check employee was passed in, EditClicked acts as Select instead of
        /// opening the member editor.
        /// </summary>
        private bool _IsATeamEdit = false;
        internal bool IsATeamEdit { get { return _IsATeamEdit; } set { _IsATeamEdit = value; } }

        /// <summary>
        /// All translatable labels are built here. The second constructor relies on this, because
        /// it runs after this one and overwrites the Edit and Done labels.
        /// </summary>
        public OpsTeamServiceMainDialogRequest(TranslatedText tt)
        : base("TeamServiceMainDialog", null, null, null, null)
        {
            RequestType = OpsRequestType.TeamServiceMainDialog;
            TemplateName = "Request.Employee";
            _TeamList = new TeamInfoList();
            _TranslatedText = tt;
            _teamName = "";
            ShowFingerPrintRead = true;
            InitTranslatableContent();
        }

        /// <summary>
        /// Constructor that will cause Team Service to change the capabilities of the Request when it launches.
        /// Used IF that Future Nice to Have design is being employed where opening a check brings up Team Service
        /// dialog.
        /// </summary>
        public OpsTeamServiceMainDialogRequest(TranslatedText tt, DbEmployee chkTeamEmployee) : this(tt)
        {
            // The labels are switched only when an employee is given. A null employee leaves the
            // normal Add/Edit/Delete/Print layout.
            _CheckTeamEmployee = chkTeamEmployee;
            if (CheckTeamEmployee != null)
            {
                ChangeLabelEditToSelectAndDoneToCancel();
            }
        }

        private bool isOpenCheckActive = false;
        internal bool IsOpenCheckActive { get { return isOpenCheckActive; } set { isOpenCheckActive = value; } }

        /// <summary>
        /// String to use as Journal from TeamServiceJournals
        /// </summary>
        private PosCoreText.EJournalIds JournalText
        {
            get { return PosCoreText.EJournalIds.TEAM_SERVICE_DIALOG;}
        }

        /// <summary>
        /// Used from initial array returned by OpsProcessor.CalculateOneRowDBEmployeeSummaries. This array
        /// contains JUST Team members for All Open Checks
        /// </summary>
        private DbEmployee _CheckTeamEmployee;
        internal DbEmployee CheckTeamEmployee { get { return _CheckTeamEmployee; } set { _CheckTeamEmployee = value; } }

        private bool hideDeletePrintButtons = false;
        /// <summary>
        /// not currently in use. No version of TS with Open Check processing also dropped Print and Delete.
        /// </summary>
        public bool HideDeletePrintButtons { get { return hideDeletePrintButtons; } set { hideDeletePrintButtons = value; } }

        /// <summary>
        /// listing of teams from DB or Legacy Serialized file depending on environment
        /// </summary>
        protected TeamInfoList _TeamList;

        internal bool TeamListNotSyncBtwCAPAndLocal { get; set; }

        /// <summary>
        /// multi-lingual support class
        /// </summary>
        protected TranslatedText _TranslatedText;

        /// <summary>
        /// Team Label and some other strings listedbelow are historical remnants of old UI controls. Not super
        /// useful, unless maybe for the help system
        /// </summary>
        protected ITranslatableString _TeamLabel;
        /// <summary>
        /// Dialog button string
        /// </summary>
        protected ITranslatableString _Add;
        /// <summary>
        /// Dialog button string
        /// </summary>
        protected ITranslatableString _Edit;
        /// <summary>
        /// Dialog button string
        /// </summary>
        protected ITranslatableString _Delete;
        /// <summary>
        /// Dialog button string
        /// </summary>
        protected ITranslatableString _Print;
        /// <summary>
        /// Dialog button string
        /// </summary>
        protected ITranslatableString _Done;
        /// <summary>
        /// Dialog button string
        /// </summary>
        protected ITranslatableString _SelectAll;
        /// <summary>
        /// Dialog button string
        /// </summary>
        protected ITranslatableString _Quit;

        /// <summary>
        /// Marks Dialog Button One (lower left) with 'Cancel', IF the Dialog is open from Empl.Trans Menu
        /// for entering a team to a check with a check open.
        /// </summary>
        internal void ChangeLabelEditToSelectAndDoneToCancel()
        {
            // Both the Edit and Done button texts are replaced, and Delete/Print are flagged
            // hidden, for the open-check select mode.
            _Edit = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.RECEIPTS_SELECT, _TranslatedText);
            _Done = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.REPORTS_CANCEL, _TranslatedText);
            hideDeletePrintButtons = true;
        }

        /// <summary>
        /// Marks Dialog Button One (lower left) with 'Select', IF the Dialog is open from Empl.Trans Menu
        /// for viewing OR editing Team.
        /// </summary>
        internal void ChangeLabelEditToSelect()
        {
            // Unlike ChangeLabelEditToSelectAndDoneToCancel, the Done label is left as it is.
            _Edit = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.RECEIPTS_SELECT, _TranslatedText);
            hideDeletePrintButtons = true;
        }

        /// <summary>
        /// The dialog results are determined by this property. As they come in BUTTON pushes, or other, Team Service
        /// may push the Employee and/or Team into a State for results processing elsewhere, like Pre and Post Auth
        /// </summary>
        public bool DialogResult;
        /// <summary>
        /// Sent to dialog when there is more than one page. Not implemented.
        /// </summary>
        public bool NextPage;
        /// <summary>
        /// Sent to dialog when there is more than one page. Not implemented.
        /// </summary>
        public bool PrevPage;

        /// <summary>
        /// The team picked from the data grid.
        /// </summary>
        public TeamInfo SelectedTeam { get; set; }

        /// <summary>
        /// listing of teams from DB or Legacy Serialized file depending on environment
        /// </summary>
        public TeamInfoList TeamList
        {
            get
            {
                return _TeamList;
            }
            set
            {
                // PropertyChanged is raised even when the same list is assigned again, so the UI
                // rebinds anyway.
                if (_TeamList != value)
                    _TeamList = value;
                OnPropertyChanged("TeamList");
            }
        }

        /// <summary>
        /// Used by the WPF UI using Behaviors, for easily converting for display
        /// </summary>
        public List<DataGridRow> TeamDataGridList
        {
            // A new row list is built on every read. The row id is the team object number as a
            // string, and OnProcessCommand matches DataGridRowSelected arguments against that same
            // string. The two formats must stay identical.
            get
            {
                List<DataGridRow> dataGridRowList = new List<DataGridRow>();
                foreach (TeamInfo team in TeamList)
                {
                    DataGridRow rowItem = new DataGridRow();
                    rowItem.id = team.TeamObjectNumber.ToString();
                    rowItem.columns.Add(team.TeamName);
                    dataGridRowList.Add(rowItem);
                }
                return dataGridRowList;
            }
        }

        public bool ShowNextButton { get; set; }

        public bool ShowPrevButton { get; set; }

        /// <summary>
        /// This 'false' ~ in our case hide the ticked btn ~ is being used in order to
        /// hide or show the Read btn in Team Service menu.
        /// </summary>
        public bool ShowFingerPrintRead { get; set; }

        /// <summary>
        /// Text for UI check mark to select the currently tapped Team
        /// </summary>
        public string Edit { get { return _Edit.GetString(LanguageId); } }

        /// <summary>
        /// Text for UI label for the Team List area. Not used in our editor.
        /// </summary>
        public string TeamHeader { get { return _TeamLabel.GetString(LanguageId); } }

        /// <summary>
        /// Text for UI for the Add Team Button
        /// </summary>
        public string Add { get { return _Add.GetString(LanguageId); } }

        /// <summary>
        /// Text for UI for the Delete Teams Button
        /// </summary>
        public string Delete { get { return _Delete.GetString(LanguageId); } }

        /// <summary>
        /// Text for UI for the Print Teams Button
        /// </summary>
        public string Print { get { return _Print.GetString(LanguageId); } }

        /// <summary>
        /// Text for UI for the Done Button
        /// </summary>
        public string Done { get { return _Done.GetString(LanguageId); } }

        /// <summary>
        /// Text for UI for the Select All Button
        /// </summary>
        public string SelectAll { get { return _SelectAll.GetString(LanguageId); } }

        /// <summary>
        /// Text for UI for the Quit Button
        /// </summary>
        public string Quit { get { return _Quit.GetString(LanguageId); } }

        /// <summary>
        /// string tossed over the UI
        /// </summary>
        public string SelectedControls { get; set; }

        protected virtual void InitTranslatableContent()
        {
            TranslatableTitle = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.TEAM_SERVICE_TITLE, this._TranslatedText);
            _Edit = new TransTextString(OpsText.EPMCTEXTIds.PROC_PAY_DIALOG_BUTTON, this._TranslatedText);
            _TeamLabel = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.TEAM_SERVICE_LABEL, this._TranslatedText);
            _Add = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.ADD, this._TranslatedText);
            _Delete = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.DELETE, this._TranslatedText);
            _Print = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.PRINT_WHAT, this._TranslatedText);
            _Done = new TransTextString(OpsText.EPMCTEXTIds.TO_TENDER_BUTTON, this._TranslatedText);
            _SelectAll = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.SELECTALL, this._TranslatedText);
            _Quit = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.QUIT, this._TranslatedText);
        }

        /// <summary>
        /// As the name suggests. If you need to do some logic in response to clicking Done/Select on your request, do it here.
        /// </summary>
        protected virtual bool OnOk()
        {
            return true;
        }

        protected virtual bool OnCancel()
        {
            return true;
        }

        #region ICommandProcessor implementation
        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            return OnProcessCommand(command);
        }
        #endregion

        /// <summary>
        /// Adds a team in this order: authorise, prompt for a name, check for a duplicate name,
        /// pick members, send to the server and local store, refresh the list, reload the caches,
        /// then journal. A cancel at any step before the send leaves nothing stored.
        /// </summary>
        public CommandResult AddClicked()
        {
            if (IsATestDialog)
            {
                return CommandResult.Success;
            }

            OpsTeamMemberRequest requestTeamMember = null;

            List<string> journalTeamMemberList = new List<string>();
            List<string> journalTeamNewCAPServerList = new List<string>();

            if (!OpsContext.OpsProcessor.CheckEmployeeTransAuth(TransactionPrivileges.TeamServiceAdd, OpsText.EAuthorizationIds.TeamServiceAdd))
            {
                //User is not authorized to perform this operation.
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NOTAUTHORIZED);
                return CommandResult.Cancelled;
            }

            // An empty or null name is treated as the user cancelling.
            OpsContext.OpsProcessor.GetStringFromUser(OpsText.ETitlesIds.ENTERTEAMNAME, OpsText.EPromptsIds.ENTERTEAMNAMEATPOS, true, out _teamName);

            if (string.IsNullOrEmpty(_teamName))
            {
                return CommandResult.Cancelled;
            }

            // The name is passed by ref, so the utility may replace it. Everything after this
            // point uses the possibly changed _teamName.
            CommandResult ret = UtilityTeamService.CheckIfTeamNameAlreadyInUsed(this, ref _teamName, OpsContext.OpsProcessor);
            if (ret.IsFailed)
            {
                return ret;
            }

            // When the dialog serves an open check, the check's employee is handed to the member
            // request as well.
            if (CheckTeamEmployee != null)
            {
                requestTeamMember = new OpsTeamMemberRequest(OpsContext.OpsProcessor.Text, _teamName, CheckTeamEmployee);
            }
            else
            {
                requestTeamMember = new OpsTeamMemberRequest(OpsContext.OpsProcessor.Text, _teamName);
            }

            List<DbEmployee> employeeList = OpsContext.OpsProcessor.DataStore.ReadAllEmployees();
            for (int i = 0; i < employeeList.Count; i++)
            {
                EmployeeInfo employeeInfo = new EmployeeInfo(employeeList[i], OpsContext.OpsProcessor);

                DbKey.EmployeeID employeeId = new DbKey.EmployeeID(employeeInfo.EmployeeId);

                //Invokes Employee's RVC membership retrieval, because POS core code no workie.
                employeeInfo.SetEmployeeRevenueCenters(OpsContext.OpsProcessor.TransactionState.UwsDef.RevenueCenters);

                // Only employees in the workstation's current revenue center whose role allows
                // team membership are offered. CurrentWsRvcId.Value throws if no revenue center is
                // set.
                if (employeeInfo.RevenueCenters.Contains(OpsContext.OpsProcessor.CurrentWsRvcId.Value) &&
                    OpsContext.OpsProcessor.DataStore.ReadRolePrivilegesByEmployee(employeeId).AvailableAsTeamSrvTeamMbr)
                {
                    requestTeamMember.EmployeeList.Add(employeeInfo);
                }
            }

            // The check's employee is pre-placed as a member and then taken out of the available
            // list, so it cannot be offered twice. Removal depends on how EmployeeInfo compares
            // for Contains.
            if (CheckTeamEmployee != null)
            {
                requestTeamMember.EmployeeTeamMemberList.Add(new EmployeeInfo(CheckTeamEmployee, OpsContext.OpsProcessor));

                requestTeamMember.EmployeeList.RemoveAll(x => requestTeamMember.EmployeeTeamMemberList.Contains(x));
            }

            // Get members of the team.
            // If the request is not completed, don't do anything yet
            OpsContext.OpsProcessor.RunRequest(requestTeamMember);

            if (!requestTeamMember.Success)
            {
                return CommandResult.Cancelled;
            }

            bool hadFailure1 = false;
            int objectNumberResultData = 0;
            int teamNumberResultData = 0;

            // The object and team numbers come back by ref from the send. hadFailure1 marks a
            // partial or offline failure that still let the team be created, so processing goes on
            // and the error is reported only at the end.
            ret = UtilityTeamService.SendAddedTeamToCAPAndLOCAL(this, _teamName, ref objectNumberResultData, ref teamNumberResultData,
                requestTeamMember, OpsContext.OpsProcessor, ref hadFailure1);
            if (ret.IsFailed)
            {
                return ret;
            }

            //Part A.3 of this Method. Convert DbTEAM_DEF from lookup of database value, to TeamInfo class and add to TeamInfoList.
            TeamInfo aTmpTeamInfo = UtilityTeamService.ConvertDbTeamDefToTeamInfo(OpsContext.OpsProcessor.DataStore.ReadTeamByObjectNumber(objectNumberResultData), OpsContext.OpsProcessor);
            // The new team goes to the top of the list and is selected, so a following Edit or
            // Print acts on it.
            TeamList.Insert(0, aTmpTeamInfo);
            TeamList.SelectedIndex = 0;
            TeamList.UpdateList();

            OpsContext.OpsProcessor.LastAction = new Action(OpsContext.OpsProcessor.Text, OpsText.EActionIds.OPERATIONTEAMSERVICEADD);

            // The cached team and member definitions are reloaded after the write, so later reads
            // in this session see the new team.
            DbTEAM_DEF.ReloadFile(OpsContext.OpsProcessor.DataStore);
            DbTEAM_MEMBER_DEF.ReloadFile(OpsContext.OpsProcessor.DataStore);

            // Journal lines have the form "objectNumber, name" for the team and "employeeNumber,
            // lastName" for each member, for example "12, Patio" and "305, Smith".
            journalTeamNewCAPServerList.Add(StringUtils.SafeStringFormat("{0}, {1}", aTmpTeamInfo.TeamObjectNumber.ToString(), aTmpTeamInfo.TeamName));
            foreach (EmployeeInfo ei in aTmpTeamInfo.TeamMemberList)
            {
                journalTeamMemberList.Add(StringUtils.SafeStringFormat("{0}, {1}",
                    ei.EmployeeNumber.ToString(),
                    ei.LastName));
            }

            OpsContext.OpsProcessor.Journal.LogTeamServiceTeamMemberJournal(
                    PosCoreText.EJournalIds.TEAM_SERVICE_TEAM_ADDITION,
                    journalTeamNewCAPServerList,
                    journalTeamMemberList,
                    null,
                    OpsContext.OpsProcessor.TransactionState.EmployeeSession.Employee);

            // The addition is journaled before the offline failure is reported. The caller gets
            // Failure even though the team exists locally.
            if (hadFailure1)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.TEAMOFFLINESERVICEERROR);
                return CommandResult.Failure;
            }

            return CommandResult.Success;
        }



        /// <summary>
        /// Deletes either every team (select-all mode) or the single selected one. The teams are
        /// removed from the on-screen list before the send, so a send failure returns Failure with
        /// the list already changed and without reloading or journaling.
        /// </summary>
        public CommandResult DeleteClicked()
        {
            if (IsATestDialog)
            {
                return CommandResult.Success;
            }

            PostingInterface postingInterface = OpsContext.OpsProcessor.TransactionState.PostingInterface;
            AppOfflineInfo2 offlineInfo = new AppOfflineInfo2(OpsContext.OpsProcessor.OfflineState);
            TeamMemberDataList teamMemberDataList = new TeamMemberDataList();
            TeamMemberData teamMemberData = null;
            bool hadFailure = false;

            List<String> journalTeamNewCAPServerList = new List<string>();

            if (!OpsContext.OpsProcessor.CheckEmployeeTransAuth(TransactionPrivileges.TeamServiceDelete, OpsText.EAuthorizationIds.TeamServiceDelete))
            {
                //User is not authorized to perform this operation.
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NOTAUTHORIZEDTODELETETEAM);
                return CommandResult.Cancelled;
            }

            bool isTeamdeleted = false;
            string teamMemberWithOperation = string.Empty;

            // Select-all applies only with no single row selected and more than one team. With
            // exactly one team, the single-selection branch below is taken instead.
            if (TeamList.IsAllSelected && TeamList.SelectedIndex < 0 && TeamList.Count > 1)
            {
                if (!OpsContext.OpsProcessor.AskQuestion(OpsText.ETeamServiceIds.AskDeleteAll))
                {
                    return CommandResult.Cancelled;
                }

                // One deletion record is built per team. The workstation and hierarchy ids come
                // from the current workstation and revenue center.
                teamMemberDataList = new TeamMemberDataList();
                foreach (TeamInfo ti in TeamList)
                {
                    teamMemberData = new TeamMemberData();
                    teamMemberData.TeamName = ti.TeamName;
                    teamMemberData.ObjectNumber = ti.TeamObjectNumber;
                    teamMemberData.TeamNumber = ti.TeamNumber;
                    teamMemberData.IsAddTeamMember = false;
                    teamMemberData.IsDeleteTeamMember = true;
                    teamMemberData.DontNotify = false;
                    teamMemberData.WorkstationID = (int)OpsContext.OpsProcessor.UwsDef.WorkstationID;
                    teamMemberData.HierStrucID = OpsContext.OpsProcessor.DataStore.RevCtrID_To_HierStrucID((int)OpsContext.OpsProcessor.CurrentWsRvcId);
                    teamMemberDataList.Add(teamMemberData);
                }

                // The membership test runs against a copy. Testing against the list while
                // RemoveAll empties it would make the predicate depend on a collection that is
                // changing. The net effect is that TeamList is cleared.
                TeamInfoList clonedTeamList = new TeamInfoList();
                clonedTeamList.AddRange(TeamList);
                TeamList.RemoveAll(x => clonedTeamList.Contains(x));

                //Part B.2 logic for This Method. Send to CAP and Local serialized
                UtilityTeamService.SendDeletedTeamsToCAPAndLOCAL(ref teamMemberDataList,
                    OpsContext.OpsProcessor,
                    ref hadFailure);

                if (hadFailure)
                {
                    OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.TEAMOFFLINESERVICEERROR);
                    return CommandResult.Failure;
                }
                else
                {
                    // This runs only when every deletion succeeded. The journal list below is
                    // built from teamMemberDataList, which the send may have replaced by ref.
                    _TeamList.RenderTheListAllTeamsJustDeleted();
                }

                foreach (TeamMemberData tmd in teamMemberDataList)
                {
                    journalTeamNewCAPServerList.Add(StringUtils.SafeStringFormat("{0}, {1}",
                        tmd.ObjectNumber.ToString(), tmd.TeamName));
                }
            }
            else
            {
                // A negative SelectedIndex means nothing is selected. The check must come before
                // indexing TeamList.
                if (TeamList.SelectedIndex < 0)
                {
                    OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NOTEAMSELECTED);
                    return CommandResult.Cancelled;
                }

                if (!OpsContext.OpsProcessor.AskQuestion(OpsText.ETeamServiceIds.AskDelete))
                {
                    return CommandResult.Cancelled;
                }

                TeamInfo teamInfoToDelete = null;

                teamInfoToDelete = TeamList[TeamList.SelectedIndex];

                // The team is dropped from the local list first and then sent as a one-element
                // deletion list, which uses the same path as delete-all.
                if (teamInfoToDelete != null)
                {
                    if (_TeamList.Contains(teamInfoToDelete))
                    {
                        _TeamList.Remove(teamInfoToDelete);
                    }

                    teamMemberData = new TeamMemberData();
                    teamMemberData.TeamName = teamInfoToDelete.TeamName;
                    teamMemberData.ObjectNumber = teamInfoToDelete.TeamObjectNumber;
                    teamMemberData.TeamNumber = teamInfoToDelete.TeamNumber;
                    teamMemberData.IsAddTeamMember = false;
                    teamMemberData.IsDeleteTeamMember = true;
                    teamMemberData.DontNotify = false;
                    teamMemberData.WorkstationID = (int)OpsContext.OpsProcessor.UwsDef.WorkstationID;
                    teamMemberData.HierStrucID = OpsContext.OpsProcessor.DataStore.RevCtrID_To_HierStrucID((int)OpsContext.OpsProcessor.CurrentWsRvcId);
                    teamMemberDataList.Add(teamMemberData);

                    //Part B.2 logic for This Method. Send to CAP and Local serialized
                    UtilityTeamService.SendDeletedTeamsToCAPAndLOCAL(ref teamMemberDataList,
                        OpsContext.OpsProcessor,
                        ref hadFailure);
                }

                if (hadFailure)
                {
                    OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.TEAMOFFLINESERVICEERROR);
                    return CommandResult.Failure;
                }

                journalTeamNewCAPServerList.Add(StringUtils.SafeStringFormat("{0}, {1}",
                    teamMemberData.ObjectNumber.ToString(), teamMemberData.TeamName));

                // The list is re-rendered only after a successful send.
                _TeamList.RenderTheListTeamJustDeleted();

            } //for just 1 selection

            // The reload and journal are shared by both the all and single paths and are reached
            // only when no failure occurred.
            OpsContext.OpsProcessor.LastAction = new Action(OpsContext.OpsProcessor.Text, OpsText.EActionIds.OPERATIONTEAMSERVICEDELETE);

            DbTEAM_DEF.ReloadFile(OpsContext.OpsProcessor.DataStore);
            DbTEAM_MEMBER_DEF.ReloadFile(OpsContext.OpsProcessor.DataStore);

            OpsContext.OpsProcessor.Journal.LogTeamServiceTeamMemberJournal(
                    PosCoreText.EJournalIds.TEAM_SERVICE_TEAM_DELETION,
                    journalTeamNewCAPServerList,
                    null,
                    null,
                    OpsContext.OpsProcessor.TransactionState.EmployeeSession.Employee);

            return CommandResult.Success;
        }


        /// <summary>
        /// Removes the selected team and sends its deletion to check and posting. Returns true on failure.
        /// </summary>
        private bool DeleteSingleTeam(AppOfflineInfo2 info, PostingInterface postingInterface,
                PosCoreResult resultReturn, ref TeamMemberData teamMemberData, CGwObjEnvelope req, CGwObjEnvelope rsp)
        {
            bool hadFailure = false;


            TeamInfo teamInfoToDelete = null;

            // The caller must ensure SelectedIndex is within range. A negative index throws here.
            teamInfoToDelete = TeamList[TeamList.SelectedIndex];

            if (teamInfoToDelete != null)
            {
                if (_TeamList.Contains(teamInfoToDelete))
                {
                    _TeamList.Remove(teamInfoToDelete);
                }

                teamMemberData = new TeamMemberData();
                teamMemberData.TeamName = teamInfoToDelete.TeamName;
                teamMemberData.ObjectNumber = teamInfoToDelete.TeamObjectNumber;
                teamMemberData.IsAddTeamMember = false;
                teamMemberData.IsDeleteTeamMember = true;
                teamMemberData.DontNotify = false;
                teamMemberData.WorkstationID = (int)OpsContext.OpsProcessor.UwsDef.WorkstationID;

                req = new CGwObjEnvelope();
                req.serializedObject = Serializer.ObjectToXml(teamMemberData);

                rsp = new CGwObjEnvelope();
                resultReturn = postingInterface.SendToCheckAndPosting(LES.EGateway.EMsgTypes.ECgwTeamInfo,
                    req, rsp, info);

                // The response is read as a single TeamMemberData. Only its ReturnCode decides the
                // result.
                TeamMemberData rspData = (TeamMemberData)Serializer.XmlToObject(rsp.serializedObject, typeof(TeamMemberData));
                if (rspData != null)
                {
                    hadFailure = !(rspData.ReturnCode.Equals(0));
                }
            }

            return hadFailure;

        }

        /// <summary>
        /// Removes all teams and sends their deletion to check and posting. Returns true on failure.
        /// </summary>
        private bool DeleteAllTeams(AppOfflineInfo2 info, PostingInterface postingInterface,
                PosCoreResult resultReturn, ref TeamMemberDataList teamMemberDataList, CGwObjEnvelope req, CGwObjEnvelope rsp)
        {
            bool hadFailure = false;

            teamMemberDataList = new TeamMemberDataList();
            foreach (TeamInfo ti in TeamList)
            {
                TeamMemberData teamMemberData = new TeamMemberData();
                teamMemberData.TeamName = ti.TeamName;
                teamMemberData.ObjectNumber = ti.TeamObjectNumber;
                teamMemberData.IsAddTeamMember = false;
                teamMemberData.IsDeleteTeamMember = true;
                teamMemberData.DontNotify = false;
                teamMemberData.WorkstationID = (int)OpsContext.OpsProcessor.UwsDef.WorkstationID;
                teamMemberDataList.Add(teamMemberData);
            }

            TeamInfoList clonedTeamList = new TeamInfoList();
            clonedTeamList.AddRange(TeamList);
            TeamList.RemoveAll(x => clonedTeamList.Contains(x));

            req = new CGwObjEnvelope();
            req.serializedObject = Serializer.ObjectToXml(teamMemberDataList);

            rsp = new CGwObjEnvelope();
            resultReturn = postingInterface.SendToCheckAndPosting(LES.EGateway.EMsgTypes.ECgwTeamInfo,
                req, rsp, info);

            TeamMemberData rspData = (TeamMemberData)Serializer.XmlToObject(rsp.serializedObject, typeof(TeamMemberData));
            if ( rspData != null )
            {
                hadFailure = !(rspData.ReturnCode.Equals(0));
            }

            return hadFailure;
        }

        /// <summary>
        /// Edits the members of the selected team, or selects the team when invoked for an open check.
        /// </summary>
        public CommandResult EditClicked()
        {
            if (IsATestDialog)
            {
                return CommandResult.Success;
            }

            // When serving an open check, or when an employee was passed in and this is not a team
            // edit, the Edit button acts as Select and skips authorisation and member editing.
            if (IsOpenCheckActive)
            {//Select is processed by the Edit btn for an active open check
                return SelectClicked();
            }
            else if ((!_IsATeamEdit) && CheckTeamEmployee != null)
            {//Select is processed for an employee passed in from Emp.Trans
                return SelectClicked();
            }

            OpsTeamMemberRequest requestTeamMember = null;

            List<EmployeeInfo> teamMemberListBeforeEdit = new List<EmployeeInfo>();
            List<EmployeeInfo> employeeListBeforeEdit = new List<EmployeeInfo>();
            List<String> journalTeamMemberListAdd = new List<string>();
            List<String> journalTeamMemberListRemove = new List<string>();
            List<String> journalTeamListNotModified = new List<string>();

            AppOfflineInfo offlineInfo = new AppOfflineInfo(this.OpsContext.OpsProcessor);

            if (!OpsContext.OpsProcessor.CheckEmployeeTransAuth(TransactionPrivileges.TeamServiceEdit, OpsText.EAuthorizationIds.TeamServiceEdit))
            {
                //User is not authorized to perform this operation.
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NOTAUTHORIZED);
                return CommandResult.Cancelled;
            }

            // Member editing works on one team only. Select-all mode is refused rather than
            // editing the first team.
            if (TeamList.IsAllSelected && TeamList.SelectedIndex < 0 && TeamList.Count > 1)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NOTSUPPORTEDFORMULTIPLETEAMS);
                return CommandResult.Cancelled;
            }

            if (TeamList.SelectedIndex < 0)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NOTEAMSELECTED);
                return CommandResult.Cancelled;
            }

            TeamInfo foundTeam = null;
            foundTeam = TeamList[TeamList.SelectedIndex];

            bool hadFailure3 = false;

            if (foundTeam != null)
            {
                requestTeamMember = new OpsTeamMemberRequest(OpsContext.OpsProcessor.Text, foundTeam.TeamName);

                List<DbEmployee> employeeList = OpsContext.OpsProcessor.DataStore.ReadAllEmployees();
                for (int i = 0; i < employeeList.Count; i++)
                {
                    EmployeeInfo employeeInfo = new EmployeeInfo(employeeList[i], OpsContext.OpsProcessor);

                    DbKey.EmployeeID employeeId = new DbKey.EmployeeID(employeeInfo.EmployeeId);

                    //Invokes Employee's RVC membership retrieval, because POS core code no workie.
                    employeeInfo.SetEmployeeRevenueCenters(OpsContext.OpsProcessor.TransactionState.UwsDef.RevenueCenters);

                    if (employeeInfo.RevenueCenters.Contains(OpsContext.OpsProcessor.CurrentWsRvcId.Value) &&
                        OpsContext.OpsProcessor.DataStore.ReadRolePrivilegesByEmployee(employeeId).AvailableAsTeamSrvTeamMbr)
                    {
                        requestTeamMember.EmployeeList.Add(employeeInfo);
                    }
                }

                // The request shares foundTeam's member list by reference, so edits made in the
                // dialog change the team in place. The copies taken below are the only record of
                // the state before the edit.
                requestTeamMember.EmployeeTeamMemberList = foundTeam.TeamMemberList;

                teamMemberListBeforeEdit = foundTeam.TeamMemberList.ToList();

                journalTeamListNotModified.Add( StringUtils.SafeStringFormat("{0}, {1}",
                    (foundTeam.TeamObjectNumber).ToString(),
                    foundTeam.TeamName));

                // Current members are removed from the available list, so each employee appears on
                // only one side.
                requestTeamMember.EmployeeList.RemoveAll(x => requestTeamMember.EmployeeTeamMemberList.Contains(x));

                employeeListBeforeEdit = requestTeamMember.EmployeeList.ToList();

                OpsContext.OpsProcessor.RunRequest(requestTeamMember);

                // On cancel, both lists are rebuilt from the copies and reassigned to the team.
                // This undoes any in-place changes the dialog made through the shared list.
                if (!requestTeamMember.Success)
                {
                    requestTeamMember.EmployeeList = UtilityTeamService.ConvertListOfEmployeeInfoToEmployeeInfoList(employeeListBeforeEdit);
                    requestTeamMember.EmployeeTeamMemberList = UtilityTeamService.ConvertListOfEmployeeInfoToEmployeeInfoList(teamMemberListBeforeEdit);
                    foundTeam.TeamMemberList = requestTeamMember.EmployeeTeamMemberList;
                    return CommandResult.Cancelled;
                }

                // These set differences give the changes. Employees now present but absent before
                // were added, and the reverse were removed. Both depend on EmployeeInfo equality.
                foreach (EmployeeInfo ei in requestTeamMember.EmployeeTeamMemberList.Except(teamMemberListBeforeEdit))
                {
                    journalTeamMemberListAdd.Add(StringUtils.SafeStringFormat("{0}, {1}",
                        ei.EmployeeNumber.ToString(), ei.LastName));
                }

                foreach (EmployeeInfo ei in teamMemberListBeforeEdit.Except(requestTeamMember.EmployeeTeamMemberList))
                {
                    journalTeamMemberListRemove.Add(StringUtils.SafeStringFormat("{0}, {1}",
                        ei.EmployeeNumber.ToString(), ei.LastName));
                }

                // With no membership change, the method returns before sending, reloading,
                // touching the check or journaling.
                if (journalTeamMemberListAdd.Count == 0 && journalTeamMemberListRemove.Count == 0)
                {
                    return CommandResult.Success;
                }

                CommandResult ret = UtilityTeamService.SendModifiedTeamToCAPAndLOCAL(
                        this,
                        foundTeam.TeamObjectNumber,
                        foundTeam.TeamNumber,
                        foundTeam.TeamName,
                        requestTeamMember,
                        OpsContext.OpsProcessor,
                        ref hadFailure3);
                if (ret.IsFailed)
                {
                    return ret;
                }

                OpsContext.OpsProcessor.LastAction = new Action(OpsContext.OpsProcessor.Text, OpsText.EActionIds.OPERATIONTEAMSERVICEEDIT);
            } //SELECT A TEAM

            // The reload also runs when foundTeam is null. In that case nothing was sent.
            DbTEAM_DEF.ReloadFile(OpsContext.OpsProcessor.DataStore);
            DbTEAM_MEMBER_DEF.ReloadFile(OpsContext.OpsProcessor.DataStore);

            // The edited team is attached to the current guest check only when the edit was
            // started from the show-team-info handlers.
            if (isInvokedFromShowTeamInfoCommandHandlers && foundTeam != null)
            {//only executed when team edit is beinnnng invoked by Show Team Info Button and Check Is Selected
                this.OpsContext.OpsProcessor.CheckSession.GuestCheck.SetCheckTeam(foundTeam.m_teamDef, OpsContext.OpsProcessor.DataStore);
            }

            //Refreshes the check summaries so the team-assigned employee name label updates without lag.
            OpsContext.OpsProcessor.SetCheckSummaries(OpsContext.OpsProcessor.CheckInfoRepository.Checks,
                                                                OpsContext.OpsProcessor.CheckInfoRepository.AllChecks, true);


            // Only real membership changes are journaled. The early return above already makes
            // this true whenever a team was edited.
            if (journalTeamMemberListAdd.Count > 0 || journalTeamMemberListRemove.Count > 0)
            {//Don't let no-change versions to journal
                OpsContext.OpsProcessor.Journal.LogTeamServiceTeamMemberJournal(
                    PosCoreText.EJournalIds.TEAM_SERVICE_MEMBER_MODIFICATION,
                    journalTeamListNotModified,
                    journalTeamMemberListAdd,
                    journalTeamMemberListRemove,
                    OpsContext.OpsProcessor.TransactionState.EmployeeSession.Employee);
            }

            // The offline failure is reported after the edit has been saved locally and journaled.
            if (hadFailure3)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.TEAMOFFLINESERVICEERROR);
                return CommandResult.Failure;
            }
            return CommandResult.Success;
        }

        public void PrintClicked()
        {
            if (IsATestDialog)
            {
                return;
            }

            List<String> results = new List<string>();
            List<IList> listOfListOfEmployeeNames = new List<IList>();

            if (!OpsContext.OpsProcessor.CheckEmployeeTransAuth(TransactionPrivileges.TeamServicePrint, OpsText.EAuthorizationIds.TeamServicePrint))
            {
                //User is not authorized to perform this operation.
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NOTAUTHORIZEDTOPRINTTEAM);
                return;
            }

            // The select-all rule is the same as for Delete. Each team name in results lines up by
            // index with its list of member names.
            if (TeamList.IsAllSelected && TeamList.SelectedIndex < 0 && TeamList.Count > 1)
            {
                foreach (TeamInfo ti in TeamList)
                {
                    results.Add(ti.TeamName);
                    List<string> employeeList1 = new List<string>();
                    employeeList1.Clear();
                    for (int i = 0; i < ti.TeamMemberList.Count; i++)
                    {
                        employeeList1.Add(ti.TeamMemberList[i].FullName);
                    }
                    listOfListOfEmployeeNames.Add(employeeList1);
                }
            }
            else
            {
                if (TeamList.SelectedIndex < 0)
                {
                    OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NOTEAMSELECTED);
                    return;
                }

                TeamInfo teamInfoToPrint = TeamList[TeamList.SelectedIndex];
                results.Add(teamInfoToPrint.TeamName);
                List<string> employeeList = new List<string>();

                for (int i = 0; i < teamInfoToPrint.TeamMemberList.Count; i++)
                {
                    employeeList.Add(teamInfoToPrint.TeamMemberList[i].FullName);
                }

                listOfListOfEmployeeNames.Add(employeeList);
            }

            // The team list is printed and then written to the journal with the same two parallel
            // lists.
            TeamListPrinting.Print(this.OpsContext.OpsProcessor.CheckSession, results, listOfListOfEmployeeNames);

            AppOfflineInfo offlineInfo = new AppOfflineInfo(this.OpsContext.OpsProcessor);

            OpsContext.OpsProcessor.Journal.PrintliststaydownTeams( OpsContext.OpsProcessor.EmplSession.Employee, this.JournalText, results, listOfListOfEmployeeNames);
        }

        /// <summary>
        /// used for both Select and Done Button Processes.
        /// </summary>
        public CommandResult SelectClicked()
        {
            // Nothing is returned to the caller unless a team is selected. Success plus closing
            // the request is what tells the launcher a team was chosen.
            if (TeamList.SelectedIndex < 0)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NOTEAMSELECTED);
                return CommandResult.Cancelled;
            }

            OpsContext.OpsProcessor.EndStatusPopup(null);
            if (OnOk())
            {

                Success = true;
                CloseCurrentRequest();
            }
            return CommandResult.Success;
        }

        #region protected methods
        /// <summary>
        /// Handles dialog commands. Any non-timer command raises ProcessingCommand first, so the UI
        /// can react before the branch runs.
        /// </summary>
        protected virtual CommandResult OnProcessCommand(OpsCommand command)
        {
            if (command.Command != OpsCommandType.Timer)
            {
                OnPropertyChanged("ProcessingCommand");
            }

            if (command.Command == OpsCommandType.DialogOk)
            {
                //IF working on check, add team.
                if ((this.CheckTeamEmployee != null) && !OpsContext.OpsProcessor.AskQuestion(OpsText.ETeamServiceIds.AskAddTeamToCheck))
                {
                    //user didnt want to go back to the check with this team
                    return CommandResult.Success;
                }
                if (OkToClose() == false)
                {
                    return CommandResult.Success;
                }
                OpsContext.OpsProcessor.EndStatusPopup(null);
                if (OnOk())
                {
                    Success = true;
                    CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                if (!OkToCancel())
                {
                    return CommandResult.Success;
                }
                OpsContext.OpsProcessor.EndStatusPopup(null);
                if (OnCancel())
                {
                    Success = false;
                    CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.DataGridRowSelected)
            {
                // The grid sends the team object number as a string. With no match, SelectedTeam
                // keeps its previous value.
                if (command.Arguments != null)
                {
                    foreach (TeamInfo team in TeamList)
                    {
                        if (team.TeamObjectNumber.ToString() == command.Arguments)
                        {
                            this.SelectedTeam = team;
                            break;
                        }
                    }
                }                
            }
            else if (m_KeyboardBuffer != null)
            {
                HandleCommonCommands(command);
            }
            else if (command.Command != OpsCommandType.Timer)
            {
                OpsContext.OpsProcessor.QueueCommand(command);
                CloseCurrentRequest();
            }
            else
            { // it's a timer command - give common commands a shot
                if (command.Command != OpsCommandType.MagCard && command.Command != OpsCommandType.ClearKey && command.Command != OpsCommandType.LocalActivity)
                {
                    if (this.m_KeyboardBuffer != null)
                    {
                        HandleCommonCommands(command);
                    }
                }
            }
            return CommandResult.Success;
        }

        #endregion protected methods
    }
}
