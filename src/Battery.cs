/*
 * Models a battery or supply as a chemistry type, a cell count and a capacity, and derives
 * pack-level values from a per-instance table of per-cell properties. Every derived getter indexes
 * that table by the integer value of the current BatteryType, so the order of the table rows must
 * match the order of the enum. Voltages scale linearly with the cell count, and peak load current
 * scales with capacity. The summary strings combine both with the table name. PASS and FAIL are
 * thresholds clamped against capacity and against each other, so the order in which they are set
 * changes what is stored.
 */
using System.Xml.Serialization;

namespace IXMENEX
{
    using System;

    internal class Battery
    {
        /// <summary>
        /// Builds the table before any getter can read it; PASS and FAIL keep their default of
        /// zero.
        /// </summary>
        public Battery(BatteryType Type)
        {
            InitBatteryData();
            m_BatteryType = Type;
            m_NumCells = 4;
            m_Capacity = 1.0;
        }

        private void InitBatteryData()
        {
            // Columns are name, nominal cell voltage, minimum cell voltage, a peak load current
            // factor that is multiplied by capacity, and charge float voltage. A row with zero in
            // the last column gives a zero ChargeFloatVoltage for any cell count.
            m_BatteryData = new[]
                                {	//Stock Units, sorted as per enum BatteryType in BatteryDef.cs (public facing list of battery types available to the operator)
                                    new BatteryProp("Lead Acid",		2.1 ,	1.75 ,	5.00 ,	2.45 ),
                                    new BatteryProp("NiCd",				1.2 ,	1.10 ,	20.0 ,	1.45 ),
                                    new BatteryProp("NiMH",				1.2 ,	1.00 ,	5.00 ,	1.60 ),
                                    new BatteryProp("Li-ion",			3.6 ,	3.10 ,	2.00 ,	4.25 ),
                                    new BatteryProp("Carbon-Zinc",		1.5 ,	0.90 ,	20.0 ,	1.50 ),
                                    new BatteryProp("Alkaline",			1.5 ,	1.10 ,	0.50 ,	1.65 ),
                                    new BatteryProp("Li-poly",			3.7 ,	3.20 ,	2.00 ,	4.20 ),
                                    new BatteryProp("LiFePO4",			3.2 ,	2.50 ,	10.0 ,	3.80 ),
                                    new BatteryProp("LiMnO2",			2.8 ,	2.00 ,	5.00 ,	3.30 ),
                                    new BatteryProp("Li4Ti5O12",		2.4 ,	1.80 ,	1.00 ,	2.70 ),
                                    new BatteryProp("LiMn2O4",			3.75 ,	3.00 ,	1.00 ,	4.10 ),
                                    new BatteryProp("LiNiMnCoO2",		3.65 ,	3.00 ,	1.00 ,	3.65 ),
                                    new BatteryProp("LiNiCoAIO2",		3.60 ,	3.00 ,	1.00 ,	4.00 ),
                                    new BatteryProp("LiCoO2",			3.60 ,	3.00 ,	1.00 ,	4.20 ),
                                    new BatteryProp("Na-ion",			3.70 ,	1.50 ,	3.00 ,	3.85 ),
                                    new BatteryProp("AGM",				2.14 ,	1.75 ,	5.00 ,	2.25 ),
                                    new BatteryProp("Nickel-Zinc",      1.65 ,  1.30 ,   2.00 ,  0 ),
                                    new BatteryProp("LiNiCoAlO2",		3.60 ,	2.90 ,	2.00 ,	4.20 ),
                                    new BatteryProp("Solar Panel",      0.55,   0.33,    0.35,    0 ),
                                    new BatteryProp("Power Supply",     60.0,   0.01,    5.00,    0 ),
                                    new BatteryProp("Zinc-air",         1.40,   0.90,    0.20,    1.40 ),
                                    new BatteryProp("Other/Custom",     3.70 ,	2.80 ,	2.00 ,	3.70 ),
                                }; //Battery Types
        }

        #region Computed Member Values

