using System;
using System.Collections;

namespace IXMENEX
{
    internal class CBAEngineCollection : CollectionBase
    {
        public CBAEngine this[int index]
        {
            get { return (CBAEngine)List[index]; }
            set { List[index] = value; }
        }
        public CBAEngine Add(CBAEngine NewEngine)
        {
            List.Add(NewEngine);

            // parameters may have changed with new engine, so recalculate operating modes
            CalcOperatingMode();

            return NewEngine;
        }

        public void InitialConnect()
        {
            // parameters may exist prior to connection, so recalculate operating modes
            CalcOperatingMode();
        }
        /// <summary>
        /// Return the zero-based index of the CBAEngine, -1 if not found
        /// </summary>
        /// <param name="e"> CBAEngine </param>
        /// <returns> int </returns>
        public int IndexOf(CBAEngine e)
        {
            return List.IndexOf(e);
        }

        public void Remove(CBAEngine RemoveEngine)
        {
            List.Remove(RemoveEngine);

            // parameters may have changed with removed engine, so recalculate operating modes
            CalcOperatingMode();
        }

        /// <summary>
        /// Return whether collection contains the CBAEngine specified
        /// </summary>
        /// <param name="e"> CBAEngine </param>
        /// <returns> bool </returns>
        public bool Contains(CBAEngine e)
        {
            return List.Contains(e);
        }

        /// <summary>
        /// Return object used for thread synchronization locks
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this.List.SyncRoot;
            }
        }

        /// <summary>
        /// Gets the value containing the number of connected engines
        /// </summary>
        public int ConnectedCount
        {
            get
            {
                int count = 0;
                foreach (CBAEngine e in this)
                {
                    // An engine that is started but not yet attached to a panel is not counted as
                    // connected.
                    if (e.Started && e.ParentPanel != null)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Set the operating mode for each engine based on number of engines and key type
        /// </summary>
        public void CalcOperatingMode()
        {
            // Multi comes from the registered keys, not from any engine, so this loop only sets
            // multi when the collection holds at least one engine; an empty collection leaves it
            // false.
            bool multi = false;

            foreach (CBAEngine e in this)
            {
                if (Program.RegisteredKeys.Multi)
                {
                    multi = true;

                    break;
                }
            }
            // The first matching rule wins: a multi key, then an Extended key, then a CBA Mini on
            // USB (FastTests), else Standard.
            foreach (CBAEngine e in this)
            {
                if (multi)
                {
                    e.OperatingMode = OpMode.Extended;
                }
                else if (e.KeyType == LicenseKeyType.Extended)
                {
                    e.OperatingMode = OpMode.Extended;
                }
                else if ((e is EngineMPUSB) && ((EngineMPUSB)e).IsCBAMini)
                {
                    e.OperatingMode = OpMode.FastTests;
                }
                else
                {
                    e.OperatingMode = OpMode.Standard;
                }
            }
        }

        /// <summary>
        /// Returns a single CBA Engine by serial number
        /// </summary>
        /// <param name="Serial"> uint serial number</param>
        /// <returns> CBAEngine </returns>
        public CBAEngine GetFromSerial(uint Serial)
        {
            lock (this)
            {
                // Returns the first started engine with this serial in list order; a stopped
                // engine with the same serial is skipped, and null means none matched.
                foreach (CBAEngine engine in this)
                {
                    if (engine.SerialNumber == Serial && engine.Started)
                    {
                        return engine;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns an engine, running or not, by serial number
        /// </summary>
        /// <param name="Serial">The serial</param>
        public CBAEngine GetFromSerialIgnoreStarted( uint Serial)
        {
            lock (this)
            {
                // Returns the first match in list order whether started or not, so any later
                // duplicate serial is never returned.
                foreach (CBAEngine engine in this)
                {
                    if (engine.SerialNumber == Serial)
                    {
                        return engine;
                    }
                }

                return null;
            }
        }
    }
}
