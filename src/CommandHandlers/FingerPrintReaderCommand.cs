/*
 * Signs an employee in from fingerprint data carried by the initiating command, with the employee,
 * operator and transaction requirements all waived. If the Engage hub page is shown, the
 * fingerprint feature is posted to the Engage client as a device message and no sign-in happens.
 * Otherwise the print is matched against new and old templates to find an employee ID. The
 * device's stored conversion result is then cleared, the login ID is validated, and a nested
 * SignIn command runs with that ID, sharing this command's state.
 */
using System;
using DPUruNet;
using Elmetor.Engage.Hosting.Messages;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using ELMETOR.ElmetorFingerPrintDeviceSupport;

namespace Elmetor.Ops.CommandHandlers {
    class FingerPrintReaderCommand : CommandHandlerBase {

        protected override bool AllowedWithNoEmployee() {
            return true;
        }

        protected override bool AllowedWithNoOperator() {
            return true;
        }
        protected override bool AllowedWithNoTransaction() {
            return true;
        }

        protected override CommandResult AllowCommand() {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand() {

            string employeeId = String.Empty;
            FingerPrintData fingerPrintData = InitiatingCommand.Data as FingerPrintData;
            var convResult = ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd;

            // Fails only when both the command data and the device's conversion result are
            // missing; either one alone lets processing continue.
            if (fingerPrintData == null && convResult == null) {
                return new CommandResult(EErrorIds.INVALID_FINGERPRINT_DATA);
            }
            if (OP.GetEngageDisplayed() && OP.IsHubPageDisplayed) {
                DeviceDataMessage deviceDataMessage = new DeviceDataMessage();
                deviceDataMessage.DeviceType = "FINGERPRINT";
                // With no fingerprint data in the command, the null-conditional access sends the
                // message with null data.
                deviceDataMessage.Data = fingerPrintData?.fingerFeature.ToString();
                OP.EngageClientApplication.PostMessage(deviceDataMessage);
                return CommandResult.Success;
            }

            var result = FingerPrintReaderUtils.LookupFPInBothNewAndOldTemplates(fingerPrintData, ref employeeId, OP);
             if (result.IsFailed) {
                return result;
            }

            // Cleared only after a successful lookup, so a failed lookup leaves the stored
            // conversion result in place.
            ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd = null;

            result = FingerPrintReaderUtils.ValidateEmployeeLoginIDAndAlternateLoginID(OP, ref employeeId);
            if (result.IsFailed) {
                return result;
            }
            return DoFingerprintSignIn(employeeId);
        }

        private CommandResult DoFingerprintSignIn(string id) {
            // login
            var poplogin = new SignIn();
            // This command's state is copied into SignIn before it runs and copied back
            // afterwards, so this command ends with the state the sign-in produced.
            CopyInitialStateTo(poplogin);
            poplogin.InitiatingCommand.Text       = id;
            poplogin.FingerPrintUsedForEntry      = true;
            var result = poplogin.Run();
            CopyFinalStateFrom(poplogin);
            return result;
        }
    }
}
