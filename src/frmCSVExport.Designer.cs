namespace IXMENEX
{
    partial class frmCSVExport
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
            this.btnOK = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbDIncludeHeaders = new System.Windows.Forms.CheckBox();
            this.cbDWattHours = new System.Windows.Forms.CheckBox();
            this.cbDAmpHours = new System.Windows.Forms.CheckBox();
            this.cbDWatts = new System.Windows.Forms.CheckBox();
            this.cbDTempC = new System.Windows.Forms.CheckBox();
            this.cbDTempF = new System.Windows.Forms.CheckBox();
            this.cbDCurrent = new System.Windows.Forms.CheckBox();
            this.cbDVoltage = new System.Windows.Forms.CheckBox();
            this.cbDTime = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbHTestSummary = new System.Windows.Forms.CheckBox();
            this.cbHBatCells = new System.Windows.Forms.CheckBox();
            this.cbHPassFail = new System.Windows.Forms.CheckBox();
            this.cbHTestedCap = new System.Windows.Forms.CheckBox();
            this.cbHResistance = new System.Windows.Forms.CheckBox();
            this.cbHPoundSign = new System.Windows.Forms.CheckBox();
            this.cbHSampleRate = new System.Windows.Forms.CheckBox();
            this.cbHBatNotes = new System.Windows.Forms.CheckBox();
            this.cbHBatManu = new System.Windows.Forms.CheckBox();
            this.cbhBatAge = new System.Windows.Forms.CheckBox();
            this.cbHBatWeight = new System.Windows.Forms.CheckBox();
            this.cbHBatType = new System.Windows.Forms.CheckBox();
            this.cbHRatedCap = new System.Windows.Forms.CheckBox();
            this.cbHTotalTime = new System.Windows.Forms.CheckBox();
            this.cbHTime = new System.Windows.Forms.CheckBox();
            this.cbHDate = new System.Windows.Forms.CheckBox();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.btnHeaderAll = new System.Windows.Forms.Button();
            this.btnHeaderNone = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(310, 294);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbDIncludeHeaders);
            this.groupBox2.Controls.Add(this.cbDWattHours);
            this.groupBox2.Controls.Add(this.cbDAmpHours);
            this.groupBox2.Controls.Add(this.cbDWatts);
            this.groupBox2.Controls.Add(this.cbDTempC);
            this.groupBox2.Controls.Add(this.cbDTempF);
            this.groupBox2.Controls.Add(this.cbDCurrent);
            this.groupBox2.Controls.Add(this.cbDVoltage);
            this.groupBox2.Controls.Add(this.cbDTime);
            this.groupBox2.Location = new System.Drawing.Point(4, 196);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(387, 92);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Test Data";
            this.groupBox2.Enter += new System.EventHandler(this.groupBox2_Enter);
            // 
            // cbDIncludeHeaders
            // 
            this.cbDIncludeHeaders.AutoSize = true;
            this.cbDIncludeHeaders.Checked = true;
            this.cbDIncludeHeaders.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDIncludeHeaders.Location = new System.Drawing.Point(4, 67);
            this.cbDIncludeHeaders.Name = "cbDIncludeHeaders";
            this.cbDIncludeHeaders.Size = new System.Drawing.Size(142, 17);
            this.cbDIncludeHeaders.TabIndex = 8;
            this.cbDIncludeHeaders.Text = "Include Column Headers";
            this.cbDIncludeHeaders.UseVisualStyleBackColor = true;
            // 
            // cbDWattHours
            // 
            this.cbDWattHours.AutoSize = true;
            this.cbDWattHours.Location = new System.Drawing.Point(190, 44);
            this.cbDWattHours.Name = "cbDWattHours";
            this.cbDWattHours.Size = new System.Drawing.Size(106, 17);
            this.cbDWattHours.TabIndex = 7;
            this.cbDWattHours.Text = "Watt Hours (Wh)";
            this.cbDWattHours.UseVisualStyleBackColor = true;
            // 
            // cbDAmpHours
            // 
            this.cbDAmpHours.AutoSize = true;
            this.cbDAmpHours.Location = new System.Drawing.Point(84, 44);
            this.cbDAmpHours.Name = "cbDAmpHours";
            this.cbDAmpHours.Size = new System.Drawing.Size(100, 17);
            this.cbDAmpHours.TabIndex = 6;
            this.cbDAmpHours.Text = "Amp Hours (Ah)";
            this.cbDAmpHours.UseVisualStyleBackColor = true;
            // 
            // cbDWatts
            // 
            this.cbDWatts.AutoSize = true;
            this.cbDWatts.Location = new System.Drawing.Point(4, 44);
            this.cbDWatts.Name = "cbDWatts";
            this.cbDWatts.Size = new System.Drawing.Size(74, 17);
            this.cbDWatts.TabIndex = 5;
            this.cbDWatts.Text = "Watts (W)";
            this.cbDWatts.UseVisualStyleBackColor = true;
            // 
            // cbDTempC
            // 
            this.cbDTempC.AutoSize = true;
            this.cbDTempC.Location = new System.Drawing.Point(308, 20);
            this.cbDTempC.Name = "cbDTempC";
            this.cbDTempC.Size = new System.Drawing.Size(69, 17);
            this.cbDTempC.TabIndex = 4;
            this.cbDTempC.Text = "Temp (C)";
            this.cbDTempC.UseVisualStyleBackColor = true;
            // 
            // cbDTempF
            // 
            this.cbDTempF.AutoSize = true;
            this.cbDTempF.Checked = true;
            this.cbDTempF.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDTempF.Location = new System.Drawing.Point(234, 20);
            this.cbDTempF.Name = "cbDTempF";
            this.cbDTempF.Size = new System.Drawing.Size(68, 17);
            this.cbDTempF.TabIndex = 3;
            this.cbDTempF.Text = "Temp (F)";
            this.cbDTempF.UseVisualStyleBackColor = true;
            // 
            // cbDCurrent
            // 
            this.cbDCurrent.AutoSize = true;
            this.cbDCurrent.Checked = true;
            this.cbDCurrent.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDCurrent.Location = new System.Drawing.Point(152, 20);
            this.cbDCurrent.Name = "cbDCurrent";
            this.cbDCurrent.Size = new System.Drawing.Size(76, 17);
            this.cbDCurrent.TabIndex = 2;
            this.cbDCurrent.Text = "Current (A)";
            this.cbDCurrent.UseVisualStyleBackColor = true;
            // 
            // cbDVoltage
            // 
            this.cbDVoltage.AutoSize = true;
            this.cbDVoltage.Checked = true;
            this.cbDVoltage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDVoltage.Location = new System.Drawing.Point(73, 20);
            this.cbDVoltage.Name = "cbDVoltage";
            this.cbDVoltage.Size = new System.Drawing.Size(78, 17);
            this.cbDVoltage.TabIndex = 1;
            this.cbDVoltage.Text = "Voltage (V)";
            this.cbDVoltage.UseVisualStyleBackColor = true;
            // 
            // cbDTime
            // 
            this.cbDTime.AutoSize = true;
            this.cbDTime.Checked = true;
            this.cbDTime.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDTime.Location = new System.Drawing.Point(4, 20);
            this.cbDTime.Name = "cbDTime";
            this.cbDTime.Size = new System.Drawing.Size(63, 17);
            this.cbDTime.TabIndex = 0;
            this.cbDTime.Text = "Time (s)";
            this.cbDTime.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnHeaderNone);
            this.groupBox1.Controls.Add(this.btnHeaderAll);
            this.groupBox1.Controls.Add(this.cbHTestSummary);
            this.groupBox1.Controls.Add(this.cbHBatCells);
            this.groupBox1.Controls.Add(this.cbHPassFail);
            this.groupBox1.Controls.Add(this.cbHTestedCap);
            this.groupBox1.Controls.Add(this.cbHResistance);
            this.groupBox1.Controls.Add(this.cbHPoundSign);
            this.groupBox1.Controls.Add(this.cbHSampleRate);
            this.groupBox1.Controls.Add(this.cbHBatNotes);
            this.groupBox1.Controls.Add(this.cbHBatManu);
            this.groupBox1.Controls.Add(this.cbhBatAge);
            this.groupBox1.Controls.Add(this.cbHBatWeight);
            this.groupBox1.Controls.Add(this.cbHBatType);
            this.groupBox1.Controls.Add(this.cbHRatedCap);
            this.groupBox1.Controls.Add(this.cbHTotalTime);
            this.groupBox1.Controls.Add(this.cbHTime);
            this.groupBox1.Controls.Add(this.cbHDate);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(387, 190);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Header";
            // 
            // cbHTestSummary
            // 
            this.cbHTestSummary.AutoSize = true;
            this.cbHTestSummary.Checked = true;
            this.cbHTestSummary.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHTestSummary.Location = new System.Drawing.Point(4, 134);
            this.cbHTestSummary.Name = "cbHTestSummary";
            this.cbHTestSummary.Size = new System.Drawing.Size(156, 17);
            this.cbHTestSummary.TabIndex = 20;
            this.cbHTestSummary.Text = "Add Test Specific Summary";
            this.cbHTestSummary.UseVisualStyleBackColor = true;
            // 
            // cbHBatCells
            // 
            this.cbHBatCells.AutoSize = true;
            this.cbHBatCells.Checked = true;
            this.cbHBatCells.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHBatCells.Location = new System.Drawing.Point(4, 65);
            this.cbHBatCells.Name = "cbHBatCells";
            this.cbHBatCells.Size = new System.Drawing.Size(84, 17);
            this.cbHBatCells.TabIndex = 19;
            this.cbHBatCells.Text = "Battery Cells";
            this.cbHBatCells.UseVisualStyleBackColor = true;
            // 
            // cbHPassFail
            // 
            this.cbHPassFail.AutoSize = true;
            this.cbHPassFail.Checked = true;
            this.cbHPassFail.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHPassFail.Location = new System.Drawing.Point(234, 42);
            this.cbHPassFail.Name = "cbHPassFail";
            this.cbHPassFail.Size = new System.Drawing.Size(70, 17);
            this.cbHPassFail.TabIndex = 18;
            this.cbHPassFail.Text = "Pass/Fail";
            this.cbHPassFail.UseVisualStyleBackColor = true;
            this.cbHPassFail.Visible = false;
            // 
            // cbHTestedCap
            // 
            this.cbHTestedCap.AutoSize = true;
            this.cbHTestedCap.Checked = true;
            this.cbHTestedCap.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHTestedCap.Location = new System.Drawing.Point(103, 42);
            this.cbHTestedCap.Name = "cbHTestedCap";
            this.cbHTestedCap.Size = new System.Drawing.Size(103, 17);
            this.cbHTestedCap.TabIndex = 17;
            this.cbHTestedCap.Text = "Tested Capacity";
            this.cbHTestedCap.UseVisualStyleBackColor = true;
            // 
            // cbHResistance
            // 
            this.cbHResistance.AutoSize = true;
            this.cbHResistance.Checked = true;
            this.cbHResistance.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHResistance.Location = new System.Drawing.Point(103, 111);
            this.cbHResistance.Name = "cbHResistance";
            this.cbHResistance.Size = new System.Drawing.Size(117, 17);
            this.cbHResistance.TabIndex = 16;
            this.cbHResistance.Text = "Internal Resistance";
            this.cbHResistance.UseVisualStyleBackColor = true;
            this.cbHResistance.Visible = false;
            this.cbHResistance.CheckedChanged += new System.EventHandler(this.cbHResistance_CheckedChanged);
            // 
            // cbHPoundSign
            // 
            this.cbHPoundSign.AutoSize = true;
            this.cbHPoundSign.Location = new System.Drawing.Point(164, 134);
            this.cbHPoundSign.Name = "cbHPoundSign";
            this.cbHPoundSign.Size = new System.Drawing.Size(175, 17);
            this.cbHPoundSign.TabIndex = 15;
            this.cbHPoundSign.Text = "Add a # at the start of each line";
            this.cbHPoundSign.UseVisualStyleBackColor = true;
            // 
            // cbHSampleRate
            // 
            this.cbHSampleRate.AutoSize = true;
            this.cbHSampleRate.Checked = true;
            this.cbHSampleRate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHSampleRate.Location = new System.Drawing.Point(4, 111);
            this.cbHSampleRate.Name = "cbHSampleRate";
            this.cbHSampleRate.Size = new System.Drawing.Size(87, 17);
            this.cbHSampleRate.TabIndex = 12;
            this.cbHSampleRate.Text = "Sample Rate";
            this.cbHSampleRate.UseVisualStyleBackColor = true;
            // 
            // cbHBatNotes
            // 
            this.cbHBatNotes.AutoSize = true;
            this.cbHBatNotes.Checked = true;
            this.cbHBatNotes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHBatNotes.Location = new System.Drawing.Point(234, 88);
            this.cbHBatNotes.Name = "cbHBatNotes";
            this.cbHBatNotes.Size = new System.Drawing.Size(90, 17);
            this.cbHBatNotes.TabIndex = 10;
            this.cbHBatNotes.Text = "Battery Notes";
            this.cbHBatNotes.UseVisualStyleBackColor = true;
            // 
            // cbHBatManu
            // 
            this.cbHBatManu.AutoSize = true;
            this.cbHBatManu.Checked = true;
            this.cbHBatManu.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHBatManu.Location = new System.Drawing.Point(103, 88);
            this.cbHBatManu.Name = "cbHBatManu";
            this.cbHBatManu.Size = new System.Drawing.Size(125, 17);
            this.cbHBatManu.TabIndex = 9;
            this.cbHBatManu.Text = "Battery Manufacturer";
            this.cbHBatManu.UseVisualStyleBackColor = true;
            // 
            // cbhBatAge
            // 
            this.cbhBatAge.AutoSize = true;
            this.cbhBatAge.Checked = true;
            this.cbhBatAge.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbhBatAge.Location = new System.Drawing.Point(4, 88);
            this.cbhBatAge.Name = "cbhBatAge";
            this.cbhBatAge.Size = new System.Drawing.Size(81, 17);
            this.cbhBatAge.TabIndex = 8;
            this.cbhBatAge.Text = "Battery Age";
            this.cbhBatAge.UseVisualStyleBackColor = true;
            // 
            // cbHBatWeight
            // 
            this.cbHBatWeight.AutoSize = true;
            this.cbHBatWeight.Checked = true;
            this.cbHBatWeight.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHBatWeight.Location = new System.Drawing.Point(234, 65);
            this.cbHBatWeight.Name = "cbHBatWeight";
            this.cbHBatWeight.Size = new System.Drawing.Size(96, 17);
            this.cbHBatWeight.TabIndex = 6;
            this.cbHBatWeight.Text = "Battery Weight";
            this.cbHBatWeight.UseVisualStyleBackColor = true;
            // 
            // cbHBatType
            // 
            this.cbHBatType.AutoSize = true;
            this.cbHBatType.Checked = true;
            this.cbHBatType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHBatType.Location = new System.Drawing.Point(103, 65);
            this.cbHBatType.Name = "cbHBatType";
            this.cbHBatType.Size = new System.Drawing.Size(86, 17);
            this.cbHBatType.TabIndex = 5;
            this.cbHBatType.Text = "Battery Type";
            this.cbHBatType.UseVisualStyleBackColor = true;
            // 
            // cbHRatedCap
            // 
            this.cbHRatedCap.AutoSize = true;
            this.cbHRatedCap.Checked = true;
            this.cbHRatedCap.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHRatedCap.Location = new System.Drawing.Point(4, 42);
            this.cbHRatedCap.Name = "cbHRatedCap";
            this.cbHRatedCap.Size = new System.Drawing.Size(99, 17);
            this.cbHRatedCap.TabIndex = 4;
            this.cbHRatedCap.Text = "Rated Capacity";
            this.cbHRatedCap.UseVisualStyleBackColor = true;
            // 
            // cbHTotalTime
            // 
            this.cbHTotalTime.AutoSize = true;
            this.cbHTotalTime.Checked = true;
            this.cbHTotalTime.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHTotalTime.Location = new System.Drawing.Point(234, 19);
            this.cbHTotalTime.Name = "cbHTotalTime";
            this.cbHTotalTime.Size = new System.Drawing.Size(100, 17);
            this.cbHTotalTime.TabIndex = 2;
            this.cbHTotalTime.Text = "Total Test Time";
            this.cbHTotalTime.UseVisualStyleBackColor = true;
            // 
            // cbHTime
            // 
            this.cbHTime.AutoSize = true;
            this.cbHTime.Checked = true;
            this.cbHTime.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHTime.Location = new System.Drawing.Point(103, 20);
            this.cbHTime.Name = "cbHTime";
            this.cbHTime.Size = new System.Drawing.Size(49, 17);
            this.cbHTime.TabIndex = 1;
            this.cbHTime.Text = "Time";
            this.cbHTime.UseVisualStyleBackColor = true;
            // 
            // cbHDate
            // 
            this.cbHDate.AutoSize = true;
            this.cbHDate.Checked = true;
            this.cbHDate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbHDate.Location = new System.Drawing.Point(4, 20);
            this.cbHDate.Name = "cbHDate";
            this.cbHDate.Size = new System.Drawing.Size(49, 17);
            this.cbHDate.TabIndex = 0;
            this.cbHDate.Text = "Date";
            this.cbHDate.UseVisualStyleBackColor = true;
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pnlMain.Controls.Add(this.btnOK);
            this.pnlMain.Controls.Add(this.groupBox1);
            this.pnlMain.Controls.Add(this.groupBox2);
            this.pnlMain.Location = new System.Drawing.Point(2, 1);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(393, 327);
            this.pnlMain.TabIndex = 0;
            // 
            // btnHeaderAll
            // 
            this.btnHeaderAll.Location = new System.Drawing.Point(4, 157);
            this.btnHeaderAll.Name = "btnHeaderAll";
            this.btnHeaderAll.Size = new System.Drawing.Size(75, 23);
            this.btnHeaderAll.TabIndex = 21;
            this.btnHeaderAll.Text = "All";
            this.btnHeaderAll.UseVisualStyleBackColor = true;
            this.btnHeaderAll.Click += new System.EventHandler(this.btnHeaderAll_Click);
            // 
            // btnHeaderNone
            // 
            this.btnHeaderNone.Location = new System.Drawing.Point(103, 157);
            this.btnHeaderNone.Name = "btnHeaderNone";
            this.btnHeaderNone.Size = new System.Drawing.Size(75, 23);
            this.btnHeaderNone.TabIndex = 22;
            this.btnHeaderNone.Text = "None";
            this.btnHeaderNone.UseVisualStyleBackColor = true;
            this.btnHeaderNone.Click += new System.EventHandler(this.btnHeaderNone_Click);
            // 
            // frmCSVExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 330);
            this.Controls.Add(this.pnlMain);
            this.Name = "frmCSVExport";
            this.Text = "Export";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox cbDTempC;
        private System.Windows.Forms.CheckBox cbDTempF;
        private System.Windows.Forms.CheckBox cbDCurrent;
        private System.Windows.Forms.CheckBox cbDVoltage;
        private System.Windows.Forms.CheckBox cbDTime;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox cbHSampleRate;
        private System.Windows.Forms.CheckBox cbHBatNotes;
        private System.Windows.Forms.CheckBox cbHBatManu;
        private System.Windows.Forms.CheckBox cbhBatAge;
        private System.Windows.Forms.CheckBox cbHBatWeight;
        private System.Windows.Forms.CheckBox cbHBatType;
        private System.Windows.Forms.CheckBox cbHRatedCap;
        private System.Windows.Forms.CheckBox cbHTotalTime;
        private System.Windows.Forms.CheckBox cbHTime;
        private System.Windows.Forms.CheckBox cbHDate;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.CheckBox cbDIncludeHeaders;
        private System.Windows.Forms.CheckBox cbDWattHours;
        private System.Windows.Forms.CheckBox cbDAmpHours;
        private System.Windows.Forms.CheckBox cbDWatts;
        private System.Windows.Forms.CheckBox cbHPoundSign;
        private System.Windows.Forms.CheckBox cbHResistance;
        private System.Windows.Forms.CheckBox cbHBatCells;
        private System.Windows.Forms.CheckBox cbHPassFail;
        private System.Windows.Forms.CheckBox cbHTestedCap;
        private System.Windows.Forms.CheckBox cbHTestSummary;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Button btnHeaderNone;
        private System.Windows.Forms.Button btnHeaderAll;
    }
}
