/*
 * Uncombos every combo meal on a check that is not shared, once the check has previous round
 * items, provided a configuration extension property enables the function. Nothing happens on
 * round 1 or when no parent menu item comes from a previous round. Meals are gathered first and
 * then uncomboed: every item of a consolidated entry without a question, and a single meal after
 * the previous round void permission, which is asked for until it has been given once. The result
 * is Success in every case except an unavailable function.
 */
using Elmetor.Ops.ComboMeal;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using System.Collections.Generic;

namespace Elmetor.Ops.CommandHandlers
{
    internal class UnComboAll : ComboMealBase
    {
        protected override CommandResult RunCommand()
        {
            if (!IsFunctionAvailable())
            {
                OP.ShowError(EErrorIds.INVALID_FUNCTION);
                return CommandResult.Cancelled;
            }

            return UnComboAllItems();
        }
        /// <summary>
        /// The function is available when the HIERARCHY_UNIT extension data has the named property
        /// at all; its value is never read.
        /// </summary>
        private bool IsFunctionAvailable()
        {
            string tableName = "HIERARCHY_UNIT";
            string propertyName = "TDLCustomConfigurationEnablePreviousRoundUnautocombo";
            DbKey.DbTableID tableID = OP.DataStore.GetTableSchemaID(tableName);
            return OP.DataStore.ReadExtensionDataProperty(tableID, propertyName) != null;
        }

        private CommandResult UnComboAllItems()
        {
            CheckSession cs = OP.CheckSession;

            bool hasPreviousRoundMeal = false;
            bool itemVoided = false;
            // Round 1 has no previous round, so there is nothing to uncombo.
            if (cs.GuestCheck.RoundNumber == 1)
            {
                return CommandResult.Success;
            }

            // The check continues only if some parent menu item is from a previous round.
            foreach (CheckDetailItem recordDetail in cs.GuestCheck.Detail.GetParentList())
            {
                if (recordDetail is DbMenuItemDetail && recordDetail.PrevRnd)
                {
                    hasPreviousRoundMeal = true;
                    break;
                }
            }
            if (!hasPreviousRoundMeal)
            {
                return CommandResult.Success;
            }

            cs.RemoveCurrentRoundAutomaticDiscountsTemporarily();
            // Combo meal parents are collected into a separate list before any of them is changed;
            // shared meals are left out.
            List<DbMenuItemDetail> comboMealsList = new List<DbMenuItemDetail>();
            foreach (CheckDetailItem recordDetail in cs.GuestCheck.Detail.GetParentList())
            {
                if (recordDetail is DbMenuItemDetail)
                {
                    DbMenuItemDetail mi = recordDetail as DbMenuItemDetail;
                    if (mi.IsComboMealParent && !mi.Shared)
                    {
                        comboMealsList.Add(mi);
                    }
                }                    
            }
            
            foreach (DbMenuItemDetail mi in comboMealsList)
            {
                SortedDetailBase sortedDetail = cs.SortedDetail.FindEntry(mi);
                if (sortedDetail != null)
                {
                    // Every item of a consolidated entry is uncomboed, with no permission request.
                    if (sortedDetail.Consolidated)
                    {
                        //Uncombo all items in consolidated entry
                        foreach (CheckDetailItem recordDetail in sortedDetail.DetailList)
                        {
                            UncomboHelper.UncomboMealAndClearSelections(OP, recordDetail as DbMenuItemDetail);
                        }
                    }
                    else
                    {
                        // Permission is requested until one meal gets it, and the remaining single
                        // meals are then uncomboed without asking. A refusal skips only that meal,
                        // and the next one asks again.
                        if (!itemVoided)
                        {
                            CommandResult cmdRes = cs.OptionallyGetPreviousRoundVoidPermissionWhenExistingItemChanging(mi);
                            if (cmdRes.IsFailed)
                            {
                                continue;
                            }

                            itemVoided = true;
                        }
                        UncomboHelper.UncomboMealAndClearSelections(OP, mi);
                    }
                }
            }
            
            // Skipped meals do not change the result.
            return CommandResult.Success;
        }
    }
}
