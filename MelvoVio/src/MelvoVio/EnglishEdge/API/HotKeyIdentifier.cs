namespace MelvoVio.EnglishEdge.API
{
	/// <summary>
	/// Hotkey ids that the phone sends with WM_HOTKEY.
	/// </summary>
	public enum HotKeyIdentifier
	{
		Power = 2,
		AppLauncher = 3
	}
}
