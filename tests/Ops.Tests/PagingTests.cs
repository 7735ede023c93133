/*
 * Tests PagingCollection with pages of ten items: walking pages, removing an item, and enumerating
 * a short last page. Page reads the page buffer through the collection's enumerator, dropping null
 * slots, so its results show what a bound list would show.
 */
using System.Linq;
using Elmetor.Ops.Common;
using Xunit;

namespace Ops.Tests
{
    public class PagingTests
    {
        // What a bound list shows: the page buffer, without the empty slots of a short last page.
        private static string[] Page(PagingCollection<string> items)
        {
            return items.Where(i => i != null).ToArray();
        }

        [Fact]
        public void PagesWalkForwardAndBackAndTheLastPageHoldsTheRemainder()
        {
            // 25 items at ten a page make pages of 10, 10 and 5, so the third NextPage returns
            // false and the page stays 3.
            var items = new PagingCollection<string>(Enumerable.Range(1, 25).Select(i => i.ToString()));
            Assert.Equal(3, items.PageCount);
            Assert.Equal(10, Page(items).Length);
            Assert.Equal("1", Page(items)[0]);

            Assert.True(items.NextPage());
            Assert.True(items.NextPage());
            Assert.False(items.NextPage());
            Assert.Equal(3, items.CurrentPage);
            Assert.Equal(5, items.PageItemCount);
            Assert.Equal(new[] { "21", "22", "23", "24", "25" }, Page(items));

            Assert.True(items.PreviousPage());
            Assert.Equal("11", Page(items)[0]);
        }

        [Fact]
        public void RemovingTheLastPagesItemsMovesBackToTheNewLastPage()
        {
            var items = new PagingCollection<int>(Enumerable.Range(1, 11));
            items.NextPage();
            Assert.Equal(2, items.CurrentPage);

            // With 11 items, page 2 holds only 11; removing it leaves one page, and the current
            // page falls back to 1.
            Assert.True(items.Remove(11));

            Assert.Equal(1, items.PageCount);
            Assert.Equal(1, items.CurrentPage);
            Assert.Equal(Enumerable.Range(1, 10), items);
        }

        [Fact]
        public void AShortLastPageEnumeratesOnlyItsItems()
        {
            var items = new PagingCollection<int>(Enumerable.Range(1, 12));
            Assert.True(items.NextPage());

            Assert.Equal(new[] { 11, 12 }, items);
            int rows = 0;
            // The non-generic enumerator is counted as well, and must also yield only the 2 items.
            foreach (object row in (System.Collections.IEnumerable)items)
            {
                rows++;
            }
            Assert.Equal(2, rows);
        }
    }
}
