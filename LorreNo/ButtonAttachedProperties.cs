using System.Windows;

namespace LorreNo
{
    /// <summary>
    /// KeyType marks a key button as a press or a release; Status is what the record button does
    /// next. The buttons' templates follow both.
    /// </summary>
    public static class ButtonAttachedProperties
    {
        public static readonly DependencyProperty KeyTypeProperty = DependencyProperty.RegisterAttached(
            "KeyType", typeof(KeyInfoType), typeof(ButtonAttachedProperties), new PropertyMetadata(KeyInfoType.KeyDown));

        public static readonly DependencyProperty StatusProperty = DependencyProperty.RegisterAttached(
            "Status", typeof(RecordButtonStatus), typeof(ButtonAttachedProperties), new PropertyMetadata(RecordButtonStatus.Record));

        public static KeyInfoType GetKeyType(DependencyObject element)
        {
            return (KeyInfoType)element.GetValue(KeyTypeProperty);
        }

        public static void SetKeyType(DependencyObject element, KeyInfoType value)
        {
            element.SetValue(KeyTypeProperty, value);
        }

        public static RecordButtonStatus GetStatus(DependencyObject element)
        {
            return (RecordButtonStatus)element.GetValue(StatusProperty);
        }

        public static void SetStatus(DependencyObject element, RecordButtonStatus value)
        {
            element.SetValue(StatusProperty, value);
        }
    }
}
