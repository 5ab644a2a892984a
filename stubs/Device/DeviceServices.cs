/*
 * Stand-in for the Android head's device services (IInfoService, IMediaService, IStatusBar) on the
 * stand-in phone. Network and Wi-Fi come from GARRINIA_NETWORK (none, cellular or wifi; wifi when
 * unset), read on each call. The phone's network reaches this machine only.
 */
using System;
using System.IO;
using System.Net.Http;

namespace GarriNia.DeviceStandIn
{
    class InfoService : IInfoService
    {
        public string AppVersionName
        {
            get
            {
                var version = typeof(App).Assembly.GetName().Version;
                return version == null ? "1.0" : version.Major + "." + version.Minor;
            }
        }

        public double DeviceScreenWidth
        {
            get { return Phone.Width; }
        }

        public double DeviceScreenHeight
        {
            get { return Phone.Height; }
        }

        // The user may turn the phone; nothing turns until then.
        public void SetLandscapeSupport()
        {
        }

        public void RemoveLandscapeSupport()
        {
            Phone.Rotate(false);
        }

        public void ForceLandscape()
        {
            Phone.Rotate(true);
        }

        public void ForcePortrait()
        {
            Phone.Rotate(false);
        }

        public DeviceOrientations GetOrientation()
        {
            return Phone.IsLandscape ? DeviceOrientations.Landscape : DeviceOrientations.Portrait;
        }

        public bool HasNetworkConnection()
        {
            return Network != "none";
        }

        public bool HasWifiConnection()
        {
            return Network == "wifi";
        }

        static string Network
        {
            get { return (Environment.GetEnvironmentVariable("GARRINIA_NETWORK") ?? "wifi").Trim().ToLowerInvariant(); }
        }

        public double GetSafeAreaTop()
        {
            return 0;
        }

        public double GetSafeAreaBottom()
        {
            return 0;
        }
    }

    class MediaService : IMediaService
    {
        public void CallPhoneNumber(string number)
        {
            Phone.Record(Phone.dials, "dialer", number);
        }

        public void SendEmail(string address, string subject = "", string message = "")
        {
            Phone.Record(Phone.emails, "e-mail", "to " + address + ", subject: " + subject + (string.IsNullOrEmpty(message) ? "" : ", text: " + message));
        }

        public void OpenUrl(string url)
        {
            Phone.Record(Phone.openedUrls, "browser", url);
        }

        public bool IsUrlReachable(string url)
        {
            return IsReachable(url);
        }

        // An existing local file, or an http(s) address on this machine that answers a HEAD request.
        public static bool IsReachable(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return File.Exists(url);
            }
            if (uri.IsFile)
            {
                return File.Exists(uri.LocalPath);
            }
            if ((uri.Scheme != "http" && uri.Scheme != "https") || !uri.IsLoopback)
            {
                return false;
            }
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
                using (var response = client.Send(new HttpRequestMessage(HttpMethod.Head, uri)))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    // The text screen has no status bar to hide, show or tint.
    class StatusBar : IStatusBar
    {
        public void HideStatusBar()
        {
        }

        public void ShowStatusBar()
        {
        }

        public void SetStatusBarDark()
        {
        }

        public void SetStatusBarLight()
        {
        }
    }
}
