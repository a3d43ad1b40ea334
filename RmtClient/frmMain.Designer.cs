namespace RmtClient
{
    partial class frmMain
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
            this.pnlTop = new System.Windows.Forms.Panel();
            this.lblScale = new System.Windows.Forms.Label();
            this.cmbScale = new System.Windows.Forms.ComboBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pnlKey = new System.Windows.Forms.Panel();
            this.pnlScale = new System.Windows.Forms.Panel();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.lblScale);
            this.pnlTop.Controls.Add(this.cmbScale);
            this.pnlTop.Controls.Add(this.lblStatus);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(920, 32);
            // 
            // lblScale
            // 
            this.lblScale.AutoSize = true;
            this.lblScale.Location = new System.Drawing.Point(8, 9);
            this.lblScale.Name = "lblScale";
            this.lblScale.Text = "Scale";
            // 
            // cmbScale
            // 
            this.cmbScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbScale.Location = new System.Drawing.Point(60, 5);
            this.cmbScale.Name = "cmbScale";
            this.cmbScale.Size = new System.Drawing.Size(260, 20);
            this.cmbScale.SelectedIndexChanged += new System.EventHandler(this.cmbScale_SelectedIndexChanged);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(340, 9);
            this.lblStatus.Name = "lblStatus";
            // 
            // pnlKey
            // 
            this.pnlKey.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlKey.Name = "pnlKey";
            this.pnlKey.Size = new System.Drawing.Size(920, 350);
            // 
            // pnlScale
            // 
            this.pnlScale.AutoScroll = true;
            this.pnlScale.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlScale.Name = "pnlScale";
            // 
            // frmMain
            // 
            this.ClientSize = new System.Drawing.Size(920, 760);
            this.Controls.Add(this.pnlScale);
            this.Controls.Add(this.pnlKey);
            this.Controls.Add(this.pnlTop);
            this.Name = "frmMain";
            this.Text = "RmtClient";
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Label lblScale;
        private System.Windows.Forms.ComboBox cmbScale;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Panel pnlKey;
        private System.Windows.Forms.Panel pnlScale;
    }
}
