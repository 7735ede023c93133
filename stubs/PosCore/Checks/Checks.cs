// Stand-in for the POS core checks library: a check's detail, the sorted view of it the screens and printers show,
// and check helpers. The sorted detail is built from the detail of the check its caller gives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.State;
using Elmetor.PosCore.Text;

namespace Elmetor.PosCore.Checks
{
    /// <summary>
    /// The menu item lines of a check; a selection made from it (Where) lists them as check detail items too.
    /// </summary>
    public class MenuItemDetailList : List<DbMenuItemDetail>
    {
        public MenuItemDetailSelection Where(Func<DbMenuItemDetail, bool> predicate)
        {
            return new MenuItemDetailSelection(Enumerable.Where(this, predicate).ToList());
        }
    }

    /// <summary>The menu item lines that passed a test.</summary>
    public class MenuItemDetailSelection : IEnumerable<DbMenuItemDetail>
    {
        private readonly List<DbMenuItemDetail> mItems;

        public MenuItemDetailSelection(List<DbMenuItemDetail> items)
        {
            mItems = items;
        }

        public List<CheckDetailItem> ToList()
        {
            return mItems.Cast<CheckDetailItem>().ToList();
        }

        public IEnumerator<DbMenuItemDetail> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    public delegate void CheckDetailChangedHandler();

    /// <summary>
    /// Values of a detail line's StatusExtraValue: the change given back (a system line), and lines error corrected or voided by line number.
    /// </summary>
    public static class checkDtlStatus
    {
        public const int CHECK_DTL_STATUS_CHANGE = (int)CheckDetailItem.StatusValue.System;
        public const int CHECK_DTL_STATUS_ECRTED = 7;
        public const int CHECK_DTL_STATUS_LINE_NUM_VOIDED = 8;
    }

    /// <summary>
    /// Lets the caller format a sorted entry itself; true when it did.
    /// </summary>
    public delegate bool CheckDetailFormatOverride(CheckDetailItem item, SortedDetailBase sortedItem);

    public enum CheckDetailSortType
    {
        Default,
        ByItemEntry,
        BySeat,
        Seat,
        ByCourse,
        Course,
        ByMajorGroup,
        MajorGroup,
        ByFamilyGroup,
        FamilyGroup,
        Grouped,
        Hold
    }

    /// <summary>
    /// The bits of a check's status.
    /// </summary>
    public static class CheckStatusBit
    {
        public const int ownedOnSystem = 1;
        public const int training = 2;
        public const int checkOnHold = 3;
    }

    /// <summary>
    /// A check a split made: its number and amount.
    /// </summary>
    public class SplitCheckData
    {
        public int CheckNumber { get; set; }
        public decimal Amount { get; set; }
    }

    public class CheckCalculation
    {
    }

    /// <summary>
    /// A loyalty/CRM account linked to a seat of a check; kept on the check as extensibility data "CRMLink"
    /// whose string data is "seat|record id|account number|display text".
    /// </summary>
    public class CRMLink
    {
        public short SeatNum { get; set; }
        public long CRMRecordID { get; set; }
        public string AccountNumber { get; set; }
        public string DisplayText { get; set; }

        public static CRMLink FromExtensibility(DbExtensibilityDataDetail detail)
        {
            if (detail == null || detail.StringData == null)
            {
                return null;
            }
            string[] parts = detail.StringData.Split('|');
            if (parts.Length < 4)
            {
                return null;
            }
            CRMLink link = new CRMLink();
            short seat;
            long id;
            short.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out seat);
            long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
            link.SeatNum = seat;
            link.CRMRecordID = id;
            link.AccountNumber = parts[2];
            link.DisplayText = string.Join("|", parts.Skip(3));
            return link;
        }

        public override string ToString()
        {
            return SeatNum.ToString(CultureInfo.InvariantCulture) + "|" + CRMRecordID.ToString(CultureInfo.InvariantCulture) + "|" + AccountNumber + "|" + DisplayText;
        }
    }

    public class ParentDetailChangedEventArgs : EventArgs
    {
        public enum ActionType
        {
            Add,
            Update,
            Cancel,
            Post
        }

        public ParentDetailChangedEventArgs(ActionType action, CheckDetailItem parentItem)
        {
            Action = action;
            ParentItem = parentItem;
        }

        public ActionType Action { get; private set; }
        public CheckDetailItem ParentItem { get; private set; }
    }

    /// <summary>
    /// The detail of a check: its items in entry order. Children (condiments, combo sides, fees, references,
    /// extensibility data) point at their parent by ParentDetailLink; each item has its own DetailLink.
    /// Items of earlier rounds are PrevRnd. Lists honour the seat filter unless they say otherwise.
    /// </summary>
    public class CheckDetail
    {
        private readonly List<CheckDetailItem> mItems = new List<CheckDetailItem>();
        private readonly List<int> mSeatFilter = new List<int>();
        private int mNextItemId = 1;
        private short mNextMealNum = 1;

        public event EventHandler<ParentDetailChangedEventArgs> ParentDetailChangedEvent;

        public List<CheckDetailItem> Items
        {
            get { return mItems; }
        }

        public int Count
        {
            get { return mItems.Count; }
        }

        /// <summary>
        /// The seats shown; empty for all.
        /// </summary>
        public List<int> SeatFilter
        {
            get { return mSeatFilter; }
        }

        // ---- selections

        private bool InFilter(CheckDetailItem i)
        {
            return mSeatFilter.Count == 0 || mSeatFilter.Contains(i.Seat) || (i.Parent != null && mSeatFilter.Contains(i.Parent.Seat));
        }

        private IEnumerable<CheckDetailItem> Filtered()
        {
            return mItems.Where(InFilter);
        }

        private static bool Active(CheckDetailItem i)
        {
            return !i.Void && !i.CurrentRndVoid;
        }

        private static bool IsParent(CheckDetailItem i)
        {
            return i.ParentDetailLink == 0;
        }

        public IEnumerable<CheckDetailItem> GetFlattenedList()
        {
            return mItems.ToList();
        }

        public IEnumerable<CheckDetailItem> GetFlattenedCurrentRoundList(GuestCheck check)
        {
            return mItems.Where(i => !i.PrevRnd).ToList();
        }

