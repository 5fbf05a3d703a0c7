namespace LEControlPanel
{
partial class frmUuidDefinitions
{
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.DataGridView dgUuidDefinitions;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Button button1;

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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmUuidDefinitions));
        this.dgUuidDefinitions = new System.Windows.Forms.DataGridView();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.button1 = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)(this.dgUuidDefinitions)).BeginInit();
        this.groupBox1.SuspendLayout();
        this.groupBox2.SuspendLayout();
        this.SuspendLayout();
        // 
        // dgUuidDefinitions
        // 
        this.dgUuidDefinitions.AllowUserToAddRows = false;
        this.dgUuidDefinitions.AllowUserToDeleteRows = false;
        this.dgUuidDefinitions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dgUuidDefinitions.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dgUuidDefinitions.Location = new System.Drawing.Point(3, 16);
        this.dgUuidDefinitions.Name = "dgUuidDefinitions";
        this.dgUuidDefinitions.ReadOnly = true;
        this.dgUuidDefinitions.Size = new System.Drawing.Size(278, 203);
        this.dgUuidDefinitions.TabIndex = 0;
        this.dgUuidDefinitions.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgUuidDefinitions_ColumnHeaderMouseClick);
        // 
        // groupBox1
        // 
        this.groupBox1.Controls.Add(this.dgUuidDefinitions);
        this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.groupBox1.Location = new System.Drawing.Point(0, 0);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(284, 222);
        this.groupBox1.TabIndex = 1;
        this.groupBox1.TabStop = false;
        // 
        // groupBox2
        // 
        this.groupBox2.Controls.Add(this.button1);
        this.groupBox2.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.groupBox2.Location = new System.Drawing.Point(0, 222);
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.Size = new System.Drawing.Size(284, 40);
        this.groupBox2.TabIndex = 2;
        this.groupBox2.TabStop = false;
        // 
        // button1
        // 
        this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.button1.Location = new System.Drawing.Point(203, 6);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(75, 23);
        this.button1.TabIndex = 0;
        this.button1.Text = "OK";
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.btnOk_Click);
        // 
        // frmUuidDefinitions
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(284, 262);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.groupBox2);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Name = "frmUuidDefinitions";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Text = "Uuid definitions";
        this.TopMost = true;
        ((System.ComponentModel.ISupportInitialize)(this.dgUuidDefinitions)).EndInit();
        this.groupBox1.ResumeLayout(false);
        this.groupBox2.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
}
