// Stand-in for the host's System.ObjectExtensions helper: a deep copy of a [Serializable] object graph.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace System
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Deep copy through binary serialization; a null original gives null.
        /// </summary>
        public static T Copy<T>(T original)
        {
            if (original == null)
                return default(T);

            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, original);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
