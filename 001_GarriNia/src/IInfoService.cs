/*
 * Contract for device queries: app version, screen size, safe-area insets, network and Wi-Fi
 * state, and locking or releasing orientation. GetOrientation reports the orientation as a
 * DeviceOrientations value.
 */
namespace GarriNia
{
    public enum DeviceOrientations { Undefined, Landscape, Portrait }

    public interface IInfoService
    {
        string AppVersionName { get; }
        double DeviceScreenWidth { get; }
        double DeviceScreenHeight { get; }

        void SetLandscapeSupport();
        void RemoveLandscapeSupport();

        void ForceLandscape();
        void ForcePortrait();

        DeviceOrientations GetOrientation();

        bool HasNetworkConnection();
        bool HasWifiConnection();

        double GetSafeAreaTop();
        double GetSafeAreaBottom();
    }
}
