/*
 * Keeps per-user settings (window geometry, a few flags and strings, and a recent-files list) in
 * memory and saves them as an XML file under the application data config directory. The
 * constructor fills defaults sized from the primary screen. Load then overwrites only the keys the
 * file names, converting each text value to the type of its default. Setters mark the object
 * modified, and Save or Dispose write the whole set back through ToFile, which rebuilds the
 * document from scratch. Each typed property reads a fixed key of one shared ListDictionary, so
 * its cast depends on the stored value keeping its default's type.
 */
#region References

using C1.Win.C1Input;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

#endregion

namespace IXMENEX
{
    internal class UserSettings : IDisposable
    {
        /// <summary>
        /// Path used by Load, Save and Dispose. Changing it through Filename redirects later reads
        /// and writes but does not reload anything.
        /// </summary>
        private string m_Filename;
        /// <summary>
        /// Set by every setter and by SetRecentFiles, and cleared by Load and Save. Dispose writes
        /// the file only while this is true.
        /// </summary>
        private bool m_Modified;

        /// <summary>
        /// Save does nothing until Load has run once and set this.
        /// </summary>
        private bool m_Loaded;

        // Here are the settings we will save from run to run
        private ListDictionary m_BasicSettings;

        /// <summary>
        /// Kept in file order on read and written back in list order, so position in the list is
        /// preserved across runs.
        /// </summary>
        private List<string> m_RecentFiles;

        // These are the strings we use in the xml file
        private const string mc_SettingsRoot = "SettingsRoot";
        private const string mc_Version = "Version";
        private const string mc_RecentFiles = "RecentFiles";
        private const string mc_File = "File";
        private const string mc_FileName = "Name";
        private const string mc_Settings = "Settings";
        private const string mc_Setting = "Setting";
        private const string mc_SettingName = "Name";

        public UserSettings()
        {
            // The file name is the executable name followed by ".local.Settings.xml", inside the
            // config directory.
            m_Filename = Path.Combine(AppSettings.APPDATA_CONFIG_DIR, AppSettings.EXE_FILENAME + ".local.Settings.xml");
            m_Modified = false;
            m_Loaded = false;
            m_BasicSettings = new ListDictionary();
            m_RecentFiles = new List<string>();

            // Defaults must exist before Load, because LoadSetting ignores names absent from the
            // dictionary and takes each value's type from its default.
            InitSettings();
        }

        ~UserSettings()
        {
            // The finalizer passes false, so no file is ever written from the finalizer thread.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose call gets past this check.
            if(!disposing)
                return;

            if(!m_Modified)
                return;

            // Unlike Save, this does not check Loaded. It also leaves m_Modified set, so a second
            // Dispose call writes the file again.
            ToFile(m_Filename);
        }

        public string Filename
        {
            get
            {
                return m_Filename;
            }
            set
            {
                m_Filename = value;
            }
        }

        public bool Loaded
        {
            get
            {
                return m_Loaded;
            }
        }

        public bool Modified
        {
            get
            {
                return m_Modified;
            }
        }

        public void Load() // throw(Exception)
        {
            // FromFile catches its own exceptions, so Loaded becomes true even when the file was
            // missing or only partly readable.
            FromFile(m_Filename);
            m_Loaded = true;
            // Cleared even when FromFile just wrote defaults or stopped partway through, since the
            // in-memory state now matches what was read or written.
            m_Modified = false;
        }

        public void Save() // throw(Exception)
        {
            if(!m_Loaded)
                return;

            ToFile(m_Filename);

            m_Modified = false;
        }

        // RECENT FILE ACCESSORS

        public List<string> GetRecentFiles()
        {
            // Returns the live list, not a copy. Edits made through it do not set Modified, so
            // they are only saved if something else marks the object modified.
            return m_RecentFiles;
        }

        public void SetRecentFiles(List<string> Files)
        {
            // Stores the caller's list reference itself, so later changes the caller makes to that
            // list are also what gets saved.
            m_RecentFiles = Files;
            m_Modified = true;
        }

        // EXE SETTING ACCESSORS

