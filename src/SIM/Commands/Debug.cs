/*
 * Lists every SIM command, system variable and function name known to the OPS context and to the
 * engine, and sends the list to a printer. PrintSimFeatures calls Generate directly, while Debug
 * first requires the token printsys followed by a comma. Generate reads an optional printer number
 * and merges both metadata sources into sorted lists without duplicates. It then formats each list
 * as a titled section and submits them as one print job unless the printer number is -1.
 */
using System.Collections.Generic;
using System.Text;

using Elmetor.PosCore;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.Commands
{
  /// <summary>
  /// Debug commands to aid in testing
  /// </summary>
  class PrintSimFeatures : OpsSimCommand
  {
    public override void Execute()
    {
      SimFeaturesCreator.Generate(this); 
    }
  }
  /// <summary>
  /// Debug commands to aid in testing
  /// </summary>
  class Debug : OpsSimCommand
  {
    public override void Execute()
    {
      // With nothing left on the line there is no debug keyword to dispatch on.
      if(EC.AtEOL)
      {
        throw new SimLineException(SimLineExceptionType.SL_NEED_DEBUG_TOKEN, EC);
      }

      // Lower-cased before comparison, so PRINTSYS and printsys both match.
      string token = EC.Token.LowerCaseText;

      if(token == "printsys")
      {
        EC.NextToken();
        // The comma separates the keyword from the optional printer number that Generate reads
        // next.
        EC.VerifyCurrentTokenType(SimTokenType.COMMA);

        SimFeaturesCreator.Generate(this);
      }
      else
      {
        throw new SimTokenException(SimTokenExceptionType.BAD_PARM, EC);
      }
    }
  }

  static class SimFeaturesCreator
  {
    public static void Generate(OpsSimCommand cmd)
    {
      // Starts at 0; only an explicit -1 suppresses printing below.
      int printer = 0;
      cmd.EC.get_next_number(ref printer, get_value_option_type.GET_VALUE_OPTIONAL);

      // SortedList keys give alphabetical output and reject duplicates; the bool values are always
      // false.
      SortedList<string, bool> commands = new SortedList<string, bool>();
      SortedList<string, bool> sysVars = new SortedList<string, bool>();
      SortedList<string, bool> funcs = new SortedList<string, bool>();

      MergeData(cmd.OpsSimContext.GetExecutionMetadata(), commands, sysVars, funcs);
      // The context metadata is merged first, then the engine's; a name found in both appears
      // once.
      MergeData(cmd.Engine.GetExecutionMetadata(), commands, sysVars, funcs);

      List<string> output = new List<string>();

      StringBuilder simSrcsb = new StringBuilder();
      simSrcsb.Append("\\b(?>(?#keywords)");
      
      #region COMMANDS
      AddToOutput(output, "COMMANDS", commands, simSrcsb);
      #endregion

      #region SYSTEM VARIABLES
      AddToOutput(output, "SYSTEM VARIABLES", sysVars, null);
      #endregion

      #region FUNCTIONS
      AddToOutput(output, "FUNCTIONS", funcs, simSrcsb);
      #endregion
      simSrcsb.Append(")\\b");

      if(printer != -1)
      {
        cmd.OP.OpsContext.SubmitPrintJob(printer, 0, "SIM METADATA", output);
      }
      
    }

    private static void MergeData(SimExecutionMetadata data, 
      SortedList<string, bool> commands,
      SortedList<string, bool> systemVariables,
      SortedList<string, bool> functions)
    {
      MergeList(commands, data.Commands);
      MergeList(functions, data.Functions);
      MergeList(systemVariables, data.SystemVariables);
    }

    private static void MergeList(SortedList<string, bool> destination, List<string> source)
    {
      foreach(string item in source)
      {
        if(!destination.ContainsKey(item))
        {
          destination.Add(item, false);
        }
      }
    }

    private static void AddToOutput(List<string> output, string title, SortedList<string, bool> items, StringBuilder sb)
    {
      // Each section prints as a dashed line, the title, a dashed line, one name per line, then a
      // blank spacer line.
      string linebreak = "--------------------------------";

      output.Add(linebreak);
      output.Add(title);
      output.Add(linebreak);

      foreach(string item in items.Keys)
      {
        output.Add(item);
        // System variables pass null here, so only command and function names are appended to the
        // builder, each preceded by a pipe.
        if(sb != null)
        {
          sb.AppendFormat("|{0}", item);
        }
      }

      output.Add(" ");
    }

  }
}
