/*
 * Builds the script's input windows and touchscreen key sets in shared OpsSimGlobal state and runs
 * them as one input request. Window resets the window and sets its size, Display and DisplayInput
 * add SimWindowEntry items keyed 1, 2, 3 in the order they are added, and AddTouchScreenEntry
 * appends keys. The edit and input commands call OpenWindow, which copies these entries into an
 * OpsSimInputRequest and runs it. It then writes the entered text back into the linked script
 * variables and, for most command types, resets the window afterwards. GetMagcardData separately
 * extracts one field of a magnetic stripe track for an io format.
 */
using Elmetor.Ops.SIM;
using Elmetor.Ops.SIM.Commands;
using Elmetor.Ops.SIM.Input;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Text;

using PC = Elmetor.PosCore;

namespace Elmetor.Ops.SIM.Commands
{
    /// <summary>
    /// A window entry as the script side keeps it: VarInst links an input field to a script
    /// variable, and HasValue marks entries that take input rather than showing plain text.
    /// </summary>
    internal class SimWindowEntry
    {
        public int Row;
        public int Col;
        public string Prompt;
        public SimToken FormatToken;
        public io_format_type IoFormat;
        public variable_instance_type VarInst;
        public int HasBeenSet;
        public SimMagLinkType MagLink;
        public bool Inverse;
        public bool HasValue;
    }

    /// <summary>
    /// A text-only copy of a window entry sent with the input request; Value carries the variable's
    /// current text out and the entered text back in.
    /// </summary>
    public class WindowEntry
    {
        public int Row;
        public int Col;
        public string Prompt;
        public string Value;
        public bool Inverse;
        public bool HasValue;
        public io_format_type IoFormat;
        public SimMagLinkType MagLink;
    }

    /// <summary>
    /// One touchscreen key; OpsCommand holds the command mapped from KeyType and KeyNumber when the
    /// entry is added.
    /// </summary>
    public class TouchScreenEntry
    {
        public int Row;
        public int Col;
        public int KeyHeight;
        public int KeyWidth;
        public int Font;
        public int KeyType;
        public int KeyNumber;
        public string Legend;
        public string Command;
        public OpsCommand OpsCommand;
    }

    internal abstract class OpsWindowCommand : OpsSimCommand
    {
        protected OpsWindowCommand()
            : base()
        {
        }

        /// <summary>
        /// Adds a text-only entry at the row and column read from the script, with the rest of the
        /// line as its text; it needs an open window.
        /// </summary>
        public void DisplayCommand(bool inverse)
        {
            int row = 0;
            int col = 0;
            string val;

            if (!this.OpsSimGlobal.WindowActive)
            {
                throw new SimLineException(SimLineExceptionType.NOT_IN_A_WINDOW, this.EC);
            }

            this.EC.get_next_number(ref row, get_value_option_type.ZERO_IS_IGNORED);
            this.EC.get_next_number(ref col, get_value_option_type.ZERO_IS_IGNORED);
            val = this.EC.format_line(82, '\0', false, false);

            this.AddWindowEntry(row, col, false, val, inverse);
        }

