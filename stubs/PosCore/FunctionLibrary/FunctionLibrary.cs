// Stand-in for the POS core function library.
namespace Elmetor.PosCore.FunctionLibrary
{
    public class OperationStrings
    {
    }
}
