namespace OverClockAMD
{
    /// <summary>
    /// The page that hands control back to MainControl.
    /// </summary>
    public enum PageType
    {
        WelCome,
    }

    public delegate void FUNCPOINT(PageType type);

    /// <summary>
    /// What a UISliderHorz sets: the CPU multiplier or the core voltage.
    /// </summary>
    public enum UIType
    {
        CPU,
        Voltage,
    }

    /// <summary>
    /// The fixed limits of the tuning page: the slider bounds, and the seconds after an apply
    /// before the watchdog clears its flag.
    /// </summary>
    public class HARDCODEVOL
    {
        public double Multipler_Min = 8;
        public double Multipler_Max = 50;
        public double Voltage_Min = 0.75;
        public double Voltage_Max = 1.55;
        public double SWDog_Time = 30;
    }

    /// <summary>
    /// PageWireFram declares a field of this type and does not use it yet.
    /// </summary>
    public class MultiLangIniProcess
    {
    }
}
