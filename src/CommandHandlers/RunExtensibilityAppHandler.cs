/*
 * Runs extensibility apps, either a script or a managed DLL, that a command configures through
 * semicolon-separated key=value arguments. The base class parses the arguments during AllowCommand
 * and refuses any type other than dll or script. Each of the three handlers looks up an execution
 * environment by app name, resolves a relative file name in its own way and then runs the script
 * or the DLL code. Every handler switches to AssembleLine at the end, even when no environment is
 * found.
 */
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Implementation;
using Elmetor.Ops.OpsText;

using System;
using System.Collections;
using System.IO;
using System.Reflection;




namespace Elmetor.Ops.CommandHandlers
{
    internal class RunExtensibilityAppBase : CommandHandlerBase
    {
        /// <summary>
        /// Compared against AppType after it has been lowercased, so the type is matched
        /// case-insensitively.
        /// </summary>
        protected const String APP_TYPE_DLL    = "dll";
        protected const String APP_TYPE_SCRIPT = "script";
        
        /// <summary>
        /// Keys are lowercased before comparison. "script" and "function" both fill Script, which
        /// holds inline script text for script apps and the function name for DLL apps.
        /// </summary>
        protected const string ATR_APP_TYPE        = "type";
        protected const string ATR_APP_NAME        = "appname";
        protected const string ATR_SCRIPT_VALUE    = "script";
        protected const string ATR_FILE_NAME       = "filename";
        protected const string ATR_ARG1            = "arg";
        protected const string ATR_FUNCTION        = "function";

        /// <summary>
        /// Makes the argument parsing run at most once for each handler instance.
        /// </summary>
        private bool bInitialized;

