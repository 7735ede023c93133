using System;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.PosCoreText
{
    /// <summary>
    /// Texts of the POS core text table that fall back to a default where the text is not
    /// loaded, and the named resource texts of cash management (table "Res", looked up by
    /// their name, which is the text where none is loaded).
    /// </summary>
    public static class Res
    {
        private const string ResTable = "Res";

        /// <summary>
        /// Text printed on the count sheet chit of a start amount.
        /// </summary>
        public static ITranslatableString PrintStartAmountString
        {
            get { return ResString("PrintStartAmountString"); }
        }

        /// <summary>
        /// Reference printed on the count sheet chit of a start amount.
        /// </summary>
        public static ITranslatableString PrintStartAmountReferenceString
        {
            get { return ResString("PrintStartAmountReferenceString"); }
        }

        /// <summary>
        /// Message shown when a cash drawer could not be created.
        /// </summary>
        public static string CashDrawerCreationErrorMsg
        {
            get { return PosCoreTransText.Text.GetString(ResTable, "CashDrawerCreationErrorMsg"); }
        }

        /// <summary>
        /// The text of id where it is loaded, else the text of defaultValueId.
        /// </summary>
        public static ITranslatableString GetWithDefaultValue(Enum id, Enum defaultValueId)
        {
            if (PosCoreTransText.Text.HasText(id))
            {
                return new TransTextString(id, PosCoreTransText.Text);
            }
            return new TransTextString(defaultValueId, PosCoreTransText.Text);
        }

        /// <summary>
        /// The text of id where it is loaded, else defaultValue.
        /// </summary>
        public static ITranslatableString GetWithDefaultValue(Enum id, string defaultValue)
        {
            if (PosCoreTransText.Text.HasText(id))
            {
                return new TransTextString(id, PosCoreTransText.Text);
            }
            return new FixedString(defaultValue);
        }

        /// <summary>
        /// The text of titleId with the number filled in where it is loaded, else the text of
        /// defaultValueId followed by the number.
        /// </summary>
        public static ITranslatableString GetByNumberWithDefaultValue(int number, Enum defaultValueId, Enum titleId)
        {
            if (PosCoreTransText.Text.HasText(titleId))
            {
                return new TranslatableFormatter(new TransTextString(titleId, PosCoreTransText.Text), number);
            }
            return new TranslatableFormatter(new FixedString("{0} {1}"), new TransTextString(defaultValueId, PosCoreTransText.Text), number);
        }

        private static ITranslatableString ResString(string name)
        {
            return new PosCoreTableString(ResTable, name);
        }
    }

    /// <summary>
    /// Labels of the common receptacle kinds (table "ECommonLabels" of the POS core text,
    /// looked up by their name, which is the text where none is loaded).
    /// </summary>
    public static class ECommonLabels
    {
        private const string Table = "ECommonLabels";

        public static ITranslatableString Cashier
        {
            get { return new PosCoreTableString(Table, "Cashier"); }
        }

        public static ITranslatableString Count
        {
            get { return new PosCoreTableString(Table, "Count"); }
        }

        public static ITranslatableString Routing
        {
            get { return new PosCoreTableString(Table, "Routing"); }
        }

        public static ITranslatableString Server
        {
            get { return new PosCoreTableString(Table, "Server"); }
        }

        public static ITranslatableString Till
        {
            get { return new PosCoreTableString(Table, "Till"); }
        }
    }

    /// <summary>
    /// A text of a named table of the POS core text, looked up when it is asked for; the name
    /// is the text where the table holds none.
    /// </summary>
    internal class PosCoreTableString : ITranslatableString
    {
        private readonly string mTable;
        private readonly string mName;

        public PosCoreTableString(string table, string name)
        {
            mTable = table;
            mName = name;
        }

        public bool HasTranslation
        {
            get { return Translate() != mName; }
        }

        public string GetString(int langId)
        {
            return PosCoreTransText.Text.GetString(mTable, mName);
        }

        public string Translate()
        {
            return PosCoreTransText.Text.GetString(mTable, mName);
        }

        public override string ToString()
        {
            return Translate();
        }
    }
}
