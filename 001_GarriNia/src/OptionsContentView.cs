/*
 * Builds the options panel: a language picker, an accordion with two linked switches for
 * horizontal or vertical video lists, and a version label. The switches start from the saved
 * "VideoListOrientation" application property. A change is saved back to that property and
 * announced with a "DisplayListOptionsChanged" message. A language choice takes effect only when
 * the picker loses focus and the user confirms it. A "LanguageChanged" message then carries the
 * new culture to its subscribers. Both kinds of change are also recorded as analytics events.
 */
using GarriNia.Helpers;
using Microsoft.AppCenter.Analytics;
using Plugin.Multilingual;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;

namespace GarriNia
{
    public class OptionsContentView : ContentView, IMenuContent
    {

        /// <summary>
        /// The two switches are kept opposite to each other. Exactly one of them is on, and it
        /// names the current list orientation.
        /// </summary>
        private Switch verticalDisplaySwitch;
        private Switch horizontalDisplaySwitch;



        #region Langauge Option Fields
        /// <summary>
        /// Cultures offered in the picker, shown by their NativeName.
        /// </summary>
        private List<CultureInfo> languageSource = new List<CultureInfo>();
        bool didLanguagePickerChange = false;
        #endregion

        #region Constructor
        public OptionsContentView()
        {
            didLanguagePickerChange = false;

            #region define language sources
            // Neutral cultures are identified by two-letter codes, matching the
            // TwoLetterISOLanguageName comparisons used later.
            languageSource.Add(new CultureInfo("en"));  
            languageSource.Add(new CultureInfo("es"));
            languageSource.Add(new CultureInfo("ru"));
            languageSource.Add(new CultureInfo("zh"));
            #endregion


            // The section title and row labels are translated once here, so they keep the language
            // that was active when the view was built.
            AccordionItem displayOptionsAccordion = new AccordionItem(TranslateExtension.GetTranslationString("Display Options"));

            horizontalDisplaySwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsToggled = 	true
            };

            var horizontalLayout = new StackLayout
            {
                Padding = new Thickness(25, 10, 0, 10),
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = (Color)Application.Current.Resources["EvtalinGray"],
                Children = {
                    new Label_Regular { Text = TranslateExtension.GetTranslationString("Horizontal Video Lists"), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalOptions = LayoutOptions.CenterAndExpand },
                    horizontalDisplaySwitch
                }

            };

            verticalDisplaySwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            var verticalLayout = new StackLayout
            {
                Padding = new Thickness(25, 10, 0, 10),
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = (Color)Application.Current.Resources["EvtalinGray"],
                Children = {
                    new Label_Regular { Text = TranslateExtension.GetTranslationString("Vertical Video Lists") , FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalOptions = LayoutOptions.CenterAndExpand },
                    verticalDisplaySwitch
                }
            };

            // Stacks the two switch rows with a 1-pixel divider between them and no spacing.
            var layout = new StackLayout()
            {
                Spacing = 0,
                Children = {
                    horizontalLayout,
                    new BoxView {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
						HorizontalOptions=LayoutOptions.FillAndExpand
                    },
                    verticalLayout
                }
            };
            // The switches are set from the saved value before the Toggled handlers are attached.
            // As a result, this start-up state fires no analytics, does not save, and sends no
            // message. Any value other than "VERTICAL", or a missing key, means horizontal.
            displayOptionsAccordion.SetAccordionContent(layout);

            //set Display Option Switch to Rights position
            if (Application.Current.Properties.ContainsKey("VideoListOrientation") && Application.Current.Properties["VideoListOrientation"].ToString() == "VERTICAL")
            {
                verticalDisplaySwitch.IsToggled = true;
                horizontalDisplaySwitch.IsToggled = false;
            }
            else {
				verticalDisplaySwitch.IsToggled = false;
                horizontalDisplaySwitch.IsToggled = true;
            }

            // Only the vertical handler saves and broadcasts. A toggle of the horizontal switch
            // reaches it indirectly, by flipping the vertical switch.
            verticalDisplaySwitch.Toggled += OnVerticalSwitchToggled;
            horizontalDisplaySwitch.Toggled += OnHorizontalSwitchToggled;

            //Create Picker

            var languagePicker = new Picker
            {
                ItemsSource = languageSource,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("NativeName"),
            };
         
            // CultureInfo equality compares culture names, so a new instance built from the
            // current two-letter code selects the matching entry in languageSource.
            languagePicker.SelectedItem = new CultureInfo(CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName);

            // The language is applied on Unfocused rather than on every selection change. The
            // confirmation dialog therefore appears only once, after the user has finished
            // picking.
            languagePicker.Unfocused += OnLanguagePickerUnfocused;

            languagePicker.SelectedIndexChanged += LanguagePicker_SelectedIndexChanged;


            var LanguagePickerLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 15, 15),
                Orientation = StackOrientation.Horizontal,
                Children = {
                    new Label { Text = TranslateExtension.GetTranslationString("Language")  + ":" , FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),TextColor=(Color)Application.Current.Resources["EvtalinBlue"] },

