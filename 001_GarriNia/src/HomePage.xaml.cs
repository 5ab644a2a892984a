using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Auth;
using System.Net.Http;
using Newtonsoft.Json;
using GarriNia.Views;
using GarriNia.Helpers;

namespace GarriNia {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage {
		private bool isShowingDownloadedOnly;
		private int numberOfVisibleSeries;

		public HomePage () {
			InitializeComponent();
			PopulateVideoSeriesList();
			initializeMenuBarPadding();

			if(Device.RuntimePlatform == "Android" ) {
				EvtalinLogo.Margin = new Thickness(0, -15, 0, 0);
			}
		}

		protected override void OnDisappearing() {
			base.OnDisappearing();
			MessagingCenter.Unsubscribe<VideoListItem, VideoListItem.VideoListItemTappedMessageObject>(this, "VideoListItemTapped");
		}

		private void HandleVideoListItemTapped(VideoListItem videoListItem, VideoListItem.VideoListItemTappedMessageObject messageObject) {
			videoDetailPage.Show(messageObject.video, messageObject.parentSeries);
		}

		private void PopulateVideoSeriesList() {
			VideoSeriesStack.Children.Clear();
			VideoSeriesStack.Padding = new Thickness(0, Constants.TOOLBAR_HEIGHT_WITHOUT_SAFEAREA, 0, 0);
			foreach (VideoSeriesModel videoSeries in VideoStore.VideoData.Series) {
				numberOfVisibleSeries++;
				VideoSeriesListItem videoSeriesListItem = new VideoSeriesListItem(videoSeries);
				videoSeriesListItem.Appeared += SeriesListItem_Appeared;
				videoSeriesListItem.Disappeared += SeriesListItem_Disappeared;
				videoSeriesListItem.ViewCollapsed += SeriesListItem_ViewCollapsed;
				VideoSeriesStack.Children.Add(videoSeriesListItem);
			}
		}

		private void SeriesListItem_Appeared(object sender, EventArgs e) {
			numberOfVisibleSeries++;
			if(noDownloadedVideosMessage.IsVisible) {
				noDownloadedVideosMessage.IsVisible = false;
			}
		}

		private void SeriesListItem_Disappeared(object sender, EventArgs e) {
			numberOfVisibleSeries--;
			if(numberOfVisibleSeries == 0) {
				noDownloadedVideosMessage.IsVisible = true;
			}
		}

		/*
		 * This animation is a little tricky. The goal here is getting the top of the bookmark button to stay where it was when it
		 * was expanded, so it crawls up the screen instead of jumping up. To do so, when the page is scrolled and the element
		 * is collapsed, we can use the position of the elements relative to their container to see how many pixels we need to
		 * increase the scroll position by to keep the element where it was.
		 */
		private void SeriesListItem_ViewCollapsed(object sender, EventArgs e) {
			VideoSeriesListItem listItem = sender as VideoSeriesListItem;
			double parentYPosition = VideoSeriesStack.Y;

			if(videoScrollView.ScrollY < listItem.Y + parentYPosition) {
				/*
				 * If the position that we're going to be scrolling to is lower than the the
				 * current scroll position. We're already scrolled slightly down, so the element
				 * would be jumping if we didn't do this. When the view is collapsed, we need to make sure that
				 * it stays in the same place, so we should not scroll the page if we're near the top. This can be
				 * done by scrolling the element to the top, instead of the center
				 */
				videoScrollView.ScrollToAsync(listItem, ScrollToPosition.Start, false);
			} else {
				//Maintains the view position
				videoScrollView.ScrollToAsync(listItem, ScrollToPosition.Center, false);
				videoScrollView.ScrollToAsync(0, videoScrollView.ScrollY - Constants.TOOLBAR_HEIGHT_WITHOUT_SAFEAREA, false);
			}
		}

		private void initializeMenuBarPadding() {
			double adjustedMenuBarPadding = 5;
			if(Device.RuntimePlatform == "iOS" ) {
				adjustedMenuBarPadding = DependencyService.Get<IInfoService>().GetSafeAreaTop();
			}
			menuBar.Padding = new Thickness(10, adjustedMenuBarPadding, 5, 0);
		}

