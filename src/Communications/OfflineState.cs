using SimphonyUtilities.Common;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.LES.MWS.Utils;

namespace Elmetor.Ops.Communications
{
	/// <summary>
	/// Implementation of the off-line capability in Simphony2.
	/// </summary>
    class OfflineState
    {
        /// <summary>
        /// Read once per process. When set, it permits a silent offline switch even when prompting
        /// is configured.
        /// </summary>
        private static bool m_SilentOfflineLoad = AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.SILENT_OFFLINE_LOAD, false);

		/// <summary>
		/// Values that represent States.
		/// </summary>
		public enum State
        {
            /// <summary>
            /// An enum constant representing the online option.
            /// </summary>
            Online,
            OfflineOperations,
            OfflineWithoutPermission,
        }

        /// <summary>
        /// Defaults to Online, the first enum value.
        /// </summary>
        private State m_State;
        private OpsProcessor OP;
        private const int NagFrequency = 5;
        /// <summary>
        /// Starts full, so the first qualifying nag prompts immediately.
        /// </summary>
        private int NagMessageCounter = NagFrequency;

        public OfflineState(OpsProcessor op)
        {
            OP = op;
        }


		/// <summary>
		/// Queries if a new operation is allowed.
		/// </summary>
		/// <param name="ch">The ch.</param>
		/// <returns>
		/// CommandResult.Success if it succeeds, else CommandResult.
		/// </returns>
		public CommandResult IsNewOperationAllowed(CommandHandlerBase ch)
        {
            // Online with a live connection, or offline operations, are allowed. Unpermitted
            // offline returns online once the connection is back.
            switch (m_State)
            {
                case State.Online:
                    if (IsConnected())
                        return CommandResult.Success;
                    return TryToGoOffline(ch);
                case State.OfflineOperations:
                    return CommandResult.Success;
                case State.OfflineWithoutPermission:
                    if (! IsConnected())
                        return TryToGoOffline(ch);
                    return GoOnline();
            }
            // Reached only for an undefined enum value.
            return new CommandResult(OpsText.EErrorIds.badState);
        }

		/// <summary>
		/// Gets a value indicating whether this object is online.
		/// </summary>
		/// <value>
		/// true if this object is online, false if not.
		/// </value>
        public bool IsOnline
        {
            get { return m_State == State.Online; }
        }

		/// <summary>
		/// Gets a value indicating whether this object is offline state.
		/// </summary>
		/// <value>
		/// true if this object is offline state, false if not.
		/// </value>
        public bool IsOfflineState
        {
            get { return m_State == State.OfflineOperations || m_State == State.OfflineWithoutPermission; }
        }

		/// <summary>
		/// Gets a value indicating whether this object is offline operations.
		/// </summary>
		/// <value>
		/// true if this object is offline operations, false if not.
		/// </value>
        public bool IsOfflineOperations
        {
            get { return m_State == State.OfflineOperations; }
        }

		/// <summary>
		/// Gets a value indicating whether the offline is allowed.
		/// </summary>
		/// <value>
		/// true if offline is allowed, false if not.
		/// </value>
        public bool OfflineIsAllowed
        {
            get { return OP.UwsDef.AllowOffline; }
        }

		/// <summary>
		/// Gets a value indicating whether the offline allowed without prompt.
		/// </summary>
		/// <value>
		/// true if offline allowed without prompt, false if not.
		/// </value>
        public bool OfflineAllowedWithoutPrompt
        {
            get
            {
                if (!OfflineIsAllowed)
                    return false;
                return OP.UwsDef.NoPromptOffline;
            }
        }

		/// <summary>
		/// Query if this object is connected.
		/// </summary>
		/// <returns>
		/// true if connected, false if not.
		/// </returns>
        public bool IsConnected()
        {
            return OP.CommState.IsConnected();
        }

		/// <summary>
		/// Attempts to go offline without prompting.
		/// </summary>
		/// <returns>
		/// true if it succeeds, false if it fails.
		/// </returns>
        public bool TryToGoOfflineWithoutPrompting()
        {
            if ( ! OfflineIsAllowed )
                return false;
			// The silent-load setting overrides the prompt requirement, but only when offline is
			// allowed at all.
			if (!OfflineAllowedWithoutPrompt && !m_SilentOfflineLoad)
                return false;
            m_State = State.OfflineOperations;
            return true;
        }

