namespace MelvoVio.EnglishEdge.API
{
	/// <summary>
	/// Hotkey ids of the phone's hardware buttons.
	/// </summary>
	public enum HardwareKeys
	{
		ButtonLeft = 2
	}
}
