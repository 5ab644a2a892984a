/*
 * A label in the EvtalinBlue resource colour that opens its own text as a map search when tapped.
 * Newlines become spaces and the text is URL-encoded, so "1 Main St\nTown" becomes
 * q=1+Main+St+Town. The query goes to Apple Maps on iOS and to Google Maps on Android.
 */
using System;
using System.Net;
using Plugin.Settings;
using Xamarin.Forms;

namespace GarriNia
{
    public class AddressLabel : Label_Regular
    {
        public AddressLabel()
        {
            TextColor = (Color) Application.Current.Resources["EvtalinBlue"];

            TapGestureRecognizer tapGR = new TapGestureRecognizer();
            tapGR.Tapped += (sender, e) => {
                Device.OnPlatform(iOS: () => {
                    var mapUrl = "http://maps.apple.com/?q=" + WebUtility.UrlEncode(this.Text.Replace("\n", " "));
                    Xamarin.Forms.Device.OpenUri(new Uri(mapUrl));
                },
                              Android: () => {
                                  var mapUrl = "http://maps.google.com/?q=" + WebUtility.UrlEncode(this.Text.Replace("\n", " "));
                                  Xamarin.Forms.Device.OpenUri(new Uri(mapUrl));
                              });
            };
            this.GestureRecognizers.Add(tapGR);
        }
    }
}
