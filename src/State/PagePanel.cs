/*
 * Pairs a page number with a panel name, turning a null panel into an empty string so that null
 * and empty compare and print the same.
 */
namespace Elmetor.Ops.State
{
    [System.Diagnostics.DebuggerDisplay ("PagePanel={ToString()}")]
    public struct PagePanel
    {
        public int page;
        public string panel;

        public PagePanel(int pageNumber, string panel)
        {
            this.page = pageNumber;
            this.panel = string.IsNullOrEmpty(panel) ? string.Empty : panel;
        }

        public override string ToString()
        {
            return string.Format("Page {0}, Panel {1}", page, panel);
        }
    }
}
