/*
 * USB abstraction: init, list devices, open and close, send a string command and read raw bytes.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace torvemex
{
    public interface IUsb
    {
        void init();
        List<string> GetDeviceList();
        bool SendCmd( string cmd);
        byte[] ReadBuf();
        bool IsConnect();

        void Open();

        void Close();
    }
}
