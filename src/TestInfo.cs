/*
 * Holds one battery test run: the battery and test settings, the recorded samples, notes and
 * per-cell readings, and the XML, text and delimited-text forms used to save and export them.
 * Settings for each kind of test live in a TestTypeData subclass. On load, TestInfo.FromXml passes
 * the TestType element to TestTypeData.FromXml, which picks the subclass from the element's Name
 * attribute; that subclass then reads its own child elements. On save, ToXml writes the Name
 * attribute and calls the subclass's OnToXml. Several subclasses also hold run-time state
 * (duty-cycle phase, charge/discharge phase count, two-tier resistance phase) that advances as
 * samples arrive. Once ToXml has recorded the Samples and CellSamples elements, AddSample and
 * AddCellSample append to them as well.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using IXMENEX.Charting;
using static IXMENEX.V1Doc;

namespace IXMENEX
{
    public partial class TestInfo : IXmlStore
    {
        /// <summary>
        /// Base class for the per-test-type settings. Each subclass reads its fields from the
        /// children of the TestType element in its XML constructor, and writes them back in
        /// OnToXml. The static FromXml and the instance ToXml map between a subclass and the Name
        /// attribute. The statistic and current/power getters log an error and return null unless a
        /// subclass overrides them, so callers must expect null for the other types.
        /// </summary>
        public abstract class TestTypeData
        {
            /// <summary>
            /// One counter shared by every instance in the process. The base constructor copies it
            /// into uid without advancing it. Only the MultipleDischarge XML constructor increments
            /// it and then takes the new value.
            /// </summary>
            public static int idcount = 0;
            /// <summary>
            /// Copied from idcount at construction, so instances built between increments of the
            /// counter carry the same value.
            /// </summary>
            public int uid;

            /// <summary>
            /// Every subclass passes its TestType here. How the settings are saved is not decided
            /// by this value: ToXml switches on the runtime class name instead.
            /// </summary>
            protected TestTypeData(TestType type)
            {
                // Reads the shared counter as it stands. The counter itself is left unchanged
                // here.
                this.uid = idcount;
                Type = type;
            }

            public TestType Type { get; set; }
            public int MonitoringTime { get; set; }
            public bool isInPostMonitoring { get; set; }

            /// <summary>
            /// Factory used by TestInfo.FromXml for the TestType element. The Name attribute
            /// selects the subclass, which then reads the element's children. An empty name falls
            /// back to a plain discharge test. A name that matches no case returns null, and
            /// TypeData is then left null for the caller.
            /// </summary>
            public static TestTypeData FromXml(XmlNode fromNode)
            {
                // Reads the attribute without a null check, so the element must carry a Name
                // attribute for this line to succeed.
                string name = fromNode.Attributes["Name"].Value;
                if (name.Length == 0)
                {
                    name = StrDischarge;    // default
                }
                // An exact, case-sensitive string switch over the same constants ToXml writes.
                // When a test type is added, both switches have to be extended together, or a
                // saved test will not load back as the same class.
                switch (name)
                {
                    case StrDischarge:
                        // Each subclass constructor receives the XmlNode itself as an IEnumerable.
                        // Enumerating an XmlNode yields its child nodes, so the constructor loops
                        // over the settings elements.
                        return new DischargeTestTypeData(fromNode);
                    case StrChargeMonitor:
                        return new ChargeMonitorTestTypeData(fromNode);
                    case StrDutyCycle:
                        return new DutyCycleTestTypeData(fromNode);
                    case StrconstantPower:
                        return new ConstantPowerTestTypeData(fromNode);
                    case StrconstantResistance:
                        return new ConstantResistanceTestTypeData(fromNode);
                    case StrMultipleDischarge:
                        return new MultipleDischargeTestTypeData(fromNode);
                    case StrchargeDischarge:
                        return new ChargeDischargeTestTypeData(fromNode);
                    case StrpowerProfile:
                        return new PowerProfileTestTypeData(fromNode);
                    case StrQuickTest:
                        return new QuickTestTypeData(fromNode);
                    case StrTimedDischargeTest:
                        return new TimedDischargeTestTypeData(fromNode);
                    case StrDynamic:
                        return new DynamicTestTypeData(fromNode);
                    case StrInternalResistance:
                        return new InternalResistanceTestTypeData(fromNode);
                    default:
                        // Reached for any name without a matching class, including misspelled or
                        // differently cased names, because the switch above is case-sensitive.
                        return null;
                }
            }

            /// <summary>
            /// Writes the Name attribute, then the subclass's fields. The attribute is chosen from
            /// the runtime class name rather than from Type. So InternalResistanceTestTypeData is
            /// saved under the internal-resistance name even though its Type is Discharge. A class
            /// not listed is saved under the discharge name.
            /// </summary>
            public void ToXml(XmlNode toNode)
            {
                XmlAttribute newAttr = toNode.OwnerDocument.CreateAttribute("Name");
                // GetType().Name is the simple name of the nested class, without namespace or
                // outer class. Renaming a subclass therefore changes what gets written unless the
                // matching case label here is renamed with it.
                switch (GetType().Name)
                {
                    case "InternalResistanceTestTypeData":
                        newAttr.Value = StrInternalResistance;
                        break;
                    case "DischargeTestTypeData":
                        newAttr.Value = StrDischarge;
                        break;
                    case "ChargeMonitorTestTypeData":
                        newAttr.Value = StrChargeMonitor;
                        break;
                    case "DutyCycleTestTypeData":
                        newAttr.Value = StrDutyCycle;
                        break;
                    case "ConstantPowerTestTypeData":
                        newAttr.Value = StrconstantPower;
                        break;
                    case "RagoneTestTypeData":
                        newAttr.Value = StrRagone;
                        break;
                    case "ConstantResistanceTestTypeData":
                        newAttr.Value = StrconstantResistance;
                        break;
                    case "MultipleDischargeTestTypeData":
                        newAttr.Value = StrMultipleDischarge;
                        break;
                    case "ChargeDischargeTestTypeData":
                        newAttr.Value = StrchargeDischarge;
                        break;
                    case "PowerProfileTestTypeData":
                        newAttr.Value = StrpowerProfile;
                        break;
                    case "QuickTestTypeData":
                        newAttr.Value = StrQuickTest;
                        break;
                    case "TimedDischargeTestTypeData":
                        newAttr.Value = StrTimedDischargeTest;
                        break;
                    case "DynamicTestTypeData":
                        newAttr.Value = StrDynamic;
                        break;
                    default:
                        newAttr.Value = StrDischarge;
                        break;
                }
                toNode.Attributes.Append(newAttr);
                // Virtual dispatch reaches the most derived override. Each override appends its
                // own elements and then calls base.OnToXml. So InternalResistanceTestTypeData
                // writes its two-tier fields first, and DischargeTestTypeData's fields after them.
                OnToXml(toNode);
            }

            /// <summary>
            /// Empty hook. Overrides append their own child elements to toNode and then call this.
            /// </summary>
            protected virtual void OnToXml(XmlNode toNode)
            {
            }

            /// <summary>
            /// The graph axis the settings select. Every shown subclass answers from its own stored
            /// graph type.
            /// </summary>
            public abstract GraphType GetTheGraphType();

            /// <summary>
            /// Extra text for the graph tooltip at a sample index. Empty unless a subclass supplies
            /// per-point detail, as the duty-cycle and dynamic types do.
            /// </summary>
            public virtual string specificTooltipInfo(int pointIndex)
            {
                return String.Empty;
            }

            /// <summary>
            /// Consulted by ExportDelimited and ExportText to decide whether to print an
            /// internal-resistance figure. InternalResistanceTestTypeData overrides it to return
            /// true.
            /// </summary>
            public virtual bool isInternalResistanceValid()
            {
                return false;
            }

            /// <summary>
            /// Names of the statistics a results view should list for this test. The base logs an
            /// error through Program.g_Logger and returns null, so any type that does not override
            /// it yields null rather than an empty collection.
            /// </summary>
            public virtual ConcurrentBag<string> GetStatistics()
            {
                Program.g_Logger.Write(ErrorLevel.ERROR, "Unimplemented function GetStatistics.");
                return null;
            }

            /// <summary>
            /// The getters from here on share one pattern. The base version logs an error and
            /// returns null. PowerProfileTestTypeData overrides them to build formatted strings by
            /// scanning the samples of the TestInfo passed in as super.
            /// </summary>
            public virtual string GetCurrent(TestInfo super)
            {
                Program.g_Logger.Write(ErrorLevel.ERROR, "Unimplemented function GetCurrent.");
                return null;
            }

            public virtual string GetCurrent2(TestInfo super)
            {
                Program.g_Logger.Write(ErrorLevel.ERROR, "Unimplemented function GetCurrent2.");
                return null;
            }

            public virtual string GetPower(TestInfo super)
            {
                Program.g_Logger.Write(ErrorLevel.ERROR, "Unimplemented function GetPower.");
                return null;
            }

            public virtual string GetMaxPower(TestInfo super)
            {
                Program.g_Logger.Write(ErrorLevel.ERROR, "Unimplemented function GetPower.");
                return null;
            }

            public virtual string GetAmpsAtMaxPower(TestInfo super)
            {
                Program.g_Logger.Write(ErrorLevel.ERROR, "Unimplemented function GetPower.");
                return null;
            }
        }

        /// <summary>
        /// Settings for a constant-current discharge. This class is also the base of the
        /// internal-resistance test and the class used when a test type name is empty. Besides the
        /// load current, it holds the graph axis, an optional recovery period, and a pass/fail
        /// threshold. PassFailType sets how the threshold is read, and GetPassLine turns it into a
        /// graph value.
        /// </summary>
        public class DischargeTestTypeData : TestInfo.TestTypeData
        {
            /// <summary>
            /// Child element names for this type. The loader matches them case-insensitively and
            /// OnToXml writes them with exactly this casing.
            /// </summary>
            private const string Strcurrent = "Current";
            private const string StrGraph = "Graph";
            private const string StrGraphTemp = "GraphTemp";
            private const string StrRecovery = "Recovery";
            private const string StrRecoveryDur = "RecoveryDur";
            private const string Strthreshold = "Threshold";
            private const string StrpassFail = "PassFail";
            private const string StrthresholdType = "ThresholdType";

            /// <summary>
            /// Defaults: an amp-hour graph, no recovery, and pass/fail off. The threshold is preset
            /// to 80 in percentage mode and only matters if PassFail is later set.
            /// </summary>
            public DischargeTestTypeData(TestType type = TestType.Discharge)
                : base(type)
            {
                Current = 0;
                GraphType = IXMENEX.GraphType.AmpHrs;
                GraphTemp = false;

                Recovery = false;
                RecoveryDur = 0;
                PassFailType = ParamType.Percentage;
                Threshold = 80;
                PassFail = false;
            }

            /// <summary>
            /// Type defaults to Discharge. FromV1 uses this constructor with the same values the
            /// parameterless one sets, except for the current.
            /// </summary>
            public DischargeTestTypeData(double current, GraphType graphType, bool graphTemp, bool recovery,
                int recoveryDur, bool passFail, ParamType passFailType, double threshold, TestType type = TestType.Discharge)
                : base(type)
            {

                Current = current;
                GraphType = graphType;
                GraphTemp = graphTemp;

                Recovery = recovery;
                RecoveryDur = recoveryDur;
                PassFailType = passFailType;
                PassFail = passFail;
                Threshold = threshold;
            }

            /// <summary>
            /// Reads any subset of the known child elements and ignores unknown ones. Absent
            /// elements keep the property defaults (zero or false), which differ from the
            /// parameterless constructor's: for example, Threshold stays 0 here rather than 80.
            /// Ignoring unknown names lets InternalResistanceTestTypeData pass the same child list
            /// through here and read its own extra elements afterwards.
            /// </summary>
            public DischargeTestTypeData(IEnumerable fromNode, TestType type = TestType.Discharge)
                : base(type)
            {
                foreach (XmlNode node in fromNode)
                {
                    // OrdinalIgnoreCase accepts any casing of each element name, so files whose
                    // element casing differs from the constants still load.
                    if (node.Name.Equals(Strcurrent, StringComparison.OrdinalIgnoreCase))
                    {
                        // XmlConvert parses the invariant XML number format, so the value reads
                        // the same whatever the culture of the machine loading the file.
                        Current = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrGraph, StringComparison.OrdinalIgnoreCase))
                    {
                        // Enum.Parse throws on text that is not a member name. There is no
                        // fallback, so one bad element aborts loading the whole test.
                        GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }
                    else if (node.Name.Equals(StrGraphTemp, StringComparison.OrdinalIgnoreCase))
                    {
                        GraphTemp = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrRecovery, StringComparison.OrdinalIgnoreCase))
                    {
                        Recovery = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrRecoveryDur, StringComparison.OrdinalIgnoreCase))
                    {
                        RecoveryDur = XmlConvert.ToInt32(node.InnerText);
                    }
                    else if (node.Name.Equals(StrpassFail, StringComparison.OrdinalIgnoreCase))
                    {
                        PassFail = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrthresholdType, StringComparison.OrdinalIgnoreCase))
                    {
                        PassFailType = (ParamType)Enum.Parse(typeof(ParamType), node.InnerText);
                    }
                    else if (node.Name.Equals(Strthreshold, StringComparison.OrdinalIgnoreCase))
                    {
                        Threshold = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrIsMissionProfileTest, StringComparison.OrdinalIgnoreCase))
                    {
                        // The last three elements have their constants and properties declared
                        // further down. MinTime also bounds the window in which the
                        // internal-resistance statistics keep updating.
                        IsMissionProfileTest = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrIsInternalResistanceTest, StringComparison.OrdinalIgnoreCase))
                    {
                        IsInternalResistanceTest = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrMinTime, StringComparison.OrdinalIgnoreCase))
                    {
                        MinTime = XmlConvert.ToInt32(node.InnerText);
                    }
                }
            }

            public double Current { get; set; }
            public GraphType GraphType { get; set; }
            public bool GraphTemp { get; set; }

            public bool Recovery { get; set; }
            public int RecoveryDur { get; set; }
            public double Threshold { get; set; }

            public bool PassFail { get; set; }
            public ParamType PassFailType { get; set; }
            /// <summary>
            /// Mission and stopAfterCapacityThreshold are not written by OnToXml. Their values
            /// therefore do not survive a save and reload, or a Clone, which goes through XML.
            /// </summary>
            public bool Mission { get; set; }
            public bool stopAfterCapacityThreshold { get; set; }


            private const string StrMinTime = "MinTime";
            /// <summary>
            /// handleResistanceStats and handleVoltageStats compare sample times against this
            /// value. phaseCurrent moves it forward once the second phase has started.
            /// </summary>
            public int MinTime { get; set; }

            private const string StrIsMissionProfileTest = "IsMissionProfileTest";
            public bool IsMissionProfileTest { get; set; }

            private const string StrIsInternalResistanceTest = "IsInternalResistanceTest";
            public bool IsInternalResistanceTest { get; set; }

            /// <summary>
            /// Writes each persisted field as a child element in a fixed order. The loader matches
            /// by name, so the order here does not matter to it.
            /// </summary>
            protected override void OnToXml(XmlNode toNode)
            {
                XmlNode subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, Strcurrent, null);
                subNode.InnerText = XmlConvert.ToString(Current);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraph, null);
                // Enum members are saved by name. Renaming a GraphType or ParamType member makes
                // Enum.Parse fail for files saved under the old name.
                subNode.InnerText = Enum.GetName(typeof(GraphType), GraphType);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraphTemp, null);
                subNode.InnerText = XmlConvert.ToString(GraphTemp);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrRecovery, null);
                subNode.InnerText = XmlConvert.ToString(Recovery);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrRecoveryDur, null);
                subNode.InnerText = XmlConvert.ToString(RecoveryDur);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrpassFail, null);
                subNode.InnerText = XmlConvert.ToString(PassFail);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrthresholdType, null);
                subNode.InnerText = Enum.GetName(typeof(ParamType), PassFailType);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, Strthreshold, null);
                subNode.InnerText = XmlConvert.ToString(Threshold);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrIsMissionProfileTest, null);
                subNode.InnerText = XmlConvert.ToString(IsMissionProfileTest);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrIsInternalResistanceTest, null);
                subNode.InnerText = XmlConvert.ToString(IsInternalResistanceTest);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMinTime, null);
                subNode.InnerText = XmlConvert.ToString(MinTime);
                toNode.AppendChild(subNode);

                base.OnToXml(toNode);
            }

            /// <summary>
            /// Shortcut that uses the test's own graph axis.
            /// </summary>
            public double GetPassLine(TestInfo testInfo)
            {
                return GetPassLine(testInfo, GraphType);
            }

            /// <summary>
            /// Returns where the pass/fail line sits, in graphType's units; 0 means no line. The
            /// threshold is first turned into amp-hours, or kept as a raw value for Resistance, and
            /// then converted to the requested axis. Nothing is computed unless PassFail is set.
            /// </summary>
            public double GetPassLine(TestInfo testInfo, GraphType graphType)
            {
                double passLine = 0;

                if (PassFail) // true at time this should be called to access pass fail value, otherwise always returns 0
                {
                    switch (PassFailType)
                    {
                        case ParamType.Percentage:
                            // Percentage of rated capacity. Example: a 20 Ah battery with
                            // Threshold 80 gives 20 * 80 / 100 = 16 Ah.
                            passLine = testInfo.BatteryCapacity * Threshold / 100;
                            break;
                        case ParamType.MinAh:
                            passLine = Threshold;
                            break;
                        case ParamType.MinWattHrs:
                            // Watt-hours divided by nominal battery voltage gives amp-hours. The
                            // axis switch below multiplies by the voltage again for a WattHrs
                            // graph.
                            passLine = Threshold / testInfo.BatteryVoltage;
                            break;
                        case ParamType.Resistance:
                            passLine = Threshold;
                            break;
                    }

                    // Converts amp-hours to time at the constant test current. Continuing the 16
                    // Ah example at Current 4 A: a Minutes axis gives 16 * (60 / 4) = 240, and a
                    // Seconds axis gives 16 * (3600 / 4) = 14400. A zero Current makes these
                    // divisions infinite, or NaN when the threshold value is 0.
                    switch (graphType)
                    {
                        case GraphType.AmpHrs:
                            break;
                        case GraphType.Minutes:
                            passLine *= 60 / Current;
                            break;
                        case GraphType.Seconds:
                            passLine *= 3600 / Current;
                            break;
                        case GraphType.WattHrs:
                            passLine *= testInfo.BatteryVoltage;
                            break;
                        // Ragone clears the line. Axis types not listed in this switch keep the
                        // amp-hour value unchanged.
                        case GraphType.Ragone:
                            passLine = 0;
                            break;
                    }
                }

                return passLine;
            }

            public override GraphType GetTheGraphType()
            {
                return GraphType;
            }
        }

        /// <summary>
        /// A discharge test that also measures internal resistance. In two-tier mode, phaseCurrent
        /// applies the first-phase current until the voltage levels off or rises, then switches to
        /// the second-phase current and records where the switch happened. handleResistanceStats
        /// and handleVoltageStats then derive resistance and voltage drop from the voltage
        /// difference between the phases. Every constructor passes TestType.Discharge, so code that
        /// switches on Type treats this as a discharge test. Code that needs to tell them apart
        /// checks the class instead, as PopulateTestDescription does.
        /// </summary>
        public class InternalResistanceTestTypeData : DischargeTestTypeData
        {
            private const string StrIsTwoTier = "IsTwoTier";
            private const string StrFinalVoltage = "FinalVoltage";
            private const string StrFinalResistance = "FinalResistance";
            private const string StrSecondPhaseCurrent = "SecondPhaseCurrent";
            private const string StrFirstPhaseTime = "FirstPhaseTime";
            private const string StrFirstPhaseVoltage = "FirstPhaseVoltage";
            private const string StrIsInSecondPhase = "IsInSecondPhase";
            private const string StrDeltaCurrent = "DeltaCurrent";

            public double secondPhaseCurrent { get; set; }
            public double firstPhaseTime { get; set; }
            public bool isTwoTier { get; set; }
            public bool isInSecondPhase { get; set; }
            public double firstPhaseVoltage { get; set; }
            public double finalVoltage { get; set; }
            public double finalResistance { get; set; }
            /// <summary>
            /// Set when phaseCurrent enters the second phase. Cleared once the current step has
            /// been seen and the first-phase voltage and time recorded. It is not serialized, so a
            /// reloaded test does not repeat that recording.
            /// </summary>
            private bool changeTime = false;
            /// <summary>
            /// Absolute difference between the two phase currents. handleCurrent reports it.
            /// </summary>
            public double DeltaCurrent { get; set; }
            /// <summary>
            /// The latest sample voltage and time taken by handleResistanceStats while inside the
            /// MinTime window. Neither value is written to XML.
            /// </summary>
            public double SecondPhaseVoltage { get; set; }
            public double SecondPhaseTime { get; set; }


            /// <summary>
            /// Single-tier form that forwards to the discharge constructor. isTwoTier stays false,
            /// so phaseCurrent always returns Current.
            /// </summary>
            public InternalResistanceTestTypeData(double current, GraphType graphType, bool graphTemp, bool recovery,
                int recoveryDur, bool passFail, ParamType passFailType, double threshold)
                : base(current, graphType, graphTemp, recovery, recoveryDur, passFail, passFailType, threshold, TestType.Discharge)
            {
            }

            /// <summary>
            /// Two-tier form. It assigns the discharge fields directly, then stores the phase
            /// parameters and derives DeltaCurrent. MinTime is not set here and stays 0 unless
            /// changed later.
            /// </summary>
            public InternalResistanceTestTypeData(double current, GraphType graphType, bool graphTemp, bool recovery,
                int recoveryDur, bool passFail, ParamType passFailType, double threshold, double secondTierCurrent, double firstTierTime, bool twoTier, double firstTierVoltage)
                : base(TestType.Discharge)
            {
                Current = current;
                GraphType = graphType;
                GraphTemp = graphTemp;

                Recovery = recovery;
                RecoveryDur = recoveryDur;
                PassFailType = passFailType;
                PassFail = passFail;
                Threshold = threshold;
                secondPhaseCurrent = secondTierCurrent;
                firstPhaseTime = firstTierTime;
                isTwoTier = twoTier;
                firstPhaseVoltage = firstTierVoltage;
                isInSecondPhase = false;
                finalVoltage = 0;
                finalResistance = 0;

                // Example: 2 A in the first phase and 6 A in the second give DeltaCurrent 4.
                DeltaCurrent = Math.Abs(secondPhaseCurrent - current);

                changeTime = false;
            }

            /// <summary>
            /// The base constructor has already read the discharge elements from the same child
            /// list. This loop enumerates the children a second time for the two-tier elements, and
            /// each loop ignores names that belong to the other. changeTime keeps its false
            /// default.
            /// </summary>
            public InternalResistanceTestTypeData(IEnumerable fromNode)
                : base(fromNode, TestType.Discharge)
            {
                foreach (XmlNode node in fromNode)
                {

                    if (node.Name.Equals(StrIsTwoTier, StringComparison.OrdinalIgnoreCase))
                    {
                        isTwoTier = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrFinalVoltage, StringComparison.OrdinalIgnoreCase))
                    {
                        finalVoltage = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrFinalResistance, StringComparison.OrdinalIgnoreCase))
                    {
                        finalResistance = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrSecondPhaseCurrent, StringComparison.OrdinalIgnoreCase))
                    {
                        secondPhaseCurrent = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrFirstPhaseTime, StringComparison.OrdinalIgnoreCase))
                    {
                        firstPhaseTime = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrFirstPhaseVoltage, StringComparison.OrdinalIgnoreCase))
                    {
                        firstPhaseVoltage = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrIsInSecondPhase, StringComparison.OrdinalIgnoreCase))
                    {
                        isInSecondPhase = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrDeltaCurrent, StringComparison.OrdinalIgnoreCase))
                    {
                        DeltaCurrent = XmlConvert.ToDouble(node.InnerText);
                    }
                }
            }

            /// <summary>
            /// Writes the two-tier fields, then lets base.OnToXml append the discharge fields,
            /// including MinTime. changeTime, SecondPhaseVoltage and SecondPhaseTime are not saved.
            /// </summary>
            protected override void OnToXml(XmlNode toNode)
            {
                XmlNode subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrIsTwoTier, null);
                subNode.InnerText = XmlConvert.ToString(isTwoTier);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrFinalVoltage, null);
                subNode.InnerText = XmlConvert.ToString(finalVoltage);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrFinalResistance, null);
                subNode.InnerText = XmlConvert.ToString(finalResistance);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrSecondPhaseCurrent, null);
                subNode.InnerText = XmlConvert.ToString(secondPhaseCurrent);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrFirstPhaseVoltage, null);
                subNode.InnerText = XmlConvert.ToString(firstPhaseVoltage);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrFirstPhaseTime, null);
                subNode.InnerText = XmlConvert.ToString(firstPhaseTime);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrIsInSecondPhase, null);
                subNode.InnerText = XmlConvert.ToString(isInSecondPhase);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrDeltaCurrent, null);
                subNode.InnerText = XmlConvert.ToString(DeltaCurrent);
                toNode.AppendChild(subNode);

                base.OnToXml(toNode);
            }


            /// <summary>
            /// Called as each new sample arrives, to choose the load current. Returns
            /// secondPhaseCurrent once the second phase has begun, and Current otherwise.
            /// Everything is read from the newest entries of super.Samples, so it must run after
            /// the latest sample has been added. The time and voltage arguments are not read.
            /// </summary>
            public double phaseCurrent(double time, double voltage, TestInfo super)
            {
                if (isTwoTier)
                {
                    // On calls after the phase switch, compares the currents of the last two
                    // samples. A rise of more than 0.05 means the second-phase load is now
                    // applied, and the earlier of the two samples becomes the first-phase
                    // reference.
                    if (changeTime)
                    {
                        if ((super.Samples[super.Samples.Count - 1].Current - super.Samples[super.Samples.Count - 2].Current) > 0.05)
                        {
                            // The sample before the current step is the last one taken at the
                            // first-phase current. Its voltage and time mark the end of that
                            // phase.
                            firstPhaseVoltage = super.Samples[super.Samples.Count - 2].Voltage;
                            firstPhaseTime = super.Samples[super.Samples.Count - 2].Time;
                            // MinTime moves forward by the reference time, rounded to an integer,
                            // minus 300. This shifts the window in which the statistics keep
                            // updating. Example: MinTime 600 and a reference sample at t = 1200
                            // give 600 + 1200 - 300 = 1500.
                            MinTime += Convert.ToInt32(super.Samples[super.Samples.Count - 2].Time);
                            MinTime -= 300;
                            // Cleared so the reference is captured only once. Until a step larger
                            // than 0.05 shows up, the comparison is repeated on every later call.
                            changeTime = false;
                        }
                    }

                    if (isInSecondPhase)
                    {
                        return secondPhaseCurrent;
                    }
                    else
                    {
                        // With more than 11 samples, the second phase starts in either case: the
                        // voltage has moved no more than 0.05 across the last ten sample intervals
                        // (newest against eleventh newest), or the newest voltage is higher than
                        // the one before. Example: 11.92 V ten intervals back and 11.90 V now
                        // differ by 0.02, so the switch happens.
                        if (super.Samples.Count > 11)
                        {
                            if (Math.Abs(super.Samples[super.Samples.Count - 1].Voltage - super.Samples[super.Samples.Count - 11].Voltage) <= 0.05 || super.Samples[super.Samples.Count - 1].Voltage > super.Samples[super.Samples.Count - 2].Voltage)
                            {
                                isInSecondPhase = true;
                                changeTime = true;
                            }
                        }
                        else if ((super.Samples.Count > 2) && super.Samples[super.Samples.Count - 1].Voltage > super.Samples[super.Samples.Count - 2].Voltage)
                        {
                            isInSecondPhase = true;
                            changeTime = true;
                        }
                    }
                }
                // Reached in single-tier mode and during the first phase. The call that sets
                // isInSecondPhase still returns Current; the second-phase current applies from the
                // next call.
                return Current;
            }
            /// <summary>
            /// Resistance as voltage change over current change: |firstPhaseVoltage -
            /// SecondPhaseVoltage| / |secondPhaseCurrent - Current|. The argument is not read; the
            /// SecondPhaseVoltage property is, and handleResistanceStats sets it to that same value
            /// just before the call. Example: 12.40 V and 12.10 V with 2 A and 6 A give 0.30 / 4 =
            /// 0.075 ohm. Equal currents make the divisor 0, which gives infinity or NaN.
            /// </summary>
            public double internalResistanceCalculation(double secondPhaseVoltage)
            {

                // In single-tier mode the stored second-phase current is overwritten with 0, so
                // the divisor becomes |Current|.
                if (!isTwoTier)
                {
                    secondPhaseCurrent = 0;
                }
                return Math.Abs(firstPhaseVoltage - SecondPhaseVoltage) / Math.Abs(secondPhaseCurrent - Current);
            }

            /// <summary>
            /// Resistance text for the statistics display, or NA before the second phase and in
            /// single-tier mode. While the newest sample's time is within MinTime, the value is
            /// recomputed from that sample. After that, the last computed finalResistance is
            /// repeated unchanged, so it stays at the window's final value.
            /// </summary>
            public string handleResistanceStats(TestInfo super)
            {
                if (isInSecondPhase && isTwoTier)
                {
                    // Reads the newest sample, so super.Samples must contain at least one sample
                    // by the time the second phase is flagged.
                    if (super.Samples[super.Samples.Count - 1].Time <= MinTime)
                    {
                        // Recorded first because internalResistanceCalculation reads the property
                        // rather than its argument.
                        SecondPhaseVoltage = super.Samples[super.Samples.Count - 1].Voltage;
                        SecondPhaseTime = super.Samples[super.Samples.Count - 1].Time;
                        finalResistance = internalResistanceCalculation(SecondPhaseVoltage);
                    }
                    return string.Format("{0:0.000}", finalResistance);
                }
                else
                    return "NA";
            }

            /// <summary>
            /// Same window rule as handleResistanceStats, but reports the voltage drop from the
            /// first-phase reference voltage to the newest sample, to three decimals.
            /// </summary>
            public string handleVoltageStats(TestInfo super)
            {
                if (isInSecondPhase && isTwoTier)
                {
                    if (super.Samples[super.Samples.Count - 1].Time <= MinTime)
                    {
                        // Absolute value, so the reported drop is positive whichever direction the
                        // voltage moved.
                        finalVoltage = Math.Abs(firstPhaseVoltage - super.Samples[super.Samples.Count - 1].Voltage);
                    }
                    return string.Format("{0:0.000}", finalVoltage);
                }
                else
                    return "NA";
            }

            /// <summary>
            /// DeltaCurrent is fixed at construction or load, so this result only changes when the
            /// phase flag changes it from NA to the number.
            /// </summary>
            public string handleCurrent()
            {
                if (isInSecondPhase && isTwoTier)
                {
                    return string.Format("{0:0.000}", DeltaCurrent);
                }
                else
                    return "NA";
            }

            public override bool isInternalResistanceValid()
            {
                return true;
            }
        }

        /// <summary>
        /// Settings for monitoring a battery while it charges: a maximum time, plus optional
        /// maximum-voltage, charge-duration and cut-off-current limits, each with its own enabled
        /// flag. TestInfo.CurrentIsFromCBA is false for this type, so AddAmplifier and
        /// RemoveAmplifier leave its currents unscaled.
        /// </summary>
        public class ChargeMonitorTestTypeData : TestInfo.TestTypeData
        {
            private const string StrMaxTime = "MaxTime";
            private const string StrGraph = "Graph";
            private const string StrGraphTemp = "GraphTemp";
            private const string StrAllowCharge = "AllowCharge";
            private const string StrMaxVoltage = "MaxVoltage";
            private const string StrMaxVoltageEnabled = "MaxVoltageEnabled";
            private const string StrMaxChargeDurEanbled = "MaxChargeDurEnabled";
            private const string StrMaxChargeDurUnit = "MaxChargeDurUnit";
            private const string StrMaxChargeDur = "MaxChargeDur";
            private const string StrCutoffCurrentEnabled = "CutoffCurrentEnabled";
            private const string StrCutoffCurrent = "CutoffCurrent";

            /// <summary>
            /// Sets only MaxTime and a Minutes graph. The flags stay false, the numbers 0, and
            /// MaxChargeDurUnit null.
            /// </summary>
            public ChargeMonitorTestTypeData()
                : base(TestType.ChargeMonitor)
            {
                MaxTime = 0;
                GraphType = IXMENEX.GraphType.Minutes;
            }

            public ChargeMonitorTestTypeData(double maxTime, GraphType graphType, bool graphTemp, bool allowCharge, double maxVoltage, bool maxVoltageEnabled, bool maxChargeDurEnabled, string maxChargeDurUnit, double maxChargeDur, bool cutoffCurrentEnabled, double cutoffCurrent)
                : base(TestType.ChargeMonitor)
            {
                MaxTime = maxTime;
                GraphType = graphType;
                GraphTemp = graphTemp;
                AllowCharge = allowCharge;
                MaxVoltage = maxVoltage;
                MaxVoltageEnabled = maxVoltageEnabled;
                MaxChargeDurEnabled = maxChargeDurEnabled;
                MaxChargeDurUnit = maxChargeDurUnit;
                MaxChargeDur = maxChargeDur;
                CutoffCurrentEnabled = cutoffCurrentEnabled;
                CutoffCurrent = cutoffCurrent;
            }

            /// <summary>
            /// Reads any subset of the elements. Absent ones keep zero, false or null defaults.
            /// Unknown names are skipped.
            /// </summary>
            public ChargeMonitorTestTypeData(IEnumerable fromNode)
                : base(TestType.ChargeMonitor)
            {
                foreach (XmlNode node in fromNode)
                {
                    if (node.Name.Equals(StrMaxTime, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxTime = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrGraph, StringComparison.OrdinalIgnoreCase))
                    {
                        GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }
                    else if (node.Name.Equals(StrGraphTemp, StringComparison.OrdinalIgnoreCase))
                    {
                        GraphTemp = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrAllowCharge, StringComparison.OrdinalIgnoreCase))
                    {
                        AllowCharge = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrMaxVoltage, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxVoltage = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrMaxVoltageEnabled, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxVoltageEnabled = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrMaxChargeDurEanbled, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxChargeDurEnabled = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrMaxChargeDurUnit, StringComparison.OrdinalIgnoreCase))
                    {
                        // Kept as raw text. GetPassLine compares it against the fixed strings
                        // "AmpHrs" and "Minutes".
                        MaxChargeDurUnit = node.InnerText;
                    }
                    else if (node.Name.Equals(StrMaxChargeDur, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxChargeDur = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrCutoffCurrentEnabled, StringComparison.OrdinalIgnoreCase))
                    {
                        CutoffCurrentEnabled = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrCutoffCurrent, StringComparison.OrdinalIgnoreCase))
                    {
                        CutoffCurrent = XmlConvert.ToDouble(node.InnerText);
                    }
                }
            }

            protected override void OnToXml(XmlNode toNode)
            {
                XmlNode subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxTime, null);
                subNode.InnerText = XmlConvert.ToString(MaxTime);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraph, null);
                subNode.InnerText = Enum.GetName(typeof(GraphType), GraphType);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraphTemp, null);
                subNode.InnerText = XmlConvert.ToString(GraphTemp);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrAllowCharge, null);
                subNode.InnerText = XmlConvert.ToString(AllowCharge);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxVoltage, null);
                subNode.InnerText = XmlConvert.ToString(MaxVoltage);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxVoltageEnabled, null);
                subNode.InnerText = XmlConvert.ToString(MaxVoltageEnabled);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxChargeDurEanbled, null);
                subNode.InnerText = XmlConvert.ToString(MaxChargeDurEnabled);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxChargeDurUnit, null);
                subNode.InnerText = MaxChargeDurUnit;
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxChargeDur, null);
                subNode.InnerText = XmlConvert.ToString(MaxChargeDur);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrCutoffCurrentEnabled, null);
                subNode.InnerText = XmlConvert.ToString(CutoffCurrentEnabled);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrCutoffCurrent, null);
                subNode.InnerText = XmlConvert.ToString(CutoffCurrent);
                toNode.AppendChild(subNode);

                base.OnToXml(toNode);
            }

            /// <summary>
            /// Returns 0 unless the charge-duration limit is on. An AmpHrs unit also gives 0.
            /// Otherwise the axis decides: Minutes returns MaxChargeDur, Seconds returns
            /// MaxChargeDur * 60, WattHrs returns 0, and an AmpHrs axis keeps the unit switch's
            /// value, which is MaxChargeDur / 60 for a Minutes unit and 0 for any other. Example:
            /// MaxChargeDur 90 with a Minutes unit gives 90 on a Minutes graph, 5400 on a Seconds
            /// graph and 1.5 on an AmpHrs graph.
            /// </summary>
            public double GetPassLine(TestInfo testInfo, GraphType graphType)
            {
                if (!MaxChargeDurEnabled)
                    return 0;

                double passLine = 0;

                switch (MaxChargeDurUnit)
                {
                    case "AmpHrs":
                        return 0;
                    case "Minutes":
                        passLine = MaxChargeDur / 60;
                        break;
                }

                switch (graphType)
                {
                    case GraphType.WattHrs:
                        return 0;
                    case GraphType.Minutes:
                        passLine = MaxChargeDur;
                        break;
                    case GraphType.Seconds:
                        passLine = MaxChargeDur * 60;
                        break;
                    case GraphType.AmpHrs:
                        break;
                }

                return passLine;
            }

            public double MaxTime { get; set; }
            public GraphType GraphType { get; set; }
            public bool GraphTemp { get; set; }

            public bool AllowCharge { get; set; }

            public double MaxVoltage { get; set; }
            public bool MaxVoltageEnabled { get; set; }
            public bool MaxChargeDurEnabled { get; set; }
            public string MaxChargeDurUnit { get; set; }
            public double MaxChargeDur { get; set; }
            public bool CutoffCurrentEnabled { get; set; }
            public double CutoffCurrent { get; set; }

            public override GraphType GetTheGraphType()
            {
                return GraphType;
            }
        }

        /// <summary>
        /// Settings and run-time tracking for a load that is on for PeriodOn seconds, then off for
        /// PeriodOff seconds. ResetDutyCycle starts a run in the On state. UpdateDutyCycle is then
        /// polled to step a small state machine that reports each transition for exactly one call,
        /// and counts half-cycles for the tooltip. UpdateDutyCycle_ManySetpoints works separately,
        /// from an explicit start time, and returns a block of upcoming setpoints.
        /// </summary>
        public class DutyCycleTestTypeData : TestInfo.TestTypeData
        {
            private const string StrLoad = "Load";
            private const string StrLoadType = "LoadType";
            private const string StrperiodOn = "PeriodOn";
            private const string StrperiodOff = "PeriodOff";
            private const string StrMaxCyclesEnabled = "MaxCyclesEnabled";
            private const string StrMaxCycles = "MaxCycles";
            private const string StrGraph = "Graph";

            /// <summary>
            /// Off and On are steady states. SwitchOff and SwitchOn are returned by exactly one
            /// UpdateDutyCycle call when a period ends; the following call settles into Off or On.
            /// </summary>
            public enum DutyCycleState
            {
                Off,
                SwitchOff,
                On,
                SwitchOn
            }

            /// <summary>
            /// Start of the current on or off period. UpdateDutyCycle advances it by exactly one
            /// period length instead of resetting it to now, so a late poll does not lengthen the
            /// following periods.
            /// </summary>
            public DateTime PeriodStartTime
            {
                get
                {
                    return _periodStartTime;
                }
                set
                {
                    _periodStartTime = value;
                }
            }
            private DateTime _periodStartTime;
            /// <summary>
            /// Until ResetDutyCycle runs, this holds Off (the first member, the enum default) and
            /// the period start is DateTime.MinValue. The first UpdateDutyCycle would then see a
            /// huge elapsed time and switch at once.
            /// </summary>
            private DutyCycleState _lastState;
            /// <summary>
            /// Counts every on-to-off and off-to-on change; two make one full cycle in the tooltip.
            /// Not written to XML. SetHalfCycles can overwrite it directly.
            /// </summary>
            private int _halfcycles;


            public DutyCycleTestTypeData()
                : base(TestType.DutyCycle)
            {
                // Defaults are all zero. With both periods 0, UpdateDutyCycle changes state on
                // every poll that is not itself a transition state.
                Load = 0;
                LoadType = ParamType.Current;
                PeriodOn = 0;
                PeriodOff = 0;
                MaxCyclesEnabled = false;
                MaxCycles = 0;
                GraphType = IXMENEX.GraphType.AmpHrs;
            }

            public DutyCycleTestTypeData(ParamType loadType, double load, double periodOn, double periodOff, bool maxCyclesEnabled, int maxCycles, GraphType graphType)
                : base(TestType.DutyCycle)
            {
                Load = load;
                LoadType = loadType;
                PeriodOn = periodOn;
                PeriodOff = periodOff;
                MaxCyclesEnabled = maxCyclesEnabled;
                MaxCycles = maxCycles;
                GraphType = graphType;
            }

            /// <summary>
            /// Reads any subset of the elements. Absent ones keep zero or false defaults, and
            /// unknown names are skipped.
            /// </summary>
            public DutyCycleTestTypeData(IEnumerable fromNode)
                : base(TestType.DutyCycle)
            {
                foreach (XmlNode node in fromNode)
                {
                    if (node.Name.Equals(StrLoad, StringComparison.OrdinalIgnoreCase))
                    {
                        Load = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrperiodOn, StringComparison.OrdinalIgnoreCase))
                    {
                        PeriodOn = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrperiodOff, StringComparison.OrdinalIgnoreCase))
                    {
                        PeriodOff = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrGraph, StringComparison.OrdinalIgnoreCase))
                    {
                        GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }
                    else if (node.Name.Equals(StrMaxCyclesEnabled, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxCyclesEnabled = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrMaxCycles, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxCycles = XmlConvert.ToInt32(node.InnerText);
                    }
                    else if (node.Name.Equals(StrLoadType, StringComparison.OrdinalIgnoreCase))
                    {
                        LoadType = (ParamType)Enum.Parse(typeof(ParamType), node.InnerText);
                    }
                }
            }

            /// <summary>
            /// These setters are private, so only the constructors ever assign these values.
            /// </summary>
            public ParamType LoadType { get; private set; }
            public double Load { get; private set; }
            public double PeriodOn { get; private set; }
            public double PeriodOff { get; private set; }
            public bool MaxCyclesEnabled { get; private set; }
            public int MaxCycles { get; private set; }
            public GraphType GraphType { get; set; }

            protected override void OnToXml(XmlNode toNode)
            {
                XmlNode subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrLoad, null);
                subNode.InnerText = XmlConvert.ToString(Load);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrperiodOn, null);
                subNode.InnerText = XmlConvert.ToString(PeriodOn);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrperiodOff, null);
                subNode.InnerText = XmlConvert.ToString(PeriodOff);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxCyclesEnabled, null);
                subNode.InnerText = XmlConvert.ToString(MaxCyclesEnabled);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxCycles, null);
                subNode.InnerText = XmlConvert.ToString(MaxCycles);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrLoadType, null);
                subNode.InnerText = Enum.GetName(typeof(ParamType), LoadType);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraph, null);
                subNode.InnerText = Enum.GetName(typeof(GraphType), GraphType);
                toNode.AppendChild(subNode);
                base.OnToXml(toNode);
            }

            /// <summary>
            /// Call this at the start of a run. It puts the machine in On, starts the on period at
            /// the current time and clears the half-cycle count.
            /// </summary>
            public void ResetDutyCycle()
            {
                _lastState = DutyCycleState.On;
                _periodStartTime = DateTime.Now;
                _halfcycles = 0;
            }

            /// <summary>
            /// Polled repeatedly. Elapsed time since the period start is cut to whole seconds and
            /// compared with the current state's period. When the period is reached, the start
            /// moves forward by exactly that period, the half-cycle count rises, and the transition
            /// state is returned. Example, PeriodOn 5 and PeriodOff 3 after a reset at t = 0: polls
            /// before t = 5 return On. The first poll at or after 5 returns SwitchOff and moves the
            /// start to 5. The next returns Off. The first poll at or after 8 returns SwitchOn.
            /// </summary>
            public DutyCycleState UpdateDutyCycle()
            {
                TimeSpan elapsed = DateTime.Now - _periodStartTime;

                // Truncating to whole seconds means a fractional period effectively rounds up.
                // With PeriodOff 2.5, the off period ends on the first poll at least 3 whole
                // seconds in.
                ulong secondsSinceChange = (ulong)elapsed.TotalSeconds;


                switch (_lastState)
                {
                    case DutyCycleState.Off:
                        if (secondsSinceChange >= PeriodOff)
                        {
                            // Moving the start by one period keeps the schedule fixed. If polling
                            // stalls past several periods, later polls catch up one transition at
                            // a time.
                            _periodStartTime = _periodStartTime.AddSeconds(PeriodOff);
                            DutyCycleState newState = _lastState = DutyCycleState.SwitchOn;
                            _halfcycles++;
                            return newState;
                        }
                        else
                        {
                            return _lastState;
                        }
                    case DutyCycleState.On:
                        if (secondsSinceChange >= PeriodOn)
                        {
                            _periodStartTime = _periodStartTime.AddSeconds(PeriodOn);
                            DutyCycleState newState = _lastState = DutyCycleState.SwitchOff;
                            _halfcycles++;
                            return newState;
                        }
                        else
                        {
                            return _lastState;
                        }
                    case DutyCycleState.SwitchOn:
                        return _lastState = DutyCycleState.On;
                    case DutyCycleState.SwitchOff:
                        return _lastState = DutyCycleState.Off;
                }
                // Reached only for a value outside the four declared members.
                return _lastState;
            }

            public int GetCurrentHalfCycles()
            {
                return _halfcycles;
            }

            /// <summary>
            /// Replaces the count only. The state and period start are left as they are.
            /// </summary>
            public void SetHalfCycles(int cycles)
            {
                _halfcycles = cycles;
            }

            /// <summary>
            /// Returns ten setpoints 100 ms apart, starting at the time elapsed since startTime.
            /// Each is current during the on part of a PeriodOn + PeriodOff period and 0 during the
            /// off part. Besides the two periods it reads no instance state, so it is independent
            /// of UpdateDutyCycle and the half-cycle count. PeriodOn + PeriodOff must be positive
            /// for the reduction loop to finish.
            /// </summary>
            public double[] UpdateDutyCycle_ManySetpoints(double current, DateTime startTime)
            {
                double[] periodicSetpoints = new double[10];
                double elapsedMillis;
                double periodMillis;

                TimeSpan elapsed = DateTime.Now - startTime;

                elapsedMillis = elapsed.TotalMilliseconds;
                periodMillis = (PeriodOff + PeriodOn) * 1000;

                for (int i = 0; i < 10; ++i)
                {
                    // Reduces the elapsed time into a single period by repeated subtraction.
                    // Example: PeriodOn 2 and PeriodOff 3 give a 5000 ms period, so 12300 ms
                    // reduces to 2300. That is past the 2000 ms on part, so the setpoint is 0. A
                    // point at exactly 2000 ms still gets the current, because the test is
                    // strictly greater.
                    while (elapsedMillis >= periodMillis)
                    {
                        elapsedMillis -= periodMillis;
                    }
                    if (elapsedMillis > PeriodOn * 1000)
                    {
                        periodicSetpoints[i] = 0;
                    }
                    else
                    {
                        periodicSetpoints[i] = current;
                    }
                    // Each step moves 100 ms ahead. The subtraction loop wraps the time again when
                    // a step crosses a period boundary.
                    elapsedMillis += 100;
                }
                return periodicSetpoints;
            }

            /// <summary>
            /// Shows full cycles as the half-cycle count divided by two, using integer division: 7
            /// half-cycles show as 3. The point index is not read.
            /// </summary>
            public override string specificTooltipInfo(int pointIndex)
            {
                if (_halfcycles == 0)
                {
                    return String.Empty;
                }
                return string.Format("Cycles (Total): {0}", _halfcycles / 2);
            }

            public override GraphType GetTheGraphType()
            {
                return GraphType;
            }
        }

        /// <summary>
        /// Settings for a constant-power discharge: the power level, the graph axis and an optional
        /// maximum-duration limit whose unit is stored as free text.
        /// TestInfo.GetConstantLoadCurrent estimates the current as Power divided by the nominal
        /// battery voltage.
        /// </summary>
        public class ConstantPowerTestTypeData : TestInfo.TestTypeData
        {
            private const string Strpower = "Power";
            private const string StrGraph = "Graph";
            private const string StrMaxDurEnabled = "MaxDurEnabled";
            private const string StrMaxDurUnit = "MaxDurUnit";
            private const string StrMaxDur = "MaxDur";

            public ConstantPowerTestTypeData()
                : base(TestType.ConstantPower)
            {
                Power = 0;
                GraphType = IXMENEX.GraphType.AmpHrs;
                MaxDurEnabled = false;
                // The empty unit matches neither case in GetPassLine, which then starts from 0.
                MaxDurUnit = "";
                MaxDur = 0;
            }

            public ConstantPowerTestTypeData(double power, GraphType graphType, bool maxDurEnabled, string maxDurUnit, double maxDur)
                : base(TestType.ConstantPower)
            {
                Power = power;
                GraphType = graphType;
                MaxDurEnabled = maxDurEnabled;
                MaxDurUnit = maxDurUnit;
                MaxDur = maxDur;
            }

            public ConstantPowerTestTypeData(IEnumerable fromNode)
                : base(TestType.ConstantPower)
            {
                foreach (XmlNode node in fromNode)
                {
                    if (node.Name.Equals(Strpower, StringComparison.OrdinalIgnoreCase))
                    {
                        Power = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrGraph, StringComparison.OrdinalIgnoreCase))
                    {
                        GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }
                    else if (node.Name.Equals(StrMaxDurEnabled, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxDurEnabled = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrMaxDurUnit, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxDurUnit = node.InnerText;
                    }
                    else if (node.Name.Equals(StrMaxDur, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxDur = XmlConvert.ToDouble(node.InnerText);
                    }
                }
            }

            protected override void OnToXml(XmlNode toNode)
            {
                XmlNode subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, Strpower, null);
                subNode.InnerText = XmlConvert.ToString(Power);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraph, null);
                subNode.InnerText = Enum.GetName(typeof(GraphType), GraphType);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxDurEnabled, null);
                subNode.InnerText = XmlConvert.ToString(MaxDurEnabled);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxDurUnit, null);
                subNode.InnerText = MaxDurUnit;
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxDur, null);
                subNode.InnerText = XmlConvert.ToString(MaxDur);
                toNode.AppendChild(subNode);

                base.OnToXml(toNode);
            }

            /// <summary>
            /// Converts the MaxDur limit to the graph's units. An AmpHrs unit is used as amp-hours.
            /// A Minutes unit becomes amp-hours using the estimated current Power / BatteryVoltage.
            /// Any other unit starts from 0. Example: 120 minutes at 60 W on a 12 V battery gives 2
            /// * 60 / 12 = 10 Ah. That is 120 on a Minutes axis, 7200 on a Seconds axis and 120 on
            /// a WattHrs axis. MaxDurEnabled is not consulted here.
            /// </summary>
            public double GetPassLine(TestInfo testInfo, GraphType graphType)
            {
                double passLine = 0;

                switch (MaxDurUnit)
                {
                    case "AmpHrs":
                        passLine = MaxDur;
                        break;
                    case "Minutes":
                        // Minutes to hours, multiplied by the estimated current.
                        passLine = MaxDur / 60 * Power / testInfo.BatteryVoltage;
                        break;
                }

                switch (graphType)
                {
                    case GraphType.WattHrs:
                        passLine *= testInfo.BatteryVoltage;
                        break;
                    case GraphType.Minutes:
                        // Amp-hours back to minutes at the same estimated current. The Seconds
                        // case multiplies by 3600 instead of 60 to get seconds.
                        passLine = passLine * 60 / Power * testInfo.BatteryVoltage;
                        break;
                    case GraphType.Seconds:
                        passLine = passLine * 3600 / Power * testInfo.BatteryVoltage;
                        break;
                    case GraphType.AmpHrs:
                        break;
                }

                return passLine;
            }

            public double Power { get; set; }
            public GraphType GraphType { get; set; }
            public bool MaxDurEnabled { get; set; }
            public string MaxDurUnit { get; set; }
            public double MaxDur { get; set; }

            public override GraphType GetTheGraphType()
            {
                return GraphType;
            }
        }

        /// <summary>
        /// Settings for a constant-resistance discharge. Both its pass line and
        /// TestInfo.GetConstantLoadCurrent estimate the current as BatteryVoltage / Resistance.
        /// </summary>
        public class ConstantResistanceTestTypeData : TestInfo.TestTypeData
        {
            private const string StrResistance = "Resistance";
            private const string StrGraph = "Graph";
            private const string StrMaxDurEnabled = "MaxDurEnabled";
            private const string StrMaxDurUnit = "MaxDurUnit";
            private const string StrMaxDur = "MaxDur";

            public ConstantResistanceTestTypeData()
                : base(TestType.ConstantResistance)
            {
                Resistance = 0;
                GraphType = IXMENEX.GraphType.AmpHrs;
                MaxDurEnabled = false;
                MaxDurUnit = "";
                MaxDur = 0;
            }

            public ConstantResistanceTestTypeData(double resistance, GraphType graphType, bool maxDurEnabled, string maxDurUnit, double maxDur)
                : base(TestType.ConstantResistance)
            {
                Resistance = resistance;
                GraphType = graphType;
                MaxDurEnabled = maxDurEnabled;
                MaxDurUnit = maxDurUnit;
                MaxDur = maxDur;
            }

            public ConstantResistanceTestTypeData(IEnumerable FromNode)
                : base(TestType.ConstantResistance)
            {
                foreach (XmlNode node in FromNode)
                {
                    if (node.Name.Equals(StrResistance, StringComparison.OrdinalIgnoreCase))
                    {
                        Resistance = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrGraph, StringComparison.OrdinalIgnoreCase))
                    {
                        GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }
                    else if (node.Name.Equals(StrMaxDurEnabled, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxDurEnabled = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrMaxDurUnit, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxDurUnit = node.InnerText;
                    }
                    else if (node.Name.Equals(StrMaxDur, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxDur = XmlConvert.ToDouble(node.InnerText);
                    }
                }
            }

            /// <summary>
            /// The setter is private, so only the constructors assign Resistance.
            /// </summary>
            public double Resistance { get; private set; }
            public GraphType GraphType { get; set; }
            public bool MaxDurEnabled { get; set; }
            public string MaxDurUnit { get; set; }
            public double MaxDur { get; set; }

            protected override void OnToXml(XmlNode toNode)
            {
                XmlNode xmlNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrResistance, null);
                xmlNode.InnerText = XmlConvert.ToString(Resistance);
                toNode.AppendChild(xmlNode);

                xmlNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraph, null);
                xmlNode.InnerText = Enum.GetName(typeof(GraphType), GraphType);
                toNode.AppendChild(xmlNode);

                xmlNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxDurEnabled, null);
                xmlNode.InnerText = XmlConvert.ToString(MaxDurEnabled);
                toNode.AppendChild(xmlNode);

                xmlNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxDurUnit, null);
                xmlNode.InnerText = MaxDurUnit;
                toNode.AppendChild(xmlNode);

                xmlNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxDur, null);
                xmlNode.InnerText = XmlConvert.ToString(MaxDur);
                toNode.AppendChild(xmlNode);

                base.OnToXml(toNode);
            }

            /// <summary>
            /// Same approach as the constant-power version, with the current estimated as
            /// BatteryVoltage / Resistance. Example: 60 minutes at 12 V and 4 ohms gives 1 * 3 = 3
            /// Ah. A Minutes axis turns that back into 3 * 60 / 3 = 60, a Seconds axis into 3600,
            /// and WattHrs returns 3 * 12 = 36 immediately. A zero Resistance makes the estimated
            /// current infinite.
            /// </summary>
            public double GetPassLine(TestInfo testInfo, GraphType graphType)
            {
                double passLine = 0;

                switch (MaxDurUnit)
                {
                    case "AmpHrs":
                        passLine = MaxDur;
                        break;
                    case "Minutes":
                        passLine = MaxDur / 60 * (testInfo.BatteryVoltage / Resistance);
                        break;
                }

                switch (graphType)
                {
                    case GraphType.WattHrs:
                        return passLine * testInfo.BatteryVoltage;
                    case GraphType.Minutes:
                        passLine = passLine * 60 / (testInfo.BatteryVoltage / Resistance);
                        break;
                    case GraphType.Seconds:
                        passLine = passLine * 3600 / (testInfo.BatteryVoltage / Resistance);
                        break;
                    case GraphType.AmpHrs:
                        break;
                }

                return passLine;
            }


            public override GraphType GetTheGraphType()
            {
                return GraphType;
            }
        }

        /// <summary>
        /// A stepped load profile: a list of setpoints, each held for its own number of seconds,
        /// given in amps or watts. Init builds cumulative end times so CurrentForTime can find the
        /// active setpoint from the elapsed time, wrapping to the start after EndTime. getSetpoints
        /// samples that lookup ten times ahead. MinAmps, MaxAmps and EndTime are derived in Init
        /// and are not stored in the XML.
        /// </summary>
        public class MultipleDischargeTestTypeData : TestInfo.TestTypeData
        {
            public const string MULTIPLE_DISCHARGE_CURRENT_UNITS = "Amps";
            public const string MULTIPLE_DISCHARGE_POWER_UNITS = "Watts";

            public const double MIN_SETPOINT_SECONDS = 0.1; // hardware can update 10 times per second

            /// <summary>
            /// Size of the placeholder arrays the XML constructor allocates before the point count
            /// has been read.
            /// </summary>
            public const int DEFAULT_SETPOINT_COUNT = 5;

            /// <summary>
            /// Per-point elements are named by appending the point index to these prefixes. For
            /// example, point 3's amps are stored in an element named MultipleDischargeAmpsTestPt3.
            /// </summary>
            private const string StrUnits = "MultipleDischargeUnits";
            private const string StrstrNumPoints = "MultipleDischargeNumPoints";
            private const string StrTestSecs = "MultipleDischargeSecondsTestPt";
            private const string StrstrTestAmps = "MultipleDischargeAmpsTestPt";
            private const string StrstrLoop = "Loop";

            private const string StrGraphType = "GraphType";

            private int _numPoints;
            /// <summary>
            /// _ptsDuration holds cumulative end times in seconds. _ptsSeconds and _ptsAmps are the
            /// arrays passed to Init, kept by reference, so later changes through either reference
            /// are shared.
            /// </summary>
            private double[] _ptsDuration;
            private double[] _ptsSeconds;
            private double[] _ptsAmps;

            /// <summary>
            /// The point count given to Init. It is 0 for an empty profile.
            /// </summary>
            public int NumSetPoints { get { return _numPoints; } }
            public string units { get; set; }
            public GraphType GraphType { get; set; }

            /// <summary>
            /// An index at or beyond the point count returns 0 instead of throwing. Because ||
            /// short-circuits, the array is not touched in that case.
            /// </summary>
            public double GetAmpForSetpoint(int setpoint)
            {
                if (setpoint >= _numPoints || setpoint >= _ptsAmps.Length)
                    return 0;
                return _ptsAmps[setpoint];
            }

            /// <summary>
            /// Changes one setpoint in place. MinAmps and MaxAmps are not recomputed. Because the
            /// array is shared by reference, the array the profile was built from changes too.
            /// </summary>
            public bool SetAmpForSetpoint(int setpoint, double amp)
            {
                if (setpoint >= _numPoints || setpoint >= _ptsAmps.Length)
                    return false;
                _ptsAmps[setpoint] = amp;
                return true;
            }

            public double GetSecondsForSetpoint(int setpoint)
            {
                if (setpoint >= _numPoints || setpoint >= _ptsSeconds.Length)
                    return 0;
                return _ptsSeconds[setpoint];
            }

            /// <summary>
            /// Builds an empty profile with no arrays. CurrentForTime and getGraphAmpHours need a
            /// profile that has points, so they cannot be used on this one until it is replaced.
            /// </summary>
            public MultipleDischargeTestTypeData()
                : base(TestType.MultipleDischarge)
            {
                GraphType = IXMENEX.GraphType.Minutes;
                MaxAmps = 0;
                MinAmps = 0;
                EndTime = 0;
                _numPoints = 0;
                Loop = false;
            }

            /// <summary>
            /// Reads the point count to size the arrays, then fills the numbered point elements. A
            /// point index at or beyond the count is ignored. OnToXml writes the count before the
            /// points, and this loop relies on that order: a point element met before the count is
            /// skipped, because numPts is still 0. With no count element the profile stays empty
            /// and Init is not called.
            /// </summary>
            public MultipleDischargeTestTypeData(IEnumerable fromNode)
                : base(TestType.MultipleDischarge)
            {
                // Unlike the base constructor, this one advances the shared counter and takes the
                // new value.
                idcount++;
                uid = idcount;
                int numPts = 0;
                string units = MULTIPLE_DISCHARGE_CURRENT_UNITS;
                // The placeholders are never written while numPts is 0, because every index then
                // fails the bound check. They are replaced as soon as the count is read.
                double[] ptsAmps = new double[DEFAULT_SETPOINT_COUNT];
                double[] ptsSeconds = new double[DEFAULT_SETPOINT_COUNT];
                bool loop = false;

                foreach (XmlNode node in fromNode)
                {
                    if (node.Name.Equals(StrGraphType, StringComparison.OrdinalIgnoreCase))
                    {
                        GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }

                    // Independent ifs rather than else-if, so each test runs for every node. The
                    // two point prefixes do not contain each other, so a node matches at most one
                    // of them.
                    if (node.Name.Equals(StrstrNumPoints, StringComparison.OrdinalIgnoreCase))
                    {
                        // Parsed as unsigned and cast to int. Allocating new arrays here discards
                        // anything stored in the earlier arrays.
                        numPts = (int)(XmlConvert.ToUInt64(node.InnerText));
                        ptsAmps = new double[numPts];
                        ptsSeconds = new double[numPts];
                    }

                    if (node.Name.Equals(StrUnits, StringComparison.OrdinalIgnoreCase))
                    {
                        units = node.InnerText;
                    }

                    if (node.Name.Equals(StrstrLoop, StringComparison.OrdinalIgnoreCase))
                    {
                        loop = XmlConvert.ToBoolean(node.InnerText);
                    }

                    if (node.Name.Contains(StrstrTestAmps))
                    {
                        // The index is the text left after removing the prefix's length from the
                        // start of the name. XmlConvert.ToInt64 throws if that text is not an
                        // integer.
                        string numberAsString = node.Name.Remove(0, StrstrTestAmps.Length);
                        int pointAmpsNumber = (int)(XmlConvert.ToInt64(numberAsString));
                        if (pointAmpsNumber < numPts)
                        {
                            ptsAmps[pointAmpsNumber] = XmlConvert.ToDouble(node.InnerText);
                        }
                    }

                    if (node.Name.Contains(StrTestSecs))
                    {
                        string numberAsString = node.Name.Remove(0, StrTestSecs.Length);
                        int pointSecondsNumber = (int)(XmlConvert.ToInt64(numberAsString));
                        if (pointSecondsNumber < numPts)
                        {
                            ptsSeconds[pointSecondsNumber] = XmlConvert.ToDouble(node.InnerText);
                        }
                    }
                }
                // Init runs only for a positive count. Otherwise the units and loop flag read from
                // the file are not applied, though GraphType was already set in the loop.
                if (numPts > 0)
                {
                    Init(numPts, ptsSeconds, ptsAmps, loop, units, GraphType);
                }
            }

            public MultipleDischargeTestTypeData(int numPts, double[] ptsSeconds, double[] ptsAmps, bool loop, string units = MULTIPLE_DISCHARGE_CURRENT_UNITS)
                : base(TestType.MultipleDischarge)
            {
                Init(numPts, ptsSeconds, ptsAmps, loop, units, IXMENEX.GraphType.Minutes);
            }

            public MultipleDischargeTestTypeData(int numPts, double[] ptsSeconds, double[] ptsAmps, bool loop, GraphType graphType, string units = MULTIPLE_DISCHARGE_CURRENT_UNITS)
                : base(TestType.MultipleDischarge)
            {
                Init(numPts, ptsSeconds, ptsAmps, loop, units, graphType);
            }

            /// <summary>
            /// Stores the arrays and settings, then derives MinAmps, MaxAmps, EndTime and the
            /// cumulative end times. Example: seconds {10, 20, 5} give end times {10, 30, 35} and
            /// EndTime 35, and amps {2, 5, 1} give MinAmps 1 and MaxAmps 5. Both arrays must hold
            /// at least numPts entries.
            /// </summary>
            private void Init(int numPts, double[] ptsSeconds, double[] ptsAmps, bool loop, string units, GraphType graphType)
            {
                this._numPoints = numPts;
                this._ptsSeconds = ptsSeconds;
                this._ptsAmps = ptsAmps;
                this.GraphType = graphType;

                EndTime = 0;
                // The values left in place when numPts is 0; _ptsDuration then stays null.
                MinAmps = 999;
                MaxAmps = 0;
                Loop = loop;
                this.units = units;
                _ptsDuration = null;

                if (numPts == 0)
                    return;

                _ptsDuration = new double[numPts];
                double runningTotalTime = EndTime = 0;
                // Both start at the first setpoint, so the loop can only widen the range.
                MinAmps = MaxAmps = _ptsAmps[0];

                for (int i = 0; i < numPts; i++)
                {
                    if (_ptsAmps[i] > MaxAmps)
                        MaxAmps = _ptsAmps[i];
                    if (_ptsAmps[i] < MinAmps)
                        MinAmps = _ptsAmps[i];
                    // Each end time is the previous end time plus this point's duration.
                    _ptsDuration[i] = _ptsSeconds[i] + runningTotalTime;
                    runningTotalTime = _ptsDuration[i];
                }
                EndTime = runningTotalTime;
            }

            /// <summary>
            /// Returns the setpoint active at currentTime seconds into the profile. In watt units
            /// the setpoint is divided by the measured voltage to give amps, with 0 when the
            /// voltage is not positive. Needs a profile with points and a positive converted
            /// EndTime, otherwise the reduction loop cannot finish.
            /// </summary>
            public double CurrentForTime(double currentTime, double voltage = 0)
            {
                // Both times go through the same conversion, so the wrap and the comparisons below
                // all use the same integer units.
                int millisTime = Utils.ToIntegerTenths(currentTime);
                int millisEndTime = Utils.ToIntegerTenths(EndTime);
                double output = 0;

                // Brings the time within one pass of the profile. A time of exactly EndTime wraps
                // to the start. Example with end times {10, 30, 35}: t = 47 becomes 12.
                while (millisTime >= millisEndTime)
                {
                    millisTime -= millisEndTime;
                }

                int i = 0;
                for (; i < _numPoints; i++)
                {
                    // Strictly greater, so at a point's exact end time the next point is already
                    // active. Continuing the example, 12 selects point 1 because its end time 30
                    // is the first one above 12.
                    if (Utils.ToIntegerTenths(_ptsDuration[i]) > millisTime)
                    {
                        if (units.Equals(MULTIPLE_DISCHARGE_POWER_UNITS, StringComparison.OrdinalIgnoreCase))
                        {
                            // Example: a 60 W setpoint at 12 V gives 5 A.
                            output = (voltage > 0 ? _ptsAmps[i] / voltage : 0);
                        }
                        else
                        {
                            output = _ptsAmps[i];
                        }
                        return output;
                    }
                }
                if (units.Equals(MULTIPLE_DISCHARGE_POWER_UNITS, StringComparison.OrdinalIgnoreCase))
                {
                    output = (voltage > 0 ? _ptsAmps[i] / voltage : 0);
                }
                else
                {
                    output = _ptsAmps[i];
                }
                return output;
            }

            /// <summary>
            /// Ten lookahead values spaced MIN_SETPOINT_SECONDS apart, all taken at the same
            /// voltage. A block therefore covers one second and can straddle a step change or the
            /// wrap to the start.
            /// </summary>
            public double[] getSetpoints(double currentTime, double voltage)
            {
                double[] setpoints = new double[10];

                for (int i = 0; i < 10; i++)
                {
                    setpoints[i] = CurrentForTime(currentTime, voltage);
                    currentTime += MIN_SETPOINT_SECONDS;
                }
                return setpoints;
            }

            public double MinAmps { get; private set; }
            public double MaxAmps { get; private set; }
            public double EndTime { get; private set; }
            public bool Loop { get; private set; }

            /// <summary>
            /// Returns the stored seconds array itself, not a copy.
            /// </summary>
            public double[] getPointTimes()
            {
                return _ptsSeconds;
            }

            /// <summary>
            /// Writes the count, units, loop flag and graph type before the numbered point
            /// elements. This is the order the XML constructor needs.
            /// </summary>
            protected override void OnToXml(XmlNode toNode)
            {
                XmlNode numNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrstrNumPoints, null);
                numNode.InnerText = XmlConvert.ToString(_numPoints);
                toNode.AppendChild(numNode);

                numNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrUnits, null);
                numNode.InnerText = units;
                toNode.AppendChild(numNode);

                numNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrstrLoop, null);
                numNode.InnerText = XmlConvert.ToString(Loop);
                toNode.AppendChild(numNode);

                numNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraphType, null);
                numNode.InnerText = Enum.GetName(typeof(GraphType), GraphType);
                toNode.AppendChild(numNode);

                for (int i = 0; i < _numPoints; i++)
                {
                    // The loop index is appended to the prefix. The XML constructor strips the
                    // prefix to recover the index.
                    numNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrstrTestAmps + i, null);
                    numNode.InnerText = XmlConvert.ToString(_ptsAmps[i]);
                    toNode.AppendChild(numNode);

                    numNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrTestSecs + i, null);
                    numNode.InnerText = XmlConvert.ToString(_ptsSeconds[i]);
                    toNode.AppendChild(numNode);

                }
                base.OnToXml(toNode);
            }

            public override GraphType GetTheGraphType()
            {
                return GraphType;
            }

            /// <summary>
            /// Area under the setpoint profile: the sum of seconds times setpoint over all points,
            /// divided by 3600. Example: 10 s at 2 A, 20 s at 5 A and 5 s at 1 A give (20 + 100 +
            /// 5) / 3600 ≈ 0.0347 Ah. In watt units the result is in watt-hours. Needs
            /// _ptsDuration, which exists only after Init has run with points.
            /// </summary>
            public double getGraphAmpHours()
            {
                double total = 0;
                for (int i = 0; i < _ptsDuration.Length; i++)
                {
                    total += _ptsSeconds[i] * _ptsAmps[i];
                }
                return total / 3600;
            }
        }

        /// <summary>
        /// Settings and cycle state for a test that alternates charge and discharge phases.
        /// _currentCycles counts the phases still to run, and CurrentPhase says which phase is
        /// active. NextCycleAndPhase advances both and restarts the phase timer. Both are saved, so
        /// a reloaded test keeps them. Optional limits cap charge amount, minimum charge current
        /// and discharge time, each with its own enabled flag.
        /// </summary>
        public class ChargeDischargeTestTypeData : TestInfo.TestTypeData
        {
            /// <summary>
            /// Possible values of MaxChargeUnits. The full constructor defaults to the amp-hours
            /// one.
            /// </summary>
            public const string MAX_CHARGE_TIME_UNITS = "Minutes";
            public const string MAX_CHARGE_TIME_UNITS_SECONDS = "Seconds";
            public const string MAX_CHARGE_CAPACITY_UNITS = "AmpHrs";

            private const string Strcurrent = "Current";
            private const string StrGraph = "Graph";
            private const string StrFirst = "First";
            private const string Strcycles = "Cycles";
            private const string StrMaxVoltage = "MaxVoltage";
            private const string StrGraphCurrent = "GraphCurrent";
            private const string StrGraphVoltage = "GraphVoltage";
            private const string StrGraphTemp = "GraphTemp";
            private const string StrChargeBack = "ChargeBack";
            private const string StrChargeBackFull = "ChargeBackFull";
            private const string StrRecovery = "Recovery";
            private const string StrRecoveryAfterDischarge = "RecoveryAfterDischarge";
            private const string StrRecoveryAfterCharge = "RecoveryAfterCharge";
            private const string StrIgnoreTime = "IgnoreTime";
            private const string StrMaxCharge = "MaxCharge";
            private const string StrMinChargeAmps = "MinChargeAmps";
            private const string StrMaxDischargeTime = "MaxDischargeTime";
            private const string StrMaxChargeEnabled = "MaxChargeEnabled";
            private const string StrMaxChargeUnitsInAmpHrs = "MaxChargeUnitsInAmpHrs";
            private const string StrMinChargeAmpsEnabled = "MinChargeAmpsEnabled";
            private const string StrMaxDischargeTimeEnabled = "MaxDischargeTimeEnabled";
            private const string StrClosedDuringCharge = "ClosedDuringCharge";
            private const string StrcurrentPhase = "CurrentPhase";
            private const string StrcurrentCycle = "CurrentCycle";

            /// <summary>
            /// Remaining phase count. CurrentCycles exposes it minus one, and
            /// GetCurrentFullCycleAscending turns it into a rising cycle number.
            /// </summary>
            private int _currentCycles;

            /// <summary>
            /// Starts with the charge phase and one cycle. MaxChargeUnits stays null and
            /// MaxDischargeTime stays 0.
            /// </summary>
            public ChargeDischargeTestTypeData()
                : base(TestType.ChargeDischarge)
            {
                Current = 0;
                GraphType = IXMENEX.GraphType.AmpHrs;
                First = Phase.Charge;
                RecoveryAfterDischarge = 0;
                RecoveryAfterCharge = 0;
                Cycles = 1;
                MaxVoltage = 0;
                MaxCharge = 0;
                IgnoreTime = 0;
                CurrentPhase = First;
                // The remaining count is set to Cycles as is. Both charge-back flags are false
                // here, so no extra phase is added.
                _currentCycles = Cycles;
                GraphCurrent = false;
                GraphTemp = false;
                GraphVoltage = true;
                ChargeBack = false;
                ChargeBackFull = false;
                MaxChargeEnabled = false;
                MaxCharge = 0;
                MinChargeAmpsEnabled = false;
                MinChargeAmps = 0;
                testBeingGraphed = false;
            }

            public ChargeDischargeTestTypeData(double current, GraphType graphType, Phase first, int recoveryAfterDischarge, int recoveryAfterCharge, int cycles
                , double maxVoltage, bool graphCurrent, bool graphVoltage, bool graphTemp, bool chargeBack, bool chargeBackFull, int ignoreTime
                , bool maxChargeEnabled = false, string maxChargeUnits = MAX_CHARGE_CAPACITY_UNITS, double maxCharge = 0, bool minChargeEnabled = false, double minCharge = 0
                , bool maxDischargeTimeEnabled = false, double maxDischargeTime = 0)
                : base(TestType.ChargeDischarge)
            {
                Current = current;
                GraphType = graphType;
                First = first;
                RecoveryAfterDischarge = recoveryAfterDischarge;
                RecoveryAfterCharge = recoveryAfterCharge;
                Cycles = cycles;
                MaxVoltage = maxVoltage;
                GraphCurrent = graphCurrent;
                GraphVoltage = graphVoltage;
                GraphTemp = graphTemp;
                ChargeBack = chargeBack;
                ChargeBackFull = chargeBackFull;
                IgnoreTime = ignoreTime;
                CurrentPhase = First;
                // One extra phase is queued when either charge-back option is on. Example: Cycles
                // 4 with ChargeBack gives 5.
                _currentCycles = Cycles + ((ChargeBack || ChargeBackFull) ? 1 : 0);


                MaxChargeEnabled = maxChargeEnabled;
                MaxCharge = maxCharge;
                MaxChargeUnits = maxChargeUnits;
                MaxDischargeTimeEnabled = maxDischargeTimeEnabled;
                MaxDischargeTime = maxDischargeTime;
                MinChargeAmpsEnabled = minChargeEnabled;
                MinChargeAmps = minCharge;

                testBeingGraphed = false;
            }

            /// <summary>
            /// Reads any subset of the elements. A FormatException from malformed text is logged
            /// and ends the loop: values read so far are kept, and the rest keep their defaults.
            /// Other exceptions, such as an unknown name passed to Enum.Parse, are not caught.
            /// CurrentPhase and the remaining count come from their own saved elements, not from
            /// First and Cycles, and default to Discharge and 0 when absent.
            /// </summary>
            public ChargeDischargeTestTypeData(IEnumerable fromNode)
                : base(TestType.ChargeDischarge)
            {
                try
                {
                    testBeingGraphed = false;
                    foreach (XmlNode node in fromNode)
                    {
                        if (node.Name.Equals(StrGraph, StringComparison.OrdinalIgnoreCase))
                        {
                            GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                        }
                        else if (node.Name.Equals(Strcurrent, StringComparison.OrdinalIgnoreCase))
                        {
                            Current = XmlConvert.ToDouble(node.InnerText);
                        }
                        else if (node.Name.Equals(StrFirst, StringComparison.OrdinalIgnoreCase))
                        {
                            // First is stored as the enum's integer value, while CurrentPhase is
                            // stored by member name.
                            First = (Phase)XmlConvert.ToInt32(node.InnerText);
                        }
                        else if (node.Name.Equals(StrRecovery, StringComparison.OrdinalIgnoreCase))
                        {
                            // A single Recovery element sets both recovery durations. OnToXml
                            // writes only the two separate elements.
                            RecoveryAfterDischarge = RecoveryAfterCharge = XmlConvert.ToInt32(node.InnerText);
                        }
                        else if (node.Name.Equals(StrRecoveryAfterDischarge, StringComparison.OrdinalIgnoreCase))
                        {
                            RecoveryAfterDischarge = XmlConvert.ToInt32(node.InnerText);
                        }
                        else if (node.Name.Equals(StrRecoveryAfterCharge, StringComparison.OrdinalIgnoreCase))
                        {
                            RecoveryAfterCharge = XmlConvert.ToInt32(node.InnerText);
                        }
                        else if (node.Name.Equals(Strcycles, StringComparison.OrdinalIgnoreCase))
                        {
                            Cycles = XmlConvert.ToInt32(node.InnerText);
                        }
                        else if (node.Name.Equals(StrMaxVoltage, StringComparison.OrdinalIgnoreCase))
                        {
                            MaxVoltage = XmlConvert.ToDouble(node.InnerText);
                        }
                        else if (node.Name.Equals(StrGraphCurrent, StringComparison.OrdinalIgnoreCase))
                        {
                            GraphCurrent = XmlConvert.ToBoolean(node.InnerText);
                        }
                        else if (node.Name.Equals(StrGraphVoltage, StringComparison.OrdinalIgnoreCase))
                        {
                            GraphVoltage = XmlConvert.ToBoolean(node.InnerText);
                        }
                        else if (node.Name.Equals(StrGraphTemp, StringComparison.OrdinalIgnoreCase))
                        {
                            GraphTemp = XmlConvert.ToBoolean(node.InnerText);
                        }
                        else if (node.Name.Equals(StrChargeBack, StringComparison.OrdinalIgnoreCase))
                        {
                            ChargeBack = XmlConvert.ToBoolean(node.InnerText);
                        }
                        else if (node.Name.Equals(StrChargeBackFull, StringComparison.OrdinalIgnoreCase))
                        {
                            ChargeBackFull = XmlConvert.ToBoolean(node.InnerText);
                        }
                        else if (node.Name.Equals(StrIgnoreTime, StringComparison.OrdinalIgnoreCase))
                        {
                            IgnoreTime = XmlConvert.ToInt32(node.InnerText);
                        }
                        else if (node.Name.Equals(StrMaxChargeEnabled, StringComparison.OrdinalIgnoreCase))
                        {
                            MaxChargeEnabled = XmlConvert.ToBoolean(node.InnerText);
                        }
                        else if (node.Name.Equals(StrMaxCharge, StringComparison.OrdinalIgnoreCase))
                        {
                            MaxCharge = XmlConvert.ToDouble(node.InnerText);
                        }
                        else if (node.Name.Equals(StrMinChargeAmpsEnabled, StringComparison.OrdinalIgnoreCase))
                        {
                            MinChargeAmpsEnabled = XmlConvert.ToBoolean(node.InnerText);
                        }
                        else if (node.Name.Equals(StrMinChargeAmps, StringComparison.OrdinalIgnoreCase))
                        {
                            MinChargeAmps = XmlConvert.ToDouble(node.InnerText);
                        }
                        else if (node.Name.Equals(StrMaxDischargeTimeEnabled, StringComparison.OrdinalIgnoreCase))
                        {
                            MaxDischargeTimeEnabled = XmlConvert.ToBoolean(node.InnerText);
                        }
                        else if (node.Name.Equals(StrMaxDischargeTime, StringComparison.OrdinalIgnoreCase))
                        {
                            MaxDischargeTime = XmlConvert.ToDouble(node.InnerText);
                        }
                        else if (node.Name.Equals(StrMaxChargeUnitsInAmpHrs, StringComparison.OrdinalIgnoreCase))
                        {
                            MaxChargeUnits = node.InnerText;
                        }
                        else if (node.Name.Equals(StrcurrentPhase, StringComparison.OrdinalIgnoreCase))
                        {
                            CurrentPhase = (Phase)Enum.Parse(typeof(Phase), node.InnerText);
                        }
                        else if (node.Name.Equals(StrcurrentCycle, StringComparison.OrdinalIgnoreCase))
                        {
                            // Parsed as a 16-bit integer. A value outside that range throws
                            // OverflowException, which the FormatException handler does not catch.
                            _currentCycles = XmlConvert.ToInt16(node.InnerText);
                        }
                    }
                }
                catch (FormatException e)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.ERROR, "Exception: " + e);
                }
            }

            public double Current { get; set; }
            public bool GraphCurrent { get; set; }
            public bool GraphTemp { get; set; }
            public GraphType GraphType { get; set; }
            public Phase First { get; set; }

            public bool GraphVoltage { get; set; }
            public bool ChargeBack { get; set; }
            public bool ChargeBackFull { get; set; }
            public int IgnoreTime { get; set; }

            public int RecoveryAfterDischarge { get; set; }
            public int RecoveryAfterCharge { get; set; }
            public double MaxDischargeTime { get; set; }

            public double MaxCharge { get; set; }
            public double MinChargeAmps { get; set; }

            public bool MaxChargeEnabled { get; set; }
            public string MaxChargeUnits { get; set; }
            public bool MinChargeAmpsEnabled { get; set; }
            public bool MaxDischargeTimeEnabled { get; set; }

            /// <summary>
            /// Private setters, so only the constructors assign MaxVoltage and Cycles.
            /// </summary>
            public double MaxVoltage { get; private set; }
            public int Cycles { get; private set; }
            public Phase CurrentPhase { get; set; }

            public bool testBeingGraphed { get; private set; }

            /// <summary>
            /// Discharge is the first member, so it is the default for a Phase that is never
            /// assigned. First is saved as this integer value.
            /// </summary>
            public enum Phase { Discharge, Charge };

            /// <summary>
            /// Phases remaining after the current one. Example: with 4 queued, this returns 3.
            /// </summary>
            public int CurrentCycles { get { return _currentCycles - 1; } }

            /// <summary>
            /// DateTime.MinValue until NextCycleAndPhase or the first read of
            /// CurrentPhaseElapsedTime sets it. It is not saved.
            /// </summary>
            private DateTime currentPhaseStartTime;

            /// <summary>
            /// Call this at each phase change. It uses up one queued phase, flips CurrentPhase and
            /// restarts the phase timer.
            /// </summary>
            public void NextCycleAndPhase()
            {
                _currentCycles--;
                // Alternates between the two phases whichever one was first.
                CurrentPhase = (CurrentPhase == Phase.Charge ? Phase.Discharge : Phase.Charge);
                currentPhaseStartTime = DateTime.Now;
            }

            /// <summary>
            /// Milliseconds since the current phase began. If no phase change has happened yet, the
            /// first read starts the timer at that moment and returns about 0.
            /// </summary>
            public double CurrentPhaseElapsedTime
            {
                get
                {
                    if (currentPhaseStartTime.Equals(DateTime.MinValue))
                    {
                        currentPhaseStartTime = DateTime.Now;
                    }
                    return DateTime.Now.Subtract(currentPhaseStartTime).TotalMilliseconds;
                }
            }

            /// <summary>
            /// The full-cycle number counting upward from the remaining phase count. Example with
            /// Cycles 4 and no charge-back: CurrentCycles 3 gives (4 - 3 + 1) / 2 = 1, 2 gives 1, 1
            /// gives 2 and 0 gives 2, so each pair of phases shares one number. With charge-back
            /// on, the total is raised by two before the same formula.
            /// </summary>
            public int GetCurrentFullCycleAscending()
            {
                int cycles = Cycles;
                int currentCycle = CurrentCycles;

                if (ChargeBack || ChargeBackFull)
                    cycles += 2;

                int output = (cycles - currentCycle + (currentCycle % 2)) / 2;

                Program.g_Logger.DebugWriteLine(ErrorLevel.DEBUG, String.Format(
                    "Cycles: {0} {1}  CurrentCycles: {2}  ChargeBack: {3} ChargeBackFull: {4} output: {5}",
                    Cycles, cycles,
                    CurrentCycles,
                    ChargeBack, ChargeBackFull, output));

                return output;
            }

            /// <summary>
            /// Writes the settings and the live phase state. First is written as an integer and
            /// CurrentPhase by name, matching how the XML constructor reads each.
            /// </summary>
            protected override void OnToXml(XmlNode toNode)
            {
                XmlNode subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraph, null);
                subNode.InnerText = Enum.GetName(typeof(GraphType), GraphType);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, Strcurrent, null);
                subNode.InnerText = XmlConvert.ToString(Current);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrFirst, null);
                subNode.InnerText = XmlConvert.ToString((Int32)First);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrRecoveryAfterDischarge, null);
                subNode.InnerText = XmlConvert.ToString(RecoveryAfterDischarge);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrRecoveryAfterCharge, null);
                subNode.InnerText = XmlConvert.ToString(RecoveryAfterCharge);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, Strcycles, null);
                subNode.InnerText = XmlConvert.ToString(Cycles);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxVoltage, null);
                subNode.InnerText = XmlConvert.ToString(MaxVoltage);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraphVoltage, null);
                subNode.InnerText = XmlConvert.ToString(GraphVoltage);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraphCurrent, null);
                subNode.InnerText = XmlConvert.ToString(GraphCurrent);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraphTemp, null);
                subNode.InnerText = XmlConvert.ToString(GraphTemp);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrChargeBack, null);
                subNode.InnerText = XmlConvert.ToString(ChargeBack);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrChargeBackFull, null);
                subNode.InnerText = XmlConvert.ToString(ChargeBackFull);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrIgnoreTime, null);
                subNode.InnerText = XmlConvert.ToString(IgnoreTime);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxChargeEnabled, null);
                subNode.InnerText = XmlConvert.ToString(MaxChargeEnabled);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxCharge, null);
                subNode.InnerText = XmlConvert.ToString(MaxCharge);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxChargeUnitsInAmpHrs, null);
                subNode.InnerText = MaxChargeUnits;
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMinChargeAmpsEnabled, null);
                subNode.InnerText = XmlConvert.ToString(MinChargeAmpsEnabled);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMinChargeAmps, null);
                subNode.InnerText = XmlConvert.ToString(MinChargeAmps);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxDischargeTimeEnabled, null);
                subNode.InnerText = XmlConvert.ToString(MaxDischargeTimeEnabled);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrMaxDischargeTime, null);
                subNode.InnerText = XmlConvert.ToString(MaxDischargeTime);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrcurrentPhase, null);
                subNode.InnerText = Enum.GetName(typeof(Phase), CurrentPhase);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrcurrentCycle, null);
                subNode.InnerText = XmlConvert.ToString(_currentCycles);
                toNode.AppendChild(subNode);

                base.OnToXml(toNode);
            }

            public override GraphType GetTheGraphType()
            {
                return GraphType;
            }
        }

        /// <summary>
        /// Settings for a power-profile test (cutoff current, initial current, current increment,
        /// hold time) and the statistics computed from its samples. It overrides every statistic
        /// getter of the base class; each scans all samples of the TestInfo passed in. sourceType
        /// selects which statistics are listed and which current figure GetCurrent reports.
        /// </summary>
        public class PowerProfileTestTypeData : TestInfo.TestTypeData
        {
            private const string StrcutoffCurrent = "CutoffCurrent";
            private const string StrInitialCurrent = "InitialCurrent";
            private const string StrcurrentIncrement = "CurrentIncrement";
            private const string StrholdTime = "HoldTime";
            private const string StrGraph = "Graph";
            private const string StrshowVoltageNotes = "ShowVoltageNotes";
            private const string StrsourceType = "SourceType";

            public PowerProfileTestTypeData()
                : base(TestType.PowerProfile)
            {
                GraphType = IXMENEX.GraphType.Volts;
                CurrentIncrement = 0;
                CutoffCurrent = 0;
                InitialCurrent = 0;
                // HoldTime defaults to 10 and voltage notes are on. sourceType stays 0, which
                // matches neither branch in GetCurrent, so that method returns ERROR for this
                // configuration.
                HoldTime = 10;
                ShowVoltageNotes = true;
            }

            public PowerProfileTestTypeData(double currentIncrement, double cutoffCurrent, double initialCurrent, double holdTime, GraphType graphType, bool showVoltageNotes, int sourcetype)
                : base(TestType.PowerProfile)
            {
                CurrentIncrement = currentIncrement;
                CutoffCurrent = cutoffCurrent;
                InitialCurrent = initialCurrent;
                HoldTime = holdTime;
                GraphType = graphType;
                ShowVoltageNotes = showVoltageNotes;
                sourceType = sourcetype;
            }

            public PowerProfileTestTypeData(IEnumerable fromNode)
                : base(TestType.PowerProfile)
            {
                foreach (XmlNode node in fromNode)
                {
                    if (node.Name.Equals(StrcutoffCurrent, StringComparison.OrdinalIgnoreCase))
                    {
                        CutoffCurrent = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrInitialCurrent, StringComparison.OrdinalIgnoreCase))
                    {
                        InitialCurrent = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrcurrentIncrement, StringComparison.OrdinalIgnoreCase))
                    {
                        CurrentIncrement = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrholdTime, StringComparison.OrdinalIgnoreCase))
                    {
                        HoldTime = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrGraph, StringComparison.OrdinalIgnoreCase))
                    {
                        GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }
                    else if (node.Name.Equals(StrshowVoltageNotes, StringComparison.OrdinalIgnoreCase))
                    {
                        ShowVoltageNotes = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrsourceType, StringComparison.OrdinalIgnoreCase))
                    {
                        sourceType = XmlConvert.ToInt32(node.InnerText);
                    }
                }
            }

            /// <summary>
            /// A plain int. GetStatistics and GetCurrent treat 1 and 2 specially; any other value
            /// gets neither extra.
            /// </summary>
            private int sourceType;

            protected override void OnToXml(XmlNode toNode)
            {
                // An XmlDocument has no owner document. For such a node the method writes nothing
                // and returns.
                if (toNode.OwnerDocument == null)
                    return;
                XmlNode subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrcutoffCurrent, null);
                subNode.InnerText = XmlConvert.ToString(CutoffCurrent);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrInitialCurrent, null);
                subNode.InnerText = XmlConvert.ToString(InitialCurrent);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrcurrentIncrement, null);
                subNode.InnerText = XmlConvert.ToString(CurrentIncrement);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrholdTime, null);
                subNode.InnerText = XmlConvert.ToString(HoldTime);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraph, null);
                subNode.InnerText = Enum.GetName(typeof(GraphType), GraphType);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrshowVoltageNotes, null);
                subNode.InnerText = XmlConvert.ToString(ShowVoltageNotes);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrsourceType, null);
                subNode.InnerText = XmlConvert.ToString(sourceType);
                toNode.AppendChild(subNode);

                base.OnToXml(toNode);
            }

            /// <summary>
            /// Private setters, so only the constructors assign this value and the others below
            /// declared the same way.
            /// </summary>
            public double CutoffCurrent { get; private set; }

            public double InitialCurrent { get; private set; }

            public double CurrentIncrement { get; private set; }

            public double HoldTime { get; private set; }

            public GraphType GraphType { get; set; }

            public bool ShowVoltageNotes { get; private set; }

            public override GraphType GetTheGraphType()
            {
                return GraphType;
            }

            /// <summary>
            /// Builds the names of the statistics to show. The sample time is always included. Then
            /// comes either the maximum-power pair (for a Watts graph) or Current2 (otherwise). A
            /// ConcurrentBag does not keep insertion order, so callers receive the names in no
            /// fixed order.
            /// </summary>
            public override ConcurrentBag<string> GetStatistics()
            {
                ConcurrentBag<string> output = new ConcurrentBag<string>();
                output.Add(StrsampleTime);
                if (GraphType == GraphType.Watts)
                {
                    output.Add("MaxPower");
                    output.Add("AmpsAtMaxPower");
                }
                else
                {
                    output.Add("Current2");
                }

                // sourceType 1 adds the maximum-power pair for non-Watts graphs. A Watts graph
                // already has the pair, so no duplicate is added.
                if (sourceType == 1 && GraphType != GraphType.Watts)
                {
                    output.Add("MaxPower");
                    output.Add("AmpsAtMaxPower");
                }
                if (sourceType == 2)
                {
                    output.Add(StrsampleCurrent);
                }

                return output;
            }

            /// <summary>
            /// Scans every sample once. It tracks the highest power (current times voltage), and
            /// the highest current among samples whose voltage lies strictly within 10 percent of
            /// BatteryVoltage. sourceType 2 reports that current, sourceType 1 the current at peak
            /// power, and any other value ERROR. Example: BatteryVoltage 12 accepts voltages
            /// between 10.8 and 13.2.
            /// </summary>
            public override string GetCurrent(TestInfo super)
            {
                double curr = 0;
                double power = 0;
                // Starts from the first sample, so Samples must not be empty. If no sample has
                // positive power, that first sample's current is what sourceType 1 reports.
                CBASample max = super.Samples[0];
                foreach (CBASample sample in super.Samples)
                {
                    if (sample.Current * sample.Voltage > power)
                    {
                        power = sample.Current * sample.Voltage;
                        max = sample;
                    }
                    // Only samples near the nominal voltage count toward the highest current,
                    // under the rule in the comment below.
                    if (sample.Current > curr &&
                        sample.Voltage < super.BatteryVoltage * 1.1 && sample.Voltage > super.BatteryVoltage * 0.9)
                    {
                        // Good: assume battery voltage is best estimate of current voltage (at least % at fail)
                        curr = sample.Current;
                    }

                }

                if (sourceType == 2)
                {
                    return curr.ToString("0.00");
                }

                if (sourceType == 1)
                {
                    return max.Current.ToString("0.00");
                }
                else
                {
                    return "ERROR";
                }
            }

            /// <summary>
            /// Returns the current range as low-high text with one decimal each. The high end is
            /// the largest current among samples within 10 percent of BatteryVoltage. Example:
            /// currents -1.24, 0.5 and 3.4, all inside the voltage window, give "-1.2-3.4".
            /// </summary>
            public override string GetCurrent2(TestInfo super)
            {
                double curr = 0;
                double negCurrentAbsVal = 0;
                foreach (CBASample sample in super.Samples)
                {
                    if (sample.Current > curr &&
                        sample.Voltage < super.BatteryVoltage * 1.1 && sample.Voltage > super.BatteryVoltage * 0.9)
                    {
                        // Good: assume battery voltage is best estimate of current voltage (at least % at fail)
                        curr = sample.Current;
                    }
                    // Tracks the lowest current seen, starting from 0. It stays 0 unless some
                    // sample current is negative.
                    if (sample.Current < negCurrentAbsVal)
                    {
                        negCurrentAbsVal = sample.Current;
                    }
                }
                return negCurrentAbsVal.ToString("0.0") + "-" + curr.ToString("0.0");
            }

            /// <summary>
            /// Peak of current times voltage over all samples, or 0 if no product is positive.
            /// GetMaxPower computes the same value.
            /// </summary>
            public override string GetPower(TestInfo super)
            {
                double power = 0;
                foreach (CBASample sample in super.Samples)
                {
                    if (sample.Current * sample.Voltage > power)
                    {
                        power = sample.Current * sample.Voltage;
                    }
                }

                return power.ToString("0.00");
            }

            public override string GetMaxPower(TestInfo super)
            {
                double power = 0;
                foreach (CBASample sample in super.Samples)
                {
                    if (sample.Current * sample.Voltage > power)
                    {
                        power = sample.Current * sample.Voltage;
                    }
                }

                return power.ToString("0.00");
            }

            /// <summary>
            /// Current of the first sample that reached peak power. Later samples with equal power
            /// do not replace it, because the test is strictly greater.
            /// </summary>
            public override string GetAmpsAtMaxPower(TestInfo super)
            {
                double power = 0;
                double curr = 0;
                foreach (CBASample sample in super.Samples)
                {
                    if (sample.Current * sample.Voltage > power)
                    {
                        power = sample.Current * sample.Voltage;
                        curr = sample.Current;
                    }
                }

                return curr.ToString("0.00");
            }
        }

        /// <summary>
        /// Settings for a short fixed-length test: test length, current, failure threshold, initial
        /// resistance and a pass/fail flag.
        /// </summary>
        public class QuickTestTypeData : TestTypeData
        {
            public QuickTestTypeData()
                : base(TestType.QuickTest)
            {
                // Defaults: length 60, 0.1 A, threshold 20, initial resistance 0, pass/fail off,
                // amp-hour graph.
                TestLength = 60;
                Current = 0.1;
                FailureThreshold = 20.0;
                InitialResistance = 0;
                PassFail = false;
                GraphType = IXMENEX.GraphType.AmpHrs;
            }

            public QuickTestTypeData(int testLength, double current, double failureThreshold,
                double initialResistance, bool passFail, GraphType graphType)
                : base(TestType.QuickTest)
            {
                TestLength = testLength;
                Current = current;
                FailureThreshold = failureThreshold;
                InitialResistance = initialResistance;
                PassFail = passFail;
                GraphType = graphType;
            }

            /// <summary>
            /// Reads any subset of the elements named by the constants below. Absent ones keep zero
            /// or false rather than the parameterless defaults; for example, Current stays 0
            /// instead of 0.1.
            /// </summary>
            public QuickTestTypeData(IEnumerable fromNode)
                : base(TestType.QuickTest)
            {
                foreach (XmlNode node in fromNode)
                {
                    if (node.Name.Equals(StrTestLength, StringComparison.OrdinalIgnoreCase))
                    {
                        TestLength = XmlConvert.ToInt32(node.InnerText);
                    }
                    else if (node.Name.Equals(Strcurrent, StringComparison.OrdinalIgnoreCase))
                    {
                        Current = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrFailureThreshold, StringComparison.OrdinalIgnoreCase))
                    {
                        FailureThreshold = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrInitialResistance, StringComparison.OrdinalIgnoreCase))
                    {
                        InitialResistance = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(StrPassFail, StringComparison.OrdinalIgnoreCase))
                    {
                        PassFail = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(StrGraph, StringComparison.OrdinalIgnoreCase))
                    {
                        GraphType = (GraphType) Enum.Parse(typeof (GraphType), node.InnerText);
                    }
                }
            }

            private const string StrTestLength = "TestLength";
            private const string Strcurrent = "Current";
            private const string StrFailureThreshold = "FailureThreshold";
            private const string StrInitialResistance = "InitialResistance";
            private const string StrPassFail = "PassFail";
            private const string StrGraph = "Graph";

            public int TestLength { get; set; }
            public double Current { get; set; }
            public double FailureThreshold { get; set; }
            public double InitialResistance { get; set; }
            public bool PassFail { get; set; }
            public GraphType GraphType { get; set; }

            public override GraphType GetTheGraphType()
            {
                return GraphType;
            }

            protected override void OnToXml(XmlNode toNode)
            {
                XmlNode subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrTestLength, null);
                subNode.InnerText = XmlConvert.ToString(TestLength);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, Strcurrent, null);
                subNode.InnerText = XmlConvert.ToString(Current);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrFailureThreshold, null);
                subNode.InnerText = XmlConvert.ToString(FailureThreshold);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrInitialResistance, null);
                subNode.InnerText = XmlConvert.ToString(InitialResistance);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrPassFail, null);
                subNode.InnerText = XmlConvert.ToString(PassFail);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraph, null);
                subNode.InnerText = Enum.GetName(typeof(GraphType), GraphType);
                toNode.AppendChild(subNode);

                base.OnToXml(toNode);
            }
        }

        /// <summary>
        /// Settings for a discharge run for a set amount, given in seconds, minutes, amp-hours,
        /// watt-hours or percent of capacity. The private fields are exposed through lower-case
        /// wrapper properties. GetPassLine converts the amount into a value on the graph axis.
        /// </summary>
        public class TimedDischargeTestTypeData : TestInfo.TestTypeData
        {
            /// <summary>
            /// Saved by member name in the DischargeUnits element and parsed back with Enum.Parse.
            /// </summary>
            public enum unitType { Seconds, Minutes, AmpHours, WattHours, Percent };

            public const string DEFAULT_END_LABEL = "Duration:";
            public const string PERCENT_END_LABEL = "Ending Percentage:";

            private const string StrCurrent = "Current";
            private const string StrCapacity = "Capacity";
            private const string StrStartPercent = "StartPercent";
            private const string StrDischargeAmount = "DischargeAmount";
            private const string StrDischargeUnits = "DischargeUnits";
            private const string StrGraphType = "GraphType";

            public const decimal MAX_DURATION = 9999999.0M;
            public const decimal MIN_DURATION = 0.001M;

            public const decimal MAX_PERCENT = 100.0M;
            public const decimal MIN_PERCENT = 1.0M;


            private double testCurrent;
            private double discharge;
            private double startPercent;
            private double batteryCapacity;
            private GraphType testGraphType;
            private unitType units;

            /// <summary>
            /// Defaults: a 30 percent discharge from a 100 percent start on a capacity of 1. The
            /// current is 0 and the graph type keeps the enum default.
            /// </summary>
            public TimedDischargeTestTypeData()
                : base(TestType.TimedDischarge)
            {
                discharge = 30;
                startPercent = 100;
                batteryCapacity = 1;
                units = unitType.Percent;
            }

            /// <summary>
            /// Unlike the other loaders, this one matches element names with an exact,
            /// case-sensitive switch. Unknown names are ignored. Absent ones keep zero defaults,
            /// including a capacity of 0.
            /// </summary>
            public TimedDischargeTestTypeData(IEnumerable fromNode)
                : base(TestType.TimedDischarge)
            {
                foreach (XmlNode node in fromNode)
                {
                    switch (node.Name)
                    {
                        case StrCurrent:
                            testCurrent = XmlConvert.ToDouble(node.InnerText);
                            break;
                        case StrCapacity:
                            batteryCapacity = XmlConvert.ToDouble(node.InnerText);
                            break;
                        case StrStartPercent:
                            startPercent = XmlConvert.ToDouble(node.InnerText);
                            break;
                        case StrDischargeAmount:
                            discharge = XmlConvert.ToDouble(node.InnerText);
                            break;
                        case StrGraphType:
                            testGraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                            break;
                        case StrDischargeUnits:
                            units = (unitType)Enum.Parse(typeof(unitType), node.InnerText);
                            break;
                        default:
                            // Ignore this node
                            break;
                    }
                }
            }

            public TimedDischargeTestTypeData(double current, double batteryCapacity, double startPercent, double dischargeAmount, unitType units, GraphType graphType)
                : base(TestType.TimedDischarge)
            {
                this.testCurrent = current;
                this.batteryCapacity = batteryCapacity;
                this.startPercent = startPercent;
                this.discharge = dischargeAmount;
                this.units = units;
                this.testGraphType = graphType;
            }

            /// <summary>
            /// Builds a timed test from a plain discharge's current and graph type, with a fixed
            /// 60-minute amount. Capacity and start percent stay 0.
            /// </summary>
            public TimedDischargeTestTypeData(DischargeTestTypeData DischargeTest)
                : base(TestType.TimedDischarge)
            {
                this.testCurrent = DischargeTest.Current;
                this.testGraphType = DischargeTest.GraphType;
                this.discharge = 60;
                this.units = unitType.Minutes;
            }

            public override GraphType GetTheGraphType()
            {
                return testGraphType;
            }

            /// <summary>
            /// Writes every field. The current is read through the current wrapper property, which
            /// returns testCurrent.
            /// </summary>
            protected override void OnToXml(XmlNode toNode)
            {
                var node = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrCurrent, null);
                node.InnerText = XmlConvert.ToString(current);
                toNode.AppendChild(node);

                node = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrCapacity, null);
                node.InnerText = XmlConvert.ToString(batteryCapacity);
                toNode.AppendChild(node);

                node = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrStartPercent, null);
                node.InnerText = XmlConvert.ToString(startPercent);
                toNode.AppendChild(node);

                node = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrDischargeAmount, null);
                node.InnerText = XmlConvert.ToString(discharge);
                toNode.AppendChild(node);

                node = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrDischargeUnits, null);
                node.InnerText = units.ToString();
                toNode.AppendChild(node);

                node = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraphType, null);
                node.InnerText = testGraphType.ToString();
                toNode.AppendChild(node);
            }

            public double dischargeAmount
            {
                get { return discharge; }
                set { discharge = value; }
            }

            public double totalCapacity
            {
                get { return batteryCapacity; }
                set { batteryCapacity = value; }
            }

            public double startingPercent
            {
                get { return startPercent; }
                set { startPercent = value; }
            }

            public double current
            {
                get { return testCurrent; }
                set { testCurrent = value; }
            }

            public GraphType graphType
            {
                get { return testGraphType; }
                set { testGraphType = value; }
            }

            /// <summary>
            /// Computed on each read from capacity, start percent and amount. The amount is treated
            /// as a percentage whatever the units are.
            /// </summary>
            public double endingCapacity
            {
                get { return calculateEndingCapacityForPercentDischargeDuration(batteryCapacity, startPercent, dischargeAmount); }
            }

            public unitType dischargeUnits
            {
                get { return units; }
                set { units = value; }
            }

            /// <summary>
            /// Converts the amount to amp-hours, then to the axis. Seconds and Minutes become hours
            /// times current, AmpHours is used as is, Percent uses endingCapacity, and WattHours
            /// returns 0. Example: 30 minutes at 2 A gives 1 Ah; a Minutes axis turns that back
            /// into 1 * (60 / 2) = 30, and a Seconds axis into 1800. With Percent, capacity 10 Ah,
            /// start 100 and amount 30 give 7 Ah. A zero current makes the time conversions
            /// infinite or NaN.
            /// </summary>
            public double GetPassLine(TestInfo testInfo, GraphType graphType)
            {
                double passLine = 0;

                switch (dischargeUnits)
                {
                    case unitType.Seconds:
                        passLine = (dischargeAmount / 3600) * current;
                        break;
                    case unitType.Minutes:
                        passLine = (dischargeAmount / 60) * current;
                        break;
                    case unitType.AmpHours:
                        passLine = dischargeAmount;
                        break;
                    case unitType.WattHours:
                        return 0;
                    case unitType.Percent:
                        passLine = endingCapacity;
                        break;
                }

                switch (graphType)
                {
                    case GraphType.WattHrs:
                        return 0;
                    case GraphType.Minutes:
                        passLine *= 60 / current;
                        break;
                    case GraphType.Seconds:
                        passLine *= 3600 / current;
                        break;
                    case GraphType.AmpHrs:
                        break;
                }

                return passLine;
            }

            /// <summary>
            /// Capacity left after removing dischargePercent points from startingPercent, clamped
            /// at 0. Example: an 80 percent start and a 30 percent discharge on 20 Ah give 0.5 * 20
            /// = 10 Ah. A 90 percent discharge from an 80 percent start gives 0.
            /// </summary>
            public static double calculateEndingCapacityForPercentDischargeDuration(double totalCapacity, double startingPercent, double dischargePercent)
            {
                double resultCapacity = ((startingPercent - dischargePercent) / 100) * totalCapacity;
                if (resultCapacity < 0)
                {
                    resultCapacity = 0;
                }
                return resultCapacity;
            }
        }

        /// <summary>
        /// Settings for a test whose load can be changed while it runs. Each change is stored as a
        /// (sample index, load) pair in a list sorted by index. getCurrentLoad returns the load
        /// with the highest index, and specificTooltipInfo finds the load in force at a given
        /// sample. LoadType says whether loads are amps, watts or ohms.
        /// </summary>
        public class DynamicTestTypeData : TestInfo.TestTypeData
        {
            private double current;
            /// <summary>
            /// Becomes true the first time Current is assigned, and no code in this class sets it
            /// back. Not saved to XML.
            /// </summary>
            private bool manualCurrent;

            /// <summary>
            /// Sorted by sample index after each setNewLoad. The XML constructor appends entries in
            /// file order without sorting.
            /// </summary>
            private List<KeyValuePair<int, double>> loads = new List<KeyValuePair<int, double>>();

            private const string StrLoads = "Loads";
            private const string StrLoad = "Load";
            private const string StrLoadIndex = "I";
            private const string StrLoadValue = "L";
            private const string StrLoadType = "LoadType";
            private const string StrGraph = "Graph";
            private const string StrGraphTemp = "GraphTemp";
            public ParamType LoadType { get; private set; }

            /// <summary>
            /// Load of the last entry, which is the highest index once sorted. Throws if the list
            /// is empty, which happens after loading a file with no Loads element.
            /// </summary>
            public double getCurrentLoad()
            {
                return loads[loads.Count - 1].Value;
            }

            /// <summary>
            /// Adds a change and re-sorts by index. Several entries may share an index. List.Sort
            /// is not stable, so which of them ends up last is not fixed.
            /// </summary>
            public void setNewLoad(int pointIndex, double newLoad)
            {
                loads.Add(new KeyValuePair<int, double>(pointIndex, newLoad));
                loads.Sort((x, y) => x.Key.CompareTo(y.Key));
            }

            public bool ManualCurrent { get { return manualCurrent; } }

            /// <summary>
            /// Assigning Current also marks the value as manual. The field starts at 0.
            /// </summary>
            public double Current { get { return current; } set { current = value; manualCurrent = true; } }

            public GraphType GraphType { get; set; }

            public override GraphType GetTheGraphType()
            {
                return GraphType;
            }

            public bool GraphTemp { get; set; }

            /// <summary>
            /// Starts with a zero load at index 0, so getCurrentLoad has an entry.
            /// </summary>
            public DynamicTestTypeData()
                : base(TestType.Dynamic)
            {
                setNewLoad(0,0);
                LoadType = ParamType.Current;
                GraphType = IXMENEX.GraphType.AmpHrs;
                GraphTemp = false;
            }

            public DynamicTestTypeData(ParamType loadType, double load, GraphType graphType, bool graphTemp)
                : base(TestType.Dynamic)
            {
                setNewLoad(0, load);
                LoadType = loadType;
                GraphType = graphType;
                GraphTemp = graphTemp;
            }

            /// <summary>
            /// Loads come from Load children of the Loads element, each carrying an index attribute
            /// and a load attribute. An entry is skipped if it lacks either attribute, has a
            /// negative index, or has a load of negative infinity. An empty Loads element adds a
            /// single zero load at index 0, the same as the parameterless default.
            /// </summary>
            public DynamicTestTypeData(IEnumerable fromNode)
                : base(TestType.Dynamic)
            {
                foreach (XmlNode node in fromNode)
                {
                    if (node.Name.Equals(StrLoads, StringComparison.OrdinalIgnoreCase))
                    {
                        if (node.ChildNodes.Count > 0)
                        {
                            foreach (XmlNode subNode in node.ChildNodes)
                            {
                                if (subNode.Name.Equals(StrLoad, StringComparison.OrdinalIgnoreCase))
                                {
                                    // With fewer than two attributes the element cannot hold both
                                    // the index and the load, so it is skipped without lookups.
                                    if (subNode.Attributes.Count >= 2)
                                    {
                                        XmlNode nodeI = subNode.Attributes.GetNamedItem(StrLoadIndex);
                                        XmlNode nodeL = subNode.Attributes.GetNamedItem(StrLoadValue);

                                        int index = -1;
                                        double load = Double.NegativeInfinity;

                                        if (nodeI != null && nodeL != null)
                                        {
                                            // XmlConvert throws on malformed text here, which
                                            // aborts loading the whole test.
                                            index = XmlConvert.ToInt32(nodeI.InnerText);
                                            load = XmlConvert.ToDouble(nodeL.InnerText);

                                            // A load written as -INF parses to negative infinity
                                            // and is dropped, as is a negative index.
                                            if (index >= 0 && load != Double.NegativeInfinity)
                                            {
                                                loads.Add(new KeyValuePair<int, double>(index, load));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Backwards compatible with old format
                            loads.Add(new KeyValuePair<int, double>(0, 0));
                        }
                    }
                    else if (node.Name.Equals(StrGraph, StringComparison.OrdinalIgnoreCase))
                    {
                        GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }
                    else if (node.Name.Equals(StrLoadType, StringComparison.OrdinalIgnoreCase))
                    {
                        LoadType = (ParamType)Enum.Parse(typeof(ParamType), node.InnerText);
                    }
                    else if (node.Name.Equals(StrGraphTemp, StringComparison.OrdinalIgnoreCase))
                    {
                        GraphTemp = XmlConvert.ToBoolean(node.InnerText);
                    }
                }
            }

            /// <summary>
            /// Writes one Load element per entry under a single Loads element, with index and load
            /// as attributes, then the scalar settings. Entries are written in list order.
            /// </summary>
            protected override void OnToXml(XmlNode toNode)
            {
                XmlNode subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrLoads, null);

                foreach (KeyValuePair<int, double> loadEntry in loads)
                {
                    XmlNode loadNode = subNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrLoad, null);

                    XmlAttribute loadAttrib = loadNode.OwnerDocument.CreateAttribute(StrLoadIndex);
                    loadAttrib.Value = XmlConvert.ToString(loadEntry.Key);
                    loadNode.Attributes.Append(loadAttrib);

                    loadAttrib = loadNode.OwnerDocument.CreateAttribute(StrLoadValue);
                    loadAttrib.Value = XmlConvert.ToString(loadEntry.Value);
                    loadNode.Attributes.Append(loadAttrib);

                    subNode.AppendChild(loadNode);
                }
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrLoadType, null);
                subNode.InnerText = Enum.GetName(typeof(ParamType), LoadType);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraph, null);
                subNode.InnerText = Enum.GetName(typeof(GraphType), GraphType);
                toNode.AppendChild(subNode);

                subNode = toNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrGraphTemp, null);
                subNode.InnerText = XmlConvert.ToString(GraphTemp);
                toNode.AppendChild(subNode);

                base.OnToXml(toNode);
            }

            /// <summary>
            /// Finds the entry with the largest index not above pointIndex and appends a unit
            /// letter for amps, watts or ohms; other load types get no unit. With no entry at or
            /// before the point, the load shown is -1. Example: entries (0, 2) and (50, 3) give
            /// "Dynamic Load: 2A" at point 10 and "Dynamic Load: 3A" at point 70.
            /// </summary>
            public override string specificTooltipInfo(int pointIndex)
            {
                int highestPointFound = int.MinValue;
                double closestLoad = -1;

                foreach (KeyValuePair<int, double> loadEntry in loads)
                {
                    // The scan does not rely on the list being sorted. It keeps the largest
                    // qualifying key it meets.
                    if (loadEntry.Key > highestPointFound && pointIndex >= loadEntry.Key)
                    {
                        highestPointFound = loadEntry.Key;
                        closestLoad = loadEntry.Value;
                    }
                }
                String output = "Dynamic Load: " + closestLoad;

                switch (LoadType)
                {
                    case ParamType.Current:
                        output += "A";
                        break;
                    case ParamType.Power:
                        output += "W";
                        break;
                    case ParamType.Resistance:
                        output += "Ω";
                        break;
                }

                return output;
            }
        }

        /// <summary>
        /// The hidden flag set through Hide. Hide also reports true whenever HideLegend does, but
        /// only this field is saved and loaded.
        /// </summary>
        private bool _hide = false;
        /// <summary>
        /// Set only by the constructor that takes it. When true, FromXml ignores the saved line
        /// color and leaves LineColor as Color.Empty.
        /// </summary>
        private bool isOverlay;

        public string Name { get; set; }
        /// <summary>
        /// Not written by ToXml. Clone copies it to the copy directly.
        /// </summary>
        public string BaseName { get; set; }

        public string Description { get; set; }
        public TestTypeData TypeData { get; set; }
        public DateTime DateStarted { get; set; }
        public BatteryType BatteryType { get; set; }
        /// <summary>
        /// Nominal voltage. It converts between amp-hours and watt-hours in the pass-line code, and
        /// gives the estimated currents for constant-power and constant-resistance loads.
        /// </summary>
        public float BatteryVoltage { get; set; }
        public double StalledMilliseconds { get; set; }
        public float BatteryCapacity { get; set; }
        public int BatteryCells { get; set; }
        public double BatteryWeight { get; set; }
        public double BatteryAge { get; set; }
        public string BatteryManufacturer { get; set; }
        public string BatteryNotes { get; set; }
        public float TestCutoffVolts { get; set; }
        public float TestedCapacity { get; set; }
        public float PowerCapacity { get; set; }
        public PowerAmpType PowerAmpType { get; set; }
        /// <summary>
        /// Whole seconds. The exports format it as hours:minutes:seconds, with hours allowed to go
        /// past 24.
        /// </summary>
        public int TestTime { get; set; }
        public int PauseTime { get; set; }
        public DateTime paused { get; set; }
        /// <summary>
        /// Starts at 1. FromXml replaces it only with positive values.
        /// </summary>
        public double SampleRate { get { return _sampleRate; } set { _sampleRate = value; } }
        /// <summary>
        /// Mean of all sample voltages, or 0 when there are none. Recomputed on every read by a
        /// full pass over Samples.
        /// </summary>
        public double AverageVoltage
        {
            get
            {
                if (Samples.Count == 0)
                    return 0;

                double voltageSum = 0;
                foreach (CBASample sample in Samples)
                {
                    voltageSum += sample.Voltage;
                }

                return voltageSum / Samples.Count;
            }
        }
        public uint Serial { get; set; }
        public uint ChargerSerial { get; set; }
        public uint CellReaderSerial { get; set; }

        /// <summary>
        /// The setter only changes the user flag. While HideLegend is true, Hide stays true
        /// whatever was set.
        /// </summary>
        public bool Hide { get { return HideLegend || _hide; } set { _hide = value; } }

        /// <summary>
        /// True only for a charge/discharge test that is not graphing voltage, is in its charge
        /// phase and is flagged as being graphed.
        /// </summary>
        public bool HideLegend
        {
            get
            {
                return this.TypeData is ChargeDischargeTestTypeData && !((ChargeDischargeTestTypeData)this.TypeData).GraphVoltage && ((ChargeDischargeTestTypeData)this.TypeData).CurrentPhase == ChargeDischargeTestTypeData.Phase.Charge && ((ChargeDischargeTestTypeData)this.TypeData).testBeingGraphed;
            }
        }

        public StopReasons WhyStop { get; set; }

        public Color LineColor { get; set; }
        public CBALinePattern LinePattern { get; set; }

        /// <summary>
        /// Each constructor creates these lists before any loading, and the private setters keep
        /// outside code from replacing them.
        /// </summary>
        public List<NoteData> Notes { get; private set; }
        public List<CBASample> Samples { get; private set; }

        public List<double> CellSamples { get; private set; }

        /// <summary>
        /// The element AddSample appends new samples to. CreateSamples sets it during ToXml; it is
        /// null until then.
        /// </summary>
        public XmlNode SamplesNode { get; set; }

        /// <summary>
        /// The element AddCellSample appends to. CreateCellSamples sets it during ToXml, and it
        /// must be set before AddCellSample is called.
        /// </summary>
        public XmlNode CellSamplesNode { get; set; }

        private double _sampleRate = 1;

        public TestInfo(String name)
        {
            // default is transparent - will be set later so we keep it with the session
            LineColor = Color.Empty;
            // The lists start empty for a test that is filled while it runs.
            Samples = new List<CBASample>();
            CellSamples = new List<double>();
            Notes = new List<NoteData>();

            Name = name;
        }

        /// <summary>
        /// The lists must exist before FromXml runs, because loading appends to them.
        /// </summary>
        public TestInfo(XmlNode fromNode)
        {
            LineColor = Color.Empty;
            Samples = new List<CBASample>();
            Notes = new List<NoteData>();
            CellSamples = new List<double>();

            FromXml(fromNode);
        }

        /// <summary>
        /// isOverlay is stored before FromXml, because the loader reads it when it reaches the
        /// LineColor element.
        /// </summary>
        public TestInfo(XmlNode fromNode, bool isOverlay)
        {
            LineColor = Color.Empty;
            Samples = new List<CBASample>();
            Notes = new List<NoteData>();
            CellSamples = new List<double>();

            this.isOverlay = isOverlay;

            FromXml(fromNode);
        }

        /// <summary>
        /// Imports a test from the V1 format. FromV1 lists which fields are carried across.
        /// </summary>
        public TestInfo(V1Doc.V1Test t)
        {
            LineColor = Color.Empty;
            Samples = new List<CBASample>();
            CellSamples = new List<double>();
            Notes = new List<NoteData>();
            FromV1(t);
        }

        /// <summary>
        /// Uses three decimals below 0.01 so small values do not round to 0.00: 0.005 gives "0.005"
        /// and 1.234 gives "1.23". Negative values also fall below 0.01 and get three decimals.
        /// </summary>
        private String LoadCurrentToString(double current)
        {
            String output;
            if (current < 0.01)
                output = current.ToString("0.000");
            else
                output = current.ToString("0.00");
            return output;
        }

        /// <summary>
        /// Builds the one-line Description from the battery summary and the test's main load. An
        /// InternalResistanceTestTypeData is checked by class first: its Type is Discharge, so it
        /// would otherwise get the discharge wording with the current. The cases below cast
        /// TypeData to the class their Type implies, so TypeData must be set and of the matching
        /// class.
        /// </summary>
        public void PopulateTestDescription()
        {
            // The Battery object is only used for its summary text. ShortSummaryString is used for
            // the current-based types and ShortestSummaryString for most of the others.
            Battery battery = new Battery(BatteryType)
            {
                Capacity = BatteryCapacity,
                NumCells = BatteryCells
            };

            if (this.TypeData is InternalResistanceTestTypeData)
                Description = battery.ShortSummaryString;
            else switch (TypeData.Type)
            {
                case TestType.Discharge:
                    Description = battery.ShortSummaryString + " @ " +
                        LoadCurrentToString(((DischargeTestTypeData)TypeData).Current) + "A";
                    break;
                case TestType.MissionProfile:
                    Description = battery.ShortSummaryString + " @ " +
                        LoadCurrentToString(((DischargeTestTypeData)TypeData).Current) + "A";
                    break;
                case TestType.ChargeDischarge:
                    Description = battery.ShortSummaryString + " @ " +
                        LoadCurrentToString(((ChargeDischargeTestTypeData)TypeData).Current) + "A";
                    break;
                case TestType.ConstantResistance:
                    // The resistance goes through the current formatter only for its number
                    // formatting.
                    Description = battery.ShortestSummaryString + " @ " +
                        LoadCurrentToString(((ConstantResistanceTestTypeData)TypeData).Resistance) + " Ohms";
                    break;
                case TestType.ChargeMonitor:
                    Description = battery.ShortestSummaryString + " Charge Monitor";
                    break;
                case TestType.PowerProfile:
                    Description = battery.ShortestSummaryString + " Power Profile";
                    break;
                case TestType.MultipleDischarge:
                    Description = battery.ShortestSummaryString + " Multiple Discharge Profile";
                    break;
                case TestType.ConstantPower:
                    Description = battery.ShortestSummaryString + " @ " +
                        LoadCurrentToString(((ConstantPowerTestTypeData)TypeData).Power) + " Watts";
                    break;
                case TestType.DutyCycle:
                    // Duty cycle: the load with a unit picked by LoadType, then the on and off
                    // periods in whole seconds, for example "On 5s, Off 3s".
                    Description = battery.ShortestSummaryString + " @ ";
                    switch (((DutyCycleTestTypeData)TypeData).LoadType)
                    {
                        case ParamType.Current:
                            Description += LoadCurrentToString(((DutyCycleTestTypeData)TypeData).Load) + " Amps";
                            break;
                        case ParamType.Resistance:
                            Description += LoadCurrentToString(((DutyCycleTestTypeData)TypeData).Load) + " Ohms";
                            break;
                        case ParamType.Power:
                            Description += LoadCurrentToString(((DutyCycleTestTypeData)TypeData).Load) + " Watts";
                            break;
                        default:
                            Description += LoadCurrentToString(((DutyCycleTestTypeData)TypeData).Load) + " Amps";
                            break;
                    }
                    Description += ", On " + ((DutyCycleTestTypeData)TypeData).PeriodOn.ToString("0") + "s, Off " + ((DutyCycleTestTypeData)TypeData).PeriodOff.ToString("0") + "s";
                    break;
                case TestType.QuickTest:
                    Description = battery.ShortestSummaryString + " @ " +
                        LoadCurrentToString(((QuickTestTypeData)TypeData).Current) + "A";
                    break;
                case TestType.TimedDischarge:
                    // as gives null for a mismatched class, so the next line needs TypeData to
                    // really be a TimedDischargeTestTypeData.
                    TimedDischargeTestTypeData tidtd = TypeData as TimedDischargeTestTypeData;
                    double durationvalue = tidtd.dischargeAmount;
                    string durationUnits = tidtd.dischargeUnits.ToString();
                    Description = battery.ShortestSummaryString + " @ " +
                        LoadCurrentToString(tidtd.current) + "A for " + durationvalue + " " + durationUnits;
                    break;
                case TestType.Dynamic:
                    Description = battery.ShortestSummaryString + " @ ";
                    switch (((DynamicTestTypeData)TypeData).LoadType)
                    {
                        case ParamType.Resistance:
                            Description += LoadCurrentToString(((DynamicTestTypeData)TypeData).getCurrentLoad()) + " Ohms";
                            break;
                        case ParamType.Power:
                            Description += LoadCurrentToString(((DynamicTestTypeData)TypeData).getCurrentLoad()) + " Watts";
                            break;
                        default:
                            Description += LoadCurrentToString(((DynamicTestTypeData)TypeData).getCurrentLoad()) + " Amps";
                            break;
                    }
                    break;
                case TestType.InternalResistance:
                    Description = battery.ShortSummaryString + " @ " +
                        LoadCurrentToString(((DischargeTestTypeData)TypeData).Current) + "A";
                    break;
                default:
                    Description = battery.ShortSummaryString;
                    break;
            }
        }

        /// <summary>
        /// True for the six listed Type values. Matching is by Type, so an
        /// InternalResistanceTestTypeData, whose Type is Discharge, does not match the
        /// InternalResistance entry. TypeData must be set.
        /// </summary>
        public bool RequiresCBA4
        {
            get
            {
                return TypeData.Type == TestType.MissionProfile ||
                    TypeData.Type == TestType.PowerProfile
                    || TypeData.Type == TestType.ChargeDischarge
                    || TypeData.Type == TestType.QuickTest
                    || TypeData.Type == TestType.Dynamic
                    || TypeData.Type == TestType.InternalResistance;
            }
        }

        /// <summary>
        /// Checks the test type against the licensed mode. OpMode values are compared numerically,
        /// so each rule accepts every mode at or above the one named. Duty-cycle and
        /// multiple-discharge tests need at least FastTests. Constant-power, constant-resistance,
        /// quick tests and discharges graphed as Ragone need at least Extended. All other types
        /// pass.
        /// </summary>
        public bool IsLicenseValid(OpMode opMode)
        {
            bool isvalid = true;

            if (TypeData.Type == TestType.DutyCycle || TypeData.Type == TestType.MultipleDischarge)
            {
                if (opMode < OpMode.FastTests)
                {
                    isvalid = false;
                }
            }
            if (TypeData.Type == TestType.ConstantPower || TypeData.Type == TestType.ConstantResistance || TypeData.Type == TestType.QuickTest
                || (TypeData.Type == TestType.Discharge && ((DischargeTestTypeData)TypeData).GraphType == GraphType.Ragone))
            {
                if (opMode < OpMode.Extended)
                {
                    isvalid = false;
                }
            }

            return isvalid;
        }

        /// <summary>
        /// False during the charge phase of a charge/discharge test and for a charge-monitor test.
        /// AddAmplifier and RemoveAmplifier scale currents only when this is true.
        /// </summary>
        public bool CurrentIsFromCBA
        {
            get
            {
                if ((TypeData.Type == TestType.ChargeDischarge && ((ChargeDischargeTestTypeData)TypeData).CurrentPhase == ChargeDischargeTestTypeData.Phase.Charge)
                    || TypeData.Type == TestType.ChargeMonitor)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Process-wide override. Once SetAmplifierGain has run, GetAmplifierGain returns its value
        /// for every test and every amp type.
        /// </summary>
        private static double m_UserForcedAmplifierVal = 0;
        private static bool m_UserForcedAmplifierUsed = false;

        /// <summary>
        /// The current multiplier for an amp type: 40, 20 or 10 for the listed types, 1 for any
        /// other, unless the override is set.
        /// </summary>
        public static double GetAmplifierGain(PowerAmpType powerAmpType)
        {
            if (m_UserForcedAmplifierUsed)
            {
                return m_UserForcedAmplifierVal;
            }
            if (powerAmpType == PowerAmpType.Watt4000)
            {
                return 40;
            }
            if (powerAmpType == PowerAmpType.Watt2000)
            {
                return 20;
            }
            if (powerAmpType == PowerAmpType.Amp1 || powerAmpType == PowerAmpType.Amp2)
            {
                return 10;
            }
            return 1;
        }

        public static void SetAmplifierGain(double multiplier)
        {
            m_UserForcedAmplifierVal = multiplier;
            m_UserForcedAmplifierUsed = true;
        }

        /// <summary>
        /// Scales a current up by the amplifier gain. When the current does not come from the CBA
        /// it is returned unchanged, or 0 if cbaOnly is set. Example: gain 20 and 0.5 give 10.
        /// </summary>
        public double AddAmplifier(double baseCurrent, bool cbaOnly = false)
        {
            if (!CurrentIsFromCBA)
            {
                if (cbaOnly)
                    return 0;
            }
            else
            {
                baseCurrent = baseCurrent * GetAmplifierGain(PowerAmpType);
            }
            return baseCurrent;
        }

        /// <summary>
        /// The inverse of AddAmplifier: divides by the gain under the same rules, so 10 with gain
        /// 20 gives 0.5.
        /// </summary>
        public double RemoveAmplifier(double baseCurrent, bool cbaOnly = false)
        {
            if (!CurrentIsFromCBA)
            {
                if (cbaOnly)
                    return 0;
            }
            else
            {
                baseCurrent = baseCurrent / GetAmplifierGain(PowerAmpType);
            }
            return baseCurrent;
        }

        /// <summary>
        /// Resistance from the voltage sag under load: (startVoltage - ptVoltage) / ptCurrent.
        /// Returns 0 unless the voltage fell and the current is positive. Example: 12.6 V at rest
        /// and 12.1 V at 5 A give 0.1 ohm.
        /// </summary>
        public static double InternalResistance(double startVoltage, double ptVoltage, double ptCurrent)
        {
            double resistance = 0;
            if (ptVoltage < startVoltage && ptCurrent > 0.0)
            {
                resistance = (startVoltage - ptVoltage) / ptCurrent;
            }
            return resistance;
        }

        // Using halfway point
        public double InternalResistance()
        {
            // A two-tier test reports the value handleResistanceStats last computed instead of the
            // halfway estimate.
            if (this.TypeData is InternalResistanceTestTypeData && ((InternalResistanceTestTypeData)this.TypeData).isTwoTier)
            {
                return ((InternalResistanceTestTypeData)this.TypeData).finalResistance;
            }

            double resistance = 0;
            if (Samples.Count > 0)
            {
                // Compares the first sample with the middle one at index Count / 2. With 101
                // samples that is index 50; with one sample the first sample is compared with
                // itself, giving 0.
                resistance = InternalResistance(Samples[0].Voltage, Samples[Samples.Count / 2].Voltage, Samples[Samples.Count / 2].Current);
            }
            return resistance;
        }

        /// <summary>
        /// Voltage difference between the first and middle samples, or finalVoltage for a two-tier
        /// test. 0 when there are no samples.
        /// </summary>
        public double InternalResistanceVoltageDrop()
        {
            if (this.TypeData is InternalResistanceTestTypeData && ((InternalResistanceTestTypeData)this.TypeData).isTwoTier)
            {
                return ((InternalResistanceTestTypeData)this.TypeData).finalVoltage;
            }

            double delta = 0;
            if (Samples.Count > 0)
            {
                delta = Samples[0].Voltage - Samples[Samples.Count / 2].Voltage;
            }

            return delta;
        }

        /// <summary>
        /// Current at the middle sample, the one the halfway estimate uses. Unlike the two methods
        /// above, it has no two-tier case.
        /// </summary>
        public double InternalResistanceCurrent()
        {
            double current = 0;
            if (Samples.Count > 0)
            {
                current = Samples[Samples.Count / 2].Current;
            }
            return current;
        }

        /// <summary>
        /// Arithmetic mean of all sample currents, or 0 when there are none.
        /// </summary>
        public double MeanCurrent()
        {
            if (Samples.Count == 0) return 0;

            double currentSum = 0;
            foreach (CBASample sample in Samples)
            {
                currentSum += sample.Current;
            }
            return currentSum / Samples.Count;
        }

        /// <summary>
        /// Nominal current for the constant-load types. It is the set current for discharge and
        /// mission profile, Power / BatteryVoltage for constant power, and BatteryVoltage /
        /// Resistance for constant resistance. Other types get NaN. Example: 60 W at 12 V and 2.4
        /// ohms at 12 V both give 5 A.
        /// </summary>
        public static double GetConstantLoadCurrent(TestInfo ti)
        {
            double output;
            switch (ti.TypeData.Type)
            {
                case TestType.Discharge:
                case TestType.MissionProfile:
                    DischargeTestTypeData data = ti.TypeData as DischargeTestTypeData;
                    Program.g_Logger.Assert(data != null, "GetConstantLoadCurrent with DischargeTestTypeData");
                    output = data.Current;
                    break;
                case TestType.ConstantPower:
                    ConstantPowerTestTypeData powerData = ti.TypeData as ConstantPowerTestTypeData;
                    Program.g_Logger.Assert(powerData != null, "GetConstantLoadCurrent with ConstantPowerTestTypeData");
                    output = powerData.Power / ti.BatteryVoltage;
                    break;
                case TestType.ConstantResistance:
                    ConstantResistanceTestTypeData resistanceData = ti.TypeData as ConstantResistanceTestTypeData;
                    Program.g_Logger.Assert(resistanceData != null, "GetConstantLoadCurrent with ConstantResistanceTestTypeData");
                    output = ti.BatteryVoltage / resistanceData.Resistance;
                    break;
                default:
                    return double.NaN;
            }
            return output;
        }


        /// <summary>
        /// Writes one test as delimited text. First come label rows and value rows for date and
        /// duration, capacity, battery details, optional internal resistance, sample rate and the
        /// test-specific settings; then one row per sample. Rows of bare delimiters separate the
        /// sections.
        /// </summary>
        public void ExportDelimited(StreamWriter sw, String delimeter)
        {
            string qualifier = "";
            // Comma-delimited output wraps values in double quotes; any other delimiter leaves
            // them bare. Header titles are quoted in both cases.
            if (delimeter.Equals(",")) qualifier = "\"";

            sw.WriteLine("\"Date\"{0}\"Time\"{0}\"Test Total Time\"{0}{0}", delimeter);
            // Hours come from TotalHours rounded down, so long tests show more than 24: 93780
            // seconds prints as 26:03:00.
            TimeSpan timeswan = new TimeSpan(0, 0, TestTime);
            sw.WriteLine("{5}{1:MM/dd/yy}{5}{0}{5}{1:HH:mm:ss}{5}{0}{5}(hh:mm:ss): {2:0}:{3:00}:{4:00}{5}{0}{0}"
                    , delimeter, DateStarted, Math.Floor(timeswan.TotalHours), timeswan.Minutes, timeswan.Seconds, qualifier);
            sw.WriteLine("{0}{0}{0}{0}", delimeter);

            // The third header column depends on whether TypeData is a DischargeTestTypeData and
            // on its PassFail flag. Other types get no third column.
            if (this.TypeData is DischargeTestTypeData
                && (this.TypeData as DischargeTestTypeData)?.PassFail == true)
            {
                sw.WriteLine("\"Rated Capacity\"{0}\"Tested Capacity\"{0}\"FAIL\"{0}{0}{0}", delimeter);
            }
            else if (this.TypeData is DischargeTestTypeData
                && (this.TypeData as DischargeTestTypeData)?.PassFail == false)
            {
                sw.WriteLine("\"Rated Capacity\"{0}\"Tested Capacity\"{0}\"PASS\"{0}{0}{0}", delimeter);
            }
            else
            {
                sw.WriteLine("\"Rated Capacity\"{0}\"Tested Capacity\"{0}{0}{0}", delimeter);
            }
            sw.WriteLine("{3}{1:0.00} Ah{3}{0}{3}{2:0.00} Ah{3}{0}{0}{0}", delimeter, BatteryCapacity, TestedCapacity, qualifier);
            sw.WriteLine("{0}{0}{0}{0}", delimeter);
            sw.WriteLine("\"Cells\"{0}\"Battery Type\"{0}\"Battery Weight\"{0}{0}", delimeter);
            // The Battery instance is only used for GetTypeName on this test's BatteryType.
            Battery battery = new Battery(IXMENEX.BatteryType.LeadAcid);
            // The weight unit text comes from the application settings.
            sw.WriteLine("{4}{1:0}{4}{0}{4}{2}{4}{0}{4}{3:0.000} {5}{4}{0}{0}", delimeter,
                    BatteryCells, battery.GetTypeName(BatteryType), BatteryWeight, qualifier, Program.g_AppSettings.WeightUnits);
            sw.WriteLine("\"Battery Age\"{0}\"Battery Manufacturer\"{0}\"Battery Notes\"{0}{0}", delimeter);

            // A null manufacturer or null notes print as empty. Newline characters in the notes
            // become spaces, so the value stays on one row.
            sw.WriteLine("{4}{1:0.000} mo{4}{0}{4}{2}{4}{0}{4}{3}{4}{0}{0}", delimeter,
                BatteryAge, BatteryManufacturer != null ? BatteryManufacturer : "",
                BatteryNotes != null ? BatteryNotes.Replace('\n', ' ') : "", qualifier);

            // Written only when TypeData reports internal resistance as valid.
            if (TypeData.isInternalResistanceValid())
            {
                sw.WriteLine("{0}{0}{0}{0}", delimeter);
                sw.WriteLine("Internal Resistance{0}{0}{0}{0}", delimeter);
                // The halfway estimate, or a two-tier test's stored final resistance, to two
                // decimals.
                sw.WriteLine("{2}{1}{2}{0}{0}{0}{0}", delimeter, InternalResistance().ToString("0.00"), qualifier);
            }

            sw.WriteLine("\"Sample Rate\"{0}{0}{0}{0}", delimeter);
            sw.WriteLine("{2}{1:0.000}{2}{0}{0}{0}{0}", delimeter, SampleRate, qualifier);
            sw.WriteLine("{0}{0}{0}{0}", delimeter);

            // Legend and values come from two matching switches. A type neither switch lists
            // throws InvalidDataException and leaves the export part-written.
            ExportTestSpecificSummaryLegend(sw, delimeter, qualifier, "");
            ExportTestSpecificSummary(sw, delimeter, qualifier, "");
            sw.WriteLine("{0}{0}{0}{0}", delimeter);


            bool fTemp = Program.g_AppSettings.DisplayFahrenheit;
            // The temperature column title follows the Fahrenheit display setting.
            sw.WriteLine(fTemp ? "\"Test\"{0}\"Time (s)\"{0}\"Voltage (V)\"{0}\"Current\"{0}\"Temp (F)\"" :
                "\"Test\"{0}\"Time (s)\"{0}\"Voltage\"{0}\"Current\"{0}\"Temp (C)\"", delimeter);

            foreach (CBASample sample in Samples)
            {
                double tempToWrite;
                // 999 is what the loaders store when a sample has no temperature, and such samples
                // are written as 0. The epsilon comparison works as an exact equality test.
                if (Math.Abs(sample.Temperature - 999) < double.Epsilon)
                {
                    tempToWrite = 0;
                }
                else
                {
                    // Passed through Program.FtoC for Celsius display. With Fahrenheit display the
                    // stored value is written unchanged.
                    tempToWrite = Program.FtoC(sample.Temperature);
                    if (fTemp)
                    {
                        tempToWrite = sample.Temperature;
                    }
                }
                // Each sample row repeats the test name in its first column.
                sw.WriteLine("\"{1}\"{0}{6}{2:0.000}{6}{0}{6}{3:0.000}{6}{0}{6}{4:0.000}{6}{0}{6}{5:0.00}{6}", delimeter, Name, sample.Time, sample.Voltage, sample.Current, tempToWrite, qualifier);
            }
            sw.WriteLine("{0}{0}{0}{0}", delimeter);
        }

        /// <summary>
        /// Writes the label row for the test-specific columns, starting with head. Its columns must
        /// line up with what ExportTestSpecificSummary writes for the same type. Types not listed
        /// throw InvalidDataException; MultipleDischarge writes nothing.
        /// </summary>
        public void ExportTestSpecificSummaryLegend(StreamWriter sw, String delimeter, String encapsule, string head)
        {
            // Specific Summary
            switch (TypeData.Type)
            {
                case TestType.Discharge:
                    // Mission-profile discharges get an extra column for the PASS or FAIL value
                    // written in the summary.
                    if ((TypeData as DischargeTestTypeData).IsMissionProfileTest)
                    {
                        sw.WriteLine("{1}\"Test Current\"{0}\"Graph Type\"{0}\"Pass?\"{0}{0}{0}", delimeter, head);
                    }
                    else
                    {
                        sw.WriteLine("{1}\"Test Current\"{0}\"Graph Type\"{0}{0}{0}", delimeter, head);
                    }
                    break;
                case TestType.ChargeMonitor:
                    sw.WriteLine("{1}\"Max Time\"{0}\"Graph Type\"{0}{0}{0}", delimeter, head);
                    break;
                case TestType.ConstantPower:
                    sw.WriteLine("{1}\"Test Power\"{0}\"Graph Type\"{0}{0}{0}", delimeter, head);
                    break;
                case TestType.ConstantResistance:
                    sw.WriteLine("{1}\"Test Resistance\"{0}\"Graph Type\"{0}{0}{0}", delimeter, head);
                    break;
                case TestType.DutyCycle:
                    sw.WriteLine("{1}\"Test Current\"{0}\"Graph Type\"{0}\"Period On\"{0}\"Period Off\"{0}", delimeter, head);
                    break;
                case TestType.PowerProfile:
                    sw.WriteLine("{1}\"Current Increment\"{0}\"CutoffCurrent\"{0}\"Hold Time\"{0}{0}", delimeter, head);
                    break;
                case TestType.ChargeDischarge:
                    sw.WriteLine("{1}\"Load\"{0}\"Cycles\"{0}\"First Cycle\"{0}{0}", delimeter, head);
                    break;
                case TestType.QuickTest:
                    sw.WriteLine("{1}\"Test Current\"{0}\"Graph Type\"{0}{0}{0}", delimeter, head);
                    break;
                case TestType.Dynamic:
                    sw.WriteLine("{1}\"Test Current\"{0}\"Graph Type\"{0}{0}", delimeter, head);
                    break;
                case TestType.TimedDischarge:
                    sw.WriteLine("{1}\"Test Current\"{0}\"Graph Type\"{0}{0}{0}", delimeter, head);
                    break;
                default:
                    {
                        // The default label comes before the MultipleDischarge case, but in a C#
                        // switch the order of case labels does not affect which one matches.
                        throw new InvalidDataException("Test Type not supported yet");
                    }

                case TestType.MultipleDischarge:
                    break;
            }
        }

        /// <summary>
        /// Writes the value row that matches ExportTestSpecificSummaryLegend. encapsule wraps each
        /// value and head comes first. Types not listed throw InvalidDataException;
        /// MultipleDischarge writes nothing.
        /// </summary>
        public void ExportTestSpecificSummary(StreamWriter sw, String delimeter, String encapsule, string head)
        {
            // Specific Summary
            switch (TypeData.Type)
            {
                case TestType.Discharge:
                    {
                        DischargeTestTypeData report = ((DischargeTestTypeData)TypeData);
                        if (report.IsMissionProfileTest)
                        {
                            // For a mission-profile discharge, PassFail true writes PASS and false
                            // writes FAIL.
                            if (report.PassFail)
                            {
                                sw.WriteLine("{4}{3}{1:0.000} Amps{3}{0}{3}{2}{3}{0}\"PASS\"{0}{0}{0}", delimeter, report.Current, System.Enum.GetName(typeof(GraphType), report.GraphType), encapsule, head);
                            }
                            else
                            {
                                sw.WriteLine("{4}{3}{1:0.000} Amps{3}{0}{3}{2}{3}{0}\"FAIL\"{0}{0}{0}", delimeter, report.Current, System.Enum.GetName(typeof(GraphType), report.GraphType), encapsule, head);
                            }
                        }
                        else
                        {
                            sw.WriteLine("{4}{3}{1:0.000} Amps{3}{0}{3}{2}{3}{0}{0}{0}", delimeter, report.Current, System.Enum.GetName(typeof(GraphType), report.GraphType), encapsule, head);
                        }
                    }
                    break;
                case TestType.TimedDischarge:
                    {
                        var report = (TimedDischargeTestTypeData)TypeData;
                        sw.WriteLine("{4}{3}{1:0.000} Amps{3}{0}{3}{2}{3}{0}{0}{0}", delimeter, report.current, System.Enum.GetName(typeof(GraphType), report.graphType), encapsule, head);
                    }
                    break;
                case TestType.ChargeMonitor:
                    {
                        var report = (ChargeMonitorTestTypeData)TypeData;
                        // MaxTime is labelled in minutes.
                        sw.WriteLine("{4}{3}{1:0.000} Minutes{3}{0}{3}{2}{3}{0}{0}{0}", delimeter, report.MaxTime, System.Enum.GetName(typeof(GraphType), report.GraphType), encapsule, head);
                    }
                    break;
                case TestType.ConstantPower:
                    {
                        var report = (ConstantPowerTestTypeData)TypeData;
                        sw.WriteLine("{4}{3}{1:0.000} Watts{3}{0}{3}{2}{3}{0}{0}{0}", delimeter, report.Power, System.Enum.GetName(typeof(GraphType), report.GraphType), encapsule, head);
                    }
                    break;
                case TestType.ConstantResistance:
                    {
                        var report = (ConstantResistanceTestTypeData)TypeData;
                        sw.WriteLine("{4}{3}{1:0.000} Ohms{3}{0}{3}{2}{3}{0}{0}{0}", delimeter, report.Resistance, System.Enum.GetName(typeof(GraphType), report.GraphType), encapsule, head);
                    }
                    break;
                case TestType.DutyCycle:
                    {
                        var report = (DutyCycleTestTypeData)TypeData;
                        // The load is followed by the LoadType member name as its unit, then both
                        // periods in whole seconds.
                        sw.WriteLine("{7}{6}{1:0.000} {5}{6}{0}{6}{2}{6}{0}{6}{3:0} sec{6}{0}{6}{4:0} sec{6}{0}", delimeter, report.Load,
                                  System.Enum.GetName(typeof(GraphType), report.GraphType), report.PeriodOn, report.PeriodOff,
                                  System.Enum.GetName(typeof(ParamType), report.LoadType), encapsule, head);
                    }
                    break;
                case TestType.PowerProfile:
                    {
                        var report = (PowerProfileTestTypeData)TypeData;
                        // Increment and cutoff in amps, hold time in seconds with one decimal.
                        sw.WriteLine("{5}{4}{1:0.000} Amps{4}{0}{4}{2:0.000} Amps{4}{0}{4}{3:0.0} seconds{4}{0}{0}", delimeter, report.CurrentIncrement, report.CutoffCurrent, report.HoldTime, encapsule, head);
                    }
                    break;
                case TestType.ChargeDischarge:
                    {
                        var report = (ChargeDischargeTestTypeData)TypeData;
                        // Cycles / 2 is integer division done before formatting, so 5 cycles print
                        // as 2.00.
                        sw.WriteLine("{5}{4}{1:0.000} Amps{4}{0}{4}{2:0.00}{4}{0}{4}{3}{4}{0}{0}", delimeter, report.Current, report.Cycles / 2, System.Enum.GetName(typeof(ChargeDischargeTestTypeData.Phase), report.First), encapsule, head);
                    }
                    break;
                case TestType.QuickTest:
                    {
                        var report = (QuickTestTypeData)TypeData;
                        sw.WriteLine("{4}{3}{1:0.000} Amps{3}{0}{3}{2}{3}{0}{0}{0}", delimeter, report.Current, System.Enum.GetName(typeof(GraphType), report.GraphType), encapsule, head);
                    }
                    break;
                case TestType.Dynamic:
                    {
                        var report = (DynamicTestTypeData)TypeData;
                        // Shows only the latest load, followed by the LoadType name as its unit.
                        sw.WriteLine("{5}{4}{1:0.000} {2}{4}{0}{4}{3}{4}{0}{0}{0}", delimeter, report.getCurrentLoad(),
                                  System.Enum.GetName(typeof(ParamType), report.LoadType),
                                  System.Enum.GetName(typeof(GraphType), report.GraphType), encapsule, head);
                    }
                    break;
                default:
                    {
                        throw new InvalidDataException("Test Type not supported yet");
                    }
                case TestType.MultipleDischarge:
                    break;
            }
        }

        /// <summary>
        /// Writes a readable report: heading lines, start and end voltage, optional internal
        /// resistance, sample rate and total time, then a fixed-width table with one row per
        /// sample.
        /// </summary>
        public void ExportText(StreamWriter sw)
        {
            sw.WriteLine(Program.AppText);
            sw.WriteLine("Test Report: {0}", Name);
            sw.WriteLine("");

            sw.WriteLine("Description: {0}", Description);
            sw.WriteLine("Started At: {0:MM/dd/yy HH:mm:ss}", DateStarted);

            double startVoltage = 0;
            double endVoltage = 0;
            if (Samples.Count > 0)
            {
                // Start and end voltages stay 0 for a test with no samples.
                startVoltage = Samples[0].Voltage;
                endVoltage = Samples[Samples.Count - 1].Voltage;
            }
            sw.WriteLine("Starting Voltage: {0:0.00} V", startVoltage);
            sw.WriteLine("Ending Voltage: {0:0.00} V", endVoltage);

            if (TypeData.isInternalResistanceValid())
            {
                // Prints NA instead of a figure when there are no samples.
                sw.WriteLine("Internal Resistance: " + (Samples.Count > 0 ? InternalResistance().ToString("0.00") : "NA ") + " Ohms");
            }

            sw.WriteLine("Sample Rate: {0:0.000}", SampleRate);

            TimeSpan timeswan = new TimeSpan(0, 0, TestTime);
            sw.WriteLine("Total Time (hh:mm:ss): {0:0}:{1:00}:{2:00}", Math.Floor(timeswan.TotalHours), timeswan.Minutes, timeswan.Seconds);
            sw.WriteLine("");

            string temperatureUnit = Program.g_AppSettings.DisplayFahrenheit ? "Temp (F)" : "Temp (C)";
            // The column widths here match the row format below, so values line up under their
            // headings.
            sw.WriteLine("{0,-15} {1,14} {2,12} {3,12}", "Time (hh:mm:ss)", "Voltage (V)", StrsampleCurrent, temperatureUnit);
            sw.WriteLine("");
            foreach (CBASample sample in Samples)
            {
                // Sample times are truncated to whole seconds for display.
                TimeSpan sampleTimeswan = new TimeSpan(0, 0, (int)sample.Time);

                double tempToWrite;
                if (Math.Abs(sample.Temperature - 999) < double.Epsilon)
                {
                    tempToWrite = 0;
                }
                else
                {
                    tempToWrite = Program.FtoC(sample.Temperature);
                    if (Program.g_AppSettings.DisplayFahrenheit)
                    {
                        tempToWrite = sample.Temperature;
                    }
                }
                // Hours are taken from TotalHours rounded down, so rows past 24 hours keep
                // counting up.
                sw.WriteLine("{0:00}:{1:00}:{2:00}        {3,14:0.000} {4,12:0.000} {5,12:0.00}", Math.Floor(sampleTimeswan.TotalHours), sampleTimeswan.Minutes, sampleTimeswan.Seconds, sample.Voltage, sample.Current, tempToWrite);
            }
        }

        /// <summary>
        /// Starts a summary label row with the shared columns. Write, not WriteLine, is used so the
        /// test-specific legend continues the same line and ends it.
        /// </summary>
        public void ExportSummaryLegend(StreamWriter writer, String delimiter)
        {
            string qualifier = "";
            if (delimiter.Equals(",")) qualifier = "\"";

            writer.Write("\"Test Name\"{0}\"Total Test Time\"{0}\"Amphours\"{0}", delimiter);
            ExportTestSpecificSummaryLegend(writer, delimiter, qualifier, "");
        }

        /// <summary>
        /// Writes this test's summary row to match ExportSummaryLegend. Unlike the legend, values
        /// here are always quoted, whatever the delimiter.
        /// </summary>
        public void ExportSummary(StreamWriter writer, String delimiter)
        {
            string qualifier = "\"";
            writer.Write("\"{1}\"{0}", delimiter, Name);
            TimeSpan timeswan = new TimeSpan(0, 0, TestTime);
            // Total time as hours:minutes:seconds, with hours allowed past 24.
            writer.Write("\"{1}\"{0}", delimiter, string.Format("{0:0}:{1:00}:{2:00}", Math.Floor(timeswan.TotalHours), timeswan.Minutes, timeswan.Seconds));
            writer.Write("\"{1:0.000}\"{0}", delimiter, TestedCapacity);
            ExportTestSpecificSummary(writer, delimiter, qualifier, "");
        }

        /// <summary>
        /// Maps a V1 test onto this model. Battery fields come from the V1 battery. The test
        /// becomes a discharge at the V1 discharge rate with default settings. Each V1 sample
        /// becomes a sample timed at its sample number, at that fixed current, with temperature
        /// 999, the same value the XML loader uses for a missing temperature.
        /// </summary>
        private void FromV1(V1Doc.V1Test test)
        {
            Name = test.Name;
            Description = test.Description;
            DateStarted = test.TestDate;
            BatteryType = (BatteryType)test.Battery.Type;
            BatteryCapacity = (float)test.Battery.Capacity;
            BatteryVoltage = (float)test.Battery.NominalVoltage;
            BatteryCells = test.Battery.NumCells;
            BatteryWeight = 0;
            // Same values as the parameterless discharge constructor, with the V1 rate as the
            // current.
            TypeData = new DischargeTestTypeData(test.DischargeRate,
                GraphType.AmpHrs, false, false,
                0, false, ParamType.Percentage, 80, TestType.Discharge);

            TestCutoffVolts = (float)test.Battery.MinDischargeVoltage;
            TestedCapacity = (float)test.CalcCapacity;
            // Energy capacity is the calculated amp-hours times the nominal voltage.
            PowerCapacity = (float)test.CalcCapacity * BatteryVoltage;
            // Test time is taken as the number of samples.
            TestTime = test.Samples.Count;

            // V1 tests carry no stop reason.
            WhyStop = StopReasons.NotRecorded;
            _hide = false;

            foreach (V1Sample sample in test.Samples)
            {
                // Voltage and current are rounded to three decimals.
                Samples.Add(new CBASample(sample.Num,
                     Math.Round(sample.Voltage, 3), Math.Round(test.DischargeRate, 3), 999));
            }
        }

        /// <summary>
        /// Fills this test from a saved test element. The Name attribute comes from the element
        /// itself. Each known child is matched case-insensitively, unknown children are ignored,
        /// and absent ones leave fields as the constructor set them. Samples, notes and cell
        /// samples are appended to their lists without clearing them first. A null node leaves the
        /// test unchanged.
        /// </summary>
        public void FromXml(XmlNode fromNode)
        {
            if (fromNode == null)
            {
                return;
            }

            if (fromNode.Attributes != null)
            {
                Name = fromNode.Attributes[Strname].Value;
            }

            foreach (XmlNode node in fromNode)
            {
                if (node.Name.Equals(StrDescription, StringComparison.OrdinalIgnoreCase))
                {
                    Description = node.InnerText;
                }
                else if (node.Name.Equals(StrDateStarted, StringComparison.OrdinalIgnoreCase))
                {
                    // Dates are read in local-time mode, matching how ToXml writes them.
                    DateStarted = XmlConvert.ToDateTime(node.InnerText, XmlDateTimeSerializationMode.Local);
                }
                else if (node.Name.Equals(StrSampleRate, StringComparison.OrdinalIgnoreCase))
                {
                    // Zero or negative rates are ignored, keeping the default of 1 or a value
                    // already set.
                    var s = XmlConvert.ToDouble(node.InnerText);
                    if (s > 0)
                        _sampleRate = s;
                }
                else if (node.Name.Equals(StrbatteryType, StringComparison.OrdinalIgnoreCase))
                {
                    BatteryType =
                       (BatteryType)Enum.Parse(typeof(BatteryType), node.InnerText);
                }
                else if (node.Name.Equals(StrStalledMilliseconds, StringComparison.OrdinalIgnoreCase))
                {
                    StalledMilliseconds = XmlConvert.ToDouble(node.InnerText);
                }
                else if (node.Name.Equals(StrbatteryCapacity, StringComparison.OrdinalIgnoreCase))
                {
                    BatteryCapacity = XmlConvert.ToSingle(node.InnerText);
                }
                else if (node.Name.Equals(StrbatteryVoltage, StringComparison.OrdinalIgnoreCase))
                {
                    BatteryVoltage = XmlConvert.ToSingle(node.InnerText);
                }
                else if (node.Name.Equals(StrbatteryCells, StringComparison.OrdinalIgnoreCase))
                {
                    BatteryCells = XmlConvert.ToInt32(node.InnerText);
                }
                else if (node.Name.Equals(StrbatteryWeight, StringComparison.OrdinalIgnoreCase))
                {
                    BatteryWeight = XmlConvert.ToDouble(node.InnerText);
                }
                else if (node.Name.Equals(StrbatteryAge, StringComparison.OrdinalIgnoreCase))
                {
                    BatteryAge = XmlConvert.ToDouble(node.InnerText);
                }
                else if (node.Name.Equals(StrbatteryManufacturer, StringComparison.OrdinalIgnoreCase))
                {
                    BatteryManufacturer = node.InnerText;
                }
                else if (node.Name.Equals(StrbatteryNotes, StringComparison.OrdinalIgnoreCase))
                {
                    BatteryNotes = node.InnerText;
                }
                else if (node.Name.Equals(StrcellReaderSerial, StringComparison.OrdinalIgnoreCase))
                {
                    CellReaderSerial = XmlConvert.ToUInt32(node.InnerText);
                }
                else if (node.Name.Equals(StrchargerSerial, StringComparison.OrdinalIgnoreCase))
                {
                    ChargerSerial = XmlConvert.ToUInt32(node.InnerText);
                }
                else if (node.Name.Equals(StrtestType, StringComparison.OrdinalIgnoreCase))
                {
                    // TestTypeData.FromXml returns null for an unknown test name, and TypeData is
                    // then null.
                    TypeData = TestTypeData.FromXml(node);
                }
                else if (node.Name.Equals(StrtestCutoffV, StringComparison.OrdinalIgnoreCase))
                {
                    TestCutoffVolts = XmlConvert.ToSingle(node.InnerText);
                }
                else if (node.Name.Equals(StrtestedCapacity, StringComparison.OrdinalIgnoreCase))
                {
                    TestedCapacity = XmlConvert.ToSingle(node.InnerText);
                }
                else if (node.Name.Equals(StrpowerCapacity, StringComparison.OrdinalIgnoreCase))
                {
                    PowerCapacity = XmlConvert.ToSingle(node.InnerText);
                }
                else if (node.Name.Equals(StrtestTime, StringComparison.OrdinalIgnoreCase))
                {
                    TestTime = XmlConvert.ToInt32(node.InnerText);
                }
                else if (node.Name.Equals(StrstopReason, StringComparison.OrdinalIgnoreCase))
                {
                    // A stop reason saved as Pass is read as PassLowV. Any other text must be a
                    // StopReasons member name.
                    if (node.InnerText == "Pass")
                    {
                        WhyStop = StopReasons.PassLowV;
                    }
                    else
                    {
                        // Enum.Parse throws for an unknown name, which aborts the load.
                        WhyStop = (StopReasons)Enum.Parse(typeof(StopReasons), node.InnerText);
                    }
                }
                else if (node.Name.Equals(Strhide, StringComparison.OrdinalIgnoreCase))
                {
                    _hide = XmlConvert.ToBoolean(node.InnerText);
                }
                else if (node.Name.Equals(StrLineColor, StringComparison.OrdinalIgnoreCase))
                {
                    // Overlay tests drop the saved color and keep Color.Empty.
                    if (isOverlay)
                    {
                        LineColor = Color.Empty;
                    }
                    else
                    {
                        // Stored as the color's 32-bit ARGB integer, the form ToXml writes with
                        // ToArgb.
                        LineColor = Color.FromArgb(XmlConvert.ToInt32(node.InnerText));
                    }
                }
                else if (node.Name.Equals(StrLinePattern, StringComparison.OrdinalIgnoreCase))
                {
                    LinePattern = (CBALinePattern)Enum.Parse(typeof(CBALinePattern), node.InnerText);
                }
                else if (node.Name.Equals(StrpowerAmpType, StringComparison.OrdinalIgnoreCase))
                {
                    // An unreadable amp type is logged and replaced with NoAmp instead of failing
                    // the load. GetAmplifierGain then returns 1 for it unless the global override
                    // is set.
                    try
                    {
                        PowerAmpType = (PowerAmpType)Enum.Parse(typeof(PowerAmpType), node.InnerText);
                    }
                    catch
                    {
                        Program.g_Logger.WriteLine("Couldn't parse PowerAmpType");
                        PowerAmpType = PowerAmpType.NoAmp;
                    }
                }
                else if (node.Name.Equals(Strnotes, StringComparison.OrdinalIgnoreCase))
                {
                    // Notes and samples are appended to the existing lists, so a fresh instance
                    // starts them empty.
                    LoadNotes(node);
                }
                else if (node.Name.Equals(Strsamples, StringComparison.OrdinalIgnoreCase))
                {
                    LoadSamples(node);
                }
                else if (node.Name.Equals(StrcellSamples, StringComparison.OrdinalIgnoreCase))
                {
                    LoadCellSamples(node);
                }
            }

            if (TypeData is PowerProfileTestTypeData)
            {
                // Previously we didn't save notes down for power profile (before 3.3.1),
                // so we back fill them as best we can
                PopulatePowerProfileNotes();
            }
        }

        /// <summary>
        /// Adds one voltage note per sample, with the sample voltage and a V suffix as text, unless
        /// some note is already a voltage note. It uses the main form's font, so Program.g_frmMain
        /// must exist when a power-profile test is loaded.
        /// </summary>
        private void PopulatePowerProfileNotes()
        {
            bool hasVoltageNote = false;
            foreach (NoteData note in Notes)
            {
                // ORed together, so one voltage note anywhere is enough to skip the back-fill.
                hasVoltageNote |= note.VoltageNote;
            }

            if (!hasVoltageNote)
            {
                // No voltage notes are present, create them for each point
                for (int i = 0; i < Samples.Count; i++)
                {
                    TestInfo.CBASample sample = Samples[i];
                    // PointIndex ties each note to its sample by position in Samples.
                    NoteData note = new NoteData(new Font(Program.g_frmMain.Font, FontStyle.Regular))
                    {
                        Text = sample.Voltage.ToString() + " V",
                        PointIndex = i,
                        VoltageNote = true
                    };
                    Notes.Add(note);
                }
            }
        }

        /// <summary>
        /// Only children named exactly Note become notes. This comparison is case-sensitive, unlike
        /// the other loaders.
        /// </summary>
        private void LoadNotes(XmlNode notesNode)
        {
            foreach (XmlNode node in notesNode.ChildNodes)
            {
                if (node.Name == Strnote)
                {
                    Notes.Add(LoadNote(node));
                }
            }
        }

        /// <summary>
        /// Builds a note from its child elements. Missing children leave NoteData's own values. The
        /// font element's attributes are optional, with the defaults shown below.
        /// </summary>
        private static NoteData LoadNote(XmlNode noteNode)
        {
            // The font starts null and is set only if a NoteFont child is present.
            NoteData output = new NoteData(null);
            foreach (XmlNode node in noteNode.ChildNodes)
            {
                if (node.Name.Equals(StrnoteAttachPoint, StringComparison.OrdinalIgnoreCase))
                {
                    output.PointIndex = XmlConvert.ToInt32(node.InnerText);
                }
                else if (node.Name.Equals(StrnoteText, StringComparison.OrdinalIgnoreCase))
                {
                    output.Text = node.InnerText;
                }
                else if (node.Name.Equals(StrnoteFont, StringComparison.OrdinalIgnoreCase))
                {
                    // Missing name, size or style fall back to the defaults given here: the shown
                    // name, 9 points and regular style.
                    string name = node.Attributes[StrnoteFontName] != null
                        ? node.Attributes[StrnoteFontName].Value
                        : "Segoe UI";
                    float size = node.Attributes[StrnoteFontSize] != null
                        ? XmlConvert.ToSingle(node.Attributes[StrnoteFontSize].Value)
                        : 9.0f;
                    // The style is stored as the integer value of the FontStyle flags, so combined
                    // styles such as bold italic survive a save and reload.
                    FontStyle style = (FontStyle)(node.Attributes[StrnoteFontStyle] != null
                                       ? XmlConvert.ToInt32(node.Attributes[StrnoteFontStyle].Value)
                                       : (int)FontStyle.Regular);
                    Font font = new Font(name, size, style);
                    output.Font = font;
                }
                else if (node.Name.Equals(StrnoteForeColor, StringComparison.OrdinalIgnoreCase))
                {
                    output.ForeColor = StringToColor(node.InnerText);
                }
                else if (node.Name.Equals(StrnoteBackColor, StringComparison.OrdinalIgnoreCase))
                {
                    output.BackColor = StringToColor(node.InnerText);
                }
                else if (node.Name.Equals(StrnoteRounding, StringComparison.OrdinalIgnoreCase))
                {
                    output.Rounding = XmlConvert.ToInt32(node.InnerText);
                }
                else if (node.Name.Equals(StrnoteCompass, StringComparison.OrdinalIgnoreCase))
                {
                    output.Compass = (CBACompass)XmlConvert.ToInt32(node.InnerText);
                }
                else if (node.Name.Equals(StrnoteOffset, StringComparison.OrdinalIgnoreCase))
                {
                    output.Offset = XmlConvert.ToInt32(node.InnerText);
                }
                else if (node.Name.Equals(StrVoltageNote, StringComparison.OrdinalIgnoreCase))
                {
                    output.VoltageNote = XmlConvert.ToBoolean(node.InnerText);
                }
            }

            return output;
        }

        /// <summary>
        /// Parses one attribute with XmlConvert. On failure it adds a UserMessage entry, naming the
        /// attribute and its bad value, to the exception's Data and rethrows. The attribute must
        /// exist, so callers check optional attributes before calling.
        /// </summary>
        private double _LoadSamplesToDouble(XmlAttributeCollection atts, string key)
        {
            double output = 0;
            try
            {
                output = XmlConvert.ToDouble(atts[key].Value);
            }
            catch (Exception e)
            {
                e.Data.Add("UserMessage", "Error parsing test file, \"" + key + "\" \"" + atts[key].Value + "\" is not a valid format.");
                // throw without an operand keeps the original stack trace.
                throw;
            }
            return output;
        }

        /// <summary>
        /// Accepts two sample layouts. Long-named Sample elements carry Time, Voltage and optional
        /// Current and Temperature. Short S elements carry T, V, C and Tp, all required. ToXml
        /// writes only the short form. Other child elements are skipped.
        /// </summary>
        private void LoadSamples(XmlNode samplesNode)
        {
            foreach (XmlNode node in samplesNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case Strsample:
                        {
                            XmlAttributeCollection atts = node.Attributes;

                            double sampleTime = _LoadSamplesToDouble(atts, StrsampleTime);
                            double voltage = _LoadSamplesToDouble(atts, StrsampleVoltage);
                            // A missing current reads as 0 and a missing temperature as 999, which
                            // the exports print as 0.
                            double current = atts[StrsampleCurrent] != null ? _LoadSamplesToDouble(atts, StrsampleCurrent) : 0;
                            double temperature = atts[StrsampleTemp] != null ? _LoadSamplesToDouble(atts, StrsampleTemp) : 999;

                            // If the first long-form sample is after time 0, a copy of it at time
                            // 0 is added first, so the series starts at zero. Example: a first
                            // sample at 1.5 s yields samples at 0 and 1.5 s with the same
                            // readings.
                            if (Samples.Count == 0 && sampleTime > 0)
                            {
                                Samples.Add(new IXMENEX.TestInfo.CBASample(0, voltage, current, temperature));
                            }

                            Samples.Add(new IXMENEX.TestInfo.CBASample(sampleTime, voltage, current, temperature));
                            break;
                        }
                    // The short form has no time-zero padding and no optional attributes.
                    case Strsample2:
                        {
                            XmlAttributeCollection atts = node.Attributes;

                            double sampleTime = _LoadSamplesToDouble(atts, StrsampleTime2);
                            double voltage = _LoadSamplesToDouble(atts, StrsampleVoltage2);
                            double current = _LoadSamplesToDouble(atts, StrsampleCurrent2);
                            double temperature = _LoadSamplesToDouble(atts, StrsampleTemp2);

                            Samples.Add(new IXMENEX.TestInfo.CBASample(sampleTime, voltage, current, temperature));
                            break;
                        }
                    default:
                        // Unrecognized node type
                        break;
                }
            }
        }

        /// <summary>
        /// Flattens every attribute of every child into CellSamples in document order. When each
        /// child has BatteryCells attributes, sample i's cells land at indexes i * BatteryCells
        /// onward. Double.Parse here and ToString on the writing side both use the current culture,
        /// unlike the XmlConvert used for the other values.
        /// </summary>
        private void LoadCellSamples(XmlNode cellSamplesNode)
        {
            for (int i = 0; i < cellSamplesNode.ChildNodes.Count; i++)
            {
                XmlNode node = cellSamplesNode.ChildNodes[i];
                for (int cell = 0; cell < node.Attributes.Count; cell++)
                {
                    // Attribute names are not checked; only their order determines which cell a
                    // value belongs to.
                    CellSamples.Add(Double.Parse(node.Attributes[cell].InnerText));
                }
            }
        }

        /// <summary>
        /// Writes the whole test under toNode: the Name attribute, the scalar fields as child
        /// elements, then the test-type element, notes, samples and cell samples. Computed
        /// AverageVoltage and InternalResistance are written as well, although FromXml does not
        /// read them back. Writing also records the Samples and CellSamples elements as targets for
        /// later AddSample and AddCellSample calls.
        /// </summary>
        public void ToXml(XmlNode toNode)
        {
            // Name is an attribute, not a child element, matching FromXml.
            XmlAttribute nameAttribute = toNode.OwnerDocument.CreateAttribute(Strname);
            nameAttribute.Value = Name;
            toNode.Attributes.Append(nameAttribute);

            CreateChildNode(toNode, StrDescription, Description);
            // Local-time serialization, which FromXml reads back in the same mode.
            CreateChildNode(toNode, StrDateStarted, XmlConvert.ToString(DateStarted, XmlDateTimeSerializationMode.Local));
            CreateChildNode(toNode, StrSampleRate, XmlConvert.ToString(SampleRate));
            CreateChildNode(toNode, StrbatteryType, Enum.GetName(typeof(BatteryType), BatteryType));
            CreateChildNode(toNode, StrbatteryCapacity, XmlConvert.ToString(BatteryCapacity));
            CreateChildNode(toNode, StrbatteryVoltage, XmlConvert.ToString(BatteryVoltage));
            CreateChildNode(toNode, StrbatteryCells, XmlConvert.ToString(BatteryCells));
            CreateChildNode(toNode, StrbatteryWeight, XmlConvert.ToString(BatteryWeight));
            CreateChildNode(toNode, StrbatteryAge, XmlConvert.ToString(BatteryAge));
            CreateChildNode(toNode, StrbatteryManufacturer, BatteryManufacturer);
            CreateChildNode(toNode, StrbatteryNotes, BatteryNotes);
            CreateChildNode(toNode, StrchargerSerial, XmlConvert.ToString(ChargerSerial));
            CreateChildNode(toNode, StrcellReaderSerial, XmlConvert.ToString(CellReaderSerial));
            CreateChildNode(toNode, StrtestCutoffV, XmlConvert.ToString(TestCutoffVolts));
            CreateChildNode(toNode, StrtestedCapacity, XmlConvert.ToString(TestedCapacity));
            CreateChildNode(toNode, StrpowerCapacity, XmlConvert.ToString(PowerCapacity));
            CreateChildNode(toNode, StrtestTime, XmlConvert.ToString(TestTime));
            CreateChildNode(toNode, StrstopReason, Enum.GetName(typeof(StopReasons), WhyStop));
            // Only the user-set flag is saved. HideLegend is derived from the test state.
            CreateChildNode(toNode, Strhide, XmlConvert.ToString(_hide));
            // The ARGB integer, which FromXml reads back with Color.FromArgb.
            CreateChildNode(toNode, StrLineColor, XmlConvert.ToString(LineColor.ToArgb()));
            CreateChildNode(toNode, StrLinePattern, LinePattern.ToString());
            CreateChildNode(toNode, StrpowerAmpType, Enum.GetName(typeof(PowerAmpType), PowerAmpType));
            CreateChildNode(toNode, StrStalledMilliseconds, XmlConvert.ToString(StalledMilliseconds));
            CreateChildNode(toNode, StraverageVoltage, XmlConvert.ToString(AverageVoltage));
            // InternalResistance() reads the halfway sample or, for a two-tier test, its stored
            // final value.
            CreateChildNode(toNode, StrinternalResistance, XmlConvert.ToString(InternalResistance()));

            // PopTestType calls ToXml on TypeData, so TypeData must be set before saving.
            PopTestType(CreateChildNode(toNode, StrtestType, null));
            CreateNotes(CreateChildNode(toNode, Strnotes, null));
            // Locking the list object only excludes other code that locks the same list object.
            lock (Samples)
            {  // Something is causing changes to this while graph view is displaying its points.... !
                CreateSamples(CreateChildNode(toNode, Strsamples, null));
                CreateCellSamples(CreateChildNode(toNode, StrcellSamples, null));
            }
        }

        /// <summary>
        /// Fills the TestType element with the Name attribute and the type's settings.
        /// </summary>
        private void PopTestType(XmlNode testTypeNode)
        {
            TypeData.ToXml(testTypeNode);
        }

        private void CreateNotes(XmlNode notesNode)
        {
            foreach (IXMENEX.NoteData note in Notes)
            {
                CreateNoteNode(notesNode, note);
            }
        }

        /// <summary>
        /// Writes one note's fields as child elements and its font as attributes of a NoteFont
        /// element. A node with no owner document is skipped. note.Font must be set, because its
        /// properties are read unconditionally.
        /// </summary>
        private static void CreateNoteNode(XmlNode notesNode, NoteData note)
        {

            if (notesNode.OwnerDocument == null)
                return;
            XmlNode noteNode = notesNode.OwnerDocument.CreateNode(XmlNodeType.Element, Strnote, null);
            notesNode.AppendChild(noteNode);

            XmlNode node = notesNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrnoteAttachPoint, null);
            node.InnerText = XmlConvert.ToString(note.PointIndex);
            noteNode.AppendChild(node);

            node = notesNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrnoteText, null);
            node.InnerText = note.Text;
            noteNode.AppendChild(node);

            node = notesNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrnoteForeColor, null);
            node.InnerText = ColorToString(note.ForeColor);
            noteNode.AppendChild(node);

            node = notesNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrnoteBackColor, null);
            node.InnerText = ColorToString(note.BackColor);
            noteNode.AppendChild(node);

            node = notesNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrnoteRounding, null);
            node.InnerText = XmlConvert.ToString(note.Rounding);
            noteNode.AppendChild(node);

            node = notesNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrnoteCompass, null);
            node.InnerText = XmlConvert.ToString((int)note.Compass);
            noteNode.AppendChild(node);

            node = notesNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrnoteOffset, null);
            node.InnerText = XmlConvert.ToString(note.Offset);
            noteNode.AppendChild(node);

            node = notesNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrVoltageNote, null);
            node.InnerText = XmlConvert.ToString(note.VoltageNote);
            noteNode.AppendChild(node);

            XmlNode fontNode = notesNode.OwnerDocument.CreateNode(XmlNodeType.Element, StrnoteFont, null);
            noteNode.AppendChild(fontNode);

            // Set atts for fontNode
            XmlAttribute nameAttribute = notesNode.OwnerDocument.CreateAttribute(StrnoteFontName);
            nameAttribute.Value = note.Font.Name;
            fontNode.Attributes.Append(nameAttribute);

            XmlAttribute fontSizeAttribute = notesNode.OwnerDocument.CreateAttribute(StrnoteFontSize);
            // Saves SizeInPoints. LoadNote passes the size to the Font constructor, whose default
            // unit is points, so the size survives a save and reload.
            fontSizeAttribute.Value = XmlConvert.ToString(note.Font.SizeInPoints);
            fontNode.Attributes.Append(fontSizeAttribute);

            XmlAttribute fontStyleAttribute = notesNode.OwnerDocument.CreateAttribute(StrnoteFontStyle);
            fontStyleAttribute.Value = XmlConvert.ToString((int)note.Font.Style);
            fontNode.Attributes.Append(fontStyleAttribute);
        }

        /// <summary>
        /// Writes red, green, blue, then alpha, each as two hex digits; StringToColor reads the
        /// same order. Example: opaque red is FF0000FF.
        /// </summary>
        private static String ColorToString(Color c)
        {
            return String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.R, c.G, c.B, c.A);
        }

        /// <summary>
        /// Reads the RRGGBBAA text written by ColorToString. Strings shorter than eight characters
        /// give black, and non-hex characters throw FormatException. Example: 0000FF80 is blue with
        /// alpha 0x80.
        /// </summary>
        private static Color StringToColor(String s)
        {
            if (s.Length < "FFFFFFFF".Length)
                return Color.Black;

            byte r = Byte.Parse(s.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            byte g = Byte.Parse(s.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            byte b = Byte.Parse(s.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            byte a = Byte.Parse(s.Substring(6, 2), System.Globalization.NumberStyles.AllowHexSpecifier);


            // Color.FromArgb takes alpha first, so the parsed bytes are reordered here.
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Records the element first, so samples added later through AddSample go into the same
        /// element, then writes the samples held now.
        /// </summary>
        private void CreateSamples(XmlNode samplesNode)
        {
            SamplesNode = samplesNode;

            foreach (CBASample sample in Samples)
            {
                CreateSampleNode(samplesNode, sample);
            }
        }

        /// <summary>
        /// Writes one S element with T, V, C and Tp attributes. Time is rounded to three decimals;
        /// the other values are written at full precision.
        /// </summary>
        private static void CreateSampleNode(XmlNode samplesNode, CBASample sample)
        {
            if (samplesNode.OwnerDocument == null)
                return;

            XmlNode node = samplesNode.OwnerDocument.CreateNode(XmlNodeType.Element, Strsample2, null);

            XmlAttribute attr = samplesNode.OwnerDocument.CreateAttribute(StrsampleTime2);
            // Rounding applies only to the saved text; the in-memory sample keeps its full time.
            attr.Value = XmlConvert.ToString(Math.Round(sample.Time, 3));
            node.Attributes.Append(attr);

            attr = samplesNode.OwnerDocument.CreateAttribute(StrsampleVoltage2);
            attr.Value = XmlConvert.ToString(sample.Voltage);
            node.Attributes.Append(attr);

            attr = samplesNode.OwnerDocument.CreateAttribute(StrsampleCurrent2);
            attr.Value = XmlConvert.ToString(sample.Current);
            node.Attributes.Append(attr);

            attr = samplesNode.OwnerDocument.CreateAttribute(StrsampleTemp2);
            attr.Value = XmlConvert.ToString(sample.Temperature);
            node.Attributes.Append(attr);

            samplesNode.AppendChild(node);
        }

        /// <summary>
        /// Adds to the list first. The XML copy is written only after ToXml has recorded
        /// SamplesNode.
        /// </summary>
        internal void AddSample(CBASample sample)
        {
            Samples.Add(sample);

            if (SamplesNode != null)
            {
                // appending to xml so that we can save as we go (e.g in case of crash)
                CreateSampleNode(SamplesNode, sample);
            }
        }

        /// <summary>
        /// Removes count samples starting at index, after checking that both ends fall within
        /// 0..Count; otherwise throws IndexOutOfRangeException. Only the in-memory list changes;
        /// elements already appended under SamplesNode stay.
        /// </summary>
        internal void RemoveSampleRange(int index, int count)
        {
            if (index < 0 || index > Samples.Count)
                throw new IndexOutOfRangeException();
            if (index + count < 0 || index + count > Samples.Count)
                throw new IndexOutOfRangeException();

            Samples.RemoveRange(index, count);
        }

        /// <summary>
        /// Records the element for AddCellSample, then writes one C element per sample, with
        /// attributes C1 to Cn for BatteryCells cells. Values come from the flat list at i *
        /// BatteryCells + cell; for example, with 3 cells, sample 2 uses entries 6, 7 and 8.
        /// </summary>
        private void CreateCellSamples(XmlNode cellSamplesNode)
        {
            CellSamplesNode = cellSamplesNode;
            // Returning early still leaves CellSamplesNode recorded, so AddCellSample can append
            // later.
            if (cellSamplesNode.OwnerDocument == null || CellSamples.Count < Samples.Count)
                return; // No cell data yet - ok

            for (int i = 0; i < Samples.Count; i++)
            {
                // The element name C and the attribute names C1..Cn are literal strings here, not
                // shared constants. LoadCellSamples reads attributes by position, not by name.
                XmlNode node = cellSamplesNode.OwnerDocument.CreateNode(XmlNodeType.Element, "C", null);
                for (int cell = 0; cell < BatteryCells; cell++)
                {
                    XmlAttribute attr = cellSamplesNode.OwnerDocument.CreateAttribute("C" + (cell + 1).ToString());
                    attr.InnerText = CellSamples[i * BatteryCells + cell].ToString();
                    node.Attributes.Append(attr);
                }
                cellSamplesNode.AppendChild(node);
            }
        }

        /// <summary>
        /// Same element layout as CreateCellSamples, for one sample's cell values.
        /// </summary>
        private static void CreateCellSampleNode(XmlNode cellsNode, double[] p)
        {
            XmlNode node = cellsNode.OwnerDocument.CreateNode(XmlNodeType.Element, "C", null);
            for (int i = 0; i < p.Length; i++)
            {
                XmlAttribute attr = cellsNode.OwnerDocument.CreateAttribute("C" + (i + 1).ToString());
                attr.InnerText = p[i].ToString();
                node.Attributes.Append(attr);
            }

            cellsNode.AppendChild(node);
        }

        /// <summary>
        /// Copies the first BatteryCells values from p, so p must hold at least that many. Appends
        /// them to CellSamples and to the CellSamples element; CellSamplesNode must already have
        /// been set by ToXml.
        /// </summary>
        internal void AddCellSample(double[] p)
        {
            double[] p2 = new double[BatteryCells];
            for (int i = 0; i < BatteryCells; i++)
                p2[i] = p[i];

            CellSamples.AddRange(p2);
            CreateCellSampleNode(CellSamplesNode, p2);
        }

        private XmlNode CreateChildNode(XmlNode parentNode, string nodeName, string nodeValue)
        {
            XmlNode subNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, nodeName, null);
            if (!String.IsNullOrEmpty(nodeValue))
            {
                subNode.InnerText = nodeValue;
            }
            parentNode.AppendChild(subNode);

            return subNode;
        }

        /// <summary>
        /// Deep copy made by saving this test to a temporary document and loading it back. The copy
        /// holds exactly what ToXml writes. Fields that are not serialized, such as duty-cycle
        /// state, two-tier phase flags and manual-current flags, take their constructor defaults in
        /// the copy.
        /// </summary>
        public Object Clone()
        {
            // A separate document, so the copy's nodes are not shared with any document this test
            // was saved to before.
            XmlDocument tempDoc = new XmlDocument();
            tempDoc.AppendChild(tempDoc.CreateXmlDeclaration("1.0", "utf-8", "yes"));
            XmlNode matchNode = tempDoc.AppendChild(tempDoc.CreateElement("Root"));
            XmlNode samplesNode = SamplesNode, cellSamplesNode = CellSamplesNode;
            ToXml(matchNode);
            // ToXml has just repointed this test's SamplesNode and CellSamplesNode at elements
            // inside tempDoc: the copy gets those, the original gets its own back. Passing false
            // for isOverlay keeps the saved line color in the copy.
            TestInfo testCopy = new TestInfo(matchNode, false);
            testCopy.CellSamplesNode = this.CellSamplesNode;
            testCopy.SamplesNode = this.SamplesNode;
            SamplesNode = samplesNode;
            CellSamplesNode = cellSamplesNode;

            // BaseName is not serialized, so it is copied directly.
            testCopy.BaseName = this.BaseName;

            return testCopy;
        }

        /// <summary>
        /// One reading: time in seconds from the start, voltage, current and temperature. The
        /// private setters fix all four at construction.
        /// </summary>
        public class CBASample
        {
            public CBASample(double time, double voltage, double current, double temperature)
            {
                Time = time;
                Voltage = voltage;
                Current = current;
                Temperature = temperature;
            }

            public double Time { get; private set; }
            public double Voltage { get; private set; }
            public double Current { get; private set; }
            public double Temperature { get; private set; }

            /// <summary>
            /// Text with thousands separators and up to three decimals; for example, a time of
            /// 1234.5 shows as t=1,234.5.
            /// </summary>
            public override string ToString()
            {
                string format = "#,###.###";
                return ("(t=" + Time.ToString(format) + ", V=" + Voltage.ToString(format) +
                    ", C=" + Current.ToString(format) + ", T=" + Temperature.ToString(format) + ")");
            }

        }
    }


}
