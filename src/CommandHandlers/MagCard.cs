/*
 * Routes a mag-stripe read either to the Engage hub page or to employee sign-in. A reader error
 * ends with CANCELED for a failed swipe, or INVALID_MAGCARD otherwise. An employee card read while
 * the hub page is displayed is forwarded to the client application. Any other valid employee card
 * goes to DoSignIn, unless sign-in is blocked.
 */
using Elmetor.Engage.Hosting.Messages;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops.OpsText;
using System;

namespace Elmetor.Ops.CommandHandlers {
  /// <summary>
  /// Handle mag-card data input.
  /// </summary>
  internal class MagCard : CommandHandlerBase {
    protected override bool AllowedWithNoEmployee() { return true; }
    protected override bool AllowedWithNoOperator() { return true; }
    protected override bool AllowedWithNoTransaction() { return true; }

    protected override CommandResult AllowCommand() { return CommandResult.Success; }

    protected override CommandResult RunCommand() {
      if (this.InitiatingCommand.Data is MagStripeReaderError) {
        if ((this.InitiatingCommand.Data as MagStripeReaderError).IsFailedSwipe())
          return new CommandResult(EErrorIds.CANCELED);
        else
          return new CommandResult(EErrorIds.INVALID_MAGCARD);
      }

      var track = this.InitiatingCommand.Data as MagStripeReaderData;

      // Only an employee card is forwarded here; any other read falls through to the sign-in
      // checks below.
      if (track != null && OP.GetEngageDisplayed() && OP.IsHubPageDisplayed)
      {
          string tna = String.Empty;
          if (MagCardUtils.IsElmetorEmplCard(track.Track2Data, out tna))
          {
              var myMessage = new DeviceDataMessage();
              myMessage.Status = true;
              myMessage.DeviceType = "MAGCARD";
              myMessage.Data = tna;
              // Handling ends once the message is posted, so no sign-in happens.
              OP.EngageClientApplication.PostMessage(myMessage);
              return CommandResult.Success;
          }
      }

      if (track == null)
        return new CommandResult(EErrorIds.INVALID_MAGCARD);

      if (!track.Track2Valid)
        return new CommandResult(EErrorIds.CANCELED);

      string tna2Card = String.Empty;
      if (MagCardUtils.IsElmetorEmplCard(track.Track2Data, out tna2Card)) {
        // A second employee card is rejected only when suspend/resume and follow-me are both
        // disabled.
        if (CS.EmplSession.EmployeeSignedIn &&
            !CS.RvcParm.General.EnableSuspendResume &&
            !CS.RvcParm.General.EnableFollowMe)
          return new CommandResult(EErrorIds.EMPL_EXISTS);
      }
      else {
        // A card that is not an employee card is an error when no one is signed in, and a plain
        // cancel otherwise.
        if (!CS.EmplSession.EmployeeSignedIn)
          return new CommandResult(EErrorIds.INV_EMPL_CARD);
        else
          return CommandResult.Cancelled;
      }

      return DoSignIn(tna2Card);
    }
  }
}
