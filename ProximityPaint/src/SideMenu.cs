using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProximityPaint
{
	/// <summary>
	/// A bar of swatches along the left or right edge of a control, drawn by hand through Render.
	/// It fades in as the wearer's gaze comes within MinimumVisibleDistance pixels of it; while it
	/// shows, the item the gaze is on is hovered and the item the pencil points at is selected.
	/// Setting SelectedIndex raises no event.
	/// </summary>
	public class SideMenu : Component
	{
		public enum MenuItemShape { Round, Square }

		public class MenuItem
		{
			public MenuItem(string text, Color foreColor, Color backColor)
			{
				Text = text;
				ForeColor = foreColor;
				BackColor = backColor;
			}

			public string Text { get; set; }
			public Color ForeColor { get; set; }
			public Color BackColor { get; set; }
		}

		private List<MenuItem> items = new List<MenuItem>();
		private int hovered = -1;
		private int opacity = 0;

		public SideMenu(IContainer container)
		{
			container.Add(this);
		}

		public DockStyle Alignment { get; set; }
		public int BarSize { get; set; }
		public MenuItemShape ItemShape { get; set; }
		public int MaximumOpacity { get; set; }
		public int MinimumOpacity { get; set; }
		public int MinimumVisibleDistance { get; set; }
		public Control ParentControl { get; set; }
		public int SelectedIndex { get; set; }

		public MenuItem SelectedItem
		{
			get { return SelectedIndex >= 0 && SelectedIndex < items.Count ? items[SelectedIndex] : null; }
			set { SelectedIndex = items.IndexOf(value); }
		}

		public List<MenuItem> Items
		{
			get { return items; }
		}

		public event EventHandler SelectionChanged;
		public event EventHandler HoverChanged;

		public void AddItem(MenuItem item)
		{
			items.Add(item);
		}

		private Rectangle Bar
		{
			get
			{
				Rectangle c = ParentControl.ClientRectangle;
				return new Rectangle(Alignment == DockStyle.Right ? c.Right - BarSize : c.Left, c.Top, BarSize, c.Height);
			}
		}

		/// <summary>The index of the item at a client point, or -1.</summary>
		private int ItemAt(Point? p)
		{
			Rectangle bar = Bar;
			if (p == null || !bar.Contains(p.Value) || items.Count == 0) return -1;
			return (p.Value.Y - bar.Top) * items.Count / bar.Height;
		}

		/// <summary>
		/// Takes the screen points where the hat and the pencil point, (int.MaxValue,
		/// int.MaxValue) for none.
		/// </summary>
		public void UpdatePoints(Point hat, Point pencil)
		{
			Point? h = hat.X == int.MaxValue ? (Point?)null : ParentControl.PointToClient(hat);
			Point? p = pencil.X == int.MaxValue ? (Point?)null : ParentControl.PointToClient(pencil);

			// How far the gaze is outside the bar, in pixels.
			Rectangle bar = Bar;
			int distance = h == null ? int.MaxValue : Alignment == DockStyle.Right ? bar.Left - h.Value.X : h.Value.X - bar.Right;
			bool shown = distance < MinimumVisibleDistance;
			opacity = !shown ? MinimumOpacity : distance <= 0 ? MaximumOpacity
				: MaximumOpacity - (MaximumOpacity - MinimumOpacity) * distance / MinimumVisibleDistance;

			int hover = shown ? ItemAt(h) : -1;
			if (hover != hovered)
			{
				hovered = hover;
				if (hover >= 0 && HoverChanged != null) HoverChanged(this, EventArgs.Empty);
			}
			int pick = shown ? ItemAt(p) : -1;
			if (pick >= 0 && pick != SelectedIndex)
			{
				SelectedIndex = pick;
				if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
			}
		}

		public void Render(Graphics g)
		{
			if (opacity <= 0 || items.Count == 0) return;
			Rectangle bar = Bar;
			int slot = bar.Height / items.Count;
			int size = Math.Min(BarSize, slot) - 10;
			for (int i = 0; i < items.Count; i++)
			{
				Rectangle r = new Rectangle(bar.Left + (BarSize - size) / 2, bar.Top + i * slot + (slot - size) / 2, size, size);
				using (Brush b = new SolidBrush(Color.FromArgb(opacity, items[i].BackColor)))
				using (Pen pen = new Pen(Color.FromArgb(opacity, items[i].ForeColor), i == SelectedIndex ? 6f : i == hovered ? 3f : 1f))
				{
					if (ItemShape == MenuItemShape.Round)
					{
						g.FillEllipse(b, r);
						g.DrawEllipse(pen, r);
					}
					else
					{
						g.FillRectangle(b, r);
						g.DrawRectangle(pen, r);
					}
				}
			}
		}
	}
}
