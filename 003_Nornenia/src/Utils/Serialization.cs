/*
 * Static helpers that convert objects to and from JSON with DataContractJsonSerializer and XML
 * with XmlSerializer, as strings, byte arrays or files. XML serializers are created once per root
 * type and kept in a shared dictionary guarded by a lock. The file methods wrap the byte-array
 * methods. Null or empty input gives null, or an empty JSON string, instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;

namespace Nornenia.Utils
{
    public class Serialization
    {
        /// <summary>
        /// serializes an object to a JSON string 
        /// </summary>
        public static String ToJSON<T>(T obj) where T : class
        {
            if (obj == null)
            {
                // An empty string comes back as null from FromJSON, so a null object survives the
                // round trip.
                return "";
            }

            var serializer = new DataContractJsonSerializer(typeof(T));

            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, obj);
                // Encoding.UTF8 is also used by FromJSON. The two methods must stay paired, or
                // text will not round-trip.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// deserializes an object from a JSON string
        /// </summary>
        public static T FromJSON<T>(String data) where T : class
        {
            if (string.IsNullOrEmpty(data))
            {
                return default(T);
            }

            var serializer = new DataContractJsonSerializer(typeof(T));

            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(data)))
            {
                // The as cast gives null instead of throwing when the result is not a T.
                return serializer.ReadObject(ms) as T;
            }
        }

        /// <summary>
        /// Extra types handed to every XmlSerializer so that members typed as object may hold these
        /// primitives or their arrays and still be written and read.
        /// </summary>
        private static Type[] XmlSerializerExtraTypes()
        {
            var types = new List<Type>()
                            {
                                typeof(DateTime[]),
                                typeof(String[]),
                                typeof(Int64[]),
                                typeof(Int32[]),
                                typeof(Decimal[]),

                                typeof(DateTime),
                                typeof(String),
                                typeof(Int64),
                                typeof(Int32),
                                typeof(Decimal)
                            };

            return types.ToArray();
        }

        /// <summary>
        /// Shared by all threads; the lock in GetXmlSerializer guards it, so each root type's
        /// serializer is built once and reused.
        /// </summary>
        private static readonly Dictionary<Type, XmlSerializer> XmlSerializers = new Dictionary<Type, XmlSerializer>();

        private static XmlSerializer GetXmlSerializer(Type type)
        {
            lock (XmlSerializers)
            {
                XmlSerializer serializer;
                if (!XmlSerializers.TryGetValue(type, out serializer))
                {
                    serializer = new XmlSerializer(type, XmlSerializerExtraTypes());
                    XmlSerializers[type] = serializer;
                }
                return serializer;
            }
        }

        public static T ReadXmlData<T>(byte[] data) where T : class
        {
            // Null or zero-length input gives null without calling the deserializer at all.
            if (data == null || data.Length == 0)
            {
                return default(T);
            }

            var serializer = GetXmlSerializer(typeof(T));
            // The stream is a read-only view over the caller's array.
            using (var stream = new MemoryStream(data, false))
            {
                return (T)serializer.Deserialize(stream);
            }
        }

        public static byte[] WriteXmlData<T>(T data) where T : class
        {
            if (data == null)
            {
                return null;
            }

            var serializer = GetXmlSerializer(typeof(T));

            using (var ms = new MemoryStream())
            {
                serializer.Serialize(ms, data);

                return ms.ToArray();
            }
        }

        public static T ReadXmlDataFromFile<T>(string filePath)
            where T : class
        {
            // A missing path or a missing file gives null instead of an exception.
            if (string.IsNullOrEmpty(filePath))
            {
                return default(T);
            }

            if (!File.Exists(filePath))
            {
                return default(T);
            }

            return ReadXmlData<T>(File.ReadAllBytes(filePath));
        }

        public static void WriteXmlDataToFile<T>(string fullPath, T data)
            where T : class
        {
            if (data == null) return;

            // GetDirectoryName is empty for a bare name such as "out.xml", so no folder is created
            // and the file goes to the current directory.
            var path = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(path))
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }

            var content = WriteXmlData(data);
            File.WriteAllBytes(fullPath, content);
        }

        /// <summary>
        /// serializes an object to an XML string
        /// </summary>
        public static String WriteXmlDataString<T>(T data) where T : class
        {
            if (data == null)
            {
                return null;
            }

            var serializer = GetXmlSerializer(typeof(T));

            using (var ms = new MemoryStream())
            {
                serializer.Serialize(ms, data);

                // The serialized bytes are decoded as UTF-8, the same encoding ToJSON uses for its
                // text.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
