/*
 * Documents written with StAXDocumentSerializer and read back through XmlFastInfosetReader: node
 * for node against the framework's XmlReader over the same XML, loaded into an XmlDocument, and
 * through the typed and binary reads; then the reader's error paths.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Sysalin.FastInfoset.Tests
{
    public class XmlFastInfosetReaderTests
    {
        /// <summary>
        /// The sample holds a processing instruction and a comment before the root, default and
        /// prefixed namespaces, equal attribute names on two elements, and xml:lang. Inside the
        /// content it has a comment, a PI, CDATA, an element that undeclares the default namespace
        /// and has an empty attribute, non-ASCII text, and a prefix declared on a nested element.
        /// </summary>
        const string Sample =
            "<?pi0 before?><!--top--><p:root xmlns:p=\"urn:p\" xmlns=\"urn:d\" id=\"1\" p:x=\"v\">" +
            "text<child id=\"1\" p:x=\"w\">text<p:inner xml:lang=\"en\">more</p:inner></child>" +
            "<!--c--><?pi data?><![CDATA[a<b>&c]]><e xmlns=\"\" a=\"\"/>t\u00e9xt \u4e2d" +
            "<q:x xmlns:q=\"urn:q\" q:a=\"1\"><q:y/></q:x>text</p:root>";

        /// <summary> Writes what an XmlReader over xml reports, as a program would.</summary>
        internal static byte[] Encode(string xml, string encoding = "UTF-8")
        {
            // Each node the framework reader reports is copied into the serializer, and node types
            // that the switch leaves out are not written.
            MemoryStream ms = new MemoryStream();
            StAXDocumentSerializer w = new StAXDocumentSerializer(ms);
            w.setCharacterEncodingScheme(encoding);
            w.writeStartDocument();
            XmlReader r = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Document });
            while (r.Read())
            {
                switch (r.NodeType)
                {
                    case XmlNodeType.Element:
                        // This is taken while the reader is still on the element, because
                        // IsEmptyElement is false once the reader moves to an attribute.
                        bool empty = r.IsEmptyElement;
                        w.writeStartElement(r.Prefix, r.LocalName, r.NamespaceURI);
                        // Namespace declarations are written in a first pass and the other
                        // attributes in a second, so all of an element's declarations reach the
                        // writer before any attribute. A default declaration (xmlns="...") has an
                        // empty prefix and the local name xmlns, so the empty string is passed as
                        // its prefix.
                        while (r.MoveToNextAttribute())
                        {
                            if (r.NamespaceURI == "http://www.w3.org/2000/xmlns/")
                                w.writeNamespace(r.Prefix.Length == 0 ? "" : r.LocalName, r.Value);
                        }
                        r.MoveToElement();
                        while (r.MoveToNextAttribute())
                        {
                            if (r.NamespaceURI != "http://www.w3.org/2000/xmlns/")
                                w.writeAttribute(r.Prefix, r.NamespaceURI, r.LocalName, r.Value.ToCharArray());
                        }
                        // XmlReader reports no EndElement for an empty-element tag, so the end is
                        // written here.
                        if (empty)
                            w.writeEndElement();
                        break;
                    case XmlNodeType.EndElement: w.writeEndElement(); break;
                    case XmlNodeType.Text:
                    // Whitespace nodes are written as ordinary characters.
                    case XmlNodeType.Whitespace: w.writeCharacters(r.Value); break;
                    case XmlNodeType.CDATA: w.writeCData(r.Value); break;
                    case XmlNodeType.Comment: w.writeComment(r.Value); break;
                    case XmlNodeType.ProcessingInstruction: w.writeProcessingInstruction(r.Name, r.Value); break;
                }
            }
            w.writeEndDocument();
            return ms.ToArray();
        }

        internal static XmlFastInfosetReader Open(byte[] document)
        {
            // Create returns an XmlReader, and the tests cast it to reach the typed reads and the
            // limits.
            return (XmlFastInfosetReader)XmlFastInfosetReader.Create(new MemoryStream(document));
        }

        static string Describe(XmlReader r)
        {
            // All properties are joined into one string, so a mismatch shows every field at once.
            return r.NodeType + "|" + r.Name + "|" + r.LocalName + "|" + r.Prefix + "|" + r.NamespaceURI + "|" + r.Depth + "|" + r.HasValue + "|" + r.Value;
        }

        [Theory]
        [InlineData("UTF-8")]
        [InlineData("UTF-16BE")]
        public void ReadsBackNodeForNode(string encoding)
        {
            // The framework reader over the same text is the reference, and the reader under test
            // must yield the same node at each step.
            XmlReader expected = XmlReader.Create(new StringReader(Sample));
            XmlReader actual = Open(Encode(Sample, encoding));
            while (expected.Read())
            {
                Assert.True(actual.Read());
                Assert.Equal(Describe(expected), Describe(actual));
                Assert.Equal(expected.AttributeCount, actual.AttributeCount);
                if (expected.NodeType != XmlNodeType.Element)
                    continue;
                Assert.Equal(expected.LookupNamespace("p"), actual.LookupNamespace("p"));
                // Where the reference gives an empty string for the default namespace, the test
                // accepts null from the reader.
                Assert.Equal(expected.LookupNamespace(""), actual.LookupNamespace("") ?? "");
                Assert.Equal(expected.LookupNamespace("xml"), actual.LookupNamespace("xml"));
                for (int i = 0; i < expected.AttributeCount; i++)
                {
                    // Each attribute is checked in several ways: by index, by local name and
                    // namespace, and by qualified and local name through the indexer. Moving to it
                    // by name must then land on the same attribute.
                    expected.MoveToAttribute(i);
                    actual.MoveToAttribute(i);
                    Assert.Equal(Describe(expected), Describe(actual));
                    Assert.Equal(expected.Value, actual.GetAttribute(i));
                    Assert.Equal(expected.GetAttribute(expected.LocalName, expected.NamespaceURI), actual.GetAttribute(actual.LocalName, actual.NamespaceURI));
                    Assert.Equal(expected[expected.Name], actual[expected.Name]);
                    Assert.Equal(expected[expected.LocalName], actual[expected.LocalName]);
                    Assert.True(actual.MoveToAttribute(expected.Name));
                    Assert.Equal(Describe(expected), Describe(actual));
                }
                expected.MoveToElement();
                actual.MoveToElement();
                Assert.Equal(Describe(expected), Describe(actual));
                // Once both readers are back on the element, they must agree on whether it has an
                // attribute to move to.
                Assert.Equal(expected.MoveToNextAttribute(), actual.MoveToNextAttribute());
                expected.MoveToElement();
                actual.MoveToElement();
                // The binary form has no empty-element tag: an end tag follows.
                if (expected.IsEmptyElement)
                    Assert.True(actual.Read() && actual.NodeType == XmlNodeType.EndElement && actual.Name == expected.Name);
            }
            // Once the reference ends, the reader has no node left and reports end of file.
            Assert.False(actual.Read());
            Assert.Equal(ReadState.EndOfFile, actual.ReadState);
            Assert.True(actual.EOF);
        }

        [Fact]
        public void LoadsIntoXmlDocument()
        {
            XmlDocument expected = new XmlDocument { PreserveWhitespace = true };
            // The reference is built from text in which the two empty-element tags are written out
            // as start and end tags. The reader reports an end tag for them, and the loaded
            // document keeps that form.
            expected.LoadXml(Sample.Replace("<e xmlns=\"\" a=\"\"/>", "<e xmlns=\"\" a=\"\"></e>").Replace("<q:y/>", "<q:y></q:y>"));
            XmlDocument actual = new XmlDocument();
            actual.Load(XmlFastInfosetReader.Create(new MemoryStream(Encode(Sample))));
            Assert.Equal(expected.OuterXml, actual.OuterXml);
        }
        /// <summary>
        /// The octets include the lowest and highest values.
        /// </summary>
        static readonly byte[] Octets = { 0, 1, 2, 250, 255 };

        /// <summary> Typed values in attributes and elements, as algorithm data or as text.</summary>
        static byte[] TypedDocument(bool asText)
        {
            // Values, their text forms, names and ids are matched by position. Each array holds
            // one value, with long.MinValue as the widest negative number.
            object[] values = { new short[] { 7 }, new int[] { -5 }, new long[] { long.MinValue }, new bool[] { true }, new float[] { 1.5f }, new double[] { 2.5 } };
            string[] texts = { "7", "-5", "-9223372036854775808", "true", "1.5", "2.5" };
            string[] names = { "s", "i", "l", "b", "f", "d" };
            int[] ids = { 2, 3, 4, 5, 6, 7 };
            MemoryStream ms = new MemoryStream();
            StAXDocumentSerializer w = new StAXDocumentSerializer(ms);
            w.writeStartDocument();
            w.writeStartElement("root");
            for (int i = 0; i < names.Length; i++)
            {
                // With asText, every value is written as characters and the reader has to parse
                // it; otherwise it is written as data with the id beside it.
                if (asText) w.writeAttribute(names[i], texts[i].ToCharArray());
                else w.writeAttributeData("", "", names[i], null, ids[i], values[i]);
            }
            if (asText)
            {
                w.writeAttribute("b64", Convert.ToBase64String(Octets).ToCharArray());
                w.writeAttribute("hex", Convert.ToHexString(Octets).ToCharArray());
            }
            else
            {
                // Id 1 goes with the base64 names and id 0 with the hex names, here and in the
                // element loop below.
                w.writeAttributeData("", "", "b64", null, 1, Octets);
                w.writeAttributeData("", "", "hex", null, 0, Octets);
            }
            for (int i = 0; i < names.Length; i++)
            {
                w.writeStartElement(names[i]);
                if (asText) w.writeCharacters(texts[i]);
                else w.writeData(ids[i], values[i], 0, 1);
                w.writeEndElement();
            }
            w.writeStartElement("ia");
            if (asText) w.writeCharacters("1 2 3");
            else w.writeData(3, new int[] { 1, 2, 3 }, 0, 3);
            w.writeEndElement();
            // b64b and hexb repeat the octets for the element reads done in pieces in
            // ReadsBinaryContent.
            foreach (string name in new[] { "b64", "hex", "b64b", "hexb" })
            {
                w.writeStartElement(name);
                if (!asText) w.writeData(name.StartsWith("b64") ? 1 : 0, Octets, 0, Octets.Length);
                else w.writeCharacters(name.StartsWith("b64") ? Convert.ToBase64String(Octets) : Convert.ToHexString(Octets));
                w.writeEndElement();
            }
            w.writeEndElement();
            w.writeEndDocument();
            return ms.ToArray();
        }

        static XmlFastInfosetReader Next(XmlFastInfosetReader r, string name)
        {
            // This returns at once if the reader is already on that element. An attribute position
            // does not count as being there, so Read moves on, and the assertion fails if the
            // document ends first.
            while (!(r.NodeType == XmlNodeType.Element && r.Name == name))
                Assert.True(r.Read());
            return r;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReadsTypedArrays(bool asText)
        {
            XmlFastInfosetReader r = Open(TypedDocument(asText));
            // This moves to root, whose attributes are read first.
            r.Read();
            Assert.True(r.MoveToAttribute("s")); Assert.Equal(new short[] { 7 }, r.ReadAsShort());
            Assert.True(r.MoveToAttribute("l")); Assert.Equal(new long[] { long.MinValue }, r.ReadAsLong());
            Assert.True(r.MoveToAttribute("b")); Assert.Equal(new[] { true }, r.ReadAsBoolean());
            // ReadAs with a scalar type gives the single value, not an array.
            Assert.True(r.MoveToAttribute("f")); Assert.Equal(1.5f, r.ReadAs<float>());
            // Leaving the attribute, Next reads through the child elements, so each typed read
            // takes its value from an element's content.
            Assert.Equal(new[] { -5 }, Next(r, "i").ReadAsInt());
            Assert.Equal(new[] { 1.5f }, Next(r, "f").ReadAsFloat());
            Assert.Equal(new[] { 2.5 }, Next(r, "d").ReadAsDouble());
            Assert.Equal(new[] { 1, 2, 3 }, Next(r, "ia").ReadAs<int[]>());
            // Reading an element's content leaves the reader on that element's end tag.
            Assert.Equal(XmlNodeType.EndElement, r.NodeType);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReadsContentAsScalars(bool asText)
        {
            XmlFastInfosetReader r = Open(TypedDocument(asText));
            r.Read();
            // Attributes can be visited in any order, and each one yields the scalar whether it
            // was written as data or as text.
            r.MoveToAttribute("s"); Assert.Equal(7, r.ReadContentAsShort());
            r.MoveToAttribute("i"); Assert.Equal(-5, r.ReadContentAsInt());
            r.MoveToAttribute("l"); Assert.Equal(long.MinValue, r.ReadContentAsLong());
            r.MoveToAttribute("b"); Assert.True(r.ReadContentAsBoolean());
            r.MoveToAttribute("f"); Assert.Equal(1.5f, r.ReadContentAsFloat());
            r.MoveToAttribute("d"); Assert.Equal(2.5, r.ReadContentAsDouble());
            r.MoveToElement();
            // This moves from root to its first child, s.
            r.Read();
            // Each element read checks the name when one is given, returns the value and moves
            // past the element. These calls therefore take s, i, l, b, f, d and ia in turn and
            // leave the reader on b64.
            Assert.Equal(7, r.ReadElementContentAsShort("s"));
            Assert.Equal(-5, r.ReadElementContentAsInt("i", ""));
            Assert.Equal(long.MinValue, r.ReadElementContentAsLong());
            Assert.True(r.ReadElementContentAs<bool>("b"));
            Assert.Equal(1.5f, r.ReadElementContentAsFloat("f", ""));
            Assert.Equal(2.5, r.ReadElementContentAsDouble("d"));
            Assert.Equal(new[] { 1, 2, 3 }, r.ReadElementContentAs<int[]>());
            Assert.Equal("b64", r.Name);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReadsBinaryContent(bool asText)
        {
            XmlFastInfosetReader r = Open(TypedDocument(asText));
            r.Read();
            // Moving to an attribute again lets its octets be read a second time, first in whole
            // and then in pieces.
            r.MoveToAttribute("b64"); Assert.Equal(Octets, r.ReadBase64());
            r.MoveToAttribute("hex"); Assert.Equal(Octets, r.ReadBinHex());
            r.MoveToAttribute("b64"); Assert.Equal(Octets, ReadAll((b, i, n) => r.ReadContentAsBase64(b, i, n)));
            r.MoveToAttribute("hex"); Assert.Equal(Octets, ReadAll((b, i, n) => r.ReadContentAsBinHex(b, i, n)));
            Assert.Equal(Octets, Next(r, "b64").ReadBase64());
            Assert.Equal(Octets, Next(r, "hex").ReadBinHex());
            Next(r, "b64b");
            // After the last piece the read returns 0 and the reader has moved past b64b, so the
            // hex read that follows works on hexb.
            Assert.Equal(Octets, ReadAll((b, i, n) => r.ReadElementContentAsBase64(b, i, n)));
            Assert.Equal(Octets, ReadAll((b, i, n) => r.ReadElementContentAsBinHex(b, i, n)));
            // Past hexb, only the root's end tag is left.
            Assert.Equal(XmlNodeType.EndElement, r.NodeType);
            Assert.Equal("root", r.Name);

            // Elements with no content: each read gives 0 and moves past the element.
            r = Open(Encode("<r><a></a><b></b><n/></r>"));
            Next(r, "a");
            // On a, the read returns 0 and moves the reader to b. The hex read does the same there
            // and leaves the reader on n.
            Assert.Equal(0, r.ReadElementContentAsBase64(new byte[4], 0, 4));
            Assert.Equal(0, r.ReadElementContentAsBinHex(new byte[4], 0, 4));
            Assert.Equal("n", r.Name);
        }

        static Exception ReadToEnd(XmlFastInfosetReader r)
        {
            // Any exception is caught and returned, and after it the reader must be in the error
            // state.
            Exception e = Record.Exception(() => { while (r.Read()) { } });
            Assert.Equal(ReadState.Error, r.ReadState);
            return e;
        }

        [Fact]
        public void StreamErrorsPutTheReaderInError()
        {
            byte[] document = Encode(Sample);
            // Plain XML text is not a binary document.
            Assert.IsType<FastInfosetException>(ReadToEnd(Open(System.Text.Encoding.UTF8.GetBytes(Sample))));
            // Half a document ends the stream before the document's end.
            Assert.IsType<EndOfStreamException>(ReadToEnd(Open(document.Take(document.Length / 2).ToArray())));

            MemoryStream ms = new MemoryStream();
            StAXDocumentSerializer w = new StAXDocumentSerializer(ms);
            w.writeStartDocument();
            w.writeStartElement("r");
            w.writeAttribute("a", "1".ToCharArray());
            // The serializer writes the repeated attribute name, and the reader is expected to
            // refuse it.
            w.writeAttribute("a", "2".ToCharArray());
            w.writeEndElement();
            w.writeEndDocument();
            Assert.IsType<FastInfosetException>(ReadToEnd(Open(ms.ToArray())));

            // A verifier reset before its first check, as an empty attribute list does.
            DuplicateAttributeVerifier verifier = new DuplicateAttributeVerifier();
            // The second check of the same pair after reset must throw, so reset alone leaves the
            // verifier ready to record.
            verifier.reset();
            verifier.checkForDuplicateAttribute(1, 7);
            Assert.Throws<FastInfosetException>(() => verifier.checkForDuplicateAttribute(1, 7));
        }

        [Fact]
        public void ReadsAnInitialVocabulary()
        {
            // Another writer's document: two local names (their count written less one), then an
            // element whose literal name takes the second of them.
            byte[] document = { 0xE0, 0, 0, 1, 0x20, 0x00, 0x80, 0x01, 0x00, (byte)'a', 0x00, (byte)'b', 0x3C, 0x81, 0xFF };
            XmlReader r = Open(document);
            // The first node read is the element b.
            Assert.True(r.Read());
            Assert.Equal("b", r.Name);
            // In the long form the count is written less 129.
            Decoder d = new Decoder(new NameTable());
            d.setInputStream(new MemoryStream(new byte[] { 0x80, 0, 0 }));
            Assert.Equal(129, d.decodeNumberOfItemsOfSequence());
        }

        [Fact]
        public void ClosingTheReaderOfAFileClosesTheFile()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, Encode("<r/>"));
            // Both Create overloads that take a path are checked.
            foreach (Func<XmlReader> create in new Func<XmlReader>[] { () => XmlFastInfosetReader.Create(path), () => XmlFastInfosetReader.Create(path, new XmlReaderSettings()) })
            {
                XmlReader r = create();
                while (r.Read()) { }
                // Close must release the file the reader opened, or the open below with
                // FileShare.None throws.
                r.Close();
                // Only a file no longer open can be opened unshared.
                new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
            File.Delete(path);
        }

        [Fact]
        public void LimitsAreEnforced()
        {
            byte[] document = Encode("<a><b><c>0123456789</c></b></a>");
            XmlFastInfosetReader r = Open(document);
            // A limit of two lets all three nested elements be read.
            r.MaxDepth = 2;
            while (r.Read()) { }
            r = Open(document);
            r.MaxDepth = 1;
            // A limit of one makes reading fail and leaves the reader on b.
            Assert.IsType<FastInfosetException>(ReadToEnd(r));
            Assert.Equal("b", r.Name);

            r = Open(document);
            // The text of c has ten characters, one more than the limit, so reading fails on c.
            r.MaxNodeContentLength = 9;
            Assert.IsType<FastInfosetException>(ReadToEnd(r));
            Assert.Equal("c", r.Name);
        }

        [Fact]
        public void UnregisteredExternalVocabularyFails()
        {
            SerializerVocabulary vocabulary = new SerializerVocabulary();
            // The writer's vocabulary refers to urn:v, and neither reader below has that URI
            // registered.
            vocabulary.SetReferencedVocabulary("urn:v", new SerializerVocabulary(), false);
            MemoryStream ms = new MemoryStream();
            StAXDocumentSerializer w = new StAXDocumentSerializer(ms);
            w.setVocabulary(vocabulary);
            w.writeStartDocument();
            w.writeStartElement("r");
            w.writeEndElement();
            w.writeEndDocument();
            Assert.IsType<IOException>(ReadToEnd(Open(ms.ToArray())));
            StAXDocumentParser parser = new StAXDocumentParser(new MemoryStream(ms.ToArray()), new NameTable());
            // Registering a different URI does not satisfy the reference.
            parser.setExternalVocabularies(new Hashtable { { "urn:other", new ParserVocabulary() } });
            Assert.Throws<FastInfosetException>(() => parser.next());
        }

        [Fact]
        public void ReadElementContentAsRefusesAnotherElement()
        {
            XmlFastInfosetReader r = Open(Encode("<a><b>1</b></a>"));
            r.Read();
            // Asking for another name, or for the right name in another namespace, throws and
            // leaves the reader on a.
            Assert.Throws<XmlException>(() => r.ReadElementContentAsInt("b"));
            Assert.Throws<XmlException>(() => r.ReadElementContentAsInt("a", "urn:other"));
            Assert.Equal("a", r.Name);
            r.Read();
            // Once the reader is on b, the same call returns its content.
            Assert.Equal(1, r.ReadElementContentAsInt("b"));
        }

        [Fact]
        public void ReadsDocumentTypeAndEntityReference()
        {
            // The writer has neither, so the Encoder's parts write them as the format has them.
            MemoryStream ms = new MemoryStream();
            Encoder e = new Encoder();
            e.setOutputStream(ms);
            // The encoder writes the header and the vocabulary, then a document type item with a
            // system identifier, a processing instruction inside it and a terminator. Each
            // identifier is written against a new StringIntMap rather than the vocabulary's
            // tables.
            e.encodeHeader(false);
            e.encodeInitialVocabulary();
            e.write(EncodingConstants.DOCUMENT_TYPE_DECLARATION | EncodingConstants.DOCUMENT_TYPE_SYSTEM_IDENTIFIER_FLAG);
            e.encodeIdentifyingNonEmptyStringOnFirstBit("r.dtd", new StringIntMap());
            e.encodeProcessingInstruction("inside", "dtd");
            e.write(EncodingConstants.TERMINATOR);
            e._b = 0;
            e.encodeElementQualifiedNameOnThirdBit("", "", "r");
            // An entity reference inside r, with a name and a public identifier, is followed by
            // text.
            e.write(EncodingConstants.UNEXPANDED_ENTITY_REFERENCE | EncodingConstants.UNEXPANDED_ENTITY_PUBLIC_IDENTIFIER_FLAG);
            e.encodeIdentifyingNonEmptyStringOnFirstBit("ent", e._v.otherNCName);
            e.encodeIdentifyingNonEmptyStringOnFirstBit("-//ent", new StringIntMap());
            e.encodeCharacters("t".ToCharArray(), 0, 1);
            e.encodeElementTermination();
            e.encodeDocumentTermination();

            XmlReader r = Open(ms.ToArray());
            string nodes = "";
            while (r.Read())
                nodes += r.NodeType + ":" + r.Depth + " ";
            // The processing instruction inside the document type is not reported as a node of its
            // own, and the entity reference and text sit one level inside r.
            Assert.Equal("DocumentType:0 Element:0 EntityReference:1 Text:1 EndElement:0 ", nodes);

            // An octet that starts no item.
            byte[] document = ms.ToArray();
            // The first octet equal to this value is the one replaced.
            document[Array.IndexOf(document, (byte)(EncodingConstants.UNEXPANDED_ENTITY_REFERENCE | 1))] = 0xC0;
            Assert.IsType<FastInfosetException>(ReadToEnd(Open(document)));
        }

        [Fact]
        public void XmlLangAndXmlSpaceStayInScopeOfTheirElement()
        {
            // The comment after the root is outside doc, so it has no language and no space
            // handling.
            XmlReader r = Open(Encode("<doc xml:lang=\"fr\" xml:space=\"preserve\"><p>un</p><p xml:lang=\"en\">one</p></doc><!--end-->"));
            string nodes = "";
            while (r.Read())
                nodes += r.NodeType + ":" + r.XmlLang + ":" + r.XmlSpace + " ";
            // The first p takes both values from doc. The second overrides only the language, and
            // its end tag still reports en.
            Assert.Equal("Element:fr:Preserve Element:fr:Preserve Text:fr:Preserve EndElement:fr:Preserve " +
                "Element:en:Preserve Text:en:Preserve EndElement:en:Preserve EndElement:fr:Preserve Comment::None ", nodes);
        }

        /// <summary> Reads in pieces of two bytes until a read returns 0.</summary>
        static byte[] ReadAll(Func<byte[], int, int, int> read)
        {
            // Sixty-four bytes hold any input these tests read, and each call appends at most two
            // bytes at the current length. For the five Octets, the reads give 2, 2, 1 and then 0.
            byte[] buffer = new byte[64];
            int length = 0, n;
            while ((n = read(buffer, length, 2)) > 0)
                length += n;
            return buffer.Take(length).ToArray();
        }
    }
}
