/*
 * Tests FlashCardReader and FileReader against small files, each written to its own temporary
 * folder. Reader builds three matching files: a root file of word and data-offset lines, a data
 * file of comma-separated meanings, and an index of letter lines giving each block's root offset
 * and word count. Card builds the XML that a card id must come back as. The checks cover byte
 * positions, lookup by id and by first letter, and next and previous steps across block borders.
 */
using System;
using System.IO;
using System.Text;
using MelvoVio.EnglishEdge.DatabaseProvider;
using Xunit;

namespace MelvoVio.Tests
{
	public class DataProviderTests
	{
		/// <summary>
		/// Sorted, so each first letter forms one block; a card's id is its position in this array
		/// plus one.
		/// </summary>
		private static readonly string[] Words = { "apple", "axe", "ball", "bat", "bee", "cat", "cow" };

		private static string Write(string name, string text)
		{
			// A new folder for each file stops tests that write the same name from sharing a file.
			string dir = Path.Combine(Path.GetTempPath(), "melvovio" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// Written as code page 1252 bytes, so é is one byte and the positions the tests check
			// count bytes.
			File.WriteAllBytes(Path.Combine(dir, name), Encoding.GetEncoding(1252).GetBytes(text));
			return Path.Combine(dir, name);
		}

		// Blocks of 2, 3 and 2 words: apple, axe; ball, bat, bee; cat, cow.
		private static FlashCardReader Reader()
		{
			StringBuilder root = new StringBuilder(), data = new StringBuilder();
			int[] offsets = new int[Words.Length];
			for (int i = 0; i < Words.Length; i++)
			{
				// Byte offset of each root line. The lines "apple,0" and "axe,26", each ending in
				// CR LF, take 9 and 8 bytes, so offsets[2] is 17.
				offsets[i] = root.Length;
				// Each root line points to its meaning line by that line's offset in the data file
				// written so far.
				root.Append(Words[i] + "," + data.Length + "\r\n");
				data.Append("meaning of " + Words[i] + ",another\r\n");
			}
			// Each index line holds both cases of a letter, the offset of the block's first root
			// line and the number of lines in the block.
			string index = "aA,0,2\r\nbB," + offsets[2] + ",3\r\ncC," + offsets[5] + ",2\r\n";
			return new FlashCardReader(Write("i.txt", index), Write("r.txt", root.ToString()), Write("d.txt", data.ToString()));
		}

		private static string Card(int id)
		{
			// Expected card: ids start at 1, and the two comma-separated parts of a data line
			// become two desc elements.
			return "<card text=\"" + Words[id - 1] + "\" id=\"" + id + "\"><desc>meaning of " + Words[id - 1] + "</desc><desc>another</desc></card>";
		}

		[Fact]
		public void FileReaderReadsLinesForwardAndBackwardInCodePage1252()
		{
			FileReader reader = new FileReader(Write("f.txt", "café\r\nok\r\n"));
			Assert.Equal("café", reader.ReadLine());
			// Four bytes for café plus CR and LF put the next line at byte 6.
			Assert.Equal(6, reader.Position);
			Assert.Equal("ok", reader.ReadLine());
			Assert.True(reader.EOF);
			// With false the reader ends at the start of the line it returned, byte 6 before "ok".
			// With true it returns the line before that, yet stays at byte 6.
			Assert.Equal("ok", reader.ReadLineReverse(false));
			Assert.Equal(6, reader.Position);
			Assert.Equal("café", reader.ReadLineReverse(true));
			Assert.Equal(6, reader.Position);
			reader.Close();

			// An encoding of several bytes a character still steps one byte at a time.
			reader = new FileReader(Write("u.txt", "ab\r\ncd\r\n"));
			reader.FileEncoding = Encoding.UTF8;
			Assert.Equal("ab", reader.ReadLine());
			Assert.Equal("cd", reader.ReadLine());
			Assert.Equal("cd", reader.ReadLineReverse(false));
			Assert.Equal("ab", reader.ReadLineReverse(true));
			Assert.Equal(4, reader.Position);
			reader.Close();
		}

		[Fact]
		public void GetCardByIdGivesEveryIdFromANewReaderAndFromAReaderAtAnyOtherId()
		{
			// A fresh reader for each id checks lookup from the start.
			for (int id = 1; id <= Words.Length; id++)
				Assert.Equal(Card(id), Reader().GetCardById(id));
			// Every pair of start and target ids tests jumps forward, backward and within a block,
			// then checks that GetNextCard continues right after the target.
			for (int from = 1; from <= Words.Length; from++)
				for (int id = 1; id <= Words.Length; id++)
				{
					FlashCardReader reader = Reader();
					reader.GetCardById(from);
					Assert.Equal(Card(id), reader.GetCardById(id));
					if (id < Words.Length)
						Assert.Equal(Card(id + 1), reader.GetNextCard());
				}
			// An id past the last word gives null.
			Assert.Null(Reader().GetCardById(Words.Length + 1));
		}

		[Fact]
		public void GetCardByCharMatchesEitherCaseAndStepsAcrossBlocks()
		{
			FlashCardReader reader = Reader();
			// No index line covers z, so the lookup gives null.
			Assert.Null(reader.GetCardByChar('z'));
			Assert.Equal(Card(3), reader.GetCardByChar('B'));
			Assert.Equal(Card(2), reader.GetPreviousCard());
			Assert.Equal(Card(3), reader.GetNextCard());
			Assert.Equal(Card(6), reader.GetCardByChar('c'));
			Assert.Equal(Card(5), reader.GetPreviousCard());
			Assert.Equal(Card(6), reader.GetNextCard());
			Assert.Equal(Card(7), reader.GetNextCard());
			// Past the last card GetNextCard gives null without moving, so the previous card is
			// still card 6.
			Assert.Null(reader.GetNextCard());
			Assert.Equal(Card(6), reader.GetPreviousCard());
		}

		[Fact]
		public void CountAndAllCardsFollowTheIndexAndTheWordList()
		{
			FlashCardReader reader = Reader();
			Assert.Equal(Words.Length, reader.GetCardCount());
			// GetAllCards lists every word in order whatever the current card, and leaves the
			// current card where GetCardById put it.
			Assert.Equal(Words, reader.GetAllCards());
			reader.GetCardById(4);
			Assert.Equal(Words, reader.GetAllCards());
			Assert.Equal(Card(5), reader.GetNextCard());
		}
	}
}
