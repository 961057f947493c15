// Stand-in dock theme for DockPanelSuite, whose internal default theme cannot show content and
// whose theme packages are not to be had: the default factories, and a plain tab strip that
// draws each tab's TabText and finds the tab under the mouse.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
	public class PlainDockTheme : ThemeBase, DockPanelExtender.IDockPaneStripFactory,
		DockPanelExtender.IAutoHideStripFactory
	{
		private DockPanelExtender.IAutoHideStripFactory defaultAutoHideStripFactory;

		public PlainDockTheme()
		{
			using (DockPanel panel = new DockPanel())
			{
				foreach (PropertyInfo factory in typeof(DockPanelExtender).GetProperties())
				{
					factory.SetValue(Extender, factory.GetValue(panel.Theme.Extender, null), null);
				}
			}
			defaultAutoHideStripFactory = Extender.AutoHideStripFactory;
			Extender.AutoHideStripFactory = this;
			Extender.DockPaneStripFactory = this;
		}

		// Mono does not clip the default auto-hide strip to its tabs, so it is kept behind the
		// dock windows it would otherwise cover.
		public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
		{
			AutoHideStripBase strip = defaultAutoHideStripFactory.CreateAutoHideStrip(panel);
			strip.HandleCreated += delegate { strip.SendToBack(); };
			return strip;
		}

		public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
		{
			return new PlainDockPaneStrip(pane);
		}
	}

	public class PlainDockPaneStrip : DockPaneStripBase
	{
		public PlainDockPaneStrip(DockPane pane) : base(pane)
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		protected override int MeasureHeight()
		{
			return Font.Height + 8;
		}

		protected override void EnsureTabVisible(IDockContent content)
		{
		}

		protected override int HitTest(Point point)
		{
			for (int i = 0; i < Tabs.Count; i++)
			{
				if (GetTabBounds(Tabs[i]).Contains(point))
				{
					return i;
				}
			}
			return -1;
		}

		public override GraphicsPath GetOutline(int index)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(RectangleToScreen(GetTabBounds(Tabs[index])));
			return path;
		}

		protected override Rectangle GetTabBounds(Tab tab)
		{
			int x = 0;
			foreach (Tab each in Tabs)
			{
				int width = TextRenderer.MeasureText(each.Content.DockHandler.TabText, Font).Width + 12;
				if (each == tab)
				{
					return new Rectangle(x, 0, width, Height);
				}
				x += width;
			}
			return Rectangle.Empty;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(SystemColors.Control);
			foreach (Tab tab in Tabs)
			{
				Rectangle bounds = GetTabBounds(tab);
				if (tab.Content == DockPane.ActiveContent)
				{
					e.Graphics.FillRectangle(SystemBrushes.Window, bounds);
				}
				e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
				TextRenderer.DrawText(e.Graphics, tab.Content.DockHandler.TabText, Font, bounds, ForeColor);
			}
		}

		protected override void OnRefreshChanges()
		{
			Invalidate();
		}
	}
}
