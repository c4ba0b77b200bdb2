/*
 * Works out the chart's axis ranges and handles the panel's line-style menus, dynamic-load
 * controls and several menu actions. CalcChartExtents takes the X and Y ranges from the manual
 * values in the chart properties, or derives them from the test type, the graph unit and the
 * plotted series, then writes them to the X, Y and secondary Y axes. The line color and pattern
 * handlers restyle the selected series and copy the style back to the test record. The
 * dynamic-load helpers keep the numeric box and the trackbar in step, bound the load by the
 * engine's limits, and push a new load into the running dynamic test, with an optional note label
 * at the latest point. The remaining handlers pass file, notes and expected-results actions to the
 * main form.
 */
using C1.Win.C1Command;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IXMENEX.Charting;

namespace IXMENEX
{
	internal partial class FrmCBAPanel : C1DockingTabPage
	{
		/// <summary>
		/// Works out the axis ranges: xMax and xMin are the X maximum and minimum, yMax and yMin the
		/// Y maximum and minimum, and y2Min and y2Max the secondary Y axis range. Manual ranges in
		/// prop skip all automatic sizing, including the power-of-ten rounding.
		/// </summary>
		private void CalcChartExtents(TestInfo info, ChartProperties prop)
		{
			// All limits start at zero, and the series-fitting loops below treat a zero limit as
			// not yet set, so the first non-empty series replaces it outright.
			double xMax = 0;
			double yMax = 0;
			double xMin = 0;
			double yMin = 0;
			// Only the PowerProfile branch reads this flag; a missing engine counts as not
			// running.
			bool testRunning = false;
			if (this.NullableEngine != null && this.NullableEngine.TestState != TestState.Stopped)
			{
				testRunning = true;
			}
			// A manual X range skips the expected-shadow range, the per-test defaults, series
			// fitting and log rounding.
			if (prop.ManualXRange)
			{
				xMin = prop.MinX;
                xMax = prop.MaxX;
			}
			else
			{
				// The expected-shadow range is held in amp-hours and converted to the current
				// graph unit; a range with equal ends falls through to automatic sizing.
				if (this._expectedShadowState.Enabled && this._expectedShadowState.MaxX != this._expectedShadowState.MinX)
				{
					double amphours = info.MeanCurrent();
					xMin = this._ConvertAmphourX(this._expectedShadowState.MinX, amphours, info.BatteryVoltage, this._chartProperties.Graph);
					xMax = this._ConvertAmphourX(this._expectedShadowState.MaxX, amphours, info.BatteryVoltage, this._chartProperties.Graph);
				}
				else
				{
					if (info != null)
					{
						// Each test type opens a window of three minutes of run time in the
						// graph's unit: 3 for Minutes, 180 for Seconds, current*3/60 for AmpHrs
						// and voltage*current*3/60 for WattHrs. For example, a 10 A load gives
						// 10/60*3 = 0.5 Ah.
						switch (info.TypeData.Type)
						{
						case TestType.Discharge:
						case TestType.MissionProfile:
						case TestType.TimedDischarge:
						{
							double loadCurrent = 0;
							double passLine = 0;
							if (info.TypeData.Type == TestType.TimedDischarge)
							{
								TestInfo.TimedDischargeTestTypeData timedDischargeTestTypeData = (TestInfo.TimedDischargeTestTypeData)info.TypeData;
								loadCurrent = timedDischargeTestTypeData.current;
								passLine = timedDischargeTestTypeData.GetPassLine(info, this._chartProperties.Graph);
							}
							else
							{
								TestInfo.DischargeTestTypeData dischargeTestTypeData = (TestInfo.DischargeTestTypeData)info.TypeData;
								loadCurrent = dischargeTestTypeData.Current;
								if (dischargeTestTypeData.PassFail)
								{
									passLine = dischargeTestTypeData.GetPassLine(info, this._chartProperties.Graph);
								}
							}
							// The nested checks act as a switch on the graph unit; any unit not
							// handled leaves xMax at zero, so series fitting alone sets it.
							GraphType graph = this._chartProperties.Graph;
							if (graph != GraphType.AmpHrs)
							{
								if (graph != GraphType.WattHrs)
								{
									switch (graph)
									{
									case GraphType.Minutes:
								        xMax = 3;
										break;
									case GraphType.Seconds:
								        xMax = 60 * 3;
								        break;
									// Ragone graphs get a fixed span of 0.001 to 100 instead of
									// the three-minute window.
									case GraphType.Ragone:
								        xMax = 100;
								        xMin = 0.001;
								        break;
									}
								}
								else
								{
									// Voltage comes from the newest sample when any exist,
									// otherwise from the nominal battery voltage; the other
									// branches below follow the same pattern.
									double voltage = info.BatteryVoltage;
									if (info.Samples.Count > 0)
									{
										voltage = info.Samples[info.Samples.Count - 1].Voltage;
									}
									xMax = voltage * loadCurrent / 60 * 3;
								}
							}
							else
							{
								xMax = loadCurrent / 60 * 3;
							}
							break;
						}
						case TestType.ChargeMonitor:
						case TestType.MultipleDischarge:
							// Graph units not listed here also get the default of 3.
							switch (this._chartProperties.Graph)
							{
							case GraphType.Minutes:
						        xMax = 3;
						        break;
							case GraphType.AmpHrs:
						        if (info.TypeData.Type == TestType.MultipleDischarge)
						        {
						            TestInfo.MultipleDischargeTestTypeData multipleDischargeTestTypeData = info.TypeData as TestInfo.MultipleDischargeTestTypeData;
						            // The multiple-discharge scale divides 3 by EndTime/60; for
						            // example, EndTime 30 gives a scale of 6, so 0.25 graph
						            // amp-hours yields xMax 1.5.
						            double ampHourScale = 3.0 / (multipleDischargeTestTypeData.EndTime / 60.0);
						            xMax = ampHourScale*multipleDischargeTestTypeData.getGraphAmpHours();
						        }
						        else
						        {
						            xMax = 3;
						        }
						        break;
							case GraphType.Seconds:
						        xMax = 60 * 3;
						        break;
							default:
						        xMax = 3;
						        break;
							}
							break;
						case TestType.DutyCycle:
						{
							TestInfo.DutyCycleTestTypeData dutyCycleTestTypeData = (TestInfo.DutyCycleTestTypeData)info.TypeData;
							double current = dutyCycleTestTypeData.Load;
						    double voltage = info.BatteryVoltage;
							if (info.Samples.Count > 0)
							{
								voltage = info.Samples[info.Samples.Count - 1].Voltage;
							}
							// The duty-cycle load is turned into a current before sizing: a
							// Resistance load of 4 Ω at 12 V gives 3 A, a Power load of 24 W at 12
							// V gives 2 A, and a Current load is used as is.
							switch (dutyCycleTestTypeData.LoadType)
							{
							case ParamType.Resistance:
								current = voltage / current;
								break;
							case ParamType.Power:
								current /= voltage;
								break;
							}
							GraphType graph = this._chartProperties.Graph;
							if (graph != GraphType.AmpHrs)
							{
								if (graph != GraphType.WattHrs)
								{
									switch (graph)
									{
									case GraphType.Minutes:
								        xMax = 3;
								        break;
									case GraphType.Seconds:
								        xMax = 60 * 3;
								        break;
									}
								}
								else
								{
									xMax = voltage * current / 60 * 3;
								}
							}
							else
							{
								xMax = current / 60 * 3;
							}
							break;
						}
						case TestType.ConstantPower:
						{
							TestInfo.ConstantPowerTestTypeData constantPowerTestTypeData = (TestInfo.ConstantPowerTestTypeData)info.TypeData;
							switch (this._chartProperties.Graph)
							{
							case GraphType.AmpHrs:
							{
							    // Before any samples exist, the current is estimated as power over
							    // nominal voltage; afterwards the last sample's measured current
							    // replaces the estimate.
							    double current = constantPowerTestTypeData.Power/info.BatteryVoltage;
							    if (info.Samples.Count > 0)
							    {
							        current = info.Samples[info.Samples.Count - 1].Current;
							    }
							    xMax = current/60*3;
							    break;
							}
							case GraphType.Minutes:
						        xMax = 3;
						        break;
							case GraphType.Seconds:
						        xMax = 60 * 3;
						        break;
							case GraphType.WattHrs:
							{
							    double current = constantPowerTestTypeData.Power/info.BatteryVoltage;
							    if (info.Samples.Count > 0)
							    {
							        current = info.Samples[info.Samples.Count - 1].Current;
							    }
							    double voltage = info.BatteryVoltage;
							    if (info.Samples.Count > 0)
							    {
							        voltage = info.Samples[info.Samples.Count - 1].Voltage;
							    }
							    xMax = voltage*current/60*3;
							    break;
							}
							}
							break;
						}
						case TestType.ConstantResistance:
						{
							TestInfo.ConstantResistanceTestTypeData constantResistanceTestTypeData = (TestInfo.ConstantResistanceTestTypeData)info.TypeData;
							switch (this._chartProperties.Graph)
							{
							case GraphType.AmpHrs:
							{
							    // For constant resistance, the estimated current is nominal
							    // voltage over resistance until a sample supplies the measured
							    // current.
							    double current = info.BatteryVoltage/constantResistanceTestTypeData.Resistance;
							    if (info.Samples.Count > 0)
							    {
							        current = info.Samples[info.Samples.Count - 1].Current;
							    }
							    xMax = current/60*3;
							    break;
							}
							case GraphType.Minutes:
						        xMax = 3;
						        break;
							case GraphType.Seconds:
						        xMax = 60 * 3;
						        break;
							case GraphType.WattHrs:
							{
							    double current = info.BatteryVoltage/constantResistanceTestTypeData.Resistance;
							    if (info.Samples.Count > 0)
							    {
							        current = info.Samples[info.Samples.Count - 1].Current;
							    }
							    double voltage = info.BatteryVoltage;
							    if (info.Samples.Count > 0)
							    {
							        voltage = info.Samples[info.Samples.Count - 1].Voltage;
							    }
							    xMax = voltage*current/60*3;
							    break;
							}
							}
							break;
						}
						case TestType.ChargeDischarge:
						{
							TestInfo.ChargeDischargeTestTypeData chargeDischargeTestTypeData = (TestInfo.ChargeDischargeTestTypeData)info.TypeData;
							GraphType graph = this._chartProperties.Graph;
							if (graph != GraphType.AmpHrs)
							{
								if (graph != GraphType.WattHrs)
								{
									switch (graph)
									{
									case GraphType.Minutes:
								            xMax = 3;
								            break;
									case GraphType.Seconds:
								            xMax = 60 * 3;
								            break;
									case GraphType.Ragone:
								            xMax = 100;
								            xMin = 0.001;
								            break;
									}
								}
								else
								{
									double current = chargeDischargeTestTypeData.Current;
									double voltage = info.BatteryVoltage;
									if (info.Samples.Count > 0)
									{
										voltage = info.Samples[info.Samples.Count - 1].Voltage;
									}
									xMax = voltage * current / 60 * 3;
								}
							}
							else
							{
								xMax = chargeDischargeTestTypeData.Current / 60 * 3;
							}
							break;
						}
						case TestType.PowerProfile:
						{
							TestInfo.PowerProfileTestTypeData powerProfileTestTypeData = (TestInfo.PowerProfileTestTypeData)info.TypeData;
							// Power-profile X is sized only while a test runs, as cutoff current
							// plus one, scaled by voltage on a Volts graph; when stopped, X is
							// left to series fitting.
							if (testRunning)
							{
								xMax = powerProfileTestTypeData.CutoffCurrent + 1;
								if (this._chartProperties.Graph == GraphType.Volts)
								{
									double voltage = info.BatteryVoltage;
									if (info.Samples.Count > 0)
									{
										voltage = info.Samples[info.Samples.Count - 1].Voltage;
									}
									xMax *= voltage;
								}
								xMin = 0;
							}
						    break;
						}
						case TestType.QuickTest:
						{
							TestInfo.QuickTestTypeData quickTestTypeData = (TestInfo.QuickTestTypeData)info.TypeData;
							GraphType graph = this._chartProperties.Graph;
							if (graph != GraphType.AmpHrs)
							{
								if (graph != GraphType.WattHrs)
								{
									switch (graph)
									{
									case GraphType.Minutes:
									    xMax = 3;
									    break;
									case GraphType.Seconds:
								            xMax = 60 * 3;
								            break;
									}
								}
								else
								{
									double current = quickTestTypeData.Current;
									double voltage = info.BatteryVoltage;
									if (info.Samples.Count > 0)
									{
										voltage = info.Samples[info.Samples.Count - 1].Voltage;
									}
									xMax = voltage * current / 60 * 3;
								}
							}
							else
							{
								xMax = quickTestTypeData.Current / 60 * 3;
							}
							break;
						}
						case TestType.Dynamic:
						{
							TestInfo.DynamicTestTypeData dynamicTestTypeData = info.TypeData as TestInfo.DynamicTestTypeData;
							double currentLoad = dynamicTestTypeData.getCurrentLoad();
							double voltage = info.BatteryVoltage;
							if (info.Samples.Count > 0)
							{
								voltage = info.Samples[info.Samples.Count - 1].Voltage;
							}
							// Converted the same way as the duty-cycle load, using the newest
							// sample voltage.
							switch (dynamicTestTypeData.LoadType)
							{
							case ParamType.Resistance:
								currentLoad = voltage / currentLoad;
								break;
							case ParamType.Power:
								currentLoad /= voltage;
								break;
							}
							GraphType graph = this._chartProperties.Graph;
							if (graph != GraphType.AmpHrs)
							{
								if (graph != GraphType.WattHrs)
								{
									switch (graph)
									{
									case GraphType.Minutes:
								            xMax = 3;
								            break;
									case GraphType.Seconds:
								            xMax = 60 * 3;
								            break;
									}
								}
								else
								{
									xMax = voltage * currentLoad / 60 * 3;
								}
							}
							else
							{
								xMax = currentLoad / 60 * 3;
							}
							break;
						}
						}
					}
				    // Series fitting only grows xMax. With xMax 0.5, a series reaching 0.48 gives
				    // 0.48*1.05 = 0.504 (5% margin), while one reaching 0.6 sets xMax to exactly
				    // 0.6. When xMax is zero, the first series sets it to its own MaxX with no
				    // margin.
				    for (int i = 0; i < this.chtData.NumSeries; i++)
				    {
				        if (this.chtData.getSeries(i).Length > 0)
				        {
				            double maxX = this.chtData.getSeries(i).MaxX;
				            if (maxX*1.05 > xMax || Math.Abs(xMax - 0) < Epsilon)
				            {
				                if (maxX < xMax)
				                {
				                    xMax = maxX*1.05;
				                }
				                else
				                {
				                    xMax = maxX;
				                }
				            }
				        }
				    }
				    // On a log X axis the minimum is pinned at 0.001 and the maximum is rounded up
				    // to a power of ten: 37 has log 1.568, which rounds up to 2, giving 100.
				    // Values under 1 are not rounded up, because the fractional part of a negative
				    // log is not positive; 0.5 stays 0.5.
				    if (this.chtData.AxisX.IsLogarithmic)
				    {
				        xMin = 0.001;
				        double log10Max = Math.Log10(xMax);
				        if (log10Max - (int) log10Max > 0)
				        {
				            log10Max = (int) log10Max + 1;
				        }
				        xMax = Math.Pow(10, log10Max);
				    }
				}
			}
			// A manual Y range likewise skips the test defaults, series fitting and log rounding.
			if (prop.ManualYRange)
			{
				yMin = prop.MinY;
				yMax = prop.MaxY;
			}
			else
			{
				if (info != null)
				{
					// The Y floor is zero for a power-profile test graphed in Watts and when a
					// cell reader is attached (non-zero serial); otherwise it sits one below the
					// test's cutoff voltage.
					if (info.TypeData is TestInfo.PowerProfileTestTypeData && ((TestInfo.PowerProfileTestTypeData)info.TypeData).GraphType == GraphType.Watts)
					{
						yMin = 0;
					}
					else
					{
						if (info.CellReaderSerial == 0U)
						{
							yMin = info.TestCutoffVolts - 1;
						}
						else
						{
							yMin = 0;
						}
					}
					// Default top is 0.5 above the higher of the last measured voltage and the
					// nominal battery voltage; the cases below may override it.
					yMax = Math.Max(this._lastVoltage, info.BatteryVoltage) + 0.5;
					switch (info.TypeData.Type)
					{
					case TestType.Discharge:
					{
						TestInfo.DischargeTestTypeData dischargeTestTypeData = (TestInfo.DischargeTestTypeData)info.TypeData;
					    GraphType graphType = dischargeTestTypeData.GraphType;
					    // Ragone plots use a fixed 0.001 to 10 Y span for both discharge and
					    // charge/discharge tests.
					    if (graphType == GraphType.Ragone)
					    {
					        yMax = 10;
					        yMin = 0.001;
					    }
					}
					break;
					case TestType.ChargeDischarge:
					{
						TestInfo.ChargeDischargeTestTypeData chargeDischargeTestTypeData = (TestInfo.ChargeDischargeTestTypeData)info.TypeData;
						GraphType graphType = chargeDischargeTestTypeData.GraphType;
					    if (graphType == GraphType.Ragone)
					    {
					        yMax = 10;
					        yMin = 0.001;
					    }
					    else
					    {
					        yMax = chargeDischargeTestTypeData.MaxVoltage + 0.5;
					    }
					    break;
					}
					case TestType.ChargeMonitor:
					{
						TestInfo.ChargeMonitorTestTypeData chargeMonitorTestTypeData = (TestInfo.ChargeMonitorTestTypeData)info.TypeData;
					    // A charge monitor raises the ceiling to its max voltage plus 0.5 only
					    // when charging is allowed and the voltage limit is enabled.
					    if (chargeMonitorTestTypeData.AllowCharge && chargeMonitorTestTypeData.MaxVoltageEnabled)
					    {
					        yMax = chargeMonitorTestTypeData.MaxVoltage + 0.5;
					    }
					    break;
					}
					case TestType.PowerProfile:
					{
					    switch (prop.Graph)
					    {
					    case GraphType.Volts:
					    case GraphType.Amps:
					        yMax = Math.Max(this._lastVoltage, info.BatteryVoltage) + 0.5;
					        break;
					    case GraphType.Watts:
					        // For a Watts graph, the top is last voltage times cutoff current plus
					        // 0.5; for example, 12 V and 5 gives 60.5.
					        yMax = this._lastVoltage*((TestInfo.PowerProfileTestTypeData) info.TypeData).CutoffCurrent + 0.5;
					        break;
					    }
					    break;
					}
					}
				}
			    // Y fitting moves the top to series max + 0.5 and the floor to series min − 1
			    // whenever the series exceeds them. Because zero counts as unset, a zero floor
			    // becomes the first series' min − 1; for example, a min of 10.2 gives 9.2.
			    for (int j = 0; j < this.chtData.NumSeries; j++)
				{
					if (this.chtData.getSeries(j).Length > 0)
					{
						if (this.chtData.getSeries(j).MaxY + 0.5 > yMax || Math.Abs(yMax - 0) < Epsilon)
						{
							yMax = this.chtData.getSeries(j).MaxY + 0.5;
						}
						if (this.chtData.getSeries(j).MinY - 1 < yMin || Math.Abs(yMin - 0) < Epsilon)
						{
							yMin = this.chtData.getSeries(j).MinY - 1;
						}
					}
				}
                // This branch checks the X axis's log setting and applies the same power-of-ten
                // rounding to Y, with a floor of 0.001.
                if (chtData.AxisX.IsLogarithmic)
                {
                    yMin = 0.001;
                    double log10Max = Math.Log10(yMax);
                    if (log10Max - (int)log10Max > 0)
                    {
                        log10Max = (int)log10Max + 1;
                    }
                    yMax = Math.Pow(10, log10Max);
                }
			}
			this.chtData.AxisY.setMinMax(yMin, yMax);
			// A zero-width X range is widened by Epsilon so the axis always gets a non-zero span;
			// for example, 0..0 becomes 0..Epsilon.
			if (xMax - xMin == 0)
			{
                xMax = xMin + Epsilon;
			}
			this.chtData.AxisX.setMinMax(xMin, xMax);
			// The secondary Y axis is sized only from sub-series. Zero again counts as unset, the
			// top gets 0.5 of headroom and the floor gets no margin.
			double y2Min = 0;
			double y2Max = 0;
			for (int k = 0; k < this.chtData.NumSeries; k++)
			{
				if (this.chtData.getSeries(k).HasSubSeries)
				{
					ICBASeries subSeries = this.chtData.getSeries(k).SubSeries;
					if (subSeries.Length > 0)
					{
						if (subSeries.MaxY + 0.5 > y2Max || Math.Abs(y2Max - 0) < Epsilon)
						{
							y2Max = subSeries.MaxY + 0.5;
						}
						if (subSeries.MinY < y2Min || Math.Abs(y2Min - 0) < Epsilon)
						{
							y2Min = subSeries.MinY;
						}
					}
				}
			}
			// When no sub-series has data (or the range is flat), the secondary axis falls back to
			// 0..5.
			if (y2Min == y2Max)
			{
				y2Min = 0;
				y2Max = 5;
			}
			this.chtData.AxisY2.setMinMax(y2Min, y2Max);
		}
		/// <summary>
		/// Converts an amp-hour value to the graph unit, using the given current and voltage. For 2
		/// Ah at 4 A, Minutes gives 2*(60/4) = 30 and Seconds gives 1800; at 12 V, WattHrs gives
		/// 24. Other units return the amp-hours unchanged.
		/// </summary>
		private double _ConvertAmphourX(double amphours, double current, double voltage, GraphType graphType)
		{
			switch (graphType)
			{
			case GraphType.AmpHrs:
				return amphours;
			case GraphType.WattHrs:
				return amphours * voltage;
			case GraphType.Minutes:
				return amphours * (60.0 / current);
			case GraphType.Seconds:
				return amphours * (3600.0 / current);
			default:
				return amphours;
			}
		}
		/// <summary>
		/// Starts the next cycle through NewTest(true, true) on the UI thread. From another thread
		/// the call is queued with BeginInvoke, but only if the panel is not disposed and the
		/// invoker exists; otherwise nothing happens.
		/// </summary>
		private void ChargeDischargeNextCycle()
		{
			if (base.InvokeRequired)
			{
				if (!base.IsDisposed && this._newTestInvoker != null)
				{
					base.BeginInvoke(this._newTestInvoker, new object[]
					{
						true,
						true
					});
					return;
				}
			}
			else
			{
				this.NewTest(true, true);
			}
		}
		/// <summary>
		/// Reports a probe only when the engine exists, has started, and its average external
		/// temperature reads under 999.0; any reading at or above that counts as no probe.
		/// </summary>
		private bool IsTempProbeConnected()
		{
			return this.NullableEngine != null && this.NullableEngine.Started && this.NullableEngine.AvgExternalTempF < 999.0;
		}
		private void saveChartImageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.ExportImage();
		}
		/// <summary>
		/// Recolors the selected series, and its sub-series as well so the secondary-axis trace
		/// matches. When the selection maps to a test, the color read back from the series is
		/// stored on that test. Without a selection it does nothing.
		/// </summary>
		private void setLineColor(Color color)
		{
			if (this.chtData.HasSelectedSeries)
			{
				ICBASeries seriesToChange = this.chtData.SelectedSeries;
				seriesToChange.Color = color;
				if (seriesToChange.HasSubSeries)
				{
					seriesToChange.SubSeries.Color = color;
				}
				int testIndex;
				int cellIndex;
				this.TestSeriesSelection(out testIndex, out cellIndex);
				if (testIndex != -1)
				{
					this._tests[testIndex].LineColor = seriesToChange.Color;
				}
			}
		}
		private void blackToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLineColor(Color.Black);
		}
		private void redToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLineColor(Color.Red);
		}
		private void limeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLineColor(Color.Lime);
		}
		private void blueToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLineColor(Color.Blue);
		}
		private void violetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLineColor(Color.Violet);
		}
		private void darkGrayToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLineColor(Color.Teal);
		}
		private void orangeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLineColor(Color.Orange);
		}
		private void greenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLineColor(Color.Green);
		}
		private void tealToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLineColor(Color.Cyan);
		}
		private void yellowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLineColor(Color.Yellow);
		}
		private void grayToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLineColor(Color.Gray);
		}
		/// <summary>
		/// The pattern goes to the selected series only, not its sub-series, and is stored on
		/// _selectedTest whenever that field is set.
		/// </summary>
		private void setLinePattern(CBALinePattern pattern)
		{
			if (this.chtData.HasSelectedSeries)
			{
				ICBASeries seriesToChange = this.chtData.SelectedSeries;
				seriesToChange.Pattern = pattern;
				int testIndex;
				int cellIndex;
				this.TestSeriesSelection(out testIndex, out cellIndex);
				if (this._selectedTest != null)
				{
					this._selectedTest.LinePattern = seriesToChange.Pattern;
				}
			}
		}
		private void solidToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLinePattern(CBALinePattern.Solid);
		}
		private void dotToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLinePattern(CBALinePattern.Dot);
		}
		private void dashToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLinePattern(CBALinePattern.Dash);
		}
		private void dashDotToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLinePattern(CBALinePattern.DashDot);
		}
		private void dashDotDotToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.setLinePattern(CBALinePattern.DashDotDot);
		}
		private bool _GetDynamicTrackbarVisible()
		{
			return _dynamicTrackbar.Visible;
		}
		private void _SetDynamicTrackbarVisible(bool visible)
		{
			_dynamicTrackbar.Visible = visible;
		}
		private string _GetDynamicTrackbarUnit()
		{
			return _dynamicTrackbar.Unit;
		}
		/// <summary>
		/// Appends the unit to the label text, so _SetDynamicTrackbarTitle must run first to reset
		/// the label, or units pile up across calls. An unrecognised unit leaves Line2 unchanged
		/// but is still appended and stored.
		/// </summary>
		private void _SetDynamicTrackbarUnit(string unit)
		{
			switch (unit)
			{
			case "A":
				_dynamicTrackbar.Line2 = "Current";
				break;
			case "W":
				_dynamicTrackbar.Line2 = "Power";
				break;
			case "Ω":
				_dynamicTrackbar.Line2 = "Resistance";
				break;
			}
			lblDynamic.Text += unit;
			_dynamicTrackbar.Unit = unit;
		}
		private void _SetDynamicTrackbarTitle()
		{
			lblDynamic.Text = "Dynamic: ";
			_dynamicTrackbar.Line1 = "Dynamic";
		}
		private decimal _GetDynamicTrackbarValue()
		{
			return _dynamicTrackbar.Value;
		}
		/// <summary>
		/// NumericUpDown throws when its value is outside Minimum..Maximum, so
		/// _SetDynamicTrackbarMinMax must run before this.
		/// </summary>
		private void _SetDynamicTrackbarValue(decimal value)
		{
			nUDDynamic.Value = value;
			_dynamicTrackbar.Value = value;
		}
		private void _SetDynamicTrackbarMinMax(decimal min, decimal max)
		{
			nUDDynamic.Minimum = min;
			nUDDynamic.Maximum = max;
			_dynamicTrackbar.Min = min;
			_dynamicTrackbar.Max = max;
		}
		/// <summary>
		/// True only when the selected test is dynamic, the trackbar is visible, and the trackbar
		/// unit matches the load type; any other load type keeps the visibility result alone.
		/// </summary>
		private bool dynCtrlsEnabled()
		{
			bool result = false;
			if (this._selectedTest != null)
			{
				TestInfo.DynamicTestTypeData dynamicTestTypeData = this._selectedTest.TypeData as TestInfo.DynamicTestTypeData;
				if (dynamicTestTypeData != null)
				{
					result = this._GetDynamicTrackbarVisible();
					switch (dynamicTestTypeData.LoadType)
					{
					case ParamType.Current:
						result = (result && this._GetDynamicTrackbarUnit().Contains("A"));
						break;
					case ParamType.Power:
						result = (result && this._GetDynamicTrackbarUnit().Contains("W"));
						break;
					case ParamType.Resistance:
						result = (result && this._GetDynamicTrackbarUnit().Contains("Ω"));
						break;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// The dynamicSet flag makes the setup run once per dynamic test, in the order visible,
		/// title, unit, bounds, default, value. A missing state or a non-dynamic test hides the
		/// controls and clears the flag, so the next dynamic test goes through setup again.
		/// </summary>
		private void enableDynTestCtrls()
		{
			FrmCBAPanel.EngineUpdateState engineUpdateState = FrmCBAPanel.EngineUpdateState.Find(this.NullableEngine, this.m_EngineUpdateStates);
			if (engineUpdateState != null && engineUpdateState.TestInfo != null)
			{
				TestInfo.DynamicTestTypeData dynamicTestTypeData = engineUpdateState.TestInfo.TypeData as TestInfo.DynamicTestTypeData;
				if (dynamicTestTypeData != null)
				{
					if (!this.dynamicSet)
					{
						this.dynamicSet = true;
						this._SetDynamicTrackbarVisible(true);
						this._SetDynamicTrackbarTitle();
						switch (dynamicTestTypeData.LoadType)
						{
						case ParamType.Current:
							this._SetDynamicTrackbarUnit("A");
							break;
						case ParamType.Power:
							this._SetDynamicTrackbarUnit("W");
							break;
						case ParamType.Resistance:
							this._SetDynamicTrackbarUnit("Ω");
							break;
						}
						decimal min;
						decimal max;
						this.GetDynamicLoadMinMax(engineUpdateState.TestInfo, dynamicTestTypeData.LoadType, out min, out max);
						this._SetDynamicTrackbarMinMax(min, max);
						// Operator precedence makes this min + max/4; for example, bounds 0.12..12
						// give a default of 0.12 + 3 = 3.12.
						this._dynamicTrackbar.SetMaxDefault(min + max / 4m);
						this._SetDynamicTrackbarValue((decimal)dynamicTestTypeData.getCurrentLoad());
						return;
					}
				}
				else
				{
					this.disableDynTestCtrls();
				}
			}
			else
			{
				this.disableDynTestCtrls();
			}
		}
		private void disableDynTestCtrls()
		{
			this.lblDynamic.Visible = false;
			this.nUDDynamic.Visible = false;
			this.btnDynamicSet.Visible = false;
			this._dynamicTrackbar.Visible = false;
			this.dynamicSet = false;
		}
		/// <summary>
		/// Current and power bounds run from zero to the engine's maximum current or maximum
		/// wattage for the test's power amp type; any other load type throws.
		/// </summary>
		private void GetDynamicLoadMinMax(TestInfo ti, ParamType type, out decimal min, out decimal max)
		{
			switch (type)
			{
			case ParamType.Current:
				min = 0m;
				max = (decimal)this.NullableEngine.MaxCurrent;
				return;
			case ParamType.Power:
			{
				double maxWattage = this.NullableEngine.GetMaxWattage(ti.PowerAmpType);
				min = 0m;
				max = (decimal)maxWattage;
				return;
			}
			// Resistance bounds are AvgVoltage over the engine's current limits, the same limits
			// checkMinMaxDynamicLoad tests against.
			case ParamType.Resistance:
				// Maximum current gives the lowest resistance: at 12 V with a current range of
				// 1..100 A, the bounds are 0.12..12 Ω.
				min = (decimal)(this.NullableEngine.AvgVoltage / this.NullableEngine.MaxCurrent);
				max = (decimal)(this.NullableEngine.AvgVoltage / this.NullableEngine.MinCurrent);
				return;
			default:
				throw new InvalidEnumArgumentException("Not supported");
			}
		}
		/// <summary>
		/// Returns false for load types not handled here. A resistance at or below zero is rejected
		/// before dividing; otherwise it is checked as the current it would draw, so 6 Ω at 12 V
		/// gives 2 A, which passes against a 1..100 A range.
		/// </summary>
		private bool checkMinMaxDynamicLoad(ParamType type, double newLoad)
		{
			bool result = false;
			switch (type)
			{
			case ParamType.Current:
				result = (newLoad >= 0.0 && newLoad <= this.NullableEngine.MaxCurrent);
				break;
			case ParamType.Power:
			{
				double maxWattage = this.NullableEngine.GetMaxWattage(this._selectedTest.PowerAmpType);
				result = (newLoad >= 0.0 && newLoad <= maxWattage);
				break;
			}
			case ParamType.Resistance:
				if (newLoad > 0.0)
				{
					double current = this.NullableEngine.AvgVoltage / newLoad;
					result = (current >= this.NullableEngine.MinCurrent && current <= this.NullableEngine.MaxCurrent);
				}
				break;
			}
			return result;
		}
		private void btnDynamicSet_Click(object sender, EventArgs e)
		{
			this.UpdateDynamicTestLoad(true);
		}
		private void onRealTimeDynamicLoadUpdate(object sender, EventArgs e)
		{
			this.UpdateDynamicTestLoad(false);
		}
		/// <summary>
		/// Applies the trackbar value only when it differs from the test's current load and passes
		/// the range check. In every other case the trackbar and numeric box are reset to the
		/// current load. The Set button passes true and the real-time trackbar update passes false,
		/// so only the button can add a note.
		/// </summary>
		private void UpdateDynamicTestLoad(bool insertNoteLabel)
		{
			FrmCBAPanel.EngineUpdateState engineUpdateState = FrmCBAPanel.EngineUpdateState.Find(this.NullableEngine, this.m_EngineUpdateStates);
			TestInfo.DynamicTestTypeData dynamicTestTypeData = engineUpdateState.TestInfo.TypeData as TestInfo.DynamicTestTypeData;
			if (dynamicTestTypeData != null)
			{
				decimal d = this._GetDynamicTrackbarValue();
				if ((double)d != dynamicTestTypeData.getCurrentLoad() && this.checkMinMaxDynamicLoad(dynamicTestTypeData.LoadType, (double)d))
				{
					// The old load is captured before setNewLoad so the note can show the change.
					double currentLoad = dynamicTestTypeData.getCurrentLoad();
					// The new load is tied to the last point index of the selected series, so the
					// change lines up with the newest plotted sample.
					dynamicTestTypeData.setNewLoad(this.chtData.SelectedSeries.Length - 1, (double)d);
					// The non-short-circuit & means ExtendedAllowed is always evaluated, even when
					// no label is wanted.
					if (Program.ExtendedAllowed(this.NullableEngine) & insertNoteLabel)
					{
						NoteData noteData = new NoteData(new Font(this.Font, FontStyle.Regular));
						noteData.AutoPlace = true;
						noteData.BackColor = Color.White;
						noteData.ForeColor = Color.Black;
						noteData.Compass = CBACompass.Auto;
						noteData.Offset = 5;
						noteData.Rounding = 0;
						noteData.VoltageNote = false;
						string unit = "";
						switch (dynamicTestTypeData.LoadType)
						{
						case ParamType.Current:
							unit = "A";
							break;
						case ParamType.Power:
							unit = "W";
							break;
						case ParamType.Resistance:
							unit = "Ω";
							break;
						}
						// Renders as, for example, "Current changed from 5A to 7.5A": {0} is the
						// load type, {1} the unit, {2} the old load and {3} the new load.
						noteData.Text = string.Format("{0} changed from {2}{1} to {3}{1}", new object[]
						{
							dynamicTestTypeData.LoadType.ToString(),
							unit,
							currentLoad,
							(double)d
						});
						// The label is anchored at the newest point of the selected series, and
						// the same indexes are stored on the note before it is shown, configured
						// and added to the test's notes.
						this.chtData.addLabel(noteData, this.chtData.SelectedSeriesIndex, this.chtData.SelectedSeries.Length - 1);
						noteData.SeriesIndex = this.chtData.SelectedSeriesIndex;
						noteData.PointIndex = this.chtData.SelectedSeries.Length - 1;
						noteData.ChartLabel.IsVisible = true;
						noteData.ConfigureLabel(false);
						engineUpdateState.TestInfo.Notes.Add(noteData);
						// The visibility of all labels is reapplied from the main form's notes
						// setting, so the new label follows the current toggle.
						this.ChtData.AllLabelsVisible = Program.g_frmMain.GetNotesVisibleChecked();
						return;
					}
				}
				else
				{
					this._SetDynamicTrackbarValue((decimal)dynamicTestTypeData.getCurrentLoad());
				}
			}
		}
		public void setNotesVisibleChecked(bool check)
		{
			this.cmNotesVisible.Checked = check;
		}
		private void cmNotesVisible_Click(object sender, EventArgs e)
		{
			// Applies the checkbox to the chart and mirrors it to the main form, so the panel and
			// the main menu stay in step.
			this.chtData.AllLabelsVisible = this.cmNotesVisible.Checked;
			Program.g_frmMain.SetNotesVisibleChecked(this.cmNotesVisible.Checked);
		}
		public void setExpectedResultsChecked(bool check)
		{
			this.cmExpectedResults.Checked = check;
		}
		public bool getExpectedResultsChecked()
		{
			return this.cmExpectedResults.Checked;
		}
		public void cmExpectedResults_Click(object sender, EventArgs e)
		{
			// The checked state follows whether the shadow was actually shown, not the click, and
			// is pushed to both the main form and this menu.
			bool shadowShown = this.ModelExpectedRangeAndShadow();
			Program.g_frmMain.SetExpectedResultsChecked(shadowShown);
			this.cmExpectedResults.Checked = shadowShown;
		}
		/// <summary>
		/// Any edit to the series name tells the main form that the panel's series changed.
		/// </summary>
		private void cmSeriesName_TextChanged(object sender, EventArgs e)
		{
			Program.g_frmMain.OnPanelSeriesUpdated();
		}
		private void cmTabClose_Click(object sender, EventArgs e)
		{
			Program.g_frmMain.mnuFileClose_Click(sender, e);
		}
		private void FileCloseAll_Click(object sender, EventArgs e)
		{
			Program.g_frmMain.FileCloseAll_Click(sender, e);
		}
		private void FileDelete_Click(object sender, EventArgs e)
		{
			Program.g_frmMain.FileDelete_Click(sender, e);
		}
		private void FileRename_Click(object sender, EventArgs e)
		{
			Program.g_frmMain.FileRename_Click(sender, e);
		}
		/// <summary>
		/// Needs an engine and a charge/discharge test, and warns the user otherwise. In the first
		/// cycle, ChargeBack presets the accumulated amp-hours to 0.325 of capacity (3.25 for a
		/// capacity of 10) and ChargeBackFull presets them to 0.99 of capacity; ChargeBack is
		/// checked first, so it wins when both are set. In every other case, the engine runs
		/// TestRecovery and the recovery start time is recorded.
		/// </summary>
		public void _TestBtnHandler()
		{
			if (this.NullableEngine == null)
			{
				Program.WarnUser(Program.g_frmMain, "no engine to operate on");
				return;
			}
			TestInfo.ChargeDischargeTestTypeData chargeDischargeTestTypeData = this._testInfo.TypeData as TestInfo.ChargeDischargeTestTypeData;
			if (chargeDischargeTestTypeData == null)
			{
				Program.WarnUser(Program.g_frmMain, "should run a charge discharge test");
				return;
			}
			if (chargeDischargeTestTypeData.ChargeBack && chargeDischargeTestTypeData.CurrentCycles == 0)
			{
				this._ampHrsAccum = 0.325 * (double)this._testInfo.BatteryCapacity;
				return;
			}
			if (chargeDischargeTestTypeData.ChargeBackFull && chargeDischargeTestTypeData.CurrentCycles == 0)
			{
				this._ampHrsAccum = 0.99 * (double)this._testInfo.BatteryCapacity;
				return;
			}
			this.NullableEngine.TestRecovery();
			this._recoveryStartTime = DateTime.Now;
		}
	}
}
