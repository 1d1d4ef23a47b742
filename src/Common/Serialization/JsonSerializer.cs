/*
 * Converts values to and from compact JSON through one shared FullSerializer instance, asserting
 * in both directions that the result succeeded without warnings.
 */
using FullSerializer;

namespace Common.Serialization
{
	public sealed class JsonSerializer
	{
		private static readonly fsSerializer serializer = new fsSerializer();
		public static string Serialize<T>(T value)
		{
			fsData serializedData;
			serializer.TrySerialize(typeof(T), value, out serializedData).AssertSuccessWithoutWarnings();
			return fsJsonPrinter.CompressedJson(serializedData);
		}

		public static T Deserialize<T>(string serializedState)
		{
			fsData fsdata = fsJsonParser.Parse(serializedState);
			object deserialized = null;
			serializer.TryDeserialize(fsdata, typeof(T), ref deserialized).AssertSuccessWithoutWarnings();
			// The cast matches the type that was passed to TryDeserialize, since both come from T.
			return (T)deserialized;
		}
	}
}
