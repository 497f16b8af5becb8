using System;
using BuiltInRestrictedAlphabets = Sysalin.FastInfoset.alphabet.BuiltInRestrictedAlphabets;
namespace Sysalin.FastInfoset
{
	
	internal class Decoder
	{
		public const System.String STRING_INTERNING_SYSTEM_PROPERTY = "Sysalin.FastInfoset.parser.string-interning";
		public const System.String BUFFER_SIZE_SYSTEM_PROPERTY = "Sysalin.FastInfoset.parser.buffer-size";
		public const int NISTRING_STRING = 0;
		public const int NISTRING_INDEX = 1;
		public const int NISTRING_ENCODING_ALGORITHM = 2;
		public const int NISTRING_EMPTY_STRING = 3;
		internal static int _bufferSizeSystemDefault = 1024;
		
		internal static QualifiedName DEFAULT_NAMESPACE_DECLARATION = new QualifiedName(System.String.Empty, "http://www.w3.org/2000/xmlns/", "xmlns", "xmlns");
		
		internal int _bufferSize;
		internal int _maxBlockLength = System.Int32.MaxValue;
		
		internal System.IO.Stream _s;
		
		internal EncodingAlgorithmInputStream _encodingAlgorithmInputStream;
		
		internal System.Collections.IDictionary _externalVocabularies;
		
		internal System.Collections.IDictionary _registeredEncodingAlgorithms;
		
		internal ParserVocabulary _v;
		
		internal PrefixArray _prefixTable;
		
		internal QualifiedNameArray _elementNameTable;
		
		internal QualifiedNameArray _attributeNameTable;
		
		internal ContiguousCharArrayArray _characterContentChunkTable;
		
		internal StringArray _attributeValueTable;
		
		internal bool _vIsInternal;
		
		internal System.Collections.ArrayList _notations;
		
		internal System.Collections.ArrayList _unparsedEntities;
		
		internal int _b;
		internal bool _terminate;
		internal bool _doubleTerminate;
		
		internal bool _addToTable;
		internal int _integer;
		internal int _identifier;
		
		//
		// Input Buffer
		//
		internal byte[] _octetBuffer;
		internal int _octetBufferStart;
		
		internal int _octetBufferOffset;
		
		internal int _octetBufferEnd;
		
		internal int _octetBufferLength;
		// dynamically set to length req of next read
		
		internal char[] _charBuffer = new char[512];
		
		internal int _charBufferLength;
		// dynamically set to length req of next read
		
		internal DuplicateAttributeVerifier _duplicateAttributeVerifier;
		
		internal System.Text.Decoder _utf8decoder;
		
		internal System.Xml.XmlNameTable _nameTable;
		
		internal int _prefixIndex;
		
		internal int _namespaceNameIndex;
		
		internal int _bitsLeftInOctet;
		
		static Decoder()
		{
			System.String bufferSize = System.AppContext.GetData(BUFFER_SIZE_SYSTEM_PROPERTY)?.ToString() ?? System.Convert.ToString(_bufferSizeSystemDefault);
			try
			{
				int size = System.Int32.Parse(bufferSize);
				if (size > 0)
				{
					_bufferSizeSystemDefault = size;
				}
			}
			catch (System.Exception e) when (e is System.FormatException || e is System.OverflowException)
			{
			}
		}
		
		private void  InitBlock()
		{
			_octetBuffer = new byte[_bufferSizeSystemDefault];
			_bufferSize = _bufferSizeSystemDefault;
			_registeredEncodingAlgorithms = new System.Collections.Hashtable();
			_encodingAlgorithmInputStream = new EncodingAlgorithmInputStream(this);
			_duplicateAttributeVerifier = new DuplicateAttributeVerifier();
		}
		public Decoder(System.Xml.XmlNameTable nameTable)
		{
			_utf8decoder = new System.Text.UTF8Encoding(true, true).GetDecoder();
			
			this._nameTable = nameTable;
			
			InitBlock();
			
			_v = new ParserVocabulary();
			
			_prefixTable = _v.prefix;
			_elementNameTable = _v.elementName;
			_attributeNameTable = _v.attributeName;
			_characterContentChunkTable = _v.characterContentChunk;
			_attributeValueTable = _v.attributeValue;
			
			_vIsInternal = true;
		}
		
		public void  setNameTable(System.Xml.XmlNameTable nt)
		{
			_nameTable = nt;
		}
		
		public void  setBufferSize(int bufferSize)
		{
			if (bufferSize > _octetBuffer.Length)
			{
				_bufferSize = bufferSize;
			}
		}
		
		public int getBufferSize()
		{
			return _bufferSize;
		}
		
		public void  setMaxBlockLength(int value)
		{
			_maxBlockLength = value;
		}
		
		public int getMaxBlockLength()
		{
			return _maxBlockLength;
		}
		
		public void  setRegisteredEncodingAlgorithms(System.Collections.IDictionary algorithms)
		{
			_registeredEncodingAlgorithms = algorithms;
			if (_registeredEncodingAlgorithms == null)
			{
				_registeredEncodingAlgorithms = new System.Collections.Hashtable();
			}
		}
		
		public System.Collections.IDictionary getRegisteredEncodingAlgorithms()
		{
			return _registeredEncodingAlgorithms;
		}
		
		public void  setExternalVocabularies(System.Collections.IDictionary referencedVocabularies)
		{
			_externalVocabularies = referencedVocabularies;
		}
		
		public void  setDynamicVocabulary(Vocabulary v)
		{
			throw new System.NotSupportedException();
		}
		
		public ReferencedVocabulary getExternalVocabulary()
		{
			throw new System.NotSupportedException();
		}
		
		public Vocabulary getInitialVocabulary()
		{
			throw new System.NotSupportedException();
		}
		
		public Vocabulary getDynamicVocabulary()
		{
			throw new System.NotSupportedException();
		}
		
		public Vocabulary getFinalVocabulary()
		{
			throw new System.NotSupportedException();
		}
		
		public virtual void  reset()
		{
			_terminate = _doubleTerminate = false;
			
			if (_vIsInternal)
			{
				// A vocabulary that an external one was attached to is replaced, so that the next
				// document does not read that one's tables.
				if (_v.HasExternalVocabulary())
				{
					setVocabulary(new ParserVocabulary());
					_vIsInternal = true;
				}
				else
				{
					_v.Clear();
				}
			}
		}
		
		/// <summary> Set the vocabulary decoder APIs will add decoded items,
		/// when applicable, to.
		/// 
		/// </summary>
		/// <param name="v">vocabulary to use.
		/// </param>
		public void  setVocabulary(ParserVocabulary v)
		{
			_v = v;
			
			_prefixTable = _v.prefix;
			_elementNameTable = _v.elementName;
			_attributeNameTable = _v.attributeName;
			_characterContentChunkTable = _v.characterContentChunk;
			_attributeValueTable = _v.attributeValue;
			
			_vIsInternal = false;
		}
		
		/// <summary> Get the Vocabulary populated by the decoder.
		/// Note that the vocabulary will not populated if
		/// an external vocabulary is set or if the initial vocabulary has been
		/// defined.
		/// </summary>
		/// <returns> the vocabulary populated by the decoder
		/// </returns>
		public ParserVocabulary getVocabulary()
		{
			return _v;
		}
		
		public void  setInputStream(System.IO.Stream s)
		{
			this._s = s;
			_octetBufferOffset = 0;
			_octetBufferEnd = 0;
			reset();
		}
		
		/// <summary> Decode the fast infoset document information item, if encountered</summary>
		public void  decodeDII()
		{
			int b = read();
			if (b == EncodingConstants.DOCUMENT_INITIAL_VOCABULARY_FLAG)
			{
				decodeInitialVocabulary();
			}
			else if (b != 0x00)
			{
				throw new System.IO.IOException(CommonResourceBundle.GetString("message_optinalValues"));
			}
		}
		
		public void  decodeAdditionalData()
		{
			// Decode number of additional data items
			int i = decodeNumberOfItemsOfSequence();
			for (int n = 0; n < i; n++)
			{
				// Decode URI of additional data
				decodeNonEmptyOctetStringOnSecondBitAsUtf8String();
				
				// Decode length of additional data
				decodeNonEmptyOctetStringLengthOnSecondBit();
				
				ensureOctetBufferSize();
				
				// Skip additional data
				_octetBufferStart = _octetBufferOffset;
				_octetBufferOffset += _octetBufferLength;
			}
		}
		
