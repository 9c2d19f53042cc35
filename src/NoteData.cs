/*
 * Holds the text, style and placement of a note drawn as a label on a C1Chart, and applies them to
 * that label. The caller assigns ChartLabel and then calls ConfigureLabel, which copies the style
 * and either ties the label to a data point in group 0 or, when SeriesIndex is -1, places it
 * freely through Layout at a spot in the plot area chosen by Compass and Offset.
 */
using C1.Win.C1Chart;
using System.Drawing;

namespace IXMENEX
{
	public class NoteData
	{
		/// <summary>
		/// A value of -1 means the note is not tied to a data point and is positioned by Layout
		/// instead.
		/// </summary>
		private int				m_SeriesIndex;
		private int				m_PointIndex;
		private string			m_NoteText;
		private Font			m_Font;
		private Color			m_ForeColor;
		private Color			m_BackColor;
		private int				m_Rounding;
		/// <summary>
		/// For an attached note, the side of its data point the label sits on; for a free note, the
		/// region of the plot area it is placed in.
		/// </summary>
		private LabelCompassEnum m_Compass;
		/// <summary>
		/// Distance of the label from its data point, or for a free note the inset from the plot
		/// area's edges.
		/// </summary>
		private int				m_Offset;
		/// <summary>
		/// Label that ConfigureLabel and Layout write to; null until the caller assigns it.
		/// </summary>
		private Label			m_ChartLabel;

