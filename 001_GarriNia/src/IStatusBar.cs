/*
 * Contract for hiding or showing the status bar and switching it between a dark and a light style.
 */
namespace GarriNia
{
    public interface IStatusBar
    {
        void HideStatusBar();
        void ShowStatusBar();
        void SetStatusBarDark();
        void SetStatusBarLight();
    }
}
