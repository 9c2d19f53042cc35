namespace IXMENEX
{
	public class frmState
	{
		/// <summary>
		/// How a unit sets its current: 0 is by pulse width alone (CBAEngine.SupportsDACurrentMode
		/// is false for it).
		/// </summary>
		public static class eDACalCurrentMode
		{
			public const int USBxpress_CBA = 2;
		}
	}
}
