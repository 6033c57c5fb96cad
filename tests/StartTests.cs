/*
 * Checks first starts: the version splash, then the terms, where agreeing stores Contract true in
 * APP and opens the tutorial. Terms already agreed skip straight to the tutorial, and a paired
 * camera starts on the main page.
 */
using System.IO;
using Xunit;

namespace torvemex.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void FirstStartShowsVersionThenTermsAndAgreeingLeadsToTutorial()
        {
            Start();
            See("Version 1.0.0");
            var terms = See("== TermsOfService");
            Assert.Contains("第１条", terms);

            Act("tap 同意する");
            See("== tutorialPage");
            Assert.Contains("\"Contract\":true", File.ReadAllText(Docs("APP")));
        }

        [Fact]
        public void AgreedTermsAreNotShownAgainAtTheNextStart()
        {
            Agreed();
            Start();
            var screen = See("== tutorialPage");
            Assert.DoesNotContain("TermsOfService", screen);
        }

        [Fact]
        public void PairedCameraStartsOnTheMainPage()
        {
            Paired();
            Start();
            See("== mainPage");
        }
    }
}
