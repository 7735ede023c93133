/*
 * Toggles transaction-void mode on the check session. Turning it on first passes the cashier,
 * idle, no-return, no-credit-card-posting and covers-entered state tests, while turning it off
 * needs no test. TurnOn refuses autofire checks and checks with unsent current-round items, then
 * collects an authorization and a void reason. It stores both along with the TF_TRANS_VOID flag,
 * and TurnOff resets all three. After a successful toggle in either direction, the detail display
 * is cleared according to the workstation option.
 */
using Elmetor.Ops.Communications;
using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.CommandHandlers
{
    internal class TransactionVoid : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return ( false );
        }


        protected override bool AllowedWithNoTransaction()
        {
            return ( true );
        }


        protected override CommandResult AllowCommand()
        {
            if ( CS.TF_TRANS_VOID == false )
            {
                return ( TestState( TestCashierActive      | 
                                    TestTransIdle          |
                                    TestNotTransReturn     |
                                    TestNotCreditCardPosting |
									TestCoversEntered) );
            }

            return ( CommandResult.Success );
        }


        protected override CommandResult RunCommand()
        {
            CommandResult result;

            if ( CS.TF_TRANS_VOID == true  )
            {
                result = TurnOff();
            }
            else
            {
                result = TurnOn();
            }

            // Runs for both directions of the toggle, but only when the toggle succeeded.
            if (result.ResultType == ResultType.Success )
            {
                OP.ClearDetailOnScreenWhenWorkstationOptionSaysNotTo(true);
            }

            return ( result );
        }


        protected CommandResult TurnOn()
        {
            if (CS.GuestCheck.DoNotPostTtl == true)
            {
                return ( new CommandResult(OpsText.EErrorIds.VoidTransactionCannotBeUsedOnAutoFires) );
            }

            if (CS.GuestCheck.AnyItemsInCurrentRound() == true)
            {
                return (new CommandResult(OpsText.EErrorIds.SendCheckBeforeInitiatingVoidTransactions));
            }

            PosCore.DataStore.DbRecords.DbKey.EmployeeID voidEmployeeID;
            // The employee group is passed and the authorizing employee id is returned. A refusal
            // cancels before the reason prompt.
            if ( OP.CheckEmployeeTransAuth( PosCore.DataStore.TransactionPrivileges.CanVoidTransactions, 
                                            OpsText.EAuthorizationIds.VoidTransaction,
                                            CS.EmplSession.Employee.EmplGroup, 
                                            null, 
                                            false, 
                                            out voidEmployeeID)==false )
            {
                return ( CommandResult.Cancelled );
            }

           PosCore.DataStore.DbRecords.DbVoidReason voidReason;
            CommandResult result = OP.GetVoidReasonCode( OpsVoidReasonEventArgs.ReasonType.NewLine, true, out voidReason );
            if ( result.IsFailed )
            {
                return ( result );
            }


            // The session changes only after both the authorization and the reason succeed. A
            // cancel at either prompt leaves transaction void off, with nothing partly stored.
            CS.TransactionVoidAuthEmplId = voidEmployeeID;
            CS.TransactionVoidReason     = voidReason;
            CS.TF_TRANS_VOID             = true;

            OP.LastAction = new Elmetor.Ops.State.Action( OP.Text, OpsText.EActionIds.TransactionVoid );

            return CommandResult.Success;
        }


        protected CommandResult TurnOff()
        {
            // Default-constructed values replace the stored employee and reason, so nothing from
            // the previous void mode carries over.
            CS.TransactionVoidAuthEmplId = new PosCore.DataStore.DbRecords.DbKey.EmployeeID();
            CS.TransactionVoidReason     = new PosCore.DataStore.DbRecords.DbVoidReason();
            CS.TF_TRANS_VOID             = false;

            OP.LastAction = new State.Action( OP.Text, OpsText.EActionIds.TransactionVoidOff );
            
            return ( CommandResult.Success );
        }
    }
}
