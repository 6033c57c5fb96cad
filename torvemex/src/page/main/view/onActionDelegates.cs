/*
 * Delegate types for main-view actions: date and filter take an int type, interval takes two
 * coordinates, and drag takes an index, an action and a position.
 */
using Xamarin.Forms;
using torvemex.libs.view;

namespace torvemex.page.main.view
{
    public delegate void onActionDate( int type );
    public delegate void onActionInterval( double x, double y );
    public delegate void onActionDrag( int index, int action, double x, double y );
    public delegate void onActionFilter( int type );
    public delegate void onActionSNS( e_SnsType type ); //share/line/twitter/facebook/instagram
    public delegate void onActionShare();
    public delegate void onActionTap();

}
