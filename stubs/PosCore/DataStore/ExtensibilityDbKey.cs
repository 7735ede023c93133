// Stand-in for the extension-side record keys: typed record ids that convert to the data store keys.
using System;
using Newtonsoft.Json;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey
{
    /// <summary>
    /// Every struct here wraps one long record id; its default value, zero, is the NotDefined key,
    /// and Valid is false for it. The structs convert implicitly to and from long, int and the key
    /// of the same name in the Elmetor.PosCore.DataStore.DbRecords.DbKey namespace, always by
    /// copying that one long, and they serialize through DbKeyJsonConverter. == and != compare the
    /// wrapped long, and Equals hands it to KeyEquality.Same.
    /// </summary>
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID(CashierID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID(key.mValue);
        public static implicit operator CashierID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID key) => new CashierID(key.Value);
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CheckDetailID(CheckDetailID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CheckDetailID(key.mValue);
        public static implicit operator CheckDetailID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CheckDetailID key) => new CheckDetailID(key.Value);
        public static bool operator ==(CheckDetailID a, CheckDetailID b) => a.mValue == b.mValue;
        public static bool operator !=(CheckDetailID a, CheckDetailID b) => a.mValue != b.mValue;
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID(CurrencyID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID(key.mValue);
        public static implicit operator CurrencyID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID key) => new CurrencyID(key.Value);
        public static bool operator ==(CurrencyID a, CurrencyID b) => a.mValue == b.mValue;
        public static bool operator !=(CurrencyID a, CurrencyID b) => a.mValue != b.mValue;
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntDtlID(DscntDtlID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntDtlID(key.mValue);
        public static implicit operator DscntDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntDtlID key) => new DscntDtlID(key.Value);
        public static bool operator ==(DscntDtlID a, DscntDtlID b) => a.mValue == b.mValue;
        public static bool operator !=(DscntDtlID a, DscntDtlID b) => a.mValue != b.mValue;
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntItmzrID(DscntItmzrID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntItmzrID(key.mValue);
        public static implicit operator DscntItmzrID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntItmzrID key) => new DscntItmzrID(key.Value);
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmpClassID(EmpClassID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmpClassID(key.mValue);
        public static implicit operator EmpClassID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmpClassID key) => new EmpClassID(key.Value);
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

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static EmployeeID FromValue(long value) => new EmployeeID(value);
        public static implicit operator long(EmployeeID key) => key.mValue;
        public static implicit operator int(EmployeeID key) => (int)key.mValue;
        public static implicit operator EmployeeID(long value) => new EmployeeID(value);
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID(EmployeeID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID(key.mValue);
        public static implicit operator EmployeeID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID key) => new EmployeeID(key.Value);
        public static bool operator ==(EmployeeID a, EmployeeID b) => a.mValue == b.mValue;
        public static bool operator !=(EmployeeID a, EmployeeID b) => a.mValue != b.mValue;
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoDtlID(GuestInfoDtlID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoDtlID(key.mValue);
        public static implicit operator GuestInfoDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoDtlID key) => new GuestInfoDtlID(key.Value);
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoID(GuestInfoID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoID(key.mValue);
        public static implicit operator GuestInfoID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoID key) => new GuestInfoID(key.Value);
        public static bool operator ==(GuestInfoID a, GuestInfoID b) => a.mValue == b.mValue;
        public static bool operator !=(GuestInfoID a, GuestInfoID b) => a.mValue != b.mValue;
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID(MenuItemDefID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID(key.mValue);
        public static implicit operator MenuItemDefID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID key) => new MenuItemDefID(key.Value);
        public static bool operator ==(MenuItemDefID a, MenuItemDefID b) => a.mValue == b.mValue;
        public static bool operator !=(MenuItemDefID a, MenuItemDefID b) => a.mValue != b.mValue;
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemPriceID(MenuItemPriceID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemPriceID(key.mValue);
        public static implicit operator MenuItemPriceID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemPriceID key) => new MenuItemPriceID(key.Value);
        public static bool operator ==(MenuItemPriceID a, MenuItemPriceID b) => a.mValue == b.mValue;
        public static bool operator !=(MenuItemPriceID a, MenuItemPriceID b) => a.mValue != b.mValue;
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID(OperatorID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID(key.mValue);
        public static implicit operator OperatorID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID key) => new OperatorID(key.Value);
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID(OrdTypeID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID(key.mValue);
        public static implicit operator OrdTypeID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID key) => new OrdTypeID(key.Value);
        public static bool operator ==(OrdTypeID a, OrdTypeID b) => a.mValue == b.mValue;
        public static bool operator !=(OrdTypeID a, OrdTypeID b) => a.mValue != b.mValue;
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID(RevCtrID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID(key.mValue);
        public static implicit operator RevCtrID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID key) => new RevCtrID(key.Value);
        public static bool operator ==(RevCtrID a, RevCtrID b) => a.mValue == b.mValue;
        public static bool operator !=(RevCtrID a, RevCtrID b) => a.mValue != b.mValue;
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgDtlID(SvcChgDtlID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgDtlID(key.mValue);
        public static implicit operator SvcChgDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgDtlID key) => new SvcChgDtlID(key.Value);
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

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static SvcChgItmzrID FromValue(long value) => new SvcChgItmzrID(value);
        public static implicit operator long(SvcChgItmzrID key) => key.mValue;
        public static implicit operator int(SvcChgItmzrID key) => (int)key.mValue;
        public static implicit operator SvcChgItmzrID(long value) => new SvcChgItmzrID(value);
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgItmzrID(SvcChgItmzrID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgItmzrID(key.mValue);
        public static implicit operator SvcChgItmzrID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgItmzrID key) => new SvcChgItmzrID(key.Value);
        public static bool operator ==(SvcChgItmzrID a, SvcChgItmzrID b) => a.mValue == b.mValue;
        public static bool operator !=(SvcChgItmzrID a, SvcChgItmzrID b) => a.mValue != b.mValue;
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedDtlID(TendMedDtlID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedDtlID(key.mValue);
        public static implicit operator TendMedDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedDtlID key) => new TendMedDtlID(key.Value);
        public static bool operator ==(TendMedDtlID a, TendMedDtlID b) => a.mValue == b.mValue;
        public static bool operator !=(TendMedDtlID a, TendMedDtlID b) => a.mValue != b.mValue;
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TextDtlID(TextDtlID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TextDtlID(key.mValue);
        public static implicit operator TextDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TextDtlID key) => new TextDtlID(key.Value);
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TillDetailID(TillDetailID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TillDetailID(key.mValue);
        public static implicit operator TillDetailID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TillDetailID key) => new TillDetailID(key.Value);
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
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.VoidReasonID(VoidReasonID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.VoidReasonID(key.mValue);
        public static implicit operator VoidReasonID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.VoidReasonID key) => new VoidReasonID(key.Value);
        public static bool operator ==(VoidReasonID a, VoidReasonID b) => a.mValue == b.mValue;
        public static bool operator !=(VoidReasonID a, VoidReasonID b) => a.mValue != b.mValue;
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

        public long Value => mValue;

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid => mValue > 0;

        long IDbKey.Value => mValue;

        public static WorkstationID FromValue(long value) => new WorkstationID(value);
        public static implicit operator long(WorkstationID key) => key.mValue;
        public static implicit operator int(WorkstationID key) => (int)key.mValue;
        public static implicit operator WorkstationID(long value) => new WorkstationID(value);
        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID(WorkstationID key) => new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID(key.mValue);
        public static implicit operator WorkstationID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID key) => new WorkstationID(key.Value);
        public static bool operator ==(WorkstationID a, WorkstationID b) => a.mValue == b.mValue;
        public static bool operator !=(WorkstationID a, WorkstationID b) => a.mValue != b.mValue;
        public override bool Equals(object obj) => KeyEquality.Same(mValue, obj);
        public override int GetHashCode() => mValue.GetHashCode();
        public override string ToString() => mValue.ToString();
    }

}
