/*
 * Backs the tabbed options dialog. It keeps one LEControlPanelOptions record, fills the controls
 * from it, and, when read through LEOptions, parses the controls back into it. Millisecond values
 * appear twice: in a text box, and in a paired integer TrackBar whose scale is the value times
 * 1000. The two are matched by swapping the name prefixes tbOptions and trbOptions, and each edit
 * of one rewrites the other rounded to the bar's tick step. Defaults, XML files and Cancel all go
 * through UpdateControlsFromOptions and then UpdateTrackBars, while OK raises OptionsHaveChanged
 * before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using UlpbtUtils;
using Ulpbt;

namespace LEControlPanel
{
    public partial class frmLEControlOptionsTabs : Form
    {
        /// <summary>
        /// Backing delegate for OptionsHaveChanged. The explicit add and remove accessors merge and
        /// split handlers on it with Delegate.Combine and Delegate.Remove, and btnOptionsOk_Click
        /// invokes it directly.
        /// </summary>
        private LEOptionsHaveChanged optionsHaveChangedHandler;
		public event LEOptionsHaveChanged OptionsHaveChanged
		{
            add { optionsHaveChangedHandler = (LEOptionsHaveChanged)Delegate.Combine(optionsHaveChangedHandler, value); }
            remove { optionsHaveChangedHandler = (LEOptionsHaveChanged)Delegate.Remove(optionsHaveChangedHandler, value); }
		}

        /// <summary>
        /// Set once in the constructor. Its ShowAdvertiserControls flag decides which tabs stay and
        /// whether the advertising interval box joins the trackbar sync list.
        /// </summary>
        private CommandlineArgumentParser argumentParser = null;
        /// <summary>
        /// Only the property below reads or writes this flag; tab removal and list building consult
        /// argumentParser instead.
        /// </summary>
        private bool showAdvertiserControls = false;

        public bool ShowAdvertiserControls { get { return showAdvertiserControls; } set { showAdvertiserControls = value; } }

        /// <summary> Class defining available options</summary>
        public class LEControlPanelOptions
        {
            /// <summary>
            /// ScanInterval, ScanWindow and the connection scan, interval and timeout fields hold
            /// milliseconds as typed into their text boxes.
            /// </summary>
            public double ScanInterval;
            public double ScanWindow;
            /// <summary>
            /// This form produces 0x00 for connectable and 0x03 for non-connectable;
            /// SetAdvertisingType also accepts 0x01 and 0x02.
            /// </summary>
            public byte AdvertisingType;
            /// <summary>
            /// Built from the three channel check boxes; the default 0x7 has all three low bits
            /// set, matching the three boxes the designer checks.
            /// </summary>
            public byte AdvertisingChannels;
            public double AdvertisingInterval;
            /// <summary>
            /// True means active scanning and false passive, taken from the Active radio button.
            /// </summary>
            public bool ScanType;
            public DiscoveryViewType DiscoveryViewType;
            public double ConnectionScanInterval;
            public double ConnectionScanWindow;
            public double ConnectionInterval;
            public double ConnectionSupervisionTimeout;
            /// <summary>
            /// A count rather than a time: its text box has no ms label and its trackbar steps by
            /// whole units, so 2.4 typed in is shown back as 2.
            /// </summary>
            public double ConnectionSlaveLatency;
            /// <summary>
            /// 0x00 is public and 0x01 random, as UpdateControlsFromOptions maps them onto the two
            /// radio buttons.
            /// </summary>
            public byte OwnAddressType;
            /// <summary>
            /// Written only while Random is selected; when it is null, filling the controls leaves
            /// the combo box text as it is.
            /// </summary>
            public string OwnPrivateAddress;
            public IoCapabilitiesEnum IoCapabilities;
            public bool OobKeyPresent;
            /// <summary>
            /// The Low radio button maps to LogVerbosity.None, not to a value named Low.
            /// </summary>
            public LogVerbosity LogLevel;
            public int Baudrate;
            public SerialPortFilterEnum SerialPortFilter;
            public bool AutoConnectionUpdateResponse;
            public AutoConnectionIntervalEnum AutoConnectonInterval;

            public LEControlPanelOptions()
            {
            }
        }
        
        /// <summary>
        /// The last accepted options. The controls may hold newer edits until LEOptions or
        /// UpdateOptionsFromControls copies them in.
        /// </summary>
        LEControlPanelOptions options = new LEControlPanelOptions();
        /// <summary>
        /// Reading parses the controls into options first and returns options whether or not
        /// parsing succeeded, so an invalid entry yields the previous values after an error box.
        /// Writing refreshes the controls but not the trackbar positions.
        /// </summary>
        public LEControlPanelOptions LEOptions { get { UpdateOptionsFromControls(); return options; } set { options = value; UpdateControlsFromOptions(options); } }
        /// <summary>
        /// Text boxes whose paired trackbars UpdateTrackBars resyncs, filled once by
        /// ConstructTextBoxTrackBarList.
        /// </summary>
        List<TextBox> textBoxTrackBarList = new List<TextBox>();
        /// <summary>
        /// Up to three decimals with trailing zeros dropped, so 7.5 prints as 7.5 and 100.0 as 100.
        /// </summary>
        string doubleFormat = "0.###"; // used in ToStrin(doubleFormat);

        /// <summary>
        /// Order matters here. The ranges must be set before UpdateTrackBars clamps into them, the
        /// sync list must exist before it is walked, and the text boxes must hold values before the
        /// bars are derived from them.
        /// </summary>
        public frmLEControlOptionsTabs(CommandlineArgumentParser parser)
        {
            InitializeComponent();
            argumentParser = parser;
            // Removing the pages only hides them. Their controls still exist and
            // UpdateOptionsFromControls still reads them.
            if (!argumentParser.ShowAdvertiserControls)
            {
                // Disable the options relevant to Advertiser only.
                this.tcOptions.TabPages.Remove(tabAdvertiserOptions);
                this.tcOptions.TabPages.Remove(tabCommonOptions);
            }
            SetControlMinMax();
            ConstructTextBoxTrackBarList(ref textBoxTrackBarList);
            options = GetDefaultOptions(); // allows for user to hit FileMenu/LoadConfig and restore values if undefined.
            UpdateControlsFromOptions(options);
            UpdateTrackBars(textBoxTrackBarList);
        }

        /// <summary>
        /// The advertising interval box is added only when advertiser controls are shown, so with
        /// its tab removed UpdateTrackBars does not resync its trackbar.
        /// </summary>
        private void ConstructTextBoxTrackBarList(ref List<TextBox> textBoxTrackBarList)
        {
            if (argumentParser.ShowAdvertiserControls)
            {
                textBoxTrackBarList.Add(tbOptionsAdvInterval);
            }
            textBoxTrackBarList.Add(tbOptionsConnInterval);
            textBoxTrackBarList.Add(tbOptionsConnScanInterval);
            textBoxTrackBarList.Add(tbOptionsConnScanWindow);
            textBoxTrackBarList.Add(tbOptionsConnSlaveLatency);
            textBoxTrackBarList.Add(tbOptionsConnSupervisionTimeout);
            textBoxTrackBarList.Add(tbOptionsScanInterval);
            textBoxTrackBarList.Add(tbOptionsScanWindow);
        }


        /// <summary>
        /// Sets the minimum, maximum and tickfreq of the controls.
        /// Because TrackBar only supports integer numbers, the multiplication factors are needed. 
        /// </summary>
        private void SetControlMinMax()
        {
            // Every bar stores milliseconds times 1000, so 2.5 ms is 2500 and a tick step of 625
            // stands for 0.625 ms.
            int multfactor = 1000;
            int hz800 = (int)(0.625 * multfactor); // 0.625 ms
            int mhz4 = (int)(1.25 * multfactor); // 1.25 ms

            
            // Supervision timeout spans 100 to 32000 ms in 10 ms steps; 32000 * 1000 = 32,000,000,
            // well inside the int range.
            trbOptionsConnSupervisionTimeout.Maximum = 32000 * multfactor;
            trbOptionsConnSupervisionTimeout.Minimum = 100 * multfactor;
            trbOptionsConnSupervisionTimeout.TickFrequency = 10 * multfactor;
            
            // The scan window tops out at 1024 ms, which is not a multiple of the 625 step:
            // 1024000 / 625 = 1638.4. A value clamped to this maximum is therefore shown as 1638 *
            // 625 = 1023750, that is 1023.75.
            trbOptionsScanWindow.Maximum = 1024 * multfactor;
            trbOptionsScanWindow.Minimum = (int)(2.5 * multfactor);
            trbOptionsScanWindow.TickFrequency = hz800; 

            trbOptionsScanInterval.Maximum = 10240 * multfactor;
            trbOptionsScanInterval.Minimum = (int)(2.5 * multfactor);
            trbOptionsScanInterval.TickFrequency = hz800;
            
            trbOptionsAdvInterval.Maximum = 10240 * multfactor;
            trbOptionsAdvInterval.Minimum = 20 * multfactor;
            trbOptionsAdvInterval.TickFrequency = hz800;
            
            // Slave latency runs from 0 to 299 in whole steps of 1000, which is why fractional
            // counts are rounded away in the text box.
            trbOptionsConnSlaveLatency.Maximum = 299 * multfactor;
            trbOptionsConnSlaveLatency.Minimum = 0;
            trbOptionsConnSlaveLatency.TickFrequency = multfactor; // cannot tick 1/16, doesn't matter
            
            // Connection interval runs from 7.5 to 4000 ms. Its minimum 7500 is exactly six steps
            // of 1250, so the minimum survives tick rounding unchanged.
            trbOptionsConnInterval.Maximum = 4000 * multfactor;
            trbOptionsConnInterval.Minimum = (int)(7.5 * multfactor);
            trbOptionsConnInterval.TickFrequency = mhz4;
            
            trbOptionsConnScanWindow.Maximum = 10240 * multfactor;
            trbOptionsConnScanWindow.Minimum = (int)(2.5 * multfactor);
            trbOptionsConnScanWindow.TickFrequency = hz800;
            
            trbOptionsConnScanInterval.Maximum = 10240 * multfactor;
            trbOptionsConnScanInterval.Minimum = (int)(2.5 * multfactor);
            trbOptionsConnScanInterval.TickFrequency = hz800;
        }

        /// <summary>
        /// Returns LEControlPanelOptions with default values.
        /// </summary>
        /// <returns></returns>
        private LEControlPanelOptions GetDefaultOptions()
        {
            // Each call builds a fresh object. OwnPrivateAddress is null, so applying defaults
            // leaves the random address combo box text unchanged.
            return new LEControlPanelOptions()
            {
                AdvertisingChannels = 0x7,
                AdvertisingInterval = 100.0,
                AdvertisingType = 0x0,
                ConnectionInterval = 20.0,
                ConnectionScanInterval = 250.0,
                ConnectionScanWindow = 200.0,
                ConnectionSlaveLatency = 0,
                ConnectionSupervisionTimeout = 3000.0,
                OwnAddressType = 0x0,
                OwnPrivateAddress = null,
                ScanInterval = 250.0,
                ScanType = true,
                ScanWindow = 50.0,
                DiscoveryViewType = DiscoveryViewType.TreeView,
                IoCapabilities = IoCapabilitiesEnum.KeyboardDisplay,
                OobKeyPresent = false,
                LogLevel = LogVerbosity.High,
                Baudrate = 1000000,
                SerialPortFilter = SerialPortFilterEnum.KnownPorts,
                AutoConnectionUpdateResponse = true,
                AutoConnectonInterval = AutoConnectionIntervalEnum.Minimum
            };
            
        }

        /// <summary>
        /// Updates internal data.
        /// Be sure that all values are valid.
        /// </summary>
        /// <returns>True if all given values are valid</returns>
        public bool UpdateOptionsFromControls()
        {
            // Becomes true only after every read and every assignment below has run.
            bool result = false;
            byte advChMap;
            byte advType;
            double advInterval;
            double scanInterval;
            double scanWindow;
            double connScanInterval;
            double connScanWindow;
            double connInterval;
            double connSupTimeout;
            double connSlaveLatency;
            byte ownAddrType;
            WbDeviceAddress wbDeviceAddress = null;

            try
            {
                // All controls are parsed into locals first. Only ArgumentException is caught
                // below, so a failure raised that way skips every assignment and leaves options
                // exactly as it was.
                AccessorMethods.CheckGetResult(AccessorMethods.GetAdvChannelMap(cbOptionsAdvCh37.Checked, cbOptionsAdvCh38.Checked, cbOptionsAdvCh39.Checked, out advChMap), "Advertising Channels");
                // Only the connectable and non-connectable buttons are passed, so the result is
                // 0x00 or 0x03; with neither checked, GetAdvertisingType returns false.
                AccessorMethods.CheckGetResult(GetAdvertisingType(rbOptionsAdvTypeConnectable.Checked, false, false, rbOptionsAdvTypeNonConnectable.Checked, out advType), "Advertising Type");
                // The advertising interval is read even when its tab has been removed, so that
                // hidden box must still hold a number.
                AccessorMethods.CheckGetResult(AccessorMethods.GetDoubleValue(tbOptionsAdvInterval, out advInterval), "Advertising Interval");
                AccessorMethods.CheckGetResult(AccessorMethods.GetDoubleValue(tbOptionsScanInterval, out scanInterval), "Scan Interval");
                AccessorMethods.CheckGetResult(AccessorMethods.GetDoubleValue(tbOptionsScanWindow, out scanWindow), "Scan Window");
                AccessorMethods.CheckGetResult(AccessorMethods.GetDoubleValue(tbOptionsConnScanInterval, out connScanInterval), "Connection Scan Interval");
                AccessorMethods.CheckGetResult(AccessorMethods.GetDoubleValue(tbOptionsConnScanWindow, out connScanWindow), "Connection Scan Window");
                AccessorMethods.CheckGetResult(AccessorMethods.GetDoubleValue(tbOptionsConnInterval, out connInterval), "Connection Interval");
                AccessorMethods.CheckGetResult(AccessorMethods.GetDoubleValue(tbOptionsConnSupervisionTimeout, out connSupTimeout), "Connection Supervision Timeout");
                AccessorMethods.CheckGetResult(AccessorMethods.GetDoubleValue(tbOptionsConnSlaveLatency, out connSlaveLatency), "Connection Slave Latency");
                AccessorMethods.CheckGetResult(AccessorMethods.GetByteValue(rbOptionsAddressTypeOwnPrivate, out ownAddrType), "Own Address Type");
                // The address is validated only while Random is selected; with Public selected,
                // malformed combo text is never parsed.
                if (rbOptionsAddressTypeOwnPrivate.Checked)
                    AccessorMethods.CheckGetResult(GetDeviceAddress(cbOptionsAddressTypeOwnPrivate.Text, out wbDeviceAddress), "Own Private Address");
                int baudrate;
                AccessorMethods.CheckGetResult(AccessorMethods.GetIntValue(tbOptionsBaudrate, out baudrate), "Baud rate");


                options.AdvertisingChannels = advChMap;
                options.AdvertisingInterval = advInterval;
                options.AdvertisingType = advType;
                options.ScanInterval = scanInterval;
                options.ScanWindow = scanWindow;
                options.ConnectionScanInterval = connScanInterval;
                options.ConnectionScanWindow = connScanWindow;
                options.ConnectionInterval = connInterval;
                options.ConnectionSupervisionTimeout = connSupTimeout;
                options.ConnectionSlaveLatency = connSlaveLatency;
                options.OwnAddressType = ownAddrType;
                options.Baudrate = baudrate;
                // With Public selected, OwnPrivateAddress keeps its earlier value instead of being
                // cleared. What gets stored is the parsed address's ToString, not the raw combo
                // text.
                if (rbOptionsAddressTypeOwnPrivate.Checked)
                    options.OwnPrivateAddress = wbDeviceAddress.ToString();
                options.ScanType = rbOptionsScanTypeActive.Checked;
                options.AutoConnectionUpdateResponse = cbOptionsAutoResponse.Checked;

                // Each radio group is read as a chain of ifs. If no button in a group is checked,
                // the field keeps its previous value.
                if (rbOptionsTreeView.Checked) { options.DiscoveryViewType = DiscoveryViewType.TreeView; }
                if (rbOptionsTableView.Checked) { options.DiscoveryViewType = DiscoveryViewType.TableView; }

                if (rbIoDisplayOnly.Checked) { options.IoCapabilities = IoCapabilitiesEnum.DisplayOnly; }
                if (rbIoDisplayYesNo.Checked) { options.IoCapabilities = IoCapabilitiesEnum.DisplayYesNo; }
                if (rbIoKeyboardDisplay.Checked) { options.IoCapabilities = IoCapabilitiesEnum.KeyboardDisplay; }
                if (rbIoKeyboardOnly.Checked) { options.IoCapabilities = IoCapabilitiesEnum.KeyboardOnly; }
                if (rbIoNoInpuNoOutput.Checked) { options.IoCapabilities = IoCapabilitiesEnum.NoInputNoOutput; }

                if (rbOobPresent.Checked) { options.OobKeyPresent = true; }
                if (rbOobNotPresent.Checked) { options.OobKeyPresent = false; }

                // Low is stored as LogVerbosity.None, and UpdateControlsFromOptions maps None back
                // to the Low button.
                if (rbVerbosityLow.Checked) { options.LogLevel = LogVerbosity.None; }
                if (rbVerbosityMedium.Checked) { options.LogLevel = LogVerbosity.Medium; }
                if (rbVerbosityHigh.Checked) { options.LogLevel = LogVerbosity.High; }

                if (rbOptionsShowKnownPorts.Checked) options.SerialPortFilter = SerialPortFilterEnum.KnownPorts;
                if (rbOptionsShowAllPorts.Checked) options.SerialPortFilter = SerialPortFilterEnum.AllPorts;

                if (rbOptionsConnIntMin.Checked) options.AutoConnectonInterval = AutoConnectionIntervalEnum.Minimum;
                if (rbOptionsConnIntMedium.Checked) options.AutoConnectonInterval = AutoConnectionIntervalEnum.Medium;
                if (rbOptionsConnIntMax.Checked) options.AutoConnectonInterval = AutoConnectionIntervalEnum.Maximum;

                result = true;
            }
            catch(ArgumentException ex)
            {
                // The user sees the exception's own message, and the method falls through to
                // return false.
                MessageBox.Show(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Updates the control values with values of the given LEControlPanelOptions.
        /// This does not include the trackbars and their textbox means
        /// </summary>
        private void UpdateControlsFromOptions(LEControlPanelOptions options)
        {
            AccessorMethods.CheckSetResult(AccessorMethods.SetAdvChannelMap(cbOptionsAdvCh37, cbOptionsAdvCh38, cbOptionsAdvCh39, options.AdvertisingChannels), "Advertising Channels");
            // Null is passed for the two middle types, so a record holding 0x01 or 0x02 makes
            // SetAdvertisingType reach a null control and report false.
            AccessorMethods.CheckSetResult(SetAdvertisingType(rbOptionsAdvTypeConnectable, null, null, rbOptionsAdvTypeNonConnectable, options.AdvertisingType), "Advertising Type");
            AccessorMethods.CheckSetResult(AccessorMethods.SetDoubleValue(tbOptionsAdvInterval, options.AdvertisingInterval, doubleFormat), "Advertising Interval");
            // Passive is set from the negation and Active from the value itself, so the pair
            // agrees with ScanType.
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOptionsScanTypePassive, !options.ScanType), "Scan Type Passive");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOptionsScanTypeActive, options.ScanType), "Scan Type Active");
            AccessorMethods.CheckSetResult(AccessorMethods.SetDoubleValue(tbOptionsScanInterval, options.ScanInterval, doubleFormat), "Scan Interval");
            AccessorMethods.CheckSetResult(AccessorMethods.SetDoubleValue(tbOptionsScanWindow, options.ScanWindow, doubleFormat), "Scan Window");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOptionsTreeView, options.DiscoveryViewType == DiscoveryViewType.TreeView), "Discovery Tree View");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOptionsTableView, options.DiscoveryViewType == DiscoveryViewType.TableView), "Discovery Table View");
            AccessorMethods.CheckSetResult(AccessorMethods.SetDoubleValue(tbOptionsConnScanInterval, options.ConnectionScanInterval, doubleFormat), "Connection Scan Interval");
            AccessorMethods.CheckSetResult(AccessorMethods.SetDoubleValue(tbOptionsConnScanWindow, options.ConnectionScanWindow, doubleFormat), "Connection Scan Window");
            AccessorMethods.CheckSetResult(AccessorMethods.SetDoubleValue(tbOptionsConnInterval, options.ConnectionInterval, doubleFormat), "Connection Interval");
            AccessorMethods.CheckSetResult(AccessorMethods.SetDoubleValue(tbOptionsConnSupervisionTimeout, options.ConnectionSupervisionTimeout, doubleFormat), "Connection Supervision Timeout");
            AccessorMethods.CheckSetResult(AccessorMethods.SetDoubleValue(tbOptionsConnSlaveLatency, options.ConnectionSlaveLatency, doubleFormat), "Connection Slave Latency");
            AccessorMethods.CheckSetResult(AccessorMethods.SetIntValue(tbOptionsBaudrate, options.Baudrate), "Baud rate");
            // When this changes the Random button's state, its CheckedChanged handler enables or
            // disables the address combo box to match.
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOptionsAddressTypeOwnPrivate, options.OwnAddressType == 0x01), "Own Address Type Random");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOptionsAddressTypeOwnPublic, options.OwnAddressType == 0x00), "Own Address Type Public");
            // A null address skips the combo box entirely, so it keeps whatever text it already
            // shows.
            if (options.OwnPrivateAddress != null)
                AccessorMethods.CheckSetResult(AccessorMethods.SetString(cbOptionsAddressTypeOwnPrivate, options.OwnPrivateAddress.ToString()), "Private Device Address");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbIoDisplayOnly, options.IoCapabilities == IoCapabilitiesEnum.DisplayOnly), "IO display only");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbIoDisplayYesNo, options.IoCapabilities == IoCapabilitiesEnum.DisplayYesNo), "IO display yes no");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbIoKeyboardDisplay, options.IoCapabilities == IoCapabilitiesEnum.KeyboardDisplay), "IO keyboard display");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbIoKeyboardOnly, options.IoCapabilities == IoCapabilitiesEnum.KeyboardOnly), "IO keyboard only");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbIoNoInpuNoOutput, options.IoCapabilities == IoCapabilitiesEnum.NoInputNoOutput), "IO no input no output");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOobPresent, options.OobKeyPresent == true), "OOB auth enabled");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOobNotPresent, options.OobKeyPresent == false), "OOB auth disabled");

            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbVerbosityLow, options.LogLevel == LogVerbosity.None), "Log verbosity low");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbVerbosityMedium, options.LogLevel == LogVerbosity.Medium), "Log verbosity medium");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbVerbosityHigh, options.LogLevel == LogVerbosity.High), "Log verbosity high");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOptionsShowKnownPorts, options.SerialPortFilter == SerialPortFilterEnum.KnownPorts), "Show known serial ports");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOptionsShowAllPorts, options.SerialPortFilter == SerialPortFilterEnum.AllPorts), "Show all serial ports");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOptionsConnIntMin, options.AutoConnectonInterval == AutoConnectionIntervalEnum.Minimum), "Min conn int");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOptionsConnIntMedium, options.AutoConnectonInterval == AutoConnectionIntervalEnum.Medium), "Medium conn int");
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(rbOptionsConnIntMax, options.AutoConnectonInterval == AutoConnectionIntervalEnum.Maximum), "Max conn int");
            // Changing the check box here fires cbOptionsAutoResponse_CheckedChanged, which
            // enables or disables the interval group to match.
            AccessorMethods.CheckSetResult(AccessorMethods.SetBoolValue(cbOptionsAutoResponse, options.AutoConnectionUpdateResponse), "Auto conn update response");
        }

        /// <summary>
        /// Runs tbGeneric_TextChanged on each listed box with null event args. That pushes each
        /// box's text into its bar and then rewrites the text rounded to the bar's tick; a null
        /// list does nothing.
        /// </summary>
        private void UpdateTrackBars(List<TextBox> textBoxes) 
        {
            if (textBoxes == null)
                return;
            foreach (TextBox tb in textBoxes)
            {
                tbGeneric_TextChanged(tb, null);
            }
        }


        /// <summary>
        /// Determines the Packet type from the Advertising events set of boolean flags.
        /// </summary>
        /// <returns>True if successful else false.</returns>
        public static bool GetAdvertisingType(bool advInd, bool advDirectInd, bool advDiscoverInd, bool advNonConnInd, out byte advType)
        {
            // Flags are tested in order and the first true one wins. With all flags false, advType
            // stays 0x00 and false is returned.
            bool result = true;
            advType = 0x00;

            if (advInd) advType = 0x0;
            else if (advDirectInd) advType = 0x01;
            else if (advDiscoverInd) advType = 0x02;
            else if (advNonConnInd) advType = 0x03;
            else result = false;
            return result;
        }

        /// <summary>
        /// Takes the Packet type from the Advertising events and sets the respective controls accordingly.
        /// <returns>True if successful else false.</returns>
        /// </summary>
        public static bool SetAdvertisingType(Control advInd, Control advDirectInd, Control advDiscoverInd, Control advNonConnInd, byte advType)
        {
            bool result = true;

            try
            {
                // A null control, or one that is not a RadioButton, makes the cast yield null and
                // the Checked assignment throw, which the catch turns into false. A byte above
                // 0x03 also gives false.
                switch (advType)
                {
                    case 0x00:
                        (advInd as RadioButton).Checked = true;
                        break;
                    case 0x01:
                        (advDirectInd as RadioButton).Checked = true;
                        break;
                    case 0x02:
                        (advDiscoverInd as RadioButton).Checked = true;
                        break;
                    case 0x03:
                        (advNonConnInd as RadioButton).Checked = true;
                        break;
                    default:
                        result = false;
                        break;
                    
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Any exception from CreateAddress becomes a false result, with wbAddress left null.
        /// </summary>
        public static bool GetDeviceAddress(string address, out WbDeviceAddress wbAddress)
        {
            wbAddress = null;
            bool result;
            try
            {
                wbAddress = WbDeviceAddress.CreateAddress(address);
                result = true;
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Save the options to a file given by fileName.
        /// </summary>
        /// <param name="fileName">The destination file name.</param>
        public void SaveOptionsState(string fileName)
        {
            // Goes through the LEOptions getter, so the current controls are parsed into options
            // before writing. Exceptions from the serializer reach the caller.
            Serializer.SerializeToXml(fileName, LEOptions);
        }

        /// <summary>
        /// Loads the application options from a file.
        /// </summary>
        /// <param name="fileName">The source file name.</param>
        public void RestoreOptionsState(string fileName)
        {
            // Only the controls change; options stays untouched until LEOptions is next read, so a
            // Cancel afterwards brings the previous record back. A file holding another type fails
            // at the cast with an InvalidCastException.
            Type sourceObjectType = typeof(LEControlPanelOptions);
            object sourceObject = Serializer.DeserializeFromXml(fileName, sourceObjectType);
            LEControlPanelOptions newOptions = (LEControlPanelOptions)sourceObject;

            UpdateControlsFromOptions(newOptions);
            UpdateTrackBars(textBoxTrackBarList);
        }

#region Events

        private void trbOptionsScanInterval_Scroll(object sender, EventArgs e)
        {
            // Writes the raw bar value without dividing by 1000, so a value of 50000 shows as
            // 50000.
            tbOptionsScanInterval.Text = ((TrackBar)sender).Value.ToString();
        }

        private void trbOptionsScanWindow_Scroll(object sender, EventArgs e)
        {
            // Divides by 1000 and prints three fixed decimals, so 50000 shows as 50.000 rather
            // than the 50 that doubleFormat would give.
            double scW = Convert.ToDouble(((TrackBar)sender).Value) / 1000;
            tbOptionsScanWindow.Text = scW.ToString("0.000");
        }

        /// <summary>
        /// The trackbar value is rounded to the nearest tick.
        /// E.g. ticks of 4 and value of 5 becomes 4
        /// value of 7 becomes 8
        /// </summary>
        /// <param name="tb"></param>
        /// <returns></returns>
        private int getRoundedTrackbarValue(TrackBar tb)
        {
            // Math.Round rounds halves to even by default. With ticks of 4, a value of 6 (1.5)
            // becomes 8, and a value of 10 (2.5) also becomes 8. The rounded result is returned
            // only and is not written back to tb.Value.
            int f = tb.TickFrequency;
            int retVal = tb.Value;
            double divisionResult = retVal / (double) f;
            int roundedDivisionResult = (int)Math.Round(divisionResult);
            int valueFromDivisionResult = roundedDivisionResult * f;
            return valueFromDivisionResult;


        }
        /// <summary>
        /// Handles the text updates for the TrackBar connected to the
        /// options form.
        /// </summary>
        /// <remarks> e.g. when the Track bar is named: trbOptionsAdvInterval
        /// and it fires this event, call find "tbOptionsAdvInterval" (the textbox)
        /// and change it. </remarks>
        /// <param name="sender">the TrackBar the option form is modifying</param>
        /// <param name="e">not used at this time</param>
        private void trbGeneric_Scroll(object sender, EventArgs e)
        {
            // The check compares exact types, so a class derived from TrackBar is rejected as
            // well.
            if (sender.GetType() != typeof(TrackBar))
            {
                // not needed because the user programmer specified the link, 
                // but good to alert the programmer of their mistake
                throw new ArgumentException("Object must be of type TrackBar");
            }
            TrackBar touchedTB = (TrackBar)sender;
            string name = touchedTB.Name;
            const string baseTrackBarName = "trbOptions";
            // IndexOf only confirms that the prefix occurs somewhere. The substring below cuts by
            // the prefix length, which strips the prefix when the name starts with it:
            // trbOptionsScanWindow becomes tbOptionsScanWindow.
            int locationAfterMatchingText = name.IndexOf(baseTrackBarName);
            int lengthOfMatchingText = baseTrackBarName.Length;
            if (locationAfterMatchingText < 0)
            {
                // do not have a great root string that is being searched for
                throw new ArgumentException(string.Format("TrackBar object has an unexpected name: {0}", name));
            }
            const string baseTextBoxName = "tbOptions";
            string remainingString = name.Substring(lengthOfMatchingText);
            string textBoxName = baseTextBoxName + remainingString;
            TextBox touchedTextBox = null;

            try
            {
                // Find searches all nested controls. An empty result makes the index throw, and
                // the catch reports the missing name.
                Control[] foundControl = this.Controls.Find(textBoxName, true);
                touchedTextBox = (TextBox)foundControl[0];
            }
            catch
            {
                MessageBox.Show(string.Format("Unable to find textbox with name {0}",textBoxName));
                return;
            }
			// Only the text box is rewritten; the bar keeps its unrounded Value.
			updateTextboxFromTrackbar(touchedTextBox, touchedTB);
        }

        /// <summary>
        /// The designer wires this to Leave, so syncing happens when focus leaves a box;
        /// UpdateTrackBars also calls it directly with null args.
        /// </summary>
        private void tbGeneric_TextChanged(object sender, EventArgs e)
        {
            if (sender.GetType() != typeof(TextBox))
            {
                // not needed because the user programmer specified the link, 
                // but good to alert the programmer of their mistake
                throw new ArgumentException("Object must be of type TextBox");
            }
            // the trackbars only allow for integer values,
            // but they are much cooler than left/right arrows
            // to modify an incremental setting
            double resultDouble;
            TextBox touchedTB = (TextBox)sender;
            try
            {
                // A FormatException leaves both the typed text and the bar untouched, with no
                // message. Any other exception is shown to the user.
                AccessorMethods.CheckGetResult(AccessorMethods.GetDoubleValue(touchedTB, out resultDouble), "Generic TextBox");
            }
            catch(FormatException)
            {
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Error parsing value: {0}", ex.Message));
                return;
            }

            // Scales to the bar's integer units; the cast truncates any fraction of a thousandth.
            int resultInt = (int)(resultDouble * 1000);
            string name = touchedTB.Name;
            const string baseTextBoxName = "tbOptions";
            int textIndex = baseTextBoxName.Length;
            if (!name.Contains(baseTextBoxName))
            {
                // do not have a great root string that is being searched for
                throw new ArgumentException(string.Format("TextBox object has an unexpexted name: {0}", name));
            }
            string remainingString = name.Substring(textIndex);
            const string baseTrackBarName = "trbOptions";
            string trackBarName = string.Format("{0}{1}", baseTrackBarName,remainingString);
            TrackBar touchedTrackBar;
            try
            {
                touchedTrackBar = (TrackBar)this.Controls.Find(trackBarName, true)[0];
            }
            catch
            {
                MessageBox.Show(string.Format("Unable to find trackbar with name {0}", trackBarName));
                return;
            }

            // Clamps to the ranges from SetControlMinMax. Example in the connection interval box:
            // 7.6 gives 7600, which lies inside 7500..4000000, so Value becomes 7600.
            // updateTextboxFromTrackbar then rounds 7600 / 1250 = 6.08 to 6 and shows 7500 as 7.5.
            // Typing 1 is clamped up to 7500 and also shows 7.5.
            if (resultInt < touchedTrackBar.Minimum)
            {
                resultInt = touchedTrackBar.Minimum;
            }
            else if (resultInt > touchedTrackBar.Maximum)
            {
                resultInt = touchedTrackBar.Maximum;
            }
            // Setting Value in code does not raise Scroll, so trbGeneric_Scroll does not run again
            // from here.
            touchedTrackBar.Value = resultInt;
            updateTextboxFromTrackbar(touchedTB, touchedTrackBar);
        }


        /// <summary>
        /// Uses two steps to take the value set in the TrackBar, to initial the control state, and reflect the value selected.
        /// step one - round to the ticked value, e.g. close to 102 or 98 becomes 100 (when ticsk are at multiples of 4)
        ///  since the trackbar value does not snap to the ticks we don't see all values, need the round.
        /// step two - divide by 1000 and put into the textbox as displayed with up to three
        /// decimal places (e.g. 0.5, 0.75, 1)
        /// </summary>
        /// <param name="textBox">The control that will be updated to stay in sync with the TrackBar settings</param>
        /// <param name="trackBar">The TrackBar associated with the control</param>
        private void updateTextboxFromTrackbar(TextBox textBox, TrackBar trackBar)
        {
            int valueFromDivisionResult = getRoundedTrackbarValue(trackBar);
            // With doubleFormat dropping trailing zeros, 2500 shows as 2.5 and 20000 as 20.
            double valueAsDouble = (double)valueFromDivisionResult / 1000;
            textBox.Text = valueAsDouble.ToString(doubleFormat);
        }

        private void btnOptionsCancel_Click(object sender, EventArgs e)
        {
            // The kept form shows the last accepted options again, so a later OK does not take
            // the cancelled edits.
            UpdateControlsFromOptions(options);
            // Trackbars are resynced after the text boxes because each bar is derived from its
            // box's text.
            UpdateTrackBars(textBoxTrackBarList);
            this.Close();
        }

        /// <summary>
        /// Reads LEOptions, so exporting also commits the current edits into options; a Cancel
        /// afterwards restores those edited values, not the earlier ones.
        /// </summary>
        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string fileName;
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            saveFileDialog1.RestoreDirectory = false;
            saveFileDialog1.Filter = "Options file (*.xml)|*.xml";
            saveFileDialog1.InitialDirectory = @"C:\";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                fileName = saveFileDialog1.FileName;
            }
            else
            {
                // the user cancelled, don't create a new
                // file
                return;
            }
            try
            {
                Serializer.SerializeToXml(fileName, LEOptions);
                MessageBox.Show(string.Format("Saved options to {0}", fileName));
            }
            catch(Exception exc)
            {
                MessageBox.Show(string.Format("Save operation failed", exc.Message));
                // The full exception text goes to Debugging.Entry, while the user sees only the
                // short message.
                Debugging.Entry(exc.ToString());
            }
        }

        /// <summary>
        /// As in RestoreOptionsState, loaded values reach only the controls; options changes only
        /// when LEOptions is next read, and Cancel can still revert them.
        /// </summary>
        private void importToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string fileName;
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Multiselect = false;
            openFileDialog1.RestoreDirectory = false;
            openFileDialog1.Filter = "Options file (*.xml)|*.xml";
            openFileDialog1.InitialDirectory = @"C:\";

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                fileName = openFileDialog1.FileName;
            }
            else
            {
                // the user cancelled, don't open the file
                return;
            }
            try
            {
                Type sourceObjectType = typeof(LEControlPanelOptions);
                object sourceObject = Serializer.DeserializeFromXml(fileName, sourceObjectType);
                LEControlPanelOptions newOptions = (LEControlPanelOptions)sourceObject;
                UpdateControlsFromOptions(newOptions);
            	UpdateTrackBars(textBoxTrackBarList);
            }
            catch(Exception )
            {
                // Any failure, from reading the file to filling the controls, gives the same
                // message. Controls set before the failure keep their new values.
                MessageBox.Show(string.Format("Load operation failed"));
            }
        }

        private void btnOptionsOk_Click(object sender, EventArgs e)
        {
            // Listeners run before Close, so any listener that reads LEOptions sees the controls'
            // edited values.
            this.optionsHaveChangedHandler();
            this.Close();
        }

        private void rbOptionsAddressTypeOwnPrivate_CheckedChanged(object sender, EventArgs e)
        {
            // The designer starts the combo box disabled with Public checked, so the address can
            // be edited only while Random is selected.
            if ((sender as RadioButton).Checked) { this.cbOptionsAddressTypeOwnPrivate.Enabled = true; }
            else { this.cbOptionsAddressTypeOwnPrivate.Enabled = false; }
        }

		private void restoreDefaultsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Unlike loading a file, this replaces options itself, so a Cancel afterwards keeps
			// the defaults.
			options = GetDefaultOptions();
            UpdateControlsFromOptions(options);
            UpdateTrackBars(textBoxTrackBarList);
		}

        private void OnTextboxValidatingPositiveInteger(object sender, CancelEventArgs e)
        {
            // sender should be the text box control
            TextBox tb = sender as TextBox;

            // parse the integer
            int result;
            // TryParse fails on empty text and on numbers beyond the int range, and both are
            // reported as not an integer; zero passes. Setting Cancel keeps focus in the box until
            // a valid value is entered.
            bool success = int.TryParse(tb.Text, out result);
            if (!success)
            {
                e.Cancel = true;
                MessageBox.Show("Invalid value: not an integer.");
            }
            else
            {
                if (result < 0)
                {
                    e.Cancel = true;
                    MessageBox.Show("Invalid value: negative number.");
                }
                else
                    e.Cancel = false;
            }
        }

        private void cbOptionsAutoResponse_CheckedChanged(object sender, EventArgs e)
        {
            // The interval group is enabled exactly when auto accept is checked. A sender that is
            // not a CheckBox is ignored.
            CheckBox cb = (sender as CheckBox);
            if (cb == null)
                return;
            else gbOptionsAutoConnInt.Enabled = cb.Checked;
        }

#endregion
    }
}
