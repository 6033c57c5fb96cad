/*
 * Receives the string value of a barcode read by the camera.
 */
using System;
using Xamarin.Forms;


namespace torvemex.libs.view
{
    public interface CameraDelegate
    {
        void OnCameraBarCode(String value);
    }
}
