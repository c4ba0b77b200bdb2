//*****************************************************************************
// FILE: ChartProperties.cs
//
// EXPLANATION:
//  Contains settings for the chart.
//
//*****************************************************************************
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;

namespace IXMENEX
{
    public class ChartProperties
    {
        //File Storing Constants
        private const string StrTitle = "Title";
        /// <summary>
        /// Element names shared by ToXml and the XML constructor. Renaming one changes the stored
        /// format. A file written under the old name then matches no branch of the reader, so that
        /// field keeps its type default on load.
        /// </summary>
        private const string StrShowLegend = "ShowLegend";
        private const string StrShowVoltageNotes = "ShowVoltageNotes";
        private const string StrShowGridLines = "ShowGridLines";
        private const string StrShowCutoffVoltage = "ShowCutoffVoltage";
        private const string StrChartGraphType = "ChartGraphType";
        private const string StrXAxisProperties = "XAxisProperties";
        private const string StrYAxisProperties = "YAxisProperties";
        private const string StrScrollbar = "Scrollbar";
        /// <summary>
        /// Scrollbar, Range, Start and End are used under both axis elements. The parent element,
        /// XAxisProperties or YAxisProperties, decides which axis fields they fill.
        /// </summary>
        private const string StrRange = "Range";
        private const string StrStart = "Start";
        private const string StrEnd = "End";
        private const string StrGraphType = "PropertiesGraphType";
        private const string StrTestType = "PropertiesTestType";


        //Local Members
        private string m_sTitle;
        /// <summary>
        /// Each flag here is written by ToXml and read back by the XML constructor under the
        /// element name of the matching constant above.
        /// </summary>
        private bool m_ShowLegend;
        private bool m_ShowGridLines;
        private bool m_ShowCutoffVoltage;
        private bool m_ShowXAxisScrollbar;
        private bool m_ShowYAxisScrollbar;
        private bool m_ManualXRange;
        private bool m_ShowVoltageNotes;
        /// <summary>
        /// Axis bounds are stored apart from the manual-range flags and are never checked against
        /// each other. A MinX greater than MaxX, or a NaN bound, is accepted and saved as given.
        /// </summary>
        private Double m_MinX;
        private Double m_MaxX;
        private bool m_ManualYRange;
        private Double m_MinY;
        private Double m_MaxY;
        /// <summary>
        /// Neither constructor sets m_TestType, and the parameterless one leaves m_GraphType unset,
        /// so both start at the enum value 0 until assigned through Graph or Test.
        /// </summary>
        private GraphType m_GraphType;
        private TestType m_TestType;

        //Constructors
        public ChartProperties()
        {
            // Program.g_AppSettings must be set before a chart is created this way. The title is
            // copied from it once, so later changes to the application default do not reach charts
            // already created.
            m_sTitle = Program.g_AppSettings.DefaultChartTitle;
            m_ShowLegend = true;
            m_ShowGridLines = true;
            m_ShowCutoffVoltage = true;
            m_ShowXAxisScrollbar = false;
            m_ShowYAxisScrollbar = false;
            // A new chart starts with scrollbars off and manual ranges off, and both axes have
            // bounds 0.0 to 0.0.
            m_ManualXRange = false;
            m_ShowVoltageNotes = true;
            m_MinX = 0.0;
            m_MaxX = 0.0;
            m_ManualYRange = false;
            m_MinY = 0.0;
            m_MaxY = 0.0;
        }

