/*
 * Modal prompt that asks whether to add a test to the current test document or to create a new
 * document, and returns the choice as a Selection value. Each choice button carries
 * DialogResult.OK and stores its Selection in its Click handler before closing. ShowDialog turns
 * any Cancel result (the Cancel button, Escape through CancelButton, or the close box) into
 * Selection.Cancel. LastSelection keeps exposing that stored value after the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
    public class frmNewTestPrompt : Form
    {
        public enum Selection
        {
            NewTest = 0,
            NewDocument = 1,
            Cancel = 2
        };

        private IContainer components = null;
        private Button btnNewTest;
        private Button btnNewDocument;
        private Button btnCancel;
        private Label label1;

        private Selection m_Selection;

        public frmNewTestPrompt()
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
            this.btnNewTest = new Button();
            this.btnNewDocument = new Button();
            this.btnCancel = new Button();
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // btnNewTest
            // 
            this.btnNewTest.DialogResult = DialogResult.OK;
            this.btnNewTest.Location = new Point(94, 89);
            this.btnNewTest.Name = "btnNewTest";
            this.btnNewTest.Size = new Size(99, 26);
            this.btnNewTest.TabIndex = 0;
            this.btnNewTest.Text = "New Test";
            this.btnNewTest.UseVisualStyleBackColor = true;
            this.btnNewTest.Click += new EventHandler(this.btnNewTest_Click);
            // 
            // btnNewDocument
            // 
            this.btnNewDocument.DialogResult = DialogResult.OK;
            this.btnNewDocument.Location = new Point(199, 89);
            this.btnNewDocument.Name = "btnNewDocument";
            this.btnNewDocument.Size = new Size(99, 26);
            this.btnNewDocument.TabIndex = 1;
            this.btnNewDocument.Text = "New Document";
            this.btnNewDocument.UseVisualStyleBackColor = true;
            this.btnNewDocument.Click += new EventHandler(this.btnNewDocument_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(304, 89);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(99, 26);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new Point(61, 21);
            this.label1.Name = "label1";
            this.label1.Size = new Size(342, 52);
            this.label1.TabIndex = 3;
            this.label1.Text = "Do you want to add a new test to the current test document,\r\nor create a new test document?";
            // 
            // frmNewTestPrompt
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(415, 127);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnNewDocument);
            this.Controls.Add(this.btnNewTest);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmNewTestPrompt";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "New Test";
            this.ResumeLayout(false);
        }

        public Selection LastSelection
        {
            get { return m_Selection; }
        }

        public Selection ShowDialog(Form Parent)
        {
            // Starts from Cancel so that a close without a button click reports Cancel.
            DialogResult = DialogResult.Cancel;
            // Gives New Test the initial focus, so Enter picks it.
            btnNewTest.Select();
            DialogResult dlgResult = base.ShowDialog(Parent);
            // An OK result means a choice button's Click handler has already set m_Selection, so
            // only the Cancel case needs mapping here.
            if (dlgResult == DialogResult.Cancel)
            {
                m_Selection = Selection.Cancel;
            }
            return m_Selection;
        }

        private void InitForm()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws the system question icon straight onto the form surface, left of the label at
            // x = 61, instead of using a PictureBox.
            Icon icon = SystemIcons.Question;

            e.Graphics.DrawIcon(icon, 18, 18);

            base.OnPaint(e);
        }

        private void btnNewTest_Click(object sender, EventArgs e)
        {
            try
            {
                // Set before Close so that ShowDialog reads the right value once the modal loop
                // ends.
                m_Selection = Selection.NewTest;
                Close();
            }
            catch { }
        }

        private void btnNewDocument_Click(object sender, EventArgs e)
        {
            try
            {
                m_Selection = Selection.NewDocument;
                Close();
            }
            catch { }
        }
    }
}
