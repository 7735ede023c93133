/*
 * Runs a PMS inquiry for a reference number the employee enters and shows what the PMS returns.
 * RunCommand maps the command number to one of 16 PMS interface links. It reads the primary,
 * backup and offline interfaces, builds interface data and request data, and calls DoPmsInquire. A
 * loop then reacts to each PmsResult: error results retry on the primary after the employee
 * confirms, the external buffer result moves to the backup interface, offline posting moves to the
 * offline interface, and a user message or any other result ends the loop. On Success a response
 * longer than three characters is reflowed into 16-character chunks and shown; exceptions are
 * logged, shown and turned into Failure.
 */
namespace Elmetor.Ops.CommandHandlers
{
    #region using

    using System;
    using System.Text;


    using Elmetor.Ops.Common;
    using Elmetor.PMS;
    using Elmetor.PosCore.Common;
    using Elmetor.PosCore.Common.Classes;
    using Elmetor.PosCore.DataStore.DbRecords;

    using OpsText;

    #endregion using

    #region class PmsInquire

    /// <summary>
    /// Inquire a PMS process.
    /// </summary>
    class PmsInquire : CommandHandlerBase
    {
        #region override

        /// <summary>
        /// Yes this command is allowed.
        /// </summary>
        ///
        /// <returns>
        /// Always returns <see langword="true" />.
        /// </returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// Allowed if there is no employee.
        /// </summary>
        ///
        /// <returns>
        /// Always <see langword="true"/>.
        /// </returns>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// Allow this command unless waste mode is active.
        /// </summary>
        ///
        /// <returns>
        /// <see cref="CommandResult.Success"/> unless waste mode is active.
        /// </returns>
        protected override CommandResult AllowCommand()
        {
            // Waste mode is the only check here; neither a transaction nor a signed-in employee is
            // required.
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.cannotOperateOnVoidedOrTotaledOrder);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Run the PMS inquire protocol.
        /// </summary>
        ///
        /// <returns>
        /// The result of the command.<br />
        /// One of either:
        /// <list type="bullet">
        /// <item><see cref="CommandResult.Success"/></item>
        /// <item><see cref="CommandResult.Failure"/></item>
        /// </list>
        /// </returns>
        protected override CommandResult RunCommand()
        {
            // Holds the result returned at the end; early exits return directly, with Cancelled
            // for a bad index and the reference entry's own result when that entry does not
            // succeed.
            CommandResult lastCommandResult = CommandResult.Success;

            // The number should be the pms number.
            int pmsIndex = -1;
            long inputNumber = InitiatingCommand.Number;

            // check if pms index is valid
            if (!CF.TryParse(inputNumber.ToString(), out pmsIndex) || pmsIndex < 1 || pmsIndex > 16)
            {
                // The command number is parsed from its string form, so a value too large for an
                // int fails; an index of 0 shows invalidPmsOption, and any other rejected value
                // shows pmsIndexOutOfRange with whatever pmsIndex holds.
                if (pmsIndex == 0)
                {
                    OP.ShowError(EErrorIds.invalidPmsOption);
                }
                else
                {
                    OP.ShowError(EErrorIds.pmsIndexOutOfRange, pmsIndex);
                }

                // The error has already been shown, so Cancelled is returned instead of an error
                // result.
                return CommandResult.Cancelled;
            }

            try
            {
                // get the PMS interface by index
                DbInterface interfaceInfo = DS.ReadPmsInterfaceByIndex(OP.TransactionState.RvcParm.InterfaceLinks, pmsIndex);

                // The link must exist and have the PMS service type; otherwise the command stops
                // with pmsLinkIsUndefined before the employee is asked for anything.
                if (interfaceInfo == null || interfaceInfo.ServiceType != (int)PosEnums.InterfaceTypes.PMS)
                {
                    // the PMS link is undefined
                    lastCommandResult = new CommandResult(EErrorIds.pmsLinkIsUndefined, pmsIndex.ToString());
                    return lastCommandResult;
                }

                // get backup interface
                DbInterface backupInterface = DS.ReadInterfaceByNum(interfaceInfo.BackupInterfaceNumber);

                // and offline interface
                DbInterface offlineInterface = DS.ReadInterfaceByNum(interfaceInfo.OfflineInterfaceNumber);

                // get the interface data using the primary interface
                SerializableDictionary<string, string> pmsInterface = PmsCommon.CreateInterfaceData(interfaceInfo,
                                                                                                    OP.CurrentLangId,
                                                                                                    DS.GetServiceUrl(interfaceInfo.ServiceID));

                // create the PMS data - get reference number always from serial interface
                string referenceNumber = string.Empty;

                // The reference number is asked for only after the primary link is found; if the
                // entry does not succeed the command ends with its result and nothing is sent.
                lastCommandResult = this.GetReferenceEntry(ETitlesIds.idTitlePMS, EPromptsIds.enterReferenceNumber, out referenceNumber);
                if (!lastCommandResult.IsSuccess)
                {
                    return lastCommandResult;
                }

                // The same pmsData is reused for every attempt in the loop below, with its
                // ReTransmit and ReTransmitUsingBackup keys rewritten before each one.
                SerializableDictionary<string, string> pmsData = PmsCommon.CreatePmsData(this.OP, referenceNumber);

                // PMS
                PmsBase pms = new PmsBase(this.OP.OpsNumberFormatInfo.NumberDecimalDigits);

                // pms rsp
                string pmsRsp = string.Empty;

                // start the protocol with the primary interface
                PmsBase.PmsResult result = this.DoPmsInquire(pms, ref pmsRsp, false, pmsData, pmsInterface);

                // curInf is the interface named in messages and prompts; it starts as the primary
                // and moves to the backup or offline interface when those are tried.
                DbInterface curInf = interfaceInfo;
                bool again = true;
                // A case sets errorShown when it has already shown an error and rewritten result
                // to another case; the next pass then skips that case's own first message, and
                // every case clears the flag after checking it.
                bool errorShown = false;

                // Each pass handles the latest result; again becomes false only when the employee
                // declines a retry, on a UserMessage, or on a result with no case here, such as
                // Success.
                while (again)
                {
                    switch (result)
                    {
                        // NoRoomFound result if PMS does not find the reference number.
                        case PmsBase.PmsResult.NoRoomFound:
                            if (!errorShown)
                            {
                                this.OP.ShowError(EErrorIds.pmsSerialInquireNoRoomFound, GetName(curInf, OP.CurrentLangId), curInf.ObjectNumber);
                            }

                            // this error is displayed for all with the result above
                            errorShown = false;

                            // reset the current interface
                            curInf = interfaceInfo;

                            // ask if serial retry
                            if (OP.AskQuestion(EConfirmIds.pmsRetryError, StringUtils.SafeStringFormat("{0}({1})", GetName(curInf, OP.CurrentLangId), curInf.ObjectNumber)))
                            {
                                // A retry from this case always goes back to the primary interface
                                // data, marked as a retransmission that does not use the backup.
                                pmsData["ReTransmit"] = true.ToString();
                                pmsData["ReTransmitUsingBackup"] = false.ToString();
                                result = this.DoPmsInquire(pms, ref pmsRsp, false, pmsData, pmsInterface);
                            }
                            else
                            {
                                // Declining leaves result as NoRoomFound, so the command ends in
                                // Failure.
                                again = false;
                            }

                            break;

                        // the PMS link returned an error
                        case PmsBase.PmsResult.PMSReturnedError:
                        // These two results share NoRoomFound's handling but show the
                        // returned-error message instead.
                        case PmsBase.PmsResult.BadCommunication:
                            if (!errorShown)
                            {
                                this.OP.ShowError(EErrorIds.pmsSerialInquireReturnedError, GetName(curInf, OP.CurrentLangId), curInf.ObjectNumber);
                            }

                            // this error is displayed for all with the result above
                            errorShown = false;

                            // reset the current interface
                            curInf = interfaceInfo;

                            // ask if serial retry
                            if (this.OP.AskQuestion(EConfirmIds.pmsRetryError, StringUtils.SafeStringFormat("{0}({1})", GetName(curInf, OP.CurrentLangId), curInf.ObjectNumber)))
                            {
                                pmsData["ReTransmit"] = true.ToString();
                                pmsData["ReTransmitUsingBackup"] = false.ToString();
                                result = this.DoPmsInquire(pms, ref pmsRsp, false, pmsData, pmsInterface);
                            }
                            else
                            {
                                // Declining keeps the error result, which later maps to Failure.
                                again = false;
                            }

                            break;

                        // This result switches to the backup interface when one is defined with
                        // the PMS service type.
                        case PmsBase.PmsResult.ExternalBufferNeedsSoftwareUpgrade:
                            if (!errorShown)
                            {
                                this.OP.ShowError(EErrorIds.pmsExternalBufferNeedsUpgrade, GetName(curInf, OP.CurrentLangId), curInf.ObjectNumber);
                            }

                            errorShown = false;

                            // try the backup interface
                            if (backupInterface != null && (backupInterface.ServiceType == (int)PosEnums.InterfaceTypes.PMS))
                            {
                                curInf = backupInterface;

                                // ask if serial retry
                                if (
                                    this.OP.AskQuestion(
                                        EConfirmIds.pmsRetryExternalBuffer, StringUtils.SafeStringFormat("{0}({1})", GetName(curInf, OP.CurrentLangId), curInf.ObjectNumber)))
                                {
                                    // ReTransmit takes the old value of ReTransmitUsingBackup
                                    // before that key is set to true, so a backup attempt is
                                    // marked as a retransmission only if the attempt before it
                                    // also used the backup.
                                    pmsData["ReTransmit"] = pmsData.ToBoolean("ReTransmitUsingBackup").ToString();
                                    pmsData["ReTransmitUsingBackup"] = true.ToString();

                                    SerializableDictionary<string, string> backupPmsInterface = null;

                                    // get the interface data using the backup interface
                                    backupPmsInterface = PmsCommon.CreateInterfaceData(backupInterface,
                                                                                                this.OP.CurrentLangId,
                                                                                                DS.GetServiceUrl(backupInterface.ServiceID));

                                    // change the current interface
                                    curInf = backupInterface;

                                    // start the protocol with the backup interface
                                    result = this.DoPmsInquire(pms, ref pmsRsp, false, pmsData, backupPmsInterface);
                                }
                                else
                                {
                                    again = false;
                                }
                            }
                            else
                            {
                                // With no PMS backup, result is rewritten to OfflinePosting when
                                // an offline PMS interface exists and to PMSReturnedError
                                // otherwise, and errorShown stops the next pass from showing its
                                // first message.
                                this.OP.ShowError(EErrorIds.pmsInterfaceNotDefined, GetName(interfaceInfo, OP.CurrentLangId), interfaceInfo.ObjectNumber);
                                if (offlineInterface != null && (offlineInterface.ServiceType == (int)PosEnums.InterfaceTypes.PMS))
                                {
                                    result = PmsBase.PmsResult.OfflinePosting;
                                }
                                else
                                {
                                    this.OP.ShowError(EErrorIds.cannotOperateSecPmsOffline, interfaceInfo.Name, interfaceInfo.ObjectNumber);

                                    result = PmsBase.PmsResult.PMSReturnedError;
                                }

                                errorShown = true;
                            }

                            break; // ExternalBufferNeedsSoftwareUpgrade

                        case PmsBase.PmsResult.OfflinePosting:
                            if (!errorShown)
                            {
                                this.OP.ShowError(EErrorIds.pmsLinkIsOfflineInq, GetName(curInf, OP.CurrentLangId), curInf.ObjectNumber);
                            }

                            errorShown = false;

                            // Offline attempts pass true for offlinePosting and clear both
                            // retransmit flags.
                            if (offlineInterface != null && (offlineInterface.ServiceType == (int)PosEnums.InterfaceTypes.PMS))
                            {
                                string offlineInterfaceName = string.Empty;
                                if (offlineInterface != null)
                                {
                                    offlineInterfaceName = StringUtils.SafeStringFormat(
                                        "{0}({1})", GetName(offlineInterface, OP.CurrentLangId), offlineInterface.ObjectNumber);
                                }

                                // ask if serial retry
                                if (this.OP.AskQuestion(EConfirmIds.pmsRetryOffline, offlineInterfaceName))
                                {
                                    pmsData["ReTransmit"] = false.ToString();
                                    pmsData["ReTransmitUsingBackup"] = false.ToString();

                                    SerializableDictionary<string, string> offlinePmsInterface = null;

                                    // get the interface data using the offline interface
                                    offlinePmsInterface = PmsCommon.CreateInterfaceData(offlineInterface,
                                                                                                 this.OP.CurrentLangId,
                                                                                                 DS.GetServiceUrl(offlineInterface.ServiceID));

                                    curInf = offlineInterface;

                                    // start the protocol with the offline interface
                                    result = this.DoPmsInquire(pms, ref pmsRsp, true, pmsData, offlinePmsInterface);
                                }
                                else
                                {
                                    again = false;
                                }
                            }
                            else
                            {
                                // Mirrors the backup case: with no offline PMS interface, result
                                // becomes ExternalBufferNeedsSoftwareUpgrade if a PMS backup
                                // exists, else PMSReturnedError.
                                OP.ShowError(EErrorIds.cannotOperateSecPmsOffline, GetName(interfaceInfo, OP.CurrentLangId), interfaceInfo.ObjectNumber);
                                if (backupInterface != null && (backupInterface.ServiceType == (int)PosEnums.InterfaceTypes.PMS))
                                {
                                    result = PmsBase.PmsResult.ExternalBufferNeedsSoftwareUpgrade;
                                }
                                else
                                {
                                    this.OP.ShowError(EErrorIds.pmsInterfaceNotDefined, interfaceInfo.Name, interfaceInfo.ObjectNumber);
                                    result = PmsBase.PmsResult.PMSReturnedError;
                                }

                                errorShown = true;
                            }

                            break; // PmsResult.OfflinePosting

                        // pms protocol would return user message
                        case PmsBase.PmsResult.UserMessage:
                            // user message is more than 3 chars
                            if (pmsRsp.Length > 3)
                            {
                                // trim the end first
                                string str = pmsRsp.TrimEnd(' ');

                                // truncate the first 3 chars
                                int pmsOffset = 3;
                                // For example, a response of "ABCHello   " is trimmed to
                                // "ABCHello" and "Hello" is shown; responses of three characters
                                // or fewer show nothing but still end the loop.
                                OP.ShowMessage(str.Substring(pmsOffset, str.Length - pmsOffset));
                            }

                            again = false;
                            break;

                        // success or any other result
                        default:
                            // leave the loop
                            again = false;
                            break;
                    }
                }

                // Only Success counts; every other final result, UserMessage included, returns
                // Failure.
                if (result == PmsBase.PmsResult.Success)
                {
                    // check whether we have a returned message
                    if (pmsRsp.Length > 3)
                    {
                        // display a message box
                        // remove PMS command and surplus " "
                        string dispMsg = pmsRsp.Substring(2, pmsRsp.Length - 2);

                        // reformat the message in lines with 16 chars
                        // add blank to fill the row
                        int remainder = dispMsg.Length % 16;
                        // For example, a 40-character response leaves 38 characters after the
                        // first two are dropped; 38 % 16 is 6, so 10 spaces pad it to 48, giving
                        // three chunks.
                        if (remainder > 0)
                        {
                            dispMsg += new string(' ', 16 - remainder);
                        }

                        // calc the number of lines
                        int nrOfLines = dispMsg.Length / 16;

                        // create a stringbuilder to construct the output string
                        // format
                        StringBuilder sb = new StringBuilder();
                        // Chunks are paired: an even chunk is followed by a space and an odd one
                        // by a newline, so three chunks give chunk0, space, chunk1, newline,
                        // chunk2, space.
                        for (int i = 0; i < nrOfLines; i++)
                        {
                            // new line
                            sb.Append(dispMsg.Substring(i * 16, 16));

                            if (i % 2 == 1)
                            {
                                sb.Append(Environment.NewLine);
                            }
                            else
                            {
                                sb.Append(" ");
                            }
                        }

                        // display the info
                        OP.ShowMessage(sb.ToString());
                    }

                    lastCommandResult = CommandResult.Success;
                }
                else
                {
                    lastCommandResult = CommandResult.Failure;
                }
            }
            catch (Exception ex)
            {
                // The message includes the inner exception's message when there is one; it is
                // logged through LogAlways and shown before Failure is returned.
                string message = ex.InnerException != null
                                     ? string.Format(OP.Text.GetString(ECommandErrorsIds.pmsInquireFailedException), ex.Message, ex.InnerException.Message)
                                     : string.Format(OP.Text.GetString(ECommandErrorsIds.pmsInquireFailed), ex.Message);
                OpsLogger.LogAlways(message);
                OP.ShowError(message);

                return CommandResult.Failure;
            }

            return lastCommandResult;
        }

