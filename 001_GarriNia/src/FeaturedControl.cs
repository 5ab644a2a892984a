/*
 * Rotating banner showing the poster and title of the first video in each VideoStore series. A
 * one-second timer turns to the next entry once six seconds have passed since the last turn.
 * ShowNext and ShowPrevious, called from outside, turn it at once and restart that wait, and
 * SetShouldAnimate pauses or resumes the automatic turns. Tap opens the shown video on the
 * enclosing page's detail view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace GarriNia
{
    public class FeaturedControl : ContentView
    {
        private const int SECONDS_PER_VIDEO = 6;

        private List<KeyValuePair<VideoModel, VideoSeriesModel>> featured;
        private int index;
        private bool shouldAnimate;
        private DateTime lastTurn;

        private Image poster;
        private Label_Bold titleLabel;

        public FeaturedControl()
        {
            //the first video of each series, in the order of the series
            featured = VideoStore.VideoData.Series
                .Select(s => new KeyValuePair<VideoModel, VideoSeriesModel>(VideoStore.GetVideosInSeries(s).FirstOrDefault(), s))
                .Where(f => f.Key != null)
                .ToList();

            poster = new Image { Aspect = Aspect.AspectFill };
            titleLabel = new Label_Bold
            {
                TextColor = Color.White,
                Margin = new Thickness(15),
                VerticalOptions = LayoutOptions.End,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            Content = new Grid { Children = { poster, titleLabel } };

            shouldAnimate = true;
            lastTurn = DateTime.Now;
            Show(0);

            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (shouldAnimate && DateTime.Now - lastTurn >= TimeSpan.FromSeconds(SECONDS_PER_VIDEO))
                    ShowNext(true);
                // Returning true keeps the timer repeating for as long as the app runs.
                return true;
            });
        }

        private void Show(int i)
        {
            if (featured.Count == 0)
                return;

            // Wraps the index both ways: with 3 entries, 3 becomes 0 and -1 becomes 2.
            index = (i + featured.Count) % featured.Count;
            poster.Source = featured[index].Key.imageSrc;
            titleLabel.Text = featured[index].Key.title;
        }

        public void ShowNext(bool isAutomatic)
        {
            //an automatic turn or a swipe both start the wait for the next turn anew
            lastTurn = DateTime.Now;
            Show(index + 1);
        }

        public void ShowPrevious()
        {
            lastTurn = DateTime.Now;
            Show(index - 1);
        }

        public void SetShouldAnimate(bool shouldAnimate)
        {
            // Resuming restarts the wait, so a long pause doesn't make the banner turn at once.
            if (shouldAnimate && !this.shouldAnimate)
                lastTurn = DateTime.Now;
            this.shouldAnimate = shouldAnimate;
        }

        public void SetTextOpacity(double opacity)
        {
            titleLabel.Opacity = opacity;
        }

        public void Tap()
        {
            if (featured.Count == 0)
                return;

            // Walks up the parents to the page, whose VideoDetailPage named videoDetailPage then
            // shows the video.
            Element page = this;
            while (!(page is Page))
                page = page.Parent;
            ((Page)page).FindByName<VideoDetailPage>("videoDetailPage").Show(featured[index].Key, featured[index].Value);
        }
    }
}
