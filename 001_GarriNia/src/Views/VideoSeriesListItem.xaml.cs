/*
 * Shows one video series as a list of VideoListItem rows with a download-all control. The
 * constructor builds the rows from VideoStore and shows only the first two, with a show-all toggle
 * when there are three or more. HandleShowDownloadedChanged filters the rows for a downloaded-only
 * mode and raises Appeared or Disappeared. The translated texts of the show-all and download-all
 * buttons also hold their state: each click handler compares the current text to decide whether to
 * expand or collapse, or to download, cancel or remove. AnimateIsDownloading later changes the
 * label once the queued downloads finish.
 */
using System;
using System.Collections.Generic;
using GarriNia.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarriNia.Views
{
	public partial class VideoSeriesListItem : ContentView
	{
		VideoSeriesModel series;
		/// <summary>
		/// Last filter mode passed to HandleShowDownloadedChanged; the expand branch of
		/// ShowAllButton_Clicked reads it so that expanding respects the filter.
		/// </summary>
		bool onlyShowDownloaded;
		public event EventHandler ViewCollapsed;
		public event EventHandler Disappeared;
		public event EventHandler Appeared;


		/// <summary>
		/// BindingContext is set and the named controls are created by InitializeComponent before
		/// PopulateVideosList uses those controls.
		/// </summary>
		public VideoSeriesListItem(VideoSeriesModel vsm)
		{
			series = vsm;
			BindingContext = vsm;
			InitializeComponent();
			PopulateVideosList();

			if (Xamarin.Forms.Device.RuntimePlatform == Device.Android)
			{
				loadIndicator.WidthRequest = 18;
				loadIndicator.HeightRequest = 18;
				loadIndicator.Scale = .75;
			}
		}

		/// <summary>
		/// Counts the rows that pass the filter and leaves at most two of them visible, whatever
		/// expansion was in place before.
		/// </summary>
		public void HandleShowDownloadedChanged(bool showDownloadedOnly)
		{
			int numDownloadable = 0;
			onlyShowDownloaded = showDownloadedOnly;

			foreach (VideoListItem item in VideoListStack.Children)
			{
				if (!showDownloadedOnly || item.video.IsDownloaded)
				{
					numDownloadable++;
				}

				// With three downloaded rows the counter reaches 1, 2 and 3 in turn, so the first
				// two stay visible and the third is hidden; rows that fail the filter are hidden.
				item.IsVisible = ((showDownloadedOnly && item.IsDownloaded) || !showDownloadedOnly) && numDownloadable < 3;
			}

			// With no matching rows the whole series is hidden and Disappeared is raised.
			if (numDownloadable == 0)
			{
				IsVisible = false;

				if (Disappeared != null)
					Disappeared(this, EventArgs.Empty);

			}
			else
			{
				IsVisible = true;
				if (Appeared != null)
					Appeared(this, EventArgs.Empty);

				// Fewer than three matches need no toggle, so it is hidden and a bottom margin is
				// added instead; otherwise the toggle is reset to the collapsed Show All text.
				if (numDownloadable < 3)
				{
					ShowAllButtonStack.IsVisible = false;
					VideoListStack.Margin = new Thickness(0, 0, 0, 15);
				}
				else
				{
					ShowAllButtonStack.IsVisible = true;
					ShowAllButton.Text = TranslateExtension.GetTranslationString("Show All");
					VideoListStack.Margin = new Thickness(0);
				}
			}
		}

		/// <summary>
		/// Adds one VideoListItem per video in the order VideoStore returns them and counts how
		/// many are already downloaded.
		/// </summary>
		void PopulateVideosList()
		{
			List<VideoModel> items = VideoStore.GetVideosInSeries(series);
			int totalVideos = items.Count;
			int numDownloaded = 0;
			IsVisible = true;
			ShowAllButton.Text = TranslateExtension.GetTranslationString("Show All");
			// Turns the toggle icon to its collapsed position almost at once.
			ShowAllIcon.RotateTo(-90, 10);
			VideoListStack.Margin = new Thickness(0);


			foreach (VideoModel video in items)
			{
				if (video.IsDownloaded == true)
				{
					numDownloaded++;
				}
			}

			if (totalVideos > 0)
			{
				if (Appeared != null)
					Appeared(this, EventArgs.Empty);

			}

			for (int i = 0; i < items.Count; i++)
			{
				var videoItem = new VideoListItem(items[i], series);
				VideoListStack.Children.Add(videoItem);

				// Only the first two rows start visible; the rest appear when the list is
				// expanded.
				if (i < 2)
				{
					videoItem.IsVisible = true;
				}
				else
				{
					videoItem.IsVisible = false;
				}
			}

			// A non-empty series with every video downloaded starts in the Remove All state; an
			// empty series keeps its default label.
			if (totalVideos > 0 && numDownloaded == totalVideos)
			{
				downloadAllButtonLabel.Text = TranslateExtension.GetTranslationString("Remove All");
				DownloadAllIcon.IsVisible = false;
				RemoveAllIcon.IsVisible = true;
			}

			if (totalVideos < 3)
			{
				ShowAllButtonStack.IsVisible = false;
				VideoListStack.Margin = new Thickness(0, 0, 0, 15);
			}
			else
			{
				ShowAllButtonStack.IsVisible = true;
				Margin = new Thickness(0);
			}
		}

		void ShowAllButton_Clicked(object sender, EventArgs e)
		{
			// Any text other than Show All means the list is expanded, so this branch collapses
			// it.
			if (ShowAllButton.Text != TranslateExtension.GetTranslationString("Show All"))
			{
				int numShown = 0;

				// Counts visible rows and hides each one from the third visible row onward; rows
				// that are already hidden stay hidden.
				foreach (VideoListItem listItem in VideoListStack.Children)
				{
					if (listItem.IsVisible)
					{
						numShown++;
					}
					listItem.IsVisible = (numShown < 3);
				}

				ShowAllButton.Text = TranslateExtension.GetTranslationString("Show All");
				ShowAllIcon.RotateTo(-90, 150);

				if (ViewCollapsed != null)
					ViewCollapsed(this, EventArgs.Empty);

			}
			else
			{
				int numShown = 0;

				foreach (VideoListItem item in VideoListStack.Children)
				{
					// Expanding shows every row that passes the filter stored in
					// onlyShowDownloaded.
					item.IsVisible = !onlyShowDownloaded || item.IsDownloaded;

					if (item.IsVisible)
					{
						numShown++;
					}
				}

				ShowAllButton.Text = TranslateExtension.GetTranslationString("Show Less");
				ShowAllIcon.RotateTo(90, 150);
			}
		}

		/// <summary>
		/// Picks an action from the current label text: Download All queues downloads, Remove All
		/// deletes files after confirmation, and Cancel All stops downloads in progress and resets
		/// the label.
		/// </summary>
		async void OnDownloadAllButton_Clicked(object sender, EventArgs e)
		{
			List<VideoModel> videos = VideoStore.GetVideosInSeries(series);

			if (downloadAllButtonLabel.Text == TranslateExtension.GetTranslationString("Download All"))
			{
				var infoService = DependencyService.Get<IInfoService>();
				var hasNetwork = infoService.HasNetworkConnection();
				var hasWifi = infoService.HasWifiConnection();

				// Without any network the download is refused; on a connection without wifi the
				// user must agree before it continues.
				if (!hasNetwork)
				{
					App.Current.MainPage.Navigation.NavigationStack[0]
							.DisplayAlert(
							TranslateExtension.GetTranslationString("No Internet Access"),
							TranslateExtension.GetTranslationString("Please try again when you have wifi or a better cellular connection"),
							TranslateExtension.GetTranslationString("OK")
					);

					return;
				}
				else if (!hasWifi)
				{
					var answer = await App.Current.MainPage.Navigation.NavigationStack[0].DisplayAlert(
						TranslateExtension.GetTranslationString("No WiFi detected"),
						TranslateExtension.GetTranslationString("Continuing without wifi MESSAGE"),
						TranslateExtension.GetTranslationString("Yes"),
						TranslateExtension.GetTranslationString("No")
					);

					if (!answer)
					{
						return;
					}
				}

				downloadAllButtonLabel.Text = TranslateExtension.GetTranslationString("Cancel All");
				DownloadAllIcon.IsVisible = false;
				loadIndicator.IsVisible = true;
				loadIndicator.IsRunning = true;
				// The polling timer started here later switches the label to Remove All when no
				// video is still downloading.
				AnimateIsDownloading(videos);

				foreach (VideoModel video in videos)
				{
					// Videos that are already downloaded or downloading are skipped, so none is
					// queued twice.
					if (!video.IsDownloaded && !video.IsDownloading)
					{
						VideoDownloadManager.Instance.AddToQueue(video);
					}
				}

			}
			else if (downloadAllButtonLabel.Text == TranslateExtension.GetTranslationString("Remove All"))
			{
				var answer = await App.Current.MainPage.DisplayAlert(TranslateExtension.GetTranslationString("Are You Sure"),
					"If you remove a video you can no longer play it offline. Do you still want to continue?", TranslateExtension.GetTranslationString("Yes"), TranslateExtension.GetTranslationString("No"));

				if (answer)
				{
					downloadAllButtonStack.Opacity = 0;
					downloadAllButtonLabel.Text = TranslateExtension.GetTranslationString("Download All");
					DownloadAllIcon.IsVisible = true;
					RemoveAllIcon.IsVisible = false;
					downloadAllButtonStack.FadeTo(1);

					foreach (VideoModel video in videos)
					{
						// Both finished and in-progress downloads are deleted.
						if (video.IsDownloaded || video.IsDownloading)
						{
							DependencyService.Get<IFileSystemManager>().DeleteVideo(video);
						}
					}
				}

			}
			else if (downloadAllButtonLabel.Text == TranslateExtension.GetTranslationString("Cancel All"))
			{
				foreach (VideoModel video in videos)
				{
					// Only downloads still in progress are cancelled; finished files are kept.
					if (video.IsDownloading && !video.IsDownloaded)
					{
						VideoDownloadManager.Instance.CancelDownload(video);
					}
				}

				downloadAllButtonStack.Opacity = 0;
				downloadAllButtonLabel.Text = TranslateExtension.GetTranslationString("Download All");
				DownloadAllIcon.IsVisible = true;
				RemoveAllIcon.IsVisible = false;
				loadIndicator.IsVisible = false;
				downloadAllButtonStack.FadeTo(1);
			}
		}

		/// <summary>
		/// Shows the loading animation while a video is downloading
		/// </summary>
		/// <param name="videos">List of videos in a series</param>
		void AnimateIsDownloading(List<VideoModel> videos)
		{
			// Checks every 500 ms; returning true keeps the timer running while any video is still
			// downloading, and returning false stops it.
			Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
			{
				foreach (VideoModel video in videos)
				{
					if (!video.IsDownloaded && video.IsDownloading)
					{
						return true;
					}
				}

				// The label is checked so that, if the user cancelled in the meantime and the
				// label changed, it is not overwritten with Remove All.
				if (downloadAllButtonLabel.Text == TranslateExtension.GetTranslationString("Cancel All"))
				{
					downloadAllButtonLabel.Text = TranslateExtension.GetTranslationString("Remove All");
					loadIndicator.IsVisible = false;
					loadIndicator.IsRunning = false;
					RemoveAllIcon.IsVisible = true;
					downloadAllButtonStack.FadeTo(1);
				}

				return false;
			});
		}
	}
}