        public List<CheckDetailItem> GetParentList()
        {
            return Filtered().Where(IsParent).ToList();
        }

        public List<CheckDetailItem> GetParentListIgnoringSeatFilter()
        {
            return mItems.Where(IsParent).ToList();
        }

        public IList<CheckDetailItem> GetActiveParentList()
        {
            return Filtered().Where(i => IsParent(i) && Active(i)).ToList();
        }

        public List<CheckDetailItem> GetActiveParentListIgnoringSeatFilter()
        {
            return mItems.Where(i => IsParent(i) && Active(i)).ToList();
        }

        public List<CheckDetailItem> GetCurrentRoundParentList()
        {
            return Filtered().Where(i => IsParent(i) && !i.PrevRnd).ToList();
        }

        public List<CheckDetailItem> GetActiveCurrentRoundParentList()
        {
            return Filtered().Where(i => IsParent(i) && !i.PrevRnd && Active(i)).ToList();
        }

        public List<DbMenuItemDetail> GetCurrentRoundParentMenuItemList()
        {
            return mItems.OfType<DbMenuItemDetail>().Where(i => IsParent(i) && !i.PrevRnd).ToList();
        }

        public List<DbMenuItemDetail> GetPreviousRoundParentMenuItemList()
        {
            return mItems.OfType<DbMenuItemDetail>().Where(i => IsParent(i) && i.PrevRnd).ToList();
        }

        public List<DbMenuItemDetail> GetMenuItemList()
        {
            return Filtered().OfType<DbMenuItemDetail>().ToList();
        }

        public MenuItemDetailList GetFlattenedMenuItemList()
        {
            MenuItemDetailList list = new MenuItemDetailList();
            list.AddRange(mItems.OfType<DbMenuItemDetail>());
            return list;
        }

        public IEnumerable<DbMenuItemDetail> GetActiveMenuItemList()
        {
            return Filtered().OfType<DbMenuItemDetail>().Where(Active).ToList();
        }

        public IEnumerable<CheckDetailItem> GetActiveMenuItemNonComboMealList(int seat)
        {
            return mItems.OfType<DbMenuItemDetail>().Where(i => Active(i) && i.ComboMealNumber == 0 && (seat == 0 || i.Seat == seat)).Cast<CheckDetailItem>().ToList();
        }

        public IEnumerable<CheckDetailItem> GetCurrentRoundActiveMenuItemNonComboList(int seat)
        {
            return mItems.OfType<DbMenuItemDetail>().Where(i => Active(i) && !i.PrevRnd && i.ComboMealNumber == 0 && (seat == 0 || i.Seat == seat)).Cast<CheckDetailItem>().ToList();
        }

        public List<DbMenuItemDetail> GetCurrentRoundComboMealOnTheFlyList()
        {
            return mItems.OfType<DbMenuItemDetail>().Where(i => !i.PrevRnd && Active(i) && i.ComboMealNumber != 0 && IsParent(i)).ToList();
        }

        public List<DbMenuItemDetail> GetComboMealSidesList()
        {
            return mItems.OfType<DbMenuItemDetail>().Where(i => i.ComboMealNumber != 0 && !IsParent(i)).ToList();
        }

        /// <summary>
        /// Menu items without a menu item number yet (combo meal placeholders).
        /// </summary>
        public List<DbMenuItemDetail> GetPlaceholdersList()
        {
            return mItems.OfType<DbMenuItemDetail>().Where(i => i.ItemObjectNumber == 0).ToList();
        }

        public List<DbDiscountDetail> GetDiscountList()
        {
            return Filtered().OfType<DbDiscountDetail>().ToList();
        }

        public List<DbDiscountDetail> GetActiveDiscountList()
        {
            return Filtered().OfType<DbDiscountDetail>().Where(Active).ToList();
        }

        public List<DbDiscountDetail> GetManualDiscountListIgnoringSeatFilter()
        {
            return mItems.OfType<DbDiscountDetail>().Where(d => Active(d) && !d.AutoDiscount).ToList();
        }

        /// <summary>
        /// Manual discounts of the whole check (not on an item).
        /// </summary>
        public List<DbDiscountDetail> GetManualSubtotalDiscountList()
        {
            return mItems.OfType<DbDiscountDetail>().Where(d => Active(d) && !d.AutoDiscount && IsParent(d)).ToList();
        }

        public List<DbDiscountDetail> GetDiscountCouponList()
        {
            return mItems.OfType<DbDiscountDetail>().Where(d => Active(d) && !d.AutoDiscount).ToList();
        }

        public List<DbDiscountDetail> GetCurrentRoundDiscountList()
        {
            return mItems.OfType<DbDiscountDetail>().Where(d => !d.PrevRnd).ToList();
        }

        public List<DbDiscountDetail> GetPreviousRoundDiscountList()
        {
            return mItems.OfType<DbDiscountDetail>().Where(d => d.PrevRnd).ToList();
        }

        /// <summary>
        /// Whether a manual discount of the whole check is allocated to the item.
        /// </summary>
        public bool HasManualSubtotalDiscount(CheckDetailItem item)
        {
            return GetManualSubtotalDiscountList().Any(d => d.DiscAllocations.Any(a => a.MenuItemDetail == item || (item != null && a.MenuItemDetailLink == item.DetailLink)));
        }

        public List<DbServiceChargeDetail> GetServiceChargeList()
        {
            return Filtered().OfType<DbServiceChargeDetail>().ToList();
        }

        public List<DbServiceChargeDetail> GetServiceChargeListIgnoringSeatFilter()
        {
            return mItems.OfType<DbServiceChargeDetail>().ToList();
        }

        public List<DbServiceChargeDetail> GetCurrentRoundServiceChargeList()
        {
            return mItems.OfType<DbServiceChargeDetail>().Where(d => !d.PrevRnd).ToList();
        }

        public List<DbServiceChargeDetail> GetPreviousRoundServiceChargeList()
        {
            return mItems.OfType<DbServiceChargeDetail>().Where(d => d.PrevRnd).ToList();
        }

        public List<DbTenderMediaDetail> GetTenderMediaList()
        {
            return mItems.OfType<DbTenderMediaDetail>().ToList();
        }

