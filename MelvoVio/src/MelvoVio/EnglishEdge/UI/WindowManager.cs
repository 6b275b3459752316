using System;
using System.Collections;
using System.Windows.Forms;

namespace MelvoVio.EnglishEdge.UI
{
	/// <summary>
	/// Keeps the open windows by the class names of their forms, and which one is in front.
	/// </summary>
	public class WindowManager
	{
		private static WindowManager windows = new WindowManager();

		private Hashtable forms = new Hashtable();
		private CurrentWindow currentWindow = CurrentWindow.None;

		public static WindowManager Windows
		{
			get {return windows;}
		}

		public CurrentWindow CurrentWindow
		{
			get {return currentWindow;}
			set {currentWindow = value;}
		}

		/// <summary>
		/// A window already open under the same name is closed first.
		/// </summary>
		public void NewWindow(Form form)
		{
			string name = form.GetType().Name;
			CloseWindow(name);
			forms[name] = form;
		}

		public bool DoesWindowExist(string name)
		{
			return forms.ContainsKey(name);
		}

		public Form GetWindow(string name)
		{
			return (Form)forms[name];
		}

		/// <summary>
		/// The form takes the keyboard too, which hands it to the control that last had it.
		/// </summary>
		public void ShowWindow(string name, CurrentWindow current)
		{
			Form form = GetWindow(name);
			currentWindow = current;
			form.Show();
			form.BringToFront();
			form.Activate();
			form.Focus();
		}

		public void CloseWindow(string name)
		{
			Form form = GetWindow(name);
			if(form == null) return;
			forms.Remove(name);
			ApplicationEx.RemoveMessageFilter(form as IMessageFilter);
			form.Close();
		}
	}
}
