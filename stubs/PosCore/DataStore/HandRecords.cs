// Stand-in for the data store records whose members compute from their data: check totals and seats from the check detail, text entries, record names.
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    /// <summary>What every configuration record offers: its name and object number.</summary>
    public partial class DbRecordBase
    {
        public DbStringEntry GetName()
        {
            object name = DataStoreClient.FieldValue(this, "Name");
            return name as DbStringEntry ?? new DbStringEntry(name == null ? string.Empty : name.ToString());
        }

        public int GetObjectNumber()
        {
            return (int)(DataStoreClient.AsNumber(DataStoreClient.FieldValue(this, "ObjectNumber")) ?? 0);
        }
    }

    /// <summary>A configured text; the same in every language unless translations are given.</summary>
    [Newtonsoft.Json.JsonConverter(typeof(DbStringEntryJsonConverter))]
    public partial class DbStringEntry : global::Elmetor.PosCore.Text.ITranslatableString
    {
        public DbStringEntry()
        {
            Text = string.Empty;
        }

        public DbStringEntry(string text)
        {
            Text = text ?? string.Empty;
        }

        public static implicit operator DbStringEntry(string text)
        {
            return new DbStringEntry(text);
        }

        public string Text { get; set; }

        /// <summary>The id of the configured string this entry was read from (0 for texts made at run time).</summary>
        public long StringNumberID { get; set; }

        /// <summary>Texts by language id, where a record carries translations.</summary>
        public Dictionary<int, string> Translations { get; set; } = new Dictionary<int, string>();

        public bool HasTranslation
        {
            get { return Translations.Count > 0; }
        }

        /// <summary>The text in the default language.</summary>
        public string GetText()
        {
            return Text;
        }

        public string GetText(long langId)
        {
            string text;
            return Translations.TryGetValue((int)langId, out text) ? text : Text;
        }

        public string GetText(long langId, bool fallBackToDefault)
        {
            return GetText((int)langId, fallBackToDefault);
        }

        public string GetText(int langId, bool fallBackToDefault = true)
        {
            string text;
            if (Translations.TryGetValue(langId, out text) || !fallBackToDefault)
            {
                return text;
            }
            return Text;
        }

        public string GetString(int langId)
        {
            return GetText((long)langId);
        }

        public string Translate()
        {
            return Text;
        }

        public override string ToString()
        {
            return Text;
        }

    }

    /// <summary>Plain texts (names kept as strings) read like text entries: the same in every language.</summary>
    public static class PlainTextExtensions
    {
        public static string GetText(this string text, long langId)
        {
            return text;
        }
    }

    /// <summary>Reads a text entry from a plain string (or an object with Text and Translations) and writes it back as one.</summary>
    public class DbStringEntryJsonConverter : Newtonsoft.Json.JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(DbStringEntry).IsAssignableFrom(objectType);
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            Newtonsoft.Json.Linq.JToken token = Newtonsoft.Json.Linq.JToken.Load(reader);
            if (token.Type == Newtonsoft.Json.Linq.JTokenType.Null)
            {
                return null;
            }
            if (token.Type != Newtonsoft.Json.Linq.JTokenType.Object)
            {
                return new DbStringEntry(token.ToString());
            }
            DbStringEntry entry = new DbStringEntry((string)token["Text"]);
            if (token["Translations"] is Newtonsoft.Json.Linq.JObject translations)
            {
                foreach (Newtonsoft.Json.Linq.JProperty p in translations.Properties())
                {
                    entry.Translations[int.Parse(p.Name)] = (string)p.Value;
                }
            }
            return entry;
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            writer.WriteValue(((DbStringEntry)value).Text);
        }
    }

    /// <summary>One line of a guest check: what it is, its count, total, seat and links.</summary>
    public partial class CheckDetailItem
    {
        /// <summary>Change lines are tender lines that give money back.</summary>
        public bool IsChange()
        {
            return IsTnd && Total < 0;
        }

        /// <summary>Lines that carry no sale: text, references and extension data.</summary>
        public bool IsInfoType()
        {
            return !IsMi && !IsDsc && !IsSvc && !IsTnd;
        }

        public bool TypeIsVoidable()
        {
            return !Void && !IsInfoType();
        }

        /// <summary>A line can be split by count when it holds more than one.</summary>
        public bool CountSplittable()
        {
            return Math.Abs(SalesCount) > 1;
        }

        public void SetCount(int count)
        {
            SalesCount = count;
            DecimalSalesCount = count;
            AbsoluteSalesCount = Math.Abs(count);
        }

        public void SetCountOnParentAndChildren(int count)
        {
            SetCount(count);
        }

        /// <summary>Copies the line's data (not its identity) from another line.</summary>
        public void CopyFrom(CheckDetailItem source, CopyItemParameters parameters)
        {
            if (source == null)
            {
                return;
            }
            RecordCopy.CopyMatching(source, this, true);
            SalesCount = source.SalesCount;
            DecimalSalesCount = source.DecimalSalesCount;
            AbsoluteSalesCount = source.AbsoluteSalesCount;
            // The count as a fraction (fields, which the copy of the members above leaves out).
            Numerator = source.Numerator;
            Denominator = source.Denominator;
            Total = source.Total;
            Seat = source.Seat;
            Name = source.Name;
            Return = source.Return;
            RevCtrID = source.RevCtrID;
            EmployeeID = source.EmployeeID;
            CopiedFromLink = source.DetailLink;
            source.CopiedToLink = DetailLink;
            // Unless the caller keeps them, the copy is a line of this round not sent to the order devices yet.
            if (parameters == null || !parameters.KeepRoundInformation)
            {
                PrevRnd = false;
            }
            if ((parameters == null || !parameters.KeepHoldAndFireState) && this is DbMenuItemDetail)
            {
                ((DbMenuItemDetail)this).HasFired = false;
            }
            if (parameters != null && parameters.ForVoid)
            {
                // The void entry takes back the original: its count and total negated, flagged
                // void and linked to the original through the void link set on it before the copy.
                Void = true;
                VoidLink = source.VoidLink != 0 ? source.VoidLink : source.DetailLink;
                SalesCount = -source.SalesCount;
                DecimalSalesCount = -source.DecimalSalesCount;
                Numerator = -source.Numerator;
                Total = -source.Total;
            }
        }
    }

    /// <summary>The revenue centers a workstation serves, in touchscreen order.</summary>
    public partial class WsRevenueCenters
    {
        public DbRevCtrTouchscreen FindByIndex(short index)
        {
            return this.FirstOrDefault(r => r.WkstaRvcTscrnIndex == index);
        }

        public RevCtrID GetRvcByIndex(short index)
        {
            DbRevCtrTouchscreen rvc = FindByIndex(index);
            return rvc == null ? new RevCtrID() : rvc.RevCtrID;
        }

        public bool IsRvcInList(RevCtrID rvcId)
        {
            return this.Any(r => r.RevCtrID == rvcId);
        }
    }

    /// <summary>A guest check: header data and the check detail, with totals and seats computed from the detail.</summary>
    public partial class GuestCheck
    {
        private readonly List<int> mOwnSeatFilter = new List<int>();
        private readonly HashSet<int> mClosedSeats = new HashSet<int>();
        private readonly HashSet<int> mPrintedSeats = new HashSet<int>();

        /// <summary>The seats in the seat filter: the check detail's, which its lists honour (the check's own until a detail is attached).</summary>
        private List<int> FilterSeats
        {
            get { return Detail == null ? mOwnSeatFilter : Detail.SeatFilter; }
        }

        /// <summary>The lines of the check (none until a detail is attached).</summary>
        private IEnumerable<CheckDetailItem> Lines
        {
            get { return Detail == null ? Enumerable.Empty<CheckDetailItem>() : Detail.Items; }
        }

        /// <summary>The lines that count: not a line voided nor its void entry (both linked), nor a line taken off; a void
        /// entered on its own (a direct or transaction void) counts, negative.</summary>
        private IEnumerable<CheckDetailItem> ActiveLines
        {
            get { return Lines.Where(l => !l.LineNumVoid && l.VoidLink == 0); }
        }

        public int GetHighestSeatNumber()
        {
            return Lines.Select(l => l.Seat).DefaultIfEmpty(0).Max();
        }

        public int GetNextAvailableSeat()
        {
            return GetHighestSeatNumber() + 1;
        }

        public int GetNextSeatForSeatFiltering()
        {
            return FilterSeats.Count == 0 ? 1 : FilterSeats.Max() + 1;
        }

        public List<int> GetOpenSeats()
        {
            return ActiveLines.Select(l => l.Seat).Where(s => s > 0 && !mClosedSeats.Contains(s)).Distinct().OrderBy(s => s).ToList();
        }

        public List<int> GetSeatsInDetail()
        {
            return Lines.Select(l => l.Seat).Where(s => s > 0).Distinct().OrderBy(s => s).ToList();
        }

        public bool SeatActive(int seat)
        {
            return ActiveLines.Any(l => l.Seat == seat);
        }

        public bool SeatClosed(int seat)
        {
            return mClosedSeats.Contains(seat);
        }

        public bool SeatPrinted(int seat)
        {
            return mPrintedSeats.Contains(seat);
        }

        public void SetSeatClosedValue(int seat, bool closed)
        {
            if (closed)
            {
                mClosedSeats.Add(seat);
            }
            else
            {
                mClosedSeats.Remove(seat);
            }
        }

        public void SetSeatPrintedValue(int seat, bool printed)
        {
            if (printed)
            {
                mPrintedSeats.Add(seat);
            }
            else
            {
                mPrintedSeats.Remove(seat);
            }
        }

        /// <summary>Whether the seat is shown: every seat is while no seat filter is on.</summary>
        public bool SeatInFilter(int seat)
        {
            return !FilteringActive || FilterSeats.Contains(seat);
        }

        public void PutSeatInFilter(int seat)
        {
            if (!FilterSeats.Contains(seat))
            {
                FilterSeats.Add(seat);
            }
            FilteringActive = true;
        }

        public void RemoveSeatFromFilter(object seat)
        {
            FilterSeats.Remove(Convert.ToInt32(seat));
            FilteringActive = FilterSeats.Count > 0;
        }

        public void ResetSeatFilter()
        {
            WasSeatFilterActive = FilteringActive;
            FilterSeats.Clear();
            FilteringActive = false;
        }

        public bool SetCurrentSeat(int seat)
        {
            if (seat < 0)
            {
                return false;
            }
            Seat = seat;
            return true;
        }

        public bool AnyItemsInCurrentRound()
        {
            return ActiveLines.Any(l => !l.PrevRnd);
        }

        public bool CheckItemEnteredThisRound()
        {
            return ActiveLines.Any(l => l.IsMi && !l.PrevRnd);
        }

        public bool ZeroItemOnCheck()
        {
            return !ActiveLines.Any(l => l.IsMi);
        }

        public bool MenuItemOnHold()
        {
            return ActiveLines.Any(l => l.IsMi && l.MiHold);
        }

        public void SetAllMenuItemsOnHold()
        {
            foreach (CheckDetailItem line in ActiveLines.Where(l => l.IsMi && !l.PrevRnd))
            {
                line.MiHold = true;
            }
        }

        public void ResetAllMenuItemsOnHold()
        {
            foreach (CheckDetailItem line in Lines)
            {
                line.MiHold = false;
            }
        }

        public int GetBeverageCount()
        {
            return ActiveLines.Count(l => l.IsMi && l.IsParentItem);
        }

        public void IncrementCheckPrintedCount()
        {
            PrintCount++;
        }

        public void SetClosedTimeNow()
        {
            CheckCloseTime = DateTime.Now;
        }

        /// <summary>
        /// Sums the active lines: sales, discounts, service charges, payments; the amount due follows.
        /// The payment is what the tenders apply to the check: the amounts tendered less the change
        /// records (negative tenders), so check total = total due + payment.
        /// </summary>
        public void CalculateTotals(DbCurrencyParameters currency = null, DbTaxParameters tax = null)
        {
            SalesTotal = ActiveLines.Where(l => l.IsMi).Sum(l => l.Total);
            Discount = ActiveLines.Where(l => l.IsDsc).Sum(l => l.Total);
            Payment = ActiveLines.Where(l => l.IsTnd).Sum(l => l.Total);
            ChangeDue = -ActiveLines.Where(l => l.IsTnd && l.Total < 0).Sum(l => l.Total);
            Subtotal = SalesTotal + Discount;
            // The service charge lines, and the automatic service charge while it is active (its percentage of the
            // subtotal and its amount).
            AutoServiceChargeTtl = ActiveLines.Where(l => l.IsSvc).Sum(l => l.Total)
                + (AutoServiceChargeActive && AutoServiceCharge != null ? Math.Round(Subtotal * AutoServiceCharge.Percentage + AutoServiceCharge.Amount, 2, MidpointRounding.AwayFromZero) : 0m);
            CalculateItemizersAndTax(currency, tax);
            if (TF_COVER_KEY_USED || TF_GMS_SEATING)
            {
                // The covers entered (the guest count key, or the count seated by table management) are the
                // check's covers.
                Covers = ManualCovers;
            }
            TotalDue = Subtotal + AutoServiceChargeTtl + Tax - Payment;
            PaidInFull = TotalDue <= 0 && ActiveLines.Any(l => l.IsTnd);
            CalculateTransTotalsPending = false;
        }

        /// <summary>
        /// Fills the service charge itemizers from the menu item lines, and the add-on tax of each
        /// active rate from the lines taxed at it (items, discounts, service charges).
        /// </summary>
        private void CalculateItemizersAndTax(DbCurrencyParameters currency, DbTaxParameters tax)
        {
            BaseTotals totals = CurrentBaseTotals ?? (CurrentBaseTotals = new CBaseTotals());
            decimal[] serviceItemizers = new decimal[ServiceChargeItemizers.NumSvcItemizers];
            foreach (DbMenuItemDetail mi in ActiveLines.OfType<DbMenuItemDetail>())
            {
                if (mi.SvcChgItmzrIndex >= 1 && mi.SvcChgItmzrIndex <= serviceItemizers.Length)
                {
                    serviceItemizers[mi.SvcChgItmzrIndex - 1] += mi.Total;
                }
            }
            totals.ServiceChgItmzrTtls = serviceItemizers;
            totals.ServiceChargeTotal = AutoServiceChargeTtl;
            totals.DiscountTotal = Discount;

            TaxRateDef[] rates = tax == null || tax.Taxes == null ? new TaxRateDef[0] : tax.Taxes.TaxRate ?? new TaxRateDef[0];
            int decimalPlaces = currency == null || currency.BaseCurrency == null ? 2 : currency.BaseCurrency.ScaleFactor;
            decimal[] rateTaxes = new decimal[rates.Length];
            decimal[] taxable = new decimal[rates.Length];
            foreach (CheckDetailItem line in Lines)
            {
                line.TaxDataPerRate = new Dictionary<int, DetailTaxDataPerRateItem>();
            }
            for (int i = 0; i < rates.Length; i++)
            {
                int rate = rates[i].Index > 0 ? rates[i].Index : i + 1;
                if (!rates[i].IsAddOn || !TaxRateActive(rate))
                {
                    continue;
                }
                foreach (CheckDetailItem line in ActiveLines)
                {
                    DbMenuItemDetail mi = line as DbMenuItemDetail;
                    DbDiscountDetail discount = line as DbDiscountDetail;
                    DbServiceChargeDetail charge = line as DbServiceChargeDetail;
                    TaxRates lineRates = mi != null ? mi.TaxEnabled : discount != null ? discount.Taxes : charge != null ? charge.Taxes : null;
                    if (lineRates != null && lineRates.CheckBit(rate))
                    {
                        taxable[i] += line.Total;
                        line.TaxDataPerRate[rate - 1] = new DetailTaxDataPerRateItem { Taxable = line.Total };
                    }
                }
                rateTaxes[i] = TaxCalc.TaxAlg(taxable[i], rates[i], tax, decimalPlaces);
                // Each line taxed at the rate (keyed by the 0-based rate index) carries its share of the rate's tax, in
                // proportion to its amount; the last one takes what rounding leaves, so the lines add up to the check's tax.
                List<DetailTaxDataPerRateItem> shares = ActiveLines.Where(l => l.TaxDataPerRate.ContainsKey(rate - 1)).Select(l => l.TaxDataPerRate[rate - 1]).ToList();
                decimal left = rateTaxes[i];
                for (int s = 0; s < shares.Count; s++)
                {
                    decimal share = s == shares.Count - 1 || taxable[i] == 0m ? left
                        : Math.Round(rateTaxes[i] * shares[s].Taxable / taxable[i], decimalPlaces, MidpointRounding.AwayFromZero);
                    shares[s].Tax = share;
                    left -= share;
                }
            }
            totals.Tax = rateTaxes;
            totals.TaxableSales = taxable;
            totals.TaxTotal = rateTaxes.Sum();
            Tax = totals.TaxTotal;
        }

        public void CalculateTotalsWithoutChargeTip()
        {
            CalculateTotals(null, null);
        }

        public bool CheckPrepayMade()
        {
            return Payment > 0;
        }

        public bool HaveAutomaticDiscounts()
        {
            return ActiveLines.Any(l => l.IsDsc && l.AutoDiscount);
        }

        public void SetCheckEmployee(DbEmployee employee, bool setTransactionEmployee = false)
        {
            CheckEmployee = employee;
            if (employee != null)
            {
                EmployeeID = employee.EmployeeID;
            }
            if (setTransactionEmployee)
            {
                TransactionEmployee = employee;
            }
        }

        /// <summary>Makes the session's employee the check employee (and, when asked, the transaction employee too).</summary>
        public void SetCheckEmployee(global::Elmetor.PosCore.Transaction.EmployeeSession session, bool setTransactionEmployee)
        {
            SetCheckEmployee(session == null ? null : session.Employee, setTransactionEmployee);
        }

        public void SetCheckServingPeriod(DbServingPeriod servingPeriod)
        {
            ServingPeriod = servingPeriod;
            if (servingPeriod != null)
            {
                // The check now keeps and posts to this period (as when the check began under it).
                CheckServingPeriodID = servingPeriod.ServingPeriodID;
                PostingServingPeriodID = servingPeriod.ServingPeriodID;
            }
        }

        public void SetDeliveryEmployee(EmployeeID employeeId, DataStoreClient dataStore)
        {
            DeliveryEmployeeID = employeeId.Value;
            DbEmployee employee = dataStore == null ? null : dataStore.ReadEmployeeByID(employeeId);
            DeliveryEmployeeName = employee == null ? string.Empty : employee.CheckNameOrFirstNameOrLastName;
        }
    }
}

