/*
 * Handles the void and return decisions of the menu item orderer, clamps required condiment
 * counts, and builds descriptive strings for debug logging. SetVoidAndReturnState copies the line
 * and transaction void/return flags onto the item being ordered. CheckVoidAndReturnPrivileges uses
 * those flags, and where a voidable parent sits, to decide which privilege to demand, and fills
 * m_AuthEmployeeId and m_VoidReason. The Format helpers chain from a detail to its master record
 * and down to one common string shape. FormatLevel produces text only while the static LogEnabled
 * flag is on, which DisableLog switches off for a scope. Two adapters let one price-total
 * interface read and write either an in-progress item or an existing child detail.
 */
using Elmetor.Common;
using Elmetor.Ops.CommandHandlers;
using SimphonyUtilities.Common;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using System;
using System.Linq;
using ElmetorException = Elmetor.Common.Exceptions.ElmetorException;
using Elmetor.Ops.Void;

namespace Elmetor.Ops.Operations
{
    // Encapsulation of CRUD operations for adding and modifying menu items and combos on orders

    internal partial class MenuItemOrderer
    {
        /// <summary>
        /// Void is set when either the line-void or the transaction-void flag is on, and Return
        /// likewise from the item or transaction return flag. Condiments then derive their final
        /// flags from m_ParentMiDetail, while other items pass through the combo meal handler.
        /// </summary>
        private void SetVoidAndReturnState(MenuItemInstanceData miData)
        {
            // void and return flags passed on main calls
            miData.Void = CS.LineFlags.TF_VOID || CS.TF_TRANS_VOID;
            miData.Return = CS.TF_RETURN || CS.TF_TRANS_RETURN;

            if (miData.MiClass.Cndmnt)
            {
                miData.SetVoidAndReturnFlags(m_ParentMiDetail);
            }
            else
            {
                //we already know if it's be voided or not, so why call SetVoidAndReturnFlags
                //here?  Well because it also sets up OtherState so that we know if it should
                //be added to the void/return detail record or to an email action.
                CS.ComboMeal.SetVoidAndReturnFlags(miData, m_ParentMiDetail);
            }
        }

        /// <summary>
        /// Returns Success, Cancelled or a failed void-reason result, and sets m_AuthEmployeeId and
        /// m_VoidReason as a side effect. The checks run in a fixed order and the first match wins.
        /// Condiments, replacement of an existing parent, a transaction-wide void or return, no
        /// void or return at all, and line void together with return all succeed without prompting.
        /// Only a lone line void or a lone return reaches the authorization and reason prompts.
        /// </summary>
        private CommandResult CheckVoidAndReturnPrivileges()
        {
            if (m_MiData.MiClass.Cndmnt)
            {
                // condiment settings rely on parent's settings
                return CommandResult.Success;
            }

            // When there is no parent detail, nothing is copied and the result is still Success.
            if (ReplacingExistingParent())
            {
                if (m_ParentMiDetail != null)
                {
                    // we don't want to reset the printing state, but do re-read authorization and reason
                    m_AuthEmployeeId = m_ParentMiDetail.AuthEmployeeID;
                    // The parent's stored reason id is resolved against the current revenue
                    // center; an unknown id yields an empty reason rather than an error.
                    m_VoidReason = GetVoidReasonFromParent((int)m_ParentMiDetail.VoidReasonID);
                }
                return CommandResult.Success;
            }

            // if order is a returned order, check authorization and reason
            if (CS.TF_TRANS_VOID || CS.TF_TRANS_RETURN)
            {
                // check employee/perms, use last authorizing employee
                m_AuthEmployeeId = CS.TransactionVoidAuthEmplId;
                // No per-item prompt is made here; the authorization and reason captured for the
                // whole transaction are reused.
                m_VoidReason = CS.TransactionVoidReason;
                return CommandResult.Success;
            }
            else if (!CS.LineFlags.TF_VOID && !CS.TF_RETURN)
            {
                // not involved in a transaction void or line-void
                return CommandResult.Success;
            }

            if (CS.LineFlags.TF_VOID && CS.TF_RETURN)
            {
                // Both flags together skip every prompt and leave m_AuthEmployeeId and
                // m_VoidReason as they were.
                return CommandResult.Success;
            }

            // the generic case: a single item transaction void or return
            bool isVoid = CS.LineFlags.TF_VOID;

            // we know this is a void or return of some sort

            // employee next steps are based on void and does the item have parents to print against
            if (CS.LineFlags.TF_VOID)
            {
                // A line void first needs the direct void privilege, and the authorizing employee
                // comes back through m_AuthEmployeeId; declining cancels the add. A lone return
                // skips this step.
                if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.PerformDirectVoidTransaction, OpsText.EAuthorizationIds.TF_EMP_TRANS_VOID_IND, out m_AuthEmployeeId))
                {
                    return CommandResult.Cancelled;
                }
            }

