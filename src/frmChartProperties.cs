/*
 * Edits a ChartProperties object in a modal dialog built on the OK/Cancel/Apply base form.
 * ShowDialog stores the object in m_Properties and shows the form. OnPopulateForm then copies its
 * title, visibility flags and axis ranges into the controls. OnOK calls the base OK step only once
 * all four range boxes pass ReadNumber. When the dialog returns OK, ShowDialog writes every
 * control back to the same object; on any other result the object is left as it was.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
	/// <summary>
	/// Summary description for frmChartProperties.
	/// </summary>
	public class frmChartProperties : frmOKCancelApplyBase
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkYAxisScrollbar;
		private System.Windows.Forms.CheckBox chkXAxisScrollbar;
		private System.Windows.Forms.CheckBox chkCutoffVoltageLine;
		private System.Windows.Forms.CheckBox chkGridlines;
		private System.Windows.Forms.CheckBox chkLegend;
		private System.Windows.Forms.TextBox txtMinY; 
		private System.Windows.Forms.Label label3; 
		private System.Windows.Forms.TextBox txtMaxY;
		private System.Windows.Forms.TextBox txtMaxX;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtMinX;
		private System.Windows.Forms.CheckBox chkManualXAxis;
		private System.Windows.Forms.CheckBox chkManualYAxis;

		/// <summary>
		/// The object being edited. ShowDialog sets it before the form is shown, and OnPopulateForm
		/// reads it.
		/// </summary>
		private ChartProperties m_Properties;

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkYAxisScrollbar = new System.Windows.Forms.CheckBox();
			this.chkXAxisScrollbar = new System.Windows.Forms.CheckBox();
			this.chkCutoffVoltageLine = new System.Windows.Forms.CheckBox();
			this.chkGridlines = new System.Windows.Forms.CheckBox();
			this.chkLegend = new System.Windows.Forms.CheckBox();
			this.txtMinY = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtMaxY = new System.Windows.Forms.TextBox();
			this.txtMaxX = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtMinX = new System.Windows.Forms.TextBox();
			this.chkManualXAxis = new System.Windows.Forms.CheckBox();
			this.chkManualYAxis = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnApply
			// 
			this.btnApply.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnApply.Location = new System.Drawing.Point(260, 68);
			this.btnApply.Visible = false;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.Location = new System.Drawing.Point(260, 40);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.Location = new System.Drawing.Point(260, 12);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(10, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(30, 13);
			this.label1.TabIndex = 105;
			this.label1.Text = "Title:";
			// 
			// txtTitle
			// 
			this.txtTitle.Location = new System.Drawing.Point(13, 26);
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new System.Drawing.Size(239, 20);
			this.txtTitle.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkYAxisScrollbar);
			this.groupBox1.Controls.Add(this.chkXAxisScrollbar);
			this.groupBox1.Controls.Add(this.chkCutoffVoltageLine);
			this.groupBox1.Controls.Add(this.chkGridlines);
			this.groupBox1.Controls.Add(this.chkLegend);
			this.groupBox1.Location = new System.Drawing.Point(13, 52);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(239, 135);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Show";
			// 
			// chkYAxisScrollbar
			// 
			this.chkYAxisScrollbar.AutoSize = true;
			this.chkYAxisScrollbar.Location = new System.Drawing.Point(6, 111);
			this.chkYAxisScrollbar.Name = "chkYAxisScrollbar";
			this.chkYAxisScrollbar.Size = new System.Drawing.Size(99, 17);
			this.chkYAxisScrollbar.TabIndex = 7;
			this.chkYAxisScrollbar.Text = "Y-Axis Scrollbar";
			this.chkYAxisScrollbar.UseVisualStyleBackColor = true;
			// 
			// chkXAxisScrollbar
			// 
			this.chkXAxisScrollbar.AutoSize = true;
			this.chkXAxisScrollbar.Location = new System.Drawing.Point(6, 88);
			this.chkXAxisScrollbar.Name = "chkXAxisScrollbar";
			this.chkXAxisScrollbar.Size = new System.Drawing.Size(99, 17);
			this.chkXAxisScrollbar.TabIndex = 6;
			this.chkXAxisScrollbar.Text = "X-Axis Scrollbar";
			this.chkXAxisScrollbar.UseVisualStyleBackColor = true;
			// 
			// chkCutoffVoltageLine
			// 
			this.chkCutoffVoltageLine.AutoSize = true;
			this.chkCutoffVoltageLine.Location = new System.Drawing.Point(6, 65);
			this.chkCutoffVoltageLine.Name = "chkCutoffVoltageLine";
			this.chkCutoffVoltageLine.Size = new System.Drawing.Size(116, 17);
			this.chkCutoffVoltageLine.TabIndex = 5;
			this.chkCutoffVoltageLine.Text = "Cutoff Voltage Line";
			this.chkCutoffVoltageLine.UseVisualStyleBackColor = true;
			// 
			// chkGridlines
			// 
			this.chkGridlines.AutoSize = true;
			this.chkGridlines.Location = new System.Drawing.Point(6, 42);
			this.chkGridlines.Name = "chkGridlines";
			this.chkGridlines.Size = new System.Drawing.Size(66, 17);
			this.chkGridlines.TabIndex = 4;
			this.chkGridlines.Text = "Gridlines";
			this.chkGridlines.UseVisualStyleBackColor = true;
			// 
			// chkLegend
			// 
			this.chkLegend.AutoSize = true;
			this.chkLegend.Location = new System.Drawing.Point(6, 19);
			this.chkLegend.Name = "chkLegend";
			this.chkLegend.Size = new System.Drawing.Size(62, 17);
			this.chkLegend.TabIndex = 3;
			this.chkLegend.Text = "Legend";
			this.chkLegend.UseVisualStyleBackColor = true;
			// 
			// txtMinY
			// 
			this.txtMinY.Location = new System.Drawing.Point(108, 219);
			this.txtMinY.Name = "txtMinY";
			this.txtMinY.Size = new System.Drawing.Size(59, 20);
			this.txtMinY.TabIndex = 12;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(173, 222);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(16, 13);
			this.label3.TabIndex = 110;
			this.label3.Text = "to";
			// 
			// txtMaxY
			// 
			this.txtMaxY.Location = new System.Drawing.Point(193, 219);
			this.txtMaxY.Name = "txtMaxY";
			this.txtMaxY.Size = new System.Drawing.Size(59, 20);
			this.txtMaxY.TabIndex = 13;
			// 
			// txtMaxX
			// 
			this.txtMaxX.Location = new System.Drawing.Point(193, 193);
			this.txtMaxX.Name = "txtMaxX";
			this.txtMaxX.Size = new System.Drawing.Size(59, 20);
			this.txtMaxX.TabIndex = 10;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(173, 196);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(16, 13);
			this.label4.TabIndex = 114;
			this.label4.Text = "to";
			// 
			// txtMinX
			// 
			this.txtMinX.Location = new System.Drawing.Point(108, 193);
			this.txtMinX.Name = "txtMinX";
			this.txtMinX.Size = new System.Drawing.Size(59, 20);
			this.txtMinX.TabIndex = 9;
			// 
			// chkManualXAxis
			// 
			this.chkManualXAxis.AutoSize = true;
			this.chkManualXAxis.Location = new System.Drawing.Point(14, 195);
			this.chkManualXAxis.Name = "chkManualXAxis";
			this.chkManualXAxis.Size = new System.Drawing.Size(93, 17);
			this.chkManualXAxis.TabIndex = 8;
			this.chkManualXAxis.Text = "X-Axis Range:";
			this.chkManualXAxis.UseVisualStyleBackColor = true;
			this.chkManualXAxis.CheckedChanged += new System.EventHandler(this.chkManualXAxis_CheckedChanged);
			// 
			// chkManualYAxis
			// 
			this.chkManualYAxis.AutoSize = true;
			this.chkManualYAxis.Location = new System.Drawing.Point(14, 221);
			this.chkManualYAxis.Name = "chkManualYAxis";
			this.chkManualYAxis.Size = new System.Drawing.Size(93, 17);
			this.chkManualYAxis.TabIndex = 11;
			this.chkManualYAxis.Text = "Y-Axis Range:";
			this.chkManualYAxis.UseVisualStyleBackColor = true;
			this.chkManualYAxis.CheckedChanged += new System.EventHandler(this.chkManualYAxis_CheckedChanged);
			// 
			// frmChartProperties
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(361, 267);
			this.Controls.Add(this.chkManualYAxis);
			this.Controls.Add(this.chkManualXAxis);
			this.Controls.Add(this.txtMaxX);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.txtMinX);
			this.Controls.Add(this.txtMaxY);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtMinY);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.txtTitle);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmChartProperties";
			this.Text = "Chart Properties";
			this.Controls.SetChildIndex(this.btnApply, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.txtTitle, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.txtMinY, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.txtMaxY, 0);
			this.Controls.SetChildIndex(this.txtMinX, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.txtMaxX, 0);
			this.Controls.SetChildIndex(this.chkManualXAxis, 0);
			this.Controls.SetChildIndex(this.chkManualYAxis, 0);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		public frmChartProperties()
		{
			InitializeComponent();
			InitForm();
		}

		private void chkManualXAxis_CheckedChanged(object sender, System.EventArgs e)
		{
			try 
			{
				// The range boxes are editable only while the manual X range is checked, but
				// ShowDialog writes their values back either way.
				this.txtMinX.Enabled = this.chkManualXAxis.Checked;
				this.txtMaxX.Enabled = this.chkManualXAxis.Checked;
			}
			catch 
			{
			}
		}

		private void chkManualYAxis_CheckedChanged(object sender, System.EventArgs e)
		{
			try 
			{
				this.txtMinY.Enabled = this.chkManualYAxis.Checked;
				this.txtMaxY.Enabled = this.chkManualYAxis.Checked;
			}
			catch 
			{
			}
		}

		public DialogResult ShowDialog(Form Parent, ChartProperties Props)
		{
			// This must be assigned before base.ShowDialog, because OnPopulateForm reads it to
			// fill the controls.
			m_Properties = Props;

			this.txtTitle.Select();

			// Show form
			DialogResult dr = base.ShowDialog(Parent);

			if (dr == DialogResult.OK)
			{
				// Save default values
				Props.Title = this.txtTitle.Text;
				Props.ShowLegend = this.chkLegend.Checked;
				Props.ShowGridLines = this.chkGridlines.Checked;
				Props.ShowCutoffVoltage = this.chkCutoffVoltageLine.Checked;
				Props.ShowXAxisScrollbar = this.chkXAxisScrollbar.Checked;
				Props.ShowYAxisScrollbar = this.chkYAxisScrollbar.Checked;
				// The range values are saved even when the manual range is unchecked, so a range
				// typed earlier is kept when the option is switched off.
				Props.ManualXRange = this.chkManualXAxis.Checked;
				// OnOK has already checked that the range boxes hold numbers.
				Props.MinX = double.Parse(this.txtMinX.Text);
				Props.MaxX = double.Parse(this.txtMaxX.Text);
				Props.ManualYRange = this.chkManualYAxis.Checked;
				Props.MinY = double.Parse(this.txtMinY.Text);
				Props.MaxY = double.Parse(this.txtMaxY.Text);
			}

			return dr;
		}

		private void InitForm()
		{
		}

		protected override void OnPopulateForm()
		{
			this.txtTitle.Text = m_Properties.Title;
			this.chkLegend.Checked = m_Properties.ShowLegend;
			this.chkGridlines.Checked = m_Properties.ShowGridLines;
			this.chkCutoffVoltageLine.Checked = m_Properties.ShowCutoffVoltage;
			this.chkXAxisScrollbar.Checked = m_Properties.ShowXAxisScrollbar;
			this.chkYAxisScrollbar.Checked = m_Properties.ShowYAxisScrollbar;
			this.chkManualXAxis.Checked = m_Properties.ManualXRange;
			// "0.000" shows three decimals, so 2.5 appears as "2.500". This formatting and
			// double.Parse both use the current culture, so the text parses back to the same value
			// rounded to three places.
			this.txtMinX.Text = m_Properties.MinX.ToString("0.000");
			this.txtMaxX.Text = m_Properties.MaxX.ToString("0.000");
			this.chkManualYAxis.Checked = m_Properties.ManualYRange;
			this.txtMinY.Text = m_Properties.MinY.ToString("0.000");
			this.txtMaxY.Text = m_Properties.MaxY.ToString("0.000");

			// The handlers are called directly because setting Checked raises CheckedChanged only
			// when the value changes. If a box keeps its state, its range boxes would otherwise
			// not follow the flag.
			this.chkManualXAxis_CheckedChanged(this, System.EventArgs.Empty);
			this.chkManualYAxis_CheckedChanged(this, System.EventArgs.Empty);
		}

		protected override void OnOK()
		{
			try
			{
				double Value;
				// The || chain stops at the first box that fails, and later boxes are not checked.
				// Value is overwritten on each call, and only the pass/fail result is used.
				// Returning here skips base.OnOK.
				if (!ReadNumber(txtMinX, "the X-axis minimum", out Value) || !ReadNumber(txtMaxX, "the X-axis maximum", out Value)
					|| !ReadNumber(txtMinY, "the Y-axis minimum", out Value) || !ReadNumber(txtMaxY, "the Y-axis maximum", out Value))
					return;

				// Save and close form
				base.OnOK();
			}
			catch (Exception ex)
			{
				// Exceptions from validation or from base.OnOK go to Program.ErrorHandler instead
				// of escaping the handler.
				Program.ErrorHandler(ex);
			}
		}
	}
}
