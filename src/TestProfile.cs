/*
 * Holds one battery description plus the settings for each kind of test (discharge, mission,
 * charge monitor, duty cycle, constant power and resistance, multiple discharge, charge/discharge,
 * power profile, timed discharge, dynamic, internal resistance) in a single mutable object. Every
 * constructor routes through Init, which writes the defaults straight into the backing fields.
 * After construction, every settable property except ReadOnly drops writes silently while ReadOnly
 * is true. Most of those setters then raise TestProfileChanged after storing. The exceptions are
 * Name, NewProfile and the timed discharge setters, which store without notifying. Callers that
 * want to edit a locked profile must clear ReadOnly first.
 */
using System;

namespace IXMENEX
{
	/// <summary>
	/// This class represents a test profile. Any test that uses any of the settings
	/// in the Specific Test Information should be represented in this class.
	/// </summary>
	public class TestProfile
	{

		/// <summary>
		/// Constructor. Sets the default settings
		/// </summary>
		public TestProfile()
		{
			// Gives an unnamed profile: an empty name, not marked as new, and not from an
			// alternate settings file, because Init clears that flag.
			Init("", false);
		}
		/// <summary>
		/// Constructor. Sets the default settings
		/// </summary>
		/// <param name="fromAltFile">Whether the profile comes from an alternate settings file</param>
		public TestProfile(bool fromAltFile)
		{
			// Init always resets m_AlternateSettingsFile to false, so the flag must be assigned
			// after this call. Swapping the two lines would lose the caller's value.
			Init("", false);
			// This is the only place the flag can become true; AltSettingsFile has no setter.
			m_AlternateSettingsFile = fromAltFile;
		}
		/// <summary>
		/// Constructor. Sets the default settings
		/// </summary>
		/// <param name="Name">Name of the profile</param>
		/// <param name="NewProfile">Whether the profile is new</param>
		public TestProfile(string Name, bool NewProfile)
		{
			// The name is stored exactly as passed, so a null here later comes back unchanged from
			// Name and ToString.
			Init(Name, NewProfile);
		}

