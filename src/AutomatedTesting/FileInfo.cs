/*
 * Holds the reading position of one script file and turns each non-blank line into a lower-case
 * command word and the remaining text; AutoTest keeps one of these per open file on its stack.
 */
using System.IO;

namespace Elmetor.Ops.AutomatedTesting
{
    /// <summary>
    /// Reading state of one playback script file.
    /// </summary>
    internal class FileInfo
    {
        public StreamReader StreamReader;
        public int LineNumber;
        public string FileName;
        public string Indent;
        public string Line;
        public string Command;
        public string RestOfLine;
        private string[] Tokens;
        /// <summary>
        /// Set by Pushback; the next NextLine then returns true with the previous Command and
        /// RestOfLine instead of reading a new line.
        /// </summary>
        private bool m_PushbackActive;

        public FileInfo(string fileName, string indent)
        {
            FileName = fileName;
            Indent = indent;
        }

        public void Pushback()
        {
            m_PushbackActive = true;
        }

        /// <summary>
        /// Reads the next non-empty line and splits it into command and rest of line.
        /// </summary>
        /// <returns>False when the end of the file is reached.</returns>
        public bool NextLine()
        {
            // Blank lines are skipped but still counted in LineNumber. Example: "  command   Foo
            // Bar " is trimmed and split at its first whitespace into "command" and "  Foo Bar",
            // giving Command "command" and RestOfLine "Foo Bar"; only the command word is lowered.
            if (!m_PushbackActive)
            {
                while (true)
                {
                    if (StreamReader == null)
                    {
                        return false;
                    }
                    Line = StreamReader.ReadLine();
                    // LineNumber also counts the final read that reaches the end of the file.
                    LineNumber++;
                    if (Line == null)
                    {
                        return false;
                    }
                    Line = Line.Trim();
                    if (Line.Length != 0)
                    {
                        Tokens = Line.Split((char[])null, 2);
                        if (Tokens.Length != 0)
                        {
                            break;
                        }
                    }
                }
                Command = Tokens[0].ToLower();
                if (Tokens.Length > 1)
                {
                    RestOfLine = Tokens[1].Trim();
                }
                else
                {
                    RestOfLine = string.Empty;
                }
            }
            m_PushbackActive = false;
            return true;
        }

        public string FilenameAndLine
        {
            get { return string.Format("{0}:{1}", FileName, LineNumber); }
        }
    }
}