		/// <summary>
		/// Go offline without permission.
		/// </summary>
        public void GoOfflineWithoutPermission()
        {
            // Never downgrades a permitted offline state to unpermitted.
            if (m_State == State.Online)
                m_State = State.OfflineWithoutPermission;
        }

		/// <summary>
		/// Attempts to go offline.
		/// </summary>
		/// <param name="ch">The ch.</param>
		/// <returns>
		/// The current CommandResult.
		/// </returns>
        private CommandResult TryToGoOffline(CommandHandlerBase ch)
        {
            // CAPS Offline if this UwsDef/PosControl setting to OFFLINE_OK
            if ( ! OfflineIsAllowed )
                return new CommandResult(OpsText.EErrorIds.offlineNotAllowed);
                // failed remote gateway request within payment module, we'll do Approve/Decline only 

            // CAPS Offline if OFFLINE_NOPROMPT==TRUE then we can go off line without asking
            if (OfflineAllowedWithoutPrompt)
            {
                m_State = State.OfflineOperations;
                return CommandResult.Success;
            }

            // CAPS Offline if OFFLINE_NOPROMPT==FALSE. We need to promt for
            // permission to go off line.
            if (!OP.AskQuestion(OpsText.EConfirmIds.confirmGoOffline))
                return CommandResult.Cancelled;
            return GetPermissionAndGoOffline();
        }
		/// <summary>
		/// Get Permission to go offline without prompting.
		/// </summary>
		/// <returns>
		/// The current CommandResult.
		/// </returns>
		public CommandResult GetPermissionAndGoOffline()
        {
            // Without a signed-in employee, the group index is 0 and a password is forced.
            DbKey.EmployeeID authorizingEmployeeID;

            // CAPS Offline if signed in Use current employee 
            // Force password check, agnostic of sign in method
            int op_pclsIndex = 0;
            bool forcePassword = true;
            if (OP.EmplSession.EmployeeSignedIn)
            {
                op_pclsIndex = OP.TransactionState.EmployeeSession.Employee.EmplGroup;
                forcePassword = false;
            }

            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.GoOffline,
                       OpsText.EAuthorizationIds.gatewayGoOffline, op_pclsIndex, null, forcePassword, out authorizingEmployeeID))
                return CommandResult.Cancelled;
            // The counter is primed so that the first nag after reconnecting prompts at once.
            m_State = State.OfflineOperations;
            PrimeNagMessageCounter();
            return CommandResult.Success;
        }

		/// <summary>
		/// Gets a permission and go online.
		/// </summary>
		/// <param name="rolePriv">The role priv.</param>
		/// <returns>
		/// The current CommandResult.
		/// </returns>
        public CommandResult GetPermissionAndGoOnline(DbRolePrivilegeSet rolePriv)
        {
            // CAPS Offline if signed in Use current employee 
            // CAPS Offline if not signed in, ask for password and autosignin.
            // Force password check, agnostic of sign in method
            DbKey.EmployeeID authorizingEmployeeID;
            int op_pclsIndex = 0;
            bool forcePassword = true;
            if (OP.EmplSession.EmployeeSignedIn)
            {
                op_pclsIndex = OP.TransactionState.EmployeeSession.Employee.EmplGroup;
                forcePassword = false;
            }

            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.GoOnline,
                       OpsText.EAuthorizationIds.gatewayGoOnline, op_pclsIndex, rolePriv, forcePassword, out authorizingEmployeeID))
                return CommandResult.Cancelled;

            return OP.OfflineState.GoOnline();
        }

		/// <summary>
		/// Ping caps totals posting.
		/// </summary>
		/// <returns>
		/// true if it succeeds, false if it fails.
		/// </returns>
        private bool PingCAPSTotalsPosting()
        {
            AppOfflineInfo appOffline = new AppOfflineInfo(OP);
            return OP.PostingInterface.PingCAPSTotalsPosting(appOffline);
        }

		/// <summary>
		/// Goes the online.
		/// </summary>
		/// <returns>
		/// The current CommandResult.
		/// </returns>
        public CommandResult GoOnline()
        {

            if ( ! OP.OfflineState.IsConnected())
                return new CommandResult(OpsText.EErrorIds.networkProblem);

            // The state is set to Online before the ping, and a failed ping restores the
            // previous state while reporting networkProblem.
            State previousState = m_State;
            m_State = State.Online;

			if (!PingCAPSTotalsPosting())
            {
                m_State = previousState;
                return new CommandResult(OpsText.EErrorIds.networkProblem);
            }
            // This call and the refreshes below run only when the posting ping succeeds.
            OP.CheckAuthentication(true);

            // when Ping DB or ping Gateway success, try to load menu item availability;
            if (!OP.IsMenuItemStatusDownloadedFromCAPS)
                Elmetor.Ops.MenuItemAvailabilityFunctions.GetUpdatedMenuItemStatusfromCAPS(OP);
            //! Guest Facing Order Entry and KDS Reconciliation
            OP.ReloadKitchenTheme();

            return CommandResult.Success;
        }
		/// <summary>
		/// Prompt for online.
		/// </summary>
		/// <param name="rolePriv">The role priv.</param>
        public void PromptForOnline(DbRolePrivilegeSet rolePriv)
        {
            if (IsOnline)
                return;
            if (!IsConnected())
                return;
            //
            // -- Check Transaction Active--
            // 
            if (OP.CheckSession.GuestCheck.CheckTransactionIsActive)
                return;

            // With auto-online enabled, the terminal goes online without asking.
            if (!OP.TransactionState.UwsDef.DisableAutoOnline)
            {
                GoOnline();                
                return;
            }

            if (OP.EmplSession.EmployeeSignedIn && OP.EmplSession.Employee.DisableOnlinePrompt)
                return;

            // CAPS Online IF go online UwsDef = TRUE Try to go online.
            if (!OP.AskQuestion(OpsText.EConfirmIds.confirmGoOnline))
                return;
            // The result is ignored. A cancelled authorization leaves the state offline.
            GetPermissionAndGoOnline(rolePriv);
        }

		/// <summary>
		/// Attempts to go online silently.
		/// </summary>
		/// <param name="ch">The ch.</param>
        public void TryToGoOnlineSilently(CommandHandlerBase ch)
        {
            if (IsOnline)
                return;
            if (!IsConnected())
                return;

            //
            // -- Check Transaction Active--
            // 
            if (ch.OP.CheckSession.GuestCheck.CheckTransactionIsActive)
                return;
            
            // When auto-online is disabled this method does nothing, and the prompting path
            // handles it instead.
            if (!ch.OP.TransactionState.UwsDef.DisableAutoOnline)
            {
                GoOnline();
                return;
            }
        }

		/// <summary>
		/// Resets the nag message counter.
		/// </summary>
        public void ResetNagMessageCounter()
        {
            NagMessageCounter = 0;
        }

		/// <summary>
		/// Prime nag message counter.
		/// </summary>
        public void PrimeNagMessageCounter()
        {
            NagMessageCounter = NagFrequency;
        }

		/// <summary>
		/// Do nag message.
		/// </summary>
		/// <param name="ch">The ch.</param>
        public void DoNagMessage(CommandHandlerBase ch)
        {
            // Resetting while online makes the first nag after a drop prompt immediately.
            if (IsOnline)
            {
                PrimeNagMessageCounter();
                return;
            }
            if (!IsConnected())
            {
                return;
            }
          
            // we don't want to give online notification if the employee 
            // dispatched an Operators balance.            
            if (ch.CS.TransState.EmployeeSession.OperatorActive)
            {
                if (ch.CS.TransState.EmployeeSession.Operator.PopUp)
                    return;
            }
            // With a frequency of 5, a prompt is shown on every fifth qualifying call and silent
            // attempts happen between them.
            if( ++NagMessageCounter >= NagFrequency)
            {
                ResetNagMessageCounter();
                PromptForOnline(null);
                return;
            }
            TryToGoOnlineSilently(ch);
        }
    }
}