        public List<DbTenderMediaDetail> GetCurrentRoundTenderMediaList()
        {
            return mItems.OfType<DbTenderMediaDetail>().Where(t => !t.PrevRnd).ToList();
        }

        public IList<DbTenderMediaDetail> GetActivePaymentList()
        {
            return mItems.OfType<DbTenderMediaDetail>().Where(t => Active(t) && t.IsPayment).ToList();
        }

        public List<DbTenderMediaDetail> GetServiceTotalList()
        {
            return mItems.OfType<DbTenderMediaDetail>().Where(t => t.IsServiceTotal()).ToList();
        }

        public List<DbDepositDetail> GetDepositList()
        {
            return mItems.OfType<DbDepositDetail>().ToList();
        }

        public List<DbExtensibilityDataDetail> GetExtensibilityList()
        {
            return mItems.OfType<DbExtensibilityDataDetail>().ToList();
        }

        public List<DbExtensibilityDataDetail> GetReverseExtensibilityList()
        {
            return Enumerable.Reverse(mItems.OfType<DbExtensibilityDataDetail>().ToList()).ToList();
        }

        public List<CheckDetailItem> GetReverseActiveCurrentRoundDetailList()
        {
            return Enumerable.Reverse(mItems.Where(i => !i.PrevRnd && Active(i)).ToList()).ToList();
        }

        /// <summary>
        /// The check's detail in its posting form, one entry per item.
        /// </summary>
        public List<GuestCheckDetail> GetDetailList()
        {
            return mItems.Cast<GuestCheckDetail>().ToList();
        }

        public CheckDetailItem GetItemFromDetailLink(int detailLink)
        {
            return mItems.FirstOrDefault(i => i.DetailLink == detailLink);
        }

        public CheckDetailItem GetLastItem()
        {
            return mItems.LastOrDefault();
        }

        public CheckDetailItem GetLastParentSkippingAutomaticDiscounts()
        {
            return mItems.LastOrDefault(i => IsParent(i) && !(i is DbDiscountDetail && i.AutoDiscount));
        }

        /// <summary>
        /// The rounds of the check: 2 when items of an earlier round are on it, else 1.
        /// </summary>
        public int GetMaxRoundNumber(bool refresh)
        {
            return mItems.Any(i => i.PrevRnd) ? 2 : 1;
        }

        /// <summary>
        /// Whether items not yet dispensed by the liquor dispensing system are on the check; none are tracked here.
        /// </summary>
        public bool AnyNaLdsItems()
        {
            return false;
        }

        // ---- numbering

        public void InitializeNextItemIdAndComboMealNum()
        {
            mNextItemId = mItems.Count == 0 ? 1 : mItems.Max(i => i.DetailLink) + 1;
            List<DbMenuItemDetail> mis = mItems.OfType<DbMenuItemDetail>().ToList();
            mNextMealNum = (short)(mis.Count == 0 ? 1 : mis.Max(i => i.ComboMealNumber) + 1);
        }

        public int NextItemId()
        {
            return mNextItemId++;
        }

        public short NextMealNum()
        {
            return mNextMealNum++;
        }

        // ---- adding

        public void AddParentItem(CheckDetailItem item)
        {
            item.DetailLink = NextItemId();
            item.ParentDetailLink = 0;
            mItems.Add(item);
            OnParentDetailChanged(ParentDetailChangedEventArgs.ActionType.Add, item);
        }

        /// <summary>
        /// Inserts an item before (or, with after, after) the given parent and its children.
        /// </summary>
        public void InsertParentItem(DbMenuItemDetail item, DbMenuItemDetail at, bool after)
        {
            item.DetailLink = NextItemId();
            item.ParentDetailLink = 0;
            int index = at != null ? mItems.IndexOf(at) : -1;
            if (index < 0)
            {
                mItems.Add(item);
            }
            else
            {
                mItems.Insert(after ? EndOfFamily(at) : index, item);
            }
            OnParentDetailChanged(ParentDetailChangedEventArgs.ActionType.Add, item);
        }

        /// <summary>
        /// Makes a line of the item (a side of a combo meal being broken up) a parent of its own, placed
        /// after the item's family.
        /// </summary>
        public void InsertParentItem(CheckDetailItem existing, CheckDetailItem newParent, bool postComboTransition)
        {
            mItems.Remove(newParent);
            newParent.ParentDetailLink = 0;
            newParent.Parent = null;
            int index = existing != null && mItems.Contains(existing) ? EndOfFamily(existing) : mItems.Count;
            mItems.Insert(index, newParent);
            OnParentDetailChanged(ParentDetailChangedEventArgs.ActionType.Add, newParent);
        }

        private int EndOfFamily(CheckDetailItem parent)
        {
            int index = mItems.IndexOf(parent) + 1;
            while (index < mItems.Count && IsDescendant(mItems[index], parent))
            {
                index++;
            }
            return index;
        }

        private bool IsDescendant(CheckDetailItem item, CheckDetailItem parent)
        {
            CheckDetailItem p = item;
            while (p != null && p.ParentDetailLink != 0)
            {
                if (p.ParentDetailLink == parent.DetailLink)
                {
                    return true;
                }
                p = GetItemFromDetailLink(p.ParentDetailLink);
            }
            return false;
        }

        private void AddChild(CheckDetailItem parent, CheckDetailItem child)
        {
            child.DetailLink = NextItemId();
            child.ParentDetailLink = parent.DetailLink;
            child.Parent = parent;
            child.Seat = parent.Seat;
            mItems.Insert(EndOfFamily(parent), child);
            OnParentDetailChanged(ParentDetailChangedEventArgs.ActionType.Update, parent);
        }

        public void AddCondiment(DbMenuItemDetail parent, DbMenuItemDetail condiment)
        {
            AddChild(parent, condiment);
        }

        public void AddNewCondiment(DbMenuItemDetail parent, DbMenuItemDetail condiment, GuestCheck check, bool prevRound)
        {
            condiment.PrevRnd = prevRound;
            AddChild(parent, condiment);
        }

        public void AddNewComboSide(DbMenuItemDetail parent, DbMenuItemDetail side, GuestCheck check, bool prevRound)
        {
            side.PrevRnd = prevRound;
            side.ComboMealNumber = parent.ComboMealNumber;
            AddChild(parent, side);
        }

