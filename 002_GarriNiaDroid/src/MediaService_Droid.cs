/*
 * Android IMediaService that passes a phone number, e-mail address or URL to other apps through
 * intents, and checks whether a URL answers a HEAD request.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using GarriNia.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(MediaService_Droid))]

namespace GarriNia.Droid
{
    public class MediaService_Droid : IMediaService
    {
        public void CallPhoneNumber(string number)
        {
            // ActionDial opens the dialer with the number filled in; the user still places the
            // call.
            StartActivity(new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + number)));
        }

        public void SendEmail(string address, string subject = "", string message = "")
        {
            // ActionSendto with a mailto address limits the choice to e-mail apps.
            var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:" + address));
            intent.PutExtra(Intent.ExtraSubject, subject ?? "");
            intent.PutExtra(Intent.ExtraText, message ?? "");
            StartActivity(intent);
        }

        public void OpenUrl(string url)
        {
            StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
        }

        // a HEAD request, run off the main thread, with a short timeout; any failure counts as unreachable
        public bool IsUrlReachable(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            try
            {
                // Result blocks the caller for up to the 10-second timeout. A failure arrives
                // wrapped in an AggregateException, which the catch below also takes.
                return Task.Run(async () =>
                {
                    using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                    using (var request = new HttpRequestMessage(HttpMethod.Head, url))
                    using (var response = await client.SendAsync(request))
                    {
                        return response.IsSuccessStatusCode;
                    }
                }).Result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static void StartActivity(Intent intent)
        {
            // Android requires NewTask when an activity is started from the application context
            // rather than from an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            try
            {
                Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                // no app on the phone handles it
            }
        }
    }
}
