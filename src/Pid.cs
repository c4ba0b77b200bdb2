namespace IXMENEX
{
    /// <summary>
    /// PID controller with a clamped integrator. The derivative acts on the change in position
    /// rather than in error, so a setpoint step produces no derivative spike.
    /// </summary>
    class Pid
    {
        private double m_dState; // Last position input
        private double m_iState; // Integrator state
        private double m_iMax;      // Max allowable integrator state 
        private double m_iMin;      // Min allowable integrator state

        private double m_iGain;     // Integral gain
        private double m_pGain;     // Proportional gain
        private double m_dGain;     // Derivative gain

        public Pid(double ProportionalGain, double IntegralGain, double DerivativeGain)
        {
            m_pGain = ProportionalGain;
            m_iGain = IntegralGain;
            m_dGain = DerivativeGain;
            m_iMin = 0.0;
            // IMax is derived from the starting integral gain; setting IntegralGain later leaves
            // IMax unchanged. A gain of 0.5 gives IMax 500, so iTerm is at most 250.
            m_iMax = m_iGain * 1000.0;
            m_dState = 0.0;
            m_iState = 0.0;
        }

        #region Properties
        public double ProportionalGain
        {
            get { return m_pGain; }
            set { m_pGain = value; }
        }
        public double IntegralGain
        {
            get { return m_iGain; }
            set { m_iGain = value; }
        }
        public double DerivativeGain
        {
            get { return m_dGain; }
            set { m_dGain = value; }
        }
        public double IMin
        {
            get { return m_iMin; }
            set { m_iMin = value; }
        }
        public double IMax
        {
            get { return m_iMax; }
            set { m_iMax = value; }
        }
        #endregion Properties

        /// <summary>
        /// Updates the PID algorithm. Uses the last Error given from the command
        /// </summary>
        /// <param name="Position">Position based off the latest process variable reading</param>
        /// <returns>controlVariable</returns>
        public double UpdatePID(double Error, double Position)
        {
            // When the global no-feedback flag is set, output is 0 and no state is updated.
            if (Program.g_NoFeedback) { return 0.0; }

            double pTerm, dTerm, iTerm;
            pTerm = m_pGain * Error; // calculate the proportional term
            // calculate the integral state with appropriate limiting
            m_iState += Error;
            // Clamping bounds windup. With IMin at 0, negative error never drives the integral
            // term below zero.
            if (m_iState > m_iMax) m_iState = m_iMax;
            else if (m_iState < m_iMin) m_iState = m_iMin;
            
            // calculate the integral term
            iTerm = m_iGain * m_iState;

            // calculate the derivative term
            dTerm = m_dGain * (Position - m_dState);
            m_dState = Position;

            return (pTerm + dTerm + iTerm);
        }

        /// <summary>
        /// After a reset, the next derivative term uses Position minus 0.
        /// </summary>
        public void Reset()
        {
            m_iState = 0.0;
            m_dState = 0.0;
        }
    }
}
