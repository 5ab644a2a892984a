/*
 * Tests of the signed-in home page and the video detail page, driven through Phone by on-screen
 * text. Each test starts with SignIn, then taps, swipes and slides, and checks the result with See
 * (which polls) and NotSee, or by reading app state on the main thread through Phone.Run. The
 * private helpers read the featured banner's title, look up a video model by id, and build a
 * video's page address from Portal.Url. Two of them also bring back the player controls, which
 * hide during playback, before tapping a player button. Counts of Phone.Shares, Emails and Dials
 * are read before acting, so only the entries a test adds are checked.
 */
using System;
using System.Linq;
using GarriNia.DeviceStandIn;
using Xamarin.Forms;
using Xunit;

namespace GarriNia.Tests
{
    // The home page, the video detail page and its player, sharing and "Questions?".
    public class HomeTests : PhoneTest
    {
        /// <summary>
        /// Title of the video most tests open; RemovingText is its description, and tests use it to
        /// tell whether that detail page is open.
        /// </summary>
        const string Removing = "Removing and Installing Valves";
        const string RemovingText = "Safe isolation, removing the valve cap and retainer, and setting the valve back with a new gasket.";

        [Fact]
        public void SeriesCardsShowTwoVideosAndShowAllOpensAndClosesTheRest()
        {
            SignIn();
            See(Removing);
            See("Checking the Frame Oil Level");
            NotSee("Cleaning Valve Seats and Guards");
            // Show All expands the card past its first two videos; the test also expects Replacing
            // Valve Springs to stay unlisted even then.
            Phone.Tap("Show All");
            See("Cleaning Valve Seats and Guards");
            NotSee("Replacing Valve Springs");
            // Show Less folds the card back to its first two videos.
            Phone.Tap("Show Less");
            NotSee("Cleaning Valve Seats and Guards");
            See(Removing);
        }

        [Fact]
        public void BannerSwipesTurnsByItselfAndOpensItsVideo()
        {
            SignIn();
            // The banner starts on the first featured video; a left swipe moves to the next one
            // and a right swipe moves back.
            Assert.Equal("Inspecting Compressor Valves", Banner());
            Phone.Swipe("BoxView", "left");
            Assert.Equal("Checking the Frame Oil Level", Banner());
            Phone.Swipe("BoxView", "right");
            Assert.Equal("Inspecting Compressor Valves", Banner());
            // Left alone, the banner advances by itself within 12 seconds, and tapping it opens
            // the detail page of the video it now shows.
            WaitUntil(() => Banner() == "Checking the Frame Oil Level", "the banner to turn by itself", 12);
            Phone.Tap("BoxView");
            See("Reading the sight glass, topping up the crankcase");
            See("Other Videos from this Series \"Lubrication Basics\"");
        }

        [Fact]
        public void ShowDownloadedShowsOnlyDownloadedVideosAndAgainAll()
        {
            SignIn();
            // Before any download, the filter shows only the empty message and hides every series.
            Phone.Tap("Show Downloaded");
            See("No downloaded videos were found on this device");
            NotSee(Removing);
            Phone.Tap("Show All");
            NotSee("No downloaded videos were found on this device");
            See(Removing);

            // The first list item's menu offers Download; the wait reads IsDownloaded on the main
            // thread until video 101 is stored, for up to the default 20 seconds.
            Phone.Tap(Menu);
            Phone.Answer("Download");
            WaitUntil(() => Phone.Run(() => Video(101).IsDownloaded), "the download");
            Phone.Tap("Show Downloaded");
            // Only the series holding the downloaded video stays listed.
            See("Valve Maintenance");
            NotSee(Removing);
            NotSee("Lubrication Basics");
            NotSee("No downloaded videos were found on this device");
            Phone.Tap("Show All");
            See(Removing);
            See("Lubrication Basics");
        }

