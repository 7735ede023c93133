/*
 * Holds state for the wait quote dialog: selection entries, the chosen entry, a title, a wait
 * quote interval and a starting date and time. The constructor creates Entries as an empty list.
 * Only SelectedEntry raises a change notification when it is set, and ProcessCommand accepts every
 * command with Success.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.Text;
using Elmetor.Ops.TableManagement;
using Elmetor.Ops.Input;

namespace Elmetor.Ops
{
    public class OpsWaitQuoteDialogRequest : OpsRequest, ICommandProcessor
    {
        public List<SelectionRequestEntry> Entries { get; set; }

        /// <summary>
        /// TranslatableTitle is a public field kept apart from the plain Title string; nothing here
        /// links the two.
        /// </summary>
        public ITranslatableString TranslatableTitle;
        
        public bool Success { get; set; }
        
        public int WaitQuoteInterval { get; set; }

        public string Title { get; set; }

        public DateTime InitialDateTime { get; set; }

        private SelectionRequestEntry m_SelectedEntry;
        public SelectionRequestEntry SelectedEntry
        {
            get
            {
                return m_SelectedEntry;
            }

            set
            {
                m_SelectedEntry = value;
                OnPropertyChanged("SelectedEntry");
            }
        }

        public OpsWaitQuoteDialogRequest()
        {
            this.RequestType = OpsRequestType.WaitQuoteDialog;
            this.ResourceName = "WaitQuoteDialog";
            this.TemplateName = "Request.WaitQuoteDialog";
            
            Entries = new List<SelectionRequestEntry>();
        }

		public void Initialize()
		{
		}

		public void Shutdown()
		{
		}
		public CommandResult ProcessCommand(OpsCommand command)
		{
			return CommandResult.Success;
		}
    }
}
