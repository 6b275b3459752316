namespace MelvoVio.EnglishEdge.API
{
	/// <summary>
	/// Key codes of the modifier keys.
	/// </summary>
	public enum KeyboardInput
	{
		VK_SHIFT = 16,
		VK_CTRL = 17
	}
}
