/*
 * Platform abstraction returning screen, app-area and keyboard dimensions as Size values.
 */
using Xamarin.Forms;

namespace torvemex
{
    public interface IDeviceProperty
    {
        Size getScreenPxSize();
        Size getScreenSize();
        Size getScreenAppSize();
        Size getScreenKeyboradSize();
    }
}
