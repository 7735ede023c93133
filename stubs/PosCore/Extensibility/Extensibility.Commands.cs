// Stand-in for the POS core extensibility command modules.
namespace Elmetor.PosCore.Extensibility.Commands
{
    public class CommandModule
    {
    }
}
