namespace MultiSearch
{
    public partial class frmExcludeLabel : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ComboBox cbxMatchMode;
        private System.Windows.Forms.TextBox txbNewExclusion;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblInfos;
        private System.Windows.Forms.CheckBox cbxIgnoreCase;
        private System.Windows.Forms.Label lblSearchSite;
        private System.Windows.Forms.TextBox tbxSearchUrl;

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
            this.cbxMatchMode = new System.Windows.Forms.ComboBox();
            this.txbNewExclusion = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblInfos = new System.Windows.Forms.Label();
            this.cbxIgnoreCase = new System.Windows.Forms.CheckBox();
            this.lblSearchSite = new System.Windows.Forms.Label();
            this.tbxSearchUrl = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // cbxMatchMode
            // 
            this.cbxMatchMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxMatchMode.FormattingEnabled = true;
            this.cbxMatchMode.Location = new System.Drawing.Point(12, 84);
            this.cbxMatchMode.Name = "cbxMatchMode";
            this.cbxMatchMode.Size = new System.Drawing.Size(149, 21);
            this.cbxMatchMode.TabIndex = 2003;
            // 
            // txbNewExclusion
            // 
            this.txbNewExclusion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txbNewExclusion.Location = new System.Drawing.Point(167, 84);
            this.txbNewExclusion.Name = "txbNewExclusion";
            this.txbNewExclusion.Size = new System.Drawing.Size(372, 20);
            this.txbNewExclusion.TabIndex = 2004;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(357, 110);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(88, 23);
            this.btnOk.TabIndex = 3001;
            this.btnOk.Text = "<undefined>";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(451, 110);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(88, 23);
            this.btnCancel.TabIndex = 3002;
            this.btnCancel.Text = "<undefined>";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblInfos
            // 
            this.lblInfos.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInfos.Location = new System.Drawing.Point(12, 9);
            this.lblInfos.Name = "lblInfos";
            this.lblInfos.Size = new System.Drawing.Size(527, 46);
            this.lblInfos.TabIndex = 1001;
            this.lblInfos.Text = "<undefined>";
            // 
            // cbxIgnoreCase
            // 
            this.cbxIgnoreCase.AutoSize = true;
            this.cbxIgnoreCase.Location = new System.Drawing.Point(12, 114);
            this.cbxIgnoreCase.Name = "cbxIgnoreCase";
            this.cbxIgnoreCase.Size = new System.Drawing.Size(85, 17);
            this.cbxIgnoreCase.TabIndex = 2005;
            this.cbxIgnoreCase.Text = "<undefined>";
            this.cbxIgnoreCase.UseVisualStyleBackColor = true;
            // 
            // lblSearchSite
            // 
            this.lblSearchSite.AutoSize = true;
            this.lblSearchSite.Location = new System.Drawing.Point(12, 61);
            this.lblSearchSite.Name = "lblSearchSite";
            this.lblSearchSite.Size = new System.Drawing.Size(66, 13);
            this.lblSearchSite.TabIndex = 2001;
            this.lblSearchSite.Text = "<undefined>";
            // 
            // tbxSearchUrl
            // 
            this.tbxSearchUrl.Location = new System.Drawing.Point(167, 58);
            this.tbxSearchUrl.Name = "tbxSearchUrl";
            this.tbxSearchUrl.Size = new System.Drawing.Size(372, 20);
            this.tbxSearchUrl.TabIndex = 2002;
            // 
            // frmExcludeLabel
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(551, 146);
            this.Controls.Add(this.tbxSearchUrl);
            this.Controls.Add(this.lblSearchSite);
            this.Controls.Add(this.cbxIgnoreCase);
            this.Controls.Add(this.lblInfos);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txbNewExclusion);
            this.Controls.Add(this.cbxMatchMode);
            this.Name = "frmExcludeLabel";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "<undefined>";
            this.Load += new System.EventHandler(this.Form2_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
