/*
 * Lets the user edit a 37-bit channel map, either as a hex number in a text box or as one checkbox
 * per channel, and keeps both views matching the stored value. Checkbox i stands for bit i, so
 * ticking channels 0 and 3 gives 0x9. Checkbox clicks rebuild the value and rewrite the text box.
 * Any text that parses as valid hex updates the value and the checkboxes while the user types.
 * Update sends an "UpdateChannelMap(...)" script command through RequestingScriptCommand and
 * closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using UlpbtUtils; // for ScriptEventArgs

namespace LEControlPanel
{
    public partial class frmChannelMapUpdateDialog : Form
    {
        #region Public Members
        /// <summary>
        /// A valid map has at least one channel set and no bit above bit 36, so the maximum
        /// 0x1FFFFFFFFF is all 37 channel bits set (2^37 - 1).
        /// </summary>
        public const UInt64 MinimumChannelMapValue = 0x0000000001;
        public const UInt64 MaximumChannelMapValue = 0x1FFFFFFFFF;
        public const UInt64 DefaultChannelMapValue = 0x1FFFFFFFFF;

        public const Int32 numberOfChannels = 37;

        /// <summary>
        /// Read and written only through ChannelMap, so it stays within the valid range.
        /// </summary>
        private UInt64 _channelMap;
        #endregion

        #region Public properties
        public UInt64 ChannelMap
        {
            set
            {
                // Invalid values throw here, so callers must check first, as the checkbox and text
                // paths do. The text box is not refreshed by this setter.
                if ( ! IsValidChannelMap( value ) )
                {
                    throw new ArgumentException( "Invalid channel map value" );
                }
                _channelMap = value;
                UpdateCheckboxesFromValue();
            }

            get
            {
                return _channelMap;
            }
        }
        #endregion

        #region Public events

        /// <summary>
        /// Has to be subscribed before Update can do anything; with no handler, Update neither
        /// sends nor closes.
        /// </summary>
        public event EventHandler<ScriptEventArgs> RequestingScriptCommand;

        #endregion

        #region Private members
        private List<CheckBox> checkBoxes = new List<CheckBox>();
        #endregion


        public frmChannelMapUpdateDialog()
        {
            InitializeComponent();
            // Must run before InitializeChannelMapLayout, which places these checkboxes by index,
            // and before ChannelMap is set, which ticks them.
            checkBoxes = CreateCheckboxes();
            InitializeChannelMapLayout();

            // Set channel map to default value.
            ChannelMap = 0x1FFFFFFFFF;

            // Setting the text also raises TextChanged, which parses the same value back into
            // ChannelMap.
            UpdateTextboxFromValue();
        }

        #region Private methods

        /// <summary>
        /// Creates a list of 37 checboxes for each channel
        /// </summary>
        /// <returns></returns>
        private List<CheckBox> CreateCheckboxes()
        {
            List<CheckBox> list = new List<CheckBox>();

            for (Int32 i = 0; i < numberOfChannels; i++)
            {
                CheckBox checkbox = new CheckBox();
                // The label is the channel number, which is also the bit position it controls.
                checkbox.Text = String.Format("{0}",i);

                checkbox.AutoSize = true;
                // Click, unlike setting Checked in code, fires only on user action, so
                // UpdateCheckboxesFromValue does not loop back into this handler.
                checkbox.Click += new EventHandler(OnCheckboxClick);
                list.Add(checkbox);
            }

            return list;
        }

        private void OnCheckboxClick(object sender, EventArgs e)
        {
            UpdateValueFromCheckboxes();
        }

        private void InitializeChannelMapLayout()
        {
            tlpChannelMapLayoutPanel.SuspendLayout();

            tlpChannelMapLayoutPanel.Padding = new Padding(10, 0, 0, 0);
            
            tlpChannelMapLayoutPanel.GrowStyle = TableLayoutPanelGrowStyle.AddColumns;
            tlpChannelMapLayoutPanel.ColumnCount = 5;
            tlpChannelMapLayoutPanel.RowCount = 8;
            
            tlpChannelMapLayoutPanel.RowStyles.Clear();
            tlpChannelMapLayoutPanel.ColumnStyles.Clear();

            int columnWidth = 75;
            tlpChannelMapLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, columnWidth ) );
            tlpChannelMapLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, columnWidth ) );
            tlpChannelMapLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, columnWidth ) );
            tlpChannelMapLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, columnWidth ) );
            tlpChannelMapLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, columnWidth ) );

            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    tlpChannelMapLayoutPanel.RowStyles.Add( new RowStyle( SizeType.Absolute, 25 ) );

                    // Checkboxes fill each column top to bottom. For example, channel 36 gives i =
                    // 4, j = 4, so it sits in column 4, row 4, and that column stops there.
                    int index = 8 * i + j; // go down 8 rows on each 5 checkbox per line

                    if (index >= numberOfChannels) break;

                    CheckBox checkBox = checkBoxes[index];
                    
                    tlpChannelMapLayoutPanel.Controls.Add(checkBox, i, j);
                } 
            }

            tlpChannelMapLayoutPanel.ResumeLayout();
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            if ( RequestingScriptCommand == null ) { return; }
            
            if ( ! IsValidChannelMap( ChannelMap ) )
            {
                return;
            }

            // The value is formatted in decimal, not hex, so the default map is sent as
            // UpdateChannelMap(137438953471).
            string scriptCommand = string.Format( "UpdateChannelMap({0})", ChannelMap );
            ScriptEventArgs args = new ScriptEventArgs();
            args.Command = scriptCommand;

            RequestingScriptCommand( this, args );

            Close();
        }
        #endregion


        private void tbChannelMap_Validating( object sender, CancelEventArgs e )
        {
            string text = tbChannelMap.Text;
            try
            {
                // Parse the channel map
                UInt64 value = ParseChannelMap( text );
            }
            catch ( ArgumentException argumentException )
            {
                epChannelMapErrorProvider.SetError( tbChannelMap, argumentException.Message );
                // Cancelling keeps focus in the text box until the text parses as a valid map.
                e.Cancel = true;
                return;
            }

            epChannelMapErrorProvider.SetError( tbChannelMap, string.Empty );
            e.Cancel = false;
            
        }

        private void tbChannelMap_Validated( object sender, EventArgs e )
        {
        }

        private void UpdateValueFromTextbox()
        {
            string text = tbChannelMap.Text;
            UInt64 value = ParseChannelMap( text );
            ChannelMap = value;
        }

        private void UpdateTextboxFromValue()
        {
            // Writes 10 zero-padded uppercase hex digits, enough for 37 bits. For example, 0x5 is
            // shown as 0000000005.
            tbChannelMap.Text = ChannelMap.ToString( "X010" );
        }

        private UInt64 ParseChannelMap( string channelMapString )
        {
            UInt64 value;
            // HexNumber accepts hex digits with surrounding whitespace but no 0x prefix. Empty
            // text, or text too large for UInt64, fails here.
            Boolean success = UInt64.TryParse( channelMapString, System.Globalization.NumberStyles.HexNumber, null, out value );

            if ( ! success )
            {
                throw new ArgumentException( "Could not parse. Hex format not valid." );
            }

            if ( ! IsValidChannelMap( value ) )
            {
                throw new ArgumentException( "Invalid channel map value." );
            }

            return value;

        }

        /// <summary>
        /// Turns ParseChannelMap's exceptions into a false result so typing handlers can ignore
        /// incomplete text.
        /// </summary>
        private Boolean TryParseChannelMap( string channelMapString, out UInt64 value )
        {
            try
            {
                value = ParseChannelMap( channelMapString );
                return true;
            }
            catch ( ArgumentException )
            {
                value = 0;
                return false;
            }
        }

        #region IsValidChannelMap
        private Boolean IsValidChannelMap( UInt64 value )
        {
            Boolean valueIsTooLow = (value < MinimumChannelMapValue);
            Boolean valueIsTooHigh = (value > MaximumChannelMapValue);

            if ( valueIsTooLow || valueIsTooHigh )
            {
                return false;
            }
            return true;
        }
        #endregion

        private void btnCancel_Click( object sender, EventArgs e )
        {
            Close();
        }

        private void UpdateCheckboxesFromValue()
        {
            UInt64 value = ChannelMap;

            for (int bitPosition = 0; bitPosition < checkBoxes.Count; bitPosition++)
            {
                // Bit i of the value drives checkbox i, for each of the 37 checkboxes.
                Boolean bitValue = ( ( (value >> bitPosition) & 0x01) == 0x01);
                checkBoxes[bitPosition].Checked = bitValue;
            }
        }

        private void UpdateValueFromCheckboxes()
        {
            UInt64 value = 0;

            for (int bitPosition = 0; bitPosition < checkBoxes.Count; bitPosition++)
            {
                Boolean bitIsChecked = checkBoxes[bitPosition].Checked;

                if (bitIsChecked == false) continue;

                UInt64 one = 1;
                // The shift is done on a 64-bit one, because channels above 31 need bits that an
                // Int32 shift could not reach.
                UInt64 onePositionValue = one<<bitPosition;
                
                value |= onePositionValue;
            }

            // Clearing every checkbox gives 0, which is below MinimumChannelMapValue: that map is
            // refused and the last valid one is ticked again.
            if ( ! IsValidChannelMap( value ) )
            {
                UpdateCheckboxesFromValue();
                return;
            }
            ChannelMap = value;
            // The text box is rewritten only after the value is accepted, so a rejected click
            // leaves both views as they were.
            UpdateTextboxFromValue();

        }

        private void tbChannelMap_KeyPress( object sender, KeyPressEventArgs e )
        {

        }

        private void tbChannelMap_TextChanged( object sender, EventArgs e )
        {
            UInt64 value;
            Boolean success = TryParseChannelMap( tbChannelMap.Text, out value );

            // Incomplete or out-of-range text leaves ChannelMap and the checkboxes unchanged. The
            // text itself is not reformatted while the user types.
            if ( ! success ) return;

            ChannelMap = value;
        }

    }
}
