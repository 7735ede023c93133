/*
 * Lets an employee pick the active kitchen theme for this location outside a transaction.
 * RunCommand checks two role privileges and wraps the work in a logger. DoCommand asks the offline
 * state whether new operations are allowed; if so, GetAndApplyKitchenThemes lists the themes whose
 * revenue center group mask overlaps the current one. The chosen theme's ID is posted and applied
 * to the processor with one shared timestamp, then announced by event, journaled and followed by a
 * status update event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elmetor.Ops;
using Elmetor.Ops.Input;
using Elmetor.Ops.Operations;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.EventNotifications;
using Elmetor.PosCore;
using Task = System.Threading.Tasks.Task;

namespace Elmetor.Ops.CommandHandlers
{
    class SetActiveKitchenTheme : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // An active transaction replaces whatever TestState returned with TransActive.
            CommandResult result = TestState(TestEmployeeSignedIn | TestOnline);
            if (this.CS.GuestCheck.CheckTransactionIsActive)
                result = new CommandResult(EErrorIds.TransActive);
            return result;
        }

        protected override CommandResult RunCommand()
        {
            // Both the PMC privilege and the kitchen theme privilege are required.
            if ( !this.CS.EmplSession.RolePrivileges.RunPmc ||
                 !this.CS.EmplSession.RolePrivileges.SetActiveKitchenTheme)
                return new CommandResult(EErrorIds.NoKitchenPrivilege);

            // The logger is ended with the command's result.
            CLogger log = new CLogger("Set Kitchen Theme");
            CommandResult res = DoCommand();
            log.End(res);
            return res;
        }

        protected CommandResult DoCommand()
        {
            DbKdsTheme newKdsTheme = null;

            // See if we are in the correct offline state to run this command
            this.OP.OfflineState.DoNagMessage(this);
            // The nag message is shown before the offline check, and that check's result decides
            // whether the selection runs.
            CommandResult res =  null;            
            res = this.OP.OfflineState.IsNewOperationAllowed(this);
            
            // Selection available KDS Themes and apply if offline allows it 
            if (!res.IsFailed)
            {               
                res = GetAndApplyKitchenThemes(out newKdsTheme);
            }

            return res;
        }

       // Read and apply selected kds theme 
        private CommandResult GetAndApplyKitchenThemes(out DbKdsTheme kdsTheme)
        {
            kdsTheme = new DbKdsTheme();
            CommandResult result = null;


            // Get the list of kds themes for the RVC
            List<DbKdsTheme> kdsThemeList = GetKitchenThemeList();

            // Let the employee select a kds theme
            if (kdsThemeList.Count > 0)
            {
                SelectionRequest request = new SelectionRequest();
                request.Init(this.OP.Text, ETitlesIds.Theme, EPromptsIds.SelectKitchenTheme);
                // Entries are listed in object number order; number 0 gets the translated
                // no-confirm text and no theme data, while the others carry their theme record as
                // data.
                foreach (DbKdsTheme theme in kdsThemeList.OrderBy(x => x.ObjectNumber))
                {
                    if (theme.ObjectNumber == 0)
                    {
                        TransTextString text = new TransTextString(EConfirmIds.NoConfirm, this.OP.Text);
                        request.Add(theme.ObjectNumber, text); // DbKey 0 is not allowed
                    }
                    else
                    {
                        request.Add(theme.ObjectNumber, theme.Name, theme.KdsThemeID.Value, theme); // DbKey 0 is not allowed
                    }
                }
                
                if (request.Entries.Count > 0)
                {
                    this.OP.RunRequest(request);
                    if (request.SelectedEntry != null)
                    {
                        // A selection whose data is not a DbKdsTheme gives null here, and a null
                        // theme is sent as ID 0.
                        kdsTheme = request.SelectedEntry.Data as DbKdsTheme;

                        // One timestamp is shared by the posting, the local update and the event.
                        DateTime adjustedTime = DateTime.Now;

                        // The posting's result becomes the command result; the local update and
                        // the events below run whatever it returns.
                        result = Elmetor.Ops.KdsTheme.KdsThemeFuctions.UpdateActiveKitchenTheme(OP, kdsTheme == null ? 0 : kdsTheme.KdsThemeID.Value, adjustedTime,  false);
                        
                        this.OP.SetActiveKitchenTheme(kdsTheme, -1, adjustedTime);

                        OpsActiveKithenThemeEventArgs args = new OpsActiveKithenThemeEventArgs(kdsTheme == null ? 0 : kdsTheme.KdsThemeID.Value, adjustedTime);
                        this.OP.RaiseEvent(args);

                        // log to journal
                        this.OP.Journal.LogSetActiveKitchenThemeJournal(kdsTheme);

                        this.OP.UpdateStatusDataSet.RaiseEvent(new UpdateActiveKitchenThemeEvent(this.OP.OpsContext.WorkstationID));
                    }
                    else
                    {
                        // Closing the prompt without a choice cancels.
                        result = CommandResult.Cancelled;
                    }
                }
            }
            else
            {
                result = new CommandResult(EErrorIds.NoKitchenThemesAvailable);
            }

            return result;
        }

        // Get list of available kds themes for the location where the ops is executed
        private List<DbKdsTheme> GetKitchenThemeList()
        {
            List<DbKdsTheme> list = new List<DbKdsTheme>();

            // add a "do not change" item first
            list.Add(new DbKdsTheme());
            
            DS.ReadAllKdsThemes();            
            foreach (DbKdsTheme theme in DS.ReadAllKdsThemes())
            {
                // A theme qualifies when any position holds '1' in both masks: theme "0110" and
                // RVC "0011" share position 2. The loop runs over the length of the theme's mask
                // and stops at the first match, so each theme is added at most once.
                for (int i = 0; i < theme.RvcGroupMask.Length; i++)
                {
                    if ((theme.RvcGroupMask[i] == '1') && (OP.CheckSession.RvcConfig.RvcGroupMask[i] == '1'))
                    {
                        list.Add(theme);
                        break;
                    }
                }
            }

            return list;
        }
    }
}
