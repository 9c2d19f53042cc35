namespace IXMENEX {
    partial class frmMain {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.dpMain = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileNewTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSep0 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileOverlay = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileClose = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSep2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileExport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSep3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFilePrint = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFilePrintPreview = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFilePrintSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSep4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFilePrintLabels = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSep5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileRecentFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSep6 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTools = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuToolsPreferences = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuToolsLabCalibrate = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuToolsCalibrateTempProbe = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuToolsCalibrateCurrent = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuToolsCalibrateVoltage = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuToolsSep0 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuToolsRegister = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindowHorizontal = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindowVertical = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpContents = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpIndex = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpSep0 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.tsbtnNew = new System.Windows.Forms.ToolStripButton();
            this.tsbtnOpen = new System.Windows.Forms.ToolStripButton();
            this.tsbtnSave = new System.Windows.Forms.ToolStripButton();
            this.tsbtnPrint = new System.Windows.Forms.ToolStripButton();
            this.tsSep0 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtnNewTest = new System.Windows.Forms.ToolStripButton();
            this.tsbtnTestProperties = new System.Windows.Forms.ToolStripButton();
            this.tsbtnStart = new System.Windows.Forms.ToolStripButton();
            this.tsbtnStop = new System.Windows.Forms.ToolStripButton();
            this.tsSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtnHelp = new System.Windows.Forms.ToolStripButton();
            this.ssMain = new System.Windows.Forms.StatusStrip();
            this.tsMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsCBA = new System.Windows.Forms.ToolStripStatusLabel();
            this.mnuMain.SuspendLayout();
            this.tsMain.SuspendLayout();
            this.ssMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // dpMain
            // 
            this.dpMain.ActiveAutoHideContent = null;
            this.dpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dpMain.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.dpMain.Location = new System.Drawing.Point(0, 55);
            this.dpMain.Name = "dpMain";
            this.dpMain.Size = new System.Drawing.Size(671, 424);
            this.dpMain.TabIndex = 1;
            this.dpMain.ActiveDocumentChanged += new System.EventHandler(this.dpMain_ActiveDocumentChanged);
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuTools,
            this.mnuWindow,
            this.mnuHelp});
            this.mnuMain.Location = new System.Drawing.Point(0, 0);
            this.mnuMain.MdiWindowListItem = this.mnuWindow;
            this.mnuMain.Name = "mnuMain";
            this.mnuMain.Size = new System.Drawing.Size(671, 24);
            this.mnuMain.TabIndex = 3;
            this.mnuMain.Text = "menuStrip1";
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileNewTest,
            this.mnuFileSep0,
            this.mnuFileOverlay,
            this.mnuFileOpen,
            this.mnuFileSep1,
            this.mnuFileClose,
            this.mnuFileSep2,
            this.mnuFileSave,
            this.mnuFileSaveAs,
            this.mnuFileExport,
            this.mnuFileSep3,
            this.mnuFilePrint,
            this.mnuFilePrintPreview,
            this.mnuFilePrintSetup,
            this.mnuFileSep4,
            this.mnuFilePrintLabels,
            this.mnuFileSep5,
            this.mnuFileRecentFiles,
            this.mnuFileSep6,
            this.mnuFileExit});
            this.mnuFile.MergeIndex = 0;
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Size = new System.Drawing.Size(37, 20);
            this.mnuFile.Text = "&File";
            // 
            // mnuFileNewTest
            // 
            this.mnuFileNewTest.Image = global::IXMENEX.Properties.Resources.new_document_16;
            this.mnuFileNewTest.Name = "mnuFileNewTest";
            this.mnuFileNewTest.Size = new System.Drawing.Size(152, 22);
            this.mnuFileNewTest.Text = "&New...";
            this.mnuFileNewTest.Click += new System.EventHandler(this.mnuFileNewTest_Click);
            // 
            // mnuFileSep0
            // 
            this.mnuFileSep0.Name = "mnuFileSep0";
            this.mnuFileSep0.Size = new System.Drawing.Size(149, 6);
            // 
            // mnuFileOverlay
            // 
            this.mnuFileOverlay.Name = "mnuFileOverlay";
            this.mnuFileOverlay.Size = new System.Drawing.Size(152, 22);
            this.mnuFileOverlay.Text = "O&verlay...";
            this.mnuFileOverlay.Click += new System.EventHandler(this.mnuFileOverlay_Click);
            // 
            // mnuFileOpen
            // 
            this.mnuFileOpen.Image = global::IXMENEX.Properties.Resources.open_document_16;
            this.mnuFileOpen.Name = "mnuFileOpen";
            this.mnuFileOpen.Size = new System.Drawing.Size(152, 22);
            this.mnuFileOpen.Text = "&Open...";
            this.mnuFileOpen.Click += new System.EventHandler(this.mnuFileOpen_Click);
            // 
            // mnuFileSep1
            // 
            this.mnuFileSep1.Name = "mnuFileSep1";
            this.mnuFileSep1.Size = new System.Drawing.Size(149, 6);
            // 
            // mnuFileClose
            // 
            this.mnuFileClose.Name = "mnuFileClose";
            this.mnuFileClose.Size = new System.Drawing.Size(152, 22);
            this.mnuFileClose.Text = "&Close";
            this.mnuFileClose.Click += new System.EventHandler(this.mnuFileClose_Click);
            // 
            // mnuFileSep2
            // 
            this.mnuFileSep2.Name = "mnuFileSep2";
            this.mnuFileSep2.Size = new System.Drawing.Size(149, 6);
            // 
            // mnuFileSave
            // 
            this.mnuFileSave.Image = global::IXMENEX.Properties.Resources.save_16;
            this.mnuFileSave.Name = "mnuFileSave";
            this.mnuFileSave.Size = new System.Drawing.Size(152, 22);
            this.mnuFileSave.Text = "&Save";
            this.mnuFileSave.Click += new System.EventHandler(this.mnuFileSave_Click);
            // 
            // mnuFileSaveAs
            // 
            this.mnuFileSaveAs.Name = "mnuFileSaveAs";
            this.mnuFileSaveAs.Size = new System.Drawing.Size(152, 22);
            this.mnuFileSaveAs.Text = "Save &As...";
            this.mnuFileSaveAs.Click += new System.EventHandler(this.mnuFileSaveAs_Click);
            // 
            // mnuFileExport
            // 
            this.mnuFileExport.Name = "mnuFileExport";
            this.mnuFileExport.Size = new System.Drawing.Size(152, 22);
            this.mnuFileExport.Text = "Expor&t...";
            this.mnuFileExport.Click += new System.EventHandler(this.mnuFileExport_Click);
            // 
            // mnuFileSep3
            // 
            this.mnuFileSep3.Name = "mnuFileSep3";
            this.mnuFileSep3.Size = new System.Drawing.Size(149, 6);
            // 
            // mnuFilePrint
            // 
            this.mnuFilePrint.Image = global::IXMENEX.Properties.Resources.print_16;
            this.mnuFilePrint.Name = "mnuFilePrint";
            this.mnuFilePrint.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.mnuFilePrint.Size = new System.Drawing.Size(152, 22);
            this.mnuFilePrint.Text = "&Print...";
            this.mnuFilePrint.Click += new System.EventHandler(this.mnuFilePrint_Click);
            // 
            // mnuFilePrintPreview
            // 
            this.mnuFilePrintPreview.Image = global::IXMENEX.Properties.Resources.print_preview_16;
            this.mnuFilePrintPreview.Name = "mnuFilePrintPreview";
            this.mnuFilePrintPreview.Size = new System.Drawing.Size(152, 22);
            this.mnuFilePrintPreview.Text = "Print Pre&view...";
            this.mnuFilePrintPreview.Click += new System.EventHandler(this.mnuFilePrintPreview_Click);
            // 
            // mnuFilePrintSetup
            // 
            this.mnuFilePrintSetup.Name = "mnuFilePrintSetup";
            this.mnuFilePrintSetup.Size = new System.Drawing.Size(152, 22);
            this.mnuFilePrintSetup.Text = "P&rint Setup...";
            this.mnuFilePrintSetup.Visible = false;
            this.mnuFilePrintSetup.Click += new System.EventHandler(this.mnuFilePrintSetup_Click);
            // 
            // mnuFileSep4
            // 
            this.mnuFileSep4.Name = "mnuFileSep4";
            this.mnuFileSep4.Size = new System.Drawing.Size(149, 6);
            // 
            // mnuFilePrintLabels
            // 
            this.mnuFilePrintLabels.Name = "mnuFilePrintLabels";
            this.mnuFilePrintLabels.Size = new System.Drawing.Size(152, 22);
            this.mnuFilePrintLabels.Text = "Print &Labels...";
            this.mnuFilePrintLabels.Click += new System.EventHandler(this.mnuFilePrintLabels_Click);
            // 
            // mnuFileSep5
            // 
            this.mnuFileSep5.Name = "mnuFileSep5";
            this.mnuFileSep5.Size = new System.Drawing.Size(149, 6);
            // 
            // mnuFileRecentFiles
            // 
            this.mnuFileRecentFiles.Name = "mnuFileRecentFiles";
            this.mnuFileRecentFiles.Size = new System.Drawing.Size(152, 22);
            this.mnuFileRecentFiles.Text = "Recent &Files";
            // 
            // mnuFileSep6
            // 
            this.mnuFileSep6.Name = "mnuFileSep6";
            this.mnuFileSep6.Size = new System.Drawing.Size(149, 6);
            // 
            // mnuFileExit
            // 
            this.mnuFileExit.Name = "mnuFileExit";
            this.mnuFileExit.Size = new System.Drawing.Size(152, 22);
            this.mnuFileExit.Text = "E&xit";
            this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // mnuTools
            // 
            this.mnuTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuToolsPreferences,
            this.mnuToolsLabCalibrate,
            this.mnuToolsSep0,
            this.mnuToolsRegister});
            this.mnuTools.Name = "mnuTools";
            this.mnuTools.Size = new System.Drawing.Size(48, 20);
            this.mnuTools.Text = "&Tools";
            // 
            // mnuToolsPreferences
            // 
            this.mnuToolsPreferences.Name = "mnuToolsPreferences";
            this.mnuToolsPreferences.Size = new System.Drawing.Size(212, 22);
            this.mnuToolsPreferences.Text = "&Preferences...";
            this.mnuToolsPreferences.Click += new System.EventHandler(this.mnuToolsPreferences_Click);
            // 
            // mnuToolsLabCalibrate
            // 
            this.mnuToolsLabCalibrate.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuToolsCalibrateTempProbe,
            this.mnuToolsCalibrateCurrent,
            this.mnuToolsCalibrateVoltage});
            this.mnuToolsLabCalibrate.Name = "mnuToolsLabCalibrate";
            this.mnuToolsLabCalibrate.Size = new System.Drawing.Size(212, 22);
            this.mnuToolsLabCalibrate.Text = "&Lab Calibrate";
            this.mnuToolsLabCalibrate.DropDownOpening += new System.EventHandler(this.mnuToolsLabCalibrate_DropDownOpening);
            // 
            // mnuToolsCalibrateTempProbe
            // 
            this.mnuToolsCalibrateTempProbe.Name = "mnuToolsCalibrateTempProbe";
            this.mnuToolsCalibrateTempProbe.Size = new System.Drawing.Size(185, 22);
            this.mnuToolsCalibrateTempProbe.Text = "&Temperature Probe...";
            this.mnuToolsCalibrateTempProbe.Click += new System.EventHandler(this.mnuToolsCalibrateTempProbe_Click);
            // 
            // mnuToolsCalibrateCurrent
            // 
            this.mnuToolsCalibrateCurrent.Name = "mnuToolsCalibrateCurrent";
            this.mnuToolsCalibrateCurrent.Size = new System.Drawing.Size(185, 22);
            this.mnuToolsCalibrateCurrent.Text = "&Current Calibrate...";
            this.mnuToolsCalibrateCurrent.Click += new System.EventHandler(this.mnuToolsCalibrateCurrent_Click);
            // 
            // mnuToolsCalibrateVoltage
            // 
            this.mnuToolsCalibrateVoltage.Name = "mnuToolsCalibrateVoltage";
            this.mnuToolsCalibrateVoltage.Size = new System.Drawing.Size(185, 22);
            this.mnuToolsCalibrateVoltage.Text = "&Voltage Calibrate...";
            this.mnuToolsCalibrateVoltage.Click += new System.EventHandler(this.mnuToolsVoltageCalibrate_Click);
            // 
            // mnuToolsSep0
            // 
            this.mnuToolsSep0.Name = "mnuToolsSep0";
            this.mnuToolsSep0.Size = new System.Drawing.Size(209, 6);
            // 
            // mnuToolsRegister
            // 
            this.mnuToolsRegister.Name = "mnuToolsRegister";
            this.mnuToolsRegister.Size = new System.Drawing.Size(212, 22);
            this.mnuToolsRegister.Text = "License &Keys and Names...";
            this.mnuToolsRegister.Click += new System.EventHandler(this.mnuToolsRegister_Click);
            // 
            // mnuWindow
            // 
            this.mnuWindow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuWindowHorizontal,
            this.mnuWindowVertical,
            this.toolStripMenuItem2});
            this.mnuWindow.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.mnuWindow.MergeIndex = 2;
            this.mnuWindow.Name = "mnuWindow";
            this.mnuWindow.Size = new System.Drawing.Size(63, 20);
            this.mnuWindow.Text = "&Window";
            this.mnuWindow.DropDownOpening += new System.EventHandler(this.mnuWindow_DropDownOpening);
            // 
            // mnuWindowHorizontal
            // 
            this.mnuWindowHorizontal.Name = "mnuWindowHorizontal";
            this.mnuWindowHorizontal.Size = new System.Drawing.Size(215, 22);
            this.mnuWindowHorizontal.Text = "New Horizontal Tab Group";
            this.mnuWindowHorizontal.Click += new System.EventHandler(this.mnuWindowHorizontal_Click);
            // 
            // mnuWindowVertical
            // 
            this.mnuWindowVertical.Name = "mnuWindowVertical";
            this.mnuWindowVertical.Size = new System.Drawing.Size(215, 22);
            this.mnuWindowVertical.Text = "New Vertical Tab Group";
            this.mnuWindowVertical.Click += new System.EventHandler(this.mnuWindowVertical_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(212, 6);
            // 
            // mnuHelp
            // 
            this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpContents,
            this.mnuHelpIndex,
            this.mnuHelpSep0,
            this.mnuHelpAbout});
            this.mnuHelp.MergeIndex = 3;
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Size = new System.Drawing.Size(44, 20);
            this.mnuHelp.Text = "&Help";
            // 
            // mnuHelpContents
            // 
            this.mnuHelpContents.Name = "mnuHelpContents";
            this.mnuHelpContents.Size = new System.Drawing.Size(142, 22);
            this.mnuHelpContents.Text = "&Contents";
            this.mnuHelpContents.Click += new System.EventHandler(this.mnuHelpContents_Click);
            // 
            // mnuHelpIndex
            // 
            this.mnuHelpIndex.Name = "mnuHelpIndex";
            this.mnuHelpIndex.Size = new System.Drawing.Size(142, 22);
            this.mnuHelpIndex.Text = "&Index";
            this.mnuHelpIndex.Click += new System.EventHandler(this.mnuHelpIndex_Click);
            // 
            // mnuHelpSep0
            // 
            this.mnuHelpSep0.Name = "mnuHelpSep0";
            this.mnuHelpSep0.Size = new System.Drawing.Size(139, 6);
            // 
            // mnuHelpAbout
            // 
            this.mnuHelpAbout.Name = "mnuHelpAbout";
            this.mnuHelpAbout.Size = new System.Drawing.Size(142, 22);
            this.mnuHelpAbout.Text = "&About CBA...";
            this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
            // 
            // tsMain
            // 
            this.tsMain.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbtnNew,
            this.tsbtnOpen,
            this.tsbtnSave,
            this.tsbtnPrint,
            this.tsSep0,
            this.tsbtnNewTest,
            this.tsbtnTestProperties,
            this.tsbtnStart,
            this.tsbtnStop,
            this.tsSep1,
            this.tsbtnHelp});
            this.tsMain.Location = new System.Drawing.Point(0, 24);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(671, 31);
            this.tsMain.TabIndex = 4;
            this.tsMain.Text = "toolStrip1";
            // 
            // tsbtnNew
            // 
            this.tsbtnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnNew.Image = global::IXMENEX.Properties.Resources.new_test_document;
            this.tsbtnNew.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtnNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnNew.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.tsbtnNew.Name = "tsbtnNew";
            this.tsbtnNew.Size = new System.Drawing.Size(28, 28);
            this.tsbtnNew.Text = "&New";
            this.tsbtnNew.ToolTipText = "New Test document";
            this.tsbtnNew.Click += new System.EventHandler(this.tsbtnNew_Click);
            // 
            // tsbtnOpen
            // 
            this.tsbtnOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnOpen.Image = global::IXMENEX.Properties.Resources.open_document_24;
            this.tsbtnOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnOpen.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.tsbtnOpen.Name = "tsbtnOpen";
            this.tsbtnOpen.Size = new System.Drawing.Size(28, 28);
            this.tsbtnOpen.Text = "&Open";
            this.tsbtnOpen.Click += new System.EventHandler(this.tsbtnOpen_Click);
            // 
            // tsbtnSave
            // 
            this.tsbtnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnSave.Image = global::IXMENEX.Properties.Resources.save_24;
            this.tsbtnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnSave.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.tsbtnSave.Name = "tsbtnSave";
            this.tsbtnSave.Size = new System.Drawing.Size(28, 28);
            this.tsbtnSave.Text = "&Save";
            this.tsbtnSave.Click += new System.EventHandler(this.tsbtnSave_Click);
            // 
            // tsbtnPrint
            // 
            this.tsbtnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnPrint.Image = global::IXMENEX.Properties.Resources.print_24;
            this.tsbtnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnPrint.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.tsbtnPrint.Name = "tsbtnPrint";
            this.tsbtnPrint.Size = new System.Drawing.Size(28, 28);
            this.tsbtnPrint.Text = "&Print";
            this.tsbtnPrint.Click += new System.EventHandler(this.tsbtnPrint_Click);
            // 
            // tsSep0
            // 
            this.tsSep0.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.tsSep0.Name = "tsSep0";
            this.tsSep0.Size = new System.Drawing.Size(6, 28);
            // 
            // tsbtnNewTest
            // 
            this.tsbtnNewTest.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnNewTest.Image = global::IXMENEX.Properties.Resources.new_test_24;
            this.tsbtnNewTest.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnNewTest.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.tsbtnNewTest.Name = "tsbtnNewTest";
            this.tsbtnNewTest.Size = new System.Drawing.Size(28, 28);
            this.tsbtnNewTest.Text = "New Test";
            this.tsbtnNewTest.ToolTipText = "New Test in current document";
            this.tsbtnNewTest.Click += new System.EventHandler(this.tsbtnNewTest_Click);
            // 
            // tsbtnTestProperties
            // 
            this.tsbtnTestProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnTestProperties.Image = global::IXMENEX.Properties.Resources.properties_doc_24;
            this.tsbtnTestProperties.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnTestProperties.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.tsbtnTestProperties.Name = "tsbtnTestProperties";
            this.tsbtnTestProperties.Size = new System.Drawing.Size(28, 28);
            this.tsbtnTestProperties.Text = "Properties";
            this.tsbtnTestProperties.Click += new System.EventHandler(this.tsbtnTestProperties_Click);
            // 
            // tsbtnStart
            // 
            this.tsbtnStart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnStart.Image = global::IXMENEX.Properties.Resources.Start;
            this.tsbtnStart.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnStart.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.tsbtnStart.Name = "tsbtnStart";
            this.tsbtnStart.Size = new System.Drawing.Size(28, 28);
            this.tsbtnStart.Text = "Start Test";
            this.tsbtnStart.Click += new System.EventHandler(this.tsbtnStart_Click);
            // 
            // tsbtnStop
            // 
            this.tsbtnStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnStop.Image = global::IXMENEX.Properties.Resources.Stop;
            this.tsbtnStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnStop.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.tsbtnStop.Name = "tsbtnStop";
            this.tsbtnStop.Size = new System.Drawing.Size(28, 28);
            this.tsbtnStop.Text = "Stop Test";
            this.tsbtnStop.Click += new System.EventHandler(this.tsbtnStop_Click);
            // 
            // tsSep1
            // 
            this.tsSep1.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.tsSep1.Name = "tsSep1";
            this.tsSep1.Size = new System.Drawing.Size(6, 28);
            // 
            // tsbtnHelp
            // 
            this.tsbtnHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnHelp.Image = global::IXMENEX.Properties.Resources.Help;
            this.tsbtnHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnHelp.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.tsbtnHelp.Name = "tsbtnHelp";
            this.tsbtnHelp.Size = new System.Drawing.Size(28, 28);
            this.tsbtnHelp.Text = "He&lp";
            this.tsbtnHelp.Click += new System.EventHandler(this.tsbtnHelp_Click);
            // 
            // ssMain
            // 
            this.ssMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMessage,
            this.tsCBA});
            this.ssMain.Location = new System.Drawing.Point(0, 479);
            this.ssMain.Name = "ssMain";
            this.ssMain.ShowItemToolTips = true;
            this.ssMain.Size = new System.Drawing.Size(671, 24);
            this.ssMain.TabIndex = 5;
            this.ssMain.Text = "statusStrip1";
            // 
            // tsMessage
            // 
            this.tsMessage.Name = "tsMessage";
            this.tsMessage.Size = new System.Drawing.Size(635, 19);
            this.tsMessage.Spring = true;
            this.tsMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsCBA
            // 
            this.tsCBA.AutoSize = false;
            this.tsCBA.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.tsCBA.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.tsCBA.Image = global::IXMENEX.Properties.Resources.USB2_Disconnected;
            this.tsCBA.Name = "tsCBA";
            this.tsCBA.Size = new System.Drawing.Size(21, 19);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(671, 503);
            this.Controls.Add(this.dpMain);
            this.Controls.Add(this.ssMain);
            this.Controls.Add(this.tsMain);
            this.Controls.Add(this.mnuMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.mnuMain;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "DALRORIX CBA III";
            this.MdiChildActivate += new System.EventHandler(this.frmMain_MdiChildActivate);
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.ssMain.ResumeLayout(false);
            this.ssMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private WeifenLuo.WinFormsUI.Docking.DockPanel dpMain;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.StatusStrip ssMain;
        private System.Windows.Forms.ToolStripMenuItem mnuFile;
        private System.Windows.Forms.ToolStripMenuItem mnuFileNewTest;
        private System.Windows.Forms.ToolStripSeparator mnuFileSep3;
        private System.Windows.Forms.ToolStripMenuItem mnuFileExit;
        private System.Windows.Forms.ToolStripMenuItem mnuWindow;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem mnuHelp;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpAbout;
        private System.Windows.Forms.ToolStripButton tsbtnNew;
        private System.Windows.Forms.ToolStripButton tsbtnOpen;
        private System.Windows.Forms.ToolStripButton tsbtnSave;
        private System.Windows.Forms.ToolStripButton tsbtnPrint;
        private System.Windows.Forms.ToolStripSeparator tsSep0;
        private System.Windows.Forms.ToolStripButton tsbtnHelp;
        private System.Windows.Forms.ToolStripButton tsbtnNewTest;
        private System.Windows.Forms.ToolStripSeparator mnuFileSep0;
        private System.Windows.Forms.ToolStripMenuItem mnuFileSave;
        private System.Windows.Forms.ToolStripMenuItem mnuFileSaveAs;
        private System.Windows.Forms.ToolStripMenuItem mnuFileOpen;
        private System.Windows.Forms.ToolStripSeparator mnuFileSep2;
        private System.Windows.Forms.ToolStripMenuItem mnuFilePrint;
        private System.Windows.Forms.ToolStripSeparator mnuFileSep4;
        private System.Windows.Forms.ToolStripMenuItem mnuFilePrintPreview;
        private System.Windows.Forms.ToolStripMenuItem mnuFilePrintSetup;
        private System.Windows.Forms.ToolStripButton tsbtnStart;
        private System.Windows.Forms.ToolStripButton tsbtnStop;
        private System.Windows.Forms.ToolStripSeparator tsSep1;
        private System.Windows.Forms.ToolStripMenuItem mnuFileRecentFiles;
        private System.Windows.Forms.ToolStripSeparator mnuFileSep6;
        private System.Windows.Forms.ToolStripButton tsbtnTestProperties;
        private System.Windows.Forms.ToolStripMenuItem mnuTools;
        private System.Windows.Forms.ToolStripMenuItem mnuToolsPreferences;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpContents;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpIndex;
        private System.Windows.Forms.ToolStripSeparator mnuHelpSep0;
        private System.Windows.Forms.ToolStripMenuItem mnuWindowHorizontal;
        private System.Windows.Forms.ToolStripMenuItem mnuWindowVertical;
        private System.Windows.Forms.ToolStripMenuItem mnuFileOverlay;
        private System.Windows.Forms.ToolStripMenuItem mnuFileExport;
        internal System.Windows.Forms.MenuStrip mnuMain;
        private System.Windows.Forms.ToolStripStatusLabel tsCBA;
        private System.Windows.Forms.ToolStripStatusLabel tsMessage;
        private System.Windows.Forms.ToolStripMenuItem mnuFilePrintLabels;
        private System.Windows.Forms.ToolStripSeparator mnuFileSep5;
        private System.Windows.Forms.ToolStripMenuItem mnuToolsRegister;
        private System.Windows.Forms.ToolStripSeparator mnuToolsSep0;
        private System.Windows.Forms.ToolStripSeparator mnuFileSep1;
        private System.Windows.Forms.ToolStripMenuItem mnuFileClose;
        private System.Windows.Forms.ToolStripMenuItem mnuToolsLabCalibrate;
        private System.Windows.Forms.ToolStripMenuItem mnuToolsCalibrateTempProbe;
        private System.Windows.Forms.ToolStripMenuItem mnuToolsCalibrateCurrent;
        private System.Windows.Forms.ToolStripMenuItem mnuToolsCalibrateVoltage;
    }
}
