/*
 * Tests test sessions and the Test, SummaryReport and DetailReport forms against the program's
 * synonym and antonym files. Taken builds a session with a known mix of right, wrong and
 * unanswered questions. The tests check that the session's totals, the summary page and the detail
 * report agree on that mix. Other cases run the countdown to its end through the message loop,
 * draw the whole antonym pool, and start or cancel a test while the word files are locked or just
 * released.
 */
using System.Collections;
using System.Windows.Forms;
using MelvoVio.EnglishEdge.OM;
using MelvoVio.EnglishEdge.UI;
using Xunit;
using TestForm = MelvoVio.EnglishEdge.UI.Test;
using TestSession = MelvoVio.EnglishEdge.OM.Test;

namespace MelvoVio.Tests
{
	public class TestSessionTests
	{
		// Reaches question 5 of a limit of 10, answering the first right and the second wrong.
		private static TestSession Taken(TestType type)
		{
			TestSession test = new TestSession(type);
			test.QuestionLimit = 10;
			Question first = test.GetNextQuestion();
			first.Response = first.Answer;
			Question second = test.GetNextQuestion();
			// Always differs from Answer: 1 gives 2, 2 gives 3, 3 gives 4 and 4 gives 1.
			second.Response = second.Answer % 4 + 1;
			for (int i = 3; i <= 5; i++)
				test.GetNextQuestion();
			return test;
		}

		[Theory]
		[InlineData(TestType.Synonym, "SynonymsRoot.txt")]
		[InlineData(TestType.Antonym, "AntonymsRoot.txt")]
		public void ATestIsScoredAsTheSummaryScoresItAndEndsAtTheQuestionReached(TestType type, string words)
		{
			string list = System.IO.File.ReadAllText(System.IO.Path.Combine(Global.ApplicationPath, words));
			TestSession test = Taken(type);
			// Three more unanswered questions make 8 in the list, beyond the 5 reached.
			test.AddMoreQuestions(3);
			Assert.Equal(8, test.TotalQuestions);
			foreach (Question question in test.QuestionList)
			{
				Assert.Equal(4, question.Options.Count);
				Assert.InRange(question.Answer, 1, 4);
				// The question's word must start a line of the root file and be followed by a
				// comma. The added newline lets the first line match too.
				Assert.Contains("\n" + question.Text + ",", "\n" + list);
			}
			// 75 seconds show on the summary as 01:15.
			test.TimeTaken = 75;
			SummaryReport summary = new SummaryReport(test);
			summary.Show();
			Assert.Equal(new[] { 1, 2, 1 }, new[] { test.TotalCorrect, test.TotalResponse, test.TotalIncorrect });
			string page = HTMLFormatter.FormatSummary(test);
			// Attempted 2 are the answered questions, skipped 3 are questions reached without a
			// response, and missed 5 are the rest of the limit of 10.
			foreach (string total in new[] { "Total Questions:", "10", "Time Taken:", "01:15", "Attempted:", "2", "Skipped:", "3", "Missed:", "5" })
				Assert.Contains("<b>" + total + "</b>", page);
			summary.Close();
			// Closing the summary cuts the list back to the 5 questions reached, and a second
			// EndTest then returns false.
			Assert.Equal(5, test.TotalQuestions);
			Assert.False(test.EndTest());
		}

