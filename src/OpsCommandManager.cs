/*
 * Translates between ops commands and legacy key-replace codes, each a type plus a number, in both
 * directions. A static constructor reflects once over every OpsCommandType member and fills the
 * public lookup tables from the attributes on each member. Those tables then drive
 * GetCommandForKey, LegacyToCommand and CommandToLegacy. LegacyToCommand dispatches on key type to
 * keypad, alpha, external-application, function and per-object handlers, and CommandToLegacy runs
 * the reverse, so many numbers appear in matching pairs between the two directions. The tables are
 * written here only in the static constructor and are shared static state for all callers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Elmetor.Ops;
using Elmetor.PosCore.DataStore.DbManager;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops
{
  /// <summary>
  /// This is the result of GetCommandForKey, which sets only OpsCommandType; Number and Index stay
  /// 0.
  /// </summary>
  public class CommandMapping
  {
    public OpsCommandType OpsCommandType;
    public int Number;
    public int Index;
  }

  /// <summary>
  /// A legacy key code, where Type holds a KeyReplaceTypeId value and Number selects the key within
  /// that type.
  /// </summary>
  public class KeyMapping
  {
    public int Type;
    public int Number;
  }

  /// <summary>
  /// This is the value stored in FunctionToOpsCommandMap; a non-zero Range makes ProcessFunctionKey
  /// derive the command's Number from the key number.
  /// </summary>
  public class LegacyFunctionkeyMapping
  {
	public int Range;
	public OpsCommandType OpsCommandType;
  }

  public static class OpsCommandManager
  {
    /// <summary>
    /// Holds the commands carrying OpsCommandAttributeAttribute; the static constructor throws if a
    /// command would be added twice.
    /// </summary>
    public static Dictionary<OpsCommandType, OpsCommandAttributeAttribute> AttributesMapping = new Dictionary<OpsCommandType, OpsCommandAttributeAttribute>();
    /// <summary>
    /// Lists every command with no entry in AttributesMapping, built in a second pass after that
    /// map is complete.
    /// </summary>
    public static List<OpsCommandType> NoAttributeList;
    public static Dictionary<OpsCommandType, OpsCommandLegacyKeyCodeAttribute> LegacyMapping = new Dictionary<OpsCommandType, OpsCommandLegacyKeyCodeAttribute>();
    /// <summary>
    /// Maps a function key number to a command and is read only by GetCommandForKey.
    /// </summary>
    public static Dictionary<Int32, OpsCommandType> FunctionKeyMapping = new Dictionary<Int32, OpsCommandType>();
    public static List<OpsCommandType> NotSupportedInSmallScreensList = new List<OpsCommandType>();
    public static List<OpsCommandType> AllowedOnPopupCondimentOrdererList = new List<OpsCommandType>();
    /// <summary>
    /// Holds an entry, initially false, for each command marked with
    /// OpsCommandNonReentrantAttribute.
    /// </summary>
    public static Dictionary<OpsCommandType, bool> NonReentrantCommandExecuting = new Dictionary<OpsCommandType, bool>();
    /// <summary>
    /// Keyed by the command's enum value, which doubles as the legacy function key number that
    /// ProcessFunctionKey looks up.
    /// </summary>
    public static Dictionary<Int32, LegacyFunctionkeyMapping> FunctionToOpsCommandMap = new Dictionary<Int32, LegacyFunctionkeyMapping>();
    /// <summary>
    /// Maps each command to the Type and Number from its legacy key attribute;
    /// ProcessFunctionOpsCommand consults it first.
    /// </summary>
    public static Dictionary<OpsCommandType, KeyMapping> OpsCommandToFunctionMap = new Dictionary<OpsCommandType, KeyMapping>();

    /// <summary>
    /// Holds lower-cased command names so IsValidOpsCommand can match regardless of case.
    /// </summary>
    private static Dictionary<string, OpsCommandType> m_OpsCommandTypeList = new Dictionary<string, OpsCommandType>();

    /// <summary>
    /// Runs once before first use of any member. Dictionary.Add throws on a repeated key, so two
    /// members with the same value and the same attribute make type initialization fail, and
    /// callers see a TypeInitializationException.
    /// </summary>
    static OpsCommandManager()
    {
      Type ty = typeof(OpsCommandType);
      Enum.GetUnderlyingType(ty);

      // The public static fields of an enum are its named members, so each iteration yields one
      // OpsCommandType value via GetValue(null).
      FieldInfo[] finfoList = ty.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.GetField);
      foreach (FieldInfo finfo in finfoList)
      {
        OpsCommandType opsCommandType = (OpsCommandType)finfo.GetValue(null);
        
        m_OpsCommandTypeList[opsCommandType.ToString().ToLower()] = opsCommandType;

        // The first three checks are independent, so one member can appear in several lists; the
        // legacy key, legacy function key and command attribute checks form a single else-if
        // chain.
        foreach (Attribute attr in finfo.GetCustomAttributes(true))
        {
          if (attr is NotSupportedForSmallScreens)
          {
            NotSupportedInSmallScreensList.Add(opsCommandType);
          }
          if (attr is AllowOnPopupCondimentOrderer)
          {
            AllowedOnPopupCondimentOrdererList.Add(opsCommandType);
          }
          if (attr is OpsCommandNonReentrantAttribute)
          {
            NonReentrantCommandExecuting.Add(opsCommandType, false);
          }
          if (attr is OpsCommandLegacyKeyCodeAttribute)
          {
            OpsCommandLegacyKeyCodeAttribute oplkc = attr as OpsCommandLegacyKeyCodeAttribute;

            LegacyMapping.Add(opsCommandType, oplkc);
            // Indexer assignment lets a later member with the same value replace the earlier
            // reverse mapping, whereas LegacyMapping.Add above throws.
            OpsCommandToFunctionMap[opsCommandType] = new KeyMapping() { Type = oplkc.Type, Number = oplkc.Number };
            
            // Type 0 with Number 0 keys the member by its own enum value, so a member with value
            // 50 is found under function number 50. Type 0 or FuncKey with a positive Number keys
            // it by that Number, and any other combination adds nothing to FunctionKeyMapping.
            if (oplkc.Type == 0 && oplkc.Number == 0)
            {
              FunctionKeyMapping[(int) opsCommandType] = opsCommandType;
            }
            else if (oplkc.Type == 0 && oplkc.Number > 0)
            {
              FunctionKeyMapping[oplkc.Number] = opsCommandType;
            }
            else if (oplkc.Type == (int)KeyReplaceTypeId.FuncKey && oplkc.Number > 0)     // CS S908163-002
            {
              FunctionKeyMapping[oplkc.Number] = opsCommandType;
            }
          }
          else if (attr is OpsLegacyFunctionKeyCodeAttribute)
          {
            OpsLegacyFunctionKeyCodeAttribute loplkc = attr as OpsLegacyFunctionKeyCodeAttribute;
            LegacyFunctionkeyMapping mapping = new LegacyFunctionkeyMapping();
            mapping.OpsCommandType = opsCommandType;
            mapping.Range = loplkc.Range;

            // The key is the enum value rather than an attribute number, so ProcessFunctionKey
            // finds this member only under that value.
            FunctionToOpsCommandMap[(int) opsCommandType] = mapping;
          }
          else if (attr is OpsCommandAttributeAttribute)
          {
            // The catch replaces the duplicate-key exception with one carrying a more descriptive
            // message.
            try
            {
              AttributesMapping.Add(opsCommandType, attr as OpsCommandAttributeAttribute);
            }
            catch
            {
              throw new Exception("Error adding an OPS command - is there a duplicate enum?");
            }
          }
        }
      }

      // A separate pass is needed so that AttributesMapping is complete before membership is
      // tested.
      NoAttributeList = new List<OpsCommandType>();
      foreach (FieldInfo finfo in finfoList)
      {
        OpsCommandType opsCommandType = (OpsCommandType)finfo.GetValue(null);

        if (!AttributesMapping.ContainsKey(opsCommandType))
        {
          NoAttributeList.Add(opsCommandType);
        }
      }
    }

    /// <summary>
    /// Only FuncKey types are looked up; any other type, or a number missing from
    /// FunctionKeyMapping, returns null.
    /// </summary>
    public static CommandMapping GetCommandForKey(Int32 type, Int32 number)
    {
      if (type == (int) KeyReplaceTypeId.FuncKey && FunctionKeyMapping.ContainsKey(number)) // CS S908163-002
      {
        return new CommandMapping() { OpsCommandType = FunctionKeyMapping[number] };
      }
      return null;
    }

    public static KeyMapping GetKeyForCommand(CommandMapping command)
    {
      return new KeyMapping();
    }

    /// <summary>
    /// Null and empty strings are rejected before lower-casing, so "MENUITEM" and "menuitem" match
    /// the same entry.
    /// </summary>
    public static bool IsValidOpsCommand(string commandStr)
    {
      if (commandStr == null || commandStr.Length == 0)
      {
        return false;
      }

      if (m_OpsCommandTypeList == null)
      {
        return false;
      }

      if (m_OpsCommandTypeList.ContainsKey(commandStr.ToLower()))
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    internal static OpsCommand LegacyToCommand(Int32 type, Int32 number, OpsProcessor ops)
    {
      // Per-object key types pass the key number straight into Number, NoKey yields a None
      // command, and any type not listed falls out of the switch as Invalid.
      switch((KeyReplaceTypeId) type)
      {
        // Type: 9 - Keypad
        case KeyReplaceTypeId.NumberKey:
          return ProcessKeypadKey(number);

        // Type: 17 - alphanumeric (../SRC/..../lodp_alph.c)
        case KeyReplaceTypeId.AlphaKey:
          return ProcessAlphaNumericKey(number);

        // Types: 21, 22, 23, 24, 25, 26, 27, 28 - SimphonyInquire (../SRC/..../lodp_alph.c)
        case KeyReplaceTypeId.ExtAppKey1:          
        case KeyReplaceTypeId.ExtAppKey2:
        case KeyReplaceTypeId.ExtAppKey3:
        case KeyReplaceTypeId.ExtAppKey4:
        case KeyReplaceTypeId.ExtAppKey5:
        case KeyReplaceTypeId.ExtAppKey6:
        case KeyReplaceTypeId.ExtAppKey7:
        case KeyReplaceTypeId.ExtAppKey8:
          return ProcessSimInquireKey(type, number, ops);

        // Type: 11 - function keys & other simpler keys
        case KeyReplaceTypeId.FuncKey:
          return ProcessFunctionKey(number);

        // Types: 1, 3, 5, 7
        case KeyReplaceTypeId.MiKey:
          return CreateOpsCommand(OpsCommandType.MenuItem, number);
        case KeyReplaceTypeId.DiscKey:
          return CreateOpsCommand(OpsCommandType.Discount, number);
        case KeyReplaceTypeId.ServiceChargeKey:
          return CreateOpsCommand(OpsCommandType.ServiceCharge, number);
        case KeyReplaceTypeId.TenderKey:
          return CreateOpsCommand(OpsCommandType.TenderMedia, number);          

        // Type: 0 - "nop" -just return
        case KeyReplaceTypeId.NoKey:
          return new OpsCommand(OpsCommandType.None);

        default:
          break;
      }

      // All else
      return new OpsCommand(OpsCommandType.Invalid);
    }

    //Checks and returns key replace values for any keys with defined attributes in OPS command
    internal static KeyMapping CommandToLegacy(OpsCommand opsCommand, OpsProcessor ops)
    {
      // This reverses LegacyToCommand where a reverse exists. Enter and DialogOk both become
      // keypad 12, Clear becomes 13 and ShiftKeyboard 14, matching ProcessKeypadKey, and
      // per-object commands keep their Number. Anything not listed takes the function-key path.
      switch (opsCommand.Command)
      {
        case OpsCommandType.AsciiData:
          return ProcessAsciiOpsCommand(opsCommand);
        case OpsCommandType.EnterKey:
        case OpsCommandType.DialogOk:
          return CreateKey((int) KeyReplaceTypeId.NumberKey, 12);
        case OpsCommandType.ClearKey:
          return CreateKey((int)KeyReplaceTypeId.NumberKey, 13);
        case OpsCommandType.Backspace:
          return CreateKey((int)KeyReplaceTypeId.NumberKey, (int)opsCommand.Command);
        case OpsCommandType.ShiftKeyboard:
          return CreateKey((int)KeyReplaceTypeId.NumberKey, 14);
        case OpsCommandType.SimInquire:
          return ProcessSimInquireOpsCommand(opsCommand, ops);
        case OpsCommandType.MenuItem:
          return CreateKey((int)KeyReplaceTypeId.MiKey, (int)opsCommand.Number);
        case OpsCommandType.Discount:
          return CreateKey((int)KeyReplaceTypeId.DiscKey, (int)opsCommand.Number);
        case OpsCommandType.ServiceCharge:
          return CreateKey((int)KeyReplaceTypeId.ServiceChargeKey, (int)opsCommand.Number);
        case OpsCommandType.TenderMedia:
          return CreateKey((int)KeyReplaceTypeId.TenderKey, (int)opsCommand.Number);
        default:
          return ProcessFunctionOpsCommand(opsCommand);
      }
    }

    /// <summary>
    /// Builds an alpha key whose Number is the code of the first character of Text. An empty Text
    /// sends a space (32), and a null Text leaves Number at 0; ProcessAlphaNumericKey reverses
    /// this.
    /// </summary>
    private static KeyMapping ProcessAsciiOpsCommand(OpsCommand opsCommand)
    {
      KeyMapping key = new KeyMapping();
      key.Type = (int)KeyReplaceTypeId.AlphaKey;
      if (opsCommand.Text != null)
      {
        char c = opsCommand.Text.Length >= 1 ? opsCommand.Text[0] : ' ';
        key.Number = (int)c;
      }

      return key;
    }

    /// <summary>
    /// Expects Arguments in the name:key form that ProcessSimInquireKey builds. It returns null for
    /// missing Arguments, a split that is not exactly two parts, a key part CF.TryParse rejects, or
    /// a name with no extension application in the revenue center.
    /// </summary>
    private static KeyMapping ProcessSimInquireOpsCommand(OpsCommand opsCommand, OpsProcessor ops)
    {
      KeyMapping key = new KeyMapping();

      if (opsCommand.Arguments == null || opsCommand.Arguments.Length == 0)
      {
        return null;
      }

      // A name that itself contains ':' splits into more than two parts and is rejected.
      string[] list = opsCommand.Arguments.Split(new char[] { ':' });
      if (list.Length != 2)
      {
        return null;
      }

      int AlphaKey = 0;

      if( !CF.TryParse(list[1], out AlphaKey))
      {
        return null;
      }

      DbExtensionApplication extApp = ops.DataStore.ReadExtensionApplicationByName(ops.OpsContext.RvcID, list[0]);
      if (extApp == null)
      {
        return null;
      }

      // Find interface assignment
      foreach (DbInterfaceLink il in ops.TransactionState.RvcParm.InterfaceLinks)
      {
        // Found interface assignment
        if (il.InterfaceID.Equals(extApp.InterfaceID))
        {
          // Link indexes 0-3 and 4-7 are offset from two separate bases, ExtAppKey1 and
          // ExtAppKey5, so index 5 gives ExtAppKey5 + 1. If no link matches, or the index is
          // outside 0-7, Type stays 0.
          if (il.LinkIndex >= 0 && il.LinkIndex <= 3)     // CS S908163-002
          {
            key.Type = (int)KeyReplaceTypeId.ExtAppKey1 + il.LinkIndex;     
          }
          else if (il.LinkIndex >= 4 && il.LinkIndex <= 7)     // CS S908163-002
          {
            key.Type = (int)KeyReplaceTypeId.ExtAppKey5 + (il.LinkIndex - 4); 
          }

          break;
        }
      }

      key.Number = AlphaKey;

      return key;

    }

    /// <summary>
    /// Resolves the key for commands with no dedicated case in CommandToLegacy. A legacy attribute
    /// with a non-zero Type supplies both Type and Number. Otherwise the command becomes a function
    /// key, where dialog navigation commands get fixed numbers and every other command sends its
    /// own Number.
    /// </summary>
    private static KeyMapping ProcessFunctionOpsCommand(OpsCommand opsCommand)
    {
      KeyMapping key = new KeyMapping();

      key.Type = (int)KeyReplaceTypeId.NoKey;        // CS S908163-002
      if (OpsCommandToFunctionMap.ContainsKey(opsCommand.Command))
      {
        key.Type = OpsCommandToFunctionMap[opsCommand.Command].Type;
        key.Number = OpsCommandToFunctionMap[opsCommand.Command].Number;
      }
  
      if (key.Type == (int)KeyReplaceTypeId.NoKey)      // CS S908163-002
      {
        key.Type = (int)KeyReplaceTypeId.FuncKey;          // CS S908163-002
        switch (opsCommand.Command)
        {
            case OpsCommandType.DialogCancel:
                // These dialog numbers are the same ones ProcessFunctionKey's fallback maps back
                // to the same commands, so navigation keys round-trip.
                key.Number = 20; //LOL_UP_KEY
                break;
            case OpsCommandType.DialogDown:
                key.Number = 22; //LOL_DOWN_KEY
                break;
            case OpsCommandType.DialogUp:
                key.Number = 28; //LOL_TOP_KEY
                break;
            case OpsCommandType.DialogEnd:
                key.Number = 21; //LOL_END_KEY
                break;
            case OpsCommandType.DialogHome:
                key.Number = 27; //LOL_HOME_KEY
                break;
            case OpsCommandType.DialogPageUp:
                key.Number = 29; //LOL_PGUP_KEY
                break;
            case OpsCommandType.DialogPageDown:
                key.Number = 23; //LOL_PGDN_KEY
                break;                 
            case OpsCommandType.DialogLeft:
                key.Number = 24; //LOL_LEFT_KEY
                break;
            case OpsCommandType.DialogRight:
                key.Number = 26; //LOL_RIGHT_KEY
                break;
            case OpsCommandType.DialogExit:
                key.Number = 30; //LOL_EXIT_KEY     
                break;
            default:
                key.Number = (int) opsCommand.Number;
                break;
        }
      }
      //This is needed for Range Function Key commands
      if (FunctionToOpsCommandMap.ContainsKey((Int32)opsCommand.Command))
      {
        // For ranged commands the key number is the command's enum value plus its Number,
        // overriding any number chosen above; a command with value V and Number 3 is sent as
        // function key V + 3.
        if (FunctionToOpsCommandMap[(Int32)opsCommand.Command].Range != 0)
        {
          key.Number = ((Int32)opsCommand.Command) + ((Int32)opsCommand.Number);
        }
      }
      return key;
    }

    private static OpsCommand CreateOpsCommand(OpsCommandType opsCommandType, int number)
    {
      return new OpsCommand(opsCommandType) { Number = number };
    }

    private static KeyMapping CreateKey(int type, int number)
    {
      return new KeyMapping() { Type = type, Number = number };
    }

    #region private implementation
    ///////////////////////////////////
    private static OpsCommand ProcessKeypadKey(int number)
    {
      // Keypad numbers 10 to 15 are special. 10 types "00", 11 types a decimal point, 12 to 15
      // become Enter, Clear, Shift and Backspace, and 16 to 22 are Invalid. Every other number,
      // including negatives and values above 22, is typed as its decimal text, so 7 gives Text
      // "7".
      OpsCommand cmd = new OpsCommand();
      OpsCommandType command = OpsCommandType.AsciiData;
      if (number == 10)
      {
        cmd.Text = "00";
      }
      else if (number == 11)
      {
        cmd.Text = ".";
      }
      else if (number == 12)
      {
        command = OpsCommandType.EnterKey;
      }
      else if (number == 13)
      {
        command = OpsCommandType.ClearKey;
      }
      else if (number == 14)
      {
        command = OpsCommandType.ShiftKeyboard;
      }
      else if (number == 15)
      {
        command = OpsCommandType.Backspace;
      }
      else if (number == 16 || number == 17 || number == 18 || number == 19 ||
               number == 20 || number == 21 || number == 22)
      {
        command = OpsCommandType.Invalid; // not supported
      }
      else
      {
        cmd.Text = number.ToString();
      }
      // The command is assigned after the chain because any branch may have replaced the AsciiData
      // default, and non-text keys leave Text unset.
      cmd.Command = command;
      return cmd;
    }

    private static OpsCommand ProcessAlphaNumericKey(int number)
    {
      // The key number is treated as a UTF-16 character code, so 65 gives "A".
      return new OpsCommand() { Command = OpsCommandType.AsciiData, Text = ((char)number).ToString() };
    }

    /// <summary>
    /// Process a key that is either an Interface Inquire key or a Short-cut to bring up a Stored Value SIM
    /// </summary>
    private static OpsCommand ProcessSimInquireKey(int type, int number, OpsProcessor ops)
    {
      OpsCommand cmd = new OpsCommand();

      // Starting as Invalid means every early return below reports an unusable key.
      cmd.Command = OpsCommandType.Invalid;

      // Needs alphanumeric input, so return Invalid if not there
      if (number < 1 || number > 999999999)
      {
        return cmd;
      }

      // Get the index of the interface 1-8
      int linkIndex = type - (int)KeyReplaceTypeId.ExtAppKey1;    // CS S908163-002
      // linkIndex is the key type's offset from ExtAppKey1, and only offsets 0 through 7 are
      // accepted.
      if (linkIndex < 0 || linkIndex > 7)                          // CS S908163-002
      {
        return cmd;
      }

      // Make certain we have an interface in slot linkIndex
      if (linkIndex < ops.TransactionState.RvcParm.InterfaceLinks.Count)
      {
        // An index past the end of InterfaceLinks skips this block, and the command stays Invalid.
        DbInterfaceLink iflink = ops.TransactionState.RvcParm.InterfaceLinks[linkIndex];
        if (iflink == null)
        {
          return cmd;
        }
        DbInterface iface = ops.DataStore.ReadInterfaceByID(iflink.InterfaceID);
        if (iface == null)
        {
          return cmd;
        }

        // Validate that this is an Interface INQUIRE or INQUIRE w/o Emp signed in
        if ((iface.InterfaceType != (int)InterfaceType.Inquire && iface.InterfaceType != (int)InterfaceType.InquireWithoutSignon) ||
            (!iface.IF_INQ_WO_SIGN_IN && !ops.OpsContext.EmployeeSignedIn))
        {
          // This is reached for a non-inquire interface, or when the interface lacks
          // IF_INQ_WO_SIGN_IN and no employee is signed in.
          return cmd;
        }

        // We have a valid interface in slot linkIndex, now find the name of the interface in the extension application table
        foreach (DbExtensionApplication ext in ops.DataStore.ReadAllExtensionApplications(ops.OpsContext.RvcID))
        {
          // Found interface assignment, let see if it is the type we want to process
          if (ext.InterfaceID.Equals(iface.InterfaceID))
          {
            // We have the info, set the cmd.command and the arguement, which is the inquire name and the key pressed
            cmd.Command = OpsCommandType.SimInquire;
            // The Arguments string takes the name:key form that ProcessSimInquireOpsCommand splits
            // back; if no extension application shares the interface ID, the command stays
            // Invalid.
            cmd.Arguments = ext.Name + ":" + number;
            break;
          }
        }
      }

      return cmd;
    }

    private static OpsCommand ProcessFunctionKey(int number)
    {
      // A key number found in FunctionToOpsCommandMap takes precedence over the fixed fallback
      // numbers further down.
      OpsCommand cmd = new OpsCommand();

      // Attempt to find the command from the dictionary
      if (FunctionToOpsCommandMap.ContainsKey(number))
      {
        LegacyFunctionkeyMapping lkcmd = FunctionToOpsCommandMap[number];
        cmd.Command = lkcmd.OpsCommandType;
        // Range 0 means the key maps to the command alone, and Number is left unset.
        if (lkcmd.Range == 0)
        {
          // Just use the command we found (lolui.h)
          return cmd;
        }

        // We found a command, but it requires additional work to find the actual command. 
        // (See attributes set in...lolui.h)
        switch (cmd.Command)
        {
          // Each ranged case turns the key number into a 1-based Number, and a number outside the
          // listed ranges leaves Number unchanged. For example, 117 gives 17 here, 307 gives
          // SignInRvcIndex 3, 563 gives OrderType 6, and 1355 gives TaxExempt 9.
          case OpsCommandType.MenuItemNlu:
            if ((number >= 101) && (number <= 132))
            {
              cmd.Number = number % 100;
            }
            break;
          case OpsCommandType.SignInRvcIndex:
            if ((number >= 305) && (number <= 312))
            {
              cmd.Number = number - 304;
            }
            break;
          case OpsCommandType.OrderType:
            if ((number >= 536) && (number <= 539))
            {
              cmd.Number = number - 535;
            }
            else if ((number >= 562) && (number <= 565))
            {
              cmd.Number = number - 557;
            }
            break;
          case OpsCommandType.MainMenuLevel:
            if ((number >= 607) && (number <= 614))
            {
              cmd.Number = number - 606;
            }
            break;
          case OpsCommandType.SubMenuLevel:
            if ((number >= 615) && (number <= 622))
            {
              cmd.Number = number - 614;
            }
            break;
          case OpsCommandType.TaxExempt:
            if ((number >= 526) && (number <= 533))
            {
              cmd.Number = number - 525;
            }
            else if ((number >= 1355) && (number <= 1410))
            {
              cmd.Number = number - 1346;
            }
            break;

        }
      }
      else
      {
        // No mapping found, try short-circuit
        switch (number)
        {
          // These numbers mirror the ones ProcessFunctionOpsCommand sends for dialog navigation.
          // 320 gives ReloadDatabase, and any other unmapped number is Invalid.
          case 20:
            cmd.Command = OpsCommandType.DialogCancel;
            break;
          case 22:
            cmd.Command = OpsCommandType.DialogDown;
            break;
          case 28:
            cmd.Command = OpsCommandType.DialogUp;
            break;
          case 21:
            cmd.Command = OpsCommandType.DialogEnd;
            break;
          case 27:
            cmd.Command = OpsCommandType.DialogHome;
            break;
          case 24:
            cmd.Command = OpsCommandType.DialogLeft;
            break;
          case 26:
            cmd.Command = OpsCommandType.DialogRight;
            break;
          case 29:
            cmd.Command = OpsCommandType.DialogPageUp;
            break;
          case 23:
            cmd.Command = OpsCommandType.DialogPageDown;
            break;
          case 30:
            cmd.Command = OpsCommandType.DialogExit;
            break;
		  case 320:
			cmd.Command = OpsCommandType.ReloadDatabase;
			break;
          default:
            cmd.Command = OpsCommandType.Invalid;
            break;
        }
      }

      return cmd;
    }

    internal static bool TestInternalState(OpsProcessor ops)
    {
      return true;
    }

    #endregion
  }
}
