/*
 * Converts objects of type T, or lists of them, to and from XML strings with XmlSerializer. Each
 * method builds its own serializer and string reader or writer, so calls share no state and can
 * come in any order. Both list methods use List<T> as the serialized type, so text from
 * SerializeFieldList reads back through DeserializeFieldList.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace UpgradeDatabase
{
    /// <summary>
    /// 该示例类用于将实例对象序列化为XML字符串，或者将反序列化XML字段的字段值赋予到实例对象里面，
    /// 所有的可能的操作都封装到了该类里面。
    /// </summary>
    public sealed class Serialize<T>
    {
        /// <summary>
        /// 将实例对象序列化为XML字符串
        /// </summary>
        /// <param name="t">序列化源实例泛型对象</param>
        /// <returns>指定泛型对象序列化为的XML字符串</returns>
        public string SerializeField(T t)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps the serializer from adding its
            // default xsi and xsd namespace declarations to the root element.
            ns.Add("", "");
            XmlSerializer xmlSer = new XmlSerializer(typeof(T));
            // Because a StringWriter reports UTF-16, the XML declaration in the result names
            // utf-16 as its encoding.
            StringWriter sw = new StringWriter(new StringBuilder());
            xmlSer.Serialize(sw, t, ns);
            string result = sw.ToString();
            sw.Close();
            return result;
        }

        /// <summary>
        /// Serializes the list as List&lt;T&gt;, producing the root element that
        /// DeserializeFieldList expects.
        /// </summary>
        public string SerializeFieldList(IList<T> list)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            XmlSerializer xmlSer = new XmlSerializer(typeof(List<T>));
            StringWriter sw = new StringWriter(new StringBuilder());
            xmlSer.Serialize(sw, list, ns);
            string result = sw.ToString();
            sw.Close();
            return result;
        }

        /// <summary>
        /// 从序列化后的XML字符串中返序列化成相应的实例对象列表
        /// </summary>
        /// <param name="xmlFieldList">从XML字段根节点开始的字符串，可以来自数据库SQL语句中XML类型字段</param>
        /// <returns>泛型实例列表</returns>
        public List<T> DeserializeFieldList(string xmlFieldList)
        {
            List<T> list = null;
            // Null or empty text yields null rather than an empty list, and malformed XML makes
            // Deserialize throw.
            if (!String.IsNullOrEmpty(xmlFieldList))
            {
                TextReader reader = new StringReader(xmlFieldList);
                list = new List<T>();
                XmlSerializer xmlSer = new XmlSerializer(typeof(List<T>));
                list = (List<T>)xmlSer.Deserialize(reader);
                reader.Close();
            }

            return list;
        }

        /// <summary>
        /// 从序列化后的XML字符串中返序列化成相应的实例对象
        /// </summary>
        /// <param name="xmlField">从XML字段根节点开始的字符串，可以来自数据库SQL语句中XML类型字段</param>
        /// <returns>泛型实例</returns>
        public T DeserializeField(string xmlField)
        {
            T info = default(T);
            // For null or empty text the result stays default(T), which is null for reference
            // types.
            if (!String.IsNullOrEmpty(xmlField))
            {
                TextReader reader = new StringReader(xmlField);
                XmlSerializer xmlSer = new XmlSerializer(typeof(T));
                info = (T)xmlSer.Deserialize(reader);
                reader.Close();
            }

            return info;
        }
    }
}
