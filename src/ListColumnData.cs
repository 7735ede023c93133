/*
 * Holds the settings for one list column: a width kept as text, a display order, an enabled flag
 * and a path. The constructor sets each of them and a property can read or write each one, with no
 * checking or conversion on the way in.
 */
using System;

namespace Elmetor.Ops
{
    class ListColumnData
    {
        private String m_ColumnWidth;
        private bool m_IsEnabled;
        private String m_Path;
        private int m_ColumnOrder;

        public ListColumnData(String width, int order, bool isEnabled, String path)
        {
            m_ColumnWidth = width;
            m_IsEnabled = isEnabled;
            m_Path = path;
            m_ColumnOrder = order;
        }

        public String ColumnWidth { get { return m_ColumnWidth;  } set { m_ColumnWidth = value; } }
        public bool ColumnEnabled { get { return m_IsEnabled;    } set { m_IsEnabled = value; } }
        public String Path        { get { return m_Path;         } set { m_Path = value; } }
        public int ColumnOrder    { get { return m_ColumnOrder;  } set { m_ColumnOrder = value; } }
    }
}
