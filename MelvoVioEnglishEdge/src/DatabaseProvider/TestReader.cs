/*
 * Turns a word and its descriptions into a test element: the last description is the answer number
 * and the rest are options.
 */
using System;

namespace MelvoVio.EnglishEdge.DatabaseProvider
{
    public class TestReader : DataProvider
    {
        public TestReader(string primaryFileName, string secondaryFileName, string dataFileName) : base(primaryFileName, secondaryFileName, dataFileName)
        {
        }

        protected override string Serialize(string word, string[] descriptions)
        {
            // With descriptions [x, y, 2], ans is 2 and x and y become options; a last description
            // that is not a number makes Convert.ToInt32 throw.
            int answer = Convert.ToInt32(descriptions[descriptions.Length-1]);
            string return_value = "<test text=\"" + word + "\" id=\"" + cardId + "\" ans=\"" + answer.ToString() + "\">";
            for (int i = 0; i < descriptions.Length - 1; i++)
            {
                return_value += "<opt>" + descriptions[i] + "</opt>";
            }

            return_value += "</test>";

            return return_value;
        }
    }
}
