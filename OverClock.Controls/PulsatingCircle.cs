using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace OverClock.Controls
{
    /// <summary>
    /// A ring that highlights what it is placed over. It pulses while it is visible.
    /// </summary>
    public class PulsatingCircle : ContentControl
    {
        private readonly DoubleAnimation pulse = new DoubleAnimation(1.0, 0.2, TimeSpan.FromSeconds(0.8))
        {
            AutoReverse = true,
            RepeatBehavior = RepeatBehavior.Forever
        };

        public PulsatingCircle()
        {
            Width = 48;
            Height = 48;
            IsHitTestVisible = false;
            Content = new Ellipse
            {
                Stroke = new SolidColorBrush(Color.FromRgb(0xf9, 0x35, 0x0f)),
                StrokeThickness = 4
            };
            IsVisibleChanged += PulsatingCircle_IsVisibleChanged;
        }

        private void PulsatingCircle_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null animation stops the pulse and leaves the ring fully opaque.
            BeginAnimation(OpacityProperty, (bool)e.NewValue ? pulse : null);
        }
    }
}
