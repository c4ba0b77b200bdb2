using System;
using System.Collections.Generic;
using System.IO;

namespace IXMENEX
{
    /// <summary>
    /// Reader of version 1 (.bt1) binary test files. Layout, all little-endian:
    /// header Int32 1 (format), Int32 test count, Int32 4 (bytes per sample voltage);
    /// then per test: Name, Description (BinaryReader strings), TestDate (Int64 ticks),
    /// battery Type (Int32), Capacity, NominalVoltage (Double), NumCells (Int32),
    /// MinDischargeVoltage, DischargeRate, CalcCapacity (Double), sample count (Int32),
    /// then per sample Num (Int32, seconds) and Voltage (Single).
    /// </summary>
    public class V1Doc
    {
        public List<V1Test> Tests { get; private set; }

        public V1Doc(Stream stream)
        {
            Tests = new List<V1Test>();
            BinaryReader r = new BinaryReader(stream);
            int format = r.ReadInt32();
            int count = r.ReadInt32();
            if (format != 1 || count < 0 || r.ReadInt32() != 4)
                throw new ApplicationException("Not a version 1 test file.");
            for (int i = 0; i < count; i++)
                Tests.Add(new V1Test(r));
        }

        public class V1Battery
        {
            public int Type;
            public double Capacity;
            public double NominalVoltage;
            public int NumCells;
            public double MinDischargeVoltage;
        }

        public class V1Sample
        {
            public int Num;
            public double Voltage;
        }

        public class V1Test
        {
            public string Name;
            public string Description;
            public DateTime TestDate;
            public V1Battery Battery = new V1Battery();
            public double DischargeRate;
            public double CalcCapacity;
            public List<V1Sample> Samples = new List<V1Sample>();

            internal V1Test(BinaryReader r)
            {
                Name = r.ReadString();
                Description = r.ReadString();
                TestDate = new DateTime(r.ReadInt64());
                Battery.Type = r.ReadInt32();
                Battery.Capacity = r.ReadDouble();
                Battery.NominalVoltage = r.ReadDouble();
                Battery.NumCells = r.ReadInt32();
                Battery.MinDischargeVoltage = r.ReadDouble();
                DischargeRate = r.ReadDouble();
                CalcCapacity = r.ReadDouble();
                int n = r.ReadInt32();
                for (int i = 0; i < n; i++)
                    Samples.Add(new V1Sample { Num = r.ReadInt32(), Voltage = r.ReadSingle() });
            }
        }
    }
}
