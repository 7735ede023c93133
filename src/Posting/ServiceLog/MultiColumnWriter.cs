/*
 * Collects rows of objects and renders them as fixed-width text columns. Titles and Add both
 * append to one shared row list. Rows first sizes every column to the longest ToString text found
 * in that column across all rows, then pads each cell and joins cells with InterColumnSeparator.
 * When titles are set, the first stored row is left-justified and followed by a dashed underline.
 * Columns marked by SetRightJustify have their data cells padded on the left, and Contents joins
 * the rendered rows with line breaks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SimphonyUtilities.Formatting;

namespace Elmetor.Ops.Posting.ServiceLog
{
    internal class MultiColumnWriter : ITableWriter
    {
        /// <summary>
        /// Placed between adjacent cells, and also after every dash run in the title underline.
        /// </summary>
        public string InterColumnSeparator = "   ";
        /// <summary>
        /// Set by Titles; while true, Rows treats the first stored row as the header row.
        /// </summary>
        public bool TitleRowActive = false;

        /// <summary>
        /// Titles are stored as an ordinary row, and only the flag marks the first stored row as
        /// the header, so this must be called before any Add.
        /// </summary>
        public void Titles(params string[] titles)
        {
            m_Rows.Add(titles);
            TitleRowActive = true;
        }

        public void Add(params object[] values)
        {
            m_Rows.Add(values);
        }

        /// <summary>
        /// Indices are zero-based column positions; a repeated index has no extra effect because
        /// Rows only checks Contains.
        /// </summary>
        public void SetRightJustify(params int[] columns)
        {
            for (int i = 0; i < columns.Length; ++i)
            {
                m_RightJustifyColumns.Add(columns[i]);
            }
        }

        public string Contents
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (string row in Rows)
                {
                    sb.AppendLine(row);
                }
                return sb.ToString();
            }
        }

        public string[] Rows
        {
            get
            {
                // Widths cover title and data rows alike; for example, titles {"Name","Qty"} and
                // row {"apple",12} give widths [5,3].
                int[] colWidths = CalculateWidths();

                int total = m_Rows.Count;
                if (TitleRowActive)
                {
                    total += 2;
                }

                string[] result = new string[total];
                bool isFirstRow = true;
                int rowIx = 0;
                foreach (object[] row in m_Rows)
                {
                    StringBuilder sb = new StringBuilder();
                    int colIx = 0;
                    foreach (object val in row)
                    {
                        string text = (val == null) ? "" : val.ToString();
                        if (colIx > 0)
                        {
                            sb.Append(InterColumnSeparator);
                        }
                        string padded;
                        // This reads as (isFirstRow && TitleRowActive) || not listed, so header
                        // cells are always left-justified; with widths [5,3] and column 1
                        // right-justified, {"apple",12} renders as "apple" + separator + " 12".
                        if (isFirstRow && TitleRowActive || !m_RightJustifyColumns.Contains(colIx))
                        {
                            padded = text.PadRight(colWidths[colIx]);
                        }
                        else
                        {
                            padded = text.PadLeft(colWidths[colIx]);
                        }
                        sb.Append(padded);
                        ++colIx;
                    }
                    result[rowIx++] = sb.ToString();
                    // The underline has one dash run per header cell, sized to that column, each
                    // followed by the separator; widths [5,3] give "-----   ---   ".
                    if (isFirstRow && TitleRowActive)
                    {
                        sb = new StringBuilder();
                        colIx = 0;
                        for (int i = 0; i < row.Length; ++i)
                        {
                            string filler = new string('-', colWidths[colIx++]);
                            sb.Append(filler);
                            sb.Append(InterColumnSeparator);
                        }
                        result[rowIx++] = sb.ToString();
                    }
                    isFirstRow = false;
                }
                return result;
            }
        }

        /// <summary>
        /// The first pass finds the longest row so that rows of unequal length all fit in the
        /// array. The second pass keeps the largest text length per column, and a null cell counts
        /// as length 0.
        /// </summary>
        private int[] CalculateWidths()
        {
            int maxColumns = 0;
            foreach (object[] row in m_Rows)
            {
                maxColumns = Math.Max(maxColumns, row.Length);
            }
            int[] result = new int[maxColumns];
            foreach (object[] row in m_Rows)
            {
                int colIx = 0;
                foreach (object val in row)
                {
                    int valLength = val == null ? 0 : val.ToString().Length;
                    result[colIx] = Math.Max(result[colIx], valLength);
                    ++colIx;
                }
            }
            return result;
        }

        private List<object[]> m_Rows = new List<object[]>();
        private List<int> m_RightJustifyColumns = new List<int>();
    }
}
