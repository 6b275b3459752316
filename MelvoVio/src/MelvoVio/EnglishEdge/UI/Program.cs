using System;

namespace MelvoVio.EnglishEdge.UI
{
	/// <summary>
	/// Starts the program: the forms filter these messages, and Home is the first window.
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main()
		{
			foreach(WindowMessage windowMessage in Enum.GetValues(typeof(WindowMessage)))
				ApplicationEx.AddMessageFilter(windowMessage);
			Home home = new Home();
			WindowManager.Windows.NewWindow(home);
			WindowManager.Windows.CurrentWindow = CurrentWindow.Home;
			ApplicationEx.Run(home);
		}
	}
}
