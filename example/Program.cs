/*
 * Example: converts an XML file to Fast Infoset (the file's path with .finf added), prints both
 * sizes, then reads the binary file back and writes it to standard output as XML.
 */
using System;
using System.IO;
using System.Xml;

namespace Sysalin.FastInfoset.Example
{
    internal static class Program
    {
        private const string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";

        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Sysalin.FastInfoset.Example <file.xml>");
                return 2;
            }
            string path = args[0];
            string binaryPath = path + ".finf";
            try
            {
                // The internal DTD is parsed so that its entities are expanded; the document type
                // node is skipped (the writer has none) and, with no resolver, no external DTD is read.
                using (XmlReader xml = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse }))
                using (FileStream output = File.Create(binaryPath))
                {
                    Encode(xml, new StAXDocumentSerializer(output));
                }
                Console.WriteLine("{0}: {1} bytes", path, new FileInfo(path).Length);
                Console.WriteLine("{0}: {1} bytes", binaryPath, new FileInfo(binaryPath).Length);

                using (FileStream input = File.OpenRead(binaryPath))
                using (XmlReader reader = XmlFastInfosetReader.Create(input))
                using (XmlWriter writer = XmlWriter.Create(Console.Out, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    writer.WriteNode(reader, true);
                }
                Console.WriteLine();
                return 0;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is XmlException)
            {
                Console.Error.WriteLine("{0}: {1}", path, e.Message.Replace(Environment.NewLine, " "));
                return 1;
            }
        }

        /// <summary> Writes every node the XML reader reports through the serializer.</summary>
        private static void Encode(XmlReader xml, StAXDocumentSerializer w)
        {
            w.writeStartDocument();
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        bool empty = xml.IsEmptyElement;
                        w.writeStartElement(xml.Prefix, xml.LocalName, xml.NamespaceURI);
                        // Namespace declarations first, so that the attributes' prefixes are bound.
                        for (int i = 0; i < xml.AttributeCount; i++)
                        {
                            xml.MoveToAttribute(i);
                            if (xml.NamespaceURI == XmlnsNamespace)
                            {
                                w.writeNamespace(xml.Prefix.Length == 0 ? string.Empty : xml.LocalName, xml.Value);
                            }
                        }
                        for (int i = 0; i < xml.AttributeCount; i++)
                        {
                            xml.MoveToAttribute(i);
                            if (xml.NamespaceURI != XmlnsNamespace)
                            {
                                w.writeAttribute(xml.Prefix, xml.NamespaceURI, xml.LocalName, xml.Value.ToCharArray());
                            }
                        }
                        xml.MoveToElement();
                        if (empty)
                        {
                            w.writeEndElement();
                        }
                        break;
                    case XmlNodeType.EndElement:
                        w.writeEndElement();
                        break;
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        // The format has no text outside the root element.
                        if (xml.Depth > 0)
                        {
                            w.writeCharacters(xml.Value);
                        }
                        break;
                    case XmlNodeType.Text:
                        w.writeCharacters(xml.Value);
                        break;
                    case XmlNodeType.CDATA:
                        w.writeCData(xml.Value);
                        break;
                    case XmlNodeType.Comment:
                        w.writeComment(xml.Value);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        w.writeProcessingInstruction(xml.Name, xml.Value);
                        break;
                }
            }
            w.writeEndDocument();
        }
    }
}
