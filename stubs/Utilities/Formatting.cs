// Stand-in for the formatting utilities: builds CSV text and fixed-width text tables from titles and rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimphonyUtilities.Formatting
{
    /// <summary>A writer of titled rows.</summary>
    public interface ITableFormatter
    {
        void Titles(params string[] titles);

        void Add(params object[] values);

        string Contents { get; }
    }

    /// <summary>Comma separated text: one title line, then one line per row.</summary>
    public class CsvFormatter : ITableFormatter
    {
        private string[] m_Titles = new string[0];
        private readonly List<string[]> m_Rows = new List<string[]>();

        public void Titles(params string[] titles)
        {
            m_Titles = titles ?? new string[0];
        }

        public void Add(params object[] values)
        {
            m_Rows.Add((values ?? new object[0]).Select(ToText).ToArray());
        }

        public string Contents
        {
            get
            {
                var sb = new StringBuilder();
                if (m_Titles.Length > 0)
                {
                    sb.AppendLine(string.Join(",", m_Titles.Select(Quote)));
                }
                foreach (string[] row in m_Rows)
                {
                    sb.AppendLine(string.Join(",", row.Select(Quote)));
                }
                return sb.ToString();
            }
        }

        private static string ToText(object value)
        {
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string Quote(string text)
        {
            if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return text;
            }
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }

    /// <summary>Text table: columns as wide as their widest cell, separated by two spaces.</summary>
    public class TableFormatter : ITableFormatter
    {
        private string[] m_Titles = new string[0];
        private readonly List<string[]> m_Rows = new List<string[]>();
        private readonly HashSet<int> m_RightJustified = new HashSet<int>();

        public void Titles(params string[] titles)
        {
            m_Titles = titles ?? new string[0];
        }

        public void Add(params object[] values)
        {
            m_Rows.Add((values ?? new object[0]).Select(v => v == null ? string.Empty : Convert.ToString(v, CultureInfo.CurrentCulture)).ToArray());
        }

        /// <summary>Right-justifies the columns with these 0-based indexes.</summary>
        public void SetRightJustify(params int[] columns)
        {
            foreach (int column in columns ?? new int[0])
            {
                m_RightJustified.Add(column);
            }
        }

        public string Contents
        {
            get
            {
                int columnCount = Math.Max(m_Titles.Length, m_Rows.Count == 0 ? 0 : m_Rows.Max(r => r.Length));
                var widths = new int[columnCount];
                foreach (string[] row in new[] { m_Titles }.Concat(m_Rows))
                {
                    for (int i = 0; i < row.Length; i++)
                    {
                        widths[i] = Math.Max(widths[i], row[i].Length);
                    }
                }

                var sb = new StringBuilder();
                if (m_Titles.Length > 0)
                {
                    AppendRow(sb, m_Titles, widths);
                    AppendRow(sb, widths.Select(w => new string('-', w)).ToArray(), widths);
                }
                foreach (string[] row in m_Rows)
                {
                    AppendRow(sb, row, widths);
                }
                return sb.ToString();
            }
        }

        private void AppendRow(StringBuilder sb, string[] row, int[] widths)
        {
            for (int i = 0; i < widths.Length; i++)
            {
                string cell = i < row.Length ? row[i] : string.Empty;
                if (i > 0)
                {
                    sb.Append("  ");
                }
                sb.Append(m_RightJustified.Contains(i) ? cell.PadLeft(widths[i]) : cell.PadRight(widths[i]));
            }
            sb.AppendLine();
        }
    }
}