		/// <summary> Decode the initial vocabulary</summary>
		public void  decodeInitialVocabulary()
		{
			int b1 = read();
			int b2 = read();
			
			// Check for External Vocabulary
			if (b1 == EncodingConstants.INITIAL_VOCABULARY_EXTERNAL_VOCABULARY_FLAG && b2 == 0x00)
			{
				decodeExternalVocabularyURI();
				return ;
			}
			
			if ((b1 & EncodingConstants.INITIAL_VOCABULARY_EXTERNAL_VOCABULARY_FLAG) > 0)
			{
				decodeExternalVocabularyURI();
			}
			
			// Check the existence of each table
			
			// Read restricted alphabets
			if ((b1 & EncodingConstants.INITIAL_VOCABULARY_RESTRICTED_ALPHABETS_FLAG) > 0)
			{
				decodeTableItems(_v.restrictedAlphabet);
			}
			
			// Read encoding algorithms
			if ((b1 & EncodingConstants.INITIAL_VOCABULARY_ENCODING_ALGORITHMS_FLAG) > 0)
			{
				decodeTableItems(_v.encodingAlgorithm);
			}
			
			// Read prefixes
			if ((b1 & EncodingConstants.INITIAL_VOCABULARY_PREFIXES_FLAG) > 0)
			{
				decodeTableItems(_v.prefix);
			}
			
			// Read namespace names
			if ((b1 & EncodingConstants.INITIAL_VOCABULARY_NAMESPACE_NAMES_FLAG) > 0)
			{
				decodeTableItems(_v.namespaceName);
			}
			
			// Read local names
			if ((b2 & EncodingConstants.INITIAL_VOCABULARY_LOCAL_NAMES_FLAG) > 0)
			{
				decodeTableItems(_v.localName);
			}
			
			// Read other local names
			if ((b2 & EncodingConstants.INITIAL_VOCABULARY_OTHER_NCNAMES_FLAG) > 0)
			{
				decodeTableItems(_v.otherNCName);
			}
			
			// Read other URIs
			if ((b2 & EncodingConstants.INITIAL_VOCABULARY_OTHER_URIS_FLAG) > 0)
			{
				decodeTableItems(_v.otherURI);
			}
			
			// Read attribute value items
			if ((b2 & EncodingConstants.INITIAL_VOCABULARY_ATTRIBUTE_VALUES_FLAG) > 0)
			{
				decodeTableItems(_v.attributeValue);
			}
			
			// Read character content chunks
			if ((b2 & EncodingConstants.INITIAL_VOCABULARY_CONTENT_CHARACTER_CHUNKS_FLAG) > 0)
			{
				decodeTableItems(_v.characterContentChunk);
			}
			
			// Read other strings
			if ((b2 & EncodingConstants.INITIAL_VOCABULARY_OTHER_STRINGS_FLAG) > 0)
			{
				decodeTableItems(_v.otherString);
			}
			
			// Read element names
			if ((b2 & EncodingConstants.INITIAL_VOCABULARY_ELEMENT_NAME_SURROGATES_FLAG) > 0)
			{
				decodeTableItems(_v.elementName, false);
			}
			
			// Read attribute names
			if ((b2 & EncodingConstants.INITIAL_VOCABULARY_ATTRIBUTE_NAME_SURROGATES_FLAG) > 0)
			{
				decodeTableItems(_v.attributeName, true);
			}
		}
		
		/// <summary> Decode an external vocabulary URI</summary>
		public void  decodeExternalVocabularyURI()
		{
			if (_externalVocabularies == null)
			{
				throw new System.IO.IOException(CommonResourceBundle.GetString("message_noExternalVocabularies"));
			}
			
			// Get URI
			System.String URI = decodeNonEmptyOctetStringOnSecondBitAsUtf8String();
			
			// Retrieve External Vocabulary
			ParserVocabulary v = (ParserVocabulary) _externalVocabularies[URI];
			if (v == null)
			{
				throw new FastInfosetException(CommonResourceBundle.GetString("message_externalVocabularyNotRegistered", new System.Object[]{URI}));
			}
			
			_v.SetReferencedVocabulary(URI, v, false);
		}
		
		/// <summary> Decode table items to a string table</summary>
		public void  decodeTableItems(StringArray array)
		{
			int size = decodeNumberOfItemsOfSequence();
			for (int i = 0; i < size; i++)
			{
				array.Add(decodeNonEmptyOctetStringOnSecondBitAsUtf8String());
			}
		}
		
		/// <summary> Decode table items to a prefix table</summary>
		public void  decodeTableItems(PrefixArray array)
		{
			int size = decodeNumberOfItemsOfSequence();
			for (int i = 0; i < size; i++)
			{
				array.Add(decodeNonEmptyOctetStringOnSecondBitAsUtf8String());
			}
		}
		
		/// <summary> Decode table items to a char array table</summary>
		public void  decodeTableItems(ContiguousCharArrayArray array)
		{
			int size = decodeNumberOfItemsOfSequence();
			for (int i = 0; i < size; i++)
			{
				if (decodeNonIdentifyingStringOnFirstBit() == NISTRING_STRING)
				{
					array.Add(_charBuffer, _charBufferLength);
				}
				else
				{
					throw new FastInfosetException(CommonResourceBundle.GetString("message_illegalState"));
				}
			}
		}
		
		/// <summary> Decode table items to a char array table</summary>
		public void  decodeTableItems(CharArrayArray array)
		{
			int size = decodeNumberOfItemsOfSequence();
			for (int i = 0; i < size; i++)
			{
				if (decodeNonIdentifyingStringOnFirstBit() == NISTRING_STRING)
				{
					array.Add(
						new CharArray(_charBuffer, 0, _charBufferLength, true));
				}
				else
				{
					throw new FastInfosetException(CommonResourceBundle.GetString("message_illegalState"));
				}
			}
		}
		
		/// <summary> Decode table items to a qualified name table</summary>
		public void  decodeTableItems(QualifiedNameArray array, bool isAttribute)
		{
			int size = decodeNumberOfItemsOfSequence();
			for (int i = 0; i < size; i++)
			{
				int b = read();
				
				System.String prefix = System.String.Empty;
				int prefixIndex = - 1;
				if ((b & EncodingConstants.NAME_SURROGATE_PREFIX_FLAG) > 0)
				{
					prefixIndex = decodeIntegerIndexOnSecondBit();
					prefix = _v.prefix.Get(prefixIndex);
				}
				
				System.String namespaceName = System.String.Empty;
				int namespaceNameIndex = - 1;
				if ((b & EncodingConstants.NAME_SURROGATE_NAME_FLAG) > 0)
				{
					namespaceNameIndex = decodeIntegerIndexOnSecondBit();
					namespaceName = _v.namespaceName.Get(namespaceNameIndex);
				}
				
				if (namespaceName == System.String.Empty && prefix != System.String.Empty)
				{
					throw new FastInfosetException(CommonResourceBundle.GetString("message_missingNamespace"));
				}
				
				int localNameIndex = decodeIntegerIndexOnSecondBit();
				System.String localName = _v.localName.Get(localNameIndex);
				
				QualifiedName q = new QualifiedName(prefix, namespaceName, localName, prefixIndex, namespaceNameIndex, localNameIndex, _charBuffer, _nameTable);
				if (isAttribute)
				{
					q.createAttributeValues(DuplicateAttributeVerifier.MAP_SIZE);
				}
				
				array.Add(q);
			}
		}
		
		public int decodeNumberOfItemsOfSequence()
		{
			// The count is written less one: 1 to 128 in seven bits, more in twenty bits less 129.
			int b = read();
			if (b < 0x80)
			{
				return b + 1;
			}
			else
			{
				return ((b & 0x0F) << 16 | (read() << 8) | read()) + 129;
			}
		}
		
		public void  decodeNotations()
		{
			if (_notations == null)
			{
				_notations = new System.Collections.ArrayList();
			}
			else
			{
				_notations.Clear();
			}
			
			int b = read();
			while ((b & EncodingConstants.NOTATIONS_MASK) == EncodingConstants.NOTATIONS)
			{
				// Decode name
				System.String name = decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherNCName);
				
				// Decode system identifier
				System.String systemIdentifier = (b & EncodingConstants.NOTATIONS_SYSTEM_IDENTIFIER_FLAG) > 0?decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherURI):System.String.Empty;
				
