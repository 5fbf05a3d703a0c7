namespace LEControlPanel
{
partial class frmUuidBases
{
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.DataGridView dgUuidBases;
    private System.Windows.Forms.GroupBox groupBox1;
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmUuidBases));
        this.dgUuidBases = new System.Windows.Forms.DataGridView();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.button1 = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)(this.dgUuidBases)).BeginInit();
        this.groupBox1.SuspendLayout();
        this.SuspendLayout();
        // 
        // dgUuidBases
        // 
        this.dgUuidBases.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
        this.dgUuidBases.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dgUuidBases.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dgUuidBases.Location = new System.Drawing.Point(0, 0);
        this.dgUuidBases.Name = "dgUuidBases";
        this.dgUuidBases.Size = new System.Drawing.Size(381, 163);
        this.dgUuidBases.TabIndex = 0;
        this.dgUuidBases.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgUuidBases_CellEndEdit);
        this.dgUuidBases.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgUuidBases_CellValidating);
        this.dgUuidBases.UserAddedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.dgUuidBases_UserAddedRow);
        this.dgUuidBases.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.dgUuidBases_UserDeletingRow);
        // 
        // groupBox1
        // 
        this.groupBox1.Controls.Add(this.button1);
        this.groupBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.groupBox1.Location = new System.Drawing.Point(0, 163);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(381, 48);
        this.groupBox1.TabIndex = 1;
        this.groupBox1.TabStop = false;
        // 
        // button1
        // 
        this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.button1.Location = new System.Drawing.Point(294, 15);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(75, 23);
        this.button1.TabIndex = 0;
        this.button1.Text = "OK";
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.btnOk_Click);
        // 
        // frmUuidBases
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(381, 211);
        this.Controls.Add(this.dgUuidBases);
        this.Controls.Add(this.groupBox1);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Name = "frmUuidBases";
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "UUID bases";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmUuidBases_FormClosing);
        ((System.ComponentModel.ISupportInitialize)(this.dgUuidBases)).EndInit();
        this.groupBox1.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
}
