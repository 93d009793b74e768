/*
 * Wraps a BinaryReader over the byte array, so fixed-size values use BinaryReader's little-endian
 * layout. On top of that it reads length-prefixed UTF-8 strings and a tagged format for values
 * whose type is known only at run time. ReadDynamicObject recurses into arrays, maps and
 * collections, and ReadType rebuilds their exact runtime types.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace ElriVex.Serializer
{
	/// <summary>
	/// Reads what FOutputStream wrote, in the same order.
	/// </summary>
	public class FInputStream
	{
		private readonly BinaryReader _reader;

		public FInputStream(byte[] data)
		{
			_reader = new BinaryReader(new MemoryStream(data));
		}

		public int ReadInt32()
		{
			return _reader.ReadInt32();
		}

		public long ReadInt64()
		{
			return _reader.ReadInt64();
		}

		public float ReadFloat()
		{
			return _reader.ReadSingle();
		}

		public double ReadDouble()
		{
			return _reader.ReadDouble();
		}

		public bool ReadBoolean()
		{
			return _reader.ReadBoolean();
		}

		public string ReadUtfString()
		{
			int length = _reader.ReadInt32();
			// A negative length means null and 0 gives an empty string. A length of 3 followed by
			// three bytes gives a three-byte UTF-8 string.
			return length < 0 ? null : Encoding.UTF8.GetString(_reader.ReadBytes(length));
		}

		/// <summary>
		/// Returns the boxed value, for the caller to cast to the enum type.
		/// </summary>
		public object ReadEnum(Type type)
		{
			// Enums are sent by member name, so an unknown name makes Enum.Parse throw.
			return Enum.Parse(type, ReadUtfString());
		}

		public object ReadDynamicObject()
		{
			byte tag = _reader.ReadByte();
			switch (tag)
			{
				case DynamicTag.NULL: return null;
				case DynamicTag.BOOL: return ReadBoolean();
				case DynamicTag.BYTE: return _reader.ReadSByte();
				case DynamicTag.INT: return ReadInt32();
				case DynamicTag.LONG: return ReadInt64();
				case DynamicTag.FLOAT: return ReadFloat();
				case DynamicTag.DOUBLE: return ReadDouble();
				case DynamicTag.STRING: return ReadUtfString();
				case DynamicTag.ENUM: return ReadEnum(ReadType());
				case DynamicTag.OBJECT:
				{
					var value = (FObject) SerializerContext.CreateInstance(ReadType());
					value.ReadExternal(this);
					return value;
				}
				case DynamicTag.ARRAY:
				{
					Type elementType = ReadType();
					// The element type comes first, then the count, then each element as its own
					// tagged value.
					Array array = Array.CreateInstance(elementType, ReadInt32());
					for (int i = 0; i < array.Length; i++)
					{
						array.SetValue(ReadDynamicObject(), i);
					}
					return array;
				}
				case DynamicTag.MAP:
				{
					var map = (IDictionary) Activator.CreateInstance(ReadType());
					int count = ReadInt32();
					for (int i = 0; i < count; i++)
					{
						// Each key is read before its value, in the order they were written. Add
						// on a Dictionary throws on a repeated key.
						object key = ReadDynamicObject();
						map.Add(key, ReadDynamicObject());
					}
					return map;
				}
				case DynamicTag.COLLECTION:
				{
					Type type = ReadType();
					object collection = Activator.CreateInstance(type);
					var add = type.GetMethod("Add");
					int count = ReadInt32();
					for (int i = 0; i < count; i++)
					{
						add.Invoke(collection, new[] { ReadDynamicObject() });
					}
					return collection;
				}
				default:
					throw new InvalidDataException("Unknown dynamic object tag " + tag);
			}
		}

		private Type ReadType()
		{
			string name = ReadUtfString();
			// A "[]" name makes an array of the type that follows. So "[]", "[]" and then a name
			// give an array of arrays of that type.
			if (name == "[]")
			{
				return ReadType().MakeArrayType();
			}
			Type type = SerializerContext.FindType(name);
			if (!type.IsGenericTypeDefinition)
			{
				return type;
			}
			// A generic definition is followed by one type per parameter, read in order. So
			// List<FActiveObject> reads the definition and then one more type.
			var arguments = new Type[type.GetGenericArguments().Length];
			for (int i = 0; i < arguments.Length; i++)
			{
				arguments[i] = ReadType();
			}
			return type.MakeGenericType(arguments);
		}
	}
}
