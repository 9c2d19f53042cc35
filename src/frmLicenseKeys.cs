/*
 * Lets the user manage CBA license keys and names in two list views: licensed entries at the top
 * and unlicensed or unnamed units below. ShowDialog builds working collections from the text form
 * of the caller's keys and names. OnPopulateForm fills both lists from those collections and from
 * the engine collection. The Add, Delete and License buttons then move rows and their backing
 * objects between the two lists. Only when the dialog ends with OK is the working text parsed back
 * into the caller's objects. Column clicks sort either list with a shared comparer and set a
 * header arrow, and a right-click menu can identify an engine by its serial.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IXMENEX
{
	internal class frmLicenseKeys : IXMENEX.frmOKCancelApplyBase
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lstLicenseKeys;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.ColumnHeader colLicensee;
		private System.Windows.Forms.ColumnHeader colCBASerial;
		private System.Windows.Forms.ColumnHeader colLicenseKey;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ListView lstCBANames;
		private System.Windows.Forms.ColumnHeader colName2;
		private System.Windows.Forms.ColumnHeader colCBASerial2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnLicense;
		private System.Windows.Forms.ContextMenuStrip mnuList;
		private System.Windows.Forms.ToolStripMenuItem mnuListIdentify;
		private System.Windows.Forms.ImageList ilListSort;

		/// <summary>
		/// Declared as a class so the marshaller passes a pointer to it as the last argument of the
		/// second SendMessageW overload. With sequential layout the field order is the struct
		/// layout, so fields must not be reordered.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		private class LVCOLUMN
		{
			public int mask;
			public int fmt;
			public int cx;
			public IntPtr pszText;
			public int cchTextMax;
			public int iSubItem;
			public int iImage;
			public int iOrder;
		}

		private const int LVM_GETHEADER = 4127;
		private const int HDM_SETIMAGELIST = 4616;
		private const int LVM_SETCOLUMN = 4122;
		private const int LVCF_FMT = 1;
		private const int LVCF_IMAGE = 16;
		private const int LVCFMT_IMAGE = 2048;
		private const int LVCFMT_BITMAP_ON_RIGHT = 4096;
		private const int LVM_GETCOLUMNW = 4191;
		private const int LVM_SETCOLUMNW = 4192;

		/// <summary>
		/// These values are added to LVCFMT_BITMAP_ON_RIGHT to form the header format. Up is 1024,
		/// down is 512 and none is 0.
		/// </summary>
		public enum WindowsArrow : int
		{
			WIN_ARROW_NONE = 0,
			WIN_ARROW_UP = 512 + 512,
			WIN_ARROW_DOWN = 512
		}

		[DllImport("user32.dll", CharSet=CharSet.Unicode)]
		private static extern IntPtr SendMessageW(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

		[DllImport("user32.dll", CharSet=CharSet.Unicode)]
		private static extern IntPtr SendMessageW(IntPtr hWnd, int msg, IntPtr wp, LVCOLUMN lvcol);

		public frmLicenseKeys()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Initialize this form
			//
			InitForm();
		}

		private void lstLicenseKeys_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			try
			{
				// A label that is empty or only white space is rejected and the old name stays. A
				// null label, which is what a cancelled edit gives, throws here and ends in the
				// empty catch.
				if (e.Label.TrimEnd(new char[0]) == "")
				{
					e.CancelEdit = true;
					return;
				}

				// Rows in this list carry their KeyInfo in Tag, so a rename changes the working
				// key collection directly.
				KeyInfo pKeyInfo = (KeyInfo)lstLicenseKeys.Items[e.Item].Tag;
				pKeyInfo.Name = e.Label;
			}
			catch {}
		}

		private void lstLicenseKeys_ItemActivate(object sender, System.EventArgs e)
		{
			try
			{
				if (lstLicenseKeys.SelectedItems.Count > 0)
				{
					lstLicenseKeys.SelectedItems[0].BeginEdit();
				}
			}
			catch {}
		}

		private void lstLicenseKeys_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				switch(e.KeyCode)
				{
					case System.Windows.Forms.Keys.F2:
						if (lstLicenseKeys.SelectedItems.Count > 0)
						{
							lstLicenseKeys.SelectedItems[0].BeginEdit();
						}
						break;
				}
			}
			catch {}
		}

		private void lstLicenseKeys_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				SetDeleteEnabled();
			}
			catch {}
		}

		private void lst_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			try
			{
				ListView pView = (ListView)sender;

				// Only this handler and OnPopulateForm set the sorter, so it is either null or a
				// CBANamesComparer.
				CBANamesComparer pOldSorter = (CBANamesComparer)pView.ListViewItemSorter;

				// A new column starts ascending with an up arrow. Clicking the same column again
				// flips it: if the old sorter was ascending, the arrow becomes down and the sort
				// becomes descending.
				WindowsArrow nNewArrow = WindowsArrow.WIN_ARROW_UP;
				if ((pOldSorter != null) && (pOldSorter.Column == e.Column))
				{
					nNewArrow = pOldSorter.Ascending ? WindowsArrow.WIN_ARROW_DOWN : WindowsArrow.WIN_ARROW_UP;
				}

				//
				// Set the arrow glyph on the correct column header.
				//

				for (int i = 0; i < pView.Columns.Count; i++)
				{
					// The arrow is cleared on every other column so only one header shows a sort
					// arrow.
					this.ColumnSortImage(pView, i, (i == e.Column) ? nNewArrow : WindowsArrow.WIN_ARROW_NONE);
				}

				//
				// Sort the list view
				//

				pView.ListViewItemSorter = new CBANamesComparer(e.Column, (nNewArrow == WindowsArrow.WIN_ARROW_UP));
			}
			catch {}
		}

		private void ColumnSortImage(ListView view, int index, WindowsArrow Arrow)
		{
			// A negative index is not checked here.
			if (index >= view.Columns.Count)
			{
				throw new ArgumentOutOfRangeException("Column index out of range");
			}

			LVCOLUMN hd = new LVCOLUMN();
			hd.mask = LVCF_FMT;
			hd.mask = LVCF_FMT;
			// For WIN_ARROW_UP this gives 1024 + 4096 = 5120, and for WIN_ARROW_NONE just 4096.
			hd.fmt = (int)Arrow + LVCFMT_BITMAP_ON_RIGHT;
			hd.iImage = 0;
			hd.cchTextMax = 0;
			hd.cx = 0;
			hd.iOrder = 0;
			hd.iSubItem = 0;
			hd.pszText = IntPtr.Zero;

			// The column index travels as wParam and the filled LVCOLUMN as lParam.
			IntPtr nRes = SendMessageW(view.Handle, LVM_SETCOLUMNW, (IntPtr)index, hd);
		}

		private void lstCBANames_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			try
			{
				if (e.Label.TrimEnd(new char[0]) == "")
				{
					e.CancelEdit = true;
					return;
				}

				ListViewItem pItem = lstCBANames.Items[e.Item];

				// Named rows carry a CBAName, so renaming only updates it.
				if (pItem.Tag != null)
				{
					((CBAName)pItem.Tag).Name = e.Label;
				}
				else
				{
					// A row with a null Tag is an engine that was listed without a name. Naming it
					// creates a CBAName, but only if the serial text parses as a 16-bit unsigned
					// value.
					ushort nSerial;
					if (UInt16.TryParse(pItem.SubItems[1].Text, out nSerial))
					{
						pItem.Tag = m_Names.Add(new CBAName(e.Label, nSerial));
					}
				}
			}
			catch {}
		}

		private void lstCBANames_ItemActivate(object sender, System.EventArgs e)
		{
			try
			{
				if (lstCBANames.SelectedItems.Count > 0)
				{
					lstCBANames.SelectedItems[0].BeginEdit();
				}
			}
			catch {}
		}



		private void lstCBANames_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				switch(e.KeyCode)
				{
					case System.Windows.Forms.Keys.F2:
						if (lstCBANames.SelectedItems.Count > 0)
						{
							lstCBANames.SelectedItems[0].BeginEdit();
						}
						break;
				}
			}
			catch {}
		}

		private void lstCBANames_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				SetLicenseEnabled();
			}
			catch {}
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;

				// The key dialog is created on first use, then reused by Add and License and
				// disposed in Dispose.
				if (m_frmNewKey == null)
				{
					m_frmNewKey  = new frmNewKey();
				}

				KeyInfo pKeyInfo;
				if (m_frmNewKey.ShowDialog(this, out pKeyInfo) == DialogResult.OK)
				{
					m_Keys.Add(pKeyInfo);

					ListViewItem pItem = new ListViewItem(pKeyInfo.Name);
					pItem.Tag = pKeyInfo;
					pItem.SubItems.Add(pKeyInfo.Serial.ToString("0"));
					pItem.SubItems.Add(pKeyInfo.Licensee);
					pItem.SubItems.Add(pKeyInfo.LicenseKey);
					lstLicenseKeys.Items.Add(pItem);

					int i;
					for(i = 0; i < lstCBANames.Items.Count; i++)
					{
						pItem = lstCBANames.Items[i];
						// The serial is formatted with "0" exactly as the rows were built, so the
						// text match finds the same unit. Only the first matching row is moved out
						// of the unlicensed list.
						if (pItem.SubItems[1].Text == pKeyInfo.Serial.ToString("0"))
						{
							if (pItem.Tag != null) m_Names.Remove((CBAName)pItem.Tag);
							lstCBANames.Items.Remove(pItem);
							break;
						}
					}
					// Only adding, deleting or licensing a key sets this flag. Renames alone do
					// not trigger the restart notice.
					m_bKeysModified = true;
					OnModified();
				}
			}
			catch (Exception ex)
			{
				Program.ErrorHandler(ex);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (lstLicenseKeys.SelectedItems.Count == 0) return;

				this.Cursor = Cursors.WaitCursor;

				// MultiSelect is off, so the first selected index is the only one.
				int nSelected = lstLicenseKeys.SelectedIndices[0];
				ListViewItem pItem = lstLicenseKeys.Items[nSelected];
				KeyInfo pKeyInfo = (KeyInfo)pItem.Tag;

				if (pKeyInfo == null) return;

				if (MessageBox.Show(this, "Are you sure you want to delete CBA Serial #" + pKeyInfo.Serial.ToString(), "Contoso Labs CBA III", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
				{
					lstLicenseKeys.Items.Remove(pItem);

					// The deleted key's unit returns to the lower list with a new CBAName tag, so
					// it can still be renamed or licensed again.
					ListViewItem pNewItem = new ListViewItem(pKeyInfo.Name);
					pNewItem.SubItems.Add(pKeyInfo.Serial.ToString("0"));
					CBAName pCBAName = new CBAName(pKeyInfo.Name, pKeyInfo.Serial);
					m_Names.Add(pCBAName);
					pNewItem.Tag = pCBAName;
					lstCBANames.Items.Add(pNewItem);

					m_Keys.Remove(pKeyInfo);
					SetDeleteEnabled();
					m_bKeysModified = true;
					OnModified();
				}
			}
			catch (Exception ex)
			{
				Program.ErrorHandler(ex);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void SetDeleteEnabled()
		{
			btnDelete.Enabled = (lstLicenseKeys.SelectedItems.Count > 0);
		}

		private void btnLicense_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (lstCBANames.SelectedItems.Count == 0) return;

				this.Cursor = Cursors.WaitCursor;

				if (m_frmNewKey == null)
				{
					m_frmNewKey  = new frmNewKey();
				}

				ListViewItem pItem = lstCBANames.SelectedItems[0];

				KeyInfo pKeyInfo;
				// The key dialog is prefilled with the selected row's name and serial text.
				if (m_frmNewKey.ShowDialog(this, pItem.Text, pItem.SubItems[1].Text, out pKeyInfo) == DialogResult.OK)
				{
					m_Keys.Add(pKeyInfo);

					ListViewItem pNewItem = new ListViewItem(pKeyInfo.Name);
					pNewItem.Tag = pKeyInfo;
					pNewItem.SubItems.Add(pKeyInfo.Serial.ToString("0"));
					pNewItem.SubItems.Add(pKeyInfo.Licensee);
					pNewItem.SubItems.Add(pKeyInfo.LicenseKey);
					lstLicenseKeys.Items.Add(pNewItem);


					if (pItem.Tag != null) m_Names.Remove((CBAName)pItem.Tag);
					lstCBANames.Items.Remove(pItem);

					m_bKeysModified = true;
					OnModified();
				}
			}
			catch (Exception ex)
			{
				Program.ErrorHandler(ex);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void SetLicenseEnabled()
		{
			btnLicense.Enabled = (lstCBANames.SelectedItems.Count > 0);
		}

		/// <summary>
		/// Shared by both list views; for both, column 1 holds the serial number.
		/// </summary>
		private class CBANamesComparer : IComparer
		{
			private int m_Column;
			private bool m_Ascending;

			public CBANamesComparer()
			{
				m_Column = 0;
				m_Ascending = true;
			}

			public CBANamesComparer(int Column, bool Ascending)
			{
				m_Column = Column;
				m_Ascending =  Ascending;
			}

			public int Column
			{
				get
				{
					return m_Column;
				}
			}

			public bool Ascending
			{
				get
				{
					return m_Ascending;
				}
			}

			#region IComparer Members

			public int Compare(object x, object y)
			{
				try
				{
					// Serials are compared as integers, so 9 sorts before 10, while every other
					// column is compared as text.
					if (m_Column == 1) // Serial # Column
					{
						int n1 = int.Parse(((ListViewItem)x).SubItems[m_Column].Text);
						int n2 = int.Parse(((ListViewItem)y).SubItems[m_Column].Text);

						if (m_Ascending)
							return n1.CompareTo(n2);
						else
							return n2.CompareTo(n1);
					}
					else
					{
						if (m_Ascending)
							return String.Compare(((ListViewItem)x).SubItems[m_Column].Text, ((ListViewItem)y).SubItems[m_Column].Text);
						else
							return String.Compare(((ListViewItem)y).SubItems[m_Column].Text, ((ListViewItem)x).SubItems[m_Column].Text);
					}
				}
				catch {}
				// A cast or parse failure makes the pair compare as equal instead of breaking the
				// sort.
				return 0;
			}

			#endregion
		}

		private void lst_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				// Only the right button opens the menu, and only over an item.
				if((e.Button & MouseButtons.Right) > 0)
				{
					ListView pView = (ListView)sender;

					//
					// Get selected item from point
					//

					ListViewItem pItem = pView.GetItemAt(e.X, e.Y);
					if (pItem != null)
					{
						//
						// Use Item
						//

						int nSerial = 0;
						// Zero means no engine, which both the menu state and
						// mnuListIdentify_Click rely on.
						m_SelectedSerial = 0;
						if (int.TryParse(pItem.SubItems[1].Text, out nSerial)) // Serial #
						{
							// The lookup uses the program-wide engine collection, not m_Engines.
							if (Program.g_Engines.GetFromSerial(nSerial) != null)
							{
								m_SelectedSerial = nSerial;
							}
						}

						mnuListIdentify.Enabled = (m_SelectedSerial != 0);

						//
						// Show Context Menu
						//

						mnuList.Show(pView, e.Location);
					}
				}
			}
			catch {}
		}

		private void mnuListIdentify_Click(object sender, EventArgs e)
		{
			try
			{
				if (m_SelectedSerial != 0)
				{
					//
					// Identify Engine
					//

					CBAEngine pEngine = Program.g_Engines.GetFromSerial(m_SelectedSerial);

					if (pEngine != null)
					{
						pEngine.Identify();
					}
				}
			}
			catch {}
		}

		private RegisteredKeys m_Keys;
		private CBANames m_Names;
		private CBAEngineCollection m_Engines;

		public DialogResult ShowDialog(Form Parent, RegisteredKeys Keys, CBANames Names, CBAEngineCollection Engines)
		{
			// Working collections are built by round-tripping through ToString. Edits made while
			// the dialog is open therefore touch only these, and Cancel leaves the caller's
			// objects as they were.
			m_Keys = new RegisteredKeys(Keys.ToString());
			m_Names = new CBANames(Names.ToString());
			m_Engines = Engines;

			m_bKeysModified = false;
			// Gives the licensed list focus when the dialog opens.
			lstLicenseKeys.Select();

			DialogResult dRes = base.ShowDialog(Parent);
			if (dRes == DialogResult.OK)
			{
				// On OK the working state is written back by parsing its text into the caller's
				// objects.
				Keys.Parse(m_Keys.ToString());
				Names.Parse(m_Names.ToString());
			}
			// The restart notice is shown only when an added, deleted or licensed key was kept.
			if (dRes == DialogResult.OK && m_bKeysModified)
			{
				MessageBox.Show(this, "You must exit and restart the program before changes will take affect.", "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}

			return dRes;
		}

		private frmNewKey m_frmNewKey;
		private bool m_bKeysModified;
		private int m_SelectedSerial;

		private void InitForm()
		{
		}

		protected override void OnPopulateForm()
		{
			this.lstLicenseKeys.BeginUpdate();
			try
			{
				//
				// Clear lstLicenseKeys
				//

				this.lstLicenseKeys.Items.Clear();
				// Removing the sorter lists rows in collection order and drops any earlier sort
				// choice.
				this.lstLicenseKeys.ListViewItemSorter = null;

				//
				// Insert items to lstLicenseKeys
				//

				ListViewItem pItem;
				foreach (KeyInfo pKeyInfo in m_Keys)
				{
					pItem = new ListViewItem(pKeyInfo.Name);
					pItem.Tag = pKeyInfo;
					pItem.SubItems.Add(pKeyInfo.Serial.ToString("0"));
					pItem.SubItems.Add(pKeyInfo.Licensee);
					pItem.SubItems.Add(pKeyInfo.LicenseKey);
					this.lstLicenseKeys.Items.Add(pItem);
				}
			}
			finally
			{
				this.lstLicenseKeys.EndUpdate();
				// Both buttons are reset because the lists were just rebuilt with nothing
				// selected.
				SetDeleteEnabled();
				SetLicenseEnabled();
			}

			lstCBANames.BeginUpdate();
			try
			{
				//
				// Clear lstCBANames
				//

				this.lstCBANames.Items.Clear();
				this.lstCBANames.ListViewItemSorter = null;

				//
				// Insert items to lstCBANames
				//

				ListViewItem pItem;
				foreach (CBAName pName in m_Names)
				{
					pItem = new ListViewItem(pName.Name);
					pItem.Tag = pName;
					pItem.SubItems.Add(pName.Serial.ToString("0"));
					this.lstCBANames.Items.Add(pItem);
				}

				//
				// Insert CBAs that are not yet named
				//

				lock(m_Engines)
				{
					// Only engines with neither a key nor a name are added. They get a null Tag,
					// which lstCBANames_AfterLabelEdit uses to create a new CBAName.
					foreach (CBAEngine pEngine in m_Engines)
					{
						if (pEngine.Key == null && pEngine.CBAName == null)
						{
							pItem = new ListViewItem(pEngine.Name);
							pItem.Tag = null;
							pItem.SubItems.Add(pEngine.SerialNumber.ToString("0"));
							this.lstCBANames.Items.Add(pItem);
						}
					}
				}

			}
			finally
			{
				lstCBANames.EndUpdate();
			}
		}

		protected override void OnOK()
		{
			try
			{
				// Errors from the base OK handling are reported through Program.ErrorHandler
				// instead of propagating out of the click.
				base.OnOK ();
			}
			catch (Exception e)
			{
				Program.ErrorHandler(e);
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				// The reused key dialog is owned by this form, so it is disposed along with it.
				if (m_frmNewKey != null)
				{
					m_frmNewKey.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLicenseKeys));
			this.lstLicenseKeys = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colCBASerial = new System.Windows.Forms.ColumnHeader();
			this.colLicensee = new System.Windows.Forms.ColumnHeader();
			this.colLicenseKey = new System.Windows.Forms.ColumnHeader();
			this.mnuList = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuListIdentify = new System.Windows.Forms.ToolStripMenuItem();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.lstCBANames = new System.Windows.Forms.ListView();
			this.colName2 = new System.Windows.Forms.ColumnHeader();
			this.colCBASerial2 = new System.Windows.Forms.ColumnHeader();
			this.ilListSort = new System.Windows.Forms.ImageList(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnLicense = new System.Windows.Forms.Button();
			this.mnuList.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(502, 243);
			this.btnApply.Visible = false;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(502, 301);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(502, 273);
			// 
			// lstLicenseKeys
			// 
			this.lstLicenseKeys.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lstLicenseKeys.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colCBASerial,
            this.colLicensee,
            this.colLicenseKey});
			this.lstLicenseKeys.HideSelection = false;
			this.lstLicenseKeys.LabelEdit = true;
			this.lstLicenseKeys.Location = new System.Drawing.Point(12, 24);
			this.lstLicenseKeys.MultiSelect = false;
			this.lstLicenseKeys.Name = "lstLicenseKeys";
			this.lstLicenseKeys.Size = new System.Drawing.Size(482, 136);
			this.lstLicenseKeys.TabIndex = 1;
			this.lstLicenseKeys.UseCompatibleStateImageBehavior = false;
			this.lstLicenseKeys.View = System.Windows.Forms.View.Details;
			this.lstLicenseKeys.ItemActivate += new System.EventHandler(this.lstLicenseKeys_ItemActivate);
			this.lstLicenseKeys.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lstLicenseKeys_AfterLabelEdit);
			this.lstLicenseKeys.SelectedIndexChanged += new System.EventHandler(this.lstLicenseKeys_SelectedIndexChanged);
			this.lstLicenseKeys.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lst_ColumnClick);
			this.lstLicenseKeys.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lst_MouseDown);
			this.lstLicenseKeys.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstLicenseKeys_KeyDown);
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 83;
			// 
			// colCBASerial
			// 
			this.colCBASerial.Text = "CBA Serial #";
			this.colCBASerial.Width = 90;
			// 
			// colLicensee
			// 
			this.colLicensee.Text = "Licensee";
			this.colLicensee.Width = 120;
			// 
			// colLicenseKey
			// 
			this.colLicenseKey.Text = "License Key";
			this.colLicenseKey.Width = 180;
			// 
			// mnuList
			// 
			this.mnuList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuListIdentify});
			this.mnuList.Name = "mnuList";
			this.mnuList.Size = new System.Drawing.Size(115, 26);
			// 
			// mnuListIdentify
			// 
			this.mnuListIdentify.Name = "mnuListIdentify";
			this.mnuListIdentify.Size = new System.Drawing.Size(114, 22);
			this.mnuListIdentify.Text = "&Identify";
			this.mnuListIdentify.Click += new System.EventHandler(this.mnuListIdentify_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAdd.Location = new System.Drawing.Point(502, 24);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(88, 24);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "A&dd";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDelete.Location = new System.Drawing.Point(502, 52);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(88, 24);
			this.btnDelete.TabIndex = 3;
			this.btnDelete.Text = "De&lete";
			this.btnDelete.UseVisualStyleBackColor = true;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// lstCBANames
			// 
			this.lstCBANames.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lstCBANames.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName2,
            this.colCBASerial2});
			this.lstCBANames.HideSelection = false;
			this.lstCBANames.LabelEdit = true;
			this.lstCBANames.Location = new System.Drawing.Point(12, 189);
			this.lstCBANames.MultiSelect = false;
			this.lstCBANames.Name = "lstCBANames";
			this.lstCBANames.Size = new System.Drawing.Size(482, 136);
			this.lstCBANames.TabIndex = 4;
			this.lstCBANames.UseCompatibleStateImageBehavior = false;
			this.lstCBANames.View = System.Windows.Forms.View.Details;
			this.lstCBANames.ItemActivate += new System.EventHandler(this.lstCBANames_ItemActivate);
			this.lstCBANames.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lstCBANames_AfterLabelEdit);
			this.lstCBANames.SelectedIndexChanged += new System.EventHandler(this.lstCBANames_SelectedIndexChanged);
			this.lstCBANames.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lst_ColumnClick);
			this.lstCBANames.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lst_MouseDown);
			this.lstCBANames.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstCBANames_KeyDown);
			// 
			// colName2
			// 
			this.colName2.Text = "Name";
			this.colName2.Width = 83;
			// 
			// colCBASerial2
			// 
			this.colCBASerial2.Text = "CBA Serial #";
			this.colCBASerial2.Width = 90;
			// 
			// ilListSort
			// 
			this.ilListSort.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilListSort.ImageStream")));
			this.ilListSort.TransparentColor = System.Drawing.Color.Magenta;
			this.ilListSort.Images.SetKeyName(0, "SortUp.bmp");
			this.ilListSort.Images.SetKeyName(1, "SortDown.bmp");
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(79, 13);
			this.label1.TabIndex = 104;
			this.label1.Text = "Licensed CBAs";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 173);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(89, 13);
			this.label2.TabIndex = 105;
			this.label2.Text = "Unlicensed CBAs";
			// 
			// btnLicense
			// 
			this.btnLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnLicense.Location = new System.Drawing.Point(502, 189);
			this.btnLicense.Name = "btnLicense";
			this.btnLicense.Size = new System.Drawing.Size(88, 24);
			this.btnLicense.TabIndex = 5;
			this.btnLicense.Text = "&License";
			this.btnLicense.UseVisualStyleBackColor = true;
			this.btnLicense.Click += new System.EventHandler(this.btnLicense_Click);
			// 
			// frmLicenseKeys
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(602, 337);
			this.Controls.Add(this.btnLicense);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lstCBANames);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.lstLicenseKeys);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmLicenseKeys";
			this.Text = "CBA License Keys and Names";
			this.Controls.SetChildIndex(this.lstLicenseKeys, 0);
			this.Controls.SetChildIndex(this.btnAdd, 0);
			this.Controls.SetChildIndex(this.btnApply, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnDelete, 0);
			this.Controls.SetChildIndex(this.lstCBANames, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.btnLicense, 0);
			this.mnuList.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
