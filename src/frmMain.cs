/*
 * Hosts the main window of a battery-test application: a docking panel holds one frmCBAPanel
 * document per test, and the menus, toolbar and status bar act on whichever panel is active.
 * Program starts it in stages that must run in order: Startup_InitForm builds the controls,
 * Startup_ReadOptions loads settings into the Program globals and creates the engine collection,
 * Startup_InitScreen places and shows the window, and Startup_Finish reopens files. State is
 * shared through Program.g_UserSettings, g_AppSettings, g_Engines, g_RegisteredKeys and
 * g_CBANames. Device-change messages reach WndProc and go to ConnectEngine, which reports unit
 * counts back through UpdateConnectState. Those reports are marshalled onto the UI thread. Closing
 * saves the dock layout and both settings objects.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace IXMENEX {
    public partial class frmMain : Form
    {
        private const int GW_HWNDPREV = 3;
        #region MutexCheck/WindowSwitch dll imports
        /// <summary>
        /// Win32 entry points used only by SwitchToWindow to find a window by title, restore it if
        /// minimized and bring it forward; window handles are passed as int.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "OpenIcon", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        private static extern int OpenIcon(int hwnd);
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "FindWindowA", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        private static extern int FindWindow(string lpClassName, string lpWindowName);
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "GetWindow", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        private static extern int GetWindow(int hwnd, int wCmd);
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SetForegroundWindow", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        private static extern int SetForegroundWindow(int hwnd);
        #endregion MutexCheck/WindowSwitch dll imports

        /// <summary>
        /// Holds the named mutex acquired by PreviousInstanceExists; keeping it in a field keeps
        /// the handle open for the life of the form, so a later process fails its zero-wait
        /// acquire.
        /// </summary>
        private System.Threading.Mutex m_objMutex;
        /// <summary>
        /// Created on first use and shared by Open and Overlay, so any option one handler sets
        /// stays on the dialog for the other unless that handler sets it again.
        /// </summary>
        private OpenFileDialog m_OpenFile;
        /// <summary>
        /// Shared by Print, Print Preview, Print Setup and Print Labels, so a printer or page
        /// choice made in one dialog carries over to the others.
        /// </summary>
        private System.Drawing.Printing.PrintDocument m_PrintDocument;
        private System.Windows.Forms.PrintDialog m_PrintDialog;
        private System.Windows.Forms.PrintPreviewDialog m_PrintPreviewDialog;
        /// <summary>
        /// Stays false until Startup_InitScreen has applied the saved bounds; OnMove and OnLayout
        /// ignore events before that, so startup layout does not overwrite the stored window
        /// position and size.
        /// </summary>
        private bool m_Loaded = false;
        /// <summary>
        /// Last unit count seen by UpdateConnectState_l; comparing a new count against it tells
        /// whether a unit was added.
        /// </summary>
        private int m_ConnectedCount;
        /// <summary>
        /// The dialogs below are created on first use and then reused, so each keeps its own field
        /// values between openings.
        /// </summary>
        private frmPrintLabels m_frmPrintLabels;
        private frmPrefs m_frmPrefs;
        private frmCalibrateTemp m_frmCalibrateTemp;
        private frmCalibrateCurrent m_frmCalibrateCurrent;
        private frmLicenseKeys m_frmLicenseKeys;
        private frmAbout m_frmAbout;
        private frmSelectEngine m_frmSelectEngine;
        private ConnectEngine m_ConnectEngine;
        /// <summary>
        /// Delegates for marshalling calls that arrive on other threads onto the UI thread; both
        /// are created in Startup_InitForm, before device notifications are registered.
        /// </summary>
        private delegate void ErrorHandlerInvoker(Exception ex);
        private ErrorHandlerInvoker m_dgErrorHandlerInvoker;
        private delegate void UpdateConnectStateInvoker(int Connected);
        private UpdateConnectStateInvoker m_dgUpdateConnectStateInvoker;
        /// <summary>
        /// Number used in the next new document title; it only grows, so closing documents never
        /// makes a number come back.
        /// </summary>
        private int m_NextNum = 1;
        /// <summary>
        /// Set whenever RestoreDockPanel runs, even with empty XML; OnClosing saves the dock layout
        /// only when it is set, so a session that never restored a layout leaves the stored one
        /// alone.
        /// </summary>
        private bool m_DockLoaded = false;
        private frmCalibrateVoltage m_frmCalibrateVoltage;
        /// <summary>
        /// Panel that last received DockEnter, kept so it can be sent DockLeave when another
        /// document becomes active.
        /// </summary>
        private frmCBAPanel m_ActivePanel;
        /// <summary>
        /// Reused so that messages arriving while it is shown are appended to it rather than
        /// opening a second dialog.
        /// </summary>
        private frmTestStopped m_frmTestStopped;

        #region Startup
        /// <summary>
        /// Builds no controls; Startup_InitForm must run first because every other member touches
        /// controls created by InitializeComponent.
        /// </summary>
        public frmMain()
        {
        }
        /// <summary>
        /// Runs Dispose(false), which still disposes the connect engine and calls
        /// Program.StopAllEngines when the form was never disposed explicitly.
        /// </summary>
        ~frmMain()
        {
            Dispose(false);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Checks for a running instance before creating any control, so a second process exits
        /// without building or showing a window. The delegates are created before
        /// Startup_ReadOptions registers for device notifications, since callbacks may need them as
        /// soon as those arrive.
        /// </summary>
        internal void Startup_InitForm()
        {
            CheckForPreviousInstance("Contoso Labs CBA III");

            this.InitializeComponent();
            // Must equal the mutex name passed above, because a later instance's SwitchToWindow
            // finds this window by its exact title; this replaces the title set by
            // InitializeComponent.
            this.Text = "Contoso Labs CBA III";
            m_dgErrorHandlerInvoker = new ErrorHandlerInvoker(ErrorHandler_l);

            m_dgUpdateConnectStateInvoker = new UpdateConnectStateInvoker(UpdateConnectState_l);

            this.InitForm();
        }
        /// <summary>
        /// Loads user and app settings into the Program globals, then rebuilds unit names and
        /// licence keys from the strings held in the app settings. It creates the engine collection
        /// and ConnectEngine, registers this window for device notifications and runs an initial
        /// device scan. Finally it picks the document style from the operating mode. dpMain must
        /// already exist, so Startup_InitForm has to run first.
        /// </summary>
        internal void Startup_ReadOptions(frmSplash SplashScreen)
        {
            // Read user settings
            UserSettings UserSettings = new UserSettings();
            UserSettings.Load();
            Program.g_UserSettings = UserSettings;

            // Read app settings
            AppSettings AppSettings = new AppSettings();
            AppSettings.Load();
            Program.g_AppSettings = AppSettings;

            // Names and keys are parsed from settings strings here and written back with ToString
            // by mnuToolsRegister_Click, so both formats must survive that round trip.
            Program.g_CBANames = new CBANames(Program.g_AppSettings.Names);
            Program.g_RegisteredKeys = new RegisteredKeys(Program.g_AppSettings.Keys);

            // Create engine table
            Program.g_Engines = new CBAEngineCollection();
            m_ConnectEngine = new ConnectEngine(Program.g_Engines);
            // Reading this.Handle creates the window handle if it does not exist yet;
            // WM_DEVICECHANGE messages then arrive in WndProc and are forwarded to this
            // ConnectEngine.
            m_ConnectEngine.RegisterForDeviceNotifications(this.Handle);
            if (m_ConnectEngine != null) {
                m_ConnectEngine.CheckDevices(true);
            }

            // Chosen once at startup: multi-unit mode uses tabbed MDI docking and shows the Window
            // menu; any other mode uses single-document docking and hides it.
            if (Program.g_Engines.OperatingMode == OpMode.MultiCBA) {
                dpMain.DocumentStyle = DocumentStyle.DockingMdi;
                mnuWindow.Visible = true;
            } else {
                dpMain.DocumentStyle = DocumentStyle.DockingSdi;
                mnuWindow.Visible = false;
            }
        }
        /// <summary>
        /// Applies either the saved bounds or a default centered at 60% of the primary screen, then
        /// disables document commands and builds the Recent Files submenu before showing the
        /// window. It needs the settings loaded by Startup_ReadOptions.
        /// </summary>
        internal void Startup_InitScreen(frmSplash SplashScreen)
        {
            // Move window to saved rectangle
            int Left, Top, Width, Height;
            FormWindowState SavedWindowState;
            if (Program.g_AppSettings.SaveWindowPos) {
                Left = Program.g_UserSettings.WindowPosLeft;
                Top = Program.g_UserSettings.WindowPosTop;
                Width = Program.g_UserSettings.WindowPosWidth;
                Height = Program.g_UserSettings.WindowPosHeight;
                // The stored value is cast straight back; OnLayout never stores Minimized, so a
                // value written by this form is Normal or Maximized.
                SavedWindowState = (FormWindowState)Program.g_UserSettings.WindowState;
            } else {
                // Default to centered window, 60% of primary display size
                Screen Prim = Screen.PrimaryScreen;
                // On a 1920x1080 screen this gives Left 384, Top 216, Width 1152, Height 648,
                // leaving 384 and 216 pixel margins on each side, so the window is centered.
                Left = (int)(Prim.Bounds.Width * 0.2);
                Top = (int)(Prim.Bounds.Height * 0.2);
                Width = (int)(Prim.Bounds.Width * 0.6);
                Height = (int)(Prim.Bounds.Height * 0.6);
                SavedWindowState = FormWindowState.Normal;
            }
            // No document is open yet, so every document command starts disabled.
            NullTestState();
            ConfigureRecentFiles();

            this.Bounds = new Rectangle(Left, Top, Width, Height);
            this.WindowState = SavedWindowState;
            this.Show();
            // Repaints the splash screen, which the newly shown main window may have covered.
            SplashScreen.Refresh();
            this.Refresh();
            // Set last so that the move and layout events raised by setting Bounds, WindowState
            // and Show above are not stored as user changes.
            m_Loaded = true;
        }
        /// <summary>
        /// In multi-unit mode it restores the saved dock layout, if reopening last files is on, and
        /// then opens a command-line file. In other modes it opens the command-line file or else
        /// the last file. Any exception is swallowed, so a file that fails to reopen does not stop
        /// startup.
        /// </summary>
        internal void Startup_Finish(frmSplash SplashScreen)
        {
            try {
                if (Program.g_Engines.OperatingMode == OpMode.MultiCBA) {
                    if (Program.g_AppSettings.OpenLastFiles) {
                        RestoreDockPanel(Program.g_AppSettings.DockConfig);
                    }
                    if (!string.IsNullOrEmpty(Program.g_OpenFilename) && File.Exists(Program.g_OpenFilename)) {
                        OpenFile(Program.g_OpenFilename);
                    }
                } else {
                    // If we have an open file on the command line, open it. otherwise open last order file.
                    string Filename = Program.g_OpenFilename;
                    // Only a null command-line name falls back to the last file; an empty name
                    // stays empty and the IsNullOrEmpty test below skips opening.
                    if (Filename == null && Program.g_AppSettings.OpenLastFiles) {
                        Filename = Program.g_AppSettings.LastFile;
                    }
                    if (!string.IsNullOrEmpty(Filename) && File.Exists(Filename)) {
                        OpenFile(Filename);
                    }
                }
            } catch {}
        }
        /// <summary>
        /// Empty hook kept as the final startup step.
        /// </summary>
        internal void Startup_AfterFinish()
        {
        }

        /// <summary>
        /// Writes the saved layout XML into a memory stream as UTF-8 and hands it to the dock panel
        /// with GetContentFromPersistString as the callback that recreates each document.
        /// </summary>
        private void RestoreDockPanel(string sXml)
        {
            m_DockLoaded = true;
            if (!string.IsNullOrEmpty(sXml)) {
                MemoryStream MemStream = null;
                StreamWriter StreamWrite = null;
                try {
                    MemStream = new MemoryStream();
                    StreamWrite = new StreamWriter(MemStream, System.Text.Encoding.UTF8);
                    StreamWrite.Write(sXml);
                    StreamWrite.Flush();
                    // Rewinds to the start; after writing, the stream sits at its end and the
                    // loader would read nothing.
                    MemStream.Position = 0;
                    DeserializeDockContent GetContent = new DeserializeDockContent(GetContentFromPersistString);
                    dpMain.LoadFromXml(MemStream, GetContent);
                } finally {
                    if (StreamWrite != null) {
                        StreamWrite.Close();
                    }
                    if (MemStream != null) {
                        MemStream.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Turns a saved persist string back into a panel. The string is tab-separated: type name,
        /// file name, then optional device id. For example "frmCBAPanel", a path that exists, and
        /// "3" give a panel for that file with device id 3. A missing file becomes an empty file
        /// name. An id that fails to parse stays 0. Other type names, or a string with no file name
        /// field, return null.
        /// </summary>
        private IDockContent GetContentFromPersistString(string persistString)
        {
            DockContent ContentToReturn = null;
            string[] TypeVals = persistString.Split(new char[] {'\t'});
            if (TypeVals.Length < 1) {
                return ContentToReturn;
            }
            if (TypeVals[0] == ShortTypeName(typeof(frmCBAPanel))) {
                if (TypeVals.Length < 2) {
                    return ContentToReturn;
                }
                string Filename = TypeVals[1];
                if (Filename == "" || !File.Exists(Filename)) {
                    Filename = "";
                }
                int deviceID = 0;
                if (TypeVals.Length > 2 && TypeVals[2] != "") {
                    int.TryParse(TypeVals[2], out deviceID);
                }
                ContentToReturn = new frmCBAPanel(Filename, deviceID);
            }
            return ContentToReturn;
        }
        private string ShortTypeName(Type t)
        {
            // Keeps the text after the last dot, so "IXMENEX.frmCBAPanel" becomes "frmCBAPanel".
            string[] Parts = t.ToString().Split(new char[] { '.' });
            return Parts[Parts.Length-1];
        }
        #endregion Startup

        #region Shutdown
        /// <summary>
        /// Device-change messages arrive here because Startup_ReadOptions registered this window's
        /// handle. They go to ConnectEngine before normal processing; every other message gets only
        /// base processing. Exceptions, including those from base processing, are swallowed.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            try {
                switch ((int)m.Msg) {
                    case 0x0219: // WM_DEVICECHANGE
                        if (m_ConnectEngine != null) {
                            m_ConnectEngine.OnDeviceChange(ref m);
                        }
                        break;
                    default:
                        break;
                }
                base.WndProc(ref m);
            } catch { }
        }
        /// <summary>
        /// Stores the position only in the Normal state, so maximizing or minimizing does not
        /// overwrite the restore position saved for the next start.
        /// </summary>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove (e);
            if (!m_Loaded) {
                return;
            }
            if (Program.g_UserSettings != null && this.WindowState == FormWindowState.Normal) {
                UserSettings UserSettings = Program.g_UserSettings; 
                UserSettings.WindowPosLeft = this.Left;
                UserSettings.WindowPosTop = this.Top;
            }
        }
        /// <summary>
        /// Stores width and height only in the Normal state, and stores the window state unless
        /// minimized, so closing while minimized restores the last Normal or Maximized state next
        /// time.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout (levent);
            if (!m_Loaded) {
                return;
            }
            try {
                if (Program.g_UserSettings != null) {
                    UserSettings UserSettings = Program.g_UserSettings; 
                    if (this.WindowState == FormWindowState.Normal) {
                        UserSettings.WindowPosWidth = this.Width;
                        UserSettings.WindowPosHeight = this.Height;
                    }
                    if (this.WindowState != FormWindowState.Minimized) {
                        UserSettings.WindowState = (int)this.WindowState;
                    }
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            }
        }
        /// <summary>
        /// Order matters here. Empty panels are closed first so they are left out of the saved
        /// layout. The layout is saved next. Without a multi-unit licence every document must then
        /// close, and if any refuses, shutdown is cancelled before settings are saved.
        /// base.OnClosing runs in finally, so the Closing event fires even after that early return.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            try {
                // Close empty docs
                List<frmCBAPanel> Panels = new List<frmCBAPanel>();
                foreach (IDockContent Content in dpMain.Documents) {
                    if (Content is frmCBAPanel) {
                        Panels.Add((frmCBAPanel)Content);
                    }
                }
                foreach (frmCBAPanel Panel in Panels) {
                    if (Panel.IsEmpty) {
                        Panel.Close();
                    }
                }

                // Save dockpanel configuration
                if (m_DockLoaded) {
                    MemoryStream MemStream = null;
                    StreamReader StreamRead = null;
                    try {
                        MemStream = new MemoryStream();
                        // The layout is written to memory, rewound and read back as a string,
                        // because the app settings keep it as text.
                        dpMain.SaveAsXml(MemStream, System.Text.Encoding.UTF8, true);
                        MemStream.Flush();
                        MemStream.Position = 0;
                        StreamRead = new StreamReader(MemStream, System.Text.Encoding.UTF8);
                        Program.g_AppSettings.DockConfig = StreamRead.ReadToEnd();
                    } finally {
                        if (StreamRead != null) {
                            StreamRead.Close();
                        }
                        if (MemStream != null) {
                            MemStream.Close();
                        }
                    }
                }

                // Without a multi-unit licence, a document that refuses to close (still not
                // disposed) cancels the shutdown, and settings are not saved on that path.
                if (Program.g_RegisteredKeys.MultiCBA == false) {
                    if (CloseAllDocs() == false) {
                        e.Cancel = true;
                        return;
                    }
                }

                // Persist application settings
                if (Program.g_UserSettings != null) {
                    Program.g_UserSettings.Save();
                }
                if (Program.g_AppSettings != null) {
                    Program.g_AppSettings.Save();
                }
            } finally {
                base.OnClosing (e);
            }
        }
        #endregion Shutdown

        #region File menu
        /// <summary>
        /// Disables document commands once the last MDI child has gone.
        /// </summary>
        private void frmMain_MdiChildActivate(object sender, EventArgs e)
        {
            try {
                if (this.MdiChildren.Length == 0) {
                    NullTestState();
                }
            } catch {}
        }
        /// <summary>
        /// Passes null so NewTestDoc chooses the engine itself.
        /// </summary>
        private void mnuFileNewTest_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                NewTestDoc(null);
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Without a multi-unit licence, existing documents are closed first, and nothing happens
        /// if one refuses. In multi-unit mode the user picks an engine, and a null choice aborts.
        /// Otherwise the first engine with no ParentPanel replaces the argument. The argument is
        /// used only when no engine is free. If both are null, a message is shown.
        /// </summary>
        private void NewTestDoc(CBAEngine ConnectEngine)
        {
            if (Program.g_RegisteredKeys.MultiCBA == false) {
                if (!CloseAllDocs()) {
                    return;
                }
            }
            if (Program.g_Engines.OperatingMode == OpMode.MultiCBA) {
                // Get engine to connect to
                if (m_frmSelectEngine == null) {
                    m_frmSelectEngine = new frmSelectEngine();
                }
                DialogResult Result = m_frmSelectEngine.ShowDialog(this, out ConnectEngine);
                if (ConnectEngine == null) {
                    return;
                }
            } else {
                // The collection's SyncRoot is held while walking it, so other code locking the
                // same object cannot change it mid-walk.
                lock (Program.g_Engines.SyncRoot) {
                    foreach (CBAEngine obj in Program.g_Engines) {
                        if (obj.ParentPanel == null) {
                            ConnectEngine = obj;
                            break;
                        }
                    }
                }
                if (ConnectEngine == null) {
                    MessageBox.Show(this, "No CBA units are available.", "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }

            // Create a new Order window
            {
                // The title is "Battery" plus the counter, e.g. "Battery3" when m_NextNum is 3;
                // the counter is then advanced for the next document.
                frmCBAPanel Child = new frmCBAPanel();
                Child.Display(this.dpMain, "Battery" + m_NextNum.ToString("0"), true, ConnectEngine);
                m_NextNum += 1;
            }
        }
        /// <summary>
        /// Copies the documents into an array before closing any, since closing changes
        /// dpMain.Documents. A document that is not disposed after Close refused to close, so the
        /// method stops there and returns false. Earlier documents stay closed and later ones stay
        /// open. With no documents it returns true.
        /// </summary>
        private bool CloseAllDocs()
        {
            if (dpMain.DocumentsCount > 0) {
                DockContent[] Docs = new DockContent[dpMain.DocumentsCount];
                int n = 0;
                foreach (DockContent Doc in dpMain.Documents) {
                    Docs[n++] = Doc;
                }
                for (n=0; n < Docs.Length; n++) {
                    Docs[n].Close();
                    if (!Docs[n].IsDisposed) {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Overlays one or more chosen files onto the active panel; without an active panel nothing
        /// is shown. An ApplicationException is shown as its plain message, and other exceptions go
        /// to the full error handler.
        /// </summary>
        private void mnuFileOverlay_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                frmCBAPanel Child = dpMain.ActiveDocument as frmCBAPanel;
                if (Child == null) {
                    return;
                }

                if (m_OpenFile == null) {
                    m_OpenFile = new OpenFileDialog();
                }
                m_OpenFile.AddExtension = true;
                m_OpenFile.CheckFileExists = true;
                m_OpenFile.Multiselect = true;
                m_OpenFile.DefaultExt = "bt2";
                m_OpenFile.Filter = "CBA II, III files (*.bt2)|*.bt2|All files (*.*)|*.*";
                m_OpenFile.FilterIndex = 0;
                DialogResult Result = m_OpenFile.ShowDialog(this);
                if (Result == DialogResult.Cancel) {
                    return;
                }

                Child.OverlayFiles(m_OpenFile.FileNames);
            } catch (ApplicationException ex) {
                MessageBox.Show(this, ex.Message, "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Starts in the remembered directory and remembers the chosen file's directory only after
        /// OpenFile returns, so a file that fails to open leaves the remembered directory
        /// unchanged.
        /// </summary>
        private void mnuFileOpen_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (m_OpenFile == null) {
                    m_OpenFile = new OpenFileDialog();
                }
                // Cleared so the dialog does not preselect the file chosen last time.
                m_OpenFile.FileName = "";
                m_OpenFile.InitialDirectory = RetrieveOpenFileDirectory();
                m_OpenFile.AddExtension = true;
                m_OpenFile.CheckFileExists = true;
                m_OpenFile.DefaultExt = "bt2";
                m_OpenFile.Filter = "CBA II, III files (*.bt2)|*.bt2|CBA I files (*.bt1)|*.bt1|All files (*.*)|*.*";
                m_OpenFile.FilterIndex = 0;
                DialogResult Result = m_OpenFile.ShowDialog(this);
                if (Result == DialogResult.Cancel) {
                    return;
                }

                OpenFile(m_OpenFile.FileName);
                SaveOpenFileDirectory(Path.GetDirectoryName(m_OpenFile.FileName));
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Returns the saved directory if it still exists. Otherwise it returns the "CBA" folder
        /// under My Documents if that exists, or My Documents itself. If the saved folder was
        /// deleted and Documents\CBA exists, the dialog starts there. Any exception returns the
        /// saved value unchanged.
        /// </summary>
        private string RetrieveOpenFileDirectory()
        {
            string OpenDirectory = Program.g_UserSettings.OpenFileDirectory;
            try {
                bool bInvalid = false;
                if (string.IsNullOrEmpty(OpenDirectory)) {
                    bInvalid = true;
                } else if (!Directory.Exists(OpenDirectory)) {
                    bInvalid = true;
                }
                if (bInvalid) {
                    string MyDocs = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    string CBADocs = Path.Combine(MyDocs, "CBA");
                    if (Directory.Exists(CBADocs)) {
                        return CBADocs;
                    } else {
                        return MyDocs;
                    }
                }
            } catch {}
            return OpenDirectory;
        }
        private void SaveOpenFileDirectory(string Directory)
        {
            Program.g_UserSettings.OpenFileDirectory = Directory;
        }
        /// <summary>
        /// Document commands are reset only if no document is active after the close; a refused
        /// close or another open document leaves them as they are.
        /// </summary>
        private void mnuFileClose_Click(object sender, EventArgs e)
        {
            try {
                frmCBAPanel Child = dpMain.ActiveDocument as frmCBAPanel;
                if (Child == null) {
                    return;
                }
                this.Cursor = Cursors.WaitCursor;
                Child.Close();
                if (dpMain.ActiveDocument == null) {
                    NullTestState();
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// The recent-file list and remembered directory are updated only when Child.Saved was
        /// false before the call and Save succeeded.
        /// </summary>
        private void mnuFileSave_Click(object sender, EventArgs e)
        {
            try {
                frmCBAPanel Child = dpMain.ActiveDocument as frmCBAPanel;
                if (Child == null) {
                    return;
                }
                this.Cursor = Cursors.WaitCursor;
                bool SavedAtStart = Child.Saved;
                if (Child.Save()) {
                    if (SavedAtStart == false) {
                        AddToRecentFiles(Child.Filename);
                        ConfigureRecentFiles();
                        SaveOpenFileDirectory(Path.GetDirectoryName(Child.Filename));
                    }
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// After a successful Save As the new name goes to the top of the recent files, the menu is
        /// rebuilt and its directory is remembered.
        /// </summary>
        private void mnuFileSaveAs_Click(object sender, EventArgs e)
        {
            try {
                frmCBAPanel Child = dpMain.ActiveDocument as frmCBAPanel;
                if (Child == null) {
                    return;
                }
                this.Cursor = Cursors.WaitCursor;
                if (Child.SaveAs()) {
                    // Add to recent files, update menu
                    AddToRecentFiles(Child.Filename);
                    ConfigureRecentFiles();
                    SaveOpenFileDirectory(Path.GetDirectoryName(Child.Filename));
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        private void mnuFileExport_Click(object sender, EventArgs e)
        {
            try {
                frmCBAPanel Child = dpMain.ActiveDocument as frmCBAPanel;
                if (Child == null) {
                    return;
                }
                this.Cursor = Cursors.WaitCursor;
                Child.Export();
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Needs at least one installed printer and an active panel. The panel is attached to the
        /// shared print document only for the Print call. The finally block detaches it even if
        /// printing throws, and a cancelled dialog returns before anything is attached.
        /// </summary>
        private void mnuFilePrint_Click(object sender, EventArgs e)
        {
            try {
                if (PrinterSettings.InstalledPrinters.Count == 0) {
                    MessageBox.Show(this, "Before you can print, you need to install a printer.", "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                frmCBAPanel Child = dpMain.ActiveDocument as frmCBAPanel;
                if (Child == null) {
                    return;
                }
                this.Cursor = Cursors.WaitCursor;
                // Get print object
                if (m_PrintDocument == null) {
                    m_PrintDocument = new PrintDocument();
                }
                if (m_PrintDialog == null) {
                    m_PrintDialog = new PrintDialog();
                    // Requests the newer style print dialog; the same dialog object is reused on
                    // later prints.
                    m_PrintDialog.UseEXDialog = true;
                }
                m_PrintDialog.Document = m_PrintDocument;
                DialogResult Result = m_PrintDialog.ShowDialog(this);
                if (Result == DialogResult.Cancel) {
                    return;
                }

                try {
                    Child.AttachPrintDoc(m_PrintDocument);
                    m_PrintDocument.Print();
                } finally {
                    Child.DetachPrintDoc(m_PrintDocument);
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Attaches the active panel to the shared print document for the length of the modal
        /// preview and detaches it in finally.
        /// </summary>
        private void mnuFilePrintPreview_Click(object sender, EventArgs e)
        {
            try {
                if (PrinterSettings.InstalledPrinters.Count == 0) {
                    MessageBox.Show(this, "Before you can print, you need to install a printer.", "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                frmCBAPanel Child = dpMain.ActiveDocument as frmCBAPanel;
                if (Child == null) {
                    return;
                }
                this.Cursor = Cursors.WaitCursor;
                // Get print object
                if (m_PrintDocument == null) {
                    m_PrintDocument = new PrintDocument();
                }
                if (m_PrintPreviewDialog == null) {
                    m_PrintPreviewDialog = new PrintPreviewDialog();
                }
                m_PrintPreviewDialog.Document = m_PrintDocument;
                try {
                    Child.AttachPrintDoc(m_PrintDocument);

                    // A maximized window gets a preview 80% of the form's size, placed 10% in from
                    // the screen edges. A 1920x1040 form on a 1920x1080 screen gives 1536x832 at
                    // (192, 108). Otherwise the preview copies the main window's size and
                    // location.
                    if (this.WindowState == FormWindowState.Maximized) {
                        m_PrintPreviewDialog.StartPosition = FormStartPosition.Manual;
                        m_PrintPreviewDialog.Size = new Size((int)(this.Size.Width * .8), (int) (this.Size.Height * .8));
                        Screen CurScreen = Screen.FromControl(this);
                        m_PrintPreviewDialog.Location = new Point((int)(CurScreen.Bounds.Width * .1), (int) (CurScreen.Bounds.Height * .1));
                    } else {
                        m_PrintPreviewDialog.StartPosition = FormStartPosition.CenterParent;
                        m_PrintPreviewDialog.Size = Size;
                        m_PrintPreviewDialog.Location = Location;
                    }

                    m_PrintPreviewDialog.ShowDialog(this);
                } finally {
                    Child.DetachPrintDoc(m_PrintDocument);
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// The menu item is hidden in the designer. Page and printer choices made here are stored
        /// in the shared print document that Print and Print Preview use.
        /// </summary>
        private void mnuFilePrintSetup_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (m_PrintDocument == null) {
                    m_PrintDocument = new PrintDocument();
                }
                PageSetupDialog PageSetup = new PageSetupDialog();
                PageSetup.Document = m_PrintDocument;
                PageSetup.AllowPrinter = true;
                PageSetup.ShowDialog(this);
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Label printing is given the remembered directory and the shared document's current
        /// printer name. The directory the dialog reports back is stored, even when it is
        /// unchanged.
        /// </summary>
        private void mnuFilePrintLabels_Click(object sender, EventArgs e)
        {
            try {
                if (PrinterSettings.InstalledPrinters.Count == 0) {
                    MessageBox.Show(this, "Before you can print, you need to install a printer.", "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                this.Cursor = Cursors.WaitCursor;
                // Get print object
                if (m_PrintDocument == null) {
                    m_PrintDocument = new PrintDocument();
                }
                if (m_frmPrintLabels == null) {
                    m_frmPrintLabels = new frmPrintLabels();
                }
                m_frmPrintLabels.ShowDialog(this, RetrieveOpenFileDirectory(), m_PrintDocument.PrinterSettings.PrinterName);
                SaveOpenFileDirectory(m_frmPrintLabels._InitialDirectory);
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Each item's Tag holds the full path set by ConfigureRecentFiles. An ApplicationException
        /// shows its message and drops the file from the list. Any other exception keeps the entry.
        /// </summary>
        private void RecentFile_Click(object sender, EventArgs e)
        {
            string sFilename = null;
            try {
                ToolStripButton Widget = (ToolStripButton)sender;
                sFilename = (string)Widget.Tag;

                OpenFile(sFilename);
            } catch (ApplicationException ex) {
                MessageBox.Show(this, ex.Message, "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                if (!string.IsNullOrEmpty(sFilename)) {
                    RemoveFromRecentFiles(sFilename);
                    ConfigureRecentFiles();
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Close runs OnClosing, which can cancel the exit when a document refuses to close.
        /// </summary>
        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            try {
                Close();
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            }
        }
        #endregion File Menu

        #region Tools menu
        /// <summary>
        /// After OK, every open panel reapplies the app settings, and the dialog's RedrawChart flag
        /// is passed to each one.
        /// </summary>
        private void mnuToolsPreferences_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (m_frmPrefs == null) {
                    m_frmPrefs = new frmPrefs();
                }
                DialogResult Result = m_frmPrefs.ShowDialog(this, Program.g_AppSettings);
                if (Result == DialogResult.OK) {
                    foreach (IDockContent Content in dpMain.Documents) {
                        if (Content is frmCBAPanel) {
                            frmCBAPanel Panel = (frmCBAPanel)Content;
                            Panel.ConfigureAppSettings(m_frmPrefs.RedrawChart);
                        }
                    }
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Calibrates against the first engine in the collection only. Readings are shown rounded
        /// to 0.1, or 999 without an engine. On OK the entered Fahrenheit value is converted back
        /// with CalculateExtTempReverse, and the offset becomes that minus the engine's
        /// AvgExternalTemp truncated to int. A reverse value of 520 with an average of 512.7 stores
        /// 8.
        /// </summary>
        private void mnuToolsCalibrateTempProbe_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (m_frmCalibrateTemp == null) {
                    m_frmCalibrateTemp = new frmCalibrateTemp();
                }
                if (Program.g_Engines.Count < 1) {
                    return;
                }
                CBAEngine Engine = Program.g_Engines[0];
                float DegreesC = (Engine != null ? (float)Math.Round(Engine.AvgExternalTempC, 1) : 999);
                float DegreesF = (Engine != null ? (float)Math.Round(Engine.AvgExternalTempF, 1) : 999);
                DialogResult Result = m_frmCalibrateTemp.ShowDialog(this, DegreesC, DegreesF);
                if (Result == DialogResult.OK) {
                    // Checked again because the collection can change while the modal dialog is
                    // open, and index 0 would then fail.
                    if (Program.g_Engines.Count < 1) {
                        return;
                    }
                    Engine = Program.g_Engines[0];
                    int TempF = Program.CalculateExtTempReverse(m_frmCalibrateTemp.DegreesF);
                    Program.g_AppSettings.ExtTempOffset = TempF - (int)Engine.AvgExternalTemp;
                    Program.g_AppSettings.Save();
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Shows the stored current offset and saves the edited value only on OK.
        /// </summary>
        private void mnuToolsCalibrateCurrent_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (m_frmCalibrateCurrent == null) {
                    m_frmCalibrateCurrent = new frmCalibrateCurrent();
                }
                DialogResult Result = m_frmCalibrateCurrent.ShowDialog(this, Program.g_AppSettings.LabCalCurrentOffset);
                if (Result == DialogResult.OK) {
                    Program.g_AppSettings.LabCalCurrentOffset = m_frmCalibrateCurrent.CurrentOffset;
                    Program.g_AppSettings.Save();
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Wired to the Voltage Calibrate item. It shows the stored lead resistance and saves the
        /// dialog's RCalc only on OK.
        /// </summary>
        private void mnuToolsVoltageCalibrate_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (m_frmCalibrateVoltage == null) {
                    m_frmCalibrateVoltage = new frmCalibrateVoltage();
                }
                DialogResult Result = m_frmCalibrateVoltage.ShowDialog(this, Program.g_AppSettings.TestLeadResistance);
                if (Result == DialogResult.OK) {
                    Program.g_AppSettings.TestLeadResistance = m_frmCalibrateVoltage.RCalc;
                    Program.g_AppSettings.Save();
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// The dialog receives the live key, name and engine objects. After OK, every panel
        /// refreshes its unit name and the key and name objects are serialized back into app
        /// settings. A failure while refreshing names is swallowed, so the save still happens.
        /// </summary>
        private void mnuToolsRegister_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (m_frmLicenseKeys == null) {
                    m_frmLicenseKeys = new frmLicenseKeys();
                }
                DialogResult Result = m_frmLicenseKeys.ShowDialog(this, Program.g_RegisteredKeys, Program.g_CBANames, Program.g_Engines);
                if (Result == DialogResult.OK) {
                    // Refresh selected engine names
                    try {
                        foreach (IDockContent Content in dpMain.Documents) {
                            if (Content is frmCBAPanel) {
                                ((frmCBAPanel)Content).RefreshCBAName();
                            }
                        }
                    } catch {}

                    Program.g_AppSettings.Keys = Program.g_RegisteredKeys.ToString();
                    Program.g_AppSettings.Names = Program.g_CBANames.ToString();
                    Program.g_AppSettings.Save();
                }
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Evaluated every time the submenu opens, so voltage calibration follows the current
        /// operating mode and is disabled in Standard mode.
        /// </summary>
        private void mnuToolsLabCalibrate_DropDownOpening(object sender, EventArgs e)
        {
            try {
                mnuToolsCalibrateVoltage.Enabled = (Program.g_Engines.OperatingMode != OpMode.Standard);
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            }
        }
        #endregion Tools menu

        #region Window menu
        /// <summary>
        /// The tab-group commands need the active document's pane to hold more than one tab, since
        /// moving its only tab out would leave the pane empty. With no active document, both items
        /// keep their previous state.
        /// </summary>
        private void mnuWindow_DropDownOpening(object sender, EventArgs e)
        {
            try {
                DockContent Active = dpMain.ActiveDocument as DockContent;
                if (Active != null) {
                    bool HaveAuxiliaryPanes = (Active.PanelPane.Contents.Count > 1);
                    mnuWindowHorizontal.Enabled = HaveAuxiliaryPanes;
                    mnuWindowVertical.Enabled = HaveAuxiliaryPanes;
                }
            } catch {}
        }
        /// <summary>
        /// Moves the active document into a new pane below its current one, taking half the space.
        /// </summary>
        private void mnuWindowHorizontal_Click(object sender, EventArgs e)
        {
            try {
                DockContent Active = dpMain.ActiveDocument as DockContent;
                if (Active != null && Active.PanelPane.Contents.Count > 1) {
                    Active.Show(Active.PanelPane, DockAlignment.Bottom, 0.5);
                }
            } catch {}
        }
        /// <summary>
        /// Moves the active document into a new pane to the right of its current one, taking half
        /// the space.
        /// </summary>
        private void mnuWindowVertical_Click(object sender, EventArgs e)
        {
            try {
                DockContent Active = dpMain.ActiveDocument as DockContent;
                if (Active != null && Active.PanelPane.Contents.Count > 1) {
                    Active.Show(Active.PanelPane, DockAlignment.Right, 0.5);
                }
            } catch {}
        }
        #endregion Window menu

        #region Help menu
        /// <summary>
        /// The help file is expected beside the executing assembly; this opens its table of
        /// contents.
        /// </summary>
        private void mnuHelpContents_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                string ExeDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string ExePathAndFile = Path.Combine(ExeDirectory, "IXMENEX.chm");
                Help.ShowHelp(this, ExePathAndFile, HelpNavigator.TableOfContents);
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Same help file as Contents, opened at its index.
        /// </summary>
        private void mnuHelpIndex_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                string ExeDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string ExePathAndFile = Path.Combine(ExeDirectory, "IXMENEX.chm");
                Help.ShowHelp(this, ExePathAndFile, HelpNavigator.Index);
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        private void mnuHelpAbout_Click(object sender, EventArgs e)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (m_frmAbout == null) {
                    m_frmAbout = new frmAbout();
                }
                DialogResult Result = m_frmAbout.ShowDialog(this);
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        #endregion Help menu

        #region ToolBar
        /// <summary>
        /// Toolbar buttons defer to the matching menu item's Enabled state, so SetTestState and
        /// NullTestState control both through the menu items.
        /// </summary>
        private void tsbtnNew_Click(object sender, EventArgs e)
        {
            if (mnuFileNewTest.Enabled) {
                mnuFileNewTest_Click(sender, e);
            }
        }
        private void tsbtnOpen_Click(object sender, EventArgs e)
        {
            if (mnuFileOpen.Enabled) {
                mnuFileOpen_Click(sender, e);
            }
        }
        private void tsbtnSave_Click(object sender, EventArgs e)
        {
            if (mnuFileSave.Enabled) {
                mnuFileSave_Click(sender, e);
            }
        }
        private void tsbtnPrint_Click(object sender, EventArgs e)
        {
            if (mnuFilePrint.Enabled) {
                mnuFilePrint_Click(sender, e);
            }
        }
        /// <summary>
        /// Starts a new test inside the active document rather than creating a new document.
        /// </summary>
        private void tsbtnNewTest_Click(object sender, EventArgs e)
        {
            try {
                frmCBAPanel Panel = dpMain.ActiveDocument as frmCBAPanel;
                if (Panel == null) {
                    return;
                }
                Panel.NewTest();
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Public entry point that creates a new document exactly as the File menu does.
        /// </summary>
        public void NewTestDocument()
        {
            mnuFileNewTest_Click(this, EventArgs.Empty);
        }
        private void tsbtnTestProperties_Click(object sender, EventArgs e)
        {
            try {
                frmCBAPanel Panel = dpMain.ActiveDocument as frmCBAPanel;
                if (Panel == null) {
                    return;
                }
                Panel.TestProperties();
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        private void tsbtnStart_Click(object sender, EventArgs e)
        {
            try {
                frmCBAPanel Panel = dpMain.ActiveDocument as frmCBAPanel;
                if (Panel == null) {
                    return;
                }
                Panel.StartTest();
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
       }
        private void tsbtnStop_Click(object sender, EventArgs e)
        {
            try {
                frmCBAPanel Panel = dpMain.ActiveDocument as frmCBAPanel;
                if (Panel == null) {
                    return;
                }
                Panel.StopTest();
            } catch (Exception ex) {
                Program.ErrorHandler(ex);
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        private void tsbtnHelp_Click(object sender, EventArgs e)
        {
            mnuHelpContents_Click(sender, e);
        }
        #endregion ToolBar

        #region DockPanel events
        /// <summary>
        /// Sends DockLeave to the previously active panel and DockEnter to the new one. A non-panel
        /// document, or none, leaves m_ActivePanel null, so no leave is sent later.
        /// </summary>
        private void dpMain_ActiveDocumentChanged(object sender, EventArgs e)
        {
            try {
                if (m_ActivePanel != null) {
                    m_ActivePanel.DockLeave();
                }
                frmCBAPanel panel = dpMain.ActiveDocument as frmCBAPanel;
                if (panel != null) {
                    panel.DockEnter();
                }
                m_ActivePanel = panel;
            } catch {}
        }
        #endregion DockPanel events

        #region Form management
        /// <summary>
        /// Environment.Exit ends the process at once after bringing the earlier window forward,
        /// before this instance shows anything.
        /// </summary>
        private void CheckForPreviousInstance(string MutexName)
        {
            if (PreviousInstanceExists(MutexName) ) {
                SwitchToWindow(MutexName);
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// A zero-timeout WaitOne returns true when this process acquires the mutex, so the result
        /// is true only while another process owns it. If a previous owner ended without releasing
        /// it, WaitOne throws AbandonedMutexException instead.
        /// </summary>
        private bool PreviousInstanceExists(string MutexName)
        {
            m_objMutex = new System.Threading.Mutex(false, MutexName);
            return !m_objMutex.WaitOne(0, false);
        }
        /// <summary>
        /// Finds a top-level window by exact title, restores it if minimized and makes it the
        /// foreground window. The return values are ignored, including a zero handle when no window
        /// matches.
        /// </summary>
        private void SwitchToWindow(string strWindowtext)
        {
            int hWnd = FindWindow(null, strWindowtext);
            OpenIcon(hWnd);
            SetForegroundWindow(hWnd);
        }
        private void InitForm()
        {
            dpMain.Theme = new DefaultDockTheme();
        }
        #endregion Form management

        #region TestOrder management
        /// <summary>
        /// The Properties button follows TestConfigured, and Start doubles as Pause. Stopped or
        /// Paused shows the Start image, while any other state shows Pause. An unconfigured test
        /// disables it. Stop is enabled whenever the state is not Stopped. Save, export, overlay
        /// and print commands are always enabled here. A configured, running test shows Pause with
        /// Stop enabled.
        /// </summary>
        public void SetTestState(bool TestConfigured, TestState State, bool TestComplete, bool DirtyState)
        {
            this.tsbtnNewTest.Enabled = true;
            this.tsbtnTestProperties.Enabled = TestConfigured;
            if (TestConfigured) {
                if (State == TestState.Stopped || State == TestState.Paused) {
                    tsbtnStart.Enabled = true;
                    tsbtnStart.ToolTipText = "Start";
                    tsbtnStart.Image = Properties.Resources.Start_16;
                } else {
                    tsbtnStart.Enabled = true;
                    tsbtnStart.ToolTipText = "Pause";
                    tsbtnStart.Image = Properties.Resources.Pause;
                }
            } else {
                tsbtnStart.Enabled = false;
                tsbtnStart.ToolTipText = "Start";
                tsbtnStart.Image = Properties.Resources.Start_16;
            }
            tsbtnStop.Enabled = (State != TestState.Stopped);
            mnuFileSave.Enabled = true;
            mnuFileSaveAs.Enabled = true;
            mnuFileExport.Enabled = true;
            mnuFileOverlay.Enabled = true;
            tsbtnSave.Enabled = true;
            mnuFilePrint.Enabled = true;
            mnuFilePrintPreview.Enabled = true;
            tsbtnPrint.Enabled = true;
        }
        /// <summary>
        /// Disables every command that needs a document; New and Open are not touched here, so they
        /// stay available.
        /// </summary>
        public void NullTestState()
        {
            this.tsbtnNewTest.Enabled = false;
            this.tsbtnTestProperties.Enabled = false;
            tsbtnStart.Enabled = false;
            tsbtnStop.Enabled = false;
            mnuFileSave.Enabled = false;
            mnuFileSaveAs.Enabled = false;
            mnuFileExport.Enabled = false;
            mnuFileOverlay.Enabled = false;
            tsbtnSave.Enabled = false;
            mnuFilePrint.Enabled = false;
            mnuFilePrintPreview.Enabled = false;
            tsbtnPrint.Enabled = false;
        }
        /// <summary>
        /// If a panel already has this exact file name, it is activated instead. The comparison is
        /// ordinal, so names that differ only in case count as different files. A new panel opens
        /// when the engine collection is null, a multi-unit licence exists or all documents closed.
        /// The panel gets device id 0 and no engine, and the file is added to the recent list.
        /// </summary>
        private void OpenFile(string Filename)
        {
            frmCBAPanel Child;
            foreach (IDockContent Content in dpMain.Documents) {
                if (Content is frmCBAPanel) {
                    Child = (frmCBAPanel)Content;
                    if (Child.Filename == Filename) {
                        Child.Activate();
                        return;
                    }
                }
            }
            if (Program.g_Engines == null || Program.g_RegisteredKeys.MultiCBA || CloseAllDocs()) {
                Child = new frmCBAPanel(Filename, 0);
                Child.Display(dpMain, Filename, false, null);

                // Add to recent files, update menu
                AddToRecentFiles(Filename);
                ConfigureRecentFiles();
            }
        }
        #endregion TestOrder management

        #region Recent Files management
        /// <summary>
        /// Keeps a most-recent-first list capped at 8 entries. Opening b from [a, b, c] gives [b,
        /// a, c], and a ninth distinct file drops the oldest entry. Matching is ordinal.
        /// </summary>
        private void AddToRecentFiles(string Filename)
        {
            List<string> RecentFiles = Program.g_UserSettings.GetRecentFiles();
            if (RecentFiles.Contains(Filename)) {
                RecentFiles.Remove(Filename);
            }
            RecentFiles.Insert(0, Filename);
            while (RecentFiles.Count > 8) {
                RecentFiles.RemoveAt(RecentFiles.Count-1);
            }
            Program.g_UserSettings.SetRecentFiles(RecentFiles);
        }
        /// <summary>
        /// Settings are written back only when the file was present.
        /// </summary>
        private void RemoveFromRecentFiles(string Filename)
        {
            List<string> RecentFiles = Program.g_UserSettings.GetRecentFiles();
            if (RecentFiles.Contains(Filename)) {
                RecentFiles.Remove(Filename);
                Program.g_UserSettings.SetRecentFiles(RecentFiles);
            }
        }
        /// <summary>
        /// Rebuilds the submenu from user settings each time. Each item is a ToolStripButton whose
        /// Tag and tooltip hold the full path and whose text is the file name. An empty list shows
        /// a disabled "None" item.
        /// </summary>
        private void ConfigureRecentFiles()
        {
            // Remove old menu set
            foreach (ToolStripItem item in mnuFileRecentFiles.DropDownItems) {
                // Removal works with a new delegate because delegates with the same target and
                // method compare equal; this detaches the old items before they are cleared.
                item.Click -= new EventHandler(RecentFile_Click);
            }
            mnuFileRecentFiles.DropDownItems.Clear();

            // Create new menu
            foreach (string filename in Program.g_UserSettings.GetRecentFiles()) {
                string MenuText = filename;
                try {
                    // If GetFileName throws, the item shows the full path, and its ampersands are
                    // not escaped.
                    MenuText = ToMenuText(Path.GetFileName(filename));
                } catch {}
                ToolStripButton Widget = new ToolStripButton(MenuText);
                Widget.Tag = filename;
                Widget.ToolTipText = filename;
                Widget.Click += new EventHandler(RecentFile_Click);
                mnuFileRecentFiles.DropDownItems.Add(Widget);
            }
            if (mnuFileRecentFiles.DropDownItems.Count == 0) {
                mnuFileRecentFiles.DropDownItems.Add("None").Enabled = false;
            }

            // Refresh menu
            mnuFileRecentFiles.DropDown.AutoSize = false;
            mnuFileRecentFiles.DropDown.AutoSize = true;
        }
        /// <summary>
        /// A single ampersand marks a menu mnemonic, so it is doubled to show literally;
        /// "R&amp;D.bt2" becomes "R&amp;&amp;D.bt2".
        /// </summary>
        private string ToMenuText(string FileText)
        {
            return FileText.Replace("&", "&&");
        }
        #endregion Recent Files management

        #region Error handling
        /// <summary>
        /// Can be called from any thread. Off the UI thread it uses Invoke, so the caller waits
        /// until the message box is closed. A disposed form ignores the call, and any exception is
        /// swallowed.
        /// </summary>
        public void ErrorHandler(Exception ex)
        {
            try {
                if (!this.IsDisposed) {
                    if (this.InvokeRequired) {
                        this.Invoke(m_dgErrorHandlerInvoker, ex);
                    } else {
                        ErrorHandler_l(ex);
                    }
                }
            } catch{}
        }
        /// <summary>
        /// Shows ex.ToString(), so the text includes the exception type and stack trace.
        /// </summary>
        private void ErrorHandler_l(Exception ex)
        {
            try {
                MessageBox.Show(this, ex.ToString(), "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            } catch {}
        }
        #endregion Error handling

        // Called by ConnectEngine when CBA connection count changes.
        public void UpdateConnectState(int ConnectedCount)
        {
            // BeginInvoke posts the update and returns at once, so the reporting thread never
            // waits for the UI thread.
            if (!this.IsDisposed) {
                try {
                    if (this.InvokeRequired) {
                        this.BeginInvoke(m_dgUpdateConnectStateInvoker, ConnectedCount);
                    } else {
                        UpdateConnectState_l(ConnectedCount);
                    }
                } catch {}
            }
        }
        /// <summary>
        /// Updates the status icon and tooltip. It reattaches free engines to panels waiting for
        /// their serial and detaches engines that are not started. Depending on whether the count
        /// rose, it then opens a document or tells the active panel the connection changed.
        /// </summary>
        private void UpdateConnectState_l(int ConnectedCount)
        {
            try {
                // Connected means the count rose: 1 to 2 is true, while 2 to 1 and 2 to 2 are
                // false.
                bool Connected = (ConnectedCount > m_ConnectedCount);
                m_ConnectedCount = ConnectedCount;
                if (ConnectedCount > 0) {
                    tsCBA.Image = Properties.Resources.USB2_Connected;
                    tsCBA.ToolTipText = (ConnectedCount == 1 ?
                        "Connected to CBA unit." :
                        "Connected to " + ConnectedCount.ToString("0") + " CBA units.");
                    // Reconnect to engine, if any.
                    frmCBAPanel panel;
                    lock(Program.g_Engines) {
                        foreach (CBAEngine engine in Program.g_Engines) {
                            if (engine.ParentPanel == null) {
                                foreach (IDockContent Content in dpMain.Documents) {
                                    if (Content is frmCBAPanel) {
                                        panel = (frmCBAPanel)Content;
                                        // A free engine goes to the first engineless panel whose
                                        // StickySerial matches its serial number; the break stops
                                        // it being offered to a second panel.
                                        if (panel.Engine == null && panel.StickySerial == engine.SerialNumber) {
                                            panel.ConnectEngine(engine);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // in case a test is started, restart errant USB port services.
                    foreach (IDockContent Content in dpMain.Documents) {
                        if (Content is frmCBAPanel) {
                            panel = (frmCBAPanel)Content;
                            if (panel.Engine != null && panel.Engine.Started == false) {
                                panel.DisconnectEngine();
                            }
                        }
                    }
                } else {
                    tsCBA.Image = Properties.Resources.USB2_Disconnected;
                    tsCBA.ToolTipText = "Not connected to CBA unit.";
                }

                // Create a blank document
                if (Connected && Program.g_OpenFilename == null) {
                    // Only without a multi-unit licence, using the last engine in the collection.
                    // NewTestDoc first closes existing documents and may pick the first free
                    // engine instead of this one.
                    if (Program.g_RegisteredKeys.MultiCBA == false) {
                        NewTestDoc(Program.g_Engines[Program.g_Engines.Count-1]);
                    }
                } else if (Connected == false) {
                    // Let test panels know that connection was lost.
                    frmCBAPanel Panel = dpMain.ActiveDocument as frmCBAPanel;
                    // Only the active panel is told; other open panels get no notice here.
                    if (Panel != null) {
                        Panel.ConnectionsChanged(Connected);
                    }
                }
            } catch {}
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it posts the rescan with BeginInvoke
        /// and returns without waiting, unless the form is disposed.
        /// </summary>
        public void EngineDisconnected()
        {
            try {
                if (this.InvokeRequired == false) {
                    EngineDisconnected_l();
                } else if (!this.IsDisposed) {
                    MethodInvoker self = new MethodInvoker(EngineDisconnected_l);
                    this.BeginInvoke(self);
                }
            } catch {}
        }
        private void EngineDisconnected_l()
        {
            try {
                if (m_ConnectEngine != null) {
                    m_ConnectEngine.CheckDevices(false);
                }
            } catch {}
        }

        /// <summary>
        /// Keeps one dialog. If it is already visible, the message is appended to it; otherwise the
        /// dialog opens modally with this message.
        /// </summary>
        public void ShowTestStoppedMessage(string Message)
        {
            if (m_frmTestStopped == null) {
                m_frmTestStopped = new frmTestStopped();
            }
            if (m_frmTestStopped.Visible) {
                m_frmTestStopped.AddMessage(Message);
            } else {
                m_frmTestStopped.ShowDialog(this, Message);
            }
        }

        /// <summary>
        /// Disposes the connect engine and clears the field, so WndProc stops forwarding device
        /// messages. Program.StopAllEngines runs on both the dispose and finalizer paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            try {
                if (m_ConnectEngine != null) {
                    m_ConnectEngine.Dispose();
                    m_ConnectEngine = null;
                }
            } catch {}
            Program.StopAllEngines();
            base.Dispose(disposing);
        }
    }
}
