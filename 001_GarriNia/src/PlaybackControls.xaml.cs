/*
 * Builds a video playback overlay and turns its taps, swipes and slider drags into events for the
 * owning view to handle. The host pushes state in: UpdateDurationTime sets the length that
 * UpdateTime uses to move the slider, and Reset returns the display to zero. Slider positions go
 * out as fractions, and the slider's touch state decides whether it is being driven by the user or
 * by playback.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarriNia {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlaybackControls : StackLayout{

		public event EventHandler BackButtonTapped;
		public event EventHandler SliderDragged;
		public event EventHandler SliderTouchUp;
		public event EventHandler PrimaryButtonTapped;
		public event EventHandler GoBackTimeTapped;
		public event EventHandler GoForwardTimeTapped;
		public event EventHandler FullScreenTapped;
		public event EventHandler SwipedRight;
		public event EventHandler SwipedLeft;
		public event EventHandler ViewTapped;

		public bool allowPanGestures { get; private set; }

		public View ControlsView {
			get {
				return wrapper;
			}
		}

		public Slider TimeSlider {
			get {
				return timeSlider;
			}
		}

		public IconButton FullScreenButton {
			get {
				return fullScreenButton;
			}
		}

		public Label TopLabel {
			get {
				return topLabel;
			}
			set {
				topLabel = value;
			}
		}

		/// <summary>
		/// The setter gives top and sides to topControls and bottom and sides to bottomControls,
		/// and the getter rebuilds one Thickness from them.
		/// </summary>
		public Thickness Padding{
			get {
				return new Thickness(topControls.Padding.Left, topControls.Padding.Top, topControls.Padding.Right, bottomControls.Padding.Bottom);
			}
			set {
				topControls.Padding = new Thickness(value.Left, value.Top, value.Right, 0);
				bottomControls.Padding = new Thickness(value.Left, 0, value.Right, value.Bottom);
			}
		}

		double durationSeconds = 0;


		public PlaybackControls(bool allowGestures = true){
			allowPanGestures = allowGestures;

			InitializeComponent();

			// Mirrors the forward button horizontally.
			goForwardTime.RotationY = 180;
			bottomControlsFrame.BackgroundColor = Color.FromRgba(0, 0, 0, 0);
			// The integer overload of FromRgba takes 0 to 255, so 125 alpha gives a roughly
			// half-transparent black backdrop.
			wrapper.BackgroundColor = Color.FromRgba (0, 0, 0, 125);
			backButton.BackgroundColor = Color.FromRgba(0, 0, 0, 0);

			loadIndicator.WidthRequest = loadIndicator.HeightRequest = Constants.DEVICE_WIDTH / 4;

			timeSlider.ValueChanged += OnTimeSliderValueChanged;
			timeSlider.OnTouchEnd += OnTimeSliderTouchUp;
			totalPlaybackTime.Text = "0:00";

			topLabel.Margin = new Thickness(Constants.SAFE_AREA_TOP, 5, 0, 0);

			playButton.Clicked += OnPrimaryButtonTapped;

			// A tap on the wrapper has the same effect as clicking the button itself.
			var tap = new TapGestureRecognizer();
			tap.Tapped += OnPrimaryButtonTapped;
			playButtonWrapper.GestureRecognizers.Add(tap);

			if (Device.Idiom == TargetIdiom.Tablet)
				timeSlider.HeightRequest = 30;
		}

		void OnGoBackTimeTapped(object sender, EventArgs e){
			if (GoBackTimeTapped != null)
				GoBackTimeTapped(sender, e);
		}

		void OnGoForwardTimeTapped(object sender, EventArgs e){
			if (GoForwardTimeTapped != null)
				GoForwardTimeTapped(sender, e);
		}

		void OnFullScreenTapped(object sender, EventArgs e){
			if (FullScreenTapped != null)
				FullScreenTapped(sender, e);
		}

		public void SetBottomControlMargin(Thickness margin){
			bottomControlsFrame.Margin= margin;
		}

		/// <summary>
		/// The back button and the top label take turns, so exactly one of them is shown.
		/// </summary>
		public void HideBackButton(){
			backButton.IsVisible = false;
			topLabel.IsVisible = true;
		}

		public void ShowBackButton(){
			topLabel.IsVisible = false;
			backButton.IsVisible = true;
		}

		/// <summary>
		/// Going through " " makes two real text changes, where setting the same text again would
		/// change nothing, so the button is measured again.
		/// </summary>
		public void RefreshLayout(){
			var text = playButton.Text;
			playButton.Text = " ";
			playButton.Text = text;
		}

		internal void StartLoadIndicator(){
			loadIndicator.IsVisible = true;
			loadIndicator.IsRunning = true;
			playButtonWrapper.IsVisible = false;
			playButton.IsVisible = false;
		}

		internal void StopLoadIndicator(){
			loadIndicator.IsVisible = false;
			loadIndicator.IsRunning = false;
			playButtonWrapper.IsVisible = true;
			playButton.IsVisible = true;
		}

		/// <summary>
		/// The background fade runs alongside the awaited wrapper fade, since both take 350 ms.
		/// Visibility is only cleared after the fade so that the fade can be seen.
		/// </summary>
		public async void HideControls(){
			backgroundImage.FadeTo(0, 350);
			await wrapper.FadeTo(0, 350);
			wrapper.IsVisible = false;
			backgroundImage.IsVisible = false;
		}

		/// <summary>
		/// Views are made visible before fading in from the zero opacity that HideControls left.
		/// </summary>
		public void ShowControls(){
			wrapper.IsVisible = true;
			backgroundImage.IsVisible = true;
			wrapper.FadeTo(1, 350);
			backgroundImage.FadeTo(1, 350);
		}

		public void OnTapped(){
			if (ViewTapped != null)
				ViewTapped(this, EventArgs.Empty);
		}

		void OnSwipeRight(){
			if (SwipedRight != null)
				SwipedRight(this, EventArgs.Empty);
		}

		void OnSwipeLeft(){
			if (SwipedLeft != null)
				SwipedLeft(this, EventArgs.Empty);
		}

		void OnBackButtonTapped(object sender, EventArgs e){
			if (BackButtonTapped != null)
				BackButtonTapped(this, EventArgs.Empty);
		}

		public void Reset(){
			playButton.Text = "\uEF6E";
			// Clearing the touch flag lets UpdateTime move the slider again.
			timeSlider.isTouchDown = false;
			playbackTime.Text = "0:00";
			totalPlaybackTime.Text = "-:--";
			timeSlider.Value = 0;
		}



		public void UpdateTime(double currentSeconds){
			// Skipped while the user is dragging so playback doesn't fight the thumb, and skipped
			// until a positive duration exists, which avoids dividing by zero. For example, 30 of
			// 120 seconds gives a slider value of 25.
			if (!timeSlider.isTouchDown && durationSeconds > 0) {
				double scale = currentSeconds / durationSeconds;
				timeSlider.Value = scale * 100;
			}

			// Fractions are truncated. 3725 s gives "1:02:05", with minutes padded only when there
			// are hours, and 65 s gives "1:05".
			int ihours = (int)currentSeconds / 3600;
			int iminutes = ((int)currentSeconds % 3600) / 60;
			int iseconds = ((int)currentSeconds % 3600) % 60;

			playbackTime.Text = (ihours > 0 ? ihours + ":" : "") + (ihours > 0 ? iminutes.ToString("D2") + ":" : iminutes + ":") + (iseconds < 10 ? "0" + iseconds : iseconds + "");
		}

		public void UpdateDurationTime(double totalSeconds){
			durationSeconds = totalSeconds;
			int ihours = (int)totalSeconds / 3600;
			int iminutes = ((int)totalSeconds % 3600) / 60;
			int iseconds = ((int)totalSeconds % 3600) % 60;
			totalPlaybackTime.Text = (ihours > 0 ? ihours + ":" : "") + (ihours > 0 ? iminutes.ToString("D2") + ":" : iminutes + ":") + (iseconds < 10 ? "0" + iseconds : iseconds + "");
		}

		void OnTimeSliderValueChanged(object sender, EventArgs e){
			// Only user drags are reported, so values set by UpdateTime raise no event. A slider
			// value of 40 is sent as 0.4, and the old value is always 0.
			if (timeSlider.isTouchDown) {
				var newValue = ((Slider)sender).Value/100;
				if (SliderDragged != null)
					SliderDragged(this, new ValueChangedEventArgs(0, newValue));
			}
		}

		void OnTimeSliderTouchUp(object sender, EventArgs e){
			double newValue;
			// iOS reads the slider value on a 0–100 scale, and other platforms divide
			// androidProgress by 1000.
			if (Device.RuntimePlatform == "iOS") {
				newValue = ((Slider)sender).Value / 100;
			}else{
				newValue = ((Slider)sender).androidProgress / 1000;
			}
			if (SliderTouchUp != null)
				SliderTouchUp(this, new ValueChangedEventArgs(0, newValue));
		}

		void OnPrimaryButtonTapped(object sender, EventArgs e){
			// Swaps between the two glyphs. Any other text is left as it is, but the event is
			// still raised.
			if (playButton.Text == "\uEF6E")
				playButton.Text = "\uEF6F";
			else if (playButton.Text == "\uEF6F")
				playButton.Text = "\uEF6E";
			if (PrimaryButtonTapped != null)
				PrimaryButtonTapped(this, e);
		}

		void OnControlsSwipedDown(object sender, EventArgs e) {
			OnBackButtonTapped(sender, e);
		}
	}
}