namespace Elmetor.PosCore.DataStore.Peer
{
    /// <summary>A check line as a peer workstation shares it: the data store line itself.</summary>
    public class CheckDetailItem : global::Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem
    {
    }
}

namespace Elmetor.PosCore.DataStore.DbManager
{
    /// <summary>Configuration field helpers.</summary>
    public static class CF
    {
        /// <summary>Reads a configured number; empty or malformed fields give false.</summary>
        public static bool TryParse(string text, out int value)
        {
            return int.TryParse((text ?? string.Empty).Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
        }
    }
}

namespace Elmetor.PosCore.DataStore.DbRecords
{
    /// <summary>The configured languages by id.</summary>
    public partial class DbLanguages
    {
        /// <summary>The first configured language (lowest id); 0 where none is.</summary>
        public int DefaultLangID
        {
            get { return Count == 0 ? 0 : Keys.Min(); }
        }

        public bool MoreThanOneDefined
        {
            get { return Count > 1; }
        }
    }
}

namespace Elmetor.PosCore.DataStore.DbRecords
{
    /// <summary>The condiments a menu item comes with by default, and how many of each the check now holds relative to that.</summary>
    public partial class DefaultCondimentData
    {
        public Dictionary<DbCondimentSetCondiment, int> RelativeCountOverride { get; } = new Dictionary<DbCondimentSetCondiment, int>();