        #endregion

        #region private

        /// <summary>
        /// Do pms inquire.
        /// </summary>
        ///
        /// <param name="pms">
        /// Pms instance.
        /// </param>
        /// <param name="rsp">
        /// The pms response.
        /// </param>
        /// <param name="offlinePosting">
        /// Indicates wheter it's offline posting.
        /// </param>
        /// <param name="pmsData">
        /// Pms data.
        /// </param>
        /// <param name="pmsInterface">
        /// Pms interface.
        /// </param>
        ///
        /// <returns>
        /// The resut of inquiry.
        /// </returns>
        private PmsBase.PmsResult DoPmsInquire(PmsBase pms,
            ref string rsp,
            bool offlinePosting,
            SerializableDictionary<string, string> pmsData,
            SerializableDictionary<string, string> pmsInterface)
        {
            // The prompt shows communication in progress only around the PmsInquire call and then
            // switches to processing; rsp is filled by the call and read by RunCommand.
            OP.SetPromptArea(EPromptsIds.pmsSerialCommunicationInProgress);
            PmsBase.PmsResult result = pms.PmsInquire(ref rsp, offlinePosting, pmsData, pmsInterface);
            OP.SetPromptArea(EPromptsIds.processing);

            return result;
        }


        private string GetName(DbInterface curInf, int langID)
        {
            // A null localized name becomes an empty string, so the message formatting always
            // receives a string.
            string name = curInf.Name.GetString(langID);
            if (name != null)
            {
                return name;
            }

            return string.Empty;
        }
        #endregion

        #endregion
    }
}
