/*
 * Lets an employee key in a barcode by hand and processes it as if it had been scanned.
 * AllowCommand requires a signed-in employee and may start a fast transaction. RunCommand prompts
 * for the barcode, stores it on the initiating command and wraps it in scanner data marked as
 * manually entered. It then hands that data to a BarcodeProcessor built for this handler.
 */
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.CommandHandlers
{
    /*
     * Base Class:                  CommandHandlerBase
     * Command Class:               CommandClasses.BarcodeEntry
     * Command Handler Class:       CommandHandlers.BarcodeEntry
     */

    class BarcodeEntry : CommandHandlerBase
    {
        /// <summary>
        /// A new processor is created on every RunCommand call.
        /// </summary>
        private BarcodeProcessor m_BarcodeProcessor;

        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoOperator()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            // Allowed as a transaction can be started via this command.
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // When the operator needs a check pickup, the command fails unless a transaction is
            // already active; after that, the same state test runs as in the other branch.
            if (CS.EmplSession.Operator.ChkPickupReqd)
            {
                // A transaction must be active when the operator requires a check pickup
                if (!CS.GuestCheck.CheckTransactionIsActive)
                {
                    return new CommandResult(EErrorIds.BarcodeRequired);
                }
                return TestState(TestEmployeeSignedIn | TestStartFastTransIfNeeded);
            }
            return TestState(TestEmployeeSignedIn | TestStartFastTransIfNeeded);

        }

        protected override CommandResult RunCommand()
        {
            m_BarcodeProcessor = new BarcodeProcessor(this);
          
            string strBarcode = GetBarcode();

            // A null barcode means the prompt was not completed, so the command is cancelled
            // rather than failed.
            if (strBarcode == null) return CommandResult.Cancelled;

            ScannerReaderData readData = new ScannerReaderData();
            readData.BarcodeString = strBarcode;
            InitiatingCommand.Data = strBarcode;
            readData.ManuallyEntered = true;

            return m_BarcodeProcessor.RunCommand(readData);
        }

        //Get Manual Entry of Barcode
        private string GetBarcode()
        {
            string strBarcode = null;
            NumericRequest request = new NumericRequest();

            // A numeric request bounded by the total-check-due range is used, and its text, not a
            // parsed number, becomes the barcode.
            request.Init(OpsProcessor.Text, ETitlesIds.BarcodeEntry, EPromptsIds.EnterBarcode, NumberRange.TotalChkDueRange);
            if (OpsProcessor.RunRequest(request))
            {
                strBarcode = request.Text;
            }
            return strBarcode;
        }
    }
}
