/*
 * Runs a synonym or antonym quiz. The constructor opens a TestReader over three files chosen by
 * test type. Questions are drawn by random id, read as XML, and appended to a shared list, while
 * currentQuestion moves forward and back through that list. EndTest closes the reader and drops
 * questions beyond the current one. Counts, limits, duration and time taken are kept for callers.
 */
namespace MelvoVio.EnglishEdge.OM {
	using System;
	using System.Xml;
	using System.Collections;
	using MelvoVio.EnglishEdge.DatabaseProvider;

	public class Test {
		protected DatabaseProvider.TestReader testReader;
		protected int questionsPoolCount;

		protected QuestionList questionList;
		protected int currentQuestion;
		protected int totalResponse;
		protected int totalCorrect;
		protected int questionLimit;
		protected int duration;
		protected string testTitle;
		protected int timeTaken;
		
		protected Random random;

		public Test(TestType testType) {
			testReader = null;
			questionsPoolCount = -1;
			questionList = new QuestionList();
			currentQuestion = -1;
			totalResponse = 0;
			totalCorrect = 0;
			// The limit starts at Global.TestQuestionsIncrement, which is 10.
			questionLimit = Global.TestQuestionsIncrement;
			duration = 0;
			testTitle = null;
			timeTaken = -1;
			random = new Random();

			testTitle = testType.ToString();
			// Any value other than Antonym, including Synonym, opens the synonym files.
			switch(testType) {
				case(TestType.Synonym) : 
				default :
					testReader = new DatabaseProvider.TestReader(Global.ApplicationPath + "\\SynonymsIndexer.txt", Global.ApplicationPath + "\\SynonymsRoot.txt", Global.ApplicationPath + "\\Synonyms.txt");
					break;
				case(TestType.Antonym) : 
					testReader = new DatabaseProvider.TestReader(Global.ApplicationPath + "\\AntonymsIndexer.txt", Global.ApplicationPath + "\\AntonymsRoot.txt", Global.ApplicationPath + "\\Antonyms.txt");
					break;
			}
		}

		public Question this[int index] {
			get {
				lock(questionList) {
					return questionList[index];
				}
			}
		}

		[CLSCompliant(false)]
		public QuestionList QuestionList {
			get {
				lock(questionList) {
					return questionList;
				}
			}
			set {
				lock(questionList) {
					questionList = value;
				}
			}
		}

		[CLSCompliant(false)]
		public Question CurrentQuestion {
			get {
				if(this.TotalQuestions == 0) {
					return null;
				}

				lock(questionList) {
					// A precondition is that GetNextQuestion has run at least once. If questions
					// were added with AddOneQuestion while currentQuestion is still -1, this index
					// is out of range.
					return questionList[currentQuestion];
				}
			}
		}

		public int CurrentQuestionNumber {
			get {
				// This is 1-based, so it is 0 before the first question and 3 when the index is 2.
				return currentQuestion + 1;
			}
		}

		public int TotalQuestions {
			get {
				lock(questionList) {
					return questionList.Count;
				}
			}
		}

		[CLSCompliant(false)]
		public int TotalResponse {
			get {
				return totalResponse;
			}
			set {
				totalResponse = value;
			}
		}

		[CLSCompliant(false)]
		public int TotalCorrect {
			get {
				return totalCorrect;
			}
			set {
				totalCorrect = value;
			}
		}

		public int TotalIncorrect {
			get {
				// For example, 8 responses with 5 correct gives 3.
				return totalResponse - totalCorrect;
			}
		}

		[CLSCompliant(false)]
		public int QuestionLimit {
			get {
				return questionLimit;
			}
			set {
				questionLimit = value;
			}
		}

		[CLSCompliant(false)]
		public int Duration {
			get {
				return duration;
			}
			set {
				duration = value;
			}
		}

		[CLSCompliant(false)]
		public bool TimedTest {
			get {
				// Any nonzero duration, including a negative one, counts as timed.
				return !(duration == 0);
			}
		}

		[CLSCompliant(false)]
		public string TestTitle {
			get {
				return testTitle;
			}
		}

		[CLSCompliant(false)]
		public int TimeTaken {
			get {
				return timeTaken;
			}
			set {
				timeTaken = value;
			}
		}

		//Provides total card count of the question pool.
		private int QuestionPoolCount {
			get {
				// The -1 sentinel means the reader is asked for the pool size once, and the cached
				// value is used after that.
				if(questionsPoolCount == -1) {
					questionsPoolCount = testReader.GetCardCount();
				}
				return questionsPoolCount;
			}
		}

