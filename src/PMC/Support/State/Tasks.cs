/*
 * Shows thread-tracking data from ThreadTracker across tabs, mapping each tab index to the name of
 * the text property it displays, so that notifications go only to the tab in view. While live,
 * every timer tick re-raises the current tab's property without checking for changes. Commands are
 * dispatched on command.Arguments, and the clear target arrives in command.Text. The tab index and
 * the live state are static, so every instance shares them and they persist between openings.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.ComponentModel.Design;
using SimphonyUtilities;
using Elmetor.Ops.Posting;

namespace Elmetor.Ops.PMC.Support.State
{
    /// <summary>
    /// The map's strings are passed as notification names and must match the property names
    /// exactly. Tab 0, configuration, has no entry, so switching to it or ticking on it raises
    /// nothing.
    /// </summary>
    internal class Tasks : BaseForm
    {
        //------------------------------------------------- 
        static Dictionary<int, string> _TabIndexToDisplayTextMap = new Dictionary<int, string>()
        {
            { 1, "TimeSegmentsText" },
            { 2, "WindowsThreadsText" },
            { 3, "WindowsThreadsDetailText" },
            { 4, "TaskInstancesText" },
            { 5, "TaskHistoryText" },
        };

        //-------------------------------------------------
        static bool _Live = true;

        //-------------------------------------------------
        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EPMCTEXTIds.PMC_DLG_LIB_TASKS_TITLE, OP.CurrentLangId);
            }
        }

        //-------------------------------------------------
        public Tasks()
        {
        }

        //-------------------------------------------------
        public override bool WantTimer()
        {
            return true;
        }

        //-------------------------------------------------
        public string LiveText { get { return LiveTextForButton(_Live); } }
        public string ConfigurationText { get { return SimphonyUtilities.ThreadTracker.ConfigurationText; } }
        public string TimeSegmentsText { get { return SimphonyUtilities.ThreadTracker.TimeSegmentsText; } }
        public string TaskInstancesText { get { return SimphonyUtilities.ThreadTracker.ThreadStatisticsText; } }
        public string TaskHistoryText { get { return SimphonyUtilities.ThreadTracker.ThreadHistoryText; } }
        public string WindowsThreadsText { get { return SimphonyUtilities.ThreadTracker.WindowsThreadText; } }
        public string WindowsThreadsDetailText { get { return SimphonyUtilities.ThreadTracker.WindowsThreadDetailText; } }

        //-------------------------------------------------
        public int CurrentTabIndex { get { return _CurrentTabIndex; } set { _CurrentTabIndex = value; UpdateCurrentTabData(); } }
        /// <summary>
        /// Static, so a new form opens on the tab last chosen in any instance.
        /// </summary>
        private static int _CurrentTabIndex = 0;

        //-------------------------------------------------
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.Timer:
                    // Unlike the serialization form, no change test is made; the current tab is
                    // re-raised on every tick.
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
                            // Null is passed instead of a name; ConfigurationText has no map
                            // entry, so UpdateCurrentTabData could not refresh it.
                            OnPropertyChanged(null); // config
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
                            ProcessClear(command.Text);
                            break;

                    }
                    break;

                case OpsCommandType.Upload:
                    OP.ServiceLogPoster.Generate(Posting.ServiceLog.ServiceLogType.Tasks);
                    break;
            }

            // Success for every command; unrecognised ones fall through and are ignored.
            return CommandResult.Success;
        }

        //-------------------------------------------------
        private void ProcessClear(string target)
        {
            // Each target clears one tracker area and re-raises only the tabs that show it. "All"
            // notifies tabs 1, 4 and 5, and an unknown target does nothing.
            switch (target)
            {
                case "All":
                    ThreadTracker.ClearAll();
                    OnPropertyChanged(
                        _TabIndexToDisplayTextMap[1],
                        _TabIndexToDisplayTextMap[4],
                        _TabIndexToDisplayTextMap[5]
                    );
                    break;

                case "TimeSegment":
                    ThreadTracker.ClearTimeSegments();
                    OnPropertyChanged(_TabIndexToDisplayTextMap[1]);
                    break;

                case "TaskInstances":
                    ThreadTracker.ClearThreadStatistics();
                    OnPropertyChanged(_TabIndexToDisplayTextMap[4]);
                    break;

                case "TaskHistory":
                    ThreadTracker.ClearThreadHistory();
                    OnPropertyChanged(_TabIndexToDisplayTextMap[5]);
                    break;

                case "WindowsThreads":
                    ThreadTracker.ClearWindowsTimings();
                    OnPropertyChanged(_TabIndexToDisplayTextMap[2],
                        _TabIndexToDisplayTextMap[3]);
                    break;
            }
        }

        //-------------------------------------------------
        private void UpdateCurrentTabData()
        {
            // Guards tab 0 and any index without a map entry, which would otherwise throw
            // KeyNotFoundException.
            if (_TabIndexToDisplayTextMap.ContainsKey(CurrentTabIndex))
            {
                OnPropertyChanged(_TabIndexToDisplayTextMap[CurrentTabIndex]);
            }
        }

        //-------------------------------------------------
        private void ProcessConfigurationCommand(OpsCommand command)
        {
            // Same base helper as the serialization form, with all five slots filled; the last two
            // are enable-all and disable-all.
            ProcessConfigurationCommand(
                command,
                () => 
                { 
                    ThreadTracker.Reinitialize(); 
                },
                () => 
                { 
                    ThreadTracker.WriteConfiguration(); 
                },
                () => 
                { 
                    ThreadTracker.DeleteConfiguration(); 
                },
                () => 
                { 
                    ThreadTracker.EnableAll(); 
                },
                () => 
                { 
                    ThreadTracker.DisableAll(); 
                }
            );
        }



    }
}
