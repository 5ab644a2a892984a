/*
 * A list cell that shows one video, bound to that video, and lets the user act on it. A tap
 * publishes a MessagingCenter message carrying the video and the series it came from, if any. The
 * menu button opens an action sheet whose choices depend on whether the video is downloaded,
 * downloading, or neither. The chosen button text decides whether to queue a download, delete the
 * file, cancel a download or share a link, with connectivity checks before downloading and
 * sharing.
 */
using GarriNia.Helpers;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarriNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoListItem : ContentView
    {
        public VideoModel video { get; private set; }

        /// <summary>
        /// Reads through to the video on every call, so it reflects the video's current state
        /// rather than its state at construction.
        /// </summary>
        public bool IsDownloaded { get { return video.IsDownloaded; } }

        /// <summary>
        /// Controls the visibility of the menu button
        /// </summary>
        public bool IsMenuVisible
        {
            // Forwards to the XAML menu button, so callers can hide the menu without reaching into
            // the view's named elements.
            get => menuButton.IsVisible;
            set => menuButton.IsVisible = value;
        }

        private VideoSeriesModel parentSeries;

        public VideoListItem(VideoModel v, VideoSeriesModel series = null)
        {
            video = v;
            // The binding context is set before InitializeComponent, so the XAML bindings resolve
            // against the video as soon as they are created.
            BindingContext = v;
            parentSeries = series;
            InitializeComponent();

            // On tablets, the title label uses the platform's Large named font size.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                titleLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
        }

        private void HandleTapped(object sender, EventArgs e)
        {
            // Subscribers match on the VideoListItem sender type and this key; parentSeries in the
            // payload is null when the constructor got no series.
            MessagingCenter.Send(this, "VideoListItemTapped", new VideoListItemTappedMessageObject(video, parentSeries));
        }

        private async void OnContextMenuClicked(object sender, EventArgs e)
        {
            string answer = "";
            if (video.IsDownloaded)
            {
                // In this case "Remove" is passed as the destructive button, so the sheet offers
                // Remove and Share.
                answer = await Application.Current.MainPage.Navigation.NavigationStack[0].DisplayActionSheet("What would you like to do?".GetTranslationString(),
                   "Cancel".GetTranslationString(),
                   "Remove".GetTranslationString(),
                   "Share".GetTranslationString());
            }
            else if (video.IsDownloading)
            {
                answer = await Application.Current.MainPage.Navigation.NavigationStack[0].DisplayActionSheet("What would you like to do?".GetTranslationString(),
                    "Cancel".GetTranslationString(),
                    "Cancel Download".GetTranslationString(),
                    "Share".GetTranslationString());
            }
            else
            {
                // Passing null as the destructive button leaves only Download and Share.
                answer = await Application.Current.MainPage.Navigation.NavigationStack[0].DisplayActionSheet("What would you like to do?".GetTranslationString(),
                    "Cancel".GetTranslationString(),
                    null,
                    "Download".GetTranslationString(),
                    "Share".GetTranslationString());
            }

            // Both connectivity checks run before the answer is inspected, so they also run when
            // the user cancels.
            var hasNetworkConnection = DependencyService.Get<IInfoService>().HasNetworkConnection();
            var hasWifiConnection = DependencyService.Get<IInfoService>().HasWifiConnection();
            // Answers are matched by translated text, so each label here must equal the one passed
            // to DisplayActionSheet; Cancel or a dismissed sheet matches no branch and does
            // nothing.
            if (answer == "Download".GetTranslationString())
            {
                if (!hasNetworkConnection)
                {
                    Application.Current.MainPage.Navigation.NavigationStack[0].DisplayAlert("No Internet Access".GetTranslationString(),
                        "Please try again when you have wifi or a better cellular connection".GetTranslationString(),
                        "OK".GetTranslationString());
                    return;
                }
                if (!hasWifiConnection)
                {
                    // On a non-WiFi connection the user must confirm with Yes; No returns false
                    // and stops the download.
                    var result = await Application.Current.MainPage.Navigation.NavigationStack[0].DisplayAlert("No WiFi detected".GetTranslationString(),
                    "Continuing without wifi MESSAGE".GetTranslationString(),
                    "Yes".GetTranslationString(),
                    "No".GetTranslationString());
                    if (!result) { return; }
                }
                // Rechecks state after the awaited dialogs, so a video that is already downloaded
                // or downloading is not queued again.
                if (!video.IsDownloaded && !video.IsDownloading)
                {
                    VideoDownloadManager.Instance.AddToQueue(video);
                }
            }
            else if (answer == "Remove".GetTranslationString())
            {
                // Deletion goes ahead only after the user confirms with Yes.
                var result = await Application.Current.MainPage.Navigation.NavigationStack[0].DisplayAlert("Are You Sure".GetTranslationString(),
                    "If you remove this video MESSAGE".GetTranslationString(),
                    "Yes".GetTranslationString(),
                    "No".GetTranslationString());
                if (!result) { return; }
                DependencyService.Get<IFileSystemManager>().DeleteVideo(video);
            }
            else if (answer == "Cancel Download".GetTranslationString())
            {
                VideoDownloadManager.Instance.CancelDownload(video);
            }
            else if (answer == "Share".GetTranslationString())
            {
                if (!hasNetworkConnection)
                {
                    Application.Current.MainPage.Navigation.NavigationStack[0].DisplayAlert("No Internet Access".GetTranslationString(),
                        "Please try again when you have wifi or a better cellular connection".GetTranslationString(),
                        "OK".GetTranslationString());
                    return;
                }
                var data = await VideoStore.GetDataForSharing(video.id);
                // The share text is the email body, a blank line, then the page URL; the email
                // subject becomes the title.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Title = data.EmailSubject,
                    Text = data.EmailBody + "\n\n" + data.PageUrl
                });
            }
        }

        /// <summary>
        /// Payload for the tapped message; its properties can be set only through the constructor.
        /// </summary>
        public class VideoListItemTappedMessageObject
        {
            public VideoModel video { get; private set; }
            public VideoSeriesModel parentSeries { get; private set; }

            public VideoListItemTappedMessageObject(VideoModel video, VideoSeriesModel series)
            {
                this.video = video;
                parentSeries = series;
            }
        }
    }
}
