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

        /// <summary>
        /// The sample's pages (1 sign-in, 2 transaction, 3 in transaction, 4 condiments): the page prompt lists them and
        /// goes to the page picked, a page key goes to the page it carries, and a key set to a page that is not configured
        /// ends INVALID_PAGE_NBR.
        /// </summary>
        [Fact]
        public void PageKeysAndThePagePromptGoToTheConfiguredPages()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "NextPagePrompt", "@Entries", "AsciiData 0 3", "DialogOk", "NextPage 0 =2", "NextPage 0 =9", "DialogOk", "")).Replace("\r\n", "\n");

            Assert.Contains("? Request Selection: Select next page", printed);
            Assert.Contains("= Entries: 1 - Sign In | 2 - Transaction | 3 - In Transaction | 4 - Condiments\n", printed);
            string chosen = printed.Substring(printed.IndexOf("> AsciiData 0 3"));
            Assert.Contains("= page 3 ", chosen.Substring(0, chosen.IndexOf("< NextPagePrompt: OK")));
            string key = printed.Substring(printed.IndexOf("> NextPage 0 =2"));
            Assert.Contains("= page 2 ", key.Substring(0, key.IndexOf("< NextPage: OK")));
            Assert.Contains("? Request Error: INVALID_PAGE_NBR 9", printed);
            Assert.Contains("< NextPage: INVALID_PAGE_NBR", printed);
        }

        /// <summary>
        /// A redraw prints the page on top again; with the translation turned off it is shown untranslated, and turned
        /// on again it is not.
        /// </summary>
        [Fact]
        public void RedrawShowsThePageWithTheTranslationModeSet()
        {
            string printed = ShellSession.Run(ShellSession.SignIn +
                "DisableLanguageTranslation\nDialogOk\nRedrawPageContent\nEnableLanguageTranslation\nDialogOk\nRedrawPageContent\nSignOut\n").Replace("\r", "");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("> RedrawPageContent\n= page 2  (no translation)\n< RedrawPageContent: OK\n", printed);
            Assert.Contains("> RedrawPageContent\n= page 2 \n< RedrawPageContent: OK\n", printed);
        }

        /// <summary>
        /// The Bar assigns a hub page: in the Bar, Hub opens the hub page in the engagement container.
        /// </summary>
        [Fact]
        public void HubOpensTheHubPage()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + "TransactionRvcIndex 2\nHub\n");

            Assert.Contains("= engage page Hub", printed);
            Assert.Contains("= container Engage", printed);
            Assert.Contains("< Hub: OK", printed);
        }

        /// <summary>
        /// A redraw prints the hot dog's condiment popup while it is up, and the page shown after it once the check is
        /// paid and after the sign-out.
        /// </summary>
        [Fact]
        public void RedrawAfterAPopupPrintsThePageShownSince()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 111\nMenuItem 104\nRedrawPageContent\nPayment 1 Cash:Cash\nRedrawPageContent\nSignOut\nRedrawPageContent\n").Replace("\r", "");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("> RedrawPageContent\n= popup page 4\n", printed);
            Assert.Contains("> RedrawPageContent\n= page 2 \n", printed);
            Assert.Contains("> RedrawPageContent\n= page 1 \n", printed);
        }
    }
}
