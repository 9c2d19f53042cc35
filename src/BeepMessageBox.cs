/*
 * Shows a standard message box that plays the system asterisk sound at a fixed interval for as
 * long as the box stays open. Each static Show overload creates a helper that owns a Windows Forms
 * timer. The helper starts the timer, blocks in MessageBox.Show, and stops the timer when the box
 * closes. The overload then disposes the helper and returns the user's choice. The timer ticks on
 * the UI thread because the modal box keeps pumping messages while it waits.
 */
using System;
using System.Windows.Forms;
using System.Media;

//BeepMessageBox emites a periodic beep until the message box is closed.

namespace IXMENEX
{
  class BeepMessageBox
  {
    /// <summary>
    /// Milliseconds, so the first beep comes 10 seconds after the box opens, not at once.
    /// </summary>
    const int BeepInterval = 10000;

    public static DialogResult Show(IWin32Window owner, String text)
    {
      BeepMessageBoxInternal mbi = new BeepMessageBoxInternal(BeepInterval);
      DialogResult dr = mbi.Show(owner, text);
      mbi.Dispose();
      return dr;
    }
    public static DialogResult Show(IWin32Window owner, String text, String caption)
    {
      BeepMessageBoxInternal mbi = new BeepMessageBoxInternal(BeepInterval);
      DialogResult dr = mbi.Show(owner, text, caption);
      mbi.Dispose();
      return dr;
    }
    public static DialogResult Show(IWin32Window owner, String text, String caption, MessageBoxButtons buttons)
    {
      BeepMessageBoxInternal mbi = new BeepMessageBoxInternal(BeepInterval);
      DialogResult dr = mbi.Show(owner, text, caption, buttons);
      mbi.Dispose();
      return dr;
    }
    public static DialogResult Show(IWin32Window owner, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      BeepMessageBoxInternal mbi = new BeepMessageBoxInternal(BeepInterval);
      DialogResult dr = mbi.Show(owner, text, caption, buttons, icon);
      mbi.Dispose();
      return dr;
    }

    private class BeepMessageBoxInternal : IDisposable
    {
      private System.Windows.Forms.Timer m_BeepTimer;

      public BeepMessageBoxInternal(int BeepInterval)
      {
        m_BeepTimer = new System.Windows.Forms.Timer();
        m_BeepTimer.Tick += new EventHandler(m_BeepTimer_Tick);
        m_BeepTimer.Interval = BeepInterval;
        // Created disabled, so it runs only between the start and the end of a Show call.
        m_BeepTimer.Enabled = false;
      }

      public void Dispose()
      {
        Dispose(true);
        GC.SuppressFinalize(this);
      }

      ~BeepMessageBoxInternal()
      {
        Dispose(false);
      }

      /// <summary>
      /// Only the explicit Dispose path releases the timer, because the finalizer passes false and
      /// another managed object may already be finalized by then. Setting the field to null makes a
      /// second Dispose do nothing.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (disposing && m_BeepTimer != null)
        {
          m_BeepTimer.Dispose();
          m_BeepTimer = null;
        }
      }

      private void m_BeepTimer_Tick(object sender, EventArgs e)
      {
        try
        {
          // Any failure to play the sound is swallowed, so it cannot escape from the tick handler
          // into the message box's loop.
          SystemSounds.Asterisk.Play();
        }
        catch { }
      }

      public System.Windows.Forms.DialogResult Show(IWin32Window owner, String text)
      {
        m_BeepTimer.Enabled = m_BeepTimer.Interval > 0;
        DialogResult dr = MessageBox.Show(owner, text); 
        // Stopping right after the box closes keeps a pending tick from beeping after the user has
        // answered.
        m_BeepTimer.Enabled = false; 
        return dr; 

      }
      public System.Windows.Forms.DialogResult Show(IWin32Window owner, String text, String caption)
      {
        m_BeepTimer.Enabled = m_BeepTimer.Interval > 0;
        DialogResult dr = MessageBox.Show(owner, text, caption);
        m_BeepTimer.Enabled = false; 
        return dr;
      }
      public System.Windows.Forms.DialogResult Show(IWin32Window owner, String text, String caption, MessageBoxButtons buttons)
      {
        m_BeepTimer.Enabled = m_BeepTimer.Interval > 0;
        DialogResult dr = MessageBox.Show(owner, text, caption, buttons);
        m_BeepTimer.Enabled = false; 
        return dr;
      }
      public System.Windows.Forms.DialogResult Show(IWin32Window owner, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon)
      {
        m_BeepTimer.Enabled = m_BeepTimer.Interval > 0;
        DialogResult dr = MessageBox.Show(owner, text, caption, buttons, icon);
        m_BeepTimer.Enabled = false; 
        return dr;
      }
    }
  }
}