		/// <summary>
		/// Writes fields directly instead of going through the properties. This skips the read-only
		/// guard and raises no TestProfileChanged, which matters because no handlers could be
		/// attached yet anyway. Fields not assigned here keep their language defaults: 0, false, or
		/// the enum's zero value. These include m_MissionGraphType, m_MissionPassFail,
		/// m_DischargeMonitoringTime, m_TimedDischargeGraphType and most of the charge/discharge
		/// limits and flags.
		/// </summary>
		private void Init(string Name, bool NewProfile)
		{
			// Every profile starts writable; a caller locks it afterwards through ReadOnly.
			m_ReadOnly = false;
			m_AlternateSettingsFile = false;
			m_Name = Name;
			m_NewProfile = NewProfile;

			// The battery description defaults to 1 for capacity, voltage, cells and age so that
			// the derived values below are non-zero.
			m_BatteryType = BatteryType.LeadAcid;
			m_BatteryCapacity = 1;
			m_BatteryVoltage = 1;
			m_BatteryCells = 1;
			m_BatteryWeight = 0;
			m_BatteryAge = 1;
			m_BatteryManufacturer = "";
			m_BatteryNotes = "";
			m_TestType = TestType.Discharge;
			m_CutoffVoltage = 1;
			m_CutoffCurrent = 1;
			m_SampleRate = 1000;

			// Default Mission
			m_PowerAmp = PowerAmpType.NoAmp;
			m_MissionCurrent = 1;
			m_MissionDuration = 5;
			m_StopMinTime = false;
			m_StopCapacity = false;

			// Default Discharge Test
			m_DischargeCurrent = 1;
			m_DischargeGraphType = GraphType.AmpHrs;
			m_DischargeGraphTemp = false;
			m_DischargeRecovery = false;
			m_DischargeRecoveryDur = 60;

			// Default Mission
			m_MissionThresholdType = ParamType.Percentage;
			m_DischargePercent = 80;
			// Derived once from the defaults above, so it depends on m_BatteryCapacity being
			// assigned earlier in Init. With capacity 1 and percent 80, the result is 1 * 80 / 100
			// = 0.8. If this line moved above the capacity assignment, it would read the field's
			// default 0 and give 0.
			m_DischargeMinAh = m_BatteryCapacity * m_DischargePercent / 100;
			// Also derived only here: 0.8 Ah times the default voltage of 1 gives 0.8. Later
			// changes to BatteryCapacity, BatteryVoltage or DischargePercent do not recompute
			// either minimum; they change only through their own setters.
			m_DischargeMinWattHrs = m_DischargeMinAh * m_BatteryVoltage;

			// Default Charge Monitor Settings
			m_ChargeMonitorMaxTime = 1;
			m_ChargeMonitorGraphType = GraphType.Minutes;
			m_ChargeMonitorGraphTemp = false;
			m_ChargeMonitorAllowCharge = false;
			m_ChargeMonitorMaxChargeDurEnabled = false;
			// Duration units are kept as free text. Nothing in this class checks the string, so
			// other code must recognise whatever value is stored.
			m_ChargeMonitorMaxChargeDurUnit = "Minutes";
			m_ChargeMonitorMaxChargeDur = 0;
			m_ChargeMonitorCutoffCurrentEnabled = false;
			m_ChargeMonitorCutoffCurrent = 0;
			m_ChargeMonitorStopChargeExceeding = 0;
			m_ChargeMonitorStopChargeExceedingEnabled = false;

			// Default Duty Cycle
			m_DutyCycleLoadType = ParamType.Current;
			m_DutyCycleCurrent = 1;
			m_DutyCyclePeriodOn = 60;
			m_DutyCyclePeriodOff = 30;
			m_DutyCycleGraphType = GraphType.AmpHrs;
            m_DutyCycleMaxCyclesEnabled = false;
			// A cycle limit of 0 sits alongside the disabled flag. Presumably the limit only
			// matters once DutyCycleMaxCyclesEnabled is true, but this class does not enforce that
			// link.
			m_DutyCycleMaxCycles = 0;

			// Default Constant Power
			m_ConstantPowerPower = 1;
			m_ConstantPowerGraphType = GraphType.WattHrs;
            m_ConstantPowerStopTestAfterEnabled = false;
			m_ConstantPowerStopTestAfterUnit = "Minutes";
			m_ConstantPowerStopTestAfterDur = 0;

			// Default Constant Resistance
			m_ConstantResistanceGraphType = GraphType.WattHrs;
			m_ConstantResistanceValue = 50;
			m_ConstantResistanceGraphTemp = false;
            m_ConstantResistanceStopTestAfterEnabled = false;
			m_ConstantResistanceStopTestAfterUnit = "Minutes";
			m_ConstantResistanceStopTestAfterDur = 0;

			// Default Multiple Discharge Test
			m_MultipleDischargeGraphType = GraphType.Minutes;
			// The setpoint count and the two arrays below start consistent: one setpoint, one
			// duration slot, one value slot.
			m_MultipleDischargeNumberOfSetpoints = 1;
			// The setters for the count and both arrays check neither length nor each other. Code
			// that changes one must keep all three the same size, or readers indexing by the count
			// can run past an array's end.
			m_MultipleDischargeDurations = new double[1];
			m_MultipleDischargeDurations[0] = 0;
			m_MultipleDischargeAmps = new double[1];
			m_MultipleDischargeAmps[0] = 0;
			m_MultipleDischargeGraphTemp = false;
			m_MultipleDischargeLoop = false;
			m_MultipleDischargeUnits = "Amps";

			// Default ChargeDischarge
			m_ChargeDischargeCutoffVEnabled = false;
			m_ChargeDischargeCutoffV = 0;
			m_ChargeDischargeCurrent = 1;
			m_ChargeDischargeGraphType = GraphType.Minutes;
			// The cycle count defaults to 2, with the first phase set to discharge on the next
			// line.
			m_ChargeDischargeCycleCount = 2;
			// Chooses which phase the charge/discharge sequence begins with, using the enum nested
			// in TestInfo.
			m_ChargeDischargeFirst = TestInfo.ChargeDischargeTestTypeData.Phase.Discharge;
			m_ChargeDischargeRecoveryAfterDischarge = 60;
			m_ChargeDischargeRecoveryAfterCharge = 60;
			m_ChargeDischargeMaxV = 1;
            m_ChargeDischargeGraphCurrent = false;
			m_ChargeDischargeMaxChargeUnits = "AmpHrs";

			// Default Power Profile
			m_PowerProfileGraphType = GraphType.Volts;
	 		m_PowerProfileHoldTime = 10; //Load Step Duration
			m_PowerProfileCurrentIncrement = 0.1;
			m_PowerProfileInitialCurrent = 0;
			m_PowerProfileCutoffCurrent = 1;
			m_PowerProfileShowVoltageNotes = true;
			// Like m_SampleRate, this interval is an int with a default of 1000. Its unit is
			// decided by the code that reads it.
			m_PowerProfileIncrementRate = 1000;

			// Default Timed Discharge
			m_TimedDischargeAmount = 1;
			m_TimedDischargeCurrent = 1;
			m_TimedDischargeStartingPercent = 100;  // Applies only with Amp-hr units
			// Timed discharge starts in seconds mode. m_TimedDischargeStartingPercent then has no
			// effect, per its own note.
			m_TimedDischargeUnits = TestInfo.TimedDischargeTestTypeData.unitType.Seconds;

			// Default Dynamic //
			m_DynamicLoadType = ParamType.Current;
			m_DynamicLoad = 1;
			m_DynamicGraphType = GraphType.AmpHrs;
			m_DynamicGraphTemp = false;

			// Default Internal Resistance //
			m_InternalResistanceCurrent = 1;
			m_InternalResistanceDuration = 30;
			// The second tier defaults to a higher current (4) held for a shorter duration (15)
			// than the first tier's 1 and 30.
			m_SecondTierCurrent = 4;
			m_SecondTierDuration = 15;
		}


		private string m_Name;
		/// <summary>
		/// Raised by OnTestProfileChanged after an accepted write to most settings. Handlers get
		/// this profile as sender and an empty EventArgs, so they cannot tell which setting
		/// changed.
		/// </summary>
		public event TestProfileChangedEventHandler TestProfileChanged;

		/// <summary>
		/// The rename is dropped without error when read-only. Even when accepted, it raises no
		/// TestProfileChanged, so listeners learn of a new name only by reading it.
		/// </summary>
		public string Name { get { return m_Name; } set { if (!m_ReadOnly) { m_Name = value; } } }
		private bool m_ReadOnly;
		/// <summary>
		/// Has no guard and raises no event, so it is always writable and is the only way to unlock
		/// a profile. Locking or unlocking does not notify listeners.
		/// </summary>
		public bool ReadOnly { 
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; }
		}
		private bool m_AlternateSettingsFile;
		/// <summary>
		/// Reports only what the bool constructor recorded; it cannot be changed after
		/// construction.
		/// </summary>
		public bool AltSettingsFile { get { return m_AlternateSettingsFile; } }
		private bool m_NewProfile;
		/// <summary>
		/// Like Name, this setter respects the lock but never raises TestProfileChanged.
		/// </summary>
		public bool NewProfile { get { return m_NewProfile; } set { if (!m_ReadOnly) { m_NewProfile = value; } } }

