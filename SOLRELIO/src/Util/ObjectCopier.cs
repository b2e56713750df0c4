/*
 * Makes a deep copy of an object by serializing it into a memory stream with BinaryFormatter and
 * deserializing it again.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace SOLRELIO.Util
{
    public static class ObjectCopier
    {
        public static T Clone<T>(T source)
        {
            // The check is on the static type T, so it throws even for a null source when T is not
            // marked serializable. A serializable T holding an unserializable member fails later,
            // inside Serialize.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }
            T result;
            if (source == null)
            {
                result = default(T);
                return result;
            }
            IFormatter formatter = new BinaryFormatter();
            using (Stream stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Seek(0L, SeekOrigin.Begin);
                result = (T)formatter.Deserialize(stream);
            }
            return result;
        }
    }
}
