/*
 * Runs the start-of-day operation for the property from this workstation. RunCommand checks
 * configuration, the employee session, the property-level enable flag and the MpsStartOfDay
 * privilege, optionally refuses when open checks exist, asks for confirmation and refuses when
 * offline. It then sends a StartOfDayParam (hierarchy ID, property number, UTC request time) as
 * XML in an envelope through the posting interface and reads a StartOfDayResponseParam from the
 * reply. A missing reply or one of three response types ends the command; otherwise it may print a
 * receipt through PrintSucessfullSOD, then journals the event and shows a completion message.
 */
using System;
using System.Collections;
using System.IO;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Printing.PosPrinterData;
using Elmetor.PosCore.Printing;
using Elmetor.TotalsPosting;
using Elmetor.LES.EGateway;
using Elmetor.EGatewayHandlerCommon;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// This command is used to perfom a start of day functionality. 
    /// </summary>
    internal class StartOfDay : CommandHandlerBase
    {
        #region AllowedWithNoTransaction
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }
        #endregion AllowedWithNoTransaction

        #region AllowCommand
        protected override CommandResult AllowCommand()
        {
            return TestState(TestEmployeeSignedIn |
                             TestTransNotBegun | 
                             TestOnline);
        }
        #endregion AllowCommand

        #region RunCommand
        protected override CommandResult RunCommand()
        {
            // One offline-info object is created up front, handed to both posting calls below, and
            // its IsOffline flag is tested after confirmation.
            Communications.AppOfflineInfo offline = new Communications.AppOfflineInfo(OP);
            // Validate that the configration has been loaded.

            if (CS == null ||
                CS.RvcParm == null)
            {
                return new CommandResult(OpsText.EErrorIds.EMPTY_RVC_PARM_SJ);
            }

            if (CS.EmplSession == null ||
                CS.EmplSession.Employee == null)
            {
                return new CommandResult(OpsText.EErrorIds.EMPTY_EMP_SESSION);
            }

            if (!OP.TransactionState.PropertyParm.General.EnableStartOfDayOPS)
            {
                return new CommandResult(OpsText.EErrorIds.SOD_DISABLED);
            }

            // A false result from the privilege check, which is given an authorization text ID,
            // maps to NO_START_OF_DAY_PRIV.
            if (!OP.CheckEmployeePmcPriv(new [] { PosCore.DataStore.PmcPrivileges.MpsStartOfDay },
                                         OpsText.EAuthorizationIds.AUTH_START_OF_DAY))
            {
                return new CommandResult(OpsText.EErrorIds.NO_START_OF_DAY_PRIV);
            }

            if (CS.EmplSession.RolePrivileges.DoNotAllowSODWithOpenChecks)
            {
                CGwCountChecksReq req = new CGwCountChecksReq();
                CGwCountChecksRsp rsp = new CGwCountChecksRsp();
                ResultBase checkResults = OP.TransactionState.PostingInterface.SendToCheckAndPosting(EMsgTypes.msgCountChecks, req, rsp, offline);
                // Only a successful count reply with a count above zero blocks; if the count
                // request itself fails the command carries on.
                if (checkResults.IsSuccess && rsp.mCount > 0)
                {
                    return new CommandResult(OpsText.EErrorIds.OPEN_CHECKS_EXIST);
                }
            }

            // On cancel LastAction is cleared before returning, which the other exits here do not
            // do.
            if (OP.AskQuestion(OpsText.EErrorIds.CONFIRM_START_OF_DAY) == false)
            {
                OP.LastAction = State.LastAction.Clear();
                return CommandResult.Cancelled; // canceled by user.
            }

            // This test comes after the user has already confirmed, so an offline workstation
            // still sees the question before being refused.
            if (offline.IsOffline)
            {
                return new CommandResult(OpsText.EErrorIds.CANT_EXEC_OFFLINE);
            }

            CGwObjEnvelope reqEnvelope = new CGwObjEnvelope();
            CGwObjEnvelope rspEnvelope = new CGwObjEnvelope();

            var postIf = OP.TransactionState.PostingInterface;
            int prop = OP.TransactionState.PropertyParm.ObjectNumber;
            var mwsId = OP.TransactionState.PropertyParm.ParentHierStrucID.Value;

            // Start to serialize request
            StartOfDayParam graph = new StartOfDayParam();
            graph.HierStrucID = mwsId;
            graph.Prop = prop;
            graph.RequestDateTime = DateTime.UtcNow;

            using (MemoryStream sS = new MemoryStream())
            {
                // The parameter object travels as XML text in the envelope's serializedObject
                // field.
                reqEnvelope.serializedObject = Serializer.ObjectToXml(graph);
                reqEnvelope.Serialize(sS);
            }

            // need to grab the date in the timezone of the property that will be sent
            var propertyWithTimezone = OP.DataStore.ReadPropertyByID(OP.TransactionState.PropertyParm.HierUnit.PropertyID.Value);

            // The property's TZIndex converts the UTC request time to local time; if the property
            // record is not found the UTC time is used unchanged for the receipt and journal.
            var sodResultDateTime = (propertyWithTimezone != null) ? TimeZoneInformation.FromUniversalTime(propertyWithTimezone.TZIndex, graph.RequestDateTime) : graph.RequestDateTime;

            postIf.SendToCheckAndPosting(EMsgTypes.DoStartOfDayRequest, reqEnvelope, rspEnvelope, offline);

            // Check the result
            var rspObj = (StartOfDayResponseParam)Serializer.XmlToObject(rspEnvelope.serializedObject, typeof(StartOfDayResponseParam));
            // AlreadyPerformed, FutureDatePointer and GeneralError each stop the command, and any
            // other type falls through to printing and journaling.
            if (rspObj != null)
            {
                if (rspObj.Type == StartOfDayResponseType.AlreadyPerformed)
                {
                    return new CommandResult(OpsText.EErrorIds.SOD_ALREADY_DONE_FOR_DATE);
                }
                else if (rspObj.Type == StartOfDayResponseType.FutureDatePointer)
                {
                    return new CommandResult(OpsText.EErrorIds.SOD_FAILED_FUTURE_DATE_SAVED);
                }
                else if (rspObj.Type == StartOfDayResponseType.GeneralError)
                {
                    return CommandResult.Failure;
                }
            }
            else
            {
                return CommandResult.Failure;
            }

            // The receipt and the journal entry are produced only once the back office has
            // started the day.
            if (OP.TransactionState.PropertyParm.General.PrintStartOfDayOPS)
            {
                PrintSucessfullSOD(sodResultDateTime);
            }

            // Need to record this SOD in the journal. This will do nothing if journaling is turned off
            OP.Journal.LogStartOfDayFromOps(sodResultDateTime);

            OP.ShowMessage(OpsText.EErrorIds.SOD_COMPLETE);
            return CommandResult.Success; // success
        }
        #endregion RunCommand

        //Print Start of Day Receipt
        private CommandResult PrintSucessfullSOD(DateTime sodDateTime)
        {
            string employeeName = OP.TransactionState.EmployeeSession.Employee != null ? OP.TransactionState.EmployeeSession.Employee.FullName.GetText(OP.TransactionState.Languages.DefaultLangID) : string.Empty;
            // The name is cut to 16 characters and left-aligned in a 16-wide field after the
            // object number: a 20-character name keeps its first 16, and a 10-character one gets 6
            // trailing spaces.
            string headerLine2 = StringUtils.SafeStringFormat("{0} {1,-16}", OP.TransactionState.EmployeeSession.Employee.ObjectNumber.ToString(), employeeName.Length > 16 ? employeeName.Substring(0, 16) : employeeName);

            ArrayList linesDescr = new ArrayList();
            linesDescr.Add(OP.GetOpsText(OpsText.EErrorIds.SOD_RECEIPT_TITLE));
            linesDescr.Add("\n" + headerLine2);
            linesDescr.Add("\n" + sodDateTime);

            // The receipt goes to the workstation's validation printer; without it the method
            // returns NO_VALIDATION_PRINTER and prints nothing.
            DbPrinter kitchenPrinter = OP.DataStore.ReadPrinterByID(OP.UwsDef.Printers.ValidationPrinterId());
            if (kitchenPrinter == null)
            {
                return new CommandResult(OpsText.EErrorIds.NO_VALIDATION_PRINTER);
            }

            // get Backup printer
            DbPrinter backupPrinter = OP.DataStore.ReadPrinterByID(OP.UwsDef.Printers.BackupPrinterId());

            // The backup printer is passed with the main one, and the three lines print centered
            // in normal size with a full cut after them.
            PrintGeneric receipt = new PrintGeneric(OP.DataStore, kitchenPrinter, backupPrinter, OP.UwsDef, OP.CurrentLangId, "Print Start of Day");
            receipt.Add(linesDescr, TextAttribute.eNormal, TextAlignment.Centered, TextSize.NormalSize);
            receipt.BAddFullCut = true;
            PrintManager.SubmitUnsupervisedJob(receipt, false);

            return CommandResult.Success;
        }
    }
}