		private BatteryType m_BatteryType;
		/// <summary>
		/// Every setter of this shape follows one pattern: if the profile is locked, nothing is
		/// stored and no event fires. Otherwise the value is stored and the event fires, even when
		/// the new value equals the old one. No exception is thrown on a locked write, so callers
		/// cannot tell it was ignored except by reading the value back.
		/// </summary>
		public BatteryType BatteryType { get { return m_BatteryType; } set { if (!m_ReadOnly) { m_BatteryType = value; OnTestProfileChanged(); } } }

		private double m_BatteryCapacity;
		public double BatteryCapacity { get { return m_BatteryCapacity; } set { if (!m_ReadOnly) { m_BatteryCapacity = value; OnTestProfileChanged(); } } }

		private double m_BatteryVoltage;
		public double BatteryVoltage { get { return m_BatteryVoltage; } set { if (!m_ReadOnly) { m_BatteryVoltage = value; OnTestProfileChanged(); } } }

		private int m_BatteryCells;
		public int BatteryCells { get { return m_BatteryCells; } set { if (!m_ReadOnly) { m_BatteryCells = value; OnTestProfileChanged(); } } }

		private double m_BatteryWeight;
		public double BatteryWeight { get { return m_BatteryWeight; } set { if (!m_ReadOnly) { m_BatteryWeight = value; OnTestProfileChanged(); } } }

		private double m_BatteryAge;
		public double BatteryAge { get { return m_BatteryAge; } set { if (!m_ReadOnly) { m_BatteryAge = value; OnTestProfileChanged(); } } }

		private string m_BatteryManufacturer;
		public string BatteryManufacturer { get { return m_BatteryManufacturer; } set { if (!m_ReadOnly) { m_BatteryManufacturer = value; OnTestProfileChanged(); } } }

		private string m_BatteryNotes;
		public string BatteryNotes { get { return m_BatteryNotes; } set { if (!m_ReadOnly) { m_BatteryNotes = value; OnTestProfileChanged(); } } }

		//Controls Test Type
		private TestType m_TestType;
		public TestType TestType { get { return m_TestType; } set { if (!m_ReadOnly) { m_TestType = value; OnTestProfileChanged(); } } }

		// Stop testing settings
		// Minimum voltage for stopping every test
		private double m_CutoffVoltage;
		public double CutoffVoltage { get { return m_CutoffVoltage; } set { if (!m_ReadOnly) { m_CutoffVoltage = value; OnTestProfileChanged(); } } }

		//Minimum current for stopping every test
		private double m_CutoffCurrent;
		public double CutoffCurrent { get { return m_CutoffCurrent; } set { if (!m_ReadOnly) { m_CutoffCurrent = value; OnTestProfileChanged(); } } }

		// Sample rate
		private int m_SampleRate;
		/// <summary>
		/// The lower-case property name is part of the public surface; callers reference it as
		/// sampleRate.
		/// </summary>
		public int sampleRate { get { return m_SampleRate; } set { if (!m_ReadOnly) { m_SampleRate = value; OnTestProfileChanged(); } } }

		// Power amps (0, 20, 40)
		private PowerAmpType m_PowerAmp;
		public PowerAmpType PowerAmps { get { return m_PowerAmp; } set { if (!m_ReadOnly) { m_PowerAmp = value; OnTestProfileChanged(); } } }

		/// <summary>
		/// Mission Settings
		/// </summary>
		private double m_MissionCurrent;  // Amps
		public double MissionCurrent { get { return m_MissionCurrent; } set { if (!m_ReadOnly) { m_MissionCurrent = value; OnTestProfileChanged(); } } }

		private GraphType m_MissionGraphType;
		/// <summary>
		/// Init does not assign this, so a fresh profile starts with GraphType's zero value rather
		/// than a chosen default.
		/// </summary>
		public GraphType MissionGraphType { get { return m_MissionGraphType; } set { if (!m_ReadOnly) { m_MissionGraphType = value; OnTestProfileChanged(); } } }

		private int m_MissionDuration;
		public int MissionDuration { get { return m_MissionDuration; } set { if (!m_ReadOnly) { m_MissionDuration = value; OnTestProfileChanged(); } } }

		private bool m_StopMinTime;
		public bool MissionStopMinTime { get { return m_StopMinTime; } set { if (!m_ReadOnly) { m_StopMinTime = value; OnTestProfileChanged(); } } }

		private bool m_MissionPassFail;
		/// <summary>
		/// Init does not assign this either, so pass/fail mode starts off (false).
		/// </summary>
		public bool MissionPassFail { get { return m_MissionPassFail; } set { if (!m_ReadOnly) { m_MissionPassFail = value; OnTestProfileChanged(); } } }

		private ParamType m_MissionThresholdType;
		/// <summary>
		/// Init sets this to Percentage, next to DischargePercent, rather than with the other
		/// mission fields.
		/// </summary>
		public ParamType MissionThresholdType { get { return m_MissionThresholdType; } set { if (!m_ReadOnly) { m_MissionThresholdType = value; OnTestProfileChanged(); } } }

		private bool m_StopCapacity;
		public bool MissionStopCapacity { get { return m_StopCapacity; } set { if (!m_ReadOnly) { m_StopCapacity = value; OnTestProfileChanged(); } } }


		/// <summary>
		/// Discharge Settings
		/// </summary>
		private double m_DischargeCurrent;  // Amps
		public double DischargeCurrent { get { return m_DischargeCurrent; } set { if (!m_ReadOnly) { m_DischargeCurrent = value; OnTestProfileChanged(); } } }