        public int WindowPosLeft
        {
            get
            {
                // The cast needs the stored object to be an int. LoadSetting keeps this because it
                // converts file text to the type of the current value.
                return (int)m_BasicSettings["WindowPosLeft"];
            }
            set
            {
                m_BasicSettings["WindowPosLeft"] = value;
                m_Modified = true;
            }
        }

        public int WindowPosTop
        {
            get
            {
                return (int)m_BasicSettings["WindowPosTop"];
            }
            set
            {
                m_BasicSettings["WindowPosTop"] = value;
                m_Modified = true;
            }
        }

        public int WindowPosWidth
        {
            get
            {
                return (int)m_BasicSettings["WindowPosWidth"];
            }
            set
            {
                m_BasicSettings["WindowPosWidth"] = value;
                m_Modified = true;
            }
        }

        public int WindowPosHeight
        {
            get
            {
                return (int)m_BasicSettings["WindowPosHeight"];
            }
            set
            {
                m_BasicSettings["WindowPosHeight"] = value;
                m_Modified = true;
            }
        }

        public int WindowState
        {
            get
            {
                return (int)m_BasicSettings["WindowState"];
            }
            set
            {
                m_BasicSettings["WindowState"] = value;
                m_Modified = true;
            }
        }

        public String OpenFileDirectory
        {
            get
            {
                // Defaults to an empty string until a file supplies a value.
                return (String)m_BasicSettings["OpenFileDirectory"];
            }
            set
            {
                m_BasicSettings["OpenFileDirectory"] = value;
                m_Modified = true;
            }
        }

        public bool CheckBatterySpecsWarnDisabled
        {
            get
            {
                return (bool)m_BasicSettings["CheckBatterySpecsWarnDisabled"];
            }
            set
            {
                m_BasicSettings["CheckBatterySpecsWarnDisabled"] = value;
                m_Modified = true;
            }
        }

        public String LastTabSelected
        {
            get
            {
                return (String)m_BasicSettings["LastTabSelected"];
            }
            set
            {
                m_BasicSettings["LastTabSelected"] = value;
                m_Modified = true;
            }
        }
        // PRIVATE METHODS

        private void InitSettings()
        {
            // Window defaults are a centred rectangle covering 80% of the primary screen. For
            // example, a 1920x1080 screen gives left 192, top 108, width 1536 and height 864.
            Screen a_ScreenPrimary = Screen.PrimaryScreen;

            m_BasicSettings.Add("WindowPosLeft", (int)(a_ScreenPrimary.Bounds.Width * 0.1));
            m_BasicSettings.Add("WindowPosTop", (int)(a_ScreenPrimary.Bounds.Height * 0.1));
            m_BasicSettings.Add("WindowPosWidth", (int)(a_ScreenPrimary.Bounds.Width * 0.8));
            m_BasicSettings.Add("WindowPosHeight", (int)(a_ScreenPrimary.Bounds.Height * 0.8));
            m_BasicSettings.Add("CheckBatterySpecsWarnDisabled", false);
            // This key has no accessor in this class, but it is still read from and written to the
            // file like the others.
            m_BasicSettings.Add("WarnCutoffVTooLow", false);
            m_BasicSettings.Add("WindowState", 0);
            m_BasicSettings.Add("OpenFileDirectory", "");
            // ListDictionary.Add throws on a duplicate key, so this method can only run once per
            // instance, which it does from the constructor.
            m_BasicSettings.Add("LastTabSelected", "Test");
        }

        private void FromFile(string Filename) // throw(Exception)
        {
            try
            {
                // With no file yet, the defaults are written out, creating the directory if
                // needed, and loading ends with the defaults in place.
                if(!File.Exists(Filename))
                {
                    // Filename isn't there so create it
                    ToFile(Filename);
                    return;
                }

                Program.g_Logger.WriteLine(ErrorLevel.INFO, String.Format("Loading user settings from {0}", Filename));

                // Load the xml data
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external references such as DTDs or entities in the file are
                // not fetched while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(Filename);
                ParseXml(xmlDoc);
            }
            catch(Exception a_Exception)
            {
                // Any parse or conversion error lands here. Settings and recent files applied
                // before the failing node stay in memory, and the remaining ones keep their
                // defaults.
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, 
                                           String.Format("Failed to read local user settings. {0} might be corrupted.\n{1}", 
                                                         Filename, a_Exception.ToString()));

                // Not much we can do about it but we can save off the bad file
                File.Copy(Filename, Filename + ".bad", true);
            }
        }