        /// <summary>
        /// Turns the collected window and touchscreen entries into one request, runs it and handles
        /// the result. It returns null after setting the exit event when the request was cancelled
        /// and ContinueOnCancel is off; otherwise it returns the request.
        /// </summary>
        internal OpsSimInputRequest OpenWindow(SimCommandType simCommandType)
        {
            bool noShow = false;

            // MagStatus starts false and is set below only from a successful edit or input
            // request.
            this.Global.MagStatus = false;

            this.OpsSimGlobal.CloseWindowPrompt();

            SimInputRequest req = new SimInputRequest();

            req.Title = new FixedString(this.OpsSimGlobal.WindowTitle);
            req.Rows = this.OpsSimGlobal.WindowRows;
            req.Columns = this.OpsSimGlobal.WindowCols;
            req.Prompt = new FixedString(this.OpsSimGlobal.WindowPrompt);
            req.SimCommandType = simCommandType;
            req.AllowMagCard = true;
            // The touchscreen grid size is fixed at 6 rows by 10 columns for every request.
            req.TSRows = 6;
            req.TSColumns = 10;

            switch (simCommandType)
            {
                case SimCommandType.DisplayIslTs:
                case SimCommandType.PopUpIslTs:
                case SimCommandType.InputKey:
                    this.OpsSimGlobal.TouchscreenActive = true;
                    break;
                    
                case SimCommandType.WindowInputWithSave:
                case SimCommandType.WindowInput:
                    // The input commands send empty values, so fields start blank instead of
                    // showing the variables' current contents; the edit commands send the current
                    // values.
                    noShow = true;
                    break;
            }

            if (this.OpsSimGlobal.NoOfWindowEntries > 0)
            {
                // Dictionary keys are kept unchanged, so GetValuesFromSimInputWindow can match
                // each returned entry to its SimWindowEntry.
                foreach (int key in this.OpsSimGlobal.WindowEntries.Keys)
                {
                    SimWindowEntry entry = this.OpsSimGlobal.WindowEntries[key];
                    WindowEntry winEntry = new WindowEntry();
                    winEntry.Row = entry.Row;
                    winEntry.Col = entry.Col;
                    winEntry.Inverse = entry.Inverse;
                    winEntry.Prompt = entry.Prompt;
                    winEntry.HasValue = entry.HasValue;
                    winEntry.IoFormat = entry.IoFormat;
                    winEntry.MagLink = entry.MagLink;

                    // Only input entries with a linked variable get a Value; text entries, and
                    // variables of any type other than the four below, leave Value null.
                    if (entry.HasValue)
                    {
                        if (entry.VarInst != null)
                        {
                            value_type v = this.EC.assign_variable_to_value(entry.VarInst);
                            switch (v.type)
                            {
                                case value_definition_type.integer:
                                    winEntry.Value = noShow ? string.Empty : v.IntAsText;
                                    break;
                                case value_definition_type.decimal_:
                                    winEntry.Value = noShow ? string.Empty : v.DecAsText;
                                    break;
                                case value_definition_type.alpha:
                                case value_definition_type.void_:
                                    winEntry.Value = noShow ? string.Empty : v.Str;
                                    break;
                            }
                        }
                    }

                    req.WindowEntries.Add(key, winEntry);
                }
            }

            if (this.OpsSimGlobal.NoOfTouchscreenEntries > 0)
            {
                foreach (TouchScreenEntry tsEntry in this.OpsSimGlobal.TouchScreenEntries)
                {
                    req.TouchScreenEntries.Add(tsEntry);
                }
            }

            OpsSimInputRequest opsReq = new OpsSimInputRequest();
            opsReq.TranslatableTitle = req.Title;
            opsReq.TranslatablePrompt = req.Prompt;
            opsReq.Rows = req.Rows;
            opsReq.Columns = req.Columns;
            opsReq.TSRows = req.TSRows;
            opsReq.TSColumns = req.TSColumns;
            opsReq.SimCommand = req.SimCommandType;
            opsReq.AllowMagCard = req.AllowMagCard;
            opsReq.AddWindowEntries(req.WindowEntries);
            opsReq.AddTouchScreenEntries(req.TouchScreenEntries);

            // The prompt is shown only when it is non-empty, and the display grid only when both
            // window dimensions are positive.
            opsReq.ShowPrompt = !string.IsNullOrEmpty(opsReq.Prompt);
            opsReq.ShowDisplayGrid = req.Rows > 0 && req.Columns > 0;

            // InputStatus is cleared before the run, so it ends up true only on success.
            this.Global.InputStatus = false;

            OP.RunRequest(opsReq);

            if (opsReq != null)
            {
                this.Global.InputStatus = opsReq.Success;

                if (opsReq.Success)
                {
                    // Only the four edit and input types copy entered values back; the other types
                    // just report status and the last key.
                    switch (simCommandType)
                    {
                        case SimCommandType.WindowEdit:
                        case SimCommandType.WindowEditWithSave:
                        case SimCommandType.WindowInput:
                        case SimCommandType.WindowInputWithSave:
                            this.GetValuesFromSimInputWindow(opsReq);
                            this.Global.MagStatus = opsReq.MagStatus;
                            break;
                    }
                }
                else
                {
                    // Returning here also skips the window reset below, so the entries stay in
                    // place.
                    if (!this.Global.ContinueOnCancel)
                    {
                        this.Global.ExitEvent = true;
                        this.Global.ReturnCode = IslReturnType.EXIT;
                        return null;
                    }
                }

                // The last command of the request is mapped back to a legacy key type and number
                // for LastKey.
                KeyMapping km = OpsCommandManager.CommandToLegacy(opsReq.LastCommand, OP);
                this.OpsSimGlobal.LastKey = new SimKey(km.Type, km.Number);
            }

            // The listed types keep the window state; every other type, including all four edit
            // and input types, resets it.
            if (simCommandType != SimCommandType.WaitForClear &&
                simCommandType != SimCommandType.WaitForConfirm &&
                simCommandType != SimCommandType.WaitForEnter &&
                simCommandType != SimCommandType.DisplayIslTs &&
                simCommandType != SimCommandType.PopUpIslTs &&
                simCommandType != SimCommandType.Input &&
                simCommandType != SimCommandType.InputKey)
            {
                this.OpsSimGlobal.ResetWindowVariables();
            }

            return opsReq;
        }

