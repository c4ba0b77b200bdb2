namespace IXMENEX
{
   /// <summary>
    ///    <para>
    ///       The battery chemistries supported by the Evdarex Battery Analyzer
    ///    </para>
    /// </summary>
    /// <remarks>
    ///    <para>
    ///       This value controls the way the Evdarex Battery Analyzer tests the battery.
    ///       If the value entered is not appropriate for this battery, incorrect results may occur.
    ///    </para>
    ///    <para>
    ///       The specific values associated with each chemistry, as well as the default values for each chemistry can
    ///       be found in Appendix A of the <u>Evdarex Library Reference Manual</u>.
    ///    </para>
    /// </remarks>
    /// <seealso cref="P:VELVATIX.Settings.TestProperties.BatteryType" />
    public enum BatteryType
    {
        /// <summary>
        ///    Specifies that the battery analyzer is connected to a lead acid battery.
        ///    The typical (average) discharge voltage per cell is 2.0 V.
        /// </summary>
        LeadAcid = 0,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to a NiCd battery.
        ///    The typical (average) discharge voltage per cell is 1.2 V.
        /// </summary>
        NiCd,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to a NiMh battery.
        ///    The typical (average) discharge voltage per cell is 1.2 V.
        /// </summary>
        NiMh,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to a Li-ion battery.
        ///    This indicates that the battery uses either Li-Co, Li-Mn, Li-Ni, etc.
        ///    The typical (average) discharge voltage per cell is 3.6 V.
        /// </summary>
        LiIon,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to a Carbon zinc battery.
        ///    The typical (average) discharge voltage per cell is 1.5 V.
        /// </summary>
        CarbonZinc,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to an Alkaline battery.
        ///    The typical (average) discharge voltage per cell is 1.5 V.
        /// </summary>
        Alkaline,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to a LiPoly battery.
        ///    The typical (average) discharge voltage per cell is 3.7 V.
        /// </summary>
        LiPoly,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to a Lithium iron phosphate battery.
        ///    The typical (average) discharge voltage per cell is 3.3 V.
        /// </summary>
        LiFePO4,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to a Li-ion manganese battery.
        ///    This indicates that the battery uses Lithium Manganese Oxide (LiMn2O4 or Li-Mn).
        ///    The typical (average) discharge voltage per cell is 3.7 V.
        /// </summary>
        LiMnO2,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to a Li-Titanate (LTO) battery.
        ///    The typical (average) discharge voltage per cell is 2.3 V.
        /// </summary>
        Li4Ti5O12,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to a LMO battery.
        ///    The typical (average) discharge voltage per cell is 3.7 V.
        /// </summary>
        LiMn2O4,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to a LMO (NMC variant) battery.
        ///    The typical (average) discharge voltage per cell is 3.7 V.
        /// </summary>
        LiNiMnCoO2,

        /// <summary>
        ///    Specifies that the battery analyzer is connected to a Lithium Nickel Cobalt Aluminum Oxide battery.
        ///    The typical (average) discharge voltage per cell is 3.6 V.
        /// </summary>
        LiNiCoAIO2,
        /// <summary>
        ///    Specifies that the battery analyzer is connected to a Li-ion cobalt battery.
        ///    This indicates that the battery uses Lithium Cobalt Oxide (LiCoO2 or Li:Co).
        ///    The typical (average) discharge voltage per cell is 3.6 V.
        /// </summary>
        LiCoO2,
        /// <summary>
        ///    Specifies that the battery analyzer is connected to a Sodium Ion battery.
        /// </summary>
        NaIon,
        /// <summary>
        /// Specifies that the battery analyzer is connected to an Absorbent Glass Mat Lead Acid battery.
        /// The typical (average) discharge voltage per cell is 2 V.
        /// </summary>
        AbsorbentGlassMat,
        /// <summary>
        ///    Specifies that the battery analyzer is connected to a Nickel-zinc battery.
        ///    The typical (average) discharge voltage per cell is 1.6 V.
        /// </summary>
        NickelZinc,
        /// <summary>
        /// Specifies that the battery analyzer is connected to a Li-ion NCA battery.
        /// This indicates that the battery uses Lithium Nickel Cobalt Aluminum Oxide (NCA or Li:NiCoAlO2)
        /// The typical (average) discharge voltage per cell is 3.6 V.
        /// </summary>
        LiNiCoAlO2,
        /// <summary>
        ///    Specifies that the battery analyzer is connected to a solar panel.
        /// </summary>
        SolarPanel,
        /// <summary>
        /// Specifies that the battery analyzer is connected to a power supply.
        /// </summary>
        PowerSupply,
        /// <summary>
        /// The battery analyzer is connected to a Zinc air battery.
        /// </summary>
        ZincAir,
        /// <summary>
        /// Specifies that the battery analyzer is connected to an unknown battery type.
        /// For example, the Evdarex Battery Analyzer will calculate the SOH, but not the SOC.
        /// </summary>
        Other
    }
}
