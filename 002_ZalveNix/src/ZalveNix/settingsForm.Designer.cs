namespace ZalveNix
{
    partial class settingsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(settingsForm));
            this.needKuzovCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.kuzovLengthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.startVinTextBox = new System.Windows.Forms.TextBox();
            this.needColorCheckBox = new System.Windows.Forms.CheckBox();
            this.showSelfTestsCheckBox = new System.Windows.Forms.CheckBox();
            this.savePassCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.kuzovLengthNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // needKuzovCheckBox
            // 
            resources.ApplyResources(this.needKuzovCheckBox, "needKuzovCheckBox");
            this.needKuzovCheckBox.Name = "needKuzovCheckBox";
            this.needKuzovCheckBox.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // kuzovLengthNumericUpDown
            // 
            resources.ApplyResources(this.kuzovLengthNumericUpDown, "kuzovLengthNumericUpDown");
            this.kuzovLengthNumericUpDown.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.kuzovLengthNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.kuzovLengthNumericUpDown.Name = "kuzovLengthNumericUpDown";
            this.kuzovLengthNumericUpDown.Value = new decimal(new int[] { 9, 0, 0, 0 });
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // startVinTextBox
            // 
            this.startVinTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            resources.ApplyResources(this.startVinTextBox, "startVinTextBox");
            this.startVinTextBox.MaxLength = 17;
            this.startVinTextBox.Name = "startVinTextBox";
            // 
            // needColorCheckBox
            // 
            resources.ApplyResources(this.needColorCheckBox, "needColorCheckBox");
            this.needColorCheckBox.Name = "needColorCheckBox";
            this.needColorCheckBox.UseVisualStyleBackColor = true;
            // 
            // showSelfTestsCheckBox
            // 
            resources.ApplyResources(this.showSelfTestsCheckBox, "showSelfTestsCheckBox");
            this.showSelfTestsCheckBox.Name = "showSelfTestsCheckBox";
            this.showSelfTestsCheckBox.UseVisualStyleBackColor = true;
            // 
            // savePassCheckBox
            // 
            resources.ApplyResources(this.savePassCheckBox, "savePassCheckBox");
            this.savePassCheckBox.Name = "savePassCheckBox";
            this.savePassCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // settingsForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.savePassCheckBox);
            this.Controls.Add(this.showSelfTestsCheckBox);
            this.Controls.Add(this.needColorCheckBox);
            this.Controls.Add(this.startVinTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.kuzovLengthNumericUpDown);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.needKuzovCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "settingsForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.kuzovLengthNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox needKuzovCheckBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown kuzovLengthNumericUpDown;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox startVinTextBox;
        private System.Windows.Forms.CheckBox needColorCheckBox;
        private System.Windows.Forms.CheckBox showSelfTestsCheckBox;
        private System.Windows.Forms.CheckBox savePassCheckBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
