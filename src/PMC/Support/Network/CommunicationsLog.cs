/*
 * Shows the communications message log in a form. Entries are read from MessageLog and filtered by
 * the transmit and receive switches, then wrapped as CommunicationsLogEntry items in an observable
 * list and also rendered as one text table. Init turns both switches on and loads everything.
 * After that, a timer tick refreshes only while live mode is on, and fetches just the entries
 * newer than the last one shown. Several notifications ("Refresh", "ScrollToBottom", "Clear",
 * "Closing") carry names that no property in this class declares, so they act as signals to
 * whatever listens to PropertyChanged.
 */
using System;
using System.Collections.ObjectModel;

using SimphonyUtilities;
using SimphonyUtilities.Formatting;
using SimphonyUtilities.Tracking.Messaging;
using Elmetor.Ops.Posting.ServiceLog;

namespace Elmetor.Ops.PMC.Support.Network
{
    internal class CommunicationsLog : BaseForm
    {

        //--------------------------------------------------------------
        public class LogEntryList : ObservableCollection<CommunicationsLogEntry>
        {
        }

        //--------------------------------------------------------------
        // VARIABLES
        //--------------------------------------------------------------
        private LogEntryList m_LogEntries = new LogEntryList();
        private int m_LastMessageId = 0;
        //--------------------------------------------------------------
        private bool? m_ShowReceive = true;
        private bool? m_ShowTransmit = true;
        /// <summary>
        /// Starts false, so the form opens paused and timer ticks do nothing until the Live command
        /// toggles it.
        /// </summary>
        private bool m_Live;

        //--------------------------------------------------------------
        // PROPERTIES
        //--------------------------------------------------------------
        public LogEntryList LogEntries
        {
            get
            {
                return m_LogEntries;
            }
        }

        //--------------------------------------------------------------
        public string LogEntriesText
        {
            get
            {
                // Rebuilt from m_LogEntries on every read, so it shows the filtered list. The ten
                // titles and the ten values added per row must stay in the same order, because
                // SetRightJustify addresses columns by index (0, 1 and 6).
                TableFormatter tf = new TableFormatter();

                tf.Titles(
                    PmcTxt("ID"),
                    PmcTxt("Time"),
                    "<>",
                    PmcTxt("Remote"),
                    PmcTxt("Message"),
                    PmcTxt("Result"),
                    PmcTxt("Millisecond"),
                    PmcTxt("TxSizeVersion"),
                    PmcTxt("RxSizeVersion"),
                    PmcTxt("Thread")
                );
                tf.SetRightJustify(0, 1, 6); // ID Time Millisecond

                foreach (CommunicationsLogEntry entry in m_LogEntries)
                {
                    tf.Add(
                        entry.MessageId,
                        entry.TimeText,
                        entry.TxRxText,
                        entry.RemoteAddress,
                        entry.TxMsgTypeText,
                        entry.ResultText,
                        entry.DurationMsText,
                        entry.TxMsgParms,
                        entry.RxMsgParms,
                        entry.ThreadId.ToString()
                    );
                }

                return tf.Contents;
            }
        }

        //--------------------------------------------------------------
        public string LiveText
        {
            get
            {
                return (m_Live) ?
                    OP.Text.GetString(OpsText.EPMCTEXTIds.PMC_DLG_BUTTON_LIVE, OP.CurrentLangId) :
                    OP.Text.GetString(OpsText.EPMCTEXTIds.PMC_DLG_BUTTON_PAUSED, OP.CurrentLangId);
            }
        }

        //--------------------------------------------------------------
        public bool? ShowTransmit
        {
            get
            {
                return m_ShowTransmit;
            }
            set
            {
                this.m_ShowTransmit = value;
                // Assigning rebuilds the whole list with the new filter, so a switch also affects
                // entries already shown.
                ReadAllLogEntries();
            }
        }

        //--------------------------------------------------------------
        public bool? ShowReceive
        {
            get
            {
                return m_ShowReceive;
            }
            set
            {
                this.m_ShowReceive = value;
                ReadAllLogEntries();
            }
        }

