/*
 * Holds a name and serial-number pair for each kind of device, with some kinds also carrying
 * calibration values. The abstract base owns both fields. Each derived class passes them up
 * through the base constructor, sets them again in its own constructor, and adds any extra fields.
 * The serial can only be set at construction, since no public setter exists, while the name and
 * the calibration values stay writable afterwards. Nothing is validated: null names, zero serials
 * and any numeric values are stored as given.
 */
using System;

namespace IXMENEX
{
    /// <summary>
    /// Serializable base object for Device Name and Serial Number pairs
    /// </summary>
    abstract class DeviceName
    {
        /// <summary>
        /// Protected rather than private so derived constructors and property overrides can read
        /// and write these fields directly.
        /// </summary>
        protected string m_Name;
        protected uint m_Serial;
        /// <summary>
        /// Protected, so instances come only from derived classes; the arguments are copied into
        /// the fields unchanged.
        /// </summary>
        protected DeviceName(string Name, uint Serial)
        {
            m_Name = Name;
            m_Serial = Serial;
        }
        public virtual string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        /// <summary>
        /// Getter only, so outside code cannot change a serial once an object is built.
        /// </summary>
        public virtual uint Serial
        {
            get { return m_Serial; }
        }
    }
    /// <summary>
    /// Custom CBA dummy object for serialization, used to store device name and serial number pairs
    /// </summary>
    class CBAName : DeviceName
    {
        /// <summary>
        /// Left at zero by the two-argument constructor, so a record built that way reads as having
        /// zero offset and zero calibrations.
        /// </summary>
        private int m_CurrentOffset;
        private double m_VoltageCalibration;
        private double m_TempCalibration;
        public CBAName(string Name, uint Serial)
            : base(Name, Serial)
        {
            m_Name = Name;
            m_Serial = Serial;
            m_CurrentOffset = 0;
            m_VoltageCalibration = 0.0;
            m_TempCalibration = 0.0;
        }
        /// <summary>
        /// Stores all five values exactly as passed, with no range or sign checks on the offset or
        /// calibrations.
        /// </summary>
        public CBAName(string Name, uint Serial, int CurrentOffset, double VoltageCalibration, double TempCalibration)
            : base(Name, Serial)
        {
            m_Name = Name;
            m_Serial = Serial;
            m_CurrentOffset = CurrentOffset;
            m_VoltageCalibration = VoltageCalibration;
            m_TempCalibration = TempCalibration;
        }
        /// <summary>
        /// Reads and writes the same base fields as the base property, so behaviour is identical
        /// whether accessed through CBAName or DeviceName.
        /// </summary>
        public override string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public override uint Serial
        {
            get { return m_Serial; }
        }
        public int CurrentOffset
        {
            get { return m_CurrentOffset; }
            set { m_CurrentOffset = value; }
        }
        public double VoltageCalibration
        {
            get { return m_VoltageCalibration; }
            set { m_VoltageCalibration = value; }
        }
        public double TempCalibration
        {
            get { return m_TempCalibration; }
            set { m_TempCalibration = value; }
        }
    }
    /// <summary>
    /// Custom AMP2PC dummy object for serialization, used to store device name and serial number pairs
    /// </summary>
	class AMP2PCName : DeviceName
    {
        /// <summary>
        /// Same layout as CBAName but without a temperature calibration; both default to zero in
        /// the two-argument constructor.
        /// </summary>
        private int m_CurrentOffset;
        private double m_VoltageCalibration;
        public AMP2PCName(string Name, uint Serial)
            : base(Name, Serial)
        {
            m_Name = Name;
            m_Serial = Serial;
            m_CurrentOffset = 0;
            m_VoltageCalibration = 0.0;
        }
        /// <summary>
        /// Stores offset and voltage calibration unchanged, with no checks.
        /// </summary>
        public AMP2PCName(string Name, uint Serial, int CurrentOffset, double VoltageCalibration)
            : base(Name, Serial)
        {
            m_Name = Name;
            m_Serial = Serial;
            m_CurrentOffset = CurrentOffset;
            m_VoltageCalibration = VoltageCalibration;
        }
        public override string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public override uint Serial
        {
            get { return m_Serial; }
        }
        public int CurrentOffset
        {
            get { return m_CurrentOffset; }
            set { m_CurrentOffset = value; }
        }
        public double VoltageCalibration
        {
            get { return m_VoltageCalibration; }
            set { m_VoltageCalibration = value; }
        }
    }
    /// <summary>
    /// Custom Charger dummy object for serialization, used to store device name and serial number pairs
    /// </summary>
    class ChargerName : DeviceName
    {
        /// <summary>
        /// Carries no state beyond the name and serial held by the base.
        /// </summary>
        public ChargerName(string Name, uint Serial)
            : base(Name, Serial)
        {
            m_Name = Name;
            m_Serial = Serial;
        }
        public override string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public override uint Serial
        {
            get { return m_Serial; }
        }
    }
    /// <summary>
    /// Custom Cell Monitor dummy object for serialization, used to store device name and serial number pairs
    /// </summary>
    class CellMonitorName : DeviceName
    {
        /// <summary>
        /// Like ChargerName, adds no fields; its overrides return the base fields unchanged.
        /// </summary>
        public CellMonitorName(string Name, uint Serial)
            : base(Name, Serial)
        {
            m_Name = Name;
            m_Serial = Serial;
        }
        public override string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public override uint Serial
        {
            get { return m_Serial; }
        }
    }
}
