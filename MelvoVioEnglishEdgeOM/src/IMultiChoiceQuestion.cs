/*
 * Extends a card with an answer, a response and a read-only result.
 */
namespace MelvoVio.EnglishEdge.OM {

	public interface IMultiChoiceQuestion : ICard {
		int Answer {
			get;
			set;
		}
		int Response {
			get;
			set;
		}
		bool Result {
			get;
		}
	}
}
