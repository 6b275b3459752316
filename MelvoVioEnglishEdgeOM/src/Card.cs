/*
 * Holds one flash card, with its numeric id, its text and its list of options. FlashCards fills
 * these from the root attributes and child nodes of an XML reply.
 */
namespace MelvoVio.EnglishEdge.OM {
	using System.Collections;

	public class Card : ICard {
		private int cardId;
		private string text;
		private ArrayList options;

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

		public Card() {
		}
	}
}
