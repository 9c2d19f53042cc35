using System;
using System.Drawing.Printing;
using WeifenLuo.WinFormsUI.Docking;

namespace IXMENEX
{
	public partial class frmCBAPanel : DockContent
	{
		public frmCBAPanel() { }
		public frmCBAPanel(string Filename, int deviceID) { }
		internal CBAEngine Engine { get { return null; } }
		public int StickySerial { get { return 0; } }
		public bool IsEmpty { get { return true; } }
		public bool Saved { get { return false; } }
		public string Filename { get { return ""; } }
		internal void Display(DockPanel Panel, string Title, bool NewTest, CBAEngine Engine) { Text = Title; Show(Panel, DockState.Document); }
		internal void ConnectEngine(CBAEngine Engine) { }
		public void DisconnectEngine() { }
		public void ConnectionsChanged(bool Connected) { }
		public bool Save() { return false; }
		public bool SaveAs() { return false; }
		public void Export() { }
		public void AttachPrintDoc(PrintDocument Doc) { }
		public void DetachPrintDoc(PrintDocument Doc) { }
		public void OverlayFiles(string[] Files) { }
		public void ConfigureAppSettings(bool RedrawChart) { }
		public void RefreshCBAName() { }
		public void NewTest() { }
		public void TestProperties() { }
		public void StartTest() { }
		public void StopTest() { }
		public void DockEnter() { }
		public void DockLeave() { }
		internal void _UpdateState(CBAEngine Engine) { }
		public void _StopTest(string Message) { }
	}
}