        //--------------------------------------------------------------
        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EPMCTEXTIds.PMC_DLG_LIB_MESSAGING_TITLE, OP.CurrentLangId);
            }
        }

        //--------------------------------------------------------------
        public override bool WantTimer()
        {
            return true;
        }

        //--------------------------------------------------------------
        public override bool WantClose()
        {
            return true;
        }

        //--------------------------------------------------------------
        public override void Init()
        {
            // Each assignment through the property rebuilds the list, so the list is already
            // loaded before the explicit read below.
            ShowTransmit = true;
            ShowReceive = true;
            ReadAllLogEntries();
        }

        //--------------------------------------------------------------
        // HandleCommand
        //--------------------------------------------------------------
        public override CommandResult HandleCommand(OpsCommand command)
        {
            // Success is returned even for an unrecognised command, after the error has been
            // shown.
            CommandResult result = CommandResult.Success;

            if (command.Command == OpsCommandType.Close)
            {
                // Raised before Close, while the form is still open, so listeners get the signal
                // first.
                OnPropertyChanged("Closing");
                Close();
            }
            else 
            if (command.Command == OpsCommandType.Timer)
            {
                // Refreshes only in live mode and only when the log has moved past m_LastMessageId
                // + 1; e.g. with m_LastMessageId 0 and NextMessageId 5, 5 > 1, so the list
                // refreshes.
                if((m_Live) && (MessageLog.NextMessageId > m_LastMessageId+1))
                {
                    RefreshList();
                }
            }
            else
            if (command.Command == OpsCommandType.PMCCommand)
            {
                if(command.Text.Equals("Clear"))
                {
                    // The shared log is emptied first, so the full read that follows rebuilds the
                    // list from whatever MessageLog now holds; the Clear signal goes out last.
                    MessageLog.ClearMessageLog();
                    // Refresh
                    ReadAllLogEntries();
                    Clear();
                }
                else
                if (command.Text.Equals("Start"))
                {
                    //  No operation, just a place holder
                }
                else
                if (command.Text.Equals("Stop"))
                {
                    //  No operation, just a place holder
                }
                else
                if (command.Text.Equals("Live"))
                {
                    // Toggles pause, and LiveText is re-raised so the button label follows.
                    m_Live = !m_Live;
                    OnPropertyChanged("LiveText");
                }
                else
                if (command.Text.Equals("Refresh"))
                {
                    RefreshList();
                }
                else
                {
                    this.OpsProcessor.ShowErrorNoTranslation("Invalid ops command");
                }
            }
            else
            if (command.Command == OpsCommandType.Upload)
            {
                // Posts the list as filtered for display, not the full MessageLog.
                OP.ServiceLogPoster.Generate(Posting.ServiceLog.ServiceLogType.Communications, null, m_LogEntries);
            }
            else
            {
                this.OpsProcessor.ShowErrorNoTranslation("Invalid ops command");
            }

            return result;
        }

        //--------------------------------------------------------------
        private void RefreshList()
        {
            // Entries are added first, so the scroll signal and the table text both see the new
            // rows.
            UpdateWithLatest();
            ScrollToBottom();
            OnPropertyChanged("LogEntriesText"); // TextBox bindings
        }

        //--------------------------------------------------------------
        // UpdateWithLatest
        // Updates the list with any new items
        //--------------------------------------------------------------
        private void UpdateWithLatest()
        {
            // An empty list has no last id to continue from, so it falls back to a full read. This
            // also happens on every refresh while the filter hides every entry.
            if (m_LogEntries.Count == 0)
            {
                ReadAllLogEntries();
            }
            else
            {
                // Continues from the MessageId of the last entry shown; with a filter active, that
                // is the last visible entry, not the newest in the log.
                MessageLogEntry[] rawEntries = MessageLog.GetLogEntriesSinceId(m_LogEntries[m_LogEntries.Count - 1].Base.MessageId);
                AddEntriesToLog(rawEntries);
            }
        }

        //--------------------------------------------------------------
        // ReadAllLogEntries
        // Reads all log entryies
        //--------------------------------------------------------------
        private void ReadAllLogEntries()
        {
            // Cleared first so a rebuild never duplicates entries; each Add below raises its own
            // collection change.
            m_LogEntries.Clear();
            MessageLogEntry[] rawEntries = MessageLog.GetLogEntries();
            AddEntriesToLog(rawEntries);
            OnPropertyChanged("Refresh");
        }

        //--------------------------------------------------------------
        // AddEntriesToLog
        //--------------------------------------------------------------
        private void AddEntriesToLog(MessageLogEntry[] rawEntries)
        {
            foreach (MessageLogEntry entry in rawEntries)
            {
                // Skips a transmit entry (IsReceive false) only when ShowTransmit is exactly
                // false, and a receive entry only when ShowReceive is exactly false; e.g.
                // ShowTransmit false with ShowReceive null keeps receives only.
                if (!(this.m_ShowTransmit == false && entry.IsReceive == false))
                {
                    if (!(this.m_ShowReceive == false && entry.IsReceive == true))
                    {
                        var logEntry = new CommunicationsLogEntry();
                        logEntry.Base = entry;
                        // Web addresses are cut down to host and port so the Remote column stays
                        // short; a string that starts with "http" but is no URI with a host, such as
                        // a host name "httpgw", is shown as it is.
                        Uri uri;
                        if (entry.RemoteAddress.ToLower().StartsWith("http") && Uri.TryCreate(entry.RemoteAddress, UriKind.Absolute, out uri) && uri.Host.Length > 0)
                        {
                            logEntry.RemoteAddress = uri.Host + ":" + uri.Port;
                        }
                        else
                        {
                            logEntry.RemoteAddress = entry.RemoteAddress;
                        }

                        m_LogEntries.Add(logEntry);
                    }
                }
            }
        }

        //--------------------------------------------------------------
        // ScrollToBottom
        //--------------------------------------------------------------
        private void ScrollToBottom()
        {
            OnPropertyChanged("ScrollToBottom");
        }

        //--------------------------------------------------------------
        // Clear
        //--------------------------------------------------------------
        private void Clear()
        {
            OnPropertyChanged("Clear");
        }
    }
}
