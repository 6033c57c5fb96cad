using torvemex; 

//system
using Xamarin.Forms;
using torvemex.libs.view;

namespace torvemex.page.login
{
    /// <summary>
    /// A separate type from torvemex.page.setting.settingDeviceListner, despite the same name; it
    /// has only modeInit.
    /// </summary>
    public interface settingDeviceListner
    {
        
        void modeInit();
      
    }
}
