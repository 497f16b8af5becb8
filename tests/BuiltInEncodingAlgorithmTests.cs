/*
 * Tests of the built-in encoding algorithms: every table entry round-trips through octets, a
 * stream and text; each family keeps its edge values; bad lengths, wrong data types and text that
 * is no value are rejected; and the base64 readers hand out bytes in pieces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Sysalin.Xml;
using Xunit;

namespace Sysalin.FastInfoset.Tests
{
    /// <summary>
    /// Every test takes its algorithm from BuiltInEncodingAlgorithmFactory.table by index, in the
    /// order that Sample and the other tests assume: 0 hex and 1 base64 over bytes, then 2 short, 3
    /// int, 4 long, 5 boolean, 6 float, 7 double, and 8 UUID, which takes longs in pairs.
    /// </summary>
    public class BuiltInEncodingAlgorithmTests
    {
        /// <summary>
        /// Returns one array for the table entry at index, holding that type's extremes. The UUID
        /// entry gets four longs, which is two 16-octet values.
        /// </summary>
        private static object Sample(int index)
        {
            switch (index)
            {
                case 0: return new byte[] { 0, 1, 0xAB, 0xFF };
                case 1: return new byte[] { 0xFB, 0xFF, 0, 7, 42 };
                case 2: return new short[] { short.MinValue, -2, 0, short.MaxValue };
                case 3: return new int[] { int.MinValue, -2, 0, int.MaxValue };
                case 4: return new long[] { long.MinValue, -2, 0, 0x0102030405060708, long.MaxValue };
                case 5: return new bool[] { true, false, false, true, true, false, true };
                case 6: return new float[] { -1.5f, -0f, float.Epsilon, float.MaxValue, float.NegativeInfinity };
                case 7: return new double[] { 0.1, -0d, double.Epsilon, double.MinValue, double.PositiveInfinity };
                default: return new long[] { 0x0000000100020003, 0x0004000000000005, -1, long.MinValue };
            }
        }

        /// <summary>
        /// Spaces in s only group the octets of each value for the reader; they are removed before
        /// parsing.
        /// </summary>
        private static byte[] Hex(string s)
        {
            return Convert.FromHexString(s.Replace(" ", ""));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(5)]
        [InlineData(6)]
        [InlineData(7)]
        [InlineData(8)]
        public void EveryTableEntryRoundTripsThroughOctetsStreamAndText(int index)
        {
            // The index selects both the algorithm and its matching sample.
            BuiltInEncodingAlgorithm a = BuiltInEncodingAlgorithmFactory.table[index];
            object data = Sample(index);
            int n = ((Array)data).Length;
            // This is the encoded size for n values. For example, the seven booleans of entry 5
            // need 4 count bits plus 7 value bits, so 2 octets.
            int octets = a.getOctetLengthFromPrimitiveLength(n);

            // Encoded between two guard bytes, as the encoder writes into a larger buffer.
            byte[] b = new byte[octets + 2];
            // Each guard byte changes if encodeToBytes writes before offset 1 or past the octets
            // it claims, and the next two asserts would then fail.
            b[0] = b[octets + 1] = 0x5A;
            a.encodeToBytes(data, 0, n, b, 1);
            Assert.Equal(0x5A, b[0]);
            Assert.Equal(0x5A, b[octets + 1]);
            // Decoding reads exactly the counted octets from offset 1, so the guards are never
            // part of a value.
            Assert.Equal(data, a.decodeFromBytes(b, 1, octets));

            MemoryStream s = new MemoryStream();
            a.encodeToOutputStream(data, s);
            // The stream encoding must produce the same octets as the buffer encoding, which sit
            // between the guards.
            Assert.Equal(b[1..(octets + 1)], s.ToArray());
            // The stream is rewound because decodeFromInputStream reads from the current position.
            s.Position = 0;
            Assert.Equal(data, a.decodeFromInputStream(s));

            StringBuilder sb = new StringBuilder();
            a.convertToCharacters(data, sb);
            // The written text has no leading or trailing whitespace.
            Assert.Equal(sb.ToString().Trim(), sb.ToString());
            char[] text = sb.ToString().ToCharArray();
            Assert.Equal(data, a.convertFromCharacters(text, 0, text.Length));
        }

        [Fact]
        public void LongKeepsSignAndExtremesInOctetsAndText()
        {
            LongEncodingAlgorithm a = BuiltInEncodingAlgorithmFactory.longEncodingAlgorithm;
            long[] values = { -2, long.MinValue, long.MaxValue, 0x0102030405060708 };
            byte[] expected = Hex("FFFFFFFFFFFFFFFE 8000000000000000 7FFFFFFFFFFFFFFF 0102030405060708");

            byte[] b = new byte[32];
            a.encodeToBytes(values, 0, 4, b, 0);
            Assert.Equal(expected, b);
            Assert.Equal(values, a.decodeFromBytes(expected, 0, 32));

            StringBuilder sb = new StringBuilder();
            a.convertToCharacters(values, sb);
            Assert.Equal("-2 -9223372036854775808 9223372036854775807 72623859790382856", sb.ToString());
            // The same numbers, separated by tabs, newlines and runs of spaces, must parse back.
            // Any run of whitespace counts as one separator.
            char[] text = (" \t" + sb.ToString().Replace(" ", "\n  ") + " ").ToCharArray();
            Assert.Equal(values, a.convertFromCharacters(text, 0, text.Length));
        }

        /// <summary>
        /// The current culture is switched to one with a decimal comma, "~" as the negative sign
        /// and "oo" for infinity. The expected text still uses "INF", "-INF", "NaN", "." and "-",
        /// so reading and writing must not follow CurrentCulture.
        /// </summary>
        [Theory]
        [InlineData(6, "INF -INF NaN -1.5 -0", "7F800000 FF800000 7FC00000 BFC00000 80000000")]
        [InlineData(7, "INF -INF NaN 0.1", "7FF0000000000000 FFF0000000000000 7FF8000000000000 3FB999999999999A")]
        public void FloatingPointKeepsSpecialValuesWhateverTheCulture(int index, string text, string hex)
        {
            BuiltInEncodingAlgorithm a = BuiltInEncodingAlgorithmFactory.table[index];
            CultureInfo saved = CultureInfo.CurrentCulture;
            // InvariantCulture itself is read-only, so a clone is changed instead.
            CultureInfo odd = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            odd.NumberFormat.NumberDecimalSeparator = ",";
            odd.NumberFormat.NegativeSign = "~";
            odd.NumberFormat.PositiveInfinitySymbol = "oo";
            CultureInfo.CurrentCulture = odd;
            try
            {
                byte[] octets = Hex(hex);
                // Decoding fixed bit patterns and encoding them again must give the same octets.
                // This keeps negative zero and the NaN pattern bit for bit.
                object values = a.decodeFromBytes(octets, 0, octets.Length);
                byte[] b = new byte[octets.Length];
                a.encodeToBytes(values, 0, ((Array)values).Length, b, 0);
                Assert.Equal(octets, b);

                StringBuilder sb = new StringBuilder();
                a.convertToCharacters(values, sb);
                Assert.Equal(text, sb.ToString());

                char[] ch = text.ToCharArray();
                sb.Clear();
                // The values are compared as text because -0 equals 0 as a number, while the text
                // "-0" shows that the sign survived parsing.
                a.convertToCharacters(a.convertFromCharacters(ch, 0, ch.Length), sb);
                Assert.Equal(text, sb.ToString());
            }
            finally
            {
                // The culture is restored even when an assert fails, so later tests on this thread
                // see the original.
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void BooleanPacksBitsAfterTheUnusedBitCount()
        {
            BooleanEncodingAlgorithm a = BuiltInEncodingAlgorithmFactory.booleanEncodingAlgorithm;
            // Values are true at every third position: 1 value leaves 3 bits unused, 4 fill one
            // octet, 5 leave 7 bits of a second octet unused and 12 fill two octets.
            foreach ((int n, string hex) in new[] { (1, "38"), (4, "09"), (5, "7900"), (12, "0924") })
            {
                bool[] values = new bool[n];
                // The values are true at indexes 0, 3, 6 and 9.
                for (int i = 0; i < n; i += 3)
                    values[i] = true;
                byte[] expected = Hex(hex);

                // The size is 4 count bits plus n value bits, rounded up to whole octets. For
                // example, 5 values need 9 bits, so 2 octets with 7 bits unused.
                Assert.Equal(expected.Length, a.getOctetLengthFromPrimitiveLength(n));
                byte[] b = new byte[expected.Length];
                // The buffer starts as all ones, so the unused bits must be written as zeros
                // rather than left as they were.
                Array.Fill(b, (byte)0xFF);
                a.encodeToBytes(values, 0, n, b, 0);
                Assert.Equal(expected, b);
                Assert.Equal(values, a.decodeFromBytes(b, 0, b.Length));
            }

            // Reading accepts 1 and 0 as well as the words, with whitespace anywhere. Writing
            // always uses the words.
            char[] text = " 1 false\ttrue 0 ".ToCharArray();
            bool[] parsed = (bool[])a.convertFromCharacters(text, 0, text.Length);
            Assert.Equal(new[] { true, false, true, false }, parsed);
            StringBuilder sb = new StringBuilder();
            a.convertToCharacters(parsed, sb);
            Assert.Equal("true false true false", sb.ToString());
        }

        [Theory]
        [InlineData(0, " 0a1B\n ff\t00 ", "0A1BFF00")]
        [InlineData(1, " AQID\r\n BA== ", "AQIDBA==")]
        public void HexAndBase64TextSkipsWhitespace(int index, string text, string written)
        {
            BuiltInEncodingAlgorithm a = BuiltInEncodingAlgorithmFactory.table[index];
            char[] ch = text.ToCharArray();
            object bytes = a.convertFromCharacters(ch, 0, ch.Length);
            // Hex digits are accepted in either case, and whitespace inside and around the text is
            // skipped.
            Assert.Equal(index == 0 ? Hex("0A1BFF00") : new byte[] { 1, 2, 3, 4 }, bytes);
            // The same characters, wrapped in '#' and read from offset 1 with the same length,
            // must give the same bytes. This shows only the window is read.
            Assert.Equal(bytes, a.convertFromCharacters(("#" + text + "#").ToCharArray(), 1, ch.Length));
            StringBuilder sb = new StringBuilder();
            a.convertToCharacters(bytes, sb);
            // Written text has no whitespace, and hex comes out in upper case.
            Assert.Equal(written, sb.ToString());
        }

        /// <summary>
        /// The fixed-size cases use lengths that are no whole number of values: 12 octets of longs,
        /// 6 of floats, 12 of doubles and 24 of UUIDs. The boolean cases are no octets at all, or a
        /// first octet whose unused-bit count does not fit the octets given.
        /// </summary>
        [Theory]
        [InlineData(4, 12, 0)]
        [InlineData(6, 6, 0)]
        [InlineData(7, 12, 0)]
        [InlineData(8, 24, 0)]
        [InlineData(5, 0, 0)]
        [InlineData(5, 1, 0x50)]
        [InlineData(5, 2, 0x80)]
        public void LengthThatDoesNotFitIsRejected(int index, int length, int firstOctet)
        {
            BuiltInEncodingAlgorithm a = BuiltInEncodingAlgorithmFactory.table[index];
            // The array is one byte longer than the length passed, so the rejection comes from the
            // length and not from the end of the array.
            byte[] b = new byte[length + 1];
            b[0] = (byte)firstOctet;
            Assert.Throws<EncodingAlgorithmException>(() => a.decodeFromBytes(b, 0, length));
            // A stream ending inside a fixed-size value is cut short; a UUID stream is read as longs.
            if (index != 8)
            {
                // The boolean algorithm checks the length of what it read, while the fixed-size
                // ones run out of stream in the middle of a value.
                Type error = index == 5 ? typeof(EncodingAlgorithmException) : typeof(EndOfStreamException);
                Assert.Throws(error, () => a.decodeFromInputStream(new MemoryStream(b, 0, length)));
            }
        }

        [Fact]
        public void DataOfTheWrongTypeIsRejected()
        {
            for (int index = 0; index <= 8; index++)
            {
                BuiltInEncodingAlgorithm a = BuiltInEncodingAlgorithmFactory.table[index];
                // decimal[] matches no built-in algorithm's data type.
                object wrong = new decimal[2];
                Assert.Throws<ArgumentException>(() => a.encodeToOutputStream(wrong, new MemoryStream()));
                Assert.Throws<ArgumentException>(() => a.convertToCharacters(wrong, new StringBuilder()));
            }
        }

        /// <summary>
        /// Each text fails a different way. "0G" has a non-hex digit and "ABC" an odd number of
        /// digits. "AQI" is not a multiple of four and "A*==" has a foreign character. "12 x" has a
        /// bad second token and "yes" is no boolean word. "1,5" uses a comma instead of the point,
        /// and "0x1F" has a prefix.
        /// </summary>
        [Theory]
        [InlineData(0, "0G")]
        [InlineData(0, "ABC")]
        [InlineData(1, "AQI")]
        [InlineData(1, "A*==")]
        [InlineData(4, "12 x")]
        [InlineData(5, "yes")]
        [InlineData(6, "1,5")]
        [InlineData(7, "0x1F")]
        public void TextThatIsNoValueIsRejected(int index, string text)
        {
            char[] ch = text.ToCharArray();
            Assert.Throws<FormatException>(() => BuiltInEncodingAlgorithmFactory.table[index].convertFromCharacters(ch, 0, ch.Length));
        }

        [Theory]
        [InlineData(3)]
        [InlineData(4)]
        public void Base64ComesOutOfTheReaderFactoryInPieces(int count)
        {
            Assert.True(BuiltInEncodingAlgorithmFactory.base64EncodingAlgorithm.CanStream);
            byte[] data = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            // "AQIDBAUGBwgJCg==": groups of 3, 3, 3 and 1 bytes, with whitespace inside.
            string text = " " + Convert.ToBase64String(data).Insert(4, "\n ").Insert(10, "\t") + " ";
            MemoryStream ms = new MemoryStream();
            StAXDocumentSerializer w = new StAXDocumentSerializer(ms);
            w.writeStartDocument();
            w.writeStartElement("r");
            // The bytes go in as algorithm data, and the same bytes follow later as plain text.
            w.writeOctets(data, 0, data.Length);
            // The empty comment keeps the octets and the text as two separate character items.
            w.writeComment("");
            w.writeCharacters(text);
            w.writeEndElement();
            w.writeEndDocument();

            StAXDocumentParser parser = new StAXDocumentParser(new MemoryStream(ms.ToArray()), new System.Xml.NameTable());
            BuiltInAlgorithmReaderFactory factory = new BuiltInAlgorithmReaderFactory(parser);
            // The first next reaches r, and the second reaches the first character item.
            parser.next();
            Assert.Equal(XMLStreamConstants.CHARACTERS, parser.next());
            // Algorithm-encoded content gets a BuiltInAlgorithmContentReader, while literal text
            // gets a BuiltInAlgorithmTextReader below.
            IContentReader<byte> content = factory.ReadBase64();
            Assert.IsType<BuiltInAlgorithmContentReader<byte>>(content);
            // A count of 3 matches one base64 group, while 4 makes the reader split the bytes
            // across groups.
            Assert.Equal(data, ReadAll(content, count));
            parser.next();
            Assert.Equal(XMLStreamConstants.CHARACTERS, parser.next());
            IContentReader<byte> reader = factory.ReadBase64();
            Assert.IsType<BuiltInAlgorithmTextReader<byte>>(reader);
            Assert.Equal(data, ReadAll(reader, count));

            // Readers over a window that starts past its own length: a piece, then the rest whole
            // and as text.
            byte[] octets = new byte[12 + data.Length];
            // The data starts at offset 12, past its own length of 10, so Init must take the
            // length as a count from the start and not as an end index.
            data.CopyTo(octets, 12);
            ((BuiltInAlgorithmContentReader<byte>)content).Init(BuiltInEncodingAlgorithmFactory.base64EncodingAlgorithm, octets, 12, data.Length);
            ((BuiltInAlgorithmTextReader<byte>)reader).Init(BuiltInEncodingAlgorithmFactory.base64EncodingAlgorithm, ("####################" + Convert.ToBase64String(data) + "#").ToCharArray(), 20, 16);
            // After a first piece of three bytes, both ReadArray() and ReadAsString give the seven
            // bytes that follow.
            foreach (IContentReader<byte> window in new[] { content, reader })
            {
                Assert.Equal(3, window.ReadArray(new byte[3], 0, 3));
                Assert.Equal(data[3..], window.ReadArray());
                Assert.Equal(Convert.ToBase64String(data[3..]), window.ReadAsString());
            }
        }

        /// <summary>
        /// Collects everything a reader hands out, count bytes at most per call. The reader must
        /// honour the offset of 1 into a buffer that has a spare slot on each side.
        /// </summary>
        private static byte[] ReadAll(IContentReader<byte> reader, int count)
        {
            List<byte> read = new List<byte>();
            byte[] buffer = new byte[count + 2];
            int n;
            // The call limit stops a reader that never moves on.
            for (int calls = 0; calls < 10 && (n = reader.ReadArray(buffer, 1, count)) > 0; calls++)
            {
                // Every call before the end returns between 1 and count bytes, and 0 ends the
                // loop. For 10 bytes with a count of 3 that takes four calls.
                Assert.InRange(n, 1, count);
                read.AddRange(buffer[1..(1 + n)]);
            }
            return read.ToArray();
        }
    }
}