        private void ParseXml(XmlDocument xmlDoc)
        {
            // Select the settings root
            XmlNode xmlNode = xmlDoc.SelectSingleNode("/" + mc_SettingsRoot);

            // If the root element is missing, xmlNode is null and this throws, which is handled by
            // the catch in FromFile.
            foreach(XmlNode subNode in xmlNode.ChildNodes)
            {
                if(subNode.Name == "#comment")
                    continue;

                // Element names are matched case-insensitively. The version value is read past but
                // not checked, and unknown elements are skipped.
                if(subNode.Name.Equals(mc_Version, StringComparison.OrdinalIgnoreCase))
                {
                    // UserSettings file version
                }
                else if(subNode.Name.Equals(mc_RecentFiles, StringComparison.OrdinalIgnoreCase))
                {
                    ParseFiles(subNode);
                }
                else if(subNode.Name.Equals(mc_Settings, StringComparison.OrdinalIgnoreCase))
                {
                    ParseSettings(subNode);
                }
            }
        }

        private void ParseSettings(XmlNode SettingsNode)
        {
            foreach(XmlNode subNode in SettingsNode.ChildNodes)
            {
                if(subNode.Name == "#comment")
                    continue;

                if(subNode.Name.Equals(mc_Setting, StringComparison.OrdinalIgnoreCase))
                {
                    XmlAttribute xmlAttr = null;

                    // Get the name
                    xmlAttr = subNode.Attributes[mc_SettingName];

                    // Setting elements without a Name attribute are skipped silently.
                    if(xmlAttr != null)
                    {
                        LoadSetting(xmlAttr.Value, subNode.InnerText);
                    }
                }
            }
        }

        private void LoadSetting(string Name, string StringValue)
        {
            // Names not created by InitSettings are dropped, so the file cannot add new keys to
            // the dictionary.
            if(!m_BasicSettings.Contains(Name))
                return;

            // The current value decides the conversion. For example, WindowPosLeft holds an int,
            // so the text "250" is stored as 250. CheckBatterySpecsWarnDisabled holds a bool, so
            // "true" becomes true. Text that does not parse throws and ends the load.
            object a_Value = m_BasicSettings[Name];

            // See what kind of setting it is and try to convert it into the appropriate type
            if(a_Value is string)
                m_BasicSettings[Name] = StringValue;
            else if(a_Value is char)
                m_BasicSettings[Name] = XmlConvert.ToChar(StringValue);
            else if(a_Value is byte)
                m_BasicSettings[Name] = XmlConvert.ToByte(StringValue);
            else if(a_Value is int)
                m_BasicSettings[Name] = XmlConvert.ToInt32(StringValue);
            else if(a_Value is long)
                m_BasicSettings[Name] = XmlConvert.ToInt64(StringValue);
            else if(a_Value is float)
                m_BasicSettings[Name] = XmlConvert.ToSingle(StringValue);
            else if(a_Value is double)
                m_BasicSettings[Name] = XmlConvert.ToDouble(StringValue);
            else if(a_Value is bool)
                m_BasicSettings[Name] = XmlConvert.ToBoolean(StringValue);
            else if(a_Value is DateTime)
                m_BasicSettings[Name] = XmlConvert.ToDateTime(StringValue, XmlDateTimeSerializationMode.Local);
            else
                m_BasicSettings[Name] = StringValue;
        }

        private void ParseFiles(XmlNode FilesNode)
        {
            foreach(XmlNode subNode in FilesNode.ChildNodes)
            {
                if(subNode.Name == "#comment")
                    continue;

                if(subNode.Name.Equals(mc_File, StringComparison.OrdinalIgnoreCase))
                {
                    XmlAttribute xmlAttr = null;

                    // Get the filename
                    xmlAttr = subNode.Attributes[mc_FileName];

                    if(xmlAttr != null)
                    {
                        // Entries are appended to the current list, so calling Load again adds the
                        // file's entries after those already held.
                        m_RecentFiles.Add(xmlAttr.Value);
                    }
                }
            }
        }

