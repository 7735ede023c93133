/*
 * Implements the script print commands, which share one print job kept in OpsSimGlobal. A start
 * command opens the job, line and line-feed commands add text to it, and an end command submits it
 * and clears the shared state. PrintActive acts as the lock between these steps: start throws if
 * it is already set, and every append or end throws if it is not, so the calls must run start,
 * then any lines, then end. StartPrintCommand reads the printer numbers and the reference from the
 * script line. OpenPrintJob then picks the backup printer and builds the PrintGeneric job, and
 * PrintLine strips the control codes out of each line as it adds the characters.
 */
using Elmetor.Ops.SIM;
using Elmetor.Ops.SIM.Commands;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Printing;
using Elmetor.PosCore.Extensibility.SIM;

using PC = Elmetor.PosCore;

namespace Elmetor.Ops.SIM.Commands
{
    /// <summary>
    /// Shared helpers for the print command classes below; each subclass only chooses which flags
    /// it passes to them.
    /// </summary>
    internal abstract class OpsPrintCommand : OpsSimCommand
    {
        protected OpsPrintCommand()
            : base()
        {
        }

        /// <summary>
        /// Reads the printer arguments from the current script line and opens a print job. The
        /// first value is read twice: first as a system variable, if the token is one, to get
        /// primaryPrinterNumber, then again from the same position as an integer expression to get
        /// printerNumber. With withStatus, the text after the comma is the reference and no backup
        /// number is read; otherwise an optional backup expression and an optional reference
        /// follow.
        /// </summary>
        public void StartPrintCommand(bool isExtended, bool withStatus)
        {
            value_type v;
            int printerNumber;
            int primaryPrinterNumber = -1;
            int backupPrinterNumber = -1;
            string reference = string.Empty;

            if (this.OpsSimGlobal.PrintActive)
            {
                throw new SimLineException(SimLineExceptionType.PRINT_ALREADY_ACTIVE, this.EC);
            }

            // The flags are set before any parsing, so PrintLine later reads IsExtendedPrint from
            // the job that was started here.
            this.OpsSimGlobal.PrintActive = true;
            this.OpsSimGlobal.IsExtendedPrint = isExtended;
            this.OpsSimGlobal.PrintWithStatus = withStatus;

            // The token position is saved so the system-variable lookup below can be undone and
            // the whole first argument read again as an expression.
            int sof = this.EC.CurrentTokenPosition;

            if (this.EC.Token.IsSystemVariable) 
            {
                variable_instance_type v_inst = this.EC.get_object_instance(false);

                v = Engine.GetSystemVariable(v_inst);

                if (v.IsInteger)
                {
                    primaryPrinterNumber = v.Int;
                }
                else
                {
                    // A system variable that is not an integer leaves the -1 default in place.
                    primaryPrinterNumber = -1;
                }
            }

            // Rewinding here means the first argument is always evaluated from its start, whether
            // or not the system-variable branch ran.
            this.EC.CurrentTokenPosition = sof;
            v = this.EC.evaluate_integer_expression();

            printerNumber = v.Int;

            if (!this.EC.AtEOL)
            {
                this.EC.VerifyCurrentTokenType(SimTokenType.COMMA,
                    PC.Text.PosCoreTransText.Text.GetString(
                    Elmetor.Ops.PosCoreText.EExtensibilityErrorsIds.SEPARATOR_NEEDED_HINT));

                if (withStatus)
                {
                    // With status, everything after the first comma becomes the reference and the
                    // backup field is not parsed.
                    reference = this.EC.format_line(82, '\0', false, false);
                }
                else
                {
                    // A comma straight after the first separator means the backup is left out; it
                    // keeps -1, so OpenPrintJob picks the default.
                    if (this.EC.Token.TokenType != SimTokenType.COMMA)
                    {
                        // PrintOrdrBackup is restored after the evaluation, so any change the
                        // expression evaluation makes to it does not persist.
                        int iSaved = this.OpsSimGlobal.PrintOrdrBackup;

                        v = this.EC.evaluate_integer_expression();

                        this.OpsSimGlobal.PrintOrdrBackup = iSaved;

                        backupPrinterNumber = v.Int;
                    }

                    if (!this.EC.AtEOL)
                    {
                        this.EC.VerifyCurrentTokenType(SimTokenType.COMMA,
                            PC.Text.PosCoreTransText.Text.GetString(
                            Elmetor.Ops.PosCoreText.EExtensibilityErrorsIds.SEPARATOR_NEEDED_HINT));

                        reference = this.EC.format_line(82, '\0', false, false);
                    }
                }
            }

            if (withStatus)
            {
                // Status jobs force 0, which OpenPrintJob treats as no backup printer; this
                // overrides the -1 default.
                backupPrinterNumber = 0;
            }

            // primaryPrinterNumber goes into the printerNum parameter used for the backup lookup,
            // and printerNumber goes into primaryPrinterNum, which is the printer that is read.
            this.OpenPrintJob(primaryPrinterNumber, printerNumber, backupPrinterNumber, reference);
        }

