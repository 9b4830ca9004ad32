using System;
using System.IO;
using System.Xml.Serialization;

namespace DorveTo.Core.Common.Toolkit.Serialization
{
    /// <summary>
    /// The serialization facade.
    /// </summary>
    internal static class SerializationFacade
    {
        /// <summary>
        /// Serializes toSerialize to string.
        /// </summary>
        /// <typeparam name="T">Any serializableType.</typeparam>
        /// <param name="toSerialize">The to serialize.</param>
        /// <returns>
        /// The xml formated string of toSerialize.
        /// </returns>
        public static string XmlSerializeObjectToString<T>(this T toSerialize)
            where T : class
        {
            // A null instance yields an empty string rather than an exception;
            // XmlDeSerializeStringToObject maps an empty string back to null, so null survives a
            // round trip.
            if (toSerialize == null)
            {
                return string.Empty;
            }

            // Uses the runtime type, not T, so a derived instance is written with all its members.
            var serializer = new XmlSerializer(toSerialize.GetType());

            using (TextWriter textWriter = new StringWriter())
            {
                serializer.Serialize(textWriter, toSerialize);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Serializes xml toLoad to T.
        /// </summary>
        /// <typeparam name="T">Any serializable type.</typeparam> 
        /// <param name="dehydratedObject">String of data to be serialized into T.</param>
        /// <exception cref="InvalidOperationException">If the string does not contain data that can be serialized as T.</exception>
        /// <returns>
        /// A T serialized from toLoad.
        /// </returns>
        public static T? XmlDeSerializeStringToObject<T>(this string dehydratedObject)
            where T : class
        {

            // Null or empty input returns null without touching the serializer; malformed XML
            // still throws InvalidOperationException from Deserialize.
            if (string.IsNullOrEmpty(dehydratedObject))
            {
                return null;
            }

            // Built from typeof(T), so the XML root has to match T itself; XML written for a
            // derived type by the runtime-type serializers may fail here.
            var serializer = new XmlSerializer(typeof(T));

            using (TextReader textReader = new StringReader(dehydratedObject))
            {
                return (T)serializer.Deserialize(textReader);
            }
        }

        /// <summary>
        /// Serializes object of generic T to a file name.
        /// </summary>
        /// <typeparam name="T">The serializable type.</typeparam>
        /// <param name="objectToSerialize">A concrete instance of type T to be serialized.</param>
        /// <param name="fileName">The full declaration of a disk file (including path) to serialize objectToSerialize into.</param>
        public static void XmlSerializeObjectToFile<T>(this T objectToSerialize, string fileName)
            where T : class
        {
            // There is no null check here: a null object fails at GetType. The file is created or
            // overwritten through StreamWriter.
            var serializer = new XmlSerializer(objectToSerialize.GetType());

            using (TextWriter textWriter = new StreamWriter(fileName))
            {
                serializer.Serialize(textWriter, objectToSerialize);
            }
        }

        /// <summary>
        ///     Deserializes a generic xml referenced by fileName to generic object T.
        /// </summary>
        /// <typeparam name="T">The serializable type.</typeparam> 
        /// <param name="fileName">The full declaration of a disk file (including path) to deserialize into type T.</param>
        /// <returns>
        /// The T retrieved from fileName.
        /// </returns>
        public static T XmlDeserializeFileToObject<T>(this string fileName)
            where T : class
        {
            T result;
            // A missing file or invalid XML throws; nothing is caught here.
            var serializer = new XmlSerializer(typeof(T));

            using (TextReader textReader = new StreamReader(fileName))
            {
                result = (T)serializer.Deserialize(textReader);
            }
            return result;
        }

        /// <summary>
        /// Executes the JsonConvert.SerializeObject method on the specified object T and writes the resulting text to the specified file 
        /// path path.  
        /// </summary>
        public static void JsonSerializeObjectToFile<T>(this T objectToSerialize, string fileName) where T : class
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(objectToSerialize, Newtonsoft.Json.Formatting.Indented);
            // Every error of the write, IOException included, reaches the caller, as serialization
            // errors do.
            File.WriteAllText(fileName, json);
        }

        /// <summary>
        /// Throws if the file is missing; the JSON text "null" deserializes to null.
        /// </summary>
        public static T? JsonDeserializeFileToObject<T>(this string fileName) where T : class 
            => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(File.ReadAllText(fileName));
    }
}