        [Fact]
        public void ListItemAndRelatedVideoOpenTheDetailPageAndEachBackCollapsesIt()
        {
            SignIn();
            Phone.Tap(Removing);
            See(RemovingText);
            See("Other Videos from this Series \"Valve Maintenance\"");
            See("Cleaning Valve Seats and Guards");
            // The player opens paused at zero with the video's full length, 4:22.
            See("video player: paused 0:00 of 4:22");
            // The detail page collapses in three ways, each checked here: this icon button, a
            // downward swipe on the player controls, and Back, which must return true.
            Phone.Tap("IconButton <EF70>");
            NotSee(RemovingText);

            Phone.Tap(Removing);
            // A related video opens in place of the first: its description shows and the first
            // video's description is gone.
            Phone.Tap("Cleaning Valve Seats and Guards");
            See("Cleaning the seat and guard");
            NotSee(RemovingText);
            Phone.Swipe("video controls", "down");
            NotSee("Cleaning the seat and guard");

            Phone.Tap(Removing);
            See(RemovingText);
            Assert.True(Phone.Back());
            NotSee(RemovingText);
            See("Show Downloaded");
        }

        [Fact]
        public void PlayerSeeksSkipsGoesFullScreenPlaysAndHidesItsControls()
        {
            SignIn();
            Phone.Tap(Removing);
            See("video player: paused 0:00 of 4:22");
            Controls();
            // Sliding to 50 of 0..100 seeks to half of 262 seconds, which is 131 s and shows as
            // 2:11.
            Phone.Slide("of 0..100", 50);
            See("video player: paused 2:11 of 4:22");
            // The first of the two buttons with this text steps back 15 seconds, from 131 s to 116
            // s (1:56); the second steps forward again to 2:11.
            Control("IconButton <EF78>", 0);
            See("video player: paused 1:56");
            Control("IconButton <EF78>", 1);
            See("video player: paused 2:11");
            Controls();
            // At 99 the position is about 259 s (4:19); a forward step of 15 would pass the end,
            // so the player stops at 4:22.
            Phone.Slide("of 0..100", 99);
            Control("IconButton <EF78>", 1);
            See("video player: paused 4:22 of 4:22");

            // The full-screen button turns the phone to landscape and is replaced by a button that
            // returns to portrait, after which the first button shows again.
            Control("IconButton <EF73>");
            Assert.True(Phone.IsLandscape);
            Control("IconButton <EF74>");
            Assert.False(Phone.IsLandscape);
            See("IconButton <EF73>");

            Controls();
            // From the start the video plays, the controls hide within 10 seconds, and a tap on
            // the controls area brings back the pause button.
            Phone.Slide("of 0..100", 0);
            Control("IconButton <EF6E>");
            See("video player: playing");
            WaitUntil(() => Phone.Find("IconButton <EF78>") == null, "the controls to hide", 10);
            Phone.Tap("video controls");
            Control("IconButton <EF6F>");
            See("video player: paused");
        }

        [Fact]
        public void VideoWithoutNetworkOrThatThePortalRefusesBringsAnAlertAndStaysUnloaded()
        {
            SignIn();
            // With no network, opening the video brings an alert and leaves the player without a
            // source; OK and Back return to the list with wifi restored.
            Network("none");
            Phone.Tap(Removing);
            See("No Network Connection");
            See("video player: empty");
            Phone.Answer("OK");
            Phone.Back();
            Network(null);
            // Video 102's key is changed on the main thread to one the portal has no video for, so
            // opening the video is refused, but its description still shows after the alert.
            Phone.Run(() => Video(102).key = "no-such-video");
            Phone.Tap(Removing);
            See("Video Unavailable");
            See("video player: empty");
            Phone.Answer("OK");
            See(RemovingText);
        }

