namespace MelvoVio.EnglishEdge.UI
{
	using System;
	using System.Drawing;

	/// <summary>
	/// Provides data for the MenuItem.DrawItem 
	///  and MenuItem.MeasureItem events of an owner drawn Menu. 
	/// </summary>
	public class DrawItemEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the background color of the item being drawn.
		/// </summary>
		private Color backColor;

		/// <summary>
		/// Gets the foreground color of the item being drawn.
		/// </summary>
		private Color foreColor;

		/// <summary>
		/// Gets the font assigned to the item being drawn.
		/// </summary>
		private Font font;
 
		/// <summary>
		/// Gets the index value of the item to be drawn.
		/// </summary>
		private int index;

		/// <summary>
		/// Gets the Graphics used to paint the item.
		/// </summary>
		private Graphics graphics;

		/// <summary>
		/// Gets the rectangle that represents the bounds of the item being drawn.
		/// </summary>
		private Rectangle rect;

		/// <summary>
		/// Gets the state of the item being drawn.
		/// </summary>
		private DrawItemState state;

		/// <summary>
		/// Initializes a new instance of the DrawItemEventArgs class.
		/// </summary>
		/// <param name="graphics">Graphics used to paint the item.</param>
		/// <param name="font">Font assigned to the item being drawn.</param>
		/// <param name="rect">Rectangle that represents the bounds of the item being drawn.</param>
		/// <param name="index">Index value of the item to be drawn.</param>
		/// <param name="state">State of the item being drawn. </param>
		/// <param name="foreColor">Foreground color of the item being drawn.</param>
		/// <param name="backColor">Background color of the item being drawn.</param>
		public DrawItemEventArgs(Graphics graphics, Font font, Rectangle rect, int index, 
			DrawItemState state, Color foreColor, Color backColor)
		{
			this.graphics = graphics;
			this.font = font;
			this.rect = rect;
			this.index = index;
			this.state = state;
			this.foreColor = foreColor;
			this.backColor = backColor;
		}

		/// <summary>
		/// Initializes a new instance of the DrawItemEventArgs class.
		/// </summary>
		/// <param name="graphics">Graphics used to paint the item. </param>
		/// <param name="font">Font assigned to the item being drawn.</param>
		/// <param name="rect">Rectangle that represents the bounds of the item being drawn.</param>
		/// <param name="index">Index value of the item to be drawn.</param>
		/// <param name="state">State of the item being drawn.</param>
		public DrawItemEventArgs(Graphics graphics, Font font, Rectangle rect, int index,  DrawItemState state)
		{
			this.graphics = graphics;
			this.font = font;
			this.rect = rect;
			this.index = index;
			this.state = state;
			
			// Without explicit colors, the item uses the system text and window colors.
			foreColor = SystemColors.ControlText;
			backColor = SystemColors.Window;
		}

		/// <summary>
		/// Gets the rectangle that represents the 
		/// bounds of the item being drawn.
		/// </summary>
		public Rectangle Bounds
		{
			get {  return rect ; }
		}

		/// <summary>
		/// Gets the state of the item being drawn.
		/// </summary>
		public DrawItemState State
		{
			get {  return state ; }
		}

		/// <summary>
		/// Gets the <see cref="Graphics">Graphics</see> used
		/// to paint the item.
		/// </summary>
		public Graphics Graphics
		{
			get {  return graphics ; }
		}

		/// <summary>
		/// Gets the index value of the item to be drawn.
		/// </summary>
		public int Index
		{
			get {  return index ; }
		}

		/// <summary>
		/// Gets the <see cref="Drawing.Font">Drawing.Font</see> 
		/// assigned to the item being drawn.
		/// </summary>
		public Font  Font
		{
			get {  return font ; }
		}

		/// <summary>
		/// Gets the background <see cref="Color">color</see> 
		/// of the item being drawn.
		/// </summary>
		public Color  BackColor
		{
			get {  return backColor ; }
		}

		/// <summary>
		/// Gets the foreground <see cref="Color">color</see> 
		/// of the item being drawn.
		/// </summary>
		public Color  ForeColor
		{
			get {  return foreColor ; }
		}

		/// <summary>
		/// Fill item's background.
		/// </summary>
		public virtual void DrawBackground()
		{
			Brush backBrush;
			// The state is compared for equality, so Selected combined with any other flag gets
			// backColor rather than the highlight.
			if (this.state == DrawItemState.Selected)
				backBrush = new SolidBrush(SystemColors.Highlight);
			else
				backBrush = new SolidBrush(backColor);
			// The fill starts one pixel in from the left and top and is one pixel shorter. Bounds
			// (0,0,100,20) fill (1,1,100,19). The width is kept, so the fill spans x 1 to 100.
			Rectangle rect = new Rectangle(this.rect.X + 1, this.rect.Y, this.rect.Width, this.rect.Height - 1);
			rect.Y += 1;
			graphics.FillRectangle(backBrush, rect);
			// Each call creates a new brush, so it is disposed right after the fill.
			backBrush.Dispose();
		}

		/// <summary>
		/// Fill item's background with custom color.
		/// </summary>
		public virtual void DrawBackground(Color color)
		{
			// This uses the same inset as DrawBackground(), but the given color is applied
			// whatever the state.
			Brush backBrush = new SolidBrush(color);
			Rectangle rect = new Rectangle(this.rect.X + 1, this.rect.Y, this.rect.Width, this.rect.Height - 1);
			rect.Y += 1;
			graphics.FillRectangle(backBrush, rect);
			backBrush.Dispose();
		}

		/// <summary>
		/// Draw default focus rectangle.
		/// </summary>
		public virtual void DrawFocusRectangle()
		{
			// After both adjustments, bounds (0,0,100,20) become (1,0,97,20). DrawRectangle covers
			// width + 1 pixels, so the outline spans x 1 to 98.
			Rectangle rect = this.rect;
			rect.Width -= 1;//adjust to window size
			rect.Inflate(-1,0);//adjust to ownerdrawn menu, not needed otherwise
			Pen pen = new Pen(SystemColors.Highlight);
			graphics.DrawRectangle(pen, rect);
			pen.Dispose();
		}
	}
}