		private GraphType m_DischargeGraphType;
		public GraphType DischargeGraphType { get { return m_DischargeGraphType; } set { if (!m_ReadOnly) { m_DischargeGraphType = value; OnTestProfileChanged(); } } }

		private bool m_DischargeGraphTemp;
		public bool DischargeGraphTemp { get { return m_DischargeGraphTemp; } set { if (!m_ReadOnly) { m_DischargeGraphTemp = value; OnTestProfileChanged(); } } }

		private bool m_DischargeRecovery;
		public bool DischargeRecovery { get { return m_DischargeRecovery; } set { if (!m_ReadOnly) { m_DischargeRecovery = value; OnTestProfileChanged(); } } }

		private int m_DischargeRecoveryDur;
		public int DischargeRecoveryDur { get { return m_DischargeRecoveryDur; } set { if (!m_ReadOnly) { m_DischargeRecoveryDur = value; OnTestProfileChanged(); } } }

		private double m_DischargePercent;
		public double DischargePercent { get { return m_DischargePercent; } set { if (!m_ReadOnly) { m_DischargePercent = value; OnTestProfileChanged(); } } }

		private double m_DischargeMinAh;
		/// <summary>
		/// Stored independently of BatteryCapacity and DischargePercent. Setting capacity to 10
		/// leaves this at the 0.8 Init computed unless it is set explicitly.
		/// </summary>
		public double DischargeMinAh { get { return m_DischargeMinAh; } set { if (!m_ReadOnly) { m_DischargeMinAh = value; OnTestProfileChanged(); } } }

		private double m_DischargeMinWattHrs;
		/// <summary>
		/// Also independent: changing BatteryVoltage does not rescale this value.
		/// </summary>
		public double DischargeMinWattHrs { get { return m_DischargeMinWattHrs; } set { if (!m_ReadOnly) { m_DischargeMinWattHrs = value; OnTestProfileChanged(); } } }

		private double m_DischargeMonitoringTime;
		/// <summary>
		/// Not initialised by Init, so it starts at 0.
		/// </summary>
		public double DischargeMonitoringTime { get { return m_DischargeMonitoringTime; } set { if (!m_ReadOnly) { m_DischargeMonitoringTime = value; OnTestProfileChanged(); } } }

		/// <summary>
		/// Charge Monitor
		/// </summary>
		private double m_ChargeMonitorMaxTime; // hours
		public double ChargeMonitorMaxTime { get { return m_ChargeMonitorMaxTime; } set { if (!m_ReadOnly) { m_ChargeMonitorMaxTime = value; OnTestProfileChanged(); } } }

		private GraphType m_ChargeMonitorGraphType;
		public GraphType ChargeMonitorGraphType { get { return m_ChargeMonitorGraphType; } set { if (!m_ReadOnly) { m_ChargeMonitorGraphType = value; OnTestProfileChanged(); } } }

		private bool m_ChargeMonitorGraphTemp;
		public bool ChargeMonitorGraphTemp { get { return m_ChargeMonitorGraphTemp; } set { if (!m_ReadOnly) { m_ChargeMonitorGraphTemp = value; OnTestProfileChanged(); } } }

		private bool m_ChargeMonitorAllowCharge;
		public bool ChargeMonitorAllowCharge { get { return m_ChargeMonitorAllowCharge; } set { if (!m_ReadOnly) { m_ChargeMonitorAllowCharge = value; OnTestProfileChanged(); } } }

		private bool m_ChargeMonitorMaxChargeDurEnabled;
		public bool ChargeMonitorMaxChargeDurEnabled { get { return m_ChargeMonitorMaxChargeDurEnabled; } set { if (!m_ReadOnly) { m_ChargeMonitorMaxChargeDurEnabled = value; OnTestProfileChanged(); } } }

		private string m_ChargeMonitorMaxChargeDurUnit;
		/// <summary>
		/// Any string is accepted; Init's default is "Minutes".
		/// </summary>
		public string ChargeMonitorMaxChargeDurUnit { get { return m_ChargeMonitorMaxChargeDurUnit; } set { if (!m_ReadOnly) { m_ChargeMonitorMaxChargeDurUnit = value; OnTestProfileChanged(); } } }

		private double m_ChargeMonitorMaxChargeDur;
		/// <summary>
		/// Init sets this to 0 with its enabled flag false, so the limit is inactive by default.
		/// </summary>
		public double ChargeMonitorMaxChargeDur { get { return m_ChargeMonitorMaxChargeDur; } set { if (!m_ReadOnly) { m_ChargeMonitorMaxChargeDur = value; OnTestProfileChanged(); } } }

		private bool m_ChargeMonitorCutoffCurrentEnabled;
		public bool ChargeMonitorCutoffCurrentEnabled { get { return m_ChargeMonitorCutoffCurrentEnabled; } set { if (!m_ReadOnly) { m_ChargeMonitorCutoffCurrentEnabled = value; OnTestProfileChanged(); } } }

		private double m_ChargeMonitorCutoffCurrent;
		public double ChargeMonitorCutoffCurrent { get { return m_ChargeMonitorCutoffCurrent; } set { if (!m_ReadOnly) { m_ChargeMonitorCutoffCurrent = value; OnTestProfileChanged(); } } }

		private double m_ChargeMonitorStopChargeExceeding;
		public double ChargeMonitorStopChargeExceeding { get { return m_ChargeMonitorStopChargeExceeding; } set { if (!m_ReadOnly) { m_ChargeMonitorStopChargeExceeding = value; OnTestProfileChanged(); } } }

		private bool m_ChargeMonitorStopChargeExceedingEnabled;
		/// <summary>
		/// Defaults to disabled with a threshold of 0, set in Init.
		/// </summary>
		public bool ChargeMonitorStopChargeExceedingEnabled { get { return m_ChargeMonitorStopChargeExceedingEnabled; } set { if (!m_ReadOnly) { m_ChargeMonitorStopChargeExceedingEnabled = value; OnTestProfileChanged(); } } }

