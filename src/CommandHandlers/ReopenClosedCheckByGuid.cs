/*
 * Variant of ReopenClosedCheck that gets the check through GetClosedCheckByGuid.
 */
namespace Elmetor.Ops.CommandHandlers
{
  internal class ReopenClosedCheckByGuid : ReopenClosedCheck
  {
    protected override CommandResult GetClosedCheck()
    {
      return GetClosedCheckByGuid();
    }
  }
}
