/*
 * Keeps a growable list of strings addressed by index, optionally behind a read-only base array
 * whose entries occupy the front indexes. setReadOnlyArray builds a combined array that starts
 * with the base's strings, so base indexes stay valid, and Clear then drops only the entries after
 * the base. Add appends and grows the capacity by about half when full.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal sealed class StringArray:ValueArray
	{
		public string[] _array;
		
		private StringArray _readOnlyArray;
		
		public StringArray(int initialCapacity, int maximumCapacity)
		{
			_array = new string[initialCapacity];
			_maximumCapacity = maximumCapacity;
		}

		public StringArray():this(ValueArray.DEFAULT_CAPACITY, ValueArray.MAXIMUM_CAPACITY)
		{
		}

        /// <summary>
        /// Nulls the local entries so they can be collected, then resets the count to the base
        /// size.
        /// </summary>
        public override void Clear()
		{
			for (int i = _readOnlyArraySize; i < _size; i++)
			{
				_array[i] = null;
			}
			_size = _readOnlyArraySize;
		}
		
		public string[] getArray()
		{
			return _array;
		}

        public override void setReadOnlyArray(ValueArray readOnlyArray, bool clear)
        {
            if (!(readOnlyArray is StringArray))
            {
                throw new System.ArgumentException(CommonResourceBundle.GetString("message_illegalClass", new Object[] { readOnlyArray }));
            }
            setReadOnlyArray((StringArray)readOnlyArray, clear);
        }

        public void setReadOnlyArray(StringArray readOnlyArray, bool clear)
		{
			if (readOnlyArray != null)
			{
				_readOnlyArray = readOnlyArray;
				_readOnlyArraySize = readOnlyArray.getSize();
				if (clear)
				{
					Clear();
				}
				_array = getCompleteArray();
				_size = _readOnlyArraySize;
			}
		}
		
		public string[] getCompleteArray()
		{
			if (_readOnlyArray == null)
			{
				return _array;
			}
			string[] array = _readOnlyArray.getCompleteArray();
			
			// The base strings are copied in front; the rest of the new array matches this array's
			// current capacity and starts empty.
			string[] arrayNew = new string[_readOnlyArraySize + _array.Length];
			
			System.Array.Copy(array, 0, arrayNew, 0, _readOnlyArraySize);

			return arrayNew;
		}
		
		public string Get(int i)
		{
			return _array[i];
		}
		
		/// <summary>
		/// Returns the new count, one more than the index just used: the first add to an empty
		/// array returns 1.
		/// </summary>
		public int Add(string s)
		{
			if (_size == _array.Length)
			{
				resize();
			}
			_array[_size++] = s;
			
			return _size;
		}
		
		internal void  resize()
		{
			if (_size == _maximumCapacity)
			{
				throw new ValueArrayResourceException(CommonResourceBundle.GetString("message_arrayMaxCapacity"));
			}
			
			// Example: 10 slots grow to 16. The length is capped at _maximumCapacity, and the call
			// throws once that cap has already been reached.
			int newLength = (_size * 3) / 2 + 1;
			if (newLength > _maximumCapacity)
			{
				newLength = _maximumCapacity;
			}
			
			string[] array = new string[newLength];
			System.Array.Copy(_array, 0, array, 0, _size);
			_array = array;
		}
	}
}
