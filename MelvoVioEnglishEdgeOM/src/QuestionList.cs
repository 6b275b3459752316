/*
 * A list of Question objects used by Test, with a typed indexer and typed Add and Remove methods.
 */
namespace MelvoVio.EnglishEdge.OM {
	public class QuestionList : ObjectList {

		public Question this[int index] {
			get {
				// A non-Question stored through the inherited untyped Insert makes this cast
				// throw.
				return (Question)objects[index];
			}
			set {
				objects[index] = value;
			}
		}

		public QuestionList() {
		}

		public QuestionList(System.Collections.ArrayList questions) : base(questions) {
		}

		public void Add(Question question) {
			this.objects.Add(question);
		}

		public void Remove(Question question) {
			this.objects.Remove(question);
		}

		/// <summary>
		/// Matches by CardId, which Test uses to avoid drawing a question id twice.
		/// </summary>
		public bool Contains(int questionId) {
			foreach(Question question in this) {
				if(question.CardId == questionId) {
					return true;
				}
			}
			return false;
		}
	}
}
