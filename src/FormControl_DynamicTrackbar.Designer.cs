namespace IXMENEX
{
    partial class FormControl_DynamicTrackbar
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

        private void InitializeComponent()
        {
            this.lblLine1 = new System.Windows.Forms.Label();
            this.lblLine2 = new System.Windows.Forms.Label();
            this.trackValue = new System.Windows.Forms.TrackBar();
            this.nudValue = new System.Windows.Forms.NumericUpDown();
            this.lblUnit = new System.Windows.Forms.Label();
            this.btnSet = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.trackValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).BeginInit();
            this.SuspendLayout();
            // 
            // lblLine1
            // 
            this.lblLine1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLine1.Location = new System.Drawing.Point(0, 2);
            this.lblLine1.Name = "lblLine1";
            this.lblLine1.Size = new System.Drawing.Size(104, 14);
            this.lblLine1.TabIndex = 0;
            this.lblLine1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblLine2
            // 
            this.lblLine2.Location = new System.Drawing.Point(0, 16);
            this.lblLine2.Name = "lblLine2";
            this.lblLine2.Size = new System.Drawing.Size(104, 14);
            this.lblLine2.TabIndex = 1;
            this.lblLine2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // trackValue
            // 
            this.trackValue.Location = new System.Drawing.Point(30, 32);
            this.trackValue.Name = "trackValue";
            this.trackValue.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trackValue.Size = new System.Drawing.Size(45, 88);
            this.trackValue.TabIndex = 2;
            this.trackValue.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.trackValue.ValueChanged += new System.EventHandler(this.trackValue_ValueChanged);
            // 
            // nudValue
            // 
            this.nudValue.DecimalPlaces = 2;
            this.nudValue.Location = new System.Drawing.Point(4, 124);
            this.nudValue.Name = "nudValue";
            this.nudValue.Size = new System.Drawing.Size(72, 20);
            this.nudValue.TabIndex = 3;
            this.nudValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblUnit
            // 
            this.lblUnit.Location = new System.Drawing.Point(78, 126);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(24, 16);
            this.lblUnit.TabIndex = 4;
            // 
            // btnSet
            // 
            this.btnSet.Location = new System.Drawing.Point(14, 148);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(75, 23);
            this.btnSet.TabIndex = 5;
            this.btnSet.Text = "Set";
            this.btnSet.UseVisualStyleBackColor = true;
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // FormControl_DynamicTrackbar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(108)))), ((int)(((byte)(225)))), ((int)(((byte)(232)))));
            this.Controls.Add(this.lblLine1);
            this.Controls.Add(this.lblLine2);
            this.Controls.Add(this.trackValue);
            this.Controls.Add(this.nudValue);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.btnSet);
            this.Name = "FormControl_DynamicTrackbar";
            this.Size = new System.Drawing.Size(104, 176);
            ((System.ComponentModel.ISupportInitialize)(this.trackValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblLine1;
        private System.Windows.Forms.Label lblLine2;
        private System.Windows.Forms.TrackBar trackValue;
        private System.Windows.Forms.NumericUpDown nudValue;
        private System.Windows.Forms.Label lblUnit;
        private System.Windows.Forms.Button btnSet;
    }
}