		private void SearchButton_Clicked(object sender, EventArgs e) {
			searchPage.Show();
		}

		private void ShowDownloadedButton_Clicked(object sender, EventArgs e) {
			isShowingDownloadedOnly = !isShowingDownloadedOnly;	
			//Hide all non-downloaded videos if we're now showing downloaded only. If we're showing all, show downloaded
			foreach(View view in VideoSeriesStack.Children) {
				((VideoSeriesListItem)view).HandleShowDownloadedChanged(isShowingDownloadedOnly);
			}
			if(isShowingDownloadedOnly) {
				ShowDownloadedIcon.TextColor = (Color)Application.Current.Resources["EvtalinBlue"];
				ShowDownloadedButton.Text = TranslateExtension.GetTranslationString("Show All");
			} else {
				ShowDownloadedIcon.TextColor = Color.FromHex("#aaa");
				ShowDownloadedButton.Text = TranslateExtension.GetTranslationString("Show Downloaded");
			}
		}

		private void MenuButton_Tapped(object s, EventArgs e) {
			menuPage.Show();
			videoScrollView.IsEnabled = false;
		}

		private void MenuPage_Dismissed(object s, EventArgs e) {
			menuButton.AnimateToHamburger();
			videoScrollView.IsEnabled = true;
		}

		void VideoScrollView_Scrolled(System.Object s, Xamarin.Forms.ScrolledEventArgs e) {
			bool scrollViewIsAtTop = e.ScrollY <= 0;
			bool featuredControlIsShifted = featureControl.TranslationY != 0;
			bool featuredControlIsStillVisible = e.ScrollY < featureControl.Height;
			if(scrollViewIsAtTop && featuredControlIsShifted) {
				featureControl.TranslationY = 0;
				videoToolbarStackLayout.TranslationY = 0;
				featureControl.SetShouldAnimate(true);
				featureControl.SetTextOpacity(1);
			} else if(featuredControlIsStillVisible && !scrollViewIsAtTop) {
				featureControl.SetShouldAnimate(false);
				featureControl.TranslationY = e.ScrollY * -0.5;
				videoToolbarStackLayout.TranslationY = -e.ScrollY;
				featureControl.SetTextOpacity((featureControl.Height - e.ScrollY) / featureControl.Height);
			} else if(!featuredControlIsStillVisible) {
				videoToolbarStackLayout.TranslationY = -featureControl.Height;
			}
		}

		void SwipeRecognizerBox_Swiped(System.Object s, Xamarin.Forms.SwipedEventArgs e) {
			if(e.Direction == SwipeDirection.Left) {
				featureControl.ShowNext(false);
			} else if(e.Direction == SwipeDirection.Right) {
				featureControl.ShowPrevious();
			}
		}

		void SwipeRecognizerBox_Tapped(System.Object s, System.EventArgs e) {
			featureControl.Tap();
		}

		protected override void OnAppearing() {
			base.OnAppearing();
			MessagingCenter.Subscribe<VideoListItem, VideoListItem.VideoListItemTappedMessageObject>(
			this, "VideoListItemTapped", HandleVideoListItemTapped);

			if(Device.RuntimePlatform == "iOS" ) {
				DependencyService.Get<IStatusBar>().SetStatusBarLight();
			}
		}

		protected override void OnSizeAllocated(double width, double height) {
			base.OnSizeAllocated(width, height);
			Constants.usableScreenHeight = height;

			videoDetailPage.LayoutTo(new Rectangle(0, 0, width, height), 50, null);
			if(width > height) {
				videoDetailPage.RotateToFullScreen();
			} else {
				videoDetailPage.ExitFullScreen();
			}
		}

		protected override bool OnBackButtonPressed() {
			if(!videoDetailPage.isCollapsed) {
				videoDetailPage.Collapse();
			} else if(searchPage.IsVisible) {
				searchPage.Hide();
			} else if(menuPage.IsVisible) {
				menuPage.Hide();
			} else {
				return base.OnBackButtonPressed();
			}
			return true;
		}
	}
}
