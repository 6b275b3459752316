namespace MelvoVio.EnglishEdge.OM {
	using System;
	using System.Xml;
	using System.Collections;
	using MelvoVio.EnglishEdge.DatabaseProvider;

	/// <summary>
	/// A flash card session. In serial mode the shared reader tracks position. In random mode cards
	/// are cached here and currentCard is the 1-based number of the card shown.
	/// </summary>
	public class FlashCards : ObjectList {
		/// <summary>
		/// Zero means not loaded yet, so an empty pool is queried again on every access.
		/// </summary>
		private static int cardCount =0;
		private static Random random = new Random();
		/// <summary>
		/// Shared by every instance and opened on first access; EndSession closes it for all of
		/// them.
		/// </summary>
		private static FlashCardReader flashCardReader = null;

		private int currentCard = 0;
		private bool isRandom = false;
		private char startAlphabet;

		public FlashCards() {
		}

		public FlashCards(ArrayList cards) : base (cards) {
		}

		public static int CardCount {
			get {
				if(cardCount == 0) {
					cardCount = FlashCards.GetCardCount();
				}
				return cardCount;
			}
		}

		public int CurrentCard {
			get {
				return this.currentCard;
			}
			set {
				this.currentCard = value;
			}
		}

		public static Random Random {
			get {
				return random;
			}
		}

		public static FlashCardReader FlashCardReader {
			get {
				if(flashCardReader == null)
				{
					flashCardReader = new FlashCardReader(Global.ApplicationPath + "\\FlashcardIndexer.txt", Global.ApplicationPath + "\\FlashcardRoot.txt", Global.ApplicationPath + "\\Flashcard.txt");
				}

				return flashCardReader;
			}
		}

		public Card this[int index] {
			get {
				return (Card)objects[index];
			}
			set {
				objects[index] = value;
			}
		}

		public bool IsRandom {
			get {
				return isRandom;
			}
			set {
				isRandom = value;
			}
		}

		public char StartAlphabet {
			get {
				return startAlphabet;
			}
			set {
				this.startAlphabet = value;
			}
		}

		public void Add(Card card) {
			this.objects.Add(card);
		}

		public void Remove(Card card) {
			this.objects.Remove(card);
		}

		public void Insert(int index, Card card) {
			this.objects.Insert(index, card);
		}

		public bool Contains(Card card) {
			return this.objects.Contains(card);
		}

		public bool Contains(int cardId) {
			foreach(Card card in this) {
				if(card != null && card.CardId == cardId) {
					return true;
				}
			}
			return false;
		}

		public static Card GetCardById(int id) {
			string responseXml = FlashCards.FlashCardReader.GetCardById(id);
			return Deserialize(responseXml);
		}

		public static int GetCardCount() {
			return FlashCards.FlashCardReader.GetCardCount();
		}

		public Card GetCardByChar(char startAlphabet) {
			string responseXml = FlashCards.FlashCardReader.GetCardByChar(startAlphabet);
			return Deserialize(responseXml);
		}

		public void BufferCards() {
			string responseXml;
			// Next(1, CardCount + 1) yields 1 to CardCount; for 100 cards that is 1 to 100.
			int id = random.Next(1, FlashCards.CardCount + 1);
			responseXml = FlashCards.FlashCardReader.GetCardById(id);
			this.Add(Deserialize(responseXml));
		}

		public Card GetNextCard() {
			string responseXml;
			Card card = null;

			if(isRandom == true) {
				// At the end of the cache a fresh card is drawn, redrawing while the id is already
				// cached, until the cache holds as many cards as there are; ids repeat after that,
				// as BufferCards' do. Otherwise the position moves forward through cards seen before.
				if(currentCard == this.Count) {
					int id = random.Next(1, FlashCards.CardCount + 1);
					while(Contains(id) && this.Count < FlashCards.CardCount) {
						id = random.Next(1, FlashCards.CardCount + 1);
					}
					responseXml = FlashCards.FlashCardReader.GetCardById(id);
					this.Add(Deserialize(responseXml));
					currentCard++;
				}
				else {
					currentCard++;
				}
				// currentCard is 1-based, so the list index is one lower.
				return this[currentCard-1];
			}

			responseXml = FlashCards.FlashCardReader.GetNextCard();
			card = Deserialize(responseXml);
			return card;
		}

		public Card GetPreviousCard() {
			string responseXml;
			Card card = null;

			if(isRandom == true) {
				// On the first card, or before any, this returns null and the position stays put.
				if(currentCard <= 1) {
					return card;
				}
				else {
					currentCard--;
					return this[currentCard-1];
				}
			}

			responseXml = FlashCards.FlashCardReader.GetPreviousCard();
			card = Deserialize(responseXml);
			return card;
		}

		/// <summary>
		/// Because the reader is static, this ends reading for every FlashCards instance; the next
		/// access reopens the files. With no reader open there is nothing to close.
		/// </summary>
		public void EndSession() {
			if(flashCardReader != null)
				flashCardReader.Close();
			flashCardReader = null;
			Clear();
		}

		//Deserializes the response xml.
		private static Card Deserialize(string responseXml) {
			if(responseXml == null || responseXml.Equals(String.Empty)) {
				return null;
			}
			Card card = new Card();
			try {
				XmlDocument document = new XmlDocument();
				document.XmlResolver = null;
				document.LoadXml(responseXml);
				XmlElement element = document.DocumentElement;
			
				card.Text = element.GetAttribute("text");
				// A missing or non-numeric id throws here, which the catch turns into null.
				card.CardId = Convert.ToInt32(element.GetAttribute("id"));

				card.Options = new ArrayList();
				foreach(XmlNode node in element.ChildNodes) {
					card.Options.Add(node.InnerText);
				}

				return card;
			}
			catch(Exception e) {
				e.Message.ToString();
				return null;
			}
		}
	}
}
