using System.Collections.Generic;

namespace Elmetor.Ops
{
    /// <summary>
    /// Orders check summaries by table name, then by group number.
    /// </summary>
    internal class TableNameDataComparer : IComparer<CheckSummaryData>
    {
        /// <summary>
        /// Table name decides first; the group number is compared only when both names are equal
        /// and non-empty.
        /// </summary>
        int IComparer<CheckSummaryData>.Compare(CheckSummaryData data1, CheckSummaryData data2)
        {
            string name1 = data1.TableName;
            string name2 = data2.TableName;
            // A null TableName sorts before any non-null name.
            if (string.Compare(name1, name2) != 0)
            {
                return string.Compare(name1, name2);
            }

            if (!string.IsNullOrEmpty(name1) && !string.IsNullOrEmpty(name2))
            {
                return data1.GroupNumber.CompareTo(data2.GroupNumber);
            }

            // Two summaries with empty table names count as equal whatever their group numbers.
            return 0;
        }
    }
}
