/*
 * Describes a progress dialog that runs asynchronously and ignores every command, always returning
 * Success. The caller updates Step, which raises a change notification each time it is set;
 * Minimum and Maximum do not.
 */
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class OpsProgressRequest : OpsRequest, ICommandProcessor
    {
        public override bool AsynchronousRequest
        {
            get { return true; }
        }

        public OpsProgressRequest()
        {
            RequestType = OpsRequestType.Progress;
        }

        public string Title
        {
            get
            {
                if (TranslatableTitle != null)
                {
                    return TranslatableTitle.GetString(LanguageId);
                }
                return "";
            }
        }

        /// <summary>
        /// TranslatableText must be set before this is read, because unlike Title there is no
        /// empty-string fallback.
        /// </summary>
        public string Text
        {
            get
            {
                return TranslatableText.GetString(LanguageId);
            }
        }

        public int Minimum { get; set; }
        public int Maximum { get; set; }
        private int m_Step = 0;
        public int Step
        {
            get { return m_Step; }
            set
            {
                m_Step = value;
                OnPropertyChanged("Step");
            }
        }
        public ITranslatableString TranslatableTitle;
        public ITranslatableString TranslatableText;

        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            return CommandResult.Success;
        }
    }
}
