/*
 * Tests search, its on-device filter, the side menu's contact and document links, and the options
 * page, each after SignIn. Taps and typing go through Phone by on-screen text. Dials, emails and
 * opened addresses come from lists the phone keeps for the whole run, so each test first counts
 * them and then checks only the entries added after. SearchFor types a phrase and submits it, and
 * TapWhenShown waits for menu entries that appear with a delay.
 */
using System.Linq;
using GarriNia.DeviceStandIn;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xunit;

namespace GarriNia.Tests
{
    public class SearchMenuOptionsTests : PhoneTest
    {
        const string Alice = "YWxpY2U6dmFsdmUtMTIz"; // alice:valve-123 in Base64

        void SearchFor(string phrase)
        {
            Phone.Type("Search", phrase);
            Phone.Search("Search");
        }

        // Menu entries fade in one after another: wait for the entry, then tap it.
        void TapWhenShown(string text)
        {
            See(text);
            Phone.Tap(text);
        }

        // The addresses opened after the first `from`, once there are `count` of them (the phone keeps all).
        static string[] UrlsOpened(int from, int count)
        {
            // The wait's result is not checked: if fewer addresses arrive, the shorter list is
            // returned and the caller's Assert.Equal reports the difference.
            Until(() => Phone.OpenedUrls.Count >= from + count, 10);
            return Phone.OpenedUrls.Skip(from).ToArray();
        }

        [Fact]
        public void SearchFindsSeriesTitlesAndTagsAndOpensASeries()
        {
            SignIn();
            Phone.Tap("Search");
            SearchFor("lubrication");
            See("Series Containing \"lubrication\"");
            See("Titles Containing \"lubrication\"");
            See("Related Videos \"lubrication\"");
            See("Checking the Frame Oil Level"); // its tags alone hold the word
            // Tapping a series title replaces the results with that series' videos; the icon
            // button returns to the results.
            Phone.Tap("Lubrication Basics");
            See("IconButton <EEB2>");
            NotSee("Titles Containing");
            See("Checking the Frame Oil Level");
            Phone.Tap("IconButton <EEB2>");
            See("Titles Containing");
            SearchFor("turbine");
            See("No videos were found with the phrase \"turbine\"");
            SearchFor("s,in"); // "valves,installation" holds it only across the comma
            See("No videos were found with the phrase \"s,in\"");
            Phone.Tap("Cancel");
            See("Show Downloaded");
            NotSee("Cancel");
        }

        [Fact]
        public void OnDeviceFilterShowsOnlyDownloadedVideos()
        {
            SignIn();
            Phone.Tap("Inspecting Compressor Valves");
            // The download starts from the detail page, and the Remove button shows once it has
            // finished, within 30 seconds.
            Phone.Tap("Download");
            See("Remove", 30);
            Phone.Back();
            Phone.Tap("Search");
            SearchFor("lubrication");
            See("Series Containing");
            // The picker narrows the results to downloaded videos, and the empty message names the
            // phrase that was searched.
            Phone.Pick("All Videos", "On Device");
            See("No downloaded videos were found while searching for \"lubrication\"");
            SearchFor("valve");
            See("Inspecting Compressor Valves");
            // Of the valve videos, only the downloaded one is listed until the picker goes back to
            // All Videos.
            NotSee("Removing and Installing Valves");
            Phone.Pick("All Videos", "All Videos");
            See("Removing and Installing Valves");
        }

        [Fact]
        public void MenuReachesContactsAndSupportDocuments()
        {
            SignIn();
            int dials = Phone.Dials.Count, emails = Phone.Emails.Count, urls = Phone.OpenedUrls.Count;
            Phone.Tap("AnimatedHamburgerButton");
            Phone.Tap("EVTALIN RESPONSE CENTER");
            TapWhenShown("1 (800) 555 - 0100");
            TapWhenShown("arc@company.example");
            TapWhenShown("https://www.company.example/ARC");
            Phone.Tap("EVTALIN RESPONSE CENTER");
            NotSee("arc@company.example");
            Phone.Tap("HEADQUARTERS");
            TapWhenShown("100 Main St");
            Phone.Tap("Support Documents");
            TapWhenShown("Technical Bulletins");
            // The dialled number keeps only the digits of the number shown, and exactly one new
            // email goes to the address shown in the menu.
            Assert.Equal(new[] { "18005550100" }, Phone.Dials.Skip(dials));
            Assert.StartsWith("to arc@company.example,", Phone.Emails.Skip(emails).Single());
            // Each opened address gets the language parameter appended; the map link encodes the
            // street address with + for spaces and %2C for commas, and the document link also
            // carries the signed-in credentials as AutoAuth.
            Assert.Equal(new[]
            {
                "https://www.company.example/ARC?langType=1033",
                "http://maps.google.com/?q=100+Main+St+Springfield%2C+ST+00000",
                "https://www.vendor-support.example/Support/CTB/?AutoAuth=" + Alice + "&langType=1033"
            }, UrlsOpened(urls, 3));
            // The hamburger button toggles the menu open and closed, and Back must close it when
            // it is open.
            Phone.Tap("AnimatedHamburgerButton");
            NotSee("Technical Bulletins");
            Phone.Tap("AnimatedHamburgerButton");
            See("Technical Bulletins");
            Assert.True(Phone.Back());
            NotSee("Technical Bulletins");
        }

        // A document address that has a query and a fragment keeps both, the sign-in and language before the fragment.
        [Fact]
        public void SupportDocumentLinkKeepsQueryAndFragment()
        {
            SignIn();
            int urls = Phone.OpenedUrls.Count;
            Phone.Run(() =>
            {
                // The link item is built and tapped on the main thread by firing its first gesture
                // recognizer directly.
                var link = new MenuLinkItem("Manual", "https://docs.example/manual?part=3#valves");
                ((TapGestureRecognizer)link.GestureRecognizers[0]).SendTapped(link);
            });
            // Because the address already has a query, the parameters are joined with & and placed
            // before #valves.
            Assert.Equal("https://docs.example/manual?part=3&AutoAuth=" + Alice + "&langType=1033#valves", UrlsOpened(urls, 1).Single());
        }

        [Fact]
        public void OptionsShowTheVersionAndSwitchTheLanguage()
        {
            SignIn();
            // The culture is process-wide, so the English one is restored in finally even if an
            // assertion fails, keeping later tests in English.
            var english = CrossMultilingual.Current.CurrentCultureInfo;
            try
            {
                Phone.Tap("AnimatedHamburgerButton");
                Phone.Tap("Options");
                See("Evtalin Tech-Tip Videos - V1.0");
                // Choosing Spanish asks for confirmation: No keeps English, while Yes switches the
                // texts, so the series title and the search label appear translated within 20
                // seconds.
                Phone.Pick("Language", "español");
                Phone.Answer("No");
                See("Language: English");
                Phone.Pick("Language", "español");
                Phone.Answer("Yes");
                See("Mantenimiento de empaquetaduras", 20);
                See("Buscar");
                NotSee("Valve Maintenance");
            }
            finally
            {
                CrossMultilingual.Current.CurrentCultureInfo = english;
            }
        }
    }
}