		public NoteData(Font InitialFont)
		{
			m_SeriesIndex = -1;
			m_PointIndex = -1;
			m_Font = InitialFont;
			m_ForeColor = Color.FromKnownColor(KnownColor.Black);
			m_BackColor = Color.FromKnownColor(KnownColor.White);
			m_Rounding = 0;
			m_Compass = LabelCompassEnum.Stick;
			m_Offset = 20;
			m_ChartLabel = null;
		}
		#region Properties
		public int SeriesIndex
		{
			get {return m_SeriesIndex;}
			set {m_SeriesIndex = value;}
		}
		public int PointIndex
		{
			get {return m_PointIndex;}
			set {m_PointIndex = value;}
		}
		public string Text
		{
			get {return m_NoteText;}
			set {m_NoteText = value;}
		}
		public Font Font
		{
			get {return m_Font;}
			set {m_Font = value;}
		}
		public Color ForeColor
		{
			get {return m_ForeColor;}
			set {m_ForeColor = value;}
		}
		public Color BackColor
		{
			get {return m_BackColor;}
			set {m_BackColor = value;}
		}
		public int Rounding
		{
			get {return m_Rounding;}
			set {m_Rounding = value;}
		}
		public LabelCompassEnum Compass
		{
			get {return m_Compass;}
			set {m_Compass = value;}
		}
		public int Offset
		{
			get {return m_Offset;}
			set {m_Offset = value;}
		}
		public Label ChartLabel
		{
			get {return m_ChartLabel;}
			set {m_ChartLabel = value;}
		}
		#endregion
		/// <summary>
		/// Does nothing while ChartLabel is null. The border takes ForeColor, so text and outline
		/// share one colour.
		/// </summary>
		public void ConfigureLabel(C1Chart Chart)
		{
			if(m_ChartLabel == null)
				return;

			m_ChartLabel.Style.Font = m_Font;
			m_ChartLabel.Style.ForeColor = ForeColor;
			m_ChartLabel.Style.BackColor = BackColor;
			m_ChartLabel.Style.Border.Color = ForeColor;
			m_ChartLabel.Style.Border.BorderStyle = BorderStyleEnum.Solid;
			m_ChartLabel.Style.Border.Rounding.All = Rounding;
			m_ChartLabel.Style.HorizontalAlignment = AlignHorzEnum.Center;

			// A free note has no connector line and is positioned by coordinates, which Layout
			// derives from the plot area's current location and size.
			if(SeriesIndex == -1)
			{
				m_ChartLabel.Connected = false;
				m_ChartLabel.AttachMethod = AttachMethodEnum.Coordinate;
				Layout(Chart);
			}
			else
			{
				// An attached note hands Compass and Offset to the chart, which draws the label
				// that far from the point with a connector line.
				m_ChartLabel.Compass = Compass;
				m_ChartLabel.Connected = true;
				m_ChartLabel.Offset = Offset;
				m_ChartLabel.AttachMethod = AttachMethodEnum.DataIndex;
				m_ChartLabel.AttachMethodData.GroupIndex = 0;
				m_ChartLabel.AttachMethodData.SeriesIndex = SeriesIndex;
				m_ChartLabel.AttachMethodData.PointIndex = PointIndex;
			}
			m_ChartLabel.Text = Text;
			m_ChartLabel.Visible = true;
		}
		/// <summary>
		/// Turns Compass into a fixed point inside the plot area, inset by Offset from the named
		/// edges, and points the label the opposite way so it extends inward; the label's own
		/// Offset is zeroed because the inset is already applied. Expects ChartLabel to be set.
		/// Example: plot area at (50,30), size 400 by 200, Offset 20, NorthEast gives X = 50+400-20
		/// = 430, Y = 30+20 = 50, label compass SouthWest.
		/// </summary>
		public void Layout(C1Chart Chart)
		{
			// Compass values without a case below leave the label's attach point and compass as
			// they were.
			switch(Compass)
			{
				// Stick centres the label on the plot area and ignores Offset.
				case LabelCompassEnum.Stick:
					m_ChartLabel.AttachMethodData.X = Chart.ChartArea.PlotArea.Location.X + (Chart.ChartArea.PlotArea.Size.Width / 2);
					m_ChartLabel.AttachMethodData.Y = Chart.ChartArea.PlotArea.Location.Y + (Chart.ChartArea.PlotArea.Size.Height / 2);
					m_ChartLabel.Compass = LabelCompassEnum.Stick;
					m_ChartLabel.Offset = 0;
					break;
				case LabelCompassEnum.North:
					m_ChartLabel.AttachMethodData.X = Chart.ChartArea.PlotArea.Location.X + (Chart.ChartArea.PlotArea.Size.Width / 2);
					m_ChartLabel.AttachMethodData.Y = Chart.ChartArea.PlotArea.Location.Y + Offset;
					m_ChartLabel.Compass = LabelCompassEnum.South;
					m_ChartLabel.Offset = 0;
					break;
				case LabelCompassEnum.NorthEast:
					m_ChartLabel.AttachMethodData.X = Chart.ChartArea.PlotArea.Location.X + Chart.ChartArea.PlotArea.Size.Width - Offset;
					m_ChartLabel.AttachMethodData.Y = Chart.ChartArea.PlotArea.Location.Y + Offset;
					m_ChartLabel.Compass = LabelCompassEnum.SouthWest;
					m_ChartLabel.Offset = 0;
					break;
				case LabelCompassEnum.East:
					m_ChartLabel.AttachMethodData.X = Chart.ChartArea.PlotArea.Location.X + Chart.ChartArea.PlotArea.Size.Width - Offset;
					m_ChartLabel.AttachMethodData.Y = Chart.ChartArea.PlotArea.Location.Y + (Chart.ChartArea.PlotArea.Size.Height / 2);
					m_ChartLabel.Compass = LabelCompassEnum.West;
					m_ChartLabel.Offset = 0;
					break;
				case LabelCompassEnum.SouthEast:
					m_ChartLabel.AttachMethodData.X = Chart.ChartArea.PlotArea.Location.X + Chart.ChartArea.PlotArea.Size.Width - Offset;
					m_ChartLabel.AttachMethodData.Y = Chart.ChartArea.PlotArea.Location.Y + Chart.ChartArea.PlotArea.Size.Height - Offset;
					m_ChartLabel.Compass = LabelCompassEnum.NorthWest;
					m_ChartLabel.Offset = 0;
					break;
				case LabelCompassEnum.South:
					m_ChartLabel.AttachMethodData.X = Chart.ChartArea.PlotArea.Location.X + (Chart.ChartArea.PlotArea.Size.Width / 2);
					m_ChartLabel.AttachMethodData.Y = Chart.ChartArea.PlotArea.Location.Y + Chart.ChartArea.PlotArea.Size.Height - Offset;
					m_ChartLabel.Compass = LabelCompassEnum.North;
					m_ChartLabel.Offset = 0;
					break;
				case LabelCompassEnum.SouthWest:
					m_ChartLabel.AttachMethodData.X = Chart.ChartArea.PlotArea.Location.X + Offset;
					m_ChartLabel.AttachMethodData.Y = Chart.ChartArea.PlotArea.Location.Y + Chart.ChartArea.PlotArea.Size.Height - Offset;
					m_ChartLabel.Compass = LabelCompassEnum.NorthEast;
					m_ChartLabel.Offset = 0;
					break;
				case LabelCompassEnum.West:
					m_ChartLabel.AttachMethodData.X = Chart.ChartArea.PlotArea.Location.X + Offset;
					m_ChartLabel.AttachMethodData.Y = Chart.ChartArea.PlotArea.Location.Y + (Chart.ChartArea.PlotArea.Size.Height / 2);
					m_ChartLabel.Compass = LabelCompassEnum.East;
					m_ChartLabel.Offset = 0;
					break;
				case LabelCompassEnum.NorthWest:
					m_ChartLabel.AttachMethodData.X = Chart.ChartArea.PlotArea.Location.X + Offset;
					m_ChartLabel.AttachMethodData.Y = Chart.ChartArea.PlotArea.Location.Y + Offset;
					m_ChartLabel.Compass = LabelCompassEnum.SouthEast;
					m_ChartLabel.Offset = 0;
					break;
			}
		}
	}
}