        /// <summary>
        /// Walks the children of a saved chart element. An element that is absent leaves its field
        /// at the C# default (false, 0.0, null title, enum value 0), not at the parameterless
        /// constructor's values, so a file without ShowLegend loads with the legend off. Unknown
        /// names, text and comment nodes match no branch and are skipped. If a name repeats, the
        /// last occurrence wins.
        /// </summary>
        public ChartProperties(IEnumerable fromNode)
        {
            // foreach casts each item to XmlNode, so a collection holding anything else throws
            // InvalidCastException. A node list such as ChildNodes fits.
            foreach (XmlNode currNode in fromNode)
            {
                if (currNode.Name.Equals(ChartProperties.StrTitle, StringComparison.OrdinalIgnoreCase))
                {
                    m_sTitle = currNode.InnerText;
                }
                else if (currNode.Name.Equals(ChartProperties.StrShowLegend, StringComparison.OrdinalIgnoreCase))
                {
                    // XmlConvert.ToBoolean accepts only true, false, 1 or 0, with surrounding
                    // whitespace allowed. Any other text, including True with a capital, throws
                    // FormatException and aborts the whole load.
                    m_ShowLegend = XmlConvert.ToBoolean(currNode.InnerText);
                }
                else if (currNode.Name.Equals(StrShowGridLines, StringComparison.OrdinalIgnoreCase))
                {
                    m_ShowGridLines = XmlConvert.ToBoolean(currNode.InnerText);
                }
                else if (currNode.Name.Equals(StrShowCutoffVoltage, StringComparison.OrdinalIgnoreCase))
                {
                    m_ShowCutoffVoltage = XmlConvert.ToBoolean(currNode.InnerText);
                }
                else if (currNode.Name.Equals(StrChartGraphType, StringComparison.OrdinalIgnoreCase))
                {
                    // Enum.Parse here is case-sensitive and accepts either a member name or a
                    // number. An unknown name throws ArgumentException. ToXml writes the value in
                    // a form this reads back.
                    m_GraphType = (GraphType)Enum.Parse(typeof(GraphType), currNode.InnerText);
                }
                else if (currNode.Name.Equals(StrShowVoltageNotes, StringComparison.OrdinalIgnoreCase))
                {
                    m_ShowVoltageNotes = XmlConvert.ToBoolean(currNode.InnerText);
                }
                else if (currNode.Name.Equals(StrXAxisProperties, StringComparison.OrdinalIgnoreCase))
                {
                    // Only direct children are read. The same four names under the Y element go to
                    // the Y fields in the next branch.
                    foreach (XmlNode childNode in currNode.ChildNodes)
                    {
                        if (childNode.Name.Equals(StrScrollbar, StringComparison.OrdinalIgnoreCase))
                        {
                            m_ShowXAxisScrollbar = XmlConvert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name.Equals(StrRange, StringComparison.OrdinalIgnoreCase))
                        {
                            m_ManualXRange = XmlConvert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name.Equals(StrStart, StringComparison.OrdinalIgnoreCase))
                        {
                            m_MinX = XmlConvert.ToDouble(childNode.InnerText);
                        }
                        else if (childNode.Name.Equals(StrEnd, StringComparison.OrdinalIgnoreCase))
                        {
                            m_MaxX = XmlConvert.ToDouble(childNode.InnerText);
                        }
                    }
                }
                else if (currNode.Name.Equals(StrYAxisProperties, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (XmlNode childNode in currNode.ChildNodes)
                    {
                        if (childNode.Name.Equals(StrScrollbar, StringComparison.OrdinalIgnoreCase))
                        {
                            m_ShowYAxisScrollbar = XmlConvert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name.Equals(StrRange, StringComparison.OrdinalIgnoreCase))
                        {
                            m_ManualYRange = XmlConvert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name.Equals(StrStart, StringComparison.OrdinalIgnoreCase))
                        {
                            m_MinY = XmlConvert.ToDouble(childNode.InnerText);
                        }
                        else if (childNode.Name.Equals(StrEnd, StringComparison.OrdinalIgnoreCase))
                        {
                            m_MaxY = XmlConvert.ToDouble(childNode.InnerText);
                        }
                    }
                }
            }
        } //*** End of Constructor ***

        //Properties
        public String Title
        {
            set
            {
                m_sTitle = value;
            }
            get
            {
                return m_sTitle;
            }
        }

        public bool ShowLegend
        {
            set
            {
                this.m_ShowLegend = value;
            }
            get
            {
                return this.m_ShowLegend;
            }
        }

        public bool ShowGridLines
        {
            set
            {
                this.m_ShowGridLines = value;
            }
            get
            {
                return this.m_ShowGridLines;
            }
        }

        public bool ShowCutoffVoltage
        {
            set
            {
                this.m_ShowCutoffVoltage = value;
            }
            get
            {
                return this.m_ShowCutoffVoltage;
            }
        }

        public bool ShowXAxisScrollbar
        {
            set
            {
                this.m_ShowXAxisScrollbar = value;
            }
            get
            {
                return this.m_ShowXAxisScrollbar;
            }
        }

        public bool ShowYAxisScrollbar
        {
            set
            {
                this.m_ShowYAxisScrollbar = value;
            }
            get
            {
                return this.m_ShowYAxisScrollbar;
            }
        }

        public bool ManualXRange
        {
            set
            {
                this.m_ManualXRange = value;
            }
            get
            {
                return this.m_ManualXRange;
            }
        }

        public bool ShowVoltageNotes
        {
            set
            {
                this.m_ShowVoltageNotes = value;
            }
            get
            {
                return this.m_ShowVoltageNotes;
            }
        }

        public Double MinX
        {
            set
            {
                this.m_MinX = value;
            }
            get
            {
                return this.m_MinX;
            }
        }

        public Double MaxX
        {
            set
            {
                this.m_MaxX = value;
            }
            get
            {
                return this.m_MaxX;
            }
        }

        public bool ManualYRange
        {
            set
            {
                this.m_ManualYRange = value;
            }
            get
            {
                return this.m_ManualYRange;
            }
        }

        public Double MinY
        {
            set
            {
                this.m_MinY = value;
            }
            get
            {
                return this.m_MinY;
            }
        }

        public Double MaxY
        {
            set
            {
                this.m_MaxY = value;
            }
            get
            {
                return this.m_MaxY;
            }
        }

        public GraphType Graph
        {
            set
            {
                this.m_GraphType = value;
            }
            get
            {
                return this.m_GraphType;
            }
        }

        public TestType Test
        {
            set
            {
                this.m_TestType = value;
            }
            get
            {
                return this.m_TestType;
            }
        }

        /// <summary>
        /// Appends the settings as children of toNode in a fixed order: Title, the four display
        /// flags, ChartGraphType, then one element per axis holding Scrollbar, Range, Start and
        /// End. Existing children are not cleared, so writing twice into the same node duplicates
        /// every element and the reader takes the later copy. toNode must sit inside a document: on
        /// an XmlDocument itself OwnerDocument is null and the first CreateNode call throws.
        /// </summary>
        public void ToXml(XmlNode toNode)
        {
            //Title
            XmlNode titleNode = toNode.AppendChild
            (
                toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrTitle, null)
            );
            // Setting InnerText escapes characters such as & and <, and reading InnerText on load
            // returns the original title text.
            titleNode.InnerText = this.m_sTitle;
            //ShowLegend
            XmlNode showLegendNode = toNode.AppendChild
            (
                toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrShowLegend, null)
            );
            // bool.ToString gives True or False. Lowering it produces true or false, the only
            // spellings besides 1 and 0 that XmlConvert.ToBoolean accepts when reading back.
            showLegendNode.InnerText = this.m_ShowLegend.ToString().ToLower();
            //ShowGridLines
            XmlNode showGridLinesNode = toNode.AppendChild
            (
                toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrShowGridLines, null)
            );
            showGridLinesNode.InnerText = this.m_ShowGridLines.ToString().ToLower();
            //ShowCutoffVoltage 
            XmlNode showCutoffVoltageNode = toNode.AppendChild
            (
                toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrShowCutoffVoltage, null)
            );
            showCutoffVoltageNode.InnerText = this.m_ShowCutoffVoltage.ToString().ToLower();
            //ShowVoltageNotes
            XmlNode showVoltageNotesNode = toNode.AppendChild
            (
                toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrShowVoltageNotes, null)
            );
            showVoltageNotesNode.InnerText = this.m_ShowVoltageNotes.ToString().ToLower();
            //GraphType
            XmlNode graphTypeNode = toNode.AppendChild
            (
                toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrChartGraphType, null)
            );
            // Enum.ToString writes the member name. A value outside the defined members comes out
            // as its number, which Enum.Parse also reads back.
            graphTypeNode.InnerText = this.m_GraphType.ToString();
            //XAxisProperties
            XmlNode xAxisPropertiesNode = toNode.AppendChild
                (
                    toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrXAxisProperties, null)
                );

            // Children are created from toNode.OwnerDocument, which also owns xAxisPropertiesNode,
            // so appending them under it stays within one document.
            XmlNode xScrollbarNode = xAxisPropertiesNode.AppendChild
                (
                    toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrScrollbar, null)
                );
            xScrollbarNode.InnerText = this.m_ShowXAxisScrollbar.ToString().ToLower();

            XmlNode xRangeNode = xAxisPropertiesNode.AppendChild
                (
                    toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrRange, null)
                );
            xRangeNode.InnerText = this.m_ManualXRange.ToString().ToLower();

            XmlNode xStartNode = xAxisPropertiesNode.AppendChild
                (
                    toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrStart, null)
                );
            xStartNode.InnerText = XmlConvert.ToString(this.m_MinX);

            XmlNode xEndNode = xAxisPropertiesNode.AppendChild
                (
                    toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrEnd, null)
                );
            xEndNode.InnerText = XmlConvert.ToString(this.m_MaxX);
            //YAxisProperties
            XmlNode yAxisPropertiesNode = toNode.AppendChild
                (
                    toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrYAxisProperties, null)
                );

            // Mirrors the X axis block with the same child names. Only the parent element tells
            // the reader which axis the values belong to.
            XmlNode yScrollbarNode = yAxisPropertiesNode.AppendChild
                (
                    toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrScrollbar, null)
                );
            yScrollbarNode.InnerText = this.m_ShowYAxisScrollbar.ToString().ToLower();

            XmlNode yRangeNode = yAxisPropertiesNode.AppendChild
                (
                    toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrRange, null)
                );
            yRangeNode.InnerText = this.m_ManualYRange.ToString().ToLower();

            XmlNode yStartNode = yAxisPropertiesNode.AppendChild
                (
                    toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrStart, null)
                );
            yStartNode.InnerText = XmlConvert.ToString(this.m_MinY);

            XmlNode yEndNode = yAxisPropertiesNode.AppendChild
                (
                    toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrEnd, null)
                );
            yEndNode.InnerText = XmlConvert.ToString(this.m_MaxY);
        }
    }
}
