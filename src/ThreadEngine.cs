/*
 * Base class for a background polling worker. Start launches a thread that calls OnStart once,
 * then calls OnPoll repeatedly with a PollingInterval sleep between calls until Stop sets the
 * flag, and ends with OnShutdown. Start and Stop both lock the instance; Stop interrupts the sleep
 * and waits for the thread. The exiting thread resets its own state, so the engine can be started
 * again.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace IXMENEX {
  public abstract class ThreadEngine : IDisposable {
    #region Local Variables

    private readonly ThreadStart m_ThreadStart;
    private Thread m_Thread;

    private readonly ManualResetEvent m_ShutdownEvent;

    private bool m_StopFlag;

    private bool m_Started;

    private int m_PollingInterval;

    #endregion

    #region Constructor

    public ThreadEngine()
    {
      m_StopFlag = false;
      m_Started = false;
      m_PollingInterval = 100;

      m_ThreadStart = ThreadProc;
      m_ShutdownEvent = new ManualResetEvent(false);
    }

    ~ThreadEngine()
    {
      Dispose(false);
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (m_Started) {
        Stop();
      }
    }

    #endregion

    #region Properties

    public bool Started
    {
      get { return m_Started; }
    }

    protected bool StopFlag
    {
      get { return m_StopFlag; }
    }

    /// <summary>
    /// Milliseconds, as passed to Thread.Sleep; the value is read on each pass, so a change applies
    /// from the next sleep.
    /// </summary>
    public virtual int PollingInterval
    {
      get { return m_PollingInterval; }
      set { m_PollingInterval = value; }
    }

    #endregion

    #region Public Members

    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual void Start()
    {
      // Only the exiting thread clears m_Thread, so a Start before the previous thread has fully
      // ended throws.
      if (m_Thread != null) {
        throw new ApplicationException("Already started.");
      }

      m_Thread = new Thread(m_ThreadStart);
      m_Thread.IsBackground = true;
      m_Thread.Name = "ThreadEngine thread";

      m_ShutdownEvent.Reset();
      m_Started = true;
      m_StopFlag = false;
      m_Thread.Start();
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual void Stop()
    {
      // The thread clears m_Started and then m_Thread as it ends, so m_Thread is read once, first.
      Thread Worker = m_Thread;
      if (!m_Started) {
        return;
      }

      m_StopFlag = true;

      // Interrupt wakes the thread from Thread.Sleep; Join then blocks the caller, still holding
      // the lock, until ThreadProc's finally block has run.
      Worker.Interrupt();
      Worker.Join();
    }

    #endregion

    #region Local Functions

    private void ThreadProc()
    {
      try {
        try {
          OnStart();

          // The flag is rechecked after OnPoll so that a stop during polling skips the sleep; any
          // exception from OnStart or OnPoll ends the loop silently.
          while (!m_StopFlag) {
            OnPoll();

            if (!m_StopFlag) {
              Thread.Sleep(m_PollingInterval);
            }
          }
        }
        catch (ThreadAbortException) {
        }
        catch (ThreadInterruptedException) {
        }
        catch (Exception) {
        }
      }
      finally {
        // State is reset before OnShutdown runs, so Started already reads false during cleanup.
        m_Started = false;
        m_StopFlag = false;
        m_Thread = null;

        try {
          OnShutdown();
        }
        catch {
        }

        m_ShutdownEvent.Set();
      }
    }

    #endregion

    #region Virtual Methods

    protected virtual void OnStart()
    {
    }

    protected virtual void OnPoll()
    {
    }

    protected virtual void OnShutdown()
    {
    }

    #endregion
  }
} //namespace
