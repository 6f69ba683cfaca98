using System.Windows;

namespace OverClock
{
    /// <summary>
    /// IsStart is true while the benchmark button starts nothing but cancels a run; the button's
    /// style follows it.
    /// </summary>
    public static class OCButtonAttachedProperties
    {
        public static readonly DependencyProperty IsStartProperty = DependencyProperty.RegisterAttached(
            "IsStart", typeof(bool), typeof(OCButtonAttachedProperties), new PropertyMetadata(false));

        public static bool GetIsStart(DependencyObject element)
        {
            return (bool)element.GetValue(IsStartProperty);
        }

        public static void SetIsStart(DependencyObject element, bool value)
        {
            element.SetValue(IsStartProperty, value);
        }
    }
}
