/*
 * Dialog that lets the user pick one CBAEngine that is connected and not yet on a test panel.
 * GetAvailableEngines rebuilds m_Engines from Program.g_Engines and sorts it by name. Populate,
 * reached through the base class's OnPopulateForm hook, fills the list box with one name per
 * m_Engines entry in the same order, so a list index is also an index into m_Engines. ShowDialog
 * refuses to open when no engine qualifies, and after OK it returns the engine at the selected
 * index. Identify and double-click act on the same selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace IXMENEX
{
    internal class frmSelectEngine : frmOKCancelApplyBase
    {
        /// <summary>
        /// Wraps an engine so that a list would show its serial number formatted without decimals;
        /// ToString gives null when the engine is null.
        /// </summary>
        private class EngineListItem
        {
            private CBAEngine m_Engine;

            public EngineListItem(CBAEngine e)
            {
                m_Engine = e;
            }

            public CBAEngine Engine
            {
                get { return m_Engine; }
            }

            public override string ToString()
            {
                if (m_Engine == null) return null;
                return m_Engine.SerialNumber.ToString("0");
            }
        }

        private IContainer components = null;
        private Button btnIdentify;
        private ListBox lstEngines;

        /// <summary>
        /// Filtered, name-sorted snapshot whose order must match lstEngines items index for index.
        /// </summary>
        private List<CBAEngine> m_Engines = null;

        public frmSelectEngine()
        {
            InitializeComponent();
            InitForm();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnIdentify = new Button();
            this.lstEngines = new ListBox();
            this.SuspendLayout();
            // 
            // btnApply
            // 
            this.btnApply.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnApply.Location = new Point(182, 116);
            this.btnApply.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancel.Location = new Point(182, 40);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOK.Location = new Point(182, 12);
            // 
            // btnIdentify
            // 
            this.btnIdentify.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnIdentify.Location = new Point(183, 86);
            this.btnIdentify.Name = "btnIdentify";
            this.btnIdentify.Size = new Size(87, 24);
            this.btnIdentify.TabIndex = 101;
            this.btnIdentify.Text = "Identify";
            this.btnIdentify.UseVisualStyleBackColor = true;
            this.btnIdentify.Click += new EventHandler(this.btnIdentify_Click);
            // 
            // lstEngines
            // 
            this.lstEngines.FormattingEnabled = true;
            this.lstEngines.Location = new Point(9, 12);
            this.lstEngines.Name = "lstEngines";
            this.lstEngines.Size = new Size(134, 108);
            this.lstEngines.TabIndex = 102;
            this.lstEngines.MouseDoubleClick += new MouseEventHandler(this.lstEngines_MouseDoubleClick);
            // 
            // frmSelectEngine
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(283, 130);
            this.Controls.Add(this.btnIdentify);
            this.Controls.Add(this.lstEngines);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "frmSelectEngine";
            this.Text = "Select an available CBA unit";
            this.Controls.SetChildIndex(this.btnApply, 0);
            this.Controls.SetChildIndex(this.lstEngines, 0);
            this.Controls.SetChildIndex(this.btnIdentify, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.ResumeLayout(false);
        }

        public DialogResult ShowDialog(Form Parent, out CBAEngine SelectedEngine)
        {
            SelectedEngine = null;

            // Checks availability before showing the form, so the user gets a warning instead of
            // an empty list.
            if (!GetAvailableEngines())
            {
                MessageBox.Show(this, "No CBA units are available.",
                    "Northfield Instruments CBA III", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return DialogResult.Cancel;
            }

            lstEngines.Select();
            DialogResult dlgResult = base.ShowDialog(Parent);
            if (dlgResult == DialogResult.OK)
            {
                if (lstEngines.SelectedIndices.Count > 0)
                {
                    int index = lstEngines.SelectedIndices[0];
                    // Valid only because the list box holds one item per m_Engines entry, in the
                    // same order.
                    SelectedEngine = m_Engines[index];
                }
            }

            return dlgResult;
        }

        private void InitForm()
        {
        }

        protected override void OnPopulateForm()
        {
            Populate(false);
        }

        /// <summary>
        /// Rebuilds the list from a fresh snapshot; with RestoreSelected it reselects the
        /// previously selected name. For example, if B was selected among A and B and the new
        /// snapshot is B and C, B ends up at index 0. If the old name is gone, the first item is
        /// selected.
        /// </summary>
        public void Populate(bool RestoreSelected)
        {
            string oldselected = null;
            if (RestoreSelected && (lstEngines.Items.Count > 0))
            {
                oldselected = lstEngines.SelectedItem.ToString();
            }

            GetAvailableEngines();
            // Stays disabled while the list is rebuilt and is enabled again only if at least one
            // item exists.
            btnIdentify.Enabled = false;

            try
            {
                lstEngines.BeginUpdate();
                lstEngines.Items.Clear();

                foreach (CBAEngine engine in m_Engines)
                {
                    lstEngines.Items.Add(engine.Name);
                }
            }
            finally
            {
                lstEngines.EndUpdate();
            }

            if (lstEngines.Items.Count > 0)
            {
                if (oldselected != null)
                {
                    for (int i = 0; i < lstEngines.Items.Count; i++)
                    {
                        if (lstEngines.Items[i].ToString() == oldselected)
                        {
                            lstEngines.SelectedIndex = i;
                            break;
                        }
                    }
                }
                if (lstEngines.SelectedIndex < 0)
                {
                    lstEngines.SelectedIndex = 0;
                }
                btnIdentify.Enabled = true;
            }
        }

        private bool GetAvailableEngines()
        {
            // get engines that are not already on a test panel
            m_Engines = new List<CBAEngine>();

            // Holds the collection's SyncRoot while enumerating so other code that locks it cannot
            // change the collection mid-loop.
            lock (Program.g_Engines.SyncRoot)
            {
                foreach (CBAEngine engine in Program.g_Engines)
                {
                    if ((engine.ParentPanel == null) &&
                        (engine.BT != null) && engine.BT.Connected)
                    {
                        m_Engines.Add(engine);
                    }
                }
            }

            // Sorting by name fixes the order that Populate copies into the list box.
            m_Engines.Sort(CompareEngines);
            return m_Engines.Count > 0;
        }

        private static int CompareEngines(CBAEngine x, CBAEngine y)
        {
            // Uses culture-sensitive string comparison, so the order follows the current culture's
            // rules for names.
            return x.Name.CompareTo(y.Name);
        }

        /// <summary>
        /// Passes exceptions from the base OK handling to the application's error handler instead
        /// of letting them escape the dialog.
        /// </summary>
        protected override void OnOK()
        {
            try
            {
                base.OnOK();
            }
            catch (Exception e)
            {
                Program.ErrorHandler(e);
            }
        }

        private void btnIdentify_Click(object sender, EventArgs e)
        {
            try
            {
                if (lstEngines.SelectedIndices.Count > 0)
                {
                    int index = lstEngines.SelectedIndices[0];
                    CBAEngine engine = m_Engines[index];
                    // Checks the connection again because it can drop after the list was built.
                    if ((engine.BT != null) && engine.BT.Connected)
                    {
                        engine.Identify();
                    }
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        private void lstEngines_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                // A double-click on empty space with nothing selected does nothing; otherwise it
                // acts like OK through the base implementation.
                if (lstEngines.SelectedIndex >= 0)
                {
                    base.OnOK();
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }
    }
}
