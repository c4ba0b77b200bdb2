/*
 * Lets the user tick test files in one folder and prints a label for every test they contain.
 * ShowDialog stores the folder and printer and fills the list with the current file pre-ticked.
 * Browse replaces the folder and refills the list with nothing ticked. Print parses each ticked
 * file and turns every test under /CBATest/Tests into four text lines in m_Labels. It then starts
 * a PrintDocument, and its PrintPage handler draws up to 30 labels per page, with m_NextLabel
 * carrying the position from one page to the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace IXMENEX
{
    /// <summary>
    /// Prints one label per test of the chosen test files, 3 x 10 labels of 2.625 x 1 inch to a page.
    /// _InitialDirectory is the folder the dialog ends in.
    /// </summary>
    public class frmPrintLabels : MyMasterForm
    {
        public string _InitialDirectory;
        /// <summary>
        /// Printer name from ShowDialog, copied into PrinterSettings when printing starts.
        /// </summary>
        private string m_Printer;
        /// <summary>
        /// Each entry holds four lines: test name (drawn bold), file name, start date with test
        /// type, and the capacity text; the list is rebuilt on every Print click.
        /// </summary>
        private List<string[]> m_Labels;
        /// <summary>
        /// Index of the next label to draw, kept across PrintPage calls so each page resumes where
        /// the previous one stopped.
        /// </summary>
        private int m_NextLabel;
        private Label lblFolder;
        private TextBox txtFolder;
        private Button btnBrowse;
        private CheckedListBox lstFiles;
        private Label lblPrinter;
        private Button btnPrint;
        private Button btnClose;

        public frmPrintLabels()
        {
            InitializeComponent();
        }

        public DialogResult ShowDialog(Form parent, string initialDirectory, string printerName, string currentFile)
        {
            this._InitialDirectory = initialDirectory;
            this.m_Printer = printerName;
            this.lblPrinter.Text = "Printer: " + printerName;
            this.PopulateFiles(currentFile);
            return base.ShowDialog(parent);
        }

        private void PopulateFiles(string checkedFile)
        {
            this.txtFolder.Text = this._InitialDirectory;
            this.lstFiles.Items.Clear();
            // A missing or empty folder leaves the list empty instead of letting GetFiles throw.
            if (string.IsNullOrEmpty(this._InitialDirectory) || !Directory.Exists(this._InitialDirectory))
                return;
            string[] files = Directory.GetFiles(this._InitialDirectory, "*." + Branding.Instance.GetTestFileExt);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            // A file is pre-ticked when its full path equals checkedFile, ignoring case; a null
            // checkedFile matches nothing.
            foreach (string file in files)
                this.lstFiles.Items.Add(Path.GetFileName(file), string.Equals(file, checkedFile, StringComparison.OrdinalIgnoreCase));
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.SelectedPath = this._InitialDirectory;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this._InitialDirectory = dlg.SelectedPath;
                    this.PopulateFiles(null);
                }
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            this.m_Labels = new List<string[]>();
            foreach (string name in this.lstFiles.CheckedItems)
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, Load fetches no external DTDs or entities named in the file.
                doc.XmlResolver = null;
                try
                {
                    doc.Load(Path.Combine(this._InitialDirectory, name));
                }
                catch (XmlException)
                {
                    // Files that are not well-formed XML are skipped; other exceptions, such as
                    // I/O errors, are not caught here.
                    continue;
                }
                XmlNode node = doc.DocumentElement == null ? null : doc.DocumentElement.SelectSingleNode("/CBATest/Tests");
                if (node == null)
                    continue;
                Tests tests = new Tests();
                tests.FromXml(node);
                foreach (TestInfo test in tests)
                {
                    this.m_Labels.Add(new string[] {
                        test.Name,
                        name,
                        test.DateStarted.ToString("d") + "  " + test.TypeData.Type,
                        "Capacity: " + test.TestedCapacity.ToString("0.000") + " Ah (rated " + test.BatteryCapacity.ToString("0.###") + " Ah)" });
                }
            }
            // The count is zero both when nothing is ticked and when the ticked files held no
            // tests.
            if (this.m_Labels.Count == 0)
            {
                Program.WarnUser(this, "Check the test files to print labels for.");
                return;
            }
            // Reset so the first page starts with the first label.
            this.m_NextLabel = 0;
            using (PrintDocument pd = new PrintDocument())
            {
                pd.PrinterSettings.PrinterName = this.m_Printer;
                pd.DocumentName = "Test labels";
                pd.PrintPage += new PrintPageEventHandler(this.pd_PrintPage);
                pd.Print();
            }
        }

        private void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            using (Font bold = new Font("Arial", 9, FontStyle.Bold))
            using (Font normal = new Font("Arial", 8))
            using (StringFormat noClip = new StringFormat(StringFormatFlags.NoClip))
            {
                // At most 30 labels a page (3 columns by 10 rows); the loop ends early when the
                // labels run out.
                for (int i = 0; i < 30 && this.m_NextLabel < this.m_Labels.Count; i++, this.m_NextLabel++)
                {
                    string[] lines = this.m_Labels[this.m_NextLabel];
                    // Units are hundredths of an inch, the default page unit: columns are 275
                    // apart, rows 100, from an 18.75/50 margin, and each cell is inset 8, leaving
                    // 246 x 84. Example: i = 4 is column 1, row 1, so the cell starts at x = 18.75
                    // + 275 + 8 = 301.75 and y = 50 + 100 + 8 = 158.
                    RectangleF cell = new RectangleF(18.75f + (i % 3) * 275f + 8f, 50f + (i / 3) * 100f + 8f, 246f, 84f);
                    float y = cell.Y;
                    for (int l = 0; l < lines.Length; l++)
                    {
                        Font f = l == 0 ? bold : normal;
                        // Without NoClip, Mono's printer graphics drop text laid out in a rectangle.
                        e.Graphics.DrawString(lines[l] ?? "", f, Brushes.Black, new RectangleF(cell.X, y, cell.Width, f.GetHeight(e.Graphics)), noClip);
                        // Each line moves down by its own font height plus 2, so the bold first
                        // line takes a little more room.
                        y += f.GetHeight(e.Graphics) + 2;
                    }
                }
            }
            // Asking for another page makes the print system call this handler again, continuing
            // from m_NextLabel.
            e.HasMorePages = this.m_NextLabel < this.m_Labels.Count;
        }

        private void InitializeComponent()
        {
            this.lblFolder = new System.Windows.Forms.Label();
            this.txtFolder = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lstFiles = new System.Windows.Forms.CheckedListBox();
            this.lblPrinter = new System.Windows.Forms.Label();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblFolder
            // 
            this.lblFolder.AutoSize = true;
            this.lblFolder.Location = new System.Drawing.Point(12, 15);
            this.lblFolder.Name = "lblFolder";
            this.lblFolder.TabIndex = 0;
            this.lblFolder.Text = "Folder:";
            // 
            // txtFolder
            // 
            this.txtFolder.Location = new System.Drawing.Point(60, 12);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.ReadOnly = true;
            this.txtFolder.Size = new System.Drawing.Size(250, 20);
            this.txtFolder.TabIndex = 1;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(316, 10);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // lstFiles
            // 
            this.lstFiles.CheckOnClick = true;
            this.lstFiles.Location = new System.Drawing.Point(12, 40);
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.Size = new System.Drawing.Size(379, 184);
            this.lstFiles.TabIndex = 3;
            // 
            // lblPrinter
            // 
            this.lblPrinter.Location = new System.Drawing.Point(12, 232);
            this.lblPrinter.Name = "lblPrinter";
            this.lblPrinter.Size = new System.Drawing.Size(379, 18);
            this.lblPrinter.TabIndex = 4;
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new System.Drawing.Point(235, 256);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(75, 23);
            this.btnPrint.TabIndex = 5;
            this.btnPrint.Text = "Print";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(316, 256);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // frmPrintLabels
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(403, 291);
            this.Controls.Add(this.lblFolder);
            this.Controls.Add(this.txtFolder);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.lstFiles);
            this.Controls.Add(this.lblPrinter);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPrintLabels";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Print Labels";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
