/*
 * Picker callbacks: selected bytes with their media type, a cancel, and a picker action.
 */
using System;

namespace torvemex
{
    public interface IImagePicker
    {
        void OnImageSelect(Byte[] buf, e_MediaType type);
        void OnImageSelectCancel();

        void OnActionPicker();
    }
}
