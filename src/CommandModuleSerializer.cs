using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Elmetor.Ops
{
    /// <summary>
    /// Writes the data of the loyalty and stored value command modules to XML, as it is kept
    /// with the check, and reads it back.
    /// </summary>
    public static class CommandModuleSerializer
    {
        public static string ObjectToXml(object data)
        {
            if (data == null)
            {
                return null;
            }
            XmlSerializer serializer = new XmlSerializer(data.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, data);
                return writer.ToString();
            }
        }

        public static object XmlToObject(string xml, Type type)
        {
            if (string.IsNullOrEmpty(xml) || type == null)
            {
                return null;
            }
            XmlSerializer serializer = new XmlSerializer(type);
            using (StringReader reader = new StringReader(xml))
            {
                return serializer.Deserialize(reader);
            }
        }
    }
}
