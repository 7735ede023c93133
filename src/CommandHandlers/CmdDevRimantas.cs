/*
 * Runs a developer diagnostic chosen by the command's argument text: either counting the object
 * graph reachable from the ops processor or deleting a log file named in the command's text.
 * RunCommand dispatches on the argument and turns any exception from the helpers into a message,
 * so every path reports Success. Deletion goes through GetLogFilePath, which requires a non-empty
 * relative name, checks it with IsRelativeInsideFolder, maps it to a runtime folder and requires
 * the file to exist.
 */
using System.IO;
using System;

using Elmetor.Ops;

using SimphonyUtilities.CPCPlatform;

namespace Elmetor.Ops.CommandHandlers
{
    class CmdDevRimantas : CommandHandlerBase
    {
        /// <summary>
        /// does not require a check and overrides default behavior.
        /// </summary>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// does not require a check and overrides default behavior.
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            try
            {
                // Matching is exact and case-sensitive; any other argument does nothing and still
                // returns Success.
                switch (InitiatingCommand.Arguments)
                {
                    case "TallyObjects":
                        TallyObjects();
                        break;
                    case "UploadLogFile":
                        UploadLogFile();
                        break;
                    case "DeleteLogFile":
                        DeleteLogFile();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Validation failures thrown by GetLogFilePath surface here as their exception
                // text.
                OP.ShowMessage(ex.Message);
            }

            return CommandResult.Success;
        }

        private void UploadLogFile()
        {
        }

        private void DeleteLogFile()
        {
            string logPath = GetLogFilePath();
            File.Delete(logPath);

            OP.ShowMessage(string.Format("deleted log file: {0}",Path.GetFileName(logPath)));
        }

        private string GetLogFilePath()
        {
            // The text editor field needs to have the log file name set to it before running this command.
            string fileName = InitiatingCommand.Text;
            if (string.IsNullOrEmpty(fileName))
            {
                throw new Exception("Text must be set to file name");
            }

            if (!IsRelativeInsideFolder(fileName))
            {
                throw new Exception($"Invalid file name: {fileName}");
            }

            string filePath = SimphonyEnvironment.CPCRuntime.MapPath(EGatewayFolder.Sim, fileName);
            if (!File.Exists(filePath))
            {
                throw new Exception($"File does not exist: {filePath}");
            }

            return filePath;
        }

        private static bool IsRelativeInsideFolder(string fileName)
        {
            // Rejects invalid path characters, any colon (such as a drive or stream prefix) and
            // rooted paths such as "\logs\a.txt".
            if (fileName.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || fileName.IndexOf(':') >= 0 || Path.IsPathRooted(fileName))
            {
                return false;
            }

            // The name is split on both separator styles and each segment is trimmed before
            // comparing, so "logs/ .. /x.log" is rejected while "sub/app.log" passes.
            foreach (string segment in fileName.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
            {
                if (segment.Trim() == "..")
                {
                    return false;
                }
            }

            return true;
        }

        private void TallyObjects()
        {
            ObjectTallyer ot = new ObjectTallyer();


            // Walks from the ops processor and builds a tree, stopping once more than 1,000,000
            // distinct objects have been counted.
            ot.Count(OP, "OpsProcessor", true, 1000000);
            ot.DisplayObjectTree();


            string message = $"OpsProcessor object count: {ot.ObjectCount}";
            OP.ShowMessage(message);
        }
    }
}
