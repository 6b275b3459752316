namespace MelvoVio.EnglishEdge.UI
{
	/// <summary>
	/// The window in front. Each name but None is the class name of its form.
	/// </summary>
	public enum CurrentWindow
	{
		None,
		Home,
		FlashCards,
		MyList,
		Test,
		SummaryReport,
		DetailReport
	}
}
