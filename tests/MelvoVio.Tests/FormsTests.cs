/*
 * Tests the windows and the message loop. Keys are posted to the real queue and taken in through
 * ApplicationEx.DoEvents, while the test class itself is a registered handler that counts the key
 * messages it sees. Windows are opened, shown and closed by name through WindowManager, and
 * private fields and handlers are reached with Ui. Other cases cover a handler that throws inside
 * ApplicationEx.Run, the Help and About screens, and paging and removal in the MyList window.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using MelvoVio.EnglishEdge.OM;
using MelvoVio.EnglishEdge.UI;
using Xunit;
using IMessageFilter = MelvoVio.EnglishEdge.UI.IMessageFilter;
using Help = MelvoVio.EnglishEdge.UI.Help;

namespace MelvoVio.Tests
{
	public class FormsTests : IMessageFilter
	{
		/// <summary>
		/// Counts the key messages PreFilterMessage sees while this object is registered.
		/// </summary>
		private int keys;

		public bool PreFilterMessage(ref Microsoft.WindowsCE.Forms.Message m)
		{
			// Returning false lets the message go on to the control after it is counted.
			if (m.Msg == 0x100) keys++;
			return false;
		}

		// A key as the system queue brings it, picked up by ApplicationEx's loop.
		private static void Press(Control control, Keys key)
		{
			Post(control, key);
			ApplicationEx.DoEvents();
		}

		private static void Post(Control control, Keys key)
		{
			// PostMessage and the Msg enum are internal to the Forms assembly, so they are found
			// by reflection. The key code goes in wParam, as in Ui.Key.
			Assembly forms = typeof(Form).Assembly;
			Type msg = forms.GetType("System.Windows.Forms.Msg");
			forms.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
				.Invoke(null, new object[] { control.Handle, Enum.ToObject(msg, 0x100), (IntPtr)(int)key, IntPtr.Zero });
		}

		[Fact]
		public void HomeListsItsOptionsTakesKeysThroughTheMessageLoopAndComesBackFromAWindow()
		{
			// The filter and this handler must be registered before the presses so that each key
			// is counted.
			ApplicationEx.AddMessageFilter(WindowMessage.WM_KEYFIRST);
			ApplicationEx.AddMessageHandler(this);
			Home home = new Home();
			WindowManager.Windows.NewWindow(home);
			WindowManager.Windows.ShowWindow("Home", CurrentWindow.Home);
			VirtualListBox list = Ui.Get<VirtualListBox>(home, "virtualListBox");
			Assert.Equal(new[] { "FlashCards (Serial)", "FlashCards (Random)", "Synonym Test", "Antonym Test", "My List" }, Global.OptionList.ToArray());
			Assert.Equal(5, list.Count);
			Press(list, Keys.Down);
			Press(list, Keys.Down);
			Press(list, Keys.Up);
			// Down, Down, Up from the first row lands on row 1 and arrives as three key messages.
			Assert.Equal(1, list.SelectedIndex);
			Assert.Equal(3, keys);
			ApplicationEx.RemoveMessageFilter(this);

			// With this handler removed, Enter still opens row 1, FlashCards (Random).
			Press(list, Keys.Enter);
			Assert.Equal(CurrentWindow.FlashCards, WindowManager.Windows.CurrentWindow);
			Form cards = WindowManager.Windows.GetWindow("FlashCards");
			Assert.Equal("Flashcards (Random) ", Ui.Text(cards, "labelHeader"));
			Ui.Click(cards, "MenuItemHome_Click");
			Assert.Equal(CurrentWindow.Home, WindowManager.Windows.CurrentWindow);
			// Going Home gives focus back to the list, which keeps its selection, so Down gives
			// row 2.
			Assert.True(list.Focused);
			Press(list, Keys.Down);
			Assert.Equal(2, list.SelectedIndex);
			WindowManager.Windows.CloseWindow("FlashCards");
			WindowManager.Windows.CloseWindow("Home");
			// Closing a window by name disposes it.
			Assert.True(home.IsDisposed);
		}

		private class Throwing : IMessageFilter
		{
			public bool PreFilterMessage(ref Microsoft.WindowsCE.Forms.Message m)
			{
				throw new InvalidOperationException();
			}
		}

		// Takes the queued messages up to a quit, if one is there.
		private static bool TakeQuit()
		{
			// PeekMessage fills args[0] with each message. The loop returns true at a message
			// numbered 0x12 and false once the queue is empty.
			object[] args = { null, IntPtr.Zero, 0u, 0u, 1u };
			while ((bool)typeof(ApplicationEx).GetMethod("PeekMessage", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args))
				if (((SystemMessage)args[0]).message == 0x12)
					return true;
			return false;
		}

		[Fact]
		public void TheLoopEndsWithTheMainFormDisposedWhenAHandlerThrowsAndDoEventsLeavesAQuitToTheLoop()
		{
			Form main = new Form();
			Throwing throwing = new Throwing();
			ApplicationEx.AddMessageFilter(WindowMessage.WM_KEYFIRST);
			ApplicationEx.AddMessageHandler(throwing);
			// A key posted before Run reaches the throwing handler. Run then returns with the main
			// form disposed and a quit left in the queue.
			Post(main, Keys.A);
			ApplicationEx.Run(main);
			ApplicationEx.RemoveMessageFilter(throwing);
			Assert.True(main.IsDisposed);
			Assert.True(TakeQuit());

			// DoEvents does not consume the quit that Exit posts, so the loop can still find it.
			ApplicationEx.Exit();
			ApplicationEx.DoEvents();
			Assert.True(TakeQuit());
		}

		[Fact]
		public void HelpShowsAllItsTextAndAboutItsPictureEachClosedWithDone()
		{
			Help help = new Help();
			help.Show();
			Control viewer = Ui.Get<Control>(help, "htmlViewer");
			// The viewer lays the help text out as more than 20 child controls, with the closing
			// instruction last.
			Assert.True(viewer.Controls.Count > 20);
			Assert.StartsWith("To go back to the main view", viewer.Controls[viewer.Controls.Count - 1].Text);
			Ui.Click(help, "menuItemDone_Click");
			Assert.True(help.IsDisposed);

			About about = new About();
			about.Show();
			// The About picture is 176 by 128 pixels.
			Assert.Equal(new System.Drawing.Size(176, 128), Ui.Get<PictureBox>(about, "pictureBoxAbout").Image.Size);
			Ui.Click(about, "menuItemDone_Click");
			Assert.True(about.IsDisposed);
		}

		[Fact]
		public void MyListIsOneWindowByNameStepsThroughTheListAndRemovesWords()
		{
			Global.MyList.Clear();
			// Ids 3 and 9 are abhor and candid in the word file.
			foreach (int id in new[] { 3, 9 })
				Global.MyList.Add(MelvoVio.EnglishEdge.OM.FlashCards.GetCardById(id));
			MyList first = new MyList();
			WindowManager.Windows.NewWindow(first);
			MyList list = new MyList();
			// A second window with the same name disposes the first.
			WindowManager.Windows.NewWindow(list);
			Assert.True(first.IsDisposed);
			WindowManager.Windows.ShowWindow("MyList", CurrentWindow.MyList);
			Assert.Equal(new[] { "abhor", "1/2" }, new[] { Ui.Text(list, "labelWord"), Ui.Text(list, "labelCount") });
			Assert.True(Ui.Key(list, Keys.Right));
			Assert.Equal(new[] { "candid", "2/2" }, new[] { Ui.Text(list, "labelWord"), Ui.Text(list, "labelCount") });
			// Right at the last word is not handled, so the form returns false.
			Assert.False(Ui.Key(list, Keys.Right));
			// Remove drops the word on show and shows the one that is left.
			Ui.Click(list, "MenuItemRemove_Click");
			Assert.Equal(new[] { "abhor", "1/1" }, new[] { Ui.Text(list, "labelWord"), Ui.Text(list, "labelCount") });
			Ui.Click(list, "MenuItemRemoveAll_Click");
			Assert.Empty(Global.MyList);
			WindowManager.Windows.CloseWindow("MyList");
			Assert.False(WindowManager.Windows.DoesWindowExist("MyList"));
			Assert.True(list.IsDisposed);
			// Closing a name that no longer exists must not throw.
			WindowManager.Windows.CloseWindow("MyList");
		}
	}
}