		/// <summary>
		/// Duty Cycle Settings
		/// </summary>
		private ParamType m_DutyCycleLoadType;
		public ParamType DutyCycleLoadType { get { return m_DutyCycleLoadType; } set { if (!m_ReadOnly) { m_DutyCycleLoadType = value; OnTestProfileChanged(); } } }

		private double m_DutyCycleCurrent;
		public double DutyCycleCurrent { get { return m_DutyCycleCurrent; } set { if (!m_ReadOnly) { m_DutyCycleCurrent = value; OnTestProfileChanged(); } } }

		private int m_DutyCyclePeriodOn;
		public int DutyCyclePeriodOn { get { return m_DutyCyclePeriodOn; } set { if (!m_ReadOnly) { m_DutyCyclePeriodOn = value; OnTestProfileChanged(); } } }

		private int m_DutyCyclePeriodOff;
		public int DutyCyclePeriodOff { get { return m_DutyCyclePeriodOff; } set { if (!m_ReadOnly) { m_DutyCyclePeriodOff = value; OnTestProfileChanged(); } } }

		private GraphType m_DutyCycleGraphType;
		public GraphType DutyCycleGraphType { get { return m_DutyCycleGraphType; } set { if (!m_ReadOnly) { m_DutyCycleGraphType = value; OnTestProfileChanged(); } } }

		private bool m_DutyCycleMaxCyclesEnabled;
		public bool DutyCycleMaxCyclesEnabled { get { return m_DutyCycleMaxCyclesEnabled; } set { if (!m_ReadOnly) { m_DutyCycleMaxCyclesEnabled = value; OnTestProfileChanged(); } } }

		private int m_DutyCycleMaxCycles;
		public int DutyCycleMaxCycles { get { return m_DutyCycleMaxCycles; } set { if (!m_ReadOnly) { m_DutyCycleMaxCycles = value; OnTestProfileChanged(); } } }

		/// <summary>
		/// Constant Power Settings
		/// </summary>
		private double m_ConstantPowerPower;
		public double ConstantPowerPower { get { return m_ConstantPowerPower; } set { if (!m_ReadOnly) { m_ConstantPowerPower = value; OnTestProfileChanged(); } } }

		private GraphType m_ConstantPowerGraphType;
		public GraphType ConstantPowerGraphType { get { return m_ConstantPowerGraphType; } set { if (!m_ReadOnly) { m_ConstantPowerGraphType = value; OnTestProfileChanged(); } } }

		private bool m_ConstantPowerStopTestAfterEnabled;
		public bool ConstantPowerStopTestAfterEnabled { get { return m_ConstantPowerStopTestAfterEnabled; } set { if (!m_ReadOnly) { m_ConstantPowerStopTestAfterEnabled = value; OnTestProfileChanged(); } } }

		private string m_ConstantPowerStopTestAfterUnit;
		/// <summary>
		/// Free-text unit, default "Minutes", paired with the duration and enabled flag next to it.
		/// </summary>
		public string ConstantPowerStopTestAfterUnit { get { return m_ConstantPowerStopTestAfterUnit; } set { if (!m_ReadOnly) { m_ConstantPowerStopTestAfterUnit = value; OnTestProfileChanged(); } } }

		private double m_ConstantPowerStopTestAfterDur;
		public double ConstantPowerStopTestAfterDur { get { return m_ConstantPowerStopTestAfterDur; } set { if (!m_ReadOnly) { m_ConstantPowerStopTestAfterDur = value; OnTestProfileChanged(); } } }

		/// <summary>
		/// Constant Resistance Settings
		/// </summary>
		private GraphType m_ConstantResistanceGraphType;
		public GraphType ConstantResistanceGraphType { get { return m_ConstantResistanceGraphType; } set { if (!m_ReadOnly) { m_ConstantResistanceGraphType = value; OnTestProfileChanged(); } } }

		private double m_ConstantResistanceValue;
		/// <summary>
		/// Init's default is 50, the only non-unit default among the constant resistance settings.
		/// </summary>
		public double ConstantResistanceValue { get { return m_ConstantResistanceValue; } set { if (!m_ReadOnly) { m_ConstantResistanceValue = value; OnTestProfileChanged(); } } }

		private bool m_ConstantResistanceGraphTemp;
		public bool ConstantResistanceGraphTemp { get { return m_ConstantResistanceGraphTemp; } set { if (!m_ReadOnly) { m_ConstantResistanceGraphTemp = value; OnTestProfileChanged(); } } }

		private bool m_ConstantResistanceStopTestAfterEnabled;
		public bool ConstantResistanceStopTestAfterEnabled { get { return m_ConstantResistanceStopTestAfterEnabled; } set { if (!m_ReadOnly) { m_ConstantResistanceStopTestAfterEnabled = value; OnTestProfileChanged(); } } }

		private string m_ConstantResistanceStopTestAfterUnit;
		public string ConstantResistanceStopTestAfterUnit { get { return m_ConstantResistanceStopTestAfterUnit; } set { if (!m_ReadOnly) { m_ConstantResistanceStopTestAfterUnit = value; OnTestProfileChanged(); } } }

		private double m_ConstantResistanceStopTestAfterDur;
		public double ConstantResistanceStopTestAfterDur { get { return m_ConstantResistanceStopTestAfterDur; } set { if (!m_ReadOnly) { m_ConstantResistanceStopTestAfterDur = value; OnTestProfileChanged(); } } }

