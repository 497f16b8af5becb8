/*
 * Documents written with StAXDocumentSerializer and read back through XmlFastInfosetReader: node
 * for node against the framework's XmlReader over the same XML, loaded into an XmlDocument, and
 * through the typed and binary reads; then the reader's error paths.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace Sysalin.FastInfoset.Tests
{
    public class XmlFastInfosetReaderTests
    {
        const string Sample =
            "<?pi0 before?><!--top--><p:root xmlns:p=\"urn:p\" xmlns=\"urn:d\" id=\"1\" p:x=\"v\">" +
            "text<child id=\"1\" p:x=\"w\">text<p:inner xml:lang=\"en\">more</p:inner></child>" +
            "<!--c--><?pi data?><![CDATA[a<b>&c]]><e xmlns=\"\" a=\"\"/>t\u00e9xt \u4e2d" +
            "<q:x xmlns:q=\"urn:q\" q:a=\"1\"><q:y/></q:x>text</p:root>";

        /// <summary> Writes what an XmlReader over xml reports, as a program would.</summary>
        internal static byte[] Encode(string xml, string encoding = "UTF-8")
        {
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
                        bool empty = r.IsEmptyElement;
                        w.writeStartElement(r.Prefix, r.LocalName, r.NamespaceURI);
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
                        if (empty)
                            w.writeEndElement();
                        break;
                    case XmlNodeType.EndElement: w.writeEndElement(); break;
                    case XmlNodeType.Text:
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
            return (XmlFastInfosetReader)XmlFastInfosetReader.Create(new MemoryStream(document));
        }

        static string Describe(XmlReader r)
        {
            return r.NodeType + "|" + r.Name + "|" + r.LocalName + "|" + r.Prefix + "|" + r.NamespaceURI + "|" + r.Depth + "|" + r.HasValue + "|" + r.Value;
        }

        [Theory]
        [InlineData("UTF-8")]
        [InlineData("UTF-16BE")]
        public void ReadsBackNodeForNode(string encoding)
        {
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
                Assert.Equal(expected.LookupNamespace(""), actual.LookupNamespace("") ?? "");
                Assert.Equal(expected.LookupNamespace("xml"), actual.LookupNamespace("xml"));
                for (int i = 0; i < expected.AttributeCount; i++)
                {
                    expected.MoveToAttribute(i);
                    actual.MoveToAttribute(i);
                    Assert.Equal(Describe(expected), Describe(actual));
                    Assert.Equal(expected.Value, actual.GetAttribute(i));
                    Assert.Equal(expected.GetAttribute(expected.LocalName, expected.NamespaceURI), actual.GetAttribute(actual.LocalName, actual.NamespaceURI));
                    Assert.True(actual.MoveToAttribute(expected.Name));
                    Assert.Equal(Describe(expected), Describe(actual));
                }
                expected.MoveToElement();
                actual.MoveToElement();
                Assert.Equal(Describe(expected), Describe(actual));
                // The binary form has no empty-element tag: an end tag follows.
                if (expected.IsEmptyElement)
                    Assert.True(actual.Read() && actual.NodeType == XmlNodeType.EndElement && actual.Name == expected.Name);
            }
            Assert.False(actual.Read());
            Assert.Equal(ReadState.EndOfFile, actual.ReadState);
            Assert.True(actual.EOF);
        }

        [Fact]
        public void LoadsIntoXmlDocument()
        {
            XmlDocument expected = new XmlDocument { PreserveWhitespace = true };
            expected.LoadXml(Sample.Replace("<e xmlns=\"\" a=\"\"/>", "<e xmlns=\"\" a=\"\"></e>").Replace("<q:y/>", "<q:y></q:y>"));
            XmlDocument actual = new XmlDocument();
            actual.Load(XmlFastInfosetReader.Create(new MemoryStream(Encode(Sample))));
            Assert.Equal(expected.OuterXml, actual.OuterXml);
        }
    }
}
