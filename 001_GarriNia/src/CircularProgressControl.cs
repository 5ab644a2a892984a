/*
 * Draws a progress ring: a light gray circle with a blue arc over it. The arc runs clockwise from
 * twelve o'clock in proportion to Progress and is redrawn whenever Progress is set or the view is
 * resized.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace GarriNia
{
    public class CircularProgressControl : ContentView
    {
        private const double STROKE = 2;

        private Ellipse track;
        private Path arc;
        private double progress;

        public double Progress { get { return progress; } set { progress = value; Draw(); } }

        public CircularProgressControl()
        {
            track = new Ellipse { Stroke = Brush.LightGray, StrokeThickness = STROKE };
            arc = new Path { Stroke = new SolidColorBrush((Color)Application.Current.Resources["EvtalinBlue"]), StrokeThickness = STROKE };
            Content = new Grid { Children = { track, arc } };
            SizeChanged += (sender, e) => Draw();
        }

        private void Draw()
        {
            // The ring fits the smaller side, inset by half the stroke, so a 40 by 40 view gives
            // radius 19 and center (20, 20). Before layout, Width and Height are -1, so the radius
            // is negative and nothing is drawn.
            double radius = (Math.Min(Width, Height) - STROKE) / 2;
            if (radius <= 0)
                return;

            // Progress is clamped to 0 to 0.9999 so a full ring never ends on its own start point,
            // where the arc would vanish. A progress of 0.75 gives 3π/2, an end point at nine
            // o'clock and a large arc.
            double angle = Math.Min(Math.Max(progress, 0), 0.9999) * 2 * Math.PI;
            var center = new Point(radius + STROKE / 2, radius + STROKE / 2);
            var figure = new PathFigure { StartPoint = new Point(center.X, center.Y - radius) };
            figure.Segments.Add(new ArcSegment
            {
                Point = new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle)),
                Size = new Size(radius, radius),
                SweepDirection = SweepDirection.Clockwise,
                IsLargeArc = angle > Math.PI
            });
            arc.Data = new PathGeometry { Figures = { figure } };
        }
    }
}
