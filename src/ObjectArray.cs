/*
 * Keeps a growable list of values addressed by index, as StringArray does for strings, optionally
 * behind a read-only base array whose entries occupy the front indexes; Clear drops only the
 * entries after the base. Add appends and grows the capacity by about half when full, up to the
 * maximum capacity.
 * PrefixArray, QualifiedNameArray and CharArrayArray hold its three value types.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal abstract class ObjectArray<T>:ValueArray where T:class
	{
		public T[] _array;
		
		private ObjectArray<T> _readOnlyArray;
		
		protected ObjectArray(int initialCapacity, int maximumCapacity)
		{
			_array = new T[initialCapacity];
			_maximumCapacity = maximumCapacity;
		}
		
		public override void  Clear()
		{
			for (int i = _readOnlyArraySize; i < _size; i++)
			{
				_array[i] = null;
			}
			_size = _readOnlyArraySize;
		}
		
		public override void  setReadOnlyArray(ValueArray readOnlyArray, bool clear)
		{
			if (!(readOnlyArray is ObjectArray<T>))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_illegalClass", new Object[] { readOnlyArray }));
			}
			setReadOnlyArray((ObjectArray<T>) readOnlyArray, clear);
		}
		
		public void  setReadOnlyArray(ObjectArray<T> readOnlyArray, bool clear)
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
		
		/// <summary>
		/// The base's entries copied in front of room as large as this array's current capacity.
		/// </summary>
		public T[] getCompleteArray()
		{
			if (_readOnlyArray == null)
			{
				return _array;
			}
			T[] array = _readOnlyArray.getCompleteArray();
			T[] arrayNew = new T[_readOnlyArraySize + _array.Length];
			System.Array.Copy(array, 0, arrayNew, 0, _readOnlyArraySize);
			return arrayNew;
		}
		
		public T Get(int i)
		{
			return _array[i];
		}
		
		/// <summary> Returns the new count, one more than the index just used.</summary>
		public int Add(T o)
		{
			if (_size == _array.Length)
			{
				resize();
			}
			_array[_size++] = o;
			return _size;
		}
		
		internal void  resize()
		{
			if (_size == _maximumCapacity)
			{
				throw new ValueArrayResourceException(CommonResourceBundle.GetString("message_arrayMaxCapacity"));
			}
			
			int newLength = (_size * 3) / 2 + 1;
			if (newLength > _maximumCapacity)
			{
				newLength = _maximumCapacity;
			}
			
			T[] array = new T[newLength];
			System.Array.Copy(_array, 0, array, 0, _size);
			_array = array;
		}
	}
}