        protected override bool AllowedWithNoEmployee() 
        { 
            return true; 
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected string AppType { get; set; }
        protected string FileName { get; set; }
        protected string AppName  { get; set; }
        protected string Script { get; set; }
        protected string Arg1 { get; set; }

        protected string Function { get; set; }

        /// <summary>
        /// Parses the arguments, splitting each entry at its first '='. For example,
        /// "type=DLL;appname=App;filename=x.dll;function=Run;arg=5" gives AppType "dll", AppName
        /// "App", FileName "x.dll", Script "Run" and Arg1 "5". Entries without '=', entries
        /// starting with '=' and unknown keys are ignored. An exception in one entry skips only
        /// that entry. AppName defaults to "&lt;default&gt;".
        /// </summary>
        protected void Init()
        {
            AppType = "";
            AppName = "<default>";

            if (!bInitialized && InitiatingCommand != null && InitiatingCommand.Arguments != null)
            {
                String[] args = InitiatingCommand.Arguments.Split(';');
                
                bInitialized = true;
                foreach (String arg in args)
                {
                    try
                    {
                        int    equalPos = arg.IndexOf("=");
                        if (equalPos > 0)
                        {
                            String key   = arg.Substring(0, equalPos).ToLower();
                            String value = arg.Substring(equalPos + 1);
                            if (key == ATR_APP_TYPE)
                            {
                                AppType = value.ToLower();
                            }
                            else if (key == ATR_APP_NAME)
                            {
                                AppName = value;
                            }
                            else if (key == ATR_SCRIPT_VALUE || key == ATR_FUNCTION)
                            {
                                Script = value;
                            }
                            else if (key == ATR_FILE_NAME)
                            {
                                FileName = value;
                            }
                            else if (key == ATR_ARG1)
                            {
                                Arg1 = value;
                            }
                        }
                    } 
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Refused in waste mode before the arguments are parsed. An unrecognized or missing type
        /// gives NotImplemented.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.CannotPerformWhileInWaste);
            }

            Init();
            
            if (AppType == APP_TYPE_DLL || AppType == APP_TYPE_SCRIPT)
            {
                return CommandResult.Success;
            }
            else
            {
                return CommandResult.NotImplemented;
            }
        }

        /// <summary>
        /// Directory of the executing assembly, or an empty string if none can be found.
        /// </summary>
        public static String GetApplicationPath()
        {

            String path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (path == null)
            {
                //This should NEVER happen.
                return "";
            }
            return path; 
        }
    }

    /// <summary>
    /// Runs the app in its environment. A relative file name is tried first in the environment
    /// context's DLL folder and then in the install folder. For example, "Tools.dll" becomes the
    /// context folder's Tools.dll if that file exists, and the install folder's Tools.dll
    /// otherwise.
    /// </summary>
    internal class RunExtensibilityApp : RunExtensibilityAppBase
    {
        protected override CommandResult RunCommand()
        {
            ExecutionEnvironmentRepository extensbilityEnvRepo = CommandProcessor.OP.OpsExecutionEnvironments;
            Hashtable hashtable = CommandProcessor.OP.BuildExtensibilityAppExecutionEnvironment();

            //OPS-224 - Execute the extensibility app on the same execution environment context
            ExecutionEnvironment environment = extensbilityEnvRepo.GetExecutionEnvironment(AppName, hashtable, FileName);

            #region - Support for loading an assembly from a different folder for ad-hoc executions
            // The path is resolved only when an environment was found, so a failed lookup leaves
            // FileName as configured.
            if (environment != null && !string.IsNullOrEmpty(FileName) && !Path.IsPathRooted(FileName))
            {
                // Get the Application's current install folder.

                String appRootPath = GetApplicationPath();
                // Only reached when an environment was found.
                string dllPath = ApplicationManager.GetDllPath(appRootPath, environment.Context.Name);

                // Now scan to see if we can find the assembly
                // First check the context's dll folder.
                string orignalFileName = FileName;

                FileName = Path.Combine(dllPath, FileName);
                if (!File.Exists(FileName))
                {
                    // Fall back to the Application's install folder
                    appRootPath = GetApplicationPath();
                    FileName = orignalFileName;
                    FileName = Path.Combine(appRootPath, FileName);
                }
            }
            #endregion

            if (environment != null)
            {
                if (AppType == APP_TYPE_SCRIPT)
                {
                    // Script apps run the inline Script text, and FileName is not used.
                    environment.ExecutePythonScript(InitiatingCommand.Sender, Script);
                }
                else if (AppType == APP_TYPE_DLL)
                {
                    // The assembly is loaded from the resolved path, then the function named in
                    // Script is called with Arg1.
                    environment.LoadManagedAssemblyFromFile(FileName);
                    environment.ExecuteManagedAssemblyCode(InitiatingCommand.Sender, FileName, Script, Arg1);
                }
            }

            //Assume this touch screen key requires the operator to remain in sales.
            TransState = ETransState.AssembleLine;

            return CommandResult.Success;
        }
    }


    /// <summary>
    /// Like RunExtensibilityApp, except that relative file names resolve only against the install
    /// folder and script apps run a script file rather than inline text.
    /// </summary>
    internal class RunExtensibilityAppFromFile : RunExtensibilityAppBase
    {
        protected override CommandResult RunCommand()
        {
            ExecutionEnvironmentRepository extensbilityEnvRepo = CommandProcessor.OP.OpsExecutionEnvironments;
            Hashtable hashtable = CommandProcessor.OP.BuildExtensibilityAppExecutionEnvironment();

            //OPS-224 - Execute the extensibility app on the same execution environment context
            ExecutionEnvironment environment = extensbilityEnvRepo.GetExecutionEnvironment(AppName, hashtable, FileName);

            #region - Support for loading an assembly from a different folder for ad-hoc executions
            if (!string.IsNullOrEmpty(FileName) && !Path.IsPathRooted(FileName))
            {
                String appRootPath = GetApplicationPath();
                FileName = Path.Combine(appRootPath, FileName);
            }
            #endregion

            if (environment != null)
            {
                if (AppType == APP_TYPE_SCRIPT)
                {
                    // The path is normalized through Uri.LocalPath. Debug mode is on when the
                    // extensibility debug setting, defaulting to 1, is above 0.
                    FileName = new Uri(FileName).LocalPath;
                    bool debug = Elmetor.LES.MWS.Utils.AppSettings.GetInstance().GetValue(SimphonyUtilities.Common.AppSettingsKeyConstants.DEBUG_EXTENSIBILITY, 1) > 0;

                    try
                    {
                        environment.ExecutePythonScriptFile(InitiatingCommand.Sender, FileName, debug);
                    }
                    catch (SyntaxException ex)
                    {
                        OP.ShowError(ex.ToString());
                        return CommandResult.NoMessage;
                    }
                }
                else if (AppType == APP_TYPE_DLL)
                {
                    environment.LoadManagedAssemblyFromFile(FileName);
                    environment.ExecuteManagedAssemblyCode(InitiatingCommand.Sender, FileName, Script, Arg1);
                }
            }

            //Assume this touch screen key requires the operator to remain in sales.
            TransState = ETransState.AssembleLine;

            return CommandResult.Success;
        }
    }

    /// <summary>
    /// Looks up the environment without a file name. FileName goes through OP.MapPath first and is
    /// combined with the install folder only if it is still relative.
    /// </summary>
    internal class RunBackgroundExtensibilityApp : RunExtensibilityAppBase
     {
        protected override CommandResult RunCommand()
        {
            ExecutionEnvironmentRepository extensbilityEnvRepo = CommandProcessor.OP.OpsExecutionEnvironments;
            Hashtable hashtable = CommandProcessor.OP.BuildExtensibilityAppExecutionEnvironment();


            ExecutionEnvironment environment = extensbilityEnvRepo.GetExecutionEnvironment(AppName, hashtable, null);

            FileName = CommandProcessor.OP.MapPath(FileName);

            #region - Support for loading an assembly from a different folder for ad-hoc executions
            if (!String.IsNullOrEmpty(FileName) && !Path.IsPathRooted(FileName))
            {
                //Set the filename to include the current installation path, since we want all applications to be location agnostic
                String appRootPath = GetApplicationPath();
                FileName = Path.Combine(appRootPath, FileName);
            }
            #endregion

            if (environment != null)
            {
                if (AppType == APP_TYPE_SCRIPT)
                {
                    environment.ExecutePythonScript(InitiatingCommand.Sender, Script);
                }
                else if (AppType == APP_TYPE_DLL)
                {
                    environment.LoadManagedAssemblyFromFile(FileName);
                    environment.ExecuteManagedAssemblyCode(InitiatingCommand.Sender, FileName, Script, Arg1);
                }
            }

            //Assume this touch screen key requires the operator to remain in sales.
            TransState = ETransState.AssembleLine;

            return CommandResult.Success;
        }
    }
}
