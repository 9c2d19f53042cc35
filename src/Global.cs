/*
 * Starts the desktop application and holds its shared state: limits and scale factors, forms,
 * settings, lookup tables and the engine collection. Main reads an optional /open argument, fills
 * the lookup tables, creates the main form and a splash screen, and runs the form's startup steps
 * in order: Startup_InitForm and Startup_ReadOptions, then, if the license check passes,
 * Startup_InitScreen, Startup_Finish and Startup_AfterFinish before the message loop.
 * StopAllEngines disposes the engines when the loop ends or the process exits. The temperature
 * helpers interpolate in g_ExtTempLookup, so InitLookups must run before them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace IXMENEX
{
	#region Structs and Enums

	public struct CurrentLookup
	{
		public short PWValue;
		public double Amps;

		public CurrentLookup(short PWValue, double Amps)
		{
			this.PWValue = PWValue;
			this.Amps = Amps;
		}
	}

	/// <summary>
	/// In g_ExtTempLookup, TempF rises while RawValue falls, and both interpolation helpers depend
	/// on that order.
	/// </summary>
	public struct ExtTempLookup
	{
		public float TempF;
		public short RawValue;

		public ExtTempLookup(float TempF, short RawValue)
		{
			this.TempF = TempF;
			this.RawValue = RawValue;
		}
	}

	#endregion

	static class Program
	{
		#region Apps Constants

		public const string gc_AppText = "Brightfield Labs CBA III";

		public const int BATTERY_SAMPLE_INTERVAL = 100;
		/// <summary>
		/// Main uses this as the shortest splash-timer interval, in milliseconds.
		/// </summary>
		public const int CURRENT_FEEDBACK_INTERVAL = 500;

		public const float gc_FullScaleCurrent = 50;

		public const float gc_MaxDeviceWattage = 150;
		public const float gc_MaxDeviceWattage1 = 540;
		public const float gc_MaxDeviceWattage2 = 1080;
		public const float gc_MaxDeviceCurrent = 40;
		public const float gc_MinDeviceCurrent = 0.5F;
		public const float gc_MaxDeviceVoltage = 50;
		public const float gc_MaxDeviceTemp = 65;
		public const float gc_OvervoltageWarningFactor = 1.4F;

		public const double gc_TestPreRollSec = 0;
		public const int gc_FanStopInterval = 180;

		public const double gc_PIDOffset = 34;
		public const int gc_PIDDelay = 5000;

		public const double gc_ITemp_Ramp = 0.00286;

		public const float gc_Temp_fsVolts = 2.5F;
		/// <summary>
		/// CalculateExtTemp treats any raw reading at or above this value as invalid.
		/// </summary>
		public const double gc_TempFactor = 1000;

		public const double gc_HiImFactor = 1000000;
		public const double gc_HiIbFactor = 10000;

		public const double gc_LoImFactor = 100000;
		public const double gc_LoIbFactor = 10000;

		public const double gc_LoVFactor = 10000000;
		public const double gc_MedVFactor = 10000000;
		public const double gc_HiVFactor = 1000000;

		public const double gc_RTestLeadsII = 0.0036;
		public const double gc_RTestLeadsIII = 0.002;

		#endregion

		#region Forms and Objects

		public static frmMain g_frmMain;
		static frmSplash m_frmSplash;
		static System.Windows.Forms.Timer m_SplashTimer;

		#endregion

		#region Preferences

		public static UserSettings g_UserSettings;
		public static AppSettings g_AppSettings;

		#endregion

		#region Lookup Tables

		public static CurrentLookup[] g_CurrentLookup;
		public static ExtTempLookup[] g_ExtTempLookup;
		/// <summary>
		/// Ten trace colors and ten chart symbols in matching order, filled by InitLookups.
		/// </summary>
		public static System.Drawing.Color[] g_TraceColors;
		public static C1.Win.C1Chart.SymbolShapeEnum[] g_TraceSymbols;

		#endregion

		#region Common Data

		/// <summary>
		/// StopAllEngines disposes these under SyncRoot and then sets this to null, so code reading
		/// it during shutdown must allow for null.
		/// </summary>
		public static CBAEngineCollection g_Engines;
		public static RegisteredKeys g_RegisteredKeys;
		public static CBANames g_CBANames;

		public static string g_OpenFilename;

		#endregion

		[STAThread]
		static void Main(String[] args)
		{
			try
			{
				//Check for command-line parameters
				if ((args != null) && (args.Length > 0))
				{
					// Each /open that has a following argument overwrites the last one, so the
					// last wins; a trailing /open with nothing after it is ignored.
					for (int i = 0; i < args.Length; i++)
					{
						//Check for command to open a file
						if (args[i].Equals("/open", StringComparison.OrdinalIgnoreCase) && (i + 1 < args.Length))
						{
							string FileName = args[i + 1];

							//Trim off any quotes around the file name
							if (FileName.Length > 0 && FileName[0] == '\"' && FileName[FileName.Length - 1] == '\"')
								FileName = FileName.Substring(1, FileName.Length - 2);

							// Quotes are removed only when both ends have one: "run1.dat" in
							// quotes becomes run1.dat.
							g_OpenFilename = FileName;
						}
					}
				}

				//Initialize current lookup tables
				InitLookups();

				// Both calls must come before the first form is created below;
				// SetCompatibleTextRenderingDefault throws once a window exists.
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);

				//Use system colors for toolbars and other UI elements
				ProfessionalColorTable ProfessionalColors = new ProfessionalColorTable();
				ProfessionalColors.UseSystemColors = true;

				ToolStripManager.Renderer = new ToolStripProfessionalRenderer(ProfessionalColors);

				//Set up application exit handler
				AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);

				//Set up and show instance of main form to get handle
				g_frmMain = new frmMain();

				//Display splash screen
				DateTime StartTime = DateTime.Now;
				// The splash is owned by the main form, which is created but not yet shown, and
				// the same instance is handed to the startup steps below.
				m_frmSplash = new frmSplash();
				m_frmSplash.ShowNoActivate(g_frmMain);

				//Set up a timer event to shut down the splash screen so that it will be on screen a certain amount of time
				m_SplashTimer = new System.Windows.Forms.Timer();
				m_SplashTimer.Tick += new EventHandler(m_SplashTimer_Tick);

				//Initialize main form, scan groups, and display first group or discover/connect dialog
				g_frmMain.Startup_InitForm();
				g_frmMain.Startup_ReadOptions(m_frmSplash);

				//Trap the case of having multiple CBAs defined without a multi-CBA license.
				if (g_Engines.OperatingMode != OpMode.MultiCBA && g_Engines.Count > 1)
				{
					// With more than one engine and no OpMode.MultiCBA, the form is closed instead
					// of run, and control falls through to StopAllEngines. g_Engines is not
					// assigned in this file, so the startup calls above must have set it; a null
					// goes to the catch below.
					MessageBox.Show(g_frmMain, "Multiple CBAs found without an associated Multi-CBA license.\r\n" +
						"The program will now close.\r\n\r\n" +
						"Do one of the following:\r\n\r\n" +
						"1) Connect at least one CBA with an associated Multi-CBA license and restart the program.\r\n\r\n" +
						"2) Connect only one CBA without an associated Multi-CBA license and restart the program.\r\n\r\n" +
						"Once restarted, select License Keys and Names... from the Tools menu to confirm existing licenses or add additional licenses.",
						gc_AppText, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					g_frmMain.Close();
				}
				else
				{
					g_frmMain.Startup_InitScreen(m_frmSplash);

					g_frmMain.Startup_Finish(m_frmSplash);

					// Keeps the splash up about two seconds from StartTime, but never less than
					// CURRENT_FEEDBACK_INTERVAL: after 1200 ms the interval is 800; after 1800 ms,
					// 200 is raised to 500.
					m_SplashTimer.Interval = Math.Max(2000 - (int)(DateTime.Now - StartTime).TotalMilliseconds, CURRENT_FEEDBACK_INTERVAL);
					m_SplashTimer.Start();

					// A Windows Forms timer ticks only while messages are pumped, so the splash
					// stays until Application.Run starts.
					g_frmMain.Startup_AfterFinish();

					//Display window
					Application.Run(g_frmMain);
				}

				StopAllEngines();
			}
			catch (Exception ex)
			{
				// The full exception text is shown, and disposing the engines is then left to the
				// ProcessExit handler.
				MessageBox.Show(ex.ToString());
			}
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			if (e.IsTerminating)
			{
				StopAllEngines();
			}
		}

		/// <summary>
		/// After the first call g_Engines is null, so later calls from ProcessExit or elsewhere do
		/// nothing. Engines are disposed under the SyncRoot lock; an exception from any Dispose is
		/// swallowed, which skips the remaining engines and leaves g_Engines set.
		/// </summary>
		public static void StopAllEngines()
		{
			try
			{
				//Disconnect from all CBA instances on application close
				if (g_Engines != null)
				{
					lock (g_Engines.SyncRoot)
					{
						foreach (CBAEngine TestEngine in g_Engines)
						{
							if (TestEngine != null)
							{
								TestEngine.Dispose();
							}
						}

						g_Engines.Clear();
					}

					g_Engines = null;	//Make sure we don't get called again during shutdown
				}
			}
			catch
			{
			}
		}

		private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
		{
			StopAllEngines();
		}

		/// <summary>
		/// Stopping first means a second tick never reaches the nulled splash.
		/// </summary>
		private static void m_SplashTimer_Tick(object sender, EventArgs e)
		{
			m_SplashTimer.Stop();

			m_frmSplash.Hide();
			m_frmSplash.Dispose();
			m_frmSplash = null;
		}

		public static double CToF(double TempC)
		{
			return TempC * 9 / 5 + 32;
		}

		/// <summary>
		/// Inverse of CToF: 212 °F gives (212 - 32) * 5 / 9 = 100 °C.
		/// </summary>
		public static double FToC(double TempF)
		{
			return (TempF - 32) * 5 / 9;
		}

		/// <summary>
		/// Rebuilds all four tables; the helpers below index them without null checks, so this must
		/// run before they are used.
		/// </summary>
		private static void InitLookups()
		{
			//Initialize current range table
			g_CurrentLookup = new CurrentLookup[]
			{
				new CurrentLookup(60, 0.047),
				new CurrentLookup(65, 0.086),
				new CurrentLookup(70, 0.164),
				new CurrentLookup(82, 0.333),
				new CurrentLookup(123, 0.947),
				new CurrentLookup(164, 1.551),
				new CurrentLookup(205, 2.170),
				new CurrentLookup(250, 2.844),
				new CurrentLookup(328, 4.020),
				new CurrentLookup(410, 5.235),
				new CurrentLookup(492, 6.460),
				new CurrentLookup(574, 7.690),
				new CurrentLookup(656, 8.923),
				new CurrentLookup(738, 10.153),
				new CurrentLookup(820, 11.383),
			};

			//External temperature lookup table
			g_ExtTempLookup = new ExtTempLookup[]
			{
				new ExtTempLookup(30, 800),
				new ExtTempLookup(32, 780),
				new ExtTempLookup(34, 760),
				new ExtTempLookup(36, 742),
				new ExtTempLookup(38, 722),
				new ExtTempLookup(40, 703),
				new ExtTempLookup(45, 646),
				new ExtTempLookup(50, 567),
				new ExtTempLookup(55, 523),
				new ExtTempLookup(60, 469),
				new ExtTempLookup(65, 435),
				new ExtTempLookup(70, 404),
				new ExtTempLookup(75, 372),
				new ExtTempLookup(80, 333),
				new ExtTempLookup(85, 307),
				new ExtTempLookup(90, 281),
				new ExtTempLookup(95, 256),
				new ExtTempLookup(100, 237),
				new ExtTempLookup(105, 218),
				new ExtTempLookup(110, 201),
				new ExtTempLookup(115, 185),
				new ExtTempLookup(120, 171),
				new ExtTempLookup(125, 158),
				new ExtTempLookup(130, 144),
				new ExtTempLookup(135, 132),
				new ExtTempLookup(140, 123),
				new ExtTempLookup(145, 112),
				new ExtTempLookup(150, 104),
				new ExtTempLookup(155, 96),
				new ExtTempLookup(160, 88),
				new ExtTempLookup(165, 82),
				new ExtTempLookup(170, 75),
				new ExtTempLookup(175, 69),
				new ExtTempLookup(180, 65),
			};

			//Trace color table
			g_TraceColors = new System.Drawing.Color[]
			{
				Color.FromArgb(0, 0, 0),
				Color.FromArgb(255, 0, 0),
				Color.FromArgb(0, 255, 0),
				Color.FromArgb(0, 0, 255),
				Color.FromArgb(128, 0, 128),
				Color.FromArgb(0, 128, 128),
				Color.FromArgb(255, 128, 0),
				Color.FromArgb(0, 128, 0),
				Color.FromArgb(0, 255, 128),
				Color.FromArgb(255, 255, 0)
			};

			//Data symbol lookup table
			g_TraceSymbols = new C1.Win.C1Chart.SymbolShapeEnum[]
			{
				C1.Win.C1Chart.SymbolShapeEnum.None,
				C1.Win.C1Chart.SymbolShapeEnum.HorizontalLine,
				C1.Win.C1Chart.SymbolShapeEnum.OpenTri,
				C1.Win.C1Chart.SymbolShapeEnum.DiagCross,
				C1.Win.C1Chart.SymbolShapeEnum.InvertedTri,
				C1.Win.C1Chart.SymbolShapeEnum.OpenDiamond,
				C1.Win.C1Chart.SymbolShapeEnum.Tri,
				C1.Win.C1Chart.SymbolShapeEnum.Dot,
				C1.Win.C1Chart.SymbolShapeEnum.Box,
				C1.Win.C1Chart.SymbolShapeEnum.Diamond
			};
		}

		/// <summary>
		/// Readings at or above gc_TempFactor give 999. Readings below the last RawValue (65) give
		/// the last TempF (180). Readings above the first RawValue (800) but under 1000 match no
		/// pair and keep the first TempF (30).
		/// </summary>
		public static double CalculateExtTemp(double ExtTempRaw)
		{
			//Return invalid reading if out of range
			if (ExtTempRaw >= gc_TempFactor)
				return 999;

			//Return minimum value if less than lowest value
			float TempC = g_ExtTempLookup[0].TempF;

			if (ExtTempRaw < g_ExtTempLookup[g_ExtTempLookup.Length - 1].RawValue)
				TempC = g_ExtTempLookup[g_ExtTempLookup.Length - 1].TempF;

			//Find reading within lookup table range, interpolate between those points
			for (int i = 0; i < g_ExtTempLookup.Length - 1; i++)
			{
				// The bracket test compares the reading truncated to short, while the
				// interpolation uses the unrounded value.
				if ((short)ExtTempRaw <= g_ExtTempLookup[i].RawValue && (short)ExtTempRaw >= g_ExtTempLookup[i + 1].RawValue)
				{
					float TempH = g_ExtTempLookup[i].TempF;
					float TempL = g_ExtTempLookup[i + 1].TempF;
					int RawL = g_ExtTempLookup[i + 1].RawValue;
					int RawH = g_ExtTempLookup[i].RawValue;

					int RawRange = RawH - RawL;
					float TempRange = TempL - TempH;

					// Raw 600 lies between (45, 646) and (50, 567): 45 + (646 - 600) / 79 * 5 ≈
					// 47.9.
					TempC = TempH + (float)(RawH - ExtTempRaw) / RawRange * TempRange;
					break;
				}
			}

			return TempC;
		}

		/// <summary>
		/// Temperatures above the last TempF (180) give RawValue 65; those below 30 keep RawValue
		/// 800.
		/// </summary>
		public static short CalculateExtTempReverse(float TempF)
		{
			//Return minimum value if less than lowest value
			short ExtTempRaw = g_ExtTempLookup[0].RawValue;

			if (TempF > g_ExtTempLookup[g_ExtTempLookup.Length - 1].TempF)
				ExtTempRaw = g_ExtTempLookup[g_ExtTempLookup.Length - 1].RawValue;

			//Find reading within lookup table range, interpolate between those points
			for (int i = 0; i < g_ExtTempLookup.Length - 1; i++)
			{
				if (TempF >= g_ExtTempLookup[i].TempF && TempF <= g_ExtTempLookup[i + 1].TempF)
				{
					float TempH = g_ExtTempLookup[i].TempF;
					float TempL = g_ExtTempLookup[i + 1].TempF;
					int RawL = g_ExtTempLookup[i + 1].RawValue;
					int RawH = g_ExtTempLookup[i].RawValue;

					int RawRange = RawH - RawL;
					float TempRange = TempL - TempH;

					// Truncates toward zero: 47 lies between 45 and 50, so 567 + (int)((50 - 47) /
					// 5 * 79) = 567 + 47 = 614.
					ExtTempRaw = (short)(RawL + (int)((TempL - TempF) / TempRange * RawRange));
					break;
				}
			}

			return ExtTempRaw;
		}

		/// <summary>
		/// If the main form is absent or disposed, the exception is dropped without notice.
		/// </summary>
		public static void ErrorHandler(Exception ex)
		{
			if (g_frmMain != null && !g_frmMain.IsDisposed)
			{
				g_frmMain.ErrorHandler(ex);
			}
		}
	}
}
