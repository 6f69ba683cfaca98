using System.ComponentModel;

namespace OverClock
{
    /// <summary>
    /// One tuning control as the service reports it. DisplayName, DisplayValue and the bounds raise
    /// change, because PageTunning binds them and changes them after binding.
    /// </summary>
    public class CruiserClientTuningControl : INotifyPropertyChanged
    {
        float minPossibleValue;
        float maxPossibleValue;
        string displayValue;
        string displayName;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These auto-properties raise no change, so setting them after binding does not update the
        /// UI.
        /// </summary>
        public uint Id { get; set; }
        public float DefaultValue { get; set; }
        public float ActiveValue { get; set; }
        public bool RequiresReboot { get; set; }
        public bool ReadOnly { get; set; }
        public bool Enabled { get; set; }
        public float Ratio { get; set; }
        public uint TrailLength { get; set; }

        /// <summary>
        /// Nothing here keeps MinPossibleValue at or below MaxPossibleValue, or ActiveValue between
        /// the two. Callers may set them in any order.
        /// </summary>
        public float MinPossibleValue
        {
            get { return minPossibleValue; }
            set
            {
                minPossibleValue = value;
                OnPropertyChanged("MinPossibleValue");
            }
        }

        public float MaxPossibleValue
        {
            get { return maxPossibleValue; }
            set
            {
                maxPossibleValue = value;
                OnPropertyChanged("MaxPossibleValue");
            }
        }

        public string DisplayValue
        {
            get { return displayValue; }
            set
            {
                displayValue = value;
                OnPropertyChanged("DisplayValue");
            }
        }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Change is raised on every set, even when the new value equals the old one.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
