// Stand-in for the data store record keys: typed record ids (Value, Valid) that convert to and from their number.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Elmetor.PosCore.DataStore.DbRecords.DbKey
{
    /// <summary>What every record key offers: its number.</summary>
    public interface IDbKey
    {
        long Value { get; }
    }

    /// <summary>Writes a record key as its number and reads it back.</summary>
    public class DbKeyJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IDbKey).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            long value = reader.Value == null ? 0 : Convert.ToInt64(reader.Value);
            return Activator.CreateInstance(objectType, value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((IDbKey)value).Value);
        }
    }

    /// <summary>A key equals another key or a number holding the same record id.</summary>
    public static class KeyEquality
    {
        public static bool Same(long value, object obj)
        {
            return obj is IDbKey other ? other.Value == value : obj is IConvertible && !(obj is string) && Convert.ToInt64(obj) == value;
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct ActiveKdsThemeID : IDbKey
    {
        public static readonly ActiveKdsThemeID NotDefined = new ActiveKdsThemeID();

        private readonly long mValue;

        public ActiveKdsThemeID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static ActiveKdsThemeID FromValue(long value) => new ActiveKdsThemeID(value);
        public static implicit operator long(ActiveKdsThemeID key) => key.mValue;
        public static implicit operator int(ActiveKdsThemeID key) => (int)key.mValue;
        public static implicit operator ActiveKdsThemeID(long value) => new ActiveKdsThemeID(value);
        public static bool operator ==(ActiveKdsThemeID a, ActiveKdsThemeID b) => a.mValue == b.mValue;
        public static bool operator !=(ActiveKdsThemeID a, ActiveKdsThemeID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct BarcodeID : IDbKey
    {
        public static readonly BarcodeID NotDefined = new BarcodeID();

        private readonly long mValue;

        public BarcodeID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static BarcodeID FromValue(long value) => new BarcodeID(value);
        public static implicit operator long(BarcodeID key) => key.mValue;
        public static implicit operator int(BarcodeID key) => (int)key.mValue;
        public static implicit operator BarcodeID(long value) => new BarcodeID(value);
        public static bool operator ==(BarcodeID a, BarcodeID b) => a.mValue == b.mValue;
        public static bool operator !=(BarcodeID a, BarcodeID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CashierID : IDbKey
    {
        public static readonly CashierID NotDefined = new CashierID();

        private readonly long mValue;

        public CashierID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CashierID FromValue(long value) => new CashierID(value);
        public static implicit operator long(CashierID key) => key.mValue;
        public static implicit operator int(CashierID key) => (int)key.mValue;
        public static implicit operator CashierID(long value) => new CashierID(value);
        public static bool operator ==(CashierID a, CashierID b) => a.mValue == b.mValue;
        public static bool operator !=(CashierID a, CashierID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CheckDetailID : IDbKey
    {
        public static readonly CheckDetailID NotDefined = new CheckDetailID();

        private readonly long mValue;

        public CheckDetailID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CheckDetailID FromValue(long value) => new CheckDetailID(value);
        public static implicit operator long(CheckDetailID key) => key.mValue;
        public static implicit operator int(CheckDetailID key) => (int)key.mValue;
        public static implicit operator CheckDetailID(long value) => new CheckDetailID(value);
        public static bool operator ==(CheckDetailID a, CheckDetailID b) => a.mValue == b.mValue;
        public static bool operator !=(CheckDetailID a, CheckDetailID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CmAccountID : IDbKey
    {
        public static readonly CmAccountID NotDefined = new CmAccountID();

        private readonly long mValue;

        public CmAccountID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CmAccountID FromValue(long value) => new CmAccountID(value);
        public static implicit operator long(CmAccountID key) => key.mValue;
        public static implicit operator int(CmAccountID key) => (int)key.mValue;
        public static implicit operator CmAccountID(long value) => new CmAccountID(value);
        public static bool operator ==(CmAccountID a, CmAccountID b) => a.mValue == b.mValue;
        public static bool operator !=(CmAccountID a, CmAccountID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CmCountSheetID : IDbKey
    {
        public static readonly CmCountSheetID NotDefined = new CmCountSheetID();

        private readonly long mValue;

        public CmCountSheetID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CmCountSheetID FromValue(long value) => new CmCountSheetID(value);
        public static implicit operator long(CmCountSheetID key) => key.mValue;
        public static implicit operator int(CmCountSheetID key) => (int)key.mValue;
        public static implicit operator CmCountSheetID(long value) => new CmCountSheetID(value);
        public static bool operator ==(CmCountSheetID a, CmCountSheetID b) => a.mValue == b.mValue;
        public static bool operator !=(CmCountSheetID a, CmCountSheetID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CmCountsheetGroupID : IDbKey
    {
        public static readonly CmCountsheetGroupID NotDefined = new CmCountsheetGroupID();

        private readonly long mValue;

        public CmCountsheetGroupID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CmCountsheetGroupID FromValue(long value) => new CmCountsheetGroupID(value);
        public static implicit operator long(CmCountsheetGroupID key) => key.mValue;
        public static implicit operator int(CmCountsheetGroupID key) => (int)key.mValue;
        public static implicit operator CmCountsheetGroupID(long value) => new CmCountsheetGroupID(value);
        public static bool operator ==(CmCountsheetGroupID a, CmCountsheetGroupID b) => a.mValue == b.mValue;
        public static bool operator !=(CmCountsheetGroupID a, CmCountsheetGroupID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CmCountsheetPageID : IDbKey
    {
        public static readonly CmCountsheetPageID NotDefined = new CmCountsheetPageID();

        private readonly long mValue;

        public CmCountsheetPageID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CmCountsheetPageID FromValue(long value) => new CmCountsheetPageID(value);
        public static implicit operator long(CmCountsheetPageID key) => key.mValue;
        public static implicit operator int(CmCountsheetPageID key) => (int)key.mValue;
        public static implicit operator CmCountsheetPageID(long value) => new CmCountsheetPageID(value);
        public static bool operator ==(CmCountsheetPageID a, CmCountsheetPageID b) => a.mValue == b.mValue;
        public static bool operator !=(CmCountsheetPageID a, CmCountsheetPageID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CmItemID : IDbKey
    {
        public static readonly CmItemID NotDefined = new CmItemID();

        private readonly long mValue;

        public CmItemID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CmItemID FromValue(long value) => new CmItemID(value);
        public static implicit operator long(CmItemID key) => key.mValue;
        public static implicit operator int(CmItemID key) => (int)key.mValue;
        public static implicit operator CmItemID(long value) => new CmItemID(value);
        public static bool operator ==(CmItemID a, CmItemID b) => a.mValue == b.mValue;
        public static bool operator !=(CmItemID a, CmItemID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CmItemUnitID : IDbKey
    {
        public static readonly CmItemUnitID NotDefined = new CmItemUnitID();

        private readonly long mValue;

        public CmItemUnitID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CmItemUnitID FromValue(long value) => new CmItemUnitID(value);
        public static implicit operator long(CmItemUnitID key) => key.mValue;
        public static implicit operator int(CmItemUnitID key) => (int)key.mValue;
        public static implicit operator CmItemUnitID(long value) => new CmItemUnitID(value);
        public static bool operator ==(CmItemUnitID a, CmItemUnitID b) => a.mValue == b.mValue;
        public static bool operator !=(CmItemUnitID a, CmItemUnitID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CmReceptacleID : IDbKey
    {
        public static readonly CmReceptacleID NotDefined = new CmReceptacleID();

        private readonly long mValue;

        public CmReceptacleID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CmReceptacleID FromValue(long value) => new CmReceptacleID(value);
        public static implicit operator long(CmReceptacleID key) => key.mValue;
        public static implicit operator int(CmReceptacleID key) => (int)key.mValue;
        public static implicit operator CmReceptacleID(long value) => new CmReceptacleID(value);
        public static bool operator ==(CmReceptacleID a, CmReceptacleID b) => a.mValue == b.mValue;
        public static bool operator !=(CmReceptacleID a, CmReceptacleID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CmReceptacleTemplateID : IDbKey
    {
        public static readonly CmReceptacleTemplateID NotDefined = new CmReceptacleTemplateID();

        private readonly long mValue;

        public CmReceptacleTemplateID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CmReceptacleTemplateID FromValue(long value) => new CmReceptacleTemplateID(value);
        public static implicit operator long(CmReceptacleTemplateID key) => key.mValue;
        public static implicit operator int(CmReceptacleTemplateID key) => (int)key.mValue;
        public static implicit operator CmReceptacleTemplateID(long value) => new CmReceptacleTemplateID(value);
        public static bool operator ==(CmReceptacleTemplateID a, CmReceptacleTemplateID b) => a.mValue == b.mValue;
        public static bool operator !=(CmReceptacleTemplateID a, CmReceptacleTemplateID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CmVendorID : IDbKey
    {
        public static readonly CmVendorID NotDefined = new CmVendorID();

        private readonly long mValue;

        public CmVendorID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CmVendorID FromValue(long value) => new CmVendorID(value);
        public static implicit operator long(CmVendorID key) => key.mValue;
        public static implicit operator int(CmVendorID key) => (int)key.mValue;
        public static implicit operator CmVendorID(long value) => new CmVendorID(value);
        public static bool operator ==(CmVendorID a, CmVendorID b) => a.mValue == b.mValue;
        public static bool operator !=(CmVendorID a, CmVendorID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct ComboGroupDetailID : IDbKey
    {
        public static readonly ComboGroupDetailID NotDefined = new ComboGroupDetailID();

        private readonly long mValue;

        public ComboGroupDetailID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static ComboGroupDetailID FromValue(long value) => new ComboGroupDetailID(value);
        public static implicit operator long(ComboGroupDetailID key) => key.mValue;
        public static implicit operator int(ComboGroupDetailID key) => (int)key.mValue;
        public static implicit operator ComboGroupDetailID(long value) => new ComboGroupDetailID(value);
        public static bool operator ==(ComboGroupDetailID a, ComboGroupDetailID b) => a.mValue == b.mValue;
        public static bool operator !=(ComboGroupDetailID a, ComboGroupDetailID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct ComboSideID : IDbKey
    {
        public static readonly ComboSideID NotDefined = new ComboSideID();

        private readonly long mValue;

        public ComboSideID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static ComboSideID FromValue(long value) => new ComboSideID(value);
        public static implicit operator long(ComboSideID key) => key.mValue;
        public static implicit operator int(ComboSideID key) => (int)key.mValue;
        public static implicit operator ComboSideID(long value) => new ComboSideID(value);
        public static bool operator ==(ComboSideID a, ComboSideID b) => a.mValue == b.mValue;
        public static bool operator !=(ComboSideID a, ComboSideID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct ContentDataID : IDbKey
    {
        public static readonly ContentDataID NotDefined = new ContentDataID();

        private readonly long mValue;

        public ContentDataID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static ContentDataID FromValue(long value) => new ContentDataID(value);
        public static implicit operator long(ContentDataID key) => key.mValue;
        public static implicit operator int(ContentDataID key) => (int)key.mValue;
        public static implicit operator ContentDataID(long value) => new ContentDataID(value);
        public static bool operator ==(ContentDataID a, ContentDataID b) => a.mValue == b.mValue;
        public static bool operator !=(ContentDataID a, ContentDataID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CurrParamID : IDbKey
    {
        public static readonly CurrParamID NotDefined = new CurrParamID();

        private readonly long mValue;

        public CurrParamID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CurrParamID FromValue(long value) => new CurrParamID(value);
        public static implicit operator long(CurrParamID key) => key.mValue;
        public static implicit operator int(CurrParamID key) => (int)key.mValue;
        public static implicit operator CurrParamID(long value) => new CurrParamID(value);
        public static bool operator ==(CurrParamID a, CurrParamID b) => a.mValue == b.mValue;
        public static bool operator !=(CurrParamID a, CurrParamID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CurrencyID : IDbKey
    {
        public static readonly CurrencyID NotDefined = new CurrencyID();

        private readonly long mValue;

        public CurrencyID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static CurrencyID FromValue(long value) => new CurrencyID(value);
        public static implicit operator long(CurrencyID key) => key.mValue;
        public static implicit operator int(CurrencyID key) => (int)key.mValue;
        public static implicit operator CurrencyID(long value) => new CurrencyID(value);
        public static bool operator ==(CurrencyID a, CurrencyID b) => a.mValue == b.mValue;
        public static bool operator !=(CurrencyID a, CurrencyID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct DbTableID : IDbKey
    {
        public static readonly DbTableID NotDefined = new DbTableID();

        private readonly long mValue;

        public DbTableID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static DbTableID FromValue(long value) => new DbTableID(value);
        public static implicit operator long(DbTableID key) => key.mValue;
        public static implicit operator int(DbTableID key) => (int)key.mValue;
        public static implicit operator DbTableID(long value) => new DbTableID(value);
        public static bool operator ==(DbTableID a, DbTableID b) => a.mValue == b.mValue;
        public static bool operator !=(DbTableID a, DbTableID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct DiningTableID : IDbKey
    {
        public static readonly DiningTableID NotDefined = new DiningTableID();

        private readonly long mValue;

        public DiningTableID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static DiningTableID FromValue(long value) => new DiningTableID(value);
        public static implicit operator long(DiningTableID key) => key.mValue;
        public static implicit operator int(DiningTableID key) => (int)key.mValue;
        public static implicit operator DiningTableID(long value) => new DiningTableID(value);
        public static bool operator ==(DiningTableID a, DiningTableID b) => a.mValue == b.mValue;
        public static bool operator !=(DiningTableID a, DiningTableID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct DscntDtlID : IDbKey
    {
        public static readonly DscntDtlID NotDefined = new DscntDtlID();

        private readonly long mValue;

        public DscntDtlID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static DscntDtlID FromValue(long value) => new DscntDtlID(value);
        public static implicit operator long(DscntDtlID key) => key.mValue;
        public static implicit operator int(DscntDtlID key) => (int)key.mValue;
        public static implicit operator DscntDtlID(long value) => new DscntDtlID(value);
        public static bool operator ==(DscntDtlID a, DscntDtlID b) => a.mValue == b.mValue;
        public static bool operator !=(DscntDtlID a, DscntDtlID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct DscntID : IDbKey
    {
        public static readonly DscntID NotDefined = new DscntID();

        private readonly long mValue;

        public DscntID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static DscntID FromValue(long value) => new DscntID(value);
        public static implicit operator long(DscntID key) => key.mValue;
        public static implicit operator int(DscntID key) => (int)key.mValue;
        public static implicit operator DscntID(long value) => new DscntID(value);
        public static bool operator ==(DscntID a, DscntID b) => a.mValue == b.mValue;
        public static bool operator !=(DscntID a, DscntID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct DscntItmzrID : IDbKey
    {
        public static readonly DscntItmzrID NotDefined = new DscntItmzrID();

        private readonly long mValue;

        public DscntItmzrID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static DscntItmzrID FromValue(long value) => new DscntItmzrID(value);
        public static implicit operator long(DscntItmzrID key) => key.mValue;
        public static implicit operator int(DscntItmzrID key) => (int)key.mValue;
        public static implicit operator DscntItmzrID(long value) => new DscntItmzrID(value);
        public static bool operator ==(DscntItmzrID a, DscntItmzrID b) => a.mValue == b.mValue;
        public static bool operator !=(DscntItmzrID a, DscntItmzrID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct EmpClassID : IDbKey
    {
        public static readonly EmpClassID NotDefined = new EmpClassID();

        private readonly long mValue;

        public EmpClassID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static EmpClassID FromValue(long value) => new EmpClassID(value);
        public static implicit operator long(EmpClassID key) => key.mValue;
        public static implicit operator int(EmpClassID key) => (int)key.mValue;
        public static implicit operator EmpClassID(long value) => new EmpClassID(value);
        public static bool operator ==(EmpClassID a, EmpClassID b) => a.mValue == b.mValue;
        public static bool operator !=(EmpClassID a, EmpClassID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct EmployeeID : IDbKey
    {
        public static readonly EmployeeID NotDefined = new EmployeeID();

        private readonly long mValue;

        public EmployeeID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static EmployeeID FromValue(long value) => new EmployeeID(value);
        public static implicit operator long(EmployeeID key) => key.mValue;
        public static implicit operator int(EmployeeID key) => (int)key.mValue;
        public static implicit operator EmployeeID(long value) => new EmployeeID(value);
        public static bool operator ==(EmployeeID a, EmployeeID b) => a.mValue == b.mValue;
        public static bool operator !=(EmployeeID a, EmployeeID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct EmployeeInstanceID : IDbKey
    {
        public static readonly EmployeeInstanceID NotDefined = new EmployeeInstanceID();

        private readonly long mValue;

        public EmployeeInstanceID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static EmployeeInstanceID FromValue(long value) => new EmployeeInstanceID(value);
        public static implicit operator long(EmployeeInstanceID key) => key.mValue;
        public static implicit operator int(EmployeeInstanceID key) => (int)key.mValue;
        public static implicit operator EmployeeInstanceID(long value) => new EmployeeInstanceID(value);
        public static bool operator ==(EmployeeInstanceID a, EmployeeInstanceID b) => a.mValue == b.mValue;
        public static bool operator !=(EmployeeInstanceID a, EmployeeInstanceID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct GroupEventAreaID : IDbKey
    {
        public static readonly GroupEventAreaID NotDefined = new GroupEventAreaID();

        private readonly long mValue;

        public GroupEventAreaID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static GroupEventAreaID FromValue(long value) => new GroupEventAreaID(value);
        public static implicit operator long(GroupEventAreaID key) => key.mValue;
        public static implicit operator int(GroupEventAreaID key) => (int)key.mValue;
        public static implicit operator GroupEventAreaID(long value) => new GroupEventAreaID(value);
        public static bool operator ==(GroupEventAreaID a, GroupEventAreaID b) => a.mValue == b.mValue;
        public static bool operator !=(GroupEventAreaID a, GroupEventAreaID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct GroupEventDefDtlID : IDbKey
    {
        public static readonly GroupEventDefDtlID NotDefined = new GroupEventDefDtlID();

        private readonly long mValue;

        public GroupEventDefDtlID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static GroupEventDefDtlID FromValue(long value) => new GroupEventDefDtlID(value);
        public static implicit operator long(GroupEventDefDtlID key) => key.mValue;
        public static implicit operator int(GroupEventDefDtlID key) => (int)key.mValue;
        public static implicit operator GroupEventDefDtlID(long value) => new GroupEventDefDtlID(value);
        public static bool operator ==(GroupEventDefDtlID a, GroupEventDefDtlID b) => a.mValue == b.mValue;
        public static bool operator !=(GroupEventDefDtlID a, GroupEventDefDtlID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct GroupEventDefID : IDbKey
    {
        public static readonly GroupEventDefID NotDefined = new GroupEventDefID();

        private readonly long mValue;

        public GroupEventDefID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static GroupEventDefID FromValue(long value) => new GroupEventDefID(value);
        public static implicit operator long(GroupEventDefID key) => key.mValue;
        public static implicit operator int(GroupEventDefID key) => (int)key.mValue;
        public static implicit operator GroupEventDefID(long value) => new GroupEventDefID(value);
        public static bool operator ==(GroupEventDefID a, GroupEventDefID b) => a.mValue == b.mValue;
        public static bool operator !=(GroupEventDefID a, GroupEventDefID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct GroupEventSubTypeID : IDbKey
    {
        public static readonly GroupEventSubTypeID NotDefined = new GroupEventSubTypeID();

        private readonly long mValue;

        public GroupEventSubTypeID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static GroupEventSubTypeID FromValue(long value) => new GroupEventSubTypeID(value);
        public static implicit operator long(GroupEventSubTypeID key) => key.mValue;
        public static implicit operator int(GroupEventSubTypeID key) => (int)key.mValue;
        public static implicit operator GroupEventSubTypeID(long value) => new GroupEventSubTypeID(value);
        public static bool operator ==(GroupEventSubTypeID a, GroupEventSubTypeID b) => a.mValue == b.mValue;
        public static bool operator !=(GroupEventSubTypeID a, GroupEventSubTypeID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct GroupEventTypeID : IDbKey
    {
        public static readonly GroupEventTypeID NotDefined = new GroupEventTypeID();

        private readonly long mValue;

        public GroupEventTypeID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static GroupEventTypeID FromValue(long value) => new GroupEventTypeID(value);
        public static implicit operator long(GroupEventTypeID key) => key.mValue;
        public static implicit operator int(GroupEventTypeID key) => (int)key.mValue;
        public static implicit operator GroupEventTypeID(long value) => new GroupEventTypeID(value);
        public static bool operator ==(GroupEventTypeID a, GroupEventTypeID b) => a.mValue == b.mValue;
        public static bool operator !=(GroupEventTypeID a, GroupEventTypeID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct GuestInfoDtlID : IDbKey
    {
        public static readonly GuestInfoDtlID NotDefined = new GuestInfoDtlID();

        private readonly long mValue;

        public GuestInfoDtlID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static GuestInfoDtlID FromValue(long value) => new GuestInfoDtlID(value);
        public static implicit operator long(GuestInfoDtlID key) => key.mValue;
        public static implicit operator int(GuestInfoDtlID key) => (int)key.mValue;
        public static implicit operator GuestInfoDtlID(long value) => new GuestInfoDtlID(value);
        public static bool operator ==(GuestInfoDtlID a, GuestInfoDtlID b) => a.mValue == b.mValue;
        public static bool operator !=(GuestInfoDtlID a, GuestInfoDtlID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct GuestInfoID : IDbKey
    {
        public static readonly GuestInfoID NotDefined = new GuestInfoID();

        private readonly long mValue;

        public GuestInfoID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static GuestInfoID FromValue(long value) => new GuestInfoID(value);
        public static implicit operator long(GuestInfoID key) => key.mValue;
        public static implicit operator int(GuestInfoID key) => (int)key.mValue;
        public static implicit operator GuestInfoID(long value) => new GuestInfoID(value);
        public static bool operator ==(GuestInfoID a, GuestInfoID b) => a.mValue == b.mValue;
        public static bool operator !=(GuestInfoID a, GuestInfoID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct HierStrucID : IDbKey
    {
        public static readonly HierStrucID NotDefined = new HierStrucID();

        private readonly long mValue;

        public HierStrucID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static HierStrucID FromValue(long value) => new HierStrucID(value);
        public static implicit operator long(HierStrucID key) => key.mValue;
        public static implicit operator int(HierStrucID key) => (int)key.mValue;
        public static implicit operator HierStrucID(long value) => new HierStrucID(value);
        public static bool operator ==(HierStrucID a, HierStrucID b) => a.mValue == b.mValue;
        public static bool operator !=(HierStrucID a, HierStrucID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct ID : IDbKey
    {
        public static readonly ID NotDefined = new ID();

        private readonly long mValue;

        public ID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static ID FromValue(long value) => new ID(value);
        public static implicit operator long(ID key) => key.mValue;
        public static implicit operator int(ID key) => (int)key.mValue;
        public static implicit operator ID(long value) => new ID(value);
        public static bool operator ==(ID a, ID b) => a.mValue == b.mValue;
        public static bool operator !=(ID a, ID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct InterfaceID : IDbKey
    {
        public static readonly InterfaceID NotDefined = new InterfaceID();

        private readonly long mValue;

        public InterfaceID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static InterfaceID FromValue(long value) => new InterfaceID(value);
        public static implicit operator long(InterfaceID key) => key.mValue;
        public static implicit operator int(InterfaceID key) => (int)key.mValue;
        public static implicit operator InterfaceID(long value) => new InterfaceID(value);
        public static bool operator ==(InterfaceID a, InterfaceID b) => a.mValue == b.mValue;
        public static bool operator !=(InterfaceID a, InterfaceID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct KdsControllerID : IDbKey
    {
        public static readonly KdsControllerID NotDefined = new KdsControllerID();

        private readonly long mValue;

        public KdsControllerID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static KdsControllerID FromValue(long value) => new KdsControllerID(value);
        public static implicit operator long(KdsControllerID key) => key.mValue;
        public static implicit operator int(KdsControllerID key) => (int)key.mValue;
        public static implicit operator KdsControllerID(long value) => new KdsControllerID(value);
        public static bool operator ==(KdsControllerID a, KdsControllerID b) => a.mValue == b.mValue;
        public static bool operator !=(KdsControllerID a, KdsControllerID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct KdsThemeID : IDbKey
    {
        public static readonly KdsThemeID NotDefined = new KdsThemeID();

        private readonly long mValue;

        public KdsThemeID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static KdsThemeID FromValue(long value) => new KdsThemeID(value);
        public static implicit operator long(KdsThemeID key) => key.mValue;
        public static implicit operator int(KdsThemeID key) => (int)key.mValue;
        public static implicit operator KdsThemeID(long value) => new KdsThemeID(value);
        public static bool operator ==(KdsThemeID a, KdsThemeID b) => a.mValue == b.mValue;
        public static bool operator !=(KdsThemeID a, KdsThemeID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct KdsThemePeriodID : IDbKey
    {
        public static readonly KdsThemePeriodID NotDefined = new KdsThemePeriodID();

        private readonly long mValue;

        public KdsThemePeriodID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static KdsThemePeriodID FromValue(long value) => new KdsThemePeriodID(value);
        public static implicit operator long(KdsThemePeriodID key) => key.mValue;
        public static implicit operator int(KdsThemePeriodID key) => (int)key.mValue;
        public static implicit operator KdsThemePeriodID(long value) => new KdsThemePeriodID(value);
        public static bool operator ==(KdsThemePeriodID a, KdsThemePeriodID b) => a.mValue == b.mValue;
        public static bool operator !=(KdsThemePeriodID a, KdsThemePeriodID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct LangID : IDbKey
    {
        public static readonly LangID NotDefined = new LangID();

        private readonly long mValue;

        public LangID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static LangID FromValue(long value) => new LangID(value);
        public static implicit operator long(LangID key) => key.mValue;
        public static implicit operator int(LangID key) => (int)key.mValue;
        public static implicit operator LangID(long value) => new LangID(value);
        public static bool operator ==(LangID a, LangID b) => a.mValue == b.mValue;
        public static bool operator !=(LangID a, LangID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct LocaleInfoID : IDbKey
    {
        public static readonly LocaleInfoID NotDefined = new LocaleInfoID();

        private readonly long mValue;

        public LocaleInfoID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static LocaleInfoID FromValue(long value) => new LocaleInfoID(value);
        public static implicit operator long(LocaleInfoID key) => key.mValue;
        public static implicit operator int(LocaleInfoID key) => (int)key.mValue;
        public static implicit operator LocaleInfoID(long value) => new LocaleInfoID(value);
        public static bool operator ==(LocaleInfoID a, LocaleInfoID b) => a.mValue == b.mValue;
        public static bool operator !=(LocaleInfoID a, LocaleInfoID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct LoyaltyConfigID : IDbKey
    {
        public static readonly LoyaltyConfigID NotDefined = new LoyaltyConfigID();

        private readonly long mValue;

        public LoyaltyConfigID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static LoyaltyConfigID FromValue(long value) => new LoyaltyConfigID(value);
        public static implicit operator long(LoyaltyConfigID key) => key.mValue;
        public static implicit operator int(LoyaltyConfigID key) => (int)key.mValue;
        public static implicit operator LoyaltyConfigID(long value) => new LoyaltyConfigID(value);
        public static bool operator ==(LoyaltyConfigID a, LoyaltyConfigID b) => a.mValue == b.mValue;
        public static bool operator !=(LoyaltyConfigID a, LoyaltyConfigID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct MainMenuLvlID : IDbKey
    {
        public static readonly MainMenuLvlID NotDefined = new MainMenuLvlID();

        private readonly long mValue;

        public MainMenuLvlID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static MainMenuLvlID FromValue(long value) => new MainMenuLvlID(value);
        public static implicit operator long(MainMenuLvlID key) => key.mValue;
        public static implicit operator int(MainMenuLvlID key) => (int)key.mValue;
        public static implicit operator MainMenuLvlID(long value) => new MainMenuLvlID(value);
        public static bool operator ==(MainMenuLvlID a, MainMenuLvlID b) => a.mValue == b.mValue;
        public static bool operator !=(MainMenuLvlID a, MainMenuLvlID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct MenuItemClassID : IDbKey
    {
        public static readonly MenuItemClassID NotDefined = new MenuItemClassID();

        private readonly long mValue;

        public MenuItemClassID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static MenuItemClassID FromValue(long value) => new MenuItemClassID(value);
        public static implicit operator long(MenuItemClassID key) => key.mValue;
        public static implicit operator int(MenuItemClassID key) => (int)key.mValue;
        public static implicit operator MenuItemClassID(long value) => new MenuItemClassID(value);
        public static bool operator ==(MenuItemClassID a, MenuItemClassID b) => a.mValue == b.mValue;
        public static bool operator !=(MenuItemClassID a, MenuItemClassID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct MenuItemDefID : IDbKey
    {
        public static readonly MenuItemDefID NotDefined = new MenuItemDefID();

        private readonly long mValue;

        public MenuItemDefID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static MenuItemDefID FromValue(long value) => new MenuItemDefID(value);
        public static implicit operator long(MenuItemDefID key) => key.mValue;
        public static implicit operator int(MenuItemDefID key) => (int)key.mValue;
        public static implicit operator MenuItemDefID(long value) => new MenuItemDefID(value);
        public static bool operator ==(MenuItemDefID a, MenuItemDefID b) => a.mValue == b.mValue;
        public static bool operator !=(MenuItemDefID a, MenuItemDefID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct MenuItemMasterID : IDbKey
    {
        public static readonly MenuItemMasterID NotDefined = new MenuItemMasterID();

        private readonly long mValue;

        public MenuItemMasterID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static MenuItemMasterID FromValue(long value) => new MenuItemMasterID(value);
        public static implicit operator long(MenuItemMasterID key) => key.mValue;
        public static implicit operator int(MenuItemMasterID key) => (int)key.mValue;
        public static implicit operator MenuItemMasterID(long value) => new MenuItemMasterID(value);
        public static bool operator ==(MenuItemMasterID a, MenuItemMasterID b) => a.mValue == b.mValue;
        public static bool operator !=(MenuItemMasterID a, MenuItemMasterID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct MenuItemPriceID : IDbKey
    {
        public static readonly MenuItemPriceID NotDefined = new MenuItemPriceID();

        private readonly long mValue;

        public MenuItemPriceID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static MenuItemPriceID FromValue(long value) => new MenuItemPriceID(value);
        public static implicit operator long(MenuItemPriceID key) => key.mValue;
        public static implicit operator int(MenuItemPriceID key) => (int)key.mValue;
        public static implicit operator MenuItemPriceID(long value) => new MenuItemPriceID(value);
        public static bool operator ==(MenuItemPriceID a, MenuItemPriceID b) => a.mValue == b.mValue;
        public static bool operator !=(MenuItemPriceID a, MenuItemPriceID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct MenuLevelID : IDbKey
    {
        public static readonly MenuLevelID NotDefined = new MenuLevelID();

        private readonly long mValue;

        public MenuLevelID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static MenuLevelID FromValue(long value) => new MenuLevelID(value);
        public static implicit operator long(MenuLevelID key) => key.mValue;
        public static implicit operator int(MenuLevelID key) => (int)key.mValue;
        public static implicit operator MenuLevelID(long value) => new MenuLevelID(value);
        public static bool operator ==(MenuLevelID a, MenuLevelID b) => a.mValue == b.mValue;
        public static bool operator !=(MenuLevelID a, MenuLevelID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct OperatorID : IDbKey
    {
        public static readonly OperatorID NotDefined = new OperatorID();

        private readonly long mValue;

        public OperatorID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static OperatorID FromValue(long value) => new OperatorID(value);
        public static implicit operator long(OperatorID key) => key.mValue;
        public static implicit operator int(OperatorID key) => (int)key.mValue;
        public static implicit operator OperatorID(long value) => new OperatorID(value);
        public static bool operator ==(OperatorID a, OperatorID b) => a.mValue == b.mValue;
        public static bool operator !=(OperatorID a, OperatorID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct OrdTypeID : IDbKey
    {
        public static readonly OrdTypeID NotDefined = new OrdTypeID();

        private readonly long mValue;

        public OrdTypeID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static OrdTypeID FromValue(long value) => new OrdTypeID(value);
        public static implicit operator long(OrdTypeID key) => key.mValue;
        public static implicit operator int(OrdTypeID key) => (int)key.mValue;
        public static implicit operator OrdTypeID(long value) => new OrdTypeID(value);
        public static bool operator ==(OrdTypeID a, OrdTypeID b) => a.mValue == b.mValue;
        public static bool operator !=(OrdTypeID a, OrdTypeID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct OrderDeviceID : IDbKey
    {
        public static readonly OrderDeviceID NotDefined = new OrderDeviceID();

        private readonly long mValue;

        public OrderDeviceID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static OrderDeviceID FromValue(long value) => new OrderDeviceID(value);
        public static implicit operator long(OrderDeviceID key) => key.mValue;
        public static implicit operator int(OrderDeviceID key) => (int)key.mValue;
        public static implicit operator OrderDeviceID(long value) => new OrderDeviceID(value);
        public static bool operator ==(OrderDeviceID a, OrderDeviceID b) => a.mValue == b.mValue;
        public static bool operator !=(OrderDeviceID a, OrderDeviceID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct PageID : IDbKey
    {
        public static readonly PageID NotDefined = new PageID();

        private readonly long mValue;

        public PageID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static PageID FromValue(long value) => new PageID(value);
        public static implicit operator long(PageID key) => key.mValue;
        public static implicit operator int(PageID key) => (int)key.mValue;
        public static implicit operator PageID(long value) => new PageID(value);
        public static bool operator ==(PageID a, PageID b) => a.mValue == b.mValue;
        public static bool operator !=(PageID a, PageID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct PrinterID : IDbKey
    {
        public static readonly PrinterID NotDefined = new PrinterID();

        private readonly long mValue;

        public PrinterID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static PrinterID FromValue(long value) => new PrinterID(value);
        public static implicit operator long(PrinterID key) => key.mValue;
        public static implicit operator int(PrinterID key) => (int)key.mValue;
        public static implicit operator PrinterID(long value) => new PrinterID(value);
        public static bool operator ==(PrinterID a, PrinterID b) => a.mValue == b.mValue;
        public static bool operator !=(PrinterID a, PrinterID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct RevCtrID : IDbKey
    {
        public static readonly RevCtrID NotDefined = new RevCtrID();

        private readonly long mValue;

        public RevCtrID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static RevCtrID FromValue(long value) => new RevCtrID(value);
        public static implicit operator long(RevCtrID key) => key.mValue;
        public static implicit operator int(RevCtrID key) => (int)key.mValue;
        public static implicit operator RevCtrID(long value) => new RevCtrID(value);
        public static bool operator ==(RevCtrID a, RevCtrID b) => a.mValue == b.mValue;
        public static bool operator !=(RevCtrID a, RevCtrID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct RoutingGroupID : IDbKey
    {
        public static readonly RoutingGroupID NotDefined = new RoutingGroupID();

        private readonly long mValue;

        public RoutingGroupID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static RoutingGroupID FromValue(long value) => new RoutingGroupID(value);
        public static implicit operator long(RoutingGroupID key) => key.mValue;
        public static implicit operator int(RoutingGroupID key) => (int)key.mValue;
        public static implicit operator RoutingGroupID(long value) => new RoutingGroupID(value);
        public static bool operator ==(RoutingGroupID a, RoutingGroupID b) => a.mValue == b.mValue;
        public static bool operator !=(RoutingGroupID a, RoutingGroupID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct SectionID : IDbKey
    {
        public static readonly SectionID NotDefined = new SectionID();

        private readonly long mValue;

        public SectionID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static SectionID FromValue(long value) => new SectionID(value);
        public static implicit operator long(SectionID key) => key.mValue;
        public static implicit operator int(SectionID key) => (int)key.mValue;
        public static implicit operator SectionID(long value) => new SectionID(value);
        public static bool operator ==(SectionID a, SectionID b) => a.mValue == b.mValue;
        public static bool operator !=(SectionID a, SectionID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct ServiceHostID : IDbKey
    {
        public static readonly ServiceHostID NotDefined = new ServiceHostID();

        private readonly long mValue;

        public ServiceHostID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static ServiceHostID FromValue(long value) => new ServiceHostID(value);
        public static implicit operator long(ServiceHostID key) => key.mValue;
        public static implicit operator int(ServiceHostID key) => (int)key.mValue;
        public static implicit operator ServiceHostID(long value) => new ServiceHostID(value);
        public static bool operator ==(ServiceHostID a, ServiceHostID b) => a.mValue == b.mValue;
        public static bool operator !=(ServiceHostID a, ServiceHostID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct ServiceID : IDbKey
    {
        public static readonly ServiceID NotDefined = new ServiceID();

        private readonly long mValue;

        public ServiceID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static ServiceID FromValue(long value) => new ServiceID(value);
        public static implicit operator long(ServiceID key) => key.mValue;
        public static implicit operator int(ServiceID key) => (int)key.mValue;
        public static implicit operator ServiceID(long value) => new ServiceID(value);
        public static bool operator ==(ServiceID a, ServiceID b) => a.mValue == b.mValue;
        public static bool operator !=(ServiceID a, ServiceID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct ServingPeriodID : IDbKey
    {
        public static readonly ServingPeriodID NotDefined = new ServingPeriodID();

        private readonly long mValue;

        public ServingPeriodID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static ServingPeriodID FromValue(long value) => new ServingPeriodID(value);
        public static implicit operator long(ServingPeriodID key) => key.mValue;
        public static implicit operator int(ServingPeriodID key) => (int)key.mValue;
        public static implicit operator ServingPeriodID(long value) => new ServingPeriodID(value);
        public static bool operator ==(ServingPeriodID a, ServingPeriodID b) => a.mValue == b.mValue;
        public static bool operator !=(ServingPeriodID a, ServingPeriodID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct SubMenuLvlID : IDbKey
    {
        public static readonly SubMenuLvlID NotDefined = new SubMenuLvlID();

        private readonly long mValue;

        public SubMenuLvlID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static SubMenuLvlID FromValue(long value) => new SubMenuLvlID(value);
        public static implicit operator long(SubMenuLvlID key) => key.mValue;
        public static implicit operator int(SubMenuLvlID key) => (int)key.mValue;
        public static implicit operator SubMenuLvlID(long value) => new SubMenuLvlID(value);
        public static bool operator ==(SubMenuLvlID a, SubMenuLvlID b) => a.mValue == b.mValue;
        public static bool operator !=(SubMenuLvlID a, SubMenuLvlID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct SvcChgDtlID : IDbKey
    {
        public static readonly SvcChgDtlID NotDefined = new SvcChgDtlID();

        private readonly long mValue;

        public SvcChgDtlID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static SvcChgDtlID FromValue(long value) => new SvcChgDtlID(value);
        public static implicit operator long(SvcChgDtlID key) => key.mValue;
        public static implicit operator int(SvcChgDtlID key) => (int)key.mValue;
        public static implicit operator SvcChgDtlID(long value) => new SvcChgDtlID(value);
        public static bool operator ==(SvcChgDtlID a, SvcChgDtlID b) => a.mValue == b.mValue;
        public static bool operator !=(SvcChgDtlID a, SvcChgDtlID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct SvcChgItmzrID : IDbKey
    {
        public static readonly SvcChgItmzrID NotDefined = new SvcChgItmzrID();

        private readonly long mValue;

        public SvcChgItmzrID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static SvcChgItmzrID FromValue(long value) => new SvcChgItmzrID(value);
        public static implicit operator long(SvcChgItmzrID key) => key.mValue;
        public static implicit operator int(SvcChgItmzrID key) => (int)key.mValue;
        public static implicit operator SvcChgItmzrID(long value) => new SvcChgItmzrID(value);
        public static bool operator ==(SvcChgItmzrID a, SvcChgItmzrID b) => a.mValue == b.mValue;
        public static bool operator !=(SvcChgItmzrID a, SvcChgItmzrID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct TeamDtlID : IDbKey
    {
        public static readonly TeamDtlID NotDefined = new TeamDtlID();

        private readonly long mValue;

        public TeamDtlID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static TeamDtlID FromValue(long value) => new TeamDtlID(value);
        public static implicit operator long(TeamDtlID key) => key.mValue;
        public static implicit operator int(TeamDtlID key) => (int)key.mValue;
        public static implicit operator TeamDtlID(long value) => new TeamDtlID(value);
        public static bool operator ==(TeamDtlID a, TeamDtlID b) => a.mValue == b.mValue;
        public static bool operator !=(TeamDtlID a, TeamDtlID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct TemplateID : IDbKey
    {
        public static readonly TemplateID NotDefined = new TemplateID();

        private readonly long mValue;

        public TemplateID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static TemplateID FromValue(long value) => new TemplateID(value);
        public static implicit operator long(TemplateID key) => key.mValue;
        public static implicit operator int(TemplateID key) => (int)key.mValue;
        public static implicit operator TemplateID(long value) => new TemplateID(value);
        public static bool operator ==(TemplateID a, TemplateID b) => a.mValue == b.mValue;
        public static bool operator !=(TemplateID a, TemplateID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct TendMedDtlID : IDbKey
    {
        public static readonly TendMedDtlID NotDefined = new TendMedDtlID();

        private readonly long mValue;

        public TendMedDtlID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static TendMedDtlID FromValue(long value) => new TendMedDtlID(value);
        public static implicit operator long(TendMedDtlID key) => key.mValue;
        public static implicit operator int(TendMedDtlID key) => (int)key.mValue;
        public static implicit operator TendMedDtlID(long value) => new TendMedDtlID(value);
        public static bool operator ==(TendMedDtlID a, TendMedDtlID b) => a.mValue == b.mValue;
        public static bool operator !=(TendMedDtlID a, TendMedDtlID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct TendMedID : IDbKey
    {
        public static readonly TendMedID NotDefined = new TendMedID();

        private readonly long mValue;

        public TendMedID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static TendMedID FromValue(long value) => new TendMedID(value);
        public static implicit operator long(TendMedID key) => key.mValue;
        public static implicit operator int(TendMedID key) => (int)key.mValue;
        public static implicit operator TendMedID(long value) => new TendMedID(value);
        public static bool operator ==(TendMedID a, TendMedID b) => a.mValue == b.mValue;
        public static bool operator !=(TendMedID a, TendMedID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct TextDtlID : IDbKey
    {
        public static readonly TextDtlID NotDefined = new TextDtlID();

        private readonly long mValue;

        public TextDtlID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static TextDtlID FromValue(long value) => new TextDtlID(value);
        public static implicit operator long(TextDtlID key) => key.mValue;
        public static implicit operator int(TextDtlID key) => (int)key.mValue;
        public static implicit operator TextDtlID(long value) => new TextDtlID(value);
        public static bool operator ==(TextDtlID a, TextDtlID b) => a.mValue == b.mValue;
        public static bool operator !=(TextDtlID a, TextDtlID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct TillDetailID : IDbKey
    {
        public static readonly TillDetailID NotDefined = new TillDetailID();

        private readonly long mValue;

        public TillDetailID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static TillDetailID FromValue(long value) => new TillDetailID(value);
        public static implicit operator long(TillDetailID key) => key.mValue;
        public static implicit operator int(TillDetailID key) => (int)key.mValue;
        public static implicit operator TillDetailID(long value) => new TillDetailID(value);
        public static bool operator ==(TillDetailID a, TillDetailID b) => a.mValue == b.mValue;
        public static bool operator !=(TillDetailID a, TillDetailID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct VoidReasonID : IDbKey
    {
        public static readonly VoidReasonID NotDefined = new VoidReasonID();

        private readonly long mValue;

        public VoidReasonID(long value) { mValue = value; }

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static VoidReasonID FromValue(long value) => new VoidReasonID(value);
        public static implicit operator long(VoidReasonID key) => key.mValue;
        public static implicit operator int(VoidReasonID key) => (int)key.mValue;
        public static implicit operator VoidReasonID(long value) => new VoidReasonID(value);
        public static bool operator ==(VoidReasonID a, VoidReasonID b) => a.mValue == b.mValue;
        public static bool operator !=(VoidReasonID a, VoidReasonID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct WkstnRoutingGroupID : IDbKey
    {
        public static readonly WkstnRoutingGroupID NotDefined = new WkstnRoutingGroupID();

        private readonly long mValue;

        public WkstnRoutingGroupID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static WkstnRoutingGroupID FromValue(long value) => new WkstnRoutingGroupID(value);
        public static implicit operator long(WkstnRoutingGroupID key) => key.mValue;
        public static implicit operator int(WkstnRoutingGroupID key) => (int)key.mValue;
        public static implicit operator WkstnRoutingGroupID(long value) => new WkstnRoutingGroupID(value);
        public static bool operator ==(WkstnRoutingGroupID a, WkstnRoutingGroupID b) => a.mValue == b.mValue;
        public static bool operator !=(WkstnRoutingGroupID a, WkstnRoutingGroupID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct WorkstationID : IDbKey
    {
        public static readonly WorkstationID NotDefined = new WorkstationID();

        private readonly long mValue;

        public WorkstationID(long value) { mValue = value; }

        public int Value => (int)mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static WorkstationID FromValue(long value) => new WorkstationID(value);
        public static implicit operator long(WorkstationID key) => key.mValue;
        public static implicit operator int(WorkstationID key) => (int)key.mValue;
        public static implicit operator WorkstationID(long value) => new WorkstationID(value);
        public static bool operator ==(WorkstationID a, WorkstationID b) => a.mValue == b.mValue;
        public static bool operator !=(WorkstationID a, WorkstationID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

    public enum ComboAlgorithm
    {
        ComboAlgorithmFirstFound,
        ComboAlgorithmSortByCheapest,
        USA_NRA,
    }

    public partial class CurrencyDataEventArgs
    {
        public decimal Amount { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.StoredValueItemData Data { get; set; } = new global::Elmetor.PosCore.DataStore.DbRecords.StoredValueItemData();
    }

    public partial class EmployeeData
    {
        public EmployeeData() { }
        public string CheckName { get; set; }
        public long CheckNameID { get; set; }
        public bool DontNotify { get; set; }
        public object EMCPreferences { get; set; }
        public int EmpLevel { get; set; }
        public object EmplGroup { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID EmployeeID { get; set; }
        public string FirstName { get; set; }
        public long FirstNameID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID HierStrucID { get; set; }
        public int IdNumber { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LangID LangID { get; set; }
        public string LastName { get; set; }
        public long LastNameID { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LocaleInfoID LocaleInfoID { get; set; }
        public bool Locked { get; set; }
        public int NewIdNumber { get; set; }
        public object NewPIN { get; set; }
        public object NumFailedLogins { get; set; }
        public int ObjectNumber { get; set; }
        public int OldIdNumber { get; set; }
        public object OldPIN { get; set; }
        public object PIN { get; set; }
        public bool PasswordChanged { get; set; }
        public long PayrollID { get; set; }
        public long PcFuncID { get; set; }
        public string Username { get; set; }
        public global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID WorkstationID { get; set; }
    }

    /// <summary>
    /// The group events (banquets, stadium events) of this workstation: the event definitions it knows, which of them
    /// have started and ended, and which one each employee works on.
    /// </summary>
    public static partial class GroupEventHelper
    {
        private static readonly List<global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef> sEvents = new List<global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef>();
        private static readonly Dictionary<string, long> sEmployeeEvents = new Dictionary<string, long>();

        public const int StatusNotStarted = 0;
        public const int StatusStarted = 1;
        public const int StatusEnded = 2;

        /// <summary>The event definitions known here (the sample data and those posted).</summary>
        public static List<global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef> Events
        {
            get { return sEvents; }
        }

        private static bool sConfiguredLoaded;

        /// <summary>
        /// Takes in once the event definitions of the configuration (the data store's DbGroupEventDef records, with the
        /// area of their first detail), not started.
        /// </summary>
        private static void LoadConfigured()
        {
            global::Elmetor.PosCore.DataStore.DataStoreClient store = global::Elmetor.PosCore.DataStore.DataStoreClient.Current;
            if (sConfiguredLoaded || store == null)
            {
                return;
            }
            sConfiguredLoaded = true;
            if (File.Exists(EventsFile))
            {
                sEvents.AddRange(JsonConvert.DeserializeObject<List<global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef>>(File.ReadAllText(EventsFile))
                    .Where(kept => !sEvents.Any(e => e.GroupEventDefID.Value == kept.GroupEventDefID.Value)));
            }
            foreach (global::Elmetor.PosCore.DataStore.DbRecords.DbGroupEventDef rec in store.Table<global::Elmetor.PosCore.DataStore.DbRecords.DbGroupEventDef>())
            {
                if (sEvents.Any(e => e.GroupEventDefID.Value == rec.GroupEventDefID.Value))
                {
                    continue;
                }
                global::Elmetor.PosCore.DataStore.DbRecords.DbGroupEventDefDtl detail = store.Table<global::Elmetor.PosCore.DataStore.DbRecords.DbGroupEventDefDtl>()
                    .FirstOrDefault(d => d.GroupEventDefID.Value == rec.GroupEventDefID.Value);
                global::Elmetor.PosCore.DataStore.DbRecords.DbGroupEventArea area = detail == null ? null : store.Table<global::Elmetor.PosCore.DataStore.DbRecords.DbGroupEventArea>()
                    .FirstOrDefault(a => a.GroupEventAreaID.Value == detail.GroupEventAreaID.Value);
                sEvents.Add(new global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef
                {
                    GroupEventDefID = rec.GroupEventDefID,
                    ObjectNumber = rec.ObjectNumber,
                    Name = rec.Name == null ? string.Empty : rec.Name.GetText(),
                    EventShortCode = rec.EventCode,
                    StartDateTime = rec.StartDateTime,
                    EndDateTime = rec.EndDateTime,
                    RvcDefDtlID = detail == null ? 0 : (int)detail.GroupEventDefDtlID.Value,
                    GroupEventAreaObjNum = area == null ? 0 : area.ObjectNumber,
                    Status = StatusNotStarted,
                });
            }
        }

        /// <summary>The events with their status are kept in the workstation's database, which outlives a start: Output/GroupEvents.json.</summary>
        private static string EventsFile
        {
            get { return Path.Combine(global::Elmetor.TotalsPosting.CheckAndPostingService.OutputFolder, "GroupEvents.json"); }
        }

        private static void SaveEvents()
        {
            lock (sEvents)
            {
                File.WriteAllText(EventsFile, JsonConvert.SerializeObject(sEvents, Formatting.Indented));
            }
        }

        private static List<global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef> Select(Func<global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef, bool> filter)
        {
            lock (sEvents)
            {
                LoadConfigured();
                return sEvents.Where(filter).ToList();
            }
        }

        private static global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef Find(long groupEventDefId)
        {
            lock (sEvents)
            {
                LoadConfigured();
                return sEvents.FirstOrDefault(e => e.GroupEventDefID.Value == groupEventDefId);
            }
        }

        public static global::Elmetor.EGatewayHandlerCommon.CGwErrorCode GetAutoTriggerEvents(long propHierStrucId, long rvcId, global::Elmetor.GroupEventHandler.GroupEventHandler handler, int tzIndex, out List<global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef> triggerList)
        {
            DateTime now = DateTime.Now;
            triggerList = Select(e => (e.StartAutoTrigger && e.Status == StatusNotStarted && e.StartDateTime <= now)
                || (e.EndAutoTrigger && e.Status == StatusStarted && e.EndDateTime <= now));
            return global::Elmetor.EGatewayHandlerCommon.CGwErrorCode.OK;
        }

        public static global::Elmetor.EGatewayHandlerCommon.CGwErrorCode GetEndableEvents(long propHierStrucId, long rvcId, int langId, global::Elmetor.GroupEventHandler.GroupEventHandler handler, int tzIndex, out List<global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef> eventList)
        {
            eventList = Select(e => e.Status == StatusStarted);
            return global::Elmetor.EGatewayHandlerCommon.CGwErrorCode.OK;
        }

        public static global::Elmetor.EGatewayHandlerCommon.CGwErrorCode GetEventAreaSelection(long propHierStrucId, bool forStart, global::Elmetor.GroupEventHandler.GroupEventHandler handler, out long eventAreaObjNum, out bool selectionRequired)
        {
            List<int> areas = Select(e => e.Status != StatusEnded).Select(e => e.GroupEventAreaObjNum).Distinct().ToList();
            eventAreaObjNum = areas.Count == 1 ? areas[0] : 0;
            selectionRequired = areas.Count > 1;
            return global::Elmetor.EGatewayHandlerCommon.CGwErrorCode.OK;
        }

        public static global::Elmetor.EGatewayHandlerCommon.CGwErrorCode GetSelectableEvents(long propHierStrucId, long rvcId, int langId, bool includeEnded, DateTime businessDate, global::Elmetor.GroupEventHandler.GroupEventHandler handler, out List<global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef> eventList)
        {
            eventList = Select(e => e.Status == StatusStarted || (includeEnded && e.Status == StatusEnded && e.StartDateTime.Date <= businessDate.Date));
            return global::Elmetor.EGatewayHandlerCommon.CGwErrorCode.OK;
        }

        public static global::Elmetor.EGatewayHandlerCommon.CGwErrorCode GetStartableEvents(long propHierStrucId, long rvcId, int langId, global::Elmetor.GroupEventHandler.GroupEventHandler handler, int tzIndex, out List<global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef> eventList)
        {
            eventList = Select(e => e.Status == StatusNotStarted);
            return global::Elmetor.EGatewayHandlerCommon.CGwErrorCode.OK;
        }

        public static global::EGatewayDefs.EGatewayRC HandleEndEvent(global::Elmetor.TotalsPosting.CGwEndEventReq req, global::Elmetor.TotalsPosting.CGwEndEventRsp rsp, global::Elmetor.GroupEventHandler.GroupEventHandler handler)
        {
            global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef def = req == null ? null : Find(req.mGroupEventDefID);
            if (def == null)
            {
                if (rsp != null)
                {
                    rsp.mReturnCode = global::Elmetor.EGatewayHandlerCommon.CGwErrorCode.CGwResourceNotFound;
                }
                return global::EGatewayDefs.EGatewayRC.EGR_INVALID_PARAMETER;
            }
            def.Status = StatusEnded;
            def.EndDateTime = req.mActualEndDateTimeUtc.ToLocalTime();
            SaveEvents();
            if (rsp != null)
            {
                rsp.mNextEventDefID = req.mNextEventDefID;
                rsp.mReturnCode = global::Elmetor.EGatewayHandlerCommon.CGwErrorCode.OK;
            }
            return global::EGatewayDefs.EGatewayRC.EGATEWAY_SUCCESS;
        }

        public static global::EGatewayDefs.EGatewayRC HandleSelectEvent(global::Elmetor.TotalsPosting.CGwSelectEmplCurrentEventReq req, global::Elmetor.TotalsPosting.CGwSelectEmplCurrentEventRsp rsp, global::Elmetor.GroupEventHandler.GroupEventHandler handler)
        {
            if (req == null)
            {
                return global::EGatewayDefs.EGatewayRC.EGR_INVALID_PARAMETER;
            }
            lock (sEmployeeEvents)
            {
                sEmployeeEvents[Convert.ToString(req.mEmployeeID)] = req.mGroupEventDefDtlID;
            }
            if (rsp != null)
            {
                rsp.mReturnCode = global::Elmetor.EGatewayHandlerCommon.CGwErrorCode.OK;
            }
            return global::EGatewayDefs.EGatewayRC.EGATEWAY_SUCCESS;
        }

        public static global::EGatewayDefs.EGatewayRC HandleStartEvent(global::Elmetor.TotalsPosting.CGwStartEventReq req, global::Elmetor.TotalsPosting.CGwStartEventRsp rsp, global::Elmetor.GroupEventHandler.GroupEventHandler handler)
        {
            if (req == null)
            {
                return global::EGatewayDefs.EGatewayRC.EGR_INVALID_PARAMETER;
            }
            global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef def = Find(req.mGroupEventDefID);
            if (def == null)
            {
                def = new global::Elmetor.PosCore.DataStore.DbRecords.GroupEventDef { ObjectNumber = req.mObjectNum };
                def.GroupEventDefID = new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefID(req.mGroupEventDefID);
                lock (sEvents)
                {
                    sEvents.Add(def);
                }
            }
            def.Status = StatusStarted;
            def.StartDateTime = req.mActualStartDateTimeUtc.ToLocalTime();
            SaveEvents();
            if (rsp != null)
            {
                rsp.mReturnCode = global::Elmetor.EGatewayHandlerCommon.CGwErrorCode.OK;
            }
            return global::EGatewayDefs.EGatewayRC.EGATEWAY_SUCCESS;
        }
    }

    public partial class KdsGetStatusRsp
    {
        public KdsGetStatusRsp() { }
        public void Deserialize(MemoryStream p0) { }
        public string mControllerIP { get; set; }
        public bool mIsActive { get; set; }
        public global::Elmetor.PosCore.Printing.KdsRC mKdsRC { get; set; }
    }

    public enum OrderPriority
    {
        CheckNoChecking,
    }

    public partial class SectionLayout
    {
        public SectionLayout() { }
        public void Deserialize(ref BinaryReader p0) { }
        public string RecordGuid { get; set; }
    }

    /// <summary>The service charge itemizers.</summary>
    public static class ServiceChargeItemizers
    {
        public const int NumSvcItemizers = 16;
    }

}
