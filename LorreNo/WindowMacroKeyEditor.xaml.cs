/*
 * Dialog that records a keyboard macro and lets the user trim, reassign and re-time it before
 * saving. It edits a copy of the caller's item and keeps two lists: UserInputKeys, the raw
 * recording with its real delays, and Keys, the list shown and saved for the chosen delay option.
 * While recording, a low-level listener feeds KeyDown and KeyUp handlers; from the second key of a
 * session on, each handler adds a delay entry before the key. Radio buttons rebuild Keys from
 * UserInputKeys, and Save raises Saved with another copy once the name passes its checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorreNo
{
    public partial class WindowMacroKeyEditor : Window, INotifyPropertyChanged
    {
        #region member data

        /// <summary>
        /// Working copy that the dialog edits and binds to. It is created from dataSource on
        /// Loaded.
        /// </summary>
        private CbxItemSrc      macroProfile;
        /// <summary>
        /// The caller's item, or null when a new macro is being created. Save compares its name
        /// with the edited one to report a rename.
        /// </summary>
        private CbxItemSrc      dataSource;

        /// <summary>
        /// False at the start of each recording session, so the first key of a session gets no
        /// delay in front of it.
        /// </summary>
        private bool                                    isCalculateDelay; 
        /// <summary>
        /// The state the Record button shows. It starts at Record, becomes Stop while the listener
        /// runs, and becomes Resume after a pause.
        /// </summary>
        private RecordButtonStatus                      recordStatus        = RecordButtonStatus.Record;

        /// <summary>
        /// Each path that creates a listener first disposes any earlier one, so only one hook
        /// delivers keys at a time.
        /// </summary>
        private CruiserUtility.KeyboardListener                     keyboardListener;
        private MacroKeyEditorMode                      mode;
        System.Windows.Media.BrushConverter conv = new System.Windows.Media.BrushConverter();

        #region Layout Factor
        double currentDPI;
        double wpfDPI;
        double scaleFactor;
        #endregion

        #region Modify process
        /// <summary>
        /// True from a KeyClicked event until the next key press or Record click. While it is set,
        /// KeyboardHook_KeyDown replaces keys instead of recording them.
        /// </summary>
        private bool isModifyKey;
        /// <summary>
        /// Indices into Keys, not UserInputKeys. UserInputIndex maps them across when No delay is
        /// selected.
        /// </summary>
        private List<int> modifyKeyIndices;
        #endregion

        /// <summary>
        /// Existing macro names. The name box and Save compare against them without regard to case.
        /// </summary>
        private List<string> lMacronames;
        #endregion

        #region constructors

        public WindowMacroKeyEditor(CbxItemSrc dataSource, List<string> CurMacroNames)
        {
            // The localized dictionary is merged before InitializeComponent, so the XAML and the
            // later Resources["Lang…"] lookups can find their strings.
            this.Resources.MergedDictionaries.Add(CruiserLocalization.CruiserLocalization.Loadlanguage("LorreNo"));
            InitializeComponent();
            
            // The window is its own DataContext, so the XAML binds through MacroProfile and
            // refreshes when that property is replaced.
            this.DataContext                = this;

            ButtonRecord.Click              += ButtonRecord_Click;
            ButtonSave.Click                += ButtonSave_Click;
            ButtonCancel.Click              += ButtonCancel_Click;

            // Only stored here; the working copy is made in the Loaded handler.
            this.dataSource                 = dataSource;

            ButtonClear.Click               += ButtonClear_Click;
            
            Loaded                          += WindowMacroKeyEditor_Loaded;
            RadioButtonFixedDelay.Checked += RadioButton_Checked;
            RadioButtonRecordedDelay.Checked += RadioButton_Checked;
            RadioButtonNoDelay.Checked += RadioButton_Checked;

            txtProfile.TextChanged += txtProfile_Changed;

            KeyDisplayPanel.ContentChanged += KeyDisplayPanel_ContentChanged;

            TextBoxDelayTime.PreviewTextInput += TextBoxDelayTime_PreviewTextInput;
            TextBoxDelayTime.TextChanged += TextBoxDelayTime_TextChanged;

            ButtonInfoKeySequence.Click += ButtonInfoKeySequence_Click;
            ButtonCloseInfoKeySequence.Click += ButtonCloseInfoKeySequence_Click;
            ButtonInfoDelayOptions.Click += ButtonInfoDelayOptions_Click;
            ButtonCloseInfoDelayOptions.Click += ButtonCloseInfoDelayOptions_Click;

            this.lMacronames = CurMacroNames;
        }

        #endregion
        #region
        private void ButtonCloseInfoDelayOptions_Click(object sender, RoutedEventArgs e)
        {
            this.PopupInfoDelayOptions.IsOpen = false;
        }

        private void ButtonInfoDelayOptions_Click(object sender, RoutedEventArgs e)
        {
            this.PopupInfoDelayOptions.IsOpen = true;
        }

        private void ButtonCloseInfoKeySequence_Click(object sender, RoutedEventArgs e)
        {
            this.PopupInfoKeySequence.IsOpen = false;
        }

        private void ButtonInfoKeySequence_Click(object sender, RoutedEventArgs e)
        {
            this.PopupInfoKeySequence.IsOpen = true;
        }

        /// <summary>
        /// Rejects any typed text that holds a non-digit, so only digits reach the box. Pasted text
        /// is not covered by this check, which is why TextChanged also parses the value.
        /// </summary>
        private void TextBoxDelayTime_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex newRegex = new Regex("[^0-9]+");
            e.Handled = newRegex.IsMatch(e.Text);
        }

        /// <summary>
        /// Text that does not parse, such as an empty box, is ignored and the last delay stays in
        /// force. A zero is rewritten to "1", which raises TextChanged again with 1. With Fixed
        /// delay selected, each delay entry in Keys is replaced by a new entry with the typed
        /// value; UserInputKeys keeps its own entries.
        /// </summary>
        private void TextBoxDelayTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            int delayTime;
            if (int.TryParse(((TextBox)e.Source).Text, out delayTime) == false) {
                return;
            }

            if (delayTime == 0) {
                TextBoxDelayTime.Text = "1";
                return;
            }

            if (RadioButtonFixedDelay.IsChecked == true) {
                for (int i = 0; i < MacroProfile.Keys.Count;++i) {
                    if (MacroProfile.Keys[i].Type == KeyInfoType.DelayTime) {
                        KeyInfo newKeyInfo  = new KeyInfo();
                        newKeyInfo.DelayTime= delayTime;
                        newKeyInfo.Type     = KeyInfoType.DelayTime;
                        MacroProfile.Keys[i]= newKeyInfo;
                    }
                }
                MacroProfile.FixedDelay     = delayTime;
            }
        }

        void KeyDisplayPanel_ContentChanged(object sender, ContentChangedEventArgs e)
        {
            // The panel edits one delay at a time, so only the first selected index is used.
            if (e.Action == ContentChangedEventActions.ModifyDelayTime) {
                MacroProfile.Keys[e.ItemIndices[0]].DelayTime   = e.DelayTime;
                return;
            }

            if (e.Action == ContentChangedEventActions.KeyClicked) {
                KeyDisplayPanel.LabelHint.Content               = this.Resources["LangMacroKeyMessage5"].ToString();
                KeyDisplayPanel.LabelHint.Foreground            = new SolidColorBrush(Color.FromRgb(0xfd, 0x92, 0x2c));
                isModifyKey                                     = true;
                modifyKeyIndices                                = e.ItemIndices;

                // The earlier listener is disposed first so that only one hook delivers keys. A
                // recording it ends is paused, so Resume starts it again.
                if (this.recordStatus == RecordButtonStatus.Stop)
                {
                    this.recordStatus           = RecordButtonStatus.Resume;
                    ButtonRecord.SetValue(ButtonAttachedProperties.StatusProperty, this.recordStatus);
                }
                if (keyboardListener != null)
                {
                    keyboardListener.Dispose();
                    keyboardListener            = null;
                }
                keyboardListener                = new CruiserUtility.KeyboardListener();
                keyboardListener.KeyDown        += KeyboardHook_KeyDown;

                return;
            }

            // Deletion works on copies of both lists and applies the same indices to each, so they
            // must be index-aligned. With No delay, Keys lacks the delays, so the first copy is
            // taken from UserInputKeys and its delays are stripped again at the end.
            if (e.Action == ContentChangedEventActions.DeleteKey) {
                // Slot 0 becomes the new Keys and slot 1 the new UserInputKeys. Both are edited
                // with the same indices so they stay in step.
                List<KeyInfo>[] macroKeyUndoableComponents = new List<KeyInfo>[2];
                macroKeyUndoableComponents[0]
                                                =  new List<KeyInfo>((RadioButtonNoDelay.IsChecked == true ? MacroProfile.UserInputKeys : MacroProfile.Keys).Clone() as KeyCollection);
                macroKeyUndoableComponents[1]
                                                = new List<KeyInfo>(MacroProfile.UserInputKeys.Clone() as KeyCollection);

                for (int i = 0; i < e.ItemIndices.Count; i++)
                {
                    // Maps the panel's index, which refers to Keys, to the matching position in
                    // the aligned lists.
                    int index = this.UserInputIndex(e.ItemIndices[i]);
                    macroKeyUndoableComponents[0].RemoveAt(index);
                    macroKeyUndoableComponents[1].RemoveAt(index);
                }

                List<int>                           removedIndices;
                removedIndices                      = new List<int>();
                // Removing keys can leave delays side by side; each is added into the next, so
                // the last of a run holds their sum. Example: [A down, 50, 30, B down] becomes
                // [A down, 80, B down].
                for (var idx = 0; idx < macroKeyUndoableComponents[0].Count - 1; idx++)
                {
                    if (macroKeyUndoableComponents[0][idx].Type == KeyInfoType.DelayTime
                        && macroKeyUndoableComponents[0][idx + 1].Type == KeyInfoType.DelayTime)
                    {
                        macroKeyUndoableComponents[0][idx + 1].DelayTime
                            += macroKeyUndoableComponents[0][idx].DelayTime;
                        macroKeyUndoableComponents[1][idx + 1].DelayTime
                            += macroKeyUndoableComponents[1][idx].DelayTime;
                        // Inserting at the front keeps the indices in descending order, so
                        // removing them in turn does not shift indices still to be removed.
                        // Example: [A, 50, 30, 20, B] records 1 and then 2, giving [2, 1] and the
                        // result [A, 100, B].
                        removedIndices.Insert(0, idx);
                    }
                }

                for (var removedCnt = 0; removedCnt < removedIndices.Count; removedCnt++)
                {
                    macroKeyUndoableComponents[0].RemoveAt(removedIndices[removedCnt]);
                    macroKeyUndoableComponents[1].RemoveAt(removedIndices[removedCnt]);
                }
                // A delay left at either end has no key on one side of it, so one such entry is
                // dropped from the end and one from the front.
                if (macroKeyUndoableComponents[0].Count > 0 && macroKeyUndoableComponents[0][macroKeyUndoableComponents[0].Count - 1].Type == KeyInfoType.DelayTime)
                {
                    macroKeyUndoableComponents[0].RemoveAt(macroKeyUndoableComponents[0].Count - 1);
                    macroKeyUndoableComponents[1].RemoveAt(macroKeyUndoableComponents[1].Count - 1);
                }
                if (macroKeyUndoableComponents[0].Count > 0 && macroKeyUndoableComponents[0][0].Type == KeyInfoType.DelayTime)
                {
                    macroKeyUndoableComponents[0].RemoveAt(0);
                    macroKeyUndoableComponents[1].RemoveAt(0);
                }

                // Slot 0 was taken from UserInputKeys in this mode, so its delays are removed
                // again before it becomes Keys.
                if (RadioButtonNoDelay.IsChecked == true)
                {
                    macroKeyUndoableComponents[0].RemoveAll(x => x.Type == KeyInfoType.DelayTime);
                }
                // New collections are assigned rather than edited in place, so the Keys setter
                // raises PropertyChanged for the panel.
                MacroProfile.Keys               = new KeyCollection(macroKeyUndoableComponents[0]);
                MacroProfile.UserInputKeys      = new KeyCollection(macroKeyUndoableComponents[1]);
            }
        }

        /// <summary>
        /// The UserInputKeys index of the entry at keysIndex in Keys. With No delay, Keys holds
        /// the keys of UserInputKeys without its delays; otherwise the two are index-aligned.
        /// </summary>
        private int UserInputIndex(int keysIndex)
        {
            // Fixed and Recorded delay build Keys entry for entry from UserInputKeys, so the index
            // maps to itself.
            if (RadioButtonNoDelay.IsChecked != true)
            {
                return keysIndex;
            }
            int index = -1;
            // Steps past delay entries to the keysIndex-th non-delay entry. Example: UserInputKeys
            // [A down, 40, A up, 60, B down] with keysIndex 2 stops at 0, then 2, then 4, and
            // returns 4.
            for (int keys = 0; keys <= keysIndex; keys++)
            {
                do
                {
                    index++;
                } while (MacroProfile.UserInputKeys[index].Type == KeyInfoType.DelayTime);
            }
            return index;
        }

        /// <summary>
        /// Each option rebuilds Keys from UserInputKeys and records the choice in DelayOption.
        /// Recorded delay uses a clone of the raw list.
        /// </summary>
        void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rdBtn               = (RadioButton)sender;

            if (rdBtn.IsChecked == true && rdBtn.Name == "RadioButtonRecordedDelay")
            {
                MacroProfile.Keys           = (KeyCollection)MacroProfile.UserInputKeys.Clone();
                MacroProfile.DelayOption    = DelayOptions.RecordedDelay;
                return;
            }

            if (rdBtn.IsChecked  == true &&  rdBtn.Name  == "RadioButtonFixedDelay" )
            {
                int                         delayTime;
                // If the delay box does not parse, Keys is left as it was and only DelayOption
                // changes.
                if (int.TryParse(TextBoxDelayTime.Text, out delayTime) == true)
                {
                    KeyInfo                 newKeyInfo  = new KeyInfo();
                    newKeyInfo.DelayTime    = delayTime;
                    newKeyInfo.Type         = KeyInfoType.DelayTime;

                    List<KeyInfo>           keyBuffer;
                    keyBuffer               = new List<KeyInfo>(MacroProfile.UserInputKeys);
                    for (int i = 0; i < keyBuffer.Count; i++)
                    {
                        if (keyBuffer[i].Type == KeyInfoType.DelayTime)
                        {
                            // All delay slots share this one KeyInfo instance. The copy of
                            // UserInputKeys is changed, not UserInputKeys itself.
                            keyBuffer[i]    = newKeyInfo;
                        }
                    }

                    MacroProfile.Keys       = new KeyCollection(keyBuffer);
                }

                MacroProfile.DelayOption    = DelayOptions.FixedDelay;
                return;
            } 
            if (rdBtn.IsChecked == true && rdBtn.Name == "RadioButtonNoDelay")
            {
                List<KeyInfo>               keyBuffer;
                keyBuffer                   = new List<KeyInfo>(MacroProfile.UserInputKeys.Clone() as KeyCollection);
                keyBuffer.RemoveAll(x => x.Type   == KeyInfoType.DelayTime);
                MacroProfile.Keys           = new KeyCollection(keyBuffer);
                MacroProfile.DelayOption    = DelayOptions.NoDelay;
            }
        }

        /// <summary>
        /// Gives live feedback while the name is typed. An empty name shows the blank warning, and
        /// a case-insensitive match with an existing name shows the duplicate warning. The Save
        /// handler repeats these checks on MacroProfile.StrMacroName.
        /// </summary>
        void txtProfile_Changed(object sender, TextChangedEventArgs args)
        {
            bool IsExist = false;
            if(this.txtProfile.Text == "")
            {
                this.lblSameNameWarning.Visibility = Visibility.Visible;
                this.lblSameNameWarning.Content = this.Resources["LangMacroKeyCouldNotBeBlank"].ToString();
                return;
            }
            foreach (string sMacroname in lMacronames)
            {
                if (sMacroname.ToLower() == this.txtProfile.Text.ToLower())
                {
                    IsExist = true;
                    break;
                }
            }
            if(IsExist == true)
            {
                this.lblSameNameWarning.Visibility = Visibility.Visible;
                this.lblSameNameWarning.Content = this.Resources["LangMacroKeySameMacroName"].ToString() + "  \""+ this.txtProfile.Text+"\"";
            }
            else
            {
                this.lblSameNameWarning.Visibility = Visibility.Hidden;
            }
        
        }

        /// <summary>
        /// A non-null dataSource means editing an existing macro. The dialog works on a copy, so
        /// the caller's item stays untouched until Saved hands back a copy.
        /// </summary>
        void WindowMacroKeyEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Editing mode works on a copy of the caller's item. Creating mode starts from an
            // empty item with empty key lists.
            if (this.dataSource != null)
            {
                this.MacroProfile           = dataSource.Copy();

                this.mode                   = MacroKeyEditorMode.MODIFY;
                 
            }
            else
            {
                this.MacroProfile           = new CbxItemSrc();

                this.mode                   = MacroKeyEditorMode.CREATE;
            }

            // The stored option's button is checked, which rebuilds Keys for that option.
            RadioButtonFixedDelay.IsChecked     = this.MacroProfile.DelayOption == DelayOptions.FixedDelay;
            RadioButtonNoDelay.IsChecked        = this.MacroProfile.DelayOption == DelayOptions.NoDelay;

            double dpi  = NativeCodeLibrary.NativeCodeLib1.GetSystemDPI();

            //// Change current window's size
            System.Windows.Interop.HwndSource window    = System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            System.Drawing.Rectangle sb     = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

            // TransformFromDevice.M11 is the device-to-WPF scale, so 96 times it gives a DPI
            // figure. At 144 DPI, M11 is 96/144 and the result is 64.
            wpfDPI                          = 96.0 * window.CompositionTarget.TransformFromDevice.M11;
                                                                                               
            currentDPI                      = dpi;

            int physicalScreenResW          = NativeCodeLibrary.NativeCodeLib1.GetPhysicalScreenResolutionWidth();
            int physicalScreenResH          = NativeCodeLibrary.NativeCodeLib1.GetPhysicalScreenResolutionHeight();

            // Ratio of the primary screen width reported to this process to the physical width.
            // Example: 1536 reported over 1920 physical gives 0.8, so an 800-wide window becomes
            // 640.
            scaleFactor                     = (double)sb.Width / physicalScreenResW;

            this.Width                      = this.Width * scaleFactor;
            this.Height                     = this.Height * scaleFactor;
                     
            this.currentDPI = dpi;
            // The window size was scaled above. The content gets the same factor as a layout
            // transform so it fits the new size.
            UpdateLayoutTransform(scaleFactor);

            NativeCodeLibrary.NativeCodeLib1.SetWindowPositionToCenter(window.Handle);
            // The neutral hint, restored whenever replace mode ends.
            KeyDisplayPanel.LabelHint.Content               = this.Resources["LangMacroKeyMessage4"].ToString();
            KeyDisplayPanel.LabelHint.Foreground            = new SolidColorBrush(Color.FromRgb(0x75, 0x75, 0x75));
        }

        private void UpdateLayoutTransform(double scaleFactor)
        {
            // The first visual child is the window's root element, so the transform scales all of
            // its content.
            Visual wd = (Visual)GetVisualChild(0);

            // This reads the field, which holds the same value as the parameter at the only shown
            // call. A factor of exactly 1 clears any earlier transform instead of applying an
            // identity scale.
            if (this.scaleFactor != 1)
            {
                ScaleTransform scale = new ScaleTransform(scaleFactor, scaleFactor);
                wd.SetValue(Window.LayoutTransformProperty, scale);
            } else
            {
                wd.SetValue(Window.LayoutTransformProperty, null);
            }
        }

        #region event delegates

        /// <summary>
        /// The bool is true when the saved item has a new name: always for a new macro, and for an
        /// edited one only when its name differs from dataSource's.
        /// </summary>
        public delegate void ButtonSaveClicked(object         sender, 
                                               MacroKeySavedEventArgs    e, bool bEditModeNameChange);

        public event ButtonSaveClicked Saved;

        public delegate void ButtonCancelClicked(object sender);

        #endregion
        #region event handlers

        /// <summary>
        /// The hook is disposed before closing. The panel handler is detached so later panel events
        /// do not reach this window.
        /// </summary>
        void ButtonCancel_Click(Object sender, RoutedEventArgs e)
        {
            if (this.keyboardListener != null)
            {
                keyboardListener.Dispose();
                keyboardListener            = null;
            }

            if (Cancel != null) {
                Cancel(this);
            }
            KeyDisplayPanel.ContentChanged -= KeyDisplayPanel_ContentChanged;
            Close();
        }

        public event ButtonCancelClicked Cancel;

        /// <summary>
        /// Both lists are cleared in place, so the collections keep their identity and no
        /// PropertyChanged is raised for Keys.
        /// </summary>
        void ButtonClear_Click(Object sender, RoutedEventArgs e)
        {
            this.MacroProfile.Keys.Clear();
            this.MacroProfile.UserInputKeys.Clear();
        }

        void ButtonSave_Click(Object sender, RoutedEventArgs e)
        {
            bool bIsExistMacroName = false;
            // Without a Saved subscriber the click does nothing: no checks run and the window
            // stays open.
            if (this.Saved != null)
            {
                // The hook stops whenever saving is attempted, even if the name check then keeps
                // the dialog open.
                if (this.keyboardListener != null)
                {
                    keyboardListener.Dispose();
                    keyboardListener            = null;
                }

                // An empty or null name blocks saving and shows the blank-name warning.
                if (this.MacroProfile.StrMacroName == "" || this.MacroProfile.StrMacroName == null)
                {
                    this.lblSameNameWarning.Visibility = Visibility.Visible;
                    this.lblSameNameWarning.Content = this.Resources["LangMacroKeyCouldNotBeBlank"].ToString();
                }
                else
                {
                    // Case-insensitive, so "Macro1" and "macro1" count as the same name.
                    foreach (string sMacroname in lMacronames)
                    {
                        if (sMacroname.ToLower() == this.MacroProfile.StrMacroName.ToLower())
                        {
                            bIsExistMacroName = true;
                            break;
                        }
                    }

                    if (this.mode == MacroKeyEditorMode.CREATE)
                    {
                        if (bIsExistMacroName == false)
                        {
                            MacroKeySavedEventArgs    e1   = new MacroKeySavedEventArgs();
                            e1.mode                        = this.mode;
                            // The subscriber gets its own copy, detached from the dialog's working
                            // item.
                            e1.item                        = MacroProfile.Copy();
                            this.Saved(this, e1, true);

                            if (this.keyboardListener != null)
                            {
                                keyboardListener.Dispose();
                                keyboardListener            = null;
                            }
                            KeyDisplayPanel.ContentChanged  -= KeyDisplayPanel_ContentChanged;
                            Close();
                        }
                        else
                        {
                            if (bIsExistMacroName == true)
                            {
                                this.lblSameNameWarning.Visibility = Visibility.Visible;
                                this.lblSameNameWarning.Content = this.Resources["LangMacroKeySameMacroName"].ToString() + "  \"" + this.macroProfile.StrMacroName + "\"";
                            }
                        }
                    }
                    else if (this.mode == MacroKeyEditorMode.MODIFY)
                    {

                        if (bIsExistMacroName == true)
                        {
                            this.lblSameNameWarning.Visibility      = Visibility.Visible;
                            this.lblSameNameWarning.Content         = this.Resources["LangMacroKeySameMacroName"].ToString() + "  \"" + this.macroProfile.StrMacroName + "\"";
                        }
                        else
                        { 
                            MacroKeySavedEventArgs    e1   = new MacroKeySavedEventArgs();
                            e1.mode                        = this.mode;
                            e1.item                        = MacroProfile.Copy();
                            // The name comparison here is case-sensitive, unlike the duplicate
                            // check above.
                            if (this.macroProfile.StrMacroName == this.dataSource.StrMacroName)
                            {
                                this.Saved(this, e1, false);
                            }
                            else
                            {
                                this.Saved(this, e1, true);
                            }
                            KeyDisplayPanel.ContentChanged  -= KeyDisplayPanel_ContentChanged;
                            Close();

                        }
                        
                        

                        
                    }

                }
            }
        }

        /// <summary>
        /// Appends a KeyUp entry. From the second key of a session on, a delay entry goes first. No
        /// delay puts the measured gap only in UserInputKeys, keeping Keys free of delays. Fixed
        /// delay puts the box value, or FixedDelay as a fallback, in both lists. Recorded delay
        /// puts the measured gap in both lists.
        /// </summary>
        private void KeyboardListener_KeyUp(object sender, CruiserUtility.RawKeyEventArgs args)
        {

            if (this.MacroProfile.UserInputKeys.Count > 0 && this.isCalculateDelay == true)
            {
                if (RadioButtonNoDelay.IsChecked       == true)
                {
                    this.MacroProfile.UserInputKeys.Add(new KeyInfo()
                                                        {
                                                            Type        = KeyInfoType.DelayTime,
                                                            DelayTime   = args.Timestamp - this.MacroProfile.UserInputKeys[this.MacroProfile.UserInputKeys.Count - 1].Timestamp
                                                        });
                }
                else if (RadioButtonFixedDelay.IsChecked == true)
                {
                    // A cleared delay box leaves the last fixed delay in force.
                    int fixedDelay;
                    KeyInfo delayKeyInfo = new KeyInfo()
                                               {
                                                   Type     = KeyInfoType.DelayTime,
                                                   DelayTime= int.TryParse(TextBoxDelayTime.Text, out fixedDelay) ? fixedDelay : this.MacroProfile.FixedDelay
                                               };
                    this.MacroProfile.Keys.Add(delayKeyInfo);
                    this.MacroProfile.UserInputKeys.Add(delayKeyInfo);
                }
                else
                {
                    KeyInfo delayKeyInfo = new KeyInfo()
                                               {
                                                   Type         = KeyInfoType.DelayTime,
                                                   DelayTime    = args.Timestamp - this.MacroProfile.UserInputKeys[this.MacroProfile.UserInputKeys.Count - 1].Timestamp
                                               };
                    this.MacroProfile.Keys.Add(delayKeyInfo);
                    this.MacroProfile.UserInputKeys.Add(delayKeyInfo);
                }
            }
            

            KeyInfo commonKeyInfo = new KeyInfo()
                                        {
                                            ScanCode = args.ScanCode,
                                            Type     = KeyInfoType.KeyUp,
                                            VKey     = args.Key,
                                            Timestamp= args.Timestamp
                                        };

            // The same KeyInfo instance goes into both lists, keeping them index-aligned in the
            // Fixed and Recorded modes.
            this.MacroProfile.Keys.Add(commonKeyInfo);
            this.MacroProfile.UserInputKeys.Add(commonKeyInfo);

            // From here on, every key in this session gets a delay in front of it.
            this.isCalculateDelay = true;
        }

        /// <summary>
        /// Key Down event handler
        /// </summary>
        void KeyboardHook_KeyDown(object                    sender,
                                  CruiserUtility.RawKeyEventArgs   args)
        {
            // Replace mode handles a single key press. The hook is disposed, and each selected
            // entry keeps its KeyDown/KeyUp type but takes the new key. The same instance is
            // placed in both lists, at that entry's index in each.
            if (this.isModifyKey == true)
            {
                // Cleared first, so the next key press records normally again.
                isModifyKey = false;

                if (this.keyboardListener != null)
                {
                    keyboardListener.Dispose();
                    keyboardListener            = null;
                }

                for (int i = 0; i < modifyKeyIndices.Count; i++)
                {
                    // The new entry carries no Timestamp, so it keeps the default of zero.
                    KeyInfo modifiedKeyInfo     = new KeyInfo()
                                                  {
                                                      ScanCode      = args.ScanCode,
                                                      VKey          = args.Key,
                                                      Type          = MacroProfile.Keys[modifyKeyIndices[i]].Type
                                                  };
                    MacroProfile.Keys[modifyKeyIndices[i]]        = modifiedKeyInfo;
                    MacroProfile.UserInputKeys[this.UserInputIndex(modifyKeyIndices[i])]     = modifiedKeyInfo;
                }

                KeyDisplayPanel.LabelHint.Content               = this.Resources["LangMacroKeyMessage4"].ToString();
                KeyDisplayPanel.LabelHint.Foreground            = new SolidColorBrush(Color.FromRgb(0x75, 0x75, 0x75));
                modifyKeyIndices            = null;

                return;
            }

            // Ignores a KeyDown for the key that was just pressed and not yet released. Held keys
            // repeat KeyDown, and this keeps one entry per press. Example: holding A gives A down
            // once, and its KeyUp follows later.
            if (this.MacroProfile.Keys.Count > 0 &&  
                this.MacroProfile.Keys[this.MacroProfile.Keys.Count - 1].VKey == args.Key && 
                this.MacroProfile.Keys[this.MacroProfile.Keys.Count - 1].Type == KeyInfoType.KeyDown) {
                    return;
            }

            // Same delay rules as KeyboardListener_KeyUp, so a KeyDown after a KeyUp, or after
            // another KeyDown, gets its delay from the same gap.
            if (this.MacroProfile.UserInputKeys.Count > 0 && isCalculateDelay == true)
            {
                if (RadioButtonNoDelay.IsChecked == true)
                {
                    this.MacroProfile.UserInputKeys.Add(new KeyInfo()
                                               {
                                                   Type         = KeyInfoType.DelayTime,
                                                   DelayTime    = args.Timestamp - this.MacroProfile.UserInputKeys[this.MacroProfile.UserInputKeys.Count - 1].Timestamp
                                               });
                }
                else if (RadioButtonFixedDelay.IsChecked == true)
                {
                    // A cleared delay box leaves the last fixed delay in force.
                    int fixedDelay;
                    KeyInfo delayKeyInfo = new KeyInfo()
                                               {
                                                   Type         = KeyInfoType.DelayTime,
                                                   DelayTime    = int.TryParse(TextBoxDelayTime.Text, out fixedDelay) ? fixedDelay : this.MacroProfile.FixedDelay
                                               };

                    this.MacroProfile.Keys.Add(delayKeyInfo);
                    this.MacroProfile.UserInputKeys.Add(delayKeyInfo);
                }
                else
                {
                    KeyInfo delayKeyInfo = new KeyInfo()
                                               {
                                                   Type         = KeyInfoType.DelayTime,
                                                   DelayTime    = args.Timestamp - this.MacroProfile.UserInputKeys[this.MacroProfile.UserInputKeys.Count - 1].Timestamp
                                               };

                    this.MacroProfile.Keys.Add(delayKeyInfo);
                    this.MacroProfile.UserInputKeys.Add(delayKeyInfo);
                }
            }

            KeyInfo commonKeyInfo       = new KeyInfo()
                                          {
                                              ScanCode      = args.ScanCode,
                                              Type          = KeyInfoType.KeyDown,
                                              VKey          = args.Key,
                                              Timestamp     = args.Timestamp
                                          };
            this.MacroProfile.Keys.Add(commonKeyInfo);
            this.MacroProfile.UserInputKeys.Add(commonKeyInfo);
            this.isCalculateDelay       = true;

        }

        /// <summary>
        /// Ends any pending key replacement first. Then it toggles recording: Stop pauses the hook
        /// and shows Resume, while Record or Resume starts a new hook that feeds both key handlers
        /// and shows Stop.
        /// </summary>
        void ButtonRecord_Click(Object sender, RoutedEventArgs e)
        {
            // *** Tasks to do when isModifyKey is true
            if (this.isModifyKey == true)
            {
                isModifyKey                                 = false;

                if (this.keyboardListener != null)
                {
                    keyboardListener.Dispose();
                    keyboardListener            = null;
                }

                KeyDisplayPanel.LabelHint.Content           = this.Resources["LangMacroKeyMessage4"].ToString();
                KeyDisplayPanel.LabelHint.Foreground        = new SolidColorBrush(Color.FromRgb(0x75, 0x75, 0x75));
                modifyKeyIndices                            = null;

            }

            if (this.recordStatus == RecordButtonStatus.Stop)
            {
                if (this.keyboardListener != null)
                {
                    keyboardListener.Dispose();
                    keyboardListener            = null;
                }

                // The listener is gone, and the next click with Resume starts a fresh one. The
                // recorded keys stay, so recording continues the same lists.
                this.recordStatus               = RecordButtonStatus.Resume;
                
            } else if (this.recordStatus == RecordButtonStatus.Record ||
                       this.recordStatus == RecordButtonStatus.Resume)
            {
                if (this.keyboardListener != null)
                {
                    keyboardListener.Dispose();
                    keyboardListener            = null;
                }

                this.keyboardListener           = new CruiserUtility.KeyboardListener();
                keyboardListener.KeyDown        += KeyboardHook_KeyDown;
                keyboardListener.KeyUp          += KeyboardListener_KeyUp;

                this.recordStatus               = RecordButtonStatus.Stop;
            }

            ButtonRecord.SetValue(ButtonAttachedProperties.StatusProperty, this.recordStatus);
            // Resetting this on every click means the first key after a resume gets no delay. The
            // pause itself is not recorded as a gap.
            this.isCalculateDelay               = false;
            // Keyboard focus moves to the key panel, so the dialog's buttons do not take the
            // recorded keys as input.
            MyKeyDisplayPanel.Focus();
        }
        #endregion
        #endregion

        #region properties

        /// <summary>
        /// Replaced on Loaded and otherwise only edited through its members. The raised change lets
        /// bindings through DataContext pick up the new item.
        /// </summary>
        public CbxItemSrc MacroProfile
        {
            get
            {
                return this.macroProfile;
            }
            set
            {
                this.macroProfile           = value;
                OnPropertyChanged("MacroProfile");
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
