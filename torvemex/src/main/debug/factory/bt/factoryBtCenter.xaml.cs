/*
 * Builds a sensor chart for a debug view: five colored line series, looked up by Datas enum index,
 * share one plot model and one fixed vertical axis, and the finished model is bound to the chart
 * element declared in the XAML.
 */
using Xamarin.Forms;
using OxyPlot.Series;
using OxyPlot.Axes;
using OxyPlot;
using torvemex.libs.device.define;

namespace torvemex.src.main.debug.factory.bt
{
    public partial class factoryBtCenter : ContentView
    {
        /// <summary>
        /// Holds the same series objects that the model draws, so points added to an entry here
        /// show up in the chart.
        /// </summary>
        public LineSeries[] lines { get; }
        public PlotModel model { get; }
        public PlotController controller { get; }

        public factoryBtCenter ()
        {
            // Must run first, because it creates chart, which receives the model at the end of the
            // constructor.
            InitializeComponent();

            // プロットの定義
            model = new PlotModel { Title = "センサー" };
            controller = new PlotController();

            // With a length of 5, each Datas value cast below must fall between 0 and 4.
            lines = new LineSeries[5];
            lines[(int)Datas.MAIN_SENSOR_X] = new LineSeries();
            lines[(int)Datas.MAIN_SENSOR_Y] = new LineSeries();
            lines[(int)Datas.MAIN_SENSOR_Z] = new LineSeries();
            lines[(int)Datas.SUB_SENSOR_X] = new LineSeries();
            lines[(int)Datas.SUB_SENSOR_Y] = new LineSeries();

            // 色を変える
            lines[(int)Datas.MAIN_SENSOR_X].Color = OxyColors.Red;
            lines[(int)Datas.MAIN_SENSOR_Y].Color = OxyColors.Blue;
            lines[(int)Datas.MAIN_SENSOR_Z].Color = OxyColors.Yellow;
            lines[(int)Datas.SUB_SENSOR_X].Color = OxyColors.Green;
            lines[(int)Datas.SUB_SENSOR_Y].Color = OxyColors.Purple;

            // コレクションに追加
            model.Series.Add(lines[(int)Datas.MAIN_SENSOR_X]);
            model.Series.Add(lines[(int)Datas.MAIN_SENSOR_Y]);
            model.Series.Add(lines[(int)Datas.MAIN_SENSOR_Z]);
            model.Series.Add(lines[(int)Datas.SUB_SENSOR_X]);
            model.Series.Add(lines[(int)Datas.SUB_SENSOR_Y]);

            // LineSeriesが複数あっても同じAxisを使用可能
            model.Axes.Add(new LinearAxis() { Maximum = 50, Minimum = -50 });
            // PlotViewのModelにModelを追加
            chart.Model = model;
        }
    }
}
