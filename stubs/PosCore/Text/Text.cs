// Stand-in for the POS core text library: translatable strings and the text tables they are looked up in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;

namespace Elmetor.PosCore.Text
{
    /// <summary>
    /// A string that can be given in any language.
    /// </summary>
    public interface ITranslatableString
    {
        string GetString(int langId);
        bool HasTranslation { get; }
        string Translate();
    }

    /// <summary>
    /// Text that is the same in every language.
    /// </summary>
    public class FixedString : ITranslatableString
    {
        private readonly string mText;

        public FixedString(string text)
        {
            mText = text ?? string.Empty;
        }

        // Always false: a fixed string is the same text in every language.
        public bool HasTranslation
        {
            get { return false; }
        }

        public string GetString(int langId)
        {
            return mText;
        }

        public string Translate()
        {
            return mText;
        }

        public override string ToString()
        {
            return mText;
        }
    }

    /// <summary>
    /// A text id looked up in a text table, in the language asked for.
    /// </summary>
    public class TransTextString : ITranslatableString
    {
        private readonly Enum mId;
        private readonly TranslatedText mText;

        public TransTextString(Enum id, TranslatedText text)
        {
            mId = id;
            mText = text;
        }

        public bool HasTranslation
        {
            get { return mText != null && mText.HasText(mId); }
        }

        public string GetString(int langId)
        {
            return mText != null ? mText.GetString(mId, langId) : Convert.ToString(mId);
        }

        public string Translate()
        {
            return mText != null ? mText.GetString(mId) : Convert.ToString(mId);
        }

        public override string ToString()
        {
            return Translate();
        }
    }

    /// <summary>
    /// A format string whose arguments are filled in after it is translated; arguments that are
    /// translatable themselves are translated into the same language.
    /// </summary>
    public class TranslatableFormatter : ITranslatableString
    {
        private readonly ITranslatableString mFormat;
        private readonly object[] mArgs;

        public TranslatableFormatter(ITranslatableString format, params object[] args)
        {
            mFormat = format;
            mArgs = args ?? new object[0];
        }

        public TranslatableFormatter(Enum id, TranslatedText text, params object[] args)
            : this(new TransTextString(id, text), args)
        {
        }

        public bool HasTranslation
        {
            get { return mFormat != null && mFormat.HasTranslation; }
        }

        public string GetString(int langId)
        {
            string format = mFormat != null ? mFormat.GetString(langId) : string.Empty;
            object[] args = mArgs.Select(a => a is ITranslatableString ? ((ITranslatableString)a).GetString(langId) : a).ToArray();
            return Format(format, args);
        }

        public string Translate()
        {
            string format = mFormat != null ? mFormat.Translate() : string.Empty;
            object[] args = mArgs.Select(a => a is ITranslatableString ? ((ITranslatableString)a).Translate() : a).ToArray();
            return Format(format, args);
        }

        public override string ToString()
        {
            return Translate();
        }

        private static string Format(string format, object[] args)
        {
            if (args.Length == 0)
            {
                return format;
            }
            if (format.IndexOf('{') >= 0)
            {
                try
                {
                    return string.Format(format, args);
                }
                catch (FormatException)
                {
                }
            }
            // A table text without place holders (e.g. the id's name) keeps its arguments after it.
            return format + " " + string.Join(" ", args.Select(a => Convert.ToString(a)));
        }
    }

    /// <summary>
    /// The POS core text table, loaded from PosCoreText.xml (see TranslatedTextInitalizer); ids without text are their names.
    /// </summary>
    public static class PosCoreTransText
    {
        private static TranslatedText sText = new TranslatedText();

        public static TranslatedText Text
        {
            get { return sText; }
        }

        public static List<string> LoadTranslations(DataStoreClient dataStore)
        {
            TranslatedTextInitalizer init = new TranslatedTextInitalizer();
            List<string> warnings = init.LoadTranslations(dataStore, "PosCoreText", "PosCoreText.xml", 0m);
            sText.ProcessText(init.Text, null);
            return warnings;
        }

        /// <summary>
        /// Reloads the table and sets the language it gives its text in.
        /// </summary>
        public static List<string> LoadTranslations(int langId)
        {
            List<string> warnings = LoadTranslations(null);
            sText.SetLanguageCode(langId);
            return warnings;
        }
    }

    /// <summary>
    /// The start-up progress lines; where no text is loaded a line is its name.
    /// </summary>
    public static class StartupMessages
    {
        public static string InitializingData { get { return PosCoreTransText.Text.GetString("StartupMessages", "InitializingData"); } }
        public static string CheckingDatabaseVersion { get { return PosCoreTransText.Text.GetString("StartupMessages", "CheckingDatabaseVersion"); } }
        public static string ReadingResources { get { return PosCoreTransText.Text.GetString("StartupMessages", "ReadingResources"); } }
        public static string InitializingTranslatedText { get { return PosCoreTransText.Text.GetString("StartupMessages", "InitializingTranslatedText"); } }
        public static string InitializingExtensibilityData { get { return PosCoreTransText.Text.GetString("StartupMessages", "InitializingExtensibilityData"); } }
        public static string InitializingCommunications { get { return PosCoreTransText.Text.GetString("StartupMessages", "InitializingCommunications"); } }
        public static string InitializingCheckData { get { return PosCoreTransText.Text.GetString("StartupMessages", "InitializingCheckData"); } }
        public static string InitializingPosting { get { return PosCoreTransText.Text.GetString("StartupMessages", "InitializingPosting"); } }
    }

    public enum MessageType
    {
    }

    public enum MessageLevel
    {
    }
}
