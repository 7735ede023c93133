/*
 * Keeps the per-script state that SIM commands, functions and system variables share through one
 * OpsSimContext. That state covers the check detail lists, check information, macro keys, window
 * and touchscreen state, print flags and a static open-file table. Initialize resets it from the
 * processor's current check at the start of a run. ScriptComplete closes open files and any prompt
 * window. On success it also writes queued check information to the guest check, then starts any
 * queued macro. CheckInformation holds up to 32 strings for that write, and FileIoError records
 * the last file I/O error.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Elmetor.LES;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.Ops.SIM.Commands;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;

namespace Elmetor.Ops.SIM
{
    class OpsSimGlobal
    {
        #region public
        // file I/O
        public static SimFile[] FileIoOpenFilesTable = new SimFile[10]; // open file table
        public static FileIoError FileIoError = new FileIoError();     // Set when a file I/O error occurs.

        public bool UseSortedDetail = false;
        /// <summary>
        /// Each list is paired with a count set in SetDetailItemsList. UseSortedDetail picks which
        /// pair GetNumTransactionDetail and GetDetailItemsList return.
        /// </summary>
        public List<CheckDetailItem> TransactionDetailItems;
        public List<CheckDetailItem> SortedTransactionDetailItems;
        public int NumTransactionDetail = 0;
        public int NumSortedTransactionDetail = 0;

        public CheckInformation CheckInfo = null;
        public bool CheckInfoChanged = false;
        public string ChkInfoKey;

        public string HeaderBuffer;
        public string TrailerBuffer;

        public List<SimKey> MacroKeyCodes;
        public int MacroNofKeyCodes = 0;
        public int MacroObjectNumber = 0;
        public MacroTypeEnum MacroType;
        public SimKey LastKey = null;

        public bool WindowActive = false;
        public bool PromptWindowActive = false;
        public int WindowRows = 0;
        public int WindowCols = 0;
        public object DialogId = null;
        public string WindowTitle;
        public string WindowPrompt;
        public SortedList<int, SimWindowEntry> WindowEntries;
        public int NoOfWindowEntries = 0;

        public List<TouchScreenEntry> TouchScreenEntries;
        public int NoOfTouchscreenEntries = 0;
        public bool TouchscreenActive = false;
        public bool PrintActive = false;
        public bool PrintWithStatus = false;
        public bool ExtechPrint = false;
        public int PrintOrdrBackup;
        public PrintGeneric Generic;
        public bool IsExtendedPrint = false;

        private OpsProcessor m_op;
        #endregion
        /// <summary>
        /// Reading the value throws FILEIO_BAD_ACCESS_SERVICE_URL when it is empty. The setter
        /// accepts anything, so an empty lookup in Initialize only fails once a script actually
        /// reads the URL.
        /// </summary>
        public string SimFileAccessServiceURL
        {
            get
            {
                if (Elmetor.LES.EGateway.StringUtil.IsEmpty(m_SimFileAccessServiceURL))
                {
                    throw new SimGeneralException(SimGeneralExceptionType.FILEIO_BAD_ACCESS_SERVICE_URL,"");
                }
                return m_SimFileAccessServiceURL;
            }
            set
            {
                m_SimFileAccessServiceURL = value;
            }
        }
        private string m_SimFileAccessServiceURL = null;

        #region Initialization
        /// <summary>
        /// Must run before each script. The processor is stored first because the URL lookup and
        /// the detail-list copy both read it.
        /// </summary>
        public void Initialize(OpsProcessor op)
        {
            m_op = op;
            UseSortedDetail = false;
            CheckInfoChanged = false;
            ChkInfoKey = "";
            CheckInfo = new CheckInformation();
            SimFileAccessServiceURL = GetSimFileAccessServiceURL();
            MacroKeyCodes = new List<SimKey>();
            MacroNofKeyCodes = 0;
            MacroType = MacroTypeEnum.NONE;
            MacroObjectNumber = 0;
            ExtechPrint = false;
            IsExtendedPrint = false;
            PrintActive = false;
            PromptWindowActive = false;
            DialogId = null;

            ResetWindowVariables();
            ResetTouchScreenVariables();

            SetDetailItemsList();
        }

        internal void ResetWindowVariables()
        {
            WindowTitle = "SIM";
            WindowPrompt = string.Empty;
            WindowRows = 0;
            WindowCols = 0;
            WindowActive = false;
            WindowEntries = new SortedList<int, SimWindowEntry>();
            NoOfWindowEntries = 0;
        }

        internal void ResetTouchScreenVariables()
        {
            TouchscreenActive = false;
            TouchScreenEntries = new List<TouchScreenEntry>();
            NoOfTouchscreenEntries = 0;
        }

        /// <summary>
        /// Copies the active check's flattened detail, and its sorted detail when present, into
        /// lists with matching counts. Both counts are zeroed first, so any early return leaves the
        /// reported count at 0.
        /// </summary>
        private void SetDetailItemsList()
        {
            this.NumTransactionDetail = 0;
            this.NumSortedTransactionDetail = 0;

            if (m_op == null || m_op.CheckSession == null || m_op.CheckSession.GuestCheck == null)
            {
                return;
            }

            if (!m_op.CheckTransactionIsActive)
            {
                return;
            }

            if (m_op.CheckSession.GuestCheck.Detail == null)
            {
                return;
            }

            this.TransactionDetailItems = new List<CheckDetailItem>();
            foreach (CheckDetailItem detailItem in m_op.CheckSession.GuestCheck.Detail.GetFlattenedList())
            {
                this.TransactionDetailItems.Add(detailItem);
                this.NumTransactionDetail++;
            }

            // sorted detail
            if (m_op.CheckSession.SortedDetail == null)
            {
                return;
            }

            this.SortedTransactionDetailItems = new List<CheckDetailItem>();
            foreach (CheckDetailItem sortedDetailItem in m_op.CheckSession.SortedDetail.GetFlattenedList())
            {
                this.SortedTransactionDetailItems.Add(sortedDetailItem);
                this.NumSortedTransactionDetail++;
            }
        }

        internal int GetNumTransactionDetail()
        {
            return (this.UseSortedDetail) ? this.NumSortedTransactionDetail : this.NumTransactionDetail;
        }

        internal List<CheckDetailItem> GetDetailItemsList()
        {
            return (this.UseSortedDetail) ? this.SortedTransactionDetailItems : this.TransactionDetailItems;
        }

        /// <summary>
        /// Takes a 1-based index: 1 returns the first item, while 0 or a value past the end returns
        /// null.
        /// </summary>
        internal CheckDetailItem GetDetailItem(int index)
        {
            List<CheckDetailItem> itemList = GetDetailItemsList();
            CheckDetailItem detailItem = null;
            index--;
            if (itemList != null && index >= 0 && index < itemList.Count)
            {
                detailItem = itemList[index];
            }
            return detailItem;
        }

        /// <summary>
        /// Helper method to check if an item is of a specific type.
        /// </summary>
        /// <param name="index">Index into the list of transaction lines.</param>
        /// <param name="type">The DtlType to test against.</param>
        /// <returns>True if the item is of the specified type.</returns>
        internal bool CheckType(int index, DtlType type)
        {
            CheckDetailItem item = GetDetailItem(index);
            return (item != null && item.DetailType == type);
        }
        #endregion

        #region CheckInformation helpers
        /// <summary>
        /// Called when CKI_End is executed, and the script executed successfully.
        /// Writes check information to the check.
        /// </summary>
        internal void AddCheckInformationToCheck()
        {
            // Writes only when a script changed the information and a guest check exists. Setting
            // CheckInfo to null afterwards stops a second call from adding the same entries again.
            if (CheckInfoChanged && CheckInfo != null &&
                m_op != null && m_op.CheckSession != null && m_op.CheckSession.GuestCheck != null)
            {
                foreach (var item in CheckInfo.ConvertToExtensibilityDataInfo(ChkInfoKey))
                {
                    DbExtensibilityDataDetail detail = new DbExtensibilityDataDetail(item);
                    m_op.CheckSession.GuestCheck.AddNewExtensibilityData(null, detail);
                }

                CheckInfo = null;
            }
        }
        #endregion

        #region Window Prompt helpers
        internal void CloseWindowPrompt()
        {
            if (PromptWindowActive)
            {
                // The dialog id saved when the prompt was opened is used to end it, then cleared.
                m_op.ApplicationContext.EndProgress(DialogId);
                PromptWindowActive = false;
                DialogId = null;
            }
        }
        #endregion

        #region Macro key code helpers
        /// <summary>
        /// Builds a list of commands from either a stored macro or the queued SIM keys, and passes
        /// it to the processor as one macro command. The gate on MacroNofKeyCodes applies to both
        /// macro types.
        /// </summary>
        internal void ExecuteMacro()
        {
            if (MacroNofKeyCodes > 0 && MacroKeyCodes != null)
            {
                OpsCommand opsCommand;

                // apply any macro key codes
                List<OpsCommand> opsCommandList = new List<OpsCommand>();

                // sort out the macro type
                switch (MacroType)
                {
                    case MacroTypeEnum.BY_INDEX:
                        if (MacroObjectNumber > 0)
                        {
                            // get the macro
                            DbMacro macro = m_op.DataStore.ReadMacroByNum(m_op.OpsContext.RvcID, MacroObjectNumber);

                            if (macro != null)
                            {
                                // create the commands based on the macro
                                foreach (var step in macro.Steps)
                                {
                                    // A step with both key number and key type 0 ends the macro,
                                    // and the steps after it are ignored.
                                    if (step.KeyNumber == 0 && step.KeyType == 0)
                                    {
                                        break;
                                    }

                                    opsCommand = OpsCommandManager.LegacyToCommand(step.KeyType, step.KeyNumber, m_op);
                                    opsCommandList.Add(opsCommand);
                                }
                            }
                        }
                        break;

                    case MacroTypeEnum.BY_SIM_KEYS:
                        foreach (SimKey simKey in MacroKeyCodes)
                        {
                            // build the sim key
                            opsCommand = GetOpsCommandFromSimKey(simKey);
                            opsCommandList.Add(opsCommand);
                        }
                        break;
                }

                // create a dynamic macro
                opsCommand = new OpsCommand();
                opsCommand.Command = OpsCommandType.Macro;
                opsCommand.Data = opsCommandList;
                m_op.InitiateMacroCommand(opsCommand);
            }
        }

        /// <summary>
        /// A key with a command name is parsed by name and filled from its "a", "i", "n", "t" and
        /// "d" values. A key without one is converted from its legacy type and number.
        /// </summary>
        private OpsCommand GetOpsCommandFromSimKey(SimKey key)
        {
            OpsCommand opsCommand;

            if (key.Command != null && key.Command.Length > 0)
            {
                opsCommand = GetOpsCommandFromString(key.Command);
                opsCommand.Arguments = key.GetValue("a");
                opsCommand.Index = Elmetor.PosCore.Extensibility.SIM.Utilities.ConvertStringToInt(key.GetValue("i"));
                opsCommand.Number = Elmetor.PosCore.Extensibility.SIM.Utilities.ConvertStringToInt(key.GetValue("n"));
                opsCommand.Text = key.GetValue("t");
                // data parameter, if any, can only be set to a string
                var data = key.GetValue("d");
                if (data is string) opsCommand.Data = data;
            }
            else
            {
                opsCommand = OpsCommandManager.LegacyToCommand(key.KeyType, key.KeyNumber, m_op);
            }
            return opsCommand;
        }

        private OpsCommand GetOpsCommandFromString(string command)
        {
            OpsCommand opsCommand = new OpsCommand();
            // assume the command is invalid to start off with
            opsCommand.Command = OpsCommandType.Invalid;

            try
            {
                // validate the command
                opsCommand.Command = (OpsCommandType)Enum.Parse(typeof(OpsCommandType), command, true); // ignore case
            }
            catch
            {
                // An unknown command leaves the key marked as invalid.
            }
            return opsCommand;
        }
        #endregion

        #region Script Complete helper
        /// <summary>
        /// Runs whether or not the script succeeded. Files and the prompt window are always closed,
        /// while check information and macros are applied only on success, check information first.
        /// </summary>
        internal void ScriptComplete(bool isSuccess)
        {
            // close any open files 
            for (int i = 0; i < 10; i++)
            {
                SimFile temp = OpsSimGlobal.FileIoOpenFilesTable[i];

                // check the entry exists
                if (temp != null)
                {
                    // close the file, this also closes the client
                    temp.FClose();
                }

                // empty the entry
                OpsSimGlobal.FileIoOpenFilesTable[i] = null;
            }

            CloseWindowPrompt();
            if (isSuccess)
            {
                // make sure the check information is on the check
                AddCheckInformationToCheck();
                // make sure any macro commands are executed

                ExecuteMacro();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the SIM service URL only when the enterprise option flag read here is '1' and
        /// the property's SIM service id is valid. Any failure, including a missing processor,
        /// gives an empty string; the exception is logged only when a processor exists.
        /// </summary>
        private string GetSimFileAccessServiceURL()
        {
            try
            {
                m_op.DataStore.ReadEnterpriseOptionBits();
                bool simActive = m_op.DataStore._enterpriseOptionBits[93] == '1';

                // get property service id
                if (m_op.TransactionState.PropertyParm.General.SIMServiceID.Valid && simActive)
                {
                    // get the service url
                    return m_op.DataStore.GetServiceUrl(m_op.TransactionState.PropertyParm.General.SIMServiceID);
                }
            }
            catch (Exception ex)
            {
                if (m_op != null)
                {
                    m_op.LogException(ex, "Reading SimFileAccessServiceURL");
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Copies at most count input characters and prefixes control characters and 0x7B to 0x7F
        /// with 0x10. For example, "a{b" becomes "a", 0x10, "{b". An existing 0x10 followed by '0'
        /// is copied as a pair and uses two of the count. A lone 0x10 is below 32, so it is itself
        /// prefixed.
        /// </summary>
        internal string FormatPrintString(string str, int count)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < str.Length && i < count; i++)
            {
                char c = str[i];

                if (c == 0x10 && (i < str.Length - 1 && str[i + 1] == '0'))
                {
                    sb.Append(c);
                    sb.Append(str[++i]);
                }
                else if (c < 32 || (c >= 0x7B && c <= 0x7F))
                {
                    sb.Append('\u0010');
                    sb.Append(c);
                }
                else
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Adds a SimKey to the key code list.
        /// </summary>
        /// <param name="key"></param>
        internal void AddMacroKeyCode(SimKey key)
        {
            // Null keys are ignored, and the list and its count are created and kept in step.
            if (key != null)
            {
                if (this.MacroKeyCodes == null)
                {
                    this.MacroKeyCodes = new List<SimKey>();
                    this.MacroNofKeyCodes = 0;
                }

                this.MacroKeyCodes.Add(key);
                this.MacroNofKeyCodes++;
            }
        }
        #endregion
    }

    #region CheckInformation
    /// <summary>
    /// Holds up to 32 strings that become extensibility data on the guest check.
    /// </summary>
    class CheckInformation
    {
        #region Private Members
        private System.Collections.ArrayList m_CheckInformationEntry;
        #endregion

        #region Constructor
        public CheckInformation()
        {
            m_CheckInformationEntry = new System.Collections.ArrayList();
        }
        #endregion

        #region Interface Methods
        public bool  Add(string infoData)
        {
            // Returns false, storing nothing, once 32 entries are held.
            if (m_CheckInformationEntry.Count >= 32)
            {
                return false;
            }
            m_CheckInformationEntry.Add(infoData);
            return true;
        }

        public void Clear()
        {
            m_CheckInformationEntry.Clear();
        }

        public bool  IsEmpty()
        {
            return (m_CheckInformationEntry.Count == 0);
        }

        public bool Full()
        {
            return (m_CheckInformationEntry.Count >= 32);
        }

        public int Count()
        {
            return m_CheckInformationEntry.Count;
        }

        public List<ExtensibilityDataInfo> ConvertToExtensibilityDataInfo(string chkInfoKey)
        {
            string EXT_CHECK_INFO_DATASET_KEY = "ELMETORChkInfo";

            // For example, key "X" gives the app name "ELMETORChkInfo.X"; with a null or empty
            // key the base name is used alone.
            if (!string.IsNullOrEmpty(chkInfoKey))
                EXT_CHECK_INFO_DATASET_KEY = EXT_CHECK_INFO_DATASET_KEY + "." + chkInfoKey;

            List<ExtensibilityDataInfo> extDataInfoList = new List<ExtensibilityDataInfo>();

            foreach (string item in m_CheckInformationEntry)
            {
                // Each string serves as both the display name and the data of its entry.
                ExtensibilityDataInfo extDataInfo = new ExtensibilityDataInfo();
                extDataInfo.DisplayName = item;
                extDataInfo.StringData = item;
                extDataInfo.ExtensibilityAppName = EXT_CHECK_INFO_DATASET_KEY;
                extDataInfoList.Add(extDataInfo);
            }

            return extDataInfoList;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Records the number and message of the last file I/O error, with 0 and an empty string
    /// meaning no error.
    /// </summary>
    class FileIoError
    {
        #region Private
        private const int MAX_FILE_ERROR_STRING_LEN = 99;

        private int mErrorNumber;
        private string mErrorString;
        #endregion

        #region Constructor

        public FileIoError()
        {
            Clear();
        }
        #endregion

        #region Methods
        public void Clear()
        {
            this.mErrorNumber = 0;
            this.mErrorString = String.Empty;
        }

        public void Set(int errNum, string errStr)
        {
            this.mErrorNumber = errNum;
            this.mErrorString = errStr;
        }

        /// <summary>
        /// Stores the caller's error number together with the message for the last Win32 error
        /// code, not that code itself.
        /// </summary>
        public void SetErrno(int errorNumber)
        {
            Win32Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
            Set(errorNumber, ex.Message);
        }

        public int GetErrorNumber()
        {
            return this.mErrorNumber;
        }

        public string GetErrorString()
        {
            return this.mErrorString;
        }
        #endregion
    }
}
