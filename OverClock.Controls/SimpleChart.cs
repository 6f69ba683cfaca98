using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace OverClock.Controls
{
    /// <summary>
    /// A line chart of the values in ItemsSource, in order, drawn between MinValue (bottom) and
    /// MaxValue (top). ValuePath names the property that holds each item's value.
    /// </summary>
    public class SimpleChart : FrameworkElement
    {
        /// <summary>
        /// Setting a new ItemsSource redraws through AffectsRender. Adding or removing items in the
        /// same collection redraws through Items_CollectionChanged instead.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(SimpleChart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnItemsSourceChanged));

        public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register(
            "ValuePath", typeof(string), typeof(SimpleChart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(int), typeof(SimpleChart), new FrameworkPropertyMetadata(1000, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(int), typeof(SimpleChart), new FrameworkPropertyMetadata(500, FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly Pen AxisPen = new Pen(Brushes.Gray, 1);
        private static readonly Pen LinePen = new Pen(new SolidColorBrush(Color.FromRgb(0xf9, 0x35, 0x0f)), 2);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string ValuePath
        {
            get { return (string)GetValue(ValuePathProperty); }
            set { SetValue(ValuePathProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// The old collection is unhooked before the new one is hooked, so a replaced source no
        /// longer causes redraws. A source that does not raise collection events is drawn only when
        /// the property changes.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SimpleChart chart = (SimpleChart)d;
            INotifyCollectionChanged oldItems = e.OldValue as INotifyCollectionChanged;
            INotifyCollectionChanged newItems = e.NewValue as INotifyCollectionChanged;
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= chart.Items_CollectionChanged;
            }
            if (newItems != null)
            {
                newItems.CollectionChanged += chart.Items_CollectionChanged;
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double width = ActualWidth;
            double height = ActualHeight;
            drawingContext.DrawRectangle(Brushes.Transparent, AxisPen, new Rect(0, 0, width, height));

            List<double> values = ReadValues();
            // The range is at least 1, so a MaxValue at or below MinValue cannot divide by zero.
            // With the defaults of 500 and 1000 the range is 500.
            double range = Math.Max(1, MaxValue - MinValue);
            // Points are spread across the full width, so 5 values on a chart 400 wide sit 100
            // apart. A single value is centred, and with no values only the frame is drawn.
            double step = values.Count > 1 ? width / (values.Count - 1) : 0;
            // Each value is clamped to MinValue..MaxValue and Y is flipped, because screen Y grows
            // downward. With the defaults, 750 on a chart 200 high lands at 200 - 250/500*200 =
            // 100.
            Point[] points = values.Select((value, i) => new Point(
                values.Count > 1 ? i * step : width / 2,
                height - (Math.Min(Math.Max(value, MinValue), MaxValue) - MinValue) / range * height)).ToArray();

            for (int i = 0; i < points.Length; i++)
            {
                if (i > 0)
                {
                    drawingContext.DrawLine(LinePen, points[i - 1], points[i]);
                }
                drawingContext.DrawEllipse(LinePen.Brush, null, points[i], 3, 3);
                FormattedText label = new FormattedText(values[i].ToString("0", CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11, Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                // The label sits 2 pixels above its point and is kept inside the right edge and
                // the top edge.
                drawingContext.DrawText(label, new Point(Math.Min(points[i].X, Math.Max(0, width - label.Width)), Math.Max(0, points[i].Y - label.Height - 2)));
            }
        }

        private List<double> ReadValues()
        {
            List<double> values = new List<double>();
            if (ItemsSource == null)
            {
                return values;
            }
            foreach (object item in ItemsSource)
            {
                // With no ValuePath, each item must itself convert to a number. With a ValuePath,
                // every item needs a public property of that name, or GetProperty gives null and
                // the read throws.
                object value = string.IsNullOrEmpty(ValuePath) ? item : item.GetType().GetProperty(ValuePath).GetValue(item, null);
                // Values are converted with the invariant culture, so string values must use a
                // period as the decimal separator.
                values.Add(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            return values;
        }
    }
}
