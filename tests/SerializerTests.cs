/*
 * The writer's jobs end to end, each read back through the library's reader: the writer's rules,
 * size limits, several documents and kept vocabularies, an external vocabulary, application
 * encoding algorithms, restricted alphabets, and the document header.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Xunit;

namespace Sysalin.FastInfoset.Tests
{
    public class SerializerTests
    {
        /// <summary>
        /// Decodes a document through XmlFastInfosetReader and returns the outer XML, which most
        /// tests compare with the expected markup.
        /// </summary>
        static string Load(byte[] document)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(XmlFastInfosetReader.Create(new MemoryStream(document)));
            return doc.OuterXml;
        }

        /// <summary>
        /// Counts the places where the UTF-8 bytes of text occur in the document. One occurrence of
        /// a string written twice means the second was written as a table index.
        /// </summary>
        static int Count(byte[] document, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            return Enumerable.Range(0, document.Length - b.Length + 1).Count(i => document.Skip(i).Take(b.Length).SequenceEqual(b));
        }

        [Fact]
        public void WriterRules()
        {
            MemoryStream ms = new MemoryStream();
            StAXDocumentSerializer w = new StAXDocumentSerializer(ms);
            w.writeStartDocument();
            // Attributes and namespaces are refused before any start element, and the same holds
            // after the document ends.
            Assert.Throws<SystemException>(() => w.writeAttribute("a", "1".ToCharArray()));
            Assert.Throws<SystemException>(() => w.writeNamespace("p", "urn:x"));
            Assert.Throws<NotSupportedException>(() => w.writeDTD("<!DOCTYPE r>"));
            Assert.Throws<NotSupportedException>(() => w.writeEntityRef("e"));
            w.writeStartElement("", "r", "urn:d");
            w.writeDefaultNamespace("urn:d");
            // The same URI is bound to two prefixes, and both declarations appear in the output.
            w.writeNamespace("p", "urn:x");
            w.writeNamespace("q", "urn:x");
            // An attribute whose namespace URI has no prefix bound throws.
            Assert.Throws<XmlException>(() => w.writeAttribute("urn:unbound", "a", "1".ToCharArray()));
            // Of the two bindings, the later one, q, is the one returned.
            Assert.Equal("q", w.getPrefix("urn:x"));
            w.writeStartElement("urn:d", "a");
            // Within a, setPrefix makes p the prefix for urn:x, so e and its attribute are written
            // as p: with no new declaration.
            w.setPrefix("p", "urn:x");
            Assert.Equal("p", w.getPrefix("urn:x"));
            w.writeEmptyElement("urn:x", "e");
            w.writeAttribute("urn:x", "at", "1".ToCharArray());
            w.writeEndElement();
            // Once a ends, the binding made by setPrefix is gone and q applies again.
            Assert.Equal("q", w.getPrefix("urn:x"));
            w.writeStartElement("urn:x", "f");
            // The xml namespace needs no declaration and is written with the xml prefix.
            w.writeAttribute(EncodingConstants.XML_NAMESPACE_NAME, "lang", "en".ToCharArray());
            // The empty CDATA adds nothing to the output.
            w.writeCData("");
            w.writeCharacters("<abc>".ToCharArray(), 1, 3);
            w.writeCharacters("<abc>".ToCharArray(), 1, 3);
            w.flush();
            // The flush puts the pending bytes into ms. "abc" appears once, so its second write
            // was an index into the character chunk table.
            Assert.Equal(1, Count(ms.ToArray(), "abc"));
            w.writeEndElement();
            // Bindings made by setPrefix are declared when asked; the document's end ends what is
            // still open.
            w.setPrefix("s", "urn:s");
            w.setDefaultNamespace("urn:t");
            w.writeStartElement("s", "g", "urn:s");
            w.writeNamespace("s", "urn:s");
            w.writeNamespace("", "urn:t");
            w.writeEmptyElement("urn:t", "h");
            // Ending the document closes g and r, which are still open.
            w.writeEndDocument();
            Assert.Throws<SystemException>(() => w.writeAttribute("a", "1".ToCharArray()));

            Assert.Equal("<r xmlns=\"urn:d\" xmlns:p=\"urn:x\" xmlns:q=\"urn:x\"><a><p:e p:at=\"1\"></p:e></a><q:f xml:lang=\"en\">abcabc</q:f>" +
                "<s:g xmlns:s=\"urn:s\" xmlns=\"urn:t\"><h></h></s:g></r>", Load(ms.ToArray()));
        }
        [Fact]
        public void SizeLimitsKeepLongStringsOutOfTheTables()
        {
            MemoryStream ms = new MemoryStream();
            StAXDocumentSerializer w = new StAXDocumentSerializer(ms);
            // The limits are 5 for character chunks and 3 for attribute values. A value at or over
            // its limit is written literally every time, so "vvv" and "ccccc" each appear twice.
            // The shorter "ww" and the comment "kkkk" are indexed after their first write.
            w.setCharacterContentChunkSizeLimit(5);
            w.setAttributeValueSizeLimit(3);
            w.writeStartDocument();
            w.writeStartElement("r");
            for (int i = 0; i < 2; i++)
            {
                w.writeStartElement("e");
                w.writeAttribute("a", "vvv".ToCharArray());
                w.writeAttribute("b", "ww".ToCharArray());
                w.writeCharacters("ccccc");
                w.writeComment("kkkk");
                w.writeEndElement();
            }
            w.writeEndElement();
            w.writeEndDocument();
            byte[] document = ms.ToArray();

            Assert.Equal(new[] { 2, 1, 2, 1 }, new[] { "vvv", "ww", "ccccc", "kkkk" }.Select(t => Count(document, t)));
            string e = "<e a=\"vvv\" b=\"ww\">ccccc<!--kkkk--></e>";
            Assert.Equal("<r>" + e + e + "</r>", Load(document));
        }

        /// <summary>
        /// Writes one small document into a new stream given by setOutputStream. The prefix,
        /// namespace, attribute and text all take text, so the same serializer can write many
        /// documents in turn.
        /// </summary>
        static byte[] Write(StAXDocumentSerializer w, string text)
        {
            MemoryStream ms = new MemoryStream();
            w.setOutputStream(ms);
            w.writeStartDocument();
            w.writeStartElement("p", "r", "urn:p");
            w.writeNamespace("p", "urn:p");
            w.writeAttribute("urn:p", "a", text.ToCharArray());
            w.writeCharacters(text);
            w.writeEndElement();
            w.writeEndDocument();
            return ms.ToArray();
        }

        [Fact]
        public void SeveralDocumentsInTurn()
        {
            StAXDocumentSerializer w = new StAXDocumentSerializer();
            byte[] first = Write(w, "one");
            byte[] second = Write(w, "two");
            Assert.Equal("<p:r xmlns:p=\"urn:p\" p:a=\"two\">two</p:r>", Load(second));
            // With the default vocabulary, the second document is no shorter than the first, so
            // nothing indexed by the first was carried into it.
            Assert.Equal(first.Length, second.Length);

            // A vocabulary of the caller's keeps its tables: the second document only indexes.
            w.setVocabulary(new SerializerVocabulary());
            first = Write(w, "one");
            second = Write(w, "one");
            // The kept tables let the second document refer to the prefix, URI, names and text by
            // index, which saves more than ten bytes.
            Assert.True(second.Length < first.Length - 10);
            XmlFastInfosetReader r = (XmlFastInfosetReader)XmlFastInfosetReader.Create(new MemoryStream(first));
            // One ParserVocabulary serves both documents, so the second document's indexes resolve
            // to entries added while reading the first.
            r.SetVocabulary(new ParserVocabulary());
            foreach (byte[] document in new[] { first, second })
            {
                // Init moves the reader to a new stream while keeping its vocabulary.
                r.Init(new MemoryStream(document));
                r.Read();
                Assert.Equal("p:r", r.Name);
                Assert.Equal("one", r.GetAttribute("a", "urn:p"));
                r.Read();
                Assert.Equal("one", r.Value);
            }
        }

        [Fact]
        public void ExternalVocabulary()
        {
            // The referenced tables are those of a first document, kept on both sides.
            SerializerVocabulary referenced = new SerializerVocabulary();
            StAXDocumentSerializer w = new StAXDocumentSerializer();
            w.setVocabulary(referenced);
            // The training document fills referenced with the names, prefix, URI and strings of a
            // first document.
            byte[] training = Write(w, "one");
            ParserVocabulary parsed = new ParserVocabulary();
            StAXDocumentParser parser = new StAXDocumentParser(new MemoryStream(training), new NameTable());
            parser.setVocabulary(parsed);
            // Parsing the same document into parsed builds the matching tables on the reading
            // side.
            while (parser.next() != XMLStreamConstants.END_DOCUMENT) { }

            SerializerVocabulary vocabulary = new SerializerVocabulary();
            vocabulary.SetReferencedVocabulary("urn:v", referenced, false);
            w.setVocabulary(vocabulary);
            byte[] document = Write(w, "one");
            // The document begins with fixed octets followed by the referenced URI, which stands
            // in place of the tables.
            Assert.Equal(new byte[] { 0xE0, 0, 0, 1, 0x20, 0x10, 0, 4, (byte)'u', (byte)'r', (byte)'n', (byte)':', (byte)'v' }, document.Take(13));
            Assert.Equal(0, Count(document, "one"));
            // Neither the text nor the namespace URI is written literally, because both are
            // indexes into the referenced tables.
            Assert.Equal(0, Count(document, "urn:p"));

            parser = new StAXDocumentParser(new MemoryStream(document), new NameTable());
            // The parser resolves the URI in the document through this map.
            parser.setExternalVocabularies(new Hashtable { { "urn:v", parsed } });
            Assert.Equal(XMLStreamConstants.START_ELEMENT, parser.next());
            Assert.Equal("urn:p", parser._qualifiedName.namespaceName);
            Assert.Equal("one", parser.getAttributeText("urn:p", "a"));
            Assert.Equal(XMLStreamConstants.CHARACTERS, parser.next());
            Assert.Equal("one", parser.getText());
            // The element name table holds the single name already known, so reading added no
            // name.
            Assert.Equal(1, parser._v.elementName.getSize());

            // A chunk the document adds goes after the referenced ones and leaves them as they are.
            MemoryStream ms = new MemoryStream();
            w.setOutputStream(ms);
            w.writeStartDocument();
            w.writeStartElement("r");
            w.writeCharacters("two");
            w.writeCharacters("one");
            w.writeEndElement();
            w.writeEndDocument();
            parser = new StAXDocumentParser(new MemoryStream(ms.ToArray()), new NameTable());
            parser.setExternalVocabularies(new Hashtable { { "urn:v", parsed } });
            parser.next();
            parser.next();
            // The new chunk "two" is written literally and gets the next index after the
            // referenced chunks.
            Assert.Equal("two", parser.getText());
            parser.next();
            // "one" still resolves through the referenced table, so adding "two" left the
            // referenced entries in place.
            Assert.Equal("one", parser.getText());

            // Read next by the same parser, a plain document has none of the referenced tables.
            w = new StAXDocumentSerializer(ms = new MemoryStream());
            w.writeStartDocument();
            w.writeStartElement("r");
            w.writeCharacters("two");
            w.writeCharacters("two");
            w.writeEndElement();
            w.writeEndDocument();
            parser.setInputStream(new MemoryStream(ms.ToArray()));
            parser.next();
            parser.next();
            parser.next();
            // The second "two" is an index into this document's own table. It resolves to "two"
            // only if the parser started this document without the referenced entries.
            Assert.Equal("two", parser.getText());
            // Without the registration: XmlFastInfosetReaderTests.UnregisteredExternalVocabularyFails.
        }
        /// <summary> A caller's algorithm: a DateTime as its ticks in eight octets.</summary>
        class TicksAlgorithm : EncodingAlgorithm
        {
            public object decodeFromBytes(byte[] b, int start, int length) { return new DateTime(BitConverter.ToInt64(b, start)); }
            public object decodeFromInputStream(Stream s)
            {
                // Read to its end as .NET callers do: the stream ends with exactly the eight octets.
                MemoryStream m = new MemoryStream();
                // The rest of the stream is copied, and the assert then checks that exactly eight
                // octets remained.
                s.CopyTo(m);
                Assert.Equal(8, m.Length);
                return decodeFromBytes(m.ToArray(), 0, 8);
            }
            public void encodeToOutputStream(object data, Stream s) { s.Write(BitConverter.GetBytes(((DateTime)data).Ticks), 0, 8); }
            public object convertFromCharacters(char[] ch, int start, int length) { return DateTime.Parse(new string(ch, start, length)); }
            /// <summary>
            /// Only the date part is written, so text produced from a value drops its time of day.
            /// </summary>
            public void convertToCharacters(object data, StringBuilder s) { s.Append(((DateTime)data).ToString("yyyy-MM-dd")); }
        }

        static StAXDocumentParser WriteAndParse(object value, Hashtable algorithms)
        {
            const string uri = "urn:ticks";
            MemoryStream ms = new MemoryStream();
            StAXDocumentSerializer w = new StAXDocumentSerializer(ms);
            SerializerVocabulary vocabulary = new SerializerVocabulary();
            // The URI takes the first application slot in the writer's table. Add at 725 gives it
            // the same slot on the reading side, so the index written maps back to this URI.
            vocabulary.encodingAlgorithm.obtainIndex(uri);
            w.setVocabulary(vocabulary);
            w.setRegisteredEncodingAlgorithms(algorithms);
            w.writeStartDocument();
            w.writeStartElement("r");
            w.writeAttributeData("", "", "day", uri, 0, value);
            w.writeEndElement();
            w.writeEndDocument();

            StAXDocumentParser parser = new StAXDocumentParser(new MemoryStream(ms.ToArray()), new NameTable());
            ParserVocabulary parsed = new ParserVocabulary();
            parsed.encodingAlgorithm.Add(uri);
            parser.setVocabulary(parsed);
            // Both sides use the same map from URI to algorithm, or none at all.
            parser.setRegisteredEncodingAlgorithms(algorithms);
            // One next reaches r, so its attribute is ready to read.
            parser.next();
            return parser;
        }

        [Fact]
        public void ApplicationAlgorithms()
        {
            DateTime day = new DateTime(2026, 12, 18);
            StAXDocumentParser parser = WriteAndParse(day, new Hashtable { { "urn:ticks", new TicksAlgorithm() } });
            // The attribute decodes through the registered algorithm back to the same DateTime.
            Assert.Equal(day, parser._attributes.decodeAlgorithmData(0));
            // The text form comes from the algorithm's convertToCharacters, so it holds only the
            // date.
            Assert.Equal("2026-12-18", parser.getAttributeText(null, "day"));

            // Without a registered algorithm bytes are written and read as they are.
            parser = WriteAndParse(new byte[] { 1, 2, 3 }, null);
            // Without an algorithm, the bytes pass through unchanged as octets.
            Assert.Equal(new byte[] { 1, 2, 3 }, parser._attributes.decodeAlgorithmData(0));
            // There is no algorithm to turn the octets into text, so asking for text throws.
            Assert.Throws<EncodingAlgorithmException>(() => parser.getAttributeText(0));
            // A value that is not a byte array cannot be written without its algorithm.
            Assert.Throws<EncodingAlgorithmException>(() => WriteAndParse(day, null));
        }
        [Fact]
        public void RestrictedAlphabets()
        {
            const string alphabet = "abcdefg";
            MemoryStream ms = new MemoryStream();
            StAXDocumentSerializer w = new StAXDocumentSerializer(ms);
            SerializerVocabulary vocabulary = new SerializerVocabulary();
            // The alphabet is given the first application slot, and 778 adds the same alphabet on
            // the reading side so the index resolves.
            vocabulary.restrictedAlphabet.obtainIndex(alphabet);
            w.setVocabulary(vocabulary);
            w.writeStartDocument();
            w.writeStartElement("r");
            string[] texts = { "-12.5E+3 ", "2026-12-18T10:00Z", "fab", "x", "x" };
            foreach (string text in texts)
            {
                w.writeStartElement("e");
                // The encode calls below do not go through writeCharacters, so the pending start
                // element is finished here first.
                w.encodeTerminationAndCurrentElement(true);
                char[] ch = text.ToCharArray();
                if (text == texts[0])
                    w.encodeFourBitCharacters(RestrictedAlphabet.NUMERIC_CHARACTERS_INDEX, EncodingConstants.NUMERIC_CHARACTERS_TABLE, ch, 0, ch.Length);
                else if (text == texts[1])
                    w.encodeFourBitCharacters(RestrictedAlphabet.DATE_TIME_CHARACTERS_INDEX, EncodingConstants.DATE_TIME_CHARACTERS_TABLE, ch, 0, ch.Length);
                else if (text == texts[2])
                    w.encodeAlphabetCharacters(alphabet, ch, 0, ch.Length);
                else
                    w.writeCharacters(text);
                w.writeEndElement();
            }
            w.writeEndElement();
            w.writeEndDocument();

            XmlFastInfosetReader r = (XmlFastInfosetReader)XmlFastInfosetReader.Create(new MemoryStream(ms.ToArray()));
            ParserVocabulary parsed = new ParserVocabulary();
            parsed.restrictedAlphabet.Add(new CharArray(alphabet.ToCharArray(), 0, alphabet.Length, false));
            r.SetVocabulary(parsed);
            r.Read();
            r.Read();
            foreach (string text in texts)
                Assert.Equal(text, r.ReadElementContentAsString());
            // The two plain "x" items share one chunk entry, so "x" is written literally once.
            Assert.Equal(1, Count(ms.ToArray(), "x"));
        }
        [Fact]
        public void DocumentHeader()
        {
            byte[] document = XmlFastInfosetReaderTests.Encode("<r>t</r>");
            // The encoded document is recognised by its header, and plain XML is not.
            Assert.True(Decoder.isFastInfosetDocument(new MemoryStream(document)));
            Assert.False(Decoder.isFastInfosetDocument(new MemoryStream(Encoding.UTF8.GetBytes("<r>t</r>"))));
            // A document prefixed with any of the listed XML declarations still reads back to the
            // same markup.
            foreach (byte[] declaration in EncodingConstants.XML_DECLARATION_VALUES)
                Assert.Equal("<r>t</r>", Load(declaration.Concat(document).ToArray()));
        }
    }
}
