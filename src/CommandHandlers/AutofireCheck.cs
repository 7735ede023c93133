/*
 * Begins a check in autofire mode only when autofire is enabled for the revenue center, the
 * workstation is online, the employee may begin autofire checks and the transfer-line flag on the
 * check is not set. An autofire request stamped with DateTime.Now is started before the base
 * begin-check logic runs. If that request fails, the command stops before any check is begun.
 */
using Elmetor.Ops.DTO;
using Elmetor.Ops.OpsText;
using System;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    class AutofireCheck : BeginCheck
    {
        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Begin Autofire Check");
            if (!CS.GuestCheck.RvcParmDef.Autofire.EnableAutofire)
            {
                return new CommandResult(EErrorIds.AutofireGlobalDisabled);
            }
            if (OP.OfflineState.IsOfflineState)
            {
                return new CommandResult(EErrorIds.AutofireNotOffline);
            }
            if (!CS.EmplSession.RolePrivileges.BeginAutofireChk)
            {
                return new CommandResult(EErrorIds.Generic_NoAuth);
            }
            if (CS.GuestCheck.TF_PRINT_CHK_XFER_LINE)
            {
                return new CommandResult(EErrorIds.AutofireNotXfered);
            }

            CommandResult result = TenderMediaBase.InitiateAutofireRequest(OP, DateTime.Now);
            if (result.IsFailed)
            {
                return result;
            }
            // The result of beginning the check is returned to the caller; only a successful begin
            // sets the flag and reschedules the time to fire.
            result = base.RunCommand();
            if (result.IsSuccess)
            {
                CS.GuestCheck.TF_AUTOFIRE_CHECK_BEGUN_THIS_ROUND = true;
                if (CS.GuestCheck.IsDTOCheck)
                {
                    ChangePickupOrDeliveryDateTime.HandleNewPickupOrDeliveryDateTime(CS.GuestCheck.TimeToFire, OP, this);
                }
            }
            logger.End(result);
            return result;
        }

    }
}