        public DbExtensibilityDataDetailList AddExtensibility(CheckDetailItem parent, DbExtensibilityDataDetail data)
        {
            AddChild(parent, data);
            DbExtensibilityDataDetailList list = new DbExtensibilityDataDetailList();
            list.AddRange(mItems.OfType<DbExtensibilityDataDetail>().Where(d => d.ParentDetailLink == parent.DetailLink));
            return list;
        }

        public void AddReference(CheckDetailItem parent, DbReferenceDetail reference)
        {
            AddChild(parent, reference);
        }

        /// <summary>
        /// Adds a copy of the item (with its children) as a new parent; the copy is returned.
        /// </summary>
        public T AddCopyOfParentItem<T>(T item, GuestCheck check, CopyItemParameters parameters) where T : CheckDetailItem
        {
            T copy = (T)Copy(item, parameters);
            AddParentItem(copy);
            // Each line copied names the line of its copy (its link is given as the copy is added).
            item.CopiedToLink = copy.DetailLink;
            // An item of another check (one being added to this) brings the lines filed under it there.
            IEnumerable<CheckDetailItem> children = mItems.Contains(item) ? mItems.Where(i => i.ParentDetailLink == item.DetailLink) : item.Children;
            foreach (CheckDetailItem child in children.Where(i => !(i is DbExtensibilityDataDetail) && !(i is DbReferenceDetail)).ToList())
            {
                CheckDetailItem childCopy = Copy(child, parameters);
                AddChild(copy, childCopy);
                child.CopiedToLink = childCopy.DetailLink;
            }
            return copy;
        }

        private static CheckDetailItem Copy(CheckDetailItem item, CopyItemParameters parameters)
        {
            CheckDetailItem copy = (CheckDetailItem)Activator.CreateInstance(item.GetType());
            copy.CopyFrom(item, parameters);
            return copy;
        }

        public void CopyFees(DbMenuItemDetail from, DbMenuItemDetail to, GuestCheck check, CopyItemParameters parameters)
        {
            foreach (DbServiceChargeDetail fee in mItems.OfType<DbServiceChargeDetail>().Where(f => f.ParentDetailLink == from.DetailLink).ToList())
            {
                AddChild(to, Copy(fee, parameters));
            }
        }

        public void CopyReferenceAndExtensibilityEntries(DbMenuItemDetail from, DbMenuItemDetail to, GuestCheck check, CopyItemParameters parameters)
        {
            foreach (CheckDetailItem entry in mItems.Where(i => i.ParentDetailLink == from.DetailLink && (i is DbExtensibilityDataDetail || i is DbReferenceDetail)).ToList())
            {
                AddChild(to, Copy(entry, parameters));
            }
        }

        /// <summary>
        /// Files the new side under the combo meal line where the meal's sides (as the caller has set them) hold it: a
        /// side they no longer hold (the one replaced whole) leaves the check with its lines, the new side taking its place;
        /// else the new side follows the side before it. Its detail link is returned.
        /// </summary>
        public int ReplaceComboSide(DbMenuItemDetail comboParent, DbMenuItemDetail newSide, GuestCheck check)
        {
            DbMenuItemDetail oldSide = mItems.OfType<DbMenuItemDetail>().FirstOrDefault(
                i => i.Parent == comboParent && i.ComboMealNumber != 0 && !i.IsACondiment && !comboParent.ComboSides.Contains(i));
            int slot = comboParent.ComboSides.IndexOf(newSide);
            int index = oldSide != null ? mItems.IndexOf(oldSide)
                : slot > 0 ? EndOfFamily(comboParent.ComboSides[slot - 1]) : mItems.IndexOf(comboParent) + 1;
            if (oldSide != null)
            {
                mItems.RemoveAll(i => IsDescendant(i, oldSide));
                mItems.Remove(oldSide);
                oldSide.Parent = null;
            }
            // Filing the side adds it to the meal's sides; the caller has already put it in its slot.
            List<DbMenuItemDetail> sides = comboParent.ComboSides.ToList();
            newSide.DetailLink = NextItemId();
            newSide.ParentDetailLink = comboParent.DetailLink;
            newSide.Seat = comboParent.Seat;
            newSide.Parent = comboParent;
            comboParent.ComboSides = sides;
            mItems.Insert(Math.Max(0, Math.Min(index, mItems.Count)), newSide);
            OnParentDetailChanged(ParentDetailChangedEventArgs.ActionType.Update, comboParent);
            return newSide.DetailLink;
        }

        // ---- rounds

        public CheckDetailItem MoveToCurrentRound(CheckDetailItem item, GuestCheck check)
        {
            return MoveToCurrentRound(item, check, null, true, true, 0);
        }

        public CheckDetailItem MoveToCurrentRound(CheckDetailItem item, GuestCheck check, CopyItemParameters parameters, bool withChildren, bool keepLink)
        {
            return MoveToCurrentRound(item, check, parameters, withChildren, keepLink, 0);
        }

        /// <summary>
        /// Makes the item (and, when asked, its children) part of the current round.
        /// </summary>
        public CheckDetailItem MoveToCurrentRound(CheckDetailItem item, GuestCheck check, CopyItemParameters parameters, bool withChildren, bool keepLink, int count)
        {
            item.PrevRnd = false;
            if (withChildren)
            {
                foreach (CheckDetailItem child in mItems.Where(i => IsDescendant(i, item)))
                {
                    child.PrevRnd = false;
                }
            }
            return item;
        }

        /// <summary>Brings the item (with its children) into the current round when it is on a previous one; the item is returned.</summary>
        public CheckDetailItem MoveToCurrentRoundIfPreviousRoundItem(CheckDetailItem item, GuestCheck check)
        {
            if (item != null && item.PrevRnd)
            {
                item.PrevRnd = false;
                foreach (CheckDetailItem child in mItems.Where(i => IsDescendant(i, item)))
                {
                    child.PrevRnd = false;
                }
            }
            return item;
        }

        public void SetAllDtlCurrentRound()
        {
            foreach (CheckDetailItem i in mItems)
            {
                i.PrevRnd = false;
            }
        }

        public void SetAllDtlToPrevLastRound()
        {
            foreach (CheckDetailItem i in mItems)
            {
                i.PrevRnd = true;
            }
        }