		//Deserializes the response xml.
		private Question Deserialize(string responseXml) {
			// Reads the root's text, id and ans attributes, and takes each child node's inner text
			// as an option in order. A missing id or ans gives an empty string, which
			// Convert.ToInt32 rejects, so the catch returns null.
			if(responseXml == null || responseXml.Equals(String.Empty)) {
				return null;
			}
			Question objQuestion = new Question();
			try {
				XmlDocument document = new XmlDocument();
				// With no resolver, LoadXml does not fetch external DTDs or entities.
				document.XmlResolver = null;
				document.LoadXml(responseXml);
				XmlElement element = document.DocumentElement;
			
				objQuestion.Text = element.GetAttribute("text");
				objQuestion.CardId = Convert.ToInt32(element.GetAttribute("id"));
				objQuestion.Answer = Convert.ToInt32(element.GetAttribute("ans"));

				objQuestion.Options = new ArrayList();
				foreach(XmlNode node in element.ChildNodes) {
					objQuestion.Options.Add(node.InnerText);
				}

				return objQuestion;
			}
			catch {
				return null;
			}
		}

		private void ShuffleOptions(Question question) {
		}

		//Gets a new question.
		private Question GetNewQuestion() {
			// Next(1, n + 1) yields 1 to n, so a pool of 200 gives ids 1 to 200. Ids already in
			// the list are redrawn while the list is smaller than the pool.
			int cardId = random.Next(1, this.QuestionPoolCount + 1);
			lock(questionList) {
				while(questionList.Contains(cardId) && questionList.Count < this.QuestionPoolCount) {
					cardId = random.Next(1, this.QuestionPoolCount + 1);
				}
			}
			// An empty or unparsable reply yields null, and callers then add nothing.
			string responseXml = testReader.GetCardById(cardId);
			Question question = Deserialize(responseXml);
			if(question != null) {
				ShuffleOptions(question);
				return question;
			}
			return null;
		}

		/// <summary>
		/// At the end of the list a new question is fetched and appended, otherwise the position
		/// steps through questions already held. For example, with 3 questions at index 1 it moves
		/// to index 2, and at index 2 it fetches a fourth. The position advances only when a
		/// question was obtained, and any exception returns null.
		/// </summary>
		public Question GetNextQuestion() {
			try {
				if(this.CurrentQuestionNumber >= this.TotalQuestions) {
					Question question = GetNewQuestion();
					if(question != null) {
						currentQuestion++;
						lock(questionList) {
							questionList.Add(question);
						}
					}
					return question;
				}
				else {
					currentQuestion++;
					return this.CurrentQuestion;
				}
			}
			catch {
				return null;
			}
		}

		public Question GetPreviousQuestion() {
			try {
				// At index 0, or before the first question, this returns null and the position
				// stays put.
				if(currentQuestion > 0) {
					currentQuestion--;
					return this.CurrentQuestion;
				}
				else {
					return null;
				}
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// Appends without moving the position, and returns false when no question was obtained or
		/// an exception occurred.
		/// </summary>
		public bool AddOneQuestion() {
			try {
				Question question = GetNewQuestion();
				if(question != null) {
					lock(questionList) {
						questionList.Add(question);
					}
					return true;
				}
			}
			catch (Exception e) {
				e.Message.ToString();
			}
			return false;
		}

		/// <summary>
		/// Returns how many of the count attempts succeeded, which may be fewer than count. An
		/// exception stops the loop, but questions already added stay, and a count of 0 or less
		/// returns 0.
		/// </summary>
		public int AddMoreQuestions (int count) {
			int questionCount = 0;
			try {
				for(; count > 0; count--) {
					Question question = GetNewQuestion();
					if(question != null) {
						lock(questionList) {
							questionList.Add(question);
						}
						questionCount++;
					}
				}
			}
			catch {
			}
			return questionCount;
		}

		/// <summary>
		/// Closes the reader, then keeps only the questions up to the current one. For example, 10
		/// questions at number 4 leaves 4, and number 0 leaves none. If Close throws, the result is
		/// false and nothing is trimmed. Afterwards random and testReader are null, so fetching a
		/// new question ends in the catch blocks, which return null or false.
		/// </summary>
		public bool EndTest() {
			try {
				random = null;
				testReader.Close();
				testReader = null;
				while(this.TotalQuestions > this.CurrentQuestionNumber) {
					questionList.Remove(questionList[this.TotalQuestions-1]);
				}
				return true;
			}
			catch {
				return false;
			}
		}
	}
}
