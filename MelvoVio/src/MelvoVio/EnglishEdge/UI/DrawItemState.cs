namespace MelvoVio.EnglishEdge.UI
{
	/// <summary>
	/// State of an item drawn by VirtualListBox.
	/// </summary>
	public enum DrawItemState
	{
		None = 0,
		Selected = 1
	}

	public delegate void DrawItemEventHandler(object sender, DrawItemEventArgs e);
}
