/*
 * Error-type message dialog that shows only the No button, labelled with the OK text, and appends
 * its question to the auto-test string.
 */
using System;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops
{
    public class OpsMessageRequest : OpsAskYesNoRequest, ICommandProcessor
    {
        public OpsMessageRequest()
        {
            RequestType = OpsRequestType.Error;
            ShowYes = false;
            ShowNo = true;
        }

        public string NoText { get { return this.OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.OK_TEXT), LanguageId); } }

        public override string ToAutoTestRaisingString()
        {
            return String.Format("Request {0}: {1}", this.RequestType, Question);
        }
    }
}
