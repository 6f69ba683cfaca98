/*
 * Lets the user assign recorded keyboard macros to six keys and keeps both the macro definitions
 * and the key assignments in the current user's registry; one set of six combo boxes serves either
 * "P1".."P6" or "FN+P1".."FN+P6", depending on which radio button is checked. The constructor
 * reads every macro subkey into p1Item and sorts it by its stored order. It then selects each
 * combo's assigned macro. In p1Item, index 0 is a "create new" entry that opens the editor window,
 * and the last index means unassigned. A combo selection writes the chosen macro name under the
 * key's label text. The editor's Saved and Cancel callbacks add or update macro subkeys and
 * restore the combo that opened the editor, tracked in curCbx. Edit and delete actions from the
 * grid share the chosen row through CurEditSrc, and every change is followed by SendMacroKey(null)
 * on MainControl.macroKeyPipe when that pipe exists.
 */
using CruiserLocalization;
using LorreNo.PipeClient;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorreNo.SubControls
{
    /// <summary>
    /// Interaction logic for UcSingleMacroKey.xaml
    /// </summary>
    public partial class UcSingleMacroKey : UserControl
    {
        /// <summary>
        /// Layout relied on by every index calculation in this class: [0] is the create-new entry
        /// (sTag "Create"), [1..Count-2] are the macros sorted by order, and [Count-1] is the
        /// unassigned entry. Combo SelectedIndex values are used directly as indices into this
        /// list.
        /// </summary>
        public ObservableCollection<CbxItemSrc> p1Item { get; set; }
        /// <summary>
        /// Turns the hex strings used for the key labels into brushes: "#757575" when a key is
        /// unassigned, "#eeeeee" when assigned, and "#f9350f" on hover.
        /// </summary>
        private BrushConverter conv = new BrushConverter();
        /// <summary>
        /// The combo box that last got focus or changed selection. WndRec_Saved and WndRec_Canceled
        /// use its Name to decide which key they act on, so it must be set before the editor opens.
        /// </summary>
        private ComboBox curCbx;
        /// <summary>
        /// Value names here are key labels ("P1".."P6", "FN+P1".."FN+P6"), and each value's data is
        /// a macro name, or "" when the key is unassigned. CreateSubKey opens the key writable and
        /// creates it if it is absent.
        /// </summary>
        private RegistryKey RegKeyboardMacroProfile = Registry.CurrentUser.CreateSubKey(@"Software\ExampleVendor\GameCenter\KeyboardMacro\Profiles\Current Profile\Key Assignments");
        /// <summary>
        /// Holds one subkey per macro, named after the macro, with the values Data, UserInputData,
        /// DelayOption, FixedDelay and order.
        /// </summary>
        private RegistryKey RegKeyboardMacro = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\ExampleVendor\GameCenter\KeyboardMacro\Macros");

        /// <summary>
        /// The grid row picked in btnGD_Click. btnDel_clicked and the MODIFY branch of WndRec_Saved
        /// read it, so they depend on that click having happened first.
        /// </summary>
        CbxItemSrc CurEditSrc;

        public UcSingleMacroKey()
        {
            this.InitializeComponent();
            // Must run before the Resources["..."] lookups below, which read the localized
            // sentinel texts from this merged dictionary.
            this.Resources.MergedDictionaries.Add(CruiserLocalization.CruiserLocalization.Loadlanguage("LorreNo"));

            curCbx = cbxP1;
            // Seeds FN+P1..FN+P6 (i runs 1 to 6) with "" when missing, so later reads of the FN
            // values always find a value. The plain P values are not seeded.
            for (int i = 1; i < 7; i++)
            {
                if (RegKeyboardMacroProfile.GetValue("FN+P" + i) == null)
                {
                    RegKeyboardMacroProfile.SetValue("FN+P" + i, "");
                }
            }

            // The create-new entry gets iOrder 0 so that it sorts to the top.
            p1Item = new ObservableCollection<CbxItemSrc>()
            {new CbxItemSrc {StrMacroName= Resources["LangMacroKeyCreateNew"].ToString(), RowVisiable=Visibility.Collapsed, sTag = "Create", iOrder = 0 } };
            foreach (string subKeyName in RegKeyboardMacro.GetSubKeyNames())
            {
                CbxItemSrc cI = new CbxItemSrc();
                cI.StrMacroName = subKeyName;
                // Convert.ToUInt16 turns a missing order (null) into 0. The sort below is stable,
                // so such a macro still sorts after the create-new entry, which was added first.
                cI.iOrder = Convert.ToUInt16(RegKeyboardMacro.OpenSubKey(subKeyName).GetValue("order"));
                // Both Keys and UserInputKeys are filled from the UserInputData value. The Data
                // value written on save is not read here.
                cI.Keys.GetBytesFromEC((byte[])RegKeyboardMacro.OpenSubKey(subKeyName).GetValue("UserInputData"));
                cI.UserInputKeys.GetBytesFromEC((byte[])RegKeyboardMacro.OpenSubKey(subKeyName).GetValue("UserInputData"));
                cI.DelayOption = (DelayOptions)RegKeyboardMacro.OpenSubKey(subKeyName).GetValue("DelayOption", DelayOptions.RecordedDelay);
                cI.FixedDelay = (int)RegKeyboardMacro.OpenSubKey(subKeyName).GetValue("FixedDelay", 0);
                p1Item.Add(cI);
            }
            // The unassigned entry's iOrder is 1 + the number of macros. For example, with macros
            // ordered 1, 2 and 3, Count is 4 here, so this entry gets 4 and sorts last.
            p1Item.Add(new CbxItemSrc { StrMacroName = Resources["LangMacroKeyUnassigned"].ToString(), RowVisiable = Visibility.Collapsed, iOrder = p1Item.Count });

            // Sorts in place. OrderBy buffers the whole source before it yields anything, so
            // adding to p1Item inside this loop does not break the enumeration. The sorted copies
            // are appended after the originals.
            foreach (CbxItemSrc item in p1Item.OrderBy(a => a.iOrder))
            {
                p1Item.Add(item);
            }

            {
                // The list now holds 2N entries (the N originals followed by the N sorted copies),
                // so removing the first N leaves only the sorted ones. For example, 5 entries
                // become 10, and 5 are removed.
                int countP1Item = p1Item.Count() / 2;
                for (int ii = 0; ii < countP1Item; ii++)
                {
                    p1Item.RemoveAt(0);
                }
            }

            // Every combo starts on the unassigned entry, and the loop below overrides the combos
            // that have a matching assignment.
            cbxP1.SelectedIndex = p1Item.Count - 1;
            cbxP2.SelectedIndex = p1Item.Count - 1;
            cbxP3.SelectedIndex = p1Item.Count - 1;
            cbxP4.SelectedIndex = p1Item.Count - 1;
            cbxP5.SelectedIndex = p1Item.Count - 1;
            cbxP6.SelectedIndex = p1Item.Count - 1;

            // Only "P1".."P6" (compared case-insensitively) select anything at startup. FN values
            // can match a macro but fall through the switch. Empty values match no entry.
            foreach (string valName in RegKeyboardMacroProfile.GetValueNames())
            {
                for (int ii = 0; ii < p1Item.Count; ii++)
                {
                    if (RegKeyboardMacroProfile.GetValue(valName).ToString() == p1Item[ii].StrMacroName)
                    {
                        switch (valName.ToUpper())
                        {
                            case "P1":
                                cbxP1.SelectedIndex = ii;
                                break;
                            case "P2":
                                cbxP2.SelectedIndex = ii;
                                break;
                            case "P3":
                                cbxP3.SelectedIndex = ii;
                                break;
                            case "P4":
                                cbxP4.SelectedIndex = ii;
                                break;
                            case "P5":
                                cbxP5.SelectedIndex = ii;
                                break;
                            case "P6":
                                cbxP6.SelectedIndex = ii;
                                break;
                        }
                        // Leaves the inner for loop at the first matching macro. The break
                        // statements inside the switch only leave the switch.
                        break;
                    }
                }
            }

            // Set after p1Item is fully built and sorted, exposing p1Item and the other members of
            // this control to the XAML bindings.
            DataContext = this;
        }
        /// <summary>
        /// Closes the delete confirmation panel without deleting anything.
        /// </summary>
        private void btnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            canDeleteConfirm.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Confirmed delete of CurEditSrc. It removes the macro's subkey, shifts the later orders
        /// down by one so they stay contiguous, and removes the row from the grid's collection. It
        /// then blanks every assignment that names the macro and resets the combos for the key set
        /// currently shown.
        /// </summary>
        private void btnDel_clicked(object sender, RoutedEventArgs e)
        {
            ObservableCollection<CbxItemSrc> results = dgMacro.ItemsSource as ObservableCollection<CbxItemSrc>;
            // The deleted macro's order is read before its subkey is deleted, because the loop
            // below needs it.
            int iOrder = Convert.ToInt16(RegKeyboardMacro.OpenSubKey(CurEditSrc.StrMacroName).GetValue("order"));
            RegKeyboardMacro.DeleteSubKey(CurEditSrc.StrMacroName);
            foreach (string subKeyName in RegKeyboardMacro.GetSubKeyNames())
            {
                // int.CompareTo(object) compares against the boxed DWORD. For example, deleting
                // order 2 from orders 1 to 4 turns 3 into 2 and 4 into 3, and leaves 1 unchanged.
                if (iOrder.CompareTo(RegKeyboardMacro.OpenSubKey(subKeyName).GetValue("order")) < 0)
                {
                    int iOriOrder = Convert.ToInt16(RegKeyboardMacro.OpenSubKey(subKeyName).GetValue("order"));
                    // OpenSubKey must be opened writable (true) for SetValue to succeed.
                    RegKeyboardMacro.OpenSubKey(subKeyName, true).SetValue("order", iOriOrder - 1, RegistryValueKind.DWord);
                }
            }
            // The row is removed before the loop below, so there results.Count - 1 is the index of
            // the unassigned entry in the shortened list.
            results.Remove(CurEditSrc);

            foreach (string valName in RegKeyboardMacroProfile.GetValueNames())
            {
                // Exact, case-sensitive match. Both P and FN values naming the macro are blanked,
                // but only the combos of the checked key set are moved to unassigned and greyed.
                if (RegKeyboardMacroProfile.GetValue(valName).ToString() == CurEditSrc.StrMacroName)
                {
                    RegKeyboardMacroProfile.SetValue(valName, "", RegistryValueKind.String);
                    // IsChecked is bool?, so "== true" treats an indeterminate (null) state as
                    // unchecked.
                    if (rdoPKey.IsChecked == true)
                    {
                        switch (valName)
                        {
                            case "P1":
                                cbxP1.SelectedIndex = results.Count - 1;
                                lbP1.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            case "P2":
                                cbxP2.SelectedIndex = results.Count - 1;
                                lbP2.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            case "P3":
                                cbxP3.SelectedIndex = results.Count - 1;
                                lbP3.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            case "P4":
                                cbxP4.SelectedIndex = results.Count - 1;
                                lbP4.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            case "P5":
                                cbxP5.SelectedIndex = results.Count - 1;
                                lbP5.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            case "P6":
                                cbxP6.SelectedIndex = results.Count - 1;
                                lbP6.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            default:
                                break;
                        }
                    }
                    else if (rdoFNPkey.IsChecked == true)
                    {
                        switch (valName)
                        {
                            case "FN+P1":
                                cbxP1.SelectedIndex = results.Count - 1;
                                lbP1.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            case "FN+P2":
                                cbxP2.SelectedIndex = results.Count - 1;
                                lbP2.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            case "FN+P3":
                                cbxP3.SelectedIndex = results.Count - 1;
                                lbP3.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            case "FN+P4":
                                cbxP4.SelectedIndex = results.Count - 1;
                                lbP4.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            case "FN+P5":
                                cbxP5.SelectedIndex = results.Count - 1;
                                lbP5.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            case "FN+P6":
                                cbxP6.SelectedIndex = results.Count - 1;
                                lbP6.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Closes the confirmation panel after the delete finishes.
            canDeleteConfirm.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Shows the P1..P6 assignments in the six combos and labels. Only value names present in
        /// the registry are visited, so a combo whose P key has no value yet keeps its current
        /// selection. Setting SelectedIndex raises cbxP_SelectionChanged whenever the index
        /// changes.
        /// </summary>
        private void rdoPKeyClicked(object sender, RoutedEventArgs e)
        {
            foreach (string valName in RegKeyboardMacroProfile.GetValueNames())
            {
                // An empty value means unassigned: the combo moves to the last index and its label
                // turns "#757575".
                if (RegKeyboardMacroProfile.GetValue(valName).ToString() == "")
                {
                    switch (valName.ToUpper())
                    {
                        case "P1":
                            cbxP1.SelectedIndex = p1Item.Count - 1;
                            lbP1.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        case "P2":
                            cbxP2.SelectedIndex = p1Item.Count - 1;
                            lbP2.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        case "P3":
                            cbxP3.SelectedIndex = p1Item.Count - 1;
                            lbP3.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        case "P4":
                            cbxP4.SelectedIndex = p1Item.Count - 1;
                            lbP4.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        case "P5":
                            cbxP5.SelectedIndex = p1Item.Count - 1;
                            lbP5.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        case "P6":
                            cbxP6.SelectedIndex = p1Item.Count - 1;
                            lbP6.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        default:
                            break;
                    }
                    // Skips name matching for empty values, since "" matches no macro name.
                    continue;
                }
                // The first macro whose name equals the value exactly is selected and its label
                // turns "#eeeeee". A value naming no existing macro leaves the combo unchanged.
                for (int ii = 0; ii < p1Item.Count; ii++)
                {
                    if (RegKeyboardMacroProfile.GetValue(valName).ToString() == p1Item[ii].StrMacroName)
                    {
                        switch (valName.ToUpper())
                        {
                            case "P1":
                                cbxP1.SelectedIndex = ii;
                                lbP1.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                            case "P2":
                                cbxP2.SelectedIndex = ii;
                                lbP2.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                            case "P3":
                                cbxP3.SelectedIndex = ii;
                                lbP3.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                            case "P4":
                                cbxP4.SelectedIndex = ii;
                                lbP4.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                            case "P5":
                                cbxP5.SelectedIndex = ii;
                                lbP5.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                            case "P6":
                                cbxP6.SelectedIndex = ii;
                                lbP6.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Works like rdoPKeyClicked, but reads the FN+P1..FN+P6 values into the same six combos
        /// and labels.
        /// </summary>
        private void rdoFNPkeyClicked(object sender, RoutedEventArgs e)
        {
            foreach (string valName in RegKeyboardMacroProfile.GetValueNames())
            {

                if (RegKeyboardMacroProfile.GetValue(valName).ToString() == "" || RegKeyboardMacroProfile.GetValue(valName) == null)
                {
                    switch (valName.ToUpper())
                    {
                        case "FN+P1":
                            cbxP1.SelectedIndex = p1Item.Count - 1;
                            lbP1.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        case "FN+P2":
                            cbxP2.SelectedIndex = p1Item.Count - 1;
                            lbP2.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        case "FN+P3":
                            cbxP3.SelectedIndex = p1Item.Count - 1;
                            lbP3.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        case "FN+P4":
                            cbxP4.SelectedIndex = p1Item.Count - 1;
                            lbP4.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        case "FN+P5":
                            cbxP5.SelectedIndex = p1Item.Count - 1;
                            lbP5.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        case "FN+P6":
                            cbxP6.SelectedIndex = p1Item.Count - 1;
                            lbP6.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
                            break;
                        default:
                            break;
                    }
                    continue;
                }
                // The first exact name match selects that macro and marks its label "#eeeeee". If
                // nothing matches, the combo keeps its current selection.
                for (int ii = 0; ii < p1Item.Count; ii++)
                {
                    if (RegKeyboardMacroProfile.GetValue(valName).ToString() == p1Item[ii].StrMacroName)
                    {
                        switch (valName.ToUpper())
                        {
                            case "FN+P1":
                                cbxP1.SelectedIndex = ii;
                                lbP1.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                            case "FN+P2":
                                cbxP2.SelectedIndex = ii;
                                lbP2.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                            case "FN+P3":
                                cbxP3.SelectedIndex = ii;
                                lbP3.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                            case "FN+P4":
                                cbxP4.SelectedIndex = ii;
                                lbP4.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                            case "FN+P5":
                                cbxP5.SelectedIndex = ii;
                                lbP5.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                            case "FN+P6":
                                cbxP6.SelectedIndex = ii;
                                lbP6.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
                                break;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Casts the pipe's commandId to MacroKeyCommand. The only case listed does nothing, so no
        /// received command changes any state here.
        /// </summary>
        private void MacroKeyPipe_DataReceived(object sender, global::PipeClient.PipeData rc)
        {
            MacroKeyCommand cmdId = (MacroKeyCommand)rc.commandId;

            switch (cmdId)
            {
                case MacroKeyCommand.COMMAND_YOUR_COMMAND:
                    break;
            }
        }
        /// <summary>
        /// Adds macroName to the shared list just before the unassigned entry and selects it in the
        /// combo for keyName ("P1".."P6"). An unknown keyName shows an error box. An empty key list
        /// returns silently. A name equal to an existing one (exact, case-sensitive) is rejected.
        /// Nothing is written to the registry here.
        /// </summary>
        private void WndMsgCallBack(string keyName, string macroName, List<Key> lstKey)
        {
            ObservableCollection<CbxItemSrc> curItem = null;
            ComboBox curCbx = null;
            curItem = p1Item;
            switch (keyName)
            {
                case "P1":
                    curCbx = cbxP1;
                    break;
                case "P2":
                    curCbx = cbxP2;
                    break;
                case "P3":
                    curCbx = cbxP3;
                    break;
                case "P4":
                    curCbx = cbxP4;
                    break;
                case "P5":
                    curCbx = cbxP5;
                    break;
                case "P6":
                    curCbx = cbxP6;
                    break;
            }
            if (curItem == null || curCbx == null)
            {
                MessageBox.Show("Some Error");
                return;
            }
            //저장되지 않은 상태이니 리턴
            if (lstKey.Count == 0 && curCbx != null)
            {
                return;
            }
            if (curItem.FirstOrDefault(x => x.StrMacroName.Equals(macroName)) != null)
            {
                MessageBox.Show("Duplicated Name!");
                return;
            }
            // Example: [Create, A, B, Unassigned] has Count 4, so the insert goes at index 3. The
            // result is [Create, A, B, New, Unassigned], and index 5 - 2 = 3 selects New.
            curItem.Insert(curItem.Count - 1, new CbxItemSrc() { StrMacroName = macroName });
            curCbx.SelectedIndex = curItem.Count - 2;
        }

        /// <summary>
        /// Hides all six "saved" markers, so that after the next save only the marker that save
        /// sets is visible.
        /// </summary>
        private void ResetSaved()
        {
            lblSaved1.Visibility = Visibility.Collapsed;
            lblSaved2.Visibility = Visibility.Collapsed;
            lblSaved3.Visibility = Visibility.Collapsed;
            lblSaved4.Visibility = Visibility.Collapsed;
            lblSaved5.Visibility = Visibility.Collapsed;
            lblSaved6.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Index 0 (create new) opens the editor modally. Any other index stores the choice in the
        /// registry under the text of the key's label, so that text must equal the value name ("P1"
        /// or "FN+P1"). The field curCbx is updated first so the editor callbacks know which key to
        /// act on.
        /// </summary>
        private void cbxP_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox curCbx = sender as ComboBox;
            this.curCbx = curCbx;

            // No added item means the selection was cleared, and nothing is stored.
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            if (curCbx.SelectedIndex == 0)
            {
                ResetSaved();
                List<string> m_opendMacroName = new List<string>();
                // Indices 1 to Count-2 skip both sentinel entries, so the editor receives the
                // names of real macros only.
                for (int ii = 1; ii < (p1Item.Count - 1); ii++)
                {
                    m_opendMacroName.Add(p1Item[ii].StrMacroName);
                }
                WindowMacroKeyEditor wndRec = new WindowMacroKeyEditor(null, m_opendMacroName);
                wndRec.Saved += new WindowMacroKeyEditor.ButtonSaveClicked(WndRec_Saved);
                wndRec.Cancel += new WindowMacroKeyEditor.ButtonCancelClicked(WndRec_Canceled);
                wndRec.Owner = Application.Current.MainWindow;
                // ShowDialog blocks until the editor closes. WndRec_Saved or WndRec_Canceled then
                // runs against curCbx, which is still the combo that asked for a new macro.
                wndRec.ShowDialog();
            }
            else
            {
                string keyName = "";
                switch (this.curCbx.Name)
                {
                    case "cbxP1":
                        keyName = lbP1.Content.ToString();
                        break;
                    case "cbxP2":
                        keyName = lbP2.Content.ToString();
                        break;
                    case "cbxP3":
                        keyName = lbP3.Content.ToString();
                        break;                   
                    case "cbxP4":
                        keyName = lbP4.Content.ToString();
                        break;
                    case "cbxP5":
                        keyName = lbP5.Content.ToString();
                        break;
                    case "cbxP6":
                        keyName = lbP6.Content.ToString();
                        break;
                }

                // The last index is the unassigned entry, which is stored as an empty string.
                if (this.curCbx.SelectedIndex == (p1Item.Count - 1)) //unassigned
                {
                    RegKeyboardMacroProfile.SetValue(keyName, "", RegistryValueKind.String);
                }
                else
                {
                    RegKeyboardMacroProfile.SetValue(keyName, p1Item[this.curCbx.SelectedIndex].StrMacroName, RegistryValueKind.String);
                }

                // After each assignment change, the pipe is told with SendMacroKey(null). The call
                // is skipped when MainControl.macroKeyPipe is null.
                if (MainControl.macroKeyPipe != null)
                {
                    MainControl.macroKeyPipe.SendMacroKey(null);
                }
            }
        }

        /// <summary>
        /// Handles the edit and delete buttons of a grid row. The row's macro is found by the text
        /// of the first Label in the button's grandparent Grid, which ties this code to that XAML
        /// layout. The match is exact, and the result is stored in CurEditSrc for btnDel_clicked
        /// and WndRec_Saved.
        /// </summary>
        private void btnGD_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            CbxItemSrc curItem = (dgMacro.ItemsSource as ObservableCollection<CbxItemSrc>).FirstOrDefault(x => x.StrMacroName.Equals((((btn.Parent as Grid).Parent as Grid).Children[0] as Label).Content.ToString()));
            CurEditSrc = curItem;
            switch (btn.Name)
            {
                case "btnGDEdit":
                    ResetSaved();
                    // The edited macro's own name is left out of the list passed to the editor,
                    // while the other real macros (indices 1 to Count-2) are included.
                    List<string> m_opendMacroName = new List<string>();
                    for (int ii = 1; ii < (p1Item.Count - 1); ii++)
                    {
                        if (p1Item[ii].StrMacroName != curItem.StrMacroName)
                        {
                            m_opendMacroName.Add(p1Item[ii].StrMacroName);
                        }
                    }
                    WindowMacroKeyEditor wndRec = new WindowMacroKeyEditor(curItem, m_opendMacroName);
                    wndRec.Saved += new WindowMacroKeyEditor.ButtonSaveClicked(WndRec_Saved);
                    wndRec.Cancel += new WindowMacroKeyEditor.ButtonCancelClicked(WndRec_Canceled);
                    wndRec.Owner = Application.Current.MainWindow;
                    wndRec.ShowDialog();
                    break;
                case "btnGDDel":
                    // Only opens the confirmation panel. The deletion itself happens in
                    // btnDel_clicked, using CurEditSrc.
                    lblDel.Content = (this.Resources["LangMacroKeySureDelete"].ToString() + "  \"" + curItem.StrMacroName + "\"?");
                    canDeleteConfirm.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// CREATE writes a new macro subkey and adds it to the list before the unassigned entry. It
        /// assigns the macro to curCbx's key, shows that key's saved marker and selects the new
        /// entry. MODIFY overwrites the values under the new name. On a rename it moves order to
        /// the new subkey, deletes the old one and repoints assignments. The list entry is then
        /// refreshed in place.
        /// </summary>
        private void WndRec_Saved(object sender, MacroKeySavedEventArgs e, bool bEditNameChanged)
        {
            // The default used when the edited name is not found in the list below.
            int iIndex = 1;
            // Only a message is shown here. Execution continues.
            if (p1Item == null || curCbx == null)
            {
                MessageBox.Show("Some Error");
            }
            if (e.mode == MacroKeyEditorMode.CREATE)
            {
                // CreateSubKey(name, true) opens the key writable and creates it if absent, so
                // each of these calls reaches the same subkey. Data is written with
                // SetBytesToEC10MsBase and UserInputData with SetBytesToEC.
                RegKeyboardMacro.CreateSubKey(e.item.StrMacroName, true).SetValue("Data", e.item.Keys.SetBytesToEC10MsBase(), RegistryValueKind.Binary);
                RegKeyboardMacro.CreateSubKey(e.item.StrMacroName, true).SetValue("UserInputData", e.item.UserInputKeys.SetBytesToEC(), RegistryValueKind.Binary);
                RegKeyboardMacro.CreateSubKey(e.item.StrMacroName, true).SetValue("DelayOption", (int)e.item.DelayOption, RegistryValueKind.DWord);
                RegKeyboardMacro.CreateSubKey(e.item.StrMacroName, true).SetValue("FixedDelay", e.item.FixedDelay, RegistryValueKind.DWord);
                // The count is taken after the new subkey exists, so the new macro gets the
                // highest order. For example, 3 existing macros give 4. This matches the
                // constructor's sort, which puts it last before the unassigned entry.
                RegKeyboardMacro.CreateSubKey(e.item.StrMacroName, true).SetValue("order", RegKeyboardMacro.GetSubKeyNames().Count(), RegistryValueKind.DWord);

                CbxItemSrc cI = new CbxItemSrc();
                cI.StrMacroName = e.item.StrMacroName;
                // The same count as the stored order, so the list entry matches the registry.
                cI.iOrder = RegKeyboardMacro.GetSubKeyNames().Count();
                // The entry is refilled from the values just written, the same way the constructor
                // loads macros.
                cI.Keys.GetBytesFromEC((byte[])RegKeyboardMacro.OpenSubKey(e.item.StrMacroName).GetValue("UserInputData"));
                cI.UserInputKeys.GetBytesFromEC((byte[])RegKeyboardMacro.OpenSubKey(e.item.StrMacroName).GetValue("UserInputData"));
                cI.DelayOption = (DelayOptions)RegKeyboardMacro.OpenSubKey(e.item.StrMacroName).GetValue("DelayOption", DelayOptions.RecordedDelay);
                cI.FixedDelay = (int)RegKeyboardMacro.OpenSubKey(e.item.StrMacroName).GetValue("FixedDelay", 0);
                // Inserted before the unassigned entry, keeping that entry last.
                p1Item.Insert(p1Item.Count - 1, cI);

                string keyName = "";
                switch (curCbx.Name)
                {
                    case "cbxP1":
                        keyName = lbP1.Content.ToString();
                        lblSaved1.Visibility = Visibility.Visible;
                        break;
                    case "cbxP2":
                        keyName = lbP2.Content.ToString();
                        lblSaved2.Visibility = Visibility.Visible;
                        break;
                    case "cbxP3":
                        keyName = lbP3.Content.ToString();
                        lblSaved3.Visibility = Visibility.Visible;
                        break;
                    case "cbxP4":
                        keyName = lbP4.Content.ToString();
                        lblSaved4.Visibility = Visibility.Visible;
                        break;
                    case "cbxP5":
                        keyName = lbP5.Content.ToString();
                        lblSaved5.Visibility = Visibility.Visible;
                        break;
                    case "cbxP6":
                        keyName = lbP6.Content.ToString();
                        lblSaved6.Visibility = Visibility.Visible;
                        break;
                }
                // The new macro is assigned to the key whose combo opened the editor, under that
                // key's label text.
                RegKeyboardMacroProfile.SetValue(keyName, e.item.StrMacroName, RegistryValueKind.String);
                if (curCbx != null)
                {
                    // Count - 2 is the entry just inserted. Changing the index raises
                    // cbxP_SelectionChanged, which stores the same assignment again.
                    curCbx.SelectedIndex = p1Item.Count - 2;
                }
            }
            else if (e.mode == MacroKeyEditorMode.MODIFY)
            {
                //1.리스트에서 순서 찾기
                for (int ii = 1; ii < p1Item.Count; ii++)
                {
                    // The comparison ignores case, as registry key names do. Index 0 is skipped
                    // because it is the create-new entry.
                    if (p1Item[ii].StrMacroName.ToLower() == CurEditSrc.StrMacroName.ToLower())
                    {
                        iIndex = ii;
                        break;
                    }
                }
                // When the name is unchanged, CreateSubKey opens the existing subkey and these
                // calls overwrite its values, leaving order as it was.
                RegKeyboardMacro.CreateSubKey(e.item.StrMacroName, true).SetValue("Data", e.item.Keys.SetBytesToEC10MsBase(), RegistryValueKind.Binary);
                RegKeyboardMacro.CreateSubKey(e.item.StrMacroName, true).SetValue("UserInputData", e.item.UserInputKeys.SetBytesToEC(), RegistryValueKind.Binary);
                RegKeyboardMacro.CreateSubKey(e.item.StrMacroName, true).SetValue("DelayOption", (int)e.item.DelayOption, RegistryValueKind.DWord);
                RegKeyboardMacro.CreateSubKey(e.item.StrMacroName, true).SetValue("FixedDelay", e.item.FixedDelay, RegistryValueKind.DWord);

                //2.이름이 변경 되었다면 새로만든 이름으로 해당 디렉토리 지워줌
                if (bEditNameChanged)
                {
                    // The old order must be copied before DeleteSubKey removes the old subkey, so
                    // the renamed macro keeps its place in the sort.
                    RegKeyboardMacro.CreateSubKey(e.item.StrMacroName, true).SetValue("order", Convert.ToUInt16(RegKeyboardMacro.OpenSubKey(CurEditSrc.StrMacroName).GetValue("order")), RegistryValueKind.DWord);
                    RegKeyboardMacro.DeleteSubKey(CurEditSrc.StrMacroName);

                    //이름 변경을 했고, 
                    foreach (string valName in RegKeyboardMacroProfile.GetValueNames())
                    {
                        // Every assignment naming the old macro, P or FN, is repointed to the new
                        // name. Saved markers are shown only for keys in the checked set.
                        if (RegKeyboardMacroProfile.GetValue(valName).ToString().ToLower() == CurEditSrc.StrMacroName.ToLower())
                        {

                            RegKeyboardMacroProfile.SetValue(valName, e.item.StrMacroName, RegistryValueKind.String);
                            if (rdoFNPkey.IsChecked == true)
                            {
                                if (valName.Contains("FN"))
                                {
                                    switch (valName)
                                    {
                                        case "FN+P1":
                                            lblSaved1.Visibility = Visibility.Visible;
                                            break;
                                        case "FN+P2":
                                            lblSaved2.Visibility = Visibility.Visible;
                                            break;
                                        case "FN+P3":
                                            lblSaved3.Visibility = Visibility.Visible;
                                            break;
                                        case "FN+P4":
                                            lblSaved4.Visibility = Visibility.Visible;
                                            break;
                                        case "FN+P5":
                                            lblSaved5.Visibility = Visibility.Visible;
                                            break;
                                        case "FN+P6":
                                            lblSaved6.Visibility = Visibility.Visible;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                if (!valName.Contains("FN"))
                                {
                                    switch (valName)
                                    {
                                        case "P1":
                                            lblSaved1.Visibility = Visibility.Visible;
                                            break;
                                        case "P2":
                                            lblSaved2.Visibility = Visibility.Visible;
                                            break;
                                        case "P3":
                                            lblSaved3.Visibility = Visibility.Visible;
                                            break;
                                        case "P4":
                                            lblSaved4.Visibility = Visibility.Visible;
                                            break;
                                        case "P5":
                                            lblSaved5.Visibility = Visibility.Visible;
                                            break;
                                        case "P6":
                                            lblSaved6.Visibility = Visibility.Visible;
                                            break;
                                        default:
                                            break;
                                    }

                                }
                            }
                        }
                    }
                }
                // The entry found in step 1 is updated in place, so its position and any combo
                // selections pointing at it stay the same.
                p1Item[iIndex].StrMacroName = e.item.StrMacroName;
                p1Item[iIndex].Keys.GetBytesFromEC((byte[])RegKeyboardMacro.OpenSubKey(e.item.StrMacroName).GetValue("UserInputData"));
                p1Item[iIndex].UserInputKeys.GetBytesFromEC((byte[])RegKeyboardMacro.OpenSubKey(e.item.StrMacroName).GetValue("UserInputData"));
                p1Item[iIndex].DelayOption = (DelayOptions)RegKeyboardMacro.OpenSubKey(e.item.StrMacroName).GetValue("DelayOption", DelayOptions.RecordedDelay);
                p1Item[iIndex].FixedDelay = (int)RegKeyboardMacro.OpenSubKey(e.item.StrMacroName).GetValue("FixedDelay", 0);
            }

            // Runs for both CREATE and MODIFY, telling the pipe that the macros changed.
            if (MainControl.macroKeyPipe != null)
            {
                MainControl.macroKeyPipe.SendMacroKey(null);
            }
        }

        /// <summary>
        /// After the editor is cancelled, curCbx is still on the create-new entry. It is moved back
        /// to whatever the registry assigns to its key in the checked set.
        /// </summary>
        private void WndRec_Canceled(object sender)
        {
            string nameCur = curCbx.Name;
            switch (nameCur)
            {
                case "cbxP1":
                    curCbx.SelectedIndex = UpdateForCancel(lbP1, "P1");
                    break;
                case "cbxP2":
                    curCbx.SelectedIndex = UpdateForCancel(lbP2, "P2");
                    break;
                case "cbxP3":
                    curCbx.SelectedIndex = UpdateForCancel(lbP3, "P3");
                    break;
                case "cbxP4":
                    curCbx.SelectedIndex = UpdateForCancel(lbP4, "P4");
                    break;
                case "cbxP5":
                    curCbx.SelectedIndex = UpdateForCancel(lbP5, "P5");
                    break;
                case "cbxP6":
                    curCbx.SelectedIndex = UpdateForCancel(lbP6, "P6");
                    break;
            }
        }
        /// <summary>
        /// Returns the list index of the macro assigned to sPkey, or to "FN+" + sPkey when the FN
        /// set is checked. For example, a value "b" with list [Create, A, B, Unassigned] returns 2.
        /// An empty value returns Count - 1 and greys the label. A name not found in the list also
        /// returns Count - 1.
        /// </summary>
        private int UpdateForCancel(Label curLabel, string sPkey)
        {
            string cur = "";
            int iCount = (p1Item.Count - 1);
            if (rdoPKey.IsChecked == true)
            {
                // P1..P6 are not seeded, so a key never assigned has no value yet.
                cur = RegKeyboardMacroProfile.GetValue(sPkey, "").ToString();
            }
            else if (rdoFNPkey.IsChecked == true)
            {
                // The FN values are seeded by the constructor, so no default is passed here.
                cur = RegKeyboardMacroProfile.GetValue("FN+" + sPkey).ToString();
            }
            if (cur == "")
            {
                curLabel.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
            }
            else
            {
                // Starts at index 1 to skip the create-new entry, and compares names ignoring
                // case.
                for (int ii = 1; ii < p1Item.Count; ii++)
                {
                    if (cur.ToLower() == p1Item[ii].StrMacroName.ToLower())
                    {
                        iCount = ii;
                        break;
                    }
                }
            }
            return iCount;
        }

       
        //Editor show
        private void DataGridTextColumn_MouseEnter(object sender, MouseEventArgs e)
        {
            //sender는 DataGridRow 임 
            ((sender as DataGridRow).Item as CbxItemSrc).EdVisiable = Visibility.Visible;
        }
        /// <summary>
        /// Together with the MouseEnter handler, shows a grid row's edit controls while the pointer
        /// is over the row by toggling EdVisiable on its CbxItemSrc. The sender is the DataGridRow.
        /// </summary>
        private void DataGridTextColumn_MouseLeave(object sender, MouseEventArgs e)
        {
            ((sender as DataGridRow).Item as CbxItemSrc).EdVisiable = Visibility.Collapsed;
        }

        /// <summary>
        /// Keeps curCbx on the focused combo even before its selection changes.
        /// </summary>
        private void cbx_GotFocus(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            curCbx = cb;
        }
        /// <summary>
        /// Highlights the key label, which must be the grid's first child, with "#f9350f" while
        /// hovered.
        /// </summary>
        private void gdPKey_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid gdSelect = sender as Grid;
            Label lb = gdSelect.Children[0] as Label;
            lb.Foreground = (SolidColorBrush)conv.ConvertFromString("#f9350f");
        }
        /// <summary>
        /// Restores the label colour from the combo in the grid's second child: "#757575" if it
        /// sits on the unassigned last index, otherwise "#eeeeee".
        /// </summary>
        private void gdPKey_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid gdSelect = sender as Grid;
            Label lb = gdSelect.Children[0] as Label;
            ComboBox cb = gdSelect.Children[1] as ComboBox;
            if (cb.SelectedIndex == p1Item.Count() - 1)
            {
                lb.Foreground = (SolidColorBrush)conv.ConvertFromString("#757575");
            }
            else
            {
                lb.Foreground = (SolidColorBrush)conv.ConvertFromString("#eeeeee");
            }
        }
    }
}
