/*
 * Asks whether a changed test profile should update the existing profile or be saved under a new
 * name. The caller passes the old name to ShowDialog, and OnPopulateForm fills the prompt and a
 * default new name from it. OnOK rejects a new name already in the shared profile list. On OK, the
 * choice and the trimmed name are copied into fields that callers read through _ProfileName and
 * _UpdateProfile.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace IXMENEX
{
    class frmUpdateProfile : frmOKCancelApplyBase
    {
        private string m_OldProfileName;
        private string m_ProfileName;
        private bool m_UpdateProfile;
        private System.ComponentModel.IContainer components;
        private Label lblProfile;
        private RadioButton radUpdateProfile;
        private RadioButton radNewProfile;
        private TextBox txtNewProfile;

        #region ------------- Form Routines

        public frmUpdateProfile()
        {
            InitializeComponent();
            InitForm();
        }

        public DialogResult ShowDialog(Form Parent, string OldProfileName)
        {
            // OnPopulateForm reads this name, so it must be stored before the dialog is shown.
            m_OldProfileName = OldProfileName;
            DialogResult res = ShowDialog(Parent);
            // On Cancel, the result properties keep their earlier values, which are null and false
            // on first use.
            if (res == DialogResult.OK)
            {
                m_ProfileName = txtNewProfile.Text.TrimEnd();
                m_UpdateProfile = radUpdateProfile.Checked;
            }
            return res;
        }

        public string _ProfileName
        {
            get { return m_ProfileName; }
        }

        public bool _UpdateProfile
        {
            get { return m_UpdateProfile; }
        }

        #endregion

        #region -------------- Overrides

        private void InitForm()
        {
            // OnPopulateForm builds the default name to fit this 30-character limit.
            txtNewProfile.MaxLength = 30;
        }

        protected override void OnPopulateForm()
        {
            // Populate controls on dialog
            lblProfile.Text = "Profile '" + m_OldProfileName + "' has changed.\r\nChoose one of the following options:";
            // The name is cut to 26 characters so that the four characters of "_new" still fit the
            // limit. For example, a 28-character name becomes its first 26 characters plus "_new",
            // which is 30 characters.
            txtNewProfile.Text = (m_OldProfileName.Length > 26 ? m_OldProfileName.Substring(0, 26) : m_OldProfileName) + "_new";
            radUpdateProfile.Checked = true;
            radUpdateProfile.Select();
        }

        protected override void OnOK()
        {
            try
            {
                // The duplicate check applies only to a new name. The comparison is case-sensitive
                // and ignores trailing spaces only, and an empty name is not rejected.
                if (radNewProfile.Checked)
                {
                    // Verify profile name doesn't exist already
                    string profile = txtNewProfile.Text.TrimEnd();
                    bool bFound = false;
                    // Locking the shared list keeps it from being changed by code that locks the
                    // same object while it is enumerated.
                    lock (Program.g_AppSettings.TestProfiles)
                    {
                        foreach (TestProfile prof in Program.g_AppSettings.TestProfiles)
                        {
                            if (profile == prof.Name)
                            {
                                bFound = true;
                                break;
                            }
                        }
                    }
                    if (bFound)
                    {
                        MessageBox.Show(this, "Profile name already exists. Enter a unique name.",
                            "Northfield Instruments CBA III", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        txtNewProfile.Select();
                        // Returning before base.OnOK leaves the dialog open so the user can edit
                        // the name.
                        return;
                    }
                }
                base.OnOK();
            }
            catch (Exception ex)
            {
                // An exception skips base.OnOK, so the dialog stays open.
                Program.ErrorHandler(ex);
            }
        }

        #endregion

        #region Dispose and InitalizeComponent

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Always want to call this
            base.Dispose(disposing);

        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblProfile = new System.Windows.Forms.Label();
            this.radUpdateProfile = new System.Windows.Forms.RadioButton();
            this.radNewProfile = new System.Windows.Forms.RadioButton();
            this.txtNewProfile = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(304, 68);
            this.btnApply.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(304, 40);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(304, 12);
            // 
            // lblProfile
            // 
            this.lblProfile.Location = new System.Drawing.Point(6, 12);
            this.lblProfile.Name = "lblProfile";
            this.lblProfile.Size = new System.Drawing.Size(292, 52);
            this.lblProfile.TabIndex = 100;
            this.lblProfile.Text = "Profile has changed.\r\nSelect from the following options:";
            // 
            // radUpdateProfile
            // 
            this.radUpdateProfile.AutoSize = true;
            this.radUpdateProfile.Location = new System.Drawing.Point(9, 59);
            this.radUpdateProfile.Name = "radUpdateProfile";
            this.radUpdateProfile.Size = new System.Drawing.Size(132, 17);
            this.radUpdateProfile.TabIndex = 101;
            this.radUpdateProfile.TabStop = true;
            this.radUpdateProfile.Text = "Update existing profile.";
            this.radUpdateProfile.UseVisualStyleBackColor = true;
            // 
            // radNewProfile
            // 
            this.radNewProfile.AutoSize = true;
            this.radNewProfile.Location = new System.Drawing.Point(9, 88);
            this.radNewProfile.Name = "radNewProfile";
            this.radNewProfile.Size = new System.Drawing.Size(160, 17);
            this.radNewProfile.TabIndex = 102;
            this.radNewProfile.TabStop = true;
            this.radNewProfile.Text = "Create a new profile, named:";
            this.radNewProfile.UseVisualStyleBackColor = true;
            // 
            // txtNewProfile
            // 
            this.txtNewProfile.Location = new System.Drawing.Point(28, 111);
            this.txtNewProfile.Name = "txtNewProfile";
            this.txtNewProfile.Size = new System.Drawing.Size(217, 20);
            this.txtNewProfile.TabIndex = 103;
            // 
            // frmUpdateProfile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(405, 147);
            this.Controls.Add(this.txtNewProfile);
            this.Controls.Add(this.radNewProfile);
            this.Controls.Add(this.radUpdateProfile);
            this.Controls.Add(this.lblProfile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmUpdateProfile";
            this.Text = "Profile has changed";
            this.Controls.SetChildIndex(this.btnApply, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.lblProfile, 0);
            this.Controls.SetChildIndex(this.radUpdateProfile, 0);
            this.Controls.SetChildIndex(this.radNewProfile, 0);
            this.Controls.SetChildIndex(this.txtNewProfile, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
