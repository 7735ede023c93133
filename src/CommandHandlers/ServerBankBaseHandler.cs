/*
 * Base class for server bank commands: they are allowed offline and have server bank checks turned
 * on by default. Several subclasses override AllowedOffline back to false.
 */
namespace Elmetor.Ops.CommandHandlers
{
  internal abstract class ServerBankBaseHandler : CashManagementBaseHandler
  {
    protected override bool AllowedOffline
    {
      get
      {
        return true;
      }
    }

    protected override bool DoServerBankChecks
    {
      get
      {
        return true;
      }
    }

    protected override CommandResult AllowCommand()
    {
      return base.AllowCommand();
    }
  }
}
