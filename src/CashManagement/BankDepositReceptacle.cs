/*
 * Handles bank deposit receptacles in cash management: adjusting the amount of a recorded deposit,
 * changing a deposit's reference, and the bank-deposit checks and settings that the receptacle
 * base class calls. Amount adjustment starts from a preselected or user-chosen receptacle and
 * fetches its transaction details. It folds earlier adjustments into each deposit, lets the user
 * pick one, and asks for the new amount and a reason. It then sends a DEPOSIT_ADJUST detail to the
 * cash management service and journals the old and new amounts. Reference adjustment follows the
 * same select, prompt and reason pattern but writes a receptacle detail request carrying the new
 * reference. In both flows the first failed or cancelled CommandResult is returned at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

using Elmetor.CashManagement;
using Elmetor.LES.EGateway;
using Elmetor.TotalsPosting;
using Elmetor.Ops.State;
using Elmetor.Ops.OpsText;
using Action = Elmetor.Ops.State.Action;

namespace Elmetor.Ops.CashManagement
{
	/// <summary>
	/// Supplies the bank deposit receptacle type, its error ids and its prompt ids through the
	/// overrides at the end of the class.
	/// </summary>
	internal class BankDepositReceptacle : BaseReceptacle
	{
        #region constructor
        internal BankDepositReceptacle(OpsProcessor OP, ETitlesIds titleId)
            : base(OP, titleId)
        {}
        #endregion
        /// <summary>
        /// Adjusts a deposit of the bank deposit chosen on the cash management dashboard, as
        /// AdjustCashDeposit does for a bank deposit chosen from the list.
        /// </summary>
        internal CommandResult AdjustBankDepositAmount(CGwReceptacleDetail receptacleDetail)
        {
            // AdjustCashDeposit reads this field instead of prompting for a receptacle; the
            // finally block clears it, so later calls prompt again, even after an exception.
            mPreselectedReceptacle = receptacleDetail;
            try
            {
                return AdjustCashDeposit();
            }
            finally
            {
                mPreselectedReceptacle = null;
            }
        }

        /// <summary>
        /// Returns Success only after the service has accepted the adjustment and the journal entry
        /// and last action have been written; otherwise the result of the failing step is returned
        /// unchanged.
        /// </summary>
        internal CommandResult AdjustCashDeposit()
        {
            // Get drawer to adjust and record deposit transaction to be adjusted
            CGwReceptacleDetail receptacleDetail = mPreselectedReceptacle;
            CommandResult cmdResult = CommandResult.Success;
            // The user picks an open receptacle only when none was preselected.
            if (receptacleDetail == null)
                cmdResult = GetOpenReceptacleSelection(ref receptacleDetail, true);
            if (cmdResult.IsFailed)
                return cmdResult;

            // Select deposit to adjust
            IList<CGwICMTransactionDetail> transactionDetailsList;
            cmdResult = ReceptacleHelper.GetTransactionDetails(receptacleDetail.mGuid, CMReceptacleType.BANK_DEPOSIT, CMTransactionType.DEPOSIT_ADJUST, mOP, out transactionDetailsList);
            if (cmdResult.IsFailed)
                return cmdResult;

            // A receptacle with no transaction details reports the no-deposits-available error
            // before any prompt is shown.
            if (transactionDetailsList == null || transactionDetailsList.Count == 0)
                return new CommandResult(mNoneAvailableErrorId);

            // Get receptacle name
            ITranslatableString receptacleName = ReceptacleHelper.GetReceptacleName(receptacleDetail, mOP, true, false);

            // Allow user to select the cash transaction to be adjusted
            CGwICMTransactionDetail transactionToAdjust;
            // The chosen deposit's mAmount already includes earlier adjustments, because
            // GetCashDepositToAdjust adds them in before the selection.
            cmdResult = GetCashDepositToAdjust(receptacleName, transactionDetailsList, out transactionToAdjust);
            if (cmdResult.IsFailed)
                return cmdResult;

            // This is the net current amount, e.g. a 500.00 deposit already adjusted by -20.00
            // gives 480.00.
            decimal previousAmount = transactionToAdjust.mAmount;

            // Set amount prompt
            ITranslatableString amountPrompt = new TransTextString(EPromptsIds.NewDepositAmount, mOP.Text);

            // Get new deposit amount from user
            decimal inputAmount = 0.0m;
            string className = null;
            DbCmItem requestedClass = null;
            // Amounts default to the base currency's decimal places. A configured bank deposit
            // class that is found replaces them and also supplies the class name for the prompt
            // and journal. With a class id of zero or an unknown class, className stays null.
            int decimalPlaces = mOP.TransactionState.BaseCurrencyDP;
            if (receptacleDetail.BankDepositClass > 0)
            {
                requestedClass = mOP.DataStore.ReadCmItemByID((int)mOP.CurrentWsRvcId, new CmItemID(receptacleDetail.BankDepositClass));
                if (requestedClass != null)
                {
                    className = requestedClass.GetName().ToString();
                    decimalPlaces = ReceptacleHelper.GetClassDecimalPlaces(mOP, requestedClass);
                }
            }
            // The entry is capped at 9999999.99, and DEPOSIT_REQUIRED is the error id handed to
            // the amount prompt.
            cmdResult = mOP.GetAmountFromUser(OpParameters.TitleId, 9999999.99m,
                                              false, EErrorIds.DEPOSIT_REQUIRED,
                                              ref inputAmount, className, requestedClass);
            if (cmdResult.IsFailed) 
            {
                return cmdResult;
            }

            // create reason entry if needed
            PaidInPaidOutData paidData = new PaidInPaidOutData();
            // The reason record carries the difference, not the new total: with a current amount
            // of 480.00 and an entry of 450.00 it holds -30.00.
            paidData.Amount = inputAmount - previousAmount;
            cmdResult = CashManagementUIHelper.GetCashManagementReasonId(mOP, OpParameters.TitleId, mOP.TransactionState.RvcDesc.AdjustCashDeposit, mOP.TransactionState.RvcParm.CmParameter.RequireReasonOnAdjustCashDeposit, out paidData.Reason);
            if (cmdResult.IsFailed)
                return cmdResult;

            // Build new transaction detail
            CGwICMTransactionDetail transactionDetail = ReceptacleHelper.GetNewTransactionDetail(receptacleDetail, CMTransactionType.DEPOSIT_ADJUST, mOP);
            // Links the new adjustment to the deposit being adjusted; on a later run,
            // GetCashDepositToAdjust uses this link to add the adjustment into that deposit's
            // amount.
            transactionDetail.mTargetTransactionDetailId = transactionToAdjust.mCmTransactionDetailId;

            //Setting the Start amount as the current amount for the Transaction Detail
            //If receptacle detail has an existing amount, send it as the StartAmount
            transactionDetail.mStartAmount = previousAmount;
            //OPS-5255: Setting the reason name as the local language
            transactionDetail.mReasonName = paidData.Reason.GetString(mOP.TransactionState.Languages.DefaultLangID);
            // Send request to CM Service
            cmdResult = SendFundsChangeToCmService(CMTransactionType.DEPOSIT_ADJUST, transactionDetail, new CmItemID(transactionToAdjust.mClassId), paidData);
            if (cmdResult.IsFailed)
                return cmdResult;

            // Log this transaction
            string oldAmount = mOP.CurrencyToString(previousAmount, decimalPlaces);
            // Both amounts are formatted with the decimal places chosen above, so the journal and
            // the last action show them the same way.
            string newAmount = mOP.CurrencyToString(inputAmount, decimalPlaces);
            mOP.Journal.LogICMAdjustCashDepositAmount(oldAmount, newAmount, className);
            mOP.LastAction = new Action(mOP.Text, EActionIds.ICMAdjustCashDepositAmount, new string[] { oldAmount, newAmount });

            return cmdResult;
        }

        /// <summary>
        /// Changes the reference of an open bank deposit receptacle. The user picks the receptacle,
        /// enters a new reference (the prompt is given the current reference) and gives a reason
        /// when one is required. The request is written through WriteToLocalOrCmServiceDatabase,
        /// then journaled.
        /// </summary>
        internal CommandResult AdjustReference()
        {
            CMLogger.BufferDumpsLog(() => "BankDepositReceptacle.AdjustReference()");

            // Receptacle
            CMLogger.GeneralLog(() => "Getting bank deposit to adjust");
            CGwReceptacleDetail fromReceptacleDetail = new CGwReceptacleDetail();
            CommandResult cmdResult = GetOpenReceptacleSelection(ref fromReceptacleDetail, false);
            if (cmdResult.IsFailed)
                return cmdResult;
            CMLogger.DetailLog(() => String.Format("Changing reference for receptacle type{0}; session {1} ", mReceptacleType, fromReceptacleDetail.mGuid));

            // New reference
            CMLogger.GeneralLog(() => "Getting new reference from user");
            string toReference = String.Empty;
            cmdResult = mOP.GetReferenceEntry(ETitlesIds.ADJUST_BANK_DEPOSIT, new FixedString(fromReceptacleDetail.mReference), EPromptsIds.BANK_DEPOSIT_REFERENCE, out toReference);
            if (cmdResult.IsFailed)
                return cmdResult;

            // reason code
            Descriptor reasonCode = new Descriptor();
            CMLogger.GeneralLog(() => "Getting reason for adjustement");
            cmdResult = CashManagementUIHelper.GetCashManagementReasonId(mOP, OpParameters.TitleId, mOP.TransactionState.RvcDesc.AdjustBankDepositReference, mOP.TransactionState.RvcParm.CmParameter.RequireReasonOnAdjustBankDepositReference, out reasonCode);
            if (cmdResult.IsFailed)
                return cmdResult;
            
            // Transaction Detail
            CGwICMTransactionDetail transactionDetail = ReceptacleHelper.GetNewTransactionDetail(fromReceptacleDetail, CMTransactionType.ADJUST_BANK_DEPOSIT_REFERENCE, mOP);
            CGwICMSetReceptacleDetailReq req = new CGwICMSetReceptacleDetailReq();
            // fromReceptacleDetail keeps the old reference; only this copy receives the new one,
            // so the journal and last action can show both values.
            CGwReceptacleDetail receptacleDetail = new CGwReceptacleDetail(fromReceptacleDetail);
            // each receptacle has a class, a bank deposit class is needed for the item for transaction detail but the class for receptacle is used for classID in journal
            transactionDetail.mCashClassId = ReceptacleHelper.GetCashCmClassId(mOP);
            // The transaction's class is the receptacle's bank deposit class, looked up by object
            // number; a missing item leaves the class unset.
            DbCmItem item = mOP.DataStore.ReadCmItemByNum((int)mOP.CurrentWsRvcId, fromReceptacleDetail.mBankDepositClassObjectNumber);
            if (item != null)
                transactionDetail.mClassId = item.CmItemID;
            transactionDetail.mReasonId = reasonCode.DescID;
            // Sets the update flag and puts the new reference on both the receptacle copy and the
            // transaction detail sent in the request.
            req.mUpdateReference = true;
            receptacleDetail.mReference = toReference;
            transactionDetail.mReference = toReference;
            transactionDetail.mCashClassId = ReceptacleHelper.GetCashCmClassId(mOP);
            req.mTransactionDetail = transactionDetail;
            req.mReceptacleDetail = receptacleDetail;
            CMLogger.GeneralLog(() => String.Format("Sending request to change reference for receptacle type{0}; from {1} to {2} ", mReceptacleType, fromReceptacleDetail.mReference, toReference));
            // This CGwRsp object receives the reply, and its mReturnCode field is also passed by
            // ref.
            CGwRsp request = new CGwRsp();
            cmdResult = ReceptacleHelper.WriteToLocalOrCmServiceDatabase(mOP, mReceptacleType, EMsgTypes.MTYPE_ICM_ADJUST_BANK_DEPOSIT_REFERENCE_REQ, req, request, ref request.mReturnCode);
            if (cmdResult.IsFailed)
                return cmdResult;
            CMLogger.GeneralLog(() => "Change reference message completed succesfully.");

            // Log this transaction
            JournalFormatter.ICMAdjustReceptacle journalDetail = new JournalFormatter.ICMAdjustReceptacle();
            journalDetail.AdjustmentDetail = req;
            journalDetail.FromReceptacleDetail = fromReceptacleDetail;
            journalDetail.ReceptacleName = ReceptacleHelper.GetReceptacleName(fromReceptacleDetail, mOP, true, false);
            journalDetail.Reason = reasonCode;

            mOP.Journal.LogICMAdjustReceptacleReference(journalDetail);
            // The old reference comes from the unmodified original detail.
            mOP.LastAction = new Action(mOP.Text, EActionIds.ICMAdjustBankDepositReference, new string[] { fromReceptacleDetail.mReference, toReference });

            return cmdResult;
        }

        /// <summary>
        /// Splits the list into bank deposit DEPOSIT and DEPOSIT_ADJUST entries and ignores every
        /// other entry. It adds each adjustment's amount into the deposit it targets. Then it
        /// either confirms a single deposit or lets the user pick one from several.
        /// </summary>
        private CommandResult GetCashDepositToAdjust(ITranslatableString name, IList<CGwICMTransactionDetail> transactionsList, out CGwICMTransactionDetail selection)
        {
            selection = null;

            List<CGwICMTransactionDetail> depositList = new List<CGwICMTransactionDetail>();
            List<CGwICMTransactionDetail> depositAdjustList = new List<CGwICMTransactionDetail>();
            foreach (CGwICMTransactionDetail detail in transactionsList)
            {
                if (detail.mReceptacleType == (int)CMReceptacleType.BANK_DEPOSIT)
                {
                    switch ((CMTransactionType)detail.mTransactionType)
                    {
                        case CMTransactionType.DEPOSIT:
                            depositList.Add(detail);
                            break;

                        case CMTransactionType.DEPOSIT_ADJUST:
                            depositAdjustList.Add(detail);
                            break;
                    }
                }
            }

            // Adjustments alone give nothing to select, so only deposits are counted here.
            if (depositList.Count == 0)
                return new CommandResult(EErrorIds.CANNOT_ADJUST_NO_DEPOSITS_OF_TYPE);

            // Amounts are added into the deposit objects themselves, so the caller's list entries
            // end up holding net amounts: a 500.00 deposit with adjustments of -20.00 and +5.00
            // becomes 485.00. An adjustment whose target is not in the list changes nothing.
            foreach (CGwICMTransactionDetail adjust in depositAdjustList)
            {
                foreach (CGwICMTransactionDetail deposit in depositList)
                {
                    if (deposit.mCmTransactionDetailId == adjust.mTargetTransactionDetailId)
                    {
                        deposit.mAmount += adjust.mAmount;
                    }
                }
            }

            // A single deposit needs only a yes/no confirmation, showing the receptacle name, a
            // dash and the net amount; answering no returns Cancelled and leaves selection null.
            if (depositList.Count == 1)
            {
                
                string sCashDepositPrompt = string.Format("{0} - {1}", name.GetString(mOP.CurrentLangId), mOP.CurrencyToString(depositList[0].mAmount));
                if (mOP.AskQuestion(EConfirmIds.CashToAdjust, sCashDepositPrompt) == false)
                    return CommandResult.Cancelled;
                selection = depositList[0];
                return CommandResult.Success;
            }

            //create selection entry
            selection = new CGwICMTransactionDetail();
            CommandResult cmdResult = CashManagementUIHelper.GetValueFromRecordSelector(depositList, ETitlesIds.DEPOSITS, EPromptsIds.PLEASESELECTDEPOSIT, mOP, ref selection);
            if (cmdResult.IsFailed)
                return cmdResult;

            return CommandResult.Success;
        }

        /// <summary>
        /// Only a manually entered reference is checked. It must differ from the reference of every
        /// listed session whose mReceptacleID matches this receptacle's CmReceptacleID. Sessions
        /// with a null reference are skipped, and any other reference passes.
        /// </summary>
        protected override CommandResult ValidateActivationReference(DbCmReceptacle receptacle, string reference, bool ManualReference)
        {
            CMLogger.BufferDumpsLog(() => "BankDepositReceptacle.ValidateActivationReference()");
            CMLogger.UltimateDebugLog(() => String.Format("Parameters - receptacle: {0}; reference: {1}; ManualReference: {2}", receptacle, reference, ManualReference));

            if (ManualReference)
            {  
                // Get all deposits of this type and compare references
                IList<CGwReceptacleDetail> receptacleList;
                CommandResult cmdResult = ReceptacleHelper.GetReceptacleDetailsList(mOP, mReceptacleType, false, CMReceptacleState.NONE, null, 0, false, 0, out receptacleList);
                if (cmdResult.IsFailed)
                    return cmdResult;

                if (receptacleList != null && receptacleList.Count > 0)
                {
                    foreach (CGwReceptacleDetail receptacleDetail in receptacleList)
                    {
                        if (receptacle.CmReceptacleID == receptacleDetail.mReceptacleID)
                        {
                            if (receptacleDetail.mReference != null && reference.CompareTo(receptacleDetail.mReference) == 0)
                            {
                                return new CommandResult(EErrorIds.CANNOT_USE_SAME_REFERENCE);
                            }
                        }
                    }
                }
            }

            return CommandResult.Success;
        }
        /// <summary>
        /// Fails if the template cannot be read. Otherwise it checks only the balance against the
        /// template maximum, where a Maximum of 0 means no limit: with Maximum 1000.00, a balance
        /// of 1000.00 passes and 1000.01 fails with DEPOSIT_EXCEEDS_MAXIMUM.
        /// </summary>
        protected override CommandResult ValidateDeactivationAndReturnStartingAmount(CGwReceptacleDetail receptacleDetail, decimal balance)
        {
            DbCmReceptacleTemplate template;
            CommandResult cmdResult = ReceptacleHelper.GetTemplate(receptacleDetail, mOP, mNoneAvailableErrorId, out template);
            if (cmdResult.IsFailed)
                return cmdResult;

            if (template.Maximum != 0.0m && balance > template.Maximum)
                return new CommandResult(EErrorIds.DEPOSIT_EXCEEDS_MAXIMUM);

            return CommandResult.Success;
        }
        /// <summary>
        /// Returns the first detail in the response whose receptacle id matches, or null if none
        /// matches.
        /// </summary>
        private static CGwReceptacleDetail FindReceptacleDetail(CGwICMReceptacleDetailListResp resp, DbCmReceptacle receptacle)
        {
            foreach (CGwReceptacleDetail detail in resp.mReceptacleList)
            {
                if (receptacle.CmReceptacleID == detail.mReceptacleID)
                {
                    return detail;
                }
            }
            return null;
        }

        #region overrides
        protected override CMReceptacleType mReceptacleType
        {
            get
            {
                return CMReceptacleType.BANK_DEPOSIT;
            }
        }

        protected override EErrorIds mNoneConfiguredErrorId
        {
            get
            {
                return EErrorIds.NO_DEPOSITS_CONFIGURED;
            }
        }

        protected override EErrorIds mNoneAvailableErrorId
        {
            get
            {
                return EErrorIds.NO_DEPOSITS_AVAILABLE;
            }
        }
        protected override EPromptsIds mSelectPromptId
        {
            get
            {
                return EPromptsIds.PLEASESELECTBANKDEPOSIT;
            }
        }
        //OPS-3281 - ReceptacleTypePromptId was a hard coded one, changed to work with all languages
        protected override EPromptsIds mReceptacleTypePromptID
        {
            get 
            {
                return EPromptsIds.ReceptacleType; 
            }
        }

        /// <summary>
        /// Returns false, so the single-session restriction does not apply to bank deposits.
        /// </summary>
        protected override bool mOneConcurrentSessionOnly
        {
            get
            {
                return false; 
            }
        }

        /// <summary>
        /// OPS-4756 Overloaded to display reference for bank deposit receptacles
        /// </summary>
        protected override EPromptsIds mOpenReceptacleReferencePromptID
        {
            get
            {
                // Returns the same prompt id as mReceptacleTypePromptID.
                return EPromptsIds.ReceptacleType;
            }
        }
        #endregion overrides
	}
}
