/*
 * Exposes a binary-encoded document through the XmlReader API by wrapping a StAXDocumentParser
 * that does the actual decoding. Read pulls the parser's next event, and RefreshReaderState maps
 * it into this reader's node type, qualified name, depth offset and cached value, which the
 * properties then report. Attribute navigation never advances the parser: it only sets
 * _currentAttributeIndex, swaps _qName and raises the depth, and MoveToElement or the next Read
 * restores the element view. Typed and binary reads first use any object the parser has already
 * decoded, fall back to parsing the text, and then call Read to step past the consumed text node.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using Sysalin.FastInfoset;

namespace Sysalin.FastInfoset
{
    //Need to derive from XmlReader to take advantage of conformance checking in XmlValidatingReader.
    public class XmlFastInfosetReader : XmlReader
    {
        // parser events
        private const int START_ELEMENT = XMLStreamConstants.START_ELEMENT;
        /// <summary>
        /// These codes double as indexes into _eventNodeTypeMap and must match the event codes the
        /// parser returns from next and holds in _eventType, so renumbering any of them breaks the
        /// mapping in RefreshReaderState.
        /// </summary>
        private const int END_ELEMENT = XMLStreamConstants.END_ELEMENT;
        private const int PROCESSING_INSTRUCTION = XMLStreamConstants.PROCESSING_INSTRUCTION;
        private const int CHARACTERS = XMLStreamConstants.CHARACTERS;
        private const int COMMENT = XMLStreamConstants.COMMENT;
        private const int START_DOCUMENT = XMLStreamConstants.START_DOCUMENT;
        private const int END_DOCUMENT = XMLStreamConstants.END_DOCUMENT;
        private const int ENTITY_REFERENCE = XMLStreamConstants.ENTITY_REFERENCE;
        private const int ATTRIBUTE = XMLStreamConstants.ATTRIBUTE;
        private const int DTD = XMLStreamConstants.DTD;
        private const int CDATA = XMLStreamConstants.CDATA;
        private const int SPACE = XMLStreamConstants.SPACE;

        /// <summary>
        /// Holds all decoding state. Init creates it once, and later Init calls only rebind it to a
        /// new stream, so limits and vocabulary set on it carry over to the next document.
        /// </summary>
        private StAXDocumentParser _internalParser;
        private Stream _input;
        /// <summary>
        /// Name reported by LocalName, Prefix, NamespaceURI and Name: the element name, the
        /// attribute name while positioned on an attribute, the PI target, or _emptyQName after a
        /// reset or at the end of the document.
        /// </summary>
        private QualifiedName _qName;
        private XmlNodeType _nodeType;
        /// <summary>
        /// Added to the parser's _stackCount in Depth: 0 for start tags, 1 for end tags, text-like
        /// nodes, PIs and attributes, and 2 for an attribute's value node. With _stackCount 3, an
        /// element reports 3, its attribute 4 and that attribute's value 5.
        /// </summary>
        private int _depthIncrement;
        private ReadState _readState;
        /// <summary>
        /// Lazily decoded value of the current node, either an algorithm-decoded object such as a
        /// typed array or byte[], or the text string. Every state refresh clears it so that Data
        /// recomputes it for the new node.
        /// </summary>
        private object _data;
        private XmlNameTable _nameTable;
        /// <summary>
        /// Decoded bytes of the current binary node, kept across successive ReadContentAsBase64 or
        /// ReadContentAsBinHex calls, with _blockOffset counting how many have already been copied
        /// out. Null means the next call must decode a new node.
        /// </summary>
        private byte[] _base64Block;
        private int _blockOffset;

        // Public construction methods

        /// <summary>
        /// Create a new XmlFastInfosetReader from the specified stream.
        /// </summary>
        /// <param name='input'>The Stream to read from.</param>
        static public XmlReader Create(Stream input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // Goes through the constructor chain that creates a fresh NameTable and passes
            // closeInput false, so Close leaves this stream open.
            return new XmlFastInfosetReader(input);
        }

        /// <summary>
        /// Create a new XmlFastInfosetReader from the specified stream with
        /// the specified settings.
        /// </summary>
        /// <param name="input">The Stream to read from.</param>
        /// <param name="settings">The XmlReaderSettings to use. The associated XmlNameTable will
        /// be used in subsequent XmlFastInfosetReader.Create method calls.</param>
        static public XmlReader Create(Stream input, XmlReaderSettings settings)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            if (settings == null) 
            {
                settings = new XmlReaderSettings();
            }

            XmlReader baseReader;
            // Only the settings' NameTable and CloseInput reach this reader. A null NameTable is
            // accepted because Init then creates a new one.
            baseReader = new XmlFastInfosetReader(input, settings.NameTable, settings.CloseInput);
            if (settings.ValidationType != ValidationType.None)
            {
                // XmlReader.Create(XmlReader, settings) wraps this reader in the framework's
                // validating reader. Without a validation type the raw reader is returned, and no
                // schema or DTD checks take place.
                return XmlReader.Create(baseReader, settings);
            }
            return baseReader;
        }

        /// <summary>
        /// Create a new XmlFastInfosetReader from the specified file with
        /// the specified settings.
        /// </summary>
        /// <param name="inputFileName">The path for the file containing the xml data.</param> 
        /// <param name="settings">The XmlReaderSettings to use. The associated XmlNameTable will
        /// be used in subsequent XmlFastInfosetReader.Create method calls.</param>
        static public XmlReader Create(String inputFileName, XmlReaderSettings settings)
        {
            if (inputFileName == null)
            {
                throw new ArgumentNullException("inputFileName");
            }

            if (settings == null) 
            {
                settings = new XmlReaderSettings();
            }

            // FileMode.Open makes a missing file throw here, before any reader exists. On success
            // the reader owns the stream, which it opened itself, and its Close closes it whatever
            // settings.CloseInput says.
            FileStream fs = new FileStream(inputFileName, FileMode.Open);

            try
            {
                settings = settings.Clone();
                settings.CloseInput = true;
                return XmlFastInfosetReader.Create(fs, settings);
            }
            catch
            {
                // If construction throws, the stream is closed before the exception is rethrown,
                // so a failed Create leaves no open handle.
                fs.Close();
                throw;
            }
        }

        /// <summary>
        /// Create a new XmlFastInfosetReader from the specified file.
        /// </summary>
        /// <param name='inputFileName'>The path for the file containing the xml data.</param>
        static public XmlReader Create(String inputFileName)
        {
            if (inputFileName == null)
            {
                throw new ArgumentNullException("inputFileName");
            }

            // The reader is built with closeInput true, so its Close closes the file it opened.
            FileStream fs = new FileStream(inputFileName, FileMode.Open);

            try
            {
                return new XmlFastInfosetReader(fs, true);
            }
            catch
            {
                // Closes the file only on a failed construction. After a successful one the stream
                // stays with the reader.
                fs.Close();
                throw;
            }
        }

        // public constructors
        public XmlFastInfosetReader(Stream input)
            : this(input, new System.Xml.NameTable())
        {
        }


        public XmlFastInfosetReader(Stream input, XmlNameTable nameTable)
            : this(input, nameTable, false /*closeInput*/)
        {
        }

        public XmlFastInfosetReader(Stream input, bool closeInput)
            : this(input, new System.Xml.NameTable(), closeInput)
        {
        }



        /// <summary>
        /// Index of the current attribute in the avl.
        /// -1 when the reader is not on an attribute.
        /// </summary>
        private int _currentAttributeIndex = -1;

        /// <summary>
        /// Text of the current node. Only used when the node type
        /// is not Text.
        ///</summary>
        private string _dataAsString = String.Empty;

        /// <summary>
        /// Every constructor overwrites this through the three-argument form. Close closes _input
        /// only while it is true.
        /// </summary>
        private bool _closeInput = true;

        // maps parser event to XmlNodeType
        private readonly XmlNodeType[] _eventNodeTypeMap = {
        XmlNodeType.Element,               //START_ELEMENT = 0
        XmlNodeType.EndElement,                //END_ELEMENT = 1,
        XmlNodeType.ProcessingInstruction, //PI = 2,
        XmlNodeType.Text,                  //CHARACTERS = 3
        XmlNodeType.Comment,               //COMMENT = 4
        XmlNodeType.Document,              //START_DOCUMENT = 5,
        XmlNodeType.None,                  //END_DOCUMENT = 6,
        XmlNodeType.EntityReference,       //ENTITY_REFERENCE = 7,
        XmlNodeType.Attribute,             //ATTRIBUTE = 8
        XmlNodeType.DocumentType,          //DTD = 9
        XmlNodeType.CDATA,                 //CDATA = 10
        XmlNodeType.Whitespace,            //SPACE = 11
                };

        // public constructors
        public XmlFastInfosetReader(Stream input, XmlNameTable nameTable, bool closeInput)
        {
            // Every other constructor funnels here. The parameterless one passes a null stream and
            // a null name table, so Init builds a fresh NameTable and a parser without input until
            // Init is called again with a stream.
            _closeInput = closeInput;
            Init(input, nameTable);
        }

        /// <summary>
        /// Uninitialized reader.
        /// Create uninitialized reader but with correct
        /// default settings
        /// </summary>
        public XmlFastInfosetReader()
            : this (
                null /*input*/,
                null /*NameTable*/,
                false /*closeInput*/
            ) 
        {}
        

        public void Init(Stream input)
        {
            // Passing null makes Init allocate a new NameTable, so names atomized for an earlier
            // document are not shared with this one.
            Init(input, null);
        }

        /// <summary>
        /// The first call creates the parser bound to the stream and name table. Later calls only
        /// swap the parser's input stream, so a name table passed on a later call is stored in
        /// _nameTable and reported by NameTable, but the existing parser is not given it.
        /// </summary>
        public virtual void Init(Stream input, XmlNameTable nameTable)
        {
            _input = input;
            if (nameTable != null)
            {
                _nameTable = nameTable;
            }
            else
            {
                _nameTable = new System.Xml.NameTable();
            }

            if (_internalParser == null)
            {
                _internalParser = new StAXDocumentParser(input, _nameTable);
            }
            else
            {
                _internalParser.setInputStream(input);
            }
        }


        public void Clear()
        {
            // Drops the stream reference and returns both reader and parser to their initial
            // state. Reading again needs Init with a stream.
            _input = null;
            ResetState();
        }

        public override int AttributeCount
        {
            // Delegates to the parser, so it reflects the attributes of the parser's current
            // event, also while the reader sits on an attribute or on its value node.
            get { return _internalParser.getAttributeCount(); }
        }

        public override string BaseURI
        {
            get { return String.Empty; }
        }


        public override bool CanReadBinaryContent
        {
            get { return true; }
        }

        public override bool CanResolveEntity
        {
            // No entities exist to resolve, so ResolveEntity throws NotSupportedException.
            get { return false; }
        }


        /// Returns node data as a object. This will be
        /// attribute or text data.
        internal object Data
        {
            // Returns the cached _data if set. For an attribute it decodes through
            // ReadAttributeValue, which also turns the node into Text. Otherwise it prefers
            // algorithm-encoded content converted to an object, such as a numeric array, and falls
            // back to the text string. An algorithm object leaves _dataAsString null, so Value
            // later fetches the text from the parser.
            get
            {
                // return object data if it already exists.
                if (_data != null)
                {
                    return _data;
                }

                // if node is an attribute
                if (_currentAttributeIndex >= 0)
                {
                    // decode it first, just to be safe
                    if (_nodeType == XmlNodeType.Attribute)
                    {
                        // Decoding fills _data and _dataAsString and switches _nodeType to Text
                        // with depth increment 2. Once on the value node this branch is skipped,
                        // and only the cache is returned.
                        ReadAttributeValue();
                    }
                    // For an attribute without algorithm data this stays null, because
                    // ReadAttributeValue sets _data only from decoded algorithm data. ReadBase64
                    // and the typed reads then fall back to Value.
                    return _data;
                }

                if (_internalParser.getTextAlgorithmBytes() != null)
                {
                    // Binary or typed content, such as integer or base64 data, arrives here
                    // already converted to its object form, and the string form is left for Value
                    // to fetch.
                    _data = _internalParser.convertEncodingAlgorithmDataToObject();
                }
                else if (_internalParser.hasText())
                {
                    _dataAsString = _internalParser.getText();
                    _data = _dataAsString;
                    // Text found through Data marks the node as having a value even if the
                    // parser's hasValue said otherwise.
                    _hasValue = true;
                }
                else
                {
                    // No text and no algorithm data: _data stays null, and Value returns empty
                    // when HasValue is false.
                    _dataAsString = String.Empty;
                }
                return _data;
            }
        }

        public override int Depth
        {
            // Example: on a text node (_depthIncrement 1) with _stackCount 2, Depth is 3.
            get { return _internalParser._stackCount + _depthIncrement; }
        }


        /// <summary>
        /// True if the Close method should close the input.
        /// </summary>
        public bool CloseInput
        {
            set
            {
                _closeInput = value;
            }
            get
            {
                return _closeInput;
            }
        }

        public override bool EOF
        {
            // True once the parser reports no further events. It does not consult _readState, so
            // it can differ from ReadState after Close or an error.
            get { return !_internalParser.hasNext(); }
        }

        private bool _hasValue = false;
        /// <summary>
        /// True if the node has a value.
        /// only attribute and text nodes have values
        /// </summary>
        public override bool HasValue
        {
            // Set from the parser in RefreshReaderState, forced true by MoveToAttribute, and set
            // by Data when it finds text.
            get { return _hasValue; }
        }

        public override bool IsDefault
        {
            get { return false; }
        }

        public override bool IsEmptyElement
        {
            // Always false, so every element is followed by an EndElement node, and the
            // empty-element shortcut in ReadElementContentAs is never taken.
            get { return false; }
        }

        public override string LocalName
        {
            get { return _qName.localName; }
        }

        public int MaxNodeContentLength
        {
            // The limit is kept in the parser, not in this reader, so it persists across Init
            // calls that reuse the parser.
            get { return _internalParser.getMaxBlockLength(); }
            set { _internalParser.setMaxBlockLength(value); }
        }

        public int MaxDepth
        {
            // Also stored in the parser and kept when Init rebinds the stream.
            get { return _internalParser.getMaxDepth(); }
            set { _internalParser.setMaxDepth(value); }
        }

        public override string Name
        {
            // The qualified name builds its string form using _nameTable.
            get { return _qName.getQNameString(_nameTable); }
        }

        public override string NamespaceURI
        {
            get { return _qName.namespaceName; }
        }

        public override XmlNameTable NameTable
        {
            get { return _nameTable; }
        }

        /// <summary>
        /// Get the type of the current node.
        /// </summary>
        public override XmlNodeType NodeType
        {
            get { return _nodeType; }
        }

        public override string Prefix
        {
            get { return _qName.prefix; }
        }

        public override char QuoteChar
        {
            // Always a double quote, because the binary encoding carries no quote character to
            // report.
            get { return '\"'; }
        }

        public override ReadState ReadState
        {
            get { return _readState; }
        }
        public override string this[int i]
        {
            // Index and name lookups read the parser's attribute text for the current element and
            // do not move the reader or change NodeType.
            get { return _internalParser.getAttributeText(i); }
        }

        public override string this[string name, string namespaceURI]
        {
            get { return _internalParser.getAttributeText(namespaceURI, name); }
        }

        public override string this[string name]
        {
            get { return GetAttribute(name); }
        }

        public override string Value
        {
            // Returns empty when the node has no value. Otherwise it uses the cached string,
            // decodes an attribute through ReadAttributeValue, or fetches the parser's text and
            // caches it, mapping null text to empty.
            get
            {
                if (!_hasValue)
                {
                    return String.Empty;
                }

                if (_dataAsString != null)
                {
                    return _dataAsString;
                }

                // Reached on an attribute just after MoveToAttribute cleared _dataAsString.
                // Decoding here also moves the node type to Text, so reading Value changes
                // NodeType as a side effect.
                if (_currentAttributeIndex >= 0)
                {
                    ReadAttributeValue();
                    return _dataAsString;
                }

                // Fetched even when Data produced an algorithm object, since that path leaves
                // _dataAsString null. The text form is then cached for later calls.
                _dataAsString = _internalParser.getText();
                if (_dataAsString == null)
                {
                    _dataAsString = String.Empty;
                }
                return _dataAsString;
            }
        }

        public override string XmlLang
        {
            // Answered by the parser's getURI with the string xml:lang as the key, the same lookup
            // LookupNamespace uses for prefixes.
            get { return _internalParser.getURI("xml:lang"); }
        }

        public override XmlSpace XmlSpace
        {
            get
            {
                // The comparison lowercases first, so Preserve and PRESERVE both map to
                // XmlSpace.Preserve. An unrecognized value, like a missing one, yields None.
                string space = _internalParser.getURI("xml:space");

                if (space == null)
                {
                    return XmlSpace.None;
                }
                else if (space.ToLower() == "preserve")
                {
                    return XmlSpace.Preserve;
                }
                else if (space.ToLower() == "default")
                {
                    return XmlSpace.Default;
                }
                else
                {
                    return XmlSpace.None;
                }
            }
        }

        /// <summary>
        /// Adds the standard XML prefixes and namespaces to the NameTable.
        /// Derived classes can override this method to add additional entries.
        /// </summary>
        protected virtual void InitializeNameTable()
        {
            // NameTable.Add returns the existing instance for a string already present, so calling
            // this more than once adds nothing twice.
            _nameTable.Add("xml");
            _nameTable.Add("xml:space");
            _nameTable.Add("default");
            _nameTable.Add("preserve");
            _nameTable.Add("xmlns");
        }

        /// <summary>
        /// Stop the current parsing and close the underlying input source.
        /// </summary>
        public override void Close()
        {
            // A second call finds ReadState.Closed and does nothing. The parser is not reset here,
            // and only the read state records the closing.
            if (_readState != ReadState.Closed)
            {
                _readState = ReadState.Closed;
                if (_closeInput)
                {
                    // Closes the stream only when this reader was told it owns it. The Create
                    // overloads that take a Stream without settings leave it to the caller.
                    _input.Close();
                }
            }
        }

        /// <summary>
        /// get the value of an attributenode.
        /// </summary>
        /// <param name="i">the index of the attribute</param>
        /// <returns>return the value of the attribute</returns>
        public override string GetAttribute(int i)
        {
            // Reads from the parser without moving the reader. The parser decides what an
            // out-of-range index does.
            return _internalParser.getAttributeText(i);
        }

        public override string GetAttribute(string name)
        {
            // Matches the qualified name, as MoveToAttribute(string) does.
            for (int i = 0; i < AttributeCount; ++i)
            {
                if (_internalParser.getAttributeName(i) == name)
                {
                    return _internalParser.getAttributeText(i);
                }
            }
            return null;
        }

        public override string GetAttribute(string name, string namespaceURI)
        {
            return _internalParser.getAttributeText(namespaceURI, name);
        }

        public override string LookupNamespace(string prefix)
        {
            // Prefix resolution is entirely the parser's. This reader keeps no namespace scope of
            // its own.
            return _internalParser.getURI(prefix);
        }

        /// <summary>
        /// Positions the reader on an attribute node
        /// </summary>
        /// <param name="i">the index of the attribute</param>
        public override void MoveToAttribute(int i)
        {
            // A valid index switches the reader's view to that attribute without advancing the
            // parser. An index of -1 restores the element view. Any other index throws.
            if (i < AttributeCount && i >= 0)
            {
                _currentAttributeIndex = i;
                _qName = _internalParser.getAttributeQName(i);

                // Attributes always report a value, even an empty one.
                _hasValue = true;
                _nodeType = XmlNodeType.Attribute;

                // have to decrement it back later
                _depthIncrement = 1;

                // Both caches are cleared so that Data and Value decode this attribute rather than
                // return the previous node's value. A null _dataAsString is what sends Value into
                // ReadAttributeValue. A binary read of another node is dropped.
                _data = null;
                _dataAsString = null;
                _base64Block = null;
            }
            else if (i == -1)
            {
                // restore it 
                _depthIncrement = 0;
                // RefreshReaderState rebuilds node type, name and caches from the parser's current
                // event, which is still the element, because attribute moves never advanced the
                // parser. The reader is no longer on an attribute.
                _currentAttributeIndex = -1;
                RefreshReaderState();
            }
            else
            {
                // Out-of-range indexes throw here, while the name-based overloads return false
                // instead.
                throw new ArgumentOutOfRangeException();
            }
        }

        public override bool MoveToAttribute(string name)
        {
            // A linear scan comparing the parser's full attribute name with an ordinal ==. The
            // first match wins, so a duplicated name resolves to the lower index.
            for (int i = 0; i < AttributeCount; ++i)
            {
                if (_internalParser.getAttributeName(i) == name)
                {
                    MoveToAttribute(i);
                    return true;
                }
            }
            return false;
        }

        public override bool MoveToAttribute(string name, string ns)
        {
            for (int i = 0; i < AttributeCount; ++i)
            {
                // Both local name and namespace must match exactly. A null ns matches only an
                // attribute whose namespace the parser reports as null, not an empty one.
                if (_internalParser.getAttributeLocalName(i) == name &&
                    _internalParser.getAttributeNamespace(i) == ns)
                {

                    MoveToAttribute(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Positions the reader to the element that contains the
        /// current attribute node. Does nothing if the current node
        /// is not an attribute
        /// </summary>
        /// <returns>True if the reader was
        /// positioned on an attribute and is now positioned on an element,
        /// otherwise false </returns>
        public override bool MoveToElement()
        {
            // Cannot move anywhere since we there is no
            // pointer to the current element
            if (_internalParser.getEventType() != XmlFastInfosetReader.START_ELEMENT)
            {
                // Succeeds only while the parser is on a start-element event. Because attribute
                // navigation never advanced the parser, refreshing restores the element's name and
                // node type.
                return false;
            }
            // Drops the attribute's extra depth level and the attribute index before the refresh.
            _depthIncrement = 0;
            _currentAttributeIndex = -1;
            RefreshReaderState();
            return true;
        }

        public override bool MoveToFirstAttribute()
        {
            // With no attributes the reader stays where it is and false is returned.
            if (AttributeCount > 0)
            {
                MoveToAttribute(0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Move to the next attribute belonging to the current element
        /// </summary>
        /// <returns>True if there was a next attribute, false otherwise</returns>
        public override bool MoveToNextAttribute()
        {
            // After Read, _currentAttributeIndex is -1, so the first call moves to index 0. With
            // three attributes, the calls land on 0, 1 and 2, and the fourth returns false and
            // leaves the reader on the last attribute.
            if (AttributeCount > 0 && _currentAttributeIndex + 1 < AttributeCount)
            {
                ++_currentAttributeIndex;
                MoveToAttribute(_currentAttributeIndex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decodes the attribute value and and moves the reader
        /// to Text node.
        /// </summary>
        /// <returns>true if there are no attributes to decode</returns>
        public override bool ReadAttributeValue()
        {
            // cannot check if the input is eid/eii since other data might
            // preceed it.
            if (_nodeType != XmlNodeType.Attribute)
            {
                // Valid only while on the attribute node itself. Once the node has turned into
                // Text, a second call returns false, which is how InternalReadContentAs leaves its
                // loop for attributes.
                return false;
            }
            // Guards the index before the parser is asked for attribute data.
            if (_currentAttributeIndex < 0 || _currentAttributeIndex > AttributeCount)
            {
                return false;
            }

            // Cleared first so that the fallback below runs when the decoded object is not a
            // string. For example, an int array leaves _data holding the array while _dataAsString
            // gets the textual form from the parser.
            _dataAsString = null;
            if (_internalParser.getAttributeData(_currentAttributeIndex) != null)
            {
                // Attribute values carrying algorithm data are decoded by the parser's attribute
                // holder into their object form, such as a typed array.
                _data = _internalParser._attributes.decodeAlgorithmData(_currentAttributeIndex);
                if (_data is string)
                {
                    _dataAsString = (string)_data;
                }
            }

            if (_dataAsString == null)
            {
                // Plain-text attributes, and algorithm data that decoded to a non-string, take
                // their string form from the parser's attribute text.
                _dataAsString = _internalParser.getAttributeText(_currentAttributeIndex);
            }

            // change from attribute node to text node
            _nodeType = System.Xml.XmlNodeType.Text;

            // shows that this node is not on the avl anymore. _nodetype says
            _depthIncrement = 2;

            // True means the value was decoded and the node is now Text. The parser position and
            // _currentAttributeIndex are unchanged, so later typed reads know they are inside an
            // attribute.
            return true;
        }

        public void ResetState()
        {
            // Returns the reader to the state before the first read: no attribute, empty name, no
            // cached value, node type None. The parser is reset too. Unlike Init, this keeps the
            // stream and the name table.
            _readState = ReadState.Initial;
            _currentAttributeIndex = -1;
            _qName = _emptyQName;
            _data = null;
            _dataAsString = null;
            _hasValue = false;
            _nodeType = XmlNodeType.None;
            _depthIncrement = 0;
            _internalParser.reset();
        }


        /* from Xml.base64 */

        /// <summary>
        /// Reads the contents of a base64 element.
        /// The entire contents of the element must be read at once.
        /// </summary>
        /// <returns>The byte[] of the base64 data</returns>
        public byte[] ReadBase64()
        {
            // if current node is the attrbute itself, move to content
            // this will have the effect tht ReadAttribueValue.  Other
            // text and cdata will go straight thgrough! 
            if (_nodeType == XmlNodeType.Element)
            {
                // On an element, steps into its content. A false Read means the document ended, so
                // there is nothing to decode.
                if (!Read())
                {
                    return null;
                }
            }

            // On an attribute, switches to its value node first so that Data and Value decode the
            // attribute.
            if (_nodeType == XmlNodeType.Attribute)
            {
                if (!ReadAttributeValue())
                {
                    return null;
                }
            }


            // Anything other than text or CDATA, such as an EndElement directly after the start
            // tag, yields null, which ReadContentAsBase64 treats as the end of the binary content.
            if (_nodeType != XmlNodeType.Text &&
                _nodeType != XmlNodeType.CDATA)
            {
                return null;
            }

            // if we already have contentsas data decode that
            byte[] base64Bytes = null;
            // Data is tried first because the parser may already hold the content decoded into a
            // byte array. Only otherwise is the text parsed as base64.
            Object desData = Data;
            if (desData is byte[])
            {
                base64Bytes = (byte[])desData;
            }
            else
            {
                String value = Value;
                if (value != null)
                {
                    try
                    {
                        base64Bytes = Convert.FromBase64String(value);
                    }
                    catch (FormatException e)
                    {
                        // A FormatException from malformed base64 text becomes an XmlException,
                        // keeping the original as the inner exception.
                        throw new XmlException(e.Message, e);
                    }
                }
            }

            // For element content the consumed text node is skipped so that the reader rests on
            // what follows, usually the EndElement. An attribute value is left in place, because
            // Read would leave the element and its attributes.
            if (_currentAttributeIndex < 0)
            {
                Read();
            }

            return base64Bytes;

        }

        /// <summary>
        /// Reads the contents of a base hexBinary element.
        /// The entire contents of the element must be read at once.
        /// </summary>
        /// <returns>The byte[] of the base64 data</returns>
        public byte[] ReadBinHex()
        {
            // if current node is the attrbute itself, move to content
            // this will have the effect tht ReadAttributeValue.  Other
            // text and cdata will go straight thgrough! 
            if (_nodeType == XmlNodeType.Element)
            {
                if (!Read())
                {
                    return null;
                }
            }

            if (_nodeType == XmlNodeType.Attribute)
            {
                if (!ReadAttributeValue())
                {
                    return null;
                }
            }
            if (_nodeType != XmlNodeType.Text &&
                _nodeType != XmlNodeType.CDATA)
            {
                return null;
            }

            // if we already have contentsas data decode that
            byte[] bytes = null;
            // Content already decoded to bytes is taken as it is; only text is decoded.
            if (Data is byte[])
            {
                bytes = (byte[])Data;
            }
            else
            {
                String value = Value;
                if (value == null)
                {
                    return null;
                }

                // The text is decoded with entry 0 of the built-in algorithm table, whose result
                // this method casts to byte[]. Changing that table's order changes what this
                // method decodes.
                EncodingAlgorithm hexAlgorithm = BuiltInEncodingAlgorithmFactory.table[EncodingAlgorithmIndexes.HEXADECIMAL];

                char[] charText = value.ToCharArray();
                bytes = (byte[])hexAlgorithm.convertFromCharacters(charText, 0, charText.Length);
            }

            // As in ReadBase64, element text is consumed so the reader moves on, while attribute
            // values keep the reader on the attribute.
            if (_currentAttributeIndex < 0)
            {
                Read();
            }
            return bytes;
        }

        /**
         * return the encodded values from the location of the cursor (does not skip whitespcaes) 
         * until END_ELEMENT or a non TEXT/CDATA/Comnmnts node 
         * @return decoded values
         */
        public T ReadAs<T>()
        {
            // Converts a single node's value through InternalReadNodeAs, not a run of adjacent
            // text nodes. The final cast throws InvalidCastException if the result is not a T.
            return (T)InternalReadNodeAs(typeof(T));
        }

        public int [] ReadAsInt()
        {
            // Integer-array content from the parser is returned directly. Textual content is
            // converted by the int algorithm's character decoder, which produces an array.
            return (int[])InternalReadNodeAs(typeof(int[]));
        }
        
        public short [] ReadAsShort()
        {
            return (short[])InternalReadNodeAs(typeof(short[]));
        }

        public long[] ReadAsLong()
        {
            return (long[])InternalReadNodeAs(typeof(long[]));
        }


        public float[] ReadAsFloat()
        {
            return (float[])InternalReadNodeAs(typeof(float[]));
        }

        public double[] ReadAsDouble()
        {
            return (double[])InternalReadNodeAs(typeof(double[]));
        }

        public bool[] ReadAsBoolean()
        {
            return (bool[])InternalReadNodeAs(typeof(bool[]));
        }


        public override int ReadElementContentAsInt()
        {
            // Unboxing needs the exact type. InternalReadContentAs returns an int here, unwrapping
            // a one-element decoded array or re-reading the text through the base string
            // conversion when the decoded type differs.
            return (int)ReadElementContentAs(typeof(int));
        }

        /// <summary>
        /// Not an override, because XmlReader has no short variant. It is reachable only through
        /// this class.
        /// </summary>
        public short ReadElementContentAsShort()
        {
            return (short)ReadElementContentAs(typeof(short));
        }

        public override long ReadElementContentAsLong()
        {
            return (long)ReadElementContentAs(typeof(long));
        }

        public override double ReadElementContentAsDouble()
        {
            return (double)ReadElementContentAs(typeof(double));
        }

        public override float ReadElementContentAsFloat()
        {
            return (float)ReadElementContentAs(typeof(float));
        }

        public override bool ReadElementContentAsBoolean()
        {
            return (bool)ReadElementContentAs(typeof(bool));
        }

        public int ReadElementContentAsInt(String name)
        {
            // The element's qualified name is checked first. A mismatch throws XmlException and
            // leaves the reader on that element.
            return (int)ReadElementContentAs(name, typeof(int));
        }

        public short ReadElementContentAsShort(String name)
        {
            return (short)ReadElementContentAs(name, typeof(short));
        }

        public long ReadElementContentAsLong(String name)
        {
            return (long)ReadElementContentAs(name, typeof(long));
        }

        public double ReadElementContentAsDouble(String name)
        {
            return (double)ReadElementContentAs(name, typeof(double));
        }

        public float ReadElementContentAsFloat(String name)
        {
            return (float)ReadElementContentAs(name, typeof(float));
        }

        public bool ReadElementContentAsBoolean(String name)
        {
            return (bool)ReadElementContentAs(name, typeof(bool));
        }

        public override int ReadElementContentAsInt(String localname, string namespaceURI)
        {
            // Both the local name and the namespace must match the current element before its
            // content is read.
            return (int)ReadElementContentAs(localname, namespaceURI, typeof(int));
        }

        public short ReadElementContentAsShort(String localname, string namespaceURI)
        {
            return (short)ReadElementContentAs(localname, namespaceURI, typeof(short));
        }

        public override long ReadElementContentAsLong(String localname, string namespaceURI)
        {
            return (long)ReadElementContentAs(localname, namespaceURI, typeof(long));
        }

        public override double ReadElementContentAsDouble(String localname, string namespaceURI)
        {
            return (double)ReadElementContentAs(localname, namespaceURI, typeof(double));
        }

        public override float ReadElementContentAsFloat(String localname, string namespaceURI)
        {
            return (float)ReadElementContentAs(localname, namespaceURI, typeof(float));
        }

        public override bool ReadElementContentAsBoolean(String localname, string namespaceURI)
        {
            return (bool)ReadElementContentAs(localname, namespaceURI, typeof(bool));
        }

        protected object ReadElementContentAs(String name, Type type)
        {
            // MoveToContent skips whitespace, comments and PIs first, so they do not cause a
            // node-type error.
            if (MoveToContent() != XmlNodeType.Element)
            {
                throw new XmlException(CommonResourceBundle.GetString("message.invalidNodeType"));
            }
            // Compared with Name, the full qualified name string, not with LocalName.
            if (Name != name)
            {
                throw new XmlException(CommonResourceBundle.GetString("message.unexpectedTag", Name, NamespaceURI));
            }
            return ReadElementContentAs(type);
        }


        protected object ReadElementContentAs(String localname, string namespaceURI, Type type)
        {
            if (MoveToContent() != XmlNodeType.Element)
            {
                throw new XmlException(CommonResourceBundle.GetString("message.invalidNodeType"));
            }
            // Either a differing local name or a differing namespace rejects the element.
            if (LocalName != localname || NamespaceURI != namespaceURI)
            {
                throw new XmlException(CommonResourceBundle.GetString("message.unexpectedTag", LocalName, NamespaceURI)); 
            }
            return ReadElementContentAs(type);
        }

        public object ReadElementContentAs(Type returnType)
        {
            return ReadElementContentAs(returnType, null);
        }

        override public object ReadElementContentAs(Type returnType, System.Xml.IXmlNamespaceResolver namespaceResolver)
        {
            // Strict shape: element, then text, then its end tag, otherwise XmlException. For
            // <n>5</n>, it reads the Element, steps to the Text, converts 5, lands on EndElement
            // and reads past it, leaving the reader after </n>. An element holding a child element
            // fails at the text check.
            if (MoveToContent() != XmlNodeType.Element)
            {
                throw new XmlException(CommonResourceBundle.GetString("message.invalidNodeType"));
            }
            if (IsEmptyElement)
            {
                Read();
                return null;
            }

            Read();
            // Comments or whitespace between the start tag and the text are skipped. An immediate
            // end tag, meaning empty content, throws.
            if (MoveToContent() != XmlNodeType.Text)
            { 
                throw new XmlException(CommonResourceBundle.GetString("message.invalidNodeType"));
            }
            // Consumes the text node or nodes. For the numeric types InternalReadContentAs can
            // advance across several adjacent text nodes before returning.
            object data = ReadContentAs(returnType);
            if (MoveToContent() != XmlNodeType.EndElement)
            {
                throw new XmlException(CommonResourceBundle.GetString("message.invalidNodeType"));
            }
            // Reads past the end tag so the caller's next Read starts after this element.
            Read();
            return data;
        }


        public T ReadElementContentAs<T>(string name)
        {
            return (T)ReadElementContentAs(name, typeof(T));
        }

        public T ReadElementContentAs<T>(string localname, string namespaceURI)
        {
            return (T)ReadElementContentAs(localname, namespaceURI, typeof(T));
        }

        public T ReadElementContentAs<T>()
        {
            return (T)ReadElementContentAs(typeof(T));
        }

        internal object ReadContentAs(Type type)
        {
            return ReadContentAs(type, null);
        }

        public T ReadContentAs<T>()
        {
            return (T)ReadContentAs(typeof(T), null);
        }

        public T ReadContentAs<T>(System.Xml.IXmlNamespaceResolver namespaceResolver)
        {
            return (T)ReadContentAs(typeof(T), namespaceResolver);
        }

        public override object ReadContentAs(Type returnType, System.Xml.IXmlNamespaceResolver namespaceResolver)
        {
            if (returnType == null)
                throw new ArgumentNullException("returnType");

            Type type = returnType;
            // For arrays the element type picks the route, so int[] and int both go to
            // InternalReadContentAs, where algorithm-encoded arrays are used directly.
            if (type.HasElementType)
            {
                type = type.GetElementType();
            }
            TypeCode typeCode = Type.GetTypeCode(type);
            switch (typeCode)
            {
                case TypeCode.Boolean:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Single:
                case TypeCode.Double:
                    return InternalReadContentAs(returnType, namespaceResolver);
                default:
                    // Other types, such as string, decimal or DateTime, use XmlReader's own
                    // string-based conversion.
                    return base.ReadContentAs(returnType, namespaceResolver);
            }
            
        }

        internal object InternalReadContentAs(Type returnType, System.Xml.IXmlNamespaceResolver namespaceResolver)
        {
            // Collects consecutive Text and CDATA nodes until an element boundary, a failed
            // advance or the end of input, then merges them. Array targets concatenate the pieces,
            // and scalar targets accept exactly one.
            bool isArray = returnType.IsArray;
            int length = 0;
            ArrayList newArrayList = new ArrayList();
            do
            {
                if (NodeType == System.Xml.XmlNodeType.EndElement || NodeType == System.Xml.XmlNodeType.Element)
                {
                    break;
                }
                switch (NodeType)
                {
                    case System.Xml.XmlNodeType.Attribute:
                        // An attribute is handed off whole to InternalReadNodeAs, which reads only
                        // its single value.
                        return InternalReadNodeAs(returnType);
                    case System.Xml.XmlNodeType.Text:
                    case System.Xml.XmlNodeType.CDATA:
                        // A scalar target accepts a single text node. A second text node throws
                        // before it is decoded.
                        if (!isArray && length > 0)
                        {
                            throw new InvalidCastException(CommonResourceBundle.GetString("message_unsupportedType"));
                        }       
                        object obj = Data;
                        if (obj != null)
                        {
                            // A one-element decoded array satisfies a scalar request, so int[]{5}
                            // yields 5. Longer arrays throw InvalidCastException.
                            if (obj is Array && !isArray)
                            {
                                Array arrayData = (Array)obj;
                                if (arrayData.Length == 1)
                                {
                                    obj = arrayData.GetValue(0); 
                                }
                                else
                                {
                                    throw new InvalidCastException(CommonResourceBundle.GetString("message_unsupportedType"));
                                }
                            }

                            // If the decoded type differs from the requested one, for example a
                            // long where an int was asked for, the base string conversion re-reads
                            // the node's text.
                            if (obj.GetType() != returnType)
                            {
                                // Read via String
                                obj = base.ReadContentAs(returnType, namespaceResolver);
                            }
                        }
                        newArrayList.Add(obj);
                        if (isArray)
                        {
                            // For array targets each piece is an Array whose length adds to the
                            // total. Pieces of 3 and 2 ints give a result of 5.
                            length += ((Array)obj).Length;
                        }
                        else
                        {
                            length++;
                        }
                        break;
                    case System.Xml.XmlNodeType.EntityReference:
                    case System.Xml.XmlNodeType.Entity:
                    case System.Xml.XmlNodeType.ProcessingInstruction:
                    case System.Xml.XmlNodeType.Comment:
                    case System.Xml.XmlNodeType.Document:
                    case System.Xml.XmlNodeType.DocumentType:
                    case System.Xml.XmlNodeType.DocumentFragment:
                    case System.Xml.XmlNodeType.Notation:
                    case System.Xml.XmlNodeType.Whitespace:
                    case System.Xml.XmlNodeType.SignificantWhitespace:
                    case System.Xml.XmlNodeType.EndElement:
                    case System.Xml.XmlNodeType.EndEntity:
                        break;
                }
                // When the parser reports attributes it calls ReadAttributeValue, which returns
                // false unless the reader is on an attribute node, ending the loop. Otherwise Read
                // moves to the next node, and the loop stops at an element boundary or at the end.
                // The string conversion above has already read past the text, up to such a
                // boundary, which the loop then stops at without reading on.
                bool retval = AttributeCount != 0 ? ReadAttributeValue() :
                    (NodeType == System.Xml.XmlNodeType.EndElement || NodeType == System.Xml.XmlNodeType.Element || Read());
                if (!retval)
                {
                    break;
                }
            } while (true);
            // A single piece is returned as is, already of the requested scalar or array type.
            if (newArrayList.Count == 1)
            {
                return newArrayList[0];
            }
            else if (isArray)
            {
                // Pieces are copied end to end into one array of the element type. No pieces gives
                // an empty array for an array target.
                Array newArray = Array.CreateInstance(returnType.GetElementType(), length); 
                int index = 0;
                for (int i = 0; i < newArrayList.Count; ++i)
                {
                    Array arrayData = (Array)newArrayList[i];
                    Array.Copy(arrayData, 0, newArray, index, arrayData.Length);
                    index += arrayData.Length;
                }
                return newArray;
            }
            else
            {
                // Zero pieces for a scalar target ends here with an InvalidCastException.
                throw new InvalidCastException(CommonResourceBundle.GetString("message_unsupportedType"));
            }
        }
            
        internal object InternalReadNodeAs(Type type)
        {
            object valueAsObject = null;
            object returnValue = null;

            // Steps from an element into its first child. A failed Read means there is no content
            // to convert.
            if (_nodeType == XmlNodeType.Element && !Read())
            {
                throw new XmlException(CommonResourceBundle.GetString("message_invalidNodeType"));
            }

            // Steps from an attribute into its value node, which turns the node type into Text.
            if (_nodeType == XmlNodeType.Attribute && !ReadAttributeValue())
            {
                throw new XmlException(CommonResourceBundle.GetString("message_invalidNodeType"));
            }

            // MoveToContent may still skip comments or whitespace before the value node.
            MoveToContent();

            if (_nodeType != XmlNodeType.Text && _nodeType != XmlNodeType.Attribute)
            {
                throw new XmlException(CommonResourceBundle.GetString("message_invalidNodeType"));
            }

            valueAsObject = Data;

            // A one-element decoded array satisfies a scalar request. Longer arrays throw.
            if (valueAsObject is Array && !type.IsArray)
            {
                Array arrayValue = (Array)valueAsObject;
                if (arrayValue.Length == 1)
                {
                    valueAsObject = arrayValue.GetValue(0);
                }
                else
                {
                    throw new InvalidCastException(CommonResourceBundle.GetString("message_unsupportedType"));
                }
            }

            // Conversion is needed only when there is no decoded object (a text attribute) or it
            // cannot be assigned to the requested type. Text 3 requested as int[] is parsed by the
            // int algorithm into an array, while an already decoded int[] passes straight through.
            if (valueAsObject == null || !type.IsAssignableFrom(valueAsObject.GetType()))
            {
                // Conversion always starts from the string form in Value, even when Data decoded
                // an object of another type.
                valueAsObject = Value;
                TypeCode itemTypeCode;
                if (type.HasElementType)
                {
                    itemTypeCode = Type.GetTypeCode(type.GetElementType());
                }
                else
                {
                    itemTypeCode = Type.GetTypeCode(type);
                }

                System.Char[] charData = ((String)valueAsObject).ToCharArray();
                EncodingAlgorithm ea;

                // Boolean and the signed numeric types use the built-in algorithms' character
                // decoders, which can return arrays. Byte, Char, DateTime, Decimal and the
                // unsigned types use XmlConvert and yield scalars. Other type codes throw
                // InvalidCastException.
                switch (itemTypeCode)
                {
                    case TypeCode.Boolean:
                        ea = BuiltInEncodingAlgorithmFactory.booleanEncodingAlgorithm;
                        returnValue = ea.convertFromCharacters(charData, 0, charData.Length);
                        break;
                    case TypeCode.Byte:
                        returnValue = System.Xml.XmlConvert.ToByte((string)valueAsObject);
                        break;
                    case TypeCode.Char:
                        returnValue = System.Xml.XmlConvert.ToChar((string)valueAsObject);
                        break;
                    case TypeCode.DateTime:
                        returnValue = System.Xml.XmlConvert.ToDateTime((string)valueAsObject, System.Xml.XmlDateTimeSerializationMode.Unspecified);
                        break;
                    case TypeCode.Decimal:
                        returnValue = System.Xml.XmlConvert.ToDecimal((string)valueAsObject);
                        break;
                    case TypeCode.Double:
                        ea = BuiltInEncodingAlgorithmFactory.doubleEncodingAlgorithm;
                        returnValue = ea.convertFromCharacters(charData, 0, charData.Length);
                        break;
                    case TypeCode.Int16:
                        ea = BuiltInEncodingAlgorithmFactory.shortEncodingAlgorithm;
                        returnValue = ea.convertFromCharacters(charData, 0, charData.Length);
                        break;
                    case TypeCode.Int32:
                        ea = BuiltInEncodingAlgorithmFactory.intEncodingAlgorithm;
                        returnValue = ea.convertFromCharacters(charData, 0, charData.Length);
                        break;
                    case TypeCode.Int64:
                        ea = BuiltInEncodingAlgorithmFactory.longEncodingAlgorithm;
                        returnValue = ea.convertFromCharacters(charData, 0, charData.Length);
                        break;
                    case TypeCode.SByte:
                        returnValue = System.Xml.XmlConvert.ToSByte((string)valueAsObject);
                        break;
                    case TypeCode.String:
                        returnValue = valueAsObject;
                        break;
                    case TypeCode.Single:
                        ea = BuiltInEncodingAlgorithmFactory.floatEncodingAlgorithm;
                        returnValue = ea.convertFromCharacters(charData, 0, charData.Length);
                        break;
                    case TypeCode.UInt16:
                        returnValue = System.Xml.XmlConvert.ToUInt16((string)valueAsObject);
                        break;
                    case TypeCode.UInt32:
                        returnValue = System.Xml.XmlConvert.ToUInt32((string)valueAsObject);
                        break;
                    case TypeCode.UInt64:
                        returnValue = System.Xml.XmlConvert.ToUInt64((string)valueAsObject);
                        break;
                    default:
                        throw new InvalidCastException(CommonResourceBundle.GetString("message_unsupportedType"));
                }

                // The algorithm decoders produce arrays even for a single value, so a scalar
                // request unwraps a one-element result, and a longer result throws.
                if (returnValue is Array && !type.IsArray)
                {
                    Array returnValueArray = (Array)returnValue;
                    if (returnValueArray.Length == 1)
                    {
                        returnValue = returnValueArray.GetValue(0);
                    }
                    else
                    {
                        throw new InvalidCastException(CommonResourceBundle.GetString("message_unsupportedType"));
                    }
                }

            }
            else
            {
                returnValue = valueAsObject;
            }

            // Element content is consumed so the reader moves past the text node. An attribute
            // value leaves the reader inside the attribute.
            if (_currentAttributeIndex < 0)
            {
                Read();
            }

            return returnValue;
        }

        ///
        /// <returns>return the length of decoded Hex binary value</returns>
        public override int ReadContentAsBinHex(byte[] buffer, int index, int count)
        {
            // Hands out a binary node's decoded bytes in caller-sized chunks, decoding each node
            // once into _base64Block. With 10 decoded bytes and count 4, successive calls return
            // 4, then 4, then 2 plus up to 2 more bytes from the next binary node if one follows.
            int decodedDataLength = 0;
            do
            {
                if (_base64Block == null)
                {
                    _base64Block = ReadBinHex();
                    _blockOffset = 0;
                    // No more binary content: return what was copied so far, which is 0 if nothing
                    // was.
                    if (_base64Block == null)
                    {
                        return decodedDataLength;
                    }
                }
                int copyLength = _base64Block.Length - _blockOffset;
                if (copyLength > count)
                {
                    copyLength = count;
                }
                // Buffer.BlockCopy counts in bytes, which here equals elements because both arrays
                // are byte[]. A buffer too small for index plus the copy length makes it throw.
                Buffer.BlockCopy(_base64Block, _blockOffset, buffer, index, copyLength);
                _blockOffset += copyLength;

                decodedDataLength += copyLength;
                index += copyLength;
                count -= copyLength;

                // A fully consumed block is released so the next iteration or call decodes the
                // following node. An attribute value has no following node: its spent block is
                // kept, so later calls return 0 until the reader moves.
                if (_blockOffset >= _base64Block.Length)
                {
                    if (_currentAttributeIndex >= 0)
                    {
                        return decodedDataLength;
                    }
                    _base64Block = null;
                    _blockOffset = 0;
                }

            } while (count > 0);

            return decodedDataLength;
        }

        /// <summary>
        /// Shares _base64Block with ReadContentAsBinHex, so switching between the two in the middle
        /// of a node keeps serving the bytes already decoded.
        /// </summary>
        public override int ReadContentAsBase64(byte[] buffer, int index, int count)
        {
            int decodedDataLength = 0;
            do
            {
                if (_base64Block == null)
                {
                    _base64Block = ReadBase64();
                    _blockOffset = 0;
                    if (_base64Block == null)
                    {
                        return decodedDataLength;
                    }
                }
                int copyLength = _base64Block.Length - _blockOffset;
                if (copyLength > count)
                {
                    copyLength = count;
                }
                Buffer.BlockCopy(_base64Block, _blockOffset, buffer, index, copyLength);
                _blockOffset += copyLength;

                decodedDataLength += copyLength;
                index += copyLength;
                count -= copyLength;

                if (_blockOffset >= _base64Block.Length)
                {
                    if (_currentAttributeIndex >= 0)
                    {
                        return decodedDataLength;
                    }
                    _base64Block = null;
                    _blockOffset = 0;
                }

            } while (count > 0);

            return decodedDataLength;
        }

        public override double ReadContentAsDouble()
        {
            // Goes through the double[] path, so algorithm-encoded doubles are used directly.
            // Exactly one value is required, otherwise FormatException.
            double[] data = ReadAsDouble();
            if (data == null || data.Length != 1)
            {
                throw new System.FormatException("Node content cannot be represented as a single 64 bit floating point value");
            }
            return data[0];

        }



        public override bool ReadContentAsBoolean()
        {
            // Exactly one boolean must come back from the boolean array read. A null result or any
            // other count throws FormatException.
            bool[] data = ReadAsBoolean();
            if (data == null || data.Length != 1)
            {
                throw new System.FormatException(
                "Node content cannot be represented as a single boolean value");
            }
            return data[0];
        }

        public override float ReadContentAsFloat()
        {
            // The float[] path lets algorithm-encoded floats pass without text parsing. A count
            // other than one throws FormatException.
            float[] data = ReadAsFloat();
            if (data == null || data.Length != 1)
            {
                throw new System.FormatException("Node content cannot be represented as a single 32 bit floating point value");
            }
            return data[0];
        }


        public override int ReadContentAsInt()
        {
            // The result must hold exactly one value. Content encoding several integers throws
            // FormatException here instead of returning the first.
            int[] data = ReadAsInt();
            if (data == null || data.Length != 1)
            {
                throw new System.FormatException("Node content cannot be represented as a single 32 bit integer value");
            }
            return data[0];
        }

        public override long ReadContentAsLong()
        {
            // Same one-value rule as the other scalar reads, over the long[] path.
            long[] data = ReadAsLong();
            if (data == null || data.Length != 1)
            {
                throw new System.FormatException("Node content cannot be represented as single 64 bit integer value"); 
            }
            return data[0];
        }


        /// <summary>
        /// Virtual rather than override, since XmlReader declares no short variant. It follows the
        /// same one-value rule over the short[] path.
        /// </summary>
        public virtual short  ReadContentAsShort()
        {
            Int16[] data = ReadAsShort();
            if (data == null || data.Length != 1)
            {
                throw new System.FormatException("Node content cannot be represented as a single 16 bit integer value");
            }
            return data[0];

        }



        public override int ReadElementContentAsBase64(byte[] buffer, int index, int count)
        {
            // At an EndElement with no leftover bytes, consumes the end tag and returns 0, which
            // ends the usual caller loop. Otherwise it delegates, and ReadBase64 steps into the
            // element on the first call.
            if (MoveToContent() == XmlNodeType.EndElement)
            {
                if (_base64Block == null)
                {
                    Read();
                    return 0;
                }
            }
            int len = ReadContentAsBase64(buffer, index, count);
            // An element with no content ends here: its end tag is consumed as above.
            if (len == 0 && NodeType == XmlNodeType.EndElement)
            {
                Read();
            }
            return len;
        }

        public override int ReadElementContentAsBinHex(byte[] buffer, int index, int count)
        {
            // As ReadElementContentAsBase64: at an EndElement with no leftover bytes, consumes the
            // end tag and returns 0, which ends the usual caller loop.
            if (MoveToContent() == XmlNodeType.EndElement)
            {
                if (_base64Block == null)
                {
                    Read();
                    return 0;
                }
            }
            int len = ReadContentAsBinHex(buffer, index, count);
            if (len == 0 && NodeType == XmlNodeType.EndElement)
            {
                Read();
            }
            return len;
        }

        // main logic of next()
        // uses the raw XML reader.
        public override bool Read()
        {
            // Once the parser's event is END_DOCUMENT, further calls return false without touching
            // the parser.
            if (_internalParser._eventType != END_DOCUMENT)
            {
                try
                {
                    int readEvent = _internalParser.next();

                    // reset attribute index to indicate not on attribute
                    _currentAttributeIndex = -1;

                    // assume we want to use the node publically
                    _depthIncrement = 0;

                    // updates the node depending on the current event
                    RefreshReaderState();

                    // Every event except END_DOCUMENT leaves the reader Interactive. END_DOCUMENT
                    // sets EndOfFile and returns false.
                    if (readEvent != END_DOCUMENT)
                    {
                        _readState = ReadState.Interactive;
                        return true;
                    }

                    _readState = ReadState.EndOfFile;
                    return false;
                }
                catch
                {
                    // Any parser failure marks the reader Error and rethrows the original
                    // exception unchanged.
                    _readState = ReadState.Error;
                    throw;
                }

            }
            else
            {
                // past the end of the document
                return false;
            }
        }

        internal void RefreshReaderState()
        {
            // Rebuilds the public view from the parser's current event. It clears the caches,
            // takes HasValue from the parser, and maps the node type through _eventNodeTypeMap by
            // event code.
            int eventType = _internalParser._eventType;

            _dataAsString = null;
            _data = null;
            _base64Block = null;
            _hasValue = _internalParser.hasValue();
            // An event code outside the map puts the reader into Error with node type None, and no
            // name or value is set.
            if (eventType < 0 || eventType > _eventNodeTypeMap.Length)
            {
                _nodeType = System.Xml.XmlNodeType.None;
                _readState = System.Xml.ReadState.Error;
                return;
            }
            _nodeType = _eventNodeTypeMap[eventType];
            switch (eventType)
            {
                case START_ELEMENT:
                    // Element names come straight from the parser. Attributes are not materialized
                    // here but are read on demand through the parser.
                    _qName = _internalParser._qualifiedName;
                    break;
                case END_ELEMENT:
                    _qName = _internalParser._qualifiedName;
                    // End tags add 1 to the parser's stack count in Depth. With _stackCount 2 an
                    // end tag reports depth 3.
                    _depthIncrement = 1;
                    break;
                case PROCESSING_INSTRUCTION:
                    // A PI reports its target as the local name and its data as the value. Both
                    // are cached here, so Data and Value make no parser call.
                    _qName = new QualifiedName(String.Empty,
                        String.Empty,
                        _internalParser._piTarget);
                    _dataAsString = _internalParser._piData;
                    _data = _dataAsString;
                    _depthIncrement = 1;
                    break;
                case CHARACTERS:
                case COMMENT:
                case CDATA:
                case SPACE:
                case ENTITY_REFERENCE:
                case DTD:
                    // Text-like nodes, entity references and the document type declaration have
                    // no name here and report one level below the parser's stack count. Their
                    // value is fetched lazily by Data or Value.
                    _qName = _emptyQName;
                    _depthIncrement = 1;
                    break;
                case END_DOCUMENT:
                    // reached the end of the document
                    _qName = _emptyQName;
                    // Clears the name and sets EndOfFile. Read sets the same state again after
                    // this returns.
                    _readState = ReadState.EndOfFile;
                    break;
                case START_DOCUMENT:
                // These events leave _qName as it was, so Name still shows the previous node's
                // name.
                case ATTRIBUTE:
                    break;
                default:
                    break;

            }

        }

        /// <summary>
        /// There are no entites in a FI document, ResolveEntity cannot
        /// be called.
        /// </summary>
        public override void ResolveEntity()
        {
            // Always throws, matching CanResolveEntity returning false.
            throw new System.NotSupportedException();
        }

        internal void SetVocabulary(ParserVocabulary vocabulary)
        {
            // Forwards the vocabulary straight to the parser. This reader keeps no copy of it.
            _internalParser.setVocabulary(vocabulary);
        }

        /// Uninitalized qualified name
        private static QualifiedName _emptyQName = new QualifiedName(String.Empty,
                String.Empty,
                String.Empty,
                String.Empty);

    }
}
