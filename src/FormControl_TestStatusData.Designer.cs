using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace IXMENEX
{
    public partial class FormControl_TestStatusData : System.Windows.Forms.UserControl
    {
        public const string STR_UNIT_VOLTAGE = "V";
        public const string STR_UNIT_CURRENT = "A";
        public const string STR_UNIT_CURRENT2 = "ΔA";
        public const string STR_UNIT_TIME_MIN = "min";
        public const string STR_UNIT_TIME_SEC = "sec";
        public const string STR_UNIT_AH = "AH";
        public const string STR_UNIT_WH = "WH";
        public const string STR_UNIT_WATT = "W";
        public const string STR_UNIT_TEMP_FAHRENHEIT = "°F";
        public const string STR_UNIT_TEMP_CELCIUS = "°C";
        public const string STR_UNIT_RESISTANCE = "Ω";
        public const string STR_UNIT_VOLT_DROP = "ΔV";
        public const string STR_UNIT_CYCLES = "cyc";
        public const string STR_UNIT_MAX_WATT = "↑W";
        public const string STR_UNIT_AMPS_AT_MAX_WATT = "A@↑W";
        public const string STR_UNIT_PCB_FAHRENHEIT = "°F ";
        public const string STR_UNIT_PCB_CELCIUS = "°C ";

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.flowMain = new System.Windows.Forms.FlowLayoutPanel();
            this.labelBar = new System.Windows.Forms.Label();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelMessage1 = new System.Windows.Forms.Label();
            this.labelMessage2 = new System.Windows.Forms.Label();
            this.flowFields = new System.Windows.Forms.FlowLayoutPanel();
            this.flowTemplateField2 = new System.Windows.Forms.FlowLayoutPanel();
            this.txtTemplateValue2 = new System.Windows.Forms.TextBox();
            this.labelTemplateUnit2 = new System.Windows.Forms.Label();
            this.flowTemplateField1 = new System.Windows.Forms.FlowLayoutPanel();
            this.txtTemplateValue1 = new System.Windows.Forms.TextBox();
            this.labelTemplateUnit1 = new System.Windows.Forms.Label();
            this.panel1 = new Panel();   
            this.labelSecondaryStatus = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.flowMain.SuspendLayout();
            this.flowFields.SuspendLayout();
            this.flowTemplateField2.SuspendLayout();
            this.flowTemplateField1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowMain
            // 
            this.flowMain.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(108)))), ((int)(((byte)(225)))), ((int)(((byte)(232)))));
            this.flowMain.Controls.Add(this.labelBar);
            this.flowMain.Controls.Add(this.labelStatus);
            this.flowMain.Controls.Add(this.labelMessage1);
            this.flowMain.Controls.Add(this.labelMessage2);
            this.flowMain.Controls.Add(this.flowFields);
            this.flowMain.Controls.Add(this.panel1);
            this.flowMain.Controls.Add(this.labelSecondaryStatus);
            this.flowMain.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.flowMain.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowMain.Location = new System.Drawing.Point(0, 0);
            this.flowMain.Margin = new System.Windows.Forms.Padding(0, 0, 5, 5);
            this.flowMain.Name = "flowMain";
            this.flowMain.AutoSize = true; 
            this.flowMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowMain.Size = new System.Drawing.Size(99, 171);
            this.flowMain.TabIndex = 0;
            this.flowMain.SizeChanged += flowMain_SizeChanged;
            // 
            // labelBar
            // 
            this.labelBar.BackColor = System.Drawing.Color.Red;
            this.labelBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelBar.Location = new System.Drawing.Point(10, 15);
            this.labelBar.Margin = new System.Windows.Forms.Padding(10, 15, 0, 0);
            this.labelBar.Name = "labelBar";
            this.labelBar.Size = new System.Drawing.Size(74, 2);
            this.labelBar.TabIndex = 0;
            this.labelBar.Text = "Complete";
            // 
            // labelStatus
            // 
            this.labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStatus.Location = new System.Drawing.Point(10, 22);
            this.labelStatus.Margin = new System.Windows.Forms.Padding(10, 5, 10, 0);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(80, 16);
            this.labelStatus.TabIndex = 2;
            this.labelStatus.Text = "-";
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelMessage1
            // 
            this.labelMessage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMessage1.Location = new System.Drawing.Point(10, 43);
            this.labelMessage1.Margin = new System.Windows.Forms.Padding(10, 5, 10, 0);
            this.labelMessage1.Name = "labelMessage1";
            this.labelMessage1.Size = new System.Drawing.Size(74, 16);
            this.labelMessage1.TabIndex = 8;
            this.labelMessage1.Text = " -";
            this.labelMessage1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelMessage1.Visible = false;
            // 
            // labelMessage2
            // 
            this.labelMessage2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMessage2.Location = new System.Drawing.Point(10, 64);
            this.labelMessage2.Margin = new System.Windows.Forms.Padding(10, 5, 10, 0);
            this.labelMessage2.Name = "labelMessage2";
            this.labelMessage2.Size = new System.Drawing.Size(74, 16);
            this.labelMessage2.TabIndex = 7;
            this.labelMessage2.Text = "-";
            this.labelMessage2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelMessage2.Visible = false;
            // 
            // flowFields
            // 
            this.flowFields.AutoSize = true;
            this.flowFields.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowFields.Controls.Add(this.flowTemplateField2);
            this.flowFields.Controls.Add(this.flowTemplateField1);
            this.flowFields.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowFields.Location = new System.Drawing.Point(3, 80);
            this.flowFields.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.flowFields.Name = "flowFields";
            this.flowFields.Size = new System.Drawing.Size(93, 54);
            this.flowFields.TabIndex = 6;
            // 
            // flowTemplateField2
            // 
            this.flowTemplateField2.AutoSize = true;
            this.flowTemplateField2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowTemplateField2.Controls.Add(this.txtTemplateValue2);
            this.flowTemplateField2.Controls.Add(this.labelTemplateUnit2);
            this.flowTemplateField2.Location = new System.Drawing.Point(6, 0);
            this.flowTemplateField2.Margin = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.flowTemplateField2.Name = "flowTemplateField2";
            this.flowTemplateField2.Size = new System.Drawing.Size(87, 27);
            this.flowTemplateField2.TabIndex = 4;
            // 
            // txtTemplateValue2
            // 
            this.txtTemplateValue2.Location = new System.Drawing.Point(3, 3);
            this.txtTemplateValue2.Name = "txtTemplateValue2";
            this.txtTemplateValue2.ReadOnly = true;
            this.txtTemplateValue2.Size = new System.Drawing.Size(46, 20);
            this.txtTemplateValue2.TabIndex = 0;
            this.txtTemplateValue2.TabStop = false;
            this.txtTemplateValue2.Text = "0.15";
            this.txtTemplateValue2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelTemplateUnit2
            // 
            this.labelTemplateUnit2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTemplateUnit2.Location = new System.Drawing.Point(52, 4);
            this.labelTemplateUnit2.Margin = new System.Windows.Forms.Padding(0, 4, 3, 3);
            this.labelTemplateUnit2.Name = "labelTemplateUnit2";
            this.labelTemplateUnit2.Size = new System.Drawing.Size(32, 20);
            this.labelTemplateUnit2.TabIndex = 1;
            this.labelTemplateUnit2.Text = "Ω";
            // 
            // flowTemplateField1
            // 
            this.flowTemplateField1.AutoSize = true;
            this.flowTemplateField1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowTemplateField1.Controls.Add(this.txtTemplateValue1);
            this.flowTemplateField1.Controls.Add(this.labelTemplateUnit1);
            this.flowTemplateField1.Location = new System.Drawing.Point(6, 27);
            this.flowTemplateField1.Margin = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.flowTemplateField1.Name = "flowTemplateField1";
            this.flowTemplateField1.Size = new System.Drawing.Size(87, 27);
            this.flowTemplateField1.TabIndex = 5;
            // 
            // txtTemplateValue1
            // 
            this.txtTemplateValue1.Location = new System.Drawing.Point(3, 3);
            this.txtTemplateValue1.Name = "txtTemplateValue1";
            this.txtTemplateValue1.ReadOnly = true;
            this.txtTemplateValue1.Size = new System.Drawing.Size(46, 20);
            this.txtTemplateValue1.TabIndex = 0;
            this.txtTemplateValue1.TabStop = false;
            this.txtTemplateValue1.Text = "0.15";
            this.txtTemplateValue1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtTemplateValue1.TextChanged += new System.EventHandler(this.txtTemplateValue1_TextChanged);
            // 
            // labelTemplateUnit1
            // 
            this.labelTemplateUnit1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTemplateUnit1.Location = new System.Drawing.Point(52, 4);
            this.labelTemplateUnit1.Margin = new System.Windows.Forms.Padding(0, 4, 3, 3);
            this.labelTemplateUnit1.Name = "labelTemplateUnit1";
            this.labelTemplateUnit1.Size = new System.Drawing.Size(32, 20);
            this.labelTemplateUnit1.TabIndex = 1;
            this.labelTemplateUnit1.Text = STR_UNIT_TIME_MIN;
            this.labelTemplateUnit1.Click += new System.EventHandler(this.labelTemplateUnit1_Click);
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(3, 137);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(84, 10);
            this.panel1.TabIndex = 9;
            // 
            // labelSecondaryStatus
            // 
            this.labelSecondaryStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSecondaryStatus.Location = new System.Drawing.Point(10, 150);
            this.labelSecondaryStatus.Margin = new System.Windows.Forms.Padding(10, 0, 10, 5);
            this.labelSecondaryStatus.Name = "labelSecondaryStatus";
            this.labelSecondaryStatus.Size = new System.Drawing.Size(74, 16);
            this.labelSecondaryStatus.TabIndex = 5;
            this.labelSecondaryStatus.Text = "---";
            this.labelSecondaryStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolTip1.SetToolTip(this.labelSecondaryStatus, "Shows why this test stopped or other secondary status");
            // 
            // FormControl_TestStatusData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.flowMain);
            this.Name = "FormControl_TestStatusData";
            this.Size = new System.Drawing.Size(104, 176);
            this.flowMain.ResumeLayout(false);
            this.flowMain.PerformLayout();
            this.flowFields.ResumeLayout(false);
            this.flowFields.PerformLayout();
            this.flowTemplateField2.ResumeLayout(false);
            this.flowTemplateField2.PerformLayout();
            this.flowTemplateField1.ResumeLayout(false);
            this.flowTemplateField1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowMain;
        private System.Windows.Forms.Label labelBar;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.FlowLayoutPanel flowTemplateField2;
        private System.Windows.Forms.TextBox txtTemplateValue2;
        private System.Windows.Forms.Label labelTemplateUnit2;
        private System.Windows.Forms.Label labelSecondaryStatus;
        private System.Windows.Forms.FlowLayoutPanel flowTemplateField1;
        private System.Windows.Forms.TextBox txtTemplateValue1;
        private System.Windows.Forms.Label labelTemplateUnit1;
        public System.Windows.Forms.FlowLayoutPanel flowFields;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label labelMessage2;
        private System.Windows.Forms.Label labelMessage1;
        private Panel panel1;
    }
}
