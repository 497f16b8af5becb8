/*
 * Assigns integer indexes to character sequences given as a slice of array, start and length,
 * without first turning them into strings. Keys live in a chained hash table whose bucket comes
 * from indexFor applied to a mixed hash, and the table doubles in size once the count passes the
 * threshold. When a read-only map is set, it is searched first, and that search continues through
 * its own read-only map in turn. New indexes start after the read-only map's size, so the two
 * index ranges do not overlap. obtainIndex is the single public lookup: it returns an existing
 * index, or adds the key and returns -1.
 */
namespace Sysalin.FastInfoset
{
	
	/// <summary>A hash map storing mapping from character arrays to unique 
	/// integers.  
	/// </summary>
	internal sealed class CharArrayIntMap : KeyIntMap
	{
		
		/// <summary>
		/// Searched before this table; its size is captured in _readOnlyMapSize when it is set, and
		/// that size offsets every new index.
		/// </summary>
		private CharArrayIntMap _readOnlyMap;
		
		/// <summary>The hash table data.</summary>
		private Entry[] _table;
		
		/// <summary>Constructs a new, empty hashtable with the specified initial
		/// capacity and the specified load factor.
		/// </summary>
		/// <param name="initialCapacity">The initial capacity of the hashtable.
		/// </param>
		/// <param name="loadFactor">The load factor of the hashtable.
		/// </param>
		public CharArrayIntMap(int initialCapacity, float loadFactor):base(initialCapacity, loadFactor)
		{
			_table = new Entry[_capacity];
		}
		
		/// <summary>Constructs a new, empty hashtable with the specified initial 
		/// capacity and default load factor, which is 
		/// <code>0.75</code>.
		/// </summary>
		/// <param name="initialCapacity">The initial capacity of the
		/// hashtable.
		/// </param>
		public CharArrayIntMap(int initialCapacity):this(initialCapacity, DEFAULT_LOAD_FACTOR)
		{
		}
		
		/// <summary>Constructs a new, empty hashtable with a default capacity and load
		/// factor, which is <code>0.75</code>.
		/// </summary>
		public CharArrayIntMap():this(DEFAULT_INITIAL_CAPACITY, DEFAULT_LOAD_FACTOR)
		{
		}
		
		/// <summary>Clears the map.</summary>
		public override void  Clear()
		{
			// Entries may sit in any bucket, so every slot is cleared, not just the first _size.
			for (int i = 0; i < _table.Length; i++)
			{
				_table[i] = null;
			}
			_size = 0;
		}
		
		/// <summary> Set a read only map.
		/// <p>
		/// If the read-only map is not null then after the invocation of the method 
		/// the map will be cleared regardless of the mode.
		/// 
		/// </summary>
		/// <param name="readOnlyMap">the read only map.
		/// </param>
		/// <param name="clear">true if the read only map should be cleared
		/// </param>		
		public override void  setReadOnlyMap(KeyIntMap readOnlyMap, bool clear)
		{
			// Only another CharArrayIntMap is accepted. Null is rejected as well, because null is
			// not a CharArrayIntMap; to drop the read-only map, call the typed overload with null.
			if (!(readOnlyMap is CharArrayIntMap))
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_illegalClass", new System.Object[]{readOnlyMap}));
			
			setReadOnlyMap((CharArrayIntMap) readOnlyMap, clear);
		}
		
		/// <summary> Set a read only map.
		/// <p>
		/// If the read-only map is not null then after the invocation of the method 
		/// the map will be cleared regardless of the mode.
		/// 
		/// </summary>
		/// <param name="readOnlyMap">the read only map.
		/// </param>
		/// <param name="clear">true if the read only map should be cleared
		/// </param>		
		public void  setReadOnlyMap(CharArrayIntMap readOnlyMap, bool clear)
		{
			_readOnlyMap = readOnlyMap;
			if (_readOnlyMap != null)
			{
				// Recorded once here, and new indexes are numbered from this value; e.g. if the
				// read-only map holds 5 keys, the first key added here gets index 5.
				_readOnlyMapSize = _readOnlyMap.size();
				if (clear)
				{
					Clear();
				}
			}
			else 
			{
				_readOnlyMapSize = 0;
			}
		}
		
		/// <summary> Obtain an index for a given key in the map, if the key does not exist in
		/// the map then a new index is assigned.
		/// 
		/// </summary>
		/// <param name="ch">The character array.
		/// </param>
		/// <param name="start">The index of the character array at which the key
		/// begins
		/// </param>
		/// <param name="length">The length of the character array.
		/// </param>
		/// <param name="clone">If clone is <code>true</code> then a new character array 
		/// will be created if the key is added to the map.
		/// </param>
		/// <returns> the index of the key, if the key does not exist then -1.
		/// </returns>
		public int obtainIndex(char[] ch, int start, int length, bool clone)
		{
			// The hash is computed once and reused for the read-only probe, the bucket choice and
			// the stored entry.
			int hash = hashHash(CharArray.hashCode(ch, start, length));

			if (_readOnlyMap != null)
			{
				int index = _readOnlyMap.Get(ch, start, length, hash);
				if (index != -1)
				{
					return index;
				}
			}

			int i = indexFor(hash, _table.Length);
			for (Entry e = _table[i]; e != null; e = e._next)
			{
				if (e._hash == hash && e.equalsCharArray(ch, start, length))
				{
					return e._value;
				}
			}
			
			// Without a clone, the entry keeps a reference to the caller's array, so the key would
			// change if the caller later reused that buffer. The clone holds exactly length
			// characters, and start becomes 0.
			if (clone)
			{
				char[] chclone = new char[length];
				// Buffer.BlockCopy counts bytes, and a char is two bytes, hence start * 2 and
				// length * 2.
				System.Buffer.BlockCopy(ch, start * 2, chclone, 0, length * 2);
				ch = chclone;
				start = 0;
			}
			
			// The new index is _size + _readOnlyMapSize; e.g. with 5 read-only keys and 3 local
			// ones, the next key gets 8.
			addEntry(ch, start, length, hash, _size + _readOnlyMapSize, i);
			return -1;
		}
		
