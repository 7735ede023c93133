/*
 * Turns an exception chain into plain text. Format starts at the outer exception and follows
 * InnerException links. For each exception, FormatException writes the type, message and stack
 * trace. It then uses reflection to add every public and non-public instance property and field
 * whose type is a value type or string, and marks non-public ones with a leading asterisk. If
 * reflection throws outside the per-member guards, Format falls back to the three basic lines plus
 * the reflection error's message.
 */
namespace Elmetor.Ops
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// Builds a detailed text description of an exception and its inner exceptions
    /// </summary>
    static class ExceptionFormatter
    {
        /// <summary>
        /// Instance-only flags, so static members are never listed; public and non-public members
        /// are queried separately so each group gets its own prefix.
        /// </summary>
        private const BindingFlags _BfPub = BindingFlags.Instance | BindingFlags.Public;
        private const BindingFlags _BfNonPub = BindingFlags.Instance | BindingFlags.NonPublic;

        private static readonly string _NL = Environment.NewLine;
        private static readonly string _NonPubPrefix = "*";
        private static readonly string _PubPrefix = "";
        /// <summary>
        /// Properties with these names are skipped because FormatException already writes them;
        /// fields are not checked against this list.
        /// </summary>
        private static readonly List<string> _IgnoreNames = new List<string>() { "Type", "Message", "StackTrace" };

        public static string Format(Exception ex)
        {
            StringBuilder text = new StringBuilder();
            try
            {
                // At most 10 exceptions are written: level 0 is the outer one, followed by up to 9
                // inner ones headed INNER EXCEPTION 1, 2 and so on. A deeper chain stops without
                // notice.
                for (int level = 0; level < 10; level++)
                {
                    if (level > 0)
                    {
                        text.AppendFormat("{0}INNER EXCEPTION {1}{0}", _NL, level);
                    }
                    FormatException(text, ex);
                    ex = ex.InnerException;
                    if (ex == null)
                    {
                        break;
                    }
                }
            }
            catch (Exception reflectionError)
            {
                // ex still refers to the exception whose formatting threw, so its basic details
                // are appended after the text already written for earlier levels.
                text.AppendFormat("Type: {0}{1}", ex.GetType().FullName, _NL);
                text.AppendFormat("Message: {0}{1}", ex.Message, _NL);
                text.AppendFormat("Stack trace:{0}{1}", ex.StackTrace, _NL);
                text.AppendFormat("(Error reflection on exception: {0}{1})", reflectionError.Message, _NL);
            }
            return text.ToString();
        }

        private static void FormatException(StringBuilder sb, Exception ex)
        {
            Type exceptionType = ex.GetType();
            sb.AppendFormat("Type: {0}{1}", exceptionType.FullName, _NL);
            sb.AppendFormat("Message: {0}{1}", ex.Message, _NL);
            sb.AppendFormat("Stack trace:{0}{1}", ex.StackTrace, _NL);
            AddProperties(sb, ex, exceptionType.GetProperties(_BfPub), _PubPrefix);
            AddProperties(sb, ex, exceptionType.GetProperties(_BfNonPub), _NonPubPrefix);
            AddFields(sb, ex, exceptionType.GetFields(_BfPub), _PubPrefix);
            AddFields(sb, ex, exceptionType.GetFields(_BfNonPub), _NonPubPrefix);
        }

        private static void AddProperties(StringBuilder sb, Exception ex, PropertyInfo[] piList, string prefix)
        {
            foreach (PropertyInfo property in piList)
            {
                // Only value types and strings are printed, so object-valued members such as
                // InnerException are never expanded, while ones like Source are.
                bool isSimple = property.PropertyType.IsValueType || property.PropertyType.Equals(typeof(string));
                if (!isSimple || _IgnoreNames.Contains(property.Name))
                {
                    continue;
                }
                try
                {
                    sb.AppendFormat("{0}{1}: {2}{3}", prefix, property.Name, property.GetValue(ex, null), _NL);
                }
                catch (Exception)
                {
                    // A getter that throws, or an indexed property that GetValue cannot read
                    // without index arguments, is reported by name without the prefix, and the
                    // loop goes on.
                    AddMemberAccessException(sb, property.Name);
                }
            }
        }

        private static void AddFields(StringBuilder sb, Exception ex, FieldInfo[] fiList, string prefix)
        {
            foreach (FieldInfo field in fiList)
            {
                if (!field.FieldType.IsValueType && !field.FieldType.Equals(typeof(string)))
                {
                    continue;
                }
                try
                {
                    sb.AppendFormat("{0}{1}: {2}{3}", prefix, field.Name, field.GetValue(ex), _NL);
                }
                catch (Exception)
                {
                    AddMemberAccessException(sb, field.Name);
                }
            }
        }

        private static void AddMemberAccessException(StringBuilder sb, string name)
        {
            sb.AppendFormat("{0}: exception accessing member{1}", name, _NL);
        }
    }
}
