/*
 * Turns XML events into a binary octet stream by packing flags, table indexes and lengths into
 * shared bit positions of each octet. The event methods (namespace attributes, element and
 * attribute names, character content, comments, processing instructions, algorithm data) look
 * names and strings up in the vocabulary held in _v. Each then emits either a small index or a
 * literal, and every multi-byte form passes through a few length and integer encoders that OR
 * their bits into the structure byte _b prepared by the caller. Text is first converted into the
 * scratch _encodingBuffer as UTF-8 or big-endian UTF-16, then copied by write into _octetBuffer,
 * which goes to the stream _s when full unless a mark is set, in which case it grows. A document
 * takes setOutputStream, encodeHeader, encodeInitialVocabulary, the event calls, then
 * encodeDocumentTermination, which writes any held terminator and flushes.
 */
using System;
using System.IO;
using System.Text;
namespace Sysalin.FastInfoset
{
	/// <summary> <p>Class encapsulating a streaming encoder for fast infoset documents.</p>
	/// </summary>
	internal class Encoder
	{
		/// <summary>
		/// Default threshold for character content and related strings: a string is offered to a
		/// vocabulary table only when its length is strictly below the limit, so with 100 a
		/// 99-character chunk qualifies and a 100-character one is always written as a literal.
		/// </summary>
		public const int CHARACTER_CONTENT_CHUNK_SIZE_CONSTRAINT = 100;
		public const int ATTRIBUTE_VALUE_SIZE_CONSTRAINT = 100;
		
		/// <summary>
		/// These names are compared with String.Equals, which is case-sensitive; only an exact
		/// UTF_16BE switches an encoder away from UTF-8.
		/// </summary>
		public const System.String UTF_8 = "UTF-8";
		public const System.String UTF_16BE = "UTF-16BE";
		
		public const System.String CHARACTER_ENCODING_SCHEME_SYSTEM_PROPERTY = "Sysalin.FastInfoset.serializer.character-encoding-scheme";
		
		internal static System.String _characterEncodingSchemeSystemDefault;
		
		/// <summary>
		/// Runs once before the first Encoder is made. The default is UTF-8 and becomes UTF-16BE
		/// only if the value returned for CHARACTER_ENCODING_SCHEME_SYSTEM_PROPERTY, with UTF-8
		/// passed as fallback, equals "UTF-16BE" exactly; any other value keeps UTF-8.
		/// </summary>
		static Encoder()
		{
			_characterEncodingSchemeSystemDefault = UTF_8;
			System.String ces = System.AppContext.GetData(CHARACTER_ENCODING_SCHEME_SYSTEM_PROPERTY)?.ToString() ?? _characterEncodingSchemeSystemDefault;
			if (ces.Equals(UTF_16BE))
				_characterEncodingSchemeSystemDefault = UTF_16BE;
		}
		
		/// <summary>
		/// Bits ORed into the header of literal non-identifying strings to mark their character
		/// encoding; setCharacterEncodingScheme keeps them in step with _encodingStringsAsUtf8,
		/// 0x84 and 0x10 for UTF-16BE, 0x80 and 0x00 for UTF-8. The third-bit value serves
		/// character content, the first-bit value comments and other strings.
		/// </summary>
		internal int _nonIdentifyingStringOnThirdBitCES;
		internal int _nonIdentifyingStringOnFirstBitCES;
		/// <summary>
		/// Maps an algorithm URI to an EncodingAlgorithm instance; when a URI has no entry, byte[]
		/// data is written as already encoded and any other data type is rejected.
		/// </summary>
		internal System.Collections.IDictionary _registeredEncodingAlgorithms;
		
		/// <summary> The vocabulary. </summary>
		internal SerializerVocabulary _v;
		
		/// <summary> Determine if the vocabulary is internal.</summary>
		/// <summary> If the vocabulary is internal</summary>
		internal bool _vIsInternal;
		
		/// <summary> Flag for determining if the encoding advancing should include the
		/// termination.
		/// </summary>
		internal bool _terminate;
		
		
		
		/// <summary> The scratch buffer that is populated with the 8 bit unsigned values
		/// of the UTF-8 encoding or 16 bit unsigned values of the UTF-16 encoding.
		/// </summary>
		internal char[] _charBuffer;
		
		
		/// <summary> The structure byte.</summary>
		internal int _b;
		
		/// <summary> The output stream.</summary>
		internal Stream _s;
		
		/// <summary> The output buffer used with the output stream. This avoid excessive
		/// writes to the underlying output stream.
		/// </summary>
		internal byte[] _octetBuffer;
		
		/// <summary> The index in the output buffer.</summary>
		internal int _octetBufferIndex;
		
		/// <summary> The mark index used to mark the current position in the
		/// output buffer to permit writes to the output stream to be aligned with
		/// the encoding of characters or attributes. This permits a limited
		/// streaming capability for large documents and attributes.
		/// </summary>
		internal int _markIndex = - 1;
		
		/// <summary> The upper size of an attribute value.
		/// *
		/// </summary>
		internal int attributeValueSizeConstraint;
		
		/// <summary> The upper size of the optional chunk used when encoding a character content event.
		/// *
		/// </summary>
		internal int characterContentChunkSizeConstraint;
		
		/// <summary> Flag indicating whether the encoding should use UTF-8 or UTF-16.</summary>
		internal bool _encodingStringsAsUtf8 = true;
		
		/// <summary>
		/// Count of free bit positions, 8 down to 1, in the octet being assembled in _b by
		/// writeBits; resetBits sets it to 8, and writeBits writes _b out and starts over when it
		/// reaches 0.
		/// </summary>
		internal int _bitsLeftInOctet;
		/// <summary>
		/// Stream handed to a registered EncodingAlgorithm so its output lands in _encodingBuffer;
		/// it keeps no storage of its own and works on this encoder's buffer and index.
		/// </summary>
		internal EncodingBufferOutputStream _encodingBufferOutputStream;
		/// <summary>
		/// Scratch buffer shared by the UTF-8, UTF-16 and algorithm encoders. Each conversion
		/// starts at offset 0, so its bytes must be copied out with write before the next string or
		/// algorithm is encoded. The ensure methods swap in a larger array when needed.
		/// </summary>
		internal byte[] _encodingBuffer;
		/// <summary>
		/// Number of bytes EncodingBufferOutputStream has put into _encodingBuffer since its last
		/// Reset; only the algorithm-object paths read it as the data length.
		/// </summary>
		internal int _encodingBufferIndex;
		/// <summary>
		/// Allocates the starting buffers (512-byte encoding buffer, 1024-byte output buffer,
		/// 512-char scratch) and default limits; every buffer can later be replaced with a larger
		/// one.
		/// </summary>
		private void  InitBlock()
		{
			_encodingBuffer = new byte[512];
			_octetBuffer = new byte[1024];
			_charBuffer = new char[512];
			_registeredEncodingAlgorithms = new System.Collections.Hashtable();
			attributeValueSizeConstraint = ATTRIBUTE_VALUE_SIZE_CONSTRAINT;
			characterContentChunkSizeConstraint = CHARACTER_CONTENT_CHUNK_SIZE_CONSTRAINT;
			_encodingBufferOutputStream = new EncodingBufferOutputStream(this);
		}
		
		/// <summary> Construct an Encoder.
		/// *
		/// </summary>
		public Encoder()
		{
			InitBlock();
			// Applies the default chosen in the static constructor; setCharacterEncodingScheme can
			// still change it per instance.
			setCharacterEncodingScheme(_characterEncodingSchemeSystemDefault);
		}
		
		/// <summary> Reset the encoding engine.
		/// *
		/// </summary>
		public virtual void  reset()
		{
			// Forgets a termination held by encodeElementTermination, so encodeTermination will
			// not write it; setOutputStream relies on this to start each document clean.
			_terminate = false;
		}
		
		/// <summary>
		/// Any value other than exactly "UTF-16BE", such as "utf-16be" or "UTF-16", selects UTF-8,
		/// and null throws because Equals is called on it. Set it before strings are encoded, since
		/// both the flag bits and the text conversion are read per string.
		/// </summary>
		public void  setCharacterEncodingScheme(System.String characterEncodingScheme)
		{
			if (characterEncodingScheme.Equals(UTF_16BE))
			{
				// overrides UTF-8 default (if not specified in XML declaration)
				_encodingStringsAsUtf8 = false;
				_nonIdentifyingStringOnThirdBitCES = 0x84;
				_nonIdentifyingStringOnFirstBitCES = EncodingConstants.NISTRING_UTF_16_FLAG;
			}
			else
			{
				_encodingStringsAsUtf8 = true;
				_nonIdentifyingStringOnThirdBitCES = 0x80;
				_nonIdentifyingStringOnFirstBitCES = EncodingConstants.NISTRING_UTF_8_FLAG;
			}
		}
		
		public System.String getCharacterEncodingScheme()
		{
			// Reports the scheme from _encodingStringsAsUtf8, so an unrecognised name given to
			// setCharacterEncodingScheme reads back as "UTF-8".
			if (_encodingStringsAsUtf8)
				return UTF_8;
            else
                return UTF_16BE;
		}
		
		/// <summary>
		/// A null dictionary is replaced by an empty Hashtable so the algorithm encoders never
		/// index into null; a non-null dictionary is kept by reference, so later changes to it are
		/// seen here.
		/// </summary>
		public void  setRegisteredEncodingAlgorithms(System.Collections.IDictionary algorithms)
		{
			_registeredEncodingAlgorithms = algorithms;
			if (_registeredEncodingAlgorithms == null)
			{
				_registeredEncodingAlgorithms = new System.Collections.Hashtable();
			}
		}
		
		/// <summary> Get the dictionary (HashTable) of user registered encoding algorithms.
		/// </summary>
		/// <returns>An instance that maps a URI to an encoding algorithm instance.
		/// </returns>
		public System.Collections.IDictionary getRegisteredEncodingAlgorithms()
		{
			return _registeredEncodingAlgorithms;
		}
		
		/// <summary>
		/// The vocabulary setters and getters here always throw NotSupportedException; a vocabulary
		/// can only be supplied through setVocabulary.
		/// </summary>
		public void  setExternalVocabulary(ReferencedVocabulary referencedVocabulary)
		{
			throw new System.NotSupportedException();
		}
		
		public void  setInitialVocabulary(Vocabulary initialVocabulary)
		{
			throw new System.NotSupportedException();
		}
		
		public void  setDynamicVocabulary(Vocabulary dynamicVocabulary)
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
		/// <summary> Set the output stream
		/// *
		/// </summary>
		/// <param name="s"> The output stream
		/// </param>
		public void  setOutputStream(Stream s)
		{
			// Resetting the index discards any bytes still buffered for an earlier stream, so call
			// _flush or encodeDocumentTermination before switching streams; clearing the mark lets
			// write flush again.
			_octetBufferIndex = 0;
			_markIndex = - 1;
			
			_s = s;
			
			reset();
		}
		
		/// <summary> Set the vocabulary</summary>
		/// <param name="vocabulary">The vocabulary.
		/// </param>
		public void  setVocabulary(SerializerVocabulary vocabulary)
		{
			// A caller-supplied vocabulary is marked not internal, so encodeInitialVocabulary
			// reuses its tables across documents without clearing them.
			_v = vocabulary;
			_vIsInternal = false;
		}
		
