using System.Windows;
using System.Windows.Controls;

namespace OverClockAMD
{
    /// <summary>
    /// A horizontal slider bounded by min and max, with its value shown beside it: whole steps for
    /// the CPU multiplier, 5 mV steps for the voltage.
    /// </summary>
    public class UISliderHorz : UserControl
    {
        private readonly Slider slider;
        private readonly Label valueLabel = new Label { VerticalAlignment = VerticalAlignment.Center, MinWidth = 60 };
        private readonly UIType type;

        public UISliderHorz(string name, UIType type, double min, double max)
        {
            Name = name;
            this.type = type;
            slider = new Slider
            {
                Minimum = min,
                Maximum = max,
                TickFrequency = type == UIType.CPU ? 1 : 0.005,
                IsSnapToTickEnabled = true,
                Width = 260,
                VerticalAlignment = VerticalAlignment.Center
            };
            slider.ValueChanged += (sender, e) => ShowValue();
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(slider);
            panel.Children.Add(valueLabel);
            Content = panel;
            ShowValue();
        }

        /// <summary>
        /// The slider shows the value the same way whatever changedByCode says. A value outside
        /// the bounds is held at the nearer bound.
        /// </summary>
        public void SetSliderValue(double value, bool changedByCode)
        {
            slider.Value = value;
        }

        public double GetSliderValue()
        {
            return slider.Value;
        }

        private void ShowValue()
        {
            valueLabel.Content = type == UIType.CPU ? slider.Value.ToString("0") + " x" : slider.Value.ToString("0.000") + " V";
        }
    }
}
