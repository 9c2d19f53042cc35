namespace IXMENEX
{
  /// <summary>
  /// Positional PID controller. The integral state is clamped to [IMin, IMax], so with the default
  /// IMin of 0 it never goes negative.
  /// </summary>
  class Pid
  {
    double m_dState, m_iState, m_iMax, m_iMin, m_iGain, m_pGain, m_dGain;

    public Pid(double ProportionalGain, double IntegralGain, double DerivativeGain)
    {
      m_pGain = ProportionalGain;
      m_iGain = IntegralGain;
      m_dGain = DerivativeGain;

      m_iMin = 0;
      // The default integral ceiling scales with the gain; an integral gain of 0.002 gives IMax =
      // 2. Setting IntegralGain later does not update it.
      m_iMax = m_iGain * 1000;
      m_dState = 0;
      m_iState = 0;
    }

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

    public double UpdatePID(double Error, double Position)
    {
      double pTerm, dTerm, iTerm;
      pTerm = m_pGain * Error;            // calculate the proportional term

      // Clamping the accumulated error limits windup. The term is gain times the clamped sum, so
      // an error of 5 with gain 0.1 and IMax 3 gives iTerm 0.3.
      m_iState += Error;                  // calculate the integral state with appropriate limiting
      if (m_iState > m_iMax)
      {
        m_iState = m_iMax;
      }
      else if (m_iState < m_iMin)
      {
        m_iState = m_iMin;
      }

      iTerm = m_iGain * m_iState;
      // The derivative acts on the change in Position, not on Error, so a setpoint step causes no
      // kick; it is subtracted, so a rising Position lowers the output. The first call after
      // Reset measures from 0.
      dTerm = m_dGain * (Position - m_dState);
      m_dState = Position;

      return pTerm - dTerm + iTerm;
    }

    /// <summary>
    /// Clears integral and derivative history but keeps the gains and limits.
    /// </summary>
    public void Reset()
    {
      m_iState = 0;
      m_dState = 0;
    }
  }
}
