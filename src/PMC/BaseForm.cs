/*
 * Base class for pages that are pushed onto an OpsProcessor's stack of stackable requests and that
 * feed WPF bindings through PropertyChanged. OpenNewPage hands a page its processor, reads the
 * current employee's role privileges, calls Init and then pushes the page. ProcessCommand is the
 * entry point for commands. It routes them to HandleCommand, to Close or to the auto sign-out
 * check, shows any failure itself and always reports Success back. Derived pages override the
 * virtual hooks and use the helpers here for translated text, refresh, live and configuration
 * buttons, and the system template name.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops;

namespace Elmetor.Ops.PMC
{
    ///////////////////////////////////////////////////////////////

    internal abstract class BaseForm : CommandProcessorBase, IOpsStackableRequest, ICommandProcessor, IOpsContextProvider, INotifyPropertyChanged, IOpsSystemTemplateContentProvider
    {
        //
        // Properties:
        //

        [XmlIgnore]
        public DbRolePrivilegeSet RolePrivilegeSet;

        /// <summary>
        /// Backing value for PuMeInTheCache; it is false unless a derived page sets it.
        /// </summary>
        protected bool _putMeInTheCache = false;

        // This page is activated whenever the back button is clicked to return to this page.
        public virtual void Activated() 
        { }
        // This page has been temporarily backgrounded as another page jumps to the top during 
        // processing, such as merging of a check into this page.
        public virtual void Deactivated() 
        { }
        // This page is reactivated after being backgrounded because a page launched from it
        // has closed.
        public virtual void Reactivated() 
        { }
        // Return TRUE here to have timer commands passed to HandleCommand.
        public virtual bool WantTimer()
        {
            // With the default false, timer commands never reach HandleCommand, but ProcessCommand
            // still runs the auto sign-out check on every tick.
            return false;
        }
        // By default, we close a page if the user clicks on another page.  If you want to
        // support another page such as merging checks or suspend check, return TRUE here.
        public virtual bool WantClose()
        {
            // With the default false, ProcessCommand closes the page itself when a Close command
            // arrives, instead of passing it to HandleCommand.
            return false;
        }
        public void Initialize()
        {
        }
        public void Shutdown()
        {

        }
        public virtual Boolean OkToRun(OpsProcessor op)
        {
            return true;
        }

        [XmlIgnore]
        public OpsContext OpsContext
        {
            // Relies on the OpsProcessor that OpenNewPage assigns, so this is only meaningful once
            // the page has been opened.
            get { return base.OpsProcessor.OpsContext; }
        }

        public OpsContext GetOpsContext()
        {
            return this.OpsContext;
        }

        [XmlIgnore]
        public DataStoreClient DataStore
        {
            get { return base.OpsProcessor.DataStore; }
        }

        /// <summary>
        /// RolePrivilegeSet is only filled by OpenNewPage; reading these before then dereferences a
        /// null field and throws NullReferenceException.
        /// </summary>
        public bool RunSupportDiagnostics => RolePrivilegeSet.RunSupportDiagnostics;
        public bool RunSupportUpload => RolePrivilegeSet.RunSupportUpload;

        /////////////////////////////////////////////////////////////
        // Disallow show this screen when a HTML interface is active

        protected bool IsHtmlInterface()
        {
            // The comparison is exact and case-sensitive, and a missing key falls back to "XAML",
            // so only a setting of exactly "HTML" counts as the HTML interface.
            return GetConfigValue("OpsInterfaceType", "XAML") == "HTML";
        }

        protected bool CheckForHtmlDisallow(OpsProcessor op)
        {
            // Shows the DISALLOWED_WITH_HTML error before returning false, so a caller only has to
            // check the return value.
            if (IsHtmlInterface())
            {
                op.ShowError(OpsText.EErrorIds.DISALLOWED_WITH_HTML);
                return false;
            }
            return true;
        }

        /////////////////////////////////////////////////////////////
        //
        private string GetConfigValue(string key, string dflt)
        {
            return Elmetor.LES.MWS.Utils.AppSettings.GetInstance().GetValue(key, dflt);
        }


        //
        // METHODS:
        //
        // This must be implemented in derivatives:
        virtual public string Title
        {
            // Every derived page must override Title, because reading the base property always
            // throws.
            get { throw new Exception("Must implement title"); }
        }

        virtual public void Close()
        {
            try
            {
                // Clears the home-page flag before popping this page; an exception from either
                // step is logged only when a processor is set and is never rethrown.
                OP.PmcHomePageActivated = false;
                ClosePage();
            }
            catch (Exception e)
            {
                if (OpsProcessor != null)
                {
                    OpsProcessor.LogException(e, "Stackable Request Warning");
                }
            }
        }

        virtual public void Init()
        {
        }

        virtual public CommandResult HandleCommand(OpsCommand command)
        {
            return CommandResult.Success;
        }

        /////////////////////////////////////////////
        //
        /////////////////////////////////////////////
        public CommandResult ProcessCommand(OpsCommand command)
        {
            CommandResult result = CommandResult.Success;
            // Timer ticks are forwarded to HandleCommand only if WantTimer is true, while the auto
            // sign-out check runs on every tick regardless.
            if (command.Command == OpsCommandType.Timer)
            {
                if (this.WantTimer())
                {
                    result = HandleCommand(command);
                }

                CheckAndPerformAutoSignOut(command);
            }
            else if (OpsCommandType.LocalActivity == command.Command)
            {
            }
            else if (OpsCommandType.Close == command.Command)
            {
                // A page that returns true from WantClose receives the Close command and must
                // close itself; otherwise the page is popped here.
                if (WantClose())
                {
                    result = this.HandleCommand(command);
                }
                else
                {
                    this.Close();
                }
            }
            else
            {
                result = this.HandleCommand(command);
            }
            // A failed result is displayed at this point, and Success is returned in every case,
            // so the caller never sees a failure from a stackable page; LocalActivity commands
            // fall through with Success.
            if (false == result.IsFailed)
            {
            }
            else
            {
                OpsProcessor.ShowError(result);
            }
            /////////////////////////////////////////////
            // All commands for a stackable screen are consumed
            /////////////////////////////////////////////
            return CommandResult.Success;
        }

        virtual public void OpenNewPage(BaseForm page)
        {
            OpenNewPage(OpsProcessor, page);
        }

        public static void OpenNewPage(OpsProcessor op, BaseForm page)
        {
            page.OpsProcessor = op;
            // Privileges are loaded for the signed-in employee before Init runs, so Init and the
            // RunSupport properties can read them.
            page.RolePrivilegeSet = op.DataStore.ReadRolePrivilegesByEmployee(op.EmplSession.Employee.EmployeeID);
            page.Init();
            // The page is pushed only after Init, so it is fully set up when it becomes the
            // current request.
            op.PushStackableRequest(page);
        }

        public CommandResult OpenNewPage(BaseForm page, bool privileged)
        {
            // When unprivileged, UNAUTHORIZED is returned before anything is assigned to the page,
            // so it is neither initialised nor pushed.
            if (!privileged)
                return new CommandResult(Elmetor.Ops.OpsText.EErrorIds.UNAUTHORIZED);
            page.OpsProcessor = this.OpsProcessor;
            page.RolePrivilegeSet = this.OpsProcessor.DataStore.ReadRolePrivilegesByEmployee(this.OpsProcessor.EmplSession.Employee.EmployeeID);
            page.Init();

            this.OpsProcessor.PushStackableRequest(page);
            return CommandResult.Success;
        }



        /////////////////////////////////////////////
        protected void ClosePage()
        {
            this.OpsProcessor.PopCurrentStackableRequest();
        }

        protected string PmcTxt(OpsText.EPMCTEXTIds id)
        {
            return OP.OpsContext.OpsTranslatedText.GetString(id);
        }

        protected string PmcTxt(String idText)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException when idText names no
            // EPMCTEXTIds member.
            OpsText.EPMCTEXTIds id = (OpsText.EPMCTEXTIds)Enum.Parse(typeof(Elmetor.Ops.OpsText.EPMCTEXTIds), idText);
            return PmcTxt(id);
        }

        protected Boolean CheckAndPerformAutoSignOut(OpsCommand command)
        {
            if (this.ShouldDoAutoSignOut(command))
            {
                this.PerformAutoSignOut(command);
                return true;
            }
            return false;
        }

        virtual protected Boolean ShouldDoAutoSignOut(OpsCommand command)
        {
            return OP.ShouldDoAutoSignOut();
        }

        virtual protected void PerformAutoSignOut(OpsCommand command)
        {
            // Close is sent through ProcessCommand first, so a page that handles Close itself
            // still gets it before the sign-out runs.
            this.ProcessCommand(new OpsCommand(OpsCommandType.Close));
            OP.PerformAutoSignOutFromPMC(command);
        }

        protected void ProcessTextBlockCommand(OpsCommand command, string textBlockProperty, ref Boolean liveActive, string liveButtonTextProperty)
        {
            if (command.Text == "Refresh")
            {
                OnPropertyChanged(textBlockProperty);
            }
            else if (command.Text == "Live")
            {
                // Flips the caller's flag through ref, then refreshes both the button label and
                // the text block, because each depends on the flag.
                liveActive = !liveActive;
                OnPropertyChanged(liveButtonTextProperty);
                OnPropertyChanged(textBlockProperty);
            }
        }

        protected void ProcessConfigurationCommand(OpsCommand command, Action refreshAction, Action createAction,
                                                    Action deleteAction, Action enableAllAction, Action disableAllAction)
        {
            Boolean CommandSucceeded = false;
            try
            {
                // Thanks to && short-circuiting, the prompt is asked only for a matching command
                // text; if the user declines, or the text matches none of the five, no action runs
                // and no notification is raised.
                if ("Refresh" == command.Text && OP.AskQuestion(OpsText.EPromptsIds.PROMPT_REFRESH_CONFIGURATION))
                {
                    refreshAction();
                    CommandSucceeded = true;
                }
                else if ("Create" == command.Text && OP.AskQuestion(OpsText.EPromptsIds.PROMPT_CREATE_NEW_CONFIGURATION))
                {
                    createAction();
                    CommandSucceeded = true;
                }
                else if ("Delete" == command.Text && OP.AskQuestion(OpsText.EPromptsIds.PROMPT_DELETE_CONFIGURATION))
                {
                    deleteAction();
                    CommandSucceeded = true;
                }
                else if ("EnableAll" == command.Text && OP.AskQuestion("Enable all?"))
                {
                    enableAllAction();
                    CommandSucceeded = true;
                }
                else if ("DisableAll" == command.Text && OP.AskQuestion("Disable all?"))
                {
                    disableAllAction();
                    CommandSucceeded = true;
                }

                // The literal "ConfigurationText" is raised after any successful action, so a
                // derived page must expose a property with that exact name for the view to
                // refresh.
                if (CommandSucceeded) OnPropertyChanged("ConfigurationText");
            }
            catch (System.UnauthorizedAccessException)
            {
                // Exceptions thrown by the supplied actions are turned into messages instead of
                // propagating; the specific types are caught before the general Exception, so each
                // gets its own message.
                OP.ShowMessage(OpsText.EAuthorizationIds.UNAUTHORIZED_ACCESS);
            }
            catch (System.Security.SecurityException)
            {
                OP.ShowMessage(OpsText.EAuthorizationIds.SEC_EXCEPTION);
            }
            catch (System.ObjectDisposedException)
            {
                OP.ShowMessage(OpsText.EAuthorizationIds.DISPOSED_EXCEPTION);
            }
            catch (System.IO.IOException)
            {
                OP.ShowMessage(OpsText.EAuthorizationIds.IO_EXCEPTION);
            }
            catch (System.ArgumentException)
            {
                OP.ShowMessage(OpsText.EAuthorizationIds.ARG_EXCEPTION);
            }
            catch (System.Exception)
            {
                OP.ShowMessage(OpsText.EAuthorizationIds.EXCEPTION);
            }
        }

        protected string LiveTextForButton(Boolean setting)
        {
            // For example, false (live off) gives the PMC_REFRESH label and true gives PMC_LIVE.
            if (!setting)
                return OP.GetOpsText(OpsText.EPMCTEXTIds.PMC_REFRESH);
            else
                return OP.GetOpsText(OpsText.EPMCTEXTIds.PMC_LIVE);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(params string[] names)
        {
            // Raises one event per name, in the given order; it does nothing for a null array or
            // when no handler is attached.
            if ((names != null) && (PropertyChanged != null))
            {
                foreach (string name in names)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
        }

        protected void AllPropertiesChanged()
        {
            if (PropertyChanged != null)
            {
                // A null property name is the INotifyPropertyChanged convention for "all
                // properties changed", so bindings re-read every property.
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(null));
            }
        }

        #region IOpsSystemTemplateContentProvider Members

        virtual public string SystemTemplate
        {
            get
            {
                const string ELMETOR_OPS_PATH = "Elmetor.Ops.";
                // For example, type Elmetor.Ops.PMC.SalesPage becomes PMC.SalesPage, and on a
                // handheld terminal PMC.HHT.SalesPage; Replace changes every "PMC" in the name,
                // and types outside Elmetor.Ops keep their full name.
                string sysTemplateName = this.GetType().ToString();
                if (sysTemplateName.StartsWith(ELMETOR_OPS_PATH))
                {
                    sysTemplateName = sysTemplateName.Substring(ELMETOR_OPS_PATH.Length);
                }

                if (OP.IsHandheldTerminal)
                {
                    sysTemplateName = sysTemplateName.Replace("PMC", "PMC.HHT");
                }
                return sysTemplateName;
            }
        }

        virtual public bool PuMeInTheCache
        {
            // Read-only here; derived pages control the value through _putMeInTheCache or by
            // overriding this property.
            get { return _putMeInTheCache; }
        }
        #endregion

    }//BaseForm Class

}//Elmetor.Ops.PMC Namespace
