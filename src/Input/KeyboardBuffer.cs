using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using System.Windows;
using System.Windows.Forms;

namespace Elmetor.Ops.Input
{
    /// <summary>
    /// Typing buffer that applies an optional format mask, letter case and a byte length limit to
    /// cashier input.
    /// </summary>
    public class KeyboardBuffer
    {
        #region Returning UPA code
        /// <summary>
        /// Each pattern tests one character, so it matches when that single character is in the
        /// class.
        /// </summary>
        private System.Text.RegularExpressions.Regex numeric_pattern = new System.Text.RegularExpressions.Regex("[0-9]");
        private System.Text.RegularExpressions.Regex numericorspace_pattern = new System.Text.RegularExpressions.Regex("[0-9 ]");
        private System.Text.RegularExpressions.Regex alpha_pattern = new System.Text.RegularExpressions.Regex("[a-zA-Z]");
        private System.Text.RegularExpressions.Regex alphanumeric_pattern = new System.Text.RegularExpressions.Regex("[0-9a-zA-Z ]");
        /// <summary>
        /// Limit in UTF-8 bytes, not characters, checked before each character is added.
        /// </summary>
        public int KeyboardMaxCount = 50;

        /// <summary>
        /// m_TextMask holds one marker per character of m_Text: this one for a typed character, the
        /// decoration marker for one copied from the format.
        /// </summary>
        private const char userInputCharIndicator = 'x';
        private const char decorationInputCharIndicator = '-';
        /// <summary>
        /// m_TextShift holds one marker per character of m_Text recording the shift state when that
        /// character was added; Backspace restores the shift from it.
        /// </summary>
        private const char shiftOnIndicator = 'A';
        private const char shiftOffIndicator = 'a';
        private const char shiftNullIndicator = ' ';

        /// <summary>
        /// Format command characters change letter case and take no buffer position.
        /// </summary>
        private const char clearToLowerCaseChar = '<';
        private const char clearToUpperCaseChar = '>';
        private const char autocapitalizeChar = '^';
        private const char cashierInputChar = '?';
        /// <summary>
        /// Format input characters each take one typed character.
        /// </summary>
        private const char upperAlphaChar = 'A';
        private const char alphabeticChar = 'L';
        private const char zeroNumericChar = '0';
        private const char oneNumericChar = '9';

        /// <summary>
        /// m_Text, m_TextMask and m_TextShift are meant to stay the same length, since Backspace
        /// removes one from each together.
        /// </summary>
        private StringBuilder m_Text = new StringBuilder();
        private StringBuilder m_TextMask = new StringBuilder();
        private StringBuilder m_TextShift = new StringBuilder();
        private Boolean ? m_ShiftOn;
        /// <summary>Returns the combined keyboard text.</summary>
        public string Text
        {
            get
            {
                return m_Text.ToString();
            }
        }

        /// <summary>
        /// This property, when true turns on buffer masking.  No buffer content is displayed.
        /// </summary>
        public bool KeyboardMasked = false;

        /// <summary>
        /// This property, when true turns on buffer numeric only.  Non-numeric characters are ignored.
        /// </summary>
        public bool KeyboardNumericOnly = false;

        /// <summary>
        /// if shift key is pressed, buffer is in shift state.
        /// </summary>
        public bool KeyboardShift = false;

        /// <summary>
        /// if capslock key is pressed, buffer is in capslock state.
        /// </summary>
        public bool CapsLockBit = false;

        public bool IsDefaultKeyboard = false;

        /// <summary>
        /// True when Symphony has physical keyboard in use, not the virtual on-screen keyboard.
        /// </summary>
        public bool PhysicalKeyboardInUse;

        private String m_DisplayedFormat;

