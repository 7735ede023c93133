using Elmetor.Ops.OpsText;
using Elmetor.Ops.Communications;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Common.Classes;


namespace Elmetor.Ops.CommandHandlers
{
    internal class Scanner : CommandHandlerBase
    {
        // Manages Barcode Processing's state
        BarcodeProcessor m_BarcodeProcessor;

        protected override bool AllowedWithNoEmployee() 
        { 
            return false; 
        }
        
        protected override bool AllowedWithNoOperator() 
        { 
            return false; 
        }
        
        // Command is allowed even if there is no guestcheck.
        protected override bool AllowedWithNoTransaction() 
        { 
            return  true; 
        }
        
        protected override bool AllowedInVoidMode() 
        { 
            return true; 
        }
        
        /// <summary>
        /// With a pickup count pending, a scan without an active check is refused before any state
        /// test runs. Otherwise both paths apply the same tests, which may start a fast
        /// transaction.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            // When the operator's drawer needs a pickup count, a scan is only accepted with an active transaction.
            if (CS.EmplSession.Operator.ChkPickupReqd)
            {                
                if (!CS.GuestCheck.CheckTransactionIsActive)
                {
                    return new CommandResult(EErrorIds.DrawerScanWithoutActiveCheck);
                }
                                                   
                // since the transaction is active let it pass thru.
                return TestState(TestEmployeeSignedIn | TestStartFastTransIfNeeded);
            }

            // Check to start a fast transaction if needed
            return TestState(
                TestEmployeeSignedIn | TestStartFastTransIfNeeded);
        }
            

        //
        // RunCommand
        //  This is the main worker method that runs the command. By the time it's been
        //  called we know its safe to run commands.
        //
        protected override CommandResult RunCommand()
        {
            // A fresh processor is made on every scan, so no barcode state carries over from one
            // scan to the next.
            m_BarcodeProcessor = new BarcodeProcessor(this);

            // The cast yields null when the command carries other data; the processor receives
            // that null unchanged.
            ScannerReaderData barcodeData = this.InitiatingCommand.Data as ScannerReaderData; 
            
            return m_BarcodeProcessor.RunCommand(barcodeData);
        }
    }
}
