/*
 * Decides whether an ordered menu item and its condiments may be accepted. IsItemComplete stores
 * the processor in the static mOP and classifies the item through CheckItemComplete and
 * CheckDetailComplete. It then turns an incomplete result into an error, a confirmation prompt, a
 * cancel or a logged success. CheckItemComplete and CheckDetailComplete read mOP, so
 * IsItemComplete must have set it before either is called. The missing condiment group number
 * flows back through the ref parameter so the error can name that group.
 */
using System.Collections.Generic;
using System.Linq;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.Operations;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.Common
{
    class MICompleteness
    {
        internal enum CompleteType
        {
            Complete = 0,
            AnonymousIncomplete,
            CondimentIncomplete,
        };

        static OpsProcessor mOP;

        internal static CommandResult IsItemComplete(OpsProcessor opsProcessor, DbMenuItemDetail parentDtl, bool noPrompts)
        {
            // Callers of this overload do not need the group number, so a local variable absorbs
            // it.
            int condimentGroupNum = 0;
            return IsItemComplete(opsProcessor, parentDtl, noPrompts, ref condimentGroupNum);
        }

        internal static CommandResult IsItemComplete(OpsProcessor opsProcessor, DbMenuItemDetail parentDtl, bool noPrompts, ref int condimentGroupNum)
        {
            mOP = opsProcessor;

            // A null detail is treated as nothing to check and yields Success.
            if (parentDtl != null)
            {
                CompleteType completeType = CheckItemComplete(parentDtl, ref condimentGroupNum);

                if (completeType == CompleteType.CondimentIncomplete)
                {
                    // Missing condiments become an error unless both the employee's role privilege
                    // and the detail's own AllowIncompleteBasedOnRole allow incomplete items. If
                    // either one is false, the item is blocked.
                    if (!mOP.CheckSession.EmplSession.RolePrivileges.AllowIncompleteItem || !parentDtl.AllowIncompleteBasedOnRole)
                    {
                        List<DbScreenLookup> lookups = mOP.DataStore.ReadAllScreenLookupsCached((int)mOP.CheckSession.RvcConfig.RevCtrID, (int)SluType.Condiment, mOP.WsDeviceType);
                        // Copied into a local because a lambda cannot capture a ref parameter.
                        int sluIndex = condimentGroupNum;
                        var group = lookups.FirstOrDefault(item => sluIndex == item.SluIndex);

                        // When no condiment screen lookup has a matching SluIndex, an empty string
                        // is passed as the group name.
                        return new CommandResult(OpsText.EErrorIds.CondimentRequired, group != null ? group.Name.GetText(mOP.CurrentLangId) : string.Empty, parentDtl.ExpandedName);
                    }
                    else
                    {
                        MenuItemOrderer.Log(mOP, "IsItemComplete - required condiments incomplete but moving on");
                    }
                }
                else if (completeType == CompleteType.AnonymousIncomplete)
                {
                    DbMenuItemClass itemClass = parentDtl.GetDbMenuItemClass(mOP.DataStore, (int)mOP.CurrentWsRvcId);
                    if (itemClass == null)
                    {
                        // Without its item class, an incomplete anonymous item cannot be judged,
                        // so the command is cancelled.
                        return CommandResult.Cancelled;
                    }

                    // When noPrompts is set, both class checks are skipped and the anonymous item
                    // is accepted.
                    if (itemClass.ItemMustBeComplete && !noPrompts)
                    {
                        return new CommandResult(EErrorIds.CompleteItemNeeded, parentDtl.ExpandedName);
                    }

                    if (itemClass.PromptIfIncomplete && !noPrompts)
                    {
                        // Declining the confirmation cancels the command. Accepting it falls
                        // through to the log entry and Success.
                        if (!mOP.AskQuestion(EConfirmIds.OpPrompt_ItemWillBeMissing, parentDtl.ExpandedName))
                        {
                            return CommandResult.Cancelled;
                        }
                    }

                    MenuItemOrderer.Log(mOP, "IsItemComplete - anonymous current item incomplete but moving on");
                }
            }

            return CommandResult.Success;
        }

        internal static CompleteType CheckItemComplete(DbMenuItemDetail parentDetail, ref int condimentGroupNum)
        {
            // The parent is checked first and the first non-complete result is returned. Child
            // condiments are checked only when the parent passes and the Cndmnt flag is set.
            CompleteType completeType = CheckDetailComplete(parentDetail, ref condimentGroupNum);
            if (completeType != CompleteType.Complete)
            {
                return completeType;
            }

            if (parentDetail.Cndmnt)
            {
                foreach (var childDetail in parentDetail.Condiments)
                {
                    completeType = CheckDetailComplete(childDetail, ref condimentGroupNum);
                    if (completeType != CompleteType.Complete)
                    {
                        return completeType;
                    }
                }
            }

            return CompleteType.Complete;
        }

        internal static CompleteType CheckDetailComplete(DbMenuItemDetail dbDetail, ref int condimentGroupNum)
        {
            if (dbDetail.IsAnonymousItem)
            {
                MenuItemOrderer.Log(mOP, "CheckItemComplete - anonymous item");
                return CompleteType.AnonymousIncomplete;
            }

            //  Handle receipt item case where we lost the menu item def
            foreach (var menuLevelNum in dbDetail.CustomLevels.Keys)
            {
                // Each custom level maps a menu level number to the index the item was ordered on.
                // That level is consulted only if it exists and has an entry at index + 1.
                DbMenuLevel dbMenuLevel = mOP.CheckSession.TransState.RvcMenuLevels.Read(menuLevelNum);
                if (dbMenuLevel != null)
                {
                    int levelIndex = dbDetail.CustomLevels[menuLevelNum];
                    DbMenuLevelEntry dbMenuLevelEntry = dbMenuLevel.FindByIndex(levelIndex + 1);   //  level entries are base 1, not 0
                    if (dbMenuLevelEntry != null)
                    {
                        // The entry must also report the same index before its anonymous flag
                        // counts. Missing levels or entries are skipped rather than treated as
                        // anonymous.
                        if (dbMenuLevelEntry.MenuLvlIndex == levelIndex)
                        {
                            if (dbMenuLevelEntry.Anonymous)
                            {
                                if (MenuItemOrderer.LogEnabled)
                                {
                                    MenuItemOrderer.Log(mOP, "CheckItemComplete - item ordered on menu level " + menuLevelNum + ":" + levelIndex + " which is, in fact, anonymous");
                                }

                                return CompleteType.AnonymousIncomplete;
                            }
                        }
                    }
                }
            }

            CondimentsSage sage = new CondimentsSage();
            sage.Initialize(mOP, dbDetail);

            // Each out call overwrites condimentGroupNum. After an incomplete result it holds the
            // group from the failing check; after Complete it holds whatever
            // AllowedBucketsSatisfied wrote last.
            if (!sage.RequiredBucketsSatisfied(out condimentGroupNum))
            {
                return CompleteType.CondimentIncomplete;
            }

            if (!sage.AllowedBucketsSatisfied(out condimentGroupNum))
            {
                return CompleteType.CondimentIncomplete;
            }

            return CompleteType.Complete;
        }
    }
}
