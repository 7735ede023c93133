// Stand-in for the extension-side record keys: typed record ids that convert to the data store keys.
using System;
using Newtonsoft.Json;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey
{
    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CashierID : IDbKey
    {
        public static readonly CashierID NotDefined = new CashierID();

        private readonly long mValue;

        public CashierID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static CashierID FromValue(long value)
        {
            return new CashierID(value);
        }

        public static implicit operator long(CashierID key)
        {
            return key.mValue;
        }

        public static implicit operator int(CashierID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator CashierID(long value)
        {
            return new CashierID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID(CashierID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID(key.mValue);
        }

        public static implicit operator CashierID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID key)
        {
            return new CashierID(key.Value);
        }

        public static bool operator ==(CashierID a, CashierID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(CashierID a, CashierID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CheckDetailID : IDbKey
    {
        public static readonly CheckDetailID NotDefined = new CheckDetailID();

        private readonly long mValue;

        public CheckDetailID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static CheckDetailID FromValue(long value)
        {
            return new CheckDetailID(value);
        }

        public static implicit operator long(CheckDetailID key)
        {
            return key.mValue;
        }

        public static implicit operator int(CheckDetailID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator CheckDetailID(long value)
        {
            return new CheckDetailID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CheckDetailID(CheckDetailID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CheckDetailID(key.mValue);
        }

        public static implicit operator CheckDetailID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CheckDetailID key)
        {
            return new CheckDetailID(key.Value);
        }

        public static bool operator ==(CheckDetailID a, CheckDetailID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(CheckDetailID a, CheckDetailID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct CurrencyID : IDbKey
    {
        public static readonly CurrencyID NotDefined = new CurrencyID();

        private readonly long mValue;

        public CurrencyID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static CurrencyID FromValue(long value)
        {
            return new CurrencyID(value);
        }

        public static implicit operator long(CurrencyID key)
        {
            return key.mValue;
        }

        public static implicit operator int(CurrencyID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator CurrencyID(long value)
        {
            return new CurrencyID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID(CurrencyID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID(key.mValue);
        }

        public static implicit operator CurrencyID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyID key)
        {
            return new CurrencyID(key.Value);
        }

        public static bool operator ==(CurrencyID a, CurrencyID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(CurrencyID a, CurrencyID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct DscntDtlID : IDbKey
    {
        public static readonly DscntDtlID NotDefined = new DscntDtlID();

        private readonly long mValue;

        public DscntDtlID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static DscntDtlID FromValue(long value)
        {
            return new DscntDtlID(value);
        }

        public static implicit operator long(DscntDtlID key)
        {
            return key.mValue;
        }

        public static implicit operator int(DscntDtlID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator DscntDtlID(long value)
        {
            return new DscntDtlID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntDtlID(DscntDtlID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntDtlID(key.mValue);
        }

        public static implicit operator DscntDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntDtlID key)
        {
            return new DscntDtlID(key.Value);
        }

        public static bool operator ==(DscntDtlID a, DscntDtlID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(DscntDtlID a, DscntDtlID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct DscntItmzrID : IDbKey
    {
        public static readonly DscntItmzrID NotDefined = new DscntItmzrID();

        private readonly long mValue;

        public DscntItmzrID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static DscntItmzrID FromValue(long value)
        {
            return new DscntItmzrID(value);
        }

        public static implicit operator long(DscntItmzrID key)
        {
            return key.mValue;
        }

        public static implicit operator int(DscntItmzrID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator DscntItmzrID(long value)
        {
            return new DscntItmzrID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntItmzrID(DscntItmzrID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntItmzrID(key.mValue);
        }

        public static implicit operator DscntItmzrID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntItmzrID key)
        {
            return new DscntItmzrID(key.Value);
        }

        public static bool operator ==(DscntItmzrID a, DscntItmzrID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(DscntItmzrID a, DscntItmzrID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct EmpClassID : IDbKey
    {
        public static readonly EmpClassID NotDefined = new EmpClassID();

        private readonly long mValue;

        public EmpClassID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static EmpClassID FromValue(long value)
        {
            return new EmpClassID(value);
        }

        public static implicit operator long(EmpClassID key)
        {
            return key.mValue;
        }

        public static implicit operator int(EmpClassID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator EmpClassID(long value)
        {
            return new EmpClassID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmpClassID(EmpClassID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmpClassID(key.mValue);
        }

        public static implicit operator EmpClassID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmpClassID key)
        {
            return new EmpClassID(key.Value);
        }

        public static bool operator ==(EmpClassID a, EmpClassID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(EmpClassID a, EmpClassID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct EmployeeID : IDbKey
    {
        public static readonly EmployeeID NotDefined = new EmployeeID();

        private readonly long mValue;

        public EmployeeID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static EmployeeID FromValue(long value)
        {
            return new EmployeeID(value);
        }

        public static implicit operator long(EmployeeID key)
        {
            return key.mValue;
        }

        public static implicit operator int(EmployeeID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator EmployeeID(long value)
        {
            return new EmployeeID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID(EmployeeID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID(key.mValue);
        }

        public static implicit operator EmployeeID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID key)
        {
            return new EmployeeID(key.Value);
        }

        public static bool operator ==(EmployeeID a, EmployeeID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(EmployeeID a, EmployeeID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct GuestInfoDtlID : IDbKey
    {
        public static readonly GuestInfoDtlID NotDefined = new GuestInfoDtlID();

        private readonly long mValue;

        public GuestInfoDtlID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static GuestInfoDtlID FromValue(long value)
        {
            return new GuestInfoDtlID(value);
        }

        public static implicit operator long(GuestInfoDtlID key)
        {
            return key.mValue;
        }

        public static implicit operator int(GuestInfoDtlID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator GuestInfoDtlID(long value)
        {
            return new GuestInfoDtlID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoDtlID(GuestInfoDtlID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoDtlID(key.mValue);
        }

        public static implicit operator GuestInfoDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoDtlID key)
        {
            return new GuestInfoDtlID(key.Value);
        }

        public static bool operator ==(GuestInfoDtlID a, GuestInfoDtlID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(GuestInfoDtlID a, GuestInfoDtlID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct GuestInfoID : IDbKey
    {
        public static readonly GuestInfoID NotDefined = new GuestInfoID();

        private readonly long mValue;

        public GuestInfoID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static GuestInfoID FromValue(long value)
        {
            return new GuestInfoID(value);
        }

        public static implicit operator long(GuestInfoID key)
        {
            return key.mValue;
        }

        public static implicit operator int(GuestInfoID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator GuestInfoID(long value)
        {
            return new GuestInfoID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoID(GuestInfoID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoID(key.mValue);
        }

        public static implicit operator GuestInfoID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GuestInfoID key)
        {
            return new GuestInfoID(key.Value);
        }

        public static bool operator ==(GuestInfoID a, GuestInfoID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(GuestInfoID a, GuestInfoID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct MenuItemDefID : IDbKey
    {
        public static readonly MenuItemDefID NotDefined = new MenuItemDefID();

        private readonly long mValue;

        public MenuItemDefID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static MenuItemDefID FromValue(long value)
        {
            return new MenuItemDefID(value);
        }

        public static implicit operator long(MenuItemDefID key)
        {
            return key.mValue;
        }

        public static implicit operator int(MenuItemDefID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator MenuItemDefID(long value)
        {
            return new MenuItemDefID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID(MenuItemDefID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID(key.mValue);
        }

        public static implicit operator MenuItemDefID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemDefID key)
        {
            return new MenuItemDefID(key.Value);
        }

        public static bool operator ==(MenuItemDefID a, MenuItemDefID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(MenuItemDefID a, MenuItemDefID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct MenuItemPriceID : IDbKey
    {
        public static readonly MenuItemPriceID NotDefined = new MenuItemPriceID();

        private readonly long mValue;

        public MenuItemPriceID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static MenuItemPriceID FromValue(long value)
        {
            return new MenuItemPriceID(value);
        }

        public static implicit operator long(MenuItemPriceID key)
        {
            return key.mValue;
        }

        public static implicit operator int(MenuItemPriceID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator MenuItemPriceID(long value)
        {
            return new MenuItemPriceID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemPriceID(MenuItemPriceID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemPriceID(key.mValue);
        }

        public static implicit operator MenuItemPriceID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemPriceID key)
        {
            return new MenuItemPriceID(key.Value);
        }

        public static bool operator ==(MenuItemPriceID a, MenuItemPriceID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(MenuItemPriceID a, MenuItemPriceID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct OperatorID : IDbKey
    {
        public static readonly OperatorID NotDefined = new OperatorID();

        private readonly long mValue;

        public OperatorID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static OperatorID FromValue(long value)
        {
            return new OperatorID(value);
        }

        public static implicit operator long(OperatorID key)
        {
            return key.mValue;
        }

        public static implicit operator int(OperatorID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator OperatorID(long value)
        {
            return new OperatorID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID(OperatorID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID(key.mValue);
        }

        public static implicit operator OperatorID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OperatorID key)
        {
            return new OperatorID(key.Value);
        }

        public static bool operator ==(OperatorID a, OperatorID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(OperatorID a, OperatorID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct OrdTypeID : IDbKey
    {
        public static readonly OrdTypeID NotDefined = new OrdTypeID();

        private readonly long mValue;

        public OrdTypeID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static OrdTypeID FromValue(long value)
        {
            return new OrdTypeID(value);
        }

        public static implicit operator long(OrdTypeID key)
        {
            return key.mValue;
        }

        public static implicit operator int(OrdTypeID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator OrdTypeID(long value)
        {
            return new OrdTypeID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID(OrdTypeID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID(key.mValue);
        }

        public static implicit operator OrdTypeID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrdTypeID key)
        {
            return new OrdTypeID(key.Value);
        }

        public static bool operator ==(OrdTypeID a, OrdTypeID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(OrdTypeID a, OrdTypeID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct RevCtrID : IDbKey
    {
        public static readonly RevCtrID NotDefined = new RevCtrID();

        private readonly long mValue;

        public RevCtrID(long value)
        {
            mValue = value;
        }

        public int Value { get { return (int)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static RevCtrID FromValue(long value)
        {
            return new RevCtrID(value);
        }

        public static implicit operator long(RevCtrID key)
        {
            return key.mValue;
        }

        public static implicit operator int(RevCtrID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator RevCtrID(long value)
        {
            return new RevCtrID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID(RevCtrID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID(key.mValue);
        }

        public static implicit operator RevCtrID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RevCtrID key)
        {
            return new RevCtrID(key.Value);
        }

        public static bool operator ==(RevCtrID a, RevCtrID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(RevCtrID a, RevCtrID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct SvcChgDtlID : IDbKey
    {
        public static readonly SvcChgDtlID NotDefined = new SvcChgDtlID();

        private readonly long mValue;

        public SvcChgDtlID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static SvcChgDtlID FromValue(long value)
        {
            return new SvcChgDtlID(value);
        }

        public static implicit operator long(SvcChgDtlID key)
        {
            return key.mValue;
        }

        public static implicit operator int(SvcChgDtlID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator SvcChgDtlID(long value)
        {
            return new SvcChgDtlID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgDtlID(SvcChgDtlID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgDtlID(key.mValue);
        }

        public static implicit operator SvcChgDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgDtlID key)
        {
            return new SvcChgDtlID(key.Value);
        }

        public static bool operator ==(SvcChgDtlID a, SvcChgDtlID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(SvcChgDtlID a, SvcChgDtlID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct SvcChgItmzrID : IDbKey
    {
        public static readonly SvcChgItmzrID NotDefined = new SvcChgItmzrID();

        private readonly long mValue;

        public SvcChgItmzrID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static SvcChgItmzrID FromValue(long value)
        {
            return new SvcChgItmzrID(value);
        }

        public static implicit operator long(SvcChgItmzrID key)
        {
            return key.mValue;
        }

        public static implicit operator int(SvcChgItmzrID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator SvcChgItmzrID(long value)
        {
            return new SvcChgItmzrID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgItmzrID(SvcChgItmzrID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgItmzrID(key.mValue);
        }

        public static implicit operator SvcChgItmzrID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SvcChgItmzrID key)
        {
            return new SvcChgItmzrID(key.Value);
        }

        public static bool operator ==(SvcChgItmzrID a, SvcChgItmzrID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(SvcChgItmzrID a, SvcChgItmzrID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct TendMedDtlID : IDbKey
    {
        public static readonly TendMedDtlID NotDefined = new TendMedDtlID();

        private readonly long mValue;

        public TendMedDtlID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static TendMedDtlID FromValue(long value)
        {
            return new TendMedDtlID(value);
        }

        public static implicit operator long(TendMedDtlID key)
        {
            return key.mValue;
        }

        public static implicit operator int(TendMedDtlID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator TendMedDtlID(long value)
        {
            return new TendMedDtlID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedDtlID(TendMedDtlID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedDtlID(key.mValue);
        }

        public static implicit operator TendMedDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedDtlID key)
        {
            return new TendMedDtlID(key.Value);
        }

        public static bool operator ==(TendMedDtlID a, TendMedDtlID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(TendMedDtlID a, TendMedDtlID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct TextDtlID : IDbKey
    {
        public static readonly TextDtlID NotDefined = new TextDtlID();

        private readonly long mValue;

        public TextDtlID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static TextDtlID FromValue(long value)
        {
            return new TextDtlID(value);
        }

        public static implicit operator long(TextDtlID key)
        {
            return key.mValue;
        }

        public static implicit operator int(TextDtlID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator TextDtlID(long value)
        {
            return new TextDtlID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TextDtlID(TextDtlID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TextDtlID(key.mValue);
        }

        public static implicit operator TextDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TextDtlID key)
        {
            return new TextDtlID(key.Value);
        }

        public static bool operator ==(TextDtlID a, TextDtlID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(TextDtlID a, TextDtlID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct TillDetailID : IDbKey
    {
        public static readonly TillDetailID NotDefined = new TillDetailID();

        private readonly long mValue;

        public TillDetailID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static TillDetailID FromValue(long value)
        {
            return new TillDetailID(value);
        }

        public static implicit operator long(TillDetailID key)
        {
            return key.mValue;
        }

        public static implicit operator int(TillDetailID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator TillDetailID(long value)
        {
            return new TillDetailID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TillDetailID(TillDetailID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TillDetailID(key.mValue);
        }

        public static implicit operator TillDetailID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TillDetailID key)
        {
            return new TillDetailID(key.Value);
        }

        public static bool operator ==(TillDetailID a, TillDetailID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(TillDetailID a, TillDetailID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct VoidReasonID : IDbKey
    {
        public static readonly VoidReasonID NotDefined = new VoidReasonID();

        private readonly long mValue;

        public VoidReasonID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static VoidReasonID FromValue(long value)
        {
            return new VoidReasonID(value);
        }

        public static implicit operator long(VoidReasonID key)
        {
            return key.mValue;
        }

        public static implicit operator int(VoidReasonID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator VoidReasonID(long value)
        {
            return new VoidReasonID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.VoidReasonID(VoidReasonID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.VoidReasonID(key.mValue);
        }

        public static implicit operator VoidReasonID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.VoidReasonID key)
        {
            return new VoidReasonID(key.Value);
        }

        public static bool operator ==(VoidReasonID a, VoidReasonID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(VoidReasonID a, VoidReasonID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    [JsonConverter(typeof(DbKeyJsonConverter))]
    public struct WorkstationID : IDbKey
    {
        public static readonly WorkstationID NotDefined = new WorkstationID();

        private readonly long mValue;

        public WorkstationID(long value)
        {
            mValue = value;
        }

        public long Value { get { return (long)mValue; } }

        // A key is valid once it holds a record id; a default key holds none.
        public bool Valid { get { return mValue > 0; } }

        long IDbKey.Value { get { return mValue; } }

        public static WorkstationID FromValue(long value)
        {
            return new WorkstationID(value);
        }

        public static implicit operator long(WorkstationID key)
        {
            return key.mValue;
        }

        public static implicit operator int(WorkstationID key)
        {
            return (int)key.mValue;
        }

        public static implicit operator WorkstationID(long value)
        {
            return new WorkstationID(value);
        }

        public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID(WorkstationID key)
        {
            return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID(key.mValue);
        }

        public static implicit operator WorkstationID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WorkstationID key)
        {
            return new WorkstationID(key.Value);
        }

        public static bool operator ==(WorkstationID a, WorkstationID b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(WorkstationID a, WorkstationID b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            return obj is IDbKey other ? other.Value == mValue : obj is IConvertible && obj != null && !(obj is string) && Convert.ToInt64(obj) == mValue;
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

}
