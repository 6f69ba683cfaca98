/*
 * A WPF page that shows processor tuning controls and keeps them in sync with a service reached
 * through an OCPipeClient. The controls are a core voltage slider, a cache ratio slider, an
 * overall core ratio slider and one row per active-core count. On Loaded it asks for each
 * control's settings and the core count. PipeClient_DataReceived parses the binary replies, stores
 * them in the bound properties and CpuCores, and moves the sliders. Each slider handler writes the
 * control's DisplayValue and calls UpdateButtonStatus, which enables Apply and Discard while
 * anything differs from the active values, and Restore while anything differs from the defaults.
 * Apply and restore send CruiserTuningProposal objects back through the pipe, and most user
 * actions also log an analytics event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace OverClock
{
    /// <summary>
    /// Interaction logic for PageTunning.xaml
    /// </summary>
    public partial class PageTunning : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the Content binding of LabelProcessorCoreRatio while advanced mode has replaced it
        /// with fixed text, so LabelMoreOption_MouseLeftButtonUp can put it back when leaving that
        /// mode.
        /// </summary>
        Binding binding; 
            
        /// <summary>
        /// Per-active-core ratio rows, appended in the order their replies arrive.
        /// Slider_ActiveCoresValueChanged treats a sender's Tag as an index into this collection.
        /// </summary>
        ObservableCollection<CruiserClientTuningControl> cpuCores;
        /// <summary>
        /// Maps each CORE_RATIO_xx Id to its row label. When a core count arrives, the first N keys
        /// in enumeration order are the Ids that get requested.
        /// </summary>
        Dictionary<CONTROL_ID, string> coreControlcIdDictionary;
        private ILayoutMode layoutMode;
        /// <summary>
        /// Toggled by LabelMoreOption, and chooses which branch that handler takes.
        /// </summary>
        private bool isAdvanceMode;
        private CruiserClientTuningControl coreVotage;
        private CruiserClientTuningControl processorCacheRatio;
        private CruiserClientTuningControl processorCoreRatio;
        private OCPipeClient pipeClient;        
        ITutorial tutorial;
        /// <summary>
        /// MinPossibleValue from the most recent per-core reply. It is applied to a
        /// PROCESSOR_CORE_RATIO reply that arrives later, but only when it is above zero.
        /// </summary>
        float minCorevalue;
        /// <summary>
        /// Set when the tutorial enters JOYRIDE_TUNNING and cleared by the first Apply after that.
        /// </summary>
        bool isTutorialMode;
        /// <summary>
        /// Built only once, from the first non-null CoreVotage, and then kept.
        /// </summary>
        DoubleCollection tickMarksVoreVoltage;
        /// <summary>
        /// True only while the pointer is over SliderProcessorCoreRatio. Only then does a change of
        /// that slider spread to every per-core row, so values set from code (pipe replies,
        /// Discard, the last core row) leave the rows alone.
        /// </summary>
        bool isSliderProcessorCoreRatioMouseEnter;
        /// <summary>
        /// One analytics helper shared by all instances. Every event here first sets custom
        /// dimension 19.
        /// </summary>
        private static GoogleAnalyticsUtility.GABase GAUtil = new GoogleAnalyticsUtility.GABase();
        public event PropertyChangedEventHandler PropertyChanged;        
        /// <summary>
        /// Raises PropertyChanged so that XAML bound to CpuCores follows a newly assigned
        /// collection.
        /// </summary>
        public ObservableCollection<CruiserClientTuningControl> CpuCores
        {
            get
            {
                return cpuCores;
            }

            set
            {
                cpuCores = value;
                this.OnPropertyChanged("CpuCores");
            }
        }

        /// <summary>
        /// Bound by the voltage controls. The setter also builds the slider's tick list the first
        /// time a non-null control is assigned.
        /// </summary>
        public CruiserClientTuningControl CoreVotage
        {
            get
            {
                return coreVotage;
            }

            set
            {
                coreVotage = value;               
                // Tick 0 stands for the default setting (the slider handler shows LangOCDefault at
                // 0). The other ticks run from 0.5 in 0.005 steps up to MaxPossibleValue. For a
                // maximum of 1.52 that gives 0, 0.5, 0.505 and so on, about 206 ticks, though
                // summing doubles may drop the last one. A maximum below 0.5 leaves only the 0
                // tick.
                if (coreVotage != null && tickMarksVoreVoltage == null)
                {
                    tickMarksVoreVoltage = new DoubleCollection();
                    tickMarksVoreVoltage.Add(0);
                    for (double i = 0.5; i <= coreVotage.MaxPossibleValue; i +=0.005)
                    {
                        tickMarksVoreVoltage.Add(i);
                    }
                    SliderCoreVoltage.Ticks = tickMarksVoreVoltage;
                }
                this.OnPropertyChanged("CoreVotage");
            }
        }        

        /// <summary>
        /// Overall core ratio control. The constructor assigns it an empty control, so it is
        /// non-null before its first reply arrives.
        /// </summary>
        public CruiserClientTuningControl ProcessorCoreRatio
        {
            get
            {
                return processorCoreRatio;
            }

            set
            {
                processorCoreRatio = value;
                this.OnPropertyChanged("ProcessorCoreRatio");
            }
        }

        public CruiserClientTuningControl ProcessorCacheRatio
        {
            get
            {
                return processorCacheRatio;
            }

            set
            {
                processorCacheRatio = value;
                this.OnPropertyChanged("ProcessorCacheRatio");
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PageTunning(OCPipeClient pipeClient, ILayoutMode mode, ITutorial tutorial)
        {
            // Must run first: the named controls used below exist only after InitializeComponent.
            InitializeComponent();
            // Merges the localized strings. Handlers later read LangOCDefault,
            // LangOCShowlessoptions and LangOCShowmoreoptions from this.Resources.
            this.Resources.MergedDictionaries.Add(CruiserLocalization.CruiserLocalization.Loadlanguage("OverClock"));

            // XAML bindings resolve against this page's own properties.
            this.DataContext = this;
            this.layoutMode = mode;            
            this.tutorial = tutorial;
            // Created before the pipe subscription below, so the first replies have a collection
            // to add rows to.
            this.cpuCores = new ObservableCollection<CruiserClientTuningControl>();          
            LabelMoreOption.MouseLeftButtonUp += this.LabelMoreOption_MouseLeftButtonUp;
            this.layoutMode.LayoutChanged += this.Changed_LayoutChanged;            
            this.pipeClient = pipeClient;
            // All replies to the GetTuningControl and GetPhysicalCores requests come back through
            // this handler.
            this.pipeClient.DataReceived += this.PipeClient_DataReceived;                      
            this.SliderProcessorCacheRatio.ValueChanged += this.SliderProcessorCacheRatio_ValueChanged;
            this.SliderCoreVoltage.ValueChanged += this.SliderCoreVoltage_ValueChanged;
            this.SliderProcessorCoreRatio.ValueChanged += this.SliderProcessorCoreRatio_ValueChanged;                                
            this.ButtonDsicard.Click += ButtonDsicard_Click;
            this.ButtonRestoreToDefault.Click += this.ButtonRestoreToDefault_Click;
            this.ButtonApply.Click += this.ButtonApply_Click;       
            this.tutorial.TutorialChanged += this.Tutorial_TutorialChanged;
            // Placeholder so that a per-core reply arriving before the PROCESSOR_CORE_RATIO reply
            // can still set ProcessorCoreRatio.MinPossibleValue without a null reference.
            this.ProcessorCoreRatio = new CruiserClientTuningControl();
            this.SliderProcessorCoreRatio.MouseEnter += SliderProcessorCoreRatio_MouseEnter;
            this.SliderProcessorCoreRatio.MouseLeave += SliderProcessorCoreRatio_MouseLeave;
            this.ButtonInfoProcessorCoreRatio.Click += ButtonInfoProcessorCoreRatio_Click;
            this.ButtonInfoCoreVoltage.Click += ButtonInfoCoreVoltage_Click;
            this.ButtonInfoProcessorCacheRatio.Click += ButtonInfoProcessorCacheRatio_Click;
            this.ButtonCloseInfoProcessorCoreRatioPopup.Click += ButtonCloseInfoProcessorCoreRatioPopup_Click;
            this.ButtonCloseInfoCoreVoltagePopup.Click += ButtonCloseInfoCoreVoltagePopup_Click;
            this.ButtonCloseInfoProcessorCacheRatioPopup.Click += ButtonCloseInfoProcessorCacheRatioPopup_Click;
            // Ten entries, so at most ten per-core Ids can be requested from a core count reply.
            this.coreControlcIdDictionary = new Dictionary<CONTROL_ID, string>();
            this.coreControlcIdDictionary.Add(CONTROL_ID.CORE_RATIO_01, "1 Active Core");
            this.coreControlcIdDictionary.Add(CONTROL_ID.CORE_RATIO_02, "2 Active Cores");
            this.coreControlcIdDictionary.Add(CONTROL_ID.CORE_RATIO_03, "3 Active Cores");
            this.coreControlcIdDictionary.Add(CONTROL_ID.CORE_RATIO_04, "4 Active Cores");
            this.coreControlcIdDictionary.Add(CONTROL_ID.CORE_RATIO_05, "5 Active Cores");
            this.coreControlcIdDictionary.Add(CONTROL_ID.CORE_RATIO_06, "6 Active Cores");
            this.coreControlcIdDictionary.Add(CONTROL_ID.CORE_RATIO_07, "7 Active Cores");
            this.coreControlcIdDictionary.Add(CONTROL_ID.CORE_RATIO_08, "8 Active Cores");
            this.coreControlcIdDictionary.Add(CONTROL_ID.CORE_RATIO_09, "9 Active Cores");
            this.coreControlcIdDictionary.Add(CONTROL_ID.CORE_RATIO_10, "10 Active Cores");
            // The tuning data is requested on Loaded rather than here. Loaded can fire again if
            // the page re-enters the visual tree, and each time it re-requests everything.
            this.Loaded += this.PageTunning_Loaded;
        }
              
        /// <summary>
        /// Each info button opens its popup and logs a Tooltips/Click event named after the button.
        /// The two handlers below follow the same pattern.
        /// </summary>
        private void ButtonInfoCoreVoltage_Click(object sender, RoutedEventArgs e)
        {
            this.PopupInfoCoreVoltage.IsOpen = true;
            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Tooltips", "Click", "ButtonInfoCoreVoltage", 0);
        }

        private void ButtonInfoProcessorCoreRatio_Click(object sender, RoutedEventArgs e)
        {
            this.PopupInfoProcessorCoreRatio.IsOpen = true;
            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Tooltips", "Click", "ButtonInfoProcessorCoreRatio", 0);
        }

        private void ButtonInfoProcessorCacheRatio_Click(object sender, RoutedEventArgs e)
        {
            this.PopupInfoProcessorCacheRatio.IsOpen = true;
            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Tooltips", "Click", "ButtonInfoProcessorCacheRatio", 0);
        }

        /// <summary>
        /// Each close button shuts its own popup and logs a Tooltips/Close event. The two handlers
        /// below follow the same pattern.
        /// </summary>
        private void ButtonCloseInfoProcessorCoreRatioPopup_Click(object sender, RoutedEventArgs e)
        {
            this.PopupInfoProcessorCoreRatio.IsOpen = false;
            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Tooltips", "Close", "ButtonCloseInfoProcessorCoreRatioPopup", 0);
        }

        private void ButtonCloseInfoCoreVoltagePopup_Click(object sender, RoutedEventArgs e)
        {
            this.PopupInfoCoreVoltage.IsOpen = false;
            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Tooltips", "Close", "ButtonCloseInfoCoreVoltagePopup", 0);
        }

        private void ButtonCloseInfoProcessorCacheRatioPopup_Click(object sender, RoutedEventArgs e)
        {
            this.PopupInfoProcessorCacheRatio.IsOpen = false;
            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Tooltips", "Close", "ButtonCloseInfoProcessorCacheRatioPopup", 0);            
        }

        /// <summary>
        /// Only the JOYRIDE_TUNNING mode is handled. It shows the pulsating marker, makes hovering
        /// the page open the core ratio slider's tooltip as a tutorial balloon, and marks tutorial
        /// mode so that Apply ends it.
        /// </summary>
        private void Tutorial_TutorialChanged(object sender, TutorialChangedEventArgs e)        
        {                        
           if (e.Mode == TUTORIAL_MODE.JOYRIDE_TUNNING)
            {
                this.PulsatingCircleTuning.Visibility = Visibility.Visible;
                this.MouseEnter += this.PageTunning_MouseEnter;
                this.MouseLeave += this.PageTunning_MouseLeave;      
                this.isTutorialMode = true;
                GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                GAUtil.SendEvent("Tutorial", "Highlighted", "Tune your OMEN", 0);
            }
        }

        /// <summary>
        /// The slider's ToolTip property must hold a ToolTip object, or this cast throws.
        /// </summary>
        private void PageTunning_MouseLeave(object sender, MouseEventArgs e)
        {
            ((ToolTip)this.SliderProcessorCoreRatio.ToolTip).IsOpen = false;
        }       

        /// <summary>
        /// PlacementTarget is set before opening so that the balloon is anchored to the core ratio
        /// slider, not to the page.
        /// </summary>
        private void PageTunning_MouseEnter(object sender, MouseEventArgs e)
        {         
                ((ToolTip)this.SliderProcessorCoreRatio.ToolTip).PlacementTarget = this.SliderProcessorCoreRatio;
                ((ToolTip)this.SliderProcessorCoreRatio.ToolTip).IsOpen = true;
            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Tutorial", "BaloonPoppedUp", "Processor Core Ratio", 0);
        }

        /// <summary>
        /// Function called on Tuning button apply click        
        /// </summary>
        /// <param name="sender"/>The event sender object</param>
        /// <param name="e"/>The event args</param>        
        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {           
            // Ends the tutorial on the first Apply. Unsubscribing MouseEnter stops the balloon
            // from reopening, and TuningFinished hands control back to the tutorial.
            if (this.isTutorialMode)
            {
                this.PulsatingCircleTuning.Visibility = Visibility.Hidden;
                this.MouseEnter -= this.PageTunning_MouseEnter;
                ((ToolTip)this.SliderProcessorCoreRatio.ToolTip).IsOpen = false;
                this.tutorial.TuningFinished();
                this.isTutorialMode = false;
            }

            // The overall ratio is sent only when the slider differs from the active value. The
            // proposal takes DisplayValue parsed back to a number, which the slider handler wrote
            // from the same value.
            if (this.ProcessorCoreRatio != null && this.SliderProcessorCoreRatio.Value != this.ProcessorCoreRatio.ActiveValue)
            {
                CruiserTuningProposal proposal = new CruiserTuningProposal(this.processorCoreRatio.Id, (float)Convert.ToDouble(this.processorCoreRatio.DisplayValue), this.processorCoreRatio.RequiresReboot);
                if (this.pipeClient != null)
                {
                    this.pipeClient.Tuning(proposal);
                }                
            }

            // A row is sent when its DisplayValue text differs from ActiveValue.ToString(). For
            // example, active 45 and display "47" sends 47 and logs an Increase event with value
            // 47.
            if (this.CpuCores != null)
            {
                for (int i = 0; i < this.CpuCores.Count; i++)
                {
                    if (this.CpuCores[i].DisplayValue != this.CpuCores[i].ActiveValue.ToString())
                    {
                        CruiserTuningProposal proposal = new CruiserTuningProposal(this.CpuCores[i].Id, (float)Convert.ToDouble(this.CpuCores[i].DisplayValue), this.CpuCores[i].RequiresReboot);
                        if (this.pipeClient != null)
                        {
                            this.pipeClient.Tuning(proposal);
                        }
                        float tempVal = (float)Convert.ToDouble(CpuCores[i].DisplayValue);

                        // Any change that is not an increase is logged as a Decrease.
                        if (CpuCores[i].ActiveValue < tempVal)
                        {                            
                            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                            GAUtil.SetCustomDimension(28, "Slide");
                            GAUtil.SendEvent("Overclocking", "Increase","Processor Core Ratio", (long)tempVal);
                            
                        }
                        else
                        {                            
                            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                            GAUtil.SetCustomDimension(28, "Slide");
                            GAUtil.SendEvent("Overclocking", "Decrease","Processor Core Ratio", (long)tempVal);

                        }
                    }
                }
            }

            // Voltage is sent from the slider value itself. DisplayValue holds text such as "1.250
            // V" or the localized default label, which would not parse as a number.
            if (this.CoreVotage != null && this.SliderCoreVoltage.Value != this.CoreVotage.ActiveValue)
            {
                CruiserTuningProposal proposal = new CruiserTuningProposal(this.CoreVotage.Id, (float)this.SliderCoreVoltage.Value, this.CoreVotage.RequiresReboot);
                if (this.pipeClient != null)
                {
                    this.pipeClient.Tuning(proposal);
                }

                // The (long) casts below truncate the event value, so 1.25 V is logged as 1.
                float tempVal = (float)SliderCoreVoltage.Value;
                if (CoreVotage.ActiveValue < tempVal)
                {                    
                    GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                    GAUtil.SetCustomDimension(28, "Slide");
                    GAUtil.SendEvent("Overclocking", "Increase","Core Voltage", (long)SliderCoreVoltage.Value);
                }
                else
                {
                    GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                    GAUtil.SetCustomDimension(28, "Slide");
                    GAUtil.SendEvent("Overclocking", "Decrease","Core Voltage", (long)SliderCoreVoltage.Value);
                    
                }
            }
            // The cache ratio is handled like the overall ratio. The Overclocking/Apply event is
            // sent only inside this branch, that is, only when the cache ratio changed.
            if (this.processorCacheRatio != null && this.SliderProcessorCacheRatio.Value != this.processorCacheRatio.ActiveValue)
            {
                CruiserTuningProposal proposal = new CruiserTuningProposal(this.processorCacheRatio.Id, (float)Convert.ToDouble(this.ProcessorCacheRatio.DisplayValue), this.processorCacheRatio.RequiresReboot);
                if (this.pipeClient != null)
                {
                    this.pipeClient.Tuning(proposal);
                }

                float tempVal = (float)SliderProcessorCacheRatio.Value;
                if (processorCacheRatio.ActiveValue < tempVal)
                {                    
                    GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                    GAUtil.SetCustomDimension(28, "Slide");
                    GAUtil.SendEvent("Overclocking", "Increase","Processor Cache Ratio", (long)SliderProcessorCacheRatio.Value);
                }
                else
                {                    
                    GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                    GAUtil.SetCustomDimension(28, "Slide");
                    GAUtil.SendEvent("Overclocking", "Decrease","Processor Cache Ratio", (long)SliderProcessorCacheRatio.Value);
                }  
                GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                GAUtil.SendEvent("Overclocking", "Apply", "/Benchmark", 0);
            }
        }

        /// <summary>
        /// Function called on Tuning button discard click
        /// </summary>
        /// <param name="sender"/>The event sender object</param>
        /// <param name="e"/>The event args</param>
        private void ButtonDsicard_Click(object sender, RoutedEventArgs e)
        {            
            // Resetting each slider to its active value makes its ValueChanged handler rewrite
            // DisplayValue. The pointer is on the Discard button here, so the core ratio slider
            // does not spread its value to the rows.
            if (this.CoreVotage != null)
            {
                this.SliderCoreVoltage.Value = this.CoreVotage.ActiveValue;
            }

            if (this.ProcessorCacheRatio != null)
            {
                this.SliderProcessorCacheRatio.Value = this.ProcessorCacheRatio.ActiveValue;
            }

            if (this.ProcessorCoreRatio != null)
            {
                this.SliderProcessorCoreRatio.Value = this.ProcessorCoreRatio.ActiveValue;
            }

            // Per-core rows have no slider property of their own here, so their text is reset
            // directly.
            for (int i = 0; i < this.CpuCores.Count; i++)
            {
                this.CpuCores[i].DisplayValue = this.CpuCores[i].ActiveValue.ToString();
            }

            // The handlers above already recomputed the buttons, but only for sliders whose value
            // actually moved. This call covers the case where only the rows changed.
            this.UpdateButtonStatus();
            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Overclocking", "DiscardChanges","/Benchmark", 0);
        }

        /// <summary>
        /// Function to check if the values are changed or not from the active value
        /// If the value still the same as active value, the discard and apply button will be disabled        
        /// </summary>
        private void UpdateButtonStatus()
        {
            // hasChanged drives Apply and Discard, and isNotDefault drives Restore To Default.
            // Each check below is skipped once its flag is already true.
            bool hasChanged = false;
            bool isNotDefault = false;            
            if (this.CpuCores != null)
            {
                for (int i = 0; i < this.CpuCores.Count; i++)
                {
                    // A row that differs from its active value counts as both changed and
                    // non-default, and the scan stops there. Otherwise its text is compared with
                    // the default.
                    if (Convert.ToDouble(this.CpuCores[i].DisplayValue) != this.CpuCores[i].ActiveValue)
                    {
                        hasChanged = true;
                        isNotDefault = true;
                        break;
                    }
                    else
                    {
                        if (this.CpuCores[i].DisplayValue != this.CpuCores[i].DefaultValue.ToString())
                        {
                            isNotDefault = true;
                        }
                    }
                }
            }           


            // Snaps the slider value down onto the 0.005 V grid before comparing. For example,
            // 1.253 becomes 1253 (or 1252 after floating error), then 5 × floor(/5) = 1250, then
            // 1.250. A slider at 0 stays 0, which matches a default of 0.
            double coreVol = Math.Floor(Math.Round(SliderCoreVoltage.Value, 3) * 1000);
            coreVol = 5 * Math.Floor(coreVol / 5);
            coreVol = coreVol / 1000;
            coreVol = System.Math.Round(coreVol, 3);
            //Applying the same rounding off logic to intialize value also,Math.Round alone cant help
            if (this.CoreVotage != null && !hasChanged && coreVol != Math.Round(CoreVotage.ActiveValue, 3))
            {                
                hasChanged = true;
            }

            if (this.CoreVotage != null && !isNotDefault && coreVol != Math.Round(CoreVotage.DefaultValue, 3))
            {                
                isNotDefault = true;
            }

            // The cache ratio and core ratio checks compare text. They rely on the double written
            // by the slider handler and the float ActiveValue formatting whole ratios the same
            // way, for example "45".
            if (this.ProcessorCacheRatio != null && !hasChanged)
            {
                if (this.ProcessorCacheRatio.DisplayValue != this.ProcessorCacheRatio.ActiveValue.ToString())
                {
                    hasChanged = true;
                }
            }

            if (this.ProcessorCacheRatio != null && !isNotDefault)
            {
                if (this.ProcessorCacheRatio.DisplayValue != this.ProcessorCacheRatio.DefaultValue.ToString())
                {
                    isNotDefault = true;
                }
            }

            if (this.ProcessorCoreRatio != null && !hasChanged)
            {
                if (this.ProcessorCoreRatio.DisplayValue != this.ProcessorCoreRatio.ActiveValue.ToString())
                {
                    hasChanged = true;
                }
            }

            if (this.ProcessorCoreRatio != null && !isNotDefault)
            {
                if (this.ProcessorCoreRatio.DisplayValue != this.ProcessorCoreRatio.DefaultValue.ToString())
                {
                    isNotDefault = true;
                }
            }

            // Apply and Discard share one flag, so both are enabled only while there is something
            // to send or undo.
            this.ButtonDsicard.IsEnabled = hasChanged;
            this.ButtonApply.IsEnabled = hasChanged;
            this.ButtonRestoreToDefault.IsEnabled = isNotDefault;
        }

        /// <summary>
        /// Function called on sliders value change
        /// </summary>
        /// <param name="sender"/>The event sender object</param>
        /// <param name="e"/>The event args</param>
        private void Slider_ActiveCoresValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Handles the per-core row sliders. Rows are kept non-increasing from index 0 upward:
            // more active cores never get a higher ratio than fewer.
            Slider slider = (Slider)sender;
            // While Minimum, Maximum and Value bind in turn, WPF coerces Value into the range.
            // That is not a change of the row, so it must not overwrite DisplayValue.
            if (DependencyPropertyHelper.GetValueSource(slider, Slider.ValueProperty).IsCoerced)
            {
                return;
            }

            // Tag must hold the row's index in CpuCores, as a value Convert.ToInt16 can parse.
            int indexCurrentChanged = Convert.ToInt16(slider.Tag);
            this.CpuCores[indexCurrentChanged].DisplayValue = slider.Value.ToString();

            // Walks toward index 0 and raises each lower row to at least the row after it. For
            // example, rows [45,44,43,42] with row 2 set to 46 become [46,46,46,42].
            for (int i = Convert.ToInt16(slider.Tag); i > 0; i--)
            {
                if (Convert.ToDouble(this.CpuCores[i - 1].DisplayValue) < Convert.ToDouble(this.CpuCores[i].DisplayValue))
                {
                    this.CpuCores[i - 1].DisplayValue = this.CpuCores[i].DisplayValue;
                }
            }

            // Walks toward the end and lowers each higher row to at most the row before it. For
            // example, [45,40,43,42] after setting row 1 to 40 becomes [45,40,40,40].
            for (int i = Convert.ToInt16(slider.Tag); i < this.CpuCores.Count - 1; i++)
            {
                if (Convert.ToDouble(this.CpuCores[i].DisplayValue) < Convert.ToDouble(this.CpuCores[i + 1].DisplayValue))
                {
                    this.CpuCores[i + 1].DisplayValue = this.CpuCores[i].DisplayValue;
                }
            }

            // The last row mirrors into the overall core ratio slider. The pointer is not over
            // that slider, so its handler updates only ProcessorCoreRatio.DisplayValue and does
            // not overwrite the rows.
            if (indexCurrentChanged == this.CpuCores.Count - 1)
            {
                this.SliderProcessorCoreRatio.Value = slider.Value;
            }

            this.UpdateButtonStatus();
        }

        private void SliderProcessorCoreRatio_MouseLeave(object sender, MouseEventArgs e)
        {
            this.isSliderProcessorCoreRatioMouseEnter = false;
        }

        private void SliderProcessorCoreRatio_MouseEnter(object sender, MouseEventArgs e)
        {
            this.isSliderProcessorCoreRatioMouseEnter = true;
        }

        /// <summary>
        /// Function called on sliders slider ProcessorCoreRatio value change
        /// </summary>
        /// <param name="sender"/>The event sender object</param>
        /// <param name="e"/>The event args</param>
        private void SliderProcessorCoreRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A user drag of this slider sets every per-core row to the same ratio. Values set
            // from code update only ProcessorCoreRatio.DisplayValue.
            if (this.ProcessorCoreRatio != null)
            {
                this.ProcessorCoreRatio.DisplayValue = e.NewValue.ToString();
                if (this.isSliderProcessorCoreRatioMouseEnter)
                {
                    for (int i = 0; i < this.CpuCores.Count; i++)
                    {
                        this.CpuCores[i].DisplayValue = this.ProcessorCoreRatio.DisplayValue;
                    }
                }

                this.UpdateButtonStatus();
            }
        }

        /// <summary>
        /// Function called on sliders CoreVoltage value change
        /// </summary>
        /// <param name="sender"/>The event sender object</param>
        /// <param name="e"/>The event args</param>
        private void SliderCoreVoltage_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A slider value of 0 means the default voltage and shows the localized default label.
            // Any other value is formatted with three decimals, for example 1.25 becomes "1.250
            // V".
            if (this.CoreVotage != null)
            {
                if (e.NewValue == 0)
                {
                    this.CoreVotage.DisplayValue = this.Resources["LangOCDefault"].ToString();
                }
                else
                {
                    this.CoreVotage.DisplayValue = e.NewValue.ToString("F3") + " V";
                }

                this.UpdateButtonStatus();
            }
        }

        /// <summary>
        /// Function called on sliders ProcessorCacheRatio value change
        /// </summary>
        /// <param name="sender"/>The event sender object</param>
        /// <param name="e"/>The event args</param>
        private void SliderProcessorCacheRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Keeps the cache ratio text in step with the slider so that Apply and
            // UpdateButtonStatus see the new value.
            if (this.ProcessorCacheRatio != null)
            {
                this.ProcessorCacheRatio.DisplayValue = e.NewValue.ToString();
                this.UpdateButtonStatus();
            }
        }

        /// <summary>
        /// Function called on Page loaded
        /// It request all parameter of tuning
        /// </summary>
        /// <param name="sender"/>The event sender object</param>
        /// <param name="e"/>The event args</param>
        private void PageTunning_Loaded(object sender, RoutedEventArgs e)
        {
            // Three control requests plus the core count request. Each reply arrives separately
            // through PipeClient_DataReceived, in whatever order the other side sends them.
            this.pipeClient.GetTuningControl((uint)CONTROL_ID.PROCESSOR_CORE_RATIO);
            this.pipeClient.GetTuningControl((uint)CONTROL_ID.PROCESSOR_VOLTAGE_OVERRIDE_TARGET);
            this.pipeClient.GetTuningControl((uint)CONTROL_ID.PROCESSOR_CACHE_RATIO);
            this.pipeClient.GetPhysicalCores();
        }

        /// <summary>
        /// Function called on layout mode changed
        /// </summary>
        /// <param name="sender"/>The event sender object</param>
        /// <param name="e"/>The event args</param>
        private void Changed_LayoutChanged(object sender, LayoutChangedEventArgs e)
        {
            // Only the RESTORE_TO_DEFAULT_OK mode acts. It sends every known control's
            // DefaultValue, whether or not it differs, and leaves the sliders to move when new
            // replies arrive.
            if (e.Mode == LAYOUT_MODE.RESTORE_TO_DEFAULT_OK)
            {
                if (this.ProcessorCoreRatio != null)
                {
                    CruiserTuningProposal proposal = new CruiserTuningProposal(this.processorCoreRatio.Id, this.processorCoreRatio.DefaultValue, this.processorCoreRatio.RequiresReboot);
                    if (this.pipeClient != null)
                    {
                        this.pipeClient.Tuning(proposal);
                    }
                }

                if (this.CoreVotage != null)
                {
                    CruiserTuningProposal proposal = new CruiserTuningProposal(this.CoreVotage.Id, this.CoreVotage.DefaultValue, this.CoreVotage.RequiresReboot);
                    if (this.pipeClient != null)
                    {
                        this.pipeClient.Tuning(proposal);
                    }
                }

                if (this.CpuCores != null)
                {
                    for (int i = 0; i < this.CpuCores.Count; i++)
                    {
                        CruiserTuningProposal proposal = new CruiserTuningProposal(this.CpuCores[i].Id, this.CpuCores[i].DefaultValue, this.CpuCores[i].RequiresReboot);
                        if (this.pipeClient != null)
                        {
                            this.pipeClient.Tuning(proposal);
                        }
                    }
                }

                if (this.processorCacheRatio != null)
                {
                    CruiserTuningProposal proposal = new CruiserTuningProposal(this.processorCacheRatio.Id, this.processorCacheRatio.DefaultValue, this.processorCacheRatio.RequiresReboot);
                    if (this.pipeClient != null)
                    {
                        this.pipeClient.Tuning(proposal);
                    }
                }
            }
        }

        /// <summary>
        /// Function called on click LabelMoreOption
        /// </summary>
        /// <param name="sender"/>The event sender object</param>
        /// <param name="e"/>The event args</param>
        private void LabelMoreOption_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Entering advanced mode locks the overall core ratio controls, because the per-core
            // rows now drive it. The label's binding is swapped for a fixed copy of the current
            // DisplayValue, so the label does not follow the slider while the rows are edited.
            if (!this.isAdvanceMode)
            {
                this.layoutMode.LayoutAdvanceMode();
                this.LabelMoreOption.Content = this.Resources["LangOCShowlessoptions"].ToString();
                SliderProcessorCoreRatio.IsSelectionRangeEnabled = false;
                SliderProcessorCoreRatio.IsEnabled = false;
                LabelProcessorCoreRatio.IsEnabled = false;
                LabelProcessorCoreRatioX.IsEnabled = false;
                // The binding is saved before it is cleared so the else branch can restore it. The
                // else branch assumes this branch ran first.
                binding = BindingOperations.GetBinding(LabelProcessorCoreRatio, ContentControl.ContentProperty);
                BindingOperations.ClearBinding(LabelProcessorCoreRatio, ContentControl.ContentProperty);
                LabelProcessorCoreRatio.Content = ProcessorCoreRatio.DisplayValue.ToString();
                ButtonProcessorCoreRatioIncrease.IsEnabled = false;
                ButtonProcessorCoreRatioDecrease.IsEnabled = false;
                GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                GAUtil.SendEvent("Overclocking", "ShowMoreOptions","/Benchmark", 0);
            }
            else
            {
                this.layoutMode.LayoutNormalMode();
                this.LabelMoreOption.Content = this.Resources["LangOCShowmoreoptions"].ToString();
                SliderProcessorCoreRatio.IsSelectionRangeEnabled = true;
                SliderProcessorCoreRatio.IsEnabled = true;
                LabelProcessorCoreRatio.IsEnabled = true;
                LabelProcessorCoreRatioX.IsEnabled = true;
                BindingOperations.SetBinding(LabelProcessorCoreRatio, ContentControl.ContentProperty, binding);                
                ButtonProcessorCoreRatioIncrease.IsEnabled = true;
                ButtonProcessorCoreRatioDecrease.IsEnabled = true;
                GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                GAUtil.SendEvent("Overclocking", "ShowLessOptions","/Benchmark", 0);
            }

            // Flipped after the branch, so the branch always reflects the mode being left.
            this.isAdvanceMode = !this.isAdvanceMode;
        }
        
        /// <summary>
        /// Function to handle data recived from Daashboard through pipes
        /// </summary>
        /// <param name="sender"/>The event sender object</param>
        /// <param name="e"/>The PipeData</param>
        private void PipeClient_DataReceived(object sender, PipeClient.PipeData rc)
        {
            // A count reply holds a UInt32 at offset 0. The rows are cleared and one request is
            // sent per core Id, in dictionary key order. The count must not exceed the ten keys,
            // because controlIds is indexed directly.
            if (rc.commandId == (ushort)COMMAND_ID.GET_TUNING_USENUM_EX)
            {
                uint size = (uint)CruiserUtility.Utility.RawDeserialize(rc.Data, 0, typeof(System.UInt32));
                CpuCores.Clear();
                List<CONTROL_ID> controlIds = new List<CONTROL_ID>(this.coreControlcIdDictionary.Keys);
                for (int i = 0; i < size; i++)
                {
                    this.pipeClient.GetTuningControl((uint)controlIds[i]);
                }
            }
            else if (rc.commandId == (ushort)COMMAND_ID.GET_TUNING_CONTROLSETTING_EX)
            {
                // A control-setting reply holds the Id at offset 0 and a flag byte at offset 9.
                // When the flag is nonzero, the full settings for that Id are requested again, and
                // Ids not listed below are ignored.
                uint id = (uint)CruiserUtility.Utility.RawDeserialize(rc.Data, 0, typeof(System.UInt32));
                if (Convert.ToBoolean((byte)CruiserUtility.Utility.RawDeserialize(rc.Data, 9, typeof(byte))))
                {
                    switch (id)
                    {
                        case (uint)CONTROL_ID.PROCESSOR_VOLTAGE_OVERRIDE_TARGET:
                        case (uint)CONTROL_ID.PROCESSOR_CORE_RATIO:
                        case (uint)CONTROL_ID.CORE_RATIO_01:
                        case (uint)CONTROL_ID.CORE_RATIO_02:
                        case (uint)CONTROL_ID.CORE_RATIO_03:
                        case (uint)CONTROL_ID.CORE_RATIO_04:
                        case (uint)CONTROL_ID.CORE_RATIO_05:
                        case (uint)CONTROL_ID.CORE_RATIO_06:
                        case (uint)CONTROL_ID.CORE_RATIO_07:
                        case (uint)CONTROL_ID.CORE_RATIO_08: 
                        case (uint)CONTROL_ID.CORE_RATIO_09: 
                        case (uint)CONTROL_ID.CORE_RATIO_10:
                            if (pipeClient != null)
                            {
                                this.pipeClient.GetTuningControl(id);
                            }                            
                            break;
                        case (uint)CONTROL_ID.PROCESSOR_CACHE_RATIO:
                            if (pipeClient != null)
                            {
                                this.pipeClient.GetTuningControl((UInt32)CONTROL_ID.PROCESSOR_CACHE_RATIO);
                            }                                                       
                            break;
                    }
                }
            }
            else if (rc.commandId == (ushort)COMMAND_ID.GET_TUNING_CONTROLSETTING_ALL_EX)
            {
                CruiserClientTuningControl controlSetting = new CruiserClientTuningControl();
                controlSetting.Id = (uint)CruiserUtility.Utility.RawDeserialize(rc.Data, 0, typeof(System.UInt32));
                controlSetting.DefaultValue = (float)CruiserUtility.Utility.RawDeserialize(rc.Data, 4, typeof(System.Single));
                controlSetting.ActiveValue = (float)CruiserUtility.Utility.RawDeserialize(rc.Data, 8, typeof(System.Single));
                controlSetting.RequiresReboot = Convert.ToBoolean((byte)CruiserUtility.Utility.RawDeserialize(rc.Data, 12, typeof(byte)));
                controlSetting.ReadOnly = Convert.ToBoolean((byte)CruiserUtility.Utility.RawDeserialize(rc.Data, 13, typeof(byte)));
                controlSetting.Enabled = Convert.ToBoolean((byte)CruiserUtility.Utility.RawDeserialize(rc.Data, 14, typeof(byte)));
                controlSetting.Ratio = (float)CruiserUtility.Utility.RawDeserialize(rc.Data, 15, typeof(System.Single));
                controlSetting.TrailLength = (uint)CruiserUtility.Utility.RawDeserialize(rc.Data, 19, typeof(System.UInt32));
                controlSetting.MinPossibleValue = (float)CruiserUtility.Utility.RawDeserialize(rc.Data, 23, typeof(System.Single));
                controlSetting.MaxPossibleValue = (float)CruiserUtility.Utility.RawDeserialize(rc.Data, 27, typeof(System.Single));
                int controlType = (int)CruiserUtility.Utility.RawDeserialize(rc.Data, 31, typeof(System.Int32));
                switch (controlSetting.Id)
                {
                    case (uint)CONTROL_ID.PROCESSOR_VOLTAGE_OVERRIDE_TARGET:
                        // Each case sets the property before moving its slider, so the slider
                        // handler writes into the new control. If the voltage slider value
                        // actually changes, the handler also rewrites this text into the F3 form.
                        controlSetting.DisplayValue = controlSetting.ActiveValue != 0 ? controlSetting.ActiveValue.ToString() + " V" : this.Resources["LangOCDefault"].ToString();
                        this.CoreVotage = controlSetting;
                        this.SliderCoreVoltage.Value = this.CoreVotage.ActiveValue;
                        break;
                    case (uint)CONTROL_ID.PROCESSOR_CORE_RATIO:
                        controlSetting.DisplayValue = controlSetting.ActiveValue.ToString();
                        // Per-core and overall replies can arrive in either order. This applies an
                        // earlier per-core minimum, and the per-core case below pushes a later one
                        // into the existing ProcessorCoreRatio.
                        if (this.minCorevalue > 0)
                        {
                            controlSetting.MinPossibleValue = this.minCorevalue;
                        }

                        this.ProcessorCoreRatio = controlSetting;
                        this.SliderProcessorCoreRatio.Value = this.ProcessorCoreRatio.ActiveValue;
                        break;
                    case (uint)CONTROL_ID.CORE_RATIO_01:
                    case (uint)CONTROL_ID.CORE_RATIO_02:
                    case (uint)CONTROL_ID.CORE_RATIO_03:
                    case (uint)CONTROL_ID.CORE_RATIO_04:
                    case (uint)CONTROL_ID.CORE_RATIO_05:
                    case (uint)CONTROL_ID.CORE_RATIO_06:
                    case (uint)CONTROL_ID.CORE_RATIO_07:
                    case (uint)CONTROL_ID.CORE_RATIO_08:
                    case (uint)CONTROL_ID.CORE_RATIO_09:
                    case (uint)CONTROL_ID.CORE_RATIO_10:
                        // The dictionary lookup cannot miss here, because this case lists exactly
                        // the dictionary's keys.
                        controlSetting.DisplayName = this.coreControlcIdDictionary[(CONTROL_ID)controlSetting.Id];
                        controlSetting.DisplayValue = controlSetting.ActiveValue.ToString();
                        this.minCorevalue = controlSetting.MinPossibleValue;
                        this.ProcessorCoreRatio.MinPossibleValue = controlSetting.MinPossibleValue;
                        bool found = false;
                        // A repeated Id replaces its row in place, which raises a Replace
                        // notification for the bound row. A new Id is appended.
                        for (int i = 0; i < this.CpuCores.Count; i++)
                        {
                            if (controlSetting.Id == this.CpuCores[i].Id)
                            {
                                this.CpuCores[i] = controlSetting;
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            this.CpuCores.Add(controlSetting);
                        }                        

                        break;
                    case (uint)CONTROL_ID.PROCESSOR_CACHE_RATIO:
                        controlSetting.DisplayValue = controlSetting.ActiveValue.ToString();
                        ProcessorCacheRatio = controlSetting;
                        SliderProcessorCacheRatio.Value = ProcessorCacheRatio.ActiveValue;
                        break;
                }
                // Recomputes the buttons after every full reply, since active and default values
                // may have changed.
                this.UpdateButtonStatus();
            }
        }

        /// <summary>
        /// Function called on UI property change
        /// </summary>
        /// <param name="propertyName"/>The name of the property changed</param>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Function called on LayoutMode restore to default
        /// Change the UI mode to RestoreToDefault
        /// </summary>
        /// <param name="sender"/>The event sender object</param>
        /// <param name="e"/>The event args</param>
        private void ButtonRestoreToDefault_Click(object sender, RoutedEventArgs e)
        {
            // Only switches the layout into its restore mode. The default values are sent later by
            // Changed_LayoutChanged when RESTORE_TO_DEFAULT_OK arrives.
            this.layoutMode.LayoutRestoreToDefaultMode();
            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Overclocking", "RestoreDefaults", "ByUser", 0);
        }        
    }
}