		/// <summary> Sets the optional chunk in octets of when encoding the .
		/// *
		/// </summary>
		/// <param name="size">the optional chunk size.
		/// </param>
		public void  setCharacterContentChunkSizeLimit(int size)
		{
			// Negative sizes clamp to 0; since no length is below 0, a limit of 0 keeps every
			// character chunk, comment and processing-instruction data out of the tables.
			if (size < 0)
			{
				size = 0;
			}
			characterContentChunkSizeConstraint = size;
			// The attribute-value limit is overwritten too, so call setAttributeValueSizeLimit
			// afterwards if it should differ.
			attributeValueSizeConstraint = size;
		}
		
		/// <summary> Get the optional chunk in octets of when encoding the .
		/// *
		/// </summary>
		/// <returns>the optional chunk size.
		/// </returns>
		public int getCharacterContentChunkSizeLimit()
		{
			return characterContentChunkSizeConstraint;
		}
		
		public void  setAttributeValueSizeLimit(int size)
		{
			// Negative sizes clamp to 0, as for the chunk limit.
			if (size < 0)
			{
				size = 0;
			}
			attributeValueSizeConstraint = size;
		}
		
		public int getAttributeValueSizeLimit()
		{
			return attributeValueSizeConstraint;
		}
		
		/// <summary> Encode the header.
		/// *
		/// </summary>
		/// <param name="encodeXmlDecl">
		/// </param>
		internal void  encodeHeader(bool encodeXmlDecl)
		{
			// Writes straight to _s, bypassing _octetBuffer, so it must run before any buffered
			// write; otherwise these bytes would reach the stream ahead of output buffered
			// earlier.
			byte[] b;
			if (encodeXmlDecl)
			{
				// Only the first entry of the declaration table is ever written.
				b = EncodingConstants.XML_DECLARATION_VALUES[0];
				_s.Write(b, 0, b.Length);
			}
			
			b = EncodingConstants.BINARY_HEADER;
			_s.Write(b, 0, b.Length);
		}
		
		/// <summary> Encode the initial vocabulary.
		/// *
		/// </summary>
		internal void  encodeInitialVocabulary()
		{
			// Default vocabulary
			if (_v == null)
			{
				// The first document without a supplied vocabulary creates an internal one; later
				// documents clear that one instead, so indexes assigned for an earlier document
				// are not emitted for strings the new document never wrote out literally.
				_v = new SerializerVocabulary();
				_vIsInternal = true;
			}
			else if (_vIsInternal)
			{
				_v.Clear();
			}
			
			// A vocabulary with an initial or external part starts with 0x20, and when an external
			// vocabulary is present adds 0x10 and 0 followed by its URI as a UTF-8 literal with
			// the length on the second bit; a plain vocabulary writes the single octet 0.
			if (_v.HasInitialVocabulary())
			{
				_b = EncodingConstants.DOCUMENT_INITIAL_VOCABULARY_FLAG;
				write(_b);
				
				SerializerVocabulary sv = _v.GetReadOnlyVocabulary();
				
				if (sv.HasExternalVocabulary())
				{
					_b = EncodingConstants.INITIAL_VOCABULARY_EXTERNAL_VOCABULARY_FLAG;
					write(_b);
					
					write(0);
				}
				
				if (sv.HasExternalVocabulary())
				{
					// Encode URI of external vocabulary
					encodeNonEmptyOctetStringOnSecondBit(_v.GetExternalVocabularyURI());
				}
			}
			else if (_v.HasExternalVocabulary())
			{
				_b = EncodingConstants.DOCUMENT_INITIAL_VOCABULARY_FLAG;
				write(_b);
				
				_b = EncodingConstants.INITIAL_VOCABULARY_EXTERNAL_VOCABULARY_FLAG;
				write(_b);
				
				write(0x00); //use 0
				
				// Encode URI of external vocabulary
				encodeNonEmptyOctetStringOnSecondBit(_v.GetExternalVocabularyURI());
			}
			else
			{
				write(0x00);
			}
		}
		
		/// <summary> Encode the termination of the document.
		/// *
		/// </summary>
		internal void  encodeDocumentTermination()
		{
			// Ensure that the document is terminated
			encodeElementTermination();
			// One more termination is added and then written: if an element end was already held
			// (_b 0xF0) the two merge into one 0xFF octet, otherwise 0xF0 is written alone.
			encodeTermination();
			
			// Flush output
			_flush();
			_s.Flush();
		}
		
		/// <summary> Encode the termination of an element.</summary>
		internal void  encodeElementTermination()
		{
			// Terminations are held in _b rather than written at once so two in a row share one
			// octet. Trace: the first call leaves _b at 0xF0 with nothing written, a second turns
			// it into 0xFF, a third writes 0xFF and holds 0xF0 again. Any other _b value counts as
			// nothing held, so the next event must call encodeTermination before it overwrites _b.
			_terminate = true;
			switch (_b)
			{
				
				case EncodingConstants.TERMINATOR: 
					_b = EncodingConstants.DOUBLE_TERMINATOR;
					break;
				
				case EncodingConstants.DOUBLE_TERMINATOR: 
					write(EncodingConstants.DOUBLE_TERMINATOR);
					_b = EncodingConstants.TERMINATOR;
					break;
				
				default: 
					_b = EncodingConstants.TERMINATOR;
					break;
				
			}
		}
		
		/// <summary> Return the structure byte if the last encoded event is not a termination
		/// event.
		/// </summary>
		internal void  encodeTermination()
		{
			// Writes the held octet once and clears the flag, so a second call, or a call with
			// nothing held, writes nothing; _b returns to 0 for the next event.
			if (_terminate)
			{
				write(_b);
				_b = 0;
				_terminate = false;
			}
		}
		
		
		/// <summary> Encode a Namespace attribute.
		/// *
		/// </summary>
		/// <param name="prefix">the prefix, if the Namespace attribute is a namespace declaration,
		/// otherwise null.
		/// </param>
		/// <param name="uri">the URI string value of the Namespace attribute.
		/// </param>
		internal void  encodeNamespaceAttribute(System.String prefix, System.String uri)
		{
			// Flag bits record what follows: 0x02 for a prefix and 0x01 for a URI, so with neither
			// only the single octet 0xCC is written. Null and empty strings are treated alike.
			_b = EncodingConstants.NAMESPACE_ATTRIBUTE;
			if (prefix != null && prefix != System.String.Empty)
			{
				_b |= EncodingConstants.NAMESPACE_ATTRIBUTE_PREFIX_FLAG;
			}
			if (uri != null && uri != System.String.Empty)
			{
				_b |= EncodingConstants.NAMESPACE_ATTRIBUTE_NAME_FLAG;
			}
			write(_b);
			
			if (prefix != null && prefix != System.String.Empty)
			{
				// Prefix precedes URI; each goes out as a table index on a hit or as a UTF-8
				// literal on a miss.
				encodeIdentifyingNonEmptyStringOnFirstBit(prefix, _v.prefix);
			}
			if (uri != null && uri != System.String.Empty)
			{
				encodeIdentifyingNonEmptyStringOnFirstBit(uri, _v.namespaceName);
			}
		}
		
		/// <summary> Encode an array of characters.
		/// *
		/// </summary>
		/// <param name="ch">array of characters.
		/// </param>
		/// <param name="start">the start position for characters in the character array.
		/// </param>
		/// <param name="length">the length  of characters from the start position in the
		/// character array.
		/// </param>
		internal void  encodeCharacters(char[] ch, int start, int length)
		{
			// Chunks shorter than the limit are offered to the character content table, longer
			// ones always go out as literals. encodeCharactersNoClone differs only in passing
			// false as the map's clone argument.
			bool addToTable = length < characterContentChunkSizeConstraint;
			encodeNonIdentifyingStringOnThirdBit(ch, start, length, _v.characterContentChunk, addToTable, true);
		}
		
		/// <summary> Encode an array of characters.
		/// *
		/// </summary>
		/// <param name="ch">array of characters.
		/// </param>
		/// <param name="start">the start position for characters in the character array.
		/// </param>
		/// <param name="length">the length  of characters from the start position in the
		/// character array.
		/// </param>
		internal void  encodeCharactersNoClone(char[] ch, int start, int length)
		{
			bool addToTable = length < characterContentChunkSizeConstraint;
			encodeNonIdentifyingStringOnThirdBit(ch, start, length, _v.characterContentChunk, addToTable, false);
		}
		
		/// <summary> Encode four bit characters.
		/// *
		/// </summary>
		/// <param name="id">the alphabet table index.
		/// </param>
		/// <param name="table">the reverse associative array of the alphabet table.
		/// </param>
		/// <param name="ch">the characters.
		/// </param>
		/// <param name="start">the start of the characters.
		/// </param>
		/// <param name="length">the length of the characters.
		/// </param>
		internal void  encodeFourBitCharacters(int id, int[] table, char[] ch, int start, int length)
		{
			// The chunk is not added to the character content table (no 0x10 bit), since this
			// encoder does not add it to its own. The alphabet id is then shifted left two places
			// into _b so the length written on the seventh bit shares that octet with it.
			_b = 0x88;
			write(_b);
			
			// Write the alpabet table identifier
			_b = id << 2;
			encodeNonEmptyFourBitCharacterStringOnSeventhBit(table, ch, start, length);
		}
		
		/// <summary> Encode n bit characters.
		/// *
		/// </summary>
		/// <param name="alphabet">the alphabet of characters.
		/// </param>
		/// <param name="ch">the characters.
		/// </param>
		/// <param name="start">the start of the characters.
		/// </param>
		/// <param name="length">the length of the characters.
		/// </param>
		internal void  encodeAlphabetCharacters(System.String alphabet, char[] ch, int start, int length)
		{
			// Only alphabets registered in the vocabulary's restrictedAlphabet table are accepted;
			// a miss throws before anything is written.
			int index = _v.restrictedAlphabet.Get(alphabet);
			if (index == - 1)
				throw new FastInfosetException(CommonResourceBundle.GetString("message_restrictedAlphabetNotPresent"));
			
			// Offset for the number of reserved built in restricted alphabets
			index += EncodingConstants.RESTRICTED_ALPHABET_APPLICATION_START;
			
			// The id, offset by 32, is split over two octets: its top two bits fill the low bits
			// of this header and its low six bits the top of the next octet, beside the length.
			// Example: table index 0 becomes 32, giving (32 & 0xC0) >> 6 = 0 here and (32 & 0x3F)
			// << 2 = 0x80 in _b. As in encodeFourBitCharacters, the chunk is not added to the
			// character content table.
			_b = 0x88;
			_b |= (index & 0xC0) >> 6;
			write(_b);
			
			// Write the alphabet table identifier
			_b = (index & 0x3F) << 2;
			encodeNonEmptyNBitCharacterStringOnSeventhBit(alphabet, ch, start, length);
		}
		
		/// <summary> Encode a processing instruction.
		/// *
		/// </summary>
		/// <param name="target">the target of the processing instruction
		/// </param>
		/// <param name="data">the data of the processing instruction
		/// </param>
		internal void  encodeProcessingInstruction(System.String target, System.String data)
		{
			// The target is an identifying name from otherNCName, the data a non-identifying
			// string from otherString. data is dereferenced for its Length, so it must not be
			// null, while an empty string reaches the 0xFF zero-length form.
			write(EncodingConstants.PROCESSING_INSTRUCTION);
			
			encodeIdentifyingNonEmptyStringOnFirstBit(target, _v.otherNCName);
			
			bool addToTable = data.Length < characterContentChunkSizeConstraint;
			encodeNonIdentifyingStringOnFirstBit(data, _v.otherString, addToTable);
		}
		
