/*
 * Draws a scrolling list that stores no items. The owner sets Count and handles DrawItem, and
 * OnPaint raises DrawItem once for each row that fits, starting at the scroll bar's value. Count,
 * ItemHeight, ShowVerticalScrollbar and resizing all go through UpdateScrollbar, which shows the
 * docked bar only when the rows are taller than the control. SelectedIndex is the only place that
 * moves the scroll position to follow the selection, so keys and clicks set that property rather
 * than the field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelvoVio.EnglishEdge.UI
{
	/// <summary>
	/// A list of Count rows that holds no items: each visible row is drawn by the DrawItem
	/// handler. Up and Down move the selection, a click selects a row.
	/// </summary>
	public class VirtualListBox : Control
	{
		public event DrawItemEventHandler DrawItem;

		private int count = 0;
		private int itemHeight = 16;
		/// <summary>
		/// -1 means no row is selected; from there Up does nothing, and Down moves to row 0 when
		/// the list has at least one row.
		/// </summary>
		private int selectedIndex = -1;
		private bool showVerticalScrollbar = false;
		private VScrollBar vScrollBar = new VScrollBar();

		public VirtualListBox()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.Selectable, true);
			vScrollBar.Dock = DockStyle.Right;
			vScrollBar.Visible = false;
			vScrollBar.ValueChanged += new EventHandler(VScrollBar_ValueChanged);
			Controls.Add(vScrollBar);
		}

		public int Count
		{
			get {return count;}
			set {count = value; UpdateScrollbar();}
		}

		public int ItemHeight
		{
			get {return itemHeight;}
			set {itemHeight = value; UpdateScrollbar();}
		}

		public bool ShowVerticalScrollbar
		{
			get {return showVerticalScrollbar;}
			set {showVerticalScrollbar = value; UpdateScrollbar();}
		}

		/// <summary>
		/// Scrolls the selected row into view and repaints.
		/// </summary>
		public int SelectedIndex
		{
			get {return selectedIndex;}
			set
			{
				selectedIndex = value;
				// Scrolls only while the bar is shown. With 5 visible rows and Value 10, selecting
				// 17 sets Value to 13 so rows 13 to 17 show, and selecting 8 sets Value to 8.
				if(vScrollBar.Visible && selectedIndex >= 0)
				{
					if(selectedIndex < vScrollBar.Value)
						vScrollBar.Value = selectedIndex;
					else if(selectedIndex >= vScrollBar.Value + VisibleRows)
						vScrollBar.Value = selectedIndex - VisibleRows + 1;
				}
				Invalidate();
			}
		}

		private int VisibleRows
		{
			// Counts whole rows only, and never less than 1: a 50-pixel control with 16-pixel rows
			// gives 3. A control shorter than one row still gives 1, so LargeChange and the
			// scrolling step stay above zero.
			get {return Math.Max(1, Height / itemHeight);}
		}

		private int TopIndex
		{
			// With the bar hidden every row fits, so drawing starts at row 0 even if Value was
			// left higher.
			get {return vScrollBar.Visible ? vScrollBar.Value : 0;}
		}

		/// <summary>
		/// Paints the row's background, its text and, on the selected row, the focus rectangle.
		/// </summary>
		public void DefaultDrawItem(DrawItemEventArgs e, string text)
		{
			e.DrawBackground();
			// OnPaint passes only Selected or None, and this equality test tells the two apart.
			Color color = e.State == DrawItemState.Selected ? SystemColors.HighlightText : e.ForeColor;
			using(Brush brush = new SolidBrush(color))
				e.Graphics.DrawString(text, e.Font, brush, e.Bounds.X + 2, e.Bounds.Y + 2);
			if(e.State == DrawItemState.Selected)
				e.DrawFocusRectangle();
		}

		private void UpdateScrollbar()
		{
			// Uses the height of the whole list: 10 rows of 16 pixels make 160, so a 150-pixel
			// control shows the bar and a 160-pixel one does not. Maximum is the last row index,
			// and 0 for an empty list.
			vScrollBar.Visible = showVerticalScrollbar && count * itemHeight > Height;
			vScrollBar.Maximum = Math.Max(0, count - 1);
			vScrollBar.LargeChange = VisibleRows;
			Invalidate();
		}

		private void VScrollBar_ValueChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			UpdateScrollbar();
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(BackColor);
			// Rows stop short of the docked bar, so a DrawItem handler never paints under it.
			int width = ClientSize.Width - (vScrollBar.Visible ? vScrollBar.Width : 0);
			// Draws while a row's top edge is inside the control, so a partly visible last row is
			// still drawn and no row past count is drawn.
			for(int i = TopIndex; i < count && (i - TopIndex) * itemHeight < Height; i++)
			{
				Rectangle bounds = new Rectangle(0, (i - TopIndex) * itemHeight, width, itemHeight);
				DrawItemState state = i == selectedIndex ? DrawItemState.Selected : DrawItemState.None;
				if(DrawItem != null)
					DrawItem(this, new DrawItemEventArgs(e.Graphics, Font, bounds, i, state, ForeColor, BackColor));
			}
			base.OnPaint(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Up and Down would otherwise be taken for focus navigation; claiming them as input
			// keys lets OnKeyDown receive them.
			return keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Up && selectedIndex > 0)
				SelectedIndex = selectedIndex - 1;
			else if(e.KeyCode == Keys.Down && selectedIndex < count - 1)
				SelectedIndex = selectedIndex + 1;
			base.OnKeyDown(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Taking focus lets the arrow keys that follow reach this control.
			Focus();
			// Finds the row under the pointer, offset by the scroll position. A click below the
			// last row leaves the selection unchanged.
			int index = TopIndex + e.Y / itemHeight;
			if(index < count)
				SelectedIndex = index;
			base.OnMouseDown(e);
		}
	}
}
