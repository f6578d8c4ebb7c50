using ActivationTool.Resource_Definitions;

namespace ActivationTool.Forms
{
    partial class ActivationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelKey = new System.Windows.Forms.Label();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.labelFingerprint = new System.Windows.Forms.Label();
            this.textBoxFingerprint = new System.Windows.Forms.TextBox();
            this.labelHostID = new System.Windows.Forms.Label();
            this.textBoxHostID = new System.Windows.Forms.TextBox();
            this.labelLicPath = new System.Windows.Forms.Label();
            this.textBoxLicPath = new System.Windows.Forms.TextBox();
            this.labelKeyPath = new System.Windows.Forms.Label();
            this.textBoxKeyPath = new System.Windows.Forms.TextBox();
            this.buttonActivate = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelKey
            // 
            this.labelKey.Location = new System.Drawing.Point(12, 15);
            this.labelKey.Name = "labelKey";
            this.labelKey.Size = new System.Drawing.Size(100, 15);
            this.labelKey.Text = Resources.LABEL_ACTIVATION_KEY;
            // 
            // textBoxKey
            // 
            this.textBoxKey.Location = new System.Drawing.Point(120, 12);
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.Size = new System.Drawing.Size(320, 20);
            this.textBoxKey.TabIndex = 0;
            // 
            // labelFingerprint
            // 
            this.labelFingerprint.Location = new System.Drawing.Point(12, 41);
            this.labelFingerprint.Name = "labelFingerprint";
            this.labelFingerprint.Size = new System.Drawing.Size(100, 15);
            this.labelFingerprint.Text = Resources.LABEL_FINGERPRINT;
            // 
            // textBoxFingerprint
            // 
            this.textBoxFingerprint.Location = new System.Drawing.Point(120, 38);
            this.textBoxFingerprint.Name = "textBoxFingerprint";
            this.textBoxFingerprint.Size = new System.Drawing.Size(320, 20);
            this.textBoxFingerprint.TabIndex = 1;
            // 
            // labelHostID
            // 
            this.labelHostID.Location = new System.Drawing.Point(12, 67);
            this.labelHostID.Name = "labelHostID";
            this.labelHostID.Size = new System.Drawing.Size(100, 15);
            this.labelHostID.Text = Resources.LABEL_HOST_ID;
            // 
            // textBoxHostID
            // 
            this.textBoxHostID.Location = new System.Drawing.Point(120, 64);
            this.textBoxHostID.Name = "textBoxHostID";
            this.textBoxHostID.Size = new System.Drawing.Size(320, 20);
            this.textBoxHostID.TabIndex = 2;
            // 
            // labelLicPath
            // 
            this.labelLicPath.Location = new System.Drawing.Point(12, 93);
            this.labelLicPath.Name = "labelLicPath";
            this.labelLicPath.Size = new System.Drawing.Size(100, 15);
            this.labelLicPath.Text = Resources.LABEL_LICENSE_PATH;
            // 
            // textBoxLicPath
            // 
            this.textBoxLicPath.Location = new System.Drawing.Point(120, 90);
            this.textBoxLicPath.Name = "textBoxLicPath";
            this.textBoxLicPath.Size = new System.Drawing.Size(320, 20);
            this.textBoxLicPath.TabIndex = 3;
            // 
            // labelKeyPath
            // 
            this.labelKeyPath.Location = new System.Drawing.Point(12, 119);
            this.labelKeyPath.Name = "labelKeyPath";
            this.labelKeyPath.Size = new System.Drawing.Size(100, 15);
            this.labelKeyPath.Text = Resources.LABEL_KEY_PATH;
            // 
            // textBoxKeyPath
            // 
            this.textBoxKeyPath.Location = new System.Drawing.Point(120, 116);
            this.textBoxKeyPath.Name = "textBoxKeyPath";
            this.textBoxKeyPath.Size = new System.Drawing.Size(320, 20);
            this.textBoxKeyPath.TabIndex = 4;
            // 
            // buttonActivate
            // 
            this.buttonActivate.Location = new System.Drawing.Point(284, 148);
            this.buttonActivate.Name = "buttonActivate";
            this.buttonActivate.Size = new System.Drawing.Size(75, 23);
            this.buttonActivate.TabIndex = 5;
            this.buttonActivate.Text = Resources.BUTTON_ACTIVATE;
            this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(365, 148);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = Resources.BUTTON_CANCEL;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ActivationForm
            // 
            this.AcceptButton = this.buttonActivate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(452, 183);
            this.Controls.Add(this.labelKey);
            this.Controls.Add(this.textBoxKey);
            this.Controls.Add(this.labelFingerprint);
            this.Controls.Add(this.textBoxFingerprint);
            this.Controls.Add(this.labelHostID);
            this.Controls.Add(this.textBoxHostID);
            this.Controls.Add(this.labelLicPath);
            this.Controls.Add(this.textBoxLicPath);
            this.Controls.Add(this.labelKeyPath);
            this.Controls.Add(this.textBoxKeyPath);
            this.Controls.Add(this.buttonActivate);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActivationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Resources.CAPTION_ACTIVATION;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelKey;
        private System.Windows.Forms.TextBox textBoxKey;
        private System.Windows.Forms.Label labelFingerprint;
        private System.Windows.Forms.TextBox textBoxFingerprint;
        private System.Windows.Forms.Label labelHostID;
        private System.Windows.Forms.TextBox textBoxHostID;
        private System.Windows.Forms.Label labelLicPath;
        private System.Windows.Forms.TextBox textBoxLicPath;
        private System.Windows.Forms.Label labelKeyPath;
        private System.Windows.Forms.TextBox textBoxKeyPath;
        private System.Windows.Forms.Button buttonActivate;
        private System.Windows.Forms.Button buttonCancel;
    }
}
