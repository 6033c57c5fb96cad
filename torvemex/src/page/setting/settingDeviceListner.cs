//system
using Xamarin.Forms;

namespace torvemex.page.setting
{
    /// <summary>
    /// Settings-screen listener with one callback per mode, from modeInit through modeFormat.
    /// </summary>
    public interface settingDeviceListner
    {
        void modeInit();
        void modePairing();
        void modeSencer();
        void modeDevice();
        void modeFW();
        void modeFormat();
    }
}
