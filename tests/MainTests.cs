/*
 * Checks, on a phone already paired with the camera, that the main page's help overlay opens from
 * its button and closes on a tap.
 */
using Xunit;

namespace torvemex.Tests
{
    public class MainTests : PhoneTest
    {
        [Fact]
        public void HelpButtonShowsTheHelpOverlayAndATapClosesIt()
        {
            Paired();
            Start();
            See("== mainPage");
            Act("tap btn_help");
            See("[tap] #touch");
            Act("tap touch");
            Wait(() => !Screen.Render().Contains("#touch"));
        }
    }
}
