/*
 * Wraps StreamReader so that characters not allowed in XML 1.0 are dropped while the text is read,
 * letting an XML parser consume the output. Read() does all the filtering, and Peek, the buffer
 * reads, ReadLine and ReadToEnd are built on it. A valid surrogate pair is returned in two calls:
 * the low half is held in pendingLowSurrogate between them. Byte order marks in the stream select
 * the encoding.
 */
using System;
using System.IO;
using System.Text;

public sealed class XmlSafeStreamReader : StreamReader
{
    private int pendingLowSurrogate = -1;
    public XmlSafeStreamReader(Stream stream) : base(stream, true)
    {
    }

    public static bool IsValidXmlCharForVersion(string xmlVersion, int character)
    {
        // For version 1.1, the code rejects 0 to 8, 11, 12, 14 to 31, 127 to 132 and 134 to 159,
        // keeps 133 and 9, 10 and 13, and caps values at 0x10FFFF.
        if (xmlVersion == "1.1")
        {
            return character > 8 && character != 11 && character != 12
                   && (character < 14 || character > 31)
                   && (character < 127 || character > 132)
                   && (character < 134 || character > 159)
                   && character <= 1114111;
        }
        if (xmlVersion == "1.0")
        {
            // The XML 1.0 set is tab, LF, CR, 32 to 0xD7FF, 0xE000 to 0xFFFD and 0x10000 to
            // 0x10FFFF. Surrogate code units fall outside this set, so unpaired ones are also dropped.
            return character == 9 || character == 10 || character == 13
                   || (character >= 32 && character <= 55295)
                   || (character >= 57344 && character <= 65533)
                   || (character >= 65536 && character <= 1114111);
        }
        // Any version string other than "1.0" or "1.1" throws.
        throw new ArgumentOutOfRangeException("xmlVersion", string.Format("'{0}' is not a valid XML version.", xmlVersion));
    }

    public static bool IsValidXmlChar(int character)
    {
        return IsValidXmlCharForVersion("1.0", character);
    }

    public override int Read()
    {
        int character;
        // A low surrogate held from the previous call is returned before anything more is read.
        if (pendingLowSurrogate != -1)
        {
            character = pendingLowSurrogate;
            pendingLowSurrogate = -1;
            return character;
        }
        do
        {
            character = base.Read();
            // A high surrogate followed by a low surrogate is returned as a pair; on its own it
            // would fail the 1.0 check. At end of stream, Peek gives -1, which casts to 0xFFFF, so
            // a lone final high surrogate is dropped.
            if (character != -1 && char.IsHighSurrogate((char)character) && char.IsLowSurrogate((char)base.Peek()))
            {
                pendingLowSurrogate = base.Read();
                return character;
            }
        } while (character != -1 && !IsValidXmlChar(character));
        return character;
    }

    /// <summary>
    /// Invalid characters are consumed so the next Read starts at the returned character. A high
    /// surrogate stops the scan even when unpaired, and Read then drops it. At end of stream, -1 is
    /// neither valid nor a surrogate, so base.Read returns -1 and the loop ends with -1.
    /// </summary>
    public override int Peek()
    {
        int character;
        int read;
        if (pendingLowSurrogate != -1)
        {
            return pendingLowSurrogate;
        }
        do
        {
            character = base.Peek();
            if (IsValidXmlChar(character) || char.IsHighSurrogate((char)character))
            {
                break;
            }
            read = base.Read();
            character = read;
        } while (read != -1);
        return character;
    }

    /// <summary>
    /// The arguments are checked the way StreamReader checks them. The buffer is filled one
    /// character at a time through the filtering Read, and fewer than count characters come back
    /// only at end of stream.
    /// </summary>
    public override int Read(char[] buffer, int index, int count)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException("buffer");
        }
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException("index");
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException("count");
        }
        if (buffer.Length - index < count)
        {
            throw new ArgumentException();
        }
        int readCount = 0;
        while (readCount < count)
        {
            int character = Read();
            if (character == -1)
            {
                return readCount;
            }
            buffer[index + readCount++] = (char)character;
        }
        return readCount;
    }

    /// <summary>
    /// The loop stops at count or when a read returns 0; since Read(buffer) stops short only at end
    /// of stream, one pass usually fills the block.
    /// </summary>
    public override int ReadBlock(char[] buffer, int index, int count)
    {
        int read;
        int total = 0;
        do
        {
            total += read = Read(buffer, index + total, count - total);
        } while (read > 0 && total < count);
        return total;
    }

    /// <summary>
    /// Accepts CR, LF or CRLF as a line end: "ab\r\ncd" gives "ab" and then "cd". A blank line
    /// gives an empty string, and null comes only at end of stream with nothing read.
    /// </summary>
    public override string ReadLine()
    {
        var builder = new StringBuilder();
        while (true)
        {
            int character = Read();
            if (character == -1)
            {
                return builder.Length > 0 ? builder.ToString() : null;
            }
            if (character == 10 || character == 13)
            {
                if (character == 13 && Peek() == 10)
                {
                    Read();
                }
                return builder.ToString();
            }
            builder.Append((char)character);
        }
    }

    /// <summary>
    /// Reads in 4096-character blocks through the filtering Read until a block returns 0.
    /// </summary>
    public override string ReadToEnd()
    {
        int read;
        var buffer = new char[4096];
        var builder = new StringBuilder(4096);
        while ((read = Read(buffer, 0, buffer.Length)) != 0)
        {
            builder.Append(buffer, 0, read);
        }
        return builder.ToString();
    }
}
