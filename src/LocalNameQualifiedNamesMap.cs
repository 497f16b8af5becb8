/*
 * Holds, for each local name index, the list of qualified names that share that local name, and
 * hands out sequential indexes. The table is indexed directly by the integer key rather than by a
 * hash, and it grows to twice the key when a key falls beyond its end. The counter _index starts
 * from the read-only map's counter, so indexes from getNextIndex continue after those already used
 * there; Clear resets it the same way. An entry made here for a local name that the read-only map
 * holds starts with a copy of that map's names, so they are found with their indexes, while names
 * added here stay out of the read-only map.
 */
namespace Sysalin.FastInfoset
{
	
	/// <summary>A map storing mapping from local name integer mappings to
	/// arrays of qualified name character content chunks.        
	/// </summary>
	internal sealed class LocalNameQualifiedNamesMap : KeyIntMap
	{
		
		private LocalNameQualifiedNamesMap _readOnlyMap;
		
		/// <summary>
		/// Next index to hand out from getNextIndex.
		/// </summary>
		private int _index;

		/// <summary>
		/// Slot n holds the entry for local name n, or null.
		/// </summary>
		private Entry[] _table;
		
		/// <summary>Constructs a new, empty hashtable with the specified initial
		/// capacity and the specified load factor.
		/// </summary>
		/// <param name="initialCapacity">The initial capacity of the hashtable.
		/// </param>
		/// <param name="loadFactor">The load factor of the hashtable.
		/// </param>
		public LocalNameQualifiedNamesMap(int initialCapacity, float loadFactor):base(initialCapacity, loadFactor)
		{
			_table = new Entry[_capacity];
		}
		
		/// <summary>Constructs a new, empty hashtable with the specified initial 
		/// capacity and default load factor, which is 
		/// <code>0.75</code>.
		/// 
		/// </summary>
		/// <param name="initialCapacity">The initial capacity of the
		/// hashtable.
		/// </param>
		public LocalNameQualifiedNamesMap(int initialCapacity):this(initialCapacity, DEFAULT_LOAD_FACTOR)
		{
		}
		
		/// <summary>Constructs a new, empty hashtable with a default capacity and load
		/// factor, which is <code>0.75</code>.
		/// 
		/// </summary>
		public LocalNameQualifiedNamesMap():this(DEFAULT_INITIAL_CAPACITY, DEFAULT_LOAD_FACTOR)
		{
		}
		
