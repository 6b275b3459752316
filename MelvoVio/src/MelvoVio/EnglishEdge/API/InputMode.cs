namespace MelvoVio.EnglishEdge.API
{
	/// <summary>
	/// The phone's text input modes, sent by Smartphone.SetInputMode.
	/// </summary>
	public enum InputMode
	{
		Spell = 0,
		T9 = 1,
		Numbers = 2
	}
}
