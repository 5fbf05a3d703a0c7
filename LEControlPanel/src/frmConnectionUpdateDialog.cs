/*
 * Shows a dialog for editing three connection parameters (interval, latency and supervision
 * timeout) and turns the user's choice into script command strings, which it hands to whoever
 * subscribes to RequestingScriptCommand. Mode, set by the caller, switches between a local
 * request, where Update sends one UpdateConnParams command, and a peer request, which shows the
 * peer's interval range and a Reject button. In peer mode, Update first sends an Accepted
 * response, pauses briefly, and then sends the update. Mode and the range properties each call
 * RefreshMode, so they can be set in any order. Identifier should be set before any response is
 * sent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using UlpbtUtils;

namespace LEControlPanel
{
    public class frmConnectionUpdateDialog : Form
    {
        /// <summary>
        /// Raised synchronously with the command text. Without a subscriber every send quietly does
        /// nothing.
        /// </summary>
        public event EventHandler<ScriptEventArgs> RequestingScriptCommand;

        public enum ConnectionUpdateMode
        {
            RequestedLocally,
            RequestedByPeer,
        };

        /// <summary>
        /// The backing field starts as RequestedLocally. The constructor never calls RefreshMode,
        /// so the header and range labels keep their designer placeholder text until Mode or a
        /// range property is assigned.
        /// </summary>
        public ConnectionUpdateMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                RefreshMode();
            }
        }
        private ConnectionUpdateMode _mode;

        #region Conn Interval

        private const double connectionIntervalMinMs = 7.5;  //7.5 is the lowest, according to the RF51 manual
        private const double connectionIntervalMaxMs = 4.0E3;
        private const double connectionIntervalIncrementMs = 1.25;  //The increment should be 1.25 according to the BluetoothSpecV4.0, but users can enter other stuff AFAIK. Not important.

        /// <summary>
        /// Setting this outside the control's fixed 7.5 to 4000 range makes NumericUpDown throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public double ConnectionIntervalMs
        {
            get { return (double)numConnInterval.Value; }
            set { numConnInterval.Value = (decimal)value; }
        }

        /// <summary>
        /// The peer's requested range is used only for the range labels and by
        /// SendAutoAcceptUpdate. It does not limit numConnInterval, whose bounds come from the
        /// constants above.
        /// </summary>
        public double ConnectionIntervalMinMs
        {
            get { return _connectionIntervalMinMs; }
            set
            {
                _connectionIntervalMinMs = value;
                RefreshMode();
            }
        }

        public double ConnectionIntervalMaxMs
        {
            get { return _connectionIntervalMaxMs; }
            set
            {
                _connectionIntervalMaxMs = value;
                RefreshMode();
            }
        }

        private double _connectionIntervalMinMs;
        private double _connectionIntervalMaxMs;

        /// <summary>
        /// DecimalPlaces = 2 is only a starting value, because the ValueChanged handler recomputes
        /// it whenever the value changes.
        /// </summary>
        private void InitializeConnectionInterval()
        {
            numConnInterval.Minimum = (decimal)connectionIntervalMinMs;
            numConnInterval.Maximum = (decimal)connectionIntervalMaxMs;
            numConnInterval.DecimalPlaces = 2;
            numConnInterval.Increment = (decimal)connectionIntervalIncrementMs;
            numConnInterval.Value = (decimal)connectionIntervalMinMs;
        }


        #endregion


        #region Latency

        private const int latencyMin = 0;
        private const int latencyMax = 499;   //499, according to the RF51 manual
        private const int latencyIncrement = 1;

        /// <summary>
        /// The int converts implicitly to decimal. Values outside 0 to 499 make the control throw.
        /// </summary>
        public int Latency
        {
            get { return (int)numLatency.Value; }
            set { numLatency.Value = value; }
        }

        private void InitializeLatency()
        {
            numLatency.Minimum = latencyMin;
            numLatency.Maximum = latencyMax;
            numLatency.Increment = latencyIncrement;
            numLatency.DecimalPlaces = 0;
            numLatency.Value = latencyMin;
        }
        #endregion


        #region Supervision

        private const int supervisionTimeoutMinMs = 100;
        private const int supervisionTimeoutMaxMs = 32000; //32k_
        private const int supervisionTimeoutIncrementMs = 10;

        /// <summary>
        /// The control is bounded to 100 to 32000 in steps of 10. Assigning outside that range
        /// throws.
        /// </summary>
        public int SupervisionTimeoutMs
        {
            get { return (int)numSupervisionTimeout.Value; }
            set { numSupervisionTimeout.Value = value; }
        }

        private void InitializeSupervisionTimeout()
        {
            numSupervisionTimeout.Minimum = supervisionTimeoutMinMs;
            numSupervisionTimeout.Maximum = supervisionTimeoutMaxMs;
            numSupervisionTimeout.Increment = supervisionTimeoutIncrementMs;
            numSupervisionTimeout.DecimalPlaces = 0;
            numSupervisionTimeout.Value = supervisionTimeoutMinMs;
        }
        #endregion

        /// <summary>
        /// Placed as the first argument of the SendConnectionUpdateResponse command, so responses
        /// carry whatever value was set last (0 by default).
        /// </summary>
        public int Identifier
        {
            set { _identifier = value; }
            get { return _identifier; }
        }
        private int _identifier = 0;


        public frmConnectionUpdateDialog()
        {
            InitializeComponent();

            // Each Initialize call sets Minimum and Maximum before Value, so the starting value is
            // already inside the new bounds.
            InitializeConnectionInterval();
            InitializeLatency();
            InitializeSupervisionTimeout();
        }

        /// <summary>
        /// Rebuilds the header, the Update/Reject buttons and the range labels from _mode and the
        /// current min/max. A value cast outside the two enum members throws ArgumentException.
        /// </summary>
        private void RefreshMode()
        {
            switch (_mode)
            {
                case ConnectionUpdateMode.RequestedByPeer:
                    lblHeader.Text = "Connection parameters, requested by peer device:";
                    btnReject.Visible = true;
                    btnUpdate.Text = "Accept";
                    //Values. min and max are read only,
                    lblConnIntMin.Text = string.Format("min {0:0.##} ms", ConnectionIntervalMinMs);    //Format takes care of the units, no need for touching the designer
                    lblConnIntMax.Text = string.Format("max {0:0.##} ms", ConnectionIntervalMaxMs);
                    break;

                case ConnectionUpdateMode.RequestedLocally:
                    lblHeader.Text = "Connection parameters:";
                    btnReject.Visible = false;
                    btnUpdate.Text = "Update";
                    //Delete pre-existing values, that were possibly set before.
                    lblConnIntMin.Text = string.Empty;
                    lblConnIntMax.Text = string.Empty;
                    break;

                // Reached only by an integer cast to the enum that matches neither member.
                default: throw new ArgumentException();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The button's caption ("Accept" or "Update") comes from RefreshMode, but the action taken
        /// here depends only on Mode. The dialog closes after sending.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            if(Mode == ConnectionUpdateMode.RequestedByPeer)
            {
                SendAcceptAndUpdate();
            }
            else if(Mode == ConnectionUpdateMode.RequestedLocally)
            {
                //btnUpdate_Click is used for two cases (depending on the button text)

                //1. MCP update case
                SendUpdate();
            }
            else
            {
                throw new ArgumentException();
            }

            Close();
        }

        /// <summary>
        /// Shared by the Accept button and SendAutoAcceptUpdate, and it always sends in this order:
        /// response first, then the update.
        /// </summary>
        private void SendAcceptAndUpdate()
        {
            //This means, that this window automatically answers the peer with "Accept", if "Update" gets clicked.
            SendResponseCommand(ResponseType.Accepted);

            //We have to wait a bit before sending the update command. (workaround...)
            //Since the events are too "close", the peer device may not be able to process one before the other.
            //It's actually a peer's bug, but that's irrelevant here....
            System.Threading.Thread.Sleep(50);

            // The 50 ms sleep runs on the calling thread, which is the UI thread when this is
            // reached from the button, so the form stops responding for that long.
            SendUpdate();
        }

        /// <summary>
        /// Sends Rejected only. No update command follows.
        /// </summary>
        private void btnReject_Click(object sender, EventArgs e)
        {
            SendReject();
            Close();
        }

        /// <summary>
        /// Answers the peer's request with Rejected, as the Reject button does.
        /// </summary>
        public void SendReject()
        {
            SendResponseCommand(ResponseType.Rejected);
        }

        /// <summary>
        /// Raised with the current control values. Subscribers receive the finished command text
        /// and never see the dialog's fields.
        /// </summary>
        private void SendUpdate()
        {
            if (RequestingScriptCommand == null)
            {
                return;
            }

            string command = GenerateUpdateCommand();
            ScriptEventArgs args = new ScriptEventArgs();
            args.Command = command;
            RequestingScriptCommand(this, args);
        }

        /// <summary>
        /// Lets a caller accept a peer request without user input. Minimum takes the peer's
        /// minimum, Maximum the peer's maximum, and Medium takes the midpoint; for example, min 10
        /// and max 50 gives 10 + 40 / 2 = 30 ms. The interval is assigned through the control, so a
        /// value outside 7.5 to 4000 throws before anything is sent.
        /// </summary>
        public void SendAutoAcceptUpdate(AutoConnectionIntervalEnum autoInterval)
        {
            double interval;

            switch (autoInterval)
            {
                case AutoConnectionIntervalEnum.Minimum:
                    interval = ConnectionIntervalMinMs;
                    break;
                case AutoConnectionIntervalEnum.Medium:
                    double range = ConnectionIntervalMaxMs - ConnectionIntervalMinMs;
                    interval = ConnectionIntervalMinMs + range / 2.0;
                    break;
                case AutoConnectionIntervalEnum.Maximum:
                    interval = ConnectionIntervalMaxMs;
                    break;
                default:
                    throw new ArgumentException();
            }

            ConnectionIntervalMs = interval;

            SendAcceptAndUpdate();
        }

        /// <summary>
        /// The integer values sent are taken from declaration order: Accepted is 0 and Rejected is
        /// 1. Reordering the members changes the numbers sent to the peer.
        /// </summary>
        private enum ResponseType
        {
            Accepted,
            Rejected,
        };

        private void SendResponseCommand(ResponseType response)
        {
            //We use another identifier than Identifier, because Identifier tells the Ulpbt class, that a command was received.
            //But we don't want that, since this command is from master to slave, and not the other way round like the commands that are received by the Ulpbt class.
            //<identifier>, accepted
            //<identifier>, rejected

            if (RequestingScriptCommand == null)
            {
                return;
            }

            // For example, Identifier 3 with Rejected produces "SendConnectionUpdateResponse(3,
            // 1)".
            string command = string.Format("SendConnectionUpdateResponse({0}, {1})", Identifier, (int)response);
            ScriptEventArgs args = new ScriptEventArgs();
            args.Command = command;
            RequestingScriptCommand(this, args);
        }

        /// <summary>
        /// Builds text such as "UpdateConnParams(7.5, 0, 100)". The invariant culture keeps the
        /// interval's decimal separator a period, so a comma cannot be mistaken for an argument
        /// separator. Latency and timeout are integers and have no separator.
        /// </summary>
        private string GenerateUpdateCommand()
        {
            string intervalString, latencyString, supervisionString;
            intervalString = ConnectionIntervalMs.ToString(CultureInfo.InvariantCulture);
            latencyString = Latency.ToString();
            supervisionString = SupervisionTimeoutMs.ToString();

            string s = string.Format("UpdateConnParams({0}, {1}, {2})", intervalString, latencyString, supervisionString);
            return s;
        }

        #region general

        /// <summary>
        /// Wired only to numConnInterval, the one control whose value can have a fractional part.
        /// </summary>
        private void numMinConnInterval_ValueChanged(object sender, EventArgs e)
        {
            AdaptDecimalPlaces(sender);
        }

        /// <summary>
        /// Shows only as many decimals as the value needs. remainder1 is the fractional part;
        /// remainder2 is that fraction times supervisionTimeoutIncrementMs (10), reduced mod 1.
        /// Examples: 10 gives 0 and 0, so 0 places. 7.5 gives 0.5, and then 5 mod 1 = 0, so 1
        /// place. 8.75 gives 0.75, and then 7.5 mod 1 = 0.5, so 2 places.
        /// </summary>
        private static void AdaptDecimalPlaces(object sender)
        {
            var numericUpDown = (NumericUpDown)sender;
            decimal value = numericUpDown.Value;

            decimal remainder1 = decimal.Remainder(value, 1);
            decimal remainder2 = decimal.Remainder((remainder1 * supervisionTimeoutIncrementMs), 1);

            bool needsDecimalPlace1 = remainder1 != 0;
            bool needsDecimalPlace2 = remainder2 != 0;

            if (needsDecimalPlace2)
            {
                numericUpDown.DecimalPlaces = 2;
            }
            else if (needsDecimalPlace1)
            {
                numericUpDown.DecimalPlaces = 1;
            }
            else
            {
                numericUpDown.DecimalPlaces = 0;
            }
        }

        private void numGeneric_KeyPress(object sender, KeyPressEventArgs e)
        {
            ConvertCommaToPeriod(e);
        }

        /// <summary>
        /// Rewrites the keystroke before the control sees it, so a typed comma reaches the control
        /// as a period.
        /// </summary>
        private static void ConvertCommaToPeriod(KeyPressEventArgs e)
        {
            if (e.KeyChar == ',')
            {
                e.KeyChar = '.';
            }
        }
        #endregion

        #region Designer

        private IContainer components = null;

        private Label label1;
        private Label label2;
        private NumericUpDown numConnInterval;
        private NumericUpDown numLatency;
        private NumericUpDown numSupervisionTimeout;
        private Label label4;
        private Button btnCancel;
        private Button btnUpdate;
        private Button btnReject;
        private Label lblHeader;
        private Label label5;
        private Label label3;
        private Label lblConnIntMin;
        private Label lblConnIntMax;

        /// <summary>
        /// Releases components created by the designer, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The Reject button starts hidden, and the min/max labels hold
        /// placeholder text until RefreshMode replaces it. btnCancel is also the form's
        /// CancelButton, so Escape triggers it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmConnectionUpdateDialog));
            this.label1 = new Label();
            this.label2 = new Label();
            this.numConnInterval = new NumericUpDown();
            this.numLatency = new NumericUpDown();
            this.numSupervisionTimeout = new NumericUpDown();
            this.label4 = new Label();
            this.btnCancel = new Button();
            this.btnUpdate = new Button();
            this.btnReject = new Button();
            this.lblHeader = new Label();
            this.label5 = new Label();
            this.label3 = new Label();
            this.lblConnIntMin = new Label();
            this.lblConnIntMax = new Label();
            ((ISupportInitialize)(this.numConnInterval)).BeginInit();
            ((ISupportInitialize)(this.numLatency)).BeginInit();
            ((ISupportInitialize)(this.numSupervisionTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 43);
            this.label1.Name = "label1";
            this.label1.Size = new Size(101, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Connection interval:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 77);
            this.label2.Name = "label2";
            this.label2.Size = new Size(48, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Latency:";
            // 
            // numConnInterval
            // 
            this.numConnInterval.Location = new Point(131, 41);
            this.numConnInterval.Name = "numConnInterval";
            this.numConnInterval.Size = new Size(60, 20);
            this.numConnInterval.TabIndex = 0;
            this.numConnInterval.ValueChanged += new EventHandler(this.numMinConnInterval_ValueChanged);
            this.numConnInterval.KeyPress += new KeyPressEventHandler(this.numGeneric_KeyPress);
            // 
            // numLatency
            // 
            this.numLatency.Location = new Point(131, 75);
            this.numLatency.Name = "numLatency";
            this.numLatency.Size = new Size(60, 20);
            this.numLatency.TabIndex = 2;
            this.numLatency.KeyPress += new KeyPressEventHandler(this.numGeneric_KeyPress);
            // 
            // numSupervisionTimeout
            // 
            this.numSupervisionTimeout.Location = new Point(131, 109);
            this.numSupervisionTimeout.Name = "numSupervisionTimeout";
            this.numSupervisionTimeout.Size = new Size(60, 20);
            this.numSupervisionTimeout.TabIndex = 3;
            this.numSupervisionTimeout.KeyPress += new KeyPressEventHandler(this.numGeneric_KeyPress);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(12, 111);
            this.label4.Name = "label4";
            this.label4.Size = new Size(102, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Supervision timeout:";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(214, 160);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnUpdate.Location = new Point(133, 160);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new Size(75, 23);
            this.btnUpdate.TabIndex = 5;
            this.btnUpdate.Text = "Update";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            // 
            // btnReject
            // 
            this.btnReject.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnReject.Location = new Point(52, 160);
            this.btnReject.Name = "btnReject";
            this.btnReject.Size = new Size(75, 23);
            this.btnReject.TabIndex = 4;
            this.btnReject.Text = "Reject";
            this.btnReject.UseVisualStyleBackColor = true;
            this.btnReject.Visible = false;
            this.btnReject.Click += new EventHandler(this.btnReject_Click);
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.Location = new Point(12, 13);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new Size(66, 13);
            this.lblHeader.TabIndex = 9;
            this.lblHeader.Text = "(header text)";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(193, 43);
            this.label5.Name = "label5";
            this.label5.Size = new Size(20, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "ms";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(193, 111);
            this.label3.Name = "label3";
            this.label3.Size = new Size(20, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "ms";
            // 
            // lblConnIntMin
            // 
            this.lblConnIntMin.AutoSize = true;
            this.lblConnIntMin.Font = new Font("Microsoft Sans Serif", 7F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblConnIntMin.Location = new Point(215, 36);
            this.lblConnIntMin.Name = "lblConnIntMin";
            this.lblConnIntMin.Size = new Size(23, 13);
            this.lblConnIntMin.TabIndex = 13;
            this.lblConnIntMin.Text = "min";
            // 
            // lblConnIntMax
            // 
            this.lblConnIntMax.AutoSize = true;
            this.lblConnIntMax.Font = new Font("Microsoft Sans Serif", 7F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblConnIntMax.Location = new Point(215, 53);
            this.lblConnIntMax.Name = "lblConnIntMax";
            this.lblConnIntMax.Size = new Size(26, 13);
            this.lblConnIntMax.TabIndex = 14;
            this.lblConnIntMax.Text = "max";
            // 
            // frmConnectionUpdateDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(301, 195);
            this.Controls.Add(this.lblConnIntMax);
            this.Controls.Add(this.lblConnIntMin);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.btnReject);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.numSupervisionTimeout);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.numLatency);
            this.Controls.Add(this.numConnInterval);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmConnectionUpdateDialog";
            this.Text = "Connection parameters update";
            ((ISupportInitialize)(this.numConnInterval)).EndInit();
            ((ISupportInitialize)(this.numLatency)).EndInit();
            ((ISupportInitialize)(this.numSupervisionTimeout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
