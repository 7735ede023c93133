/*
 * Lists the tasks that can be done on a closed check, with NONE as the zero value.
 */
namespace Elmetor.Ops.CommandHandlers
{
    public enum CLosedCheckTask
    {
        NONE,
        REOPEN,
        ADJUST,
        VOID,
        REPRINT
    }
}
