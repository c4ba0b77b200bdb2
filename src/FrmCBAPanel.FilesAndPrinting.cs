/*
 * Saves and loads CBA test documents for the panel, and edits and prints the selected test.
 * Loading goes through FromFile or OverlayFiles. Both read the first twelve bytes with
 * GetFileType, then hand the stream to ParseV1 or to ParseXml, whose XML reading lives in the
 * static ParseTestsAndChartPropertiesFromXml. Parsed tests are appended to the shared _tests list
 * and may replace _chartProperties and _testType. StoreTestsToFile writes the XML layout that the
 * parser reads back, the combine, smoothen, extract and truncate commands act on _selectedTest and
 * set _bModified, and the attach/detach pairs hook print handlers onto a PrintDocument.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using C1.Win.C1Chart;
using C1.Win.C1Command;
using System.ComponentModel;
using IXMENEX.Charting;

#region	Definitions

using HighPrecisionDateTime = System.Double;
using C1.Win.C1Input;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using System.Reflection;
using IXMENEX;

#endregion

namespace IXMENEX
{
    internal partial class FrmCBAPanel : C1DockingTabPage
    {
        /// <summary>
        /// Format reported by GetFileType: Version1 is the binary layout read through V1Doc,
        /// Version2 the XML layout written by StoreTestsToFile and read by ParseXml.
        /// </summary>
        private enum FileType
        {
            /// <summary>
            /// Version 2.0
            /// </summary>
            Version2,
            /// <summary>
            /// Version 1.x
            /// </summary>
            Version1,
        }

        /// <summary>
        /// Writes an XML document whose root StrCBATest holds Version, Type, ChartProperties and
        /// Tests in that order, the paths ParseTestsAndChartPropertiesFromXml looks up when
        /// reading. A null filename returns without writing anything. The Type element comes from
        /// the first test's type data, or from the _testType field when the collection is empty.
        /// </summary>
        private void StoreTestsToFile(string filename, Tests tests, TestType testType, ChartProperties chartProperties)
        {
            // don't save null
            if (filename == null) return;
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", "yes"));
            XmlNode root = doc.AppendChild(doc.CreateElement(StrCBATest));

            // write version
            XmlNode node = root.AppendChild(doc.CreateNode(XmlNodeType.Element, StrVersion, null));
            // ToString(3) writes three version components (major.minor.build); on load this string
            // is handed to Tests.FromXml.
            node.InnerText = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

            // write type
            node = root.AppendChild(doc.CreateNode(XmlNodeType.Element, StrType, null));
            if(tests.Count < 1)
            {
                node.InnerText = _testType.ToString();
            }
            else
            {
                node.InnerText = tests[0].TypeData.Type.ToString();
            }

            // create chart properties node
            XmlNode chartPropertiesNode = root.AppendChild(doc.CreateNode(XmlNodeType.Element, StrChartProperties, null));

            // create tests node
            XmlNode testsNode = root.AppendChild(doc.CreateNode(XmlNodeType.Element, StrTests, null));

            // write tests to tests node
            lock (new object())
            {
                // Chart properties and tests serialize themselves into nodes already appended to
                // root, so the element order in the file is fixed by the appends above.
                chartProperties.ToXml(chartPropertiesNode);
                tests.ToXml(testsNode);
            }

            // save to file
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                // FileMode.Create replaces the contents of an existing file with the same name.
                doc.Save(fs);
            }
        }

		/// <summary>
		/// Loads the CBA data from a file.
		/// </summary>
		/// <param name="filename">The filename.</param>
		private void FromFile(string filename)
		{
			// A missing file raises an ApplicationException here, whereas OverlayFiles only warns
			// and skips it.
			if (!System.IO.File.Exists(filename))
			{
				throw new System.ApplicationException("File '" + filename + "' not found.");
			}

            Program.g_Logger.WriteLine("Loading file: " + filename);

			FileStream stream = null;

			try
			{
				// Opened read-only with FileShare.Read; the finally block closes the stream on
				// every path, including when a parser throws.
				stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);

				// GetFileType rewinds the stream to where it started, so both parsers read from
				// the first byte.
				switch (GetFileType(stream))
				{
					case FileType.Version1:
						// V1 data is imported as an unsaved, modified document whose Filename is
						// the bare name without folder or extension, and test type and graph are
						// forced to Discharge and AmpHrs.
						ParseV1(stream, false);

						this.Saved = false;
						_bModified = true; 

						this.Filename = System.IO.Path.GetFileNameWithoutExtension(filename);
						this.ToolTipText = this.Filename;
						_testType = TestType.Discharge;
						_chartProperties.Graph = GraphType.AmpHrs;
                        
						break;
					case FileType.Version2:
						// validateType false accepts whatever test type the file declares; the
						// parsed tests are appended to _tests, not swapped in for tests already
						// present.
						ParseXml(stream, false, false, filename);

						this.Saved = true;
						_bModified = false;

						this.Filename = filename;
						this.ToolTipText = this.Filename;

                        // Must run after ParseXml, since it reads _tests[0] to fill the status
                        // area.
                        _UpdateTestStatusDataFromFile();


						// back calulate test type if not present
						if (_tests.Count > 0)
						{
							// If the first test has no TypeData the dereference throws; the error
							// is only logged and _testType keeps the value set from the file's
							// Type element.
							TestInfo zinfo = _tests[0];
							try
							{
								_testType = zinfo.TypeData.Type;
								_chartProperties.Test = _testType;
							}
							catch (NullReferenceException ex)
							{
								Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
							}
						}

                        disableDynTestCtrls();

                        // Only V2 files are recorded as the last opened file.
                        Program.g_AppSettings.LastFile = this.Filename;
						break;
				}

			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}

			// Runs after the stream is closed; refresh and chart configuration use
			// _chartProperties as possibly replaced by the parser.
			this.SetTabText();

			this.RefreshTestData();
			this.ConfigureChartProperties(_chartProperties);

			if (_tests.Count > 0)      
			{
				// Selects the last test, overriding the first-test selection made by
				// _UpdateTestStatusDataFromFile for V2 files.
				_selectedTest = _tests[_tests.Count - 1];
			}
		}
        /// <summary>
        /// Fills the status panel from the loaded tests: each live reading is first cleared with
        /// null, then the first test supplies the values. Power-profile tests only update the
        /// statistics box; other types set load current, bar colour, capacities, time and, when
        /// valid, internal resistance. With exactly one test, its description or stop reason sets
        /// the secondary status.
        /// </summary>
        private void _UpdateTestStatusDataFromFile() {
            _SwitchControlStatusState(FormControl_TestStatusData.TestState.FROM_TEST);
            _UpdateLiveStatusVoltage(null);
            _UpdateLiveStatusCurrentLoad((string)null);
            _UpdateLiveStatusPowerLoad(null);
            _UpdateStatusCycles(null);
            if (_tests.Count > 0) {
                // check options in test type data
                if (_tests[0].TypeData is TestInfo.PowerProfileTestTypeData) {
                    this.UpdateStatisticsBox(_tests[0], _tests[0].TypeData);
                } else {
                    // A two-tier internal-resistance test shows its second current and blanks the
                    // first; otherwise the last sample's current is shown.
                    if (_tests[0].TypeData is TestInfo.InternalResistanceTestTypeData &&
                        ((_tests[0].TypeData as TestInfo.InternalResistanceTestTypeData).isTwoTier)) {
                        _UpdateStatusCurrent2Load(((_tests[0].TypeData as TestInfo.InternalResistanceTestTypeData).handleCurrent()));
                        _UpdateLiveStatusCurrentLoad((string)null);
                    } else {
                        // Takes the current of the last sample of the first test, when that test
                        // has at least one sample.
                        if (_tests[0].Samples.Count > 0) {
                            _UpdateLiveStatusCurrentLoad(_tests[0].Samples[_tests[0].Samples.Count - 1].Current, _tests[0]);
                        }
                    }
                    _UpdateStatusBarColorToTest(_tests[0]);

                    // skip these for this, doesn't make sense
                    if(!(_tests[0].TypeData is TestInfo.InternalResistanceTestTypeData)) {
                        // Capacities print with thousands separators and three decimals, e.g.
                        // 1234.5 becomes "1,234.500". Watt-hours fall back to amp-hours times
                        // BatteryVoltage when PowerCapacity is not positive: 2.5 Ah at 12 V shows
                        // 30.000.
                        double capacity = _tests[0].TestedCapacity;
                        double powerCapacity = _tests[0].PowerCapacity;
                        _UpdateStatusAmpHr(capacity.ToString("#,##0.000"));
                        if (powerCapacity > 0) {
                            _UpdateStatusWattHr(powerCapacity.ToString("#,##0.000"));
                        } else {
                            _UpdateStatusWattHr((capacity * _tests[0].BatteryVoltage).ToString("#,##0.000"));
                        }
                    }

                    // Setting _selectedTest here makes later status helpers and commands act on
                    // the first test; FromFile afterwards moves the selection to the last test.
                    _selectedTest = _tests[0];

                    _UpdateStatusTestTime(_tests[0].TestTime);

                    // internal resistance needs to be calculated and displayed
                    if(_tests[0].TypeData.isInternalResistanceValid()) {
                        _UpdateStatusResistance(_tests[0].InternalResistance().ToString("0.000"));
                        _DisplayVoltageDropAndCurrentStatus(_tests[0]);
                    } else {
                        // When resistance does not apply to this test type, the label and text box
                        // are hidden as well as cleared.
                        lblResistance.Visible = txtResistance.Visible = false;
                        _UpdateStatusResistance(null);
                    }
                }  // queried for power profile test
            }
            // Status text is derived only for a single test; "(PASSED" is checked before "(FAIL",
            // and the stop reason is consulted only when neither appears in the description.
            if (_tests.Count == 1) {
                if (_tests[0].Description.Contains("(PASSED")) {
                    _SetSecondaryStatus("PASS");
                }else if (_tests[0].Description.Contains("(FAIL")) {
                    _SetSecondaryStatus("FAIL");
                } else {
                    String stopReasonMsg;
                    if(_CheckGetStopReasonSecondaryStatusMsg(_tests[0], out stopReasonMsg)) {
                        _SetSecondaryStatus(stopReasonMsg);
                    }
                }
            }
        }

        public void RefreshCBAName()
        {
            // Public entry point that only re-runs SetTabText.
            this.SetTabText();
        }

        public void SetTabText()
        {
            // The tab shows just the file name and the tooltip the full Filename; a null or empty
            // Filename shows "New Document" in both.
            this.Text = string.IsNullOrEmpty(Filename) ? "New Document" : Path.GetFileName(Filename);
            this.ToolTipText = string.IsNullOrEmpty(Filename) ? "New Document" : Filename;
        }

		/// <summary>
		/// Returns the type (version) of the file given.
		/// </summary>
		/// <param name="fileStream">The file stream.</param>
		/// <returns>Version of the file.</returns>
		private FileType GetFileType(Stream fileStream)
		{
			// Reads three 32-bit integers from the start and rewinds to the saved position, so
			// callers can pass the same stream straight on to a parser.
			long pos = fileStream.Position;
			byte[] ary = new byte[3 * 4];
			int read = fileStream.Read(ary, 0, ary.Length);
			// Fewer than twelve readable bytes is rejected with an ApplicationException instead of
			// being tried as XML.
			if (read < ary.Length)
			{
				throw new System.ApplicationException("Not a recognized file format.");
			}
			fileStream.Position = pos;
			// BitConverter decodes the integers in the machine's byte order.
			int one = BitConverter.ToInt32(ary, 0);
			int positive = BitConverter.ToInt32(ary, 1 * 4);
			int four = BitConverter.ToInt32(ary, 2 * 4);

			// Only this exact header pattern (first value 1, second non-negative, third 4) selects
			// Version1; any other content is assumed to be XML and, if it is not, fails later in
			// the XML loader.
			if (one == 1 && positive >= 0 && four == 4)
			{
				return FileType.Version1;
			}
			else
			{
				return FileType.Version2;
			}
		}

		/// <summary>
		/// Loads the CBA data from a set of files and overlays them.
		/// </summary>
		/// <param name="filenames">The filenames.</param>
		public void OverlayFiles(string[] filenames)
		{
			// Each file is handled on its own: a missing file is warned about and skipped, a
			// non-V2 file gets the invalid-version prompt, and every file that exists still
			// triggers a refresh and marks the document modified.
			for (int i = 0; i < filenames.Length; ++i)
			{
				string filename = filenames[i];

				if (!System.IO.File.Exists(filename))
				{
					Program.WarnUser(Program.g_frmMain, string.Format("File '{0}' not found.", filename));
                    continue;
				}

				using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					switch (GetFileType(stream))
					{
						case FileType.Version2:
							// Overlay parsing validates the file's test type against _testType; a
							// mismatch throws ApplicationException, which is not caught in this
							// method, so files already processed stay overlaid and the rest are
							// not read.
							ParseXml(stream, true, true, filename);
							break;
						default:
							this._PromptInvalidFileVersion(filename);
							break;
					}
				}

				this.RefreshTestData();

				_bModified = true;

			}
		}

		/// <summary>
		/// combines the currently selected test with another test
		/// </summary>
		public bool CombineSelectedTest()
		{
			// Appends the samples of a single-test V2 file to the selected test, shifted in time
			// to follow its last sample. Returns false when nothing is selected, the dialog is
			// cancelled, or the file yields no test or more than one.
			if (_selectedTest == null)
			{
				Program.WarnUser(Program.g_frmMain, "Please select a test on the chart to combine first");
				return false;
			}
			
			OpenFileDialog openDlg = new OpenFileDialog();
			openDlg.AddExtension = true;
			openDlg.CheckFileExists = true;
			openDlg.Multiselect = true;
			openDlg.DefaultExt = Branding.Instance.GetTestFileExt;
			openDlg.Filter = Branding.Instance.GetAllBTFilenameFilters + "|All files (*.*)|*.*";
			openDlg.FilterIndex = 0;

			DialogResult result = openDlg.ShowDialog(this);
			if (result == DialogResult.Cancel)
			{
				return false;
			}

			using (FileStream stream = new FileStream(openDlg.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				switch (GetFileType(stream))
				{
					case FileType.Version2:
						try
						{
							ChartProperties cp;
							Tests tests = null;
							// Parsed with type validation against _testType, which is passed by
							// ref and can take the file's type; a type mismatch throws
							// ApplicationException, reported by the catch below.
							ParseTestsAndChartPropertiesFromXml(stream, true, true, ref _testType, ref tests, out cp);
							// A null result means the file had no root element or no Tests
							// element.
							if (tests == null)
							{
								return false;
							}

							Tests zTests = tests;
							if (zTests.Count == 0)
							{
								Program.WarnUser(Program.g_frmMain, string.Format("Could not read any tests from {0} to combine with {1}", openDlg.FileName, _selectedTest.Name));
								return false;
							}

							if (zTests.Count > 1)
							{
								Program.WarnUser(Program.g_frmMain, string.Format("File {0} contains more than one test. Please use \"Extract Test\" to" +
									"ensure the file to combine from contains only one test.", openDlg.FileName, _selectedTest.Name));
								return false;
							}

							// get the end time of the currently selected sample
							double selectedSampleEndTime = 0;
							// An empty selected test leaves the offset at 0, so the added samples
							// keep their own times.
							if (_selectedTest.Samples.Count > 0)
							{
								selectedSampleEndTime = _selectedTest.Samples[_selectedTest.Samples.Count - 1].Time;
							}

							// add the samples from the other test
							foreach (TestInfo.CBASample sample in zTests[0].Samples)
							{
								// Only time is shifted: a selected test ending at 3600 and an
								// added sample at 10 gives 3610; voltage, current and temperature
								// are copied unchanged.
								TestInfo.CBASample sampleToAdd = new TestInfo.CBASample(sample.Time + selectedSampleEndTime, sample.Voltage, sample.Current, sample.Temperature);
								_selectedTest.AddSample(sampleToAdd);
							}
						}
						catch (System.ApplicationException e)
						{
							// After a reported error the method still refreshes, marks the
							// document modified and returns true.
							Program.WarnUser(Program.g_frmMain, e.Message);
						}
						break;
					default:
						this._PromptInvalidFileVersion(openDlg.FileName);
						break;
				}
			}

			this.RefreshTestData();

			_bModified = true;

            return true;
		}

		/// <summary>
		/// smoothens the curve using a rolling window of 5 items
		/// </summary>
		private bool SmoothenCurve()
		{
			// Local helper returning the arithmetic mean of all five window slots.
			double average(double[] argWindow)
			{
				double sum = 0;
				for (int j = 0; j < argWindow.Length; ++j)
				{
					sum += argWindow[j];
				}
				return sum / argWindow.Length;
			}

			// Replaces the voltage of every sample from index 5 on with the mean of its own raw
			// voltage and the four raw voltages before it; samples 0 to 4 keep their values. Each
			// slot is filled from Samples[i] before that sample is overwritten, so every average
			// uses original voltages, not smoothed ones.
			if (_selectedTest == null)
			{
				Program.WarnUser(Program.g_frmMain, "Please select a test on the chart to smoothen first");
				return false;
			}

			// this is the 5 window
			double[] window = new double[5];
			// Index into the circular buffer, cycling 0..4 so the oldest slot is overwritten each
			// step.
			int windowPointer = 0;
			bool shouldobtainNormalVoltage = false;

			for (int i = 0; i < _selectedTest.Samples.Count; ++i)
			{
				TestInfo.CBASample sample = _selectedTest.Samples[i];

				// put the new voltage in the window
				window[windowPointer] = sample.Voltage;

				// check that the window is full
				if (shouldobtainNormalVoltage)
				{
					// compute normal voltage
					TestInfo.CBASample computedSample = new TestInfo.CBASample(sample.Time, average(window), sample.Current, sample.Temperature);
					// replace the voltage
					_selectedTest.Samples[i] = computedSample;
				}

				// see if we will start obtaining normal voltages
				if (!shouldobtainNormalVoltage && windowPointer == 4)
				{
					// Turned on once index 4 fills the last slot, so the first replacement is at i
					// = 5: v5 overwrites slot 0, leaving v1..v5 in the window and giving
					// (v1+v2+v3+v4+v5)/5.
					shouldobtainNormalVoltage = true;
				}

				// increment and wrap
				windowPointer = ++windowPointer % window.Length;
			}

			// With five or fewer samples no voltage changes, yet the test is still refreshed and
			// marked modified.
			this.RefreshTestData();

			_bModified = true;

            return true;
		}

		/// <summary>
		/// Shared warning for files whose header does not select the XML format in the overlay and
		/// combine paths.
		/// </summary>
		private void _PromptInvalidFileVersion(string argFilename)
		{
			Program.WarnUser(Program.g_frmMain, string.Format("File '{0}' is not a valid file.\r\nIf this file was saved with a previous version of the program,\r\nit should be opened in a new window and saved in the current file format.",
				argFilename));
		}

        /// <summary>
        /// Saves only the selected test into a new XML file chosen by the user; the open document
        /// and its Filename stay as they are.
        /// </summary>
        public bool ExtractSelectedTest()
		{
			if (_selectedTest == null)
			{
				Program.WarnUser(Program.g_frmMain, "Please select a test on the chart to extract first");
				return false;
			}

			SaveFileDialog saveDlg = new SaveFileDialog
				{
					DefaultExt = Branding.Instance.GetTestFileExt,
					AddExtension = true,
					Filter = Branding.Instance.GetBT2FilenameFilter,
					FilterIndex = 0
				};

			if (string.IsNullOrEmpty(Filename))
			{
				// Without a Filename, SetFilenameFromSettingsForToday supplies one, so the
				// suggested name below has a folder, base name and extension to build from.
				Program.g_Logger.WriteLine(ErrorLevel.WARNING, "no filename found for this tab");
				SetFilenameFromSettingsForToday();
			}

			// make a new filename based on the old
			string dir = Path.GetDirectoryName(Filename);
			string rawBaseFilename = Path.GetFileNameWithoutExtension(Filename);
			string rawTestName = _selectedTest.Name;
			string ext = Path.GetExtension(Filename);
			// The suggestion is the document's folder and base name, plus "_" and the cleaned test
			// name, with the document's extension.
			saveDlg.FileName = Path.Combine(dir, rawBaseFilename + "_" + CleanFilename(rawTestName) + ext);

			DialogResult result = saveDlg.ShowDialog(this);
			if (result == DialogResult.Cancel)
			{
				return false;
			}

			// serialize just the selected test
			Tests tests = new Tests();
			// A fresh Tests holding only the selected test; the panel's chart properties are
			// written alongside it.
			tests.Add(_selectedTest);

			// store the file
			this.StoreTestsToFile(saveDlg.FileName, tests, _selectedTest.TypeData.Type, _chartProperties);

			return true;
		}

		public bool TruncateSelectedTest()
		{
			// Removes the selected test's samples from the last right-clicked point to the end,
			// after a Yes/No prompt that defaults to No.
			if (_selectedTest == null)
			{
				Program.WarnUser(Program.g_frmMain, "Please select a test on the chart to truncate first");
				return false;
			}

			// test that the last right clicked point is within bounds
			if (_lastRightClickPoint == -1)
			{
				// -1 marks that no point has been right-clicked yet.
				Program.WarnUser(Program.g_frmMain, "Please select a point to truncate from by right clicking on it in the chart");
				return false;
			}

			// The prompt shows that point's X value on the chart's selected series with five
			// decimals.
			DialogResult result = Program.PromptUser(
				Program.g_frmMain,
				string.Format("Are you sure you want to truncate \"{0}\" from point x={1} onwards?", _selectedTest.Name, chtData.SelectedSeries.getX(_lastRightClickPoint).ToString("0.00000")),
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button2
			);

			if (result != DialogResult.Yes)
			{
				return false;
			}

			// do the truncation
			int bpoint, epoint;
			bpoint = _lastRightClickPoint;
			epoint = _selectedTest.Samples.Count;

			// Removes Samples.Count - bpoint samples: with 100 samples and point 40, samples
			// 40..99 (60 of them) go and 0..39 remain, so the clicked sample itself is removed.
			_selectedTest.RemoveSampleRange(bpoint, epoint - bpoint);

			this.RefreshTestData();

			_bModified = true;

			return true;
		}

		/// <summary>
		/// Parses the v1 format stream.
		/// </summary>
		/// <param name="fileStream">The file stream.</param>
		private void ParseV1(Stream fileStream, bool validateType)
		{
			// V1Doc reads the binary layout from the stream's current position. With validation,
			// only a document already of type Discharge accepts V1 data, because V1 imports are
			// always set to Discharge.
			V1Doc doc = new V1Doc(fileStream);

			if (validateType)
			{
				if (_testType != TestType.Discharge)
				{
					throw new System.ApplicationException("Incorrect test type.");
				}
			}

			_testType = TestType.Discharge;
			// Tests are added through FromV1 on the shared _tests collection.
			_tests.FromV1(doc);
		}

		/// <summary>
		/// Extracts test info from a file stream.
		/// </summary>
		/// <param name="xmlStream">The XML stream.</param>
		/// <param name="validateType">If set to <c>true</c> [validate type].</param>
		/// <param name="testType">Type of the test.</param>
		/// <param name="nullableTests">The nullable tests.</param>
		/// <param name="nullableChartProperties">The nullable chart properties.</param>
		/// <returns></returns>
		private static void ParseTestsAndChartPropertiesFromXml(Stream xmlStream, bool validateType, bool isOverlay, ref TestType testType, ref Tests nullableTests, out ChartProperties nullableChartProperties)
		{
			// initialize to null
			nullableChartProperties = null;
			// version stays null when the Version element is missing and is passed to
			// Tests.FromXml that way.
			string version = null;

			XmlDocument xmlDoc = new XmlDocument();
			// A null resolver keeps the loader from fetching external DTDs or entities.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(xmlStream);

			// read version node
			XmlNode root = xmlDoc.DocumentElement;
			if (root != null)
			{
				// Every lookup uses an absolute path, so only a root element named CBATest yields
				// data; any other root leaves tests, chart properties and type untouched.
				XmlNode versionNode = root.SelectSingleNode("/CBATest/Version");

				if (versionNode != null)
				{
					version = versionNode.InnerText;
				}
			}

			// spearately parse the chart properties node outside of the txn because
			// it is a very light weight node and is also somewhat separate from the
			// main data
			if (root != null)
			{
				XmlNode chartPropNode = root.SelectSingleNode("/CBATest/ChartProperties");

				if (chartPropNode != null)
				{
					// nullableChartProperties stays null for files without a ChartProperties
					// element, which ParseXml takes as its cue to derive the graph type.
					nullableChartProperties = new ChartProperties(chartPropNode);
				}
			}

			// read test type node
			if (root != null)
			{
				XmlNode testTypeNode = root.SelectSingleNode("/CBATest/Type");

				if (testTypeNode != null)
				{
					// convert to correct type
					TestType newType = (TestType)Enum.Parse(typeof(TestType), testTypeNode.InnerText);

					// should we validate new type against old type
					if (validateType)
					{
						// check if testType is ChargeDischarge and newType is Discharge or Recharge
						bool charge_discharge = testType == TestType.ChargeDischarge
							&& (newType == TestType.Discharge || newType == TestType.ChargeMonitor);

						// check that the type is the same as what was expected
						if (newType != testType && !charge_discharge)
						{
							throw new System.ApplicationException("Incorrect test type.");
						}

						// assign the test type
						testType = newType;
					}
					else
					{
						// assign the test type
						testType = newType;
					}
				}
			}

			if (root == null)
			{
				return;
			}
			else
			{
				XmlNode testInfo = root.SelectSingleNode("/CBATest/Tests");

				if (testInfo != null)
				{
					// Tests are added to the collection passed in when there is one, so callers
					// can preset properties such as Filename; otherwise a new collection is
					// created.
					if (nullableTests == null)
					{
						nullableTests = new Tests();
					}

					nullableTests.FromXml(testInfo, version, isOverlay);
				}
			}
		}

		/// <summary>
		/// Appends the parsed tests to _tests and adopts the file's chart properties when present;
		/// _testType is updated through the ref parameter.
		/// </summary>
		private void ParseXml(Stream xmlStream, bool validateType, bool isOverlay, string filename)
		{
			// parse the test and chart properties
			ChartProperties cp;
			Tests tests = new Tests();
            tests.Filename = filename;
			ParseTestsAndChartPropertiesFromXml(xmlStream, validateType, isOverlay, ref _testType, ref tests, out cp);

			// Forces a full collection to release the XML document built during parsing.
			GC.Collect();  // clean the garbage from parseing

			if (cp != null)
			{
				_chartProperties = cp;
			}

			if (tests != null)
			{
				foreach (TestInfo info in tests)
				{
					_tests.Add(info);
				}
			}

			// if the testinfo file didn't include chart properties (i.e. v1.2x previous), then
			// extract the graph type from the first test
			if (_chartProperties != null && _tests.Count > 0 && _tests[0] != null && cp == null)
			{
				// With no chart properties in the file, the graph type comes from the first entry
				// of _tests, which can be a test loaded earlier rather than one from this file.
				// ChargeMonitor always uses Minutes; unlisted types log a warning and keep the
				// current graph.
				TestInfo zTestInfo = _tests[0];
				switch (zTestInfo.TypeData.Type)
				{
					case TestType.Discharge:
						_chartProperties.Graph = ((TestInfo.DischargeTestTypeData)zTestInfo.TypeData).GraphType;
						break;
					case TestType.MultipleDischarge:
						_chartProperties.Graph = ((TestInfo.MultipleDischargeTestTypeData)zTestInfo.TypeData).GraphType;
						break;
					case TestType.ChargeMonitor:
						_chartProperties.Graph = GraphType.Minutes;
						break;
					case TestType.DutyCycle:
						_chartProperties.Graph = ((TestInfo.DutyCycleTestTypeData)zTestInfo.TypeData).GraphType;
						break;
					case TestType.ConstantPower:
						_chartProperties.Graph = ((TestInfo.ConstantPowerTestTypeData)zTestInfo.TypeData).GraphType;
						break;
					case TestType.ConstantResistance:
						_chartProperties.Graph = ((TestInfo.ConstantResistanceTestTypeData)zTestInfo.TypeData).GraphType;
						break;
					case TestType.ChargeDischarge:
						_chartProperties.Graph = ((TestInfo.ChargeDischargeTestTypeData)zTestInfo.TypeData).GraphType;
						break;
					case TestType.PowerProfile:
						_chartProperties.Graph = ((TestInfo.PowerProfileTestTypeData)zTestInfo.TypeData).GraphType;
						break;
					case TestType.QuickTest:
						_chartProperties.Graph = ((TestInfo.QuickTestTypeData)zTestInfo.TypeData).GraphType;
						break;
					case TestType.TimedDischarge:
						_chartProperties.Graph = ((TestInfo.TimedDischargeTestTypeData)zTestInfo.TypeData).graphType;
						break;
					case TestType.Dynamic:
						_chartProperties.Graph = ((TestInfo.DynamicTestTypeData)zTestInfo.TypeData).GraphType;
						break;
					default:
						Program.g_Logger.WriteLine(ErrorLevel.WARNING, "ERROR: Support missing here!!!!");
						break;
				}
			}
		}

		/// <summary>
		/// attach our document handler to a print doc
		/// </summary>
		public void AttachOnePrintDoc(PrintDocument doc)
		{
			// Names the print job after the file name only and resets _printTest and _printPage
			// before printing starts.
			string filename = Path.GetFileName(this.Filename);
			doc.DocumentName = filename;

			doc.PrintPage += new PrintPageEventHandler(doc_PrintOnePage);

			_printTest = 0;
			_printPage = 1;
		}
		/// <summary>
		/// detach our document handler from a print doc
		/// </summary>
		public void DetachOnePrintDoc(PrintDocument doc)
		{
			// Removal works with a new delegate because delegates compare equal by target and
			// method.
			doc.PrintPage -= new PrintPageEventHandler(doc_PrintOnePage);
		}

		// Print the selected test.
		private void doc_PrintOnePage(object sender, PrintPageEventArgs e)
		{
			// Lays out one page from top to bottom with y as the running position: optional
			// centred title, the chart at full margin width, then the status image on the right
			// and a text block about _selectedTest on the left. HasMorePages is never set, so the
			// job ends after this page.
			PrintDocument doc = (PrintDocument)sender;

			Font titleFont;
			Font titleFont2;
			try
			{
				titleFont = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Point);
				titleFont2 = new Font("Arial", 10, FontStyle.Regular, GraphicsUnit.Point);
			}
			catch (Exception)
			{
				// Arial not installed? Fall back on Tahoma.
				titleFont = new Font("Tahoma", 12, FontStyle.Bold, GraphicsUnit.Point);
				titleFont2 = new Font("Tahoma", 10, FontStyle.Regular, GraphicsUnit.Point);
			}
			float titleHeight = titleFont.GetHeight(e.Graphics);
			float subtitleHeight = titleFont2.GetHeight(e.Graphics);

			// reserve room for time, dialog remarks and status
			float y, y_orig = titleHeight + (subtitleHeight * 8);

			float left = e.MarginBounds.X;
			y = e.MarginBounds.Y;

			string printTitle = Program.g_AppSettings.PrintTitle;
			if (!printTitle.Equals(""))
			{
				// Centred by offsetting half the unused width: a margin width of 650 and text
				// width of 250 gives left + 200.
				SizeF titleSize = e.Graphics.MeasureString(printTitle, titleFont);
				// center the print title over the margin bounds
				e.Graphics.DrawString
				(
					printTitle,
					titleFont,
					Brushes.Black,
					left + ((e.MarginBounds.Width - titleSize.Width) / 2),
					y
				);
				// Leaves the height of two title lines before the chart.
				y += titleHeight * 2;
			}

			try
			{
				Rectangle rectChart = new Rectangle();
				rectChart.X = e.MarginBounds.X;
				rectChart.Width = e.MarginBounds.Width;
				rectChart.Y = (int)y;
				// Chart height is two thirds of its width, truncated to int: a width of 650 gives
				// 433.
				rectChart.Height = (int)(rectChart.Width * 2 / 3.0f);
				this.DrawChart(e.Graphics, rectChart, doc.PrintController.IsPreview);
				e.Graphics.DrawRectangle(Pens.Black, rectChart);

				y = y + rectChart.Height + titleHeight;

				// do not allow the text to intersect with the image
				TestInfo zTestInfo = _selectedTest;
				// The status image is right-aligned to the margin, while the test name starts at
				// the left margin on the same line.
				left = e.MarginBounds.Right - this._StatusData.Width;
				e.Graphics.DrawImage(_StatusData.getImage(), left, y);

				// do not allow the text to intersect with the image
				left = e.MarginBounds.Left;
				e.Graphics.DrawString(zTestInfo.Name + ":", titleFont, Brushes.Black, left, y);

				// Detail lines are indented 250 thousandths of an inch, converted to display units
				// (hundredths of an inch), i.e. 25.
				left = e.MarginBounds.Left + (float)PrinterUnitConvert.Convert(250, PrinterUnit.ThousandthsOfAnInch, PrinterUnit.Display);
				y += titleHeight;

				e.Graphics.DrawString("Description: " + zTestInfo.Description, titleFont2, Brushes.Black, left, y);
				y += subtitleHeight;

				e.Graphics.DrawString("Started At: " + zTestInfo.DateStarted.ToString("d") + " " + zTestInfo.DateStarted.ToString("t"), titleFont2, Brushes.Black, left, y);
				y += subtitleHeight;

				// type specific statistics
				switch (zTestInfo.TypeData.Type)
				{
					// Adds type-specific lines; ChargeDischarge and PowerProfile draw two lines
					// joined by CRLF and so advance y twice. Types not listed add nothing.
					case TestType.Discharge:
						// safe cast here
						TestInfo.DischargeTestTypeData zType_d = (TestInfo.DischargeTestTypeData)zTestInfo.TypeData;

						e.Graphics.DrawString("Discharge Rate: " + zType_d.Current.ToString("0.00") + " A", titleFont2, Brushes.Black, left, y);
						y += subtitleHeight;
						break;
					case TestType.MultipleDischarge:
						e.Graphics.DrawString("Multiple Discharge", titleFont2, Brushes.Black, left, y);
						y += subtitleHeight;
						break;
					case TestType.DutyCycle:
						// safe cast here
						TestInfo.DutyCycleTestTypeData zType_dc = (TestInfo.DutyCycleTestTypeData)zTestInfo.TypeData;

						e.Graphics.DrawString("Period On: " + zType_dc.PeriodOn.ToString("0") + " sec Off: " + zType_dc.PeriodOff.ToString("0") + " sec", titleFont2, Brushes.Black, left, y);
						y += subtitleHeight;
						break;
					case TestType.ConstantPower:
						// safe cast here
						TestInfo.ConstantPowerTestTypeData zType_p = (TestInfo.ConstantPowerTestTypeData)zTestInfo.TypeData;

						e.Graphics.DrawString("Target Power: " + zType_p.Power.ToString("0.00") + " Watts", titleFont2, Brushes.Black, left, y);
						y += subtitleHeight;
						break;
					case TestType.ConstantResistance:
						// safe cast here
						TestInfo.ConstantResistanceTestTypeData zType_r = (TestInfo.ConstantResistanceTestTypeData)zTestInfo.TypeData;

						e.Graphics.DrawString("Target Resistance: " + zType_r.Resistance.ToString("0.0") + " Ohms", titleFont2, Brushes.Black, left, y);
						y += subtitleHeight;
						break;
					case TestType.ChargeDischarge:
						// safe cast here
						TestInfo.ChargeDischargeTestTypeData zType_cd = (TestInfo.ChargeDischargeTestTypeData)zTestInfo.TypeData;

						e.Graphics.DrawString("Discharge Rate: " + zType_cd.Current.ToString("0.00") + " A" + "\r\n" + "Recharge max Voltage: " + zType_cd.MaxVoltage.ToString(), titleFont2, Brushes.Black, left, y);
						y += subtitleHeight * 2;

						break;
					case TestType.PowerProfile:
						// safe cast here
						TestInfo.PowerProfileTestTypeData zType_pp = (TestInfo.PowerProfileTestTypeData)zTestInfo.TypeData;

						e.Graphics.DrawString("current Increment: " + zType_pp.CurrentIncrement.ToString("0.000") + " A" + "\r\n" + "CutoffCurrent: " + zType_pp.CutoffCurrent.ToString(), titleFont2, Brushes.Black, left, y);
						y += subtitleHeight * 2;

						break;
					case TestType.QuickTest:
						// safe cast here
						TestInfo.QuickTestTypeData zType_q = (TestInfo.QuickTestTypeData)zTestInfo.TypeData;

						e.Graphics.DrawString("Discharge Rate: " + zType_q.Current.ToString("0.00") + " A", titleFont2, Brushes.Black, left, y);
						y += subtitleHeight;
						break;
					case TestType.Dynamic:
						// Dynamic uses a checked cast and prints the load type name with its unit;
						// load types other than current, power and resistance print with no unit.
						TestInfo.DynamicTestTypeData zType_dy = zTestInfo.TypeData as TestInfo.DynamicTestTypeData;
						if (zType_dy != null)
						{
							string partialString = System.Enum.GetName(typeof(ParamType), zType_dy.LoadType);
							string units = "";
							switch (zType_dy.LoadType)
							{
								case ParamType.Current:
									units = "A";
									break;
								case ParamType.Power:
									units = "Watts";
									break;
								case ParamType.Resistance:
									units = "Ohms";
									break;
							}
							e.Graphics.DrawString("Starting " + partialString + ": " + zType_dy.getCurrentLoad().ToString("0.00") + " " + units, titleFont2, Brushes.Black, left, y);
							y += subtitleHeight;
						}
						break;
				}

				// An empty test prints NA for the voltages instead of indexing an empty list.
				e.Graphics.DrawString("Starting Voltage: " + (zTestInfo.Samples.Count > 0 ? zTestInfo.Samples[0].Voltage.ToString("0.00") : "NA") + " V", titleFont2, Brushes.Black, left, y);
				y += subtitleHeight;

				e.Graphics.DrawString("Ending Voltage: " + (zTestInfo.Samples.Count > 0 ? zTestInfo.Samples[zTestInfo.Samples.Count - 1].Voltage.ToString("0.00") : "NA") + " V", titleFont2, Brushes.Black, left, y);
				y += subtitleHeight;

				if (zTestInfo.TypeData.isInternalResistanceValid())
				{
					e.Graphics.DrawString("Internal Resistance: " + (zTestInfo.Samples.Count > 0 ? zTestInfo.InternalResistance().ToString("0.00") : "NA ") + " Ohms", titleFont2, Brushes.Black, left, y);
					y += subtitleHeight;
				}

				// TestTime is in seconds; days are folded into hours so long tests do not wrap,
				// e.g. 90000 s prints 25:00:00.
				TimeSpan zTS = new TimeSpan(0, 0, zTestInfo.TestTime);
				e.Graphics.DrawString("Total Time (hh:mm:ss): " + (((zTS.Days * 24) + zTS.Hours).ToString("00")) + ":" + zTS.Minutes.ToString("00") + ":" + zTS.Seconds.ToString("00"),
					titleFont2, Brushes.Black, left, y);
				y += subtitleHeight;

				// Capacity is omitted for ChargeMonitor tests.
				if (zTestInfo.TypeData.Type != TestType.ChargeMonitor)
				{
					e.Graphics.DrawString("Tested Capacity: " + zTestInfo.TestedCapacity.ToString("0.000") + " Ah", titleFont2, Brushes.Black, left, y);
					y += subtitleHeight;
				}

				y += subtitleHeight;
			}
			catch (Exception ex)
			{
				// Any drawing error, including one from the chart, goes to the application error
				// handler and ends this page's output; the fonts are still disposed.
				Program.ErrorHandler(ex);
			}
			finally
			{
				// Clean up.
				titleFont.Dispose();
				titleFont2.Dispose();
			}
		}

		/// <summary>
		/// attach our document handler to a print doc
		/// </summary>
		public void AttachPrintDoc(PrintDocument doc)
		{
			// Same setup as AttachOnePrintDoc but hooks doc_PrintPage; each attach must be paired
			// with its own detach, or the handler stays subscribed.
			string filename = Path.GetFileName(this.Filename);
			doc.DocumentName = filename;

			doc.PrintPage += new PrintPageEventHandler(doc_PrintPage);

			_printTest = 0;
			_printPage = 1;
		}
		/// <summary>
		/// detach our document handler from a print doc
		/// </summary>
		public void DetachPrintDoc(PrintDocument doc)
		{
			doc.PrintPage -= new PrintPageEventHandler(doc_PrintPage);
		}

	}
}