		/// <summary>Clears the map.</summary>
		public override void  Clear()
		{
			for (int i = 0; i < _table.Length; i++)
			{
				_table[i] = null;
			}
			_size = 0;
			// After clearing, numbering restarts at the read-only map's counter rather than at
			// zero, so indexes from the two maps stay distinct.
			if (_readOnlyMap != null)
			{
				_index = _readOnlyMap.getIndex();
			}
			else 
			{
				_index = 0;
			}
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
			// Null is rejected here too, because null is not a LocalNameQualifiedNamesMap; pass
			// null to the typed overload to drop the read-only map.
			if (!(readOnlyMap is LocalNameQualifiedNamesMap))
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_illegalClass", new System.Object[]{readOnlyMap}));
			
			setReadOnlyMap((LocalNameQualifiedNamesMap) readOnlyMap, clear);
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
		public void  setReadOnlyMap(LocalNameQualifiedNamesMap readOnlyMap, bool clear)
		{
			_readOnlyMap = readOnlyMap;
			if (_readOnlyMap != null)
			{
				_readOnlyMapSize = _readOnlyMap.size();
				// Takes over the read-only map's counter; e.g. if it has handed out indexes 0 to
				// 6, the next getNextIndex here returns 7.
				_index = _readOnlyMap.getIndex();
				
				if (clear)
				{
					Clear();
				}
			}
			else 
			{
				_readOnlyMapSize = 0;
				_index = 0;
			}
		}
		
		/// <summary> Return the next available index.</summary>
		public int getNextIndex()
		{
			// Post-increment returns the current value and then advances it, so successive calls
			// give 7, 8, 9.
			return _index++;
		}
		
		/// <summary> Return the current index.</summary>
		public int getIndex()
		{
			return _index;
		}

		/// <summary> Obtain an entry for a given key in the map, if the key does not exist in
		/// the map then a new entry is created.
		/// 
		/// </summary>
		/// <param name="key">The local name.
		/// </param>
		/// <returns> the entry of the of the given key, if the entry does not exist,
		/// create one.
		/// </returns>
		public Entry obtainEntry(int key)
		{
			// A key beyond the end of the table cannot have an entry yet, so a new one is made,
			// which also grows the table.
			if (key >= _table.Length)
			{
				return addEntry(key);
			}
			
			Entry e = _table[key];
			if (e == null)
			{
				return addEntry(key);
			}
			else 
			{
				return e;
			}
		}
		
		/// <summary> Get the entry for a local name in the map, looking in the
		/// read-only map first.
		/// </summary>
		/// <param name="key">The local name.
		/// </param>
		/// <returns> the entry of the of the given key, if the entry does not exist then
		/// <code>null</code> is returned.
		/// </returns>
		private Entry getEntry(int key)
		{
			if (_readOnlyMap != null)
			{
				// For the same key, a read-only entry wins over a local one.
				Entry e = _readOnlyMap.getEntry(key);
				if (e != null)
					return e;
			}
			
			if (key >= _table.Length)
			{
				return null;
			}
			return _table[key];
		}
		
		/// <summary>Adds a new entry.  It is the responsibility of this 
		/// method to resize the table if appropriate.
		/// </summary>
		public Entry addEntry(int key)
		{
			// Grows to twice the key; e.g. key 20 on a 16-slot table gives 40 slots, so keys up to
			// 39 fit without another resize.
			if (key >= _table.Length)
			{
				resize(key * 2);
			}

			// The key doubles as the hash, and any entry already in this slot is replaced.
			Entry e = new Entry(key, key, null);
			Entry r = (_readOnlyMap == null) ? null : _readOnlyMap.getEntry(key);
			if (r != null)
			{
				e._value = (QualifiedName[]) r._value.Clone();
				e._valueIndex = r._valueIndex;
			}
			_table[key] = e;
			return e;
		}
				
		private void  resize(int newCapacity)
		{
			int oldCapacity = _table.Length;
			// Never shrinks; existing slots are copied to the same positions.
			if (newCapacity > oldCapacity)
			{
				Entry[] newTable = new Entry[newCapacity];
				System.Array.Copy(_table, newTable, oldCapacity);
				_table = newTable;
			}
		}
		
		/// <summary>A table entry</summary>
		internal class Entry
		{
			
			/// <summary>The local name. 
			/// </summary>
			internal int _key;
			
			/// <summary>The hash value of the key
			/// </summary>
			internal int _hash;
			
			/// <summary>The value of this entry.  An array of 
			/// QualifiedName objects that for elements sharing the same 
			/// local name.
			/// </summary>
			public QualifiedName[] _value;
			
			/// <summary>The start index, within the value array, at which
			/// data resides.
			/// </summary>
			public int _valueIndex;
			
			/// <summary>Pointer to next entry in the same hash bucket.
			/// </summary>
			internal Entry _next;
			
			/// <summary>Constructs new entry.
			/// </summary>
			/// <param name="key">Key for this entry.
			/// </param>
			/// <param name="next">The next entry chained to this entry.
			/// </param>
			/// <param name="hash">The hash value of the key
			/// </param>
			public Entry(int key, int hash, Entry next)
			{
				_key = key;
				_next = next;
				_hash = hash;
				
				// Starts with room for one name; addQualifiedName grows the array as needed.
				_value = new QualifiedName[1];
			}
			
			/// <summary>Add a new qualified name to the entry, resizing the
			/// array if it is not large enough.
			/// </summary>
			public virtual void  addQualifiedName(QualifiedName name)
			{
				// _valueIndex counts the names stored, which occupy positions 0 to _valueIndex -
				// 1.
				if (_valueIndex < _value.Length)
				{
					_value[_valueIndex++] = name;
				}
				else if (_valueIndex == _value.Length)
				{
					QualifiedName[] temp;
					// Grows by about half plus one, so the lengths run 1, 2, 4, 7, 11.
					temp = new QualifiedName[_valueIndex * 3 / 2 + 1];
					System.Array.Copy(_value, 0, temp, 0, _valueIndex);
					_value = temp;
					_value[_valueIndex++] = name;
				}
			}
		}
	}
}
