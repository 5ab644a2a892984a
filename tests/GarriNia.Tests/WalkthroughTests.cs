using GarriNia.DeviceStandIn;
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
        public void CloseButtonLeadsToSignInWhoseRegisterOpensTheRegistrationPage()
        {
            StartAtSignIn();
            See("REGISTER HERE");
            Phone.Tap("REGISTER HERE");
            See("Register");
        }
    }
}
