/*
 * Gathers file listings and configuration file text from workstation folders.
 * WsDirectoryEntries.Create fills three of its four lists from the mapped service host, EGateway
 * and handlers folders; ExplorerDirectoryFiles is not set there. WsFileEntries.Read lists one
 * directory sorted by path, recording timestamps and size, plus version resource fields for .dll
 * and .exe files. WsSysFiles returns file contents through properties that reread the file on each
 * get and return exception text instead of throwing.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore;
using SimphonyUtilities.CPCPlatform;

namespace Elmetor.Ops.Posting.ServiceLog
{
    class WsDirectoryEntries
    {
        public WsFileEntries ServiceHostDirectoryFiles;
        public WsFileEntries EGatewayDirectoryFiles;
        public WsFileEntries HandlersDirectoryFiles;
        public WsFileEntries ExplorerDirectoryFiles;

        /// <summary>
        /// Directory.GetFiles throws for a missing folder and nothing here catches it, so one
        /// missing folder aborts Create.
        /// </summary>
        public void Create()
        {
            ServiceHostDirectoryFiles = WsFileEntries.Create(
                SimphonyEnvironment.CPCRuntime.MapPath(EGatewayFolder.serviceHost, null));

            EGatewayDirectoryFiles = WsFileEntries.Create(
                SimphonyEnvironment.CPCRuntime.MapPath(EGatewayFolder.egateway, null));

            HandlersDirectoryFiles = WsFileEntries.Create(
                SimphonyEnvironment.CPCRuntime.MapPath(EGatewayFolder.handlers, null));
        }
    }

    class WsFileEntry
    {
        public string FileName { get; set; }
        public string CreationTimeText { get; set; }
        public string LastModifiedTimeText { get; set; }
        public string FileSizeText { get; set; }
        public string Version { get; set; }
        public string FileDescription { get; set; }
        public string ProductVersion { get; set; }
    }

    class WsFileEntries : List<WsFileEntry>
    {
        public string Path;

        /// <summary>
        /// Reads the directory immediately, so the returned list is already populated.
        /// </summary>
        public static WsFileEntries Create(string path)
        {
            WsFileEntries fileEntries = new WsFileEntries();

            fileEntries.Read(path);

            return fileEntries;
        }

        public void Read(string path)
        {
            string[] filePaths = Directory.GetFiles(path);
            // Sorting the full paths orders entries by file name within the one directory.
            Array.Sort(filePaths);

            foreach (string fileName in filePaths)
            {
                FileInfo fileInfo = new FileInfo(fileName);

                WsFileEntry entry = new WsFileEntry();
                entry.FileName = System.IO.Path.GetFileName(fileName);

                // Two-digit year with a 24-hour clock, used for both creation and last-write
                // times.
                string fmtCT = "yy/MM/dd HH:mm:ss";

                entry.CreationTimeText = fileInfo.CreationTime.ToString(fmtCT);
                entry.LastModifiedTimeText = fileInfo.LastWriteTime.ToString(fmtCT);
                // N0 gives whole bytes with the current culture's group separators.
                entry.FileSizeText = fileInfo.Length.ToString("N0");

                // Only binaries get version fields; other files get a blank Version and leave
                // FileDescription and ProductVersion null.
                if (IsBin(fileName))
                {
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(fileName);
                    entry.Version = versionInfo.FileVersion;
                    entry.FileDescription = versionInfo.FileDescription;
                    entry.ProductVersion = versionInfo.ProductVersion;
                }
                else
                    entry.Version = "  ";

                this.Add(entry);
            }
        }

        static public bool IsBin(string filename)
        {
            // Lower-casing makes the extension test case-insensitive.
            return filename.ToLower().EndsWith(".dll") || filename.ToLower().EndsWith(".exe");
        }
    }

    class WsSysFiles
    {
        public string WebConfigFile
        {
            get
            {
                string fileName = SimphonyEnvironment.CPCRuntime.MapPath(EGatewayFolder.serviceHost, "web.config.txt");
                return ReadFile(fileName);
            }
        }

        public string DbSettingsFile
        {
            get
            {
                string fileName = SimphonyEnvironment.CPCRuntime.MapPath(EGatewayFolder.serviceHost, "DbSettings.xml");
                return ReadFile(fileName);
            }
        }

        public string Config32File
        {
            get
            {
                // A bare relative name, not mapped through MapPath like the other two files.
                string fileName = "config32.web";
                return ReadFile(fileName);
            }
        }

        /// <summary>
        /// Returns the file text, or on any exception a block with the file name, message and stack
        /// trace, so property getters never throw.
        /// </summary>
        string ReadFile(string fileName)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                sb.Append(CF.ReadAllFileText(fileName));
            }
            catch (Exception ex)
            {
                sb.Append("Exception reading " + fileName + " file\r\n");
                sb.Append(ex.Message);
                sb.Append("\r\n");
                sb.Append(ex.StackTrace);
                sb.Append("\r\n");
            }

            return sb.ToString();
        }
    }
}
