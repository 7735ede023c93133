/*
 * Sends table status commands for a dining table to the configured TMS interface as a text request
 * and checks the reply. TMSCommandHandler finds the interface and builds the header from a rolling
 * sequence number, the request name, the revenue center and the formatted table. A subclass then
 * appends its own fields, and the request is sent with at most one retry. The reply is checked
 * against the expected response name. TMSTableStatusUpdate prompts for the table and supplies the
 * action field, while its three subclasses only choose the title, action id and action text.
 */
using System;
using System.Text;
using Elmetor.LES.Interface;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PMS.PmsBase;
using Elmetor.PMS;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.CommandHandlers
{
  /// <summary>
  /// TMS command handler base. Adds TMS specific functionality.
  /// </summary>
  internal abstract class TMSCommandHandler : CommandHandlerBase
  {
    /// <summary>
    /// Written after the request name, revenue center and table fields, and required right after
    /// the response name in a reply.
    /// </summary>
    internal const char FS = '\x1c';
    /// <summary>
    /// Shared by every handler instance. SendMessage advances it under a lock and wraps 99 back to
    /// 1, so requests carry 01 to 99.
    /// </summary>
    static protected Int16 m_nSequence; // should never initialize, we want it to be preserved
    protected String m_strMsg;
    protected String m_strResponse;

    protected abstract void AddMessageFields(InterfaceDefinition ifDef, System.Text.StringBuilder sb);

    /// <summary>
    /// SendMessage keeps only three digits of this value, e.g. 1234 is sent as 234 and 5 as 005.
    /// </summary>
    protected virtual int GetRevenueCenter()
    {
      return CS.RvcConfig.ObjectNumber;
    }
    protected virtual String GetFormattedTable(DbDiningTable tbl)
    {
      return FormatTable(tbl);
    }

    /// <summary>
    /// Lets these commands run with no open transaction. AllowCommand still refuses them in
    /// training mode.
    /// </summary>
    protected override bool AllowedWithNoTransaction()
    {
      return true;
    }
    protected override CommandResult AllowCommand()
    {
      if (OP.TransactionState.TrainingModeActive)
        return new CommandResult(EErrorIds.CANCELLED_IN_TRAINING_MODE);

      return CommandResult.Success;
    }
    
    /// <summary>
    /// Abstraction for the (preferred) Elmetor string representation of revenue center parameter
    /// and dining table objects.
    /// </summary>
    /// <param name="param">Database parameter object.</param>
    /// <param name="tbl">Database dining table object.</param>
    /// <returns>Elmetor formatted string of the dining table.</returns>
    protected string FormatTable(DbRevenueCenterParameter param, DbDiningTable tbl)
    {
      String str;
      String table_name;

      // Object-number mode right-aligns the number in five characters, e.g. 12 gets three leading
      // spaces, and a null table sends 0 in the same width.
      if (param.General.UseTblObjNum)
        return String.Format("{0,5:D}", tbl == null ? 0 : tbl.ObjectNumber);

      if (tbl == null)
        table_name = null;
      else
        table_name = tbl.Name.GetText(OP.CurrentLangId);

      // Otherwise the name is fixed at four characters: a null table or name gives four spaces,
      // "AB" is padded to "AB  " and "Patio" is cut to "Pati".
      if (table_name == null)
        str = "    ";
      else if (table_name.Length < 4)
        str = table_name.PadRight(4);
      else if (table_name.Length > 4)
        str = table_name.Substring(0, 4);
      else
        str = table_name;

      return str;
    }
    /// <summary>
    /// Convenience alias for getting the Elmetor formatted table string primarily used 
    /// in handler code as all the handlers have state information.
    /// </summary>
    /// <param name="tbl"></param>
    /// <returns></returns>
    protected string FormatTable(DbDiningTable tbl)
    {
      return FormatTable(CS.RvcParm, tbl);
    }

    /// <summary>
    /// Writes lowercase hex in brackets: time low, time high and sequence separated by dashes, then
    /// the node bytes run together, then a tilde and the process id.
    /// </summary>
    protected String FormatGuid(Elmetor.LES.EGateway.CGwDruid guid)
    {
      // Capacity 46 is 34 characters of brackets, separators and padded fields, plus two digits
      // for each byte of a six-byte node.
      StringBuilder sb = new StringBuilder(46);

      sb.Append('[');
      sb.Append(guid.mTimeLow.ToString("x8"));
      sb.Append('-');
      sb.Append(guid.mTimeHigh.ToString("x8"));
      sb.Append('-');
      sb.Append(guid.mSequence.ToString("x4"));
      sb.Append('-');
      for (int i = 0; i < guid.mNode.Length; i++)
        sb.Append(guid.mNode[i].ToString("x2"));
      sb.Append('~');
      sb.Append(guid.mProcessID.ToString("x8"));
      sb.Append(']');

      return sb.ToString();
    }
    protected String FormatGuid(string str)
    {
      return FormatGuid(Elmetor.EGatewayHandlerCommon.ConvertUtils.StringToCGwDruid(str));
    }

    protected bool FidelioInterface()
    {
      return CS.RvcParm.Tms.UseFidelioTmsIntfc;
    }
    protected InterfaceDefinition ValidInterface()
    {
      DbInterface intf;

      // Returns null when no interface id is set, the record is missing, or its service type is
      // not 3.
      if ((int)CS.RvcParm.Tms.InterfaceID == 0)
        return null;
      intf = DS.ReadInterfaceByID(CS.RvcParm.Tms.InterfaceID);
      if (intf == null)
        return null;

      // check to see if this is a valid interface type
      if (intf.ServiceType != 3)
        return null ;

      return Elmetor.Ops.Common.PmsCommon.ConvertDbInterfaceToInterfaceDef(intf, OP.CurrentLangId);
    }

    protected bool SendMessage(DbDiningTable tbl, InterfaceDefinition ifDef, bool fDisplayError)
    {
      StringBuilder sb = new StringBuilder(50);
      int nSequence;
      InterfaceCommunication com;
      String strReq;
      String strRsp = string.Empty;
      PmsResult result;
      UInt32 WorkstationID = (UInt32)OP.DbWorkstationID;

      // Increment, wrap and copy happen as one locked step, so each send takes its own value.
      // Later code uses the local copy because the static field may change again.
      lock (typeof(TMSCommandHandler))
      {
        m_nSequence++;
        if (m_nSequence > 99) m_nSequence = 1;
        nSequence = m_nSequence;
      }

      // Sequence 7 in revenue center 5 starts "07 TSU_REQ", FS, "005", FS, then the table and the
      // subclass fields.
      sb.AppendFormat("{0:D2}", nSequence);
      sb.Append(' ');                                              // 01
      sb.AppendFormat("{0}{1}", m_strMsg, FS);                     // 02
      sb.AppendFormat("{0:D3}{1}", GetRevenueCenter() % 1000, FS); // 03
      sb.AppendFormat("{0}{1}", GetFormattedTable(tbl), FS);       // 05 - include table for message queue
      AddMessageFields(ifDef, sb);                                 //08/09

      com = new InterfaceCommunication();
      com.GatewayURL = DS.GetServiceUrl(new DbKey.ServiceID((int)ifDef.InterfaceServiceID));
      
      strReq = sb.ToString();
      result = com.TxPmsCmd(ref strReq, ref strRsp, ifDef, false/*waitReply*/, false/*fReset*/, false /*TableNotification*/, WorkstationID);

      if (result != PmsResult.Success)
      {
        bool fRetry;
        // With AutoSend the request is resent without asking. Otherwise the operator sees the
        // error and decides, with the interface shown as name(object number).
        if (CS.RvcParm.Tms.AutoSend)
          fRetry = true;
        else
        {
          OP.ShowError(EErrorIds.TMS_NO_RESPONSE);
          fRetry = OP.AskQuestion(EConfirmIds.TMS_TABLE_LOCKED_CONTINUE,
                                  String.Format("{0}({1})", ifDef.Name, ifDef.ObjectNumber));
        }

        if (fRetry)
        {
          // Only the space at index 2 becomes 'R' to mark the resend, e.g. "07RTSU_REQ". The same
          // sequence number is kept.
          sb.Replace(' ', 'R', 2, 1);
          strReq = sb.ToString();
          strRsp = string.Empty;
          result = com.TxPmsCmd(ref strReq, ref strRsp, ifDef, false/*waitReply*/, false/*fReset*/, false /*TableNotification*/, WorkstationID);
        }
      }

      if (result != PmsResult.Success)
        return false;

      // The request that is logged includes any R marker. A result of -2 means a malformed reply,
      // which is logged but not shown.
      int reply = ProcessResponse(nSequence, sb.ToString(), strRsp, fDisplayError);
      if (reply == -2)
        OpsLogger.LogAlways(String.Format("TMS invalid response: request [{0}], response [{1}]", sb.ToString(), strRsp));

      return reply == 0 ? true : false; // case of "?" is considered a failure
    }

    protected int ProcessResponse(int nSequence, String strReq, String strRsp, bool fDisplayError)
    {
      String strError;

      // For TSU_RSP (7 characters) and sequence 7, a valid reply has at least 12 characters: "07"
      // at the start, TSU_RSP at index 3, FS at index 10 and a status character at index 11. Index
      // 2 is not checked, and any mismatch returns -2.
      if (strRsp == null) return -2;
      if (strRsp.Length < m_strResponse.Length + 5) return -2;
      if (strRsp.Substring(0, 2) != nSequence.ToString("D2")) return -2;
      if (strRsp.Substring(3, Convert.ToInt32(m_strResponse.Length)) != m_strResponse) return -2;
      if (strRsp[Convert.ToInt32(m_strResponse.Length) + 3] != FS) return -2;

      if (strRsp[Convert.ToInt32(m_strResponse.Length) + 4] == '0') return 0;

      // A reply that ends at the status character gets the generic unknown-error text. Otherwise
      // everything from index 12 on becomes the error message.
      if (strRsp.Length == Convert.ToInt32(m_strResponse.Length) + 5)
        strError = OP.GetOpsText(EErrorIds.TMS_UKNOWN_ERROR);
      else
        strError = strRsp.Substring(Convert.ToInt32(m_strResponse.Length) + 5);

      if (fDisplayError)
        OP.ShowError(strError);

      OpsLogger.LogAlways(String.Format("TMS System returned error [{0}] for request [{1}]", strError, strReq));

      return -1;
    }
  }

  /// <summary>
  /// Table Status Update handler: base class for Clear, Clean and Close messages.
  /// </summary>
  internal class TMSTableStatusUpdate : TMSCommandHandler
  {
    protected ETitlesIds m_nTitleID;
    protected String m_strAction;
    protected EActionIds m_nActionID;

    public TMSTableStatusUpdate()
    {
      m_strMsg = "TSU_REQ";
      m_strResponse = "TSU_RSP";
    }

    /// <summary>
    /// The action text is the only extra field and gets no trailing FS.
    /// </summary>
    protected override void AddMessageFields(InterfaceDefinition ifDef, System.Text.StringBuilder sb)
    {
      sb.Append(m_strAction); // 08
    }
    protected override bool AllowedWithNoEmployee()
    {
      return true;
    }
    protected override CommandResult RunCommand()
    {
      InterfaceDefinition ifDef;
      int nTableNum;
      DbDiningTable dt;

      ifDef = ValidInterface();
      if (ifDef == null)
        return new CommandResult(EErrorIds.INV_TABLE_INTERFACE);

      if (!GetTableNumber(out nTableNum, out dt, m_nTitleID, EPromptsIds.ENTER_TABLE_NUM))
        return CommandResult.Cancelled;

      // A failed send returns NoMessage rather than a new error. Success records the action with
      // the entered table number.
      if (SendMessage(dt, ifDef, true))
      {
        OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, m_nActionID, nTableNum);
        return CommandResult.Success;
      }

      return CommandResult.NoMessage;
    }
  }

  internal class TMSClean : TMSTableStatusUpdate
  {
    public TMSClean()
    {
      m_nTitleID = ETitlesIds.CLEAN_TABLE;
      m_nActionID = EActionIds.MARK_TABLE_CLEAN;
      m_strAction = "BUS_TABLE";
    }
  }

  internal class TMSClear : TMSTableStatusUpdate
  {
    public TMSClear()
    {
      m_nTitleID = ETitlesIds.CLEAR_TABLE;
      m_nActionID = EActionIds.CLEAR_TABLE;
      m_strAction = "CLEAR_TABLE";
    }
  }

  /// <summary>
  /// Sends CLOSE_TABLE but records the action as marking the table unclean.
  /// </summary>
  internal class TMSClose : TMSTableStatusUpdate
  {
    public TMSClose()
    {
      m_nTitleID = ETitlesIds.CLOSE_TABLE;
      m_nActionID = EActionIds.MARK_TABLE_UNCLEAN;
      m_strAction = "CLOSE_TABLE";
    }
  }
}
