// Stand-in for the POS core extensibility printer data: how a printed line looks.
namespace Elmetor.PosCore.Extensibility.Printing.PosPrinterData
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right,
        LEFT = Left,
        CENTER = Center,
        Centered = Center
    }

    public enum TextAttribute
    {
        Normal,
        Emphasized,
        Reversed,
        None = Normal,
        Default = Normal,
        NORMAL = Normal,
        eNormal = Normal,
        BOLD = Emphasized
    }

    public enum TextSize
    {
        Normal,
        Compressed,
        Double,
        DoubleWidthTall,
        STANDARD = Normal,
        NormalSize = Normal,
        DOUBLE_WIDE = Double
    }
}

namespace Elmetor.PosCore.DataStore.DbRecords
{
    /// <summary>
    /// The printer data names as the data store's printer records give them (PosPrinterData.TextAlignment, ...);
    /// each converts to the printed line's look of the same name.
    /// </summary>
    public static class PosPrinterData
    {
        public enum TextAlignment
        {
            Left,
            Center
        }

        public enum TextAttribute
        {
            None,
            Normal,
            Emphasized,
            Reversed
        }

        public enum TextSize
        {
            Normal,
            Double
        }

        public static Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAlignment ToLineAlignment(TextAlignment alignment)
        {
            return alignment == TextAlignment.Center
                ? Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAlignment.Center
                : Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAlignment.Left;
        }

        public static Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAttribute ToLineAttribute(TextAttribute attribute)
        {
            switch (attribute)
            {
                case TextAttribute.Emphasized:
                    return Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAttribute.Emphasized;
                case TextAttribute.Reversed:
                    return Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAttribute.Reversed;
                default:
                    return Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextAttribute.Normal;
            }
        }

        public static Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextSize ToLineSize(TextSize size)
        {
            return size == TextSize.Double
                ? Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextSize.Double
                : Elmetor.PosCore.Extensibility.Printing.PosPrinterData.TextSize.Normal;
        }
    }
}
