/*
 * Turns a word and its descriptions into a card element carrying the current cardId, with one desc
 * element for each description.
 */
namespace MelvoVio.EnglishEdge.DatabaseProvider
{
    public class FlashCardReader : DataProvider
    {
        public FlashCardReader(string primaryFileName, string secondaryFileName, string dataFileName) : base(primaryFileName, secondaryFileName, dataFileName)
        {
        }

        /// <summary>
        /// An empty descriptions array gives a card element with no desc children.
        /// </summary>
        protected override string Serialize(string word, string[] descriptions)
        {
            string return_value = "<card text=\"" + word + "\" id=\"" + cardId + "\">";

            foreach (string description in descriptions)
                return_value += "<desc>" + description + "</desc>";

            return_value += "</card>";

            return return_value;
        }
    }
}
