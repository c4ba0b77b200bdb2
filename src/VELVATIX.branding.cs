/*
 * Loads branding once, on first use of Instance. The constructor sets built-in defaults, then
 * overrides them from an XML file, a bitmap and an icon found beside the executable. Each text
 * value taken from the XML sets a matching Changed flag, and the filename-filter properties use
 * those flags to choose between one custom test-file filter and the built-in multi-format filter.
 * Fields are private and set only during construction, so callers see fixed values through the
 * get-only properties.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace IXMENEX {
    public class Branding {
        // Singleton
        static Branding instance = null;
        
        string productName, productShort, companyName;
        System.Drawing.Image splashScreen;

        /// <summary>
        /// These flags stay false unless the XML supplies the matching element;
        /// isSplashScreenChanged depends only on whether the bitmap file exists.
        /// </summary>
        bool isProductNameChanged, isProductShortChanged, isCompanyNameChanged, isSplashScreenChanged;
        /// <summary>
        /// False by default; any XML value other than "0", such as "1" or "yes", turns it on.
        /// </summary>
        bool hideAdverts;
        string testFileExt;
        bool isTestFileExtChanged;
        bool allowSlowSampleRates;
        System.Drawing.Icon icon;
        
        public string GetProductName { get { return productName; } }
        public string GetProductShort { get { return productShort; } }
        public string GetCompanyName { get { return companyName; } }
        public string GetTestFileExt { get { return testFileExt; } }
        public System.Drawing.Image GetSplashScreen { get { return splashScreen; } }
        public bool IsAllowSlowSampleRates { get { return allowSlowSampleRates; } }

        public bool IsProductNameChanged { get { return isProductNameChanged; } }
        public bool IsProductShortChanged { get { return isProductShortChanged; } }
        public bool IsCompanyNameChanged { get { return isCompanyNameChanged; } }
        public bool IsSplashScreenChanged { get { return isSplashScreenChanged; } }
        public bool IsAdvertsHidden { get { return hideAdverts; } }
        public bool IsTestFileExtChanged { get { return isTestFileExtChanged; } }
        public System.Drawing.Icon GetIcon { get { return icon;  } }

        public string GetAllBTFilenameFilters {
            get {
                string filter;
                // Either flag selects the custom filter. For example, productShort "XYZ" with the
                // default extension gives "XYZ test files (*.bt2)|*.bt2".
                if (isProductShortChanged || isTestFileExtChanged) {
                    filter = productShort + " test files (*." + testFileExt + ")|*." + testFileExt;
                } else {
                    // Three description|pattern pairs in the Filter format used by Windows Forms
                    // file dialogs.
                    filter = "CBA test files (*.bt2, *.bt1)|*.bt2;*.bt1|CBA II, III, IV files (*.bt2)|*.bt2|CBA I, CBA II files (*.bt1)|*.bt1";
                }
                return filter;
            }
        }
        public string GetBT2FilenameFilter {
            get {
                string filter;
                if (isProductShortChanged || isTestFileExtChanged) {
                    filter = productShort + " test files (*." + testFileExt + ")| *." + testFileExt;
                } else {
                    filter = "CBA II, III, IV files (*.bt2)|*.bt2";
                }
                return filter;
            }
        }

        /// <summary>
        /// Takes the inner text of the first element with this tag anywhere in the document.
        /// Returns null when the document is null or no such element exists, so callers treat null
        /// as "keep the default".
        /// </summary>
        static string xmlGetVal(System.Xml.XmlDocument xmlDoc, string elementName) {
            string retStr = null;
            if (xmlDoc != null) {
                System.Xml.XmlNodeList xmlNodes = xmlDoc.GetElementsByTagName(elementName);
                if (xmlNodes != null && xmlNodes.Count > 0) {
                    retStr = xmlNodes[0].InnerText;
                }
            }
            return retStr;
        }

        // private constructor
        Branding() {
            // on constructon, look to see if there is a branding file and a cusotm splash scree.
            // If there is a branding file, sets branding properties
            // cusotm splash is b branding if th exists
            //
            string exePath = Path.GetDirectoryName(Application.ExecutablePath);
            string xmlBrandPath = Path.Combine(exePath, "wmrcbab.xml");
            string splashScreenPath = Path.Combine(exePath, "splashscreen.bmp");
            string iconPath = Path.Combine(exePath, "BatteryAnalyzer.ico");
            // Defaults are assigned before the XML is read, so a missing file, a missing element
            // or a failed load leaves these values in place.
            productName = "Computerized Battery Analyzer";
            productShort = "CBA";
            companyName = "Northwind Instruments";
            testFileExt = "bt2";

            if (File.Exists(xmlBrandPath)) {
                string strVal;
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // A null resolver stops Load from fetching external resources, such as DTDs
                // referenced by the file.
                xmlDoc.XmlResolver = null;
                // Any exception ends reading at that point and is swallowed. If Load itself
                // throws, every default stays.
                try {
                    
                    xmlDoc.Load(xmlBrandPath);

                    strVal = xmlGetVal(xmlDoc, "productName");
                    if (strVal != null) { productName = strVal; isProductNameChanged = true; }

                    strVal = xmlGetVal(xmlDoc, "productShort");
                    if (strVal != null) { productShort = strVal; isProductShortChanged = true; }

                    strVal = xmlGetVal(xmlDoc, "companyName");
                    if (strVal != null) { companyName = strVal; isCompanyNameChanged = true; }

                    strVal = xmlGetVal(xmlDoc, "testFileExt");
                    if (strVal != null) { testFileExt = strVal; isTestFileExtChanged = true; }

                    strVal = xmlGetVal(xmlDoc, "hideAdverts");
                    if (strVal != null) { hideAdverts = (strVal != "0" ); }

                    // Parsed the same way as hideAdverts: anything but "0" means true.
                    strVal = xmlGetVal(xmlDoc, "allowSlowSampleRates");
                    if (strVal != null) { allowSlowSampleRates = (strVal != "0"); }

                } catch (Exception) {
                    // who cares
                }
            }

            // Image.FromFile keeps the bitmap file open for as long as the image is alive.
            if (File.Exists(splashScreenPath)) {
                splashScreen = System.Drawing.Image.FromFile(splashScreenPath);
                isSplashScreenChanged = true;
            } else {
                splashScreen = IXMENEX.Properties.Resources.CBA_IV_splash;
            }
            // The icon is swapped in when the file is present, but unlike the other values it has
            // no Changed flag.
            if (File.Exists(iconPath)) {
                icon = new System.Drawing.Icon(iconPath);
            } else {
                icon = IXMENEX.Properties.Resources.BatteryAnalyzer;
            }
        }

        /// <summary>
        /// The first read runs the constructor, which reads the files from disk. Every later read
        /// returns the same object, so changes to the files are not seen until the process
        /// restarts.
        /// </summary>
        public static Branding Instance {
            get { 
              if(instance == null) {
                    instance = new Branding();
                }
                return instance; 
            }
        }
    }
}
