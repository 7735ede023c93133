// Stand-in for the POS core common classes: the text tables translatable strings are looked up in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Elmetor.PosCore.DataStore;

namespace Elmetor.PosCore.Common.Classes
{
    /// <summary>
    /// A text table: text by table (the id's enum type name), id name and language.
    /// Where no text is loaded for an id, its name is the text.
    /// </summary>
    public class TranslatedText
    {
        /// <summary>
        /// Asked first for every lookup; returns true and sets text where the text of the enum name is overridden.
        /// </summary>
        public delegate bool StringOverrideByTextHandler(string enumName, int langID, ref string text);

        public event StringOverrideByTextHandler StringOverrideByText;

        private readonly Dictionary<string, Dictionary<int, string>> mTexts = new Dictionary<string, Dictionary<int, string>>();
        private int mLanguageCode;
        private int mCurrentActiveEmployee;

        public int LanguageCode
        {
            get { return mLanguageCode; }
        }

        public int CurrentActiveEmployee
        {
            get { return mCurrentActiveEmployee; }
        }

        public void SetLanguageCode(int langId)
        {
            mLanguageCode = langId;
        }

        public void SetCurrentActiveEmployee(int employeeId)
        {
            mCurrentActiveEmployee = employeeId;
        }

        public void Add(string table, string name, int langId, string text)
        {
            string key = Key(table, name);
            Dictionary<int, string> byLang;
            if (!mTexts.TryGetValue(key, out byLang))
            {
                byLang = new Dictionary<int, string>();
                mTexts[key] = byLang;
            }
            byLang[langId] = text;
        }

        public bool HasText(Enum id)
        {
            return id != null && mTexts.ContainsKey(Key(id.GetType().Name, id.ToString()));
        }

        public string GetString(Enum id)
        {
            return GetString(id, mLanguageCode);
        }

        public string GetString(Enum id, int langId)
        {
            if (id == null)
            {
                return string.Empty;
            }
            return Lookup(id.GetType().Name, id.ToString(), langId);
        }

        public string GetString(string table, string name)
        {
            return Lookup(table, name, mLanguageCode);
        }

        /// <summary>
        /// Merges the standard and the custom table into this one; custom text wins.
        /// </summary>
        public void ProcessText(TranslatedText standard, TranslatedText custom)
        {
            foreach (TranslatedText source in new[] { standard, custom })
            {
                if (source == null || source == this)
                {
                    continue;
                }
                foreach (KeyValuePair<string, Dictionary<int, string>> entry in source.mTexts)
                {
                    Dictionary<int, string> byLang;
                    if (!mTexts.TryGetValue(entry.Key, out byLang))
                    {
                        byLang = new Dictionary<int, string>();
                        mTexts[entry.Key] = byLang;
                    }
                    foreach (KeyValuePair<int, string> text in entry.Value)
                    {
                        byLang[text.Key] = text.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Makes an identifier readable: underscores become spaces and words run together in
        /// camel case are split ("ServiceCharge_Total" gives "Service Charge Total").
        /// </summary>
        public static string FixifyName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name ?? string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '_')
                {
                    if (sb.Length > 0 && sb[sb.Length - 1] != ' ')
                    {
                        sb.Append(' ');
                    }
                    continue;
                }
                if (i > 0 && char.IsUpper(c) && char.IsLower(name[i - 1]) && sb.Length > 0 && sb[sb.Length - 1] != ' ')
                {
                    sb.Append(' ');
                }
                sb.Append(c);
            }
            return sb.ToString().Trim();
        }

        private string Lookup(string table, string name, int langId)
        {
            string text = null;
            StringOverrideByTextHandler handler = StringOverrideByText;
            if (handler != null)
            {
                foreach (StringOverrideByTextHandler h in handler.GetInvocationList())
                {
                    if (h(name, langId, ref text) && text != null)
                    {
                        return text;
                    }
                }
            }
            Dictionary<int, string> byLang;
            if (mTexts.TryGetValue(Key(table, name), out byLang) && byLang.Count > 0)
            {
                if (byLang.TryGetValue(langId, out text))
                {
                    return text;
                }
                return byLang.OrderBy(t => t.Key).First().Value;
            }
            return name;
        }

        private static string Key(string table, string name)
        {
            return table + "." + name;
        }
    }

    /// <summary>
    /// Loads a text table from its file. The file is XML: &lt;Text Table="EErrorIds" Name="Failure" LangId="1"&gt;text&lt;/Text&gt;
    /// elements under any root, looked for in the "Text" folder beside this library and then in the current folder.
    /// </summary>
    public class TranslatedTextInitalizer
    {
        private TranslatedText mText = new TranslatedText();

        public TranslatedText Text
        {
            get { return mText; }
        }

        /// <summary>
        /// Returns the warnings met while loading; a missing file loads nothing, so every id keeps its name.
        /// </summary>
        public List<string> LoadTranslations(DataStoreClient dataStore, string tableName, string fileName, decimal version)
        {
            List<string> warnings = new List<string>();
            string path = FindFile(fileName);
            if (path == null)
            {
                return warnings;
            }
            try
            {
                XDocument doc = XDocument.Load(path);
                foreach (XElement e in doc.Descendants("Text"))
                {
                    string table = (string)e.Attribute("Table");
                    string name = (string)e.Attribute("Name");
                    int langId;
                    if (table == null || name == null || !int.TryParse((string)e.Attribute("LangId") ?? "1", NumberStyles.Integer, CultureInfo.InvariantCulture, out langId))
                    {
                        warnings.Add(path + ": " + e.ToString(SaveOptions.DisableFormatting));
                        continue;
                    }
                    mText.Add(table, name, langId, e.Value);
                }
            }
            catch (Exception ex)
            {
                warnings.Add(path + ": " + ex.Message);
            }
            return warnings;
        }

        internal static string FindFile(string fileName)
        {
            string dir = Path.GetDirectoryName(typeof(TranslatedTextInitalizer).Assembly.Location) ?? ".";
            foreach (string candidate in new[] { Path.Combine(dir, "Text", fileName), Path.Combine("Text", fileName), fileName })
            {
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }
    }
}
