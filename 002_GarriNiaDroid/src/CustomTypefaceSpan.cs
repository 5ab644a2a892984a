using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace GarriNia.Droid
{
    // Draws one span of a formatted label in the asset font its FontFamily names (FontFamily + ".otf",
    // as SimpleLabelRenderer loads it), falling back to the label's FontFamily, at the span's size.
    public class CustomTypefaceSpan : MetricAffectingSpan
    {
        readonly TextView textView;
        readonly Typeface typeface;
        readonly float fontSize;

        public CustomTypefaceSpan(TextView view, Xamarin.Forms.Label label, Xamarin.Forms.Font font)
        {
            textView = view;
            typeface = Typeface.CreateFromAsset(view.Context.Assets, (font.FontFamily ?? label?.FontFamily) + ".otf");
            fontSize = font.ToScaledPixel();
        }

        public override void UpdateDrawState(TextPaint tp)
        {
            Apply(tp);
        }

        public override void UpdateMeasureState(TextPaint textPaint)
        {
            Apply(textPaint);
        }

        void Apply(Paint paint)
        {
            paint.SetTypeface(typeface);
            paint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, fontSize, textView.Resources.DisplayMetrics);
        }
    }
}
