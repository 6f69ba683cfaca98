/*
 * Holds one macro's editable state and tells WPF bindings when most of it changes. Each setter
 * stores its value and raises PropertyChanged with the property's name. UserInputKeys,
 * DelayOption, sTag and iOrder raise nothing. Keys and UserInputKeys start as empty collections.
 * Copy builds a new instance whose two lists come from Clone, so an editor can change the copy and
 * hand it back.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace LorreNo
{
    public class CbxItemSrc : INotifyPropertyChanged
    {
        string strMacroName;
        KeyCollection keys;
        KeyCollection userInputKeys;
        Visibility rowVisiable;
        /// <summary>
        /// Starts Collapsed, while rowVisiable starts at the Visibility default, Visible.
        /// </summary>
        Visibility edVisiable = Visibility.Collapsed;
        int fixedDelay;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Takes the sender explicitly; every shown caller passes this. It does nothing when no
        /// handler is attached.
        /// </summary>
        void OnPropertyChanged(object sender, string propertyName)
        {
            // if handler attached to event, it's not null
            if (PropertyChanged != null)
            {
                // notify data binding engine
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }
        public CbxItemSrc()
        {
            // Both lists exist from construction, so code can Add to them or index them without a
            // null check.
            this.keys            = new KeyCollection();
            this.userInputKeys   = new KeyCollection();
        }
        /// <summary>
        /// Carries over the name, both visibilities, the delay option, the fixed delay and cloned
        /// key lists. sTag and iOrder stay at their defaults in the copy. String.Copy throws when
        /// StrMacroName is null.
        /// </summary>
        public CbxItemSrc Copy()
        {
            return new CbxItemSrc
                    {
                        StrMacroName            = String.Copy(this.StrMacroName),
                        RowVisiable             = this.RowVisiable,
                        EdVisiable              = this.EdVisiable,
                        Keys                    = (KeyCollection)this.Keys.Clone(),
                        UserInputKeys           = (KeyCollection)this.UserInputKeys.Clone(),
                        DelayOption             = this.DelayOption,
                        FixedDelay              = this.FixedDelay
                    };
        }
        public string StrMacroName
        {
            get
            {
                return this.strMacroName;
            }
            set
            {
                this.strMacroName           = value;
                this.OnPropertyChanged(this, "StrMacroName");
            }
        }

        public string sTag { get; set; }

        public int iOrder { get; set; }

        public Visibility RowVisiable
        {
            get
            {
                return this.rowVisiable;
            }
            set
            {
                this.rowVisiable            = value;
                this.OnPropertyChanged(this, "RowVisiable");
            }
        }

        public Visibility EdVisiable
        {
            get
            {
                return this.edVisiable;
            }
            set
            {
                this.edVisiable             = value;
                this.OnPropertyChanged(this, "EdVisiable");
            }
        }

        public KeyCollection Keys
        {
            get
            {
                return this.keys;
            }
            set
            {
                this.keys                   = value;
                this.OnPropertyChanged(this, "Keys");
            }
        }

        /// <summary>
        /// Assigning a new collection here raises no PropertyChanged, so a binding to UserInputKeys
        /// is not told about the swap.
        /// </summary>
        public KeyCollection UserInputKeys
        {
            get
            {
                return this.userInputKeys;
            }
            set
            {
                this.userInputKeys          = value;
            }
        }

        public DelayOptions DelayOption { get; set; }

        /// <summary>
        /// Holds the last accepted fixed delay. The key handlers fall back to it when the delay
        /// text box does not parse.
        /// </summary>
        public int FixedDelay
        {
            get
            {
                return this.fixedDelay;
            }
            set
            {
                this.fixedDelay             = value;
                OnPropertyChanged(this, "FixedDelay");
            }
        }
    }
}