        // ---- removing

        /// <summary>Removes the item with the lines filed under it (a menu item's condiments go with it).</summary>
        public void RemoveItem(CheckDetailItem item)
        {
            mItems.RemoveAll(i => IsDescendant(i, item));
            mItems.Remove(item);
        }

        public void RemoveItemForSplitCheck(CheckDetailItem item)
        {
            RemoveParentItem(item, true);
        }

        /// <summary>
        /// Removes the item and, when asked, its children.
        /// </summary>
        public void RemoveParentItem(CheckDetailItem item, bool withChildren = true, bool postComboTransition = false)
        {
            if (withChildren)
            {
                mItems.RemoveAll(i => IsDescendant(i, item));
            }
            mItems.Remove(item);
            OnParentDetailChanged(ParentDetailChangedEventArgs.ActionType.Cancel, item);
        }

        /// <summary>Removes this round's automatic discounts with the lines under them (their references).</summary>
        public bool RemoveCurrentRoundAutomaticDiscounts()
        {
            List<CheckDetailItem> discounts = mItems.Where(i => !i.PrevRnd && i is DbDiscountDetail && i.AutoDiscount).ToList();
            mItems.RemoveAll(i => discounts.Any(d => i == d || IsDescendant(i, d)));
            return discounts.Count > 0;
        }

        /// <summary>
        /// After a split, drops whole-check manual discounts left with nothing to discount.
        /// </summary>
        public void CleanUpSplitCheckManualSubtotalDiscounts()
        {
            mItems.RemoveAll(i => i is DbDiscountDetail && !i.AutoDiscount && IsParent(i) && i.Total == 0);
        }

        /// <summary>
        /// Orders the items: each parent in entry order, its children after it.
        /// </summary>
        public void Sort()
        {
            List<CheckDetailItem> sorted = new List<CheckDetailItem>();
            foreach (CheckDetailItem parent in mItems.Where(IsParent).OrderBy(i => i.DetailLink).ToList())
            {
                sorted.Add(parent);
                sorted.AddRange(mItems.Where(i => IsDescendant(i, parent)).OrderBy(i => i.DetailLink));
            }
            sorted.AddRange(mItems.Where(i => !sorted.Contains(i)));
            mItems.Clear();
            mItems.AddRange(sorted);
        }

        /// <summary>
        /// Tells that a new line of this round is posted to the check (its listeners may attach
        /// their data to it).
        /// </summary>
        public void PostParentItem(CheckDetailItem item)
        {
            OnParentDetailChanged(ParentDetailChangedEventArgs.ActionType.Post, item);
        }

        protected void OnParentDetailChanged(ParentDetailChangedEventArgs.ActionType action, CheckDetailItem parent)
        {
            EventHandler<ParentDetailChangedEventArgs> h = ParentDetailChangedEvent;
            if (h != null)
            {
                h(this, new ParentDetailChangedEventArgs(action, parent));
            }
        }
    }

    /// <summary>
    /// One line of the sorted detail: an item (or items consolidated into one line) with its formatted texts.
    /// </summary>
    public class SortedDetailBase
    {
        private readonly List<CheckDetailItem> mDetailList = new List<CheckDetailItem>();

        public CheckDetailItem DetailItem { get; set; }
        public ITranslatableString Name { get; set; }
        public ITranslatableString ReasonName { get; set; }
        public int Count { get; set; }
        public decimal Amount { get; set; }
        public int Seat { get; set; }
        public int KdsCourseNum { get; set; }

        /// <summary>
        /// The major and family group (object numbers) of the line's menu item; 0 for other lines.
        /// </summary>
        public int MajorGroup
        {
            get { DbMenuItemDetail mi = DetailItem as DbMenuItemDetail; return mi != null ? mi.MajGrpObjNum : 0; }
        }

        public int FamilyGroup
        {
            get { DbMenuItemDetail mi = DetailItem as DbMenuItemDetail; return mi != null ? mi.FamGrpObjNum : 0; }
        }
        public bool Consolidated { get; set; }
        public string FormattedAmount { get; set; }
        public string FormattedCount { get; set; }
        /// <summary>True once the name was replaced by a formatted one (an extension changed its text).</summary>
        public bool FormattedName { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DecorationType DecorationType { get; set; }
        public int DecorationKey { get; set; }
        public int DetailTypeSortOrder { get; set; }
        public object ExtensibilityData { get; set; }
        public object UIRenderHints { get; set; }

        /// <summary>
        /// The items this line stands for (more than one when consolidated).
        /// </summary>
        public List<CheckDetailItem> DetailList
        {
            get { return mDetailList; }
        }
    }

    public class SortedCheckDetailList : System.Collections.ObjectModel.ObservableCollection<SortedDetailBase>
    {
        public bool DeferNotification { get; set; }
    }

    /// <summary>
    /// The sorted view of a check's detail: a line per parent item, its condiments after it, then discounts,
    /// service charges and tenders, with the check's totals. Built by Sort from the check given.
    /// </summary>
    public class SortedCheckDetail
    {
        private readonly NumberFormatInfo mNumberFormat;
        private GuestCheck mCheck;
        private DbRevenueCenterParameter mRvcParm;
        private DataStoreClient mDataStore;
        private int mDecimalPlaces = 2;

        public CheckDetailFormatOverride CheckDetailFormatOverride { get; set; }

        public SortedCheckDetail(NumberFormatInfo numberFormat)
        {
            mNumberFormat = numberFormat ?? NumberFormatInfo.CurrentInfo;
            List = new SortedCheckDetailList();
            CurrentCultureInfo = CultureInfo.CurrentCulture;
        }

        public SortedCheckDetailList List { get; set; }
        public CultureInfo CurrentCultureInfo { get; set; }
        public int CurrentLangId { get; set; }
        public bool ViewBySeat { get; set; }
        public bool ViewByCourse { get; set; }
        public bool ViewByMajorGroup { get; set; }
        public bool ViewByFamilyGroup { get; set; }
        public bool ViewFireTimes { get; set; }
        public bool DisplayFees { get; set; }
        public bool SortConfigurableDetail { get; set; }

