using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops;
using Elmetor.Ops.Operations.Check;

using System.Collections.Generic;
using Elmetor.PosCore.Common.Classes;
using System.Windows.Forms;
using System.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Starts guest tablet payment using settings parsed from the command arguments.
    /// </summary>
    internal class ConsumerPay : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }
        protected override CommandResult AllowCommand()
        {
            //will all normal commands together
            CommandResult cmdResult = TestState(TestValidSalesLevel | TestNotItemWeighed | TestCashierActive);
            // The first failing state test ends the check; the parent detail test runs only if
            // these pass.
            if (!cmdResult.IsSuccess)
            {
                return cmdResult;
            }

            cmdResult = ParentDetailIsComplete();

            return cmdResult;
        }

        protected override CommandResult RunCommand()
        {
            // If parsing fails the defaults of a fresh config object are used, since errors are
            // swallowed below.
            TabletPayConfig optionsConfig = new TabletPayConfig();
           
            //get the options arguments
            try
            {
                //call wrapped in try/catch so we know that calling the class handled failures
                optionsConfig.FromString(this.InitiatingCommand.Arguments);
            }
            catch
            {
                //nothing to do since the call internally handles faliures
            }
            //define the variables which will pass the options in the functions object
            List<int> shareCount = new List<int>();
            // Pay types are copied field by field so the operation does not share the config's
            // objects.
            List<ConsumerTenderMedia> payTypes = new List<ConsumerTenderMedia>();

            //set the variables from the options
            foreach (int value in optionsConfig.ShareCount)
            {
                shareCount.Add(value);
            }

            foreach (ConsumerTenderMedia media in optionsConfig.PayTypes)
            {
                ConsumerTenderMedia newType = new ConsumerTenderMedia();

                newType.IsEnabled = media.IsEnabled;
                newType.PayMethod = media.PayMethod;
                newType.CommandText = media.CommandText;
                payTypes.Add(newType);
            }

            //this is to disable selecting demo PAY if it is not enabled
            //This also will revert to the default behavior if no payment devices are enabled
            if(!optionsConfig.DemoPayEnabled)
            {
                //if demo pay is not enabled then do not show it:
                //if enabled pay methods are found then make sure one of them is not demo pay
                //if no enabled pay methods are found then the function will show the default "RTMS is disabled text"

                //NOTE: There may be a few (very few) times that a consumer payment device does not work with 
                //      demo pay running otherwise.  If this occurs then the consumer payment device MUST be disabled
                //      from the options file for all installations.

                if (!payTypes.Any(elem => elem.IsEnabled))
                {
                    //message for no enabled devices
                    OP.ShowMessage(OpsText.EConsumerPayIds.NOTENABLEDINANYWAY);
                    // With demo pay off and no enabled pay method, the command stops with a
                    // message instead of pushing the operation.
                    return CommandResult.Cancelled;
                }
                else if(payTypes.Any(elem => elem.IsEnabled && elem.PayMethod == ConsumerPayMethod.Demo))
                {
                    //if demo pay is enabled in options as well
                    OP.ShowMessage(OpsText.EConsumerPayIds.TENDERTYPENOTSUPPORTED);
                    // With demo pay off, an enabled demo pay method is rejected outright rather
                    // than filtered out.
                    return CommandResult.Cancelled;
                }
            }

            //pass all the information entered to the function
            Elmetor.Ops.Operations.Check.ConsumerPayOperation cpOp = new Ops.Operations.Check.ConsumerPayOperation(OP, optionsConfig.TipEnabled, optionsConfig.TipPercent, optionsConfig.ShareEnabled, shareCount, optionsConfig.DemoPayEnabled, payTypes);
            // The operation runs later from the request stack; this handler returns success once
            // it is queued.
            OP.PushStackableRequest(cpOp);

            return CommandResult.Success;
        }
    }
}
