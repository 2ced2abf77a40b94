/*
 * Shows a setting's data-log options as a list of checkboxes and treats them as one bit-mask
 * value, with estimated recording times that change as boxes are checked. Setup reads the
 * setting's options once: a few special titles change the layout or mode, and every other option
 * becomes a checkbox whose Tag holds its option. The mask moves between the checkboxes and the
 * settings file through LoadSetting and StoreSetting, and between the checkboxes and controller
 * memory bytes through SetFromMemoryArea and GetData. Each check or uncheck refreshes the time
 * estimate and asks AppData to recompute which other settings are disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents {
    /// <summary>
    /// Interaction logic for DataLogEnabledV2.xaml
    /// </summary>
    public partial class DataLogEnabledV2 : UserControl {
        private DataLogEnabledV2Component _component;


        /// <summary>
        /// Key under which the mask is read from and written to the settings file; it is the
        /// option's English title.
        /// </summary>
        private string _name;

        /// <summary>
        /// Sum of the values of the options marked DefaultValue; SetDefault applies this mask, and
        /// SetFromMemoryArea takes its high byte when memory holds only one byte.
        /// </summary>
        private int _default;
        private bool _deltaLogging;
        private bool _extendedLog;
        private bool _smartTimeEstimation;

        private double _datalogSize = 21 * 1024;// 21504 // setting default to make comp more robust if setting data is missing
        private double _magicalCompressionRate = 1.85; // I have no clue why there is a compression rate for any of this, but it's accurate. Keeping as magical to see who has a better explanation.
        /// <summary>
        /// Stays at -1 until the SetDataLogFrequency setter is called; only the smart estimate uses
        /// it.
        /// </summary>
        private double _dataLogFrequency = -1;


        private List<CheckBox> _dataLogPoints;


        /// <summary>
        /// The list must exist before Setup fills it, and InitializeComponent must run before Setup
        /// because Setup uses the named controls. SetDefault comes last so the checkboxes exist,
        /// and checking them fires Option_Checked.
        /// </summary>
        public DataLogEnabledV2(DataLogEnabledV2Component component) {
            this._component = component;

            _dataLogPoints = new List<CheckBox>();


            this.InitializeComponent();
            Setup();


            LocalizeForm();
            SetDefault();
        }

        private void Setup() {
            _name = _component.Setting.Base.Title.GetEnText();
            _deltaLogging = true;

            lblEstTimeHeader.Content = AppData.Instance.MultiLang.GetStringByID("appRecTime");

            grpLogginDuration.Visibility = Visibility.Hidden;
            grpLogginDurationGrid.Visibility = Visibility.Visible;

            //Load up datalog options
            foreach ( ControllerSettingOption controllerSettingOption in _component.Setting.Base.Options.OrderBy( a => a.Value ) ) {

                switch ( controllerSettingOption.Title.GetEnText() ) {
                    case "DATALOGSIZE":
                        _datalogSize = controllerSettingOption.Value;
                        _component.DatalogSize = (int)_datalogSize;
                        break;
                    case "SLIM_MAMBA_STYLE":
                        grpLogginDuration.Visibility = Visibility.Visible;
                        grpLogginDurationGrid.Visibility = Visibility.Hidden;
                        grdColEstimates.Width = new GridLength( 0 );
                        grdRowEstimates.Height = new GridLength( 110 );
                        Width = 400;
                        break;
                    case "SMART_ESTIMATED_TIME":
                        _smartTimeEstimation = true;
                        // Stores this component in a static field of SettingComponent, so other
                        // code can reach it, presumably to pass in the sample frequency.
                        SettingComponent.DatalogEnabledSettingComp = this._component;
                        break;
                    default:
                        CheckBox cb = new CheckBox();
                        cb.Content = controllerSettingOption.Title.GetText();
                        cb.Tag = controllerSettingOption;
                        cb.Checked += Option_Checked;
                        cb.Unchecked += Option_Checked;
                        cb.Style = (Style)this.FindResource("checkStyle");
                        // Default-on values are added together, so options with distinct bits give
                        // a combined mask, e.g. 1 and 4 give 5.
                        if ( controllerSettingOption.DefaultValue )
                            _default += (int)controllerSettingOption.Value;

                        _dataLogPoints.Add(cb);
                        spCheckboxList.Children.Add(cb);

                        if (controllerSettingOption.Value > 255) // Anything over FF (255) is used to indicate we are in extended mode
                            _extendedLog = true;

                        break;
                }


            } // End Load up datalog options
        } // End Setup

        /// <summary>
        /// Update estimated time after each setting checkbox update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Option_Checked( object sender, RoutedEventArgs e ) {
            UpdateEstimatedTime();
            AppData.Instance.UpdateDisabledSettings();
        }

        public void UpdateEstimatedTime() {
            // Delta logging counts as one logged point, and extended mode adds one more. Each
            // checked box adds one.
            int total = _deltaLogging ? 1 : 0;
            foreach ( CheckBox item in _dataLogPoints )
                if ( item.IsChecked == true )
                    total++;

            if ( _extendedLog )
                total++;

 

            if ( total > 0 ) {
                if ( _deltaLogging ) {
                    if ( _smartTimeEstimation ) {
                        if ( _dataLogFrequency == 0 ) {// logging disabled
                            lblEstTimeHeader.Content = AppData.Instance.MultiLang.GetStringByID("LoggingDisabled");
                            lblEstTime.Content = "";
                            return;
                        }
                        lblEstTimeHeader.Content = AppData.Instance.MultiLang.GetStringByID("EstimatedTime") + ": ";
                        // The buffer size is shared among the points, divided by the frequency and
                        // multiplied by the compression rate. For example, 21504 bytes, 3 points
                        // and 2 Hz give 21504/3/2*1.85 = 6630.4, which rounds to 6630 s and shows
                        // as 01:50:30.
                        lblEstTime.Content = TimeSpan.FromSeconds(Math.Round( _datalogSize / total / _dataLogFrequency * _magicalCompressionRate )).ToString() + " " + AppData.Instance.MultiLang.GetStringByID("At") + " " + _dataLogFrequency.ToString() + "Hz";
                        return;
                    }


                    // Fixed table for 1, 2, 5 and 10 Hz. With 21504 bytes and 3 points, 1 Hz gives
                    // 7168*1.85 = 13260.8, which rounds to 13261 s and shows as 03:41:01.
                    lbl1hzTime.Content = TimeSpan.FromSeconds( Math.Round( _datalogSize / total * _magicalCompressionRate ) ).ToString();
                    lbl2hzTime.Content = TimeSpan.FromSeconds( Math.Round( _datalogSize / total / 2 * _magicalCompressionRate ) ).ToString();
                    lbl5hzTime.Content = TimeSpan.FromSeconds( Math.Round( _datalogSize / total / 5 * _magicalCompressionRate ) ).ToString();
                    lbl10hzTime.Content = TimeSpan.FromSeconds( Math.Round( _datalogSize / total / 10 * _magicalCompressionRate ) ).ToString();
                } else {
                    // Without delta logging the compression rate is left out, so each row is just
                    // size / points / Hz.
                    lbl1hzTime.Content = TimeSpan.FromSeconds( Math.Round( _datalogSize / total ) ).ToString();
                    lbl2hzTime.Content = TimeSpan.FromSeconds( Math.Round( _datalogSize / total / 2.0 ) ).ToString();
                    lbl5hzTime.Content = TimeSpan.FromSeconds( Math.Round( _datalogSize / total / 5.0 ) ).ToString();
                    lbl10hzTime.Content = TimeSpan.FromSeconds( Math.Round( _datalogSize / total / 10.0 ) ).ToString();
                }

               
            }
        }

        #region IComponentImplementation

        public void Disable( bool disable ) {
        }


        /// <summary>
        /// Loads the settings that were found in the current settings file from memory.
        /// </summary>
        public void LoadSetting( Props settings, bool remove ) {

            // On a missing key the checkboxes are reset to the default before the exception is
            // thrown, so the caller sees the error but the form is already at defaults. A
            // non-numeric value makes Int32.Parse throw instead.
            string settingValue = settings.GetProperty(_name);
            if (settingValue == null) {
                SetDefault();
                throw new Exception("No value to set '" + _name + ".'");
            }
            SetCurrentVal(Int32.Parse(settingValue));
            

            // The property is removed only after the value has been parsed and applied.
            if ( remove )
                settings.RemoveProperty( _name );


        }

        public void LocalizeForm() {
            var ui = AppData.Instance.MultiLang;
                
            grpEnableLogging.Header = ui.GetStringByID("EnableLoggingFortheFollowing");

            // Checkbox captions are rebuilt from their option titles so they follow the current
            // language.
            foreach ( CheckBox option in _dataLogPoints ) {
                if ( option.Tag != null ) {
                    ControllerSettingOption controllerSettingOption = option.Tag as ControllerSettingOption;
                    if ( controllerSettingOption != null )
                        option.Content = controllerSettingOption.Title.GetText();
                }
            }

            grpLogginDurationGrid.Header = ui.GetStringByID("LoggingDuration");
            tbSampleFreq.Text = ui.GetStringByID("SampleFrequency");
            tbMaxRecordingTime.Text = ui.GetStringByID("MaximumRecordingTime");
            tbDeltaExplanation.Text = ui.GetStringByID("durTxt");



            grpLogginDuration.Header = ui.GetStringByID("LoggingDuration");

            UpdateEstimatedTime();


        }


        public void RealTimeSettingsUpdate() {
        }


        public void SetFromMemoryArea( byte[] memoryArea ) {
            // Used as the high and low byte when memory does not supply them. In single-byte mode
            // only b1 is replaced, so b2 keeps the default's high byte, e.g. 0x01 for a default of
            // 0x0105.
            int b1 = ( _default & 0xFF );
            int b2 = ( _default & 0xFF00 ) >> 8;
            if(_extendedLog)
            {
                List<byte> bytes = new List<byte>();
                // In extended mode one byte is read per listed address. The first is the low byte
                // and the second the high byte.
                foreach ( int address in _component.Setting.Base.MemoryAddressList ) {
                    bytes.Add( memoryArea[address] );
                }

                b1 = bytes[0];
                b2 = bytes[1];
            } else {
                b1 = SettingComponent.FromCygnalByte( memoryArea, _component.Setting.Base.Address );
            }
           
            // Rebuilds the 16-bit mask. For example, b2 = 0x01 and b1 = 0x05 give 0x0105 = 261.
            SetCurrentVal( ((b2 & 0xFF) <<8) | (b1 & 0xFF)); 
        }

        public void SetCurrentVal( int val ) {
            foreach ( CheckBox cb in _dataLogPoints ) {
                if ( cb.Tag != null ) {
                    ControllerSettingOption controllerSettingOption = cb.Tag as ControllerSettingOption;
                    if ( controllerSettingOption != null && cb.IsEnabled) {
                        // A box is checked only when all of its option's bits are set. With val 5,
                        // options 1 and 4 are checked and option 2 is not. Disabled boxes keep
                        // their current state.
                        cb.IsChecked = ( val & controllerSettingOption.Value ) == controllerSettingOption.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the default value for the component that will be stored in the settings file.
        /// </summary>
        public void SetDefault() {
            SetCurrentVal(_default);
        }


        public void SetDisabledValue() {

        }

        /// <summary>
        /// Stores the current setting of this setting component in to the settings property file
        /// </summary>
        public void StoreSetting(Props settings) {
            settings.SetProperty(_name, GetCurrentVal().ToString());
        }

        public string GetDisabledSettingKeyList() {
            // Each checked option adds its DisablesSettings string and each unchecked option adds
            // its EnablesSettings string, skipping empty ones. The result is comma-joined and is
            // an empty string when nothing applies.
            List<string> keyList = new List<string>();
            foreach ( CheckBox item in _dataLogPoints ) {
                if ( item.Tag != null ) {
                    ControllerSettingOption controllerSettingOption = item.Tag as ControllerSettingOption;
                    if ( controllerSettingOption != null ) {
                        if ( item.IsChecked == true ) {
                            if ( controllerSettingOption.DisablesSettings != null && controllerSettingOption.DisablesSettings.Length > 0 ) {
                                keyList.Add( controllerSettingOption.DisablesSettings );

                            }
                        } else if ( controllerSettingOption.EnablesSettings != null && controllerSettingOption.EnablesSettings.Length > 0 ) {
                            keyList.Add( controllerSettingOption.EnablesSettings );


                        }
                    }
                }
            }
            return string.Join(",", keyList);
        }

        #endregion IComponentImplementation

        public bool RealTimeUpdate() {
            return false;
        }

        public bool MemoryUpdate() {
            return true;
        }

        public byte[] GetData() {
            int val = GetCurrentVal();
            // SeparateBytes returns the low byte then the high byte. Any other data type returns
            // only the low byte, so bits above 255 are not written.
            if(_component.Setting.Base.DataType == SettingDataType.SeparateBytes) {
                return new byte[] { (byte)( val & 0xFF ), (byte)( ( val & 0xFF00 ) >> 8 ) };
            }

            return new byte[] { (byte)( val & 0xFF ) };
        }


        /// <summary>
        /// Adds up the values of the boxes that are both checked and enabled. This is the same mask
        /// that SetCurrentVal decodes, so disabled options never add to it.
        /// </summary>
        public int GetCurrentVal() {
            int val = 0;
            foreach ( CheckBox cb in _dataLogPoints ) {
                if(cb.Tag != null ) {
                    ControllerSettingOption controllerSettingOption = cb.Tag as ControllerSettingOption;
                    if(controllerSettingOption != null ) {
                        if ( cb.IsChecked == true && cb.IsEnabled ) {
                            val += (int)controllerSettingOption.Value;
                        }
                    }
                }
            }
            return val;
        }


        /// <summary>
        /// Write-only: setting the frequency immediately recomputes the estimate. A value of 0
        /// shows the logging-disabled text in smart mode.
        /// </summary>
        public double SetDataLogFrequency {
            set {
                _dataLogFrequency = value;
                UpdateEstimatedTime();
            }
        }

        /// <summary>
        /// Returns y unchanged, so the setting takes no space on the printed page.
        /// </summary>
        public float PrintSetting( System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing ) {
            return y;
        }
    }
}
