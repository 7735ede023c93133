/*
 * Parses a file-lock statement and passes the collected flags to LockFile. The statement is a file
 * number followed by one or more of preventread, preventwrite and nonblock, joined by "and".
 */
using Elmetor.Ops.SIM;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FLock : OpsFileCommand
    {
        public override void Execute()
        {
            int fileNumber;
            bool lockRead = false;
            bool lockWrite = false;
            bool nonBlock = false;

            fileNumber = GetFileNumber(SIM::get_value_option_type.CHECK_OPTION, false, false);

            // Each pass consumes one option word and the loop ends only at end of line, so any
            // other word, or a joiner other than "and", raises the unknown-lock-option error.
            while (true)
            {
                if (EC.Token.TokenType != SIM::SimTokenType.SIM_TOKEN_IDENT)
                {
                    throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_UNKNOWN_FILE_LOCK_OPTION, EC);
                }

                // Repeating an option is allowed and just sets the same flag again.
                if (EC.StringAndTokenCompare("preventread", EC.Token))
                {
                    lockRead = true;
                }
                else if (EC.StringAndTokenCompare("preventwrite", EC.Token))
                {
                    lockWrite = true;
                }
                else if (EC.StringAndTokenCompare("nonblock", EC.Token))
                {
                    nonBlock = true;
                }
                else
                {
                    throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_UNKNOWN_FILE_LOCK_OPTION, EC);
                }

                EC.NextToken();

                if (EC.AtEOL)
                {
                    break;
                }

                if (!EC.StringAndTokenCompare("and", EC.Token))
                {
                    throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_UNKNOWN_FILE_LOCK_OPTION, EC);
                }

                EC.NextToken();
            }

            // LockFile contacts the service only for non-local files, so a lock on a local file is
            // accepted but has no effect.
            LockFile(fileNumber, lockRead, lockWrite, nonBlock);
        }
    }
}