		/// <summary> Encode a comment.
		/// *
		/// </summary>
		/// <param name="ch">comment characters.
		/// </param>
		/// <param name="start">the start position for characters in the character array.
		/// </param>
		/// <param name="length">the length  of characters from the start position in the
		/// character array.
		/// *
		/// </param>
		internal void  encodeComment(char[] ch, int start, int length)
		{
			// Comment text uses the otherString table just like processing-instruction data, so
			// identical short comments and PI data share an index. The NoClone variant passes
			// false as the map's clone argument.
			write(EncodingConstants.COMMENT);
			
			bool addToTable = length < characterContentChunkSizeConstraint;
			encodeNonIdentifyingStringOnFirstBit(ch, start, length, _v.otherString, addToTable, true);
		}
		
		/// <summary> Encode a comment.
		/// *
		/// </summary>
		/// <param name="ch">comment characters.
		/// </param>
		/// <param name="start">the start position for characters in the character array.
		/// </param>
		/// <param name="length">the length  of characters from the start position in the
		/// character array.
		/// *
		/// </param>
		internal void  encodeCommentNoClone(char[] ch, int start, int length)
		{
			write(EncodingConstants.COMMENT);
			
			bool addToTable = length < characterContentChunkSizeConstraint;
			encodeNonIdentifyingStringOnFirstBit(ch, start, length, _v.otherString, addToTable, false);
		}
		
		/// <summary> Encode an element qualified name where the index is stored in the
		/// mask field on the second bit.
		/// *
		/// </summary>
		/// <param name="namespaceURI">the namespace URI. Null or "" for no namespace URI.
		/// </param>
		/// <param name="prefix">the namespace prefix. Null or "" for no prefix.
		/// </param>
		/// <param name="localName">the local name
		/// *
		/// </param>
		internal void  encodeElementQualifiedNameOnThirdBit(System.String namespaceURI, System.String prefix, System.String localName)
		{
			LocalNameQualifiedNamesMap.Entry entry;
			
			// Lookup has two levels: the local name's index selects an entry, then that entry's
			// list is scanned for the same prefix and namespace. String == compares values, but
			// null and "" differ, so a name first seen with a null prefix does not match a later
			// "" prefix and is added again.
			int localNameIndex = _v.localName.obtainIndex(localName);
			if (localNameIndex != - 1)
			{
				// Local name is in table
				// Check if element qualified name is in table
				entry = _v.elementName.obtainEntry(localNameIndex);
				if (entry._valueIndex > 0)
				{
					// Iterate over qNames to check if it is already present in table
					QualifiedName[] names = entry._value;
					for (int i = 0; i < entry._valueIndex; i++)
					{
						if (prefix == (names[i].prefix) && namespaceURI == (names[i].namespaceName))
						{
							// A hit writes only the element-name index on the third bit, ORed with
							// the bits the caller left in _b.
							encodeNonZeroIntegerOnThirdBit(names[i].index);
							return ;
						}
					}
				}
			}
			else
			{
				// Add local name to indexed strings
				entry = _v.elementName.addEntry(_v.localName.lastAssignedIndex);
			}
			
			// The element qualified name is not present in the element name table
			// Add element qualified name to indexed strings
			encodeLiteralElementQualifiedNameOnThirdBit(namespaceURI, prefix, localName, localNameIndex, entry);
		}
		
		/// <summary> Encode an element qualified name where the index is stored in the
		/// mask field on the second bit.
		/// *
		/// </summary>
		/// <param name="namespaceURI">the namespace URI. Null or "" for no namespace URI.
		/// </param>
		/// <param name="prefix">the namespace prefix. Null or "" for no prefix.
		/// </param>
		/// <param name="localName">the local name
		/// *
		/// </param>
		internal void  encodeLiteralElementQualifiedNameOnThirdBit(System.String namespaceURI, System.String prefix, System.String localName, int localNameIndex, LocalNameQualifiedNamesMap.Entry entry)
		{
			//  Encode an element where the index is stored in the second bit
			QualifiedName elementName = new QualifiedName(prefix, namespaceURI, localName, System.String.Empty, _v.elementName.getNextIndex());
			// The new name takes the next element-name index and is added before anything is
			// written, so later occurrences take the index path.
			entry.addQualifiedName(elementName);
			
			int nsURIIndex = - 1;
			int nsPrefixIndex = - 1;
			
			// The namespace URI and, when given, the prefix must already be indexed, normally by
			// an earlier encodeNamespaceAttribute; otherwise IOException is thrown. A prefix
			// without a URI is ignored.
			if (namespaceURI != null && namespaceURI != System.String.Empty)
			{
				nsURIIndex = _v.namespaceName.Get(namespaceURI);
				if (nsURIIndex == - 1)
				{
					throw new System.IO.IOException(CommonResourceBundle.GetString("message_namespaceURINotIndexed", new System.Object[]{namespaceURI}));
				}
				
				if (prefix != null && prefix != System.String.Empty)
				{
					nsPrefixIndex = _v.prefix.Get(prefix);
					if (nsPrefixIndex == - 1)
					{
						throw new System.IO.IOException(CommonResourceBundle.GetString("message_prefixNotIndexed", new System.Object[]{prefix}));
					}
				}
			}
			
			// Unlike the attribute form, this ORs into _b and keeps the caller's bits; 0x01 marks
			// a namespace and 0x02 a prefix, which counts only when a namespace is present.
			_b |= EncodingConstants.ELEMENT_LITERAL_QNAME_FLAG;
			if (nsURIIndex >= 0)
			{
				// Has namespace
				_b |= EncodingConstants.LITERAL_QNAME_NAMESPACE_NAME_FLAG;
				
				if (nsPrefixIndex >= 0)
				{
					// Has prefix
					_b |= EncodingConstants.LITERAL_QNAME_PREFIX_FLAG;
				}
			}
			write(_b);
			
			// Order in the output is prefix index, namespace index, then local name; these indexes
			// use the first-bit-one form, which sets _b afresh.
			if (nsURIIndex >= 0)
			{
				if (nsPrefixIndex >= 0)
				{
					encodeNonZeroIntegerOnSecondBitFirstBitOne(nsPrefixIndex);
				}
				
				encodeNonZeroIntegerOnSecondBitFirstBitOne(nsURIIndex);
			}
			
			// A local name without an index goes out as a UTF-8 literal with its length on the
			// second bit.
			if (localNameIndex >= 0)
			{
				encodeNonZeroIntegerOnSecondBitFirstBitOne(localNameIndex);
			}
			else
			{
				// Add local name to indexed strings
				encodeNonEmptyOctetStringOnSecondBit(localName);
			}
		}
		
		
		/// <summary> Encode an element qualified name where the index is stored in the
		/// mask field on the second bit.
		/// *
		/// </summary>
		/// <param name="namespaceURI">the namespace URI.  Null or "" for no namespace URI.
		/// </param>
		/// <param name="prefix">the namespace prefix.  Null or "" for no prefix.
		/// </param>
		/// <param name="localName">the local name</param>
		internal void  encodeAttributeQualifiedNameOnSecondBit(System.String namespaceURI, System.String prefix, System.String localName)
		{
			LocalNameQualifiedNamesMap.Entry entry;
			
			int localNameIndex = _v.localName.obtainIndex(localName);
			if (localNameIndex != - 1)
			{
				// Local name is in table, obtain entry
				entry = _v.attributeName.obtainEntry(localNameIndex);
				if (entry._valueIndex > 0)
				{
					// Iterate over qNames to check if it is already present in table
					QualifiedName[] names = entry._value;
					for (int i = 0; i < entry._valueIndex; i++)
					{
						if (prefix == (names[i].prefix) && namespaceURI == (names[i].namespaceName))
						{
							// A hit writes the attribute-name index with the first bit zero; for
							// example index 100 becomes 100 - 0x40 = 36, written as 0x40 then
							// 0x24.
							encodeNonZeroIntegerOnSecondBitFirstBitZero(names[i].index);
							return ;
						}
					}
				}
			}
			else
			{
				// Add local name to indexed strings
				entry = _v.attributeName.addEntry(_v.localName.lastAssignedIndex);
			}
			
			// The qualified name for an attribute is not present, add it...
			encodeLiteralAttributeQualifiedNameOnSecondBit(namespaceURI, prefix, localName, localNameIndex, entry);
		}
		
