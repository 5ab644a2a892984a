/*
 * Displays an icon label next to a text label, with the text on either side of the icon. The XAML
 * part holds two copies of the text label, label and label_left, and the constructor picks which
 * one is visible. Text, font size and color setters write to both copies, so switching sides never
 * shows stale values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarriNia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelWithIcon_Regular : StackLayout
    {
        public LabelWithIcon_Regular(TextAlignment iconAlignment = TextAlignment.Start)
        {
            InitializeComponent();
            // Only End swaps to label_left; Start, Center and any other value keep the default
            // label.
            if (iconAlignment == TextAlignment.End)
            {
                label_left.IsVisible = true;
                label.IsVisible = false;
            }
        }

        public double LabelFontSize
        {
            get { return label.FontSize; }
            // Both labels are updated so that the hidden one matches if it is shown later. The
            // getter reads label alone because the two are kept equal.
            set {
                label.FontSize = value;
                label_left.FontSize = value;
            }
        }

        public double IconFontSize
        {
            get { return icon.FontSize; }
            set
            {
                icon.FontSize = value;
            }
        }

        public string LabelText
        {
            get { return label.Text; }
            set
            {
                label.Text = value;
                label_left.Text = value;
            }
                
        }

        public string IconText
        {
            get { return icon.Text; }
            set
            {
                icon.Text =value;
            }
        }

        public Color IconTextColor
        {
            get { return icon.TextColor; }
            set
            {
                icon.TextColor = value;
            }
        }

        public Color LabelTextColor
        {
            get { return label.TextColor; }
            set {
                label.TextColor = value;
                label_left.TextColor = value;
            }
        }

        public Label_Regular LabelView
        {
            get
            {
                // Returns the copy that is currently shown, so callers style the label the user
                // actually sees.
                if (label.IsVisible) { return label; }
                return label_left;
            }
        }

        public IconLabel IconView
        {
            get { return icon; }
        }
    }
}
