// Stand-in for the charting library, which is not served: the members that the program's own
// code uses, drawing for real what it is given (axes with their ranges, traces, header, legend,
// labels) with System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Chart
{
	public enum SymbolShapeEnum { None, Box, Dot, Tri, InvertedTri, Diamond, OpenDiamond, OpenTri, DiagCross, HorizontalLine }

	public enum LabelCompassEnum { North, NorthEast, East, SouthEast, South, SouthWest, West, NorthWest, Stick }

	public enum BorderStyleEnum { None, Solid }

	public enum AlignHorzEnum { Near, Center, Far }

	public enum AttachMethodEnum { Coordinate, DataIndex }

	public class Rounding
	{
		/// <summary>
		/// Rounding is kept but never drawn in this stub, so borders always have square corners;
		/// the library rounds the border's corners by this amount.
		/// </summary>
		public int All { get; set; }
	}

	public class Border
	{
		public Border() { Rounding = new Rounding(); Color = Color.Black; }
		public Color Color { get; set; }
		public BorderStyleEnum BorderStyle { get; set; }
		public Rounding Rounding { get; private set; }
	}

	public class Style
	{
		public Style() { Border = new Border(); ForeColor = Color.Black; BackColor = Color.White; }
		public Font Font { get; set; }
		public Color ForeColor { get; set; }
		public Color BackColor { get; set; }
		public Border Border { get; private set; }
		public AlignHorzEnum HorizontalAlignment { get; set; }
	}

	public class AttachMethodData
	{
		public int GroupIndex { get; set; }
		public int SeriesIndex { get; set; }
		public int PointIndex { get; set; }
		public double X { get; set; }
		public double Y { get; set; }
	}

	public class Label
	{
		public Label() { Style = new Style(); AttachMethodData = new AttachMethodData(); }
		public Style Style { get; private set; }
		public LabelCompassEnum Compass { get; set; }
		public bool Connected { get; set; }
		public int Offset { get; set; }
		public AttachMethodEnum AttachMethod { get; set; }
		public AttachMethodData AttachMethodData { get; private set; }
		public string Text { get; set; }
		public bool Visible { get; set; }
	}

	public class PlotArea
	{
		public Point Location { get; internal set; }
		public Size Size { get; internal set; }
	}

	public class Axis
	{
		public Axis() { AutoMin = true; AutoMax = true; Visible = true; }
		public string Text { get; set; }
		public bool AutoMin { get; set; }
		public bool AutoMax { get; set; }
		public double Min { get; set; }
		public double Max { get; set; }
		public bool GridMajorVisible { get; set; }
		/// <summary>
		/// This stub reads Visible only on AxisY2, to decide whether the right-hand scale and its
		/// title show. AxisX and AxisY are drawn whatever it holds, unlike the library, where a
		/// hidden axis is not drawn.
		/// </summary>
		public bool Visible { get; set; }
	}

	public class Area
	{
		public Area() { PlotArea = new PlotArea(); AxisX = new Axis(); AxisY = new Axis(); AxisY2 = new Axis(); }
		public PlotArea PlotArea { get; private set; }
		public Axis AxisX { get; private set; }
		public Axis AxisY { get; private set; }
		public Axis AxisY2 { get; private set; }
	}

	public class Title
	{
		public string Text { get; set; }
		public bool Visible { get; set; }
	}

	public class Legend
	{
		public bool Visible { get; set; }
	}

	public class ChartDataSeries
	{
		public ChartDataSeries() { X = new List<double>(); Y = new List<double>(); LineColor = Color.Black; }
		public string Label { get; set; }
		public Color LineColor { get; set; }
		public SymbolShapeEnum Symbol { get; set; }
		public List<double> X { get; private set; }
		public List<double> Y { get; private set; }
	}

	/// <summary>
	/// Group 0 is drawn against the Y axis, group 1 against Y2.
	/// </summary>
	public class ChartGroup
	{
		public ChartGroup() { SeriesList = new List<ChartDataSeries>(); }
		public List<ChartDataSeries> SeriesList { get; private set; }
	}

	public class C1Chart : Control
	{
		private Area m_ChartArea = new Area();
		private ChartGroup[] m_Groups = new ChartGroup[] { new ChartGroup(), new ChartGroup() };
		private List<Label> m_Labels = new List<Label>();
		private double m_X0, m_X1, m_Y0, m_Y1, m_Z0, m_Z1;

		public C1Chart()
		{
			Header = new Title();
			Legend = new Legend();
			BackColor = Color.White;
			DoubleBuffered = true;
		}

		public Area ChartArea { get { return m_ChartArea; } }
		public Title Header { get; private set; }
		public Legend Legend { get; private set; }
		public ChartGroup[] ChartGroups { get { return m_Groups; } }
		public List<Label> ChartLabels { get { return m_Labels; } }
		public bool UseAntiAliasedText { get; set; }
		public bool UseAntiAliasedGraphics { get; set; }
		/// <summary>
		/// Draws in black only, for printing on black-and-white printers.
		/// </summary>
		public bool BlackAndWhite { get; set; }

		protected override void OnPaint(PaintEventArgs e)
		{
			Draw(e.Graphics, ClientRectangle);
		}

		protected override void OnResize(EventArgs e)
		{
			Rectangle Plot = PlotRectangle(ClientRectangle);
			m_ChartArea.PlotArea.Location = Plot.Location;
			m_ChartArea.PlotArea.Size = Plot.Size;
			base.OnResize(e);
			Invalidate();
		}

		private Rectangle PlotRectangle(Rectangle Bounds)
		{
			bool Y2 = m_ChartArea.AxisY2.Visible && m_Groups[1].SeriesList.Count > 0;
			int Top = Bounds.Top + (Header.Visible ? 34 : 12);
			return Rectangle.FromLTRB(Bounds.Left + 64, Top, Bounds.Right - (Y2 ? 64 : 20), Bounds.Bottom - 44);
		}

		private static void Range(Axis Axis, IEnumerable<double> Values, out double Min, out double Max)
		{
			Min = double.MaxValue;
			Max = double.MinValue;
			foreach (double v in Values)
			{
				Min = Math.Min(Min, v);
				Max = Math.Max(Max, v);
			}
			if (Min > Max) { Min = 0; Max = 1; }
			if (Max - Min < 1e-9) { Min -= 0.5; Max += 0.5; }
			double Step = NiceStep((Max - Min) / 5);
			Min = Axis.AutoMin ? Math.Floor(Min / Step) * Step : Axis.Min;
			Max = Axis.AutoMax ? Math.Ceiling(Max / Step) * Step : Axis.Max;
			if (Max <= Min) Max = Min + 1;
		}

		private static double NiceStep(double Rough)
		{
			double Power = Math.Pow(10, Math.Floor(Math.Log10(Rough)));
			double f = Rough / Power;
			return (f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10) * Power;
		}

		private IEnumerable<double> Values(int Group, bool XValues)
		{
			foreach (ChartDataSeries Series in m_Groups[Group].SeriesList)
				foreach (double v in (XValues ? Series.X : Series.Y))
					yield return v;
		}

		private PointF ToPixel(double X, double Y, int Group)
		{
			Rectangle P = new Rectangle(m_ChartArea.PlotArea.Location, m_ChartArea.PlotArea.Size);
			double Low = Group == 0 ? m_Y0 : m_Z0, High = Group == 0 ? m_Y1 : m_Z1;
			return new PointF((float)(P.Left + (X - m_X0) / (m_X1 - m_X0) * P.Width),
				(float)(P.Bottom - (Y - Low) / (High - Low) * P.Height));
		}

		public void Draw(Graphics g, Rectangle Bounds)
		{
			g.SmoothingMode = UseAntiAliasedGraphics ? System.Drawing.Drawing2D.SmoothingMode.AntiAlias : System.Drawing.Drawing2D.SmoothingMode.None;
			g.TextRenderingHint = UseAntiAliasedText ? System.Drawing.Text.TextRenderingHint.AntiAlias : System.Drawing.Text.TextRenderingHint.SystemDefault;
			g.FillRectangle(Brushes.White, Bounds);
			bool Y2 = m_ChartArea.AxisY2.Visible && m_Groups[1].SeriesList.Count > 0;
			Rectangle Plot = PlotRectangle(Bounds);
			if (Plot.Width < 10 || Plot.Height < 10) return;
			m_ChartArea.PlotArea.Location = Plot.Location;
			m_ChartArea.PlotArea.Size = Plot.Size;

			List<double> AllX = new List<double>(Values(0, true));
			AllX.AddRange(Values(1, true));
			Range(m_ChartArea.AxisX, AllX, out m_X0, out m_X1);
			Range(m_ChartArea.AxisY, Values(0, false), out m_Y0, out m_Y1);
			Range(m_ChartArea.AxisY2, Values(1, false), out m_Z0, out m_Z1);

			using (Font Font = new Font(this.Font.FontFamily, 8.25F))
			using (Font HeaderFont = new Font(this.Font.FontFamily, 11F, FontStyle.Bold))
			using (Pen Grid = new Pen(Color.LightGray))
			{
				StringFormat Center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
				if (Header.Visible && !string.IsNullOrEmpty(Header.Text))
					g.DrawString(Header.Text, HeaderFont, Brushes.Black, new RectangleF(Bounds.Left, Bounds.Top + 4, Bounds.Width, 24), Center);
				// The stub always splits each axis into five equal divisions and labels their
				// ends; the library sets its own tick spacing.
				for (int i = 0; i <= 5; i++)
				{
					float x = Plot.Left + Plot.Width * i / 5f, y = Plot.Bottom - Plot.Height * i / 5f;
					if (m_ChartArea.AxisX.GridMajorVisible) g.DrawLine(Grid, x, Plot.Top, x, Plot.Bottom);
					if (m_ChartArea.AxisY.GridMajorVisible) g.DrawLine(Grid, Plot.Left, y, Plot.Right, y);
					g.DrawString((m_X0 + (m_X1 - m_X0) * i / 5).ToString("G4"), Font, Brushes.Black, new RectangleF(x - 40, Plot.Bottom + 2, 80, 14), Center);
					g.DrawString((m_Y0 + (m_Y1 - m_Y0) * i / 5).ToString("G4"), Font, Brushes.Black, new RectangleF(Plot.Left - 62, y - 7, 58, 14), new StringFormat { Alignment = StringAlignment.Far });
					if (Y2) g.DrawString((m_Z0 + (m_Z1 - m_Z0) * i / 5).ToString("0.#"), Font, Brushes.Black, Plot.Right + 4, y - 7);
				}
				g.DrawRectangle(Pens.Black, Plot);
				g.DrawString(m_ChartArea.AxisX.Text, Font, Brushes.Black, new RectangleF(Plot.Left, Plot.Bottom + 18, Plot.Width, 16), Center);
				g.DrawString(m_ChartArea.AxisY.Text, Font, Brushes.Black, Bounds.Left + 2, Plot.Top - 14);
				if (Y2) g.DrawString(m_ChartArea.AxisY2.Text, Font, Brushes.Black, Plot.Right - 20, Plot.Top - 14);

				g.SetClip(Plot);
				for (int Group = 0; Group < 2; Group++)
				{
					foreach (ChartDataSeries Series in m_Groups[Group].SeriesList)
					{
						using (Pen Line = new Pen(BlackAndWhite ? Color.Black : Series.LineColor, 1.5F))
						{
							// Every series of group 1 is dashed here; the library draws it with
							// the series' own line pattern.
							if (Group == 1) Line.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
							int n = Math.Min(Series.X.Count, Series.Y.Count);
							PointF[] Points = new PointF[n];
							for (int i = 0; i < n; i++) Points[i] = ToPixel(Series.X[i], Series.Y[i], Group);
							if (n > 1) g.DrawLines(Line, Points);
							// Whatever the Symbol shape, the stub draws the same 4-pixel box, and
							// only at every n/10th point (25 points give Every = 2, so 13 boxes);
							// the library draws the chosen shape at each point.
							int Every = Math.Max(1, n / 10);
							for (int i = 0; i < n && Series.Symbol != SymbolShapeEnum.None; i += Every)
								g.DrawRectangle(Line, Points[i].X - 2, Points[i].Y - 2, 4, 4);
						}
					}
				}
				g.ResetClip();

				if (Legend.Visible)
				{
					int Row = 0;
					for (int Group = 0; Group < 2; Group++)
						foreach (ChartDataSeries Series in m_Groups[Group].SeriesList)
						{
							if (string.IsNullOrEmpty(Series.Label)) continue;
							float y = Plot.Top + 6 + Row++ * 15;
							using (Pen Line = new Pen(BlackAndWhite ? Color.Black : Series.LineColor, 2))
								g.DrawLine(Line, Plot.Right - 150, y + 7, Plot.Right - 130, y + 7);
							g.DrawString(Series.Label, Font, Brushes.Black, Plot.Right - 126, y);
						}
				}

				foreach (Label Label in m_Labels)
					DrawLabel(g, Label, Font);
			}
		}

		private void DrawLabel(Graphics g, Label Label, Font DefaultFont)
		{
			if (!Label.Visible || string.IsNullOrEmpty(Label.Text)) return;
			AttachMethodData Data = Label.AttachMethodData;
			PointF At;
			if (Label.AttachMethod == AttachMethodEnum.DataIndex)
			{
				List<ChartDataSeries> List = m_Groups[Data.GroupIndex].SeriesList;
				if (Data.SeriesIndex < 0 || Data.SeriesIndex >= List.Count || Data.PointIndex < 0 || Data.PointIndex >= List[Data.SeriesIndex].X.Count) return;
				At = ToPixel(List[Data.SeriesIndex].X[Data.PointIndex], List[Data.SeriesIndex].Y[Data.PointIndex], Data.GroupIndex);
			}
			else
			{
				At = new PointF((float)Data.X, (float)Data.Y);
			}
			Font Font = Label.Style.Font ?? DefaultFont;
			SizeF Size = g.MeasureString(Label.Text, Font);
			float dx = 0, dy = 0;
			switch (Label.Compass)
			{
				case LabelCompassEnum.North: dy = -1; break;
				case LabelCompassEnum.NorthEast: dx = 1; dy = -1; break;
				case LabelCompassEnum.East: dx = 1; break;
				case LabelCompassEnum.SouthEast: dx = 1; dy = 1; break;
				case LabelCompassEnum.South: dy = 1; break;
				case LabelCompassEnum.SouthWest: dx = -1; dy = 1; break;
				case LabelCompassEnum.West: dx = -1; break;
				case LabelCompassEnum.NorthWest: dx = -1; dy = -1; break;
			}
			PointF Anchor = new PointF(At.X + dx * Label.Offset, At.Y + dy * Label.Offset);
			RectangleF Box = new RectangleF(Anchor.X - Size.Width / 2 + dx * Size.Width / 2, Anchor.Y - Size.Height / 2 + dy * Size.Height / 2, Size.Width, Size.Height);
			using (Pen Border = new Pen(Label.Style.Border.Color))
			using (Brush Back = new SolidBrush(Label.Style.BackColor))
			using (Brush Fore = new SolidBrush(Label.Style.ForeColor))
			{
				if (Label.Connected) g.DrawLine(Border, At, Anchor);
				g.FillRectangle(Back, Box);
				if (Label.Style.Border.BorderStyle != BorderStyleEnum.None) g.DrawRectangle(Border, Box.X, Box.Y, Box.Width, Box.Height);
				g.DrawString(Label.Text, Font, Fore, Box.Location);
			}
		}

		/// <summary>
		/// The point of group 0 nearest the pixel (X, Y), as drawn last, with its distance in pixels.
		/// </summary>
		public bool CoordToDataIndex(int X, int Y, out int SeriesIndex, out int PointIndex, out int Distance)
		{
			SeriesIndex = -1;
			PointIndex = -1;
			double Best = double.MaxValue;
			List<ChartDataSeries> List = m_Groups[0].SeriesList;
			for (int s = 0; s < List.Count; s++)
				for (int i = 0; i < Math.Min(List[s].X.Count, List[s].Y.Count); i++)
				{
					PointF P = ToPixel(List[s].X[i], List[s].Y[i], 0);
					double d = Math.Sqrt((P.X - X) * (P.X - X) + (P.Y - Y) * (P.Y - Y));
					if (d < Best) { Best = d; SeriesIndex = s; PointIndex = i; }
				}
			Distance = (int)Math.Min(Best, int.MaxValue);
			return SeriesIndex >= 0;
		}
	}
}
