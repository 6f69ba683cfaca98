using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;

namespace LorreNo
{
    /// <summary>
    /// A converter for choosing brush for tracking point's dot and command button
    /// according to the value of Visibility property
    /// </summary>
    public class BorderConverter : IValueConverter
    {
        // Convert method
        public Object Convert(Object     value,
                              Type       targetType,
                              Object     parameter,
                              CultureInfo        culture)
        {
                // Return corresponding brush according to Visibility object's value
                BrushConverter conv     = new BrushConverter();
                // value must be a Visibility, or the cast throws. Visible gives the same red as
                // the warning label; Hidden and Collapsed give transparent.
                System.Windows.Visibility vb = (System.Windows.Visibility)value;
                if (vb == System.Windows.Visibility.Visible)
                {
                    return (SolidColorBrush)conv.ConvertFromString("#f9350f");
                }
                else
                {
                    return new SolidColorBrush(Colors.Transparent);
                }
        }

        // ConvertBack method
        public Object ConvertBack(Object value,
                                   Type targetType, 
                                   Object parameter,
                                   CultureInfo culture)
        {
            // No use
           throw new NotSupportedException();
        }      
    }

    /// <summary>
    /// For key entries, VKey, ScanCode and Timestamp are set. For DelayTime entries only DelayTime
    /// is set.
    /// </summary>
    public class KeyInfo
    {
        public Key VKey { get; set; }
        public int Timestamp { get; set; }
        public KeyInfoType Type { get; set; }
        public uint ScanCode { get; set; }
        public int DelayTime { get; set; }
    }
}
