namespace MultiSearch
{
    partial class frmExcludeUrl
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
            this.rbnCase1 = new System.Windows.Forms.RadioButton();
            this.rbnCase2 = new System.Windows.Forms.RadioButton();
            this.rbnCase3 = new System.Windows.Forms.RadioButton();
            this.cbxMatchMode = new System.Windows.Forms.ComboBox();
            this.txbNewExclusion = new System.Windows.Forms.TextBox();
            this.rbnCase4 = new System.Windows.Forms.RadioButton();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblInfos = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rbnCase1
            // 
            this.rbnCase1.AutoSize = true;
            this.rbnCase1.Location = new System.Drawing.Point(12, 58);
            this.rbnCase1.Name = "rbnCase1";
            this.rbnCase1.Size = new System.Drawing.Size(84, 17);
            this.rbnCase1.TabIndex = 2001;
            this.rbnCase1.TabStop = true;
            this.rbnCase1.Text = "<undefined>";
            this.rbnCase1.UseVisualStyleBackColor = true;
            this.rbnCase1.CheckedChanged += new System.EventHandler(this.rbnCase_CheckedChanged);
            // 
            // rbnCase2
            // 
            this.rbnCase2.AutoSize = true;
            this.rbnCase2.Location = new System.Drawing.Point(12, 82);
            this.rbnCase2.Name = "rbnCase2";
            this.rbnCase2.Size = new System.Drawing.Size(84, 17);
            this.rbnCase2.TabIndex = 2002;
            this.rbnCase2.TabStop = true;
            this.rbnCase2.Text = "<undefined>";
            this.rbnCase2.UseVisualStyleBackColor = true;
            this.rbnCase2.CheckedChanged += new System.EventHandler(this.rbnCase_CheckedChanged);
            // 
            // rbnCase3
            // 
            this.rbnCase3.AutoSize = true;
            this.rbnCase3.Location = new System.Drawing.Point(12, 105);
            this.rbnCase3.Name = "rbnCase3";
            this.rbnCase3.Size = new System.Drawing.Size(84, 17);
            this.rbnCase3.TabIndex = 2003;
            this.rbnCase3.TabStop = true;
            this.rbnCase3.Text = "<undefined>";
            this.rbnCase3.UseVisualStyleBackColor = true;
            this.rbnCase3.CheckedChanged += new System.EventHandler(this.rbnCase_CheckedChanged);
            // 
            // cbxMatchMode
            // 
            this.cbxMatchMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxMatchMode.FormattingEnabled = true;
            this.cbxMatchMode.Location = new System.Drawing.Point(12, 160);
            this.cbxMatchMode.Name = "cbxMatchMode";
            this.cbxMatchMode.Size = new System.Drawing.Size(149, 21);
            this.cbxMatchMode.TabIndex = 2005;
            // 
            // txbNewExclusion
            // 
            this.txbNewExclusion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txbNewExclusion.Location = new System.Drawing.Point(167, 160);
            this.txbNewExclusion.Name = "txbNewExclusion";
            this.txbNewExclusion.Size = new System.Drawing.Size(559, 20);
            this.txbNewExclusion.TabIndex = 2006;
            // 
            // rbnCase4
            // 
            this.rbnCase4.AutoSize = true;
            this.rbnCase4.Location = new System.Drawing.Point(12, 128);
            this.rbnCase4.Name = "rbnCase4";
            this.rbnCase4.Size = new System.Drawing.Size(84, 17);
            this.rbnCase4.TabIndex = 2004;
            this.rbnCase4.TabStop = true;
            this.rbnCase4.Text = "<undefined>";
            this.rbnCase4.UseVisualStyleBackColor = true;
            this.rbnCase4.CheckedChanged += new System.EventHandler(this.rbnCase_CheckedChanged);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(544, 186);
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
            this.btnCancel.Location = new System.Drawing.Point(638, 186);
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
            this.lblInfos.Size = new System.Drawing.Size(714, 46);
            this.lblInfos.TabIndex = 1001;
            this.lblInfos.Text = "<undefined>";
            // 
            // frmExcludeUrl
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(738, 224);
            this.Controls.Add(this.lblInfos);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.rbnCase4);
            this.Controls.Add(this.txbNewExclusion);
            this.Controls.Add(this.cbxMatchMode);
            this.Controls.Add(this.rbnCase3);
            this.Controls.Add(this.rbnCase2);
            this.Controls.Add(this.rbnCase1);
            this.Name = "frmExcludeUrl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "<undefined>";
            this.Load += new System.EventHandler(this.Form2_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton rbnCase1;
        private System.Windows.Forms.RadioButton rbnCase2;
        private System.Windows.Forms.RadioButton rbnCase3;
        private System.Windows.Forms.ComboBox cbxMatchMode;
        private System.Windows.Forms.TextBox txbNewExclusion;
        private System.Windows.Forms.RadioButton rbnCase4;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblInfos;
    }
}