		[Fact]
		public void TheClockEndsATimedTestWhenTimeRunsOut()
		{
			TestForm form = new TestForm(TestType.Antonym);
			WindowManager.Windows.NewWindow(form);
			WindowManager.Windows.ShowWindow("Test", CurrentWindow.Test);
			// Timer choice 1 gives a 5-minute test once the test starts.
			Ui.Get<ComboBox>(form, "comboBoxTimerSettings").SelectedIndex = 1;
			Ui.Click(form, "MenuItemLeft_Click");
			object state = Ui.Get<object>(form, "stateBag");
			Assert.Equal(5, state.GetType().GetProperty("TestDuration").GetValue(state));
			// Two seconds before the end of the five minutes.
			state.GetType().GetField("timeLeft", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(state, 2);
			// Pumps messages for up to 10 seconds, 100 rounds of 100 ms, so the timer keeps
			// ticking until the form closes.
			for (int i = 0; i < 100 && !form.IsDisposed; i++)
			{
				ApplicationEx.DoEvents();
				System.Threading.Thread.Sleep(100);
			}
			Assert.True(form.IsDisposed);
			Assert.Equal("Test Over!", Ui.Text(form, "labelTestFinished"));
			SummaryReport summary = (SummaryReport)WindowManager.Windows.GetWindow("SummaryReport");
			// The full duration is recorded, 5 minutes as 300 seconds, not the 2 seconds that were
			// left.
			Assert.Equal(300, Ui.Get<TestSession>(summary, "test").TimeTaken);
			WindowManager.Windows.CloseWindow("SummaryReport");
		}

		[Fact]
		public void TheDetailReportMarksEachQuestionAndColoursTheRightOptionAndAWrongPick()
		{
			TestSession test = Taken(TestType.Synonym);
			test.AddMoreQuestions(3);
			DetailReport report = new DetailReport(test);
			report.Show();
			// In order: right, wrong, three reached without a response, then the first added
			// question, which lies past the point reached.
			string[] results = { "Correct!", "Incorrect!", "Skipped!", "Skipped!", "Skipped!", "Missed!" };
			for (int i = 0; i < results.Length; i++)
			{
				Assert.Equal("Q: " + (i + 1) + "/10", Ui.Text(report, "labelQuestion"));
				Assert.Equal(results[i], Ui.Text(report, "labelResult"));
				string page = ((OpenNETCF.Windows.Forms.HTMLViewer)Ui.Get<Control>(report, "htmlViewer")).Source;
				Question question = test[i];
				// The right option is always green. A red option appears only on the wrong pick,
				// question 2.
				Assert.Contains("color=#008000><b>" + question.Options[question.Answer - 1], page);
				// A Response below 1 is moved to the first option so the index stays in range.
				Assert.Equal(i == 1, page.Contains("color=#FF0000><b>" + question.Options[question.Response - 1 < 0 ? 0 : question.Response - 1]));
				Ui.Click(report, "MenuItemLeft_Click");
			}
			// Previous, after six steps, returns to the sixth question, the first one missed.
			Ui.Click(report, "MenuItemPrevious_Click");
			Assert.Equal("Missed!", Ui.Text(report, "labelResult"));
			report.Close();
			test.EndTest();
		}

		[Fact]
		public void QuestionsAreDrawnFromTheWholePoolWithoutRepeats()
		{
			TestSession test = new TestSession(TestType.Antonym);
			// All 66 antonym cards are drawn, each id exactly once.
			Assert.Equal(66, test.AddMoreQuestions(66));
			ArrayList ids = new ArrayList();
			foreach (Question question in test.QuestionList)
				ids.Add(question.CardId);
			ids.Sort();
			for (int id = 1; id <= 66; id++)
				Assert.Equal(id, ids[id - 1]);
			// GetNextQuestion starts at the first question, which has no previous one. Ending then
			// keeps only the one question reached.
			Assert.Equal(test[0], test.GetNextQuestion());
			Assert.Null(test.GetPreviousQuestion());
			Assert.True(test.EndTest());
			Assert.Equal(1, test.TotalQuestions);
		}

		[Fact]
		public void StartWithWordFilesThatCannotBeReadLeavesSubmitToTheUser()
		{
			string index = System.IO.Path.Combine(Global.ApplicationPath, "SynonymsIndexer.txt");
			// Opening the index file with no sharing keeps it unreadable while the form starts.
			using (new System.IO.FileStream(index, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
			{
				TestForm form = new TestForm(TestType.Synonym);
				WindowManager.Windows.NewWindow(form);
				Ui.Click(form, "MenuItemLeft_Click");
				// Starting still switches the left menu to an enabled Submit.
				Assert.Equal("Submit", Ui.Get<MenuItem>(form, "menuItemLeft").Text);
				Assert.True(Ui.Get<MenuItem>(form, "menuItemLeft").Enabled);
				Ui.Click(form, "MenuItemEndTest_Click");
				Assert.True(form.IsDisposed);
			}
		}

		[Fact]
		public void AfterACancelledTestTheTestFormTakesAnAnswerFromADigitOrAClickOnItsNumber()
		{
			TestForm cancelled = new TestForm(TestType.Synonym);
			WindowManager.Windows.NewWindow(cancelled);
			// A second passes, then the test ends with no question answered, and no summary opens.
			System.Threading.Thread.Sleep(1000);
			Ui.Click(cancelled, "MenuItemEndTest_Click");
			Assert.False(WindowManager.Windows.DoesWindowExist("SummaryReport"));
			// Its word files are free again for the next test.
			System.IO.File.OpenRead(System.IO.Path.Combine(Global.ApplicationPath, "SynonymsRoot.txt")).Close();
			TestForm form = new TestForm(TestType.Synonym);
			WindowManager.Windows.NewWindow(form);
			WindowManager.Windows.ShowWindow("Test", CurrentWindow.Test);
			Ui.Click(form, "MenuItemLeft_Click");
			Assert.Equal("Submit", Ui.Get<MenuItem>(form, "menuItemLeft").Text);
			Assert.Equal("Q: 1/10", Ui.Text(form, "labelQuestionNumber"));
			// Digit 3 picks option 3. Digit 5 is past the four options and changes nothing.
			Assert.True(Ui.Key(form, Keys.D3));
			Assert.Equal("3", Ui.Text(form, "labelAnswerValue"));
			Ui.Key(form, Keys.D5);
			Assert.Equal("3", Ui.Text(form, "labelAnswerValue"));
			Control viewer = Ui.Get<Control>(form, "htmlViewer");
			Assert.Equal("1. ", viewer.Controls[0].Text.Substring(0, 3));
			// Option 2 is the viewer's second child; its protected OnClick is called by
			// reflection, as a tap would call it.
			viewer.Controls[1].GetType().GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(viewer.Controls[1], new object[] { System.EventArgs.Empty });
			Assert.Equal("2", Ui.Text(form, "labelAnswerValue"));
			Ui.Click(form, "MenuItemLeft_Click");
			Assert.Equal("Q: 2/10", Ui.Text(form, "labelQuestionNumber"));
			// Submitting moves to question 2 with no answer chosen.
			Assert.Equal("None", Ui.Text(form, "labelAnswerValue"));
			Ui.Click(form, "MenuItemEndTest_Click");
			Assert.True(form.IsDisposed);
			// Ending after an answer opens the summary and makes it the current window.
			Assert.Equal(CurrentWindow.SummaryReport, WindowManager.Windows.CurrentWindow);
			WindowManager.Windows.CloseWindow("SummaryReport");
		}
	}
}
