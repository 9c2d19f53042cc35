/*
 * Shows a modal notice that tests have finished, with a list of one or more messages. It plays the
 * system asterisk sound at once and then every ten seconds until the form closes. ShowDialog
 * replaces any earlier messages with the first one. AddMessage appends further messages while the
 * form is up, and the text is rebuilt from m_Messages each time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Media;
using System.Text;
using System.Windows.Forms;

namespace IXMENEX
{
    public class frmTestStopped : Form
    {
        private IContainer components;
        private Button btnOK;
        private Label lblMessage;
        private TextBox txtList;
        private IconPictureBox ipbIcon;
        private Label lblMessage2;

        /// <summary>
        /// List of messages we know we'll be showing, including the initial one
        /// </summary>
        private List<string> m_Messages;

        /// <summary>
        /// Beeps as long as the box is up
        /// </summary>
        private Timer m_BeepTimer;

        //------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_BeepTimer != null)
                {
                    m_BeepTimer.Dispose();
                    m_BeepTimer = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.txtList = new System.Windows.Forms.TextBox();
            this.lblMessage2 = new System.Windows.Forms.Label();
            this.ipbIcon = new IXMENEX.IconPictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.ipbIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(366, 184);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(74, 25);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.AutoEllipsis = true;
            this.lblMessage.Location = new System.Drawing.Point(59, 25);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(381, 18);
            this.lblMessage.TabIndex = 2;
            // 
            // txtList
            // 
            this.txtList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtList.BackColor = System.Drawing.SystemColors.Window;
            this.txtList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtList.Location = new System.Drawing.Point(18, 58);
            this.txtList.Multiline = true;
            this.txtList.Name = "txtList";
            this.txtList.ReadOnly = true;
            this.txtList.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtList.Size = new System.Drawing.Size(422, 95);
            this.txtList.TabIndex = 3;
            // 
            // lblMessage2
            // 
            this.lblMessage2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage2.AutoEllipsis = true;
            this.lblMessage2.Location = new System.Drawing.Point(15, 158);
            this.lblMessage2.Name = "lblMessage2";
            this.lblMessage2.Size = new System.Drawing.Size(425, 18);
            this.lblMessage2.TabIndex = 5;
            // 
            // ipbIcon
            // 
            this.ipbIcon.Icon = null;
            this.ipbIcon.Location = new System.Drawing.Point(18, 16);
            this.ipbIcon.Name = "ipbIcon";
            this.ipbIcon.Size = new System.Drawing.Size(32, 32);
            this.ipbIcon.TabIndex = 4;
            this.ipbIcon.TabStop = false;
            // 
            // frmTestStopped
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(455, 221);
            this.Controls.Add(this.lblMessage2);
            this.Controls.Add(this.ipbIcon);
            this.Controls.Add(this.txtList);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTestStopped";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "GarlaZo CBA III";
            ((System.ComponentModel.ISupportInitialize)(this.ipbIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        //------------------------------------------------------------

        public frmTestStopped()
        {
            InitializeComponent();
            InitForm();
        }

        //------------------------------------------------------------

        public DialogResult ShowDialog(Form Parent, string FirstMessage)
        {
            // The list is cleared so that messages from an earlier showing of the same form are
            // dropped.
            m_Messages.Clear();
            m_Messages.Add(FirstMessage);
            txtList.Text = GetMessageText();

            lblMessage.Text = "Tests are complete:";
            lblMessage2.Text = "Please disconnect the batteries.";

            // Calling the tick handler directly beeps once right away, because the timer's first
            // tick comes only after its ten-second interval.
            m_BeepTimer_Tick(this, EventArgs.Empty);
            m_BeepTimer.Enabled = true;

            btnOK.Select();
            return base.ShowDialog(Parent);
        }

        //------------------------------------------------------------

        public void AddMessage(string NewMessage)
        {
            m_Messages.Add(NewMessage);
            txtList.Text = GetMessageText();
            // Brings the form in front of its siblings so that a newly added message is seen.
            this.BringToFront();
        }

        //------------------------------------------------------------

        private string GetMessageText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string s in m_Messages)
            {
                // A blank line goes only between messages. An empty first message leaves the
                // builder empty, so no separator is put before the next message.
                if (sb.Length > 0)
                {
                    sb.Append("\r\n\r\n");
                }
                sb.Append(s);
            }
            return sb.ToString();
        }
        //------------------------------------------------------------

        private void InitForm()
        {
            m_Messages = new List<string>();
            // The timer is created here, enabled only by ShowDialog and disabled again in
            // OnClosing, so it sounds only while the form is open.
            m_BeepTimer = new Timer();
            m_BeepTimer.Tick += new EventHandler(m_BeepTimer_Tick);
            m_BeepTimer.Interval = 10 * 1000;
            m_BeepTimer.Enabled = false;

            ipbIcon.Icon = SystemIcons.Information;
        }

        //------------------------------------------------------------

        protected override void OnClosing(CancelEventArgs e)
        {
            // The timer is checked for null because Dispose sets it to null.
            if (m_BeepTimer != null)
            {
                m_BeepTimer.Enabled = false;
            }
            base.OnClosing(e);
        }
        
        //------------------------------------------------------------

        private void m_BeepTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Any failure to play the sound is swallowed, so a timer tick never raises an
                // exception.
                SystemSounds.Asterisk.Play();
            }
            catch
            {
            }
        }

        //------------------------------------------------------------
    }
}
