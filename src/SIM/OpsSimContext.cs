/*
 * Resolves the command, function and system variable names used in a SIM script to handler objects
 * found by reflection when the context is built, and runs them for a SimEngine. Each handler type
 * has one instance, kept in a dictionary under its lower-case class name. Before every call that
 * instance is given the processor, the engine, the one shared OpsSimGlobal and this context.
 * Initialize resets the shared global state and the culture and decimal places for a script run.
 * ScriptComplete hands the end-of-run cleanup to that same global object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Elmetor.PMS.PmsBase;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.Ops.SIM.Commands;
using Elmetor.Ops.SIM.Functions;
using Elmetor.Ops.SIM.SystemVariables;
using Elmetor.Ops.SIM.Input;
using Elmetor.PosCore.Text;
using System.Globalization;

namespace Elmetor.Ops.SIM
{
    /// <summary>
    /// A SIM context allows a user program or script to access objects or perform operations.
    /// </summary>
    class OpsSimContext : SimApplicationContext
    {
        #region Private
        /// <summary>
        /// System object that will be available to SIM script.
        /// </summary>
        private OpsProcessor m_op = null;
        /// <summary>
        /// Names of the handler types as they were found, in their original case, so they can be
        /// reported through GetExecutionMetadata.
        /// </summary>
        private SimExecutionMetadata m_SimExecutionMetadata;
        /// <summary>
        /// Keyed by lower-case type name, with one reused instance per type; the lookups below
        /// lower-case the name, so the key can be any case.
        /// </summary>
        private Dictionary<string, OpsSimCommand> m_Commands = new Dictionary<string, OpsSimCommand>();
        private Dictionary<string, OpsSystemVariable> m_SystemVariables = new Dictionary<string, OpsSystemVariable>();
        private Dictionary<string, OpsSimfunction> m_Functions = new Dictionary<string, OpsSimfunction>();

        #region global data
        /// <summary>
        /// One instance for the life of the context. Every command, function and system variable
        /// gets this same object, so state set by one is seen by the others.
        /// </summary>
        private OpsSimGlobal m_OpsSimGlobal = new OpsSimGlobal();
        #endregion
        #endregion

        #region Constructor
        public OpsSimContext(OpsProcessor op)
        {
            m_op = op;
            // The tables are filled here, once, so every later lookup works against a fixed set of
            // handlers.
            ReadInTables();
        }
        #endregion

        #region Command handler
        /// <summary>
        /// Returns false for an unknown name without consuming any tokens. Otherwise it runs the
        /// command and returns true, or throws if the command is not allowed where the engine
        /// currently is.
        /// </summary>
        public bool ExecuteCommand(SimEngine engine, string commandName)
        {
            commandName = commandName.ToLower();

            if (!m_Commands.ContainsKey(commandName))
            {
                return false;
            }

            OpsSimCommand command = m_Commands[commandName];

            // The shared instance is rebound on every call, so it always sees the current engine
            // rather than the one from an earlier call.
            command.OP = m_op;
            command.Engine = engine;
            command.OpsSimGlobal = m_OpsSimGlobal;
            command.OpsSimContext = this;

            if (engine.EC.InGlobalContext && command.AllowedOutsideEvent == false)
            {
                throw new SimTokenException(SimTokenExceptionType.INVALID_CMD_OUTSIDE_EVENT, engine.EC);
            }

            // Steps past the command-name token, so Execute starts reading at the command's first
            // argument.
            engine.EC.NextToken();
            command.Execute();
            // Commands that leave this false have already positioned the engine themselves.
            if (command.AdvanceLineWhenComplete)
            {
                engine.EC.NextLine();
            }
            return true;
        }
        #endregion

        #region Function handler
        /// <summary>
        /// Returns null for an unknown name. Otherwise it collects comma-separated argument values
        /// up to the closing parenthesis, checks their count and returns what the function
        /// produces.
        /// </summary>
        public value_type ExecuteFunction(SimEngine engine, string functionName)
        {
            // The name token is captured before arguments are parsed, so context and
            // argument-count errors point at the function name rather than at a later token.
            SimToken token = engine.EC.Token;

            functionName = functionName.ToLower();

            // Check for existance of desired function
            if (!m_Functions.ContainsKey(functionName))
            {
                return null;
            }

            
            // Get the function
            OpsSimfunction function = m_Functions[functionName];

            function.Engine = engine;
            function.OP = m_op;
            function.OpsSimGlobal = m_OpsSimGlobal;
            function.OpsSimContext = this;

            // Check if this funciton is valid in the current context
            if ((!function.AllowedOutsideEvent) && function.Engine.EC.InGlobalContext)
            {
                throw new SimTokenException(SimTokenExceptionType.FUNCTION_INVALID_IN_CONTEXT, function.Engine.EC, token);
            }
            
            // If the function want to handle the arguments
            // The has to be processed by the actual funciton
            if (function.WillProcessArguments)
            {
                // With a null argument list, the function itself reads its arguments from the
                // engine.
                return function.Execute(null);
            }

            // Process arguments to the function
            List<value_type> arguments = new List<value_type>();
            value_type argument;

            // Get the rest of the arguments, with separator
            while (true)
            {
                // At least one expression is always evaluated before the separator is checked.
                argument = function.Engine.EC.evaluate_expression();
                
                arguments.Add(argument);

                // A call must close on the same line; reaching the end of the line before the
                // closing parenthesis is an error.
                if (function.Engine.EC.AtEOL)
                {
                    throw new SimLineException(SimLineExceptionType.NEXT_LINE_IN_FUNCTION, function.Engine.EC);
                }

                if (function.Engine.EC.Token.TokenType == SimTokenType.RPAREN)
                {
                    break;
                }

                if (function.Engine.EC.Token.TokenType == SimTokenType.COMMA)
                {
                    function.Engine.EC.NextToken();
                    continue;
                }

                throw new SimTokenException(SimTokenExceptionType.INVALID_SYNTAX, function.Engine.EC);               
            }

            // Need to be looking at the next token
            function.Engine.EC.NextToken();

            // Are we of the right number of arguments
            if ((function.NumberOfArguments >= 0) && (arguments.Count != function.NumberOfArguments))
            {
                throw new SimTokenException(SimTokenExceptionType.FUNCTION_INCORRECT_NUMBER_PARMS, function.Engine.EC, token);
            }

            // Function exists execute it and return its value
            return function.Execute(arguments);
        }
        #endregion

        #region System Variable handler
        /// <summary>
        /// Returns null when the name is unknown. The index is only used for array variables and is
        /// checked by the engine before any value is read.
        /// </summary>
        public value_type EvaluateSystemVariable(SimEngine engine, string name, Int32 index)
        {
            name = name.ToLower();

            // See if the system variable exists
            if (!m_SystemVariables.ContainsKey(name))
            {
                return null;
            }

            OpsSystemVariable systemVariable = m_SystemVariables[name];

            engine.EC.CheckSystemVariable(name, index, systemVariable.IsArray);

            systemVariable.OP = m_op;
            systemVariable.Engine = engine;
            systemVariable.OpsSimGlobal = m_OpsSimGlobal;
            systemVariable.OpsSimContext = this;

            // If this is an array the index is valid
            if (systemVariable.IsArray)
            {
                return systemVariable[index];
            }

            return systemVariable.Value;
        }

        // Sets the system variable value
        public void SetSystemVariable(SimEngine engine, string name, Int32 index, value_type value)
        {
            name = name.ToLower();

            // See if the system variable exists
            if (!m_SystemVariables.ContainsKey(name))
            {
                throw new SimTokenException(SimTokenExceptionType.UNRECOGNIZED_NAME, engine.EC, SimToken.WordFromText(name));
            }

            OpsSystemVariable systemVariable = m_SystemVariables[name];

            engine.EC.CheckSystemVariable(name, index, systemVariable.IsArray);

            systemVariable.OP = m_op;
            systemVariable.Engine = engine;
            systemVariable.OpsSimGlobal = m_OpsSimGlobal;
            systemVariable.OpsSimContext = this;

            // If this is an array the index is valid
            if (systemVariable.IsArray)
            {
                systemVariable[index] = value;
            }
            else
            {
                systemVariable.Value = value;
            }
        }
        #endregion

        #region Private for constructor
        /// <summary>
        /// Instantiates every non-abstract type in the assembly whose namespace is exactly this
        /// type's namespace plus ".Commands", ".Functions" or ".SystemVariables" and that derives
        /// from the matching base class. Each one is registered under its lower-case name and
        /// recorded in the metadata.
        /// </summary>
        private void ReadInTables()
        {
            string cmdNamespace, funcNamespace, vars;
            Type t = GetType();
            cmdNamespace = t.Namespace + ".Commands";
            funcNamespace = t.Namespace + ".Functions";
            vars = t.Namespace + ".SystemVariables";

            // The type scan runs over the assembly returned by Assembly.GetCallingAssembly.
            Assembly myAssembly = Assembly.GetCallingAssembly();
            m_SimExecutionMetadata = new SimExecutionMetadata();

            List<Type> types = null;

            if ((types == null) || (types.Count <= 0))
            {
                // No types in the SimFile, process the types from the assembly
                types = new List<Type>(myAssembly.GetTypes());
            }

            foreach (Type type in types)
            {
                // Two types whose names differ only in case map to the same key, and the one found
                // later replaces the earlier.
                string itemName = type.Name.ToLower();

                if (type.IsAbstract == false)
                {
                    // The namespace must match exactly, so types in nested namespaces below
                    // Commands are not registered.
                    if ((type.Namespace == cmdNamespace) && (type.IsSubclassOf(typeof(OpsSimCommand))))
                    {
                        m_Commands[itemName] = myAssembly.CreateInstance(type.ToString()) as OpsSimCommand;
                        m_SimExecutionMetadata.Commands.Add(type.Name);
                    }
                    // Find all of the functions
                    else if ((type.Namespace == funcNamespace) && (type.IsSubclassOf(typeof(OpsSimfunction))))
                    {
                        m_Functions[itemName] = myAssembly.CreateInstance(type.ToString()) as OpsSimfunction;
                        m_SimExecutionMetadata.Functions.Add(type.Name);
                    }
                    // Find all of the System variables
                    else if ((type.Namespace == vars) && (type.IsSubclassOf(typeof(OpsSystemVariable))))
                    {
                        m_SystemVariables[itemName] = myAssembly.CreateInstance(type.ToString()) as OpsSystemVariable;
                        m_SimExecutionMetadata.SystemVariables.Add(type.Name);
                    }
                }
            }

            // Fix up the dictionary to refer to "system" instead of "systemex"
            if (m_Commands != null && m_Commands.ContainsKey("systemex"))
            {
                OpsSimCommand systemEx = m_Commands["systemex"];
                m_Commands.Remove("systemex");
                m_Commands["system"] = systemEx;
            }
        }
        #endregion

        #region Public helpers
        public bool CommandExists(string name)
        {
            return m_Commands.ContainsKey(name.ToLower());
        }

        public bool SystemVariableExists(string name)
        {
            return m_SystemVariables.ContainsKey(name.ToLower());
        }

        public bool FunctionExists(string name)
        {
            return m_Functions.ContainsKey(name.ToLower());
        }
        #endregion

        #region Public Environment requests
        /// <summary>
        /// Resets the shared global state before every run. It then sets the global's culture and
        /// currency decimal places, starting decimal places at 0 so that 0 remains when there is no
        /// transaction state.
        /// </summary>
        public void Initialize(SimGlobal global)
        {
            m_OpsSimGlobal.Initialize(m_op);

            // check the global exists
            if (global != null)
            {
                global.NumDecimalPlaces = 0;

                if (m_op == null)
                {
                    // this is needed so that results of currency functions are always displayed with 2 decimal places when counting from parts or checking the results of TrimUnits or CountToMoney
                    global.CurrentCultureInfo = CultureInfo.InvariantCulture;
                    return;
                }

                global.CurrentCultureInfo = m_op.CurrentCultureInfo;

                if (m_op.TransactionState != null)
                {
                    // Results follow the base currency decimal places of the current transaction.
                    global.NumDecimalPlaces = m_op.TransactionState.BaseCurrencyDP;
                }
            }
        }

        public void ScriptComplete(bool isSuccess)
        {
            // Clean up after the script
            m_OpsSimGlobal.ScriptComplete(isSuccess);
        }

        /// <summary>
        /// Shows the message and call stack through the processor, so a processor must be present.
        /// </summary>
        public void ShowException(string message, string callStack)
        {
            OpsSimExceptionRequest request = new OpsSimExceptionRequest();

            request.TranslatableTitle = new FixedString("SIM Exception");
            request.Details = message;
            request.Exception = null;
            request.StackTrace = callStack;

            m_op.RunRequest(request);
        }
        #endregion

        #region PMS Helpers
        /// <summary>
        /// TXRX to PMS
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="engine"></param>
        /// <returns></returns>
        /// 
        public bool PmsTxRxMessage(bool txOnly, string request, ref string response, SimEngine engine)
        {
            WaitForRxMsg temp = new WaitForRxMsg();

            temp.OP = m_op;
            temp.Engine = engine;
            temp.OpsSimGlobal = m_OpsSimGlobal;

            PmsResult result = temp.InternalPmsTxRxMessage(txOnly, request, ref response);

            if (result == PmsResult.PMS_RESULT_OK)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region GetExecutionMetadata
        /// <summary>
        /// Holds the names gathered by ReadInTables; entries renamed in the dictionaries keep their
        /// class name here.
        /// </summary>
        public SimExecutionMetadata GetExecutionMetadata()
        {
            return m_SimExecutionMetadata;
        }
        #endregion

        #region StartupPath

        /// <summary>
        /// Converts the processor's mapped root path to a URI path. For example, a path of C:\Root\
        /// becomes "/C:/Root/", and spaces become %20.
        /// </summary>
        public string MapRootPath()
        {
            return new Uri(m_op.MapPath(string.Empty)).AbsolutePath;
        }

        #endregion

        #region GetCurrentLangId
        /// <summary>
        /// Falls back to 1 when the context was built without a processor.
        /// </summary>
        public int GetCurrentLangId()
        {
            if (m_op != null)
            {
                return m_op.CurrentLangId;
            }

            return 1; // default to english
        }
        #endregion
    }
}
