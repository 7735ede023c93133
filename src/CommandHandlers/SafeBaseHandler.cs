/*
 * Gates and runs safe commands, reusing the admission checks of CashManagementBaseHandler.
 * SafeBaseHandler turns off the accounting method requirement, so an operator whose method is None
 * may still use the safe. Each handler names a privilege and an authorization id, then builds a
 * SafeReceptacle with a title id. It calls one receptacle operation (activate, deactivate, pay in
 * or out, count, adjust, the change order pair or deposit), logs a failure in the default language
 * and returns the result unchanged. ChangeOrderRequest alone overrides AllowCommand to call the
 * shared check directly, which demands a connection and skips the waste test.
 */
using System;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.PosCoreText;
using Elmetor.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Base for safe commands; only the AccountingMethodRequired default differs from
    /// CashManagementBaseHandler.
    /// </summary>
    internal abstract class SafeBaseHandler : CashManagementBaseHandler
    {
        protected override bool AccountingMethodRequired   //Safe does not require an accounting method and can be done even if one is not selected.
        {
            get
            {
                return false;
            }
        }
    }

    internal class ActivateSafe : SafeBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.SafeCheckOut;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.ActivateSafe;
            }
        }

        /// <summary>
        /// Returns the same value as the SafeBaseHandler override it replaces.
        /// </summary>
        protected override bool AccountingMethodRequired   //Safe does not require an accounting method and can be done even if one is not selected.
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// A new SafeReceptacle titled Safe is built on each run. Activate is called with false,
        /// and its result is returned whether or not it failed; only failures are logged.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Activate Safe");

            SafeReceptacle receptacle = new SafeReceptacle(OP, ETitlesIds.Safe);

            CommandResult result = receptacle.Activate(false);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Activate Safe failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class DeactivateSafe : SafeBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.SafeCheckIn;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.DeactivateSafe;
            }
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Deactivate Safe");

            SafeReceptacle receptacle = new SafeReceptacle(OP, ETitlesIds.DeactivateSafe);

            // Deactivate receives EActionIds.PettyCashStr as its action id.
            CommandResult result = receptacle.Deactivate(EActionIds.PettyCashStr);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Deactivate Safe failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class PayInSafe : SafeBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.SafePayInOut;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.PaidInSafe;
            }
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Paid In Safe");

            SafeReceptacle receptacle = new SafeReceptacle(OP, ETitlesIds.PaidInPettyCash);

            // The five ids passed to PayInPayOut select the cash management transaction type and
            // the journal, action and printing entries. AddToSafe, RemoveFromSafe and PayOutSafe
            // call the same method with different ids.
            CommandResult result = receptacle.PayInPayOut(
                CMTransactionType.PettyCashPayIn,
                EJournalIds.PaidInPettyCash,
                JournalType.PaidInPetyCash,
                EActionIds.PaidInPettyCash,
                EPrintingIds.PaidInPettyCash);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Paid In Safe failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class AddToSafe : SafeBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.SafeAddFunds;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.AddToSafe;
            }
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Add Funds To Safe");

            SafeReceptacle receptacle = new SafeReceptacle(OP, ETitlesIds.AddFundsToSafe);

            // Add and remove use the same PayInPayOut path as pay in and pay out. They differ only
            // in the SafeFundAssignment and SafeFundRetrieval transaction types and their own
            // journal, action and printing ids.
            CommandResult result = receptacle.PayInPayOut(
                CMTransactionType.SafeFundAssignment,
                EJournalIds.AddFundsToSafe,
                JournalType.AddFundsToSafe,
                EActionIds.AddFundsToSafe,
                EPrintingIds.AddFundsToSafe);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Add Funds To Safe failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class RemoveFromSafe : SafeBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.SafeRemoveFunds;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.RemoveFromSafe;
            }
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Remove Funds From Safe");

            SafeReceptacle receptacle = new SafeReceptacle(OP, ETitlesIds.RemoveFundsFromSafe);

            // SafeFundRetrieval is the transaction type for removals, paired with the remove-funds
            // journal, action and printing ids.
            CommandResult result = receptacle.PayInPayOut(
                CMTransactionType.SafeFundRetrieval,
                EJournalIds.RemoveFundsFromSafe,
                JournalType.RemoveFundsFromSafe,
                EActionIds.RemoveFundsFromSafe,
                EPrintingIds.RemoveFundsFromSafe);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Remove Funds From Safe failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class PayOutSafe : SafeBaseHandler
    {
        /// <summary>
        /// Shares the SafePayInOut privilege with PayInSafe.
        /// </summary>
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.SafePayInOut;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.PaidInSafe;
            }
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Paid Out Safe");

            SafeReceptacle receptacle = new SafeReceptacle(OP, ETitlesIds.PaidOutPettyCash);

            CommandResult result = receptacle.PayInPayOut(
                CMTransactionType.PettyCashPayOut,
                EJournalIds.PaidOutPettyCash,
                JournalType.PaidOutPetyCash,
                EActionIds.PaidOutPettyCash,
                EPrintingIds.PaidOutPettyCash);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Paid Out Safe failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class CountSafe : SafeBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.SafeCount;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.CountSafe;
            }
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Count Safe");

            SafeReceptacle receptacle = new SafeReceptacle(OP, ETitlesIds.CountPettyCash);

            // Count takes no arguments; the receptacle built above carries the operator context
            // and title.
            CommandResult result = receptacle.Count();

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Count Safe failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class AdjustSafeCount : SafeBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.SafeAdjustCount;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.AdjustCountSafe;
            }
        }

        /// <summary>
        /// Keeps the base check unchanged: the waste test runs first, then the shared check uses
        /// AllowedOffline, which is false by default.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            return base.AllowCommand();
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Adjust Count Safe");

            SafeReceptacle receptacle = new SafeReceptacle(OP, ETitlesIds.AdjustCountPettyCash);

            // Passes SafeAdjustMismatch where the petty cash handler passes its own mismatch id.
            CommandResult result = receptacle.AdjustCount(EErrorIds.SafeAdjustMismatch);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Adjust Count Safe failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class ChangeOrderRequest : SafeBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.ChangeOrderRequest;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.ChangeOrderReq;
            }
        }

        /// <summary>
        /// Tests support first, then runs the shared check, which begins with the same support
        /// test. Passing false requires a connection, and because base AllowCommand is not called,
        /// the waste test does not run.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            if (ReceptacleHelper.CashManagementOperationsNotSupported(OP))
                return new CommandResult(EErrorIds.CashManagementOpsNotSupported);
            return AllowCashManagementOperation(false);
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Change Order Request Safe");

            SafeReceptacle receptacle = new SafeReceptacle(OP, ETitlesIds.ChangeOrderRequest);

            // EPromptsIds.TransactionID is handed to ChangeOrderRequest as a prompt id.
            CommandResult result = receptacle.ChangeOrderRequest(EPromptsIds.TransactionID);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Change Order Request Safe failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class ReconcileChangeOrder : SafeBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.ChangeOrderReturn;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.ChangeOrderReturn;
            }
        }

        /// <summary>
        /// Unlike ChangeOrderRequest, reconciling keeps the base AllowCommand, so the waste test
        /// runs and offline use follows AllowedOffline.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            return base.AllowCommand();
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Reconcile Change Order Safe");

            SafeReceptacle receptacle = new SafeReceptacle(OP, ETitlesIds.ReconcileChangeOrder);

            // ReconcileChangeOrder gets the same TransactionID prompt id as the request handler.
            CommandResult result = receptacle.ReconcileChangeOrder(EPromptsIds.TransactionID);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Reconcile Change Order Safe failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class DepositSafeFunds : SafeBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.SafeDeposit;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.DepositSafe;
            }
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Deposit Cash Safe");

            SafeReceptacle receptacle = new SafeReceptacle(OP, ETitlesIds.DepositCashServerBank);

            // DepositFunds takes no arguments; the SafeReceptacle built above carries the operator
            // context and title.
            CommandResult result = receptacle.DepositFunds();

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Deposit Cash Safe failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }
}
