/*
 * Lets the user edit a NoteData in a modal dialog. ShowDialog copies the note's values into the
 * controls, and the font and colour handlers keep the text box previewing the current choices. The
 * values are written back only after the dialog closes. Between opening and closing, the chosen
 * font lives in m_Font and the two colours live in the BackColor of their buttons. The compass
 * list is filled once in the constructor, before ShowDialog can select from it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IXMENEX.Charting;

namespace IXMENEX
{
    /// <summary>
    /// Edits a chart note: text, font, colours, placement, offset and corner rounding. The note is
    /// changed only when OK is pressed.
    /// </summary>
    public class frmNoteProperties : MyMasterForm
    {
        private Label lblText;
        private TextBox txtText;
        private Button btnFont;
        private Button btnForeColor;
        private Button btnBackColor;
        private Label lblCompass;
        private ComboBox cboCompass;
        private CheckBox chkAutoPlace;
        private Label lblOffset;
        private NumericUpDown nudOffset;
        private Label lblRounding;
        private NumericUpDown nudRounding;
        private CheckBox chkVoltageNote;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Working copy of the note's font. The font picker replaces it, and it is written back to
        /// the note on OK.
        /// </summary>
        private Font m_Font;

        public frmNoteProperties()
        {
            InitializeComponent();
            // Fixed position choices. ShowDialog selects the note's value from this list.
            this.cboCompass.Items.AddRange(new object[] {
                CBACompass.Auto, CBACompass.North, CBACompass.NorthEast, CBACompass.East, CBACompass.SouthEast,
                CBACompass.South, CBACompass.SouthWest, CBACompass.West, CBACompass.NorthWest });
        }

        public DialogResult ShowDialog(Form parent, NoteData note)
        {
            this.txtText.Text = note.Text;
            this.m_Font = note.Font;
            this.txtText.Font = note.Font;
            this.btnForeColor.BackColor = note.ForeColor;
            this.btnBackColor.BackColor = note.BackColor;
            this.txtText.ForeColor = note.ForeColor;
            this.txtText.BackColor = note.BackColor;
            // A compass value missing from the fixed list is appended, so SelectedItem can still
            // display it and the cast on write-back returns it.
            if (!this.cboCompass.Items.Contains(note.Compass))
                this.cboCompass.Items.Add(note.Compass);
            this.cboCompass.SelectedItem = note.Compass;
            this.chkAutoPlace.Checked = note.AutoPlace;
            // Clamps the stored value into the spin box range, because setting Value outside
            // Minimum..Maximum throws. For example, an offset of 250 shows as 200 and -5 shows as
            // 0.
            this.nudOffset.Value = Math.Max(this.nudOffset.Minimum, Math.Min(this.nudOffset.Maximum, note.Offset));
            this.nudRounding.Value = Math.Max(this.nudRounding.Minimum, Math.Min(this.nudRounding.Maximum, note.Rounding));
            this.chkVoltageNote.Checked = note.VoltageNote;
            this.txtText.Select();
            DialogResult result = base.ShowDialog(parent);
            if (result == DialogResult.OK)
            {
                note.Text = this.txtText.Text;
                note.Font = this.m_Font;
                note.ForeColor = this.btnForeColor.BackColor;
                note.BackColor = this.btnBackColor.BackColor;
                note.Compass = (CBACompass)this.cboCompass.SelectedItem;
                note.AutoPlace = this.chkAutoPlace.Checked;
                note.Offset = (int)this.nudOffset.Value;
                note.Rounding = (int)this.nudRounding.Value;
                note.VoltageNote = this.chkVoltageNote.Checked;
            }
            return result;
        }

        private void btnFont_Click(object sender, EventArgs e)
        {
            using (FontDialog dlg = new FontDialog())
            {
                dlg.Font = this.m_Font;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.m_Font = dlg.Font;
                    this.txtText.Font = dlg.Font;
                }
            }
        }

        /// <summary>
        /// Handles both colour buttons. The clicked button stores its own colour, and the text box
        /// preview is then refreshed from both buttons.
        /// </summary>
        private void btnColor_Click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = btn.BackColor;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    btn.BackColor = dlg.Color;
                    this.txtText.ForeColor = this.btnForeColor.BackColor;
                    this.txtText.BackColor = this.btnBackColor.BackColor;
                }
            }
        }

        /// <summary>
        /// Automatic placement only disables the position list. Its selection is still saved on OK.
        /// </summary>
        private void chkAutoPlace_CheckedChanged(object sender, EventArgs e)
        {
            this.cboCompass.Enabled = !this.chkAutoPlace.Checked;
        }

        private void InitializeComponent()
        {
            this.lblText = new System.Windows.Forms.Label();
            this.txtText = new System.Windows.Forms.TextBox();
            this.btnFont = new System.Windows.Forms.Button();
            this.btnForeColor = new System.Windows.Forms.Button();
            this.btnBackColor = new System.Windows.Forms.Button();
            this.lblCompass = new System.Windows.Forms.Label();
            this.cboCompass = new System.Windows.Forms.ComboBox();
            this.chkAutoPlace = new System.Windows.Forms.CheckBox();
            this.lblOffset = new System.Windows.Forms.Label();
            this.nudOffset = new System.Windows.Forms.NumericUpDown();
            this.lblRounding = new System.Windows.Forms.Label();
            this.nudRounding = new System.Windows.Forms.NumericUpDown();
            this.chkVoltageNote = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRounding)).BeginInit();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.AutoSize = true;
            this.lblText.Location = new System.Drawing.Point(12, 9);
            this.lblText.Name = "lblText";
            this.lblText.TabIndex = 0;
            this.lblText.Text = "Note:";
            // 
            // txtText
            // 
            this.txtText.Location = new System.Drawing.Point(12, 27);
            this.txtText.Multiline = true;
            this.txtText.Name = "txtText";
            this.txtText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtText.Size = new System.Drawing.Size(320, 80);
            this.txtText.TabIndex = 1;
            // 
            // btnFont
            // 
            this.btnFont.Location = new System.Drawing.Point(12, 115);
            this.btnFont.Name = "btnFont";
            this.btnFont.Size = new System.Drawing.Size(100, 23);
            this.btnFont.TabIndex = 2;
            this.btnFont.Text = "Font...";
            this.btnFont.UseVisualStyleBackColor = true;
            this.btnFont.Click += new System.EventHandler(this.btnFont_Click);
            // 
            // btnForeColor
            // 
            this.btnForeColor.Location = new System.Drawing.Point(122, 115);
            this.btnForeColor.Name = "btnForeColor";
            this.btnForeColor.Size = new System.Drawing.Size(100, 23);
            this.btnForeColor.TabIndex = 3;
            this.btnForeColor.Text = "Text Color...";
            this.btnForeColor.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // btnBackColor
            // 
            this.btnBackColor.Location = new System.Drawing.Point(232, 115);
            this.btnBackColor.Name = "btnBackColor";
            this.btnBackColor.Size = new System.Drawing.Size(100, 23);
            this.btnBackColor.TabIndex = 4;
            this.btnBackColor.Text = "Back Color...";
            this.btnBackColor.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // lblCompass
            // 
            this.lblCompass.AutoSize = true;
            this.lblCompass.Location = new System.Drawing.Point(12, 151);
            this.lblCompass.Name = "lblCompass";
            this.lblCompass.TabIndex = 5;
            this.lblCompass.Text = "Position:";
            // 
            // cboCompass
            // 
            this.cboCompass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCompass.Location = new System.Drawing.Point(80, 148);
            this.cboCompass.Name = "cboCompass";
            this.cboCompass.Size = new System.Drawing.Size(120, 21);
            this.cboCompass.TabIndex = 6;
            // 
            // chkAutoPlace
            // 
            this.chkAutoPlace.AutoSize = true;
            this.chkAutoPlace.Location = new System.Drawing.Point(212, 150);
            this.chkAutoPlace.Name = "chkAutoPlace";
            this.chkAutoPlace.TabIndex = 7;
            this.chkAutoPlace.Text = "Place automatically";
            this.chkAutoPlace.CheckedChanged += new System.EventHandler(this.chkAutoPlace_CheckedChanged);
            // 
            // lblOffset
            // 
            this.lblOffset.AutoSize = true;
            this.lblOffset.Location = new System.Drawing.Point(12, 181);
            this.lblOffset.Name = "lblOffset";
            this.lblOffset.TabIndex = 8;
            this.lblOffset.Text = "Offset:";
            // 
            // nudOffset
            // 
            this.nudOffset.Location = new System.Drawing.Point(80, 178);
            this.nudOffset.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
            this.nudOffset.Name = "nudOffset";
            this.nudOffset.Size = new System.Drawing.Size(60, 20);
            this.nudOffset.TabIndex = 9;
            // 
            // lblRounding
            // 
            this.lblRounding.AutoSize = true;
            this.lblRounding.Location = new System.Drawing.Point(160, 181);
            this.lblRounding.Name = "lblRounding";
            this.lblRounding.TabIndex = 10;
            this.lblRounding.Text = "Rounding:";
            // 
            // nudRounding
            // 
            this.nudRounding.Location = new System.Drawing.Point(230, 178);
            this.nudRounding.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.nudRounding.Name = "nudRounding";
            this.nudRounding.Size = new System.Drawing.Size(60, 20);
            this.nudRounding.TabIndex = 11;
            // 
            // chkVoltageNote
            // 
            this.chkVoltageNote.AutoSize = true;
            this.chkVoltageNote.Location = new System.Drawing.Point(12, 208);
            this.chkVoltageNote.Name = "chkVoltageNote";
            this.chkVoltageNote.TabIndex = 12;
            this.chkVoltageNote.Text = "Voltage note";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(176, 236);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 13;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(257, 236);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 14;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmNoteProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(344, 271);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.txtText);
            this.Controls.Add(this.btnFont);
            this.Controls.Add(this.btnForeColor);
            this.Controls.Add(this.btnBackColor);
            this.Controls.Add(this.lblCompass);
            this.Controls.Add(this.cboCompass);
            this.Controls.Add(this.chkAutoPlace);
            this.Controls.Add(this.lblOffset);
            this.Controls.Add(this.nudOffset);
            this.Controls.Add(this.lblRounding);
            this.Controls.Add(this.nudRounding);
            this.Controls.Add(this.chkVoltageNote);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmNoteProperties";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Note Properties";
            ((System.ComponentModel.ISupportInitialize)(this.nudOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRounding)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
