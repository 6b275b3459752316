namespace MelvoVio.EnglishEdge.API
{
	/// <summary>
	/// Key codes of the phone's hotkeys.
	/// </summary>
	public enum HotKeyValues
	{
		VK_TBACK = 0x1B
	}
}
