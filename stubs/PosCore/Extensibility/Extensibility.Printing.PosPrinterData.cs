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
