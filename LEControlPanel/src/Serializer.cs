using System;
using System.IO;
using System.Xml.Serialization;

namespace LEControlPanel
{
    /// <summary>
    /// Writes an object to an XML file and reads it back, through XmlSerializer.
    /// </summary>
    public static class Serializer
    {
        public static void SerializeToXml(string fileName, object obj)
        {
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
            }
        }

        public static object DeserializeFromXml(string fileName, Type type)
        {
            using (StreamReader reader = new StreamReader(fileName))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
