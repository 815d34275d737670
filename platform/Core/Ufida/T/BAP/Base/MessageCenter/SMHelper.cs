/*
 * Round-trips message text through an XmlSerializer for string, so stored content is an XML
 * document that wraps the text, and DeserializeString expects that same form.
 */
using System.IO;
using System.Xml.Serialization;

namespace Ufida.T.BAP.Base.MessageCenter
{
    /// <summary>消息内容的存取形式：文本以 XML 序列化后存，读时反序列化回文本</summary>
    public class SMHelper
    {
        public static string SerializeString(string text)
        {
            using (StringWriter writer = new StringWriter())
            {
                // StringWriter reports UTF-16, so the XML declaration names utf-16.
                new XmlSerializer(typeof(string)).Serialize(writer, text);
                return writer.ToString();
            }
        }

        public static string DeserializeString(string text)
        {
            using (StringReader reader = new StringReader(text))
            {
                return (string)new XmlSerializer(typeof(string)).Deserialize(reader);
            }
        }
    }
}