            // A valid id of 0 means no separate authorizer was entered, so the signed-in employee
            // is recorded. The same step is repeated below because the second authorization can
            // overwrite the id.
            if (m_AuthEmployeeId.Valid && m_AuthEmployeeId.Value == 0)
            {
                // If there is no employee id entered use signed in employee 
                m_AuthEmployeeId = OP.CheckSession.EmplSession.Employee.EmployeeID;
            }

            // The status is computed from the item being ordered and the guest check's current
            // detail list.
            var voidStatus = CommandHandlers.Void.VerifyParentExistsForDirectVoid(new MenuItemVoidChecker(this.m_MiData), CS.GuestCheck.Detail);

            var privilege = TransactionPrivileges.None;
            OpsText.EAuthorizationIds authMsg = default(OpsText.EAuthorizationIds);
            var isReturn = CS.TF_RETURN;

            // With no voidable parent, the item is treated as lost to consumption. A parent in an
            // earlier round calls for cancellation, or for non-tender on a return. A parent in the
            // current round, or any other status, calls for modify-item, or for non-tender on a
            // return.
            switch (voidStatus)
            {
                case CommandHandlers.Void.VoidParentStatus.NoVoidableParent:
                    privilege = TransactionPrivileges.PerformLoseAlreadyPreparedItemsTransaction;
                    authMsg = OpsText.EAuthorizationIds.TF_EMP_LOST_TO_CONSUMPTION_IND;
                    break;

                case CommandHandlers.Void.VoidParentStatus.VoidableParentExistsInPreviousRound:
                    privilege = isReturn ? TransactionPrivileges.PerformNonTenderTransaction : TransactionPrivileges.PerformCancellationTransaction;
                    authMsg = isReturn ? OpsText.EAuthorizationIds.TF_EMP_TRANS_RETURN_IND : OpsText.EAuthorizationIds.TF_EMP_TRANS_VOID_SEP_RND_IND;
                    break;

                case CommandHandlers.Void.VoidParentStatus.VoidableParentExistsInCurrentRound:
                default:
                    privilege = isReturn ? TransactionPrivileges.PerformNonTenderTransaction : TransactionPrivileges.PerformModifyItemTransaction;
                    authMsg = isReturn ? OpsText.EAuthorizationIds.TF_EMP_TRANS_RETURN_IND : OpsText.EAuthorizationIds.TF_EMP_TRANS_VOID_CUR_RND_IND;
                    break;
            }

            // if no privilege set, check existing state for print status, etc.
            if (privilege == TransactionPrivileges.None)
            {
                if (CS.TF_SEATS_TENDERED || CS.TF_SEATS_PRINTED)
                {
                    privilege = TransactionPrivileges.PerformCancellationTransaction;
                    if (CS.TF_SEATS_PRINTED)
                    {
                        authMsg = CS.TF_SEATS_PRINTED ? OpsText.EAuthorizationIds.TF_EMP_VOID_AFTER_PRINT_IND : OpsText.EAuthorizationIds.TF_EMP_VOID_AFTER_SENT_IND;
                    }
                }
            }

            // #23148, 22978 print swipe will log the person in if required
            // No privilege check needed for printing of an item, the sales privilege is enough
            if (privilege == TransactionPrivileges.PerformModifyItemTransaction)
            {
                // Modify-item is waived when the signed-in employee may issue an autosend, so a
                // current-round void then needs no further prompt; returns and the other statuses
                // are not affected.
                if (this.OP.SignedInEmployeeHasPrivilege(TransactionPrivileges.IssueAutosend))
                {
                    privilege = TransactionPrivileges.None;
                }
            }