        /// <summary>
        /// Builds the PrintGeneric job in OpsSimGlobal.Generic. A backup of -1 takes the default:
        /// BackupPrinterNum when printerNum equals the receipt, guest check or validation printer
        /// number, and 0 otherwise. For example, printerNum equal to ReceiptPrinterNum with a
        /// backup of -1 gives BackupPrinterNum; a backup of 0 or less after this step leaves
        /// primaryBackupPrinter null.
        /// </summary>
        private void OpenPrintJob(int printerNum, int primaryPrinterNum, int backupPrinterNum, string reference)
        {
            int pbPrinterNum;
            DbPrinter printer = this.OP.DataStore.ReadPrinterByNumber(primaryPrinterNum);

            if (printerNum == this.OP.OpsContext.ReceiptPrinterNum
                || printerNum == this.OP.OpsContext.GuestCheckPrinterNum
                || printerNum == this.OP.OpsContext.ValidationPrinterNum)
            {
                pbPrinterNum = this.OP.OpsContext.BackupPrinterNum;
            }
            else
            {
                pbPrinterNum = 0;
            }

            if (backupPrinterNum == -1)
            {
                backupPrinterNum = pbPrinterNum;
            }

            DbPrinter primaryBackupPrinter = null;
            if (backupPrinterNum > 0)
            {
                primaryBackupPrinter = this.OP.DataStore.ReadPrinterByNumber(backupPrinterNum);
            }

            this.OpsSimGlobal.Generic = new Elmetor.PosCore.Printing.PrintGeneric(
                this.OP.DataStore, printer, primaryBackupPrinter, this.OP.UwsDef, this.OP.CurrentLangId, reference);
        }

        /// <summary>
        /// Adds numOfLineFeeds blank lines to the open job; a null Generic is skipped quietly, but
        /// the active check still applies.
        /// </summary>
        public void PrintLineFeed(int numOfLineFeeds)
        {
            if (!this.OpsSimGlobal.PrintActive)
            {
                throw new SimLineException(SimLineExceptionType.PRINT_NOT_ACTIVE, this.EC);
            }

            if (this.OpsSimGlobal.Generic != null)
            {
                this.OpsSimGlobal.Generic.AddBlankLines(numOfLineFeeds);
            }
        }

        /// <summary>
        /// Sends one line to the open job. The red codes set one attribute for the whole line, then
        /// the characters are added one at a time, with double size switched by codes 17 and 18,
        /// and a line feed follows unless suppressLinefeed is set. A null line adds nothing, not
        /// even the line feed.
        /// </summary>
        public void PrintLine(string printLine, bool suppressLinefeed)
        {
            string s = printLine;
            PosPrinterData.TextAttribute textAttrib = PosPrinterData.TextAttribute.Normal;

            if (!this.OpsSimGlobal.PrintActive)
            {
                throw new SimLineException(SimLineExceptionType.PRINT_NOT_ACTIVE, this.EC);
            }

            if (this.OpsSimGlobal.Generic != null && s != null)
            {
                PosPrinterData.TextAlignment textAlign = PosPrinterData.TextAlignment.Left;

                // The attribute comes from the last red code in the line and applies to every
                // character, including those before that code. For "ab", then 19, then "cd", the
                // whole line is emphasized; for 19, then "ab", then 20, it ends as Normal.
                textAttrib = GetRedOnOffTextAttributeWithinALine(s, textAttrib);
                EnabledMultipleDwOnDwOffTextSizeWithinALine(s, textAttrib, textAlign);

                if (!suppressLinefeed)
                {
                    this.OpsSimGlobal.Generic.AddBlankLines(1);
                }
            }
        }

