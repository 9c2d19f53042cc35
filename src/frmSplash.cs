/*
 * A borderless form centred on the screen that stretches the splash bitmap to at least 400 by 250
 * pixels and never takes the focus when shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
	/// <summary>
	/// The start-up picture, shown without taking the focus.
	/// </summary>
	public class frmSplash : Form
	{
		private const int WS_EX_NOACTIVATE = 0x08000000;

		public frmSplash()
		{
			Bitmap Splash = Properties.Resources.CBA_III_splash;
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ShowInTaskbar = false;
			this.BackgroundImage = Splash;
			this.BackgroundImageLayout = ImageLayout.Stretch;
			this.ClientSize = new Size(Math.Max(Splash.Width, 400), Math.Max(Splash.Height, 250));
			this.Text = "Contoso Labs CBA III";
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams Params = base.CreateParams;
				// The Win32 no-activate extended style also keeps the window inactive when
				// clicked, which ShowWithoutActivation does not cover.
				Params.ExStyle |= WS_EX_NOACTIVATE;
				return Params;
			}
		}

		public void ShowNoActivate(Form Owner)
		{
			this.Owner = Owner;
			this.Show();
			// Refresh paints the picture at once instead of waiting for the message loop.
			this.Refresh();
		}
	}
}
