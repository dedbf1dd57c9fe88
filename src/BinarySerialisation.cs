/*
 * Turns any [Serializable] object into bytes and back, using BinaryFormatter over an in-memory
 * stream. The game uses it both for the saved PlayerData file and for the level dictionaries kept
 * inside PlayerData as byte arrays.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Rollshot
{
    public static class BinarySerialisation
    {
        public static byte[] ObjectToByteArray<T>(T obj)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public static T ByteArrayToObject<T>(byte[] bytes)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
