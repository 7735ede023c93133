/*
 * Handles the command by calling the inherited MergeUnmergeTable with false.
 */
namespace Elmetor.Ops.CommandHandlers
{
    internal class UnmergeTable : MergeTableBase
    {
        protected override CommandResult RunCommand()
        {
            return MergeUnmergeTable(false);
        }
    }
}