		/// <summary>
		/// Multiple Discharge Settings
		/// </summary>
		private GraphType m_MultipleDischargeGraphType;
		public GraphType MultipleDischargeGraphType { get { return m_MultipleDischargeGraphType; } set { if (!m_ReadOnly) { m_MultipleDischargeGraphType = value; OnTestProfileChanged(); } } }

		private int m_MultipleDischargeNumberOfSetpoints;
		/// <summary>
		/// Changing the count does not resize MultipleDischargeDurations or MultipleDischargeAmps.
		/// </summary>
		public int MultipleDischargeNumberOfSetpoints { get { return m_MultipleDischargeNumberOfSetpoints; } set { if (!m_ReadOnly) { m_MultipleDischargeNumberOfSetpoints = value; OnTestProfileChanged(); } } }

		private double[] m_MultipleDischargeDurations;  // hrs, min, sec
		/// <summary>
		/// The getter hands out the stored array itself. Writing into its elements changes this
		/// profile without the read-only check and without a TestProfileChanged event. Only
		/// replacing the whole array goes through the guard.
		/// </summary>
		public double[] MultipleDischargeDurations { get { return m_MultipleDischargeDurations; } set { if (!m_ReadOnly) { m_MultipleDischargeDurations = value; OnTestProfileChanged(); } } }

		private double[] m_MultipleDischargeAmps;     // Amps/watts/ohm
		/// <summary>
		/// The same applies here: element writes on the returned array bypass the lock and the
		/// event.
		/// </summary>
		public double[] MultipleDischargeAmps { get { return m_MultipleDischargeAmps; } set { if (!m_ReadOnly) { m_MultipleDischargeAmps = value; OnTestProfileChanged(); } } }

		private bool m_MultipleDischargeGraphTemp;
		public bool MultipleDischargeGraphTemp { get { return m_MultipleDischargeGraphTemp; } set { if (!m_ReadOnly) { m_MultipleDischargeGraphTemp = value; OnTestProfileChanged(); } } }

		private bool m_MultipleDischargeLoop;
		public bool MultipleDischargeLoop { get { return m_MultipleDischargeLoop; } set { if (!m_ReadOnly) { m_MultipleDischargeLoop = value; OnTestProfileChanged(); } } }

		private string m_MultipleDischargeUnits; // Amps, Watts or ohms
		/// <summary>
		/// Init's default is "Amps". The stored text is not checked against the values in
		/// MultipleDischargeAmps.
		/// </summary>
		public string MultipleDischargeUnits { get { return m_MultipleDischargeUnits; } set { if (!m_ReadOnly) { m_MultipleDischargeUnits = value; OnTestProfileChanged(); } } }

		/// <summary>
		/// Charge Discharge Settings
		/// </summary>
		private double m_ChargeDischargeCurrent;  // Amps
		public double ChargeDischargeCurrent { get { return m_ChargeDischargeCurrent; } set { if (!m_ReadOnly) { m_ChargeDischargeCurrent = value; OnTestProfileChanged(); } } }

		private GraphType m_ChargeDischargeGraphType;
		public GraphType ChargeDischargeGraphType { get { return m_ChargeDischargeGraphType; } set { if (!m_ReadOnly) { m_ChargeDischargeGraphType = value; OnTestProfileChanged(); } } }

		private int m_ChargeDischargeCycleCount;
		public int ChargeDischargeCycleCount { get { return m_ChargeDischargeCycleCount; } set { if (!m_ReadOnly) { m_ChargeDischargeCycleCount = value; OnTestProfileChanged(); } } }

		private TestInfo.ChargeDischargeTestTypeData.Phase m_ChargeDischargeFirst;
		/// <summary>
		/// Defaults to the Discharge phase from Init.
		/// </summary>
		public TestInfo.ChargeDischargeTestTypeData.Phase ChargeDischargeFirst { get { return m_ChargeDischargeFirst; } set { if (!m_ReadOnly) { m_ChargeDischargeFirst = value; OnTestProfileChanged(); } } }

		private double m_ChargeDischargeMaxV;  // Volts
		public double ChargeDischargeMaxV { get { return m_ChargeDischargeMaxV; } set { if (!m_ReadOnly) { m_ChargeDischargeMaxV = value; OnTestProfileChanged(); } } }

		private bool m_ChargeDischargeGraphCurrent;
		public bool ChargeDischargeGraphCurrent { get { return m_ChargeDischargeGraphCurrent; } set { if (!m_ReadOnly) { m_ChargeDischargeGraphCurrent = value; OnTestProfileChanged(); } } }

		private bool m_ChargeDischargeGraphVoltage;
		/// <summary>
		/// Not initialised by Init, so voltage graphing starts off (false), while graph-current is
		/// set false explicitly.
		/// </summary>
		public bool ChargeDischargeGraphVoltage { get { return m_ChargeDischargeGraphVoltage; } set { if (!m_ReadOnly) { m_ChargeDischargeGraphVoltage = value; OnTestProfileChanged(); } } }

		private bool m_ChargeDischargeGraphTemp;
		public bool ChargeDischargeGraphTemp { get { return m_ChargeDischargeGraphTemp; } set { if (!m_ReadOnly) { m_ChargeDischargeGraphTemp = value; OnTestProfileChanged(); } } }

		private bool m_ChargeDischargeChargeBack;
		/// <summary>
		/// The charge-back flags, ignore time, max discharge time, max charge and min charge amps,
		/// and their enabled flags, are not set by Init. They start at 0 or false.
		/// </summary>
		public bool ChargeDischargeChargeBack { get { return m_ChargeDischargeChargeBack; } set { if (!m_ReadOnly) { m_ChargeDischargeChargeBack = value; OnTestProfileChanged(); } } }

