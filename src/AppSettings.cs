/*
 * Stores the application's preferences, saved device names with their calibration values, and
 * battery test profiles, and moves them to and from one XML settings document kept per user under
 * the application-data folder. Construction fills a ListDictionary with typed defaults, first
 * copying an older machine-wide settings file into the per-user folder when the user has none;
 * each default's runtime type later decides how that setting's XML text is parsed and written.
 * Load reads the main file, moving or creating it when it is absent, and then adds profiles from a
 * secondary file, which are marked read-only and never written back. Property setters mark the
 * object modified, and Save, or Dispose when modified, rebuilds the whole document from memory
 * through ToFile. Device entries are read into and written from the shared Program.DeviceNames
 * collection rather than a field of this class.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;

namespace IXMENEX
{
    public class AppSettings : IDisposable
    {
        /// <summary>
        /// Static initializers run in the order they are written, so EXE_PATH must stay above
        /// EXE_FILENAME, and APPDATA_PATH and EXE_FILENAME must stay above APPDATA_CONFIG_DIR; if
        /// moved below, they would still be null when read.
        /// </summary>
        public static string EXE_PATH = Assembly.GetExecutingAssembly().Location;
        /// <summary>
        /// Machine-wide folder shared by all users; it is read here only as the source of the
        /// one-time copy in _AppSettings.
        /// </summary>
        public static string PROGRAMDATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static string APPDATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// For an executable named Tester.exe this is Tester, which names the per-user folder and
        /// the files Tester.Settings.xml and Tester.Secondary.xml built in _AppSettings.
        /// </summary>
        public static string EXE_FILENAME = Path.GetFileNameWithoutExtension(EXE_PATH);
        /// <summary>
        /// Per-user folder: the roaming application-data folder, then a fixed vendor folder, then
        /// the executable's base name. Every settings path this class uses is built from it, and
        /// both the migration copy and ToFile create it when it is missing.
        /// </summary>
        public static string APPDATA_CONFIG_DIR = Path.Combine(Path.Combine(APPDATA_PATH, "Contoso Instruments"), EXE_FILENAME);

        /// <summary>
        /// Main settings file path, set once in _AppSettings to the per-user location and used by
        /// Load, Save, Dispose and the parameterless ToFile; FromFile reads other files but never
        /// changes it.
        /// </summary>
        String _appSettingsPath;
        /// <summary>
        /// Secondary file in the same folder. Profiles read from it are flagged as alternative,
        /// forced read-only in LoadTestProfile and skipped by StoreTestProfiles, so nothing from it
        /// is ever written into the main file.
        /// </summary>
        String _altAppSettingsPath;      // extra test profiles to be read from file
        /// <summary>
        /// Starts true and is cleared by ToFile when a save hits UnauthorizedAccessException; no
        /// code here sets it back, so the parameterless ToFile stops writing for the rest of this
        /// object's life.
        /// </summary>
        private bool _isWriteable = true;

        /// <summary>
        /// Set by every property setter and cleared after a successful read or Save; Dispose writes
        /// the file only while this is true.
        /// </summary>
        bool _modified;     // whether changed since last load
        /// <summary>
        /// Also set when _FromFile writes defaults for a missing file; Save(false) writes only once
        /// this is true.
        /// </summary>
        bool _loaded;       // whether loaded or failed to load from file already

        /// <summary>
        /// Maps setting name to boxed value. ListDictionary is a linked list that keeps insertion
        /// order, so StoreSettings writes settings in the order InitSettings added them, and with
        /// no comparer given, lookups by name are case-sensitive.
        /// </summary>
        readonly ListDictionary
            _basicSettings;

        /// <summary>
        /// Holds profiles from both the main and the secondary file. LoadTestProfile only adds to
        /// it and nothing in this class clears it, while StoreTestProfiles filters out the
        /// secondary ones on save.
        /// </summary>
        readonly TestProfiles _testProfiles;
        public const string strNoWriting = "You don't have write access, so changes will not be preserved.";

        // XML element and attribute names for XML formatting
        // Note - must be case-insensitively unique
        const string StrSettingsRoot = "SettingsRoot";
        /// <summary>
        /// These strings are the element names on disk: ToFile writes them and the parse methods
        /// compare against them, so changing one means files written earlier no longer match for
        /// that element.
        /// </summary>
        const string StrVersion = "Version";
        const string StrSettings = "Settings";
        const string StrSetting = "Setting";
        const string StrDevices = "Devices";
        const string StrDevice = "Device";
        const string StrSettingName = "Name";
        const string StrTestProfiles = "TestProfiles";
        const string StrTestProfile = "TestProfile";

        // device saved names
        const string StrType = "Type";
        /// <summary>
        /// StrName also serves as the Name element of each test profile in StoreTestProfile, while
        /// reading uses StrTestProfileName, which has the same text.
        /// </summary>
        const string StrName = "Name";
        const string StrSerial = "Serial";
        const string StrCurrentOffset = "CurrentOffset";
        const string StrVoltageCalibration = "VoltageCalibration";
        const string StrTempOffset = "TempOffset";

        /// <summary>
        /// Values of a device's Type element. StoreDevice picks one from the runtime class of each
        /// DeviceName, and LoadDevice compares them case-insensitively to choose which class to
        /// rebuild; the stored text, not the constant's identifier, is what has to stay stable.
        /// </summary>
        const string StrCBA = "CBA";
        const string StrCellread = "CellRead";
        const string StrCharger = "Charger";
        const string StrAMP2PC = "AIU";

        // test profile names
        const string StrTestProfileName = "Name";
        const string StrTestProfileBatteryType = "BatteryType";
        const string StrTestProfileBatteryCapacity = "BatteryCapacity";
        const string StrTestProfileBatteryVoltage = "BatteryVoltage";
        const string StrTestProfileBatteryCells = "BatteryCells";
        const string StrTestProfileBatteryWeight = "BatteryWeight";
        const string StrTestProfileBatteryAge = "BatteryAge";
        const string StrTestProfileBatteryManufacturer = "BatteryManufacturer";
        const string StrTestProfileBatteryNotes = "BatteryNotes";
        const string StrTestProfileTestType = "TestType";
        const string StrTestProfileCutoffVoltage = "CutoffVoltage";
        const string StrTestProfileSampleRate = "SampleRate";
        const string StrTestProfilePowerAmps = "PowerAmps";
        const string StrTestProfileReadOnly = "ReadOnly";

        // missions
        const string StrTestProfileMissionCurrent = "MisionCurrent";
        /// <summary>
        /// The mission element names are matched with the spelling given here (letter case aside),
        /// so that spelling is part of the file format and must be kept as is.
        /// </summary>
        const string StrTestProfileMissionTime = "MisionTime";
        const string StrTestProfileMissionStopMinTime = "MisionStopMinTime";
        const string StrTestProfileMissionGraphType = "MissionGraphType";
        const string StrTestProfileMissionStopCapacity = "MisionStopCapacity";

        // discharge
        const string StrTestProfileDischargeCurrent = "DischargeCurrent";
        const string StrTestProfileDischargeGraphType = "DischargeGraphType";
        const string StrTestProfileDischargeGraphTemp = "DischargeGraphTemp";
        const string StrTestProfileDischargeRecovery = "DischargeRecovery";
        const string StrTestProfileDischargeRecoveryDur = "DischargeRecoveryDur";
        const string StrTestProfileDischargePassFail = "DischargePassFail";
        const string StrTestProfileDischargeThresholdType = "DischargeThresholdType";
        const string StrTestProfileDischargePercent = "DischargePercent";
        const string StrTestProfileDischargeMinAh = "DischargeMinAh";
        const string StrTestProfileDischargeMinWattHrs = "DischargeMinWattHrs";
        const string StrDischargeMonitoringTime = "DischargeMonitoringTime";

        // charge monitor
        const string StrTestProfileChargeMonitorMaxTime = "ChargeMonitorMaxTime";

        const string StrTestProfileChargeMonitorGraphType = "ChargeMonitorGraphType";
        const string StrTestProfileChargeMonitorGraphTemp = "ChargeMonitorGraphTemp";

        /// <summary>
        /// On disk the charge-monitor option elements start with Monitor rather than ChargeMonitor;
        /// only the constant values matter when reading and writing.
        /// </summary>
        const string StrTestProfileChargeMonitorAllowCharge = "MonitorAllowCharge";
        const string StrTestProfileChargeMonitorMaxChargeDurEnabled = "MonitorMaxChargeDurEnabled";
        const string StrTestProfileChargeMonitorMaxChargeDurUnit = "MonitorMaxChargeDurUnit";
        const string StrTestProfileChargeMonitorMaxChargeDur = "MonitorMaxChargeDur";
        const string StrTestProfileChargeMonitorCutoffCurrentEnabled = "MonitorCutoffCurrentEnabled";
        const string StrTestProfileChargeMonitorCutoffCurrent = "MonitorCutoffCurrent";
        const string StrTestProfileChargeMonitorStopChargeExceeding = "MonitorStopChargeExceeding";
        const string StrTestProfileChargeMonitorStopChargeExceedingEnabled = "MonitorStopChargeExceedingEnabled";

        // duty cycle
        const string StrTestProfileDutyCycleLoadType = "DutyCycleLoadType";
        const string StrTestProfileDutyCycleCurrent = "DutyCycleCurrent";
        const string StrTestProfileDutyCyclePeriodOn = "DutyCyclePeriodOn";
        const string StrTestProfileDutyCyclePeriodOff = "DutyCyclePeriodOff";
        const string StrTestProfileDutyCycleGraphType = "DutyCycleGraphType";
        const string StrTestProfileDutyCycleMaxCyclesEnabled = "DutyCycleMaxCyclesEnabled";
        const string StrTestProfileDutyCycleMaxCycles = "DutyCycleMaxCycles";

        const string StrTestProfileConstantPowerPower = "ConstantPowerPower";
        const string StrTestProfileConstantPowerGraphType = "ConstantPowerGraphType";
        const string StrTestProfileConstantPowerStopTestAfterEnabled = "ConstantPowerStopTestAfterEnabled";
        const string StrTestProfileConstantPowerStopTestAfterUnit = "ConstantPowerStopTestAfterUnit";
        const string StrTestProfileConstantPowerStopTestAfterDur = "ConstantPowerStopTestAfterDur";

        const string StrTestProfileConstantResistanceGraphType = "ConstantResistanceGraphType";
        const string StrTestProfileConstantResistanceValue = "ConstantResistanceValue";
        const string StrTestProfileConstantResistanceGraphTemp = "ConstantResistanceGraphTemp";
        const string StrTestProfileConstantResistanceStopTestAfterEnabled = "ConstantResistanceStopTestAfterEnabled";
        const string StrTestProfileConstantResistanceStopTestAfterUnit = "ConstantResistanceStopTestAfterUnit";
        const string StrTestProfileConstantResistanceStopTestAfterDur = "ConstantResistanceStopTestAfterDur";

        const string StrTestProfileMultipleDischargeGraphType = "MultipleDischargeGraphType";
        const string StrTestProfileMultipleDischargeUnits = "MultipleDischargeUnits";
        /// <summary>
        /// Per-point element names. StoreTestProfile appends the point index, giving names such as
        /// MultipleDischargeAmpsPoint0, and LoadTestProfile finds them with Contains and reads the
        /// index from the text after the prefix.
        /// </summary>
        const string StrTestProfileMultipleDischargeDurationPoint = "MultipleDischargeDurationPoint";
        const string StrTestProfileMultipleDischargeAmpsPoint = "MultipleDischargeAmpsPoint";
        const string StrTestProfileMultipleDischargeGraphTemp = "MultipleDischargeGraphTemp";
        const string StrTestProfileMultipleDischargeLoop = "MultipleDischargeLoop";
        /// <summary>
        /// Count of points. On reading it resizes the point arrays, so in a file it has to come
        /// before the point elements, which is the order StoreTestProfile writes.
        /// </summary>
        const string StrTestProfileMultipleDischargePoints = "MultipleDischargePoints";

        // power profile
        const string StrTestProfilePowerProfileCurrentIncrement = "PowerProfileCurrentIncrement";
        const string StrTestProfilePowerProfileInitialCurrent = "PowerProfileInitialCurrent";
        const string StrTestProfilePowerProfileCutoffCurrent = "PowerProfileCutoffCurrent";
        const string StrTestProfilePowerProfileGraphType = "PowerProfileGraphType";
        const string StrTestProfilePowerProfileHoldTime = "PowerProfileHoldTime";
        const string StrTestProfilePowerProfileShowVoltageNotes = "ShowVoltageNotes";
        const string StrTestProfilePowerProfileIncrementRate = "IncrementRate";

        // charge-discharge
        const string StrTestProfileChargeDischargeTestAmps = "ChargeDischaregeTestAmps";
        const string StrTestProfileChargeDischargeMaxV = "ChargeDischargeMaxV";
        const string StrTestProfileChargeDischargeGraphType = "ChargeDischargeGraphType";
        const string StrTestProfileChargeDischargeCycleCount = "ChargeDischargeCycleCount";
        const string StrTestProfileChargeDischargeFirst = "ChargeDischargeFirst";
        const string StrTestProfileChargeDischargeGraphCurrent = "ChargeDischargeGraphCurrent";
        const string StrTestProfileChargeDischargeGraphVoltage = "ChargeDischargeGraphVoltage";
        const string StrTestProfileChargeDischargeGraphTemp = "ChargeDischargeGraphTemp";
        const string StrTestProfileChargeDischargeChargeBack = "ChargeDischargeChargeBack";
        const string StrTestProfileChargeDischargeChargeBackFull = "ChargeDischargeChargeBackFull";
        /// <summary>
        /// ChargeDischargeRecovery is only read, and it sets both recovery values at once;
        /// StoreTestProfile writes the separate AfterDischarge and AfterCharge elements instead.
        /// </summary>
        const string StrTestProfileChargeDischargeRecovery = "ChargeDischargeRecovery";
        const string StrTestProfileChargeDischargeRecoveryAfterDischarge = "ChargeDischargeRecoveryAfterDischarge";
        const string StrTestProfileChargeDischargeRecoveryAfterCharge = "ChargeDischargeRecoveryAfterCharge";
        const string StrTestProfileChargeDischargeIgnoreTime = "ChargeDischargeIgnoreTime";
        const string StrTestProfileChargeDischargeMaxCharge = "ChargeDischargeMaxCharge";
        const string StrTestProfileChargeDischargeMinChargeAmps = "ChargeDischargeMinChargeAmps";
        const string StrTestProfileChargeDischargeMaxChargeEnabled = "ChargeDischargeMaxChargeEnable";
        const string StrTestProfileChargeDischargeMinChargeAmpsEnabled = "ChargeDischargeMinChargeAmpsEnable";
        const string StrTestProfileChargeDischargeMaxChargeUnits = "ChargeDischargeMaxChargeUnits";
        const string StrTestProfileChargeDischargeMaxDischargeTimeEnabled = "ChargeDischargeMaxDischargeTimeEnabled";
        const string StrTestProfileChargeDischargeMaxDischargeTime = "ChargeDischargeMaxDischargeTime";
        const string StrTestProfileChargeDischargeCutoffVEnabled = "ChargeDischargeCutoffVEnabled";
        const string StrTestProfileChargeDischargeCutoffV = "ChargeDischargeCutoffV";

        // timed test
        const string StrTestProfileTimedDischargeCurrent = "TimedDischargeCurrent";
        const string StrTestProfileTimedDischargeAmount = "TimedDischargeAmount";
        const string StrTestProfileTimedDischargeStartingPercent = "TimedDischargeStartingPercent";
        const string StrTestProfileTimedDischargeGraphType = "TimedDischargeGraphType";
        const string StrTestProfileTimedDischargeUnits = "TimedDischargeUnits";

        // dynimic load
        const string StrTestProfileDynamicLoadType = "DynamicLoadType";
        const string StrTestProfileDynamicLoadValue = "DynamicLoadValue";
        const string StrTestProfileDynamicGraphType = "DynamicGraphType";
        const string StrTestProfileDynamicGraphTemp = "DynamicGraphTemp";

        //Internal resistance measurement
        const string StrTestProfileInternalResistanceCurrent = "InternalResistanceCurrent";
        const string StrTestProfileInternalResistanceDuration = "InternalResistanceDuration";
        const string StrTestProfileSecondTierCurrent = "SecondTierCurrent";
        const string StrTestProfileSecondTierDuration = "SecondTierDuration";

        /// <summary>
        /// Enumerate possible FromFile results
        /// </summary>
        /// 
        public enum FromFileResult : int
        {
            /// <summary>
            /// OK also covers the case where a missing main file was replaced by freshly written
            /// defaults. CANT_OPEN means the file was missing and no defaults were asked for.
            /// INVALID_CONTENTS covers a zero-length file and any exception while reading or
            /// parsing.
            /// </summary>
            OK, CANT_OPEN, INVALID_CONTENTS,
        }

        /// <summary>
        /// Reports _isWriteable, which becomes false once any save has failed with
        /// UnauthorizedAccessException.
        /// </summary>
        public bool isWriteable {
            get {
                return _isWriteable;
            }
        }

        /// <summary>
        /// Shared constructor body: picks the per-user file paths, seeds the per-user main file
        /// from the machine-wide one when needed, optionally rebuilds the device-name list, and
        /// fills the defaults. It reads no settings from disk, so Load or FromFile must be called
        /// afterwards.
        /// </summary>
        void _AppSettings(bool resetDeviceNames)
        {
            // we need this zoodoo for migration from Native installed-only PROGRAMDATA appsettings to native+non-native appsettings in user's APPDATA
            //   installing to PROGRAMDATA allows only administrators to write configuration files, which wasn't conpatible with non-administrator users
            var appSettingsPathAppData = Path.Combine(APPDATA_CONFIG_DIR, EXE_FILENAME + ".Settings.xml");
            // Secondary profile file, placed beside the main one in the per-user folder.
            var altAppSettingsPathAppData = Path.Combine(APPDATA_CONFIG_DIR, EXE_FILENAME + ".Secondary.xml");
            // Machine-wide location of the main file under the common application-data folder,
            // used only as a copy source.
            var appSettingsPathProgramData = Path.Combine(Path.Combine(PROGRAMDATA_PATH, EXE_FILENAME), EXE_FILENAME + ".Settings.xml");
                var altappSettingsPathProgramData = Path.Combine(Path.Combine(PROGRAMDATA_PATH, EXE_FILENAME), EXE_FILENAME + ".Secondary.xml");

            // Copies only when the per-user main file is missing or empty and the machine-wide one
            // exists with content. An existing non-empty per-user file is never overwritten here,
            // so after one successful copy this condition is false on later starts.
            if(!_IsFileReadable(appSettingsPathAppData) && _IsFileReadable(appSettingsPathProgramData))
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING, string.Format("AppSettings: Found global program settings but no user settings.\nCopying from {0} to {1}", appSettingsPathProgramData, appSettingsPathAppData));
                try
                {
                    // The per-user folder may not exist yet on first run, and File.Copy does not
                    // create directories.
                    var appSettingsAppDataDirectoryName = Path.GetDirectoryName(appSettingsPathAppData);
                
                    if (!Directory.Exists(appSettingsAppDataDirectoryName))
                    {
                        Directory.CreateDirectory(appSettingsAppDataDirectoryName);
                    }

                    // Overwrite is true because the per-user file may exist with zero length,
                    // which _IsFileReadable treats as absent.
                    File.Copy(appSettingsPathProgramData, appSettingsPathAppData, true);
                }
                catch (UnauthorizedAccessException)
                {
                    // Without write access the copy is skipped and the per-user path is still
                    // used; Load then handles the missing or empty file.
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, string.Format("AppSettings: Attempted to write to {0} but was unauthorized to", appSettingsPathAppData));
                }
                catch (Exception e)
                {
                    // Any other failure is reported through Program.ErrorHandler, and construction
                    // still continues with the per-user paths.
                    Program.ErrorHandler(e);
                }
            }

            // The per-user paths are used whether or not the copy succeeded; this class never
            // reads the machine-wide files as settings directly.
            _appSettingsPath = appSettingsPathAppData;
            _altAppSettingsPath = altAppSettingsPathAppData;

            // When requested, Program.DeviceNames is replaced with an empty collection and
            // refilled through ConnectEngine before defaults are set; LoadDevice later adds saved
            // devices to whatever collection is current at that time.
            if (resetDeviceNames) {
               Program.DeviceNames = new DeviceNames();
               ConnectEngine.RepopulateDeviceNames();
            }
            // Runs once per object: ListDictionary.Add throws on a key that is already present, so
            // calling it again on the same instance would fail.
            InitSettings();
        }

        private bool _IsFileReadable(string filename)
        {
            // A zero-length file counts as unreadable, so an empty per-user file does not block
            // the migration copy.
            return File.Exists(filename) && new FileInfo(filename).Length > 0;
        }

        public AppSettings()
        {
            // Both collections must exist before _AppSettings runs, since InitSettings adds to
            // _basicSettings. Readonly fields can only be assigned in a constructor or
            // initializer, so _AppSettings cannot create them itself.
            _basicSettings = new ListDictionary();
            _testProfiles = new TestProfiles();
            _AppSettings(false);
        }

        /// <summary>
        /// Same as the default constructor, except that true also resets and repopulates the global
        /// device-name list first.
        /// </summary>
        public AppSettings(bool resetDeviceNames)
        {
            _basicSettings = new ListDictionary();
            _testProfiles = new TestProfiles();
            _AppSettings(resetDeviceNames);
        }

        ~AppSettings()
        {
            // Dispose(false) returns at once, so an object that is finalized without being
            // disposed does not save its changes.
            Dispose(false);
        }

        public void Dispose()
        {
            // Saves pending changes, then suppresses the finalizer, whose call would do nothing
            // anyway.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose call gets past this check.
            if (!disposing) return;

            // Unchanged settings are not rewritten, so disposing after a plain Load leaves the
            // file untouched.
            if (!_modified)
                return;

            // Writes straight to the main path through the public ToFile, which does not check
            // isWriteable. A failure is logged or reported inside ToFile, and _modified is left
            // set.
            ToFile(_appSettingsPath);
        }

        /// <summary>
        /// Get the app settings filename
        /// </summary>
        public String Filename
        {
            // Path of the per-user main settings file, available even before that file exists.
            get { return _appSettingsPath; }
        }

        /// <summary>
        /// Whether the settings have been read from file
        /// </summary>
        public bool Loaded
        {
            // True after the main or secondary file has been parsed, or after defaults were
            // written for a missing main file; a failed read leaves the previous value unchanged.
            get { return _loaded; }
        }

        /// <summary>
        /// Whether these settings have been changed since last saved to file
        /// </summary>
        public bool Modified
        {
            // Set by setters and cleared only by a successful read or Save, never by Dispose.
            get { return _modified; }
        }

        /// <summary>
        /// (Re)read all settings from auto filename
        /// </summary>
        public void Load()
        {
            // Main file: moves a same-named file from the executable's folder if the per-user one
            // is missing, writes defaults if it is still missing, and shows read errors. The
            // result is discarded, so callers see failures only through the error handler or
            // Loaded.
            _FromFile(_appSettingsPath, true, true, true, false); // store settings

                // The secondary file is then read with isAltFile set, without migration, defaults
                // or error display, and a missing file just yields CANT_OPEN, which is ignored.
                // ParseXml treats it like the main file, so only its test profiles are handled
                // differently.
                _FromFile(_altAppSettingsPath, false, false, false, true); // store testprofiles, without touching the rest of the settings
        }

        /// <summary>
        /// Modified as of 3.4.6
        /// Send false if you just want to close down and see all of the ini
        ///     file info.
        /// Send true if you actually want things to be registered, just like
        ///     default "save" behavior.
        /// </summary>
        /// <param name="forceSaveDefaults"></param>
        public void Save(Boolean forceSaveDefaults)
        {
            // Writes when the main file was read (or defaults were created) or when the caller
            // forces it. With false and nothing loaded, the file on disk is left alone, so
            // defaults do not replace settings that were never read.
            if (_loaded || forceSaveDefaults)
            {
                ToFile(_appSettingsPath);
                _modified = false;
            }
        }

        // Keep this save behavior consistent with what it was before for older files
        public void Save()
        {
            // Same as Save(true): it always writes, whether or not anything was loaded.
            Save(true);
        }

        /// <summary>
        /// Device Names stored as Device element.
        /// <snhould move from here really>
        /// </summary>
        public String Keys
        {
            // Keys and Names are plain string settings. Both are kept in _basicSettings, but
            // StoreSettings skips Names, so only Keys reaches the file.
            get { return (String)_basicSettings["Keys"]; }
            set
            {
                _basicSettings["Keys"] = value;
                _modified = true;
            }
        }

        /// <summary>
        /// Device Names stored as Device element.
        /// <snhould move from here really>
        /// </summary>
        public String Names
        {
            get { return (String)_basicSettings["Names"]; }
            set
            {
                // Marks the object modified even though StoreSettings never writes this value, so
                // a change here lasts only for the running process.
                _basicSettings["Names"] = value;
                _modified = true;
            }
        }

        public Boolean LogCBAData
        {
            // Each typed getter unboxes the stored value directly. This works because InitSettings
            // gives every key a default of the matching type and LoadSetting keeps that type when
            // reading; a missing or retyped entry would throw here instead of returning a default.
            get { return (bool)_basicSettings["LogCBAData"]; }
            set
            {
                _basicSettings["LogCBAData"] = value;
                _modified = true;
            }
        }

        public bool DisplayFahrenheit
        {
            // Display preference only; nothing in this class converts stored values, and
            // TempLimitF and TempLimitC remain separate entries.
            get { return (bool)_basicSettings["DisplayFahrenheit"]; }
            set
            {
                _basicSettings["DisplayFahrenheit"] = value;
                _modified = true;
            }
        }

        public string WeightUnits
        {
            get
            {
                // Derived from DisplayLbs alone: true gives lbs and false gives kg. It has no
                // entry of its own and is not saved.
                if (DisplayLbs)
                    return "lbs";
                return "kg";
            }
        }

        public bool DisplayLbs
        {
            get
            {
                // Unlike the other getters, this one tolerates a missing entry and falls back to
                // true, the same value InitSettings stores.
                bool retVal = true;
                if (_basicSettings["DisplayLbs"] != null)
                {
                    retVal = (bool)_basicSettings["DisplayLbs"];
                }
                return retVal;
            }
            set
            {
                _basicSettings["DisplayLbs"] = value;
                _modified = true;
            }
        }

        public String DockConfig {
            // A layout string. ParseXml resets it to empty after reading a file whose Version is
            // older than 3.5, so older layouts are dropped rather than applied.
            get { return (String)_basicSettings["DockConfig"]; }
            set
            {
                _basicSettings["DockConfig"] = value;
                _modified = true;
            }
        }

        /// <summary>
        /// Can't do WinFormsPersist to persist the main window. Doesn't let you set explicit X, Y, width, height
        ///   - java-style sizing, or resolution automatic setups really
        /// </summary>
        public bool SaveWindowPos
        {
            get { return (bool)_basicSettings["SaveWindowPos"]; }
            set
            {
                _basicSettings["SaveWindowPos"] = value;
                _modified = true;
            }
        }

        public bool OpenLastFiles
        {
            get { return (bool)_basicSettings["OpenLastFiles"]; }
            set
            {
                _basicSettings["OpenLastFiles"] = value;
                _modified = true;
            }
        }

        public bool TempLimit
        {
            get { return (bool)_basicSettings["TempLimit"]; }
            set
            {
                _basicSettings["TempLimit"] = value;
                _modified = true;
            }
        }
        public double TempLimitF
        {
            get { return (double)_basicSettings["TempLimitF"]; }
            set
            {
                _basicSettings["TempLimitF"] = value;
                _modified = true;
            }
        }
        public double TempLimitC
        {
            get { return (double)_basicSettings["TempLimitC"]; }
            set
            {
                _basicSettings["TempLimitC"] = value;
                _modified = true;
            }
        }

        public bool PrintBlackWhite
        {
            get { return (bool)_basicSettings["PrintBlackWhite"]; }
            set
            {
                _basicSettings["PrintBlackWhite"] = value;
                _modified = true;
            }
        }

        public String LastTestProfile
        {
            // Holds a profile name as text; there is no check here that a profile with that name
            // exists.
            get { return (String)_basicSettings["LastTestProfile"]; }
            set
            {
                _basicSettings["LastTestProfile"] = value;
                _modified = true;
            }
        }

        public String LastFile
        {
            // Plain text path; there is no check here that the file still exists.
            get { return (String)_basicSettings["LastFile"]; }
            set
            {
                _basicSettings["LastFile"] = value;
                _modified = true;
            }
        }

        public bool HideTestDescription
        {
            get { return (bool)_basicSettings["HideTestDescription"]; }
            set
            {
                _basicSettings["HideTestDescription"] = value;
                _modified = true;
            }
        }

        public BatteryType LastBatteryType
        {
            // Stored as a boxed int rather than as the enum, so StoreSetting writes the number
            // through its Int32 branch and LoadSetting parses it back with ToInt32. For example,
            // member value 0 is written as 0 and read back as 0, which the getter's cast turns
            // into the enum.
            get { return (BatteryType)_basicSettings["LastBatteryType"]; }
            set
            {
                _basicSettings["LastBatteryType"] = (int)value;
                _modified = true;
            }
        }

        public TestType LastTestType
        {
            // Same int storage as LastBatteryType; the default is TestType.Discharge.
            get { return (TestType)_basicSettings["LastTestType"]; }
            set
            {
                _basicSettings["LastTestType"] = (int)value;
                _modified = true;
            }
        }

        public PowerAmpType LastPowerAmpType
        {
            // This is separate from the PowerAmpType entry that InitSettings also adds; this
            // property reads and writes only LastPowerAmpType.
            get { return (PowerAmpType)_basicSettings["LastPowerAmpType"]; }
            set
            {
                _basicSettings["LastPowerAmpType"] = (int)value;
                _modified = true;
            }
        }

        public bool AntiAliasText
        {
            get { return (bool)_basicSettings["AntiAliasText"]; }
            set
            {
                _basicSettings["AntiAliasText"] = value;
                _modified = true;
            }
        }

        public bool AntiAliasGraphics
        {
            get { return (bool)_basicSettings["AntiAliasGraphics"]; }
            set
            {
                _basicSettings["AntiAliasGraphics"] = value;
                _modified = true;
            }
        }

        public Boolean PlayToneWhenFinished
        {
            // The property name differs from the stored key: the file entry is named ToneWhenDone,
            // and RepeatTone and RepeatTonePeriod likewise use ToneRepeat and ToneRepeatPeriod.
            get { return (bool)_basicSettings["ToneWhenDone"]; }
            set
            {
                _basicSettings["ToneWhenDone"] = value;
                _modified = true;
            }
        }

        public Boolean RepeatTone
        {
            get { return (bool)_basicSettings["ToneRepeat"]; }
            set
            {
                _basicSettings["ToneRepeat"] = value;
                _modified = true;
            }
        }

        public int RepeatTonePeriod
        {
            // Boxed int with default 3. A file value such as 5 is parsed with XmlConvert.ToInt32,
            // while non-integer text makes _FromFile report INVALID_CONTENTS after earlier
            // settings were already applied.
            get { return (int)_basicSettings["ToneRepeatPeriod"]; }
            set
            {
                _basicSettings["ToneRepeatPeriod"] = value;
                _modified = true;
            }
        }

        /// <summary>
        /// Test profiles
        /// </summary>
        public TestProfiles TestProfiles {
            // Returns the live collection. Profiles added or removed through it are saved by
            // ToFile, except those flagged as coming from the secondary file, and changes made
            // through it do not set Modified.
            get { return _testProfiles; }
        }

        public String PrintTitle
        {
            get { return (String)_basicSettings["PrintTitle"]; }
            set
            {
                _basicSettings["PrintTitle"] = value;
                _modified = true;
            }
        }

        /// <summary>
        /// This is the chart title that will be automatically set (if not empty) when a new test is selected
        /// </summary>
        public String DefaultChartTitle
        {
            get
            {
                // InitSettings always adds this key, so the Contains check only matters if the
                // entry is removed; the fallback is an empty string, which means no automatic
                // title.
                return (_basicSettings.Contains("DefaultChartTitle")) ? (String)_basicSettings["DefaultChartTitle"] : "";
            }
            set
            {
                _basicSettings["DefaultChartTitle"] = value;
                _modified = true;
            }
        }

        /// <summary>
        /// Display the PCB temerature instead of the Heat Sink temperature
        /// </summary>
        public bool DisplayPCBTemperature
        {
            // Stored under DisplayHeatSinkTemperature even though the property is named for the
            // PCB. Files keep that key, so renaming it would make LoadSetting ignore saved values
            // and fall back to the default.
            get { return (bool)_basicSettings["DisplayHeatSinkTemperature"]; }
            set
            {
                _basicSettings["DisplayHeatSinkTemperature"] = value;
                _modified = true;
            }
        }

        /// <summary>
        /// Label Logo Filename. Set when no jpg is specified, so that a logo always shows up on the label
        /// </summary>
        public String LabelLogoFilename
        {
            // Empty by default and stored as text, with no check that the file exists.
            get { return (String)_basicSettings["LabelLogoFilename"]; }
            set
            {
                _basicSettings["LabelLogoFilename"] = value;
                _modified = true;
            }
        }

        /// <summary>
        /// Label Text. Set when no front panel text is set so that some text always appears on the label if requested
        /// </summary>
        public String LabelTextLines
        {
            get { return (String)_basicSettings["LabelTextLines"]; }
            set
            {
                _basicSettings["LabelTextLines"] = value;
                _modified = true;
            }
        }

        /// <summary>
        /// Label Text. Set when the user requests label
        /// </summary>
        public Boolean LabelIncludeLogo {
            get { return (bool)_basicSettings["LabelIncludeLogo"]; }
            set
            {
                _basicSettings["LabelIncludeLogo"] = value;
                _modified = true;
            }
        }

        public String WorkingDirectory
        {
            // The default comes from Program.GetDefaultTestsDirectory at construction and is
            // replaced by the file's value when one is read.
            get { return (String)_basicSettings["WorkingDirectory"]; }
            set
            {
                _basicSettings["WorkingDirectory"] = value;
                _modified = true;
            }
        }

        /// <summary>
        /// When true the working directory changes as tests are saved / opened
        /// </summary>
        public Boolean UpdateWorkingDirectory {
            get { return (bool)_basicSettings["UpdateWorkingDirectory"]; }
            set
            {
                _basicSettings["UpdateWorkingDirectory"] = value;
                _modified = true;
            }
        }

        public String UserEmail
        {
            // Stored and written as plain text in the settings file.
            get { return (String)_basicSettings["UserEmail"]; }
            set
            {
                _basicSettings["UserEmail"] = value;
                _modified = true;
            }
        }

        public Boolean WarnOnNoisyDischargeLine {
            // The WarnOn flags all default to true in InitSettings and follow the same unboxing
            // pattern as the other bool settings.
            get { return (bool)_basicSettings["WarnOnNoisyDischargeLine"]; }
            set
            {
                _basicSettings["WarnOnNoisyDischargeLine"] = value;
                _modified = true;
            }
        }

        public Boolean WarnOnDirectoryChanged {
            get { return (bool)_basicSettings["WarnOnDirectoryChanged"]; }
            set
            {
                _basicSettings["WarnOnDirectoryChanged"] = value;
                _modified = true;
            }
        }

        public Boolean WarnOnNewSoftwareVerAvailable {
            get { return (bool)_basicSettings["WarnOnNewSoftwareVerAvailable"]; }
            set
            {
                _basicSettings["WarnOnNewSoftwareVerAvailable"] = value;
                _modified = true;
            }
        }

        public Boolean WarnOnBatterySpecs
        {
            get { return (bool)_basicSettings["WarnOnBatterySpecs"]; }
            set
            {
                _basicSettings["WarnOnBatterySpecs"] = value;
                _modified = true;
            }
        }

        public Boolean WarnOnCutoffVTooLow {
            get { return (bool)_basicSettings["WarnOnCutoffVTooLow"]; }
            set
            {
                _basicSettings["WarnOnCutoffVTooLow"] = value;
                _modified = true;
            }
        }

        public Boolean WarnOnTestAmpsTooHigh {
            get { return (bool)_basicSettings["WarnOnTestAmpsTooHigh"]; }
            set
            {
                _basicSettings["WarnOnTestAmpsTooHigh"] = value;
                _modified = true;
            }
        }

        public Boolean WarnOnHighCurrentLowVoltage {
            get { return (bool)_basicSettings["WarnOnHighCurrentLowVoltage"]; }
            set
            {
                _basicSettings["WarnOnHighCurrentLowVoltage"] = value;
                _modified = true;
            }
        }

        public Boolean WarnOnDutyCycleSampleRate {
            get { return (bool)_basicSettings["WarnOnDutyCycleSampleRate"]; }
            set
            {
                _basicSettings["WarnOnDutyCycleSampleRate"] = value;
                _modified = true;
            }
        }

        public Boolean WarnOnMultipleDischargeSampleRate {
            get { return (bool)_basicSettings["WarnOnMultipleDischargeSampleRate"]; }
            set
            {
                _basicSettings["WarnOnMultipleDischargeSampleRate"] = value;
                _modified = true;
            }
        }

        public Boolean WarnOnPowerProfileHoldTime {
            get { return (bool)_basicSettings["WarnOnPowerProfileHoldTime"]; }
            set
            {
                _basicSettings["WarnOnPowerProfileHoldTime"] = value;
                _modified = true;
            }
        }

        public Boolean WarnOnCDNoDischargeEndConditions {
            get { return (bool)_basicSettings["WarnOnCDNoDischargeEndConditions"]; }
            set
            {
                _basicSettings["WarnOnCDNoDischargeEndConditions"] = value;
                _modified = true;
            }
        }

        public Boolean IgnoreAmplifierWattageLimits {
            // Stored under IgnoreAmpWattLimits, a shorter key than the property name; the default
            // is false.
            get { return (bool)_basicSettings["IgnoreAmpWattLimits"]; }
            set
            {
                _basicSettings["IgnoreAmpWattLimits"] = value;
                _modified = true;
            }
        }


        public Boolean ChangeSecondsToMinutes
        {
            get { return (bool)_basicSettings["ChangeSecondsToMinutes"]; }
            set
            {
                _basicSettings["ChangeSecondsToMinutes"] = value;
                _modified = true;
            }
        }

        public double VoltageOffset
        {
            // Boxed Double with default 0.0; the double literal in InitSettings makes the Double
            // branches of LoadSetting and StoreSetting apply.
            get { return (double)_basicSettings["VoltageOffset"]; }
            set
            {
                _basicSettings["VoltageOffset"] = value;
                _modified = true;
            }
        }

        /// <summary>
        /// Initialize settings in ListDictionary
        /// </summary>
        void InitSettings()
        {
            // Each default's runtime type acts as the schema for its setting: LoadSetting converts
            // file text to that type and StoreSetting formats by it, so an int default for a value
            // read as double would make its getter's cast fail. New keys appear at the end of the
            // saved Settings element because ListDictionary keeps insertion order.
            _basicSettings.Add("Keys", "");
            _basicSettings.Add("Names", "");
            _basicSettings.Add("LogCBAData", false);
            // ExtTempOffset, LabCalCurrentOffset, TestLeadResistance and PowerAmpType have no
            // property in this class, but they are still read from and written to the file like
            // every other entry.
            _basicSettings.Add("ExtTempOffset",(double) 0);
            // The plain 0 literal makes this entry a boxed int, unlike its neighbours cast to
            // double, so it is parsed with ToInt32 and a decimal value in the file fails the read.
            _basicSettings.Add("LabCalCurrentOffset", 0);
            _basicSettings.Add("TestLeadResistance", (Double) 0);
            _basicSettings.Add("DisplayFahrenheit", true);
            _basicSettings.Add("DisplayLbs", true);
            _basicSettings.Add("PowerAmpType", (int)PowerAmpType.NA );
            _basicSettings.Add("DockConfig", "");
            _basicSettings.Add("SaveWindowPos", true);
            _basicSettings.Add("OpenLastFiles", true);
            _basicSettings.Add("TempLimit", false);
            _basicSettings.Add("TempLimitF", (Double)0);
            _basicSettings.Add("TempLimitC", (Double)0);
            _basicSettings.Add("PrintBlackWhite", false);
            _basicSettings.Add("LastTestProfile", "");
            _basicSettings.Add("LastFile", "");
            _basicSettings.Add("HideTestDescription", false);
            // Enum defaults are cast to int so the Int32 branches handle them; a boxed enum would
            // match none of LoadSetting's type tests and be replaced by raw text on read.
            _basicSettings.Add("LastBatteryType", (int)BatteryType.NiCd);
            _basicSettings.Add("LastTestType", (int)TestType.Discharge);
            _basicSettings.Add("LastPowerAmpType", (int)PowerAmpType.NA);
            _basicSettings.Add("AntiAliasText", false);
            _basicSettings.Add("AntiAliasGraphics", false);
            _basicSettings.Add("ToneWhenDone", true);
            _basicSettings.Add("ToneRepeat", true);
            _basicSettings.Add("ToneRepeatPeriod", 3);
            // This default is built from the branding's company and short product names when the
            // object is constructed.
            _basicSettings.Add("PrintTitle", Branding.Instance.GetCompanyName+" - "+Branding.Instance.GetProductShort );
            _basicSettings.Add("DefaultChartTitle", "");
            _basicSettings.Add("DisplayHeatSinkTemperature", false);
            _basicSettings.Add("WorkingDirectory", Program.GetDefaultTestsDirectory() );
            _basicSettings.Add("UpdateWorkingDirectory", true);
            _basicSettings.Add("UserEmail", "");
            _basicSettings.Add("LabelLogoFilename", "");
            _basicSettings.Add("LabelTextLines", "");
            _basicSettings.Add("LabelIncludeLogo", false);
            _basicSettings.Add("WarnOnNewSoftwareVerAvailable", true);
            _basicSettings.Add("WarnOnNoisyDischargeLine", true);
            _basicSettings.Add("WarnOnDirectoryChanged", true);
            _basicSettings.Add("WarnOnBatterySpecs", true);
            _basicSettings.Add("WarnOnCutoffVTooLow", true);
            _basicSettings.Add("WarnOnTestAmpsTooHigh", true);
            _basicSettings.Add("WarnOnHighCurrentLowVoltage", true);
            _basicSettings.Add("WarnOnDutyCycleSampleRate", true);
            _basicSettings.Add("WarnOnMultipleDischargeSampleRate", true);
            _basicSettings.Add("WarnOnPowerProfileHoldTime", true);
            _basicSettings.Add("WarnOnCDNoDischargeEndConditions", true);
            _basicSettings.Add("IgnoreAmpWattLimits", false);
            _basicSettings.Add("ChangeSecondsToMinutes", true);
            _basicSettings.Add("VoltageOffset", 0.0);
        }

        /// <summary>
        /// Read settings from specified file.
        /// An error if the file doesn't exist
        /// </summary>
        /// <param name="filename">The name of the file to read from.</param>
        public AppSettings.FromFileResult FromFile(String filename)
        {
            // Reads any given file without moving, creating or showing errors, so the caller
            // decides what to do with CANT_OPEN or INVALID_CONTENTS. It does not change Filename,
            // so a later Save still writes to the per-user path.
            FromFileResult stats = _FromFile(filename, false, false, false, false);
            // The secondary file is parsed again after every FromFile, adding its profiles through
            // _testProfiles.Add once more; its result is discarded.
            _FromFile(_altAppSettingsPath, false, false, false, true);
            return stats;
        }

        /// <summary>
        /// Shared reader. searchForOtherFiles allows moving a same-named file from the executable's
        /// folder, loadDefaultsOnError writes the current in-memory settings when nothing is found,
        /// showException routes read errors to Program.ErrorHandler, and isAltFile is passed down
        /// to mark profiles from the secondary file.
        /// </summary>
        private AppSettings.FromFileResult _FromFile(String filename, Boolean searchForOtherFiles, Boolean loadDefaultsOnError, Boolean showException, Boolean isAltFile)
        {
            try 
            {
                /* Check if a settings file can be found */
                if (! File.Exists(filename) && searchForOtherFiles )
                {
                    // The move has its own try, so a failed move is only logged and the method
                    // goes on to the missing-file handling below.
                    try
                    {
                        string assemblyDirectoryPath = Assembly.GetExecutingAssembly().Location;
                        string directory = Path.GetDirectoryName(assemblyDirectoryPath);
                        // Keeps only the file name from filename and looks for it in the
                        // executable's own folder, for example Tester.Settings.xml next to
                        // Tester.exe.
                        string oldPortableFullPath = Path.Combine(directory, Path.GetFileName(filename));
                        
                        if (File.Exists(oldPortableFullPath))
                        {
                            var newSettingsDirectory = Path.GetDirectoryName(filename);

                            if (!Directory.Exists(newSettingsDirectory))
                            {
                                Directory.CreateDirectory(newSettingsDirectory);
                            }

                            // Moved rather than copied, so the old file is gone afterwards and
                            // this search finds nothing on later starts.
                            File.Move(oldPortableFullPath, filename);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the stack trace is logged; the exception message is not written
                        // here.
                        Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.StackTrace);
                    }
                }
                           
                /* If still can't find the settings file - return with a failure to find settings */
                if (! File.Exists(filename) )
                {
                    // With defaults requested, the in-memory values are written out and treated as
                    // freshly loaded; at this point they are InitSettings' defaults unless a
                    // setter changed them before Load.
                    if (loadDefaultsOnError) {
                        // ToFile's return value is not checked, so OK is returned even when the
                        // write was refused; isWriteable then reports an access failure.
                        ToFile(filename);
                        _modified = false;
                        _loaded = true;
                        return FromFileResult.OK; // as if originally loaded
                    }
                    // Without defaults, a missing file is not treated as an error and nothing is
                    // shown, even when showException is true.
                    return FromFileResult.CANT_OPEN;
                }

                // A zero-length file returns INVALID_CONTENTS directly, without an exception, so
                // no error is shown and Loaded stays as it was.
                if (new System.IO.FileInfo(filename).Length == 0)
                {
                    return FromFileResult.INVALID_CONTENTS;
                }

                // open the found file
                var xmlDoc = new XmlDocument();
                // With no resolver, XmlDocument does not fetch external DTDs or entities
                // referenced by the file.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filename);

                // Parsing updates settings, devices and profiles in place as it goes; if it throws
                // partway through, what was read before the failure stays applied.
                ParseXml(xmlDoc, isAltFile);
            }
            catch(Exception e)
            {
                // The wrapper names the file and carries the parse exception as its inner
                // exception.
                if( showException ) Program.ErrorHandler(new System.IO.IOException( string.Format("Could not load {0}. It is likely empty.", filename) , e) );
                return FromFileResult.INVALID_CONTENTS;
            }
            
            // Reached only after a full parse. Reading a file clears the modified state, because
            // memory now reflects that file on top of the defaults.
            _modified = false;
            _loaded = true;

            return FromFileResult.OK;
        }

        /// <summary>
        /// Read settings from XML node
        /// </summary>
        /// <param name="xmlDoc">Source XML containing settings to parse</param>
        private void ParseXml(XmlDocument xmlDoc, Boolean isAltFile)
        {
            // XPath is case-sensitive, so the root element must be exactly SettingsRoot. If it is
            // absent, SelectSingleNode returns null, the loop below throws, and _FromFile reports
            // INVALID_CONTENTS.
            XmlNode settingsRootNode = xmlDoc.SelectSingleNode("/" + StrSettingsRoot);
            // Set when the file's Version is too old for its dock layout and checked after every
            // top-level node.
            bool ignoreDockConfig = false;

            //Parse out the settings
            foreach (XmlNode topLevelNode in settingsRootNode.ChildNodes)
            {
                // Comment nodes are skipped by name; other node kinds, such as text, simply match
                // none of the branches.
                if (topLevelNode.Name == "#comment") {
                    continue;
                }

                // Version text is dot-separated, as ToFile writes it with three parts. Examples:
                // 2.9.1 passes v0 < 3 and 3.4.6 passes v0 <= 3 with v1 <= 4, so both clear
                // DockConfig, while 3.5.0 and 4.0.0 keep it.
                if (topLevelNode.Name.Equals(StrVersion, StringComparison.OrdinalIgnoreCase))
                {
                    // Ignore Dock Config if the settings come from an older version.
                    List<String> versionStrings = new List<String>(topLevelNode.InnerText.Split(new char[] { '.' }));
                    int v2 = 0, v1 = 0, v0 = 0;
                    // A non-numeric first part leaves the flag unchanged, so the dock layout is
                    // kept.
                    if (int.TryParse(versionStrings[0], out v0))
                    {
                        // DC ver. 3 default
                        if (v0 < 3)
                        {
                            ignoreDockConfig = true;
                        }
                        // DC ver. 4.5 default (Didn't bump to ver. 4 when it was really compatible)
                        if (int.TryParse(versionStrings[1], out v1) && int.TryParse(versionStrings[2], out v2) && v0 <= 3 && v1 <= 4)
                        {
                            // All three parts must parse for this branch. It catches releases 3.0
                            // through 3.4, which the major-version test above lets through.
                            ignoreDockConfig = true;
                        }
                    }

                }
                else if (topLevelNode.Name.Equals(StrSettings, StringComparison.OrdinalIgnoreCase))
                {
                    // Settings entries override the defaults in _basicSettings one by one; entries
                    // the file lacks keep their current values.
                    ParseSettings(topLevelNode);
                }
                else if (topLevelNode.Name.Equals(StrDevices, StringComparison.OrdinalIgnoreCase))
                {
                    // Devices are added to Program.DeviceNames; this method removes nothing
                    // already in it before adding.
                    ParseDevices(topLevelNode);
                }
                else if (topLevelNode.Name.Equals(StrTestProfiles, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // Each profile is loaded under its own try in ParseTestProfiles, so one
                        // bad profile does not stop the others.
                        ParseTestProfiles(topLevelNode, isAltFile);
                    }
                    catch (ArgumentException e)
                    {
                        // Rewrapped with a hint about older files; the ArgumentException
                        // propagates to _FromFile, which turns it into INVALID_CONTENTS.
                        throw new ArgumentException("A test file might have been called from an older version", e);
                    }

                }
                // The reset runs inside the loop after each node, so once Version has been seen,
                // DockConfig ends empty whether the Settings element came before or after it.
                if (ignoreDockConfig)
                {
                    _basicSettings["DockConfig"] = "";
                }
            }

        }

        /// <summary>
        /// Read basic settings 
        /// </summary>
        /// <param name="settingsNode">.</param>
        private void ParseSettings(XmlNode settingsNode)
        {
            // Only Setting children are used; anything else inside the Settings element is
            // ignored.
            foreach (XmlNode settingNode in settingsNode.ChildNodes)
            {
                if (settingNode.Name == "#comment") {
                    continue;
                }

                if (settingNode.Name.Equals(StrSetting, StringComparison.OrdinalIgnoreCase))
                {
                    // The attribute is looked up by exact name. A Setting element without a Name
                    // attribute is ignored, and the letter case of the name must match the key in
                    // _basicSettings.
                    XmlAttribute settingName = settingNode.Attributes["Name"];
                    if (settingName != null)
                    {
                        LoadSetting(settingName.Value, settingNode.InnerText);
                    }
                }
            }
        }

        /// <summary>
        /// Load given setting and see it with corresponding stringValue.
        /// </summary>
        /// <param name="name">The name of the setting. Duh.</param>
        /// <param name="stringValue">The XML-safe representation of the setting's value.</param>
        private void LoadSetting(String name, String stringValue)
        {
            // Only names that InitSettings created are accepted. Unknown entries from other files
            // are dropped, so they are not written back on the next save.
            if (!_basicSettings.Contains(name))
                return;

            // The current value's runtime type picks the parser. XmlConvert methods do not depend
            // on culture, so a double written as 3.5 reads back as 3.5 under any system locale,
            // and a value that does not parse throws FormatException out of the whole read.
            var o = _basicSettings[name];
            // String defaults take the text as is, and an empty element gives an empty string.
            if (o is String)
            {
                _basicSettings[name] = stringValue;
                return;
            }
            if (o is Char)
            {
                _basicSettings[name] = XmlConvert.ToChar(stringValue);
                return;
            }
            if (o is Byte)
            {
                _basicSettings[name] = XmlConvert.ToByte(stringValue);
                return;
            }
            // Int32 also covers the enum-valued settings, which InitSettings stores as int.
            if (o is Int32)
            {
                _basicSettings[name] = XmlConvert.ToInt32(stringValue);
                return;
            }
            if (o is Int64)
            {
                _basicSettings[name] = XmlConvert.ToInt64(stringValue);
                return;
            }
            if (o is Single)
            {
                _basicSettings[name] = XmlConvert.ToSingle(stringValue);
                return;
            }
            // Double settings accept XML number forms such as 1.5, -3, 1E3, INF or NaN, but not
            // comma decimals.
            if (o is Double)
            {
                _basicSettings[name] = XmlConvert.ToDouble(stringValue);
                return;
            }
            // XmlConvert.ToBoolean accepts true, false, 1 and 0; StoreSetting writes true or
            // false.
            if (o is Boolean)
            {
                _basicSettings[name] = XmlConvert.ToBoolean(stringValue);
                return;
            }
            if (o is DateTime)
            {
                // Local mode matches the mode StoreSetting uses when writing DateTime values.
                _basicSettings[name] = XmlConvert.ToDateTime(stringValue, XmlDateTimeSerializationMode.Local);
                return;
            }
            // For any other type, the raw text replaces the value.
            _basicSettings[name] = stringValue;
        }

        /// <summary>
        /// Parse Devices
        /// </summary>
        /// <param name="devicesNode"> Parse devices</param>
        private void ParseDevices(XmlNode devicesNode)
        {
            // Device elements are recognised case-insensitively; other elements and comments are
            // skipped.
            foreach (XmlNode deviceNode in devicesNode.ChildNodes)
            {
                if (deviceNode.Name == "#comment") {
                    continue;
                }

                if (deviceNode.Name.Equals(StrDevice, StringComparison.OrdinalIgnoreCase))
                {
                    // An exception from LoadDevice, such as a non-numeric Serial, is not caught
                    // here. It ends the whole read and leaves the earlier devices added.
                    LoadDevice(deviceNode);
                }
            }
        }

        /// <summary>
        /// Parse Test Profiles
        /// </summary>
        /// <param name="testProfilesNode"></param>
        /// <param name="isAltFile">Is the parsed xml the alternative settings file? */</param>
        private void ParseTestProfiles(XmlNode testProfilesNode, Boolean isAltFile)
        {
            // TestProfile elements are recognised case-insensitively; other children are ignored.
            foreach (XmlNode testProfileNode in testProfilesNode.ChildNodes)
            {
                if (testProfileNode.Name == "#comment") {
                    continue;
                }

                if (testProfileNode.Name.Equals(StrTestProfile, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // Errors in one profile are reported through Program.ErrorHandler, and
                        // that profile is skipped while the rest still load.
                        LoadTestProfile(testProfileNode, isAltFile);
                    }
                    catch (Exception e)
                    {
                        Program.ErrorHandler(e);
                    }

                }
            }
        }

        /// <summary>
        /// Read in a device and add to in-memory list.
        /// </summary>
        /// <param name="deviceNode"> the node refering ro the device. </param>
        private void LoadDevice(XmlNode deviceNode)
        {
            // Missing child elements leave these defaults: a null name, serial 0 and zero
            // calibration values.
            String type = null, name = null;
            uint serial = 0;
            int CurrentOffset = 0;
            double VoltageCalibration = 0.0;
            double TempOffset = 0.0;

            // Child elements may appear in any order and are matched case-insensitively; a
            // repeated element overwrites the earlier value.
            foreach (XmlNode childNode in deviceNode.ChildNodes)
            {
                if (childNode.Name.Equals(StrType, StringComparison.OrdinalIgnoreCase))
                {
                    type = childNode.InnerText;
                }

                if (childNode.Name.Equals(StrName, StringComparison.OrdinalIgnoreCase))
                {
                    name = childNode.InnerText;
                }

                if (childNode.Name.Equals(StrSerial, StringComparison.OrdinalIgnoreCase))
                {
                    // XmlConvert.ToUInt32 throws on negative or non-numeric text, which aborts the
                    // whole read rather than just this device.
                    serial = XmlConvert.ToUInt32(childNode.InnerText);
                }

                //Read individual CBA3 calibration
                if (childNode.Name.Equals(StrCurrentOffset, StringComparison.OrdinalIgnoreCase))
                {
                    CurrentOffset = XmlConvert.ToInt32(childNode.InnerText);
                }
                if (childNode.Name.Equals(StrVoltageCalibration, StringComparison.OrdinalIgnoreCase))
                {
                    VoltageCalibration = XmlConvert.ToDouble(childNode.InnerText);
                }
                if (childNode.Name.Equals(StrTempOffset, StringComparison.OrdinalIgnoreCase))
                {
                    TempOffset = XmlConvert.ToDouble(childNode.InnerText);
                }
            }

            // A Device element with no Type child is ignored, and so is a Type that matches none
            // of the four strings below.
            if (type == null)
                return;

            if (type.Equals(StrCBA, StringComparison.OrdinalIgnoreCase))
            {
                // Only CBA devices receive the temperature offset; the name is null if the Name
                // element was absent.
                Program.DeviceNames.Add(new CBAName(name, serial, CurrentOffset, VoltageCalibration,TempOffset));
                return;
            }
            if (type.Equals(StrCharger, StringComparison.OrdinalIgnoreCase))
            {
                // Charger and CellRead devices carry only name and serial; any calibration
                // elements in their XML are read but not used.
                Program.DeviceNames.Add(new ChargerName(name, serial));
                return;
            }
            if (type.Equals(StrCellread, StringComparison.OrdinalIgnoreCase))
            {
                Program.DeviceNames.Add(new CellMonitorName(name, serial));
                return;
            }
            if (type.Equals(StrAMP2PC, StringComparison.OrdinalIgnoreCase))
            {
                // AIU devices take current and voltage calibration but not the temperature offset.
                Program.DeviceNames.Add(new AMP2PCName(name, serial, CurrentOffset, VoltageCalibration));
            }
        }

        /// <summary>
        /// Read in a Test Profile and add to in-memory list.
        /// </summary>
        /// <param name="testProfileNode">A Test Profile in XML.</param>
        /// <param name="isAltFile"></param>
        private void LoadTestProfile(XmlNode testProfileNode, Boolean isAltFile)
        {
            // isAltFile goes to the TestProfile constructor; after parsing, tp.AltSettingsFile
            // decides whether the profile is forced read-only.
            TestProfile tp = new TestProfile(isAltFile);
            // A count of 0 means no Points element has been seen. The arrays start with five
            // slots, so point elements in a profile without a Points count still have slots to
            // fill.
            int MultipleDischargeNumberOfSetpoints = 0;
            double[] MultipleDischargeAmpsStore = new double[5];
            double[] MultipleDischargeDurationStore = new double[5];
            // Kept aside and applied after the loop, so the secondary-file rule can override it.
            Boolean ReadOnly = false;

            // An if/else chain where the first matching test wins, so order matters wherever a
            // Contains test could also match a later name. The Equals tests ignore letter case;
            // the Contains tests do not.
            foreach (XmlNode childNode2 in testProfileNode.ChildNodes)
            {
                // Elements that are not listed are ignored, so profiles with extra elements still
                // load.
                if (childNode2.Name.Equals(StrTestProfileName, StringComparison.OrdinalIgnoreCase))
                {
                    tp.Name = childNode2.InnerText;                   
                }
                else if (childNode2.Name.Equals(StrTestProfileBatteryType, StringComparison.OrdinalIgnoreCase))
                {
                    // Enum.Parse expects a member name (or a number) in matching case and throws
                    // ArgumentException otherwise, which drops this profile with an error report.
                    tp.BatteryType = (BatteryType)Enum.Parse(typeof(BatteryType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileBatteryCapacity, StringComparison.OrdinalIgnoreCase))
                {
                    tp.BatteryCapacity = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileBatteryCells, StringComparison.OrdinalIgnoreCase))
                {
                    tp.BatteryCells = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileBatteryWeight, StringComparison.OrdinalIgnoreCase))
                {
                    tp.BatteryWeight = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileBatteryAge, StringComparison.OrdinalIgnoreCase))
                {
                    tp.BatteryAge = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileBatteryManufacturer, StringComparison.OrdinalIgnoreCase))
                {
                    tp.BatteryManufacturer = childNode2.InnerText;
                }
                else if (childNode2.Name.Equals(StrTestProfileBatteryNotes, StringComparison.OrdinalIgnoreCase))
                {
                    tp.BatteryNotes = childNode2.InnerText;
                }
                else if (childNode2.Name.Equals(StrTestProfileBatteryVoltage, StringComparison.OrdinalIgnoreCase))
                {
                    tp.BatteryVoltage = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileTestType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.TestType = (TestType)Enum.Parse(typeof(TestType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileCutoffVoltage, StringComparison.OrdinalIgnoreCase))
                {
                    tp.CutoffVoltage = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileSampleRate, StringComparison.OrdinalIgnoreCase))
                {
                    tp.sampleRate = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfilePowerAmps, StringComparison.OrdinalIgnoreCase))
                {
                    // PowerAmps is stored as a byte number rather than an enum name, matching
                    // StoreTestProfile's write, so the text must be an integer from 0 to 255.
                    tp.PowerAmps = (PowerAmpType)XmlConvert.ToByte(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileReadOnly, StringComparison.OrdinalIgnoreCase))
                {
                    ReadOnly = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileMissionCurrent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.MissionCurrent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileMissionTime, StringComparison.OrdinalIgnoreCase))
                {
                    tp.MissionDuration = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileMissionStopMinTime, StringComparison.OrdinalIgnoreCase))
                {
                    tp.MissionStopMinTime = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileMissionGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.MissionGraphType = (GraphType)Enum.Parse(typeof(GraphType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileMissionStopCapacity, StringComparison.OrdinalIgnoreCase))
                {
                    tp.MissionStopCapacity = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDischargeCurrent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DischargeCurrent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDischargeGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DischargeGraphType = (GraphType)Enum.Parse(typeof(GraphType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDischargeGraphTemp, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DischargeGraphTemp = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDischargeRecovery, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DischargeRecovery = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDischargeRecoveryDur, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DischargeRecoveryDur = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDischargePassFail, StringComparison.OrdinalIgnoreCase))
                {
                    // This branch and the next fill Mission members of the profile from elements
                    // with Discharge in their names; the names on disk and in TestProfile differ.
                    tp.MissionPassFail = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDischargeThresholdType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.MissionThresholdType = (ParamType)Enum.Parse(typeof(ParamType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDischargePercent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DischargePercent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDischargeMinAh, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DischargeMinAh = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDischargeMinWattHrs, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DischargeMinWattHrs = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrDischargeMonitoringTime, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DischargeMonitoringTime = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeMonitorMaxTime, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeMonitorMaxTime = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeMonitorGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeMonitorGraphType = (GraphType)Enum.Parse(typeof(GraphType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeMonitorGraphTemp, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeMonitorGraphTemp = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeMonitorAllowCharge, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeMonitorAllowCharge = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeMonitorMaxChargeDurEnabled, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeMonitorMaxChargeDurEnabled = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeMonitorMaxChargeDurUnit, StringComparison.OrdinalIgnoreCase))
                {
                    // Unit fields such as this one are kept as free text, and their content is not
                    // checked.
                    tp.ChargeMonitorMaxChargeDurUnit = childNode2.InnerText;
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeMonitorMaxChargeDur, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeMonitorMaxChargeDur = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeMonitorCutoffCurrentEnabled, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeMonitorCutoffCurrentEnabled = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeMonitorCutoffCurrent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeMonitorCutoffCurrent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeMonitorStopChargeExceeding, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeMonitorStopChargeExceeding = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeMonitorStopChargeExceedingEnabled, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeMonitorStopChargeExceedingEnabled = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDutyCycleLoadType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DutyCycleLoadType = (ParamType)Enum.Parse(typeof(ParamType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDutyCycleCurrent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DutyCycleCurrent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDutyCyclePeriodOn, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DutyCyclePeriodOn = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDutyCyclePeriodOff, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DutyCyclePeriodOff = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDutyCycleGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DutyCycleGraphType = (GraphType)Enum.Parse(typeof(GraphType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDutyCycleMaxCyclesEnabled, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DutyCycleMaxCyclesEnabled = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDutyCycleMaxCycles, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DutyCycleMaxCycles = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileConstantPowerPower, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ConstantPowerPower = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileConstantPowerGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ConstantPowerGraphType = (GraphType)Enum.Parse(typeof(GraphType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileConstantPowerStopTestAfterEnabled, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ConstantPowerStopTestAfterEnabled = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileConstantPowerStopTestAfterUnit, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ConstantPowerStopTestAfterUnit = childNode2.InnerText;
                }
                else if (childNode2.Name.Equals(StrTestProfileConstantPowerStopTestAfterDur, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ConstantPowerStopTestAfterDur = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileConstantResistanceGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ConstantResistanceGraphType = (GraphType)Enum.Parse(typeof(GraphType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileConstantResistanceValue, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ConstantResistanceValue = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileConstantResistanceGraphTemp, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ConstantResistanceGraphTemp = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileConstantResistanceStopTestAfterEnabled, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ConstantResistanceStopTestAfterEnabled = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileConstantResistanceStopTestAfterUnit, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ConstantResistanceStopTestAfterUnit = childNode2.InnerText;
                }
                else if (childNode2.Name.Equals(StrTestProfileConstantResistanceStopTestAfterDur, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ConstantResistanceStopTestAfterDur = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileMultipleDischargeGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.MultipleDischargeGraphType = (GraphType)Enum.Parse(typeof(GraphType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileMultipleDischargeUnits, StringComparison.OrdinalIgnoreCase))
                {
                    tp.MultipleDischargeUnits = (childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileMultipleDischargePoints, StringComparison.OrdinalIgnoreCase))
                {
                    // Reallocates both arrays to the given count, discarding any point values read
                    // before this element. For example, Points 3 gives two arrays of three zeros,
                    // to be filled by the point elements that follow.
                    MultipleDischargeNumberOfSetpoints = XmlConvert.ToInt32(childNode2.InnerText);
                    MultipleDischargeAmpsStore = new double[MultipleDischargeNumberOfSetpoints];
                    MultipleDischargeDurationStore = new double[MultipleDischargeNumberOfSetpoints];
                }
                else if (childNode2.Name.Contains(StrTestProfileMultipleDischargeDurationPoint))
                {
                    // Strips the prefix to get the index: MultipleDischargeDurationPoint2 leaves
                    // 2, so index 2. A name with no digits after the prefix makes ToInt64 throw,
                    // and the profile is dropped.
                    string temp = childNode2.Name.Remove(0, StrTestProfileMultipleDischargeDurationPoint.Length);
                    int index = (int)(XmlConvert.ToInt64(temp));
                    // Indexes past the end of the array are skipped, so point elements beyond the
                    // Points count are ignored.
                    if (index < MultipleDischargeDurationStore.Length)
                    {
                        MultipleDischargeDurationStore[index] = XmlConvert.ToDouble(childNode2.InnerText);
                    }
                }
                else if (childNode2.Name.Contains(StrTestProfileMultipleDischargeAmpsPoint))
                {
                    // Same indexing as the duration points; for example,
                    // MultipleDischargeAmpsPoint0 fills slot 0.
                    string temp = childNode2.Name.Remove(0, StrTestProfileMultipleDischargeAmpsPoint.Length);
                    int index = (int)(XmlConvert.ToInt64(temp));
                    if (index < MultipleDischargeAmpsStore.Length)
                    {
                        MultipleDischargeAmpsStore[index] = XmlConvert.ToDouble(childNode2.InnerText);
                    }
                }
                else if (childNode2.Name.Equals(StrTestProfileMultipleDischargeGraphTemp, StringComparison.OrdinalIgnoreCase))
                {
                    tp.MultipleDischargeGraphTemp = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Contains(StrTestProfileMultipleDischargeLoop))
                {
                    // Matched with Contains rather than Equals, so any element name containing
                    // MultipleDischargeLoop, in exact case, sets this flag.
                    tp.MultipleDischargeLoop = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfilePowerProfileCutoffCurrent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.PowerProfileCutoffCurrent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfilePowerProfileInitialCurrent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.PowerProfileInitialCurrent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfilePowerProfileCurrentIncrement, StringComparison.OrdinalIgnoreCase))
                {
                    tp.PowerProfileCurrentIncrement = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfilePowerProfileGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.PowerProfileGraphType = (GraphType)Enum.Parse(typeof(GraphType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfilePowerProfileShowVoltageNotes, StringComparison.OrdinalIgnoreCase))
                {
                    tp.PowerProfileShowVoltageNotes = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfilePowerProfileIncrementRate, StringComparison.OrdinalIgnoreCase))
                {
                    tp.PowerProfileIncrementRate = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeGraphType = (GraphType)Enum.Parse(typeof(GraphType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeGraphCurrent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeGraphCurrent = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeCycleCount, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeCycleCount = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeFirst, StringComparison.OrdinalIgnoreCase))
                {
                    // The phase is stored by enum member name and parsed back the same way.
                    tp.ChargeDischargeFirst = (TestInfo.ChargeDischargeTestTypeData.Phase)Enum.Parse(typeof(TestInfo.ChargeDischargeTestTypeData.Phase), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeMaxV, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeMaxV = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeTestAmps, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeCurrent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeGraphVoltage, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeGraphVoltage = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeGraphTemp, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeGraphTemp = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeChargeBack, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeChargeBack = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeChargeBackFull, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeChargeBackFull = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeIgnoreTime, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeIgnoreTime = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeRecovery, StringComparison.OrdinalIgnoreCase))
                {
                    // The combined recovery value sets both directions. Elements are applied in
                    // document order, so a later AfterDischarge or AfterCharge element in the same
                    // profile overrides its half.
                    tp.ChargeDischargeRecoveryAfterDischarge = tp.ChargeDischargeRecoveryAfterCharge = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeRecoveryAfterDischarge, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeRecoveryAfterDischarge = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeRecoveryAfterCharge, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeRecoveryAfterCharge = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeMaxCharge, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeMaxCharge = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeMinChargeAmps, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeMinChargeAmps = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeMaxChargeEnabled, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeMaxChargeEnabled = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeMinChargeAmpsEnabled, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeMinChargeAmpsEnabled = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeMaxChargeUnits, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeMaxChargeUnits = childNode2.InnerText;
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeMaxDischargeTimeEnabled, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeMaxDischargeTimeEnabled = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeMaxDischargeTime, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeMaxDischargeTime = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeCutoffVEnabled, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeCutoffVEnabled = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileChargeDischargeCutoffV, StringComparison.OrdinalIgnoreCase))
                {
                    tp.ChargeDischargeCutoffV = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileTimedDischargeAmount, StringComparison.OrdinalIgnoreCase))
                {
                    tp.TimedDischargeAmount = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileTimedDischargeCurrent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.TimedDischargeCurrent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileTimedDischargeStartingPercent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.TimedDischargeStartingPerecent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileTimedDischargeGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.TimedDischargeGraphType = (GraphType)Enum.Parse(typeof(GraphType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileTimedDischargeUnits, StringComparison.OrdinalIgnoreCase))
                {
                    // unitType is written with ToString and read back here by name.
                    tp.TimedDischargeUnits = (TestInfo.TimedDischargeTestTypeData.unitType)Enum.Parse(typeof(TestInfo.TimedDischargeTestTypeData.unitType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDynamicLoadType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DynamicLoadType = (ParamType)Enum.Parse(typeof(ParamType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDynamicLoadValue, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DynamicLoadValue = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDynamicGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DynamicGraphType = (GraphType)Enum.Parse(typeof(GraphType), childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileDynamicGraphTemp, StringComparison.OrdinalIgnoreCase))
                {
                    tp.DynamicGraphTemp = XmlConvert.ToBoolean(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileInternalResistanceCurrent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.InternalResistanceCurrent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileInternalResistanceDuration, StringComparison.OrdinalIgnoreCase))
                {
                    tp.InternalResistanceDuration = XmlConvert.ToInt32(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileSecondTierCurrent, StringComparison.OrdinalIgnoreCase))
                {
                    tp.SecondTierCurrent = XmlConvert.ToDouble(childNode2.InnerText);
                }
                else if (childNode2.Name.Equals(StrTestProfileSecondTierDuration, StringComparison.OrdinalIgnoreCase))
                {
                    tp.SecondTierDuration = XmlConvert.ToInt32(childNode2.InnerText);
                }
            }

            //Deal with multiple discharge points 
            if ((MultipleDischargeNumberOfSetpoints == 0) && (MultipleDischargeAmpsStore.Length == MultipleDischargeDurationStore.Length) && (MultipleDischargeAmpsStore.Length != 0))
            {
                //Edge case of empty lines, modern versions will zero out the setpoints when adding new setpoints.
                int index = 0;
                // Runs only when no Points element was read and the five default slots are in use.
                // The count becomes the number of leading slots before the first pair that is zero
                // in both amps and duration: amps {2, 1, 0, 0, 0} with durations {30, 60, 0, 0, 0}
                // stop at index 2, giving two setpoints, and five non-zero pairs give five.
                for (; index < MultipleDischargeAmpsStore.Length; index++)
                {
                    if ((MultipleDischargeAmpsStore[index] == 0) && (MultipleDischargeDurationStore[index] == 0))
                    {
                        break;
                    }
                }
                MultipleDischargeNumberOfSetpoints = index;
            }
            else if ((MultipleDischargeNumberOfSetpoints == 0) || (MultipleDischargeAmpsStore.Length != MultipleDischargeDurationStore.Length))
            {
                //Problem, something wrong. Default to one, with zero values
                MultipleDischargeNumberOfSetpoints = 1;
                // Reached when Points was 0, which leaves both arrays empty. One setpoint with
                // zero amps and zero duration is substituted, so the profile always has at least
                // one point.
                MultipleDischargeAmpsStore = new Double[1];
                MultipleDischargeDurationStore = new Double[1];
            }

            // The arrays may be longer than the setpoint count (five slots with a smaller count);
            // StoreTestProfile writes only the first MultipleDischargeNumberOfSetpoints entries.
            tp.MultipleDischargeAmps = MultipleDischargeAmpsStore;
            tp.MultipleDischargeDurations = MultipleDischargeDurationStore;
            tp.MultipleDischargeNumberOfSetpoints = MultipleDischargeNumberOfSetpoints;

            tp.ReadOnly = ReadOnly;
            // Profiles from the secondary file are always read-only, whatever their own ReadOnly
            // element says; main-file profiles keep the file's value, which is false when the
            // element is absent.
            if (tp.AltSettingsFile == true) {
               tp.ReadOnly = true;
            }

            // Add is the last step, so a profile that throws anywhere above is never added.
            _testProfiles.Add(tp);
        }

        /// <summary>
        /// Write settings to current open file, if any
        /// </summary>
        void ToFile()
        {
            // This private overload honours isWriteable and writes the main file; the public
            // ToFile(string) below writes regardless of that flag.
            if( !_isWriteable ) return;
            ToFile(_appSettingsPath);
        }

        /// <summary>
        /// Write settings to specified file
        /// </summary>
        public bool ToFile(String filename)
        {
            // Returns false on any write failure. The XML is built in memory first, and only the
            // final directory check and save are inside the try.
            Boolean retval = true;
            var xmlDoc = new XmlDocument();
            // Standalone UTF-8 declaration; XmlDocument.Save writes the file in the encoding named
            // here.
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "yes"));
            var rootNode = xmlDoc.AppendChild(xmlDoc.CreateElement(StrSettingsRoot));
            // The settings_type attribute is written to mark the file, but ParseXml does not check
            // it.
            var attr = rootNode.OwnerDocument.CreateAttribute("settings_type");
            attr.Value = "AppSettings";
            rootNode.Attributes.Append(attr);

            XmlNode newNode;
            newNode = rootNode.AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, StrVersion, null));
            // Version.ToString(3) gives major.minor.build, such as 3.5.2, which ParseXml later
            // splits on dots to decide whether DockConfig is kept.
            newNode.InnerText = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

            XmlNode settingsNode;
            settingsNode = rootNode.AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, StrSettings, null));
            // Sections are written in a fixed order, Version, Settings, Devices and then
            // TestProfiles, while ParseXml accepts them in any order.
            StoreSettings(settingsNode);

            XmlNode devicesNode;
            devicesNode = rootNode.AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, StrDevices, null));
            // Devices are taken from Program.DeviceNames at the moment of saving, not from
            // anything held by this object.
            StoreDevices(devicesNode);

            XmlNode testProfilesNode;
            testProfilesNode = rootNode.AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfiles, null));
            StoreTestProfiles(testProfilesNode);

            try
            {
                var directoryName = Path.GetDirectoryName(filename);
                
                // The folder is created when missing because XmlDocument.Save does not create
                // directories, and the per-user folder may not exist on the first save.
                if( !Directory.Exists(directoryName) )
                {
                    Directory.CreateDirectory(directoryName);
                }

                // Save replaces the whole file, so anything not held in memory, such as unknown
                // settings or secondary-file profiles, is absent from the written file.
                xmlDoc.Save(filename);
            }
            catch (UnauthorizedAccessException)
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING, string.Format("AppSettings: Attempted to write to {0} but was unauthorized to", filename));
                // An access refusal is logged as a warning rather than shown, and it disables
                // further writes through the parameterless ToFile.
                _isWriteable = false;
                retval = false;
            }
            catch (Exception e)
            {
                // Other errors, such as an I/O failure or an invalid path, are reported through
                // Program.ErrorHandler.
                retval = false;
                Program.ErrorHandler(e);
            }
            return retval;
        }

        /// <summary>
        /// Write basic settings to XML node
        /// </summary>
        /// <param name="settingsNode">.</param>
        private void StoreSettings(XmlNode settingsNode)
        {
            // Entries are written in insertion order with their current typed values.
            foreach (DictionaryEntry de in _basicSettings)
            {
                // Names is skipped by a case-insensitive compare, so it never appears in a saved
                // file, although LoadSetting would still accept it if a file contained it.
                if (!((String)de.Key).Equals("Names", StringComparison.OrdinalIgnoreCase))
                {
                    StoreSetting(settingsNode, (String)de.Key, de.Value);
                }
            }
        }

        /// <summary>
        /// Store Device DeviceNames.
        /// </summary>
        /// <param name="devicesNode"> ... </param>
        private void StoreDevices(XmlNode devicesNode)
        {
            // Writes one Device element per entry, in the collection's enumeration order.
            foreach (DeviceName dn in Program.DeviceNames)
            {
                StoreDevice(devicesNode, dn);
            }
        }

        private void StoreDevice(XmlNode devicesNode, DeviceName dn)
        {
            // OwnerDocument is null only for a document node itself; for the Devices element built
            // by ToFile it is always set.
            XmlDocument xmlDoc = devicesNode.OwnerDocument;
            if (xmlDoc == null)
                return;

            XmlNode newNode = xmlDoc.CreateNode(XmlNodeType.Element, StrDevice, null);
            devicesNode.AppendChild(newNode);

            String dntype = null;
            // The as-checks are not exclusive: if a class derives from another listed class, the
            // last matching test decides the Type text.
            if ((dn as CBAName) != null)
                dntype = StrCBA;
            if ((dn as ChargerName) != null)
                dntype = StrCharger;
            if ((dn as CellMonitorName) != null)
                dntype = StrCellread;
            if ((dn as AMP2PCName) != null)
                dntype = StrAMP2PC;

            XmlNode deviceChildNode;
            deviceChildNode = xmlDoc.CreateNode(XmlNodeType.Element, StrType, null);
            deviceChildNode.InnerText = dntype;
            newNode.AppendChild(deviceChildNode);

            deviceChildNode = xmlDoc.CreateNode(XmlNodeType.Element, StrName, null);
            deviceChildNode.InnerText = dn.Name;
            newNode.AppendChild(deviceChildNode);

            deviceChildNode = xmlDoc.CreateNode(XmlNodeType.Element, StrSerial, null);
            // Serial is written with XmlConvert so that LoadDevice's ToUInt32 can read it back.
            deviceChildNode.InnerText = XmlConvert.ToString(dn.Serial);
            newNode.AppendChild(deviceChildNode);

            var cba = dn as CBAName;
            // Only CBAName entries get calibration elements; other device types end after Serial.
            if( cba == null ) return;

            deviceChildNode = xmlDoc.CreateNode(XmlNodeType.Element, StrCurrentOffset, null);
            deviceChildNode.InnerText = XmlConvert.ToString(cba.CurrentOffset);
            newNode.AppendChild(deviceChildNode);

            deviceChildNode = xmlDoc.CreateNode(XmlNodeType.Element, StrVoltageCalibration, null);
            deviceChildNode.InnerText = XmlConvert.ToString(cba.VoltageCalibration);
            newNode.AppendChild(deviceChildNode);

            deviceChildNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTempOffset, null);
            // cba.TempCalibration is written under the TempOffset element, which LoadDevice passes
            // as the CBAName constructor's last argument.
            deviceChildNode.InnerText= XmlConvert.ToString(cba.TempCalibration);
            newNode.AppendChild(deviceChildNode);

        }

        /// <summary>
        /// Write a setting in XML form to specified node.
        /// </summary>
        /// <param name="settingsNode">Settings XML element to be the parent of the new setting element.</param>
        /// <param name="name">The name of the setting.</param>
        /// <param name="value">The value of the setting.</param>
        private void StoreSetting(XmlNode settingsNode, String name, object value)
        {
            // Each setting becomes a Setting element with a Name attribute and the value as its
            // text, which is the shape ParseSettings reads.
            XmlNode settingNode = settingsNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrSetting, null);


            // Store the name in an attribute
            var a = settingsNode.OwnerDocument.CreateAttribute("Name");
            a.Value = name;
            settingNode.Attributes.Append(a);

            //Store the value depending upon its type
            if (value is String)
            {
                // The type tests mirror LoadSetting's, so a value written here is parsed back to
                // the same type when its default has that type.
                settingNode.InnerText = (string)value;
            }
            else if (value is Char)
            {
                settingNode.InnerText = XmlConvert.ToString((Char)value);
            }
            else if (value is Byte)
            {
                settingNode.InnerText = XmlConvert.ToString((Byte)value);
            }
            else if (value is Int32)
            {
                // Enum settings stored as int are written here as numbers.
                settingNode.InnerText = XmlConvert.ToString((Int32)value);
            }
            else if (value is Int64)
            {
                settingNode.InnerText = XmlConvert.ToString((Int64)value);
            }
            else if (value is Single)
            {
                settingNode.InnerText = XmlConvert.ToString((Single)value);
            }
            else if (value is Double)
            {
                settingNode.InnerText = XmlConvert.ToString((Double)value);
            }
            else if (value is Boolean)
            {
                // XmlConvert writes booleans as lower-case true or false.
                settingNode.InnerText = XmlConvert.ToString((Boolean)value);
            }
            else if (value is DateTime)
            {
                // DateTime uses Local mode on both write and read, so the same local time
                // round-trips.
                settingNode.InnerText = XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Local);
            }
            else
            { //Otherwise store as a string
                // Any other type is written with ToString. A null value also ends up here, and
                // ToString then throws outside ToFile's try block.
                settingNode.InnerText = value.ToString();
            }

            settingsNode.AppendChild(settingNode);
        }

        /// <summary>
        /// Write the test profiles that do not come from the alternative settings file
        /// </summary>
        private void StoreTestProfiles(XmlNode testProfilesNode)
        {
            // Profiles are written in collection order; those flagged as coming from the secondary
            // file are skipped, so they stay only in that file.
            foreach (TestProfile tp in _testProfiles)
            {
               if (tp.AltSettingsFile == false)
                  StoreTestProfile(testProfilesNode, tp);   
            }			
        }

        private void StoreTestProfile(XmlNode testProfilesNode, TestProfile tp)
        {
            // Every member is written on every save, including members for test types the profile
            // does not use, so reading back restores all of them.
            XmlNode testProfileNode = testProfilesNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrTestProfile, null);
            XmlDocument xmlDoc = testProfileNode.OwnerDocument;
            testProfilesNode.AppendChild(testProfileNode);
            if (xmlDoc == null)
                return;

            XmlNode childNode;
            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrName, null);
            // The profile name goes under StrName, which has the same text as the
            // StrTestProfileName used when reading.
            childNode.InnerText = tp.Name;
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileBatteryType, null);
            // Enum members are written by name through Enum.GetName, and LoadTestProfile parses
            // them back with Enum.Parse.
            childNode.InnerText = Enum.GetName(typeof(BatteryType), tp.BatteryType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileBatteryCapacity, null);
            childNode.InnerText = XmlConvert.ToString(tp.BatteryCapacity);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileBatteryVoltage, null);
            childNode.InnerText = XmlConvert.ToString(tp.BatteryVoltage);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileBatteryCells, null);
            childNode.InnerText = XmlConvert.ToString(tp.BatteryCells);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileBatteryWeight, null);
            childNode.InnerText = XmlConvert.ToString(tp.BatteryWeight);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileBatteryAge, null);
            childNode.InnerText = XmlConvert.ToString(tp.BatteryAge);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileBatteryManufacturer, null);
            childNode.InnerText = tp.BatteryManufacturer;
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileBatteryNotes, null);
            childNode.InnerText = tp.BatteryNotes;
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileTestType, null);
            childNode.InnerText = Enum.GetName(typeof(TestType), tp.TestType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileCutoffVoltage, null);
            childNode.InnerText = XmlConvert.ToString(tp.CutoffVoltage);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileSampleRate, null);
            childNode.InnerText = XmlConvert.ToString(tp.sampleRate);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfilePowerAmps, null);
            // The enum is written as a byte number, matching the ToByte read in LoadTestProfile.
            childNode.InnerText = XmlConvert.ToString((byte)(int)tp.PowerAmps);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileReadOnly, null);
            // The stored ReadOnly flag only matters for main-file profiles, since secondary ones
            // are forced read-only on load and never written.
            childNode.InnerText = XmlConvert.ToString(tp.ReadOnly);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMissionCurrent, null);
            childNode.InnerText = XmlConvert.ToString(tp.MissionCurrent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMissionTime, null);
            // MissionDuration is written under the MisionTime element, the same name
            // LoadTestProfile reads it from.
            childNode.InnerText = XmlConvert.ToString(tp.MissionDuration);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMissionStopMinTime, null);
            childNode.InnerText = XmlConvert.ToString(tp.MissionStopMinTime);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMissionStopCapacity, null);
            childNode.InnerText = XmlConvert.ToString(tp.MissionStopCapacity);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMissionGraphType, null);
            childNode.InnerText = Enum.GetName(typeof(GraphType), tp.MissionGraphType);
            testProfileNode.AppendChild(childNode);


            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDischargeCurrent, null);
            childNode.InnerText = XmlConvert.ToString(tp.DischargeCurrent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDischargeGraphType, null);
            childNode.InnerText = Enum.GetName(typeof(GraphType), tp.DischargeGraphType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDischargeGraphTemp, null);
            childNode.InnerText = XmlConvert.ToString(tp.DischargeGraphTemp);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDischargeRecovery, null);
            childNode.InnerText = XmlConvert.ToString(tp.DischargeRecovery);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDischargeRecoveryDur, null);
            childNode.InnerText = XmlConvert.ToString(tp.DischargeRecoveryDur);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDischargePassFail, null);
            // MissionPassFail and MissionThresholdType are written under Discharge element names,
            // mirroring the read side.
            childNode.InnerText = XmlConvert.ToString(tp.MissionPassFail);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDischargeThresholdType, null);
            childNode.InnerText = Enum.GetName(typeof(ParamType), tp.MissionThresholdType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDischargePercent, null);
            childNode.InnerText = XmlConvert.ToString(tp.DischargePercent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDischargeMinAh, null);
            childNode.InnerText = XmlConvert.ToString(tp.DischargeMinAh);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDischargeMinWattHrs, null);
            childNode.InnerText = XmlConvert.ToString(tp.DischargeMinWattHrs);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrDischargeMonitoringTime, null);
            childNode.InnerText = XmlConvert.ToString(tp.DischargeMonitoringTime);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeMonitorMaxTime, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeMonitorMaxTime);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeMonitorGraphType, null);
            childNode.InnerText = Enum.GetName(typeof(GraphType), tp.ChargeMonitorGraphType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeMonitorGraphTemp, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeMonitorGraphTemp);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeMonitorAllowCharge, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeMonitorAllowCharge);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeMonitorMaxChargeDurEnabled, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeMonitorMaxChargeDurEnabled);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeMonitorMaxChargeDurUnit, null);
            childNode.InnerText = tp.ChargeMonitorMaxChargeDurUnit;
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeMonitorMaxChargeDur, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeMonitorMaxChargeDur);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeMonitorCutoffCurrentEnabled, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeMonitorCutoffCurrentEnabled);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeMonitorCutoffCurrent, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeMonitorCutoffCurrent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeMonitorStopChargeExceeding, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeMonitorStopChargeExceeding);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeMonitorStopChargeExceedingEnabled, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeMonitorStopChargeExceedingEnabled);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDutyCycleLoadType, null);
            childNode.InnerText = Enum.GetName(typeof(ParamType), tp.DutyCycleLoadType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDutyCycleCurrent, null);
            childNode.InnerText = XmlConvert.ToString(tp.DutyCycleCurrent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDutyCyclePeriodOn, null);
            childNode.InnerText = XmlConvert.ToString(tp.DutyCyclePeriodOn);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDutyCyclePeriodOff, null);
            childNode.InnerText = XmlConvert.ToString(tp.DutyCyclePeriodOff);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDutyCycleGraphType, null);
            childNode.InnerText = Enum.GetName(typeof(GraphType), tp.DutyCycleGraphType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDutyCycleMaxCyclesEnabled, null);
            childNode.InnerText = XmlConvert.ToString(tp.DutyCycleMaxCyclesEnabled);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDutyCycleMaxCycles, null);
            childNode.InnerText = XmlConvert.ToString(tp.DutyCycleMaxCycles);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileConstantPowerPower, null);
            childNode.InnerText = XmlConvert.ToString(tp.ConstantPowerPower);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileConstantPowerGraphType, null);
            childNode.InnerText = Enum.GetName(typeof(GraphType), tp.ConstantPowerGraphType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileConstantPowerStopTestAfterEnabled, null);
            childNode.InnerText = XmlConvert.ToString(tp.ConstantPowerStopTestAfterEnabled);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileConstantPowerStopTestAfterUnit, null);
            childNode.InnerText = tp.ConstantPowerStopTestAfterUnit;
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileConstantPowerStopTestAfterDur, null);
            childNode.InnerText = XmlConvert.ToString(tp.ConstantPowerStopTestAfterDur);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileConstantResistanceGraphType, null);
            childNode.InnerText = Enum.GetName(typeof(GraphType), tp.ConstantResistanceGraphType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileConstantResistanceValue, null);
            childNode.InnerText = XmlConvert.ToString(tp.ConstantResistanceValue);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileConstantResistanceGraphTemp, null);
            childNode.InnerText = XmlConvert.ToString(tp.ConstantResistanceGraphTemp);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileConstantResistanceStopTestAfterEnabled, null);
            childNode.InnerText = XmlConvert.ToString(tp.ConstantResistanceStopTestAfterEnabled);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileConstantResistanceStopTestAfterUnit, null);
            childNode.InnerText = tp.ConstantResistanceStopTestAfterUnit;
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileConstantResistanceStopTestAfterDur, null);
            childNode.InnerText = XmlConvert.ToString(tp.ConstantResistanceStopTestAfterDur);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMultipleDischargeGraphType, null);
            childNode.InnerText = Enum.GetName(typeof(GraphType), tp.MultipleDischargeGraphType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMultipleDischargeUnits, null);
            childNode.InnerText = tp.MultipleDischargeUnits;
            testProfileNode.AppendChild(childNode);

            // The count is written before the point elements because LoadTestProfile resizes its
            // arrays when it reaches this element.
            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMultipleDischargePoints, null);
            childNode.InnerText = XmlConvert.ToString(tp.MultipleDischargeNumberOfSetpoints);
            testProfileNode.AppendChild(childNode);

            // Writes a duration element and an amps element per point, each named with its index,
            // such as MultipleDischargeDurationPoint0 followed by MultipleDischargeAmpsPoint0.
            // Both arrays must hold at least MultipleDischargeNumberOfSetpoints entries, or the
            // indexing throws.
            for (int i = 0; i < tp.MultipleDischargeNumberOfSetpoints; i++)
            {
                childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMultipleDischargeDurationPoint + i.ToString(), null);
                childNode.InnerText = XmlConvert.ToString(tp.MultipleDischargeDurations[i]);
                testProfileNode.AppendChild(childNode);

                childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMultipleDischargeAmpsPoint + i.ToString(), null);
                childNode.InnerText = XmlConvert.ToString(tp.MultipleDischargeAmps[i]);
                testProfileNode.AppendChild(childNode);
            }

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMultipleDischargeGraphTemp, null);
            childNode.InnerText = XmlConvert.ToString(tp.MultipleDischargeGraphTemp);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileMultipleDischargeLoop, null);
            childNode.InnerText = XmlConvert.ToString(tp.MultipleDischargeLoop);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfilePowerProfileCutoffCurrent, null);
            childNode.InnerText = XmlConvert.ToString(tp.PowerProfileCutoffCurrent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfilePowerProfileInitialCurrent, null);
            childNode.InnerText = XmlConvert.ToString(tp.PowerProfileInitialCurrent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfilePowerProfileGraphType, null);
            childNode.InnerText = Enum.GetName(typeof(GraphType), tp.PowerProfileGraphType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfilePowerProfileCurrentIncrement, null);
            childNode.InnerText = XmlConvert.ToString(tp.PowerProfileCurrentIncrement);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfilePowerProfileShowVoltageNotes, null);
            childNode.InnerText = XmlConvert.ToString(tp.PowerProfileShowVoltageNotes);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfilePowerProfileIncrementRate, null);
            childNode.InnerText = XmlConvert.ToString(tp.PowerProfileIncrementRate);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeGraphType, null);
            childNode.InnerText = Enum.GetName(typeof(GraphType), tp.ChargeDischargeGraphType);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeTestAmps, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeCurrent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeCycleCount, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeCycleCount);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeFirst, null);
            childNode.InnerText = Enum.GetName(typeof(TestInfo.ChargeDischargeTestTypeData.Phase), tp.ChargeDischargeFirst);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeGraphCurrent, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeGraphCurrent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeMaxV, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeMaxV);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeGraphVoltage, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeGraphVoltage);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeGraphTemp, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeGraphTemp);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeChargeBack, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeChargeBack);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeChargeBackFull, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeChargeBackFull);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeIgnoreTime, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeIgnoreTime);
            testProfileNode.AppendChild(childNode);

            // Recovery is written as two separate elements; the combined ChargeDischargeRecovery
            // element is never written.
            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeRecoveryAfterDischarge, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeRecoveryAfterDischarge);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeRecoveryAfterCharge, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeRecoveryAfterCharge);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeMaxCharge, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeMaxCharge);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeMinChargeAmps, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeMinChargeAmps);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeMaxChargeEnabled, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeMaxChargeEnabled);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeMinChargeAmpsEnabled, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeMinChargeAmpsEnabled);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeMaxChargeUnits, null);
            childNode.InnerText = tp.ChargeDischargeMaxChargeUnits;
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeMaxDischargeTimeEnabled, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeMaxDischargeTimeEnabled);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeMaxDischargeTime, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeMaxDischargeTime);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeCutoffVEnabled, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeCutoffVEnabled);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileChargeDischargeCutoffV, null);
            childNode.InnerText = XmlConvert.ToString(tp.ChargeDischargeCutoffV);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileTimedDischargeAmount, null);
            childNode.InnerText = XmlConvert.ToString(tp.TimedDischargeAmount);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileTimedDischargeCurrent, null);
            childNode.InnerText = XmlConvert.ToString(tp.TimedDischargeCurrent);
            testProfileNode.AppendChild(childNode);

            // These enums are written with ToString instead of Enum.GetName; for a named member
            // both give the same text, which Enum.Parse reads back.
            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileTimedDischargeGraphType, null);
            childNode.InnerText = tp.TimedDischargeGraphType.ToString();
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileTimedDischargeStartingPercent, null);
            childNode.InnerText = XmlConvert.ToString(tp.TimedDischargeStartingPerecent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileTimedDischargeUnits, null);
            childNode.InnerText = tp.TimedDischargeUnits.ToString();
            testProfileNode.AppendChild(childNode);


            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDynamicLoadType, null);
            childNode.InnerText = tp.DynamicLoadType.ToString();
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDynamicLoadValue, null);
            childNode.InnerText = XmlConvert.ToString(tp.DynamicLoadValue);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDynamicGraphType, null);
            childNode.InnerText = tp.DynamicGraphType.ToString();
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileDynamicGraphTemp, null);
            childNode.InnerText = XmlConvert.ToString(tp.DynamicGraphTemp);
            testProfileNode.AppendChild(childNode);

            //Internal Resistance Measurements
            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileInternalResistanceCurrent, null);
            // Internal-resistance and second-tier values are written last. Element order within a
            // profile does not matter to LoadTestProfile, except for the Points count.
            childNode.InnerText = XmlConvert.ToString(tp.InternalResistanceCurrent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileInternalResistanceDuration, null);
            childNode.InnerText = XmlConvert.ToString(tp.InternalResistanceDuration);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileSecondTierCurrent, null);
            childNode.InnerText = XmlConvert.ToString(tp.SecondTierCurrent);
            testProfileNode.AppendChild(childNode);

            childNode = xmlDoc.CreateNode(XmlNodeType.Element, StrTestProfileSecondTierDuration, null);
            childNode.InnerText = XmlConvert.ToString(tp.SecondTierDuration);
            testProfileNode.AppendChild(childNode);
        }
    }
}
