/*
 * The rules the vocabularies and the Decoder rest on: tables with a read-only base, strings read
 * back through the decoder's state tables as the Encoder writes them, and the library's messages.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace Sysalin.FastInfoset.Tests
{
    public class VocabularyTests
    {
        [Fact]
        public void MapWithReadOnlyBaseNumbersNewKeysAfterTheBase()
        {
            FixedEntryStringIntMap baseMap = new FixedEntryStringIntMap("xml");
            Assert.Equal(-1, baseMap.obtainIndex("p"));
            FixedEntryStringIntMap map = new FixedEntryStringIntMap("xml");
            map.setReadOnlyMap(baseMap, true);

            Assert.Equal(-1, baseMap.Get("xml"));
            Assert.Equal(0, map.Get("xml"));
            // The expected values show that obtainIndex returns -1 for a key it lacks and adds it,
            // so "p", missed on the base, is then found at 1 through the map that reads the base.
            Assert.Equal(1, map.obtainIndex("p"));
            Assert.Equal(-1, map.obtainIndex("q"));
            // Keys new to both tables are numbered after the base's entries: with xml at 0 and p
            // at 1, q is missed once and then found at 2, and size counts all three.
            Assert.Equal(2, map.Get("q"));
            Assert.Equal(3, map.size());

            // The base, its fixed key gone, and a tree map are empty after Clear.
            baseMap.Clear();
            Assert.Equal(0, baseMap.size());
            Assert.Equal(-1, baseMap.obtainIndex("q"));
            // After Clear, the first key added takes index 0, which shows that the fixed key is
            // gone as well.
            Assert.Equal(0, baseMap.Get("q"));
            HStringIntMap tree = new HStringIntMap(4);
            tree.obtainIndex("a");
            tree.Clear();
            // A second miss after Clear shows that the tree map dropped "a".
            Assert.Equal(-1, tree.obtainIndex("a"));
        }

        [Fact]
        public void ValueArrayKeepsItsBaseInFrontAndItsMaximum()
        {
            QualifiedNameArray baseArray = new QualifiedNameArray(1, 10);
            QualifiedName a = new QualifiedName("", "", "a"), b = new QualifiedName("", "", "b");
            baseArray.Add(a);
            baseArray.Add(b);
            // This array's maximum of 4 counts the base's two entries, so after Clear only two
            // more adds fit and the third throws.
            QualifiedNameArray array = new QualifiedNameArray(1, 4);
            array.setReadOnlyArray(baseArray, true);

            Assert.Same(b, array.Get(1));
            Assert.Equal(3, array.Add(new QualifiedName("", "", "c")));
            array.Clear();
            // Clear drops only the entries added here. The size falls back to the base's 2, a
            // still reads at 0, and slot 2 past the base is null again.
            Assert.Equal(2, array.getSize());
            Assert.Same(a, array.Get(0));
            Assert.Null(array._array[2]);
            array.Add(a);
            array.Add(b);
            Assert.Throws<ValueArrayResourceException>(() => array.Add(a));
            // The adds above went to this array, so the base still holds two entries.
            Assert.Equal(2, baseArray.getSize());

            // Copies of a window that starts inside its array.
            CharArray window = new CharArray("xab".ToCharArray(), 1, 2, true);
            Assert.Equal("ab", window.ToString());
            window = new CharArray("xab".ToCharArray(), 1, 2, false);
            window.cloneArray();
            Assert.Equal("ab", window.ToString());
        }

        [Theory]
        [InlineData("UTF-8")]
        [InlineData("UTF-16BE")]
        public void DecoderReadsStringsAsTheEncoderWritesThem(string encoding)
        {
            string[] texts = { "a", new string('b', 8), new string('c', 9), new string('d', 300), "\u00e9\u4e2d" };
            MemoryStream ms = new MemoryStream();
            Encoder e = new Encoder();
            e.setCharacterEncodingScheme(encoding);
            e.setOutputStream(ms);
            e.encodeInitialVocabulary();
            // Each text is written twice as a non-identifying string, asking for it to be added to
            // the table, and twice as an identifying string into localName.
            foreach (string text in texts)
            {
                e.encodeNonIdentifyingStringOnFirstBit(text, e._v.otherString, true);
                e.encodeNonIdentifyingStringOnFirstBit(text, e._v.otherString, true);
                e.encodeIdentifyingNonEmptyStringOnFirstBit(text, e._v.localName);
                e.encodeIdentifyingNonEmptyStringOnFirstBit(text, e._v.localName);
            }
            // The empty string takes a form of its own, which the decoder checks last.
            e.encodeNonIdentifyingStringOnFirstBit("", e._v.otherString, true);
            e._flush();

            Decoder d = new Decoder(new NameTable());
            d.setInputStream(new MemoryStream(ms.ToArray()));
            d.decodeDII();
            // For each text, the first non-identifying write comes back as a literal marked for
            // the table and the second as index i, since each text added one entry in order.
            for (int i = 0; i < texts.Length; i++)
            {
                Assert.Equal(Decoder.NISTRING_STRING, d.decodeNonIdentifyingStringOnFirstBit());
                Assert.True(d._addToTable);
                Assert.Equal(texts[i], new string(d._charBuffer, 0, d._charBufferLength));
                Assert.Equal(Decoder.NISTRING_INDEX, d.decodeNonIdentifyingStringOnFirstBit());
                Assert.Equal(i, d._integer);
                // Both identifying writes yield the text, and the id left after the second is i,
                // the entry that the first write made in localName.
                Assert.Equal(texts[i], d.decodeIdentifyingNonEmptyStringOnFirstBit(d._v.localName));
                Assert.Equal(texts[i], d.decodeIdentifyingNonEmptyStringOnFirstBit(d._v.localName));
                Assert.Equal(i, d._identifier);
            }
            Assert.Equal(Decoder.NISTRING_EMPTY_STRING, d.decodeNonIdentifyingStringOnFirstBit());
        }

        [Fact]
        public void MessagesFillTheirArguments()
        {
            // Keys of both spellings, with underscore and with dot, must have each argument filled
            // in.
            Assert.Contains("urn:x", CommonResourceBundle.GetString("message_externalVocabularyNotRegistered", "urn:x"));
            string message = CommonResourceBundle.GetString("message.unexpectedTag", "elem", "urn:y");
            Assert.Contains("elem", message);
            Assert.Contains("urn:y", message);
        }
    }
}
