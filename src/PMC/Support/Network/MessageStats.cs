/*
 * Displays message-log statistics on a tabbed PMC form, reading every text from the static
 * MessageLog. Timer ticks (while live) and PMC commands all go through UpdateCurrentTabData. That
 * method asks MessageLog whether a new message has arrived since this instance last looked, and if
 * so raises a change only for the properties shown on the current tab. The live flag and the tab
 * index are static, so every instance of the form shares them. The last-seen message id belongs to
 * each instance.
 */
using System.Collections.Generic;
using SimphonyUtilities.Tracking.Messaging;

namespace Elmetor.Ops.PMC.Support.Network
{
    internal class MessageStats : BaseForm
    {
        /// <summary>
        /// Localized through OP.Text in the current language.
        /// </summary>
        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EPMCTEXTIds.MessageStats, OP.CurrentLangId);
            }
        }

        /// <summary>
        /// Opts in to timer ticks; HandleCommand refreshes on each Timer command only while _Live
        /// is set.
        /// </summary>
        public override bool WantTimer()
        {
            return true;
        }

        /// <summary>
        /// Button caption derived from _Live by the base LiveTextForButton; the "Live" command
        /// raises a change for it after each toggle.
        /// </summary>
        public string LiveText
        {
            get
            {
                return LiveTextForButton(_Live);
            }
        }

        public string ConfigurationText
        {
            get
            {
                return MessageLog.ConfigurationText;
            }
        }

        public string GeneralStatsText
        {
            get
            {
                return MessageLog.GeneralStatsText;
            }
        }

        public string MessageCountsText
        {
            get
            {
                return MessageLog.MessageAggregates;
            }
        }

        public string RxMessageLogText
        {
            get
            {
                return MessageLog.RxMessageLogText;
            }
        }

        public string TxMessageLogText
        {
            get
            {
                return MessageLog.TxMessageLogText;
            }
        }

        public string TimeSegmentsText
        {
            get
            {
                return MessageLog.TimeSegmentsText;
            }
        }

        /// <summary>
        /// Setting the tab refreshes at once, but the new tab's data is only re-raised if
        /// MessageLog reports a new message id.
        /// </summary>
        public int CurrentTabIndex
        {
            get
            {
                return _CurrentTabIndex;
            }
            set
            {
                _CurrentTabIndex = value;
                UpdateCurrentTabData();
            }
        }

        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                // Live mode makes each timer tick a refresh check; with live off, only explicit
                // commands refresh.
                case OpsCommandType.Timer:
                    if (_Live)
                    {
                        UpdateCurrentTabData();
                    }
                    break;

                case OpsCommandType.PMCCommand:

                    switch (command.Arguments)
                    {
                        case "Config":
                            ProcessConfigurationCommand(command);
                            break;

                        case "Refresh":
                            UpdateCurrentTabData();
                            break;

                        // Toggles live mode, checks for new data, then updates the button caption.
                        case "Live":
                            _Live = !_Live;
                            UpdateCurrentTabData();
                            OnPropertyChanged("LiveText");
                            break;

                        // command.Text names what to clear; see ProcessClear for the accepted
                        // values.
                        case "Clear":
                            ProcessClear(command.Text);
                            break;

                    }
                    break;

                // Posts a MessageStats service log instead of changing the display.
                case OpsCommandType.Upload:
                    OP.ServiceLogPoster.Generate(Posting.ServiceLog.ServiceLogType.MessageStats);
                    break;

            }
            return CommandResult.Success;
        }
        /// <summary>
        /// CheckIdChanged receives _LastMessageId by reference, so the last-seen id is tracked per
        /// instance. When it reports a change, only the current tab's properties are raised: 1
        /// general stats, 2 time segments, 3 both Rx and Tx logs, 4 message counts. Tab 0 and any
        /// other index raise nothing.
        /// </summary>
        private void UpdateCurrentTabData()
        {
            if (MessageLog.CheckIdChanged(ref _LastMessageId))
            {
                switch (CurrentTabIndex)
                {
                    case 1: // general stats
                        OnPropertyChanged("GeneralStatsText");
                        break;

                    case 2: // time segments
                        OnPropertyChanged("TimeSegmentsText");
                        break;

                    case 3: // message log
                        OnPropertyChanged("RxMessageLogText", "TxMessageLogText");
                        break;

                    case 4: // message counts
                        OnPropertyChanged("MessageCountsText");
                        break;


                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Clear targets keyed by the exact command text, using the dictionary's default
        /// case-sensitive string comparison.
        /// </summary>
        private static Dictionary<string, System.Action> _ClearDataMap = new Dictionary<string, System.Action>()
        {
            { "GeneralStats", () => MessageLog.ClearGeneralStats() },
            { "TimeSegment", () => MessageLog.ClearTimeSegments() },
            { "MessageCounts", () => MessageLog.ClearMessageCounts() },
            { "MessageLog", () => MessageLog.ClearMessageLog() },
        };

        /// <summary>
        /// "All" runs every action in the map; an unknown target clears nothing. In every case the
        /// refresh check still runs afterward.
        /// </summary>
        private void ProcessClear(string target)
        {
            if (target == "All")
            {
                foreach (var kvp in _ClearDataMap)
                {
                    kvp.Value.Invoke();
                }
            }
            else if (_ClearDataMap.ContainsKey(target))
            {
                _ClearDataMap[target].Invoke();
            }

            UpdateCurrentTabData();
        }

        /// <summary>
        /// Hands the five MessageLog actions to the base handler, in the order its parameters
        /// expect.
        /// </summary>
        void ProcessConfigurationCommand(OpsCommand command)
        {
            base.ProcessConfigurationCommand(command,
                () => MessageLog.Reinitialize(),
                () => MessageLog.WriteConfiguration(),
                () => MessageLog.DeleteConfiguration(),
                () => MessageLog.EnableAll(),
                () => MessageLog.DisableAll());
        }

        /// <summary>
        /// Static, so live mode and the selected tab are shared by all instances; _LastMessageId
        /// starts at -1 for each new instance.
        /// </summary>
        private static bool _Live = true;
        private static int _CurrentTabIndex = 0;
        private int _LastMessageId = -1;
    }

}
