// Stand-in for a DockPanelSuite theme package (none is served). DockPanelSuite 3.x refuses to
// show content until DockPanel.Theme is set; this theme hands on the library's own default
// factories, so documents show with the library's plain look.
using System.Reflection;
using WeifenLuo.WinFormsUI.Docking;

namespace IXMENEX
{
	public class DefaultDockTheme : ThemeBase
	{
		public DefaultDockTheme()
		{
			DockPanelExtender Defaults = new DockPanel().Theme.Extender;
			foreach (PropertyInfo Factory in typeof(DockPanelExtender).GetProperties())
			{
				if (Factory.Name.EndsWith("Factory") && Factory.CanWrite)
				{
					Factory.SetValue(Extender, Factory.GetValue(Defaults, null), null);
				}
			}
		}
	}
}
