/*
 * Any image object that can expose itself as a Xamarin.Forms ImageSource.
 */
using Xamarin.Forms;

namespace Models {
    public interface IImage {
        ImageSource AsImageSource ();
    }
}
