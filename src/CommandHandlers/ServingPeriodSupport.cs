/*
 * Holds the serving-period steps shared by the change handlers: the privilege check, a selection
 * prompt built from the revenue center's serving periods, and applying the chosen period to the
 * session. AllowAutomatic must be set before GetServingPeriod, because the list it builds reads
 * the flag.
 */
using System.Collections.Generic;

using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    class ServingPeriodSupport
    {
        OpsProcessor OP;
        DataStoreClient DS;

        /// <summary>
        /// When true, GetList adds an automatic entry under key 0.
        /// </summary>
        internal bool AllowAutomatic;

        internal bool CheckPrivilege()
        {
            return OP.CheckEmployeePmcPriv(new PmcPrivileges[1] { PmcPrivileges.ChangeServingPeriod },
                EAuthorizationIds.ChangeServingPeriod);
        }

        /// <summary>
        /// The current period is set before menu levels are derived from it; the last action names
        /// the period, and the event args are marked as a change event before they are raised.
        /// </summary>
        internal void UpdateStateAndLastAction(DbServingPeriod period, OpsChangeServingPeriodEventArgs args)
        {
            this.OP.CheckSession.CurrentServingPeriod.Set(period);
            this.OP.CheckSession.SetMenuLevelsFromCurrentServingPeriod();

            this.OP.LastAction = new Elmetor.Ops.State.Action(this.OP.Text, EActionIds.ServingPeriodChange,
                 period.Name);

            args.SetChangeServingPeriodEvent();
            this.OP.RaiseEvents(args);

        }

        internal ServingPeriodSupport(OpsProcessor op, DataStoreClient ds)
        {
            this.OP = op;
            this.DS = ds;
        }

        /// <summary>
        /// period remains a new empty record unless a listed period is chosen; cancelling the
        /// prompt, or choosing a number that matches no entry, returns Cancelled.
        /// </summary>
        internal CommandResult GetServingPeriod(out DbServingPeriod period)
        {
            period = new DbServingPeriod();
            SelectionRequest request = new SelectionRequest();
            request.Init(this.OP.Text, ETitlesIds.ServingPeriod, EPromptsIds.EnterServingPeriod);
            SortedList<int, DbServingPeriod> list = this.GetList();
            // An empty list fails before any prompt is shown.
            if (list.Count == 0)
                return new CommandResult(EErrorIds.NoValidServingPeriodToSelectFrom);

            foreach (DbServingPeriod p in list.Values)
            {
                // The entry with object number 0 is shown with the translated Automatic title
                // instead of a name.
                if (p.ObjectNumber == 0)
                {
                    TransTextString text = new TransTextString(ETitlesIds.Automatic, this.OP.Text);
                    request.Add(p.ObjectNumber, text);
                }
                else
                    request.Add(p.ObjectNumber, p.Name);
            }

            this.OP.RunRequest(request);
            if (request.SelectedEntry == null)
                return CommandResult.Cancelled;

            foreach (DbServingPeriod p in list.Values)
            {
                // The selected number is matched back to the list by object number.
                if (p.ObjectNumber == (int)request.SelectedEntry.Number)
                {
                    period = p;
                    return CommandResult.Success;
                }
            }

            return CommandResult.Cancelled;
        }
        /// <summary>
        /// Returns the periods keyed and sorted by object number.
        /// </summary>
        private SortedList<int, DbServingPeriod> GetList()
        {
            // add each serving period
            SortedList<int, DbServingPeriod> list = new SortedList<int, DbServingPeriod>();
            if (this.AllowAutomatic)
            {
                list.Add(0, new DbServingPeriod());
            }

            List<DbServingPeriod> dbPeriods = this.DS.ReadServingPeriods((int)this.OP.CheckSession.RvcConfig.RevCtrID);
            foreach (DbServingPeriod p in dbPeriods)
            {
                // Periods with a blank name in the current language are left out, and a key
                // already present wins, so with AllowAutomatic a configured period numbered 0 is
                // dropped, as is any later duplicate number.
                if (!StringUtils.IsBlank(p.Name.GetText(OP.CurrentLangId))
                    && !list.ContainsKey(p.ObjectNumber))
                {
                    list.Add(p.ObjectNumber, p);
                }
            }
            return list;
        }

    }
}