        internal void ClearTouchScreenWindow()
        {
            this.OpsSimGlobal.ResetTouchScreenVariables();
        }

        /// <summary>
        /// Writes each returned value into the script variable of the entry with the same key,
        /// converting by the variable's type: integer and decimal go through Utilities, while alpha
        /// and void take the raw text. Keys with no matching entry, entries without input or a
        /// variable, and any other types are skipped.
        /// </summary>
        internal void GetValuesFromSimInputWindow(OpsSimInputRequest opsRequest)
        {
            if (opsRequest == null)
            {
                return;
            }

            foreach (int key in opsRequest.Entries.Keys)
            {
                WindowEntry entry = opsRequest.Entries[key];

                if (this.OpsSimGlobal.WindowEntries.ContainsKey(key))
                {
                    SimWindowEntry simEntry = this.OpsSimGlobal.WindowEntries[key];

                    if (simEntry.HasValue && simEntry.VarInst != null)
                    {
                        value_type v = null;

                        switch (simEntry.VarInst.type)
                        {
                            case value_definition_type.integer:
                                v = new value_type(Utilities.ConvertStringToInt(entry.Value));
                                break;
                            case value_definition_type.decimal_:
                                v = new value_type(Utilities.ConvertStringToDecimal(entry.Value));
                                break;
                            case value_definition_type.alpha:
                                v = new value_type(entry.Value);
                                break;
                            case value_definition_type.void_:
                                v = new value_type(entry.Value);
                                break;
                        }

                        if (v != null)
                        {
                            this.EC.assign_value_to_variable(simEntry.VarInst, v);
                        }
                    }
                }
            }
        }

        internal void AddWindowEntry(int row, int col, bool hasValue, string prompt, bool inverse)
        {
            SimWindowEntry entry = new SimWindowEntry();
            entry.Col = col;
            entry.Row = row;
            entry.Prompt = prompt;
            entry.Inverse = inverse;
            entry.HasValue = hasValue;

            this.AddWindowEntry(entry);
        }

