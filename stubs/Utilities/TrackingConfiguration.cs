// Stand-in for the tracking utilities' shared parts: the on/off switch of a tracker kept in a small file beside the running assembly, and the output folder.
using System;
using System.IO;

namespace SimphonyUtilities
{
    /// <summary>
    /// Whether one tracker records; written as "Enabled=true|false" to &lt;name&gt;.config beside
    /// the running assembly. Recording is on when no file is there.
    /// </summary>
    internal class TrackingConfiguration
    {
        private readonly string m_Name;

        public TrackingConfiguration(string name)
        {
            m_Name = name;
            Read();
        }

        public bool Enabled { get; set; }

        private string FileName
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_Name + ".config"); }
        }

        public void Read()
        {
            Enabled = true;
            if (File.Exists(FileName))
            {
                foreach (string line in File.ReadAllLines(FileName))
                {
                    string[] parts = line.Split('=');
                    bool value;
                    if (parts.Length == 2 && parts[0].Trim() == "Enabled" && bool.TryParse(parts[1].Trim(), out value))
                    {
                        Enabled = value;
                    }
                }
            }
        }

        public void Write()
        {
            File.WriteAllText(FileName, "Enabled=" + (Enabled ? "true" : "false") + Environment.NewLine);
        }

        public void Delete()
        {
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }
            Enabled = true;
        }

        public string Text
        {
            get
            {
                return string.Format("{0}: {1}{2}File: {3}{4}", m_Name, Enabled ? "enabled" : "disabled", Environment.NewLine,
                    File.Exists(FileName) ? FileName : "(none)", Environment.NewLine);
            }
        }
    }

    /// <summary>The folder the stand-in devices and logs write to: OPS_OUTPUT_DIR, else "Output" beside the running assembly.</summary>
    internal static class OutputFolder
    {
        public static string Path
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("OPS_OUTPUT_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Output");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>Appends the text to the named file in the output folder.</summary>
        public static void Append(string fileName, string text)
        {
            lock (typeof(OutputFolder))
            {
                File.AppendAllText(System.IO.Path.Combine(Path, fileName), text);
            }
        }
    }
}
