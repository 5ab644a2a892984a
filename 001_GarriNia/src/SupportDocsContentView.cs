/*
 * Shows a menu of support-document links, each a tappable row that opens its web page in the
 * device browser. On a tap, a row records an analytics event and reads the stored username and
 * password. It appends them as a Base64 AutoAuth query parameter, followed by a langType language
 * code, before opening the address. SupportDocsContentView stacks three such rows under translated
 * titles. Its constructor hides them, and Show then slides and fades them into place one after
 * another.
 */
using System;
using System.Threading.Tasks;
using GarriNia.Helpers;
using Xamarin.Forms;

namespace GarriNia
{
    public class MenuLinkItem : ContentView
    {
        string url;
        public MenuLinkItem(string header, string webAddress){
            url = webAddress;

            IconLabel arrow = new IconLabel{
                Text = "\uEF70",
                TextColor = Color.FromHex("bbbbbb"),
                HorizontalOptions = LayoutOptions.End,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            Label Header = new Label
            {
                Text = header,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            var headerStack = new StackLayout {
                Padding = new Thickness(25,15,15,15),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children = { Header, arrow }
            };
            var mainStack = new StackLayout{
                Spacing = 0,
                Children = {
                    headerStack,
                    new BoxView
                    {
                        BackgroundColor = Color.FromHex("dddddd"),
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.End
                    }
                }
            };
            Content = mainStack;

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // The handler reads the credentials again on every tap, so later changes to the stored
            // account are picked up.
            tapGestureRecognizer.Tapped += async (object sender, System.EventArgs e) => {
                var properties = new System.Collections.Generic.Dictionary<string, string>() {
                    {"Destination", header},
                    {"URL", webAddress}
                };
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Link Pressed", properties);

                string username = await SecureStorageAccountStore.GetUsername();
                string password = await SecureStorageAccountStore.GetPassword();
                // Encodes "username:password" as UTF-8 and then Base64; the UrlEncode call below
                // escapes the Base64 characters +, / and =.
                string encodedCredentials = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(username + ":" + password));
                var address = url;
                // From here encodedCredentials holds the whole suffix. It starts with & when the
                // address already has a query and with ? otherwise; langType always follows with
                // &, because the suffix has already opened the query.
                if (address.Contains("?"))
                    encodedCredentials = "&AutoAuth=" + System.Net.WebUtility.UrlEncode(encodedCredentials);
                else
                    encodedCredentials = "?AutoAuth=" + System.Net.WebUtility.UrlEncode(encodedCredentials);

                // The LCID is derived from the two-letter name of the current app language, so the
                // page receives a numeric language id.
                CultureInfoExtended cultureInfoExtended = new CultureInfoExtended(Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName);
                encodedCredentials += "&langType=" + cultureInfoExtended.LCID.ToString();

                if (address.Contains("#")){
                    int index = address.IndexOf('#');
                    address = address.Substring(0, index) + encodedCredentials + address.Substring(index);
                }
                else {
                    address += encodedCredentials;
                }

                Xamarin.Forms.Device.OpenUri(new System.Uri(address));
            };
            GestureRecognizers.Add(tapGestureRecognizer);
        }
    }

    public class SupportDocsContentView : ContentView, IMenuContent
    {
        public SupportDocsContentView()
        {
            MenuLinkItem engineeringReferences = new MenuLinkItem(TranslateExtension.GetTranslationString("Engineering Reference Documents"), "https://www.vendor-support.example/Support/Engineering-References/");
            MenuLinkItem technicalBulletins = new MenuLinkItem(TranslateExtension.GetTranslationString("Technical Bulletins"), "https://www.vendor-support.example/Support/CTB/");
            MenuLinkItem productManuals = new MenuLinkItem(TranslateExtension.GetTranslationString("Product Manuals"), "https://www.vendor-support.example/Support/Manuals/Product-Technical-Manuals/");

            StackLayout mainStackLayout = new StackLayout {
                Padding = new Thickness(0,0,0,0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    engineeringReferences, technicalBulletins, productManuals
                }
            };
            Content = mainStackLayout;

            // This is important for animating in
            Hide();
        }

        /// <summary>
        /// Moves each row 25 units to the left and makes it transparent, the state Show animates
        /// from. Show never resets this, so Hide must run before each replay.
        /// </summary>
        public void Hide()
        {
            var stack = Content as StackLayout;
            foreach (VisualElement v in stack.Children) {
                v.TranslationX = -25;
                v.Opacity = 0;
            }
        }

        public async void Show()
        {
            uint animationTime = 200;
            int stagger = 25;
            StackLayout stack = Content as StackLayout;
            Easing easing = Easing.SinIn;

            // Rows start 25 ms apart, so the third begins about 50 ms after the first, and each
            // animation takes 200 ms. Control returns to the caller at the first await.
            foreach (VisualElement v in stack.Children) {
                v.TranslateTo(0.0, 0.0, animationTime, easing);
                v.FadeTo(1, animationTime);
                await Task.Delay(stagger);
            }
        }
    }
}