		private bool m_ChargeDischargeChargeBackFull;
		public bool ChargeDischargeChargeBackFull { get { return m_ChargeDischargeChargeBackFull; } set { if (!m_ReadOnly) { m_ChargeDischargeChargeBackFull = value; OnTestProfileChanged(); } } }

		private int m_ChargeDischargeIgnoreTime;
		/// <summary>
		/// Starts at 0 because Init does not assign it.
		/// </summary>
		public int ChargeDischargeIgnoreTime { get { return m_ChargeDischargeIgnoreTime; } set { if (!m_ReadOnly) { m_ChargeDischargeIgnoreTime = value; OnTestProfileChanged(); } } }

		private int m_ChargeDischargeRecoveryAfterDischarge;
		public int ChargeDischargeRecoveryAfterDischarge { get { return m_ChargeDischargeRecoveryAfterDischarge; } set { if (!m_ReadOnly) { m_ChargeDischargeRecoveryAfterDischarge = value; OnTestProfileChanged(); } } }

		private int m_ChargeDischargeRecoveryAfterCharge;
		public int ChargeDischargeRecoveryAfterCharge { get { return m_ChargeDischargeRecoveryAfterCharge; } set { if (!m_ReadOnly) { m_ChargeDischargeRecoveryAfterCharge = value; OnTestProfileChanged(); } } }

		private double m_ChargeDischargeMaxDischargeTime;   // min
		public double ChargeDischargeMaxDischargeTime { get { return m_ChargeDischargeMaxDischargeTime; } set { if (!m_ReadOnly) { m_ChargeDischargeMaxDischargeTime = value; OnTestProfileChanged(); } } }

		private bool m_ChargeDischargeCutoffVEnabled;
		/// <summary>
		/// Init sets this to false with a cutoff of 0, so the extra voltage cutoff is off by
		/// default.
		/// </summary>
		public bool ChargeDischargeCutoffVEnabled { get { return m_ChargeDischargeCutoffVEnabled; } set { if (!m_ReadOnly) { m_ChargeDischargeCutoffVEnabled = value; OnTestProfileChanged(); } } }

		private double m_ChargeDischargeCutoffV;   // Volts
		public double ChargeDischargeCutoffV { get { return m_ChargeDischargeCutoffV; } set { if (!m_ReadOnly) { m_ChargeDischargeCutoffV = value; OnTestProfileChanged(); } } }

		private double m_ChargeDischargeMaxCharge;
		public double ChargeDischargeMaxCharge { get { return m_ChargeDischargeMaxCharge; } set { if (!m_ReadOnly) { m_ChargeDischargeMaxCharge = value; OnTestProfileChanged(); } } }

		private double m_ChargeDischargeMinChargeAmps;   // Amps
		public double ChargeDischargeMinChargeAmps { get { return m_ChargeDischargeMinChargeAmps; } set { if (!m_ReadOnly) { m_ChargeDischargeMinChargeAmps = value; OnTestProfileChanged(); } } }

		private bool m_ChargeDischargeMaxChargeEnabled;
		public bool ChargeDischargeMaxChargeEnabled { get { return m_ChargeDischargeMaxChargeEnabled; } set { if (!m_ReadOnly) { m_ChargeDischargeMaxChargeEnabled = value; OnTestProfileChanged(); } } }

		private bool m_ChargeDischargeMinChargeAmpsEnabled;
		public bool ChargeDischargeMinChargeAmpsEnabled { get { return m_ChargeDischargeMinChargeAmpsEnabled; } set { if (!m_ReadOnly) { m_ChargeDischargeMinChargeAmpsEnabled = value; OnTestProfileChanged(); } } }

		private string m_ChargeDischargeMaxChargeUnits;
		/// <summary>
		/// Init's default is "AmpHrs". Stored as text and not validated here.
		/// </summary>
		public string ChargeDischargeMaxChargeUnits { get { return m_ChargeDischargeMaxChargeUnits; } set { if (!m_ReadOnly) { m_ChargeDischargeMaxChargeUnits = value; OnTestProfileChanged(); } } }

		private bool m_ChargeDischargeMaxDischargeTimeEnabled;
		public bool ChargeDischargeMaxDischargeTimeEnabled { get { return m_ChargeDischargeMaxDischargeTimeEnabled; } set { if (!m_ReadOnly) { m_ChargeDischargeMaxDischargeTimeEnabled = value; OnTestProfileChanged(); } } }


		/// <summary>
		/// Power Profile
		/// </summary>
		private double m_PowerProfileCutoffCurrent; //Cutoff current
		public double PowerProfileCutoffCurrent { get { return m_PowerProfileCutoffCurrent; } set { if (!m_ReadOnly) { m_PowerProfileCutoffCurrent = value; OnTestProfileChanged(); } } }

		private double m_PowerProfileInitialCurrent;
		public double PowerProfileInitialCurrent { get { return m_PowerProfileInitialCurrent; } set { if (!m_ReadOnly) { m_PowerProfileInitialCurrent = value; OnTestProfileChanged(); } } }

		private double m_PowerProfileCurrentIncrement;
		public double PowerProfileCurrentIncrement { get { return m_PowerProfileCurrentIncrement; } set { if (!m_ReadOnly) { m_PowerProfileCurrentIncrement = value; OnTestProfileChanged(); } } }

		private GraphType m_PowerProfileGraphType;
		public GraphType PowerProfileGraphType { get { return m_PowerProfileGraphType; } set { if (!m_ReadOnly) { m_PowerProfileGraphType = value; OnTestProfileChanged(); } } }

		private int m_PowerProfileHoldTime; // Load step duration
		public int PowerProfileHoldTime { get { return m_PowerProfileHoldTime; } set { if (!m_ReadOnly) { m_PowerProfileHoldTime = value; OnTestProfileChanged(); } } }

