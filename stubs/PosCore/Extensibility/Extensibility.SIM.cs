// Stand-in for the POS core SIM script engine: it reads a script's lines, runs the event asked for, and hands each
// command, function and system variable to the application context the project code provides.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility.SIM
{
    public enum SimTokenType
    {
        UNKNOWN,
        SIM_TOKEN_IDENT,
        VARIABLE,
        LiteralString,
        SIM_TOKEN_NUMBER,
        SIM_TOKEN_DELIM,
        PrimitiveOperator,
        BINARY_PLUS,
        COMMA,
        LEFT_PAREN,
        RIGHT_PAREN,
        semicolon,
        EndOfLine,
        Comma = COMMA,
        RPAREN = RIGHT_PAREN
    }

    public enum SimLineExceptionType
    {
        ArgBounds, BadFileNumber, Done, INVALID_REFERENCE_SUBTYPE, INVALID_REF_SUBTYPE, INVALID_WINDOW_SIZE, KB_MACRO_NOT_MAKE,
        LISTIN_WIN_NOT_ACTIVE, MAX_INPUTS_PER_WINDOW, MAX_REFERENCE_ENTRIES, NEXT_LINE_IN_FUNCTION, NOT_IN_A_WINDOW, NoInstallation,
        PRINT_ALREADY_ACTIVE, PRINT_NOT_ACTIVE, SIM_FILE_NAME_TOO_LONG, SIM_INVALID_OPEN_MODE, SIM_IOERR_BAD_FILE_NUMBER,
        SIM_IOERR_FILE_NOT_OPEN_FOR_READ, SIM_IOERR_FILE_NOT_OPEN_FOR_WRITE, SIM_IOERR_MAX_OPEN_FILES, SIM_UNKNOWN_FILE_LOCK_OPTION,
        SL_INFORMATION_LINES_CHECK, SL_NEED_DEBUG_TOKEN
    }

    public enum SimTokenExceptionType
    {
        BAD_PARM, BadToolName, FUNCTION_INCORRECT_NUMBER_PARMS, FUNCTION_INVALID_IN_CONTEXT, INVALID_CMD_OUTSIDE_EVENT, INVALID_SYNTAX,
        Invalid_2D_Array_Access, Invalid_Argument_Value, Invalid_System_Var_Access, NEED_ONE_PARM, OperationError, Sntx, TypeMismatch,
        UNRECOGNIZED_NAME
    }

    public enum SimGeneralExceptionType
    {
        Message,
        FILEIO_BAD_ACCESS_SERVICE_URL
    }

    public enum IslReturnType
    {
        Handled,
        EXIT,
        Retry,
        EIR_ERROR
    }

    public enum MsgFormatEnum
    {
        ASCII,
        ASCII_NORETRY,
        HEX_WITH_NORETRY
    }

    public enum value_definition_type
    {
        void_,
        integer,
        decimal_,
        alpha,
        INTEGER = integer,
        DECIMAL = decimal_
    }

    public enum get_value_option_type
    {
        GET_VALUE_REQUIRED,
        GET_VALUE_OPTIONAL,
        CHECK_OPTION,
        NO_CHECK_OPTION,
        ALPHA_RETURNS_ZERO,
        ZERO_IS_IGNORED,
        EXACT
    }

    public enum SimMagLinkType
    {
        None,
        Track1,
        Track2,
        All,
        no_mag_link = None
    }

    public enum DeviceClass
    {
        KEYBOARD = 1,
        DISPLAY_BUTTON = 2
    }

    public static class SystemConstants
    {
        public const int MAX_NUM_TAXES = 64;
        public const int MAX_NUM_SALES_ITEMIZER_TOTALS = 16;
    }

    public static class Utilities
    {
        public static int ConvertStringToInt(string s)
        {
            int v;
            return int.TryParse((s ?? string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public static decimal ConvertStringToDecimal(string s)
        {
            decimal v;
            return decimal.TryParse((s ?? string.Empty).Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out v) ? v : 0m;
        }
    }

    public static class EventUtil
    {
        /// <summary>
        /// Script (inquire) events always run; the others only where a script has them.
        /// </summary>
        public static bool MustProcess(EventTypes eventType)
        {
            return eventType == EventTypes.Sim;
        }
    }

    /// <summary>
    /// A value in a script: an integer, a decimal or a string.
    /// </summary>
    public class value_type
    {
        public value_type()
        {
            type = value_definition_type.void_;
            Str = string.Empty;
        }

        public value_type(int value)
        {
            type = value_definition_type.integer;
            Int = value;
        }

        public value_type(decimal value)
        {
            type = value_definition_type.decimal_;
            Dec = value;
        }

        public value_type(string value)
        {
            type = value_definition_type.alpha;
            Str = value ?? string.Empty;
        }

        /// <summary>A value holding an object reference (handed to scripts as it is).</summary>
        public value_type(object value)
        {
            type = value_definition_type.void_;
            Str = string.Empty;
            Obj = value;
        }

        public object Obj { get; set; }

        public static implicit operator value_type(int value)
        {
            return new value_type(value);
        }

        public static implicit operator value_type(decimal value)
        {
            return new value_type(value);
        }

        public static implicit operator value_type(string value)
        {
            return new value_type(value);
        }

        public value_definition_type type { get; set; }
        public int Int { get; set; }
        public decimal Dec { get; set; }
        public string Str { get; set; }

        public bool IsInteger
        {
            get { return type == value_definition_type.integer; }
        }

        public bool IsDecimal
        {
            get { return type == value_definition_type.decimal_; }
        }

        public bool IsString
        {
            get { return type == value_definition_type.alpha; }
        }

        public string IntAsText
        {
            get { return AsInt().ToString(CultureInfo.InvariantCulture); }
        }

        public string DecAsText
        {
            get { return AsDec().ToString(CultureInfo.InvariantCulture); }
        }

        public int AsInt()
        {
            return IsInteger ? Int : IsDecimal ? (int)Dec : Utilities.ConvertStringToInt(Str);
        }

        public decimal AsDec()
        {
            return IsDecimal ? Dec : IsInteger ? Int : Utilities.ConvertStringToDecimal(Str);
        }

        public override string ToString()
        {
            return IsString ? Str : IsDecimal ? DecAsText : IsInteger ? IntAsText : string.Empty;
        }
    }

    /// <summary>
    /// A script variable (or an element of an array variable).
    /// </summary>
    public class variable_instance_type
    {
        public string name { get; set; }
        public int element { get; set; }
        public value_definition_type type { get; set; }
    }

    public class io_format_type
    {
        public int field { get; set; }
        public int start { get; set; }
        public int length { get; set; }
        public int track { get; set; }
    }

    /// <summary>
    /// A word of a script line.
    /// </summary>
    public class SimToken
    {
        public SimToken(SimTokenType type)
            : this(string.Empty, type, 0)
        {
        }

        public SimToken(string text, SimTokenType type, int position)
        {
            Text = text ?? string.Empty;
            TokenType = type;
            Position = position;
        }

        public static SimToken WordFromText(string text)
        {
            return new SimToken(text, SimTokenType.SIM_TOKEN_IDENT, 0);
        }

        public string Text { get; private set; }
        public SimTokenType TokenType { get; private set; }
        public int Position { get; private set; }
        public bool IsSystemVariable { get; set; }

        public string LowerCaseText
        {
            get { return Text.ToLowerInvariant(); }
        }

        public bool is_valid_arg()
        {
            return TokenType != SimTokenType.EndOfLine && TokenType != SimTokenType.COMMA && TokenType != SimTokenType.RIGHT_PAREN;
        }
    }

    public class SimLineException : Exception
    {
        public SimLineException(SimLineExceptionType type, SimExecutionContext context)
            : this(type, context, null)
        {
        }

        public SimLineException(SimLineExceptionType type, SimExecutionContext context, string detail)
            : base(type + (context != null ? " line " + context.LineNumber : string.Empty) + (detail != null ? ": " + detail : string.Empty))
        {
            ExceptionType = type;
        }

        public SimLineExceptionType ExceptionType { get; private set; }
    }

    public class SimTokenException : Exception
    {
        public SimTokenException(SimTokenExceptionType type, SimExecutionContext context)
            : this(type, context, context != null ? context.Token : null)
        {
        }

        public SimTokenException(SimTokenExceptionType type, SimExecutionContext context, SimToken token)
            : base(type + (context != null ? " line " + context.LineNumber : string.Empty) + (token != null ? " '" + token.Text + "'" : string.Empty))
        {
            ExceptionType = type;
        }

        public SimTokenExceptionType ExceptionType { get; private set; }
    }

    public class SimExpectedEncounteredException : Exception
    {
        public SimExpectedEncounteredException(SimExecutionContext context, string expected, SimToken encountered)
            : base(expected + " / " + (encountered != null ? encountered.Text : string.Empty) + (context != null ? " line " + context.LineNumber : string.Empty))
        {
        }
    }

    public class SimGeneralException : Exception
    {
        public SimGeneralException(SimGeneralExceptionType type, string context)
            : base(type + " " + context)
        {
            ExceptionType = type;
            Context = context;
        }

        public SimGeneralExceptionType ExceptionType { get; private set; }
        public string Context { get; private set; }
    }

    /// <summary>
    /// The names of the commands, functions and system variables an application context has.
    /// </summary>
    public class SimExecutionMetadata
    {
        public SimExecutionMetadata()
        {
            Commands = new List<string>();
            Functions = new List<string>();
            SystemVariables = new List<string>();
        }

        public List<string> Commands { get; private set; }
        public List<string> Functions { get; private set; }
        public List<string> SystemVariables { get; private set; }
    }

    /// <summary>
    /// Tells which types of an assembly are commands, functions and system variables.
    /// </summary>
    public abstract class SimFeaturesRevealer
    {
        protected SimFeaturesRevealer()
        {
            Initialize();
        }

        protected abstract void Initialize();
        protected abstract bool IsCommand(Type type);
        protected abstract bool IsFunction(Type type);
        protected abstract bool IsSystemVariable(Type type);

        public SimExecutionMetadata Reveal(System.Reflection.Assembly assembly)
        {
            SimExecutionMetadata m = new SimExecutionMetadata();
            foreach (Type t in assembly.GetTypes())
            {
                if (IsCommand(t)) m.Commands.Add(t.Name.ToLowerInvariant());
                else if (IsFunction(t)) m.Functions.Add(t.Name.ToLowerInvariant());
                else if (IsSystemVariable(t)) m.SystemVariables.Add(t.Name.ToLowerInvariant());
            }
            return m;
        }
    }

    /// <summary>
    /// What the application gives the engine: its commands, functions and system variables, and its services.
    /// </summary>
    public interface SimApplicationContext
    {
        bool ExecuteCommand(SimEngine engine, string commandName);
        value_type ExecuteFunction(SimEngine engine, string functionName);
        value_type EvaluateSystemVariable(SimEngine engine, string name, int index);
        void SetSystemVariable(SimEngine engine, string name, int index, value_type value);
        bool CommandExists(string name);
        bool SystemVariableExists(string name);
        bool FunctionExists(string name);
        void Initialize(SimGlobal global);
        void ScriptComplete(bool isSuccess);
        void ShowException(string message, string callStack);
        bool PmsTxRxMessage(bool txOnly, string request, ref string response, SimEngine engine);
        SimExecutionMetadata GetExecutionMetadata();
        string MapRootPath();
        int GetCurrentLangId();
    }

    /// <summary>
    /// The engine's state shared with the commands while a script runs.
    /// </summary>
    public class SimGlobal
    {
        public SimGlobal()
        {
            DecimalChar = '.';
            FileIoSeparator = ',';
            MaxKybdMacroKeys = 256;
            PmsRxBuffer = new StringBuilder();
            PmsTxBuffer = new StringBuilder();
            PmsPromptLine = string.Empty;
            CurrentCultureInfo = CultureInfo.CurrentCulture;
        }

        public CultureInfo CurrentCultureInfo { get; set; }
        public int NumDecimalPlaces { get; set; }
        public char DecimalChar { get; set; }
        public char FileIoSeparator { get; set; }
        public int FileIoNumOpenFiles { get; set; }
        public int MaxKybdMacroKeys { get; set; }
        public bool ExitEvent { get; set; }
        public IslReturnType ReturnCode { get; set; }
        public int SystemStatus { get; set; }
        public EventTypes EventType { get; set; }
        public EventMonitorArgs EventMonitorArgs { get; set; }
        public bool InputStatus { get; set; }
        public bool MagStatus { get; set; }
        public bool AllowTimeouts { get; set; }
        public bool StrictArgs { get; set; }
        public bool ContinueOnCancel { get; set; }
        public decimal EmonAmt { get; set; }
        public int InterfaceID { get; set; }
        public bool FakePms { get; set; }
        public MsgFormatEnum MsgFormat { get; set; }
        public StringBuilder PmsTxBuffer { get; set; }
        public StringBuilder PmsRxBuffer { get; set; }
        public bool PmsRxBufferPending { get; set; }
        public bool PmsTxIsRetransmit { get; set; }
        public bool PmsDoTxRxMessage { get; set; }
        public string PmsPromptLine { get; set; }
        public int PmsSequenceNumber { get; set; }
    }

    /// <summary>
    /// A key a script loads or reads: its type and number, or a command with its values (i=..., n=...).
    /// </summary>
    public class SimKey
    {
        public SimKey()
        {
        }

        public SimKey(int keyType, int keyNumber)
        {
            KeyType = keyType;
            KeyNumber = keyNumber;
        }

        public int KeyType { get; set; }
        public int KeyNumber { get; set; }
        public string Command { get; set; }

        /// <summary>
        /// The value of "name=value" in the command, empty where none.
        /// </summary>
        public string GetValue(string name)
        {
            foreach (string part in (Command ?? string.Empty).Split(new[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && string.Equals(part.Substring(0, eq), name, StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(eq + 1);
                }
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// A file a script opens on this workstation.
    /// </summary>
    public class SimFile
    {
        private readonly string mPath;
        private readonly FileMode mMode;
        private FileStream mStream;

        public SimFile(string path, FileMode mode, FileAccess access, bool local, bool unicode)
        {
            mPath = path;
            mMode = mode;
            Access = access;
            LocalFlag = local;
            UnicodeFlag = unicode;
        }

        public FileAccess Access { get; private set; }
        public bool LocalFlag { get; set; }
        public bool UnicodeFlag { get; private set; }

        public bool FOpen()
        {
            try
            {
                mStream = new FileStream(mPath, mMode, Access, FileShare.ReadWrite);
                return true;
            }
            catch (Exception ex)
            {
                if (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
                {
                    return false;
                }
                throw;
            }
        }

        public void FClose()
        {
            if (mStream != null)
            {
                mStream.Dispose();
                mStream = null;
            }
        }

        public bool FEof()
        {
            return mStream == null || mStream.Position >= mStream.Length;
        }

        public int FTell()
        {
            return mStream != null ? (int)mStream.Position : 0;
        }

        public void FSeek(int position)
        {
            if (mStream != null)
            {
                mStream.Seek(position, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Reads a line (to and with its line feed); the bytes read.
        /// </summary>
        public int FRead(out byte[] line)
        {
            List<byte> bytes = new List<byte>();
            int b;
            while (mStream != null && (b = mStream.ReadByte()) >= 0)
            {
                bytes.Add((byte)b);
                if (b == '\n')
                {
                    break;
                }
            }
            line = bytes.ToArray();
            return line.Length;
        }

        public int FReadBuffer(out byte[] buffer, int count)
        {
            buffer = new byte[Math.Max(count, 0)];
            int n = mStream != null ? mStream.Read(buffer, 0, buffer.Length) : 0;
            Array.Resize(ref buffer, n);
            return n;
        }

        public int FWrite(byte[] data, int count)
        {
            if (mStream == null || data == null)
            {
                return 0;
            }
            int n = Math.Min(count, data.Length);
            mStream.Write(data, 0, n);
            mStream.Flush();
            return n;
        }
    }

    /// <summary>
    /// Where the engine is in a script line, with the script's variables: commands read their arguments through it.
    /// </summary>
    public class SimExecutionContext
    {
        private readonly SimEngine mEngine;
        private List<SimToken> mTokens = new List<SimToken>();
        private int mIndex;
        private readonly Dictionary<string, value_type> mVariables = new Dictionary<string, value_type>(StringComparer.OrdinalIgnoreCase);
        private io_format_type mIoFormat = new io_format_type();

        public SimExecutionContext(SimEngine engine)
        {
            mEngine = engine;
            InGlobalContext = true;
        }

        public bool InGlobalContext { get; set; }
        public int LineNumber { get; private set; }
        public bool LineDone { get; private set; }

        public SimGlobal Global
        {
            get { return mEngine.Global; }
        }

        public SimToken Token
        {
            get { return mIndex < mTokens.Count ? mTokens[mIndex] : new SimToken(SimTokenType.EndOfLine); }
        }

        public bool AtEOL
        {
            get { return mIndex >= mTokens.Count; }
        }

        /// <summary>
        /// Where the engine is in the line (set it back to re-read from there).
        /// </summary>
        public int CurrentTokenPosition
        {
            get { return mIndex; }
            set { mIndex = Math.Max(0, Math.Min(value, mTokens.Count)); }
        }

        internal void SetLine(string line, int lineNumber)
        {
            mTokens = Tokenize(line);
            mIndex = 0;
            LineNumber = lineNumber;
            LineDone = false;
        }

        internal void ClearVariables()
        {
            mVariables.Clear();
        }

        public void NextToken()
        {
            if (mIndex < mTokens.Count)
            {
                mIndex++;
            }
        }

        public void NextLine()
        {
            LineDone = true;
            mIndex = mTokens.Count;
        }

        public bool StringAndTokenCompare(string text, SimToken token)
        {
            return token != null && string.Equals(text, token.Text, StringComparison.OrdinalIgnoreCase);
        }

        public void VerifyCurrentTokenType(SimTokenType type)
        {
            VerifyCurrentTokenType(type, null);
        }

        public void VerifyCurrentTokenType(SimTokenType type, string message)
        {
            if (Token.TokenType != type)
            {
                throw new SimExpectedEncounteredException(this, message ?? type.ToString(), Token);
            }
        }

        public void CheckSystemVariable(string name, int index, bool isArray)
        {
            if (isArray && index < 1)
            {
                throw new SimTokenException(SimTokenExceptionType.Invalid_System_Var_Access, this, SimToken.WordFromText(name));
            }
        }

        // ---- reading arguments

        private bool SkipComma()
        {
            if (Token.TokenType == SimTokenType.COMMA)
            {
                NextToken();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the next argument as a number; false when there was none.
        /// </summary>
        public bool get_next_number(ref value_type value, get_value_option_type option)
        {
            SkipComma();
            if (AtEOL || !Token.is_valid_arg())
            {
                if (option == get_value_option_type.GET_VALUE_REQUIRED)
                {
                    throw new SimTokenException(SimTokenExceptionType.NEED_ONE_PARM, this);
                }
                value = new value_type(0);
                return false;
            }
            value = new value_type(evaluate_expression().AsInt());
            return true;
        }

        public bool get_next_number(ref int value, get_value_option_type option)
        {
            value_type v = new value_type();
            bool read = get_next_number(ref v, option);
            value = v.AsInt();
            return read;
        }

        public void get_next_string(ref string value, get_value_option_type option)
        {
            value_type v = new value_type();
            get_next_string(ref v, option);
            value = v.Str;
        }

        public void get_next_string(ref value_type value, get_value_option_type option)
        {
            SkipComma();
            value = AtEOL ? new value_type(string.Empty) : new value_type(evaluate_expression().ToString());
        }

        /// <summary>
        /// Reads the next argument as a variable; false when there was none.
        /// </summary>
        public bool get_next_lvalue(ref variable_instance_type variable, get_value_option_type option)
        {
            SkipComma();
            if (AtEOL && option != get_value_option_type.GET_VALUE_REQUIRED)
            {
                return false;
            }
            if (Token.TokenType != SimTokenType.SIM_TOKEN_IDENT)
            {
                throw new SimTokenException(SimTokenExceptionType.BAD_PARM, this);
            }
            variable = new variable_instance_type { name = Token.Text, type = Variable(Token.Text).type };
            NextToken();
            if (Token.TokenType == SimTokenType.LEFT_PAREN)
            {
                NextToken();
                variable.element = evaluate_integer_expression();
                NextToken();
            }
            return true;
        }

        public void get_next_lstring(ref variable_instance_type variable, get_value_option_type option)
        {
            get_next_lvalue(ref variable, option);
        }

        public void get_next_list(ref variable_instance_type variable, get_value_option_type option)
        {
            get_next_lvalue(ref variable, option);
        }

        public void verify_list_size(int count, variable_instance_type list)
        {
            if (count < 0)
            {
                throw new SimLineException(SimLineExceptionType.ArgBounds, this);
            }
        }

        /// <summary>
        /// The variable the next argument names.
        /// </summary>
        public variable_instance_type get_object_instance(bool required)
        {
            variable_instance_type v = new variable_instance_type();
            get_next_lvalue(ref v, required ? get_value_option_type.GET_VALUE_REQUIRED : get_value_option_type.GET_VALUE_OPTIONAL);
            return v;
        }

        // ---- variables

        private value_type Variable(string name)
        {
            value_type v;
            return mVariables.TryGetValue(name, out v) ? v : new value_type();
        }

        private static string Key(variable_instance_type variable)
        {
            return variable.element > 0 ? variable.name + "(" + variable.element + ")" : variable.name;
        }

        internal void Declare(string name, value_definition_type type)
        {
            mVariables[name] = type == value_definition_type.alpha ? new value_type(string.Empty) : type == value_definition_type.decimal_ ? new value_type(0m) : new value_type(0);
        }

        public void assign_value_to_variable(variable_instance_type variable, value_type value)
        {
            if (variable == null || variable.name == null)
            {
                return;
            }
            value_type declared = Variable(variable.name);
            value_type stored = declared.IsString ? new value_type(value.ToString()) : declared.IsDecimal ? new value_type(value.AsDec()) : declared.IsInteger ? new value_type(value.AsInt()) : value;
            mVariables[Key(variable)] = stored;
        }

        public value_type assign_variable_to_value(variable_instance_type variable)
        {
            return variable == null || variable.name == null ? new value_type() : Variable(Key(variable));
        }

        public void convert_value_to_integer(value_type value)
        {
            int i = value.AsInt();
            value.type = value_definition_type.integer;
            value.Int = i;
        }

        public void convert_value_to_string(value_type value)
        {
            string s = value.ToString();
            value.type = value_definition_type.alpha;
            value.Str = s;
        }

        // The format is not applied: src's only caller (ListDisplay printing) passes none and no justification, and the
        // samples use no format specifier.
        public string format_value(value_type value, io_format_type format, bool rightJustify)
        {
            return value != null ? value.ToString() : string.Empty;
        }

        public SimKey assign_value_to_keys(value_type value)
        {
            string s = value != null ? value.ToString() : string.Empty;
            string[] parts = s.Split(':');
            return parts.Length == 2 ? new SimKey(Utilities.ConvertStringToInt(parts[0]), Utilities.ConvertStringToInt(parts[1])) : new SimKey { Command = s };
        }

        public value_type assign_keys_to_value(SimKey key)
        {
            return new value_type(key == null ? string.Empty : key.Command ?? key.KeyType + ":" + key.KeyNumber);
        }

        public io_format_type ClearIoFormat(bool all)
        {
            mIoFormat = new io_format_type();
            return mIoFormat;
        }

        // Gives the cleared format: src shows only what a format holds (a mag card track, field, start, length), not how a
        // script writes it, the samples write none, and the tokenizer reads no format specifier.
        public io_format_type parse_io_format(SimToken token, bool input)
        {
            return mIoFormat;
        }

        /// <summary>
        /// The key a character of a keyboard macro stands for.
        /// </summary>
        public SimKey isl_ascii_to_macro(char c)
        {
            return new SimKey { Command = c.ToString() };
        }

        /// <summary>
        /// Splits a line read from a file on the separator and assigns the parts to the variables that follow.
        /// </summary>
        public void isl_split_line(string line, char separator, bool trim)
        {
            string[] parts = (line ?? string.Empty).TrimEnd('\r', '\n').Split(separator);
            int i = 0;
            while (!AtEOL)
            {
                variable_instance_type v = new variable_instance_type();
                get_next_lvalue(ref v, get_value_option_type.GET_VALUE_OPTIONAL);
                assign_value_to_variable(v, new value_type(i < parts.Length ? (trim ? parts[i].Trim() : parts[i]) : string.Empty));
                i++;
            }
        }

        /// <summary>
        /// The rest of the line's expressions, concatenated (at most maxLength characters).
        /// </summary>
        public string format_line(int maxLength, char separator, bool addSeparator, bool rightJustify)
        {
            StringBuilder sb = new StringBuilder();
            while (!AtEOL)
            {
                SkipComma();
                if (AtEOL)
                {
                    break;
                }
                if (sb.Length > 0 && addSeparator && separator != '\0')
                {
                    sb.Append(separator);
                }
                sb.Append(evaluate_expression().ToString());
            }
            return sb.Length > maxLength ? sb.ToString(0, maxLength) : sb.ToString();
        }

        // ---- expressions

        public int evaluate_integer_expression()
        {
            return evaluate_expression().AsInt();
        }

        /// <summary>
        /// Evaluates from the current token: terms joined by + - * / and comparisons (= &lt;&gt; &lt; &gt; &lt;= &gt;=, and, or).
        /// </summary>
        public value_type evaluate_expression()
        {
            return Or();
        }

        private value_type Or()
        {
            value_type left = And();
            while (StringAndTokenCompare("or", Token))
            {
                NextToken();
                value_type right = And();
                left = new value_type(left.AsInt() != 0 || right.AsInt() != 0 ? 1 : 0);
            }
            return left;
        }

        private value_type And()
        {
            value_type left = Compare();
            while (StringAndTokenCompare("and", Token))
            {
                NextToken();
                value_type right = Compare();
                left = new value_type(left.AsInt() != 0 && right.AsInt() != 0 ? 1 : 0);
            }
            return left;
        }

        private value_type Compare()
        {
            value_type left = Sum();
            string op = Token.TokenType == SimTokenType.PrimitiveOperator ? Token.Text : null;
            if (op == "=" || op == "<>" || op == "<" || op == ">" || op == "<=" || op == ">=")
            {
                NextToken();
                value_type right = Sum();
                int c = left.IsString || right.IsString ? string.Compare(left.ToString(), right.ToString(), StringComparison.Ordinal) : left.AsDec().CompareTo(right.AsDec());
                bool r = op == "=" ? c == 0 : op == "<>" ? c != 0 : op == "<" ? c < 0 : op == ">" ? c > 0 : op == "<=" ? c <= 0 : c >= 0;
                return new value_type(r ? 1 : 0);
            }
            return left;
        }

        private value_type Sum()
        {
            value_type left = Product();
            while (Token.TokenType == SimTokenType.BINARY_PLUS || (Token.TokenType == SimTokenType.PrimitiveOperator && Token.Text == "-"))
            {
                bool plus = Token.TokenType == SimTokenType.BINARY_PLUS;
                NextToken();
                value_type right = Product();
                if (plus && (left.IsString || right.IsString))
                {
                    left = new value_type(left.ToString() + right.ToString());
                }
                else if (left.IsDecimal || right.IsDecimal)
                {
                    left = new value_type(plus ? left.AsDec() + right.AsDec() : left.AsDec() - right.AsDec());
                }
                else
                {
                    left = new value_type(plus ? left.AsInt() + right.AsInt() : left.AsInt() - right.AsInt());
                }
            }
            return left;
        }

        private value_type Product()
        {
            value_type left = Primary();
            while (Token.TokenType == SimTokenType.PrimitiveOperator && (Token.Text == "*" || Token.Text == "/"))
            {
                bool times = Token.Text == "*";
                NextToken();
                value_type right = Primary();
                if (left.IsDecimal || right.IsDecimal || !times)
                {
                    decimal d = right.AsDec();
                    left = times ? new value_type(left.AsDec() * d) : d == 0 ? new value_type(0) : (left.IsDecimal || right.IsDecimal ? new value_type(left.AsDec() / d) : new value_type(left.AsInt() / right.AsInt()));
                }
                else
                {
                    left = new value_type(left.AsInt() * right.AsInt());
                }
            }
            return left;
        }

        private value_type Primary()
        {
            SimToken t = Token;
            switch (t.TokenType)
            {
                case SimTokenType.LiteralString:
                    NextToken();
                    return new value_type(t.Text);
                case SimTokenType.SIM_TOKEN_NUMBER:
                    NextToken();
                    return t.Text.Contains('.') ? new value_type(Utilities.ConvertStringToDecimal(t.Text)) : new value_type(Utilities.ConvertStringToInt(t.Text));
                case SimTokenType.LEFT_PAREN:
                    {
                        NextToken();
                        value_type v = evaluate_expression();
                        NextToken();
                        return v;
                    }
                case SimTokenType.PrimitiveOperator:
                    if (t.Text == "-")
                    {
                        NextToken();
                        value_type v = Primary();
                        return v.IsDecimal ? new value_type(-v.Dec) : new value_type(-v.AsInt());
                    }
                    break;
                case SimTokenType.SIM_TOKEN_IDENT:
                    return Identifier();
            }
            throw new SimTokenException(SimTokenExceptionType.INVALID_SYNTAX, this, t);
        }

        private value_type Identifier()
        {
            SimToken t = Token;
            SimApplicationContext app = mEngine.Application;
            if (t.Text.StartsWith("@", StringComparison.Ordinal) && app != null)
            {
                NextToken();
                int index = 0;
                if (Token.TokenType == SimTokenType.LEFT_PAREN)
                {
                    NextToken();
                    index = evaluate_integer_expression();
                    NextToken();
                }
                value_type v = app.EvaluateSystemVariable(mEngine, t.Text.Substring(1), index);
                if (v == null)
                {
                    throw new SimTokenException(SimTokenExceptionType.UNRECOGNIZED_NAME, this, t);
                }
                return v;
            }
            if (app != null && app.FunctionExists(t.Text))
            {
                NextToken();
                if (Token.TokenType == SimTokenType.LEFT_PAREN)
                {
                    NextToken();
                }
                return app.ExecuteFunction(mEngine, t.Text) ?? new value_type();
            }
            if (string.Equals(t.Text, "key", StringComparison.OrdinalIgnoreCase) && mIndex + 1 < mTokens.Count && mTokens[mIndex + 1].TokenType == SimTokenType.LEFT_PAREN)
            {
                // key(type, number): a key value, in the form assign_value_to_keys reads back.
                NextToken();
                NextToken();
                int keyType = evaluate_integer_expression();
                SkipComma();
                int keyNumber = evaluate_integer_expression();
                NextToken();
                return assign_keys_to_value(new SimKey(keyType, keyNumber));
            }
            NextToken();
            int element = 0;
            if (Token.TokenType == SimTokenType.LEFT_PAREN)
            {
                NextToken();
                element = evaluate_integer_expression();
                NextToken();
            }
            return Variable(element > 0 ? t.Text + "(" + element + ")" : t.Text);
        }

        private static List<SimToken> Tokenize(string line)
        {
            List<SimToken> tokens = new List<SimToken>();
            int i = 0;
            while (i < line.Length)
            {
                char c = line[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
                {
                    break;
                }
                int start = i;
                if (c == '"')
                {
                    int end = line.IndexOf('"', i + 1);
                    end = end < 0 ? line.Length : end;
                    tokens.Add(new SimToken(line.Substring(i + 1, end - i - 1), SimTokenType.LiteralString, start));
                    i = end + 1;
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < line.Length && char.IsDigit(line[i + 1])))
                {
                    while (i < line.Length && (char.IsDigit(line[i]) || line[i] == '.'))
                    {
                        i++;
                    }
                    tokens.Add(new SimToken(line.Substring(start, i - start), SimTokenType.SIM_TOKEN_NUMBER, start));
                }
                else if (char.IsLetter(c) || c == '_' || c == '@')
                {
                    i++;
                    while (i < line.Length && (char.IsLetterOrDigit(line[i]) || line[i] == '_'))
                    {
                        i++;
                    }
                    SimToken t = new SimToken(line.Substring(start, i - start), SimTokenType.SIM_TOKEN_IDENT, start);
                    t.IsSystemVariable = c == '@';
                    tokens.Add(t);
                }
                else if (c == ',')
                {
                    tokens.Add(new SimToken(",", SimTokenType.COMMA, i++));
                }
                else if (c == ';')
                {
                    tokens.Add(new SimToken(";", SimTokenType.semicolon, i++));
                }
                else if (c == '(')
                {
                    tokens.Add(new SimToken("(", SimTokenType.LEFT_PAREN, i++));
                }
                else if (c == ')')
                {
                    tokens.Add(new SimToken(")", SimTokenType.RIGHT_PAREN, i++));
                }
                else if (c == '+')
                {
                    tokens.Add(new SimToken("+", SimTokenType.BINARY_PLUS, i++));
                }
                else if (c == ':')
                {
                    tokens.Add(new SimToken(":", SimTokenType.SIM_TOKEN_DELIM, i++));
                }
                else
                {
                    string two = i + 1 < line.Length ? line.Substring(i, 2) : string.Empty;
                    if (two == "<>" || two == "<=" || two == ">=")
                    {
                        tokens.Add(new SimToken(two, SimTokenType.PrimitiveOperator, i));
                        i += 2;
                    }
                    else
                    {
                        tokens.Add(new SimToken(c.ToString(), SimTokenType.PrimitiveOperator, i++));
                    }
                }
            }
            return tokens;
        }
    }

    /// <summary>
    /// The script engine: keeps the scripts of an application and runs their events. A script has global
    /// declarations (var name : type) and events (event inq : 1 ... endevent, or event &lt;name&gt;); an event's
    /// lines are declarations, assignments (name = expression), if / elseif / else / endif, while / endwhile,
    /// for name = a to b / endfor, exitcontinue / exitcancel, and commands run by the application context.
    /// </summary>
    public class SimEngine
    {
        private readonly List<KeyValuePair<string, string[]>> mScripts = new List<KeyValuePair<string, string[]>>();
        private string[] mMain;
        private string mName;

        public SimEngine()
        {
            Global = new SimGlobal();
            EC = new SimExecutionContext(this);
        }

        public SimExecutionContext EC { get; private set; }
        public SimGlobal Global { get; private set; }
        public SimApplicationContext Application { get; private set; }

        public bool HasScripts
        {
            get { return mMain != null; }
        }

        public void AddScript(string name, string text, bool main)
        {
            string[] lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            mScripts.Add(new KeyValuePair<string, string[]>(name, lines));
            if (main || mMain == null)
            {
                mMain = lines;
            }
        }

        public void Init(SimApplicationContext application, string name)
        {
            Application = application;
            mName = name;
            if (application != null)
            {
                application.Initialize(Global);
            }
            RunGlobals();
        }

        public SimExecutionMetadata GetExecutionMetadata()
        {
            return Application != null ? Application.GetExecutionMetadata() : new SimExecutionMetadata();
        }

        public value_type GetSystemVariable(string name, int index = 0)
        {
            return Application != null ? Application.EvaluateSystemVariable(this, name, index) : null;
        }

        public value_type GetSystemVariable(variable_instance_type variable)
        {
            return variable == null ? null : GetSystemVariable((variable.name ?? string.Empty).TrimStart('@'), variable.element);
        }

        private void RunGlobals()
        {
            if (mMain == null)
            {
                return;
            }
            EC.InGlobalContext = true;
            for (int i = 0; i < mMain.Length; i++)
            {
                string first = FirstWord(mMain[i]);
                if (first == "event")
                {
                    i = FindEnd(mMain, i, "event", "endevent");
                    continue;
                }
                if (first == "var")
                {
                    EC.SetLine(mMain[i], i + 1);
                    Declare();
                }
            }
        }

        /// <summary>
        /// Runs the event; false when the script cancelled the operation (exitcancel) or failed.
        /// </summary>
        public bool RunEvent(EventTypes eventType, string eventName, EventMonitorArgs args)
        {
            if (mMain == null)
            {
                return true;
            }
            int start = FindEvent(eventType, eventName);
            if (start < 0)
            {
                return true;
            }
            // Each run starts from the application's fresh state (no keyboard macro, window or check information of the last run).
            if (Application != null)
            {
                Application.Initialize(Global);
            }
            Global.EventType = eventType;
            Global.EventMonitorArgs = args;
            Global.ExitEvent = false;
            Global.ReturnCode = IslReturnType.Handled;
            EC.InGlobalContext = false;
            bool success = true;
            try
            {
                int end = FindEnd(mMain, start, "event", "endevent");
                success = Run(start + 1, end);
            }
            catch (Exception ex)
            {
                if (!(ex is SimLineException || ex is SimTokenException || ex is SimExpectedEncounteredException || ex is SimGeneralException))
                {
                    throw;
                }
                success = false;
                if (Application != null)
                {
                    Application.ShowException(ex.Message, mName + " line " + EC.LineNumber);
                }
            }
            finally
            {
                EC.InGlobalContext = true;
                if (Application != null)
                {
                    Application.ScriptComplete(success);
                }
            }
            return success;
        }

        private int FindEvent(EventTypes eventType, string eventName)
        {
            for (int i = 0; i < mMain.Length; i++)
            {
                EC.SetLine(mMain[i], i + 1);
                if (!EC.StringAndTokenCompare("event", EC.Token))
                {
                    continue;
                }
                EC.NextToken();
                string kind = EC.Token.LowerCaseText;
                EC.NextToken();
                if (EC.Token.TokenType == SimTokenType.SIM_TOKEN_DELIM)
                {
                    EC.NextToken();
                }
                string number = EC.Token.Text;
                // A SIM event is an inquire key (inq N) or an event raised by its name (event OpsBeginCheckEvent).
                if (eventType == EventTypes.Sim ? (kind == "inq" && number == eventName) || string.Equals(kind, eventName, StringComparison.OrdinalIgnoreCase) : string.Equals(kind, eventName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static string FirstWord(string line)
        {
            string t = (line ?? string.Empty).TrimStart();
            int i = 0;
            while (i < t.Length && (char.IsLetterOrDigit(t[i]) || t[i] == '_' || t[i] == '@'))
            {
                i++;
            }
            return t.Substring(0, i).ToLowerInvariant();
        }

        private static int FindEnd(string[] lines, int start, string open, string close)
        {
            int depth = 0;
            for (int i = start; i < lines.Length; i++)
            {
                string w = FirstWord(lines[i]);
                if (w == open)
                {
                    depth++;
                }
                else if (w == close && --depth == 0)
                {
                    return i;
                }
            }
            return lines.Length;
        }

        private void Declare()
        {
            EC.NextToken();
            while (!EC.AtEOL)
            {
                string name = EC.Token.Text;
                EC.NextToken();
                value_definition_type type = value_definition_type.integer;
                if (EC.Token.TokenType == SimTokenType.SIM_TOKEN_DELIM)
                {
                    EC.NextToken();
                    string t = EC.Token.LowerCaseText;
                    type = t.StartsWith("a", StringComparison.Ordinal) ? value_definition_type.alpha : t.StartsWith("$", StringComparison.Ordinal) || t.StartsWith("dec", StringComparison.Ordinal) ? value_definition_type.decimal_ : value_definition_type.integer;
                    while (!EC.AtEOL && EC.Token.TokenType != SimTokenType.COMMA)
                    {
                        EC.NextToken();
                    }
                }
                EC.Declare(name, type);
                if (EC.Token.TokenType == SimTokenType.COMMA)
                {
                    EC.NextToken();
                }
            }
        }

        /// <summary>
        /// Runs lines [from, to); false when the event was cancelled.
        /// </summary>
        private bool Run(int from, int to)
        {
            for (int i = from; i < to && !Global.ExitEvent; i++)
            {
                EC.SetLine(mMain[i], i + 1);
                if (EC.AtEOL)
                {
                    continue;
                }
                string w = EC.Token.LowerCaseText;
                switch (w)
                {
                    case "var":
                        Declare();
                        break;
                    case "exitcontinue":
                        Global.ExitEvent = true;
                        return true;
                    case "exitcancel":
                        Global.ExitEvent = true;
                        return false;
                    case "if":
                        {
                            int end = FindEnd(mMain, i, "if", "endif");
                            if (!RunIf(i, end))
                            {
                                return false;
                            }
                            i = end;
                            break;
                        }
                    case "while":
                        {
                            int end = FindEnd(mMain, i, "while", "endwhile");
                            while (!Global.ExitEvent && Condition(i))
                            {
                                if (!Run(i + 1, end))
                                {
                                    return false;
                                }
                            }
                            i = end;
                            break;
                        }
                    case "for":
                        {
                            int end = FindEnd(mMain, i, "for", "endfor");
                            EC.NextToken();
                            variable_instance_type v = new variable_instance_type { name = EC.Token.Text };
                            EC.NextToken();
                            EC.NextToken();
                            int a = EC.evaluate_integer_expression();
                            EC.NextToken();
                            int b = EC.evaluate_integer_expression();
                            for (int n = a; n <= b && !Global.ExitEvent; n++)
                            {
                                EC.assign_value_to_variable(v, new value_type(n));
                                if (!Run(i + 1, end))
                                {
                                    return false;
                                }
                            }
                            i = end;
                            break;
                        }
                    default:
                        Statement();
                        break;
                }
            }
            return true;
        }

        private bool Condition(int line)
        {
            EC.SetLine(mMain[line], line + 1);
            EC.NextToken();
            return EC.evaluate_expression().AsInt() != 0;
        }

        private bool RunIf(int start, int end)
        {
            int depth = 0;
            int branchStart = start;
            bool taken = false;
            bool active = Condition(start);
            for (int i = start + 1; i <= end; i++)
            {
                string w = FirstWord(mMain[i]);
                if (w == "if")
                {
                    depth++;
                }
                else if (w == "endif" && depth > 0)
                {
                    depth--;
                }
                else if (depth == 0 && (w == "elseif" || w == "else" || i == end))
                {
                    if (active && !taken)
                    {
                        taken = true;
                        if (!Run(branchStart + 1, i))
                        {
                            return false;
                        }
                    }
                    branchStart = i;
                    active = w == "else" || (w == "elseif" && Condition(i));
                }
            }
            return true;
        }

        private void Statement()
        {
            SimToken first = EC.Token;
            if (Application != null && Application.CommandExists(first.Text))
            {
                Application.ExecuteCommand(this, first.Text);
                return;
            }
            EC.NextToken();
            variable_instance_type v = new variable_instance_type { name = first.Text };
            if (EC.Token.TokenType == SimTokenType.LEFT_PAREN)
            {
                EC.NextToken();
                v.element = EC.evaluate_integer_expression();
                EC.NextToken();
            }
            if (EC.Token.Text != "=")
            {
                throw new SimTokenException(SimTokenExceptionType.UNRECOGNIZED_NAME, EC, first);
            }
            EC.NextToken();
            value_type value = EC.evaluate_expression();
            if (first.IsSystemVariable && Application != null)
            {
                Application.SetSystemVariable(this, first.Text.Substring(1), v.element, value);
            }
            else
            {
                EC.assign_value_to_variable(v, value);
            }
        }
    }

    /// <summary>
    /// Base of the commands, functions and system variables: the engine running them and its shared state.
    /// </summary>
    public class SimBaseEnvironment
    {
        public SimEngine Engine { get; set; }

        public SimExecutionContext EC
        {
            get { return Engine != null ? Engine.EC : null; }
        }

        public SimGlobal Global
        {
            get { return Engine != null ? Engine.Global : null; }
        }
    }
}
