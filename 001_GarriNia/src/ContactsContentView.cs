/*
 * Builds a static contact panel of five collapsible sections. Each section is an AccordionItem
 * with a translated, upper-cased header and a gray StackLayout body of caption-and-value rows,
 * with thin lines between the rows. The constructor loads the shared gray color, has each
 * Initialize method fill its field, stacks the five items in a fixed order as the view's content,
 * and then calls Hide so the panel starts invisible. Hide and Show work only on that content
 * stack: Hide snaps items, and the body rows of expanded items, left and transparent, while Show
 * slides and fades them back in one after another.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using GarriNia.Helpers;

namespace GarriNia
{
    /// <summary>
    /// Keeps its five sections in fields only while they are built. After construction, Show and
    /// Hide reach the sections through Content, not through the fields.
    /// </summary>
    public class ContactsContentView : ContentView, IMenuContent
    {
        /// <summary>
        /// Section items. Each is created by its matching Initialize method and must exist before
        /// the constructor places it in the content stack.
        /// </summary>
        private AccordionItem arcInfo;
        private AccordionItem aftermarketInfo;
        private AccordionItem hqInfo;
        private AccordionItem salesInfo;
        private AccordionItem trainingInfo;

        /// <summary>
        /// Background color for every section body. It is read once in the constructor and used by
        /// all five Initialize methods, so it has to be set before they run.
        /// </summary>
        private Color evtalinGray;


        public ContactsContentView()
        {
            // Looked up in the application-wide resource dictionary, so Application.Current and
            // this resource entry must already exist when the view is built.
            evtalinGray = (Color)Application.Current.Resources["EvtalinGray"];
            // These five calls only fill fields and could run in any order among themselves. All
            // of them must finish before the stack below reads the fields, which are null until
            // then.
            InitializeArc();
            InitializeAftermarket();
            InitializeHQ();
            InitializeSales();
            InitializeTraining();

            // The order of Children sets both the on-screen order and the order in which Show
            // staggers the items. Spacing 0 keeps the items flush against each other.
            StackLayout contactLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Children = 
                {
                    arcInfo,
                    aftermarketInfo,
                    hqInfo,
                    salesInfo,
                    trainingInfo
                }
            };

            // Show and Hide cast Content back to StackLayout. If Content were replaced with
            // another kind of view, their loops would run over a null layout.
            this.Content = contactLayout;
            // Leaves every item shifted 25 units left and fully transparent, which is the start
            // state Show animates from. Items that are collapsed at this point get only their own
            // offset and opacity changed.
            Hide();
        }

        /// <summary>
        /// Builds the first section: two phone rows, one email row and one web row, each preceded
        /// by a separator. Calling it again after construction only replaces the field; the item
        /// already in the content stack stays, and Show and Hide keep acting on that one.
        /// </summary>
        public void InitializeArc()
        {
            // The header is the translated title, upper-cased with the current culture's casing
            // rules.
            arcInfo = new AccordionItem(TranslateExtension.GetTranslationString("Evtalin Response Center").ToUpper());
            // Each row is a vertical pair of a caption and its value, 5 units apart. Padding (25,
            // 15, 0, 15) indents both 25 units from the left and adds 15 above and 15 below, so
            // with the body's zero spacing, two neighbouring rows' texts sit 30 units apart around
            // their separator.
            StackLayout phoneLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        // The colon is appended after translation, so the translated text is only
                        // the bare word.
                        Text = TranslateExtension.GetTranslationString("North America") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new PhoneLabel()
	                {
                        Text = "1 (800) 555 - 0100",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // Every row in this file repeats this same padding, spacing and font setup, so a style
            // change has to be made in each copy.
            StackLayout intPhoneLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("International") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new PhoneLabel()
	                {
                        Text = "1 (555) 555 - 0101",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // The value label type differs per row kind (phone, email, web, address), while the
            // caption is always a Label_Light in black.
            StackLayout emailLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Email") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new EmailLabel()
	                {
                        Text = "arc@company.example",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // Last row of this section, so no separator follows it.
            StackLayout webLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Website") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new WebsiteLabel()
	                {
                        Text = "https://www.company.example/ARC",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // The body order is separator, row, separator, row, and so on. Four rows give eight
            // children, with a line above the first row and none below the last. Spacing 0 lets
            // each 1-unit line touch the rows next to it.
            StackLayout contactLayout = new StackLayout
            {
                BackgroundColor = evtalinGray,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                Children =
                {
                    new BoxView()
                    {
                        // Each separator is a full-width, 1-unit-high light gray line. It is a
                        // child of the body, so Show and Hide animate it just like a row.
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    phoneLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    intPhoneLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    emailLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    webLayout
                }
            };

            // Attaches the body as the item's collapsible content. Show and Hide later read it
            // back through AccordionContent.Content and expect a StackLayout.
            arcInfo.SetAccordionContent(contactLayout);
        }

        /// <summary>
        /// Builds the second section with the same four-row layout as the first. Its two phone
        /// values are the same text as the first section's; only the email and web values differ.
        /// </summary>
        public void InitializeAftermarket()
        {
            // Upper-cased after translation, like every section header here.
            aftermarketInfo = new AccordionItem(TranslateExtension.GetTranslationString("Genuine Evtalin Parts").ToUpper());
            StackLayout phoneLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("North America") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new PhoneLabel()
	                {
                        Text = "1 (800) 555 - 0100",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            StackLayout intPhoneLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("International") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new PhoneLabel()
	                {
                        Text = "1 (555) 555 - 0101",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // The email row sits between the phone rows and the web row, matching the order used
            // in the first section.
            StackLayout emailLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Email") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new EmailLabel()
	                {
                        Text = "parts@company.example",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            StackLayout webLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Website") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new WebsiteLabel()
	                {
                        Text = "https://www.company.example/parts/",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // Eight children again: four separators alternating with four rows.
            StackLayout contactLayout = new StackLayout
            {
                BackgroundColor = evtalinGray,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                Children =
                {
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    phoneLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    intPhoneLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    emailLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    webLayout
                }
            };

            // The body is attached once here; nothing in this file swaps it later.
            aftermarketInfo.SetAccordionContent(contactLayout);
        }

        /// <summary>
        /// Builds the third section: a phone row, then email, web and postal address rows, each
        /// behind a separator.
        /// </summary>
        public void InitializeHQ()
        {
            hqInfo = new AccordionItem(TranslateExtension.GetTranslationString("Headquarters").ToUpper());
            StackLayout phoneLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        // Uses the plain Phone caption instead of the regional captions of the
                        // first two sections.
                        Text = TranslateExtension.GetTranslationString("Phone") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new PhoneLabel()
	                {
                        Text = "1 (555) 555 - 0102",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            StackLayout emailLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Email") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new EmailLabel()
	                {
                        Text = "info@company.example",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            StackLayout webLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Website") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new WebsiteLabel()
	                {
                        Text = "https://www.company.example/",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // The address value holds a line break, so its label shows two lines and this row is
            // taller than the others.
            StackLayout addrLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Address") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new AddressLabel()
	                {
                        Text = "100 Main St\nSpringfield, ST 00000",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // Eight children: the address row is last and so has no line below it.
            StackLayout contactLayout = new StackLayout
            {
                BackgroundColor = evtalinGray,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                Children =
                {
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    phoneLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    emailLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    webLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    addrLayout
                }
            };

            // Attaches the four-row body to the third header.
            hqInfo.SetAccordionContent(contactLayout);
        }

        /// <summary>
        /// Builds the fourth section with three rows: phone, then two email rows, one for sales and
        /// one for applications.
        /// </summary>
        public void InitializeSales()
        {
            salesInfo = new AccordionItem(TranslateExtension.GetTranslationString("Sales").ToUpper());
            StackLayout phoneLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Phone") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new PhoneLabel()
	                {
                        Text = "1 (555) 555 - 0102",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // The caption uses the same translation key as the section header, but without
            // upper-casing and with a colon.
            StackLayout salesLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Sales") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new EmailLabel()
	                {
                        Text = "sales@company.example",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // Second email row; it differs from the one above only in caption key and address.
            StackLayout appsLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Applications") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new EmailLabel()
	                {
                        Text = "appeng@company.example",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // Three separators and three rows make six children. The shorter body adds fewer
            // staggered steps when Show animates this section while it is expanded.
            StackLayout contactLayout = new StackLayout
            {
                BackgroundColor = evtalinGray,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                Children =
                {
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    phoneLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    salesLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    appsLayout
                }
            };

            // Attaches the three-row body to the fourth header.
            salesInfo.SetAccordionContent(contactLayout);
        }

        /// <summary>
        /// Builds the fifth section, laid out like the third: phone, email, web and address rows.
        /// </summary>
        public void InitializeTraining()
        {
            trainingInfo = new AccordionItem(TranslateExtension.GetTranslationString("Training").ToUpper());
            StackLayout phoneLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Phone") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new PhoneLabel()
	                {
                        Text = "1 (555) 555 - 0102",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            StackLayout emailLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Email") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new EmailLabel()
	                {
                        Text = "producttraining@company.example",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // The web value contains a line break, which splits the displayed text over two lines.
            StackLayout webLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Website") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new WebsiteLabel()
	                {
                        Text = "https://www.company.example/\nProductTraining/",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // The address value also spans two lines through its line break.
            StackLayout addrLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 0, 15),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    new Label_Light
	                {
                        Text = TranslateExtension.GetTranslationString("Address") + ":",
	                    TextColor = Color.Black,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                },
                    new AddressLabel()
	                {
                        Text = "200 Park Ave\nSpringfield, ST 00000",
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
	                }
                }
            };

            // Eight children: four separators alternating with four rows.
            StackLayout contactLayout = new StackLayout
            {
                BackgroundColor = evtalinGray,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                Children =
                {
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    phoneLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    emailLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    webLayout,
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("dddddd"),
                        HorizontalOptions = LayoutOptions.Fill
                    },
                    addrLayout
                }
            };

            // Last section. The constructor adds it at the bottom of the content stack.
            trainingInfo.SetAccordionContent(contactLayout);
        }

        /// <summary>
        /// Animates the items back from the state Hide leaves. Each item slides from its offset to
        /// 0 and fades to full opacity over 200 ms. Because the method is async void, callers
        /// cannot await it; it returns to them at the first delay and the rest runs in later
        /// continuations.
        /// </summary>
        public async void Show()
        {
            // Length of each slide and each fade in milliseconds, as passed to TranslateTo and
            // FadeTo.
            uint animationTime = 200;
            // Delay in milliseconds between starting one view's animation and the next. With all
            // five items collapsed, the last item starts 4 × 25 = 100 ms after the first and
            // finishes about 300 ms after the first one began.
            int stagger = 25;

            // Same cast as in Hide. It needs Content to still be the StackLayout the constructor
            // set.
            StackLayout layout = this.Content as StackLayout;
            // SinIn eases only the slide; FadeTo is called without an easing argument.
            Easing easing = Easing.SinIn;
            
            // Walks the items from top to bottom, so the stagger runs down the screen.
            foreach(View v in layout.Children)
            {
                // The cast is not checked. A child that is not an AccordionItem gives null here
                // and fails at the IsExpanded test below.
                AccordionItem ai = v as AccordionItem;

                // TranslateTo and FadeTo are started but not awaited, so both play together while
                // the loop moves on.
                v.TranslateTo(0, 0, animationTime, easing);
                v.FadeTo(1, animationTime);

                // Yields for the stagger. A second call to Show during this wait starts another
                // loop over the same views.
                await Task.Delay(stagger);

                // Rows of an expanded section are animated one by one before the next section
                // starts. For example, an expanded first section adds eight body children at 25 ms
                // each, which delays the four items after it by 200 ms.
                if (ai.IsExpanded)
                {
                    // Expects the item's content to be a StackLayout, as each Initialize method
                    // supplies. Anything else gives null, and the loop below throws.
                    StackLayout accordion = ai.AccordionContent.Content as StackLayout;
                    foreach (View view in accordion.Children)
                    {
                        // Separators and rows each slide and fade on their own, so the body
                        // appears line by line.
                        view.TranslateTo(0, 0, animationTime, easing);
                        view.FadeTo(1, animationTime);

                        // Same 25 ms stagger as for the items, so body lines and later headers
                        // keep one steady rhythm.
                        await Task.Delay(stagger);
                    }
                }
            }
        }

        /// <summary>
        /// Resets items to the start state Show expects, instantly and without animation: 25 units
        /// left and opacity 0.
        /// </summary>
        public void Hide()
        {
            // Requires Content to be the StackLayout the constructor set; any other content gives
            // null and the loop throws.
            StackLayout layout = this.Content as StackLayout;

            foreach(View v in layout.Children)
            {
                // Same unchecked cast as in Show: every child must be an AccordionItem.
                AccordionItem ai = v as AccordionItem;
                // This -25 offset is what Show's TranslateTo(0, 0, ...) undoes, so items slide in
                // from the left by 25 units.
                v.TranslationX = -25;
                v.Opacity = 0;

                // Only the body children of expanded sections are reset. A section collapsed now
                // keeps its body children as they are, and Show touches them only if that section
                // is expanded when Show runs.
                if (ai.IsExpanded)
                {
                    StackLayout accordion = ai.AccordionContent.Content as StackLayout;
                    foreach (View view in accordion.Children)
                    {
                        // Matches the item offset, so body lines slide in over the same 25-unit
                        // distance.
                        view.TranslationX = -25;
                        view.Opacity = 0;
                    }
                }
            }
        }
    }
}
