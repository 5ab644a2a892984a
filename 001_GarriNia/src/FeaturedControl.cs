using Xamarin.Forms;

namespace GarriNia
{
    public class FeaturedControl : ContentView
    {
        public void ShowNext(bool isAutomatic) { }
        public void ShowPrevious() { }
        public void Tap() { }
        public void SetShouldAnimate(bool shouldAnimate) { }
        public void SetTextOpacity(double opacity) { }
    }
}