            // check employee next steps are based on what privileges are required
            if (privilege != TransactionPrivileges.None)
            {
                // check authorization and reason
                if (!OP.CheckEmployeeTransAuth(privilege, authMsg, out m_AuthEmployeeId))
                {
                    // Declining here cancels even if the direct void check above passed. On
                    // success, m_AuthEmployeeId is replaced by this authorizer.
                    return CommandResult.Cancelled;
                }
            }

            if (m_AuthEmployeeId.Valid && m_AuthEmployeeId.Value == 0)
            {
                // If there is no employee id entered use signed in employee 
                m_AuthEmployeeId = OP.CheckSession.EmplSession.Employee.EmployeeID;
            }

            // isVoid came from the line-void flag, so a lone return asks for a Return reason. A
            // failed reason lookup is returned as is; otherwise m_VoidReason holds the chosen
            // reason.
            OpsVoidReasonEventArgs.ReasonType type = isVoid ? OpsVoidReasonEventArgs.ReasonType.Void : OpsVoidReasonEventArgs.ReasonType.Return;

            var getVoidReasonResult = this.OP.GetVoidReasonCode(type, isVoid, out m_VoidReason);
            if (getVoidReasonResult.IsFailed)
            {
                return getVoidReasonResult;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Only buckets with a maximum of 1 or more are checked, and counts are compared as
        /// absolute values so negative counts behave the same. Example: an adjusted max of 3 with 1
        /// already in the bucket leaves 2, so a request for 3 fails with EX_CND_MAX_EXCEEDED. With
        /// an adjusted min of 2 and an empty bucket, an autofill condiment ordered as 1 becomes 2,
        /// or -2 if its count was -1. A count of 0 becomes +2, and counts above 1 are never
        /// autofilled.
        /// </summary>
        private static CommandResult DoMinMaxCheckAndAutofill(RequiredCondimentBucket reqBucket, DbMenuItemDetail condDetail)
        {
            // Verify max and min constraints, while also offering autofill.
            if (reqBucket.Definition.MaximumValue >= 1)
            {
                int newTotal = Math.Abs(condDetail.SalesCount);
                int max = reqBucket.AbsAdjustedMax - Math.Abs(reqBucket.ItemCount);

                // if requested more than remains
                if (newTotal > max)
                {
                    return new CommandResult(EErrorIds.EX_CND_MAX_EXCEEDED);
                }

                int min = reqBucket.AbsAdjustedMin - Math.Abs(reqBucket.ItemCount);
                // autofill only with 1 perhaps...?
                if (condDetail.Autofill && newTotal <= 1 && newTotal < min)
                {
                    condDetail.SetCount(Math.Sign(condDetail.SalesCount) >= 0 ? +min : -min);
                }
            }

            // If new count is 0 the item will be cleared out and will be normal final result as well.

            return CommandResult.Success;
        }

        

        /// <summary>
        /// Searches the void/return/waste reasons of the current workstation's revenue center and
        /// copies the first match's name, id and index. If the descriptor or the list is missing,
        /// or no entry matches, the returned reason keeps its default values.
        /// </summary>
        private DbVoidReason GetVoidReasonFromParent(int voidReasonID)
        {
            DbVoidReason reason = new DbVoidReason();
            DbRevenueCenterDescriptor rvcDescriptor = DS.ReadRevenueCenterDescriptors((int)OP.CurrentWsRvcId);
            if (rvcDescriptor != null && rvcDescriptor.VoidReturnWasteReason != null && rvcDescriptor.VoidReturnWasteReason.Count > 0 &&
                rvcDescriptor.VoidReturnWasteReason.Values.Any(d => d.DescID == voidReasonID))
            {
                var desc = rvcDescriptor.VoidReturnWasteReason.Values.First(d => d.DescID == voidReasonID);
                DbKey.VoidReasonID id = new DbKey.VoidReasonID(desc.DescID);
                reason.Name = desc.Name;
                reason.VoidReasonID = id;
                reason.VoidReasonIndex = (short)desc.ReasonIndex;
            }
            return reason;
        }

        /// <summary>
        /// Every Format overload ends in the same shape. For example, object 101 named Soup with id
        /// 5 in hierarchy 1 gives "#101 [Soup] (id 5, hs 1)". When the master can't be read, the
        /// bracketed id with a cannot-read-master note is returned instead.
        /// </summary>
        private string Format(DbMenuItemDetail dbDetail)
        {
            return Format(DataStoreClient.DbKeyMenuItemMasterId(dbDetail.MiDefMasterId));
        }

        private string Format(DbKey.MenuItemMasterID menuItemMasterID)
        {
            var mim = DS.ReadMenuItemMasterByID(menuItemMasterID);
            return mim == null ? "[" + menuItemMasterID + " (cannot read master)]" : Format(mim);
        }

        /// <summary>
        /// Same as the id-based overload, but the master is looked up by object number, which is
        /// what appears in the fallback text.
        /// </summary>
        private string FormatMaster(int menuItemMasterObjNum)
        {
            var mim = DS.ReadMenuItemMasterByNum(menuItemMasterObjNum);
            return mim == null ? "[" + menuItemMasterObjNum + " (cannot read master)]" : Format(mim);
        }

        private string Format(DbMenuItemMaster master)
        {
            return Format(master.ObjectNumber, master.Name, master.MenuItemMasterID.Value, master.HierStrucID);
        }

        private string Format(DbMenuItemClass miClass)
        {
            return Format(miClass.ObjectNumber, miClass.Name, miClass.MenuItemClassID.Value, miClass.HierStrucID);
        }

        private string Format(DbMenuLevel menuLevel)
        {
            return Format(menuLevel.ObjectNumber, menuLevel.Name, menuLevel.MenuLevelID.Value, menuLevel.HierStrucID);
        }

        private string Format(int objectNumber, DbStringEntry stringEntry, long id, long hierStrucID)
        {
            return string.Format("#{0} [{1}] (id {2}, hs {3})", objectNumber, stringEntry.ToString(), id, hierStrucID);
        }

        /// <summary>
        /// Prefixes the detail's description with a context label and an index. For example,
        /// context Add and index 2 give "Add (2) #101 [Soup] (id 5, hs 1) ", with a trailing space
        /// left for appending.
        /// </summary>
        private string FormatDtl(string context, int index, DbMenuItemDetail dbDetail)
        {
            return context + " (" + index + ") " + Format(dbDetail) + " ";
        }

        // set the LogEnabled field to true in the debugger to get log output
        public static bool LogEnabled = false;

        /// <summary>
        /// Returns an empty string whenever LogEnabled is off, so callers can build log text
        /// unconditionally. A forced level adds the level's description and the name of the entry
        /// at that index after a dash, or "N(?)" when no entry exists. Other level types give only
        /// the type name, the word level and the number.
        /// </summary>
        private string FormatLevel(DbMenuLevel menuLevel, int level)
        {
            if (LogEnabled)
            {
                string desc = menuLevel.MenuLevelType.ToString() + " level ";
                if (menuLevel.MenuLevelType == MenuLevelType.Forced)
                {
                    desc += Format(menuLevel) + " : ";
                }
                desc += level;
                if (menuLevel.MenuLevelType == MenuLevelType.Forced)
                {
                    DbMenuLevelEntry menuLevelEntry = menuLevel.FindByIndex(level);
                    if (menuLevelEntry != null)
                    {
                        desc += "-" + menuLevelEntry.Name.ToString();
                    }
                    else
                    {
                        desc += "-" + level + "(?)"; // shouldn't happen
                    }
                }
                return desc;
            }
            return ""; // Don't log
        }

        /// <summary>
        /// Saves LogEnabled and switches it off on construction, then restores the saved value on
        /// Dispose. Wrapping code in a using block therefore silences FormatLevel for that scope,
        /// and nested uses unwind in order.
        /// </summary>
        private class DisableLog : IDisposable
        {
            private bool m_CurrentLogState;
            public DisableLog()
            {
                m_CurrentLogState = LogEnabled;
                LogEnabled = false;
            }

            public void Dispose()
            {
                LogEnabled = m_CurrentLogState;
            }
        }

        /// <summary>
        /// A common view of a line's count, fraction, total and weighing fields, so the same
        /// pricing code can work on either an item still being ordered or a detail already on the
        /// check. ParentSalesCount is read-only, and both implementations take it from the parent
        /// detail.
        /// </summary>
        private interface IDetailPriceTotal
        {
            int SalesCount { get; set; }
            int Numerator { get; set; }
            int Denominator { get; set; }
            decimal Total { get; set; }
            decimal Weight { get; set; }
            decimal Tare { get; set; }
            decimal WeighedItemsUnitPrice { get; set; }
            int ParentSalesCount { get; }
        }

        /// <summary>
        /// Wraps item data under construction, and every member except Tare writes straight through
        /// to it. Tare starts from the item definition's tare and is kept only in this wrapper, so
        /// setting it leaves the item data unchanged. Reading ParentSalesCount needs a non-null
        /// parent.
        /// </summary>
        private class MiInstancePriceTotal : IDetailPriceTotal
        {
            private MenuItemInstanceData m_MiData;
            private DbMenuItemDetail m_Parent;
            private decimal m_TareWeight;

            public MiInstancePriceTotal(MenuItemInstanceData miData, DbMenuItemDetail parent)
            {
                m_MiData = miData;
                m_Parent = parent;
                this.m_TareWeight = miData.MiDefinition.Tare;
            }

            public int SalesCount
            {
                get { return m_MiData.Count; }
                set { m_MiData.Count = value; }
            }

            public int Numerator
            {
                get { return m_MiData.Numerator; }
                set { m_MiData.Numerator = value; }
            }

            public int Denominator
            {
                get { return m_MiData.Denominator; }
                set { m_MiData.Denominator = value; }
            }

            public decimal Total
            {
                get { return m_MiData.Total; }
                set { m_MiData.Total = value; }
            }

            public decimal Weight
            {
                get
                {
                    return m_MiData.ItemWeight;
                }
                set
                {
                    m_MiData.ItemWeight = value;
                }
            }
            public decimal WeighedItemsUnitPrice
            {
                get
                {
                    return m_MiData.WeighedItemsUnitPrice;
                }
                set
                {
                    m_MiData.WeighedItemsUnitPrice = value;
                }
            }
            public decimal Tare
            {
                get
                {
                    return this.m_TareWeight;
                }
                set
                {
                    this.m_TareWeight = value;
                }
            }

            public int ParentSalesCount
            {
                get { return m_Parent.SalesCount; }
            }
        }

        /// <summary>
        /// Wraps an existing detail; every settable member, Tare included, reads and writes the
        /// detail itself, and ParentSalesCount needs a non-null parent.
        /// </summary>
        private class ChildDetailPriceTotal : IDetailPriceTotal
        {
            private DbMenuItemDetail m_Detail;
            private DbMenuItemDetail m_Parent;

            public ChildDetailPriceTotal(DbMenuItemDetail detail, DbMenuItemDetail parent)
            {
                m_Detail = detail;
                m_Parent = parent;
            }
            public int SalesCount
            {
                get { return m_Detail.SalesCount; }
                set { m_Detail.SalesCount = value; }
            }

            public int Numerator
            {
                get { return m_Detail.Numerator; }
                set { m_Detail.Numerator = value; }
            }

            public int Denominator
            {
                get { return m_Detail.Denominator; }
                set { m_Detail.Denominator = value; }
            }

            public decimal Total
            {
                get { return m_Detail.Total; }
                set { m_Detail.Total = value; }
            }

            public decimal Weight
            {
                get { return m_Detail.ItemWeight; }
                set { m_Detail.ItemWeight = value; }
            }
            public decimal Tare
            {
                get { return m_Detail.TareWeight; }
                set { m_Detail.TareWeight = value; }
            }

            public decimal WeighedItemsUnitPrice
            {
                get { return m_Detail.WeighedItemsUnitPrice; }
                set { m_Detail.WeighedItemsUnitPrice = value; }
            }

            public int ParentSalesCount
            {
                get { return m_Parent.SalesCount; }
            }
        }

        /// <summary>
        /// Unit abbreviations for weighed items, held as static strings.
        /// </summary>
        private static string WEIGH_UNIT_OUNCE = "OZ";
        private static string WEIGH_UNIT_KILO = "KG";
        private static string WEIGH_UNIT_POUND = "LB";
        private static string WEIGH_UNIT_GRAM = "G";
        /// <summary>
        /// Read once from the POS client registry when the class is first initialized, with false
        /// as the fallback; later registry changes are not re-read while the process runs.
        /// </summary>
        private static bool m_LogToOutputWindow = RegistryUtils.GetPosClientBoolValue(RegistryKeyConstants.MENU_ITEM_ORDERER_DEBUG, false);
    }
}
