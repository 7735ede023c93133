/*
 * Enumerations for how an entry is requested, how a response was entered (Cancelled is the zero
 * value), and which kind of selection is requested.
 */
namespace Elmetor.Ops.Input
{
    public enum RequestEntryType
    {
        Default,
        Numeric,
        Decimal,
        Amount,
        String
    }

    public enum ResponseEntryMethod
    {
        Cancelled,
        Manual,
        BarCode,
        MagCard,
        ElmetorEmployeeMagCard,
        FingerPrint
    }

    public enum SelectionRequestType
    {
        MajorGroup,
        FamilyGroup,
        MenuItemClass,
        RevenueCenter
    }
}
