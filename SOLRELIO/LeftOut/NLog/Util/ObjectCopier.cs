using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;

namespace SOLRELIO.Util
{
    // A helper class to help create a "deep copy" of objects
    // For example, we use it here to make a copy of a parameter's
    // default value because if you perform multiple simulations,
    // you don't want to use the parameter's current value from the
    // last simulation as the default value for the next one.

    public static class ObjectCopier
    {
        /// <summary>
        /// The type check comes first, so a null source of a type that cannot be serialized still
        /// throws. Every object in the graph must also be serializable.
        /// </summary>
        public static T Clone<T> (T source)
        {
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (ReferenceEquals(source, null))
            {
                return default(T);
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream)
            {
                formatter.Serialize(stream, source);
                // Rewinds to the start; without this, Deserialize would read from the end of the
                // stream.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