        public decimal SalesTotal { get; private set; }
        public decimal Discount { get; private set; }
        public decimal AutoServiceCharge { get; private set; }
        public decimal Other { get; private set; }
        public decimal Subtotal { get; private set; }
        public decimal Tax { get; private set; }
        public decimal TenderTotal { get; private set; }

        public void Init(GuestCheck check, DbRevenueCenterParameter rvcParm, DataStoreClient dataStore)
        {
            mCheck = check;
            mRvcParm = rvcParm;
            mDataStore = dataStore;
        }

        public void ClearDetail()
        {
            List = new SortedCheckDetailList();
            SalesTotal = Discount = AutoServiceCharge = Other = Subtotal = Tax = TenderTotal = 0;
        }

        public void Sort(GuestCheck check, DbRevenueCenterParameter rvcParm, DataStoreClient dataStore, int langId)
        {
            Sort(check, rvcParm, dataStore, langId, false, mNumberFormat, false);
        }

        public void Sort(GuestCheck check, DbRevenueCenterParameter rvcParm, DataStoreClient dataStore, int langId, bool consolidate, NumberFormatInfo numberFormat)
        {
            Sort(check, rvcParm, dataStore, langId, consolidate, numberFormat, false);
        }

        /// <summary>
        /// Rebuilds the sorted lines from the check's detail.
        /// </summary>
        public void Sort(GuestCheck check, DbRevenueCenterParameter rvcParm, DataStoreClient dataStore, int langId, bool consolidate, NumberFormatInfo numberFormat, bool sortConfigurable)
        {
            Init(check, rvcParm, dataStore);
            CurrentLangId = langId;
            ClearDetail();
            if (check == null || check.Detail == null)
            {
                return;
            }
            List<CheckDetailItem> items = check.Detail.Items;
            IEnumerable<CheckDetailItem> parents = items.Where(i => i.ParentDetailLink == 0);
            if (ViewBySeat)
            {
                parents = parents.OrderBy(i => i.Seat);
            }
            foreach (CheckDetailItem parent in parents.ToList())
            {
                AddLine(parent, consolidate, numberFormat);
                foreach (CheckDetailItem child in items.Where(i => i.ParentDetailLink != 0 && i.ParentDetailLink == parent.DetailLink))
                {
                    AddLine(child, false, numberFormat);
                }
            }
            foreach (CheckDetailItem item in items)
            {
                decimal total = item.Void ? 0 : item.Total;
                if (item.IsMi)
                {
                    SalesTotal += total;
                }
                else if (item.IsDsc)
                {
                    Discount += total;
                }
                else if (item.IsSvc)
                {
                    Other += total;
                }
            }
            Subtotal = check.Subtotal;
            Tax = check.Tax;
            AutoServiceCharge = check.AutoServiceChargeTtl;
            TenderTotal = check.Payment;
        }

        public void SortCheckDetail(GuestCheck check, DbRevenueCenterParameter rvcParm, DataStoreClient dataStore, int langId, bool consolidate, NumberFormatInfo numberFormat)
        {
            Sort(check, rvcParm, dataStore, langId, consolidate, numberFormat, false);
        }

        /// <summary>
        /// Sorts only the given menu item into the lines (the rest are kept).
        /// </summary>
        public void SortSingleMenuItem(GuestCheck check, DbMenuItemDetail item, DbRevenueCenterParameter rvcParm, DataStoreClient dataStore, int langId, NumberFormatInfo numberFormat)
        {
            Init(check, rvcParm, dataStore);
            if (FindEntry(item) == null)
            {
                AddLine(item, false, numberFormat);
            }
        }

        private SortedDetailBase AddLine(CheckDetailItem item, bool consolidate, NumberFormatInfo numberFormat)
        {
            numberFormat = numberFormat ?? mNumberFormat;
            if (consolidate && !item.Void)
            {
                SortedDetailBase same = List.FirstOrDefault(l => l.Consolidated || (l.DetailItem != null && !l.DetailItem.Void && l.DetailItem.IsMi && item.IsMi
                    && l.DetailItem.ItemObjectNumber == item.ItemObjectNumber && l.DetailItem.Total * item.SalesCount == item.Total * l.DetailItem.SalesCount && l.Seat == item.Seat));
                if (same != null && same.DetailItem != null && same.DetailItem.ItemObjectNumber == item.ItemObjectNumber)
                {
                    same.Consolidated = true;
                    same.DetailList.Add(item);
                    same.Count += item.SalesCount;
                    same.Amount += item.Total;
                    Format(same, numberFormat);
                    return same;
                }
            }
            // A menu item's line is a menu item line (its hold and fire times can be set on it).
            SortedDetailBase line = item is DbMenuItemDetail ? new MiSortedDetail() : new SortedDetailBase();
            line.DetailItem = item;
            line.DetailList.Add(item);
            line.Name = new FixedString(item.Name != null ? item.Name.ToString() : string.Empty);
            line.Count = item.SalesCount;
            line.Amount = item.Total;
            line.Seat = item.Seat;
            Format(line, numberFormat);
            List.Add(line);
            return line;
        }

        private void Format(SortedDetailBase line, NumberFormatInfo numberFormat)
        {
            line.FormattedCount = line.Count > 1 ? line.Count.ToString(CultureInfo.InvariantCulture) : string.Empty;
            line.FormattedAmount = global::Elmetor.PosCore.Common.MathUtils.CurrencyToString(line.Amount, mDecimalPlaces, numberFormat);
            // The override (an extension's format) starts from the count and amount formatted.
            CheckDetailFormatOverride h = CheckDetailFormatOverride;
            if (h != null && line.DetailItem != null)
            {
                h(line.DetailItem, line);
            }
        }

        public SortedDetailBase FindEntry(CheckDetailItem item)
        {
            return List.FirstOrDefault(l => l.DetailItem == item || l.DetailList.Contains(item));
        }

        /// <summary>
        /// Re-sorts after a parent item changed.
        /// </summary>
        public void ParentChanged(CheckDetailItem parent)
        {
            if (mCheck != null)
            {
                Sort(mCheck, mRvcParm, mDataStore, CurrentLangId, false, mNumberFormat, SortConfigurableDetail);
            }
        }

        public void AddParent(DbMenuItemDetail item, int langId)
        {
            AddLine(item, false, mNumberFormat);
        }

