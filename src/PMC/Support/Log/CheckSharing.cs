/*
 * A PMC page that shows the shared check sharing log kept by CheckSharingLog.CSLog. Its buttons
 * clear that log, write it to a log file, post it as a service log, or dump the P2P check
 * repository state. After clearing or dumping, change notifications for CheckSharingLog and
 * LogWithHeaders make the bound views reread the log. Command types and PMC texts it does not
 * handle return NotImplemented.
 */
using Elmetor.Ops.Posting;
using Elmetor.PosCore.CheckSharing;
using SimphonyUtilities.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Elmetor.Ops.PMC.Support.Log
{
    internal class CheckSharing : BaseForm
    {
        /// <summary>
        /// title
        /// </summary>
        public override string Title
        {
            get
            {
                return this.OP.Text.GetString(OpsText.EPMCTEXTIds.CHECKSHARINGLOG, OP.CurrentLangId);
            }
        }

        public ICollection CheckSharingLog
        {
            get { return SimphonyUtilities.Common.CheckSharingLog.CSLog.Entries; }
            // The setter ignores its value; the entries always come from CSLog.
            set { }
        }

        /// <summary>
        /// Processes buttons
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.ClearKey:
                    SimphonyUtilities.Common.CheckSharingLog.CSLog.Reset();
                    OnPropertyChanged("CheckSharingLog");
                    OnPropertyChanged("LogWithHeaders");
                    break;
                case OpsCommandType.Save:
                    // Saves the same text that the Log property shows, under the name
                    // "CheckSharingLog"; no refresh is needed.
                    Elmetor.EGatewayHandlerCommon.LogUtils.WriteLog(this, "CheckSharingLog", SimphonyUtilities.Common.CheckSharingLog.CSLog.FormatAsText(true));
                    break;

                case OpsCommandType.Upload:
                    this.OP.ServiceLogPoster.Generate(Elmetor.Ops.Posting.ServiceLog.ServiceLogType.CheckSharing);
                    break;


                case OpsCommandType.PMCCommand:
                    // Only the text "CheckList" is handled; any other PMC command text returns
                    // NotImplemented.
                    if (command.Text.Equals("CheckList"))
                    {
                        P2PCheckInfoRepository.Instance.DumpState();
                        OnPropertyChanged("CheckSharingLog");
                        OnPropertyChanged("LogWithHeaders");
                    }
                    else
                    {
                        return CommandResult.NotImplemented;
                    }
                    break;

                default:
                    return CommandResult.NotImplemented;

            }
            return CommandResult.Success;
        }

        public string Log
        {
            get { return SimphonyUtilities.Common.CheckSharingLog.CSLog.FormatAsText(true); }
        }

        public string LogWithHeaders
        {
            get
            {
                // The column captions are separated by two spaces, with five before the check
                // number caption.
                var header = string.Format("{0}  {1}  {2}     {3}",
                                         OpsContext.OpsTranslatedText.GetString(OpsText.EPMCTEXTIds.EVENTTEXT),
                                         OpsContext.OpsTranslatedText.GetString(OpsText.EPMCTEXTIds.RVC1),
                                         OpsContext.OpsTranslatedText.GetString(OpsText.EPMCTEXTIds.MACHINENAME),
                                         OpsContext.OpsTranslatedText.GetString(OpsText.EPMCTEXTIds.CHECKNUMCAP));

                // A dotted rule 10 characters longer than the header: a 40-character header gives
                // 50 dots.
                var extraLine = String.Empty.PadRight(header.Length + 10, '.');
                // The header, the rule and the log text each start on their own line.
                return string.Format("{0}{1}{2}{3}{4}", header, Environment.NewLine, extraLine, Environment.NewLine, SimphonyUtilities.Common.CheckSharingLog.CSLog.FormatAsText(true));
            }
        }
    }
}
