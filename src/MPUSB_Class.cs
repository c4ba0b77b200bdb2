/*
 * Two plain value structs, each pairing an Int16 with a floating-point value. Their constructors
 * set both fields, and they perform no lookup themselves.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    using Drawing = System.Drawing;

    public struct CurrentLookup
    {
        public Int16 PwValue;
        public Double Amps;
        public CurrentLookup(Int16 pwValue, Double amps)
        {
            PwValue = pwValue;
            Amps = amps;
        }
    }

    public struct ExtTempLookup
    {
        public float TempF;
        public Int16 RawValue;
        public ExtTempLookup(float tempF, Int16 rawValue)
        {
            TempF = tempF;
            RawValue = rawValue;
        }
    }
}