		/// <summary> Encode a literal attribute qualified name.
		/// *
		/// </summary>
		/// <param name="namespaceURI">the namespace URI</param>
		/// <param name="prefix">the namespace prefix</param>
		/// <param name="localName">the local name</param>
		/// <param name="localNameIndex">the local name index</param>
		/// <param name="entry">the entry for that local name</param>
		internal bool encodeLiteralAttributeQualifiedNameOnSecondBit(System.String namespaceURI, System.String prefix, System.String localName, int localNameIndex, LocalNameQualifiedNamesMap.Entry entry)
		{
			int nsURIIndex = - 1;
			int nsPrefixIndex = - 1;
			
			if (namespaceURI != null && namespaceURI != System.String.Empty)
			{
				nsURIIndex = _v.namespaceName.Get(namespaceURI);
				if (nsURIIndex == - 1)
				{
					// The xmlns namespace is recognised only when it is absent from the namespace
					// table: then false is returned with nothing written and no name added, since
					// declarations are encoded by encodeNamespaceAttribute instead. Any other
					// unindexed URI or prefix throws.
					if (namespaceURI == "http://www.w3.org/2000/xmlns/")
					{
						// Do not add xmlns attributes, they are handled using
						// NamespaceAttribute information items they are not included
						// as attributes in the fast infoset.
						return false;
					}
					throw new System.IO.IOException(CommonResourceBundle.GetString("message_namespaceURINotIndexed", new System.Object[]{namespaceURI}));
				}
				
				if (prefix != System.String.Empty && prefix != null)
				{
					// Add prefix
					nsPrefixIndex = _v.prefix.Get(prefix);
					if (nsPrefixIndex == - 1)
					{
						throw new System.IO.IOException(CommonResourceBundle.GetString("message_prefixNotIndexed", new System.Object[]{prefix}));
					}
				}
			}
			
			// The qualified name for an attribute is not present, add it...
			// Add attribute to table
			
			QualifiedName attributeName = new QualifiedName(prefix, namespaceURI, localName, System.String.Empty, _v.attributeName.getNextIndex());
			// Registered before writing, as for elements, so repeats of this attribute name take
			// the index path.
			entry.addQualifiedName(attributeName);
			
			// _b is set outright, dropping any caller bits; the namespace and prefix flags follow
			// the given strings.
			_b = EncodingConstants.ATTRIBUTE_LITERAL_QNAME_FLAG;
			if (namespaceURI != System.String.Empty && namespaceURI != null)
			{
				_b |= EncodingConstants.LITERAL_QNAME_NAMESPACE_NAME_FLAG;
				
				if (prefix != null && prefix != System.String.Empty)
				{
					_b |= EncodingConstants.LITERAL_QNAME_PREFIX_FLAG;
				}
			}
			write(_b);
			
			if (nsURIIndex >= 0)
			{
				if (nsPrefixIndex >= 0)
				{
					encodeNonZeroIntegerOnSecondBitFirstBitOne(nsPrefixIndex);
				}
				
				encodeNonZeroIntegerOnSecondBitFirstBitOne(nsURIIndex);
			}
			else if (namespaceURI != null && namespaceURI != System.String.Empty)
			{
				encodeNonEmptyOctetStringOnSecondBit("xml");
				encodeNonEmptyOctetStringOnSecondBit("http://www.w3.org/XML/1998/namespace");
			}
			
			if (localNameIndex >= 0)
			{
				encodeNonZeroIntegerOnSecondBitFirstBitOne(localNameIndex);
			}
			else
			{
				encodeNonEmptyOctetStringOnSecondBit(localName);
			}
			
			// True means the attribute name was written; false happens only in the xmlns case
			// above.
			return true;
		}
		
		
		/// <summary> Encode a non-identifying string where the index starts on the
		/// 2nd bit of the next octet..
		/// *
		/// </summary>
		/// <param name="s">the string.
		/// *
		/// </param>
		internal void  encodeNonIdentifyingStringOnFirstBit(System.String s, StringIntMap map, bool addToTable)
		{
			// Three outcomes: null or empty writes 0xFF; a table hit writes the index with the
			// first bit one; otherwise a literal whose header is 0x40 when offered to the table,
			// or just the encoding flag when not. Example in UTF-8: a missed "abc" gives _b 0x40,
			// and its 3-byte length on the fifth bit makes 0x42 followed by the three bytes; in
			// UTF-16 it is 0x50 and 6 bytes, giving 0x55.
			if (s == null || s.Length == 0)
			{
				// Write as zero-length string
				write(0xFF);
			}
			else if (addToTable)
			{
				int index = map.obtainIndex(s);
				if (index == - 1)
				{
					_b = EncodingConstants.NISTRING_ADD_TO_TABLE_FLAG | _nonIdentifyingStringOnFirstBitCES;
					
					encodeNonEmptyCharacterStringOnFifthBit(s);
				}
				else
				{
					encodeNonZeroIntegerOnSecondBitFirstBitOne(index);
				}
			}
			else
			{
				_b = _nonIdentifyingStringOnFirstBitCES;
				
				encodeNonEmptyCharacterStringOnFifthBit(s);
			}
		}
		
		
		/// <summary> Encode a non-identifying string where the index starts on the
		/// 2nd bit of the next octet..
		/// *
		/// </summary>
		/// <param name="s">the string.
		/// *
		/// </param>
		internal void  encodeNonIdentifyingStringOnFirstBit(System.String s, CharArrayIntMap map, bool addToTable)
		{
			if (s == null || s.Length == 0)
			{
				// Write as zero-length string
				write(0xFF);
			}
			else if (addToTable)
			{
				// The map lookup needs a char array, so the string is copied with ToCharArray and
				// false is passed as clone; the branch that skips the table encodes the string
				// itself.
				char[] buffer = s.ToCharArray();
				int length = s.Length;
				int index = map.obtainIndex(buffer, 0, length, false);
				if (index == - 1)
				{
					_b = EncodingConstants.NISTRING_ADD_TO_TABLE_FLAG | _nonIdentifyingStringOnFirstBitCES;
					
					encodeNonEmptyCharacterStringOnFifthBit(buffer, 0, length);
				}
				else
				{
					encodeNonZeroIntegerOnSecondBitFirstBitOne(index);
				}
			}
			else
			{
				_b = _nonIdentifyingStringOnFirstBitCES;
				
				encodeNonEmptyCharacterStringOnFifthBit(s);
			}
		}
		
		/// <summary>
		/// Same three outcomes as the string forms, keyed on length alone, so length 0 always
		/// writes 0xFF. The clone argument is passed to the map unchanged.
		/// </summary>
		internal void  encodeNonIdentifyingStringOnFirstBit(char[] array, int start, int length, CharArrayIntMap map, bool addToTable, bool clone)
		{
			if (length == 0)
			{
				// Write as zero-length string
				write(0xFF);
			}
			else if (addToTable)
			{
				int index = map.obtainIndex(array, start, length, clone);
				if (index == - 1)
				{
					_b = EncodingConstants.NISTRING_ADD_TO_TABLE_FLAG | _nonIdentifyingStringOnFirstBitCES;
					
					encodeNonEmptyCharacterStringOnFifthBit(array, start, length);
				}
				else
				{
					_b = 0x80;
					encodeNonZeroIntegerOnSecondBitFirstBitOne(index);
				}
			}
			else
			{
				_b = _nonIdentifyingStringOnFirstBitCES;
				
				encodeNonEmptyCharacterStringOnFifthBit(array, start, length);
			}
		}
		
