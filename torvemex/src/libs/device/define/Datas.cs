namespace torvemex.libs.device.define
{
    /// <summary>
    /// センサーフレームの5系列 (グラフの LineSeries 添字)。
    /// </summary>
    public enum Datas : int
    {
        MAIN_SENSOR_X = 0,
        MAIN_SENSOR_Y,
        MAIN_SENSOR_Z,
        SUB_SENSOR_X,
        SUB_SENSOR_Y,
    }
}
