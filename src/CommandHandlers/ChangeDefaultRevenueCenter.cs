/*
 * Changes the workstation's default revenue center, allowed only before a transaction has begun.
 * RunCommand checks the PMC and change-default-revenue-center privileges, taken from the signed-in
 * employee's role or, with nobody signed in, through a manager override. It then lists the
 * hierarchy's revenue centers that belong to this workstation, with the current default
 * preselected. UpdateDefaultRevenueCenter runs the selection, posts the new default, and then
 * reloads workstation data, definitions and the serving period so the session continues under the
 * new revenue center.
 */
using System.Collections.Generic;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    class ChangeDefaultRevenueCenter : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee() { return true; }

        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            return this.TestState(TestTransNotBegun);
        }
        protected override CommandResult RunCommand()
        {
            if (this.CS.EmplSession.EmployeeSignedIn)
            {
                // Both privileges are required; lacking either one fails with CannotDoWithoutPriv.
                if (!this.CS.EmplSession.RolePrivileges.RunPmc || !this.CS.EmplSession.RolePrivileges.ChangeDefaultRevenueCenter)
                {
                    return new CommandResult(EErrorIds.CannotDoWithoutPriv);
                }
            }
            else
            {
                    // With no employee signed in, the PMC privilege check with a manager override
                    // decides; if it fails the command returns Cancelled.
                    if (!this.OP.CheckEmployeePmcPriv(
                            new [] { PmcPrivileges.RunPMC, PmcPrivileges.ChangeDefaultRevenueCenter },
                            EAuthorizationIds.MgrOverride))
                        return CommandResult.Cancelled;
            }

            SelectionRequest request = new SelectionRequest();

            request.Title = new TransTextString(ETitlesIds.ChangeDefaultRevenueCenter, this.OP.Text);
            request.Prompt = new TransTextString(EPromptsIds.SelRevenueCenter, this.OP.Text);

            List<DbVHierarchy> hierEntries = this.OP.DataStore.ReadAllVHierarchy();
            WsRevenueCenters WsRvcs = this.OP.TransactionState.UwsDef.RevenueCenters;
            foreach (DbVHierarchy hierEntry in hierEntries)
            {
                // Rows with revenue center ID 0 are skipped, as are rows not in the workstation's
                // list; if the workstation has no revenue center list, nothing is added.
                if ((hierEntry.RevCtrID != 0) && 
                    (WsRvcs != null) && 
                     WsRvcs.IsRvcInList(new RevCtrID(hierEntry.RevCtrID)))
                {
                    request.Add(hierEntry.ObjectNumber, hierEntry.Name, hierEntry.RevCtrID);
                    // Marks the current default so the list opens with it selected; the entry is
                    // found again by its object number.
                    if (hierEntry.RevCtrID == (int)this.OP.TransactionState.UwsDef.DefaultRevCtrID)
                    {
                        SelectionRequestEntry entry = request.FindByNum(hierEntry.ObjectNumber);
                        if (entry != null)
                        {
                            entry.IsSelected = true;
                        }
                    }
                }
            }

            return this.UpdateDefaultRevenueCenter(request);
        }

        private CommandResult UpdateDefaultRevenueCenter(SelectionRequest request)
        {

            if (this.OP.RunRequest(request) && (request.SelectedEntry != null))
            {
                int selRevCtrId = (int)request.SelectedEntry.ID;

                // Choosing the current default returns Success without posting or reloading
                // anything.
                if (selRevCtrId == (int)this.OP.TransactionState.UwsDef.DefaultRevCtrID)
                {
                    return CommandResult.Success ;
                }

                // The change is posted before any local state is touched, so a failed post returns
                // its error and leaves the workstation as it was.
                PosCore.Common.PosCoreResult updateDefRevCtrResult = this.OP.PostingInterface.UpdateWorkstationDefaultRevenueCenter(this.OP.TransactionState.UwsDef.WorkstationID.Value, selRevCtrId);
                if (updateDefRevCtrResult.IsFailed)
                {
                    return new CommandResult(updateDefRevCtrResult);
                }

                // Set only after the post has succeeded, followed by reloading the workstation
                // file, refreshing definitions for the new revenue center and resetting the
                // serving period.
                this.OP.UwsDef.OverrideDefaultRevCtrID = selRevCtrId;
                this.OP.SavedSubLevelIndex = this.OP.SavedMainLevelIndex = null;// this forces a full reload of the main screen
                DbWorkstation.ReloadFile(this.OP.DataStore);
                this.OP.RefreshDefinitions(new RevCtrID(selRevCtrId));
                this.OP.CheckSession.SetServingPeriod();
                OpsProcessor.SwitchedRevenueCenter = true;
            }
            // Success is also returned when the request is backed out of or nothing is selected.
            return CommandResult.Success;
        }        

        /// <summary>
        /// Returns Success for any revCtrId and changes nothing.
        /// </summary>
        CommandResult UpdateDefaultRevenueCenter(int revCtrId)
        {
            return CommandResult.Success;
        }
    }
}
