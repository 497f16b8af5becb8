/*
 * Turns a sequence of XML writer calls into Fast Infoset output, using encoding primitives
 * inherited from Encoder. A start tag is not written when it is requested: writeStartElement or
 * writeEmptyElement only records the name and opens a depth slot, and writeAttribute,
 * writeNamespace and their variants buffer their data. encodeTerminationAndCurrentElement writes
 * all of it out as soon as a child element, content item or end tag follows. Namespace bindings
 * live in NamespaceScopeManager, and _nsSupportContextStack records for each open element whether
 * it pushed a scope, so writeEndElement pops only scopes it owns. IOExceptions from the stream are
 * rethrown as XmlException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

using Sysalin.FastInfoset;

namespace Sysalin.FastInfoset
{
    /// <summary> Encode a StAX document according to the ITU-T Rec. X.891 | ISO/IEC 24824-1 Fast
    /// InfoSet
    /// </summary>
    internal class StAXDocumentSerializer : Encoder
    {
        internal string _encoding;
        /// <summary>
        /// Name of the element whose start tag is still pending; these three are read only when
        /// encodeTerminationAndCurrentElement writes the tag.
        /// </summary>
        internal string _currentLocalName;
        internal string _currentUri;
        internal string _currentPrefix;

        /// <summary>
        /// True from writeStartElement or writeEmptyElement until the pending tag is flushed;
        /// attribute and namespace writes are refused while it is false.
        /// </summary>
        internal bool _inStartElement = false;
        /// <summary>
        /// Makes the flush write the element's end right after its start tag and release its depth
        /// slot, so no writeEndElement call belongs to an empty element.
        /// </summary>
        internal bool _isEmptyElement = false;

        // Attributes
        internal struct AttributeInfo
        {
            /// <summary>
            /// Exactly one value form is meaningful per entry: the flush uses algorithmData when it
            /// is non-null and otherwise reads characters.
            /// </summary>
            public string namespaceURI;
            public string prefix;
            public string localName;
            public char[] characters;

            /// <summary>
            /// Plain text attributes store null data, a null URI and -1 here, so a reused slot
            /// never keeps an earlier element's algorithm value.
            /// </summary>
            public object algorithmData;
            public string algorithmURI;
            public int algorithmID;
        }


        /// <summary>
        /// Buffered attributes of the pending start tag; slots are reused across elements because
        /// the count goes back to 0 after each flush, and capacity doubles when full.
        /// </summary>
        internal AttributeInfo[] _attributesArray = new AttributeInfo[16];
        internal int _attributesArrayIndex = 0;

        // Stack
        internal int _stackCount = -1;
        /// <summary>
        /// Indexed by _stackCount, which is -1 while no element is open; an entry is true once
        /// setPrefix has pushed a namespace scope for that element depth.
        /// </summary>
        internal bool[] _nsSupportContextStack = new bool[32];

        // Namespace declarations
        internal NamespaceScopeManager _nsContext = new NamespaceScopeManager();
        /// <summary>
        /// Flat pairs of pending declarations: even index holds the prefix (empty for the default
        /// namespace), the following odd index holds the URI.
        /// </summary>
        internal string[] _namespacesArray = new string[16]; // prefix, uri
        internal int _namespacesArrayIndex = 0;

        public StAXDocumentSerializer()
        {
        }


        public StAXDocumentSerializer(Stream outputStream)
        {
            setOutputStream(outputStream);
        }


        /// <summary>
        /// Runs the base reset first, then drops every buffered attribute, declaration, depth slot
        /// and namespace binding.
        /// </summary>
        public override void reset()
        {
            base.reset();

            _attributesArrayIndex = 0;
            _namespacesArrayIndex = 0;
            _stackCount = -1;
            // Clears all bindings and pushed scopes, so prefixes bound in one document are not
            // found while writing the next.
            _nsContext.Clear();

            _currentUri = _currentPrefix = null; _currentLocalName = null;
            _inStartElement = _isEmptyElement = false;
        }

        /// <summary> Writes the start of the encoded document to the
        /// OutputStream specified on this encoder.
        /// </summary>
        public void writeStartDocument()
        {
            writeStartDocument("finf", "1.0");
        }


        /// <summary> Writes the start of the encoded document to the
        /// OutputStream specified on this encoder.
        /// </summary>
        public void writeStartDocument(System.String version)
        {
            writeStartDocument("finf", version);
        }


        /// <summary> Writes the start of the encoded document to the
        /// OutputStream specified on this encoder.
        /// </summary>
        public void writeStartDocument(System.String encoding, System.String version)
        {
            // Starting a document resets the serializer, so one instance can write several
            // documents in turn; anything still buffered is discarded.
            reset();

            try
            {
                // The header has to precede the initial vocabulary, and both have to come before
                // any element is encoded.
                encodeHeader(false);
                encodeInitialVocabulary();
            }
            catch (System.IO.IOException e)
            {
                throw new System.Xml.XmlException(e.Message, e);
            }
        }


        /// <summary> Writes the end of the encoded document to the
        /// OutputStream specified on this encoder.
        /// </summary>
        public void writeEndDocument()
        {
            try
            {
                // Ends a pending start tag and every element still open, then writes the document
                // termination, which flushes the output; the stream stays open.
                if (_inStartElement)
                    encodeTerminationAndCurrentElement(false);
                while (_stackCount >= 0)
                    writeEndElement();
                encodeDocumentTermination();
            }
            catch (System.IO.IOException e)
            {
                throw new System.Xml.XmlException(e.Message, e);
            }
        }


        /// <summary> Resets the serializer.</summary>
        public void close()
        {
            // Only clears serializer state; the output stream stays open and is not flushed.
            reset();
        }


        /// <summary> Write any cached data to the underlying output mechanism.</summary>
        public void flush()
        {
            try
            {
                // The encoder's buffer is written to _s, the stream inherited from Encoder, and that
                // is flushed; an IOException from either becomes an XmlException.
                _flush();
                _s.Flush();
            }
            catch (System.IO.IOException e)
            {
                throw new System.Xml.XmlException(e.Message, e);
            }
        }


        /// <summary> Writes a start tag to the output.
        /// </summary>
        public void writeStartElement(System.String localName)
        {
            // Empty prefix and empty URI give an element in no namespace.
            writeStartElement(System.String.Empty, localName, System.String.Empty);
        }


        /// <summary> Writes a start tag to the output
        /// </summary>
        public void writeStartElement(System.String namespaceURI, System.String localName)
        {
            // The prefix comes from the nearest binding of the URI; for an unbound URI getPrefix
            // returns null and that null is stored as the prefix.
            writeStartElement(getPrefix(namespaceURI), localName, namespaceURI);
        }


        /// <summary> Writes a start tag to the output
        /// </summary>
        public void writeStartElement(System.String prefix, System.String localName, System.String namespaceURI)
        {
            // A parent start tag still pending is written before this one, with false because what
            // follows is an element start rather than another item.
            encodeTerminationAndCurrentElement(false);

            _inStartElement = true;
            _isEmptyElement = false;
            _currentLocalName = localName;
            _currentPrefix = prefix;
            _currentUri = namespaceURI;

            // Opens this element's depth slot; growth doubles the array at the exact moment the
            // index reaches its length, e.g. depth index 32 with 32 slots turns it into 64.
            _stackCount++;
            if (_stackCount == _nsSupportContextStack.Length)
            {
                bool[] t = new bool[_stackCount * 2];
                global::System.Array.Copy(_nsSupportContextStack, 0, t, 0, _nsSupportContextStack.Length);
                _nsSupportContextStack = t;
            }
            // Starts as false: the element owns no namespace scope until setPrefix pushes one for
            // it.
            _nsSupportContextStack[_stackCount] = false;
        }


        /// <summary> Writes an empty element tag to the output
        /// </summary>
        public void writeEmptyElement(System.String localName)
        {
            writeEmptyElement(System.String.Empty, localName, System.String.Empty);
        }


        /// <summary> Writes an empty element tag to the output
        /// </summary>
        public void writeEmptyElement(System.String namespaceURI, System.String localName)
        {
            writeEmptyElement(getPrefix(namespaceURI), localName, namespaceURI);
        }


        /// <summary> Writes an empty element tag to the output
        /// </summary>
        public void writeEmptyElement(System.String prefix, System.String localName, System.String namespaceURI)
        {
            // Same sequence as writeStartElement; only the empty flag below differs.
            encodeTerminationAndCurrentElement(false);

            // The flag tells the next flush to close this element and release its depth slot
            // immediately.
            _isEmptyElement = _inStartElement = true;
            _currentLocalName = localName;
            _currentPrefix = prefix;
            _currentUri = namespaceURI;

            _stackCount++;
            if (_stackCount == _nsSupportContextStack.Length)
            {
                bool[] t = new bool[_stackCount * 2];
                global::System.Array.Copy(_nsSupportContextStack, 0, t, 0, _nsSupportContextStack.Length);
                _nsSupportContextStack = t;
            }
            _nsSupportContextStack[_stackCount] = false;
        }


        /// <summary> Close an element. The namespace closed is the one in scope
        /// at the time this method is called. For special cases such as
        /// in SOAP messages, multiple elements may be open and just closing
        /// the scope at the end of each element is not appropriate.
        /// <para>
        /// This method outputs any cached attributes for the current
        /// start element, and then writes an end tag to the output.
        /// </para>
        /// </summary>
        public void writeEndElement()
        {
            // An element that received no content still has its start tag pending; it has to be
            // written before its end termination.
            if (_inStartElement)
            {
                encodeTerminationAndCurrentElement(false);
            }

            try
            {
                encodeElementTermination();

                // Reads the closing element's flag and drops its depth slot in one step; only an
                // element that pushed a scope pops one, which keeps scopes and elements paired.
                if (_nsSupportContextStack[_stackCount--])
                    PopScope();
            }
            catch (IOException e)
            {
                throw new XmlException(e.Message, e);
            }
            catch (InvalidOperationException ioe)
            {
                // Stack.Pop raises InvalidOperationException on an empty scope stack; it reaches
                // callers as an XmlException.
                throw new XmlException(ioe.Message, ioe);
            }
        }

        /// <summary> Writes an attribute within the current start tag (see nextTag)
        /// </summary>
        public void writeAttribute(System.String localName, char[] value)
        {
            // An attribute in no namespace gets empty prefix and URI.
            writeAttribute(System.String.Empty, System.String.Empty, localName, value);
        }


        /// <summary> Writes an attribute within the current start tag (see nextTag)
        /// </summary>
        public void writeAttribute(System.String namespaceURI, System.String localName, char[] value)
        {
            System.String prefix = System.String.Empty;
            if (namespaceURI.Length > 0)
            {
                // A namespaced attribute needs a non-empty prefix, so an empty result from a
                // default namespace binding counts as unbound, the same as null.
                prefix = getPrefix(namespaceURI);
                if (prefix == null || prefix.Length == 0)
                {
                    // If it is the xmlns namespace, then ignore
                    if (namespaceURI == "http://www.w3.org/2000/xmlns/" ||
                        namespaceURI == "http://www.w3.org/2000/xmlns/")
                        return;

                    String msg = CommonResourceBundle.GetString("message_URIUnbound",
                        new Object[] { namespaceURI });
                    // An unbound URI fails here, before anything is buffered.
                    throw new XmlException(msg);
                }
            }

            writeAttribute(prefix, namespaceURI, localName, value);
        }


        /// <summary> Writes an attribute within the current start tag (see nextTag)
        /// </summary>
        public void writeAttribute(System.String prefix,
                                   System.String namespaceURI,
                                   System.String localName,
                                   char[] value)
        {
            // Attributes are only accepted while a start tag is pending, since after the flush its
            // attribute list is already written.
            if (!_inStartElement)
            {
                throw new System.SystemException(CommonResourceBundle.GetString("message_attributeWritingNotAllowed"));
            }

            // Namespace declarations are never buffered as attributes; they go through
            // writeNamespace and the separate declaration buffer.
            if (namespaceURI != null && namespaceURI.Equals("http://www.w3.org/2000/xmlns/"))
                return;

            // Store attribute if necessary
            if (_attributesArrayIndex == _attributesArray.Length)
            {
                AttributeInfo[] t = new AttributeInfo[_attributesArrayIndex * 2];
                System.Array.Copy(_attributesArray, 0, t, 0, _attributesArrayIndex);
                _attributesArray = t;
            }

            _attributesArray[_attributesArrayIndex].namespaceURI = namespaceURI;
            _attributesArray[_attributesArrayIndex].prefix = prefix;
            _attributesArray[_attributesArrayIndex].localName = localName;
            // The caller's array is stored by reference, not copied, so its contents must stay
            // unchanged until the start tag is flushed.
            _attributesArray[_attributesArrayIndex].characters = value;
            _attributesArray[_attributesArrayIndex].algorithmURI = null;
            _attributesArray[_attributesArrayIndex].algorithmID = -1;
            _attributesArray[_attributesArrayIndex].algorithmData = null;
            _attributesArrayIndex++;
        }


        /// <summary>
        /// Buffers an attribute whose value is an object to be written by an encoding algorithm
        /// instead of as text; characters is null, so the flush takes the algorithm branch for it.
        /// </summary>
        public void writeAttributeData(System.String prefix,
                                               System.String namespaceURI,
                                               System.String localName,
                                               System.String algorithmURI,
                                               int algorithmID,
                                               System.Object data)
        {
            if (!_inStartElement)
            {
                throw new System.SystemException(CommonResourceBundle.GetString("message_attributeWritingNotAllowed"));
            }

            if (namespaceURI != null && namespaceURI.Equals("http://www.w3.org/2000/xmlns/"))
                return;

            // Store attribute if necessary
            if (_attributesArrayIndex == _attributesArray.Length)
            {
                AttributeInfo[] t = new AttributeInfo[_attributesArrayIndex * 2];
                System.Array.Copy(_attributesArray, 0, t, 0, _attributesArrayIndex);
                _attributesArray = t;
            }

            _attributesArray[_attributesArrayIndex].namespaceURI = namespaceURI;
            _attributesArray[_attributesArrayIndex].prefix = prefix;
            _attributesArray[_attributesArrayIndex].localName = localName;
            _attributesArray[_attributesArrayIndex].characters = null;
            _attributesArray[_attributesArrayIndex].algorithmURI = algorithmURI;
            _attributesArray[_attributesArrayIndex].algorithmID = algorithmID;
            _attributesArray[_attributesArrayIndex].algorithmData = data;
            _attributesArrayIndex++;
        }


        /// <summary> Writes a namespace declaration to the output. When called,
        /// this method guarantees the prefix->uri mapping.
        /// </summary>
        public void writeNamespace(System.String prefix, System.String namespaceURI)
        {
            // A null prefix or URI is rejected before any lookup.
            if (namespaceURI == null || prefix == null)
            {
                throw new System.ArgumentNullException();
            }

            // If it is the default namespace
            if (prefix == null ||
                prefix.Length == 0 || prefix.Equals("xmlns"))
            {
                // If already declared on this start tag, ignore the request
                if (isDeclared(System.String.Empty, namespaceURI))
                    return;

                writeDefaultNamespace(namespaceURI);
                return;
            }

            // Has it already been declared on this start tag? A binding made by setPrefix, or one
            // declared by an outer element, is no declaration here.
            if (isDeclared(prefix, namespaceURI))
                return;

            // Not allowed outside start and end element tags or in doc type
            if (!_inStartElement)
            {
                throw new System.SystemException(CommonResourceBundle.GetString("message_attributeWritingNotAllowed"));
            }

            // Create namespace attributes
            if (_namespacesArrayIndex == _namespacesArray.Length)
            {
                System.String[] t = new System.String[_namespacesArrayIndex * 2];
                System.Array.Copy(_namespacesArray, 0, t, 0, _namespacesArrayIndex);
                _namespacesArray = t;
            }

            _namespacesArray[_namespacesArrayIndex++] = prefix;
            _namespacesArray[_namespacesArrayIndex++] = namespaceURI;

            // Always save at least a prefix environment
            setPrefix(prefix, namespaceURI);
        }


        /// <summary> True when the pending start tag already declares the prefix as the URI.</summary>
        private bool isDeclared(System.String prefix, System.String namespaceURI)
        {
            for (int i = 0; i < _namespacesArrayIndex; i += 2)
            {
                if (_namespacesArray[i] == prefix && _namespacesArray[i + 1] == namespaceURI)
                    return true;
            }
            return false;
        }


        /// <summary> Writes a default namespace to the output. When called,
        /// this method guarantees the prefix->uri mapping.
        /// </summary>
        public void writeDefaultNamespace(System.String namespaceURI)
        {
            // The default namespace is written with no check for an existing binding, unlike
            // writeNamespace.
            if (namespaceURI == null)
            {
                throw new System.ArgumentNullException();
            }

            // Not allowed outside start and end element tags or in doc type
            if (!_inStartElement)
            {
                throw new System.SystemException(CommonResourceBundle.GetString("message_attributeWritingNotAllowed"));
            }

            // Create default namespace attribute
            if (_namespacesArrayIndex == _namespacesArray.Length)
            {
                System.String[] t = new System.String[_namespacesArrayIndex * 2];
                System.Array.Copy(_namespacesArray, 0, t, 0, _namespacesArrayIndex);
                _namespacesArray = t;
            }

            _namespacesArray[_namespacesArrayIndex++] = System.String.Empty;
            _namespacesArray[_namespacesArrayIndex++] = namespaceURI;

            // Always save at least a prefix environment
            setPrefix(System.String.Empty, namespaceURI);
        }


        /// <summary> Writes an XML comment with the given text.</summary>
        public void writeComment(System.String data)
        {
            try
            {
                // true asks the flush to end the attribute list of a pending start tag before this
                // non-element item is encoded.
                encodeTerminationAndCurrentElement(true);

                encodeComment(data.ToCharArray(),
                              0, data.Length);
            }
            catch (System.IO.IOException e)
            {
                throw new System.Xml.XmlException(e.Message, e);
            }
        }


        /// <summary> Writes a processing instruction
        /// </summary>
        public void writeProcessingInstruction(System.String target)
        {
            writeProcessingInstruction(target, System.String.Empty);
        }


        /// <summary> Writes a processing instruction
        /// </summary>
        public void writeProcessingInstruction(System.String target, System.String data)
        {
            try
            {
                encodeTerminationAndCurrentElement(true);

                encodeProcessingInstruction(target, data);
            }
            catch (System.IO.IOException e)
            {
                throw new System.Xml.XmlException(e.Message, e);
            }
        }


        /// <summary> Writes a CDATA section</summary>
        public void writeCData(System.String data)
        {
            try
            {
                // The text is copied out of the string before any flushing, then encoded as a
                // CDATA section through the built-in algorithm path.
                char[] ch = data.ToCharArray();
                // As in writeCharacters, an empty section writes nothing: the format has no empty
                // chunk.
                if (ch.Length == 0)
                    return;

                encodeTerminationAndCurrentElement(true);

                // CDATA section's are encoded as CIIcharAlgorithm
                encodeCIIBuiltInAlgorithmDataAsCDATA(ch, 0, ch.Length);
            }
            catch (System.IO.IOException e)
            {
                throw new System.Xml.XmlException(e.Message, e);
            }
        }


        /// <summary> Writes a DTD section. This string represents the entire doctypedecl production from the XML 1.0 specification.</summary>
        public void writeDTD(System.String dtd)
        {
            throw new System.NotSupportedException(CommonResourceBundle.GetString("message_notImplemented"));
        }


        /// <summary> Writes an EntityRef</summary>
        public void writeEntityRef(System.String name)
        {
            throw new System.NotSupportedException(CommonResourceBundle.GetString("message_notImplemented"));
        }


        /// <summary> Writes a character to the output</summary>
        public void writeCharacters(System.String text)
        {
            try
            {
                int length = text.Length;
                // An empty string writes nothing and leaves a pending start tag pending.
                if (length == 0)
                    return;

                // Copy to the local character buffer if it fits
                if (length < _charBuffer.Length)
                {
                    encodeTerminationAndCurrentElement(true);

                    text.CopyTo(0, _charBuffer, 0, length);
                    encodeCharacters(_charBuffer, 0, length);
                }
                else
                {
                    encodeTerminationAndCurrentElement(true);

                    // Have to clone
                    char[] ch = text.ToCharArray();
                    // ToCharArray already produced a fresh array owned by this call, so the
                    // no-clone encoder can keep it.
                    encodeCharactersNoClone(ch, 0, length);
                }
            }
            catch (System.IO.IOException e)
            {
                throw new System.Xml.XmlException(e.Message, e);
            }
        }


        /// <summary> Write text to the output.</summary>
        public void writeCharacters(char[] text, int start, int len)
        {
            try
            {
                // Zero length returns before the flush, so a pending start tag stays pending.
                if (len == 0)
                    return;

                encodeTerminationAndCurrentElement(true);

                encodeCharacters(text, start, len);
            }
            catch (System.IO.IOException e)
            {
                throw new System.Xml.XmlException(e.Message, e);
            }
        }


        /// <summary> Gets the prefix the uri is bound to</summary>
        public System.String getPrefix(System.String uri)
        {
            // Delegates to the scope manager, which searches from the newest binding, so an inner
            // rebinding hides outer ones. The XML namespace is always bound to xml.
            if (uri == EncodingConstants.XML_NAMESPACE_NAME)
                return EncodingConstants.XML_NAMESPACE_PREFIX;
            return GetPrefix(uri);
        }


        /// <summary> Binds a prefix to a URI in the current scope.</summary>
        public void setPrefix(System.String prefix, System.String uri)
        {
            // Create an element with a new namespace context if none present
            if (_stackCount > -1 && !_nsSupportContextStack[_stackCount])
            {
                PushScope();
                _nsSupportContextStack[_stackCount] = true;
            }

            // Only records the binding used for lookups; nothing is written to the output, unlike
            // writeNamespace.
            _nsContext.AddNamespace(prefix, uri);
        }


        public void setDefaultNamespace(System.String uri)
        {
            // Binds the empty prefix for lookups only; no declaration is buffered.
            setPrefix(System.String.Empty, uri);
        }


        public void setEncoding(System.String encoding)
        {
            _encoding = encoding;
        }


        // Scope management routines

        /// <summary> Push a new namespace scope.
        /// </summary>
        public void PushScope()
        {
            // Calling these two directly leaves _nsSupportContextStack unaware of the scope, so
            // element ends may pop the wrong one.
            _nsContext.PushScope();
        }


        /// <summary> Pop a namespace scope.
        /// </summary>
        public void PopScope()
        {
            _nsContext.PopScope();
        }


        /// <summary> Returns the URI for a prefix.
        ///
        /// </summary>
        /// <param name="prefix">- A prefix to look up.  Use "" for the default prefix.
        ///
        /// </param>
        /// <returns>A URI, or null if there is no defined uri for the prefix
        /// </returns>
        public System.String GetNamespaceURI(System.String prefix)
        {
            // Returns the URI of the most recent binding of the prefix.
            return _nsContext.LookupNamespace(prefix);
        }


        /// <summary> Returns the prefix for a uri.
        ///
        /// </summary>
        /// <param name="uri">The uri to look up.
        ///
        /// </param>
        /// <returns>The prefix for the uri, or null if there is no prefix defined
        /// for it.
        /// </returns>
        public System.String GetPrefix(System.String namespaceURI)
        {
            // Returns the prefix of the most recent binding of the URI, or null when none exists.
            return _nsContext.LookupPrefix(namespaceURI);
        }


        /// <summary> Octets are encoded within the XML as a base64Binary element content or
        /// attribute value.
        /// </summary>
        public void writeOctets(byte[] b, int start, int len)
        {
            try
            {
                // A zero length writes nothing and does not flush a pending start tag.
                if (len == 0)
                    return;

                encodeTerminationAndCurrentElement(true);

                // Algorithm index 1 is the slot holding base64EncodingAlgorithm in
                // BuiltInEncodingAlgorithmFactory.table.
                encodeCIIOctetAlgorithmData(EncodingAlgorithmIndexes.BASE64, b, start, len);
            }
            catch (System.IO.IOException e)
            {
                throw new System.Xml.XmlException(e.Message, e);
            }
        }


        /// <summary> Octets are encoded within the XML as a HEX element content or
        /// attribute value.
        /// </summary>
        public void writeOctetsHex(byte[] b, int start, int len)
        {
            try
            {
                if (len == 0)
                    return;

                encodeTerminationAndCurrentElement(true);

                // Index 0 is the slot holding hexadecimalEncodingAlgorithm in that table.
                encodeCIIOctetAlgorithmData(EncodingAlgorithmIndexes.HEXADECIMAL, b, start, len);
            }
            catch (System.IO.IOException e)
            {
                throw new System.Xml.XmlException(e.Message, e);
            }
        }


        /// <summary> Data is encoded within the XML according to the built-in FI algorithm identified.</summary>
        public void writeData(int id, System.Object value, int start, int len)
        {
            try
            {
                if (len == 0)
                    return;

                encodeTerminationAndCurrentElement(true);

                // The caller's id is passed through unchanged to select the built-in algorithm.
                encodeCIIBuiltInAlgorithmData(id, value, start, len);
            }
            catch (System.IO.IOException e)
            {
                throw new System.Xml.XmlException(e.Message, e);
            }
        }


        /// <summary>
        /// Keeps every binding as consecutive prefix and URI entries in one array; a scope is just
        /// the array length saved when it was pushed, so popping truncates back to that length.
        /// </summary>
        internal class NamespaceScopeManager
        {
            internal System.String[] _namespaceArray = new System.String[64];
            internal int _namespaceArrayIndex = 0;
            internal Stack<int> _indexStack = new Stack<int>();

            public void AddNamespace(System.String prefix, System.String uri)
            {
                // The index is always even and capacity starts at 64 and doubles, so both entries
                // of a pair always fit after this check.
                if (_namespaceArrayIndex >= _namespaceArray.Length)
                {
                    System.String[] t = new System.String[_namespaceArrayIndex * 2];
                    System.Array.Copy(_namespaceArray, t, _namespaceArrayIndex);
                    _namespaceArray = t;
                }

                _namespaceArray[_namespaceArrayIndex++] = prefix;
                _namespaceArray[_namespaceArrayIndex++] = uri;
            }

            public System.String LookupPrefix(System.String uri)
            {
                // Starts at the newest URI entry (odd index) and steps by pairs; string ==
                // compares contents. For entries a,u1,b,u1 it finds index 3 first and returns b;
                // an empty array gives i = -1 and null.
                for (int i = _namespaceArrayIndex - 1; i > 0; i -= 2)
                {
                    if (_namespaceArray[i] == uri)
                        return _namespaceArray[i - 1];
                }

                return null;
            }

            public System.String LookupNamespace(System.String prefix)
            {
                // Starts at the newest prefix entry (even index), so the innermost binding of a
                // prefix wins.
                for (int i = _namespaceArrayIndex - 2; i >= 0; i -= 2)
                {
                    if (_namespaceArray[i] == prefix)
                        return _namespaceArray[i + 1];
                }

                return null;
            }

            public void PushScope()
            {
                // Saves the current length; bindings added after this belong to the new scope.
                _indexStack.Push(_namespaceArrayIndex);
            }

            public void PopScope()
            {
                // Pop on an empty stack throws InvalidOperationException; released entries are set
                // to null so their strings are no longer referenced.
                int stackTop = _indexStack.Pop();
                for (int i = stackTop; i < _namespaceArrayIndex; i++)
                    _namespaceArray[i] = null;
                _namespaceArrayIndex = stackTop;
            }

            public void Clear()
            {
                // Drops every saved scope and binding, returning to the state of a new instance.
                _indexStack.Clear();
                for (int i = 0; i < _namespaceArrayIndex; i++)
                    _namespaceArray[i] = null;
                _namespaceArrayIndex = 0;
            }
        }

        /// <summary> Encodes any cached information for the current start element and
        /// encodes a termination afterwards (if indicated)
        /// </summary>
        internal void encodeTerminationAndCurrentElement(bool terminateAfter)
        {
            // Called before every child item and end tag; when no start tag is pending only the
            // initial termination is written.
            try
            {
                // Encode initial termination
                encodeTermination();

                if (_inStartElement)
                {
                    // _b accumulates bit values for the element's first byte and is written as
                    // part of encoding the element name.
                    _b = 0;
                    // Flags already 0

                    if (_attributesArrayIndex > 0)
                    {
                        // The attribute flag is set only when at least one attribute is buffered.
                        _b |= EncodingConstants.ELEMENT_ATTRIBUTE_FLAG;
                    }
                    if (_namespacesArrayIndex > 0)
                    {
                        // When declarations exist they go first: a byte built from _b and the
                        // namespaces flag, then each pair, then the terminator, and _b is cleared
                        // before the element name is encoded.
                        write(_b | EncodingConstants.ELEMENT_NAMESPACES_FLAG);
                        // C# evaluates arguments left to right, so the two increments read prefix
                        // and then URI of each pair.
                        for (int i = 0; i < _namespacesArrayIndex; /*i inc twice*/)
                        {
                            // Write prefix and namespace name
                            encodeNamespaceAttribute(_namespacesArray[i++], _namespacesArray[i++]);
                        }
                        // Emptying the declaration buffer here keeps these declarations from being
                        // written again with the next element.
                        _namespacesArrayIndex = 0;
                        write(EncodingConstants.TERMINATOR);
                        _b = 0;
                    }

                    encodeElementQualifiedNameOnThirdBit(_currentUri, _currentPrefix, _currentLocalName);
                    for (int i = 0; i < _attributesArrayIndex; i++)
                    {
                        encodeAttributeQualifiedNameOnSecondBit(_attributesArray[i].namespaceURI,
                                                                _attributesArray[i].prefix,
                                                                _attributesArray[i].localName);

                        // A non-null algorithmData selects the algorithm encoding; it is cleared
                        // afterwards so the reused slot does not keep the object.
                        if (_attributesArray[i].algorithmData != null)
                        {
                            encodeNonIdentifyingStringOnFirstBit(
                                _attributesArray[i].algorithmURI,
                                _attributesArray[i].algorithmID,
                                _attributesArray[i].algorithmData);

                            _attributesArray[i].algorithmData = null;
                        }
                        else
                        {
                            char[] ch = _attributesArray[i].characters;
                            // Releases the caller's array held since writeAttribute.
                            _attributesArray[i].characters = null;

                            // Only values strictly shorter than the size constraint are offered to
                            // the attribute value table; with a constraint of 7, a 3-char value is
                            // added and a 7-char value is not.
                            bool addToTable = ch.Length < attributeValueSizeConstraint;
                            encodeNonIdentifyingStringOnFirstBit(
                                ch, 0, ch.Length, _v.attributeValue, addToTable, false);
                        }

                        // special case, so do here
                        _b = EncodingConstants.TERMINATOR;

                        _terminate = true;
                    }
                    // All buffered attributes are written, so the buffer starts empty for the next
                    // element.
                    _attributesArrayIndex = 0;

                    // OK, written the start element this (note: endElement does NOT write a
                    // termination for element contents by default - this must be explictly coded)
                    _inStartElement = false;

                    // Write out an end tag if needed
                    if (_isEmptyElement)
                    {
                        // An empty element is closed right after its start tag, and its depth slot
                        // and any scope it pushed are released here instead of in writeEndElement.
                        encodeElementTermination();

                        if (_nsSupportContextStack[_stackCount--])
                            PopScope();

                        _isEmptyElement = false;
                    }

                    // Only non-element items ask for this extra termination; element starts and
                    // end tags pass false.
                    if (terminateAfter)
                    {
                        /* Need to terminate attributes, but no item or element term
                         * (since this is new item start */
                        encodeTermination();
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                // IOExceptions from the stream reach callers as XmlException.
                throw new System.Xml.XmlException(e.Message, e);
            }
        }
    }
}
