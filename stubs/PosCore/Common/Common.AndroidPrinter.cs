// Stand-in for the POS core Android printer support: a printer taking plain strings.
namespace Elmetor.PosCore.Common.AndroidPrinter
{
    public class StringPrinter
    {
    }
}
