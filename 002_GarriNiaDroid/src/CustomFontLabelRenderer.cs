/*
 * Maps the GarriNia label types to Android renderers that swap the native typeface for one loaded
 * from font assets. The black label always loads a fixed asset. SimpleLabelRenderer loads an asset
 * named after the element's FontFamily. FormattedLabelRenderer builds on SimpleLabelRenderer and
 * reworks the spans of formatted text on attach and on each text, font or colour change.
 * CustomFontLabel_Regular_Droid sets the regular font and can cap the line count from the
 * requested height.
 */
using System;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using GarriNia.Droid;
using System.Reflection;

[assembly: ExportRenderer(typeof(GarriNia.Label_Black), typeof(CustomFontLabel_Black_Droid))]
[assembly: ExportRenderer(typeof(GarriNia.Label), typeof(SimpleLabelRenderer))]
[assembly: ExportRenderer(typeof(GarriNia.Label_Light), typeof(SimpleLabelRenderer))]
[assembly: ExportRenderer(typeof(GarriNia.Label_Bold), typeof(SimpleLabelRenderer))]
[assembly: ExportRenderer(typeof(GarriNia.FormattedLabel), typeof(FormattedLabelRenderer))]

namespace GarriNia.Droid
{
	using Label = Xamarin.Forms.Label; // GarriNia.Label would hide it here

	public class CustomFontLabel_Black_Droid : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
			base.OnElementChanged(e);

			var label = Control;
			var font = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "SourceSansPro-Black.otf");
			label.Typeface = font;
        }
	}

	public class SimpleLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
			base.OnElementChanged(e);

			// Without a FontFamily the typeface set by the base renderer stays. For example,
			// FontFamily "Foo" loads the asset "Foo.otf".
			if(Control != null && Element.FontFamily != null)
            {
				Control.Typeface = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, Element.FontFamily + ".otf");
            }
        }
	}

	public class FormattedLabelRenderer : SimpleLabelRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);

			// This runs after the base call, so Control.TextFormatted already holds the spans that
			// the base renderer built from FormattedText.
			UpdateFormattedText();
		}

		private void UpdateFormattedText()
        {
			if(Element?.FormattedText == null)
            {
				return;
            }
			// FontSpan is a non-public type nested in the platform's FormattedStringExtensions. It
			// is reached by name through reflection, so the name has to match the Forms library in
			// use.
			var formattedStringExtensionType = typeof(Xamarin.Forms.Platform.Android.FormattedStringExtensions);
			var fontSpanType = formattedStringExtensionType.GetNestedType("FontSpan", BindingFlags.NonPublic);

			// The text is copied into a SpannableString so that its spans can be removed and
			// added. The edited copy is assigned back at the end.
			var spanned = new Android.Text.SpannableString(Control.TextFormatted);
			// The range from 0 to the text length covers the whole text. The Java class filter
			// returns only FontSpan instances.
			var spans = spanned.GetSpans(0, spanned.ToString().Length, Java.Lang.Class.FromType(fontSpanType));
			foreach (var fontSpan in spans)
            {
				var fontProperty = fontSpanType.GetProperty("Font");
				var font = (Xamarin.Forms.Font)fontProperty.GetValue(fontSpan);

				// A span is replaced when its own font or, failing that, the label names a font
				// family. Spans with neither keep the platform's span.
				if ((font.FontFamily ?? Element.FontFamily) != null)
                {
					var spanStart = spanned.GetSpanStart(fontSpan);
					var spanEnd = spanned.GetSpanEnd(fontSpan);
					// Start, end and flags are read before RemoveSpan, because a removed span no
					// longer has a position in the text.
					Android.Text.SpanTypes spanTypes = spanned.GetSpanFlags(fontSpan);

					spanned.RemoveSpan(fontSpan);

					var customFontSpan = new CustomTypefaceSpan(Control, Element as Label, font);
					spanned.SetSpan(customFontSpan, spanStart, spanEnd, spanTypes);
				}
            }
			Control.TextFormatted = spanned;
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			// After the base renderer has handled the change, each of these properties triggers
			// the span replacement again.
			if (e.PropertyName == Label.FormattedTextProperty.PropertyName  ||
				e.PropertyName == Label.TextProperty.PropertyName           ||
				e.PropertyName == Label.FontAttributesProperty.PropertyName ||
				e.PropertyName == Label.FontProperty.PropertyName           ||
				e.PropertyName == Label.FontSizeProperty.PropertyName       ||
				e.PropertyName == Label.FontFamilyProperty.PropertyName     ||
				e.PropertyName == Label.TextColorProperty.PropertyName)
			{
				UpdateFormattedText();
			}
		}

	}

	public class CustomFontLabel_Regular_Droid : LabelRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);

			var label = Control;
			// The element has to be a Label_Regular, otherwise this cast throws.
			var parent = (Label_Regular)Element;
			var font = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "SourceSansPro-Regular.otf");
			label.Typeface = font;
            //calculate the max lines we can draw in the given height
            int lineRows = (int)Math.Floor(parent.HeightRequest / (parent.FontSize*1.5));
			// HeightRequest keeps its unset default of -1 unless a height is requested. The check
			// keeps a negative row count from being applied. For example, HeightRequest 60 and
			// FontSize 20 give floor(60 / 30) = 2 lines.
			if(parent.AutoSize && parent.HeightRequest >= 0)
			{
				label.SetMaxLines(lineRows);
			}
		}
	}
}