        /// <summary>
        /// Stores an entry under the next key, NoOfWindowEntries plus one, so keys start at 1 and
        /// follow the order of adding; if WindowEntries is null, nothing is added and the count is
        /// unchanged. Prompt must not be null, since its length is read first. A row or column of
        /// -1 is centred: with 5 window rows the row is 5/2+1 = 3, and with 20 columns and a
        /// 5-character prompt the column is (20-5)/2+1 = 8. A prompt as wide as the window or wider
        /// starts at column 1.
        /// </summary>
        internal void AddWindowEntry(SimWindowEntry entry)
        {
            if (entry != null && this.OpsSimGlobal.WindowEntries != null)
            {
                int promptLength = entry.Prompt.Length;

                if (entry.Row == -1)
                {
                    entry.Row = this.OpsSimGlobal.WindowRows / 2 + 1;
                }

                if (entry.Col == -1)
                {
                    if (promptLength < this.OpsSimGlobal.WindowCols)
                    {
                        entry.Col = (this.OpsSimGlobal.WindowCols - promptLength) / 2 + 1;
                    }
                    else
                    {
                        entry.Col = 1;
                    }
                }

                this.OpsSimGlobal.NoOfWindowEntries++;
                this.OpsSimGlobal.WindowEntries.Add(this.OpsSimGlobal.NoOfWindowEntries, entry);
            }
        }

        /// <summary>
        /// Appends a touchscreen key; the count is raised only when the list exists, so here the
        /// count and the list grow together.
        /// </summary>
        internal void AddTouchScreenEntry(int row, int col, int height, int width, int font, SimKey key, string legend)
        {
            TouchScreenEntry entry = new TouchScreenEntry();
            entry.Row = row;
            entry.Col = col;
            entry.KeyHeight = height;
            entry.KeyWidth = width;
            entry.KeyType = key.KeyType;
            entry.KeyNumber = key.KeyNumber;
            entry.Command = key.Command;
            entry.Font = font;
            entry.Legend = legend;

            entry.OpsCommand = OpsCommandManager.LegacyToCommand(key.KeyType, key.KeyNumber, OP);

            if (this.OpsSimGlobal.TouchScreenEntries != null)
            {
                this.OpsSimGlobal.NoOfTouchscreenEntries++;
                this.OpsSimGlobal.TouchScreenEntries.Add(entry);
            }
        }

        internal void ClearWindow()
        {
            this.OpsSimGlobal.ResetWindowVariables();
        }

        /// <summary>
        /// ClearWindow resets the window state in every case; CloseWindow resets it only when a
        /// window is active.
        /// </summary>
        internal void CloseWindow()
        {
            if (this.OpsSimGlobal.WindowActive)
            {
                this.OpsSimGlobal.ResetWindowVariables();
            }
        }

        /// <summary>
        /// Returns the part of one magnetic stripe track chosen by ioFormatType. Track 1, 2 or 3
        /// selects that track's data and its field separator, '^', '=' or '?'. Any other track
        /// number, a track not marked valid, or empty data returns an empty string. A field of -1
        /// returns the whole track, with each byte taken as one char; otherwise field and start are
        /// 1-based, and a length of -1 means up to the end.
        /// </summary>
        public static string GetMagcardData(io_format_type ioFormatType, PC.Common.Classes.MagStripeReaderData MagData)
        {
            int l = 0;
            PC.Common.Classes.SafeByteArray trackdata = null;
            string s = "";
            char trackDel = ' ';

            switch (ioFormatType.track)
            {
                case 1:
                    if (MagData.Track1Valid)
                    {
                        l = MagData.Track1Data.Length;
                        trackdata = MagData.Track1Data;
                        trackDel = '^';
                    }
                    break;

                case 2:
                    if (MagData.Track2Valid)
                    {
                        l = MagData.Track2Data.Length;
                        trackdata = MagData.Track2Data;
                        trackDel = '=';
                    }
                    break;

                case 3:
                    if (MagData.Track3Valid)
                    {
                        l = MagData.Track3Data.Length;
                        trackdata = MagData.Track3Data;
                        trackDel = '?';
                    }
                    break;

                default:
                    return "";
            }

            if (l == 0)
            {
                return "";
            }

            if (ioFormatType.field == -1)
            {
                System.Text.StringBuilder card = new System.Text.StringBuilder();

                for (int i = 0; i < trackdata.Length; i++)
                {
                    card.Append((char)trackdata[i]);
                }

                s = card.ToString();
            }
            else
            {
                System.Text.StringBuilder card = new System.Text.StringBuilder();
                string[] parts;

                for (int i = 0; i < trackdata.Length; i++)
                {
                    card.Append((char)trackdata[i]);
                }

                // For track 2 data 1234=5678 with field 2, start 2 and length 2: the parts are
                // 1234 and 5678, p is 5678, the substring from start is 678, and the length cut
                // gives 67.
                parts = card.ToString().Split(trackDel);

                // A field beyond the number of parts, or a field or start below 1, leaves the
                // result empty. A start past the end of the field also gives an empty result, and
                // a length longer than what remains keeps all of it.
                if (parts.Length >= ioFormatType.field && ioFormatType.field > 0 && ioFormatType.start > 0)
                {
                    string p = parts[ioFormatType.field - 1];

                    s = p.Length >= ioFormatType.start ? p.Substring(ioFormatType.start - 1) : "";

                    if (ioFormatType.length != -1)
                    {
                        s = s.Length >= ioFormatType.length ? s.Substring(0, ioFormatType.length) : s;
                    }
                }
            }

            return s;
        }
    }

