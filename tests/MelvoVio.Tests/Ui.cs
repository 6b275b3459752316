/*
 * Gives tests read access to private instance fields, and lets them call private handlers and the
 * key filter directly, with no message loop.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using IMessageFilter = MelvoVio.EnglishEdge.UI.IMessageFilter;

namespace MelvoVio.Tests
{
	// Reaches the forms' own controls and handlers, as a click or a key would.
	static class Ui
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		public static T Get<T>(object form, string field)
		{
			// Looks up the field on the object's own runtime type; the cast fails if the field
			// holds another type.
			return (T)form.GetType().GetField(field, Private).GetValue(form);
		}

		public static string Text(object form, string control)
		{
			return Get<Control>(form, control).Text;
		}

		public static void Click(object form, string handler)
		{
			// Passes a null sender and EventArgs.Empty, the two arguments an event handler takes.
			form.GetType().GetMethod(handler, Private).Invoke(form, new object[] { null, EventArgs.Empty });
		}

		public static bool Key(IMessageFilter form, Keys key)
		{
			// Builds the same key message that Post queues, with the key code in wParam and no
			// window handle, and returns whether the form handled it.
			Microsoft.WindowsCE.Forms.Message m = Microsoft.WindowsCE.Forms.Message.Create(IntPtr.Zero, 0x100, (IntPtr)(int)key, IntPtr.Zero);
			return form.PreFilterMessage(ref m);
		}
	}
}
