/*
 * Hands out base64 readers for the parser's current content, choosing by the encoding algorithm
 * that content carries. When the content is already base64 algorithm data, its bytes are decoded
 * directly. Otherwise, data in any other algorithm is first turned into characters, and the
 * character text is decoded as base64. Both readers are single instances kept by the factory and
 * set up again on each ReadBase64 call, so a reader must be finished before the next call. Each
 * reader keeps a reading offset that the counted ReadArray advances.
 */
using System.Text;
using System.Xml.Schema;
using Sysalin.Xml;

namespace Sysalin.FastInfoset{
	internal class BuiltInAlgorithmReaderFactory
	{
		internal StAXDocumentParser _parser;
		internal BuiltInAlgorithmContentReader<byte> _base64AlgorithmContentReader = new BuiltInAlgorithmContentReader<byte>();
		internal BuiltInAlgorithmTextReader<byte> _base64AlgorithmTextReader = new BuiltInAlgorithmTextReader<byte>();

		public BuiltInAlgorithmReaderFactory(StAXDocumentParser parser)
		{
			_parser = parser;
		}

		public IContentReader<byte> ReadBase64()
		{
			EncodingAlgorithm e = _parser.getEcodingAlgorithm();
			// The test compares references against the built-in base64 instance, and a null
			// algorithm means the content is already plain characters.
			if (e == null || (object)e != (object)BuiltInEncodingAlgorithmFactory.base64EncodingAlgorithm)
			{
				// from character to base64
				if (e != null)
				{
					// from other algorithm to character content, not primitive
					_parser.convertEncodingAlgorithmDataToCharacters();
				}
				// The parser's character buffer fields are read only after the conversion above
				// has filled them.
				_base64AlgorithmTextReader.Init(BuiltInEncodingAlgorithmFactory.base64EncodingAlgorithm, _parser._characters, _parser._charactersOffset, _parser._charactersLength);
				return _base64AlgorithmTextReader;
			}
			_base64AlgorithmContentReader.Init(BuiltInEncodingAlgorithmFactory.base64EncodingAlgorithm, _parser._algorithmData, _parser._algorithmDataOffset, _parser._algorithmDataLength);
			return _base64AlgorithmContentReader;
		}
	}

	internal class BuiltInAlgorithmContentReader<T> : IContentReader<T>
	{
		int _readingOffset;
		BuiltInEncodingAlgorithm _ea;
		byte[] _algorithmData;
		int _algorithmDataLength;
		T[] _singleValueArray = new T[1];

		public BuiltInAlgorithmContentReader()
		{
		}

		public void Init(BuiltInEncodingAlgorithm ea, byte[] algorithmData, int offset, int length)
		{
			_ea = ea;
			_readingOffset = offset;
			_algorithmData = algorithmData;
			_algorithmDataLength = length;
		}

		public T Read()
		{
			// When the data is used up, ReadArray writes nothing, so the element left from an
			// earlier Read, or default(T), is returned.
			ReadArray(_singleValueArray, 0, 1);
			return _singleValueArray[0];
		}

		public int ReadArray(T[] array, int index, int count)
		{
			if (_readingOffset < _algorithmDataLength)
			{
				// _readingOffset is passed by ref so the decoder can carry it forward for the next
				// call.
				return _ea.decodeFromBytes(_algorithmData, ref _readingOffset, _algorithmDataLength, array, index, count);
			}
			return 0;
		}

		public T[] ReadArray()
		{
			if (_readingOffset < _algorithmDataLength)
			{
				// This overload passes the offset by value, leaving _readingOffset where it is.
				return (T[])_ea.decodeFromBytes(_algorithmData, _readingOffset, _algorithmDataLength);
			}
			return null;
		}

		public void Reset()
		{
			_ea = null;
		}

		public string ReadAsString()
		{
			StringBuilder s = new StringBuilder();
			T[] c = ReadArray();
			_ea.convertToCharacters(c, s);

			return s.ToString();
		}

		public EncodingAlgorithm EncodingAlgorithm
		{
			get
			{
				return _ea;
			}
		}
	}

	internal class BuiltInAlgorithmTextReader<T> : IContentReader<T>
	{
		int _readingOffset;
		BuiltInEncodingAlgorithm _ea;
		char[] _text;
		int _textLength;
		T[] _singleValueArray = new T[1];

		public BuiltInAlgorithmTextReader()
		{
		}

		public void Init(BuiltInEncodingAlgorithm ea, char[] text, int offset, int length)
		{
			_ea = ea;
			_readingOffset = offset;
			_text = text;
			_textLength = length;
		}

		public T Read()
		{
			ReadArray(_singleValueArray, 0, 1);
			return _singleValueArray[0];
		}

		public int ReadArray(T[] array, int index, int count)
		{
			if (_readingOffset < _textLength)
			{
				return _ea.convertFromCharacters(_text, ref _readingOffset, _textLength, array, index, count);
			}
			return 0;
		}

		public T[] ReadArray()
		{
			if (_readingOffset < _textLength)
			{
				return (T[])_ea.convertFromCharacters(_text, _readingOffset, _textLength);
			}
			return null;
		}

		public string ReadAsString()
		{
			// Returns the undecoded text from the reading offset and then marks all of it as
			// consumed.
			string s = new string(_text, _readingOffset, _textLength);
			_readingOffset = _textLength;
			
			return s;
		}

		public void Reset()
		{
			_ea = null;
		}

		public EncodingAlgorithm EncodingAlgorithm
		{
			get
			{
				return _ea;
			}
		}
	}

}
