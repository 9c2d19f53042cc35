/*
 * Shows a fixed 50x50 fan icon that alternates between two resource bitmaps to animate a running
 * fan. When FanRunning is set outside design mode, a WinForms timer calls Increment every Interval
 * milliseconds, and Increment flips Value between 0 and 1. The Value setter redraws at once
 * through a Graphics built from the window handle, while OnPaint draws the same frame on normal
 * repaints. OnResize forces the size back to 50x50 through CheckSize.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
  public class CbaFan : System.Windows.Forms.UserControl
  {
    #region local declarations
    /// <summary>
    /// Size of each frame, of the background fill and of the control itself, which CheckSize
    /// enforces.
    /// </summary>
    private const int IMG_Width = 50;
    private const int IMG_Height = 50;

    private System.Windows.Forms.Timer m_Timer;
    private System.ComponentModel.IContainer components;
    private int m_Interval;
    private bool m_FanRunning;
    private int m_Value;
    /// <summary>
    /// The two animation frames. m_Value indexes this array, so it must stay 0 or 1.
    /// </summary>
    private Bitmap[] m_bm = new Bitmap[2];
    private Point m_ptImage;
    private SolidBrush m_Brush;
    /// <summary>
    /// Set while CheckSize runs, because setting Width and Height inside OnResize raises OnResize
    /// again.
    /// </summary>
    private bool m_bWorking;
    #endregion

    #region Methods
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( components != null )
        {
          components.Dispose();
        }
      }

      // Runs on both the Dispose and finalizer paths. It releases the timer, both bitmaps and the
      // brush and nulls each one, so a second call does nothing.
      if( m_Timer != null )
      {
        m_Timer.Dispose();
        m_Timer = null;
      }
      if( m_bm[0] != null )
      {
        m_bm[0].Dispose();
        m_bm[0] = null;
      }
      if( m_bm[1] != null )
      {
        m_bm[1].Dispose();
        m_bm[1] = null;
      }
      if( m_Brush != null )
      {
        m_Brush.Dispose();
        m_Brush = null;
      }

      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // CbaFan
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "CbaFan";
      this.Size = new System.Drawing.Size( 50, 50 );
      this.ResumeLayout( false );

    }
    #endregion

    #region Constructors
    public CbaFan()
    {
      this.SetStyle( ControlStyles.ResizeRedraw, true );
      this.SetStyle( ControlStyles.FixedHeight, true );
      this.SetStyle( ControlStyles.FixedWidth, true );
      this.SetStyle( ControlStyles.Selectable, false );
      this.TabStop = false;

      //This call is required by the Windows Form Designer.
      InitializeComponent();

      //Add any initialization after the InitializeComponent() call
      InitValues();
      GetBitmaps();
    }

    ~CbaFan()
    {
      Dispose( false );
    }
    #endregion

    #region Properties
    /// <summary>
    /// Interval used to increment the Fan animation.
    /// This is the minimum resolution that the Fan animation will resolve to.
    /// </summary>
    /// <value>Interval</value>
    [Category( "CbaFan" ), Description( "Interval (ms) used for fan." ), DefaultValue( 250 ), Bindable( false )]
    public int Interval
    {
      get { return m_Interval; }
      set
      {
        m_Interval = value;
        // Re-applying FanRunning pushes the new interval into a running timer; a stopped fan keeps
        // the value until it is started.
        if( m_FanRunning )
          FanRunning = true;
      }
    }

    /// <summary>
    /// Causes the Fan to run and animate.
    /// </summary>
    /// <value>FanRunning</value>
    [Category( "CbaFan" ), Description( "Fan is running." ), DefaultValue( false ), Bindable( false )]
    public bool FanRunning
    {
      get { return m_FanRunning; }
      set
      {
        m_FanRunning = value;
        if( m_FanRunning )
        {
          if( DesignMode == false )
          {
            // The timer and its Tick handler are created once, on the first start, so later starts
            // only re-enable it. In design mode no timer is made and the icon stays still.
            if( m_Timer == null )
            {
              m_Timer = new Timer();
              m_Timer.Tick += new EventHandler( m_Timer_Tick );
            }
            m_Timer.Interval = m_Interval;
            m_Timer.Enabled = true;
          }
        }
        else
        {
          if( m_Timer != null )
            m_Timer.Enabled = false;
        }
      }
    }

    /// <summary>
    /// Returns or sets the Fan current value.
    /// </summary>
    /// <value>Value</value>
    [Category( "CbaFan" ), Description( "Specifies the Value." ), DefaultValue( 0 ), Bindable( true )]
    public int Value
    {
      get { return m_Value; }
      set
      {
        m_Value = value;
        // Draws immediately rather than invalidating, using the control's Handle. The value
        // indexes m_bm, so only 0 and 1 are valid.
        DrawImage( null );
      }
    }
    #endregion

    #region Methods: public
    /// <summary>
    /// Increments the Fan current Value.
    /// </summary>
    [Category( "CbaFan" ), Description( "Increments the Value." )]
    public void Increment()
    {
      // Toggles 0 to 1 and 1 to 0; any other value is left unchanged.
      switch( Value )
      {
        case 0:
          Value = 1;
          break;

        case 1:
          Value = 0;
          break;

      }
    }
    #endregion

    #region Methods: private
    private void InitValues()
    {
      m_Interval = 250;
      m_FanRunning = false;
      m_Value = 0;
      m_ptImage = new Point( 0, 0 );
      m_Brush = new SolidBrush( this.BackColor );
    }

    private void GetBitmaps()
    {
      m_bm[0] = IXMENEX.Properties.Resources.fan0;
      m_bm[1] = IXMENEX.Properties.Resources.fan1;
    }
    #endregion

    #region Overrides
    protected override void OnPaint( PaintEventArgs e )
    {
      try
      {
        // Any exception while painting is swallowed, so a failed draw leaves the control unpainted
        // without reaching the caller.
        DrawImage( e.Graphics );
      }
      catch { }
    }

    private void DrawImage( Graphics G )
    {
      // Drawing outside a paint first fills the frame area with the current BackColor, refreshing
      // the cached brush if the color changed, so the new frame does not sit over the old one. It
      // then disposes the Graphics it created.
      if( G == null )
      {
        G = System.Drawing.Graphics.FromHwnd( this.Handle );
        if( m_Brush.Color != this.BackColor )
          m_Brush.Color = this.BackColor;
        G.FillRectangle( m_Brush, m_ptImage.X, m_ptImage.Y, IMG_Width, IMG_Height );
        G.DrawImageUnscaled( m_bm[m_Value], m_ptImage );
        G.Dispose();
      }
      else
      {
        G.DrawImageUnscaled( m_bm[m_Value], m_ptImage );
      }
    }

    protected override void OnVisibleChanged( EventArgs e )
    {
      this.Invalidate();
      base.OnVisibleChanged( e );
    }

    private void m_Timer_Tick( object sender, EventArgs e )
    {
      Increment();
    }

    protected override void OnResize( EventArgs e )
    {
      if( m_bWorking == true )
        return;
      m_bWorking = true;
      try
      {
        CheckSize();
      }
      finally
      {
        m_bWorking = false;
      }
    }
    #endregion

    #region Support Routines
    private void CheckSize()
    {
      m_ptImage.X = 0;
      m_ptImage.Y = 0;

      this.Width = IMG_Width;
      this.Height = IMG_Height;
    }
    #endregion
  }

}
