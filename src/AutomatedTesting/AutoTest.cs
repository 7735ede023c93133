/*
 * Records the application's command stream to a script file and later replays such a script,
 * checking each result and request raised during playback against it. Recording and playback
 * exclude each other. While recording, ProcessCommand, ProcessResult and ProcessRequest append
 * "command", "result" and "request" lines. During playback, Step runs one line per call from the
 * file on top of a stack, and "file" lines push nested scripts. ProcessResult and ProcessRequest
 * then consume the next script line as the expected one. Any mismatch calls CleanUp, which closes
 * all scripts and the log and ends playback.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Elmetor.Ops.AutomatedTesting
{
    /// <summary>
    /// Records and plays back command scripts for automated testing.
    /// </summary>
    internal class AutoTest
    {
        public bool SuppressErrorMessage;
        public bool CloseAppOnError;
        /// <summary>
        /// Playback log; null when none is open or it could not be created, in which case Log
        /// writes nothing.
        /// </summary>
        private StreamWriter m_Log;
        private StreamWriter m_Writer;
        private OpsProcessor m_OpsProcessor;

        public void Initialize(OpsProcessor op)
        {
            m_OpsProcessor = op;
        }

        /// <summary>
        /// On application close, an active recording is closed, and an active playback is marked
        /// finished and its log closed.
        /// </summary>
        public void OnCloseApplication()
        {
            if (RecordingInProgress)
            {
                StopRecording();
            }
            if (PlaybackInProgress)
            {
                Log("Close_Application Done");
                PlaybackInProgress = false;
                CloseLog();
            }
        }

        public bool RecordingInProgress { get; private set; }

        public bool PlaybackInProgress { get; private set; }

        /// <summary>
        /// Creates a file named "AutoRecord", then a 17-digit timestamp (year, month, day, hour,
        /// minute, second, milliseconds), then ".txt", in the current directory, and writes a "#"
        /// header that playback skips as a comment. Returns false and changes nothing if recording
        /// or playback is running or the file cannot be created.
        /// </summary>
        public bool StartRecording()
        {
            if (RecordingInProgress)
            {
                return false;
            }
            if (PlaybackInProgress)
            {
                return false;
            }
            DateTime now = DateTime.Now;
            string fileName = "AutoRecord" + now.ToString("yyyyMMddhhmmssfff") + ".txt";
            try
            {
                m_Writer = new StreamWriter(fileName);
            }
            catch
            {
                RecordingInProgress = false;
                return false;
            }
            RecordingInProgress = true;
            AddToRecording("# Auto-Record started " + now.ToString());
            return true;
        }

        /// <summary>
        /// Clears the flag before closing, so AddToRecording writes nothing more; returns false
        /// when no recording is running.
        /// </summary>
        public bool StopRecording()
        {
            if (!RecordingInProgress)
            {
                return false;
            }
            RecordingInProgress = false;
            m_Writer.Close();
            m_Writer = null;
            return true;
        }

        /// <summary>
        /// Opens the log and pushes the first script but runs none of it; callers execute the
        /// script with repeated Step calls. The log is opened first so that an open failure is
        /// written to it before it is closed again.
        /// </summary>
        public bool StartPlayback(string filename)
        {
            if (RecordingInProgress)
            {
                return false;
            }
            if (PlaybackInProgress)
            {
                return false;
            }
            OpenLog();
            if (!DoFile(filename, ""))
            {
                CloseLog();
                return false;
            }
            PlaybackInProgress = true;
            return true;
        }

        /// <summary>
        /// Pushes the opened script, making it the file Step reads next; the including file resumes
        /// once this one ends and is popped. On failure the error is logged and nothing is pushed.
        /// </summary>
        private bool DoFile(string filename, string indent)
        {
            FileInfo fileInfo = new FileInfo(filename, indent);
            try
            {
                fileInfo.StreamReader = new StreamReader(fileInfo.FileName);
            }
            catch (Exception ex)
            {
                Log(string.Format("Error Opening {0}", filename));
                Log("The file could not be read:");
                Log(ex.Message);
                return false;
            }
            m_FileInfoStack.Push(fileInfo);
            Log(string.Format("{0} Opened", filename));
            return true;
        }

        /// <summary>
        /// Executes one script line per call. Returns false when playback is not running, has
        /// finished, or was aborted by an unknown keyword or an included file that cannot be opened.
        /// </summary>
        public bool Step()
        {
            if (!PlaybackInProgress)
            {
                return false;
            }
            if (m_FileInfoStack.Count == 0)
            {
                PlaybackInProgress = false;
                return false;
            }
            FileInfo fileInfo = m_FileInfoStack.Peek();
            if (fileInfo.NextLine())
            {
                // NextLine splits off the first word, so a comment needs "#" followed by
                // whitespace; "#note" is an unexpected command. The recording header "#
                // Auto-Record started ..." gives words[0] "Auto-Record", which matches neither
                // keyword and is skipped.
                if (fileInfo.Command == "#")
                {
                    string[] words = fileInfo.RestOfLine.Split((char[])null);
                    if (words[0] == "!TEST-ABOUT!")
                    {
                        Log(string.Format("{0} Purpose", words[1]));
                    }
                    else if (words[0] == "!SILENT!")
                    {
                        CloseAppOnError = true;
                        SuppressErrorMessage = true;
                    }
                    return true;
                }
                if (fileInfo.Command == "command")
                {
                    OpsCommand command = OpsCommand.FromCommandFileString(fileInfo.RestOfLine);
                    Log(command.ToStringForActivityLog());
                    m_OpsProcessor.OpsContext.ProcessCommand(command);
                    return true;
                }
                if (fileInfo.Command == "file")
                {
                    // An included file that cannot be opened aborts the whole run, like an unknown
                    // keyword.
                    if (DoFile(fileInfo.RestOfLine, fileInfo.Indent + "  "))
                    {
                        return true;
                    }
                    CleanUp();
                    return false;
                }
                // Any other first word ends the run, including a "result" or "request" line that
                // Step itself reaches.
                Log(string.Format("{0} - Unexpected command found: {1}", fileInfo.FilenameAndLine, fileInfo.Line));
                CleanUp();
                return false;
            }
            // The current file is at its end, so it is closed and popped, and the next Step
            // continues in the file that included it. When the outermost file ends, CleanUp ends
            // playback; this call still returns true and the next one returns false.
            Log(string.Format("{0} Done", fileInfo.FileName));
            fileInfo = m_FileInfoStack.Pop();
            if (fileInfo.StreamReader != null)
            {
                fileInfo.StreamReader.Close();
            }
            if (m_FileInfoStack.Count == 0)
            {
                CleanUp();
            }
            return true;
        }

        /// <summary>
        /// Closes every open script from the innermost out, logging each as aborted, then ends
        /// playback and closes the log.
        /// </summary>
        private void CleanUp()
        {
            while (m_FileInfoStack.Count != 0)
            {
                FileInfo fileInfo = m_FileInfoStack.Peek();
                Log(string.Format("{0} Aborted", fileInfo.FileName));
                fileInfo = m_FileInfoStack.Pop();
                if (fileInfo.StreamReader != null)
                {
                    fileInfo.StreamReader.Close();
                }
            }
            PlaybackInProgress = false;
            CloseLog();
        }

        /// <summary>
        /// The three auto-test commands (run, start recording and stop recording) are never
        /// recorded; for them, and when not recording, nothing is written and false is returned.
        /// </summary>
        public bool ProcessCommand(OpsCommand command)
        {
            if (!RecordingInProgress)
            {
                return false;
            }
            if (command.Command == OpsCommandType.AutoTestRun || command.Command == OpsCommandType.AutoTestStartRecording || command.Command == OpsCommandType.AutoTestStopRecording)
            {
                return false;
            }
            return AddToRecording("command " + command.ToAutoTestString());
        }

        /// <summary>
        /// While recording, appends a "result" line. During playback it reads the next line of the
        /// current script, which must be "result" followed by the text of
        /// result.ToAutoTestString(), compared without case; a mismatch aborts playback and returns
        /// false. Auto-test commands are neither recorded nor checked, and at the end of the
        /// current file the check is skipped.
        /// </summary>
        public bool ProcessResult(OpsCommand command, CommandResult result)
        {
            if (RecordingInProgress)
            {
                if (command.Command == OpsCommandType.AutoTestRun || command.Command == OpsCommandType.AutoTestStartRecording || command.Command == OpsCommandType.AutoTestStopRecording)
                {
                    return true;
                }
                return AddToRecording("result " + result.ToAutoTestString());
            }
            if (PlaybackInProgress)
            {
                if (command.Command == OpsCommandType.AutoTestRun || command.Command == OpsCommandType.AutoTestStartRecording || command.Command == OpsCommandType.AutoTestStopRecording)
                {
                    return true;
                }
                // The stack is non-empty here: playback is flagged only after a push, and the last
                // pop ends it through CleanUp.
                FileInfo fileInfo = m_FileInfoStack.Peek();
                if (fileInfo.NextLine())
                {
                    if (fileInfo.Command.ToLower() != "result")
                    {
                        Log(string.Format("{0} - Expected 'result' found: {1}", fileInfo.FilenameAndLine, fileInfo.Line));
                        CleanUp();
                        return false;
                    }
                    if (fileInfo.RestOfLine.Length == 0)
                    {
                        Log(string.Format("{0} - No result type found: {1}", fileInfo.FilenameAndLine, fileInfo.Line));
                        CleanUp();
                        return false;
                    }
                    if (fileInfo.RestOfLine.ToLower() != result.ToAutoTestString().ToLower())
                    {
                        Log(string.Format("{0} - Wrong result type, expected: {1}, found {2}", fileInfo.FilenameAndLine, result.ToAutoTestString(), fileInfo.RestOfLine));
                        CleanUp();
                        return false;
                    }
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Follows the same pattern as ProcessResult, but for requests, comparing against the
        /// request type name; during playback the raised request is logged first. Error lines here
        /// name only the line number, not the file.
        /// </summary>
        public bool ProcessRequest(OpsRequest opsRequest)
        {
            if (RecordingInProgress)
            {
                return AddToRecording("request " + opsRequest.ToAutoTestString());
            }
            if (PlaybackInProgress)
            {
                Log("Raising request: " + opsRequest.ToAutoTestRaisingString());
                FileInfo fileInfo = m_FileInfoStack.Peek();
                if (fileInfo.NextLine())
                {
                    if (fileInfo.Command.ToLower() != "request")
                    {
                        Log(string.Format("Line {0} - Expected 'request' found: {1}", fileInfo.LineNumber, fileInfo.Line));
                        CleanUp();
                        return false;
                    }
                    if (fileInfo.RestOfLine.Length == 0)
                    {
                        Log(string.Format("Line {0} - No request type found: {1}", fileInfo.LineNumber, fileInfo.Line));
                        CleanUp();
                        return false;
                    }
                    if (fileInfo.RestOfLine.ToLower() != opsRequest.RequestType.ToString().ToLower())
                    {
                        Log(string.Format("Line {0} - Wrong request type, expected: {1}, found {2} ({3})", fileInfo.LineNumber, fileInfo.RestOfLine, opsRequest.RequestType.ToString(), opsRequest.RequestType.GetType().FullName));
                        // An exception carried by the unexpected request is written out with its
                        // message, type and stack trace before the run is aborted.
                        if (opsRequest is OpsExceptionRequest)
                        {
                            OpsExceptionRequest exceptionRequest = opsRequest as OpsExceptionRequest;
                            Log("=============================================");
                            Log("Exception encountered:");
                            Log(string.Format("Message: {0}", exceptionRequest.Exception.Message));
                            Log(string.Format("Exception Type: {0}", exceptionRequest.Exception.GetType().FullName));
                            Log(string.Format("Stack Trace: {0}", exceptionRequest.Exception.StackTrace));
                            Log("=============================================");
                        }
                        CleanUp();
                        return false;
                    }
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Every line is flushed, so the file holds all lines written so far even if StopRecording
        /// is never called.
        /// </summary>
        private bool AddToRecording(string s)
        {
            if (!RecordingInProgress)
            {
                return false;
            }
            if (PlaybackInProgress)
            {
                return false;
            }
            m_Writer.WriteLine(s);
            m_Writer.Flush();
            return true;
        }

        /// <summary>
        /// The log name uses a 24-hour timestamp. A creation failure is swallowed, leaving m_Log
        /// null, so playback runs without a log.
        /// </summary>
        private void OpenLog()
        {
            DateTime now = DateTime.Now;
            string fileName = "AutoTestLog" + now.ToString("yyyyMMddHHmmssfff") + ".txt";
            try
            {
                m_Log = new StreamWriter(fileName);
                if (m_Log != null)
                {
                    Log("Test Begun");
                }
            }
            catch
            {
            }
        }

        private void CloseLog()
        {
            if (m_Log != null)
            {
                Log("Test Ended");
                m_Log.Close();
                m_Log = null;
            }
        }

        /// <summary>
        /// Each log line is the local time, then the indent of the current script file, then the
        /// text. Nothing is written when the log could not be created.
        /// </summary>
        private void Log(string s)
        {
            string indent = string.Empty;
            if (m_FileInfoStack != null && m_FileInfoStack.Count > 0)
            {
                indent = m_FileInfoStack.Peek().Indent;
            }
            string time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff");
            if (m_Log != null)
            {
                m_Log.WriteLine(string.Format("{0} {1}{2}", time, indent, s));
            }
        }

        private Stack<FileInfo> m_FileInfoStack = new Stack<FileInfo>();
    }
}
