/*
 * Carries one Ops command with its numeric, text and navigation parameters, plus per-property read
 * and write counters, and converts it to and from log and command-file strings. Setting Command
 * runs InitializeState, which looks up in two static tables the fields allowed for that command
 * and whether it is internal. The static constructor fills those tables once by reflection over
 * OpsCommandType attributes, and only when the UseGuardedOpsCommands setting is true. The Number,
 * Index and Arguments getters then call CheckFieldAccess, which shows a message box when an
 * unlisted field is read while ErrorCheckingEnabled is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Elmetor.LES.EGateway;
using Elmetor.Portability;

namespace Elmetor.Ops
{
    public class OpsCommand
    {
        private string _Text = "";
        private string _Arguments = "";
        private string _NextPanel = "";

        string _actLogString;

        /// <summary>
        /// Each property increments its own read or write counter on every get or set; the counters
        /// are excluded from XML serialization and change only through the properties.
        /// </summary>
        [XmlIgnore]
        public int CommandWrittenCount { get; private set; }
        [XmlIgnore]
        public int CommandReadCount { get; private set; }

        [XmlIgnore]
        public int NumberWrittenCount { get; private set; }
        [XmlIgnore]
        public int NumberReadCount { get; private set; }

        [XmlIgnore]
        public int IndexWrittenCount { get; private set; }
        [XmlIgnore]
        public int IndexReadCount { get; private set; }

        [XmlIgnore]
        public int TextWrittenCount { get; private set; }
        [XmlIgnore]
        public int TextReadCount { get; private set; }

        [XmlIgnore]
        public int ArgumentsWrittenCount { get; private set; }
        [XmlIgnore]
        public int ArgumentsReadCount { get; private set; }

        [XmlIgnore]
        public int NextPageWrittenCount { get; private set; }
        [XmlIgnore]
        public int NextPageReadCount { get; private set; }

        [XmlIgnore]
        public int NextPanelWrittenCount { get; private set; }
        [XmlIgnore]
        public int NextPanelReadCount { get; private set; }

        [XmlIgnore]
        public int SenderWrittenCount { get; private set; }
        [XmlIgnore]
        public int SenderReadCount { get; private set; }

        [XmlIgnore]
        public int DataWrittenCount { get; private set; }
        [XmlIgnore]
        public int DataReadCount { get; private set; }

        [XmlIgnore]
        public int PopupPageWrittenCount { get; private set; }
        [XmlIgnore]
        public int PopupPageReadCount { get; private set; }


        /// <summary>
        /// Must be true, along with the static guard setting, before CheckFieldAccess warns about
        /// any field.
        /// </summary>
        internal bool ErrorCheckingEnabled { get; set; }

        #region Command metadata

        private OpsCommandType _Command;

        private long _Number;
        private long _Index;
        private int _NextPage;
        private object _Sender;
        private object _Data;
        private bool _AlwaysDisplayNextPagePanel;

        private int _PopupPage;

        private bool _IsInternal;


			/// <summary>
			/// Null until InitializeState runs, for example after the parameterless constructor
			/// until Command is set.
			/// </summary>
			private Elmetor.Portability.UniqueSet<OpsCommandField> _MyFields;

			/// <summary>
			/// Filled only by the static constructor: maps each command to the fields its usage
			/// attributes declare; commands with no usage attributes have no entry.
			/// </summary>
			private static Dictionary<OpsCommandType, UniqueSet<OpsCommandField>> _ValidFieldMap = new Dictionary<OpsCommandType, UniqueSet<OpsCommandField>>();
		    /// <summary>
		    /// Commands whose attribute category is below zero; these skip field checks.
		    /// </summary>
		    private static UniqueSet<OpsCommandType> _InternalCommandType = new UniqueSet<OpsCommandType>();

		    private static bool _UseGuardedOpsCommands;

        public OpsCommandType Command
        {
            get
            {
                CommandReadCount++;
                return _Command;
            }
            set
            {
                CommandWrittenCount++;
                _Command = value;
                // Refreshes the allowed field set and the internal flag so they follow the new
                // command.
                InitializeState();
            }
        }

        public long Number
        {
            get
            {
                NumberReadCount++;
                // Only the Number, Index and Arguments getters are checked; their setters are not.
                CheckFieldAccess(OpsCommandField.Number);
                return _Number;
            }
            set
            {
                NumberWrittenCount++;
                _Number = value;
            }
        }

        public long Index
        {
            get
            {
                IndexReadCount++;
                CheckFieldAccess(OpsCommandField.Index);
                return _Index;
            }
            set
            {
                IndexWrittenCount++;
                _Index = value;
            }
        }

        public string Text
        {
            get
            {
                TextReadCount++;
                return _Text;
            }
            set
            {
                TextWrittenCount++;
                _Text = value;
            }
        }

        public string Arguments
        {
            get
            {
                ArgumentsReadCount++;
                CheckFieldAccess(OpsCommandField.Arguments);
                return _Arguments;
            }
            set
            {
                ArgumentsWrittenCount++;
                _Arguments = value;
            }
        }


        public int NextPage
        {
            get
            {
                NextPageReadCount++;
                return _NextPage;
            }
            set
            {
                NextPageWrittenCount++;
                _NextPage = value;
            }
        }

        public string NextPanel
        {
            get
            {
                NextPanelReadCount++;
                return _NextPanel;
            }
            set
            {
                NextPanelWrittenCount++;
                _NextPanel = value;
            }
        }

        /// <summary>
        /// Has no counters, unlike the other properties.
        /// </summary>
        public bool AlwaysDisplayNextPagePanel
        {
            get
            {
                return _AlwaysDisplayNextPagePanel;
            }
            set
            {
                _AlwaysDisplayNextPagePanel = value;
            }
        }

        /// <summary>
        /// Sender and Data hold arbitrary objects and are excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public object Sender
        {
            get
            {
                SenderReadCount++;
                return _Sender;
            }
            set
            {
                SenderWrittenCount++;
                _Sender = value;
            }
        }

        [XmlIgnore]
        public object Data
        {
            get
            {
                DataReadCount++;
                return _Data;
            }
            set
            {
                DataWrittenCount++;
                _Data = value;
            }
        }

        public int PopupPage
        {
            get
            {
                PopupPageReadCount++;
                return _PopupPage;
            }
            set
            {
                PopupPageWrittenCount++;
                _PopupPage = value;
            }
        }

        #endregion


        #region Construction

        public OpsCommand()
        {

        }

        /// <summary>
        /// Goes through the Command setter, so CommandWrittenCount becomes 1.
        /// </summary>
        public OpsCommand( OpsCommandType command )
        {
            Command = command;
            InitializeState();
        }

        /// <summary>
        /// Writes the backing fields directly, so no counters change.
        /// </summary>
        public OpsCommand( OpsCommandType command, string arg1 )
        {
            _Command = command;
            _Arguments = arg1;
            InitializeState();
        }

		/// <summary>
		/// Prints the command both as its numeric value and as its name; Command and NextPage are
		/// read through their properties, so their read counters rise.
		/// </summary>
		public string ToStringForExceptionLogging()
		{
			return string.Format( "{0} {1} Number={2} Text=[{3}] Arguments=[{4}] NextPage={5}",
				(int)Command, Command, _Number, _Text, _Arguments, NextPage );
            
		}

        /// <summary>
        /// Built once and cached in _actLogString, so later changes to any field are not reflected.
        /// Zero numbers and empty strings are left out, so a command with only Number=5 set logs as
        /// its name followed by ", Number=5".
        /// </summary>
        public string ToStringForActivityLog()
		{
		    if (_actLogString == null)
		    {
				var res = new StringBuilder();

                res.Append( Command.ToString() );
                if( _Number != 0 )
                {
                    res.Append( $", Number={_Number}" );
                }
                if( _Index != 0 )
                {
                    res.Append( $", Index={_Index}" );
                }
                if( _Text != null && _Text.Length > 0 )
                {
                    res.Append( $", Text=[{_Text}]" );
                }
                if ( _Arguments != null && _Arguments.Length > 0 )
                {
                    res.Append( $", Arguments=[{_Arguments}]" );
                }
                if( NextPage != 0 )
                {
                    res.Append( $", NextPage={NextPage}" );
                }
                if( !String.IsNullOrEmpty(NextPanel) )
                {
                    res.Append( $", NextPanel={NextPanel}" );
                }
                _actLogString = res.ToString();
		    }
            return _actLogString;
		}

        /// <summary>
        /// Commands missing from the map get an empty set, so with guarding on, any checked field
        /// read on them can warn.
        /// </summary>
        private void InitializeState()
        {
        	if (_ValidFieldMap.ContainsKey(_Command))
        	{
				 _MyFields = _ValidFieldMap[_Command];
        	}
			else
			{
				_MyFields = new UniqueSet<OpsCommandField>();
			}

            _IsInternal = _InternalCommandType.Contains(_Command);
        }

        #endregion


        #region Validation

        /// <summary>
        /// Warns only when all four conditions hold: guarding is configured, the command is not
        /// internal, ErrorCheckingEnabled is true and the field is not in the command's set.
        /// </summary>
        private void CheckFieldAccess( OpsCommandField fieldType )
        {
            if( _UseGuardedOpsCommands && !_IsInternal && ErrorCheckingEnabled && !_MyFields.Contains( fieldType ) )
            {
                // The message box appears only when the calling assembly equals this one;
                // otherwise the access passes silently.
                Assembly callingAssembly   = Assembly.GetCallingAssembly();
                Assembly thisOpsAssembly   = Assembly.GetExecutingAssembly();
                if( callingAssembly.Equals( thisOpsAssembly ) )
                {
                    MessageBox.Show( $"Command field '{fieldType}' was accessed on OpsCommand '{_Command}' when it was not configured to be available.", "OpsCommand Error" );
                }
            }
        }

        /// <summary>
        /// Parses space-separated words: the first is the command name, matched case-sensitively,
        /// the second becomes Arguments and the third NextPage, and further words are ignored. For
        /// example a name followed by "abc 3" gives Arguments "abc" and NextPage 3, so Arguments
        /// cannot contain a space. An unknown name makes Enum.Parse throw, and a non-numeric third
        /// word makes int.Parse throw.
        /// </summary>
        public static OpsCommand FromString(string text)
        {
            var result = new OpsCommand();
            var args = text.Split(' ');
            if (args.Length == 0)
                throw new Exception("Unable to parse command: " + text);

            result.Command = (OpsCommandType) Enum.Parse(typeof (OpsCommandType), args[0], false);
            if (args.Length > 1)
            {
                result._Arguments = args[1];
                if (args.Length > 2)
                    result.NextPage = int.Parse(args[2]);
            }
            return result;
        }

        /// <summary>
        /// Writes Command|Number|Text|Arguments|NextPage with null strings as empty, the layout
        /// that FromCommandFileString reads back.
        /// </summary>
        public string ToAutoTestString()
        {
			return string.Format("{0}|{1}|{2}|{3}|{4}", Command, _Number,
				_Text == null ? string.Empty : _Text,
				_Arguments == null ? string.Empty : _Arguments, NextPage);
        }

        /// <summary>
        /// Reads the ToAutoTestString layout, matching the command name case-insensitively; missing
        /// trailing parts keep their defaults. Text and Arguments written as null come back as
        /// empty strings.
        /// </summary>
        public static OpsCommand FromCommandFileString(string text)
        {
            var result = new OpsCommand();
            var args = text.Split('|');
            if (args.Length == 0)
                throw new Exception("Unable to parse command: " + text);

            result.Command = (OpsCommandType)Enum.Parse(typeof(OpsCommandType), args[0], true);
            if (args.Length > 1)
				result._Number = int.Parse(args[1]);
            if (args.Length > 2)
            	result._Text = args[2];
            if (args.Length > 3)
            	result._Arguments = args[3];
            if (args.Length > 4)
				result.NextPage = int.Parse(args[4]);
            return result;
        }
        #endregion

		/// <summary>
		/// Reads the guard setting, defaulting to false; when it is off, both tables stay empty and
		/// CheckFieldAccess never warns.
		/// </summary>
		static OpsCommand()
		{
          _UseGuardedOpsCommands = EGatewayEnvironment.Instance.GetBoolConfigValue( "UseGuardedOpsCommands", false );
            if( !_UseGuardedOpsCommands )
                return;

			var opsCommandTypeType = typeof( OpsCommandType );
			var _ = Enum.GetUnderlyingType( opsCommandTypeType );
			// The public static fields of an enum type are its members, so each loop pass handles
			// one command value.
			var fields = opsCommandTypeType.GetFields( BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField );
			foreach( var field in fields )
			{
				var opsCommandType = (OpsCommandType)field.GetValue( null );
				var commandAttribute = GetAttribute( field, typeof( OpsCommandAttributeAttribute ) ) as OpsCommandAttributeAttribute;
				// A negative category marks the command internal, which exempts it from field
				// checks.
				if( commandAttribute.CommandCategory < 0 )
				{
					_InternalCommandType.Add( opsCommandType );
				}

				// Each of the four calls registers one field kind and cross-checks it against the
				// Required and Allowed flags of the command attribute.
				GetUsage( field, opsCommandType, commandAttribute, 
					typeof( OpsCommandUsesNumberFieldAttribute ), OpsCommandField.Number, 
					RequiredField.Number, AllowedField.Number );
				GetUsage( field, opsCommandType, commandAttribute,
					typeof( OpsCommandUsesIndexFieldAttribute ), OpsCommandField.Index,
					RequiredField.Index, AllowedField.Index );
				GetUsage( field, opsCommandType, commandAttribute,
					typeof( OpsCommandUsesArgumentsFieldAttribute ), OpsCommandField.Arguments,
					RequiredField.Arguments, AllowedField.Arguments );
				GetUsage( field, opsCommandType, commandAttribute,
					typeof( OpsCommandUsesDataFieldAttribute ), OpsCommandField.Data,
					RequiredField.Data, AllowedField.Data );
			}
		}

		/// <summary>
		/// A usage attribute adds the field to the command's set. A mismatch is flagged in either
		/// direction: a usage attribute present with neither the Required nor the Allowed flag bit
		/// set, or a flag bit set without the usage attribute.
		/// </summary>
		static void GetUsage( FieldInfo field, OpsCommandType opsCommandType, OpsCommandAttributeAttribute commandAttribute, 
			Type usageAttribType, OpsCommandField opsCommandField, RequiredField requiredField, AllowedField allowedField )
		{
			var attr = GetAttribute( field, usageAttribType );
			if( attr != null )
			{
				// Add this field for this Command
				if( !_ValidFieldMap.ContainsKey( opsCommandType ) )
				{
					_ValidFieldMap.Add( opsCommandType, new UniqueSet<OpsCommandField>() );
				}
				_ValidFieldMap[ opsCommandType ].Add( opsCommandField );

				// Test to ensure the attributes match the usage attributes
				if( ( commandAttribute.RequiredField & requiredField ) == 0 &&
					( commandAttribute.AllowedField & allowedField ) == 0 )
				{
					ShowCommandError( opsCommandType, requiredField, allowedField, notAttributed: true );
				}

			}
			else if( ( commandAttribute.RequiredField & requiredField ) != 0 ||
				( commandAttribute.AllowedField & allowedField ) != 0 )
			{
				ShowCommandError( opsCommandType, requiredField, allowedField, notAttributed: false );
			}
		}

		static void ShowCommandError( OpsCommandType opsCommandType, RequiredField requiredField, AllowedField allowedField, bool notAttributed )
		{
			// For notAttributed true this reads "was not attributed with Required/Allowed ... but
			// with usage attributes"; for false, the "not " moves to the second clause.
			var str = $"OpsCommand {opsCommandType} was {Not( notAttributed )}attributed with Required/Allowed {requiredField}/{allowedField} but {Not( !notAttributed )}with usage attributes";
		}

		/// <summary>
		/// Returns "not " with its trailing space, so the template needs no extra space.
		/// </summary>
		static string Not( bool notAttributed )
		{
			return notAttributed ? "not " : "";
		}

		/// <summary>
		/// Returns the first attribute of the given type declared directly on the field, or null
		/// when there is none.
		/// </summary>
		static Attribute GetAttribute( FieldInfo field, Type type )
		{
			var attributes = field.GetCustomAttributes( type, false );
			if( attributes.Length > 0 )
				return attributes[ 0 ] as Attribute;
			return null;
		}


    }
}
