using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ElriVex.Serializer
{
	/// <summary>
	/// The serializer of the portal protocol. Both the client and the server stand-in use it, so
	/// what one writes the other reads.
	/// </summary>
	public class SerializerContext
	{
		public static readonly SerializerContext PORTAL = new SerializerContext(1);

		private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

		public readonly int protocolVersion;

		public SerializerContext(int protocolVersion)
		{
			this.protocolVersion = protocolVersion;
		}

		public byte[] Serialize(object[] args)
		{
			var stream = new FOutputStream();
			stream.WriteDynamicObject(args);
			return stream.ToArray();
		}

		public object Deserialize(byte[] data)
		{
			return new FInputStream(data).ReadDynamicObject();
		}

		/// <summary>
		/// Finds a type by "full name, assembly", first among the loaded assemblies, then by
		/// loading the assembly.
		/// </summary>
		internal static Type FindType(string name)
		{
			lock (Types)
			{
				Type type;
				if (Types.TryGetValue(name, out type))
				{
					return type;
				}
				int comma = name.LastIndexOf(", ", StringComparison.Ordinal);
				string assemblyName = name.Substring(comma + 2);
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (type == null && assembly.GetName().Name == assemblyName)
					{
						type = assembly.GetType(name.Substring(0, comma), true);
					}
				}
				type = type ?? Type.GetType(name, true);
				Types[name] = type;
				return type;
			}
		}

		/// <summary>
		/// Data classes are made with their parameterless constructor; those that have none
		/// (FBuildingRequest, FClientLogRecord) are made without running a constructor.
		/// </summary>
		internal static object CreateInstance(Type type)
		{
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}
	}

	internal static class DynamicTag
	{
		public const byte NULL = 0;
		public const byte BOOL = 1;
		public const byte BYTE = 2;
		public const byte INT = 3;
		public const byte LONG = 4;
		public const byte FLOAT = 5;
		public const byte DOUBLE = 6;
		public const byte STRING = 7;
		public const byte ENUM = 8;
		public const byte OBJECT = 9;
		public const byte ARRAY = 10;
		public const byte MAP = 11;
		public const byte COLLECTION = 12;
	}
}
