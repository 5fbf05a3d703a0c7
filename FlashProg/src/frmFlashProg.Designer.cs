using System.ComponentModel;
using System.Windows.Forms;

namespace FlashProg
{
    partial class frmFlashProg
    {
        private IContainer components = null;
        private GroupBox gbOutput;
        private RichTextBox tbOutput;
        private GroupBox gbFlashProg;
        private GroupBox groupBox4;
        private Button btnMainHexFileDialog;
        public TextBox tbMainHexFileLocation;
        private Button btnProgramFlash;
        private Button btnScriptFileDialog;
        public TextBox tbProgrammingAppLocation;
        private GroupBox gbSerialNumber;
        private ContextMenuStrip cmOutput;
        private ToolStripMenuItem clearToolStripMenuItem;
        private GroupBox gbFlashApplication;
        private TextBox tbDeviceSerial;
        private Button btnFlashExit;
        private GroupBox gbButtons;
        private GroupBox gbProgram;
        private ProgressBar pbProgress;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFlashProg));
            this.gbOutput = new System.Windows.Forms.GroupBox();
            this.tbOutput = new System.Windows.Forms.RichTextBox();
            this.cmOutput = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gbFlashProg = new System.Windows.Forms.GroupBox();
            this.gbProgram = new System.Windows.Forms.GroupBox();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.btnProgramFlash = new System.Windows.Forms.Button();
            this.gbFlashApplication = new System.Windows.Forms.GroupBox();
            this.tbProgrammingAppLocation = new System.Windows.Forms.TextBox();
            this.btnScriptFileDialog = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.btnMainHexFileDialog = new System.Windows.Forms.Button();
            this.tbMainHexFileLocation = new System.Windows.Forms.TextBox();
            this.gbSerialNumber = new System.Windows.Forms.GroupBox();
            this.tbDeviceSerial = new System.Windows.Forms.TextBox();
            this.gbButtons = new System.Windows.Forms.GroupBox();
            this.btnFlashExit = new System.Windows.Forms.Button();
            this.gbOutput.SuspendLayout();
            this.cmOutput.SuspendLayout();
            this.gbFlashProg.SuspendLayout();
            this.gbProgram.SuspendLayout();
            this.gbFlashApplication.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.gbSerialNumber.SuspendLayout();
            this.gbButtons.SuspendLayout();
            this.SuspendLayout();
            this.gbOutput.Controls.Add(this.tbOutput);
            this.gbOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbOutput.Location = new System.Drawing.Point(3, 109);
            this.gbOutput.Name = "gbOutput";
            this.gbOutput.Size = new System.Drawing.Size(553, 149);
            this.gbOutput.TabIndex = 1;
            this.gbOutput.TabStop = false;
            this.gbOutput.Text = "Output";
            this.tbOutput.ContextMenuStrip = this.cmOutput;
            this.tbOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbOutput.Font = new System.Drawing.Font("Lucida Console", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbOutput.Location = new System.Drawing.Point(3, 16);
            this.tbOutput.Name = "tbOutput";
            this.tbOutput.Size = new System.Drawing.Size(547, 130);
            this.tbOutput.TabIndex = 0;
            this.tbOutput.Text = "";
            this.tbOutput.TextChanged += new System.EventHandler(this.tbOutput_TextChanged);
            this.cmOutput.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearToolStripMenuItem});
            this.cmOutput.Name = "cmOutput";
            this.cmOutput.ShowImageMargin = false;
            this.cmOutput.Size = new System.Drawing.Size(77, 26);
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new System.Drawing.Size(76, 22);
            this.clearToolStripMenuItem.Text = "Clear";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
            this.gbFlashProg.BackColor = System.Drawing.SystemColors.Control;
            this.gbFlashProg.Controls.Add(this.gbOutput);
            this.gbFlashProg.Controls.Add(this.gbProgram);
            this.gbFlashProg.Controls.Add(this.groupBox4);
            this.gbFlashProg.Controls.Add(this.gbSerialNumber);
            this.gbFlashProg.Controls.Add(this.gbButtons);
            this.gbFlashProg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbFlashProg.Location = new System.Drawing.Point(0, 0);
            this.gbFlashProg.Name = "gbFlashProg";
            this.gbFlashProg.Size = new System.Drawing.Size(559, 305);
            this.gbFlashProg.TabIndex = 0;
            this.gbFlashProg.TabStop = false;
            this.gbProgram.Controls.Add(this.pbProgress);
            this.gbProgram.Controls.Add(this.btnProgramFlash);
            this.gbProgram.Controls.Add(this.gbFlashApplication);
            this.gbProgram.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbProgram.Location = new System.Drawing.Point(3, 64);
            this.gbProgram.Name = "gbProgram";
            this.gbProgram.Size = new System.Drawing.Size(553, 45);
            this.gbProgram.TabIndex = 6;
            this.gbProgram.TabStop = false;
            this.gbProgram.Text = "Progress";
            this.pbProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbProgress.Location = new System.Drawing.Point(6, 14);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(467, 23);
            this.pbProgress.TabIndex = 1;
            this.btnProgramFlash.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnProgramFlash.Location = new System.Drawing.Point(479, 14);
            this.btnProgramFlash.Name = "btnProgramFlash";
            this.btnProgramFlash.Size = new System.Drawing.Size(68, 23);
            this.btnProgramFlash.TabIndex = 0;
            this.btnProgramFlash.Text = "Program";
            this.btnProgramFlash.UseVisualStyleBackColor = true;
            this.btnProgramFlash.Click += new System.EventHandler(this.btnProgramFlash_Click);
            this.gbFlashApplication.Controls.Add(this.tbProgrammingAppLocation);
            this.gbFlashApplication.Controls.Add(this.btnScriptFileDialog);
            this.gbFlashApplication.Enabled = false;
            this.gbFlashApplication.Location = new System.Drawing.Point(0, 101);
            this.gbFlashApplication.Name = "gbFlashApplication";
            this.gbFlashApplication.Size = new System.Drawing.Size(553, 50);
            this.gbFlashApplication.TabIndex = 3;
            this.gbFlashApplication.TabStop = false;
            this.gbFlashApplication.Text = "Flash application";
            this.gbFlashApplication.Visible = false;
            this.tbProgrammingAppLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbProgrammingAppLocation.BackColor = System.Drawing.SystemColors.MenuBar;
            this.tbProgrammingAppLocation.Location = new System.Drawing.Point(6, 19);
            this.tbProgrammingAppLocation.Name = "tbProgrammingAppLocation";
            this.tbProgrammingAppLocation.ReadOnly = true;
            this.tbProgrammingAppLocation.Size = new System.Drawing.Size(467, 20);
            this.tbProgrammingAppLocation.TabIndex = 0;
            this.tbProgrammingAppLocation.TextChanged += new System.EventHandler(this.tbScriptLocation_TextChanged);
            this.btnScriptFileDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnScriptFileDialog.Location = new System.Drawing.Point(479, 17);
            this.btnScriptFileDialog.Name = "btnScriptFileDialog";
            this.btnScriptFileDialog.Size = new System.Drawing.Size(68, 23);
            this.btnScriptFileDialog.TabIndex = 1;
            this.btnScriptFileDialog.Text = "Browse...";
            this.btnScriptFileDialog.UseVisualStyleBackColor = true;
            this.btnScriptFileDialog.Click += new System.EventHandler(this.btnProgrammingAppDialog_Click);
            this.groupBox4.Controls.Add(this.btnMainHexFileDialog);
            this.groupBox4.Controls.Add(this.tbMainHexFileLocation);
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox4.Location = new System.Drawing.Point(3, 16);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(553, 48);
            this.groupBox4.TabIndex = 2;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Hex file";
            this.btnMainHexFileDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMainHexFileDialog.Location = new System.Drawing.Point(479, 16);
            this.btnMainHexFileDialog.Name = "btnMainHexFileDialog";
            this.btnMainHexFileDialog.Size = new System.Drawing.Size(68, 23);
            this.btnMainHexFileDialog.TabIndex = 1;
            this.btnMainHexFileDialog.Text = "Browse...";
            this.btnMainHexFileDialog.UseVisualStyleBackColor = true;
            this.btnMainHexFileDialog.Click += new System.EventHandler(this.btnMainHexFileDialog_Click);
            this.tbMainHexFileLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMainHexFileLocation.Location = new System.Drawing.Point(6, 19);
            this.tbMainHexFileLocation.Name = "tbMainHexFileLocation";
            this.tbMainHexFileLocation.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tbMainHexFileLocation.Size = new System.Drawing.Size(467, 20);
            this.tbMainHexFileLocation.TabIndex = 0;
            this.tbMainHexFileLocation.TextChanged += new System.EventHandler(this.tbMainHexFileLocation_TextChanged);
            this.gbSerialNumber.Controls.Add(this.tbDeviceSerial);
            this.gbSerialNumber.Location = new System.Drawing.Point(3, 16);
            this.gbSerialNumber.Name = "gbSerialNumber";
            this.gbSerialNumber.Size = new System.Drawing.Size(553, 48);
            this.gbSerialNumber.TabIndex = 0;
            this.gbSerialNumber.TabStop = false;
            this.gbSerialNumber.Text = "Device serial number";
            this.tbDeviceSerial.Location = new System.Drawing.Point(6, 19);
            this.tbDeviceSerial.Name = "tbDeviceSerial";
            this.tbDeviceSerial.ReadOnly = true;
            this.tbDeviceSerial.Size = new System.Drawing.Size(100, 20);
            this.tbDeviceSerial.TabIndex = 0;
            this.gbButtons.Controls.Add(this.btnFlashExit);
            this.gbButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbButtons.Location = new System.Drawing.Point(3, 258);
            this.gbButtons.Name = "gbButtons";
            this.gbButtons.Size = new System.Drawing.Size(553, 44);
            this.gbButtons.TabIndex = 5;
            this.gbButtons.TabStop = false;
            this.btnFlashExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFlashExit.Location = new System.Drawing.Point(479, 15);
            this.btnFlashExit.Name = "btnFlashExit";
            this.btnFlashExit.Size = new System.Drawing.Size(68, 23);
            this.btnFlashExit.TabIndex = 4;
            this.btnFlashExit.Text = "Close";
            this.btnFlashExit.UseVisualStyleBackColor = true;
            this.btnFlashExit.Click += new System.EventHandler(this.btnFlashOk_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(559, 305);
            this.Controls.Add(this.gbFlashProg);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmFlashProg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Flash programming";
            this.Shown += new System.EventHandler(this.frmFlashProg_Shown);
            this.gbOutput.ResumeLayout(false);
            this.cmOutput.ResumeLayout(false);
            this.gbFlashProg.ResumeLayout(false);
            this.gbProgram.ResumeLayout(false);
            this.gbFlashApplication.ResumeLayout(false);
            this.gbFlashApplication.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.gbSerialNumber.ResumeLayout(false);
            this.gbSerialNumber.PerformLayout();
            this.gbButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
