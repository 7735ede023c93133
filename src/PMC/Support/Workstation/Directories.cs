/*
 * Backs a workstation directory page with two parts: three fixed service log directory listings
 * from WsDirectoryEntries, rendered as text tables, and a folder explorer rooted at the service
 * log root path. Init must run before any listing property is read, because those properties read
 * m_WsDirectoryEntries. The explorer keeps m_CurrentDirectory as a relative path joined with "/".
 * Choosing a subfolder appends a segment and "Up" trims one, and each change rebuilds the explorer
 * file listing and notifies the view. Upload posts the collected entries to the service log.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elmetor.Ops;
using Elmetor.Ops.Posting.ServiceLog;
using SimphonyUtilities.Formatting;
using System.IO;

namespace Elmetor.Ops.PMC.Support.Workstation
{
    class Directories : BaseForm
    {
        const string RootDirectory = ".";

        public WsFileEntries ExplorerDirectoryFiles
        {
            get { return m_WsDirectoryEntries.ExplorerDirectoryFiles; }
        }

        public override string Title
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.DIRECTORY_EXPLORER, OP.CurrentLangId); }
        }

        #region service log properties

        /// <summary>
        /// Created in Init, and every directory listing property reads from it.
        /// </summary>
        WsDirectoryEntries m_WsDirectoryEntries;

        public WsFileEntries ServiceHostDirectoryFiles
        {
            get { return m_WsDirectoryEntries.ServiceHostDirectoryFiles; }
        }

        public WsFileEntries EGatewayDirectoryFiles
        {
            get { return m_WsDirectoryEntries.EGatewayDirectoryFiles; }
        }

        public WsFileEntries HandlersDirectoryFiles
        {
            get { return m_WsDirectoryEntries.HandlersDirectoryFiles; }
        }

        public string ServiceHostDirectoryFilesList
        {
            get { return GetFilesList(m_WsDirectoryEntries.ServiceHostDirectoryFiles); }
        }

        public string EGatewayDirectoryFilesList
        {
            get { return GetFilesList(m_WsDirectoryEntries.EGatewayDirectoryFiles); }
        }

        public string HandlersDirectoryFilesList
        {
            get { return GetFilesList(m_WsDirectoryEntries.HandlersDirectoryFiles); }
        }

        private string GetFilesList(WsFileEntries fileEntries)
        {
            TableFormatter builder = new TableFormatter();
            // Right-justifies column index 3 of the five titled columns; each entry below adds one
            // row in title order.
            builder.Titles(new string[]{ "File Name", "Creation Time", "Last Modified Time", "File Size", "Version" });
            builder.SetRightJustify(new int[] { 3 });
            foreach (WsFileEntry entry in fileEntries)
            {
                builder.Add(new object[]{entry.FileName, entry.CreationTimeText, entry.LastModifiedTimeText, entry.FileSizeText, entry.Version});
            }

            return builder.Contents;
        }

        #endregion

        #region Directory Explorer

        List<string> m_ExplorerDirectories = new List<string>();

        string m_CurrentDirectory = "";

        public List<string> ExplorerDirectories
        {
            get
            {
                // Each read lists the disk again and replaces the cached list; the
                // ExplorerCurrentDirectory setter indexes into this cached list, so its index
                // refers to the list as it was last read.
                m_ExplorerDirectories = new List<string>();
                string[] directories = Directory.GetDirectories(GetExplorerDirectory());
                foreach (string directory in directories)
                {
                    m_ExplorerDirectories.Add(Path.GetFileName(directory));
                }

                return m_ExplorerDirectories;
            }
        }

        public int ExplorerCurrentDirectory
        {
            // The getter always returns -1, so nothing appears selected; the setter ignores
            // negative values such as a cleared selection.
            get { return -1; }
            set
            {
                if (value < 0)
                {
                    return;
                }

                string directory = m_ExplorerDirectories[value];
                // Appends the chosen folder, e.g. "" becomes "/Logs", and then "/Logs/Old".
                m_CurrentDirectory = m_CurrentDirectory + "/" + directory;
                SignalExplorerDirectoryChanged();
            }
        }

        public string ExplorerDirectoryName
        {
            get { return m_CurrentDirectory; }
        }

        public override void Init()
        {
            m_WsDirectoryEntries = new WsDirectoryEntries();
            m_WsDirectoryEntries.Create();
            // Taken here at the root, since m_CurrentDirectory is still empty, and again on each folder change.
            m_WsDirectoryEntries.ExplorerDirectoryFiles = WsFileEntries.Create(GetExplorerDirectory());
        }

        private string GetExplorerDirectory()
        {
            if (m_CurrentDirectory.Length == 0)
            {
                return ServiceLogEntryGenerator.GetRootPath();
            }
            else
            {
                // Joins the root and the relative path, e.g. the root followed by "\/Logs/Old".
                return ServiceLogEntryGenerator.GetRootPath() + "\\" + m_CurrentDirectory;
            }
        }

        private void SignalExplorerDirectoryChanged()
        {
            m_WsDirectoryEntries.ExplorerDirectoryFiles = WsFileEntries.Create(GetExplorerDirectory());
            OnPropertyChanged("ExplorerDirectories");
            OnPropertyChanged("ExplorerDirectoryFiles");
            OnPropertyChanged("ExplorerDirectory");
            OnPropertyChanged("ExplorerDirectoryName");
        }

        public override CommandResult HandleCommand(OpsCommand command)
        {
            CommandResult result = CommandResult.Success;
            // "Up" does nothing at the root, where m_CurrentDirectory is empty.
            if (command.Command == OpsCommandType.PMCCommand && command.Text.Equals("Up"))
            {
                if (m_CurrentDirectory.Length != 0)
                {
                    // Removes the last segment and its "/": for "/Logs/Old", GetFileName gives
                    // "Old", so last is 4 and 9 - 4 leaves "/Logs"; for "/Logs", 5 - 5 leaves "",
                    // which is the root again.
                    int last = Path.GetFileName(GetExplorerDirectory()).Length + 1;
                    m_CurrentDirectory = m_CurrentDirectory.Substring(0, m_CurrentDirectory.Length - last);
                    SignalExplorerDirectoryChanged();
                }
            }
            else if (command.Command == OpsCommandType.Upload)
            {
                // Sets the explorer listing's Path to the relative folder name before the entries
                // are posted.
                m_WsDirectoryEntries.ExplorerDirectoryFiles.Path = ExplorerDirectoryName;
                OP.ServiceLogPoster.Generate(ServiceLogType.Directories, null, m_WsDirectoryEntries);
            }
            else
            {
                // Any other command shows an error, but the method still returns Success.
                OpsProcessor.ShowErrorNoTranslation("Invalid ops command");
            }

            return result;
        }

        #endregion			//Directory Explorer
    }

}
