namespace ScanKeys
{
    partial class KeyScannerUI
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
            this.components = new System.ComponentModel.Container();
            this.QuitButton = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.KeyBox = new System.Windows.Forms.Label();
            this.DOBox = new System.Windows.Forms.Label();
            this.DIBox = new System.Windows.Forms.Label();
            this.LEDBox = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.lblErrCount = new System.Windows.Forms.Label();
            this.btnBeepEnable = new System.Windows.Forms.Button();
            this.btnLogEnable = new System.Windows.Forms.Button();
            this.btnCommOpenCLose = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.LabelClientHWnd = new System.Windows.Forms.Label();
            this.cbPortSelect = new System.Windows.Forms.ComboBox();
            this.tbLastMsg = new SafeControls.SafeTextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.button2 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // QuitButton
            // 
            this.QuitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.QuitButton.Location = new System.Drawing.Point(263, 451);
            this.QuitButton.Name = "QuitButton";
            this.QuitButton.Size = new System.Drawing.Size(79, 22);
            this.QuitButton.TabIndex = 1;
            this.QuitButton.Text = "Quit";
            this.QuitButton.UseVisualStyleBackColor = true;
            this.QuitButton.Click += new System.EventHandler(this.QuitButton_Click);
            // 
            // listBox1
            // 
            this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(6, 131);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(336, 316);
            this.listBox1.TabIndex = 4;
            // 
            // comboBox1
            // 
            this.comboBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "H",
            "V",
            "B",
            "L",
            "DI",
            "DO",
            "?"});
            this.comboBox1.Location = new System.Drawing.Point(6, 451);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(250, 21);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox1_KeyPress);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // KeyBox
            // 
            this.KeyBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.KeyBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.KeyBox.Location = new System.Drawing.Point(38, 45);
            this.KeyBox.Name = "KeyBox";
            this.KeyBox.Size = new System.Drawing.Size(49, 19);
            this.KeyBox.TabIndex = 3;
            this.KeyBox.Text = "KeyBox";
            this.KeyBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DOBox
            // 
            this.DOBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.DOBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.DOBox.Location = new System.Drawing.Point(115, 45);
            this.DOBox.Name = "DOBox";
            this.DOBox.Size = new System.Drawing.Size(32, 19);
            this.DOBox.TabIndex = 4;
            this.DOBox.Text = "0x00";
            this.DOBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DIBox
            // 
            this.DIBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.DIBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.DIBox.Location = new System.Drawing.Point(169, 45);
            this.DIBox.Name = "DIBox";
            this.DIBox.Size = new System.Drawing.Size(32, 19);
            this.DIBox.TabIndex = 5;
            this.DIBox.Text = "0x00";
            this.DIBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LEDBox
            // 
            this.LEDBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.LEDBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LEDBox.Location = new System.Drawing.Point(53, 19);
            this.LEDBox.Name = "LEDBox";
            this.LEDBox.Size = new System.Drawing.Size(69, 19);
            this.LEDBox.TabIndex = 6;
            this.LEDBox.Text = "0x00000000";
            this.LEDBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(91, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(23, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "DO";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(149, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(18, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "DI";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(19, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(33, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "LEDs";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(4, 37);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(25, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Key";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.lblErrCount);
            this.groupBox1.Controls.Add(this.btnBeepEnable);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.btnLogEnable);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.LEDBox);
            this.groupBox1.Controls.Add(this.DIBox);
            this.groupBox1.Controls.Add(this.DOBox);
            this.groupBox1.Controls.Add(this.KeyBox);
            this.groupBox1.Location = new System.Drawing.Point(6, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(211, 97);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Status";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 48);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(25, 13);
            this.label6.TabIndex = 18;
            this.label6.Text = "Key";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(86, 73);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(60, 13);
            this.label7.TabIndex = 17;
            this.label7.Text = "Error Count";
            // 
            // lblErrCount
            // 
            this.lblErrCount.BackColor = System.Drawing.SystemColors.Window;
            this.lblErrCount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblErrCount.Location = new System.Drawing.Point(148, 70);
            this.lblErrCount.Name = "lblErrCount";
            this.lblErrCount.Size = new System.Drawing.Size(45, 19);
            this.lblErrCount.TabIndex = 16;
            this.lblErrCount.Text = "8888";
            this.lblErrCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnBeepEnable
            // 
            this.btnBeepEnable.BackColor = System.Drawing.Color.LimeGreen;
            this.btnBeepEnable.Location = new System.Drawing.Point(127, 18);
            this.btnBeepEnable.Name = "btnBeepEnable";
            this.btnBeepEnable.Size = new System.Drawing.Size(64, 21);
            this.btnBeepEnable.TabIndex = 17;
            this.btnBeepEnable.Text = "Beep ON";
            this.btnBeepEnable.UseVisualStyleBackColor = false;
            this.btnBeepEnable.Click += new System.EventHandler(this.btnBeepEnable_Click);
            // 
            // btnLogEnable
            // 
            this.btnLogEnable.BackColor = System.Drawing.Color.Orange;
            this.btnLogEnable.Location = new System.Drawing.Point(12, 69);
            this.btnLogEnable.Name = "btnLogEnable";
            this.btnLogEnable.Size = new System.Drawing.Size(64, 21);
            this.btnLogEnable.TabIndex = 17;
            this.btnLogEnable.Text = "Log OFF";
            this.btnLogEnable.UseVisualStyleBackColor = false;
            this.btnLogEnable.Click += new System.EventHandler(this.btnLogEnable_Click);
            // 
            // btnCommOpenCLose
            // 
            this.btnCommOpenCLose.Location = new System.Drawing.Point(19, 44);
            this.btnCommOpenCLose.Name = "btnCommOpenCLose";
            this.btnCommOpenCLose.Size = new System.Drawing.Size(79, 21);
            this.btnCommOpenCLose.TabIndex = 15;
            this.btnCommOpenCLose.Text = "Open";
            this.btnCommOpenCLose.UseVisualStyleBackColor = true;
            this.btnCommOpenCLose.Click += new System.EventHandler(this.btnCommOpenCLose_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(5, 73);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(33, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Client";
            // 
            // LabelClientHWnd
            // 
            this.LabelClientHWnd.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.LabelClientHWnd.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LabelClientHWnd.Location = new System.Drawing.Point(40, 70);
            this.LabelClientHWnd.Name = "LabelClientHWnd";
            this.LabelClientHWnd.Size = new System.Drawing.Size(69, 19);
            this.LabelClientHWnd.TabIndex = 10;
            this.LabelClientHWnd.Text = "0x00000000";
            this.LabelClientHWnd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbPortSelect
            // 
            this.cbPortSelect.FormattingEnabled = true;
            this.cbPortSelect.Items.AddRange(new object[] {
            "COM1",
            "COM2",
            "COM3",
            "COM4"});
            this.cbPortSelect.Location = new System.Drawing.Point(19, 18);
            this.cbPortSelect.Name = "cbPortSelect";
            this.cbPortSelect.Size = new System.Drawing.Size(78, 21);
            this.cbPortSelect.TabIndex = 13;
            this.cbPortSelect.Text = "COM2";
            this.cbPortSelect.DropDown += new System.EventHandler(this.cbPortSelect_DropDown);
            // 
            // tbLastMsg
            // 
            this.tbLastMsg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbLastMsg.Location = new System.Drawing.Point(6, 107);
            this.tbLastMsg.Name = "tbLastMsg";
            this.tbLastMsg.Size = new System.Drawing.Size(336, 20);
            this.tbLastMsg.TabIndex = 14;
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(604, 78);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(36, 22);
            this.button1.TabIndex = 17;
            this.button1.Text = "S/C";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbPortSelect);
            this.groupBox2.Controls.Add(this.btnCommOpenCLose);
            this.groupBox2.Controls.Add(this.LabelClientHWnd);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Location = new System.Drawing.Point(223, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(116, 97);
            this.groupBox2.TabIndex = 18;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Port";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(187, 410);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(145, 23);
            this.button2.TabIndex = 19;
            this.button2.Text = "Test Invalid Row/Col";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click_1);
            // 
            // KeyScannerUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(348, 475);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.tbLastMsg);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.QuitButton);
            this.Location = new System.Drawing.Point(20, 40);
            this.Name = "KeyScannerUI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Panel Scanner v1.0.8";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.KeyScannerUI_FormClosing);
            this.Load += new System.EventHandler(this.KeyScannerUI_Load);
            this.Shown += new System.EventHandler(this.KeyScannerUI_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button QuitButton;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label KeyBox;
        private System.Windows.Forms.Label DOBox;
        private System.Windows.Forms.Label DIBox;
        private System.Windows.Forms.Label LEDBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnLogEnable;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label LabelClientHWnd;
        private System.Windows.Forms.Button btnCommOpenCLose;
        private System.Windows.Forms.ComboBox cbPortSelect;
        private SafeControls.SafeTextBox tbLastMsg;
        private System.Windows.Forms.Button btnBeepEnable;
        private System.Windows.Forms.Label lblErrCount;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button button2;
    }
}
