/*
 * Tests the flash-card session and its form against the program's own word file, which holds 57
 * cards. The form is driven through Ui, and Start resets the loader's state and reloads
 * preferences so a test can act as a new launch. The checks follow a card from a letter lookup
 * through Left and Right, into Global.LastViewedCard when Home is chosen, and back when a new
 * session opens without a start letter. MyList membership toggles and survives a save and reload
 * of Preferences.xml.
 */
using System.Collections;
using System.IO;
using System.Windows.Forms;
using MelvoVio.EnglishEdge.OM;
using MelvoVio.EnglishEdge.UI;
using Xunit;
using FlashCardsForm = MelvoVio.EnglishEdge.UI.FlashCards;
using FlashCardsSession = MelvoVio.EnglishEdge.OM.FlashCards;

namespace MelvoVio.Tests
{
	public class FlashCardsTests
	{
		// A new start of the program: the loader's flags are as the process began.
		class Start : Initializer
		{
			/// <summary>
			/// Derives from Initializer to reach its static flags and LoadPreferencesFromFile; the
			/// flags are held as strings.
			/// </summary>
			public static void Load()
			{
				threadAbortRequest = "false";
				threadFinished = "false";
				// Emptied before loading, so afterwards the list holds only what the preferences
				// file brings in.
				Global.MyList.Clear();
				LoadPreferencesFromFile();
			}
		}

		/// <summary>
		/// Opens the form at the first card of a letter; the session's StartAlphabet picks the
		/// block.
		/// </summary>
		private static FlashCardsForm Serial(char letter)
		{
			FlashCardsForm form = new FlashCardsForm();
			WindowManager.Windows.CurrentWindow = CurrentWindow.FlashCards;
			FlashCardsSession session = new FlashCardsSession();
			session.StartAlphabet = letter;
			form.BuildPage(session);
			return form;
		}

		[Fact]
		public void SerialCardsStartAtTheLetterStepAcrossBlocksAndResumeAtTheLastCardViewed()
		{
			// A blank last card, so the session starts at the letter instead of resuming.
			Global.LastViewedCard = new Card();
			FlashCardsForm form = Serial('Z');
			Assert.Equal("zealous", Ui.Text(form, "labelWord"));
			// The counter shows the card's id over the card count: zealous is 56 of 57.
			Assert.Equal("56/57", Ui.Text(form, "labelCount"));
			// Ui.Key returns true when the form handles the key. Left from the first z card
			// reaches the last y card.
			Assert.True(Ui.Key(form, Keys.Left));
			Assert.Equal("yield", Ui.Text(form, "labelWord"));
			Assert.True(Ui.Key(form, Keys.Right));
			Assert.True(Ui.Key(form, Keys.Right));
			Assert.Equal("zenith", Ui.Text(form, "labelWord"));
			Ui.Click(form, "MenuItemHome_Click");
			// Home stores the card on show, zenith, with id 57.
			Assert.Equal(57, Global.LastViewedCard.CardId);

			// A session with no start letter resumes at the stored card.
			form.BuildPage(new FlashCardsSession());
			WindowManager.Windows.CurrentWindow = CurrentWindow.FlashCards;
			Assert.Equal("zenith", Ui.Text(form, "labelWord"));
			Assert.True(Ui.Key(form, Keys.Left));
			Assert.Equal("zealous", Ui.Text(form, "labelWord"));
			Assert.True(Ui.Key(form, Keys.Left));
			Assert.Equal("yield", Ui.Text(form, "labelWord"));
			Assert.Equal("55/57", Ui.Text(form, "labelCount"));
			Ui.Click(form, "MenuItemHome_Click");
			// A close message after Home ends the ended session again and keeps the card stored.
			Microsoft.WindowsCE.Forms.Message close = Microsoft.WindowsCE.Forms.Message.Create(System.IntPtr.Zero, 0x10, System.IntPtr.Zero, System.IntPtr.Zero);
			form.PreFilterMessage(ref close);
			// 55 is yield, the card on show when Home ran.
			Assert.Equal(55, Global.LastViewedCard.CardId);
			form.Dispose();
		}