        [Fact]
        public void ShareFromTheDetailPageAndFromAListItemMenu()
        {
            SignIn();
            // Phone.Shares holds entries from earlier in the run, so the counts are taken relative
            // to this starting value.
            var before = Phone.Shares.Count;
            Phone.Tap(Removing);
            Phone.Tap("Share");
            WaitUntil(() => Phone.Shares.Count == before + 1, "the share sheet", 10);
            Assert.Equal(Removing, Phone.Shares.Last().Title);
            // A share from the detail page carries the title, and as text the description, a blank
            // line and the video's page address.
            Assert.Equal(RemovingText + "\n\n" + Page("valve-removal"), Phone.Shares.Last().Text);

            Phone.Back();
            Phone.Tap(Menu);
            Phone.Answer("Share");
            WaitUntil(() => Phone.Shares.Count == before + 2, "the share sheet", 10);
            Assert.Equal("Inspecting Compressor Valves", Phone.Shares.Last().Title);
            // From a list item's menu the first item is shared; only the end of its text, the page
            // address, is checked.
            Assert.EndsWith("\n\n" + Page("valve-inspection"), Phone.Shares.Last().Text);
        }

        [Fact]
        public void ShareWithoutNetworkAlertsAndSharesNothing()
        {
            SignIn();
            var before = Phone.Shares.Count;
            Phone.Tap(Removing);
            See("video player: paused"); // the player has its source before the network goes
            Network("none");
            Phone.Tap("Share");
            See("No Internet Access");
            Phone.Answer("OK");
            Phone.Back();
            Phone.Tap(Menu);
            Phone.Answer("Share");
            See("No Internet Access");
            // Neither alerted attempt adds a share.
            Assert.Equal(before, Phone.Shares.Count);
        }

        [Fact]
        public void QuestionsEmailsOrCallsSupportAndCancelDoesNeither()
        {
            SignIn();
            var emails = Phone.Emails.Count;
            var dials = Phone.Dials.Count;
            Phone.Tap(Removing);
            Phone.Tap("Questions?");
            Phone.Answer("Email");
            Assert.Equal("to support@support.example, subject: Evtalin Tech-Tip Question: " + Removing, Phone.Emails.Last());
            Phone.Tap("Questions?");
            Phone.Answer("Call");
            Assert.Equal("15555550100", Phone.Dials.Last());
            // Cancel adds to neither list, which the final asserts check: after Email, Call and
            // Cancel there is one new entry in each.
            Phone.Tap("Questions?");
            Phone.Answer("Cancel");
            Assert.Equal(emails + 1, Phone.Emails.Count);
            Assert.Equal(dials + 1, Phone.Dials.Count);
        }

        // The title the featured banner shows.
        static string Banner()
        {
            // The banner title is the first Label whose grandparent is a FeaturedControl; First
            // throws if no such label is on screen.
            return Phone.Items().First(i => i.Element is Label && i.Element.Parent?.Parent is FeaturedControl).Text;
        }

        static VideoModel Video(int id)
        {
            // Reads the app's in-memory video list, so callers wrap it in Phone.Run; First throws
            // if no video has that id.
            return VideoStore.VideoData.Videos.First(v => v.id == id);
        }

        static string Page(string key)
        {
            // The portal base address has its api/ segment replaced by videos/ and the key
            // appended, so key valve-removal gives an address ending in videos/valve-removal.
            return Portal.Url.Replace("api/", "videos/") + key;
        }

        // Taps the player's nth button that shows the text, bringing the controls back first if they hid.
        static void Control(string text, int nth = 0)
        {
            if (Phone.Find(text) == null)
                Phone.Tap("video controls");
            // nth picks among buttons with the same text, as with the two skip buttons.
            Phone.Tap(text, nth);
        }

        // Brings the player's controls back if they hid by themselves.
        static void Controls()
        {
            // Only the skip button's presence is checked as the sign that the controls are
            // visible.
            if (Phone.Find("IconButton <EF78>") == null)
                Phone.Tap("video controls");
        }
    }
}