        /// <summary>The default entry for a condiment line: the one for the same menu item master.</summary>
        public DbCondimentSetCondiment FindDefaultCondimentEntry(CheckDetailItem condiment)
        {
            DbMenuItemDetail mi = condiment as DbMenuItemDetail;
            if (mi == null)
            {
                return null;
            }
            return this.FirstOrDefault(c => c.MenuItemMasterObjNum == mi.MiObjNum);
        }

        public bool Contains(CheckDetailItem condiment)
        {
            return FindDefaultCondimentEntry(condiment) != null;
        }

        public void Remove(CheckDetailItem condiment)
        {
            DbCondimentSetCondiment entry = FindDefaultCondimentEntry(condiment);
            if (entry != null)
            {
                Remove(entry);
                RelativeCountOverride.Remove(entry);
            }
        }

        /// <summary>True when the condiment line holds its default count (counting any relative override).</summary>
        public bool AtDefaultSetting(CheckDetailItem condiment, object count)
        {
            DbCondimentSetCondiment entry = FindDefaultCondimentEntry(condiment);
            if (entry == null)
            {
                return false;
            }
            int relative;
            RelativeCountOverride.TryGetValue(entry, out relative);
            decimal actual = count == null ? condiment.DecimalSalesCount : Convert.ToDecimal(count);
            return actual == entry.DefaultCount + relative;
        }

