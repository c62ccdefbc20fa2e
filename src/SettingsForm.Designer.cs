namespace RubyPresenceLight
{
    partial class SettingsForm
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
            this.portLabel = new System.Windows.Forms.Label();
            this.serviceLabel = new System.Windows.Forms.Label();
            this.brightnessLabel = new System.Windows.Forms.Label();
            this.sleepLabel = new System.Windows.Forms.Label();
            this.availableLabel = new System.Windows.Forms.Label();
            this.busyLabel = new System.Windows.Forms.Label();
            this.awayLabel = new System.Windows.Forms.Label();
            this.beRightBackLabel = new System.Windows.Forms.Label();
            this.doNotDisturbLabel = new System.Windows.Forms.Label();
            this.portComboBox = new System.Windows.Forms.ComboBox();
            this.serviceComboBox = new System.Windows.Forms.ComboBox();
            this.brightnessNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.sleepNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.availableButton = new System.Windows.Forms.Button();
            this.busyButton = new System.Windows.Forms.Button();
            this.awayButton = new System.Windows.Forms.Button();
            this.beRightBackButton = new System.Windows.Forms.Button();
            this.doNotDisturbButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            ((System.ComponentModel.ISupportInitialize)(this.brightnessNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sleepNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(12, 15);
            this.portLabel.Name = "portLabel";
            this.portLabel.TabIndex = 0;
            this.portLabel.Text = "Light serial port:";
            // 
            // portComboBox
            // 
            this.portComboBox.Location = new System.Drawing.Point(200, 12);
            this.portComboBox.Name = "portComboBox";
            this.portComboBox.Size = new System.Drawing.Size(156, 21);
            this.portComboBox.TabIndex = 1;
            // 
            // serviceLabel
            // 
            this.serviceLabel.AutoSize = true;
            this.serviceLabel.Location = new System.Drawing.Point(12, 43);
            this.serviceLabel.Name = "serviceLabel";
            this.serviceLabel.TabIndex = 2;
            this.serviceLabel.Text = "Presence service:";
            // 
            // serviceComboBox
            // 
            this.serviceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.serviceComboBox.Items.AddRange(new object[] {
            "None",
            "Skype for Business",
            "Microsoft Teams"});
            this.serviceComboBox.Location = new System.Drawing.Point(200, 40);
            this.serviceComboBox.Name = "serviceComboBox";
            this.serviceComboBox.Size = new System.Drawing.Size(156, 21);
            this.serviceComboBox.TabIndex = 3;
            // 
            // brightnessLabel
            // 
            this.brightnessLabel.AutoSize = true;
            this.brightnessLabel.Location = new System.Drawing.Point(12, 71);
            this.brightnessLabel.Name = "brightnessLabel";
            this.brightnessLabel.TabIndex = 4;
            this.brightnessLabel.Text = "Brightness (%):";
            // 
            // brightnessNumericUpDown
            // 
            this.brightnessNumericUpDown.Location = new System.Drawing.Point(200, 68);
            this.brightnessNumericUpDown.Name = "brightnessNumericUpDown";
            this.brightnessNumericUpDown.Size = new System.Drawing.Size(156, 21);
            this.brightnessNumericUpDown.TabIndex = 5;
            // 
            // sleepLabel
            // 
            this.sleepLabel.AutoSize = true;
            this.sleepLabel.Location = new System.Drawing.Point(12, 99);
            this.sleepLabel.Name = "sleepLabel";
            this.sleepLabel.TabIndex = 6;
            this.sleepLabel.Text = "Minutes before off when away:";
            // 
            // sleepNumericUpDown
            // 
            this.sleepNumericUpDown.Location = new System.Drawing.Point(200, 96);
            this.sleepNumericUpDown.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.sleepNumericUpDown.Name = "sleepNumericUpDown";
            this.sleepNumericUpDown.Size = new System.Drawing.Size(156, 21);
            this.sleepNumericUpDown.TabIndex = 7;
            // 
            // availableLabel
            // 
            this.availableLabel.AutoSize = true;
            this.availableLabel.Location = new System.Drawing.Point(12, 127);
            this.availableLabel.Name = "availableLabel";
            this.availableLabel.TabIndex = 8;
            this.availableLabel.Text = "Available colour:";
            // 
            // availableButton
            // 
            this.availableButton.Location = new System.Drawing.Point(200, 124);
            this.availableButton.Name = "availableButton";
            this.availableButton.Size = new System.Drawing.Size(75, 23);
            this.availableButton.TabIndex = 9;
            this.availableButton.UseVisualStyleBackColor = false;
            this.availableButton.Click += new System.EventHandler(this.ColorButton_Click);
            // 
            // busyLabel
            // 
            this.busyLabel.AutoSize = true;
            this.busyLabel.Location = new System.Drawing.Point(12, 155);
            this.busyLabel.Name = "busyLabel";
            this.busyLabel.TabIndex = 10;
            this.busyLabel.Text = "Busy colour:";
            // 
            // busyButton
            // 
            this.busyButton.Location = new System.Drawing.Point(200, 152);
            this.busyButton.Name = "busyButton";
            this.busyButton.Size = new System.Drawing.Size(75, 23);
            this.busyButton.TabIndex = 11;
            this.busyButton.UseVisualStyleBackColor = false;
            this.busyButton.Click += new System.EventHandler(this.ColorButton_Click);
            // 
            // awayLabel
            // 
            this.awayLabel.AutoSize = true;
            this.awayLabel.Location = new System.Drawing.Point(12, 183);
            this.awayLabel.Name = "awayLabel";
            this.awayLabel.TabIndex = 12;
            this.awayLabel.Text = "Away colour:";
            // 
            // awayButton
            // 
            this.awayButton.Location = new System.Drawing.Point(200, 180);
            this.awayButton.Name = "awayButton";
            this.awayButton.Size = new System.Drawing.Size(75, 23);
            this.awayButton.TabIndex = 13;
            this.awayButton.UseVisualStyleBackColor = false;
            this.awayButton.Click += new System.EventHandler(this.ColorButton_Click);
            // 
            // beRightBackLabel
            // 
            this.beRightBackLabel.AutoSize = true;
            this.beRightBackLabel.Location = new System.Drawing.Point(12, 211);
            this.beRightBackLabel.Name = "beRightBackLabel";
            this.beRightBackLabel.TabIndex = 14;
            this.beRightBackLabel.Text = "Be Right Back colour:";
            // 
            // beRightBackButton
            // 
            this.beRightBackButton.Location = new System.Drawing.Point(200, 208);
            this.beRightBackButton.Name = "beRightBackButton";
            this.beRightBackButton.Size = new System.Drawing.Size(75, 23);
            this.beRightBackButton.TabIndex = 15;
            this.beRightBackButton.UseVisualStyleBackColor = false;
            this.beRightBackButton.Click += new System.EventHandler(this.ColorButton_Click);
            // 
            // doNotDisturbLabel
            // 
            this.doNotDisturbLabel.AutoSize = true;
            this.doNotDisturbLabel.Location = new System.Drawing.Point(12, 239);
            this.doNotDisturbLabel.Name = "doNotDisturbLabel";
            this.doNotDisturbLabel.TabIndex = 16;
            this.doNotDisturbLabel.Text = "Do Not Disturb colour:";
            // 
            // doNotDisturbButton
            // 
            this.doNotDisturbButton.Location = new System.Drawing.Point(200, 236);
            this.doNotDisturbButton.Name = "doNotDisturbButton";
            this.doNotDisturbButton.Size = new System.Drawing.Size(75, 23);
            this.doNotDisturbButton.TabIndex = 17;
            this.doNotDisturbButton.UseVisualStyleBackColor = false;
            this.doNotDisturbButton.Click += new System.EventHandler(this.ColorButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(200, 272);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 18;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(281, 272);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 19;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.saveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(368, 307);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.doNotDisturbButton);
            this.Controls.Add(this.beRightBackButton);
            this.Controls.Add(this.awayButton);
            this.Controls.Add(this.busyButton);
            this.Controls.Add(this.availableButton);
            this.Controls.Add(this.sleepNumericUpDown);
            this.Controls.Add(this.brightnessNumericUpDown);
            this.Controls.Add(this.serviceComboBox);
            this.Controls.Add(this.portComboBox);
            this.Controls.Add(this.doNotDisturbLabel);
            this.Controls.Add(this.beRightBackLabel);
            this.Controls.Add(this.awayLabel);
            this.Controls.Add(this.busyLabel);
            this.Controls.Add(this.availableLabel);
            this.Controls.Add(this.sleepLabel);
            this.Controls.Add(this.brightnessLabel);
            this.Controls.Add(this.serviceLabel);
            this.Controls.Add(this.portLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ruby Presence Light Settings";
            ((System.ComponentModel.ISupportInitialize)(this.brightnessNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sleepNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.Label serviceLabel;
        private System.Windows.Forms.Label brightnessLabel;
        private System.Windows.Forms.Label sleepLabel;
        private System.Windows.Forms.Label availableLabel;
        private System.Windows.Forms.Label busyLabel;
        private System.Windows.Forms.Label awayLabel;
        private System.Windows.Forms.Label beRightBackLabel;
        private System.Windows.Forms.Label doNotDisturbLabel;
        private System.Windows.Forms.ComboBox portComboBox;
        private System.Windows.Forms.ComboBox serviceComboBox;
        private System.Windows.Forms.NumericUpDown brightnessNumericUpDown;
        private System.Windows.Forms.NumericUpDown sleepNumericUpDown;
        private System.Windows.Forms.Button availableButton;
        private System.Windows.Forms.Button busyButton;
        private System.Windows.Forms.Button awayButton;
        private System.Windows.Forms.Button beRightBackButton;
        private System.Windows.Forms.Button doNotDisturbButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ColorDialog colorDialog;
    }
}
