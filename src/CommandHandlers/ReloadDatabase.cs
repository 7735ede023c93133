/*
 * Provides command handlers that reload or refresh the workstation's database, or the
 * check-and-posting (CAP) service data, while a progress dialog is shown. ReloadDatabaseBase holds
 * the title, message and action IDs, which subclasses may overwrite before calling RunLive (local
 * reload or refresh) or RunCAPS (asks the CAP service on this workstation's host to reload).
 * ReloadDatabaseInternal saves workstation cash drawer, till and revenue center settings and
 * re-applies them after a full reload. ReloadCAPS keeps menu item availability across a CAP
 * reload. Errors are shown to the operator and returned as NoMessage.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using Elmetor.Ops.Communications;
    using Elmetor.Ops.OpsText;
    using Elmetor.Ops.Posting;
    using Elmetor.Ops.State;
    using Elmetor.PosCore.Common.Classes;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.Printing;
    using static Elmetor.PosCore.Printing.KdsDom;

    using System;
    using System.Collections.Generic;
    using System.Threading;

    class ReloadDatabaseBase : CommandHandlerBase
    {
        /// <summary>
        /// Defaults for the dialog text and last action; some subclasses replace them in RunCommand
        /// before opening the dialog.
        /// </summary>
        protected ETitlesIds TitleId = ETitlesIds.READ_DB;
        protected ETitlesIds MessageId = ETitlesIds.LOADING_DB;
        protected EActionIds ActionId = EActionIds.DB_RELOAD;

        /// <summary>
        /// Set when a matching CAP service was found and told to reload; RunCAPS reads it to choose
        /// between Success and Cancelled.
        /// </summary>
        private bool YesCheckandPosting;

        /// <summary>
        /// These overrides allow the command with no employee, transaction or operator, but
        /// AllowCommand still requires that no transaction has begun.
        /// </summary>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override bool AllowedWithNoOperator()
        {
            return true;
        }

        protected override CommandResult AllowCommand() => TestState(CommandHandlerBase.TestTransNotBegun);

        /// <summary>
        /// Reloads the local database when reload is true, otherwise refreshes it. The early return
        /// leaves result at its initial Success, so the finally block reloads the config file. An
        /// exception sets result to NoMessage and skips that step. The dialog is closed in every
        /// case.
        /// </summary>
        protected CommandResult RunLive(bool reload, bool prompt)
        {
            CommandResult result = CommandResult.Success;
            
            object progressControl = null;
            try
            {
                CLogger logger = new CLogger(this.TitleId.ToString());

                progressControl = this.OP.ApplicationContext.StartMessageDialogExt(this.OP.GetOpsText(this.TitleId), this.OP.GetOpsText(this.MessageId));

                int tick = Environment.TickCount;

                if (reload)
                {
                    DS.ReloadDatabase();
                }
                else
                {
                    DS.RefreshDatabase(true);
                }

                tick = Environment.TickCount;
                
                this.OP.LastAction = new Elmetor.Ops.State.Action(this.OP.Text, this.ActionId);
                logger.End(CommandResult.Success);

                // Reached only after the database work succeeded and the last action was recorded.
                this.OP.ReloadExtensibilityIfRequired();

                return CommandResult.Success;
            }
            catch (Exception ex)
            {
                this.OP.ShowError(ex.Message);
                result = CommandResult.NoMessage;
            }
            finally
            {
                if(result == CommandResult.Success) ReloadConfigFile(CS);
                
                this.OP.ApplicationContext.EndProgress(progressControl);
            }

            return result;
        }

        #region CAP Operations

        /// <summary>
        /// Returns Success only when a CAP service on this workstation's service host took the
        /// request, otherwise Cancelled. Exceptions are shown and return NoMessage.
        /// </summary>
        protected CommandResult RunCAPS(bool reload)
        {
            object progressControl = null;
            try
            {
                CLogger logger = new CLogger(this.TitleId.ToString());

                progressControl = this.OP.ApplicationContext.StartMessageDialogExt(this.OP.GetOpsText(this.TitleId), this.OP.GetOpsText(this.MessageId));

                int tick = Environment.TickCount;

                this.CheckAndSendToLocalCheckAndPosting(reload);

                if (this.YesCheckandPosting == true)
                {
                    tick = Environment.TickCount;
                    this.OP.LastAction = new Elmetor.Ops.State.Action(this.OP.Text, this.ActionId);
                    logger.End(CommandResult.Success);
                    return CommandResult.Success;
                }
                else
                {
                    return CommandResult.Cancelled;
                }
            }
            catch (Exception ex)
            {
                this.OP.ShowError(ex.Message);
                return CommandResult.NoMessage;
            }
            finally
            {
                this.OP.ApplicationContext.EndProgress(progressControl);
            }
        }

        /// <summary>
        /// Scans every service for a check-and-posting service in this property's hierarchy. The
        /// first one hosted on this workstation's service host gets the reload request and ends the
        /// scan. Each matching service hosted elsewhere before it shows OperationFailed, and the
        /// scan goes on.
        /// </summary>
        protected void CheckAndSendToLocalCheckAndPosting(bool reload)
        {
            long PosPropertyId = DS.Property_HierStrucID();
            List<DbService> Services = DS.ReadAllServices();
            for (int index = 0; index < Services.Count; index++)
            {
                DbService service = (DbService)Services[index];

                if ((long)service.HierStrucID == PosPropertyId && service.ServiceType == (int)EServiceType.CheckAndPosting)
                {
                    if (service.ServiceHostID == this.OP.UwsDef.ServiceHostID)
                    {
                        DS.ReloadCAPS(reload);
                        YesCheckandPosting = true;
                        break;
                    }
                    else
                    {
                        OP.ShowError(EErrorIds.OperationFailed);
                    }
                }
            }
        }

        #endregion CAP Operations
    }

    abstract class ReloadDatabaseInternal : ReloadDatabaseBase
    {
        protected abstract bool Prompt
        {
            get;
        }

        /// <summary>
        /// The saved settings are re-applied whatever RunLive returns, including after a failed
        /// reload.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            if (this.Prompt && !this.OP.AskQuestion(EConfirmIds.Reload))
            {
                return CommandResult.Cancelled;
            }
            
            // Save the current 'TillGuid' settings so that they can be re-applied after the reload
            DbKey.EmployeeID currEmpl1ID = this.OP.UwsDef.CashDrwrEmpl1ID;
            DbKey.EmployeeID currEmpl2ID = this.OP.UwsDef.CashDrwrEmpl2ID;
            int revenueCenterId = this.OP.UwsDef.OverrideDefaultRevCtrID;
            string uwsDrawerOneTillGuid = this.OP.UwsDef.DrawerOneTillGuid;
            string uwsDrawerTwoTillGuid = this.OP.UwsDef.DrawerTwoTillGuid;

            CommandResult result = this.RunLive(true, this.Prompt);

            // Update the 'TillGuid' if necessary
            Posting.Update.UpdateUwsCashDrawer(this.OP, 1, currEmpl1ID, CS, true);
            Posting.Update.UpdateUwsCashDrawer(this.OP, 2, currEmpl2ID, CS, true);

            // Restore the revenue center if applicable
            if (revenueCenterId > 0)
            {
                // This will update the database.
                this.OP.PostingInterface.UpdateWorkstationDefaultRevenueCenter((int)this.OP.UwsDef.WorkstationID, revenueCenterId);
            }

            // Restore the Workstation TillGuids if applicable.
            this.OP.UwsDef.DrawerOneTillGuid = uwsDrawerOneTillGuid;
            this.OP.UwsDef.DrawerTwoTillGuid = uwsDrawerTwoTillGuid;
            // Runs after both till GUIDs are written back, so the workstation's drawers are
            // updated with the restored values.
            Posting.Update.UpdateUwsCashDrawers(this.OP);

            // Put back the Menu Item 'out of stock' notifications for this terminal.
            if (this.OP.MenuItemSummaryList != null)
            {
                // Each entry's special count, out-of-stock flag and availability-check flag are
                // re-sent for this workstation; a null list skips the step.
                foreach (MenuItemSummaryEntry summaryEntry in this.OP.MenuItemSummaryList.Values)
                {
                   this.OP.PostingInterface.UpdateMenuItemAvailability(summaryEntry.MiDefId, summaryEntry.SpecialCount, summaryEntry.OutOfMenuItem,
                        summaryEntry.CheckMiAvailability, (int)CS.UwsDef.WorkstationID);
                }
            }

            return result;
        }
    }

    class ReloadDatabase : ReloadDatabaseInternal
    {
        /// <summary>
        /// ReloadDatabase asks for confirmation before reloading; ReloadDatabaseNoPrompt skips the
        /// question.
        /// </summary>
        protected override bool Prompt
        {
            get { return true; }
        }
    }

    class ReloadDatabaseNoPrompt : ReloadDatabaseInternal
    {
        protected override bool Prompt
        {
            get { return false; }
        }

    }

    /// <summary>
    /// Refreshes rather than reloads the local database; RefreshDatabaseLiveNoPrompt differs only
    /// in the flag passed to RunLive.
    /// </summary>
    class RefreshDatabaseLive : ReloadDatabaseBase
    {
        protected override CommandResult RunCommand()
        {
            this.TitleId = ETitlesIds.REFRESH_DB;
            this.ActionId = EActionIds.DB_REFRESH;

            return this.RunLive(false, true); // ask => true
        }
    }

    class RefreshDatabaseLiveNoPrompt : ReloadDatabaseBase
    {
        protected override CommandResult RunCommand()
        {
            this.TitleId = ETitlesIds.REFRESH_DB;
            this.ActionId = EActionIds.DB_REFRESH;

            return this.RunLive(false, false); //  ask => false
        }
    }

    class RefreshDatabase : ReloadDatabaseBase
    {
        /// <summary>
        /// Runs RefreshDatabase(false) with its own dialog text and records a full refresh as the
        /// last action. It then waits three seconds before reloading extensibility. Unlike RunLive,
        /// it does not reload the config file.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            object progressControl = null;
            try
            {
                this.TitleId = ETitlesIds.REFRESH_DB;
                this.MessageId = ETitlesIds.REFRESHING_DB;

                progressControl = this.OP.ApplicationContext.StartMessageDialogExt(this.OP.GetOpsText(this.TitleId), this.OP.GetOpsText(this.MessageId));

                this.DS.RefreshDatabase(false);
                this.OP.LastAction = new Elmetor.Ops.State.Action(this.OP.Text, EActionIds.DB_REFRESH_FULL);

                Thread.Sleep(3000);
                this.OP.ReloadExtensibilityIfRequired();
            }
            catch (Exception ex)
            {
                this.OP.ShowError(ex.Message);
                return CommandResult.NoMessage;
            }
            finally
            {
                this.OP.ApplicationContext.EndProgress(progressControl);
            }

            return CommandResult.Success;
        }
    }


    class UpdateDatabase : ReloadDatabaseBase
    {
        /// <summary>
        /// Refreshes the database with pending updates applied. If updates are still pending
        /// afterward, it applies them under the datastore lock.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            object progressControl = null;
            try
            {
                CLogger logger = new CLogger(this.TitleId.ToString());

                this.TitleId = ETitlesIds.UPDATE_DATABASE;
                this.ActionId = EActionIds.DB_REFRESH;
                 
                progressControl = this.OP.ApplicationContext.StartMessageDialogExt(this.OP.GetOpsText(this.TitleId), this.OP.GetOpsText(this.MessageId));

                this.DS.RefreshDatabase(true, ApplyPendingUpdates: true);

                // TryEnter waits at most 1500 ms; if the lock is not taken, pending updates stay
                // unapplied and the command still succeeds. Monitor.Exit runs only when the lock
                // was acquired.
                if (this.DS.PendingUpdateCount > 0 && Monitor.TryEnter(this.OP.DatastoreAccess, 1500))
                {
                    try
                    {
                        this.DS.ApplyPendingDbUpdates();
                    }
                    finally
                    {
                        Monitor.Exit(this.OP.DatastoreAccess);
                    }
                }
                
                // Here the config file is reloaded on every successful path, before the last
                // action and extensibility.
                ReloadConfigFile(CS);

                this.OP.LastAction = new Elmetor.Ops.State.Action(this.OP.Text, this.ActionId);
                logger.End(CommandResult.Success);

                this.OP.ReloadExtensibilityIfRequired();

                return CommandResult.Success;
            }
            catch (Exception ex)
            {
                this.OP.ShowError(ex.Message);
                return CommandResult.NoMessage;
            }
            finally
            {
                this.OP.ApplicationContext.EndProgress(progressControl);
            }
        }
    }

    /// <summary>
    /// Reload CAP data.
    /// </summary>
    class ReloadCAPS : ReloadDatabaseBase
    {
        protected override CommandResult RunCommand()
        {
            // prompt to confirm reloading
            if (!this.OP.AskQuestion(EConfirmIds.ReloadCAPS))
            {
                return CommandResult.Cancelled;
            }

            // before reloading, save away status of out-of-stock items from C&P since the data will be wiped out
            List<Elmetor.TotalsPosting.MenuItemSummary> miStatusList = MenuItemAvailabilityFunctions.GetMenuItemStatusFromCheckAndPosting(null, this.OP);


            // The availability snapshot is taken before this call and restored after it, whatever
            // it returns.
            CommandResult ret = RunCAPS(true);


            // after reload is done, need to clear out any residual MenuItemAvailStatus data in C&P
            // since the residual menu item data might be different from the new menu items from
            // reloading
            ClearCAPSMenuItemAvailabilityStatus();


            // restore the MenuItemAvailibilty list from C&P
            // doing this will push out updated out-of-stock information to all other terminals in the appplication
            RestoreCAPSMenuItemAvailabilityStatus(miStatusList);

            return ret;
        }


        /// <summary>
        /// Sends one request asking CAP to clear all menu item availability status for this
        /// workstation; nothing is sent while offline.
        /// </summary>
        private void ClearCAPSMenuItemAvailabilityStatus()
        {
            AppOfflineInfo offlineInfo = new AppOfflineInfo(this.OP);

            if (!offlineInfo.IsOffline)
            {
                Elmetor.TotalsPosting.ClearMenuItemAvailStatusParameter clearParam = new Elmetor.TotalsPosting.ClearMenuItemAvailStatusParameter();
                clearParam.DontNotify = true;               // DontNotify == false will notify to all terminals that the MI status cleared.
                clearParam.WorkstationID = (int)OP.UwsDef.WorkstationID;

                Elmetor.TotalsPosting.CGwObjEnvelope request = new Elmetor.TotalsPosting.CGwObjEnvelope();
                request.serializedObject = Serializer.ObjectToXml(clearParam);        // Clear all MI status

                Elmetor.TotalsPosting.CGwObjEnvelope response = new Elmetor.TotalsPosting.CGwObjEnvelope();

                this.OP.TransactionState.PostingInterface.SendToCheckAndPosting(Elmetor.LES.EGateway.EMsgTypes.ClearMenuItemAvailStatusReq,
                    request, response, offlineInfo);
            }
        }

        /// <summary>
        /// Replays each saved status as its own CheckMenuItemAvailableReq, with the special count
        /// narrowed to short. The menu master file is reloaded whenever the list has entries, even
        /// offline when no requests went out. A null or empty list does nothing.
        /// </summary>
        private void RestoreCAPSMenuItemAvailabilityStatus(List<Elmetor.TotalsPosting.MenuItemSummary> list)
        {
            if (list != null && list.Count > 0)
            {
                AppOfflineInfo offlineInfo = new AppOfflineInfo(this.OP);     // determine if offline or not
                if (!offlineInfo.IsOffline)
                {
                    foreach (Elmetor.TotalsPosting.MenuItemSummary entry in list)
                    {
                        Elmetor.TotalsPosting.CGwCheckMenuItemAvailableReq req = new Elmetor.TotalsPosting.CGwCheckMenuItemAvailableReq();
                        req.mMenuItemDbId = entry.MenuItemDbId;
                        req.mOrderCount = (short)entry.SpecialCount;
                        req.mCheckMenuItemAvailability = entry.CheckMenuItemAvailability;
                        req.mMenuItemUnavailable = entry.MenuItemUnavailable;
                        req.mWorkstationDbId = (int)CS.UwsDef.WorkstationID;

                        Elmetor.TotalsPosting.CGwCheckMenuItemAvailableRsp rsp = new Elmetor.TotalsPosting.CGwCheckMenuItemAvailableRsp();

                        this.OP.TransactionState.PostingInterface.SendToCheckAndPosting(Elmetor.LES.EGateway.EMsgTypes.CheckMenuItemAvailableReq,
                            req, rsp, offlineInfo);
                    }
                }

                // righ all MenuItem Availibility list was at local db, and then clear items at C&P, then receive with out-of-stock items to refresh the local db - so reread them off disk
                DbMenuItemDefinition.ReloadFile(this.OP.DataStore);            // reload the menu master file
            }
        }
    }

    /// <summary>
    /// Refresh CAP data.
    /// </summary>
    class RefreshCAPS : ReloadDatabaseBase
    {
        /// <summary>
        /// Uses the same dialog text as a live refresh, but sends the refresh to the CAP service
        /// instead of the local database.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            this.TitleId = ETitlesIds.REFRESH_DB;
            this.ActionId = EActionIds.DB_REFRESH;

            return this.RunCAPS(false);
        }
    }

}
