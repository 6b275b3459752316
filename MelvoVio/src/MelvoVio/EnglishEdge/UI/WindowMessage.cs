namespace MelvoVio.EnglishEdge.UI
{
	/// <summary>
	/// The window messages that the forms filter.
	/// </summary>
	public enum WindowMessage
	{
		WM_CLOSE = 0x0010,
		WM_KEYFIRST = 0x0100,
		WM_HOTKEY = 0x0312,
		WM_HIBERNATE = 0x03FF
	}
}