		/// <summary> Get the index of a character array in the map, if no mapping can be found
		/// then return -1.
		/// </summary>
		/// <param name="ch">The character array.
		/// </param>
		/// <param name="start">The index of the character array at which the key
		/// begins
		/// </param>
		/// <param name="length">The length of the character array.
		/// </param>
		/// <returns> the index mapping of the key, if the key does not exist then
		/// -1.
		/// </returns>
		private int Get(char[] ch, int start, int length, int hash)
		{
			// obtainIndex calls this on the read-only map. Because it checks its own read-only map
			// first, the lookup walks the whole chain of read-only maps.
			if (_readOnlyMap != null)
			{
				int index = _readOnlyMap.Get(ch, start, length, hash);
				if (index != -1)
				{
					return index;
				}
			}

			int i = indexFor(hash, _table.Length);
			for (Entry e = _table[i]; e != null; e = e._next)
			{
				if (e._hash == hash && e.equalsCharArray(ch, start, length))
				{
					return e._value;
				}
			}
			
			return -1;
		}
		
		/// <summary>Adds a new entry with the specified key, value and hash code to
		/// the specified bucket.  It is the responsibility of this 
		/// method to resize the table if appropriate.
		/// </summary>
		private void  addEntry(char[] ch, int start, int length, int hash, int value, int bucketIndex)
		{
			Entry e = _table[bucketIndex];
			// The new entry becomes the head of the bucket chain.
			_table[bucketIndex] = new Entry(ch, start, length, hash, value, e);
			// The comparison uses the count from before the increment; e.g. with a threshold of
			// 24, adding the entry that makes the count 25 doubles the table.
			if (_size++ >= _threshold)
				resize(2 * _table.Length);
		}
		
		/// <summary>Rehashes the contents of this map into a new array with a
		/// larger capacity.  This method is called automatically when the
		/// number of keys in this map reaches its threshold.
		/// 
		/// If current capacity is MAXIMUM_CAPACITY, this method does not
		/// resize the map, but sets threshold to Int32.MaxValue.
		/// This has the effect of preventing future calls.
		/// 
		/// </summary>
		/// <param name="newCapacity">the new capacity, MUST be a power of two;
		/// must be greater than current capacity unless current
		/// capacity is MAXIMUM_CAPACITY (in which case value
		/// is irrelevant).
		/// </param>
		private void  resize(int newCapacity)
		{
			_capacity = newCapacity;
			
			Entry[] oldTable = _table;
			int oldCapacity = oldTable.Length;
			// At the maximum size the table is kept as it is and the threshold is raised to
			// Int32.MaxValue, so the size check in addEntry never fires again.
			if (oldCapacity == MAXIMUM_CAPACITY)
			{
				_threshold = System.Int32.MaxValue;
				return ;
			}
			
			Entry[] newTable = new Entry[_capacity];
			transfer(newTable);
			_table = newTable;
			// E.g. a capacity of 32 with a load factor of 0.75 gives a threshold of 24.
			_threshold = (int) (_capacity * _loadFactor);
		}
		
		/// <summary>Transfers all entries from current table to newTable.</summary>
		private void  transfer(Entry[] newTable)
		{
			Entry[] src = _table;
			int newCapacity = newTable.Length;
			// Each entry's bucket depends on the table length, so it is recomputed from the stored
			// hash. Entries are pushed onto the front of their new chains, so their order within a
			// bucket can reverse.
			for (int j = 0; j < src.Length; j++)
			{
				Entry e = src[j];
				if (e != null)
				{
					src[j] = null;
					do 
					{
						Entry next = e._next;
						int i = indexFor(e._hash, newCapacity);
						e._next = newTable[i];
						newTable[i] = e;
						e = next;
					}
					while (e != null);
				}
			}
		}
		
		/// <summary>A table entry</summary>
		internal class Entry:BaseEntry
		{
			/// <summary>The character array</summary>
			internal char[] _ch;
			
			/// <summary>The starting index into the character array.
			/// </summary>
			internal int _start;
			
			/// <summary>The length of the key.</summary>
			internal int _length;
			
			/// <summary>Pointer to next entry in the same hash bucket.
			/// </summary>
			internal Entry _next;
			
			/// <summary>Constructs new entry.
			/// </summary>
			/// <param name="ch">The character data.
			/// </param>
			/// <param name="start">The start index into the character data of the key.
			/// </param>
			/// <param name="length">The length of the key
			/// </param>
			/// <param name="value">The value to which the key is mapped
			/// </param>
			/// <param name="next">The entry in the hash bucket chain.
			/// </param>
			/// <param name="hash">The hash value of the key
			/// </param>
			public Entry(char[] ch, int start, int length, int hash, int value, Entry next):base(hash, value)
			{
				_ch = ch;
				_start = start;
				_length = length;
				_next = next;
			}
			
			/// <summary> Compare a character array with this entries key.</summary>
			public bool equalsCharArray(char[] ch, int start, int length)
			{
				// Lengths are compared first so the loop can index both arrays for the same count;
				// e.g. a stored key "ab" at _start 4 matches ch "xab" with start 1 and length 2.
				if (_length == length)
				{
					int n = _length;
					
					int i = _start;
					int j = start;
					
					while ((n--) != 0)
					{
						if (_ch[i++] != ch[j++])
						{
							return false;
						}
					}
					return true;
				}
				return false;
			}
		}
	}
}