        public void AddCondiment(DbMenuItemDetail condiment, int langId)
        {
            AddLine(condiment, false, mNumberFormat);
        }

        public void AddCondimentToParent(DbMenuItemDetail parent, DbMenuItemDetail condiment, int langId)
        {
            SortedDetailBase p = FindEntry(parent);
            SortedDetailBase line = AddLine(condiment, false, mNumberFormat);
            if (p != null)
            {
                List.Remove(line);
                int at = List.IndexOf(p) + 1;
                while (at < List.Count && List[at].DetailItem != null && List[at].DetailItem.ParentDetailLink == parent.DetailLink)
                {
                    at++;
                }
                List.Insert(at, line);
            }
        }

        public void RemoveCondimentFromParent(DbMenuItemDetail parent, DbMenuItemDetail condiment)
        {
            SortedDetailBase line = FindEntry(condiment);
            if (line != null)
            {
                List.Remove(line);
            }
        }

        public void ReplaceCondimentInParent(DbMenuItemDetail parent, DbMenuItemDetail oldCondiment, DbMenuItemDetail newCondiment, int langId)
        {
            SortedDetailBase line = FindEntry(oldCondiment);
            if (line == null)
            {
                AddCondimentToParent(parent, newCondiment, langId);
                return;
            }
            line.DetailItem = newCondiment;
            line.DetailList.Clear();
            line.DetailList.Add(newCondiment);
            line.Name = new FixedString(newCondiment.Name != null ? newCondiment.Name.ToString() : string.Empty);
            line.Count = newCondiment.SalesCount;
            line.Amount = newCondiment.Total;
            Format(line, mNumberFormat);
        }

        public void AddFee(DbMenuItemDetail parent, DbServiceChargeDetail fee, int langId)
        {
            if (DisplayFees)
            {
                AddLine(fee, false, mNumberFormat);
            }
        }

        public void RemoveFees(DbMenuItemDetail parent)
        {
            foreach (SortedDetailBase fee in List.Where(l => l.DetailItem != null && l.DetailItem.IsSvc && l.DetailItem.ParentDetailLink == parent.DetailLink).ToList())
            {
                List.Remove(fee);
            }
        }

        public void AddDiscount(DbDiscountDetail discount, int langId)
        {
            AddLine(discount, false, mNumberFormat);
        }

        public void AddServiceCharge(DbServiceChargeDetail serviceCharge, int langId)
        {
            AddLine(serviceCharge, false, mNumberFormat);
        }

        public void AddTender(DbTenderMediaDetail tender, int langId)
        {
            AddLine(tender, false, mNumberFormat);
        }

        public void AddDeposit(DbDepositDetail deposit, int langId, int decimalPlaces)
        {
            AddLine(deposit, false, mNumberFormat);
        }

        public void AddExtensibilityData(DbExtensibilityDataDetail data)
        {
            AddLine(data, false, mNumberFormat);
        }

        /// <summary>
        /// Replaces the lines with the parents of the sorted list given (their children follow each parent).
        /// </summary>
        public void PopulateParentsFromSortedList(List<SortedDetailBase> sorted)
        {
            List = new SortedCheckDetailList();
            foreach (SortedDetailBase s in sorted ?? new List<SortedDetailBase>())
            {
                if (s.DetailItem == null || s.DetailItem.ParentDetailLink == 0)
                {
                    List.Add(s);
                }
            }
        }

        /// <summary>
        /// The detail items of the lines, in line order.
        /// </summary>
        public IEnumerable<CheckDetailItem> GetFlattenedList()
        {
            return List.SelectMany(l => l.DetailList).ToList();
        }

        public IEnumerable<SortedDetailBase> GetFlattenedMenuItemSortedDetailList()
        {
            return List.Where(l => l.DetailItem != null && l.DetailItem.IsMi).ToList();
        }

        public CheckDetail GetGuestCheckDetail()
        {
            return mCheck != null ? mCheck.Detail : new CheckDetail();
        }

        public string GetGuestCheckNumber()
        {
            return mCheck != null ? mCheck.CheckNumber.ToString() : string.Empty;
        }

        public int GetGuestCheckAttendence()
        {
            return mCheck != null ? mCheck.Covers : 0;
        }

        public object GetGuestCheckServingPeriod()
        {
            return mCheck != null ? mCheck.ServingPeriod : null;
        }

        public string GetGuestCheckRoomName()
        {
            return mCheck != null ? mCheck.DiningTableName : string.Empty;
        }

        public decimal GetGuestCheckTax()
        {
            return mCheck != null ? mCheck.Tax : 0;
        }

        public decimal GetGuestCheckDiscount()
        {
            return mCheck != null ? mCheck.Discount : 0;
        }

        public decimal GetGuestCheckOtherCharges()
        {
            return mCheck != null ? mCheck.Other : 0;
        }

        public decimal GetGuestCheckAutoServiceAmount()
        {
            return mCheck != null ? mCheck.AutoServiceChargeTtl : 0;
        }

        public decimal GetGuestCheckTotalDue()
        {
            return mCheck != null ? mCheck.TotalDue : 0;
        }
    }

    /// <summary>
    /// Sorts a check's detail by the parameters given (seat, course, groups) into sorted lines.
    /// </summary>
    public class CheckDetailSorter
    {
        public CheckDetailFormatOverride CheckDetailFormatOverride { get; set; }

        public void Sort(SortAndConsolidateParameters parameters, GuestCheck check, DataStoreClient dataStore, int langId, out List<SortedDetailBase> sorted, NumberFormatInfo numberFormat)
        {
            SortedCheckDetail scd = new SortedCheckDetail(numberFormat);
            if (CheckDetailFormatOverride != null)
            {
                scd.CheckDetailFormatOverride += CheckDetailFormatOverride;
            }
            scd.Sort(check, null, dataStore, langId, false, numberFormat, false);
            sorted = scd.List.ToList();
        }
    }

    /// <summary>
    /// Encrypts data with the workstation session key; false when it cannot.
    /// </summary>
    public delegate bool EncryptDataHandler(byte[] plainData, out byte[] encryptedData);

