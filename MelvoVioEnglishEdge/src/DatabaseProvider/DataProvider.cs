/*
 * Reads vocabulary cards from three comma-separated files: a primary index whose lines hold a set
 * of characters, an offset into the secondary file and the number of cards in that block; a
 * secondary file of "word,dataOffset" lines, one per card; and a data file holding each card's
 * descriptions. A card is found by the first block whose characters contain a given character, by
 * its 1-based id, or by stepping to the next or previous card. Each read leaves the secondary
 * reader just after the line of the card it returned, and together with cardId that position is
 * the state the stepping methods build on. Subclasses turn the word and its descriptions into the
 * returned string through Serialize.
 */
using System;


namespace MelvoVio.EnglishEdge.DatabaseProvider
{
    public class DataProvider
    {
        /// <summary>
        /// Each EOF property reads through its reader, so the matching file must be open before it
        /// is used.
        /// </summary>
        protected bool PrimaryEOF
        {
            get
            {
                return primaryFile.EOF;
            }
        }

        protected bool SecondaryEOF
        {
            get
            {
                return secondaryFile.EOF;
            }
        }

        protected bool DataEOF
        {
            get
            {
                return dataFile.EOF;
            }
        }

        protected bool IsPrimaryOpen
        {
            get
            {
                return ! (primaryFile == null);
            }
        }

        protected bool IsSecondaryOpen
        {
            get
            {
                return !(secondaryFile == null);
            }
        }

        protected bool IsDataOpen
        {
            get
            {
                return !(dataFile == null);
            }
        }

        /// <summary>
        /// A null reader means that file is closed, which is what the Is*Open properties test.
        /// </summary>
        protected FileReader primaryFile = null;
        protected FileReader secondaryFile = null;
        protected FileReader dataFile = null;
        protected string primaryFileName = null;
        protected string secondaryFileName = null;
        protected string dataFileName = null;

        /// <summary>
        /// The 1-based id of the card last returned, or 0 before any card is read; Serialize
        /// overrides write it into their output.
        /// </summary>
        protected int cardId = 0;
        /// <summary>
        /// The byte length of the last secondary line read, plus 2 for its CR LF ending.
        /// </summary>
        protected long lastReadCharCount = 0;

        /// <summary>
        /// Only the names are stored here; each file is opened on first use.
        /// </summary>
        public DataProvider(string primaryFileName, string secondaryFileName, string dataFileName)
        {
            this.primaryFileName = primaryFileName;
            this.secondaryFileName = secondaryFileName;
            this.dataFileName = dataFileName;
        }

        /// <summary>
        /// Releases any reader still open when the provider is collected.
        /// </summary>
        ~DataProvider()
        {
            Close();
        }

        /// <summary>
        /// Closing first means a reopened reader starts again at position 0.
        /// </summary>
        protected void OpenPrimary()
        {
            ClosePrimary();
            primaryFile = new FileReader(primaryFileName);
        }

        protected void OpenSecondary()
        {
            CloseSecondary();
            secondaryFile = new FileReader(secondaryFileName);
        }

        protected void OpenData()
        {
            CloseData();
            dataFile = new FileReader(dataFileName);
        }

        protected void ClosePrimary()
        {
            if (primaryFile != null)
            {
                primaryFile.Close();
                primaryFile = null;
            }
        }

        protected void CloseSecondary()
        {
            if (secondaryFile != null)
            {
                secondaryFile.Close();
                secondaryFile = null;
            }
        }

        protected void CloseData()
        {
            if (dataFile != null)
            {
                dataFile.Close();
                dataFile = null;
            }
        }

