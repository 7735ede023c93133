/*
 * Gates and runs petty cash commands. CashManagementBaseHandler holds the shared admission check:
 * AllowCommand rejects while waste is active, then AllowCashManagementOperation tests, in order,
 * system support, the RVC enable flag, a currency source, optional server-bank accounting rules,
 * transaction state flags, and last the employee's accounting method and privilege. Each concrete
 * handler names its privilege and authorization id. Its RunCommand builds a PettyCashReceptacle
 * with a title id, calls one receptacle operation, logs a failure in the default language and
 * returns the result unchanged. Transfer handlers share one RunCommand and differ only in the
 * destination receptacle they supply.
 */
using System;
using System.Collections.Generic;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.PosCoreText;
using Elmetor.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Base for cash management commands. Subclasses supply the privilege pair checked at the end
    /// of AllowCashManagementOperation and may override the defaults declared here.
    /// </summary>
    internal abstract class CashManagementBaseHandler : CommandHandlerBase
    {
        /// <summary>
        /// Passed with AuthorizationId to CheckEmployeeTransAuth; if that check fails,
        /// AllowCashManagementOperation returns CommandResult.Cancelled rather than an error id.
        /// </summary>
        protected abstract TransactionPrivileges TransPrivilege { get; }
        protected abstract EAuthorizationIds AuthorizationId { get; }

        /// <summary>
        /// Read only when an employee is signed in and the operator is active. When true, an
        /// operator whose accounting method is None is refused with AccountingMethodRequired.
        /// </summary>
        protected virtual Boolean AccountingMethodRequired   //Must have an accounting method to doing anything with cash management.
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// These three overrides decide the base class gating: cash management needs an employee
        /// and an operator, but not an open transaction. AllowCashManagementOperation goes further
        /// and requires that no transaction has begun.
        /// </summary>
        protected override Boolean AllowedWithNoEmployee()
        {
            return false;
        }

        protected override Boolean AllowedWithNoTransaction()
        {
            return true;
        }

        protected override Boolean AllowedWithNoOperator()
        {
            return false;
        }

        /// <summary>
        /// When true, the operator's accounting method must be exactly SingleWorkstation: None
        /// fails with AccountingMethodRequired, and any other method fails with
        /// CMOperationSingleWS. Defaults to false.
        /// </summary>
        protected virtual Boolean DoServerBankChecks
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Read only by AllowCommand. When false, TestOnline is added to the state test mask, so
        /// the command needs a connection.
        /// </summary>
        protected virtual Boolean AllowedOffline
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The waste check runs before everything else. Overrides that call
        /// AllowCashManagementOperation directly skip this waste test and ignore AllowedOffline.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            //Cannot run while waste is active.
            if (CS.GuestCheck.IsWasteActive)
                return new CommandResult(EErrorIds.WasteActive);

            return AllowCashManagementOperation(AllowedOffline);
        }

        /// <summary>
        /// Returns the first failure in a fixed order, so authorization is only checked after every
        /// configuration and state test has passed. The currency test fails only when both sources
        /// are missing: no primary currency class and a balancing item object number of 0. Either
        /// source alone lets it pass.
        /// </summary>
        protected CommandResult AllowCashManagementOperation(Boolean allowedOffline)
        {
            //Check if cash management is available for the RVC and system.
            if (ReceptacleHelper.CashManagementOperationsNotSupported(OP))
                return new CommandResult(EErrorIds.CashManagementOpsNotSupported);

            //Check if cash management is enabled.
            if (!OP.CheckSession.RvcParm.CmParameter.EnableCashManagement)
                return new CommandResult(EErrorIds.CMOperationsNotEnabled);

            //A Currency type must have been assigned to the status field for this operation to continue.
            if (!ReceptacleHelper.HasPrimaryCurrencyClass(OP) && OP.TransactionState.RvcParm.CmParameter.ReceptacleBalancingItemObjNum == 0)
                return new CommandResult(EErrorIds.NoStatusCurrencyType);

            if (DoServerBankChecks)
            {
                //If the AccountingMethod selected is None, CM operations are not allowed.
                if (OP.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.None)
                    return new CommandResult(EErrorIds.AccountingMethodRequired);

                //Not allowed if Individual or Alternate.
                if (OP.EmplSession.Operator.CMAccountingMethodID != CMAccountingMethod.SingleWorkstation)
                    return new CommandResult(EErrorIds.CMOperationSingleWS);
            }

            //All transactions have to be finalized before any CM operations are allowed.
            UInt64 testFlags = TestTransNotBegun | TestServingPeriodValid;

            // Example: with allowedOffline false the mask is TestTransNotBegun |
            // TestServingPeriodValid | TestOnline; with true, TestOnline is left out.
            if (!allowedOffline)
                testFlags |= TestOnline;

            CommandResult result = TestState(testFlags);

            // A failed state test is returned as is, so the caller sees its specific error rather
            // than a generic one.
            if (result.IsFailed)
                return result;

            // Both remaining checks apply only when an employee is signed in; with no one signed
            // in the method succeeds here.
            if (CS.EmplSession.EmployeeSignedIn)
            {
                //If the AccountingMethod selected is None, CM operations are not allowed if an interface is not available.
                if (AccountingMethodRequired && CS.EmplSession.OperatorActive && CS.EmplSession.Operator.CMAccountingMethodID == CMAccountingMethod.None)
                    return new CommandResult(EErrorIds.AccountingMethodRequired);

                //Check if the operator has cash management privileges.
                if (!OP.CheckEmployeeTransAuth(TransPrivilege, AuthorizationId))
                    return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// The receptacle chosen on the cash management dashboard, passed in the command data.
        /// </summary>
        protected CGwReceptacleDetail GetSelectedReceptacle()
        {
            // The as cast yields null when Data is null or holds another type, so callers must
            // handle null.
            return InitiatingCommand.Data as CGwReceptacleDetail;
        }

        /// <summary>
        /// The receptacles chosen on the cash management dashboard, passed in the command data;
        /// empty when none were passed.
        /// </summary>
        protected List<CGwReceptacleDetail> GetMultipleReceptacles()
        {
            // The ?? operator turns null or mismatched Data into a new empty list, so the result
            // is never null.
            return InitiatingCommand.Data as List<CGwReceptacleDetail> ?? new List<CGwReceptacleDetail>();
        }

        /// <summary>
        /// The dashboard rows chosen for display, passed in the command data; empty when none were
        /// passed.
        /// </summary>
        protected List<DashboardReceptacleDetail> GetMultipleReceptaclesForDashboardDisplay()
        {
            return InitiatingCommand.Data as List<DashboardReceptacleDetail> ?? new List<DashboardReceptacleDetail>();
        }
    }

    /// <summary>
    /// Petty cash commands derive from this base so the accounting method check in
    /// AllowCashManagementOperation is skipped. Every other default comes from
    /// CashManagementBaseHandler.
    /// </summary>
    internal abstract class PettyCashBaseHandler : CashManagementBaseHandler
    {
        protected override bool AccountingMethodRequired   //Petty Cash does not require an accounting method and can be done even if one is not selected.
        {
            get
            {
                return false;
            }
        }
    }

    internal class ActivatePettyCash : PettyCashBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.PettyCashClearedFunds;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.ActivatePettyCash;
            }
        }

        /// <summary>
        /// A new receptacle titled PettyCash is built on each run. Activate's result is returned
        /// whether it succeeded or failed; only failures are logged.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            // The lambda leaves the building of the log text to LightLog.
            CMLogger.LightLog(() => "Activate Petty Cash");

            PettyCashReceptacle receptacle = new PettyCashReceptacle(OP, ETitlesIds.PettyCash);

            CommandResult result = receptacle.Activate(false);

            // The failure text is rendered with the default language id, so the log uses one fixed
            // language.
            if(result.IsFailed)
                CMLogger.LightLog(() => String.Format("Activate Petty Cash failed: {0}", result.Format().GetString( OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class DeactivatePettyCash : PettyCashBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.PettyCashDeactivate;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.DeactivatePettyCash;
            }
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Deactivate Petty Cash");

            PettyCashReceptacle receptacle = new PettyCashReceptacle(OP, ETitlesIds.DeactivatePettyCash);

            // Deactivate receives EActionIds.PettyCashStr as its action id.
            CommandResult result = receptacle.Deactivate(EActionIds.PettyCashStr);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Deactivate Petty Cash failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class PayInPettyCash : PettyCashBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.PettyCashPayInOut;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.PaidInPettyCash;
            }
        }

        /// <summary>
        /// Pay in and pay out both call PayInPayOut. The transaction type, journal id, journal
        /// type, action id and printing id passed here are all that tell the two apart.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Paid In Petty Cash");

            PettyCashReceptacle receptacle = new PettyCashReceptacle(OP, ETitlesIds.PaidInPettyCash);

            CommandResult result =  receptacle.PayInPayOut(
                CMTransactionType.PettyCashPayIn,
                EJournalIds.PaidInPettyCash,
                JournalType.PaidInPetyCash,
                EActionIds.PaidInPettyCash,
                EPrintingIds.PaidInPettyCash);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Paid In Petty Cash failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class PayOutPettyCash : PettyCashBaseHandler
    {
        /// <summary>
        /// Shares the PettyCashPayInOut privilege with PayInPettyCash.
        /// </summary>
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.PettyCashPayInOut;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.PaidInPettyCash;
            }
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Paid Out Petty Cash");

            PettyCashReceptacle receptacle = new PettyCashReceptacle(OP, ETitlesIds.PaidOutPettyCash);

            // Uses the PettyCashPayOut transaction type with the paid-out journal, action and
            // printing ids. The rest of the flow matches PayInPettyCash.
            CommandResult result = receptacle.PayInPayOut(
                CMTransactionType.PettyCashPayOut, 
                EJournalIds.PaidOutPettyCash, 
                JournalType.PaidOutPetyCash,
                EActionIds.PaidOutPettyCash,
                EPrintingIds.PaidOutPettyCash);

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Paid Out Petty Cash failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class CountPettyCashSession : PettyCashBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.PettyCashCount;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.CountPettyCash;
            }
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Count Petty Cash");

            PettyCashReceptacle receptacle = new PettyCashReceptacle(OP, ETitlesIds.CountPettyCash);

            CommandResult result = receptacle.Count();

            if(result.IsFailed)
                CMLogger.LightLog(() => String.Format("Count Petty Cash failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class AdjustPettyCashCount : PettyCashBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.PettyCashAdjustCount;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.AdjustCountPettyCash;
            }
        }

        /// <summary>
        /// Adds nothing to the base check, so the waste test and AllowedOffline still apply.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            return base.AllowCommand();
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Adjust Count Petty Cash");

            PettyCashReceptacle receptacle = new PettyCashReceptacle(OP, ETitlesIds.AdjustCountPettyCash);

            // Supplies the petty cash mismatch error id to AdjustCount; the safe handler passes
            // its own id.
            CommandResult result = receptacle.AdjustCount(EErrorIds.PettyCashAdjustMismatch);

            if(result.IsFailed)
                CMLogger.LightLog(() => String.Format("Adjust Count Petty Cash failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class AdjustPettyCashCountSheet : PettyCashBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.PettyCashAdjustCountSheet;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.AdjustCountPettyCashByCountSheet;
            }
        }

        /// <summary>
        /// Calls the shared check directly with allowedOffline false. As a result the command
        /// always needs a connection, and the waste test in CashManagementBaseHandler.AllowCommand
        /// is not run.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            CommandResult result = AllowCashManagementOperation(false);

            if (result.IsFailed)
                return result;

            // Any result that is not failed becomes Success here.
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Adjust Count Sheet Petty Cash");

            PettyCashReceptacle receptacle = new PettyCashReceptacle(OP, ETitlesIds.AdjustCountSheetPettyCash);

            CommandResult result = receptacle.AdjustCountSheet();

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Adjust Count Sheet Petty Cash failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    internal class DepositPettyCashFunds : PettyCashBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.PettyCashDepositFund;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.DepositPettyCash;
            }
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Deposit Cash Server Bank");

            PettyCashReceptacle receptacle = new PettyCashReceptacle(OP, ETitlesIds.DepositCashServerBank);

            // DepositFunds takes no arguments; the receptacle built above carries the operator
            // context and title.
            CommandResult result = receptacle.DepositFunds();

            if (result.IsFailed)
                CMLogger.LightLog(() => String.Format("Deposit Cash Server Bank failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }
    }

    /// <summary>
    /// All petty cash transfers share the PettyCashTransfer privilege with the TransferCash
    /// authorization and run the same flow. Subclasses only pick the destination.
    /// </summary>
    internal abstract class PettyCashTransferHandler : PettyCashBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get
            {
                return TransactionPrivileges.PettyCashTransfer;
            }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get
            {
                return EAuthorizationIds.TransferCash;
            }
        }

        /// <summary>
        /// Like AdjustPettyCashCountSheet, this calls the shared check directly: a connection is
        /// required and the waste test is not run.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            CommandResult result = AllowCashManagementOperation(false);

            if (result.IsFailed)
                return result;

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CMLogger.LightLog(() => "Transfer from Petty Cash");

            PettyCashReceptacle receptacle = new PettyCashReceptacle(OP, ETitlesIds.TransferPettyCash);

            // SetDestinationReceptacle is called once per run, so each transfer gets a freshly
            // built destination with the TransferPettyCash title.
            CommandResult result = receptacle.Transfer(SetDestinationReceptacle(), EActionIds.TransferPettyCashStr);

            if(result.IsFailed)
                CMLogger.LightLog(() =>String.Format("Transfer from Petty Cash failed: {0}", result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));

            return result;
        }

        /// <summary>
        /// Builds the destination receptacle handed to Transfer.
        /// </summary>
        protected abstract BaseReceptacle SetDestinationReceptacle();
    }

    internal class TransferFromPettyCashToTill : PettyCashTransferHandler
    {
        protected override BaseReceptacle SetDestinationReceptacle()
        {
            return new TillReceptacle(OP, ETitlesIds.TransferPettyCash);
        }
    }

    internal class TransferBetweenPettyCash : PettyCashTransferHandler
    {
        protected override BaseReceptacle SetDestinationReceptacle()
        {
            return new PettyCashReceptacle(OP, ETitlesIds.TransferPettyCash);
        }
    }

    internal class TransferFromPettyCashToSafe : PettyCashTransferHandler
    {
        protected override BaseReceptacle SetDestinationReceptacle()
        {
            return new SafeReceptacle(OP, ETitlesIds.TransferPettyCash);
        }
    }

    internal class TransferFromPettyCashToServerBank : PettyCashTransferHandler
    {
        protected override BaseReceptacle SetDestinationReceptacle()
        {
            return new ServerBankReceptacle(OP, ETitlesIds.TransferPettyCash);
        }
    }
    /// <summary>
    /// Hands Transfer a null destination.
    /// </summary>
    internal class TransferFromPettyCash : PettyCashTransferHandler
    {
        protected override BaseReceptacle SetDestinationReceptacle()
        {
            return null;
        }
    }
}