		private bool m_PowerProfileShowVoltageNotes;
		public bool PowerProfileShowVoltageNotes { get { return m_PowerProfileShowVoltageNotes; } set { if (!m_ReadOnly) { m_PowerProfileShowVoltageNotes = value; OnTestProfileChanged(); } } }

		private int m_PowerProfileIncrementRate;
		/// <summary>
		/// Init's default is 1000, matching the sample rate's default.
		/// </summary>
		public int PowerProfileIncrementRate { get { return m_PowerProfileIncrementRate; } set { if (!m_ReadOnly) { m_PowerProfileIncrementRate = value; OnTestProfileChanged(); } } }


		/// <summary>
		/// Timed Discharge Settings
		/// </summary>
		private double m_TimedDischargeCurrent; // Amps
		/// <summary>
		/// The timed discharge setters, from here through TimedDischargeUnits, honour the lock but
		/// never call OnTestProfileChanged. Listeners are not told when these five settings change.
		/// </summary>
		public double TimedDischargeCurrent { get { return m_TimedDischargeCurrent; } set { if (!m_ReadOnly) { m_TimedDischargeCurrent = value; } } }

		private double m_TimedDischargeAmount;
		public double TimedDischargeAmount { get { return m_TimedDischargeAmount; } set { if (!m_ReadOnly) { m_TimedDischargeAmount = value; } } }

		private double m_TimedDischargeStartingPercent; // Applies only with Amp-hr units
		/// <summary>
		/// The property name's spelling differs from its backing field
		/// m_TimedDischargeStartingPercent. Callers must use the property name as written.
		/// </summary>
		public double TimedDischargeStartingPerecent { get { return m_TimedDischargeStartingPercent; } set { if (!m_ReadOnly) { m_TimedDischargeStartingPercent = value; } } }

		private GraphType m_TimedDischargeGraphType;
		/// <summary>
		/// Init does not assign this, so it starts at GraphType's zero value.
		/// </summary>
		public GraphType TimedDischargeGraphType { get { return m_TimedDischargeGraphType; } set { if (!m_ReadOnly) { m_TimedDischargeGraphType = value; } } }

		private TestInfo.TimedDischargeTestTypeData.unitType m_TimedDischargeUnits; // HMS or Amp-Hrs
		/// <summary>
		/// Defaults to seconds in Init. Per the field note, the enum distinguishes
		/// hours/minutes/seconds from amp-hour units.
		/// </summary>
		public TestInfo.TimedDischargeTestTypeData.unitType TimedDischargeUnits { get { return m_TimedDischargeUnits; } set { if (!m_ReadOnly) { m_TimedDischargeUnits = value; } } }

		/// <summary>
		/// Dynamic Test Settings
		/// </summary>
		private ParamType m_DynamicLoadType;
		/// <summary>
		/// Init's default is Current, the same as DutyCycleLoadType.
		/// </summary>
		public ParamType DynamicLoadType { get { return m_DynamicLoadType; } set { if (!m_ReadOnly) { m_DynamicLoadType = value; OnTestProfileChanged(); } } }

		private double m_DynamicLoad;
		/// <summary>
		/// The public name DynamicLoadValue is backed by m_DynamicLoad; Init's default is 1.
		/// </summary>
		public double DynamicLoadValue { get { return m_DynamicLoad; } set { if (!m_ReadOnly) { m_DynamicLoad = value; OnTestProfileChanged(); } } }

		private GraphType m_DynamicGraphType;
		public GraphType DynamicGraphType { get { return m_DynamicGraphType; } set { if (!m_ReadOnly) { m_DynamicGraphType = value; OnTestProfileChanged(); } } }

		private bool m_DynamicGraphTemp;
		public bool DynamicGraphTemp { get { return m_DynamicGraphTemp; } set { if (!m_ReadOnly) { m_DynamicGraphTemp = value; OnTestProfileChanged(); } } }

		/// <summary>
		/// Internal Resistance Settings
		/// </summary>
		private double m_InternalResistanceCurrent;
		public double InternalResistanceCurrent { get { return m_InternalResistanceCurrent; } set { if (!m_ReadOnly) { m_InternalResistanceCurrent = value; OnTestProfileChanged(); } } }

		private int m_InternalResistanceDuration;
		public int InternalResistanceDuration { get { return m_InternalResistanceDuration; } set { if (!m_ReadOnly) { m_InternalResistanceDuration = value; OnTestProfileChanged(); } } }

		private double m_SecondTierCurrent;
		/// <summary>
		/// Init sets this to 4, higher than the first-tier InternalResistanceCurrent of 1.
		/// </summary>
		public double SecondTierCurrent { get { return m_SecondTierCurrent; } set { if (!m_ReadOnly) { m_SecondTierCurrent = value; OnTestProfileChanged(); } } }

		private int m_SecondTierDuration;
		public int SecondTierDuration { get { return m_SecondTierDuration; } set { if (!m_ReadOnly) { m_SecondTierDuration = value; OnTestProfileChanged(); } } }

		public override string ToString()
		{
			// A profile converts to its name, which is an empty string from the parameterless and
			// bool constructors. It can be null if a null name was passed in.
			return m_Name;
		}

		/// <summary>
		/// A no-op when nothing is subscribed. Each call sends a fresh EventArgs with no detail, so
		/// handlers must re-read whatever properties they depend on. Subclasses can override it to
		/// add behaviour, and every notifying setter goes through this method.
		/// </summary>
		protected virtual void OnTestProfileChanged()
		{
			if (TestProfileChanged != null)
				TestProfileChanged(this, new EventArgs());
		}
	}
}
