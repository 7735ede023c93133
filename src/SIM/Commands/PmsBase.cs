/*
 * Sends a script-built message to a PMS interface host and hands the reply back to the script
 * through shared state on Global. TxMsg, ReTxMsg and TxMsgOnly format the current script line into
 * Global.PmsTxBuffer, and ReTxMsg also marks the next send as a retransmit. GetRxMsg and TxMsgOnly
 * then run the exchange through PmsTxRxMessage, while WaitForRxMsg only sets flags and returns a
 * Retry code. InternalPmsTxRxMessage frames the buffer with a sequence number, sends it, retries
 * or switches to a backup host on failure, and checks the reply's sequence number. A successful
 * reply lands in Global.PmsRxBuffer with PmsRxBufferPending set, and RxMsg splits it into script
 * fields and clears that flag.
 */
using System;
using System.Text;

using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;

using Elmetor.LES.Interface;

using Elmetor.Ops.SIM;
using Elmetor.Ops.SIM.Commands;


using Elmetor.PMS;
using Elmetor.PMS.PmsBase;
using Elmetor.Ops.PosCoreText;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops.SIM.Commands
{
    /// <summary>
    /// Base for the PMS script commands; the derived commands pass messages through the shared
    /// Global transmit and receive buffers rather than through arguments.
    /// </summary>
    abstract class OpsPmsCommand : OpsSimCommand
    {
        #region Members

        public const int ASCII_FS = 0x1C; // ASCII Field Separator character

        #endregion

        #region Protected Methods

        /// <summary>
        /// Sends Global.PmsTxBuffer and copies a non-empty reply into Global.PmsRxBuffer; an empty
        /// reply leaves whatever the inner call put there, such as the '_timeout' marker, in place.
        /// </summary>
        internal PmsResult PmsTxRxMessage(bool txOnly)
        {
            string request = Global.PmsTxBuffer.ToString();

            string response = "";
            PmsResult result = InternalPmsTxRxMessage(txOnly, request, ref response);

            if (!string.IsNullOrEmpty(response))
                Global.PmsRxBuffer = new StringBuilder(response);

            return result;
        }

        /// <summary>
        /// Performs one full exchange: checks the host and the event, builds the frame, sends it in
        /// a loop that can retry or move to a backup host, then checks the reply. The payload with
        /// its sequence framing removed comes back through response, and the result code tells the
        /// caller whether response is usable.
        /// </summary>
        internal PmsResult InternalPmsTxRxMessage(bool txOnly, string request, ref string response)
        {
            PmsResult result = PmsResult.TIMEOUT;

            char seqID = ' ';
            String strHexRequest = string.Empty;
            String strHexResponse = string.Empty;
            StringBuilder txMessage = new StringBuilder();
            Elmetor.PosCore.DataStore.DbRecords.DbInterface pmsHost;

            // Always start with a clean slate
            Global.PmsRxBuffer = new StringBuilder();

            // In FakePms mode nothing is sent; the call reports success with an empty receive
            // buffer marked pending.
            if (Global.FakePms)
            {
                Global.PmsRxBufferPending = true;
                return PmsResult.SUCCESS;
            }

            // currPmsInterface stays at the configured interface while nextPmsInterface can change
            // to the backup; comparing the two below lets the switch to the backup happen only
            // once per call.
            int currPmsInterface = Global.InterfaceID;
            int nextPmsInterface = currPmsInterface;

            // A missing interface record ends the call before the sequence number is advanced.
            pmsHost = GetPmsHostAddress(nextPmsInterface);
            if (pmsHost == null)
            {
                OP.ShowError(OpsText.EErrorIds.errPmsCommandError);
                return PmsResult.FAILURE;
            }
            ConvertDbInterfaceToPmsDefinition(pmsHost);

            // A fresh message takes the next sequence number in the range 1 to 99, so 99 wraps to
            // 1; a retransmit keeps the number of the message it repeats. The number advances here
            // even when a check below returns without sending.
            if (!Global.PmsTxIsRetransmit)
            {
                if (++Global.PmsSequenceNumber >= 100)
                    Global.PmsSequenceNumber = 1;
            }

            int curPmsSeqNum = Global.PmsSequenceNumber;

            // Check inquire posting if logged in
            if (Global.EventType == EventTypes.TDVAL)
            {
                // Inquiries need a signed-in employee unless the interface record allows inquiries
                // without sign-in.
                if (!pmsHost.IF_INQ_WO_SIGN_IN)
                {
                    if (!OP.OpsContext.EmployeeSignedIn)
                    {
                        // Logging is wrapped so that a logging failure cannot keep the error from
                        // being shown and FAILURE from being returned.
                        try
                        {
                            OpsLogger.LogAlways(string.Format("SIM/PMS interface [inquire] command requires user to be logged in (level {0})\n{1}",
                                OP.CommandProcessorCount, System.Environment.StackTrace));
                        }
                        catch (Exception) { }
                        OP.ShowError(OpsText.EErrorIds.errPmsNeedSignInAnInquireWillFail);
                        return PmsResult.FAILURE;
                    }
                }
            }
            else if (Global.EventType == EventTypes.TENDERMEDIA)
            {
                Elmetor.PosCore.Extensibility.Ops.OpsTmedEventArgs opsTmedEvent = Global.EventMonitorArgs as Elmetor.PosCore.Extensibility.Ops.OpsTmedEventArgs;
                if (opsTmedEvent != null)
                {
                    DbTenderMedia tmedDef = opsTmedEvent.TmedDef;
                    // A zero tender total is posted only when the tender media record allows zero
                    // totals; otherwise the error is shown and SUCCESS is returned without sending
                    // anything or setting PmsRxBufferPending.
                    if (opsTmedEvent.Total == 0.0m && tmedDef.PmsPostZeroTtl == false)
                    {
                        OP.ShowError(OpsText.EErrorIds.errPmsCallTranNotSetPositiveAmountError);
                        return PmsResult.SUCCESS;
                    }
                }
            }

            // Retransmits carry 'R' after the sequence number instead of a space.
            if (Global.PmsTxIsRetransmit)
            {
                seqID = 'R';
            }

            while (true)
            {
                txMessage = new StringBuilder(); // Could be a retransmit

                if (Global.MsgFormat == MsgFormatEnum.HEX_WITH_NORETRY)
                {
                    txMessage.Append((char)ASCII_FS);   // For serial port hardware detection
                }

                // Frame layout by format, for sequence 7 and payload P: HEX_WITH_NORETRY sends the
                // separator byte, '07', seqID and P; ASCII sends '07', seqID and P; any other
                // format sends P alone.
                if (Global.MsgFormat == MsgFormatEnum.HEX_WITH_NORETRY || Global.MsgFormat == MsgFormatEnum.ASCII)
                {
                    txMessage.Append(String.Format("{0:00}", curPmsSeqNum));
                    txMessage.Append(seqID);
                }

                txMessage.Append(Global.PmsTxBuffer.ToString());

                strHexRequest = txMessage.ToString();
                object pid = null;
                // A prompt line set by GetRxMsg or WaitForRxMsg replaces the default wait text.
                if (Global.PmsPromptLine == null || Global.PmsPromptLine.Length == 0)
                {
                    pid = OP.ApplicationContext.StartMessageDialogExt("SIM", "Please wait -- sending message");
                }
                else
                {
                    pid = OP.ApplicationContext.StartMessageDialogExt("SIM", Global.PmsPromptLine);
                }

                int ms_timeout = pmsHost.Timeout;

                InterfaceCommunication interfaceCommunication = new InterfaceCommunication();

                // The gateway address comes from the service named by the current interface
                // record, so after a switch the backup host is reached through its own service.
                interfaceCommunication.GatewayURL = OP.DataStore.GetServiceUrl(pmsHost.ServiceID);

                try
                {
                    // Any exception from the transport becomes FAILURE, and the finally block
                    // closes the wait dialog whether or not the send succeeded.
                    result = interfaceCommunication.TxPmsCmd(ref strHexRequest, ref strHexResponse, Elmetor.Ops.Common.PmsCommon.ConvertDbInterfaceToInterfaceDef(pmsHost, OP.CurrentLangId), false, txOnly, true, (long)OP.OpsContext.WorkstationID);
                }
                catch (Exception)
                {
                    result = PmsResult.FAILURE;
                }
                finally
                {
                    OP.ApplicationContext.EndProgress(pid);
                }

                // With AllowTimeouts set, the script handles a failure itself, so no error box is
                // shown.
                if (result != PmsResult.SUCCESS && !Global.AllowTimeouts)
                {
                    OP.ShowError(OpsText.EErrorIds.errPmsMessageResponseNotReceivedOverAlloted);
                }

                // A send-only call returns straight after the send, so no reply is parsed and the
                // sequence check below never runs.
                if (txOnly == true)
                    return result; // the tranx aspect will fail if this is TXD - response will fail integrity

                pid = OP.ApplicationContext.StartMessageDialogExt("SIM", "Waiting for PMS response");

                OP.ApplicationContext.EndProgress(pid);

                if (result == PmsResult.SUCCESS)
                    break;

                // With AllowTimeouts, a failed exchange is reported to the script as data: the
                // receive buffer becomes '_timeout' and is marked pending. That text holds no
                // field separator, so RxMsg without StrictArgs passes the whole string to
                // isl_split_line.
                if (Global.AllowTimeouts)
                {
                    string str = string.Empty;
                    str += "_timeout";
                    Global.PmsRxBuffer.Append(str);
                    Global.PmsRxBufferPending = true;
                    return PmsResult.TIMEOUT;
                }
                else
                {
                    // Unless this is already a retransmit or IF_TBD_8 is set, the operator is
                    // first offered a resend with the same sequence number marked 'R'. After that,
                    // while still on the primary interface with a backup configured, the operator
                    // may switch hosts. The switch resets seqID, so the backup first gets a plain
                    // send. Declining either prompt returns CANCELLED.
                    if (seqID != 'R' && !pmsHost.IF_TBD_8)
                    {
                        if (!OP.AskQuestion(OpsText.ECommandErrorsIds.errSIMPmsPleaseTryAgain))
                            return PmsResult.CANCELLED;

                        seqID = 'R';
                    }
                    else
                    {
                        if (currPmsInterface == nextPmsInterface && pmsHost.BackupInterfaceNumber > 0)
                        {
                            if (!OP.AskQuestion(OpsText.ECommandErrorsIds.errPmsSwitchToBackupHost))
                                return PmsResult.CANCELLED;

                            nextPmsInterface = pmsHost.BackupInterfaceNumber;

                            // The backup record replaces pmsHost, so later flags, backup numbers
                            // and the gateway URL all come from the backup interface.
                            pmsHost = GetPmsHostAddress(nextPmsInterface);
                            if (pmsHost == null)
                            {

                                OP.ShowError(OpsText.EErrorIds.errPmsCommandError);
                                return PmsResult.CANCELLED;
                            }

                            seqID = ' ';
                        }
                        else
                        {
                            // No retry or backup remains, so the failed result leaves the loop and
                            // becomes CANCELLED below.
                            break;
                        }
                    }
                }
            }

            if (result != PmsResult.SUCCESS)
                return PmsResult.CANCELLED;

            int seqNum = 0;

            // Framed replies need at least four characters (leading byte, two sequence digits and
            // seqID); ASCII_NORETRY replies need at least the two sequence digits.
            if (strHexResponse == null || strHexResponse.Length < (Global.MsgFormat != MsgFormatEnum.ASCII_NORETRY ? 4 : 2))
            {
                OP.ShowError(OpsText.EErrorIds.errPmsCommandError);
                return PmsResult.FAILURE;
            }

            string respBuffer;
            // The first character of a framed reply is dropped before parsing.
            if (Global.MsgFormat != MsgFormatEnum.ASCII_NORETRY)
                respBuffer = strHexResponse.Substring(1, strHexResponse.Length - 1);
            else
                respBuffer = strHexResponse;

            // The reply holds at least two characters of sequence number; for formats
            // other than ASCII_NORETRY, at least three before the payload.
            seqNum = Elmetor.PosCore.Extensibility.SIM.Utilities.ConvertStringToInt(respBuffer.Substring(0, 2));
            if (Global.MsgFormat == MsgFormatEnum.ASCII_NORETRY)
            {
                // ASCII_NORETRY replies are returned whole, sequence digits included, without
                // comparing the sequence number.
                response = respBuffer;
                Global.PmsRxBufferPending = true;
                return PmsResult.SUCCESS;
            }

            // Example: with PmsSequenceNumber 7, the reply 'x07 ABC' becomes respBuffer '07 ABC',
            // seqNum 7 matches, and response is 'ABC'; a reply numbered 06 is rejected as out of
            // sequence.
            if (seqNum == Global.PmsSequenceNumber)
            {
                response = respBuffer.Substring(3, respBuffer.Length - 3);
                Global.PmsRxBufferPending = true;
                return PmsResult.SUCCESS;
            }
            else
            {
                OP.ShowError(OpsText.EErrorIds.errPmsPmsInboundMessageOutOfSequence);
                return PmsResult.FAILURE;
            }
        }

        /// <summary>
        /// Copies the interface record into an InterfaceDefinition, resolving the name in the
        /// current language and turning the option bits into their string form; a null record gives
        /// null.
        /// </summary>
        internal InterfaceDefinition ConvertDbInterfaceToPmsDefinition(Elmetor.PosCore.DataStore.DbRecords.DbInterface inf)
        {
            if (inf == null)
                return null;

            InterfaceDefinition def = new InterfaceDefinition();

            def.InterfaceID = inf.InterfaceID.Value;
            def.ObjectNumber = inf.ObjectNumber;
            def.Name = inf.Name.GetString(OP.CurrentLangId);
            def.ServiceType = inf.ServiceType;
            def.OptionBits = inf.OptionBits.ToString();
            def.ScriptName = inf.ScriptName;
            def.Timeout = inf.Timeout;
            def.PingFrequency = inf.PingFrequency;
            def.SimDbSync = inf.SimDbSync;
            def.SimDbDll = inf.SimDbDll;
            def.InterfaceType = inf.InterfaceType;
            def.TtyOptionBits = inf.TtyOptionBits;
            def.TtyDevice = inf.TtyDevice;
            def.TtyBaudRate = inf.TtyBaudRate;
            def.TtyWordLength = inf.TtyWordLength;
            def.TcpHost = inf.TcpHost;
            def.TcpPort = inf.TcpPort;
            def.BackupInterfaceNumber = inf.BackupInterfaceNumber;
            def.OfflineInterfaceNumber = inf.OfflineInterfaceNumber;
            def.SimDbInterfaceNumber = inf.SimDbInterfaceNumber;
            def.InterfaceServiceID = inf.ServiceID.Value;
            def.NameInternal = inf.NameInternal;
            def.EncodingType = inf.EncodingType;

            return def;
        }

        /// <summary>
        /// Looks up the interface record by ID; callers treat a null result as a missing host and
        /// stop with an error.
        /// </summary>
        private Elmetor.PosCore.DataStore.DbRecords.DbInterface GetPmsHostAddress(int interfaceID)
        {
            return OP.DataStore.ReadInterfaceByID(new Elmetor.PosCore.DataStore.DbRecords.DbKey.InterfaceID(interfaceID));
        }

        #endregion
    }

    /// <summary>
    /// Sends the transmit buffer and waits for the reply at once, taking an optional prompt line
    /// from the script. Any failure except a TIMEOUT under AllowTimeouts marks the event handled
    /// and ends it. An allowed timeout lets the script go on to read the '_timeout' marker.
    /// </summary>
    class GetRxMsg : OpsPmsCommand
    {
        #region ICommand Members

        public override void Execute()
        {
            if (!EC.AtEOL)
                Global.PmsPromptLine = EC.format_line((ushort)82, '\0', false, false);

            PmsResult pmsResult = PmsTxRxMessage(false);

            if (pmsResult != PmsResult.SUCCESS)
            {
                if (!Global.AllowTimeouts || pmsResult != PmsResult.TIMEOUT)
                {
                    Global.ReturnCode = IslReturnType.Handled;
                    Global.ExitEvent = true;
                }
            }
        }
        #endregion
    }


    /// <summary>
    /// Formats the current script line into the transmit buffer like TxMsg, but flags it as a
    /// retransmit so the next exchange reuses the previous sequence number and sends 'R'; it sends
    /// nothing itself.
    /// </summary>
    class ReTxMsg : OpsPmsCommand
    {
        #region ICommand Members
        public override void Execute()
        {
            char savedMacroChar = Global.DecimalChar;

            // The decimal character is forced to '.' only while the line is formatted, so numbers
            // in the message use a period whatever the configured separator; the saved value is
            // put back right after.
            Global.DecimalChar = '.';
            string message = EC.format_line((ushort) 8192, '\u001C', false, false);
            Global.PmsTxBuffer = new StringBuilder(message);
            Global.DecimalChar = savedMacroChar;

            Global.PmsTxIsRetransmit = true;
        }
        #endregion
    }

    /// <summary>
    /// Hands the pending reply to the script: everything after the first field separator is split
    /// on that separator into the line's arguments. The pending flag is then cleared, so a second
    /// RxMsg without a new exchange throws.
    /// </summary>
    class RxMsg : OpsPmsCommand
    {
        #region ICommand Members

        public override void Execute()
        {
            string entireLine = string.Empty;
            char savedMacroChar = Global.DecimalChar;

            Global.DecimalChar = '.';
            // Reading without a pending reply throws, so RxMsg must follow a successful exchange,
            // a fake PMS send or an allowed timeout.
            if (!Global.PmsRxBufferPending)
            {
                throw new SimLineException(SimLineExceptionType.NoInstallation, EC);
            }

            int indexOfSTX = Global.PmsRxBuffer.ToString().IndexOf('\u001C');

            // With StrictArgs, a reply with no field separator is rejected and the pending flag is
            // cleared first.
            if (indexOfSTX == -1 && Global.StrictArgs == true)
            {
                Global.PmsRxBufferPending = false;
                throw new SimLineException(SimLineExceptionType.ArgBounds, EC);
            }

            // Example: a buffer 'H', separator, 'A', separator, 'B' gives the line 'A', separator,
            // 'B'. With no separator, indexOfSTX is -1 and the whole buffer is used. A separator
            // as the last character leaves an empty line.
            if (indexOfSTX+1 < Global.PmsRxBuffer.ToString().Length)
            {
                entireLine = Global.PmsRxBuffer.ToString(indexOfSTX + 1, (Global.PmsRxBuffer.Length - (indexOfSTX + 1)));
            }

            EC.isl_split_line(entireLine, '\u001C', false);
            Global.PmsRxBufferPending = false;
            Global.DecimalChar = savedMacroChar;
        }
        #endregion
    }
 
    /// <summary>
    /// Formats the current script line, with fields joined by the field separator, into the
    /// transmit buffer as a new message. Clearing the retransmit flag makes the next exchange take
    /// a fresh sequence number. Sending is left to a later command.
    /// </summary>
    class TxMsg : OpsPmsCommand
    {
        #region ICommand Members

        public override void Execute()
        {
            char savedMacroChar = Global.DecimalChar;
   
            Global.DecimalChar = '.';
            string message = EC.format_line((ushort) 8192, '\u001C', false, false);
            Global.PmsTxBuffer = new StringBuilder(message);
            Global.DecimalChar = savedMacroChar;

            Global.PmsTxIsRetransmit = false;
        }
        #endregion
    }


    /// <summary>
    /// Formats and sends a new message in one step without waiting for a reply; a failed send marks
    /// the event handled and ends it.
    /// </summary>
    class TxMsgOnly : OpsPmsCommand
    {
        #region ICommand Members

        public override void Execute()
        {
            char savedMacroChar = Global.DecimalChar;
         
            Global.DecimalChar = '.';
            string message = EC.format_line((ushort) 8192, '\u001C', false, false);
            Global.PmsTxBuffer = new StringBuilder(message);
            Global.DecimalChar = savedMacroChar;
            Global.PmsTxIsRetransmit = false;
            if (PmsTxRxMessage(true) != PmsResult.SUCCESS)  // true means we won't check for integ of response since we don't want one
            {
                Global.ReturnCode = IslReturnType.Handled;
                Global.ExitEvent = true;
            }

        }
        #endregion
    }

    /// <summary>
    /// Exchanges nothing itself: it stores the prompt line, or clears it so the default wait text
    /// is used, then sets PmsDoTxRxMessage and asks the event to exit with a Retry code.
    /// </summary>
    class WaitForRxMsg : OpsPmsCommand
    {
        #region ICommand Members

        public override void Execute()
        {
            if (!EC.AtEOL)
                Global.PmsPromptLine = EC.format_line((ushort)82, '\0', false, false);
            else
                    Global.PmsPromptLine = string.Empty;
            
            Global.ExitEvent = true;
            Global.PmsDoTxRxMessage = true;
            Global.ReturnCode = IslReturnType.Retry;				// will return so this simline module
            // can wait for the TXR to occur
        }
        #endregion
    }
}
