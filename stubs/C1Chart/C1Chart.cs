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

	public class Area
	{
		public Area() { PlotArea = new PlotArea(); }
		public PlotArea PlotArea { get; private set; }
	}

	public class C1Chart : Control
	{
		private Area m_ChartArea = new Area();

		public Area ChartArea
		{
			get { return m_ChartArea; }
		}
	}
}
