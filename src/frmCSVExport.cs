/*
 * Lets the user choose which header fields and per-sample data columns to write, then on OK asks
 * for a file and writes the tests to it. The constructor sets the defaults: the temperature column
 * follows the display-unit setting, and the first test decides whether the resistance and
 * pass/fail options are shown. btnOK_Click opens the chosen file and picks the format from the
 * dialog's filter index: comma or tab rows built by ExportTest for every test, or otherwise the
 * last test's own ExportText. ExportTest reads the checkboxes as they stand when OK is pressed, so
 * their state at that moment decides every line written.
 */
using System;
using System.Windows.Forms;
using System.IO;
using IXMENEX.Properties;

namespace IXMENEX
{
    public partial class frmCSVExport : Form
    {
        /// <summary>
        /// The tests to export: all of them for comma or tab output, only the last for any other
        /// filter, and only the first when the constructor decides which options to show.
        /// </summary>
        private Tests testList;
        /// <summary>
        /// Used here only for its Filename, which seeds the save dialog's default name.
        /// </summary>
        private FrmCBAPanel parent;

        internal frmCSVExport(Tests tests, FrmCBAPanel _parent)
        {
            testList = tests;
            parent = _parent;

            // Must run before the lines below, which change checkboxes that InitializeComponent
            // creates and gives their designer defaults.
            this.InitializeComponent();

            pnlMain.Visible = true;

            // TEMP C F
            if (Program.g_AppSettings.DisplayFahrenheit)
            {
                cbDTempF.Checked = true;
                cbDTempF.CheckState = System.Windows.Forms.CheckState.Checked;
                cbDTempC.Checked = false;
                cbDTempC.CheckState = System.Windows.Forms.CheckState.Unchecked;
            }
            else
            {
                cbDTempC.Checked = true;
                cbDTempC.CheckState = System.Windows.Forms.CheckState.Checked;
                cbDTempF.Checked = false;
                cbDTempF.CheckState = System.Windows.Forms.CheckState.Unchecked;
            }

            // Only the first test is inspected. With an empty list, the resistance and pass/fail
            // boxes keep their hidden designer state, and ExportTest skips hidden options.
            if (tests.Count > 0)
            {
                TestInfo ti = tests[0];

                if (ti.TypeData.isInternalResistanceValid())
                {
                    cbHResistance.Visible = true;
                    cbHResistance.Checked = true;
                    cbHResistance.CheckState = System.Windows.Forms.CheckState.Checked;
                }
                else
                {
                    cbHResistance.Visible = false;
                }

                // pass / fail
                if (ti.TypeData is TestInfo.DischargeTestTypeData)
                {
                    bool pf = (ti.TypeData as TestInfo.DischargeTestTypeData).PassFail;

                    cbHPassFail.Visible = true;
                    cbHPassFail.Checked = true;
                    cbHPassFail.CheckState = System.Windows.Forms.CheckState.Checked;
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The filter string comes from resources, and its entry order decides the format
            // chosen by FilterIndex below. The dialog starts in the working directory, with the
            // parent's file name minus its extension.
            SaveFileDialog csvFileDialog = new SaveFileDialog()
                                               {
                                                   Filter = Resources.frmCBAPanel_Export,
                                                   InitialDirectory =
                                                       Path.GetFullPath(Program.g_AppSettings.WorkingDirectory),
                                                   FileName = Path.GetFileNameWithoutExtension(parent.Filename)
                                               };

            DialogResult res = csvFileDialog.ShowDialog(this);
            // Cancel leaves this form open and creates no file.
            if (res == DialogResult.Cancel)
            {
                return;
            }

            StreamWriter s = null;

            try
            {
                // FileMode.Create replaces any existing file. If opening throws, s stays null, the
                // finally block does nothing, and the exception leaves the method before the form
                // closes.
                FileStream fileStream = new FileStream(csvFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None);
                s = new StreamWriter(fileStream);

                // FilterIndex is 1-based. Index 1 gives comma rows, index 2 gives tab rows, and
                // any other index hands only the writer to the last test's ExportText, so none of
                // this form's options reach it.
                switch (csvFileDialog.FilterIndex)
                {
                    case 1: // CSV
                        foreach (TestInfo ti in testList)
                        {
                            ExportTest(s, ",", ti);
                        }

                        break;
                    case 2: // TAB
                        foreach (TestInfo ti in testList)
                        {
                            ExportTest(s, "\t", ti);
                        }

                        break;
                    default:
                        // An empty test list leaves an empty file.
                        if (testList.Count > 0)
                        {
                            testList[testList.Count - 1].ExportText(s);
                        }

                        break;
                }
            }
            finally
            {
                // Runs even when an export throws, so the partly written file is still flushed and
                // closed; the exception then skips setting DialogResult below.
                if (s != null)
                {
                    s.Flush();
                    s.Close();
                    s.Dispose();
                }
            }

            // Reports success to whoever showed this form with ShowDialog.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Writes one test as a block. First come the header groups, each a label row above a value
        /// row and closed by a separator row, then an optional column-header row, one row per
        /// sample, and a final separator. Every field ends in the delimiter, so each row has a
        /// trailing delimiter.
        /// </summary>
        void ExportTest(StreamWriter sw, string delimeter, TestInfo ti)
        {
            // Values are wrapped in double quotes only for comma output. The label rows below have
            // their quotes written into the literal text, so they stay quoted in tab output too.
            string quote = "";
            string poundSign = "";

            if (delimeter.Equals(","))
            {
                quote = "\"";
            }

            // The pound sign prefixes header rows only. The column-header row, the sample rows and
            // the final separator never get it.
            if (cbHPoundSign.Checked)
            {
                poundSign = "#";
            }

            string format = poundSign + "";

            // HEADER
            if (cbHDate.Checked)
            {
                format += "\"Date\"" + delimeter;
            }

            if (cbHTime.Checked)
            {
                format += "\"Time\"" + delimeter;
            }

            if (cbHTotalTime.Checked)
            {
                format += "\"Test Total Time\"" + delimeter;
            }

            // format is "" (pound sign off) or "#" (on) when no field in the group was checked,
            // and then the row is skipped.
            if (format != "" && format != "#")
            {
                sw.WriteLine(format);
            }

            format = poundSign + "";
            if (cbHDate.Checked)
            {
                format += string.Format("{2}{1:MM/dd/yy}{2}{0}",
                                        delimeter, ti.DateStarted, quote);
            }

            if (cbHTime.Checked)
            {
                format += string.Format("{2}{1:HH:mm:ss}{2}{0}",
                                        delimeter, ti.DateStarted, quote);
            }


            // TestTime is taken as whole seconds.
            TimeSpan ts = new TimeSpan(0, 0, ti.TestTime);

            if (cbHTotalTime.Checked)
            {
                // Hours come from Math.Floor(TotalHours), so they keep counting past a day instead
                // of rolling into days. Example: 90061 s gives TotalHours 25.0169, Minutes 1,
                // Seconds 1, written as 25:01:01.
                format += string.Format("{1}(hh:mm:ss): {2:0}:{3:00}:{4:00}{1}{0}",
                    delimeter, quote, Math.Floor(ts.TotalHours), ts.Minutes, ts.Seconds);
            }
            
            if (format != "" && format != "#")
            {
                sw.WriteLine(format);
            }

            format = poundSign + "";
            if (cbHDate.Checked || cbHTime.Checked || cbHTotalTime.Checked)
            {
                // The args fill the pattern with the pound sign and then four delimiters, for
                // example ",,,," in comma output, as a blank separator row. It is written only if
                // any field of the group above was checked.
                sw.WriteLine("{1}{0}{0}{0}{0}", delimeter, poundSign);
            }

            if (cbHRatedCap.Checked)
            {
                format += "\"Rated Capacity\"" + delimeter;
            }

            if (cbHTestedCap.Checked)
            {
                format += "\"Tested Capacity\"" + delimeter;
            }

            // A true PassFail writes FAIL and false writes PASS. The result goes into the label
            // row itself; the value row below adds no matching field.
            if (cbHPassFail.Visible && cbHPassFail.Checked && ti.TypeData is TestInfo.DischargeTestTypeData)
            {
                if ((ti.TypeData as TestInfo.DischargeTestTypeData).PassFail)
                {
                    format += "\"FAIL\"" + delimeter; ;
                }
                else
                {
                    format += "\"PASS\"" + delimeter; ;
                }
            }

            if (format != "" && format != "#")
            {
                sw.WriteLine(format);
            }

            format = poundSign + "";
            if (cbHRatedCap.Checked)
            {
                format += string.Format("{2}{1:0.00} Ah{2}{0}", delimeter, ti.BatteryCapacity, quote);
            }

            if (cbHTestedCap.Checked)
            {
                format += string.Format("{2}{1:0.00} Ah{2}{0}", delimeter, ti.TestedCapacity, quote);
            }

            if (format != "" && format != "#")
            {
                sw.WriteLine(format);
            }

            format = poundSign + "";
            // Unlike the label check above, this tests only visibility and the checkbox, not this
            // test's type data.
            if (cbHRatedCap.Checked || cbHTestedCap.Checked || (cbHPassFail.Visible && cbHPassFail.Checked))
            {
                sw.WriteLine("{1}{0}{0}{0}{0}", delimeter, poundSign);
            }

            if (cbHBatCells.Checked)
            {
                format += "\"Cells\"" + delimeter;
            }

            if (cbHBatType.Checked)
            {
                format += "\"Battery Type\"" + delimeter;
            }

            if (cbHBatWeight.Checked)
            {
                format += "\"Battery Weight\"" + delimeter;
            }
            if (format != "" && format != "#")
            {
                sw.WriteLine(format);
            }

            format = poundSign + "";
            // Used only to call GetTypeName on each test's own BatteryType.
            Battery b = new Battery(BatteryType.LeadAcid);

            if (cbHBatCells.Checked)
            {
                format += string.Format("{2}{1:0}{2}{0}", delimeter, ti.BatteryCells, quote);
            }

            if (cbHBatType.Checked)
            {
                format += string.Format("{2}{1}{2}{0}", delimeter, b.GetTypeName(ti.BatteryType), quote);
            }

            if (cbHBatWeight.Checked)
            {
                // Weight gets three decimals, with the unit text from the settings appended
                // straight after the number inside the quotes.
                format += string.Format("{2}{1:0.000}{3}{2}{0}",
                    delimeter, ti.BatteryWeight, quote, Program.g_AppSettings.WeightUnits);
            }

            if (format != "" && format != "#")
            {
                sw.WriteLine(format);
            }

            format = poundSign + "";
            if (cbhBatAge.Checked)
            {
                format += "\"Battery Age\"" + delimeter;
            }

            if (cbHBatManu.Checked)
            {
                format += "\"Battery Manufacturer\"" + delimeter;
            }
            
            if (cbHBatNotes.Checked)
            {
                format += "\"Battery Notes\"" + delimeter;
            }

            if (format != "" && format != "#")
            {
                sw.WriteLine(format);
            }

            format = poundSign + "";
            if (cbhBatAge.Checked)
            {
                // Age gets three decimals and a " mo" suffix. Manufacturer and notes below are
                // written as they are, between the quotes.
                format += string.Format("{2}{1:0.000} mo{2}{0}", delimeter, ti.BatteryAge, quote);
            }

            if (cbHBatManu.Checked)
            {
                format += string.Format("{2}{1}{2}{0}", delimeter, ti.BatteryManufacturer, quote);
            }


            if (cbHBatNotes.Checked)
            {
                format += string.Format("{2}{1}{2}{0}", delimeter, ti.BatteryNotes, quote);
            }

            if (format != "" && format != "#")
            {
                sw.WriteLine(format);
            }

            format = poundSign + "";
            if (cbHBatCells.Checked || cbHBatType.Checked || cbHBatWeight.Checked || cbhBatAge.Checked || cbHBatManu.Checked || cbHBatNotes.Checked)
            {
                sw.WriteLine("{1}{0}{0}{0}{0}", delimeter, poundSign);
            }

            // Visibility was set from the first test, so every test in the export gets this block
            // once it is visible. The label row here is written without quotes.
            if (cbHResistance.Visible && cbHResistance.Checked)
            {
                sw.WriteLine("{1}Internal Resistance{0}{0}{0}{0}", delimeter, poundSign);
                sw.WriteLine("{3}{2}{1}{2}{0}{0}{0}{0}", delimeter, ti.InternalResistance().ToString("0.00"), quote, poundSign);
                sw.WriteLine("{1}{0}{0}{0}{0}", delimeter, poundSign);
            }

            if (cbHSampleRate.Checked)
            {
                sw.WriteLine("{1}\"Sample Rate\"{0}{0}{0}{0}", delimeter, poundSign);
                sw.WriteLine("{3}{2}{1:0.000}{2}{0}{0}{0}{0}", delimeter, ti.SampleRate, quote, poundSign);
                sw.WriteLine("{1}{0}{0}{0}{0}", delimeter, poundSign);
            }

            // The legend is written before the summary rows, and both take the same delimiter,
            // quote and pound sign so they match the rows around them.
            if (cbHTestSummary.Checked)
            {
                ti.ExportTestSpecificSummaryLegend(sw, delimeter, quote, poundSign);
                ti.ExportTestSpecificSummary(sw, delimeter, quote, poundSign);
                sw.WriteLine("{1}{0}{0}{0}{0}", delimeter, poundSign);
            }

            if (cbDIncludeHeaders.Checked)
            {
                // The column-header row always starts with a Test column, matching the test name
                // that opens each sample row.
                format = string.Format("\"Test\"{0}", delimeter);

                if (cbDTime.Checked)
                {
                    format += string.Format("\"Time (s)\"{0}", delimeter);
                }

                if (cbDVoltage.Checked)
                {
                    format += string.Format("\"Voltage (V)\"{0}", delimeter);
                }

                if (cbDCurrent.Checked)
                {
                    format += string.Format("\"Current (A)\"{0}", delimeter);
                }

                if (cbDTempF.Checked)
                {
                    format += string.Format("\"Temperature (F)\"{0}", delimeter);
                }
                if (cbDTempC.Checked)
                {
                    format += string.Format("\"Temperature (C)\"{0}", delimeter);
                }

                if (cbDWatts.Checked)
                {
                    format += string.Format("\"Watts (W)\"{0}", delimeter);
                }

                if (cbDAmpHours.Checked)
                {
                    format += string.Format("\"Amp Hours (Ah)\"{0}", delimeter);
                }

                if (cbDWattHours.Checked)
                {
                    format += string.Format("\"Watt Hours (Wh)\"{0}", delimeter);
                }

                sw.WriteLine(format);

                format = "";
            }

            // Running totals start at zero for every test. Each sample adds its own current (and
            // current times voltage) times the seconds since the previous sample, divided by 3600
            // to give hours; the first interval is measured from time 0. Example: a first sample
            // at 10 s with 2 A and 12 V adds 2*10/3600 = 0.00556 Ah and 24*10/3600 = 0.0667 Wh,
            // written as 0.006 and 0.067.
            double sumAmpHour = 0.0, sumWattHour = 0.0, lastTime = 0.0;
            foreach (TestInfo.CBASample sample in ti.Samples)
            {
                sumAmpHour += sample.Current * ((sample.Time - lastTime) / 60.0 / 60.0);
                sumWattHour += (sample.Current * sample.Voltage) * ((sample.Time - lastTime) / 60.0 / 60.0);
                lastTime = sample.Time;

                // The test name is always in literal quotes, whatever the delimiter.
                format = string.Format("\"{1}\"{0}", delimeter, ti.Name);

                if (cbDTime.Checked)
                {
                    format += string.Format("{1}{2:0.000}{1}{0}", delimeter, quote, sample.Time);
                }

                if (cbDVoltage.Checked)
                {
                    format += string.Format("{1}{2:0.000}{1}{0}", delimeter, quote, sample.Voltage);
                }

                if (cbDCurrent.Checked)
                {
                    format += string.Format("{1}{2:0.000}{1}{0}", delimeter, quote, sample.Current);
                }

                // The stored temperature goes out as is under the F column and through
                // Program.FtoC under the C column.
                if (cbDTempF.Checked)
                {
                    format += string.Format("{1}{2:0.00}{1}{0}",
                        delimeter,
                        quote,
                        sample.Temperature);
                }
                if (cbDTempC.Checked)
                {
                    format += string.Format("{1}{2:0.00}{1}{0}",
                        delimeter,
                        quote,
                        Program.FtoC(sample.Temperature));
                }

                if (cbDWatts.Checked)
                {
                    format += string.Format("{1}{2:0.000}{1}{0}", delimeter, quote, (sample.Current * sample.Voltage));
                }

                if (cbDAmpHours.Checked)
                {
                    format += string.Format("{1}{2:0.000}{1}{0}", delimeter, quote, sumAmpHour);
                }

                if (cbDWattHours.Checked)
                {
                    format += string.Format("{1}{2:0.000}{1}{0}", delimeter, quote, sumWattHour);
                }

                sw.WriteLine(format);
            }

            // Closes the test's block with four delimiters and no pound sign.
            sw.WriteLine("{0}{0}{0}{0}", delimeter);
        }

        private void groupBox2_Enter(object sender, EventArgs e)
        {

        }

        private void tabPage1_Click(object sender, EventArgs e)
        {

        }

        private void cbHResistance_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Checks every header option, the pound sign and the hidden ones included. Hidden
        /// resistance and pass/fail still stay out of the file, because ExportTest also requires
        /// them to be visible. The data-column boxes are not touched.
        /// </summary>
        private void btnHeaderAll_Click(object sender, EventArgs e)
        {
            cbHBatCells.Checked = true;
            cbHBatManu.Checked = true;
            cbhBatAge.Checked = true;
            cbHBatNotes.Checked = true;
            cbHBatType.Checked = true;
            cbHBatWeight.Checked = true;
            cbHDate.Checked = true;
            cbHPassFail.Checked = true;
            cbHPoundSign.Checked = true;
            cbHRatedCap.Checked = true;
            cbHResistance.Checked = true;
            cbHSampleRate.Checked = true;
            cbHTestedCap.Checked = true;
            cbHTestSummary.Checked = true;
            cbHTime.Checked = true;
            cbHTotalTime.Checked = true;
        }

        /// <summary>
        /// Clears the same set of header options that All checks, and leaves the data-column boxes
        /// unchanged.
        /// </summary>
        private void btnHeaderNone_Click(object sender, EventArgs e)
        {
            cbHBatCells.Checked = false;
            cbHBatManu.Checked = false;
            cbhBatAge.Checked = false;
            cbHBatNotes.Checked = false;
            cbHBatType.Checked = false;
            cbHBatWeight.Checked = false;
            cbHDate.Checked = false;
            cbHPassFail.Checked = false;
            cbHPoundSign.Checked = false;
            cbHRatedCap.Checked = false;
            cbHResistance.Checked = false;
            cbHSampleRate.Checked = false;
            cbHTestedCap.Checked = false;
            cbHTestSummary.Checked = false;
            cbHTime.Checked = false;
            cbHTotalTime.Checked = false;
        }

    }
}
