/*
 * A picture box that paints its assigned icon stretched over the whole control, on top of the base
 * painting.
 */
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
	/// <summary>
	/// A PictureBox that draws an Icon.
	/// </summary>
	public class IconPictureBox : PictureBox
	{
		private Icon m_Icon;

		public Icon Icon
		{
			get { return m_Icon; }
			set
			{
				m_Icon = value;
				// Invalidating schedules a repaint, so a new icon, or its removal, shows at once.
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			if (m_Icon != null)
			{
				pe.Graphics.DrawIcon(m_Icon, new Rectangle(0, 0, Width, Height));
			}
		}
	}
}
