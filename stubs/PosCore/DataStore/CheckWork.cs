// Stand-in for the data store check records: how the lines of a guest check hang together (parents, condiments,
// side items, fees, references), and the check-level work done on them (adding lines, seats, order type, tax exemption, PMS totals).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class CheckDetailItem
    {
        private CheckDetailItem mParent;
        private readonly List<CheckDetailItem> mChildren = new List<CheckDetailItem>();

        /// <summary>The line this one belongs to (a condiment's menu item, a reference's line); setting it files the line under the parent.</summary>
        public CheckDetailItem Parent
        {
            get
            {
                return mParent;
            }
            set
            {
                if (mParent != null)
                {
                    mParent.mChildren.Remove(this);
                    mParent.OnChildRemoved(this);
                }
                mParent = value;
                if (value != null && !value.mChildren.Contains(this))
                {
                    value.mChildren.Add(this);
                    value.OnChildAdded(this);
                }
            }
        }

        /// <summary>The lines filed under this one, in the order they were added.</summary>
        internal IList<CheckDetailItem> Children
        {
            get { return mChildren; }
        }

        protected virtual void OnChildAdded(CheckDetailItem child)
        {
        }

        protected virtual void OnChildRemoved(CheckDetailItem child)
        {
        }

        public bool IsMi
        {
            get { return this is DbMenuItemDetail; }
        }

        public bool IsDsc
        {
            get { return this is DbDiscountDetail; }
        }

        public bool IsSvc
        {
            get { return this is DbServiceChargeDetail; }
        }

        public bool IsTnd
        {
            get { return this is DbTenderMediaDetail; }
        }

        /// <summary>Tax of the line by tax rate index.</summary>
        /// <summary>The line's tax by rate index: the tax, what it was figured on, and whether it is included in the price.</summary>
        public Dictionary<int, DetailTaxDataPerRateItem> TaxDataPerRate { get; set; } = new Dictionary<int, DetailTaxDataPerRateItem>();

        /// <summary>This line and every line under it, depth first.</summary>
        public List<CheckDetailItem> GetFlattenedList()
        {
            List<CheckDetailItem> list = new List<CheckDetailItem> { this };
            foreach (CheckDetailItem child in mChildren.ToList())
            {
                list.AddRange(child.GetFlattenedList());
            }
            return list;
        }

        /// <summary>The menu item lines under this one (condiments and their condiments).</summary>
        public List<DbMenuItemDetail> GetFlattenedCondiments()
        {
            return GetFlattenedList().Skip(1).OfType<DbMenuItemDetail>().Where(m => !m.IsComboMealSide).ToList();
        }

        /// <summary>The side items, condiments and fees under this line (not the line itself).</summary>
        public List<CheckDetailItem> GetFlattenedListOfComboSidesCondimentsAndFees()
        {
            return GetFlattenedList().Skip(1).Where(i => i.IsMi || i.IsSvc).ToList();
        }

        /// <summary>The top line of this line's family.</summary>
        public CheckDetailItem GetTopLevelParent()
        {
            CheckDetailItem item = this;
            while (item.Parent != null)
            {
                item = item.Parent;
            }
            return item;
        }
    }

    public partial class DbMenuItemDetail
    {
        public List<DbMenuItemDetail> Condiments { get; set; } = new List<DbMenuItemDetail>();
        public List<DbMenuItemDetail> ComboSides { get; set; } = new List<DbMenuItemDetail>();
        public List<DbServiceChargeDetail> Fees { get; set; } = new List<DbServiceChargeDetail>();
        public global::Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS HoldAndFireStatus { get; set; }

        protected override void OnChildAdded(CheckDetailItem child)
        {
            DbMenuItemDetail mi = child as DbMenuItemDetail;
            if (mi != null && (mi.IsComboMealSide || (IsComboMealParent && mi.ComboMealNumber != 0 && !mi.IsACondiment)))
            {
                ComboSides.Add(mi);
            }
            else if (mi != null)
            {
                Condiments.Add(mi);
            }
            else if (child is DbServiceChargeDetail)
            {
                Fees.Add((DbServiceChargeDetail)child);
            }
            else if (child is DbReferenceDetail)
            {
                ReferenceEntries.Add((DbReferenceDetail)child);
            }
        }

        protected override void OnChildRemoved(CheckDetailItem child)
        {
            DbMenuItemDetail mi = child as DbMenuItemDetail;
            if (mi != null)
            {
                Condiments.Remove(mi);
                if (ComboSides.Contains(mi))
                {
                    // A new list: a caller going through the sides (a meal broken up, each side made a line of its own)
                    // goes on through the one it has.
                    ComboSides = ComboSides.Where(s => s != mi).ToList();
                }
            }
            else if (child is DbServiceChargeDetail)
            {
                Fees.Remove((DbServiceChargeDetail)child);
            }
            else if (child is DbReferenceDetail)
            {
                ReferenceEntries.Remove((DbReferenceDetail)child);
            }
        }

        /// <summary>The combo meal line this side or main item belongs to.</summary>
        public DbMenuItemDetail GetComboMealParent()
        {
            for (CheckDetailItem item = Parent; item != null; item = item.Parent)
            {
                DbMenuItemDetail mi = item as DbMenuItemDetail;
                if (mi != null && mi.IsComboMealParent)
                {
                    return mi;
                }
            }
            return IsComboMealParent ? this : null;
        }

        /// <summary>The menu item a condiment was ordered on (itself when it is no condiment).</summary>
        public DbMenuItemDetail GetCondimentOwner()
        {
            DbMenuItemDetail owner = this;
            while (owner.IsACondiment && owner.Parent is DbMenuItemDetail)
            {
                owner = (DbMenuItemDetail)owner.Parent;
            }
            return owner;
        }

        public List<DbMenuItemDetail> GetCondimentsList()
        {
            return Condiments.ToList();
        }

        /// <summary>The combo meal line and every menu item in the meal.</summary>
        public List<DbMenuItemDetail> GetFlattenedComboMealMenuItemsIncludingParent()
        {
            DbMenuItemDetail parent = GetComboMealParent() ?? this;
            return parent.GetFlattenedList().OfType<DbMenuItemDetail>().ToList();
        }

        public List<CheckDetailItem> GetFlattenedListOfComboSidesAndCondiments()
        {
            return GetFlattenedList().Skip(1).Where(i => i.IsMi).ToList();
        }

        /// <summary>This line and the lines under it that are not condiments.</summary>
        public List<CheckDetailItem> GetFlattenedListWithNoCondiments()
        {
            return GetFlattenedList().Where(i => i == this || !(i is DbMenuItemDetail) || ((DbMenuItemDetail)i).IsComboMealSide).ToList();
        }

        /// <summary>Holds or releases the item (and its condiments) from being sent to the kitchen.</summary>
        public void SetItemHoldStatus(bool hold)
        {
            foreach (DbMenuItemDetail mi in GetFlattenedList().OfType<DbMenuItemDetail>())
            {
                mi.MiHold = hold;
                mi.OnHold = hold;
            }
            HoldAndFireStatus = hold ? global::Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS.HOLD : global::Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS.NOT_FIRED;
        }

        /// <summary>Holds the item for this round only; the hold status it had is kept.</summary>
        public void SetItemTemporaryHold(bool hold)
        {
            OnHold = hold;
        }

        public void SetHoldAndFireStatus(global::Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS status)
        {
            HoldAndFireStatus = status;
            MiHold = status == global::Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS.HOLD || status == global::Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS.HOLD_AUTO_FIRE;
        }
    }

    public partial class DbReferenceDetail
    {
        public DbReferenceDetail(string text, CheckDetailItem.StatusValue status, RefSubType subType)
        {
            Descriptor = text;
            Name = new DbStringEntry(text);
            StatusExtraValue = (int)status;
            SubTypeNum = (int)subType;
        }

        public RefSubType SubType
        {
            get { return (RefSubType)SubTypeNum; }
        }
    }

    public partial class BaseTotals
    {
        public BaseTotals Clone()
        {
            BaseTotals copy = (BaseTotals)MemberwiseClone();
            copy.Tax = Tax == null ? null : (decimal[])Tax.Clone();
            return copy;
        }

        /// <summary>The two totals added: every amount and every amount by itemizer (or rate) index.</summary>
        public static BaseTotals operator +(BaseTotals a, BaseTotals b)
        {
            if (a == null || b == null)
            {
                return (a ?? b) == null ? null : (a ?? b).Clone();
            }
            BaseTotals sum = a.Clone();
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;
            foreach (System.Reflection.PropertyInfo p in typeof(BaseTotals).GetProperties(flags).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                p.SetValue(sum, Add(p.PropertyType, p.GetValue(a, null), p.GetValue(b, null)) ?? p.GetValue(sum, null), null);
            }
            foreach (System.Reflection.FieldInfo f in typeof(BaseTotals).GetFields(flags).Where(f => !f.IsInitOnly))
            {
                f.SetValue(sum, Add(f.FieldType, f.GetValue(a), f.GetValue(b)) ?? f.GetValue(sum));
            }
            return sum;
        }

        private static object Add(Type type, object x, object y)
        {
            if (type == typeof(decimal))
            {
                return (decimal)x + (decimal)y;
            }
            if (type == typeof(decimal[]))
            {
                decimal[] xs = (decimal[])x ?? new decimal[0];
                decimal[] ys = (decimal[])y ?? new decimal[0];
                decimal[] r = new decimal[Math.Max(xs.Length, ys.Length)];
                for (int i = 0; i < r.Length; i++)
                {
                    r[i] = (i < xs.Length ? xs[i] : 0m) + (i < ys.Length ? ys[i] : 0m);
                }
                return r;
            }
            return null;
        }
    }

    /// <summary>Amounts by itemizer (or tax rate) index, in index order.</summary>
    public class ItemizerTotals : SortedList<int, decimal>
    {
        public new List<decimal> Values
        {
            get { return base.Values.ToList(); }
        }
    }

    /// <summary>The totals a room charge posts to the hotel system: sales, discounts and taxes by itemizer, service charges, covers and tip.</summary>
    public partial class PmsTotals
    {
        public ItemizerTotals Sales { get; set; } = new ItemizerTotals();
        public ItemizerTotals Discounts { get; set; } = new ItemizerTotals();
        public ItemizerTotals Taxes { get; set; } = new ItemizerTotals();
        public decimal Discount { get; set; }
        public decimal ServiceCharge { get; set; }
        public decimal AutoServiceCharge { get; set; }
        public decimal PostedServiceCharge { get; set; }

        private const string ExtensibilityName = "PmsTotals";

        private static void AddTo(SortedList<int, decimal> list, int index, decimal amount)
        {
            decimal current;
            list.TryGetValue(index, out current);
            list[index] = current + amount;
        }

        private static void AddAll(SortedList<int, decimal> to, SortedList<int, decimal> from, int sign)
        {
            foreach (KeyValuePair<int, decimal> pair in from)
            {
                AddTo(to, pair.Key, sign * pair.Value);
            }
        }

        public decimal GetSales(int itemizer)
        {
            decimal v;
            return Sales.TryGetValue(itemizer, out v) ? v : 0m;
        }

        public decimal GetDiscounts(int itemizer)
        {
            decimal v;
            return Discounts.TryGetValue(itemizer, out v) ? v : 0m;
        }

        public decimal GetTaxes(int rate)
        {
            decimal v;
            return Taxes.TryGetValue(rate, out v) ? v : 0m;
        }

        /// <summary>Adds the other totals to these.</summary>
        public void Add(PmsTotals other)
        {
            Combine(other, 1);
        }

        private void Combine(PmsTotals other, int sign)
        {
            if (other == null)
            {
                return;
            }
            AddAll(Sales, other.Sales, sign);
            AddAll(Discounts, other.Discounts, sign);
            AddAll(Taxes, other.Taxes, sign);
            Discount += sign * other.Discount;
            ServiceCharge += sign * other.ServiceCharge;
            AutoServiceCharge += sign * other.AutoServiceCharge;
            PostedServiceCharge += sign * other.PostedServiceCharge;
            ChargedTip += sign * other.ChargedTip;
            CoverCount += sign * other.CoverCount;
        }

        /// <summary>The check's totals now: its active lines summed by itemizer, its tax by rate, its covers.</summary>
        public void GetCurrent(GuestCheck check, DbTaxParameters taxParameters)
        {
            Sales.Clear();
            Discounts.Clear();
            Taxes.Clear();
            Discount = ServiceCharge = AutoServiceCharge = 0m;
            if (check == null)
            {
                return;
            }
            CoverCount = check.Covers;
            IEnumerable<CheckDetailItem> lines = check.Detail == null ? Enumerable.Empty<CheckDetailItem>() : check.Detail.Items.Where(l => !l.Void && l.VoidLink == 0);
            foreach (CheckDetailItem line in lines)
            {
                if (line is DbMenuItemDetail)
                {
                    AddTo(Sales, ((DbMenuItemDetail)line).SlsItmzrIndex, line.Total);
                }
                else if (line is DbDiscountDetail)
                {
                    AddTo(Discounts, line.Parent is DbMenuItemDetail ? ((DbMenuItemDetail)line.Parent).SlsItmzrIndex : 0, line.Total);
                    Discount += line.Total;
                }
                else if (line is DbServiceChargeDetail)
                {
                    if (line.AutoDiscount)
                    {
                        AutoServiceCharge += line.Total;
                    }
                    else
                    {
                        ServiceCharge += line.Total;
                    }
                }
                foreach (KeyValuePair<int, DetailTaxDataPerRateItem> tax in line.TaxDataPerRate)
                {
                    AddTo(Taxes, tax.Key, tax.Value == null ? 0m : tax.Value.Tax);
                }
            }
        }

        public void GetCurrentStandardInterface(GuestCheck check, DbTaxParameters taxParameters)
        {
            GetCurrent(check, taxParameters);
        }

        /// <summary>What is left to post at the final payment: these totals less what earlier payments posted.</summary>
        public void SubtractForFinalPayment(PmsTotals posted)
        {
            Combine(posted, -1);
        }

        /// <summary>The totals that undo a posted room charge.</summary>
        public void SubtractForVoid(PmsTotals posted)
        {
            Combine(posted, -1);
        }

        /// <summary>The totals as extension data to keep on the payment line.</summary>
        public DbExtensibilityDataDetail ToExtensibility()
        {
            DbExtensibilityDataDetail detail = new DbExtensibilityDataDetail();
            detail.ExtensibilityDataName = ExtensibilityName;
            detail.StringData = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            return detail;
        }

        /// <summary>The totals kept on a payment line (none when the line holds none).</summary>
        public static PmsTotals FromExtensibility(CheckDetailItem item)
        {
            DbExtensibilityDataDetail detail = item as DbExtensibilityDataDetail;
            if (detail == null || detail.ExtensibilityDataName != ExtensibilityName || string.IsNullOrEmpty(detail.StringData))
            {
                return null;
            }
            return Newtonsoft.Json.JsonConvert.DeserializeObject<PmsTotals>(detail.StringData);
        }
    }
}

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class ExtensibilityDataInfo
    {
        /// <summary>Data shown under the given name, named and holding the given text.</summary>
        public ExtensibilityDataInfo(object displayName, string dataName, string data)
        {
            DisplayName = displayName == null ? null : displayName.ToString();
            ExtensibilityDataName = dataName;
            StringData = data;
        }

        /// <summary>The data an extension application adds, with the workstation's session key when it is to be encrypted.</summary>
        public ExtensibilityDataInfo(global::Elmetor.PosCore.Extensibility.ExtensibilityDataInfo info, global::Elmetor.PosCore.State.PosAuthenticationState authentication, DataEncryptorDelegate encryptor)
        {
            if (info != null)
            {
                ExtensibilityAppName = info.ExtensibilityAppName;
                ExtensibilityDataName = info.ExtensibilityDataName;
                ExtensibilityDataType = info.ExtensibilityDataType;
                DisplayName = info.DisplayName;
                StringData = info.StringData;
                PrintOptionBits = info.PrintOptionBits;
            }
            Encrypt = encryptor != null;
            Encryptor = encryptor;
            if (authentication != null)
            {
                SessionKey = authentication.PlainSessionKey;
                WsKeyId = authentication.WorkstationAuthKeyID;
            }
        }
    }

    public partial class DbExtensibilityDataDetail
    {
        /// <summary>A line holding the data: encrypted with the session key when the data asks for it and an encryptor is given.</summary>
        public DbExtensibilityDataDetail(ExtensibilityDataInfo info)
        {
            if (info == null)
            {
                return;
            }
            ExtensibilityAppName = info.ExtensibilityAppName;
            ExtensibilityDataName = info.ExtensibilityDataName;
            ExtensibilityDataType = info.ExtensibilityDataType;
            DisplayName = info.DisplayName;
            Name = new DbStringEntry(info.DisplayName ?? info.ExtensibilityDataName);
            StringData = info.StringData;
            PrintOptionBits = info.PrintOptionBits;
            Reprocess = info.Reprocess;
            WsKeyId = info.WsKeyId;
            byte[] encrypted;
            if (info.Encrypt && info.Encryptor != null && info.StringData != null && info.Encryptor(System.Text.Encoding.UTF8.GetBytes(info.StringData), out encrypted))
            {
                BinaryData = encrypted;
                StringData = string.Empty;
            }
        }

        /// <summary>A line holding the data, encrypted with the workstation's session key when the data asks for it.</summary>
        public DbExtensibilityDataDetail(ExtensibilityDataInfo info, long workstationKeyId, byte[] encryptedSessionKey, DataEncryptorDelegate encryptor)
            : this(WithEncryptor(info, workstationKeyId, encryptor))
        {
        }

        private static ExtensibilityDataInfo WithEncryptor(ExtensibilityDataInfo info, long workstationKeyId, DataEncryptorDelegate encryptor)
        {
            if (info != null)
            {
                info.WsKeyId = workstationKeyId;
                if (info.Encryptor == null)
                {
                    info.Encryptor = encryptor;
                }
            }
            return info;
        }

        public DbExtensibilityDataDetail(global::Elmetor.PosCore.Extensibility.ExtensibilityDataInfo info)
            : this(new ExtensibilityDataInfo(info, null, null))
        {
        }
    }

    public partial class GuestCheck
    {
        /// <summary>Asks the table's guest count (by dining table id).</summary>
        public delegate int RecalculateGuestCount(int diningTableId);

        /// <summary>Raised to learn the guest count of the check's table.</summary>
        public event RecalculateGuestCount CalculateGuestCount;

        /// <summary>A check with the header of a posted check and the lines the service kept with it.</summary>
        public static GuestCheck ConvertCGwCheckToGuestCheck(global::Elmetor.TotalsPosting.CGwCheck posted, global::Elmetor.PosCore.Transaction.TransactionState state)
        {
            GuestCheck check = new GuestCheck(state);
            check.CopyHeader(posted);
            global::Elmetor.PosCore.Checks.CheckDetail lines = global::Elmetor.PosCore.Posting.PostTotals.PostedLines(check.Guid);
            if (lines != null)
            {
                check.Detail = lines;
            }
            return check;
        }

        private void CopyHeader(global::Elmetor.TotalsPosting.CGwCheck posted)
        {
            if (Detail == null)
            {
                Detail = new global::Elmetor.PosCore.Checks.CheckDetail();
            }
            if (posted == null || posted.total == null)
            {
                return;
            }
            global::Elmetor.TotalsPosting.CGwCheckTotal t = posted.total;
            Guid = t.Guid == null ? null : t.Guid.ToString();
            CheckNumber = t.CheckNumber;
            AlternateId = t.AlternateID;
            Status = t.Status;
            RevenueCenterID = t.RevCtrDbId;
            // The revenue center's parameters and configuration come with it, as for a new check.
            DataStoreClient dataStore = DataStoreClient.Current;
            if (dataStore != null && RevenueCenterID.Value != 0)
            {
                RvcParmDef = dataStore.ReadRevenueCenterParameter(RevenueCenterID);
                RvcCfg = dataStore.ReadRvcConfigurationByID(RevenueCenterID);
            }
            LastWorkstationID = t.LastWorkstationID;
            EmployeeID = t.EmployeeID;
            TransferToEmployeeId = t.TransferToEmployeeID;
            DeliveryEmployeeID = t.DeliveryEmployeeID;
            OrderTypeID = t.OrderTypeID;
            DiningTableID = t.DiningTableID;
            GroupNum = t.GroupNum;
            Covers = t.Covers;
            // The team the check was begun for comes back with its members.
            TeamObjectNum = t.TeamID;
            if (dataStore != null && t.TeamID != 0)
            {
                SetCheckTeam(dataStore.ReadTeamByObjectNumber(t.TeamID), dataStore);
            }
            RoundNumber = t.RoundNumber;
            TotalDue = t.Due;
            Payment = t.Payment;
            PendingAutoDiscount = t.PendingAutoDiscount;
            AutomaticDiscountsDisabled = t.AutomaticDiscountsDisabled;
            ChkVip = t.ChkVip;
            VoidedCheck = t.VoidedCheck;
            AddedToCheckNum = t.AddedToCheckNum;
            AddedToRevCtrID = t.AddedToRevCtrID;
            ReopenedToCheckNum = t.ReopenedToCheckNum;
            CheckOpenTime = t.CheckOpenTime;
            CheckCloseTime = t.CheckCloseTime;
            FirstPrintTime = t.FirstPrintTime;
            PrintCount = t.PrintCount;
            TimeToFire = t.FireTime;
            // A check posted with a fire time is still an autofire check, held until it is fired.
            AutoFireCheck = DoNotPostTtl = t.FireTime != DateTime.MinValue;
            WasAutoFireCheck |= AutoFireCheck;
            OrderStatusID = t.OrderStatusID;
            IntendedPaymentMethod = (DTOPaymentMethodType)t.IntendedPaymentMethod;
            RequestedPickupDateTime = t.RequestedPickupDateTime;
            QuotedPickupDateTime = t.QuotedPickupDateTime;
            QuotedPickupDateTimeLocal = QuotedPickupDateTime.Kind == DateTimeKind.Utc ? QuotedPickupDateTime.ToLocalTime() : QuotedPickupDateTime;
            PickupQuoteTime = t.PickupQuoteTime;
            RequestedDeliveryDateTime = t.RequestedDeliveryDateTime;
            QuotedDeliveryDateTime = t.QuotedDeliveryDateTime;
            DeliveryQuoteTime = t.DeliveryQuoteTime;
            OrderConfirmedDateTime = t.OrderConfirmedDateTime;
            CustomerDetails = global::Elmetor.PosCore.Common.Classes.Serializer.XmlToObject(t.CustomerInformation, typeof(global::Elmetor.PosCore.GuestProfile.Customer))
                as global::Elmetor.PosCore.GuestProfile.Customer;
        }

        /// <summary>Takes up a posted check on this workstation: its header, its revenue center's order type and the serving period.</summary>
        public global::Elmetor.PosCore.Common.PosCoreResult PickUpCheck(object offlineInfo, global::Elmetor.TotalsPosting.CGwCheck posted, DbRevenueCenterParameter rvcParameter,
            DataStoreClient dataStore, DbCurrencyParameters currencyParameter, DbTaxParameters taxParameter, DbServingPeriod servingPeriod, int langId)
        {
            if (posted == null)
            {
                return global::Elmetor.PosCore.Common.PosCoreResult.Failed;
            }
            CopyHeader(posted);
            // The lines the service kept with the check come back with it.
            global::Elmetor.PosCore.Checks.CheckDetail lines = global::Elmetor.PosCore.Posting.PostTotals.PostedLines(Guid);
            if (lines != null)
            {
                // Lines posted with the check were sent in earlier rounds.
                lines.SetAllDtlToPrevLastRound();
                Detail = lines;
            }
            // The check taken up begins the round after the one it was last posted in.
            RoundNumber = posted.total.RoundNumber + 1;
            RvcParmDef = rvcParameter;
            if (rvcParameter != null && rvcParameter.RevCtrID.Value != 0 && rvcParameter.RevCtrID != RevenueCenterID)
            {
                // A check taken up in another revenue center (transferred there) belongs to it from now on.
                RevenueCenterID = rvcParameter.RevCtrID;
                RvcCfg = dataStore.ReadRvcConfigurationByID(RevenueCenterID);
            }
            if (rvcParameter != null && rvcParameter.OrderTypes != null)
            {
                RvcOrderType orderType = rvcParameter.OrderTypes.GetById(dataStore, OrderTypeID);
                if (orderType != null)
                {
                    OrderType = orderType;
                    OrderMethod = orderType.OrderMethod;
                }
            }
            if (servingPeriod != null)
            {
                ServingPeriod = servingPeriod;
            }
            TF_NEW_CHK = false;
            // The picked-up check is the workstation's transaction from here on.
            CheckTransactionIsActive = true;
            IsPickup = true;
            CurrentWorkstationId = (int)DataStoreClient.GetWorkstationID();
            CalculateTotals(currencyParameter, taxParameter);
            // The balance as taken up is the one of the rounds before; what changes it from here is new.
            PreviousBalance = TotalDue;
            return global::Elmetor.PosCore.Common.PosCoreResult.Success;
        }
    }
}
