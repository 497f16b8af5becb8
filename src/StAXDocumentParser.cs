/*
 * The pull parser: StAXDocumentParser steps through a document one item at a time, reading
 * exactly what Encoder writes, and keeps the current item (element name and attributes, text,
 * algorithm data, processing instruction) for XmlFastInfosetReader. Below it, a factory hands out
 * base64 readers for the parser's current content, choosing by the encoding algorithm that content
 * carries. When the content is already base64 algorithm data, its bytes are decoded directly.
 * Otherwise, data in any other algorithm is first turned into characters, and the character text is
 * decoded as base64. Both readers are single instances kept by the factory and set up again on each
 * ReadBase64 call, so a reader must be finished before the next call. Each reader keeps a reading
 * offset that the counted ReadArray advances.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Schema;
using Sysalin.Xml;

namespace Sysalin.FastInfoset{
	/// <summary> Reads a document item by item: next() decodes the next item and returns its
	/// XMLStreamConstants event, and the members below describe that item until the next call.
	/// </summary>
	internal class StAXDocumentParser : Decoder
	{
		internal int _eventType;
		
		/// <summary>
		/// Depth of the current element (0 for the root) on START_ELEMENT; on END_ELEMENT already
		/// the parent's depth; -1 outside the root.
		/// </summary>
		internal int _stackCount;
		
		internal QualifiedName _qualifiedName;
		
		/// <summary> The names of the open elements, innermost on top.</summary>
		internal Stack<QualifiedName> _elementNames = new Stack<QualifiedName>();
		
		/// <summary> Namespace bindings; each open element has a scope of its own.</summary>
		internal StAXDocumentSerializer.NamespaceScopeManager _nsContext = new StAXDocumentSerializer.NamespaceScopeManager();
		
		internal AttributesHolder _attributes = new AttributesHolder();
		
		internal System.String _piTarget;
		internal System.String _piData;
		
		/// <summary> Text of the current chunk, CDATA section or comment, in the parser's own
		/// array, so the offset stays 0.
		/// </summary>
		internal char[] _characters = new char[0];
		internal int _charactersOffset;
		internal int _charactersLength;
		
		/// <summary> Octets of the current algorithm data, in the parser's own array, so the
		/// offset stays 0; null when the content is text.
		/// </summary>
		internal byte[] _algorithmData;
		internal int _algorithmDataOffset;
		internal int _algorithmDataLength;
		
		/// <summary> The algorithm of the current algorithm data (null when no algorithm is
		/// registered for it) and the object it decodes to (the octets when none is).
		/// </summary>
		internal EncodingAlgorithm _algorithm;
		internal System.Object _algorithmObject;
		
		internal int _maxDepth = System.Int32.MaxValue;
		
		public StAXDocumentParser(System.IO.Stream s, System.Xml.XmlNameTable nameTable):base(nameTable)
		{
			setInputStream(s);
		}
		
		/// <summary> Back to START_DOCUMENT, outside any element; the header is read by the first
		/// next().
		/// </summary>
		public override void  reset()
		{
			base.reset();
			_eventType = XMLStreamConstants.START_DOCUMENT;
			_stackCount = - 1;
			_elementNames.Clear();
			_nsContext.Clear();
			_attributes.Clear();
		}
		
		public int getMaxDepth()
		{
			return _maxDepth;
		}
		
		public void  setMaxDepth(int maxDepth)
		{
			_maxDepth = maxDepth;
		}
		
		public int getEventType()
		{
			return _eventType;
		}
		
		public bool hasNext()
		{
			return _eventType != XMLStreamConstants.END_DOCUMENT;
		}
		
		/// <summary> Decodes the next item and returns its event.</summary>
		public int next()
		{
			// The bindings of an element stay visible on its END_ELEMENT and go out of scope here.
			if (_eventType == XMLStreamConstants.END_ELEMENT)
			{
				_nsContext.PopScope();
			}
			_algorithmData = null;
			_algorithm = null;
			_algorithmObject = null;
			_charactersLength = 0;
			
			// A terminator octet already read may have ended more than the item just returned.
			if (_doubleTerminate)
			{
				_doubleTerminate = false;
				return (_stackCount < 0) ? (_eventType = XMLStreamConstants.END_DOCUMENT) : processEndElement();
			}
			if (_terminate)
			{
				_terminate = false;
				return processEndElement();
			}
			
			if (_eventType == XMLStreamConstants.START_DOCUMENT)
			{
				decodeHeader();
				decodeDII();
			}
			
			int b = read();
			if (b < 0x80)
			{
				return processElement(b);
			}
			if (_stackCount >= 0 && b < 0xC0)
			{
				return processCharacterChunk(b);
			}
			if (b == EncodingConstants.PROCESSING_INSTRUCTION)
			{
				_piTarget = decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherNCName);
				// Comments and processing instruction data are strings of the other-string table,
				// as in the version string.
				_piData = decodeOtherString();
				return _eventType = XMLStreamConstants.PROCESSING_INSTRUCTION;
			}
			if (b == EncodingConstants.COMMENT)
			{
				_characters = decodeOtherString().ToCharArray();
				_charactersLength = _characters.Length;
				return _eventType = XMLStreamConstants.COMMENT;
			}
			if (_stackCount >= 0 && (b & EncodingConstants.UNEXPANDED_ENTITY_REFERENCE_MASK) == EncodingConstants.UNEXPANDED_ENTITY_REFERENCE)
			{
				decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherNCName);
				decodeSystemAndPublicIdentifiers(b);
				return _eventType = XMLStreamConstants.ENTITY_REFERENCE;
			}
			if (_stackCount < 0 && (b & EncodingConstants.DOCUMENT_TYPE_DECLARATION_MASK) == EncodingConstants.DOCUMENT_TYPE_DECLARATION)
			{
				decodeSystemAndPublicIdentifiers(b);
				// Its processing instructions are read past.
				for (b = read(); b == EncodingConstants.PROCESSING_INSTRUCTION; b = read())
				{
					decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherNCName);
					decodeOtherString();
				}
				if (b != EncodingConstants.TERMINATOR)
				{
					throw new FastInfosetException(CommonResourceBundle.GetString("message_IIsNotTerminatedCorrectly"));
				}
				return _eventType = XMLStreamConstants.DTD;
			}
			if (b == EncodingConstants.TERMINATOR)
			{
				return (_stackCount < 0) ? (_eventType = XMLStreamConstants.END_DOCUMENT) : processEndElement();
			}
			if (_stackCount >= 0 && b == EncodingConstants.DOUBLE_TERMINATOR)
			{
				_doubleTerminate = true;
				return processEndElement();
			}
			throw new FastInfosetException(CommonResourceBundle.GetString("message_IIsNotTerminatedCorrectly"));
		}
		
		private void  decodeSystemAndPublicIdentifiers(int b)
		{
			if ((b & 0x02) > 0)
			{
				decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherURI);
			}
			if ((b & 0x01) > 0)
			{
				decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherURI);
			}
		}
		
		private int processEndElement()
		{
			_qualifiedName = _elementNames.Pop();
			_stackCount--;
			return _eventType = XMLStreamConstants.END_ELEMENT;
		}
		
		/// <summary> Decodes an element's namespace attributes, name and attributes; b is its first
		/// octet, whose 0x40 bit tells that attributes follow.
		/// </summary>
		private int processElement(int b)
		{
			if (_stackCount + 1 > _maxDepth)
			{
				throw new FastInfosetException(CommonResourceBundle.GetString("message_maxDepthExceeded", new System.Object[]{_maxDepth}));
			}
			_nsContext.PushScope();
			_attributes.Clear();
			
			_b = b;
			if ((b & 0x3F) == EncodingConstants.ELEMENT_NAMESPACES_FLAG)
			{
				decodeNamespaceAttributes();
				_b = read();
			}
			
			int i = _b & 0x3F;
			if (i < 0x20)
			{
				_qualifiedName = _elementNameTable._array[i];
			}
			else if (i < 0x28)
			{
				_qualifiedName = decodeEIIIndexMedium();
			}
			else if (i <= 0x30)
			{
				_qualifiedName = decodeEIIIndexLarge();
			}
			else if (i >= EncodingConstants.ELEMENT_LITERAL_QNAME_FLAG)
			{
				_qualifiedName = decodeLiteralQualifiedName(i & EncodingConstants.LITERAL_QNAME_PREFIX_NAMESPACE_NAME_MASK);
				_elementNameTable.Add(_qualifiedName);
			}
			else
			{
				throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingEII"));
			}
			
			if ((b & EncodingConstants.ELEMENT_ATTRIBUTE_FLAG) > 0)
			{
				decodeAttributes();
			}
			
			_elementNames.Push(_qualifiedName);
			_stackCount++;
			return _eventType = XMLStreamConstants.START_ELEMENT;
		}
		
		/// <summary> Binds each declared prefix (empty for the default namespace) in the element's
		/// scope and reports the declaration among its attributes, as xmlns or xmlns:prefix.
		/// </summary>
		private void  decodeNamespaceAttributes()
		{
			int b;
			while (((b = read()) & EncodingConstants.NAMESPACE_ATTRIBUTE_MASK) == EncodingConstants.NAMESPACE_ATTRIBUTE)
			{
				System.String prefix = ((b & EncodingConstants.NAMESPACE_ATTRIBUTE_PREFIX_FLAG) > 0)?decodeIdentifyingNonEmptyStringOnFirstBitAsPrefix((b & EncodingConstants.NAMESPACE_ATTRIBUTE_NAME_FLAG) > 0):System.String.Empty;
				System.String uri = ((b & EncodingConstants.NAMESPACE_ATTRIBUTE_NAME_FLAG) > 0)?decodeIdentifyingNonEmptyStringOnFirstBitAsNamespaceName((b & EncodingConstants.NAMESPACE_ATTRIBUTE_PREFIX_FLAG) > 0):System.String.Empty;
				_nsContext.AddNamespace(prefix, uri);
				_attributes.Add(new AttributeItem((prefix.Length == 0)?DEFAULT_NAMESPACE_DECLARATION:new QualifiedName(EncodingConstants.XMLNS_NAMESPACE_PREFIX, EncodingConstants.XMLNS_NAMESPACE_NAME, prefix), uri));
			}
			if (b != EncodingConstants.TERMINATOR)
			{
				throw new FastInfosetException(CommonResourceBundle.GetString("message_IIsNotTerminatedCorrectly"));
			}
		}
		
		/// <summary> Decodes attributes up to the terminator; 0xFF also ends the element, whose
		/// END_ELEMENT the next call then returns.
		/// </summary>
		private void  decodeAttributes()
		{
			_duplicateAttributeVerifier._currentIteration++;
			while (true)
			{
				int b = read();
				QualifiedName name;
				if (b < 0x40)
				{
					name = _attributeNameTable._array[b];
				}
				else if (b < 0x60)
				{
					name = _attributeNameTable._array[((b & EncodingConstants.INTEGER_2ND_BIT_MEDIUM_MASK) << 8 | read()) + EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT];
				}
				else if (b < 0x70)
				{
					name = _attributeNameTable._array[((b & EncodingConstants.INTEGER_2ND_BIT_LARGE_MASK) << 16 | read() << 8 | read()) + EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT];
				}
				else if ((b & 0xFC) == EncodingConstants.ATTRIBUTE_LITERAL_QNAME_FLAG)
				{
					name = decodeLiteralQualifiedName(b & EncodingConstants.LITERAL_QNAME_PREFIX_NAMESPACE_NAME_MASK);
					name.createAttributeValues(DuplicateAttributeVerifier.MAP_SIZE);
					_attributeNameTable.Add(name);
				}
				else if (b == EncodingConstants.TERMINATOR || b == EncodingConstants.DOUBLE_TERMINATOR)
				{
					// The verifier's entries are taken again from the first by the next element.
					_duplicateAttributeVerifier.reset();
					_terminate = (b == EncodingConstants.DOUBLE_TERMINATOR);
					return;
				}
				else
				{
					throw new FastInfosetException(CommonResourceBundle.GetString("message_IIsNotTerminatedCorrectly"));
				}
				_duplicateAttributeVerifier.checkForDuplicateAttribute(name.attributeHash, name.attributeId);
				
				switch (decodeNonIdentifyingStringOnFirstBit())
				{
					case NISTRING_STRING:
						System.String s = new System.String(_charBuffer, 0, _charBufferLength);
						if (_addToTable)
						{
							_attributeValueTable.Add(s);
						}
						_attributes.Add(new AttributeItem(name, s));
						break;
					
					case NISTRING_INDEX:
						_attributes.Add(new AttributeItem(name, _attributeValueTable._array[_integer]));
						break;
					
					case NISTRING_ENCODING_ALGORITHM:
						decodeAlgorithmData();
						AttributeItem a = new AttributeItem(name, null);
						a._data = _algorithmData;
						a._algorithm = _algorithm;
						a._value = _algorithmObject;
						_attributes.Add(a);
						_algorithmData = null;
						break;
					
					default:
						_attributes.Add(new AttributeItem(name, System.String.Empty));
						break;
				}
				// xml:lang and xml:space stay in scope as a binding made here does, keyed by their
				// qualified names, for getURI.
				if (name.namespaceName == EncodingConstants.XML_NAMESPACE_NAME && (name.localName == "lang" || name.localName == "space"))
				{
					_nsContext.AddNamespace(EncodingConstants.XML_NAMESPACE_PREFIX + ":" + name.localName, getAttributeText(_attributes.Count - 1));
				}
			}
		}
		
		/// <summary> Decodes a character chunk: literal text (added to the chunk table when its
		/// 0x10 bit asks), an index into that table, restricted alphabet or algorithm data;
		/// algorithm 9 is a CDATA section.
		/// </summary>
		private int processCharacterChunk(int b)
		{
			if (b >= 0xA0)
			{
				int index;
				if (b < 0xB0)
				{
					index = b & EncodingConstants.INTEGER_4TH_BIT_SMALL_MASK;
				}
				else if (b < 0xB4)
				{
					index = ((b & EncodingConstants.INTEGER_4TH_BIT_MEDIUM_MASK) << 8 | read()) + EncodingConstants.INTEGER_4TH_BIT_SMALL_LIMIT;
				}
				else if (b < 0xB8)
				{
					index = ((b & EncodingConstants.INTEGER_4TH_BIT_LARGE_MASK) << 16 | read() << 8 | read()) + EncodingConstants.INTEGER_4TH_BIT_MEDIUM_LIMIT;
				}
				else
				{
					index = (read() << 16 | read() << 8 | read()) + EncodingConstants.INTEGER_4TH_BIT_LARGE_LIMIT;
				}
				CharArray ca = _characterContentChunkTable.Get(index);
				setCharacters(ca.ch, ca.start, ca.length);
				return _eventType = XMLStreamConstants.CHARACTERS;
			}
			
			if ((b & EncodingConstants.CHARACTER_CHUNK_RESTRICTED_ALPHABET_FLAG) > 0)
			{
				int b2 = read();
				_identifier = (b & 0x03) << 6 | (b2 & 0xFC) >> 2;
				decodeOctetsOnSeventhBitOfNonIdentifyingStringOnThirdBit(b2);
				if ((b & EncodingConstants.CHARACTER_CHUNK_ENCODING_ALGORITHM_FLAG) != EncodingConstants.CHARACTER_CHUNK_ENCODING_ALGORITHM_FLAG)
				{
					decodeRestrictedAlphabetAsCharBuffer();
				}
				else if (_identifier == EncodingAlgorithmIndexes.CDATA)
				{
					_octetBufferOffset = _octetBufferStart;
					decodeUtf8StringIntoCharBuffer();
					setCharacters(_charBuffer, 0, _charBufferLength);
					return _eventType = XMLStreamConstants.CDATA;
				}
				else
				{
					decodeAlgorithmData();
					return _eventType = XMLStreamConstants.CHARACTERS;
				}
			}
			else
			{
				// The octets are read past by the length decoding; the text is decoded from their
				// start.
				decodeOctetsOnSeventhBitOfNonIdentifyingStringOnThirdBit(b);
				_octetBufferOffset = _octetBufferStart;
				if ((b & EncodingConstants.CHARACTER_CHUNK_UTF_16_FLAG) > 0)
				{
					decodeUtf16StringIntoCharBuffer();
				}
				else
				{
					decodeUtf8StringIntoCharBuffer();
				}
			}
			
			if ((b & EncodingConstants.CHARACTER_CHUNK_ADD_TO_TABLE_FLAG) > 0)
			{
				_characterContentChunkTable.Add(_charBuffer, _charBufferLength);
			}
			setCharacters(_charBuffer, 0, _charBufferLength);
			return _eventType = XMLStreamConstants.CHARACTERS;
		}
		
		private void  setCharacters(char[] ch, int start, int length)
		{
			_characters = new char[length];
			System.Array.Copy(ch, start, _characters, 0, length);
			_charactersLength = length;
		}
		
		/// <summary> Keeps a copy of the octets of algorithm _identifier just read and decodes
		/// them: a built-in algorithm from the copy, a registered application algorithm (found by
		/// its URI in the vocabulary) from the octets through the EncodingAlgorithmInputStream.
		/// Without a registered algorithm the object is the octets.
		/// </summary>
		internal void  decodeAlgorithmData()
		{
			_algorithmDataLength = _octetBufferLength;
			_algorithmData = new byte[_algorithmDataLength];
			System.Array.Copy(_octetBuffer, _octetBufferStart, _algorithmData, 0, _algorithmDataLength);
			
			if (_identifier < EncodingConstants.ENCODING_ALGORITHM_BUILTIN_END)
			{
				_algorithm = BuiltInEncodingAlgorithmFactory.table[_identifier];
				_algorithmObject = _algorithm.decodeFromBytes(_algorithmData, 0, _algorithmDataLength);
			}
			else if (_identifier >= EncodingConstants.ENCODING_ALGORITHM_APPLICATION_START)
			{
				_algorithm = (EncodingAlgorithm) _registeredEncodingAlgorithms[_v.encodingAlgorithm.Get(_identifier - EncodingConstants.ENCODING_ALGORITHM_APPLICATION_START)];
				_algorithmObject = (_algorithm == null)?_algorithmData:_algorithm.decodeFromInputStream(_encodingAlgorithmInputStream);
			}
			else
			{
				throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_identifiers10to31Reserved"));
			}
		}
		
		/// <summary> The text form of an algorithm's object.</summary>
		internal static System.String convertToText(EncodingAlgorithm algorithm, System.Object value)
		{
			if (algorithm == null)
			{
				throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_algorithmNotRegistered"));
			}
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			algorithm.convertToCharacters(value, s);
			return s.ToString();
		}
		
		public EncodingAlgorithm getEncodingAlgorithm()
		{
			return _algorithm;
		}
		
		public byte[] getTextAlgorithmBytes()
		{
			return _algorithmData;
		}
		
		public System.Object convertEncodingAlgorithmDataToObject()
		{
			return _algorithmObject;
		}
		
		/// <summary> Puts the text form of the current algorithm data in _characters.</summary>
		public void  convertEncodingAlgorithmDataToCharacters()
		{
			_characters = convertToText(_algorithm, _algorithmObject).ToCharArray();
			_charactersLength = _characters.Length;
		}
		
		public bool hasText()
		{
			return _eventType == XMLStreamConstants.CHARACTERS || _eventType == XMLStreamConstants.CDATA || _eventType == XMLStreamConstants.COMMENT || _eventType == XMLStreamConstants.SPACE;
		}
		
		public bool hasValue()
		{
			return hasText() || _eventType == XMLStreamConstants.PROCESSING_INSTRUCTION;
		}
		
		/// <summary> The text of the current chunk, CDATA section or comment; for algorithm data
		/// the algorithm's text form.
		/// </summary>
		public System.String getText()
		{
			if (_algorithmData != null)
			{
				convertEncodingAlgorithmDataToCharacters();
			}
			return new System.String(_characters, 0, _charactersLength);
		}
		
		/// <summary> The namespace of the innermost binding of prefix; null when it is unbound. The
		/// keys xml:lang and xml:space give the value of the nearest such attribute.</summary>
		public System.String getURI(System.String prefix)
		{
			if (prefix == EncodingConstants.XML_NAMESPACE_PREFIX)
			{
				return EncodingConstants.XML_NAMESPACE_NAME;
			}
			return _nsContext.LookupNamespace(prefix);
		}
		
		/// <summary> The attributes of the current start tag, namespace declarations first.</summary>
		public int getAttributeCount()
		{
			return (_eventType == XMLStreamConstants.START_ELEMENT)?_attributes.Count:0;
		}
		
		public QualifiedName getAttributeQName(int i)
		{
			return _attributes[i]._name;
		}
		
		public System.String getAttributeName(int i)
		{
			return _attributes[i]._name.getQNameString(_nameTable);
		}
		
		public System.String getAttributeLocalName(int i)
		{
			return _attributes[i]._name.localName;
		}
		
		public System.String getAttributeNamespace(int i)
		{
			return _attributes[i]._name.namespaceName;
		}
		
		/// <summary> The octets of an attribute value given as algorithm data, else null.</summary>
		public byte[] getAttributeData(int i)
		{
			return _attributes[i]._data;
		}
		
		public System.String getAttributeText(int i)
		{
			AttributeItem a = _attributes[i];
			if (a._text == null)
			{
				a._text = convertToText(a._algorithm, a._value);
			}
			return a._text;
		}
		
		/// <summary> The value of the attribute with this local name; a null namespaceURI matches
		/// any namespace. Null when there is none.
		/// </summary>
		public System.String getAttributeText(System.String namespaceURI, System.String localName)
		{
			for (int i = 0; i < getAttributeCount(); i++)
			{
				QualifiedName name = _attributes[i]._name;
				if (name.localName == localName && (namespaceURI == null || name.namespaceName == namespaceURI))
				{
					return getAttributeText(i);
				}
			}
			return null;
		}
		
		/// <summary> An attribute of the current start tag: its name and its text or algorithm
		/// data.</summary>
		internal sealed class AttributeItem
		{
			internal QualifiedName _name;
			internal System.String _text;
			internal byte[] _data;
			internal EncodingAlgorithm _algorithm;
			internal System.Object _value;
			
			public AttributeItem(QualifiedName name, System.String text)
			{
				_name = name;
				_text = text;
			}
		}
		
		internal sealed class AttributesHolder : List<AttributeItem>
		{
			/// <summary> The object the algorithm data of attribute i decodes to.</summary>
			public System.Object decodeAlgorithmData(int i)
			{
				return this[i]._value;
			}
		}
	}

	internal class BuiltInAlgorithmReaderFactory
	{
		internal StAXDocumentParser _parser;
		internal BuiltInAlgorithmContentReader<byte> _base64AlgorithmContentReader = new BuiltInAlgorithmContentReader<byte>();
		internal BuiltInAlgorithmTextReader<byte> _base64AlgorithmTextReader = new BuiltInAlgorithmTextReader<byte>();

		public BuiltInAlgorithmReaderFactory(StAXDocumentParser parser)
		{
			_parser = parser;
		}

		public IContentReader<byte> ReadBase64()
		{
			EncodingAlgorithm e = _parser.getEncodingAlgorithm();
			// The test compares references against the built-in base64 instance, and a null
			// algorithm means the content is already plain characters.
			if (e == null || e != BuiltInEncodingAlgorithmFactory.base64EncodingAlgorithm)
			{
				// from character to base64
				if (e != null)
				{
					// from other algorithm to character content, not primitive
					_parser.convertEncodingAlgorithmDataToCharacters();
				}
				// The parser's character buffer fields are read only after the conversion above
				// has filled them.
				_base64AlgorithmTextReader.Init(BuiltInEncodingAlgorithmFactory.base64EncodingAlgorithm, _parser._characters, _parser._charactersOffset, _parser._charactersLength);
				return _base64AlgorithmTextReader;
			}
			_base64AlgorithmContentReader.Init(BuiltInEncodingAlgorithmFactory.base64EncodingAlgorithm, _parser._algorithmData, _parser._algorithmDataOffset, _parser._algorithmDataLength);
			return _base64AlgorithmContentReader;
		}
	}

	internal class BuiltInAlgorithmContentReader<T> : IContentReader<T>
	{
		int _readingOffset;
		BuiltInEncodingAlgorithm _ea;
		byte[] _algorithmData;
		int _algorithmDataEnd;
		T[] _singleValueArray = new T[1];

		public BuiltInAlgorithmContentReader()
		{
		}

		public void Init(BuiltInEncodingAlgorithm ea, byte[] algorithmData, int offset, int length)
		{
			_ea = ea;
			_readingOffset = offset;
			_algorithmData = algorithmData;
			// Kept as the end of the data in the array, as the index-based overloads take it.
			_algorithmDataEnd = offset + length;
		}

		public T Read()
		{
			// When the data is used up, ReadArray writes nothing, so the element left from an
			// earlier Read, or default(T), is returned.
			ReadArray(_singleValueArray, 0, 1);
			return _singleValueArray[0];
		}

		public int ReadArray(T[] array, int index, int count)
		{
			if (_readingOffset < _algorithmDataEnd)
			{
				// _readingOffset is passed by ref so the decoder can carry it forward for the next
				// call.
				return _ea.decodeFromBytes(_algorithmData, ref _readingOffset, _algorithmDataEnd, array, index, count);
			}
			return 0;
		}

		public T[] ReadArray()
		{
			if (_readingOffset < _algorithmDataEnd)
			{
				// This overload passes the offset by value, leaving _readingOffset where it is.
				return (T[])_ea.decodeFromBytes(_algorithmData, _readingOffset, _algorithmDataEnd - _readingOffset);
			}
			return null;
		}

		public void Reset()
		{
			_ea = null;
		}

		public string ReadAsString()
		{
			StringBuilder s = new StringBuilder();
			_ea.convertToCharacters(ReadArray(), s);

			return s.ToString();
		}

		public EncodingAlgorithm EncodingAlgorithm
		{
			get
			{
				return _ea;
			}
		}
	}

	internal class BuiltInAlgorithmTextReader<T> : IContentReader<T>
	{
		int _readingOffset;
		BuiltInEncodingAlgorithm _ea;
		char[] _text;
		int _textEnd;
		T[] _singleValueArray = new T[1];

		public BuiltInAlgorithmTextReader()
		{
		}

		public void Init(BuiltInEncodingAlgorithm ea, char[] text, int offset, int length)
		{
			_ea = ea;
			_readingOffset = offset;
			_text = text;
			// Kept as the end of the text in the array, as the index-based overloads take it.
			_textEnd = offset + length;
		}

		public T Read()
		{
			ReadArray(_singleValueArray, 0, 1);
			return _singleValueArray[0];
		}

		public int ReadArray(T[] array, int index, int count)
		{
			if (_readingOffset < _textEnd)
			{
				return _ea.convertFromCharacters(_text, ref _readingOffset, _textEnd, array, index, count);
			}
			return 0;
		}

		public T[] ReadArray()
		{
			if (_readingOffset < _textEnd)
			{
				return (T[])_ea.convertFromCharacters(_text, _readingOffset, _textEnd - _readingOffset);
			}
			return null;
		}

		public string ReadAsString()
		{
			// Returns the undecoded text from the reading offset to its end and then marks all of
			// it as consumed.
			string s = new string(_text, _readingOffset, _textEnd - _readingOffset);
			_readingOffset = _textEnd;
			
			return s;
		}

		public void Reset()
		{
			_ea = null;
		}

		public EncodingAlgorithm EncodingAlgorithm
		{
			get
			{
				return _ea;
			}
		}
	}

}
