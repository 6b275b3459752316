/*
 * Holds static state shared across the application. This includes the directory of the executing
 * assembly, which FlashCards and Test use to build their data file paths, and the menu option
 * list. It also holds the last viewed card, a shared FlashCards list, and the fixed limits for
 * test timers and question counts. OptionList stays null until InitializeList runs.
 */
namespace MelvoVio.EnglishEdge.OM {
	using System;
	using System.Collections;
	using System.IO;
	using System.Reflection;

	public class Global {
		/// <summary>
		/// Computed once when the type initializes, as the folder part of the assembly's file
		/// location.
		/// </summary>
		private static string applicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		private static ArrayList optionList = null;
		private static Card lastViewedCard = new Card();

		private static int maxTestTimerLimit = 15;
		private static int testTimerIncrement = 5;

		private static int maxTestQuestionLimit = 50;
		private static int testQuestionsIncrement = 10;

		/// <summary>
		/// A single shared list created at type initialization, which the MyList setter can
		/// replace.
		/// </summary>
		private static FlashCards myList = new FlashCards();

		public Global() {
		}

		[CLSCompliant(false)]
		public static Card LastViewedCard {
			get {
				return lastViewedCard;
			}
			set {
				lastViewedCard = value;
			}
		}

		[CLSCompliant(false)]
		public static FlashCards MyList {
			get {
				return myList;
			}
			set {
				myList = value;
			}
		}

		[CLSCompliant(false)]
		public static string ApplicationPath {
			get {
				return applicationPath;
			}
		}

		[CLSCompliant(false)]
		public static ArrayList OptionList {
			get {
				return optionList;
			}
		}

		/// <summary>
		/// This is the limit plus one step, so 15 + 5 = 20.
		/// </summary>
		public static int MaxTestTimer {
			get {
				return (maxTestTimerLimit + testTimerIncrement);
			}
		}

		[CLSCompliant(false)]
		public static int TestTimerIncrement {
			get {
				return testTimerIncrement;
			}
		}

		/// <summary>
		/// This is the limit plus one step, so 50 + 10 = 60.
		/// </summary>
		public static int MaxTestQuestions {
			get {
				return (maxTestQuestionLimit + testQuestionsIncrement);
			}
		}

		[CLSCompliant(false)]
		public static int TestQuestionsIncrement {
			get {
				return testQuestionsIncrement;
			}
		}
		
		/// <summary>
		/// Each call builds a new list of five entries in fixed order, replacing any earlier list.
		/// </summary>
		public static void InitializeList() {
			optionList = new ArrayList();
			optionList.Add("FlashCards (Serial)");
			optionList.Add("FlashCards (Random)");
			optionList.Add("Synonym Test");
			optionList.Add("Antonym Test");
			optionList.Add("My List");
		}
	}
}
