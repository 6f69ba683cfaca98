/*
 * Shows an ObservableCollection of KeyInfo entries as a row of controls. Key-down and key-up
 * entries become styled buttons, and delay entries become numeric text boxes. User actions are
 * reported through the static ContentChanged event instead of being applied to the collection
 * here. OnItemSourceChanged subscribes to the bound collection and rebuilds the display,
 * KeyDisplayPanel_CollectionChanged keeps it in step through DisplayItem, and each control's Tag
 * holds the position that the click and text handlers send back as an item index. Template parts
 * and styles sit in static fields set by OnApplyTemplate, so that method must run before any item
 * is displayed, and every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LorreNo
{
    public class KeyDisplayPanel : Control
    {
        /// <summary>
        /// Every display and handler method reads and writes this ItemsControl. Because it is
        /// static, a panel whose template is applied later replaces it for all panels.
        /// </summary>
        static ItemsControl itemsControlKeys;
        /// <summary>
        /// Public and static, so code outside the control can reach the hint label of the most
        /// recently templated panel.
        /// </summary>
        public static Label LabelHint;
        /// <summary>
        /// Styles looked up once in OnApplyTemplate and given to each button or text box that
        /// DisplayItem creates.
        /// </summary>
        static Style buttonKeyStyle;
        static Style textboxStyle;
        static ScrollViewer DG_ScrollViewer;
        /// <summary>
        /// Set by the delete handler and cleared on the next MouseEnter. The delete button sits
        /// inside a key button's template, so its bubbling Click also reaches the key button, and
        /// this flag stops that click from also being reported as KeyClicked.
        /// </summary>
        static bool isDeleteClicked = false;

        /// <summary>
        /// Property:  ItemSourceProperty
        /// </summary>
        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register("ItemSource", typeof(ObservableCollection<KeyInfo>), typeof(KeyDisplayPanel), new PropertyMetadata(OnItemSourceChanged));

        static KeyDisplayPanel()
        {
            // Points the default style key at this type, so WPF looks for a style keyed by
            // KeyDisplayPanel to supply the control template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(KeyDisplayPanel), new FrameworkPropertyMetadata(typeof(KeyDisplayPanel)));
        }
        
        public override void OnApplyTemplate()
        {
            // Add ResourceDictionary.xaml Resource Dictionary
            var dict = new ResourceDictionary
            {
                Source = new Uri(@"/LorreNo;component/Themes\ResourceDictionary.xaml", UriKind.RelativeOrAbsolute)
            };
            // The dictionary has to be merged before the FindResource calls below, because they
            // search this control's resources for the two style keys.
            this.Resources.MergedDictionaries.Add(dict);

            // The 'as' casts leave these fields null if a key resolves to something other than a
            // Style.
            buttonKeyStyle = FindResource("ButtonStyleKey") as Style;
            textboxStyle = FindResource("TextBoxStyle1") as Style;
            // Find named parts in the control template.
            itemsControlKeys = this.Template.FindName("ItemsControlKeys", this) as ItemsControl;
            // The template part lookups return null when the template lacks a part with that name.
            LabelHint = Template.FindName("LabelHint", this) as Label;
            DG_ScrollViewer = Template.FindName("DG_ScrollViewer", this) as ScrollViewer;
        }
        /// <summary>
        /// Builds one control for a KeyInfo. With the default index of -1 it appends the control at
        /// the end. With any other index it replaces the control already at that position. In both
        /// cases the control's Tag is set to its final position, which later handlers cast back to
        /// int.
        /// </summary>
        private static void DisplayItem(KeyInfo keyinfo, int index = -1)
        {
            // Only DelayTime entries get a text box. Every other type, including KeyDown and
            // KeyUp, becomes a button.
            if (keyinfo.Type == KeyInfoType.DelayTime)
            {
                // Create new TextBox
                TextBox textboxDelayTime = new TextBox()
                {
                    Style = textboxStyle,
                    FontFamily = new FontFamily("Gotham Book"),
                    Background = new SolidColorBrush(Color.FromRgb(9, 9, 9)),
                    Foreground = new SolidColorBrush(Color.FromRgb(238, 238, 238)),
                    FontSize = 18f,
                    Text = keyinfo.DelayTime.ToString(),
                    Width = 80 + 2,
                    Height = 32,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0,8+14,0,0),
                    BorderThickness = new Thickness(0),
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Right
                };
                // The preview handler rejects non-digit typing, and the TextChanged handler
                // reports the parsed value.
                textboxDelayTime.PreviewTextInput += TextBoxDelayTime_PreviewTextInput;
                textboxDelayTime.TextChanged += TextBoxDelayTime_TextChanged;
                if (index == -1)
                {
                    itemsControlKeys.Items.Add(textboxDelayTime);
                    // After an Add the new control is last, so its position is Count - 1, e.g. 4
                    // when the list now holds five items.
                    textboxDelayTime.Tag = itemsControlKeys.Items.Count - 1;
                }
                else
                {
                    // The old control is removed before insertion, so the item count stays the
                    // same and later items keep their positions and Tags.
                    itemsControlKeys.Items.RemoveAt(index);
                    itemsControlKeys.Items.Insert(index, textboxDelayTime);
                    textboxDelayTime.Tag = index;
                }
            }
            else
            {
                // Create new Button
                Button buttonKey = new Button()
                {
                    Height = 60,
                    MinWidth = 64,
                    Style = buttonKeyStyle
                };
                // The type is stored on the button so the hover and click handlers can tell
                // key-down from key-up without the KeyInfo. The button style presumably uses it as
                // well.
                buttonKey.SetValue(ButtonAttachedProperties.KeyTypeProperty, keyinfo.Type);
                // Set button content
                buttonKey.Content = keyinfo.VKey.ToString();
                // Register event handler
                buttonKey.MouseEnter += ButtonKey_MouseEnter;
                buttonKey.MouseLeave += ButtonKey_MouseLeave;
                buttonKey.Click += ButtonKey_Click;

                if (index == -1)
                {
                    itemsControlKeys.Items.Add(buttonKey);
                    buttonKey.Tag = itemsControlKeys.Items.Count - 1;
                }
                else
                {
                    itemsControlKeys.Items.RemoveAt(index);
                    buttonKey.Tag = index;
                    itemsControlKeys.Items.Insert(index, buttonKey);
                }
            }
        }

        /// <summary>
        /// Reports a click on a key button as KeyClicked, along with the indices of the key and its
        /// matching partner. It does nothing if there is no subscriber or if the click came through
        /// the delete button.
        /// </summary>
        private static void ButtonKey_Click(object sender, RoutedEventArgs e)
        {
            if (ContentChanged != null && !isDeleteClicked)
            {
                Button buttonSource = (Button)sender;
                ContentChangedEventArgs args = new ContentChangedEventArgs();
                args.Action = ContentChangedEventActions.KeyClicked;
                args.ItemIndices = new List<int>();
                int tag = (int)buttonSource.Tag;
                // The type is read from the item at the Tag position, which is the clicked button
                // as long as Tags match positions.
                KeyInfoType type = (KeyInfoType)((Button)itemsControlKeys.Items[tag]).GetValue(ButtonAttachedProperties.KeyTypeProperty);
                // A key-down searches forward for the first later button with the same text. Both
                // indices are inserted at the front, so the list ends larger index first. For
                // example, down A at 2 and up A at 5 give [2] and then [5, 2].
                if (type == KeyInfoType.KeyDown)
                {
                    args.ItemIndices.Insert(0, tag);
                    for (int i = tag + 1; i < itemsControlKeys.Items.Count; i++)
                    {
                        var btn = itemsControlKeys.Items[i] as Button;
                        // Delay text boxes fail the 'as Button' cast and are skipped. Only the
                        // nearest match counts because of the break.
                        if (btn != null && btn.Content.ToString().Equals(((Button)itemsControlKeys.Items[tag]).Content))
                        {
                            args.ItemIndices.Insert(0, i);
                            break;
                        }
                    }
                }
                else if (type == KeyInfoType.KeyUp)
                {
                    // A key-up searches backward for the nearest earlier button with the same
                    // text. Add keeps the same order as the key-down case: clicking up A at 5
                    // gives [5, 2]. With no match the list holds only the clicked index.
                    args.ItemIndices.Add(tag);
                    for (int i = tag - 1; i >= 0; i--)
                    {
                        var btn = itemsControlKeys.Items[i] as Button;
                        if (btn != null && btn.Content.ToString().Equals(((Button)itemsControlKeys.Items[tag]).Content))
                        {
                            args.ItemIndices.Add(i);
                            break;
                        }
                    }
                }

                // Any type other than KeyDown or KeyUp still raises the event, with an empty index
                // list.
                ContentChanged(sender, args);
            }
        }
        /// <summary>
        /// Turns an edit of a delay text box into a ModifyDelayTime event carrying the box's Tag
        /// position and the parsed value.
        /// </summary>
        private static void TextBoxDelayTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(ContentChanged != null)
            {
                int value;
                // Text that does not parse, such as an empty box or a number too big for int,
                // raises no event.
                if(int.TryParse(((TextBox)e.Source).Text, out value))
                {
                    // A zero is replaced with "1". That change raises TextChanged again, so the
                    // value 1 is reported on the second pass.
                    if (value == 0)
                        ((TextBox)e.Source).Text = "1";
                    else
                    {
                        ContentChangedEventArgs args = new ContentChangedEventArgs();
                        args.Action = ContentChangedEventActions.ModifyDelayTime;
                        args.ItemIndices = new List<int>();
                        args.ItemIndices.Add((int)((TextBox)sender).Tag);
                        args.DelayTime = value;
                        ContentChanged(sender, args);
                    }
                }    
            }
        }
        /// <summary>
        /// Undoes the hover look from MouseEnter. It restores dark text, the normal arrow image and
        /// a hidden delete button on the button itself and on its nearest partner with the same
        /// text.
        /// </summary>
        private static void ButtonKey_MouseLeave(object sender, MouseEventArgs e)
        {
            Button buttonSource = (Button)sender;
            // IndexOf returns the button's current position, so the partner search does not rely
            // on the Tag.
            int indexSource = itemsControlKeys.Items.IndexOf(buttonSource);
            KeyInfoType type = (KeyInfoType)buttonSource.GetValue(ButtonAttachedProperties.KeyTypeProperty);
            ((Label)buttonSource.Template.FindName("LabelContentPresenter", buttonSource)).Foreground = new SolidColorBrush(Color.FromRgb(25, 25, 25));
            // A key-up looks backward for its key-down partner, and every other type looks
            // forward, the same direction rules ButtonKey_Click uses.
            if (type == KeyInfoType.KeyUp)
            {
                ((Image)buttonSource.Template.FindName("ImageArrowUp", buttonSource)).Source = new BitmapImage(new Uri("pack://application:,,,/LorreNo;component/images/up-arrow.png", UriKind.Absolute));
                for (int i = indexSource - 1; i >= 0; i--)
                {
                    var buttonTemp = itemsControlKeys.Items[i] as Button;
                    if (buttonTemp != null && buttonTemp.Content.ToString().Equals(buttonSource.Content))
                    {
                        ((Button)buttonTemp.Template.FindName("ImageDelete", buttonTemp)).Visibility = Visibility.Hidden;
                        ((Image)buttonTemp.Template.FindName("ImageArrowUp", buttonTemp)).Source = new BitmapImage(new Uri("pack://application:,,,/LorreNo;component/images/up-arrow.png", UriKind.Absolute));
                        ((Label)buttonTemp.Template.FindName("LabelContentPresenter", buttonTemp)).Foreground = new SolidColorBrush(Color.FromRgb(25, 25, 25));
                        break;
                    }
                }
            }
            else
            {
                ((Image)buttonSource.Template.FindName("ImageArrowDown", buttonSource)).Source = new BitmapImage(new Uri("pack://application:,,,/LorreNo;component/images/down-arrow.png", UriKind.Absolute));
                for (int i = indexSource + 1; i < itemsControlKeys.Items.Count; i++)
                {
                    var buttonTemp = itemsControlKeys.Items[i] as Button;
                    if (buttonTemp != null && buttonTemp.Content.ToString().Equals(buttonSource.Content))
                    {
                        ((Button)buttonTemp.Template.FindName("ImageDelete", buttonTemp)).Visibility = Visibility.Hidden;
                        ((Image)buttonTemp.Template.FindName("ImageArrowDown", buttonTemp)).Source = new BitmapImage(new Uri("pack://application:,,,/LorreNo;component/images/down-arrow.png", UriKind.Absolute));
                        ((Label)buttonTemp.Template.FindName("LabelContentPresenter", buttonTemp)).Foreground = new SolidColorBrush(Color.FromRgb(25, 25, 25));
                        break;
                    }
                }
            }
            // Set ImageDelete Visibility
            ((Button)buttonSource.Template.FindName("ImageDelete", buttonSource)).Visibility = Visibility.Hidden;
            buttonSource.Foreground = new SolidColorBrush(Color.FromRgb(25, 25, 25));
        }
        /// <summary>
        /// Highlights the hovered button and its nearest same-text partner. Both get light text and
        /// a visible delete button, the partner also gets the hover arrow image, and the source
        /// keeps the normal arrow.
        /// </summary>
        private static void ButtonKey_MouseEnter(object sender, MouseEventArgs e)
        {
            Button buttonSource = (Button)sender;
            int indexSource = itemsControlKeys.Items.IndexOf(buttonSource);
            KeyInfoType type = (KeyInfoType)buttonSource.GetValue(ButtonAttachedProperties.KeyTypeProperty);
            ((Label)buttonSource.Template.FindName("LabelContentPresenter", buttonSource)).Foreground = new SolidColorBrush(Color.FromRgb(238, 238, 238));
            // The BorderBottom Tag marks that the delete handler is already attached. Each later
            // MouseEnter skips this block, so a click never reaches the handler more than once.
            if(((Border)buttonSource.Template.FindName("BorderBottom", buttonSource)).Tag == null)
            {
                // Register event handler
                ((Button)buttonSource.Template.FindName("ImageDelete", buttonSource)).Click += KeyDisplayPanel_Delete_Click;
                ((Border)buttonSource.Template.FindName("BorderBottom", buttonSource)).Tag = true;
            }
            if (type == KeyInfoType.KeyUp)
            {
                ((Image)buttonSource.Template.FindName("ImageArrowUp", buttonSource)).Source = new BitmapImage(new Uri("pack://application:,,,/LorreNo;component/images/up-arrow.png", UriKind.Absolute));
                for (int i = indexSource - 1; i >= 0; i--)
                {
                    var buttonTemp = itemsControlKeys.Items[i] as Button;
                    if (buttonTemp != null && buttonTemp.Content.ToString().Equals(buttonSource.Content))
                    {
                        ((Button)buttonTemp.Template.FindName("ImageDelete", buttonTemp)).Visibility = Visibility.Visible;
                        ((Image)buttonTemp.Template.FindName("ImageArrowUp", buttonTemp)).Source = new BitmapImage(new Uri("pack://application:,,,/LorreNo;component/images/up-arrow-hover.png", UriKind.Absolute));
                        ((Label)buttonTemp.Template.FindName("LabelContentPresenter", buttonTemp)).Foreground = new SolidColorBrush(Color.FromRgb(238, 238, 238));
                        break;
                    }
                }
            }
            else
            {
                ((Image)buttonSource.Template.FindName("ImageArrowDown", buttonSource)).Source = new BitmapImage(new Uri("pack://application:,,,/LorreNo;component/images/down-arrow.png", UriKind.Absolute));
                for (int i = indexSource + 1; i < itemsControlKeys.Items.Count; i++)
                {
                    var buttonTemp = itemsControlKeys.Items[i] as Button;
                    if (buttonTemp != null && buttonTemp.Content.ToString().Equals(buttonSource.Content))
                    {
                        ((Button)buttonTemp.Template.FindName("ImageDelete", buttonTemp)).Visibility = Visibility.Visible;
                        ((Image)buttonTemp.Template.FindName("ImageArrowDown", buttonTemp)).Source = new BitmapImage(new Uri("pack://application:,,,/LorreNo;component/images/down-arrow-hover.png", UriKind.Absolute));
                        ((Label)buttonTemp.Template.FindName("LabelContentPresenter", buttonTemp)).Foreground = new SolidColorBrush(Color.FromRgb(238, 238, 238));
                        break;
                    }
                }
            }
            // Set ImageDelete Visibility
            ((Button)buttonSource.Template.FindName("ImageDelete", buttonSource)).Visibility = Visibility.Visible;
            buttonSource.Foreground = new SolidColorBrush(Color.FromRgb(238, 238, 238));
            // Hovering again re-enables click reports after a delete has suppressed them.
            isDeleteClicked = false;
        }

        /// <summary>
        /// Raises DeleteKey with the same index pair that ButtonKey_Click would build: larger index
        /// first, with the partner included when one is found. The collection owner does the
        /// removal.
        /// </summary>
        private static void KeyDisplayPanel_Delete_Click(object sender, RoutedEventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChangedEventArgs args = new ContentChangedEventArgs();
                args.Action = ContentChangedEventActions.DeleteKey;
                args.ItemIndices = new List<int>();
                // The index comes from the Tag of the sender, which is the delete button inside
                // the key button's template, not the key button itself.
                int tag = (int)((Button)sender).Tag;
                KeyInfoType type = (KeyInfoType)((Button)itemsControlKeys.Items[tag]).GetValue(ButtonAttachedProperties.KeyTypeProperty);
                if (type == KeyInfoType.KeyDown)
                {
                    args.ItemIndices.Insert(0, tag);
                    for (int i = tag + 1; i < itemsControlKeys.Items.Count; i++)
                    {
                        var btn = itemsControlKeys.Items[i] as Button;
                        if (btn != null && btn.Content.ToString().Equals(((Button)itemsControlKeys.Items[tag]).Content))
                        {
                            args.ItemIndices.Insert(0, i);
                            break;
                        }
                    }
                }
                else if (type == KeyInfoType.KeyUp)
                {
                    args.ItemIndices.Add(tag);
                    for (int i = tag - 1; i >= 0; i--)
                    {
                        var btn = itemsControlKeys.Items[i] as Button;
                        if (btn != null && btn.Content.ToString().Equals(((Button)itemsControlKeys.Items[tag]).Content))
                        {
                            args.ItemIndices.Add(i);
                            break;
                        }
                    }
                }

                ContentChanged(sender, args);
                // The flag is set after the event is raised, and only when a subscriber exists.
                // The key button's bubbling Click that follows then sees it set.
                isDeleteClicked = true;
            }
        }

        /// <summary>
        /// limit DelayTime is a number
        /// </summary>  
        static void TextBoxDelayTime_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of non-digit characters, so marking the input as handled
            // blocks any typed text that is not all digits.
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one. Without
        /// the unsubscribe, changes to a replaced collection would still change the display.
        /// </summary>
        static void OnItemSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = (ObservableCollection<KeyInfo>)e.OldValue;
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= KeyDisplayPanel_CollectionChanged;

            }
            var newValue = (ObservableCollection<KeyInfo>)e.NewValue;
            if (newValue != null)
            {
                newValue.CollectionChanged += KeyDisplayPanel_CollectionChanged;
            }
            // Rebuilds the display from scratch in collection order, keeping each item's position
            // equal to its collection index. No collection leaves the display empty.
            itemsControlKeys.Items.Clear();
            // This runs through itemsControlKeys, so it requires OnApplyTemplate to have run
            // already.
            foreach (KeyInfo key in newValue ?? new ObservableCollection<KeyInfo>())
            {
                DisplayItem(key);
            }
        }
        
        private static void KeyDisplayPanel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add appends only the first new item, at the end of the display, whatever its index
            // in the collection.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                DisplayItem((KeyInfo)e.NewItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Replace reuses the old position so the new control takes the place and Tag of
                // the one it replaces.
                DisplayItem((KeyInfo)e.NewItems[0], e.OldStartingIndex);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Removal uses the collection index directly, relying on display and collection
                // positions matching. The items after it move down one, so their Tags follow.
                itemsControlKeys.Items.RemoveAt(e.OldStartingIndex);
                for (int i = e.OldStartingIndex; i < itemsControlKeys.Items.Count; i++)
                {
                    ((FrameworkElement)itemsControlKeys.Items[i]).Tag = i;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // After Reset the display is only cleared. Items still in the collection are shown
                // again only when the collection is replaced or items are added.
                itemsControlKeys.Items.Clear();
            }
        }

        /// <summary>
        /// Collection of KeyInfo objects stored in this KeyDisplayPanel
        /// </summary>
        public ObservableCollection<KeyInfo> ItemSource
        {
            get { return (ObservableCollection<KeyInfo>)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }

        // Content change event handling
        public delegate void DelegateContentChanged(object sender, ContentChangedEventArgs e);
        /// <summary>
        /// Static, so every subscriber receives events from every panel, and the sender is the
        /// control that was used rather than the panel.
        /// </summary>
        public static event DelegateContentChanged ContentChanged;
    }
}
