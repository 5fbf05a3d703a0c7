namespace LEControlPanel
{
    partial class frmChannelMapUpdateDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmChannelMapUpdateDialog));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.epChannelMapErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.tlpChannelMapLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.gbChannelMapValue = new System.Windows.Forms.GroupBox();
            this.tbChannelMap = new System.Windows.Forms.TextBox();
            this.lblChannelMap = new System.Windows.Forms.Label();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.epChannelMapErrorProvider)).BeginInit();
            this.gbChannelMapValue.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(286, 10);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdate.Location = new System.Drawing.Point(205, 10);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(75, 23);
            this.btnUpdate.TabIndex = 3;
            this.btnUpdate.Text = "Update";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // epChannelMapErrorProvider
            // 
            this.epChannelMapErrorProvider.ContainerControl = this;
            // 
            // tlpChannelMapLayoutPanel
            // 
            this.tlpChannelMapLayoutPanel.ColumnCount = 1;
            this.tlpChannelMapLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpChannelMapLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpChannelMapLayoutPanel.Location = new System.Drawing.Point(3, 16);
            this.tlpChannelMapLayoutPanel.Name = "tlpChannelMapLayoutPanel";
            this.tlpChannelMapLayoutPanel.RowCount = 1;
            this.tlpChannelMapLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpChannelMapLayoutPanel.Size = new System.Drawing.Size(367, 213);
            this.tlpChannelMapLayoutPanel.TabIndex = 4;
            // 
            // gbChannelMapValue
            // 
            this.gbChannelMapValue.Controls.Add(this.tbChannelMap);
            this.gbChannelMapValue.Controls.Add(this.lblChannelMap);
            this.gbChannelMapValue.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbChannelMapValue.Location = new System.Drawing.Point(0, 0);
            this.gbChannelMapValue.Name = "gbChannelMapValue";
            this.gbChannelMapValue.Size = new System.Drawing.Size(373, 51);
            this.gbChannelMapValue.TabIndex = 5;
            this.gbChannelMapValue.TabStop = false;
            // 
            // tbChannelMap
            // 
            this.tbChannelMap.Location = new System.Drawing.Point(131, 17);
            this.tbChannelMap.Name = "tbChannelMap";
            this.tbChannelMap.Size = new System.Drawing.Size(100, 20);
            this.tbChannelMap.TabIndex = 3;
            this.tbChannelMap.TextChanged += new System.EventHandler(this.tbChannelMap_TextChanged);
            this.tbChannelMap.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbChannelMap_KeyPress);
            this.tbChannelMap.Validating += new System.ComponentModel.CancelEventHandler(this.tbChannelMap_Validating);
            this.tbChannelMap.Validated += new System.EventHandler(this.tbChannelMap_Validated);
            // 
            // lblChannelMap
            // 
            this.lblChannelMap.AutoSize = true;
            this.lblChannelMap.Location = new System.Drawing.Point(7, 20);
            this.lblChannelMap.Name = "lblChannelMap";
            this.lblChannelMap.Size = new System.Drawing.Size(118, 13);
            this.lblChannelMap.TabIndex = 2;
            this.lblChannelMap.Text = "Channel map value (0x)";
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnUpdate);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 283);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(373, 45);
            this.pnlButtons.TabIndex = 6;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tlpChannelMapLayoutPanel);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 51);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(373, 232);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Channel overview";
            // 
            // frmChannelMapUpdateDialog
            // 
            this.AcceptButton = this.btnUpdate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(373, 328);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.gbChannelMapValue);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmChannelMapUpdateDialog";
            this.Text = "Channel map update";
            ((System.ComponentModel.ISupportInitialize)(this.epChannelMapErrorProvider)).EndInit();
            this.gbChannelMapValue.ResumeLayout(false);
            this.gbChannelMapValue.PerformLayout();
            this.pnlButtons.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.ErrorProvider epChannelMapErrorProvider;
        private System.Windows.Forms.GroupBox gbChannelMapValue;
        private System.Windows.Forms.TextBox tbChannelMap;
        private System.Windows.Forms.Label lblChannelMap;
        private System.Windows.Forms.TableLayoutPanel tlpChannelMapLayoutPanel;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.GroupBox groupBox1;

    }
}