    internal class Window : OpsWindowCommand
    {
        public Window()
            : base()
        {
        }

        /// <summary>
        /// Starts a new window: earlier entries are cleared first, then the rows, the optional
        /// columns and the optional title are read.
        /// </summary>
        public override void Execute()
        {
            int rows = 0;
            int cols = 0;
            string title;

            this.ClearWindow();

            this.EC.get_next_number(ref rows, get_value_option_type.ZERO_IS_IGNORED);

            // When get_next_number returns true here, one more token is skipped and the rest of
            // the line becomes the title; otherwise the title is empty.
            if (this.EC.get_next_number(ref cols, get_value_option_type.ALPHA_RETURNS_ZERO))
            {
                EC.NextToken();
                title = this.EC.format_line(82, '\0', false, false);
            }
            else
            {
                title = string.Empty;
            }

            // Rows must be 1 to 15; columns are stored as read.
            if (rows < 1 || rows > 15)
            {
                throw new SimLineException(SimLineExceptionType.INVALID_WINDOW_SIZE, this.EC);
            }

            this.OpsSimGlobal.WindowRows = rows;
            this.OpsSimGlobal.WindowCols = cols;

            // An empty title leaves WindowTitle as it was instead of overwriting it.
            if (title != null && title.Length > 0)
            {
                this.OpsSimGlobal.WindowTitle = title;
            }

            // WindowActive is set only once the size check has passed.
            this.OpsSimGlobal.WindowActive = true;
        }
    }

    internal class WindowClose : OpsWindowCommand
    {
        public WindowClose()
            : base()
        {
        }

        public override void Execute()
        {
            if (this.OpsSimGlobal.WindowActive)
            {
                this.CloseWindow();
            }
        }
    }

    internal class WindowEdit : OpsWindowCommand
    {
        public WindowEdit()
            : base()
        {
        }

        /// <summary>
        /// The four edit and input commands differ only in the SimCommandType passed to OpenWindow,
        /// which decides whether current values are shown; all four need an open window.
        /// </summary>
        public override void Execute()
        {
            if (!this.OpsSimGlobal.WindowActive)
            {
                throw new SimLineException(SimLineExceptionType.NOT_IN_A_WINDOW, this.EC);
            }

            this.OpenWindow(SimCommandType.WindowEdit);
        }
    }

    internal class WindowEditWithSave : OpsWindowCommand
    {
        public WindowEditWithSave()
            : base()
        {
        }

