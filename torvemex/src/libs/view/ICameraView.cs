/*
 * Camera view control with delegate setup and start and stop.
 */
namespace torvemex.libs.view
{
    public interface ICameraView
    {
         void SetDelegate();
         void StartCamera();
         void StopCamera();
    }
}
