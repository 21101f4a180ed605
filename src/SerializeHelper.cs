using System.IO;
using System.Xml.Serialization;

/// <summary>
/// XML (de)serialisation to and from strings, and writing text files.
/// </summary>
public static class SerializeHelper
{
    public static string SerializeXML<T>(T data)
    {
        using (StringWriter writer = new StringWriter())
        {
            new XmlSerializer(typeof(T)).Serialize(writer, data);
            return writer.ToString();
        }
    }

    public static T DeserializeXML<T>(string xml)
    {
        using (StringReader reader = new StringReader(xml))
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }

    /// <summary>
    /// Writes text to path; its folder must exist.
    /// </summary>
    public static void WriteString(string text, string path)
    {
        File.WriteAllText(path, text);
    }
}
