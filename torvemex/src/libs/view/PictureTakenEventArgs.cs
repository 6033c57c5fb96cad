/*
 * Event data carrying one taken IImage; the private setter fixes it after construction.
 */
using System;

using Models;

namespace torvemex.libs.view
{
    public sealed class PictureTakenEventArgs : EventArgs {
        public PictureTakenEventArgs ( IImage image ) {
            this.Image = image;
        }

        public IImage Image { get; private set; }
    }
}