        /// <summary>
        /// Reads the secondary line at offset and fetches that card's descriptions; the reader is
        /// left at the start of the next line, which GetDataByOffset peeks and GetNextCard
        /// continues from.
        /// </summary>
        protected string GetCardByOffset(long offset)
        {
            if (!IsSecondaryOpen)
                OpenSecondary();

            secondaryFile.Position = offset;

            string line = secondaryFile.ReadLine();
            lastReadCharCount=secondaryFile.FileEncoding.GetByteCount(line)+2;
            // A line needs at least a word and a data offset; a shorter one raises an exception.
            string[] fields = line.Split(new char[] { ',' });
            if (fields.Length < 2)
                throw new Exception("Secondary file has invalid entries at offset " + offset.ToString());
            
            string word = fields[0];
            long descOffset = Convert.ToInt64(fields[1]);

            return Serialize(word,GetDataByOffset(descOffset));
        }

        /// <summary>
        /// The length of a card's record is not stored, so it is worked out from where the next
        /// card's record starts: the next secondary line is read for its data offset, and the
        /// current line is the one just read.
        /// </summary>
        protected string[] GetDataByOffset(long offset)
        {
            if (!IsDataOpen)
                OpenData();

            string line = null;
            string[] fields = null;
            int bufferSize = 0;

            if (!SecondaryEOF)
            {
                long prevPosition = secondaryFile.Position;

                line = secondaryFile.ReadLine();
                string[] nextFields = line.Split(new char[] { ',' });
                if (nextFields.Length < 2)
                    throw new Exception("Secondary file has invalid entries at offset " + offset.ToString());
                // With offset 100 and a next data offset of 160, 160 - 100 - 2 = 58 bytes are
                // read, leaving out the CR LF between records.
                bufferSize = Convert.ToInt32(Convert.ToInt64(nextFields[1]) - offset) - 2;

                // Moving back keeps the secondary reader just after the current card, as the
                // stepping methods expect.
                secondaryFile.Position = prevPosition;
            } else
                bufferSize = Convert.ToInt32(dataFile.Length - offset) - 2;

            // For the last card there is no next line, so its record runs to the end of the data
            // file, less the final 2 bytes.
            dataFile.Position = offset;
            line = dataFile.Read(bufferSize);
            
            fields = line.Split(new char[] { ',' });

            // The data file is closed after each read and reopened by the next call.
            CloseData();

            return fields;
        }

        /// <summary>
        /// The base version returns null, so GetNextCard rolls its cardId back.
        /// </summary>
        protected virtual string Serialize(string word, string[] descriptions)
        {
            return null;
        }

        /// <summary>
        /// Scans the primary file for the first block whose character field contains the character,
        /// adding up the card counts of earlier blocks, so cardId becomes that block's first id.
        /// With blocks of 10 and 5 cards and a match in the second, cardId is 11. Returns null when
        /// no block matches.
        /// </summary>
        public string GetCardByChar(char character)
        {
            OpenPrimary();

            int pos = 0;
            while (! PrimaryEOF)
            {
                String line = primaryFile.ReadLine();
                string[] fields = line.Split(new char[] { ',' });
                
                if (fields[0].IndexOf(character) != -1)
                {
                    cardId = pos + 1;
                    long offset = Convert.ToInt64(fields[1]);
                    ClosePrimary();
                    return GetCardByOffset(offset);
                }

                pos += Convert.ToInt32(fields[2]);
            }

            ClosePrimary();

            return null;
        }

