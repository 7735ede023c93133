/*
 * Parses a file-open statement: a target variable, a file name, one or more access modes joined by
 * "and", then optional LOCAL and UNICODE keywords, each after a delimiter. The modes are folded
 * into a bit mask. OpenFile claims a table slot and returns a one-based file number, or 0 if the
 * open failed. That number is stored in the variable.
 */
using System;
using Elmetor.Ops.SIM;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FOpen : OpsFileCommand
    {
        public override void Execute()
        {
            SIM::variable_instance_type fileVariable = new SIM::variable_instance_type();
            SIM::value_type fileName = new SIM::value_type();
            SIM::value_type fileNumer = new SIM::value_type();
            string tmpFileName;
            int mode = 0;
            bool local = false;
            bool unicode = false;

            // The open-file count is tested before any operand is parsed, so this error wins even
            // over a malformed statement.
            if (Global.FileIoNumOpenFiles > 10)
            {
                throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_IOERR_MAX_OPEN_FILES, EC);
            }

            EC.get_next_lvalue(ref fileVariable, SIM::get_value_option_type.CHECK_OPTION);
            EC.get_next_string(ref fileName, SIM::get_value_option_type.CHECK_OPTION);

            while (true)
            {
                if (EC.Token.TokenType != SIM::SimTokenType.SIM_TOKEN_IDENT)
                {
                    throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_INVALID_OPEN_MODE, EC);
                }

                string modeIdentifier = EC.Token.LowerCaseText;

                // Modes accumulate as bits, so "read and write" gives 6 and "write and append"
                // gives 3; repeating a mode changes nothing.
                if (modeIdentifier.Equals("read"))
                {
                    mode |= 4;
                }
                else if (modeIdentifier.Equals("write"))
                {
                    mode |= 2;
                }
                else if (modeIdentifier.Equals("append"))
                {
                    mode |= 1;
                }
                else
                {
                    throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_INVALID_OPEN_MODE, EC);
                }

                EC.NextToken();
                // A delimiter ends the mode list and leads into the optional keyword loop below.
                if (EC.AtEOL || EC.Token.TokenType == SIM::SimTokenType.SIM_TOKEN_DELIM)
                {
                    break;
                }

                if (!EC.Token.LowerCaseText.Equals("and"))
                {
                    throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_INVALID_OPEN_MODE, EC);
                }

                EC.NextToken();
            }

            // Optional trailing keywords LOCAL and UNICODE, each one following a delimiter.
            while (EC.Token.TokenType == SIM::SimTokenType.SIM_TOKEN_DELIM)
            {
                EC.NextToken();

                string endOfStatement = EC.Token.LowerCaseText;

                if (endOfStatement.Equals("local"))
                {
                    local = true;
                }
                else if (endOfStatement.Equals("unicode"))
                {
                    // Bit 8 is sent to the service inside the mode mask, while the flag makes
                    // OpenFile build a Unicode file object.
                    mode |= 8;
                    unicode = true;
                }
                else
                {
                    throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_INVALID_OPEN_MODE, EC);
                }

                EC.NextToken();
                if (EC.AtEOL)
                {
                    break;
                }
            }

            // The name length is checked only after all modes are parsed, so a bad mode word is
            // reported first.
            if (fileName.Str.Length > 128)
            {
                throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_FILE_NAME_TOO_LONG, EC);
            }

            tmpFileName = fileName.Str;
            fileNumer.Int = OpenFile(tmpFileName, mode, local, unicode);
            // The variable receives 0 when the open failed.
            EC.assign_value_to_variable(fileVariable, fileNumer);
        }
    }
}
