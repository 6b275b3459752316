/*
 * Reads a file through a FileStream opened read-only with no sharing, decoding bytes with the
 * Windows 1252 code page. It offers fixed-length reads, token reads up to delimiters, CR LF line
 * reads and backward line reads for moving to earlier lines. Every read goes through the private
 * Read, which advances Position, and the Position setter moves the stream as well, so the field
 * and the stream stay in step.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

namespace MelvoVio.EnglishEdge.DatabaseProvider
{
    /// <summary>
    /// Chooses what the indexer does: read a fixed-size block at an offset, or read the next token.
    /// </summary>
    public enum ReadMode{ Delimited, Buffered }

    public class FileReader
    {
        protected FileStream fileStream = null;

        protected long position = 0;

        /// <summary>
        /// Used only by the buffered indexer; its size is set through BufferSize.
        /// </summary>
        protected byte[] buffer = null;

        protected ReadMode readMode = ReadMode.Buffered;

        /// <summary>
        /// The characters at which ReadToken() stops.
        /// </summary>
        protected ArrayList delimiters = new ArrayList();
        
        protected Encoding fileEncoding = Encoding.GetEncoding(1252);

        /// <summary>
        /// The bytes consumed by the last token or line read, including the delimiter.
        /// </summary>
        protected int lastReadByteCount = 0;

        /// <summary>
        /// In buffered mode it reads up to BufferSize bytes at offset, and fewer near the end. In
        /// delimited mode the offset is not used, and the token is read from the current position.
        /// </summary>
        public string this[long offset]
        {
            get
            {
                if(readMode.Equals(ReadMode.Buffered))
                {
                    if(buffer == null)
                        throw new Exception("Buffer size unspecified!");

                    Position = offset;
                    int readCount = Read(buffer, 0, buffer.Length);

                    return fileEncoding.GetString(buffer, 0, readCount);
                }
                else
                    return ReadToken();

            }
        }

        [CLSCompliant(false)]
        public Encoding FileEncoding
        {
            get
            {
                return fileEncoding;
            }
            set
            {
                fileEncoding = value;
            }
        }

        public int BufferSize
        {
            set
            {
                buffer = new byte[value];
            }
        }

        [CLSCompliant(false)]
        public ReadMode ReadMode
        {
            get
            {
                return readMode;
            }

            set
            {
                readMode = value;
            }
        }

        /// <summary>
        /// True when the position equals the stream length.
        /// </summary>
        public bool EOF
        {
            get
            {
                return (Position == fileStream.Length);
            }
        }

        [CLSCompliant(false)]
        public long Position
        {
            get
            {
                return position;
            }

            set
            {
                position = value;
                fileStream.Position = value;
            }
        }

        public long MinPosition
        {
            get
            {
                return 0;
            }
        }


        public long Length
        {
            get
            {
                return fileStream.Length;
            }
        }

        /// <summary>
        /// Opens the file at once, so a missing file makes the constructor throw.
        /// </summary>
        public FileReader(string fileName)
        {
            Open(fileName);
            fileStream.Flush();
        }

        ~FileReader()
        {
            Close();
        }

        private int Read(byte[] buffer, int offset, int count)
        {
            int readCount = fileStream.Read(buffer, offset, count);
            Position += readCount;
            return readCount;
        }

        /// <summary>
        /// Reads until a delimiter byte or the end of the file; the delimiter is consumed but not
        /// added to the result.
        /// </summary>
        private string ReadToken(ArrayList delimiters)
        {
            string line = string.Empty;

            int readByteCount = 0;

            // Reads one byte per step, so every byte is checked against the delimiters: the files
            // are in a single-byte code page and their offsets count bytes.
            byte[] data = new byte[1];

            while (!EOF)
            {
                readByteCount += Read(data, 0, data.Length);
                string character = fileEncoding.GetString(data, 0, data.Length);

                // The list holds boxed chars, and Contains compares with Equals, so a decoded char
                // matches one added by AddDelimiter.
                if (delimiters.Contains(character[0]))
                    break;
                
                line += character;
            }

            lastReadByteCount = readByteCount;

            return line;
        }

        /// <summary>
        /// Works like the list version, but with a single delimiter.
        /// </summary>
        private string ReadToken(char delimiter)
        {
            string line = string.Empty;

            int readByteCount = 0;

            byte[] data = new byte[1];

            string character=null;
            while (!EOF)
            {
                readByteCount += Read(data, 0, data.Length);
                character = fileEncoding.GetString(data, 0, data.Length);

                if (delimiter.Equals(character[0]))
                    break;

                line += character;
            }

            lastReadByteCount = readByteCount;

            return line;
        }

        /// <summary>
        /// Any stream already open is closed first. The first three bytes are read, then the
        /// position goes back to 0.
        /// </summary>
        public void Open(string fileName)
        {
            Close();
            
            fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
            
            byte[] data = new byte[3];
            Read(data, 0, data.Length);
            
            Position = MinPosition;
        }

        public void Close()
        {
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream = null;
            }
        }

        /// <summary>
        /// Near the end of the file, fewer bytes are decoded than were asked for.
        /// </summary>
        public string Read(int length)
        {
            byte[] buffer = new byte[length];
            int readCount = Read(buffer, 0, buffer.Length);
            return fileEncoding.GetString(buffer, 0, readCount);
        }

        public string ReadToken()
        {
            return ReadToken(delimiters);
        }

        /// <summary>
        /// Lines must end with CR LF: the token stops at '\r', and the next byte is consumed as the
        /// '\n' without being checked.
        /// </summary>
        public string ReadLine()
        {
            string line = ReadToken('\r');
            byte[] data = new byte[1];
            Read(data, 0, data.Length);
            lastReadByteCount = lastReadByteCount + 1;
            return line;
        }

        /// <summary>
        /// Reads the line that ends at the current position, which must sit just after a CR LF. For
        /// "ab\r\ncd\r\n" at position 8, it skips the '\n' and '\r', collects "cd", stops at the
        /// '\n' at 3 and ends at 4, the start of "cd". With updatePosition it then moves to 4 + 2 +
        /// 2 = 8, after the line again. At the start of the file the loop ends at position 0.
        /// </summary>
        public string ReadLineReverse(bool updatePosition)
        {
            string line = string.Empty;

            // One byte per step, as the reader moves back one byte each time.
            byte[] data = new byte[1];
            bool before_n = true;

            while (Position - 1 >= MinPosition)
            {
                Position -= 1;
                Read(data, 0, data.Length);
                Position -= 1;
                string character = fileEncoding.GetString(data, 0, data.Length);
                if (character[0].Equals('\n'))
                {
                    before_n = !before_n;
                    if (before_n.Equals(true))
                    {
                        Position += 1;
                        break;
                    }
                    else
                        continue;
                }
                else
                {
                    if (!character[0].Equals('\r'))
                        line = character + line;
                }
            }

            if (updatePosition)
                Position += fileEncoding.GetByteCount(line) + 2;

            return line;
        }

        /// <summary>
        /// No character is stored twice.
        /// </summary>
        public void AddDelimiter(char character)
        {
            if (!delimiters.Contains(character))
                delimiters.Add(character);
        }

        public void RemoveDelimiter(char character)
        {
            if (delimiters.Contains(character))
                delimiters.Remove(character);
        }
    }
}
