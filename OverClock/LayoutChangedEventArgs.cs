namespace OverClock
{
    /// <summary>
    /// Carries the layout mode that was entered. Mode can be set only through the constructor.
    /// </summary>
    public class LayoutChangedEventArgs
    {
        public LAYOUT_MODE Mode
        {
            get;
            private set;
        }

        public LayoutChangedEventArgs(LAYOUT_MODE mode)
        {
            Mode = mode;
        }
    }
}
