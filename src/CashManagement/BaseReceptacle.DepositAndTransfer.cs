/*
 * Checks receptacle balances when a receptacle closes and moves funds between cash management
 * receptacles for the partial BaseReceptacle. On close, ValidateAndReturnClassStartingAmounts
 * compares each class balance with an expected value, which is either the template starting amount
 * or zero. It collects the classes that do not match so it can show messages and cancel. If every
 * class matches, it runs the transfers back to the source receptacles that it queued along the
 * way. DepositFunds and TransferFunds share the same path: pick a source with
 * GetOpenReceptacleSelection, find a destination (a template routing receptacle, or the user's
 * pick from GetTargetReceptacle), and choose a class. TransferCommon then asks for the amount,
 * checks virtual bank min/max, gets a reason and a confirmation, and saves.
 * OpParameters.RequireOperatorToBeAssigned is shared state: GetTargetReceptacle sets it, and the
 * receptacle listing methods read it.
 */
using Elmetor.CashManagement;
using Elmetor.Ops;
using Elmetor.Ops.CashManagement;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Transaction;
using Elmetor.Ops.State;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Elmetor.Ops.CashManagement
{
  /// <summary>
  /// Holds receptacle fields/methods for common functionality
  /// </summary>
  internal abstract partial class BaseReceptacle
  {
    #region Methods

    #region Methods-Validate
    /// <summary>
    /// Validate receptacle balances
    /// </summary>
    /// <param name="receptacleDetail"></param>    
    /// <returns></returns>
    protected virtual CommandResult ValidateAndReturnClassStartingAmounts(CGwReceptacleDetail receptacleDetail)
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.ValidateAndReturnClassStartingAmounts()"; });
      CMLogger.UltimateDebugLog(() => { return String.Format("Parameters - receptacleDetail: {0}", receptacleDetail); });

      // Starts as Success, so a receptacle with no balances falls through both failure checks and
      // returns Success without validating or transferring anything.
      CommandResult retResult = CommandResult.Success;
      DbCmItem cashManagementClass = null;
      DbCmReceptacleTemplate template;
      List<ClassStartAmount> classStartingAmounts = new List<ClassStartAmount>();

      // failedStartingAmountMatch collects classes whose expected balance was a nonzero starting
      // amount, and failedZeroAmountMatch collects classes expected to be zero. The transfers in
      // transferOnCloseInfos wait until every class has passed.
      List<DbCmItem> retClasses = new List<DbCmItem>();
      List<DbCmItem> failedStartingAmountMatch = new List<DbCmItem>();
      List<DbCmItem> failedZeroAmountMatch = new List<DbCmItem>();
      List<TransferOnCloseInfo> transferOnCloseInfos = new List<TransferOnCloseInfo>();

      if (receptacleDetail.mReceptacleBalancesCount > 0)
      {
        retResult = ReceptacleHelper.GetCashCmClass(mOP, ref cashManagementClass);

        // Loads the template and its per-class starting amounts for this receptacle id; a failure
        // here aborts before any class is checked.
        retResult = GetTemplateAndClassStartingAmounts(receptacleDetail.mReceptacleID, out template, out classStartingAmounts);
        if (retResult.IsFailed) return retResult;

        // The outer loop walks this list, so a balance whose class is not among the available
        // classes is never checked.
        retResult = ReceptacleHelper.GetAvailableCmClasses(mOP, false, false, out retClasses, null, EErrorIds.NoCurrenciesAvailable);
        if (retResult.IsFailed) return retResult;

        foreach (DbCmItem className in retClasses)
        {
          foreach (CGwReceptacleDetailBalance cgwReceptacleDetailBalance in receptacleDetail.mReceptacleBalances)
          {
            // A balance belongs to a class when their CmItemIDs are equal; each balance is
            // compared against every available class.
            if (cgwReceptacleDetailBalance.mCmItemID == className.CmItemID)
            {
              // Here "matched" means a starting-amount entry for this class was found and handled,
              // not that the amounts agreed; it decides whether the zero check below still has to
              // run.
              Boolean startingAmountMatched = false;
              // Stays 0 when no starting-amount entry names a source receptacle, which rules out a
              // transfer back to a source.
              long sourceReceptacleId = 0;

              foreach (ClassStartAmount csa in classStartingAmounts)
              {
                if ((long)csa.CmItem.CmItemID == cgwReceptacleDetailBalance.mCmItemID)
                {
                  if (csa.SourceReceptacle != null) sourceReceptacleId = (long)csa.SourceReceptacle.CmReceptacleID;

                  // A transfer back is queued only when the balance equals the start amount, is
                  // nonzero and a source exists. Example: start 100, balance 100, source 12 is
                  // queued; balance 100 with source 0, or balance 80, goes to ValidateZeroBalance
                  // instead.
                  if (cgwReceptacleDetailBalance.mBalance == cgwReceptacleDetailBalance.mStartAmount
                    && cgwReceptacleDetailBalance.mBalance != 0.0M
                    && sourceReceptacleId != 0
                    )
                  {
                    TransferOnCloseInfo transferOnCloseInfo = null;
                    CGwReceptacleDetail sourceReceptacleDetail = null;
                    // Builds the transfer details for returning the starting amount to its source;
                    // any failure aborts the whole validation before any transfer is made.
                    retResult = GetTransferToSourceData(receptacleDetail, className, sourceReceptacleId, ref transferOnCloseInfo, ref sourceReceptacleDetail, cgwReceptacleDetailBalance.mStartAmount);
                    if (retResult.IsFailed) return retResult;

                    // Collected only; the transfer is performed after the loop, and only if no
                    // class failed validation.
                    transferOnCloseInfos.Add(transferOnCloseInfo);
                    startingAmountMatched = true;
                  }
                  else
                  {
                    // If we did not match to the startingAmount and cannot match to 0
                    // we have failed to match amounts
                    ValidateZeroBalance(receptacleDetail, cgwReceptacleDetailBalance.mBalance, cgwReceptacleDetailBalance.mStartAmount, sourceReceptacleId, className,
                      ref failedStartingAmountMatch, ref failedZeroAmountMatch);
                    startingAmountMatched = true; // we don't want to falsely fail the next check
                  }
                }
              }

              // Reached only when the template has no starting-amount entry for this class, so the
              // expected value is passed as zero. Example: a drawer balance of 5 with no entry
              // lands in failedZeroAmountMatch.
              if (!startingAmountMatched)
              {
                ValidateZeroBalance(receptacleDetail, cgwReceptacleDetailBalance.mBalance, 0.0M, sourceReceptacleId, className,
                  ref failedStartingAmountMatch, ref failedZeroAmountMatch);
              }
            }
          }
        }
      }

      // A single failing class cancels the whole close, so none of the queued source transfers
      // run, even for classes that matched.
      if (failedStartingAmountMatch.Count > 0 || failedZeroAmountMatch.Count > 0)
      {
        // The receptacle name is looked up only when there are messages to show.
        ITranslatableString receptacleName = ReceptacleHelper.GetReceptacleName(receptacleDetail, mOP, false, false);

        // Each failure list gets its own message id, and both messages are shown when both lists
        // have entries.
        if (failedStartingAmountMatch.Count > 0) DisplayValidateBalanceOnCloseMessages(receptacleName, failedStartingAmountMatch, EErrorIds.BankZeroBalancesDetected);
        if (failedZeroAmountMatch.Count > 0) DisplayValidateBalanceOnCloseMessages(receptacleName, failedZeroAmountMatch, EErrorIds.BankNonZeroBalancesDetected);

        // Cancelled rather than an error result is returned after the user has seen the mismatch
        // messages.
        return CommandResult.Cancelled;
      }
      else
      {
        // Transfers run in the order they were queued; the first failure returns at once and skips
        // the rest.
        foreach (TransferOnCloseInfo toci in transferOnCloseInfos)
        {
          retResult = ReceptacleHelper.PerformSourceTransferOnClose(toci);
          if (retResult.IsFailed) return retResult;
        }
      }

      // With no failures this is the last non-failed result from the steps above, or from the
      // final source transfer.
      return retResult;
    }

    /// <summary>
    /// Simple zero validation for warning the user if a zero exists
    /// </summary>
    /// <param name="receptacleDetail"></param>
    /// <param name="balance"></param>    
    /// <returns></returns>
    protected virtual void ValidateZeroBalance(CGwReceptacleDetail receptacleDetail, decimal balance, decimal startAmount, long sourceReceptacleID, DbCmItem cmClass,
      ref List<DbCmItem> failedStartAmount, ref List<DbCmItem> failedZeroAmount)
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.ValidateZeroBalance()"; });
      CMLogger.UltimateDebugLog(() => { return String.Format("Parameters - receptacleDetail: {0}; balance: {1}; startAmount: {2}; sourceReceptacleID: {3}; cmClass: {4}",
        receptacleDetail, balance, startAmount, sourceReceptacleID, cmClass); });
      
      // The expected balance is zero by default; only virtual banks and drawers are expected to
      // hold their start amount. Example: a drawer with start 50 and balance 50 passes, while a
      // bank with the same figures is expected to be 0 and fails.
      decimal amountGain = 0.0M;
      if (receptacleDetail.mReceptacleType == (int)CMReceptacleType.VirtualBank ||
          receptacleDetail.mReceptacleType == (int)CMReceptacleType.Drawer)
      {
        amountGain = startAmount;
      }

      // Any mismatch is filed by what was expected. An expected zero goes to failedZeroAmount;
      // otherwise it goes to failedStartAmount. A drawer whose start amount is 0 therefore lands
      // in the zero list.
      if (balance != amountGain)
      {
        if (amountGain == 0.0m)
        {
          failedZeroAmount.Add(cmClass);
        }
        else
        {
          failedStartAmount.Add(cmClass);
        }
      }
    }

    /// <summary>
    /// Helper method used for clearing the valid
    /// </summary>
    /// <param name="receptacleName"></param>
    /// <param name="retClasses"></param>
    /// <param name="errorMessage"></param>
    /// <returns></returns>
    protected virtual void DisplayValidateBalanceOnCloseMessages(ITranslatableString receptacleName,
                                                                 List<DbCmItem> failedClasses,
                                                                 EErrorIds errorMessage)
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.DisplayValidateBalanceOnCloseMessages()"; });
      CMLogger.UltimateDebugLog(() => { return String.Format("Parameters - receptacleName: {0}; failedClasses: {1}; errorMessage: {2}",
        receptacleName, failedClasses, errorMessage); });

      // An empty list shows no message.
      if (failedClasses.Count > 0)
      {
        StringBuilder cashClasses = new StringBuilder(); 
        // Each class name is preceded by a newline, so the text starts on a fresh line. Example:
        // Cash and Checks give "\nCash\nChecks".
        foreach (DbCmItem failedClass in failedClasses)
        {
          cashClasses.Append("\n");
          cashClasses.Append(failedClass.GetName());
        }

        // The message id is formatted with the receptacle name and the newline-separated class
        // list.
        mOP.ShowMessage(errorMessage, receptacleName, cashClasses.ToString() );
      }
    }     
    #endregion

    #region Methods-BeforeOperation
    /// <summary>
    /// Validate receptacle state and get any additional info from the terminal
    /// </summary>
    /// <param name="receptacleDetail">receptacle detail of the SOURCE receptacle</param>
    /// <returns></returns>
    protected virtual CommandResult BeforeDeposit(CGwReceptacleDetail srcReceptacleDetail)
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.BeforeDeposit()"; });
      CMLogger.UltimateDebugLog(() => { return String.Format("Parameters - srcReceptacleDetail: {0}",
        srcReceptacleDetail); });

      // Only Open or Assigned source receptacles may deposit; every other state returns
      // ReceptacleNotOpened.
      if (srcReceptacleDetail.mState != (int)CMReceptacleState.Open && srcReceptacleDetail.mState != (int)CMReceptacleState.Assigned)
        return new CommandResult(EErrorIds.ReceptacleNotOpened);

      if (srcReceptacleDetail.mState == (int)CMReceptacleState.PendingClose)
        return new CommandResult(EErrorIds.ReceptacleForceClosed);

      // Remote-operation rules for this source are checked last, after the state check has passed.
      CommandResult result = ValidateRemoteOperations(mOP, srcReceptacleDetail);
      if (result.IsFailed) return result;

      return CommandResult.Success;
    }

    /// <summary>
    /// Perform any operational logic after the receptacle is deactivated
    /// </summary>
    /// <returns></returns>
    protected virtual CommandResult AfterReceptacleDeactivation(CGwReceptacleDetail receptacleDetail)
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.AfterReceptacleDeactivation()"; });
      CMLogger.UltimateDebugLog(() => { return String.Format("Parameters - receptacleDetail: {0}",
        receptacleDetail); });

      // The base implementation does nothing and reports success; derived receptacles can override
      // it to add work after deactivation.
      return CommandResult.Success;
    }
    #endregion

    #region Methods-Transfer
    /// <summary>
    /// Deposit funds (shortcut)
    /// </summary>
    internal virtual CommandResult DepositFunds()
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.DepositFunds()"; });
      
      //We can't move forward if we don't have our M stuff resolved
      CommandResult retResult = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
      // Deposits are refused until the local requests for this receptacle type have been
      // processed.
      if (retResult.IsFailed)
        return retResult;

      //Get the cash cm class
      DbCmItem cashCmClass = null; //variable to store returned cash class
      // The cash class is needed below to choose between cash routing and class-specific routing.
      retResult = ReceptacleHelper.GetCashCmClass(mOP, ref cashCmClass);
      if (retResult.IsFailed)
        return retResult;

      CMLogger.GeneralLog(() => { return "Select source receptacle session"; });
      // A preselected receptacle skips the selection prompt. retResult still holds the Success
      // from the cash class lookup, so the following check passes.
      CGwReceptacleDetail srcReceptacleDetail = mPreselectedReceptacle;
      if (srcReceptacleDetail == null)
        retResult = GetOpenReceptacleSelection(ref srcReceptacleDetail, true);
      if (retResult.IsFailed)
        return retResult;

      CMLogger.GeneralLog(() => { return "Validate source receptacle session"; });
      // Checks the source state and remote-operation rules before any template or class is chosen.
      retResult = BeforeDeposit(srcReceptacleDetail);
      if (retResult.IsFailed)
        return retResult;

      DbCmReceptacleTemplate template;
      //Select template for source receptacle.
      retResult = ReceptacleHelper.GetTemplate(srcReceptacleDetail, mOP, mNoneAvailableErrorId, out template);
      // The source's template supplies the deposit routing object numbers used below.
      if (retResult.IsFailed)
        return retResult;

      CMLogger.GeneralLog(() => { return "Getuser to select class"; });
      //SCR 30890:Cash management: Bank deposit entry should be Cash only
      //Software should be Cash only on bank deposit. 
      DbCmItem cmClassToUse; //final cash management class to use        
      // Limits the class choice to classes that the source receptacle holds.
      ClassSelectionParameters parameters = new ClassSelectionParameters();
      parameters.SourceReceptacle = srcReceptacleDetail;
      parameters.FilterOnSourceContents = true;
      retResult = GetCmClassToUse(out cmClassToUse, true, false, parameters);
      if (retResult.IsFailed)
        return retResult;

      CMLogger.GeneralLog(() => { return "Get and validate deposit receptacle session"; });
      // Stays 0 when the chosen class is neither cash nor listed in the template's classes.
      int depObjNum = 0;
      // Cash first takes the template-level routing number. A template class with the same object
      // number then overrides it, so a class-specific routing wins even for cash. Example:
      // template routing 10 and a matching cash template class with routing 20 gives 20.
      if (cmClassToUse.CmItemID == cashCmClass.CmItemID)
        depObjNum = template.CashDepositRoutingObjNum;
      foreach (DbCmTemplateClass tmplClass in template.TemplateClasses)
      {
        if (tmplClass.CmItemObjNum == cmClassToUse.ObjectNumber)
          depObjNum = tmplClass.CashDepositRoutingObjNum;
      }

      //Create virtual receptacle for database lookup
      CGwReceptacleDetail destReceptacleDetail;
      // The destination is not picked by the user; it is built from the routing object number and
      // the class.
      retResult = ReceptacleHelper.GetRoutingReceptacleDetailFromTemplate(mOP, depObjNum, cmClassToUse, template.TemplateType, out destReceptacleDetail);
      if (retResult.IsFailed)
        return retResult;

      //Get the receptacle detail of the source receptacle from the database
      retResult = ReceptacleHelper.ReadReceptacleDetailFromDatabase(mReceptacleType
                                                                   , OpParameters.ServerBankOfflineSupported
                                                                   , srcReceptacleDetail.mGuid
                                                                   , (long)cmClassToUse.CmItemID
                                                                   , mOP
                                                                   , false
                                                                   , out srcReceptacleDetail);
      // The source detail is read again from the database for the chosen class, replacing the
      // selected detail; its guid was taken from the old detail before the replacement.
      if (retResult.IsFailed)
        return retResult;
      // A missing database record is reported as nothing available.
      if (srcReceptacleDetail == null)
      {
        return new CommandResult(mNoneAvailableErrorId);
      }

      //simple entity class for book keeping
      Elmetor.CashManagement.DepositInfo depositInfo = new Elmetor.CashManagement.DepositInfo(mOP, srcReceptacleDetail, destReceptacleDetail, cmClassToUse);

      CMLogger.GeneralLog(() => { return "Performing deposit funds against the database"; });
      //Perform the deposit
      retResult = TransferCommon(depositInfo);
      // TransferCommon handles the amount prompt, checks, confirmation, save and journal, so a
      // deposit is a transfer into the routing receptacle.
      if (retResult.IsFailed)
        return retResult;
      
      CMLogger.GeneralLog(() => { return "Funds deposited"; });

      return retResult;
    }

    /// <summary>
    /// Perform the actual transfer
    /// </summary>
    internal CommandResult Transfer(BaseReceptacle destReceptacle, EActionIds actionId)
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.Transfer()"; });
      CMLogger.UltimateDebugLog(() => { return String.Format("Parameters - destReceptacle: {0}; actionId: {1}",
        destReceptacle, actionId); });

      // A null destination becomes the Invalid type, which GetTargetReceptacle treats as "offer
      // every receptacle type".
      if (destReceptacle == null)
        return TransferFunds(CMReceptacleType.Invalid, actionId);
      else
        return TransferFunds(destReceptacle.mReceptacleType, actionId);
    }

    protected CommandResult TransferFunds(CMReceptacleType toReceptacleType, EActionIds actionId)
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.TransferFunds()"; });
      CMLogger.UltimateDebugLog(() => { return String.Format("Parameters - toReceptacleType: {0}; actionId: {1}",
        toReceptacleType, actionId); });

      CMLogger.LightLog(() => { return String.Format("Type: {0}", toReceptacleType.ToString()); });

      //We can't move forward if we don't have our M stuff resolved
      CommandResult retResult = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, mReceptacleType);
      // Pending local requests are checked for both the source type and the destination type.
      if (retResult.IsFailed)
        return retResult;

      retResult = ReceptacleHelper.CheckLocalMRequestsProcessed(mOP, toReceptacleType);
      if (retResult.IsFailed)
        return retResult;

      CMLogger.GeneralLog(() => { return "Get the source receptacle session"; });
      //Select valid and open source receptacle
      CGwReceptacleDetail sourceReceptacleDtl = null;
      // Unlike DepositFunds, a transfer always prompts for the source; there is no preselected
      // receptacle.
      retResult = GetOpenReceptacleSelection(ref sourceReceptacleDtl, true);
      if (retResult.IsFailed)
        return retResult;

      CMLogger.GeneralLog(() => { return "Get the target receptacle session"; });
      //Select valid and open target receptacle
      CGwReceptacleDetail targetReceptacleDtl;
      // Offers the open receptacles of the destination type, excluding the chosen source, and
      // returns the user's pick.
      retResult = GetTargetReceptacle(toReceptacleType, sourceReceptacleDtl, EPromptsIds.SelectTransferDestination, out targetReceptacleDtl);
      if (retResult.IsFailed)
        return retResult;

      CMLogger.GeneralLog(() => { return "Select the class to transfer"; });
      //SCR 30890:Cash management: Bank deposit entry should be Cash only
      //Software should be Cash only on bank deposit. 
      bool isTargetCashOnly = (this.mReceptacleType == CMReceptacleType.Bank || targetReceptacleDtl.mReceptacleType == (int)CMReceptacleType.Bank);
      DbCmItem cmClassToUse; //variable to store returned class
      ClassSelectionParameters parameters = new ClassSelectionParameters();
      parameters.SourceReceptacle = sourceReceptacleDtl;
      parameters.FilterOnSourceContents = true;
      parameters.DestinationReceptacle = targetReceptacleDtl;
      parameters.NoneAvailable = EErrorIds.NoSourceClassesToTransfer;
      // Classes are filtered on the source contents and shown against the chosen destination;
      // NoSourceClassesToTransfer is reported when none qualify.
      retResult = GetCmClassToUse(out cmClassToUse, isTargetCashOnly, false, parameters);
      if (retResult.IsFailed)
        return retResult;

      CMLogger.GeneralLog(() => { return "Perform transfer against the database"; });
      //Transfer against the database
      TransferInfo transferInfo = new TransferInfo(mOP, sourceReceptacleDtl, targetReceptacleDtl, cmClassToUse, actionId);
      // A TransferInfo records the action id so the journal and LastAction describe this as a
      // transfer.
      retResult = TransferCommon(transferInfo);
      if (retResult.IsFailed)
        return retResult;

      CMLogger.GeneralLog(() => { return "Transfer complete"; });

      return retResult;
    }

    private CommandResult TransferCommon(BaseTransferInfo transferInfo)
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.TransferCommon()"; });
      CMLogger.UltimateDebugLog(() => { return String.Format("Parameters - transferInfo: {0}", 
        transferInfo); });

      CommandResult result = CommandResult.Success;
      // For the cash class, the balance already on the source detail is used; for other classes it
      // starts at 0, which forces a database lookup. A cash balance of 0 is also looked up again.
      decimal srcReceptacleBalance = ReceptacleHelper.GetCashCmClassId(mOP) == transferInfo.CashManagmentClass.CmItemID ? transferInfo.SourceReceptacleDetail.mBalance : 0.0M;
      if (srcReceptacleBalance == 0.0M)
      {
        result = ReceptacleHelper.GetReceptacleBalance(mReceptacleType, OpParameters.ServerBankOfflineSupported, transferInfo.SourceReceptacleDetail.mGuid, transferInfo.CashManagmentClass.CmItemID, mOP, ref srcReceptacleBalance);
        if (result.IsFailed) return result;
      }
      // A zero or negative source balance ends the operation with ReceptacleEmpty before the
      // amount prompt.
      if (srcReceptacleBalance <= 0)
      {
        return new CommandResult(EErrorIds.ReceptacleEmpty);
      }

      decimal transferAmount = default(decimal);
      // The source balance is passed to the amount prompt together with AmountExceedsLimit, and
      // the class name is used as the prompt text.
      result = mOP.GetAmountFromUser(OpParameters.TitleId, srcReceptacleBalance, false, EErrorIds.AmountExceedsLimit, ref transferAmount, transferInfo.CashManagmentClass.GetName().ToString(), transferInfo.CashManagmentClass);
      if (result.IsFailed) return result;

      // The entered amount is handed to Validate before it is stored on the transfer info.
      transferInfo.Validate(transferAmount);
      transferInfo.Amount = transferAmount;

      // Only check for Max/Min if we are not in a Virtual Bank and not a cc, or we are in a Virtual Bank
      DbCmReceptacleTemplate template;
      // For a virtual bank source, the template limits are checked against the balance left after
      // the transfer. Example: balance 500 and amount 200 checks 300.
      if (transferInfo.SourceReceptacleDetail.mReceptacleType == (int)CMReceptacleType.VirtualBank)
      {
        result = ReceptacleHelper.GetTemplate(transferInfo.SourceReceptacleDetail, mOP, mNoneAvailableErrorId, out template);
        if (result.IsFailed) return result;

        if (template.TemplateClasses.Count >= 0 || ReceptacleHelper.GetCashCmClassId(mOP) == transferInfo.CashManagmentClass.CmItemID)
        {
          result = CheckTemplateMinMax(transferInfo.SourceReceptacleDetail.mReceptacleType,
                                       template,
                                       transferInfo.CashManagmentClass.CmItemID,
                                       srcReceptacleBalance - transferInfo.Amount,
                                       EErrorIds.BelowBankFloatingMin,
                                       EErrorIds.BankCCAboveMaxFloatMessage,
                                       transferInfo.SourceName);
          if (result.IsFailed) return result;
        }
      }

      // Only check for Max/Min if we are not in a Virtual Bank and not a cc, or we are in a Virtual Bank
      if (transferInfo.TargetReceptacleDetail.mReceptacleType == (int)CMReceptacleType.VirtualBank ||
          transferInfo.TargetReceptacleDetail.mReceptacleType == (int)CMReceptacleType.VirtualCCSource)
      {
        result = ReceptacleHelper.GetTemplate(transferInfo.TargetReceptacleDetail, mOP, mNoneAvailableErrorId, out template);
        if (result.IsFailed) return result;

        if (template.TemplateClasses.Count >= 0 || ReceptacleHelper.GetCashCmClassId(mOP) == transferInfo.CashManagmentClass.CmItemID)
        {
          // The target balance is always read from the database for the chosen class, not taken
          // from the detail.
          decimal targetReceptacleBalance = 0.0M;

          result = ReceptacleHelper.GetReceptacleBalance((CMReceptacleType)transferInfo.TargetReceptacleDetail.mReceptacleType
                                                       , OpParameters.ServerBankOfflineSupported
                                                       , transferInfo.TargetReceptacleDetail.mGuid
                                                       , transferInfo.CashManagmentClass.CmItemID
                                                       , mOP
                                                       , ref targetReceptacleBalance);
          if (result.IsFailed) return result;

          result = CheckTemplateMinMax(transferInfo.TargetReceptacleDetail.mReceptacleType,
                                       template,
                                       transferInfo.CashManagmentClass.CmItemID,
                                       targetReceptacleBalance + transferInfo.Amount,
                                       EErrorIds.BelowBankFloatingMin,
                                       EErrorIds.BankCCAboveMaxFloatMessage,
                                       transferInfo.TargetName);
          if (result.IsFailed) return result;
        }
      }

      // A reason is requested only for transfer types that require one; a cancelled or failed
      // reason prompt stops the transfer before anything is saved.
      if (transferInfo.RequiresReason)
      {
        Descriptor reason;

        result = CashManagementUIHelper.GetCashManagementReasonId( transferInfo.OP
                                                                 , OpParameters.TitleId
                                                                 , transferInfo.OP.TransactionState.RvcDesc.Transfer
                                                                 , transferInfo.OP.TransactionState.RvcParm.CmParameter.RequireReasonOnTransfer
                                                                 , out reason);
        if (result.IsFailed)
        {
          return result;
        }

        transferInfo.Reason = reason;
      }

      // The confirmation shows the amount with the class's decimal places and the class name, plus
      // the source and target names. Declining returns Cancelled with nothing saved.
      if (!mOP.AskQuestion(new TranslatableFormatter(transferInfo.ConfirmationMessageId
                                                    , mOP.Text
                                                    , mOP.CurrencyToString(transferAmount, ReceptacleHelper.GetClassDecimalPlaces(mOP, (long)transferInfo.CashManagmentClass.CmItemID)) + " " + transferInfo.CashManagmentClass.Name.GetString(mOP.CurrentLangId)
                                                    , transferInfo.SourceName.GetString(mOP.CurrentLangId)
                                                    , transferInfo.TargetName.GetString(mOP.CurrentLangId))))
      {
        return CommandResult.Cancelled;
      }

      CMLogger.LightLog(() => { return String.Format("Transferring {0} from [{1}] to [{2}]",transferAmount, transferInfo.SourceName.GetString(mOP.CurrentLangId), transferInfo.TargetName.GetString(mOP.CurrentLangId)); });
      
      //For each validation on the transfer, then perform transfer
      result = ReceptacleHelper.SaveTransferInDatabase(transferInfo, transferAmount);
      // Nothing after the save runs if the save fails, so the assignment, journal and LastAction
      // reflect only saved transfers.
      if (result.IsFailed)
      {
        return result;
      }

      // Runs only after a successful save, so the source till is assigned to the employee only
      // when money actually moved.
      ReceptacleHelper.AssignEmployeeToTillIfNotAlreadyAssigned(mOP, transferInfo.SourceReceptacleDetail);

      // The journal entry and LastAction are written last; LastAction formats the amount without
      // the class decimal places used in the confirmation.
      ReceptacleHelper.WriteTransferJournal(transferInfo);
      mOP.LastAction = new Elmetor.Ops.State.Action(mOP.Text, transferInfo.ActionId, mOP.CurrencyToString(transferAmount), transferInfo.SourceName, transferInfo.TargetName);

      return result;
    }
    #endregion    

    #region Methods-Helpers
    /// <summary>
    /// Helper method for finding a CGwReceptacle detail, returns null if none found
    /// </summary>
    /// <param name="resp"></param>
    /// <param name="receptacle"></param>
    /// <returns></returns>
    private static CGwReceptacleDetail FindReceptacleDetail(CGwICMReceptacleDetailListResp resp, DbCmReceptacle receptacle)
    {
      // Returns the first entry whose receptacle id matches, or null when the list has no match.
      foreach (CGwReceptacleDetail rtDtl in resp.mReceptacleList)
      {
        if (receptacle.CmReceptacleID == rtDtl.mReceptacleID)
          return rtDtl;
      }
      return null;
    }

    /// <summary>
    /// Helper to gather a list of target receptacles with the source removed
    /// </summary>
    /// <param name="receptacleType"></param>
    /// <param name="sourceguid"></param>
    /// <param name="targetReceptacleDtl"></param>
    /// <returns></returns>
    protected CommandResult GetTargetReceptacle(CMReceptacleType receptacleType, CGwReceptacleDetail sourceReceptacleDtl, EPromptsIds selectionId, out CGwReceptacleDetail targetReceptacleDtl)
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.GetTargetReceptacle()"; });
      CMLogger.UltimateDebugLog(() => { return String.Format("Parameters - receptacleType: {0}; sourceReceptacleDtl: {1}; selectionId: {2}", 
        receptacleType, sourceReceptacleDtl, selectionId); });

      // The out value is cleared first, so every early return leaves it null.
      targetReceptacleDtl = null;

      List<CGwReceptacleDetail> childReceptacles = new List<CGwReceptacleDetail>();
      List<CGwReceptacleDetail> otherReceptacles = new List<CGwReceptacleDetail>(); //the list of receptacles w/o the source

      //Load the different types of receptacles
      if (receptacleType == CMReceptacleType.Invalid || receptacleType == CMReceptacleType.Drawer)
      {
        // Sets the shared OpParameters flag that AddOpenReceptaclesToList reads, so drawers and
        // virtual banks are limited to the operator's own receptacles unless assigned access is
        // allowed. The flag keeps this value after the method returns.
        OpParameters.RequireOperatorToBeAssigned = !mOP.EmplSession.Operator.AllowAssignedReceptacleAccess;
        AddOpenReceptaclesToList(CMReceptacleType.Drawer, childReceptacles);
      }

      if (receptacleType == CMReceptacleType.Invalid || receptacleType == CMReceptacleType.Workstation)
      {
        AddOpenReceptaclesToList(CMReceptacleType.Workstation, childReceptacles);
      }

      if (receptacleType == CMReceptacleType.Invalid || receptacleType == CMReceptacleType.Bank)
      {
        AddOpenReceptaclesToList(CMReceptacleType.Bank, childReceptacles);
      }

      if (receptacleType == CMReceptacleType.Invalid || receptacleType == CMReceptacleType.VirtualBank)
      {
        OpParameters.RequireOperatorToBeAssigned = !mOP.EmplSession.Operator.AllowAssignedReceptacleAccess;
        AddOpenReceptaclesToList(CMReceptacleType.VirtualBank, childReceptacles);
      }


      if (receptacleType == CMReceptacleType.Invalid || receptacleType == CMReceptacleType.VirtualCCSource)
      {
        AddOpenReceptaclesToList(CMReceptacleType.VirtualCCSource, childReceptacles);
      }


      //SCR 30890:Cash management: Bank deposit entry should be Cash only
      //Filter for Cash matching destination receptacles
      foreach (CGwReceptacleDetail rDtl in childReceptacles)
      {
        // For a Bank destination, only banks whose deposit class object number matches the source
        // are offered.
        if (receptacleType == CMReceptacleType.Bank &&
          rDtl.mBankDepositClassObjectNumber != sourceReceptacleDtl.mBankDepositClassObjectNumber) continue;
        // The source is excluded by guid so that funds cannot be moved to the same receptacle.
        if (rDtl.mGuid != sourceReceptacleDtl.mGuid)
          otherReceptacles.Add(rDtl);
      }


      // An empty list after filtering reports NoDestinationReceptacles instead of showing an empty
      // selector.
      if (otherReceptacles.Count == 0)
        return new CommandResult(EErrorIds.NoDestinationReceptacles);

      childReceptacles = otherReceptacles.ToList();

      // The selector's result is returned directly, and its pick fills targetReceptacleDtl.
      return CashManagementUIHelper.GetValueFromRecordSelector(childReceptacles
                                                              , OpParameters.TitleId
                                                              , selectionId
                                                              , mOP
                                                              , false
                                                              , ref targetReceptacleDtl);
    }

    private void AddOpenReceptaclesToList(CMReceptacleType receptacleType, List<CGwReceptacleDetail> retList)
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.AddOpenReceptaclesToList()"; });
      CMLogger.UltimateDebugLog(() => { return String.Format("Parameters - receptacleType: {0}; retList: {1}", receptacleType, retList); });

      // Receptacles are filtered by the employee session only when the shared flag requires the
      // operator to be assigned.
      EmployeeSession emplSession = OpParameters.RequireOperatorToBeAssigned ? mOP.EmplSession : null;

      IList<CGwReceptacleDetail> receptacleDetailsList;
      CommandResult result = ReceptacleHelper.GetReceptacleDetailsList(mOP
                                                                     , receptacleType
                                                                     , OpParameters.ServerBankOfflineSupported
                                                                     , CMReceptacleState.Invalid
                                                                     , emplSession
                                                                     , 0
                                                                     , false
                                                                     , 0
                                                                     , out receptacleDetailsList);
      // A failed lookup adds nothing and is not reported, so the caller just sees fewer
      // candidates.
      if (result.IsFailed) return;

      // Appends to the caller's list, so repeated calls for different types build a single
      // combined list.
      if (result.IsSuccess && receptacleDetailsList != null && receptacleDetailsList.Count > 0)
      {
        foreach (CGwReceptacleDetail recDtl in receptacleDetailsList)
        {
          retList.Add(recDtl);
        }
      }
    }

    /// <summary>
    /// Get a list of open receptacles and getting the users selection
    /// </summary>
    /// <param name="receptacleDetail"></param>
    /// <param name="getCashBalance"></param>
    /// <returns></returns>
    protected virtual CommandResult GetOpenReceptacleSelection(ref CGwReceptacleDetail receptacleDetail, bool getCashBalance)
    {
      CMLogger.BufferDumpsLog(() => { return "BaseReceptacle.GetOpenReceptacleSelection()"; });
      CMLogger.UltimateDebugLog(() => { return String.Format("Parameters - getCashBalance: {0}", getCashBalance); });

      //For the drawer... we clear assignment when we close the drawer receptacle or we need to 
      //reset the drawer... Or if we are illegally deposited from the drawer clear the assignment
      //as well
      EmployeeSession emplSession = OpParameters.RequireOperatorToBeAssigned ? mOP.EmplSession : null;

      //Setup the workstation id... if required
      long workstationId = OpParameters.RequireWorkstationAssignment ? mOP.UwsDef.WorkstationID : 0;

      // The request uses the employee session only when the operator must be assigned, and the
      // workstation id only when workstation assignment is required.
      CGwICMGetReceptacleDetailReq req = CashManagementHelper.GetReceptacleSessionRequest(mOP.DataStore
                                                                                        , mOP.TransactionState
                                                                                        , mReceptacleType
                                                                                        , CMReceptacleState.Invalid
                                                                                        , emplSession
                                                                                        , getCashBalance
                                                                                        , workstationId
                                                                                        , 0
                                                                                        , false);

      //For the drawer, check if this drawer is of type CM_ASSIGNED_RECEPTACLE, we will need
      //the GUID of this drawer to be included in the request for PosCore to bypass the drawer
      //access validation (i.e. assigned drawers can be accessed by all operators)
      CommandResult result = ReceptacleHelper.AddAssignedTillReceptacleGuids(mOP, req);
      // Assigned-till guids are added to the request before it is sent, so that assigned drawers
      // are returned to any operator.
      if (result.IsFailed) return result;

      //Get the open list from the database
      IList<CGwReceptacleDetail> retReceptacleList;
      // Reads the active receptacles for the request, using the server-bank offline setting.
      result = ReceptacleHelper.GetActiveReceptacleList(mOP, req, OpParameters.ServerBankOfflineSupported, out retReceptacleList);
      if (result.IsFailed)
      {
        // The "user not assigned" error from the data layer is mapped to this receptacle's own
        // not-assigned error; other failures pass through unchanged.
        if (result.InnerResult != null && (EPosCoreResultIds)result.InnerResult.IdEnum == EPosCoreResultIds.BilUserNotAssigned)
        {
          return new CommandResult(mNotAssignedErrorId);
        }
        else
        {
          return result;
        }
      }

      // A null or empty list is treated the same way: nothing is available.
      if (retReceptacleList == null || retReceptacleList.Count == 0)
      {
        // Sync the till log with the database
        if (req.mReceptacleType == (int)CMReceptacleType.Drawer &&
            req.mAssignedWorkstationId != 0 &&
            mOP.EmplSession.Operator.AllowAssignedReceptacleAccess)
        {
          // Clearing runs only for a drawer request with a workstation id when the operator has
          // assigned-receptacle access, bringing the till assignments in line with the database.
          CMLogger.LogAlways("Clearing till assignments as session(s) not found in the database.");
          Hardware.CashDrawers.ClearTillAssignments(mOP);
        }

        // This is returned after any till clearing, so the user still sees that no receptacle is
        // available.
        return new CommandResult(mNoneAvailableErrorId);
      }

      //Get the session to use
      return CashManagementUIHelper.GetValueFromRecordSelector(retReceptacleList, OpParameters.TitleId, mSelectPromptId, mOP, false, ref receptacleDetail);
    }

    #endregion
    #endregion
  }
}
