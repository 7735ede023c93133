using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.CommandHandlers.CashManagementHandlers.Utils;
using Elmetor.Ops.Operations;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.Common;
using Elmetor.Ops.Communications;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.CheckSharing;
using Elmetor.LES.EGateway;

namespace Elmetor.Ops.CommandHandlers
{
    internal abstract class PickUpCheck : CommandHandlerBase
    {
        protected abstract CommandResult IdentifyCheck(out CGwCheckSummary checkSummary);

        #region CommandHandler Event Methods

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool ModifiesOpenClosedCheckState()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            if (IsTransactionLocked())
            {
                return CommandResult.Cancelled;
            }

            return TestState(TestTransNotBegun | TestCashierActive | TestBankEntryRequired | TestServingPeriodValid);
        }

        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Pickup Check");
            CommandResult result = DoCommand(logger);
            logger.End(result);
            return result;
        }

        #endregion

        protected CommandResult DoCommand(CLogger logger)
        {
            OP.OfflineState.DoNagMessage(this);
            CommandResult result = OP.OfflineState.IsNewOperationAllowed(this);
            if (result.IsFailed)
                return result;

            result = CashManagementUtils.NewTransaction(OP);
            if (result.IsFailed)
                return result;

            result = OptionallyCheckCashDrawerAssignedAndClosedBeforeNewTransaction();
            if (result.IsFailed)
                return result;

            // Read training mode before the check is picked up. PickupCheckCommon compares this
            // employee state against the training flag of the loaded check.
            var inTrainingMode = CS.TransState.TrainingModeActive;
            // The check employee is set before the clock-in test and before any check is loaded,
            // so those steps see the current session employee.
            CS.GuestCheck.SetCheckEmployee(CS.EmplSession, false); // Set check employee

            // check that the employee is clocked in or if there is a break exemption on the clock-in.
            result = LaborSupport.CheckClockedIn(OP);
            if (result.IsFailed)
                return result;

            // we will pop the if needs be, so we restore back to our starting position in the case of a failed pickup
            DbKey.RevCtrID rvcId            = OP.CurrentWsRvcId;

            try
            {
                result = SetCheckRevenueCenter(logger);
                if (result.IsFailed)
                    return result; // note that result is never success - defensive code to guard against change in SetCheckRevenueCenter

                result = IdentifyAndPickupCheck(logger, inTrainingMode);
                if (result.IsSuccess)
                {
                    CS.SelectAutoMenuLevel();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                // Undo a revenue center switch made by SetCheckRevenueCenter when the pickup did
                // not succeed, so the workstation goes back to the RVC it had on entry. This runs
                // in the finally block, so it also covers a return from inside the try. If an
                // exception escapes the try, result keeps its last value, and the restore depends
                // on that value being a failure.
                if (result.IsFailed && rvcId != OP.CurrentWsRvcId)
                    OP.ChangeActiveRvc(rvcId, false);
            }

            if (result.IsSuccess)
            {
                KdsDom.CheckOrdering(CS);
                KdsDom.UpdateCheckImage(CS);
            }

            return result;
        }

        #region Check Identification and Pickup Methods

        private CommandResult SetCheckRevenueCenter(CLogger logger)
        {
            logger.UserWait();
            DbKey.RevCtrID rvcId;
            CommandResult result = IdentifyRvc(out rvcId);
            logger.EndUserWait();

            if (result.IsFailed)
                return result;

            // Only switch the active RVC when the identified one differs from the current one.
            // Otherwise the result from IdentifyRvc is returned unchanged.
            if (rvcId != OP.CurrentWsRvcId)
            {
                result = OP.SetPopUpTransactionRevenueCenter(rvcId);
                if (result.IsFailed)
                    return result;
                // else result is success - but we want to preserve it (such as the WARNING_INCONSISTENT_MODE_SETTINGS_FOR_RVC we currently get for some cases)
            }

            return result;
        }

        /// <summary>
        /// We have already decided which RVC we are about to pick up the check from
        /// when we call this method.  This method attempts to locate the check number
        /// supplied in the command and pick it up. If the check is not offline owned, caps
        /// will be asked to owner the check (which could fail if it is open on another workstation etc)
        /// </summary>
        private CommandResult IdentifyAndPickupCheck(CLogger logger, bool employeeInTraining)
        {
            logger.UserWait();
            CGwCheckSummary checkSummary; // For the CGwCheck object we need to read
            CommandResult result = IdentifyCheck(out checkSummary); // Default result for success when checkSummary is filled.
            logger.EndUserWait();

            if (result.IsFailed)
                return result;

            // A suspended check cannot be picked up by this command and is rejected before it is
            // read. FindSuspendedCheck handles that case instead.
            if (checkSummary.mIsSuspendedCheck)
                return new CommandResult(EErrorIds.CANT_PICKUP_SUSPENDED_CHECK);

            // Check the summary for the check, and read the check with suspense.
            CGwCheck check;
            bool overrideOpenOnSystem, overrideOwnedByOfflineUws;
            string guid = checkSummary.mGuid.ToString();
            // ReadTheCheck is virtual. FindCheck replaces the plain database read with a
            // multi-parameter search that can run locally first.
            result = ReadTheCheck(result, guid, out check, out overrideOpenOnSystem, out overrideOwnedByOfflineUws);
            if (result.IsFailed)
            {
                CoreLogging.LogAlways(string.Format("Failed to read check, result {0} GUID {1}", result.Format(), guid));
                return result;
            }

            // Bit 10 of the check total status marks the checks that go through the transfer below
            // before pickup. The transfer reuses AddTransferCheck, with handler state copied to it
            // before the call and copied back after it succeeds.
            if (BitUtils.CheckBit(check.total.Status, 10))
            {
                // CR 3610811 - Transfer check now can handle transferring over a suspended check without (silently) failing.
                // We first attempt to transfer it to OWNedByOffline, reusing logic from AddTransferCheck.TransferCheck that call the webservices
                AddTransferCheck at = new AddTransferCheck();
                CopyInitialStateTo(at);

                result = at.TransferCheck(check, overrideOpenOnSystem, overrideOwnedByOfflineUws, 0, false);
                if (result.IsFailed)
                    return result;

                CopyFinalStateFrom(at);

                // This flag must be cleared before the TMS event is raised, because event
                // discarding reads it.
                CS.GuestCheck.ChkUnassigned = false; // NOTE - this has to be done prior to raising the TMS event because CGwEventManager::DiscardEvents checks this flag
                TMSCheckStatusUpdate upd = new TMSCheckStatusUpdate(this);
                upd.SendUpdate(TMSCheckStatusUpdate.StatusType.stCheckAssigned);
            }

            // The transfer result is passed by ref so that PickupCheckCommon can build on it or
            // replace it.
            return PickupCheckCommon(employeeInTraining, ref result, check, overrideOpenOnSystem, overrideOwnedByOfflineUws);
        }

        /// <summary>
        /// Called by PickUpCheck, FindCheck and AddOrderCheck to
        /// pick up the check.
        /// </summary>
        private CommandResult PickupCheckCommon(bool employeeInTraining, ref CommandResult result, CGwCheck check, bool overrideOpenOnSystem, bool overrideOwnedByOfflineUws) 
        {

            // BEGIN Pickup Check
            // Allow the check pick-up to be cancelled if the check cannot be picked up.
            
            // To help with notifications -> caller of Pickup will see it's result == failure, when at leas upto AbortCheckPickup()
            // is executed, this method returns failure --> easy to find these returns when looking at the code.

            // Transform the CGwCheck into a GuestCheck object.
            GuestCheck guestCheck = GuestCheck.ConvertCGwCheckToGuestCheck(check, CS.TransState);
            // Apply the order type configured for this RVC and load the check employee before the
            // preview event, so subscribers see a fully populated GuestCheck.
            guestCheck.ChangeOrderType(CS.RvcParm.OrderTypes.GetById(DS, guestCheck.OrderTypeID));
            guestCheck.CheckEmployee = DS.ReadEmployeeByID(guestCheck.EmployeeID);

            // create this early so the calling module can use the values set by OpsPickUpCheckEventArgs.SetPreviewEvent(true)
            OpsPickUpCheckEventArgs args = new OpsPickUpCheckEventArgs(guestCheck);
            // The args are created before the pickup so that values set by preview subscribers
            // carry over to the final event raised later. If any subscriber refuses the preview,
            // the pickup is cancelled before any state changes.
            args.SetPreviewEvent();
            if (!OP.RaisePreviewEvents(args))
                return CommandResult.Cancelled;

            // Perform the check state initialization.
            TransState          = ETransState.NewTransInit;

            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OP);
            // This is always false here, so PickUpCheckAndSetCheckEmployee is never told that CAPS
            // was already updated by this path.
            bool updatedCaps = false;
            // hack because modules like mlpro depend on UseLegacyCapsCheckPickup, and we don't want to touch the calls to 
            // CheckSession.PickUpCheckAndSetCheckEmployee in other areas of the code.
            result = CS.PickUpCheckAndSetCheckEmployee(appOfflineInfo, check, DS, updatedCaps);
            if (result.IsFailed)
            {
                // Once the check may be marked open on the system, each failure path calls
                // AbortCheckPickup to release it before returning.
                AbortCheckPickup();
                return result;
            }

            // Verify that the employee is not in training mode if the check has been previously printed.
            if (employeeInTraining && !CS.GuestCheck.Training)
            {
                AbortCheckPickup();
                return new CommandResult(EErrorIds.GUEST_CHECK_TRAINING_EXIT_NOT_ALLOWED);
            }

            CS.LoadEventsData(); // retrieve and load events from DB.

            // postamble to PickUpCheckAndSetCheckEmployee
            result = PickUpCheckUtils.InitializeStateOnCheckPickup(this, employeeInTraining, result, overrideOpenOnSystem, overrideOwnedByOfflineUws); 
            // This failure calls AbortCheckPickup, like the failures before and after it.
            if (result.IsFailed)
            {
                AbortCheckPickup();
                return result;
            }


            // The final event must be raised only after initialization succeeds, so subscribers
            // never see a check that failed to load.
            args.SetEvent(); // must be called before return result
            OP.RaiseEvents(args);

            CS.DoSortCheckDetail = false;
            //CR-3132438- Passing the data from the client in Pickup check to the recalling of Tables like in Pickup Check 
            if ((CS.GuestCheck != null) && (CS.GuestCheck.DiningTableID == 0) && (CS.GuestCheck.CheckEmployee != null))
            {
                // The operator record is looked up by the check's RVC and the check employee, not
                // by the session employee.
                DbOperator opEmp = DS.ReadOperatorByEmployeeID((int)CS.GuestCheck.RevenueCenterID, CS.GuestCheck.CheckEmployee.EmployeeID);
                if (opEmp != null && opEmp.TableEntryReqd == true)
                {
                    OpsCommand cmd = new OpsCommand(OpsCommandType.TableNumber);
                    result = OP.ProcessCommand(cmd);
                    if (result.IsFailed)
                    {
                        AbortCheckPickup();
                        return result;
                    }
                }
            }

            // When a check is picked up, assign the current service charge $ to the "original" service charge "$".
            CS.GuestCheck.AssignOriginalServiceChargeTotals();

            return CommandResult.Success;
        }

        /// <summary>
        /// Called by PickUpCheck and FindCheck.  Allows the search for the check,
        /// and final pickup of it to be different amongst the derived class commands.
        /// </summary>
        protected virtual CommandResult ReadTheCheck(CommandResult result, string guid, out CGwCheck check, out bool overrideOpenOnSystem, out bool overrideOwnedByOfflineUws)
        {
            CLogger logger;
            // The logger comes back from the read call and must be ended here. The result
            // parameter passed in is overwritten.
            result  = PickUpCheckUtils.GetCheckFromDatabase(this, guid, out check, out overrideOpenOnSystem, out overrideOwnedByOfflineUws, out logger, true);
            logger.End(result);

            return result;
        }

        /// <summary>
        /// Called by PickUpCheck.  Default is that the choice of RVC is not affected
        /// by PickUpCheck, and that the current RVC is used to find the check number
        /// entered on the workstation (or supplied via E-Gateway.)  This method allows 
        /// derived classes, such as MenuItemSave to supply a different revenue enter.
        /// </summary>
        /// <param name="rvcId"></param>
        /// <returns></returns>
        virtual protected CommandResult IdentifyRvc(out DbKey.RevCtrID rvcId)
        {
            // The default keeps the current workstation RVC and never fails, so
            // SetCheckRevenueCenter makes no switch.
            rvcId   = OP.CurrentWsRvcId;

            return CommandResult.Success;
        }

        #endregion

        protected CommandResult AbortCheckPickup()
        {
            // This fixes XST 3773086, deviation data being sent to CAPS after pickup check fails with check not found
            CommandResult result = OP.CancelCheckOpenOnSystem(CS.GuestCheck, false);
            if (result.IsSuccess)
            {
                // A user action initiated the abort?   In this case we need to display a cancelled 
                // message to the user and not record a failure.  We use this trick elsewhere so OK
                // to do it here.
                result  = CommandResult.Cancelled;
            }

            TransState              = ETransState.NewTransInit;

            return result;
        }

        protected override void PostCommand()
        {
            // Copy the picked-up check into the delivery/takeout info whenever a DTO check is
            // active.
            if (OP.OpsContext.DTOCheckActive)
                OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.SetAllFields(CS.GuestCheck);
        }
    }

    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckByNumber", ESystemType.REMOTE_ORDER, EDisplayType.NUMERIC, EUIIndex.Bottom, ECommandSource.BACK_OFFICE, ECoreParam.Int, EPromptsIds.ENTER_CHECK_NUMBER)]
    internal class PickUpCheckByNumber : PickUpCheck
    {
        protected override CommandResult IdentifyCheck(out CGwCheckSummary checkSummary)
        {
            checkSummary                = null;

            int checkNumber;
            // A number typed before the command key is used directly. Only when none parses does
            // the handler prompt for one.
            if (!CF.TryParse(InitiatingCommand.Text, out checkNumber))
            {
                // Get the check number.
                checkNumber = GetCheckNumber(ETitlesIds.CHECK_PICKUP);
            }

            // Zero means the prompt was cancelled or nothing was entered, so the command is
            // cancelled.
            if (checkNumber == 0)
                return CommandResult.Cancelled;

            // The filter starts from the RVC in the current OP filter, then narrows to the entered
            // check number.
            CheckListFilter filter = PickUpCheckUtils.GetCheckFilter(OP, ((CGwGetCheckSummaryReq)OP.Filter).mRevCtrDbId, true);
            ((CGwGetCheckSummaryReq)filter).mCheckNumber = checkNumber;

            return PickUpCheckUtils.SelectCheck(this, ETitlesIds.CHECK_PICKUP, false, ref checkSummary, OP.CheckInfoRepository.GetFilteredList(filter));
        }
    }

    // We do share command definition stuff across a hierarchy of worthwhile command definitions.  And this a good instance of combining the 
    // Index version since the logic was the same in both cases, just reduces clutter. Will not do for other commands, particularly where you load the menu &
    // use the menu command to control operation.  cmdPickUpCheckByNumber --> cmdPickupCheckByNumberRvcIndex --> cmdPickupCheckByNumberRvc.

    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckByNumberRvcIndex", EUIType.TOUCH, EDisplayType.NUMERIC, EUIIndex.Bottom, ECommandSource.BACK_OFFICE, ECoreParam.Int)]
    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckByNumberRvc", EUIType.TOUCH, EDisplayType.NUMERIC, EUIIndex.Bottom, ECommandSource.BACK_OFFICE, ECoreParam.Int, EPromptsIds.ENTER_CHECK_NUMBER)]
    internal class PickUpCheckByNumberRvc : PickUpCheckByNumber
    {
        /// <summary>
        /// This variant prompts for the RVC instead of using the workstation's current RVC.
        /// </summary>
        protected override CommandResult IdentifyRvc(out DbKey.RevCtrID rvcId)
        {
            return OP.PromptForRvc(ETitlesIds.CHECK_PICKUP, out rvcId);
        }
    }

    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckByNumberRvcIndex", EDisplayType.NUMERIC, EUIIndex.Bottom, ECommandSource.BACK_OFFICE, ECoreParam.Int)]
    internal class PickUpCheckByNumberRvcIndex : PickUpCheckByNumber
    {
        // Need to be able to tell the difference between a command line with Number==1  (which would
        // have a different meaning  - eg. 1pickupcheck means pickup check 1 as opposed to pickup
        // the check located on RVC 1.

        protected override CommandResult ValidateCommandNumber()
        {
            // The command number is validated as an RVC index, not as a check number.
            return ValidateRvcIndex(EErrorIds.INVALID_RVC_INDEX);
        }

        protected override CommandResult IdentifyRvc(out DbKey.RevCtrID rvcId)
        {
            return IdentifyRvcByIndex(out rvcId);
        }
    }

    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckFromListRvcIndex", EDisplayType.LIST, EUIIndex.Bottom, ECommandSource.BACK_OFFICE)]
    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckFromListRvc", EDisplayType.LIST, EUIIndex.Bottom, ECommandSource.BACK_OFFICE)]
    internal class PickUpCheckFromListRvc : PickUpCheckFromList
    {
        protected override CommandResult IdentifyCheck(out CGwCheckSummary checkSummary)
        {
            // This list is filtered to the current workstation RVC, which at this point is the RVC
            // already selected by IdentifyRvc.
            checkSummary = null;
            // Request the list of checks to be display and get a user response.
            CheckListFilter filter = PickUpCheckUtils.GetCheckFilter(OP, (int)OP.CurrentWsRvcId, true);
            return PickUpCheckUtils.RunRequestAndCheckUserResponse(OP, ref checkSummary, OP.CheckInfoRepository.GetFilteredList(filter), ETitlesIds.CHECK_PICKUP);
        }

        protected override CommandResult IdentifyRvc(out DbKey.RevCtrID rvcId)
        {
            return OP.PromptForRvc(ETitlesIds.CHECK_PICKUP, out rvcId);
        }
    }

    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckFromListRvcIndex", EDisplayType.LIST, EUIIndex.Bottom, ECommandSource.BACK_OFFICE)]
    internal class PickUpCheckFromListRvcIndex : PickUpCheckFromListRvc
    {
        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateRvcIndex(EErrorIds.INVALID_RVC_INDEX);
        }

        protected override CommandResult IdentifyRvc(out DbKey.RevCtrID rvcId)
        {
            return IdentifyRvcByIndex(out rvcId);
        }
    }

    internal class PickUpCheckByTable : PickUpCheck
    {
        protected override CommandResult IdentifyCheck(out CGwCheckSummary checkSummary)
        {
            checkSummary                = null;

            int tableNumber;
            // A numeric prefix is used as the table number. Otherwise the user is prompted, and
            // cancelling that prompt cancels the command.
            if (!CF.TryParse(InitiatingCommand.Text, out tableNumber) && !GetTableNumber(out tableNumber, ETitlesIds.CHECK_PICKUP, EPromptsIds.WHICH_TABLE_NUMBER))
                return CommandResult.Cancelled;

            // Table 0 is treated as no table and cancels the command.
            if (tableNumber == 0)
                return CommandResult.Cancelled;

            CheckListFilter filter = PickUpCheckUtils.GetCheckFilter(OP, (int)OP.CurrentWsRvcId, true);
            filter.mTableNumber = tableNumber;
            List<CGwCheckSummary> tableChecks = OP.CheckInfoRepository.GetFilteredList(filter);

            return PickUpCheckUtils.SelectCheck(this, ETitlesIds.CHECK_PICKUP, false, ref checkSummary, tableChecks);
        }
    }

    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckByTableRvcIndex", EDisplayType.NUMERIC, EUIIndex.Bottom, ECommandSource.BACK_OFFICE, ECoreParam.Int, EPromptsIds.ENTER_TABLE_NUMBER)]
    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckByTableRvc", EDisplayType.NUMERIC, EUIIndex.Bottom, ECommandSource.BACK_OFFICE, ECoreParam.Int, EPromptsIds.ENTER_TABLE_NUMBER)]
    internal class PickUpCheckByTableRvc : PickUpCheckByTable
    {
        protected override CommandResult IdentifyRvc(out DbKey.RevCtrID rvcId)
        {
            return OP.PromptForRvc(ETitlesIds.CHECK_PICKUP, out rvcId);
        }
    }

    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckByTableRvcIndex", EDisplayType.NUMERIC, EUIIndex.Bottom, ECommandSource.BACK_OFFICE, ECoreParam.Int, EPromptsIds.ENTER_TABLE_NUMBER)]
    internal class PickUpCheckByTableRvcIndex : PickUpCheckByTable
    {
        // Need to be able to tell the difference between a command line with Number==1  (which would
        // have a different meaning  - eg. 1pickupcheck means pickup check 1 as opposed to pickup
        // the check located on RVC 1.
        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateRvcIndex(EErrorIds.INVALID_RVC_INDEX);
        }

        protected override CommandResult IdentifyRvc(out DbKey.RevCtrID rvcId)
        {
            return IdentifyRvcByIndex(out rvcId);
        }
    }

    /// <summary>
    /// Pickup check specified by the supplied guid.  Called by P2P to retrieve an updated check when required
    /// after another store has recalled the same check.
    /// </summary>
    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckByGuid", EDisplayType.NUMERIC | EDisplayType.LIST, EUIIndex.Bottom, ECommandSource.BACK_OFFICE)]
    internal class PickUpCheckByGuid : PickUpCheck
    {
        protected override CommandResult IdentifyCheck(out CGwCheckSummary checkSummary)
        {
            // Only the GUID is filled in. The rest of the summary stays at its defaults, so
            // mIsSuspendedCheck is taken from a fresh object.
            checkSummary = new CGwCheckSummary();

            if (InitiatingCommand.Data == null)
            {
                return CommandResult.Cancelled;
            }

            // Data that is not a string becomes null here and is rejected as blank.
            string guidString = InitiatingCommand.Data as string;
            if (StringUtils.IsBlank(guidString))
            {
                return CommandResult.Cancelled;
            }

            checkSummary.mGuid = ConvertUtils.StringToCGwDruid(guidString);
            return CommandResult.Success;
        }
    }

    [CommandHandler(CommandCategory.Operations, "cmdPickupCheckFromList", EDisplayType.LIST, EUIIndex.Bottom, ECommandSource.BACK_OFFICE)]
    [CommandHandler(CommandCategory.Operations, "cmdRunPickupCheckList", EDisplayType.LIST, EUIIndex.Bottom, ECommandSource.BACK_OFFICE)]
    internal class PickUpCheckFromList : PickUpCheck
    {
        protected override CommandResult IdentifyCheck(out CGwCheckSummary checkSummary)
        {
            checkSummary                = null;

            // Request the list of checks to be display and get a user response.
            CommandResult result        = PickUpCheckUtils.RunRequestAndCheckUserResponse(OP, ref checkSummary, OP.OpsContext.CheckSummaryDataList, ETitlesIds.CHECK_PICKUP);
            // record the check number, not all callers refer to the check #. Specifically PickUpCheckRedeemRecall will look at which item you
            // have selected
            if (checkSummary != null)
                InitiatingCommand.Number = checkSummary.mCheckNumber;

            return result;
        }
    }

    [CommandHandler(CommandCategory.Operations, "cmdPickupNextCheck", EDisplayType.NUMERIC, EUIIndex.Bottom)]
    internal class PickUpNextCheck : PickUpCheck
    {
        public const string Automatic = "Automatic";

        protected override CommandResult IdentifyCheck(out CGwCheckSummary checkSummary)
        {
            checkSummary                        = null;
            // This value is never read in this method. The default order-type filter is filled in
            // by IdentifyCommandArguments.
            int ordTypeIndex                    = OP.UwsDef.OrdTypeIndex;
            OP.UpdateP2PCheckInfo();
            IdentifyCommandArguments();

            // Repeat the search until a check is found or the user declines to wait. Before each
            // retry, the open-checks event gives listeners a chance to refresh the list.
            while (true)
            {
                OP.SetPromptArea(EPromptsIds.RETRIEVING_CHECKS);
                checkSummary = GetCheckSummary();
                OP.SetReadyPrompt();

                if (checkSummary != null)
                    break;

                if (!OP.AskQuestion(EConfirmIds.NO_MORE_CHECKS))
                {
                    // Declining turns off automatic next-check pickup as well as cancelling this
                    // command.
                    OP.OpsContext.AutoPickupNextCheck = false;
                    return CommandResult.Cancelled;
                }

                OpsCheckForOpenChecksEventArgs eventArgs = new OpsCheckForOpenChecksEventArgs();
                OP.RaiseEvent(eventArgs);
            }

            CheckSummaryData checkSummaryData = OP.GetCheckSummaryData((int)OP.UwsDef.WorkstationID, checkSummary);
            if (!PickUpCheckUtils.ConfirmCheckIfNecessary(OP, ETitlesIds.CHECK_PICKUP, false, checkSummaryData))
                return CommandResult.Cancelled;

            return CommandResult.Success;
        }

        private CGwCheckSummary GetCheckSummary()
        {
            CheckListFilter filter = PickUpCheckUtils.GetCheckFilter(OP, (int)OP.CurrentWsRvcId, true);
            CGwCheckSummary nextCheckSummary = null;
            foreach (CGwCheckSummary checkSummary in OP.CheckInfoRepository.GetFilteredList(filter))
            {
                // Only checks that belong to no workstation (id 0) or to this workstation are
                // candidates. Among them, the one with the earliest check time wins.
                if (checkSummary.mWorkstationDbId == 0 || checkSummary.mWorkstationDbId == (int)OP.UwsDef.WorkstationID)
                {
                    if ((nextCheckSummary == null) || (checkSummary.mCheckTime < nextCheckSummary.mCheckTime))
                    {
                        DbOrderType ordType = OP.DataStore.ReadOrderTypeByID(new DbKey.OrdTypeID(checkSummary.mOrderTypeDbId));
                        // OrderType.list is shared, static-style state set by
                        // IdentifyCommandArguments. A check whose order type index is not in it is
                        // skipped.
                        if (ordType != null && OrderType.list.Contains(ordType.OrdTypeIndex))
                        {
                            // A check closed moments ago may still appear in the list, so it is
                            // skipped rather than picked up again.
                            if (OP.OpsContext.HasCheckClosedRecently(checkSummary.mGuid.ToString()))
                            {
                                LogUtils.LogAlways(string.Format("Skipping the check {0} during pickup as it's found to be just closed", checkSummary.mGuid.ToString()), EGatewayAppParams.LOG_ZONE_INDEX.OPS);
                            }
                            else
                            {
                                nextCheckSummary = checkSummary;
                            }
                        }
                    }
                }
            }

            return nextCheckSummary;
        }

        private void IdentifyCommandArguments()
        {
            if (!StringUtils.IsBlank(InitiatingCommand.Arguments))
            {
                // An "ordertype" argument replaces the list with the indexes it names. "Automatic"
                // fills the list only when none exists yet. No arguments resets the list to this
                // workstation's order type.
                if (InitiatingCommand.Arguments.ToLower().Contains("ordertype"))
                {
                    OrderType.list = new List<int>();
                    PopulateOrderTypeList();
                }
                else if (InitiatingCommand.Arguments.Equals(Automatic) && (OrderType.list == null))
                {
                    OrderType.list = new List<int>();
                    OrderType.list.Add(OP.UwsDef.OrdTypeIndex);
                }
            }
            else if (StringUtils.IsBlank(InitiatingCommand.Arguments))
            {
                OrderType.list = new List<int>();
                OrderType.list.Add(OP.UwsDef.OrdTypeIndex);
            }
        }

        private void PopulateOrderTypeList()
        {
            string[] splits = null;
            splits = InitiatingCommand.Arguments.Split(new char[] {':'});
            // Each segment after the first ':' holds one index. For example, "ordertype:2:5;x"
            // gives the list 2, 5. Text after a ';' in a segment is dropped, and values that do
            // not parse are ignored.
            if (splits.Length > 1) //Arguments has list of order type indexes
            {
                for (int index = 1; index < splits.Length; index++)
                {
                    int val;
                    if (splits[index].Contains(";"))
                    {
                        int semiIndex = splits[index].IndexOf(";");
                        splits[index] = splits[index].Remove(semiIndex, (splits[index].Length - semiIndex));
                    }
                    if (MathUtils.StringToInt32(splits[index], out val) == MathUtils.ToIntResult.SUCCESS)
                    {
                        OrderType.list.Add(val);
                    }
                }
            }
        }

        private bool AutomaticRequest()
        {
            if (InitiatingCommand.Arguments == null)
            {
                return false;
            }

            if (InitiatingCommand.Arguments.Length == 0)
            {
                return false;
            }

            return InitiatingCommand.Arguments.Contains(PickUpNextCheck.Automatic);
        }
    }

    [CommandHandler(CommandCategory.Operations, "cmdFindSuspendedCheck", EDisplayType.NUMERIC, EUIIndex.Bottom)]
    internal class FindSuspendedCheck : CommandHandlerBase
    {
        #region CommandHandler Event Methods

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool ModifiesOpenClosedCheckState()
        {
            return true;
        }

        // Produce nice log messaging to indicate when P2P is trying to perform some action and being disallowed due to online mode
        // NB ... this only catches things like keys/menu-items processing user input and then translating it to an OPS/EG command
        // If the command is just natively processed it won't go through here regardless
        private void LogAlwaysToCSLog(string s)
        {
            CoreLogging.LogAlways(s);
            PickUpCheckUtils.AddToCSLog(s);
        }

        protected override CommandResult AllowCommand()
        {
            // Suspended checks can only be found while CAPS is unavailable.
            if (OP.OfflineState.IsOnline)
            {
                LogAlwaysToCSLog("FindSuspendedCheck not allowed when CAPS is available");
                return new CommandResult(EErrorIds.FIND_SUSPENDED_NOT_ALLOWED_IN_ONLINE);
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            bool bNewChecks;
            // Refresh the peer-to-peer open-check data before searching, so a suspended check held
            // on another workstation can be found.
            if (!P2PCheckInfoRepository.Instance.UpdateP2POpenCheckSluData(out bNewChecks))
            {
                return new CommandResult(EErrorIds.FAILED_TO_UPDATE_P2P_DATA);
            }

            if (!OpsProcessor.FillSuspendedCheck(this))
            {
                return new CommandResult(EErrorIds.NO_SUSPENDED_CHECKS_FOUND);
            }

            return CommandResult.Success;
        }

        #endregion
    }

    [CommandHandler(CommandCategory.Operations, "cmdFindCheck", EDisplayType.NUMERIC, EUIIndex.Bottom, ECommandSource.BACK_OFFICE, ECoreParam.None, EPromptsIds.ENTER_CHECK_NUMBER)]
    internal class FindCheck : PickUpCheck
    {
        #region CommandHandler Event Methods

        DbKey.RevCtrID mRvcId;
        DbKey.DiningTableID mDiningTableId;
        int mCheckNumber;
        ETitlesIds mDialogBoxTextId = ETitlesIds.FIND_CHECK;

        private void LogAlwaysToCSLog(string s)
        {
            CoreLogging.LogAlways(s);
            PickUpCheckUtils.AddToCSLog(s);
        }

        private CommandResult ValidateUse(string context)
        {
            // Online use is blocked unless the ALLOW_ONLINE_FIND_CHECK client registry value is
            // set. The same test runs in AllowCommand and again before each search.
            if (OP.OfflineState.IsOnline && !SimphonyUtilities.Common.RegistryUtils.GetPosClientBoolValue(SimphonyUtilities.Common.RegistryKeyConstants.ALLOW_ONLINE_FIND_CHECK, false))
            {
                string msg = string.Format("{0} not allowed when CAPS is available", context);
                LogAlwaysToCSLog(msg);
                return new CommandResult(EErrorIds.FIND_SUSPENDED_NOT_ALLOWED_IN_ONLINE);
            }

            return CommandResult.Success;
        }

        protected override CommandResult AllowCommand()
        {
            CommandResult result = ValidateUse("FindCheck");
            if (result.IsFailed)
            {
                return result;
            }

            return base.AllowCommand();
        }

        protected override CommandResult IdentifyCheck(out CGwCheckSummary checkSummary)
        {
            checkSummary = new CGwCheckSummary();
            // Parameters pick up that are specific to FindCheck
            DbDiningTable diningTable;
            // Check number, table and GUID are all optional. Any one of them is enough for
            // FindTheCheck to search.
            mCheckNumber = GetCheckNumber(this.mDialogBoxTextId);
            GetTableNumber(out checkSummary.mTableObj, out diningTable, this.mDialogBoxTextId, EPromptsIds.WHICH_TABLE_NUMBER);
            if (diningTable != null)
            {
                mDiningTableId = diningTable.DiningTableID;
            }

            // The guid is stored in the registry, the checkSummary.mGuid requires a non-string conversion.
            string guidString = SimphonyUtilities.Common.RegistryUtils.GetPosClientStringValue(SimphonyUtilities.Common.RegistryKeyConstants.FIND_CHECK_GUID, "");
            // The GUID comes from the client registry, not from the command. An empty value is
            // still converted, and FindTheCheck later drops a GUID that is not valid.
            checkSummary.mGuid = ConvertUtils.StringToCGwDruid(guidString);
            if (!String.IsNullOrEmpty(guidString))
            {
                string guidMessage = "Will find check GUID " + guidString;
                OP.ShowMessage(guidMessage);
            }

            return CommandResult.Success;
        }

        protected override CommandResult IdentifyRvc(out DbKey.RevCtrID rvcId)
        {
            // If the RVC prompt fails, the current RVC is used and the step still succeeds, so
            // Find Check is never cancelled here.
            CommandResult promptResult = OP.PromptForRvc(this.mDialogBoxTextId, out rvcId);
            if (promptResult.IsFailed)
            {
                rvcId = OP.CurrentWsRvcId; // Allow the Find Check to cross RVCs if the user does not specify one.
            }

            mRvcId = rvcId;
            return CommandResult.Success;
        }

        protected override CommandResult ReadTheCheck(CommandResult result, string guid, out CGwCheck check, out bool overrideOpenOnSystem, out bool overrideOwnedByOfflineUws)
        {
            result  = FindTheCheck(ELogLevel.OFF, this, result, guid, mRvcId, mCheckNumber, mDiningTableId, out check, out overrideOpenOnSystem, out overrideOwnedByOfflineUws);

            return result;
        }

        /// <summary>
        /// Common method for finding a check, that is called by FindCheck and AddOrderCheck
        /// </summary>
        private CommandResult FindTheCheck(ELogLevel level, CommandHandlerBase ch, CommandResult result, string guid, DbKey.RevCtrID rvcId, int checkNumber, DbKey.DiningTableID diningTableId, out CGwCheck check, out bool overrideOpenOnSystem, out bool overrideOwnedByOfflineUws)
        {
            check = null;
            overrideOpenOnSystem = false;
            overrideOwnedByOfflineUws = false;

            string msg;
            try
            {
                string context = "FindCheck: ";
                // drop the guid if it is not valid

                if (PickUpCheckUtils.GuidIsValid(guid))
                {
                    context += string.Format(" GUID:{0}", guid.ToString());
                }
                else
                {
                    guid = null;
                }

                if (rvcId.Valid)
                    context += string.Format(" RVC:{0}", rvcId.ToString());

                if (checkNumber != 0)
                    context += string.Format(" Check:{0}", checkNumber);

                if (diningTableId.Valid)
                    context += string.Format(" Table:{0}", diningTableId.ToString());

                CommandResult resultStatus = ValidateUse(context);
                if (resultStatus.IsFailed)
                {
                    return resultStatus;
                }

                // With no GUID, no check number and no valid table, there is nothing to search
                // for, so the command is cancelled with an error shown.
                if (string.IsNullOrEmpty(guid) && checkNumber == 0 && !diningTableId.Valid)
                {
                    msg = string.Format("{0} failed as called with no valid search params", context);
                    LogAlwaysToCSLog(msg);
                    ch.OP.ShowError(EErrorIds.FIND_CHECK_EMPTY_SEARCH);
                    return CommandResult.Cancelled;
                }

                // This privilege is checked only after the search criteria are known, so the log
                // line can include them.
                if (!ch.OP.CheckEmployeeTransAuth(TransactionPrivileges.LookupCheck, EAuthorizationIds.LOOKUP_CHECK))
                {
                    CoreLogging.LogAlways(string.Format("{0} failed as called with no priv", context));
                    return CommandResult.Cancelled;
                }

                CoreLogging.Log(ELogLevel.INFO, context);

                ReadPickupCheckParameters parameters = new ReadPickupCheckParameters();
                // The first search looks locally, without CAPS.
                parameters.OfflineFromCaps = true;       // first search local
                parameters.CheckGuid = guid;
                parameters.CheckNumber = checkNumber;
                parameters.RvcDbId = rvcId;
                parameters.TableDbId = diningTableId;
                parameters.IsOpenCheck = true;

                result = FindACheck(ch.OP, ch, ch.CS.GuestCheck, parameters, ref check, ref overrideOpenOnSystem, ref overrideOwnedByOfflineUws);
                if (result.IsSuccess)
                {
                    CoreLogging.Log(ELogLevel.INFO, () => { return string.Format("{0} success", context); });
                    return result;
                }

                // When this CAPS error wraps "open check not owned", it means several local checks
                // matched. The user picks one from parameters.mUniqueWsChecks, and the search runs
                // again with that check's GUID.
                if ((result.Id == EErrorIds.CAPS_ERROR) && (result.InnerResult != null) && (result.InnerResult is PosCoreResult) && (((PosCoreResult)result.InnerResult).Id == PosCoreText.EPosCoreResultIds.WS_OPEN_CHECK_NOT_OWNED))
                {
                    // multiple unique checks were found locally
                    if (parameters.CheckGuid != null)
                    {
                        msg = string.Format("{0} failed as multiple unique checks found", context);
                        LogAlwaysToCSLog(msg);
                        return result;
                    }
                    if ((parameters.mUniqueWsChecks == null) || (parameters.mUniqueWsChecks.Count == 0))
                    {
                        msg = string.Format("{0} failed as multiple unique checks found but none returned", context);
                        LogAlwaysToCSLog(msg);
                        return result;
                    }

                    msg = string.Format("{0} [{1}] multiple unique checks found", context, parameters.mUniqueWsChecks.Count);
                    LogAlwaysToCSLog(msg);
                    foreach (CGwCheckSummary checkSummary in parameters.mUniqueWsChecks)
                    {
                        msg = checkSummary.ToString();
                        LogAlwaysToCSLog(msg);
                    }

                    CGwCheckSummary selectedCheck = null;
                    if (!PickUpCheckUtils.RunRequestAndCheckUserResponse(OP, ref selectedCheck, parameters.mUniqueWsChecks, ETitlesIds.CHECK_PICKUP).IsSuccess) 
                    {
                        msg = string.Format("{0} user declined to select from multiple unique checks", context);
                        LogAlwaysToCSLog(msg);
                        return CommandResult.Cancelled;
                    }

                    parameters.CheckGuid = ConvertUtils.CGwDruidToString(selectedCheck.mGuid);
                    msg = string.Format("{0} searching again this time for check GUID [{1}]", context, parameters.CheckGuid);
                    LogAlwaysToCSLog(msg);

                    // OK so we know the check guid we seek,so have another attempted do the pickup
                    result = FindACheck(ch.OP, ch, ch.CS.GuestCheck, parameters, ref check, ref overrideOpenOnSystem, ref overrideOwnedByOfflineUws);
                    if (result.IsSuccess)
                    {
                        LogAlwaysToCSLog(string.Format("{0} second search by GUID success", context));
                        return result;
                    }

                    LogAlwaysToCSLog(string.Format("{0} second search by GUID failed {1}", context, result));
                    return result;
                }

                LogAlwaysToCSLog(string.Format("{0} failed {1}", context, result));
                return result;
            }
            catch (Exception e)
            {
                // An exception is logged and the method falls through to Cancelled, so it never
                // reaches the caller. The out values stay at their initial null and false.
                CoreLogging.LogAlways("FindTheCheck exception", e);
            }

            return CommandResult.Cancelled;
        }

        private CommandResult FindACheck(OpsProcessor OP, CommandHandlerBase CH, GuestCheck guestCheck, ReadPickupCheckParameters parameters, ref CGwCheck check, ref bool overrideOpenOnSystem, ref bool overrideOwnedByOfflineUws)
        {
            try
            {
                OP.SetPromptArea(EPromptsIds.RETRIEVING_CHECKS);
                CommandResult result = PickUpCheckUtils.ReadCheckWithOverrides(OP, CH, CH.CS.GuestCheck, parameters, ref check, ref overrideOpenOnSystem, ref overrideOwnedByOfflineUws);
                // The ready prompt is not restored if ReadCheckWithOverrides throws.
                OP.SetReadyPrompt();

                return result;
            }
            catch (Exception e)
            {
                CoreLogging.LogAlways("FindCheck exception", e);
            }

            return CommandResult.Cancelled;
        }

        #endregion
    }

    [CommandHandler(CommandCategory.Operations, "cmdPrintStatus", EUIType.TOUCH, EDisplayType.LIST, EUIIndex.Bottom, ECommandSource.BACK_OFFICE, ECoreParam.None, EPromptsIds.ENTER_NOTE, OrderPriority.CheckNoChecking)]
    internal class PrintStatus : CommandHandlerBase
    {
        #region CommandHandler Event Methods

        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            // This runs even with no employee and no transaction. The command data is passed to
            // the print manager without checks.
            PrintManager.UpdateJob(OP.CheckSession, InitiatingCommand.Data);
            return CommandResult.Success;
        }

        #endregion
    }
}
