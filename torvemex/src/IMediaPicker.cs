/*
 * Opens the gallery or the camera and reports the outcome to the given IImagePicker.
 */
namespace torvemex
{
   public interface IMediaPicker
    {
        void openGallery(IImagePicker d);
        void openCamera(IImagePicker d);
    }
}
