/*
 * Signs an employee in at the workstation. RunCommand calls DoCommand, which gets an ID number
 * from a card, fingerprint, keyed entry or prompt, then loads the employee, class, labor clock-in
 * state and role privileges. When online it checks for pending termination and single sign-in
 * through the posting interface. It then picks and validates the revenue center, operator and
 * cashier, sets the language and switches the workstation's definitions if needed. It fills the
 * employee session, raises the sign-in events and may show a hold-and-fire warning. The helpers
 * read and write the shared OP/CS session objects, so the order of the steps in DoCommand matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Elmetor.LES.MWS.Utils;
using Elmetor.LES.EGateway;
using Elmetor.Ops.PMC.Support.Network;
using Elmetor.Ops.Posting;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Transaction;
using Elmetor.TotalsPosting;

using LaborSupport = Elmetor.Ops.Operations.LaborSupport;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Command handler for sign-in; AllowedWithNoEmployee and AllowedWithNoTransaction both return
    /// true so the command can run on an idle workstation.
    /// </summary>
    internal class SignIn : CommandHandlerBase
    {
        /// <summary>
        /// Set in DoCommand to true when the labor clock-in state carries a nonzero job code.
        /// </summary>
        private bool mClockedInAndOnline = false;
        /// <summary>
        /// Revenue center from the employee's labor clock-in state, or 0 when there is none;
        /// ClockInRvcMismatch compares it against the sign-in RVC's object number.
        /// </summary>
        private long mClockedInRvc = 0;
        private LangID mlangID;
        /// <summary>
        /// Static, so every SignIn instance shares the right-to-left flag last computed from the
        /// signed-in employee's language.
        /// </summary>
        internal static bool mRtl;
        internal static bool mHasNativeNumerals;
        private const int USE_WORKSTATION_RVC = 1;
        private const int USE_EMPLOYEE_RVC = 2;

        /// <summary>
        /// Static and shared by all instances: CompareThresholdExceedHoldTime adds check numbers as
        /// strings without duplicates, and DoCommand joins them into the hold-time message and then
        /// clears the list.
        /// </summary>
        public static List<string> NotifyExceedigThreasholdtime = new List<string>();

        protected override bool AllowedWithNoEmployee() { return true; }

        protected override bool AllowedWithNoTransaction() { return true; }

        /// <summary>
        /// Earliest time the next hold-and-fire warning may be shown. As an auto-property it starts
        /// at DateTime.MinValue, so the first sign-in always passes the time test in DoCommand.
        /// </summary>
        public static DateTime NextNotification { get; set; }

        public bool MagCardUsedForEntry { get; set; }

        public bool FingerPrintUsedForEntry { get; set; }
        protected int RvcIndex { get; set; }

        /// <summary>
        /// With follow-me or suspend/resume on, any open check is suspended or the current employee
        /// is signed out first, and a failure there becomes Cancelled. Otherwise sign-in needs no
        /// employee signed in and no transaction begun.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            CommandResult result = CommandResult.Success;

            if (CS.RvcParm.General.EnableFollowMe || 
                CS.RvcParm.General.EnableSuspendResume)
            {
                result = SuspendCheck();

                if (result.IsFailed)
                {
                    result = CommandResult.Cancelled;
                }
            }
            else
            {
                result = TestState(TestNoEmployeeSignedIn | TestTransNotBegun);
            }

            return result;
        }

        /// <summary>
        /// Wraps DoCommand with logging. On any failed result it clears the session employee, so a
        /// half-finished sign-in does not leave an employee in the session.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            OP.DeviceManager.IsDellTablet();
            CLogger logger = new CLogger("Sign In");

            CommandResult result = DoCommand(logger);
            if (result.IsFailed)
            {
                OP.EmplSession.Employee = null;
            }
            logger.End(result);
            OP.ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(true);

            return result;
        }

        /// <summary>
        /// Runs the whole sign-in. Each step returns early on failure, and session fields are
        /// filled in the order later steps read them: employee, class, privileges, operator,
        /// cashier, language, then the rest of the session.
        /// </summary>
        protected CommandResult DoCommand(CLogger logger)
        {
            // Starts a detail timer that is stopped near the end of the success path.
            int stopWatchId = StopWatch.GetInstance().DtlTimingStart("SignIn.RunCommand");

            // UserWait/EndUserWait bracket time spent waiting on the operator, so it is logged
            // apart from processing time.
            logger.UserWait();
            CommandResult result = GetSignInId(out long idNumber);
            logger.EndUserWait();

            if (result.IsFailed)
            {
                return result;
            }

            // With alternate IDs enabled, the number is first tried as an alternate ID and then as
            // a regular ID number; the failure message differs by mode.
            if (CS.UwsDef.UseAlternateIdForSignIn)
            {
                OP.EmplSession.Employee = DS.ReadEmployeeByAlternateIdNumber((int)idNumber);

                if (OP.EmplSession.Employee == null)
                {
                    OP.EmplSession.Employee = DS.ReadEmployeeByIdNumber(idNumber);
                }
            }
            else
            {
                OP.EmplSession.Employee = DS.ReadEmployeeByIdNumber(idNumber);
            }


            if (OP.EmplSession.Employee == null)
            {
               
                if (CS.UwsDef.UseAlternateIdForSignIn)
                {
                   return new CommandResult(OpsText.EErrorIds.LogonRequestBarcodceInvalid, DS.LastDataStoreResult);
                }
               
                return new CommandResult(OpsText.EErrorIds.UnknownEmployeeIDNumber, DS.LastDataStoreResult);
            }

            // Loads the employee's own class; a job code from the clock-in state may replace it
            // below.
            OP.EmplSession.EmployeeClass = DS.ReadEmployeeClassByID(OP.EmplSession.Employee.EmpClassID);
            if (OP.EmplSession.EmployeeClass == null)
            {
                return new CommandResult(OpsText.EErrorIds.MissingEmployeeClass, DS.LastDataStoreResult);
            }

            bool isClockedIn = false;
            ELMETOR.myLabor.Proxy.Parameters.EmployeeClockInState emplClockInState = null;

            // Asks labor support for the employee's clock-in state; emplClockInState stays null
            // when no state is returned, which gives job code 0 and clock-in RVC 0.
            result = LaborSupport.CheckClockedIn(OP, OP.EmplSession.Employee, out isClockedIn, ref emplClockInState);
            if (result.IsFailed)
            {
                return result;
            }

            OP.EmplSession.ClockedIn = true;
            int jobCode = emplClockInState == null ? 0 : emplClockInState.JobCode;
            mClockedInAndOnline = jobCode != 0;
            mClockedInRvc = emplClockInState == null ? 0 : emplClockInState.RevenueCenter;

            // Privileges are cleared first so the job-role lookup and the fallback below decide
            // them from scratch, never from a previous employee's session.
            OP.EmplSession.RolePrivileges = null;
            
            // A job code from clock-in takes precedence: its role supplies the privileges and its
            // class replaces the employee's class, each only when the ID is nonzero.
            if (jobCode != 0)
            {
                DbJobCode job = DS.ReadJobCodeByNum(jobCode);

                if (job != null && job.RoleID != 0)
                {
                    OP.EmplSession.RolePrivileges = DS.ReadRolePrivilegesByRole(job.RoleID);
                }

                if (job != null && job.EmpClassID != 0)
                {
                    OP.EmplSession.EmployeeClass = DS.ReadEmployeeClassByID(job.EmpClassID);
                }
            }

            // Falls back to the employee's own role privileges when no job role gave any; if that
            // also fails, sign-in is refused.
            if (OP.EmplSession.RolePrivileges == null)
            {
                OP.EmplSession.RolePrivileges = DS.ReadRolePrivilegesByEmployee(OP.EmplSession.Employee.EmployeeID);
            }

            if (OP.EmplSession.RolePrivileges == null)
            {
                return new CommandResult(OpsText.EErrorIds.LoginAttemptFailedPleaseTryAgain, DS.LastDataStoreResult);
            }

           logger.UserWait();
           // Gives the operator a chance to go back online before the online-only checks below,
           // using the privileges just loaded.
           OP.OfflineState.PromptForOnline(OP.EmplSession.RolePrivileges);
           logger.EndUserWait();

           // An employee without the sign-in privilege needs a manager's authorization; declining
           // it cancels the sign-in.
           if (!OP.EmplSession.RolePrivileges.EmplSignIn)
           {
               logger.UserWait();
               EmployeeID managerDbId;
               if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.EmplSignIn, OpsText.EAuthorizationIds.ManagerIDRequired,
                    OP.EmplSession.Employee.EmplGroup, OP.EmplSession.RolePrivileges, false, out managerDbId))
               {
                   return CommandResult.Cancelled;
               }

               logger.EndUserWait();
           }

            AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
           // Pending termination and single sign-in are checked only when online; offline, these
           // checks are skipped.
           if (!offlineInfo.IsOffline)
           {
               PostingInterface post = OP.TransactionState.PostingInterface;

               // Check if the employee is pending termination
               if (!string.IsNullOrEmpty(OP.EmplSession.Employee.PayrollID))
               {
                   CGwQueryPendingTerminationReq pendingTermReq = new CGwQueryPendingTerminationReq();
                   pendingTermReq.mEmployeePayrollId = OP.EmplSession.Employee.PayrollID;

                   CGwQueryPendingTerminationRsp pendingTermRsp = new CGwQueryPendingTerminationRsp();

                   // Only a successful reply that flags pending termination blocks the sign-in; a
                   // failed query lets the sign-in go on.
                   PosCoreResult rslt = post.SendToCheckAndPosting(EMsgTypes.mtQUERY_PENDING_TERMINATION_REQ, pendingTermReq, pendingTermRsp, offlineInfo);
                   
                   if (rslt.IsSuccess && pendingTermRsp.mPendingTermination)
                   {
                       return new CommandResult(OpsText.EErrorIds.EmployeeHasPendingTermination);
                   }
               }

               // Single sign-in keeps one workstation registered per employee: the registered
               // workstation is queried, and this workstation is then recorded as the employee's
               // sign-in location.
               if (OP.EmplSession.RolePrivileges.SingleSignIn)
               {
                   CGwQueryEmployeeSignInidReq emplSignInidReq = new CGwQueryEmployeeSignInidReq();
                   emplSignInidReq.mEmployeeDbId = OP.EmplSession.Employee.EmployeeID.Value;
                   emplSignInidReq.mDontNotify = true;

                   CGwQueryEmployeeSignInidRsp emplSignInidRsp = new CGwQueryEmployeeSignInidRsp();

                   // Unlike the termination query, a failure here stops the sign-in.
                   PosCoreResult rslt = post.SendToCheckAndPosting(EMsgTypes.mtQUERY_EMPLOYEE_SIGNINID_REQ, emplSignInidReq, emplSignInidRsp, offlineInfo);
                   if (rslt.IsFailed)
                   {
                       return new CommandResult(rslt);
                   }

                   bool clientConnected = false;
                   // A workstation ID above 0 means the employee is already registered somewhere;
                   // otherwise the else branch just registers this workstation.
                   if (emplSignInidRsp.mQueryEmpSignInDb_IdWorkStationDbId > 0)
                   {
                       // Already registered at this same workstation: no new record is added and
                       // sign-in continues.
                       if ((int)CS.UwsDef.WorkstationID != emplSignInidRsp.mQueryEmpSignInDb_IdWorkStationDbId)
                       {
                           var client = OP.CheckRepositoryWsSet.GetClient(emplSignInidRsp.mQueryEmpSignInDb_IdWorkStationDbId);
                           // An unknown client counts as not connected, so the employee is
                           // registered here.
                           if (client == null)
                           {
                               clientConnected = false;
                           }
                           else
                           {
                               clientConnected = OP.CheckRepositoryWsSet.GetClient(emplSignInidRsp.mQueryEmpSignInDb_IdWorkStationDbId).Connected;

                               // The employee's previously signed in workstation may have died without signing the employee out.  If we find
                               // the client is connected we're going to check to make sure it is alive.  We will ping it and wait 2 seconds
                               // for a response.  If we don't get one we remove the old sign in record and carry on as if the employee wasn't
                               // found in the workstation.

                               ServiceHostEntry serviceInfo = new ServiceHostEntry
                               {
                                   Url = client.GetCurrentNetCredentials().mstrUrl
                               };

                               if (!NetworkUtils.AppPingClient(this.OpsProcessor, serviceInfo, 2000).Successful)
                               {
                                   CGwRemoveSignInId removeSignInId = new CGwRemoveSignInId();
                                   
                                   removeSignInId.mEmployeeDbId = OP.EmplSession.Employee.EmployeeID.Value;
                                   removeSignInId.mWorkstationDbId = emplSignInidRsp.mQueryEmpSignInDb_IdWorkStationDbId;

                                   CGwRsp removeSignIdRsp = new CGwRsp();

                                   PosCoreResult removeSignInResult = post.SendToCheckAndPosting(EMsgTypes.mtREMOVE_SIGN_IN_ID,
                                                                          removeSignInId, removeSignIdRsp, offlineInfo);
                                   // If the stale sign-in record cannot be removed, the sign-in
                                   // fails with that result instead of registering a second
                                   // location.
                                   if (removeSignInResult.IsFailed)
                                   {
                                       return new CommandResult(removeSignInResult);
                                   }

                                   clientConnected = false;
                               }
                           }

                           // A live connection at the other workstation means the employee really
                           // is signed in there, so sign-in is refused with that workstation's ID.
                           if (clientConnected)
                           {
                               return new CommandResult(OpsText.EErrorIds.EmployeeSignedInAtAnotherTerminal, emplSignInidRsp.mQueryEmpSignInDb_IdWorkStationDbId);
                           }

                           // Records this workstation as the employee's sign-in location after the
                           // old one was found disconnected or stale.
                           CGwRsp addEmplIdSignInRsp = new CGwRsp();
                           CGwAddEmployeeSignInid addEmplIdSignIn = new CGwAddEmployeeSignInid();
                           addEmplIdSignIn.mEmployeeDbId = OP.EmplSession.Employee.EmployeeID.Value;
                           addEmplIdSignIn.mWorkstationDbId = (int)CS.UwsDef.WorkstationID;

                           PosCoreResult addEmplIdResult = post.SendToCheckAndPosting(EMsgTypes.mtADD_EMPLOYEE_SIGNINID, addEmplIdSignIn,
                                                                  addEmplIdSignInRsp, offlineInfo);
                           if (addEmplIdResult.IsFailed)
                           {
                               return new CommandResult(addEmplIdResult);
                           }

                       }
                   }
                   else
                   {
                       CGwRsp addEmplIdSignInRsp = new CGwRsp();
                       CGwAddEmployeeSignInid addEmplIdSignIn = new CGwAddEmployeeSignInid();
                       addEmplIdSignIn.mEmployeeDbId = OP.EmplSession.Employee.EmployeeID.Value;
                       addEmplIdSignIn.mWorkstationDbId = (int)CS.UwsDef.WorkstationID;

                       PosCoreResult addEmplIdResult = post.SendToCheckAndPosting(EMsgTypes.mtADD_EMPLOYEE_SIGNINID, addEmplIdSignIn,
                                                              addEmplIdSignInRsp, offlineInfo);
                       if (addEmplIdResult.IsFailed)
                       {
                           return new CommandResult(addEmplIdResult);
                       }
                   }
               }
           }

            // The workstation's default RVC must be valid because IdentifyRvc starts from it.
            if (!CS.UwsDef.DefaultRevCtrID.Valid)
            {
                return new CommandResult(OpsText.EErrorIds.RvcProblemInvalidDefaultRvcType);
            }

            RevCtrID signInRvcId;
            // IdentifyRvc may prompt for workstation versus employee RVC and runs clock-in and
            // shift updates through VerifyEmployeeRvc.
            result = IdentifyRvc(out signInRvcId);
            if (result.IsFailed)
            {
                return result;
            }

            if (!OP.RvcExistsInDatabase(signInRvcId))
            {
                return new CommandResult(OpsText.EErrorIds.RvcProblemNotFound);
            }

            // Both the existence check and a parameter read are needed; either failing gives
            // RvcProblemNotFound.
            DbRevenueCenterParameter signInRvcDef = DS.ReadRevenueCenterParameter((int)signInRvcId);
            if (signInRvcDef == null)
            {
                return new CommandResult(OpsText.EErrorIds.RvcProblemNotFound);
            }

            // Operator record for this employee in the sign-in RVC; a missing one is allowed only
            // if the RVC permits sign-in with no operator.
            DbOperator optr = DS.ReadOperatorByEmployeeID((int)signInRvcId, OP.EmplSession.Employee.EmployeeID);
            if (optr == null && !signInRvcDef.General.AllowSignInWithNoOperator)
            {
                return new CommandResult(OpsText.EErrorIds.SignInNotAllowedWithoutOperator);
            }

            // Unless the operator overrides class options, the operator's option bits and cash
            // accounting method are taken from the employee class's operator record for that RVC,
            // and a missing class record is an error.
            if (optr != null && !optr.OverrideEmpClassOptions)
            {
                DbEmployeeClassOperator clsOptr = DS.ReadEmployeeClassOperatorByID((int)signInRvcId, OP.EmplSession.EmployeeClass.EmpClassID);
                if (clsOptr == null)
                {
                    return new CommandResult(OpsText.EErrorIds.InvalidOperatorValues,
                        new object[] { OP.EmplSession.EmployeeClass.ObjectNumber, signInRvcDef.ObjectNumber });
                }

                optr.OptionBits = clsOptr.OptionBits;
                optr.CMAccountingMethodID = OP.EmplSession.EmployeeClass.CMAccountingMethodID;
            }

            // Compared against the workstation's current configuration before anything changes, so
            // SwitchWorkstationRvc runs later only when the sign-in RVC differs.
            bool switchingWorkstationRvc = OP.TransactionState.RvcConfig.RevCtrID != signInRvcId;

            // A different home RVC needs the privilege or a manager's authorization, and is saved
            // to the database by SwitchEmployeeRvc.
            if (OP.EmplSession.Employee.RevCtrID != signInRvcId)
            {
                OpsLogger.LogGeneralFlow(() => OP.EmplSession.Employee.LastName + " switching revenue centers");
                result = SwitchEmployeeRvc(OP.EmplSession.Employee, OP.EmplSession.RolePrivileges, signInRvcId, signInRvcDef, optr);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            // An empty DbOperator stands in when there is no operator record, so later reads such
            // as CMAccountingMethodID have an object to read.
            OP.EmplSession.Operator = optr;
            if (OP.EmplSession.Operator == null)
            {
                OP.EmplSession.Operator = new DbOperator();
            }

            DbCashier cashier = null;
            result = GetCashier(logger, OP.EmplSession.Employee, OP.EmplSession.RolePrivileges, signInRvcId, signInRvcDef, optr, out cashier);
            if (result.IsFailed)
            {
                return result;
            }

            // LangID.NotDefined stops the sign-in before the workstation definitions are
            // refreshed.
            mlangID = OP.GetEmployeeLanguage(OP.EmplSession.Employee);
            if (mlangID == LangID.NotDefined)
            {
                return new CommandResult(OpsText.EErrorIds.MissingLanguageDefinition);
            }

            // Right-to-left and native-numeral flags go to the static fields shared by all SignIn
            // instances.
            mRtl = OP.isRtl((int)LangID.FromValue((int)mlangID));
            mHasNativeNumerals = OP.HasNativeNumerals((int)LangID.FromValue((int)mlangID));
            
            // Refreshing definitions comes after the operator, cashier and language steps, so a
            // failure in those steps leaves the workstation on its old RVC.
            if (switchingWorkstationRvc)
            {
                result = SwitchWorkstationRvc(signInRvcId);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            OP.EmplSession.Employee.LangID = mlangID;

            // Preview listeners can veto the sign-in before the session is finished; the same args
            // object is used again after sign-in is done.
            OpsSignInPreviewEventArgs signInPreviewEvent = new OpsSignInPreviewEventArgs(OP.EmplSession.Employee.EmployeeID.Value);
            if (!OP.RaisePreviewEvents(signInPreviewEvent))
                return CommandResult.Cancelled;

            // Sets operator, cashier, training mode and logging on the session; must come before
            // the accounting method and check filter read the operator and privileges.
            SetTheRestOfEmployeeSession(signInRvcId, optr, cashier);
            
            OP.SetCurrentLanguageId(DS, OP.EmplSession.Employee.LangID, CS.UwsDef.LangID);
            
            // Only Post_When_Check_Closes is copied; every other operator method becomes
            // Post_As_Items_Are_Added on the guest check.
            if (OP.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.Post_When_Check_Closes)
            {
                OP.CheckSession.GuestCheck.AccountingMethod = CMAccountingMethod.Post_When_Check_Closes;
            }
            else
            {
                OP.CheckSession.GuestCheck.AccountingMethod = CMAccountingMethod.Post_As_Items_Are_Added;
            }

            // The check list filter is built from the new privileges and RVC, and check summaries
            // are refreshed against it.
            OP.Filter = GetCheckFilter(OP.EmplSession, signInRvcId, CS.UwsDef.WorkstationID);
            OP.SetCheckSummaries(OP.CheckInfoRepository.Checks, OP.CheckInfoRepository.AllChecks, true);

            OP.LastAction = new ActionSignInOrClockInOut(OP.Text, OP.EmplSession.Employee, OpsText.EActionIds.SignInOut);

            // Marks the preview args as the completed event and raises it to the regular
            // listeners.
            signInPreviewEvent.SetEvent();
            OP.RaiseEvents(signInPreviewEvent);

            // Leaves the handler ready to begin a new transaction.
            TransState = ETransState.NewTransInit;

            StopWatch.GetInstance().DtlTimingStop(stopWatchId, "SignIn.RunCommand");

            // Only the first sign-in since the flag was last set may write the power-cycle
            // journal, and only for a role with the power-cycle privilege.
            if (OP.m_FirstSignIn)
            {
                OP.m_FirstSignIn = false;

                if (OP.EmplSession.RolePrivileges != null && OP.EmplSession.RolePrivileges.UwsPowerCycle)
                {
                     OP.Journal.LogPowerCycleJournal();
                }
            }

            DateTime timenow = DateTime.Now;
            // diff is positive while the next notification is still ahead and negative once it has
            // passed.
            var diff = NextNotification - timenow;

            // The time test (W - diff) >= W reduces to diff <= 0. With W = 300: 10 s early, 300 -
            // 10 = 290 fails; 5 s late, 300 + 5 = 305 passes. The RVC must also have hold-and-fire
            // enabled.
            if (OP.DataStore.ReadRevenueCenterParameter(OP.OpsContext.RvcID).General.EnableHoldAndFire && (CS.RvcParm.Confirm.HoldFireWarningTime - diff.TotalSeconds) >= CS.RvcParm.Confirm.HoldFireWarningTime)
            {
                if (CompareThresholdExceedHoldTime())
                {
                    // Joins the check numbers with commas and drops the last comma; the list has
                    // at least one entry whenever CompareThresholdExceedHoldTime returned true.
                    StringBuilder strBuilder = new StringBuilder();
                    foreach (string item in NotifyExceedigThreasholdtime)
                    {
                        strBuilder.Append(item);
                        strBuilder.Append(",");
                    }
                    strBuilder.Remove(strBuilder.Length - 1, 1);
                    this.OpsProcessor.ShowMessage(string.Format(this.OpsProcessor.Text.GetString(OpsText.EPromptsIds.HoldFireHoldtimeExceeded), strBuilder.ToString()));
                    // Clearing the list and pushing NextNotification ahead by the warning time
                    // keeps the message from repeating until that interval has passed.
                    NotifyExceedigThreasholdtime.Clear();
                    NextNotification = System.DateTime.Now.AddSeconds(CS.RvcParm.Confirm.HoldFireWarningTime);
                }
            }

            // Set on every successful sign-in, whether or not the RVC changed.
            OpsProcessor.SwitchedRevenueCenter =true;
            return CommandResult.Success;
        }

        /// <summary>
        /// Maps role privileges to check list filter flags and scopes it to this employee, RVC and
        /// requesting workstation. It is static, so callers outside sign-in can build the same
        /// filter from a session.
        /// </summary>
        internal static CheckListFilter GetCheckFilter(EmployeeSession es, RevCtrID signInRvcId, WorkstationID workstationId)
        {
            CheckListFilter clf = new CheckListFilter();
            clf.mUnassignedChecksAllowed = es.RolePrivileges.AllowUnassignedChecks;
            clf.mNotCurrentEmployee = es.RolePrivileges.PkupOtherEmplChk;
            clf.mNotCurrentEmployeeAFChk = es.RolePrivileges.PickupAutofireChkOtherOper;
            clf.mEmployeeDbId = es.Employee.EmployeeID.Value;
            clf.mCurrentEmployee = es.RolePrivileges.BeginChk;
            clf.mRevCtrDbId = signInRvcId.Value;           // for the signInRvcID
            clf.mRequestingWsDbId = (int)workstationId;

            return clf;
        }

        /// <summary>
        /// Replaces the session operator with a new empty DbOperator when optr is null, stores the
        /// cashier, sets training mode and resets the online nag counter.
        /// </summary>
        private void SetTheRestOfEmployeeSession(RevCtrID signInRvcId, DbOperator optr, DbCashier cashier)
        {
            OP.EmplSession.Operator = new DbOperator();

            if (optr != null)
            {
                OP.EmplSession.Operator = optr;
            }

            OP.EmplSession.Cashier = cashier;

            OP.EmplSession.DetermineEmployeeTrainingMode(DS);

            OpsLogger.LogGeneralFlow(() => $"SignIn  ID={OP.EmplSession.Employee.EmployeeID.ToString()} Obj={OP.EmplSession.Employee.ObjectNumber} {OP.EmplSession.Employee.LastName}");
            TODO.ResetOnlineNagMessageCounter();
        }

        /// <summary>
        /// Picks the cashier by workstation or operator settings, with no prompt, and always
        /// returns Success. With cashier assignment on the workstation, its cashier number is read;
        /// a number of 0 means none. Without it, the operator's cashier ID is used.
        /// </summary>
        private CommandResult GetCashier(CLogger logger, DbEmployee employee, DbRolePrivilegeSet rolePrivileges, RevCtrID signInRvcId
                        , DbRevenueCenterParameter signInRvcDef, DbOperator optr, out DbCashier cashier)
        {
            CommandResult result = CommandResult.Success;
            cashier = null;

            if (CS.UwsDef.AssignCshr)
            {
                if (CS.UwsDef.CashierNumber != 0)
                {
                    cashier = DS.ReadCashierByNum((int)signInRvcId, CS.UwsDef.CashierNumber);

                    // When the workstation's configured cashier number is not found in this RVC,
                    // the workstation assignment is updated with number 0 and no cashier is set.
                    if (cashier == null)
                    {
                        Update.UpdateUwsCashier(OP, 0, CS);
                    }
                }
            }
            else if (optr != null && optr.CashierID != CashierID.NotDefined)
            {
                cashier = DS.ReadCashierByID((int)signInRvcId, optr.CashierID);
            }

            return result;
        }

        /// <summary>
        /// Tries the sources in a fixed order: mag card, fingerprint, text already keyed in, then
        /// an ID prompt. idNumber is 0 unless a source supplies it.
        /// </summary>
        private CommandResult GetSignInId(out long idNumber)
        {
            idNumber = 0;

            AuthenticationRecord authenticationRecord = new AuthenticationRecord();

            // Card and fingerprint input arrive as the initiating command's text and must parse as
            // a number, each with its own error.
            if (MagCardUsedForEntry)
            {
                if (!CF.TryParse(InitiatingCommand.Text, out idNumber))
                {
                    return new CommandResult(OpsText.EErrorIds.InvalidIDNumber);
                }

                authenticationRecord.AuthenticationType = OpsText.EAuthenticationTypeIds.MagCard;
                authenticationRecord.AuthenticationID = idNumber.ToString();
                // Each automatic source records how the employee authenticated; if the
                // workstation's authentication needs are then not met, the result is NoMessage
                // instead of Success.
                OP.m_AuthenticationType.Add(authenticationRecord);

                if (!OP.CheckWorkstationAuthenticationNeeds())
                {
                    return CommandResult.NoMessage;
                }
            }
            else if (FingerPrintUsedForEntry)
            {
                if (!CF.TryParse(InitiatingCommand.Text, out idNumber))
                {
                    return new CommandResult(OpsText.EErrorIds.InvalidEmployeeFingerprintBinding);
                }

                authenticationRecord.AuthenticationType = OpsText.EAuthenticationTypeIds.FingerPrint;
                authenticationRecord.AuthenticationID = idNumber.ToString();
                OP.m_AuthenticationType.Add(authenticationRecord);

                if (!OP.CheckWorkstationAuthenticationNeeds())
                {
                    return CommandResult.NoMessage;
                }
            }
            else if (!KeyboardData.IsEmpty)
            {
                // Keyed data must be a non-negative number in the workstation's number format;
                // otherwise the reader's own result is returned.
                if (!KeyboardData.Read(out idNumber, NumberRange.NON_NEGATIVE, OP.OpsNumberFormatInfo))
                {
                    return KeyboardData.LastReadResult;
                }

                authenticationRecord.AuthenticationType = OpsText.EAuthenticationTypeIds.Manual;
                authenticationRecord.AuthenticationID = idNumber.ToString();
                OP.m_AuthenticationType.Add(authenticationRecord);

                if (!OP.CheckWorkstationAuthenticationNeeds())
                {
                    return CommandResult.NoMessage;
                }
            }
            else
            {
                // With no pre-entered data the operator is prompted; cancelling the prompt cancels
                // sign-in, and no authentication record is added on this path.
                Input.EmployeeIDNumberRequest request = new Input.EmployeeIDNumberRequest();

                request.Init(OP.Text, OpsText.ETitlesIds.SignInOut, OpsText.EPromptsIds.EnterIDNumber);

                if (!OP.RunRequest(request))
                {
                    return CommandResult.Cancelled;
                }

                idNumber = request.Value;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Clears the way for follow-me or suspend/resume. An active check is suspended through the
        /// configured suspend command, and success resets the suspended-check markers. With no
        /// active check but an employee signed in, that employee is signed out.
        /// </summary>
        private CommandResult SuspendCheck()
        {
            CommandResult result = CommandResult.Success;

            if (OP.CheckSession.GuestCheck.CheckTransactionIsActive)
            {
                OpsCommand suspendCommand = OP.GetSuspendCommand();
                // No suspend command mapped on this workstation is an error, since the active
                // check cannot be moved aside.
                if (suspendCommand.Number == (long)OpsCommandType.Unknown)
                {
                    return new CommandResult(OpsText.EErrorIds.SuspendCommandNotAssigned);
                }
                else
                {
                    result = OP.ProcessCommand(suspendCommand);
                    if (result.IsSuccess)
                    {
                        OP.SuspendedCheckEmployeeId = 0;
                        OP.SuspendedCheckNo = 0;

                        OP.IsAnySuspendedCheck = false;
                    }
                }
            }
            else if (OP.EmplSession.EmployeeSignedIn)
            {
                OpsCommand signOutCommand = new OpsCommand(OpsCommandType.SignOut);
                result = OP.ProcessCommand(signOutCommand);
            }
            return result;
        }

        /// <summary>
        /// Moves the employee's home RVC to the sign-in RVC. The privilege lets it through
        /// directly; otherwise a manager must authorize. An RVC that checks for operator records
        /// refuses an employee with none.
        /// </summary>
        private CommandResult SwitchEmployeeRvc(DbEmployee employee, DbRolePrivilegeSet rolePrivileges, RevCtrID signInRvcId
                        , DbRevenueCenterParameter signInRvcDef, DbOperator optr)
        {
            CommandResult result;

            EmployeeID managerDbId;
            if (!rolePrivileges.GetPrivilege(TransactionPrivileges.AllowEmplSignInAtDiffRevCtr)
                &&
                !OP.CheckEmployeeTransAuth(TransactionPrivileges.AuthorizeEmplSignInAtDiffRevCtr,
                      OpsText.EAuthorizationIds.ManagerIDRequired, employee.EmplGroup, rolePrivileges, false, out managerDbId))
            {
                return CommandResult.Cancelled;
            }

            if (optr == null && signInRvcDef.General.CheckForOptrRecord)
            {
                return new CommandResult(OpsText.EErrorIds.SignInFailedNoOperator);
            }

            // The database is updated first, and the in-memory employee changes only on success,
            // so both agree when DoCommand goes on.
            result = Update.UpdateEmployeeRvc(OP, (long)employee.EmployeeID, signInRvcId, CS);
            if (result.IsFailed)
            {
                return result;
            }

            employee.RevCtrID = signInRvcId;

            return CommandResult.Success;
        }

        private CommandResult SwitchWorkstationRvc(RevCtrID rvcId)
        {
            // Reset the stored location when you change menu levels or sign in/out.
            OP.SavedMainLevelIndex = OP.SavedSubLevelIndex = null;
            // Reloads the workstation's definitions for the new RVC; DoCommand computes the switch
            // flag before calling this.
            OP.RefreshDefinitions(rvcId);

            return CommandResult.Success;
        }

        /// <summary>
        /// Starts from the workstation's default RVC. The operator is prompted only when the
        /// employee's home RVC differs and the workstation serves more than one RVC. A prompt sets
        /// the follow-me flag to false, so VerifyEmployeeRvc does not ask again about the wrong
        /// terminal.
        /// </summary>
        protected virtual CommandResult IdentifyRvc(out RevCtrID signInRvcId)
        {
            bool isFollowMe = true;

            signInRvcId = OP.UwsDef.DefaultRevCtrID;

            // First, let's see if we need to initialize a specific RVC.
            if (OP.EmplSession.Employee.RevCtrID != OP.UwsDef.DefaultRevCtrID &&
                OP.UwsDef.RevenueCenters.Count > 1)
            {
                bool useEmployeesRvc = false;
                CommandResult result = PromptForRevenueCenter(OP.EmplSession.Employee, ref useEmployeesRvc);
                if (result.IsFailed)
                {
                    return result;
                }

                // Example: home RVC 5 and default RVC 2; picking the employee entry gives 5, and
                // anything else keeps 2.
                signInRvcId = useEmployeesRvc ? OP.EmplSession.Employee.RevCtrID : OP.UwsDef.DefaultRevCtrID;
                isFollowMe = false;
            }

            // else if we're in the employee's assigned RVC, or the RVC chosen for employee is non-follow-me, validate
            CommandResult rvcResult = VerifyEmployeeRvc(signInRvcId, isFollowMe);
            if (rvcResult.IsFailed)
            {
                return rvcResult;
            }

            return CommandResult.Success;

        }


        /// <summary>
        /// Loops on a positive cashier number until one exists in the RVC or the prompt is
        /// cancelled. A not-found number shows UnknownCashierNumber and asks again, and any other
        /// read error ends the loop. A supervisor must then authorize the change.
        /// </summary>
        private CommandResult PromptForCashier(DbEmployee employee, DbRolePrivilegeSet rolePrivileges, int rvcId
                        , DbRevenueCenterParameter rvcParm, out DbCashier cashier)
        {
            cashier = null;
            Input.NumericRequest request;
            int cashierNumber;

            for (; ; )
            {
                request = new Input.NumericRequest();
                request.Init(OP.Text, OpsText.ETitlesIds.SignInOut, OpsText.EPromptsIds.EnterCashierNumber, NumberRange.POSITIVE);

                if (!OP.RunRequest(request))
                {
                    return CommandResult.Cancelled;
                }

                cashierNumber = request.IntValue;
                cashier = DS.ReadCashierByNum(rvcId, cashierNumber);
                if (cashier != null)
                {
                    break;
                }

                if (!DS.LastDataStoreResult.IsObjectNotFound)
                {
                    return new CommandResult(OpsText.EErrorIds.LoginAttemptFailedPleaseTryAgain, DS.LastDataStoreResult);
                }

                OP.ShowError(OpsText.EErrorIds.UnknownCashierNumber, cashierNumber);
            }

            EmployeeID managerDbId;
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.ChangeCashierAssignment, OpsText.EAuthorizationIds.SupervisorIDRequired,
                    employee.EmplGroup, rolePrivileges, false, out managerDbId))
            {
                return CommandResult.Cancelled;
            }

            CommandResult result;
            // With cashier assignment on the workstation, the workstation's cashier number is
            // stored; otherwise the employee's cashier ID is stored under the RVC's hierarchy.
            if (CS.UwsDef.AssignCshr)
            {
                result = Update.UpdateUwsCashier(OP, cashierNumber, CS);
            }
            else
            {
                result = Update.UpdateEmplCashier(OP, CS.EmplSession.Employee.EmployeeID, cashier.CashierID,
                              rvcParm.HierStrucID, CS);
            }

            if (result.IsFailed)
            {
                return result;
            }

            // Session cashier and last action change only after the database update succeeds.
            CS.EmplSession.Cashier = cashier;

            OP.LastAction = new ActionCashierAssignment(OP.Text, CS.EmplSession.Cashier.ObjectNumber, CS.EmplSession.Cashier);

            OP.UpdateContextImmediate();

            return CommandResult.Success;
        }

        /// <summary>
        /// Checks the sign-in RVC against the employee's home RVC and clock-in RVC. It may ask for
        /// confirmation, clock the employee in to the new RVC and advance employee and cashier
        /// shifts. A match on both returns at once with no shift change.
        /// </summary>
        protected CommandResult VerifyEmployeeRvc(RevCtrID signInRvcId, bool promptUser)
        {
            DbRevenueCenterParameter signInRvcDef = DS.ReadRevenueCenterParameter((int)signInRvcId);
            if (signInRvcDef == null)
            {
                return new CommandResult(OpsText.EErrorIds.RvcProblemNotFound);
            }

            bool currentRVCMatches = OP.EmplSession.Employee.RevCtrID == signInRvcId;

            if (currentRVCMatches && ClockInRvcMatch(signInRvcDef))
            {
                // RVC's match, continue to sign in
                return CommandResult.Success;
            }

            // The wrong-terminal question is asked only when the home RVC differs and the caller
            // allows prompting.
            if (!currentRVCMatches && promptUser)
            {
                if (!OP.AskQuestion(OpsText.EPromptsIds.WrongTerminalConfirm, signInRvcDef.Name))
                {
                    return CommandResult.Cancelled;
                }
            }

            // Offline, advancing a shift may need a later sync, so the operator must confirm when
            // either shift increment applies.
            if (signInRvcDef.Confirm.EnableShiftTracking)
            {
                if ((signInRvcDef.Confirm.IncrementEmployeeShiftWhenChangingRevenueCenter
                        && CS.EmplSession.RolePrivileges.IncrementEmployeeShiftWhenChangingRevenueCenter) ||
                    (signInRvcDef.Confirm.IncrementCashierShiftWhenChangingRevenueCenter
                        && CS.EmplSession.RolePrivileges.IncrementCashierShiftWhenChangingRevenueCenter))
                {
                    if (OP.OfflineState.IsOfflineState)
                    {
                        if (!OP.AskQuestion(OpsText.EPromptsIds.ShiftMayNeedSyncWhenSyncComplete))
                        {
                            return CommandResult.Cancelled;
                        }
                    }
                }
            }

            CommandResult result = CommandResult.Success;

            bool alreadyClockedIn = false;
            bool employeeShiftUpdated = false;

            // Clocks in to the new RVC only when timekeeping with RVC timecard updates is on and
            // the clock-in RVC is known and differs.
            if (ClockInRvcMismatch(signInRvcDef))
            {
                result = LaborSupport.ClockInToNewRevenueCenter(OP, OP.EmplSession.Employee, (int)signInRvcId,
                                signInRvcDef, out alreadyClockedIn, out employeeShiftUpdated);
                if (result.IsFailed)
                {
                    return result;
                }
            }


            // An employee already clocked in to the new RVC keeps the current employee shift; a
            // shift already updated during clock-in keeps the cashier shift.
            if (!alreadyClockedIn)
            {
                result = IncrementEmployeeShiftOnRvcChange(OP.EmplSession.Employee, (int)signInRvcId, signInRvcDef);
            }

            if (!employeeShiftUpdated)
            {
                result = IncrementCashierShiftOnRvcChange(OP.EmplSession.Cashier, (int)signInRvcId, signInRvcDef);
            }
            return result;
        }

        /// <summary>
        /// Builds a choice list with the workstation's RVC first and preselected, and the
        /// employee's home RVC only if the workstation serves it. Cancelling or choosing nothing
        /// returns Cancelled. useEmployeesRvc is true only for the employee entry.
        /// </summary>
        private CommandResult PromptForRevenueCenter(DbEmployee empl, ref bool useEmployeesRvc)
        {
            Input.SelectionRequest request = new Input.SelectionRequest();

            request.Init(OP.Text, OpsText.ETitlesIds.SignInOut, OpsText.EPromptsIds.SignInWhere);

            request.Add(USE_WORKSTATION_RVC, OP.TransactionState.RvcParm.Name);

            request.PreSelectFirstEntry();

            if (OP.UwsDef.RevenueCenters.IsRvcInList(empl.RevCtrID))
            {
                request.Add(USE_EMPLOYEE_RVC, OP.GetRevenueCenterName(empl.RevCtrID));
            }

            if (!OP.RunRequest(request))
            {
                return CommandResult.Cancelled;
            }

            if (request.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }

            useEmployeesRvc = request.SelectedEntry.Number == USE_EMPLOYEE_RVC;

            return CommandResult.Success;
        }

        private bool ClockInRvcMatch(DbRevenueCenterParameter rvcParm)
        {
            return (!ClockInRvcMismatch(rvcParm));
        }

        /// <summary>
        /// True only with the time clock enabled, timecard updates on RVC change enabled, and a
        /// known clock-in RVC unequal to this RVC's object number. Example: clocked in at 3 and
        /// signing in to object 7 gives true.
        /// </summary>
        private bool ClockInRvcMismatch(DbRevenueCenterParameter rvcParm)
        {
            return OP.CheckSession.PropertyParm.Timeclock.TimeClockEnabled &&
                            OP.CheckSession.PropertyParm.General.UpdateTimecardWhenChangingRevenueCenters &&
                            mClockedInRvc != (long)RevCtrID.NotDefined &&
                            mClockedInRvc != rvcParm.ObjectNumber;
        }

        /// <summary>
        /// Applies only with an employee, shift tracking and employee-shift increment on the RVC,
        /// and the matching role privilege. The current shift's record moves to the new RVC with
        /// the next number (shift 3 becomes 4), and a failed read or write becomes
        /// FailedToUpdateShift.
        /// </summary>
        private CommandResult IncrementEmployeeShiftOnRvcChange(DbEmployee emp, int signInRvcId, DbRevenueCenterParameter rvcParm)
        {
            CommandResult result = CommandResult.Success;
            if (emp != null
                      && rvcParm.Confirm.EnableShiftTracking
                      && rvcParm.Confirm.IncrementEmployeeShiftWhenChangingRevenueCenter
                      && CS.EmplSession.RolePrivileges.IncrementEmployeeShiftWhenChangingRevenueCenter)
            {
                ShiftInfo shiftInfo = null;
                result = Update.GetEmployeeShiftInfo(OP, (long)emp.EmployeeInstanceID, emp.ShiftNumber, out shiftInfo);
                if (result.IsFailed || shiftInfo == null)
                {
                    return new CommandResult(OpsText.EErrorIds.FailedToUpdateShift, result.Format());
                }

                shiftInfo.RevCtrID = signInRvcId;
                shiftInfo.ShiftNumber += 1;

                result = Update.UpdateEmployeeShift(OP, emp, shiftInfo);
                if (result.IsFailed)
                {
                    return new CommandResult(OpsText.EErrorIds.FailedToUpdateShift, result.Format());
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Same rule as the employee shift, applied to the session cashier and its shift, with its
        /// own error code.
        /// </summary>
        private CommandResult IncrementCashierShiftOnRvcChange(DbCashier cashier, int signInRvcId, DbRevenueCenterParameter rvcParm)
        {
            CommandResult result = CommandResult.Success;

            if (cashier != null
                  && rvcParm.Confirm.EnableShiftTracking
                  && rvcParm.Confirm.IncrementCashierShiftWhenChangingRevenueCenter
                  && CS.EmplSession.RolePrivileges.IncrementCashierShiftWhenChangingRevenueCenter)
            {
                ShiftInfo shiftInfo = null;
                result = Update.GetCashierShiftInfo(OP, (int)cashier.CashierID, cashier.ShiftNumber, out shiftInfo);
                if (result.IsFailed || shiftInfo == null)
                {
                    return new CommandResult(OpsText.EErrorIds.FailedToUpdateCashierShift, result.Format());
                }

                shiftInfo.RevCtrID = signInRvcId;
                shiftInfo.ShiftNumber += 1;

                result = Update.UpdateCashierShift(OP, cashier, shiftInfo);
                if (result.IsFailed)
                {
                    return new CommandResult(OpsText.EErrorIds.FailedToUpdateCashierShift, result.Format());
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Scans the current employee's checks in check-time order for held menu items posted more
        /// than HoldFireWarningTime seconds ago. With a 300 s limit, an item posted 400 s ago
        /// counts. Each such check's number is added once to the shared list, and the result is
        /// true when any item qualified.
        /// </summary>
        private bool CompareThresholdExceedHoldTime()
        {
            List<CheckSummaryData> checkSummaryData = this.OpsProcessor.OpsContext.CheckSummaryDataList;
            DateTime currentTime = DateTime.Now;
            DateTime postingTime = DateTime.Now;

            List<CheckDetailItem> checksExceedHoldTime = new List<CheckDetailItem>();

            foreach (var checkInfo in checkSummaryData.Where(j => j.EmployeeId == (long)this.OpsProcessor.OpsContext.EmplSession.EmployeeID)
                                                                                                        .OrderBy(i => i.CheckTime))
            {
                if (checkInfo.IsMenuItemOnHold)
                {
                    // A NullReferenceException while walking a check's detail ends the scan of
                    // that check only; items and check numbers already added are kept.
                    try
                    {
                        foreach (var menuItem in checkInfo.SortedDetail.GetGuestCheckDetail().GetFlattenedList().Where(item => item.MiHold).ToList())
                        {
                            postingTime = menuItem.DetailPostingTime;

                            if ((currentTime - postingTime).TotalSeconds > CS.RvcParm.Confirm.HoldFireWarningTime)
                            {
                                checksExceedHoldTime.Add(menuItem);

                                if (!NotifyExceedigThreasholdtime.Contains(checkInfo.CheckNumber.ToString()))
                                {
                                    NotifyExceedigThreasholdtime.Add(checkInfo.CheckNumber.ToString());
                                }
                            }
                        }
                    }
                    catch (NullReferenceException)
                    {

                    }
                }
            }

            return checksExceedHoldTime.Count > 0;
        }
    }

}
