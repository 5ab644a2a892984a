/*
 * Tests the first-start walkthrough: its seven slides turned by buttons, swipes and drags, and the
 * close button that leads to sign-in and registration.
 */
using GarriNia.DeviceStandIn;
using Xamarin.Forms;
using Xunit;

namespace GarriNia.Tests
{
    public class WalkthroughTests : PhoneTest
    {
        [Fact]
        public void FirstStartWalksThroughSevenSlidesToSignIn()
        {
            StartFirstTime();
            See("Next");
            // Six Next taps go from the first slide to the seventh, where Done takes the place of
            // Next.
            for (int i = 0; i < 6; i++)
                Phone.Tap("Next");
            Phone.Tap("Prev");
            Phone.Tap("Next");
            Phone.Tap("Done");
            See("REGISTER HERE");
        }

        [Fact]
        public void DraggingTurnsTheSlides()
        {
            StartFirstTime();
            for (int i = 0; i < 6; i++)
                Phone.Swipe("SwipableAbsoluteLayout", "left");
            See("Done");
        }

        [Fact]
        public void ASlowDragOfMoreThanAScreenTurnsOneSlide()
        {
            StartFirstTime();
            See("Next");
            // Each slow drag turns a single slide even when it is longer than a screen, so 540 and
            // then 720 units reach slide three, and four Next taps reach the seventh.
            DragSlowlyLeft(540);
            DragSlowlyLeft(720);
            for (int i = 0; i < 4; i++)
                Phone.Tap("Next");
            See("Done");
        }

        // Drags the slides left by that many units and lets go without speed.
        static void DragSlowlyLeft(double distance)
        {
            Phone.Run(() =>
            {
                // Runs on the main thread, expects the walkthrough page to be the app's main page,
                // and releases with zero velocity so no flick is involved.
                var layout = (SwipableAbsoluteLayout)((ContentPage)Phone.App.MainPage).Content;
                layout.Drag((float)-distance, 0);
                layout.DragStopped(0, 0);
            });
        }

        [Fact]
        public void CloseButtonLeadsToSignInWhoseRegisterOpensTheRegistrationPage()
        {
            StartAtSignIn();
            See("REGISTER HERE");
            Phone.Tap("REGISTER HERE");
            See("Register");
        }
    }
}
