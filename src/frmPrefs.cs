/*
 * Lets the user change a small set of stored preferences. ShowDialog takes the AppSettings object.
 * OnPopulateForm copies its values into the controls. While the user edits, the Fahrenheit radio
 * handler converts the battery temperature text between scales. OnOK checks that text, writes the
 * controls back into the settings, saves them and hands over to the base. The temperature controls
 * are active only if a probe is found when the form is populated. RedrawChart tells the caller
 * whether the display units changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Exposes prefs for the user to set.  
    /// 
    /// This is NOT a settings dialog; it allows for a subset of the app settings for when 
    /// a user might want to quickly change a preference.
    /// </summary>
    public class frmPrefs : frmOKCancelApplyBase
    {
        private IContainer components;

        /// <summary>
        /// If set, don't respond to user input because we may be in the 
        /// process of changing fields programmatically.
        /// </summary>
        private bool m_CodeEditing;

        /// <summary>
        /// Our settings
        /// </summary>
        private AppSettings m_Settings;

        /// <summary>
        /// True if a temp probe is connected at OnPopulateForm.  If false, don't worry
        /// about the temp fields:  Assume they were not changed.
        /// </summary>
        private bool m_TempProbeConnected;

        /// <summary>
        /// True if the chart needs to be redrawn after this form closes with [OK].
        /// </summary>
        private bool m_RedrawChart;

        //----------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //----------------------------------------------------------

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radDisplayC = new System.Windows.Forms.RadioButton();
            this.radDisplayF = new System.Windows.Forms.RadioButton();
            this.chkSaveWindowSize = new System.Windows.Forms.CheckBox();
            this.chkStopTemp = new System.Windows.Forms.CheckBox();
            this.txtBatteryTemp = new System.Windows.Forms.TextBox();
            this.lblDeg = new System.Windows.Forms.Label();
            this.chkPrintBlackWhite = new System.Windows.Forms.CheckBox();
            this.chkAntiAliasText = new System.Windows.Forms.CheckBox();
            this.chkAntiAliasGraphics = new System.Windows.Forms.CheckBox();
            this.chkOpenLastFiles = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(254, 68);
            this.btnApply.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(254, 40);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(254, 12);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radDisplayC);
            this.groupBox1.Controls.Add(this.radDisplayF);
            this.groupBox1.Location = new System.Drawing.Point(19, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(155, 64);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Temperature Units";
            // 
            // radDisplayC
            // 
            this.radDisplayC.AutoSize = true;
            this.radDisplayC.Location = new System.Drawing.Point(12, 38);
            this.radDisplayC.Name = "radDisplayC";
            this.radDisplayC.Size = new System.Drawing.Size(101, 17);
            this.radDisplayC.TabIndex = 2;
            this.radDisplayC.TabStop = true;
            this.radDisplayC.Text = "Degrees Celsius";
            this.radDisplayC.UseVisualStyleBackColor = true;
            // 
            // radDisplayF
            // 
            this.radDisplayF.AutoSize = true;
            this.radDisplayF.Location = new System.Drawing.Point(12, 19);
            this.radDisplayF.Name = "radDisplayF";
            this.radDisplayF.Size = new System.Drawing.Size(118, 17);
            this.radDisplayF.TabIndex = 1;
            this.radDisplayF.TabStop = true;
            this.radDisplayF.Text = "Degrees Fahrenheit";
            this.radDisplayF.UseVisualStyleBackColor = true;
            this.radDisplayF.CheckedChanged += new System.EventHandler(this.radDisplayF_CheckedChanged);
            // 
            // chkSaveWindowSize
            // 
            this.chkSaveWindowSize.AutoSize = true;
            this.chkSaveWindowSize.Location = new System.Drawing.Point(19, 106);
            this.chkSaveWindowSize.Name = "chkSaveWindowSize";
            this.chkSaveWindowSize.Size = new System.Drawing.Size(171, 17);
            this.chkSaveWindowSize.TabIndex = 3;
            this.chkSaveWindowSize.Text = "Save window size and position";
            this.chkSaveWindowSize.UseVisualStyleBackColor = true;
            // 
            // chkStopTemp
            // 
            this.chkStopTemp.AutoSize = true;
            this.chkStopTemp.Location = new System.Drawing.Point(19, 150);
            this.chkStopTemp.Name = "chkStopTemp";
            this.chkStopTemp.Size = new System.Drawing.Size(232, 17);
            this.chkStopTemp.TabIndex = 5;
            this.chkStopTemp.Text = "Stop test when battery temperature reaches";
            this.chkStopTemp.UseVisualStyleBackColor = true;
            // 
            // txtBatteryTemp
            // 
            this.txtBatteryTemp.Location = new System.Drawing.Point(263, 148);
            this.txtBatteryTemp.Name = "txtBatteryTemp";
            this.txtBatteryTemp.Size = new System.Drawing.Size(46, 20);
            this.txtBatteryTemp.TabIndex = 6;
            // 
            // lblDeg
            // 
            this.lblDeg.AutoSize = true;
            this.lblDeg.Location = new System.Drawing.Point(315, 151);
            this.lblDeg.Name = "lblDeg";
            this.lblDeg.Size = new System.Drawing.Size(25, 13);
            this.lblDeg.TabIndex = 104;
            this.lblDeg.Text = "deg";
            // 
            // chkPrintBlackWhite
            // 
            this.chkPrintBlackWhite.AutoSize = true;
            this.chkPrintBlackWhite.Location = new System.Drawing.Point(19, 172);
            this.chkPrintBlackWhite.Name = "chkPrintBlackWhite";
            this.chkPrintBlackWhite.Size = new System.Drawing.Size(168, 17);
            this.chkPrintBlackWhite.TabIndex = 7;
            this.chkPrintBlackWhite.Text = "Print charts in black-and-white";
            this.chkPrintBlackWhite.UseVisualStyleBackColor = true;
            // 
            // chkAntiAliasText
            // 
            this.chkAntiAliasText.AutoSize = true;
            this.chkAntiAliasText.Location = new System.Drawing.Point(19, 194);
            this.chkAntiAliasText.Name = "chkAntiAliasText";
            this.chkAntiAliasText.Size = new System.Drawing.Size(116, 17);
            this.chkAntiAliasText.TabIndex = 8;
            this.chkAntiAliasText.Text = "Anti-Alias chart text";
            this.chkAntiAliasText.UseVisualStyleBackColor = true;
            // 
            // chkAntiAliasGraphics
            // 
            this.chkAntiAliasGraphics.AutoSize = true;
            this.chkAntiAliasGraphics.Location = new System.Drawing.Point(19, 216);
            this.chkAntiAliasGraphics.Name = "chkAntiAliasGraphics";
            this.chkAntiAliasGraphics.Size = new System.Drawing.Size(139, 17);
            this.chkAntiAliasGraphics.TabIndex = 9;
            this.chkAntiAliasGraphics.Text = "Anti-Alias chart graphics";
            this.chkAntiAliasGraphics.UseVisualStyleBackColor = true;
            // 
            // chkOpenLastFiles
            // 
            this.chkOpenLastFiles.AutoSize = true;
            this.chkOpenLastFiles.Location = new System.Drawing.Point(19, 128);
            this.chkOpenLastFiles.Name = "chkOpenLastFiles";
            this.chkOpenLastFiles.Size = new System.Drawing.Size(148, 17);
            this.chkOpenLastFiles.TabIndex = 4;
            this.chkOpenLastFiles.Text = "Open last file(s) on startup";
            this.chkOpenLastFiles.UseVisualStyleBackColor = true;
            // 
            // frmPrefs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(355, 243);
            this.Controls.Add(this.chkOpenLastFiles);
            this.Controls.Add(this.chkAntiAliasGraphics);
            this.Controls.Add(this.chkAntiAliasText);
            this.Controls.Add(this.chkPrintBlackWhite);
            this.Controls.Add(this.lblDeg);
            this.Controls.Add(this.txtBatteryTemp);
            this.Controls.Add(this.chkStopTemp);
            this.Controls.Add(this.chkSaveWindowSize);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmPrefs";
            this.Text = "Preferences";
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.chkSaveWindowSize, 0);
            this.Controls.SetChildIndex(this.btnApply, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.chkStopTemp, 0);
            this.Controls.SetChildIndex(this.txtBatteryTemp, 0);
            this.Controls.SetChildIndex(this.lblDeg, 0);
            this.Controls.SetChildIndex(this.chkPrintBlackWhite, 0);
            this.Controls.SetChildIndex(this.chkAntiAliasText, 0);
            this.Controls.SetChildIndex(this.chkAntiAliasGraphics, 0);
            this.Controls.SetChildIndex(this.chkOpenLastFiles, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region Constructors

        public frmPrefs()
        {
            InitializeComponent();
            InitForm();
        }

        #endregion

        //----------------------------------------------------------

        private void radDisplayF_CheckedChanged(object sender, EventArgs e)
        {
            // Changes made in OnPopulateForm must not convert the text. It already holds the value
            // in the chosen scale, so converting it again would change the number.
            if (m_CodeEditing) { return; }
            // Without a probe, the text box is empty and disabled, so there is nothing to convert.
            if (!m_TempProbeConnected) { return; }

            // Update temp edit box
            try
            {
                float x, y;

                // Only the Fahrenheit button has this handler, but it also fires when choosing
                // Celsius unchecks it. Checked therefore gives the direction: true means the text
                // was Celsius and becomes Fahrenheit. The "0" format rounds the result to whole
                // degrees, so 37.5 is shown as 38.
                if (radDisplayF.Checked)
                {
                    // Convert C to F
                    if (float.TryParse(txtBatteryTemp.Text, out x))
                    {
                        txtBatteryTemp.Text = Program.CToF(x).ToString("0");
                    }
                    else
                    {
                        // Text that is not a number is replaced with 0 rather than left for OnOK
                        // to reject.
                        txtBatteryTemp.Text = "0";
                    }
                }
                else
                {
                    // Convert F to C
                    if (float.TryParse(txtBatteryTemp.Text, out y))
                    {
                        txtBatteryTemp.Text = Program.FToC(y).ToString("0");
                    }
                    else
                    {
                        txtBatteryTemp.Text = "0";
                    }
                }
            }
            catch
            {
            }
        }
        //----------------------------------------------------------

        public DialogResult ShowDialog(Form Parent, AppSettings Settings)
        {
            // OnPopulateForm reads m_Settings, so it must be set before the base ShowDialog runs.
            // The redraw flag is cleared so that each showing reports only its own change.
            m_Settings = Settings;
            m_RedrawChart = false;

            DialogResult ret = base.ShowDialog(Parent);
            return ret;
        }

        //----------------------------------------------------------

        public bool RedrawChart
        {
            // If this is true, the chart in the main form needs to be redrawn:
            get { return m_RedrawChart; }
        }

        //------------------------------------------------------

        private void InitForm()
        {
        }

        /// <summary>
        /// Called after the dialog has been displayed to set values in it.
        /// </summary>
        protected override void OnPopulateForm()
        {
            // Setting the radio buttons below raises radDisplayF_CheckedChanged. This flag makes
            // that handler return at once until the end of this method.
            m_CodeEditing = true;

            if (m_Settings.DisplayFahrenheit)
            {
                radDisplayF.Checked = true;
            }
            else
            {
                radDisplayC.Checked = true;
            }
            chkSaveWindowSize.Checked = m_Settings.SaveWindowPos;
            chkOpenLastFiles.Checked = m_Settings.OpenLastFiles;

            // The probe state is read once here and reused by the handler and by OnOK. A probe
            // attached while the dialog is open is not noticed until the next showing.
            m_TempProbeConnected = IsTempProbeConnected();

            if (m_TempProbeConnected)
            {
                chkStopTemp.Enabled = true;
                chkStopTemp.Checked = m_Settings.TempLimit;
                txtBatteryTemp.Enabled = true;

                // The limit is stored in both scales, so the one matching the current units is
                // shown without conversion.
                double temp = m_Settings.DisplayFahrenheit ? m_Settings.TempLimitF : m_Settings.TempLimitC;
                txtBatteryTemp.Text = temp.ToString("0");
                lblDeg.Enabled = true;
            }
            else
            {
                // Without a probe, the stop-at-temperature option is shown as off, and OnOK also
                // stores it as off.
                chkStopTemp.Enabled = false;
                chkStopTemp.Checked = false;
                txtBatteryTemp.Enabled = false;
                txtBatteryTemp.Text = "";
                lblDeg.Enabled = false;
            }
            chkPrintBlackWhite.Checked = m_Settings.PrintBlackWhite;

            chkAntiAliasText.Checked = m_Settings.AntiAliasText;
            chkAntiAliasGraphics.Checked = m_Settings.AntiAliasGraphics;

            m_CodeEditing = false;
        }
        /// <summary>
        /// Returns true if a temperature probe is connected
        /// </summary>
        /// <returns></returns>
        private bool IsTempProbeConnected()
        {
            // Only the first engine is examined. If there are no engines, or the average external
            // reading is 999 or above, there is no probe.
            if (Program.g_Engines.Count > 0 && Program.g_Engines[0].AvgExternalTempC < 999)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void OnOK()
        {
            try
            {
                double Limit;
                // If ReadNumber reports failure, the method returns before any setting is changed,
                // and base.OnOK is not reached. Limit is not used afterwards; the text is parsed
                // again below.
                if (m_TempProbeConnected && !ReadNumber(txtBatteryTemp, "the battery temperature limit", out Limit))
                    return;

                // Settings changes:
                if (m_Settings.DisplayFahrenheit != radDisplayF.Checked)
                {
                    // The caller reads RedrawChart after the dialog closes. Only a change of
                    // display units sets it.
                    m_RedrawChart = true;
                    m_Settings.DisplayFahrenheit = radDisplayF.Checked;
                }
                m_Settings.SaveWindowPos = chkSaveWindowSize.Checked;
                m_Settings.OpenLastFiles = chkOpenLastFiles.Checked;

                if (m_TempProbeConnected)
                {
                    m_Settings.TempLimit = chkStopTemp.Checked;
                    // The text was checked to be a number before any setting changed.
                    Single val = Single.Parse(txtBatteryTemp.Text);

                    // The entered value is in the scale selected when OK is pressed. It matches
                    // the text because the radio handler converts the text on every switch. The
                    // other scale is derived from it so both stored limits agree.
                    if (radDisplayF.Checked)
                    {
                        m_Settings.TempLimitF = val;
                        m_Settings.TempLimitC = Program.FToC(val);
                    }
                    else
                    {
                        m_Settings.TempLimitC = val;
                        m_Settings.TempLimitF = Program.CToF(val);
                    }
                }
                else
                {
                    // If we don't have a probe then we should not care about these settings:
                    m_Settings.TempLimit = false;
                }
                m_Settings.PrintBlackWhite = chkPrintBlackWhite.Checked;

                m_Settings.AntiAliasText = chkAntiAliasText.Checked;
                m_Settings.AntiAliasGraphics = chkAntiAliasGraphics.Checked;

                // Settings are saved before base.OnOK runs. A failure here, or from Single.Parse
                // above, goes to the catch, and base.OnOK is skipped.
                m_Settings.Save();
                base.OnOK();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
                return;
            }
        }

        //--------------------------------------------------

        private GroupBox groupBox1;
        private RadioButton radDisplayC;
        private RadioButton radDisplayF;
        private CheckBox chkSaveWindowSize;
        private CheckBox chkStopTemp;
        private TextBox txtBatteryTemp;
        private Label lblDeg;
        private CheckBox chkPrintBlackWhite;
        private CheckBox chkAntiAliasText;
        private CheckBox chkAntiAliasGraphics;
        private CheckBox chkOpenLastFiles;
    }
}