        public override void Execute()
        {
            if (!this.OpsSimGlobal.WindowActive)
            {
                throw new SimLineException(SimLineExceptionType.NOT_IN_A_WINDOW, this.EC);
            }

            this.OpenWindow(SimCommandType.WindowEditWithSave);
        }
    }

    internal class WindowInput : OpsWindowCommand
    {
        public WindowInput()
            : base()
        {
        }

        public override void Execute()
        {
            if (!this.OpsSimGlobal.WindowActive)
            {
                throw new SimLineException(SimLineExceptionType.NOT_IN_A_WINDOW, this.EC);
            }

            this.OpenWindow(SimCommandType.WindowInput);
        }
    }

    internal class WindowInputWithSave : OpsWindowCommand
    {
        public WindowInputWithSave()
            : base()
        {
        }

        public override void Execute()
        {
            if (!this.OpsSimGlobal.WindowActive)
            {
                throw new SimLineException(SimLineExceptionType.NOT_IN_A_WINDOW, this.EC);
            }

            this.OpenWindow(SimCommandType.WindowInputWithSave);
        }
    }

    internal class Display : OpsWindowCommand
    {
        public Display()
            : base()
        {
        }

        public override void Execute()
        {
            this.DisplayCommand(false);
        }
    }

    internal class DisplayInverse : OpsWindowCommand
    {
        public DisplayInverse()
            : base()
        {
        }

        /// <summary>
        /// Display and DisplayInverse differ only in the inverse flag given to the entry.
        /// </summary>
        public override void Execute()
        {
            this.DisplayCommand(true);
        }
    }

    internal class DisplayInput : OpsWindowCommand
    {
        public DisplayInput()
            : base()
        {
        }

        /// <summary>
        /// Adds an input field linked to a script variable. The line gives the row, the column and
        /// the variable, then either nothing or an io format token, then a prompt taken from the
        /// rest of the line.
        /// </summary>
        public override void Execute()
        {
            int row = 0;
            int col = 0;
            string prompt;
            variable_instance_type V = new variable_instance_type();
            io_format_type ioFormatType = this.EC.ClearIoFormat(true);
            SimToken formatToken = new SimToken(SimTokenType.UNKNOWN);

            if (!this.OpsSimGlobal.WindowActive)
            {
                throw new SimLineException(SimLineExceptionType.NOT_IN_A_WINDOW, this.EC);
            }

            this.EC.get_next_number(ref row, get_value_option_type.ZERO_IS_IGNORED);
            this.EC.get_next_number(ref col, get_value_option_type.ZERO_IS_IGNORED);

            // If get_next_lvalue returns true, no format token is stored and one token is skipped.
            // Otherwise the current token is kept as FormatToken and parsed as the io format,
            // replacing the default from ClearIoFormat.
            if (this.EC.get_next_lvalue(ref V, get_value_option_type.ALPHA_RETURNS_ZERO))
            {
                formatToken = null;
                this.EC.NextToken();
            }
            else
            {
                formatToken = this.EC.Token;
                ioFormatType = this.EC.parse_io_format(this.EC.Token, false);
            }

            prompt = this.EC.format_line(82, '\0', false, false);

            // A window holds at most 64 entries; the check runs after the whole line is parsed and
            // counts text entries too.
            if (this.OpsSimGlobal.WindowEntries.Count >= 64)
            {
                throw new SimLineException(SimLineExceptionType.MAX_INPUTS_PER_WINDOW, this.EC);
            }

            SimWindowEntry entry = new SimWindowEntry();
            entry.Row = row;
            entry.Col = col;
            entry.FormatToken = formatToken;
            entry.IoFormat = ioFormatType;
            entry.Prompt = prompt;
            entry.VarInst = V;
            entry.MagLink = SimMagLinkType.no_mag_link;
            // HasValue makes OpenWindow send the variable's value and makes
            // GetValuesFromSimInputWindow write the answer back.
            entry.HasValue = true;
            this.AddWindowEntry(entry);
        }
    }
}