    public static class CheckUtility
    {
        /// <summary>
        /// Adds extensibility data to the check under the parent item: the data (a string, or the object as XML),
        /// named and typed as given; encrypted with the session key into the binary data when asked.
        /// </summary>
        public static DbExtensibilityDataDetail AddExtensibilityDataDetail(PosAuthenticationState authentication, GuestCheck check, CheckDetailItem parent,
            object data, string dataName, string dataType, object version, bool encrypt, EncryptDataHandler encryptor, out string errors)
        {
            errors = null;
            string text = data as string ?? global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(data);
            DbExtensibilityDataDetail detail = new DbExtensibilityDataDetail(new global::Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo { ExtensibilityDataName = dataName, ExtensibilityDataType = dataType });
            detail.ExtensibilityDataName = dataName;
            detail.StringData = text;
            if (parent != null)
            {
                detail.ParentDetailLink = parent.DetailLink;
            }
            if (encrypt)
            {
                byte[] encrypted;
                if (encryptor != null && authentication != null && authentication.CanEncrypt && encryptor(System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty), out encrypted))
                {
                    detail.BinaryData = encrypted;
                    detail.StringData = string.Empty;
                }
                else
                {
                    errors = dataName;
                }
            }
            if (check != null && check.Detail != null)
            {
                check.Detail.Items.Add(detail);
            }
            return detail;
        }

        /// <summary>
        /// The extensibility data of a room charge: the payment as XML with the command's values (room number, ...) as its name.
        /// </summary>
        public static DbExtensibilityDataDetail GetPayablePmsExtensiblityDetail(object payable, int langId, Hashtable commandData)
        {
            string text = global::Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(payable);
            string name = commandData == null ? "PMS" : "PMS " + string.Join(" ", commandData.Keys.Cast<object>().OrderBy(k => Convert.ToString(k)).Select(k => k + "=" + commandData[k]));
            DbExtensibilityDataDetail detail = new DbExtensibilityDataDetail(new global::Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo { ExtensibilityDataName = name, ExtensibilityDataType = "Payment" });
            detail.ExtensibilityDataName = name;
            detail.StringData = text;
            return detail;
        }

        /// <summary>
        /// Saves the payment's data with the check as extensibility data, encrypted, and sorts the check
        /// again. A card payment is kept as its voucher: a line holding the voucher data as XML and under
        /// it, first, the payment encrypted and, second, the payment as XML with the card number masked
        /// (from which it is finalised later).
        /// </summary>
        public static void SaveDetailWithCheck(DataStoreClient dataStore, EncryptDataHandler encryptor, object payment, GuestCheck check, out string errors,
            PosAuthenticationState authentication, SortedCheckDetail sortedDetail, DbRevenueCenterParameter rvcParm, int decimalPlaces, bool consolidate,
            int langId, NumberFormatInfo numberFormat, bool batch)
        {
            var card = payment as global::Elmetor.Payment.ElectronicCardPaymentBase;
            if (card == null || check == null)
            {
                AddExtensibilityDataDetail(authentication, check, null, payment, "Payment", "Payment", null, true, encryptor, out errors);
            }
            else
            {
                string voucherText = Serializer.ObjectToXml(new global::Elmetor.Payment.PaymentVoucherData(card));
                string maskedErrors;
                DbExtensibilityDataDetail voucher = AddExtensibilityDataDetail(authentication, null, null, voucherText, "PaymentVoucher", "Payment", card.Version, false, encryptor, out maskedErrors);
                DbExtensibilityDataDetail secured = AddExtensibilityDataDetail(authentication, null, null, payment, "Payment", "Payment", null, true, encryptor, out errors);
                SafeByteArray account = card.AccountNumber;
                card.AccountNumber = new SafeByteArray(card.AccountNumberMasked ?? string.Empty);
                DbExtensibilityDataDetail masked = AddExtensibilityDataDetail(authentication, null, null, payment, "Payment", "Payment", null, false, encryptor, out maskedErrors);
                card.AccountNumber = account;
                check.AddNewParentItem(voucher);
                foreach (DbExtensibilityDataDetail child in new[] { secured, masked })
                {
                    check.AddNewExtensibilityData(voucher, child);
                    voucher.ExtensibilityData.Add(child);
                }
            }
            if (sortedDetail != null)
            {
                sortedDetail.Sort(check, rvcParm, dataStore, langId, consolidate, numberFormat);
            }
        }

        /// <summary>
        /// The workstation authenticates with its own service here: a new session key is made and kept in the state.
        /// </summary>
        public static bool GetAuthenticationAndEncryptionKeys(PosAuthenticationState state, bool reauthenticate, global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC rc)
        {
            if (state == null)
            {
                return false;
            }
            if (state.PlainSessionKey == null || reauthenticate)
            {
                state.CreateSessionKey();
            }
            return true;
        }
    }

    public static class CheckDetailUtils
    {
        /// <summary>
        /// The tender media id of the first credit authorization on the check (a detail whose type names an authorization), 0 where none.
        /// </summary>
        public static int FindFirstCreditAuthorizationOnCheck(List<GuestCheckDetail> detail)
        {
            return FindFirst(detail, "Auth");
        }

        /// <summary>
        /// The tender media id of the first payment on the check (a detail whose type names a tender or payment), 0 where none.
        /// </summary>
        public static int FindFirstPaymentOnCheck(List<GuestCheckDetail> detail)
        {
            return FindFirst(detail, "Tender", "Payment");
        }

        private static int FindFirst(List<GuestCheckDetail> detail, params string[] typeNames)
        {
            foreach (GuestCheckDetail d in detail ?? new List<GuestCheckDetail>())
            {
                System.Reflection.PropertyInfo type = d.GetType().GetProperty("DetailType");
                string typeName = type != null ? Convert.ToString(type.GetValue(d, null)) : string.Empty;
                if (!typeNames.Any(n => typeName.IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    continue;
                }
                System.Reflection.PropertyInfo id = d.GetType().GetProperties().FirstOrDefault(p => p.Name.StartsWith("TenderMedia", StringComparison.OrdinalIgnoreCase) && p.Name.EndsWith("ID", StringComparison.OrdinalIgnoreCase));
                if (id != null)
                {
                    return Convert.ToInt32(id.GetValue(d, null), CultureInfo.InvariantCulture);
                }
            }
            return 0;
        }
    }
}
