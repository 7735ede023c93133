/*
 * Holds state for a server unavailability dialog: a list of selection entries, the chosen entry,
 * title and prompt text, a minute interval and a starting date and time. The constructor creates
 * Entries as an empty list. Only SelectedEntry raises a change notification when it is set, so
 * this class does not announce changes to the other properties. ProcessCommand accepts every
 * command with Success.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.Text;
using Elmetor.Ops.TableManagement;
using Elmetor.Ops.Input;

namespace Elmetor.Ops
{
    public class OpsServerUnAvailabilityDialogRequest : OpsRequest, ICommandProcessor
    {
        public List<SelectionRequestEntry> Entries { get; set; }

        public ITranslatableString TranslatableTitle;

        /// <summary>
        /// Success starts false, and nothing in this class sets it.
        /// </summary>
        public bool Success { get; set; }
        
        public int MinuteIntervalSettings { get; set; }

        public string Title { get; set; }
        
        public string Prompt { get; set; }
        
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

        public OpsServerUnAvailabilityDialogRequest()
        {
            this.RequestType = OpsRequestType.ServerUnavailabilityDialog;
            this.ResourceName = "ServerUnAvailabilityDialog";
            this.TemplateName = "Request.ServerUnAvailabilityDialog";
            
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
