// Stand-in for the record keys as the code names them without importing their namespace (DbKey.EmployeeID): each converts to and from the key of the same name.
using System;
using Newtonsoft.Json;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor
{
    public static class DbKey
    {
        [JsonConverter(typeof(DbKeyJsonConverter))]
        public struct ActiveKdsThemeID : IDbKey
        {
            public static readonly ActiveKdsThemeID NotDefined = new ActiveKdsThemeID();

            private readonly long mValue;

            public ActiveKdsThemeID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static ActiveKdsThemeID FromValue(long value)
            {
                return new ActiveKdsThemeID(value);
            }

            public static implicit operator long(ActiveKdsThemeID key)
            {
                return key.mValue;
            }

            public static implicit operator int(ActiveKdsThemeID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator ActiveKdsThemeID(long value)
            {
                return new ActiveKdsThemeID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ActiveKdsThemeID(ActiveKdsThemeID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ActiveKdsThemeID(key.mValue);
            }

            public static implicit operator ActiveKdsThemeID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ActiveKdsThemeID key)
            {
                return new ActiveKdsThemeID(key.Value);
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
        public struct BarcodeID : IDbKey
        {
            public static readonly BarcodeID NotDefined = new BarcodeID();

            private readonly long mValue;

            public BarcodeID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static BarcodeID FromValue(long value)
            {
                return new BarcodeID(value);
            }

            public static implicit operator long(BarcodeID key)
            {
                return key.mValue;
            }

            public static implicit operator int(BarcodeID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator BarcodeID(long value)
            {
                return new BarcodeID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.BarcodeID(BarcodeID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.BarcodeID(key.mValue);
            }

            public static implicit operator BarcodeID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.BarcodeID key)
            {
                return new BarcodeID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CashierID(CashierID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CashierID(key.mValue);
            }

            public static implicit operator CashierID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CashierID key)
            {
                return new CashierID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID(CheckDetailID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID(key.mValue);
            }

            public static implicit operator CheckDetailID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CheckDetailID key)
            {
                return new CheckDetailID(key.Value);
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
        public struct CmAccountID : IDbKey
        {
            public static readonly CmAccountID NotDefined = new CmAccountID();

            private readonly long mValue;

            public CmAccountID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static CmAccountID FromValue(long value)
            {
                return new CmAccountID(value);
            }

            public static implicit operator long(CmAccountID key)
            {
                return key.mValue;
            }

            public static implicit operator int(CmAccountID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator CmAccountID(long value)
            {
                return new CmAccountID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmAccountID(CmAccountID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmAccountID(key.mValue);
            }

            public static implicit operator CmAccountID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmAccountID key)
            {
                return new CmAccountID(key.Value);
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
        public struct CmCountSheetID : IDbKey
        {
            public static readonly CmCountSheetID NotDefined = new CmCountSheetID();

            private readonly long mValue;

            public CmCountSheetID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static CmCountSheetID FromValue(long value)
            {
                return new CmCountSheetID(value);
            }

            public static implicit operator long(CmCountSheetID key)
            {
                return key.mValue;
            }

            public static implicit operator int(CmCountSheetID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator CmCountSheetID(long value)
            {
                return new CmCountSheetID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountSheetID(CmCountSheetID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountSheetID(key.mValue);
            }

            public static implicit operator CmCountSheetID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountSheetID key)
            {
                return new CmCountSheetID(key.Value);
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
        public struct CmCountsheetGroupID : IDbKey
        {
            public static readonly CmCountsheetGroupID NotDefined = new CmCountsheetGroupID();

            private readonly long mValue;

            public CmCountsheetGroupID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static CmCountsheetGroupID FromValue(long value)
            {
                return new CmCountsheetGroupID(value);
            }

            public static implicit operator long(CmCountsheetGroupID key)
            {
                return key.mValue;
            }

            public static implicit operator int(CmCountsheetGroupID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator CmCountsheetGroupID(long value)
            {
                return new CmCountsheetGroupID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountsheetGroupID(CmCountsheetGroupID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountsheetGroupID(key.mValue);
            }

            public static implicit operator CmCountsheetGroupID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountsheetGroupID key)
            {
                return new CmCountsheetGroupID(key.Value);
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
        public struct CmCountsheetPageID : IDbKey
        {
            public static readonly CmCountsheetPageID NotDefined = new CmCountsheetPageID();

            private readonly long mValue;

            public CmCountsheetPageID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static CmCountsheetPageID FromValue(long value)
            {
                return new CmCountsheetPageID(value);
            }

            public static implicit operator long(CmCountsheetPageID key)
            {
                return key.mValue;
            }

            public static implicit operator int(CmCountsheetPageID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator CmCountsheetPageID(long value)
            {
                return new CmCountsheetPageID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountsheetPageID(CmCountsheetPageID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountsheetPageID(key.mValue);
            }

            public static implicit operator CmCountsheetPageID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmCountsheetPageID key)
            {
                return new CmCountsheetPageID(key.Value);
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
        public struct CmItemID : IDbKey
        {
            public static readonly CmItemID NotDefined = new CmItemID();

            private readonly long mValue;

            public CmItemID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static CmItemID FromValue(long value)
            {
                return new CmItemID(value);
            }

            public static implicit operator long(CmItemID key)
            {
                return key.mValue;
            }

            public static implicit operator int(CmItemID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator CmItemID(long value)
            {
                return new CmItemID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID(CmItemID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID(key.mValue);
            }

            public static implicit operator CmItemID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemID key)
            {
                return new CmItemID(key.Value);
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
        public struct CmItemUnitID : IDbKey
        {
            public static readonly CmItemUnitID NotDefined = new CmItemUnitID();

            private readonly long mValue;

            public CmItemUnitID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static CmItemUnitID FromValue(long value)
            {
                return new CmItemUnitID(value);
            }

            public static implicit operator long(CmItemUnitID key)
            {
                return key.mValue;
            }

            public static implicit operator int(CmItemUnitID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator CmItemUnitID(long value)
            {
                return new CmItemUnitID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemUnitID(CmItemUnitID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemUnitID(key.mValue);
            }

            public static implicit operator CmItemUnitID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmItemUnitID key)
            {
                return new CmItemUnitID(key.Value);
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
        public struct CmReceptacleID : IDbKey
        {
            public static readonly CmReceptacleID NotDefined = new CmReceptacleID();

            private readonly long mValue;

            public CmReceptacleID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static CmReceptacleID FromValue(long value)
            {
                return new CmReceptacleID(value);
            }

            public static implicit operator long(CmReceptacleID key)
            {
                return key.mValue;
            }

            public static implicit operator int(CmReceptacleID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator CmReceptacleID(long value)
            {
                return new CmReceptacleID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleID(CmReceptacleID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleID(key.mValue);
            }

            public static implicit operator CmReceptacleID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleID key)
            {
                return new CmReceptacleID(key.Value);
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
        public struct CmReceptacleTemplateID : IDbKey
        {
            public static readonly CmReceptacleTemplateID NotDefined = new CmReceptacleTemplateID();

            private readonly long mValue;

            public CmReceptacleTemplateID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static CmReceptacleTemplateID FromValue(long value)
            {
                return new CmReceptacleTemplateID(value);
            }

            public static implicit operator long(CmReceptacleTemplateID key)
            {
                return key.mValue;
            }

            public static implicit operator int(CmReceptacleTemplateID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator CmReceptacleTemplateID(long value)
            {
                return new CmReceptacleTemplateID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleTemplateID(CmReceptacleTemplateID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleTemplateID(key.mValue);
            }

            public static implicit operator CmReceptacleTemplateID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmReceptacleTemplateID key)
            {
                return new CmReceptacleTemplateID(key.Value);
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
        public struct CmVendorID : IDbKey
        {
            public static readonly CmVendorID NotDefined = new CmVendorID();

            private readonly long mValue;

            public CmVendorID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static CmVendorID FromValue(long value)
            {
                return new CmVendorID(value);
            }

            public static implicit operator long(CmVendorID key)
            {
                return key.mValue;
            }

            public static implicit operator int(CmVendorID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator CmVendorID(long value)
            {
                return new CmVendorID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmVendorID(CmVendorID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmVendorID(key.mValue);
            }

            public static implicit operator CmVendorID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CmVendorID key)
            {
                return new CmVendorID(key.Value);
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
        public struct ComboGroupDetailID : IDbKey
        {
            public static readonly ComboGroupDetailID NotDefined = new ComboGroupDetailID();

            private readonly long mValue;

            public ComboGroupDetailID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static ComboGroupDetailID FromValue(long value)
            {
                return new ComboGroupDetailID(value);
            }

            public static implicit operator long(ComboGroupDetailID key)
            {
                return key.mValue;
            }

            public static implicit operator int(ComboGroupDetailID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator ComboGroupDetailID(long value)
            {
                return new ComboGroupDetailID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboGroupDetailID(ComboGroupDetailID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboGroupDetailID(key.mValue);
            }

            public static implicit operator ComboGroupDetailID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboGroupDetailID key)
            {
                return new ComboGroupDetailID(key.Value);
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
        public struct ComboSideID : IDbKey
        {
            public static readonly ComboSideID NotDefined = new ComboSideID();

            private readonly long mValue;

            public ComboSideID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static ComboSideID FromValue(long value)
            {
                return new ComboSideID(value);
            }

            public static implicit operator long(ComboSideID key)
            {
                return key.mValue;
            }

            public static implicit operator int(ComboSideID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator ComboSideID(long value)
            {
                return new ComboSideID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboSideID(ComboSideID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboSideID(key.mValue);
            }

            public static implicit operator ComboSideID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ComboSideID key)
            {
                return new ComboSideID(key.Value);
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
        public struct ContentDataID : IDbKey
        {
            public static readonly ContentDataID NotDefined = new ContentDataID();

            private readonly long mValue;

            public ContentDataID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static ContentDataID FromValue(long value)
            {
                return new ContentDataID(value);
            }

            public static implicit operator long(ContentDataID key)
            {
                return key.mValue;
            }

            public static implicit operator int(ContentDataID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator ContentDataID(long value)
            {
                return new ContentDataID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ContentDataID(ContentDataID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ContentDataID(key.mValue);
            }

            public static implicit operator ContentDataID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ContentDataID key)
            {
                return new ContentDataID(key.Value);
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
        public struct CurrParamID : IDbKey
        {
            public static readonly CurrParamID NotDefined = new CurrParamID();

            private readonly long mValue;

            public CurrParamID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static CurrParamID FromValue(long value)
            {
                return new CurrParamID(value);
            }

            public static implicit operator long(CurrParamID key)
            {
                return key.mValue;
            }

            public static implicit operator int(CurrParamID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator CurrParamID(long value)
            {
                return new CurrParamID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrParamID(CurrParamID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrParamID(key.mValue);
            }

            public static implicit operator CurrParamID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrParamID key)
            {
                return new CurrParamID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CurrencyID(CurrencyID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CurrencyID(key.mValue);
            }

            public static implicit operator CurrencyID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.CurrencyID key)
            {
                return new CurrencyID(key.Value);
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
        public struct DbTableID : IDbKey
        {
            public static readonly DbTableID NotDefined = new DbTableID();

            private readonly long mValue;

            public DbTableID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static DbTableID FromValue(long value)
            {
                return new DbTableID(value);
            }

            public static implicit operator long(DbTableID key)
            {
                return key.mValue;
            }

            public static implicit operator int(DbTableID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator DbTableID(long value)
            {
                return new DbTableID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DbTableID(DbTableID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DbTableID(key.mValue);
            }

            public static implicit operator DbTableID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DbTableID key)
            {
                return new DbTableID(key.Value);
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
        public struct DiningTableID : IDbKey
        {
            public static readonly DiningTableID NotDefined = new DiningTableID();

            private readonly long mValue;

            public DiningTableID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static DiningTableID FromValue(long value)
            {
                return new DiningTableID(value);
            }

            public static implicit operator long(DiningTableID key)
            {
                return key.mValue;
            }

            public static implicit operator int(DiningTableID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator DiningTableID(long value)
            {
                return new DiningTableID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DiningTableID(DiningTableID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DiningTableID(key.mValue);
            }

            public static implicit operator DiningTableID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DiningTableID key)
            {
                return new DiningTableID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.DscntDtlID(DscntDtlID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.DscntDtlID(key.mValue);
            }

            public static implicit operator DscntDtlID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.DscntDtlID key)
            {
                return new DscntDtlID(key.Value);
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
        public struct DscntID : IDbKey
        {
            public static readonly DscntID NotDefined = new DscntID();

            private readonly long mValue;

            public DscntID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static DscntID FromValue(long value)
            {
                return new DscntID(value);
            }

            public static implicit operator long(DscntID key)
            {
                return key.mValue;
            }

            public static implicit operator int(DscntID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator DscntID(long value)
            {
                return new DscntID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntID(DscntID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntID(key.mValue);
            }

            public static implicit operator DscntID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.DscntID key)
            {
                return new DscntID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.DscntItmzrID(DscntItmzrID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.DscntItmzrID(key.mValue);
            }

            public static implicit operator DscntItmzrID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.DscntItmzrID key)
            {
                return new DscntItmzrID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.EmpClassID(EmpClassID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.EmpClassID(key.mValue);
            }

            public static implicit operator EmpClassID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.EmpClassID key)
            {
                return new EmpClassID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.EmployeeID(EmployeeID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.EmployeeID(key.mValue);
            }

            public static implicit operator EmployeeID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.EmployeeID key)
            {
                return new EmployeeID(key.Value);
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
        public struct EmployeeInstanceID : IDbKey
        {
            public static readonly EmployeeInstanceID NotDefined = new EmployeeInstanceID();

            private readonly long mValue;

            public EmployeeInstanceID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static EmployeeInstanceID FromValue(long value)
            {
                return new EmployeeInstanceID(value);
            }

            public static implicit operator long(EmployeeInstanceID key)
            {
                return key.mValue;
            }

            public static implicit operator int(EmployeeInstanceID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator EmployeeInstanceID(long value)
            {
                return new EmployeeInstanceID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeInstanceID(EmployeeInstanceID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeInstanceID(key.mValue);
            }

            public static implicit operator EmployeeInstanceID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeInstanceID key)
            {
                return new EmployeeInstanceID(key.Value);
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
        public struct GroupEventAreaID : IDbKey
        {
            public static readonly GroupEventAreaID NotDefined = new GroupEventAreaID();

            private readonly long mValue;

            public GroupEventAreaID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static GroupEventAreaID FromValue(long value)
            {
                return new GroupEventAreaID(value);
            }

            public static implicit operator long(GroupEventAreaID key)
            {
                return key.mValue;
            }

            public static implicit operator int(GroupEventAreaID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator GroupEventAreaID(long value)
            {
                return new GroupEventAreaID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventAreaID(GroupEventAreaID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventAreaID(key.mValue);
            }

            public static implicit operator GroupEventAreaID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventAreaID key)
            {
                return new GroupEventAreaID(key.Value);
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
        public struct GroupEventDefDtlID : IDbKey
        {
            public static readonly GroupEventDefDtlID NotDefined = new GroupEventDefDtlID();

            private readonly long mValue;

            public GroupEventDefDtlID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static GroupEventDefDtlID FromValue(long value)
            {
                return new GroupEventDefDtlID(value);
            }

            public static implicit operator long(GroupEventDefDtlID key)
            {
                return key.mValue;
            }

            public static implicit operator int(GroupEventDefDtlID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator GroupEventDefDtlID(long value)
            {
                return new GroupEventDefDtlID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefDtlID(GroupEventDefDtlID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefDtlID(key.mValue);
            }

            public static implicit operator GroupEventDefDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefDtlID key)
            {
                return new GroupEventDefDtlID(key.Value);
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
        public struct GroupEventDefID : IDbKey
        {
            public static readonly GroupEventDefID NotDefined = new GroupEventDefID();

            private readonly long mValue;

            public GroupEventDefID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static GroupEventDefID FromValue(long value)
            {
                return new GroupEventDefID(value);
            }

            public static implicit operator long(GroupEventDefID key)
            {
                return key.mValue;
            }

            public static implicit operator int(GroupEventDefID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator GroupEventDefID(long value)
            {
                return new GroupEventDefID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefID(GroupEventDefID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefID(key.mValue);
            }

            public static implicit operator GroupEventDefID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventDefID key)
            {
                return new GroupEventDefID(key.Value);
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
        public struct GroupEventSubTypeID : IDbKey
        {
            public static readonly GroupEventSubTypeID NotDefined = new GroupEventSubTypeID();

            private readonly long mValue;

            public GroupEventSubTypeID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static GroupEventSubTypeID FromValue(long value)
            {
                return new GroupEventSubTypeID(value);
            }

            public static implicit operator long(GroupEventSubTypeID key)
            {
                return key.mValue;
            }

            public static implicit operator int(GroupEventSubTypeID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator GroupEventSubTypeID(long value)
            {
                return new GroupEventSubTypeID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventSubTypeID(GroupEventSubTypeID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventSubTypeID(key.mValue);
            }

            public static implicit operator GroupEventSubTypeID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventSubTypeID key)
            {
                return new GroupEventSubTypeID(key.Value);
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
        public struct GroupEventTypeID : IDbKey
        {
            public static readonly GroupEventTypeID NotDefined = new GroupEventTypeID();

            private readonly long mValue;

            public GroupEventTypeID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static GroupEventTypeID FromValue(long value)
            {
                return new GroupEventTypeID(value);
            }

            public static implicit operator long(GroupEventTypeID key)
            {
                return key.mValue;
            }

            public static implicit operator int(GroupEventTypeID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator GroupEventTypeID(long value)
            {
                return new GroupEventTypeID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventTypeID(GroupEventTypeID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventTypeID(key.mValue);
            }

            public static implicit operator GroupEventTypeID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.GroupEventTypeID key)
            {
                return new GroupEventTypeID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.GuestInfoDtlID(GuestInfoDtlID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.GuestInfoDtlID(key.mValue);
            }

            public static implicit operator GuestInfoDtlID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.GuestInfoDtlID key)
            {
                return new GuestInfoDtlID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.GuestInfoID(GuestInfoID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.GuestInfoID(key.mValue);
            }

            public static implicit operator GuestInfoID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.GuestInfoID key)
            {
                return new GuestInfoID(key.Value);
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
        public struct HierStrucID : IDbKey
        {
            public static readonly HierStrucID NotDefined = new HierStrucID();

            private readonly long mValue;

            public HierStrucID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static HierStrucID FromValue(long value)
            {
                return new HierStrucID(value);
            }

            public static implicit operator long(HierStrucID key)
            {
                return key.mValue;
            }

            public static implicit operator int(HierStrucID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator HierStrucID(long value)
            {
                return new HierStrucID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID(HierStrucID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID(key.mValue);
            }

            public static implicit operator HierStrucID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID key)
            {
                return new HierStrucID(key.Value);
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
        public struct ID : IDbKey
        {
            public static readonly ID NotDefined = new ID();

            private readonly long mValue;

            public ID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static ID FromValue(long value)
            {
                return new ID(value);
            }

            public static implicit operator long(ID key)
            {
                return key.mValue;
            }

            public static implicit operator int(ID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator ID(long value)
            {
                return new ID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ID(ID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ID(key.mValue);
            }

            public static implicit operator ID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ID key)
            {
                return new ID(key.Value);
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
        public struct InterfaceID : IDbKey
        {
            public static readonly InterfaceID NotDefined = new InterfaceID();

            private readonly long mValue;

            public InterfaceID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static InterfaceID FromValue(long value)
            {
                return new InterfaceID(value);
            }

            public static implicit operator long(InterfaceID key)
            {
                return key.mValue;
            }

            public static implicit operator int(InterfaceID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator InterfaceID(long value)
            {
                return new InterfaceID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.InterfaceID(InterfaceID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.InterfaceID(key.mValue);
            }

            public static implicit operator InterfaceID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.InterfaceID key)
            {
                return new InterfaceID(key.Value);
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
        public struct KdsControllerID : IDbKey
        {
            public static readonly KdsControllerID NotDefined = new KdsControllerID();

            private readonly long mValue;

            public KdsControllerID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static KdsControllerID FromValue(long value)
            {
                return new KdsControllerID(value);
            }

            public static implicit operator long(KdsControllerID key)
            {
                return key.mValue;
            }

            public static implicit operator int(KdsControllerID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator KdsControllerID(long value)
            {
                return new KdsControllerID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsControllerID(KdsControllerID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsControllerID(key.mValue);
            }

            public static implicit operator KdsControllerID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsControllerID key)
            {
                return new KdsControllerID(key.Value);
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
        public struct KdsThemeID : IDbKey
        {
            public static readonly KdsThemeID NotDefined = new KdsThemeID();

            private readonly long mValue;

            public KdsThemeID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static KdsThemeID FromValue(long value)
            {
                return new KdsThemeID(value);
            }

            public static implicit operator long(KdsThemeID key)
            {
                return key.mValue;
            }

            public static implicit operator int(KdsThemeID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator KdsThemeID(long value)
            {
                return new KdsThemeID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsThemeID(KdsThemeID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsThemeID(key.mValue);
            }

            public static implicit operator KdsThemeID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsThemeID key)
            {
                return new KdsThemeID(key.Value);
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
        public struct KdsThemePeriodID : IDbKey
        {
            public static readonly KdsThemePeriodID NotDefined = new KdsThemePeriodID();

            private readonly long mValue;

            public KdsThemePeriodID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static KdsThemePeriodID FromValue(long value)
            {
                return new KdsThemePeriodID(value);
            }

            public static implicit operator long(KdsThemePeriodID key)
            {
                return key.mValue;
            }

            public static implicit operator int(KdsThemePeriodID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator KdsThemePeriodID(long value)
            {
                return new KdsThemePeriodID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsThemePeriodID(KdsThemePeriodID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsThemePeriodID(key.mValue);
            }

            public static implicit operator KdsThemePeriodID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.KdsThemePeriodID key)
            {
                return new KdsThemePeriodID(key.Value);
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
        public struct LangID : IDbKey
        {
            public static readonly LangID NotDefined = new LangID();

            private readonly long mValue;

            public LangID(long value)
            {
                mValue = value;
            }

            public int Value { get { return (int)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static LangID FromValue(long value)
            {
                return new LangID(value);
            }

            public static implicit operator long(LangID key)
            {
                return key.mValue;
            }

            public static implicit operator int(LangID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator LangID(long value)
            {
                return new LangID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LangID(LangID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LangID(key.mValue);
            }

            public static implicit operator LangID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LangID key)
            {
                return new LangID(key.Value);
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
        public struct LocaleInfoID : IDbKey
        {
            public static readonly LocaleInfoID NotDefined = new LocaleInfoID();

            private readonly long mValue;

            public LocaleInfoID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static LocaleInfoID FromValue(long value)
            {
                return new LocaleInfoID(value);
            }

            public static implicit operator long(LocaleInfoID key)
            {
                return key.mValue;
            }

            public static implicit operator int(LocaleInfoID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator LocaleInfoID(long value)
            {
                return new LocaleInfoID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LocaleInfoID(LocaleInfoID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LocaleInfoID(key.mValue);
            }

            public static implicit operator LocaleInfoID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LocaleInfoID key)
            {
                return new LocaleInfoID(key.Value);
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
        public struct LoyaltyConfigID : IDbKey
        {
            public static readonly LoyaltyConfigID NotDefined = new LoyaltyConfigID();

            private readonly long mValue;

            public LoyaltyConfigID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static LoyaltyConfigID FromValue(long value)
            {
                return new LoyaltyConfigID(value);
            }

            public static implicit operator long(LoyaltyConfigID key)
            {
                return key.mValue;
            }

            public static implicit operator int(LoyaltyConfigID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator LoyaltyConfigID(long value)
            {
                return new LoyaltyConfigID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LoyaltyConfigID(LoyaltyConfigID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LoyaltyConfigID(key.mValue);
            }

            public static implicit operator LoyaltyConfigID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.LoyaltyConfigID key)
            {
                return new LoyaltyConfigID(key.Value);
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
        public struct MainMenuLvlID : IDbKey
        {
            public static readonly MainMenuLvlID NotDefined = new MainMenuLvlID();

            private readonly long mValue;

            public MainMenuLvlID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static MainMenuLvlID FromValue(long value)
            {
                return new MainMenuLvlID(value);
            }

            public static implicit operator long(MainMenuLvlID key)
            {
                return key.mValue;
            }

            public static implicit operator int(MainMenuLvlID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator MainMenuLvlID(long value)
            {
                return new MainMenuLvlID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MainMenuLvlID(MainMenuLvlID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MainMenuLvlID(key.mValue);
            }

            public static implicit operator MainMenuLvlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MainMenuLvlID key)
            {
                return new MainMenuLvlID(key.Value);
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
        public struct MenuItemClassID : IDbKey
        {
            public static readonly MenuItemClassID NotDefined = new MenuItemClassID();

            private readonly long mValue;

            public MenuItemClassID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static MenuItemClassID FromValue(long value)
            {
                return new MenuItemClassID(value);
            }

            public static implicit operator long(MenuItemClassID key)
            {
                return key.mValue;
            }

            public static implicit operator int(MenuItemClassID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator MenuItemClassID(long value)
            {
                return new MenuItemClassID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemClassID(MenuItemClassID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemClassID(key.mValue);
            }

            public static implicit operator MenuItemClassID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemClassID key)
            {
                return new MenuItemClassID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.MenuItemDefID(MenuItemDefID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.MenuItemDefID(key.mValue);
            }

            public static implicit operator MenuItemDefID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.MenuItemDefID key)
            {
                return new MenuItemDefID(key.Value);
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
        public struct MenuItemMasterID : IDbKey
        {
            public static readonly MenuItemMasterID NotDefined = new MenuItemMasterID();

            private readonly long mValue;

            public MenuItemMasterID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static MenuItemMasterID FromValue(long value)
            {
                return new MenuItemMasterID(value);
            }

            public static implicit operator long(MenuItemMasterID key)
            {
                return key.mValue;
            }

            public static implicit operator int(MenuItemMasterID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator MenuItemMasterID(long value)
            {
                return new MenuItemMasterID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemMasterID(MenuItemMasterID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemMasterID(key.mValue);
            }

            public static implicit operator MenuItemMasterID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuItemMasterID key)
            {
                return new MenuItemMasterID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.MenuItemPriceID(MenuItemPriceID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.MenuItemPriceID(key.mValue);
            }

            public static implicit operator MenuItemPriceID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.MenuItemPriceID key)
            {
                return new MenuItemPriceID(key.Value);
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
        public struct MenuLevelID : IDbKey
        {
            public static readonly MenuLevelID NotDefined = new MenuLevelID();

            private readonly long mValue;

            public MenuLevelID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static MenuLevelID FromValue(long value)
            {
                return new MenuLevelID(value);
            }

            public static implicit operator long(MenuLevelID key)
            {
                return key.mValue;
            }

            public static implicit operator int(MenuLevelID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator MenuLevelID(long value)
            {
                return new MenuLevelID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuLevelID(MenuLevelID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuLevelID(key.mValue);
            }

            public static implicit operator MenuLevelID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.MenuLevelID key)
            {
                return new MenuLevelID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.OperatorID(OperatorID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.OperatorID(key.mValue);
            }

            public static implicit operator OperatorID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.OperatorID key)
            {
                return new OperatorID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.OrdTypeID(OrdTypeID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.OrdTypeID(key.mValue);
            }

            public static implicit operator OrdTypeID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.OrdTypeID key)
            {
                return new OrdTypeID(key.Value);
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
        public struct OrderDeviceID : IDbKey
        {
            public static readonly OrderDeviceID NotDefined = new OrderDeviceID();

            private readonly long mValue;

            public OrderDeviceID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static OrderDeviceID FromValue(long value)
            {
                return new OrderDeviceID(value);
            }

            public static implicit operator long(OrderDeviceID key)
            {
                return key.mValue;
            }

            public static implicit operator int(OrderDeviceID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator OrderDeviceID(long value)
            {
                return new OrderDeviceID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrderDeviceID(OrderDeviceID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrderDeviceID(key.mValue);
            }

            public static implicit operator OrderDeviceID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.OrderDeviceID key)
            {
                return new OrderDeviceID(key.Value);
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
        public struct PageID : IDbKey
        {
            public static readonly PageID NotDefined = new PageID();

            private readonly long mValue;

            public PageID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static PageID FromValue(long value)
            {
                return new PageID(value);
            }

            public static implicit operator long(PageID key)
            {
                return key.mValue;
            }

            public static implicit operator int(PageID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator PageID(long value)
            {
                return new PageID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PageID(PageID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PageID(key.mValue);
            }

            public static implicit operator PageID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PageID key)
            {
                return new PageID(key.Value);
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
        public struct PrinterID : IDbKey
        {
            public static readonly PrinterID NotDefined = new PrinterID();

            private readonly long mValue;

            public PrinterID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static PrinterID FromValue(long value)
            {
                return new PrinterID(value);
            }

            public static implicit operator long(PrinterID key)
            {
                return key.mValue;
            }

            public static implicit operator int(PrinterID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator PrinterID(long value)
            {
                return new PrinterID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID(PrinterID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID(key.mValue);
            }

            public static implicit operator PrinterID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.PrinterID key)
            {
                return new PrinterID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.RevCtrID(RevCtrID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.RevCtrID(key.mValue);
            }

            public static implicit operator RevCtrID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.RevCtrID key)
            {
                return new RevCtrID(key.Value);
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
        public struct RoutingGroupID : IDbKey
        {
            public static readonly RoutingGroupID NotDefined = new RoutingGroupID();

            private readonly long mValue;

            public RoutingGroupID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static RoutingGroupID FromValue(long value)
            {
                return new RoutingGroupID(value);
            }

            public static implicit operator long(RoutingGroupID key)
            {
                return key.mValue;
            }

            public static implicit operator int(RoutingGroupID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator RoutingGroupID(long value)
            {
                return new RoutingGroupID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RoutingGroupID(RoutingGroupID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RoutingGroupID(key.mValue);
            }

            public static implicit operator RoutingGroupID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.RoutingGroupID key)
            {
                return new RoutingGroupID(key.Value);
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
        public struct SectionID : IDbKey
        {
            public static readonly SectionID NotDefined = new SectionID();

            private readonly long mValue;

            public SectionID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static SectionID FromValue(long value)
            {
                return new SectionID(value);
            }

            public static implicit operator long(SectionID key)
            {
                return key.mValue;
            }

            public static implicit operator int(SectionID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator SectionID(long value)
            {
                return new SectionID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SectionID(SectionID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SectionID(key.mValue);
            }

            public static implicit operator SectionID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SectionID key)
            {
                return new SectionID(key.Value);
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
        public struct ServiceHostID : IDbKey
        {
            public static readonly ServiceHostID NotDefined = new ServiceHostID();

            private readonly long mValue;

            public ServiceHostID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static ServiceHostID FromValue(long value)
            {
                return new ServiceHostID(value);
            }

            public static implicit operator long(ServiceHostID key)
            {
                return key.mValue;
            }

            public static implicit operator int(ServiceHostID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator ServiceHostID(long value)
            {
                return new ServiceHostID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceHostID(ServiceHostID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceHostID(key.mValue);
            }

            public static implicit operator ServiceHostID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceHostID key)
            {
                return new ServiceHostID(key.Value);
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
        public struct ServiceID : IDbKey
        {
            public static readonly ServiceID NotDefined = new ServiceID();

            private readonly long mValue;

            public ServiceID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static ServiceID FromValue(long value)
            {
                return new ServiceID(value);
            }

            public static implicit operator long(ServiceID key)
            {
                return key.mValue;
            }

            public static implicit operator int(ServiceID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator ServiceID(long value)
            {
                return new ServiceID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceID(ServiceID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceID(key.mValue);
            }

            public static implicit operator ServiceID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServiceID key)
            {
                return new ServiceID(key.Value);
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
        public struct ServingPeriodID : IDbKey
        {
            public static readonly ServingPeriodID NotDefined = new ServingPeriodID();

            private readonly long mValue;

            public ServingPeriodID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static ServingPeriodID FromValue(long value)
            {
                return new ServingPeriodID(value);
            }

            public static implicit operator long(ServingPeriodID key)
            {
                return key.mValue;
            }

            public static implicit operator int(ServingPeriodID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator ServingPeriodID(long value)
            {
                return new ServingPeriodID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServingPeriodID(ServingPeriodID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServingPeriodID(key.mValue);
            }

            public static implicit operator ServingPeriodID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.ServingPeriodID key)
            {
                return new ServingPeriodID(key.Value);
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
        public struct SubMenuLvlID : IDbKey
        {
            public static readonly SubMenuLvlID NotDefined = new SubMenuLvlID();

            private readonly long mValue;

            public SubMenuLvlID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static SubMenuLvlID FromValue(long value)
            {
                return new SubMenuLvlID(value);
            }

            public static implicit operator long(SubMenuLvlID key)
            {
                return key.mValue;
            }

            public static implicit operator int(SubMenuLvlID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator SubMenuLvlID(long value)
            {
                return new SubMenuLvlID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SubMenuLvlID(SubMenuLvlID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SubMenuLvlID(key.mValue);
            }

            public static implicit operator SubMenuLvlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.SubMenuLvlID key)
            {
                return new SubMenuLvlID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgDtlID(SvcChgDtlID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgDtlID(key.mValue);
            }

            public static implicit operator SvcChgDtlID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgDtlID key)
            {
                return new SvcChgDtlID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgItmzrID(SvcChgItmzrID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgItmzrID(key.mValue);
            }

            public static implicit operator SvcChgItmzrID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.SvcChgItmzrID key)
            {
                return new SvcChgItmzrID(key.Value);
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
        public struct TeamDtlID : IDbKey
        {
            public static readonly TeamDtlID NotDefined = new TeamDtlID();

            private readonly long mValue;

            public TeamDtlID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static TeamDtlID FromValue(long value)
            {
                return new TeamDtlID(value);
            }

            public static implicit operator long(TeamDtlID key)
            {
                return key.mValue;
            }

            public static implicit operator int(TeamDtlID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator TeamDtlID(long value)
            {
                return new TeamDtlID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TeamDtlID(TeamDtlID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TeamDtlID(key.mValue);
            }

            public static implicit operator TeamDtlID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TeamDtlID key)
            {
                return new TeamDtlID(key.Value);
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
        public struct TemplateID : IDbKey
        {
            public static readonly TemplateID NotDefined = new TemplateID();

            private readonly long mValue;

            public TemplateID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static TemplateID FromValue(long value)
            {
                return new TemplateID(value);
            }

            public static implicit operator long(TemplateID key)
            {
                return key.mValue;
            }

            public static implicit operator int(TemplateID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator TemplateID(long value)
            {
                return new TemplateID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TemplateID(TemplateID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TemplateID(key.mValue);
            }

            public static implicit operator TemplateID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TemplateID key)
            {
                return new TemplateID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TendMedDtlID(TendMedDtlID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TendMedDtlID(key.mValue);
            }

            public static implicit operator TendMedDtlID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TendMedDtlID key)
            {
                return new TendMedDtlID(key.Value);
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
        public struct TendMedID : IDbKey
        {
            public static readonly TendMedID NotDefined = new TendMedID();

            private readonly long mValue;

            public TendMedID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static TendMedID FromValue(long value)
            {
                return new TendMedID(value);
            }

            public static implicit operator long(TendMedID key)
            {
                return key.mValue;
            }

            public static implicit operator int(TendMedID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator TendMedID(long value)
            {
                return new TendMedID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedID(TendMedID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedID(key.mValue);
            }

            public static implicit operator TendMedID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.TendMedID key)
            {
                return new TendMedID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TextDtlID(TextDtlID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TextDtlID(key.mValue);
            }

            public static implicit operator TextDtlID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TextDtlID key)
            {
                return new TextDtlID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TillDetailID(TillDetailID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TillDetailID(key.mValue);
            }

            public static implicit operator TillDetailID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.TillDetailID key)
            {
                return new TillDetailID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.VoidReasonID(VoidReasonID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.VoidReasonID(key.mValue);
            }

            public static implicit operator VoidReasonID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.VoidReasonID key)
            {
                return new VoidReasonID(key.Value);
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
        public struct WkstnRoutingGroupID : IDbKey
        {
            public static readonly WkstnRoutingGroupID NotDefined = new WkstnRoutingGroupID();

            private readonly long mValue;

            public WkstnRoutingGroupID(long value)
            {
                mValue = value;
            }

            public long Value { get { return (long)mValue; } }

            // A key is valid once it holds a record id; a default key holds none.
            public bool Valid { get { return mValue > 0; } }

            long IDbKey.Value { get { return mValue; } }

            public static WkstnRoutingGroupID FromValue(long value)
            {
                return new WkstnRoutingGroupID(value);
            }

            public static implicit operator long(WkstnRoutingGroupID key)
            {
                return key.mValue;
            }

            public static implicit operator int(WkstnRoutingGroupID key)
            {
                return (int)key.mValue;
            }

            public static implicit operator WkstnRoutingGroupID(long value)
            {
                return new WkstnRoutingGroupID(value);
            }

            public static implicit operator global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WkstnRoutingGroupID(WkstnRoutingGroupID key)
            {
                return new global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WkstnRoutingGroupID(key.mValue);
            }

            public static implicit operator WkstnRoutingGroupID(global::Elmetor.PosCore.DataStore.DbRecords.DbKey.WkstnRoutingGroupID key)
            {
                return new WkstnRoutingGroupID(key.Value);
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

            public static implicit operator global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.WorkstationID(WorkstationID key)
            {
                return new global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.WorkstationID(key.mValue);
            }

            public static implicit operator WorkstationID(global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey.WorkstationID key)
            {
                return new WorkstationID(key.Value);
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
}
