/*
 * Decides, sample by sample, when a running battery test must stop, and feeds each new sample from
 * one, two or three units into the test record and the chart. CheckStopTest keeps its decision in
 * the shared _stopTestReason field. Most checks only record a reason, which the next call acts on
 * through _StopTest. Discharge tests with recovery and ChargeDischarge tests instead call
 * TestRecovery and stop, or start the next cycle, after a timed rest. _UpdateState_Local waits
 * until every unit has reported a sample at the same time, merges the samples through
 * SyncUpdateState, advances the amp-hour and watt-hour totals while computing the plotted point,
 * and adds it to the chart. DetectJaggies scans the selected series for repeated sudden rises and
 * raises AlarmDetectedJaggies, which _UpdateState_Local turns into a one-time dirty-contacts
 * warning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Management;
using System.Linq;
using System.Windows.Forms;

using IXMENEX;
using IXMENEX.Charting;
using C1.Win.C1Command;
using C1.Win.C1Chart;
using C1.Win.C1Input;

namespace IXMENEX
{
	partial class FrmCBAPanel : C1DockingTabPage
	{
        /// <summary>
        /// Called with one sample at a time. In the Started state it first acts on any reason
        /// already recorded, calling _StopTest and returning. Otherwise it judges the sample by the
        /// rules of the test type and leaves any new reason in _stopTestReason for the next call.
        /// The cutoff voltage comes from ti, while the type-specific settings come from
        /// _testInfo.TypeData. Temperature is only read for MPUSB power profile samples.
        /// </summary>
        private void CheckStopTest(TestInfo ti, CBAEngine eng, TestInfo.CBASample sample, SecondaryData temperature)
		{
			// belowCutoffVolt is only set in the Started branch; the other three locals are only
			// filled in the Recovery branch.
			bool belowCutoffVolt;
			TestInfo.ChargeDischargeTestTypeData chargeDischargeData;
			TestInfo.DischargeTestTypeData dischargeData;
			int recoverySeconds;
			switch (eng.TestState)
			{
				// A blown fuse on an MPUSB unit only records FuseBlown here. The recorded-reason
				// check a few lines down then stops the test within this same call.
				case TestState.Started:
					///////////////////////////////////////////////////////
					//first see if an automated stop should be requested
					///////////////////////////////////////////////////////
					//fuse
					if (eng is EngineMPUSB && (eng.Device as DeviceMPUSB).BlownFuse)
						_stopTestReason = StopReasons.FuseBlown;

					// While monitoring, every sample without a stop reason returns here, so no cutoff or type check
					// runs. MonitoringTime now holds an absolute deadline in elapsed seconds, set
					// when the cutoff was first reached, and reaching it stops the test with
					// LowVoltage.
					if (_testInfo.TypeData.isInPostMonitoring)
					{
						// The cast truncates the elapsed seconds, so a deadline of 1060 is met
						// once elapsed reaches 1060.0. An elapsed time of 1059.9 truncates to 1059
						// and does not meet it. This uses NullableEngine, not the eng argument.
						if (_testInfo.TypeData.MonitoringTime <= (int)NullableEngine.TestElapsedSeconds)
						{
							// Once the deadline passes, monitoring ends and LowVoltage is
							// recorded. The check just below sees that reason and stops the test
							// in this same call. MonitoringTime is left at zero, not at its
							// configured duration.
							_testInfo.TypeData.MonitoringTime = 0;
							_testInfo.TypeData.isInPostMonitoring = false;
							_stopTestReason = StopReasons.LowVoltage;
						}
                        else if (_stopTestReason == StopReasons.NotRecorded)
                        {
                            // During monitoring a sample with nothing recorded is not judged at
                            // all, so the cutoff count and type rules are skipped. A reason
                            // recorded meanwhile, for example a user stop, falls through and stops
                            // the test.
                            return;
                        }
					}

                    // Reaches here with any reason recorded by an earlier call, by the fuse check
                    // or by the monitoring deadline. Such a reason ends the test before the
                    // current sample is evaluated.
                    if (_stopTestReason != StopReasons.NotRecorded)
                    {
						//Reset Cutoff counter in the case the test is stopped by user, charger, maxZeroCounter or Disconnection
						//so that we don't bleed over into the next test.
						sampleUnderZeroCount = 0;
						sampleUnderCutoffCount = 0;

						// The return skips all sample checks, so the sample that arrives with a
						// pending reason never changes that reason.
						_StopTest(_stopTestReason);
						return;
					}

					//conditions triggered by sample

					//check if this sample has reached our cutoff
					if (sample.Voltage <= ti.TestCutoffVolts)
						sampleUnderCutoffCount++;
					else
						sampleUnderCutoffCount = 0;

					// A cutoff needs three consecutive samples at or below TestCutoffVolts and at
					// least 3 seconds of test time. With a cutoff of 10.5 V, readings of 10.4,
					// 10.3 and 10.5 V count 1, 2 and 3 and trip it on the third. A reading of 10.6
					// V in between resets the count to zero.
					belowCutoffVolt = sampleUnderCutoffCount >= 3 && eng.TestElapsedSeconds >= 3;

					// type specific
					switch (_testInfo.TypeData.Type)
					{
						// Within this case later assignments override earlier ones. A Mission Done
						// can become LowVoltage, and either can be replaced by a pass or fail
						// reason when PassFail is on.
						case TestType.Discharge:
							{
								TestInfo.DischargeTestTypeData dtd = (TestInfo.DischargeTestTypeData)_testInfo.TypeData;

								// Mission discharges end as Done once the sample time reaches
								// MinTime. Even so, a cutoff reached in the same sample still
								// takes the monitoring path below.
								if (dtd.Mission)
								{
									if (sample.Time >= dtd.MinTime)
										_stopTestReason = StopReasons.Done;
								}

								if (belowCutoffVolt)
								{
									//cutoff voltage reached
									if (_testInfo.TypeData.MonitoringTime > 0)
									{
                                        // Converts the configured monitoring duration into an
                                        // absolute deadline. With MonitoringTime 120 and 3600.4
                                        // elapsed seconds, the deadline becomes 3600 + 120 = 3720.
                                        // The early return leaves the reason unrecorded, so the
                                        // test keeps running through the monitoring branch above.
                                        _testInfo.TypeData.MonitoringTime = (int)NullableEngine.TestElapsedSeconds + _testInfo.TypeData.MonitoringTime;

                                        _testInfo.TypeData.isInPostMonitoring = true;

                                        UpdateStatusText("Monitoring");
                                        return;
									}
									else
									{
										// Without post-cutoff monitoring, the cutoff records
										// LowVoltage directly.
										_stopTestReason = StopReasons.LowVoltage;
									}
								}

								// The last chart series is the one whose label receives the pass
								// or fail text below.
								IXMENEX.Charting.ICBASeries series = chtData.getSeries(chtData.NumSeries - 1);

								// The capacity percentage is accumulated amp-hours over
								// BatteryCapacity times 100. With 8.5 Ah from a 10 Ah battery that
								// is 85%, so a Threshold of 80 passes when
								// stopAfterCapacityThreshold is set. The reason is PassLowV if
								// this sample is at or below cutoff, else PassEnd. The "(PASSED"
								// marker is then read by the block below.
								if (dtd.PassFail && dtd.PassFailType != ParamType.Resistance && dtd.Threshold <= _ampHrsAccum / _testInfo.BatteryCapacity * 100 && dtd.stopAfterCapacityThreshold)
								{
									_stopTestReason = (sample.Voltage <= ti.TestCutoffVolts) ? StopReasons.PassLowV : StopReasons.PassEnd;
									_testInfo.Description += "(PASSED";
								}

								// Runs for any reason recorded in this call once PassFail is on,
								// so a LowVoltage or Done stop is also graded. The suffix closes
								// the marker's parenthesis. With 8.5 Ah and 10 Ah capacity it is
								// ", 8.50 Ah, 85.0%)".
								if (dtd.PassFail && _stopTestReason != StopReasons.NotRecorded)
								{
									double capacityPercent = (_ampHrsAccum / _testInfo.BatteryCapacity) * 100.0;
									string str = ", " + string.Format("{0} Ah, {1}%)", _ampHrsAccum.ToString("#,##0.00"), capacityPercent.ToString("0.0"));

									int pos = _testInfo.Description.IndexOf("(PASSED", StringComparison.Ordinal);
									if (pos != -1)
									{//passed
										_testInfo.Description = _testInfo.Description.Remove(pos);
										_testInfo.Description += "(PASSED";

										// The label only changes if it holds the full "(PASSED)".
										// Its closing parenthesis is dropped so that the suffix
										// closes it.
										pos = series.Label.IndexOf("(PASSED)", StringComparison.Ordinal);
										if (pos != -1)
										{
											series.Label = series.Label.Remove(pos);
											series.Label += "(PASSED";
										}

										// A pass overrides whatever reason was recorded, including
										// LowVoltage and Done, choosing between PassLowV and
										// PassEnd as above.
										_stopTestReason = (sample.Voltage <= ti.TestCutoffVolts) ? StopReasons.PassLowV : StopReasons.PassEnd;
									}
									else
									{//failed
										// No marker means a fail. The description gets " (FAIL"
										// and the label "(FAIL" without a leading space, and the
										// reason becomes Fail whatever it was before.
										series.Label += "(FAIL";
                                        _testInfo.Description += " (FAIL";
										_stopTestReason = StopReasons.Fail;
									}

									series.Label += str;
                                    _testInfo.Description += str;
								}

								// With recovery enabled the stop is deferred. TestRecovery is
								// called and the start time noted. Once the engine reports
								// TestState.Recovery, the branch below waits RecoveryDur seconds
								// from this time and then stops with the recorded reason.
								if (dtd.Recovery && _stopTestReason != StopReasons.NotRecorded)
								{
									eng.TestRecovery();
									_recoveryStartTime = DateTime.Now;
									return;
								}
								break;
							}

						// Checks run in priority order and only one can apply per sample. Current
						// limiting gives OverPower, a cutoff gives LowVoltage, and otherwise a
						// base target current above CutoffCurrent gives Done.
						case TestType.PowerProfile:
							{
								TestInfo.PowerProfileTestTypeData testSpecificData = (TestInfo.PowerProfileTestTypeData)_testInfo.TypeData;

								if (eng.Device.CurrentLimited)
								{
									_stopTestReason = StopReasons.OverPower;
								}
								else if (belowCutoffVolt)
								{
									_stopTestReason = StopReasons.LowVoltage;

									// At a low-voltage stop, MPUSB engines keep a copy of this
									// sample. When g_directTEMP is set, the copy uses the averaged
									// raw external temperature instead of the sample's own
									// temperature.
									bool isTypeMPUSB = eng is EngineMPUSB;
									if (isTypeMPUSB)
									{
										double tmpSampleTemp = sample.Temperature;
										if (Program.g_directTEMP)
										{
											tmpSampleTemp = temperature.avgExternalTempRaw;
										}
										((EngineMPUSB)eng).LastPowerProfileSample = new TestInfo.CBASample(sample.Time, sample.Voltage, sample.Current, tmpSampleTemp);
									}
									
								}
							    else if (eng.LastBaseTargetCurrent > testSpecificData.CutoffCurrent)
								{
									_stopTestReason = StopReasons.Done;
								}
								break;
							}

						// Every check here needs a Charger. Without one, no reason is ever
						// recorded for ChargeDischarge tests in this method. Within a phase, the
						// last matching check decides the reason.
						case TestType.ChargeDischarge:
						{
							TestInfo.ChargeDischargeTestTypeData testSpecificData = (TestInfo.ChargeDischargeTestTypeData)_testInfo.TypeData;

							// In the charge phase the min-charge-current check carries its state
							// across samples in the _cd ref fields. Then follow maximum voltage, a
							// switch in A or B once sample time reaches IgnoreTime, maximum charge
							// and charge-back.
							if(Charger != null)
							{
								if(testSpecificData.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Charge)
								{
									//check if charge phase ended
									CheckMinChargeCurrent(
										ref _cdUnderAboveThreshSW
										,ref _cdAboveMinThresh
										,ref _cdIgnoreTimeCounter
										,testSpecificData.MinChargeAmpsEnabled
										,testSpecificData.MinChargeAmps
										,testSpecificData.IgnoreTime
									);

									//CD:Charge max voltage
									if(sample.Voltage >= testSpecificData.MaxVoltage)
									{
										_stopTestReason = StopReasons.CDOverVolt;
									}

									//check if switch not in A or B
									if(Charger.InA || Charger.InB)
									{
										if(sample.Time >= testSpecificData.IgnoreTime)
										{
											_stopTestReason = StopReasons.CDInAInB;
										}
									}

									//PCD4: Charge max charge capacity
									if(testSpecificData.MaxChargeEnabled)
									{
										// MaxChargeUnits must not be null when MaxChargeEnabled is
										// set, since Equals is called on it. Unit names match
										// without regard to case. Any other unit string disables
										// the limit.
										if (testSpecificData.MaxChargeUnits.Equals("AmpHrs", StringComparison.OrdinalIgnoreCase))
										{
											if(_ampHrsAccum >= testSpecificData.MaxCharge)
											{
												_stopTestReason = StopReasons.MaxCharge;
											}
										}
										else if(testSpecificData.MaxChargeUnits.Equals("Minutes", StringComparison.OrdinalIgnoreCase))
										{
											double maxDurMS = testSpecificData.MaxCharge * 60 * 1000;
											if (testSpecificData.CurrentPhaseElapsedTime >= maxDurMS)
											{
												_stopTestReason = StopReasons.MaxCharge;
											}
										}
										else if(testSpecificData.MaxChargeUnits.Equals("Seconds", StringComparison.OrdinalIgnoreCase))
										{
											double maxDurMS = testSpecificData.MaxCharge * 1000;
											if (testSpecificData.CurrentPhaseElapsedTime >= maxDurMS)
											{
												_stopTestReason = StopReasons.MaxCharge;
											}
										}
									}

									// Charge-back only applies while CurrentCycles is 0, and
									// ChargeBack is tested before ChargeBackFull. For a 20 Ah
									// battery, ChargeBack finishes at 6.6 Ah (33%) and
									// ChargeBackFull at 19.8 Ah (99%), both as Done.
									if (testSpecificData.ChargeBack || testSpecificData.ChargeBackFull)
									{
										if (testSpecificData.CurrentCycles == 0)
										{
											Program.g_Logger.DebugAssert(testSpecificData.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Charge, "chargeback should be in charge phase");
											if (testSpecificData.ChargeBack && (_ampHrsAccum >= (_testInfo.BatteryCapacity * 0.33)))
											{
												Program.g_Logger.WriteLine(String.Format("Charge Back: Finished test: {0}Ah is within 33% of {1}", _ampHrsAccum, _testInfo.BatteryCapacity));
												_stopTestReason = StopReasons.Done;
											}
											else if (testSpecificData.ChargeBackFull && (_ampHrsAccum >= (_testInfo.BatteryCapacity * 0.99)))
											{
												Program.g_Logger.WriteLine(String.Format("Charge Back: Finished test: {0}Ah is within 99% of {1}", _ampHrsAccum, _testInfo.BatteryCapacity));
												_stopTestReason = StopReasons.Done;
											}
										}
									}
								}
								//end phase

								if ( testSpecificData.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Discharge )
								{
									// In the discharge phase a cutoff gives CDBelowVolt.
									// MaxDischargeTime is in seconds: 3600 becomes 3,600,000 ms
									// against the phase's elapsed milliseconds.
									if(belowCutoffVolt)
									{
										_stopTestReason = StopReasons.CDBelowVolt;
									}

									if(testSpecificData.MaxDischargeTimeEnabled)
									{
										double maxDurMS = testSpecificData.MaxDischargeTime * 1000;
										if (testSpecificData.CurrentPhaseElapsedTime >= maxDurMS )
										{
											Program.g_Logger.WriteLine(String.Format("Stopped test due to Max discharge time reached: {0}ms >= {1}ms", testSpecificData.CurrentPhaseElapsedTime, maxDurMS));
											_stopTestReason = StopReasons.MaxDischargeTime;
										}
									}
								}
								//end CDH phase
							}

							// Any reason from either phase starts a recovery rest instead of a
							// direct stop. The Recovery branch then picks RecoveryAfterCharge or
							// RecoveryAfterDischarge and afterwards stops or runs the next cycle.
							if (	_stopTestReason != StopReasons.NotRecorded)
							{
								eng.TestRecovery();
								_recoveryStartTime = DateTime.Now;
								return;
							}
							break;
						}

						
						// LowVoltage is assigned first, so a non-looping discharge whose EndTime
						// has been reached in the same sample ends as Done instead.
						case TestType.MultipleDischarge:
							{
								TestInfo.MultipleDischargeTestTypeData testSpecificData = (TestInfo.MultipleDischargeTestTypeData)_testInfo.TypeData;

								if (belowCutoffVolt)
								{
                                    _stopTestReason = StopReasons.LowVoltage;
                                }

								// A looping discharge never ends as Done here; only the cutoff can
								// stop it.
								if (testSpecificData.EndTime <= sample.Time && testSpecificData.Loop == false)
								{
									//The current discharge cycle has ended and we are done with the test
                                    _stopTestReason = StopReasons.Done;
								}

								break;
							}
						// Done needs a sample time strictly past TestLength. A cutoff in the same
						// sample overrides it with LowVoltage.
						case TestType.QuickTest:
							{
								TestInfo.QuickTestTypeData testSpecificData = (TestInfo.QuickTestTypeData)_testInfo.TypeData;

								if (sample.Time > testSpecificData.TestLength)
								{
									_stopTestReason = StopReasons.Done;
								}

								if (belowCutoffVolt)
								{
									_stopTestReason = StopReasons.LowVoltage;
								}

								break;
							}

						// Done after MaxTime applies with or without charging. The charging checks
						// that follow can replace it, and the last one to match decides the
						// reason.
						case TestType.ChargeMonitor:
							{
								TestInfo.ChargeMonitorTestTypeData testSpecificData = (TestInfo.ChargeMonitorTestTypeData)_testInfo.TypeData;
								if (sample.Time > testSpecificData.MaxTime)
								{
									_stopTestReason = StopReasons.Done;
								}

								// The charging checks only run when charging is allowed and a
								// Charger exists.
								if(testSpecificData.AllowCharge && Charger != null){

									//PCM2: stop (charge monitor) test if switch goes to A or B
									if( testSpecificData.MaxVoltageEnabled && sample.Voltage >= testSpecificData.MaxVoltage )
									{
										Program.g_Logger.WriteLine(String.Format("Stopping test due to max voltage reached: {0}V (engine: {1}V)",testSpecificData.MaxVoltage,sample.Voltage));
										_stopTestReason = StopReasons.CDOverVolt;
									}
									// Unlike the ChargeDischarge charge phase, a switch in A or B
									// stops this test at once, with no ignore time.
									if(Charger.InA || Charger.InB)
									{
										_stopTestReason = StopReasons.CDInAInB;
									}

									// The helper only recognises the exact strings "AmpHrs" and
									// "Minutes"; any other unit leaves the reason unchanged.
									_StopTestOnMaxDurExceeded(eng,
										testSpecificData.MaxChargeDurEnabled,
										testSpecificData.MaxChargeDurUnit,
										testSpecificData.MaxChargeDur,
										StopReasons.Done);

									//test cutoff current
									if(testSpecificData.CutoffCurrentEnabled)
									{
										// An ignore time of 0 lets the cutoff-current state in the
										// _cm fields start from the first sample.
										CheckMinChargeCurrent(
											ref _cmUnderAboveThreshSW
											,ref _cmAboveMinThresh
											,ref _cmIgnoreTimeCounter
											,testSpecificData.CutoffCurrentEnabled
											,testSpecificData.CutoffCurrent
											,0
										);
									}
								}
								
								break;
							}

						// A reached maximum duration records Done, but a cutoff in the same sample
						// replaces it with LowVoltage. The constant resistance case below follows
						// the same order.
						case TestType.ConstantPower:
							{
								TestInfo.ConstantPowerTestTypeData testSpecificData = (TestInfo.ConstantPowerTestTypeData)_testInfo.TypeData;
								_StopTestOnMaxDurExceeded(eng,
									testSpecificData.MaxDurEnabled,
									testSpecificData.MaxDurUnit,
									testSpecificData.MaxDur,
									StopReasons.Done);

								if (belowCutoffVolt)
								{
									_stopTestReason = StopReasons.LowVoltage;
								}

								break;
							}
						// Same order as constant power: the duration limit first, then a cutoff
						// overrides it.
						case TestType.ConstantResistance:
							{
								TestInfo.ConstantResistanceTestTypeData testSpecificData = (TestInfo.ConstantResistanceTestTypeData)_testInfo.TypeData;
								_StopTestOnMaxDurExceeded(eng,
									testSpecificData.MaxDurEnabled,
									testSpecificData.MaxDurUnit,
									testSpecificData.MaxDur,
									StopReasons.Done);

								if (belowCutoffVolt)
								{
									_stopTestReason = StopReasons.LowVoltage;
								}
								break;
							}

						// Here the cutoff wins by leaving the case at once, so the amount checks
						// never run in that sample.
						case TestType.TimedDischarge:
							{
								TestInfo.TimedDischargeTestTypeData testSpecificData =
									(TestInfo.TimedDischargeTestTypeData)_testInfo.TypeData;
								if (belowCutoffVolt)
								{
									_stopTestReason = StopReasons.LowVoltage;
									break;
								}

								// Each unit compares a different quantity against dischargeAmount.
								// An unknown unit value matches no case and never ends the test.
								switch (testSpecificData.dischargeUnits)
								{
									case TestInfo.TimedDischargeTestTypeData.unitType.AmpHours:
										if (this._ampHrsAccum >= testSpecificData.dischargeAmount)
											_stopTestReason = StopReasons.Done;
										break;
									case TestInfo.TimedDischargeTestTypeData.unitType.WattHours:
										if (this._wattHrsAccum >= testSpecificData.dischargeAmount)
											this._stopTestReason = StopReasons.Done;
										break;
									case TestInfo.TimedDischargeTestTypeData.unitType.Seconds:
										if ((double)sample.Time >= testSpecificData.dischargeAmount)
											this._stopTestReason = StopReasons.Done;
										break;
									// Minutes are turned into seconds before comparing: a
									// dischargeAmount of 30 ends the test once sample time reaches
									// 1800.
									case TestInfo.TimedDischargeTestTypeData.unitType.Minutes:
										if ((double)sample.Time >= testSpecificData.dischargeAmount * 60.0)
											this._stopTestReason = StopReasons.Done;
										break;
									// Percent compares accumulated amp-hours with endingCapacity
									// rather than with dischargeAmount.
									case TestInfo.TimedDischargeTestTypeData.unitType.Percent:
										if (this._ampHrsAccum >= testSpecificData.endingCapacity)
											this._stopTestReason = StopReasons.Done;
										break;
								}
								break;
							}

						// Cycles completed are sample time over one on-plus-off period. With
						// PeriodOn 30, PeriodOff 30 and MaxCycles 10, the test is Done at time
						// 600, since 600 / 60 = 10.
						case TestType.DutyCycle:
						{
							//PD1: stop duty cycle test at number of cycles
							TestInfo.DutyCycleTestTypeData testSpecificData = (TestInfo.DutyCycleTestTypeData)_testInfo.TypeData;
							// The sample.Time > 0 guard keeps the first sample at time zero from
							// being weighed against MaxCycles.
							if(	testSpecificData.MaxCyclesEnabled
								&& sample.Time > 0
								&& ((sample.Time / (testSpecificData.PeriodOn + testSpecificData.PeriodOff)) >= testSpecificData.MaxCycles)
							)
							{
								_stopTestReason = StopReasons.Done;
							}

							if (belowCutoffVolt)
							{
								_stopTestReason = StopReasons.LowVoltage;
							}
							break;
						}

						// Test types without their own case stop only on the cutoff.
						default:
							{
								if (belowCutoffVolt)
								{
									_stopTestReason = StopReasons.LowVoltage;
								}
								break;
							}
					}
					// Reasons recorded in this branch take effect on the next call, through the
					// recorded-reason check at the top of the Started case.
					break;

				//////////////////////////
				// TestState.Recovery::
				//////
				case TestState.Recovery:
					// Type data that is not ChargeDischarge is read as DischargeTestTypeData, so
					// it must be of that type whenever the engine reaches recovery.
					chargeDischargeData = _testInfo.TypeData as TestInfo.ChargeDischargeTestTypeData;
					dischargeData = _testInfo.TypeData as TestInfo.DischargeTestTypeData;
					recoverySeconds = 0;
					// For ChargeDischarge the rest length depends on the phase that just ended:
					// RecoveryAfterDischarge or RecoveryAfterCharge.
					if (chargeDischargeData == null)
					{ // discharge
						recoverySeconds = dischargeData.RecoveryDur;

					}
					else if (chargeDischargeData.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Discharge)
					{
						recoverySeconds = chargeDischargeData.RecoveryAfterDischarge;
					}
					else
					{
						recoverySeconds = chargeDischargeData.RecoveryAfterCharge;
					}
                    
                    // Measured on the wall clock from _recoveryStartTime. With a rest of 300
                    // seconds, the stop happens on the first call at least 300 seconds after
                    // recovery began. A rest of 0 stops on the first Recovery call.
                    if (DateTime.Now >= _recoveryStartTime.AddSeconds(recoverySeconds))
					{
                        //Reset Cutoff counter in the case the test is stopped by user, charger, maxZeroCounter or Disconnection
                        //so that we don't bleed over into the next test.
                        sampleUnderZeroCount = 0;
                        sampleUnderCutoffCount = 0;

						// Stops with the reason recorded before the rest, and clears both cutoff
						// counters first.
						_StopTest(_stopTestReason);

						// ChargeDischarge tests then either end as Done, when no cycles remain, or
						// move on to the next cycle through ChargeDischargeNextCycle.
						if (chargeDischargeData != null)
						{
							if (chargeDischargeData.CurrentCycles <= 0)
							{
                                sampleUnderZeroCount = 0;
                                sampleUnderCutoffCount = 0;
                                _StopTest(StopReasons.Done);
							}
							else
							{
								ChargeDischargeNextCycle();
							}
						}
					}
					break;
            }
		}

        /// <summary>
        /// Stop Test with @reason if current discharging / charging duration exceeds @maxDur.
        /// @maxDurUnit specifies the units for @maxDur - either AmpHrs or Minutes.
        /// </summary>
		private void _StopTestOnMaxDurExceeded(CBAEngine eng, bool maxDurEnabled, string maxDurUnit, double maxDur, StopReasons stopReason)
        {
            // Only records the reason and never stops the test itself. When disabled, or when the
            // unit is neither string, nothing happens.
            if (maxDurEnabled)
            {
                // Despite the name, "AmpHrs" limits accumulated charge: with maxDur 5 the reason
                // is set once _ampHrsAccum reaches 5.0.
                if (maxDurUnit == "AmpHrs")
                {
                    if (_ampHrsAccum >= maxDur)
                    {
                        Program.g_Logger.WriteLine(String.Format("Stopped test due to Max charge capacity reached: {0}Ah >= {1}Ah", _ampHrsAccum, maxDur));
                        _stopTestReason = stopReason;
                    }
                }
                else if (maxDurUnit == "Minutes")
                {
                    // Minutes are compared against the engine's total elapsed seconds. A maxDur of
                    // 45 gives a limit of 2700 s.
                    if (eng.TestElapsedSeconds >= (maxDur * 60))
                    {
                        Program.g_Logger.WriteLine(String.Format("Stopped test due to Max charge duration reached: {0}s >= {1}s", eng.TestElapsedSeconds, (maxDur * 60)));
                        _stopTestReason = stopReason;
                    }
                }
            }
        }

		/// <summary>
		/// Handles one update from an engine. It waits until all units have a matching sample and
		/// refreshes the status display. For a running test it merges the units' samples, advances
		/// the totals, computes the chart point and appends it to the series for the current test.
		/// Any exception goes to Program.ErrorHandler.
		/// </summary>
		private void _UpdateState_Local(double voltage,
										double current,
										TestInfo.CBASample lastsample,
										TestInfo.CBASample sample,
										double[] cells,
										double internalTempC,
										double internalTempF,
										double externalTempC,
										double externalTempF,
										ref EngineUpdateState updateState)
        {
            // These two early returns come before the thread priority is raised, so they need no
            // restore.
            if (IsDisposed)
                return;

            // With several units, nothing happens until every unit has reported the same number of
            // samples at the same time.
            if (!RetrievedSamplesFromAllEngines())
            {
                return;
            }

            #region raise process thread priority level
            //when possible, raise the thread to avoid delays while it is in a syncronized UI call.

            if (!Program.g_DisablePriorityChange)
            {
                // The priority is set on the operating-system thread whose id matches the calling
                // thread. The finally block sets it back to Normal, whatever it was before.
                foreach (ProcessThread thread in Process.GetCurrentProcess().Threads)
                {
                    if (thread.Id == AppDomain.GetCurrentThreadId())
                    {
                        thread.PriorityLevel = ThreadPriorityLevel.TimeCritical;
                    }
                }
            }
            #endregion

            object updatePending_mutex = new object();
            
            try
			{
                #region UpdateStatusText not on test
                // With no sample and no running test, only the live readings are shown, with the
                // raw current and no update state.
                if (sample == null){
                    if(!TestRunning()){
                        UpdateStatusText(voltage, current, externalTempF, externalTempC, null);

                        return;
                    }
                }

                // A missing sample during a running test, or an update state without test data,
                // ends the call here. The finally block still restores the priority.
                if (sample == null || updateState.TestInfo == null)
                    return;

                // Saves whenever the sample time is an exact multiple of 3600, for example 3600
                // and 7200 seconds, and also at time 0.
                if (TestRunning() && (sample.Time % 3600) == 0)
                {
                    Save(true);
                }

                #endregion

                TestInfo.CBASample sampleToStore = sample;
                //"last sample" is used for plotting line segments between the two samples, in order to draw the average line between the quantized data points.
                //If our test info has samples, just use the last one in it. Fall back to getting from engine.
                TestInfo.CBASample lastSampleForPlotting = (_testInfo.Samples.Count >= 1 && OperatingMultipleUnits()) ? _testInfo.Samples[_testInfo.Samples.Count - 1] : lastsample;

                String errorMsg;
                // For a single unit this leaves sampleToStore unchanged. For several units it
                // replaces it with the merged sample. A voltage mismatch records Disconnected, and
                // CheckStopTest acts on that on its next call.
                if (!SyncUpdateState(updateState, ref sampleToStore, out errorMsg)){
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, errorMsg);
                    Program.WarnUser(Program.g_frmMain, "Stopping the test due to voltage readings not matching between units");

                    _stopTestReason = StopReasons.Disconnected;
                    return;
                }

                // The status shows the voltage argument but the merged current, so with several
                // units it shows the summed current.
                UpdateStatusText(voltage, sampleToStore.Current, externalTempF, externalTempC, updateState);
                UpdatePCBTempStatus(internalTempC, internalTempF);


                
                lock (updatePending_mutex)
				{
					double x = 0, y = 0;
					double yValue2 = 0.0;
					bool addedSample = false;

                    // CalcXValue receives both totals by reference, and CalcYValue is passed the
                    // watt-hour total after that call. The order of these two lines matters.
                    x = CalcXValue(lastSampleForPlotting, sampleToStore, _testInfo, ref _ampHrsAccum, ref _wattHrsAccum);
					y = CalcYValue(sampleToStore, _testInfo, _wattHrsAccum);

					//
					//find the second value needed for plotting chart (if any)
					//
					TestType testTypeEnum = _testInfo.TypeData.Type;
					// Chooses an optional second value for the series' sub series. Types not
					// listed here plot no second value.
					switch (testTypeEnum)
					{
						case TestType.Discharge:
                            {
                                // Temperature is in the display unit and is only plotted when
                                // GraphTemp is set and the value is below 999.
                                yValue2 = Program.g_AppSettings.DisplayFahrenheit ? externalTempF : externalTempC;
                                addedSample = (((TestInfo.DischargeTestTypeData)_testInfo.TypeData).GraphTemp && yValue2 < 999);
							    break;
                            }
                        case TestType.ChargeMonitor:
                            {
                                //test it allows charge
                                TestInfo.ChargeMonitorTestTypeData testData = _testInfo.TypeData as TestInfo.ChargeMonitorTestTypeData;
                                // yValue2 is still 0 at this point, so the below-999 test passes
                                // and GraphTemp or AllowCharge alone decides. Temperature is
                                // preferred over the current argument.
                                addedSample = testData != null && ( (testData.GraphTemp && yValue2 < 999) || testData.AllowCharge);

                                //poll the data we need to plot
                                if (testData != null && addedSample)
                                {
                                    if (testData.GraphTemp && yValue2 < 999)
                                    {
                                        yValue2 = Program.g_AppSettings.DisplayFahrenheit ? externalTempF : externalTempC;
                                    }
                                    else if (testData.AllowCharge)
                                    {
                                        yValue2 = current;
                                    }
                                }

                                break;
                            }
						case TestType.ChargeDischarge:
                            {
                                TestInfo.ChargeDischargeTestTypeData testData = _testInfo.TypeData as TestInfo.ChargeDischargeTestTypeData;
                                if (testData != null)
                                {
                                    // Current is graphed only outside the discharge phase. If
                                    // GraphTemp is set, temperature is plotted instead of current,
                                    // again with yValue2 still 0 during the test.
                                    addedSample = (testData.GraphCurrent && testData.CurrentPhase != TestInfo.ChargeDischargeTestTypeData.Phase.Discharge) || (testData.GraphTemp && yValue2 < 999);
                                }
                                if (addedSample)
                                {
                                    if (testData.GraphTemp)
                                    {
                                        yValue2 = Program.g_AppSettings.DisplayFahrenheit ? externalTempF : externalTempC;
                                    }
                                    else
                                    {
                                        yValue2 = current;
                                    }
                                }

							    break;
                            }
						case TestType.Dynamic:
                            {
                                // The flag is computed before yValue2 is assigned, so only
                                // GraphTemp decides it.
                                addedSample = (((TestInfo.DynamicTestTypeData)_testInfo.TypeData).GraphTemp && yValue2 < 998);
                                yValue2 = Program.g_AppSettings.DisplayFahrenheit ? externalTempF : externalTempC;
							    break;
                            }
					}

                    //
                    //add the new sample
					//
					int numSensors = 0;
					// Finds the index of the series that receives this sample by walking every
					// test except the last. Each adds one series, plus one per battery cell when
					// it has a cell reader. For earlier tests with a 4-cell reader and with none,
					// the index is 5 + 1 = 6; a single test gives 0.
					for (int i = 0; i < _tests.Count - 1; i++)
					{
						if (_tests[i].CellReaderSerial != 0)
						{
							numSensors += _tests[i].BatteryCells;
						}
						numSensors++;
					}

					// Nothing is plotted if the chart does not yet hold a series at that index.
					// The modified flag is set either way.
					if (numSensors < chtData.NumSeries)
					{
						double passLine = 0;

						//A. add the current sample into the underlying ChtData - discharge and powerprofile tests
						TestInfo.DischargeTestTypeData dischargeTestSpecificData = null;
						TestInfo.PowerProfileTestTypeData ppTestSpecificData = null;
						if(_testInfo.TypeData != null) {
							dischargeTestSpecificData = _testInfo.TypeData as TestInfo.DischargeTestTypeData;
							ppTestSpecificData = _testInfo.TypeData as TestInfo.PowerProfileTestTypeData;
						}
						if (dischargeTestSpecificData != null)
						{
							// Once x passes the pass line, the " (PASSED)" marker is added to the
							// label and description only once, guarded by Contains. CheckStopTest
							// later rewrites it with the capacity figures.
							passLine = dischargeTestSpecificData.GetPassLine(_testInfo);
							if (dischargeTestSpecificData.PassFail && x > passLine)
							{
								if (!chtData.getSeries(numSensors).Label.Contains("(PASSED"))
								{
									chtData.getSeries(numSensors).Label += " (PASSED)";
									_testInfo.Description += " (PASSED)";
									_SetSecondaryStatus("PASS");
								}
							}
						}
						if (ppTestSpecificData != null)
						{
							// Power profile points are re-plotted from the stored samples,
							// catching up every sample the series lacks. The first stored sample
							// is paired with an all-zero previous sample. The samples were already
							// counted in the test's totals above, so the re-plot sums into its own.
							double ampHrsReplot = 0, wattHrsReplot = 0;
							// Catches up on every stored sample the series lacks. With 5 stored
							// samples and 3 plotted points it plots indices 3 and 4, each paired
							// with the stored sample before it. The current sample's x and y from
							// above are not used for power profiles.
							while (_testInfo.Samples.Count > chtData.getSeries(numSensors).Length)
							{
								int newIndex = chtData.getSeries(numSensors).Length;
								TestInfo.CBASample last;
								if (newIndex == 0)
								{
									last = new TestInfo.CBASample(0, 0, 0, 0);
								}
								else
								{
									last = _testInfo.Samples[newIndex - 1];
								}
								// The re-plot totals start at zero on each call, so y2 only
								// reflects the samples plotted in this call.
								double x2 = CalcXValue(last, this._testInfo.Samples[newIndex], _testInfo, ref ampHrsReplot, ref wattHrsReplot);
								double y2 = CalcYValue(this._testInfo.Samples[newIndex], _testInfo, wattHrsReplot);
								chtData.getSeries(numSensors).addXY(x2, y2);
							}
						}
						else
						{

							//B. all other tests add the sample to the series at index numSensors,
							//plus the second value onto its sub series when one is plotted.
							chtData.getSeries(numSensors).addXY(x, y);
							if (addedSample)
							{
								chtData.getSeries(numSensors).SubSeries.addXY(x, yValue2);
							}
						}
					}

					// Marks the panel as changed so the test data counts as unsaved.
					_bModified = true;
				}

				// Warns at most once while NotWarnedAboutDirtyContactsYet stays false. The alarm
				// is cleared before the warning is shown.
				if (AlarmDetectedJaggies && Program.g_AppSettings.WarnOnNoisyDischargeLine && NotWarnedAboutDirtyContactsYet)
				{
					ClearAlarmDetectedJaggies();
					string msg = "You may have dirty contacts either on the battery terminal, the CBA's power-pole terminals, or the terminals of your cabling. This voltage fluttering is also sometimes caused by faulty or worn down cabling. Try cleaning your contacts and the problem should go away. If not, make a new cable. A good way to prove the problem is due to poor contact is to run a high current test, and while the test is running jiggle the cable - as you jiggle the cable you will notice the voltage move.";
					Program.WarnUser(Program.g_frmMain, msg);
					RefreshTestData();
					NotWarnedAboutDirtyContactsYet = false;
				}
			}
			catch (Exception ex)
			{
				// Errors are handed to the program's handler instead of reaching the engine update
				// caller.
				Program.ErrorHandler(ex);
			}
			finally
			{
            #region Restore process thread priority level
            // Runs on every return taken inside the try, including the status-only and
            // sync-failure paths.
            if (!Program.g_DisablePriorityChange)
            {
                foreach (ProcessThread thread in Process.GetCurrentProcess().Threads)
                {
                    if (thread.Id == AppDomain.GetCurrentThreadId())
                    {
                        thread.PriorityLevel = ThreadPriorityLevel.Normal;
                    }
                }
            }
            #endregion
			}
        }

        


        /// <summary>
        /// Update the status boxes' (digital voltmeter) PCB / internal temperature
        /// </summary>
        /// <param name="internalTempC"></param>
        /// <param name="internalTempF"></param>
		private void UpdatePCBTempStatus(double internalTempC, double internalTempF)
        {
            // Shows the board temperature with two decimals, in °F when DisplayFahrenheit is set
            // and in °C otherwise. When DisplayPCBTemperature is off, nothing is updated.
            if (Program.g_AppSettings.DisplayPCBTemperature)
            {
                string intemp   = internalTempC.ToString("0.00");
                string intempU = "°C ";
                
                if (Program.g_AppSettings.DisplayFahrenheit)
                {
                    intemp = internalTempF.ToString("0.00");
                    intempU = "°F ";
                }

                _VoltageNow.SetPCBTemperatureUnit(intempU);
                _VoltageNow.SetFieldValueAndShow(intempU, intemp);
            }
        }

        /// <summary>
        /// A single unit is always ready. Otherwise units 2 and 3, when present, must have test
        /// data and the same sample count as the first unit. Only then are the counts above zero
        /// and the last sample times within 0.001 of each other. Counts of 12 and 12 at times 12.0
        /// and 11.0 still return false.
        /// </summary>
        private bool RetrievedSamplesFromAllEngines()
        {
            if (!OperatingMultipleUnits())
            {
                return true;
            }

            // These null checks must come first, because the second pass below reads Samples on
            // every update state without checking it.
            if (NullableEngine2 != null)
            {
                if (m_EngineUpdateStates[0].TestInfo == null
                    || m_EngineUpdateStates[1].TestInfo == null
                    || m_EngineUpdateStates[0].TestInfo.Samples.Count != m_EngineUpdateStates[1].TestInfo.Samples.Count
                    )
                {
                    return false;
                }
            }

            if (NullableEngine3 != null)
            {
                if (m_EngineUpdateStates[0].TestInfo == null
                    || m_EngineUpdateStates[2].TestInfo == null
                    || m_EngineUpdateStates[0].TestInfo.Samples.Count != m_EngineUpdateStates[2].TestInfo.Samples.Count
                    )
                {
                    return false;
                }
            }

            bool result = true;

            /////////////////////////////////////////////////////////
            //ensure sample count is greater than 0 and is
            //same across all 
            if (NullableEngine2 != null)
            {
                bool testInfosMatchAndHaveNotZeroCounts = m_EngineUpdateStates[0].TestInfo.Samples.Count > 0 &&
                m_EngineUpdateStates[0].TestInfo.Samples.Count == m_EngineUpdateStates[1].TestInfo.Samples.Count;

                // LastTime values are compared with a tolerance, since the units' times may not be
                // exactly equal.
                bool samplesAtSameTime = Math.Abs(m_EngineUpdateStates[0].LastTime - m_EngineUpdateStates[1].LastTime) < 0.001;
                result &= testInfosMatchAndHaveNotZeroCounts && samplesAtSameTime;
            }
            if (NullableEngine3 != null)
            {
                bool testInfosMatchAndHaveNotZeroCounts = m_EngineUpdateStates[0].TestInfo.Samples.Count > 0 &&
                m_EngineUpdateStates[0].TestInfo.Samples.Count == m_EngineUpdateStates[2].TestInfo.Samples.Count;

                bool samplesAtSameTime = Math.Abs(m_EngineUpdateStates[0].LastTime - m_EngineUpdateStates[2].LastTime) < 0.001;
                result &= testInfosMatchAndHaveNotZeroCounts && samplesAtSameTime;
                
            }

            return result;
        }

        /// <summary>
        /// For single unit: check count of samples. For multiple units: 
        /// syncronize cumulative current across all units and have samples be identical in content.
        /// </summary>
        /// <param name="updateState"></param>
        /// <param name="outSample"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool SyncUpdateState(EngineUpdateState updateState, ref TestInfo.CBASample outSample, out String errMsg)
        {
            // Returns false only when the unit voltages disagree. For a single unit the return is
            // always true and outSample is left as it is.
            errMsg = "";
            if (!OperatingMultipleUnits())
            {
                // A single unit is only checked for a matching sample count; a mismatch is logged
                // and the update continues.
                Program.g_Logger.Assert(updateState.Engine == NullableEngine, "expected only primary unit to update");
                if (updateState.TestInfo.Samples.Count != _testInfo.Samples.Count)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, "update test state sample recording is not in sync");
                }

                //no update to sync for single unit
                return true;
            }

            // This check does not stop the test itself; the caller records Disconnected when it
            // fails.
            if (false == CheckSyncronizedVoltageReadingOrStopTest(out errMsg))
            {
                return false;
            }

            // Takes the first unit's latest sample and adds the other units' latest currents to
            // it. For 10.0 A, 9.8 A and 10.1 A this gives 29.9 A, with time, voltage and
            // temperature from the first unit. RetrievedSamplesFromAllEngines has already made
            // sure each list is non-empty.
            TestInfo.CBASample lastTakenSample =
                m_EngineUpdateStates[0].TestInfo.Samples[m_EngineUpdateStates[0].TestInfo.Samples.Count - 1];
            if (NullableEngine2 != null)
            {
                lastTakenSample = _AddCurrentToSample(lastTakenSample,
                    m_EngineUpdateStates[1].TestInfo.Samples[m_EngineUpdateStates[1].TestInfo.Samples.Count - 1]);
            }
            if (NullableEngine3 != null)
            {
                lastTakenSample = this._AddCurrentToSample(lastTakenSample,
                     m_EngineUpdateStates[2].TestInfo.Samples[m_EngineUpdateStates[2].TestInfo.Samples.Count - 1]);
            }

            // With several units, the merged sample is appended here, one per synchronized update.
            _testInfo.Samples.Add(lastTakenSample);
            outSample = lastTakenSample;

            return true;
        }

        private bool CheckSyncronizedVoltageReadingOrStopTest(out String diagnostics)
        {
            diagnostics = "";

            // Each extra unit is compared with the first unit's last voltage, not with each other.
            // Only the first unit that fails is reported.
            double voltage = m_EngineUpdateStates[0].lastVoltage;
            String engineName0 = m_EngineUpdateStates[0].Engine.Name;

            // A difference of 3 V or more fails. For example, 12.60 V against 9.55 V differs by
            // 3.05 V.
            double voltageThreshold = 3; //3 volt difference is most that can be allowed between units


            if (NullableEngine2 != null)
            {
                double voltage2 = m_EngineUpdateStates[1].lastVoltage;
                String engineName1 = m_EngineUpdateStates[1].Engine.Name;

                if (Math.Abs(voltage - voltage2) >= voltageThreshold)
                {
                    //mismatch - abort sample
                    diagnostics =
                        String.Format("expected units {0} and {1} to read similar voltage (threshold {4} V): {2} V != {3} V",
                        engineName0, engineName1, voltage.ToString("0.000"), voltage2.ToString("0.000"), voltageThreshold.ToString("0.0")
                        );
                    return false;
                }
            }

            if (NullableEngine3 != null)
            {
                double voltage3 = m_EngineUpdateStates[2].lastVoltage;
                String engineName2 = m_EngineUpdateStates[2].Engine.Name;

                if (Math.Abs(voltage - voltage3) >= voltageThreshold)
                {
                    //mismatch - abort sample
                    diagnostics =
                        String.Format("expected units {0} and {1} to read similar voltage (threshold {4} V): {2} V != {3} V",
                        engineName0, engineName2, voltage.ToString("0.000"), voltage3.ToString("0.000"), voltageThreshold.ToString("0.0")
                        );
                    return false;
                }
            }

            return true;
        }

        private TestInfo.CBASample _AddCurrentToSample(TestInfo.CBASample newSample, TestInfo.CBASample sample2 )
		{
			// Returns a new sample, leaving both inputs unchanged. Only the current is summed; the
			// rest comes from the first sample.
			return new TestInfo.CBASample(newSample.Time, 
                newSample.Voltage, 
                newSample.Current + sample2.Current,
				newSample.Temperature);
		}

        /// <summary>
        /// The window holds 300 samples per second of sampling, using integer division. 1000 ms
        /// gives 300, 200 ms gives 300 × 5 = 1500, and 5000 ms gives 0, which the Math.Max raises
        /// to 300.
        /// </summary>
        private int _CalcSDetectJaggiesSlidingWindow()
        {
            // engine is null => default value of 1000ms/1hz sample rate.
            int msPerSampleInterval = NullableEngine != null ? NullableEngine.SampleInterval : 1000;
            //minimum window size is 300 samples
            return Math.Max(300 * (1000 / msPerSampleInterval), 300);
        }
        
        /// <summary>
        /// "Jaggies" are vertical variations in displayed voltage, as caused for example by dirty contacts.
        /// </summary>
        public void DetectJaggies()
        {
            // The violation limit is a tenth of the window: 30 for a 300-sample window. A rise
            // counts only when it exceeds 0.005.
            int slidingWindowSize = _CalcSDetectJaggiesSlidingWindow();
            int numViolationsThreshold = slidingWindowSize / 10;
            DetectJaggies(0.005, numViolationsThreshold, slidingWindowSize);
        }



        /// <summary>
        /// Marks a point as a violation when the step to the next point rises by more than
        /// changeThreshold right after a flat or falling step. Violations are kept in a ring buffer
        /// of slidingWindow entries. AlarmDetectedJaggies is set when a count exceeds
        /// numViolations.
        /// </summary>
        public void DetectJaggies(double changeThreshold, int numViolations, int slidingWindow)
        {
            // Set before the series check, so an empty selection still counts as having run.
            ranJaggiesDetectionThisTest = true;

            IXMENEX.Charting.ICBASeries selectedSeries = ChtData.SelectedSeries;
            if (selectedSeries == null)
                return;

            // Every slot starts false, so the buffer can be indexed by curHead from the start.
            List<bool> slidingViolationWindow = new List<bool>(capacity: slidingWindow);
            int curHead = 0;
            int curNumViolations = 0;
            int maxNumViolations = 0;
            bool rigingEdge = true;
            bool warnOnce = false;

            // The buffer starts full of false entries. Its Count therefore always equals
            // slidingWindow, and writes overwrite slots in place.
            for (int n = 0; n < slidingWindow; n++)
            {
                slidingViolationWindow.Add(false);
            }
            
            // Engine.SampleInterval is in milliseconds, 1000 = 1 second. samplerate=1Hz => 1000, samplerate=0.2hz => 5000
            int i = 0;
            for (; i < selectedSeries.Length; i++)
            {
                double cur = selectedSeries.getY(i);
                double next = (i + 1 < selectedSeries.Length) ? selectedSeries.getY(i + 1) : cur;

                // rigingEdge starts true, so a rise at the first point can count.
                if (rigingEdge && next > cur)
                {
                    slidingViolationWindow[curHead] = Math.Abs(next - cur) > changeThreshold;
                }
                else
                {
                    slidingViolationWindow[curHead] = false;
                }

                curHead = (curHead + 1) % slidingWindow;

                // The next point only counts if this step did not rise. A run of rising steps
                // therefore counts once, at its start.
                rigingEdge = next <= cur;
                
                // Counting happens only at multiples of the window size and at the last point.
                // Between counts curNumViolations stays at zero.
                if(i % slidingWindow == 0 || i == selectedSeries.Length - 1)
                {
                    for (int j = 0; j < slidingViolationWindow.Count; j++)
                    {
                        curNumViolations += slidingViolationWindow[j] ? 1 : 0;
                    }
                }
                
                maxNumViolations = Math.Max(maxNumViolations, curNumViolations);
                // A count over the limit ends the scan with the alarm set. Any other count is
                // discarded before the next point.
                if (curNumViolations > numViolations)
                {
                    warnOnce = true;
                    break;
                }
                else
                {
                    curNumViolations = 0;
                }
                
                // The scan stops after index slidingWindow. A 1000-point series with a 300 window
                // is counted only at i = 0 and i = 300, while a 120-point series is counted at 0
                // and at 119.
                if (i >= slidingWindow)
                    break;
            }

            //watch out for duplicates
            if (warnOnce)
                AlarmDetectedJaggies = true;
            // Logs the highest count, the limit and where the scan ended. The percentage is the
            // scan index over the series length.
            if (maxNumViolations > numViolations)
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING,
                    String.Format("{0}: Signal might be poor. Detected {1} violations out of {2} at x={3} ({4:0.00}% of series)",
                        Program.g_Logger.GetFuncName(), maxNumViolations, numViolations, i, ((double)i / selectedSeries.Length) * 100));
            }
        }

        /// <summary>
        /// A variant of DetectJaggies for debugging - runs on the first test and logs every violation found.
        /// </summary>
        /// <param name="changeThreshold"></param>
        /// <param name="numViolations"></param>
        /// <param name="slidingWindow"></param>
        public void DebugDetectJaggiesFromFile(double changeThreshold, int numViolations, int slidingWindow)
        {

            // Always works on the first test; the chart's selected series is then used as in
            // DetectJaggies.
            _selectedTest = _tests[0];

            IXMENEX.Charting.ICBASeries selectedSeries = ChtData.SelectedSeries;
            if (selectedSeries == null)
                return;

            List<bool> slidingViolationWindow = new List<bool>(capacity: slidingWindow);
            int curHead = 0;
            int curNumViolations = 0;
            int maxNumViolations = 0;
            bool rigingEdge = true;
            bool warnOnce = false;

            for (int n = 0; n < slidingWindow; n++)
            {
                slidingViolationWindow.Add(false);
            }

            // Engine.SampleInterval is in milliseconds, 1000 = 1 second. samplerate=1Hz => 1000, samplerate=0.2hz => 5000
            int i = 0;
            // Uses the same scan as DetectJaggies. It also logs every violating buffer slot at
            // each count, with the slot index and the series value at that index.
            for (; i < selectedSeries.Length; i++)
            {
                double cur = selectedSeries.getY(i);
                double next = (i + 1 < selectedSeries.Length) ? selectedSeries.getY(i + 1) : cur;

                if (rigingEdge && next > cur)
                {
                    slidingViolationWindow[curHead] = Math.Abs(next - cur) > changeThreshold;
                }
                else
                {
                    slidingViolationWindow[curHead] = false;
                }

                curHead = (curHead + 1) % slidingWindow;

                // Counting and the reset of the count follow the same rules as in DetectJaggies.
                if (i % slidingWindow == 0 || i == selectedSeries.Length - 1)
                {
                    for (int j = 0; j < slidingViolationWindow.Count; j++)
                    {
                        if (slidingViolationWindow[j])
                        {
                            curNumViolations++;
                            Program.g_Logger.WriteLine(ErrorLevel.WARNING,
                                String.Format("{0}: Detected violation at x = {1}, y = {2}, numviolated: {3}",
                                Program.g_Logger.GetFuncName(), j, selectedSeries.getY(j), curNumViolations));
                        }
                    }
                }

                // Here rigingEdge is updated after the count, which does not change the result
                // since the count only reads the buffer.
                rigingEdge = next <= cur;

                maxNumViolations = Math.Max(maxNumViolations, curNumViolations);
                if (curNumViolations > numViolations)
                {
                    warnOnce = true;
                    break;
                }
                else
                {
                    curNumViolations = 0;
                }

                if (i >= slidingWindow)
                    break;
            }

            //watch out for duplicates
            if (warnOnce)
                AlarmDetectedJaggies = true;
            // Unlike DetectJaggies, the summary is logged only when the limit was exceeded, and it
            // reports the count that exceeded it.
            if (warnOnce)
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING,
                    String.Format("{0}: Signal might be poor. Detected {1} violations out of {2} at x={3} ({4:0.00}% of series)",
                        Program.g_Logger.GetFuncName(), curNumViolations, numViolations, i, ((double)i / selectedSeries.Length) * 100));
            } 
            
        }

		/// <summary>
		/// Passes the same window size that DetectJaggies uses on to DoDetectJaggiesInRealTime.
		/// </summary>
		public bool ShouldDetectJaggiesInRealTime()
		{
            return DoDetectJaggiesInRealTime(_CalcSDetectJaggiesSlidingWindow());
		}
	}
}