        /// <summary>
        /// Finds the primary block holding id, then reaches the card by the cheapest path through
        /// the secondary file. Any exception, such as an unparsable index line, falls through to
        /// the null at the end, and the primary file is closed on every path by the finally block.
        /// </summary>
        public string GetCardById(int id)
        {

            try
            {

                // Negative ids return null before any file is opened.
                if (id < 0)
                {
                    return null;
                }

                OpenPrimary();

                int cursorId = 0;
                long baseOffset = 0;
                long lastBaseOffset = 0;
                int numberOfEntries = 0;

                // After the loop, cursorId is the last id of the block holding id, lastBaseOffset
                // is that block's first secondary line, and baseOffset is the first line after the
                // block.
                while (!PrimaryEOF)
                {
                    String line = primaryFile.ReadLine();
                    string[] fields = line.Split(new char[] { ',' });

                    baseOffset = Convert.ToInt64(fields[1]);

                    if (id <= cursorId) break;

                    numberOfEntries = Convert.ToInt32(fields[2]);
                    cursorId += numberOfEntries;

                    lastBaseOffset = baseOffset;
                }

                if (!IsSecondaryOpen)
                    OpenSecondary();

                //If ID does belong to last base char: the loop ran to the end without a break
                if (PrimaryEOF && baseOffset.Equals(lastBaseOffset))
                    baseOffset = secondaryFile.Length;

                // The id is beyond the total card count.
                if (id > cursorId)
                    return null; //ID out of range

                ClosePrimary();

                //If ID belongs to highest ID of that base char, unless that is the last card of
                //the file, which the backward read below reaches from the end
                if (id.Equals(cursorId) && baseOffset < secondaryFile.Length)
                {
                    // The reader is placed after the first card of the next block, so
                    // GetPreviousCard steps back over that card and reads card id.
                    secondaryFile.Position = baseOffset;
                    secondaryFile.ReadLine();

                    // GetPreviousCard decrements cardId, so it starts one above id.
                    cardId = id + 1;
                    String line = GetPreviousCard();

                    if (line == null || line.Equals(string.Empty))
                        return null;

                    cardId = id;
                    return line;
                }

                // There are three ways to reach id, and the one with the fewest line reads wins:
                // forward from the block start, backward from the next block's start, or from the
                // current position. With block ids 21..30 and id 23, forward takes 3 reads and
                // backward takes 8. Ties go to the earlier candidate because the comparisons are
                // strict. The reader sits just after card cardId, so going back from there, as
                // for the same id, takes one reverse read more than the distance.
                bool readForward=true;
                long numberToJumpForward = id - (cursorId - numberOfEntries);
                long numberToJumpBackward = cursorId + 1 - id;
                long numberToJumpFromCurrentPosition = id > cardId ? id - cardId : id - cardId - 1;
                long baseIDjumpOffset = 0;

                long minValue = Int64.MaxValue;

                if (minValue > numberToJumpForward)
                {
                    minValue = numberToJumpForward;
                    baseIDjumpOffset = lastBaseOffset;
                    readForward = true;
                }

                if (minValue > numberToJumpBackward)
                {
                    minValue = numberToJumpBackward;
                    baseIDjumpOffset = baseOffset;
                    readForward = false;
                }

                if (minValue > Math.Abs(numberToJumpFromCurrentPosition))
                {
                    minValue = Math.Abs(numberToJumpFromCurrentPosition);
                    baseIDjumpOffset = secondaryFile.Position;
                    if (numberToJumpFromCurrentPosition < 0)
                        readForward = false;
                    else
                        readForward = true;
                }

                // minValue - 1 lines are skipped, and the read after the loop fetches the target.
                // Going forward 3 from the block start skips 2 lines and reads the third.
                secondaryFile.Position = baseIDjumpOffset;

                for (int i = 0; i < (minValue - 1); i++)
                {
                    if (readForward)
                        secondaryFile.ReadLine();
                    else
                        secondaryFile.ReadLineReverse(false);
                }

                String innerLine = null;
                if (readForward)
                    innerLine = secondaryFile.ReadLine();
                else
                    innerLine = secondaryFile.ReadLineReverse(true);

                if (innerLine == null || innerLine.Equals(string.Empty))
                    return null;

                cardId = id;

                // The 2 counts the CR LF that ends each line.
                lastReadCharCount = secondaryFile.FileEncoding.GetByteCount(innerLine)+2;
                string[] innerFields = innerLine.Split(new char[] { ',' });
                if (innerFields.Length < 2)
                    throw new Exception("Secondary file has invalid entries at offset " + secondaryFile.Position.ToString());
                
                string word = innerFields[0];
                long descOffset = Convert.ToInt64(innerFields[1]);

                return Serialize(word, GetDataByOffset(descOffset));
            } catch {
            } finally {
                 ClosePrimary();
            }

            return null; //not found
        }