				// Decode public identifier
				System.String publicIdentifier = (b & EncodingConstants.NOTATIONS_PUBLIC_IDENTIFIER_FLAG) > 0?decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherURI):System.String.Empty;
				
				// Create and add notation
				Notation notation = new Notation(name, systemIdentifier, publicIdentifier);
				_notations.Add(notation);
				
				// read next byte
				b = read();
			}
			
			// Verify information item ends correctly
			if (b != EncodingConstants.TERMINATOR)
			{
				throw new FastInfosetException(CommonResourceBundle.GetString("message_IIsNotTerminatedCorrectly"));
			}
		}
		
		public void  decodeUnparsedEntities()
		{
			if (_unparsedEntities == null)
			{
				_unparsedEntities = new System.Collections.ArrayList();
			}
			else
			{
				_unparsedEntities.Clear();
			}
			
			int b = read();
			while ((b & EncodingConstants.UNPARSED_ENTITIES_MASK) == EncodingConstants.UNPARSED_ENTITIES)
			{
				// Decode name
				System.String name = decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherNCName);
				
				// Decode system identifier
				System.String systemIdentifier = decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherURI);
				
				// Decode public identifier
				System.String publicIdentifier = (b & EncodingConstants.UNPARSED_ENTITIES_PUBLIC_IDENTIFIER_FLAG) > 0?decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherURI):System.String.Empty;
				
				// Decode notation name
				System.String notationName = decodeIdentifyingNonEmptyStringOnFirstBit(_v.otherNCName);
				
				// Create and add unparsed entity
				UnparsedEntity ue = new UnparsedEntity(name, systemIdentifier, publicIdentifier, notationName);
				_unparsedEntities.Add(ue);
				
				// read next byte
				b = read();
			}
			
			// Verify information item ends correctly
			if (b != EncodingConstants.TERMINATOR)
			{
				throw new FastInfosetException(CommonResourceBundle.GetString("message_unparsedEntities"));
			}
		}
		
		public System.String decodeCharacterEncodingScheme()
		{
			// Decode character encoding
			return decodeNonEmptyOctetStringOnSecondBitAsUtf8String();
		}
		
		public System.String decodeOtherString()
		{
			switch (decodeNonIdentifyingStringOnFirstBit())
			{
				
				case NISTRING_STRING: 
					System.String v = new System.String(_charBuffer, 0, _charBufferLength);
					if (_addToTable)
						_v.otherString.Add(new CharArrayString(v));
					return v;
				
				case NISTRING_ENCODING_ALGORITHM: 
					throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingNotSupported"));
				
				
				case NISTRING_INDEX: 
					return _v.otherString.Get(_integer).ToString();
				
				
				case NISTRING_EMPTY_STRING: 
				default: 
					return System.String.Empty;
				
			}
		}
		
		/// <summary> Decodes an Element Information Item, with a index of greater
		/// then 32 but less then 2048+32, and with no namespace URI, no
		/// prefix, and no attributes, from a stream.
		/// 
		/// It is assumed the first bit and second bit of the
		/// first octet has been decoded.
		/// 
		/// </summary>
		/// <returns> the QualifiedName of the element information item,
		/// this must not be modified.
		/// </returns>
		internal QualifiedName decodeEIIIndexMedium()
		{
			int index = (((_b & EncodingConstants.INTEGER_3RD_BIT_MEDIUM_MASK) << 8) | read()) + EncodingConstants.INTEGER_3RD_BIT_SMALL_LIMIT;
			return _v.elementName._array[index];
		}
		
		/// <summary> Decodes an Element Information Item, with an index of greater
		/// then 2048+32 and less then 1048576+2048+32,
		/// and with no namespace URI, no prefix, and no attributes, from a stream.
		/// 
		/// It is assumed the first bit, second bit, and third bit of the
		/// first octet has been decoded.
		/// 
		/// </summary>
		/// <returns> the QualifiedName of the element information item,
		/// this must not be modified.
		/// </returns>
		internal QualifiedName decodeEIIIndexLarge()
		{
			int index;
			// If the 4th bit is not set, then the index is no larger
			// then 524288+2048
			if ((_b & 0x30) == 0x20)
			{
				index = (((_b & EncodingConstants.INTEGER_3RD_BIT_LARGE_MASK) << 16) | (read() << 8) | read()) + EncodingConstants.INTEGER_3RD_BIT_MEDIUM_LIMIT;
			}
			else
			{
				index = (((read() & EncodingConstants.INTEGER_3RD_BIT_LARGE_LARGE_MASK) << 16) | (read() << 8) | read()) + EncodingConstants.INTEGER_3RD_BIT_LARGE_LIMIT;
			}
			
			return _v.elementName._array[index];
		}
		
		/// <summary> Decodes an Element Information Item, with a literal Qualified Name,
		/// from a stream.
		/// 
		/// It is assumed the first three bits of the
		/// first octet has been decoded.
		/// 
		/// </summary>
		/// <returns> the QualifiedName of the element information item,
		/// this must not be modified.
		/// </returns>
		internal QualifiedName decodeLiteralQualifiedName(int state)
		{
			switch (state)
			{
				
				case 0: 
					return new QualifiedName(System.String.Empty, System.String.Empty, decodeIdentifyingNonEmptyStringOnFirstBit(_v.localName), - 1, - 1, _identifier, null, _nameTable);
				
				
				case 1: 
					return new QualifiedName(System.String.Empty, decodeIdentifyingNonEmptyStringIndexOnFirstBitAsNamespaceName(false), decodeIdentifyingNonEmptyStringOnFirstBit(_v.localName), - 1, _namespaceNameIndex, _identifier, null, _nameTable);
				
				
				case 2: 
					// Prefix present without a namespace name
					throw new FastInfosetException(CommonResourceBundle.GetString("message_qNameMissingNamespaceName"));
				
				
				case 3: 
					return new QualifiedName(
						decodeIdentifyingNonEmptyStringIndexOnFirstBitAsPrefix(true), decodeIdentifyingNonEmptyStringIndexOnFirstBitAsNamespaceName(true), decodeIdentifyingNonEmptyStringOnFirstBit(_v.localName), _prefixIndex, _namespaceNameIndex, _identifier, _charBuffer, _nameTable);
				
				
				default: 
					throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingEII"));
				
			}
		}
		
		/// <summary> Decodes a non-identifying string on the first bit from a stream.
		/// <p>
		/// This method assumes that the fist bit has been decoded
		/// and is the bit being evaluated.
		/// 
		/// </summary>
		/// <returns> NISTRING_STRING the string has been decoded
		/// NISTRING_INDEX the index had been decoded and the identifier
		/// and integer variables set.
		/// NISTRING_ENCODING_ALGORITHM the encoding algorithm has been decoded and
		/// the identifier is set
		/// NISTRING_EMPTY_STRING the string was empty
		/// 
		/// </returns>
		public int decodeNonIdentifyingStringOnFirstBit()
		{
			int b = read();
			
			switch (DecoderStateTables.NISTRING[b])
			{
				
				case 0: 
					// Strings
					_addToTable = (b & EncodingConstants.NISTRING_ADD_TO_TABLE_FLAG) > 0;
					_octetBufferLength = (b & EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_SMALL_MASK) + 1;
					decodeUtf8StringAsCharBuffer();
					return NISTRING_STRING;
				
				
				
				case 1: 
					// Strings
					_addToTable = (b & EncodingConstants.NISTRING_ADD_TO_TABLE_FLAG) > 0;
					_octetBufferLength = read() + EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_SMALL_LIMIT;
					decodeUtf8StringAsCharBuffer();
					return NISTRING_STRING;
				
				
				
				case 2: 
					// Strings
					_addToTable = (b & EncodingConstants.NISTRING_ADD_TO_TABLE_FLAG) > 0;
					int length = (read() << 24) | (read() << 16) | (read() << 8) | read();
					_octetBufferLength = length + EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_MEDIUM_LIMIT;
					decodeUtf8StringAsCharBuffer();
					return NISTRING_STRING;
				
				
				
				case 3: 
					// Strings
					_addToTable = (b & EncodingConstants.NISTRING_ADD_TO_TABLE_FLAG) > 0;
					_octetBufferLength = (b & EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_SMALL_MASK) + 1;
					decodeUtf16StringAsCharBuffer();
					return NISTRING_STRING;
				
				
				
				case 4: 
					// Strings
					_addToTable = (b & EncodingConstants.NISTRING_ADD_TO_TABLE_FLAG) > 0;
					_octetBufferLength = read() + EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_SMALL_LIMIT;
					decodeUtf16StringAsCharBuffer();
					return NISTRING_STRING;
				
				
				case 5: 
					// Strings
					_addToTable = (b & EncodingConstants.NISTRING_ADD_TO_TABLE_FLAG) > 0;
					int utf16Length = (read() << 24) | (read() << 16) | (read() << 8) | read();
					_octetBufferLength = utf16Length + EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_MEDIUM_LIMIT;
					decodeUtf16StringAsCharBuffer();
					return NISTRING_STRING;
				
				
				
				case 6: 
					// Identifiers
					_addToTable = (b & EncodingConstants.NISTRING_ADD_TO_TABLE_FLAG) > 0;
					_identifier = (b & 0x0F) << 4;
					int b1 = read();
					_identifier |= (b1 & 0xF0) >> 4;
					
					decodeOctetsOnFifthBitOfNonIdentifyingStringOnFirstBit(b1);
					
					// Decode chars
					decodeRestrictedAlphabetAsCharBuffer();
					return NISTRING_STRING;
				
				
				
				case 7: 
					// Identifiers
					_addToTable = (b & EncodingConstants.NISTRING_ADD_TO_TABLE_FLAG) > 0;
					_identifier = (b & 0x0F) << 4;
					int b2 = read();
					_identifier |= (b2 & 0xF0) >> 4;
					
					decodeOctetsOnFifthBitOfNonIdentifyingStringOnFirstBit(b2);
					
					return NISTRING_ENCODING_ALGORITHM;
				
				
				case 8: 
					// Integers
					_integer = (b & EncodingConstants.INTEGER_2ND_BIT_SMALL_MASK);
					return NISTRING_INDEX;
				
				
				case 9: 
					// Integers
					_integer = ((b & EncodingConstants.INTEGER_2ND_BIT_MEDIUM_MASK) << 8 | read()) + EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT;
					return NISTRING_INDEX;
				
				
				
				case 10: 
					// Integers
					_integer = ((b & EncodingConstants.INTEGER_2ND_BIT_LARGE_MASK) << 16 | (read() << 8) | read()) + EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT;
					return NISTRING_INDEX;
				
				
				
				case 11: 
					// Empty
					return NISTRING_EMPTY_STRING;
				
				default: 
					throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingNonIdentifyingString"));
				
			}
		}
		
		/// <summary> Decode the length and octets on the
		/// fifth bit of a NonIdentifyingStringOnFirstBit, and where the
		/// identifier has a value of '6' or '7'.
		/// 
		/// </summary>
		/// <param name="b">the octet.
		/// </param>
		public void  decodeOctetsOnFifthBitOfNonIdentifyingStringOnFirstBit(int b)
		{
			b = b & 0x0F;
			
			switch (DecoderStateTables.NISTRING[b])
			{
				
				case 0: 
					_octetBufferLength = (b) + 1;
					break;
				
				
				
				case 1: 
					_octetBufferLength = read() + EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_SMALL_LIMIT;
					break;
				
				
				
				case 2: 
					int length = (read() << 24) | (read() << 16) | (read() << 8) | read();
					_octetBufferLength = length + EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_MEDIUM_LIMIT;
					break;
				
				
				default: 
					throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingOctets"));
				
			}
			
			ensureOctetBufferSize();
			
			// Update octet buffer record the start of the octets
			// and moving passed the octets
			_octetBufferStart = _octetBufferOffset;
			_octetBufferOffset += _octetBufferLength;
		}
		
		/// <summary> Decode the length and octets on the
		/// seventh bit of a NonIdentifyingStringOnFirstBit, and where the
		/// identifier has a value of '0100'.
		/// 
		/// </summary>
		/// <param name="b">the octet.
		/// </param>
		public void  decodeOctetsOnSeventhBitOfNonIdentifyingStringOnThirdBit(int b)
		{
			switch (b & 0x03)
			{
				
				
				case 0: 
					_octetBufferLength = 0x1;
					break;
				
				
				case 1: 
					_octetBufferLength = 0x2;
					break;
				
				
				case 2: 
					_octetBufferLength = read() + EncodingConstants.OCTET_STRING_LENGTH_7TH_BIT_SMALL_LIMIT;
					break;
				
				
				case 3:  
					_octetBufferLength = (read() << 24) | (read() << 16) | (read() << 8) | read();
					_octetBufferLength += EncodingConstants.OCTET_STRING_LENGTH_7TH_BIT_MEDIUM_LIMIT;
					break;
				
				}
			
			ensureOctetBufferSize();
			
			// Update octet buffer record the start of the octets
			// and moving passed the octets
			_octetBufferStart = _octetBufferOffset;
			_octetBufferOffset += _octetBufferLength;
		}
		
		/// <summary> Decode an identifying non-empty string from a table on the
		/// first bit from a stream.
		/// </summary>
		/// <param name="table">the table of identified non-ampty strings
		/// </param>
		/// <returns> the non-identifying string.
		/// </returns>
		public System.String decodeIdentifyingNonEmptyStringOnFirstBit(StringArray table)
		{
			
			int b = read();
			
			switch (DecoderStateTables.ISTRING[b])
			{
				
				
				case 0: 
					_octetBufferLength = (b) + 1;
					decodeUtf8StringAsCharBuffer();
					System.String smallLiteral = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_identifier = table.Add(smallLiteral) - 1;
					return smallLiteral;
				
				
				case 1: 
					_octetBufferLength = read() + EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_SMALL_LIMIT;
					decodeUtf8StringAsCharBuffer();
					System.String mediumLiteral = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_identifier = table.Add(mediumLiteral) - 1;
					return mediumLiteral;
				
				
				case 2: 
					int length = (read() << 24) | (read() << 16) | (read() << 8) | read();
					_octetBufferLength = length + EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_MEDIUM_LIMIT;
					decodeUtf8StringAsCharBuffer();
					System.String largeLiteral = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_identifier = table.Add(largeLiteral) - 1;
					return largeLiteral;
				
				
				case 3: 
					_identifier = (b & EncodingConstants.INTEGER_2ND_BIT_SMALL_MASK);
					return table._array[_identifier];
				
				
				case 4: 
					_identifier = ((b & EncodingConstants.INTEGER_2ND_BIT_MEDIUM_MASK) << 8 | read()) + EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT;
					return table._array[_identifier];
				
				
				case 5: 
					_identifier = ((b & EncodingConstants.INTEGER_2ND_BIT_LARGE_MASK) << 16 | (read() << 8) | read()) + EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT;
					return table._array[_identifier];
				
				
				default: 
					throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingIdentifyingString"));
				
			}
		}
		
		/// <summary> Decode an identifying non-empty string on the first bit from a stream
		/// as a prefix
		/// </summary>
		/// <param name="namespaceNamePresent">true if namespace name is present
		/// </param>
		/// <returns> the non-identifying string.
		/// </returns>
		public System.String decodeIdentifyingNonEmptyStringOnFirstBitAsPrefix(bool namespaceNamePresent)
		{
			
			int b = read();
			switch (DecoderStateTables.ISTRING_PREFIX_NAMESPACE[b])
			{
				
				case 6: 
					// Check for prefix xml
					_octetBufferLength = EncodingConstants.XML_NAMESPACE_PREFIX_LENGTH;
					decodeUtf8StringAsCharBuffer();
					if (_charBuffer[0] == 'x' && _charBuffer[1] == 'm' && _charBuffer[2] == 'l')
					{
						throw new FastInfosetException(CommonResourceBundle.GetString("message_prefixIllegal"));
					}
					
					System.String xmlLengthPrefix = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_prefixIndex = _v.prefix.Add(xmlLengthPrefix);
					return xmlLengthPrefix;
				
				
				case 7: 
					// Check for prefix xmlns
					_octetBufferLength = EncodingConstants.XMLNS_NAMESPACE_PREFIX_LENGTH;
					decodeUtf8StringAsCharBuffer();
					if (_charBuffer[0] == 'x' && _charBuffer[1] == 'm' && _charBuffer[2] == 'l' && _charBuffer[3] == 'n' && _charBuffer[4] == 's')
					{
						throw new FastInfosetException(CommonResourceBundle.GetString("message_xmlns"));
					}
					
					System.String xmlnsLengthPrefix = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_prefixIndex = _v.prefix.Add(xmlnsLengthPrefix);
					return xmlnsLengthPrefix;
				
				
				case 0: 
				case 8: 
				case 9: 
					_octetBufferLength = (b) + 1;
					decodeUtf8StringAsCharBuffer();
					System.String smallPrefix = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_prefixIndex = _v.prefix.Add(smallPrefix);
					return smallPrefix;
				
				
				case 1: 
					_octetBufferLength = read() + EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_SMALL_LIMIT;
					decodeUtf8StringAsCharBuffer();
					System.String mediumPrefix = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_prefixIndex = _v.prefix.Add(mediumPrefix);
					return mediumPrefix;
				
				
				case 2: 
					int length = (read() << 24) | (read() << 16) | (read() << 8) | read();
					_octetBufferLength = length + EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_MEDIUM_LIMIT;
					decodeUtf8StringAsCharBuffer();
					System.String largePrefix = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_prefixIndex = _v.prefix.Add(largePrefix);
					return largePrefix;
				
				
				case 10: 
					// Bind namespace name "http://www.w3.org/XML/1998/namespace"
					// to prefix "xml"
					if (namespaceNamePresent)
					{
						// Set prefix index to zero
						_prefixIndex = 0;
						if (DecoderStateTables.ISTRING_PREFIX_NAMESPACE[peek()] != 0xa)
						{
							throw new FastInfosetException(CommonResourceBundle.GetString("message_wrongNamespaceName"));
						}
						return "xml";
					}
					else
					{
						throw new FastInfosetException(CommonResourceBundle.GetString("message_missingNamespaceName"));
					}
				
				
				case 3: 
					_prefixIndex = (b & EncodingConstants.INTEGER_2ND_BIT_SMALL_MASK);
					return _v.prefix._array[_prefixIndex - 1];
				
				
				
				case 4: 
					_prefixIndex = ((b & EncodingConstants.INTEGER_2ND_BIT_MEDIUM_MASK) << 8 | read()) + EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT;
					return _v.prefix._array[_prefixIndex - 1];
				
				
				
				case 5: 
					_prefixIndex = ((b & EncodingConstants.INTEGER_2ND_BIT_LARGE_MASK) << 16 | (read() << 8) | read()) + EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT;
					return _v.prefix._array[_prefixIndex - 1];
				
				
				default: 
					throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingIdentifyingStringForPrefix"));
				
			}
		}
		
		/// <summary> Decode an identifying non-empty string on the first bit from a stream
		/// as a prefix
		/// </summary>
		/// <param name="namespaceNamePresent">true if namespace name is present
		/// </param>
		/// <returns> the non-identifying string.
		/// </returns>
		public System.String decodeIdentifyingNonEmptyStringIndexOnFirstBitAsPrefix(bool namespaceNamePresent)
		{
			int b = read();
			switch (DecoderStateTables.ISTRING_PREFIX_NAMESPACE[b])
			{
				
				case 10:  
					// Bind namespace name "http://www.w3.org/XML/1998/namespace"
					// to prefix "xml"
					if (namespaceNamePresent)
					{
						// Set prefix index to zero
						_prefixIndex = 0;
						if (DecoderStateTables.ISTRING_PREFIX_NAMESPACE[peek()] != 0xa)
						{
							throw new FastInfosetException(CommonResourceBundle.GetString("message_wrongNamespaceName"));
						}
						return "xml";
					}
					else
					{
						throw new FastInfosetException(CommonResourceBundle.GetString("message_missingNamespaceName"));
					}
				
				case 3: 
					_prefixIndex = (b & EncodingConstants.INTEGER_2ND_BIT_SMALL_MASK);
					return _v.prefix._array[_prefixIndex - 1];
				
				case 4: 
					_prefixIndex = ((b & EncodingConstants.INTEGER_2ND_BIT_MEDIUM_MASK) << 8 | read()) + EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT;
					return _v.prefix._array[_prefixIndex - 1];
				
				case 5: 
					_prefixIndex = ((b & EncodingConstants.INTEGER_2ND_BIT_LARGE_MASK) << 16 | (read() << 8) | read()) + EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT;
					return _v.prefix._array[_prefixIndex - 1];
				}
			
			throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingIdentifyingStringForPrefix"));
		}
		
		/// <summary> Decode an identifying non-empty string on the first bit from a stream
		/// as a namespace name
		/// </summary>
		/// <param name="prefixPresent">true if prefix is present
		/// </param>
		/// <returns> the non-identifying string.
		/// </returns>
		public System.String decodeIdentifyingNonEmptyStringOnFirstBitAsNamespaceName(bool prefixPresent)
		{
			int b = read();
			switch (DecoderStateTables.ISTRING_PREFIX_NAMESPACE[b])
			{
				
				case 0:
				case 6:
				case 7:
					_octetBufferLength = (b) + 1;
					decodeUtf8StringAsCharBuffer();
					System.String smallNamespaceName = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_namespaceNameIndex = _v.namespaceName.Add(smallNamespaceName);
					return smallNamespaceName;
				
				
				case 8:  
					// Check for namespace name http://www.w3.org/2000/xmlns/
					_octetBufferLength = EncodingConstants.XMLNS_NAMESPACE_NAME_LENGTH;
					decodeUtf8StringAsCharBuffer();
					if (compareCharsWithCharBufferFromEndToStart(EncodingConstants.XMLNS_NAMESPACE_NAME_CHARS))
					{
						throw new FastInfosetException(CommonResourceBundle.GetString("message_xmlnsConnotBeBoundToPrefix"));
					}
					System.String xmlnsLengthNamespaceName = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_namespaceNameIndex = _v.namespaceName.Add(xmlnsLengthNamespaceName);
					return xmlnsLengthNamespaceName;
				
				
				case 9:  
					// Check for namespace name http://www.w3.org/XML/1998/namespace
					_octetBufferLength = EncodingConstants.XML_NAMESPACE_NAME_LENGTH;
					decodeUtf8StringAsCharBuffer();
					if (compareCharsWithCharBufferFromEndToStart(EncodingConstants.XML_NAMESPACE_NAME_CHARS))
					{
						throw new FastInfosetException(CommonResourceBundle.GetString("message_illegalNamespaceName"));
					}
					System.String xmlLengthNamespaceName = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_namespaceNameIndex = _v.namespaceName.Add(xmlLengthNamespaceName);
					return xmlLengthNamespaceName;
				
				
				case 1:  
					_octetBufferLength = read() + EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_SMALL_LIMIT;
					decodeUtf8StringAsCharBuffer();
					System.String mediumNamespaceName = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_namespaceNameIndex = _v.namespaceName.Add(mediumNamespaceName);
					return mediumNamespaceName;
				
				
				case 2:  
					int length = (read() << 24) | (read() << 16) | (read() << 8) | read();
					_octetBufferLength = length + EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_MEDIUM_LIMIT;
					decodeUtf8StringAsCharBuffer();
					System.String largeNamespaceName = _nameTable.Add(_charBuffer, 0, _charBufferLength);
					_namespaceNameIndex = _v.namespaceName.Add(largeNamespaceName);
					return largeNamespaceName;
				
				
				case 10: 
					// Bind namespace name "http://www.w3.org/XML/1998/namespace"
					// to prefix "xml"
					if (prefixPresent)
					{
						// Set prefix index to zero
						_namespaceNameIndex = 0;
						return "http://www.w3.org/XML/1998/namespace";
					}
					else
					{
						throw new FastInfosetException(CommonResourceBundle.GetString("message_namespaceWithoutPrefix"));
					}
				
				
				case 3: 
					_namespaceNameIndex = (b & EncodingConstants.INTEGER_2ND_BIT_SMALL_MASK);
					return _v.namespaceName._array[_namespaceNameIndex - 1];
				
				
				
				case 4: 
					_namespaceNameIndex = ((b & EncodingConstants.INTEGER_2ND_BIT_MEDIUM_MASK) << 8 | read()) + EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT;
					return _v.namespaceName._array[_namespaceNameIndex - 1];
				
				
				
				case 5: 
					_namespaceNameIndex = ((b & EncodingConstants.INTEGER_2ND_BIT_LARGE_MASK) << 16 | (read() << 8) | read()) + EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT;
					return _v.namespaceName._array[_namespaceNameIndex - 1];
				
				
				default: 
					throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingForNamespaceName"));
				
			}
		}
		
		/// <summary> Decode an identifying non-empty string on the first bit from a stream
		/// as a namespace name
		/// </summary>
		/// <param name="prefixPresent">true if prefix is present
		/// </param>
		/// <returns> the non-identifying string.
		/// </returns>
		public System.String decodeIdentifyingNonEmptyStringIndexOnFirstBitAsNamespaceName(bool prefixPresent)
		{
			int b = read();
			switch (DecoderStateTables.ISTRING_PREFIX_NAMESPACE[b])
			{
				
				case 10: 
					// Bind namespace name "http://www.w3.org/XML/1998/namespace"
					// to prefix "xml"
					if (prefixPresent)
					{
						// Set prefix index to zero
						_namespaceNameIndex = 0;
						return "http://www.w3.org/XML/1998/namespace";
					}
					else
					{
						throw new FastInfosetException(CommonResourceBundle.GetString("message_namespaceWithoutPrefix"));
					}
				
				case 3: 
					_namespaceNameIndex = (b & EncodingConstants.INTEGER_2ND_BIT_SMALL_MASK);
					return _v.namespaceName._array[_namespaceNameIndex - 1];
				
				
				case 4: 
					_namespaceNameIndex = ((b & EncodingConstants.INTEGER_2ND_BIT_MEDIUM_MASK) << 8 | read()) + EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT;
					return _v.namespaceName._array[_namespaceNameIndex - 1];
				
				
				
				case 5: 
					_namespaceNameIndex = ((b & EncodingConstants.INTEGER_2ND_BIT_LARGE_MASK) << 16 | (read() << 8) | read()) + EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT;
					return _v.namespaceName._array[_namespaceNameIndex - 1];
				}
			
			throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingForNamespaceName"));
		}
		
		/// <summary> Compare characters from the decoder's character buffer from the end to
		/// the start with characters from the specified character buffer.
		/// 
		/// </summary>
		/// <param name="c">the characters to compare.
		/// </param>
		/// <returns> true if every character in the decoder character buffer
		/// equals the character at the same position in c.
		/// </returns>
		public bool compareCharsWithCharBufferFromEndToStart(char[] c)
		{
			int i = _charBufferLength;
			while ((--i) >= 0)
			{
				if (c[i] != _charBuffer[i])
					return false;
			}
			return true;
		}
		
		/// <summary> Decode a non-empty octet string on the second bit as a UTF-8 string from
		/// a stream.
		/// 
		/// It is assumed the first bit and second bit of the
		/// first octet has been decoded.
		/// 
		/// </summary>
		/// <returns> the string
		/// </returns>
		public System.String decodeNonEmptyOctetStringOnSecondBitAsUtf8String()
		{
			decodeNonEmptyOctetStringOnSecondBitAsUtf8CharArray();
			return new System.String(_charBuffer, 0, _charBufferLength);
		}
		
		/// <summary> Decode a non-empty octet encoded character string on the second bit
		/// from a stream. Characters are decoded replacing any contents of the
		/// character buffer.
		/// 
		/// It is assumed the first bit and second bit of the
		/// first octet has been decoded.
		/// </summary>
		public void  decodeNonEmptyOctetStringOnSecondBitAsUtf8CharArray()
		{
			decodeNonEmptyOctetStringLengthOnSecondBit();
			decodeUtf8StringAsCharBuffer();
		}
		
		/// <summary> Decode the length of an octet encoded character string on the second bit
		/// from a stream. This method can be used in conjunction with decodeUtf8StringAsCharBuffer.
		/// 
		/// It is assumed the first bit and second bit of the
		/// first octet has been decoded.
		/// </summary>
		public void  decodeNonEmptyOctetStringLengthOnSecondBit()
		{
			int b = read();
			
			switch (DecoderStateTables.ISTRING[b])
			{
				
				case 0: 
					_octetBufferLength = (b) + 1;
					break;
				
				
				case 1: 
					_octetBufferLength = read() + EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_SMALL_LIMIT;
					break;
				
				
				case 2: 
					int length = (read() << 24) | (read() << 16) | (read() << 8) | read();
					_octetBufferLength = length + EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_MEDIUM_LIMIT;
					break;
				
				
				default: 
					throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingNonEmptyOctet"));
				
			}
		}
		
		/// <summary> Decode an integer that references a string index on the second bit
		/// from a stream.
		/// 
		/// It is assumed the first bit and second bit of the
		/// first octet has been decoded.
		/// 
		/// </summary>
		/// <returns> the string.
		/// </returns>
		public int decodeIntegerIndexOnSecondBit()
		{
			int b = read();
			
			switch (DecoderStateTables.ISTRING[b])
			{
				
				case 3: 
					return (b & EncodingConstants.INTEGER_2ND_BIT_SMALL_MASK);
				
				case 4: 
					return ((b & EncodingConstants.INTEGER_2ND_BIT_MEDIUM_MASK) << 8 | read()) + EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT;
				
				case 5: 
					return ((b & EncodingConstants.INTEGER_2ND_BIT_LARGE_MASK) << 16 | (read() << 8) | read()) + EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT;
				
				default:  
					throw new FastInfosetException(CommonResourceBundle.GetString("message_decodingIndexOnSecondBit"));
				
			}
		}
		
		public void  decodeHeader()
		{
			if (!_isFastInfosetDocument())
			{
				throw new FastInfosetException(CommonResourceBundle.GetString("message_notFIDocument"));
			}
		}
		
		/// <summary> Decode a restricted alphabet.
		/// 
		/// The buffer for the restricted alphabet is replaced.
		/// 
		/// The identifier specifies the built-in restricted alphabet or
		/// the restricted alphabet within the vocabulary to use.
		/// 
		/// </summary>
		/// <throws>  FastInfosetException if the state variable is incorrect </throws>
		internal void  decodeRestrictedAlphabetAsCharBuffer()
		{
			if (_identifier <= EncodingConstants.RESTRICTED_ALPHABET_BUILTIN_END)
			{
				decodeFourBitAlphabetOctetsAsCharBuffer(BuiltInRestrictedAlphabets.table[_identifier]);
			}
			else if (_identifier >= EncodingConstants.RESTRICTED_ALPHABET_APPLICATION_START)
			{
				CharArray ca = _v.restrictedAlphabet.Get(_identifier - EncodingConstants.RESTRICTED_ALPHABET_APPLICATION_START);
				if (ca == null)
				{
					throw new FastInfosetException(CommonResourceBundle.GetString("message_alphabetNotPresent", new System.Object[]{_identifier}));
				}
				
				decodeAlphabetOctetsAsCharBuffer(ca.ch);
			}
			else
			{
				throw new FastInfosetException(CommonResourceBundle.GetString("message_alphabetIdentifiersReserved"));
			}
		}
		
		/// <summary> Decode a restricted alphabet as a string.
		/// 
		/// </summary>
		/// <returns> the string of characters decoded
		/// </returns>
		internal System.String decodeRestrictedAlphabetAsString()
		{
			decodeRestrictedAlphabetAsCharBuffer();
			return new System.String(_charBuffer, 0, _charBufferLength);
		}
		
		/// <summary> Decode restricted alphabet octets as a string.
		/// 
		/// </summary>
		/// <param name="restrictedAlphabet">the restricted alphabet.
		/// 
		/// </param>
		/// <returns> the string of of characters decoded from the octets.
		/// </returns>
		public System.String decodeRAOctetsAsString(char[] restrictedAlphabet)
		{
			decodeAlphabetOctetsAsCharBuffer(restrictedAlphabet);
			return new System.String(_charBuffer, 0, _charBufferLength);
		}
		
		public void  decodeFourBitAlphabetOctetsAsCharBuffer(char[] restrictedAlphabet)
		{
			_charBufferLength = 0;
			
			int l = _octetBufferLength * 2;
			if (_charBuffer.Length < l)
			{
				_charBuffer = new char[l];
			}
			
			int i = 0;
			for (int octet = 0; octet < _octetBufferLength - 1; octet++)
			{
				i = _octetBuffer[_octetBufferStart++] & 0xFF;
				_charBuffer[_charBufferLength++] = restrictedAlphabet[(i >> 4)];
				_charBuffer[_charBufferLength++] = restrictedAlphabet[(i & 0x0F)];
			}
			i = _octetBuffer[_octetBufferStart++] & 0xFF;
			_charBuffer[_charBufferLength++] = restrictedAlphabet[(i >> 4)];
			if ((i &= 0x0F) != 0x0F)
			{
				_charBuffer[_charBufferLength++] = restrictedAlphabet[i];
			}
		}
		
		public void  decodeAlphabetOctetsAsCharBuffer(char[] restrictedAlphabet)
		{
			if (restrictedAlphabet.Length < 2)
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_alphabetMustContain2orMoreChars"));
			}
			
			int bits = 1;
			while (( 1 << bits) <= restrictedAlphabet.Length)
			{
				bits++;
			}
			int terminatingValue = ( 1 << bits) - 1;
			int characterCount = (_octetBufferLength << 3) / bits;
			
			if (characterCount == 0)
			{
				//encoding should have used the empty string
				throw new System.IO.IOException("");
			}
			
			_charBufferLength = 0;
			
			if (_charBuffer.Length < characterCount)
			{
				_charBuffer = new char[characterCount];
			}
			
			resetBits();
			for (int i = 0; i < characterCount; i++)
			{
				int c = readBits(bits);
				if (bits < 8 && c == terminatingValue)
				{
					int octetPosition = (i * bits) >>> 3;
					if (octetPosition == _octetBufferLength - 1)
					{
						//final octet
						break;
					}
					else
					{
						throw new FastInfosetException(CommonResourceBundle.GetString("message_alphabetIncorrectlyTerminated"));
					}
				}
				
				_charBuffer[_charBufferLength++] = restrictedAlphabet[c];
			}
		}
		
		public void  resetBits()
		{
			_bitsLeftInOctet = 0;
		}
		
		public int readBits(int bits)
		{
			int c = 0;
			while ((--bits) >= 0)
			{
				if (_bitsLeftInOctet == 0)
				{
					_b = _octetBuffer[_octetBufferStart++] & 0xFF;
					_bitsLeftInOctet = 8;
				}
				int bit = ((_b & (1 << (--_bitsLeftInOctet))) > 0)?1:0;
				c |= (bit << bits);
			}
			return c;
		}
		
		/// <summary> Get and decode an array of UTF-8 characters on 8-bit value boundry.
		/// </summary>
		public void  decodeUtf8StringAsCharBuffer()
		{
			ensureOctetBufferSize();
			decodeUtf8StringIntoCharBuffer();
		}
		
		/// <summary> Get and decode an array of UTF-8 characters on 8-bit value boundry.
		/// </summary>
		public System.String decodeUtf8StringAsString()
		{
			decodeUtf8StringAsCharBuffer();
			return new System.String(_charBuffer, 0, _charBufferLength);
		}
		
		/// <summary> Get and decode an array of UTF-16 characters on 8-bit value boundry.
		/// </summary>
		public void  decodeUtf16StringAsCharBuffer()
		{
			ensureOctetBufferSize();
			decodeUtf16StringIntoCharBuffer();
		}
		
		/// <summary> Get and decode an array of UTF-16 characters on 8-bit value boundry.
		/// </summary>
		public System.String decodeUtf16StringAsString()
		{
			decodeUtf16StringAsCharBuffer();
			return new System.String(_charBuffer, 0, _charBufferLength);
		}
		
		public void  ensureOctetBufferSize()
		{
			if (_octetBufferLength < 0 || _octetBufferLength > _maxBlockLength)
			{
				throw new FastInfosetException(CommonResourceBundle.GetString("message_maxBlockLengthViolation"));
			}

            
			if (_octetBufferEnd - _octetBufferOffset < _octetBufferLength)
			{
				int unreadLength = _octetBufferEnd - _octetBufferOffset;
				
				if (_octetBuffer.Length < _octetBufferLength)
				{
					byte[] newbuffer = new byte[nextOctetBufferSize()];
					Array.Copy(_octetBuffer, _octetBufferOffset, newbuffer, 0, unreadLength);
					_octetBuffer = newbuffer;
					_octetBufferOffset = 0;
				}
				else
				{
					Array.Copy(_octetBuffer, _octetBufferOffset, _octetBuffer, 0, unreadLength);
					_octetBufferOffset = 0;
				}
				
				int length = SupportClass.ReadInput(_s, _octetBuffer, unreadLength, _octetBuffer.Length - unreadLength);
				if (length < 0)
				{
					throw new System.IO.EndOfStreamException("Unexpeceted EOF");
				}
				_octetBufferEnd = unreadLength + length;

				if (_octetBufferEnd < _octetBufferLength)
				{
					repeatedRead();
				}
			}
		}
		
		public void  refillBuffer()
		{
			if (_octetBufferOffset < _octetBufferEnd)
			{
				// Copy over the remaining bytes to the start of the buffer
				int i = _octetBufferEnd - _octetBufferOffset;
				
				Array.Copy(_octetBuffer, _octetBufferOffset, _octetBuffer, 0, i);
				
				_octetBufferOffset = 0;
				_octetBufferEnd = i;
			}
			
			// Completly refill the buffer if possible
			if (_octetBufferEnd < _octetBuffer.Length)
			{
				int length = _s.Read(_octetBuffer, _octetBufferEnd, _octetBuffer.Length - _octetBufferEnd);
				
				if (length == 0)
				{
					_octetBufferEnd = - 1;
					throw new System.IO.EndOfStreamException(CommonResourceBundle.GetString("message_EOF"));
				}
				
				_octetBufferEnd += length;
			}
		}
		
		public void  copyOctetBuffer(byte[] data, int index, int count)
		{
			int i = _octetBufferEnd - _octetBufferStart;
			if (i > count)
				i = count;
			
			Array.Copy(_octetBuffer, _octetBufferStart, data, index, i);
			
			if (i < count)
			{
				int l = count - i;
				int length = _s.ReadAtLeast(new System.Span<byte>(data, index + i, l), l, false);
				if (length < l)
				{
					_octetBufferEnd = - 1;
					throw new System.IO.EndOfStreamException(CommonResourceBundle.GetString("message_EOF"));
				}
			}
		}
		
		private int nextOctetBufferSize()
		{
			if (_octetBuffer.Length > _octetBufferLength / 2)
			{
				return _octetBufferLength;
			}
			return _octetBuffer.Length * 2;
		}
		
		private void  repeatedRead()
		{
			while (_octetBufferEnd < _octetBufferLength)
			{
				if (_octetBufferEnd >= _octetBuffer.Length)
				{
					byte[] newbuffer = new byte[nextOctetBufferSize()];
					Array.Copy(_octetBuffer, 0, newbuffer, 0, _octetBufferEnd);
					_octetBuffer = newbuffer;
				}
				int length = SupportClass.ReadInput(_s, _octetBuffer, _octetBufferEnd, _octetBuffer.Length - _octetBufferEnd);
				if (length < 0)
				{
					throw new System.IO.EndOfStreamException("Unexpeceted EOF");
				}
				_octetBufferEnd += length;
			}
		}
		
		public void  decodeUtf8StringIntoCharBuffer()
		{
			if (_charBuffer.Length < _octetBufferLength)
			{
				_charBuffer = new char[_octetBufferLength];
			}
			
			_charBufferLength = 0;
			_charBufferLength += _utf8decoder.GetChars(_octetBuffer, _octetBufferOffset, _octetBufferLength, _charBuffer, _charBufferLength, true);
			_octetBufferOffset += _octetBufferLength;
			_utf8decoder.Reset();
		}
		
		public void  decodeUtf8StringLengthTooSmall()
		{
			throw new System.IO.IOException(CommonResourceBundle.GetString("message_deliminatorTooSmall"));
		}
		
		public void  decodeUtf8StringIllegalState()
		{
			throw new System.IO.IOException(CommonResourceBundle.GetString("message_UTF8Encoded"));
		}
		
		public void  decodeUtf8NCNameIllegalState()
		{
			throw new System.IO.IOException(CommonResourceBundle.GetString("message_UTF8EncodedNCName"));
		}

		public void  decodeUtf16StringIntoCharBuffer()
		{
			_charBufferLength = _octetBufferLength / 2;
			if (_charBuffer.Length < _charBufferLength)
			{
				_charBuffer = new char[_charBufferLength];
			}
			
			for (int i = 0; i < _charBufferLength; i++)
			{
				char c = (char) (read() << 8 | read());
				_charBuffer[i] = c;
			}
		}
		
		/// <summary> Create the qualified name from two constituent parts.
		/// 
		/// If the combined length is less than the character buffer return
		/// a string constructed from the combined parts in the character buffer
		/// otherwise create a string builder to construct the combination and
		/// return a string from the string bvuilder.
		/// 
		/// This is more efficient than a simple concatenation as it avoids
		/// unneccesary memory allocation.
		/// 
		/// This expects that the first part has already been decoded and is
		/// stored in the character buffer.
		/// 
		/// </summary>
		/// <param name="first">the first part of the qualified name as a character
		/// array.
		/// </param>
		/// <param name="second">the second part of the qualified name as a String.
		/// </param>
		/// <returns> the combination of the two parts as a qualified name.
		/// </returns>
		public virtual System.String createQualifiedNameString(char[] first, System.String second)
		{
			int firstLength = first.Length;
			int secondLength = second.Length;
			int combinedLength = firstLength + secondLength + 1;
			if (combinedLength < _charBuffer.Length)
			{
				Array.Copy(first, 0, _charBuffer, 0, firstLength);
				_charBuffer[firstLength] = ':';
				
				second.CopyTo(0, _charBuffer, firstLength + 1, secondLength);
				
				return new System.String(_charBuffer, 0, combinedLength);
			}
			else
			{
				System.Text.StringBuilder concatenation = new System.Text.StringBuilder(new System.String(first));
				concatenation.Append(':');
				concatenation.Append(second);
				return concatenation.ToString();
			}
		}
		
		internal int read()
		{
			if (_octetBufferOffset < _octetBufferEnd)
				return _octetBuffer[_octetBufferOffset++] & 0xFF;
			
			int length = _s.Read(_octetBuffer, 0, _octetBuffer.Length);
			if (length == 0)
			{
				_octetBufferEnd = - 1;
				throw new System.IO.EndOfStreamException(CommonResourceBundle.GetString("message_EOF"));
			}
			_octetBufferEnd = length;
			_octetBufferOffset = 1;
			return _octetBuffer[0] & 0xFF;
		}
		
		internal int peek()
		{
			if (_octetBufferOffset < (_octetBufferEnd))
				return _octetBuffer[_octetBufferOffset] & 0xFF;
			
			_octetBufferEnd = SupportClass.ReadInput(_s, _octetBuffer, 0, _octetBuffer.Length);
			if (_octetBufferEnd < 0)
			{
				throw new System.IO.EndOfStreamException(CommonResourceBundle.GetString("message_EOF"));
			}
			_octetBufferOffset = 0;
			return _octetBuffer[0] & 0xFF;
		}
		
		internal bool _isFastInfosetDocument()
		{
			// Test to see if the buffer needs to be refilled
			peek();
			
			int start = _octetBufferOffset;
			
			_octetBufferLength = EncodingConstants.BINARY_HEADER.Length;
			ensureOctetBufferSize();
			
			_octetBufferOffset += _octetBufferLength;
			
			if ((_octetBuffer[start] != EncodingConstants.BINARY_HEADER[0]) || (_octetBuffer[start + 1] != EncodingConstants.BINARY_HEADER[1]) || (_octetBuffer[start + 2] != EncodingConstants.BINARY_HEADER[2]) || (_octetBuffer[start + 3] != EncodingConstants.BINARY_HEADER[3]))
			{
				
				for (int i = 0; i < EncodingConstants.XML_DECLARATION_VALUES.Length; i++)
				{
					
					// Test if an XML_DECLARATION item is present, if so skip it
					_octetBufferLength = EncodingConstants.XML_DECLARATION_VALUES[i].Length - _octetBufferOffset;
					
					ensureOctetBufferSize();
					
					_octetBufferOffset += _octetBufferLength;
					
					if (arrayEquals(_octetBuffer, 0, EncodingConstants.XML_DECLARATION_VALUES[i], EncodingConstants.XML_DECLARATION_VALUES[i].Length))
					{
						
						_octetBufferLength = EncodingConstants.BINARY_HEADER.Length;
						ensureOctetBufferSize();
						
						if ((_octetBuffer[_octetBufferOffset++] != EncodingConstants.BINARY_HEADER[0]) || (_octetBuffer[_octetBufferOffset++] != EncodingConstants.BINARY_HEADER[1]) || (_octetBuffer[_octetBufferOffset++] != EncodingConstants.BINARY_HEADER[2]) || (_octetBuffer[_octetBufferOffset++] != EncodingConstants.BINARY_HEADER[3]))
						{
							return false;
						}
						return true;
					}
				}
				
				return false;
			}
			
			return true;
		}
		
		internal bool arrayEquals(byte[] b1, int offset, byte[] b2, int length)
		{
			for (int i = 0; i < length; i++)
			{
				if (b1[offset + i] != b2[i])
					return false;
			}
				
			return true;
		}
		
		/// <summary> Quickly determine if a stream is an fi document
		/// </summary>
		/// <param name="s">the stream to test, stream must contain mark/reset support
		/// </param>
		/// <returns> true if fi document.
		/// </returns>
		public static bool isFastInfosetDocument(System.IO.Stream s)
		{
			// Read
			byte[] b = new byte[4];
			s.ReadAtLeast(b, b.Length, false);
			if (b[0] != EncodingConstants.BINARY_HEADER[0] || b[1] != EncodingConstants.BINARY_HEADER[1] || b[2] != EncodingConstants.BINARY_HEADER[2] || b[3] != EncodingConstants.BINARY_HEADER[3])
			{
				return false;
			}
			
			return true;
		}
		
		internal class EncodingAlgorithmInputStream:System.IO.Stream
		{
			private void  InitBlock(Decoder enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private Decoder enclosingInstance;
			public Decoder EnclosingInstance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
        public override bool CanRead
		{
			get
			{
				return true;
			}
		}
        public override bool CanWrite
		{
			get
			{
				return false;
			}
		}
        public override bool CanSeek
		{
			get
			{
				return false;
			}
		}
			public override void  Write(byte[] buffer, int offset, int count)
			{
				throw new System.NotSupportedException();
			}
			public override void  Close()
			{
				base.Close();
			}
			// rest of class not supported stubs
			
			public override long Length
			{
				get
				{
					throw new System.NotSupportedException();
				}
				
			}
			public override void  Flush()
			{
				return ;
			}
			public override void  SetLength(long value)
			{
				throw new System.NotSupportedException();
			}
			public override long Position
			{
				get
				{
					throw new System.NotSupportedException();
				}
				set
				{
					throw new System.NotSupportedException();
				}
				
			}
			public override long Seek(long offset, System.IO.SeekOrigin origin)
			{
				throw new System.NotSupportedException();
			}
			// real stream code
			public EncodingAlgorithmInputStream(Decoder enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			public override int ReadByte()
			{
				if (EnclosingInstance._octetBufferStart < EnclosingInstance._octetBufferOffset)
				{
					return EnclosingInstance._octetBuffer[EnclosingInstance._octetBufferStart++] & 0xFF;
				}
				else
				{
					return - 1;
				}
			}
			
			public int Read(byte[] b)
			{
				return SupportClass.ReadInput(this, b, 0, b.Length);
			}
			
			public override int Read(byte[] b, int off, int len)
			{
				if (b == null)
					throw new System.NullReferenceException();
				if (off < 0 || off > b.Length || len < 0 || off + len > b.Length || off + len < 0)
					throw new System.IndexOutOfRangeException();
				
				if (len == 0)
					return 0;
				
				int i = EnclosingInstance._octetBufferStart + len;
				if (i < EnclosingInstance._octetBufferOffset)
				{
					// Copy bytes from buffer into byte[] b
					Array.Copy(EnclosingInstance._octetBuffer, EnclosingInstance._octetBufferStart, b, off, len);
					EnclosingInstance._octetBufferStart = i;
					return len;
				}
				else if (EnclosingInstance._octetBufferStart < EnclosingInstance._octetBufferOffset)
				{
					// Copy remaining bytes from buffer into byte[] b
					int length = EnclosingInstance._octetBufferOffset - EnclosingInstance._octetBufferStart;
					Array.Copy(EnclosingInstance._octetBuffer, EnclosingInstance._octetBufferStart, b, off, (length));
					EnclosingInstance._octetBufferStart += length;
					return length;
				}
				else
				{
					return 0;
				}
			}
		}
	}
}
