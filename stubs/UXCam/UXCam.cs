/*
 * Stand-in for the UXCam Android binding (Com.UXCam.UXCam), the usage-recording analytics service
 * that MainActivity starts and that no registry here serves: starting it records nothing.
 */
namespace Com.UXCam
{
    public static class UXCam
    {
        public static void StartWithKey(string appKey)
        {
        }
    }
}
