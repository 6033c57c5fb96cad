/*
 * Static pass-throughs that fetch the platform IDeviceProperty from DependencyService on every
 * call and return the three screen sizes it reports.
 */
using Xamarin.Forms;

namespace torvemex
{
    public static class DeviceProperty
    {
        public static Size getScreenPxSize()
        {
            return DependencyService.Get<IDeviceProperty>().getScreenPxSize();
        }

        public static Size getScreenSize()
        {
            return DependencyService.Get<IDeviceProperty>().getScreenSize();
        }

        public static Size getScreenAppSize()
        {
            return DependencyService.Get<IDeviceProperty>().getScreenAppSize();
        }
    }
}
