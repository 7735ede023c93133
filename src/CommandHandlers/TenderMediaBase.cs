/*
 * Runs a tender media command against the current guest check for payments, service totals,
 * pickups and loans. BaseRunCommand applies shared gates first: seat filtering, privilege group,
 * placeholders, beverage control and a SIM preview. It then dispatches by tender type to Payment,
 * ServiceTotal or PickupLoan. Payment builds and adds a tender detail with its references, records
 * change on overpayment and closes the check once TotalDue is zero; ServiceTotal adds a total
 * detail only when tax state changed. Both end in EndOfSalesTransaction, which prints and posts,
 * splits memo checks under seat filtering and either starts a new round, keeps the transaction
 * open or closes it, with all steps sharing state through CS and OP.
 */
using Elmetor.Les.PosDevices;
using Elmetor.LES.MWS.Utils;
using Elmetor.Ops.CommandHandlers.CashManagementHandlers.Utils;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.Hardware;
using Elmetor.Ops.Input;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using Elmetor.Payment;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Operations.BanquetCheckPrint;
using static Elmetor.Ops.OpsContext;
using SimphonyDataStore = Elmetor.PosCore.Extensibility.DataStore;
using Elmetor.Ops.Reports;
using SimphonyDataStoreBase = Elmetor.PosCore.Extensibility.DataStore.DataStoreBase;
using Elmetor.PosCore.Extensibility;
using System.IO.Ports;
using System.Text;
using static Elmetor.Ops.Utility;
using System.Threading;
using ELMETOR.myLabor;
using Elmetor.CashManagement;
using Ionic.Zip;
using Elmetor.PosCore.FulfillmentOrderTypes;
using Elmetor.Ops.DTO;
using SimphonyUtilities.Common;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Generic tender media class
    /// </summary>
    internal abstract class TenderMediaBase : CommandHandlerBase
    {
        /// <summary>
        /// Indicates handler is allowed in no transaction
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// Indicates handler is allowed when void state is active
        /// </summary>
        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        /// <summary>
        /// Returns if this command can be executed when there are placeholders on the check
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            // The state tests run first; only when they pass is the parent-detail completeness
            // check consulted, so its result is returned only for a state that is otherwise valid.
            CommandResult result = TestState(TestValidSalesLevel | TestNotItemWeighed | TestCashierActive);
            if (!result.IsSuccess)
            {
                return result;
            }
            return ParentDetailIsComplete();
        }

        /// <summary>
        /// Applications returns true if it changes the TransState.Active flag.
        /// </summary>
        protected override bool ModifiesOpenClosedCheckState()
        {
            return true;
        }

        /// <summary>
        /// Indicates if the beverage control code should be executed
        /// </summary>
        private bool ShouldValidateBeverageControl(TenderInfo tmedInfo)
        {
            // Beverage control is skipped for fire-now tenders, for Payment-type tenders, when
            // payment data is already attached and for send-order tenders; in every other case
            // BaseRunCommand calls CheckBeverageControl.
            return !(CS.LineFlags.TF_FIRE_NOW_TMED ||
                tmedInfo.TmedDef.TendMedType == TenderTypes.Payment ||
                tmedInfo.PaymentData != null ||
                tmedInfo.TmedDef.SendOrder);
        }

        /// <summary>
        /// Runs the tender media command for the given tender
        /// </summary>
        /// <param name="tmedInfo"></param>
        protected CommandResult BaseRunCommand(TenderInfo tmedInfo)
        {
            // result starts as Cancelled. skipServiceTotalFieldSetting starts true and only
            // Payment overwrites it, with its checkClosed output; for service totals, pickups and
            // loans it stays true, so the SIM tender event loop after the switch never runs for
            // them.
            CommandResult result = CommandResult.Cancelled;
            bool skipServiceTotalFieldSetting = true;

            // filtering active
            if (CS.GuestCheck.FilteringActive)
            {
                // filtering wants to print a memo check with this
                // tender media
                if (tmedInfo.TmedDef.PrintMemoChk == false)
                {
                    return new CommandResult(EErrorIds.tmedNoLargeFonts);
                }

                // With EnableQuebecSRM on, a seat-filtered tender is also refused outside waste
                // mode unless OP.DebugQuebecSrm is above 2; it reuses the error id of the
                // memo-check test above.
                if (OP.TransactionState.PropertyParm.General.EnableQuebecSRM && CS.GuestCheck.IsWasteActive == false && OP.DebugQuebecSrm <= 2)
                {
                    return new CommandResult(EErrorIds.tmedNoLargeFonts);
                }

                // if final payment tender and all seats
                // printed in filter session reset session
                if (tmedInfo.TmedDef.TendMedType == TenderTypes.Payment
                    && CS.GuestCheck.GetSeatsInDetail().Count == CS.GuestCheck.Detail.SeatFilter.Count)
                {
                    // The reset happens only for a payment whose filter holds as many seats as
                    // GetSeatsInDetail returns, e.g. seats 1 to 3 on the check with all three
                    // filtered; PrintCount is zeroed with it so the next filtered session starts
                    // from no prints.
                    CS.GuestCheck.ResetSeatFilter();
                    CS.GuestCheck.PrintCount = 0;
                }
            }

            TransactionPrivileges tp;
            // A tender already authorized upstream (privilegeAuthorizion set) skips this check;
            // otherwise a tender in privilege group 1 to 3 needs the matching TmedGroup privilege,
            // and failing it cancels before the check is changed.
            if (!tmedInfo.privilegeAuthorizion
                && GetTmedTransactionPrivilege(tmedInfo.TmedDef, out tp))
            {
                if (!OP.CheckEmployeeTransAuth(tp, EAuthorizationIds.Use))
                {
                    return CommandResult.Cancelled;
                }
            }

            // For TMED's with Cash Management, set the item ID off the check
            if (true == tmedInfo.TmedDef.AffectsCashManagement)
            {
                // The cash-management item id is resolved for this tender's object number before
                // any type-specific handling, because Payment later copies tmedInfo.CmItemId onto
                // the detail and passes it to the receptacle and server-bank checks.
                tmedInfo.SetCmItemId(CS.GuestCheck.GetCmItemId(DS, tmedInfo.TmedDef.ObjectNumber, CMDbItemType.TenderMedia));
            }

            // Placeholder confirmation runs before beverage control and the SIM preview, so an
            // operator who declines stops the command with no event raised.
            result = CheckForPlaceholders(tmedInfo);
            if (result.IsFailed)
            {
                return result;
            }

            if (ShouldValidateBeverageControl(tmedInfo))
            {
                result = CheckBeverageControl();
                if (result.IsFailed)
                {
                    return result;
                }
            }

            // check if sim liquid should be prompted
            OpsTmedEventArgs tmedArgs = null;
            // Only non-Payment tenders get this SIM preview; Payment raises its own SIM event
            // inside Payment, and only for interface tenders with CallIsl set. A rejected preview
            // returns Cancelled before the switch, so no handler runs.
            if (tmedInfo.TmedDef.TendMedType != TenderTypes.Payment)
            {
                tmedArgs = GetTmedEventArgs(tmedInfo, OP, CS, CommandProcessor.OP.ExtensibilityDataStore, CS.GuestCheck);
                tmedArgs.SetTndrEventPreview();
                var simResult = RaiseSimEvent(tmedArgs);

                if (!simResult.IsSuccess)
                {
                    OpsLogger.LogAlways(tmedArgs.Description + " Cancelled by SIM Script");
                    return CommandResult.Cancelled;
                }
            }

            switch (tmedInfo.TmedDef.TendMedType)
            {
                case TenderTypes.Payment:
                    // Payment and service total are both refused while the RVC
                    // Confirm.OrderTypeSubttl option is on and TF_NO_CNCL_STTL is still false.
                    if (CS.RvcParm.Confirm.OrderTypeSubttl && !CS.TF_NO_CNCL_STTL)
                    {
                        return (new CommandResult(EErrorIds.ordertpeSub));
                    }
                    OpsLogger.LogGeneralFlow(() => "Payment - start");
                    // Payment reports through its out value whether it closed the check; that
                    // value becomes skipServiceTotalFieldSetting, so the SIM tender event below is
                    // raised only after a payment that left the check open.
                    result = Payment(tmedInfo, out skipServiceTotalFieldSetting);
                    OpsLogger.LogGeneralFlow(() => "Payment - complete");
                    break;
                case TenderTypes.ServiceTotal:
                    if (CS.RvcParm.Confirm.OrderTypeSubttl && !CS.TF_NO_CNCL_STTL )
                    {
                        return (new CommandResult(EErrorIds.ordertpeSub));
                    }
                    // Service total under seat filtering needs a privilege: the memo-check one
                    // when any filtered seat was already printed, otherwise the one-seat
                    // privilege.
                    if (CS.GuestCheck.FilteringActive)
                    {
                        // filtering wants to print a memo check with this
                        // tender media
                        if (CS.GuestCheck.Detail.SeatFilter != null && CS.GuestCheck.Detail.SeatFilter.Any(s => CS.GuestCheck.SeatPrinted(s)))
                        {
                            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.SrvcTotalMemo, EAuthorizationIds.ServiceTransactionTotalOnMemoCheck))
                            {
                                return CommandResult.Cancelled;
                            }
                        }
                        else
                        {
                            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.SrvcTotalSeat, EAuthorizationIds.ServiceTransactionTotalOneSeat))
                            {
                                return CommandResult.Cancelled;
                            }
                        }
                    }


                    CLogger ctlogger = new CLogger("Service Total");
                    result = ServiceTotal(tmedInfo);
                    ctlogger.End(result);
                    break;
                case TenderTypes.Pickup:
                case TenderTypes.Loan:
                    OP.ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(true);
                    CLogger ltlogger = new CLogger("Pickup or Loan");
                    result = PickupLoan(tmedInfo);
                    ltlogger.End(result);
                    break;
                default:
                    // Any other tender type fails with noBackoff without touching the check.
                    return new CommandResult(EErrorIds.noBackoff);
            }

            // check if sim liquid should be prompted
            if (result.IsSuccess)
            {
                // Only the first tender detail of the current round is used: the loop breaks after
                // one pass, or at once when skipServiceTotalFieldSetting is set. An empty round
                // raises nothing.
                var tmedDtl = CS.GuestCheck.Detail.GetCurrentRoundTenderMediaList();

                foreach (DbTenderMediaDetail tmd in tmedDtl)
                {
                    if (skipServiceTotalFieldSetting)
                    {
                        break;
                    }
                    tmedArgs = GetTmedEventArgs(tmedInfo, tmd, CS, CommandProcessor.OP.ExtensibilityDataStore, CS.GuestCheck);
                    tmedArgs.SetTndrEvent();
                    // pass .TndrEvent because the transcation was finished - no additional modification possible
                    RaiseSimEvent(tmedArgs);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets guest count from keyboard area or by user input
        /// </summary>
        protected void GetGuestCount()
        {
            int guestCount = 0;
            // Loops until a count is accepted. A cancelled or empty entry falls back to the
            // check's current guest count, but when that is zero the operator must enter one. A
            // count above Confirm.MaxGuest needs a yes to excdMaxCount; e.g. with MaxGuest 20,
            // entering 25 and answering no prompts again. MaxGuest of 0 or less disables the
            // limit, and the entry range is 0 to 9999.
            while (true)
            {
                if (!OP.GetNumberFromKeyboardAreaOrUser(
                        ETitlesIds.anyKeyContinue, EPromptsIds.enterCount, null, 0, 9999, out guestCount))
                {
                    if (CS.GuestCheck.CurrentBaseTotals.GuestCount == 0)
                    {
                        OP.ShowError(EErrorIds.additionalCoverRequired);
                        continue;
                    }

                    guestCount = CS.GuestCheck.CurrentBaseTotals.GuestCount;
                }

                if ((CS.RvcParm.Confirm.MaxGuest <= 0) || (guestCount <= CS.RvcParm.Confirm.MaxGuest) || OP.AskQuestion(EConfirmIds.excdMaxCount, CS.RvcParm.Confirm.MaxGuest))
                {
                    break;
                }
            }

            UpdateGuestCount(guestCount);
        }

        /// <summary>
        /// Updates guest counts
        /// </summary>
        /// <param name="covers"></param>
        protected void UpdateGuestCount(int covers)
        {
            // All four cover fields get the same value, and TF_COVER_KEY_USED marks the count as
            // entered by hand.
            CS.GuestCheck.ManualCovers = covers;
            CS.GuestCheck.TF_COVER_KEY_USED = true;
            CS.GuestCheck.Covers = covers;
            CS.GuestCheck.CurrentBaseTotals.GuestCount = covers;
        }

        /// <summary>
        /// Inititates autofire
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="fireDateTime"></param>
        /// <returns></returns>
        internal static CommandResult InitiateAutofireRequest(OpsProcessor OP, DateTime fireDateTime)
        {
            // Prompts for a fire date and time starting at fireDateTime. The day limit is the RVC
            // autofire MaxDays, replaced by the order method's FutureOrderMaxDays on DTO checks.
            // On success the chosen time is stored as UTC together with this workstation's id.
            var checkSession = OP.CheckSession;
            var req = new DateTimeRequest();
            var translationInformation = new TranslatedText();

            req.Title = new TransTextString(EDialogIds.PickUpCheckTitle, translationInformation);
            req.Prompt = new TransTextString(EDialogIds.PickUpCheckPrompt, translationInformation);

            req.Value = fireDateTime;

            req.Init(OP.Text, EDialogIds.PickUpCheckTitle, EDialogIds.PickUpCheckPrompt);

            req.MaxDaysToAutoFire = checkSession.GuestCheck.RvcParmDef.Autofire.MaxDays;
            if (checkSession.GuestCheck.IsDTOCheck)
            {
                req.MaxDaysToAutoFire = checkSession.GuestCheck.OrderMethod.FutureOrderMaxDays;
            }
            req.Is24HrTimeFmt = OP.TransactionState.PropertyParm.General._24HrTimeFmt;
            OP.RunRequest(req);

            // A cancelled dialog returns Failure and leaves the check's autofire fields untouched.
            if (!req.Success)
            {
                return CommandResult.Failure;
            }

            // pickup checks are not allowed to be autofire checks while
            // when credit price is outstanding and the fire time
            // is not the current business date.
            if (checkSession.GuestCheck.IsPickup
                && checkSession.GuestCheck.CaOutstanding
                && !checkSession.GuestCheck.IsFireTimeCurrentBusinessDate(OP.DataStore, OP.TransactionState.PropertyParm.HierUnit.PropertyID, req.Value))
            {
                return new CommandResult(EErrorIds.pickupCheckAutofireOutsideOfBusinessDayNotAllowed);
            }
            // req.Value holds the local time from the dialog; ToUniversalTime converts it before
            // storage, matching UpdateAFPickupCheck, which calls ToLocalTime on TimeToFire for
            // display.
            checkSession.GuestCheck.SetAutofireFields(req.Value.ToUniversalTime(), checkSession.UwsDef.WorkstationID);
            return CommandResult.Success;
        }

        /// <summary>
        /// Autofire processing for pickup checks
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="chb"></param>
        /// <returns></returns>
        internal static CommandResult UpdateAFPickupCheck(OpsProcessor OP, CommandHandlerBase chb)
        {
            // Re-confirms the fire time of a pickup autofire check. Unless a DTO check's scheduled
            // time was changed, the operator picks Yes to edit the time, No to keep it, Send Now
            // to drop autofire or Cancel; No and an online Send Now return Success.
            var checkSession = OP.CheckSession;
            CommandResult result = CommandResult.Success;

            // If an DTO check is reopened and scheduled pickup time is changed by CustomerOnLine then
            // set the fire time as scheduled pickup time and don't open the popup to set a new time
            if (checkSession.GuestCheck.IsDTOCheck
                && OP.OpsContext.DeliveryTakeoutInfo.ScheduledDateTimeChanged)
            {
                // Re-applying the stored TimeToFire refreshes the autofire fields with this
                // workstation's id without changing the time.
                checkSession.GuestCheck.SetAutofireFields(checkSession.GuestCheck.TimeToFire, checkSession.UwsDef.WorkstationID);
            }
            else
            {
                // DateTime should display in local time.
                DateTime tim = checkSession.GuestCheck.TimeToFire.ToLocalTime();
                // The stored UTC fire time is shown as local short date and short time joined by a
                // space, which fills the prompt's single format argument.
                string timText = tim.ToShortDateString() + " " + tim.ToShortTimeString();
                object[] arg = { timText };
                ITranslatableString timePrompt = new TranslatableFormatter(
                        new TransTextString(EDialogIds.PickUpCheckPromptMsg, OP.OpsContext.OpsProcessor.Text), arg);

                ITranslatableString afPrompt = new TransTextString(EDialogIds.PickUpCheckNo, OP.OpsContext.OpsProcessor.Text);
                // Handheld terminals and iPod devices get a separate No-prompt text.
                if (OP.IsHandheldTerminal || OP.OpsContext.iOSDeviceType == IOSDeviceType.iPod)
                {
                    afPrompt = new TransTextString(EDialogIds.PickUpCheckNoOnHandheld, OP.OpsContext.OpsProcessor.Text);
                }

                // The third argument to the question is true only when the employee passes the
                // ImmediateReentry authorization check, which runs before the question is shown.
                bool showReentryAutoFireOption = true;
                if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.ImmediateReentry, EAuthorizationIds.ImmediateReentry))
                {
                    showReentryAutoFireOption = false;
                }

                Result res = OP.OpsContext.OpsProcessor.AskYesNoSendNowCancelQuestion(timePrompt, afPrompt, showReentryAutoFireOption);
                switch (res)
                {
                    case OpsText.Result.YES:
                        // Editing the time needs the role's AuthEditDateTimeAutofireChk privilege
                        // or a passed ImmediateReentry authorization; DTO checks then use the DTO
                        // future-order input, others reopen the date-time dialog at the current
                        // fire time.
                        if (/*Control parameter: Ignore Authority */ !checkSession.EmplSession.RolePrivileges.AuthEditDateTimeAutofireChk
                         && !OP.CheckEmployeeTransAuth(TransactionPrivileges.ImmediateReentry, EAuthorizationIds.ImmediateReentry)) // Manager override
                        {
                            result = new CommandResult(EErrorIds.authPrivFailure);
                        }
                        else if (checkSession.GuestCheck.IsDTOCheck)
                        {
                            result = ChangePickupOrDeliveryDateTime.RunDTOFutureInputRequest(OP, chb);
                        }
                        else
                        {
                            result = InitiateAutofireRequest(OP, checkSession.GuestCheck.TimeToFire.ToLocalTime());
                        }
                        break;

                    case OpsText.Result.NO:
                        checkSession.GuestCheck.SetAutofireFields(checkSession.GuestCheck.TimeToFire, checkSession.UwsDef.WorkstationID);
                        break;

                    case OpsText.Result.SENDNOW:
                        // Send Now clears autofire only online; offline it returns
                        // InvalidWhileOffline and the fire time stays as it was.
                        if (OP.OfflineState.IsOfflineState)
                        {
                            result = new CommandResult(EErrorIds.InvalidWhileOffline);
                        }
                        else
                        {
                            checkSession.GuestCheck.ResetAutoFireFields();
                        }
                        break;

                    case OpsText.Result.CANCEL:
                        result = CommandResult.Cancelled;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Prompts the user for placeholders.
        /// </summary>
        /// <param name="tmedInfo">The tender media info.</param>
        /// <returns>command result</returns>
        protected CommandResult CheckForPlaceholders(TenderInfo tmedInfo)
        {
            // PromptForMissingPlaceholders acts as a once-only switch: every successful path sets
            // it false, so a later call for the same tender returns Success without asking; a
            // cancel leaves it set.
            if (!tmedInfo.PromptForMissingPlaceholders)
            {
                return CommandResult.Success;
            }

            // Payment tenders ask under Paymentmissing, every other tender type under
            // Tendermissing.
            EAuthorizationIds authToUse = EAuthorizationIds.Tendermissing;
            if (tmedInfo.TmedDef.TendMedType == TenderTypes.Payment)
            {
                authToUse = EAuthorizationIds.Paymentmissing;
            }
            // Only tenders marked NotAllowedWithPlaceholders are gated, and only while the check
            // totals report placeholders. An employee holding MatchingAuthorization just confirms;
            // anyone else needs a passed authorization for it.
            if (tmedInfo.TmedDef.NotAllowedWithPlaceholders && CS.GuestCheck.CurrentBaseTotals.HavePlaceholders)
            {
                if (CS.EmplSession.RolePrivileges.GetPrivilege(TransactionPrivileges.MatchingAuthorization))
                {
                    if (OP.AskQuestion(EConfirmIds.MatchingPayment))
                    {
                        tmedInfo.PromptForMissingPlaceholders = false;
                        return CommandResult.Success;
                    }
                    return CommandResult.Cancelled;
                }
                if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.MatchingAuthorization, authToUse))
                {
                    return CommandResult.Cancelled;
                }
            }

            tmedInfo.PromptForMissingPlaceholders = false;
            return CommandResult.Success;
        }

        /// <summary>
        /// Called only from BaseRunCommand when ShouldValidateBeverageControl allows it. Waste
        /// mode, an inactive check, beverage control turned off for the RVC, or an earlier prompt
        /// on this line all return Success without counting beverages.
        /// </summary>
        protected CommandResult CheckBeverageControl()
        {
            // Default to success if nothing should be done
            CommandResult commandResult = CommandResult.Success;

            // If in waste more, there is no need to prompt about tender media taken during waste
            if (CS.GuestCheck.IsWasteActive)
            {
                return commandResult;
            }

            if (false == CS.GuestCheck.CheckTransactionIsActive)
            {
                return commandResult;
            }

            if (false == CS.RvcParm.General.UseBeverageCtrl)
            {
                return commandResult;
            }

            if (CS.LineFlags.TF_BEVERAGE_ALREADY_PROMPTED)
            {
                return commandResult;
            }

            int numBeverages = CS.GuestCheck.GetBeverageCount();
            
            // With UseCovForBevCtrl the check is short when beverages are fewer than covers, e.g.
            // 3 beverages for 4 covers; otherwise it is short only when no beverage is present.
            CS.GuestCheck.TF_INSUFF_BEVERAGE = CS.RvcParm.General.UseCovForBevCtrl ? (numBeverages < CS.GuestCheck.Covers) : (0 == numBeverages);
            if (CS.GuestCheck.TF_INSUFF_BEVERAGE == true)
            {
                // Both the check flag and the line flag are set before asking, so a later tender
                // on the same line skips this block even if the operator cancels now.
                CS.GuestCheck.TF_BEVERAGE_PROMPTED = true;
                CS.LineFlags.TF_BEVERAGE_ALREADY_PROMPTED = true;

                // Only special handling if tender is not allowed with insufficient amount of beverages
                if (CS.RvcParm.General.NoTmedWithInsuffBev)
                {
                    // Allow operator with security level to take tender with insufficient
                    // amount of beverages
                    if (CS.EmplSession.RolePrivileges.AuthTmedInsuffBev)
                    {
                        // With NoTmedWithInsuffBev on, an employee holding AuthTmedInsuffBev only
                        // confirms, while others must pass the TmedWithInsuffBev authorization and
                        // are not asked the beverage question.
                        commandResult = GetConfirmation(commandResult, numBeverages);
                    }
                    else
                    {
                        if (false == OP.CheckEmployeeTransAuth(TransactionPrivileges.TmedWithInsuffBev, EAuthorizationIds.TenderWithInsufficientBeverages))
                        {
                            commandResult = CommandResult.Cancelled;
                        }
                    }
                }
                else
                {
                    // With NoTmedWithInsuffBev off, every operator just confirms.
                    commandResult = GetConfirmation(commandResult, numBeverages);
                }
            }

            return commandResult;
        }

        /// <summary>
        /// Returns the incoming result unchanged when the operator answers yes and Cancelled
        /// otherwise. The cover-based wording fills in the beverage count and the covers, e.g. 3
        /// and 4.
        /// </summary>
        private CommandResult GetConfirmation(CommandResult result, int numBeverages)
        {
            // Check operator confirmation to continue
            ITranslatableString question;
            if (CS.RvcParm.General.UseCovForBevCtrl)
            {
                question = new TranslatableFormatter(
                    new TransTextString(EPromptsIds.tmedWithInsuffCovs, OP.Text),
                    new object[] { numBeverages.ToString(), CS.GuestCheck.Covers.ToString() });
            }
            else
            {
                question = new TransTextString(EPromptsIds.tmedWithInsuffBevs, OP.Text);
            }
            if (false == OP.AskQuestion(question))
            {
                result = CommandResult.Cancelled;
            }
            return result;
        }

        /// <summary>
        /// Maps PrivilegeGrp 1, 2 and 3 to the matching TmedGroup privilege and returns true; any
        /// other value, including 0, sets tp to 0 and returns false, which BaseRunCommand treats as
        /// no privilege required.
        /// </summary>
        protected bool GetTmedTransactionPrivilege(DbTenderMedia tmed, out TransactionPrivileges tp)
        {
            switch (tmed.PrivilegeGrp)
            {
                case 1:
                    tp = TransactionPrivileges.TmedGroup1;
                    return true;
                case 2:
                    tp = TransactionPrivileges.TmedGroup2;
                    return true;
                case 3:
                    tp = TransactionPrivileges.TmedGroup3;
                    return true;
                default:
                    tp = 0;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Runs a Payment-type tender. Problems found before the detail is built set cancel and res
        /// instead of returning: a cash payable returns at once, but any other payable still has
        /// its detail, references and payment record added to the check and then passed to
        /// Voider.ErrorCorrectAll before res is returned. On success, change is recorded on
        /// overpayment and, once TotalDue reaches zero, the check is closed through
        /// EndOfSalesTransaction.
        /// </summary>
        private CommandResult Payment(TenderInfo tmedInfo, out bool checkClosed)
        {
            // checkClosed stays false on every early return and on a partial payment; only the
            // fully paid branch sets it true.
            checkClosed = false;

            // if filtering active - no partial payment allowed
            if (CS.GuestCheck.FilteringActive)
            {
                CS.GuestCheck.TF_PMS_CHG_POSTED = true;
            }
            // TestPaymentAllowed and the employee meal prompt both run before the payable is
            // inspected, so a meal tender asks for the employee even when the payable turns out
            // unusable.
            CommandResult result = TestState(TestPaymentAllowed);

            if (result.IsFailed)
            {
                return result;
            }

            result = CheckForEmployeeMealTender(tmedInfo);
            if (result.IsFailed)
            {
                return result;
            }

            // ensure that is payment value
            if (tmedInfo.PaymentData == null || !(tmedInfo.PaymentData is PayableBase))
            {
                // A missing payable, or one not derived from PayableBase, fails with
                // mustHaveObject before the check changes.
                return new CommandResult(EErrorIds.mustHaveObject);
            }
            PayableBase pb = tmedInfo.PaymentData as PayableBase;

            // clear parameter types as it should not get stale (JES bug 211293)
            pb.CurrentFunction.ParameterTypes = null;
            bool cancel = false;
            CommandResult res = CommandResult.Cancelled;
            // A missing tender definition or one not of Payment type marks the attempt cancelled;
            // the error is cashTmedNotDefined for a cash payable and mustHaveObject otherwise.
            if (tmedInfo.TmedDef == null || tmedInfo.TmedDef.TendMedType != TenderTypes.Payment)
            {
                cancel = true;
                if (tmedInfo.PaymentData is PayableCash)
                {
                    res = new CommandResult(EErrorIds.cashTmedNotDefined);
                }
                else
                {
                    res = new CommandResult(EErrorIds.mustHaveObject);
                }
            }

            // Deposit validation runs only if nothing cancelled yet; deposits totalling more than
            // the rental items cancel the attempt.
            if (!cancel && !ValidateDepositAmount())
            {
                cancel = true;
                res = new CommandResult(EErrorIds.seatFilterActive);
            }

            // The guest count prompt runs only when this tender covers the whole amount due in
            // absolute terms; e.g. due 30.00 with 40.00 tendered prompts, 20.00 tendered does not.
            // TF_SKIP_COVER_AUTOSVC_CALC is set together with the new count.
            if (!cancel && CS.RvcParm.Confirm.PromptGuestCountWhenPostingFinalTender && Math.Abs(CS.GuestCheck.TotalDue) <= Math.Abs(tmedInfo.Total))
            {
                GetGuestCount();
                CS.GuestCheck.TF_SKIP_COVER_AUTOSVC_CALC = true;
            }
            
            OpsTmedEventArgs tmedArgs = null;
            // Interface tenders with CallIsl raise a SIM event with change due computed against
            // the current TotalDue. A cancelling script marks the attempt cancelled and drops
            // tmedArgs, which later turns off CallIsl on the detail and stops the Voider from
            // firing void events.
            if (!cancel && tmedInfo.TmedDef.InterfaceIndex != 0 && tmedInfo.TmedDef.CallIsl)
            {
                tmedArgs = GetTmedEventArgs(tmedInfo, OP, CS, OP.ExtensibilityDataStore, CS.GuestCheck);
                tmedArgs.CalculateSimChangeDue(CS.GuestCheck.TotalDue);
                var simResult = RaiseSimEvent(tmedArgs);

                if (simResult.IsCancelled)
                {
                    cancel = true;
                    res = CommandResult.Cancelled;
                    tmedArgs = null;
                }
            }
            // Cash payables leave here with res when cancelled; other payables continue so their
            // payment record is written before the error correction.
            if (cancel && pb is PayableCash)
            {
                return res;
            }

            result = CommandResult.Success;

            bool tenderMediaExemptsTax = false;
            // When the tender exempts any tax or turns off automatic service, totals are
            // recalculated before drawers and amounts are worked out.
            SetTaxExemptFlags(tmedInfo, ref tenderMediaExemptsTax);
            if (tenderMediaExemptsTax)
            {
                CS.CalculateTotals();
            }

            CS.GuestCheck.InitFoodAndBeveragePercent();
            // determine cash drawer number
            if (!cancel)
            {
                // With cash management on, a Receptacle accounting method asks ReceptacleHelper
                // for the payment and change drawers, while other methods only verify the server
                // bank has enough change; either failure cancels. Without cash management the
                // selected drawer takes the payment and no change drawer is set.
                if (OP.TransactionState.RvcParm.CmParameter.EnableCashManagement)
                {
                    var currentCheckTotalDue = decimal.Parse(OP.OpsContext.CheckTotalDue);

                    if (CS.GuestCheck.AccountingMethod == CMAccountingMethod.Receptacle)
                    {
                        result = ReceptacleHelper.GetCashManagementDrawers(OP, tmedInfo.CmItemId, out tmedInfo.DrawerNumber, out tmedInfo.ChangeDrawerNumber);
                    }
                    else
                    {
                        //Check to make sure the server bank has enough change before allowing asciiswitch to process the tender
                        result = ReceptacleHelper.CheckServerBankChange(OP, tmedInfo.CmItemId);
                    }

                    if (result.IsFailed)
                    {
                        cancel = true;
                        res = result;
                    }
                }
                else
                {
                    tmedInfo.DrawerNumber = CashDrawers.SelectCashDrawer(OP);
                    tmedInfo.ChangeDrawerNumber = 0;
                }

                // The till session is looked up only when the attempt is still live and a cash
                // management object exists, keyed by RVC hierarchy, employee, workstation and
                // payment drawer.
                if (!cancel && OP.CashManagement != null)
                {
                    tmedInfo.TillSessionID = CashManagementPosting.GetTillSessionID(
                        (long)CS.RvcParm.HierStrucID, CS.EmplSession.Employee.EmployeeID.Value,
                        OP.UwsDef.WorkstationID.Value, tmedInfo.DrawerNumber);
                }
            }

            // create tender media data
            DbTenderMediaDetail payDetail = new DbTenderMediaDetail(tmedInfo);
            // The cash-management ids and drawer numbers found above are set on the new detail so
            // posting and drawer opening see them.
            payDetail.CmItemId = tmedInfo.CmItemId;
            payDetail.CashCmItemId = tmedInfo.CashCmItemId;
            payDetail.IsCashBalancingClass = tmedInfo.IsCashBalancingClass;
            payDetail.DrawerNumber = tmedInfo.DrawerNumber;
            payDetail.ChangeDrawerNumber = tmedInfo.ChangeDrawerNumber;

            // For a cancelled attempt CallIsl stays on only if the ISL SIM event ran and was not
            // cancelled, meaning the cancel came from a later step.
            if (cancel && tmedArgs == null)
            {
                payDetail.CallIsl = false;
            }

            payDetail.StatusExtraValue = 0;

            // set for foreign currency
            payDetail.CurrencyAmount = tmedInfo.Total;
            // CurrencyAmount defaults to the tendered total. During currency conversion it becomes
            // the foreign amount carrying the sign of tmedInfo.Total, e.g. a -25.00 refund gives a
            // negative foreign amount.
            if (CS.LineFlags.TF_CUR_CNV_ACTIVE)
            {
                payDetail.CurrencyID = CS.CurrConv.Currency.CurrencyID;
                payDetail.CurrencyAmount = CS.CurrConv.ForeignAmount;
                MathUtils.SetSign(ref payDetail.CurrencyAmount, MathUtils.Sign(tmedInfo.Total));
            }
            else
            {
                // Without active conversion, a foreign amount equal to the whole balance in
                // foreign terms is replaced by the exact base total due, so the payment matches
                // the due instead of a converted value; any other amount is converted to base
                // currency.
                if (PaidForeignInFull(payDetail.Total))
                {
                    payDetail.Total = decimal.Parse(OP.OpsContext.CheckTotalDue);
                }
                else
                {
                    payDetail.Total = OP.OpsContext.ConvertAmountToBaseCurrency(payDetail.Total);
                }
            }

            // Tax exemption bits are merged both ways between the check and the detail before any
            // event sees the detail.
            SetTaxExemptDataInDtl(tmedInfo, payDetail, CS);

            bool drawerOpened = false;

            // The check cash drawer event is raised first on its own args; a script failure
            // cancels, otherwise the drawer opens now only if the script's OpenDrawer and the
            // tender's OpenCashDwr are both set. drawerOpened then prevents a second open at the
            // end.
            var opsPaymentDetail = new OpsPaymentDetail(payDetail, CS.GuestCheck, tmedInfo.PaymentData as PayableBase);
            var payEventArgs = new OpsTmedEventArgs(tmedInfo, false, CommandProcessor.OP.ExtensibilityDataStore, opsPaymentDetail, CS.RvcParm);
            payEventArgs.SetOpsCheckCashDrawerEvent();
            result = RaisePaymentEvent(payEventArgs, payDetail);

            if (result.IsFailed)
            {
                cancel = true;
                res = result;
            }
            else
            {
                if (payEventArgs.OpenDrawer && tmedInfo.TmedDef.OpenCashDwr)
                {
                    OpenCashDrawer(tmedInfo);
                    drawerOpened = true;
                }
            }

            OpsTmedEventArgs tmedEventArgs = null;

            if (!cancel)
            {
                // RunExtensibilityEvents raises the tender preview and tender events plus
                // discount, tax and total-due notices; a failure cancels and clears tmedEventArgs
                // so no return context is attached.
                result = RunExtensibilityEvents(tmedInfo, ref result, payDetail, out tmedEventArgs);
                if (result.IsFailed)
                {
                    cancel = true;
                    res = result;
                    tmedEventArgs = null;
                }
            }

            // Captured before the detail is added: a check already owing a negative amount with a
            // non-positive tender. It flips the sign test for change below, so on such a check a
            // positive TotalDue after the tender means overpayment.
            bool negativeCheckFinalTender = CS.GuestCheck.TotalDue < decimal.Zero && tmedInfo.Total <= decimal.Zero;

            // payDetail is reassigned to the item AddNewParentItem returns, so every later
            // reference and total attaches to that object.
            payDetail = (DbTenderMediaDetail)CS.GuestCheck.AddNewParentItem(payDetail);
            payDetail.AuthVoidEmployeeID = tmedInfo.AuthorizingEmployeeId;

            // PMS totals returned by the ISL SIM event are stored as extensibility data under the
            // new detail.
            if (tmedArgs != null && tmedArgs.PmsTotals != null)
            {
                DbExtensibilityDataDetail ext = tmedArgs.PmsTotals.ToExtensibility();
                CS.GuestCheck.AddNewExtensibilityData(payDetail, ext);
            }

            // References go on in a fixed order: foreign amount, card number, tender reference and
            // then, after the tax exempt status update, entries supplied by the ISL event.
            AddCurrencyReference(payDetail);
            AddCardNumReference(pb, payDetail);
            AddTenderReference(pb, payDetail);

            CS.SetConfiguredTenderMediaTaxExemptStatus(DS);

            AddRefernceFromExtApp(tmedArgs, payDetail);

            // Deposits without a payment identifier take this tender's name.
            SavePaymentInfoInDeposits(payDetail);
            PayableCCDebit pcd = pb as PayableCCDebit;
            if (pcd != null)
            {
                // For authorize-type card commands the detail total is split into base and tip;
                // e.g. Total 55.00 with ChargeTip 5.00 gives BaseAmount 50.00 and TipAmount 5.00.
                if (pcd.PayCommand == PayableCCDebit.ECommand.Authorize || pcd.PayCommand == PayableCCDebit.ECommand.CheckForAuthorization || pcd.PayCommand == PayableCCDebit.ECommand.ReauthHotel)
                {
                    pcd.BaseAmount = payDetail.Total - payDetail.ChargeTip;
                    pcd.TipAmount = payDetail.ChargeTip;
                }
            }
            // Vouchers print only for an attempt that is still live.
            if (!cancel)
            {
                PrintVoucher(pb);
            }

            if (payDetail != null)
            {
                // Script return context from the tender event and a charged tip percentage
                // reference are attached before the payment record is written.
                if (tmedEventArgs != null && tmedEventArgs.ReturnContext != null)
                {
                    CS.AddExtensibilityOrReferenceDetail(tmedEventArgs.ReturnContext, OP, payDetail, true);
                }
                if (tmedInfo.ChargeTipPercentage != null)
                {
                    string chargeTipPercentageString = tmedInfo.ChargeTipPercentage.Value.ToString();
                    var newReference = new DbReferenceDetail(chargeTipPercentageString,
                        CheckDetailItem.StatusValue.NoStatus, DbReferenceDetail.RefSubType.ChargeTipPercent);
                    CS.AddExtensibilityOrReferenceDetail(newReference, OP, payDetail, true);
                }
                
                // AddPaymentToCheck writes the payable as extensibility data and, for card
                // payments, sets batching and CaOutstanding.
                AddPaymentToCheck(payDetail, pb);

                // If any extensibility row on the detail is an OPI payment object,
                // NoCancelAfterTenderChange is set; one match is enough.
                foreach (var item in payDetail.ExtensibilityData)
                {
                    if(CreditAuthorizationUtilities.IsOpiPaymentObject(item))
                    {
                        CS.NoCancelAfterTenderChange = true;
                        break;
                    }
                }
            }
            // Coupon totals are trimmed before the detail is sorted in and totals recalculated.
            AdjustTaxExemptCouponPayment(payDetail, tmedInfo);

            CS.SortedDetail.AddTender(payDetail, CS.BaseCurrencyDp);
            CS.CalculateTotals();

            // The cancelled attempt is error-corrected with KDS updates off, and void events fire
            // only if the ISL SIM event ran; totals and sort order are rebuilt and res returned
            // with checkClosed still false.
            if (cancel)
            {
                Elmetor.Ops.Void.Voider voider = new Elmetor.Ops.Void.Voider(this, OpsVoidReason.Tender);

                if (tmedArgs == null)
                {
                    voider.FireVoidEvents = false;
                }

                voider.UpdateKds = false;
                voider.ErrorCorrectAll(payDetail, false);
                CS.CalculateTotals();
                CS.SortCheckDetail();

                return res;
            }

            // With no overpayment, the check counts as paid only when TotalDue is exactly zero
            // after recalculation.
            bool checkIsPaid = CS.GuestCheck.TotalDue == decimal.Zero;

            var chngTmedInfo = new TenderInfo();
            // Overpayment leaves TotalDue below zero, or above zero on a negative check, and a
            // system change record is built with the RVC cash tender: e.g. due 42.50 with 50.00
            // tendered gives TotalDue -7.50, so the change record's Total is -7.50 and ChangeDue
            // 7.50, bringing TotalDue back to zero. A missing cash tender returns
            // cashTmedNotDefined with the payment already on the check.
            if (negativeCheckFinalTender ? (CS.GuestCheck.TotalDue > decimal.Zero) : (CS.GuestCheck.TotalDue < decimal.Zero))
            {
                chngTmedInfo.TmedDef = DS.ReadTenderMediaByNum(OP.CheckSession.RvcParm.ChargeTender.CashTenderObjNum);
                if (chngTmedInfo.TmedDef == null)
                {
                    return new CommandResult(EErrorIds.cashTmedNotDefined);
                }
                tmedInfo.ObjectNumber = tmedInfo.TmedDef.ObjectNumber;
                if (tmedInfo.TmedDef.ChargedTipNumber != 0)
                {
                    tmedInfo.SetChargeTipServiceDef(tmedInfo.TmedDef.ChargedTipNumber, DS);
                }
                chngTmedInfo.Total = CS.GuestCheck.TotalDue;
                chngTmedInfo.CurrencyId = payDetail.CurrencyID;
                chngTmedInfo.ChangeDue = -chngTmedInfo.Total;
                chngTmedInfo.Count = 1;
                chngTmedInfo.TillSessionID = tmedInfo.TillSessionID;
                // Change is paid from the change drawer chosen earlier, which is 0 without cash
                // management unless foreign change selects one.
                chngTmedInfo.DrawerNumber = tmedInfo.ChangeDrawerNumber;

                OptionallyIssueChangeInForeignCurrency(chngTmedInfo, tmedInfo);

                // notify script of change due
                if (!CS.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY)
                {
                    // The change-due event is raised only when change goes out in base currency.
                    OP.RaiseEvents(new OpsChangeDueEventArgs(chngTmedInfo.ChangeDue, tmedInfo.ObjectNumber, tmedInfo.Count, tmedInfo.Total));
                }

                DbTenderMediaDetail chngTmedDtl = new DbTenderMediaDetail(chngTmedInfo);
                // Without active conversion the change record's foreign amount is derived from its
                // base total; with conversion it is left as the constructor set it from
                // chngTmedInfo.
                if (false == CS.LineFlags.TF_CUR_CNV_ACTIVE)
                {
                    chngTmedDtl.CurrencyAmount = OP.OpsContext.ConvertAmountToForeignCurrency(chngTmedInfo.Total);
                }
                // The change record is a hidden system item: StatusValue.System and not displayed.
                chngTmedDtl.StatusExtraValue = (int)CheckDetailItem.StatusValue.System;
                chngTmedDtl.CanDisplay = false;
                CS.GuestCheck.AddNewParentItem(chngTmedDtl);
                AddChangeDueCurrencyReference(chngTmedDtl, CS.GuestCheck.ForeignChangeDue);
                CS.SortedDetail.AddTender(chngTmedDtl, CS.BaseCurrencyDp);
                CS.CalculateTotals();

                // The check is treated as paid even if recalculation left a residue, which is only
                // logged.
                checkIsPaid = true;
                if (CS.GuestCheck.TotalDue != decimal.Zero)
                {
                    OpsLogger.LogAlways("Total Due not zero after adding a change due record.");
                }
            }
            else if (CS.LineFlags.TF_CUR_CNV_ACTIVE)
            {
                // Conversion without overpayment still runs the foreign-change step, so
                // ForeignChangeDue is zeroed and the issue-in-foreign flag set afresh while
                // chngTmedInfo carries no change.
                OptionallyIssueChangeInForeignCurrency(chngTmedInfo, tmedInfo);
            }

            // clear out last open time
            CashDrawers.ClearOpenedTime();

            // if scriipt didn't specify drawer then select one
            if (!OP.TransactionState.RvcParm.CmParameter.EnableCashManagement
                && CS.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY)
            {
                // Without cash management, issuing foreign change picks a drawer again; one that
                // differs from the payment drawer becomes the change drawer on both the detail and
                // tmedInfo.
                int drawerNum = CashDrawers.SelectCashDrawer(OP);
                if (drawerNum != payDetail.DrawerNumber)
                {
                    payDetail.ChangeDrawerNumber = drawerNum;
                    tmedInfo.ChangeDrawerNumber = drawerNum;
                }
            }

            // did final tender
            if (checkIsPaid)
            {
                // Final-tender steps run in this order: unused reversible authorizations are
                // voided, the tender event is raised, tax exempt references are rebuilt, the check
                // is marked paid with its change due, the final-tender event is raised, and only
                // then are drawers, coins, KDS, customer prompts and posting handled.
                VoidAllUnutilizedCCAuthorizations();

                // tmedEventArgs is non-null here: every failure that cleared it also set cancel,
                // which returned above.
                tmedEventArgs.SetTndrEvent();
                OP.RaiseEvents(tmedEventArgs);

                checkClosed = true;
                RemoveTaxExemptCheckReference();
                // A tax-exempt check gets the customer exemption reference and the exemption
                // number, except for a payment whose SRMPayType is 5 while EnableQuebecSRM is on.
                if (CS.GuestCheck.TaxExempt.AnyBitsSet)
                {
                    if (!(payDetail.SRMPayType == 5 && CS.PropertyParm.General.EnableQuebecSRM))
                    {
                        CS.GuestCheck.CreateAndAddNewReference(payDetail, PosCoreTransText.Text.GetString(PosCoreText.EPrintingIds.taxExempt), DbReferenceDetail.RefSubType.CustomerTaxExemption);
                        AddTaxExemptReference(payDetail);
                    }
                }
                CS.GuestCheck.CalcFoodAndBeveragePercent();

                CS.GuestCheck.PaidInFull = true;
                if (chngTmedInfo != null)
                {
                    tmedInfo.ChangeDue = chngTmedInfo.ChangeDue;
                }
                CS.GuestCheck.ChangeDue = tmedInfo.ChangeDue;

                tmedEventArgs.SetFinalTenderEvent();
                // Under seat filtering the closed time is set only when GetOpenSeats returns
                // exactly one seat; without filtering it is always set.
                if (CS.GuestCheck.FilteringActive)
                {
                    //if No open seats left explicitly set the close Time.

                    if (CS.GuestCheck.GetOpenSeats().Count == 1)
                    {
                        CS.GuestCheck.SetClosedTimeNow();
                    }
                }
                else
                {
                    CS.GuestCheck.SetClosedTimeNow();
                }
                OP.RaiseEvents(tmedEventArgs);
                // The drawer opens here only if the cash drawer event did not already open it.
                if (!drawerOpened)
                {
                    OptionallyOpenCashDrawer(tmedInfo);
                }

                // Coin dispensing is skipped for card payments; otherwise the coin part of the
                // change is dispensed and its status checked.
                if (false == (pb is PayableCCDebit))
                {
                    long coinAmount = StripOnlyCoinChange(tmedInfo.ChangeDue);
                    CoinDispenserStatusType coinDispenseStatus = ActivateCoinDispenser(coinAmount);
                    CheckCoinDispenseStatus(coinAmount, coinDispenseStatus);
                }
                KdsDom.CheckClosed(CS);

                // print the customer info on the check if enabled
                if (!CS.GuestCheck.IsWasteActive)
                {
                    // Above the RVC customer info threshold the operator is told and asked for
                    // customer text; otherwise, above the invoice threshold, only a message
                    // appears. A threshold of 0 turns its check off, waste checks skip both, and
                    // amounts show with the base currency symbol and 2 decimals.
                    if (CS.GuestCheck.RvcParmDef.Format.CustInfoThreshold > 0 && CS.GuestCheck.SalesTotal > CS.GuestCheck.RvcParmDef.Format.CustInfoThreshold)
                    {
                        string threshValue =
                            StringUtils.SafeStringFormat(
                                "{0} {1}", CS.CurrencyParm.BaseCurrency.Symbol,
                                OP.CurrencyToString(CS.GuestCheck.RvcParmDef.Format.CustInfoThreshold, 2));
                        OP.ShowMessage(EPromptsIds.custReceiptPrint, threshValue);
                        AlphaRequest req = new AlphaRequest();
                        req.Init(
                            OP.Text,
                            ETitlesIds.customer,
                            EPromptsIds.customer);
                        OP.RunRequest(req);
                    }
                    else if (CS.GuestCheck.RvcParmDef.Format.InvoiceThreshold > 0 && CS.GuestCheck.SalesTotal > CS.GuestCheck.RvcParmDef.Format.InvoiceThreshold)
                    {
                        string threshValue =
                            StringUtils.SafeStringFormat(
                                "{0} {1}", CS.CurrencyParm.BaseCurrency.Symbol,
                                OP.CurrencyToString(CS.GuestCheck.RvcParmDef.Format.InvoiceThreshold, 2));
                        OP.ShowMessage(EPromptsIds.InvoiceThreshold, threshValue);
                    }
                }

                // EndOfSalesTransaction prints, posts and decides whether the transaction ends;
                // automatic pickup of the next check is queued after it, only when both the
                // workstation and the context ask for it.
                EndOfSalesTransaction(tmedInfo.TmedDef);
                if (OP.UwsDef.AutoPickupCheck && OP.OpsContext.AutoPickupNextCheck)
                {
                    OP.QueueCommand(new OpsCommand(OpsCommandType.PickUpNextCheck, "Automatic"));
                }
            }
            else if (!drawerOpened)
            {
                // A partial payment may still open the drawer under OptionallyOpenCashDrawer's
                // rules.
                OptionallyOpenCashDrawer(tmedInfo);
            }
            // confirm and print next kitchen item
            if (CS.GuestCheck.TotalDue <= decimal.Zero)
            {
                // UpdatePCD gets true when nothing remains due, including a total below zero.
                CS.UpdatePCD(true);
            }
            else
            {
                CS.UpdatePCD(false);
            }

            // LastAction records the stored payment total.
            OP.LastAction = new ActionTenderMedia(OP.Text, tmedInfo.TmedDef, payDetail.Total, CS.BaseCurrencyDp, OP.OpsNumberFormatInfo);

            SendDataToKDS();
            return CommandResult.Success;
        }

        private void VoidAllUnutilizedCCAuthorizations()
        {
            // Unused authorization rows are gathered first and voided in a second loop, so voiding
            // happens after enumeration of the active parent list finishes. A row qualifies when
            // it was not used for payment, is an OPI payment object and is not reversed yet; the
            // Voider uses the Discount reason.
            var extensibilityData = new List<DbExtensibilityDataDetail>();
            var voider = new Elmetor.Ops.Void.Voider(this, OpsVoidReason.Discount);
            foreach (CheckDetailItem item in CS.GuestCheck.Detail.GetActiveParentList())
            {
                var voucherDetail = item as DbExtensibilityDataDetail;
                if (voucherDetail != null
                    && !voucherDetail.VoucherUsedForPayment
                    && SupportsReversal(voucherDetail)
                    && !voucherDetail.AuthReversed)
                {
                    extensibilityData.Add(voucherDetail);
                }
            }
            foreach (var detail in extensibilityData)
            {
                voider.VoidOrErrorCorrectAll(detail, true);
            }
        }

        private bool SupportsReversal(DbExtensibilityDataDetail voucherDetail)
        {
            // Reversal support is decided only by whether the row is an OPI payment object.
            return CreditAuthorizationUtilities.IsOpiPaymentObject(voucherDetail);
        }

        private void AdjustTaxExemptCouponPayment(DbTenderMediaDetail payDetail, TenderInfo tmedInfo)
        {
            // Only tax exempt coupons are adjusted. The charged tip is subtracted from the total
            // and zeroed, then the total is capped at the amount due minus the exempt add-on tax:
            // e.g. Total 20.00, TotalDue 15.00 and tax 1.00 give a cap of 14.00, so 6.00 comes off
            // and Total becomes 14.00, keeping the original sign.
            if (!payDetail.IsTaxExemptCoupon)
            {
                return;
            }
            payDetail.Total -= payDetail.ChargeTip;
            payDetail.ChargeTip = default(decimal);
            var taxAmount = GetExemptCouponTaxAmount(tmedInfo);
            if (Math.Abs(payDetail.Total) > Math.Abs(CS.GuestCheck.TotalDue) - Math.Abs(taxAmount))
            {
                decimal amountTendered = Math.Abs(payDetail.Total) - (Math.Abs(CS.GuestCheck.TotalDue) - taxAmount);
                MathUtils.SetSign(ref amountTendered, MathUtils.Sign(payDetail.Total));
                payDetail.Total -= amountTendered;
            }
        }

        private decimal GetExemptCouponTaxAmount(TenderInfo tmedInfo)
        {
            // Under VAT no tax is counted. Otherwise the current add-on tax amounts are summed for
            // each tax the tender exempts; tax slot i maps to bit i+1, so slot 0 is bit 1.
            if (CS.TaxParm.TaxOpVat)
            {
                return 0.0m;
            }
            var result = 0.0m;
            for (int i = 0; i < CS.GuestCheck.CurrentBaseTotals.Tax.Length; i++)
            {
                if (tmedInfo.TmedDef.TaxExempt.CheckBit(i + 1)
                   && CS.GuestCheck.CurrentBaseTotals.Tax[i] != 0
                   && CS.TaxParm.Taxes.TaxRate[i].IsAddOn)
                {
                    result += CS.GuestCheck.CurrentBaseTotals.Tax[i];
                }
            }
            return result;
        }


        /// <summary>
        /// Optionally Issue Change In Foreign Currency
        /// </summary>
        /// <param name="chngTmedInfo">chngTmedInfo</param>
        /// <param name="tmedInfo">tmedInfo</param>
        private void OptionallyIssueChangeInForeignCurrency(TenderInfo chngTmedInfo, TenderInfo tmedInfo)
        {
            // ForeignChangeDue is zeroed on every call so no earlier value survives it.
            CS.GuestCheck.ForeignChangeDue = decimal.Zero;

            if (CS.LineFlags.TF_CUR_CNV_ACTIVE)
            {
                // Without cash management the issue-in-foreign flag comes from the currency's
                // IssueChangeInOther setting or, when that is off and PromptForIssingChange is on,
                // from the operator's answer to a question naming the currency. With cash
                // management the flag keeps the value it already had.
                if (!OP.TransactionState.RvcParm.CmParameter.EnableCashManagement)
                {
                    CS.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY = CS.CurrConv.CurrencyInstance.IssueChangeInOther;
                    if (!CS.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY && CS.CurrConv.CurrencyInstance.PromptForIssingChange)
                    {
                        string question = StringUtils.SafeStringFormat(OP.Text.GetString(EPromptsIds.asckCngdue), GetName(OP.CurrentLangId));
                        CS.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY = OP.AskQuestion(question);
                    }
                }

                // When change goes out in foreign currency, the change record reuses the paying
                // tender definition, its foreign amount is converted from the base change and
                // signed like the change Total, and the dialog shows both amounts. Zero change
                // skips the conversion.
                if (CS.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY)
                {
                    chngTmedInfo.TmedDef = tmedInfo.TmedDef;
                    if (chngTmedInfo.ChangeDue == decimal.Zero)
                    {
                        CS.GuestCheck.ForeignChangeDue = decimal.Zero;
                    }
                    else
                    {
                        CS.GuestCheck.ForeignChangeDue = CS.ConvertCurrency(chngTmedInfo.ChangeDue, true);
                    }
                    DisplayChangeDueCurrency(chngTmedInfo.ChangeDue);
                    chngTmedInfo.CurrencyId = CS.CurrConv.Currency.CurrencyID;
                    chngTmedInfo.CurrencyAmount = CS.GuestCheck.ForeignChangeDue;
                    MathUtils.SetSign(ref chngTmedInfo.CurrencyAmount, MathUtils.Sign(chngTmedInfo.Total));

                    if (!OP.TransactionState.RvcParm.CmParameter.EnableCashManagement)
                    {
                        chngTmedInfo.DrawerNumber = CashDrawers.SelectCashDrawer(OP);
                    }
                }
            }
        }

        private void DisplayChangeDueCurrency(decimal baseChangeDue)
        {
            // Shows base and foreign change side by side, each prefixed with its currency symbol
            // and formatted with its own scale factor, plus the drawer chosen by SelectCashDrawer.
            // The translate button appears only with more than one language defined and a
            // translation for any of the three texts.
            OpsChangeDueCurrencyRequest req = new OpsChangeDueCurrencyRequest();
            req.TranslatableTitle = new TransTextString(ETitlesIds.ChangeDueCurrencyTitle, OP.Text);
            req.TranslatableChangeDuePrompt = new TransTextString(EPromptsIds.ChangeDueSubjectToApproval, OP.Text);
            req.TranslatableChangeValuePrompt = new TransTextString(EPromptsIds.ChangeReclaimedValue, OP.Text);
            req.TranslatableBaseCurrencyName = CS.CurrencyParm.BaseCurrency.Name;
            req.TranslatableForeignCurrencyName = CS.CurrConv.Currency.Name;
            string baseAmount = OP.CurrencyToString(baseChangeDue, (int)CS.CurrencyParm.BaseCurrency.ScaleFactor);
            string foreignAmount = OP.CurrencyToString(CS.GuestCheck.ForeignChangeDue, (int)CS.CurrConv.Currency.ScaleFactor);
            req.BaseAmountString = StringUtils.SafeStringFormat("{0} {1}", CS.CurrencyParm.BaseCurrency.Symbol, baseAmount);
            req.ForeignAmountString = StringUtils.SafeStringFormat("{0} {1}", CS.CurrConv.Currency.Symbol, foreignAmount);
            req.CashDrawerNumber = CashDrawers.SelectCashDrawer(OP);
            req.ShowTranslateButton = OP.TransactionState.Languages.MoreThanOneDefined && (req.TranslatableTitle.HasTranslation || req.TranslatableChangeDuePrompt.HasTranslation || req.TranslatableChangeValuePrompt.HasTranslation);

            OP.RunRequest(req);
        }

        private CommandResult RunExtensibilityEvents(TenderInfo tmedInfo, ref CommandResult result, DbTenderMediaDetail payDetail, out OpsTmedEventArgs tmedEventArgs)
        {

            // The preview event runs first and the real tender event second, each on new args; a
            // failure at either returns at once, with the result also stored in the ref parameter.
            // Both events see the same detail before it is added to the check.
            tmedEventArgs = GetTmedPreviewEventArgs(tmedInfo, payDetail, CS, CommandProcessor.OP.ExtensibilityDataStore, CS.GuestCheck);
            result = RaisePaymentEvent(tmedEventArgs, payDetail);

            if (result.IsFailed)
            {
                return result;
            }

            tmedEventArgs = GetTmedEventArgs(tmedInfo, payDetail, CS, CommandProcessor.OP.ExtensibilityDataStore, CS.GuestCheck);
            result = RaisePaymentEvent(tmedEventArgs, payDetail);

            if (result.IsFailed)
            {
                return result;
            }

            // raise the Automatic Discount event for each automatic discount of this round
            foreach (DbDiscountDetail discountDtl in OP.CheckSession.GuestCheck.Detail.GetCurrentRoundDiscountList())
            {
                // Each automatic discount of the current round gets its own event with object
                // number, sales count and total.
                if (discountDtl.AutoDiscount)
                {
                    OP.RaiseEvents(new OpsAutomaticDiscountEventArgs((int)discountDtl.ObjectNumber, discountDtl.SalesCount, discountDtl.Total));
                }
            }

            // raise the Tax event
            decimal tax = OP.CheckSession.GuestCheck.Tax;
            // Tax and total due events carry the check's figures before the tender detail is
            // added.
            OP.RaiseEvents(new OpsTaxDueEventArgs(tax, tmedInfo.ObjectNumber, tmedInfo.Count, tmedInfo.Total));

            decimal totalDue = OP.CheckSession.GuestCheck.TotalDue;
            OP.RaiseEvents(new OpsTotalDueEventArgs(totalDue, tmedInfo.ObjectNumber, tmedInfo.Count, tmedInfo.Total));

            return CommandResult.Success;
        }


        /// <summary>
        /// Determine if the payment amount is in foreign currency and equal to the balance due in foreign currency
        /// </summary>
        /// <param name="paidAmount">paidAmount</param>
        private bool PaidForeignInFull(decimal paidAmount)
        {
            // Only a foreign current currency qualifies. The check total is converted to a
            // foreign-currency string and compared as text with paidAmount.ToString(), so e.g.
            // 12.50 matches only when both render the same digits.
            if (false == OP.OpsContext.IsCurrentCurrencyBase)
            {
                decimal checkTotal = decimal.Parse(OP.OpsContext.CheckTotalDue);
                if (OP.OpsContext.ConvertToForeignCurrencyString(checkTotal) == paidAmount.ToString())
                {
                    return true;
                }
            }
            return false;
        }

        private void OptionallyOpenCashDrawer(TenderInfo tmedInfo)
        {
            // clear out last open time
            CashDrawers.ClearOpenedTime();

            //if neither drawer number set the don't open it.
            if (tmedInfo.DrawerNumber == 0 && tmedInfo.ChangeDrawerNumber == 0)
            {
                // Nothing opens when neither a payment nor a change drawer was set.
                return;
            }

            // config option to not open cash drawer if $0 is due
            if (CS.RvcParm.Confirm.OpnCashDrwrIf0 && CS.GuestCheck.TotalDue != decimal.Zero)
            {
                // With OpnCashDrwrIf0 on, nothing opens while any amount is still due.
                return;
            }

            // config option not open cash drawer
            // TotalDue - Payment = 0 if overpay tender is used
            if (CS.RvcParm.Confirm.NoCashDrwrSttl0 && tmedInfo.Total == decimal.Zero && CS.GuestCheck.TotalDue - CS.GuestCheck.Payment == decimal.Zero)
            {
                // With NoCashDrwrSttl0 on, a zero tender that leaves TotalDue minus Payment at
                // zero opens nothing.
                return;
            }

            // config option not open cash drawer
            if (CS.RvcParm.Confirm.NoCashDrwrSttl0 && CS.GuestCheck.Subtotal == decimal.Zero)
            {
                // A zero subtotal under NoCashDrwrSttl0 opens the drawer only when
                // AllowOpenOfCashDrawerOnServiceCharge is on and Other is positive.
                if (!CS.RvcParm.Confirm.AllowOpenOfCashDrawerOnServiceCharge || CS.GuestCheck.Other <= 0)
                {
                    return;
                }
            }

            // if tender should open then open it
            // other options is to cause another tender which opens drawer to open it
            // if the tender is changeable.
            if (!tmedInfo.TmedDef.OpenCashDwr)
            {
                // A tender without OpenCashDwr opens the drawer only with OpnCashDrwrIf0 on and
                // either another tender of this round that opens the drawer or, with
                // OpenCashDrawerIfChangeDue set, a nonzero change.
                if (!CS.RvcParm.Confirm.OpnCashDrwrIf0)
                {
                    return;
                }

                if (!(FindTenderThatOpensDrawer() || (CS.RvcParm.Confirm.OpenCashDrawerIfChangeDue && tmedInfo.ChangeDue != decimal.Zero)))
                {
                    return;
                }
            }
            OpenCashDrawer(tmedInfo);
        }

        private void OpenCashDrawer(TenderInfo tmedInfo)
        {
            // clear out last open time
            CashDrawers.ClearOpenedTime();

            //if neither drawer number set the don't open it.
            if (tmedInfo.DrawerNumber == 0 && tmedInfo.ChangeDrawerNumber == 0)
            {
                return;
            }
            
            // made sure that device is open
            if (!IsAssignedToCashDrawerIfTablet(CS.EmplSession.Employee.EmployeeID.Value, tmedInfo.DrawerNumber))
            {
                return;
            }

            //If a payment number was passed in the tender info, open that drawer.
            if (tmedInfo.DrawerNumber != 0)
            {
                // Payment drawer first, then the change drawer if it differs: drawers 1 and 2 both
                // open, 1 and 1 open once, 0 and 2 open only drawer 2.
                CashDrawers.OpenCashDrawer(OP, tmedInfo.DrawerNumber);
            }

            //If a payment number was passed in the tender info, open that drawer.  If it is the 
            //same as the drawer for tender, move onto the next drawer.
            if (tmedInfo.ChangeDrawerNumber != 0 && tmedInfo.ChangeDrawerNumber != tmedInfo.DrawerNumber)
            {
                CashDrawers.OpenCashDrawer(OP, tmedInfo.ChangeDrawerNumber);
            }
        }

        private bool IsAssignedToCashDrawerIfTablet(long employeeID, int cashDrawer)
        {
           // Returns true for every employee and drawer, so OpenCashDrawer never stops at this
           // test.
           return true;
        }

        private bool FindTenderThatOpensDrawer()
        {
            // True when any tender detail of the current round has OpenCashDwr set; an empty round
            // gives false.
            var tmedItems = CS.GuestCheck.Detail.GetCurrentRoundTenderMediaList();
            foreach (CheckDetailItem item in tmedItems)
            {
                DbTenderMediaDetail tmedDtl = item as DbTenderMediaDetail;
                if (tmedDtl != null && tmedDtl.OpenCashDwr)
                {
                    return true;
                }
            }

            return false;
        }

        public static OpsTmedEventArgs GetTmedPreviewEventArgs(TenderInfo tmedInfo, DbTenderMediaDetail dtl, CheckSession cs, 
               SimphonyDataStore.DataStoreClient ds, GuestCheck check)
        {
            // Same as GetTmedEventArgs with a detail, except the args are marked as a preview.
            OpsPaymentDetail opsPaymentDetail = new OpsPaymentDetail(dtl, check, tmedInfo.PaymentData as PayableBase);
            OpsTmedEventArgs tmedEventArgs = new OpsTmedEventArgs(tmedInfo, false, ds, opsPaymentDetail, cs.RvcParm);
            tmedEventArgs.SetTmedEventPreview();
            return tmedEventArgs;
        }

        public static OpsTmedEventArgs GetTmedEventArgs(TenderInfo tmedInfo, DbTenderMediaDetail dtl, CheckSession cs, SimphonyDataStore.DataStoreClient ds, GuestCheck check)
        {
            OpsPaymentDetail opsPaymentDetail = new OpsPaymentDetail(dtl, check, tmedInfo.PaymentData as PayableBase);
            OpsTmedEventArgs tmedEventArgs = new OpsTmedEventArgs(tmedInfo, false, ds, opsPaymentDetail, cs.RvcParm);
            tmedEventArgs.SetTmedEvent();
            return tmedEventArgs;
        }

        public static OpsTmedEventArgs GetTmedEventArgs(TenderInfo tmedInfo, OpsProcessor op, CheckSession cs, SimphonyDataStore.DataStoreClient ds, GuestCheck check)
        {
            // Builds event args from tmedInfo alone. tmedInfo.Total is set for the call to the
            // payable's tendered amount, or 0 without a payable, so GetTenderMediaDetail builds a
            // detail for that amount; the caller's total is restored afterwards when Total still
            // holds that tendered amount.
            decimal tmdTotal = 0.0M;
            decimal videoTotal = 0.0M;
            if (tmedInfo != null)
            {
                tmdTotal = tmedInfo.Total;
                if (tmedInfo.PaymentData != null && tmedInfo.PaymentData is PayableBase)
                {
                    tmedInfo.Total = ((PayableTenderedBase)tmedInfo.PaymentData).TenderedAmount;
                }
                else
                {
                    tmedInfo.Total = 0.0M;
                }
                videoTotal = tmedInfo.Total;
            }

            OpsPaymentDetail opsPaymentDetail = new OpsPaymentDetail(GetTenderMediaDetail(tmedInfo, op, cs), check, tmedInfo.PaymentData as PayableBase);
            OpsTmedEventArgs tmedEventArgs = new OpsTmedEventArgs(tmedInfo, false, ds, opsPaymentDetail, cs.RvcParm);
            tmedEventArgs.SetTmedEvent();
            if (tmedInfo != null && videoTotal == tmedInfo.Total)
            {
                tmedInfo.Total = tmdTotal;
            }
            return tmedEventArgs;
        }

        /// <summary>
        /// Builds a detail that is not yet on the check, overwriting tmedInfo.Total with the
        /// tendered amount first. Any exception while building, including a failed cast to
        /// PayableTenderedBase for a PayableBase that is not one, is logged naming whichever of
        /// tmedInfo or TmedDef is null, and null is returned.
        /// </summary>
        public static DbTenderMediaDetail GetTenderMediaDetail(TenderInfo tmedInfo, OpsProcessor op, CheckSession cs)
        {
            DbTenderMediaDetail payDetail = null;

            try
            {
                // determine payment amount from payableCash object
                if (tmedInfo.PaymentData != null && tmedInfo.PaymentData is PayableBase)
                {
                    tmedInfo.Total = ((PayableTenderedBase)tmedInfo.PaymentData).TenderedAmount;
                }
                else
                {
                    tmedInfo.Total = 0;
                }

                // create tender media data
                payDetail = new DbTenderMediaDetail(tmedInfo);
            }
            catch (Exception ex)
            {
                if (tmedInfo == null)
                {
                    OpsLogger.LogAlways("Error in GetTenderMediaDetail(). tmedInfo is NULL!!! " + ex.StackTrace);
                }
                else if (tmedInfo.TmedDef == null)
                {
                    OpsLogger.LogAlways("Error in GetTenderMediaDetail(). tmedInfo.TmedDef is NULL!!! " + ex.StackTrace);
                }
                else
                {
                    OpsLogger.LogAlways("Error in GetTenderMediaDetail(). " + ex.Message + " " + ex.StackTrace);
                }

                return null;
            }

            payDetail.StatusExtraValue = 0;

            // set for foreign currency
            payDetail.CurrencyAmount = tmedInfo.Total;

            // For a foreign current currency, an amount whose text matches the converted check
            // total is replaced by the exact base total due and any other amount keeps its value;
            // in base currency the amount goes through ConvertAmountToBaseCurrency.
            if (!op.OpsContext.IsCurrentCurrencyBase)
            {
                decimal checkTotal = decimal.Parse(op.OpsContext.CheckTotalDue);
                if (op.OpsContext.ConvertToForeignCurrencyString(checkTotal) == payDetail.Total.ToString())
                {
                    payDetail.Total = decimal.Parse(op.OpsContext.CheckTotalDue);
                }
            }
            else
            {
                payDetail.Total = op.OpsContext.ConvertAmountToBaseCurrency(payDetail.Total);
            }

            SetTaxExemptDataInDtl(tmedInfo, payDetail, cs);

            // The detail is stamped with the session's revenue center id.
            payDetail.RevCtrID = cs.RvcConfig.RevCtrID;

            return payDetail;
        }


        private CommandResult RaisePaymentEvent(OpsTmedEventArgs tmedArgs, DbTenderMediaDetail payDetail)
        {
            // A script that rejects the event cancels the step, with the event description logged.
            if (!OP.RaiseEvent(tmedArgs))
            {
                OpsLogger.LogAlways(tmedArgs.Description + " Cancelled by Script");
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        private PosCoreResult RaiseSimEvent(OpsTmedEventArgs tmedArgs)
        {
            // Same pattern for SIM scripts, returning a PosCoreResult instead of a CommandResult.
            if (!OP.RaiseSimEvent(tmedArgs))
            {
                OpsLogger.LogAlways(tmedArgs.Description + " Cancelled by SIM Script");
                return PosCoreResult.Cancelled;
            }

            return PosCoreResult.Success;
        }

        /// <summary>
        /// Writes the Payment object to the check.
        /// </summary>
        /// <param name="parent">The check detail item to add the extensibility data to.</param>
        /// <param name="pb">The Payment object</param>
        protected void AddPaymentToCheck(CheckDetailItem parent, PayableBase pb)
        {
            string auxStoreMsg;
            // The payable is stored as extensibility data labelled "Payment:" plus its module,
            // encrypted per pb.EncryptData; any auxiliary store message is shown to the operator.
            var extensibilityDataDetail = CheckUtility.AddExtensibilityDataDetail(CS.OpsProc.OpsAuthenticationState, CS.GuestCheck, parent, pb, "Payment:" + pb.PaymentModule.ToString(),
                "Payment", pb.Version, pb.EncryptData, CS.OpsProc.EncryptWithSessionKey, out auxStoreMsg);
            if (auxStoreMsg != null && auxStoreMsg.Length > 0)
            {
                CS.OpsProc.ShowError(auxStoreMsg);
            }

            var payableCCDebit = pb as PayableCCDebit;
            if (payableCCDebit != null)
            {
                string dataLabel = "";
                // Only the first data label is used; none gives an empty label.
                if (payableCCDebit.DataLabels.Length > 0)
                {
                    dataLabel = payableCCDebit.DataLabels[0];
                }

                var vd = new Elmetor.Payment.PaymentVoucherData(payableCCDebit);
                DbTenderMedia tenderMedia = OP.DataStore.ReadTenderMediaByID(new DbKey.TendMedID(vd.TenderMediaId));
                // Provider token rows are added only when the tender posts token info and the
                // token is not blank. They are pipe-joined: first name, last name and token; then
                // expiry, masked card number, auth code and amount, where a CreditFinal command
                // uses OP.initialAuthAmount instead of the voucher amount. Both pass false where
                // the payment row passes pb.EncryptData.
                if (tenderMedia != null && tenderMedia.PostTokenInfo && !StringUtils.IsBlank(vd.ProviderToken))
                {
                    var providerTokenValue = $"{vd.CustomerFirstName}|{vd.CustomerLastName}|{vd.ProviderToken}"; // CustomerInformation|ProviderToken
                    CheckUtility.AddExtensibilityDataDetail(CS.OpsProc.OpsAuthenticationState, CS.GuestCheck, parent, providerTokenValue, "ProviderToken", dataLabel,
                        vd.Version, false, CS.OpsProc.EncryptWithSessionKey, out auxStoreMsg);

                    var providerTokenValue2 = $"{vd.ExpDate}|{vd.MaskedCardNumber}|{vd.AuthCode}|{(InitiatingCommand != null && InitiatingCommand.Command == OpsCommandType.CreditFinal ? OP.initialAuthAmount : vd.AuthAmount)}"; // ExpirationDate|MaskedCardNumber|AuthCode|AuthAmount
                    CheckUtility.AddExtensibilityDataDetail(CS.OpsProc.OpsAuthenticationState, CS.GuestCheck, parent, providerTokenValue2, "ProviderToken2", dataLabel, vd.Version,
                        false, CS.OpsProc.EncryptWithSessionKey, out auxStoreMsg);
                }

                if (!string.IsNullOrEmpty(auxStoreMsg))
                {
                    CS.OpsProc.ShowError(auxStoreMsg);
                }

                var extensibilityDataDetailThatGatheredThePayment = extensibilityDataDetail as DbExtensibilityDataDetail;

                // The row that gathered the payment is marked executed. Payments whose
                // configuration says DoNotBatch, and OPI payment objects, stay out of the batch
                // and clear CaOutstanding; all others join the batch and set CaOutstanding, which
                // InitiateAutofireRequest checks for pickup checks.
                var paymentConfiguration = OP.PaymentRouter.GetConfiguration(pb.PaymentModule, pb.PaymentID);
                extensibilityDataDetailThatGatheredThePayment.PaymentExecuted = true;

                if ((paymentConfiguration != null && paymentConfiguration.DoNotBatch) || CreditAuthorizationUtilities.IsOpiPaymentObject(extensibilityDataDetailThatGatheredThePayment))
                {
                    extensibilityDataDetailThatGatheredThePayment.IncludeInBatch = false;
                    CS.GuestCheck.CaOutstanding = false;
                }
                else
                {
                    extensibilityDataDetailThatGatheredThePayment.IncludeInBatch = true;
                    CS.GuestCheck.CaOutstanding = true;
                }

            }
        }

        /// <summary>
        /// Adds a reference detail item to the check
        /// with the value of the foreign amount of currency
        /// if this is a foreign transaction.
        /// </summary>
        /// <param name="parent"></param>
        private void AddCurrencyReference(CheckDetailItem parent)
        {
            // Only during currency conversion, showing the converted foreign amount.
            if (CS.LineFlags.TF_CUR_CNV_ACTIVE)
            {
                AddCurrencyReference(parent, CS.CurrConv.ForeignAmount);
            }
        }

        /// <summary>
        /// Adds a reference detail item to the check
        /// with the value of the foreign change amount of currency
        /// if this is a foreign transaction.
        /// </summary>
        /// <param name="parent"></param>
        private void AddChangeDueCurrencyReference(CheckDetailItem parent, decimal amount)
        {
            if (CS.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY)
            {
                AddCurrencyReference(parent, amount);
            }
        }

        /// <summary>
        /// Adds a reference detail item to the check
        /// with the value of the foreign amount of currency
        /// if this is a foreign transaction.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="amount">Amount in foreign currency</param>
        private void AddCurrencyReference(CheckDetailItem parent, decimal amount)
        {
            // The amount takes the sign of the parent's total, e.g. a -10.00 parent with 8.00
            // gives -8.00. A zero parent total has sign 0, so any nonzero amount has its sign
            // flipped.
            if (Math.Sign(parent.Total) != Math.Sign(amount))
            {
                amount = -amount;
            }

            // The text is the currency name in the session language, empty if missing, followed by
            // the formatted amount.
            string refString = StringUtils.SafeStringFormat("{0} {1}", GetName(CS.CurrentLangId), OP.CurrencyToString(amount));
            CS.GuestCheck.CreateAndAddNewReference(parent, refString, DbReferenceDetail.RefSubType.Normal);
        }

        /// <summary>
        /// Writes the payment card number to the check
        /// </summary>
        /// <param name="pb">The payment object.</param>
        /// <param name="parent">The parent detail item to write it to.</param>
        private void AddCardNumReference(PayableBase pb, CheckDetailItem parent)
        {
            // Only electronic card payables write a card reference. A void command first adds the
            // translated voided-PAN text, then the masked account number goes in as a
            // TenderReference row.
            if (pb != null && pb is ElectronicCardPaymentBase)
            {
                if (pb is PayableCCDebit pb2 && pb2.PayCommand == PayableCCDebit.ECommand.Void)
                {
                    // add a "VOIDED" reference when voiding
                    string voidedPan = OP.OpsContext.OpsTranslatedText.TransText.GetString(ETenderMediaTagsIds.VoidedPan);
                    AddReferenceEntryToGuestCheck(voidedPan, parent);
                }

                var pcd = new DbReferenceDetail(((ElectronicCardPaymentBase)pb).PrintableAccountNumberMasked,
                    CheckDetailItem.StatusValue.NoStatus, DbReferenceDetail.RefSubType.TenderReference);
                CS.GuestCheck.AddNewReference(parent, pcd);
            }
        }

        /// <summary>
        /// Writes the tender reference information to the check
        /// </summary>
        /// <param name="pb">The payment object.</param>
        /// <param name="parent">The parent detail item to write it to.</param>
        private void AddTenderReference(PayableBase pb, CheckDetailItem parent)
        {
            // Tender references come from PayableTenderedBase payables on tender details.
            // Interface tenders add the reference string only with Pms2RefLines, then the PMS
            // response when present or else the selection field info; other tenders add the
            // reference string.
            if (pb != null && pb is PayableTenderedBase)
            {
                PayableTenderedBase ptb = pb as PayableTenderedBase;
                if (parent != null && parent is DbTenderMediaDetail)
                {
                    DbTenderMediaDetail tmd = parent as DbTenderMediaDetail;
                    if (tmd.InterfaceIndex > 0)
                    {
                        if (tmd.Pms2RefLines)
                        {
                            AddReferenceEntryToGuestCheck(ptb.ReferenceString, parent);
                        }
                        if (ptb.PmsData != null && ptb.PmsData.Keys.Contains("PmsResponse") && !StringUtils.IsBlank(ptb.PmsData["PmsResponse"]))
                        {

                            var detailInfo = ptb.PmsData["PmsResponse"];

                            // scip the first 2 chars in resulst 1 or result 2
                            //  ex: if ( 1Super Account ... remove the 1
                            //      if ( 2...
                            if (detailInfo.StartsWith(" 1") || detailInfo.StartsWith(" 2"))
                            {
                                detailInfo = detailInfo.Remove(0, 2);
                            }

                            // max size of account detail = 16 chars
                            if (detailInfo.Length > 16)
                            {
                                // e.g. " 1Super Account Holder" loses its first two characters and
                                // is then cut to "Super Account Ho".
                                detailInfo = detailInfo.Substring(0, 16); // use only the 16 most left chars
                            }

                            AddReferenceEntryToGuestCheck(detailInfo, parent);
                        }
                        else if (ptb.PmsData != null && ptb.PmsData.Keys.Contains("SelectionFieldInfo") && !StringUtils.IsBlank(ptb.PmsData["SelectionFieldInfo"]))
                        {
                            AddReferenceEntryToGuestCheck(ptb.PmsData["SelectionFieldInfo"], parent);
                        }
                    }
                    else
                    {
                        AddReferenceEntryToGuestCheck(ptb.ReferenceString, parent);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a reference entry to the guest check.
        /// </summary>
        /// <param name="referenceString">The reference information to be added</param>
        /// <param name="parent">The check detail item being added to.</param>
        private void AddReferenceEntryToGuestCheck(string referenceString, CheckDetailItem parent)
        {
            // Blank strings are skipped; others go in as Normal reference rows.
            if (!StringUtils.IsBlank(referenceString))
            {
                DbReferenceDetail refDetail = new DbReferenceDetail(referenceString, CheckDetailItem.StatusValue.NoStatus, DbReferenceDetail.RefSubType.Normal);
                CS.GuestCheck.AddNewReference(parent, refDetail);
            }
        }

        /// <summary>
        /// Returns the currency name in a language safe to print.
        /// </summary>
        /// <param name="langId">The language to return the name in</param>
        /// <returns>Currency name safe to print.</returns>
        private string GetName(long langId)
        {
            // A missing translation gives an empty name.
            string text = CS.CurrConv.Currency.Name.GetText(langId);
            if (text != null)
            {
                return text;
            }
            return string.Empty;
        }

        /// <summary>
        /// Prints the voucher
        /// </summary>
        protected void PrintVoucher(PayableBase pb)
        {
            // Card payables print through CreditAuthorizationUtilities, and PMS payables only
            // build a signature image. For both, a signed voucher not yet printed has its text
            // drawn to an image with the signature appended below, saved as JPEG at quality 25
            // into SignatureImage and emailed; the finally block marks the voucher PrintedFLO even
            // when this throws.
            if (pb is ElectronicCardPaymentBase)
            {
                // Get the transaction payment object, if is it payment card then process for printing
                var pcd = pb as ElectronicCardPaymentBase;

                var vd = new Elmetor.Payment.PaymentVoucherData(pcd);
                var tenderMedia = OP.DataStore.ReadTenderMediaByID(new DbKey.TendMedID(vd.TenderMediaId));

                // Statuses PrintedFLO, Reprinted and PrintingFailed count as already printed,
                // which skips the signature image step.
                var vocuherAlreadyPrinted = vd.VoucherPrintStatus == VoucherStatus.PrintedFLO
                    || vd.VoucherPrintStatus == VoucherStatus.Reprinted || vd.VoucherPrintStatus == VoucherStatus.PrintingFailed;

                // SkipVoucherPrinting is a one-shot signal in StateDonkey: it is read and cleared
                // on every card payment, and when set the voucher status is preset to Printed
                // before printing runs.
                var skipVoucherPrinting = !string.IsNullOrEmpty(CS.StateDonkey[CheckSession.Keys.SkipVoucherPrinting]);

                // clear the signal dict value
                CS.StateDonkey[CheckSession.Keys.SkipVoucherPrinting] = string.Empty;
                if (skipVoucherPrinting)
                {
                    vd.VoucherPrintStatus = VoucherStatus.Printed;
                }

                CreditAuthorizationUtilities.PrintVoucher(this, vd, pb);
                // The status left by the print call is copied back to the payable.
                pcd.VoucherPrintStatus = vd.VoucherPrintStatus;

                if (vd.AuthNPay && pcd.SignatureImage != null && !vocuherAlreadyPrinted)
                {
                    try
                    {
                        var vArray = CreditAuthorizationUtilities.PrintVoucherToStrings(this, vd, pb);
                        if (vArray.Any())
                        {
                            Image signatureImage = null;
                            // The signature is copied into a new Bitmap inside the using blocks,
                            // so it stays usable after the stream and the decoded image are
                            // disposed.
                            using (MemoryStream ms = new MemoryStream(pcd.SignatureImage))
                            {
                                using (Image streamImage = Image.FromStream(ms))
                                {
                                    signatureImage = new Bitmap(streamImage);
                                }
                            }


                            using (MemoryStream msCombine = new MemoryStream())
                            {
                                using (Image img = ImageUtility.DrawTextVertical(vArray))
                                {
                                    Image newImage = ImageUtility.AppendImagesVertical(img, signatureImage);

                                    ImageCodecInfo imageEncoder = ImageUtility.GetImageEncoder(ImageFormat.Jpeg);
                                    EncoderParameters encoderParameters = new EncoderParameters(1);
                                    EncoderParameter encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 25L);
                                    encoderParameters.Param[0] = encoderParameter;

                                    newImage.Save(msCombine, imageEncoder, encoderParameters);

                                    pcd.SignatureImage = msCombine.ToArray();
                                }
                            }

                            SendEmailReceipt(pcd.SignatureImage);
                        }
                    }
                    finally
                    {
                        vd.VoucherPrintStatus = pcd.VoucherPrintStatus = VoucherStatus.PrintedFLO;
                    }
                }

            }
            else if (pb is PayablePms)
            {
                var pp = pb as PayablePms;
                //authenticated and nopay
                if (pp.SignatureImage != null && pp.VoucherPrintStatus == VoucherStatus.NotPrinted)
                {
                    // PMS vouchers get a signature image only while their status is NotPrinted;
                    // empty voucher lines are dropped before drawing.
                    var vd = new Elmetor.Payment.PaymentVoucherData(pp);
                    try
                    {
                        var vArray = VoucherPrinting.PrintToStrings(CS, VoucherType.TenderVoucher, vd, true, pp.LangID);
                        vArray.RemoveAll(x => x.Length == 0);
                        if (vArray.Any())
                        {
                            Image signatureImage = null;
                            using (MemoryStream ms = new MemoryStream(pp.SignatureImage))
                            {
                                using (Image streamImage = Image.FromStream(ms))
                                {
                                    signatureImage = new Bitmap(streamImage);
                                }
                            }
                            using (MemoryStream msCombine = new MemoryStream())
                            {
                                using (Image img = ImageUtility.DrawTextVertical(vArray))
                                {
                                    Image newImage = ImageUtility.AppendImagesVertical(img, signatureImage);

                                    ImageCodecInfo imageEncoder = ImageUtility.GetImageEncoder(ImageFormat.Jpeg);
                                    EncoderParameters encoderParameters = new EncoderParameters(1);
                                    EncoderParameter encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 25L);
                                    encoderParameters.Param[0] = encoderParameter;

                                    newImage.Save(msCombine, imageEncoder, encoderParameters);

                                    pp.SignatureImage = msCombine.ToArray();
                                }
                                SendEmailReceipt(pp.SignatureImage);
                            }
                        }
                    }
                    finally
                    {
                        vd.VoucherPrintStatus = pp.VoucherPrintStatus = VoucherStatus.PrintedFLO;
                    }
                }
            }
        }

        private void SetLastAction()
        {
            OP.LastAction = new ActionSuspendCheck(OP.Text, CS.GuestCheck.CheckNumber);
        }

        private CommandResult ProcessAutofireCheckForServiceTotal(TenderInfo tmedInfo)
        {
            // Checks autofire before a service total on a prepaid hold check. Dine-in checks are
            // refused under seat filtering and, when the fire time is past, reprompted from now;
            // pickup checks go through UpdateAFPickupCheck. With DoNotPostTtl, a check without
            // items is refused and a non-send-order tender puts every menu item on hold.
            var checkSession = OP.CheckSession;

            // Override TF_NO_CNCL_STTL. If there is an autofire check for either pickup or dinein
            // display the popup for operator confirmation and autofire details if required.
            CommandResult result = CommandResult.Success;
            if (!checkSession.GuestCheck.IsPickup)
            {
                // Do not allow on filtered check
                if (CS.GuestCheck.FilteringActive)
                {
                    OP.ShowError(EErrorIds.fireOrHoldNotAllowedWhenSeatsFiltered);
                    return new CommandResult(EErrorIds.fireServiceTransactionTotal);
                }

                // The stored UTC fire time is compared in local time with now; e.g. a fire time 10
                // minutes ago shows the error and opens the dialog at the current time.
                if (CS.GuestCheck.TimeToFire.ToLocalTime() < DateTime.Now)
                {
                    OP.ShowError(EErrorIds.fireTimeCannotBeInPast);

                    // Reprompt for fire date/time input
                    result = InitiateAutofireRequest(OP, DateTime.Now);

                    if (result.IsFailed)
                    {
                        return new CommandResult(EErrorIds.fireServiceTransactionTotal);
                    }
                }
            }
            else
            {
                result = UpdateAFPickupCheck(OP, this);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            // If there is an autofire check for either pickup or dinein and
            // do not post total is TRUE, there exists some checks and
            // pickup or dinein is set to paid leave open, do the following
            if (checkSession.GuestCheck.DoNotPostTtl)
            {
                // If there is no MI execute the normal command flow
                // and complete service transaction total
                if (CS.GuestCheck.ZeroItemOnCheck())
                {
                    return new CommandResult(EErrorIds.fireServiceTotalCheckNoItem);
                }

                if (!tmedInfo.TmedDef.SendOrder)
                {
                    // Leave Open - Hold items
                    CS.GuestCheck.SetAllMenuItemsOnHold();
                }
            }
            return result;
        }

        private CommandResult ServiceTotal(TenderInfo tmedInfo)
        {
            // Filtering sets TF_SEATS_PRINTED before the state test, so it stays set even if the
            // test fails.
            if (CS.GuestCheck.FilteringActive)
            {
                CS.TF_SEATS_PRINTED = true;
            }
            // The gates below run in order and return at the first failure; the check is
            // recalculated and marked service-totaled only after all of them pass.
            CommandResult result = TestState(TestServiceTotalAllowed);
            if (result.IsFailed)
            {
                return result;
            }

            // Void mode blocks service total unless a suspend transaction is in progress.
            if (!CS.TF_SUSPEND_TRANS && CS.LineFlags.TF_VOID)
            {
                return new CommandResult(EErrorIds.notAllowedInVoidMode);
            }

            //  AccusListener [5] - Partial Tender (mobile pay) requires a Payment Command to finalize --
            //  Service-Total is not allowed until the Payment Command has been issued.
            result = PartialTenderRequireFinalizeRestriction(CS);
            if (result.IsFailed)
            {
                return result;
            }

            // Prepaid orders scenario
            if (CS.GuestCheck.DoNotPostTtl && CS.GuestCheck.AutoFireCheck)
            {
                // Prepaid hold checks with autofire must pass ProcessAutofireCheckForServiceTotal
                // first.
                result = ProcessAutofireCheckForServiceTotal(tmedInfo);
                if (result.IsFailed)
                {
                    return result;
                }
            }

            // false marks a service total, so an unconfirmed DTO check is refused before the
            // mandatory information check.
            result = ValidateDTOCheck(false);
            if (result.IsFailed)
            {
                return result;
            }

            // A reopened check needs SvcTtlClsdChk. If it has not changed, the command runs as a
            // TransactionCancel instead, with this handler's state copied in before and out after;
            // a changed check with no voided payment and nothing due is refused.
            if (CS.GuestCheck.TF_REOPENED_THIS_RND)
            {
                // reopened checks requiring service total
                if (!CS.RvcParm.Confirm.SvcTtlClsdChk)
                {
                    return new CommandResult(EErrorIds.svcTtlClsdChk);
                }

                // do we go back to transaction
                if (!CS.GuestCheck.ReopenedCheckHasChanged())
                {
                    TransactionCancel transCancel = new TransactionCancel();
                    CopyInitialStateTo(transCancel);
                    result = transCancel.Run();
                    CopyFinalStateFrom(transCancel);
                    return result;
                }

                // must do something to do this service total
                if (!CS.GuestCheck.TF_PAYMENT_VOIDED &&
                    CS.GuestCheck.TotalDue == decimal.Zero)
                {
                    return new CommandResult(EErrorIds.trnsctionDidNotChange);
                }
            }

            //  initialize Check based on posting required
            CS.GuestCheck.InitFoodAndBeveragePercent();

            // "fast" transaction that must be paid in full?
            if (CS.GuestCheck.FastTransactionThatMustPayInFull)
            {
                return new CommandResult(EErrorIds.fastTransFinalPmtOnly);
            }

            // Check for Order Chaining and a "Hold Pref Item" tender media
            if (CS.OrderChainingActive && tmedInfo.TmedDef.HoldStatPrevItem)
            {
                return new CommandResult(EErrorIds.noHoldStatWithChain);
            }

            // Check for EOD Channel Tender and Hold N Fire mode is on
            if (CS.GuestCheck.RvcParmDef.General.EnableDom && CS.RvcParm.General.EnableHoldAndFire && tmedInfo.TmedDef.TenderMediaHoldType == TenderMediaHoldType.HoldAndFire)
            {
                return new CommandResult(EErrorIds.HoldAndFireAndTMHoldConflict);
            }

            //OnDemand lockdown
            if (OP.CheckSession.EmplSession.Operator.OnDemand && tmedInfo.TmedDef.PrintCheckOnDemand)
            {
                // For on-demand operators, a tender that prints on demand needs the reprint
                // authorization once PrintCount reaches Confirm.MaxCheckPrint; e.g. with a limit
                // of 2, the third print asks.
                if (CS.GuestCheck.PrintCount >= OP.CheckSession.RvcParm.Confirm.MaxCheckPrint)
                {
                    //We will use the EnterpriseAuthorization two ID's for the keyboard combination
                    //If we are allowing an override of this quantity, we need to first check that
                    //the check print is greater than the On Demand Control Parameter.
                    if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.EntReprintChkTrans, EAuthorizationIds.EntReprintChk))
                    {
                        return CommandResult.Cancelled;
                    }
                }
            }

            //RoundByRound/TempOnDemand lockdown
            if (tmedInfo.TmedDef.AllowReprintCheck)
            {
                // Reprint-enabled tenders always need authorization for TempOnDemand or
                // RoundbyRound operators, whatever the print count.
                if (OP.CheckSession.EmplSession.Operator.TempOnDemand || OP.CheckSession.EmplSession.Operator.RoundbyRound)
                {
                    if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.EntReprintChkTrans, EAuthorizationIds.ReprintChkRoundByRound))
                    {
                        return CommandResult.Cancelled;
                    }
                }
            }

            // balance check
            CS.CalculateTotals();

            // change temporary flag into flag that indicates check was totaled
            CS.GuestCheck.ChkSvcTtled = true;

            // If charging to a suspend order check I confirm
            // that below control parameters are ON.
            if (tmedInfo.TmedDef.SuspendOrder &&
                (CS.GuestCheck.RvcParmDef.General.EnableFollowMe || CS.GuestCheck.RvcParmDef.General.EnableSuspendResume))
            {
                //Check if we have access to the Suspend Order Tender Media Object
                //number access is through Control Parameter EITHER
                //FollowMe is enabled (and used) for the Bar Setup or
                //SuspendResume is enabled (and used) for the Host
                var suspendOrderTender = OP.DataStore.ReadTenderMediaByNum(OP.CheckSession.RvcParm.ChargeTender.SuspendOrderTenderObjNum);
                if (suspendOrderTender == null)
                {//If not, alert that the Suspend Order is not set up
                    return new CommandResult(EErrorIds.followMeTmedNotDefined);
                }

                //Check to see if this is a Waste More Check
                if (CS.GuestCheck.IsWasteActive)
                { //If so, Waste More should not use Suspend Orders 
                    return new CommandResult(EErrorIds.commandNotAllowedInWasteMode);
                }

                //about to suspend a check, make sure it's not a hold and fire
                //order (Important to exclude Fast Transaction 'Order Paid')
                if (CS.GuestCheck.DoNotPostTtl)
                {
                    return new CommandResult(EErrorIds.unableToApplyFollowMeTotalToFireHold);
                }

                //about to suspend a check, make sure there are no other suspended checks for this employee
                if (OP.IsAnySuspendedCheck && OP.SuspendedCheckNo != CS.GuestCheck.CheckNumber && OP.SuspendedCheckEmployeeId == CS.EmplSession.Employee.EmployeeID)
                {
                    return new CommandResult(EErrorIds.onlyOneSuspendedCheckAllowed);
                }

                // With a PopUp operator the seat filter is reset before suspending.
                if (true == CS.EmplSession.Operator.PopUp)
                {
                    CS.GuestCheck.ResetSeatFilter();
                }

                // set all chained order state's to HoldAndFire; resume will switch it back
                CS.GuestCheck.SuspendedCheck = true;
                // The processor tracks one suspended check per employee; these fields are cleared
                // by SendDataToKDS, while EndOfSalesTransaction clears only IsAnySuspendedCheck,
                // and only for the same check and employee.
                OP.IsAnySuspendedCheck = true;
                OP.SuspendedCheckNo = CS.GuestCheck.CheckNumber;
                OP.SuspendedCheckEmployeeId = CS.EmplSession.Employee.EmployeeID;
            }
            else
            {
                // A non-suspend service total sends the check to KDS now, and a check suspended
                // earlier is resumed by that call.
                SendDataToKDS();
            }

            bool tenderMediaExemptsTax = false;
            // Tender exemptions are applied to the check here, but totals are recalculated only in
            // the branch below.
            SetTaxExemptFlags(tmedInfo, ref tenderMediaExemptsTax);

            OpsTmedEventArgs tmedEventArgs = null;
            // Fire Simphony event "Service Transaction Total"
            DbTenderMediaDetail svcTtlDtl = new DbTenderMediaDetail(tmedInfo);
            // The preview SIM event gets a detail built before any recalculation; a rejection
            // returns its result.
            OpsTenderMediaDetail opsSvcTtlDtl = new OpsTenderMediaDetail(svcTtlDtl, CS.GuestCheck);
            tmedEventArgs = new OpsTmedEventArgs(tmedInfo, false, CommandProcessor.OP.ExtensibilityDataStore, opsSvcTtlDtl, CS.RvcParm);
            tmedEventArgs.SetSvcTotalEventPreview();
            var simResult = RaiseSimEvent(tmedEventArgs);
            if (!simResult.IsSuccess)
            {
                return new CommandResult(simResult);
            }


            //if tax exempt ref number entered during a reopened check remove it from the reference entries collection
            //so it is not preadded to the SVT.
            //Also, if tax exempt ref number entered during a reopened check remove it from the tax exempt check reference from the
            //previous round.
            bool refpreremoved = !string.IsNullOrEmpty(CS.TaxExemptRefNum) && CS.GuestCheck.TF_REOPENED_THIS_RND;
            // refpreremoved is read before RemoveTaxExemptCheckReference runs.
            RemoveTaxExemptCheckReference();

            // A service total detail is added to the check only when tax state changed: tender
            // exemption, a changed exempt state, or a reopened check with an exemption number. It
            // is rebuilt after recalculation with count 1, an optional reason and the
            // ServiceTransactionTotal status, announced by the event, then stored with script
            // context and the exemption number; otherwise no detail is added.
            if (tenderMediaExemptsTax || CS.GuestCheck.WasTaxExemptStateChange || refpreremoved)
            {
                CS.CalculateTotals();

                tmedInfo.Count = 1;
                svcTtlDtl = new DbTenderMediaDetail(tmedInfo);
                result = GetReason(tmedInfo, ref svcTtlDtl.ReasonID);
                if (result.IsFailed)
                {
                    return result;
                }
                svcTtlDtl.StatusExtraValue = (byte)CheckDetailItem.StatusValue.ServiceTransactionTotal;
                SetTaxExemptDataInDtl(tmedInfo, svcTtlDtl, CS);

                // Fire Simphony event "Service Transaction Total"
                opsSvcTtlDtl = new OpsTenderMediaDetail(svcTtlDtl, CS.GuestCheck);
                tmedEventArgs = new OpsTmedEventArgs(tmedInfo, false, CommandProcessor.OP.ExtensibilityDataStore, opsSvcTtlDtl, CS.RvcParm);
                tmedEventArgs.SetSvcTotalEvent();
                if (!OP.RaiseEvent(tmedEventArgs))
                {
                    OpsLogger.LogAlways(tmedEventArgs.Description + " Cancelled by Script");
                    return CommandResult.Cancelled;
                }

                var item = CS.GuestCheck.AddNewParentItem(svcTtlDtl);
                CS.AddExtensibilityOrReferenceDetail(tmedEventArgs.ReturnContext, OP, item, true);
                AddTaxExemptReference(item);
                CS.SetConfiguredTenderMediaTaxExemptStatus(DS);
                CS.CalculateTotals();
            }
            // WasTaxExemptStateChange is cleared on every path that reaches here, whether or not a
            // detail was added.
            CS.GuestCheck.WasTaxExemptStateChange = false;

            // Fire Simphony event "Service Transaction Total"
            tmedEventArgs = new OpsTmedEventArgs(tmedInfo, false, CommandProcessor.OP.ExtensibilityDataStore, opsSvcTtlDtl, CS.RvcParm);
            tmedEventArgs.SetSvcTotalEvent();
            if (!OP.RaiseEvent(tmedEventArgs))
            {
                OpsLogger.LogAlways(tmedEventArgs.Description + " Cancelled by Script");
                return CommandResult.Cancelled;
            }

            // Make sure the deposit total does not exceed the rental item total.
            if (!ValidateDepositAmount())
            {
                // A deposit total above the rental items stops the command after the events have
                // run.
                return new CommandResult(EErrorIds.seatFilterActive);
            }

            // A service total always passes false to UpdatePCD.
            CS.UpdatePCD(false);

            //  Fall through from Leave Open and Service Total
            if (CS.GuestCheck.SuspendedCheck)
            {
                SetLastAction();

                // On a suspended check, items from earlier rounds that want to fire are put back
                // on hold.
                CS.GuestCheck.Detail.GetMenuItemList()
                    .Where(item => item.PrevRnd && item.WantsToBeFired)
                    .ToList()
                    .ForEach(item => item.SetItemHoldStatus(true));
            }
            else
            {
                OP.LastAction = new ActionServiceTotal(OP.Text, tmedInfo.TmedDef.Name);
            }

            OP.OpsContext.UpdateData();
            // EndOfSalesTransaction prints and posts, and the suspend journal entry follows it.
            EndOfSalesTransaction(tmedInfo.TmedDef);

            if (tmedInfo.TmedDef.SuspendOrder)
            {
                OP.Journal.LogCheckSuspendResume(CS.GuestCheck, true);
            }

            if (Elmetor.LES.MWS.Utils.PerformanceSettings.IsPerformanceTesting())
            {
                // Under performance testing the state is moved to NewLineInit after end-of-sale
                // handling.
                TransState = ETransState.NewLineInit;
            }

            // The final SIM event reuses the second service total args, and its result is not
            // checked.
            RaiseSimEvent(tmedEventArgs);
            return CommandResult.Success;
        }

        private void SendDataToKDS()
        {
            // Resuming clears the suspended flags on the check and, when set, on the processor,
            // reactivates the transaction and uses the after-suspend KDS update; other checks get
            // a plain UpdateKds.
            if (CS.GuestCheck.SuspendedCheck)
            {
                CS.GuestCheck.SuspendedCheck = false;
                if (OP.IsAnySuspendedCheck)
                {
                    OP.IsAnySuspendedCheck = false;
                    OP.SuspendedCheckNo = 0;
                    OP.SuspendedCheckEmployeeId = 0;
                }
                CS.GuestCheck.CheckTransactionIsActive = true;
                CS.UpdateKdsAfterSuspend(true);
            }
            else
            {
                CS.UpdateKds(true);
            }
        }

        private void PrintBanquetCheck(DbTenderMedia tmedInfo)
        {
            // The check print count goes up only when the banquet check reports a successful
            // print.
            if (tmedInfo.PrintBanquetCheck)
            {
                BanquetCheckData banquetCheckdata = new BanquetCheckData(CS, tmedInfo);
                if (banquetCheckdata.PrintStatus)
                {
                    CS.GuestCheck.IncrementCheckPrintedCount();
                }
            }
        }

        public CommandResult CheckForEmployeeMealTender(TenderInfo tmedInfo)
        {
            // Meal tenders loop until an employee is found, looking up by payroll id, employee
            // number or id number per RVC setting. A failed lookup returns its error; a null
            // employee shows invalidEmpNumber and asks again. The id and object number found are
            // stored on tmedInfo.
            if (tmedInfo.TmedDef.EmplMealTip)
            {
                CommandResult result = CommandResult.Success;
                DbEmployee emp;
                while (true)
                {
                    emp = new DbEmployee();
                    if (CS.RvcParm.General.MealsUsePayrollId)
                    {
                        result = GetEmployeeFromUserByPayrollId(ETitlesIds.employee, EPromptsIds.enterEmployeeIdorMobile, ref emp);
                    }
                    else if (CS.RvcParm.General.MealsUseEmplNum)
                    {
                        result = OP.GetEmployeeFromUserByObjNum(KeyboardData, ETitlesIds.employee, EPromptsIds.enterEmployeeNumber, ref emp);
                    }
                    else
                    {
                        result = OP.GetEmployeeFromUserByIdNumber(KeyboardData, ETitlesIds.employee, EPromptsIds.enterEmployeeId, ref emp);
                    }

                    if (result.IsFailed)
                    {//Return the error that was caused by GetEmployeeUser
                        return result;
                    }

                    if (emp != null)
                    {
                        break;
                    }

                    OP.ShowError(EErrorIds.invalidEmpNumber);
                }
                tmedInfo.MealEmployeeID = emp.EmployeeID;
                tmedInfo.MealEmployeeObjectNumber = emp.ObjectNumber;
            }
            return CommandResult.Success;
        }

        void SendEmailReceipt(byte[] receiptWithSig)
        {
            // Only a Payment handler with an EmailAddress in its command data sends mail; an empty
            // address returns at once. A missing PaTTLangID falls back to 0 and then to the
            // default language.
            Payment p = this as Payment;

            var email = string.Empty;
            var ptlang = 0;
            if (p != null && p.PaymentCommandData != null)
            {
                email = (string)p.PaymentCommandData["EmailAddress"];
                try { ptlang = (int)p.PaymentCommandData["PaTTLangID"]; } catch { ptlang = 0; }

            }
            if (string.IsNullOrEmpty(email))
            {
                return;
            }

            try
            {
                // The email configuration is deserialized from the property's XML. The receipt
                // comes from a blank tender media definition with option bit 21 set and journal
                // formatting off, is split on CRLF or LF with empty lines dropped, drawn as a JPEG
                // image and sent with the signature bytes. Any exception goes to
                // EmailErrorLogFunc.
                var cfg = (Serializer.XmlToObject(CS.TransState.PropertyParm.General.EmailConfiguration, typeof(EmailRecieptConfiguration)) as EmailRecieptConfiguration);

                var mediaObj = new DbTenderMedia();
                mediaObj.OptionBits.SetBit(21);
                var prmtr = OP.GetGuestCheckPrintParameters(mediaObj);
                prmtr.FormatForJournal = false;

                var sigList = new List<byte>();
                // A null receiptWithSig leaves the signature list empty.
                var enumerableResult = receiptWithSig as IEnumerable<byte>;
                if (enumerableResult != null)
                {
                    sigList = enumerableResult.OfType<byte>().ToList();
                }

                if (ptlang == 0)
                {
                    ptlang = CS.GuestCheck.TransState.Languages.DefaultLangID;
                }
                string receipt = GuestCheckPrinting.GetCheckImage(prmtr, ptlang, CS.GuestCheck.CheckTransactionIsActive);

                List<string> vArray = receipt.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
                vArray.RemoveAll(x => x.Length == 0);
                EmailMessage message = null;

                using (MemoryStream ms = new MemoryStream())
                {
                    using (Image img = ImageUtility.DrawTextVertical(vArray))
                    {
                        img.Save(ms, ImageFormat.Jpeg);
                        message = new EmailMessage(email, cfg, receipt, ms.ToArray(), sigList);
                    }
                }

                if (message != null)
                {
                    var mailError = new Func<string, int>(EmailErrorLogFunc);
                    var sender = new EmailSender(cfg.SmtpConfig, message);
                    sender.SendMessage(mailError);
                }
            }
            catch (Exception ex)
            {
                EmailErrorLogFunc(ex.Message);
            }
        }

        int EmailErrorLogFunc(string val)
        {
            // Logs the text and shows emailFailure; the int return fits the Func<string, int>
            // passed to SendMessage.
            OpsLogger.LogAlways(val);
            OP.ShowError(new CommandResult(EErrorIds.emailFailure));
            return 0;
        }

        private void EndOfSalesTransaction(DbTenderMedia def)
        {
            List<int> heldItemsFiredThisRound = new List<int>();
            // Finishes a payment or service total. The close-check preview comes first, and a
            // cancel only shows an error while the method continues. It then prints and posts the
            // round and notifies table management, and at the end either starts a new round, keeps
            // a seat-filtered transaction open for the next memo split, or closes the transaction.
            OP.OpsContext.ViewFireTimes = false;

            // Step 1 - Show Preview for check close
            OpsCloseCheckEventArgs args = new OpsCloseCheckEventArgs();
            args.SetPreviewEvent();
            if (false == OP.RaisePreviewEvents(args))
            {
                OP.ShowError(CommandResult.Cancelled);
            }

            // Unredeemed stored value authorizations are voided and the stored value and loyalty
            // service-total flags reset before the check state is saved.
            StoredValueFunctions.AutoVoidUnRedeemedSVCAuths(CS.GuestCheck, def.TendMedType, this);
            StoredValueFunctions.ResetStoredValueServiceTotalFlag(CS.GuestCheck, this);

            //Reset the Service Total Flag
            LoyaltyFunctions.ResetLoyaltyServiceTotalFlag(CS.GuestCheck, this);

            // ClosedChkAdj copies whether a closed check was being edited.
            CS.GuestCheck.ClosedChkAdj = CS.GuestCheck.TF_CLSD_CHK_EDIT;
            CS.GuestCheck.SetHoldCheckStatusBit();

            // if date is current date then update total item start time with current time
            foreach (DbMenuItemDetail item in CS.GuestCheck.Detail.GetMenuItemList())
            {
                // Auto-fire time spans are applied to parent menu items and to every side of a
                // combo meal parent.
                if (item.IsParentItem)
                {
                    item.ApplyAutoFireTimeSpan();
                }
                if (item.IsComboMealParent)
                {
                    item.ComboSides.ForEach(side => side.ApplyAutoFireTimeSpan());
                }
            }

            // did we charge to a waiting round
            bool addRound = CS.LineFlags.TF_FIRE_NOW_TMED
                || (def.TendMedType == TenderTypes.ServiceTotal
                   && !CS.GuestCheck.PaidInFull && def.SendOrder);

            // addRound is true for a fire-now tender, or for a send-order service total on a check
            // not paid in full; it marks send-and-stay and, further down, increments the round
            // instead of closing the transaction.
            CS.GuestCheck.IsSendAndStay = addRound;

            // A seat-filtered payment saves the filtered seats as a memo check first; that sets
            // MemoCheckNum, which later skips PostPrimaryCheck.
            if (CS.GuestCheck.FilteringActive && def.TendMedType == TenderTypes.Payment)
            {
                SplitAndSaveAsMemoCheck();
            }

            // post the sales to floating total if this round will be printed
            //    and if this isn't a suspended order
            if (!CS.GuestCheck.SuspendedCheck || CS.GuestCheck.PaidInFull || CS.GuestCheck.Payment > 0)
            {
                // if there is now food check with Hold preferred items
                // they are returned so that we can Flush the unfired Hold Items
                // from the KT level on either a Final Tender or Service Transaction.
                // This flushing is performed within the HoldAndFire Class.
                if (OP.IsAnySuspendedCheck && OP.SuspendedCheckNo == CS.GuestCheck.CheckNumber && OP.SuspendedCheckEmployeeId == CS.EmplSession.Employee.EmployeeID)
                {
                    // The processor's suspended flag is cleared only when it refers to this check
                    // and employee.
                    OP.IsAnySuspendedCheck = false;
                }

                // This block runs unless the check is suspended with no payment at all. Printing
                // goes through TenderMediaHelper, which also reports the held items fired this
                // round for the journal; payments update KDS here and service totals skip that
                // call.
                OP.GenerateCheckImageForKds();

                TenderMediaHelper tenderMediaHelper = new TenderMediaHelper(OP, CS, def);
                tenderMediaHelper.DoPrinting();
                heldItemsFiredThisRound = tenderMediaHelper.HeldItemsSetTobeFired;
                if (def.TendMedType != TenderTypes.ServiceTotal)
                {
                    CS.UpdateKds(true);
                }
                CS.KdsState.Reset();
                Elmetor.PosCore.Printing.KdsDom.UpdateOrderStatus(CS);
                Elmetor.PosCore.Printing.KdsDom.UpdateCheckImage(CS);
                Elmetor.PosCore.Printing.KdsDom.CheckServiced(CS);
            }

            //Print Banquet check
            PrintBanquetCheck(def);
            NotifyTMS(def);

            // Automatic discounts of an unfinished round are removed after printing and
            // notifications.
            RemoveAutomaticDiscountsOnServiceTotal(def);

            if (CS.GuestCheck.TF_REOPENED_THIS_RND
                && !CS.GuestCheck.TF_AUTOFIRE_CHECK_REOPENED_THIS_ROUND)
            {
                // A check reopened this round, other than an autofire reopen, has the original
                // header linked to the new one; the update cannot be cancelled and shows a wait
                // prompt.
                AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
                offlineInfo.AppCanCancel = false;
                OP.SetPromptArea(EPromptsIds.pleaseWait);
                PostTotals.UpdateCheckHeaderReopenedTo(offlineInfo, CS.TransState.PostingInterface, CS.TransState,
                    CS.GuestCheck.ReopenedFromCheckGuid, CS.GuestCheck.Guid, CS.GuestCheck.CheckNumber);
                OP.SetReadyPrompt();
            }

            // If guest check paid in full and not reopened previously,
            // Save team information
            if (CS.GuestCheck.PaidInFull && CS.GuestCheck.ReopenedFromCheckNum == 0)
            {
                // Only a full payment on a check not reopened saves the team and may record a
                // table turn.
                CS.GuestCheck.SaveTeamAtFinalTender();

                // If it is not a fast transaction, then calculate the dining time.
                if (!CS.GuestCheck.BegunAsFastTransaction && CS.GuestCheck.DiningTableID != 0)
                {
                    // See if this is the last check on the table
                    bool countThisTableTurn = true;
                    // The turn counts only when no other check in the summary list shares this
                    // revenue center and table; a null list counts it.
                    if (OP.OpsContext.FullCheckSummaryDataList != null)
                    {
                        foreach (CheckSummaryData csd in OP.OpsContext.FullCheckSummaryDataList)
                        {
                            if (csd.RevCtrId == CS.GuestCheck.RevenueCenterID 
                                && csd.TableNumber == CS.GuestCheck.DiningTableNum 
                                && csd.Guid != CS.GuestCheck.Guid)
                            {
                                countThisTableTurn = false;
                                break;
                            }
                        }                
                    }

                    // Only calculate TurnTime for tables that do not have any open check on them
                    if (countThisTableTurn)
                    {
                        // Round seconds when operator closes a check
                        // There is no need to have any accuracy beyond .0
                        double seconds = Math.Round((DateTime.UtcNow - CS.GuestCheck.TableOpenTime).TotalSeconds);

                        // The value in DB is Int. Default value should be less than Int.Max value.
                        if (seconds > Int32.MaxValue) { seconds = Int32.MaxValue; }

                        // Seating timespan should be less than 4 hours
                        const int maxTableTurnTimeInSec = 14400;
                        // Turn times of 4 hours or more are not recorded; e.g. a table opened 90
                        // minutes ago gives 5400 seconds and is recorded.
                        if (seconds < maxTableTurnTimeInSec)
                        {
                            CS.GuestCheck.GeneralTotals.TableTurnFlag = true;
                            CS.GuestCheck.GeneralTotals.TableDiningTimeSeconds = (int)seconds;
                        }
                    }
                }
            }

            // DTO Status Code
            int previousOrderStatusID = CS.GuestCheck.OrderStatusID;
            // The previous status is kept so DTOInitialChitRequired can compare it with the new
            // one.
            CS.GuestCheck.SetOrderStatusAndOrderStatusHistory(CommonFulfillmentUtils.GetNextDTOOrderStatus(OP.CheckSession.GuestCheck), -1);
            CS.GuestCheck.UpdatePickupDateTime();

            // Posting card info to check for SIMPL
            if (CS.GuestCheck.PaidInFull && CS.GuestCheck.IsDTOCheck)
            {
                // A DTO check paid in full records the prepayment, confirms the order while
                // OrderConfirmedDateTime is still MinValue, and at status 110 with a delivery
                // employee marks that employee available.
                CS.GuestCheck.UpdateCheckPrepayMade();

                // Confirm order
                if (CS.GuestCheck.OrderConfirmedDateTime == DateTime.MinValue)
                {
                    DTOHelper.ConfirmOrderOnFullTender(OP);
                }

                // Set Self/Taxi Delivery staff available
                if (OP.OpsContext.DeliveryTakeoutInfo != null && CS.GuestCheck.OrderStatusID == 110
                    && CS.GuestCheck.DeliveryEmployeeID > 0)
                {
                    EmployeeSelfAvailability.CheckAndMakeAvailable(
                        CS.GuestCheck.DeliveryEmployeeID,
                        OP,
                        CS.UwsDef.WorkstationID,
                        OP.OpsContext.DeliveryTakeoutInfo.MasterList);
                }
            }

            // DTO InitialChitRequired - Primarily set by Future Orders after 
            // OrderStatus has moved to dependent statuses other than OnHold.
            // This condition will be met after OrderStatusID has been set
            if (Elmetor.Ops.DTO.DTOChitHelper.DTOInitialChitRequired(CS.GuestCheck, previousOrderStatusID, CS.GuestCheck.OrderStatusID))
            {
                DTOChitHelper.DTOChit(CS.GuestCheck, OP, false);
            }

            // post the main check when you're not printing a memo check
            if (CS.GuestCheck.MemoCheckNum == 0)
            {
                // MemoCheckNum of 0 means no memo check was saved, so the primary check is posted
                // and the close-check event raised there.
                PostPrimaryCheck(def, heldItemsFiredThisRound, args);
            }

            // do on demand checks
            if (addRound && !CS.GuestCheck.IsWasteActive)
            {
                // A new round starts: seat changes are made permanent, the check is updated after
                // flush and every detail item is re-sorted.
                CS.GuestCheck.RoundNumber++;

                // Update sorting for any items that got created after
                // the seat order was changed
                foreach (CheckDetailItem ckDetl in CS.GuestCheck.Detail.GetActiveParentList())
                {
                    if (ckDetl.IsSeatChanged)
                    {
                        ckDetl.OriginalSeat = ckDetl.Seat;
                    }
                }

                CS.GuestCheck.UpdateAfterFlush();

                foreach (CheckDetailItem ckDetl in CS.GuestCheck.Detail.Items)
                {
                    CS.SortedDetail.ParentChanged(ckDetl);
                }
            }
            else
            {
                // WasSeatFilterActive is cleared, and set again only for a memo-check split that
                // continues.
                CS.GuestCheck.WasSeatFilterActive = false;

                // add new round so that we can add final sales or taxes if needed
                if (CS.GuestCheck.FilteringActive && def.PrintMemoChk && !CS.GuestCheck.IsWasteActive)
                {
                    CS.GuestCheck.WasSeatFilterActive = true;
                    // The paid seats are remembered before the filter changes, and automatic
                    // discounts are flagged for reapplication.
                    IList<int> paidSeats = CS.GuestCheck.Detail.SeatFilter.ToList();

                    // need to add automatic discounts back in if ApplyAllManual is not
                    // according to configuration.
                    CS.AddAutomaticDiscounts = true;

                    // printing of memo splits
                    if (def.IncSingleFilter)
                    {
                        // With IncSingleFilter each memo check holds one seat. While open seats
                        // remain unprinted this session, paid items are removed, the filter moves
                        // to the next seat, covers return to the temporary primary value and
                        // manual discounts are recalculated; once all have printed the session
                        // resets.
                        if (false == AllSeatsPrintedInCurrentFilterSession())
                        {
                            if (def.TendMedType == TenderTypes.ServiceTotal)
                            {
                                // Calculate Memo Check Guest Count.
                                Utility.SetMemoCheckGuestCount(CS);
                            }
                            CS.CalculateTotals();

                            // Save all info of seats that have been printed
                            // Ignore the current round
                            int seatToPrintNext = CS.GuestCheck.GetNextSeatForSeatFiltering();

                            // reset memo check by removing seats not of interest
                            RemovePaidItems(def);

                            // reset seat filter then put in next seat
                            CS.GuestCheck.ResetSeatFilter();
                            CS.GuestCheck.PutSeatInFilter(seatToPrintNext);
                            // for memo check - reduce count to seats guest count
                            // and total savings or icon's will not be printed when
                            // they are  enabled and meet threshold.
                            CS.GuestCheck.Covers = CS.GuestCheck.ManualCovers = CS.GuestCheck.CurrentBaseTotals.GuestCount = CS.GuestCheck.OriginalCheckCoverCount = CS.GuestCheck.TempPrimaryCheckManualCovers;
                            CS.GuestCheck.IsMemoSplit = false;
                            // need to readjust the discount when there are discounts that excludes several seats,
                            // and previously PaidInFull is true now false in the memocheck.
                            CS.GuestCheck.RecalculateManualDiscountsForMemoCheck();
                        }
                        else
                        {
                            // Currently each guest check is filtered to print a single seat on memo check.
                            // All the secondary memo checks have been printed so when Payment or Serv Ttl button
                            // is pressed we reset the session
                            ResetCurrentFilterSession(def);
                        }

                        // Fix setup outstanding - round had already moved

                        CS.GuestCheck.PrintedRoundNumber = 0;
                        // Both paths restart round numbering at 1 with no printed round.
                        CS.GuestCheck.RoundNumber = 1;

                        //Check if final payment tender will pay in full
                        if (def.TendMedType == TenderTypes.Payment
                            && CS.GuestCheck.PaidInFull)
                        {
                            ClosePaidSeats(paidSeats);
                        }

                        CS.DoCalculateTotals = true;
                        CS.DoBakeryTax = true;

                        // close the transaction when no open seats are left
                        bool cancelTrans = false;
                        // Only a payment that leaves no open seats falls through to close the
                        // transaction; otherwise the check is re-sorted and the transaction stays
                        // open for the next seat.
                        if (def.TendMedType == TenderTypes.Payment
                            && CS.GuestCheck.GetOpenSeats().Count == 0)
                        {
                            cancelTrans = true;
                        }

                        if (!cancelTrans)
                        {
                            CS.DoSortCheckDetail = true;
                            CS.GuestCheck.Detail.Sort();
                            CS.SortCheckDetail();
                            return;
                        }
                    }
                    else
                    {
                        // reset memo check by removing seats not of interest
                        ResetCurrentFilterSession(def);
                        // Without IncSingleFilter the session is always reset and the method
                        // returns with the transaction still active; a full payment also closes
                        // the paid seats and updates manual service charges.
                        CS.DoSortCheckDetail = true;
                        CS.GuestCheck.Detail.Sort();
                        CS.SortCheckDetail();

                        //Check if final payment tender will pay in full
                        if (def.TendMedType == TenderTypes.Payment
                            && CS.GuestCheck.PaidInFull)
                        {
                            ClosePaidSeats(paidSeats);
                            CS.GuestCheck.UpdateManualServiceCharges();
                        }

                        CS.DoCalculateTotals = true;
                        CS.DoBakeryTax = true;
                        return;
                    }
                }

                // close out the transaction
                TransState = ETransState.NewTransInit;
                CS.GuestCheck.CheckTransactionIsActive = false;
            }
        }

         private void RemoveAutomaticDiscountsOnServiceTotal(DbTenderMedia def)
        {
            // PendingAutoDiscount is zeroed every time. Unless the check is paid or the tender
            // keeps automatic discounts, current-round automatic discounts are removed and the
            // change in TotalDue stored; e.g. 50.00 due before and 55.00 after gives -5.00.
            CS.GuestCheck.PendingAutoDiscount = 0.0M;

            if ((CS.GuestCheck.PaidInFull || def.PersistAutomaticDiscounts))
            {
                return;
            }

            decimal beforeTotalDue = CS.GuestCheck.TotalDue;

            if (CS.GuestCheck.Detail.RemoveCurrentRoundAutomaticDiscounts())
            {
                CS.AddAutomaticDiscounts = true;

                CS.CalculateTotals();

                CS.GuestCheck.PendingAutoDiscount = beforeTotalDue - CS.GuestCheck.TotalDue;
            }
        }

        private int GetMaxDiningCourse()
        {
            // Finds the highest course with items. Each unheld menu item counts its sales count
            // under its KDS course, or under the course of a condiment that overrides it, where
            // the last such condiment wins. Only courses 1 to 64 count; e.g. items in courses 2
            // and 5 return 5, and no items return 0.
            int[] coursePresent = new int[64];
            foreach (CheckDetailItem item in CS.GuestCheck.Detail.GetMenuItemList())
            {
                if (item.IsMi && !item.MiHold && item is DbMenuItemDetail)
                {
                    var menuItem = item as DbMenuItemDetail;
                    int courseNum = menuItem.KdsCourseNum;
                    foreach (DbMenuItemDetail mdnc in menuItem.Condiments)
                    {
                        if (mdnc.MiOverideParentKdsCourse)
                        {
                            courseNum = mdnc.KdsCourseNum;
                        }
                    }
                    if (courseNum > 0 && courseNum <= 64)
                    {
                        coursePresent[courseNum - 1] += menuItem.SalesCount;
                    }
                }
            }
            for (int i = 64; i > 0; i--)
            {
                if (coursePresent[i - 1] > 0)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Notify external TMS Systems
        /// </summary>
        /// <param name="tmed">Tender Media that is used in transaction</param>
        private void NotifyTMS(DbTenderMedia tmed)
        {            
            // If this check is just firing, then send Fire notification
            TMSCheckStatusUpdate checkUpdate = new TMSCheckStatusUpdate(this);
            // The course-fired update is always sent.
            checkUpdate.SendUpdate(TMSCheckStatusUpdate.StatusType.stCourseFired);

            // On-demand tenders send check printed, or its prompting variant, unless they print
            // only on final tender and the check is not yet paid.
            if (tmed.PrintCheckOnDemand)
            {
                // Only send Paid notification after final tender or Non-Suspend Order or Payment
                if (!tmed.ChkPrntOnFinalTenderOnly || CS.GuestCheck.PaidInFull)
                {
                    checkUpdate.SendUpdate(tmed.PrmtToSendChkPrint ? TMSCheckStatusUpdate.StatusType.stCheckPrintedPrompt : TMSCheckStatusUpdate.StatusType.stCheckPrinted);
                }
            }

            // Paid checks also send paid and a table release.
            if (CS.GuestCheck.PaidInFull)
            {
                checkUpdate.SendUpdate(TMSCheckStatusUpdate.StatusType.stCheckPaid);

                // TMS table release during final tender.
                TMSCheckUpdate tmsTableRelease = new TMSCheckUpdate(this);
                tmsTableRelease.SendUpdate();
            }


            // maybe send SPT to close dining table
            if (OP.OpsContext.TableManagement.Active && OP.CheckSession.GuestCheck.DiningTableID > 0)
            {
                // Table status priority: paid, then printed for an on-demand tender or a set fire
                // print time, then occupied when the check has detail, sending the highest course
                // first when there is one, else seated.
                OpsCommandType statusType;
                if (CS.GuestCheck.PaidInFull )
                {
                    statusType = OpsCommandType.DiningTablePaid;
                }
                else if (tmed.PrintCheckOnDemand || OP.OpsContext.Check.FirePrintTime != DateTime.MinValue)
                {
                    statusType = OpsCommandType.DiningTablePrinted;
                }
                else if (CS.GuestCheck.Detail.Count > 0)
                {
                    int maxCourse = GetMaxDiningCourse();
                    if (maxCourse > 0)
                    {
                        OpsCommand opsCmd = new OpsCommand();
                        opsCmd.Command = OpsCommandType.DiningTableCourseNum;
                        opsCmd.Arguments = maxCourse.ToString();
                        opsCmd.Text = CS.GuestCheck.DiningTableNum.ToString();
                        OP.OpsContext.ProcessCommand(opsCmd);
                    }
                    statusType = OpsCommandType.DiningTableOccupied;
                }
                else
                {
                    statusType = OpsCommandType.DiningTableSeated;
                }
                TableStatusUtils.RefreshTableStatus(this, (int)OP.CheckSession.GuestCheck.DiningTableID,
                                                OP.CheckSession.GuestCheck.Guid, statusType);
            }
        }

        /// <summary>
        /// Handles Pickup and Loans.
        /// </summary>
        /// <returns>Command Result</returns>
        private CommandResult PickupLoan(TenderInfo tmedInfo)
        {
            // Pickups and loans run in this order: state tests, offline nag and check, receptacle
            // validation, drawer closure check, amount entry, validation with the amount, optional
            // reference and tips employee, detail and reason, script and SIM events, drawer and
            // till session, printing, posting, then the event once the transaction ends.
            CommandResult result = TestState(TestMediaCashierActive | TestNotClosedCheckAdjust | TestChainDetailNotAllowed | TestServingPeriodValid | TestTransNotBegun);
            if (result.IsFailed)
            {
                return result;
            }

            OP.OfflineState.DoNagMessage(this);

            // if not allowed to make order print until database available then return
            result = OP.OfflineState.IsNewOperationAllowed(this);
            if (result.IsFailed)
            {
                return result;
            }

            IList<Elmetor.CashManagement.CGwReceptacleDetail> eligibleReceptacles = new List<Elmetor.CashManagement.CGwReceptacleDetail>();

            result = CashManagementUtils.ValidatePickupLoan(OP, tmedInfo, ref eligibleReceptacles);
            if (result.IsFailed)
            {
                return result;
            }

            result = OptionallyCheckCashDrawerAssignedAndClosedBeforeNewTransaction();
            if (result.IsFailed)
            {
                return result;
            }

            // The amount is read straight into CS.LineTotals.Total, which the detail takes later.
            result = GetAmountEntry(tmedInfo.TmedDef.Name, out CS.LineTotals.Total);
            if (result.IsFailed)
            {
                return result;
            }

            result = CashManagementUtils.ValidatePickupLoan(OP, tmedInfo, CS.LineTotals.Total, eligibleReceptacles);
            if (result.IsFailed)
            {
                return result;
            }

            // A void negates the amount only after validation, so ValidatePickupLoan sees the
            // positive value.
            if (CS.LineFlags.TF_VOID)
            {
                CS.LineTotals.Total = -CS.LineTotals.Total;
            }

            string refReqLabel = string.Empty;
            if (tmedInfo.TmedDef.RefReqd)
            {
                // Reference entry is limited to 40 characters.
                result = GetReferenceEntry(ETitlesIds.TMED, tmedInfo.TmedDef.Name, 40, out refReqLabel);
                if (result.IsFailed)
                {
                    return result;
                }
            }


            DbEmployee emp = null;
            // A tips-paid pickup asks for the receiving employee by number or id, per RVC setting;
            // no employee cancels.
            if (tmedInfo.TmedDef.TendMedType == TenderTypes.Pickup && tmedInfo.TmedDef.TipPaid)
            {
                if (CS.RvcParm.General.TipsUseEmplNum)
                {
                    if (!PromptForEmployeeNumber(ETitlesIds.tipsPaid, EPromptsIds.empsNumber, out emp))
                    {//user did not update employee, return cancel
                        return CommandResult.Cancelled;
                    }
                }
                else
                {
                    if (!PromptForEmployeeIdNumber(ETitlesIds.tipsPaid, EPromptsIds.empsId, out emp))
                    {//user did not update employee, return cancel
                        return CommandResult.Cancelled;
                    }
                }
            }

            DbTenderMediaDetail dtl = new DbTenderMediaDetail(tmedInfo);
            dtl.Total = CS.LineTotals.Total;
            dtl.SalesCount = CS.LineTotals.Count;
            dtl.Void = CS.TF_TRANS_VOID;
            dtl.ServingPeriodID = (int)CS.CurrentServingPeriod.DbId;

            if (emp != null)
            {
                dtl.TipsPaidToEmployee = emp;
            }

            result = GetReason(tmedInfo, ref dtl.ReasonID, ref dtl.ReasonString);
            if (result.IsFailed)
            {
                return result;
            }

            if (!StringUtils.IsBlank(refReqLabel))
            {
                DbReferenceDetail refDetail = new DbReferenceDetail(refReqLabel, CheckDetailItem.StatusValue.NoStatus, DbReferenceDetail.RefSubType.Normal);
                dtl.ReferenceEntries.Add(refDetail);
            }

            // The payment event runs with tender event args, then the same args become a
            // pickup/loan preview for the SIM event; both are raised before either result is
            // checked.
            var tmedEventArgs = GetTmedEventArgs(tmedInfo, dtl, CS, CommandProcessor.OP.ExtensibilityDataStore, CS.GuestCheck);

            result = RaisePaymentEvent(tmedEventArgs, dtl);

            tmedEventArgs.SetPickupLoanEventPreview();

            var simResult = RaiseSimEvent(tmedEventArgs);

            if (result.IsFailed)
            {
                return result;
            }
            if (simResult.IsFailed)
            {
                return new CommandResult(simResult);
            }


            int drawerNum;
            // A Receptacle cash management setup takes the drawer from the item id; otherwise the
            // selected drawer is used. The change drawer is always 0 for pickups and loans.
            if (OP.TransactionState.RvcParm.CmParameter.EnableCashManagement && CS.GuestCheck.AccountingMethod == CMAccountingMethod.Receptacle)
            {
                drawerNum = ReceptacleHelper.GetCashManagementDrawer(OP, tmedInfo.CmItemId);
            }
            else
            {
                drawerNum = CashDrawers.SelectCashDrawer(OP);
            }

            tmedInfo.DrawerNumber = drawerNum;
            dtl.DrawerNumber = drawerNum;
            tmedInfo.ChangeDrawerNumber = 0;
            dtl.ChangeDrawerNumber = 0;

            if (OP.CashManagement != null)
            {
                dtl.TillSessionID = CashManagementPosting.GetTillSessionID(
                    (long)CS.RvcParm.HierStrucID, CS.EmplSession.Employee.EmployeeID.Value,
                    OP.UwsDef.WorkstationID.Value, drawerNum);
            }

            OP.LastAction = new ActionTenderMedia(OP.Text, tmedInfo.TmedDef, CS.LineTotals.Total, CS.BaseCurrencyDp, OP.OpsNumberFormatInfo);

            // The drawer opens only when it is nonzero and the tender has OpenCashDwr.
            if (drawerNum != 0 && tmedInfo.TmedDef.OpenCashDwr)
            {
                CashDrawers.OpenCashDrawer(OP, drawerNum);
            }

            // validation printing
            CLogger prLogger = new CLogger("Validation Printing");
            ValidationPrinting.Print(CS, dtl);
            prLogger.End(CommandResult.Success);

            AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
            OP.SetPromptArea(EPromptsIds.pleaseWait);
            // Cash management data is set on the detail before the totals are posted, with a wait
            // prompt shown while posting.
            CS.GuestCheck.SetCashManagementData(DS, dtl, OP.TransactionState);
            Elmetor.PosCore.Posting.PostTotals.PostPickupLoanTotals(
                CS.GuestCheck, offlineInfo, dtl, tmedInfo.TmedDef, OP.Journal, refReqLabel, emp);
            OP.SetReadyPrompt();

            CashDrawers.CompulseCashDrawerClosure(OP, this, drawerNum);

            OP.OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.ServiceTotalPickUpLoanTransEnded, tmedInfo.ObjectNumber);

            // The transaction always ends after a pickup or loan, and the pickup/loan event then
            // goes to scripts.
            TransState = ETransState.NewTransInit;

            tmedEventArgs.SetPickupLoanEvent();
            OP.RaiseEvents(tmedEventArgs);
            return CommandResult.Success;
        }

        /// <summary>
        /// Gets the reason for the tender media transaction.
        /// </summary>
        /// <param name="tmedInfo"></param>
        /// <param name="reasonID"></param>
        /// <returns></returns>
        protected CommandResult GetReason(TenderInfo tmedInfo, ref int reasonID)
        {
            // Same as the three-argument overload, with the reason text discarded.
            string reasonDescription = "";
            return GetReason(tmedInfo, ref reasonID, ref reasonDescription);
        }

        protected CommandResult GetReason(TenderInfo tmedInfo, ref int reasonID, ref string reasonDescription)
        {
            // Only tenders with PromptForReason ask. The reason list is chosen by tender type and
            // an empty list fails with noReasonDefined. Entries with blank text in the current
            // language are skipped, and the dialog shows at most once per line via
            // TF_REASON_ALREADY_PROMPTED; when skipped, reasonID keeps its passed value and the
            // result is Success.
            if (tmedInfo.TmedDef.PromptForReason)
            {
                ETitlesIds title = ETitlesIds.ReasonForPayout;
                Descriptors reasons = new Descriptors();
                switch (tmedInfo.TmedDef.TendMedType)
                {
                    case TenderTypes.Pickup:
                        reasons = CS.RvcDesc.ReasonTenderPickup;
                        title = ETitlesIds.ReasonForPickup;
                        break;
                    case TenderTypes.Loan:
                        reasons = CS.RvcDesc.ReasonTenderLoan;
                        title = ETitlesIds.ReasonForLoan;
                        break;
                    case TenderTypes.ServiceTotal:
                        reasons = CS.RvcDesc.ReasonTenderService;
                        title = ETitlesIds.ReasonForService;
                        break;
                    case TenderTypes.Payment:
                        reasons = CS.RvcDesc.ReasonTenderPay;
                        title = ETitlesIds.ReasonForPayment;
                        break;
                    default:
                        break;
                }

                if (reasons.Count > 0)
                {
                    SelectionRequest req = new SelectionRequest();
                    req.Init(OP.Text, title, EPromptsIds.selectReason);
                    foreach (KeyValuePair<int, Descriptor> kvP in reasons)
                    {
                        if (false == StringUtils.IsBlank((kvP.Value).GetText(OP.CurrentLangId)))
                        {
                            req.Add(kvP.Key, kvP.Value.Name, (long)(kvP.Value).DescID);
                        }
                    }

                    // A closed dialog with no selection cancels, with the line flag already set.
                    if (req.Entries.Count > 0 && !CS.LineFlags.TF_REASON_ALREADY_PROMPTED)
                    {
                        OP.RunRequest(req);
                        CS.LineFlags.TF_REASON_ALREADY_PROMPTED = true;
                        if (req.SelectedEntry == null)
                        {
                            // user Cancelled
                            return CommandResult.Cancelled;
                        }
                        reasonID = (int)req.SelectedEntry.ID;
                        reasonDescription = req.SelectedEntry.ToString();
                    }
                }
                else
                {
                    return new CommandResult(EErrorIds.noReasonDefined);
                }
            }
            return CommandResult.Success;
        }

        private CommandResult GetAmountEntry(DbStringEntry name, out decimal amount)
        {
            // Keyboard data is tried first; an unreadable value shows its error and falls through
            // to the amount dialog, as does an empty keyboard area. A cancelled dialog returns
            // Cancelled with amount 0.
            amount = default(decimal);

            // Try to get auto-enter data prior to prompting the operator
            if (!KeyboardData.IsEmpty)
            {
                if (KeyboardData.ReadCurrency(out amount, CS.BaseCurrencyDp, OP.OpsNumberFormatInfo))
                {
                    return CommandResult.Success;
                }
                else
                {
                    OP.ShowError(KeyboardData.LastReadResult);
                }
            }

            AmountRequest req = new AmountRequest();
            req.Init(OP.Text, ETitlesIds.payAmt, EPromptsIds.enterPayment, name, 2);
            if (!OP.RunRequest(req))
            {
                return CommandResult.Cancelled;
            }
            amount = req.Value;
            return CommandResult.Success;
        }

        protected CommandResult CheckTmedMenuLevels(DbTenderMedia tmedDef)
        {
            // Main level is tested before sub level, so a tender failing both reports
            // noCashierMainLevel.
            if (!tmedDef.MainLevels.CheckBit(CS.ActiveMainLevel))
            {
                return new CommandResult( EErrorIds.noCashierMainLevel);
            }
            else if (!tmedDef.SubLevels.CheckBit(CS.ActiveSubLevel))
            {
                return new CommandResult(EErrorIds.noCashierSubLevel);
            }

            return CommandResult.Success;
        }

        private void SetTaxExemptFlags(TenderInfo tmedInfo, ref bool tenderMediaExemptsTax)
        {
            // Coupons set no flags. Otherwise each tax bit 1 to 64 the tender exempts is set on
            // the check, and a tender exempting automatic service turns autogratuity off when it
            // is configured; either sets tenderMediaExemptsTax so callers recalculate.
            if(tmedInfo.TmedDef.IsTaxExemptCoupon)
            {
                return;
            }
            for (int i = 0; i < 64; i++)
            {
                // Check to see if tender media is exempt from this tax
                if (tmedInfo.TmedDef.TaxExempt.CheckBit((i + 1)))
                {
                    CS.GuestCheck.TaxExempt.SetBit(i + 1);
                    tenderMediaExemptsTax = true;
                }
            }

            if (CS.GuestCheck.AutoSvcConfigured)
            {
                if (tmedInfo.TmedDef.AutoSvcExmpt)
                {
                    CS.GuestCheck.DisableAutogratuity();
                    tenderMediaExemptsTax = true;
                }
            }
        }

        internal static void SetTaxExemptDataInDtl(TenderInfo tmedInfo, DbTenderMediaDetail dtl, CheckSession CS)
        {
            // The detail starts with the tender's exemptions. For non-coupons, bits 1 to 64 are
            // merged both ways: a bit set on the check is set on the detail, and one set only on
            // the detail is set on the check; e.g. check {1} and tender {2} leave both with {1,2}.
            // Auto service exemption and a required reference follow the session state.
            dtl.ExemptTaxes = tmedInfo.TmedDef.TaxExempt;
            dtl.TaxExempt = dtl.ExemptTaxes.AnyBitsSet;
            if(false == dtl.IsTaxExemptCoupon)
            {
                // Check if operator changed the tax emption check for this round
                // If so, set flag in detail item
                for (int i = 0; i < 64; i++)
                {
                    if (CS.GuestCheck.TaxExempt.CheckBit(i + 1))
                    {
                        dtl.ExemptTaxes.SetBit(i + 1);
                        dtl.TaxExempt = true;
                    }
                    else if (dtl.ExemptTaxes.CheckBit(i + 1))
                    {
                        CS.GuestCheck.TaxExempt.SetBit(i + 1);
                    }
                }
            }
            

            if (CS.GuestCheck.AutoSvcTurnedOff)
            {
                dtl.SetAutoSvcExempt(true);
            }

            if (!StringUtils.IsBlank(CS.TaxExemptRefNum))
            {
                dtl.SetReferenceRequired(true);
            }
        }

        /// <summary>
        /// This method adds a reference to the check that includes the tax exempt reference number associated with the transaction.
        /// </summary>
        /// <param name="parent"></param>
        private void AddTaxExemptReference(CheckDetailItem parent)
        {
            // Adds the session's tax exempt number as a CustomerTaxExemptNumber reference.
            CS.GuestCheck.CreateAndAddNewReference(parent, CS.TaxExemptRefNum, DbReferenceDetail.RefSubType.CustomerTaxExemptNumber);
        }

        private void AddRefernceFromExtApp(OpsTmedEventArgs tmedArgs, CheckDetailItem parent)
        {
            // Reference entries returned by the ISL event are added under the detail; no args or
            // no entries add nothing.
            if (tmedArgs != null && tmedArgs.ReferenceEntries != null)
            {
                foreach (DbReferenceDetail rd in tmedArgs.ReferenceEntries)
                {
                    CS.GuestCheck.AddNewReference(parent, rd);
                }
            }
        }


        /// <summary>
        /// Start the coin dispensing.
        /// </summary>
        /// <param name="change">coin amount to dispense </param>
        /// <returns>Dispensing status</returns>
        private CoinDispenserStatusType ActivateCoinDispenser(long change)
        {
            // Dispensing runs only for a connected dispenser and a positive amount; otherwise
            // SUCCESS is returned without action.
            CoinDispenserStatusType status = CoinDispenserStatusType.SUCCESS;
            
            if ( OP.OpsContext.OpsProcessor.DeviceManager.IsCoinDispenserConnected() && change > 0)
            {
                status = OP.OpsContext.OpsProcessor.DeviceManager.DispenseChange(change);
                return status;
            }
            return status;
        }

        /// <summary>
        /// Get the coin change.
        /// </summary>
        /// <param name="amount">change due</param>
        /// <returns>coin amount</returns>
        private long StripOnlyCoinChange(decimal amount)
        {
            // Returns the part of the change below the smallest bill, in minor units: with scale
            // factor 2, smallest bill 5 and change 7.35, 735 % 500 gives 235. A smallest bill of 0
            // counts as 1, and the product is cast to long, dropping digits beyond the scale.
            int smallestBill = 0;
            if (CS.CurrencyParm.BaseCurrency.SmallestAvailableBill == 0)
            {
                smallestBill = 1;
            }
            else
            {
                smallestBill = CS.CurrencyParm.BaseCurrency.SmallestAvailableBill;
            }
            int divisor = (int)Math.Pow(10, CS.CurrencyParm.BaseCurrency.ScaleFactor);
            return (long)((amount) * divisor) % (smallestBill * divisor );
        }

        /// <summary>
        /// Check for the status of coin dispensing.
        /// </summary>
        /// <param name="change">change due</param>
        /// <param name="status">coin dispensing status</param>
        private void CheckCoinDispenseStatus(long change, CoinDispenserStatusType status)
        {
            // Retry count (default 1) and pause in milliseconds (default 0) come from app
            // settings. Jam, no coin and no connection each show their notice and return. FAIL
            // retries up to the retry count, stopping at the first SUCCESS; any other status
            // during retries also leads to another attempt. Any other first status only logs
            // success.
            int numberOfReactivate = AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.NUMBER_OF_RETRY_COIN_DISPENSE, 1);
            int retryPause = AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.COIN_DISPENSE_RETRY_PAUSE, 0);
            int i = 1;

            if (status == CoinDispenserStatusType.JAM_ERROR)
            {
                OP.ShowMessage(ECoinDispenserIds.DispenseJamNotice);
                return;
            }

            if (status == CoinDispenserStatusType.NO_COIN_ERROR)
            {
                OP.ShowMessage(ECoinDispenserIds.DispenseNoCoinNotice);
                return;
            }

            if (status == CoinDispenserStatusType.NO_CONNECTION)
            {
                OP.ShowMessage(ECoinDispenserIds.DispenseNoConnection);
                return;
            }

            if (status == CoinDispenserStatusType.FAIL)
            {
                for (; i <= numberOfReactivate; i++)
                {
                    if (retryPause != 0)
                    {
                        Thread.Sleep(retryPause);
                    }
                    OpsLogger.LogAlways(string.Format("Re-ActivateCoinDispenser: {0} iterate: {1} pause {2}", change, i, retryPause));
                    status = ActivateCoinDispenser(change);
                    if (status == CoinDispenserStatusType.FAIL)
                    {
                        OpsLogger.LogAlways(string.Format("Re-ActivateCoinDispenser: {0} failed.  iterate: {1}", change, i));
                        continue;
                    }

                    if (status == CoinDispenserStatusType.SUCCESS)
                    {
                        OpsLogger.LogAlways(string.Format("Re-ActivateCoinDispenser: {0} succeed.  iterate: {1}", change, i));
                        break;
                    }
                }
            }
            else
            {
                OpsLogger.LogDetailFlow(() =>
                    string.Format("ActivateCoinDispenser: {0} succeed.", change));
            }
        }

        /// <summary>
        /// Checks that the deposit total does not exceed the total of the rental item.
        /// </summary>
        /// <returns>bool</returns>
        private bool ValidateDepositAmount()
        {
            // Non-voided deposits are summed, stopping at the first running total above the rental
            // items; e.g. rental 100.00 with deposits 60.00 and 50.00 fails at 110.00. No deposits
            // give true.
            decimal depositTotal = default(decimal);
            decimal rentalItemTotal = CS.GuestCheck.GetRentalItemTotal();

            foreach (CheckDetailItem item in CS.GuestCheck.Detail.GetDepositList())
            {
                if (item.LineNumVoid)
                {
                    continue;
                }

                depositTotal += (((DbDepositDetail)item).Data).mDepositAmount;

                // Check that the deposit total does not exceed the rental item total.
                if (depositTotal > rentalItemTotal)
                {
                    return false;
                }
            }
            return true;
        }

        private void SavePaymentInfoInDeposits(DbTenderMediaDetail tmedDtl)
        {
            //Set the deposit payment method to be the payment method used for the check - If no condiment was fired
            List<DbDepositDetail> prevRndDep = null;
            // Deposits without a payment identifier take the tender name in the current language.
            // Those from earlier rounds are collected and moved to the current round after the
            // loop, and the name is set on the object the move returns.
            foreach (CheckDetailItem item in CS.GuestCheck.Detail.GetDepositList())
            {
                DbDepositDetail dep = item as DbDepositDetail;
                if (dep.LineNumVoid)
                {
                    continue;
                }
                if (StringUtils.IsBlank(((DbDepositDetailData)dep.Data).mPaymentIdentifier))
                {
                    if (item.PrevRnd)
                    {//Collect the deposits separately as they need to be accessed through a MoveToCurrentRound method
                        if (prevRndDep == null)
                        {
                            prevRndDep = new List<DbDepositDetail>();
                        }
                        prevRndDep.Add(dep);
                        continue;
                    }

                    ((DbDepositDetailData)dep.Data).mPaymentIdentifier = tmedDtl.Name.GetText(OP.CurrentLangId);

                }
            }

            // Making sure that previous round deposit item are added to the current round & updating their payment info as well.
            if (prevRndDep != null)
            {
                for (int i = 0; i < prevRndDep.Count; i++)
                {
                    DbDepositDetail dep = prevRndDep[i];
                    DbDepositDetail mtcrd = CS.GuestCheck.Detail.MoveToCurrentRoundIfPreviousRoundItem(dep, CS.GuestCheck) as DbDepositDetail;
                    ((DbDepositDetailData)mtcrd.Data).mPaymentIdentifier = tmedDtl.Name.GetText(OP.CurrentLangId);
                }
            }
        }

        private bool AllSeatsPrintedInCurrentFilterSession()
        {
            // True when every open seat is in PrintedSeatsInCurrentSession; a null or empty open
            // seat list also gives true.
            IList<int> openSeats = CS.GuestCheck.GetOpenSeats();
            if (openSeats != null)
            {
                foreach (int seat in openSeats)
                {
                    if (CS.GuestCheck.PrintedSeatsInCurrentSession.ContainsKey(seat) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #region PrintingFinalTender

        /// <summary>
        /// Posts the primary check. For a seat-filtered payment the filter is swapped to the seats
        /// outside it, e.g. seats 1 to 4 with seat 2 filtered posts with 1, 3 and 4, then the
        /// original filter is restored with totals recalculated each time. A seat-filtered service
        /// total posts nothing yet still journals as successful. Failure shows an error; a paid
        /// check then raises the close-check event prepared in EndOfSalesTransaction.
        /// </summary>
        private void PostPrimaryCheck(DbTenderMedia def, List<int> heldItemsFiredThisRound, OpsCloseCheckEventArgs args)
        {
            CLogger psLogger = new CLogger("PostSaleWriteCheck");
            AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
            OP.SetPromptArea(EPromptsIds.pleaseWait);
            PosCoreResult result = PosCoreResult.Success;

            if (CS.GuestCheck.FilteringActive)
            {
                if (def.TendMedType == TenderTypes.Payment)
                {
                    // remove open seats to post check correctly then put back in
                    IList<int> openSeats = CS.GuestCheck.Detail.SeatFilter.ToList();
                    CS.GuestCheck.Detail.SeatFilter.Clear();

                    // place all seats in guest check in seat filter
                    foreach (CheckDetailItem item in CS.GuestCheck.Detail.Items)
                    {
                        if (!openSeats.Contains(item.Seat))
                        {
                            CS.GuestCheck.PutSeatInFilter(item.Seat);
                        }
                    }

                    // recalculate the check
                    result = PostTotals.PostSaleWriteCheck(offlineInfo, OP.DataStore, CS.TransState, CS.GuestCheck, OP.Journal);

                    CS.CalculateTotals();

                    // put back the seats that were in seat filter
                    CS.GuestCheck.ResetSeatFilter();
                    foreach (int seat in openSeats)
                    {
                        CS.GuestCheck.PutSeatInFilter(seat);
                    }

                    CS.CalculateTotals();
                }
            }
            else
            {
                // post the check when no seat filter is active
                result = PostTotals.PostSaleWriteCheck(offlineInfo, OP.DataStore, CS.TransState, CS.GuestCheck, OP.Journal);
            }

            OP.SetReadyPrompt();
            psLogger.End(result);

            if (result.IsFailed)
            {
                OP.ShowError(new CommandResult(result));
            }
            else if (result.IsSuccess)
            {
                OP.Journal.LogTransactionJournal(CS.GuestCheck, CS.EmplSession.Employee, CS, def, heldItemsFiredThisRound);
            }

            if (CS.GuestCheck.PaidInFull)
            {
                args.SetEvent();
                OP.RaiseEvents(args);
            }
        }

        /// <summary>
        /// Copies the filtered seats into a new split check posted as a memo check. Event fields
        /// and automatic service settings come from the primary check, and items are copied keeping
        /// original inclusive taxes, round, links and hold state. Each copied service charge has
        /// its total taken off the primary item's OriginalTotal. The memo number is kept on the
        /// primary check, and coupons applying only to filtered seats are removed from it.
        /// </summary>
        private void SplitAndSaveAsMemoCheck()
        {
            //Create a check with the info from the original check at a point before ReopenedfromCheck was defaulted to Zero.
            AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
            GuestCheck memoCheck = new GuestCheck();
            memoCheck.Detail = new CheckDetail();
            memoCheck.TransState = CS.GuestCheck.TransState;
            memoCheck.AutoServiceChargeActive = CS.GuestCheck.AutoServiceChargeActive;
            memoCheck.AutoSvcTurnedOff = CS.GuestCheck.AutoSvcTurnedOff;
            memoCheck.SetAutogratuityFromTransState();
            memoCheck.Covers = CS.GuestCheck.Covers;
            memoCheck.EventAreaObjNum = CS.GuestCheck.EventAreaObjNum;
            memoCheck.EventDataLoaded = CS.GuestCheck.EventDataLoaded;
            memoCheck.EventDefDtlID = CS.GuestCheck.EventDefDtlID;
            memoCheck.EventDefObjNum = CS.GuestCheck.EventDefObjNum;
            memoCheck.EventMainMenuLevel = CS.GuestCheck.EventMainMenuLevel;
            memoCheck.EventSubMenuLevel = CS.GuestCheck.EventSubMenuLevel;
            memoCheck.EventSubTypeId = CS.GuestCheck.EventSubTypeId;
            memoCheck.EventTypeId = CS.GuestCheck.EventTypeId;

            memoCheck.InitNewSplitCheck(
                CS.GuestCheck.CheckEmployee, CS.GuestCheck.CheckCashier, CS.GuestCheck.ServingPeriod, CS.GuestCheck, offlineInfo);

            // detail is not copied
            List<CheckDetailItem> parentDetail = CS.GuestCheck.Detail.GetParentList().ToList();
            CopyItemParameters cip = new CopyItemParameters();
            // Do not recalculate the tax for memo check and primary. The tax done during
            // TIP will be only used for PPL report. Do copy original inclusive taxes.
            cip.keepOriginalInclusiveTaxes = true;
            cip.KeepRoundInformation = true;
            cip.KeepDetailLink = true;
            cip.KeepHoldAndFireState = true;
            foreach (CheckDetailItem parentItem in parentDetail)
            {
                if (CS.GuestCheck.Detail.SeatFilter.Contains(parentItem.Seat))
                {
                    memoCheck.Detail.AddCopyOfParentItem(parentItem, CS.GuestCheck, cip);

                    //Copy the automatic gratuity/service charge to the memo check and compensate for it being 
                    //added to the primary check by allocating it a negative sales value.
                    if (parentItem.IsSvc)
                    {
                        var svc = parentItem as DbServiceChargeDetail;
                        svc.OriginalTotal -= svc.Total;
                    }
                }
            }

            if (CS.RvcParm.General.EnableDom && !StringUtils.IsBlank(CS.GuestCheck.KdsOrderId))
            {
                // With DOM on and a KDS order id, sales are disabled on both checks.
                memoCheck.SalesDisabled = true;
                CS.GuestCheck.SalesDisabled = true;
            }

            memoCheck.CalculateTotals();
            memoCheck.SetClosedTimeNow();
            // Guest counts are copied after CalculateTotals, so the memo check keeps the primary
            // check's counts.
            memoCheck.Covers = CS.GuestCheck.Covers;
            memoCheck.CurrentBaseTotals.GuestCount = CS.GuestCheck.CurrentBaseTotals.GuestCount;
            memoCheck.PreviousBaseTotals.GuestCount = CS.GuestCheck.PreviousBaseTotals.GuestCount;
            memoCheck.SplitBaseTotals.GuestCount = CS.GuestCheck.SplitBaseTotals.GuestCount;
            memoCheck.PaidInFull = CS.GuestCheck.PaidInFull;
            // save check
            Elmetor.PosCore.Posting.PostTotals.PostSaleWriteCheck(offlineInfo, OP.DataStore, CS.TransState, memoCheck, OP.Journal);

            OP.Journal.LogSplitCheckJournal(CS.GuestCheck, memoCheck, CS.EmplSession.Employee, CS);

            // need to remember the memo check number for check reprint printing
            CS.GuestCheck.MemoCheckNum = memoCheck.CheckNumber;

            foreach (DbDiscountDetail discDtl in CS.GuestCheck.Detail.GetDiscountCouponList().ToList())
            {
                if (discDtl.CouponApplicableToFilteredSeatsOnly)
                {
                    CS.GuestCheck.Detail.RemoveItem(discDtl);
                }
            }
        }

        private void ClosePaidSeats(IList<int> paidSeats)
        {
            // A null list closes nothing.
            if (paidSeats != null)
            {
                foreach (int seat in paidSeats)
                {
                    CS.GuestCheck.SetSeatClosedValue(seat, true);
                }
            }
        }

        /// <summary>
        /// Ends a filter session: paid items are removed, the filter cleared, automatic discounts
        /// reapplied when flagged and active, covers restored from the primary manual value and
        /// printed seats forgotten. A payment then makes the first detail item's seat current;
        /// other tenders recalculate totals.
        /// </summary>
        private void ResetCurrentFilterSession(DbTenderMedia def)
        {
            // remove paid items
            RemovePaidItems(def);

            CS.GuestCheck.ResetSeatFilter();

            // Recalculate manual discounts for previously removed
            // discount items - GenerateManualDiscounts setting
            // can affect discount generation
            if (CS.AddAutomaticDiscounts && CS.AutoDiscountsActive)
            {
                CS.ReapplyAutomaticDiscounts(OP);
            }

            //Reset the number of manual covers as some may have been removed in a memo check.
            CS.GuestCheck.Covers = CS.GuestCheck.PrimaryCheckManualCovers;
            CS.GuestCheck.ManualCovers = CS.GuestCheck.PrimaryCheckManualCovers;

            CS.GuestCheck.IsMemoSplit = false;

            // We should reset the list of printed seats
            CS.GuestCheck.PrintedSeatsInCurrentSession.Clear();

            if (def.TendMedType == TenderTypes.Payment)
            {
                if (CS.GuestCheck.Detail.Items != null && CS.GuestCheck.Detail.Items.Count > 0)
                {
                    // Set the current seat
                    CS.GuestCheck.SetCurrentSeat(CS.GuestCheck.Detail.Items[0].Seat);
                }
            }
            else
            {
                CS.CalculateTotals();
            }
        }

        /// <summary>
        /// Only payments remove items. The parent list is a snapshot walked backwards; for items on
        /// filtered seats, coupons are kept, discounts and service charges stay on the check, menu
        /// items lose their allocations on manual discounts, and discounts drop their allocations
        /// to filtered seats.
        /// </summary>
        private void RemovePaidItems(DbTenderMedia def)
        {
            // final sales tally remove paid items only on
            // payments
            if (def.TendMedType == TenderTypes.Payment)
            {
                IList<CheckDetailItem> par = CS.GuestCheck.Detail.GetParentList().ToList();
                for (int i = par.Count() - 1; i >= 0; i--)
                {
                    if (CS.GuestCheck.Detail.SeatFilter.Contains(par[i].Seat))
                    {
                        var discDtl = par[i] as DbDiscountDetail;
                        // Don't remove coupons - CouponApplicableToFilteredSeatsOnly flag handles that
                        if (discDtl == null || discDtl.DiscountCoupon == false)
                        {
                            // Don't remove discount and service charges - they might have
                            // applied to items on another seats too
                            if (!(par[i].IsDsc || par[i].IsSvc))
                            {
                                CS.GuestCheck.Detail.RemoveParentItem(par[i], false);
                            }

                            if (par[i].IsMi)
                            {
                                RemovePaidDiscountAllocations(par[i]);
                            }
                            else if (par[i].IsDsc)
                            {
                                RemovePaidMenuItemsFromDiscount(par[i]);
                            }
                        }
                    }
                }
            }
        }

        private void RemovePaidDiscountAllocations(CheckDetailItem menuItem)
        {
            // Removes this menu item's allocation from each manual discount, ignoring the seat
            // filter; only the first matching allocation per discount is removed.
            foreach (var item in CS.GuestCheck.Detail.GetManualDiscountListIgnoringSeatFilter())
            {
                var discDtl = item as DbDiscountDetail;
                if (discDtl != null)
                {
                    var allocation = discDtl.DiscAllocations.FirstOrDefault(x => x.MenuItemDetail == menuItem);
                    if (allocation != null)
                    {
                        discDtl.DiscAllocations.Remove(allocation);
                    }
                }
            }
        }

        private void RemovePaidMenuItemsFromDiscount(CheckDetailItem discItem)
        {
            // e.g. a discount allocated to seats 1 and 2 with seat 1 filtered keeps only seat 2
            // and moves to seat 2; with only filtered seats it is removed from the check.
            var dsc = discItem as DbDiscountDetail;
            if (dsc != null)
            {
                var list = dsc.DiscAllocations.Where(t => CS.GuestCheck.Detail.SeatFilter.Contains(t.MenuItemDetail.Seat)).ToList();
                if (list != null)
                {
                    foreach (var menuItem in list)
                    {
                        dsc.DiscAllocations.Remove(menuItem);
                    }
                    if (dsc.DiscAllocations.Count == 0)
                    {
                        CS.GuestCheck.Detail.RemoveItem(discItem);
                        // Done...discount removed entirely
                        return;
                    }
                    // Adjust the seat number for sorting purpose
                    discItem.Seat = dsc.DiscAllocations[0].MenuItemDetail.Seat;
                }
            }
        }
        #endregion
        #region DOMCustomer

        /// <summary>
        /// This function validates the check to ensure all required fields are entered.
        /// </summary>
        /// <param name="tenderingPayment">Whether a payment is being tendered</param>
        /// <returns>Command Result</returns>
         internal CommandResult ValidateDTOCheck(bool tenderingPayment)
        {
            // Non-DTO checks pass. A service total, with tenderingPayment false, needs a confirmed
            // check; then mandatory DTO information is checked in both cases.
            CommandResult result = CommandResult.Success;

             if (!CS.GuestCheck.IsDTOCheck)
             {
                 return result;
             }

            // DTO Service total
             if (!tenderingPayment && !CS.GuestCheck.IsConfirmed)
             {
                 return new CommandResult(EErrorIds.ServiceTotalDtoNotConfirmed);
             }

            // When GuestCheck does not have profile info
            result = new CommandResult(CommonFulfillmentUtils.CheckForMandatoryDTOInformation(CS.GuestCheck, tenderingPayment));
             return result;
         }
        #endregion
    }
}
