namespace MelvoVio.EnglishEdge.UI
{
	/// <summary>
	/// A form that ApplicationEx asks about each message before dispatching it. Returning true
	/// swallows the message.
	/// </summary>
	public interface IMessageFilter
	{
		bool PreFilterMessage(ref Microsoft.WindowsCE.Forms.Message m);
	}
}
