using System;
using System.Collections;
using System.IO;
using System.Text;

namespace ElriVex.Serializer
{
	/// <summary>
	/// Writes little-endian values. Strings are UTF-8 behind an Int32 byte count, -1 for null. A
	/// dynamic object starts with a one-byte tag that tells the reader what follows.
	/// </summary>
	public class FOutputStream
	{
		private readonly MemoryStream _bytes = new MemoryStream();
		private readonly BinaryWriter _writer;

		public FOutputStream()
		{
			_writer = new BinaryWriter(_bytes);
		}

		public byte[] ToArray()
		{
			return _bytes.ToArray();
		}

		public void WriteInt32(int value)
		{
			_writer.Write(value);
		}

		public void WriteInt64(long value)
		{
			_writer.Write(value);
		}

		public void WriteFloat(float value)
		{
			_writer.Write(value);
		}

		public void WriteDouble(double value)
		{
			_writer.Write(value);
		}

		public void WriteBoolean(bool value)
		{
			_writer.Write(value);
		}

		public void WriteUtfString(string value)
		{
			if (value == null)
			{
				_writer.Write(-1);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			_writer.Write(bytes.Length);
			_writer.Write(bytes);
		}

		/// <summary>
		/// By name, so both sides only have to agree on the names, not on the order.
		/// </summary>
		public void WriteEnum(Enum value)
		{
			WriteUtfString(value.ToString());
		}

		public void WriteDynamicObject(object value)
		{
			if (value == null)
			{
				_writer.Write(DynamicTag.NULL);
			}
			else if (value is bool)
			{
				_writer.Write(DynamicTag.BOOL);
				WriteBoolean((bool) value);
			}
			else if (value is sbyte)
			{
				_writer.Write(DynamicTag.BYTE);
				_writer.Write((sbyte) value);
			}
			else if (value is int)
			{
				_writer.Write(DynamicTag.INT);
				WriteInt32((int) value);
			}
			else if (value is long)
			{
				_writer.Write(DynamicTag.LONG);
				WriteInt64((long) value);
			}
			else if (value is float)
			{
				_writer.Write(DynamicTag.FLOAT);
				WriteFloat((float) value);
			}
			else if (value is double)
			{
				_writer.Write(DynamicTag.DOUBLE);
				WriteDouble((double) value);
			}
			else if (value is string)
			{
				_writer.Write(DynamicTag.STRING);
				WriteUtfString((string) value);
			}
			else if (value is Enum)
			{
				_writer.Write(DynamicTag.ENUM);
				WriteType(value.GetType());
				WriteEnum((Enum) value);
			}
			else if (value is FObject)
			{
				_writer.Write(DynamicTag.OBJECT);
				WriteType(value.GetType());
				((FObject) value).WriteExternal(this);
			}
			else if (value is Array)
			{
				_writer.Write(DynamicTag.ARRAY);
				WriteType(value.GetType().GetElementType());
				WriteItems((Array) value, ((Array) value).Length);
			}
			else if (value is IDictionary)
			{
				var map = (IDictionary) value;
				_writer.Write(DynamicTag.MAP);
				WriteType(value.GetType());
				WriteInt32(map.Count);
				foreach (DictionaryEntry entry in map)
				{
					WriteDynamicObject(entry.Key);
					WriteDynamicObject(entry.Value);
				}
			}
			else if (value is IEnumerable)
			{
				// Lists and sets: the reader rebuilds the same collection type.
				_writer.Write(DynamicTag.COLLECTION);
				WriteType(value.GetType());
				int count = 0;
				foreach (object item in (IEnumerable) value)
				{
					count++;
				}
				WriteItems((IEnumerable) value, count);
			}
			else
			{
				throw new ArgumentException("Cannot serialize a " + value.GetType());
			}
		}

		private void WriteItems(IEnumerable items, int count)
		{
			WriteInt32(count);
			foreach (object item in items)
			{
				WriteDynamicObject(item);
			}
		}

		/// <summary>
		/// A type is its full name and assembly; a generic type is followed by its arguments, an
		/// array type is "[]" followed by its element type.
		/// </summary>
		private void WriteType(Type type)
		{
			if (type.IsArray)
			{
				WriteUtfString("[]");
				WriteType(type.GetElementType());
				return;
			}
			Type definition = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
			WriteUtfString(definition.FullName + ", " + definition.Assembly.GetName().Name);
			foreach (Type argument in type.GetGenericArguments())
			{
				WriteType(argument);
			}
		}
	}
}
