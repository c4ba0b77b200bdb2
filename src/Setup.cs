/*
 * Keeps device name records keyed by serial number, and a list of charger connections. DeviceNames
 * holds names and calibration values for several device kinds and merges each addition with an
 * existing entry of the same kind and serial. It turns into a tab-separated string with ToString
 * and is rebuilt from one with Parse. Parse clears the list and rebuilds it through Add, so loaded
 * data gets the same merge and default-naming rules. CBAChargerCollection stores ChargerIO objects
 * and answers lookups and counts from each item's Started flag and ParentPanel.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml.Serialization;
using System.Drawing.Design;

namespace IXMENEX
{
    /// <summary>
    /// Entries are kept in insertion order, and each device kind is looked up by serial with a
    /// linear scan.
    /// </summary>
    class DeviceNames : System.Collections.CollectionBase
    {
        public DeviceNames()
        {
        }

        public DeviceNames(string Buffer)
        {
            Parse(Buffer);
        }

        /// <summary>
        /// For each matching kind, a record with the same serial is updated in place and returned,
        /// so a caller must use the returned object rather than NewName. Otherwise NewName is
        /// appended and returned.
        /// </summary>
        public DeviceName Add(DeviceName NewName)
        {
            if (NewName as ChargerName != null)
            {
                foreach (DeviceName z in List)
                    if (z as ChargerName != null && NewName.Serial == z.Serial)
                    {
                        // An empty incoming name never overwrites a stored name; the existing
                        // record is returned unchanged.
                        if (NewName.Name == "")
                            return z;
                        z.Name = NewName.Name;

                        return z;
                    }

                // A new charger with no name gets a generated one, e.g. serial 12 gives "Charger
                // #12".
                if (NewName.Name == "")
                    NewName.Name = "Charger #" + NewName.Serial.ToString();

                List.Add((ChargerName)NewName);
            }

            if (NewName as CellMonitorName != null)
            {
                foreach (DeviceName z in List)
                    if (z as CellMonitorName != null && NewName.Serial == z.Serial)
                    {
                        if (NewName.Name == "")
                            return z;
                        z.Name = NewName.Name;

                        return z;
                    }

                if (NewName.Name == "")
                    NewName.Name = "Cell Montior #" + NewName.Serial.ToString();

                List.Add((CellMonitorName)NewName);
            }

            if (NewName as CBAName != null)
            {
                // Serial 0 is rejected for this kind: nothing is stored and null is returned.
                if (NewName.Serial == 0)
                    return null;

                foreach (DeviceName z in List)
                    if (z as CBAName != null && NewName.Serial == z.Serial)
                    {
                        if (NewName.Name == "")
                            return z;
                        z.Name = NewName.Name;

                        return z;
                    }

                // The default name uses the short product name from Branding followed by " #" and
                // the serial.
                if (NewName.Name == "")
                    NewName.Name = Branding.Instance.GetProductShort + " #" + NewName.Serial.ToString();

                List.Add((CBAName)NewName);
            }

            if (NewName as AMP2PCName != null)
            {
                if (NewName.Serial == 0)
                    return null;

                foreach (DeviceName z in List)
                    if (z as AMP2PCName != null && NewName.Serial == z.Serial)
                    {
                        if (NewName.Name == "")
                            return z;
                        z.Name = NewName.Name;

                        return z;
                    }

                if (NewName.Name == "")
                    NewName.Name = "AIU #" + NewName.Serial.ToString();

                List.Add((AMP2PCName)NewName);
            }

            // NewName is returned whether it was appended, or matched none of the kinds and so was
            // left out of the list.
            return NewName;
        }

        public void Remove(DeviceName RemoveName)
        {
            List.Remove(RemoveName);
        }

        public DeviceName this[int index]
        {
            get
            {
                // An entry that is not a charger, cell monitor or AMP2PC record is cast to
                // CBAName.
                if (List[index] as ChargerName != null)
                    return (ChargerName)List[index];
                else if (List[index] as CellMonitorName != null)
                    return (CellMonitorName)List[index];
                else if (List[index] as AMP2PCName != null)
                    return (AMP2PCName)List[index];
                else
                    return (CBAName)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Returns the first CBAName with this serial, or null; records of other kinds with the
        /// same serial are ignored.
        /// </summary>
        public CBAName getCBAFromSerial(UInt32 serial)
        {
            foreach (DeviceName dev in List)
                if (dev as CBAName != null)
                {
                    if (dev.Serial == serial)
                        return (CBAName)dev;
                }

            return null;
        }

        public AMP2PCName getAMP2PCFromSerial(UInt32 serial)
        {
            foreach (DeviceName dev in List)
                if (dev as AMP2PCName != null)
                {
                    if (dev.Serial == serial)
                        return (AMP2PCName)dev;
                }

            return null;
        }

        public ChargerName getChargerFromSerial(UInt32 serial)
        {
            foreach (DeviceName dev in List)
                if (dev as ChargerName != null)
                {
                    if (dev.Serial == serial)
                        return (ChargerName)dev;
                }

            return null;
        }

        public CellMonitorName getCellFromSerial(UInt32 serial)
        {
            foreach (DeviceName dev in List)
                if (dev as CellMonitorName != null)
                {
                    if (dev.Serial == serial)
                        return (CellMonitorName)dev;
                }

            return null;
        }

        /// <summary>
        /// Any existing entries are discarded before parsing, and every record is created as a
        /// CBAName.
        /// </summary>
        public void Parse(string Buffer)
        {
            List.Clear();

            string[] Devs = Buffer.Split('\t');

            // j always points at a name field. Each pass consumes a 5-, 4- or 2-field record, or
            // skips one token when no record fits.
            for (int j = 0; j + 1 < Devs.Length; )
            {
                UInt32 Identifier;
                int X, Y;
                double X2, Y2;

                // The longest form is tried first. For example, "Pack\t7\t3\t1.0250\t25" gives
                // name "Pack", serial 7, offset 3, voltage calibration 1.025 and temperature
                // calibration 25. With only four fields, the last value is passed as 0.
                if (j+4 < Devs.Length && UInt32.TryParse(Devs[j+1], out Identifier) && int.TryParse(Devs[j+2], out X) && double.TryParse(Devs[j+3], out X2) && double.TryParse(Devs[j+4], out Y2))
                {
                    Add(new CBAName(Devs[j], Identifier, X, X2, Y2));
                    j += 5;
                }
                else if (j + 3 < Devs.Length && UInt32.TryParse(Devs[j + 1], out Identifier) && int.TryParse(Devs[j + 2], out X) && double.TryParse(Devs[j + 3], out X2))
                {
                    Add(new CBAName(Devs[j], Identifier, X, X2, 0));
                    j += 4;
                }
                else if (j + 1 < Devs.Length && UInt32.TryParse(Devs[j + 1], out Identifier))
                {
                    Add(new CBAName(Devs[j], Identifier));
                    j += 2;
                }
                else j++;
            }
        }

        /// <summary>
        /// Produces the format Parse reads: name, serial, then kind-specific calibration fields,
        /// all tab-separated, with a tab between records.
        /// </summary>
        public override string ToString()
        {
            StringBuilder Buffer = new StringBuilder();

            foreach (DeviceName z in List)
            {
                if (Buffer.Length != 0)
                    Buffer.Append('\t');
                // An empty or null name is written as a single space, so the name field always has
                // text.
                Buffer.Append(!string.IsNullOrEmpty(z.Name) ? z.Name : " ");
                Buffer.Append('\t');
                Buffer.Append(z.Serial.ToString("0"));
                // This tab is written for every kind. Kinds without calibration fields therefore
                // leave an empty field before the next record.
                Buffer.Append('\t');

                if (z as CBAName != null)
                {
                    Buffer.Append(((CBAName)z).CurrentOffset.ToString("0"));
                    Buffer.Append('\t');
                    // Voltage calibration is written with four decimals here, while temperature
                    // calibration and offset are rounded to whole numbers.
                    Buffer.Append(((CBAName)z).VoltageCalibration.ToString("0.0000"));
                    Buffer.Append('\t');
                    Buffer.Append(((CBAName)z).TempCalibration.ToString("0"));
                }

                else if (z as AMP2PCName != null)
                {
                    Buffer.Append(((AMP2PCName)z).CurrentOffset.ToString("0"));
                    Buffer.Append('\t');
                    // AMP2PC voltage calibration keeps only three decimals.
                    Buffer.Append(((AMP2PCName)z).VoltageCalibration.ToString("0.000"));
                }
            }

            return Buffer.ToString();
        }
    }
    /// <summary>
    /// Holds ChargerIO connections. A connection counts as live only when its Started flag is set.
    /// </summary>
    class CBAChargerCollection : System.Collections.CollectionBase
    {

        // Simple business object property
        public ChargerIO this[int index]
        {
            get
            {
                // The appropriate item is retrieved from the List object and
                // explicitly cast to the Item type, then returned to the 
                // caller.
                return (ChargerIO)List[index];
            }
            set
            {
                // The appropriate item is retrieved from the List object and
                // explicitly cast to the Item type, then the value is assigned
                // to the List index.
                List[index] = value;
            }
        }

        // Typesafe Add method
        public ChargerIO Add(ChargerIO newEngine)
        {
            // The code supplied by CollectionGen uses the Add method 
            // of the ArrayList object that underlies the Control 
            // Collection to add the specified object.
            List.Add(newEngine);
            return newEngine;
        }

        // Typesafe IndexOf method
        public int IndexOf(ChargerIO e)
        {
            // Find the 0 based index of the requested entry.
            return List.IndexOf(e);
        }

        // Typesafe Remove method
        public void Remove(ChargerIO removeEngine)
        {
            // The code supplied by CollectionGen uses the Remove
            // method of the ArrayList object that underlies the
            // Control Collection to remove the specified object.
            List.Remove(removeEngine);
        }

        // Typesafe Contains method
        public bool Contains(ChargerIO e)
        {
            return List.Contains(e);
        }

        /// <summary>
        /// Exposes the underlying list's lock object. The serial lookups below lock on the
        /// collection itself instead.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return List.SyncRoot;
            }
        }

        /// <summary>
        /// Counts connections whose Started flag is set; entries that are not started are ignored.
        /// </summary>
        public int ConnectedCount
        {
            get
            {
                int count = 0;

                foreach (ChargerIO io in this)
                    if (io.Started)
                        count++;

                return count;
            }
        }

        /// <summary>
        /// A connection is free when it is started and has no ParentPanel assigned.
        /// </summary>
        public int FreeCount
        {
            get
            {
                int count = 0;

                foreach (ChargerIO io in this)
                    if (io.Started && io.ParentPanel == null)
                        count++;

                return count;
            }
        }

        /// <summary>
        /// Returns the first started connection with this serial, or null when none is started.
        /// </summary>
        public ChargerIO GetFromSerial(UInt32 serial)
        {
            lock (this)
            {
                foreach (ChargerIO io in this)
                    if (io.SerialNumber == serial && io.Started)
                        return io;
            }

            return null;
        }

        /// <summary>
        /// Same scan without the Started check, so a stopped connection with the serial can be
        /// returned.
        /// </summary>
        public ChargerIO GetFromSerialIgnoreStarted(UInt32 serial)
        {
            lock (this)
            {
                foreach (ChargerIO io in this)
                    if (io.SerialNumber == serial)
                        return io;
            }

            return null;
        }

    }


}
