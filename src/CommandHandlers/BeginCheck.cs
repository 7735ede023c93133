/*
 * Starts a new guest check or fast transaction, with command variants that differ in how the check
 * is set up. RunBeginCheckOrFastTransInternal runs a fixed sequence: it checks offline state,
 * resources and clock-in, and sets up a new transaction. It then applies privilege and
 * confirmation rules, assigns a table, room, name and cover count, creates the check through
 * either the server path or the local numbering path, and raises events. Most subclasses have no
 * body. The base method tests the runtime type of this to choose the name, party, table and room
 * steps. Other subclasses override RunCommand to set state on the guest check (waste flag, order
 * type) or to require authorization, and then call BeginCheckOrFastTrans. All steps share the
 * transaction state in CS, the processor OP, KeyboardData and the static BeginTeamCheck.team. The
 * same event args object is raised as a preview before the check is created and as the real event
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using ELMETOR.myLabor.Proxy.Parameters;

using Elmetor.Ops.Communications;
using Elmetor.Ops.DetailedTiming;
using Elmetor.Ops.Input;
using OpsText = Elmetor.Ops.OpsText;
using Elmetor.Ops.CommandHandlers.CashManagementHandlers.Utils;
using Elmetor.Ops.Operations;
using State = Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using TransArgs = Elmetor.PosCore.Extensibility.Ops.TransactionCheckEventArgs;
using OpsArgs = Elmetor.PosCore.Extensibility.Ops.OpsCheckEventArgs;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common.Classes;
using SimphonyUtilities.Common;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Handles BeginCheck command and related commands:
    ///    BeginCheckByName
    ///    BeginCheckByTable
    ///    BeginCheckWithNoEvent
    ///    BeginWasteCheck
    ///    BeginCheckByOrderType
    /// </summary>
    class BeginCheck : CommandHandlerBase
    {
        /// <summary>
        /// Team-check hook. It is called with prompt true before the check is initialized, and with
        /// prompt false after a different check employee has been chosen.
        /// </summary>
        protected delegate CommandResult PerformBeginTeamCheck(bool prompt);
        protected PerformBeginTeamCheck OnPerformBeginTeamCheck;

        /// <summary>
        /// A fast transaction that must be paid in full reports no change to open/closed check
        /// state; every other begin reports a change.
        /// </summary>
        protected override bool ModifiesOpenClosedCheckState()
        {
            bool changesState = !CS.GuestCheck.FastTransactionThatMustPayInFull;
            return changesState;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        /// <summary>
        /// A locked transaction cancels before any state test runs. Otherwise the flags combined
        /// into TestState name the conditions that must hold before a check can begin.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            if (IsTransactionLocked())      // [TAR 450265]
            {
                return CommandResult.Cancelled;
            }

            return TestState(TestTransNotBegun | TestCashierActive
                           | TestBankEntryRequired | TestServingPeriodValid
                           | TestWorkstationTime);
        }

        protected override CommandResult RunCommand()
        {
            CLogger cLogger = new CLogger("Begin Check");
            CommandResult cr = BeginCheckOrFastTrans();
            cLogger.End(cr);
            return cr;
        }

        /// <summary>
        /// resultCode starts as Failure, so Failure is returned if the timed delegate never assigns
        /// it.
        /// </summary>
        protected CommandResult BeginCheckOrFastTrans()
        {
            CommandResult resultCode = CommandResult.Failure;
            Stopwatch sw = new Stopwatch();
            sw.Time(() => resultCode = BeginCheckOrFastTransInternal()).ElapsedMilliseconds.ToString();
            return resultCode;
        }

        protected CommandResult BeginCheckOrFastTransInternal()
        {
            // The profiler event is disposed when the using block exits, including early returns
            // from any step of the begin sequence.
            using (new ApplicationProfilerEvent("BeginCheck", "BeginCheckOrFastTransInternal"))
            {
                return RunBeginCheckOrFastTransInternal();
            }
        }

        private CommandResult RunBeginCheckOrFastTransInternal()
        {
            // The offline nag is shown first. If the offline state forbids a new operation,
            // nothing else is checked or changed.
            OP.OfflineState.DoNagMessage(this);
            CommandResult cr = OP.OfflineState.IsNewOperationAllowed(this);
            if (cr.IsFailed)
            {
                return cr;
            }

            bool criticalCFDError = false;
            OpsText.EErrorIds cfdErrorId = OpsText.EErrorIds.OK;
            // A resource error is always shown, but only a critical one stops the begin. NoMessage
            // is returned because the message has already been displayed.
            cfdErrorId = OP.CheckForInsufficientResources(ref criticalCFDError);
            if (cfdErrorId != OpsText.EErrorIds.OK)
            {
                OP.ShowMessage(cfdErrorId);

                if (criticalCFDError)
                {
                    return CommandResult.NoMessage;
                }
            }

            // Posting errors from the primary and backup checks are only displayed; they never
            // block the new check.
            cfdErrorId = OP.CheckForCAPSPostingErrors();
            if (cfdErrorId != OpsText.EErrorIds.OK)
            {
                OP.ShowMessage(cfdErrorId);
            }

            cfdErrorId = OP.CheckForBackupCAPSPostingErrors();
            if (cfdErrorId != OpsText.EErrorIds.OK)
            {
                OP.ShowMessage(cfdErrorId);
            }

            // The operator must pass the clock-in check before any transaction is set up.
            cr = LaborSupport.CheckClockedIn(OP);
            if (cr.IsFailed)
            {
                return cr;
            }

            bool newTransactionNeeded = true;
            CommandResult newTransactionResult = CommandResult.Success;
            // A BeginCheckByTable command whose Data is exactly BeginTableData skips
            // NewTransaction. The GetType equality excludes subclasses of BeginTableData. Every
            // other command runs NewTransaction, and a failure there returns at once.
            if (InitiatingCommand.Command == OpsCommandType.BeginCheckByTable
                && InitiatingCommand.Data != null && InitiatingCommand.Data.GetType() == typeof(BeginTableData))
            {
                newTransactionNeeded = false;
            }
            if(newTransactionNeeded)
            {
                newTransactionResult = CashManagementUtils.NewTransaction(this.OP);
                if(newTransactionResult.IsFailed)
                {
                    return newTransactionResult;
                }
            }

            cr = OptionallyCheckCashDrawerAssignedAndClosedBeforeNewTransaction();
            if(cr.IsFailed)
            {
                return cr;
            }

            // Privilege and confirmation apply only when the check was not begun as a fast
            // transaction. Kiosk workstations and RVCs set to NoConfirmBeginChk skip the question,
            // and answering no cancels.
            if (!CS.GuestCheck.BegunAsFastTransaction )
            {
                if (!CS.EmplSession.RolePrivileges.BeginChk)
                {
                    return new CommandResult(OpsText.EErrorIds.TrFuncNotAllowed);
                }
                else if (!CS.UwsDef.IsKiosk &&
                         !CS.RvcParm.Confirm.NoConfirmBeginChk)
                {
                   if (!OP.AskQuestion(OpsText.EConfirmIds.CreateNewCheck))
                  {
                      return CommandResult.Cancelled;
                   }
                }
            }

            if (OnPerformBeginTeamCheck != null)
            {
                // Only a Cancelled result from the team hook stops the begin; other failure types
                // fall through and the sequence continues.
                CommandResult teamResult = OnPerformBeginTeamCheck(true);
                if (teamResult.IsFailed)
                {
                    if (teamResult.ResultType.Equals(ResultType.Cancelled))
                    {
                        return CommandResult.Cancelled;
                    }
                }
            }

            // An order type already set on the check must still be active in the RVC parameters,
            // otherwise ParamAbsent is returned.
            if (CS.GuestCheck.TF_ORDR_TYPE_ACTIVE &&
               !CS.RvcParm.OrderTypes.OrderTypeActive(CS.GuestCheck.OrderType.OrdTypeIndex))
            {
                return new CommandResult(OpsText.EErrorIds.ParamAbsent);
            }

            // The static team chosen by the team hook decides whether the check is initialized for
            // that team or for the session employee alone.
            if (BeginTeamCheck.team != null)
            {
                CS.GuestCheck.InitializeBeforeCreatingNewCheckTeam(CS.EmplSession, BeginTeamCheck.team, DS);
            }
            else
            {
                CS.GuestCheck.InitializeBeforeCreatingNewCheck(CS.EmplSession);
            }

            // When the operator starts checks for another employee, the employee is prompted for
            // first. The team hook is then rerun without a prompt; any failure from it cancels,
            // and a team it leaves set is applied to the check.
            if (CS.EmplSession.Operator.StartCheckForAnotherEmployee)
            {
                cr = PromptUserForCheckEmployeeAndSet();
                if (cr.IsFailed)
                {
                    return cr;
                }

                if (OnPerformBeginTeamCheck != null)
                {
                    if (OnPerformBeginTeamCheck(false).IsFailed)
                    {
                        return CommandResult.Cancelled;
                    }
                    if (BeginTeamCheck.team != null)
                    {
                        CS.GuestCheck.SetCheckTeam(BeginTeamCheck.team, DS);
                    }
                }

            }
            // Any non-success result from event linking, not just a failure, is returned
            // unchanged.
            cr = BeginCheckEvent.GroupEventLink(this, false);
            if (!cr.IsSuccess)
            {
                return cr;
            }

            // This args object is first raised as a preview, where a listener returning false
            // cancels the begin. After the check exists, the same object is switched to a real
            // event and raised again.
            var openingCheckEvent = new OpsBeginCheckEventArgs();
            openingCheckEvent.SetPreviewEvent();

            if (!OP.RaisePreviewEvents(openingCheckEvent))
            {
                return CommandResult.Cancelled;
            }

            // t is never assigned and is passed as null to ActionBeginCheck.
            DbDiningTable t = null;

            // Covers come from BeginTableData or from the guest count loop below. A nonzero value
            // adds a cover charge once the check exists.
            int guestCountEntered = 0;
            if (!CS.GuestCheck.BegunAsFastTransaction)
            {
                // With GcNumAssign set, the check number is taken from GetNewCheckNumber, and
                // declining that prompt cancels.
                if (CS.RvcParm.General.GcNumAssign)
                {
                    int newNumber;
                    if (!GetNewCheckNumber(out newNumber))
                    {
                        return CommandResult.Cancelled;
                    }

                    CS.GuestCheck.CheckNumber = newNumber;
                }

                // The empty subclasses steer this method through type tests on this.
                // BeginCheckByName prompts for a name and stores it as AlternateId.
                if (this is BeginCheckByName)
                {
                    string name;
                    if (!GetCheckName(OpsText.ETitlesIds.Tble, out name))
                    {
                        return CommandResult.Cancelled;
                    }

                    CS.GuestCheck.AlternateId = name;
                }

                // A party check gets a random number string as its AlternateId.
                // BeginPartyCheck.GetAlternateId always returns true, so this branch never
                // cancels.
                if(this is BeginPartyCheck)
                {
                    string alternateId;

                    if(!BeginPartyCheck.GetAlternateId(out alternateId))
                    {
                        return CommandResult.Cancelled;
                    }

                    CS.GuestCheck.AlternateId = alternateId;

                }

                // Waste checks skip table assignment entirely. Other checks need a table when the
                // command is a table variant (BeginCheckByPrompt included, as it derives from
                // BeginCheckByTable) or the operator requires table entry.
                if (!CS.GuestCheck.IsWasteActive)
                {
                    if (this is BeginCheckByTable || CS.EmplSession.Operator.TableEntryReqd)
                    {
                        // BeginCheckByPrompt must be tested first because it is also a
                        // BeginCheckByTable. It picks from a list of dining tables instead of
                        // asking for a number.
                        if (this is BeginCheckByPrompt)
                        {
                            SelectionRequest req = new SelectionRequest();

                            String title = "Room";
                            String prompt = "Select Room";

                            req.Init(title, prompt);

                            // Entries are numbered from 1 in read order, and rooms maps each
                            // number back to the table object number. For example, tables with
                            // object numbers 12, 15 and 20 appear as entries 1, 2 and 3, and
                            // choosing 2 sets table 15.
                            var i = 1;
                            var rooms = new Dictionary<int, int>();

                            foreach (DbDiningTable roomName in DS.ReadAllDiningTables(OP.CurrentWsRvcId))
                            {
                                req.Add(i, roomName.Name);
                                rooms.Add(i, roomName.ObjectNumber);
                                i++;
                            }

                            OP.RunRequest(req);

                            // Closing the selection without a choice cancels the begin.
                            if (req.SelectedEntry == null)
                            {
                                return CommandResult.Cancelled;
                            }

                            var choice = (int)req.SelectedEntry.Number;
                            var roomId = rooms[choice];

                            CS.GuestCheck.SetDiningTable(DS, OP.CurrentWsRvcId, roomId, OP.CurrentLangId);
                        }
                        else if(! CS.OrderChainingActive)
                        {
                            int tableNum;

                            // Table data carried by the command is placed in KeyboardData before
                            // GetTableNumber runs, and its cover count is kept. When order
                            // chaining is active, no table number is requested.
                            if(InitiatingCommand.Data is BeginTableData)
                            {
                                BeginTableData beginTableData = InitiatingCommand.Data as BeginTableData;
                                KeyboardData.Text = beginTableData.TableData;
                                guestCountEntered = beginTableData.CoverCountEntered;
                            }
                        
                            if (!GetTableNumber(out tableNum, OpsText.ETitlesIds.Tble, OpsText.EPromptsIds.EnterTableNumber))
                            {
                                return CommandResult.Cancelled;
                            }

                            CS.GuestCheck.SetDiningTable(DS, OP.CurrentWsRvcId, tableNum, OP.CurrentLangId);
                        }
                    }
                }
            }

            if (!CS.GuestCheck.IsWasteActive)
            {
                // GuestCount runs repeatedly until covers are no longer needed. State is copied
                // into and back out of each run, and a non-success result from any run returns.
                // guestCountEntered holds the value from the last run.
                while (CS.OperatorNeedsToEnterCovers)
                {
                    GuestCount gc = new GuestCount();
                    CopyInitialStateTo(gc);
                    gc.OutsideTransactionOk = true;

                    CommandResult resultCode = gc.Run();
                    CopyFinalStateFrom(gc);

                    guestCountEntered = gc.Covers;

                    if (resultCode.ResultType != ResultType.Success)
                    {
                        return resultCode;
                    }
                }
            }

            // A new team number is allowed only when the RVC does not restrict tables to one check
            // and the role has the MultipleGroups privilege. The retry loop below can force it on.
            bool newTeamNumber = (CS.RvcParm.Confirm.OnlyOneChkAtTbl == false)            // [TAR 443949]
                && CS.EmplSession.RolePrivileges.MultipleGroups;


            //Fixed TAR 196242
            CS.GuestCheck.Guid = new Druid().ToString();

            // A KDS order id is requested from the allocator only when DOM is enabled and the
            // check is not a waste check; otherwise the id is set to a single space.
            bool getKdsOrderIdFromKdsAllallocator = CS.RvcParm.General.EnableDom
                                                 && !CS.GuestCheck.IsWasteActive;

            if (getKdsOrderIdFromKdsAllallocator)
            {
                KdsMessaging.GetKdsOrderId(CS);
            }
            else
            {
                CS.GuestCheck.KdsOrderId = " ";
            }

            CLogger stCreateCheck = new CLogger("Create Check");

            // The check is created through StartNewCheck when RVC check numbers are used, a dining
            // table was assigned (nonzero id), or a KDS order id was allocated. Otherwise a local
            // number is taken from the workstation range SarChkNumMin to SarChkNumMax.
            if (CS.RvcParm.General.UseRvcCheckNumbers || CS.GuestCheck.DiningTableID != 0 || getKdsOrderIdFromKdsAllallocator)
            {
                AppOfflineInfo aoi;

                // When the RVC has no transaction numbers left, authorization for ChangeBegChkTeam
                // is required. If granted, newTeamNumber is forced true and creation is retried;
                // if denied, the begin cancels. Any other result ends the loop and becomes
                // newTransactionResult.
                while (true)
                {
                    // A fresh cancellable AppOfflineInfo is built for each attempt.
                    aoi = new AppOfflineInfo(OP);
                    aoi.AppCanCancel = true;

                    TimingWrapper timer = new TimingWrapper();
                    int timerId = timer.StartTiming("BeginCheck.StartNewCheck");
                    PosCoreResult prSyncCheck = CS.GuestCheck.StartNewCheck(CS.EmplSession.CashierId,
                        CS.CurrentServingPeriod.Def, newTeamNumber, aoi);
                    timer.StopTiming(timerId, "BeginCheck.StartNewCheck");

                    if (prSyncCheck.Id == PosCoreText.EPosCoreResultIds.NoMoreTransNumsAvailForRvc)
                    {
                        if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.ChangeBegChkTeam, OpsText.EAuthorizationIds.StartChkOverLimit))
                        {
                            return CommandResult.Cancelled;
                        }

                        newTeamNumber = true;
                        continue;
                    }
                    else
                    {
                        newTransactionResult = new CommandResult(prSyncCheck);
                        break;
                    }
                }

            }
            else
            {
                // Success on this path is judged by CheckTransactionIsActive afterwards, and
                // newTransactionResult keeps its earlier value.
                CS.GuestCheck.GetALocalCheckNumber(OP.PostingInterface, CS.GuestCheck.CheckEmployee, CS.EmplSession.CashierId, CS.CurrentServingPeriod.Def, CS.UwsDef.SarChkNumMin, CS.UwsDef.SarChkNumMax);

                if (!CS.GuestCheck.CheckTransactionIsActive)
                {
                    return new CommandResult(new PosCoreResult(PosCoreText.EPosCoreResultIds.CheckTranDidNotBegin));
                }
            }

            // Creation time is logged before the result is checked, so failed creations are logged
            // too.
            stCreateCheck.End(newTransactionResult);
            if (newTransactionResult.IsFailed)
            {
                return newTransactionResult;
            }

            // A cover charge is applied only when a nonzero cover count was entered.
            if (guestCountEntered != 0)
            {
                newTransactionResult = ApplyCoverChargeToCheck(guestCountEntered);
                if (newTransactionResult.IsFailed)
                {
                    return newTransactionResult;
                }
            }

            //*****************************************************************************
            // Check has been created.
            //*****************************************************************************
            CS.InitializeSessionAndGuestCheckForNewCheck();

            // Not initializing CF totals - they will be accumulated as the check progresses.

            // Must be after check was initialized, because redo flag on note is set to system default based on check redo state.
            CS.InitSortedDetail();
            // Fulfillment detail is set up after the sorted detail is initialized and before the
            // begin action is recorded.
            InitializeFulfillmentMethodDetail();

            // so limits will be recomputed during check transaction
            OP.LastAction = new State.ActionBeginCheck(OP.Text, CS.GuestCheck, t, CS.RvcParm.General.UseTblObjNum, null, CS.Languages.DefaultLangID);

            // KDS is told the check has opened and is now ordering, in that order, after the check
            // and its details exist.
            KdsDom.CheckOpened(CS);
            KdsDom.CheckOrdering(CS);

            new TMSCheckStatusUpdate(this).SendUpdate(TMSCheckStatusUpdate.StatusType.stCheckOpened);

            openingCheckEvent.SetEvent();
            // The final event is raised only after all creation steps have succeeded; failures
            // return before this point.
            OP.RaiseEvents(openingCheckEvent);

            return CommandResult.Success;
        }

        /// <summary>
        /// Returns Success without doing anything when no cover charge object number is configured.
        /// Otherwise it runs a ServiceCharge command on the same processors with Count set to the
        /// covers; for example, 4 covers run the configured charge with Count 4. On success the
        /// check detail is marked for sorting.
        /// </summary>
        protected CommandResult ApplyCoverChargeToCheck(int guestCountEntered)
        {
            if (CS.RvcParm.ChargeTender.CoverChgObjNum != 0)
            {
                var serviceChargeCmd = new ServiceCharge();
                serviceChargeCmd.OpsProcessor = OP;
                serviceChargeCmd.CommandProcessor = CommandProcessor;
                serviceChargeCmd.InitiatingCommand = new OpsCommand(OpsCommandType.ServiceCharge);
                serviceChargeCmd.InitiatingCommand.Number = CS.RvcParm.ChargeTender.CoverChgObjNum;
                serviceChargeCmd.OverridePrice = false;
                serviceChargeCmd.ForCoverCharge = true;
                serviceChargeCmd.Count = guestCountEntered;

                CommandResult result = serviceChargeCmd.Run();
                if (result.IsFailed)
                {
                    return result;
                }

                CS.DoSortCheckDetail = true;
            }

            return CommandResult.Success;
        }

        protected CommandResult PromptUserForCheckEmployeeAndSet()
        {
            CommandResult cr = CommandResult.Success;


            // emp is filled through ref by whichever lookup runs.
            DbEmployee emp = new DbEmployee();
            // EmplNumOtherChk chooses lookup by employee object number; otherwise the employee's
            // id number is asked for.
            if (CS.EmplSession.Operator.EmplNumOtherChk)
            {
                cr = OP.GetEmployeeFromUserByObjNum(KeyboardData, OpsText.ETitlesIds.AltEmpl, OpsText.EPromptsIds.EnterChkEmpl, ref emp);
            }
            else
            {
                cr = OP.GetEmployeeFromUserByIdNumber(KeyboardData, OpsText.ETitlesIds.AltEmpl, OpsText.EPromptsIds.EnterChkEmplId, ref emp);
            }
            if (cr.IsFailed)
            {
                return cr;
            }

            // Choosing yourself leaves the check employee unchanged and succeeds.
            if (emp.EmployeeID == CS.EmplSession.Employee.EmployeeID)
            {
                return CommandResult.Success;
            }

            // The chosen employee is set as the check employee before the clock-in check. Only the
            // CommandResult of that check decides the outcome.
            cr = CS.FindAndSetCheckEmployee(emp.EmployeeID, true);
            if (cr.IsFailed)
            {
                return cr;
            }

            bool isClockedIn = false;
            EmployeeClockInState result = new EmployeeClockInState();
            cr = LaborSupport.CheckClockedIn(OP, emp, out isClockedIn, ref result);
            if (cr.IsFailed)
            {
                return cr;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// For a delivery/takeout check, the customer info box is cleared and the current DTO check
        /// info is then refilled from the new guest check.
        /// </summary>
        protected override void PostCommand()
        {
            if (OP.OpsContext.DTOCheckActive)
            {                
                //Fixed TAR 261560, cleaning the customer info box and associated variables
                OP.OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.ClearAllFields();
                
                //TAR #324646 - toggling the fulfillment target > Clearing the CustomerInfo and needed to get it back
                //Because when switching the CurrentOpenDTOCheckInfo.CustomerInfo would be null
                //Just re instantiating it
                OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.SetAllFields(CS.GuestCheck);
            }
        }

        /// <summary>
        /// Reports whether events reporting is enabled for the property; BeginCheckWithoutEvent
        /// overrides this to return false.
        /// </summary>
        public virtual Boolean IsAssociateEventActive()
        {
            return (OP.TransactionState.PropertyParm.General.EnableEventsReporting);
        }
      
        /// <summary>
        /// Runs only when the order type has an active order method. The customer defaults to an
        /// empty one, is replaced by CustomerDetails stored on the check, and is replaced again by
        /// the guest info view model's customer when that model exists and no check is selected. It
        /// is sanitized before being applied.
        /// </summary>
        public void InitializeFulfillmentMethodDetail()
        {
            if (!CS.GuestCheck.OrderType.OrderMethodActive)
            {
                return;
            }

            Elmetor.PosCore.GuestProfile.Customer customer = new Elmetor.PosCore.GuestProfile.Customer();
            // Stored customer details are cleared from the check after being read, so they apply
            // only to this new check.
            if (CS.GuestCheck.CustomerDetails != null)
            {
                customer = CS.GuestCheck.CustomerDetails;
                CS.GuestCheck.CustomerDetails = null;
            }

            //If the Customer details appears and there is no Check being selected
            if (OP.OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel != null && OP.OpsContext.DeliveryTakeoutInfo.CheckInfoViewModel.SelectedCheck == null)
            {
                customer = OP.OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.Customer;
            }

            CS.GuestCheck.InitializeFulfillmentMethodDetail(CS.GuestCheck.SanitizeCustomerDetails(customer));
        }
    }
      
    #region BeginCheck derivations
    /// <summary>
    /// Has no members; the base sequence tests for this type to prompt for a check name.
    /// </summary>
    class BeginCheckByName : BeginCheck
    {
    }

    /// <summary>
    /// Has no members; the base sequence tests for this type to require a table.
    /// </summary>
    class BeginCheckByTable : BeginCheck
    {
    }

    /// <summary>
    /// Has no members; derives from BeginCheckByTable so the table branch is taken, where it
    /// selects a room from a list.
    /// </summary>
    class BeginCheckByPrompt : BeginCheckByTable
    {
    }

    class BeginPartyCheck : BeginCheck
    {
        internal static bool GetAlternateId(out string alternateID)
        {
            // Produces a non-negative random integer as text from one Random shared by all calls,
            // and always reports success.
            alternateID = m_Rand.Next().ToString();
            return true;
        }

        static Random m_Rand = new Random();
    }
    #endregion

    class BeginCheckWithoutEvent : BeginCheck
    {
        protected override CommandResult RunCommand()
        {
            CLogger cLogger = new CLogger("Begin Check Without Event");
            CommandResult cr = CommandResult.Success;
            // The event rule applies only when mandatory event association and events reporting
            // are both enabled. A role with the override privilege logs the no-event begin under
            // its own employee. Otherwise authorization is required, and success logs under the
            // authorizing employee read by id.
            if (OP.TransactionState.RvcParm.Confirm.CheckEventAssociationMandatoryWhenStadiumEventEnabled && OP.TransactionState.PropertyParm.General.EnableEventsReporting)
            {
                if (OP.EmplSession.RolePrivileges.AuthOverrideMandatoryEventRule)
                {
                    OP.Journal.LogEventBeginNoEvent(OP.EmplSession.Employee, CS.GuestCheck, true);
                }
                else
                {
                    DbKey.EmployeeID empId;
                    if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.NegateCheckEventAssociation,
                                          OpsText.EAuthorizationIds.NegateCheckEventAssociation, OP.EmplSession.Employee.EmplGroup, OP.EmplSession.RolePrivileges, false, out empId))
                    {
                        // Without authorization the error is returned and the check is never
                        // begun.
                        cr = new CommandResult(OpsText.EErrorIds.GuestCheckEventAssocAuthNeeded);
                    }
                    else
                    {
                        OP.Journal.LogEventBeginNoEvent(DS.ReadEmployeeByID(empId), CS.GuestCheck, true);
                    }
                }
            }
            if (cr.IsSuccess)
            {
                cr = BeginCheckOrFastTrans();
            }
            cLogger.End(cr);
            return cr;
        }

        public override Boolean IsAssociateEventActive()
        {
            return false;
        }
    }

    /// <summary>
    /// Used to begin an overall waste check. The command will act slightly differently based on the RVC settings
    /// that alter how waste checks are handled.
    /// </summary>
    class DeclareWaste : BeginCheck
    {
        /// <summary>
        /// An employee without the waste privilege must first get override authorization; failure
        /// maps to the DelvrTkoutNeedMgrAuth error. The base state tests run only after that.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            if (!CS.EmplSession.RolePrivileges.AuthorizeForWasteCheck)
            {
                if (PromptUserForAuthorizeEmployeeAndSet().IsFailed)
                {
                    return new CommandResult(OpsText.EErrorIds.DelvrTkoutNeedMgrAuth);
                }
            }

            return base.AllowCommand();
        }
        protected override CommandResult RunCommand()
        {
            // One specific keyboard entry diverts to a different handler instead of beginning a
            // waste check. Only when that handler fails is its final state copied back and the
            // fast-transaction flag cleared.
            if (!KeyboardData.IsEmpty && KeyboardData.Text != null && KeyboardData.Text == "1702")
            {
                CommandHandlerBase cmdDevBririnia = new CmdDevBririnia();
                CopyInitialStateTo(cmdDevBririnia);
                CommandResult cr = cmdDevBririnia.Run();
                if (cr.IsFailed)
                {
                    CopyFinalStateFrom(cmdDevBririnia);
                    CS.GuestCheck.BegunAsFastTransaction = false;
                }
                return cr;
            }

            CommandResult resultCode;

            // Indicate that this is an overall waste check.
            CS.GuestCheck.IsWasteActive = true;
            // IsWasteActive is set before the shared sequence runs, so that sequence skips table
            // entry, the cover loop and KDS order id allocation.
            resultCode = BeginCheckOrFastTrans();
            if (!resultCode.IsSuccess)
            {
                return resultCode;
            }

            return CommandResult.Success;

        }

        /// <summary>
        /// Builds a reason selection from the RVC's void/return/waste reason descriptors and runs
        /// it only when there are entries; otherwise an error is shown. The request is returned in
        /// both cases, so with no entries it comes back without having been run.
        /// </summary>
        public static SelectionRequest GetWasteReasonCode(OpsProcessor OP, DataStoreClient DS, int rvcId)
        {
            DbRevenueCenterDescriptor rvcDescriptors = DS.ReadRevenueCenterDescriptors(rvcId);
            DescriptorSelectionRequest req = new DescriptorSelectionRequest(OP, rvcDescriptors.VoidReturnWasteReason,
                                    OpsText.EPmcReportIds.VRWasteReasonCode,
                                    OpsText.EPromptsIds.EnterReasonCode, true);
            if (req.Entries.Count > 0)
            {
                OP.RunRequest(req);
            }
            else
            {
                OP.ShowError(OpsText.EErrorIds.WasteReasonNotAvailable);
            }

            return req;
        }

        /// <summary>
        /// Asks for an employee who is allowed to override waste.
        /// </summary>
        /// <returns>CommandResult.</returns>
        protected CommandResult PromptUserForAuthorizeEmployeeAndSet()
        {
            // Succeeds only if an employee with the OverrideVoidWaste privilege authorizes; any
            // refusal gives Failure.
            if (OP.CheckEmployeeTransAuth(TransactionPrivileges.OverrideVoidWaste, OpsText.EAuthorizationIds.Waste))
            {
                return CommandResult.Success;
            }
            return CommandResult.Failure;
        }
    }

    class BeginCheckByOrderType : BeginCheck
    {
        /// <summary>
        /// Adds nothing to the base state tests.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            return base.AllowCommand();
        }

        protected override CommandResult RunCommand()
        {
            CLogger cLogger = new CLogger("Begin Check by Order Type");
            CommandResult cr = DoCommand();
            cLogger.End(cr);
            return cr;
        }

        private CommandResult DoCommand()
        {
            RvcOrderType orderType = null;
            // A positive command number selects the order type by index, and an inactive one
            // fails. A missing index, or a number of zero or less, leads to the prompt.
            if (InitiatingCommand.Number > 0)
            {
                orderType = CS.RvcParm.OrderTypes.GetByIndex((int)InitiatingCommand.Number);
                if (orderType != null && !orderType.IsActive)
                {
                    return new CommandResult(OpsText.EErrorIds.OrdTypeNotActive);
                }
            }

            if (orderType == null)
            {
                CommandResult gotOrderTypeResult = GetOrderType(out orderType);
                if (gotOrderTypeResult.IsFailed)
                {
                    return gotOrderTypeResult;
                }
            }

            // The order type is set before the shared sequence runs, so the sequence's
            // order-type-active test applies to it.
            CS.GuestCheck.ChangeOrderType(orderType);

            CommandResult resultCode = BeginCheckOrFastTrans();
            if (resultCode.IsFailed)
            {
                return resultCode;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Offers only active order types, keyed by OrdTypeIndex. Each entry is named from the data
        /// store, or by its index number when no record is found. An empty or missing list shows an
        /// error and cancels.
        /// </summary>
        private CommandResult GetOrderType(out RvcOrderType orderType)
        {
            orderType = null;

            // Reused logic from BeginCheckByTable command to limit orderType to enabled orderTypes.
            IEnumerable<RvcOrderType> orderTypes = (CS.RvcParm.OrderTypes.RvcOrderTypeList != null) ?
                CS.RvcParm.OrderTypes.RvcOrderTypeList.Where(ot => ot.IsActive) : null;

            if (orderTypes == null || orderTypes.Count() == 0)
            {
                OP.ShowError("No Order Type active");
                return CommandResult.Cancelled;
            }

            SelectionRequest req = new SelectionRequest();

            req.Title = new TransTextString(OpsText.ETitlesIds.OrderType, OP.Text);
            req.Prompt = new TransTextString(OpsText.EPromptsIds.EnterOrderType, OP.Text);
            foreach (RvcOrderType ot in orderTypes)
            {
                SelectionRequestEntry newEntry = new SelectionRequestEntry();
                newEntry.Number = ot.OrdTypeIndex;
                newEntry.ID = ot.OrdTypeIndex;
                newEntry.Data = ot;
                //SQL CALL
                DbOrderType orderTypeFromId = OP.DataStore.ReadOrderTypeByID(ot.OrdTypeID);

                if (orderTypeFromId == null)
                {
                    newEntry.Name = new FixedString(newEntry.Number.ToString());
                }
                else
                {
                    newEntry.Name = orderTypeFromId.Name;
                }

                req.Entries.Add(newEntry.Number, newEntry);
            }
            if (InitiatingCommand.Arguments != null)
            {
                int intInitArgs = 0;
                // Arguments that parse as an integer other than the delivery and takeout special
                // values preselect that entry. For example, "3" preselects order type index 3,
                // while non-numeric text preselects nothing.
                if (int.TryParse(InitiatingCommand.Arguments, out intInitArgs) && intInitArgs != (int)OpsText.ESpecialOrderTypes.i_Delivery
                    && intInitArgs != (int)OpsText.ESpecialOrderTypes.i_Takeout && long.TryParse(intInitArgs.ToString(), out long status))
                {                    
                    req.SetPreSelectedItem(status);
                }
            }             

            // A completed selection returns the RvcOrderType stored in the entry's Data; anything
            // else cancels.
            if (OP.RunRequest(req))
            {
                orderType = (RvcOrderType)req.SelectedEntry.Data;
                return CommandResult.Success;
            }

            return CommandResult.Cancelled;
        }
    }
}
