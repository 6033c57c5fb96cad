// Stand-in for the OxyPlot.Xamarin.Forms package, which no registry here serves.
// PlotView is the View that carries a PlotModel and its PlotController. A renderer draws it on a
// phone; there is no renderer here, so the view only holds the model that the app fills.
using OxyPlot;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : global::Xamarin.Forms.View
    {
        public PlotModel Model { get; set; }

        public IPlotController Controller { get; set; }
    }
}
