/*
 * Defines an abstract device contract that subclasses fill in for connecting, reading state
 * packets, setting current and toggling switches, with some optional members given no-op or
 * default bodies. Both explicit disposal and finalization go through Dispose(bool), which by
 * default calls the subclass's Disconnect.
 */
using System;
using System.Collections;

namespace IXMENEX {
    abstract class CBADevice : IDisposable {
        public const double InvalidTemperature = 999;

        private double sampleRate = 1.0;
        /// <summary>
        /// Stored as given, with no range check, and defaults to 1.0.
        /// </summary>
        public double SampleRate {
            get { return sampleRate; }
            set { sampleRate = value; }
        }

        protected CBADevice() {}

        public abstract void Connect(int deviceId, string deviceSerial);
        public abstract void Disconnect();

        public abstract void SetTimeouts(int readTimeout, int writeTimeout);

        public abstract Boolean Connected { get; }
        public abstract int DeviceIndex { get; }
        public abstract string DeviceSerial { get; }
        
        public abstract bool BytesAvailable();
        public virtual bool SamplesAvailable() { return false; }

        public abstract CBAPacket ReadState();

        public abstract void SetCurrent(uint load);
        public virtual void SetManySetpoints(uint[] load) { }
        public virtual void SetCurrent_ManySetpoints(uint[] setpoints) { }
        /// <summary>
        /// Reuses SetCurrent with a zero load, so a subclass gets stopping from its SetCurrent
        /// alone.
        /// </summary>
        public virtual void StopCurrent() { SetCurrent(0); }
        public virtual void ResetSequence(int skip) { }
        public virtual void resetSetPointSeqNum() { }
        /// <summary>
        /// Subclasses that don't override this throw NotSupportedException.
        /// </summary>
        public virtual ArrayList AmpInfo() { throw new NotSupportedException(); }
        public virtual bool CurrentLimited { get { return false; } }
        public abstract void SwitchOn(byte switchSelect);
        public abstract void SwitchOff(byte switchSelect);

        #region IDisposable Members

        /// <summary>
        /// Suppressing finalization here keeps the finalizer from calling Disconnect a second time.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            Disconnect();
        }

        /// <summary>
        /// Passes false but still reaches Disconnect, so Disconnect can run on the finalizer
        /// thread.
        /// </summary>
        ~CBADevice() {
            Dispose(false);
        }

        #endregion

        
    }
}