        /// <summary>
        /// The setter takes any value without checks and does not re-clamp PASS or FAIL, so those
        /// may then exceed a lowered capacity.
        /// </summary>
        public double Capacity
        {
            set
            {
                //Caller must force redraw of chart(s) after calling Capacity(value)
                m_Capacity = value;
            }
            get
            {
                return m_Capacity;
            }
        }


        /// <summary>
        /// Scales the table factor by capacity: the Li-ion factor of 2.00 with Capacity 2.5 gives
        /// 5.0.
        /// </summary>
        public double PeakLoadCurrent
        {
            get
            {
                BatteryProp Prop = m_BatteryData[(int)m_BatteryType];
                return Prop.PeakLoadCurrent * m_Capacity;
            }
        }


        public string ShortSummaryString
        {
            get
            {
                // Below 0.1 the capacity keeps three decimals so small cells do not print as 0.0:
                // 0.05 prints as 0.050, while 2.5 prints as 2.5.
                var Cap = m_Capacity < 0.1 ? m_Capacity.ToString(@"0.000") : m_Capacity.ToString(@"0.0");

                var Prop = m_BatteryData[(int)m_BatteryType];
                // Power Supply and Solar Panel are matched by table name and show only that name;
                // other types read, for example, 4 NiMH cells, 2.5 Ah, with cell in the singular
                // when NumCells is 1.
                return Prop.Name.Equals("Power Supply") || Prop.Name.Equals("Solar Panel")
                    ? Prop.Name
                    : m_NumCells.ToString(@"0") + @" " + Prop.Name + @" " + (m_NumCells == 1 ? @"cell" : @"cells") + @", " + Cap + @" Ah";
            }
        } //ShortSummaryString

        public string ShortestSummaryString
        {
            get
            {
                var Prop = m_BatteryData[(int)m_BatteryType];
                // Same format as ShortSummaryString without the capacity part.
                return Prop.Name.Equals("Power Supply") || Prop.Name.Equals("Solar Panel")
                    ? Prop.Name
                    : m_NumCells.ToString(@"0") + @" " + Prop.Name + @" " + (m_NumCells == 1 ? @"cell" : @"cells");
            }
        }
        //ShortestSummaryString

        public string SummaryString
        {
            get
            {
                var Prop = m_BatteryData[(int)m_BatteryType];
                // Adds nominal pack voltage and capacity, both to two decimals: 4 NiMH cells at
                // 1.2 V give 4 NiMH cells (4.80 V), 1.00 Ah. The supply branch also uses
                // NominalVoltage, so its shown voltage scales with NumCells.
                return Prop.Name.Equals("Power Supply") || Prop.Name.Equals("Solar Panel")
                    ? Prop.Name + " (" + NominalVoltage.ToString("0.00") + " V)"
                    : m_NumCells.ToString(@"0") + @" " + Prop.Name + @" " + (m_NumCells == 1 ? @"cell" : @"cells") + @" (" + NominalVoltage.ToString("0.00") + @" V), " + m_Capacity.ToString("0.00") + @" Ah";
            }
        }

        public string BatteryTypeName
        {
            get
            {
                return m_BatteryData[(int)m_BatteryType].Name;
            }
        }

        /// <summary>
        /// Looks up any type without changing this battery; a value outside the table range throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string GetTypeName(BatteryType Type)
        {
            return m_BatteryData[(int)Type].Name;
        }
        /// <summary>
        /// Gives the same result as BatteryTypeName, reached through the Type property.
        /// </summary>
        public string GetTypeName()
        {
            return m_BatteryData[(int)Type].Name;
        }

        public BatteryType Type
        {
            get
            {
                return m_BatteryType;
            }
        }


        public double MinDischargeVoltage
        {
            get
            {
                BatteryProp Prop = m_BatteryData[(int)m_BatteryType];
                // Pack cut-off voltage: 6 Lead Acid cells at 1.75 V give 10.5 V.
                return ((double)(Prop.MinCellVoltage) * (double)m_NumCells);
            }
        }

        public double NominalVoltage
        {
            get
            {
                BatteryProp Prop = m_BatteryData[(int)m_BatteryType];
                // 6 Lead Acid cells at 2.1 V give 12.6 V.
                return ((double)(Prop.CellVoltage) * (double)m_NumCells);
            }
        }

