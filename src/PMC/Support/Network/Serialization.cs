/*
 * Shows serialization configuration, logs and totals from SerializationTracker across three tab
 * indexes, and raises change notifications only for the properties of the tab in view. While live,
 * each timer tick asks the tracker whether entries changed since the cursor _NextEntry, and
 * refreshes the current tab only then. Commands are dispatched on command.Arguments.
 */
using System.Text;
using System.Windows.Forms;

using SimphonyUtilities;
using SimphonyUtilities.Tracking.Serialization;
using Elmetor.Ops.Posting;

namespace Elmetor.Ops.PMC.Support.Network
{
    internal class Serialization : BaseForm
    {
        //-------------------------------------------------
        static bool _Live = true;
        /// <summary>
        /// Cursor handed by ref to CheckEntriesChanged, which may move it; each new form starts it
        /// at -1.
        /// </summary>
        int _NextEntry = -1;
        int _CurrentTabIndex = 0;

        //-------------------------------------------------
        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EPMCTEXTIds.PMC_DLG_LIB_SERIALIZATION_TITLE, OP.CurrentLangId); ;
            }
        }

        //-------------------------------------------------
        public Serialization()
        {
        }

        //-------------------------------------------------
        public override bool WantTimer()
        {
            return true;
        }

        // Labels
        public string LiveText { get { return LiveTextForButton(_Live); } }

        // Fields
        public string ConfigurationText { get { return SerializationConfiguration.FormattedText(); } }
        public string SerializationLogText { get { return SerializationTracker.SerializationLogText; } }
        public string DeserializationLogText { get { return SerializationTracker.DeserializationLogText; } }
        public string SerializationTotalsText { get { return SerializationTracker.SerializationTotalsText; } }
        public string DeserializationTotalsText { get { return SerializationTracker.DeserializationTotalsText; } }

        public int CurrentTabIndex { get { return _CurrentTabIndex; } set { _CurrentTabIndex = value; UpdateCurrentTabData(); } }

        //-------------------------------------------------
        private void UpdateCurrentTabData()
        {
            // 0 is configuration, 1 the two logs and 2 the two totals; any other index raises
            // nothing.
            switch (CurrentTabIndex)
            {
                case 0: OnPropertyChanged("ConfigurationText"); break;
                case 1: OnPropertyChanged("SerializationLogText", "DeserializationLogText"); break;
                case 2: OnPropertyChanged("SerializationTotalsText", "DeserializationTotalsText"); break;
            }
        }

        //-------------------------------------------------
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.Timer:
                    if ((_Live) && (SerializationTracker.CheckEntriesChanged(ref _NextEntry)))
                    {
                        UpdateCurrentTabData();
                    }
                    break;

                case OpsCommandType.PMCCommand:
                    switch (command.Arguments)
                    {
                        case "Config":
                            // Runs before the refresh so the current tab shows the state the
                            // configuration action left.
                            ProcessConfigurationCommand(command);
                            UpdateCurrentTabData();
                            break;

                        case "Refresh":
                            UpdateCurrentTabData();
                            break;

                        case "Live":
                            _Live = !_Live;
                            UpdateCurrentTabData();
                            OnPropertyChanged("LiveText");
                            break;

                        case "Clear":
                            // SerializationTracker.Clear takes no target, so every clear request
                            // ends in the same call. No notification is raised here, so the text
                            // updates on a later tick or Refresh.
                            ProcessClear(command.Text);
                            break;

                    }
                    break;

                case OpsCommandType.Upload:
                    OP.ServiceLogPoster.Generate(Posting.ServiceLog.ServiceLogType.MessageStats);
                    break;
            }

            // Success for every command; unrecognised ones fall through the switch and are
            // ignored.
            return CommandResult.Success;
        }

        //-------------------------------------------------
        private void ProcessClear(string target)
        {
            SerializationTracker.Clear();
        }

        //-------------------------------------------------
        private void ProcessConfigurationCommand(OpsCommand command)
        {
            // Supplies read, write and delete actions to the base helper. The last two slots,
            // which Tasks fills with enable-all and disable-all actions, are null here.
            ProcessConfigurationCommand(
                command,
                () => 
                { 
                    SerializationConfiguration.Read(); 
                },
                () => 
                {
                    SerializationConfiguration.Write(); 
                },
                () => 
                {
                    SerializationConfiguration.Delete(); 
                },
                null, 
                null
            );
        }
    }
}
