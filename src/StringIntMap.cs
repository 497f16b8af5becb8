/*
 * Assigns each distinct string a sequential integer index and looks indexes up by string, using a
 * chained hash table. obtainIndex asks an optional read-only base map first and then the local
 * buckets; on a miss it inserts the key and returns -1. The new index is _size plus the base map's
 * size, so local indexes continue after the base ones. Add inserts without looking, Get only
 * looks, and lastAssignedIndex holds the index given by the most recent insert.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal class StringIntMap : KeyIntMap
	{
		/// <summary>
		/// Bucket node that holds the key and links to the next entry in the same bucket; the hash
		/// and the assigned index are kept by the base entry.
		/// </summary>
		internal class Entry:KeyIntMap.BaseEntry
		{
			internal string _key;
			internal Entry _next;
			
			public Entry(string key, int hash, int value, Entry next):base(hash, value)
			{
				_key = key;
				_next = next;
			}
		}
		
		internal StringIntMap _readOnlyMap;
		
		internal Entry[] _table;
		
		/// <summary>
		/// Stays -1 until the first insert; addEntry then sets it to the index just given.
		/// </summary>
		public int lastAssignedIndex = - 1;
		
		public StringIntMap(int initialCapacity, float loadFactor):base(initialCapacity, loadFactor)
		{
			_table = new Entry[_capacity];
		}
		
		public StringIntMap(int initialCapacity):this(initialCapacity, DEFAULT_LOAD_FACTOR)
		{
		}
		
		public StringIntMap():this(DEFAULT_INITIAL_CAPACITY, DEFAULT_LOAD_FACTOR)
		{
		}
		
		/// <summary>
		/// Empties only the local buckets; the read-only base map and _readOnlyMapSize are kept, so
		/// new indexes still start after the base entries.
		/// </summary>
		public override void Clear()
		{
			for (int i = 0; i < _table.Length; i++)
			{
				_table[i] = null;
			}
			_size = 0;
		}
		
		public override void  setReadOnlyMap(KeyIntMap readOnlyMap, bool clear)
		{
			if (!(readOnlyMap is StringIntMap))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_illegalClass", new Object[] { readOnlyMap }));
			}
			setReadOnlyMap((StringIntMap) readOnlyMap, clear);
		}
		
		/// <summary>
		/// Stores the base map and caches its size as the offset for new indexes; clear wipes local
		/// entries so the next key gets the base size as its index. A null map resets the offset to
		/// zero.
		/// </summary>
		public void  setReadOnlyMap(StringIntMap readOnlyMap, bool clear)
		{
			_readOnlyMap = readOnlyMap;
			if (_readOnlyMap != null)
			{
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
		
		public int obtainIndex(string key)
		{
			int hash = hashHash(key.GetHashCode());
			if (_readOnlyMap != null)
			{
				int value = _readOnlyMap.Get(key, hash);
				if (value != - 1)
				{
					return value;
				}
			}
			
			int index = indexFor(hash, _table.Length);
			for (Entry e = _table[index]; e != null; e = e._next)
			{
				// The stored hash is compared first so most non-matching chain entries are skipped
				// without a string comparison; == on strings compares contents.
				if (e._hash == hash && key == e._key)
				{
					return e._value;
				}
			}
			
			// Example: with 5 base entries and 3 local ones, the new key gets index 8. The -1
			// result tells the caller the key was new.
			addEntry(key, hash, _size + _readOnlyMapSize, index);
			return - 1;
		}

        /// <summary>
        /// Inserts without checking for an existing entry, so a key added twice gets two entries
        /// with different indexes.
        /// </summary>
        public void Add(string key)
        {
            int hash = hashHash(key.GetHashCode());
            int index = indexFor(hash, _table.Length);

            addEntry(key, hash, _size + _readOnlyMapSize, index);
        }
	    
		private void  addEntry(string key, int hash, int value, int bucketIndex)
		{
			// The new entry becomes the head of the bucket's chain.
			Entry e = _table[bucketIndex];
			_table[bucketIndex] = new Entry(key, hash, value, e);
			
			// Compares the count from before this insert, so the table doubles on the insert made
			// once the count already equals the threshold.
			if (_size++ >= _threshold)
			{
				resize(2 * _table.Length);
			}
			lastAssignedIndex = value;
		}
		
		public int Get(string key)
		{
			return Get(key, hashHash(key.GetHashCode()));
		}

        /// <summary>
        /// Returns -1 when the key is in neither the base map nor the local table; a hit in the
        /// base map wins over local entries.
        /// </summary>
        private int Get(string key, int hash)
        {
            if (_readOnlyMap != null)
            {
                int value = _readOnlyMap.Get(key, hash);
                if (value != - 1)
                {
                    return value;
                }
            }

            int index = indexFor(hash, _table.Length);
            for (Entry e = _table[index]; e != null; e = e._next)
            {
                if (e._hash == hash && (eq(key, e._key)))
                {
                    return e._value;
                }
            }
            return - 1;
        }
		
		/// <summary>
		/// At MAXIMUM_CAPACITY the table keeps its size and the threshold is raised to
		/// int.MaxValue, so no further growth is tried.
		/// </summary>
		internal void  resize(int newCapacity)
		{
			_capacity = newCapacity;
			Entry[] oldTable = _table;
			int oldCapacity = oldTable.Length;
			if (oldCapacity == MAXIMUM_CAPACITY)
			{
				_threshold = System.Int32.MaxValue;
				return ;
			}
			
			Entry[] newTable = new Entry[_capacity];
			transfer(newTable);
			_table = newTable;
			_threshold = (int) (_capacity * _loadFactor);
		}
		
		/// <summary>
		/// Relinks each existing entry into the new bucket for its stored hash; entries are moved,
		/// not copied, and chain order within a bucket may reverse.
		/// </summary>
		private void  transfer(Entry[] newTable)
		{
			Entry[] src = _table;
			int newCapacity = newTable.Length;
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
		
		private bool eq(string x, string y)
		{
			return x == y;
		}
	}
}