                    languagePicker
                }
            };


            //Create Version Infromation Label

            this.Content = new StackLayout()
            {
                Children = {
                    LanguagePickerLayout,
                    displayOptionsAccordion,
                    new Label
                    {
                        Text = "Evtalin Tech-Tip Videos - V" + DependencyService.Get<IInfoService>().AppVersionName,
                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        VerticalTextAlignment = TextAlignment.End,
                        HorizontalOptions = LayoutOptions.CenterAndExpand
                    }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions= LayoutOptions.FillAndExpand
            };

            // On Android the orientation accordion is hidden completely. On other platforms it
            // starts expanded.
            if (Device.RuntimePlatform != "Android")
            {
                displayOptionsAccordion.Expand();
            }
            else {
                displayOptionsAccordion.IsVisible = false;
            }
        }

		#endregion

		#region Language Methods

        /// <summary>
        /// Compares the picked culture with the current one by two-letter code. Re-picking the
        /// current language, or having no selection, does nothing. Otherwise the user is asked to
        /// confirm. Yes broadcasts the new culture and logs the change. No restores the picker to
        /// the current language.
        /// </summary>
        async void OnLanguagePickerUnfocused(object sender, EventArgs e)
        {
                didLanguagePickerChange = false;
                Picker picker = sender as Picker;
                CultureInfo selectedCulture = picker.SelectedItem as CultureInfo;
                var currentCulture = CrossMultilingual.Current.CurrentCultureInfo;
                    if (selectedCulture != null && selectedCulture.TwoLetterISOLanguageName != currentCulture.TwoLetterISOLanguageName)
                    {
                    if (await Application.Current.MainPage.DisplayAlert(TranslateExtension.GetTranslationString("Are You Sure"), TranslateExtension.GetTranslationString("Changing Languages Message"), TranslateExtension.GetTranslationString("Yes"), TranslateExtension.GetTranslationString("No")))
                    {
                        // Subscribers to "LanguageChanged" receive the chosen CultureInfo. This
                        // view does not switch the language itself.
                        MessagingCenter.Send<OptionsContentView, CultureInfo>(this, "LanguageChanged", selectedCulture);
                        // The change is recorded as "from -> to". For example, switching from
                        // English to Spanish logs "en -> es".
                        var language_properties = new Dictionary<string, string>
                        {
                            { "Change", currentCulture.TwoLetterISOLanguageName + " -> " + selectedCulture.TwoLetterISOLanguageName }
                        };
                        Analytics.TrackEvent("Language Changed", language_properties);
                    }
                    else
                    {
                        // The selection is rebuilt from the current culture's two-letter code, so
                        // it matches an entry in languageSource by name.
                        picker.SelectedItem = new CultureInfo(currentCulture.TwoLetterISOLanguageName);
                    }
                }
            }

        void LanguagePicker_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            didLanguagePickerChange = true;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Sets the horizontal switch to the opposite state, stores the matching orientation, logs
        /// it, and then saves and broadcasts. It runs both for direct taps and when
        /// OnHorizontalSwitchToggled flips this switch.
        /// </summary>
        void OnVerticalSwitchToggled(object sender, System.EventArgs e)
        {
            var toggled = (sender as Switch).IsToggled;

            if (toggled == true)
            {
                horizontalDisplaySwitch.IsToggled = false;

                var video_properties = new Dictionary<string, string>
                {
                    { "Orientation", "Vertical" }
                };
                Analytics.TrackEvent("Video List Orientation Changed", video_properties);
                Application.Current.Properties["VideoListOrientation"] = "VERTICAL";
            }
            else
            {
                horizontalDisplaySwitch.IsToggled = true;

                // Here the property is stored before the analytics event, the reverse of the
                // vertical branch. The saved result is the same.
                Application.Current.Properties["VideoListOrientation"] = "HORIZONTAL";
                var video_properties = new Dictionary<string, string>
                {
                    { "Orientation", "Horizontal" }
                };
                Analytics.TrackEvent("Video List Orientation Changed", video_properties);
            }

            // The save is started without awaiting it, and the message is sent immediately after.
            Application.Current.SavePropertiesAsync();
            MessagingCenter.Send<OptionsContentView>(this, "DisplayListOptionsChanged");
        }

        /// <summary>
        /// Only mirrors its state onto the vertical switch. For example, turning horizontal on sets
        /// vertical off, and OnVerticalSwitchToggled then stores "HORIZONTAL" and sends the change
        /// message.
        /// </summary>
        void OnHorizontalSwitchToggled(object sender, System.EventArgs e)
        {
            var toggled = (sender as Switch).IsToggled;

            if (toggled == true)
            {
                verticalDisplaySwitch.IsToggled = false;
            }
            else
            {
                verticalDisplaySwitch.IsToggled = true;
            }
        }


        public void Hide()
        { }

        public void Show()
        { }
        #endregion
    }
}
