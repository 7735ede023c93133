// Stand-in for the data store guest check: adding and removing lines, seats, order type, status bits, tax exemption
// and the other check-level work done on the check's detail.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class GuestCheck
    {
        private string mReopenedState;

        private global::Elmetor.PosCore.Checks.CheckDetail CheckDetailOrNew
        {
            get
            {
                if (Detail == null)
                {
                    Detail = new global::Elmetor.PosCore.Checks.CheckDetail();
                }
                return Detail;
            }
        }

        /// <summary>Tells that the detail changed: totals are to be recalculated and the listeners told.</summary>
        public void DetailChanged()
        {
            CalculateTransTotalsPending = true;
            global::Elmetor.PosCore.Checks.CheckDetailChangedHandler handler = CheckDetailChanged;
            if (handler != null)
            {
                handler();
            }
        }

        // ---- adding and removing lines

        /// <summary>Adds a line of this round at the end of the check.</summary>
        public T AddNewParentItem<T>(T item) where T : CheckDetailItem
        {
            item.PrevRnd = false;
            // A menu item ordered with no seat of its own goes on the check's current seat.
            if (item is DbMenuItemDetail && item.Seat == 0)
            {
                item.Seat = Seat;
            }
            CheckDetailOrNew.AddParentItem(item);
            DetailChanged();
            CheckDetailOrNew.PostParentItem(item);
            return item;
        }

        /// <summary>Adds a line at the end of the check as it is (a line of an earlier round stays one).</summary>
        public CheckDetailItem AddParentItem(CheckDetailItem item)
        {
            CheckDetailOrNew.AddParentItem(item);
            DetailChanged();
            return item;
        }

        /// <summary>Adds extension data under the line (at the end of the check when there is no line).</summary>
        public CheckDetailItem AddNewExtensibilityData(CheckDetailItem parent, CheckDetailItem data)
        {
            DbExtensibilityDataDetail ext = data as DbExtensibilityDataDetail;
            if (parent == null || ext == null)
            {
                return AddNewParentItem(data);
            }
            ext.PrevRnd = false;
            CheckDetailOrNew.AddExtensibility(parent, ext);
            DetailChanged();
            return ext;
        }

        /// <summary>Adds a copy of the line (with its children) at the end of the check.</summary>
        public T AddCopyOfParentItem<T>(T item) where T : CheckDetailItem
        {
            T copy = CheckDetailOrNew.AddCopyOfParentItem(item, this, new CopyItemParameters());
            DetailChanged();
            return copy;
        }

        public void AddReference(CheckDetailItem parent, CheckDetailItem reference)
        {
            CheckDetailOrNew.AddReference(parent, (DbReferenceDetail)reference);
            DetailChanged();
        }

        public void AddNewReference(CheckDetailItem parent, CheckDetailItem reference)
        {
            reference.PrevRnd = false;
            AddReference(parent, reference);
        }

        /// <summary>Adds a reference text of the given kind under the line.</summary>
        public void CreateAndAddNewReference(CheckDetailItem parent, string text, DbReferenceDetail.RefSubType subType = DbReferenceDetail.RefSubType.Normal)
        {
            AddNewReference(parent, new DbReferenceDetail(text, CheckDetailItem.StatusValue.NoStatus, subType));
        }

        /// <summary>Adds a condiment of this round under the menu item; gives its detail link.</summary>
        public int AddNewCondiment(CheckDetailItem parent, CheckDetailItem condiment)
        {
            CheckDetailOrNew.AddNewCondiment((DbMenuItemDetail)parent, (DbMenuItemDetail)condiment, this, false);
            DetailChanged();
            return condiment.DetailLink;
        }

        public void AddNewComboSide(CheckDetailItem parent, CheckDetailItem side)
        {
            ((DbMenuItemDetail)side).IsComboMealSide = true;
            CheckDetailOrNew.AddNewComboSide((DbMenuItemDetail)parent, (DbMenuItemDetail)side, this, false);
            DetailChanged();
        }

        public void AddNewFee(CheckDetailItem parent, CheckDetailItem fee)
        {
            fee.PrevRnd = false;
            fee.Parent = parent;
            fee.ParentDetailLink = parent.DetailLink;
            fee.DetailLink = CheckDetailOrNew.NextItemId();
            List<CheckDetailItem> items = CheckDetailOrNew.Items;
            int at = items.IndexOf(parent) + parent.GetFlattenedList().Count - 1;
            items.Insert(Math.Min(Math.Max(at, 0), items.Count), fee);
            DetailChanged();
        }

        /// <summary>Takes the condiment (and what hangs under it) off the check.</summary>
        public void RemoveCondiment(CheckDetailItem owner, CheckDetailItem condiment)
        {
            CheckDetailOrNew.RemoveParentItem(condiment, true);
            condiment.Parent = null;
            DetailChanged();
        }

        public void RemoveFee(CheckDetailItem owner, CheckDetailItem fee)
        {
            RemoveCondiment(owner, fee);
        }

        public bool RemoveCurrentRoundAutomaticDiscounts()
        {
            bool removed = CheckDetailOrNew.RemoveCurrentRoundAutomaticDiscounts();
            if (removed)
            {
                DetailChanged();
            }
            return removed;
        }

        // ---- header

        public void ChangeOrderType(RvcOrderType orderType)
        {
            if (orderType == null)
            {
                return;
            }
            OrderType = orderType;
            OrderTypeID = orderType.OrdTypeID;
            OrderMethod = orderType.OrderMethod;
            TF_ORDR_TYPE_ACTIVE = true;
        }

        public void CheckForPaymentOnCheck()
        {
            TF_PAYMENT_ON_CHK = CheckDetailOrNew.Items.Any(l => l.IsTnd && !l.Void && l.VoidLink == 0 && !l.IsChange());
        }

        public void CheckForChangeOnCheck()
        {
            TF_CHANGE_ON_CHK = CheckDetailOrNew.Items.Any(l => l.IsTnd && !l.Void && l.IsChange());
        }

        /// <summary>Marks the check as on hold in its status bits.</summary>
        public void SetHoldCheckStatusBit()
        {
            int bit = global::Elmetor.PosCore.Checks.CheckStatusBit.checkOnHold;
            int index = (bit - 1) / 8;
            byte[] status = Status ?? new byte[0];
            if (status.Length <= index)
            {
                Array.Resize(ref status, index + 1);
            }
            status[index] |= (byte)(1 << ((bit - 1) % 8));
            Status = status;
        }

        public void SetCurrentRoundSeat(int seat)
        {
            Seat = seat;
        }

        public void SetDefaultSeat(int seat)
        {
            Seat = seat;
        }

        public void DisableAutogratuity()
        {
            AutoSvcTurnedOff = true;
            AutoServiceChargeActive = false;
        }

        public void ResetAutoFireFields()
        {
            AutoFireCheck = false;
            AutofireMissed = false;
            DoNotPostTtl = false;
            TimeToFire = default(DateTime);
        }

        public void SetAutofireFields(DateTime timeToFire, object state)
        {
            // The check is held (not posted to the order devices) until its fire time.
            AutoFireCheck = true;
            WasAutoFireCheck = true;
            DoNotPostTtl = true;
            TimeToFire = timeToFire;
        }

        /// <summary>Seats the check at the dining table with the given number (its id and name from the configuration).</summary>
        public void SetDiningTable(DataStoreClient dataStore, global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID rvcId, int tableNumber, int langId)
        {
            DiningTableNum = tableNumber;
            DbDiningTable table = dataStore == null ? null : dataStore.ReadDiningTableByNum(rvcId.Value, tableNumber);
            if (table != null)
            {
                DiningTableID = table.DiningTableID;
                DiningTableName = table.Name == null ? tableNumber.ToString() : table.Name.GetText(langId);
            }
            else
            {
                DiningTableName = tableNumber.ToString();
            }
            if (TableOpenTime == default(DateTime))
            {
                // The guests are seated now (UTC, as the dining time is worked out from it).
                TableOpenTime = DateTime.UtcNow;
            }
            TF_TABLE_ENTERED = true;
        }

        /// <summary>The order's production status, with the status kept in the order's history.</summary>
        public void SetOrderStatusAndOrderStatusHistory(ProductionEvent status, int reasonIndex = -1)
        {
            OrderStatusID = (int)status;
            OrderStatusHistory.Add(new KeyValuePair<DateTime, int>(DateTime.Now, (int)status));
        }

        /// <summary>The production statuses the order went through, with when.</summary>
        public List<KeyValuePair<DateTime, int>> OrderStatusHistory { get; } = new List<KeyValuePair<DateTime, int>>();

        public void UpdateAfterFlush()
        {
            NeedsRecordInDatabase = false;
            TF_NEW_CHK = false;
        }

        private string StateSnapshot()
        {
            return string.Join(";", CheckDetailOrNew.Items.Select(l => l.DetailLink + ":" + l.Total + ":" + l.SalesCount + ":" + l.Void))
                + "|" + TotalDue + "|" + Covers + "|" + DiningTableNum;
        }

        /// <summary>Remembers the reopened check as it was, to tell later whether it changed.</summary>
        public void ReopenedCheckSaveState()
        {
            mReopenedState = StateSnapshot();
        }

        public bool ReopenedCheckHasChanged()
        {
            return mReopenedState != null && mReopenedState != StateSnapshot();
        }

        public void ResetPreviousTotals()
        {
            PreviousBaseTotals = new CBaseTotals();
            PreviousBalance = 0m;
        }

        // ---- tax

        /// <summary>Whether the tax rate (1-based) is charged on the check: not exempted.</summary>
        public bool TaxRateActive(int rate)
        {
            return TaxExempt == null || !TaxExempt.CheckBit(rate);
        }

        /// <summary>Whether any line of the check carries tax of the rate (0-based index).</summary>
        public bool WasTaxApplied(int rateIndex)
        {
            DetailTaxDataPerRateItem tax;
            return CheckDetailOrNew.Items.Any(l => !l.Void && l.TaxDataPerRate.TryGetValue(rateIndex, out tax) && tax != null && tax.Tax != 0m);
        }

        public bool HasAnyInclusiveTaxExemptedItems()
        {
            return CheckDetailOrNew.Items.OfType<DbMenuItemDetail>().Any(m => !m.Void && m.TaxExempt);
        }

        private static bool IsTaxExemptReference(DbReferenceDetail reference)
        {
            DbReferenceDetail.RefSubType type = reference.SubType;
            return type == DbReferenceDetail.RefSubType.AccessTaxExemptRef || type == DbReferenceDetail.RefSubType.CheckTaxExemptRef
                || type == DbReferenceDetail.RefSubType.CustomerTaxExemption || type == DbReferenceDetail.RefSubType.CustomerTaxExemptNumber;
        }

        public DbReferenceDetail GetTaxExemptReference(CheckDetailItem item)
        {
            return CheckDetailOrNew.Items.OfType<DbReferenceDetail>().FirstOrDefault(r => r.ParentDetailLink == item.DetailLink && IsTaxExemptReference(r));
        }

        public bool HasTaxExemptReference(CheckDetailItem item)
        {
            return GetTaxExemptReference(item) != null;
        }

        public void RemoveTaxExemptReference(CheckDetailItem item)
        {
            DbReferenceDetail reference = GetTaxExemptReference(item);
            if (reference != null)
            {
                CheckDetailOrNew.RemoveItem(reference);
                reference.Parent = null;
                DetailChanged();
            }
        }

        /// <summary>The tax of the line, with that of the lines under it when asked.</summary>
        public decimal CalculateDetailTaxTotal(CheckDetailItem item, bool includeChildren = false)
        {
            IEnumerable<CheckDetailItem> lines = includeChildren ? item.GetFlattenedList() : new List<CheckDetailItem> { item };
            return lines.Where(l => !l.Void).Sum(l => l.TaxDataPerRate.Values.Sum(t => t == null ? 0m : t.Tax));
        }

        /// <summary>The total of the rental deposit items on the check.</summary>
        public decimal GetRentalItemTotal()
        {
            return CheckDetailOrNew.Items.OfType<DbMenuItemDetail>().Where(m => !m.Void && m.VoidLink == 0 && m.RentalDeposit).Sum(m => m.Total);
        }
    }
}
