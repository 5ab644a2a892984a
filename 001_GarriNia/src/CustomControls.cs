/*
 * Defines three Xamarin.Forms controls: a light-weight title label, a text button that reports
 * download state, and a circular progress indicator that swaps to a finished icon. Both download
 * controls expose IsDownloading/ShowProgress and Progress bindable properties whose change
 * callbacks drive private state changes and short fade animations. DownloadProgressIndicator
 * raises DownloadFinished when progress reaches 1. Reset(downloaded) on either download control
 * sets its visual state directly, without going through the bindings.
 */
using System;
using Xamarin.Forms;
using GarriNia;
using GarriNia.Helpers;

namespace GarriNia
{
    public class Label_Light : Label
    {
        public Label_Light()
        {
            // Device.OnPlatform picks its iOS, Android or Windows Phone argument, so the light
            // font applies on the first two platforms and the third keeps the default font family.
            FontFamily = Device.OnPlatform("SourceSansPro-Light", "SourceSansPro-Light", null);
            Style = Device.Styles.TitleStyle;
        }
    }

    public class DownloadButton : LabelWithIcon
    {
        /// <summary>
        /// Download state is read from the icon's opacity, so Reset(true), which hides the icon,
        /// also reads as downloading. Assigning false leaves the icon as it is; only Reset shows it
        /// again.
        /// </summary>
        public bool isDownloading { get { return IconView.Opacity == 0; } set { if (value) { IconView.Opacity = 0; } } }

        public static readonly BindableProperty IsDownloadingProperty =
            BindableProperty.Create("IsDownloading", typeof(bool), typeof(DownloadButton), false, propertyChanged: OnShowProgressUpdated);

        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create("Progress", typeof(float), typeof(DownloadButton), (float)0, propertyChanged: OnProgressUpdated);

        public DownloadButton()
        {

        }

        /// <summary>
        /// Sets the final visual state without animation, for example when a row is first shown;
        /// only the not-downloaded text is translated.
        /// </summary>
        public void Reset(bool downloaded)
        {
            if (downloaded) {
                LabelText = "Downloaded";
                IconView.Opacity = 0;
            }
            else {
                LabelText = TranslateExtension.GetTranslationString("Download");
                IconView.Opacity = 1;
            }
        }

        private void FinishDownloading()
        {
            LabelText = "Downloaded";
            LabelView.Opacity = 0;
            LabelView.FadeTo(1, 250);
        }

        private void StartDownload()
        {
            LabelText = "Downloading";
            LabelView.Opacity = 0;
            LabelView.FadeTo(1, 250);
        }

        /// <summary>
        /// StartDownload's fade runs only on a false-to-true transition, so a repeated true keeps
        /// the label as it is.
        /// </summary>
        private static void OnShowProgressUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as DownloadButton;

            if (!control.isDownloading && (bool)newValue) {
                control.StartDownload();
            }

            control.isDownloading = (bool)newValue;
        }

        private static void OnProgressUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            // Any progress of 1 or more counts as complete, so 1.0 and an overshoot such as 1.2
            // both switch the label to "Downloaded".
            if ((float)newValue >= 1) {
                var control = bindable as DownloadButton;
                control.FinishDownloading();
            }
        }
    }

    public class DownloadProgressIndicator : StackLayout
    {
        public event EventHandler DownloadFinished;

        private CircularProgressControl progressControl;
        private IconLabel finishedIcon;

        public static readonly BindableProperty ShowProgressProperty =
            BindableProperty.Create("ShowProgress", typeof(bool), typeof(DownloadProgressIndicator), false, propertyChanged: OnShowProgressUpdated);

        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create("Progress", typeof(float), typeof(DownloadProgressIndicator), (float)0, propertyChanged: OnProgressUpdated);

        /// <summary>
        /// Opacity is forced to 1 because the progress control is built transparent; showing it
        /// alone would leave it invisible.
        /// </summary>
        public bool showProgress { get { return progressControl.IsVisible; } set { progressControl.IsVisible = value; progressControl.Opacity = 1; } }
        /// <summary>
        /// Values are clamped to [0,1] before being stored, so 1.3 becomes 1 and triggers
        /// FinishDownloading, which raises DownloadFinished.
        /// </summary>
        public double progress { get { return progressControl.Progress; } set { if (value > 1) value = 1; else if (value < 0) value = 0; progressControl.Progress = value; if (value == 1) FinishDownloading(); } }

        /// <summary>
        /// One size drives both the icon font and the progress circle, so the two views take the
        /// same space when they swap.
        /// </summary>
        public double Size { get { return finishedIcon.FontSize; } set { finishedIcon.FontSize = value;  progressControl.WidthRequest = value; progressControl.HeightRequest = value; } }
        public Color FinishedIconColor { get { return finishedIcon.TextColor; } set { finishedIcon.TextColor = value; } }

        public DownloadProgressIndicator()
        {
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;

            // Starts transparent and unset; it appears only once ShowProgress is set.
            progressControl = new CircularProgressControl { Progress = 0, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HeightRequest = 18, WidthRequest = 18, Opacity = 0};
            finishedIcon = new IconLabel { TextColor = (Color)Application.Current.Resources["EvtalinBlue"], VerticalTextAlignment = TextAlignment.Center, Text = "\ue95a", IsVisible = false};

            // Both inserts go to index 0, so finishedIcon ends up first and progressControl second
            // in the stack.
            Children.Insert(0, progressControl);
            Children.Insert(0, finishedIcon);
        }

        public void Reset(bool downloaded)
        {
            // A downloaded item shows the finished icon, but progressControl keeps its current
            // visibility.
            if (downloaded) {
                finishedIcon.IsVisible = true;
            }
            else {
                progressControl.IsVisible = false;
                finishedIcon.IsVisible = false;
            }

            progressControl.Progress = 0;
        }

        /// <summary>
        /// Hides the progress circle and fades the icon in from 0 over 250 ms, then notifies
        /// DownloadFinished subscribers.
        /// </summary>
        public void FinishDownloading()
        {
            progressControl.IsVisible = false;
            finishedIcon.Opacity = 0;
            finishedIcon.IsVisible = true;
            finishedIcon.FadeTo(1, 250, Easing.CubicOut);

            if (DownloadFinished != null)
                DownloadFinished(this, EventArgs.Empty);
        }

        private static void OnShowProgressUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as DownloadProgressIndicator;
            control.showProgress = (bool)newValue;
        }

        private static void OnProgressUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            // Zero or negative progress is treated as "not started" and fully resets the
            // indicator, hiding both views, instead of drawing an empty circle.
            if ((float)newValue > 0) {
                var control = bindable as DownloadProgressIndicator;
                control.progress = (float)newValue;
            }
            else {
                var control = bindable as DownloadProgressIndicator;
                control.Reset(false);
            }
        }
    }
}
