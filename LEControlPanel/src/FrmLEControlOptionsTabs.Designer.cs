namespace LEControlPanel
{
    partial class frmLEControlOptionsTabs
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLEControlOptionsTabs));
            this.btnOptionsCancel = new System.Windows.Forms.Button();
            this.btnOptionsOk = new System.Windows.Forms.Button();
            this.msOptions = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreDefaultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ttOptions = new System.Windows.Forms.ToolTip(this.components);
            this.gbOptionsAutoConnInt = new System.Windows.Forms.GroupBox();
            this.rbOptionsConnIntMin = new System.Windows.Forms.RadioButton();
            this.rbOptionsConnIntMax = new System.Windows.Forms.RadioButton();
            this.rbOptionsConnIntMedium = new System.Windows.Forms.RadioButton();
            this.tabSecurity = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbIoKeyboardDisplay = new System.Windows.Forms.RadioButton();
            this.rbIoNoInpuNoOutput = new System.Windows.Forms.RadioButton();
            this.rbIoKeyboardOnly = new System.Windows.Forms.RadioButton();
            this.rbIoDisplayYesNo = new System.Windows.Forms.RadioButton();
            this.rbIoDisplayOnly = new System.Windows.Forms.RadioButton();
            this.tabCommonOptions = new System.Windows.Forms.TabPage();
            this.gbOptionsAddressTypeOwn = new System.Windows.Forms.GroupBox();
            this.cbOptionsAddressTypeOwnPrivate = new System.Windows.Forms.ComboBox();
            this.rbOptionsAddressTypeOwnPrivate = new System.Windows.Forms.RadioButton();
            this.rbOptionsAddressTypeOwnPublic = new System.Windows.Forms.RadioButton();
            this.tabAdvertiserOptions = new System.Windows.Forms.TabPage();
            this.gbOptionsAdvInterval = new System.Windows.Forms.GroupBox();
            this.tbOptionsAdvInterval = new System.Windows.Forms.TextBox();
            this.lblOptionsAdvInterval = new System.Windows.Forms.Label();
            this.trbOptionsAdvInterval = new System.Windows.Forms.TrackBar();
            this.gbOptionsAdvChannels = new System.Windows.Forms.GroupBox();
            this.cbOptionsAdvCh39 = new System.Windows.Forms.CheckBox();
            this.cbOptionsAdvCh38 = new System.Windows.Forms.CheckBox();
            this.cbOptionsAdvCh37 = new System.Windows.Forms.CheckBox();
            this.gbOptionsAdvType = new System.Windows.Forms.GroupBox();
            this.rbOptionsAdvTypeNonConnectable = new System.Windows.Forms.RadioButton();
            this.rbOptionsAdvTypeConnectable = new System.Windows.Forms.RadioButton();
            this.tabScanOptions = new System.Windows.Forms.TabPage();
            this.gbOptionsScanViewType = new System.Windows.Forms.GroupBox();
            this.rbOptionsTableView = new System.Windows.Forms.RadioButton();
            this.rbOptionsTreeView = new System.Windows.Forms.RadioButton();
            this.gbOptionsScanWindow = new System.Windows.Forms.GroupBox();
            this.tbOptionsScanWindow = new System.Windows.Forms.TextBox();
            this.lblOptionsScanWindow = new System.Windows.Forms.Label();
            this.trbOptionsScanWindow = new System.Windows.Forms.TrackBar();
            this.gbOptionsScanInterval = new System.Windows.Forms.GroupBox();
            this.tbOptionsScanInterval = new System.Windows.Forms.TextBox();
            this.lblOptionsScanInterval = new System.Windows.Forms.Label();
            this.trbOptionsScanInterval = new System.Windows.Forms.TrackBar();
            this.gbOptionsScanType = new System.Windows.Forms.GroupBox();
            this.rbOptionsScanTypeActive = new System.Windows.Forms.RadioButton();
            this.rbOptionsScanTypePassive = new System.Windows.Forms.RadioButton();
            this.tabConnectionOptions = new System.Windows.Forms.TabPage();
            this.gbOptionsAutoResponse = new System.Windows.Forms.GroupBox();
            this.cbOptionsAutoResponse = new System.Windows.Forms.CheckBox();
            this.gbOptionsConnSupervisionTimeout = new System.Windows.Forms.GroupBox();
            this.tbOptionsConnSupervisionTimeout = new System.Windows.Forms.TextBox();
            this.lblOptionsConnSupervisionTimeout = new System.Windows.Forms.Label();
            this.trbOptionsConnSupervisionTimeout = new System.Windows.Forms.TrackBar();
            this.gbOptionsConnSlaveLatency = new System.Windows.Forms.GroupBox();
            this.tbOptionsConnSlaveLatency = new System.Windows.Forms.TextBox();
            this.trbOptionsConnSlaveLatency = new System.Windows.Forms.TrackBar();
            this.gbOptionsConnInterval = new System.Windows.Forms.GroupBox();
            this.tbOptionsConnInterval = new System.Windows.Forms.TextBox();
            this.lblOptionsConnInterval = new System.Windows.Forms.Label();
            this.trbOptionsConnInterval = new System.Windows.Forms.TrackBar();
            this.gbOptionsConnScanWindow = new System.Windows.Forms.GroupBox();
            this.tbOptionsConnScanWindow = new System.Windows.Forms.TextBox();
            this.lblOptionsConnScanWindow = new System.Windows.Forms.Label();
            this.trbOptionsConnScanWindow = new System.Windows.Forms.TrackBar();
            this.gbOptionsConnScanInterval = new System.Windows.Forms.GroupBox();
            this.tbOptionsConnScanInterval = new System.Windows.Forms.TextBox();
            this.lblOptionsConnScanInterval = new System.Windows.Forms.Label();
            this.trbOptionsConnScanInterval = new System.Windows.Forms.TrackBar();
            this.tcOptions = new System.Windows.Forms.TabControl();
            this.tabLog = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbVerbosityLow = new System.Windows.Forms.RadioButton();
            this.rbVerbosityMedium = new System.Windows.Forms.RadioButton();
            this.rbVerbosityHigh = new System.Windows.Forms.RadioButton();
            this.tabSerialPort = new System.Windows.Forms.TabPage();
            this.gbOptionsSerialPort = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbOptionsBaudrate = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gbOptionsShowSerialPorts = new System.Windows.Forms.GroupBox();
            this.rbOptionsShowAllPorts = new System.Windows.Forms.RadioButton();
            this.rbOptionsShowKnownPorts = new System.Windows.Forms.RadioButton();
            this.gbOobSupport = new System.Windows.Forms.GroupBox();
            this.rbOobNotPresent = new System.Windows.Forms.RadioButton();
            this.rbOobPresent = new System.Windows.Forms.RadioButton();
            this.msOptions.SuspendLayout();
            this.gbOptionsAutoConnInt.SuspendLayout();
            this.tabSecurity.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabCommonOptions.SuspendLayout();
            this.gbOptionsAddressTypeOwn.SuspendLayout();
            this.tabAdvertiserOptions.SuspendLayout();
            this.gbOptionsAdvInterval.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsAdvInterval)).BeginInit();
            this.gbOptionsAdvChannels.SuspendLayout();
            this.gbOptionsAdvType.SuspendLayout();
            this.tabScanOptions.SuspendLayout();
            this.gbOptionsScanViewType.SuspendLayout();
            this.gbOptionsScanWindow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsScanWindow)).BeginInit();
            this.gbOptionsScanInterval.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsScanInterval)).BeginInit();
            this.gbOptionsScanType.SuspendLayout();
            this.tabConnectionOptions.SuspendLayout();
            this.gbOptionsAutoResponse.SuspendLayout();
            this.gbOptionsConnSupervisionTimeout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsConnSupervisionTimeout)).BeginInit();
            this.gbOptionsConnSlaveLatency.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsConnSlaveLatency)).BeginInit();
            this.gbOptionsConnInterval.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsConnInterval)).BeginInit();
            this.gbOptionsConnScanWindow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsConnScanWindow)).BeginInit();
            this.gbOptionsConnScanInterval.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsConnScanInterval)).BeginInit();
            this.tcOptions.SuspendLayout();
            this.tabLog.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabSerialPort.SuspendLayout();
            this.gbOptionsSerialPort.SuspendLayout();
            this.gbOptionsShowSerialPorts.SuspendLayout();
            this.gbOobSupport.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOptionsCancel
            // 
            this.btnOptionsCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOptionsCancel.Location = new System.Drawing.Point(255, 517);
            this.btnOptionsCancel.Name = "btnOptionsCancel";
            this.btnOptionsCancel.Size = new System.Drawing.Size(75, 23);
            this.btnOptionsCancel.TabIndex = 1;
            this.btnOptionsCancel.Text = "Cancel";
            this.btnOptionsCancel.UseVisualStyleBackColor = true;
            this.btnOptionsCancel.Click += new System.EventHandler(this.btnOptionsCancel_Click);
            // 
            // btnOptionsOk
            // 
            this.btnOptionsOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOptionsOk.Location = new System.Drawing.Point(174, 517);
            this.btnOptionsOk.Name = "btnOptionsOk";
            this.btnOptionsOk.Size = new System.Drawing.Size(75, 23);
            this.btnOptionsOk.TabIndex = 1;
            this.btnOptionsOk.Text = "OK";
            this.btnOptionsOk.UseVisualStyleBackColor = true;
            this.btnOptionsOk.Click += new System.EventHandler(this.btnOptionsOk_Click);
            // 
            // msOptions
            // 
            this.msOptions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.msOptions.Location = new System.Drawing.Point(0, 0);
            this.msOptions.Name = "msOptions";
            this.msOptions.Size = new System.Drawing.Size(334, 24);
            this.msOptions.TabIndex = 2;
            this.msOptions.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportToolStripMenuItem,
            this.importToolStripMenuItem,
            this.restoreDefaultsToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.exportToolStripMenuItem.Text = "Save to file...";
            this.exportToolStripMenuItem.ToolTipText = "Save current options to xml file";
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripMenuItem_Click);
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.importToolStripMenuItem.Text = "Load from file...";
            this.importToolStripMenuItem.ToolTipText = "Load previously saved options from xml file";
            this.importToolStripMenuItem.Click += new System.EventHandler(this.importToolStripMenuItem_Click);
            // 
            // restoreDefaultsToolStripMenuItem
            // 
            this.restoreDefaultsToolStripMenuItem.Name = "restoreDefaultsToolStripMenuItem";
            this.restoreDefaultsToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.restoreDefaultsToolStripMenuItem.Text = "Restore default values";
            this.restoreDefaultsToolStripMenuItem.ToolTipText = "Restore all options to default values";
            this.restoreDefaultsToolStripMenuItem.Click += new System.EventHandler(this.restoreDefaultsToolStripMenuItem_Click);
            // 
            // gbOptionsAutoConnInt
            // 
            this.gbOptionsAutoConnInt.Controls.Add(this.rbOptionsConnIntMin);
            this.gbOptionsAutoConnInt.Controls.Add(this.rbOptionsConnIntMax);
            this.gbOptionsAutoConnInt.Controls.Add(this.rbOptionsConnIntMedium);
            this.gbOptionsAutoConnInt.Location = new System.Drawing.Point(31, 42);
            this.gbOptionsAutoConnInt.Name = "gbOptionsAutoConnInt";
            this.gbOptionsAutoConnInt.Size = new System.Drawing.Size(221, 42);
            this.gbOptionsAutoConnInt.TabIndex = 4;
            this.gbOptionsAutoConnInt.TabStop = false;
            this.gbOptionsAutoConnInt.Text = "Selected connection interval";
            this.ttOptions.SetToolTip(this.gbOptionsAutoConnInt, "Connection interval selected based on requested range");
            // 
            // rbOptionsConnIntMin
            // 
            this.rbOptionsConnIntMin.AutoSize = true;
            this.rbOptionsConnIntMin.Location = new System.Drawing.Point(10, 19);
            this.rbOptionsConnIntMin.Name = "rbOptionsConnIntMin";
            this.rbOptionsConnIntMin.Size = new System.Drawing.Size(66, 17);
            this.rbOptionsConnIntMin.TabIndex = 1;
            this.rbOptionsConnIntMin.TabStop = true;
            this.rbOptionsConnIntMin.Text = "Minimum";
            this.rbOptionsConnIntMin.UseVisualStyleBackColor = true;
            // 
            // rbOptionsConnIntMax
            // 
            this.rbOptionsConnIntMax.AutoSize = true;
            this.rbOptionsConnIntMax.Location = new System.Drawing.Point(150, 19);
            this.rbOptionsConnIntMax.Name = "rbOptionsConnIntMax";
            this.rbOptionsConnIntMax.Size = new System.Drawing.Size(69, 17);
            this.rbOptionsConnIntMax.TabIndex = 3;
            this.rbOptionsConnIntMax.TabStop = true;
            this.rbOptionsConnIntMax.Text = "Maximum";
            this.rbOptionsConnIntMax.UseVisualStyleBackColor = true;
            // 
            // rbOptionsConnIntMedium
            // 
            this.rbOptionsConnIntMedium.AutoSize = true;
            this.rbOptionsConnIntMedium.Location = new System.Drawing.Point(82, 19);
            this.rbOptionsConnIntMedium.Name = "rbOptionsConnIntMedium";
            this.rbOptionsConnIntMedium.Size = new System.Drawing.Size(62, 17);
            this.rbOptionsConnIntMedium.TabIndex = 2;
            this.rbOptionsConnIntMedium.TabStop = true;
            this.rbOptionsConnIntMedium.Text = "Medium";
            this.rbOptionsConnIntMedium.UseVisualStyleBackColor = true;
            // 
            // tabSecurity
            // 
            this.tabSecurity.Controls.Add(this.gbOobSupport);
            this.tabSecurity.Controls.Add(this.groupBox1);
            this.tabSecurity.Location = new System.Drawing.Point(4, 22);
            this.tabSecurity.Name = "tabSecurity";
            this.tabSecurity.Padding = new System.Windows.Forms.Padding(3);
            this.tabSecurity.Size = new System.Drawing.Size(325, 458);
            this.tabSecurity.TabIndex = 4;
            this.tabSecurity.Text = "Security";
            this.tabSecurity.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbIoKeyboardDisplay);
            this.groupBox1.Controls.Add(this.rbIoNoInpuNoOutput);
            this.groupBox1.Controls.Add(this.rbIoKeyboardOnly);
            this.groupBox1.Controls.Add(this.rbIoDisplayYesNo);
            this.groupBox1.Controls.Add(this.rbIoDisplayOnly);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(319, 139);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "IO capabilities";
            // 
            // rbIoKeyboardDisplay
            // 
            this.rbIoKeyboardDisplay.AutoSize = true;
            this.rbIoKeyboardDisplay.Location = new System.Drawing.Point(28, 112);
            this.rbIoKeyboardDisplay.Name = "rbIoKeyboardDisplay";
            this.rbIoKeyboardDisplay.Size = new System.Drawing.Size(126, 17);
            this.rbIoKeyboardDisplay.TabIndex = 4;
            this.rbIoKeyboardDisplay.TabStop = true;
            this.rbIoKeyboardDisplay.Text = "Keyboard and display";
            this.rbIoKeyboardDisplay.UseVisualStyleBackColor = true;
            // 
            // rbIoNoInpuNoOutput
            // 
            this.rbIoNoInpuNoOutput.AutoSize = true;
            this.rbIoNoInpuNoOutput.Location = new System.Drawing.Point(28, 20);
            this.rbIoNoInpuNoOutput.Name = "rbIoNoInpuNoOutput";
            this.rbIoNoInpuNoOutput.Size = new System.Drawing.Size(133, 17);
            this.rbIoNoInpuNoOutput.TabIndex = 3;
            this.rbIoNoInpuNoOutput.TabStop = true;
            this.rbIoNoInpuNoOutput.Text = "No keyboard or display";
            this.rbIoNoInpuNoOutput.UseVisualStyleBackColor = true;
            // 
            // rbIoKeyboardOnly
            // 
            this.rbIoKeyboardOnly.AutoSize = true;
            this.rbIoKeyboardOnly.Location = new System.Drawing.Point(28, 66);
            this.rbIoKeyboardOnly.Name = "rbIoKeyboardOnly";
            this.rbIoKeyboardOnly.Size = new System.Drawing.Size(92, 17);
            this.rbIoKeyboardOnly.TabIndex = 2;
            this.rbIoKeyboardOnly.TabStop = true;
            this.rbIoKeyboardOnly.Text = "Keyboard only";
            this.rbIoKeyboardOnly.UseVisualStyleBackColor = true;
            // 
            // rbIoDisplayYesNo
            // 
            this.rbIoDisplayYesNo.AutoSize = true;
            this.rbIoDisplayYesNo.Location = new System.Drawing.Point(28, 89);
            this.rbIoDisplayYesNo.Name = "rbIoDisplayYesNo";
            this.rbIoDisplayYesNo.Size = new System.Drawing.Size(163, 17);
            this.rbIoDisplayYesNo.TabIndex = 1;
            this.rbIoDisplayYesNo.TabStop = true;
            this.rbIoDisplayYesNo.Text = "Display and yes/no keyboard";
            this.rbIoDisplayYesNo.UseVisualStyleBackColor = true;
            // 
            // rbIoDisplayOnly
            // 
            this.rbIoDisplayOnly.AutoSize = true;
            this.rbIoDisplayOnly.Location = new System.Drawing.Point(28, 43);
            this.rbIoDisplayOnly.Name = "rbIoDisplayOnly";
            this.rbIoDisplayOnly.Size = new System.Drawing.Size(81, 17);
            this.rbIoDisplayOnly.TabIndex = 0;
            this.rbIoDisplayOnly.TabStop = true;
            this.rbIoDisplayOnly.Text = "Display only";
            this.rbIoDisplayOnly.UseVisualStyleBackColor = true;
            // 
            // tabCommonOptions
            // 
            this.tabCommonOptions.Controls.Add(this.gbOptionsAddressTypeOwn);
            this.tabCommonOptions.Location = new System.Drawing.Point(4, 22);
            this.tabCommonOptions.Name = "tabCommonOptions";
            this.tabCommonOptions.Size = new System.Drawing.Size(325, 458);
            this.tabCommonOptions.TabIndex = 3;
            this.tabCommonOptions.Text = "Shared";
            this.tabCommonOptions.UseVisualStyleBackColor = true;
            // 
            // gbOptionsAddressTypeOwn
            // 
            this.gbOptionsAddressTypeOwn.Controls.Add(this.cbOptionsAddressTypeOwnPrivate);
            this.gbOptionsAddressTypeOwn.Controls.Add(this.rbOptionsAddressTypeOwnPrivate);
            this.gbOptionsAddressTypeOwn.Controls.Add(this.rbOptionsAddressTypeOwnPublic);
            this.gbOptionsAddressTypeOwn.Location = new System.Drawing.Point(8, 7);
            this.gbOptionsAddressTypeOwn.Name = "gbOptionsAddressTypeOwn";
            this.gbOptionsAddressTypeOwn.Size = new System.Drawing.Size(267, 86);
            this.gbOptionsAddressTypeOwn.TabIndex = 11;
            this.gbOptionsAddressTypeOwn.TabStop = false;
            this.gbOptionsAddressTypeOwn.Text = "Own address type";
            // 
            // cbOptionsAddressTypeOwnPrivate
            // 
            this.cbOptionsAddressTypeOwnPrivate.Enabled = false;
            this.cbOptionsAddressTypeOwnPrivate.FormattingEnabled = true;
            this.cbOptionsAddressTypeOwnPrivate.Items.AddRange(new object[] {
            "b1eaceb1eace",
            "b1e1e5515a11",
            "ac001b104a11",
            "604b1e604b1e"});
            this.cbOptionsAddressTypeOwnPrivate.Location = new System.Drawing.Point(96, 50);
            this.cbOptionsAddressTypeOwnPrivate.Name = "cbOptionsAddressTypeOwnPrivate";
            this.cbOptionsAddressTypeOwnPrivate.Size = new System.Drawing.Size(130, 21);
            this.cbOptionsAddressTypeOwnPrivate.TabIndex = 2;
            this.cbOptionsAddressTypeOwnPrivate.Text = "b1eaceb1eace";
            // 
            // rbOptionsAddressTypeOwnPrivate
            // 
            this.rbOptionsAddressTypeOwnPrivate.AutoSize = true;
            this.rbOptionsAddressTypeOwnPrivate.Location = new System.Drawing.Point(19, 51);
            this.rbOptionsAddressTypeOwnPrivate.Name = "rbOptionsAddressTypeOwnPrivate";
            this.rbOptionsAddressTypeOwnPrivate.Size = new System.Drawing.Size(65, 17);
            this.rbOptionsAddressTypeOwnPrivate.TabIndex = 1;
            this.rbOptionsAddressTypeOwnPrivate.Text = "Random";
            this.rbOptionsAddressTypeOwnPrivate.UseVisualStyleBackColor = true;
            this.rbOptionsAddressTypeOwnPrivate.CheckedChanged += new System.EventHandler(this.rbOptionsAddressTypeOwnPrivate_CheckedChanged);
            // 
            // rbOptionsAddressTypeOwnPublic
            // 
            this.rbOptionsAddressTypeOwnPublic.AutoSize = true;
            this.rbOptionsAddressTypeOwnPublic.Checked = true;
            this.rbOptionsAddressTypeOwnPublic.Location = new System.Drawing.Point(19, 27);
            this.rbOptionsAddressTypeOwnPublic.Name = "rbOptionsAddressTypeOwnPublic";
            this.rbOptionsAddressTypeOwnPublic.Size = new System.Drawing.Size(54, 17);
            this.rbOptionsAddressTypeOwnPublic.TabIndex = 0;
            this.rbOptionsAddressTypeOwnPublic.TabStop = true;
            this.rbOptionsAddressTypeOwnPublic.Text = "Public";
            this.rbOptionsAddressTypeOwnPublic.UseVisualStyleBackColor = true;
            // 
            // tabAdvertiserOptions
            // 
            this.tabAdvertiserOptions.Controls.Add(this.gbOptionsAdvInterval);
            this.tabAdvertiserOptions.Controls.Add(this.gbOptionsAdvChannels);
            this.tabAdvertiserOptions.Controls.Add(this.gbOptionsAdvType);
            this.tabAdvertiserOptions.Location = new System.Drawing.Point(4, 22);
            this.tabAdvertiserOptions.Name = "tabAdvertiserOptions";
            this.tabAdvertiserOptions.Padding = new System.Windows.Forms.Padding(3);
            this.tabAdvertiserOptions.Size = new System.Drawing.Size(325, 458);
            this.tabAdvertiserOptions.TabIndex = 1;
            this.tabAdvertiserOptions.Text = "Advertising";
            this.tabAdvertiserOptions.UseVisualStyleBackColor = true;
            // 
            // gbOptionsAdvInterval
            // 
            this.gbOptionsAdvInterval.Controls.Add(this.tbOptionsAdvInterval);
            this.gbOptionsAdvInterval.Controls.Add(this.lblOptionsAdvInterval);
            this.gbOptionsAdvInterval.Controls.Add(this.trbOptionsAdvInterval);
            this.gbOptionsAdvInterval.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsAdvInterval.Location = new System.Drawing.Point(3, 119);
            this.gbOptionsAdvInterval.Name = "gbOptionsAdvInterval";
            this.gbOptionsAdvInterval.Size = new System.Drawing.Size(319, 75);
            this.gbOptionsAdvInterval.TabIndex = 9;
            this.gbOptionsAdvInterval.TabStop = false;
            this.gbOptionsAdvInterval.Text = "Advertising interval";
            // 
            // tbOptionsAdvInterval
            // 
            this.tbOptionsAdvInterval.Location = new System.Drawing.Point(183, 26);
            this.tbOptionsAdvInterval.Name = "tbOptionsAdvInterval";
            this.tbOptionsAdvInterval.Size = new System.Drawing.Size(54, 20);
            this.tbOptionsAdvInterval.TabIndex = 5;
            this.tbOptionsAdvInterval.Leave += new System.EventHandler(this.tbGeneric_TextChanged);
            // 
            // lblOptionsAdvInterval
            // 
            this.lblOptionsAdvInterval.AutoSize = true;
            this.lblOptionsAdvInterval.Location = new System.Drawing.Point(241, 29);
            this.lblOptionsAdvInterval.Name = "lblOptionsAdvInterval";
            this.lblOptionsAdvInterval.Size = new System.Drawing.Size(20, 13);
            this.lblOptionsAdvInterval.TabIndex = 2;
            this.lblOptionsAdvInterval.Text = "ms";
            // 
            // trbOptionsAdvInterval
            // 
            this.trbOptionsAdvInterval.Location = new System.Drawing.Point(7, 20);
            this.trbOptionsAdvInterval.Name = "trbOptionsAdvInterval";
            this.trbOptionsAdvInterval.Size = new System.Drawing.Size(170, 45);
            this.trbOptionsAdvInterval.TabIndex = 0;
            this.trbOptionsAdvInterval.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trbOptionsAdvInterval.Value = 10;
            this.trbOptionsAdvInterval.Scroll += new System.EventHandler(this.trbGeneric_Scroll);
            // 
            // gbOptionsAdvChannels
            // 
            this.gbOptionsAdvChannels.Controls.Add(this.cbOptionsAdvCh39);
            this.gbOptionsAdvChannels.Controls.Add(this.cbOptionsAdvCh38);
            this.gbOptionsAdvChannels.Controls.Add(this.cbOptionsAdvCh37);
            this.gbOptionsAdvChannels.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsAdvChannels.Location = new System.Drawing.Point(3, 59);
            this.gbOptionsAdvChannels.Name = "gbOptionsAdvChannels";
            this.gbOptionsAdvChannels.Size = new System.Drawing.Size(319, 60);
            this.gbOptionsAdvChannels.TabIndex = 8;
            this.gbOptionsAdvChannels.TabStop = false;
            this.gbOptionsAdvChannels.Text = "Advertising channels";
            // 
            // cbOptionsAdvCh39
            // 
            this.cbOptionsAdvCh39.AutoSize = true;
            this.cbOptionsAdvCh39.Checked = true;
            this.cbOptionsAdvCh39.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbOptionsAdvCh39.Location = new System.Drawing.Point(181, 19);
            this.cbOptionsAdvCh39.Name = "cbOptionsAdvCh39";
            this.cbOptionsAdvCh39.Size = new System.Drawing.Size(56, 17);
            this.cbOptionsAdvCh39.TabIndex = 0;
            this.cbOptionsAdvCh39.Text = "ch. 39";
            this.cbOptionsAdvCh39.UseVisualStyleBackColor = true;
            // 
            // cbOptionsAdvCh38
            // 
            this.cbOptionsAdvCh38.AutoSize = true;
            this.cbOptionsAdvCh38.Checked = true;
            this.cbOptionsAdvCh38.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbOptionsAdvCh38.Location = new System.Drawing.Point(103, 19);
            this.cbOptionsAdvCh38.Name = "cbOptionsAdvCh38";
            this.cbOptionsAdvCh38.Size = new System.Drawing.Size(56, 17);
            this.cbOptionsAdvCh38.TabIndex = 0;
            this.cbOptionsAdvCh38.Text = "ch. 38";
            this.cbOptionsAdvCh38.UseVisualStyleBackColor = true;
            // 
            // cbOptionsAdvCh37
            // 
            this.cbOptionsAdvCh37.AutoSize = true;
            this.cbOptionsAdvCh37.Checked = true;
            this.cbOptionsAdvCh37.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbOptionsAdvCh37.Location = new System.Drawing.Point(17, 19);
            this.cbOptionsAdvCh37.Name = "cbOptionsAdvCh37";
            this.cbOptionsAdvCh37.Size = new System.Drawing.Size(56, 17);
            this.cbOptionsAdvCh37.TabIndex = 0;
            this.cbOptionsAdvCh37.Text = "ch. 37";
            this.cbOptionsAdvCh37.UseVisualStyleBackColor = true;
            // 
            // gbOptionsAdvType
            // 
            this.gbOptionsAdvType.Controls.Add(this.rbOptionsAdvTypeNonConnectable);
            this.gbOptionsAdvType.Controls.Add(this.rbOptionsAdvTypeConnectable);
            this.gbOptionsAdvType.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsAdvType.Location = new System.Drawing.Point(3, 3);
            this.gbOptionsAdvType.Name = "gbOptionsAdvType";
            this.gbOptionsAdvType.Size = new System.Drawing.Size(319, 56);
            this.gbOptionsAdvType.TabIndex = 7;
            this.gbOptionsAdvType.TabStop = false;
            this.gbOptionsAdvType.Text = "Advertising type";
            // 
            // rbOptionsAdvTypeNonConnectable
            // 
            this.rbOptionsAdvTypeNonConnectable.AutoSize = true;
            this.rbOptionsAdvTypeNonConnectable.Location = new System.Drawing.Point(117, 20);
            this.rbOptionsAdvTypeNonConnectable.Name = "rbOptionsAdvTypeNonConnectable";
            this.rbOptionsAdvTypeNonConnectable.Size = new System.Drawing.Size(107, 17);
            this.rbOptionsAdvTypeNonConnectable.TabIndex = 0;
            this.rbOptionsAdvTypeNonConnectable.Text = "Non-connectable";
            this.rbOptionsAdvTypeNonConnectable.UseVisualStyleBackColor = true;
            // 
            // rbOptionsAdvTypeConnectable
            // 
            this.rbOptionsAdvTypeConnectable.AutoSize = true;
            this.rbOptionsAdvTypeConnectable.Checked = true;
            this.rbOptionsAdvTypeConnectable.Location = new System.Drawing.Point(17, 20);
            this.rbOptionsAdvTypeConnectable.Name = "rbOptionsAdvTypeConnectable";
            this.rbOptionsAdvTypeConnectable.Size = new System.Drawing.Size(85, 17);
            this.rbOptionsAdvTypeConnectable.TabIndex = 0;
            this.rbOptionsAdvTypeConnectable.TabStop = true;
            this.rbOptionsAdvTypeConnectable.Text = "Connectable";
            this.rbOptionsAdvTypeConnectable.UseVisualStyleBackColor = true;
            // 
            // tabScanOptions
            // 
            this.tabScanOptions.Controls.Add(this.gbOptionsScanViewType);
            this.tabScanOptions.Controls.Add(this.gbOptionsScanWindow);
            this.tabScanOptions.Controls.Add(this.gbOptionsScanInterval);
            this.tabScanOptions.Controls.Add(this.gbOptionsScanType);
            this.tabScanOptions.Location = new System.Drawing.Point(4, 22);
            this.tabScanOptions.Name = "tabScanOptions";
            this.tabScanOptions.Padding = new System.Windows.Forms.Padding(3);
            this.tabScanOptions.Size = new System.Drawing.Size(325, 458);
            this.tabScanOptions.TabIndex = 0;
            this.tabScanOptions.Text = "Scanning";
            this.tabScanOptions.UseVisualStyleBackColor = true;
            // 
            // gbOptionsScanViewType
            // 
            this.gbOptionsScanViewType.Controls.Add(this.rbOptionsTableView);
            this.gbOptionsScanViewType.Controls.Add(this.rbOptionsTreeView);
            this.gbOptionsScanViewType.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsScanViewType.Location = new System.Drawing.Point(3, 190);
            this.gbOptionsScanViewType.Name = "gbOptionsScanViewType";
            this.gbOptionsScanViewType.Size = new System.Drawing.Size(319, 63);
            this.gbOptionsScanViewType.TabIndex = 3;
            this.gbOptionsScanViewType.TabStop = false;
            this.gbOptionsScanViewType.Text = "Device discovery view type";
            // 
            // rbOptionsTableView
            // 
            this.rbOptionsTableView.AutoSize = true;
            this.rbOptionsTableView.Location = new System.Drawing.Point(113, 24);
            this.rbOptionsTableView.Name = "rbOptionsTableView";
            this.rbOptionsTableView.Size = new System.Drawing.Size(77, 17);
            this.rbOptionsTableView.TabIndex = 1;
            this.rbOptionsTableView.TabStop = true;
            this.rbOptionsTableView.Text = "Table view";
            this.rbOptionsTableView.UseVisualStyleBackColor = true;
            // 
            // rbOptionsTreeView
            // 
            this.rbOptionsTreeView.AutoSize = true;
            this.rbOptionsTreeView.Location = new System.Drawing.Point(17, 24);
            this.rbOptionsTreeView.Name = "rbOptionsTreeView";
            this.rbOptionsTreeView.Size = new System.Drawing.Size(72, 17);
            this.rbOptionsTreeView.TabIndex = 0;
            this.rbOptionsTreeView.TabStop = true;
            this.rbOptionsTreeView.Text = "Tree view";
            this.rbOptionsTreeView.UseVisualStyleBackColor = true;
            // 
            // gbOptionsScanWindow
            // 
            this.gbOptionsScanWindow.Controls.Add(this.tbOptionsScanWindow);
            this.gbOptionsScanWindow.Controls.Add(this.lblOptionsScanWindow);
            this.gbOptionsScanWindow.Controls.Add(this.trbOptionsScanWindow);
            this.gbOptionsScanWindow.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsScanWindow.Location = new System.Drawing.Point(3, 127);
            this.gbOptionsScanWindow.Name = "gbOptionsScanWindow";
            this.gbOptionsScanWindow.Size = new System.Drawing.Size(319, 63);
            this.gbOptionsScanWindow.TabIndex = 1;
            this.gbOptionsScanWindow.TabStop = false;
            this.gbOptionsScanWindow.Text = "Scan window";
            // 
            // tbOptionsScanWindow
            // 
            this.tbOptionsScanWindow.Location = new System.Drawing.Point(189, 19);
            this.tbOptionsScanWindow.Name = "tbOptionsScanWindow";
            this.tbOptionsScanWindow.Size = new System.Drawing.Size(54, 20);
            this.tbOptionsScanWindow.TabIndex = 5;
            this.tbOptionsScanWindow.Leave += new System.EventHandler(this.tbGeneric_TextChanged);
            // 
            // lblOptionsScanWindow
            // 
            this.lblOptionsScanWindow.AutoSize = true;
            this.lblOptionsScanWindow.Location = new System.Drawing.Point(241, 22);
            this.lblOptionsScanWindow.Name = "lblOptionsScanWindow";
            this.lblOptionsScanWindow.Size = new System.Drawing.Size(20, 13);
            this.lblOptionsScanWindow.TabIndex = 1;
            this.lblOptionsScanWindow.Text = "ms";
            // 
            // trbOptionsScanWindow
            // 
            this.trbOptionsScanWindow.Location = new System.Drawing.Point(8, 13);
            this.trbOptionsScanWindow.Name = "trbOptionsScanWindow";
            this.trbOptionsScanWindow.Size = new System.Drawing.Size(175, 45);
            this.trbOptionsScanWindow.TabIndex = 0;
            this.trbOptionsScanWindow.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trbOptionsScanWindow.Value = 5;
            this.trbOptionsScanWindow.Scroll += new System.EventHandler(this.trbGeneric_Scroll);
            // 
            // gbOptionsScanInterval
            // 
            this.gbOptionsScanInterval.Controls.Add(this.tbOptionsScanInterval);
            this.gbOptionsScanInterval.Controls.Add(this.lblOptionsScanInterval);
            this.gbOptionsScanInterval.Controls.Add(this.trbOptionsScanInterval);
            this.gbOptionsScanInterval.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsScanInterval.Location = new System.Drawing.Point(3, 59);
            this.gbOptionsScanInterval.Name = "gbOptionsScanInterval";
            this.gbOptionsScanInterval.Size = new System.Drawing.Size(319, 68);
            this.gbOptionsScanInterval.TabIndex = 0;
            this.gbOptionsScanInterval.TabStop = false;
            this.gbOptionsScanInterval.Text = "Scan interval";
            // 
            // tbOptionsScanInterval
            // 
            this.tbOptionsScanInterval.Location = new System.Drawing.Point(188, 23);
            this.tbOptionsScanInterval.Name = "tbOptionsScanInterval";
            this.tbOptionsScanInterval.Size = new System.Drawing.Size(54, 20);
            this.tbOptionsScanInterval.TabIndex = 5;
            this.tbOptionsScanInterval.Leave += new System.EventHandler(this.tbGeneric_TextChanged);
            // 
            // lblOptionsScanInterval
            // 
            this.lblOptionsScanInterval.AutoSize = true;
            this.lblOptionsScanInterval.Location = new System.Drawing.Point(241, 26);
            this.lblOptionsScanInterval.Name = "lblOptionsScanInterval";
            this.lblOptionsScanInterval.Size = new System.Drawing.Size(20, 13);
            this.lblOptionsScanInterval.TabIndex = 1;
            this.lblOptionsScanInterval.Text = "ms";
            // 
            // trbOptionsScanInterval
            // 
            this.trbOptionsScanInterval.Location = new System.Drawing.Point(7, 15);
            this.trbOptionsScanInterval.Name = "trbOptionsScanInterval";
            this.trbOptionsScanInterval.Size = new System.Drawing.Size(175, 45);
            this.trbOptionsScanInterval.TabIndex = 0;
            this.trbOptionsScanInterval.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trbOptionsScanInterval.Value = 10;
            this.trbOptionsScanInterval.Scroll += new System.EventHandler(this.trbGeneric_Scroll);
            // 
            // gbOptionsScanType
            // 
            this.gbOptionsScanType.Controls.Add(this.rbOptionsScanTypeActive);
            this.gbOptionsScanType.Controls.Add(this.rbOptionsScanTypePassive);
            this.gbOptionsScanType.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsScanType.Location = new System.Drawing.Point(3, 3);
            this.gbOptionsScanType.Name = "gbOptionsScanType";
            this.gbOptionsScanType.Size = new System.Drawing.Size(319, 56);
            this.gbOptionsScanType.TabIndex = 2;
            this.gbOptionsScanType.TabStop = false;
            this.gbOptionsScanType.Text = "Scan Type";
            // 
            // rbOptionsScanTypeActive
            // 
            this.rbOptionsScanTypeActive.AutoSize = true;
            this.rbOptionsScanTypeActive.Checked = true;
            this.rbOptionsScanTypeActive.Location = new System.Drawing.Point(113, 19);
            this.rbOptionsScanTypeActive.Name = "rbOptionsScanTypeActive";
            this.rbOptionsScanTypeActive.Size = new System.Drawing.Size(81, 17);
            this.rbOptionsScanTypeActive.TabIndex = 1;
            this.rbOptionsScanTypeActive.TabStop = true;
            this.rbOptionsScanTypeActive.Text = "Active scan";
            this.rbOptionsScanTypeActive.UseVisualStyleBackColor = true;
            // 
            // rbOptionsScanTypePassive
            // 
            this.rbOptionsScanTypePassive.AutoSize = true;
            this.rbOptionsScanTypePassive.Location = new System.Drawing.Point(17, 19);
            this.rbOptionsScanTypePassive.Name = "rbOptionsScanTypePassive";
            this.rbOptionsScanTypePassive.Size = new System.Drawing.Size(88, 17);
            this.rbOptionsScanTypePassive.TabIndex = 0;
            this.rbOptionsScanTypePassive.Text = "Passive scan";
            this.rbOptionsScanTypePassive.UseVisualStyleBackColor = true;
            // 
            // tabConnectionOptions
            // 
            this.tabConnectionOptions.Controls.Add(this.gbOptionsAutoResponse);
            this.tabConnectionOptions.Controls.Add(this.gbOptionsConnSupervisionTimeout);
            this.tabConnectionOptions.Controls.Add(this.gbOptionsConnSlaveLatency);
            this.tabConnectionOptions.Controls.Add(this.gbOptionsConnInterval);
            this.tabConnectionOptions.Controls.Add(this.gbOptionsConnScanWindow);
            this.tabConnectionOptions.Controls.Add(this.gbOptionsConnScanInterval);
            this.tabConnectionOptions.Location = new System.Drawing.Point(4, 22);
            this.tabConnectionOptions.Name = "tabConnectionOptions";
            this.tabConnectionOptions.Size = new System.Drawing.Size(325, 458);
            this.tabConnectionOptions.TabIndex = 2;
            this.tabConnectionOptions.Text = "Connection parameters";
            this.tabConnectionOptions.UseVisualStyleBackColor = true;
            // 
            // gbOptionsAutoResponse
            // 
            this.gbOptionsAutoResponse.Controls.Add(this.gbOptionsAutoConnInt);
            this.gbOptionsAutoResponse.Controls.Add(this.cbOptionsAutoResponse);
            this.gbOptionsAutoResponse.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsAutoResponse.Location = new System.Drawing.Point(0, 334);
            this.gbOptionsAutoResponse.Name = "gbOptionsAutoResponse";
            this.gbOptionsAutoResponse.Size = new System.Drawing.Size(325, 94);
            this.gbOptionsAutoResponse.TabIndex = 5;
            this.gbOptionsAutoResponse.TabStop = false;
            this.gbOptionsAutoResponse.Text = "Automatic connection update response";
            // 
            // cbOptionsAutoResponse
            // 
            this.cbOptionsAutoResponse.AutoSize = true;
            this.cbOptionsAutoResponse.Location = new System.Drawing.Point(18, 19);
            this.cbOptionsAutoResponse.Name = "cbOptionsAutoResponse";
            this.cbOptionsAutoResponse.Size = new System.Drawing.Size(119, 17);
            this.cbOptionsAutoResponse.TabIndex = 0;
            this.cbOptionsAutoResponse.Text = "Enable auto accept";
            this.cbOptionsAutoResponse.UseVisualStyleBackColor = true;
            this.cbOptionsAutoResponse.CheckedChanged += new System.EventHandler(this.cbOptionsAutoResponse_CheckedChanged);
            // 
            // gbOptionsConnSupervisionTimeout
            // 
            this.gbOptionsConnSupervisionTimeout.Controls.Add(this.tbOptionsConnSupervisionTimeout);
            this.gbOptionsConnSupervisionTimeout.Controls.Add(this.lblOptionsConnSupervisionTimeout);
            this.gbOptionsConnSupervisionTimeout.Controls.Add(this.trbOptionsConnSupervisionTimeout);
            this.gbOptionsConnSupervisionTimeout.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsConnSupervisionTimeout.Location = new System.Drawing.Point(0, 267);
            this.gbOptionsConnSupervisionTimeout.Name = "gbOptionsConnSupervisionTimeout";
            this.gbOptionsConnSupervisionTimeout.Size = new System.Drawing.Size(325, 67);
            this.gbOptionsConnSupervisionTimeout.TabIndex = 4;
            this.gbOptionsConnSupervisionTimeout.TabStop = false;
            this.gbOptionsConnSupervisionTimeout.Text = "Connection supervision timeout";
            // 
            // tbOptionsConnSupervisionTimeout
            // 
            this.tbOptionsConnSupervisionTimeout.Location = new System.Drawing.Point(188, 19);
            this.tbOptionsConnSupervisionTimeout.Name = "tbOptionsConnSupervisionTimeout";
            this.tbOptionsConnSupervisionTimeout.Size = new System.Drawing.Size(54, 20);
            this.tbOptionsConnSupervisionTimeout.TabIndex = 5;
            this.tbOptionsConnSupervisionTimeout.Leave += new System.EventHandler(this.tbGeneric_TextChanged);
            // 
            // lblOptionsConnSupervisionTimeout
            // 
            this.lblOptionsConnSupervisionTimeout.AutoSize = true;
            this.lblOptionsConnSupervisionTimeout.Location = new System.Drawing.Point(241, 25);
            this.lblOptionsConnSupervisionTimeout.Name = "lblOptionsConnSupervisionTimeout";
            this.lblOptionsConnSupervisionTimeout.Size = new System.Drawing.Size(20, 13);
            this.lblOptionsConnSupervisionTimeout.TabIndex = 4;
            this.lblOptionsConnSupervisionTimeout.Text = "ms";
            // 
            // trbOptionsConnSupervisionTimeout
            // 
            this.trbOptionsConnSupervisionTimeout.Location = new System.Drawing.Point(7, 16);
            this.trbOptionsConnSupervisionTimeout.Name = "trbOptionsConnSupervisionTimeout";
            this.trbOptionsConnSupervisionTimeout.Size = new System.Drawing.Size(177, 45);
            this.trbOptionsConnSupervisionTimeout.TabIndex = 1;
            this.trbOptionsConnSupervisionTimeout.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trbOptionsConnSupervisionTimeout.Value = 10;
            this.trbOptionsConnSupervisionTimeout.Scroll += new System.EventHandler(this.trbGeneric_Scroll);
            // 
            // gbOptionsConnSlaveLatency
            // 
            this.gbOptionsConnSlaveLatency.Controls.Add(this.tbOptionsConnSlaveLatency);
            this.gbOptionsConnSlaveLatency.Controls.Add(this.trbOptionsConnSlaveLatency);
            this.gbOptionsConnSlaveLatency.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsConnSlaveLatency.Location = new System.Drawing.Point(0, 198);
            this.gbOptionsConnSlaveLatency.Name = "gbOptionsConnSlaveLatency";
            this.gbOptionsConnSlaveLatency.Size = new System.Drawing.Size(325, 69);
            this.gbOptionsConnSlaveLatency.TabIndex = 3;
            this.gbOptionsConnSlaveLatency.TabStop = false;
            this.gbOptionsConnSlaveLatency.Text = "Connection slave latency";
            // 
            // tbOptionsConnSlaveLatency
            // 
            this.tbOptionsConnSlaveLatency.Location = new System.Drawing.Point(188, 22);
            this.tbOptionsConnSlaveLatency.Name = "tbOptionsConnSlaveLatency";
            this.tbOptionsConnSlaveLatency.Size = new System.Drawing.Size(54, 20);
            this.tbOptionsConnSlaveLatency.TabIndex = 5;
            this.tbOptionsConnSlaveLatency.Leave += new System.EventHandler(this.tbGeneric_TextChanged);
            // 
            // trbOptionsConnSlaveLatency
            // 
            this.trbOptionsConnSlaveLatency.Location = new System.Drawing.Point(8, 18);
            this.trbOptionsConnSlaveLatency.Name = "trbOptionsConnSlaveLatency";
            this.trbOptionsConnSlaveLatency.Size = new System.Drawing.Size(176, 45);
            this.trbOptionsConnSlaveLatency.TabIndex = 1;
            this.trbOptionsConnSlaveLatency.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trbOptionsConnSlaveLatency.Scroll += new System.EventHandler(this.trbGeneric_Scroll);
            // 
            // gbOptionsConnInterval
            // 
            this.gbOptionsConnInterval.Controls.Add(this.tbOptionsConnInterval);
            this.gbOptionsConnInterval.Controls.Add(this.lblOptionsConnInterval);
            this.gbOptionsConnInterval.Controls.Add(this.trbOptionsConnInterval);
            this.gbOptionsConnInterval.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsConnInterval.Location = new System.Drawing.Point(0, 127);
            this.gbOptionsConnInterval.Name = "gbOptionsConnInterval";
            this.gbOptionsConnInterval.Size = new System.Drawing.Size(325, 71);
            this.gbOptionsConnInterval.TabIndex = 2;
            this.gbOptionsConnInterval.TabStop = false;
            this.gbOptionsConnInterval.Text = "Connection interval";
            // 
            // tbOptionsConnInterval
            // 
            this.tbOptionsConnInterval.Location = new System.Drawing.Point(188, 21);
            this.tbOptionsConnInterval.Name = "tbOptionsConnInterval";
            this.tbOptionsConnInterval.Size = new System.Drawing.Size(54, 20);
            this.tbOptionsConnInterval.TabIndex = 5;
            this.tbOptionsConnInterval.Leave += new System.EventHandler(this.tbGeneric_TextChanged);
            // 
            // lblOptionsConnInterval
            // 
            this.lblOptionsConnInterval.AutoSize = true;
            this.lblOptionsConnInterval.Location = new System.Drawing.Point(241, 28);
            this.lblOptionsConnInterval.Name = "lblOptionsConnInterval";
            this.lblOptionsConnInterval.Size = new System.Drawing.Size(20, 13);
            this.lblOptionsConnInterval.TabIndex = 4;
            this.lblOptionsConnInterval.Text = "ms";
            // 
            // trbOptionsConnInterval
            // 
            this.trbOptionsConnInterval.Location = new System.Drawing.Point(8, 19);
            this.trbOptionsConnInterval.Name = "trbOptionsConnInterval";
            this.trbOptionsConnInterval.Size = new System.Drawing.Size(176, 45);
            this.trbOptionsConnInterval.TabIndex = 1;
            this.trbOptionsConnInterval.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trbOptionsConnInterval.Value = 8;
            this.trbOptionsConnInterval.Scroll += new System.EventHandler(this.trbGeneric_Scroll);
            // 
            // gbOptionsConnScanWindow
            // 
            this.gbOptionsConnScanWindow.Controls.Add(this.tbOptionsConnScanWindow);
            this.gbOptionsConnScanWindow.Controls.Add(this.lblOptionsConnScanWindow);
            this.gbOptionsConnScanWindow.Controls.Add(this.trbOptionsConnScanWindow);
            this.gbOptionsConnScanWindow.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsConnScanWindow.Location = new System.Drawing.Point(0, 58);
            this.gbOptionsConnScanWindow.Name = "gbOptionsConnScanWindow";
            this.gbOptionsConnScanWindow.Size = new System.Drawing.Size(325, 69);
            this.gbOptionsConnScanWindow.TabIndex = 1;
            this.gbOptionsConnScanWindow.TabStop = false;
            this.gbOptionsConnScanWindow.Text = "Connection scan window";
            // 
            // tbOptionsConnScanWindow
            // 
            this.tbOptionsConnScanWindow.Location = new System.Drawing.Point(189, 21);
            this.tbOptionsConnScanWindow.Name = "tbOptionsConnScanWindow";
            this.tbOptionsConnScanWindow.Size = new System.Drawing.Size(54, 20);
            this.tbOptionsConnScanWindow.TabIndex = 5;
            this.tbOptionsConnScanWindow.Leave += new System.EventHandler(this.tbGeneric_TextChanged);
            // 
            // lblOptionsConnScanWindow
            // 
            this.lblOptionsConnScanWindow.AutoSize = true;
            this.lblOptionsConnScanWindow.Location = new System.Drawing.Point(242, 28);
            this.lblOptionsConnScanWindow.Name = "lblOptionsConnScanWindow";
            this.lblOptionsConnScanWindow.Size = new System.Drawing.Size(20, 13);
            this.lblOptionsConnScanWindow.TabIndex = 4;
            this.lblOptionsConnScanWindow.Text = "ms";
            // 
            // trbOptionsConnScanWindow
            // 
            this.trbOptionsConnScanWindow.Location = new System.Drawing.Point(7, 18);
            this.trbOptionsConnScanWindow.Name = "trbOptionsConnScanWindow";
            this.trbOptionsConnScanWindow.Size = new System.Drawing.Size(178, 45);
            this.trbOptionsConnScanWindow.TabIndex = 1;
            this.trbOptionsConnScanWindow.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trbOptionsConnScanWindow.Value = 3;
            this.trbOptionsConnScanWindow.Scroll += new System.EventHandler(this.trbGeneric_Scroll);
            // 
            // gbOptionsConnScanInterval
            // 
            this.gbOptionsConnScanInterval.Controls.Add(this.tbOptionsConnScanInterval);
            this.gbOptionsConnScanInterval.Controls.Add(this.lblOptionsConnScanInterval);
            this.gbOptionsConnScanInterval.Controls.Add(this.trbOptionsConnScanInterval);
            this.gbOptionsConnScanInterval.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsConnScanInterval.Location = new System.Drawing.Point(0, 0);
            this.gbOptionsConnScanInterval.Name = "gbOptionsConnScanInterval";
            this.gbOptionsConnScanInterval.Size = new System.Drawing.Size(325, 58);
            this.gbOptionsConnScanInterval.TabIndex = 0;
            this.gbOptionsConnScanInterval.TabStop = false;
            this.gbOptionsConnScanInterval.Text = "Connection scan interval";
            // 
            // tbOptionsConnScanInterval
            // 
            this.tbOptionsConnScanInterval.Location = new System.Drawing.Point(188, 13);
            this.tbOptionsConnScanInterval.Name = "tbOptionsConnScanInterval";
            this.tbOptionsConnScanInterval.Size = new System.Drawing.Size(54, 20);
            this.tbOptionsConnScanInterval.TabIndex = 4;
            this.tbOptionsConnScanInterval.Leave += new System.EventHandler(this.tbGeneric_TextChanged);
            // 
            // lblOptionsConnScanInterval
            // 
            this.lblOptionsConnScanInterval.AutoSize = true;
            this.lblOptionsConnScanInterval.Location = new System.Drawing.Point(241, 16);
            this.lblOptionsConnScanInterval.Name = "lblOptionsConnScanInterval";
            this.lblOptionsConnScanInterval.Size = new System.Drawing.Size(20, 13);
            this.lblOptionsConnScanInterval.TabIndex = 3;
            this.lblOptionsConnScanInterval.Text = "ms";
            // 
            // trbOptionsConnScanInterval
            // 
            this.trbOptionsConnScanInterval.Location = new System.Drawing.Point(7, 11);
            this.trbOptionsConnScanInterval.Name = "trbOptionsConnScanInterval";
            this.trbOptionsConnScanInterval.Size = new System.Drawing.Size(177, 45);
            this.trbOptionsConnScanInterval.TabIndex = 0;
            this.trbOptionsConnScanInterval.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trbOptionsConnScanInterval.Value = 3;
            this.trbOptionsConnScanInterval.Scroll += new System.EventHandler(this.trbGeneric_Scroll);
            // 
            // tcOptions
            // 
            this.tcOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tcOptions.Controls.Add(this.tabConnectionOptions);
            this.tcOptions.Controls.Add(this.tabScanOptions);
            this.tcOptions.Controls.Add(this.tabSecurity);
            this.tcOptions.Controls.Add(this.tabLog);
            this.tcOptions.Controls.Add(this.tabSerialPort);
            this.tcOptions.Controls.Add(this.tabCommonOptions);
            this.tcOptions.Controls.Add(this.tabAdvertiserOptions);
            this.tcOptions.Location = new System.Drawing.Point(0, 27);
            this.tcOptions.Name = "tcOptions";
            this.tcOptions.SelectedIndex = 0;
            this.tcOptions.Size = new System.Drawing.Size(333, 484);
            this.tcOptions.TabIndex = 0;
            // 
            // tabLog
            // 
            this.tabLog.Controls.Add(this.groupBox2);
            this.tabLog.Location = new System.Drawing.Point(4, 22);
            this.tabLog.Name = "tabLog";
            this.tabLog.Padding = new System.Windows.Forms.Padding(3);
            this.tabLog.Size = new System.Drawing.Size(325, 458);
            this.tabLog.TabIndex = 5;
            this.tabLog.Text = "Log";
            this.tabLog.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbVerbosityLow);
            this.groupBox2.Controls.Add(this.rbVerbosityMedium);
            this.groupBox2.Controls.Add(this.rbVerbosityHigh);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(3, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(319, 90);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Log file verbosity level";
            // 
            // rbVerbosityLow
            // 
            this.rbVerbosityLow.AutoSize = true;
            this.rbVerbosityLow.Location = new System.Drawing.Point(28, 66);
            this.rbVerbosityLow.Name = "rbVerbosityLow";
            this.rbVerbosityLow.Size = new System.Drawing.Size(45, 17);
            this.rbVerbosityLow.TabIndex = 2;
            this.rbVerbosityLow.Text = "Low";
            this.rbVerbosityLow.UseVisualStyleBackColor = true;
            // 
            // rbVerbosityMedium
            // 
            this.rbVerbosityMedium.AutoSize = true;
            this.rbVerbosityMedium.Location = new System.Drawing.Point(28, 43);
            this.rbVerbosityMedium.Name = "rbVerbosityMedium";
            this.rbVerbosityMedium.Size = new System.Drawing.Size(62, 17);
            this.rbVerbosityMedium.TabIndex = 1;
            this.rbVerbosityMedium.Text = "Medium";
            this.rbVerbosityMedium.UseVisualStyleBackColor = true;
            // 
            // rbVerbosityHigh
            // 
            this.rbVerbosityHigh.AutoSize = true;
            this.rbVerbosityHigh.Checked = true;
            this.rbVerbosityHigh.Location = new System.Drawing.Point(28, 20);
            this.rbVerbosityHigh.Name = "rbVerbosityHigh";
            this.rbVerbosityHigh.Size = new System.Drawing.Size(88, 17);
            this.rbVerbosityHigh.TabIndex = 0;
            this.rbVerbosityHigh.TabStop = true;
            this.rbVerbosityHigh.Text = "High (default)";
            this.rbVerbosityHigh.UseVisualStyleBackColor = true;
            // 
            // tabSerialPort
            // 
            this.tabSerialPort.Controls.Add(this.gbOptionsSerialPort);
            this.tabSerialPort.Controls.Add(this.gbOptionsShowSerialPorts);
            this.tabSerialPort.Location = new System.Drawing.Point(4, 22);
            this.tabSerialPort.Name = "tabSerialPort";
            this.tabSerialPort.Padding = new System.Windows.Forms.Padding(3);
            this.tabSerialPort.Size = new System.Drawing.Size(325, 458);
            this.tabSerialPort.TabIndex = 6;
            this.tabSerialPort.Text = "Serial port";
            this.tabSerialPort.UseVisualStyleBackColor = true;
            // 
            // gbOptionsSerialPort
            // 
            this.gbOptionsSerialPort.Controls.Add(this.label2);
            this.gbOptionsSerialPort.Controls.Add(this.tbOptionsBaudrate);
            this.gbOptionsSerialPort.Controls.Add(this.label1);
            this.gbOptionsSerialPort.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsSerialPort.Location = new System.Drawing.Point(3, 79);
            this.gbOptionsSerialPort.Name = "gbOptionsSerialPort";
            this.gbOptionsSerialPort.Size = new System.Drawing.Size(319, 60);
            this.gbOptionsSerialPort.TabIndex = 0;
            this.gbOptionsSerialPort.TabStop = false;
            this.gbOptionsSerialPort.Text = "Serial port settings";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(132, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(24, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "bps";
            // 
            // tbOptionsBaudrate
            // 
            this.tbOptionsBaudrate.Location = new System.Drawing.Point(65, 19);
            this.tbOptionsBaudrate.Name = "tbOptionsBaudrate";
            this.tbOptionsBaudrate.Size = new System.Drawing.Size(66, 20);
            this.tbOptionsBaudrate.TabIndex = 1;
            this.tbOptionsBaudrate.Validating += new System.ComponentModel.CancelEventHandler(this.OnTextboxValidatingPositiveInteger);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Baud rate:";
            // 
            // gbOptionsShowSerialPorts
            // 
            this.gbOptionsShowSerialPorts.Controls.Add(this.rbOptionsShowAllPorts);
            this.gbOptionsShowSerialPorts.Controls.Add(this.rbOptionsShowKnownPorts);
            this.gbOptionsShowSerialPorts.Cursor = System.Windows.Forms.Cursors.Default;
            this.gbOptionsShowSerialPorts.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOptionsShowSerialPorts.Location = new System.Drawing.Point(3, 3);
            this.gbOptionsShowSerialPorts.Name = "gbOptionsShowSerialPorts";
            this.gbOptionsShowSerialPorts.Size = new System.Drawing.Size(319, 76);
            this.gbOptionsShowSerialPorts.TabIndex = 1;
            this.gbOptionsShowSerialPorts.TabStop = false;
            this.gbOptionsShowSerialPorts.Text = "Serial port filtering";
            // 
            // rbOptionsShowAllPorts
            // 
            this.rbOptionsShowAllPorts.AutoSize = true;
            this.rbOptionsShowAllPorts.Location = new System.Drawing.Point(9, 44);
            this.rbOptionsShowAllPorts.Name = "rbOptionsShowAllPorts";
            this.rbOptionsShowAllPorts.Size = new System.Drawing.Size(118, 17);
            this.rbOptionsShowAllPorts.TabIndex = 2;
            this.rbOptionsShowAllPorts.TabStop = true;
            this.rbOptionsShowAllPorts.Text = "Show all serial ports";
            this.rbOptionsShowAllPorts.UseVisualStyleBackColor = true;
            // 
            // rbOptionsShowKnownPorts
            // 
            this.rbOptionsShowKnownPorts.AutoSize = true;
            this.rbOptionsShowKnownPorts.Location = new System.Drawing.Point(9, 21);
            this.rbOptionsShowKnownPorts.Name = "rbOptionsShowKnownPorts";
            this.rbOptionsShowKnownPorts.Size = new System.Drawing.Size(162, 17);
            this.rbOptionsShowKnownPorts.TabIndex = 1;
            this.rbOptionsShowKnownPorts.TabStop = true;
            this.rbOptionsShowKnownPorts.Text = "Show known serial ports only";
            this.rbOptionsShowKnownPorts.UseVisualStyleBackColor = true;
            // 
            // gbOobSupport
            // 
            this.gbOobSupport.Controls.Add(this.rbOobPresent);
            this.gbOobSupport.Controls.Add(this.rbOobNotPresent);
            this.gbOobSupport.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOobSupport.Location = new System.Drawing.Point(3, 142);
            this.gbOobSupport.Name = "gbOobSupport";
            this.gbOobSupport.Size = new System.Drawing.Size(319, 54);
            this.gbOobSupport.TabIndex = 1;
            this.gbOobSupport.TabStop = false;
            this.gbOobSupport.Text = "Out of Band authentication support";
            // 
            // rbOobNotPresent
            // 
            this.rbOobNotPresent.AutoSize = true;
            this.rbOobNotPresent.Location = new System.Drawing.Point(111, 21);
            this.rbOobNotPresent.Name = "rbOobNotPresent";
            this.rbOobNotPresent.Size = new System.Drawing.Size(66, 17);
            this.rbOobNotPresent.TabIndex = 0;
            this.rbOobNotPresent.TabStop = true;
            this.rbOobNotPresent.Text = "Disabled";
            this.rbOobNotPresent.UseVisualStyleBackColor = true;
            // 
            // rbOobPresent
            // 
            this.rbOobPresent.AutoSize = true;
            this.rbOobPresent.Location = new System.Drawing.Point(28, 21);
            this.rbOobPresent.Name = "rbOobPresent";
            this.rbOobPresent.Size = new System.Drawing.Size(64, 17);
            this.rbOobPresent.TabIndex = 1;
            this.rbOobPresent.TabStop = true;
            this.rbOobPresent.Text = "Enabled";
            this.rbOobPresent.UseVisualStyleBackColor = true;
            // 
            // frmLEControlOptionsTabs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(334, 546);
            this.Controls.Add(this.btnOptionsOk);
            this.Controls.Add(this.btnOptionsCancel);
            this.Controls.Add(this.tcOptions);
            this.Controls.Add(this.msOptions);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.msOptions;
            this.Name = "frmLEControlOptionsTabs";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            this.TopMost = true;
            this.msOptions.ResumeLayout(false);
            this.msOptions.PerformLayout();
            this.gbOptionsAutoConnInt.ResumeLayout(false);
            this.gbOptionsAutoConnInt.PerformLayout();
            this.tabSecurity.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabCommonOptions.ResumeLayout(false);
            this.gbOptionsAddressTypeOwn.ResumeLayout(false);
            this.gbOptionsAddressTypeOwn.PerformLayout();
            this.tabAdvertiserOptions.ResumeLayout(false);
            this.gbOptionsAdvInterval.ResumeLayout(false);
            this.gbOptionsAdvInterval.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsAdvInterval)).EndInit();
            this.gbOptionsAdvChannels.ResumeLayout(false);
            this.gbOptionsAdvChannels.PerformLayout();
            this.gbOptionsAdvType.ResumeLayout(false);
            this.gbOptionsAdvType.PerformLayout();
            this.tabScanOptions.ResumeLayout(false);
            this.gbOptionsScanViewType.ResumeLayout(false);
            this.gbOptionsScanViewType.PerformLayout();
            this.gbOptionsScanWindow.ResumeLayout(false);
            this.gbOptionsScanWindow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsScanWindow)).EndInit();
            this.gbOptionsScanInterval.ResumeLayout(false);
            this.gbOptionsScanInterval.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsScanInterval)).EndInit();
            this.gbOptionsScanType.ResumeLayout(false);
            this.gbOptionsScanType.PerformLayout();
            this.tabConnectionOptions.ResumeLayout(false);
            this.gbOptionsAutoResponse.ResumeLayout(false);
            this.gbOptionsAutoResponse.PerformLayout();
            this.gbOptionsConnSupervisionTimeout.ResumeLayout(false);
            this.gbOptionsConnSupervisionTimeout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsConnSupervisionTimeout)).EndInit();
            this.gbOptionsConnSlaveLatency.ResumeLayout(false);
            this.gbOptionsConnSlaveLatency.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsConnSlaveLatency)).EndInit();
            this.gbOptionsConnInterval.ResumeLayout(false);
            this.gbOptionsConnInterval.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsConnInterval)).EndInit();
            this.gbOptionsConnScanWindow.ResumeLayout(false);
            this.gbOptionsConnScanWindow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsConnScanWindow)).EndInit();
            this.gbOptionsConnScanInterval.ResumeLayout(false);
            this.gbOptionsConnScanInterval.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbOptionsConnScanInterval)).EndInit();
            this.tcOptions.ResumeLayout(false);
            this.tabLog.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabSerialPort.ResumeLayout(false);
            this.gbOptionsSerialPort.ResumeLayout(false);
            this.gbOptionsSerialPort.PerformLayout();
            this.gbOptionsShowSerialPorts.ResumeLayout(false);
            this.gbOptionsShowSerialPorts.PerformLayout();
            this.gbOobSupport.ResumeLayout(false);
            this.gbOobSupport.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnOptionsCancel;
        private System.Windows.Forms.Button btnOptionsOk;
        private System.Windows.Forms.MenuStrip msOptions;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem restoreDefaultsToolStripMenuItem;
        private System.Windows.Forms.ToolTip ttOptions;
        private System.Windows.Forms.TabPage tabSecurity;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbIoKeyboardDisplay;
        private System.Windows.Forms.RadioButton rbIoNoInpuNoOutput;
        private System.Windows.Forms.RadioButton rbIoKeyboardOnly;
        private System.Windows.Forms.RadioButton rbIoDisplayYesNo;
        private System.Windows.Forms.RadioButton rbIoDisplayOnly;
        private System.Windows.Forms.TabPage tabCommonOptions;
        private System.Windows.Forms.GroupBox gbOptionsAddressTypeOwn;
        private System.Windows.Forms.ComboBox cbOptionsAddressTypeOwnPrivate;
        private System.Windows.Forms.RadioButton rbOptionsAddressTypeOwnPrivate;
        private System.Windows.Forms.RadioButton rbOptionsAddressTypeOwnPublic;
        private System.Windows.Forms.TabPage tabAdvertiserOptions;
        private System.Windows.Forms.GroupBox gbOptionsAdvInterval;
        private System.Windows.Forms.TextBox tbOptionsAdvInterval;
        private System.Windows.Forms.Label lblOptionsAdvInterval;
        private System.Windows.Forms.TrackBar trbOptionsAdvInterval;
        private System.Windows.Forms.GroupBox gbOptionsAdvChannels;
        private System.Windows.Forms.CheckBox cbOptionsAdvCh39;
        private System.Windows.Forms.CheckBox cbOptionsAdvCh38;
        private System.Windows.Forms.CheckBox cbOptionsAdvCh37;
        private System.Windows.Forms.GroupBox gbOptionsAdvType;
        private System.Windows.Forms.RadioButton rbOptionsAdvTypeNonConnectable;
        private System.Windows.Forms.RadioButton rbOptionsAdvTypeConnectable;
        private System.Windows.Forms.TabPage tabScanOptions;
        private System.Windows.Forms.GroupBox gbOptionsScanWindow;
        private System.Windows.Forms.TextBox tbOptionsScanWindow;
        private System.Windows.Forms.Label lblOptionsScanWindow;
        private System.Windows.Forms.TrackBar trbOptionsScanWindow;
        private System.Windows.Forms.GroupBox gbOptionsScanInterval;
        private System.Windows.Forms.TextBox tbOptionsScanInterval;
        private System.Windows.Forms.Label lblOptionsScanInterval;
        private System.Windows.Forms.TrackBar trbOptionsScanInterval;
        private System.Windows.Forms.GroupBox gbOptionsScanType;
        private System.Windows.Forms.RadioButton rbOptionsScanTypeActive;
        private System.Windows.Forms.RadioButton rbOptionsScanTypePassive;
        private System.Windows.Forms.TabPage tabConnectionOptions;
        private System.Windows.Forms.GroupBox gbOptionsConnSupervisionTimeout;
        private System.Windows.Forms.TextBox tbOptionsConnSupervisionTimeout;
        private System.Windows.Forms.Label lblOptionsConnSupervisionTimeout;
        private System.Windows.Forms.TrackBar trbOptionsConnSupervisionTimeout;
        private System.Windows.Forms.GroupBox gbOptionsConnSlaveLatency;
        private System.Windows.Forms.TextBox tbOptionsConnSlaveLatency;
        private System.Windows.Forms.TrackBar trbOptionsConnSlaveLatency;
        private System.Windows.Forms.GroupBox gbOptionsConnInterval;
        private System.Windows.Forms.TextBox tbOptionsConnInterval;
        private System.Windows.Forms.Label lblOptionsConnInterval;
        private System.Windows.Forms.TrackBar trbOptionsConnInterval;
        private System.Windows.Forms.GroupBox gbOptionsConnScanWindow;
        private System.Windows.Forms.TextBox tbOptionsConnScanWindow;
        private System.Windows.Forms.Label lblOptionsConnScanWindow;
        private System.Windows.Forms.TrackBar trbOptionsConnScanWindow;
        private System.Windows.Forms.GroupBox gbOptionsConnScanInterval;
        private System.Windows.Forms.TextBox tbOptionsConnScanInterval;
        private System.Windows.Forms.Label lblOptionsConnScanInterval;
        private System.Windows.Forms.TrackBar trbOptionsConnScanInterval;
        private System.Windows.Forms.TabControl tcOptions;
        private System.Windows.Forms.GroupBox gbOptionsScanViewType;
        private System.Windows.Forms.RadioButton rbOptionsTableView;
        private System.Windows.Forms.RadioButton rbOptionsTreeView;
        private System.Windows.Forms.TabPage tabLog;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbVerbosityLow;
        private System.Windows.Forms.RadioButton rbVerbosityMedium;
        private System.Windows.Forms.RadioButton rbVerbosityHigh;
        private System.Windows.Forms.TabPage tabSerialPort;
        private System.Windows.Forms.GroupBox gbOptionsSerialPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbOptionsBaudrate;
        private System.Windows.Forms.GroupBox gbOptionsShowSerialPorts;
        private System.Windows.Forms.RadioButton rbOptionsShowAllPorts;
        private System.Windows.Forms.RadioButton rbOptionsShowKnownPorts;
        private System.Windows.Forms.GroupBox gbOptionsAutoResponse;
        private System.Windows.Forms.GroupBox gbOptionsAutoConnInt;
        private System.Windows.Forms.RadioButton rbOptionsConnIntMin;
        private System.Windows.Forms.RadioButton rbOptionsConnIntMax;
        private System.Windows.Forms.RadioButton rbOptionsConnIntMedium;
        private System.Windows.Forms.CheckBox cbOptionsAutoResponse;
        private System.Windows.Forms.GroupBox gbOobSupport;
        private System.Windows.Forms.RadioButton rbOobPresent;
        private System.Windows.Forms.RadioButton rbOobNotPresent;
    }
}