        /// <summary>
        /// Codes 17 and 18 switch double size on and off inside the line and are not printed. The
        /// red codes 19 and 20 are not printed either. Every other character is printed.
        /// </summary>
        private void EnabledMultipleDwOnDwOffTextSizeWithinALine(string line,
                                                                 PosPrinterData.TextAttribute textAttrib,
                                                                 PosPrinterData.TextAlignment textAlign)
        {
            // Double size always starts off for each line, so a line that ends with code 17 still
            // in effect does not carry it into the next call.
            bool enable2xSize = false;

            for (int c = 0; c < line.Length; c++)
            {
                char ch = line[c];
                switch ((int)ch)
                {
                    case 17:
                        enable2xSize = true;
                        break;
                    case 18:
                        enable2xSize = false;
                        break;
                    case 19:
                    case 20:
                        break;

                    default:
                        {
                            if (enable2xSize)
                            {
                                this.OpsSimGlobal.Generic.Add(true, ch, textAttrib, textAlign);
                            }
                            else
                            {
                                this.OpsSimGlobal.Generic.Add(false, ch, textAttrib, textAlign);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Scans the whole line and returns the attribute left by its last code 19 or 20, or
        /// textAttrib unchanged if neither code appears.
        /// </summary>
        private static PosPrinterData.TextAttribute GetRedOnOffTextAttributeWithinALine(string line, PosPrinterData.TextAttribute textAttrib)
        {
            for (int c = 0; c < line.Length; c++)
            {
                int ch = line[c];
                switch (ch)
                {
                    case 19:
                        textAttrib = PosPrinterData.TextAttribute.Emphasized;
                        break;

                    case 20:
                        textAttrib = PosPrinterData.TextAttribute.Normal;
                        break;

                    default:
                        continue;
                }
            }

            return textAttrib;
        }

        /// <summary>
        /// Closes the open job. With performFF, a form feed and a full cut are added before the job
        /// is submitted, and the second argument is true when the job holds more than one printer.
        /// The state is cleared after submission even when Generic was null, so a new start can
        /// follow.
        /// </summary>
        public void EndPrintCommand(bool performFF)
        {
            if (!this.OpsSimGlobal.PrintActive)
            {
                throw new SimLineException(SimLineExceptionType.PRINT_NOT_ACTIVE, this.EC);
            }

            if (this.OpsSimGlobal.Generic != null)
            {
                if (performFF)
                {
                    this.OpsSimGlobal.Generic.AddFormFeed();
                    this.OpsSimGlobal.Generic.BAddFullCut = true;
                }

                Elmetor.PosCore.Printing.PrintManager.SubmitUnsupervisedJob(this.OpsSimGlobal.Generic,
                                                                           this.OpsSimGlobal.Generic.NumOfPrinters() > 1);
            }

            // ExtechPrint is set true at every end, whatever the start command set it to.
            this.OpsSimGlobal.ExtechPrint = true;
            this.OpsSimGlobal.Generic = null;
            this.OpsSimGlobal.PrintActive = false;
        }
    }

    internal class StartPrint : OpsPrintCommand
    {
        public StartPrint()
            : base()
        {
        }

        /// <summary>
        /// StartPrint and StartExPrint run the same steps: ExtechPrint turned on and a plain job
        /// without status.
        /// </summary>
        public override void Execute()
        {
            this.OpsSimGlobal.ExtechPrint = true;
            this.StartPrintCommand(false, false);
        }
    }

    internal class StartExPrint : OpsPrintCommand
    {
        public StartExPrint()
            : base()
        {
        }

        public override void Execute()
        {
            this.OpsSimGlobal.ExtechPrint = true;
            this.StartPrintCommand(false, false);
        }
    }

    internal class StartLpPrint : OpsPrintCommand
    {
        public StartLpPrint()
            : base()
        {
        }

        /// <summary>
        /// This is the only start variant that sets IsExtendedPrint, which PrintLine passes on to
        /// format_line, and it turns ExtechPrint off.
        /// </summary>
        public override void Execute()
        {
            this.OpsSimGlobal.ExtechPrint = false;
            this.StartPrintCommand(true, false);
        }
    }

    internal class StartlpPrintWithStatus : OpsPrintCommand
    {
        public StartlpPrintWithStatus()
            : base()
        {
        }

        public override void Execute()
        {
        }
    }

    internal class EndPrint : OpsPrintCommand
    {
        public EndPrint()
            : base()
        {
        }

        /// <summary>
        /// EndPrint and EndPrintFf both finish with a form feed and a full cut; EndPrintNoff
        /// submits the job without them.
        /// </summary>
        public override void Execute()
        {
            this.EndPrintCommand(true);
        }
    }

    internal class EndPrintFf : OpsPrintCommand
    {
        public EndPrintFf()
            : base()
        {
        }

        public override void Execute()
        {
            this.EndPrintCommand(true);
        }
    }

    internal class EndPrintNoff : OpsPrintCommand
    {
        public EndPrintNoff()
            : base()
        {
        }

        public override void Execute()
        {
            this.EndPrintCommand(false);
        }
    }

    internal class LineFeed : OpsPrintCommand
    {
        public LineFeed()
            : base()
        {
        }

        /// <summary>
        /// Prints one blank line when nothing follows the command; otherwise it prints the exact
        /// number given.
        /// </summary>
        public override void Execute()
        {
            int n = 1;

            if (!this.EC.AtEOL)
            {
                this.EC.get_next_number(ref n, get_value_option_type.EXACT);
            }

            this.PrintLineFeed(n);
        }
    }

    internal class PrintLine : OpsPrintCommand
    {
        public PrintLine()
            : base()
        {
        }

        /// <summary>
        /// Formats the rest of the line, using extended formatting when the job was started with
        /// StartLpPrint. If a semicolon is left as the current token afterwards, the line feed is
        /// suppressed and the next line stays on the same row.
        /// </summary>
        public override void Execute()
        {
            string s;
            bool noNewLine = false;

            s = this.EC.format_line(200, '\0', false, this.OpsSimGlobal.IsExtendedPrint);

            if (this.EC.Token.TokenType == SimTokenType.semicolon)
            {
                noNewLine = true;
            }

            this.PrintLine(s, noNewLine);
        }
    }

    internal class ListPrint : OpsPrintCommand
    {
        public ListPrint()
            : base()
        {
        }

        /// <summary>
        /// Prints list_size elements of a list variable, one per line, starting from the element
        /// that get_next_list leaves in vinst. verify_list_size checks the size against the list
        /// before any output. The loop advances vinst.element by one each time, so a size of 0
        /// prints nothing.
        /// </summary>
        public override void Execute()
        {
            variable_instance_type vinst = new variable_instance_type();
            string s = "";
            value_type v;
            int list_size = 0;

            this.EC.get_next_number(ref list_size, get_value_option_type.ZERO_IS_IGNORED);
            this.EC.get_next_list(ref vinst, get_value_option_type.EXACT);
            this.EC.verify_list_size(list_size, vinst);

            for (int i = 0; i < list_size; i++)
            {
                v = this.EC.assign_variable_to_value(vinst);

                s = this.EC.format_value(v, null, false);
                this.PrintLine(s, false);

                vinst.element += 1;
            }
        }
    }
}
