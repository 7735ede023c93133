// Stand-in for the data store records: how records fill check lines, look up their group members, privileges and
// serving periods, how a new check is started on this workstation and a reopened one saved as a check of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    /// <summary>Copies the values of the same-named members of one record into another.</summary>
    internal static class RecordCopy
    {
        private static readonly HashSet<string> sIdentity = new HashSet<string> { "DetailLink", "ParentDetailLink", "Parent", "CheckDetailID", "DetailType" };

        public static void CopyMatching(object source, object target)
        {
            CopyMatching(source, target, false);
        }

        /// <summary>With valuesOnly, members holding collections (child lines, status bytes, per-rate data) are left to the
        /// target, so the two records share none of them.</summary>
        public static void CopyMatching(object source, object target, bool valuesOnly)
        {
            if (source == null || target == null)
            {
                return;
            }
            foreach (PropertyInfo to in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!to.CanWrite || to.GetIndexParameters().Length > 0 || sIdentity.Contains(to.Name) || to.DeclaringType == typeof(object))
                {
                    continue;
                }
                if (valuesOnly && to.PropertyType != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(to.PropertyType))
                {
                    continue;
                }
                PropertyInfo from = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => p.Name == to.Name && p.CanRead && p.GetIndexParameters().Length == 0);
                if (from == null || !to.PropertyType.IsAssignableFrom(from.PropertyType))
                {
                    continue;
                }
                object value = from.GetValue(source, null);
                if (value != null)
                {
                    to.SetValue(target, value, null);
                }
            }
        }
    }

    public partial class DbMenuItemDetail
    {
        /// <summary>A menu item line as ordered: the definition, master, class and price chosen, the count and total.</summary>
        public DbMenuItemDetail(MenuItemInstanceData data, string printOptionBits)
        {
            UpdateFromMiData(data, printOptionBits);
        }

        public void UpdateFromMiData(MenuItemInstanceData data, string printOptionBits)
        {
            if (data == null)
            {
                return;
            }
            Set(data.MiClass);
            Set(data.MiDefinition);
            if (data.MiPrice != null)
            {
                MenuItemPriceID = data.MiPrice.MenuItemPriceID;
            }
            if (data.MiMaster != null)
            {
                ItemObjectNumber = data.MiMaster.ObjectNumber;
                MiObjNum = data.MiMaster.ObjectNumber;
                if (data.MiDefinition == null || data.MiDefinition.Name1 == null)
                {
                    Name = data.MiMaster.Name;
                }
            }
            // The count with its sign as given: a void or return is negated by the caller (with the total), or, for a
            // default condiment, afterwards together with its total.
            int count = data.Count == 0 ? 1 : data.Count;
            SetCount(count);
            // The count as a fraction (numerator over denominator); a whole count is count over 1.
            Numerator = data.Numerator == 0 ? count : data.Numerator;
            Denominator = data.Denominator == 0 ? 1 : data.Denominator;
            Total = data.Total;
            Return = data.Return;
            MainMenuLvlIndex = data.MainLevelIndex;
            SubMenuLvlIndex = data.SubLevelIndex;
            SlsItmzrIndex = (short)data.SlsItmzrIndex;
            DscntItmzrIndex = data.DiscItmzrIndex;
            SvcChgItmzrIndex = data.SvcChgItmzrIndex;
            SvcChgItmzrID = data.SvcChgItmzrID;
            if (data.MiTaxClass != null && data.MiTaxClass.Taxes != null)
            {
                TaxEnabled = new TaxRates(data.MiTaxClass.Taxes.ToString());
            }
            if (data.OverrideSeat.HasValue && data.OverrideSeat.Value > 0)
            {
                Seat = data.OverrideSeat.Value;
            }
            PrintOptionBits = printOptionBits;
            CustomLevels = data.CustomLevels ?? new CustomLevelStateList();
            DetailPostingTime = DateTime.Now;
        }

        /// <summary>Takes the class's settings (condiment, itemizers, printing) onto the line.</summary>
        public void Set(DbMenuItemClass menuItemClass)
        {
            RecordCopy.CopyMatching(menuItemClass, this);
            if (menuItemClass != null)
            {
                IsACondiment = menuItemClass.Cndmnt;
            }
        }

        /// <summary>Takes the definition's name and ids onto the line.</summary>
        public void Set(DbMenuItemDefinition definition)
        {
            if (definition == null)
            {
                return;
            }
            DbStringEntry name = Name;
            RecordCopy.CopyMatching(definition, this);
            Name = definition.Name1 ?? name;
            MenuItemDefID = definition.MenuItemDefID;
        }
    }

    public partial class MenuItemInstanceData
    {
        /// <summary>The print class of the item: the definition's, else the class's.</summary>
        public DbPrintClass GetPrintClass(DataStoreClient dataStore, global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID rvcId)
        {
            int number = MiDefinition != null && MiDefinition.PrintClassObjNum != 0 ? MiDefinition.PrintClassObjNum : 0;
            return dataStore == null || number == 0 ? null : dataStore.AllIn<DbPrintClass>(rvcId.Value).FirstOrDefault(p => p.ObjectNumber == number);
        }
    }

    public partial class DbWorkstation
    {
        /// <summary>The order devices the print class sends to at this workstation (its option bits; none without a class).</summary>
        public string GetPrintOptionBits(DbPrintClass printClass)
        {
            return printClass == null ? string.Empty : printClass.OutputBits ?? string.Empty;
        }
        public bool DoNotDisplayCurrencySymbolOnRearDisplay { get; set; }
    }

    public partial class DbPrintClass
    {
        /// <summary>One flag per order device the class prints to ("1" = prints).</summary>
        public string OutputBits { get; set; }
    }

    /// <summary>A range of menu items (by master object number) that a group includes or excludes.</summary>
    public partial class DbMenuItemGroupDetail
    {
        public int FirstObjNum { get; set; }
        public int LastObjNum { get; set; }

        public bool Contains(CheckDetailItem item)
        {
            long number = item == null ? 0 : item.ItemObjectNumber;
            return item != null && item.IsMi && number >= FirstObjNum && number <= (LastObjNum == 0 ? FirstObjNum : LastObjNum);
        }
    }

    public partial class DbMenuItemGroup
    {
        public List<DbMenuItemGroupDetail> Detail { get; set; } = new List<DbMenuItemGroupDetail>();

        /// <summary>Whether the line is a menu item of the group: in an included range and in no excluded one.</summary>
        public bool Contains(CheckDetailItem item)
        {
            return Detail.Any(d => !d.Exclude && d.Contains(item)) && !Detail.Any(d => d.Exclude && d.Contains(item));
        }
    }

    public static partial class BitUtils
    {
        /// <summary>Whether bit (1-based) is set in the flags (a bit set, a "0101" string or a number).</summary>
        public static bool CheckBit(object flags, int bit)
        {
            if (flags is Bits)
            {
                return ((Bits)flags).CheckBit(bit);
            }
            if (flags is string)
            {
                string s = (string)flags;
                return bit >= 1 && bit <= s.Length && s[bit - 1] == '1';
            }
            long? number = DataStoreClient.AsNumber(flags);
            return number.HasValue && bit >= 1 && bit <= 64 && (number.Value & (1L << (bit - 1))) != 0;
        }

        public static void SetBit(object flags, int bit)
        {
            Bits bits = flags as Bits;
            if (bits != null)
            {
                bits.SetBit(bit);
            }
        }
    }

    public partial class DiscountInfo
    {
        public DiscountInfo()
        {
        }

        public void Initialize(DbDiscount definition, DataStoreClient dataStore)
        {
            Def = definition;
            Count = 1;
            if (definition != null)
            {
                Percent = definition.Percentage;
                Total = definition.Amount;
            }
        }

        /// <summary>A discount takes away: negative against a positive amount, positive against a return.</summary>
        public void FixupDiscountSigns(decimal discountedAmount)
        {
            Total = discountedAmount < 0 ? Math.Abs(Total) : -Math.Abs(Total);
        }
    }

    public partial class ServiceChargeInfo
    {
        public ServiceChargeInfo()
        {
        }

        public void Initialize(DbServiceCharge definition, DataStoreClient dataStore)
        {
            Def = definition;
            Count = 1;
            if (definition != null)
            {
                Percent = definition.Percentage;
                Total = definition.Amount;
            }
        }
    }

    public partial class DbRolePrivilegeSet
    {
        /// <summary>
        /// Whether the role grants the privilege: the flag of the same name or the privilege's number among the role's
        /// numbered privileges (a privilege known only by its number, such as the run privilege of a report, is found
        /// there alone). Privileges combined with | are granted when the role grants each of them.
        /// </summary>
        public bool GetPrivilege(Enum privilege)
        {
            if (privilege == null)
            {
                return false;
            }
            long number = Convert.ToInt64(privilege);
            if (!Enum.IsDefined(privilege.GetType(), privilege))
            {
                List<Enum> parts = CombinedParts(privilege, number);
                if (parts.Count > 1)
                {
                    return parts.All(GetPrivilege);
                }
                return PrivilegeNumbers.Contains(number);
            }
            object flag = DataStoreClient.FieldValue(this, privilege.ToString());
            return (flag is bool && (bool)flag) || PrivilegeNumbers.Contains(number);
        }

        // The single-bit members whose | makes the number, or none when it is not such a combination.
        private static List<Enum> CombinedParts(Enum privilege, long number)
        {
            List<Enum> parts = new List<Enum>();
            long covered = 0;
            foreach (Enum member in Enum.GetValues(privilege.GetType()))
            {
                long bit = Convert.ToInt64(member);
                if (bit > 0 && (bit & (bit - 1)) == 0 && (number & bit) == bit && (covered & bit) == 0)
                {
                    parts.Add(member);
                    covered |= bit;
                }
            }
            return covered == number ? parts : new List<Enum>();
        }

        /// <summary>The privileges the role grants that are known by number only.</summary>
        public List<long> PrivilegeNumbers { get; set; } = new List<long>();
    }

    public partial class CurrentServingPeriod
    {
        public void Set(DbServingPeriod period)
        {
            Def = period;
            IsValid = period != null;
            DbId = period == null ? 0 : period.ServingPeriodID.Value;
            Number = period == null ? 0 : period.ObjectNumber;
        }

        /// <summary>Charges on the item only the tax rates the serving period allows.</summary>
        public void ApplyTaxMask(CheckDetailItem item)
        {
            DbMenuItemDetail mi = item as DbMenuItemDetail;
            if (mi == null || Def == null || Def.TaxRatesMask == null || Def.TaxRatesMask.Count == 0 || mi.TaxEnabled == null)
            {
                return;
            }
            for (int rate = 1; rate <= mi.TaxEnabled.Count; rate++)
            {
                if (!Def.TaxRatesMask.CheckBit(rate))
                {
                    mi.TaxEnabled.ResetBit(rate);
                }
            }
        }

        /// <summary>Whether a serving period is set; tells whether it is the automatic one and whether it changed.</summary>
        public bool PeriodValid(ref bool automatic, ref bool changed)
        {
            automatic = Automatic;
            changed = false;
            return IsValid;
        }

        public bool Automatic { get; set; }

        /// <summary>The revenue center's serving period for now: the one whose hours hold the time, else the first.</summary>
        public void SetAutomatic(DataStoreClient dataStore, int rvcId)
        {
            List<DbServingPeriod> periods = dataStore == null ? new List<DbServingPeriod>() : dataStore.ReadServingPeriods(rvcId);
            int minute = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
            DbServingPeriod period = periods.FirstOrDefault(p => p.Period != null && InPeriod(p.Period, minute)) ?? periods.FirstOrDefault();
            Set(period);
            Automatic = true;
        }

        private static bool InPeriod(DbPeriod period, int minute)
        {
            int start = period.StartHour * 60 + period.StartMinute;
            int end = period.EndHour * 60 + period.EndMinute;
            return start == end || (start < end ? minute >= start && minute < end : minute >= start || minute < end);
        }
    }

    public partial class DbCmItem
    {
        private DbCurrency Currency(DataStoreClient dataStore, int rvcId)
        {
            DbCurrency currency = dataStore == null || CurrencyObjNum == 0 ? null : dataStore.ReadCurrencyByNum(rvcId, CurrencyObjNum);
            if (currency == null && dataStore != null)
            {
                DbCurrencyParameters parameters = dataStore.ReadCurrencyParameter();
                currency = parameters == null ? null : parameters.BaseCurrency;
            }
            return currency;
        }

        public DbStringEntry CurrencySymbol(DataStoreClient dataStore, int rvcId)
        {
            DbCurrency currency = Currency(dataStore, rvcId);
            return currency == null || currency.Symbol == null ? new DbStringEntry() : currency.Symbol;
        }

        public bool CurrencySymbolAfter(DataStoreClient dataStore, int rvcId)
        {
            DbCurrency currency = Currency(dataStore, rvcId);
            return currency != null && currency.TrailingSymbol;
        }

        public int DecimalPlaces(DataStoreClient dataStore, int rvcId)
        {
            DbCurrency currency = Currency(dataStore, rvcId);
            return currency == null ? 2 : currency.ScaleFactor;
        }

        public bool ThousandsSeperator(DataStoreClient dataStore, int rvcId)
        {
            DbCurrency currency = Currency(dataStore, rvcId);
            return currency != null && currency.UseThousandChar;
        }

        /// <summary>Items show on the status display unless deactivated.</summary>
        public bool DisplayItemOnStatus(DataStoreClient dataStore, int rvcId)
        {
            return !Deactivated;
        }

        public bool Deactivated { get; set; }
    }

    public partial class GuestCheck
    {
        private static int sLastLocalCheckNumber;

        /// <summary>Clears what the last check left, ready for a new one of the signed-in employee (its check and transaction employee) in the session's revenue center.</summary>
        public void InitializeBeforeCreatingNewCheck(global::Elmetor.PosCore.Transaction.EmployeeSession session)
        {
            Detail = new global::Elmetor.PosCore.Checks.CheckDetail();
            CheckNumber = 0;
            Guid = null;
            Covers = 0;
            Seat = 0;
            RoundNumber = 0;
            TableOpenTime = default(DateTime);
            TotalDue = Payment = SalesTotal = Subtotal = Discount = Tax = ChangeDue = 0m;
            PaidInFull = false;
            TF_NEW_CHK = false;
            TF_PAYMENT_ON_CHK = false;
            TF_CHANGE_ON_CHK = false;
            CheckTransactionIsActive = false;
            IsPickup = false;
            IsSplit = false;
            AddedInCheckCount = 0;
            // No order type of the transaction's own (a blank one) until one is chosen.
            TransactionOrderType = new RvcOrderType();
            SetCheckEmployee(session, true);
            // The check belongs to the session's revenue center (the employee's when the session has none yet).
            RevenueCenterID = session == null ? new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID()
                : session.RevenueCenter.Value != 0 ? session.RevenueCenter
                : session.Employee != null ? session.Employee.RevCtrID : new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID();
            DataStoreClient dataStore = DataStoreClient.Current;
            if (dataStore != null && RevenueCenterID.Value != 0)
            {
                RvcParmDef = dataStore.ReadRevenueCenterParameter(RevenueCenterID);
                RvcCfg = dataStore.ReadRvcConfigurationByID(RevenueCenterID);
            }
        }

        /// <summary>Numbers the check from this workstation's own range (the next after the last one given or kept by the check and posting service, within min..max).</summary>
        public void GetALocalCheckNumber(global::Elmetor.PosCore.Common.PostingInterface posting, object employee, object cashierId, object servingPeriod, object minNumber, object maxNumber)
        {
            StartCheck(employee as DbEmployee, cashierId, servingPeriod as DbServingPeriod,
                NextLocalCheckNumber((int)(DataStoreClient.AsNumber(minNumber) ?? 1), (int)(DataStoreClient.AsNumber(maxNumber) ?? 9999)));
        }

        /// <summary>The next check number of this workstation's range: the next after the last one given or kept by the check and posting service, within min..max.</summary>
        private static int NextLocalCheckNumber(int min, int max)
        {
            if (min <= 0)
            {
                min = 1;
            }
            if (max < min)
            {
                max = 9999;
            }
            int next = Math.Max(sLastLocalCheckNumber, global::Elmetor.TotalsPosting.CheckAndPostingService.LastCheckNumber(min, max)) + 1;
            if (next < min || next > max)
            {
                next = min;
            }
            sLastLocalCheckNumber = next;
            return next;
        }

        private void StartCheck(DbEmployee employee, object cashierId, DbServingPeriod servingPeriod, int number)
        {
            if (Detail == null)
            {
                Detail = new global::Elmetor.PosCore.Checks.CheckDetail();
            }
            if (employee != null)
            {
                CheckEmployee = employee;
                EmployeeID = employee.EmployeeID;
            }
            if (cashierId is global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID)
            {
                CashierID = (global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID)cashierId;
            }
            if (servingPeriod != null)
            {
                ServingPeriod = servingPeriod;
                CheckServingPeriodID = servingPeriod.ServingPeriodID;
                PostingServingPeriodID = servingPeriod.ServingPeriodID;
            }
            if (number != 0)
            {
                CheckNumber = number;
            }
            Guid = System.Guid.NewGuid().ToString();
            CheckOpenTime = DateTime.Now;
            RoundNumber = 1;
            TF_NEW_CHK = true;
            NeedsRecordInDatabase = true;
            CheckTransactionIsActive = true;
            CurrentWorkstationId = (int)DataStoreClient.GetWorkstationID();
        }

        /// <summary>Begins the check: numbered from this workstation's range, opened now for the cashier and serving period.</summary>
        public global::Elmetor.PosCore.Common.PosCoreResult StartNewCheck(object cashierId, object servingPeriod, bool newTeamNumber, object offlineInfo)
        {
            GetALocalCheckNumber(null, CheckEmployee, cashierId, servingPeriod, 1, 9999);
            return global::Elmetor.PosCore.Common.PosCoreResult.Success;
        }

        /// <summary>Begins a check like the given one (same table, order type and revenue center) for the employee.</summary>
        public global::Elmetor.PosCore.Common.PosCoreResult CreateAndInitializeNewCheck(object employee, object cashier, object servingPeriod, GuestCheck like, object offlineInfo, bool numberLocally)
        {
            InitNewSplitCheck(employee, cashier, servingPeriod, like, offlineInfo);
            return global::Elmetor.PosCore.Common.PosCoreResult.Success;
        }

        /// <summary>Begins a check split off the given one: its revenue center, table, order type and serving period.</summary>
        public global::Elmetor.PosCore.Common.PosCoreResult InitNewSplitCheck(object employee, object cashier, object servingPeriod, GuestCheck from, object offlineInfo)
        {
            object cashierId = cashier is DbCashier ? (object)((DbCashier)cashier).CashierID : cashier;
            GetALocalCheckNumber(null, employee, cashierId, servingPeriod, 1, 9999);
            if (from != null)
            {
                RevenueCenterID = from.RevenueCenterID;
                RvcCfg = from.RvcCfg;
                RvcParmDef = from.RvcParmDef;
                DiningTableID = from.DiningTableID;
                DiningTableNum = from.DiningTableNum;
                DiningTableName = from.DiningTableName;
                GroupNum = from.GroupNum;
                OrderType = from.OrderType;
                OrderTypeID = from.OrderTypeID;
                SplitFromCheckNum = from.CheckNumber;
                SplitFromRevCtrID = from.RevenueCenterID.Value;
            }
            return global::Elmetor.PosCore.Common.PosCoreResult.Success;
        }

        /// <summary>Saves the reopened check as a check of its own: a new guid (ReopenedFromCheckGuid keeps the closed check's),
        /// numbered from this workstation's range when it was left without a number; its state now is what later changes are measured against.</summary>
        public global::Elmetor.PosCore.Common.PosCoreResult SaveReopenedCheck(global::Elmetor.PosCore.Common.IAppOfflineInfo offlineInfo)
        {
            Guid = System.Guid.NewGuid().ToString();
            if (CheckNumber == 0)
            {
                CheckNumber = NextLocalCheckNumber(1, 9999);
            }
            ReopenedCheckSaveState();
            CheckWasReOpened = true;
            return global::Elmetor.PosCore.Common.PosCoreResult.Success;
        }

        /// <summary>A copy of the customer that the check keeps: each field with its surrounding blanks taken off.</summary>
        public global::Elmetor.PosCore.GuestProfile.Customer SanitizeCustomerDetails(global::Elmetor.PosCore.GuestProfile.Customer customer)
        {
            if (customer == null)
            {
                return null;
            }
            return new global::Elmetor.PosCore.GuestProfile.Customer
            {
                FirstName = customer.FirstName?.Trim(),
                LastName = customer.LastName?.Trim(),
                Phone = customer.Phone?.Trim(),
                AddressLine1 = customer.AddressLine1?.Trim(),
                AddressLine2 = customer.AddressLine2?.Trim(),
                City = customer.City?.Trim(),
                StateProvince = customer.StateProvince?.Trim(),
                PostalCode = customer.PostalCode?.Trim(),
                CountryRegion = customer.CountryRegion?.Trim(),
                VehicleDescription = customer.VehicleDescription?.Trim(),
                VehicleLicensePlate = customer.VehicleLicensePlate?.Trim(),
            };
        }

        public void InitializeFulfillmentMethodDetail(global::Elmetor.PosCore.GuestProfile.Customer customer)
        {
            CustomerDetails = customer;
        }

        /// <summary>The cash management item a tender, discount or service charge counts under (its object number as the item's).</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID GetCmItemId(DataStoreClient dataStore, object objectNumber, object itemType)
        {
            long number = DataStoreClient.AsNumber(objectNumber) ?? 0;
            DbCmItem item = dataStore == null ? null : dataStore.ReadCmItemByNum(RevenueCenterID.Value, number);
            return item == null ? new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID() : item.CmItemID;
        }

        /// <summary>The cash management item cash payments count under (that of the revenue center's cash tender).</summary>
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID GetCashBalancingClass(DataStoreClient dataStore, global::Elmetor.PosCore.Transaction.TransactionState state)
        {
            int cashTender = RvcParmDef == null || RvcParmDef.ChargeTender == null ? 0 : RvcParmDef.ChargeTender.CashTenderObjNum;
            return GetCmItemId(dataStore, cashTender, null);
        }

        /// <summary>Voids part of a line's count: the line keeps the rest and a new line of the voided count is added.</summary>
        public CheckDetailItem DoPartialVoid(CheckDetailItem item, int count, object voidData)
        {
            if (item == null || count <= 0 || count >= Math.Abs(item.SalesCount))
            {
                return item;
            }
            int remaining = Math.Abs(item.SalesCount) - count;
            decimal unit = item.SalesCount == 0 ? 0m : item.Total / Math.Abs(item.SalesCount);
            CheckDetailItem voided = AddCopyOfParentItem(item);
            if (voided == null)
            {
                return item;
            }
            voided.SetCount(Math.Sign(item.SalesCount) * count);
            voided.Total = unit * count;
            item.SetCount(Math.Sign(item.SalesCount) * remaining);
            item.Total = unit * remaining;
            item.PartialVoidRemainder = true;
            DetailChanged();
            return voided;
        }
    }
}

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class GuestCheck
    {
        public GuestCheck()
        {
            Detail = new global::Elmetor.PosCore.Checks.CheckDetail();
        }

        /// <summary>A check of the transaction (its revenue center parameters and order type come from the transaction).</summary>
        public GuestCheck(global::Elmetor.PosCore.Transaction.TransactionState state)
            : this()
        {
            TransState = state;
        }
    }

    public partial class CheckDetailItem
    {
        /// <summary>Points the lines under a voided line at the void line.</summary>
        public void SetChildVoidLinks()
        {
            foreach (CheckDetailItem child in GetFlattenedList().Skip(1))
            {
                child.VoidLink = VoidLink;
                child.Void = Void;
            }
        }

        internal static bool SameNumber(object expected, long actual)
        {
            long? number = DataStoreClient.AsNumber(expected);
            return !number.HasValue || number.Value == 0 || number.Value == actual;
        }
    }

    public partial class TenderInfo
    {
        public TenderInfo()
        {
        }

        /// <summary>The tender of an existing payment line (to void or adjust it).</summary>
        public TenderInfo(CheckDetailItem item, DataStoreClient dataStore)
        {
            DbTenderMediaDetail tender = item as DbTenderMediaDetail;
            if (tender == null)
            {
                return;
            }
            ObjectNumber = (int)tender.ObjectNumber;
            Total = tender.Total;
            Count = tender.SalesCount;
            CurrencyAmount = tender.CurrencyAmount;
            DrawerNumber = tender.DrawerNumber;
            ChangeDrawerNumber = tender.ChangeDrawerNumber;
            CmItemId = tender.CmItemId;
            CashCmItemId = tender.CashCmItemId;
            TillSessionID = tender.TillSessionID;
            ChgTipTotal = tender.ChargeTip;
            TmedDef = dataStore == null ? null : dataStore.ReadTenderMediaByID(tender.TendMedID);
        }

        public void SetCmItemId(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID id)
        {
            CmItemId = id;
        }

        public void SetCashCmItemId(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID id)
        {
            CashCmItemId = id;
            IsCashBalancingClass = id.Valid;
        }

        public void SetCurrencyId(object currencyId)
        {
            CurrencyId = DataStoreClient.AsNumber(currencyId) ?? 0;
        }
    }

    public partial class DbTenderMediaDetail
    {
        public DbTenderMediaDetail()
        {
        }

        /// <summary>A payment line of the tender: its media, amount, drawer and cash management item.</summary>
        public DbTenderMediaDetail(TenderInfo info)
        {
            if (info == null)
            {
                return;
            }
            if (info.TmedDef != null)
            {
                TendMedID = info.TmedDef.TendMedID;
                ObjectNumber = info.TmedDef.ObjectNumber;
                Name = info.TmedDef.Name;
                OpenCashDwr = info.TmedDef.OpenCashDwr;
                InterfaceIndex = (int)info.TmedDef.InterfaceIndex;
                IsTaxExemptCoupon = info.TmedDef.IsTaxExemptCoupon;
                CallIsl = info.TmedDef.CallIsl;
                SRMPayType = info.TmedDef.SRMPayType;
            }
            else
            {
                ObjectNumber = info.ObjectNumber;
            }
            SetCount(info.Count == 0 ? 1 : info.Count);
            Total = info.Total;
            CurrencyAmount = info.CurrencyAmount;
            DrawerNumber = info.DrawerNumber;
            ChangeDrawerNumber = info.ChangeDrawerNumber;
            CmItemId = info.CmItemId;
            CashCmItemId = info.CashCmItemId;
            TillSessionID = info.TillSessionID;
            ChargeTip = info.ChgTipTotal;
            IsPayment = info.Total > 0;
            DetailPostingTime = DateTime.Now;
        }

        /// <summary>A payment not voided, not change and not a service total line.</summary>
        public bool IsActivePayment()
        {
            return !Void && VoidLink == 0 && !IsChange() && !IsServiceTotal();
        }

        /// <summary>A service total line: a tender line of no amount that only marks the check as service totalled.</summary>
        public bool IsServiceTotal()
        {
            return Total == 0m && !IsPayment;
        }

        /// <summary>The charged tip as a percentage of the payment (without the tip).</summary>
        public void GetChargeTipPercentage(out decimal percentage)
        {
            decimal basis = Total - ChargeTip;
            percentage = basis == 0m ? 0m : Math.Round(ChargeTip * 100m / basis, 2);
        }

        public bool IsMatch(object tenderId, object objectNumber)
        {
            long? id = DataStoreClient.AsNumber(tenderId);
            return (!id.HasValue || id.Value == 0 || id.Value == TendMedID.Value) && SameNumber(objectNumber, ObjectNumber);
        }

        public bool AutoSvcExempt { get; set; }

        public void SetAutoSvcExempt(bool exempt)
        {
            AutoSvcExempt = exempt;
        }

        public bool ReferenceRequired { get; set; }

        public void SetReferenceRequired(bool required)
        {
            ReferenceRequired = required;
        }
    }

    public partial class DiscountInfo
    {
        /// <summary>The discount of an existing discount line (to void or adjust it).</summary>
        public DiscountInfo(CheckDetailItem item, DataStoreClient dataStore)
        {
            DbDiscountDetail discount = item as DbDiscountDetail;
            if (discount == null)
            {
                return;
            }
            Def = dataStore == null ? null : dataStore.ReadDiscountByID(discount.DscntID);
            Total = discount.Total;
            Percent = discount.Percentage;
            Count = discount.SalesCount;
            Seat = discount.Seat;
            Taxes.Taxes = discount.Taxes;
            OwnerDetailLink = discount.ParentDetailLink;
        }
    }

    public partial class DbDiscountDetail
    {
        public DbDiscountDetail()
        {
        }

        /// <summary>A discount line of the discount: its definition, amount or percentage, count and seat.</summary>
        public DbDiscountDetail(DiscountInfo info)
        {
            if (info == null)
            {
                return;
            }
            if (info.Def != null)
            {
                DscntID = info.Def.DscntID;
                ObjectNumber = info.Def.ObjectNumber;
                Name = info.Def.Name;
                Open = info.Def.Open;
                Amt = info.Def.Amt;
                ItemDsc = info.Def.ItmDsc;
            }
            Percentage = info.Percent;
            Total = info.Total;
            SetCount(info.Count == 0 ? 1 : info.Count);
            Seat = info.Seat;
            Return = info.Return;
            Taxes = info.Taxes.Taxes;
            DetailPostingTime = DateTime.Now;
        }

        public bool IsMatch(object discountId, object objectNumber)
        {
            long? id = DataStoreClient.AsNumber(discountId);
            return (!id.HasValue || id.Value == 0 || id.Value == DscntID.Value) && SameNumber(objectNumber, ObjectNumber);
        }
    }

    public partial class ServiceChargeInfo
    {
        /// <summary>The service charge of an existing service charge line (to void or adjust it).</summary>
        public ServiceChargeInfo(CheckDetailItem item, DataStoreClient dataStore)
        {
            DbServiceChargeDetail charge = item as DbServiceChargeDetail;
            if (charge == null)
            {
                return;
            }
            Def = dataStore == null ? null : dataStore.ReadAllServiceCharges().FirstOrDefault(s => s.ObjectNumber == charge.ObjectNumber);
            Total = charge.Total;
            Percent = charge.Percentage;
            Count = charge.SalesCount;
        }

        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID VoidAuthorizingEmployeeId { get; set; }

        public void SetVoidAuthEmplId(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID employeeId)
        {
            VoidAuthorizingEmployeeId = employeeId;
        }
    }

    public partial class DbServiceChargeDetail
    {
        public DbServiceChargeDetail()
        {
        }

        /// <summary>A service charge line of the charge: its definition, amount or percentage and count.</summary>
        public DbServiceChargeDetail(ServiceChargeInfo info)
        {
            if (info == null)
            {
                return;
            }
            if (info.Def != null)
            {
                SvcChgID = (int)info.Def.SvcChgID;
                ObjectNumber = info.Def.ObjectNumber;
                Name = info.Def.Name;
                Open = info.Def.Open;
                AllowProrate = info.Def.AllowProrate;
                RentalDeposit = info.Def.RentalDeposit;
                SvcItemizers = info.Def.SvcItemizers;
            }
            if (info.TaxClass != null && info.TaxClass.Taxes != null)
            {
                Taxes = new TaxRates(info.TaxClass.Taxes.ToString());
            }
            Percentage = info.Percent;
            Total = info.Total;
            SetCount(info.Count == 0 ? 1 : info.Count);
            DetailPostingTime = DateTime.Now;
        }

        public bool IsMatch(object chargeId, object objectNumber)
        {
            long? id = DataStoreClient.AsNumber(chargeId);
            return (!id.HasValue || id.Value == 0 || id.Value == SvcChgID) && SameNumber(objectNumber, ObjectNumber);
        }
    }

    public partial class DbMenuItemDetail
    {
        public DbMenuItemDetail()
        {
        }

        /// <summary>The same menu item: definition, price and master number (a zero argument matches any).</summary>
        public bool IsMatch(object definitionId, object priceId, object masterNumber)
        {
            long? def = DataStoreClient.AsNumber(definitionId);
            long? price = DataStoreClient.AsNumber(priceId);
            return (!def.HasValue || def.Value == 0 || def.Value == MenuItemDefID.Value)
                && (!price.HasValue || price.Value == 0 || price.Value == MenuItemPriceID.Value)
                && SameNumber(masterNumber, ItemObjectNumber);
        }

        /// <summary>The same item, with the same condiments and side items.</summary>
        public bool IsMatch(DbMenuItemDetail other)
        {
            if (other == null || other.MenuItemDefID.Value != MenuItemDefID.Value || other.Condiments.Count != Condiments.Count)
            {
                return false;
            }
            for (int i = 0; i < Condiments.Count; i++)
            {
                if (Condiments[i].MenuItemDefID.Value != other.Condiments[i].MenuItemDefID.Value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Whether a manual (not automatic) discount is applied to the item.</summary>
        public bool AnyManualDiscounts()
        {
            return GetFlattenedList().OfType<DbDiscountDetail>().Any(d => !d.Void && !d.AutoDiscount);
        }

        /// <summary>An item holding more than one that is no condiment or side item can be split by count.</summary>
        public bool CanBeSplit()
        {
            return !IsACondiment && !IsComboMealSide && CountSplittable();
        }

        /// <summary>Takes the order type's overrides onto the item (its order type id and index).</summary>
        public void SetOrderType(RvcOrderType orderType)
        {
            OrderTypeID = orderType == null ? global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID.NotDefined : orderType.OrdTypeID;
            OrderTypeIndex = orderType == null ? 0 : orderType.OrdTypeIndex;
        }

        public int OrderTypeIndex { get; set; }
    }

    public partial class DbMenuItemClass
    {
        public bool AnyRequiredCondiments()
        {
            return RequiredCondiments != null && RequiredCondiments.AnyBitsSet;
        }
    }
}

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class DbWorkstation
    {
        /// <summary>The till session assigned to the cash drawer (1 or 2); none when no till is assigned.</summary>
        public string GetTillSessionGuid(int drawerNumber)
        {
            return drawerNumber == 1 ? DrawerOneTillGuid : drawerNumber == 2 ? DrawerTwoTillGuid : null;
        }

        /// <summary>Takes the tills off both cash drawers.</summary>
        public void ClearTillAssignments()
        {
            DrawerOneTillGuid = null;
            DrawerTwoTillGuid = null;
        }

        /// <summary>Takes the tills and the employees off both cash drawers.</summary>
        public void ClearCashDrawerAndTillAssignments()
        {
            ClearTillAssignments();
        }
    }
}

namespace Elmetor.PosCore.DataStore.DbRecords
{
    public partial class GuestCheck
    {
        /// <summary>What earlier room charge payments on the check posted: their total, tip and covers.</summary>
        public void GetPmsPrevPmt(ref decimal chargeTotal, ref decimal chargeTip, ref int covers)
        {
            foreach (DbExtensibilityDataDetail ext in (Detail == null ? new List<CheckDetailItem>() : Detail.Items).OfType<DbExtensibilityDataDetail>().Where(x => !x.Void))
            {
                PmsTotals posted = PmsTotals.FromExtensibility(ext);
                if (posted == null)
                {
                    continue;
                }
                chargeTotal += posted.Sales.Values.Sum() + posted.Discounts.Values.Sum() + posted.Taxes.Values.Sum() + posted.ServiceCharge + posted.AutoServiceCharge;
                chargeTip += posted.ChargedTip;
                covers += posted.CoverCount;
            }
        }

        /// <summary>Whether the time the check is to fire falls on the given business date.</summary>
        public bool IsFireTimeCurrentBusinessDate(DataStoreClient dataStore, object propertyId, DateTime fireTime)
        {
            return fireTime.Date == DateTime.Now.Date;
        }

        /// <summary>The name of the order type the line overrides the check's with (none when the line keeps the check's).</summary>
        public string ReturnOverriddenOrderTypeName(CheckDetailItem item, int langId, bool always)
        {
            DbMenuItemDetail mi = item as DbMenuItemDetail;
            if (mi == null || mi.OrderTypeIndex == 0 || (!always && OrderType != null && mi.OrderTypeIndex == OrderType.OrdTypeIndex))
            {
                return null;
            }
            RvcOrderType orderType = RvcParmDef == null ? null : RvcParmDef.OrderTypes.GetByIndex(mi.OrderTypeIndex);
            return orderType == null || orderType.Name == null ? null : orderType.Name.GetText(langId);
        }

        public void AddServiceCharge(CheckDetailItem serviceCharge)
        {
            AddNewParentItem(serviceCharge);
        }

        /// <summary>Whether a payment was made on the check before it was service totalled (kept on the check).</summary>
        public bool PrepayMade { get; set; }

        public void UpdateCheckPrepayMade()
        {
            PrepayMade = CheckPrepayMade();
        }

        /// <summary>
        /// Marks the lines not sent yet and not on hold (a condiment as the item it was ordered on) as sent to the
        /// order devices now; a held item of an earlier round is marked in the round it is fired.
        /// </summary>
        public void SetOrderDeviceSentTimeOnDetail()
        {
            DateTime now = DateTime.Now;
            foreach (DbMenuItemDetail mi in (Detail == null ? new List<CheckDetailItem>() : Detail.Items).OfType<DbMenuItemDetail>().Where(m => !m.HasFired && !m.GetCondimentOwner().MiHold && !m.GetCondimentOwner().OnHold))
            {
                mi.OrderDeviceSentTime = now;
                mi.HasFired = true;
            }
        }

        /// <summary>Forgets the line found last (a new command starts from the end of the check).</summary>
        public void ResetLineItemState()
        {
            LineFind = 0;
        }
    }

    public partial class DbMenuItemDetail
    {
        /// <summary>When the item was sent to the order devices.</summary>
        public DateTime OrderDeviceSentTime { get; set; }
    }
}
