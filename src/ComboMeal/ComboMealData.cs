using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.ComboMeal
{
    #region Combo Data Classes

    // Sort by priority - Custom Comparer Class 
    // to sort into priority ascending but End of list for ZERO and also
    // secondary sort by Object Number of link to master data tables.
    class SortComboByPriority : IComparer<DbCombo>
    {
        /// <summary>
        /// Orders by priority ascending, but a priority of zero always sorts after any non-zero
        /// priority. Example: priorities 3, 0, 1 sort as 1, 3, 0. Ties fall back to ObjectNumber
        /// ascending.
        /// </summary>
        public int Compare(DbCombo lhs, DbCombo rhs)
        {
            // Plain subtraction: priorities far enough apart to overflow int would give the wrong
            // sign.
            int priorityDiff = lhs.Priority - rhs.Priority;

            // if the priorities were EQUAL,
            // It's not necessary to sort on ObjectNumber but it DOES make the results more stable.
            if (priorityDiff == 0)
            { 
                // Both zero-priority entries land here too, so unspecified combos are ordered
                // among themselves by ObjectNumber.
                return lhs.ObjectNumber - rhs.ObjectNumber;
            }

            // "Zero" means its location has not been specified, so put it LAST in the comparison list.
            if (rhs.Priority == 0) return -1; // -1 on rhs 
            if (lhs.Priority == 0) return 1;  // +1 on rhs

            return priorityDiff;
        }
    } // End of Class SortComboByPriority

    /// <summary>
    /// Every member is a no-op, and RejectWithLog always returns false, so callers never reject
    /// through it.
    /// </summary>
    internal class ComboMealDiagnostics
    {
        internal void Log(string s)
        {
        }

        internal bool RejectWithLog(DbMenuItemDetail miDetail, string s)
        {
            return false;
        }

        internal void LogNewLine()
        {
        }

        internal void Display()
        {
        }

        internal void Enable(string s)
        {
        }

        internal void TemporarilyDisable()
        {
        }

        internal void ClearTemporaryDisable()
        {
        }
    } // End of class ComboMealDiagnostics

    #region Combo Context

    // Ops Context for Combo Meals
    internal class ComboMealContext : IOpsContextExtender
    {
        private OpsProcessor _opsProcessor;
        private static PropertyChangedEventArgs _pceaComboMealState = new PropertyChangedEventArgs("ComboMealState");
        private List<PropertyChangedEventArgs> _changedProperties = new List<PropertyChangedEventArgs>();

        // Constructor
        internal ComboMealContext(IOpsProcessor opsProcessor)
        {
            // The cast yields null if the processor is not an OpsProcessor, and every later member
            // would then throw on _opsProcessor.
            _opsProcessor = opsProcessor as OpsProcessor;
        }

        // Active indicates if the combo meal flow is active
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool Active { get; private set; }

        //  True when the alternate group (2nd key of combo sides) has become active.
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public bool AlternateSideActive { get; private set; }

        // ObjectNumber contains the object number of the combo meal
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int ObjectNumber { get; private set; }

        // SideNumber indicates which side has been ordered by the guest sides are numbered
        // consecutively starting with the Meal side group (which is 1).
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int SideNumber { get; private set; }

        // The number of remaining side groups - a simple count of remaining sides.
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public int RemainingSideCount { get; private set; }

        /// <summary>
        /// Builds the prompt for the current side group. It is empty when the flow is inactive, and
        /// falls back to the bare group name if the translated format fails.
        /// </summary>
        [OpsContextIndicator(OpsContextIndicatorType.Transaction)]
        public string SidePrompt
        {
            get
            {
                if (Active)
                {
                    string comboGroupName = String.Empty;
                    // Matches on SideNumber only. If no group matches, sideGroup is null and the
                    // CountNeeded read below throws inside the try, so the catch path returns the
                    // empty group name.
                    var sideGroup = _opsProcessor.CheckSession.ComboMeal.State.SideGroups.Find((SideGroupData s) =>
                        s.SideNumber == _opsProcessor.CheckSession.ComboMeal.State.CurrentSide.SideNumber);
                    if (sideGroup != null && sideGroup.ComboGroup != null)
                        comboGroupName = sideGroup.ComboGroup.Name.GetText(_opsProcessor.CurrentLangId);

                    try
                    {
                        string prompt = "";
                        // Groups needing more than one item use the two-argument prompt so the
                        // guest sees how many are left. Example: CountNeeded 3 and CountOrdered 1
                        // pass 2 as the second argument.
                        if (sideGroup.CountNeeded > 1)
                        {
                            prompt = _opsProcessor.Text.GetString(OpsText.EPromptsIds.EnterCombo2SideTitle, _opsProcessor.CurrentLangId);
                            return StringUtils.SafeStringFormat(ref prompt, comboGroupName, sideGroup.CountRemaining);
                        }

                        prompt = _opsProcessor.Text.GetString(OpsText.EPromptsIds.EnterCombo1SideTitle, _opsProcessor.CurrentLangId);
                        return StringUtils.SafeStringFormat(ref prompt, comboGroupName);
                    }
                    // if 'throw' then it won't fire an event because the marshalling of the own property can't be completed -
                    // because the property itself has failed to execute.
                    catch
                    {
                        // This catch also handles a missing side group, so the message can appear
                        // even when the text file is correct.
                        _opsProcessor.ShowErrorNoTranslation("Please check language OpsText.xml for Enter Combo Side Title.");
                        return comboGroupName;
                    }
                }
                return string.Empty;
            }
        }

        public bool IsActive
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Recomputes the indicator properties from the check session. It returns the single
        /// ComboMealState change event only if Active, ObjectNumber, AlternateSideActive or
        /// RemainingSideCount changed. SideNumber changes alone raise no event.
        /// </summary>
        public List<PropertyChangedEventArgs> UpdateData()
        {
            // The same list instance is reused and returned on every call, so callers must consume
            // it before the next update.
            _changedProperties.Clear();

            // STEP 1: SAVE the CURRENT STATE.
            bool CurArrayActive = Active;
            bool CurArrayAlternateSideActive = AlternateSideActive;
            int CurArrayObjectNumber = ObjectNumber;
            int CurArraySideGroupsRemaining = RemainingSideCount;
            // The saved values hold the previous state even with no active transaction. A reset
            // therefore reports a change if any previous value differs from false/0.
            if (_opsProcessor.CheckTransactionIsActive)
            {
                CheckSession session = _opsProcessor.CheckSession;

                CurArrayActive = Active;
                CurArrayAlternateSideActive = AlternateSideActive;
                CurArrayObjectNumber = ObjectNumber;
                CurArraySideGroupsRemaining = RemainingSideCount;

                // STEP 2: SET up the new state.
                ObjectNumber = 0;
                SideNumber = 0;
                Active = session.ComboMeal.IsActive;
                AlternateSideActive = session.ComboMeal.State.AlternateSideRequested;
                if (Active && session.ComboMeal.State.CurrentCombo != null)
                {
                    if (session.TF_COMBO_SLU_REQD)
                    {
                        DbMenuItemDetail mid = session.GuestCheck.Detail.GetItemFromDetailLink(session.CurrentParentItem) as DbMenuItemDetail;
                        if (mid != null && mid.IsPartOfComboMeal)
                            ObjectNumber = mid.DetailLink;
                        else
                            ObjectNumber = -1;

                        // Converts to a 1-based number for the display. Example: internal side 0
                        // shows as SideNumber 1.
                        SideNumber = session.ComboMeal.State.CurrentSide.SideNumber + 1;
                        var currentSideGroup = _opsProcessor.CheckSession.ComboMeal.State.SideGroups.Find((SideGroupData s) =>
                            s.SideNumber == _opsProcessor.CheckSession.ComboMeal.State.CurrentSide.SideNumber);
                        if (currentSideGroup != null)
                            RemainingSideCount = currentSideGroup.CountRemaining;
                    }
                    else
                    {
                        // Without a required SLU the previous ObjectNumber is kept rather than
                        // cleared.
                        ObjectNumber = CurArrayObjectNumber;
                    }
                }
                else
                {
                    // When not actively ordering, the indicator follows the combo that owns the
                    // current child item, again with a 1-based side number.
                    DbMenuItemDetail mid = session.GuestCheck.Detail.GetItemFromDetailLink(session.CurrentChildItem) as DbMenuItemDetail;
                    if (mid != null && mid.IsPartOfComboMeal)
                    {
                        var parentMenuItemDetail = mid.GetComboMealParent();
                        if (parentMenuItemDetail != null)
                        {
                            ObjectNumber = parentMenuItemDetail.DetailLink;
                            SideNumber = mid.ComboMealSideNumber + 1;
                        }
                    }
                }
            }
            else
            {
                Active = false;
                ObjectNumber = 0;
                SideNumber = 0;
                RemainingSideCount = 0;
                AlternateSideActive = false;
            }


            // STEP 4: FIRE Events for properties that CHANGED.
            if (CurArrayActive != Active || CurArrayObjectNumber != ObjectNumber || 
                CurArrayAlternateSideActive != AlternateSideActive || CurArraySideGroupsRemaining != RemainingSideCount)
            {
                _changedProperties.Add(_pceaComboMealState);
            }

            return _changedProperties;
        }

        // Return the number of remaining sides.
        public int GetRemainingCount()
        {
            // Same lookup as SidePrompt. It returns 0 both when no group matches and when the
            // combo state is inactive.
            var sideGroup = _opsProcessor.CheckSession.ComboMeal.State.SideGroups.Find((SideGroupData s) =>
                        s.SideNumber == _opsProcessor.CheckSession.ComboMeal.State.CurrentSide.SideNumber);
            if (sideGroup != null && _opsProcessor.CheckSession.ComboMeal.State.State != COMBO_STATE.COMBO_INACTIVE)
            {
                return sideGroup.CountRemaining;
            }

            return 0;
        }
    }

    #endregion

    internal class ComboKeyData
    {
        internal DbMenuItemDetail MiDtl;
        internal DbComboGroupMenuItem ComboMenuItem;
        internal int NumberToCombo;

        /// <summary>
        /// Activity is judged only by MiDtl; ComboMenuItem may be null while Active is true.
        /// </summary>
        internal bool Active
        {
            get { return MiDtl != null; }
        }

        internal void Clear()
        {
            MiDtl = null;
            ComboMenuItem = null;
            // Clear resets to 1, not 0, so a cleared key still combos one item.
            NumberToCombo = 1;
        }
    } // End of class ComboKeyData

    internal class ComboSubstitutionData
    {
        internal DbMenuItemDetail MiDtl;
        internal bool bSubstitutedMenuItemHasBeenDeleted;
        internal int SubstitutionSideQuantity;
        internal int SubstitutionMenuItemQuantity;
        internal int RemainingPlaceholderQuantity;

        // The key that actually has data needed to build the combo menu item
        internal int MenuItemNumber;

        internal void Clear()
        {
            MiDtl = null;
            RemainingPlaceholderQuantity = 0;
            MenuItemNumber = 0; 
            SubstitutionSideQuantity = 0;
            SubstitutionMenuItemQuantity = 0;
            bSubstitutedMenuItemHasBeenDeleted = false;
        }
    } // END Class ComboSubstitutionData
    
    internal class ComboQuantityData
    {
        internal int quantityOrder;      
        internal int quantityOrderMiCnt;
        internal int quantityOrderMiSeq;

        internal void Clear()
        {
            quantityOrder = 0;
            quantityOrderMiCnt = 0;
            quantityOrderMiSeq = 0;
        }
    } // END Class ComboQuantityData

    // A simple class for recording side group data.
    internal class SideGroupData
    {
        internal int SideId;
        internal int SideNumber;
        internal int CountOrdered;
        internal int CountNeeded;
        internal DbComboGroup ComboGroup;

        internal SideGroupData()
        {
        }

        internal SideGroupData(int sideNumber, int sideId, DbComboGroup group, int count)
        {
            SideId = sideId;
            SideNumber = sideNumber;
            CountOrdered = 0;
            ComboGroup = group;
            CountNeeded = count;
        }

        internal int CountRemaining
        {
            // Goes negative if more are ordered than needed; callers compare CountOrdered <
            // CountNeeded rather than relying on this being at least zero.
            get { return CountNeeded - CountOrdered; }
        }
    } // END Class SideGroupData

    // Simple data object for current side information.
    // It is needed because of the frequency with which it is accessed
    // by the track methods for autoconfigure scroll and for sizing, 
    // so it is needed as an object for speed, but NOT necessary for saving to a table.
    internal class CurrentSideData
    {
        /// <summary>
        /// This shared empty group stands in for null, so ComboGroup is never null after Set(miDtl,
        /// group) or Clear. The other Set overloads copy the group as given and may store null.
        /// </summary>
        private static DbComboGroup mNullGroup = new DbComboGroup();

        // This was set up to encapsulate the current combo group for the side group 
        // (where there may be more than one side group per side - 
        // useful for sides that are unsized or have a default meal item, because 
        // they tent to tie several of these things together and being able to 
        // instantly identify a group was useful - and this data is NOT saved to DB.)
        internal DbComboGroup mComboGroup = mNullGroup;
        private int mSideId;
        private short mSideNumber;
        
        internal short SideNumber
        {
            get { return mSideNumber; }
        }

        internal int SideId
        {
            get { return mSideId; }
        }

        internal DbComboGroup ComboGroup
        {
            get
            {
                return mComboGroup;
            }
        }
        internal void Set(DbMenuItemDetail miDtl, DbComboGroup group)
        {
            mSideNumber = miDtl.ComboMealSideNumber;
            mSideId = miDtl.ComboMealSideId;
            mComboGroup = group;

            if (mComboGroup == null)
            {
                mComboGroup = mNullGroup; // Always Set Category Valid.
            }
            else
            {
                mComboGroup = group;
            }
            
        }

        internal void Set(AutoComboData data)
        {
            mSideNumber = data.SideNumber;
            mSideId = data.SideId;
            mComboGroup = data.ComboGroup;
        }

        internal void Set(SideGroupData data)
        {
            // Narrowing cast: side numbers beyond the short range would wrap.
            mSideNumber = (short)data.SideNumber;
            mSideId = data.SideId;
            mComboGroup = data.ComboGroup;
        }

        internal void Clear()
        {
            mSideId = 0;
            mSideNumber = 0;
            mComboGroup = mNullGroup;
        }
    }

    // The ComboMealsState Class
    // Also, keeps a List of sides in the order they are entered.

    internal class ComboMealsState
    {
        internal COMBO_STATE State = COMBO_STATE.COMBO_INACTIVE;
        internal COMBO_MEAL_SIZE MealSize;
        internal COMBO_MEAL_SIZE NewMealSize;
        internal int Qty = 1;
        internal CurrentSideData CurrentSide = new CurrentSideData();
        internal int OriginalQty = 0;
        internal DbMenuItemDetail ParentComboMenuItemDetail = null;

        // Added in V3.5 to support combo size variations (Meal, Meal2, etc).
        internal DbComboGroup AlternateComboGroup = null;

        // When we have already entered the last side - we keep what is supposed to be the last side here, in
        // case the combo is a bulk order - so we can use this the next time in that order.
        internal DbMenuItemDetail LastComboSideMiDetail;

        internal bool DefaultMenuItemWaiting;

        // True if bulk orders are allowed (for this groups).
        // They apply to the LIFE of a combo order.
        internal bool AllowBulkOrder;

        //  True when the alternate group (2nd key of combo sides) has become active.
        internal bool AlternateSideRequested;

        // Info needed to ReStart an Active combo order - The combo group is needed.
        internal DbCombo CurrentCombo = null;

        // All of the combo data needed to re-start a combo combination after an order has been entered
        internal ComboQuantityData ComboQuantity = new ComboQuantityData();

        // for combo substitution
        internal ComboSubstitutionData Substitution = new ComboSubstitutionData();

        internal ComboKeyData ComboData = new ComboKeyData();

        // Once this data has been entered, the CHECK has no easy way of looking up
        // all the combo sides and display them and doing that simply on /reordering a bulk order.
        // It could be built by interrogating the CDI, but that is awkward
        // and would mean on EVERY bulk order we would have to look up every combo
        // which is more time-consuming, messy and low performance - and would need to be done once per ORDER
        // whereas the COMBO data can be used once per TRANSACTION.
        internal List<SideGroupData> SideGroups = new List<SideGroupData>(10);

        // CLear the current state, but keep side group data
        internal void Clear(bool resetComboKeyData)
        {
            State = COMBO_STATE.COMBO_INACTIVE;
            MealSize = COMBO_MEAL_SIZE.NotSized;
            NewMealSize = COMBO_MEAL_SIZE.NotSized;
            Qty = 1;
            OriginalQty = 0;
            ParentComboMenuItemDetail = null;
            AlternateComboGroup = null;
            LastComboSideMiDetail = null;
            DefaultMenuItemWaiting = false;
            AllowBulkOrder = false;
            AlternateSideRequested = false;
            CurrentSide.Clear();
            ComboQuantity.Clear();
            Substitution.Clear();
            if (resetComboKeyData)
            {
                ComboData.Clear();     
                CurrentCombo = null;
            }
        }

        internal bool ClearSelectionsWhenOrderComplete
        {
            get
            {
                // Only the order states honour the combo's keep-last-selection setting; every
                // other state reports false.
                if (State == COMBO_STATE.COMBO_ORDER || State == COMBO_STATE.COMBO_ORDER_PENDING)
                {
                    if (CurrentCombo != null)
                        return !CurrentCombo.KeepLastItemSelectedWhenOrderComplete;
                }
                return false;
            }
        }

        internal bool IsBulkQuantity
        {
            // Uses the absolute value so negative (void/return) quantities of more than one also
            // count as bulk.
            get { return ParentComboMenuItemDetail != null && Math.Abs(ParentComboMenuItemDetail.Numerator) > 1; }
        }

        // Add information about the master item to the current state.
        internal void SetCurrentState(DbMenuItemDetail comboParentMiDtl, DbMenuItemDetail miDtl, DbComboGroup group)
        {
            CurrentSide.Set(miDtl, group);
            ParentComboMenuItemDetail = comboParentMiDtl;
        }

        internal void ClearSideGroups()
        {
            SideGroups.Clear();
        }

        // We immediately enter into the ORDER Flow - there is no extra side to select.
        // BUT set the side number to the side number of the default menu item.
        internal void SetStateToAddSidesForComboOrder(DbMenuItemDetail comboParentMiDtl)
        {
            State = COMBO_STATE.COMBO_GET_NEXT_SIDE;
            ParentComboMenuItemDetail = comboParentMiDtl;
            CurrentSide.Set(SideGroups[0]);
            SideGroups[0].CountOrdered = SideGroups[0].CountNeeded;
        }

        internal bool IsSideIncomplete
        {
            get
            {
                // Only the first group with the current side number is checked. If none matches,
                // the side counts as complete.
                foreach (var group in SideGroups)
                {
                    if (group.SideNumber == CurrentSide.SideNumber)
                        return group.CountOrdered < group.CountNeeded;
                }
                return false;
            }
        }

        // Set the state in preparation for calling ORDER CONTINUE.
        internal void SetStateWhenOrderingNewMeal(DbCombo combo, DbMenuItemDetail comboParentMiDtl)
        {
            State = COMBO_STATE.COMBO_ORDER;
            ComboData.Clear();
            CurrentCombo = combo;

            // Guards the empty case that SetStateToAddSidesForComboOrder does not.
            if (SideGroups.Count > 0)
                CurrentSide.Set(SideGroups[0]);
            else
                CurrentSide.Clear();

            ParentComboMenuItemDetail = comboParentMiDtl;
        }
    }

    #endregion
}