        private void ToFile(string Filename) //throw(Exception)
        {
            // The message logs m_Filename, not the Filename parameter.
            Program.g_Logger.WriteLine(ErrorLevel.INFO, String.Format("Saving user settings to {0}", m_Filename));

            XmlDocument xmlDoc = new XmlDocument();

            // Setup the xml header fields
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "yes"));

            // The document is rebuilt from scratch on each save, so nothing from the file on disk
            // survives except what is currently held in memory.
            XmlNode rootNode = xmlDoc.AppendChild(xmlDoc.CreateElement(mc_SettingsRoot));

            // Setup the Type attribute
            XmlAttribute settingsAttr = rootNode.OwnerDocument.CreateAttribute("settings_type");
            settingsAttr.Value = "UserSettings";
            rootNode.Attributes.Append(settingsAttr);

            // Version
            XmlNode versionNode = rootNode.AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, mc_Version, null));
            // Always written as "2". ParseXml reads past this element without using it.
            versionNode.InnerText = "2";

            // RecentFiles
            XmlNode recentFilesNode = rootNode.AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, mc_RecentFiles, null));
            StoreFiles(recentFilesNode);

            // Settings
            XmlNode settingsNode = rootNode.AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, mc_Settings, null));
            StoreSettings(settingsNode);

            // Save the actual file
            string dirname = Path.GetDirectoryName(Filename);

            // The config directory may not exist on the first run.
            if(!Directory.Exists(dirname))
            {
                Directory.CreateDirectory(dirname);
            }

            // Replaces any existing file at this path.
            xmlDoc.Save(Filename);
        }

        private void StoreFiles(XmlNode FilesNode)
        {
            // Store the files
            foreach(String filename in m_RecentFiles)
            {
                StoreFile(FilesNode, filename);
            }
        }

        private void StoreFile(XmlNode FilesNode, string Filename)
        {
            XmlNode fileNode = FilesNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_File, null);

            XmlAttribute xmlAttr = FilesNode.OwnerDocument.CreateAttribute(mc_FileName);
            xmlAttr.Value = Filename;
            fileNode.Attributes.Append(xmlAttr);

            FilesNode.AppendChild(fileNode);
        }

        private void StoreSettings(XmlNode SettingsNode)
        {
            // Every key in the dictionary is written in its enumeration order, including keys
            // whose values were never loaded or changed.
            foreach(DictionaryEntry entry in m_BasicSettings)
            {
                StoreSetting(SettingsNode, (string)entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// The type dispatch below mirrors LoadSetting, so a value written here parses back to the
        /// same type. For example, a bool is written as "true" or "false", which
        /// XmlConvert.ToBoolean accepts on reading. Types not listed fall back to ToString.
        /// </summary>
        private void StoreSetting(XmlNode SettingsNode, string Name, object Value)
        {
            // Create the setting node
            XmlNode settingNode = SettingsNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Setting, null);

            // Set the setting Name
            XmlAttribute xmlAttr = SettingsNode.OwnerDocument.CreateAttribute(mc_SettingName);
            xmlAttr.Value = Name;
            settingNode.Attributes.Append(xmlAttr);

            // Set the setting value
            if(Value is string)
                settingNode.InnerText = (string)Value;
            else if(Value is char)
                settingNode.InnerText = XmlConvert.ToString((char)Value);
            else if(Value is byte)
                settingNode.InnerText = XmlConvert.ToString((byte)Value);
            else if(Value is int)
                settingNode.InnerText = XmlConvert.ToString((int)Value);
            else if(Value is long)
                settingNode.InnerText = XmlConvert.ToString((long)Value);
            else if(Value is float)
                settingNode.InnerText = XmlConvert.ToString((float)Value);
            else if(Value is double)
                settingNode.InnerText = XmlConvert.ToString((double)Value);
            else if(Value is bool)
                settingNode.InnerText = XmlConvert.ToString((bool)Value);
            else if(Value is DateTime)
                settingNode.InnerText = XmlConvert.ToString((DateTime)Value, XmlDateTimeSerializationMode.Local);
            else
                settingNode.InnerText = Value.ToString();


            SettingsNode.AppendChild(settingNode);
        }

    }
}
