/*
 * Turns a duration in seconds into a clock-style string for bindings, and refuses conversion back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GarriNia
{
    public class VideoDurationToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed float, and fractions are dropped: 3725.9 gives H=1, M=2,
            // S=5, so "1:02:05", while 125 gives "2:05" with unpadded minutes.
            var seconds = (float)value;
            int H = (int)seconds / 3600;
            int M = ((int)seconds % 3600) / 60;
            int S = ((int)seconds % 3600) % 60;
            string h = H > 0 ? H + ":" : "";
            string m = H > 0 ? M.ToString("D2") + ":" : M + ":";
            string s = S < 10 ? "0" + S : S.ToString();
            return h + m + s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
