/*
 * Fires a tender media command immediately through the owning OpsProcessor. Fire wraps
 * FireTenderMedia, which sets the fire-now line flag and runs the command. Failures and exceptions
 * are shown to the user only when the processor is not in test mode.
 */
using System;

namespace Elmetor.Ops
{
    internal class FireNowProcessor : IFireNowProcessor
    {
        private OpsProcessor _opsProcessor;
        private bool _inTestMode;

        private FireNowProcessor()
        {
        }

        internal FireNowProcessor(OpsProcessor opsProcessor, bool isInTestMode = false)
        {
            _opsProcessor = opsProcessor;
            _inTestMode = isInTestMode;
        }

        private CommandResult FireTenderMedia(int tenderMediaID)
        {
            CommandResult result = CommandResult.Success;
            // An ID of zero returns an incomplete-command error whose arguments are the given ID
            // and the range 1 to 999999999.
            if (tenderMediaID == 0)
            {
                return new CommandResult(OpsText.EErrorIds.INCOMPLETE_COMMAND_STRING, new object[] { tenderMediaID, 1, 999999999 });
            }

            // The flag is set before processing so the tender command can see it is a fire-now
            // request. It is not reset here.
            _opsProcessor.CheckSession.LineFlags.TF_FIRE_NOW_TMED = true;
          
            OpsCommand opsCommand = new OpsCommand(OpsCommandType.TenderMedia)
            {
                Number = tenderMediaID
            };

            result = _opsProcessor.ProcessCommandPriorProcessor(opsCommand);          

            return result;
        }

        public CommandResult Fire(int tenderMediaID)
        {
            // Failure is the default so that an exception path returns a failed result.
            CommandResult result = CommandResult.Failure;
            try
            {
                result = FireTenderMedia(tenderMediaID);
                if (result.IsFailed && !_inTestMode)
                {
                    _opsProcessor.ShowError(result);
                    
                }
               
            }
            catch (Exception exp)
            {
                if (!_inTestMode)
                {
                    _opsProcessor.ShowException("Fire Now", exp);
                }   
            }
            return result;
        }
    }
}
