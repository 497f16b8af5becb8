/*
 * Holds one XML name as prefix, namespace name and local name, together with vocabulary-table
 * indices and an optionally cached "prefix:local" string. The constructors differ in which of
 * these they receive. Those given prefix and namespace-name indices store each one higher, while
 * the local-name index keeps -1 for none. The qualified-name string is either passed in, built at
 * once through an XmlNameTable, or built on the first getQNameString call and then cached.
 * createAttributeValues turns the indices into an id and a bucket number.
 */
using System;
using System.Xml;

namespace Sysalin.FastInfoset
{
	#region QualifiedName Class
	internal class QualifiedName
	{
		public String prefix;
		public String namespaceName;
		public String localName;
		/// <summary>
		/// Stays null until supplied or built; getQNameString fills and caches it.
		/// </summary>
		private String qName;

		/// <summary>
		/// -1 whenever no index is passed to the constructor.
		/// </summary>
		public int index;

		// Those variables are so that we can translate 
		// this qname to a qname from a SAX event
		// without increasing the size of the array
		public int prefixIndex = 0;
		public int namespaceNameIndex = 0;
		public int localNameIndex = 0;

		// Optional Attribute Values
		public int attributeId;
		public int attributeHash;

		public QualifiedName(String prefix, String namespaceName, String localName, String qName)
		{
			this.prefix = prefix;
			this.namespaceName = namespaceName;
			this.localName = localName;
			this.qName = qName;
			index = -1;

			prefixIndex = 0;
			namespaceNameIndex = 0;
			// Prefix and namespace indices use 0 for none because the indexed constructors store
			// index + 1, so a real index 0 becomes 1. The local-name index is stored unshifted and
			// so uses -1 for none.
			localNameIndex = -1;
		}

		public QualifiedName(String prefix, String namespaceName, String localName, String qName, int index)
		{
			this.prefix = prefix;
			this.namespaceName = namespaceName;
			this.localName = localName;
			this.qName = qName;
			this.index = index;

			prefixIndex = 0;
			namespaceNameIndex = 0;
			localNameIndex = -1;
		}

		public QualifiedName (String prefix,
                              String namespaceName,
                              String localName,
                              String qName,
                              int index,
                              int prefixIndex,
                              int namespaceNameIndex,
                              int localNameIndex)
		{
			this.prefix = prefix;
			this.namespaceName = namespaceName;
			this.localName = localName;
			this.qName = qName;
			this.index = index;

			// Reason for +1 is that at serialization the index is taken as reference
			this.prefixIndex = prefixIndex + 1;
			this.namespaceNameIndex = namespaceNameIndex + 1;
			this.localNameIndex = localNameIndex;
		}

		public QualifiedName(String prefix, String namespaceName, String localName)
		{
			this.prefix = prefix;
			this.namespaceName = namespaceName;
			this.localName = localName;
			this.qName = null;
			index = -1;

			prefixIndex = 0;
			namespaceNameIndex = 0;
			localNameIndex = -1;
		}

		public QualifiedName (String prefix,
                              String namespaceName,
                              String localName,
                              int prefixIndex,
                              int namespaceNameIndex,
                              int localNameIndex,
							  char[] charBuffer,
							  XmlNameTable nameTable)
		{
			this.prefix = prefix;
			this.namespaceName = namespaceName;
			this.localName = localName;
			// With a scratch buffer, "prefix:local" is assembled in place and interned through
			// nameTable.Add without allocating a new char array; prefix and localName must then be
			// non-null.
			if (charBuffer != null)
			{
				int prefixLength = prefix.Length;
				int localLength = localName.Length;
				int qnameLength = prefixLength + localLength + 1;
				
				// The comparison is strict, so a name exactly as long as the buffer takes the
				// allocating path, for example prefix "a" and local "b" (3 chars) with a 3-char
				// buffer.
				if (qnameLength < charBuffer.Length)
				{
					prefix.CopyTo(0, charBuffer, 0, prefixLength);
					charBuffer[prefixLength] = ':';
					localName.CopyTo(0, charBuffer, prefixLength + 1, localLength);
					qName = nameTable.Add(charBuffer, 0, qnameLength);
				}
				else
				{
					qName = createQNameString(prefix, localName, nameTable);
				}
			}
			else
			{
				// Without a buffer the prefix is ignored and the local name serves as the
				// qualified name.
				qName = this.localName;
			}

			// Reason for +1 is that at serialization the index is taken as reference
			this.prefixIndex = prefixIndex + 1;
			this.namespaceNameIndex = namespaceNameIndex + 1;
			this.localNameIndex = localNameIndex;
			index = -1;
		}

		public QualifiedName(String prefix, String namespaceName, String localName, int index)
		{
			this.prefix = prefix;
			this.namespaceName = namespaceName;
			this.localName = localName;
			this.qName = null;
			this.index = index;

			prefixIndex = 0;
			namespaceNameIndex = 0;
			localNameIndex = -1;
		}

		public QualifiedName (String prefix,
                              String namespaceName,
                              String localName,
                              int index,
                              int prefixIndex,
                              int namespaceNameIndex,
                              int localNameIndex)
		{
			this.prefix = prefix;
			this.namespaceName = namespaceName;
			this.localName = localName;
			this.qName = null;
			this.index = index;

			this.prefixIndex = prefixIndex + 1;
			this.namespaceNameIndex = namespaceNameIndex + 1;
			this.localNameIndex = localNameIndex;
		}

		public QualifiedName(String prefix, String namespaceName)
		{
			this.prefix = prefix;
			this.namespaceName = namespaceName;
			localName = null;
			qName = null;
			index = -1;

			prefixIndex = 0;
			namespaceNameIndex = 0;
			localNameIndex = -1;
		}

		/// <summary>
		/// The nameTable argument matters only on the call that builds the string; once qName is
		/// set, later calls return it unchanged.
		/// </summary>
		public String getQNameString(XmlNameTable nameTable)
		{
			if (qName != null)
				return qName;

			return qName = createQNameString(prefix, localName, nameTable);
		}

		public void createAttributeValues(int size)
		{
			// Packs the local-name index into the low 20 bits and the namespace-name index above
			// them; for example 5 and 2 give 5 | (2 << 20) = 2097157. The prefix index is left
			// out, so names differing only in prefix get the same id.
			attributeId = (localNameIndex) | (namespaceNameIndex << 20);
			// size must be non-zero; 300 % 256 gives bucket 44, while a negative index such as the
			// default -1 gives a negative result because C# % keeps the dividend's sign.
			attributeHash = (localNameIndex % size);
		}

		private String createQNameString(String p, String l, XmlNameTable nameTable)
		{
			// A null or empty prefix returns the local name as is, without interning. Otherwise
			// the joined string comes from nameTable.Add, so equal names from one table are the
			// same instance.
			if (p != null && p != String.Empty)
			{
				char[] charBuffer = new char[p.Length + l.Length + 1];
				int i;
				for (i = 0; i < p.Length; i++)
				{
					charBuffer[i] = p[i];
				}
				charBuffer[i++] = ':';
				for (int j = 0; j < l.Length; j++)
				{
					charBuffer[i++] = l[j];
				}
				return nameTable.Add(charBuffer, 0, charBuffer.Length);
			}

			return l;
		}
	}
	#endregion
}
