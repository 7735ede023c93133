/*
 * Holds temporary state for building pseudo detail items for combo meal selections.
 * SavedTransactionState copies the check session's void and return flags, menu levels, seat and
 * current selections. Set then overwrites them from a menu item detail, and Restore and
 * RestoreSelections put them back. Save must run before Set, since Restore writes back only what
 * Save captured. AutoComboData tracks one main or side slot with its found item, saved best-deal
 * item, price and prep cost, and ComboAndAutoComboData groups such slots with their combo and meal
 * size.
 */
using System;
using System.Collections.Generic;

using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

using Elmetor.Ops;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.State;

namespace Elmetor.Ops.ComboMeal
{
    // Class to temporarily save the transaction state
    // allowing us to create the pseudo detail items 
	// for the selection variations of the combos/sides
    internal class SavedTransactionState
    {
        bool mLineVoid;
        bool mTransVoid;
        bool mLineReturn;
        bool mTransReturn;
        int mMainLevel;
        int mSubLevel;
        int mSeat;
        int mCurrentParentItem;
        int mCurrentChildItem;

        internal void Save (CheckSession CS)
        {
            mLineVoid = CS.LineFlags.TF_VOID;
			mTransVoid = CS.TF_TRANS_VOID;
			mLineReturn = CS.TF_RETURN;
			mTransReturn = CS.TF_TRANS_RETURN;
			mMainLevel = CS.ActiveMainLevel;
			mSubLevel = CS.ActiveSubLevel;
            mSeat = CS.GuestCheck.Seat;
			mCurrentParentItem = CS.CurrentParentItem;
			mCurrentChildItem = CS.CurrentChildItem;
		}

        /// <summary>
        /// Line-level void and return are cleared while the transaction-level flags take the
        /// detail's Void and Return, so the detail's state applies only at transaction level; the
        /// current parent and child items are not touched.
        /// </summary>
        internal void Set (CheckSession CS, DbMenuItemDetail miDtl)
        {
            CS.LineFlags.TF_VOID = false;
            CS.TF_TRANS_VOID = miDtl.Void;
            CS.TF_RETURN = false;
            CS.TF_TRANS_RETURN = miDtl.Return;
			CS.ActiveMainLevel = miDtl.MainMenuLvlIndex;
			CS.ActiveSubLevel = miDtl.SubMenuLvlIndex;
            CS.GuestCheck.SetCurrentSeat (miDtl.Seat);
        }

        /// <summary>
        /// Restores flags, levels and seat only; the saved parent and child items come back
        /// separately through RestoreSelections.
        /// </summary>
        internal void Restore (CheckSession CS)
        {
            CS.LineFlags.TF_VOID = mLineVoid;
			CS.TF_TRANS_VOID = mTransVoid;
			CS.TF_RETURN = mLineReturn;
			CS.TF_TRANS_RETURN = mTransReturn;
			CS.ActiveMainLevel = mMainLevel;
			CS.ActiveSubLevel = mSubLevel;
            CS.GuestCheck.SetCurrentSeat (mSeat);
        }

        internal void RestoreSelections (CheckSession CS)
        {
            // If the saved child no longer resolves by its detail link, both current selections
            // stay as they are. The parent is recomputed from the child's top-level parent instead
            // of using the saved parent value.
            CheckDetailItem child = CS.GuestCheck.Detail.GetItemFromDetailLink (mCurrentChildItem);
            if (child != null)
            {
                CS.CurrentParentItem = child.GetTopLevelParent ().DetailLink;
                CS.CurrentChildItem = mCurrentChildItem;
            }
        }
    }
    
    // Class to temporarily save the main or sides data
    internal class AutoComboData
    {
        internal int              SideId;
        internal short            SideNumber;
        internal short            SideIteration;
        internal int              RepeatedSideCount;
        internal DbComboGroup     ComboGroup;
        internal List<DbComboGroupMenuItem> GroupMenuItems;
        internal decimal          Price;
        internal decimal          ComboMealSidePrepCost;

        internal DbComboGroupMenuItem ComboMenuItem;
        internal DbMenuItemDetail MiDtl;
        // Best Deal
        internal DbComboGroupMenuItem SavedBestDealComboMenuItem;
        internal DbMenuItemDetail SavedBestDealMiDtl;

        /// <summary>
        /// For example SideNumber 0 with SideIteration 1 counts as a side, not the main.
        /// </summary>
        internal bool IsMain
        {
            get { return (SideNumber == 0 && SideIteration == 0); }
        }
        
        internal bool Found
        {
            get { return MiDtl != null; }
        }

        internal void SaveMainOrSideInformation (DbComboGroupMenuItem comboMenuItem, DbMenuItemDetail miDtl)
        {
            MiDtl = miDtl;
            ComboMenuItem = comboMenuItem;

        }

        // Best Deal
        internal bool BetterDealAlreadyFound (DbMenuItemDetail miDtl, ComboAlgorithm algoritm)
        {
            // With no item kept yet, any candidate wins. Under USA_NRA the larger absolute total
            // is kept, otherwise the smaller, and ties keep the current item. Example: kept 5.00
            // and candidate -6.00 give 5 >= 6 false under USA_NRA, so the candidate is better,
            // while the other rule gives 5 <= 6 true and keeps the current item.
            if (MiDtl == null)
                return false;

            if (algoritm == ComboAlgorithm.USA_NRA)
            {
                return Math.Abs(MiDtl.Total) >= Math.Abs(miDtl.Total);
            }

            return Math.Abs(MiDtl.Total) <= Math.Abs(miDtl.Total);
            
        }

        // Best Deal
        internal void ClearFoundItems ()
        {
            // Only the current candidate is cleared; the saved best-deal fields keep their values.
            MiDtl = null;
            ComboMenuItem = null;
        }

        internal void SetPrice (OpsProcessor OP, COMBO_MEAL_SIZE mealSize, DbComboGroupMenuItem comboMenuItem)
        {
            // SetPrice needs MiDtl and ComboMenuItem already stored by SaveMainOrSideInformation.
            // The starting level is the sub level when the item maps price to sub level, else the
            // main level, and SetMenuLevel may change it using the meal size and the passed combo
            // item.
            int menuLevel = (MiDtl.MapPriceToSublvl) ? MiDtl.SubMenuLvlIndex : MiDtl.MainMenuLvlIndex;
            ComboMealsHelper.SetMenuLevel (ref menuLevel, mealSize, comboMenuItem);

            decimal sidePrepCost;
            decimal dbPrice = ComboMealsHelper.GetSidePriceAndPrepCost (OP, ComboMenuItem.ComboGroupDetailID,
                menuLevel, SideId, out sidePrepCost);

            Price = CurrencyUtil.RoundCurrency (ComboMenuItem.Quantity * dbPrice, OP.CheckSession.BaseCurrencyDp);
            ComboMealSidePrepCost = sidePrepCost;

            // The price takes the sign of the numerator: numerator -1 with price 2.50 yields
            // -2.50, while the prep cost keeps its sign.
            if (MiDtl.Numerator < 0)
                Price = -Price;
        }

    } // AutoComboData

    // Class to temporarily save the combo and the sides information
    internal class ComboAndAutoComboData
    {
        internal DbCombo Combo;
        internal COMBO_MEAL_SIZE MealSize;
        internal List<AutoComboData> Data;
    }
}
