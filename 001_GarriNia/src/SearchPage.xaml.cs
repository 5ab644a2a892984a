/*
 * Shows a search overlay that filters the in-memory video store by series name, title and tag and
 * lists the matches. The constructor stacks three layers in searchResultsContainer: the series
 * drill-down view at the bottom, the main results list over it, and a loading mask on top. On
 * Android a search runs only when the search button is pressed, behind the mask. On other
 * platforms it runs 750 ms after typing stops. Each run clears searchResults and then appends the
 * series, title and tag sections in that order, each narrowed by the downloaded-only flag from the
 * segmented control. Tapping a series slides the main list away to reveal that series' videos, and
 * the back button reverses this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using GarriNia.Views;
using Microsoft.AppCenter.Analytics;
using System.Windows.Input;
using GarriNia.Helpers;

namespace GarriNia
{
    public partial class SearchPage : StackLayout
    {
        /// <summary>
        /// searchResults is the main list and is cleared on every rebuild; seriesResults holds the
        /// videos of one tapped series and starts at opacity 0 until OnSeriesTapped fades it in.
        /// </summary>
        StackLayout searchResults, seriesResults;
        ScrollView searchScroll, seriesScroll;

        /// <summary>
        /// Set only in OnDownloadFilterChanged (true when segment index 1 is selected) and read by
        /// all three Generate methods to keep only downloaded videos.
        /// </summary>
        bool onlyShowDownloaded;

        /// <summary>
        /// Overlay shown while an Android search is pending; it is added to the container last, so
        /// it covers both scroll views.
        /// </summary>
        StackLayout loadMask;
        ActivityIndicator loadIndicator;

        /// <summary>
        /// Raised at the very start of Hide, before the status bar change and the exit animations.
        /// </summary>
        public event EventHandler IsClosing;

        public SearchPage()
        {
            InitializeComponent();
            // On iOS the toolbar's top padding is the safe-area inset plus 10, so the toolbar
            // starts below the status bar area.
            if (Device.RuntimePlatform == Device.iOS)
            {
                toolBar.Padding = new Thickness(0, 10 + DependencyService.Get<IInfoService>().GetSafeAreaTop(), 0, 0);
            }

            // On Android the overlay starts hidden, and Show makes it visible.
            if (Device.OS == TargetPlatform.Android)
            {
                IsVisible = false;
            }

            // Changing the filter rebuilds the current results at once instead of waiting for the
            // next search.
            segmentedControl.OnSelectionChanged += OnDownloadFilterChanged;

            // The placeholder label is only seen until the first rebuild, because every rebuild
            // clears these children.
            searchResults = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 10),
                Children =
                {
                    new Label()
                    {
                        Margin = new Thickness(0, 15),
                        Text = $"{"Start typing to search".GetTranslationString()}...",
                        TextColor = Color.Gray,
                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                        HorizontalTextAlignment = TextAlignment.Center
                    }
                }
            };

            // The bottom padding is the sum of both safe-area constants.
            searchScroll = new ScrollView()
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Fill,
                Content = searchResults,
                Padding = new Thickness(0, 0, 0, Constants.SAFE_AREA_TOP + Constants.SAFE_AREA_BOTTOM)
            };

            seriesResults = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(10),
                Opacity = 0
            };

            seriesScroll = new ScrollView()
            {
                VerticalOptions = LayoutOptions.Fill,
                Content = seriesResults
            };

            // The mask tint is black at alpha 50 out of 255, about 20 percent.
            loadMask = new StackLayout()
            {
                IsVisible = false,
                BackgroundColor = Color.FromRgba(0, 0, 0, 50),
                Children =
                {
                    (loadIndicator = new ActivityIndicator()
                    {
                        WidthRequest = 50,
                        HeightRequest = 50,
                        IsRunning = false,
                        Color = Color.White,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        HorizontalOptions = LayoutOptions.Center
                    }),
                    new Label()
                    {
                        Text = "Searching...",
                        TextColor = Color.White,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.Center
                    }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };

            // Each layer is as wide as the container and 50 units shorter. Add order sets the
            // stacking: seriesScroll is at the bottom, searchScroll covers it, and loadMask sits
            // on top. The series view can only be seen once searchScroll has been moved and faded
            // away.
            int heightCorrection = 50;
            searchResultsContainer.Children.Add(seriesScroll,
                                                Constraint.Constant(0), Constraint.Constant(0),
                                                Constraint.RelativeToParent((parent) => parent.Width),
                                                Constraint.RelativeToParent((parent) => parent.Height - heightCorrection));

            searchResultsContainer.Children.Add(searchScroll,
                                                Constraint.Constant(0), Constraint.Constant(0),
                                                Constraint.RelativeToParent((parent) => parent.Width),
                                                Constraint.RelativeToParent((parent) => parent.Height - heightCorrection));

            searchResultsContainer.Children.Add(loadMask,
                                                Constraint.Constant(0), Constraint.Constant(0),
                                                Constraint.RelativeToParent((parent) => parent.Width),
                                                Constraint.RelativeToParent((parent) => parent.Height - heightCorrection));


            // On Android the search bar gets the device width minus 90, leaving exactly the 90
            // given to the cancel button. The toolbar is made 16 taller to fit the 65-high
            // segmented control.
            if (Device.OS == TargetPlatform.Android)
            {
                videoSearchBar.WidthRequest = Constants.DEVICE_WIDTH - 90;
                cancelButton.WidthRequest = 90;
                segmentedControl.HeightRequest = 65;
                segmentedControl.Margin = new Thickness(0);
                segmentedControl.VerticalOptions = LayoutOptions.EndAndExpand;
                toolBar.HeightRequest += 16;
            }
        }

        /// <summary>
        /// Moves the toolbar and container back to offset 0, undoing Hide's offsets. The toolbar
        /// animations are not awaited and run alongside the 300 ms container fade, which is the
        /// longest, so focus (and with it the keyboard) comes only after the entrance has finished.
        /// </summary>
        public async Task Show()
        {
            IsVisible = true;
            Opacity = 1;

            toolBar.FadeTo(1, 50, Easing.CubicIn);
            toolBar.TranslateTo(0, 0, 200, Easing.CubicIn);
            searchResultsContainer.TranslateTo(0, 0, 200, Easing.CubicIn);

            await searchResultsContainer.FadeTo(1, 300, Easing.CubicIn);

            videoSearchBar.Focus();

            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IStatusBar>().SetStatusBarDark();
            }
        }

        /// <summary>
        /// async void, so callers cannot await the exit. IsVisible is cleared only after the final
        /// 200 ms slide completes, so the exit animation stays visible until the end.
        /// </summary>
        public async void Hide()
        {
            if (IsClosing != null)
            {
                IsClosing(this, EventArgs.Empty);
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IStatusBar>().SetStatusBarLight();
            }

            videoSearchBar.Unfocus();

            // Slides the toolbar up by its own height plus 10, fully off the top edge. Show brings
            // it back to 0.
            toolBar.TranslateTo(0, -(toolBar.Height + 10), 200, Easing.CubicIn);
            searchResultsContainer.FadeTo(0, 200, Easing.CubicIn);
            toolBar.FadeTo(0, 125, Easing.CubicIn);

            await searchResultsContainer.TranslateTo(0, 75, 200, Easing.CubicIn);

            IsVisible = false;
        }

        private async void OnBackButtonClicked(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Handles only Android, since other platforms search as the text changes. The mask is
        /// shown first and the search runs in a one-shot 200 ms timer (the callback returns false),
        /// so the mask can be drawn before the synchronous search runs on the UI thread.
        /// </summary>
        private void OnSearchPressed(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }

            loadMask.IsVisible = true;
            loadIndicator.IsRunning = true;

            Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
            {
                searchResults.Children.Clear();
                string search = videoSearchBar.Text;

                // Only one trailing space is dropped: "cat  " becomes "cat ". Empty text skips all
                // three sections, so the list stays empty and the not-found label shows empty
                // quotes.
                if (search.Length >= 1 && search[search.Length - 1] == ' ')
                {
                    search = search.Remove(search.Length - 1);
                }

                if (search != "")
                {
                    GenerateSeriesResults(search);
                    GenerateTitleResults(search);
                    GenerateTagResults(search);
                }

                if (searchResults.Children.Count == 0)
                {
                    searchResults.Children.Add(new Label()
                    {
                        Margin = new Thickness(0, 15),
                        Text = $"{"No videos were found with the phrase".GetTranslationString()} \"{search}\"",
                        TextColor = Color.Gray,
                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                        HorizontalTextAlignment = TextAlignment.Center
                    });
                }

                loadMask.IsVisible = false;
                loadIndicator.IsRunning = false;

                return false;
            });

            // Logged as soon as the button is pressed, with the raw untrimmed text, before the
            // delayed search has run.
            Analytics.TrackEvent("Search Pressed", new Dictionary<string, string>{
                {"Phrase", videoSearchBar.Text }
            });
        }

        /// <summary>
        /// Each keystroke captures the current text and schedules a one-shot 750 ms check, and only
        /// a timer whose captured text still matches the bar rebuilds. Typing "a" then "ab"
        /// quickly: the "a" timer sees "ab" and does nothing, while the "ab" timer rebuilds once.
        /// </summary>
        private void OnSearchTextChanged(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                return;
            }
            string search = (sender as SearchBar).Text;

            // Any text change closes an open series view, so the new results are not hidden behind
            // it.
            if (seriesResults.Opacity > 0)
            {
                OnSeriesBackTapped();
            }

            Device.StartTimer(TimeSpan.FromMilliseconds(750), () =>
            {
                if (search == videoSearchBar.Text)
                {
                    searchResults.Children.Clear();

                    if (search.Length >= 1 && search[search.Length - 1] == ' ')
                    {
                        search = search.Remove(search.Length - 1);
                    }

                    if (search != "")
                    {
                        GenerateSeriesResults(search);
                        GenerateTitleResults(search);
                        GenerateTagResults(search);
                    }

                    if (searchResults.Children.Count == 0)
                    {
                        searchResults.Children.Add(new Label()
                        {
                            Margin = new Thickness(0, 15),
                            Text = $"{"No videos were found with the phrase".GetTranslationString()} \"{search}\"",
                            TextColor = Color.Gray,
                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                            HorizontalTextAlignment = TextAlignment.Center
                        });
                    }

                    // Logged only when a delayed search actually runs, not on every keystroke.
                    Analytics.TrackEvent("Search Text Changed", new Dictionary<string, string>{
                        {"Phrase", videoSearchBar.Text }
                    });
                }

                return false;
            });
        }

        /// <summary>
        /// Matching is a case-insensitive substring test, done by upper-casing both sides. With the
        /// downloaded filter, a series is dropped when none of its videos are downloaded.
        /// </summary>
        void GenerateSeriesResults(string search)
        {
            List<VideoSeriesModel> foundSeries = VideoStore.VideoData.Series.Where(s => s.MediaSeriesName.ToUpper().Contains(search.ToUpper())).ToList();
            if (onlyShowDownloaded)
            {
                for (int i = 0; i < foundSeries.Count; i++)
                {
                    if (VideoStore.GetVideosInSeries(foundSeries[i]).Where(v => v.IsDownloaded).Count() <= 0)
                    {
                        // Decrementing i after RemoveAt makes the loop re-check the element that
                        // shifted into slot i. Removing at 0 sets i to -1, and the loop's
                        // increment brings it back to 0.
                        foundSeries.RemoveAt(i--);
                    }
                }
            }

            // Series Section
            if (foundSeries.Count > 0)
            {
                searchResults.Children.Add(new Label()
                {
                    Text = $"{"Series containing".GetTranslationString()} \"{search}\"",
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Gray,
                    Margin = new Thickness(10, 5)
                });
                foreach (VideoSeriesModel series in foundSeries)
                {
                    SeriesListItem tempListItem = new SeriesListItem(series.MediaSeriesName);
                    TapGestureRecognizer seriesTapRecognizer = new TapGestureRecognizer();
                    // Each item gets its own tap recognizer. OnSeriesTapped treats the sender as
                    // the SeriesListItem to read its series name.
                    seriesTapRecognizer.Tapped += OnSeriesTapped;
                    tempListItem.GestureRecognizers.Add(seriesTapRecognizer);

                    searchResults.Children.Add(tempListItem);
                }
            }
        }
        /// <summary>
        /// Same case-insensitive match against video titles. When results exist, a 5-high gray bar
        /// separates this section from the one above.
        /// </summary>
        void GenerateTitleResults(string search)
        {
            List<VideoModel> foundTitles = VideoStore.VideoData.Videos.Where(v => v.title.ToUpper().Contains(search.ToUpper())).ToList();
            if (onlyShowDownloaded)
            {
                foundTitles = foundTitles.Where(v => v.IsDownloaded).ToList();
            }
            // Titles Section
            if (foundTitles.Count > 0)
            {
                searchResults.Children.Add(new BoxView()
                {
                    HeightRequest = 5,
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["EvtalinGray"],
                });

                searchResults.Children.Add(new Label()
                {
                    Text = $"{"Titles Containing".GetTranslationString()} \"{search}\"",
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Gray,
                    Margin = new Thickness(10, 5)
                });
                foreach (VideoModel video in foundTitles)
                {
                    // The list item's menu is hidden and it is built with a null series.
                    var tempListItem = new VideoListItem(video, null);
                    tempListItem.IsMenuVisible = false;
                    tempListItem.Padding = new Thickness(10, 0);
                    searchResults.Children.Add(tempListItem);
                }
            }
        }
        /// <summary>
        /// Tags are one comma-separated string per video. A video matches when any piece contains
        /// the search, ignoring case. Pieces are not trimmed, so "a, Cooking" yields " Cooking"
        /// with its leading space.
        /// </summary>
        void GenerateTagResults(string search)
        {
            List<VideoModel> foundTags = VideoStore.VideoData.Videos.Where(v => v.tags.Split(',').Any(tag => tag.ToUpper().Contains(search.ToUpper()))).ToList();
            if (onlyShowDownloaded)
            {
                foundTags = foundTags.Where(v => v.IsDownloaded).ToList();
            }

            // Tags Section
            if (foundTags.Count > 0)
            {
                // Only one tag is featured. The results narrow to videos whose tag string contains
                // that exact tag text, a case-sensitive test on the whole string. splitIndex finds
                // the query inside the tag while ignoring case. For search "cook" and tag
                // "Cooking", splitIndex is 0 and the spans read "", "Cook", "ing".
                string tempTag = FindBestTag(foundTags, search);
                int splitIndex = tempTag.ToUpper().IndexOf(search.ToUpper());
                foundTags = foundTags.Where(v => v.tags.Contains(tempTag)).ToList();

                FormattedString formattedResultsText = new FormattedString();
                // Three spans: the text before the match, the matched part in the tag's own casing
                // at 3 points larger, and the rest plus the closing quote. The font families apply
                // on iOS only and are null elsewhere.
                formattedResultsText.Spans.Add(new Span() { Text = $"{"Videos related to".GetTranslationString()} \"{tempTag.Substring(0, splitIndex)}", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontFamily = Device.OnPlatform<string>("SourceSansPro-Semibold", null, null) });
                formattedResultsText.Spans.Add(new Span() { Text = tempTag.Substring(splitIndex, search.Length), FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 3, FontFamily = Device.OnPlatform<string>("SourceSansPro-Black", null, null) });
                formattedResultsText.Spans.Add(new Span() { Text = tempTag.Substring(splitIndex + search.Length) + "\"", FontFamily = Device.OnPlatform<string>("SourceSansPro-Semibold", null, null) });

                searchResults.Children.Add(new BoxView()
                {
                    HeightRequest = 5,
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["EvtalinGray"]
                });

                searchResults.Children.Add(new Label()
                {
                    FormattedText = formattedResultsText,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Gray,
                    Margin = new Thickness(10, 5)
                });
                foreach (VideoModel video in foundTags)
                {
                    var tempListItem = new VideoListItem(video, null);
                    tempListItem.IsMenuVisible = false;
                    tempListItem.Padding = new Thickness(10, 10);
                    searchResults.Children.Add(tempListItem);
                }
            }
        }

        /// <summary>
        /// Scores each distinct tag text containing the query, ignoring case. A tag's first
        /// sighting scores 1000 if it starts with the query in exact case (case-sensitive IndexOf),
        /// otherwise 1, and each later sighting adds 1. For "Cook", "Cooking" seen twice scores
        /// 1001 and "Home cooking" seen five times scores 5. For lowercase "cook", neither tag
        /// starts with the exact query, so both start at 1.
        /// </summary>
        string FindBestTag(List<VideoModel> videos, string query)
        {
            Dictionary<string, int> tagDictionary = new Dictionary<string, int>();

            foreach (VideoModel video in videos)
            {
                foreach (string tag in video.tags.Split(',').ToList())
                {
                    if (tag.ToUpper().Contains(query.ToUpper()))
                    {
                        if (!tagDictionary.ContainsKey(tag))
                        {
                            if (tag.IndexOf(query) == 0)
                            {
                                tagDictionary.Add(tag, 1000);
                            }
                            else
                            {
                                tagDictionary.Add(tag, 1);
                            }
                        }
                        else
                        {
                            tagDictionary[tag]++;
                        }
                    }
                }
            }

            // Needs at least one matching tag, or First throws. GenerateTagResults only calls this
            // with videos chosen by the same tag test, so one exists. Only a strictly higher score
            // replaces the current pick, so ties keep the tag enumerated first.
            var firstItem = tagDictionary.First();
            foreach (var item in tagDictionary)
            {
                if (item.Value > firstItem.Value)
                {
                    firstItem = item;
                }
            }

            return firstItem.Key;
        }

        /// <summary>
        /// Fills the series view before animating. searchScroll then slides left by the device
        /// width while fading out, uncovering seriesScroll underneath.
        /// </summary>
        void OnSeriesTapped(object sender, EventArgs e)
        {
            var tempSender = sender as SeriesListItem;
            PopulateSeriesResults(tempSender.SeriesText);

            seriesResults.FadeTo(1, 300, Easing.CubicIn);
            searchScroll.TranslateTo(-Constants.DEVICE_WIDTH, 0, 350, Easing.CubicOut);
            searchScroll.FadeTo(0, 350, Easing.CubicOut);
        }

        void PopulateSeriesResults(string series)
        {
            // Takes the first series whose name matches exactly. The name comes from a
            // SeriesListItem built from this same list, and [0] throws if no series matches.
            VideoSeriesModel seriesObject = VideoStore.VideoData.Series.Where(s => s.MediaSeriesName == series).ToList()[0];

            List<VideoModel> seriesVideos = VideoStore.GetVideosInSeries(seriesObject);

            var seriesHeader = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 0, 0, 10),
                Spacing = 0,
                Children =
                {
                    (new IconButton()
                    {
                        Text = "\uEEB2",
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) * 1.5,
                        WidthRequest = 35,
                        TextColor = (Color)Xamarin.Forms.Application.Current.Resources["EvtalinBlue"]
                    }),
                    new Label()
                    {
                        Text = series,
                        TextColor = Color.Black,
                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        Margin = new Thickness(20, 0, 5, 0),
                        VerticalTextAlignment = TextAlignment.Center
                    }
                }
            };

            (seriesHeader.Children[0] as IconButton).Clicked += (sender, e) =>
            {
                OnSeriesBackTapped();
            };

            // The filter is disabled while a series is open, since OnDownloadFilterChanged
            // rebuilds only searchResults. OnSeriesBackTapped enables it again.
            segmentedControl.Disable();

            seriesResults.Children.Add(seriesHeader);

            foreach (VideoModel video in seriesVideos)
            {
                // Series items are built with the series object, unlike the null series used in
                // the search sections.
                seriesResults.Children.Add(new VideoListItem(video, seriesObject) { IsMenuVisible = false });
            }
        }

        /// <summary>
        /// Children are cleared only after the 350 ms fade-in of searchScroll completes, so the
        /// fading series view keeps its content. Clearing here also matters because
        /// PopulateSeriesResults only appends.
        /// </summary>
        async void OnSeriesBackTapped()
        {
            seriesResults.FadeTo(0, 300, Easing.CubicOut);
            searchScroll.TranslateTo(0, 0, 350, Easing.CubicOut);
            await searchScroll.FadeTo(1, 350, Easing.CubicOut);
            seriesResults.Children.Clear();

            segmentedControl.Enable();
        }

        /// <summary>
        /// Null text (nothing typed yet) leaves the list and its placeholder untouched, though the
        /// flag is still updated. Unlike the search paths, no trailing space is trimmed here, and
        /// only "" and a single " " count as empty.
        /// </summary>
        void OnDownloadFilterChanged(object sender, EventArgs e)
        {
            string search = videoSearchBar.Text;

            if (search != null)
            {
                searchResults.Children.Clear();
            }

            // Set after clearing and before generating, so the rebuilt sections already use the
            // new filter.
            onlyShowDownloaded = segmentedControl.GetSelectedIndex() == 1;

            if (search != null)
            {
                if (search != "" && search != " ")
                {
                    GenerateSeriesResults(search);
                    GenerateTitleResults(search);
                    GenerateTagResults(search);
                }

                // With the downloaded filter on and nothing found, an empty search shows the
                // start-typing hint. Otherwise it shows a downloaded-specific message, and return
                // skips the general message below so only one label is added.
                if (onlyShowDownloaded && searchResults.Children.Count == 0)
                {
                    searchResults.Children.Add(new Label()
                    {
                        Margin = new Thickness(0, 15),
                        Text = search == "" ?
                            $"{"Start typing to search".GetTranslationString()}..." :
                            $"{"No downloaded videos were found while searching for".GetTranslationString()} \"{videoSearchBar.Text}\"",
                        TextColor = Color.Gray,
                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) - 2,
                        HorizontalTextAlignment = TextAlignment.Center
                    });

                    return;
                }

                // Reached with the filter off. An empty search shows the start-typing hint again,
                // and any other text shows the not-found message.
                if (searchResults.Children.Count == 0)
                {
                    searchResults.Children.Add(new Label()
                    {
                        Margin = new Thickness(0, 15),
                        Text = search == "" ?
                            $"{"Start typing to search".GetTranslationString()}..." :
                            $"No videos were found while searching for \"{videoSearchBar.Text}\"",
                        TextColor = Color.Gray,
                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) - 2,
                        HorizontalTextAlignment = TextAlignment.Center
                    });
                }
            }
        }
    }
}
