/*
 * Shows one video's details inside a scroll view: its download state, a collapsible description,
 * share and support actions, and other videos from the same series. SetVideo must run before any
 * tap handler, because every handler reads the video field it stores. A download tap queues the
 * video with the shared download manager and listens for its failure event. The progress
 * indicator's DownloadFinished event switches the panel to the on-device state. A remove tap
 * deletes the file through the file system service and resets the panel, and a support tap opens
 * email or a call and logs the choice to analytics.
 */
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GarriNia.Helpers;
using GarriNia.Views;
using Plugin.Multilingual;
using Xamarin.Essentials;

namespace GarriNia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailsView : Xamarin.Forms.ScrollView
    {
        /// <summary>
        /// Set by SetVideo and read by every handler, so it is null until SetVideo has run.
        /// </summary>
        private VideoModel video;
        /// <summary>
        /// Starts as an empty model and is replaced by SetVideo's argument, which may be null; a
        /// null series hides the related-videos list.
        /// </summary>
        private VideoSeriesModel containingSeries;

        public DetailsView()
        {
            InitializeComponent();
            InitializeTapGestures();

            containingSeries = new VideoSeriesModel();
            // Puts the panel into the on-device state: a Remove label with its icon, and an "On
            // Device" status. It also fades back in the download button that the download tap
            // faded out and hid.
            progressIndicator.DownloadFinished += (sender, e) =>
            {
                progressStack.IsVisible = true;
                progressStack.FadeTo(1, 200);
                removeIcon.IsVisible = true;
                downloadImage.IsVisible = false;
                downloadLabel.IsVisible = true;
                downloadLabel.Text = "Remove".GetTranslationString();
                progressLabel.Text = "On Device".GetTranslationString();
                progressLabel.IsVisible = true;
                downloadButton.IsVisible = true;
                downloadButton.FadeTo(1, 175);
            };
        }

        /// <summary>
        /// Routes taps on the download, question and share views to their handlers.
        /// </summary>
        private void InitializeTapGestures()
        {
            var downloadButtonClick = new TapGestureRecognizer();
            downloadButtonClick.Tapped += OnDownloadButtonClicked;
            downloadButton.GestureRecognizers.Add(downloadButtonClick);

            var questionMarkTapGesture = new TapGestureRecognizer();
            questionMarkTapGesture.Tapped += OnQuestionClicked;
            questionButton.GestureRecognizers.Add(questionMarkTapGesture);

            var shareTapGesture = new TapGestureRecognizer();
            shareTapGesture.Tapped += OnShareClicked;
            shareButton.GestureRecognizers.Add(shareTapGesture);
        }

        private async void OnShareClicked(object sender, EventArgs e)
        {
            IInfoService infoService = DependencyService.Get<IInfoService>();
            // Sharing needs the server for its data, so it stops with an alert when offline. The
            // alert is shown on the root page of the navigation stack and is not awaited.
            if (!infoService.HasNetworkConnection())
            {
                Application.Current.MainPage.Navigation.NavigationStack[0].DisplayAlert
                    ("No Internet Access".GetTranslationString(), 
                    "Please try again when you have wifi or a better cellular connection".GetTranslationString(), 
                    "OK".GetTranslationString());

                return;
            }

            // The shared text is the email body, a blank line, then the page URL.
            ShareVideoData data = await VideoStore.GetDataForSharing(video.id);

            await Share.RequestAsync(new ShareTextRequest
            {
                Title = data.EmailSubject,
                Text = data.EmailBody + "\n\n" + data.PageUrl
            });
        }

        private async void OnDownloadButtonClicked(object sender, System.EventArgs e)
        {
            #region video not downloaded or downloading 
            // Only a video that is neither downloaded nor downloading starts a download. A tap
            // while it is downloading matches neither branch and does nothing.
            if (!video.IsDownloaded && !video.IsDownloading)
            {
                IInfoService infoService = DependencyService.Get<IInfoService>();
                if (!infoService.HasNetworkConnection())
                {
                    Application.Current.MainPage.Navigation.NavigationStack[0].DisplayAlert("No Internet Access".GetTranslationString(), "Please try again when you have wifi or a better cellular connection".GetTranslationString(), "OK".GetTranslationString());
                    return;
                }

                // On a connection without wifi the user must confirm. Choosing No returns false
                // and cancels the download.
                if(!infoService.HasWifiConnection())
                {
                    bool shouldContinue = await Application.Current.MainPage.Navigation.NavigationStack[0].
                        DisplayAlert("No WiFi detected".GetTranslationString(),
                        "Continuing without wifi MESSAGE".GetTranslationString(),
                        "Yes".GetTranslationString(),
                        "No".GetTranslationString());

                    if (!shouldContinue)
                        return;
                }

                // The progress stack is reset to zero and shown with an empty status before the
                // button fades. The fade is awaited so the button is hidden only after it has
                // turned fully transparent.
                progressIndicator.progress = 0;
                progressStack.IsVisible = true;
                progressStack.Opacity = 1;
                progressLabel.Text = "";

                await downloadButton.FadeTo(0, 250);
                downloadButton.IsVisible = false;

                // Subscribed before the video is queued. OnVideoDownloadComplete removes this
                // subscription when it runs.
                VideoDownloadManager.Instance.DownloadFailed += OnVideoDownloadComplete;
                VideoDownloadManager.Instance.AddToQueue(video);
            }
            #endregion

            #region Video already downloaded
            else if(video.IsDownloaded)
            {
                // Removing a download always asks for confirmation first.
                bool response = await Application.Current.MainPage.Navigation.NavigationStack[0].
                DisplayAlert("Are You Sure".GetTranslationString(),
                "If you remove this video MESSAGE".GetTranslationString(),
                "Yes".GetTranslationString(), "No".GetTranslationString()
                );

                if (!response)
                    return;
                
                DependencyService.Get<IFileSystemManager>().DeleteVideo(video);
                    
                // The fade is not awaited and IsVisible is cleared straight after it, so the stack
                // disappears at once.
                progressStack.FadeTo(0, 200);
                progressStack.IsVisible = false;

                // Clears the indicator so a later download starts from an empty bar.
                progressIndicator.Reset(false);

                downloadLabel.Text = "Download".GetTranslationString();
                removeIcon.IsVisible = false;
                downloadImage.IsVisible = true;
            }
            #endregion
        }

        /// <summary>
        /// Wired only to DownloadFailed in this class. It unsubscribes itself first, then, if the
        /// video is still not on the device, restores the same not-downloaded state that SetVideo
        /// builds.
        /// </summary>
        private void OnVideoDownloadComplete(object sender, EventArgs e)
        {
            VideoDownloadManager.Instance.DownloadFailed -= OnVideoDownloadComplete;

            if (!video.IsDownloaded)
            {
                progressIndicator.Reset(false);
                progressStack.IsVisible = false;
                progressStack.Opacity = 0;
                downloadLabel.Text = "Download".GetTranslationString();
                downloadButton.Opacity = 1;
                downloadButton.IsVisible = true;
                downloadImage.IsVisible = true;
                removeIcon.IsVisible = false;
                downloadLabel.IsVisible = true;
            }
        }

        /// <summary>
        /// Toggles the description between collapsed (60) and -1, which Xamarin.Forms treats as no
        /// requested height, so the text takes its natural size. ForceLayout makes the scroll view
        /// measure the new height again.
        /// </summary>
        private void OnReadMoreBtnClicked(object sender, System.EventArgs e)
        {
            if(description.HeightRequest == -1)
            {
                description.HeightRequest = 60;
            }
            else
            {
                description.HeightRequest = -1;
            }

            ForceLayout();
        }

        #region SetVideo()
        /// <summary>
        /// This is async void, so callers cannot await it. The details stay hidden behind the
        /// spinning load indicator until the related list is built, or until the method finds there
        /// is no series.
        /// </summary>
        public async void SetVideo(VideoModel v, VideoSeriesModel series)
        {
            BindingContext = v;
            video = v;
            containingSeries = series;
            VideoDetailStack.IsVisible = false;
            loadIndicator.IsVisible = true;
            loadIndicator.IsRunning = true;

            #region labels and buttons
            // The three branches match the states that the download handlers produce: downloaded,
            // downloading, and not downloaded.
            if (v.IsDownloaded)
            {
                progressIndicator.FinishDownloading();
                progressStack.Opacity = 1;
                progressStack.IsVisible = true;
                progressLabel.Text = "On Device".GetTranslationString();
                downloadLabel.Text = "Remove".GetTranslationString();
                removeIcon.IsVisible = true;
                downloadImage.IsVisible = false;
                downloadLabel.IsVisible = true;
            }
            else if (v.IsDownloading)
            {
                // While downloading, only the progress stack shows. The download button's
                // visibility is left as it was.
                progressStack.IsVisible = true;
                progressStack.Opacity = 1;
                progressLabel.Text = "";
                removeIcon.IsVisible = false;
                downloadImage.IsVisible = false;
                downloadLabel.IsVisible = false;
            }
            else
            {
                progressIndicator.Reset(false);
                progressStack.IsVisible = false;
                progressStack.Opacity = 0;
                downloadLabel.Text = "Download".GetTranslationString();
                downloadButton.Opacity = 1;
                downloadButton.IsVisible = true;
                downloadImage.IsVisible = true;
                removeIcon.IsVisible = false;
                downloadLabel.IsVisible = true;
            }
            #endregion

            // Jumps to the top without animation so that a view reused for another video does not
            // keep its old scroll position.
            await ScrollToAsync(0, 0, false);


            // With no series, the related list is hidden and the description height is toggled
            // once. For example, a fresh description at -1 becomes collapsed at 60.
            if (containingSeries == null)
            {
                relatedVideosStack.IsVisible = false;
                OnReadMoreBtnClicked(this, EventArgs.Empty);
                VideoDetailStack.IsVisible = true;
                loadIndicator.IsVisible = false;
                loadIndicator.IsRunning = false;
                return;
            }

            // Child 0 is the header label, for example More from "Series Name" built from the
            // translated prefix.
            relatedVideosStack.IsVisible = true;
            (relatedVideosStack.Children[0] as Label).Text = "More from".GetTranslationString() + " \"" + containingSeries.MediaSeriesName + "\"";

            // Removes the items added by an earlier SetVideo call, keeping only the header.
            while (relatedVideosStack.Children.Count > 1)
            {
                relatedVideosStack.Children.RemoveAt(1);
            }

            // Returning false makes this a one-shot callback that runs after 300 ms.
            Device.StartTimer(TimeSpan.FromMilliseconds(300), () =>
            {
                List<VideoModel> relatedVideos = VideoStore.GetVideosInSeries(containingSeries);

                // Remove drops the current video by its Equals. The title check below also skips
                // any entry that shares the current video's title.
                relatedVideos.Remove(video);

                if (relatedVideos.Count > 0)
                {
                    relatedVideosStack.IsVisible = true;
                    foreach (VideoModel current in relatedVideos)
                    {
                        if (current.title != v.title)
                        {
                            VideoListItem i = new VideoListItem(current, containingSeries);
                            // Related items are shown without their menu.
                            i.IsMenuVisible = false;
                            relatedVideosStack.Children.Add(i);
                        }
                    }
                }
                else
                {
                    relatedVideosStack.IsVisible = false;
                }

                VideoDetailStack.IsVisible = true;
                loadIndicator.IsVisible = false;
                loadIndicator.IsRunning = false;

                return false;
            });
        }
        #endregion

        public async void OnQuestionClicked(object sender, EventArgs e)
        {
            // The two-letter language code is sent with every analytics event below.
            string language = CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName;

            // The returned text is compared with the same translated strings, so matching works in
            // any language. Cancel and dismissal fall through to the final branch.
            string action = await Application.Current.MainPage.Navigation.NavigationStack[0].DisplayActionSheet(
                "Need support for your compressor".GetTranslationString() + "?", 
                "Cancel".GetTranslationString(), 
                null, 
                new string[] { "Email".GetTranslationString(), "Call".GetTranslationString() }
                );

            if (action == "Email".GetTranslationString())
            {
                string toEmailAddress = "support@support.example";
                // The subject carries the video's title, and the body is left empty.
                string emailSubject = "Evtalin Tech-Tip Question: " + video.title;

                DependencyService.Get<IMediaService>().SendEmail(toEmailAddress, emailSubject, "");

                Analytics.TrackEvent("Question Button Clicked", new Dictionary<string, string>
                {
                    { "Action", "Email" },
                    { "Video", video.title },
                    { "Language", language}
                });
            }
            else if (action == "Call".GetTranslationString())
            {
                string phoneNumber = "15555550100";

                DependencyService.Get<IMediaService>().CallPhoneNumber(phoneNumber);

                Analytics.TrackEvent("Question Button Clicked", new Dictionary<string, string>
                {
                    { "Action", "Call" },
                    { "Video", video.title },
                    { "Language", language}
                });
            }
            else
            {
                // Covers both the Cancel button and a dismissed sheet, which both end up logged as
                // Cancel.
                Analytics.TrackEvent("Question Button Clicked", new Dictionary<string, string>
                {
                    { "Action", "Cancel" },
                    { "Video", video.title },
                    { "Language", language}
                });
            }
        }
    }
}
