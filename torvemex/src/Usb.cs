/*
 * Gives shared code static access to the platform USB implementation through DependencyService.
 * Each method looks up the IUsb service again on every call and passes its result through
 * unchanged. SendCmd is the only method that reshapes data: it ends each command with a newline
 * before sending.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using System.Text;


namespace torvemex
{
    public static class Usb
    {
        //!< 改行文字列
        public static readonly byte[] CMDEND = { 0x0A };//"\n";


        public static void init()
        {
            DependencyService.Get<IUsb>().init();
        }

        public static List<string> GetDeviceList()
        {
            return DependencyService.Get<IUsb>().GetDeviceList();
        }

        public static void Open()
        {
            DependencyService.Get<IUsb>().Open();
        }

        public static void Close()
        {
            DependencyService.Get<IUsb>().Close();
        }

        /// <summary>
        /// Example: "AB" encodes to 0x41 0x42, gets 0x0A appended, and is decoded back to "AB\n"
        /// for the platform call. Characters outside ASCII become '?' during encoding.
        /// </summary>
        public static bool SendCmd(string cmd)
        {
            List<byte> sum = new List<byte>();
            sum.AddRange(Encoding.GetEncoding("ASCII").GetBytes(cmd));
            sum.AddRange(CMDEND);
            return DependencyService.Get<IUsb>().SendCmd(Encoding.GetEncoding("ASCII").GetString(sum.ToArray(), 0, sum.ToArray().Length));

        }

        public static byte[] Read()
        {
            return DependencyService.Get<IUsb>().ReadBuf();

        }

        public static bool IsConnect()
        {
            return DependencyService.Get<IUsb>().IsConnect();
        }
    }
}