        public double ChargeFloatVoltage
        {
            get
            {
                BatteryProp Prop = m_BatteryData[(int)m_BatteryType];
                return ((double)(Prop.ChargeFloatVoltage) * (double)m_NumCells);
            }
        }

        /// <summary>
        /// No range check; zero or negative cells make every voltage getter return zero or negative
        /// values.
        /// </summary>
        public int NumCells
        {
            set
            {
                m_NumCells = value;
            }

            get
            {
                return m_NumCells;
            }
        }

        /// <summary>
        /// Rounds Voltage divided by the nominal cell voltage to the nearest whole cell, with a
        /// minimum of 1, and does not store the result. For Lead Acid, 12.0 V gives 5.71 + 0.5,
        /// truncated to 6; 0.5 V gives 0, raised to 1.
        /// </summary>
        public int CalculatedCells(double Voltage)
        {
            BatteryProp Prop = m_BatteryData[(int)m_BatteryType];
            // Used for placeholder chart update purposes only, do not use for test calcs
            return Math.Max((int)(Voltage / Prop.CellVoltage + 0.5), 1);
        }

        /// <summary>
        /// Caps at capacity and floors at the current FAIL: with capacity 2.0 and FAIL 0.8, setting
        /// 2.5 stores 2.0, 0.5 stores 0.8 and 1.5 stores 1.5.
        /// </summary>
        public double PASS
        {
            set
            {   // Cannot exceed capacity
                if (value <= m_Capacity)
                {   // Cannot be below FAIL (unless power supply or solar panel, in which case FAIL valued zero and ignored)
                    m_Pass = value >= m_Fail ? value : m_Fail;
                }
                else
                {
                    m_Pass = m_Capacity;
                }
            }
            get
            {
                return m_Pass;
            }
        }

        /// <summary>
        /// Clamped to the stored PASS, so PASS must be set first; because PASS starts at zero, a
        /// positive FAIL set before it is stored as zero.
        /// </summary>
        public double FAIL
        {
            set
            {   // Cannot exceed PASS
                m_Fail = value <= m_Pass ? value : m_Pass;
            }
            get
            {
                return m_Fail;
            }
        }
        #endregion


        #region Member variables

        //Test data
        private BatteryProp[] m_BatteryData;
        //Battery Object members - to be assigned by CBAConfiguration
        private BatteryType m_BatteryType;
        private int m_NumCells;
        private double m_Capacity;
        /// <summary>
        /// Both start at zero; the PASS and FAIL setters clamp against each other and against
        /// m_Capacity.
        /// </summary>
        private double m_Pass;
        private double m_Fail;

        #endregion

        #region Private Nested Class
        /// <summary>
        /// Immutable per-cell property row; every value is fixed by the constructor and exposed
        /// only through getters.
        /// </summary>
        private class BatteryProp
        {
            public BatteryProp(string Name, double CellVoltage, double MinCellVoltage, double PeakLoadCurrent,
                               double ChargeFloatVoltage)
            {
                m_Name = Name;
                m_CellVoltage = CellVoltage;
                m_MinCellVoltage = MinCellVoltage;
                m_PeakLoadCurrent = PeakLoadCurrent;
                m_ChargeFloatVoltage = ChargeFloatVoltage;
            }

            private string m_Name;
            private double m_CellVoltage;
            private double m_MinCellVoltage;
            private double m_PeakLoadCurrent;
            private double m_ChargeFloatVoltage;

            #region Properties (Public)

            public string Name
            {
                get
                {
                    return m_Name;
                }
            }

            public double CellVoltage
            {
                get
                {
                    return m_CellVoltage;
                }
            }

            public double ChargeFloatVoltage
            {
                get
                {
                    return m_ChargeFloatVoltage;
                }
            }

            public double MinCellVoltage
            {
                get
                {
                    return m_MinCellVoltage;
                }
            }

            public double PeakLoadCurrent
            {
                get
                {
                    return m_PeakLoadCurrent;
                }
            }
            #endregion
        }
        #endregion
    }

}
