/*
 * Holds the tables an encoder fills while writing, one map for each kind of indexed value, keyed
 * by the value and giving its index. The prefix and namespace-name maps start with the reserved
 * xml prefix and its namespace at index 0. A referenced vocabulary can be attached by URI, which
 * sets each of its maps as the read-only base of the map of the same kind.
 */
namespace Sysalin.FastInfoset
{
	/// <summary> Bean to hold a vocabulary</summary>
	internal class SerializerVocabulary : Vocabulary
	{
		internal StringIntMap restrictedAlphabet;
		internal StringIntMap encodingAlgorithm;
		
		internal FixedEntryStringIntMap namespaceName;
		internal FixedEntryStringIntMap prefix;
		internal StringIntMap localName;
		internal StringIntMap otherNCName;
		
		internal CharArrayIntMap attributeValue;
		internal CharArrayIntMap otherString;
		internal CharArrayIntMap characterContentChunk;
		
		internal LocalNameQualifiedNamesMap elementName;
		internal LocalNameQualifiedNamesMap attributeName;
		
		/// <summary>
		/// The same maps as the named fields, so that clearing and read-only attachment can loop
		/// over all of them.
		/// </summary>
		internal KeyIntMap[] tables;
		
		internal SerializerVocabulary _readOnlyVocabulary;
		
		public SerializerVocabulary()
		{
			restrictedAlphabet = new StringIntMap(4);
			encodingAlgorithm = new StringIntMap(4);
			namespaceName = new FixedEntryStringIntMap(EncodingConstants.XML_NAMESPACE_NAME, 8);
			prefix = new FixedEntryStringIntMap(EncodingConstants.XML_NAMESPACE_PREFIX, 8);
			localName = new StringIntMap();
			otherNCName = new StringIntMap(4);
			attributeValue = new CharArrayIntMap();
			otherString = new CharArrayIntMap(4);
			characterContentChunk = new CharArrayIntMap();
			elementName = new LocalNameQualifiedNamesMap();
			attributeName = new LocalNameQualifiedNamesMap();
			
			tables = new KeyIntMap[]{restrictedAlphabet, encodingAlgorithm, namespaceName, prefix, localName, otherNCName, attributeValue, otherString, characterContentChunk, elementName, attributeName};
		}
		
		public virtual SerializerVocabulary GetReadOnlyVocabulary()
		{
			return _readOnlyVocabulary;
		}
		
		/// <summary>
		/// Pairs each map with the map of the same kind in the read-only vocabulary.
		/// </summary>
		internal virtual void  SetReadOnlyVocabulary(SerializerVocabulary readOnlyVocabulary, bool clear)
		{
			_readOnlyVocabulary = readOnlyVocabulary;
			for (int i = 0; i < tables.Length; i++)
			{
				tables[i].setReadOnlyMap(readOnlyVocabulary.tables[i], clear);
			}
		}
		
		/// <summary>
		/// As ParserVocabulary.SetReferencedVocabulary: attaching the URI already attached changes
		/// nothing.
		/// </summary>
		public virtual void  SetReferencedVocabulary(System.String referencedVocabularyURI, SerializerVocabulary referencedVocabulary, bool clear)
		{
			if (!referencedVocabularyURI.Equals(GetExternalVocabularyURI()))
			{
				SetInitialReadOnlyVocabulary(false);
				SetExternalVocabularyURI(referencedVocabularyURI);
				SetReadOnlyVocabulary(referencedVocabulary, clear);
			}
		}
		
		public virtual void  Clear()
		{
			for (int i = 0; i < tables.Length; i++)
			{
				tables[i].Clear();
			}
		}
	}
}
