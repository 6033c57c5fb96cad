/*
 * Parameterless delegate type for cancelling in the tutorial page.
 */
using Xamarin.Forms;
using torvemex.libs.view;

namespace torvemex.page.tutorial
{
    public delegate void onCancel();

}
