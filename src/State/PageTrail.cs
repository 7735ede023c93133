/*
 * Keeps the trail of visited page and panel pairs in order, newest last. Add either appends a new
 * pair or trims the trail back to an earlier visit of the same pair. Pop drops every trailing
 * entry that belongs to the current page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Elmetor.Ops.State
{
    [System.Diagnostics.DebuggerDisplay ("PageTrail={ToString()}")]
    class PageTrail
    {
        LinkedList<PagePanel> m_Pages = new LinkedList<PagePanel>();

        public void Clear()
        {
            m_Pages.Clear();
        }

        public void Add(int pageNumber, string panel)
        {
            PagePanel newPagePanel = new PagePanel(pageNumber, panel);

            // Example: with (1,A),(2,B),(2,C), adding (1,A) removes (2,C) and then (2,B), so (1,A)
            // is last again.
            if (m_Pages.Contains(newPagePanel))
            {
                // Page exists somewhere in the trail, remove until we come to the client page and panel
                while (m_Pages.Last.Value.ToString() != newPagePanel.ToString())
                {
                    m_Pages.RemoveLast();
                }
            }
            else
            {
                m_Pages.AddLast(newPagePanel);
            }
        }

        public int Count
        {
            get { return m_Pages.Count; }
        }

        public void Pop()
        {
            // Remove all panels that were on the page we are leaving, 
            // if there is more than one.
            PagePanel current = Top;
            // At least one entry is always kept. With (1,A),(2,B),(2,C), Pop leaves (1,A); with
            // only (2,B),(2,C), it leaves (2,B). Top and Pop need a non-empty trail, since Last is
            // null on an empty list.
            while (Count > 1 && current.page == Top.page)
            {
                m_Pages.RemoveLast();
            }
        }

        public PagePanel Top
        {
            get { return m_Pages.Last.Value; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (PagePanel item in m_Pages)
            {
                sb.Append(item.ToString());
                sb.Append (Environment.NewLine);
            }
            return sb.ToString();
        }

        public bool Contains(int pageNumber, string panel)
        {
            return m_Pages.Contains(new PagePanel(pageNumber, panel));
        }
    }
}
