/*
 * The contract for a card with an id, text and an option list.
 */
namespace MelvoVio.EnglishEdge.OM {
	using System.Collections;

	public interface ICard {
		int CardId {
			get;
			set;
		}
		string Text {
			get;
			set;
		}
		ArrayList Options {
			get;
			set;
		}
	}
}
