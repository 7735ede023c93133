/*
 * Orders menu items onto the current guest check, moves the selection on from an item, and voids
 * condiments, while keeping an in-memory trace log. Each static entry point logs a start banner,
 * builds a short-lived MenuItemOrderer, and returns early if the constructor failed to load the
 * current parent item. Otherwise it runs the matching instance method and logs the result. The
 * constructor reads the check session's current parent item, its definition, class, master, price,
 * default condiment set and condiment helper into instance fields, so every instance method relies
 * on that state being loaded first. Ordering paths resolve one or more masters and hand them to
 * OrderMenuItem, and several entry points then set check-session flags so that totals and
 * automatic discounts are recalculated.
 */
using Elmetor.PosCore.DataStore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Common.Classes;
using Elmetor.LES.MWS.Utils;
using SimphonyUtilities.Common;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility;
using Elmetor.Ops.Common;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Void;
using Dt = Elmetor.PosCore.DataStore.DbRecords.DbTransMenuItemDetail;
using Elmetor.Ops.Posting;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops.Operations
{
    internal partial class MenuItemOrderer
    {
        /// <summary>
        /// Set only by the handler-based constructor; the constructor that takes an OpsProcessor
        /// leaves it null.
        /// </summary>
        CommandHandlerBase mHandler;
        OpsProcessor OP;
        CheckSession CS;
        DataStoreClient DS;
        KeyboardData KeyboardData;
        CountSpecification m_CountSpecification;

        MenuItemInstanceData m_MiData = new MenuItemInstanceData();
        /// <summary>
        /// Outcome of ReadParentMenuItem from construction; every entry point checks it before
        /// calling any instance method.
        /// </summary>
        CommandResult m_InitializationResult;

        DbKey.EmployeeID m_AuthEmployeeId;

        /// <summary>
        /// Parent-item fields filled by ReadParentMenuItemData for the check session's current
        /// parent item; they stay null when there is no current parent, so code using them needs a
        /// selected parent.
        /// </summary>
        DbMenuItemDetail m_ParentMiDetail;
        DbMenuItemDefinition m_ParentMiDefinition;
        DbMenuItemPrice m_ParentMiPrice;
        DbMenuItemClass m_ParentMiClass;
        DbMenuItemMaster m_ParentMiMaster;
        DefaultCondimentData m_ParentDefaultCondimentData;
        /// <summary>
        /// Built from the parent detail at construction, after the parent's definition and default
        /// condiment set have been read.
        /// </summary>
        CondimentsSage m_ParentCondimentsSage;
        /// <summary>
        /// Supplied by the caller or built with object number 0 by the master-group path, before
        /// OrderMenuItem runs.
        /// </summary>
        MenuItemNumberParameters m_Parameters;
        DbVoidReason m_VoidReason = new DbVoidReason();

        int m_CondimentGroup;
        /// <summary>
        /// Filled by reference from MICompleteness.CheckItemComplete; MoveOnToNextItem uses it to
        /// name the incomplete condiment group, and GetRequiredCondimentGroupSluIndex exposes it.
        /// </summary>
        int m_RequiredCondimentGroupSluIndex;

        
        bool m_SwitchingParent;
        /// <summary>
        /// Set to true only by AddByMenuItemNum, just before OrderMenuItem runs.
        /// </summary>
        bool m_AddMenuItem;
        bool m_InsideAutoOrderingParent;

        bool m_ReusedExistingItem;
        DbMenuItemDetail m_ReusedMiDetail;
        int m_DecrementingSpecialCount;

        #region // INITIALIZATION

        /// <summary>
        /// Called with the processor to read the app setting into the static LogEnabled flag. Both
        /// branches call WriteToLog directly, bypassing the LogEnabled check in Log, so the trace
        /// always records whether logging is on.
        /// </summary>
        internal static void Initialize(OpsProcessor op)
        {
            LogEnabled = AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.ENABLE_MENU_ITEM_ORDERER_LOG, false);

            if (LogEnabled)
            {
                WriteToLog("Log enabled in application settings", op);
            }

            else
            {
                WriteToLog("Log not enabled in application settings", op);
            }
        }

        #endregion

        #region // PUBLIC/INTERNAL METHODS

        /// <summary>
        /// Entry for ordering a master by object number from a command handler. A constructor
        /// failure is returned without a logged result line.
        /// </summary>
        internal static CommandResult OrderByMenuItemNum(CommandHandlerBase handler, MenuItemNumberParameters parameters)
        {
            OpsProcessor op = handler.OP;
            StartOperation(op, "Order menu item by object number {0}", parameters.ObjectNumber);
            var moi = new MenuItemOrderer(handler);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var r = moi.OrderByMenuItemNum(parameters);
            LogResult(op, r);
            return r;
        }


        /// <summary>
        /// Same flow as the handler overload, for callers that have only a processor and keyboard
        /// data; the instance's mHandler stays null.
        /// </summary>
        internal static CommandResult OrderByMenuItemNum(OpsProcessor OP, KeyboardData keyboardData, MenuItemNumberParameters parameters)
        {
            StartOperation(OP, "Order menu item by object number {0}", parameters.ObjectNumber);
            var moi = new MenuItemOrderer(OP, keyboardData);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var r = moi.OrderByMenuItemNum(parameters);
            LogResult(OP, r);
            return r;
        }

        /// <summary>
        /// Like ordering by number, but marks the instance as an add (m_AddMenuItem) and builds
        /// fresh parameters from the object number.
        /// </summary>
        internal static CommandResult AddByMenuItemNum(CommandHandlerBase handler, int objectNumber)
        {
            OpsProcessor op = handler.OP;
            StartOperation(op, "Add menu item by object number {0}", objectNumber);
            var moi = new MenuItemOrderer(handler);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var r = moi.AddByMenuItemNum(objectNumber);
            LogResult(op, r);
            return r;
        }

        internal static CommandResult OrderByMasterGroupNum(CommandHandlerBase handler, int objectNumber)
        {
            OpsProcessor op = handler.OP;
            StartOperation(op, "Order menu item master group {0}", objectNumber);
            var moi = new MenuItemOrderer(handler);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var r = moi.OrderByMasterGroupNum(objectNumber);
            LogResult(op, r);
            return r;
        }

        /// <summary>
        /// The parameters carry object number 0 and the barcode record; the master comes from the
        /// barcode's MiMasterObjNum.
        /// </summary>
        internal static CommandResult OrderByBarcode(CommandHandlerBase handler, OpsCommand initiatingCommand, DbBarcode barcodeDef)
        {
            OpsProcessor op = handler.OP;
            StartOperation(op, "Order menu item by barcode {0}", barcodeDef.ObjectNumber);
            var moi = new MenuItemOrderer(handler);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var parameters = new MenuItemNumberParameters(0);
            parameters.Barcode = barcodeDef;

            // Only scanner input carries the manual-entry flag; any other command data leaves
            // ManuallyEntered at its default.
            if (initiatingCommand.Data is ScannerReaderData)
            {
                parameters.ManuallyEntered = ( initiatingCommand.Data as ScannerReaderData).ManuallyEntered;
            }

            var r = moi.OrderByBarcode(parameters);
            // These two check-session flags are set whatever the ordering result was, including
            // failures.
            op.CheckSession.TF_RETURN = false;
            op.CheckSession.DoSortCheckDetail = true;

            LogResult(op, r);
            return r;
        }

        /// <summary>
        /// Both level-change entry points set the totals and auto-discount flags only when
        /// automatic discounts are active, and they do so even if the instance call failed.
        /// </summary>
        internal static CommandResult CheckToSwitchParentByLevel(CommandHandlerBase handler, DbMenuLevel menuLevel, int level)
        {
            OpsProcessor op = handler.OP;
            StartOperation(op, "Checking to switch parent by level {0} # {1}", menuLevel.Name, level);
            var moi = new MenuItemOrderer(handler);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var r = moi.CheckToSwitchParentByLevel(menuLevel, level);
            if (handler.CS.AutoDiscountsActive)
            {
                handler.CS.DoCalculateTotals = true;
                handler.CS.AddAutomaticDiscounts = true;
            }

            LogResult(op, r);
            return r;
        }

        internal static CommandResult CheckToOrderMasterGroupByLevel(CommandHandlerBase handler, DbMenuLevel menuLevel, int level)
        {
            OpsProcessor op = handler.OP;
            StartOperation(op, "Checking to order parent by level {0} # {1}", menuLevel.Name, level);
            var moi = new MenuItemOrderer(handler);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var r = moi.CheckToOrderMasterGroupByLevel(menuLevel, level);
            if (handler.CS.AutoDiscountsActive)
            {
                handler.CS.DoCalculateTotals = true;
                handler.CS.AddAutomaticDiscounts = true;
            }

            LogResult(op, r);
            return r;
        }

        /// <summary>
        /// No start banner is logged here. The instance call passes true, so detail selections are
        /// cleared when the move succeeds.
        /// </summary>
        internal static CommandResult MoveOnToNextItem(CommandHandlerBase handler)
        {
            OpsProcessor op = handler.OP;
            var moi = new MenuItemOrderer(handler);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var r = moi.MoveOnToNextItem(true);

            LogResult(op, r);
            return r;
        }

        internal static CommandResult UpdateDetailState(CommandHandlerBase handler)
        {
            OpsProcessor op = handler.OP;
            var moi = new MenuItemOrderer(handler);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var r = moi.UpdateDetailState();

            LogResult(op, r);
            return r;
        }

        /// <summary>
        /// The quantity is validated before an orderer is built. No keyboard entry gives
        /// QtyMust1OrGrtr, and a keyboard read that already hit the quantity limit returns
        /// ExceedsQtyLmt, without reading the parent item.
        /// </summary>
        internal static CommandResult UpdateSelectedItemCount(CommandHandlerBase handler)
        {
            CountSpecification parsedInputCount = new CountSpecification();
            parsedInputCount.Parse(handler.KeyboardData, handler.OP.OpsNumberFormatInfo);
            if (!parsedInputCount.HadEntry)
            {
                return new CommandResult(EErrorIds.QtyMust1OrGrtr);
            }

            if (handler.KeyboardData.LastReadResult.Id == EErrorIds.ExceedsQtyLmt)
                return new CommandResult(EErrorIds.ExceedsQtyLmt);

            OpsProcessor op = handler.OP;
            StartOperation(op, "Updating selected item count");
            var moi = new MenuItemOrderer(handler);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var r = moi.UpdateSelectedItemCount();
            
            LogResult(op, r);
            // On success the last action is built from the parent item loaded at construction, so
            // this relies on a current parent existing.
            if (r.IsSuccess)
            {
                handler.CS.OptionallyHideSummaryTotalsWhenCheckChanged();
                op.LastAction = new ActionMenuItem(op.Text, moi.m_ParentMiDetail.Cndmnt, moi.m_ParentMiDetail, moi.m_ParentMiDetail.Name,
                    handler.CS.BaseCurrencyDp,
                    op.OpsNumberFormatInfo);
            }

            // The discount flags are set whether or not the count update succeeded.
            if (handler.CS.AutoDiscountsActive)
            {
                handler.CS.DoCalculateTotals = true;
                handler.CS.AddAutomaticDiscounts = true;
            }

            return r;
        }

        /// <summary>
        /// Overload for a count already known; miDetail defaults to null and is passed straight to
        /// the instance method, which picks the target item.
        /// </summary>
        internal static CommandResult UpdateSelectedItemCount(CommandHandlerBase handler, int newCount, CheckDetailItem miDetail = null)
        {
            OpsProcessor op = handler.OP;
            StartOperation(op, "Updating selected item count (new count {0})", newCount);
            var moi = new MenuItemOrderer(handler);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var r = moi.UpdateSelectedItemCount(newCount, miDetail);

            LogResult(op, r);
            if (handler.CS.AutoDiscountsActive)
            {
                handler.CS.DoCalculateTotals = true;
                handler.CS.AddAutomaticDiscounts = true;
            }

            return r;
        }

        /// <summary>
        /// Unlike the other entry points, this sets AddAutomaticDiscounts without checking
        /// AutoDiscountsActive, and it logs no start banner here because the instance method logs
        /// its own.
        /// </summary>
        internal static CommandResult VoidCondiment(OpsProcessor OP, KeyboardData keyboardData, DbMenuItemDetail condimentDtl)
        {
            var moi = new MenuItemOrderer(OP, keyboardData);
            if (moi.m_InitializationResult.IsFailed)
            {
                return moi.m_InitializationResult;
            }

            var r = moi.VoidCondiment(condimentDtl);

            LogResult(OP, r);
            OP.CheckSession.AddAutomaticDiscounts = true;
            return r;
        }

        #endregion

        #region // PRIVATE METHODS

        /// <summary>
        /// Copies the processor, check session, data store and keyboard data from the handler, then
        /// loads the current parent item's data into the fields.
        /// </summary>
        MenuItemOrderer(CommandHandlerBase handler)
        {
            this.mHandler = handler;
            this.OP = handler.OP;
            this.CS = handler.OP.CheckSession;
            this.DS = handler.OP.DataStore;
            this.KeyboardData = handler.KeyboardData;
            m_InitializationResult = ReadParentMenuItem();
        }

        /// <summary>
        /// Loads the same parent state as the handler constructor, with mHandler left null.
        /// </summary>
        private MenuItemOrderer(OpsProcessor parent, KeyboardData keyboardData)
        {
            this.mHandler = null;
            this.OP = parent;
            this.CS = parent.CheckSession;
            this.DS = parent.DataStore;
            this.KeyboardData = keyboardData;
            m_InitializationResult = ReadParentMenuItem();
        }

        /// <summary>
        /// With no current parent (link 0) or a link that does not resolve to a menu item detail,
        /// it succeeds with the parent fields left empty. The unresolved case also clears the
        /// session's detail selections.
        /// </summary>
        CommandResult ReadParentMenuItem()
        {
            // The finally block clears the detail, definition and class fields whenever the body
            // leaves before failed is reset. That covers a failed ReadParentMenuItemData and any
            // exception thrown while reading.
            bool failed = true;
            try
            {
                if (CS.CurrentParentItem == 0)
                    return CommandResult.Success;

                var currentParentItemDetail = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) as DbMenuItemDetail;
                if (currentParentItemDetail == null)
                {
                    CS.ClearDetailSelections();
                    return CommandResult.Success;
                }

                // For a combo meal parent, the component the child selection points at becomes the
                // parent used here.
                currentParentItemDetail = SelectComboMealParent(currentParentItemDetail, CS);
                var r = ReadParentMenuItemData(currentParentItemDetail);
                if (r.IsFailed)
                {
                    return r;
                }
                // The price is read by the detail's price ID within the workstation's current
                // revenue center.
                m_ParentMiPrice = DS.ReadMenuItemPriceByID((int)OP.CurrentWsRvcId, currentParentItemDetail.MenuItemPriceID);
                failed = false;
            }
            finally
            {
                if (failed)
                {
                    m_ParentMiDetail = null;
                    m_ParentMiDefinition = null;
                    m_ParentMiClass = null;
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Returns parent unchanged unless it is a combo meal parent and the session's child link
        /// differs from its parent link. For example, with parent link 5 and child link 8, the
        /// detail at link 8 is used. If that detail is a condiment, its Parent is used instead. A
        /// null at either step keeps the original parent.
        /// </summary>
        internal static DbMenuItemDetail SelectComboMealParent(DbMenuItemDetail parent, CheckSession CS)
        {
            var result = parent;
            if (parent != null && CS != null && parent.IsComboMealParent && CS.CurrentParentItem != CS.CurrentChildItem)
            {
                var tmp = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentChildItem) as DbMenuItemDetail;
                if (tmp != null && tmp.Cndmnt)
                {
                    tmp = tmp.Parent as DbMenuItemDetail;
                }

                if (tmp != null)
                {
                    result = tmp;
                }
            }

            return result;
        }

        /// <summary>
        /// The detail field is set first, so on a failed read it briefly holds the detail until
        /// ReadParentMenuItem's finally block clears it. Each failure returns an error carrying the
        /// data store's last result.
        /// </summary>
        CommandResult ReadParentMenuItemData(DbMenuItemDetail parentDetail)
        {
            m_ParentMiDetail = parentDetail;
            MiData md = new MiData();
            if (!md.Read( OP, m_ParentMiDetail.DbKeyMenuItemDefID))
            {
                Log("Cannot read parent item's data");
                return new CommandResult(EErrorIds.ParentItemsDetailNotRead, DS.LastDataStoreResult);
            }

            this.m_ParentMiDefinition = md.Definition;
            this.m_ParentMiClass = md.Class;
            this.m_ParentMiMaster = md.Master;

            // The default condiment set is read for the parent's definition in the current revenue
            // center; a null result fails construction.
            this.m_ParentDefaultCondimentData = DS.ReadDefaultCondimentData((int)OP.CurrentWsRvcId, m_ParentMiDefinition);
            if (this.m_ParentDefaultCondimentData == null)
            {
                Log("Cannot read parent item's default condiment data ");
                return new CommandResult(EErrorIds.ParentItemDefaultSetNotRead, DS.LastDataStoreResult);
            }

            m_ParentCondimentsSage = new CondimentsSage();
            // Initialize takes the parent detail, so the helper reflects condiments already on the
            // item.
            m_ParentCondimentsSage.Initialize(OP, parentDetail);
  
            return CommandResult.Success;
        }

        /// <summary>
        /// Resolves a single master by object number, wraps it in a one-element list, and hands it
        /// to OrderMenuItem. An unknown number returns MastrNumNotFound with that number.
        /// </summary>
        CommandResult OrderByMenuItemNum(MenuItemNumberParameters parameters)
        {
            this.m_Parameters = parameters;
            var md = DS.ReadMenuItemMasterByNum(m_Parameters.ObjectNumber);
            if (md == null)
            {
                Log("Cannot find master by object number");
                return new CommandResult(EErrorIds.MastrNumNotFound, m_Parameters.ObjectNumber);
            }

            var masters = new List<DbMenuItemMaster>();
            masters.Add(md);

            if (LogEnabled)
            {
                Log("Ordering master " + Format(md));

                // CommandData is logged only when a definition sequence was requested, that is,
                // when DefintionSequence is nonzero.
                if (m_Parameters != null && m_Parameters.DefintionSequence != 0)
                {
                    Log("CommandData = " + m_Parameters.CommandData.ToString());
                }
            }

            return OrderMenuItem(masters);
        }

        /// <summary>
        /// Builds a temporary orderer from the context's processor. It returns null when loading
        /// the parent failed, as well as in the cases where GetActiveMenuItemDefinition finds
        /// nothing.
        /// </summary>
        internal static DbMenuItemDefinition GetCurrentActiveMenuItemDefinition(int ObjectNumber, OpsContext opsContext, KeyboardData keyboardData)
        {
            var moi = new MenuItemOrderer(opsContext.OpsProcessor, keyboardData);
            DbMenuItemDefinition ActiveMenuItemDefinition;

            if (moi.m_InitializationResult.IsSuccess)
            {
                ActiveMenuItemDefinition = moi.GetActiveMenuItemDefinition(ObjectNumber);
                return ActiveMenuItemDefinition;
            }
            return null;
        }

        /// <summary>
        /// Walks the master's definitions in the current revenue center in data store order and
        /// returns the first one that ItemActiveOnCurrentLevels accepts. It returns null when the
        /// master is unknown or no definition qualifies.
        /// </summary>
        DbMenuItemDefinition GetActiveMenuItemDefinition(int ObjectNumber)
        {
            DbMenuItemMaster miMaster;
            miMaster = DS.ReadMenuItemMasterByNum(ObjectNumber);
            if (miMaster != null)
            {
                foreach (DbMenuItemDefinition md in DS.ReadMenuItemDefsByMaster( (int)OP.CurrentWsRvcId, miMaster.MenuItemMasterID))
                {
                    if (ItemActiveOnCurrentLevels(md, miMaster.ObjectNumber, null))
                    {
                        return md;
                    }                    
                }
            }
            return null;
        }

        CommandResult AddByMenuItemNum(int objectNumber)
        {
            var md = DS.ReadMenuItemMasterByNum(objectNumber);
            if (md == null)
            {
                Log("Cannot find master by object number");
                return new CommandResult(EErrorIds.MastrNumNotFound, objectNumber);
            }

            m_AddMenuItem = true;

            var masters = new List<DbMenuItemMaster>();
            masters.Add(md);

            if (LogEnabled)
            {
                Log("Adding master " + Format(md));
            }
            m_Parameters = new MenuItemNumberParameters(objectNumber);
            return OrderMenuItem(masters);
        }

        /// <summary>
        /// The group is looked up by object number, and its masters are then fetched by the group's
        /// own ObjectNumber. All of them go to OrderMenuItem with parameters built on object number
        /// 0.
        /// </summary>
        CommandResult OrderByMasterGroupNum(int objectNumber)
        {
            var mg = DS.ReadMenuItemMasterGroupByNum(objectNumber);
            if (mg == null)
            {
                Log("cannot find master group by object number");
                return new CommandResult(EErrorIds.GrpNumberNotFound, objectNumber);
            }

            System.Collections.Generic.List<DbMenuItemMaster>  masters = DS.ReadMenuItemMastersByMasterGroupNum(mg.ObjectNumber);
            
            if (LogEnabled)
            {
                Log($"Found {masters.Count} masters for master group # {objectNumber}");
                LogMasterList(masters);
            }

            m_Parameters = new MenuItemNumberParameters(0);

            return OrderMenuItem(masters);
        }

        /// <summary>
        /// A barcode whose master number does not resolve returns MstrNumFrBarcdFnd carrying that
        /// number.
        /// </summary>
        CommandResult OrderByBarcode(MenuItemNumberParameters parameters)
        {
            this.m_Parameters = parameters;
            var miMaster = DS.ReadMenuItemMasterByNum(parameters.Barcode.MiMasterObjNum);
            if (miMaster == null)
            {
                Log("Cannot find master by num {0}", parameters.Barcode.MiMasterObjNum);
                return new CommandResult(EErrorIds.MstrNumFrBarcdFnd, parameters.Barcode.MiMasterObjNum);
            }

            var masters = new List<DbMenuItemMaster>();
        
            masters.Add(miMaster);

            if (LogEnabled)
            {
                Log("Ordering master " + Format(miMaster));
            }

            return OrderMenuItem(masters);
        }

        /// <summary>
        /// Switches parent only for a level bound to the parent, when a parent is current and the
        /// level names a default master group (nonzero). Every other case returns success without
        /// changing anything.
        /// </summary>
        CommandResult CheckToSwitchParentByLevel(DbMenuLevel menuLevel, int level)
        {
            int masterGroupID = menuLevel.DefaultMasterGroupObjNum;

            if (menuLevel.BoundToParent && CS.CurrentParentItem != 0 && masterGroupID != 0)
            {
                if (LogEnabled)
                {
                    Log("Attempting to switch parent due to level change " + FormatLevel(menuLevel, level));
                }

                return SetLevel();
            }
            if (LogEnabled)
            {
                    Log("Did not switch parent for level change " + FormatLevel(menuLevel, level) + "(BoundToParent=" + menuLevel.BoundToParent + 
                        ", CurrentParent=" + CS.CurrentParentItem + ", masterGroupID=" + masterGroupID);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Orders the level's default master group only when no parent is current. The value passed
        /// is the group's object number, despite the local variable's name.
        /// </summary>
        CommandResult CheckToOrderMasterGroupByLevel(DbMenuLevel menuLevel, int level)
        {
            int masterGroupID = menuLevel.DefaultMasterGroupObjNum;

            if (CS.CurrentParentItem == 0 && masterGroupID != 0)
            {
                if (LogEnabled)
                {
                    Log("Attempting to order parent due to level change " + FormatLevel(menuLevel, level) +
                        ", current = " + CS.CurrentParentItem + ", masterGroupID = " + masterGroupID);
                }
                return OrderByMasterGroupNum(masterGroupID);
            }
            if (LogEnabled)
            {
                Log("Did not order parent for level change " + FormatLevel(menuLevel, level) +
                        ", current = " + CS.CurrentParentItem + ", masterGroupID = " + masterGroupID);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Returns success without touching selections or levels when there is no current parent or
        /// it is not a menu item detail.
        /// </summary>
        CommandResult MoveOnToNextItem(bool resetLevels)
        {
            if (CS.CurrentParentItem == 0)
            {
                Log("MoveOnToNextItem - no current item");
                return CommandResult.Success;
            }

            var detail = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem);
            if (!(detail is DbMenuItemDetail))
            {
                Log("MoveOnToNextItem - current item not menu item");
                return CommandResult.Success;
            }

            OpsSelectedItemCompleteQueryEventArgs e = new OpsSelectedItemCompleteQueryEventArgs();
            // A subscriber can veto leaving the item by leaving Complete false. DisplayError then
            // chooses between a CannotLeaveItem error and a silent cancel.
            if (RaiseEvent(e))
            {
                if (!e.Complete)
                {
                    if (e.DisplayError)
                    {
                        return new CommandResult(EErrorIds.CannotLeaveItem, ((DbMenuItemDetail)detail).ExpandedName);
                    }
                    else
                    {
                        return CommandResult.Cancelled;
                    }
                }
            }

            var miDetail = detail as DbMenuItemDetail;
            // The completeness check also writes the SLU index of the first incomplete required
            // condiment group into m_RequiredCondimentGroupSluIndex, which is used below.
            var completeness = MICompleteness.CheckItemComplete(miDetail, ref m_RequiredCondimentGroupSluIndex);
            if (completeness == MICompleteness.CompleteType.Complete)   //Explicitly handled
            {
                Log("MoveOnToNextItem - current item complete");
            }
            else if (completeness == MICompleteness.CompleteType.CondimentIncomplete)
            {
                // Leaving is blocked unless both the employee's role and the item allow incomplete
                // items. The error names the condiment group's EditItem SLU entry in the current
                // language, or uses an empty string when no entry matches the index.
                if (!CS.EmplSession.RolePrivileges.AllowIncompleteItem || !miDetail.AllowIncompleteBasedOnRole)
                {
                    var sluInfo = DS.ReadAllScreenLookupsCached((int)OP.CheckSession.RvcConfig.RevCtrID,
                        SluScreenId.EditItem, OP.WsDeviceType).FirstOrDefault(item => m_RequiredCondimentGroupSluIndex == item.SluIndex);
                    return new CommandResult(EErrorIds.MnuItmCndGrpNotComplete, new object[] { sluInfo != null ? (object)sluInfo.Name.GetText(OP.CurrentLangId) : string.Empty, miDetail.ExpandedName });
                }
                else
                {
                    Log("MoveOnToNextItem - required condiments incomplete but moving on");
                }
            }
            else //This is basically anonymous code -start: CompleteType.AnonymousNotComplete
            {
                // Any other completeness result is decided by the parent's class.
                // ItemMustBeComplete blocks the move, and PromptIfIncomplete lets the operator
                // cancel through a confirmation question. Otherwise the move goes ahead.
                if (m_ParentMiClass.ItemMustBeComplete)
                {
                    return new CommandResult(EErrorIds.CannotLeaveItem, miDetail.ExpandedName);
                }
                else if (m_ParentMiClass.PromptIfIncomplete)
                {
                    if (!OP.AskQuestion(EConfirmIds.ConfrmLeaveItem, miDetail.ExpandedName))
                    {
                        return CommandResult.Cancelled;
                    }
                }

                Log("MoveOnToNextItem - anonymous current item incomplete but moving on");
            }


            // Bound menu levels are reset after every successful move, but detail selections are
            // cleared only when the caller asks for it.
            if (resetLevels)
            {
                CS.ClearDetailSelections();
            }

            SetDefaultBoundMenuLevels();
            return CommandResult.Success;
        }

        /// <summary>
        /// Main and sub levels return to the session's default main and sub levels. Any other bound
        /// level returns to the definition sequence the session reports as its default.
        /// </summary>
        void SetDefaultBoundMenuLevels()
        {
            // reset levels which are bound to parent

            foreach (var ml in CS.TransState.RvcMenuLevels.MenuLevels)
            {
                if (ml.BoundToParent)
                {
                    if (ml.MenuLevelType == MenuLevelType.Main)
                    {
                        CS.ActiveMainLevel = CS.DefaultMainLevel;
                        Log(OP, $"ResetToNextItem - main level bound to parent, resetting to {CS.DefaultMainLevel}");
                    }
                    else if (ml.MenuLevelType == MenuLevelType.Sub)
                    {
                        CS.ActiveSubLevel = CS.DefaultSubLevel;
                        Log(OP, $"ResetToNextItem - sub level bound to parent, resetting to {CS.DefaultSubLevel}");
                    }
                    else
                    {
                        var defaultDefinitionSequence = CS.GetDefaultMenuLevel(ml.ObjectNumber);
                        CS.SetActiveMenuLevel(ml.ObjectNumber, defaultDefinitionSequence);
                        if (LogEnabled)
                        {
                            Log(OP, $"ResetToNextItem - custom level {Format(ml)} bound to parent, resetting to {defaultDefinitionSequence}");
                        }
                    }
                }
            }
        }

        #region // VOIDING CONDIMENTS

        /// <summary>
        /// The order matters here: permission checks come first, then the pre-void, the move to the
        /// current round, removal from the owning item, the post-void, and restoring the special
        /// count. A default condiment is re-added only at the end.
        /// </summary>
        private CommandResult VoidCondiment(DbMenuItemDetail condimentDtl)
        {
            StartOperation(OP, "Voiding Condiment");
            CommandResult rslt = OkToChangeCurrentItem();
            if (rslt.IsFailed)
                return rslt;

            // Extra permission for changing a previous-round item is sought only when the
            // condiment carries a nonzero total; zero-priced condiments skip it.
            if (condimentDtl.Total != 0)
            {
                rslt = CS.OptionallyGetPreviousRoundVoidPermissionWhenExistingItemChanging(condimentDtl);
                if (rslt.IsFailed)
                    return rslt;
            }

            var voider = new Voider(OP, OpsVoidReason.ModifiedBeforePrint);
        
            EventMonitorArgs ev;
            rslt = voider.DoPreVoid(condimentDtl, out ev, true, "condiment void: ");
            if (rslt.IsFailed)
                return rslt;
            // The detail may be replaced by a current-round copy, so the owner and every later
            // step use the returned detail.
            condimentDtl = MoveToCurrentRoundIfNecessary(condimentDtl);
            DbMenuItemDetail owner = condimentDtl.GetCondimentOwner();
            CS.GuestCheck.RemoveCondiment(owner, condimentDtl);

            voider.DoPostVoidForVoids(condimentDtl, ev, "condiment void complete");
            if (condimentDtl.Total != 0)
            {
                CS.OptionallyHideSummaryTotalsWhenCheckChanged();
            }

            DbMenuItemDefinition definition = condimentDtl.GetDbMenuItemDefinition(DS, (int)CS.RvcConfig.RevCtrID);
            // Availability counts are given back by the voided condiment's SalesCount only when
            // its definition tracks availability.
            if (definition != null && definition.CheckAvailability)
            {
                Update.RestoreMiSpecialCount(OP, definition, condimentDtl.SalesCount);
            }

            // if a condiment is voided which is replacing a default condiment then we have to re-add the
            // default we just voided.
            if (condimentDtl.IsDefault || condimentDtl.IsDefaultReplacement)
            {
                if (LogEnabled)
                {
                    Log("Voiding condiment " + Format(condimentDtl) + ", checking if it replaces a default condiment");
                }

                // Each entry of the parent's default set is resolved to its master and read. The
                // condiment has already been removed from the check by this point, so a lookup
                // failure returns an error after the removal.
                foreach (DbCondimentSetCondiment defCond in m_ParentDefaultCondimentData)
                {
                    var miData = new MenuItemInstanceData();
                    DbMenuItemMaster miMaster = DS.ReadMenuItemMasterByNum(defCond.MenuItemMasterObjNum);
                    if (miMaster == null)
                    {
                        return new CommandResult(EErrorIds.DfltCondMstrNumNotFnd, DS.LastDataStoreResult);
                    }

                    rslt = ReadMenuItemInfo(miMaster, miData);
                    if (rslt.IsFailed)
                    {
                        return rslt;
                    }

                    // the void needs to be a similar definition to the default item; 1 level - we can add others    
                    if (DetailOverridesDefaultCondiment(condimentDtl, miData))
                    {
                        if (LogEnabled)
                        {
                            Log("Found condiment which needs to replace the one that was voided: " + FormatMaster(defCond.MenuItemMasterObjNum)); 
                        }
                       
                        // Only the first default that matches is re-added, and its result becomes
                        // the result of the whole void.
                        return AddDefaultCondiment(m_ParentDefaultCondimentData, defCond, owner);
                    }
                }
            }
            Log("No default condiment needed to be added after void");
            return CommandResult.Success;
        }


        #region // LOGGING

        /// <summary>
        /// Both instance helpers check LogEnabled first, so the string.Format work in the params
        /// overload is skipped when logging is off.
        /// </summary>
        void Log(string text)
        {
            if (LogEnabled)
            {
                Log(this.OP, text);
            }
        }

        void Log(string text, params object[] parms)
        {
            if (LogEnabled)
            {
                Log(this.OP, string.Format(text, parms));
            }
        }

        /// <summary>
        /// Writes one indented line per master, used after a master-group lookup.
        /// </summary>
        void LogMasterList(List<DbMenuItemMaster> masters)
        {
            if (LogEnabled)
            {
                foreach (var m in masters)
                {
                    Log("   master " + Format(m));
                }
            }
        }

        /// <summary>
        /// Frames the title between separator lines so each operation stands out in the trace.
        /// </summary>
        internal static void StartOperation(OpsProcessor parent, string title)
        {
            if (LogEnabled)
            {
                Log(parent, "====================================================");
                Log(parent, title);
                Log(parent, "====================================================");
            }
        }

        /// <summary>
        /// The message is formatted only when logging is enabled, then passed to the title
        /// overload.
        /// </summary>
        internal static void StartOperation(OpsProcessor parent, string fmt, params object[] data)
        {
            if (LogEnabled)
            {
                StartOperation(parent, string.Format(fmt, data));
            }
        }

        /// <summary>
        /// The result is rendered in the processor's current language.
        /// </summary>
        internal static void LogResult(OpsProcessor parent, CommandResult result)
        {
            if (LogEnabled)
            {
                Log(parent, "Result: " + result.Format().GetString(parent.CurrentLangId));
            }
        }

        /// <summary>
        /// The stored line gets a timestamp from WriteToLog, and that stamped text is also echoed
        /// to the debug output when m_LogToOutputWindow is set. Debug.WriteLine has effect only in
        /// builds that define DEBUG.
        /// </summary>
        internal static void Log(OpsProcessor parent, string text)
        {
            if (LogEnabled)
            {
                text = WriteToLog(text, parent);

                if (m_LogToOutputWindow)
                {
                    System.Diagnostics.Debug.WriteLine(text);
                }
            }
        }
        
        /// <summary>
        /// Prefixes the text with a time of day in hh:mm:ss.fff form, a 12-hour clock such as
        /// 02:15:07.042, and appends it to the per-context log list. It returns the stamped text.
        /// </summary>
        public static string WriteToLog(string text, OpsProcessor op)
        {
            text = DateTime.Now.ToString("hh:mm:ss.fff") + ": " + text;

            // trim it to 1000 items
            while (op.OpsContext.MenuItemOrdererLog.Count > 1000)
            {
                op.OpsContext.MenuItemOrdererLog.RemoveFirst();
            }

            op.OpsContext.MenuItemOrdererLog.AddLast(text);

            return text;
        }

        internal static void Log(OpsProcessor parent, string fmt, params object[] data)
        {
            if (LogEnabled)
            {
                Log(parent, string.Format(fmt, data));
            }
        }

        /// <summary>
        /// Holds a meaningful value only after MoveOnToNextItem ran the completeness check on this
        /// instance.
        /// </summary>
        internal int GetRequiredCondimentGroupSluIndex()
        {
            return m_RequiredCondimentGroupSluIndex;
        }

        #endregion

        #endregion
        #endregion
    }
}
