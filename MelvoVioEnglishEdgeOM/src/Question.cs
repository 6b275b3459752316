/*
 * A multiple-choice question. Test fills its id, text, answer and options from XML, and Result
 * reports whether the recorded response equals the answer.
 */
namespace MelvoVio.EnglishEdge.OM {
	using System.Collections;

	public class Question : IMultiChoiceQuestion {
		private int cardId = -1;
		private string text = null;
		private ArrayList options = null;
		private int answer = -1;
		private int response = -1;

		public int CardId {
			get {
				return cardId;
			}
			set {
				cardId = value;
			}
		}

		public string Text {
			get {
				return text;
			}
			set {
				text = value;
			}
		}

		public ArrayList Options {
			get {
				return options;
			}
			set {
				options = value;
			}
		}

		public int Answer {
			get {
				return answer;
			}
			set {
				answer = value;
			}
		}

		public int Response {
			get {
				return response;
			}
			set {
				response = value;
			}
		}

		/// <summary>
		/// Answer and Response both start at -1, so Result reads true until one of them changes.
		/// </summary>
		public bool Result {
			get {
				return (response == answer);
			}
		}
	}
}
