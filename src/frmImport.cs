/*
 * Imports a comma-separated file of timed voltage and current rows and condenses it into durations
 * and draws for a multiple-discharge test. On the first page the user picks a file, a setpoint
 * interval, a sampling mode and amps or watts. Import moves to the second page, and showing that
 * page runs the parse synchronously. Each data row becomes a SetpointImport, and consecutive rows
 * are grouped into intervals at least setpointRate long. Each interval goes into a SetpointExport,
 * which merges neighbours of equal draw. importFinished hands both arrays to an owning frmNewTest
 * and closes, or returns to the first page when nothing was produced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using System.Globalization;

namespace IXMENEX
{
    public class frmImport : Form
    {
        public delegate void progressDelegate();
        /// <summary>
        /// Positions in the two-array result handed to importFinished: durations at 0, draws at 1.
        /// </summary>
        public const int TIME_ARRAY_INDEX = 0;
        public const int DRAW_ARRAY_INDEX = 1;
        /// <summary>
        /// Column positions in each data row of the file; column 0 is never read.
        /// </summary>
        public const int PWRCHECK_STEP_INDEX = 0;
        public const int PWRCHECK_TIME_INDEX = 1;
        public const int PWRCHECK_VOLTAGE_INDEX = 2;
        public const int PWRCHECK_CURRENT_INDEX = 3;

        public const int MAX_PROGRESSS = 100;
        /// <summary>
        /// Unit label sent with the result. The Current and Power CheckedChanged handlers keep it
        /// in step, and it starts as Amps because rbCurrent is checked at design time.
        /// </summary>
        private string units = "Amps";
        /// <summary>
        /// Minimum interval length, compared against row times in seconds; showSelectedTab
        /// refreshes it from cboSetpoint just before each parse.
        /// </summary>
        private double setpointRate;

        private enum IMPORT_SAMPLE_TYPE
        {
            SKIP,
            AVERAGE,
            WEIGHTED_AVERAGE
        }

        /// <summary>
        /// Read from the radio buttons on every access, so the parse loop checks the selection on
        /// each row. When neither Weighted Average nor Skip is checked, the mode is AVERAGE.
        /// </summary>
        private IMPORT_SAMPLE_TYPE sampleType
        {
            get
            {
                IMPORT_SAMPLE_TYPE type;
                if (rbWAverage.Checked)
                {
                    type = IMPORT_SAMPLE_TYPE.WEIGHTED_AVERAGE;
                }
                else if (rbSkip.Checked)
                {
                    type = IMPORT_SAMPLE_TYPE.SKIP;
                }
                else
                {
                    type = IMPORT_SAMPLE_TYPE.AVERAGE;
                }

                return type;
            }
        }

        /// <summary>
        /// Holds the output as two parallel lists in which seconds[i] is the duration of draws[i];
        /// every call to Add keeps their lengths equal.
        /// </summary>
        private class SetpointExport
        {
            private List<double> seconds;
            private List<double> draws;

            public SetpointExport()
            {
                seconds = new List<double>();
                draws = new List<double>();
            }

            //Condense the new entries together if possible such that if the draw is the same it will merge
            //two entries together.
            public void Add(double seconds, double draw)
            {
                // Uses exact double equality: adding (5, 2.0) then (3, 2.0) leaves one entry of 8
                // s at 2.0, while 2.0 followed by 2.0000001 stays as two entries.
                if (draws.Count > 0 && draw == draws[draws.Count - 1])
                {
                    this.seconds[this.seconds.Count - 1] += seconds;
                    return;
                }

                this.seconds.Add(seconds);
                this.draws.Add(draw);
            }

            public double[] GetSeconds()
            {
                return seconds.ToArray();
            }

            public double[] GetDraws()
            {
                return draws.ToArray();
            }
        }

        /// <summary>
        /// One parsed data row with the fields step, time as a TimeSpan string, voltage and
        /// current. valid stays false for a short or empty row and is set back to false when a
        /// field fails to parse.
        /// </summary>
        private class SetpointImport
        {
            public bool valid;
            public double seconds;
            public double draw;
            public static int line;

            public SetpointImport(string[] fields, bool importCurrent, Control control)
            {
                init(fields, importCurrent, control);
            }

            public SetpointImport(string[] fields, bool importCurrent)
            {
                init(fields, importCurrent);
            }

            /// <summary>
            /// control is used only to raise messages through Invoke; without it, parsing is
            /// silent.
            /// </summary>
            private void init(string[] fields, bool importCurrent, Control control = null)
            {
                string displayMsg = "";
                double current;
                double voltage = 0.0;
                line++;

                int numFields = 0;
                int expectedFields = 4;
                if (fields != null)
                {
                    numFields = fields.Length;
                }

                // At the end of the data TextFieldParser.ReadFields returns null, giving numFields
                // 0. That case returns with no message and valid false, which is how the import
                // loop finds the end of the file.
                if (numFields < expectedFields)
                {
                    if (numFields != 0 && control != null)
                    {
                        control.Invoke(new MethodInvoker(() =>
                        {
                            MessageBox.Show("Line " + line.ToString() + " is too short and is missing fields! Line contained "
                                + numFields.ToString() + " fields, expected " + expectedFields.ToString() + ": num (ignored), time (HH:MM:SS), voltage (V), current (A)",
                                "Error parsing input file");
                        }));
                    }
                    return;
                }
                valid = true;
                try
                {
                    // Fields are visited in index order, so voltage (index 2) is already set when
                    // current (index 3) is handled; extra columns are ignored.
                    for (int i = 0; i < fields.Length; i++)
                    {
                        string field = fields[i];
                        switch (i)
                        {
                            case PWRCHECK_TIME_INDEX:
                                TimeSpan time = TimeSpan.Parse(field);
                                // Rounded the same way as the interval boundaries computed in the
                                // Skip loop, so those comparisons line up.
                                this.seconds = resolutionRoundSeconds(time.TotalSeconds);
                                break;

                            case PWRCHECK_VOLTAGE_INDEX:
                                voltage = double.Parse(field, CultureInfo.InvariantCulture);
                                break;

                            case PWRCHECK_CURRENT_INDEX:
                                current = double.Parse(field, CultureInfo.InvariantCulture);
                                if (importCurrent)
                                {
                                    this.draw = current; //already in Amps
                                }
                                else
                                {
                                    // For example, 2 A at 12 V gives a draw of 24 W.
                                    this.draw = current * voltage; //multiply Amps by volts to get power
                                }
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Only reached with at least four fields, so all three indexed reads are in
                    // range.
                    displayMsg = "Error parsing line " + SetpointImport.line.ToString() + ", '" + fields[PWRCHECK_TIME_INDEX] + "' '" + fields[PWRCHECK_VOLTAGE_INDEX] + "' '" + fields[PWRCHECK_CURRENT_INDEX] + "'";
                    valid = false;
                }

                if (displayMsg.Length > 0 && control != null)
                {
                    control.Invoke(new MethodInvoker(() =>
                    {
                        MessageBox.Show(displayMsg, "Error parsing input file");
                    }));
                }
            }
        }

        public frmImport()
        {
            InitializeComponent();
            initForm();
        }

        private void initForm()
        {
            tcPages.SelectedIndex = 0;
            showSelectedTab();
        }

        /// <summary>
        /// Power units are enabled only for an EngineMPUSB. The 0.1 s, 1 s and 2 s choices are
        /// added when the engine's minimum multiple-discharge time is at most 1. A null engine
        /// leaves Power disabled and the 5, 10 and 20 s list.
        /// </summary>
        internal void setEngine(CBAEngine engine)
        {
            rbPower.Enabled = engine != null && engine is EngineMPUSB;
            List<string> times = new List<string>() { "5s", "10s", "20s" };
            if (engine != null && engine.getMinTime(TestType.MultipleDischarge, false) <= 1)
            {
                times = new List<string>() { "0.1s", "1s", "2s", "5s", "10s", "20s" };
            }
            cboSetpoint.DataSource = times;
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            // Moving to the progress page makes showSelectedTab start the parse.
            tcPages.SelectedIndex++;
            showSelectedTab();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The dialog result is not checked; tbFilename receives whatever FileName holds once
            // the dialog closes.
            ofdBrowse.ShowDialog();
            tbFilename.Text = ofdBrowse.FileName;
        }

        private void rbCurrent_CheckedChanged(object sender, EventArgs e)
        {
            if (rbCurrent.Checked)
            {
                units = "Amps";
            }
        }

        private void rbPower_CheckedChanged(object sender, EventArgs e)
        {
            if (rbPower.Checked)
            {
                units = "Watts";
            }
        }

        /// <summary>
        /// Runs on the calling thread and reaches importFinished through the finally block on every
        /// path.
        /// </summary>
        private void parsePWRCheckFileStream()
        {
            double[][] result = null;
            TextFieldParser parser = null;
            // partialDraw and count are running sums for the interval that starts at current; they
            // reset each time an interval is emitted.
            double partialDraw = 0;
            int count = 0;
            SetpointExport values = new SetpointExport();

            try
            {
                long byteCount = 0;
                parser = getFileParserForSelectedFile(out byteCount);

                if (parser != null)
                {
                    parser.ReadFields(); //skip header row

                    SetpointImport.line = 1;
                    SetpointImport current = new SetpointImport(parser.ReadFields(), rbCurrent.Checked, this);
                    SetpointImport next = null;
                    SetpointImport prev = current;
                    int numParsed = 0;
                    // Ends at the first row that is not valid: the end of the file, a short row or
                    // a row that fails to parse. No rows after it are read.
                    while (true)
                    {
                        string[] fields = parser.ReadFields();
                        next = new SetpointImport(fields, rbCurrent.Checked, this);
                        if (!next.valid)
                        {
                            break;
                        }
                        // Skip keeps only the draw of the row that opens each interval and drops
                        // the rows inside it. With rate 5 and one row per second, the rows at 0
                        // and 5 give an entry of 5 s at the draw of row 0.
                        if (sampleType == IMPORT_SAMPLE_TYPE.SKIP)
                        {
                            // The boundary is rounded too. With rate 0.1 and current at 0.2, the
                            // sum 0.30000000000000004 becomes 0.3, so a row at 0.3 closes the
                            // interval.
                            if (next.seconds >= resolutionRoundSeconds(current.seconds + setpointRate))
                            {
                                values.Add(next.seconds - current.seconds, current.draw);
                                current = next;
                            }
                        }
                        else if (sampleType == IMPORT_SAMPLE_TYPE.AVERAGE)
                        {
                            // Each step adds the draw of the row before next, so an interval
                            // averages its rows from current up to, but not including, the row
                            // that closes it. Rows at 0 s (1 A), 1 s (3 A) and 2 s (5 A) with rate
                            // 2 give (1 + 3) / 2 = 2 A over 2 s.
                            partialDraw += prev.draw;
                            count++;
                            if (next.seconds >= current.seconds + setpointRate)
                            {
                                double sampleTime = next.seconds - current.seconds;
                                values.Add(sampleTime, partialDraw / count);
                                current = next;
                                partialDraw = 0;
                                count = 0;
                            }
                        }
                        else if (sampleType == IMPORT_SAMPLE_TYPE.WEIGHTED_AVERAGE)
                        {
                            // Each row's draw is weighted by the time until the following row.
                            // Rows at 0 s (1 A), 0.5 s (3 A) and 2 s (5 A) with rate 2 give (1 ×
                            // 0.5 + 3 × 1.5) / 2 = 2.5 A over 2 s.
                            partialDraw += prev.draw * (next.seconds - prev.seconds);
                            if (next.seconds >= current.seconds + setpointRate)
                            {
                                double sampleTime = next.seconds - current.seconds;
                                values.Add(sampleTime, partialDraw / sampleTime);
                                current = next;
                                partialDraw = 0;
                            }
                        }

                        // prev trails next by one row for the two averaging modes; Skip uses only
                        // current.
                        prev = next;
                        numParsed++;
                    }
                    // Rows after the last interval that reached setpointRate stay in partialDraw
                    // and produce no entry.
                    result = new double[][] { values.GetSeconds(), values.GetDraws() };
                }
            }
            catch (Exception e) when (e is FormatException || e is MalformedLineException)
            {
                // Invoke runs the warning on the thread that owns the form.
                this.Invoke(new MethodInvoker(() =>
                {
                    Program.WarnUser(this, "There was a problem reading the contents of the file, it may be corrupt.");
                }));
            }
            finally
            {
                // result is still null here when the file did not open or after a
                // FormatException or MalformedLineException; importFinished then returns to the first page.
                if (parser != null)
                {
                    parser.Close();
                }
                importFinished(result);
            }
        }

        private void updateProgress(object sender, ProgressChangedEventArgs e)
        {
            // ProgressPercentage must lie within the bar's Minimum and Maximum (0 to 100 by
            // default), or setting Value throws.
            pbImport.Value = e.ProgressPercentage;
        }

        private void importFinished(double[][] result)
        {
            // The result is passed on only when a frmNewTest owns this form; with any other owner,
            // a non-null result just closes the form.
            frmNewTest newTestForm = Owner as frmNewTest;
            if (result != null)
            {
                if (newTestForm != null)
                {
                    newTestForm.populateMultipleDischargeFromImport(result[0], result[1], units, false);
                }
                Close();
            }
            // Reached on success and failure alike. With index 0, showSelectedTab restores the
            // options page without starting another parse.
            tcPages.SelectedIndex = 0;
            showSelectedTab();
            pbImport.Value = 0;
        }

        /// <summary>
        /// Rounds to seven decimal places, which is 100 ns or one TimeSpan tick; 1.23456789 becomes
        /// 1.2345679.
        /// </summary>
        public static double resolutionRoundSeconds(double seconds)
        {
            seconds = (Math.Round(seconds * (double)1e7)) / (double)1e7;

            return seconds;
        }

        /// <summary>
        /// Opens the path in tbFilename read-only as a comma-delimited TextFieldParser and reports
        /// the file length through byteCount. After warning the user, it returns null when the path
        /// is empty, missing or cannot be opened.
        /// </summary>
        private TextFieldParser getFileParserForSelectedFile(out long byteCount)
        {
            byteCount = 0;
            TextFieldParser parser = null;
            FileStream stream = null;
            try
            {
                // An empty path makes FileStream throw ArgumentException. FileNotFoundException
                // derives from IOException, so it is caught first to keep its own message.
                stream = new FileStream(tbFilename.Text, FileMode.Open, FileAccess.Read);
                byteCount = stream.Length;
                parser = new TextFieldParser(stream);
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(",");
            }
            catch (FileNotFoundException e)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    Program.WarnUser(this, "No file was found at path " + tbFilename.Text + ". Please make sure the file exists before trying again.");
                }));
            }
            catch (IOException e)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    Program.WarnUser(this, "There was a problem opening the file. Please check to make sure it is not already open in another program.");
                }));
            }
            catch (ArgumentException e)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    Program.WarnUser(this, "You must enter a filepath before importing.");
                }));
            }
            finally
            {
                // Closes the stream only when no parser was created; once one exists, the stream
                // stays open for the parser returned to the caller.
                if (parser == null && stream != null)
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }
            return parser;
        }

        /// <summary>
        /// tcPages is hidden from design time on. Each page is shown by first returning both panels
        /// to their own tab pages, then moving the selected tab's first control into pnlView. Any
        /// page index of 1 or more hides the buttons and starts the parse.
        /// </summary>
        private void showSelectedTab()
        {
            btnImport.Enabled = true;
            btnImport.Visible = true;
            btnCancel.Visible = true;
            pnlOptions.Visible = false;
            pnlOptions.Parent = tpMain;
            pnlProgress.Visible = false;
            pnlProgress.Parent = tpProgress;
            // Each tab page must hold its Panel as its first control for this cast to give a
            // usable page.
            Panel page = tcPages.SelectedTab.Controls[0] as Panel;
            page.Visible = true;
            page.Parent = pnlView;

            if (cboSetpoint.SelectedItem != null)
            {
                // With nothing selected, setpointRate keeps its previous value, or 0 on first use;
                // with 0, every row closes its own interval.
                setpointRate = CBAEngine.SampleRateStringToSeconds(cboSetpoint.SelectedItem.ToString());
            }
            if (tcPages.SelectedIndex >= 1)
            {
                btnImport.Visible = false;
                btnCancel.Visible = false;
                parsePWRCheckFileStream();
            }
        }

        /// <summary>
        /// Attached in InitializeComponent; removing this method also means removing the handler
        /// line there.
        /// </summary>
        private void cboSetpoint_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void pbImport_Click(object sender, EventArgs e)
        {

        }

        private void pnlOptions_Paint(object sender, PaintEventArgs e)
        {

        }

        #region Designer generated code
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. tcPages and its tab pages stay invisible and act as a store for
        /// pnlOptions and pnlProgress. pnlView fills the form and holds the buttons plus whichever
        /// panel showSelectedTab moves in. Weighted Average and Current start checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmImport));
            this.tcPages = new System.Windows.Forms.TabControl();
            this.tpMain = new System.Windows.Forms.TabPage();
            this.pnlOptions = new System.Windows.Forms.Panel();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbFilename = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cboSetpoint = new System.Windows.Forms.ComboBox();
            this.gbAverage = new System.Windows.Forms.GroupBox();
            this.rbAverage = new System.Windows.Forms.RadioButton();
            this.rbWAverage = new System.Windows.Forms.RadioButton();
            this.rbSkip = new System.Windows.Forms.RadioButton();
            this.gbDraw = new System.Windows.Forms.GroupBox();
            this.rbPower = new System.Windows.Forms.RadioButton();
            this.rbCurrent = new System.Windows.Forms.RadioButton();
            this.tpProgress = new System.Windows.Forms.TabPage();
            this.pnlProgress = new System.Windows.Forms.Panel();
            this.pbImport = new System.Windows.Forms.ProgressBar();
            this.label3 = new System.Windows.Forms.Label();
            this.btnImport = new System.Windows.Forms.Button();
            this.ofdBrowse = new System.Windows.Forms.OpenFileDialog();
            this.pnlView = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tcPages.SuspendLayout();
            this.tpMain.SuspendLayout();
            this.pnlOptions.SuspendLayout();
            this.gbAverage.SuspendLayout();
            this.gbDraw.SuspendLayout();
            this.tpProgress.SuspendLayout();
            this.pnlProgress.SuspendLayout();
            this.pnlView.SuspendLayout();
            this.SuspendLayout();
            // 
            // tcPages
            // 
            this.tcPages.Controls.Add(this.tpMain);
            this.tcPages.Controls.Add(this.tpProgress);
            this.tcPages.Location = new System.Drawing.Point(0, 2);
            this.tcPages.Name = "tcPages";
            this.tcPages.SelectedIndex = 0;
            this.tcPages.Size = new System.Drawing.Size(394, 179);
            this.tcPages.TabIndex = 0;
            this.tcPages.Visible = false;
            // 
            // tpMain
            // 
            this.tpMain.Controls.Add(this.pnlOptions);
            this.tpMain.Location = new System.Drawing.Point(4, 22);
            this.tpMain.Name = "tpMain";
            this.tpMain.Padding = new System.Windows.Forms.Padding(3);
            this.tpMain.Size = new System.Drawing.Size(386, 153);
            this.tpMain.TabIndex = 1;
            this.tpMain.Text = "Main";
            this.tpMain.UseVisualStyleBackColor = true;
            // 
            // pnlOptions
            // 
            this.pnlOptions.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pnlOptions.Controls.Add(this.btnBrowse);
            this.pnlOptions.Controls.Add(this.label1);
            this.pnlOptions.Controls.Add(this.tbFilename);
            this.pnlOptions.Controls.Add(this.label2);
            this.pnlOptions.Controls.Add(this.cboSetpoint);
            this.pnlOptions.Controls.Add(this.gbAverage);
            this.pnlOptions.Controls.Add(this.gbDraw);
            this.pnlOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlOptions.Location = new System.Drawing.Point(3, 3);
            this.pnlOptions.Name = "pnlOptions";
            this.pnlOptions.Size = new System.Drawing.Size(380, 147);
            this.pnlOptions.TabIndex = 0;
            this.pnlOptions.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlOptions_Paint);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(278, 1);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 10;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Filename: ";
            // 
            // tbFilename
            // 
            this.tbFilename.Location = new System.Drawing.Point(82, 3);
            this.tbFilename.Name = "tbFilename";
            this.tbFilename.Size = new System.Drawing.Size(190, 20);
            this.tbFilename.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Setpoint rate:";
            // 
            // cboSetpoint
            // 
            this.cboSetpoint.FormattingEnabled = true;
            this.cboSetpoint.Location = new System.Drawing.Point(82, 29);
            this.cboSetpoint.Name = "cboSetpoint";
            this.cboSetpoint.Size = new System.Drawing.Size(121, 21);
            this.cboSetpoint.TabIndex = 6;
            this.cboSetpoint.SelectedIndexChanged += new System.EventHandler(this.cboSetpoint_SelectedIndexChanged);
            // 
            // gbAverage
            // 
            this.gbAverage.Controls.Add(this.rbAverage);
            this.gbAverage.Controls.Add(this.rbWAverage);
            this.gbAverage.Controls.Add(this.rbSkip);
            this.gbAverage.Location = new System.Drawing.Point(6, 56);
            this.gbAverage.Name = "gbAverage";
            this.gbAverage.Size = new System.Drawing.Size(374, 44);
            this.gbAverage.TabIndex = 5;
            this.gbAverage.TabStop = false;
            this.gbAverage.Text = "Sampling";
            // 
            // rbAverage
            // 
            this.rbAverage.AutoSize = true;
            this.rbAverage.Location = new System.Drawing.Point(285, 19);
            this.rbAverage.Name = "rbAverage";
            this.rbAverage.Size = new System.Drawing.Size(65, 17);
            this.rbAverage.TabIndex = 2;
            this.rbAverage.Text = "Average";
            this.rbAverage.UseVisualStyleBackColor = true;
            // 
            // rbWAverage
            // 
            this.rbWAverage.AutoSize = true;
            this.rbWAverage.Checked = true;
            this.rbWAverage.Location = new System.Drawing.Point(118, 19);
            this.rbWAverage.Name = "rbWAverage";
            this.rbWAverage.Size = new System.Drawing.Size(114, 17);
            this.rbWAverage.TabIndex = 1;
            this.rbWAverage.TabStop = true;
            this.rbWAverage.Text = "Weighted Average";
            this.rbWAverage.UseVisualStyleBackColor = true;
            // 
            // rbSkip
            // 
            this.rbSkip.AutoSize = true;
            this.rbSkip.Location = new System.Drawing.Point(10, 19);
            this.rbSkip.Name = "rbSkip";
            this.rbSkip.Size = new System.Drawing.Size(46, 17);
            this.rbSkip.TabIndex = 0;
            this.rbSkip.Text = "Skip";
            this.rbSkip.UseVisualStyleBackColor = true;
            // 
            // gbDraw
            // 
            this.gbDraw.Controls.Add(this.rbPower);
            this.gbDraw.Controls.Add(this.rbCurrent);
            this.gbDraw.Location = new System.Drawing.Point(6, 106);
            this.gbDraw.Name = "gbDraw";
            this.gbDraw.Size = new System.Drawing.Size(374, 46);
            this.gbDraw.TabIndex = 4;
            this.gbDraw.TabStop = false;
            this.gbDraw.Text = "Units";
            // 
            // rbPower
            // 
            this.rbPower.AutoSize = true;
            this.rbPower.Location = new System.Drawing.Point(118, 19);
            this.rbPower.Name = "rbPower";
            this.rbPower.Size = new System.Drawing.Size(92, 17);
            this.rbPower.TabIndex = 1;
            this.rbPower.Text = "Power (Watts)";
            this.rbPower.UseVisualStyleBackColor = true;
            this.rbPower.CheckedChanged += new System.EventHandler(this.rbPower_CheckedChanged);
            // 
            // rbCurrent
            // 
            this.rbCurrent.AutoSize = true;
            this.rbCurrent.Checked = true;
            this.rbCurrent.Location = new System.Drawing.Point(10, 19);
            this.rbCurrent.Name = "rbCurrent";
            this.rbCurrent.Size = new System.Drawing.Size(94, 17);
            this.rbCurrent.TabIndex = 0;
            this.rbCurrent.TabStop = true;
            this.rbCurrent.Text = "Current (Amps)";
            this.rbCurrent.UseVisualStyleBackColor = true;
            this.rbCurrent.CheckedChanged += new System.EventHandler(this.rbCurrent_CheckedChanged);
            // 
            // tpProgress
            // 
            this.tpProgress.Controls.Add(this.pnlProgress);
            this.tpProgress.Location = new System.Drawing.Point(4, 22);
            this.tpProgress.Name = "tpProgress";
            this.tpProgress.Size = new System.Drawing.Size(386, 153);
            this.tpProgress.TabIndex = 2;
            this.tpProgress.Text = "Progress";
            this.tpProgress.UseVisualStyleBackColor = true;
            // 
            // pnlProgress
            // 
            this.pnlProgress.Controls.Add(this.pbImport);
            this.pnlProgress.Controls.Add(this.label3);
            this.pnlProgress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlProgress.Location = new System.Drawing.Point(0, 0);
            this.pnlProgress.Name = "pnlProgress";
            this.pnlProgress.Size = new System.Drawing.Size(386, 153);
            this.pnlProgress.TabIndex = 0;
            // 
            // pbImport
            // 
            this.pbImport.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pbImport.Location = new System.Drawing.Point(3, 50);
            this.pbImport.Name = "pbImport";
            this.pbImport.Size = new System.Drawing.Size(380, 23);
            this.pbImport.TabIndex = 3;
            this.pbImport.Click += new System.EventHandler(this.pbImport_Click);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(145, 34);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Importing...";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // btnImport
            // 
            this.btnImport.Location = new System.Drawing.Point(228, 162);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(75, 23);
            this.btnImport.TabIndex = 1;
            this.btnImport.Text = "Import";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // ofdBrowse
            // 
            this.ofdBrowse.Filter = "PWRcheck output|*.csv";
            this.ofdBrowse.Title = "Choose PWRcheck file...";
            // 
            // pnlView
            // 
            this.pnlView.Controls.Add(this.btnCancel);
            this.pnlView.Controls.Add(this.btnImport);
            this.pnlView.Controls.Add(this.tcPages);
            this.pnlView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlView.Location = new System.Drawing.Point(0, 0);
            this.pnlView.Name = "pnlView";
            this.pnlView.Size = new System.Drawing.Size(394, 190);
            this.pnlView.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(309, 162);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmImport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 190);
            this.ControlBox = false;
            this.Controls.Add(this.pnlView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmImport";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Import Multiple Discharge Data";
            this.TopMost = true;
            this.tcPages.ResumeLayout(false);
            this.tpMain.ResumeLayout(false);
            this.pnlOptions.ResumeLayout(false);
            this.pnlOptions.PerformLayout();
            this.gbAverage.ResumeLayout(false);
            this.gbAverage.PerformLayout();
            this.gbDraw.ResumeLayout(false);
            this.gbDraw.PerformLayout();
            this.tpProgress.ResumeLayout(false);
            this.pnlProgress.ResumeLayout(false);
            this.pnlProgress.PerformLayout();
            this.pnlView.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TabControl tcPages;
        private System.Windows.Forms.TabPage tpMain;
        private System.Windows.Forms.TabPage tpProgress;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.OpenFileDialog ofdBrowse;
        private System.Windows.Forms.Panel pnlOptions;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cboSetpoint;
        private System.Windows.Forms.GroupBox gbAverage;
        private System.Windows.Forms.RadioButton rbAverage;
        private System.Windows.Forms.RadioButton rbWAverage;
        private System.Windows.Forms.RadioButton rbSkip;
        private System.Windows.Forms.GroupBox gbDraw;
        private System.Windows.Forms.RadioButton rbPower;
        private System.Windows.Forms.RadioButton rbCurrent;
        private System.Windows.Forms.Panel pnlProgress;
        private System.Windows.Forms.ProgressBar pbImport;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel pnlView;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbFilename;
        private System.Windows.Forms.Button btnCancel;
        #endregion
    }
}
