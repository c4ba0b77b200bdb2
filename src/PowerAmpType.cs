using System;
using IXMENEX;

namespace IXMENEX
{
    // /sensors Default "Batt 1 = 30A reading for Batt 1 amp sensor" "Batt 2 = 6A reading for Batt 2 amp sensor"
    // "Load = 30A reading for Load (I) amp sensor"
    //  "Battery Voltage = Voltage reading for Internal Power Supply (V)" "checksum = zero is no error" "Bad count = Sensor1 bad count"

    // ++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++
    //  This was determined by using powerWatcher to open a log   |
    //  file of the data from XCD RX 2000                         |
    //  Batt 1 = 30A reading for Batt 1 amp sensor                |
    //  Batt 2 = Volts reading for monitor volts                  |
    //  Load = 30A reading for Load (I) amp sensor                |
    //  Battery Voltage = Voltage reading for Internal Power      |
    //  Supply (V)                                                |
    //                                                            |
    // The following is wht was observed using various sensors   |
    //                                                            |
    // APS   0, 0, 0  = 30A amps battery and 30A amp load         |
    //       0, 0, 1  = 30A amps battery and 6A amp load          |
    //       0, 1, 1  = 6A amps battery and 6A amp load           |
    //       1, 1, 0  = 6A amps battery and 30A amp load          |
    // .......................................................... |
    //       FullWattage (4000W) = 30A amps battery and 30A amp  |
    //                             load                           |
    //       Double     (2000W) =  30A amps battery and 6A amp   |
    //                             load                           |
    //       Amp2       (1000W) =  6A amps battery and 6A amp    |
    //                             load                           |
    //       Amp1       (1000W) =  6A amps battery and 30A amp   |
    //                             load                           |
    //                                                            |
    // ----------------------------------------------------------+
    public enum PowerAmpType
    {
        /// <summary>
        /// No AmpType is specified.
        /// </summary>
        NA,
        /// <summary>
        /// Specifies that the Power Amp is not installed
        /// </summary>
        NoAmp,
        /// <summary>
        /// Used when there is one smaller (6A) amp installed. The small amp monitors the charging current.
        /// </summary>
        Amp1,
        /// <summary>
        /// Used when there is one smaller (6A) amp installed. The small amp monitors the discharging current.
        /// </summary>
        Amp2,
        /// <summary>
        /// Specifies that there are two 6A amps installed in a Evdarex Battery analyzer. This allows up to 2000W of power to be taken
        /// out of the battery.
        /// </summary>
        /// <remarks>
        /// Prior to firmware 2.0 of the RXC RX-Plus this WattRange was referred to as "Double".
        /// </remarks>
        Watt2000,

        /// <summary>
        /// Specifies thtat there are two 30A amps installed in a Evdarex Battery analyzer. This allows up to 4000W of power to be taken
        /// out of the battery.
        /// </summary>
        /// <remarks>
        /// Prior to firmware 2.0 of the RXC RX-Plus this WattRange was referred to as "Full".
        /// </remarks>
        Watt4000 = 8
    };
}
