/*
 * Main PMC console page, a cached stackable page that supplies localized tab and button captions
 * to its view and dispatches the console's commands. The view binds to the caption properties,
 * each of which is looked up in the current language on every read, so raising a change for all
 * properties re-translates the page. HandleCommand turns button commands into new pages, which are
 * opened through the base OpenNewPage and stacked on top of this one. Support pages are created by
 * class name through reflection in the static LaunchSupportPage, which other code can call
 * directly with a processor. Commands this page does not handle are forwarded to the processor's
 * prior processor.
 */
using System;
using System.Text;
using System.Windows;
using Elmetor.Ops;

namespace Elmetor.Ops.PMC
{
    /////////////////////////////////////////////////////////////////
    internal class HomePage : BaseForm
    {
        public HomePage()
            : base()
        {
            // PuMeInTheCache reports true for this page.
            _putMeInTheCache = true;
        }

        #region Properties

        /// <summary>
        /// Every caption is resolved by id on each read, so AllPropertiesChanged after a language
        /// change makes the view show the new language.
        /// </summary>
        override public string Title
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.PROGRAM_MANAGEMENT_CONSOLE, OP.CurrentLangId); }
        }
        public string GeneralTabTitle
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.GENERAL_TAB, OP.CurrentLangId); }
        }
        public string FunctionsTabTitle
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.FUNCTIONS_TAB, OP.CurrentLangId); }
        }
        public string SupportTabTitle
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.SUPPORT_TAB, OP.CurrentLangId); }
        }
        public string CloseButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.CLOSE_WINDOW, OP.CurrentLangId); }
        }
        public string ReplayChecksButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.REPLAY_CHECKS, OP.CurrentLangId); }
        }
        public string EditEmployeePINButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.EDIT_EMPL_PINS, OP.CurrentLangId); }
        }
        public string RedirectOrderDeviceButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.REDIRECT_ORDER__DEVICE, OP.CurrentLangId); }
        }
        public string EditRoutingGroupsButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.EDIT_ROUTING_GROUPS, OP.CurrentLangId); }
        }
        public string DeviceDiagnosticsButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.RUN_DEVICE_DIAG, OP.CurrentLangId); }
        }
        public string AddEmployeeButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.ADD_NEW_EMPLOYEE, OP.CurrentLangId); }
        }
        public string LogFilesButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.VIEW_LOG_FILES, OP.CurrentLangId); }
        }
        public string CommandsButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.SEND_COMMANDS, OP.CurrentLangId); }
        }
        public string CheckSharingButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.VIEW_CHECK_SHARING, OP.CurrentLangId); }
        }
        public string MenuItemOrdererButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.VIEW_MENU_ITEM_ORDERER, OP.CurrentLangId); }
        }
        public string DiscountEngineButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.DISCOUNT_ENGINE_DETAIL, OP.CurrentLangId); }
        }
        public string UILogButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.UI_LOG, OP.CurrentLangId); }
        }
        public string ApplicationFilesButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.APPLICATION_FILES, OP.CurrentLangId); }
        }
        public string DirectoriesButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.DIRECTORIES, OP.CurrentLangId); }
        }
        public string HotfixReportButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.HOTFIX_REPORT, OP.CurrentLangId); }
        }
        public string ServicesButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.SERVICES_REPORT, OP.CurrentLangId); }
        }
        public string NetworkLogButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.NETWORK_LOG, OP.CurrentLangId); }
        }
        public string MessagesStatsButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.MESSAGES_STATS, OP.CurrentLangId); }
        }
        public string PingTestButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.PING_TEST, OP.CurrentLangId); }
        }
        public string JobsButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.JOBS, OP.CurrentLangId); }
        }
        public string DataStoreButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.DATA_STORE, OP.CurrentLangId); }
        }
        public string EmployeeStateButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.EMPLOYEE_STATE, OP.CurrentLangId); }
        }
        public string ServiceLogButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.SERVICE_LOG, OP.CurrentLangId); }
        }
        public string KdsControllerButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.KDS_CONTROLLER, OP.CurrentLangId); }
        }
        public string ExtensibilityButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.TENDERTRENDER_EXTENSIBILITY, OP.CurrentLangId); }
        }
        public string TasksButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.TASKS, OP.CurrentLangId); }
        }
        public string AlertsButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.ALERTS, OP.CurrentLangId); }
        }
        public string SerializationButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.SERIALIZATION, OP.CurrentLangId); }
        }
        public string ReloadCAPSButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.RELOAD_CAPS, OP.CurrentLangId); }
        }
        public string RefreshCAPSButton
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.REFRESH_CAPS, OP.CurrentLangId); }
        }
        public string Log
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.LOG, OP.CurrentLangId); }
        }
        public string WorkStation
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.WORK_STATION, OP.CurrentLangId); }
        }
        public string Network
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.NETWORK, OP.CurrentLangId); }
        }
        public string State
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.STATE, OP.CurrentLangId); }
        }
        public String EmployeeFullName
        {
            get
            {
                // Example: last name "Last", first name "First" and number 42 give "Last, First
                // (42)".
                return String.Format("{0}, {1} ({2})",
                    OC.TransEmployeeLastName,
                    OC.TransEmployeeFirstName,
                    OC.TransEmployeeNumber);
            }
        }

        public Boolean EngageConfigured { get{ return OP.EngageConfigured; } }

        /// <summary>
        /// Depends on RolePrivilegeSet, which OpenNewPage loads when this page is opened.
        /// </summary>
        public bool EnableDiagnostic => RolePrivilegeSet.RunDiagnostics;
        
        private Elmetor.Ops.OpsContext OC
        {
            get { return OP.OpsContext; }
        }

        private static string LAUNCH_PREFIX = "Launch.";
        #endregion

        #region Event Handling

        static public CommandResult LaunchSupportPage(OpsProcessor op, OpsCommand command)
        {
            // The command type must match and the argument must start with "Launch."; anything
            // else returns Failure without showing an error.
            if (OpsCommandType.LaunchSupportPage == command.Command && command.Arguments.StartsWith(LAUNCH_PREFIX))
            {
                // Example: argument "Launch.Diagnostics.Jobs" gives class name
                // "Elmetor.Ops.PMC.Support.Diagnostics.Jobs"; the name is case-sensitive and must
                // be a type in the executing assembly.
                string className = "Elmetor.Ops.PMC.Support." + command.Arguments.Substring(LAUNCH_PREFIX.Length);
                // CreateInstance returns null when no such type exists and "as" yields null when
                // the type is not a BaseForm, so both cases reach the same error. The type needs a
                // public parameterless constructor.
                var newPage = System.Reflection.Assembly.GetExecutingAssembly().CreateInstance(className) as BaseForm;
                if (null == newPage) 
                {
                    op.ShowError("Cannot launch page: not BaseForm");
                    return CommandResult.Failure;
                }
                else
                {
                    if (!newPage.OkToRun(op))
                    {
                        // Cancelled rather than Failure, so a page that refuses to run leaves no
                        // error for ProcessCommand to display.
                        return CommandResult.Cancelled;
                    }
                    else
                    {
                        BaseForm.OpenNewPage(op, newPage);
                        return CommandResult.Success;
                    }
                }
            }
            return CommandResult.Failure;
        }
        override public CommandResult HandleCommand(OpsCommand command)
        {
            if (OpsCommandType.LaunchSupportPage == command.Command && command.Arguments.StartsWith(LAUNCH_PREFIX))
            {
                return LaunchSupportPage(OpsProcessor, command);
            }
            else if (OpsCommandType.PMCCommand == command.Command && command.Text == "Refresh")
            {
                // Refresh re-reads every bound property, which re-translates all captions and
                // re-evaluates EngageConfigured and EnableDiagnostic.
                AllPropertiesChanged();
            }
            else if (OpsCommandType.PMCCommand == command.Command && command.Text == "ReplayChecks")
            {
                // Replay needs the non-HTML display and the replay-check privilege; either refusal
                // shows an error and returns Cancelled without opening the page.
                if (OpsProcessor.OpsContext.GetDisplayType() == DisplayType.HTML)
                {
                    OpsProcessor.ShowError(OpsText.EErrorIds.DISALLOWED_WITH_HTML);
                    return CommandResult.Cancelled;
                }
                if (false == CS.EmplSession.RolePrivileges.PmcReplayCheck)
                {
                    OpsProcessor.ShowError(OpsText.EErrorIds.PMC_REPLAY_CHECK_UNAUTHORIZED);
                    return CommandResult.Cancelled;
                }
                OpenNewPage(new Functions.ReplayChecks());
            }
            else if ( OpsCommandType.PMCCommand == command.Command && command.Text == "DeviceDiagnostics" )
            {
                // Unlike ReplayChecks and AddEmployee, this branch applies no display-type or
                // privilege check before opening the page.
                OpenNewPage(new Diagnostics.DeviceDiagnostics() );

            }
            else if ( OpsCommandType.PMCCommand == command.Command && command.Text == "AddEmployee" )
            {
                if (OpsProcessor.OpsContext.GetDisplayType() == DisplayType.HTML)
                {
                    OpsProcessor.ShowError(OpsText.EErrorIds.DISALLOWED_WITH_HTML);
                    return CommandResult.Cancelled;
                }
                OpenNewPage(new Functions.AddEmployee(OpsContext.OpsProcessor.Text) );
            }
            else if (OpsCommandType.EditRoutingGroups == command.Command)
            {
                CommandHandlers.EditRoutingGroups.Start(OpsProcessor);
            }
            else if (OpsCommandType.Close == command.Command)
            {
                // ProcessCommand normally routes Close to Close(), which also clears
                // PmcHomePageActivated; this branch runs only when HandleCommand receives Close by
                // another path, and it just pops the page.
                ClosePage();
            }
            else if (OpsCommandType.PMCCommand == command.Command && command.Text == "EngageEnableDisable")
            {
                // Re-enabling asks the user for confirmation first, while disabling happens at
                // once; each change refreshes all bindings and then shows a message.
                if (OP.EngageDisabled)
                {
                    if (OP.AskQuestion(OpsText.EEngageIds.DISABLE_FLASH_PROMPT))
                    {
                        OP.EngageDisabled = false;
                        AllPropertiesChanged();
                        OP.ShowMessage(OpsText.EEngageIds.ENABLE_FLASH_MESSAGE);
                    }
                }
                else
                {
                    OP.EngageDisabled = true;
                    AllPropertiesChanged();
                    OP.ShowMessage(OpsText.EEngageIds.DISABLE_FLASH_MESSAGE);
                }
            }
            else 
            {
                // The prior processor's result is returned as is; if it failed, the base
                // ProcessCommand displays the error.
                return OpsProcessor.ProcessCommandPriorProcessor(command);
            }
            return CommandResult.Success;
        }

        #endregion



    }//HomePage Class

}//Elmetor.Ops.PMC Namespace