		/// <summary> Encode a non-identifying data as an octets (non-zero length) where
		/// the encoded data starts on the second bit of the next octet. The
		/// algorithm URI or index is stored in the header byte.
		/// *
		/// </summary>
		/// <param name="URI">the algorithm URI.
		/// </param>
		/// <param name="id">the algorithm ID.
		/// </param>
		/// <param name="data">the encoding algorithm data.
		/// </param>
		internal void  encodeNonIdentifyingStringOnFirstBit(System.String URI, int id, System.Object data)
		{
			// Ids come in two ranges: a URI maps through the vocabulary's encodingAlgorithm table
			// and is offset by 32, so table index 1 becomes 33; a null URI uses id directly, where
			// 0 to 8 are built-in, 9 is refused, 10 to 31 are reserved and 32 and above need
			// byte[] data.
			if (URI != null)
			{
				id = _v.encodingAlgorithm.Get(URI);
				if (id == - 1)
				{
					throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_EncodingAlgorithmURI", new System.Object[]{URI}));
				}
				
				id += EncodingConstants.ENCODING_ALGORITHM_APPLICATION_START;
				
				// A registered algorithm may serialize any object; without one only byte[] is
				// accepted and copied as already encoded.
				EncodingAlgorithm ea = (EncodingAlgorithm) _registeredEncodingAlgorithms[URI];
				if (ea != null)
				{
					encodeAIIObjectAlgorithmData(URI, id, data, ea);
				}
				else if ((data is byte[]))
				{
					// When no algorithm instance available assume data is already encoded
					// in bytes according to specification
					byte[] octets = (byte[]) data;
					encodeAIIOctetAlgorithmData(id, octets, 0, octets.Length);
				}
				else
				{
					throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_nullEncodingAlgorithmURI"));
				}
			}
			else
			{
				// The switch only takes the element count from the array type, which the built-in
				// algorithm turns into an octet length; an array of the wrong type throws
				// InvalidCastException, and a negative id falls to the default case.
				if (id <= EncodingConstants.ENCODING_ALGORITHM_BUILTIN_END)
				{
					int length = 0;
					switch (id)
					{
						
						case EncodingAlgorithmIndexes.HEXADECIMAL:  {
							length = ((System.Byte[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.BASE64:  {
							length = ((System.Byte[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.SHORT:  {
							length = ((System.Int16[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.INT:  {
							length = ((System.Int32[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.LONG:  {
							length = ((System.Int64[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.BOOLEAN:  {
							length = ((System.Boolean[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.FLOAT:  {
							length = ((System.Single[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.DOUBLE:  {
							length = ((System.Double[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.UUID:  {
							length = ((System.Int64[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.CDATA:  {
							throw new System.NotSupportedException(CommonResourceBundle.GetString("message_CDATA"));
						}
						
						default:  {
							throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_UnsupportedBuiltInAlgorithm", new System.Object[]{id}));
						}
						
					}
					
					encodeAIIBuiltInAlgorithmData(id, data, 0, length);
				}
				else if (id >= EncodingConstants.ENCODING_ALGORITHM_APPLICATION_START)
				{
					if ((data is byte[]))
					{
						// When no algorithm instance available assume data is already encoded
						// in bytes according to specification
						byte[] octets = (byte[]) data;
						encodeAIIOctetAlgorithmData(id, octets, 0, octets.Length);
					}
					else
					{
						throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_nullEncodingAlgorithmURI"));
					}
				}
				else
				{
					throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_identifiers10to31Reserved"));
				}
			}
		}
		
		/// <summary> Encode an encoding algorithm with a data in byte form.
		/// *
		/// </summary>
		/// <param name="id">the encoding algorithm identifier.
		/// </param>
		/// <param name="d">the octets of the encoded data.
		/// </param>
		/// <param name="start">the start of the octets.
		/// </param>
		/// <param name="length">the length of the octets.
		/// </param>
		internal void  encodeAIIOctetAlgorithmData(int id, byte[] d, int start, int length)
		{
			// The id is split by nibbles: its high four bits fill the low bits of the first octet
			// and its low four bits the top of _b, beside the length on the fifth bit. Example: id
			// 33 (0x21) writes 0x32 and leaves _b at 0x10; five data bytes then give the length
			// octet 0x14.
			write(EncodingConstants.NISTRING_ENCODING_ALGORITHM_FLAG | ((id & 0xF0) >> 4));
			
			// Write out the algorithm id
			_b = (id & 0xF) << 4;
			
			// Write out the octet length
			encodeNonZeroOctetStringLengthOnFifthBit(length);
			
			// Write the encoded octets
			write(d, start, length);
		}
		
		/// <summary> Encode an encoding algorithm with a data an object.
		/// *
		/// </summary>
		/// <param name="id">the encoding algorithm identifier.
		/// </param>
		/// <param name="data">the data to be encoded.</param>
		/// <param name="ea">the encoding algorithm.
		/// </param>
		/// <throws>  EncodingAlgorithmException if there is a error in encoding the data. </throws>
		internal void  encodeAIIObjectAlgorithmData(System.String URI, int id, System.Object data, EncodingAlgorithm ea)
		{
			// Reset must come before encodeToOutputStream so the algorithm's output starts at
			// offset 0 of _encodingBuffer; _encodingBufferIndex afterwards is its byte count.
			write(EncodingConstants.NISTRING_ENCODING_ALGORITHM_FLAG | ((id & 0xF0) >> 4));
			
			// Write out the algorithm id
			_b = (id & 0xF) << 4;
			
			_encodingBufferOutputStream.Reset();
			ea.encodeToOutputStream(data, _encodingBufferOutputStream);
			// Write out the octet length
			encodeNonZeroOctetStringLengthOnFifthBit(_encodingBufferIndex);
			
			// Write the encoded octets
			write(_encodingBuffer, _encodingBufferIndex);
		}
		
		/// <summary> Encode an encoding algorithm with a data as a built-in encoding algorithm.
		/// *
		/// </summary>
		/// <param name="id">the encoding algorithm identifier.
		/// </param>
		/// <param name="o">The buildin data to be encoded.
		/// </param>
		/// <param name="start">the start position in the data.
		/// </param>
		/// <param name="length">the length in ten byte data.
		/// </param>
		/// <throws>  EncodingAlgorithmException if there is a error in encoding the data. </throws>
		internal void  encodeAIIBuiltInAlgorithmData(int id, System.Object o, int start, int length)
		{
			// Data is encoded straight into _octetBuffer at the current index instead of through
			// write, so ensureSize must first make room for octetLength more bytes, and the index
			// is then advanced by hand.
			write(EncodingConstants.NISTRING_ENCODING_ALGORITHM_FLAG | ((id & 0xF0) >> 4));
			
			// Write out the algorithm id
			_b = (id & 0xF) << 4;
			
			// Compute the OCTET length
			int octetLength = BuiltInEncodingAlgorithmFactory.table[id].getOctetLengthFromPrimitiveLength(length);
			
			// Write out the length of the encoding data
			encodeNonZeroOctetStringLengthOnFifthBit(octetLength);
			
			// Ensure the buffer is large enough to write encoded data
			ensureSize(octetLength);
			
			// Encode to the buffer
			BuiltInEncodingAlgorithmFactory.table[id].encodeToBytes(o, start, length, _octetBuffer, _octetBufferIndex);
			
			// Increment the octet writer
			_octetBufferIndex += octetLength;
		}
		
		/// <summary> Encode a non-identifying string where the io index starts on the
		/// 3rd bit of the next octet..
		/// *
		/// </summary>
		/// <param name="array">
		/// </param>
		/// <param name="start">
		/// </param>
		/// <param name="length">
		/// </param>
		/// <param name="clone"></param>
		internal void  encodeNonIdentifyingStringOnThirdBit(char[] array, int start, int length, CharArrayIntMap map, bool addToTable, bool clone)
		{
			// Callers pass at least one character. A hit writes 0xA0 plus the index on the fourth
			// bit, e.g. index 20 gives 0xB0 then 4. A miss or ineligible chunk writes a literal
			// with the length on the seventh bit, e.g. "abc" in UTF-8 gives _b 0x90, then 0x92 and
			// 0.
			if (addToTable)
			{
				int index = map.obtainIndex(array, start, length, clone);
				if (index == - 1)
				{
					_b = EncodingConstants.CHARACTER_CHUNK_ADD_TO_TABLE_FLAG | _nonIdentifyingStringOnThirdBitCES;
					
					encodeNonEmptyCharacterStringOnSeventhBit(array, start, length);
				}
				else
				{
					_b = 0xA0;
					encodeNonZeroIntegerOnFourthBit(index);
				}
			}
			else
			{
				_b = _nonIdentifyingStringOnThirdBitCES;
				
				encodeNonEmptyCharacterStringOnSeventhBit(array, start, length);
			}
		}
		
		/// <summary> Encode a non-identifying as an octets data (non-zero length) where
		/// the encoded data starts on the second bit of the next octet. The
		/// algorithm URI or index is stored in the header byte.
		/// *
		/// </summary>
		/// <param name="URI">the algorithm URI.
		/// </param>
		/// <param name="id">the algorithm ID.
		/// </param>
		/// <param name="data">the encoding algorithm data.
		/// </param>
		internal void  encodeNonIdentifyingStringOnThirdBit(System.String URI, int id, System.Object data)
		{
			// Mirrors the attribute-value version, with the same id ranges and casts, but writes
			// character-content headers through the encodeCII methods.
			if (URI != null)
			{
				id = _v.encodingAlgorithm.Get(URI);
				if (id == - 1)
				{
					throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_EncodingAlgorithmURI", new System.Object[]{URI}));
				}
				
				id += EncodingConstants.ENCODING_ALGORITHM_APPLICATION_START;
				
				EncodingAlgorithm ea = (EncodingAlgorithm) _registeredEncodingAlgorithms[URI];
				if (ea != null)
				{
					encodeCIIObjectAlgorithmData(URI, id, data, ea);
				}
				else if ((data is byte[]))
				{
					// When no algorithm instance available assume data is already encoded
					// in bytes according to specification
					byte[] octets = (byte[]) data;
					encodeCIIOctetAlgorithmData(id, octets, 0, octets.Length);
				}
				else
				{
					throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_nullEncodingAlgorithmURI"));
				}
			}
			else
			{
				if (id <= EncodingConstants.ENCODING_ALGORITHM_BUILTIN_END)
				{
					int length = 0;
					switch (id)
					{
						
						case EncodingAlgorithmIndexes.HEXADECIMAL:  {
							length = ((System.Byte[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.BASE64:  {
							length = ((System.Byte[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.SHORT:  {
							length = ((System.Int16[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.INT:  {
							length = ((System.Int32[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.LONG:  {
							length = ((System.Int64[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.BOOLEAN:  {
							length = ((System.Boolean[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.FLOAT:  {
							length = ((System.Single[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.DOUBLE:  {
							length = ((System.Double[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.UUID:  {
							length = ((System.Int64[]) data).Length;
							break;
						}
						
						case EncodingAlgorithmIndexes.CDATA:  {
							throw new System.NotSupportedException(CommonResourceBundle.GetString("message_CDATA"));
						}
						
						default:  {
							throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_UnsupportedBuiltInAlgorithm", new System.Object[]{id}));
						}
						
					}
					
					encodeCIIBuiltInAlgorithmData(id, data, 0, length);
				}
				else if (id >= EncodingConstants.ENCODING_ALGORITHM_APPLICATION_START)
				{
					if ((data is byte[]))
					{
						// When no algorithm instance available assume data is already encoded
						// in bytes according to specification
						byte[] octets = (byte[]) data;
						encodeCIIOctetAlgorithmData(id, octets, 0, octets.Length);
					}
					else
					{
						throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_nullEncodingAlgorithmURI"));
					}
				}
				else
				{
					throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_identifiers10to31Reserved"));
				}
			}
		}
		
		/// <summary> Encode a non-identifying as an octets data (non-zero length) where
		/// the encoded data starts on the second bit of the next octet. The
		/// algorithm URI or index is stored in the header byte.
		/// *
		/// </summary>
		/// <param name="URI">the algorithm URI.
		/// </param>
		/// <param name="id">the algorithm ID.
		/// </param>
		/// <param name="b">the encoded octets.
		/// </param>
		internal void  encodeNonIdentifyingStringOnThirdBit(System.String URI, int id, byte[] b, int start, int length)
		{
			// The bytes are always taken as already encoded; a URI only changes how the id is
			// found, with the same offset of 32.
			if (URI != null)
			{
				id = _v.encodingAlgorithm.Get(URI);
				if (id == - 1)
				{
					throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_EncodingAlgorithmURI", new System.Object[]{URI}));
				}
				
				id += EncodingConstants.ENCODING_ALGORITHM_APPLICATION_START;
			}
			
			// When no algorithm instance available assume data is already encoded
			// in bytes according to specification
			encodeCIIOctetAlgorithmData(id, b, start, length);
		}

		/// <summary> Encode an encoding algorithm with a data in byte form.
		/// *
		/// </summary>
		/// <param name="id">the encoding algorithm identifier.
		/// </param>
		/// <param name="d">the octets of the encoded data.
		/// </param>
		/// <param name="start">the start of the octets.
		/// </param>
		/// <param name="length">the length of the octets.
		/// </param>
		internal void  encodeCIIOctetAlgorithmData(int id, byte[] d, int start, int length)
		{
			// The id is split two and six: its top two bits go into the low bits of 0x8C, its low
			// six bits shifted into the top of _b beside the seventh-bit length. Example: id 33
			// writes 0x8C and sets _b to 0x84; four data bytes then give 0x86 followed by 1.
			write(0x8C | ((id & 0xC0) >> 6));
			
			// Write out the algorithm id
			_b = (id & 0x3F) << 2;
			
			// Write out the octet length
			encodeNonZeroOctetStringLengthOnSeventhBit(length);
			
			// Write the encoded octets
			write(d, start, length);
		}
		
		/// <summary> Encode an encoding algorithm with a data an object.
		/// *
		/// </summary>
		/// <param name="id">the encoding algorithm identifier.
		/// </param>
		/// <param name="data">the data to be encoded.</param>
		/// <param name="ea">the encoding algorithm.
		/// </param>
		/// <throws>  EncodingAlgorithmException if there is a error in encoding the data. </throws>
		internal void  encodeCIIObjectAlgorithmData(System.String URI, int id, System.Object data, EncodingAlgorithm ea)
		{
			// As in the attribute version, Reset first so the algorithm's bytes start at offset 0
			// and _encodingBufferIndex gives their length.
			write(0x8C | ((id & 0xC0) >> 6));
			
			// Write out the algorithm id
			_b = (id & 0x3F) << 2;

			_encodingBufferOutputStream.Reset();
			ea.encodeToOutputStream(data, _encodingBufferOutputStream);
			// Write out the octet length
			encodeNonZeroOctetStringLengthOnSeventhBit(_encodingBufferIndex);

			// Write the encoded octets
			write(_encodingBuffer, _encodingBufferIndex);
		}
		
		/// <summary> Encode an encoding algorithm with a data as a built-in encoding algorithm.
		/// *
		/// </summary>
		/// <param name="id">the encoding algorithm identifier.
		/// </param>
		/// <param name="o">The buildin data to be encoded.
		/// </param>
		/// <param name="start">the start position in the data.
		/// </param>
		/// <param name="length">the length in ten byte data.
		/// </param>
		/// <throws>  EncodingAlgorithmException if there is a error in encoding the data. </throws>
		internal void  encodeCIIBuiltInAlgorithmData(int id, System.Object o, int start, int length)
		{
			// Encodes straight into _octetBuffer, so ensureSize must reserve the octet length
			// before encodeToBytes runs.
			write(0x8C | ((id & 0xC0) >> 6));
			
			// Write out the algorithm id
			_b = (id & 0x3F) << 2;
			
			// Compute the OCTET length
			int octetLength = BuiltInEncodingAlgorithmFactory.table[id].getOctetLengthFromPrimitiveLength(length);
			
			// Write out the length of the encoding data
			encodeNonZeroOctetStringLengthOnSeventhBit(octetLength);
			
			// Ensure the buffer is large enough to write encoded data
			ensureSize(octetLength);
			
			// Encode to the buffer
			BuiltInEncodingAlgorithmFactory.table[id].encodeToBytes(o, start, length, _octetBuffer, _octetBufferIndex);
			
			// Increment the octet writer
			_octetBufferIndex += octetLength;
		}
		
		internal void  encodeCIIBuiltInAlgorithmDataAsCDATA(char[] c, int start, int length)
		{
			// Same two-and-six split as encodeCIIOctetAlgorithmData for id 9: (9 & 0xC0) >> 6 = 0
			// leaves 0x8C, and (9 & 0x3F) << 2 = 0x24. The text is always UTF-8 here, whatever
			// _encodingStringsAsUtf8 says, and the length is counted in bytes.
			write(0x8C);
			
			// Write out the algorithm id
			_b = 0x24;
			
			// Encode the string and obtain the length
			length = encodeUTF8String(c, start, length);
			
			// Write out the length of the encoding data
			encodeNonZeroOctetStringLengthOnSeventhBit(length);
			
			// Write the encoded data which has been encoded to the _encodingBuffer
			write(_encodingBuffer, length);
		}
		
		/// <summary> Encode an identifying non-empty string where the io index starts on the
		/// 2nd bit of the next octet..
		/// *
		/// </summary>
		/// <param name="s">the non-empty string.
		/// *
		/// </param>
		internal void  encodeIdentifyingNonEmptyStringOnFirstBit(System.String s, StringIntMap map)
		{
			// Identifying strings are always UTF-8 literals with the length on the second bit; a
			// hit writes the index with the first bit one, e.g. index 5 gives the single octet
			// 0x85.
			int index = map.obtainIndex(s);
			if (index == - 1)
			{
				encodeNonEmptyOctetStringOnSecondBit(s);
			}
			else
			{
				encodeNonZeroIntegerOnSecondBitFirstBitOne(index);
			}
		}
		
		/// <summary> Encode a non-empty of characters according to the algorithm specified
		/// by the UTF-8 encodng scheme where the length of the encoded string is
		/// stored on the second bit of the next octet.
		/// *
		/// </summary>
		/// <param name="s">the non-empty string.
		/// </param>
		internal void  encodeNonEmptyOctetStringOnSecondBit(System.String s)
		{
			// The string is converted into _encodingBuffer first because the length prefix,
			// written before the bytes, counts octets rather than characters.
			int length = encodeUTF8String(s);
			encodeNonZeroOctetStringLengthOnSecondBit(length);
			write(_encodingBuffer, length);
		}
		
		/// <summary> Encode a non-zero integer where the integer is encoded in a variable number
		/// of octets on the second bit of the next octet.
		/// *
		/// </summary>
		/// <param name="length">the length in octets to encode.
		/// </param>
		internal void  encodeNonZeroOctetStringLengthOnSecondBit(int length)
		{
			// Three forms: 1 to 64 as one octet of length - 1 (10 gives 0x09); 65 to 320 as 0x40
			// then length - 65 (100 gives 0x40, 0x23); from 321 on as 0x60 and four big-endian
			// octets of length - 321.
			if (length < EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_SMALL_LIMIT)
			{
				write(length - 1);
			}
			else if (length < EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_MEDIUM_LIMIT)
			{
				write(EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_MEDIUM_FLAG);
				write(length - EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_SMALL_LIMIT);
			}
			else
			{
				write(EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_LARGE_FLAG);
				length -= EncodingConstants.OCTET_STRING_LENGTH_2ND_BIT_MEDIUM_LIMIT;
				write(length >>> 24);
				write((length >> 16) & 0xFF);
				write((length >> 8) & 0xFF);
				write(length & 0xFF);
			}
		}
		
		/// <summary> Encode a non-empty of characters according to the algorithm specified
		/// by the UTF-8 encodng scheme where the length of the encoded string is
		/// stored on the fifth bit of the next octet.
		/// *
		/// </summary>
		/// <param name="s">the non-empty string
		/// </param>
		internal void  encodeNonEmptyCharacterStringOnFifthBit(System.String s)
		{
			// Chooses UTF-8 or big-endian UTF-16 from _encodingStringsAsUtf8, so the literal's
			// bytes agree with the encoding flag the caller put in _b.
			int length = (_encodingStringsAsUtf8)?encodeUTF8String(s):encodeUtf16String(s);
			encodeNonZeroOctetStringLengthOnFifthBit(length);
			write(_encodingBuffer, length);
		}


		/// <summary> Encode a non-empty array of characters according to the algorithm specified
		/// by the UTF-8 encodng scheme where the length of the encoded string
		/// is stored on the fifth bit of the next octet.
		/// *
		/// </summary>
		/// <param name="array">
		/// </param>
		/// <param name="start">
		/// </param>
		/// <param name="length">
		/// </param>
		internal void  encodeNonEmptyCharacterStringOnFifthBit(char[] array, int start, int length)
		{
			length = (_encodingStringsAsUtf8) ? encodeUTF8String(array, start, length) : encodeUtf16String(array, start, length);
			encodeNonZeroOctetStringLengthOnFifthBit(length);
			write(_encodingBuffer, length);
		}
		
		/// <summary> Encode a non-zero integer where the integer is encoded in a variable number
		/// of octets on the fifth bit of the next octet.
		/// *
		/// </summary>
		/// <param name="length">the length in octets to encode.
		/// </param>
		internal void  encodeNonZeroOctetStringLengthOnFifthBit(int length)
		{
			// The length shares its first octet with the caller's high bits in _b: 1 to 8 add
			// length - 1 (5 with _b 0x40 gives 0x44); 9 to 264 add 0x8 then length - 9; beyond
			// that add 0xC and four octets of length - 265. _b itself is left unchanged.
			if (length < EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_SMALL_LIMIT)
			{
				write(_b | (length - 1));
			}
			else if (length < EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_MEDIUM_LIMIT)
			{
				write(_b | EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_MEDIUM_FLAG);
				write(length - EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_SMALL_LIMIT);
			}
			else
			{
				write(_b | EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_LARGE_FLAG);
				length -= EncodingConstants.OCTET_STRING_LENGTH_5TH_BIT_MEDIUM_LIMIT;
				write(length >>> 24);
				write((length >> 16) & 0xFF);
				write((length >> 8) & 0xFF);
				write(length & 0xFF);
			}
		}
		
		/// <summary> Encode a non-empty array of characters according to the algorithm specified
		/// by the UTF-8 encoding scheme where the length of the encoded string
		/// is stored on the seventh bit of the next octet.
		/// *
		/// </summary>
		/// <param name="array">
		/// </param>
		/// <param name="start">
		/// </param>
		/// <param name="length">
		/// </param>
		internal void  encodeNonEmptyCharacterStringOnSeventhBit(char[] array, int start, int length)
		{
			length = (_encodingStringsAsUtf8) ? encodeUTF8String(array, start, length) : encodeUtf16String(array, start, length);
			encodeNonZeroOctetStringLengthOnSeventhBit(length);
			write(_encodingBuffer, length);
		}
		
		/// <summary> Encode a non-empty array of characters where each chraracter is
		/// a 4-bit number representing an index into a alphabet table.
		/// *
		/// </summary>
		/// <param name="table">
		/// </param>
		/// <param name="ch">
		/// </param>
		/// <param name="start">
		/// </param>
		/// <param name="length">
		/// </param>
		internal void  encodeNonEmptyFourBitCharacterStringOnSeventhBit(int[] table, char[] ch, int start, int length)
		{
			// Two characters per octet, the first in the high nibble; an odd final character is
			// padded with 0xF, so 5 characters need 2 full octets plus 1, a length of 3.
			// ensureSize is needed because the bytes go straight into _octetBuffer.
			int octets = length / 2;
			int remainingCharacters = length % 2;
			
			encodeNonZeroOctetStringLengthOnSeventhBit(octets + remainingCharacters);
			ensureSize(octets + remainingCharacters);
			
			// Encode 2 characters per octet
			int octet;
			for (int i = 0; i < octets; i++)
			{
				octet = (table[ch[start++]] << 4) | table[ch[start++]];
				// The table gives each character's 4-bit value; a negative entry makes octet negative
				// and throws.
				if (octet < 0)
					throw new FastInfosetException(CommonResourceBundle.GetString("message_characterOutofAlphabetRange"));
                _octetBuffer[_octetBufferIndex++] = (byte)octet;
			}
			
			// Encode the single remaining character
			if (remainingCharacters == 1)
			{
				octet = (table[ch[start]] << 4) | 0xF;
				if (octet < 0)
					throw new FastInfosetException(CommonResourceBundle.GetString("message_characterOutofAlphabetRange"));
                _octetBuffer[_octetBufferIndex++] = (byte)octet;
			}
		}
		
		/// <summary> Encode a non-empty array of characters where each chraracter is
		/// a N-bit number representing an index into a alphabet table.
		/// *
		/// </summary>
		/// <param name="ch">the characters.
		/// </param>
		/// <param name="start">the character where encoding will start.
		/// </param>
		/// <param name="length">the length of characters to encode.
		/// </param>
		internal void  encodeNonEmptyNBitCharacterStringOnSeventhBit(System.String alphabet, char[] ch, int start, int length)
		{
			// bits is the smallest width with 2^bits above the alphabet size: an alphabet of 10
			// characters needs 4 bits, one of 2 needs 2, one of 1 needs 1.
			int bits = 1;
			while ((1 << bits) <= alphabet.Length)
			{
				bits++;
			}
			
			// Example: 5 characters at 4 bits make 20 bits, so 2 full octets and a remainder of 4,
			// a length of 3.
			int charBits = length * bits;
			int octets = charBits / 8;
			int remainingBits = charBits % 8;
			
			int octetsTotal = octets + ((remainingBits > 0)?1:0);
			
			encodeNonZeroOctetStringLengthOnSeventhBit(octetsTotal);
			// resetBits runs after the length is written, clearing _b, which still held the id
			// bits, so packing starts on an empty octet.
			resetBits();
			ensureSize(octetsTotal);
			
			int index = 0;
			for (int i = 0; i < length; i++)
			{
				char c = ch[start + i];
				
				// A character's value is its position in the alphabet string, found by linear
				// search; a character not in the alphabet throws.
				for (index = 0; index < alphabet.Length; index++)
				{
					if (c == alphabet[index])
						break;
				}
				if (index == alphabet.Length)
					throw new FastInfosetException(CommonResourceBundle.GetString("message_characterOutofAlphabetRange"));
				
				writeBits(bits, index);
			}
			
			if (remainingBits > 0)
			{
				// The last partial octet is filled with 1 bits: with 4 bits used, (1 << 4) - 1 =
				// 0x0F is ORed in before writing. _b is then cleared, so that an octet of all 1
				// bits is not taken for a held termination.
				_b |= ((1 << (8 - remainingBits)) - 1);
				write(_b);
				_b = 0;
			}
		}
		
		/// <summary> Reset the bits</summary>
		public void  resetBits()
		{
			_bitsLeftInOctet = 8;
			_b = 0;
		}
		
		/// <summary> Write bits.
		/// *
		/// </summary>
		/// <param name="bits">
		/// </param>
		/// <param name="v">
		/// </param>
		internal void  writeBits(int bits, int v)
		{
			// Bits go in most significant first at the highest free position of _b; writing 3 bits
			// of value 5 (101) into an empty octet sets bits 7 and 5, giving 0xA0 with 5 positions
			// left.
			while (bits > 0)
			{
                int bit = ((v & (1 << --bits)) > 0) ? 1 : 0;
                _b |= bit << (_bitsLeftInOctet - 1);
				_bitsLeftInOctet--;
				
				// Write out the byte if all bits are full
				if (_bitsLeftInOctet == 0)
				{
					write(_b);
					_bitsLeftInOctet = 8;
					_b = 0;
				}
			}
		}
		
		/// <summary> Encode a non-zero integer where the integer is encoded in a variable number
		/// of octets on the seventh bit of the next octet.
		/// *
		/// </summary>
		/// <param name="length">the length in octets to encode.
		/// </param>
		internal void  encodeNonZeroOctetStringLengthOnSeventhBit(int length)
		{
			// 1 or 2 add length - 1 to _b; 3 to 258 add 0x2 then length - 3; beyond that add 0x3
			// and four octets of length - 259. Example: 10 bytes with _b 0x84 give 0x86 then 7.
			if (length < EncodingConstants.OCTET_STRING_LENGTH_7TH_BIT_SMALL_LIMIT)
			{
				write(_b | (length - 1));
			}
			else if (length < EncodingConstants.OCTET_STRING_LENGTH_7TH_BIT_MEDIUM_LIMIT)
			{
				write(_b | EncodingConstants.OCTET_STRING_LENGTH_7TH_BIT_MEDIUM_FLAG);
				write(length - EncodingConstants.OCTET_STRING_LENGTH_7TH_BIT_SMALL_LIMIT);
			}
			else
			{
				write(_b | EncodingConstants.OCTET_STRING_LENGTH_7TH_BIT_LARGE_FLAG);
				length -= EncodingConstants.OCTET_STRING_LENGTH_7TH_BIT_MEDIUM_LIMIT;
				write(length >>> 24);
				write((length >> 16) & 0xFF);
				write((length >> 8) & 0xFF);
				write(length & 0xFF);
			}
		}
		
		/// <summary> Encode a non-zero integer where the integer is encoded in a variable number
		/// of octets starting on the second bit of the next octet and where
		/// the first bit is set to 1.
		/// *
		/// </summary>
		/// <param name="i">the non-zero integer to encode.
		/// </param>
		internal void  encodeNonZeroIntegerOnSecondBitFirstBitOne(int i)
		{
			// 1 to 63 fit one octet 0x80 | i; up to 0x203F subtract 0x40 and spread the rest over
			// two octets starting at 0xC0; larger values subtract 0x2040 and use three octets
			// starting at 0xE0. Example: 100 becomes 36, written 0xC0 then 0x24. _b is set afresh,
			// so earlier high bits are not kept.
			if (i < EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT)
			{
				write(0x80 | i);
			}
			else if (i < EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT)
			{
				i -= EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT;
				_b = 0xC0 | (i >> 8);
				write(_b);
				write(i & 0xFF);
			}
			else
			{
				i -= EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT;
				_b = 0xE0 | (i >> 16);
				write(_b);
				write((i >> 8) & 0xFF);
				write(i & 0xFF);
			}
		}
		
		/// <summary> Encode a non-zero integer where the integer is encoded in a variable number
		/// of octets starting on the second bit of the next octet and where
		/// the first bit is set to 0.
		/// *
		/// </summary>
		/// <param name="i">the non-zero integer to encode.
		/// </param>
		internal void  encodeNonZeroIntegerOnSecondBitFirstBitZero(int i)
		{
			// Same ranges as the first-bit-one form with leading bits 0x00, 0x40 and 0x60, so 5 is
			// the single octet 0x05 and 100 is 0x40 then 0x24.
			if (i < EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT)
			{
				write(i);
			}
			else if (i < EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT)
			{
				i -= EncodingConstants.INTEGER_2ND_BIT_SMALL_LIMIT;
				_b = EncodingConstants.INTEGER_2ND_BIT_MEDIUM_FLAG | (i >> 8);
				write(_b);
				write(i & 0xFF);
			}
			else
			{
				i -= EncodingConstants.INTEGER_2ND_BIT_MEDIUM_LIMIT;
				_b = EncodingConstants.INTEGER_2ND_BIT_LARGE_FLAG | (i >> 16);
				write(_b);
				write((i >> 8) & 0xFF);
				write(i & 0xFF);
			}
		}
		
		/// <summary> Encode a non-zero integer where the integer is encoded in a variable number
		/// of octets on the third bit of the next octet.
		/// *
		/// </summary>
		/// <param name="i">the non-zero integer to encode.
		/// </param>
		internal void  encodeNonZeroIntegerOnThirdBit(int i)
		{
			// ORs into the caller's _b and leaves the added bits there: under 0x20 one octet;
			// under 0x820 subtract 0x20 and add 0x20 plus the top bits (100 becomes 68, giving _b
			// | 0x20 then 0x44); under 0x80820 subtract 0x820, add 0x28 and write two more octets;
			// otherwise add 0x30 and write three.
			if (i < EncodingConstants.INTEGER_3RD_BIT_SMALL_LIMIT)
			{
				write(_b | i);
			}
			else if (i < EncodingConstants.INTEGER_3RD_BIT_MEDIUM_LIMIT)
			{
				i -= EncodingConstants.INTEGER_3RD_BIT_SMALL_LIMIT;
				_b |= EncodingConstants.INTEGER_3RD_BIT_MEDIUM_FLAG | (i >> 8);
				write(_b);
				write(i & 0xFF);
			}
			else if (i < EncodingConstants.INTEGER_3RD_BIT_LARGE_LIMIT)
			{
				i -= EncodingConstants.INTEGER_3RD_BIT_MEDIUM_LIMIT;
				_b |= EncodingConstants.INTEGER_3RD_BIT_LARGE_FLAG | (i >> 16);
				write(_b);
				write((i >> 8) & 0xFF);
				write(i & 0xFF);
			}
			else
			{
				i -= EncodingConstants.INTEGER_3RD_BIT_LARGE_LIMIT;
				_b |= EncodingConstants.INTEGER_3RD_BIT_LARGE_LARGE_FLAG;
				write(_b);
				write(i >> 16);
				write((i >> 8) & 0xFF);
				write(i & 0xFF);
			}
		}
		
		/// <summary> Encode a non-zero integer where the integer is encoded in a variable number
		/// of octets on the fourth bit.
		/// *
		/// </summary>
		/// <param name="i">the non-zero integer to encode.
		/// </param>
		internal void  encodeNonZeroIntegerOnFourthBit(int i)
		{
			// Same scheme one bit further right: bounds 0x10, 0x410 and 0x40410 with flags 0x10,
			// 0x14 and 0x18; e.g. 20 becomes 4, written as _b | 0x10 then 4.
			if (i < EncodingConstants.INTEGER_4TH_BIT_SMALL_LIMIT)
			{
				write(_b | i);
			}
			else if (i < EncodingConstants.INTEGER_4TH_BIT_MEDIUM_LIMIT)
			{
				i -= EncodingConstants.INTEGER_4TH_BIT_SMALL_LIMIT;
				_b |= EncodingConstants.INTEGER_4TH_BIT_MEDIUM_FLAG | (i >> 8);
				write(_b);
				write(i & 0xFF);
			}
			else if (i < EncodingConstants.INTEGER_4TH_BIT_LARGE_LIMIT)
			{
				i -= EncodingConstants.INTEGER_4TH_BIT_MEDIUM_LIMIT;
				_b |= EncodingConstants.INTEGER_4TH_BIT_LARGE_FLAG | (i >> 16);
				write(_b);
				write((i >> 8) & 0xFF);
				write(i & 0xFF);
			}
			else
			{
				i -= EncodingConstants.INTEGER_4TH_BIT_LARGE_LIMIT;
				_b |= EncodingConstants.INTEGER_4TH_BIT_LARGE_LARGE_FLAG;
				write(_b);
				write(i >> 16);
				write((i >> 8) & 0xFF);
				write(i & 0xFF);
			}
		}

		/// <summary> Encode a non-empty string according to the UTF-8 encoding scheme and represent
		/// the string as a octet string.
		/// *
		/// </summary>
		/// <param name="s">the string to encode.
		/// *
		/// </param>
		internal void  encodeNonEmptyUTF8StringAsOctetString(int b, System.String s, int[] constants)
		{
			char[] ch = s.ToCharArray();
			encodeNonEmptyUTF8StringAsOctetString(b, ch, 0, ch.Length, constants);
		}
		
		/// <summary> Encode a non-empty array of characters according to the UTF-8 encoding scheme
		/// and represent the string as a octet string.
		/// *
		/// </summary>
		/// <param name="ch">
		/// </param>
		/// <param name="start">
		/// </param>
		/// <param name="length">
		/// </param>
		internal void  encodeNonEmptyUTF8StringAsOctetString(int b, char[] ch, int start, int length, int[] constants)
		{
			// The constants array picks the length layout, so one routine serves any bit position.
			length = encodeUTF8String(ch, start, length);
			encodeNonZeroOctetStringLength(b, length, constants);
			write(_encodingBuffer, length);
		}
		
		/// <summary> Encode a non-zero integer where the integer is encoded in a variable number
		/// of octets.
		/// *
		/// </summary>
		/// <param name="b">a byte containing the bits representing an indefinite number of leading
		/// flags that are not the first flag, and will not be affected by the encoding of
		/// the non-zero integer.
		/// </param>
		/// <param name="length">the length in octets to encode.
		/// </param>
		internal void  encodeNonZeroOctetStringLength(int b, int length, int[] constants)
		{
			// constants[0] and [1] are the upper bounds of the short and medium forms, [2] and [3]
			// the flag bits ORed into b for the medium and long forms. Example: {9, 265, 0x8, 0xC}
			// yields the same bytes as encodeNonZeroOctetStringLengthOnFifthBit with _b equal to
			// b.
			if (length < constants[EncodingConstants.OCTET_STRING_LENGTH_SMALL_LIMIT])
			{
				write(b | (length - 1));
			}
			else if (length < constants[EncodingConstants.OCTET_STRING_LENGTH_MEDIUM_LIMIT])
			{
				write(b | constants[EncodingConstants.OCTET_STRING_LENGTH_MEDIUM_FLAG]);
				write(length - constants[EncodingConstants.OCTET_STRING_LENGTH_SMALL_LIMIT]);
			}
			else
			{
				write(b | constants[EncodingConstants.OCTET_STRING_LENGTH_LARGE_FLAG]);
				length -= constants[EncodingConstants.OCTET_STRING_LENGTH_MEDIUM_LIMIT];
				write(length >>> 24);
				write((length >> 16) & 0xFF);
				write((length >> 8) & 0xFF);
				write(length & 0xFF);
			}
		}
		
		/// <summary> Encode a non-zero integer where the integer is encoded in a variable number
		/// of octets on a specified bit.
		/// *
		/// </summary>
		/// <param name="b">a byte containing the bits representing an indefinite number of leading
		/// flags that are not the first flag, and will not be affected by the encoding of
		/// the non-zero integer.
		/// </param>
		/// <param name="i">the non-zero integer to encode.
		/// </param>
		internal void  encodeNonZeroInteger(int b, int i, int[] constants)
		{
			// constants[0] to [2] bound the one-, two- and three-octet forms and [3] to [5] are
			// their flag bits; the four-octet form is capped at 0x100000 whatever the constants
			// say, and anything at or above it throws IOException.
			if (i < constants[EncodingConstants.INTEGER_SMALL_LIMIT])
			{
				write(b | i);
			}
			else if (i < constants[EncodingConstants.INTEGER_MEDIUM_LIMIT])
			{
				i -= constants[EncodingConstants.INTEGER_SMALL_LIMIT];
				write(b | constants[EncodingConstants.INTEGER_MEDIUM_FLAG] | (i >> 8));
				write(i & 0xFF);
			}
			else if (i < constants[EncodingConstants.INTEGER_LARGE_LIMIT])
			{
				i -= constants[EncodingConstants.INTEGER_MEDIUM_LIMIT];
				write(b | constants[EncodingConstants.INTEGER_LARGE_FLAG] | (i >> 16));
				write((i >> 8) & 0xFF);
				write(i & 0xFF);
			}
			else if (i < EncodingConstants.INTEGER_MAXIMUM_SIZE)
			{
				write(b | constants[EncodingConstants.INTEGER_LARGE_LARGE_FLAG]);
				i -= constants[EncodingConstants.INTEGER_LARGE_LIMIT];
				write(i >> 16);
				write((i >> 8) & 0xFF);
				write(i & 0xFF);
			}
			else
			{
				throw new System.IO.IOException(CommonResourceBundle.GetString("message_integerMaxSize", new System.Object[]{EncodingConstants.INTEGER_MAXIMUM_SIZE}));
			}
		}
		
		/// <summary> Encode a string according to the UTF-8 encoding scheme.
		/// *
		/// </summary>
		/// <param name="s">the string to encode.
		/// *
		/// </param>
		/// <returns> the length in octets of the encoded string.
		/// </returns>
		internal int encodeUTF8String(System.String s)
		{
			int length = s.Length;
			// Strings shorter than _charBuffer, 512 at first, are copied into that reusable array
			// to avoid allocating; longer ones use ToCharArray. The bytes end up in
			// _encodingBuffer and the return is their count.
			if (length < _charBuffer.Length)
			{
				for (int i = 0; i < length; i++)
				{
					_charBuffer[i] = s[i];
				}
				return encodeUTF8String(_charBuffer, 0, length);
			}
			else
			{
				return encodeUTF8String(s.ToCharArray(), 0, length);
			}
		}
		
		/// <summary> Encode an array of characters according to the UTF-8 encoding scheme.
		/// *
		/// </summary>
		/// <param name="ch">an array of characters to encode.
		/// </param>
		/// <param name="start">the start of the characters within the array.
		/// </param>
		/// <param name="length">the length (in characters) of chacters from the start
		/// </param>
		/// <returns>the length in octets of the encoded string.
		/// </returns>
		protected int encodeUTF8String(char[] ch, int start, int length)
		{
			// Ensure the encoding buffers are large enough
			ensureEncodingBufferSizeForUtf8String(length);

			// The buffer was sized at four bytes per char, so GetBytes always has room; it writes
			// from offset 0 and returns the byte count, e.g. 2 for "é".
			return System.Text.Encoding.UTF8.GetBytes(ch, start, length, _encodingBuffer, 0);
		}

		/// <summary> Encode a string according to the UTF-16 encoding scheme.
		/// *
		/// </summary>
		/// <param name="s">the string to encode.
		/// </param>
		/// <returns> the length in octets of the encoded string.
		/// </returns>
		internal int encodeUtf16String(System.String s)
		{
			int length = s.Length;
			// Same reuse of _charBuffer as the UTF-8 path; the result is 2 bytes per char in
			// _encodingBuffer.
			if (length < _charBuffer.Length)
			{
				s.CopyTo(0, _charBuffer, 0, length);
				return encodeUtf16String(_charBuffer, 0, length);
			}
			else
			{
				return encodeUtf16String(s.ToCharArray(), 0, length);
			}
		}
		
		internal void  mark()
		{
			// While a mark is set, write grows _octetBuffer instead of flushing, so everything
			// from the mark onward stays in memory; resetMark lets flushing resume.
			_markIndex = _octetBufferIndex;
		}
		
		internal void  resetMark()
		{
			_markIndex = - 1;
		}
		
		internal void  write(int i)
		{
			// When the buffer is full and no mark is set, the whole buffer goes to _s and the new
			// byte starts the next one at index 0; with a mark the buffer grows by half instead,
			// e.g. 1024 to 1536.
			if (_octetBufferIndex < _octetBuffer.Length)
			{
			    _octetBuffer[_octetBufferIndex++] = (byte)i;
			}
			else if (_markIndex == - 1)
			{
				_s.Write(_octetBuffer,0,_octetBuffer.Length);
				_octetBufferIndex = 1;
			    _octetBuffer[0] = (byte)i;
			}
			else
			{
				resize(_octetBuffer.Length * 3 / 2);
            	_octetBuffer[_octetBufferIndex++] = (byte)i;
			}
		}
		
		internal void  write(byte[] b, int length)
		{
			write(b, 0, length);
		}
		
		internal void  write(byte[] b, int start, int length)
		{
			// The strict < sends a copy that would exactly fill the buffer down the other paths.
			// Without a mark, the buffered bytes and then b go to _s directly and the buffer is
			// emptied; with a mark, the buffer grows to (size + length) * 3 / 2 + 1, e.g. 1024 and
			// 100 give 1687.
			if (_octetBufferIndex + length < _octetBuffer.Length)
			{
				System.Buffer.BlockCopy(b, start, _octetBuffer, _octetBufferIndex, length);
				_octetBufferIndex += length;
			}
			else if (_markIndex == - 1)
			{
				_s.Write(_octetBuffer, 0, _octetBufferIndex);
				_s.Write(b, start, length);
				_octetBufferIndex = 0;
			}
			else
			{
				resize((_octetBuffer.Length + length) * 3 / 2 + 1);
				
				System.Buffer.BlockCopy(b, start, _octetBuffer, _octetBufferIndex, length);
				_octetBufferIndex += length;
			}
		}
		
		internal void  writeToBuffer(byte[] b, int length)
		{
			// Always buffers, growing rather than flushing, whether or not a mark is set.
			ensureSize(length);
			
			System.Buffer.BlockCopy(b, 0, _octetBuffer, _octetBufferIndex, length);
			_octetBufferIndex += length;
		}
		
		internal void  ensureSize(int length)
		{
			// Grows only when the bytes will not fit, to half again the needed size plus one:
			// index 1000 and length 100 give 1651. It never flushes, so callers writing directly
			// into _octetBuffer can rely on the space.
			if (_octetBufferIndex + length > _octetBuffer.Length)
			{
				resize((_octetBufferIndex + length) * 3 / 2 + 1);
			}
		}
		
		internal void  resize(int length)
		{
			// Copies only the bytes up to _octetBufferIndex, so the new length must be at least
			// that index.
			byte[] b = new byte[length];
			System.Buffer.BlockCopy(_octetBuffer, 0, b, 0, _octetBufferIndex);
			_octetBuffer = b;
		}
		
		internal void  _flush()
		{
			// Writes only the used part and empties the buffer, whether or not a mark is set.
			if (_octetBufferIndex > 0)
			{
				_s.Write(_octetBuffer, 0, _octetBufferIndex);
				_octetBufferIndex = 0;
			}
		}
		
		internal void  ensureEncodingBufferSizeForUtf8String(int length)
		{
			// 4 bytes per char bounds the UTF-8 output, so 512 chars need 2048; old contents are
			// not copied because each conversion starts at offset 0.
			int esl = 4 * length; //4 is the max size of an encoded utf8 char
			if (_encodingBuffer.Length < esl)
			{
				_encodingBuffer = new byte[esl];
			}
		}

		internal void  ensureEncodingBufferSizeForUtf16String(int length)
		{
			// Exactly 2 bytes per char are written by encodeUtf16String.
			int esl = 2 * length;
			if (_encodingBuffer.Length < esl)
			{
				_encodingBuffer = new byte[esl];
			}
		}

		internal int  encodeUtf16String(char[] ch, int start, int length)
		{
			int j = 0;
			
			ensureEncodingBufferSizeForUtf16String(length);
			
			int end = start + length;
			for (int i = start; i < end; ++i)
			{
				int c = ch[i];
				// Each char goes out high byte first, so 'A' (0x41) becomes 0x00, 0x41 and
				// surrogate pairs pass through as two separate units; the return is always 2 *
				// length.
				_encodingBuffer[j++] = (byte) (((c) >> 8) & 0xFF);
				_encodingBuffer[j++] = (byte) (((c)) & 0xFF);
			}
			
			return j;
		}
		
		public static System.String getPrefixFromQualifiedName(System.String qName)
		{
			// Takes the text before the first colon: "a:b:c" gives "a", and a name without a colon
			// gives an empty string, never null.
			int i = qName.IndexOf(':');
			System.String prefix = System.String.Empty;
			if (i != - 1)
			{
				prefix = qName.Substring(0, (i) - (0));
			}
			return prefix;
		}
		
		/// <summary>
		/// Write-only, non-seekable Stream over the enclosing encoder's _encodingBuffer: bytes are
		/// appended at _encodingBufferIndex, so algorithms write through the ordinary Stream API
		/// and the encoder reads the result without another copy. Read, Seek, Position and
		/// SetLength throw NotSupportedException.
		/// </summary>
		internal sealed class EncodingBufferOutputStream : System.IO.Stream
		{
			public override bool CanRead
			{
				get
				{
					return false;
				}
				
			}
			public override bool CanWrite
			{
				get
				{
					return true;
				}
				
			}
			public override bool CanSeek
			{
				get
				{
					return false;
				}
				
			}
			public override int Read(byte[] buffer, int offset, int count)
			{
				throw new System.NotSupportedException();
			}
			public override void Close()
			{
				base.Close();
			}
			public override long Length
			{
				get
				{
					// Reports the bytes written since the last Reset.
					return EnclosingInstance._encodingBufferIndex;
				}
				
			}
			/// <summary>
			/// Nothing to do: data is already in the encoder's memory.
			/// </summary>
			public override void  Flush()
			{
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
			private Encoder enclosingInstance;
			public EncodingBufferOutputStream(Encoder enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(Encoder enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public Encoder EnclosingInstance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			
			public void WriteByte(int b)
			{
                // When full, capacity doubles, or matches the index if that is larger, and the
                // used bytes are copied before appending; only the low 8 bits of b are kept.
                if (EnclosingInstance._encodingBufferIndex < EnclosingInstance._encodingBuffer.Length)
				{
				    EnclosingInstance._encodingBuffer[EnclosingInstance._encodingBufferIndex++] = (byte)b;
				}
				else
				{
                    byte[] newEncodingBuffer = new byte[System.Math.Max(EnclosingInstance._encodingBuffer.Length << 1, EnclosingInstance._encodingBufferIndex)];
                    System.Buffer.BlockCopy(EnclosingInstance._encodingBuffer, 0, newEncodingBuffer, 0, EnclosingInstance._encodingBufferIndex);
                    EnclosingInstance._encodingBuffer = newEncodingBuffer;
                    EnclosingInstance._encodingBuffer[EnclosingInstance._encodingBufferIndex++] = (byte)b;
				}
			}
			public override void WriteByte(byte b)
			{
				// Forwards to the int overload so both paths share the growth logic.
				WriteByte((int) b);
			}
			
			public override void Write(byte[] b, int off, int len)
			{
				// Bad offsets or lengths throw IndexOutOfRangeException, the off + len < 0 test
				// catching integer overflow; len 0 returns without change.
				if (off < 0 || off > b.Length || len < 0 || off + len > b.Length || off + len < 0)
				{
					throw new System.IndexOutOfRangeException();
				}
				else if (len == 0)
				{
					return ;
				}
				
				int newLen = EnclosingInstance._encodingBufferIndex + len;
				if (newLen > EnclosingInstance._encodingBuffer.Length)
				{
                    // Grows to the larger of double the capacity and the needed size, e.g.
                    // capacity 512 holding 500 plus 100 more gives 1024.
                    byte[] newEncodingBuffer = new byte[System.Math.Max(EnclosingInstance._encodingBuffer.Length << 1, newLen)];
                    System.Buffer.BlockCopy(EnclosingInstance._encodingBuffer, 0, newEncodingBuffer, 0, EnclosingInstance._encodingBufferIndex);
                    EnclosingInstance._encodingBuffer = newEncodingBuffer;
				}
				
                System.Buffer.BlockCopy(b, off, EnclosingInstance._encodingBuffer, EnclosingInstance._encodingBufferIndex, len);
				
				EnclosingInstance._encodingBufferIndex = newLen;
			}
			
			public void  Reset()
			{
				// Rewinds to offset 0 without clearing bytes; the algorithm encoders call it
				// before each use so the length counts only the new output.
				EnclosingInstance._encodingBufferIndex = 0;
			}
		}
	}
}
