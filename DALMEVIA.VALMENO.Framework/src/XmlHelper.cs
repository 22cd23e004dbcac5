/*
 * Converts objects to XML strings with XmlSerializer, and back again, in several variants.
 * XmlSerialize rewrites the opening tags of two known root elements to drop their namespace
 * declarations. Serializer and Serializer1 return the serializer's default output. SerializeToXml
 * drops the declaration and namespaces, then adds a fixed UTF-8 declaration. DESerializer returns
 * null when it fails. Each call makes its own serializer and stream, and no state is shared.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;


namespace DALMEVIA.VALMENO.Framework
{
    public class XmlHelper
    {
        /// <summary>
        /// The writer is UTF-8 with no byte-order mark, which is why the decoded string starts
        /// directly with the XML declaration.
        /// </summary>
        public static String XmlSerialize<T>(T obj)
        {
            //创建序列化对象
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            //创建内存流对象
            MemoryStream memoryStream = new MemoryStream();
             //指定XmlSerializer对象的编码方法等属性
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, new System.Text.UTF8Encoding(false));
            //序列化对象
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            xmlSerializer.Serialize(xmlTextWriter, obj, namespaces);
            // Closing the writer flushes it, so ToArray sees all of the output;
            // MemoryStream.ToArray still works after the stream is closed.
            xmlTextWriter.Close();
            // The UTF-8 writer emits no byte-order mark, so the result has no leading
            // invisible character.
            string strXmlStr = System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());

            string start1 = "<tiripPackage  version=\"1.0\">";
            string start = "<MSGROOT xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">";
            string end = "<tiripPackage xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">";
            // These replacements only act when a root tag matches one of these strings exactly.
            // For example, a MSGROOT tag with the xsi and xsd declarations becomes a bare MSGROOT
            // tag, and a tiripPackage tag with them gains version="1.0". Other roots pass through
            // unchanged.
            strXmlStr = strXmlStr.Replace(start, "<MSGROOT>");
            strXmlStr = strXmlStr.Replace(end, "<tiripPackage version=\"1.0\">");
            return strXmlStr;
        }

        /// <summary>
        /// Serializes with the serializer's default stream writer. InvalidOperationException, which
        /// XmlSerializer throws for unserializable objects, is rethrown unchanged.
        /// </summary>
        public static string Serializer<T>(T obj)
        {
            MemoryStream stream = new MemoryStream();
            XmlSerializer xml = new XmlSerializer(typeof(T));
            try
            {
                //序列化对象
                xml.Serialize(stream, obj);
            }
            catch (InvalidOperationException)
            {

                throw;
            }
            // The stream must be rewound after writing; without this, ReadToEnd starts at the end
            // and returns an empty string.
            stream.Position = 0;
            StreamReader sr = new StreamReader(stream);
            string str = sr.ReadToEnd();

            return str;
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string Serializer1(Type type, Object obj)
        {
            // Works like Serializer<T>, but takes the type at run time and disposes the reader and
            // the stream before returning.
            MemoryStream stream = new MemoryStream();
            XmlSerializer xml = new XmlSerializer(type);
            try
            {
                //序列化对象
                xml.Serialize(stream, obj);
            }
            catch (InvalidOperationException)
            {

                throw;
            }
            stream.Position = 0;
            StreamReader sr = new StreamReader(stream);
            string str = sr.ReadToEnd();
            sr.Dispose();
            stream.Dispose();
            return str;
        }


        /// <summary>
        /// 实体类对象转换XML，UTF-8编码
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="srcObject"></param>
        /// <returns></returns>
        public static string SerializeToXml<T>(T srcObject)
        {
            string xmlString = string.Empty;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Uses the object's runtime type, so a derived object is written with its own
                // members. A null srcObject throws here.
                Type obj = srcObject.GetType();
                XmlSerializer serializer = new XmlSerializer(obj);

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.OmitXmlDeclaration = true; //此行为关键点
                XmlWriter xmlWriter = XmlWriter.Create(memoryStream, xmlSettings);
                {
                    //删除默认的 xsi，xsd 等命名空间
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty, string.Empty) });
                    serializer.Serialize(xmlWriter, srcObject, ns);
                    memoryStream.Position = 0;
                    using (StreamReader reader = new StreamReader(memoryStream, System.Text.Encoding.UTF8))
                    {
                        // The declaration was suppressed when writing, so a fixed UTF-8
                        // declaration is added in front of the body.
                        xmlString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + reader.ReadToEnd();
                    }
                }
            }
            return xmlString;
        }

        
        /// <summary>
        /// XMl字符串反序列化
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        public static T DESerializer<T>(string strXML) where T : class
        {
            //创建用于反序列化的内存流
            try
            {
                // Any failure, including malformed XML, a null string or a root element that does
                // not match T, returns null. Callers cannot tell a failure from a null result.
                using (StringReader sr = new StringReader(strXML))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));
                    return ser.Deserialize(sr) as T;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
