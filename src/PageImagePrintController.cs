using System.Drawing;
using System.Drawing.Printing;

namespace IXMENEX
{
	/// <summary>
	/// Prints with no progress window, each page drawn first on a 200 dpi image that is then
	/// placed on the printer's page, so that text lands where the lines do on printers whose
	/// driver places text in other units than lines (CUPS under Mono).
	/// </summary>
	public class PageImagePrintController : StandardPrintController
	{
		private Graphics m_PrinterGraphics;
		private Graphics m_ImageGraphics;
		private Bitmap m_Image;

		public override Graphics OnStartPage(PrintDocument Document, PrintPageEventArgs e)
		{
			m_PrinterGraphics = base.OnStartPage(Document, e);
			m_Image = new Bitmap(e.PageBounds.Width * 2, e.PageBounds.Height * 2);
			m_Image.SetResolution(100, 100);
			m_ImageGraphics = Graphics.FromImage(m_Image);
			m_ImageGraphics.Clear(Color.White);
			m_ImageGraphics.ScaleTransform(2, 2);
			return m_ImageGraphics;
		}

		public override void OnEndPage(PrintDocument Document, PrintPageEventArgs e)
		{
			m_ImageGraphics.Dispose();
			m_PrinterGraphics.DrawImage(m_Image, new Rectangle(0, 0, e.PageBounds.Width, e.PageBounds.Height));
			m_Image.Dispose();
			base.OnEndPage(Document, e);
		}
	}
}
