/*
 * Runs one cash-management paid-in or paid-out operation on a receptacle, and supplies the
 * class-selection and state-validation helpers it uses. PayInPayOut leads the operator through a
 * fixed chain of steps: receptacle, class, vendor or account and invoice data, amount, template
 * min/max checks, reason and reference. Each step returns a CommandResult, and the first failure
 * or cancel ends the operation before anything is written. After a successful posting through
 * SendFundsChangeToCmService it opens the drawer, prints chits, journals the action and can re-run
 * the cash-pull threshold check against the class amount read before posting. GetCmClassToUse
 * narrows the available classes through a series of optional filters before the user picks one,
 * and the two virtual validators are hooks that subclasses can override.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Printing;

using Elmetor.Ops.Hardware;
using Elmetor.Ops.State;
using Elmetor.LES.EGateway;

namespace Elmetor.Ops.CashManagement
{
    internal abstract partial class BaseReceptacle
    {
        /// <summary>
        /// transType selects paid-in or paid-out and item or cash-bag behaviour throughout. The
        /// journal, action and chit ids are only used for journaling, the last-action text and
        /// printing. The result is the first failed step's result; otherwise it is the posting
        /// result, or the post-posting cash-pull check's result when notification at transaction
        /// close is configured.
        /// </summary>
        internal CommandResult PayInPayOut(Elmetor.CashManagement.CMTransactionType transType, EJournalIds journalId, JournalType journalType, OpsText.EActionIds actionId, EPrintingIds chitTitleId)
        {
            CMLogger.BufferDumpsLog(() => nameof(BaseReceptacle) + "." + nameof(PayInPayOut) + "()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - {0}: {1}; {2}: {3}; {4}: {5}; {6}: {7}; {8}: {9}",
                nameof(transType), transType, nameof(journalId), journalId, nameof(journalType), journalType, nameof(actionId), actionId, nameof(chitTitleId), chitTitleId));

            CMLogger.GeneralLog(() => "Get list of open receptacle sessions for selection");
            // A failed pending-request check for this receptacle type ends the operation before
            // the user is prompted for anything.
            CommandResult result = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
            if (result.IsFailed)
                return result;

            PaidInPaidOutData paidInOutData = new PaidInPaidOutData();
            // Baseline cash-pull amount for the chosen class, captured before posting. It stays 0
            // unless notification at transaction close is on and both the receptacle and the class
            // are found in the cash pull balances. It is passed to the second PayInCashPullChecks
            // call.
            decimal preCashPullClassAmount = 0;

            Elmetor.CashManagement.CGwReceptacleDetail destinationDetail = null;

            // destinationDetail is filled by reference. The same receptacle is the destination for
            // pay-ins and the source for pay-outs.
            result = GetOpenReceptacleSelection(ref destinationDetail, true);
            if (result.IsFailed)
                return result;

            // The third argument is the inverse of CashPullNotificationAtTransactionClose. When
            // notification is deferred to transaction close, this early check runs with
            // checkAllThresholdLevels false, and the full check runs after posting instead. No
            // amount has been entered yet, so the amount seen here is whatever paidInOutData
            // starts with.
            result = PayInCashPullChecks(transType, destinationDetail, !mOP.TransactionState.RvcParm.CmParameter.CashPullNotificationAtTransactionClose, paidInOutData, 0);
            if (result.IsFailed)
                return result;

            // For a physical device, the chosen receptacle must also exist in the local data store
            // for mOP.CurrentWsRvcId. If the read returns null, the operation stops with
            // mNoneAvailableErrorId.
            if (mIsPhysicalDevice && mDS.ReadCmReceptacleByID((int)mOP.CurrentWsRvcId,
                                            new CmReceptacleID(destinationDetail.mReceptacleID)) == null)
            {
                return new CommandResult(mNoneAvailableErrorId);
            }

            // counted is true only for the two item types. It is passed to GetCmClassToUse as
            // currencyClassesOnly, so cash-bag types are offered every class unless the
            // destination is a pouch or an envelope.
            bool counted = false;
            if (transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidInItem ||
                transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutItem)
                counted = true;

            CMLogger.GeneralLog(() => "Getting list of classes for selection");
            ClassSelectionParameters classOptions = new ClassSelectionParameters();
            classOptions.DestinationReceptacle = destinationDetail;
            // For pay-outs the receptacle is also the source. Class choice is then limited to
            // classes with a positive balance there, and the template exclusions are applied both
            // as source and as destination.
            if (transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutItem ||
                transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutCashBag)
            {
                classOptions.SourceReceptacle = destinationDetail;
                classOptions.FilterOnSourceContents = true;
            }

            result = GetCmClassToUse(out paidInOutData.CmClass, counted, false, classOptions);
            if (result.IsFailed)
                return result;

            // Vendor or account, invoice data, template checks and the reason are collected only
            // for item transactions. Cash-bag transactions go from amount entry straight to the
            // reference.
            if (transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidInItem ||
                transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutItem)
            {
                CMLogger.GeneralLog(() => "Getting additional information for Paid In / Paid Out");
                // Get Account and/or Vendor based on RVC config
                result = GetVendorAndOrAccount(transType, ref paidInOutData.Account, ref paidInOutData.Vendor, out paidInOutData.VendorReference);
                if (result.IsFailed)
                    return result;

                if (transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutItem)
                {
                    // Invoice prompts appear only when a vendor was chosen and it requires invoice
                    // data; a null vendor counts as not required. Cancelling any of the three
                    // prompts returns Cancelled, and nothing is posted.
                    if (paidInOutData.Vendor?.InvoiceDataRequired ?? false)
                    {
                        if (!(mOP.GetStringFromUser(OpParameters.TitleId, EPromptsIds.Invoice_Number, true, out paidInOutData.InvoiceNumber)))
                            return CommandResult.Cancelled;

                        if (!(mOP.GetStringFromUser(OpParameters.TitleId, EPromptsIds.Invoice_Description, false, out paidInOutData.InvoiceDescription)))
                            return CommandResult.Cancelled;

                        if (!(mOP.GetDateFromUser(OpParameters.TitleId, EPromptsIds.Invoice_Date, DateTime.Now, out paidInOutData.InvoiceDateLocal)))
                            return CommandResult.Cancelled;

                        // The UTC value is what the transfer posts as mInvoiceDate. The local
                        // value stays in paidInOutData for printing and journaling.
                        paidInOutData.InvoiceDateUtc = paidInOutData.InvoiceDateLocal.ToUniversalTime();
                    }
                }
            }
            // For pay-outs this becomes the current class balance and caps the amount. For pay-ins
            // it stays 0 until it is read again for the till min/max check.
            decimal balance = 0;
            if (transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutItem ||
                transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutCashBag)
            {
                CMLogger.GeneralLog(() => "Getting current receptacle session balance for selected class");
                result = ReceptacleHelper.GetReceptacleBalance(this.mReceptacleType, OpParameters.ServerBankOfflineSupported, destinationDetail.mGuid, paidInOutData.CmClass.CmItemID, mOP, ref balance);
                if (result.IsFailed)
                    return result;

                // A pay-out needs a positive balance in the chosen class, so a balance of zero or
                // below is rejected before the amount prompt.
                if (balance <= 0m)
                    return new CommandResult(EErrorIds.CmPaidOut_None_For_Selected_cm_class);
            }

            // Scans cash pull balances for the destination receptacle, then that receptacle's
            // class entries for the chosen class. The inner break stops at the first matching
            // class. The outer break stops after the first matching receptacle, whether or not the
            // class was found, leaving preCashPullClassAmount at 0 in that case.
            if (mOP.CheckSession.RvcParm.CmParameter.CashPullNotificationAtTransactionClose)
            {
                List<CashPullBalance> cashPullBalances = new List<CashPullBalance>();
                ReceptacleHelper.GetCashPullBalances(mOP, cashPullBalances);
                foreach (CashPullBalance cashPullBalance in cashPullBalances)
                {
                    if (cashPullBalance.ReceptacleID == destinationDetail.mReceptacleID)
                    {
                        foreach (ClassCashPullBalance classCashPull in cashPullBalance.ClassCashPulls)
                        {
                            if (paidInOutData.CmClass.CmItemID == classCashPull.ClassID)
                            {
                                preCashPullClassAmount = classCashPull.CashPullAmount;
                                break;
                            }
                        }
                        break;
                    }
                }
            }

            // Get the amount from the user
            CMLogger.GeneralLog(() => "Getting class amount from user");
            // paidOutType covers both the item and cash-bag pay-out types and drives both the
            // amount ceiling and the error id.
            bool paidOutType = transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutItem
                                || transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutCashBag;
            // Pay-outs are capped by the balance read above; for example, a balance of 150.00
            // allows at most 150.00. Pay-ins use the fixed ceiling 9999999.99.
            decimal amountLimit = paidOutType ? balance : 9999999.99m;
            EErrorIds invalidAmountErrorId = paidOutType ? EErrorIds.Invalid_Paid_Out_Amount : EErrorIds.InvalidCmAmount;
            result = mOP.GetAmountFromUser(OpParameters.TitleId, amountLimit, false, invalidAmountErrorId,
                                            ref paidInOutData.Amount, paidInOutData.CmClass.GetName().ToString(), paidInOutData.CmClass);
            if (result.IsFailed)
                return result;

            // The same name is reused for the log line, the min/max error messages, the chit and
            // the last-action text.
            ITranslatableString destinationName = ReceptacleHelper.GetReceptacleName(destinationDetail, mOP, false, false);
            CMLogger.LightLog(() => $"Pay In {paidInOutData.Amount} to {destinationName.GetString(mOP.CurrentLangId)}");

            if (transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidInItem ||
                transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutItem)
            {
                CMLogger.GeneralLog(() => "Performing receptacle session min / max value checks if required");
                DbCmReceptacleTemplate template;

                result = ReceptacleHelper.GetTemplate(destinationDetail, mOP, mNoneAvailableErrorId, out template);
                if (result.IsFailed)
                    return result;

                // Template min/max checks run only when the receptacle type is a till; the reason
                // prompt below runs for every item transaction.
                if (destinationDetail.mReceptacleType == (int)Elmetor.CashManagement.CMReceptacleType.CMReceptacleType_Till)
                {
                    if (template.TemplateClasses.Count >= 0 ||
                        ReceptacleHelper.GetCashCmClassId(mOP) == paidInOutData.CmClass.CmItemID)
                    {
                        if (transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutItem)
                        {
                            // A pay-out is checked against the balance left after removal. For
                            // example, a balance of 150 with an amount of 40 checks 110 against
                            // the template limits for that class.
                            result = CheckTemplateMinMax(destinationDetail.mReceptacleType, template, paidInOutData.CmClass.CmItemID, balance - paidInOutData.Amount, EErrorIds.CmReceptacle_Removing_Too_Much, EErrorIds.CmReceptacle_Adding_Too_Much, destinationName);
                            if (result.IsFailed)
                                return result;
                        }
                        else if (transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidInItem)
                        {
                            // Pay-ins read the balance here because the earlier read happens only
                            // for pay-outs. The projected value is balance plus amount; for
                            // example, 200 + 50 checks 250 against the template.
                            result = ReceptacleHelper.GetReceptacleBalance(this.mReceptacleType, OpParameters.ServerBankOfflineSupported, destinationDetail.mGuid, paidInOutData.CmClass.CmItemID, mOP, ref balance);
                            if (result.IsFailed)
                                return result;

                            result = CheckTemplateMinMax(destinationDetail.mReceptacleType, template, paidInOutData.CmClass.CmItemID, balance + paidInOutData.Amount, EErrorIds.CmReceptacle_Removing_Too_Much, EErrorIds.CmReceptacle_Adding_Too_Much, destinationName);
                            if (result.IsFailed)
                                return result;
                        }
                    }
                }
                // Whether a reason is mandatory, and which descriptor list is offered, both follow
                // paid-in versus paid-out in the revenue center parameters.
                bool reasonRequired = transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidInItem ? mOP.TransactionState.RvcParm.CmParameter.RequireReasonOnPaidIn :
                                                                                                             mOP.TransactionState.RvcParm.CmParameter.RequireReasonOnPaidOut;
                Descriptors type = transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidInItem ? mOP.TransactionState.RvcDesc.PayIn : mOP.TransactionState.RvcDesc.PayOut;
                result = CashManagementUIHelper.GetCashManagementReasonId(mOP, OpParameters.TitleId, type, reasonRequired, out paidInOutData.Reason);
                if (result.IsFailed)
                    return result;
            }

            // Get Transaction Reference
            CMLogger.GeneralLog(() => "Getting reference from user");
            // The reference is optional unless a chosen vendor requires it. When no vendor was
            // chosen it is always optional.
            bool refOptional = !(paidInOutData.Vendor?.ReferenceRequired ?? false);
            bool canOverride = true;
            result = GetReferenceEntry(OpParameters.TitleId, OpParameters.TitleId, Elmetor.CashManagement.CMExtensibleReferenceType.None, out paidInOutData.Reference, refOptional, out canOverride);
            if (result.IsFailed)
                return result;

            CMLogger.GeneralLog(() => "Updating database with Pay In / Pay Out value");
            // Posting happens only after every prompt and check has passed. If the write fails,
            // the method returns before any drawer, printing or journal step, so those side
            // effects follow only a successful posting.
            Elmetor.CashManagement.CGwICMTransactionDetail detail = ReceptacleHelper.GetNewTransactionDetail(destinationDetail, transType, mOP);
            result = SendFundsChangeToCmService(transType, detail, paidInOutData.CmClass.CmItemID, paidInOutData);
            if (result.IsFailed)
                return result;

            // These fields are filled after posting because only printing and the journal read
            // them.
            paidInOutData.ChitNamePrintingId = chitTitleId;
            paidInOutData.Employee = mOP.TransactionState.EmployeeSession.Employee;
            paidInOutData.ReceptacleName = destinationName;
            paidInOutData.SessionId = destinationDetail.mSessionID;

            ReceptacleHelper.AssignEmployeeToTillIfNotAlreadyAssigned(mOP, destinationDetail);

            // Drawer number 0 means no drawer is linked to the receptacle, so none is opened, but
            // 0 is still stored for the chit and journal.
            int drawerNumber = ReceptacleHelper.GetDrawerNumber(mOP, destinationDetail.mGuid);
            paidInOutData.DrawerNumber = drawerNumber;
            if (drawerNumber != 0)
                CashDrawers.OpenCashDrawer(mOP, drawerNumber);

            // The number of chits comes from the revenue center parameter. A count of 0 or below
            // makes the loop print nothing.
            int chitsToPrint = mOP.TransactionState.RvcParm.CmParameter.PaidInPaidOutChitCount;

            // Get currency values
            ReceptacleHelper.GetCurrencyDetailsFromClass(mOP, paidInOutData.CmClass, out paidInOutData.CurrencyDecimalPlaces, out paidInOutData.CurrencySymbol,
                                                            out paidInOutData.CurrencyTrailingSymbol, out paidInOutData.CurrencyUseThousandsChar);

            // Each copy is printed from paidInOutData, so the currency fields filled just above
            // must be set before this loop.
            for (int i = 1; i <= chitsToPrint; i++)
            {
                PaidInPaidOutPrinting.Print(mOP.CheckSession, paidInOutData);
            }

            // The journal entry is written after printing, using the caller's journal id and type.
            mOP.Journal.LogICMPaidInOut(paidInOutData, journalId, journalType);

            // The last action pairs the caller's action id with the amount formatted as currency
            // and the receptacle name.
            mOP.LastAction = new State.Action(mOP.Text, actionId, mOP.CurrencyToString(paidInOutData.Amount), destinationName);
            CMLogger.LightLog(() => $"{actionId.ToString()} successful");

            // The second cash-pull check runs after posting, with checkAllThresholdLevels true and
            // the pre-posting class amount as the baseline. Whatever it returns is what the caller
            // receives, although posting, printing and journaling have already happened.
            if (mOP.TransactionState.RvcParm.CmParameter.CashPullNotificationAtTransactionClose)
                result = PayInCashPullChecks(transType, destinationDetail, true, paidInOutData, preCashPullClassAmount);

            return result;
        }

        /// <summary>
        /// Checks the cash-pull threshold only for a paid-in item when
        /// mNotifyCashPullThresholdLevels is set; every other case returns Success without
        /// checking. The single receptacle is wrapped in a list because
        /// CheckCashPullThresholdLevels takes a list.
        /// </summary>
        private CommandResult PayInCashPullChecks(Elmetor.CashManagement.CMTransactionType transType, Elmetor.CashManagement.CGwReceptacleDetail receptacleDetail,
                                                    bool checkAllThresholdLevels, PaidInPaidOutData paidInOutData, decimal prePaidInCashPullAmount)
        {
            CMLogger.BufferDumpsLog(() => nameof(BaseReceptacle) + "." + nameof(PayInCashPullChecks) + "()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - {0}: {1}; {2}: {3}; {4}: {5}; {6}:{7}; {8}: {9}",
                nameof(transType), transType, nameof(receptacleDetail), receptacleDetail, nameof(checkAllThresholdLevels), checkAllThresholdLevels, nameof(paidInOutData), paidInOutData, nameof(prePaidInCashPullAmount), prePaidInCashPullAmount));

            CommandResult result = CommandResult.Success;

            if (transType == Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidInItem &&
                    mNotifyCashPullThresholdLevels)
            {
                CMLogger.GeneralLog(() => "Performing cash pull checks for Paid In");
                IList<Elmetor.CashManagement.CGwReceptacleDetail> receptacles = new List<Elmetor.CashManagement.CGwReceptacleDetail>
                {
                    receptacleDetail
                };

                // if class is available validate cash pull.
                long cmItemID = 0;
                // Before a class has been chosen, as in the early call from PayInPayOut, CmClass
                // may be null and the class id passed stays 0.
                if (paidInOutData.CmClass != null)
                {
                    cmItemID = paidInOutData.CmClass.CmItemID;
                }
                result = CheckCashPullThresholdLevels(receptacles, checkAllThresholdLevels, paidInOutData.Amount, cmItemID, prePaidInCashPullAmount);
            }
            return result;
        }

        /// <summary>
        /// Builds an ICMTransfer request from the prepared transaction detail, then writes it
        /// either locally or to the cash-management service. Both pay-out types post a negative
        /// amount; for example, paying out 40 posts -40, and the foreign amount is set to the same
        /// signed value.
        /// </summary>
        protected CommandResult SendFundsChangeToCmService(Elmetor.CashManagement.CMTransactionType transType, Elmetor.CashManagement.CGwICMTransactionDetail transactionDetail, CmItemID cmItemId, PaidInPaidOutData paidInOutData)
        {
            CMLogger.BufferDumpsLog(() => nameof(BaseReceptacle) + "." + nameof(SendFundsChangeToCmService) + "()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - {0}: {1}; {2}: {3}; {4}: {5}; {6}: {7}",
                nameof(transType), transType, nameof(transactionDetail), transactionDetail, nameof(cmItemId), cmItemId, nameof(paidInOutData), paidInOutData));

            decimal amount = paidInOutData.Amount;
            if (transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutCashBag ||
                transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutItem)
            {
                amount = -amount;
            }

            Elmetor.CashManagement.CGwICMTransferReq transferRequest = new Elmetor.CashManagement.CGwICMTransferReq();
            transferRequest.mDetail = transactionDetail;
            transferRequest.mDetail.mAmount = amount;
            transferRequest.mDetail.mForeignAmount = transferRequest.mDetail.mAmount;
            transferRequest.mDetail.mClassId = cmItemId;
            // mAffectsCashPull is set after mClassId because the helper receives the detail with
            // its class id already filled.
            transferRequest.mDetail.mAffectsCashPull = ReceptacleHelper.AffectsCashPull(mOP, transferRequest.mDetail.mClassId, transferRequest.mDetail);
            transferRequest.mDetail.mReasonId = paidInOutData.Reason.DescID;
            // A missing account or vendor posts id 0 and a null name. Names are taken in the
            // default language, not the operator's current language.
            transferRequest.mDetail.mAccountId = paidInOutData.Account == null ? 0 : paidInOutData.Account.CmAccountID.Value;
            transferRequest.mDetail.mVendorId = paidInOutData.Vendor == null ? 0 : paidInOutData.Vendor.CmVendorID.Value;
            transferRequest.mDetail.mAccountName = paidInOutData.Account == null ? null : paidInOutData.Account.Name.GetString(mOP.TransactionState.Languages.DefaultLangID);
            transferRequest.mDetail.mVendorName = paidInOutData.Vendor == null ? null : paidInOutData.Vendor.Name.GetString(mOP.TransactionState.Languages.DefaultLangID);

            // The reference is copied only for item types. The invoice fields are always copied
            // and keep whatever values paidInOutData holds when no invoice was prompted.
            if (transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidInItem ||
                transType == global::Elmetor.CashManagement.CMTransactionType.CMTransactionType_ICMPaidOutItem)
            {
                transferRequest.mDetail.mReference = paidInOutData.Reference;
            }

            transferRequest.mDetail.mStringInvoiceNumber = paidInOutData.InvoiceNumber;
            transferRequest.mDetail.mInvoiceDate = paidInOutData.InvoiceDateUtc;
            transferRequest.mDetail.mDescription = paidInOutData.InvoiceDescription;

            // The response object is passed together with its return code by reference, so the
            // write helper can set the code.
            TotalsPosting.CGwRsp response = new TotalsPosting.CGwRsp();
            return ReceptacleHelper.WriteToLocalOrCmServiceDatabase(mOP, mReceptacleType, EMsgTypes.ICMTransfer, transferRequest, response, ref response.mReturnCode);
        }

        /// <summary>
        /// cmClass is set to null first and stays null on every failure path. The filters run in a
        /// fixed order: source checks, count detail, filtered list, par levels, source balances,
        /// then source and destination exclusions. Each filter narrows the list left by the one
        /// before.
        /// </summary>
        protected CommandResult GetCmClassToUse(out DbCmItem cmClass, bool currencyClassesOnly, bool showListWhenSingleCmClass, ClassSelectionParameters classOptions)
        {
            CMLogger.BufferDumpsLog(() => nameof(BaseReceptacle) + "." + nameof(GetCmClassToUse) + "()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - {0}: {1}; {2}: {3}; {4}: {5}",
                nameof(currencyClassesOnly), currencyClassesOnly, nameof(showListWhenSingleCmClass), showListWhenSingleCmClass, nameof(classOptions), classOptions));

            cmClass = null;
            CommandResult retVal;

            List<DbCmItem> activeClasses = new List<DbCmItem>();
            List<DbCmItem> filteredClasses = null;

            if (classOptions.DestinationReceptacle != null)
            {
                // Pouch and envelope destinations force currency-only classes whatever the caller
                // passed. This also changes which error is reported when no class remains.
                if ((classOptions.DestinationReceptacle.mReceptacleType == (int)Elmetor.CashManagement.CMReceptacleType.CMReceptacleType_Pouch) ||
                    (classOptions.DestinationReceptacle.mReceptacleType == (int)Elmetor.CashManagement.CMReceptacleType.CMReceptacleType_Envelope))
                {
                    currencyClassesOnly = true;
                }
            }

            retVal = ReceptacleHelper.GetAvailableCmClasses(mOP,
                                                            currencyClassesOnly, false,
                                                            out activeClasses,
                                                            classOptions.DestinationReceptacle,
                                                            mNoneAvailableErrorId);
            if (retVal.IsFailed)
                return retVal;

            // Filter on source receptacle contents (only counted classes)
            if (classOptions.FilterOnSourceContents && classOptions.SourceReceptacle != null)
            {
                // These source checks run before any narrowing. An empty class list fails with the
                // config error. A source with no balance entries, or none above zero, fails with
                // Invalid_Paid_Out_Amount; a balance of exactly 0 does not count.
                if (activeClasses.Count == 0)
                    return new CommandResult(EErrorIds.CMPouchEnvelope_IncorrectCmClassConfig);

                if (classOptions.SourceReceptacle.mReceptacleBalancesCount == 0)
                    return new CommandResult(EErrorIds.Invalid_Paid_Out_Amount);

                // CashOnHand can have 0 values so must check that too
                bool nonZeroValue = false;

                foreach (var balance in classOptions.SourceReceptacle.mReceptacleBalances)
                {
                    if (balance.mBalance > 0m)
                        nonZeroValue = true;
                }

                if (!nonZeroValue)
                    return new CommandResult(EErrorIds.Invalid_Paid_Out_Amount);
            }

            // Filter on counted classes
            if (classOptions.CountDetail != null)
            {
                // Keeps only classes whose item id appears in the count detail's class details.
                filteredClasses = activeClasses.Where(c => classOptions.CountDetail.mClassDetails.ToList().Any(x => x.mItemID == c.CmItemID)).ToList();
                activeClasses = filteredClasses;
            }

            // If param set, filter list based on "filteredClassList"
            if (classOptions.UseFilteredClassList)
            {
                // Keeps only classes whose item id appears in the caller's FilteredClassList.
                filteredClasses = activeClasses.Where(c => classOptions.FilteredClassList.ToList().Any(x => x.CmItemID == c.CmItemID)).ToList();
                activeClasses = filteredClasses;
            }

            // Filter on ParLevels
            if (classOptions.ParLevels != null)
            {
                // Par levels are matched by object number, not by item id.
                filteredClasses = activeClasses.Where(c => classOptions.ParLevels.Any(pl => pl.CmItemObjNum.Equals(c.ObjectNumber))).ToList();
                activeClasses = filteredClasses;
            }

            // Filter classes against the source receptacles counted classes
            if (classOptions.FilterOnSourceContents && classOptions.SourceReceptacle != null)
            {
                filteredClasses = new List<DbCmItem>();

                // A class stays only if the source lists a balance above zero for its item id.
                if (classOptions.SourceReceptacle.mReceptacleBalancesCount > 0)
                {
                    foreach (DbCmItem c in activeClasses)
                    {
                        foreach (var balance in classOptions.SourceReceptacle.mReceptacleBalances)
                        {
                            if ((c.CmItemID == balance.mCmItemID) && (balance.mBalance > 0m))
                            {
                                filteredClasses.Add(c);
                            }
                        }
                    }
                    activeClasses = filteredClasses;
                }
            }

            // Filter on Exclusion list
            if (classOptions.SourceReceptacle != null)
            {
                // The source template's class exclusions remove classes by object number. A null
                // template applies no exclusions, but a failed template read ends the selection.
                DbCmReceptacleTemplate sourceTemplate = null;

                retVal = ReceptacleHelper.GetTemplate(classOptions.SourceReceptacle, mOP, mNoneAvailableErrorId, out sourceTemplate);
                if (retVal.IsFailed)
                    return retVal;

                if (sourceTemplate != null)
                {
                    // Each exclusion takes one more pass over the current list, so the results add
                    // up across exclusions.
                    foreach (DbCmTemplateClassExclusion exclusion in sourceTemplate.TemplateClassExclusions)
                    {
                        filteredClasses = activeClasses.Where(i => i.ObjectNumber != exclusion.CmItemObjNum).ToList();
                        activeClasses = filteredClasses;
                    }
                }
            }

            // Filter on Exclusion list for destination
            if (classOptions.DestinationReceptacle != null)
            {
                DbCmReceptacleTemplate destinationTemplate = null;

                // The destination template is read and applied the same way as the source
                // template. For pay-outs both are the same receptacle.
                retVal = ReceptacleHelper.GetTemplate(classOptions.DestinationReceptacle, mOP, mNoneAvailableErrorId, out destinationTemplate);
                if (retVal.IsFailed)
                    return retVal;

                if (destinationTemplate != null)
                {
                    foreach (DbCmTemplateClassExclusion exclusion in destinationTemplate.TemplateClassExclusions)
                    {
                        filteredClasses = activeClasses.Where(i => i.ObjectNumber != exclusion.CmItemObjNum).ToList();
                        activeClasses = filteredClasses;
                    }
                }
            }

            // When nothing is left, currency-only requests, including ones forced by a pouch or
            // envelope destination, report the pouch/envelope config error. Other requests report
            // the caller's NoneAvailable id.
            if (activeClasses == null || activeClasses.Count == 0)
            {
                CMLogger.LightLog(() => $"Could not find any classes for the selected receptacle.");

                // Setup an error depending on what was asked for, if user was looking for currency classes in Pouch/Envelope
                // we want to provide a CMPouchEnvelope_IncorrectCmClassConfig, if a custom classOption is passed use that instead
                if (currencyClassesOnly)
                    return new CommandResult(EErrorIds.CMPouchEnvelope_IncorrectCmClassConfig);
                return new CommandResult(classOptions.NoneAvailable);
            }
            // showListWhenSingleCmClass is passed straight through; PayInPayOut passes false. A
            // cancelled or failed selection is returned unchanged.
            retVal = mOP.GetSelectionFromList<DbCmItem>(activeClasses, OpParameters.TitleId, EPromptsIds.CmClassCHoice, showListWhenSingleCmClass, out cmClass);
            if (retVal.IsFailed)
                return retVal;

            return CommandResult.Success;
        }

        /// <summary>
        /// In the base class every reference is accepted and the inputs are only logged; subclasses
        /// override this to add activation rules.
        /// </summary>
        protected virtual CommandResult ValidateActivationReference(DbCmReceptacle receptacle, String reference, bool manualReference)
        {
            CMLogger.BufferDumpsLog(() => nameof(BaseReceptacle) + "." + nameof(ValidateActivationReference) + "()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - {0}: {1}; {2}: {3}; ManualReference: {4}",
                nameof(receptacle), receptacle, nameof(reference), reference, manualReference));
            return CommandResult.Success;
        }

        /// <summary>
        /// Maps the receptacle session state to a result. NO_SESSION and any state not listed fail
        /// with CM_InvalidState, and ALREADY_COUNTED fails with an error naming the receptacle.
        /// ACTIVE, CLOSED and DRAWER_ASSIGNED pass on to ValidateAndReturnClassStartingAmounts,
        /// whose result is returned.
        /// </summary>
        protected virtual CommandResult ValidateDeactivationAndReturnStartingAmount(Elmetor.CashManagement.CGwReceptacleDetail receptacleDetail, decimal balance)
        {
            CMLogger.BufferDumpsLog(() => nameof(BaseReceptacle) + "." + nameof(ValidateDeactivationAndReturnStartingAmount) + "()");
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - {0}: {1}; {2}: {3}",
                nameof(receptacleDetail), receptacleDetail, nameof(balance), balance));

            CommandResult retVal = CommandResult.Success;

            // The CM420 values are cast to byte so that they can be compared with mState in the
            // switch.
            switch (receptacleDetail.mState)
            {
                case (byte)CM420.NO_SESSION:
                    return new CommandResult(EErrorIds.CM_InvalidState);
                case (byte)CM420.ALREADY_COUNTED:
                    ITranslatableString receptacleName = ReceptacleHelper.GetReceptacleName(receptacleDetail, mOP, false, false);
                    return new CommandResult(EErrorIds.CmRcptNotClosedInvalidState, receptacleName);
                case (byte)CM420.ACTIVE:
                case (byte)CM420.CLOSED:
                case (byte)CM420.DRAWER_ASSIGNED:
                    retVal = ValidateAndReturnClassStartingAmounts(receptacleDetail);
                    break;
                default:
                    return new CommandResult(EErrorIds.CM_InvalidState);
            }
            return retVal;
        }
    }
}
