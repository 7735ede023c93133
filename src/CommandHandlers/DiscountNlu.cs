/*
 * Applies a discount chosen by its NLU number rather than by its object number. GetNluNum takes
 * the NLU from typed keyboard input, or else from a selection list built by GetDiscountNluList.
 * ReadDiscountByNLU then loads the first eligible discount with that NLU into DiscInfo.
 * Eligibility depends on a nonzero NLU, passing the menu-level check and the activation type, and
 * it is judged the same way in both the list and the final lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    internal class DiscountNlu : DiscountBase
    {
        /// <summary>
        /// A failure from either step is returned unchanged; on success, any detail in the lookup
        /// result is replaced by a plain Success.
        /// </summary>
        protected override CommandResult FindDiscount()
        {
            int nluNum;
            CommandResult result = GetNluNum(out nluNum);
            if (result.IsFailed)
            {
                return result;
            }

            result = ReadDiscountByNLU(nluNum);
            return result.IsFailed ? result : CommandResult.Success;
        }
        private CommandResult GetNluNum(out int nluNum)
        {
            nluNum = 0;

            // Typed input takes precedence over the list. The keyboard buffer is cleared whether
            // or not the read succeeds.
            if (!KeyboardData.IsEmpty)
            {
                if (!KeyboardData.Read(out nluNum, 1, 999999999, OP.OpsNumberFormatInfo))
                {
                    KeyboardData.Clear();
                    return KeyboardData.LastReadResult;
                }

                KeyboardData.Clear();
                return CommandResult.Success;
            }

            // With nothing typed, the picklist is built from GetDiscountNluList, which already
            // holds at most one discount per NLU.
            IEnumerable<DbDiscount> discList = GetDiscountNluList().Values;

            if (discList == null || discList.Count() == 0)
            {
                return new CommandResult(EErrorIds.NoDiscountFound);
            }

            SelectionRequest request = new SelectionRequest(new Dictionary<long, SelectionRequestEntry>());
            request.Init(OP.Text, ETitlesIds.DiscountNlu, EPromptsIds.SelectDiscount);

            DbRvcFormatParameter formatParm = CS.RvcParm.Format;

            // HelpSort 1 orders entries by name in the current language and 2 by NLU. Any other
            // value keeps the SortedList order, which is already ascending NLU.
            if (formatParm.HelpSort == 1)
            {
                discList = discList.OrderBy(d => d.Name.GetString(CS.CurrentLangId)).ToList();
            }
            else if (formatParm.HelpSort == 2)
            {
                discList = discList.OrderBy(d => d.Nlu).ToList();
            }

            foreach (DbDiscount d in discList)
            {
                // The entry number is the NLU itself, so the selected entry's number can be used
                // directly as the NLU.
                request.Add((long)d.Nlu, d.Name);
            }

            if (request.Entries.Count == 0)
            {
                return new CommandResult(EErrorIds.NoDiscountFound);
            }

            OP.RunRequest(request);
            if (request.SelectedEntry == null)
            {
                // Closing the list without choosing anything cancels the command instead of
                // failing it.
                return CommandResult.Cancelled;
            }

            nluNum = (int)request.SelectedEntry.Number;
            return CommandResult.Success;
        }

        /// <summary>
        /// Skips discounts with NLU 0, those failing the menu-level check and those that activate
        /// automatically on any check. When several share an NLU, the lowest object number is kept;
        /// for example, objects 7 and 3 both with NLU 5 leave object 3 in the list.
        /// </summary>
        private SortedList<int, DbDiscount> GetDiscountNluList()
        {
            SortedList<int, DbDiscount> list = new SortedList<int, DbDiscount>();
            List<DbDiscount> discounts = DS.ReadAllDiscounts();
            foreach (DbDiscount d in discounts)
            {
                if (d.Nlu == 0 || CheckDiscountMenuLevels(d).IsFailed || d.ActivationType == DiscountAutoActivitation.AutoAnyCheck) { continue; }
                if (!list.ContainsKey(d.Nlu))
                {
                    list.Add(d.Nlu, d);
                    continue;
                }

                DbDiscount curDisc = list[d.Nlu];
                if (d.ObjectNumber < curDisc.ObjectNumber)
                {
                    list[d.Nlu] = d;
                }
            }

            return list;
        }

        private CommandResult ReadDiscountByNLU(int nluNumber)
        {
            List<DbDiscount> discountsByNLU = DS.ReadDiscountByNlu(nluNumber);
            // A null list is reported as an invalid discount number, together with the data
            // store's last result.
            if (discountsByNLU == null)
            {
                return new CommandResult(EErrorIds.InvalidDiscountNumber, DS.LastDataStoreResult);
            }

            // the list is in the rec order; PL needs to be by ObjNum
            SortedDictionary<int, DbDiscount> sortedDiscountsByNLE = new SortedDictionary<int, DbDiscount>();
            foreach (DbDiscount d in discountsByNLU)
            {
                // If two records share an object number, the indexer keeps the later one rather
                // than throwing.
                sortedDiscountsByNLE[d.ObjectNumber] = d;
            }

            // The first discount in ascending object-number order that passes the menu-level check
            // wins; discounts that activate automatically on any check come last, as the list leaves them out.
            foreach (DbDiscount d in sortedDiscountsByNLE.Values.OrderBy(d => d.ActivationType == DiscountAutoActivitation.AutoAnyCheck))
            {
                if (CheckDiscountMenuLevels(d).IsSuccess)
                {
                    // The discount that passes is loaded into DiscInfo, and searching stops there.
                    DiscInfo.Initialize(d, DS);
                    return CommandResult.Success;
                }
            }

            // Reached both when no record has this NLU and when every record fails the menu-level
            // check.
            return new CommandResult(EErrorIds.InvalidDiscountNumber);
        }
    }
}
