using Elmetor.Ops.State;
using Xunit;

namespace Ops.Tests
{
    public class NavigationTests
    {
        [Fact]
        public void RevisitingAPageCutsTheTrailBackToIt()
        {
            var trail = new PageTrail();
            trail.Add(1, null);
            trail.Add(2, "A");
            trail.Add(3, "");

            trail.Add(2, "A");

            Assert.Equal(2, trail.Count);
            Assert.Equal(new PagePanel(2, "A"), trail.Top);
            Assert.True(trail.Contains(1, ""));
            Assert.False(trail.Contains(3, null));
        }

        [Fact]
        public void GoingBackLeavesEveryPanelOfThePageButKeepsTheFirstPage()
        {
            var trail = new PageTrail();
            trail.Add(1, "");
            trail.Add(2, "A");
            trail.Add(2, "B");

            trail.Pop();
            Assert.Equal(1, trail.Count);
            Assert.Equal(1, trail.Top.page);

            trail.Pop();
            Assert.Equal(1, trail.Count);
        }
    }
}