        /// <summary>
        /// cardId is raised before reading so Serialize writes the new id. It is rolled back only
        /// when Serialize returns null. After the last card this returns null and cardId stays.
        /// </summary>
        public string GetNextCard()
        {
            if (!IsSecondaryOpen)
                OpenSecondary();

            if (SecondaryEOF)
                return null;

            cardId++;
            // The read starts where the last one left off, so with a freshly opened reader at
            // position 0 the first card returned has id 1.
            string value = GetCardByOffset(secondaryFile.Position);
            if (value == null)
                cardId--;

            return value;
        }

        /// <summary>
        /// The reader sits just after the current card, so the first reverse read steps back over
        /// it and the second reads the previous card, ending just after that card. When cardId is
        /// 0, it returns null and nothing moves.
        /// </summary>
        public string GetPreviousCard()
        {
            if (!IsSecondaryOpen)
                OpenSecondary();

            string return_value = null;

            if (cardId > 0)
            {
                secondaryFile.ReadLineReverse(false);
                string line = secondaryFile.ReadLineReverse(true);
                // An empty line leaves cardId unchanged and returns null.
                if (!line.Equals(string.Empty))
                {
                    cardId--;

                    lastReadCharCount = secondaryFile.FileEncoding.GetByteCount(line)+2;
                    string[] fields = line.Split(new char[] { ',' });
                    if (fields.Length < 2)
                        throw new Exception("Secondary file has invalid entries at offset " + secondaryFile.Position.ToString());
                    
                    string word = fields[0];
                    long descOffset = Convert.ToInt64(fields[1]);

                    return_value = Serialize(word, GetDataByOffset(descOffset));
                }
            }

            return return_value;
        }

        /// <summary>
        /// Adds the third field of every non-empty primary line; if a line fails to parse, the sum
        /// up to that line is returned.
        /// </summary>
        public int GetCardCount()
        {
            OpenPrimary();

            int pos = 0;
            try
            {
                while (!PrimaryEOF)
                {
                    string line = primaryFile.ReadLine();
                    if (line != null && !line.Equals(string.Empty))
                    {
                        string[] fields = line.Split(new char[] { ',' });
                        pos += Convert.ToInt32(fields[2]);
                    }
                }
            } catch {} finally {
                ClosePrimary();
            }

            return pos;
        }

        /// <summary>
        /// Returns the word of every card, in file order, in an array sized by GetCardCount. A
        /// reader that is already open is rewound and later put back where it was; one opened here
        /// is closed again.
        /// </summary>
        public string[] GetAllCards()
        {
            long currentPosition = -1;
            string[] words = null;
            
            try
            {
                if (IsSecondaryOpen)
                {
                    currentPosition = secondaryFile.Position;
                    secondaryFile.Position = 0;
                }
                else
                    OpenSecondary();

                words = new string[GetCardCount()];

                int count = 0;

                string word = null;
                while (! SecondaryEOF)
                {
                    word = secondaryFile.ReadLine();
                    // The word is the text before the first comma; a line with no comma throws,
                    // and the array is returned as filled so far.
                    words[count++] = word.Substring(0, word.IndexOf(','));
                }


            }
            catch
            {

            }
            finally
            {
                // A saved position of 0 or more means the reader was open on entry.
                if(currentPosition >= 0)
                    secondaryFile.Position = currentPosition;
                else
                    CloseSecondary();
            }

            return words;
        }

        /// <summary>
        /// Each Close* does nothing when its reader is already null, so Close can run more than
        /// once, as when the finalizer follows an explicit call.
        /// </summary>
        public void Close()
        {
            ClosePrimary();
            CloseSecondary();
            CloseData();
        }
    }
}
