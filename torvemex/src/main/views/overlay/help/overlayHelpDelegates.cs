/*
 * Parameterless delegate types for closing and sending from the help overlay.
 */
using Xamarin.Forms;
using torvemex.libs.view;
using torvemex.src.main.views.parts;

namespace torvemex.src.main.views.overlay.help
{
    public delegate void onClose();
    public delegate void didSend();
}
