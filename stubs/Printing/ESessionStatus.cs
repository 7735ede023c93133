// Stand-in for the printing framework's session status: the states a print job can end in.
namespace Elmetor.Printing
{
    public enum ESessionStatus
    {
        PENDING,
        PRINTING,
        COMPLETED,
        CANCELLED,
        FAILED_PRINTING,
    }
}
