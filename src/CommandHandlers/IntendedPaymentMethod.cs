/*
 * Sets the open check's intended payment method from the numeric command argument, then has the
 * current delivery/takeout check info refresh its payment detail. The command needs an employee
 * and an open transaction, and it is refused while a closed check is being adjusted.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.OpsText;
using System;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.State;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using System.Data.SqlClient;
using EMC.Data.Constants;

namespace Elmetor.Ops.CommandHandlers
{
    internal class IntendedPaymentMethod : Elmetor.Ops.CommandHandlers.CommandHandlerBase
    {
        #region Overrides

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
            return TestState(TestNotClosedCheckAdjust);
        }

        protected override CommandResult RunCommand()
        {
            CommandResult r = CommandResult.Success;

            int intendedPaymentMethod = 0;

            // A missing or non-numeric argument fails with the not-defined error before the check
            // is touched, so the stored payment method keeps its previous value.
            if (String.IsNullOrEmpty(InitiatingCommand.Arguments) || !Int32.TryParse(InitiatingCommand.Arguments, out intendedPaymentMethod))
            {
                r = new CommandResult(EErrorIds.INTENDED_PAYMENT_METHOD_NOT_DEFINED);                
                return r;
            }
            
            // Argument 0 clears the choice, 1 selects pay at desk and 2 selects a pop-out
            // terminal. Any other number, such as 3 or -1, fails with the invalid error and skips
            // the refresh.
            switch(intendedPaymentMethod)
            {
                case 1:
                    CS.GuestCheck.IntendedPaymentMethod = DTOPaymentMethodType.PAY_AT_DESK;
                    break;
                case 2:
                    CS.GuestCheck.IntendedPaymentMethod = DTOPaymentMethodType.POP_OUT_TERMINAL;
                    break;
                case 0:
                    CS.GuestCheck.IntendedPaymentMethod = DTOPaymentMethodType.NOT_SET;
                    break;
                default:
                    r = new CommandResult(EErrorIds.INTENDED_PAYMENT_METHOD_INVALID);                    
                    return r;
            }

            if (r.IsFailed)
            {
                return r;
            }

            // This runs only after a valid value has been stored, so the refreshed payment detail
            // reflects the new choice.
            OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.RefreshPaymentDetail();
                        
            return r;
        }
        #endregion
    }
}
