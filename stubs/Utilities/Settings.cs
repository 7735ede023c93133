// Stand-in for the settings utilities: values come from EGatewaySettings.json beside the running assembly (entries "Section.Key") when present, else from the defaults the callers pass.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace SimphonyUtilities.Settings
{
    /// <summary>
    /// The workstation's settings, kept with the gateway settings in EGatewaySettings.json beside the running
    /// assembly: a value of section S and key K is the entry "S.K".
    /// </summary>
    internal static class SettingsFile
    {
        public static string GetString(string section, string key, string defaultValue)
        {
            return global::Elmetor.LES.EGateway.SettingsStore.Get(section + "." + key, defaultValue);
        }

        public static int GetInt(string section, string key, int defaultValue)
        {
            int value;
            string text = GetString(section, key, null);
            return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static bool GetBool(string section, string key, bool defaultValue)
        {
            string text = GetString(section, key, null);
            if (text == null)
            {
                return defaultValue;
            }
            bool value;
            if (bool.TryParse(text, out value))
            {
                return value;
            }
            int number;
            return int.TryParse(text, out number) ? number != 0 : defaultValue;
        }
    }

    public enum DatabaseSourceType
    {
        SQLite,
        SqlCe3,
        SqlServer,
    }

    /// <summary>Connection settings of one of the local databases.</summary>
    public class DatabaseSettings
    {
        public enum DatabaseAlias
        {
            DataStore,
            EGatewayDbConnection,
            Services,
            Simph,
        }

        private static readonly Dictionary<DatabaseAlias, DatabaseSettings> s_Settings = new Dictionary<DatabaseAlias, DatabaseSettings>();

        private DatabaseSettings(DatabaseAlias alias)
        {
            Alias = alias;
            DatabaseSourceType type;
            DatabaseType = Enum.TryParse(SettingsFile.GetString("Database", "Type", string.Empty), true, out type) ? type : DatabaseSourceType.SQLite;
            DBCatalog = SettingsFile.GetString("Database", alias.ToString(),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, alias.ToString() + ".db"));
        }

        public DatabaseAlias Alias { get; private set; }

        /// <summary>The kind of database: the [Database] "Type" setting, else SQLite.</summary>
        public DatabaseSourceType DatabaseType { get; private set; }

        public bool ProviderIsSQLite
        {
            get { return DatabaseType == DatabaseSourceType.SQLite; }
        }

        public DatabaseAlias GetAlias()
        {
            return Alias;
        }

        /// <summary>The database file.</summary>
        public string DBCatalog { get; private set; }

        public bool ReplaceViews { get; set; }

        /// <summary>The settings of the database with this alias; the same object on every call.</summary>
        public static DatabaseSettings GetDbSettings(DatabaseAlias alias)
        {
            lock (s_Settings)
            {
                DatabaseSettings settings;
                if (!s_Settings.TryGetValue(alias, out settings))
                {
                    settings = new DatabaseSettings(alias);
                    s_Settings.Add(alias, settings);
                }
                return settings;
            }
        }

        /// <summary>As GetDbSettings, but returns null instead of throwing.</summary>
        public static DatabaseSettings GetDbSettingsSafe(DatabaseAlias alias)
        {
            try
            {
                return GetDbSettings(alias);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public static class EGatewaySettings
    {
        public static string DefaultEGatewayUrl
        {
            get { return SettingsFile.GetString("EGateway", "DefaultEGatewayUrl", "http://localhost/EGateway/EGateway.asmx"); }
        }
    }

    public static class SimphonySettings
    {
        public static string DefaultRootPath
        {
            get { return SettingsFile.GetString("Root", "DefaultRootPath", AppDomain.CurrentDomain.BaseDirectory); }
        }
    }

    public static class XmlSettings
    {
        /// <summary>An XML reader over the stream that ignores comments and whitespace.</summary>
        public static XmlReader GetXMLReaderfromStream(Stream stream)
        {
            return XmlReader.Create(stream, new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true });
        }
    }
}
