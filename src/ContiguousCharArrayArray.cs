/*
 * Stores many character strings back to back in one char buffer, recording each one's start offset
 * and length in parallel int arrays indexed by entry number. Add either copies characters to the
 * end of the buffer or just records an offset and length for characters already there, growing the
 * arrays by about half when needed. Get returns one shared CharArray view repositioned over an
 * entry, so each call overwrites the view from the previous one. A read-only base array can be
 * attached; its entries stay at the front and Clear rolls back to them.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal sealed class ContiguousCharArrayArray:ValueArray
	{
		public const int INITIAL_CHARACTER_SIZE = 512;
		public static readonly int MAXIMUM_CHARACTER_SIZE = System.Int32.MaxValue;
		
		/// <summary>The maximum array size. </summary>
		internal int _maximumCharacterSize;
		
		/// <summary>The array index offsets. </summary>
		public int[] _offset;
		
		/// <summary>The array index lengths. </summary>
		public int[] _length;
		
		/// <summary>The char data. </summary>
		public char[] _array;
		
		/// <summary>The next available char in the array.</summary>
		public int _arrayIndex;
		
		/// <summary>
		/// Buffer position where the read-only base content ends; Clear rewinds _arrayIndex to it.
		/// </summary>
		public int _readOnlyArrayIndex;
		
		/// <summary>
		/// Single reusable view returned by Get; its ch must follow _array whenever the buffer is
		/// replaced.
		/// </summary>
		private CharArray _charArray;
		
		private ContiguousCharArrayArray _readOnlyArray;
		
		public ContiguousCharArrayArray(int initialCapacity, int maximumCapacity, int initialCharacterSize, int maximumCharacterSize)
		{
			InitBlock();
			_offset = new int[initialCapacity];
			_length = new int[initialCapacity];
			_array = new char[initialCharacterSize];
			// Points the shared view at the buffer so Get only has to set start and length.
			_charArray.ch = _array;
			_maximumCapacity = maximumCapacity;
			_maximumCharacterSize = maximumCharacterSize;
		}
		
		private void  InitBlock()
		{
			_charArray = new CharArray();
		}
		
		public ContiguousCharArrayArray():this(ValueArray.DEFAULT_CAPACITY, ValueArray.MAXIMUM_CAPACITY, INITIAL_CHARACTER_SIZE, MAXIMUM_CHARACTER_SIZE)
		{
		}
		
		/// <summary>
		/// Discards local entries without erasing data: both positions move back to the end of the
		/// base content, and later adds overwrite the old chars and slots.
		/// </summary>
		public override void  Clear()
		{
            _arrayIndex = _readOnlyArrayIndex;
            _size = _readOnlyArraySize;
		}
		
		public int getArrayIndex()
		{
			return _arrayIndex;
		}

        public override void setReadOnlyArray(ValueArray readOnlyArray, bool clear)
        {
            if (!(readOnlyArray is ContiguousCharArrayArray))
            {
                throw new System.ArgumentException(CommonResourceBundle.GetString("message_illegalClass", new Object[] { readOnlyArray }));
            }
            setReadOnlyArray((ContiguousCharArrayArray)readOnlyArray, clear);
        }
		
		/// <summary>
		/// A null argument leaves state unchanged. Otherwise the base's chars, offsets and lengths
		/// are placed at the front of newly built arrays, so base entry numbers stay valid here,
		/// and the entry count and the fill position restart at the end of the base.
		/// </summary>
		public void  setReadOnlyArray(ContiguousCharArrayArray readOnlyArray, bool clear)
		{
			if (readOnlyArray != null)
			{
				_readOnlyArray = readOnlyArray;
				_readOnlyArraySize = readOnlyArray.getSize();
				_readOnlyArrayIndex = readOnlyArray.getArrayIndex();
				if (clear)
				{
					Clear();
                }
                // The buffer and the shared view both switch to the combined array.
                _charArray.ch = _array = getCompleteCharArray();
                _offset = getCompleteOffsetArray();
                _length = getCompleteLengthArray();
                _size = _readOnlyArraySize;
                _arrayIndex = _readOnlyArrayIndex;
			}
		}

        public char[] getCompleteCharArray()
        {
            if (_readOnlyArray == null)
            {
                return _array;
            }

            char[] chars = _readOnlyArray.getCompleteCharArray();

            // The base's first _readOnlyArrayIndex chars are copied in front; the remaining space,
            // sized like this array's own buffer, is left for new content.
            char[] array = new char[_readOnlyArrayIndex + _array.Length];

            // BlockCopy counts bytes, so the char count is doubled.
            System.Buffer.BlockCopy(chars, 0, array, 0, _readOnlyArrayIndex * 2);

            return array;
        }
		
		public int[] getCompleteOffsetArray()
		{
			if (_readOnlyArray == null)
			{
				return _offset;
			}
			
			int[] offset = _readOnlyArray.getCompleteOffsetArray();
			
			int[] array = new int[_readOnlyArraySize + _offset.Length];
			
			// BlockCopy counts bytes, four per int.
			System.Buffer.BlockCopy(offset, 0, array, 0, _readOnlyArraySize * 4);

			return array;
		}
		
		public int[] getCompleteLengthArray()
		{
			if (_readOnlyArray == null)
			{
				return _length;
			}
			
			int[] length = _readOnlyArray.getCompleteLengthArray();
			
			int[] array = new int[_readOnlyArraySize + _length.Length];
			
			System.Buffer.BlockCopy(length, 0, array, 0, _readOnlyArraySize * 4);

			return array;
		}
		
		/// <summary>
		/// Example: an entry stored at offset 10 with length 4 yields the view over ch[10..13].
		/// Because the returned object is shared, callers copy it, for instance with ToString,
		/// before the next Get.
		/// </summary>
		public CharArray Get(int i)
		{
			_charArray.start = _offset[i];
			_charArray.length = _length[i];
			return _charArray;
		}
		
		/// <summary>
		/// Records an entry for characters already placed in the buffer; nothing is copied and
		/// _arrayIndex does not move.
		/// </summary>
		public void  Add(int o, int l)
		{
			if (_size == _offset.Length)
			{
				resize();
			}
			_offset[_size] = o;
			_length[_size++] = l;
		}
		
		public void  Add(char[] c, int l)
		{
			if (_size == _offset.Length)
			{
				resize();
			}
			_offset[_size] = _arrayIndex;
			_length[_size++] = l;
			
			int i = _arrayIndex + l;
			// Example: _arrayIndex 500 and l 20 in a 512-char buffer give i 520, so the buffer
			// grows to 520*3/2+1 = 781 before the copy.
			if (i >= _array.Length)
			{
				resizeArray(i);
			}
			System.Buffer.BlockCopy(c, 0, _array, _arrayIndex * 2, l * 2);
			_arrayIndex = i;
		}
		
		internal void  resize()
		{
			if (_size == _maximumCapacity)
			{
				throw new ValueArrayResourceException(CommonResourceBundle.GetString("message_arrayMaxCapacity"));
			}
			
			// Grows by half plus one: 10 slots become 16, and an empty array grows to 1. The new
			// length is capped at _maximumCapacity, and the call throws once that cap has already
			// been reached.
			int newLength = (_size * 3) / 2 + 1;
			if (newLength > _maximumCapacity)
			{
				newLength = _maximumCapacity;
			}
			
			int[] offset = new int[newLength];
			System.Buffer.BlockCopy(_offset, 0, offset, 0, _size * 4);
			_offset = offset;
			
			int[] length = new int[newLength];
			System.Buffer.BlockCopy(_length, 0, length, 0, _size * 4);
			_length = length;
		}
		
		internal void  resizeArray(int requestedSize)
		{
			// Throws when the fill position already equals the maximum; otherwise the new length
			// is capped at _maximumCharacterSize.
			if (_arrayIndex == _maximumCharacterSize)
			{
				throw new ValueArrayResourceException(CommonResourceBundle.GetString("message_maxNumberOfCharacters"));
			}
			
			int newLength = (requestedSize * 3) / 2 + 1;
			if (newLength > _maximumCharacterSize)
			{
				newLength = _maximumCharacterSize;
			}
			
			char[] array = new char[newLength];
			System.Buffer.BlockCopy(_array, 0, array, 0, _arrayIndex * 2);
			_array = array;
            // The shared view must follow the new buffer, or Get would keep reading from the old
            // one.
            _charArray.ch = array;
		}
	}
}
