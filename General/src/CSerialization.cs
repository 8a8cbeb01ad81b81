/*
 * Turns an object graph into BinaryFormatter bytes held in memory, and reads one object back from
 * a stream; the type of the object must be marked serializable.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace General
{
    /// <summary>
    /// 对象的二进制序列化
    /// </summary>
    public class CSerialization
    {
        /// <summary>
        /// 将对象序列化到一个新的内存流中，流的位置停在末尾
        /// </summary>
        public static Stream SerializeBinary(object obj)
        {
            MemoryStream s = new MemoryStream();
            new BinaryFormatter().Serialize(s, obj);
            // The caller must set Position to 0 before reading this stream back, since it is left
            // at the end.
            return s;
        }

        /// <summary>
        /// 从流的当前位置反序列化出一个对象
        /// </summary>
        public static void DeserializeBinary(Stream s, out object obj)
        {
            obj = new BinaryFormatter().Deserialize(s);
        }
    }
}