		[Fact]
		public void FirstCardOfALetterAndOfTheNextBlock()
		{
			FlashCardsSession session = new FlashCardsSession();
			Card card = session.GetCardByChar('a');
			// abandon is id 1, and its two meanings come back as Options.
			Assert.Equal(new object[] { "abandon", 1, "to leave behind for good", "to give up completely" }, new object[] { card.Text, card.CardId, card.Options[0], card.Options[1] });
			session.GetCardByChar('b');
			// After the b lookup, previous gives the last a word, and next returns to banal.
			Assert.Equal("acumen", session.GetPreviousCard().Text);
			Assert.Equal("banal", session.GetNextCard().Text);
			// GetCardById is static and does not depend on the session's position.
			Assert.Equal("zenith", FlashCardsSession.GetCardById(57).Text);
			session.EndSession();
			// A session that never read a card can still be ended.
			new FlashCardsSession().EndSession();
		}

		[Fact]
		public void RandomCardsComeFromTheFileAndPreviousWalksBackThroughThoseSeen()
		{
			FlashCardsSession session = new FlashCardsSession();
			// In random mode each draw is checked against the file by id and against the earlier
			// draws, and CurrentCard counts draws from 1.
			session.IsRandom = true;
			ArrayList seen = new ArrayList();
			for (int i = 1; i <= 3; i++)
			{
				Card card = session.GetNextCard();
				Assert.InRange(card.CardId, 1, FlashCardsSession.CardCount);
				Assert.Equal(FlashCardsSession.GetCardById(card.CardId).Text, card.Text);
				Assert.DoesNotContain(card.CardId, seen.ToArray());
				seen.Add(card.CardId);
				Assert.Equal(i, session.CurrentCard);
			}
			// Previous steps back through the draws and gives null before the first one. Next then
			// replays the history rather than drawing anew.
			Assert.Equal(seen[1], session.GetPreviousCard().CardId);
			Assert.Equal(seen[0], session.GetPreviousCard().CardId);
			Assert.Null(session.GetPreviousCard());
			Assert.Equal(seen[1], session.GetNextCard().CardId);

			// Once every card has been drawn, ids repeat; a card that could not be read is passed over.
			while (session.CurrentCard <= FlashCardsSession.CardCount)
				Assert.NotNull(session.GetNextCard());
			// Add puts a null into the history: GetNextCard returns it as null once, then draws a
			// real card.
			session.Add(null);
			Assert.Null(session.GetNextCard());
			Assert.NotNull(session.GetNextCard());
			session.EndSession();
		}

		[Fact]
		public void MyListTakesTheCardOnTheZeroKeyAndIsSavedOnExitAndRestoredAtStart()
		{
			// The real preferences file is kept in memory and written back in finally, because
			// this test saves over it.
			string preferences = Path.Combine(Global.ApplicationPath, "Preferences.xml");
			string saved = File.ReadAllText(preferences);
			try
			{
				Start.Load();
				Global.LastViewedCard = new Card();
				FlashCardsForm form = Serial('q');
				// Right moves to quell. The 0 key toggles MyList membership, so three presses add,
				// remove and add again.
				Ui.Key(form, Keys.Right);
				Ui.Key(form, Keys.D0);
				Ui.Key(form, Keys.D0);
				Assert.Empty(Global.MyList);
				Ui.Key(form, Keys.D0);
				Assert.Equal("Remove from MyList", Ui.Get<MenuItem>(form, "menuItemMyList").Text);
				Ui.Key(form, Keys.Right);
				Ui.Key(form, Keys.D0);
				Assert.Equal(new[] { "quell", "resilient" }, new[] { Global.MyList[0].Text, Global.MyList[1].Text });
				Ui.Click(form, "MenuItemHome_Click");
				form.Dispose();
				// Saving after Home writes both the last card and MyList.
				Initializer.SavePreferencesToFile();

				// Blanked, so the check after Start.Load shows the card came from the file.
				Global.LastViewedCard = new Card();
				Start.Load();
				Assert.Equal("resilient", Global.LastViewedCard.Text);
				Assert.Equal(2, Global.MyList.Count);
				// The reload keeps quell's id, text and both meanings; resilient has a single
				// meaning.
				Assert.Equal(new object[] { 39, "quell", "to put an end to", "to calm" }, new object[] { Global.MyList[0].CardId, Global.MyList[0].Text, Global.MyList[0].Options[0], Global.MyList[0].Options[1] });
				Assert.Equal(new[] { "able to recover quickly" }, Global.MyList[1].Options.ToArray());
			}
			finally
			{
				File.WriteAllText(preferences, saved);
				Global.MyList.Clear();
				Global.LastViewedCard = new Card();
			}
		}
	}
}