        public void OverrideRelativeCount(DbCondimentSetCondiment entry, object relativeCount)
        {
            RelativeCountOverride[entry] = Convert.ToInt32(relativeCount);
        }

        /// <summary>Plain: no default condiments at all.</summary>
        public void RemoveAllButPlain()
        {
            Clear();
            RelativeCountOverride.Clear();
        }
    }

    public partial class DbMenuItemDetail
    {
        public DbMenuItemDefinition GetDbMenuItemDefinition(DataStoreClient dataStore, int rvcId)
        {
            return dataStore == null ? null : dataStore.ReadMenuItemDefinitionByID(rvcId, MenuItemDefID);
        }

        public DbMenuItemClass GetDbMenuItemClass(DataStoreClient dataStore, int rvcId)
        {
            DbMenuItemDefinition definition = GetDbMenuItemDefinition(dataStore, rvcId);
            return definition == null ? null : dataStore.ReadMenuItemClassByNum(rvcId, definition.MenuItemClassObjNum);
        }
    }

    public partial class DbWorkstation
    {
        public static DbStringEntry GetWorkstationName(DataStoreClient dataStore, long workstationId)
        {
            DbWorkstation ws = dataStore == null ? null : dataStore.ReadWorkstationByID(new WorkstationID(workstationId));
            return ws == null || ws.Name == null ? new DbStringEntry() : ws.Name;
        }
    }

    public partial class DbMenuLevel
    {
        public DbMenuLevelEntry FindByIndex(int index)
        {
            return MenuLevelEntries == null ? null : MenuLevelEntries.FirstOrDefault(e => e.Index == index);
        }

        public DbMenuLevelEntry FindDefault()
        {
            return MenuLevelEntries == null ? null : MenuLevelEntries.FirstOrDefault(e => e.IsDefault);
        }
    }
}