        /// <summary>
        /// A backslash in the format makes the next format character a literal, even when it is a
        /// command or input character.
        /// </summary>
        private bool IsEscapeCharacter(char value)
        {
            if (value == '\\')
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Determines if a character is one of the command display formats.
        /// </summary>
        /// <param name="ch">Format character to check.</param>
        /// <returns>True if the format is a command character.</returns>
        public bool IsCommandCharacter(char ch)
        {
            // Check for all command characters.
            if (ch == clearToLowerCaseChar)
            {
                return true;
            }
            else if (ch == clearToUpperCaseChar)
            {
                return true;
            }
            else if (ch == autocapitalizeChar)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Determines if a character is one of the input formats.
        /// </summary>
        /// <param name="value">Format character to check.</param>
        /// <returns>True if the format is an input device format.</returns>
        private bool IsFormatCharacter(char value)
        {
            // Check for all input formats.
            if (value == cashierInputChar)
            {
                return true;
            }
            else if (value == upperAlphaChar)
            {
                return true;
            }
            else if (value == alphabeticChar)
            {
                return true;
            }
            else if (value == zeroNumericChar)
            {
                return true;
            }
            else if (value == oneNumericChar)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Converts the format to an appropriate screen display character.
        /// </summary>
        /// <param name="value">Format character to convert.</param>
        /// <returns>The screen display command represented by the format character.</returns>
        private char FormatCharacterForDisplay(char value)
        {
            // Convert the format characters into screen display characters.
            if (value == cashierInputChar)
            {
                return ' ';
            }
            else if (value == upperAlphaChar)
            {
                return '_';
            }
            else if (value == alphabeticChar)
            {
                return '_';
            }
            else if (value == zeroNumericChar)
            {
                return '#';
            }
            else if (value == oneNumericChar)
            {
                return '#';
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Determines if the input source character has a format that complies. 
        /// </summary>
        /// <param name="source">Source character to check.</param>
        /// <param name="format">Format character to check.</param>
        /// <returns>True if the source and format comply; otherwise false.</returns>
        private bool InputConforms(char source, char format)
        {
            // Cashier format accepts all characters.
            if (format == cashierInputChar)
            {
                return true;
            }
            else if (format == zeroNumericChar && this.numeric_pattern.IsMatch(source.ToString()))
            {
                return true;
            }
            else if (format == oneNumericChar && this.numericorspace_pattern.IsMatch(source.ToString()))
            {
                return true;
            }
            else if (format == alphabeticChar && this.alpha_pattern.IsMatch(source.ToString()))
            {
                return true;
            }
            else if (format == upperAlphaChar && this.alphanumeric_pattern.IsMatch(source.ToString()))
            {
                // Only ASCII letters and digits pass the letter checks, so accented letters are
                // rejected by 'L' and 'A'.
                return true;
            }

            return false;
        }

        /// <summary>
        /// All data input to the buffer is combined and the format is applied here. 
        /// </summary>
        public string ResultText
        {
            // Re-walks the stored text against the format and returns it, stopping at the first
            // stored character that fails its input position.
            get
            {
                // If a format is used, reformat the combined buffer.
                if (this.DisplayedFormat != null)
                {
                    Int32 sourceIndex = 0;
                    Int32 formatIndex = 0;
                    String text = this.m_Text.ToString();
                    StringBuilder formattedText = new StringBuilder();

                    // Text past the end of the format is appended unchanged.
                    while (sourceIndex < text.Length)
                    {
                        if (formatIndex < DisplayedFormat.Length)
                        {
                            // Check for commands.
                            if (IsCommandCharacter(this.DisplayedFormat[formatIndex]))
                            {
                                // Walking the format replays its case commands into the shared
                                // display state, so reading this property changes how later typed
                                // letters are handled.
                                this.m_DisplayState.HandleCommandCharacter(this.DisplayedFormat[formatIndex++]);
                            }
                            // Check for input.
                            else if (IsFormatCharacter(this.DisplayedFormat[formatIndex]))
                            {
                                // Input not matches format.
                                if (!this.InputConforms(text[sourceIndex], this.DisplayedFormat[formatIndex]))
                                {
                                    // Done building the formatted string.
                                    break;
                                }
                                formattedText.Append(text[sourceIndex++]);
                                formatIndex++;
                            }
                            // Check for escape sequences.
                            else if (IsEscapeCharacter(this.DisplayedFormat[formatIndex]))
                            {
                                // Both the backslash and the escaped character are consumed; the
                                // escaped character takes one buffer position.
                                formatIndex++;
                                // Display the escape character.
                                formattedText.Append(this.DisplayedFormat[formatIndex++]);
                                sourceIndex++;
                            }
                            // Output the format static charcters.
                            else
                            {
                                // Static format characters are already in the buffer as
                                // decorations, so each one also moves past one stored character.
                                formattedText.Append(this.DisplayedFormat[formatIndex++]);
                                sourceIndex++;
                            }
                        }
                        else
                        {
                            // Continue to append the buffer string length.
                            formattedText.Append(text[sourceIndex++]);
                        }
                    }
                    return formattedText.ToString();
                }

                // Display the buffer un formatted.
                return m_Text.ToString();
            }
        }

        /// <summary>
        /// Converts the buffer contents for displaying.
        /// </summary>
        public string DisplayedText
        {
            // Like ResultText, but also shows the rest of the format as placeholders, for example
            // format "000-00" with "12" stored shows "12#-##".
            get
            {
                // If a format is used, reformat the combined buffer.
                if (this.DisplayedFormat != null && !this.KeyboardMasked)
                {
                    Int32 sourceIndex = 0;
                    Int32 formatIndex = 0;
                    String text = this.m_Text.ToString();
                    StringBuilder formattedText = new StringBuilder();

                    while (sourceIndex < text.Length)
                    {
                        if (formatIndex < DisplayedFormat.Length)
                        {
                            // Check for commands.
                            if (IsCommandCharacter(this.DisplayedFormat[formatIndex]))
                            {
                                this.m_DisplayState.HandleCommandCharacter(this.DisplayedFormat[formatIndex++]);
                            }
                            // Check for input.
                            else if (IsFormatCharacter(this.DisplayedFormat[formatIndex]))
                            {
                                // Input not matches format.
                                if (!this.InputConforms(text[sourceIndex], this.DisplayedFormat[formatIndex]))
                                {
                                     // Done building the formatted string.
                                    break;
                                }
                                formattedText.Append(text[sourceIndex++]);
                                formatIndex++;
                            }
                            // Check for escape sequences.
                            else if (IsEscapeCharacter(this.DisplayedFormat[formatIndex]))
                            {
                                formatIndex++;
                                // Display the escape character.
                                formattedText.Append(this.DisplayedFormat[formatIndex++]);
                                sourceIndex++;
                            }
                            // Output the format static charcters.
                            else
                            {
                                formattedText.Append(this.DisplayedFormat[formatIndex++]);
                                sourceIndex++;
                            }
                        }
                        else
                        {
                            // Continue to append the buffer string length.
                            formattedText.Append(text[sourceIndex++]);
                        }
                    }

                    // Fills the unused part of the format: input positions become placeholders,
                    // commands are skipped and literals are shown.
                    while (formatIndex < DisplayedFormat.Length)
                    {
                        if (IsCommandCharacter(this.DisplayedFormat[formatIndex]))
                        {
                            formatIndex++;
                        }
                        else if (IsFormatCharacter(this.DisplayedFormat[formatIndex]))
                        {
                            formattedText.Append(FormatCharacterForDisplay(this.DisplayedFormat[formatIndex++]));
                        }
                        else if (IsEscapeCharacter(this.DisplayedFormat[formatIndex]))
                        {
                            formatIndex++;
                            // Output the static format characters.
                            formattedText.Append(this.DisplayedFormat[formatIndex++]);
                        }
                        else
                        {
                            formattedText.Append(this.DisplayedFormat[formatIndex++]);
                        }
                    }
                    return formattedText.ToString();
                }

                // If input is to be masked substitute an asterisk for every character.
                if (this.KeyboardMasked)
                {
                    return new string('*', this.m_Text.Length);
                }

                // If no format was applied return the combined buffer text.
                return m_Text.ToString();
            }
        }

        /// <summary>
        /// Maximum number of characters the buffer stores.
        /// </summary>
        public const int MAX_BUFFER = 50;
        #endregion Returning UPA code

        #region Input Source

        /// <summary>
        /// Identifies input state transition commands.
        /// </summary>
        /// <param name="command">The ops command to check.</param>
        /// <param name="acceptClearKeyOnEmpty">Specifies if the clear key generates a value change.</param>
        /// <returns>True if the command mutates buffer data, otherwise false.</returns>
        public bool IsKeyboardCommand(OpsCommand command, bool acceptClearKeyOnEmpty)
        {
            // Reports whether a command would change the buffer, without changing it.
            switch (command.Command)
            {
                // Backspace will move the display..
                case OpsCommandType.Backspace:
                // Character input..
                case OpsCommandType.AsciiData:
                case OpsCommandType.AsciiDataSet:
                // Alpha shift..
                case OpsCommandType.Shift:
                    return true;

                case OpsCommandType.ClearKey:
                    if (acceptClearKeyOnEmpty)
                    {
                        return true;
                    }
                    else
                    {
                        // Clear on an empty buffer counts only when the caller asks for it.
                        return (this.m_Text.Length > 0);
                    }
            }

            return (false);
        }

        /// <summary>
        /// Used to mutate the buffer data.
        /// </summary>
        /// <param name="command">Buffer mutation command to process.</param>
        /// <returns>True of the command was recognized, otherwise false.</returns>
        public bool ProcessCommand(OpsCommand command)
        {
            // Macro text skips the case handling and is appended as sent.
            bool IsMacro = command.Data is MacroText;

            if (command.Command == OpsCommandType.AsciiData)
            {
                // The first physical keystroke sets PhysicalKeyboardInUse and it is never cleared
                // here, so later Add and Check calls also treat input as physical.
                if (command.Data is PhysicalKeyboard)
                {
                    PhysicalKeyboardInUse = true;
                    this.AddInternal(command.Text, this.PhysicalKeyboardInUse, true);
                    return true;
                }
                else
                {
                    this.AddInternal(command.Text, false, true, IsMacro);
                    return true;
                }
            }
            else if (command.Command == OpsCommandType.AsciiDataSet)
            {
                // wipe out any previous data.
                this.Reset();

                if (command.Data is PhysicalKeyboard)
                {
                    PhysicalKeyboardInUse = true;
                    this.AddInternal(command.Text, this.PhysicalKeyboardInUse, true);
                    return true;
                }
                else
                {
                    this.AddInternal(command.Text, false, true, IsMacro);
                    return true;
                }
            }
            else if (command.Command == OpsCommandType.Backspace)
            {
                // Drop the last character entered.
                if (this.m_Text.Length == 0)
                {
                    return false;
                }

                // Keep removing trailing format characters.
                while (this.m_TextMask.Length > 0 && m_TextMask[this.m_TextMask.Length - 1] == decorationInputCharIndicator)
                {
                    // Drop the last character entered.
                    this.m_Text.Remove(m_Text.Length - 1, 1);
                    this.m_TextMask.Remove(m_TextMask.Length - 1, 1);
                    // The shift state goes back to what it was when the removed character was
                    // added.
                    if (m_TextShift[this.m_TextShift.Length - 1] == shiftOnIndicator)
                    {
                        this.m_ShiftOn = true;
                    }
                    else if (m_TextShift[this.m_TextShift.Length - 1] == shiftOffIndicator)
                    {
                        this.m_ShiftOn = false;
                    }
                    else
                    {
                        this.m_ShiftOn = null;
                    }
                    this.m_TextShift.Remove(m_TextShift.Length - 1, 1);
                };

                // Remove one real character.
                if (this.m_TextMask.Length > 0 && m_TextMask[this.m_TextMask.Length - 1] == userInputCharIndicator)
                {
                    // Drop the last character entered.
                    this.m_Text.Remove(m_Text.Length - 1, 1);
                    this.m_TextMask.Remove(m_TextMask.Length - 1, 1);
                    if (m_TextShift[this.m_TextShift.Length - 1] == shiftOnIndicator)
                    {
                        this.m_ShiftOn = true;
                    }
                    else if (m_TextShift[this.m_TextShift.Length - 1] == shiftOffIndicator)
                    {
                        this.m_ShiftOn = false;
                    }
                    else
                    {
                        this.m_ShiftOn = null;
                    }
                    this.m_TextShift.Remove(m_TextShift.Length - 1, 1);
                }

                // If the input buffer is empty, reset the keyboard mask and display state.
                if (this.m_Text.Length == 0)
                {
                    this.Reset();

                    if (command.Data is PhysicalKeyboard)
                    {
                        this.PhysicalKeyboardInUse = true;
                        this.AddInternal(command.Text, this.PhysicalKeyboardInUse, true);
                    }
                    else
                    {
                        this.AddInternal(command.Text, false, true);
                    }
                    return true;
                }

                return true;
            }
            else if (command.Command == OpsCommandType.Shift)
            {
                // Shift starts from no state and turns on; after that each press toggles it.
                if (!this.m_ShiftOn.HasValue)
                {
                    this.m_ShiftOn = true;
                }
                else if (this.m_ShiftOn == true)
                {
                    this.m_ShiftOn = false;
                }
                else
                {
                    this.m_ShiftOn = true;
                }

                return true;
            }
            else if (command.Command == OpsCommandType.ClearKey)
            {
                // Clear the input buffer, only if it is not already empty.
                if (this.m_Text.Length == 0)
                {
                    return false;
                }

                this.Reset();

                return true;
            }

            // Unknown command.
            return false;
        }

        /// <summary>
        /// Adds text to the keyboard buffer.  This is the version that should be called by higher layers.
        /// </summary> 
        /// <param name="text">The text to add</param>
        public void Add(string text)
        {
            this.AddInternal(text, this.PhysicalKeyboardInUse, false);
        }

        /// <summary>
        /// Adds text with case handling applied.
        /// </summary>
        public void Check(string text)
        {
            this.AddInternal(text, this.PhysicalKeyboardInUse, true);
        }

        private void AddInternal(string text, bool IsPhysicalKeyboard, bool AllowInputCorrections)
        {
            this.AddInternal(text, IsPhysicalKeyboard, AllowInputCorrections, false);
        }
        /// <summary>
        /// Gives one character to the buffer at a time.
        /// </summary>
        /// <param name="text">The text to add</param>
        /// <param name="AllowInputCorrections">If true, characters pass through the display state, otherwise they are appended as typed.</param>
        private void AddInternal(string text, bool IsPhysicalKeyboard, bool AllowInputCorrections, bool isMacro)
        {
            Int32 sourceIndex = 0;
            Int32 charCount = 0;

            // If a format is used, reformat the combined buffer.
            if (this.DisplayedFormat != null)
            {
                 Int32 formatIndex = 0;
                  String prevText = this.m_Text.ToString();
                 StringBuilder formattedText = new StringBuilder();
                    // This pass only replays the format's case commands and moves formatIndex;
                    // formattedText is not used afterwards.
                    while (sourceIndex < prevText.Length)
                    {
                        if (formatIndex < DisplayedFormat.Length)
                        {
                            // Check for commands.
                            if (IsCommandCharacter(this.DisplayedFormat[formatIndex]))
                            {
                                this.m_DisplayState.HandleCommandCharacter(this.DisplayedFormat[formatIndex++]);
                            }
                            // Check for input.
                            else if (IsFormatCharacter(this.DisplayedFormat[formatIndex]))
                            {
                                // Input not matches format.
                                if (!this.InputConforms(prevText[sourceIndex], this.DisplayedFormat[formatIndex]))
                                {
                                    // Done building the formatted string.
                                    break;
                                }
                                formattedText.Append(prevText[sourceIndex++]);
                                formatIndex++;
                            }
                            // Check for escape sequences.
                            else if (IsEscapeCharacter(this.DisplayedFormat[formatIndex]))
                            {
                                formatIndex++;
                                // Display the escape character.
                                formattedText.Append(this.DisplayedFormat[formatIndex++]);
                                sourceIndex++;
                            }
                            // Output the format static charcters.
                            else
                            {
                                formattedText.Append(this.DisplayedFormat[formatIndex++]);
                                sourceIndex++;
                            }
                        }
                        else
                        {
                            // Continue to append the buffer string length.
                            formattedText.Append(prevText[sourceIndex++]);
                        }
                    }
                // sourceIndex is reused, now as the position in the new text.
                sourceIndex = 0;

                while (sourceIndex < text.Length)
                {
                    // See if the string can hold the result.
                    charCount = Encoding.UTF8.GetByteCount(this.m_Text.ToString());

                    // Don't allow more input.
                    if ((charCount == (this.KeyboardMaxCount - 1))
                        && (Encoding.UTF8.GetByteCount(text[sourceIndex].ToString()) > 1))
                    {
                        break;
                    }
                    else if (charCount >= this.KeyboardMaxCount)
                    {
                        break;
                    }
                    else if (formatIndex < DisplayedFormat.Length)
                    {
                        // Check for commands.
                        if (IsCommandCharacter(this.DisplayedFormat[formatIndex]))
                        {
                                // Command characters change the case state without using up any
                                // input.
                                this.m_DisplayState.HandleCommandCharacter(this.DisplayedFormat[formatIndex++]);
                        }
                        // Check for input.
                        else if (IsFormatCharacter(this.DisplayedFormat[formatIndex]))
                        {
                            // Input matches format.
                            if (this.InputConforms(text[sourceIndex], this.DisplayedFormat[formatIndex]))
                            {
                                char value = text[sourceIndex++];

                                if (AllowInputCorrections)
                                {

                                    bool tempCapsLockBit = this.CapsLockBit;
                                    bool tempIsDefaultKeyboard = this.IsDefaultKeyboard;

                                    // The uppercase path is only taken while shift is on and the
                                    // character would change when uppercased.
                                    if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == true && (Convert.ToString(value).ToUpper() != Convert.ToString(value)))
                                    {
                                        this.m_DisplayState.ProcessCharacter(value, ref this.m_Text, true, IsPhysicalKeyboard, tempIsDefaultKeyboard, tempCapsLockBit, isMacro);
                                    }
                                    else if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == false)
                                    {
                                        this.m_DisplayState.ProcessCharacter(value, ref this.m_Text, false, IsPhysicalKeyboard, tempIsDefaultKeyboard, tempCapsLockBit, isMacro);
                                    }
                                    else
                                    {
                                        this.m_DisplayState.ProcessCharacter(value, ref this.m_Text, false, IsPhysicalKeyboard, tempIsDefaultKeyboard, tempCapsLockBit, isMacro);
                                    }
                                }
                                else
                                {
                                    this.m_Text.Append(value);
                                }

                                // Every stored character gets a mask marker and a shift marker,
                                // keeping the three buffers the same length.
                                this.m_TextMask.Append(userInputCharIndicator);
                                if(this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == true)
                                {
                                    this.m_TextShift.Append(shiftOnIndicator);
                                }
                                else if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == false)
                                {
                                    this.m_TextShift.Append(shiftOffIndicator);
                                }
                                else
                                {
                                    this.m_TextShift.Append(shiftNullIndicator);
                                }
                                formatIndex++;
                            }
                            else
                            {
                                // Ignore the input character because it does not match the format.
                                sourceIndex++;
                            }
                        }
                        // Check for escape sequences.
                        else if (IsEscapeCharacter(this.DisplayedFormat[formatIndex]))
                        {
                            formatIndex++;
                            // Ignore input character that is in the escape sequence.
                            if (text[sourceIndex] == this.DisplayedFormat[formatIndex])
                            {
                                sourceIndex++;
                            }
                            // Append the escape character.
                            this.m_Text.Append(this.DisplayedFormat[formatIndex]);
                            this.m_TextMask.Append(decorationInputCharIndicator);
                            formatIndex++;
                            if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == true)
                            {
                                this.m_TextShift.Append(shiftOnIndicator);
                            }
                            else if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == false)
                            {
                                this.m_TextShift.Append(shiftOffIndicator);
                            }
                            else
                            {
                                this.m_TextShift.Append(shiftNullIndicator);
                            }
                        }
                        else
                        {
                            // Ignore input character that is in the format.
                            if (text[sourceIndex] == this.DisplayedFormat[formatIndex])
                            {
                                sourceIndex++;
                            }
                            // Append the format character.
                            this.m_Text.Append(this.DisplayedFormat[formatIndex]);
                            this.m_TextMask.Append(decorationInputCharIndicator);
                            formatIndex++;
                            if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == true)
                            {
                                this.m_TextShift.Append(shiftOnIndicator);
                            }
                            else if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == false)
                            {
                                this.m_TextShift.Append(shiftOffIndicator);
                            }
                            else
                            {
                                this.m_TextShift.Append(shiftNullIndicator);
                            }
                        }
                    }
                    else
                    {
                        char value = text[sourceIndex++];

                        if (AllowInputCorrections)
                        {
                            bool tempCapsLockBit = this.CapsLockBit;
                            bool tempIsDefaultKeyboard = this.IsDefaultKeyboard;

                            if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == true && (Convert.ToString(value).ToUpper() != Convert.ToString(value)))
                            {
                                this.m_DisplayState.ProcessCharacter(value, ref this.m_Text, true, IsPhysicalKeyboard, tempIsDefaultKeyboard, tempCapsLockBit, isMacro);
                            }
                            else if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == false)
                            {
                                this.m_DisplayState.ProcessCharacter(value, ref this.m_Text, false, IsPhysicalKeyboard, tempIsDefaultKeyboard, tempCapsLockBit, isMacro);
                            }
                            else
                            {
                                this.m_DisplayState.ProcessCharacter(value, ref this.m_Text, false, IsPhysicalKeyboard, tempIsDefaultKeyboard, tempCapsLockBit, isMacro);
                            }
                        }
                        else
                        {
                            this.m_Text.Append(value);
                        }
                        this.m_TextMask.Append(userInputCharIndicator);
                        if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == true)
                        {
                            this.m_TextShift.Append(shiftOnIndicator);
                        }
                        else if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == false)
                        {
                            this.m_TextShift.Append(shiftOffIndicator);
                        }
                        else
                        {
                            this.m_TextShift.Append(shiftNullIndicator);
                        }
                    }
                }
            }
            else
            {
                // Without a format only the byte limit and the case handling apply.
                while (sourceIndex < text.Length)
                {
                    // See if the string can hold the result.
                    charCount = Encoding.UTF8.GetByteCount(this.m_Text.ToString());

                    // Don't allow more input.
                    if ( (charCount == (this.KeyboardMaxCount - 1)) )
                    {
                        if (Encoding.UTF8.GetByteCount(text[sourceIndex].ToString()) > 1)
                            break;
                    }
                    
                    if (charCount >= this.KeyboardMaxCount)
                    {
                        break;
                    }

                        char value = text[sourceIndex++];

                        if (AllowInputCorrections)
                        {
                            bool tempCapsLockBit = this.CapsLockBit;
                            bool tempIsDefaultKeyboard = this.IsDefaultKeyboard;

                            if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == true && (Convert.ToString(value).ToUpper() != Convert.ToString(value)))
                            {
                                this.m_DisplayState.ProcessCharacter(value, ref this.m_Text, true, IsPhysicalKeyboard, tempIsDefaultKeyboard, tempCapsLockBit, isMacro);
                            }
                            else if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == false)
                            {
                                this.m_DisplayState.ProcessCharacter(value, ref this.m_Text, false, IsPhysicalKeyboard, tempIsDefaultKeyboard, tempCapsLockBit, isMacro);
                            }
                            else
                            {
                                this.m_DisplayState.ProcessCharacter(value, ref this.m_Text, false, IsPhysicalKeyboard, tempIsDefaultKeyboard, tempCapsLockBit, isMacro);
                            }
                        }
                        else
                        {
                            this.m_Text.Append(value);
                        }
                        this.m_TextMask.Append(userInputCharIndicator);
                        if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == true)
                        {
                            this.m_TextShift.Append(shiftOnIndicator);
                        }
                        else if (this.m_ShiftOn.HasValue == true && (bool)this.m_ShiftOn == false)
                        {
                            this.m_TextShift.Append(shiftOffIndicator);
                        }
                        else
                        {
                            this.m_TextShift.Append(shiftNullIndicator);
                        }
                    
                }

            }
        }

        /// <summary>
        /// Clears the buffer.
        /// </summary>
        public void Reset()
        {
            // Clears the text and mask and the case state; m_TextShift keeps its old markers.
            this.m_Text.Remove(0, this.m_Text.Length);

            this.m_TextMask.Remove(0, this.m_TextMask.Length);

            this.m_ShiftOn = null;

            this.m_DisplayState.Reset();
        }

        #endregion
        #region Inline formatting

        /*
         * This region contains support needed to support inline formatting during text entry.  Inline formatting is
         * intended to bias a text input field to a pre-defined format without requiring the application to parse user 
         * input afterwards.
         */

        internal string DisplayedFormat
        {
            get
            {
                return this.m_DisplayedFormat;
            }
            set
            {
                this.m_DisplayedFormat = value;
            }
        }

        #endregion

        #region Keyboard formatting state

        /// <summary>
        /// Case state derived from the format's command characters and the last typed character.
        /// </summary>
        internal class KeyboardDisplayState
        {
            /// <summary> Initializes a new instance of the <see cref="KeyboardDisplayState"/> class. </summary>
            internal KeyboardDisplayState()
            {
                this.Reset();
            }

            /// <summary>
            /// Resets the state to its initial value.
            /// </summary>
            internal void Reset()
            {
                // Starts as if after a space, so the first character counts as the start of a
                // word.
                this.lastWasSpace = true;
                this.usingUpperCase = false;
                this.usingLowerCase = false;
                this.usingFirstUpperCase = false;
            }

            /// <summary>
            /// Handles format command characters.
            /// </summary>
            /// <param name="ch">Format character specifier to handle.</param>
            internal void HandleCommandCharacter(char ch)
            {
                // The three case modes are exclusive; each command sets one and clears the other
                // two.
                if (ch == clearToLowerCaseChar)
                {
                    // Clear all the upper states.
                    this.usingFirstUpperCase = false;

                    // No need to wipe out other state toggles because they are mutually exclusive.
                    this.usingLowerCase = true;
                    this.usingUpperCase = false;
                }
                else if (ch == clearToUpperCaseChar)
                {
                    // Clear all the lower states.
                    this.usingFirstUpperCase = false;

                    // No need to wipe out other state toggles because they are mutually exclusive.
                    this.usingLowerCase = false;
                    this.usingUpperCase = true;
                }
                else if (ch == autocapitalizeChar)
                {
                    // Use any first character that is input and make it upper case.
                    this.usingFirstUpperCase = true;

                    // No need to wipe out other state toggles because they are mutually exclusive.
                    this.usingLowerCase = false;
                    this.usingUpperCase = false;
                }
            }

            /*
             * This function looks at the character the user typed, and based upon the casing directives
             * at hand, determines how to append the character to the result buffer.
             */

            /// <summary> Processes the character. </summary>
            /// <param name="value"> The value. </param>
            /// <param name="resultText"> [in,out] The result text. </param>
            internal void ProcessCharacter(char value, ref StringBuilder resultText, bool shiftHasValue, bool IsPhyicalKeyboard, bool DefaultKeyboard, bool CapsLockBitCheck, bool isMacro)
            {
               // Macro and physical-keyboard input is stored as given; case rules only apply to
               // the default on-screen keyboard.
               if (isMacro) {
                    resultText.Append(value);
                }
                else if (IsPhyicalKeyboard)
                {
                    resultText.Append(value);
                }
                else if (DefaultKeyboard)
                {
                    // On the default keyboard, caps lock and shift cancel each other: exactly one
                    // of them gives uppercase, both or neither give lowercase.
                    if (CapsLockBitCheck && !shiftHasValue)
                    {
                        resultText.Append(Convert.ToString(value).ToUpper());
                    }
                    else if (CapsLockBitCheck && shiftHasValue)
                    {
                        resultText.Append(Convert.ToString(value).ToLower());
                    }
                    else if (!CapsLockBitCheck && shiftHasValue)
                    {
                        resultText.Append(Convert.ToString(value).ToUpper());
                    }
                    else
                    {
                        resultText.Append(Convert.ToString(value).ToLower());
                    }
                }
                else{
                    resultText.Append(value);
                }

                // Determine if the last input character was a space.
                if (value == ' ')
                {
                    this.lastWasSpace = true;
                }
                else
                {
                    this.lastWasSpace = false;
                }
            }

            public bool lastWasSpace;

            public bool usingUpperCase;

            public bool usingLowerCase;

            public bool usingFirstUpperCase;
        }

        private KeyboardDisplayState m_DisplayState = new KeyboardDisplayState();
        #endregion
    }
}
