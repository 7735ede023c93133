using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.CommandHandlers {
  /// <summary>
  /// Simulate a mag-card read for testing.
  /// </summary>
  internal class MagCardTest : CommandHandlerBase {

    protected override bool AllowedWithNoEmployee() { return true; }
    protected override bool AllowedWithNoOperator() { return true; }
    protected override bool AllowedWithNoTransaction() { return true; }

    protected override CommandResult AllowCommand() { return CommandResult.Success; }

    protected override CommandResult RunCommand() {
      // Convert the event arguments into a MagStripeReaderData object.

    if(this.InitiatingCommand.Arguments == null || this.InitiatingCommand.Arguments.Length == 0)
      return CommandResult.Failure;

    // Arguments must be non-empty. An empty list fails before any parsing.
    var msrData = MagStripeReaderData.FromTestString(this.InitiatingCommand.Arguments);

      // Pass the track data to the command handler.
      var commandHandler = new MagCard();
      // The nested handler needs this handler's context to make the same checks. Its changes are
      // copied back afterwards so a simulated sign-in takes effect.
      this.CopyInitialStateTo(commandHandler);
      commandHandler.InitiatingCommand.Data = msrData;
      var result = commandHandler.Run();
      this.CopyFinalStateFrom(commandHandler);
      return result;
    }
  }
}
