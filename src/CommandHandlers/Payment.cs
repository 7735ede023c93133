using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

using Elmetor.Ops.Communications;
using Elmetor.LES.EGateway;
using Elmetor.LES.Interface;
using Elmetor.LES.MWS.Utils;
using Elmetor.Ops.DTO;
using Elmetor.Ops.Input;
using Elmetor.PMS.PmsBase;
using Elmetor.Payment;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;
using Elmetor.CashManagement;
using Elmetor.Ops.CommandHandlers.CashManagementHandlers.Utils;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.Common;
using Elmetor.Ops.Hardware;
using SimphonyUtilities.CPCPlatform;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Each instance carries the state of one payment at a time in its fields, so the static void
    /// helpers create a fresh instance per cancel instead of reusing the caller's handler.
    /// </summary>
    class Payment : TenderMediaBase
    {
        /// <summary>
        /// State-number table of the running payment module, filled by BeginPayment or
        /// GetConfiguration; names such as REST_STATE and REQUEST_DATA are turned into numbers
        /// through it, and RunDataEntryRequest uses it to name the current state in an error.
        /// </summary>
        private ModuleStateList _modStates;
        /// <summary>
        /// Handle returned by StartProgress; non-null means a progress dialog is open, and
        /// EndProgress closes it and sets this back to null so the next status event opens a new
        /// one.
        /// </summary>
        private object _progress = null;
        /// <summary>
        /// Tender definition and posting totals for the payment in progress, rebuilt by
        /// ConfigurePayableObject or GetTenderInfo and set to null in RunCommand's finally block;
        /// CompletePayment and the PMS methods read it without a null check, so it must be set
        /// before they run.
        /// </summary>
        private TenderInfo _tmedInfo;
        /// <summary>
        /// Outcome shared by the loop, the event handlers and CompletePayment; null means no
        /// outcome yet and is turned into Failure at the end of RunCommand. GetTenderMediaRecord
        /// resets it to null on every call.
        /// </summary>
        private CommandResult _result;
        /// <summary>
        /// Hashtable that came in as InitiatingCommand.Data, kept after its entries were applied to
        /// the payable; later steps read TenderedAmount, PaTTLangID, RoomNumber and the other PMS
        /// keys from it, and HashTableContainsProperty lets populated values win over tender
        /// defaults.
        /// </summary>
        private Hashtable _prePopulatedValues;
        /// <summary>
        /// Router id of the current payment; Guid.Empty means none has been started, and every
        /// AbortPayment call in this class passes this value.
        /// </summary>
        System.Guid _transNum = System.Guid.Empty;
        /// <summary>
        /// Set only when GetTenderMediaRecord met the -99 configuration marker and substituted the
        /// revenue center's default credit card tender.
        /// </summary>
        private bool _defaultChargeTenderWasUsed;
        /// <summary>
        /// Once true it stays true for the instance: CheckConfigurationBusinessLogic then swaps in
        /// the default card tender and skips privilege and business checks, PopulatePayableObject
        /// skips the type-specific population, and DoLookup falls back to the default card tender.
        /// </summary>
        private bool _minimumTenderConfigurationRequested;
        /// <summary>
        /// Static, so one value is shared by every Payment instance; the public void overload sets
        /// it and CompletePayment clears it after BaseRunCommand, and while it is true
        /// Instance_PaymentStateStatusChanged shows no progress dialog.
        /// </summary>
        private static bool _isAutoVoid = false;

        /// <summary>
        /// Matched against the command arguments and also used as the module function name looked
        /// up for a manual authorization.
        /// </summary>
        private const string ManualAuthorization = "ManualAuthorization";
        /// <summary>
        /// Matched against the command arguments, both as a substring of the whole string and as
        /// the second token of a loadable card command, and used as the function name for a credit
        /// authorization.
        /// </summary>
        private const string CreditAuthorization = "CreditAuthOnly";

        /// <summary>
        /// Reset to false each time a card-entry custom request is shown and set by OnAsciiInput
        /// once the manual-entry privilege passes, so that privilege is asked for at most once per
        /// request.
        /// </summary>
        private bool _manualCcEntryAllowed;

        /// <summary>
        /// Null until a Hashtable initiating data set has been applied in the payment loop.
        /// </summary>
        public Hashtable PaymentCommandData => _prePopulatedValues;

        #region Overrides

        /// <summary>
        /// Cashier / Supervisor Should Be Signed In
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return (false);
        }

        protected override bool AllowedWithNoTransaction()
        {
            // Only the end-of-day settlement command, whose arguments contain EODSettlement, may
            // run without an open transaction.
            return CommandIsEndOfDay ? true : false;
        }

        protected override bool ModifiesOpenClosedCheckState()
        {
            // Fast transactions that must pay in full are reported as not changing the open or
            // closed state of the check.
            return !CS.GuestCheck.FastTransactionThatMustPayInFull;
        }

        #endregion Overrides

        #region Public Interface

        /// <summary>
        /// Used to void a payment from the check detail. Void will be performed
        /// by runnig the same command used to pay with the initating data set to
        /// "void". The Payment command, void submode, will read the data off the
        /// disk. This way data annotations were added to the check will not be lost.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static CommandResult Void(DbTenderMediaDetail item, CommandHandlerBase handler)
        {
            // Passes doAutoVoid as false, so an already reversed entry is reported as an error and
            // voiding a card authorization asks for the CCVT override privilege.
            return Void(item, handler, false);
        }

        public static CommandResult Void(DbExtensibilityDataDetail item, CommandHandlerBase handler, bool doAutoVoid)
        {
            // The flag must be set before the cancel runs because the progress handler of the new
            // Payment instance reads it; CompletePayment clears it again after the base posting.
            _isAutoVoid = doAutoVoid;
            // The cast selects the private CheckDetailItem overload; without it this call would
            // bind to this same method and recurse.
            return Void((CheckDetailItem)item, handler, doAutoVoid);
        }

        /// <summary>
        /// Defaults to a manual void, with the same prompts and errors as the public overload.
        /// </summary>
        private static CommandResult Void(CheckDetailItem item, CommandHandlerBase handler)
        {
            return Void(item, handler, false);
        }

        /// <summary>
        /// Walks the detail's extensibility entries in order; entries that are not serialized
        /// payments are skipped, and the first entry that yields a payable which qualifies decides
        /// the result, so at most one payment is cancelled per call. If no entry qualified the
        /// result is NoAction.
        /// </summary>
        private static CommandResult Void(CheckDetailItem item, CommandHandlerBase handler, bool doAutoVoid)
        {
            // A detail without extensibility data has nothing to reverse and counts as success.
            if (item is null || item.ExtensibilityData is null || item.ExtensibilityData.Count <= 0)
            {
                return CommandResult.Success;
            }
            // Tracks whether the CCVT override was already asked for; it is set only for an
            // Authorize command, so within one entry it never blocks the VoidTransaction voucher
            // print further down.
            var partialVoidAuthSucceeded = false;
            foreach (DbExtensibilityDataDetail dbedd in item.ExtensibilityData)
            {
                PayableBase data = null;
                // A stored type that cannot be resolved or XML that does not deserialize ends the
                // whole void with CorruptCheckData.
                CommandResult result = GetPaymentFromExtDetail(dbedd, out data);
                if (false == result.IsSuccess)
                {
                    return result;
                }
                if (data is not null)
                {
                    // An entry whose authorization was already reversed ends the void: an
                    // automatic void treats it as done, a manual one reports VoidAlreadyReversed.
                    if (dbedd.AuthReversed)
                    {
                        return doAutoVoid ? CommandResult.Success : new CommandResult(OpsText.EErrorIds.VoidAlreadyReversed);
                    }
                    // Entered for every entry except a Cancel whose PaymentAmount is above zero;
                    // such a cancel is passed over and the loop moves to the next entry.
                    if (data.PaymentAction == PaymentActionType.Payment || !(data.PaymentAction == PaymentActionType.Cancel && data.PaymentAmount > 0.0M))
                    {
                        PayableCCDebit ccDebit = data as PayableCCDebit;
                        // A manual void of a card authorization needs the CCVT override; denying
                        // it returns PrivilegeFailed before anything is cancelled.
                        if (!doAutoVoid && ccDebit is not null && ccDebit.PayCommand == PayableCCDebit.ECommand.Authorize && !partialVoidAuthSucceeded)
                        {
                            partialVoidAuthSucceeded = true;
                            if (!handler.OpsProcessor.CheckEmployeeTransAuth(TransactionPrivileges.CCVTOverride, OpsText.EAuthorizationIds.GenericAuthAsAuthorizer))
                            {
                                return new CommandResult(OpsText.EErrorIds.PrivilegeFailed);
                            }
                        }
                        // The new handler shares the caller's processors, so the cancel works on
                        // the same check session and router.
                        Payment oc = new Payment();
                        oc.OpsProcessor = handler.OpsProcessor;
                        oc.CommandProcessor = handler.CommandProcessor;
                        // The stored payable is rerun as a Cancel; NoCheckDetail makes
                        // CompletePayment return without adding detail, and zeroing the three
                        // states lets the router start the module from its first state.
                        data.PaymentAction = PaymentActionType.Cancel;
                        data.NoCheckDetail = true;
                        data.State = 0;
                        data.PriorState = 0;
                        data.NextState = 0;
                        // Tendered payables need their PMS data rebuilt for a reversal before the
                        // cancel runs; if that fails nothing is sent to the router.
                        if (data is PayableTenderedBase && !oc.PreparePmsDataForVoid((PayableTenderedBase)data))
                        {
                            OpsLogger.LogAlways("Error prepare pms data for payment void");
                            return CommandResult.Failure;
                        }
                        // Uses the payable overload of RunCommand, so no command arguments are
                        // parsed and the module runs straight from the prepared object.
                        result = oc.RunCommand(data);
                        if (result.IsSuccess)
                        {
                            // Carries the module's request for reprocessing over to the check
                            // detail item.
                            if (data.ReprocessRequired)
                            {
                                item.Reprocess = true;
                            }
                            // Entries accepted by IsOpiPaymentObject keep a saved detail after the
                            // cancel; the existing comments give the reason.
                            if (CreditAuthorizationUtilities.IsOpiPaymentObject(dbedd))
                            {
                                // Setting to true so we can void after removing the CC payment.
                                oc.OpsProcessor.CheckSession.NoCancelAfterTenderChange = true;
                                // Not saving the detail voids it out, so we take the attempted void,
                                // and save it as a new payment so it can be properly reversed after the
                                // check is tendered and closed.
                                data.NoCheckDetail = false;
                                // The void voucher prints only for a VoidTransaction command, and
                                // not when the CCVT override was asked for during this call.
                                if (ccDebit is not null && ccDebit.PayCommand == PayableCCDebit.ECommand.VoidTransaction && !partialVoidAuthSucceeded)
                                {
                                    oc.PrintVoucher(ccDebit);
                                }
                            }

                            try
                            {
                                // instead of removing the detail. Clear the PaymentExecuted flag.
                                dbedd.PaymentExecuted = false;
                                // Writing the cancelled payable back into StringData means a later
                                // read through GetPaymentFromExtDetail sees the Cancel action, not
                                // the original payment.
                                dbedd.StringData = Serializer.ObjectToXml(data);

                                // if this is a CC payment, unlock the original void voucher.
                                if (data is PayableCCDebit)
                                {
                                    PayableCCDebit ccVoid = data as PayableCCDebit;
                                    List<Voucher> allVouchers = CreditAuthorizationUtilities.GetAllVouchers(handler.CS.GuestCheck);
                                    // Every voucher on the check with the same card alias is
                                    // marked unused, so a matching authorization voucher can be
                                    // applied to a later payment.
                                    foreach (Voucher voucher in allVouchers)
                                    {
                                        if (ccVoid.CardAlias == voucher.PaymentVoucher.CardAlias)
                                        {
                                            voucher.PaymentVoucherDetail.VoucherUsedForPayment = false;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // The cancel has already run by this point; a serialization
                                // failure is only logged and turns the returned result into
                                // Failure.
                                string exceptionMessage = "Payment serialization exception: " + e.Message;
                                if (e.InnerException != null)
                                {
                                    exceptionMessage += " \nInnerException: " + e.InnerException;
                                }
                                OpsLogger.LogAlways(exceptionMessage);
                                result = CommandResult.Failure;
                            }
                        }

                        return result;
                    }
                }
            }
            // Reached when every entry was skipped: none was a serialized payment, or each was a
            // cancel with a positive amount.
            return new CommandResult(OpsText.EErrorIds.NoAction);
        }


        /// <summary>
        /// Cancels a payable that is already in memory, without PMS preparation, and returns
        /// NoAction whatever the outcome; CheckSignature calls it to back out a void whose
        /// signature was rejected. On success it clears NoCancelAfterTenderChange and sets
        /// NoCheckDetail back to false.
        /// </summary>
        private static CommandResult Void(PayableBase data, CommandHandlerBase handler)
        {
            Payment oc = new Payment();
            oc.OpsProcessor = handler.OpsProcessor;
            oc.CommandProcessor = handler.CommandProcessor;
            data.PaymentAction = PaymentActionType.Cancel;
            data.NoCheckDetail = true;
            data.State = 0;
            data.PriorState = 0;
            data.NextState = 0;
            if (oc.RunCommand(data).IsSuccess)
            {
                oc.OpsProcessor.CheckSession.NoCancelAfterTenderChange = false;
                data.NoCheckDetail = false;
            }
            return new CommandResult(OpsText.EErrorIds.NoAction);
        }

        /// <summary>
        /// Loads the tender definition from the payable's ConfigurationId through GetTenderInfo; a
        /// missing or non-normal tender shows the error and aborts. Tenders without a direct PMS
        /// interface only get RefundFlag set on PMS payables, the rest get reversal PMS data from
        /// PrePmsPosting.
        /// </summary>
        private bool PreparePmsDataForVoid(PayableTenderedBase data)
        {
            var res = GetTenderInfo(data);
            if (!res.IsSuccess) {
                OP.ShowError(res);
                OP.PaymentRouter.AbortPayment(_transNum);
                return false;
            }
            // Null here means the tender is not linked to a direct PMS interface, so no reversal
            // posting data is built.
            DbInterface dbInf = GetTenderStandardPmsInterface();
            if (dbInf == null) {
                if (data is PayablePms) {
                    (data as PayablePms).PmsData["RefundFlag"] = "true";
                }
                return true;
            }
            // Passing the interface already read avoids a second lookup inside PrePmsPosting.
            return PrePmsPosting(data, dbInf);
        }

        /// <summary>
        /// Returns the PMS interface only for a tender with a nonzero InterfaceIndex that is not
        /// routed through CallIsl and whose interface record has ServiceType 0; callers read null
        /// as no direct PMS posting for this tender.
        /// </summary>
        private DbInterface GetTenderStandardPmsInterface() {
            if (_tmedInfo.TmedDef.InterfaceIndex == 0) {
                return null;
            }
            if (_tmedInfo.TmedDef.CallIsl) {
                return null;
            }
            DbInterface dbInf = DS.ReadPmsInterfaceByIndex(CS.RvcParm.InterfaceLinks, _tmedInfo.TmedDef.InterfaceIndex);
            if (dbInf == null || dbInf.ServiceType != 0) {
                return null;
            }
            return dbInf;
        }

        /// <summary>
        /// The first entry that deserializes to a payable decides the answer through the router; a
        /// detail with no payment entries allows the action and corrupt data refuses it.
        /// </summary>
        internal static bool CanPerformPaymentAction(PaymentActionType paymentAction, DbTenderMediaDetail item, CommandHandlerBase handler)
        {
            foreach (DbExtensibilityDataDetail dbedd in item.ExtensibilityData)
            {
                PayableBase data = null;
                CommandResult result = GetPaymentFromExtDetail(dbedd, out data);
                if (result.IsSuccess == false)
                {
                    return false;
                }

                if (data is not null)
                {
                    return handler.OpsProcessor.PaymentRouter.CanPerformPaymentAction(paymentAction, data);
                }
            }
            return true;
        }

        /// <summary>
        /// Success with data left null means the entry is not a serialized payment and callers
        /// should skip it; an error is returned only when the entry claims to be one but its type
        /// or XML cannot be read.
        /// </summary>
        public static CommandResult GetPaymentFromExtDetail(DbExtensibilityDataDetail dbedd, out PayableBase data)
        {
            data = null;
            if (dbedd.ExtensibilityDataName is null
                || dbedd.ExtensibilityDataType is null
                || dbedd.StringData is null)
            {
                return CommandResult.Success;
            }
            // IndexOf equal to zero makes this a prefix test: the name must start with
            // Payment:XmlSerializer.
            if (dbedd.ExtensibilityDataName.IndexOf("Payment:XmlSerializer") != 0)
            {
                return CommandResult.Success;
            }
            string[] tmedType = dbedd.ExtensibilityDataType.Split(':');
            if (tmedType.Length < 1)
            {
                return CommandResult.Success;
            }

            // Only the text before the first colon is used as the type name, and an unknown type
            // is reported as corrupt check data instead of being skipped.
            Type type = System.Type.GetType(tmedType[0], false);
            if (type is null)
            {
                return new CommandResult(OpsText.EErrorIds.CorruptCheckData);
            }
            data = Serializer.XmlToObject(dbedd.StringData, type) as PayableBase;
            if (data is null)
            {
                return new CommandResult(OpsText.EErrorIds.CorruptCheckData);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Checks run in this order: waste mode, seat filtering privilege, end-of-day privilege,
        /// which returns at once and skips every later test including the base class, then refund
        /// or manual authorization privileges, transaction state, delivery order validation and its
        /// confirmation prompt, and finally base.AllowCommand.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(OpsText.EErrorIds.PartialPaymentOnItemsNotAllowed);
            }
            // When seat filtering is active the operator needs the tender-on-seats privilege; a
            // refusal cancels the command quietly instead of showing an error.
            if (CS.GuestCheck.FilteringActive && (false == OP.CheckEmployeeTransAuth(TransactionPrivileges.TenderOnSeats, OpsText.EAuthorizationIds.OverrideToTenderOnSeats)))
            {
                return CommandResult.Cancelled;
            }

            if (CommandIsEndOfDay)
            {
                if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.EODTender, OpsText.EAuthorizationIds.EODTender))
                {
                    return CommandResult.Cancelled;
                }
                return CommandResult.Success;
            }

            if (CommandIsCreditRefund)
            {
                if (false == OP.CheckEmployeeTransAuth(TransactionPrivileges.CCRefundOverride,
                    OpsText.EAuthorizationIds.CreditCardPayment))
                {
                    return CommandResult.Cancelled;
                }
            }
            else if (CommandIsManualAuthorization)
            {
                if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.CCManualAuthOverride, OpsText.EAuthorizationIds.CCManualAuth))
                {
                    return CommandResult.Cancelled;
                }
            }

            // The command needs a fully started idle transaction, an active cashier and an active
            // order type.
            CommandResult result = TestState(CommandHandlerBase.TestTransFullyStartedAndIdleCcRequired |
                CommandHandlerBase.TestMediaCashierActive | CommandHandlerBase.TestOrderTypeActive);
            if (result.IsSuccess)
            {
                result = ValidateDTOCheck(true);
            }
            // A delivery check whose quote was not shown and whose OrderConfirmedDateTime is still
            // DateTime.MinValue must be confirmed before it can be tendered.
            if (result.IsSuccess && CS.GuestCheck.IsDTOCheck &&
                !OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.OrderQuoteShown &&
                CS.GuestCheck.OrderConfirmedDateTime == DateTime.MinValue)
            {
                result = DTOHelper.TenderOrderConfirmationPrompt(OP);
            }
            if (result.IsSuccess)
            {
                return base.AllowCommand();
            }
            return result;
        }

        /// <summary>
        /// True when at least one charge-tip service charge line is not voided and has a nonzero
        /// total.
        /// </summary>
        bool ManualChargedTipIsAleadyEntered()
        {
            return GetManuallyEnteredChargeTip() is not null;
        }

        //This will locate the first charge tip found in the check detail.
        DbServiceChargeDetail GetManuallyEnteredChargeTip()
        {
            // Returns the first qualifying line in service-charge list order; any later charge-tip
            // lines are ignored here, whereas GetManualChargeTipAmount adds them all.
            foreach (var item in CS.GuestCheck.Detail.GetServiceChargeList())
            {
                //Checking to see if it's a charge tip that's not void and has some value.
                if (!item.LineNumVoid && item.ChgTip && item.Total != 0m)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Sums every charge-tip line that is not voided; for example lines of 2.00 and 3.00 plus a
        /// voided 4.00 give 5.00.
        /// </summary>
        decimal GetManualChargeTipAmount()
        {
            decimal retVal = 0m;
            foreach (var item in CS.GuestCheck.Detail.GetServiceChargeList())
            {
                //Checking to see if it's a charge tip that's not void and has some value.
                if (!item.LineNumVoid && item.ChgTip && item.Total != 0m)
                {
                    retVal += item.Total;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Each of these flags is a substring test on the whole argument string, not a match on a
        /// single token, and all of them are false when there is no initiating command or no
        /// arguments.
        /// </summary>
        bool CommandIsCreditAuthorization => InitiatingCommand is not null && InitiatingCommand.Arguments is not null
                && InitiatingCommand.Arguments.Contains(CreditAuthorization);

        bool CommandIsCreditRefund => InitiatingCommand is not null && InitiatingCommand.Arguments is not null
                && InitiatingCommand.Arguments.Contains("CreditCardRefund");

        bool CommandIsManualAuthorization => InitiatingCommand is not null
                && InitiatingCommand.Arguments is not null
                && InitiatingCommand.Arguments.Contains(ManualAuthorization);

        bool CommandIsEndOfDay => InitiatingCommand is not null && InitiatingCommand.Arguments is not null
                                  && InitiatingCommand.Arguments.Contains("EODSettlement");

        bool CommandIsCreditFinal => InitiatingCommand is not null && InitiatingCommand.Arguments is not null
                && InitiatingCommand.Arguments.Contains("CreditCardFinalize");

        /// <summary>
        /// Only ordinary tenders may run in training mode; finalize, end of day, manual
        /// authorization, refund and authorization commands are refused there.
        /// </summary>
        bool CommandAllowedInTrainingMode => !CommandIsCreditFinal && !CommandIsEndOfDay && !CommandIsManualAuthorization
                && !CommandIsCreditRefund && !CommandIsCreditAuthorization;

        /// <summary>
        /// Entry point for a command key: passing null makes RunCommand build the payment from the
        /// command's arguments.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Payment");
            CommandResult result = RunCommand(null);
            logger.End(result);
            return result;
        }

        /// <summary>
        /// Entry point for callers that already hold a payable; argument parsing is skipped and the
        /// object's own PaymentID and module are used.
        /// </summary>
        public CommandResult DoPayment(PayableBase payableObject)
        {
            CLogger logger = new CLogger("Payment with Authorization Object");
            CommandResult result = RunCommand(payableObject);
            logger.End(result);
            return result;
        }

        /// <summary>
        /// This run command method allows for validation of the input argument
        /// and the addition of support for re-writing any 'default' argument
        /// data during the process with 'initiating data'
        /// </summary>
        /// <returns></returns>
        CommandResult RunCommand(PayableBase data)
        {
            // The token pairs with DtlTimingStop near the end of the method.
            int token = StopWatch.GetInstance().DtlTimingStart("Payment.RunCommand()");
            // Set only by the credit authorization search; if the command fails while finalizing,
            // the finally block marks this voucher unused again.
            DbExtensibilityDataDetail voucherPosted = null;
            string[] args = null;

            string debugArg = null;
            string id = "Undefined";
            if (data is null)
            {
                // With no prepared payable, the arguments are the only way to pick a payment
                // module, so an empty argument string is refused.
                if (InitiatingCommand.Arguments is null || StringUtils.IsBlank(InitiatingCommand.Arguments))
                {
                    return new CommandResult(OpsText.EErrorIds.CommandAccessViolation);
                }
                // Tokens are separated by single spaces; args[0] names the module in Category:Type
                // form, as the comparisons below show, and the rest are module arguments.
                args = InitiatingCommand.Arguments.Split(' ');

                if (args.Length > 0)
                {
                    // Handle debug option
                    // Mainly used for card readers for which entering account numbers (via clipboard) is painful
                    if (args[args.Length - 1].StartsWith("Debug"))
                    {
                        // The Substring removes the token and the space before it: for Cash:Cash
                        // Debug1, length 16 minus 6 minus 1 keeps the first 9 characters,
                        // Cash:Cash.
                        debugArg = args[args.Length - 1];
                        // Strip the Debug* option from the arguments array so that we are
                        // compatible with the requirements below.
                        InitiatingCommand.Arguments = InitiatingCommand.Arguments.Substring(0, InitiatingCommand.Arguments.Length - debugArg.Length - 1);
                        args = InitiatingCommand.Arguments.Split(' ');
                    }

                    if (args.Length < 1)
                    {
                        return new CommandResult(OpsText.EErrorIds.InvalidArgumentToCommand);
                    }
                    id = args[0];

                    // The router starts the payment in the operator's current language.
                    OP.PaymentRouter.DefaultLangId = OP.CurrentLangId;

                    // support a keyboard dataentry amount, to perform currency multiplication.
                    if (args.Length == 3)
                    {
                        string secondArg = args[2];
                        decimal dataEntryAmountParsed;
                        int    dataEntryAmountMultiplier;
                            
                        // Applies only to a three-token cash command whose second token is $ and
                        // whose keyboard text is a whole number; for Cash:Cash $ 20 with 3 on the
                        // keyboard, args[2] becomes 60, and otherwise the argument is left as it
                        // was.
                        if (args[0] == "Cash:Cash"
                            && args[1] == "$"
                            && CF.TryParse(secondArg, out dataEntryAmountParsed)
                            && MathUtils.StringToInt32(this.KeyboardData.Text, out dataEntryAmountMultiplier) == MathUtils.ToIntResult.OK)
                        {
                            args[2] = (dataEntryAmountParsed * dataEntryAmountMultiplier).ToString();
                        }
                    }

                    // Empty tokens, produced by repeated spaces, are removed so that index 1 holds
                    // the first real argument; when that is CreditAuthOnly, AuthReversalEnabled is
                    // set, and PopulatePayableCCDebit later reads it.
                    if (args[0] == "CreditDebit:Loadable")
                    {
                        List<string> creditAuthArgs = new List<string>(args);
                        // Decrementing i after RemoveAt makes the element that shifted into
                        // position i be checked too; for A, empty, empty, B both empty entries are
                        // removed.
                        for (int i = 0; i < creditAuthArgs.Count; i++)
                        {
                            if (string.IsNullOrEmpty(creditAuthArgs[i]))
                            {
                                creditAuthArgs.RemoveAt(i);
                                i--;
                            }
                        }
                        if (creditAuthArgs.Contains(CreditAuthorization) && creditAuthArgs[1] == CreditAuthorization)
                        {
                            OP.AuthReversalEnabled = true;
                        }

                    }
                }
            }

            // Test this only after the arguments are final, because the command flags read the
            // argument string that the debug stripping may have shortened.
            if (CommandAllowedInTrainingMode == false && CS.TransState.TrainingModeActive)
            {
                return new CommandResult(OpsText.EErrorIds.NoTrainingTender);
            }
            // Support for 'Prompt to Authorize' tender setting
            if (CommandIsCreditAuthorization || CommandIsManualAuthorization)
            {
                PaymentVoucherData pv = null;
                PayableBase pb = null;
                // Any flag set by the argument scan above is cleared here, so an authorization
                // command never takes the existing-authorization path in PopulatePayableCCDebit.
                OP.AuthReversalEnabled = false;
                var search = new CreditAuthorizationSearch(OP);
                // When the check already holds a payment entry accepted by IsOpiPaymentObject, the
                // search mode depends on whether the module's configuration allows incremental
                // authorizations; the configuration comes from the arguments or from the prepared
                // payable.
                if (OP.CheckSession.GuestCheck.Detail.GetActiveParentList().Where(detail => CreditAuthorizationUtilities.IsOpiPaymentObject(detail as DbExtensibilityDataDetail)).Any()){
                    PaymentConfigBase configBase = null;
                    if (data is null)
                    {
                        if (args != null)
                        {
                            configBase = OP.PaymentRouter.GetPaymentConfig(args);
                        }
                    }
                    else
                    {
                        configBase = OP.PaymentRouter.GetConfiguration(data.PaymentModule, data.PaymentID);
                    }
                    // The no-incremental setup always runs first and is replaced by token
                    // authorization only when the card module enables incremental authorizations.
                    search.InitializeForNoSupportOfIncrementalAuth();
                    if (configBase is CommonCreditCardModuleConfigBase && (configBase as CommonCreditCardModuleConfigBase).IncrementalAuthorizations)
                    {
                        search.InitializeForTokenAuthorization();
                    }
                }
                // The search supplies the existing voucher data, its payable and the check detail
                // that holds it.
                var result = CreditAuthorizationUtilities.GetCreditAuthorizationOnCheck(search);
                pv = search.PayVoucher;
                pb = search.PaymentObject;
                voucherPosted = search.VoucherDetail;


                // When no usable authorization is found the command ends as Success, so nothing
                // more happens and no error is shown.
                if (result.IsFailed)
                {
                    return CommandResult.Success;
                }
                // All three pieces are needed to reauthorize or reprint; if any is missing,
                // control falls through to the checks and normal payment below.
                if (!result.IsFailed && voucherPosted != null && pv != null && pb != null)
                {
                        // Both the stored voucher and the card payable are marked for printing, so
                        // the receipt prints whichever path follows.
                        pv.VoucherPrintStatus = VoucherStatus.VoucherPrintRequested;
                        if (pb is PayableCCDebit payableCCDebit)
                        { 
                            payableCCDebit.VoucherPrintStatus = VoucherStatus.VoucherPrintRequested;
                        }
                        // An unreadable keyboard amount counts as zero.
                        decimal localAmount = 0;
                        if (KeyboardData is not null && KeyboardData.Text is not null && KeyboardData.Text.Length > 0)
                        {
                            var readCurrencyResult = Utility.ReadCurrencyValue(KeyboardData.Text, OP.OpsContext.CurrentCurrencyDp, ref localAmount, OP.OpsNumberFormatInfo);
                            if(readCurrencyResult.IsFailed)
                            {
                                localAmount = 0;
                            }
                        }
                        // A nonzero keyboard amount becomes the authorization amount; for example
                        // 50.00 on the keyboard authorizes 50.00, while an empty keyboard
                        // authorizes the check's TotalDue.
                        pv.AuthAmount = localAmount != decimal.Zero ? localAmount : CS.GuestCheck.TotalDue;
                        OP.DataStore.ReadTenderMediaByID(new DbKey.TendMedID(pv.TenderMediaId));
                        // Entries accepted by IsOpiPaymentObject are reauthorized by sending the
                        // stored payable through the router; any other voucher is only reprinted
                        // and rewritten, and the command returns.
                        if (CreditAuthorizationUtilities.IsOpiPaymentObject(voucherPosted))
                        {
                            if (pb is PayableCCDebit pccd)
                            {
                                pccd.TenderedAmount = pv.AuthAmount;
                                pccd.IsManualAuthorization = CommandIsManualAuthorization;
                            }
                            // Zeroed states make the router start the module from its first state,
                            // and a zero ConfigurationId makes the tender media be resolved again
                            // during configuration.
                            pb.State = pb.NextState = pb.PriorState = 0;
                            pb.ConfigurationId = 0;
                            // Only the concrete PaymentRouter can look up a module function by
                            // name; if none is found under the constant, the payable keeps its
                            // current function.
                            if (OP.PaymentRouter is PaymentRouter mwsPaymentRouter)
                            {
                                string val = this.CommandIsCreditAuthorization ? CreditAuthorization : ManualAuthorization;
                                string paymentModuleKey = $"{pb.PaymentModule.PaymentCategory}:{pb.PaymentModule.PaymentType}";
                                ModuleFunction mf = mwsPaymentRouter.GetPaymentModuleFunction(paymentModuleKey, val);
                                if (mf is not null)
                                {
                                    pb.CurrentFunction = mf;
                                }
                            }

                            // From here the stored payable goes through the same loop as a new
                            // payment.
                            data = pb;
                        }
                        else
                        {

                            // The customer names are read before printing so they can be set on
                            // the rebuilt voucher data below.
                            var firstName = pv.CustomerFirstName;
                            var lastName = pv.CustomerLastName;
                            CreditAuthorizationUtilities.PrintVoucher(this, pv, pb);
                            if (pb is PayableCCDebit)
                            {
                                var pBase = pb as PayableCCDebit;
                                if (pv is not null)
                                {
                                    var expDate = pv.ExpDate;
                                    // A value shorter than two characters is left alone; otherwise
                                    // it is padded on the left to four digits and read as MMyy, so
                                    // a three-digit value gains a leading zero for the month.
                                    if (expDate.ToString().Length > 1)
                                    {
                                        var format = "MMyy";
                                        pBase.ExpirationDate = DateTime.ParseExact(expDate.ToString().PadLeft(format.Length, '0'), format, CultureInfo.InvariantCulture);
                                    }
                                }
                                var voucherData = new PaymentVoucherData(pBase);
                                // The payable's CVV, PIN block and address verification values are
                                // emptied after the voucher data has been built from it.
                                pBase.CVVNumber = string.Empty;
                                pBase.PinBlock = string.Empty;
                                pBase.AddressVerification = string.Empty;
                                voucherData.CustomerFirstName = firstName;
                                voucherData.CustomerLastName = lastName;

                                // A voucher that already printed is marked as requested again, so
                                // the reprint goes out.
                                if (pv.VoucherPrintStatus == VoucherStatus.VoucherPrintCompleted)
                                {
                                    voucherData.VoucherPrintStatus = VoucherStatus.VoucherPrintRequested;
                                }

                                // Replaces the stored voucher XML in the check detail with the
                                // rebuilt data.
                                voucherPosted.StringData = Serializer.ObjectToXml(voucherData);
                            }
                            return CommandResult.Success;
                        }
                }
            }
            // Credit Card refunds are not allowed if the check will not
            // be reported in totals (ie non-revenue check or a check that
            // is flagged as a 'Do Not Report In Totals' check
            if (CommandIsCreditAuthorization)
            {
                // On a do-not-post-totals check whose fire time is outside the current business
                // date, IsAutofireTimeCurrentBusinessDate shows the error, and the command then
                // ends here as Success without starting a payment.
                if (CS.GuestCheck.DoNotPostTtl && !IsAutofireTimeCurrentBusinessDate(data, true))
                {
                    return CommandResult.Success;
                }
            }
            if (CommandIsCreditRefund)
            {
                // A credit card refund is refused unless the check carries the
                // TF_NON_REVENUE_SVC_POSTING flag.
                if (false == CS.GuestCheck.TF_NON_REVENUE_SVC_POSTING)
                {
                    return new CommandResult(OpsText.EErrorIds.NonRevCheckCCRefund);
                }

                // A refund is refused when the check already holds a payment entry accepted by
                // IsOpiPaymentObject.
                if (OP.CheckSession.GuestCheck.Detail.GetActiveParentList().Where(detail => CreditAuthorizationUtilities.IsOpiPaymentObject(detail as DbExtensibilityDataDetail)).Any())
                {
                    return new CommandResult(OpsText.EErrorIds.PartialRefundNotAllowed);
                }
                if (CS.GuestCheck.DoNotPostTtl && !IsAutofireTimeCurrentBusinessDate(data, true))
                {
                    return CommandResult.Success;
                }

            }

            // The handlers are added only after every early return above, and the finally block
            // removes each one; delegate equality compares target and method, so removing a new
            // delegate built from the same method detaches the handler added here.
            OP.PaymentRouter.DisplayPaymentUI += new PaymentUIEventHandler(Instance_DisplayPaymentUI);
            OP.PaymentRouter.PaymentError += new PaymentErrorEventHandler(Instance_PaymentError);
            OP.PaymentRouter.AfterPaymentStateChange += new PaymentStateChangedEventHandler(Instance_AfterPaymentStateChange);
            OP.PaymentRouter.BeforePaymentStateChange += new PaymentStateChangingEventHandler(Instance_BeforePaymentStateChange);
            OP.PaymentRouter.PaymentStateStatusChanged += new PaymentStateStatusEventHandler(Instance_PaymentStateStatusChanged);
            CLogger logger = new CLogger("Payment.Internal");
            // The tendering prompt stays up for the whole loop; the finally block restores the
            // ready prompt.
            OP.SetPromptArea(OpsText.EPromptsIds.Tendering);
            try
            {
                if (data is null)
                {
                    // BeginPayment returns the payable and hands back the payment id and the
                    // module's state table.
                    data = OP.PaymentRouter.BeginPayment(this, args, out _transNum, out _modStates);
                }
                else
                {
                    // A prepared payable keeps its own payment id, and _result starts as Success,
                    // so an aborted run later becomes Cancelled in the loop.
                    _transNum = data.PaymentID;
                    _modStates = OP.PaymentRouter.GetConfiguration(data.PaymentModule, _transNum).ModuleStates;
                    _result = CommandResult.Success;
                }

                // Any missing piece from BeginPayment aborts the payment; the error names args[0],
                // or Undefined when a prepared payable was given.
                if (data is null || _transNum == System.Guid.Empty || _modStates is null)
                {
                    data = OP.PaymentRouter.AbortPayment(_transNum);
                    return new CommandResult(OpsText.EErrorIds.CommandFailed, id);
                }
                // A module whose current function is described exactly as Credit Card Reversal. is
                // aborted and reported as Offline.
                if (data.CurrentFunction.Description == "Credit Card Reversal.")
                {
                    data = OP.PaymentRouter.AbortPayment(_transNum);
                    return new CommandResult(OpsText.EErrorIds.Offline);
                }
                if (InitiatingCommand is not null)
                {
                    // The router sees the initiating data as given; the loop clears it again once
                    // its entries have been applied as properties.
                    data.InitiatingData = InitiatingCommand.Data;
                }

                // State numbers are looked up by name from the module's table, because each module
                // numbers its states itself; the loop compares the payable's three states against
                // them.
                int RestStateNum = _modStates.GetNum("REST_STATE");
                int CompleteStateNum = _modStates.GetNum("COMPLETE_STATE");
                int RequestDataStateNum = _modStates.GetNum("REQUEST_DATA");
                int PmsPostingStateNum = _modStates.GetNum("PMS_POSTING_STATE");

                data.CurrencySymbol = OP.OpsContext.CurrentCurrencySymbol;
                data.NumFmtInfo = OP.OpsNumberFormatInfo;
                data.NumFmtInfo.NumberDecimalDigits = OP.OpsContext.CurrentBaseCurrencyDp;
                data.CurrencySymbolOnRight = OP.OpsContext.CurrencySymbolOnRight;
                data.UseThousandChar = OP.OpsContext.CurrencyUseThousandSeparator;

                // With the SRM option on, a check may not mix pay type 5 with other pay types: a
                // pay type 5 tender on a check that already has other tenders is refused, and so
                // is any other tender once a pay type 5 tender is present. Cancels are exempt, and
                // a check with no tenders accepts either kind.
                if (CS.PropertyParm.General.EnableQuebecSRM && data.PaymentAction != PaymentActionType.Cancel)
                {
                    bool srmSpecialTmed = false;
                    foreach (DbTenderMediaDetail tmedItem in CS.GuestChk.Detail.GetTenderMediaList())
                    {
                        if (tmedItem.SRMPayType == 5) srmSpecialTmed = true;
                    }
                    TenderInfo ti = new TenderInfo();
                    // GetTenderMediaRecord also resets _result and may record an error in it,
                    // which a later step can read.
                    ti.TmedDef = GetTenderMediaRecord(data);
                    if (ti.TmedDef is not null)
                    {
                        if (srmSpecialTmed == false && CS.GuestChk.Detail.GetTenderMediaList().Count() > 0 && ti.TmedDef.SRMPayType == 5)
                        {
                            data = OP.PaymentRouter.AbortPayment(_transNum);
                            return new CommandResult(OpsText.EErrorIds.SRMDifferentPayType, id);
                        }
                        else
                            if (srmSpecialTmed == true && ti.TmedDef.SRMPayType != 5)
                        {
                            data = OP.PaymentRouter.AbortPayment(_transNum);
                            return new CommandResult(OpsText.EErrorIds.SRMDifferentPayType, id);
                        }
                    }
                }

                // Each pass applies any initiating data, configures the payable, advances the
                // router one step and then reacts to the resulting PriorState, State and
                // NextState; the loop ends when the result code drops below ResultCodeStart or on
                // a break.
                while (data is not null && data.ResultCode >= (int)PayableBase.EPaymentResult.ResultCodeStart)
                {
                    // Hashtable data is applied only once: after its entries are set as properties
                    // it is kept in _prePopulatedValues, and InitiatingCommand.Data is set to null
                    // so later passes skip this block.
                    if (InitiatingCommand is not null && InitiatingCommand.Data is not null && InitiatingCommand.Data is Hashtable)
                    {
                        data.InitiatingData = null;
                        Hashtable ht = InitiatingCommand.Data as Hashtable;
                        IAcceptsData acceptData = null;
                        object val = null;
                        foreach (DictionaryEntry de in ht)
                        {
                            // A key that is not a settable property is logged, except
                            // IAcceptsData.SetData, whose value is held and delivered through
                            // SetData after all other entries have been applied.
                            if (false == PayableBase.SetProperty(data, (string)de.Key, de.Value))
                            {
                                // If it failed, maybe this value was passed as the result to a custom data entry screen.
                                if (((string)de.Key) == "IAcceptsData.SetData" && data is not null)
                                {
                                    acceptData = data;
                                    val = de.Value;
                                }
                                else
                                {
                                    OpsLogger.LogAlwaysError(string.Concat("Payment : Unable to set property (", ((string)de.Key), ") on payment object (", data.GetType().FullName, ")."));
                                }
                            }
                        }

                        if (acceptData is not null && val is not null)
                        {
                            acceptData.SetData(val);
                        }

                        _prePopulatedValues = InitiatingCommand.Data as Hashtable;
                        InitiatingCommand.Data = null;
                    }

                    // This little section is used when we are bench testing card command payment framework. If you pass into the mws side configured payment, you can pass this in to trigger
                    // conditional debug statements below. It will hopefully save time to not use clipboard to enter these lengthy "bogus" CC data elements.
                    if (debugArg is not null)
                    {
                        // Only the Debug1 and Debug2 tokens set test card data; any other token
                        // starting with Debug was stripped from the arguments and does nothing
                        // here.
                        if (debugArg == "Debug1")
                        {
                            PayableBase.SetProperty(data, "AccountNumber", new SafeByteArray("4444333322221111"));
                            PayableBase.SetProperty(data, "ExpirationDate", new DateTime(2021, 1, 1));
                            PayableBase.SetProperty(data, "AccountNumberEntry", AccountNumberEntryMethod.Manual);
                        }
                        else if (debugArg == "Debug2")
                        {
                            PayableBase.SetProperty(data, "AccountNumber", new SafeByteArray("5454545454545454"));
                            PayableBase.SetProperty(data, "ExpirationDate", new DateTime(2021, 2, 2));
                            PayableBase.SetProperty(data, "AccountNumberEntry", AccountNumberEntryMethod.Manual);

                        }
                    }


                    CommandResult configureResult;
                    // A failed or cancelled configuration ends the command, and an active currency
                    // conversion is switched off so the next entry starts without it.
                    if ((configureResult = ConfigurePayableObject(data)).IsFailed || configureResult.IsCancelled)
                    {
                        if (CS.LineFlags.TF_CUR_CNV_ACTIVE)
                        {
                            CS.LineFlags.TF_CUR_CNV_ACTIVE = false;
                            CS.LineFlags.TF_CUR_CONVERTED = false;
                        }
                        return configureResult;
                    }

                    OpsLogger.LogDetailFlow(() => "Payment Client Continue Payment : PriorState=" + data.PriorState + " State=" + data.State + " NextState=" + data.NextState);
                    // The router advances the module one step, and its returned payable replaces
                    // data for everything that follows.
                    data = OP.PaymentRouter.ContinuePayment(this, data);
                    // Reaching completion with no next state on the final payment restores guest
                    // count and totals for the next memo check.
                    if (data.State == CompleteStateNum && data.NextState == 0 && data.IsFinalPayment == true)
                    {
                        // reset these values back to the incoming values.
                        SetGuestCountAndTotalsForNextMemoCheck();
                    }


                    // Rounding settings come from the tender definition on every pass:
                    // round-to-next-dollar needs both AssumePaidInFull and RndToNextHighestDollar
                    // and sets both rounding flags, otherwise TenderMustBeRounded copies the
                    // individual flags, and when neither applies the payable's values are left
                    // unchanged.
                    if (_tmedInfo is not null && _tmedInfo.TmedDef is not null)
                    {
                        PayableBase pb = data;
                        pb.RoundToNextDollar = (_tmedInfo.TmedDef.AssumePaidInFull && _tmedInfo.TmedDef.RndToNextHighestDollar);
                        pb.RoundChangeDueDown = _tmedInfo.TmedDef.RoundChangeDueDown;
                        pb.CurrencyNumberDecimals = CS.BaseCurrencyDp;
                        if (pb.RoundToNextDollar)
                        {
                            pb.RoundTenders = true;
                            pb.Rounding = true;
                        }
                        else if (_tmedInfo.TmedDef.TenderMustBeRounded)
                        {
                            pb.RoundTenders = _tmedInfo.TmedDef.TenderMustBeRounded;
                            pb.Rounding = _tmedInfo.TmedDef.ChangeMustBeRounded;
                            pb.RoundToTheTens = _tmedInfo.TmedDef.RoundToTens;
                            pb.Round2ndLeastSignificantDigit = _tmedInfo.TmedDef.Round2ndLeastSignificantDigit;
                        }
                    }

                    if (data is PayableCCDebit)
                    {
                        // The offline authorization count is copied back to the processor, and
                        // PopulatePayableCCDebit copies it into the next card payable, so the
                        // count carries over from one payment to the next.
                        OP.NumberOfCaOfflineAuths = (data as PayableCCDebit).NumberOfCaOfflineAuths;
                    }

                    // A result code below ResultCodeStart means the module ended without
                    // finishing; _result becomes Cancelled unless it already holds a failure,
                    // though a ResultCancel code overrides even a failure.
                    if (data is null || data.ResultCode < (int)PayableBase.EPaymentResult.ResultCodeStart)
                    {
                        if (_result is null || _result.IsSuccess || data.ResultCode == (int)PayableBase.EPaymentResult.ResultCancel)
                        {
                            _result = CommandResult.Cancelled;
                        }

                        // A card payable whose reversal succeeded has the reversed authorization
                        // removed; the reversal flag is cleared only when that removal worked, and
                        // the check detail is marked for sorting.
                        if (data is PayableCCDebit)
                        {
                            var detPayable = data as PayableCCDebit;
                            // There were cases where some payments were completed without an exception but ResultCode were failure
                            if (detPayable.IsReversalSucessful)
                            {
                                bool unSuccessReversal = false;
                                CreditAuthorizationUtilities.RemoveReversedAuth(OP, detPayable, true, out unSuccessReversal);
                                if (!unSuccessReversal)
                                {
                                    detPayable.IsReversalSucessful = false;
                                }
                                CS.DoSortCheckDetail = true;
                            }

                        }

                        {
                            // The payable returned by AbortPayment replaces data, so the result
                            // data at the end comes from the aborted object.
                            data = OP.PaymentRouter.AbortPayment(_transNum);


                            logger.Log("Payment was aborted (PayableBase.ResultCode).");
                        }
                        break;
                    }

                    // All three states at rest means the module finished its work normally.
                    if (data.State == RestStateNum && data.NextState == RestStateNum &&
                        data.PriorState == RestStateNum)
                    {
                        break;
                    }

                    // An unconfigured payable about to request data is filled without a tender
                    // record, so only defaults that do not need one are set.
                    if (data.State == RestStateNum && data.NextState == RequestDataStateNum
                        && data.IsConfigured == false)
                    {
                        logger.Log("Finding tender media definition, requesting totals, transaction state, and privilege information.");
                        PopulatePayableObject(data, null);
                    }

                    // Runs once, on the step that first enters the PMS posting state, and only for
                    // tendered payables making a Payment; it builds the tender event arguments and
                    // does the pre-posting, either directly or through the CallIsl event.
                    if (data.PriorState != PmsPostingStateNum
                            && data.State != PmsPostingStateNum
                            && data.NextState == PmsPostingStateNum
                            && data is PayableTenderedBase && data.PaymentAction == PaymentActionType.Payment)
                    {
                        OpsTmedEventArgs tmedArgs = TenderMediaBase.GetTmedEventArgs(_tmedInfo, OP, CS, this.CommandProcessor.OP.ExtensibilityDataStore, CS.GuestCheck);
                        PayableTenderedBase ptb = data as PayableTenderedBase;
                        if (ptb is not null)
                        {
                            tmedArgs.ChargeTipTotal = ptb.ChargeTip;
                            if (ptb is PayableCash)
                            {
                                // For cash payment the chage may be expected before final external posting.
                                decimal change = Math.Abs(ptb.TenderedAmount) - Math.Abs(ptb.PaymentAmount) - Math.Abs(ptb.ChargeTip);
                                if (change <= 0)
                                {
                                    change = 0M;
                                }
                                else if (ptb.PaymentAmount < 0)
                                {
                                    change = -change;
                                }
                                tmedArgs.SimChangeDue = change;
                            }
                        }

                        // default success to true. Some behavior though is to *assume* success in some cases, where
                        // you wouldn't normally *know* for a fact that postings would be successful.
                        bool InterfacingSucceeded = true;

                        string InterfaceErrMsg = "Interface Posting: ";

                        // Only tenders with an interface index pre-post; direct PMS tenders build
                        // the posting data here, while CallIsl tenders raise the preview event
                        // instead.
                        if (_tmedInfo.TmedDef is not null && _tmedInfo.TmedDef.InterfaceIndex != 0)
                        {
                            if (!_tmedInfo.TmedDef.CallIsl)
                            {
                                bool pmssuccess = PrePmsPosting(data as PayableTenderedBase);
                                InterfacingSucceeded = InterfacingSucceeded && pmssuccess;
                                InterfaceErrMsg += "Pms Pre-Posting:" + (pmssuccess ? "Success" : "Failed") + ";";
                                if (!pmssuccess)
                                {
                                    // A failed direct pre-posting cancels the command and leaves
                                    // the loop at once.
                                    _result = CommandResult.Cancelled;
                                    data = OP.PaymentRouter.AbortPayment(_transNum);
                                    logger.Log(string.Format("Payment was aborted, {0}.", InterfaceErrMsg));
                                    break;
                                }
                            }
                            else
                            {
                                tmedArgs.SetTndrEventPreview();
                                PosCoreResult raiseResult = RaiseSimEvent(tmedArgs);
                                InterfacingSucceeded = InterfacingSucceeded && raiseResult.IsSuccess;
                                InterfaceErrMsg += "ISL Processing(TMED):" + (raiseResult.IsSuccess ? "Success" : "Failed") + ";";
                                // A failed event aborts the payment without a break, so the rest
                                // of this pass and the loop condition work on the payable that
                                // AbortPayment returned.
                                if (!InterfacingSucceeded)
                                {
                                    data = OP.PaymentRouter.AbortPayment(_transNum);
                                    logger.Log(string.Format("Payment was aborted, {0}.", InterfaceErrMsg));
                                }
                            }
                        }

                        // A PMS payable with a room number in the command data is filled from it;
                        // once RoomNumber is present, the other keys read here must be present
                        // too, holding a decimal for TenderedAmount and TipAmount and an int for
                        // PaTTLangID, or the casts throw.
                        if (data is PayablePms && PaymentCommandData != null && PaymentCommandData.ContainsKey("RoomNumber"))
                        {
                            ((PayablePms)data).RoomNumber = PaymentCommandData["RoomNumber"].ToString();
                            ((PayablePms)data).GuestName = PaymentCommandData["GuestName"].ToString();
                            ((PayablePms)data).SignatureImage = (byte[])PaymentCommandData["SignatureImage"];
                            ((PayablePms)data).VoucherPrintStatus = VoucherStatus.VoucherPrintRequested;
                            ((PayablePms)data).Amount = (decimal)PaymentCommandData["TenderedAmount"];
                            ((PayablePms)data).Tip = (decimal)PaymentCommandData["TipAmount"];
                            ((PayablePms)data).LangID = (int)PaymentCommandData["PaTTLangID"];
                            ((PayablePms)data).PostNumber = 1;
                            if (!(_tmedInfo.TmedDef != null && _tmedInfo.TmedDef.InterfaceIndex != 0))
                            {
                                // Tenders without an interface index still need PMS data, so it is
                                // built without an interface definition.
                                var pmssuccess = PrePmsPostingWithoutInterface(data as PayableTenderedBase);
                                InterfacingSucceeded = InterfacingSucceeded && pmssuccess;
                                InterfaceErrMsg += "Pms Pre-Posting:" + (pmssuccess ? "Success" : "Failed") + ";";
                            }
                        }

                    }
                    // Moving from PMS posting to completion checks the interface's answer; a false
                    // result from PostPmsPosting, including one caused by an exception inside it,
                    // sets NextState back to PMS posting so the router posts again.
                    if (data.State == PmsPostingStateNum && data.NextState == CompleteStateNum && data is PayableTenderedBase)
                    {
                        PayableTenderedBase ptb = (PayableTenderedBase)data;
                        if (ptb.PmsData is not null && ptb.PmsInterfaceDefinition is not null && ptb.PmsTotals is not null)
                        {
                            if (!PostPmsPosting(ptb))
                            {
                                data.NextState = PmsPostingStateNum;
                            }

                            // A Cancel that posts successfully and goes on to completion marks the
                            // check's PMS charge as posted.
                            if (_result is null || _result.IsSuccess)
                            {
                                if ((data.NextState == CompleteStateNum) && (data.PaymentAction == PaymentActionType.Cancel) && (CS.GuestCheck is not null))
                                {
                                    CS.GuestCheck.TF_PMS_CHG_POSTED = true;
                                }
                            }
                        }
                    }
                    // Runs once, on the step that first reaches completion; here a successful
                    // reversal's removal result becomes _result, and CompletePayment then records
                    // the posting outcome.
                    if (data.State == CompleteStateNum && data.NextState == CompleteStateNum && data.PriorState != CompleteStateNum)
                    {
                        if (data is PayableCCDebit)
                        {
                            var detPayable = data as PayableCCDebit;
                            // There were cases where some payments were completed without an exception but ResultCode were failure
                            if (detPayable.IsReversalSucessful)
                            {
                                bool unSuccessReversal = false;
                                _result = CreditAuthorizationUtilities.RemoveReversedAuth(OP, detPayable, false, out unSuccessReversal);
                                if(!unSuccessReversal)
                                {
                                    detPayable.IsReversalSucessful = false;
                                }
                            }
                        }
                        logger.Log("Processing payment and adding to check.");
                        CompletePayment(data);
                        // A failed completion aborts the router payment and leaves the loop, so
                        // the module does not go on with a payment that is not on the check.
                        if(_result is not null && !_result.IsSuccess )
                        {
                            // Try to abort to decrease number of offine authorization numbers.
                            data = OP.PaymentRouter.AbortPayment(_transNum);
                            logger.Log("Payment was aborted (CompletePayment failed).");
                            break;
                        }
                    }
                    // Completion followed by a move back to rest is the step where drawer closure,
                    // end-of-transaction events and sign-out handling run.
                    if (data.State == CompleteStateNum && data.PriorState == CompleteStateNum &&
                        data.NextState == RestStateNum)
                    {
                        logger.Log("Payment completed. Calling Hardware.CashDrawers.CompulseCashDrawerClosure");
                        AfterCompletePayment(data);
                    }

                    // Sleep(0) gives up the rest of the thread's time slice to other ready threads
                    // between router steps.
                    Thread.Sleep(0);
                }
            }
            finally
            {
                // Runs on every exit from the try, including the early returns inside the loop.
                EndProgress();
                OP.SetReadyPrompt();
                // After a normal tender pays a memo check in full, the paid-in-full flag and the
                // memo check number are cleared.
                if (CS.GuestCheck.PaidInFull && CS.GuestCheck.MemoCheckNum > 0 &&
                    _tmedInfo.TmedDef.TendMedType == TenderTypes.Normal)
                {
                    CS.GuestCheck.PaidInFull = false;
                    CS.GuestCheck.MemoCheckNum = 0;
                }
                // Per-payment state is cleared so the next command on this instance starts clean.
                _transNum = System.Guid.Empty;
                _tmedInfo = null;
                OP.PaymentRouter.DisplayPaymentUI -= new PaymentUIEventHandler(Instance_DisplayPaymentUI);
                OP.PaymentRouter.PaymentError -= new PaymentErrorEventHandler(Instance_PaymentError);
                OP.PaymentRouter.AfterPaymentStateChange -= new PaymentStateChangedEventHandler(Instance_AfterPaymentStateChange);
                OP.PaymentRouter.BeforePaymentStateChange -= new PaymentStateChangingEventHandler(Instance_BeforePaymentStateChange);
                OP.PaymentRouter.PaymentStateStatusChanged -= new PaymentStateStatusEventHandler(Instance_PaymentStateStatusChanged);

                // A DeletePayments command counts as success whatever the loop recorded.
                var paccd = data as PayableCCDebit;
                if (paccd is not null && paccd.PayCommand == PayableCCDebit.ECommand.DeletePayments)
                {
                    _result = CommandResult.Success;
                }

                if (_result is null)
                {
                    logger.End(CommandResult.Failure);
                }
                else
                {
                    logger.End(_result);
                }

                // A failed finalize frees the voucher it used, so it can be finalized again.
                if (_result is not null && _result.IsFailed)
                {
                    if (voucherPosted is not null)
                    {
                        if (CommandIsCreditFinal)
                        {
                            voucherPosted.VoucherUsedForPayment = false;
                        }
                    }
                }
            }
            // No recorded outcome counts as a failure.
            if (_result is null)
            {
                _result = CommandResult.Failure;
            }
            StopWatch.GetInstance().DtlTimingStop(token, "Payment.RunCommand()");
            if (data is not null)
            {
                // Result data comes from the payable on success, or on failure when the failure
                // carries no data of its own.
                if (_result.IsSuccess || (_result.IsFailed && _result.Data is null))
                {
                    _result.Data = data.ResultData;
                }
            }

            // If this command causes sorted detail to be modified 
            // through post tender event callbacks
            // Pre parent line the last tender on current round. For non last round tendering sort 
            if (CS.RvcParm.Format.SortCurrentRound || (!CS.OpsProc.OpsContext.ViewByItemEntry &&
                (CS.OpsProc.OpsContext.ViewBySeat || CS.OpsProc.OpsContext.DetailViewBySeat ||
                    CS.OpsProc.OpsContext.ViewByCourse || CS.OpsProc.OpsContext.DetailViewByCourse)))
            {
                CS.SortedDetail.List.DeferNotification = true;
                CS.DoSortCheckDetail = true;
            }
            return _result;
        }

        /// <summary>
        /// Only matters on a do-not-post-totals check, and only before an authorization or for
        /// electronic card payables; when the fire time is outside the current business date it
        /// shows the error, sets _result to Cancelled and returns false.
        /// </summary>
        bool IsAutofireTimeCurrentBusinessDate(PayableBase pb, bool beforeAuth)
        {
            if (CS.GuestCheck.DoNotPostTtl)
            {
                // applicable only for non ccdetails (before auth) or ccdetails that are being added to the check (post auth)
                if (beforeAuth || pb is ElectronicCardPaymentBase)
                {
                    if (!CS.GuestCheck.IsFireTimeCurrentBusinessDate(OP.DataStore, this.OpsProcessor.TransactionState.PropertyParm.HierUnit.PropertyID, CS.GuestCheck.TimeToFire))
                    {
                        OP.ShowError(OpsText.EErrorIds.NotSupportedOnDoNotPostTotalCheck);
                        OpsLogger.LogAlways("Card cannot be authorized for future order.");
                        _result = CommandResult.Cancelled;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Adds a finished payment to the check. Card and PMS payables first save or add their own
        /// detail; card authorizations stop there. The others then fill _tmedInfo with count,
        /// totals and tips, merge the charge tip, and post through BaseRunCommand, with a removed
        /// charge tip restored if that posting fails.
        /// </summary>
        void CompletePayment(PayableBase pb)
        {
            EndProgress();
            if (pb is null || pb.NoCheckDetail)
            {
                return; // Either something is wrong, or the framework is just testing the payment functionality and not acutally updating the check detail.
            }
            // On a do-not-post-totals check this can leave _result as Cancelled and skip adding
            // the detail.
            if (!IsAutofireTimeCurrentBusinessDate(pb, false))
            {
                return;
            }

            if (pb is PayableCCDebit)
            {
                PayableCCDebit pCcD = pb as PayableCCDebit;
                // Because && binds tighter than ||, batching is off when the module is configured
                // DoNotBatch, or when IsOpiPaymentObject accepts the payable, even if the module
                // is null.
                bool Batch = true;
                PaymentConfigBase module = OP.PaymentRouter.GetConfiguration(pb.PaymentModule, pb.PaymentID);
                if (module is not null && module.DoNotBatch || CreditAuthorizationUtilities.IsOpiPaymentObject(pCcD))
                {
                    Batch = false;
                }
                switch (pCcD.PayCommand)
                {
                    // An authorization is only journaled, printed and saved as voucher detail,
                    // then the method returns Success without posting a tender line or touching
                    // _tmedInfo.
                    case PayableCCDebit.ECommand.Authorize:
                        AppOfflineInfo aoi = new AppOfflineInfo(OP);
                        PaymentVoucherData pvd = new PaymentVoucherData(pCcD);
                        OP.DataStore.ReadTenderMediaByID(new DbKey.TendMedID(pvd.TenderMediaId));
                        OP.Journal.LogCaVoucherJournal(CS.GuestCheck, CS.EmplSession.Employee, pvd);
                        CreditAuthorizationUtilities.PrintVoucher(this, pvd, pCcD);

                        List<Voucher> removeVouchers = new List<Voucher>();
                        // For a reauthorization, vouchers with the same provider token are
                        // gathered before the new detail is saved, so only the earlier ones are
                        // removed afterwards.
                        if (pCcD.HasExistingAuth && CreditAuthorizationUtilities.IsOpiPaymentObject(pCcD))
                        {
                            removeVouchers = CreditAuthorizationUtilities.GetAllVouchers(OP.CheckSession.GuestCheck).Where(voucher => voucher.PaymentVoucher.ProviderToken == pCcD.ProviderToken).ToList();
                        }
                        string errors = null;
                        Elmetor.PosCore.Checks.CheckUtility.SaveDetailWithCheck(
                            OP.DataStore,
                            CS.OpsProc.EncryptWithSessionKey,
                            pCcD,
                            CS.GuestCheck,
                            out errors,
                            CS.OpsProc.OpsAuthenticationState,
                            CS.SortedDetail,
                            CS.RvcParm,
                            CS.BaseCurrencyDp,
                            CS.MConsolidation,
                            OP.CurrentLangId,
                            OP.OpsNumberFormatInfo,
                            Batch);
                        // Save errors are shown and logged, but the authorization is still treated
                        // as done.
                        if (errors is not null && errors.Length > 0)
                        {
                            OP.ShowError(OpsText.EErrorIds.ErrorSavingPaymentDetail);
                            OpsLogger.LogAlways(errors);
                        }
                        foreach (Voucher removeVoucher in removeVouchers)
                        {
                            OP.CheckSession.GuestCheck.Detail.Items.Remove(removeVoucher.PaymentVoucherDetail);
                            OP.CheckSession.DoSortCheckDetail = true;
                        }

                        OpsCreditCardAuthorizationEventArgs args = new OpsCreditCardAuthorizationEventArgs();
                        args.SetCreditCardAuthorizationEvent();
                        OP.RaiseSimEvent(args);

                        _result = CommandResult.Success;
                        return;
                    case PayableCCDebit.ECommand.VoidTransaction:
                    case PayableCCDebit.ECommand.Return:
                    case PayableCCDebit.ECommand.IncrementalAuthorization:
                        // Voids, returns and incremental authorizations print their voucher, drop
                        // the matching reversal and check the signature; a rejected signature
                        // stops completion here.
                        PrintVoucher(pCcD);
                        CreditAuthorizationUtilities.DeleteMatchingReversal(OP, pCcD);
                        _result = CheckSignature(pCcD);
                        if (_result.IsFailed || _result.IsCancelled) { return; }

                        // The expiration date is read before saving and put back after it, so the
                        // payable keeps the value it had before SaveDetailWithCheck.
                        var exp = ((PayableCCDebit)pb).ExpirationDate;
                        string saveErrors = null;
                        int laid = OP.CurrentLangId;
                        // A language passed in the command data overrides the operator's language
                        // for the saved detail.
                        if (PaymentCommandData is not null && PaymentCommandData["PaTTLangID"] is not null)
                        {
                            laid = (int)PaymentCommandData["PaTTLangID"];
                        }
                        Elmetor.PosCore.Checks.CheckUtility.SaveDetailWithCheck(
                            OP.DataStore,
                            CS.OpsProc.EncryptWithSessionKey,
                            pCcD,
                            CS.GuestCheck,
                            out saveErrors,
                            CS.OpsProc.OpsAuthenticationState,
                            CS.SortedDetail,
                            CS.RvcParm,
                            CS.BaseCurrencyDp,
                            CS.MConsolidation,
                            laid,
                            OP.OpsNumberFormatInfo,
                            Batch);
                        if (saveErrors is not null && saveErrors.Length > 0)
                        {
                            OP.ShowError(OpsText.EErrorIds.ErrorSavingPaymentDetail);
                            OpsLogger.LogAlways(saveErrors);
                        }
                        (pb as PayableCCDebit).ExpirationDate = exp;
                        // After the detail is saved, control goes on to the tender posting below;
                        // pay commands that have no case here skip saving and go straight there.
                        break;
                } // End Switch PayCommand
            }
            else if (pb is PayablePms)
            {
                // A PMS payment gets its detail added to both the sorted view and the check detail
                // before the tender posting.
                PrintVoucher(pb);
                DbExtensibilityDataDetail detail = Elmetor.PosCore.Checks.CheckUtility.GetPayablePmsExtensiblityDetail(pb, OP.CurrentLangId, PaymentCommandData);
                ExtensibilityDataSortedDetail ssPmsDetail = new ExtensibilityDataSortedDetail(detail, CS.BaseCurrencyDp, null, OP.OpsNumberFormatInfo);
                OP.OpsContext.SortedDetail.List.Add(ssPmsDetail);
                CS.GuestCheck.Detail.Items.Add(detail);
            }

            _tmedInfo.PaymentData = pb;

            // A payment counts as a reversal when it is not a Payment action or its amount is
            // negative; for example a refund of -10.00 posts with a count of -1.
            bool isReversalTransaction = (pb.PaymentAction != PaymentActionType.Payment
                                         || pb.PaymentAmount < 0);

            _tmedInfo.Count = isReversalTransaction ? -1 : 1;
            if (pb is PayableTenderedBase)
            {
                PayableTenderedBase tbase = pb as PayableTenderedBase;
                // An entered count multiplies the tendered amount: count 3 on 20.00 posts 60.00
                // with a count of 3.
                if (CS.LineTotals.CountEntered)
                {
                    tbase.TenderedAmount = tbase.TenderedAmount * (decimal)CS.LineTotals.Count;
                    _tmedInfo.Count = CS.LineTotals.Count;
                }
                else if (!KeyboardData.IsEmpty && tbase.CurrentFunction.TextId == "Specified")
                {
                    //due to number conversion method signature following variable hold required int type value
                    //making separate variable instead of casting CS.LineTotals.Count in the method
                    int val;
                    // With the Specified function, a positive whole number on the keyboard sets
                    // only the count; the tendered amount stays as entered.
                    if(MathUtils.StringToInt32(KeyboardData.Text,out val) == MathUtils.ToIntResult.OK && val > 0)
                    {
                        _tmedInfo.Count = val;
                    }
                }
                // A reversal always posts a negative tendered amount, whatever sign the module
                // returned.
                if(isReversalTransaction && tbase.TenderedAmount>0)
                {
                    tbase.TenderedAmount = -tbase.TenderedAmount;
                }
                _tmedInfo.Total = tbase.TenderedAmount;
                _tmedInfo.SetCurrencyId(tbase.TenderedAmountCurrencyID);
                _tmedInfo.CurrencyAmount = tbase.TenderedAmount;

            }
            if (pb is ElectronicCardPaymentBase)
            {
                ElectronicCardPaymentBase ecpb = pb as ElectronicCardPaymentBase;
                _tmedInfo.ChgTipTotal = ecpb.TipAmount;
                // Check to see if there is already a service charge line for the manually entered tip
                // If so we don't need to add the total of the charged tip otherwise we'll add it twice.
                if (!ManualChargedTipIsAleadyEntered())
                {
                    // For example 40.00 tendered with a 5.00 tip posts 45.00 unless a manual tip
                    // line is already on the check.
                    _tmedInfo.Total += _tmedInfo.ChgTipTotal;
                }
            }
            if (pb is PayablePms)
            {
                PayablePms pp = pb as PayablePms;
                _tmedInfo.ChgTipTotal = pp.Tip;
                if (!ManualChargedTipIsAleadyEntered())
                {
                    _tmedInfo.Total += _tmedInfo.ChgTipTotal;
                }
            }
            if (pb is PayableCash)
            {
                PayableTenderedBase tbase = pb as PayableTenderedBase;
                if (tbase is not null && tbase.LinkedToChargedTip)
                {
                    // The charged tip takes the sign of the tendered amount: a 4.00 tip on -30.00
                    // tendered becomes -4.00.
                    _tmedInfo.ChgTipTotal = MathUtils.GetSameSignAs(tbase.ChargeTip, tbase.TenderedAmount);
                }
            }

            DbServiceChargeDetail removedItem = null;
            // A charge-tip line merged into this tender is removed from the check and handed back
            // in removedItem, so it can be put back if the posting fails.
            _result = CombinePaymentAndChargedTipDetails(out removedItem);

            if (_result.IsFailed)
            {
                // Resort the item detail otherwise print follow me area will be impacted.
                CS.SortCheckDetail();
                return;
            }

            // The base class posts the tender line using the values gathered in _tmedInfo.
            _result = BaseRunCommand(_tmedInfo);
            // Cleared here, after the base posting, so the static flag covers only the void that
            // set it.
            _isAutoVoid = false;
            if (_result.IsSuccess)
            {
                // IsFinalPayment drives the memo check reset and AfterCompletePayment on the
                // following router steps.
                pb.IsFinalPayment = CS.GuestCheck.PaidInFull;
                if(pb is PayableTenderedBase)
                    ( pb as PayableTenderedBase).ChangeDue = _tmedInfo.ChangeDue;
            }
            else if (removedItem is not null)
            {
                // The charge-tip line removed for this tender goes back on the check, the card
                // requirement is restored and totals are recalculated.
                CS.GuestCheck.AddNewParentItem(removedItem);
                CS.TF_CC_REQUIRED = true;
                CS.CalculateTotals();
            }
            CS.SortCheckDetail();
        }


        /// <summary>
        /// Charge Tipping Combined with non-credit tenders
        /// </summary>
        /// <param name="removedItem"></param>
        /// <returns></returns>
        CommandResult CombinePaymentAndChargedTipDetails(out DbServiceChargeDetail removedItem)
        {
            removedItem = null;
            // Only tenders that post charged receipts merge a tip; the first non-voided charge-tip
            // line is used, even one with a zero total.
            if (_tmedInfo.TmedDef.PostChrgdRcpts)
            {
                foreach (var item in CS.GuestCheck.Detail.GetServiceChargeList())
                {
                    //Checking to see if it's a charge tip that's not void
                    if (!item.LineNumVoid && item.ChgTip)
                    {
                        //Merging the charge tip amount with the item total, if this is a credit card payment.
                        //When this is not a credit card payment or a charge tip service has not been set up in
                        //the property, then the charge tip amount is posted as part of the currency tendered.
                        if (Math.Abs(_tmedInfo.Total) < Math.Abs(item.Total))
                        {
                            // A tip larger than the tender in absolute value is cut to the tender
                            // total: a 25.00 tip on a 20.00 tender becomes 20.00.
                            item.Total = _tmedInfo.Total;
                        }
                        _tmedInfo.ChargeTipSvcChgNum = (int)item.ObjectNumber;

                        if (!item.Preset && item.Percentage != 0.0M)
                        {
                            _tmedInfo.ChargeTipPercentage = item.Percentage;
                        }

                        _tmedInfo.SetChargeTipServiceDef(_tmedInfo.ChargeTipSvcChgNum, this.DS);
                        // Removing the line stops the tip from being counted twice once the tender
                        // posts it; the card requirement is cleared and totals are recalculated.
                        CS.GuestCheck.Detail.RemoveItem(item);
                        removedItem = item;

                        CS.TF_CC_REQUIRED = false;
                        CS.CalculateTotals();
                        break;
                    }
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Runs once the module returns from completion to rest. A final payment ends any cash
        /// management transaction, handles drawer closure and sign-out; a partial payment only
        /// switches off currency conversion so the next tender starts without it.
        /// </summary>
        void AfterCompletePayment(PayableBase pb)
        {
            if (pb.IsFinalPayment == true)
            {

                // Close of the cash receptacle if the drawer that is created opened by one of the currency and balance cash management commands.
                CashManagementUtils.EndTransaction(OP); 
                // Drawer closure runs only for a successful payment that used a cash drawer.
                if (_result is not null && _result.IsSuccess && _tmedInfo.DrawerNumber != 0)
                {
                    int time2Eod = CashDrawers.CompulseCashDrawerClosure(OP, this, 0);
                    // A positive time from the drawer closure is sent as a check event, but not
                    // for filtered, reopened or closed-check-edited checks.
                    if (time2Eod > 0 && !CS.GuestCheck.FilteringActive &&
                        !CS.GuestCheck.CheckWasReOpened && !CS.GuestCheck.TF_CLSD_CHK_EDIT && !CS.GuestCheck.TF_REOPENED_CHECK)
                    {
                        SendTenderCheckEvent(time2Eod);
                    }
                    CashDrawers.ClearOpenedTime();
                }

                //Check if the operator sign out preview event is enabled and take the necessary action
                //Sign Out Option comes into play at this point only if the transaction is completed.
                OP.OptionallyPopUpOperatorAfterTransaction(pb.IsFinalPayment ? OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.AfterPostAllInfo : OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.AfterTransactionShutdown, _tmedInfo.ObjectNumber);

                if (_result is null)
                {
                    return;
                }
                // A reopened or adjusted check that is now paid in full with outstanding card
                // authorizations has its posting batch updated.
                if (CS.GuestCheck.CaOutstanding && CS.GuestCheck.PaidInFull && (CS.GuestCheck.CheckWasReOpened || CS.GuestCheck.ClosedChkAdj))
                {
                    Elmetor.PosCore.Posting.PostTotals.UpdateBatchForReopenCheck(CS.GuestCheck.Guid, this.OpsProcessor.TransactionState.PostingInterface);
                }
            }
            else
            {
                CS.LineFlags.TF_CUR_CNV_ACTIVE = false;
                CS.LineFlags.TF_CUR_CONVERTED = false;
            }
        }

        /// <summary>
        ///    SendTenderCheckEvent will send a message to Checks and Totals interface to update
        ///    the time the check item was closed
        /// </summary>
        /// <param name="numberSecondsToClose">
        ///    The numberSecondsToClose to update on the check
        /// </param>
        private void SendTenderCheckEvent(int numberSecondsToClose)
        {

            // Builds a check event request for the totals gateway from the check's Guid, property
            // and revenue center, and sends it through the local posting interface; the response
            // object is not read afterwards.
            Elmetor.TotalsPosting.CGwCheckEventReq req =
                new Elmetor.TotalsPosting.CGwCheckEventReq();


            // The check Guid is stored as a string and must be converted to the gateway's id type.
            req.mCheckGuid = Elmetor.EGatewayHandlerCommon.ConvertUtils.StringToCGwDruid(OP.CheckSession.GuestCheck.Guid);

            // Time To Close
            req.mEventType = 1;

            // Number of seconds to close the check.
            req.mEventValue = numberSecondsToClose;

            req.mPropHierStrucId = OP.TransactionState.PropertyParm.HierStrucID;
            req.mRvcDbId = (int)OP.TransactionState.RvcId;

            // Both the local and the UTC transaction time are sent.
            req.mTransTimeLocal = DateTime.Now;
            req.mTransTimeUtc = DateTime.UtcNow;

            Elmetor.TotalsPosting.CGwRsp rsp = new Elmetor.TotalsPosting.CGwRsp();

            OP.PostingInterface.SendLocally(EMsgTypes.EGatewayMsgCheckEventRqst,
                    req, rsp);

        }

        /// <summary>
        /// Builds PMS posting data for a tender that has no interface definition; it needs the
        /// check and the tender definition and returns false when either is missing.
        /// </summary>
        private bool PrePmsPostingWithoutInterface(PayableTenderedBase ptb)
        {
            if (CS is null || CS.GuestCheck is null || _tmedInfo is null || _tmedInfo.TmedDef is null)
            {
                return (false);
            }
          return  PrePmsPostingCommon(ptb);
          
        }
        /// <summary>
        /// Shared by both pre-posting paths: it sets PmsData, and for payments also PmsTotals, on
        /// the payable, returning true; any exception is shown and logged and returns false.
        /// </summary>
        private bool PrePmsPostingCommon(PayableTenderedBase ptb)
        {
            try
            {
                var trans_detail = GetTenderMediaDetail(_tmedInfo, OP, CS);
                //Check to see if minus values are allowed for the tender
                if (MathUtils.Sign(ptb.TenderedAmount) != MathUtils.Sign(CS.GuestCheck.TotalDue))
                {
                    // The tendered amount takes the sign of the check's total due: 30.00 tendered
                    // on a total due of -30.00 becomes -30.00, and _tmedInfo and the detail total
                    // are flipped to match.
                    ptb.TenderedAmount = -ptb.TenderedAmount;
                    _tmedInfo.Total = ptb.TenderedAmount;
                    trans_detail.Total = -trans_detail.Total;
                }

                Boolean isReversal = false;
                // For a void or cancel the detail total is negated, and the account id and
                // selection made during the original posting are kept, because CreatePmsData
                // replaces the whole dictionary.
                if (ptb.PaymentAction == PaymentActionType.Void || ptb.PaymentAction == PaymentActionType.Cancel)
                {
                    isReversal = true;
                    trans_detail.Total = decimal.Negate(trans_detail.Total);
                    string selectionFieldInfo = ptb.PmsData["SelectionFieldInfo"];
                    string selectionFieldNum = ptb.PmsData["SelectionFieldNum"];
                    string accountId = ptb.PmsData["AccountId"];
                    ptb.PmsData = PmsCommon.CreatePmsData(OP, CS, DS, _tmedInfo.TmedDef, trans_detail, isReversal);
                    ptb.PmsData["AccountId"] = accountId;
                    ptb.PmsData["SelectionFieldInfo"] = selectionFieldInfo;
                    ptb.PmsData["SelectionFieldNum"] = selectionFieldNum;
                   
                }
                else
                {
                    // For a payment, the tip is captured before any recalculation; when manual tip
                    // lines exist, totals are then recalculated without them, so the PMS totals
                    // exclude the tip and it is passed separately.
                    RecalculateTotalsIfTaxExempt();
                    decimal chargedTipAmount = _tmedInfo.ChgTipTotal;
                    if (GetManualChargeTipAmount() > 0M)
                    {
                        CS.GuestCheck.CalculateTotalsWithoutChargeTip();
                    }
                    // With no recorded original amount, a card payment uses tax plus tip plus
                    // subtotal, for example 8 + 10 + 100 = 118.
                    if (_tmedInfo.OriginallyTenderedAmount == 0.0M && ptb is PayableCCDebit)
                    {
                        _tmedInfo.OriginallyTenderedAmount =
                            ((PayableCCDebit)ptb).CheckTax + ((PayableCCDebit)ptb).TipAmount + ((PayableCCDebit)ptb).CheckSubtotal;
                    }

                    // Prorated totals are spread over the original tendered amount when one is
                    // known, otherwise over the tender total.
                    if (CS.RvcParm.General.ProratePmsItmzrs)
                    {
                        ptb.PmsTotals = PmsCommon.CreatePmsProrateData(DS, CS.GuestCheck, _tmedInfo.TmedDef, OP.CheckSession.TaxParm,
                            _tmedInfo.OriginallyTenderedAmount != 0.0M ? _tmedInfo.OriginallyTenderedAmount : _tmedInfo.Total, chargedTipAmount,
                            OP.CheckSession.BaseCurrencyDp);
                    }
                    else
                    {
                        ptb.PmsTotals = PmsCommon.CreatePmsTotalsData(DS, CS.GuestCheck, _tmedInfo.TmedDef, OP.CheckSession.TaxParm, chargedTipAmount);
                    }
                    ptb.PmsData = PmsCommon.CreatePmsData(OP, CS, DS, _tmedInfo.TmedDef, trans_detail, isReversal, _tmedInfo.OriginallyTenderedAmount);
                }
                return (true);
            }
            catch (Exception e)
            {
                string errMsg = e.InnerException is not null ?
                    string.Format(OP.Text.GetString(OpsText.ECommandErrorsIds.PmsInterfaceError), e.Message, e.InnerException.Message) :
                    string.Format(OP.Text.GetString(OpsText.ECommandErrorsIds.PmsInterfaceLinkError), e.Message);

                OpsLogger.LogAlways(errMsg);
                OP.ShowError(errMsg);
            }
            return (false);

        }

        /// <summary>
        /// Uses the interface passed in, or else looks up the tender's standard PMS interface; when
        /// there is none it shows PmsNoInterfaceDef and returns false before any posting data is
        /// built.
        /// </summary>
        private bool PrePmsPosting(PayableTenderedBase ptb, DbInterface dbInf = null)
        {
            if (CS is null || CS.GuestCheck is null || _tmedInfo is null || _tmedInfo.TmedDef is null)
            {
                return (false);
            }
            if (dbInf is null)
            {
                dbInf = GetTenderStandardPmsInterface();
            }
            if (dbInf is null)
            {
                OP.ShowError(OpsText.EErrorIds.PmsNoInterfaceDef, _tmedInfo.TmedDef.InterfaceIndex);
                return (false);
            }
            // The interface definition includes the service URL read for the interface's
            // ServiceID.
            ptb.PmsInterfaceDefinition = PmsCommon.CreateInterfaceData(dbInf, OP.CurrentLangId, DS.GetServiceUrl(dbInf.ServiceID));

            return PrePmsPostingCommon(ptb);
        }

        /// <summary>
        /// Unless the tender is a tax exempt coupon, its tax exemptions are added to the check's;
        /// totals are recalculated here only when the auto service charge was disabled.
        /// </summary>
        private void RecalculateTotalsIfTaxExempt()
        {
            if (!_tmedInfo.TmedDef.IsTaxExemptCoupon)
            {
                // Exemption bits are numbered from 1 to 64, so index i maps to bit i + 1.
                for (int i = 0; i < 64; ++i)
                {
                    if (_tmedInfo.TmedDef.TaxExempt.CheckBit(i + 1))
                    {
                        CS.GuestCheck.TaxExempt.SetBit(i + 1);
                    }
                }
            }
            if (ReCalculateTotalsIfAutoSvcExempt())
            {
                CS.CalculateTotals();
            }
        }

        /// <summary>
        /// Reads the interface's answer from PmsData. True means stop, because the posting
        /// succeeded or was aborted; false means post again with the flags and interface set here.
        /// The while loop repeats only when the unrecoverable or offline case hands over to another
        /// case, and showErrorMsg then suppresses the next case's first error, since a more
        /// specific one was just shown.
        /// </summary>
        private bool PostPmsPosting(PayableTenderedBase ptb)
        {
            try
            {
                // The result name is parsed ignoring case; an unknown name throws and ends in the
                // catch below, which returns false.
                PmsResult pmsRes = (PmsResult)Enum.Parse(typeof(PmsResult), ptb.PmsData["PmsResult"], true);
                string pmsResp = ptb.PmsData["PmsResponse"];
                var pmsSelection = ptb.PmsData.ToStringList("PmsSelection");

                DbInterface dbInf = DS.ReadPmsInterfaceByIndex(CS.RvcParm.InterfaceLinks, _tmedInfo.TmedDef.InterfaceIndex);
                // Backup and offline interfaces may be null; each is used only when present with
                // ServiceType 0.
                DbInterface dbBackupInf = DS.ReadInterfaceByNum(dbInf.BackupInterfaceNumber);
                DbInterface dbOffLineInf = DS.ReadInterfaceByNum(dbInf.OfflineInterfaceNumber);

                InterfaceDefinition fromDb = PmsCommon.ConvertDbInterfaceToInterfaceDef(dbInf, OP.CurrentLangId);
                InterfaceDefinition fromTmed = PmsCommon.DicToInfDef(ptb.PmsInterfaceDefinition);
                bool showErrorMsg = false;

                bool loop = true;
                while (loop == true)
                {
                    switch (pmsRes)
                    {
                        case PmsResult.Success:
                            {
                                return true;
                            }
                        case PmsResult.InterfacingError:
                            {
                                // The first three characters of the response are dropped and the
                                // rest shown after trimming trailing spaces; a trimmed response of
                                // length 10 shows its last 7 characters.
                                if (pmsResp.Length > 3)
                                {
                                    string tmp = pmsResp.TrimEnd(new char[] { ' ' });
                                    int uiOffset = 3;
                                    OP.ShowMessage(tmp.Substring(uiOffset, tmp.Length - uiOffset));
                                }
                                // The payment is aborted and true returned, so the caller does not
                                // retry; totals that left out the tip are recalculated.
                                AbortPmsPostingAndSetReturnCode();
                                AddChargeTipBackToCheck(ptb);
                                return true;
                            }
                        case PmsResult.AccountSelection:
                            {
                                // Choices are numbered from 1, so the chosen number minus one
                                // indexes the list: picking 2 stores pmsSelection[1] and the text
                                // 2, and false is returned so the posting is sent again with the
                                // selection.
                                if (pmsSelection is not null && pmsSelection.Count > 0)
                                {
                                    var req = new SelectionRequest();
                                    req.Init(OP.Text, OpsText.ETitlesIds.Pms, OpsText.EPromptsIds.PmsSelectionPrompt);
                                    for (int i = 0; i < pmsSelection.Count; ++i)
                                    {
                                        req.Add(i + 1, new FixedString(pmsSelection[i]));
                                    }
                                    OP.RunRequest(req);
                                    if (req.SelectedEntry is null)
                                    {
                                        AbortPmsPostingAndSetReturnCode();
                                        AddChargeTipBackToCheck(ptb);
                                        return true;
                                    }
                                    else
                                    {
                                        int selectionFieldNum = (int)req.SelectedEntry.Number;
                                        ptb.PmsData["SelectionFieldInfo"] = pmsSelection[selectionFieldNum - 1];
                                        ptb.PmsData["SelectionFieldNum"] = selectionFieldNum.ToString();
                                    }
                                    return false;
                                }
                                OP.ShowError(OpsText.EErrorIds.PmsErrRetrnSelectionDataEmpty);
                                AbortPmsPostingAndSetReturnCode();
                                AddChargeTipBackToCheck(ptb);
                                return true;
                            }
                        // After no response, the operator may retry on the primary interface; yes
                        // marks a plain retransmission and rebuilds the primary interface
                        // definition, and no aborts.
                        case PmsResult.NoResponseFromInterface:
                            {
                                if (!showErrorMsg)
                                {
                                    OP.ShowError(OpsText.EErrorIds.PmsPostingErr1, fromTmed.Name, fromTmed.ObjectNumber);
                                }
                                showErrorMsg = false;
                                if (OP.AskQuestion(OpsText.EConfirmIds.PmsPostingErr1, String.Format("{0}({1})", fromDb.Name, fromDb.ObjectNumber)))
                                {
                                    ptb.PmsData["ReTransmit"] = true.ToString();
                                    ptb.PmsData["ReTransmitUsingBackup"] = false.ToString();
                                    ptb.PmsData["OfflinePosting"] = false.ToString();
                                    ptb.PmsInterfaceDefinition = PmsCommon.CreateInterfaceData(dbInf, OP.CurrentLangId, DS.GetServiceUrl(dbInf.ServiceID));
                                    return false;
                                }
                                else
                                {
                                    AbortPmsPostingAndSetReturnCode();
                                    AddChargeTipBackToCheck(ptb);
                                    return true;
                                }
                            }
                        // Timeouts and minor errors are handled like no response but with a
                        // different error; the unrecoverable and offline cases also switch here
                        // when they have no alternative interface.
                        case PmsResult.CommTimeout:
                        case PmsResult.MinorMiscommunication:
                            if (!showErrorMsg)
                            {
                                OP.ShowError(OpsText.EErrorIds.PmsPostingErr4, fromTmed.Name, fromTmed.ObjectNumber);
                            }
                            showErrorMsg = false;
                            if (OP.AskQuestion(OpsText.EConfirmIds.PmsPostingErr1, String.Format("{0}({1})", fromDb.Name, fromDb.ObjectNumber)))
                            {
                                ptb.PmsData["ReTransmit"] = true.ToString();
                                ptb.PmsData["ReTransmitUsingBackup"] = false.ToString();
                                ptb.PmsData["OfflinePosting"] = false.ToString();
                                ptb.PmsInterfaceDefinition = PmsCommon.CreateInterfaceData(dbInf, OP.CurrentLangId, DS.GetServiceUrl(dbInf.ServiceID));
                                return false;
                            }
                            else
                            {
                                AbortPmsPostingAndSetReturnCode();
                                AddChargeTipBackToCheck(ptb);
                                return true;
                            }
                        case PmsResult.UnrecoverableError:
                            {
                                if (!showErrorMsg)
                                {
                                    OP.ShowError(OpsText.EErrorIds.PmsPostingErr2, fromTmed.Name, fromTmed.ObjectNumber);
                                }
                                showErrorMsg = false;
                                // With a usable backup the operator may switch to it; ReTransmit
                                // takes the previous ReTransmitUsingBackup value, so the first
                                // backup attempt is sent as new and later ones as retransmissions.
                                if (dbBackupInf is not null && dbBackupInf.ServiceType == 0)
                                {
                                    InterfaceDefinition backup = PmsCommon.ConvertDbInterfaceToInterfaceDef(dbBackupInf, OP.CurrentLangId);
                                    if (OP.AskQuestion(OpsText.EConfirmIds.PmsPostingErrRetryWithBackup, String.Format("{0}({1})", backup.Name, backup.ObjectNumber)))
                                    {
                                        ptb.PmsData["ReTransmit"] = ptb.PmsData.ToBoolean("ReTransmitUsingBackup").ToString();
                                        ptb.PmsData["ReTransmitUsingBackup"] = true.ToString();
                                        ptb.PmsData["OfflinePosting"] = false.ToString();
                                        ptb.PmsInterfaceDefinition = PmsCommon.CreateInterfaceData(dbBackupInf, OP.CurrentLangId, DS.GetServiceUrl(dbInf.ServiceID));
                                        return false;
                                    }
                                    else
                                    {
                                        AbortPmsPostingAndSetReturnCode();
                                        AddChargeTipBackToCheck(ptb);
                                        return true;
                                    }
                                }
                                else
                                {
                                    // Without a backup, the posting moves to offline if an offline
                                    // interface exists, or else is treated as a timeout.
                                    OP.ShowError(OpsText.EErrorIds.PmsPostingErr6, fromDb.Name, fromDb.ObjectNumber);
                                    if (dbOffLineInf is not null && dbOffLineInf.ServiceType == 0)
                                    {
                                        pmsRes = PmsResult.OfflinePosting;
                                    }
                                    else
                                    {
                                        OP.ShowError(OpsText.EErrorIds.PmsPostingErr7, fromDb.Name, fromDb.ObjectNumber);
                                        pmsRes = PmsResult.CommTimeout;
                                    }
                                    showErrorMsg = true;
                                }
                                break;
                            }
                        // With a usable offline interface the operator may post offline; that
                        // clears both retransmit flags and sets OfflinePosting.
                        case PmsResult.OfflinePosting:
                            {
                                if (!showErrorMsg)
                                {
                                    OP.ShowError(OpsText.EErrorIds.PmsPostingErr3, fromTmed.Name, fromTmed.ObjectNumber);
                                }
                                showErrorMsg = false;
                                if (dbOffLineInf is not null && dbOffLineInf.ServiceType == 0)
                                {
                                    InterfaceDefinition offline = PmsCommon.ConvertDbInterfaceToInterfaceDef(dbOffLineInf, OP.CurrentLangId);
                                    if (OP.AskQuestion(OpsText.EConfirmIds.PmsPostingErrRetryOfflinePosting, String.Format("{0}({1})", offline.Name, offline.ObjectNumber)))
                                    {
                                        ptb.PmsData["ReTransmit"] = false.ToString();
                                        ptb.PmsData["ReTransmitUsingBackup"] = false.ToString();
                                        ptb.PmsData["OfflinePosting"] = true.ToString();
                                        ptb.PmsInterfaceDefinition = PmsCommon.CreateInterfaceData(dbOffLineInf, OP.CurrentLangId, DS.GetServiceUrl(dbInf.ServiceID));
                                        return false;
                                    }
                                    else
                                    {
                                        AbortPmsPostingAndSetReturnCode();
                                        AddChargeTipBackToCheck(ptb);
                                        return true;
                                    }
                                }
                                else
                                {
                                    // Without an offline interface, control moves to the backup
                                    // case when a backup exists, or else to the timeout case. Each
                                    // of these two cases moves to the other only when the other
                                    // has a usable interface, so a question is always asked after
                                    // at most one hand-off.
                                    OP.ShowError(OpsText.EErrorIds.PmsPostingErr7, fromDb.Name, fromDb.ObjectNumber);
                                    if (dbBackupInf is not null && dbBackupInf.ServiceType == 0)
                                    {
                                        pmsRes = PmsResult.UnrecoverableError;
                                    }
                                    else
                                    {
                                        OP.ShowError(OpsText.EErrorIds.PmsPostingErr6, fromDb.Name, fromDb.ObjectNumber);
                                        pmsRes = PmsResult.CommTimeout;
                                    }
                                    showErrorMsg = true;
                                }
                                break;
                            }
                        // Any other result is shown by its enum name and the payment is aborted.
                        default:
                            OP.ShowMessage(pmsRes.ToString());
                            AbortPmsPostingAndSetReturnCode();
                            AddChargeTipBackToCheck(ptb);
                            return true;

                    }
                }

            }
            catch (Exception e)
            {
                string errMsg = e.InnerException is not null ?
                     string.Format(OP.Text.GetString(OpsText.ECommandErrorsIds.PmsCheckInPostingError), e.Message, e.InnerException.Message) :
                     string.Format(OP.Text.GetString(OpsText.ECommandErrorsIds.PmsCheckInPostingLinkError), e.Message);
                OpsLogger.LogAlways(errMsg);
                OP.ShowError(errMsg);
            }
            // Reached only after an exception, so the caller posts again.
            return false;
        }

        /// <summary>
        /// Aborts the router payment and records the command as cancelled.
        /// </summary>
        private void AbortPmsPostingAndSetReturnCode()
        {
            OP.PaymentRouter.AbortPayment(_transNum);
            _result = CommandResult.Cancelled;
        }

        /// <summary>
        /// When manual tips exist and the payable's TotalDue is above the check's, the check totals
        /// were computed without the tip and are recalculated with it; for example 55.00 on the
        /// payable against 50.00 on the check.
        /// </summary>
        private void AddChargeTipBackToCheck(PayableTenderedBase ptb)
        {
            if (GetManualChargeTipAmount() > 0M && ptb.TotalDue > CS.GuestCheck.TotalDue)
            {
                CS.GuestCheck.CalculateTotals(CS.CurrencyParm, CS.TaxParm);
            }
        }

        /// <summary>
        /// A delivery check refreshes its payment detail after every run of this command.
        /// </summary>
        protected override void PostCommand()
        {
            if (OP.OpsContext.DTOCheckActive)
            {
                OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.RefreshPaymentDetail();
            }
        }

        /// <summary>
        /// Handles the router's UI requests: data entry tries a custom dialog then a default prompt
        /// and aborts the payment on failure, a custom request that fails shows its texts one per
        /// line, and completion requests ignore their result.
        /// </summary>
        private void Instance_DisplayPaymentUI(object sender, PaymentUIEventArgs e)
        {
            switch (e.UIType)
            {
                case EDisplayUIType.DataEntryRequest:
                    if (false == RunDataEntryRequest(e).IsSuccess)
                    {
                        OP.PaymentRouter.AbortPayment(e.Data.PaymentID);
                    }
                    break;
                case EDisplayUIType.CustomRequest:
                    if (false == RunCustomRequest(e).IsSuccess)
                    {
                        if (e.UIData is not null)
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            foreach (UIData df in e.UIData)
                            {
                                sb.Append(df.TranslatedText);
                                sb.Append('\n');
                            }
                            OP.ShowError(sb.ToString());
                        }
                        else
                        {
                            OP.ShowError(OpsText.ECommandErrorsIds.CustomRequestNotProcessed);
                        }
                    }
                    break;
                case EDisplayUIType.UiComplete:
                    RunCompleteRequest(e);
                    break;
            }
        }

        /// <summary>
        /// Maps each router error kind to an operator message; a gateway error's TextId must be the
        /// exact name of an EGatewayRC value, since Enum.Parse here is case-sensitive and throws on
        /// an unknown name.
        /// </summary>
        private void Instance_PaymentError(object sender, PaymentErrorEventArgs e)
        {
            switch (e.Error)
            {
                case EPaymentError.GenericError:
                    {
                        OP.ShowError(OpsText.EErrorIds.ErrorFromPaymentComponent);
                        return;
                    }

                case EPaymentError.EGlossaryIdError:
                    {
                        OP.ShowError(OpsText.EErrorIds.ErrorStringIdFromPaymentComponent);
                        return;
                    }
                case EPaymentError.HostNotReady:
                    {
                        OP.ShowError(OpsText.EErrorIds.ErrorNoComponentResponse);
                        return;
                    }
                case EPaymentError.HostBusy:
                    {
                        OP.ShowError(OpsText.EErrorIds.ErrorComponentBusy);
                        return;
                    }
                case EPaymentError.ConfigurationError:
                    {
                        OP.ShowError(OpsText.EErrorIds.ErrorConfigurationIssue);
                        return;
                    }
                case EPaymentError.CommunicationError:
                    {
                        OP.ShowError(OpsText.EErrorIds.ErrorInGatewayingMessageToComponent);
                        return;
                    }
                case EPaymentError.DefaultText:
                    {
                        OP.ShowError(e.ErrorData.DefaultText);
                        return;
                    }
                case EPaymentError.Translatable:
                    {
                        OP.ShowError(e.ErrorData.TranslatedText);
                        return;
                    }
                case EPaymentError.GatewayError:
                    {
                        // the following string is always returned in pcef
                        // format it to return the correct string.
                        EGatewayDefs.EGatewayRC gateWayError = (EGatewayDefs.EGatewayRC)Enum.Parse(typeof(EGatewayDefs.EGatewayRC), e.ErrorData.TextId, false);
                        OP.ShowError(new CommandResult(PosCoreResult.ErcToResult(gateWayError)));
                        return;
                    }

            }
        }

        /// <summary>
        /// The extensibility event is raised only when the router asks for it.
        /// </summary>
        private void Instance_BeforePaymentStateChange(object sender, PaymentStateChangingEventArgs e)
        {
            if (e.DoExtensibilityEvent)
            {
                ExecuteExtensibility(e.Data);
            }
        }

        /// <summary>
        /// The same extensibility event as before the change, raised only when the router asks for
        /// it.
        /// </summary>
        private void Instance_AfterPaymentStateChange(object sender, PaymentStateChangedEventArgs e)
        {
            if (e.DoExtensibilityEvent)
            {
                ExecuteExtensibility(e.Data);
            }
        }

        /// <summary>
        /// Runs while the payable is not configured, or when its account number changed and the
        /// tender must be looked up again, rebuilding _tmedInfo each time. Errors from the business
        /// checks or from population abort the router payment and are stored in _result.
        /// </summary>
        private CommandResult ConfigurePayableObject(PayableBase pb)
        {
            if (pb is not null)
            {
                if (!pb.IsConfigured || RequireLookup(pb))
                {
                    // Minimum configuration is latched on once the default card tender was
                    // substituted and a card lookup is needed.
                    if (!_minimumTenderConfigurationRequested)
                    {
                        _minimumTenderConfigurationRequested = _defaultChargeTenderWasUsed && RequireLookup(pb);
                    }
                    _tmedInfo = new TenderInfo();
                    _tmedInfo.TmedDef = GetTenderMediaRecord(pb);
                    _tmedInfo.PaymentData = pb;

                    if (_tmedInfo.TmedDef is not null)
                    {
                        _tmedInfo.ObjectNumber = _tmedInfo.TmedDef.ObjectNumber;

                        if (_tmedInfo.TmedDef.AffectsCashManagement)
                        {
                            _tmedInfo.SetCmItemId(CS.GuestCheck.GetCmItemId(DS, _tmedInfo.TmedDef.ObjectNumber, CMDbItemType.Tender));
                            if (CS.LineFlags.TF_CUR_CNV_ACTIVE)
                            {
                                // With currency conversion active, a cash management item in a
                                // currency other than the converted one is refused.
                                DbCmItem cmItem = OP.DataStore.ReadCmItemByID((int)OP.CurrentWsRvcId, _tmedInfo.CmItemId);
                                if (cmItem is not null && cmItem.CurrencyObjNum != CS.CurrConv.Currency.GetObjectNumber())
                                {
                                    return new CommandResult(OpsText.EErrorIds.NoActionAllowedOnCurrencyConversion, CS.CurrConv.Currency.Name);
                                }
                            }

                            _tmedInfo.SetCashCmItemId(CS.GuestCheck.GetCashBalancingClass(DS, this.OpsProcessor.TransactionState));
                            // Marks the tender as posting to the check's cash balancing class when
                            // both item ids match.
                            _tmedInfo.IsCashBalancingClass = _tmedInfo.CmItemId.Value == _tmedInfo.CashCmItemId.Value;
                        }

                        if (_tmedInfo.TmedDef.ChargedTipNumber != 0)
                        {
                            _tmedInfo.SetChargeTipServiceDef(_tmedInfo.TmedDef.ChargedTipNumber, this.DS);
                        }

                        CommandResult txnCheckResult = CheckConfigurationBusinessLogic(_tmedInfo);

                        if (!txnCheckResult.IsSuccess)
                        {
                            _result = txnCheckResult;
                            OP.PaymentRouter.AbortPayment(_transNum);
                            return txnCheckResult;
                        }
                        // The totals recalculation for an auto service charge exemption is skipped
                        // in minimum configuration.
                        if (ReCalculateTotalsIfAutoSvcExempt() && !_minimumTenderConfigurationRequested)
                        {
                            CS.CalculateTotals();
                        }

                        txnCheckResult = PopulatePayableObject(pb, _tmedInfo.TmedDef);
                        if (!txnCheckResult.IsSuccess)
                        {
                            _result = txnCheckResult;
                            OP.PaymentRouter.AbortPayment(_transNum);
                            return txnCheckResult;
                        }
                    }
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Disables auto gratuity when the check has it and the tender is exempt; true tells the
        /// caller that totals must be recalculated.
        /// </summary>
        private bool ReCalculateTotalsIfAutoSvcExempt()
        {
            if (CS.GuestCheck.AutoSvcConfigured && _tmedInfo.TmedDef.AutoSvcExmpt)
            {
                CS.GuestCheck.DisableAutogratuity();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds _tmedInfo from the payable's ConfigurationId; only a configured payable with a
        /// normal tender type succeeds, and everything else returns TMedInfoUnavailable.
        /// </summary>
        private CommandResult GetTenderInfo(PayableBase pb)
        {
            if (pb is not null && pb.IsConfigured)
            {
                _tmedInfo = new TenderInfo();
                _tmedInfo.TmedDef = DS.ReadTenderMediaByID(new DbKey.TendMedID(pb.ConfigurationId));
                _tmedInfo.PaymentData = pb;

                if (_tmedInfo.TmedDef is not null)
                {
                    _tmedInfo.ObjectNumber = _tmedInfo.TmedDef.ObjectNumber;

                    if (_tmedInfo.TmedDef.ChargedTipNumber != 0)
                    {
                        _tmedInfo.SetChargeTipServiceDef(_tmedInfo.TmedDef.ChargedTipNumber, this.DS);
                    }
                    if (_tmedInfo.TmedDef.TendMedType == TenderTypes.Normal)
                    {
                        return CommandResult.Success;

                    }
                }
            }
            return new CommandResult(OpsText.EErrorIds.TMedInfoUnavailable);
        }

        /// <summary>
        /// The first status event opens a progress dialog and later ones update its text; nothing
        /// is shown during an automatic void.
        /// </summary>
        private void Instance_PaymentStateStatusChanged(object sender, PaymentStateStatusEventArgs e)
        {
            if (_isAutoVoid)
            {
                return;
            }
            if (_progress is not null)
            {
                OP.ApplicationContext.UpdateProgress(_progress, e.TextData.TranslatedText);
            }
            else
            {
                _progress = OP.ApplicationContext.StartProgress(e.TitleData.TranslatedText, e.TextData.TranslatedText, e.Total);
            }
        }

        private void EndProgress()
        {
            if (_progress is not null)
            {
                OP.ApplicationContext.EndProgress(_progress);
                _progress = null;
            }
        }

        /// <summary>
        /// A false return from the event or any exception cancels; a SimGeneralException of the
        /// message type shows its context text, and other exceptions show their message.
        /// </summary>
        private PosCoreResult RaiseSimEvent(OpsTmedEventArgs tmedArgs)
        {
            try
            {
                if (OP.RaiseSimEvent(tmedArgs) == false)
                {
                    OpsLogger.LogAlways(tmedArgs.Description + " Cancelled by SIM Script");
                    return PosCoreResult.Cancelled;
                }
            }
            catch (SimGeneralException e)
            {
                if (SimGeneralExceptionType.Message == e.ExceptionType)
                {
                    OP.ShowError(e.Context);
                }
                return PosCoreResult.Cancelled;
            }
            catch (Exception e)
            {
                OP.ShowError(e.Message);
                return PosCoreResult.Cancelled;
            }
            return PosCoreResult.Success;
        }

        /// <summary>
        /// Tries the named custom dialog first, then the default prompt for the entry type; if both
        /// fail while a custom dialog was named, the error names the payable's current state.
        /// </summary>
        private CommandResult RunDataEntryRequest(PaymentUIEventArgs e)
        {
            CommandResult result = RunCustomRequest(e);

            if (result.IsSuccess == false)
            {
                result = RunDefaultRequest(e);

                if (result.IsSuccess == false && e.UIElement is string && ((string)e.UIElement).Length > 0)
                {
                    result = new CommandResult(OpsText.EErrorIds.NoRequestAllowed, _modStates.StateByNum(e.Data.State).Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Falls back to the default prompt only when no custom dialog was named.
        /// </summary>
        private CommandResult RunCompleteRequest(PaymentUIEventArgs e)
        {
            if (RunCustomRequest(e).IsSuccess == false)
            {
                return RunDefaultRequest(e);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Returns Success whenever a named dialog was run, even if the operator cancelled it,
        /// because the outcome goes into the payable's ResultCode; Failure only means there was no
        /// dialog name, so callers fall back.
        /// </summary>
        private CommandResult RunCustomRequest(PaymentUIEventArgs e)
        {
            if (e.UIElement is string && ((string)e.UIElement).Length > 0)
            {
                CustomRequest req = new CustomRequest();
                req.Init((string)e.UIElement, e.UIData, e.Data, e.Data.CurrentPropertyName, "CurrentPropertyName");
                if (e.DataEntryType == EDataEntryType.CardData)
                {
                    // For card entry the manual-entry privilege is asked on the first keyboard
                    // input, not when the dialog opens.
                    _manualCcEntryAllowed = false;
                    req.OnAsciiInput = OnAsciiInput;
                }

                if (OP.RunRequest(req))
                {
                    if (e.Data is ElectronicCardPaymentBase && !string.IsNullOrEmpty(req.Value))
                    {
                        (e.Data as ElectronicCardPaymentBase).EntryArea = req.Value;
                    }
                    e.Data.ResultCode = (int)PayableBase.EPaymentResult.ResultSuccess;

                }
                else
                {
                    e.Data.ResultCode = (int)PayableBase.EPaymentResult.ResultCancel;
                }
                return CommandResult.Success;
            }

            return CommandResult.Failure;
        }

        /// <summary>
        /// Keyboard input into a card dialog needs the manual-entry privilege; a refusal sets the
        /// sending command's Data to cancel, and a pass is remembered for the rest of this request.
        /// </summary>
        private void OnAsciiInput(object sender, EventArgs args)
        {
            if (!_manualCcEntryAllowed && !OP.CheckEmployeeTransAuth(TransactionPrivileges.CCManualEntry, OpsText.EAuthorizationIds.CCManualEntry))
            {
                (sender as OpsCommand).Data = "cancel";
                return;
            }
            _manualCcEntryAllowed = true;
        }

        /// <summary>
        /// Shows a formatted note-style entry dialog whose format comes from the first UI data
        /// item; cancelling sets ResultCancel, otherwise the entry goes to EntryArea on card
        /// payables and ResultSuccess is set.
        /// </summary>
        private CommandResult RunFormattedRequest(PaymentUIEventArgs e)
        {
            if (e.UIElement is string && ((string)e.UIElement).Length > 0)
            {
                FormattedRequest req = new FormattedRequest();
                req.InitialValue = string.Empty;
                req.DisplayedFormat = string.Empty;
                req.IsNoteField = true;
                req.UIElement = ((string)e.UIElement).ToString();
                req.Data = e.Data;

                if (e.UIData.Length > 0)
                {
                    req.Init(e.UIData[0].ToString(), "");
                }

                if (OP.RunRequest(req) == false)
                {
                    e.Data.ResultCode = (int)PayableBase.EPaymentResult.ResultCancel;
                    return CommandResult.Cancelled;
                }
                if (e.Data is ElectronicCardPaymentBase && !string.IsNullOrEmpty(req.Value))
                {
                    (e.Data as ElectronicCardPaymentBase).EntryArea = req.Value;
                }
                e.Data.ResultCode = (int)PayableBase.EPaymentResult.ResultSuccess;

                return CommandResult.Success;
            }

            return CommandResult.Failure;
        }

        /// <summary>
        /// Shows a standard prompt chosen by the entry type; every case that breaks instead of
        /// returning falls through to the ResultCancel and Cancelled at the end.
        /// </summary>
        private CommandResult RunDefaultRequest(PaymentUIEventArgs e)
        {
            switch (e.DataEntryType)
            {
                case EDataEntryType.IntegerMoney:
                    {
                        // A money entry whose third UI data item has NOTAMOUNT as its first
                        // argument is asked as a plain number instead of a currency amount.
                        if (e.UIData.Length > 2 && e.UIData[2].Arguments is not null && e.UIData[2].Arguments.Length > 0 && e.UIData[2].Arguments[0] == "NOTAMOUNT")
                        {
                            NumericRequest numReq = GetNumericRequest(e.UIData);

                            if (OP.RunRequest(numReq))
                            {
                                SetResult(e.Data, numReq.Value);
                                return CommandResult.Success;
                            }
                        }
                        else
                        {
                            AmountRequest amtReq = GetAmountRequest(e.UIData);

                            if (OP.RunRequest(amtReq))
                            {
                                SetResult(e.Data, amtReq.Value);
                                return CommandResult.Success;
                            }
                        }
                        break;
                    }
                case EDataEntryType.StringData:
                    {
                        AlphaRequest alphReq = GetAlphaRequest(e.UIData);

                        if (OP.RunRequest(alphReq))
                        {
                            SetResult(e.Data, alphReq.Value);
                            return CommandResult.Success;
                        }
                        break;
                    }
                case EDataEntryType.IntegerData:
                    {
                        NumericRequest numReq = GetNumericRequest(e.UIData);
                        if (OP.RunRequest(numReq))
                        {
                            // Integer entry stores the typed text, while the NOTAMOUNT money case
                            // above stores the numeric value.
                            SetResult(e.Data, numReq.Text);
                            return CommandResult.Success;
                        }
                        break;
                    }
                case EDataEntryType.Message:
                    {
                        if (e.UIData is not null && e.UIData.Length > 0)
                        {
                            OP.ShowMessage(e.UIData[0].TranslatedText);
                            return CommandResult.Success;
                        }
                        break;
                    }
                case EDataEntryType.Question:
                    {
                        if (e.UIData is not null && e.UIData.Length > 0)
                        {
                            SetResult(e.Data, OP.AskQuestion(e.UIData[0].TranslatedText));
                            return CommandResult.Success;
                        }
                        else
                        {
                            OP.ShowError(OpsText.ECommandErrorsIds.EDataEntryQuestionNoText);
                        }
                        break;
                    }
                case EDataEntryType.CardData:
                    // Card entry picks a dialog by terminal kind and runs it as a custom request.
                    if (OP.IsHandheldTerminal && SimphonyEnvironment.CPCPlatform.TargetPlatform != ETargetPlatform.QSR)
                    {
                        e.UIElement = "HHTDialogs.HHTCardEntryDialog";
                    }
                    else
                    {
                        e.UIElement = "CardEntryDialog";
                    }
                    return RunCustomRequest(e);
                case EDataEntryType.MagCardData:
                    {
                        // Card swipes are handled only with MSR encryption on: a pin pad device
                        // reads the card, a pin pad configured but not present is an error, and
                        // otherwise the encrypted entry dialog fills EntryArea. With encryption
                        // off the request is cancelled.
                        if (OP.TransactionState.UwsDef.TurnMSREncryptionOn)
                        {
                            if (OP.DeviceManager.IsMagTekSRedPaymentDeviceEnabled())
                            {
                                if (OP.DeviceManager.OpenAndConnectPinPad())
                                {
                                    Object messageDlg = null;
                                    try
                                    {
                                        messageDlg = OP.ApplicationContext.StartMessageDialogExt(OP.GetOpsText(OpsText.EPromptsIds.Processing), OP.GetOpsText(OpsText.EPromptsIds.SwipePINPad));
                                        (OP.TopCommandProcessor as CommandProcessor).Data = e.Data;
                                        int result = OP.DeviceManager.GetMagCardFromPinPad();
                                        // A device result of 2 cancels quietly, 1 shows the
                                        // cardless-transaction error, and any other value counts
                                        // as a successful read.
                                        if (result == 2)
                                        {
                                            e.Data.ResultCode = (int)PayableBase.EPaymentResult.ResultCancel;
                                            return CommandResult.Cancelled;
                                        }
                                        else if (result == 1)
                                        {
                                            // The dialog is closed before the error is shown, and
                                            // nulling the handle keeps the finally block from
                                            // closing it twice.
                                            OP.ApplicationContext.EndMessageDialog(messageDlg);
                                            messageDlg = null;
                                            OP.ShowError(OpsText.EPromptsIds.CardlessTransPINPad);
                                            e.Data.ResultCode = (int)PayableBase.EPaymentResult.ResultCancel;
                                            return CommandResult.Cancelled;
                                        }
                                    }
                                    finally
                                    {
                                        if(messageDlg is not null)
                                        {
                                            OP.ApplicationContext.EndMessageDialog(messageDlg);
                                        }
                                        (OP.TopCommandProcessor as CommandProcessor).Data = null;
                                    }

                                    return CommandResult.Success;
                                }
                                else
                                {
                                    OP.ShowError(OpsText.EPromptsIds.PINPadConnError);
                                    e.Data.ResultCode = (int)PayableBase.EPaymentResult.ResultCancel;
                                    return CommandResult.Failure;
                                }
                            }
                            else if (OP.TransactionState.UwsDef.UsePinPadForMSR)
                            {
                                OP.ShowError(OpsText.EPromptsIds.PINPadConnError);
                                e.Data.ResultCode = (int)PayableBase.EPaymentResult.ResultCancel;
                                return CommandResult.Failure;
                            }
                            e.UIElement = "EncCardEntryDialog";


                            if (e.Data is not null)
                            {
                                e.Data.CurrentPropertyName = "EntryArea";
                            }
                            return RunFormattedRequest(e);
                        }
                        break;
                    }

                case EDataEntryType.Selection:
                    {
                        // Items 0 and 1 are title and prompt and each later item is a choice
                        // numbered by its first argument; five items give three choices.
                        if (e.UIData is not null && e.UIData.Length > 2)
                        {
                            SelectionRequest selReq = GetSelectionRequest(e.UIData);

                            for (int i = 2; i < e.UIData.Length; i++)
                            {
                                selReq.Add(int.Parse(e.UIData[i].Arguments[0]), new FixedString(e.UIData[i].ToString()));
                            }

                            SetSelection(e.Data, selReq);

                            // A cancelled selection is reported to the module as cancelled.
                            if (e.Data is not null && selReq.SelectedEntry is null)
                            {
                                break;
                            }
                            return CommandResult.Success;
                        }
                        break;
                    }
                case EDataEntryType.ChangeDueRequest:
                    {
                        // A null request, for change issued in foreign currency or a tip-linked
                        // tender, succeeds without showing anything.
                        ChangeDueRequest cdReq = GetChangeDueRequest(e.Data as PayableCash);

                        if (cdReq is null)
                        {
                            return CommandResult.Success;
                        }

                        if (OP.RunRequest(cdReq))
                        {
                            return CommandResult.Success;
                        }

                        break;
                    }
                case EDataEntryType.HighAmountPrivilege:
                    {
                        // Each privilege case below sets its authorization flag on the payable
                        // only when the check passes; a refusal falls through to cancel.
                        if (OP.CheckEmployeeTransAuth(TransactionPrivileges.OverrideTenderHalo, OpsText.EAuthorizationIds.OverrideTenderHalo))
                        {
                            (e.Data as PayableTenderedBase).IsHighAmountLockoutAuthorized = true;
                            return CommandResult.Success;
                        }
                        break;
                    }
                case EDataEntryType.PayZeroBalancePrivilege:
                    {
                        if (OP.CheckEmployeeTransAuth(TransactionPrivileges.AllowZeroBalPayment, OpsText.EAuthorizationIds.AllowZeroBalPayment))
                        {
                            (e.Data as PayableTenderedBase).IsPayZeroBalanceAuthorized = true;
                            return CommandResult.Success;
                        }
                        break;
                    }
                case EDataEntryType.PayNegativeBalancePrivilege:
                    {
                        if (OP.CheckEmployeeTransAuth(TransactionPrivileges.AllowNegativeBalancePayment, OpsText.EAuthorizationIds.AllowNegativeBalancePayment))
                        {
                            (e.Data as PayableTenderedBase).IsPayNegativeBalanceAuthorized = true;
                            return CommandResult.Success;
                        }
                        break;
                    }
                case EDataEntryType.PostPaymentPrivilege:
                    {
                        if (OP.CheckEmployeeTransAuth(TransactionPrivileges.OverridePostPaymentLockout, OpsText.EAuthorizationIds.OverridePostPaymentLockout))
                        {
                            (e.Data as PayableTenderedBase).IsPostPaymentAuthorized = true;
                            return CommandResult.Success;
                        }
                        break;
                    }
                case EDataEntryType.OverrideTranLimit:
                    {
                        if (OP.CheckEmployeeTransAuth(TransactionPrivileges.OverrideTransLimit, OpsText.EAuthorizationIds.OverrideTransLimit))
                        {
                            (e.Data as PayableTenderedBase).IsHighAmountLockoutAuthorized = true;
                            return CommandResult.Success;
                        }
                        break;
                    }
                default:
                    break;
            }
            // Marks the payable cancelled for every case that did not succeed.
            e.Data.ResultCode = (int)PayableBase.EPaymentResult.ResultCancel;

            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Title and prompt come from the first two UI data items, with the tendering title and the
        /// enter-amount prompt as fallbacks; the amount uses the base currency's decimal places.
        /// </summary>
        private AmountRequest GetAmountRequest(UIData[] uida)
        {
            string prompt = null;
            string title = null;

            if (uida is not null)
            {
                if (uida.Length > 0)
                {
                    title = uida[0].TranslatedText;
                }
                if (uida.Length > 1)
                {
                    prompt = uida[1].TranslatedText;
                }
            }

            if (title is null)
            {
                title = new TransTextString(OpsText.ETitlesIds.Tendering, OP.Text).GetString(OP.CurrentLangId);
            }

            if (prompt is null)
            {
                prompt = new TransTextString(OpsText.EPromptsIds.EnterAmount, OP.Text).GetString(OP.CurrentLangId);
            }

            AmountRequest request = new AmountRequest();
            request.Init(title, prompt, CS.BaseCurrencyDp);

            return request;
        }

        /// <summary>
        /// Uses the same title and prompt rules as the amount request, including the enter-amount
        /// prompt as fallback.
        /// </summary>
        private NumericRequest GetNumericRequest(UIData[] uida)
        {
            string prompt = null;
            string title = null;

            if (uida is not null)
            {
                if (uida.Length > 0)
                {
                    title = uida[0].TranslatedText;
                }
                if (uida.Length > 1)
                {
                    prompt = uida[1].TranslatedText;
                }
            }

            if (title is null)
            {
                title = new TransTextString(OpsText.ETitlesIds.Tendering, OP.Text).GetString(OP.CurrentLangId);
            }

            if (prompt is null)
            {
                prompt = new TransTextString(OpsText.EPromptsIds.EnterAmount, OP.Text).GetString(OP.CurrentLangId);
            }

            NumericRequest request = new NumericRequest();
            request.Init(title, prompt);

            return request;
        }

        /// <summary>
        /// Same title rule, but the fallback prompt asks for an answer.
        /// </summary>
        private AlphaRequest GetAlphaRequest(UIData[] uida)
        {
            string prompt = null;
            string title = null;

            if (uida is not null)
            {
                if (uida.Length > 0)
                {
                    title = uida[0].TranslatedText;
                }
                if (uida.Length > 1)
                {
                    prompt = uida[1].TranslatedText;
                }
            }

            if (title is null)
            {
                title = new TransTextString(OpsText.ETitlesIds.Tendering, OP.Text).GetString(OP.CurrentLangId);
            }

            if (prompt is null)
            {
                prompt = new TransTextString(OpsText.EPromptsIds.EnterAnswer, OP.Text).GetString(OP.CurrentLangId);
            }

            AlphaRequest request = new AlphaRequest();
            request.Init(title, prompt);

            return request;
        }

        /// <summary>
        /// Same title and prompt rules as the alpha request; the choices are added by the caller.
        /// </summary>
        private SelectionRequest GetSelectionRequest(UIData[] uida)
        {
            string prompt = null;
            string title = null;

            if (uida is not null)
            {
                if (uida.Length > 0)
                {
                    title = uida[0].TranslatedText;
                }
                if (uida.Length > 1)
                {
                    prompt = uida[1].TranslatedText;
                }
            }

            if (title is null)
            {
                title = new TransTextString(OpsText.ETitlesIds.Tendering, OP.Text).GetString(OP.CurrentLangId);
            }

            if (prompt is null)
            {
                prompt = new TransTextString(OpsText.EPromptsIds.EnterAnswer, OP.Text).GetString(OP.CurrentLangId);
            }

            SelectionRequest request = new SelectionRequest();
            request.Init(title, prompt);

            return request;
        }

        /// <summary>
        /// Check total is total due plus payments, and the previous total is payments minus this
        /// payment: with 0 due, 60.00 paid and this payment 45.00, they are 60.00 and 15.00. For
        /// cash, the tendered amount shown is payments plus change due.
        /// </summary>
        private ChangeDueRequest GetChangeDueRequest(PayableTenderedBase ptb)
        {
            if (CS.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY == true)
            {
                return null;
            }
            if (ptb.LinkedToChargedTip)
            {
                return null;
            }
            int decimals = CS.BaseCurrencyDp;

            ChangeDueRequest request = new ChangeDueRequest();

            request.Init(OP.Text,
                    OpsText.ETitlesIds.CashCountlessTitle,
                    OpsText.EPromptsIds.CashCountlessPrompt,
                    OpsText.EPromptsIds.PayAmountNegative,
                    OpsText.EPromptsIds.PaymentAmountCheckTotal,
                    OpsText.EPromptsIds.PaymentAmountPreviousPaymentTotal,
                    OpsText.EPromptsIds.PaymentAmountTendered,
                    OpsText.EPromptsIds.ReplaceBackChangeInCashDrawer,
                    OpsText.EPromptsIds.ReplaceFrontChangeInCashDrawer,
                    decimals);

            request.AmountTendered = ptb.TenderedAmount;
            request.TotalDue = ptb.PaymentAmount;
            request.ChangeDue = ptb.ChangeDue;
            request.CheckTotal = CS.GuestCheck.TotalDue + CS.GuestCheck.Payment;
            request.PreviousPaymentTotal = CS.GuestCheck.Payment - ptb.PaymentAmount;
            request.ChangeDispensedInBills = CalculateChangeDispensedInBills(ptb.ChangeDue);
            
            if (_tmedInfo is not null)
            {
                request.CashDrawerNumber = _tmedInfo.DrawerNumber;
            }

            if (ptb is PayableCash)
            {
                PayableCash payCash = (PayableCash)ptb;
                request.AmountTendered = CS.GuestCheck.CurrentBaseTotals.Payments + payCash.ChangeDue;
            }

            request.PaymentAmount = CS.GuestCheck.CurrentBaseTotals.Payments;
            request.RoundingTotal = CS.GuestCheck.CurrentBaseTotals.RoundingTotal;
            return request;
        }

        /// <summary>
        /// Rounds the change down to whole multiples of the smallest bill: with scale factor 2,
        /// smallest bill 5 and 17.35 change, 1735 mod 500 is 235 and (1735 - 235) / 100 gives 15; a
        /// smallest bill of 0 is treated as 1.
        /// </summary>
        private decimal CalculateChangeDispensedInBills(decimal amount)
        {
            long lChange;
            int bills = 0;
            if (CS.CurrencyParm.BaseCurrency.SmallestAvailableBill == 0)
            {
                bills = 1;
            }
            else
            {
                bills = CS.CurrencyParm.BaseCurrency.SmallestAvailableBill;
            }

            int iScale = (int)Math.Pow(10, (double)CS.CurrencyParm.BaseCurrency.ScaleFactor);
            lChange = (long)(amount * iScale);
            lChange %= bills * iScale;
            return (decimal)(((long)(amount * iScale) - lChange) / iScale);

        }

        /// <summary>
        /// A cancelled selection leaves the payable's result untouched; a chosen entry is stored as
        /// its number in text form, both in ResultObject and in the property the payable names.
        /// </summary>
        private void SetSelection(PayableBase data, SelectionRequest req)
        {
            if (data is not null && OP.RunRequest(req))
            {
                object value = req.SelectedEntry.Number.ToString();

                data.ResultObject = value;

                if (data.ResultPropertyName is not null)
                {
                    PayableBase.SetProperty(data, data.ResultPropertyName, value);
                }
            }
        }

        /// <summary>
        /// Stores the answer in ResultObject and, when the payable names a result property, in that
        /// property too.
        /// </summary>
        private void SetResult(PayableBase data, object value)
        {
            if (data is not null)
            {
                data.ResultObject = value;

                if (data.ResultPropertyName is not null)
                {
                    PayableBase.SetProperty(data, data.ResultPropertyName, value);
                }
            }
        }

        /// <summary>
        /// A script that cancels the event is only logged; the payment carries on.
        /// </summary>
        private void ExecuteExtensibility(PayableBase data)
        {
            PaymentStateEventArgs args = new PaymentStateEventArgs(data);

            if (OP.RaiseEvent(args) == false)
            {
                OpsLogger.LogAlways(
                    "Payment State Event Name=" + args.EventName +
                    " Count=" + args.ProcessedCnt + " Cancelled by Script");
            }
        }

        /// <summary>
        /// When a signature was shown for a void and the operator says it does not match, the
        /// payable is run back through Void as a cancel, with ResultCode reset to ResultCodeStart
        /// so the loop runs and tip prompting off, then marked ResultError and the completion
        /// cancelled.
        /// </summary>
        private CommandResult CheckSignature(PayableCCDebit pCcD)
        {
            if (pCcD.ShowSignature && pCcD.PayCommand == PayableCCDebit.ECommand.VoidTransaction
                && !OP.AskQuestion(OpsText.EPromptsIds.PrintedSignatureMatch))
            {
                pCcD.ResultCode = (int)PayableBase.EPaymentResult.ResultCodeStart;
                pCcD.PromptForChargeTip = false;
                Void(pCcD, this);
                pCcD.ResultCode = (int)PayableBase.EPaymentResult.ResultError;
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// The default card tender is read first; in minimum configuration it replaces a missing or
        /// non-normal tender and the method returns Success without the privilege and business
        /// checks. Otherwise a missing or non-normal tender is refused.
        /// </summary>
        private CommandResult CheckConfigurationBusinessLogic(TenderInfo ti)
        {
            // The minimum business logic check to allow the payables to be configured for any payment setting
            DbTenderMedia dbTendMed = DS.ReadTenderMediaByNum((int)new DbKey.TendMedID(OP.CheckSession.RvcParm.ChargeTender.CreditCardTenderObjNum));
            if (ti.TmedDef is null)
            {
                if (_minimumTenderConfigurationRequested)
                {
                    ti.TmedDef = dbTendMed;
                }
                else
                    return new CommandResult(OpsText.EErrorIds.TMedInfoUnavailable);
            }
            if (ti.TmedDef.TendMedType != TenderTypes.Normal)
            {
                if (_minimumTenderConfigurationRequested)
                {
                    ti.TmedDef = dbTendMed;
                }
                else
                    return new CommandResult(OpsText.EErrorIds.TMedInfoUnavailable);
            }
            if (_minimumTenderConfigurationRequested)
            {
                return CommandResult.Success;
            }
            TransactionPrivileges tp;
            // A tender with a restriction privilege needs authorization, and the authorizing
            // employee is recorded on the tender info.
            if (GetTmedTransactionPrivilege(ti.TmedDef, out tp))
            {
                DbKey.EmployeeID emplId;
                if (false == OP.CheckEmployeeTransAuth(tp, OpsText.EAuthorizationIds.TenderRestrictionOverride, out emplId))
                {
                    return new CommandResult(OpsText.EErrorIds.PrivilegeFailed);
                }
                else
                {
                    ti.privilegeAuthorizion = true;
                    ti.AuthorizingEmployeeId = emplId;
                }
            }
            CommandResult result = CheckBusinessLogic(ti);

            if (result.IsFailed || result.IsCancelled)
            {
                return result;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Checks run in order: currency conversion, party check privilege, tendering another
        /// employee's check, placeholders, the cash receptacle, the tip-after-authorization rule,
        /// and finally beverage control and reason codes.
        /// </summary>
        private CommandResult CheckBusinessLogic(TenderInfo ti)
        {
            CommandResult result = CheckCurrencyConversion(ti);

            if (result.IsFailed)
            {
                return result;
            }

            if (CS.GuestCheck.TF_PARTY_CHK && !CS.EmplSession.RolePrivileges.TenderPartyChk)
            {
                return new CommandResult(OpsText.EErrorIds.ReceiptsAreNotAllowedForPartyChecks);
            }
            result = OP.CheckPrivToAddToOtherEmplCheck(TransactionPrivileges.TenderOtherEmplChecks);

            if (!result.IsSuccess)
            {
                return result;
            }
            result = CheckForPlaceholders(ti);

            if (result.IsFailed)
            {
                return result;
            }
            // The receptacle check is skipped for authorization commands and when there is no
            // initiating command.
            if (InitiatingCommand is not null && !CommandIsCreditAuthorization && !CommandIsManualAuthorization)
            {
                result = ReceptacleHelper.PaymentAllowed(OP, ti.TmedDef, ti.CmItemId);

                if (result.IsFailed)
                {
                    return result;
                }
            }
            bool validateBeverageAndReasonCodes = true;

            if (ti.PaymentData is PayableCCDebit pccd)
            {
                // If an auth or a preauth, manual auth
                if (pccd.PayCommand == PayableCCDebit.ECommand.VoidTransaction
                    || pccd.PayCommand == PayableCCDebit.ECommand.Authorize)
                {
                    /// Charge tip were primarily introduced to combine charge tip and the tips that are segregated by different tenders.
                    /// Ex: Credit cards and cash. In distributed tips, the tips will be entered as separate service charge detail and 
                    /// It will be tagged with the card alias
                    /// When user changes a service charge amount after authorizing credit card for payment, the control needs to come back 
                    /// to the tender. It will impact the posted and authorized amount. To circumvent this use case, the check failure for
                    /// payment authorization is implemented.
                    if (AnyAuthorizationsAddedAfterSvcChgTip())
                    {
                        return new CommandResult(OpsText.EErrorIds.NoCCTipAfterCCAuth);
                    }
                }
                // Beverage control and reason codes are checked for all non-card payables, and for
                // card payables only with the listed commands or the CreditAuthAndPay function
                // alias.
                validateBeverageAndReasonCodes = pccd.PayCommand == PayableCCDebit.ECommand.VoidTransaction
                    || pccd.PayCommand == PayableCCDebit.ECommand.PreauthOnly
                    || pccd.PayCommand == PayableCCDebit.ECommand.PartialAuthorization
                    || pccd.PayCommand == PayableCCDebit.ECommand.IncrementalAuthorization
                    || pccd.CurrentFunction.HasAlias("CreditAuthAndPay");
            }

            if (validateBeverageAndReasonCodes)
            {
                result = CheckBeverageControl();
                if (result.IsFailed)
                {
                    return result;
                }

                result = GetReason(ti, ref ti.ReasonID);

                if (result.IsFailed)
                {
                    return result;
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// With currency conversion active the tender must allow it, the foreign amount is asked
        /// for once if not yet converted, and a zero amount is refused. Otherwise, with cash
        /// management on, a non-cash item must exist and be in the base currency.
        /// </summary>
        private CommandResult CheckCurrencyConversion(TenderInfo ti)
        {
            if (CS.LineFlags.TF_CUR_CNV_ACTIVE)
            {
                if (!ti.TmedDef.AllowUseWCurCnv)
                {
                    return new CommandResult(OpsText.EErrorIds.TenderInvalidWhileCurCnv);
                }
                if (!CS.LineFlags.TF_CUR_CONVERTED)
                {
                    CommandResult result = OP.GetAmountFromKeyboardAreaOrUser(KeyboardData,
                        OpsText.ETitlesIds.CurrencyConversion, CS.CurrConv.Currency.Name,
                        CS.CurrConv.Currency.ScaleFactor, false, ref CS.CurrConv.ForeignAmount);

                    if (result.IsFailed)
                    {
                        return result;
                    }
                    CurrencyBase.SetCurrencyConversionAmountsFromForeignAmount(CS, CS.CurrConv.ForeignAmount);
                    CS.LineFlags.TF_CUR_CONVERTED = true;
                }
                if (CS.CurrConv.ForeignAmount == 0)
                {
                    return new CommandResult(OpsText.EErrorIds.ZeroNotAllowed);
                }
            }
            else if (OP.TransactionState.RvcParm.CmParameter.EnableCashManagement)
            {
                if (ti.CmItemId > 0 && ti.CmItemId != ti.CashCmItemId)
                {
                    DbCmItem cmItem = OP.DataStore.ReadCmItemByID((int)OP.CurrentWsRvcId, ti.CmItemId);

                    if (cmItem is null)
                    {
                        return new CommandResult(OpsText.EErrorIds.CMItemNotFound);
                    }

                    DbCurrency cmItemCurrency = OP.DataStore.ReadCurrencyByNum((int)OP.CurrentWsRvcId, cmItem.CurrencyObjNum);

                    if (cmItemCurrency is not null && cmItemCurrency != OP.TransactionState.CurrencyParm.BaseCurrency)
                    {
                        return new CommandResult(OpsText.EErrorIds.NotAllowInForeignCMReceipt);
                    }
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Stamps the payable with the tender's id and name, using the command data's language when
        /// given, and clears AccountNumberModified on card payables.
        /// </summary>
        private void PopulatePayableObjectWithTmed(PayableBase data, DbTenderMedia dtm)
        {
            if (dtm is not null && dtm.TendMedID.Valid)
            {
                data.ConfigurationId = dtm.TendMedID.Value;
                int laid = OP.CurrentLangId;
                if (PaymentCommandData is not null && PaymentCommandData["PaTTLangID"] is not null)
                {
                    laid = (int)PaymentCommandData["PaTTLangID"];
                }
                data.ConfigurationName = dtm.Name.GetText((long)laid);
                if (data is ElectronicCardPaymentBase)
                {
                    (data as ElectronicCardPaymentBase).CardName = dtm.Name.GetText((long)laid);
                    (data as ElectronicCardPaymentBase).AccountNumberModified = false;
                }
            }
        }

        /// <summary>
        /// Fills the payable in order: base, tendered, cash, electronic, personal check, card,
        /// credit/debit and stored value, each for every type the object is; only the tendered step
        /// can fail. The finally block always applies the tender identity, even after a failure or
        /// in minimum configuration.
        /// </summary>
        private CommandResult PopulatePayableObject(PayableBase data, DbTenderMedia dtm)
        {
            CommandResult partialResult = CommandResult.Success;
            if (data is not null)
            {
                try
                {

                    if (!_minimumTenderConfigurationRequested)
                    {
                        PopulatePayableBase(data, dtm);

                        if (data is PayableTenderedBase)
                        {
                            partialResult = PopulatePayableTenderedBase(data as PayableTenderedBase, dtm);

                            if (partialResult.IsFailed)
                            {
                                return partialResult;
                            }
                        }

                        if (data is PayableCash)
                        {
                            PopulatePayableCash(data as PayableCash, dtm);
                        }

                        if (data is ElectronicPaymentBase)
                        {
                            PopulateElectronicPaymentBase(data as ElectronicPaymentBase, dtm);
                        }

                        if (data is PayablePersCheck)
                        {
                            PopulatePayablePersCheck(data as PayablePersCheck, dtm);
                        }

                        if (data is ElectronicCardPaymentBase)
                        {
                            PopulateElectronicCardPaymentBase(data as ElectronicCardPaymentBase, dtm);
                        }

                        if (data is PayableCCDebit)
                        {
                            PopulatePayableCCDebit(data as PayableCCDebit, dtm);
                        }
                        if (data is PayableSVC)
                        {
                            PopulatePayableSVC(data as PayableSVC, dtm);
                        }
                    }
                }
                finally
                {
                    if (dtm is not null && dtm.TendMedID.Valid)
                    {
                        PopulatePayableObjectWithTmed(data, dtm);
                        if (_modStates is not null && data.State >= _modStates.GetNum("DESCENDENT_START") && (!_minimumTenderConfigurationRequested))
                        {
                            // this is done because some modules descend from rest state (CreditDebit Authorizing module)
                            // to complete the payment.
                            data.TempState = data.State;
                            // TempState keeps the module's own state before all three states are
                            // moved back to REQUEST_DATA.
                            int requestDataStateNum = _modStates.GetNum("REQUEST_DATA");
                            data.State = requestDataStateNum;
                            data.NextState = requestDataStateNum;
                            data.PriorState = requestDataStateNum;
                        }
                    }
                }
            }
            return partialResult;
        }

        /// <summary>
        /// The tender is already known for partial or incremental authorizations and for a Cancel
        /// that has a configuration id.
        /// </summary>
        bool AlreadyKnowMyTenderMediaId(PayableCCDebit pccd)
        {
            bool retVal = false;
            if (pccd is not null)
            {
                retVal = PaymentIsAlreadyPopulatedFromPriorAuthorzationOrPayment(pccd);
                retVal |= pccd.ConfigurationId > 0 && pccd.PaymentAction == PaymentActionType.Cancel;
            }
            return retVal;
        }

        bool PaymentIsAlreadyPopulatedFromPriorAuthorzationOrPayment(PayableCCDebit pccd)
        {
            if (pccd is null)
            {
                return false;
            }
            return (pccd.PayCommand == PayableCCDebit.ECommand.PartialAuthorization) || (pccd.PayCommand == PayableCCDebit.ECommand.IncrementalAuthorization);
        }

        /// <summary>
        /// Resolves the tender in this order: a known id, the -99 default card marker, the
        /// command's or current function's object number with a card prefix check when the account
        /// number changed, the default cash tender, then a prefix lookup across all tenders. A
        /// non-normal tender records an error but is still returned.
        /// </summary>
        private DbTenderMedia GetTenderMediaRecord(PayableBase pb)
        {
            DbTenderMedia dtm = null;
            _result = null;

            if (pb is PayableCCDebit)
            {
                PayableCCDebit payableCCDebit = pb as PayableCCDebit;

                if (AlreadyKnowMyTenderMediaId(payableCCDebit))
                {
                    _result = CommandResult.Success;
                    return DS.ReadTenderMediaByID(new DbKey.TendMedID(pb.ConfigurationId));
                }
                else if (payableCCDebit.ConfigurationId == -99)
                {
                    _result = CommandResult.Success;
                    DbTenderMedia defaultCCTMed = DS.ReadTenderMediaByNum((int)new DbKey.TendMedID(OP.CheckSession.RvcParm.ChargeTender.CreditCardTenderObjNum));
                    payableCCDebit.ConfigurationId = 0;

                    if (defaultCCTMed is not null)
                    {
                        payableCCDebit.ConfigurationId = (int)defaultCCTMed.TendMedID;
                        _defaultChargeTenderWasUsed = true;
                    }
                    else
                    {
                        _result = new CommandResult(OpsText.EErrorIds.ChargeTenderDblNotProperlyConfigured);
                        OP.PaymentRouter.AbortPayment(_transNum);
                        return null;
                    }

                    return defaultCCTMed;
                }
            }

            int objn = 0;
            if (InitiatingCommand is not null)
            {
                objn = (int)InitiatingCommand.Number;
            }

            EConfigurationType configType = EConfigurationType.ObjectNumber;

            // A function's configured object number overrides the command's, and the function
            // decides the configuration type.
            if (pb.CurrentFunction is not null)
            {
                if (pb.CurrentFunction.ConfigurationId > 0)
                {
                    objn = pb.CurrentFunction.ConfigurationId;
                }
                configType = pb.CurrentFunction.ConfigurationType;
            }

            if (configType == EConfigurationType.ObjectNumber)
            {
                if (objn > 0)
                {
                    dtm = DS.ReadTenderMediaByNum(objn);

                    if (dtm is null)
                    {
                        _result = new CommandResult(OpsText.EErrorIds.TMedInfoUnavailable);
                    }

                    if (dtm is not null && RequireLookup(pb))
                    {
                        DbTenderMedia match = DoLookup(pb as ElectronicPaymentBase, dtm);

                        // A card whose prefix matches another tender, or none, is refused against
                        // the tender the command named.
                        if (match is null || match.TendMedID != dtm.TendMedID)
                        {
                            _result = new CommandResult(OpsText.EErrorIds.CCCardAliasMismatch);
                            return null;
                        }
                    }
                }
                if (dtm is null && pb is PayableCash)
                {
                    dtm = DS.ReadTenderMediaByNum(CS.GuestCheck.RvcParmDef.ChargeTender.CashTenderObjNum);
                    if (dtm is null)
                    {
                        _result = new CommandResult(OpsText.EErrorIds.CashTenderNotConfigured);
                    }
                }
                if (dtm is null && pb is ElectronicPaymentBase)
                {
                    dtm = DoLookup(pb as ElectronicPaymentBase, dtm);
                }
                if (dtm is not null && dtm.TendMedType != TenderTypes.Normal)
                {
                    _result = new CommandResult(OpsText.EErrorIds.ErrorNoComponentResponse);
                }
            }
            else
            {
                // Only object number configuration is handled; any other type throws.
                throw new NotSupportedException("Configuration Type (" + configType + ") is not supported.");
            }
            // Clearing the flag stops RequireLookup from making ConfigurePayableObject rerun on
            // the next pass.
            if (pb is ElectronicPaymentBase)
            {
                (pb as ElectronicPaymentBase).AccountNumberModified = false;
            }
            return dtm;
        }

        /// <summary>
        /// True only for electronic payables whose account number was changed.
        /// </summary>
        private bool RequireLookup(PayableBase pb)
        {
            return ((pb is ElectronicPaymentBase) && (pb as ElectronicPaymentBase).AccountNumberModified);
        }

        /// <summary>
        /// Matches the card prefix against the given tender only, or against every tender when none
        /// was given. With no match, minimum configuration falls back to the default card tender,
        /// otherwise the card is unknown. A match is also refused when no default card tender is
        /// configured and the payable already names a different tender.
        /// </summary>
        private DbTenderMedia DoLookup(ElectronicPaymentBase epb, DbTenderMedia tenderMedia)
        {
            List<DbTenderMedia> list = new List<DbTenderMedia>();
            if (tenderMedia is not null && (int)tenderMedia.TendMedID > 0)
            {
                list.Add(tenderMedia);
            }
            else
            {
                list = DS.ReadAllTenderMedia();
            }

            DbTenderMedia match = CommonUtils.MatchCcPreamble(epb.AccountNumber, list);

            if (match is null)
            {
                if (_minimumTenderConfigurationRequested)
                {
                    // Default to Credit Card to at least get the missing values
                    match = DS.ReadTenderMediaByNum(CS.GuestCheck.RvcParmDef.ChargeTender.CreditCardTenderObjNum);
                    if (match is null)
                    {
                        epb.ConfigurationId = 0;
                        epb.ConfigurationName = null;
                        _result = new CommandResult(OpsText.EErrorIds.ChargeTenderDblNotProperlyConfigured);
                    }
                    else
                    {
                        OpsLogger.LogAlwaysError("CC Payment: Tender/Media CC Preambles not configured properly. Payment posted to the default CC tender: " + match.Name.GetText((long)OP.CurrentLangId));
                    }
                }
                else
                {
                    epb.ConfigurationId = 0;
                    epb.ConfigurationName = null;
                    _result = new CommandResult(OpsText.EErrorIds.CCUnknownCardAlias);
                }
            }
            else
            {
                if (OP.CheckSession.RvcParm.ChargeTender.CreditCardTenderObjNum == 0
                    && epb.ConfigurationId > 0 && epb.ConfigurationId != match.TendMedID.Value)
                {
                    match = null;
                    epb.ConfigurationId = 0;
                    epb.ConfigurationName = null;
                    _result = new CommandResult(OpsText.EErrorIds.CCUnknownCardAlias);
                }
            }

            return match;
        }

        /// <summary>
        /// Starts from the check's total due and subtracts each active add-on tax the tender
        /// exempts; with 110.00 due and an exempt add-on tax of 10.00 the default is 100.00.
        /// Coupons and checks with nothing due keep the full total.
        /// </summary>
        private decimal GetDefaultPayableAmount(PayableBase pb, DbTenderMedia dtm)
        {
            decimal result;
            result = default(decimal);

            // Check to see if this payment should be using a different payment amount
            result = CS.GuestCheck.TotalDue;

            if (dtm != null && dtm.TaxExempt.AnyBitsSet && dtm.IsTaxExemptCoupon == false && CS.GuestCheck.TotalDue != 0)
            {
                // I now have to find out what taxes are being overridden and enforce it on the check

                for (int i = 0; i < 64; ++i)
                {
                    // Bit i + 1 of the exemption mask pairs with Tax[i] in the check totals.
                    if (dtm.TaxExempt.CheckBit(i + 1) && dtm.TaxExempt.RateIsActive(i + 1) && CS.TaxParm.Taxes.TaxRate[i].IsAddOn)
                    {
                        result -= CS.GuestCheck.CurrentBaseTotals.Tax[i];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the amount, currency and decimal places, then the display currency rate: the
        /// base-to-display rate when stored, otherwise the inverse of the display-to-base rate, so
        /// 0.8 gives 1.25; no rate is set when neither exists or the rate is zero.
        /// </summary>
        private void PopulatePayableBase(PayableBase pb, DbTenderMedia dtm)
        {
            pb.PaymentAmount = GetDefaultPayableAmount(pb, dtm);
            pb.PaymentAmountCurrencyID = (int)OP.CheckSession.CurrencyParm.BaseCurrency.CurrencyID;
            pb.PaymentAmountCurrency = OP.OpsContext.ConvertAmountToForeignCurrency(pb.PaymentAmount);
            pb.DisplayCurrencyDecimalPlaces = OP.CheckSession.CurrencyParm.BaseCurrency.ScaleFactor;
            pb.DisplayCurrencyID = OP.OpsContext.CurrentDisplayedCurrencyID;
            pb.CurrencyNumberDecimals = OP.CheckSession.BaseCurrencyDp;
            // Only do the conversion if the two currency ids are different (and valid).
            if (pb.PaymentAmountCurrencyID != pb.DisplayCurrencyID && pb.DisplayCurrencyID > 0)
            {
                // all numbers have been converted to the Foreign Currency Number of DPs
                //it - all numbers have to be coverted back to base ccy
                pb.DisplayCurrencyDecimalPlaces = (short)OP.OpsContext.CurrentCurrencyDp;
                DbKey.CurrencyID ccyA = new DbKey.CurrencyID(OP.OpsContext.CurrentDisplayedCurrencyID);
                DbKey.CurrencyID ccyB = OP.CheckSession.CurrencyParm.BaseCurrency.CurrencyID;

                DbCurrencyConversion dbConversion = OP.DataStore.ReadCurrencyConversion(ccyB, ccyA);

                if (dbConversion is null)
                {
                    dbConversion = OP.DataStore.ReadCurrencyConversion(ccyA, ccyB);

                    if (dbConversion is not null && dbConversion.Rate != 0)
                    {
                        pb.DisplayCurrencyConversionRate = 1M / dbConversion.Rate;
                    }
                }
                else
                {
                    pb.DisplayCurrencyConversionRate = dbConversion.Rate;
                }
            }
            pb.LanguageId = OP.CurrentLangId;
            try
            {
                // The privilege flags are set between BeginInit and EndInit, and the finally block
                // makes sure EndInit runs.
                pb.BeginInit();
                pb.IsPartyCheckPayment = CS.GuestCheck.TF_PARTY_CHK;
                pb.EmployeeCanVoid = CS.EmplSession.RolePrivileges.AuthDirectVoid;
                pb.EmployeeCanPayPartyCheck = CS.EmplSession.RolePrivileges.TenderPartyChk;
            }
            finally
            {
                pb.EndInit();
            }
        }

        /// <summary>
        /// An amount already entered for a tender that requires one is kept; otherwise a
        /// TenderedAmount passed in the command data, which must be a decimal, overrides the
        /// keyboard amount.
        /// </summary>
        private void PopulateTenderedAmount(PayableTenderedBase ptb, decimal tenderAmount)
        {
            if (ptb.TenderAmountAction == TenderAmountAction.EnterAmountRequired && ptb.TenderedAmount > 0.0M)
            {             
               // skip this popluation to already poulated variables.
               _tmedInfo.OriginallyTenderedAmount = ptb.TenderedAmount;
            }
            else
            {
                if (HashTableContainsProperty("TenderedAmount") == true)
                {
                    tenderAmount = (decimal)_prePopulatedValues["TenderedAmount"];
                }

                _tmedInfo.OriginallyTenderedAmount = tenderAmount;

                ptb.TenderedAmount = tenderAmount;
            }
        }

        /// <summary>
        /// Sets the high-amount lockout, currency and tip links and the tender amount rule from the
        /// tender record, then applies any keyboard or converted amount, and copies total due and
        /// change due from the check.
        /// </summary>
        private CommandResult PopulatePayableTenderedBase(PayableTenderedBase ptb, DbTenderMedia dtm)
        {
            CommandResult result = CommandResult.Success;
            ptb.HighAmountLockoutAction = HaloAction.Message;
            if (!ptb.IsHighAmountLockoutAuthorized)
            {
                ptb.IsHighAmountLockoutAuthorized = CS.EmplSession.RolePrivileges.TenderOverHalo;
            }

            if (dtm is not null)
            {
                ptb.AllowDifferingCurrencies = dtm.AllowUseWCurCnv;
                ptb.MustPayInFull = dtm.MustPayInFull;
                ptb.ReferenceEntryRequired = dtm.RefReqd;
                //if manual service chg entered, block the overtender.
                //This should be in payable base but it could not be since LinkedtoChgTip variable 
                //is math related to change due variable but this does not have.
                ptb.OverTenderNotAllowed = ptb.ChargeTipIsManualServiceCharge = ManualChargedTipIsAleadyEntered();
                if (ptb.ChargeTip == decimal.Zero)
                {
                    ptb.ChargeTip = GetManualChargeTipAmount();
                }
                result = PopulateChargedTipData(ptb, dtm);

                if (result.IsFailed)
                {
                    return result;
                }
                // A required amount wins over assume-paid-in-full, and both over the default of
                // using the check's total due.
                ptb.TenderAmountAction = TenderAmountAction.DefaultToCheckTotalDue;

                if (dtm.AmtReqd)
                {
                    ptb.TenderAmountAction = TenderAmountAction.EnterAmountRequired;
                }
                else if (dtm.AssumePaidInFull)
                {
                    ptb.TenderAmountAction = TenderAmountAction.AssumePaidInFull;
                }

                if (dtm.HaloEnabled)
                {
                    ptb.HighAmountLockoutAmount = (decimal)dtm.Halo;
                    ptb.HighAmountLockoutAmountCurrencyID = 0;
                    ptb.HighAmountLockoutAction = HaloAction.Prompt;
                    ptb.HighAmountLockoutType = dtm.AllowHaloAmountEntry ? HaloType.PromptForUpperLimit : HaloType.LimitedToUpperLimit;
                }
            }

            // Extract the keyboard amount so we can reset default amount
            decimal kAmt = 0;
            if (KeyboardData is not null && KeyboardData.Text is not null && KeyboardData.Text.Length > 0)
            {
                var readCurrencyResult = Utility.ReadCurrencyValue(KeyboardData.Text, OP.OpsContext.CurrentCurrencyDp, ref kAmt, OP.OpsNumberFormatInfo);
                if(readCurrencyResult.IsFailed)
                {
                    kAmt = 0;
                }
            }

            if (CS.LineFlags.TF_CUR_CNV_ACTIVE)
            {
                if (CS.LineFlags.TF_CUR_CONVERTED)
                {
                    // A converted amount replaces the keyboard amount.
                    kAmt = CS.CurrConv.BaseCurrrencyAmount;
                }
                ptb.TenderedAmountCurrencyID = (int)CS.CurrConv.Currency.CurrencyID;
            }
            else
            {
                ptb.TenderedAmountCurrencyID = OP.OpsContext.CurrentDisplayedCurrencyID;
            }

            // A zero amount leaves the tendered amount as the module set it.
            if (kAmt != 0)
            {
                PopulateTenderedAmount(ptb, kAmt);
            }

            ptb.TotalDue = CS.GuestCheck.TotalDue;
            ptb.ChangeDue = CS.GuestCheck.ChangeDue;

            return result;
        }

        private bool HashTableContainsProperty(string propertyName)
        {
            bool bFound = false;

            if ((_prePopulatedValues is not null) && (_prePopulatedValues.Contains(propertyName)))
            {
                bFound = true;
            }

            return bFound;
        }

        /// <summary>
        /// Links the tender to its charged tip service charge unless tender charge tips are
        /// disabled for the revenue center; a missing service charge, or one not marked as a charge
        /// tip, is an error.
        /// </summary>
        private CommandResult PopulateChargedTipData(PayableTenderedBase ptb, DbTenderMedia dtm)
        {
            if (dtm.ChargedTipNumber != 0 && !OP.CheckSession.RvcParm.General.DisableTmedChgTip)
            {
                DbServiceCharge sc = OP.DataStore.ReadServiceChargeByNum(dtm.ChargedTipNumber);

                if (sc is null)
                {
                    return new CommandResult(OpsText.EErrorIds.ChargeTipSetupError);
                }
                if (!sc.ChgTip)
                {
                    return new CommandResult(OpsText.EErrorIds.ChargeTipNotNumbered);
                }

                ptb.LinkedToChargedTip = true;
                ptb.PromptForChargedTip = !OP.CheckSession.RvcParm.General.NoPromptChargedTip;
                ptb.ChargedTipLessThanPayment = dtm.TipLessThanPayment;
                ptb.ChargeTipHalo = sc.Halo;
            }
            return CommandResult.Success;
        }

        private void PopulatePayableCash(PayableCash pc, DbTenderMedia dtm)
        {

        }

        /// <summary>
        /// Copies the tender's account number masking setting.
        /// </summary>
        private void PopulateElectronicPaymentBase(ElectronicPaymentBase epb, DbTenderMedia dtm)
        {
            if (dtm is not null)
            {
                epb.MaskAccountNumber = dtm.MaskAcctNum;
            }
        }

        private void PopulatePayablePersCheck(PayablePersCheck ppc, DbTenderMedia dtm)
        {

        }

        /// <summary>
        /// The base amount is the payment less tip, or the tendered amount less tip for a partial
        /// payment: 50.00 due, 30.00 tendered and a 5.00 tip give 25.00. Values passed in the
        /// command data win over tender defaults for the tip checks.
        /// </summary>
        private void PopulateElectronicCardPaymentBase(ElectronicCardPaymentBase ecpb, DbTenderMedia dtm)
        {
            ecpb.BaseAmount = ecpb.PaymentAmount - ecpb.TipAmount;

            if (ecpb.MustPayInFull == false && ecpb.TenderedAmount > 0.0M)
            {
                ecpb.BaseAmount = ecpb.TenderedAmount - ecpb.TipAmount;
            }

            if (ecpb.MSRData is null)
            {
                ecpb.IsMagCardDataEncryptedData = OP.TransactionState.UwsDef.TurnMSREncryptionOn;
            }
            if (dtm is not null)
            {
                ecpb.CheckExpirationDate = dtm.ChkExpDate;
                ecpb.CheckTipLessThanPayment = dtm.TipLessThanPayment;

                if (!HashTableContainsProperty("CheckTipAmountZero"))
                {
                    ecpb.CheckTipAmountZero = dtm.ChgTipReqd;
                }
                if (!HashTableContainsProperty("PromptForChargeTip"))
                {
                    ecpb.PromptForChargeTip = !CS.RvcParm.General.NoPromptChargedTip && !ManualChargedTipIsAleadyEntered();
                }
                ecpb.CheckMod10Checksum = dtm.Mod10Chksum;
                // Only a requested voucher print can be inhibited, by the tender's setting or by
                // the quick pay limit.
                if (ecpb.VoucherPrintStatus == VoucherStatus.VoucherPrintRequested)
                {
                    ecpb.VoucherPrintStatus = dtm.NoCaVoucher ? VoucherStatus.VoucherPrintInhibited : VoucherStatus.VoucherPrintRequested;
                }
                ecpb.FloorLimit = dtm.BaseFloor;
                ecpb.FloorLimitOffline = dtm.OfflineLimit;
                ecpb.CardName = dtm.Name.GetText((long)OP.GuestCheckAndCustomerDisplayLangId);
                ecpb.InitialAuthorizationAmount = dtm.InitialAuth;

                if (ecpb.VoucherPrintStatus != VoucherStatus.VoucherPrintInhibited && dtm.AllowQuickpay == true && CS.RvcParm.Credit.QuickpayNoVoucher == true && dtm.QuickServiceLimit > ecpb.BaseAmount)
                {
                    ecpb.VoucherPrintStatus = VoucherStatus.VoucherPrintInhibited;
                }

                if (CS.RvcParm.Credit.NoChgTipEst == false && dtm.EstimatedTip > 0.0M && dtm.ChgTipReqd == false && ecpb.TipAmount == 0.0M)
                {
                    // An estimated tip is added only when none was entered and none is required: a
                    // base of 100 and an estimate of 0.15 give 15.
                    ecpb.TipAmount = (ecpb.BaseAmount * dtm.EstimatedTip);
                    ecpb.TipAmountWasEstimated = true;
                }
            }

            // With MSR encryption on, expiration date and check digit tests are switched off after
            // the tender's settings.
            if (OP.TransactionState.UwsDef.TurnMSREncryptionOn)
            {
                ecpb.CheckExpirationDate = false;
                ecpb.CheckMod10Checksum = false;
            }
        }

        /// <summary>
        /// When AuthReversalEnabled is set, the card details come from the existing authorization
        /// voucher on the check and the flag is cleared, so this happens once. The method then sets
        /// amounts, AVS and CVV options, quick pay, and check and workstation details.
        /// </summary>
        private void PopulatePayableCCDebit(PayableCCDebit pccd, DbTenderMedia dtm)
        {
            if (OP.AuthReversalEnabled)
            {
                PaymentVoucherData voucherData = null;
                PayableBase pb = null;
                DbExtensibilityDataDetail voucherPosted = null;
                if (CreditAuthorizationUtilities.GetCreditAuthorizationOnCheck(OP, CS, false, out voucherData, out pb, out voucherPosted, true, true).IsSuccess)
                {
                    ElectronicCardPaymentBase ecb = pccd;
                    if (pb is not null && voucherData is not null)
                    {
                        _tmedInfo.TmedDef = DS.ReadTenderMediaByID(new DbKey.TendMedID(voucherData.TenderMediaId));
                        pccd.ConfigurationId = voucherData.TenderMediaId;
                        ecb.ConfigurationName = voucherData.CardName;
                        pccd.CardAlias = voucherData.CardAlias;
                        pb.ConfigurationName = voucherData.CardName;
                        pccd.AccountNumberMasked = voucherData.MaskedCardNumber; 
                        pccd.ProviderToken = voucherData.ProviderToken;
                        pccd.TenderedAmount = voucherData.AuthAmount;
                        pccd.AuthorizationCode = voucherData.AuthCode;
                        // The invoice number is the first entry of the voucher's driver data.
                        pccd.InvoiceNumber = voucherData.DriverData[0];
                        pccd.HasExistingAuth = true;
                    }
                }
                else
                {
                    pccd.HasExistingAuth = false;
                }
                OP.AuthReversalEnabled = false;

            }


            // Base amount excludes tip and cash back: 60.00 with a 5.00 tip and 10.00 cash back
            // gives 45.00.
            pccd.BaseAmount = pccd.PaymentAmount - pccd.TipAmount - pccd.CashBackAmount;
            pccd.NumberOfCaOfflineAuths = OP.NumberOfCaOfflineAuths;
            pccd.DisplayGuestNameLookup = false;
            pccd.DisplayPhoneNumberLookup = false;

            if (pccd.MustPayInFull == false && pccd.TenderedAmount > 0.0M)
            {
                pccd.BaseAmount = pccd.TenderedAmount - pccd.TipAmount - pccd.CashBackAmount;
            }
            if (dtm is not null)
            {
                pccd.RequireIssueNumber = dtm.PrmptForIssueNum;
                pccd.RequireStartDate = dtm.PrmptForStartDate;

                // Configurable properties
                pccd.AllowPartialAuthorization = dtm.AllowPartialAuthorization;

                pccd.AvsRequiresFullAddress = dtm.AvsIsFullAddress;

                ConfigureAvsCvv(dtm, pccd);

                if (pccd.VoucherPrintStatus != VoucherStatus.VoucherPrintInhibited && dtm.AllowQuickpay == true && CS.RvcParm.Credit.QuickpayNoVoucher == true && pccd.PayCommand != PayableCCDebit.ECommand.VoidTransaction && dtm.QuickServiceLimit > pccd.BaseAmount)
                {
                    pccd.VoucherPrintStatus = VoucherStatus.VoucherPrintInhibited;
                }
            }
            if (OP.OpsContext is not null)
            {
                // Check details are filled only when a check number exists; workstation ids are
                // always set.
                if (OP.OpsContext.CheckNumber != 0)
                {
                    pccd.CashierID = OP.OpsContext.TransEmployeeNumber.ToString();
                    pccd.CheckNumber = OP.OpsContext.CheckNumber.ToString();
                    pccd.CheckSubtotal = OP.OpsContext.GetCheckSubtotalAsDecimal();
                    pccd.CheckTax = OP.OpsContext.GetCheckTaxAsDecimal();
                    pccd.EmployeeID = OP.OpsContext.TransEmployeeNumber.ToString();
                    pccd.GuestCount = OP.OpsContext.CheckGuestCount;
                    pccd.TableNumber = OP.OpsContext.CheckTableNumber.ToString();
                    pccd.ProductDescriptors = GetProductDescriptors();
                    pccd.RevenueCenterID = (long)OP.OpsContext.RvcID;
                    pccd.EmployeeName = OP.OpsContext.TransEmployeeCheckName;
                }
                pccd.WorkstationNumber = (long)OP.OpsContext.WorkstationNumber;
                pccd.WorkstationId = (long)OP.OpsContext.WorkstationID;
            }
        }

        /// <summary>
        /// Each flag picks manual or swipe, and both together pick All; whenever CVV is configured,
        /// the response starts as the cast value -1.
        /// </summary>
        private void ConfigureAvsCvv(DbTenderMedia dtm, PayableCCDebit pccd)
        {
            if (dtm.AvsOnManualEntry)
            {
                pccd.AvsConfiguration = PayableCCDebit.AddressVerificationConfigurationState.AvsManual;
            }
            if (dtm.AvsOnAutoSwipe)
            {
                pccd.AvsConfiguration = PayableCCDebit.AddressVerificationConfigurationState.AvsSwipe;
            }
            if (dtm.AvsOnManualEntry && dtm.AvsOnAutoSwipe)
            {
                pccd.AvsConfiguration = PayableCCDebit.AddressVerificationConfigurationState.AvsAll;
            }
            if (dtm.CvvOnManualEntry)
            {
                pccd.CVVConfiguration = PayableCCDebit.CVVConfigurationState.CvvManual;
            }
            if (dtm.CvvOnAutoSwipe)
            {
                pccd.CVVConfiguration = PayableCCDebit.CVVConfigurationState.CvvSwipe;
            }
            if (dtm.CvvOnManualEntry && dtm.CvvOnAutoSwipe)
            {
                pccd.CVVConfiguration = PayableCCDebit.CVVConfigurationState.CvvAll;
            }
            if (pccd.CVVConfiguration != PayableCCDebit.CVVConfigurationState.CvvNothing)
            {
                pccd.CVVResponse = (PayableCCDebit.ECVVResponse)(-1);
            }
        }

        /// <summary>
        /// Lists every menu item on the check with its count, name, total and object number.
        /// </summary>
        private AbbreviatedCheckItemDescriptors GetProductDescriptors()
        {
            AbbreviatedCheckItemDescriptors descriptors = new AbbreviatedCheckItemDescriptors();
            foreach (Elmetor.PosCore.Extensibility.Ops.CheckDetailItem detail in OP.OpsContext.CheckDetail)
            {
                if (detail is MenuItemDetail)
                {
                    MenuItemDetail menuItemDetail = detail as MenuItemDetail;
                    descriptors.AddCheckItems(menuItemDetail.SalesCount, menuItemDetail.Name, menuItemDetail.Total, menuItemDetail.MiObjNum);
                }
            }
            return descriptors;
        }

        private void PopulatePayableSVC(PayableSVC psvc, DbTenderMedia dtm)
        {
        }



        /// <summary>
        /// If there have been any credit card authorizations or preauthorizations for this payment,
        /// the payment must be completed before any service charges are added; otherwise,
        /// the key the gratuity was entered on will have to be restaged which is not a
        /// simple operation and results in the entire gratuity being lost.
        /// </summary>
        /// <returns>true if there is a conflict, false if there is no conflict.</returns>
        private bool AnyAuthorizationsAddedAfterSvcChgTip()
        {
            bool bConflict = false;

            // Without a pending card requirement there is no conflict to check.
            if (false == CS.TF_CC_REQUIRED)
            {
                return bConflict;
            }
            /// The Following code fetches a charge tip first in the check followed by the vouchers and compare if any vouchers are available after the charge
            /// in the check. This patten is followed to ensure we have get the correct service.
            DbServiceChargeDetail chargeTip = GetManuallyEnteredChargeTip();
            if (chargeTip is null)
            {
                // With no manual charge tip left, the card requirement is cleared as well.
                CS.TF_CC_REQUIRED = false;
                return bConflict;
            }
            Dictionary<DbExtensibilityDataDetail, PaymentVoucherData> vouchers = CreditAuthorizationUtilities.GetVouchersFromDetail(CS.GuestCheck);
            if (vouchers.Any())
            {
                List<CheckDetailItem> currentRoundParents = CS.GuestCheck.Detail.GetCurrentRoundParentList().ToList();
                // There is a conflict when any voucher comes after the charge tip in the current
                // round; a voucher outside the round has index -1 and never counts.
                bConflict = vouchers.Keys.Where(voucherItem => currentRoundParents.IndexOf(voucherItem) > currentRoundParents.IndexOf(chargeTip)).FirstOrDefault() != null;
            }
            return bConflict;
        }


        
        /// <summary>
        /// Only checks with menu item detail are treated as memo checks; a filtered check gets a
        /// memo guest count, otherwise the seat filter is cleared and every cover count is reset to
        /// the primary check's manual covers.
        /// </summary>
        private void SetGuestCountAndTotalsForNextMemoCheck() 
        {
            if (CS.GuestCheck.Detail.Items.Any(x => x.GetType() == typeof(DbMenuItemDetail))) // only when tendering for memo checks
            {
                CS.CalculateTotals();
                if (CS.GuestCheck.FilteringActive)
                {
                    Utility.SetMemoCheckGuestCount(CS);
                }
                else
                {
                    CS.GuestCheck.ResetSeatFilter();
                    CS.GuestCheck.Covers = CS.GuestCheck.ManualCovers = CS.GuestCheck.CurrentBaseTotals.GuestCount = CS.GuestCheck.OriginalCheckCoverCount = CS.GuestCheck.TempPrimaryCheckManualCovers;
                    CS.GuestCheck.IsMemoSplit = false;
                }
            }
        }

        #endregion Private Methods
    }
}
