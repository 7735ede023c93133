/*
 * Keeps pages as a last-in, first-out stack of entries, each pairing a page object number with its
 * data; Current reads the top entry without removing it.
 */
using System.Collections.Generic;

namespace Elmetor.Ops.Input
{
    internal class PageStackEntry
    {
        public int PageObjectNumber;
        public object PageData;

        public PageStackEntry(int pageObjNum, object pageData)
        {
            this.PageObjectNumber = pageObjNum;
            this.PageData = pageData;
        }
    }

    internal class PageStack : Stack<PageStackEntry>
    {
        public PageStackEntry Current
        {
            get
            {
                // Peek throws InvalidOperationException on an empty stack, so callers must make
                // sure Count is above zero first.
                return base.Peek();
            }
        }
        
        public bool ContainsPage(int pageObjNum)
        {
            // Scans every entry from the top down, so a page anywhere in the stack counts, not
            // only the current one.
            foreach (PageStackEntry r in this)
            {
                if (r.PageObjectNumber == pageObjNum)
                {
                    return true;
                }
            }
            return false;
        }
        
        public void Push(int pageObjNum, object pageData)
        {
            base.Push(new PageStackEntry(pageObjNum, pageData));
        }
    }
}
