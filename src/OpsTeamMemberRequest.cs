using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops
{
	/// <summary>
	/// A request to pick employees for the Team Program
	/// </summary>
	public class OpsTeamMemberRequest : OpsCustomRequest, ICommandProcessor
	{
		#region Members

		private String _teamName;
		private PosCore.DataStore.DbRecords.DbEmployee _CheckTeamEmployee = null;

		protected EmployeeInfoList _EmployeeList;
		protected EmployeeInfoList _EmployeeTeamMemberList;

        protected PosCore.Common.Classes.TranslatedText _TranslatedText;
        protected PosCore.Text.ITranslatableString _EmployeeNumberHeader;
        protected PosCore.Text.ITranslatableString _LastNameHeader;
        protected PosCore.Text.ITranslatableString _FirstNameHeader;
        protected PosCore.Text.ITranslatableString _RevCtrHeader;
        protected PosCore.Text.ITranslatableString _Edit;
        protected PosCore.Text.ITranslatableString _Clear;
        protected PosCore.Text.ITranslatableString _Filter;
		protected PosCore.Text.ITranslatableString _TotalEmployeesLabel;
		protected PosCore.Text.ITranslatableString _DisplayedLabel;
        protected PosCore.Text.ITranslatableString _TeamNameLabel;
        protected PosCore.Text.ITranslatableString _Add;
        protected PosCore.Text.ITranslatableString _AddAll;
        protected PosCore.Text.ITranslatableString _AllowAll;
        protected PosCore.Text.ITranslatableString _Remove;
        protected PosCore.Text.ITranslatableString _RemoveAll;
        protected PosCore.Text.ITranslatableString _Save;
        protected PosCore.Text.ITranslatableString _Cancel;

        public bool DialogResult;
        public bool NextPage;
        public bool PrevPage;

        #endregion

        #region Properties

        public PosCore.DataStore.DbRecords.DbEmployee CheckTeamEmployee
        {
            get
            {
                return _CheckTeamEmployee;
            }
            set
            {
                _CheckTeamEmployee = value;
            }
        }

        /// <summary>
        /// The prompt that will be used if the ok button is clicked with no team members
        /// </summary>
        virtual protected Enum _SaveWithNoEmployeesPromptID
        {
            get
            {
                return OpsText.ETeamServiceIds.NoSwapProbablyIntended;
            }
        }

        internal Enum SaveWithNoEmployeesPromptID
        {
            get
            {
                return _SaveWithNoEmployeesPromptID;
            }
        }

        virtual protected String _AddedEmployeesLabel
        {
            get
            {
                return _TeamNameLabel.GetString(LanguageId) + " " + _teamName;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// A panel for adding and removing team members to a team
        /// </summary>
        public OpsTeamMemberRequest(Elmetor.PosCore.Common.Classes.TranslatedText tt)
            : this(tt, "")
        {
        }

        /// <summary>
        /// A panel for adding and removing team members to a team
        /// </summary>
        public OpsTeamMemberRequest(Elmetor.PosCore.Common.Classes.TranslatedText tt, String teamName) : base("TeamMember", null, null, null, null)
		{
			RequestType = OpsRequestType.TeamMember;
			TemplateName = "Request.Employee";
			_EmployeeList = new EmployeeInfoList();
			_EmployeeTeamMemberList = new EmployeeInfoList();
			_TranslatedText = tt;
			_teamName = teamName;
            ShowFingerPrintRead = true;
			InitTranslatableContent();
		}

		/// <summary>
		/// A panel for adding and removing team members to a team
		/// </summary>
		public OpsTeamMemberRequest(Elmetor.PosCore.Common.Classes.TranslatedText tt, String teamName, PosCore.DataStore.DbRecords.DbEmployee checkTeamEmployee)
			: this(tt, teamName)
		{
            _CheckTeamEmployee = checkTeamEmployee;
		}

        #endregion

        #region Commands

        /// <summary>
        /// A shared or reopened check, or an employee without team service authorization, may not change the team;
        /// the reason is shown.
        /// </summary>
        private bool TeamChangeAllowed()
        {
            //Check if a team check is being shared in this order, they should not be allowed to call in.
            if (OpsContext.OpsProcessor.CheckSession != null && OpsContext.OpsProcessor.CheckSession.GuestCheck.TF_CLSD_CHK_EDIT)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.UnauthorizedToCallInOnThisCheck);
                return false;
            }

            //Check if a team check is being reopened, as members should not be allowed to be added.
            else if (OpsContext.OpsProcessor.CheckSession != null && OpsContext.OpsProcessor.CheckSession.GuestCheck.ReopenedFromCheckNum > 0)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.UnauthorizedToCallInOnSharedCheck);
                return false;
            }

            if (!OpsContext.OpsProcessor.CheckEmployeeTransAuth(PosCore.DataStore.TransactionPrivileges.TeamService, OpsText.EAuthorizationIds.TeamService))
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.WaitStaffNotAuth);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Add the currently selected employee to the team member absence count display
        /// </summary>
        /// <remarks>
        /// VSTS339091 ODD error message displaying when trying to add more than 32 members to be covered in Team Service.
        /// The frontend limits the number of members to be covered to 32 (max value supported by the DB users in a team table). TF_MAX_MBRS_TO_CVR_INDS
        /// </remarks>
        public virtual CommandResult AddSelectedEmployeeToTeamMememberList()
        {
            if (!TeamChangeAllowed())
            {
                return CommandResult.Cancelled;
            }
            if (SelectedEmployee == null)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NoEmployeesSelected);
                return CommandResult.Cancelled;
            }
            if (_EmployeeList.Count == 0)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NoEmployeesAvailable);
                return CommandResult.Cancelled;
            }
            // The cap is checked with >=, so a member list already at or past the limit, such as
            // a replaced EmployeeTeamMemberList, refuses further adds. The one slot freed by a
            // single removal lets exactly one more add through.
            if (_EmployeeTeamMemberList.Count >= 32)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.MaxTeamMembersReached);
                return CommandResult.Cancelled;
            }

			if( SelectedEmployee != null )
			{
				// Members are inserted at index 0, so the newest pick shows first; the employee is
				// moved, never copied, so an employee is in at most one of the two lists after
				// this call.
				_EmployeeTeamMemberList.Insert(0, SelectedEmployee);
				_EmployeeList.Remove(SelectedEmployee);
				// Both lists are re-rendered after the move, so the picker and the team grid show
				// the same split of employees.
				_EmployeeList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();
				_EmployeeTeamMemberList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();
                // The selection is cleared so a second Add press reports NoEmployeesSelected
                // instead of moving the same employee again.
                SelectedEmployee = null;
			}

			return CommandResult.Success;
		}

		/// <summary>
		/// Add all team members to the team member absence count display
		/// </summary>
		public virtual CommandResult AddAllEmployeesToTeamMemberList()
		{
            if (!TeamChangeAllowed())
            {
                return CommandResult.Cancelled;
            }

			if (_EmployeeList.Count == 0)
			{
				OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NoEmployeesAvailable);
				return CommandResult.Cancelled;
			}

            if (_EmployeeTeamMemberList.Count + _EmployeeList.Count > 32)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.MaxTeamMembersReached);
                return CommandResult.Cancelled;
            }

            // Each entry goes to index 0, so the employees land in the team list in reverse of
            // their picker order. For picker order A, B, C, the team list reads C, B, A ahead of
            // any earlier members.
            foreach (EmployeeInfo eInfo in _EmployeeList)
            {
                _EmployeeTeamMemberList.Insert(0, eInfo);
            }
			
			// The picker is emptied only after the loop, because clearing a collection while
			// enumerating it would break the foreach.
			_EmployeeList.Clear();
			_EmployeeTeamMemberList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();
			_EmployeeList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();
            SelectedEmployee = null;

			return CommandResult.Success;
		}

		/// <summary>
		/// Remove the currenlty selected employee to the team member absence count display
		/// </summary>
		public virtual CommandResult RemoveSelectedEmployeeFromTeamMememberList()
		{
            if (!TeamChangeAllowed())
            {
                return CommandResult.Cancelled;
            }

            if (SelectedEmployeeToRemove == null)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NoEmployeeToRemove);
                return CommandResult.Cancelled;
            }
            if (_EmployeeTeamMemberList.Count == 0)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NoTeamMembers);
                return CommandResult.Cancelled;
            }

            // The check owner passed to the three-argument constructor can never be removed;
            // CheckTeamEmployee is null with the other constructors, so there this rule does not
            // apply.
            if (CheckTeamEmployee != null)
            {
                // EmployeeID is cast to Int64 so Equals compares like types; boxed integers of
                // different types never compare equal.
                if( SelectedEmployeeToRemove.EmployeeId.Equals((Int64)CheckTeamEmployee.EmployeeID))
                {
                    OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.CanNotRemoveCheckOwnerFromTeamService);
                    return CommandResult.Cancelled;
                }
            }

            if (SelectedEmployeeToRemove != null)
            {
            // The removed employee goes back to the top of the picker, so the most recent removal
            // is the first row shown.
            _EmployeeList.Insert(0, SelectedEmployeeToRemove);
                _EmployeeTeamMemberList.Remove(SelectedEmployeeToRemove);
                _EmployeeList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();
                _EmployeeTeamMemberList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();
                // Clearing the removal selection means a repeated Remove press reports
                // NoEmployeeToRemove instead of acting on a stale row.
                SelectedEmployeeToRemove = null;
            }

			return CommandResult.Success;
		}

        /// <summary>
        /// Toggle button - to set or reset the Allowed Access property for an Open Till.
        /// </summary>
        /// <returns></returns>
        virtual public CommandResult AllowAllClicked()
        {
            // The flag is flipped before the call, so a failed AllowAllUsers leaves it already
            // toggled while the till keeps its old setting.
            IsActiveOpenTillAllowAllUsersSet = !IsActiveOpenTillAllowAllUsersSet;
            TillReceptacle activeOpenTill = new TillReceptacle(OpsContext.OpsProcessor, OpsText.ETitlesIds.AddRemoveEmployees);
            // Workstation assignment is not required here, so the toggle is not refused with
            // "transaction not authorized at that workstation".
            activeOpenTill.OpParameters.RequireWorkstationAssignment = false; // Bypass the Error 1200: Transaction not authorized at that workstation
            // An operator must be assigned to the till only when an operator is active and that
            // operator lacks assigned-receptacle access.
            activeOpenTill.OpParameters.RequireOperatorToBeAssigned = OpsContext.OpsProcessor.EmplSession.OperatorActive && !OpsContext.OpsProcessor.EmplSession.Operator.AllowAssignedReceptacleAccess;
            var result = activeOpenTill.AllowAllUsers(IsActiveOpenTillAllowAllUsersSet, ReceptacleDetail);
            // The dialog closes only on success; on failure it stays open and the result is handed
            // back to the caller.
            if (result.IsSuccess)
            {
                OpsContext.OpsProcessor.EndStatusPopup(null);
                Success = true;
                CloseCurrentRequest();
            }
            return result;
        }

		/// <summary>
		/// Remove all team members to the team member absence count display
		/// </summary>
		public virtual CommandResult RemoveAllEmployeesFromTeamMememberList()
		{
            if (!TeamChangeAllowed())
            {
                return CommandResult.Cancelled;
            }

			if (_EmployeeTeamMemberList.Count == 0)
			{
				OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.NoTeamMembersToRemove);
				return CommandResult.Cancelled;
			}

            // Members return to the top of the picker in reverse order, as in AddAll; the team
            // list is cleared only after the loop ends. The check owner stays in the team.
            EmployeeInfo checkOwner = null;
            foreach (EmployeeInfo eInfo in _EmployeeTeamMemberList)
            {
                if (CheckTeamEmployee != null && eInfo.EmployeeId.Equals((Int64)CheckTeamEmployee.EmployeeID))
                {
                    checkOwner = eInfo;
                    continue;
                }
                _EmployeeList.Insert(0, eInfo);
            }

			_EmployeeTeamMemberList.Clear();
            if (checkOwner != null)
            {
                _EmployeeTeamMemberList.Insert(0, checkOwner);
            }
			_EmployeeTeamMemberList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();
			_EmployeeList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();
			// Only SelectedEmployee is cleared; SelectedEmployeeToRemove can still hold an
			// employee that now sits in the picker.
			SelectedEmployee = null;

			return CommandResult.Success;
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The currently selected EmployeeInfo
		/// </summary>
		public EmployeeInfo SelectedEmployee { get; set; }

        public EmployeeInfo SelectedEmployeeToRemove { get; set; }

		/// <summary>
		/// List of employees that can be team members
		/// </summary>
		public EmployeeInfoList EmployeeList
		{
			get
			{
				return _EmployeeList;
			}
			set
			{
				// OnPropertyChanged is raised even when the same list is set again, so the UI
				// always refreshes from the setter.
				if (_EmployeeList != value)
				{
					_EmployeeList = value;
				}

				OnPropertyChanged("EmployeeList");
			}		}

        public bool ShowRemoveAllButton { get; set; }
        public bool ShowAddAllButton { get; set; }
        public bool ShowAllowAllButton { get; set; }
        /// <summary>
        /// Read by InterchangeLabelDisplayButtonAllowAll to pick between the "allow" and "unallow"
        /// text on the Allow All button.
        /// </summary>
        internal bool IsActiveOpenTillAllowAllUsersSet { get; set; }
        public bool ShowNextButton { get; set; }
        public bool ShowPrevButton { get; set; }
		public bool ShowFingerPrintRead { get; set; }
        public Elmetor.CashManagement.CGwReceptacleDetail ReceptacleDetail { get; set; }

        /// <summary>
        /// EmployeeNumberHeader
        /// </summary>
        public String EmployeeNumberHeader { get { return _EmployeeNumberHeader.GetString(LanguageId); } }

        /// <summary>
        /// LastNameHeader
        /// </summary>
        public String LastNameHeader { get { return _LastNameHeader.GetString(LanguageId); } }

        /// <summary>
        /// FirstNameHeader
        /// </summary>
        public String FirstNameHeader { get { return _FirstNameHeader.GetString(LanguageId); } }

        /// <summary>
        /// RevCtrHeader
        /// </summary>
        public String RevCtrHeader { get { return _RevCtrHeader.GetString(LanguageId); } }

        /// <summary>
        /// Edit
        /// </summary>
        public String Edit { get { return _Edit.GetString(LanguageId); } }

        /// <summary>
        /// Clear
        /// </summary>
        public String Clear { get { return _Clear.GetString(LanguageId); } }

        /// <summary>
        /// Filter
        /// </summary>
        public String Filter { get { return _Filter.GetString(LanguageId); } }

        /// <summary>
        /// TotalEmployees
        /// </summary>
        public String TotalEmployeesLabel { get { return _TotalEmployeesLabel.GetString(LanguageId); } }

        /// <summary>
        /// DisplayedEmployees
        /// </summary>
        public String DisplayedLabel { get { return _DisplayedLabel.GetString(LanguageId); } }

        public String SelectedControls { get; set; }

        public String TeamNameLabel { get { return _AddedEmployeesLabel; } }

        public String Add { get { return _Add.GetString(LanguageId); } }

        public String AddAll { get { return _AddAll.GetString(LanguageId); } }

        public String AllowAll { get { return _AllowAll.GetString(LanguageId); } }

        public String RemoveAll { get { return _RemoveAll.GetString(LanguageId); } }

        public String Remove { get { return _Remove.GetString(LanguageId); } }

        public String Save { get { return _Save.GetString(LanguageId); } }

        public String Cancel { get { return _Cancel.GetString(LanguageId); } }

        /// <summary>
		/// Collection of employees that have been chosen to cover the absent employees
		/// </summary>
		public EmployeeInfoList EmployeeTeamMemberList
		{
			get
			{
				return _EmployeeTeamMemberList;
			}
			set
			{
				_EmployeeTeamMemberList = value;
				OnPropertyChanged("EmployeeTeamMemberList");
			}
		}

        /// <summary>
        /// List of strings used to display the team members on the web UI
        /// </summary>
        public List<DataGridRow> EmployeeTeamMemberDataGridList
        {
            get
            {
                // A new row list is built on every get, so it always reflects the current team
                // list rather than a cached copy.
                List<DataGridRow> dataGridCollection = new List<DataGridRow>();

                foreach (EmployeeInfo eInfo in EmployeeTeamMemberList)
                {
                    DataGridRow dataGridRow = new DataGridRow();
                    // The row id is the employee id as text; DataGridRowSelected matches against
                    // this same string form.
                    dataGridRow.id = eInfo.EmployeeId.ToString();
                    dataGridRow.columns.Add(eInfo.EmployeeNumber);
                    dataGridRow.columns.Add(eInfo.LastName);
                    dataGridRow.columns.Add(eInfo.FirstName);

                    dataGridCollection.Add(dataGridRow);
                }
                return dataGridCollection;
            }
        }

        /// <summary>
        /// List of strings used to display the employees on the web UI
        /// </summary>
        public List<DataGridRow> EmployeeDataGridList
        {
            get
            {
                List<DataGridRow> dataGridCollection = new List<DataGridRow>();

                foreach (EmployeeInfo eInfo in EmployeeList)
                {
                    DataGridRow dataGridRow = new DataGridRow();
                    dataGridRow.id = eInfo.EmployeeId.ToString();
                    dataGridRow.columns.Add(eInfo.EmployeeNumber);
                    dataGridRow.columns.Add(eInfo.LastName);
                    dataGridRow.columns.Add(eInfo.FirstName);

                    dataGridCollection.Add(dataGridRow);
                }
                return dataGridCollection;
            }
        }

        #endregion

        #region Private/protected Methods

        protected virtual void InitTranslatableContent()
        {
            TranslatableTitle = new PosCore.Text.TransTextString(OpsText.ESelectEmployeeIds.Title, _TranslatedText);
            // Every header and button text is a translatable string read with the current
            // LanguageId on each get, so a language change shows on the next read.
            _EmployeeNumberHeader = new PosCore.Text.TransTextString(OpsText.ESelectEmployeeIds.EmployeeNumberHeader, _TranslatedText);
            _LastNameHeader = new PosCore.Text.TransTextString(OpsText.ESelectEmployeeIds.LastNameHeader, _TranslatedText);
            _FirstNameHeader = new PosCore.Text.TransTextString(OpsText.ESelectEmployeeIds.FirstNameHeader, _TranslatedText);
            _RevCtrHeader = new PosCore.Text.TransTextString(OpsText.ESelectEmployeeIds.RevCtrHeader, _TranslatedText);
            _Edit = new PosCore.Text.TransTextString(OpsText.EPMCTEXTIds.Edit, _TranslatedText);
            _Clear = new PosCore.Text.TransTextString(OpsText.EPMCTEXTIds.Clear, _TranslatedText);
            _Filter = new PosCore.Text.TransTextString(OpsText.EPMCTEXTIds.Filter, _TranslatedText);
            _TotalEmployeesLabel = new PosCore.Text.TransTextString(OpsText.ESelectEmployeeIds.TotalEmployeesLabel, _TranslatedText);
            _DisplayedLabel = new PosCore.Text.TransTextString(OpsText.ESelectEmployeeIds.TotalEmployeesDisplayed, _TranslatedText);
            _TeamNameLabel = new PosCore.Text.TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.TeamNameLabel, _TranslatedText);
            _Add = new PosCore.Text.TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.Add, _TranslatedText);
            _AddAll = new PosCore.Text.TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.AddAll, _TranslatedText);
            _AllowAll = new PosCore.Text.TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.AllowAllAllow, _TranslatedText);
            _Remove = new PosCore.Text.TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.Remove, _TranslatedText);
            _RemoveAll = new PosCore.Text.TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.RemoveAll, _TranslatedText);
            _Save = new PosCore.Text.TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.Save, _TranslatedText);
            _Cancel = new PosCore.Text.TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.Cancel, _TranslatedText);
        }

        /// <summary>
        /// Toggle the label and the text displayed on the allow all button.
        /// </summary>
        internal void InterchangeLabelDisplayButtonAllowAll()
        {
            if (IsActiveOpenTillAllowAllUsersSet)
            {
                // The button offers the opposite of the current state: "unallow" while all users
                // are allowed, "allow" otherwise.
                _AllowAll = new PosCore.Text.TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.AllowAllUnallow, _TranslatedText);
                return;
            }
            _AllowAll = new PosCore.Text.TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.AllowAllAllow, _TranslatedText);
        }

        /// <summary>
		/// Handler for OK button
		/// </summary>
		/// <returns>true if the OK button should do the normal thing, and close the dialog</returns>
		virtual protected bool OnOk()
		{
			return true;
		}

		/// <summary>
		/// Handler for Cancel button
		/// </summary>
		/// <returns>true if the Cancel button should do the normal thing, and close the dialog</returns>
		virtual protected bool OnCancel()
		{
			return true;
		}

		#endregion

		#region ICommandProcessor Members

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

		protected virtual CommandResult OnProcessCommand(OpsCommand command)
		{
			// Timer commands do not raise ProcessingCommand, so periodic ticks do not trigger a UI
			// refresh.
			if (command.Command != OpsCommandType.Timer)
			{
				OnPropertyChanged("ProcessingCommand");
			}

			if (m_KeyboardBuffer != null && m_KeyboardBuffer.IsKeyboardCommand(command, true))
			{
				m_KeyboardBuffer.ProcessCommand(command);
                // When a filter box has focus, the buffer is rebuilt from that filter's current
                // text plus the new character, so typing extends the filter value instead of
                // replacing it.
                if (command.Command == OpsCommandType.AsciiData && SelectedControls != null)
                {
                    if (this.SelectedControls == "FirstName")
                    {
                        if (EmployeeList != null && EmployeeList.Filter != null)
                        {
                            m_KeyboardBuffer.Reset();
                            m_KeyboardBuffer.Add(EmployeeList.Filter.FirstName + command.Text);
                        }
                    }
                    else if (SelectedControls == "LastName")
                    {
                        if (EmployeeList != null && EmployeeList.Filter != null)
                        {
                            m_KeyboardBuffer.Reset();
                            m_KeyboardBuffer.Add(EmployeeList.Filter.LastName + command.Text);
                        }
                    }
                }
				// Keyboard commands end here with Success; none of the dialog handling below runs
				// for them.
				EntryArea = m_KeyboardBuffer.DisplayedText;
				OnPropertyChanged("EntryArea");
				return CommandResult.Success;
			}

			// We don't want mag cards to be handled through the default Ops mechanism
			if (command.Command == OpsCommandType.MagCard)
			{
				return CommandResult.Success;
			}

			if (command.Command == OpsCommandType.DialogOk)
			{
                // Saving an empty team asks for confirmation first; answering no keeps the dialog
                // open.
                if (_EmployeeTeamMemberList.Count == 0)
                {
                    if (!OpsContext.OpsProcessor.AskQuestion(SaveWithNoEmployeesPromptID))
                        return CommandResult.Success;
                }
			    
                // OkToClose runs after the empty-team prompt, so a confirmed empty save can still
                // be stopped there.
                if (!OkToClose())
                {
                    return CommandResult.Success;
                }

				OpsContext.OpsProcessor.EndStatusPopup(null);
				if (OnOk())
				{
					// Success is set only when OnOk returns true; an override returning false
					// keeps the dialog open.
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
                bool selected = false;
                if (command.Arguments != null)
                {
                    // The picker list is searched first, so an id present in both lists selects it
                    // for adding; the team list is searched only on no match.
                    foreach (EmployeeInfo employee in this.EmployeeList)
                    {
                        if (employee.EmployeeId.ToString() == command.Arguments)
                        {
                            // Add and remove selections are kept exclusive, so one grid click sets
                            // one and clears the other.
                            this.SelectedEmployee = employee;
                            this.SelectedEmployeeToRemove = null;
                            selected = true;
                            break;
                        }
                    }

                    if (!selected)
                    {
                        foreach (EmployeeInfo team in this.EmployeeTeamMemberList)
                        {
                            if (team.EmployeeId.ToString() == command.Arguments)
                            {
                                this.SelectedEmployeeToRemove = team;
                                this.SelectedEmployee = null;
                                break;
                            }
                        }
                    }
                }
            }
			else if (command.Command == OpsCommandType.ClearKey || command.Command == OpsCommandType.LocalActivity)
			{
                // Ignore
			}
			else
			{
				// With a keyboard buffer, unhandled commands go to the common handler; without
				// one, any non-timer command is re-queued for the processor and this dialog
				// closes.
				if (m_KeyboardBuffer != null)
				{
					HandleCommonCommands(command);
				}
                else if (command.Command != OpsCommandType.Timer)
				{
					OpsContext.OpsProcessor.QueueCommand(command);
					CloseCurrentRequest();
				}
			}

			return CommandResult.Success;
		}

		#endregion

	}
}
